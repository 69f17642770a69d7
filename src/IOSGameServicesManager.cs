/*
 * Game Center version of the services manager, which uses Social.localUser and fixed leaderboard
 * IDs. Authentication is tried at most once per instance.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class IOSGameServicesManager : GameServicesManager
{
	private const string COINS_LEADERBOARD = "leaderboard_coins";
	private const string WINS_LEADERBOARD = "leaderboard_wins";

	/// <summary>
	/// Once set, this flag stays set, so later sign-in attempts get AUTH_ALREADY_REQUESTED even
	/// after a failed first attempt.
	/// </summary>
	private bool alreadyAskedForAuthentication = false;

	public override ILocalUser User{ 
		get {
			return Social.localUser;
		}
	}

	public override void AuthenticateUser(Action<int> callback)
	{
		if(alreadyAskedForAuthentication) {
			callback(AUTH_ALREADY_REQUESTED);
			return;
		}

		alreadyAskedForAuthentication = true;

		GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);
		// The loading indicator is hidden before the callback runs, whatever the result.
		Social.localUser.Authenticate((bool authSuccess) => {
			GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
			callback(authSuccess ? AUTH_SUCCESS : AUTH_FAILED);
		});
	}

    public override void Signout()
    {
        // Only logs a warning; the user stays signed in.
        Debug.LogWarning("Signout not possible on Game Center");
    }

	protected override string CoinsLeaderboardID {
		get {
			return COINS_LEADERBOARD;
		}
	}

	protected override string WinsLeaderboardID {
		get {
			return WINS_LEADERBOARD;
		}
	}
}
