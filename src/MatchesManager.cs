/*
 * Caches matches by id in a lazily created singleton, and on each UpdateLoop call decides whether
 * to refetch the whole list or only poll single matches. A full refetch posts to the server and
 * merges the returned array into the dictionary. It then reloads the player's bets before
 * broadcasting UPDATED_MATCHES and calling the caller's callback. A single-match refresh merges
 * one node and, once that match is finished with both scores set, refetches the player's bet on
 * it. The query methods filter the cached values into new lists sorted by match date.
 */
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;
using System;

public class MatchesManager {
    private const string GET_MATCHES_URL_LINK = "/match/getMatches";
    private const string GET_MATCH_URL_LINK = "/match/getMatch";
    private const int MATCH_LIST_UPDATE_HOURS = 12;

    /// <summary>
    /// Created on first access to Instance; the constructor is private, so this is the only way to
    /// get one.
    /// </summary>
    private static MatchesManager instance;
    public static MatchesManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MatchesManager();
            }
            return instance;
        }
    }

    private Dictionary<string, Match> matches;
    private DateTime latestMatchListUpdate;

    private MatchesManager()
    {
        matches = new Dictionary<string, Match>();
        // Starting at construction time means an UpdateLoop on the same day skips the full fetch
        // unless forceUpdate is set.
        latestMatchListUpdate = DateTime.Now;

        UnityEngine.GameObject updater = new UnityEngine.GameObject("InvokeUpdater");
        updater.AddComponent<InvokeUpdater>();
    }

    public void UpdateLoop(Action callback = null, Action callbackError = null, bool forceUpdate = false)
    {
        DateTime now = DateTime.Now;
        // The cast truncates, so 12.9 elapsed hours gives 12, which is not above 12; a timed full
        // refresh needs at least 13 whole hours.
        int hours = (int)(now - latestMatchListUpdate).TotalHours;

        // A day change wins over both the hour check and forceUpdate, and DATE_CHANGED is
        // broadcast before the fetch starts.
        if (now.DayOfYear != latestMatchListUpdate.DayOfYear)
        {
            GlobalEventManager.Broadcast(GlobalEvent.DATE_CHANGED);
            UpdateMatches(callback, callbackError);
            // The timestamp is set once the request is sent, not when it succeeds, so a failed
            // fetch is not retried until the next day or interval.
            latestMatchListUpdate = now;
        }
        else if (hours > MATCH_LIST_UPDATE_HOURS || forceUpdate)
        {
            UpdateMatches(callback, callbackError);
            latestMatchListUpdate = now;
        }
        else
        {
            // Neither callback is called in this branch; each cached match decides for itself
            // whether it needs a single refetch.
            foreach (Match match in matches.Values)
            {
                if (match.ShouldUpdateMatch())
                    UpdateMatch(match.Id);
            }
        }
    }

    public void CreateMatches(JSONArray data)
    {
        foreach (JSONNode node in data)
        {
            // Known ids are updated in place, so the same Match object stays in the dictionary.
            if (!matches.ContainsKey(node["id"]))
            {
                Match match = new Match(node);
                matches.Add(match.Id, match);
            }
            else
            {
                matches[node["id"]].UpdateMatchData(node);
            }
        }
    }

    public Match GetMatch(string matchId)
    {
        if (matches.ContainsKey(matchId))
        {
            return matches[matchId];
        }
        return null;
    }

    public string GetMatchLeagueId(string matchId)
    {
        if (matches.ContainsKey(matchId))
        {
            return matches[matchId].LeagueId;
        }
        return string.Empty;
    }

    public Match GetFirstMatchFor(string teamId)
    {
        Match firstMatch = null;
        foreach (Match match in matches.Values)
        {
            // Only NON_STARTED matches count, and the earliest MatchDate wins; returns null when
            // the team has none.
            if (match.MatchState.Equals(Match.NON_STARTED_STATE))
            {
                if (match.HomeId.Equals(teamId) || match.AwayId.Equals(teamId))
                {
                    if (firstMatch == null || firstMatch.MatchDate > match.MatchDate)
                        firstMatch = match;
                }
            }
        }

        return firstMatch;
    }

    public List<Match> GetLeagueMatches(string leagueId, DateTime time)
    {
        // Matches are compared by calendar date, so a time with a nonzero time of day matches
        // nothing.
        List<Match> leagueMatches = matches.Values.Where(m => m.LeagueId == leagueId && m.MatchDate.Date == time).ToList();
        leagueMatches.Sort((x, y) => DateTime.Compare(x.MatchDate, y.MatchDate));
        return leagueMatches;
    }

    public List<Match> GetLeagueMatches(string leagueId)
    {
        List<Match> leagueMatches = matches.Values.Where(m => m.LeagueId == leagueId).ToList();
        leagueMatches.Sort((x, y) => DateTime.Compare(x.MatchDate, y.MatchDate));
        return leagueMatches;
    }

    public List<Match> GetTeamMatches(string teamId)
    {
        List<Match> leagueMatches = matches.Values.Where(m => m.HomeId == teamId || m.AwayId == teamId).ToList();
        leagueMatches.Sort((x, y) => DateTime.Compare(x.MatchDate, y.MatchDate));
        return leagueMatches;
    }

    public List<Match> GetPrevWeekMatches()
    {
        // With today on the 10th, this keeps the 3rd through the 9th and leaves today out.
        List<Match> matchesPrevWeek = matches.Values.Where(m => m.MatchDate.Date >= DateTime.Today.AddDays(-7) && m.MatchDate.Date < DateTime.Today).ToList();
        matchesPrevWeek.Sort((x, y) => DateTime.Compare(x.MatchDate, y.MatchDate));
        return matchesPrevWeek;
    }

    public List<Match> GetTodayMatches()
    {
        List<Match> todayMatches = matches.Values.Where(m => m.MatchDate.Date == DateTime.Today).ToList();
        todayMatches.Sort((x, y) => DateTime.Compare(x.MatchDate, y.MatchDate));
        return todayMatches;
    }

    public List<Match> GetNextWeekMatches()
    {
        // With today on the 10th, this keeps the 11th through the 17th.
        List<Match> matchesNextWeek = matches.Values.Where(m => m.MatchDate.Date >= DateTime.Today.AddDays(1) && m.MatchDate.Date < DateTime.Today.AddDays(8)).ToList();
        matchesNextWeek.Sort((x, y) => DateTime.Compare(x.MatchDate, y.MatchDate));
        return matchesNextWeek;
    }

    private void UpdateMatches(Action callback = null, Action callbackError = null)
    {
        Dictionary<string, string> formData = new Dictionary<string, string>();
        // The error code and message are dropped; only callbackError is told.
        ServerManager.Instance.DoPost(GET_MATCHES_URL_LINK, formData,
            (JSONNode node) => HandleSuccessGetMatches(node, callback, callbackError),
            (int errorCode, string error) => { if (callbackError != null) callbackError(); }
        );
    }

    private void HandleSuccessGetMatches(JSONNode node, Action callback, Action callbackError)
    {
        CreateMatches(node.AsArray);
        // Bets are reloaded before UPDATED_MATCHES is broadcast. If that reload fails,
        // callbackError runs even though the matches were already merged.
        PlayerManager.Instance.GetBets(() =>
        {
            GlobalEventManager.Broadcast(GlobalEvent.UPDATED_MATCHES);
            if (callback != null) callback();
        },
            () => { if (callbackError != null) callbackError(); }
        );
    }

    private void UpdateMatch(string id)
    {
        // Ids not in the cache are skipped without a request.
        Match match = instance.GetMatch(id);
        if (match == null) return;

        Dictionary<string, string> formData = new Dictionary<string, string>();
        formData.Add("matchId", id);

        // No error handler is passed, so a failed single fetch changes nothing.
        ServerManager.Instance.DoPost(GET_MATCH_URL_LINK, formData, HandleSuccessGetMatch, null);
    }

    private void HandleSuccessGetMatch(JSONNode node)
    {
        string id = node["id"];

        // A response for an id that is not cached is ignored, and no event is sent.
        if (matches.ContainsKey(id))
        {
            matches[id].UpdateMatchData(node);

            // Negative scores count as not yet known, so the bet is refetched only when both
            // scores are zero or more.
            if (matches[id].MatchState == Match.FINISHED_STATE && matches[id].AwayFTScore >= 0 && matches[id].HomeFTScore >= 0)
            {
                Bet playerBet = PlayerManager.Instance.GetMatchBet(id);
                if (playerBet != null) PlayerManager.Instance.GetBet(playerBet.Id);
            }

            GlobalEventManager.Broadcast(GlobalEvent.UPDATED_MATCH, id);
        }
    }
}
