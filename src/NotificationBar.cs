/*
 * Slides a notification bar into view and, when it is tapped, opens the screen that matches the
 * note's type. Awake registers Show as a global event listener and removes it in OnDestroy. Show
 * stores the message type plus either favId or matchId, and Go later reads those fields to pick an
 * action. Go then slides the bar back out, and the object is only deactivated once that slide has
 * finished.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages events that trigger a note in the notification bar
/// </summary>
public class NotificationBar : MonoBehaviour
{
    private const float ANIMATION_TIME = 0.25f;

    public Text NotificationMessage;
    public RectTransform Container;

    private string notificationType;
    private string favId;
    private string matchId;
    /// <summary>
    /// Read from the container in Awake before anything moves it, these anchors fix the bar's shown
    /// position, and their difference is its height.
    /// </summary>
    private float initalMinYAnchor;
    private float initalMaxYAnchor;

    /* ---------- ENGINE METHODS ---------- */

    private void Awake()
    {
        GlobalEventManager.AddListener<string, string, string>(GlobalEvent.SHOW_NOTIFICATION_POPUP, Show);

        initalMinYAnchor = Container.anchorMin.y;
        initalMaxYAnchor = Container.anchorMax.y;

        // The object is deactivated here, but the listener stays registered, so a later broadcast
        // can still bring the bar back through Show.
        Hide();

        //When we launch the app and we haven't done the challenge just show this notification.
        if(ChallengesManager.Instance.HasPendingChallenge) {
            Show("Solve the pending challenge to get free coins!", NotificationsManager.CHALLENGE_NOTIFICATION_TYPE, null);
        } 
    }

    private void OnDestroy()
    {
        GlobalEventManager.RemoveListener<string, string, string>(GlobalEvent.SHOW_NOTIFICATION_POPUP, Show);

    }
    /* ---------- PUBLIC METHODS ---------- */

    /// <summary>
    /// Triggers the notification's related action
    /// </summary>
    public void Go()
    {
        // The type and id are whatever the most recent Show stored, so a newer notification
        // replaces the target of an older one.
        switch (notificationType)
        {
            case NotificationsManager.BET_WON_NOTIFICATION_TYPE:
                // Loading stays on screen during the update, and ShowCollect and ShowError both
                // hide it when they run.
                MatchesManager.Instance.UpdateLoop(ShowCollect, ShowError, true);
                GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);
                break;
            case NotificationsManager.FAV_TEAM_GAME_NOTIFICATION_TYPE:
                Match favMatch = MatchesManager.Instance.GetFirstMatchFor(favId);
                // If there is no match, no popup opens, but the bar is still hidden below.
                if (favMatch != null)
                {
                    // This overwrites matchId, which ShowCollect and HandleBetCollection read
                    // later.
                    matchId = favMatch.Id;
                    Bet bet = PlayerManager.Instance.GetMatchBet(favMatch.Id);
                    // 0 is picked for the home team, 2 for the away team and 1 otherwise; for
                    // example, a favId equal to AwayId gives 2.
                    int defaultSelection = 1;
                    if (favId.Equals(favMatch.HomeId))
                    {
                        defaultSelection = 0;
                    }
                    else if (favId.Equals(favMatch.AwayId))
                    {
                        defaultSelection = 2;
                    }
                    GlobalEventManager.Broadcast<Match, Bet, int>(GlobalEvent.SHOW_PLACE_BET_POPUP, favMatch, bet, defaultSelection);
                }
                break;
            case NotificationsManager.FAV_LEAGUE_GAME_NOTIFICATION_TYPE:
                GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
                GlobalEventManager.Broadcast(GlobalEvent.GO_TO_MAIN_TAB, MainTabPanel.FAVS_TAB_ID);
                break;
            case NotificationsManager.CHALLENGE_NOTIFICATION_TYPE:
                ChallengesManager.Instance.ShowOrRequestChallenge();
                break;
            default:
                break;
        }

        // This runs for every type, including unknown ones and the case where no match was found.
        HideAnimated();
    }

    private void ShowError()
    {
        string message = "An error occurred, please try again later";
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, message);
        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
    }

    private void ShowCollect()
    {
        // The collect popup gets HandleBetCollection as its callback. Otherwise the player is sent
        // to the BETS tab.
        if (CollectPopup.IsShowPopup())
        {
            Match match = MatchesManager.Instance.GetMatch(matchId);
            Bet bet = PlayerManager.Instance.GetMatchBet(matchId);
            GlobalEventManager.Broadcast<Match, Bet, System.Action>(GlobalEvent.SHOW_COLLECT_POPUP, match, bet, HandleBetCollection);
        }
        else
        {
            GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
            GlobalEventManager.Broadcast(GlobalEvent.GO_TO_MAIN_TAB, MainTabPanel.BETS_TAB_ID);
        }

        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
    }

    /// <summary>
    /// Shows the notification bar with the specified message, notification type and object id
    /// </summary>
    /// <param name="message">Message to be displayed</param>
    /// <param name="noteType">The type of the notification</param>
    /// <param name="objectId">Object id (concerning the notification type)</param>
    public void Show(string message, string noteType, string objectId)
    {
        NotificationMessage.text = message;
        notificationType = noteType;
        // noteType must not be null, because calling Equals on it would throw. Any other type
        // leaves favId and matchId holding their previous values.
        if (noteType.Equals(NotificationsManager.FAV_TEAM_GAME_NOTIFICATION_TYPE) || noteType.Equals(NotificationsManager.FAV_LEAGUE_GAME_NOTIFICATION_TYPE))
        {
            favId = objectId;
        }
        else if (noteType.Equals(NotificationsManager.BET_WON_NOTIFICATION_TYPE))
        {
            matchId = objectId;
        }

        gameObject.SetActive(true);
        GlobalEventManager.Broadcast(GlobalEvent.PLAY_TOGGLE_POPUP_SLIDE_SOUND);

        // The anchors are tweened back to the y values captured in Awake, with x kept centred.
        TweenAnimator.Instance.AddAnimation(new AnchorsTweenAnimation(Container,
            new Vector2(0.5f, initalMinYAnchor), new Vector2(0.5f, initalMaxYAnchor),
            ANIMATION_TIME, 0));
    }

    private void HandleBetCollection()
    {
        GlobalEventManager.Broadcast(GlobalEvent.UPDATED_MATCH, matchId);
    }

    private void HideAnimated()
    {
        // These targets keep the bar's height but place it just above the top edge; for example,
        // initial anchors of 0.9 and 1.0 give 1.0 and 1.1. Deactivation waits for the tween to
        // complete.
        TweenAnimator.Instance.AddAnimation(new AnchorsTweenAnimation(Container,
            new Vector2(0.5f, 1), new Vector2(0.5f, 1 + initalMaxYAnchor - initalMinYAnchor),
            ANIMATION_TIME, 0, () => Hide()));
    }

    /// <summary>
    /// Unlike Go, this plays the slide sound before sliding out.
    /// </summary>
    public void HidePopup()
    {
        GlobalEventManager.Broadcast(GlobalEvent.PLAY_TOGGLE_POPUP_SLIDE_SOUND);
        HideAnimated();    
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
