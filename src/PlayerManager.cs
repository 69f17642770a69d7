/*
 * Keeps the single local copy of the player, including coins and a per-match table of bets, and
 * mirrors every bet change to the game server. Read methods filter and sort that table for the
 * screens. Write methods check coins and match state locally, show a loading state and post to the
 * server. Their success handlers then update coins and the bet table before broadcasting global
 * events, so views refresh. CreatePlayer must run before any other member, because every method
 * reads Player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class PlayerManager
{
    private const string BET_URL_LINK = "/player/bet";
    private const string UPDATE_BET_URL_LINK = "/player/updateBet";
    private const string COLLECT_BETS_URL_LINK = "/player/collectBets";
    private const string UPDATE_NOTIFICATIONS_URL_LINK = "/settings/updateNotifications";
    private const string GET_BET_URL_LINK = "/player/getBet";
    private const string GET_BETS_URL_LINK = "/player/getBets";

    private static PlayerManager instance;

    /// <summary>
    /// Set by CreatePlayer. Its Bets table is keyed by match id, so the player holds at most one
    /// bet per match.
    /// </summary>
    public Player Player;

    private PlayerManager()
    {
    }

    #region Properties
    /// <summary>
    /// Created on first access. The private constructor makes this the only way to get the manager,
    /// so all callers share one Player.
    /// </summary>
    public static PlayerManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayerManager();
            }

            return instance;
        }
    }
    #endregion

    #region Player Data 
    public Player CreatePlayer(JSONNode playerData, JSONNode playerSettings, JSONArray betsData, JSONArray favsData)
    {
        Player = new Player(playerData, playerSettings, betsData, favsData);
        return Player;
    }

    /// <summary>
    /// Returns the bets still open or awaiting collection. Canceled and already collected bets are
    /// dropped, and the rest are ordered by match date, earliest first.
    /// </summary>
    public List<Bet> GetPlayerBets()
    {
        List<Bet> bets = Player.Bets.Values.ToList();
        List<Bet> playerBets = new List<Bet>();

        foreach (Bet bet in bets)
        {
            if (bet.Status == Bet.BET_CANCELED || bet.Collected)
            {
                continue;
            }

            playerBets.Add(bet);
        }

        playerBets.Sort(((x , y) => DateTime.Compare(x.MatchDate, y.MatchDate)));

        return playerBets;
    }

    /// <summary>
    /// Only settled bets (WON or LOST) that have not been collected qualify. PENDING, CANCELED or
    /// any other status is skipped.
    /// </summary>
    public List<Bet> GetPlayerCollectableBets()
    {
        List<Bet> bets = Player.Bets.Values.ToList();
        List<Bet> playerBets = new List<Bet>();

        foreach (Bet bet in bets)
        {
            if (bet.Collected || (bet.Status != Bet.BET_WON && bet.Status != Bet.BET_LOST))
            {
                continue;
            }

            playerBets.Add(bet);
        }

        playerBets.Sort(((x, y) => DateTime.Compare(x.MatchDate, y.MatchDate)));

        return playerBets;
    }

    /// <summary>
    /// Returns null rather than throwing when the player has no bet on that match.
    /// </summary>
    public Bet GetMatchBet(string matchId)
    {
        if (Player.Bets.ContainsKey(matchId))
        {
            return Player.Bets[matchId];
        }

        return null;
    }

    public void GetBet(int betId)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("betId", betId.ToString());

        // Only the success path is handled here, because the error handler passed is null.
        ServerManager.Instance.DoGet(GET_BET_URL_LINK, args, HandleSuccessfullGetBet, null);
    }

    private void HandleSuccessfullGetBet(JSONNode node)
    {
        // The response is parsed into a temporary Bet only to read its match id. The bet must
        // already be in Player.Bets, since the indexer throws for an unknown key, and it is
        // updated in place so existing references see the change.
        Bet temp = new Bet(node);

        Bet bet = Player.Bets[temp.MatchId];
        bet.SetBetData(node);

        GlobalEventManager.Broadcast(GlobalEvent.PLAYER_BETS_UPDATED);
        GlobalEventManager.Broadcast(GlobalEvent.UPDATED_MATCH, bet.MatchId);
    }

    public void GetBets(System.Action callback, System.Action callbackError)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        // The caller's error callback runs without the server's error code or message.
        ServerManager.Instance.DoGet(GET_BETS_URL_LINK, args, (JSONNode node) => HandleSuccessfullGetBets(node, callback), (errorCode, error) => callbackError());
    }

    private void HandleSuccessfullGetBets(JSONNode node, System.Action callback)
    {
        foreach (JSONNode betJson in node.AsArray)
        {
            Bet temp = new Bet(betJson);

            // Each returned bet must match one already held locally, and its data is merged into
            // that object.
            Bet bet = Player.Bets[temp.MatchId];
            bet.SetBetData(betJson);
        }

        // The callback runs before PLAYER_BETS_UPDATED is broadcast.
        callback();

        GlobalEventManager.Broadcast(GlobalEvent.PLAYER_BETS_UPDATED);
    }

    /// <summary>
    /// Stores the server's coin total and raises at most one event. PLAYER_COINS_CHANGED wins when
    /// both flags are true, and with both false nothing is broadcast.
    /// </summary>
    public void UpdatePlayerCoins(double newValue, bool fireCoinsEvent, bool fireAnimationEvent)
    {
        Player.Coins = newValue;

        if (fireCoinsEvent)
        {
            GlobalEventManager.Broadcast(GlobalEvent.PLAYER_COINS_CHANGED);
        }
        else if (fireAnimationEvent)
        {
            GlobalEventManager.Broadcast(GlobalEvent.INCREASE_PLAYER_COINS);
        }
    }

    public void PlaceBet(Match match, double betValue, string selectedOdd)
    {
        // Rejects zero, negative and over-balance stakes before any request is made. A stake equal
        // to the whole balance is allowed.
        if (betValue <= 0 || betValue > Player.Coins)
        {
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "You don't have enough coins to place this bet");
            return;
        }

        // Any state other than FINISHED or LIVE falls through and the bet is sent.
        switch (match.MatchState)
        {
            case Match.FINISHED_STATE:
                GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Cannot place a bet on a finished match");
                return;
            case Match.LIVE_STATE:
                GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Cannot place a bet on a live match");
                return;
        }

        GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("matchId", match.Id);
        // "F" formats with two decimals in the current culture, so a stake of 25 is sent as 25.00.
        args.Add("value", betValue.ToString("F"));
        args.Add("odd", selectedOdd);

        ServerManager.Instance.DoPost(BET_URL_LINK, args, HandleSuccessfullBet, HandleInvalidBet);
    }

    public void UpdateBet(Bet bet, double newValue, string newSelectedOdd)
    {
        // The current stake counts as available because the new value replaces it. With 40 coins
        // and a 60-coin bet, a new value of 100 passes (40 + 60 is not below 100), while 101 is
        // rejected.
        if (newValue <= 0 || Player.Coins + (bet.BetValue) < newValue)
        {
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "You don't have enough coins to place this bet");
            return;
        }

        // The match is looked up by the bet's match id, and an unknown match stops the update
        // before any request.
        Match match = MatchesManager.Instance.GetMatch(bet.MatchId);
        if (match == null)
        {
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred, please try again later");
            return;
        }

        switch (match.MatchState)
        {
            case Match.FINISHED_STATE:
                GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Cannot place a bet on a finished match");
                return;
            case Match.LIVE_STATE:
                GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Cannot place a bet on a live match");
                return;
        }

        GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);

        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("betId", bet.Id.ToString());
        args.Add("matchId", match.Id);
        args.Add("value", newValue.ToString("F"));
        args.Add("odd", newSelectedOdd);

        ServerManager.Instance.DoPost(UPDATE_BET_URL_LINK, args, HandleSuccessfullBet, HandleInvalidBet);
    }

    /// <summary>
    /// Shared success path for placing and updating a bet. The response carries the new coin total
    /// under player.pinchCoins, the bet under bet, and an update flag that picks the branch.
    /// </summary>
    private void HandleSuccessfullBet(JSONNode node)
    {
        UpdatePlayerCoins(node["player"]["pinchCoins"].AsDouble, true, false);

        bool update = node["update"].AsBool;

        Bet temp = new Bet(node["bet"]);
        if (update)
        {
            // The analytics event is logged before SetBetData because it reads the old values from
            // the stored bet. Afterwards temp points to the stored object, so the broadcasts below
            // carry it.
            RegisterEventUpdateBet(temp, Player.Bets[temp.MatchId]);
            temp = Player.Bets[temp.MatchId];
            temp.SetBetData(node["bet"]);
        }
        else
        {
            RegisterEventPlaceBet(temp);
            // Dictionary.Add throws if the match already has a bet, so this branch needs a match
            // not yet in the table.
            Player.Bets.Add(temp.MatchId, temp);
        }

        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
        GlobalEventManager.Broadcast(GlobalEvent.UPDATED_MATCH_BET, temp.MatchId, temp);
        GlobalEventManager.Broadcast(GlobalEvent.BET_PLACED);
    }

    /// <summary>
    /// Status 403 is reported as a started match, and every other failure gets the generic message.
    /// </summary>
    private void HandleInvalidBet(int errorCode, string error)
    {
        string errorMsg = "An error occurred, please try again later";

        if (errorCode == ServerManager.HTTP_FORBIDDEN)
        {
            errorMsg = "Cannot place bet, match already started";
        }

        GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, errorMsg);
        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
    }

    public void CollectAllBets(System.Action<bool> callback)
    {
        // GetPlayerBets has already removed canceled and collected bets, and CollectBets then also
        // drops pending ones.
        CollectBets(GetPlayerBets(), callback);
    }

    /// <summary>
    /// Builds a semicolon-separated id list from bets that are neither collected nor PENDING. With
    /// no such bet it returns without a request and without calling callback.
    /// </summary>
    public void CollectBets(List<Bet> bets, System.Action<bool> callback)
    {
        string idString = string.Empty;
        List<Bet> toCollect = new List<Bet>();
        foreach (Bet bet in bets)
        {
            if (!bet.Collected && !bet.Status.Equals(Bet.BET_PENDING))
            {
                idString += bet.Id + ";";
                toCollect.Add(bet);
            }
        }

        if (string.IsNullOrEmpty(idString))
        {
            return;
        }

        GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);
        Dictionary<string, string> args = new Dictionary<string, string>();
        // The trailing separator is cut off: bets 7 and 12 build 7;12; which is sent as 7;12.
        args.Add("betsIds", idString.Substring(0, idString.Length - 1));
        ServerManager.Instance.DoPost(COLLECT_BETS_URL_LINK, args, (JSONNode node) => HandleSuccessfullCollection(node, toCollect, callback), HandleFailedCollection);
    }

    /// <summary>
    /// Only the bets captured when the request was made are marked collected.
    /// </summary>
    private void HandleSuccessfullCollection(JSONNode node, List<Bet> toCollect, System.Action<bool> callback)
    {
        bool atLeastOneBetWonAnything = false;

        // The coin total is applied with the animation event instead of the plain change event.
        UpdatePlayerCoins(node["pinchCoins"].AsDouble, false, true);

        foreach (Bet bet in toCollect)
        {
            bet.Collected = true;
            // The callback receives true when at least one collected bet was WON, and false when
            // none was.
            atLeastOneBetWonAnything |= bet.Status == Bet.BET_WON;
        }

        GlobalEventManager.Broadcast(GlobalEvent.PLAYER_BETS_UPDATED);
        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);

        callback(atLeastOneBetWonAnything);
        // Leaderboards are posted after the callback, and totalProfit is truncated to a whole
        // number.
        GameServicesManager.Instance.PostScoreToCoinsLeaderBoard((long)node["totalProfit"].AsDouble);
        GameServicesManager.Instance.PostScoreToWinsLeaderBoard(node["totalWins"].AsInt);
    }

    private void HandleFailedCollection(int errorCode, string error)
    {
        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred, please try again later");
    }

    /// <summary>
    /// Logs analytics for a new bet, combining its stake, odds and risk with its league and whether
    /// that league or either team is a favourite.
    /// </summary>
    private void RegisterEventPlaceBet(Bet bet)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("bet_amount", bet.BetValue);
        parameters.Add("bet_odd", bet.GetOdd());
        parameters.Add("bet_option", bet.SelectedOdd);
        parameters.Add("match_id", bet.MatchId);
        parameters.Add("risk", bet.GetOddRisk());

        string leagueId = MatchesManager.Instance.GetMatchLeagueId(bet.MatchId);
        parameters.Add("league_id", leagueId);
        parameters.Add("is_fav_legue", FavouritesManager.Instance.IsFavouriteLeague(leagueId));
        bool isFavTeam = FavouritesManager.Instance.IsFavouriteTeam(bet.HomeId) || FavouritesManager.Instance.IsFavouriteTeam(bet.AwayId);
        parameters.Add("is_fav_team", isFavTeam);

        KPIManager.LogEvent(KPIManager.PLACE_BET, parameters);
    }

    private void RegisterEventUpdateBet(Bet newBet, Bet oldBet)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("old_bet_amount", oldBet.BetValue);
        parameters.Add("old_bet_odd", oldBet.GetOdd());
        parameters.Add("old_bet_option", oldBet.SelectedOdd);

        parameters.Add("new_bet_amount", newBet.BetValue);
        parameters.Add("new_bet_odd", newBet.GetOdd());
        parameters.Add("new_bet_option", newBet.SelectedOdd);
        parameters.Add("match_id", newBet.MatchId);

        string leagueId = MatchesManager.Instance.GetMatchLeagueId(newBet.MatchId);
        parameters.Add("league_id", leagueId);
        parameters.Add("is_fav_legue", FavouritesManager.Instance.IsFavouriteLeague(leagueId));
        bool isFavTeam = FavouritesManager.Instance.IsFavouriteTeam(newBet.HomeId) || FavouritesManager.Instance.IsFavouriteTeam(newBet.AwayId);
        parameters.Add("is_fav_team", isFavTeam);

        KPIManager.LogEvent(KPIManager.UPDATE_BET, parameters);
    }
    #endregion
}
