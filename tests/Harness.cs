// Test harness: the game server stand-in in-process on a free loopback port, the Player's scenes and
// commands, and the engine's frames; each test starts from fresh singletons, events and PlayerPrefs.
using System.Reflection;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected WebApplication Server;
    protected readonly string Data = Directory.CreateTempSubdirectory("fvb").FullName;
    protected readonly List<string> Output = new List<string>();
    protected string Log => string.Join("\n", Output);

    protected GameTest()
    {
        EngineHost.Reset();
        ResetStatics(typeof(GlobalEventManager).Assembly);
        EngineHost.DataPath = Data;
        EngineHost.Printed += Capture;
        Commands.RealTime = false;
        Environment.SetEnvironmentVariable("GAME_SERVICES_ACCOUNT", null);
        GameConstants.SERVER_URL = "http://127.0.0.1:9/FVB";
    }

    void Capture(string kind, string message) => Output.Add("[" + kind + "] " + message);

    // Forgets the game's singletons, listeners and open pages, as a fresh start of the app would.
    protected static void ResetStatics(Assembly assembly)
    {
        foreach (Type type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters && !t.Name.StartsWith("<")))
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsLiteral && !field.IsInitOnly && (field.FieldType.Assembly == assembly || typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)))
                    field.SetValue(null, null);
        typeof(GlobalEventManager).GetField("globalEvents", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new Delegate[GlobalEventManager.NumberOfGlobalEvents]);
        ((System.Collections.IList)typeof(Closeable).GetField("opened", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        typeof(StartUp).GetField("currentLevel", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -1);
        MatchesPage.Date = null;
    }

    protected void StartServer(bool maintenance = false)
    {
        Server = GameServer.Server.Start("http://127.0.0.1:0", maintenance);
        GameConstants.SERVER_URL = Server.Urls.First() + "/FVB";
    }

    // Starts the game as the Player does, with or without a signed-in game-services account, and runs
    // it until the given scene is open and no request is in flight.
    protected void Launch(string account = null, int scene = -1)
    {
        if (Server == null) StartServer();
        Environment.SetEnvironmentVariable("GAME_SERVICES_ACCOUNT", account);
        Scenes.Register();
        SceneManager.LoadScene(0);
        Settle();
        if (scene >= 0) Assert.True(scene == SceneManager.GetActiveScene().buildIndex, string.Join("\n", Output));
    }

    // A new player up to the main scene: a first favourite league, then the notification settings.
    protected void LaunchToMain(string account = "tester:Tester")
    {
        Launch(account, 1);
        Do("click SelectFavItem#0.Selectable");
        Do("tap SelectFavPage AddLeagueFavourite");
        Settle();
        Do("tap NotificationsSettingsPage SaveSettings");
        Settle();
        Assert.True(2 == SceneManager.GetActiveScene().buildIndex, string.Join("\n", Output));
    }

    // A new player in the main scene with the tutorial skipped and the first challenge closed.
    protected void Main(string account = "tester:Tester")
    {
        LaunchToMain(account);
        Do("tap TutorialManager SkipTutorial");
        Do("tap DailyChallengePopup ClosePopup");
        Settle();
    }

    // A main tab's button clicked (the more panel opened first for SETTINGS and LEADERBOARD).
    protected void Tab(string id)
    {
        if (id == "SETTINGS" || id == "LEADERBOARD") Do("click MoreTabsButton");
        Do("click TabButton#" + Commands.Active(typeof(UnityEngine.UI.Extensions.TabButton)).FindIndex(c => ((UnityEngine.UI.Extensions.TabButton)c).Id == id));
        Settle();
    }

    // What the server holds for this device's saved user or guest: a fresh /login's data.
    protected JsonNode ServerLogin()
    {
        var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["username"] = PlayerPrefs.GetString("me.quaridex.fvb.user_name", PlayerPrefs.GetString("me.quaridex.fvb.guest_hash", "")),
            ["password"] = PlayerPrefs.GetString("me.quaridex.fvb.password", PlayerPrefs.GetString("me.quaridex.fvb.device_id", "")),
        });
        using var http = new HttpClient();
        return JsonNode.Parse(http.PostAsync(GameConstants.SERVER_URL + "/login", form).Result.Content.ReadAsStringAsync().Result)["data"];
    }

    protected double ServerCoins => (double)ServerLogin()["player"]["pinchCoins"];
    protected string Message => Find<MessagePanel>().MessegeText.text;
    protected bool On<T>() where T : Component => Commands.Active(typeof(T)).Count > 0;

    protected string Do(string command)
    {
        string result = Commands.Execute(command);
        Assert.DoesNotContain("error:", result);
        return result;
    }

    protected string Screen => Commands.Execute("screen");

    // Runs frames of game time; requests in flight are waited for in real time.
    protected void Run(double seconds)
    {
        for (int n = (int)Math.Round(seconds * 30); n > 0; n--) Commands.Frame();
    }

    protected void Settle(double atLeast = 1)
    {
        Run(atLeast);
        var deadline = DateTime.Now.AddSeconds(20);
        int quiet = 0;
        while (quiet < 10 && DateTime.Now < deadline)
        {
            Commands.Frame();
            if (EngineHost.PendingRequests == 0) quiet++;
            else { quiet = 0; Thread.Sleep(2); }
        }
    }

    protected T Find<T>(int index = 0) where T : Component => (T)Commands.Active(typeof(T))[index];

    public void Dispose()
    {
        EngineHost.Printed -= Capture;
        EngineHost.Reset();
        Server?.StopAsync().Wait();
        Environment.SetEnvironmentVariable("GAME_SERVICES_ACCOUNT", null);
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }
}
