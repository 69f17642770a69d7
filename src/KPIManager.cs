using System.Collections.Generic;

public class KPIManager
{
	public static string PLAYER_LOGIN = "player_login";
	public static string SELECT_FAV_LEAGUE = "sel_fav_league";
	public static string SELECT_FAV_TEAM = "sel_fav_team";
	public static string LEAGUE_NOTIFICATION = "league_notif";
	public static string TEAME_NOTIFICATION = "team_notif";
	public static string CHALLENGE_NOTIFICATION = "challenge_notif";
	public static string TUTORIAL_START = "tutorial_start";
	public static string TUTORIAL_SKIP = "tutorial_skip";
	public static string TUTORIAL_FINISHED = "tutorial_finish";
	public static string PLACE_BET = "place_bet";
	public static string UPDATE_BET = "update_bet";
	public static string SEEN_CHALLENGE = "challenge_seen";
	public static string ANSWERED_CHALLENGE = "challenge_answered";
	public static string PURCHASE_SUCCESS = "purchase_success";
	public static string PURCHASE_FAIL = "purchase_fail";

	public static void Init() {
	}

	public static void OnPlayerLoggedIn()
	{
		var player = PlayerManager.Instance.Player;

		var amp = Amplitude.Instance;
		amp.logging = true;

		var ampKey = string.Empty;
		#if UNITY_IPHONE
		ampKey = "YOUR_AMPLITUDE_IOS_API_KEY";
		#elif UNITY_ANDROID
		ampKey = "YOUR_AMPLITUDE_ANDROID_API_KEY";
		#endif

		amp.init(ampKey);

		amp.setUserId(player.Id.ToString());
	}

	public static void LogEvent(string evt) {
		Amplitude.Instance.logEvent(evt);
	}

	public static void LogEvent(string evt, IDictionary<string, object> properties) {
		Amplitude.Instance.logEvent(evt, properties);
	}

	public static void LogRevenue(double price, int quantity, string product, string category) {
		Amplitude.Instance.logRevenue(product, quantity, price);
	}
}
