/*
 * Handles account sign-in and access-token-bearing requests to the game server, reached through
 * the lazily created Instance. CheckLogin chooses a path from what PlayerPrefs holds: a stored
 * user name logs in, a stored guest hash logs in as a guest, and otherwise the player is
 * registered from the game-services identity or, failing that, as a new guest. Register handlers
 * save the credentials and then feed them into Login, whose response handler stores the access
 * token, builds player and match state and picks the next scene. DoGet and DoPost wrap later
 * calls, and they need that token, so a login must succeed first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;
using System.Collections.Generic;
using System;

public class ServerManager
{
	/// <summary>
	/// These are compared with the "resultCode" field of the JSON body, not with the transport
	/// status; a transport failure is reported to fail callbacks as HTTP_SERVICE_UNAVAILABLE.
	/// </summary>
	public const int HTTP_SUCCESS = 200;
	public const int HTTP_BAD_REQUEST = 400;
	public const int HTTP_NOT_AUTHORIZED = 401;
	public const int HTTP_FORBIDDEN = 403;
	public const int HTTP_NOT_FOUND = 404;
	public const int HTTP_SERVER_ERROR = 500;
	public const int HTTP_SERVICE_UNAVAILABLE = 503;

	private const string PREFS_USER_NAME = "me.quaridex.fvb.user_name";
	private const string PREFS_PASSWORD = "me.quaridex.fvb.password";
	private const string PREFS_GUEST_HASH = "me.quaridex.fvb.guest_hash";
	private const string PREFS_DEVICE_ID = "me.quaridex.fvb.device_id";

	private const string AUTH_URL_LINK = "/login";
	private const string LOGOUT_URL_LINK = "/logout";
	private const string REGISTER_URL_LINK = "/register";

	private const string TOKEN_PARAM_NAME = "ACCESS_TOKEN";

	private static ServerManager instance;

	/// <summary>
	/// Runs every request on a component attached to a new GameObject named "Comm", which the
	/// constructor creates.
	/// </summary>
	private Communicator comm;
	/// <summary>
	/// Set only when HandleLogin finds the token header; DoGet and DoPost send whatever value it
	/// holds.
	/// </summary>
	private string accessToken;
	/// <summary>
	/// Hold the credentials between sending a request and handling its response, because the
	/// handlers read these fields rather than receiving the values.
	/// </summary>
	private string username, password;
	/// <summary>
	/// Set by Login before the request is sent, so IsGuest reports the last attempt even when that
	/// attempt fails.
	/// </summary>
	private bool guest;

	private ServerManager ()
	{
		GameObject commObj = new GameObject("Comm");
		comm = commObj.AddComponent<Communicator>();
	}

	public static ServerManager Instance{
		get{
			if(instance == null){
				instance = new ServerManager();
			}

			return instance;
		}
	}

	public void CheckLogin(){
		// A stored user name wins over a stored guest hash. In this branch the login runs whatever
		// authStatus the game services return.
		if (PlayerPrefs.HasKey (PREFS_USER_NAME)) {
			GameServicesManager.Instance.AuthenticateUser((authStatus) => {
				LoginAsUser(PlayerPrefs.GetString(PREFS_USER_NAME, string.Empty), PlayerPrefs.GetString(PREFS_PASSWORD, string.Empty));
			});
		} else if (PlayerPrefs.HasKey (PREFS_GUEST_HASH)) {
			// For guests the stored device id acts as the password.
			LoginAsGuest (PlayerPrefs.GetString (PREFS_GUEST_HASH, string.Empty), PlayerPrefs.GetString (PREFS_DEVICE_ID, string.Empty));
		} else {
			GameServicesManager.Instance.AuthenticateUser((authStatus) => {
				if(authStatus == GameServicesManager.AUTH_SUCCESS){
					// The derived password depends only on the user id, so the same account gets
					// the same credentials on every device and run.
					string username = GameServicesManager.Instance.User.id.ToLower();
					string password = GenerateSeededGuid(StableHash(GameServicesManager.Instance.User.id)).ToString();
					
					RegisterLocalUser(username, password);
				} else {
					RegisterAsGuest ();
				}
			});
		}
	}
	
	public void AuthenticateGuestPlayer(){
		GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);

		GameServicesManager.Instance.AuthenticateUser((authStatus) => {
			switch(authStatus){
			case GameServicesManager.AUTH_SUCCESS:
				SyncGuestAccount();
				break;
			// A repeated request can still find the user already authenticated, so the flag is
			// checked rather than treated as a failure.
			case GameServicesManager.AUTH_ALREADY_REQUESTED:
				if(GameServicesManager.Instance.User.authenticated){
					SyncGuestAccount();
				} else {
					GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
					GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Please login to the Game Center by opening Settings > Game Center > Sign In, and restart the game");
				}
				break;
			default:
                GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
				GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Unable to authenticate user");
				break;
			}
		});
	}
	
	private void SyncGuestAccount(){
		string username = GameServicesManager.Instance.User.id.ToLower();
		string password = GenerateSeededGuid(StableHash(GameServicesManager.Instance.User.id)).ToString();
		
		// DoPost also adds the current access token, which ties the guest session to these derived
		// credentials.
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("authUsername", username);
		parameters.Add("authPassword", password);
		parameters.Add("email", string.Empty);
		
		string GUEST_URL_LINK = "/register/auth/upgradeGuest";
		
		DoPost(GUEST_URL_LINK, parameters, delegate(JSONNode obj) {
			GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);

			UpgradeGuestAccount();
		}, delegate(int errorCode, string errorMessage) {
			GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);

			// Forbidden means the game-services user already has an account. Confirming calls the
			// GameServicesManager method named "InvokeUpgradeGuest" by name after 3 seconds;
			// cancelling does nothing.
			if(errorCode == ServerManager.HTTP_FORBIDDEN){
				GlobalEventManager.Broadcast(GlobalEvent.SHOW_CONFIRMATION_POPUP, 
				                             "This user is already associated with a game account. Logging in will overwrite all your guest account data. Do you want to continue?", 
				                             () => {
					GameServicesManager.Instance.Invoke("InvokeUpgradeGuest", 3f);
				},
				() => {
				});
			} else {
				GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred, please try again later");
			}
		});
	}

	// string.GetHashCode changes from run to run on .NET, so the password seed is hashed the same way on every run.
	private int StableHash(string text){
		// For "ab": 17*31+97 = 624, then 624*31+98 = 19442; unchecked lets the value wrap instead
		// of throwing on long ids.
		int hash = 17;
		foreach (char c in text) {
			hash = unchecked(hash * 31 + c);
		}
		return hash;
	}

	private Guid GenerateSeededGuid(int seed){
		// A seeded System.Random yields the same 16 bytes for the same seed, so the Guid string
		// works as a repeatable password.
		System.Random rnd = new System.Random(seed);
		Byte[] bytes = new Byte[16];
		rnd.NextBytes(bytes);
		
		return new Guid(bytes);
	}

	private void LoginAsUser(string username, string password){
		// Rejects missing stored values before any request is sent; only a message is shown and no
		// fallback registration runs.
		if (string.IsNullOrEmpty (username) || string.IsNullOrEmpty (password)) {
			GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Empty username or password");
			return;
		}
		
		Login (username, password, false);
	}

	private void LoginAsGuest(string guestHash, string password){
		if (string.IsNullOrEmpty (guestHash) || string.IsNullOrEmpty (password)) {
			GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Empty username or password");
			return;
		}
		
		Login (guestHash, password, true);
	}

	private void Login(string username, string password, bool isGuest){
		this.username = username;
		this.password = password;
		guest = isGuest;

		ExecuteLogin ();
	}

	/// <summary>
	/// Posts the credentials that Login stored in the fields; HandleLogin then receives the WWW
	/// once the call ends.
	/// </summary>
	private void ExecuteLogin(){
		WWWForm form = new WWWForm();
		form.AddField("username", username);
		form.AddField("password", password);
		string url = GameConstants.SERVER_URL + AUTH_URL_LINK;

		WWW www = new WWW (url, form);
		comm.ExecuteCall (www, HandleLogin);
	}

	private void HandleLogin(WWW www){
		if (www.error == null) {
			JSONNode jsonObj = JSON.Parse (www.text);

			// Maintenance is checked before resultCode, and it ends the flow with only a message.
			bool inMaintenance = jsonObj["inMaintenance"].AsBool;
			if(inMaintenance){
				GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Servers under maintenance, please try again later");
				return;
			}

			int resultCode = jsonObj ["resultCode"].AsInt;
			if(resultCode == ServerManager.HTTP_SUCCESS){
				// A success result without the token header still counts as a failure, because
				// later DoGet and DoPost calls need the token.
				accessToken = ExtractAccessToken (www);
				if(string.IsNullOrEmpty(accessToken)){
					Debug.LogError("Server error, invalid token");
					GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred, please try again later");
				} else {
					JSONNode jsonData = jsonObj["data"];
					Player player = PlayerManager.Instance.CreatePlayer(jsonData["player"], jsonData["settings"], jsonData["uncollectedBets"].AsArray, jsonData["favourites"].AsArray);
					MatchesManager.Instance.CreateMatches(jsonData["matches"].AsArray);

					KPIManager.OnPlayerLoggedIn();
					KPIManager.LogEvent(KPIManager.PLAYER_LOGIN);

					// A player with no favourites or no settings is sent to the settings scene;
					// otherwise the main scene loads, after registering for push notifications if
					// a push token is stored.
					if(player.Favourites.Count == 0 || !player.HasSettings()){
						LoadSettingsScene();
					} else {
						if(!string.IsNullOrEmpty(player.Settings.PushToken)){
							NotificationsManager.Instance.RegisterForPushNotifications();
						}

						LoadMainScene();
					}
				}
			} else {
				Debug.LogError("Error from server : " + jsonObj["message"]);
				GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred, please try again later");
			}
		} else {
			Debug.LogError("Error from server : " + www.error);
			GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred, please try again later");
		}
	}

	private void LoadMainScene(){
		SceneManager.LoadScene (GameConstants.MAIN_SCENE);
	}

	private void LoadSettingsScene(){
		SceneManager.LoadScene (GameConstants.SETTINGS_SCENE);
	}

	private string ExtractAccessToken(WWW www){
		// The header name must match ACCESS_TOKEN exactly, because Equals is case-sensitive.
		// Returns null when the header is absent.
		Dictionary<string, string>.Enumerator list = www.responseHeaders.GetEnumerator ();
		while(list.MoveNext()){
			if(list.Current.Key.Equals(TOKEN_PARAM_NAME)){
				return list.Current.Value;
			}
		}
		
		return null;
	}

	private void RegisterLocalUser(string username, string password){
		WWWForm form = new WWWForm();
		form.AddField("username", username);
		form.AddField("password", password);
		form.AddField("email", string.Empty);
		
		// Stored before the call because HandleUserRegisteration saves and logs in with these
		// fields.
		this.username = username;
		this.password = password;
		
		string url = GameConstants.SERVER_URL + REGISTER_URL_LINK + "/user";
		
		WWW www = new WWW (url, form);
		comm.ExecuteCall (www, HandleUserRegisteration);
	}

	private void HandleUserRegisteration(WWW www){
		if (www.error == null) {
			JSONNode jsonObj = JSON.Parse (www.text);

			bool inMaintenance = jsonObj["inMaintenance"].AsBool;
			if(inMaintenance){
				GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Servers under maintenance, please try again later");
				return;
			}

			int resultCode = jsonObj ["resultCode"].AsInt;
			if(resultCode == ServerManager.HTTP_SUCCESS){
				PlayerPrefs.SetString(PREFS_USER_NAME, username);
				PlayerPrefs.SetString(PREFS_PASSWORD, password);
				
				LoginAsUser(username, password);
			} else if(resultCode == ServerManager.HTTP_FORBIDDEN){
				PlayerPrefs.SetString(PREFS_USER_NAME, username);
				PlayerPrefs.SetString(PREFS_PASSWORD, password);
				
				LoginAsUser(username, password);
			} else {
				Debug.LogError("Error from server : " + jsonObj["message"]);
				// Any other result, and any transport error, falls back to creating a guest
				// account.
				RegisterAsGuest();
			}
		} else {
			Debug.LogError("Error from server : " + www.error);
			RegisterAsGuest();
		}
	}

	public void UpgradeGuestAccount(){
		if (GameServicesManager.Instance.User.authenticated) {
			string username = GameServicesManager.Instance.User.id.ToLower ();
			string password = GenerateSeededGuid (StableHash (GameServicesManager.Instance.User.id)).ToString ();

			// Guest keys are removed and the derived user credentials stored, so a later
			// CheckLogin takes its stored-user-name branch.
			if (PlayerPrefs.HasKey (PREFS_GUEST_HASH)) {
				PlayerPrefs.DeleteKey (PREFS_GUEST_HASH);
			}

			if (PlayerPrefs.HasKey (PREFS_DEVICE_ID)) {
				PlayerPrefs.DeleteKey (PREFS_DEVICE_ID);
			}

			PlayerPrefs.SetString (PREFS_USER_NAME, username);
			PlayerPrefs.SetString (PREFS_PASSWORD, password);

			SceneManager.LoadScene (GameConstants.LOADING_SCENE);
		} else {
			Debug.LogError("Unauthorized after account upgrade, this should not happen!");
			GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Unable to authenticate user");
		}
	}

	private void RegisterAsGuest(){
		WWWForm form = new WWWForm();
		// The new Guid becomes both the posted device id and the guest password, kept in the
		// password field until the response arrives.
		string deviceId = System.Guid.NewGuid().ToString();
		this.password = deviceId;
		form.AddField("deviceId", deviceId);
		
		string url = GameConstants.SERVER_URL + REGISTER_URL_LINK + "/guest";
		WWW www = new WWW (url, form);
		comm.ExecuteCall (www, HandleGuestRegisteration);
	}

	private void HandleGuestRegisteration(WWW www){
		if (www.error == null) {
			JSONNode jsonObj = JSON.Parse (www.text);

			bool inMaintenance = jsonObj["inMaintenance"].AsBool;
			if(inMaintenance){
				GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Servers under maintenance, please try again later");
				return;
			}

			int resultCode = jsonObj ["resultCode"].AsInt;
			if(resultCode == ServerManager.HTTP_SUCCESS){
				// The guest hash comes back in the "message" field and serves as the guest's user
				// name.
				string guestHash = jsonObj ["message"];
				this.username = guestHash;
				
				PlayerPrefs.SetString(PREFS_GUEST_HASH, username);
				PlayerPrefs.SetString(PREFS_DEVICE_ID, password);
				
				LoginAsGuest(username, password);
			} else {
				Debug.LogError("Error from server : " + jsonObj["message"]);
				GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred, please try again later");
			}
		} else {
			Debug.LogError("Error from server : " + www.error);
			GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred, please try again later");
		}
	}

	private void HandleFailedCreateSettings(string error){
		Debug.LogError ("Error creating player settings: " + error);
	}

	public bool IsGuest(){
		return guest;
	}

	public void Logout(){
		GameServicesManager.Instance.Signout ();
		// DeleteAll clears every PlayerPrefs key, not just this class's, so the next CheckLogin
		// takes its registration branch.
		PlayerPrefs.DeleteAll ();

		WWWForm form = new WWWForm ();
		form.AddField ("not-required", "dummy");

		string url = GameConstants.SERVER_URL + LOGOUT_URL_LINK;
		// Passing the form's bytes makes this a POST; the response is ignored, and the scene loads
		// without waiting for it.
		WWW www = new WWW (url, form.data);
		comm.ExecuteCall (www, null);

		SceneManager.LoadScene (GameConstants.LOADING_SCENE);
	}

	public void DoGet(string servletUrl, Dictionary<string, string> parameters, Action<JSONNode> successCallback, Action<int, string> failCallback = null){
		// Adds to the caller's dictionary: a dictionary that already holds ACCESS_TOKEN or "time"
		// makes Add throw, so a dictionary can't be reused across calls.
		parameters.Add (TOKEN_PARAM_NAME, WWW.EscapeURL (accessToken));
		// The tick count makes each request URL different.
		parameters.Add ("time", System.DateTime.Now.Ticks.ToString ());
		string paramsStr = UrlBuilder.GetBuiltUrl (parameters);

		string url = GameConstants.SERVER_URL + servletUrl + paramsStr;
		WWW www = new WWW (url);
		comm.ExecuteCall (www, delegate(WWW response) {
			if(response.error == null){
				JSONNode jsonObj = JSON.Parse(response.text);
				
				bool inMaintenance = jsonObj["inMaintenance"].AsBool;
				if(inMaintenance){
					GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Servers under maintenance, please try again later");
					// In maintenance neither callback runs, so callers get no completion signal.
					return;
				}
				
				int resultCode = jsonObj["resultCode"].AsInt;
				if(resultCode != ServerManager.HTTP_SUCCESS){
					Debug.LogError("Error from server : " + response.text);
					if(failCallback != null){
						failCallback(resultCode, jsonObj["message"]);
					}
				} else {
					// Only the "data" node is passed on; a non-success resultCode passes that code
					// and "message" to failCallback when one is given.
					successCallback(jsonObj["data"]);
				}
			} else {
				Debug.LogError("Error from server : " + response.error);
				if(failCallback != null) {
					failCallback(HTTP_SERVICE_UNAVAILABLE, response.error);
				}
			}
		});
	}

	/// <summary>
	/// Sends the URL exactly as given: no server prefix, no token and no JSON handling.
	/// </summary>
	public void DoGet(string url, Communicator.Callback callback){
		WWW www = new WWW (url);
		comm.ExecuteCall (www, callback);
	}

	public void DoPost(string servletUrl, Dictionary<string, string> parameters, Action<JSONNode> successCallback, Action<int, string> failCallback = null){
		WWWForm form = new WWWForm ();
		// The token goes in as a form field before the caller's fields; the response is then
		// handled the same way as in the parameterised DoGet.
		form.AddField (TOKEN_PARAM_NAME, accessToken);

		foreach(string key in parameters.Keys){
			form.AddField (key, parameters [key]);
		}
		
		string url = GameConstants.SERVER_URL + servletUrl;
		WWW www = new WWW (url, form);
		comm.ExecuteCall (www, delegate(WWW response) {
			if(response.error == null){
				JSONNode jsonObj = JSON.Parse(response.text);
				
				bool inMaintenance = jsonObj["inMaintenance"].AsBool;
				if(inMaintenance){
					GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Servers under maintenance, please try again later");
					return;
				}
				
				int resultCode = jsonObj["resultCode"].AsInt;
				if(resultCode != ServerManager.HTTP_SUCCESS){
					Debug.LogError("Error from server : " + response.text);
					if(failCallback != null){
						failCallback(resultCode, jsonObj["message"]);
					}
				} else {
					successCallback(jsonObj["data"]);
				}
			} else {
				Debug.LogError("Error from server : " + response.error);
				if(failCallback != null) {
					failCallback(HTTP_SERVICE_UNAVAILABLE, response.error);
				}
			}
		});
	}
}
