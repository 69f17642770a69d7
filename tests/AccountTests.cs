// Jobs J1-J8, J29, J30, J35: start, account, first settings, loading/messages/confirmations, analytics, game services.
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Runs the app end to end and checks what the player, the saved prefs, the active scene and the
/// server end up with. An account is written as "id:Name": J35 shows the part before the colon
/// becoming the user id and the part after becoming the display name, while the game's user name
/// takes the id.
/// </summary>
public class AccountTests : GameTest
{
    /// <summary>
    /// Prefs keys for a signed-up user (name and password) and for a guest (hash and device id);
    /// the tests read them to tell which kind of login a device keeps.
    /// </summary>
    const string UserKey = "me.quaridex.fvb.user_name", PassKey = "me.quaridex.fvb.password";
    const string GuestKey = "me.quaridex.fvb.guest_hash", DeviceKey = "me.quaridex.fvb.device_id";
    /// <summary>
    /// The generic message the tests expect when there is no server, when saved credentials are
    /// refused and when a settings change fails.
    /// </summary>
    const string Error = "An error occurred, please try again later";

    /// <summary>
    /// Null until a login succeeds, as the refused-credentials test asserts.
    /// </summary>
    static Player Me => PlayerManager.Instance.Player;
    /// <summary>
    /// Scene 0 is where a logout lands, 1 holds the first-run pages and 2 is reached once settings
    /// are saved, as J6 and J8 assert.
    /// </summary>
    static int SceneIndex => SceneManager.GetActiveScene().buildIndex;
    /// <summary>
    /// Sets the account that later sign-ins report; null means nobody is signed in. Being an
    /// environment variable, it survives Restart.
    /// </summary>
    static void Account(string account) => Environment.SetEnvironmentVariable("GAME_SERVICES_ACCOUNT", account);

    // A fresh start of the app (new singletons, events, PlayerPrefs read again) on this device or another one.
    void Restart(string data = null)
    {
        EngineHost.Reset();
        ResetStatics(typeof(GlobalEventManager).Assembly);
        EngineHost.DataPath = data ?? Data;
    }

    [Fact]
    public void J1FirstLaunchWithAccountRegistersUserAndOpensSettings()
    {
        Launch("alice:Alice", 1);
        Assert.Equal("alice", PlayerPrefs.GetString(UserKey));
        Assert.False(PlayerPrefs.HasKey(GuestKey));
        Assert.Equal("alice", Me.UserName);
        Assert.True(GameServicesManager.Instance.IsAuthenticated());
        // A brand-new account starts with 1000 coins and one bet;
        // GetRequestCarriesTokenAndParameters relies on that single bet.
        Assert.Equal(1000, Me.Coins);
        Assert.Single(Me.Bets);
        Assert.NotEmpty(MatchesManager.Instance.GetTodayMatches());
        Assert.Single(Commands.Active(typeof(SelectFavPage)));
        Assert.Equal(3, Commands.Active(typeof(SelectFavItem)).Count);
    }

