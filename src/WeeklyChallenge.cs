/*
 * Builds a challenge from JSON describing a goal in a World Cup final and produces question text
 * asking who scored it. The goal's position comes from GoalOrder, and the match date comes from
 * the Day, Month and Year fields.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using System;

public class WeeklyChallenge : Challenge
{
    public int Day;
    public int Month;
    public int Year;
    public string ScorerTeamId;
    public string OtherTeamId;
    public string ScorerTeam;
    public string OtherTeam;
    public int Time;
    public int GoalOrder;
    public string HostCountry;

    public WeeklyChallenge(JSONNode data)
        : base(data)
    {
        Day = data["day"].AsInt;
        Month = data["month"].AsInt;
        Year = data["year"].AsInt;
        ScorerTeamId = data["scorerTeamId"];
        OtherTeamId = data["otherTeamId"];
        ScorerTeam = data["scorerTeam"];
        OtherTeam = data["otherTeam"];
        Time = data["time"].AsInt;
        GoalOrder = data["goalOrder"].AsInt;
        HostCountry = data["hostCountry"];
    }

    public override string[] QuestionText
    {
        get
        {
            string goalOrderStr;
            // A negative GoalOrder means the last goal and zero means the only goal; any positive
            // value is passed to NumberUtils.FormatAsRank.
            if(GoalOrder < 0)
            {
                goalOrderStr = "last";
            }
            else if (GoalOrder == 0)
            {
                goalOrderStr = "sole";
            }
            else
            {
                goalOrderStr = NumberUtils.FormatAsRank(GoalOrder);
            }            
            
            List<string> list = new List<string>();
            list.Add("Who scored the " + goalOrderStr + " goal in the final match of ");
            list.Add(Year + " World Cup " + HostCountry);

            // The DateTime constructor throws ArgumentOutOfRangeException for an impossible date,
            // such as Day 0 or Month 13 read from the JSON.
            DateTime date = new DateTime(Year, Month, Day);

            // The day is padded to two digits, and the month name is written out in the current
            // culture.
            string stringDate = date.ToString("dd MMMM yyyy");
            list.Add(stringDate);
            return list.ToArray();
        }
    }
}
