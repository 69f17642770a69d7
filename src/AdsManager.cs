/*
 * Connects the event bus to Unity Ads. It answers WATCH_VIDEO by showing the rewarded video
 * placement, polls placement readiness every 31 frames and broadcasts AD_AVAILABLE. After a
 * finished view it asks the game server for the player's coin total, replaces the local total and
 * shows the gain in a popup. Failed requests are retried, each after a five-second wait, up to
 * three attempts in all. The frame-rate cap is lifted while an ad plays and set back to 30
 * afterwards.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Handles server communication and advertising
/// </summary>
public class AdsManager : MonoBehaviour 
{
	private const int RETRIES = 3;
	private const int PLATFORM_ID = 0; // 0 - Android, 1 - iOS


	//API Constant URL
	private const string PULL_REWARD_URL_LINK = "/ads/player/reward";
	
	private ShowOptions options;
    /// <summary>
    /// Starting at 30 lets the first Update pass the check, so availability is broadcast on the
    /// very first frame.
    /// </summary>
    private int frames = 30;

	void Awake()
	{
		GlobalEventManager.AddListener(GlobalEvent.WATCH_VIDEO, ShowAd);
	}

	// Use this for initialization
	void Start()
	{
		GlobalEventManager.Broadcast(GlobalEvent.AD_AVAILABLE, false);
		options = new ShowOptions();
		options.resultCallback =(ShowResult result) => unityAdCallbackhandler(result);
	    
	}

	// Update is called once per frame
	void Update()
	{
	    frames++;
	    // The counter climbs from 0 to 31, so the readiness check runs once every 31 frames.
	    if (frames > 30)
	    {
	        frames = 0;
	        bool isVideoAvailable = false;
	        if (Advertisement.IsReady("rewardedVideo"))
	        {
	            isVideoAvailable = true;
	        }

	        GlobalEventManager.Broadcast(GlobalEvent.AD_AVAILABLE, isVideoAvailable); 
	    }
	}

	private void ShowAd()
	{
		if(Advertisement.IsReady("rewardedVideo"))
		{
			Application.targetFrameRate = -1;
			Debug.Log("Showing UnityAds Video");
			// For example, player id 42 gives the sid "0_42".
			options.gamerSid = PLATFORM_ID + "_" + PlayerManager.Instance.Player.Id;
			Advertisement.Show("rewardedVideo", options);
			GlobalEventManager.Broadcast(GlobalEvent.AD_AVAILABLE, false);
		    // Resetting the counter keeps the false availability broadcast in force for 31 frames
		    // before polling resumes.
		    frames = 0;
		}
	}

	private void RewardPlayer()
	{
		Debug.Log("Reward Video Finished. Rewarding player...");
		ResetFrameRate();
		GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);
		StartCoroutine(PullVideoReward(1));
	}

	private IEnumerator PullVideoReward(int tryCount)
	{
		yield return new WaitForSeconds(5f);
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		ServerManager.Instance.DoGet(PULL_REWARD_URL_LINK, parameters, 
		
			delegate (JSONNode node) 
			{
				GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
				double pinches = node["pinchCoins"].AsDouble;
				// The server returns the new total, not the reward: a local total of 100 and a
				// server total of 150 give a popup of 50.
				double difference = pinches - PlayerManager.Instance.Player.Coins;
				PlayerManager.Instance.UpdatePlayerCoins(pinches, false, false);
				GlobalEventManager.Broadcast(GlobalEvent.SHOW_REWARD_COLLECT_POPUP, difference);
			},

			delegate(int errorCode, string error) 
			{
				// With tryCount 1, 2 and 3, the third failure shows the message, so there are at
				// most three requests and about 15 seconds of waiting.
				if (tryCount == RETRIES)
				{
					GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
					GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred, please try again later");
				}
				else
				{
					StartCoroutine(PullVideoReward(tryCount + 1));
				}
			});
	}

    private void ResetFrameRate()
    {
        Application.targetFrameRate = 30;
    }

	private void unityAdCallbackhandler(ShowResult result)
	{
		switch (result)
		{
		    case ShowResult.Finished:
		        Debug.Log("UnityAd Finished. Rewarding player...");
		        RewardPlayer();
		        break;
		    case ShowResult.Skipped:
		        Debug.Log("Ad skipped. Son, I am dissapointed in you");
		        ResetFrameRate();
		        break;
		    case ShowResult.Failed:
		        Debug.Log("I swear this has never happened to me before");
		        ResetFrameRate();
		        break;
		}
	}

	void OnDestroy()
	{
		GlobalEventManager.RemoveListener(GlobalEvent.WATCH_VIDEO, ShowAd);
	}

}