    [Fact]
    public void J2FirstLaunchWithoutAccountRegistersGuest()
    {
        Launch(null, 1);
        string hash = PlayerPrefs.GetString(GuestKey);
        Assert.False(string.IsNullOrEmpty(hash));
        Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString(DeviceKey)));
        Assert.False(PlayerPrefs.HasKey(UserKey));
        Assert.Equal(hash, Me.UserName);
        Assert.True(ServerManager.Instance.IsGuest());
        Assert.Single(Commands.Active(typeof(SelectFavPage)));
    }

    [Fact]
    public void J3RelaunchLogsStraightInAndRegistersPushAgain()
    {
        LaunchToMain("alice:Alice");
        int id = Me.Id;
        // The token from the first run must be handed out again on relaunch, so it is read before
        // Restart clears the app's state.
        string token = Me.Settings.PushToken;
        Assert.False(string.IsNullOrEmpty(token));
        Restart();
        string registered = null;
        // Subscribed only after Restart, so only a registration made by the second launch sets it.
        Pushwoosh.Instance.OnRegisteredForPushNotifications += t => registered = t;
        Launch("alice:Alice", 2);
        Assert.Equal(id, Me.Id);
        Assert.Equal("alice", Me.UserName);
        Assert.Equal(token, registered);
        Assert.DoesNotContain(Output, l => l.Contains("[error]"));
    }

    [Fact]
    public void J4LoginErrorsShowMessagesAndRefusedUserFallsBackToGuest()
    {
        // Three starts, each on a fresh app: a server in maintenance, no server at all, then a
        // server that refuses a name containing a space.
        StartServer(maintenance: true);
        Launch("alice:Alice", 0);
        Assert.Equal("Servers under maintenance, please try again later", Message);
        Assert.False(PlayerPrefs.HasKey(UserKey));

        Server.StopAsync().Wait();
        Restart();
        // With the server stopped even a guest registration fails, and the generic message shows.
        Launch(null, 0);
        Assert.Equal(Error, Message);

        // The server refuses to register the user (a name with a space); the game registers a guest instead.
        Restart();
        StartServer();
        Launch("bob smith:Bob", 1);
        Assert.True(ServerManager.Instance.IsGuest());
        Assert.True(PlayerPrefs.HasKey(GuestKey));
        Assert.False(PlayerPrefs.HasKey(UserKey));
    }

    [Fact]
    public void J5GuestLoginFromSettingsUpgradesToUser()
    {
        LaunchToMain(null);
        int id = Me.Id;
        // The login button sits on the settings tab; the account is set only now, so the launch
        // itself stayed a guest.
        Tab("SETTINGS");
        Account("bob:Bob");
        Do("click SettingsPage.LoginButton");
        Settle(2);
        Assert.Equal(2, SceneIndex);
        Assert.Equal("bob", PlayerPrefs.GetString(UserKey));
        Assert.False(PlayerPrefs.HasKey(GuestKey));
        Assert.False(ServerManager.Instance.IsGuest());
        // Same id: the guest's player is upgraded in place, not replaced by a new one.
        Assert.Equal(id, Me.Id);
        Assert.Equal("bob", Me.UserName);
        // One player_login from the guest launch and one from the upgraded login.
        Assert.Equal(2, Output.Count(l => l.StartsWith("[analytics] player_login")));
        Tab("SETTINGS");
        // The screen shows the account's display name, while UserName above holds the id.
        Assert.Contains("PlayerUserName: Bob", Screen);
        Assert.False(Find<SettingsPage>().LoginButton.gameObject.activeSelf);
    }

    [Fact]
    public void J6LogoutSignsOutClearsPrefsAndReturnsToLoading()
    {
        LaunchToMain("carol:Carol");
        int id = Me.Id;
        // Cleared before logging out, so the sign-in that follows finds no account.
        Account(null);
        ServerManager.Instance.Logout();
        // Checked before Settle: logout switches to scene 0 and clears the prefs and the sign-in
        // right away.
        Assert.Equal(0, SceneIndex);
        Assert.False(PlayerPrefs.HasKey(UserKey));
        Assert.False(PlayerPrefs.HasKey(PassKey));
        Assert.False(GameServicesManager.Instance.User.authenticated);
        Settle();
        // Nobody signs in again: the device starts over as a new guest.
        Assert.Equal(1, SceneIndex);
        Assert.True(ServerManager.Instance.IsGuest());
        Assert.NotEqual(id, Me.Id);
    }

    [Fact]
    public void J7FirstFavouriteTeamPickedThroughSelectFavPage()
    {
        Launch("dave:Dave", 1);
        Do("click SelectFavItem#1.Selectable");
        Run(0.6);
        Do("tap SelectFavPage PickTeam");
        Run(0.6);
        Do("click SelectFavItem#0.Selectable");
        Run(0.6);
        Do("tap SelectFavPage AddTeamFavourite");
        Settle();
        Assert.Empty(Commands.Active(typeof(SelectFavPage)));
        Assert.Equal(1, SceneIndex);
        // Only the team picked from the second list becomes a favourite: item 0 there is team 201,
        // and the server's login data holds the same entry.
        var fav = Assert.Single(Me.Favourites.Values);
        Assert.Equal(("TEAM", "201"), (fav.ItemType, fav.ItemId));
        var held = Assert.Single(ServerLogin()["favourites"].AsArray());
        Assert.Equal("201", (string)held["itemId"]);
        Assert.Equal("TEAM", (string)held["itemType"]);
    }

    [Fact]
    public void J8NotificationSettingsSavedThenMainScene()
    {
        Launch("erin:Erin", 1);
        Do("click SelectFavItem#0.Selectable");
        Do("tap SelectFavPage AddLeagueFavourite");
        Settle();
        var page = Find<NotificationsSettingsPage>();
        // The click below flips the team toggle, so the expected team value is the opposite of its
        // start; the league toggle is left as it is.
        bool team = !page.FavTeamNotifications.isOn, league = page.FavLeagueNotifications.isOn;
        Do("click NotificationsSettingsPage.FavTeamNotifications");
        Assert.Equal(team, page.FavTeamNotifications.isOn);
        Do("tap NotificationsSettingsPage SaveSettings");
        Settle();
        Assert.Equal(2, SceneIndex);
        Assert.True(Me.HasSettings());
        Assert.Equal((team, league), (Me.Settings.TeamNotificationEnabled, Me.Settings.LeagueNotificationEnabled));
        Assert.Equal(Pushwoosh.Instance.HWID, Me.Settings.PushToken);
        var held = ServerLogin()["settings"];
        Assert.Equal(team, (bool)held["teamNotificationEnabled"]);
        Assert.Equal(league, (bool)held["leagueNotificationEnabled"]);
        Assert.Equal(Pushwoosh.Instance.HWID, (string)held["pushToken"]);
    }

    [Fact]
    public void J29LoadingMessageAndConfirmation()
    {
        Launch(null, 1);
        var loading = EngineHost.SceneRoots.First(g => g.name == "LoadingView");
        // The loading overlay is a scene root, hidden at rest and shown only while the favourite
        // request is under way.
        Assert.False(loading.activeSelf);
        Do("click SelectFavItem#0.Selectable");
        Do("tap SelectFavPage AddLeagueFavourite");
        Assert.True(loading.activeSelf);
        Settle();
        Assert.False(loading.activeSelf);

        GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Hello there");
        // The message is checked after half a second of run time; the popup text below is checked
        // with none.
        Run(0.5);
        Assert.Contains("MessagePanel/MessegeText: Hello there", Screen);

        int confirmed = 0, cancelled = 0;
        Action yes = () => confirmed++, no = () => cancelled++;
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_CONFIRMATION_POPUP, "Sure?", yes, no);
        Assert.Contains("ConfirmationPopup/Message: Sure?", Screen);
        // Confirm runs only the yes action and Close only the no action; either one closes the
        // popup.
        Do("tap ConfirmationPopup Confirm");
        Run(0.5);
        Assert.Equal((1, 0), (confirmed, cancelled));
        Assert.Empty(Commands.Active(typeof(ConfirmationPopup)));
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_CONFIRMATION_POPUP, "Really?", yes, no);
        Do("tap ConfirmationPopup Close");
        Run(0.5);
        Assert.Equal((1, 1), (confirmed, cancelled));
        Assert.Empty(Commands.Active(typeof(ConfirmationPopup)));
    }

    [Fact]
    public void J30AnalyticsGetLoginAndFirstFavourite()
    {
        LaunchToMain("fay:Fay");
        // The analytics user id is the player's server id, and the favourite picked on the way to
        // the main scene is logged with league_id 1.
        Assert.Contains("[analytics] setUserId " + Me.Id, Output);
        Assert.Contains("[analytics] player_login {}", Output);
        Assert.Contains(Output, l => l.StartsWith("[analytics] sel_fav_league ") && l.Contains("\"league_id\":\"1\""));
    }

    [Fact]
    public void J35AndroidServicesScoresAndLeaderboard()
    {
        // A manager object that is already there is the one used.
        var named = new GameObject("GameServicesManager").AddComponent<AndroidGameServicesManager>();
        GameObject.DontDestroyOnLoad(named);
        LaunchToMain(null);
        var gs = GameServicesManager.Instance;
        Assert.Same(named, gs);
        Account("gus:Gus");
        int status = -1;
        // The callback gets one of GameServicesManager's status codes; the sign-in completes
        // within the 0.1 seconds run next.
        gs.AuthenticateUser(s => status = s);
        Run(0.1);
        Assert.Equal(GameServicesManager.AUTH_SUCCESS, status);
        Assert.Equal(("gus", "Gus"), (gs.User.id, gs.User.userName));
        // Signed in, but still a guest of the game: no score is posted.
        gs.PostScoreToCoinsLeaderBoard(700);
        Run(0.1);
        // The absence of the score file under Data is how the test sees that nothing reached the
        // leaderboards.
        Assert.False(File.Exists(Path.Combine(Data, "play_games_leaderboards.json")));
        // The leaderboard button of a guest upgrades the guest.
        Do("tap MainTabPanel ShowLeaderboard");
        Settle(2);
        Assert.Equal("gus", Me.UserName);
        Assert.True(gs.IsAuthenticated());
        gs.PostScoreToCoinsLeaderBoard(700);
        Run(0.1);
        Do("tap MainTabPanel ShowLeaderboard");
        // With the user now signed up, the second tap shows the leaderboards instead of upgrading,
        // and the log lists the posted 700 as the player's own.
        Assert.Contains(Output, l => l.StartsWith("[log] Play Games leaderboards:") && l.Contains("yours: 700"));
        gs.Signout();
        Assert.False(gs.User.authenticated);
    }

    // Rules the jobs rest on.

    [Fact]
    public void LoginAnswersMaintenanceAndUnknownAccount()
    {
        Launch("hank:Hank", 1);
        Server.StopAsync().Wait();
        Restart();
        // Even with saved credentials, a server in maintenance gives the maintenance message.
        StartServer(maintenance: true);
        Launch("hank:Hank", 0);
        Assert.Equal("Servers under maintenance, please try again later", Message);
        // A server that lost the account refuses the saved credentials.
        Server.StopAsync().Wait();
        Restart();
        StartServer();
        Launch("hank:Hank", 0);
        Assert.Equal(Error, Message);
        Assert.Null(Me);
    }

    [Fact]
    public void ExistingUserOnNewDeviceLogsInWithSavedCredentials()
    {
        Launch("ivy:Ivy", 1);
        int id = Me.Id;
        // The same server but another data folder, as a second device would be.
        Restart(Path.Combine(Data, "phone2"));
        Launch("ivy:Ivy", 1);
        Assert.Equal(id, Me.Id);
        Assert.Equal("ivy", PlayerPrefs.GetString(UserKey));
        Assert.False(ServerManager.Instance.IsGuest());
    }

    [Fact]
    public void GuestUpgradeOfExistingAccountAsksAndRefusedSignInShowsMessage()
    {
        // The account is first registered from another device, so it already exists when this
        // device, restarted on the default folder, plays as a guest.
        Restart(Path.Combine(Data, "phone2"));
        Launch("bob:Bob", 1);
        int bob = Me.Id;
        Restart();
        LaunchToMain(null);
        // With nobody signed in, the leaderboard button's sign-in fails and the player stays a
        // guest.
        Account(null);
        Do("tap MainTabPanel ShowLeaderboard");
        Settle();
        Assert.Equal("Unable to authenticate user", Message);
        Assert.True(ServerManager.Instance.IsGuest());

        Tab("LEADERBOARD");
        // For a guest who is not signed in, the leaderboard tab is covered by a page whose click
        // starts a sign-in.
        Assert.True(Find<LeaderBoardPage>().notLoggedInPage.activeInHierarchy);
        Account("bob:Bob");
        Do("click LeaderBoardPage.notLoggedInPage");
        Settle();
        Assert.Contains("This user is already associated with a game account", Find<ConfirmationPopup>().Message.text);
        // Signed in but kept as a guest: the reopened leaderboard is no longer covered.
        Do("tap ConfirmationPopup Close");
        Tab("SHOP");
        Tab("LEADERBOARD");
        Assert.False(Find<LeaderBoardPage>().notLoggedInPage.activeInHierarchy);
        Do("tap LeaderBoardPage Login");
        Settle();
        Do("tap ConfirmationPopup Confirm");
        // The switch is delayed: after 2.5 seconds the guest hash is still saved, and only after
        // another second and settling is it gone, with the account's player id in place.
        Run(2.5);
        Assert.True(PlayerPrefs.HasKey(GuestKey));
        Run(1);
        Settle();
        Assert.False(PlayerPrefs.HasKey(GuestKey));
        Assert.Equal(bob, Me.Id);
        Assert.Equal(1, SceneIndex);
    }

    // A failed change puts each toggle back to the setting as it stays: on -> off shows on, off -> on shows off.
    [Fact]
    public void SettingsToggleFailureShowsTheSettingAsItIs()
    {
        LaunchToMain("judy:Judy");
        Tab("SETTINGS");
        var page = Find<SettingsPage>();
        // Stopped after the page is open, so each toggle change fails on the server.
        Server.StopAsync().Wait();
        Assert.True(page.ChallengeToggle.isOn);
        Do("click SettingsPage.ChallengeToggle");
        // The toggle flips at once and is put back only when the failure arrives during Settle.
        Assert.False(page.ChallengeToggle.isOn);
        Settle();
        Assert.Equal(Error, Message);
        Assert.True(page.ChallengeToggle.isOn);
        Assert.True(Me.Settings.ChallengeNotificationEnabled);
        Assert.False(page.FavTeamToggle.isOn);
        Do("click SettingsPage.FavTeamToggle");
        Settle();
        Assert.False(page.FavTeamToggle.isOn);
        Assert.False(Me.Settings.TeamNotificationEnabled);
    }

    [Fact]
    public void GetRequestCarriesTokenAndParameters()
    {
        LaunchToMain("kim:Kim");
        var bet = Me.Bets.Values.Single();
        SimpleJSON.JSONNode got = null;
        int failed = 0;
        // The bet's id goes as a query parameter; an answer with that same id and match shows the
        // server read it, and failed stays 0 unless the error callback ran.
        ServerManager.Instance.DoGet("/player/getBet", new Dictionary<string, string> { ["betId"] = bet.Id.ToString() }, d => got = d, (c, m) => failed = c);
        Settle();
        Assert.Equal(0, failed);
        Assert.Equal(bet.Id, got["id"].AsInt);
        Assert.Equal(bet.MatchId, (string)got["matchId"]);
    }

    [Fact]
    public void IOSManagerAsksOnceAndEditorManagerConfirms()
    {
        Launch(null, 1);
        Account("ann:Ann");
        var ios = new GameObject("ios").AddComponent<IOSGameServicesManager>();
        int first = -1, second = -1;
        ios.AuthenticateUser(s => first = s);
        Run(0.1);
        Assert.Equal(GameServicesManager.AUTH_SUCCESS, first);
        Assert.Equal("ann", ios.User.id);
        // Signing out through the platform leaves this manager with a request already made: the
        // next call answers AUTH_ALREADY_REQUESTED at once and never signs the user in again.
        PlayGamesPlatform.Instance.SignOut();
        ios.AuthenticateUser(s => second = s);
        Assert.Equal(GameServicesManager.AUTH_ALREADY_REQUESTED, second);
        Run(0.1);
        Assert.False(ios.User.authenticated);

        var editor = new GameObject("editor").AddComponent<EditorGameServicesManager>();
        int status = -1;
        // The editor manager asks through the confirmation popup and reports success as soon as
        // Confirm is tapped, with no time run.
        editor.AuthenticateUser(s => status = s);
        Assert.Contains("ConfirmationPopup/Message: login?", Screen);
        Do("tap ConfirmationPopup Confirm");
        Assert.Equal(GameServicesManager.AUTH_SUCCESS, status);
        Assert.True(editor.User.authenticated);
        editor.Signout();
        Assert.False(editor.User.authenticated);
    }
}
