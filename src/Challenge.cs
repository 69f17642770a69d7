/*
 * Base for parsed challenges: it reads the shared id, type string and three answer options from a
 * JSON node, and leaves subclasses to add fields and supply QuestionText.
 */
using SimpleJSON;

public abstract class Challenge
{
    public const string DAILY_TYPE = "DAILY";
    public const string WEEKLY_TYPE = "WEEKLY";
    public const string MONTHLY_TYPE = "MONTHLY";
    public int Id;    
    public string ChallengeType;
    public string[] Options;

    public Challenge(JSONNode data)
    {
        Id = data["id"].AsInt;
        ChallengeType = data["challengeType"];
        Options = new string[3];
        Options[0] = data["option1"];
        Options[1] = data["option2"];
        Options[2] = data["option3"];
    }

    public abstract string[] QuestionText
    {
        get;
    }
}
