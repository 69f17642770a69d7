/*
 * Reads the league and team catalogue from the Teams text asset on first use and answers name
 * lookups from it, and loads logo, flag and photo sprites by id from Resources folders. Every data
 * getter calls LoadData first, so no setup call is needed, and the list getters return copies so
 * callers cannot change the cached lists.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The leagues and their teams, read once from Resources/Teams, and their art from Resources.
/// </summary>
public class TeamUtils
{
    private static List<League> leagues;
    private static List<Team> teams;
    private static Dictionary<string, List<Team>> leagueTeams;

    private static void LoadData()
    {
        // A non-null leagues list marks the data as loaded; nothing resets it, so the asset is
        // read once.
        if (leagues != null)
        {
            return;
        }

        leagues = new List<League>();
        teams = new List<Team>();
        leagueTeams = new Dictionary<string, List<Team>>();
        // A missing asset makes Resources.Load return null and .text throw NullReferenceException.
        JSONNode data = JSON.Parse(Resources.Load<TextAsset>("Teams").text);
        foreach (JSONNode leagueData in data["leagues"].AsArray)
        {
            League league = new League(leagueData["id"], leagueData["name"], leagueData["country"]);
            leagues.Add(league);
            // A league id repeated in the asset throws here through Dictionary.Add; a team listed
            // under two leagues appears twice in teams.
            leagueTeams.Add(league.Id, new List<Team>());
            foreach (JSONNode teamData in leagueData["teams"].AsArray)
            {
                Team team = new Team(teamData["id"], teamData["name"], teamData["abbreviation"]);
                teams.Add(team);
                leagueTeams[league.Id].Add(team);
            }
        }
    }

    public static List<League> GetLeagues()
    {
        LoadData();
        return new List<League>(leagues);
    }

    public static List<Team> GetTeams()
    {
        LoadData();
        return new List<Team>(teams);
    }

    public static List<Team> GetTeams(string leagueId)
    {
        LoadData();
        // An unknown league gives an empty list, not null.
        return leagueTeams.ContainsKey(leagueId) ? new List<Team>(leagueTeams[leagueId]) : new List<Team>();
    }

    public static string GetLeagueName(string leagueId)
    {
        LoadData();
        // Linear search in file order, so the first league with the id wins; an unknown id gives
        // an empty string.
        League league = leagues.Find(x => x.Id == leagueId);
        return league == null ? string.Empty : league.Name;
    }

    public static string GetTeamName(string teamId)
    {
        LoadData();
        Team team = teams.Find(x => x.Id == teamId);
        return team == null ? string.Empty : team.Name;
    }

    public static string GetTeamAbbreviation(string teamId)
    {
        LoadData();
        Team team = teams.Find(x => x.Id == teamId);
        return team == null ? string.Empty : team.Abbreviation;
    }

    /// <summary>
    /// The sprite loaders do not read the catalogue; Resources.Load gives null when no sprite
    /// exists at the path.
    /// </summary>
    public static Sprite GetLeagueLogo(string leagueId)
    {
        return Resources.Load<Sprite>("LeagueLogos/" + leagueId);
    }

    public static Sprite GetTeamLogo(string teamId)
    {
        return Resources.Load<Sprite>("TeamLogos/" + teamId);
    }

    public static Sprite GetCountryFlag(string teamId)
    {
        return Resources.Load<Sprite>("Flags/" + teamId);
    }

    public static Sprite GetLegendPhoto(string legendId)
    {
        return Resources.Load<Sprite>("Legends/" + legendId);
    }
}
