/*
 * Fakes the platform game-services login for play in the Unity editor, so the shared leaderboard
 * and authentication flow in the base class can run without a real platform. The component acts as
 * its own local user and profile. Login is a yes/no confirmation popup, and the answer is saved in
 * PlayerPrefs under "EditorAuth". That saved flag is what the authenticated check reads, and
 * Signout resets it.
 */
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine;

public class EditorGameServicesManager : GameServicesManager, ILocalUser {


	void Awake(){
	}

	/// <summary>
	/// The component implements ILocalUser itself, so the base class reads its name and login state
	/// from this object.
	/// </summary>
	public override ILocalUser User {
		get {
			return this;
		}
	}

	#region implemented abstract members of GameServicesManager

    public override void Signout()
    {
		// The flag persists in PlayerPrefs, so a login stays in effect across editor sessions
		// until this call clears it.
		PlayerPrefs.SetInt("EditorAuth", 0);
    }

	protected override string CoinsLeaderboardID {
		get {
			return "YOUR_COINS_LEADERBOARD_ID";
		}
	}

	protected override string WinsLeaderboardID {
		get {
			return "YOUR_WINS_LEADERBOARD_ID";
		}
	}

    #endregion

    #region ILocalUser

	bool ILocalUser.authenticated
	{
		get { 
			// A missing key reads as 0, so a fresh install counts as signed out.
			return PlayerPrefs.GetInt("EditorAuth", 0) == 1;
		}
	}

	IUserProfile[] ILocalUser.friends
	{
		get { return null; }
	}

	bool ILocalUser.underage
	{
		get { return false; }
	}

	public override void AuthenticateUser(Action<int> callback)
	{
		((ILocalUser)this).Authenticate((bool authSuccess) => {
			// Maps the popup answer to the base class codes; this path never yields
			// AUTH_ALREADY_REQUESTED.
			callback.Invoke(authSuccess ? AUTH_SUCCESS : AUTH_FAILED);
		});
	}

	void ILocalUser.Authenticate(Action<bool> callback)
	{
		GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
		// Confirming the popup stores 1 and reports success; declining stores 0 and reports
		// failure.
		GlobalEventManager.Broadcast(GlobalEvent.SHOW_CONFIRMATION_POPUP, "login?", (Action) delegate {
			PlayerPrefs.SetInt("EditorAuth", 1);
			callback.Invoke(true);
		}, (Action) delegate {
			PlayerPrefs.SetInt("EditorAuth", 0);
			callback.Invoke( false );
		});
	}

	void ILocalUser.Authenticate(Action<bool, string> callback)
	{
		GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
		GlobalEventManager.Broadcast(GlobalEvent.SHOW_CONFIRMATION_POPUP, "login?", (Action) delegate {
			PlayerPrefs.SetInt("EditorAuth", 1);
			// Same flow as the single-argument overload, with an empty message in both outcomes.
			callback.Invoke(true, string.Empty);
		}, (Action) delegate  {
			PlayerPrefs.SetInt("EditorAuth", 0);
			callback.Invoke(false, string.Empty);
		});
	}

	void ILocalUser.LoadFriends(Action<bool> callback)
	{
		// Reports failure at once, so no friend list is ever produced.
		callback.Invoke(false);
	}

    #endregion

    #region IUserProfile

	string IUserProfile.id
	{
		get { return "1234569879874"; }
	}

	Texture2D IUserProfile.image
	{
		get { return null; }
	}

	bool IUserProfile.isFriend
	{
		get { return false; }
	}

	UnityEngine.SocialPlatforms.UserState IUserProfile.state
	{
		get { return UnityEngine.SocialPlatforms.UserState.Online; }
	}

	string IUserProfile.userName
	{
		get { return "Editor User"; }
	}

    #endregion

}
