/*
 * Shows the result of a single bet so the player can collect it, in response to the
 * SHOW_COLLECT_POPUP event. It also keeps a persisted, static "show this popup" flag that other
 * code can read through IsShowPopup. Show fills in the teams from the match when one is given,
 * otherwise from the bet, and shows the stake times its odd as the reward. Collect hands the bet
 * to PlayerManager. The completion handler always runs the caller's callback, and it only starts
 * the coin animation and closes when there was a reward.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class CollectPopup : BasePopup
{
    private const string SHOW_COLLECT_POPUP_STATUS = "me.quaridex.fvb.popup_status";

    /// <summary>
    /// Holds 1 for show and 0 for don't show. It is static and shared by all instances, and is
    /// loaded from PlayerPrefs in Awake with a default of 1. Until an Awake has run it holds 0, so
    /// IsShowPopup returns false.
    /// </summary>
    private static int showCollectPopup;
    public Image HomeTeamLogo;
    public Image AwayTeamLogo;
    public Text HomeTeamName;
    public Text AwayTeamName;
    public Text HomeScore;
    public Text AwayScore;
    public Text RewardValue;
    public Transform CollectButton;
    public ClickToggle ShowPopupToggle;

    private Bet bet;
    private System.Action callback;

    private void Awake ()
    {
        showCollectPopup = PlayerPrefs.GetInt (SHOW_COLLECT_POPUP_STATUS, 1);
        Hide ();
        GlobalEventManager.AddListener<Match, Bet, System.Action> (GlobalEvent.SHOW_COLLECT_POPUP, Show);
    }

    private void OnDestroy ()
    {
        GlobalEventManager.RemoveListener<Match, Bet, System.Action> (GlobalEvent.SHOW_COLLECT_POPUP, Show);
    }

    private void Show (Match match, Bet bet, System.Action callback)
    {
        this.bet = bet;
        this.callback = callback;

        // With no match, the team names come from TeamUtils abbreviations of the bet's team ids
        // rather than from match names.
        if (match == null)
        {
            HomeTeamLogo.overrideSprite = TeamUtils.GetTeamLogo (bet.HomeId);
            AwayTeamLogo.overrideSprite = TeamUtils.GetTeamLogo (bet.AwayId);
            HomeTeamName.text = TeamUtils.GetTeamAbbreviation (bet.HomeId);
            AwayTeamName.text = TeamUtils.GetTeamAbbreviation (bet.AwayId);
        }
        else
        {
            HomeTeamLogo.overrideSprite = TeamUtils.GetTeamLogo (match.HomeId);
            AwayTeamLogo.overrideSprite = TeamUtils.GetTeamLogo (match.AwayId);
            HomeTeamName.text = match.HomeName;
            AwayTeamName.text = match.AwayName;
        }

        HomeScore.text = bet.HomeScore.ToString ();
        AwayScore.text = bet.AwayScore.ToString ();
        // Potential return is the stake times the bet's odd. For example, a stake of 100 at odd
        // 2.5 gives 250 before formatting.
        RewardValue.text = NumberUtils.FormatNumber (bet.BetValue * bet.GetOdd ());
        ShowPopupToggle.isOn = false;
        ShowAnimated ();
    }

    public void Collect ()
    {
        // The bet is wrapped in a one-element list. UpdateCoins receives whether the collection
        // produced a reward.
        PlayerManager.Instance.CollectBets (new List<Bet> (1){ bet }, UpdateCoins);
    }

    void UpdateCoins (bool hasReward)
    {
        // Runs before the reward check, so the caller is notified whether or not there is a
        // reward. Close here only happens as the coin animation's completion callback.
        callback ();

        if (hasReward)
        {
            GlobalEventManager.Broadcast<Vector3, System.Action> (GlobalEvent.START_COINS_ANIMATION, CollectButton.position, Close);
        }
    }

    public void DontShow ()
    {
        GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
        ToggleShowPopup ();
    }

    /// <summary>
    /// Flips the flag and persists it. Any stored value other than 1 becomes 1.
    /// </summary>
    public static void ToggleShowPopup ()
    {
        if (showCollectPopup == 1)
        {
            showCollectPopup = 0;
        }
        else
        {
            showCollectPopup = 1;
        }

        PlayerPrefs.SetInt (SHOW_COLLECT_POPUP_STATUS, showCollectPopup);
    }

    public static bool IsShowPopup ()
    {
        return showCollectPopup == 1;
    }
}
