/*
 * Picks which one, if any, of six sub-panels a match cell shows, based on the match state and the
 * player's bet, then fills in odds, circle colours and bet amounts. UpdateUI stores the match and
 * bet in fields that the button handlers reuse. Refresh reruns UpdateUI with those stored values,
 * and it is passed as the callback after collecting or dismissing so the cell redraws. Collecting
 * either opens a confirmation popup through a broadcast event or goes straight to PlayerManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MatchCellBetPanel : MonoBehaviour {

	
	public GameObject PlaceNewBetPanel;
	public GameObject BetStatusPanel;
	public GameObject BetUnavailablePanel;
	public GameObject BettingClosedPanel;
	public GameObject BetCollectedPanel;
	public GameObject GameEndedPanel;

	public Button DrawButton;
	public Text HomeOdd;
	public Text DrawOdd;
	public Text AwayOdd;

	public Image HomeCircle;
	public Image DrawCircle;
	public Image AwayCircle;

	public Button DismissButton;
	public Button CollectButton;
	
	public Text BetPlacedText;
	public Text BetValue;
	public Text ReturnValue;
	public Text ReturnLabel;

	public Text CollectedBetValue;
	public Text CollectedReturnValue;
	public Text CollectedReturnLabel;

	/// <summary>
	/// Fixed RGB colours for the outcome circles: red for lost, green for won, orange for pending,
	/// and grey for the two outcomes not chosen.
	/// </summary>
	private static Color red = new Color(194f / 255f, 21f / 255f, 54f / 255f);
	private static Color green = new Color(95f / 255f, 187f / 255f, 108f / 255f);
	private static Color orange = new Color(1, 166f / 255f, 23f / 255f);
	private static Color grey = new Color(161f / 255f, 163f / 255f, 166f / 255f);

	private Bet bet;
	private Match match;

	public void UpdateUI (Match match, Bet bet) {
		this.bet = bet;
		this.match = match;
		
		// Every panel is hidden first so the branches below only switch one on; a match state not
		// covered here leaves all six hidden.
		PlaceNewBetPanel.SetActive(false);
		BetStatusPanel.SetActive(false);
		BetUnavailablePanel.SetActive(false);		
		BettingClosedPanel.SetActive(false);
		BetCollectedPanel.SetActive(false);
		GameEndedPanel.SetActive(false);
		
		// A null match is treated like a finished one, so an existing bet can still be shown,
		// collected or dismissed.
		if (match == null || match.MatchState == Match.FINISHED_STATE) {
			if (bet != null){
				if(bet.Collected){
					BetCollectedPanel.SetActive(true);
					UpdateCollectedBetValue();
				}else{
					BetStatusPanel.SetActive(true);
					BetPlacedText.gameObject.SetActive (false);
					CollectButton.gameObject.SetActive (false);
					DismissButton.gameObject.SetActive (false);
					// Only one of the three status elements stays visible: collect for a won bet,
					// dismiss for a lost one, and the placed text for any other status.
					switch (bet.Status) {
					case Bet.BET_WON :
						CollectButton.gameObject.SetActive (true);
						break;
					case Bet.BET_LOST :
						DismissButton.gameObject.SetActive (true);
						break;
					default:
						BetPlacedText.gameObject.SetActive (true);
						break;
					}
					UpdateCircleColor();
					UpdateBetValue ();
				}
			}else{
				GameEndedPanel.SetActive(true);	
			}
		} else {
			switch (match.MatchState) {
			case Match.NON_STARTED_STATE:
				if (bet != null) {
					BetStatusPanel.SetActive (true);
					CollectButton.gameObject.SetActive (false);
					DismissButton.gameObject.SetActive (false);
					BetPlacedText.gameObject.SetActive (true);
					UpdateCircleColor();
					UpdateBetValue ();
				} else if (match.HomeOdd > 0 && match.AwayOdd > 0) {
					PlaceNewBetPanel.SetActive (true);
					DrawButton.interactable = match.DrawOdd > 0;
					HomeOdd.text = NumberUtils.FormatOdd (match.HomeOdd);
					DrawOdd.text = NumberUtils.FormatOdd (match.DrawOdd);
					AwayOdd.text = NumberUtils.FormatOdd (match.AwayOdd);
				} else {
					BetUnavailablePanel.SetActive (true);
				}
				break;
			
			case Match.LIVE_STATE:
				if (bet != null) {
					BetStatusPanel.SetActive (true);
					CollectButton.gameObject.SetActive (false);
					DismissButton.gameObject.SetActive (false);
					BetPlacedText.gameObject.SetActive (true);
					UpdateCircleColor();
					UpdateBetValue ();
				} else {
					BettingClosedPanel.SetActive (true);
				}
				break;
			}
		}
	}
	
	private void UpdateCircleColor(){
		Image chosenCircle;
		// Any selection other than home or away, including draw, highlights the draw circle.
		switch (bet.SelectedOdd) {
		case Bet.BET_ON_HOME:
			chosenCircle = HomeCircle;
			DrawCircle.color = grey;
			AwayCircle.color = grey;
			break;
		case Bet.BET_ON_AWAY:
			chosenCircle = AwayCircle;
			HomeCircle.color = grey;
			DrawCircle.color = grey;
			break;
		default:
			chosenCircle = DrawCircle;
			HomeCircle.color = grey;
			AwayCircle.color = grey;
			break;
		}
		
		switch (bet.Status) {
		case Bet.BET_LOST:
			chosenCircle.color = red;
			break;
		
		case Bet.BET_WON:
			chosenCircle.color = green;
			break;
		
		default:
			chosenCircle.color = orange;
			break;
		}
	}

	/// <summary>
	/// A lost bet shows its stake under "Lost"; otherwise the return is the stake times the chosen
	/// odd, e.g. a stake of 100 at odds of 2.5 shows 250.
	/// </summary>
	private void UpdateBetValue(){
		BetValue.text = NumberUtils.FormatNumber (bet.BetValue);
		switch (bet.Status) {
		case Bet.BET_LOST :
			ReturnLabel.text = "Lost";
			ReturnValue.text = NumberUtils.FormatNumber (bet.BetValue);
			break;
		default:
			ReturnLabel.text = "Return";
			ReturnValue.text = NumberUtils.FormatNumber (bet.BetValue * bet.GetOdd ());
			break;
		}
	}

	/// <summary>
	/// Same as UpdateBetValue, but writes to the collected panel's text fields.
	/// </summary>
	private void UpdateCollectedBetValue(){
		CollectedBetValue.text = NumberUtils.FormatNumber (bet.BetValue);
		switch (bet.Status) {
		case Bet.BET_LOST :
			CollectedReturnLabel.text = "Lost";
			CollectedReturnValue.text = NumberUtils.FormatNumber (bet.BetValue);
			break;
		default:
			CollectedReturnLabel.text = "Return";
			CollectedReturnValue.text = NumberUtils.FormatNumber (bet.BetValue * bet.GetOdd ());
			break;
		}
	}

	public void ShowPlaceBetPopup(int selectedOdd){
		GlobalEventManager.Broadcast<Match, Bet, int> (GlobalEvent.SHOW_PLACE_BET_POPUP, match, bet, selectedOdd);
	}

	public void CollectBet(){
		// When the collect popup is enabled, Refresh is handed to the popup as its callback;
		// otherwise the bet is collected at once.
		if (CollectPopup.IsShowPopup ()) {
			GlobalEventManager.Broadcast<Match, Bet, System.Action> (GlobalEvent.SHOW_COLLECT_POPUP, match, bet, Refresh);	
		}else{
			GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
			PlayerManager.Instance.CollectBets (new List<Bet> (1){ bet }, UpdateCoins);
		}
	}
	
	/// <summary>
	/// Passed to CollectBets as its callback; it redraws the cell, and coins fly from the collect
	/// button's position only when hasReward is true.
	/// </summary>
	private void UpdateCoins(bool hasReward) {
		Refresh ();
		if(hasReward)
			GlobalEventManager.Broadcast<Vector3, System.Action>(GlobalEvent.START_COINS_ANIMATION, CollectButton.transform.position, null);	
	}

	/// <summary>
	/// Dismissing goes through the same single-bet CollectBets call as collecting, with UpdateCoins
	/// as the callback.
	/// </summary>
	public void DismissBet(){
		GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);	
		PlayerManager.Instance.CollectBets (new List<Bet> (1) { bet }, UpdateCoins);
	}

	/// <summary>
	/// Relies on the match and bet stored by the last UpdateUI call.
	/// </summary>
	public void Refresh(){
		UpdateUI (match, bet);
	}
}
