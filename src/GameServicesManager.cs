/*
 * Lays the common leaderboard and sign-in flow over Unity's Social API, leaving the leaderboard
 * IDs, sign-in and sign-out to platform subclasses. A lazily found or created singleton GameObject
 * hosts the active subclass. Posting a score only checks the current login state. Fetching a
 * leaderboard first signs the user in if needed, then loads the scores and their player profiles.
 * The results reach the caller's callback as entries plus the local user's entry, and a loading
 * indicator is shown and hidden through global events along the way.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine;

public abstract class GameServicesManager : MonoBehaviour
{
	public const int AUTH_SUCCESS = 0;
	public const int AUTH_FAILED = 1;
	public const int AUTH_ALREADY_REQUESTED = 2; 
    private static string GAME_OBJECT_NAME = "GameServicesManager";

	private static GameObject instance;
	private static GameServicesManager instanceScript;

	/// <summary>
	/// The first access looks for an object named GameServicesManager and takes its component. If
	/// none exists, it creates one that survives scene loads and adds the Android subclass. Later
	/// calls return the cached script.
	/// </summary>
	public static GameServicesManager Instance {
		get {
			if (instance == null) {
				
				instance = GameObject.Find(GAME_OBJECT_NAME);
				
				if (instance == null) {
					instance = new GameObject (GAME_OBJECT_NAME);
					DontDestroyOnLoad(instance);
					instanceScript = instance.AddComponent<AndroidGameServicesManager>();
				} else {
					instanceScript = instance.GetComponent<GameServicesManager>();
				}
			}
			
			return instanceScript;
		}
	}

    public abstract void Signout();

	protected abstract string CoinsLeaderboardID { get; }

	protected abstract string WinsLeaderboardID { get; }

    public abstract void AuthenticateUser(Action<int> callback);

	public abstract ILocalUser User{ get; }

    public bool IsAuthenticated()
    {
        // A guest account never counts as authenticated, even if the platform user is signed in.
        return !ServerManager.Instance.IsGuest() && User.authenticated;
    }

	public void PostScoreToCoinsLeaderBoard(long score)
	{
		PostToLeaderboard(CoinsLeaderboardID, score);
	}

	public void PostScoreToWinsLeaderBoard(long score)
	{
		PostToLeaderboard(WinsLeaderboardID, score);
	}

	private void PostToLeaderboard(string lbId, long score)
	{
		// When not authenticated the score is dropped without prompting for login.
		if (IsAuthenticated())
		{
			DoPostToLeaderboard (lbId, score);   
		}
	}

	private void DoPostToLeaderboard(string lbId, long score)
	{
		// The report result is ignored.
		Social.ReportScore(score, lbId, (bool reportSuccess) => {
		});
	}

	public void GetCoinsLeaderBoard(bool friendsOnly, Action<List<LeaderBoardEntry>, LeaderBoardEntry> callback)
	{
		GetLeaderBoard(CoinsLeaderboardID, friendsOnly, callback);
	}

	public void GetWinsLeaderBoard(bool friendsOnly, Action<List<LeaderBoardEntry>, LeaderBoardEntry> callback)
	{
		GetLeaderBoard(WinsLeaderboardID, friendsOnly, callback);
	}

	public void InvokeUpgradeGuest(){
		ServerManager.Instance.UpgradeGuestAccount();
		GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
	}

	private void GetLeaderBoard(string lbId, bool friendsOnly, Action<List<LeaderBoardEntry>, LeaderBoardEntry> callback)
	{
		// The loading indicator stays up until the fetch finishes or authentication returns.
		GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);
		if (IsAuthenticated())
		{
			DoGetLeaderBoard(lbId, friendsOnly, callback);   
		}
		else
		{
			AuthenticateUser((authStatus) => {
				GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
				// On any status other than AUTH_SUCCESS the loading indicator is hidden but the
				// callback is never invoked.
				if (authStatus == AUTH_SUCCESS)
				{
					DoGetLeaderBoard(lbId, friendsOnly, callback);
				}
			});
		}
	}

	private void DoGetLeaderBoard(string lbId, bool friendsOnly, Action<List<LeaderBoardEntry>, LeaderBoardEntry> callback) {
		ILeaderboard lb = Social.Active.CreateLeaderboard();
		lb.id = lbId;
		// All-time scores, either global or limited to friends.
		lb.userScope = friendsOnly ? UserScope.FriendsOnly : UserScope.Global;
		lb.timeScope = TimeScope.AllTime;

		lb.LoadScores((bool success) => {
			if (success)
			{
				// we got scores but got to fetch player names and see if we are in them
				if (lb.scores.Length > 0)
				{
					List<string> userIDsList = new List<string>();
					
					foreach (IScore scoreData in lb.scores) {
						userIDsList.Add(scoreData.userID);
					}

					// The scores carry only user IDs, so a second request resolves the display
					// names.
					Social.LoadUsers(userIDsList.ToArray(), (IUserProfile[] players) => {
                        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
                        // grab all the entries and stick them in a list of LeaderBoardEntries
                        var entries = new List<LeaderBoardEntry>();
                        var guestsCounter = 1;
                        foreach (IScore score in lb.scores)
                        {
                            // lookup the right player in the user array
                            string playerName = "Player " + (guestsCounter++);
                            foreach (IUserProfile player in players)
                            {
                                if (player != null && player.id.Equals(score.userID))
                                {
                                    playerName = player.userName;
                                    break;
                                }
                            }

                            var entry = new LeaderBoardEntry(playerName, score.value);
                            entry.Rank = score.rank;
                            entries.Add(entry);
                        }

                        // The order comes from LeaderBoardEntry's own comparison, not from the
                        // platform's order.
                        entries.Sort();

                        LeaderBoardEntry localUserEntry;
                        if (lb.localUserScore != null)
                        {
                            localUserEntry = new LeaderBoardEntry(User.userName, lb.localUserScore.value);
                            localUserEntry.Rank = lb.localUserScore.rank;
                        }
                        else
                        {
                            // With no local score, the local entry gets score 0 and rank 0.
                            localUserEntry = new LeaderBoardEntry(User.userName, 0);
                            localUserEntry.Rank = 0;
                        }

                        callback(entries, localUserEntry);
                    });
				}
				// that means the leaderboard is empty
				else
				{
					GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
					// An empty board gives the same (null, null) as a failed load, so callers
					// cannot tell them apart.
					callback(null, null);
				}
				
			}
			// something went wrong during leaderboard fetching, this just means only score fetching has failed
			// so we return a null as leaderboard
			else
			{
				GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
				callback(null, null);
			}		
		});
	}
}
