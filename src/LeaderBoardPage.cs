/*
 * Shows a leaderboard along two independent axes: friends or world scope (friendsOnly) and coins
 * or wins (handleIndecator). Together they select one of four cached lists, each paired with the
 * player's own entry. RequestLeaderBoardData either asks GameServicesManager for the selected
 * list, with the matching Fill method as callback, or replays the cached copy. Each Fill method
 * stores what it receives and passes it to CreateLeaderBoardEntries, which spawns pooled rows
 * under the scroll content. Every view change first returns the current rows to the pool, so only
 * the newly selected list is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.UI.Extensions;

public class LeaderBoardPage : BaseMainTabPage {

	protected const float ANIMATION_TIME = 0.25f;

	public Text EarnedLabel;
	public Text Rank;
	public Text PlayerName;
	public Text Earned;

	public Transform Handle;

	public ScrollRect ScrollView;

	public ClickToggle Friend;
	
	public GameObject notLoggedInPage;
	
	public CanvasGroup FriendLabel;
	public CanvasGroup WorldLabel;
	
	public GameObject noDataLabel;
	public GameObject playerInfoPanel;

	/// <summary>
	/// True selects the wins metric and false selects coins; this matches the handle at -17 or 17
	/// and the "Wins"/"Coins earned" label set in Switch and OnShow.
	/// </summary>
	bool handleIndecator;
	bool friendsOnly;

	/// <summary>
	/// Rows currently spawned into the scroll content; ClearLeaderBoardElements hands them back to
	/// PoolingSystem.
	/// </summary>
	List<LeaderBoardElement> leaderBoardElements;
	/// <summary>
	/// A null list means it has not been fetched since the last OnShow, so RequestLeaderBoardData
	/// must call the game service for it.
	/// </summary>
	List<LeaderBoardEntry> worldCoinsList;
	List<LeaderBoardEntry> worldWinsList;
	List<LeaderBoardEntry> friendCoinsList;
	List<LeaderBoardEntry> friendWinsList;
	/// <summary>
	/// Kept beside each list so a cached replay can restore the same player panel without another
	/// request.
	/// </summary>
	LeaderBoardEntry playerWorldWins;
	LeaderBoardEntry playerWorldCoins;
	LeaderBoardEntry playerFriendsWins;
	LeaderBoardEntry playerFriendsCoins;

	protected override void ExtraAwake() {
		GlobalEventManager.AddListener(GlobalEvent.SHOW_LEADERBOARD, OnShow);
		handleIndecator = false;
		leaderBoardElements = new List<LeaderBoardElement>();
		// The login cover hides the board until the user is authenticated.
		notLoggedInPage.SetActive(!GameServicesManager.Instance.User.authenticated);
		noDataLabel.SetActive(false);
		playerInfoPanel.SetActive(true);
	}

	protected override void ExtraDestroy() {
		GlobalEventManager.RemoveListener(GlobalEvent.SHOW_LEADERBOARD, OnShow);
	}

	/// <summary>
	/// Resets to the default view of friends and coins, with the toggle, label and handle all set
	/// to match. It also drops every cached list, so each show fetches fresh data.
	/// </summary>
	public override void OnShow () {
		ScrollView.verticalNormalizedPosition = 1f;
		Friend.isOn = true;
		EarnedLabel.text = "Coins earned";
		Handle.localPosition = new Vector2(17f,0f);
		ClearLeaderBoardElements ();
		noDataLabel.SetActive(false);
		playerInfoPanel.SetActive(true);
		handleIndecator = false;
		friendsOnly = true;
		worldCoinsList = null;
		worldWinsList = null;
		friendCoinsList = null;
		friendWinsList = null;
		playerWorldWins = null;
		playerWorldCoins = null;
		playerFriendsWins = null;
		playerFriendsCoins = null;

		// Data is only requested when authenticated; otherwise the login cover stays up and no
		// rows are built.
		if(GameServicesManager.Instance.User.authenticated) {
			notLoggedInPage.SetActive(false);
			RequestLeaderBoardData ();
		} else {
			notLoggedInPage.SetActive(true);
		}

		// Cross-fades the scope captions so the friends caption is visible and the world caption
		// hidden.
		TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(FriendLabel, 1f, ANIMATION_TIME));
		TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(WorldLabel, 0f, ANIMATION_TIME));
	}

	public void Login () {
		ServerManager.Instance.AuthenticateGuestPlayer ();
	}

	/// <summary>
	/// Changes only the scope and keeps the current metric. Clearing must come first because a
	/// cached list is replayed synchronously and would otherwise be added on top of the old rows.
	/// </summary>
	public void ShowFriendsAchievements () {
		friendsOnly = true;
		ClearLeaderBoardElements ();
		RequestLeaderBoardData ();
		TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(FriendLabel, 1f, ANIMATION_TIME));
		TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(WorldLabel, 0f, ANIMATION_TIME));
	}
	
	public void ShowWorldAchievements () {
		friendsOnly = false;
		ClearLeaderBoardElements ();
		RequestLeaderBoardData ();
		TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(FriendLabel, 0f, ANIMATION_TIME));
		TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(WorldLabel, 1f, ANIMATION_TIME));
	}

	/// <summary>
	/// Passing false to SetParent keeps the row's local layout values instead of preserving its
	/// world position under the new parent.
	/// </summary>
	void InstantiateLeaderBoardElement (LeaderBoardEntry entry) {

		LeaderBoardElement leaderboardElement = PoolingSystem.Instance.SpawnLeaderBoardElement ();
		leaderboardElement.gameObject.transform.SetParent (ScrollView.content.transform, false);
		leaderboardElement.UpdateUI (entry);
		leaderBoardElements.Add (leaderboardElement);
	}

	void ClearLeaderBoardElements () {
		foreach(LeaderBoardElement element in leaderBoardElements) {
			PoolingSystem.Instance.DespawnLeaderBoardElement(element);
		}
		leaderBoardElements.Clear ();
	}

	/// <summary>
	/// Indecator true switches to wins and slides the handle to -17; false switches to coins at 17.
	/// The board is then rebuilt for the current scope.
	/// </summary>
	public void Switch (bool Indecator) {
		handleIndecator = Indecator;
		if (handleIndecator) {
			TweenAnimator.Instance.AddAnimation(new LocalPositionTweenAnimation(Handle, new Vector2(-17f,0f), ANIMATION_TIME));
			EarnedLabel.text = "Wins earned";
		} else {
			TweenAnimator.Instance.AddAnimation(new LocalPositionTweenAnimation(Handle, new Vector2(17f,0f), ANIMATION_TIME));
			EarnedLabel.text = "Coins earned";
		}

		ClearLeaderBoardElements();
		RequestLeaderBoardData();

	}

	/// <summary>
	/// The Fill methods serve as service callbacks and as cache replays. Storing the entries makes
	/// the next request for the same scope and metric skip the network.
	/// </summary>
	void FillFriendsWinsData (List<LeaderBoardEntry> entries, LeaderBoardEntry playerEntry) {
		friendWinsList = entries;
		playerFriendsWins = playerEntry;
		CreateLeaderBoardEntries(friendWinsList, playerEntry);
	}

	void FillFriendsCoinsData (List<LeaderBoardEntry> entries, LeaderBoardEntry playerEntry) {
		friendCoinsList = entries;
		playerFriendsCoins = playerEntry;
		CreateLeaderBoardEntries(friendCoinsList, playerEntry);
	}

	void FillWorldWinsData (List<LeaderBoardEntry> entries, LeaderBoardEntry playerEntry) {
		worldWinsList = entries;
		playerWorldWins = playerEntry;
		CreateLeaderBoardEntries(worldWinsList, playerEntry);
	}

	void FillWorldCoinsData (List<LeaderBoardEntry> entries, LeaderBoardEntry playerEntry) {
		worldCoinsList = entries;
		playerWorldCoins = playerEntry;
		CreateLeaderBoardEntries (worldCoinsList, playerEntry);
	}

	/// <summary>
	/// A null list counts as no data: the no-data label is shown and the player panel hidden. An
	/// empty list adds no rows but still shows the player panel with playerEntry.
	/// </summary>
	void CreateLeaderBoardEntries (List<LeaderBoardEntry> entries, LeaderBoardEntry playerEntry) {
		if (entries != null) {
			foreach (var entry in entries) {
				InstantiateLeaderBoardElement(entry);
			} 
			noDataLabel.SetActive(false);
			playerInfoPanel.SetActive(true);
			UpdatePlayerInfo (playerEntry);
		} else {
			noDataLabel.SetActive(true);
			playerInfoPanel.SetActive(false);
		}
	}

	/// <summary>
	/// Rank and Earned are compared as strings so their text is only reassigned when the shown
	/// value actually changes.
	/// </summary>
	void UpdatePlayerInfo (LeaderBoardEntry entry){
		if (entry.Rank.ToString () != Rank.text) {
			Rank.text = entry.Rank.ToString ();
		}
			
		PlayerName.text = entry.PlayerName;
				
		if (entry.Earned.ToString () != Earned.text) {
			Earned.text = entry.Earned.ToString ();
		}
	}

	/// <summary>
	/// The boolean passed to the service is the friends scope. For example, friendsOnly false with
	/// handleIndecator true reads worldWinsList; if it is null, it calls GetWinsLeaderBoard(false,
	/// FillWorldWinsData), and otherwise it replays the cached list with playerWorldWins.
	/// </summary>
	void RequestLeaderBoardData ()  {
		if (friendsOnly) {
			if (handleIndecator) {
				if (friendWinsList == null) {
					GameServicesManager.Instance.GetWinsLeaderBoard (true, FillFriendsWinsData);
				} else {
					FillFriendsWinsData (friendWinsList, playerFriendsWins);
				}
				
			} else {
				if (friendCoinsList == null) {
					GameServicesManager.Instance.GetCoinsLeaderBoard (true, FillFriendsCoinsData);
				} else {
					FillFriendsCoinsData (friendCoinsList, playerFriendsCoins);
				}
				
			}

		} else {
			if (handleIndecator) {
				if (worldWinsList == null) {
					GameServicesManager.Instance.GetWinsLeaderBoard (false, FillWorldWinsData);
				} else {
					FillWorldWinsData (worldWinsList, playerWorldWins);
				}

			} else {
				if (worldCoinsList == null) {
					GameServicesManager.Instance.GetCoinsLeaderBoard (false, FillWorldCoinsData);
				} else {
					FillWorldCoinsData (worldCoinsList, playerWorldCoins);
				}

			}
		}
	}
	
}
