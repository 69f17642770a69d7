// Stand-in for the Google Play Games plugin's client side: the configuration, the client interface, the editor's
// DummyClient (never signs in), the NativeClient that signs in with the device's account, the AndroidClient (the
// device: its account is named by the environment variable GAME_SERVICES_ACCOUNT, "id" or "id:Display Name"),
// and the plugin's debug logger.
using System;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }

    public interface IPlayGamesClient
    {
        void Authenticate(Action<bool> callback);
        bool IsAuthenticated();
        void SignOut();
        string GetUserId();
        string GetUserDisplayName();
    }

    public class DummyClient : IPlayGamesClient
    {
        public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
        public bool IsAuthenticated() => false;
        public void SignOut() { }
        public string GetUserId() => "";
        public string GetUserDisplayName() => "";
    }
}

namespace GooglePlayGames.Android
{
    public class AndroidClient
    {
        // The signed-in account of the device, read at each call: { id, name } or null.
        internal string[] Account()
        {
            string[] p = (Environment.GetEnvironmentVariable("GAME_SERVICES_ACCOUNT") ?? "").Split(':', 2);
            if (p[0].Trim() == "") return null;
            string id = p[0].Trim(), name = p.Length > 1 ? p[1].Trim() : "";
            return new[] { id, name == "" ? id : name };
        }
    }
}

namespace GooglePlayGames.Native
{
    using GooglePlayGames.Android;
    using GooglePlayGames.BasicApi;

    public class NativeClient : IPlayGamesClient
    {
        readonly AndroidClient device;
        string[] account;

        public NativeClient(PlayGamesClientConfiguration config, AndroidClient device) { this.device = device; }

        public void Authenticate(Action<bool> callback)
        {
            string[] found = device.Account();
            EngineHost.Post(() =>
            {
                account = found;
                OurUtils.Logger.d(found == null ? "Sign-in failed: no account on the device" : "Signed in as " + found[0]);
                callback?.Invoke(found != null);
            });
        }

        public bool IsAuthenticated() => account != null;
        public void SignOut() => account = null;
        public string GetUserId() => account?[0] ?? "";
        public string GetUserDisplayName() => account?[1] ?? "";
    }
}

namespace GooglePlayGames.OurUtils
{
    public static class Logger
    {
        public static void d(string msg)
        {
            if (PlayGamesPlatform.DebugLogEnabled) Debug.Log("[Play Games Plugin] " + msg);
        }
    }
}
