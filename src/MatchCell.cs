/*
 * Fills one match row either from a Match or, when that is null, from a Bet alone. It shows names,
 * logos, date, score and live state, keeps the team ids for the two favourite toggles, and passes
 * both objects on to the bet panel. The toggles add or remove the team as a favourite and flip
 * themselves back if the call fails. Refresh redraws from the stored match and bet.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MatchCell : AccordionChild {

	public ClickToggle HomeFavToggle;
	public Text HomeTeamName;
	public Image HomeTeamLogo;

	public ClickToggle AwayFavToggle;
	public Text AwayTeamName;
	public Image AwayTeamLogo;
	
	public GameObject VSText;

	public GameObject ScorePanel;
	public Text HomeTeamScore;
	public Text AwayTeamScore;

	public GameObject LiveIndicator;

	public GameObject MatchDatePanel;
	public Text MatchDate;
	public Text HourMarker;

	public MatchCellBetPanel BetPanel;

	/// <summary>
	/// Either field may be null; UpdateUI uses the bet's data only when match is null.
	/// </summary>
	Match match;
	Bet bet;

	/// <summary>
	/// Set on both branches of UpdateUI so the favourite toggles work the same for match-backed and
	/// bet-only cells.
	/// </summary>
	string homeId;
	string awayId;

	public void UpdateUI (Match match, Bet bet) {
		this.match = match;
		this.bet = bet;
		if(match != null) {
			HomeTeamName.text = match.HomeName;
			HomeTeamLogo.overrideSprite = TeamUtils.GetTeamLogo (match.HomeId);
			AwayTeamName.text = match.AwayName;
			AwayTeamLogo.overrideSprite = TeamUtils.GetTeamLogo (match.AwayId);
			
			// Dates within a day of today get a word label. "hh" is the 12-hour clock, and
			// HourMarker holds the "tt" AM/PM part, so 15:30 today shows "Today 03:30" with "PM".
			if (match.MatchDate.Date == System.DateTime.Today) {
				MatchDate.text = match.MatchDate.ToString ("'Today' hh:mm");
			} else if (match.MatchDate.Date == System.DateTime.Today.AddDays (1)) {
				MatchDate.text = match.MatchDate.ToString ("'Tomorrow' hh:mm");
			} else if (match.MatchDate.Date == System.DateTime.Today.AddDays (-1)) {
				MatchDate.text = match.MatchDate.ToString ("'Yesterday' hh:mm");
			} else {
				MatchDate.text = match.MatchDate.ToString ("MMM dd hh:mm");
			}
			
			HourMarker.text = match.MatchDate.ToString ("tt");
			
			// A negative full-time score on either side counts as not set, and the running scores
			// are shown instead.
			if (match.HomeFTScore < 0 || match.AwayFTScore < 0) {
				HomeTeamScore.text = match.HomeScore.ToString ();
				AwayTeamScore.text = match.AwayScore.ToString ();
				
			} else {
				HomeTeamScore.text = match.HomeFTScore.ToString ();
				AwayTeamScore.text = match.AwayFTScore.ToString ();
			}

			// A state outside these three leaves the panels' visibility as it was.
			switch (match.MatchState) {
			case Match.NON_STARTED_STATE:
				LiveIndicator.SetActive(false);
				MatchDatePanel.SetActive(true);
				VSText.SetActive(true);
				ScorePanel.SetActive(false);
				break;
			case Match.LIVE_STATE:
				LiveIndicator.SetActive(true);
				MatchDatePanel.SetActive(false);
				VSText.gameObject.SetActive(false);
				ScorePanel.SetActive(true);
				break;
			case Match.FINISHED_STATE:
				LiveIndicator.SetActive(false);
				MatchDatePanel.SetActive(true);
				VSText.SetActive(false);
				ScorePanel.SetActive(true);
				break;
			}
			homeId = match.HomeId;
			awayId = match.AwayId;
		} else {
			// A bet-only cell shows team abbreviations and is always drawn as a finished result
			// with the score visible.
			HomeTeamName.text = TeamUtils.GetTeamAbbreviation (bet.HomeId);
			HomeTeamLogo.overrideSprite = TeamUtils.GetTeamLogo (bet.HomeId);
			AwayTeamName.text = TeamUtils.GetTeamAbbreviation (bet.AwayId);
			AwayTeamLogo.overrideSprite = TeamUtils.GetTeamLogo (bet.AwayId);
			
			MatchDate.text = bet.MatchDate.ToString ("MMM dd hh:mm");
			HourMarker.text = bet.MatchDate.ToString ("tt");
			
			HomeTeamScore.text = bet.HomeScore.ToString ();
			AwayTeamScore.text = bet.AwayScore.ToString ();

			LiveIndicator.SetActive(false);
			MatchDatePanel.SetActive(true);
			VSText.SetActive(false);
			ScorePanel.SetActive(true);

			homeId = bet.HomeId;
			awayId = bet.AwayId;
		}

		HomeFavToggle.isOn = FavouritesManager.Instance.IsFavouriteTeam (homeId);
		AwayFavToggle.isOn = FavouritesManager.Instance.IsFavouriteTeam (awayId);

		BetPanel.UpdateUI (match, bet);
	}

	public void ShowMatchInfo () {
		GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
		// Bet-only cells have no match data to open, so a message is shown instead.
		if (match == null) {
			GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "No information is available for this match");
		} else {
			GlobalEventManager.Broadcast(GlobalEvent.SHOW_MATCH_INFO_PAGE, match, bet);
		}
	}
	
	/// <summary>
	/// The toggle has already flipped when this runs. The failure callbacks set it back, and
	/// success broadcasts UPDATED_MATCHES. Only adding plays the click sound.
	/// </summary>
	public void ToggleHomeFavourite () {
		if(HomeFavToggle.isOn) {
			GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
			FavouritesManager.Instance.AddFavourite (homeId, Favourite.TYPE_TEAM, (a) => {
				GlobalEventManager.Broadcast(GlobalEvent.UPDATED_MATCHES);
			}, () => {
				HomeFavToggle.isOn = false;
			});
		} else {
			FavouritesManager.Instance.RemoveFavourite (homeId, Favourite.TYPE_TEAM, () => {
				GlobalEventManager.Broadcast(GlobalEvent.UPDATED_MATCHES);
			}, () => {
				HomeFavToggle.isOn = true;
			});
		}
	}
	
	public void ToggleAwayFavourite () {
		if(AwayFavToggle.isOn) {
			GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
			FavouritesManager.Instance.AddFavourite (awayId, Favourite.TYPE_TEAM, (a) => {
				GlobalEventManager.Broadcast(GlobalEvent.UPDATED_MATCHES);
			}, () => {
				AwayFavToggle.isOn = false;
			});
		} else {
			FavouritesManager.Instance.RemoveFavourite (awayId, Favourite.TYPE_TEAM, () => {
				GlobalEventManager.Broadcast(GlobalEvent.UPDATED_MATCHES);
			}, () => {
				AwayFavToggle.isOn = true;
			});
		}
	}

	public void Refresh () {
		UpdateUI (match, bet);
	}

	/// <summary>
	/// Stores the new bet before redrawing, so later Refresh() calls keep it.
	/// </summary>
	public void Refresh (Bet bet) {
		this.bet = bet;
		UpdateUI (match, bet);
	}
}
