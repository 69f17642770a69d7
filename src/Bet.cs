/*
 * Builds a bet record from a JSON node, splits its match ID into home and away team IDs, and rates
 * the chosen outcome's odd against the other two. SetBetData fills every field from the node and
 * can be called again on an existing bet. GetOdd and GetOddRisk both read SelectedOdd to pick
 * which of the three odds is in play.
 */
using SimpleJSON;
using System;
using UnityEngine;

public class Bet
{
    public const string BET_ON_HOME = "HOME";
    public const string BET_ON_AWAY = "AWAY";
    public const string BET_ON_DRAW = "DRAW";
    public const string BET_PENDING = "PENDING";
    public const string BET_WON = "WON";
    public const string BET_LOST = "LOST";
    public const string BET_CANCELED = "CANCELED";
    private const string RISK_SAFE = "Safe";
    private const string RISK_MIDDLE = "Middle";
    private const string RISK_RISKY = "Risky";
    public int Id;
    public int PlayerId;
    public string MatchId;
    public double BetValue;
    public double HomeOdd;
    public double DrawOdd;
    public double AwayOdd;
    public string SelectedOdd;
    public string Status;
    public bool Collected;
    public int HomeScore;
    public int AwayScore;
    public DateTime MatchDate;
    public string HomeId;
    public string AwayId;
    
    public Bet(JSONNode data)
    {
        SetBetData(data);
    }
    
    public void SetBetData(JSONNode data)
    {
        Id = data["id"].AsInt;
        PlayerId = data["playerId"].AsInt;
        MatchId = data["matchId"];
        BetValue = data["betValue"].AsDouble;
        HomeOdd = data["homeOdd"].AsDouble;
        DrawOdd = data["drawOdd"].AsDouble;
        AwayOdd = data["awayOdd"].AsDouble;
        SelectedOdd = data["selectedOdd"];
        Status = data["status"];
        Collected = data["collected"].AsBool;
        HomeScore = data["homeFTScore"].AsInt;
        AwayScore = data["awayFTScore"].AsInt;
        // This call runs after MatchId is assigned above because it splits that value.
        ExtractTeamsIDs();
        // The match date arrives as a number and goes through the legacy parser, whereas Match
        // parses its startingDate with ParseJsonDateTime.
        double jsonDate = data["matchDate"].AsDouble;
        MatchDate = DateTimeUtils.ParseJsonLegacyDateTime(jsonDate);
    }

    /// <summary>
    /// Expects a three-part ID such as "x$H$A": the second part becomes HomeId and the third
    /// becomes AwayId, and the first part is not kept.
    /// </summary>
    private void ExtractTeamsIDs()
    {
        var idParts = MatchId.Split('$');
        if (idParts.Length != 3)
        {
            Debug.LogError("Invalid match ID: " + MatchId);
        }
        HomeId = idParts[1];
        AwayId = idParts[2];
    }

    /// <summary>
    /// Any SelectedOdd other than HOME or AWAY, including DRAW or an unknown value, yields DrawOdd.
    /// </summary>
    public double GetOdd()
    {
        switch (SelectedOdd)
        {
            case BET_ON_HOME:
                return HomeOdd;
            case BET_ON_AWAY:
                return AwayOdd;
            default:
                return DrawOdd;
        }
    }

    public string GetOddRisk()
    {
        switch (SelectedOdd)
        {
            case BET_ON_HOME:
                return GetOddRisk(HomeOdd, DrawOdd, AwayOdd);
            case BET_ON_AWAY:
                return GetOddRisk(AwayOdd, HomeOdd, DrawOdd);
            default:
                return GetOddRisk(DrawOdd, HomeOdd, AwayOdd);
        }
    }

    /// <summary>
    /// The comparisons are strict: the lowest odd is Safe, the highest is Risky and anything else
    /// is Middle. With home 1.5, draw 3.8 and away 6.0, a HOME bet is Safe and an AWAY bet is
    /// Risky, while a tie such as 2.0 against 2.0 and 3.0 falls to Middle.
    /// </summary>
    private String GetOddRisk(double selectedOdd, double otherOdd1, double otherOdd2)
    {
        if (selectedOdd < otherOdd1 && selectedOdd < otherOdd2)
        {
            return RISK_SAFE;
        } else if (selectedOdd > otherOdd1 && selectedOdd > otherOdd2) {
            return RISK_RISKY;
        } else {
            return RISK_MIDDLE;
        }
    }
}
