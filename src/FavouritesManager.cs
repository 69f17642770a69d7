/*
 * Adds and removes the player's favourite teams and leagues, keeping the in-memory favourites
 * dictionary on PlayerManager's player in step with the server. Entries are keyed by an id that
 * Favourite.GetFavItemId builds from item type and item id, and every lookup, add and remove uses
 * that key. Adding checks for a duplicate and posts to the server; on success it inserts the
 * returned favourite, calls back and logs an analytics event. Removing checks that the item is
 * present and that at least one favourite would remain, asks for confirmation, then posts and
 * deletes the entry. Each server call shows loading, and each reply hides it and calls one of the
 * caller's callbacks.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/**
 * Manages the player favourites logic.
 */
public class FavouritesManager
{
    //URL
    private const string ADD_FAV_URL_LINK = "/player/addFavourite";
    private const string REMOVE_FAV_URL_LINK = "/player/removeFavourite";

    private static FavouritesManager instance;

    /// <summary>
    /// Private, so instances come only from Instance.
    /// </summary>
    private FavouritesManager()
    {
    }

    /// <summary>
    /// Gets the singleton instance.
    /// </summary>
    public static FavouritesManager Instance
    {
        get
        {
            // Lazy creation with no locking.
            if (instance == null)
            {
                instance = new FavouritesManager();
            }
            return instance;
        }
    }

    /**
     * Returns true if team is favourited.
     */
    public bool IsFavouriteTeam(string teamId)
    {
        // Builds the combined key for the team type and the given id; only the local dictionary is
        // consulted, with no server call.
        return PlayerManager.Instance.Player.Favourites.ContainsKey(Favourite.GetFavItemId(Favourite.TYPE_TEAM, teamId));
    }

    /**
     * Returns true if league is favourited.
     */
    public bool IsFavouriteLeague(string leagueId)
    {
        return PlayerManager.Instance.Player.Favourites.ContainsKey(Favourite.GetFavItemId(Favourite.TYPE_LEAGUE, leagueId));
    }

    /**
     * Returns true if it is a favourite match or league or team.
     */
    public bool IsFavouriteMatch(Match match)
    {
        // True when the league, the home team or the away team is a favourite, stopping at the
        // first one found.
        return IsFavouriteLeague(match.LeagueId) || IsFavouriteTeam(match.HomeId) || IsFavouriteTeam(match.AwayId);
    }

    /**
	 * Gets the match league or team favourite.
	 * Returns null if not found.
	 */
    private Favourite GetFavourite(string itemId, string itemType)
    {
        //get favourite by favItemId
        string favItemId = Favourite.GetFavItemId(itemType, itemId);
        // ContainsKey is checked first because the dictionary indexer throws KeyNotFoundException
        // for a missing key.
        if (PlayerManager.Instance.Player.Favourites.ContainsKey(favItemId))
        {
            return PlayerManager.Instance.Player.Favourites[favItemId];
        }
        return null;
    }

