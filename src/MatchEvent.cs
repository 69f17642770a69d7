/*
 * Holds one match event parsed from JSON: the player, the minute and extra minute, a type string,
 * and whether the event belongs to the home side.
 */
using SimpleJSON;

public class MatchEvent
{
    /// <summary>
    /// These are the known values of MatchEventType; the field keeps the raw "type" string, so an
    /// unlisted value is stored unchanged.
    /// </summary>
    public const string EVENT_TYPE_GOAL = "GOAL";
    public const string EVENT_TYPE_PENALTY = "PENALTY";
    public const string EVENT_TYPE_MISSED_PENALTY = "MISSED_PENALTY";
    public const string EVENT_TYPE_OWN_GOAL = "OWN_GOAL";
    public const string EVENT_TYPE_YELLOW_CARD = "YELLOW_CARD";
    public const string EVENT_TYPE_YELLOW_RED = "YELLOW_RED";
    public const string EVENT_TYPE_RED_CARD = "RED_CARD";
    public const string EVENT_TYPE_SUBSTITUTION = "SUBSTITUTION";
    public const string EVENT_TYPE_HALF_TIME_STARTED = "HALF_TIME_STARTED";
    public const string EVENT_TYPE_FIRST_EXTRA_TIME = "FIRST_EXTRA_TIME";
    public const string EVENT_TYPE_SECOND_EXTRA_TIME = "SECOND_EXTRA_TIME";
    public const string EVENT_TYPE_PENALTY_SHOOT_OUT = "PENALTY_SHOOT_OUT";
    public const string EVENT_TYPE_FULL_TIME = "FULL_TIME";

    public string Player;
    public int Minute;
    public int ExtraMinute;
    public string MatchEventType;
    public bool IsHome;

    public MatchEvent(JSONNode data)
    {
        this.Player = data["player"];
        Minute = data["minute"].AsInt;
        // ExtraMinute is stored separately from Minute and is never added to it.
        ExtraMinute = data["extraMinute"].AsInt;
        MatchEventType = data["type"];
        IsHome = data["homeEvent"].AsBool;
    }
}
