/*
 * Base of the main tab pages. It keeps the match cells and accordions it took from the pool by id,
 * gives them back on each OnShow, refreshes its cells when matches or bets change, and while shown
 * hands its cell for a match to whoever asks through GET_MATCH_CELL.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// Both dictionaries fill through Dictionary.Add, so asking for a second accordion or cell under an
/// id already held throws ArgumentException until OnShow or ClearMatches empties them; a subclass
/// that shows one match twice, such as BetsPage with two bets on one match, hits this on the second
/// cell.
/// </summary>
public abstract class BaseMainTabPage : MonoBehaviour
{
    private Dictionary<string, Accordion> accordions = new Dictionary<string, Accordion>();
    private Dictionary<string, MatchCell> matchesCells = new Dictionary<string, MatchCell>();

    /// <summary>
    /// The listeners stay attached from Awake to OnDestroy, so an inactive page still gets every
    /// event; GetMatchCell therefore checks activeInHierarchy itself, while the refresh handlers
    /// also update cells of a hidden page.
    /// </summary>
    void Awake()
    {
        GlobalEventManager.AddListener(GlobalEvent.UPDATED_MATCHES, Refresh);
        GlobalEventManager.AddListener<string, Bet>(GlobalEvent.UPDATED_MATCH_BET, RefreshMatchCellWithBet);
        GlobalEventManager.AddListener<string>(GlobalEvent.UPDATED_MATCH, RefreshMatchCell);
        GlobalEventManager.AddListener<string, Action<MatchCell>>(GlobalEvent.GET_MATCH_CELL, GetMatchCell);
        ExtraAwake();
    }

    void OnDestroy()
    {
        GlobalEventManager.RemoveListener(GlobalEvent.UPDATED_MATCHES, Refresh);
        GlobalEventManager.RemoveListener<string, Bet>(GlobalEvent.UPDATED_MATCH_BET, RefreshMatchCellWithBet);
        GlobalEventManager.RemoveListener<string>(GlobalEvent.UPDATED_MATCH, RefreshMatchCell);
        GlobalEventManager.RemoveListener<string, Action<MatchCell>>(GlobalEvent.GET_MATCH_CELL, GetMatchCell);
        ExtraDestroy();
    }

    protected virtual void ExtraAwake() {}

    protected virtual void ExtraDestroy() {}

    /// <summary>
    /// Cells go back to the pool before the accordions, and both maps are emptied, so a subclass
    /// must call this before spawning its new cells, as BetsPage does; otherwise the new cells
    /// would be cleared with the old ones.
    /// </summary>
    public virtual void OnShow()
    {
        ClearMatches();
        foreach (Accordion accordion in accordions.Values)
        {
            PoolingSystem.Instance.DespawnAccordion(accordion);
        }
        accordions.Clear();
    }

    protected Accordion InstantiateAccordion(string id)
    {
        Accordion accordion = PoolingSystem.Instance.SpawnAccordion();
        accordions.Add(id, accordion);
        return accordion;
    }

    protected Accordion GetAccordion(string id)
    {
        // An unknown id gives null instead of throwing, so a caller can test for it and create the
        // accordion on demand.
        return accordions.ContainsKey(id) ? accordions[id] : null;
    }

    protected MatchCell InstantiateMatchCell(string matchId)
    {
        MatchCell cell = PoolingSystem.Instance.SpawnMatchCell();
        matchesCells.Add(matchId, cell);
        return cell;
    }

    /// <summary>
    /// Protected and separate from OnShow, so a subclass can rebuild its cells while keeping its
    /// accordions.
    /// </summary>
    protected void ClearMatches()
    {
        foreach (MatchCell cell in matchesCells.Values)
        {
            PoolingSystem.Instance.DespawnMatchCell(cell);
        }
        matchesCells.Clear();
    }

    /// <summary>
    /// Each held cell reloads its own data; pages that hold no cells do nothing.
    /// </summary>
    void Refresh()
    {
        foreach (MatchCell cell in matchesCells.Values)
        {
            cell.Refresh();
        }
    }

    /// <summary>
    /// Bet updates for matches this page does not show are ignored.
    /// </summary>
    void RefreshMatchCellWithBet(string id, Bet bet)
    {
        if (matchesCells.ContainsKey(id))
        {
            matchesCells[id].Refresh(bet);
        }
    }

    void RefreshMatchCell(string id)
    {
        if (matchesCells.ContainsKey(id))
        {
            matchesCells[id].Refresh();
        }
    }

    /// <summary>
    /// The callback runs only on a page that is active in the hierarchy and holds a cell for the
    /// match; otherwise it is never called, and if two active pages both hold one it runs twice.
    /// </summary>
    void GetMatchCell(string matchId, Action<MatchCell> callback)
    {
        if (gameObject.activeInHierarchy && matchesCells.ContainsKey(matchId))
        {
            callback(matchesCells[matchId]);
        }
    }
}
