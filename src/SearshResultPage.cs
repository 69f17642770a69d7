/*
 * Lists one team's matches in a scroll view. A SHOW_RESULT_SEARCH_PAGE broadcast with a team id
 * calls Show, which first returns the earlier cells to the pool. It then spawns one pooled
 * MatchCell per match and fills it with the match and the player's bet. The matchesCells
 * dictionary, keyed by match id, lets the match and bet update events refresh only the cells on
 * screen. Listeners are added in ExtraStart and removed in ExtraDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SearshResultPage : BaseMainPage {

	public ScrollRect ScrollView;
	

	Dictionary<string, MatchCell> matchesCells;

	void Awake() {
		matchesCells = new Dictionary<string, MatchCell> ();
	}

	protected override void ExtraStart () {
		GlobalEventManager.AddListener<string>(GlobalEvent.SHOW_RESULT_SEARCH_PAGE, Show);
		GlobalEventManager.AddListener (GlobalEvent.UPDATED_MATCHES, Refresh);
		GlobalEventManager.AddListener<string, Bet>(GlobalEvent.UPDATED_MATCH_BET, RefreshMatchCellWithBet);
		GlobalEventManager.AddListener<string>(GlobalEvent.UPDATED_MATCH, RefreshMatchCell);

	}

	protected override void ExtraDestroy () {
		GlobalEventManager.RemoveListener<string>(GlobalEvent.SHOW_RESULT_SEARCH_PAGE, Show);
		GlobalEventManager.RemoveListener (GlobalEvent.UPDATED_MATCHES, Refresh);
		GlobalEventManager.RemoveListener<string, Bet>(GlobalEvent.UPDATED_MATCH_BET, RefreshMatchCellWithBet);
		GlobalEventManager.RemoveListener<string>(GlobalEvent.UPDATED_MATCH, RefreshMatchCell);

	}

	void Show (string id) {
		ClearMatches ();
		List<Match> matches = MatchesManager.Instance.GetTeamMatches (id);
		foreach (Match match in matches) {
			MatchCell cell = InstantiateMatchCell (match.Id);
			cell.UpdateUI (match, PlayerManager.Instance.GetMatchBet (match.Id));
			cell.transform.SetParent (ScrollView.content.transform, false);
		}
		base.Show ();
	}

	MatchCell InstantiateMatchCell (string id) {
		MatchCell cell = PoolingSystem.Instance.SpawnMatchCell ();
		// Dictionary.Add throws on a repeated match id, so ClearMatches must run before a new
		// batch is spawned.
		matchesCells.Add (id, cell);
		return cell;
	}

	void Refresh (){
		foreach (KeyValuePair<string, MatchCell> pairCell in matchesCells) {
			pairCell.Value.Refresh ();
		}
	}

	void RefreshMatchCellWithBet (string id, Bet bet) {
		if (matchesCells.ContainsKey (id)) {
			matchesCells [id].Refresh (bet);
		}
	}

	void RefreshMatchCell (string id) {
		if (matchesCells.ContainsKey (id)) {
			matchesCells [id].Refresh ();
		}
	}

	/// <summary>
	/// Cells are despawned before the dictionary is cleared, because clearing first would drop the
	/// only references to the spawned cells.
	/// </summary>
	protected void ClearMatches () {
		foreach (KeyValuePair<string, MatchCell> pairCell in matchesCells) {
			PoolingSystem.Instance.DespawnMatchCell (pairCell.Value);
		}
		matchesCells.Clear ();
	}

	public override void GoBack () {
		base.GoBack ();
		ClearMatches ();
	}

	public override void Close() {
		ClearMatches ();
		base.Close ();
	}

}
