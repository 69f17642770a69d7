/*
 * Holds one match parsed from JSON, including odds, team form strings, events and both lineups,
 * and decides when the match is due for a refresh. UpdateMatchData rebuilds every field and resets
 * the refresh clock. ShouldUpdateMatch compares the seconds since that reset with separate
 * timeouts for live events, lineups and odds, chosen from the match state and the distance to the
 * start time. GetOddUpdateTimeout supplies the odds interval from the number of whole days until
 * the start.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

public class Match
{
    public const string NON_STARTED_STATE = "NON_STARTED";
    public const string LIVE_STATE = "LIVE";
    public const string FINISHED_STATE = "FINISHED";
    
    /// <summary>
    /// All timeouts and windows below are in seconds and are compared against TotalSeconds values.
    /// </summary>
    private const long LIVE_EVENTS_UPDATE_TIMEOUT = 10;
    private const long LINEUP_UPDATE_TIMEOUT = 5 * 60 + 30;
    private const long LINEUP_UPDATE_TIME_BEFORE_MATCH_START = 16 * 60;
    private const long LINEUP_UPDATE_TIME_AFTER_MATCH_START = 5 * 60 + 30;
    private const long BETTING_TIME_AFTER_MATCH_START = 5 * 60 + 30;
    private const long ODD_UPDATE_TIMEOUT_DAY_0 = 35 * 60;
    private const long ODD_UPDATE_TIMEOUT_DAY_1 = 70 * 60;
    private const long ODD_UPDATE_TIMEOUT_DAY_2 = 370 * 60;
    private const long ODD_UPDATE_TIMEOUT_DAY_3 = 730 * 60;
    private const long ODD_UPDATE_TIMEOUT_DAY_4 = 730 * 60;
    private const long ODD_UPDATE_TIMEOUT_DAY_5 = 1450 * 60;
    private const long ODD_UPDATE_TIMEOUT_DAY_6 = 1450 * 60;
    private const long ODD_UPDATE_TIMEOUT_DAY_7 = 1450 * 60;

    public string Id;
    public string LeagueId;
    public DateTime MatchDate;
    public string MatchState;
    public string HomeId;
    public string AwayId;
    public string HomeName;
    public string AwayName;
    public string HomeImage;
    public string AwayImage;
    public int HomeScore;
    public int AwayScore;
    public int HomeFTScore;
    public int AwayFTScore;
    public double HomeOdd;
    public double DrawOdd;
    public double AwayOdd;
    public string HomeForm;
    public string AwayForm;
    public List<MatchEvent> MatchEvents;
    public List<FormationEntry> HomeFormation;
    public List<FormationEntry> AwayFormation;

    /// <summary>
    /// Records the time of the last UpdateMatchData call; the refresh timeouts count from this
    /// moment, not from construction.
    /// </summary>
    private DateTime lastDate;
        
    public Match(JSONNode data)
    {
        UpdateMatchData(data);
    }
    //match data always contains odds, form , formations and match events
    public void UpdateMatchData(JSONNode data)
    {
        lastDate = DateTime.Now;
        Id = data["id"];
        LeagueId = data["leagueId"];
        MatchState = data["status"];
        HomeId = data["homeId"];
        AwayId = data["awayId"];
        HomeName = data["homeName"];
        AwayName = data["awayName"];
        HomeImage = data["homeImage"];
        AwayImage = data["awayImage"];
        HomeScore = data["homeScore"].AsInt;
        AwayScore = data["awayScore"].AsInt;
        HomeFTScore = data["homeFTScore"].AsInt;
        AwayFTScore = data["awayFTScore"].AsInt;
        HomeOdd = data["homeOdd"].AsDouble;
        DrawOdd = data["drawOdd"].AsDouble;
        AwayOdd = data["awayOdd"].AsDouble;
        HomeForm = data["homeForm"];
        AwayForm = data["awayForm"];
        MatchDate = DateTimeUtils.ParseJsonDateTime(data["startingDate"], false);
        // The event and formation lists are replaced rather than appended to, so a refresh drops
        // entries that are absent from the new data.
        MatchEvents = new List<MatchEvent>();
        JSONArray matchEvents = data["matchEvents"].AsArray;
        foreach (JSONNode node in matchEvents)
        {
            MatchEvents.Add(new MatchEvent(node));
        }
        HomeFormation = new List<FormationEntry>();
        JSONArray homeFormation = data["homeFormation"].AsArray;
        foreach (JSONNode node in homeFormation)
        {
            HomeFormation.Add(new FormationEntry(node));
        }
        AwayFormation = new List<FormationEntry>();
        JSONArray awayFormation = data["awayFormation"].AsArray;
        foreach (JSONNode node in awayFormation)
        {
            AwayFormation.Add(new FormationEntry(node));
        }
    }
    
    /// <summary>
    /// Only the home and away odds are checked; DrawOdd is ignored here.
    /// </summary>
    public bool HasOdds
    {
        get
        {
            return HomeOdd > 0 && AwayOdd > 0;
        }
    }

    public bool ShouldUpdateMatch()
    {
        double tsFromLastView = (DateTime.Now - lastDate).TotalSeconds;
        // This value is positive before the start and negative after it, so -secFromMatchStart is
        // the number of seconds already played.
        double secFromMatchStart = (MatchDate - DateTime.Now).TotalSeconds;
        // Live events refresh every 10 s while the match is live, while a non-started match is
        // past its start time, or while a finished match still has a negative full-time score.
        bool ShouldUpdateLiveEvents = (MatchState == LIVE_STATE || (MatchState == NON_STARTED_STATE && secFromMatchStart < 0) ||
                                       (MatchState == FINISHED_STATE && (AwayFTScore < 0 || HomeFTScore < 0))) && tsFromLastView > LIVE_EVENTS_UPDATE_TIMEOUT;
        // Lineups refresh at most every 330 s, from 16 minutes before the start (a non-started
        // match past its start also counts) until 330 s after the start while live.
        bool ShouldUpdateLineups = tsFromLastView > LINEUP_UPDATE_TIMEOUT && ((MatchState == NON_STARTED_STATE && secFromMatchStart < LINEUP_UPDATE_TIME_BEFORE_MATCH_START) || 
                                                                              (MatchState == LIVE_STATE && -secFromMatchStart < LINEUP_UPDATE_TIME_AFTER_MATCH_START));
        // Counts whole days until this match's start, truncated toward zero: 1.5 days gives 1 and
        // a 4200 s timeout, while -0.5 days gives 0.
        int daysBeforeTournamentEnd = (int)(MatchDate - DateTime.Now).TotalDays;
        long ODD_UPDATE_TIMEOUT = GetOddUpdateTimeout(daysBeforeTournamentEnd);
        // Odds refresh for a non-started match, or within 330 s after the start, once the
        // day-based timeout has passed. Beyond 7 days the timeout is long.MaxValue, so odds are
        // never due.
        bool ShouldUpdateOdds = (MatchState == NON_STARTED_STATE || -secFromMatchStart < BETTING_TIME_AFTER_MATCH_START) && tsFromLastView > ODD_UPDATE_TIMEOUT;
        if (ShouldUpdateLiveEvents|| ShouldUpdateLineups || ShouldUpdateOdds) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps 0 to 7 days to 35, 70, 370, 730, 730, 1450, 1450 and 1450 minutes; any other count,
    /// including a negative one, returns long.MaxValue.
    /// </summary>
    private long GetOddUpdateTimeout(int remainingDays)
    {
        switch(remainingDays)
        {
            case 0:
                return ODD_UPDATE_TIMEOUT_DAY_0;
            case 1:
                return ODD_UPDATE_TIMEOUT_DAY_1;
            case 2:
                return ODD_UPDATE_TIMEOUT_DAY_2;
            case 3:
                return ODD_UPDATE_TIMEOUT_DAY_3;
            case 4:
                return ODD_UPDATE_TIMEOUT_DAY_4;
            case 5:
                return ODD_UPDATE_TIMEOUT_DAY_5;
            case 6:
                return ODD_UPDATE_TIMEOUT_DAY_6;
            case 7:
                return ODD_UPDATE_TIMEOUT_DAY_7;
            default:
                return long.MaxValue;
        }
    }
}
