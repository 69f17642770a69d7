/*
 * Keeps pools of inactive, prebuilt UI objects for nine prefab types so they can be reused instead
 * of being created and destroyed. Awake fills each pool with the configured number of inactive
 * copies parented under this object and publishes the component through the static Instance. Each
 * Spawn method takes the first pooled copy and activates it, or instantiates a new copy when the
 * pool is empty. Each Despawn method deactivates the object, reparents it here and appends it to
 * its pool. Objects that are not returned through their matching Despawn method are never reused.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class PoolingSystem : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; it is null until then, and a later instance overwrites it.
    /// </summary>
    public static PoolingSystem Instance;
        
    /// <summary>
    /// Each prefab field pairs with a count of copies made at startup; a count of zero or less
    /// makes none, and spawning then instantiates on demand.
    /// </summary>
    public MatchCell MatchCell;
    public int InitialMatchCells;

    public MenuItem SelectionMenuItem;
    public int InitialSelectionMenuItems;

    public SelectFavItem SelectFavItem;
    public int InitialSelectFavItems;

    public Accordion Accordion;
    public int InitialAccordions;

    public FavouriteListItem FavListItem;
    public int InitialFavListItems;

    public SearchItem SearchItem;
    public int InitialSearchItems;

    public LiveStreamEventItem LiveStreamEventItem;
    public int InitialLiveStreamEventItems;

    public MatchEventItem MatchEventItem;
    public int InitialMatchEventItems;

    public LeaderBoardElement LeaderBoardElement;
    public int InitialLeaderBoardElements;

    /// <summary>
    /// Free lists of inactive objects; Spawn removes an item, and it is tracked again only after
    /// Despawn.
    /// </summary>
    private List<MatchCell> matchCells;
    private List<MenuItem> selectionMenuItems;
    private List<SelectFavItem> selectFavItems;
    private List<Accordion> accordions;
    private List<FavouriteListItem> favListItems;    
    private List<SearchItem> searchItems;
    private List<LiveStreamEventItem> liveStreamEventItems;
    private List<MatchEventItem> MatchEventItems;
    private List<LeaderBoardElement>  leaderBoardElements;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        Instance = this;

        matchCells = new List<MatchCell>();
        for (int i = 0; i < InitialMatchCells; i++)
        {
            MatchCell mc = Instantiate(MatchCell);
            // Each copy is deactivated and parented here with worldPositionStays false, so it
            // keeps the prefab's local position, rotation and scale instead of being adjusted to
            // hold its world placement.
            mc.gameObject.SetActive(false);
            mc.transform.SetParent(transform, false);
            matchCells.Add(mc);
        }

        // The remaining pools repeat the same steps: instantiate, deactivate, parent here, add to
        // the free list.
        selectionMenuItems = new List<MenuItem>();
        for (int i = 0; i < InitialSelectionMenuItems; i++)
        {
            MenuItem mi = Instantiate(SelectionMenuItem);
            mi.gameObject.SetActive(false);
            mi.transform.SetParent(transform, false);
            selectionMenuItems.Add(mi);
        }

        selectFavItems = new List<SelectFavItem>();
        for (int i = 0; i < InitialSelectFavItems; i++)
        {
            SelectFavItem mi = Instantiate(SelectFavItem);
            mi.gameObject.SetActive(false);
            mi.transform.SetParent(transform, false);
            selectFavItems.Add(mi);
        }

        accordions = new List<Accordion>();
        for (int i = 0; i < InitialAccordions; i++)
        {
            Accordion mi = Instantiate(Accordion);
            mi.gameObject.SetActive(false);
            mi.transform.SetParent(transform, false);
            accordions.Add(mi);
        }

        favListItems = new List<FavouriteListItem>();
        for (int i = 0; i < InitialFavListItems; i++)
        {
            FavouriteListItem mi = Instantiate(FavListItem);
            mi.gameObject.SetActive(false);
            mi.transform.SetParent(transform, false);
            favListItems.Add(mi);
        }

        searchItems = new List<SearchItem>();
        for (int i = 0; i < InitialSearchItems; i++)
        {
            SearchItem mi = Instantiate(SearchItem);
            mi.gameObject.SetActive(false);
            mi.transform.SetParent(transform, false);
            searchItems.Add(mi);
        }

        liveStreamEventItems = new List<LiveStreamEventItem>();
        for (int i = 0; i < InitialLiveStreamEventItems; i++)
        {
            LiveStreamEventItem mi = Instantiate(LiveStreamEventItem);
            mi.gameObject.SetActive(false);
            mi.transform.SetParent(transform, false);
            liveStreamEventItems.Add(mi);
        }

        MatchEventItems = new List<MatchEventItem>();
        for (int i = 0; i < InitialMatchEventItems; i++)
        {
            MatchEventItem mi = Instantiate(MatchEventItem);
            mi.gameObject.SetActive(false);
            mi.transform.SetParent(transform, false);
            MatchEventItems.Add(mi);
        }

        leaderBoardElements = new List<LeaderBoardElement>();
        for (int i = 0; i < InitialLeaderBoardElements; i++)
        {
            LeaderBoardElement mi = Instantiate(LeaderBoardElement);
            mi.gameObject.SetActive(false);
            mi.transform.SetParent(transform, false);
            leaderBoardElements.Add(mi);
        }
    }
    
    /// <summary>
    /// Takes from the front of the list, and RemoveAt(0) shifts every remaining element. When the
    /// pool is empty, the result is a new Instantiate copy that is not parented under this object
    /// and whose active state comes from the prefab.
    /// </summary>
    public MatchCell SpawnMatchCell()
    {
        MatchCell matchCell;
        if (matchCells.Count > 0)
        {
            matchCell = matchCells[0];
            matchCells.RemoveAt(0);
            // A pooled cell is still parented under this object, so the caller has to reparent it
            // to show it anywhere else.
            matchCell.gameObject.SetActive(true);           
        }
        else
        {
            matchCell = Instantiate(MatchCell);         
        }
        return matchCell;
    }

    /// <summary>
    /// Reparenting here pulls the cell out of whatever container held it, and appending puts it at
    /// the back, so the cell idle longest is spawned first. Despawning the same cell twice adds it
    /// twice, and two later spawns would then return the same object.
    /// </summary>
    public void DespawnMatchCell(MatchCell cell)
    {
        cell.gameObject.SetActive(false);
        cell.transform.SetParent(transform, false);
        matchCells.Add(cell);
    }

    /// <summary>
    /// Same take-front-or-instantiate logic as SpawnMatchCell, applied to the selection menu pool.
    /// </summary>
    public MenuItem SpawnSelectionMenuItem()
    {
        MenuItem item;
        if (selectionMenuItems.Count > 0)
        {
            item = selectionMenuItems[0];
            selectionMenuItems.RemoveAt(0);
            item.gameObject.SetActive(true);            
        }
        else
        {
            item = Instantiate(SelectionMenuItem);            
        }
        return item;
    }

    /// <summary>
    /// Returns one item to the back of the selection menu pool, inactive and parented here.
    /// </summary>
    public void DespawnSelectionMenuItems(MenuItem item)
    {
        item.gameObject.SetActive(false);
        item.transform.SetParent(transform, false);
        selectionMenuItems.Add(item);
    }

    /// <summary>
    /// Pooled copies come back active; a new copy takes its active state from the SelectFavItem
    /// prefab.
    /// </summary>
    public SelectFavItem SpawnSelectFavItem()
    {
        SelectFavItem item;
        if (selectFavItems.Count > 0)
        {
            item = selectFavItems[0];
            selectFavItems.RemoveAt(0);
            item.gameObject.SetActive(true);                                   
        }
        else
        {
            item = Instantiate(SelectFavItem);          
        }
        return item;
    }

    /// <summary>
    /// Puts the item at the back of its pool, so pooled items are handed out in the order they were
    /// returned.
    /// </summary>
    public void DespawnSelectFavItem(SelectFavItem item)
    {
        item.gameObject.SetActive(false);
        item.transform.SetParent(transform, false);
        selectFavItems.Add(item);
    }

    /// <summary>
    /// Accordion comes from UnityEngine.UI.Extensions; a reused accordion keeps any state and
    /// children it had at despawn, because nothing here resets them.
    /// </summary>
    public Accordion SpawnAccordion()
    {
        Accordion item;
        if (accordions.Count > 0)
        {
            item = accordions[0];
            accordions.RemoveAt(0);
            item.gameObject.SetActive(true);            
        }
        else
        {
            item = Instantiate(Accordion);            
        }
        return item;
    }

    /// <summary>
    /// Children held by the accordion move with it under this object.
    /// </summary>
    public void DespawnAccordion(Accordion accordion)
    {
        accordion.gameObject.SetActive(false);
        accordion.transform.SetParent(transform, false);
        accordions.Add(accordion);
    }

    /// <summary>
    /// Same logic for favourite list items; this pool starts with InitialFavListItems copies.
    /// </summary>
    public FavouriteListItem SpawnFavListItem()
    {
        FavouriteListItem item;
        if (favListItems.Count > 0)
        {
            item = favListItems[0];
            favListItems.RemoveAt(0);
            item.gameObject.SetActive(true);  
        }
        else
        {
            item = Instantiate(FavListItem);            
        }
        return item;
    }

    /// <summary>
    /// Returned items keep whatever content the caller set; nothing here clears it.
    /// </summary>
    public void DespawnFavListItem(FavouriteListItem item)
    {
        item.gameObject.SetActive(false);
        item.transform.SetParent(transform, false);
        favListItems.Add(item);
    }

    /// <summary>
    /// Search items come from their pool, with a new SearchItem copy as the fallback.
    /// </summary>
    public SearchItem SpawnSearchItem()
    {
        SearchItem item;
        if (searchItems.Count > 0)
        {
            item = searchItems[0];
            searchItems.RemoveAt(0);
            item.gameObject.SetActive(true);
        }
        else
        {
            item = Instantiate(SearchItem);
        }
        return item;
    }

    public void DespawnSearchItem(SearchItem item)
    {
        item.gameObject.SetActive(false);
        item.transform.SetParent(transform, false);
        searchItems.Add(item);
    }

    /// <summary>
    /// Live stream event items follow the same order: taken from the front, returned to the back.
    /// </summary>
    public LiveStreamEventItem SpawnLiveStreamEventItem()
    {
        LiveStreamEventItem item;
        if (liveStreamEventItems.Count > 0)
        {
            item = liveStreamEventItems[0];
            liveStreamEventItems.RemoveAt(0);
            item.gameObject.SetActive(true);
        }
        else
        {
            item = Instantiate(LiveStreamEventItem);
        }
        return item;
    }

    public void DespawnLiveStreamEventItem(LiveStreamEventItem item)
    {
        item.gameObject.SetActive(false);
        item.transform.SetParent(transform, false);
        liveStreamEventItems.Add(item);
    }

    /// <summary>
    /// Match event items use the same fallback to Instantiate when the pool is empty.
    /// </summary>
    public MatchEventItem SpawnMatchEventItem()
    {
        MatchEventItem item;
        if (MatchEventItems.Count > 0)
        {
            item = MatchEventItems[0];
            MatchEventItems.RemoveAt(0);
            item.gameObject.SetActive(true);
        }
        else
        {
            item = Instantiate(MatchEventItem);
        }
        return item;
    }

    public void DespawnMatchEventItem(MatchEventItem item)
    {
        item.gameObject.SetActive(false);
        item.transform.SetParent(transform, false);
        MatchEventItems.Add(item);
    }

    /// <summary>
    /// With InitialLeaderBoardElements set to 10 and 12 rows spawned, the first 10 come from the
    /// pool and the last 2 are new copies; once all 12 are despawned, the pool holds 12.
    /// </summary>
    public LeaderBoardElement SpawnLeaderBoardElement()
    {
        LeaderBoardElement item;
        if (leaderBoardElements.Count > 0)
        {
            item = leaderBoardElements[0];
            leaderBoardElements.RemoveAt(0);
            item.gameObject.SetActive(true);
        }
        else
        {
            item = Instantiate(LeaderBoardElement);
        }
        return item;
    }

    /// <summary>
    /// Nothing here destroys pooled objects, so the pool keeps every row ever returned.
    /// </summary>
    public void DespawnLeaderBoardElement(LeaderBoardElement element)
    {
        element.gameObject.SetActive(false);
        element.transform.SetParent(transform, false);
        leaderBoardElements.Add(element);
    }
}
