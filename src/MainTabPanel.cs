/*
 * Relays main tab changes: GO_TO_MAIN_TAB broadcasts move the TabGroup, and every tab change or
 * click closes open Closeables. It also opens the platform leaderboard, or starts a guest login
 * when the player is not authenticated.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MainTabPanel : MonoBehaviour {

	/// <summary>
	/// Tab ids that can be passed through GO_TO_MAIN_TAB to TabGroup.GoToTab.
	/// </summary>
	public const string FAVS_TAB_ID = "FAVS";
	public const string MATCHES_TAB_ID = "MATCHES";
	public const string BETS_TAB_ID = "BETS";
	public const string SHOP_TAB_ID = "SHOP";
	public const string SETTINGS_TAB_ID = "SETTINGS";

	public TabGroup tabGroup;

	void Start () {
		GlobalEventManager.AddListener<string>(GlobalEvent.GO_TO_MAIN_TAB, GoToTab);
	}

	void OnDestroy() {
		GlobalEventManager.RemoveListener<string>(GlobalEvent.GO_TO_MAIN_TAB, GoToTab);
	}

	void GoToTab (string tabId) {
		tabGroup.GoToTab(tabId);
	}

	/// <summary>
	/// Unlike a plain click, an actual tab change also broadcasts MAIN_TAB_SELECTED.
	/// </summary>
	public void OnTabChanged (string tabId)
	{
		Closeable.CloseAll();
		GlobalEventManager.Broadcast(GlobalEvent.MAIN_TAB_SELECTED);
	}
	
	public void OnTabClicked (string tabId)
	{
		Closeable.CloseAll();
	}
	
	public void ShowLeaderboard () {
		if (GameServicesManager.Instance.IsAuthenticated ()) {
			Social.ShowLeaderboardUI ();
		} else {
			ServerManager.Instance.AuthenticateGuestPlayer ();
		}
	}
}
