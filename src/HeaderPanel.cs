/*
 * Shows the player's coin total in a header label and keeps it current through two global events:
 * a plain change sets the text at once, and an increase animates the number from the last shown
 * value to the new one. currentValue holds that last shown value between calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeaderPanel : MonoBehaviour
{
    public Text CoinsValue;

    private double currentValue;

    void Start()
    {
        GlobalEventManager.AddListener(GlobalEvent.PLAYER_COINS_CHANGED, UpdateCoins);
        GlobalEventManager.AddListener(GlobalEvent.INCREASE_PLAYER_COINS, UpdateCoinsWithAnimation);

        // The first value is set straight away, so the label is correct before any event arrives.
        UpdateCoins();
    }

    void OnDestroy()
    {
        GlobalEventManager.RemoveListener(GlobalEvent.PLAYER_COINS_CHANGED, UpdateCoins);
        GlobalEventManager.RemoveListener(GlobalEvent.INCREASE_PLAYER_COINS, UpdateCoinsWithAnimation);
    }

    private void UpdateCoins()
    {
        currentValue = PlayerManager.Instance.Player.Coins;
        CoinsValue.text = NumberUtils.FormatNumber(currentValue);
    }

    private void UpdateCoinsWithAnimation()
    {
        double coins = PlayerManager.Instance.Player.Coins;
        // The tween counts from the previous value over 2.5 s. currentValue is updated at once, so
        // a second increase during the tween starts from the new total.
        TweenAnimator.Instance.AddAnimation(new ChangeNumberTweenAnimation(CoinsValue, currentValue, coins, 2.5f));
        currentValue = coins;
    }
}
