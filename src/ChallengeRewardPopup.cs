/*
 * Runs a three-gift reward reveal for a challenge reward received through the
 * SHOW_CHALLENGE_REWARD_POPUP event. Show stores the reward amount and opens the popup, and OnShow
 * slides the three headers in by tweening their anchors. When a gift is picked, SelectGift moves
 * the coin icons from that gift's slot to the centre and fades in the background. When that fade
 * finishes it hides every gift and fades in the collect button. Collect starts the coin animation,
 * with Close as its completion callback, and broadcasts the coin increase.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeRewardPopup : BasePopup
{
    private const float ANIMATION_TIME = 0.1f;

    public Transform FirstGift;
    public Transform SecondGift;
    public Transform ThirdGift;
    public RectTransform FirstHeader;
    public RectTransform SecondHeader;
    public RectTransform ThirdHeader;
    public Text Description;
    public Transform Background;
    public Transform CoinIcons;
    public Text CoinValues;
    public Transform CollectButton;

    /// <summary>
    /// Start positions of the coin icons for gifts 1, 2 and 3. SelectGift indexes this array with
    /// the gift number minus one.
    /// </summary>
    private Vector2[] locations = new Vector2[]
    {
        new Vector2 (-200, -60),
        new Vector2 (0, -60),
        new Vector2 (200, -60)
    };
    /// <summary>
    /// Set by Show and read only by SelectGift, so Show must run before a gift is picked.
    /// </summary>
    private double reward;

    private void Awake ()
    {
        GlobalEventManager.AddListener<double> (GlobalEvent.SHOW_CHALLENGE_REWARD_POPUP, Show);
        Hide ();
    }

    private void OnDestroy ()
    {
        GlobalEventManager.RemoveListener<double> (GlobalEvent.SHOW_CHALLENGE_REWARD_POPUP, Show);
    }

    /// <summary>
    /// giftNumber must be 1 to 3, or the array lookup throws. For example, gift 3 puts the coin
    /// icons at (200, -60) before they tween to (0, 0) and scale to 1 over 0.1 seconds.
    /// </summary>
    public void SelectGift (int giftNumber)
    {
        CoinIcons.transform.localPosition = locations[giftNumber - 1];
        CoinIcons.gameObject.SetActive (true);
        CoinValues.text = "" + reward;
        Background.gameObject.SetActive (true);
        // Stays empty while the background fades in. The fade's completion callback then sets the
        // text to "Reward".
        Description.text = string.Empty;
        CollectButton.gameObject.SetActive (true);

        TweenAnimator.Instance.AddAnimation (new LocalPositionTweenAnimation (CoinIcons, new Vector2 (0, 0), ANIMATION_TIME));
        TweenAnimator.Instance.AddAnimation (new ScaleTweenAnimation (CoinIcons, new Vector3 (1, 1, 1), ANIMATION_TIME));
        // The completion callback runs only after the background reaches full alpha, so the gifts
        // stay visible and the collect button stays transparent during the reveal.
        TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (Background.gameObject.GetComponent<CanvasGroup> (), 1, ANIMATION_TIME, 0, () =>
        {
            Description.text = "Reward";
            FirstGift.gameObject.SetActive (false);
            SecondGift.gameObject.SetActive (false);
            ThirdGift.gameObject.SetActive (false);
            TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (CollectButton.gameObject.GetComponent<CanvasGroup> (), 1, ANIMATION_TIME));
        }));
    }

    public void Show (double reward)
    {
        this.reward = reward;
        ShowAnimated ();
    }

    public void Collect ()
    {
        // Close is passed as the animation's completion callback, so the popup stays open until
        // the coins have flown from the collect button.
        GlobalEventManager.Broadcast<Vector3, System.Action> (GlobalEvent.START_COINS_ANIMATION, this.CollectButton.transform.position, Close);
        GlobalEventManager.Broadcast (GlobalEvent.INCREASE_PLAYER_COINS);
    }

    protected override void OnShow ()
    {
        GlobalEventManager.Broadcast (GlobalEvent.PLAY_TOGGLE_POPUP_SLIDE_SOUND);
        // Each header moves from the anchors that Hide parked it at. The second and third headers
        // get an extra timing argument of 0.1 and 0.2.
        TweenAnimator.Instance.AddAnimation (new AnchorsTweenAnimation (FirstHeader, new Vector2 (0, 1), new Vector2 (1, 1), ANIMATION_TIME));
        TweenAnimator.Instance.AddAnimation (new AnchorsTweenAnimation (SecondHeader, new Vector2 (1, 0), new Vector2 (1, 1), ANIMATION_TIME, ANIMATION_TIME));
        TweenAnimator.Instance.AddAnimation (new AnchorsTweenAnimation (ThirdHeader, new Vector2 (0.82f, 0), new Vector2 (1, 1), ANIMATION_TIME, 0.2f));
    }

    protected override void Hide ()
    {
        // Parks the headers at their start anchors for OnShow. The first is pushed off the left
        // edge, the second is reduced to its top tenth, and the third is a thin sliver from 0.82
        // to 0.83 across its upper half.
        FirstHeader.anchorMin = new Vector2 (-1, 1);
        FirstHeader.anchorMax = new Vector2 (-.2f, 1);
        SecondHeader.anchorMin = new Vector2 (1, 0.9f);
        SecondHeader.anchorMax = new Vector2 (1, 1);
        ThirdHeader.anchorMin = new Vector2 (0.82f, 0.5f);
        ThirdHeader.anchorMax = new Vector2 (0.83f, 1);
        base.Hide ();
    }
}
