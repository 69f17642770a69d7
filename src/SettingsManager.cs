/*
 * Creates the player's settings on the server and flips its notification and tutorial settings
 * there and on the local player. Each call shows loading while it runs.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class SettingsManager
{
    private const string CREATE_SETTINGS_URL_LINK = "/settings/create";
    private const string UPDATE_NOTIFICATIONS_URL_LINK = "/settings/updateNotifications";
    private const string TUTORIAL_SEEN_URL_LINK = "/settings/tutorialSeen";

    /// <summary>
    /// Created on the first read of Instance; the private constructor makes Instance the only way
    /// to get one.
    /// </summary>
    private static SettingsManager instance;

    private SettingsManager()
    {
    }

    public static SettingsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SettingsManager();
            }

            return instance;
        }
    }

    /// <summary>
    /// Loading shown here is hidden by PostPlayerSettings on both success and failure, and the
    /// callback runs only after a successful answer.
    /// </summary>
    public void CreatePlayerSettings(bool teamNotifications, bool leagueNotifications, Action callback)
    {
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);
        // The settings are posted whether or not push registration gives a token.
        NotificationsManager.Instance.RegisterForPushNotifications(
            (token) => PostPlayerSettings(teamNotifications, leagueNotifications, token, callback),
            () => PostPlayerSettings(teamNotifications, leagueNotifications, null, callback));
    }

    /// <summary>
    /// Flags go as "true" or "false" because bool.ToString gives "True" or "False"; a null or empty
    /// token leaves pushToken out of the form, and no challenge flag is sent here.
    /// </summary>
    private void PostPlayerSettings(bool teamNotifications, bool leagueNotifications, string pushToken, Action callback)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("teamNotificationEnabled", teamNotifications.ToString().ToLower());
        args.Add("leagueNotificationEnabled", leagueNotifications.ToString().ToLower());
        if (!string.IsNullOrEmpty(pushToken))
        {
            args.Add("pushToken", pushToken);
        }

        // The player's settings are built from the response before HIDE_LOADING and the callback,
        // so the callback already sees them; on failure the callback is never called.
        ServerManager.Instance.DoPost(CREATE_SETTINGS_URL_LINK, args, (JSONNode node) =>
        {
            PlayerManager.Instance.Player.CreateSettings(node);
            GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
            if (callback != null)
            {
                callback();
            }
        }, (errorCode, error) => HandleFailedRequest(null));
    }

    /// <summary>
    /// The update sends all three flags with only one inverted: with team on, league off and
    /// challenge on, this sends false, false, true and logs enabled as false.
    /// </summary>
    public void ToggleFavTeamNotification(Action failCallback)
    {
        PlayerSettings settings = PlayerManager.Instance.Player.Settings;
        UpdateNotifications(!settings.TeamNotificationEnabled, settings.LeagueNotificationEnabled, settings.ChallengeNotificationEnabled,
            KPIManager.TEAME_NOTIFICATION, !settings.TeamNotificationEnabled, failCallback);
    }

    public void ToggleFavLeagueNotification(Action failCallback)
    {
        PlayerSettings settings = PlayerManager.Instance.Player.Settings;
        UpdateNotifications(settings.TeamNotificationEnabled, !settings.LeagueNotificationEnabled, settings.ChallengeNotificationEnabled,
            KPIManager.LEAGUE_NOTIFICATION, !settings.LeagueNotificationEnabled, failCallback);
    }

    public void ToggleChallengeNotification(Action failCallback)
    {
        PlayerSettings settings = PlayerManager.Instance.Player.Settings;
        UpdateNotifications(settings.TeamNotificationEnabled, settings.LeagueNotificationEnabled, !settings.ChallengeNotificationEnabled,
            KPIManager.CHALLENGE_NOTIFICATION, !settings.ChallengeNotificationEnabled, failCallback);
    }

    /// <summary>
    /// The local settings change only after the server accepts; on failure they keep their old
    /// values and failCallback is the caller's only signal.
    /// </summary>
    private void UpdateNotifications(bool team, bool league, bool challenge, string kpiEvent, bool enabled, Action failCallback)
    {
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("teamNotificationEnabled", team.ToString().ToLower());
        args.Add("leagueNotificationEnabled", league.ToString().ToLower());
        args.Add("challengeNotificationEnabled", challenge.ToString().ToLower());

        ServerManager.Instance.DoPost(UPDATE_NOTIFICATIONS_URL_LINK, args, (JSONNode node) =>
        {
            // The values sent are applied, not ones read back from the response.
            PlayerSettings settings = PlayerManager.Instance.Player.Settings;
            settings.TeamNotificationEnabled = team;
            settings.LeagueNotificationEnabled = league;
            settings.ChallengeNotificationEnabled = challenge;
            GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("enabled", enabled);
            KPIManager.LogEvent(kpiEvent, parameters);
        }, (errorCode, error) => HandleFailedRequest(failCallback));
    }

    /// <summary>
    /// An empty form is posted; TutorialSeen is set locally only after success.
    /// </summary>
    public void SetTutorialSeen()
    {
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);
        ServerManager.Instance.DoPost(TUTORIAL_SEEN_URL_LINK, new Dictionary<string, string>(), (JSONNode node) =>
        {
            PlayerManager.Instance.Player.Settings.TutorialSeen = true;
            GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
        }, (errorCode, error) => HandleFailedRequest(null));
    }

    /// <summary>
    /// Every request's failure path comes here, hiding the loading it showed, showing a fixed
    /// message and then calling failCallback when one was given.
    /// </summary>
    private void HandleFailedRequest(Action failCallback)
    {
        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred, please try again later");
        if (failCallback != null)
        {
            failCallback();
        }
    }
}
