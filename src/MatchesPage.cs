/*
 * Builds one accordion per league, with favourite leagues first, and fills them with match cells
 * for the date chosen in DateChooser. OnShow rebuilds the accordions and resets the chooser.
 * OnDateChanged clears the cells and adds each league's matches, along with the player's bet for
 * each match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MatchesPage : BaseMainTabPage {

	/// <summary>
	/// A pending date to open on; OnShow converts it into a day offset from today and then clears
	/// it.
	/// </summary>
	public static DateTime? Date;

	public ScrollRect ScrollView;

	public DateChooser DateChooser;
	public GameObject Loading;

	public override void OnShow() {
		ScrollView.verticalNormalizedPosition = 1;
		base.OnShow ();
		// Shows the loading indicator until OnDateChanged hides it.
		OnDateBeginDrag ();
		List<League> leagues = TeamUtils.GetLeagues ();
		int accordionIndex = 0;
		for(int i = 0; i < leagues.Count; i++){
			League league = leagues[i];
			if(FavouritesManager.Instance.IsFavouriteLeague(league.Id)){
				CreateLeagueAccordion(accordionIndex, league, true);
				accordionIndex++;
			}
		}
		for(int i = 0; i < leagues.Count; i++){
			League league = leagues[i];
			if(!FavouritesManager.Instance.IsFavouriteLeague(league.Id)){
				CreateLeagueAccordion(accordionIndex, league, false);
				accordionIndex++;
			}
		}

		int newDateIndex = 0;
		if (Date != null) {
			// The offset is in whole days, e.g. a date two days ahead gives 2; when Date is null,
			// the chooser is reset to index 0.
			newDateIndex = (int)((DateTime)Date - DateTime.Today).TotalDays;

			Date = null;
		}
		DateChooser.Reset (newDateIndex);
	}
	
	private void CreateLeagueAccordion(int index, League league, bool toggleOn){
		Accordion leagueAccordion = InstantiateAccordion (league.Id);
		leagueAccordion.Init(
			index, 
			TeamUtils.GetLeagueLogo(league.Id),
			league.Name,
			delegate() {
				// Toggling the star adds or removes the league as a favourite; the second callback
				// in each call flips the toggle back to its previous state.
				if(leagueAccordion.header.extraToggle.isOn){
					GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);

					FavouritesManager.Instance.AddFavourite(league.Id, Favourite.TYPE_LEAGUE, 
						delegate(Favourite obj){}, 
						delegate{
							leagueAccordion.header.extraToggle.isOn = false;
						}
					);	
				}else{
					FavouritesManager.Instance.RemoveFavourite(league.Id, Favourite.TYPE_LEAGUE, 
						delegate(){}, 
						delegate{
							leagueAccordion.header.extraToggle.isOn = true;
						}
					);
				}
			},
			toggleOn);
		leagueAccordion.transform.SetParent (ScrollView.content.transform, false);
	}

	public void OnDateBeginDrag(){
		Loading.SetActive (true);
	}

	public void OnDateChanged(DateTime newDate){
		Loading.SetActive (false);
		ScrollView.verticalNormalizedPosition = 1;
		ClearMatches ();
		List<League> leagues = TeamUtils.GetLeagues ();

		foreach(League league in leagues){
			Accordion leagueAccordion = GetAccordion(league.Id);

			// Leagues with no accordion are skipped, and an accordion is shown only when the date
			// has matches for it.
			if(leagueAccordion == null)
				continue;
			
			leagueAccordion.ResetContent();
			
			List<Match> matches = MatchesManager.Instance.GetLeagueMatches (league.Id, newDate);
			
			for(int j = 0; j < matches.Count; j++){
				Match match = matches[j];
				MatchCell cell = InstantiateMatchCell(match.Id);
				cell.UpdateUI(match, PlayerManager.Instance.GetMatchBet(match.Id));
				leagueAccordion.AddChild(cell);
			}
			if(matches.Count > 0)
				leagueAccordion.Show();
		}
	}

	public void Search(){
		GlobalEventManager.Broadcast (GlobalEvent.SHOW_SEARCH_POPUP);
	}
}
