/*
 * Shared scene build indices, the game server base URL, a default bet amount, a local date format
 * and a matches update timeout.
 */
using UnityEngine;

public class GameConstants {

	public static int MAIN_SCENE = 2;
	public static int SETTINGS_SCENE = 1;
	public static int LOADING_SCENE = 0;

	public static string SERVER_URL = "https://gameserver.example/FVB";

	public const double DEFAULT_BET_VALUE = 5.00;

	public const string LOCAL_DATE_FORMAT = "yyyy-MM-ddTHH:mm";


	public const long MATCHES_UPDATE_TIMEOUT = 15;

}
