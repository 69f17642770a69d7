/*
 * Shows a coin reward amount received through SHOW_REWARD_COLLECT_POPUP. Collecting starts the
 * coin animation from the collect button and broadcasts the coin increase. The popup closes only
 * when the animation calls back.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardCollectPopup : BasePopup
{
    public Text CoinsValue;
    public Transform CollectButton;

    private void Awake ()
    {
        GlobalEventManager.AddListener<double> (GlobalEvent.SHOW_REWARD_COLLECT_POPUP, Show);
        Hide ();
    }

    private void OnDestroy ()
    {
        GlobalEventManager.RemoveListener<double> (GlobalEvent.SHOW_REWARD_COLLECT_POPUP, Show);
    }

    public void Show (double rewardValue)
    {
        // The double is shown in its default string form, with no number formatting.
        CoinsValue.text = rewardValue + string.Empty;
        ShowAnimated ();
    }

    public void Collect ()
    {
        GlobalEventManager.Broadcast<Vector3, System.Action> (GlobalEvent.START_COINS_ANIMATION, this.CollectButton.transform.position, Close);
        GlobalEventManager.Broadcast (GlobalEvent.INCREASE_PLAYER_COINS);
    }
}
