/*
 * A search result row that shows a team name; tapping it runs the stored callback, then broadcasts
 * the team id so the results page opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class SearchItem : MonoBehaviour {

	public Text Label;

	string itemId;
	System.Action callback;

	public void UpdateUI (Team team, System.Action callback) {
		this.callback = callback;
		itemId = team.Id;
		Label.text = team.Name;
	}

	public void ApplaySreach () {
		callback();
		GlobalEventManager.Broadcast<string> (GlobalEvent.SHOW_RESULT_SEARCH_PAGE, itemId);
	}
}
