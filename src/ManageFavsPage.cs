/*
 * Lists the player's favourite leagues and teams in two scroll views, using pooled
 * FavouriteListItems keyed by FavItemId. Show rebuilds both lists from PlayerManager's favourites.
 * Items chosen through SelectFavPage return via OnAddFav, which re-enables an existing item or
 * adds a new one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ManageFavsPage : BaseMainPage {

	public SelectFavPage SelectFav;

	public ScrollRect LeaguesScrollView;
	public GameObject LeaguesEmptyView;
	
	public ScrollRect TeamsScrollView;
	public GameObject TeamsEmptyView;

	/// <summary>
	/// Keyed by FavItemId, so each favourite has at most one list item at a time.
	/// </summary>
	Dictionary <string, FavouriteListItem> favItems;

	protected override void ExtraStart () {
		GlobalEventManager.AddListener(GlobalEvent.SHOW_MANAGE_FAVOURITE_PAGE, Show);
		favItems = new Dictionary<string, FavouriteListItem>();
	}

	protected override void ExtraDestroy () {
		GlobalEventManager.RemoveListener(GlobalEvent.SHOW_MANAGE_FAVOURITE_PAGE, Show);
	}

	/// <summary>
	/// The lists are rebuilt before base.Show runs, so the page appears already filled.
	/// </summary>
	protected override void Show () {
		SelectFav.gameObject.SetActive (false);
		UpdateFavLists ();
		base.Show ();
	}

	void UpdateFavLists () {
		ClearFavItems ();
		// Both empty views start visible, and AddNewFavItem hides each one as soon as an item
		// lands in its list.
		LeaguesEmptyView.SetActive(true);
		TeamsEmptyView.SetActive(true);

		foreach (var fav in PlayerManager.Instance.Player.Favourites.Values) {
			AddNewFavItem(fav);
		}
	}

	public void SelectLeague () {
		GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
		// SelectLeague and SelectTeam differ only in the second argument passed to SelectFav.Show.
		SelectFav.Show(false, true, OnAddFav);
	}

	public void SelectTeam () {
		GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
		SelectFav.Show(false, false, OnAddFav);
	}

	void OnAddFav (Favourite favourite) {
		// An id already present is re-enabled rather than added again, because Dictionary.Add
		// throws on a duplicate key.
		if (favItems.ContainsKey(favourite.FavItemId)) {
			favItems[favourite.FavItemId].SetAsEnabled();
		} else {
			AddNewFavItem(favourite);
		}
	}

	void AddNewFavItem (Favourite favourite) {
		FavouriteListItem listItem = PoolingSystem.Instance.SpawnFavListItem ();
		favItems.Add(favourite.FavItemId, listItem);
		listItem.UpdateUI(favourite);

		// An item of any other type is kept in favItems but is not parented to either list and
		// clears neither empty view.
		switch (favourite.ItemType) {
		case Favourite.TYPE_LEAGUE:
			listItem.transform.SetParent(LeaguesScrollView.content.transform, false);
			LeaguesEmptyView.SetActive(false);
			break;
			case Favourite.TYPE_TEAM:
			listItem.transform.SetParent(TeamsScrollView.content.transform, false);
			TeamsEmptyView.SetActive(false);
			break;
		}
	}

	void ClearFavItems () {
		foreach(var pair in favItems) {
			PoolingSystem.Instance.DespawnFavListItem(pair.Value);
		}
		favItems.Clear();
	}
}
