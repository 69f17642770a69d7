/*
 * Lazy singleton that wraps Pushwoosh push registration and incoming notifications. The
 * constructor configures Pushwoosh and subscribes to its events once. Registering stores the
 * caller's success and failure callbacks, which the matching Pushwoosh event later invokes. A
 * received push is parsed as JSON and rebroadcast as a global notification-popup event with its
 * title, type and type-specific data.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class NotificationsManager
{
    private const string REGISTER_NOTIFICATIONS_URL_LINK = "/settings/registerPushNotifications";

	public const string BET_WON_NOTIFICATION_TYPE = "BET_WON";
	public const string FAV_TEAM_GAME_NOTIFICATION_TYPE = "FAV_TEAM_GAME";
    public const string FAV_LEAGUE_GAME_NOTIFICATION_TYPE = "FAV_LEAGUE_GAME";
	public const string CHALLENGE_NOTIFICATION_TYPE = "CHALLENGE";

    private const string PW_APPLICATION_CODE = "YOUR_PUSHWOOSH_APP_CODE";
    private const string GCM_ID = "YOUR_GCM_PROJECT_NUMBER";

    private static NotificationsManager instance;

	private string token;

    private Action<string> onRegisterSuccess;
    private Action onRegisterFail;

    /// <summary>
    /// Private, so the only instance is the one made by Instance, and the events are subscribed
    /// exactly once.
    /// </summary>
    private NotificationsManager()
    {
		Pushwoosh.ApplicationCode = PW_APPLICATION_CODE;
		Pushwoosh.GcmProjectNumber = GCM_ID;

		// Set custom delegates for push open and success getting the push token
		Pushwoosh.Instance.OnRegisteredForPushNotifications += OnRegisteredForPushNotifications;
		Pushwoosh.Instance.OnFailedToRegisteredForPushNotifications += OnFailedToRegisteredForPushNotifications;
        Pushwoosh.Instance.OnPushNotificationsReceived += OnPushNotificationsReceived;

    }

	public static NotificationsManager Instance{
		get { 
			if(instance == null){
				instance = new NotificationsManager();
			}
			return instance;
		}
	}

	public void RegisterForPushNotifications(Action<string> onRegisterSuccess = null, Action onRegisterFail = null){
        // Each call replaces the stored callbacks, so only the most recent caller is notified.
        this.onRegisterSuccess = onRegisterSuccess;
        this.onRegisterFail = onRegisterFail;

		Pushwoosh.Instance.RegisterForPushNotifications();
	}

	private void OnRegisteredForPushNotifications(string token) {
        if (onRegisterSuccess != null)
        {
            // The callback receives the device's HWID from PushToken, not the token passed to this
            // handler.
            onRegisterSuccess(PushToken);
        }
	}

	private void OnFailedToRegisteredForPushNotifications(string error) {
		Debug.LogError("Unable to register for push notifications: " + error);
        if (onRegisterFail != null)
        {
            onRegisterFail();
        }
	}

	private void OnPushNotificationsReceived(string message) {
        JSONNode json = JSONNode.Parse(message);
        string title = json["title"];
        var userDataNode = json["userdata"];

		// The type is read from the "notType" field inside "userdata".
		string notificationType = userDataNode["notType"];

        string notificationData = null;

        if (notificationType.Equals(FAV_TEAM_GAME_NOTIFICATION_TYPE) ||
            notificationType.Equals(FAV_LEAGUE_GAME_NOTIFICATION_TYPE))
        {
            notificationData = userDataNode["favId"];
        }
        else if (notificationType.Equals(BET_WON_NOTIFICATION_TYPE))
        {
            notificationData = userDataNode["match"];
        }
        
        // For CHALLENGE and any other type, the data argument stays null.
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_NOTIFICATION_POPUP, title, notificationType, notificationData);
	}

	private string PushToken
	{ 
		get {
			return Pushwoosh.Instance.HWID;
		}
    }
}
