/*
 * Implements GameServicesManager for Google Play Games. Awake configures and activates the Play
 * Games platform so that Social.localUser goes through it. AuthenticateUser wraps sign-in with the
 * loading overlay, and the two properties supply the coins and wins leaderboard ids.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using System;

/// <summary>
/// Handles leaderboards and achievements for Android devices via Google Play.
/// </summary>
public class AndroidGameServicesManager : GameServicesManager
{
    protected override string CoinsLeaderboardID { get { return "YOUR_COINS_LEADERBOARD_ID"; } }

    protected override string WinsLeaderboardID { get { return "YOUR_WINS_LEADERBOARD_ID"; } } 

    private void Awake()
    {
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config =
            new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.Activate();
    }

    public override void AuthenticateUser(Action<int> callback)
    {
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);

        Social.localUser.Authenticate(authSuccess =>
        {
            GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
            // The loading overlay is hidden in either case.
            callback(authSuccess ? AUTH_SUCCESS : AUTH_FAILED);
        });
    }

    public override void Signout()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
    }

    public override ILocalUser User
    {
        get { return Social.localUser; }
    }
}
