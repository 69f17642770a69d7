/*
 * Runs a two-step picker for adding a favourite league or team. Show resets every panel, then
 * fills the league list with pooled items. Picking a league fades the list out and shows that
 * league's details. Unless the page is league-only, it also lifts the league panel to the upper
 * half and offers a team picker; picking a team swaps the team list for that team's details. The
 * Add methods pass the stored id to FavouritesManager, and on success the caller's callback runs,
 * the page closes and PLAYER_FAVS_UPDATED is broadcast.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SelectFavPage : Closeable {

	/// <summary>
	/// Length of each tween, also used as the delay for fade-ins so that they start as the matching
	/// fade-out ends.
	/// </summary>
	const float ANIMATION_TIME = 0.25f;

	public Text Title;

	public CanvasGroup LeagueContent;
	public RectTransform FavLeaguePanel;
	public CanvasGroup LeagueData;
	public Image LeagueLogo;
	public Text FavLeagueName;
	public CanvasGroup FavLeagueButton;

	public ScrollRect TeamsContentScroll;
	public CanvasGroup TeamContent;
	public CanvasGroup PickTeamPanel;
	public CanvasGroup TeamData;
	public Image TeamLogo;
	public Text FavTeamName;

	public CanvasGroup HeaderGroup;
	

	/// <summary>
	/// When set, Show leaves the title and FavLeagueButton untouched, and picking a team hides
	/// FavLeagueButton until RemoveTeam brings it back.
	/// </summary>
	bool firstSelection;
	/// <summary>
	/// When set, choosing a league stops at its details, with no panel slide and no team picker.
	/// </summary>
	bool selectLeagueOnly;
	string selectedLeagueId, selectedTeamId;

	/// <summary>
	/// Spawned items are tracked here so that ClearLeaguesItems and ClearTeamsItems can return them
	/// to the pool.
	/// </summary>
	List<SelectFavItem> selectLeaguesItems;
	List<SelectFavItem> selectTeamsItems;

	System.Action<Favourite> addFavCallback;

	void Awake () {
		selectLeaguesItems = new List<SelectFavItem> ();
		selectTeamsItems = new List<SelectFavItem> ();
	}

	public void Show (bool firstSelection, bool leagueOnly, System.Action<Favourite> callback) {
		this.firstSelection = firstSelection;
		this.selectLeagueOnly = leagueOnly;
		this.addFavCallback = callback;
		// League-only mode shows FavLeagueButton and the full flow hides it.
		if (!firstSelection) {
			if (leagueOnly) {
				Title.text = "Choose your favourite league";
				FavLeagueButton.gameObject.SetActive (true);
			} else {
				Title.text = "Choose a league";
				FavLeagueButton.gameObject.SetActive (false);
			}
		}
		// Puts every group back in the league-list state, in case the page was closed partway
		// through. Setting anchorMin to (0,0) undoes the (0,0.5) slide made by OnLeagueSelected.
		LeagueData.alpha = 0;
		LeagueData.gameObject.SetActive (false);
		LeagueContent.alpha = 1;
		LeagueContent.gameObject.SetActive (true);
		TeamContent.alpha = 0;
		TeamContent.gameObject.SetActive (false);
		PickTeamPanel.alpha = 0;
		PickTeamPanel.gameObject.SetActive (false);
		TeamData.alpha = 0;
		TeamData.gameObject.SetActive (false);
		HeaderGroup.alpha = 1;
		FavLeaguePanel.anchorMin = new Vector2 (0f, 0f);
		// load leauges data
		List<League> leagues = TeamUtils.GetLeagues ();
		// Items are added without clearing first. Hide is what empties this list, so Show relies
		// on the page having been hidden or closed since its last call.
		foreach (League league in leagues) {
			SelectFavItem item = PoolingSystem.Instance.SpawnSelectFavItem ();
			item.transform.SetParent (LeagueContent.transform, false);
			item.UpdateUI (league.Id, league.Name, TeamUtils.GetLeagueLogo (league.Id), OnLeagueSelected);
			selectLeaguesItems.Add (item);
		}
		gameObject.SetActive (true);
		base.Show ();
	}


	void OnLeagueSelected (string leagueId) {
		this.selectedLeagueId = leagueId;
		LeagueLogo.overrideSprite = TeamUtils.GetLeagueLogo (leagueId);
		FavLeagueName.text = TeamUtils.GetLeagueName (leagueId);
		TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (HeaderGroup, 0, ANIMATION_TIME, 0, null));
		TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (LeagueContent, 0, ANIMATION_TIME, 0, delegate() {
			LeagueContent.gameObject.SetActive (false);
		}));
		LeagueData.gameObject.SetActive (true);
		TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (LeagueData, 1, ANIMATION_TIME, ANIMATION_TIME, null));
		// Moves anchorMin from (0,0) to (0,0.5) after the fades, so the league panel takes the
		// upper half of its parent.
		if (!selectLeagueOnly) {
			TweenAnimator.Instance.AddAnimation (new AnchorsTweenAnimation 
				(FavLeaguePanel, new Vector2 (0f, 0.5f), new Vector2 (1f, 1f), ANIMATION_TIME, ANIMATION_TIME, null));
			PickTeamPanel.gameObject.SetActive (true);
			TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (PickTeamPanel, 1, ANIMATION_TIME, ANIMATION_TIME, null));
		}
	}

	/// <summary>
	/// Undoes OnLeagueSelected: the header and league list fade back in once the details fade out.
	/// In the full flow it also despawns the team items, slides the panel back to full height and
	/// fades out all three team groups.
	/// </summary>
	public void RemoveLeague () {
		GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
		TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (HeaderGroup, 1, ANIMATION_TIME, ANIMATION_TIME, null));
		LeagueContent.gameObject.SetActive (true);
		TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (LeagueContent, 1, ANIMATION_TIME, ANIMATION_TIME, null));
		TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (LeagueData, 0, ANIMATION_TIME, 0, delegate() {
			LeagueData.gameObject.SetActive (false);
		}));
		if (!selectLeagueOnly) {
			ClearTeamsItems ();
			TweenAnimator.Instance.AddAnimation (new AnchorsTweenAnimation 
				(FavLeaguePanel, new Vector2 (0f, 0f), new Vector2 (1f, 1f), ANIMATION_TIME, 0, null));
			TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (TeamContent, 0, ANIMATION_TIME, 0, delegate() {
				TeamContent.gameObject.SetActive (false);
			}));
			TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (PickTeamPanel, 0, ANIMATION_TIME, 0, delegate() {
				PickTeamPanel.gameObject.SetActive (false);
			}));
			TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (TeamData, 0, ANIMATION_TIME, 0, delegate() {
				TeamData.gameObject.SetActive (false);
			}));
		}
	}

	/// <summary>
	/// Loads the teams of the league stored by OnLeagueSelected, with the scroll reset to the top
	/// before the items are added.
	/// </summary>
	public void PickTeam () {
		GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
		TeamsContentScroll.verticalNormalizedPosition = 1f;
		// load teams
		List<Team> leagues = TeamUtils.GetTeams (selectedLeagueId);
		foreach (Team league in leagues) {
			SelectFavItem item = PoolingSystem.Instance.SpawnSelectFavItem ();
			item.transform.SetParent (TeamContent.transform, false);
			item.UpdateUI (league.Id, league.Name, TeamUtils.GetTeamLogo (league.Id), OnTeamSelected);
			selectTeamsItems.Add (item);
		}
		TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (PickTeamPanel, 0, ANIMATION_TIME, 0, delegate() {
			PickTeamPanel.gameObject.SetActive (false);
		}));
		TeamContent.gameObject.SetActive (true);
		TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (TeamContent, 1, ANIMATION_TIME, ANIMATION_TIME, null));
	}

	/// <summary>
	/// The team items are despawned right away while their group keeps fading, and the next
	/// PickTeam spawns a fresh list.
	/// </summary>
	void OnTeamSelected (string teamId) {
		this.selectedTeamId = teamId;
		TeamLogo.overrideSprite = TeamUtils.GetTeamLogo (teamId);
		FavTeamName.text = TeamUtils.GetTeamName (teamId);
		TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (TeamContent, 0, ANIMATION_TIME, 0, delegate() {
			TeamContent.gameObject.SetActive (false);
		}));
		TeamData.gameObject.SetActive (true);
		TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (TeamData, 1, ANIMATION_TIME, ANIMATION_TIME, null));
		if (firstSelection) {
			TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (FavLeagueButton, 0, ANIMATION_TIME, 0, delegate () {
				FavLeagueButton.gameObject.SetActive (false);
			}));
		}
		ClearTeamsItems ();
	}

	public void RemoveTeam () {
		GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
		TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (TeamData, 0, ANIMATION_TIME, 0, delegate() {
			TeamData.gameObject.SetActive (false);
		}));
		PickTeamPanel.gameObject.SetActive (true);
		TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (PickTeamPanel, 1, ANIMATION_TIME, ANIMATION_TIME, null));
		if (firstSelection) {
			FavLeagueButton.gameObject.SetActive (true);
			TweenAnimator.Instance.AddAnimation (new AlphaTweenAnimation (FavLeagueButton, 1, ANIMATION_TIME, ANIMATION_TIME, null));
		}
	}

	/// <summary>
	/// The failure callback is empty, so after a failed add the page stays open with its selection.
	/// </summary>
	public void AddLeagueFavourite () {
		GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
		FavouritesManager.Instance.AddFavourite (selectedLeagueId, Favourite.TYPE_LEAGUE, OnAddFavSuccess, delegate() {});
	}

	public void AddTeamFavourite () {
		GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
		FavouritesManager.Instance.AddFavourite (selectedTeamId, Favourite.TYPE_TEAM, OnAddFavSuccess, delegate() {});
	}

	/// <summary>
	/// The caller's callback runs before Close. Close then deactivates the page and despawns both
	/// lists.
	/// </summary>
	void OnAddFavSuccess (Favourite favourite) {
		if (addFavCallback != null) {
			addFavCallback (favourite);
		}
		Close ();
		GlobalEventManager.Broadcast (GlobalEvent.PLAYER_FAVS_UPDATED);
	}

	void ClearLeaguesItems () {
		foreach (SelectFavItem item in selectLeaguesItems) {
			PoolingSystem.Instance.DespawnSelectFavItem (item);
		}
		selectLeaguesItems.Clear ();
	}

	void ClearTeamsItems () {
		foreach (SelectFavItem item in selectTeamsItems) {
			PoolingSystem.Instance.DespawnSelectFavItem (item);
		}
		selectTeamsItems.Clear ();
	}

	public void GoBack () {
		GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
		Close ();
	}

	/// <summary>
	/// base.Close runs first; Hide then deactivates the object and returns all spawned items to the
	/// pool.
	/// </summary>
	public override void Close () {
		base.Close ();
		Hide();
	}

	public void Hide () {
		gameObject.SetActive (false);
		ClearLeaguesItems ();
		ClearTeamsItems ();
	}

}
