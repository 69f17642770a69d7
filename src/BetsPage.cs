/*
 * Lists each of the player's bets as a match cell under the scroll view and enables collecting
 * them; the list is rebuilt on every OnShow, which also runs on PLAYER_BETS_UPDATED.
 */
using UnityEngine;
using UnityEngine.UI;

public class BetsPage : BaseMainTabPage
{
	public ScrollRect ScrollView;
	public Button CollectAllButton;

	protected override void ExtraAwake()
	{
		GlobalEventManager.AddListener(GlobalEvent.PLAYER_BETS_UPDATED, OnShow);
	}

	protected override void ExtraDestroy()
	{
		GlobalEventManager.RemoveListener(GlobalEvent.PLAYER_BETS_UPDATED, OnShow);
	}

	public override void OnShow()
	{
		// One is the top of a ScrollRect, so each rebuild starts scrolled to the first bet.
		ScrollView.verticalNormalizedPosition = 1;
		base.OnShow();

		foreach (Bet bet in PlayerManager.Instance.GetPlayerBets())
		{
			MatchCell cell = InstantiateMatchCell(bet.MatchId);
			cell.UpdateUI(MatchesManager.Instance.GetMatch(bet.MatchId), bet);
			cell.transform.SetParent(ScrollView.content.transform, false);
		}

		// Enabled only while at least one bet is collectable.
		CollectAllButton.interactable = PlayerManager.Instance.GetPlayerCollectableBets().Count > 0;
	}

	public void CollectAll()
	{
		GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
		// The coins animation starts at the button only when the server reports a reward.
		PlayerManager.Instance.CollectAllBets(delegate(bool hasReward) {
			if (hasReward)
				GlobalEventManager.Broadcast<Vector3, System.Action>(GlobalEvent.START_COINS_ANIMATION, CollectAllButton.transform.position, null);
		});
	}
}
