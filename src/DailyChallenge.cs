/*
 * Adds a match's date, teams, host country and group to a challenge and turns them into three
 * display lines.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

public class DailyChallenge: Challenge
{
    public int MatchYear;
    public int MatchMonth;
    public int MatchDay;
    public string FirstTeam;
    public string SecondTeam;
    public string FirstTeamId;
    public string SecondTeamId;
    public string HostCountry;
    public string Group;

    public DailyChallenge(JSONNode data): base(data)
    {
        MatchYear = data["year"].AsInt;
        MatchMonth = data["month"].AsInt;
        MatchDay = data["day"].AsInt;
        FirstTeamId = data["team1Id"];
        FirstTeam = data["team1Name"];
        SecondTeamId = data["team2Id"];
        SecondTeam = data["team2Name"];
        HostCountry = data["hostCountry"];
        Group = data["group"];
    }
    
    /// <summary>
    /// Returns the year with the host country, then the date, then the group line; a group of
    /// "Group B" gives "Group matches - Group B", while "Final" is shown as is.
    /// </summary>
    public override string[] QuestionText
    {
        get
        {
            var textLines = new List<string>();
            textLines.Add(MatchYear + " World Cup " + HostCountry);
            // Month names come from the current culture, and an impossible year, month or day
            // makes the DateTime constructor throw.
            string date = new DateTime(MatchYear, MatchMonth, MatchDay).ToString("dd MMMM yyyy");
            textLines.Add(date);
            if (Group.StartsWith("Group"))
            {
                textLines.Add("Group matches - " + Group);
            } else
            {
                textLines.Add(Group);
            }
            return textLines.ToArray();
        }
    }
}
