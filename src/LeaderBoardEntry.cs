/*
 * Holds a leaderboard player's name and earnings, ordered by Rank.
 */
using System;

public class LeaderBoardEntry : IComparable<LeaderBoardEntry>
{
    public int Rank;
    public string PlayerName;
    public long Earned;

    public LeaderBoardEntry(string playerName, long earned)
    {
        this.PlayerName = playerName;
        this.Earned = earned;
    }

    /// <summary>
    /// Sorts ascending by Rank, which the constructor leaves at its default of 0.
    /// </summary>
    public int CompareTo(LeaderBoardEntry other)
    {
        return Rank - other.Rank;
    }
}