    /**
	 * Adds a favourite to the current user from the specified id and type (TEAM / LEAGUE).
	 * Calls the callback when is sucessfull.
	 */
    public void AddFavourite(string itemId, string itemType, Action<Favourite> successCallback, Action failCallback)
    {
        // The duplicate check runs locally before any request, so an existing favourite never
        // reaches the server. The message is made specific for league and team types and stays
        // generic for any other, and failCallback runs synchronously.
        if (PlayerManager.Instance.Player.Favourites.ContainsKey(Favourite.GetFavItemId(itemType, itemId)))
        {
            //show error
            string message = "This item is already in your favourites";
            switch (itemType)
            {
                case Favourite.TYPE_LEAGUE:
                    message = "This league is already in your favourites";
                    break;
                case Favourite.TYPE_TEAM:
                    message = "This team is already in your favourites";
                    break;
            }
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, message);
            //call fail callback
            failCallback();
            return;
        }
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);
        // The success and failure lambdas capture the caller's callbacks; on failure the error
        // code and text are dropped.
        Dictionary<string, string> postParams = new Dictionary<string, string>();
        postParams.Add("favType", itemType);
        postParams.Add("itemId", itemId);
        //make the request
        ServerManager.Instance.DoPost(ADD_FAV_URL_LINK, postParams, (node) => HandleSuccessfullAddFav(node, successCallback), (errorCode, error) => HandleFailedAddFav(failCallback));
    }

    /// <summary>
    /// The stored favourite is built from the server response and keyed by its own FavItemId.
    /// Dictionary.Add needs that key to be absent, which the check in AddFavourite established
    /// before the request.
    /// </summary>
    private void HandleSuccessfullAddFav(JSONNode favData, Action<Favourite> successCallback)
    {
        //set data to result
        Favourite fav = new Favourite(favData);
        //add favourite to cached player
        PlayerManager.Instance.Player.Favourites.Add(fav.FavItemId, fav);
        //ok, stop loading
        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
        //call back
        successCallback(fav);
        //Let's log an event
        RegisterEventAddFav(fav);
    }

    /// <summary>
    /// Shows the error, hides loading, then hands control back to the caller; the error code and
    /// text are not used.
    /// </summary>
    private void HandleFailedAddFav(Action failCallback)
    {
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred, please try again later");
        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
        failCallback();
    }

    /**
	 * Removes a favourite from the current user from the specified id and type (TEAM / LEAGUE).
	 * Calls the callback when is sucessfull.
	 */
    public void RemoveFavourite(string itemId, string itemType, Action successCallback, Action failCallback)
    {
        //check favourite
        Favourite fav = GetFavourite(itemId, itemType);
        // Two guards run before any confirmation: the item must be a current favourite, and
        // removal may not empty the dictionary. For example, with a Count of 1 the last favourite
        // is refused.
        if (fav == null)
        {
            //its not in favourites, show error message
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Team/League is not in your favourites");
            //call fail callback
            failCallback();
            return;
        }
        else if (PlayerManager.Instance.Player.Favourites.Count <= 1)
        {
            //its the last fav
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "You must have at least one favourite team or league");
            //call fail callback
            failCallback();
            return;
        }
        //show confirmation message
        string message = "Are you sure you want to remove this item from your favourites?";
        switch (itemType)
        {
            case Favourite.TYPE_LEAGUE:
                message = "Are you sure you want to remove this league from your favourites?";
                break;
            case Favourite.TYPE_TEAM:
                message = "Are you sure you want to remove this team from your favourites?";
                break;
        }
        // The popup gets the message, an action to run on confirm that sends the request, and
        // failCallback for declining, so nothing is sent unless the player confirms.
        GlobalEventManager.Broadcast<string, Action, Action>(GlobalEvent.SHOW_CONFIRMATION_POPUP, message, () =>
        {
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);
            Dictionary<string, string> postParams = new Dictionary<string, string>();
            // The server identifies the entry by the favourite's Id, while the local removal uses
            // its FavItemId key.
            postParams.Add("favId", fav.Id.ToString());
            //delete request
            ServerManager.Instance.DoPost(REMOVE_FAV_URL_LINK, postParams, (node) => HandleSuccessfullRemoveFav(fav, successCallback), (errorCode, error) => HandleFailedRemoveFav(failCallback));
        }, failCallback);
    }

    /// <summary>
    /// Removes by the combined key of the favourite captured in the earlier lookup; no analytics
    /// event is logged for removal.
    /// </summary>
    private void HandleSuccessfullRemoveFav(Favourite removed, Action successCallback)
    {
        //remove favourite from cached player
        PlayerManager.Instance.Player.Favourites.Remove(removed.FavItemId);
        //ok, stop loading
        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
        //call back
        successCallback();
    }

    private void HandleFailedRemoveFav(Action failCallback)
    {
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred, please try again later");
        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
        failCallback();
    }

    private void RegisterEventAddFav(Favourite fav)
    {
        // Only league and team types log an event, each with the item id and a display name looked
        // up through TeamUtils; other types log nothing.
        switch (fav.ItemType)
        {
            case Favourite.TYPE_LEAGUE:
                Dictionary<string, object> parametersL = new Dictionary<string, object>();
                parametersL.Add("league_id", fav.ItemId);
                parametersL.Add("league_name", TeamUtils.GetLeagueName(fav.ItemId));
                KPIManager.LogEvent(KPIManager.SELECT_FAV_LEAGUE, parametersL);
                break;
            case Favourite.TYPE_TEAM:
                Dictionary<string, object> parametersT = new Dictionary<string, object>();
                parametersT.Add("team_id", fav.ItemId);
                parametersT.Add("team_name", TeamUtils.GetTeamName(fav.ItemId));
                KPIManager.LogEvent(KPIManager.SELECT_FAV_TEAM, parametersT);
                break;
        }
    }
}
