/*
 * Shows the detail page for one match. Show fills in the logos, names and bet amounts once, while
 * RefreshUI redraws the scores, date and state, and reruns on match update events. The shown match
 * is kept in the static MatchInfo, which RefreshUI and UpdateUI both read. Listeners are added in
 * ExtraStart and removed in ExtraDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MatchInfoPage : BaseMainPage {

	/// <summary>
	/// Static, so it keeps the last shown match after the page closes; RefreshUI does nothing while
	/// it is null.
	/// </summary>
	public static Match MatchInfo;	

	public const string FORMATION_TAB_ID = "FORMATION";
	public const string LIVESTRAM_TAB_ID = "LIVESTREAM";

	public GameObject LeftCorner;

	public Image LeagueLogo;
	public Text LeagueName;
	public Text MatchStatus;
	public Text MatchDate;
	public Text HourMarker;
	
	public GameObject BetValuePanel;
	public Text BetValue;
	public GameObject ReturnPanel;
	public Text ReturnValue;	

	public GameObject FTScorePanel;
	public Text HomeFTScore;
	public Text AwayFTScore;

	public Image HomeTeamLogo;
	public Text HomeTeamName;

	public GameObject VSText;
	public GameObject ScorePanel;
	public Text HomeScore;
	public Text AwayScore;

	public Image AwayTeamLogo;
	public Text AwayTeamName;

	public TabGroup TabGroup;

	protected override void ExtraStart(){
		GlobalEventManager.AddListener<Match, Bet> (GlobalEvent.SHOW_MATCH_INFO_PAGE, Show);
		GlobalEventManager.AddListener<string> (GlobalEvent.UPDATED_MATCH, UpdateUI);
		GlobalEventManager.AddListener (GlobalEvent.UPDATED_MATCHES, RefreshUI);
	}
	
	protected override void ExtraDestroy(){
		GlobalEventManager.RemoveListener<Match, Bet> (GlobalEvent.SHOW_MATCH_INFO_PAGE, Show);
		GlobalEventManager.RemoveListener<string> (GlobalEvent.UPDATED_MATCH, UpdateUI);
		GlobalEventManager.RemoveListener (GlobalEvent.UPDATED_MATCHES, RefreshUI);
	}

	private void Show(Match match, Bet bet){
		MatchInfo = match;

		// Moves LeftCorner to the end of its parent's children so it draws above its siblings.
		LeftCorner.transform.SetAsLastSibling();

		LeagueLogo.sprite = TeamUtils.GetLeagueLogo(match.LeagueId);
		LeagueName.text = TeamUtils.GetLeagueName(match.LeagueId);
		
		RefreshUI();
		
		// Without a bet, both panels are hidden and their texts reset to 0; with one, the return
		// is the stake times the chosen odd.
		if(bet == null){
			BetValuePanel.SetActive(false);
			BetValue.text = "0";
			
			ReturnPanel.SetActive(false);
			ReturnValue.text = "0";
		}else{
			BetValuePanel.SetActive(true);
			BetValue.text = NumberUtils.FormatNumber (bet.BetValue);
			
			ReturnPanel.SetActive(true);
			ReturnValue.text = NumberUtils.FormatNumber (bet.BetValue * bet.GetOdd ());
		}

		HomeTeamLogo.overrideSprite = TeamUtils.GetTeamLogo(match.HomeId);
		HomeTeamName.text = match.HomeName;
		
		AwayTeamLogo.overrideSprite = TeamUtils.GetTeamLogo(match.AwayId);
		AwayTeamName.text = match.AwayName;

		// The page opens only after all fields are filled, then always starts on the formation
		// tab.
		base.Show ();
		TabGroup.GoToTab(FORMATION_TAB_ID);
	}

	private void RefreshUI(){
		if (MatchInfo != null) {
			HomeScore.text = MatchInfo.HomeScore.ToString ();
			AwayScore.text = MatchInfo.AwayScore.ToString ();
			
			HomeFTScore.text = MatchInfo.HomeFTScore.ToString ();
			AwayFTScore.text = MatchInfo.AwayFTScore.ToString ();

			// The full-time panel hides when either full-time score is negative or both match the
			// current score: a 2-1 score with full time 2-1 hides it, while 2-1 with full time 1-1
			// shows it.
			if (MatchInfo.HomeFTScore < 0 || MatchInfo.AwayFTScore < 0
			    || (MatchInfo.HomeFTScore == MatchInfo.HomeScore && MatchInfo.AwayFTScore == MatchInfo.AwayScore)) {
				FTScorePanel.SetActive (false);
			}else{
				FTScorePanel.SetActive (true);
			}    
			
			// hh is a 12-hour clock, so the AM/PM marker is written separately to HourMarker.
			if(MatchInfo.MatchDate.Date == DateTime.Today) {
				MatchDate.text = MatchInfo.MatchDate.ToString("'Today' hh:mm");
			}else{
				MatchDate.text = MatchInfo.MatchDate.ToString("MMM dd hh:mm");
			}
			HourMarker.text = MatchInfo.MatchDate.ToString ("tt");
			
			switch (MatchInfo.MatchState) {
			case Match.NON_STARTED_STATE :
				VSText.SetActive (true);
				ScorePanel.SetActive (false);
				MatchStatus.text = "Upcoming";
				MatchDate.gameObject.SetActive (true);
				HourMarker.gameObject.SetActive (true);
				break;
			case Match.LIVE_STATE :
				VSText.SetActive (false);
				ScorePanel.SetActive (true);
				MatchStatus.text = "Live";
				MatchDate.gameObject.SetActive (false);
				HourMarker.gameObject.SetActive (false);
				break;
			default:
				VSText.SetActive (false);
				ScorePanel.SetActive (true);
				MatchStatus.text = "Ended";
				MatchDate.gameObject.SetActive (true);
				HourMarker.gameObject.SetActive (true);
				break;
			}
		}
	}

	private void UpdateUI(string matchId){
		// Only the event for the shown match triggers a redraw, and only while the page object is
		// active.
		if (gameObject.activeSelf && matchId.Equals (MatchInfo.Id)) {
			RefreshUI ();
		}
	}

	/// <summary>
	/// Tabs are switched off before the base close runs.
	/// </summary>
	public override void Close(){
		TabGroup.SetAllTabsOff ();
		base.Close ();
	}
}
