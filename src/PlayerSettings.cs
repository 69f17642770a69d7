/*
 * Copies a player's settings fields out of a JSON node and, as part of construction, passes the
 * node's nextChallengeDate value to ChallengesManager.Instance.
 */
using SimpleJSON;

public class PlayerSettings 
{
    public int Id;
    public string PushToken;
    public bool TeamNotificationEnabled;
    public bool LeagueNotificationEnabled;
    public bool ChallengeNotificationEnabled;
    public bool TutorialSeen;

    public PlayerSettings(JSONNode playerSettings)
    {
        Id = playerSettings["id"].AsInt;
        PushToken = playerSettings["pushToken"];
        TeamNotificationEnabled = playerSettings["teamNotificationEnabled"].AsBool;
        LeagueNotificationEnabled = playerSettings["leagueNotificationEnabled"].AsBool;
        ChallengeNotificationEnabled = playerSettings["challengeNotificationEnabled"].AsBool;
        TutorialSeen = playerSettings["tutorialSeen"].AsBool;
        // Runs on every construction, including each call to Player.CreateSettings, so loading
        // settings also updates ChallengesManager.
        ChallengesManager.Instance.SetNextChallengeDate(playerSettings["nextChallengeDate"]);
    }
}
