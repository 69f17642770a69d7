/*
 * Builds the favourites page from three accordion sections: previous-week matches, today's matches
 * and next-week matches. Each section keeps only the matches that FavouritesManager reports as
 * favourite, and each cell shows the player's bet for that match. OnShow rebuilds the list and is
 * also registered for PLAYER_FAVS_UPDATED, so adding or removing a favourite elsewhere redraws the
 * page. ExtraDestroy removes that listener.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class FavsPage : BaseMainTabPage
{
	public ScrollRect ScrollView;

	protected override void ExtraAwake()
	{
		GlobalEventManager.AddListener(GlobalEvent.PLAYER_FAVS_UPDATED, OnShow);
	}

	protected override void ExtraDestroy()
	{
		GlobalEventManager.RemoveListener(GlobalEvent.PLAYER_FAVS_UPDATED, OnShow);
	}

	public override void OnShow()
	{
		// 1 is the top of a ScrollRect's vertical range, so each rebuild starts scrolled to the
		// top.
		ScrollView.verticalNormalizedPosition = 1;

		base.OnShow();

		bool isRecentMatchesShown = false;
		bool isTodayMatchesShown = false;
		bool isUpcomingMatchesShown = false;

		// Recent Matches
		Accordion accr = InstantiateAccordion("prev");
		accr.Init(0, null, "Previous Matches", null, false);
		accr.transform.SetParent(ScrollView.content.transform, false);

		var recentMatches = MatchesManager.Instance.GetPrevWeekMatches();
		// The section is added to the content even when no match qualifies; the flag only records
		// whether it got any cell.
		for(int i = 0; i < recentMatches.Count; i++)
		{
			Match match = recentMatches[i];
			if(FavouritesManager.Instance.IsFavouriteMatch(match))
			{
				MatchCell item = InstantiateMatchCell(match.Id);
				item.UpdateUI(match, PlayerManager.Instance.GetMatchBet(match.Id));
				accr.AddChild(item);
				isRecentMatchesShown = true;
			}
		}		
		
		// Today's Matches
		Accordion acct = InstantiateAccordion("today");
		acct.Init(1, null, "Today's Matches", null, false);
		acct.transform.SetParent(ScrollView.content.transform, false);

		var todayMatches = MatchesManager.Instance.GetTodayMatches();
		for(int i = 0; i < todayMatches.Count; i++)
		{
			Match match = todayMatches[i];
			if(FavouritesManager.Instance.IsFavouriteMatch(match))
			{
				MatchCell item = InstantiateMatchCell(match.Id);
				item.UpdateUI(match, PlayerManager.Instance.GetMatchBet(match.Id));
				acct.AddChild(item);
				isTodayMatchesShown = true;
			}
		}
		// The today and upcoming sections get Show only when they hold at least one cell.
		if(isTodayMatchesShown) acct.Show();

		// Upcoming Matches
		Accordion accu = InstantiateAccordion("upcoming");
		accu.Init(2, null, "Upcoming Matches", null, false);
		accu.transform.SetParent(ScrollView.content.transform, false);

		var upcomingMatches = MatchesManager.Instance.GetNextWeekMatches();
		for(int i = 0; i < upcomingMatches.Count; i++)
		{
			Match match = upcomingMatches[i];
			if(FavouritesManager.Instance.IsFavouriteMatch(match))
			{
				MatchCell item = InstantiateMatchCell(match.Id);
				item.UpdateUI(match, PlayerManager.Instance.GetMatchBet(match.Id));
				accu.AddChild(item);
				isUpcomingMatchesShown = true;
			}
		}

		if(isUpcomingMatchesShown) accu.Show();

		// Previous matches get Show only as a fallback, for example when favourites played last
		// week but have nothing today or next week.
		if(!isTodayMatchesShown && !isUpcomingMatchesShown && isRecentMatchesShown) accr.Show();

	}

	public void ManageFavourites()
	{
		GlobalEventManager.Broadcast(GlobalEvent.SHOW_MANAGE_FAVOURITE_PAGE);
		GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
	}
}
