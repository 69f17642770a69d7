/*
 * Drives the quiz challenge cycle. A lazily created single instance listens for level changes, and
 * on entering the main scene it fetches a challenge unless a cached one is still within its time
 * window. The whole server response is stored in PlayerPrefs under one key. That string is the
 * shared state: the pending check and the display step read it, and it is cleared before each new
 * request and after an answer. Showing parses the cache, broadcasts a type-specific popup event
 * and logs a seen event. Submitting posts the chosen option, then credits coins or shows a miss
 * message, and logs the outcome.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/**
 * Manages the challenges flow, singleton class.
 */
public class ChallengesManager
{
    private const string GET_CHALLENGE_URL_LINK = "/challenges/getChallenge";
    private const string SUBMIT_ANSWER_URL_LINK = "/challenges/submitAnswer";
    private const string CACHED_CHALLENGE_KEY = "me.quaridex.fvb.cached_challenge_json";

	private static ChallengesManager instance;
	/// <summary>
	/// Time after which a new challenge may be requested. It starts one day in the past so the
	/// first check counts as expired and a request is made.
	/// </summary>
	private DateTime nextChallengeDate;

	/// <summary>
	/// Private, so the Instance getter is the only way to create one, and the level listener is
	/// registered once, when that instance is first made.
	/// </summary>
	private ChallengesManager ()
	{
		//init values
		nextChallengeDate = DateTime.Now.AddDays (-1);
        //add listeners
        GlobalEventManager.AddListener<int, int>(GlobalEvent.LEVEL_CHANGED, OnLevelChanged);
    }

    /**
	 * Gets the singleton instance.
	 */
	public static ChallengesManager Instance {
		get {
			// Lazy creation with no locking; the first access also subscribes to level changes.
			if (instance == null) {
				instance = new ChallengesManager ();
			}
			return instance;
		}
	}

    private void OnLevelChanged(int oldLevel, int newLevel)
    {
        if (newLevel == GameConstants.MAIN_SCENE)
        {
            GetChallenge();
        }
    }

	public void SetNextChallengeDate(JSONNode data)
	{
		nextChallengeDate = DateTimeUtils.ParseJsonLegacyDateTime(data.AsDouble);
	}

    private double GetRemainingSecondsTillChallenge()
    {
        // Positive while the next challenge time lies ahead, and zero or negative once it has
        // passed, measured against local DateTime.Now.
        return (nextChallengeDate - DateTime.Now).TotalSeconds;
    }

    public bool HasPendingChallenge
    {
        get
        {
            var cachedChallenge = PlayerPrefs.GetString(CACHED_CHALLENGE_KEY, null);
            // Both conditions are needed: a cached challenge is not pending once nextChallengeDate
            // has passed, and a future date alone leaves nothing to show.
            return !string.IsNullOrEmpty(cachedChallenge) && GetRemainingSecondsTillChallenge() > 0;
        }
    }

    private void GetChallenge()
    {
        var cachedChallenge = PlayerPrefs.GetString(CACHED_CHALLENGE_KEY, null);
        // Requests only when nothing is cached or the cached challenge has expired; a cached,
        // unexpired challenge is left in place and is not shown from here.
        if(string.IsNullOrEmpty(cachedChallenge))
        {
            RequestChallengeFromServer();
        }
        else if(GetRemainingSecondsTillChallenge() <= 0)
        {
            RequestChallengeFromServer();
        }
    }

    private void ShowChallenge()
    {
        var cachedChallenge = PlayerPrefs.GetString(CACHED_CHALLENGE_KEY, null);
        if(string.IsNullOrEmpty(cachedChallenge))
        {
            Debug.LogError("No challenge found");
            return;
        }
        var cachedChallengeJson = JSONNode.Parse(cachedChallenge);
        // The type string picks which popup event and model class receive the challenge node. An
        // unknown type logs an error, and then nothing is shown or logged as seen.
        switch((string) cachedChallengeJson["challenge"]["challengeType"])
        {
            case Challenge.DAILY_TYPE:
                GlobalEventManager.Broadcast<DailyChallenge>(GlobalEvent.SHOW_DAILY_CHALLENGE_POPUP, new DailyChallenge(cachedChallengeJson["challenge"]));
                RegisterEventChallengeSeen(Challenge.DAILY_TYPE);
                break;
            case Challenge.WEEKLY_TYPE:
                GlobalEventManager.Broadcast<WeeklyChallenge>(GlobalEvent.SHOW_WEEKLY_CHALLENGE_POPUP, new WeeklyChallenge(cachedChallengeJson["challenge"]));
                RegisterEventChallengeSeen(Challenge.WEEKLY_TYPE);
                break;
            case Challenge.MONTHLY_TYPE:
                GlobalEventManager.Broadcast<MonthlyChallenge>(GlobalEvent.SHOW_MONTHLY_CHALLENGE_POPUP, new MonthlyChallenge(cachedChallengeJson["challenge"]));
                RegisterEventChallengeSeen(Challenge.MONTHLY_TYPE);
                break;
            default:
                Debug.LogError("No challenge found");
                break;
        }
    }

    public void ShowOrRequestChallenge()
    {
        if (HasPendingChallenge)
        {
            ShowChallenge();
        }
        else
        {
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);
            // Only this path passes a fail callback, so loading is hidden and a message shown on
            // failure; requests from GetChallenge pass none.
            RequestChallengeFromServer(HandleFailedChallengeRequest);
        }
    }

    /// <summary>
    /// Clears the cache before asking, so HasPendingChallenge stays false until a fresh response is
    /// stored; the GET carries no parameters.
    /// </summary>
    private void RequestChallengeFromServer(Action<int, string> failCallback = null)
    {
        //Clear cached challenge since we are going to request a new one
        PlayerPrefs.DeleteKey(CACHED_CHALLENGE_KEY);

        var getParams = new Dictionary<string, string>();
        ServerManager.Instance.DoGet(GET_CHALLENGE_URL_LINK, getParams, HandleSuccessfulChallengeRequest,
            failCallback);
    }

    private void HandleSuccessfulChallengeRequest(JSONNode data)
    {
        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
        var challenge = data["challenge"];
        // With no challenge in the response, only nextChallengeDate is updated and nothing is
        // cached or shown.
        if (challenge == null)
        {
            //No challenge available yet so we set the nextChallengeDate
            SetNextChallengeDate(data["challengeTime"]);
        }
        else
        {
            //Cache the challenge to play it at any time
            PlayerPrefs.SetString(CACHED_CHALLENGE_KEY, data.ToString());
            // The full response is cached rather than just the challenge node, which is why
            // ShowChallenge reads it back under the "challenge" key.
            ShowChallenge();
        }
    }

    private void HandleFailedChallengeRequest(int errorCode, string error)
    {
        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred, please try again later");
    }

    public void SubmitAnswer(Challenge challenge, int selectedAnswer)
    {
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);
        var postParams = new Dictionary<string, string>();
        postParams.Add("challengeId", challenge.Id.ToString());
        postParams.Add("challengeType", challenge.ChallengeType);
        // selectedAnswer indexes Options, and the option text, not the index, is sent as the
        // answer.
        postParams.Add("answer", challenge.Options[selectedAnswer]);
        // The lambda captures challenge so the success handler can log its type.
        ServerManager.Instance.DoPost(SUBMIT_ANSWER_URL_LINK, postParams, node => HandleSuccessfulSubmitAnswer(node, challenge),
            HandleFailedSubmitAnswer);
    }

    private void HandleSuccessfulSubmitAnswer(JSONNode data, Challenge challenge)
    {
        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
        var reward = data["reward"].AsDouble;
        // A reward of exactly zero counts as a wrong answer. Any other value, e.g. 50, counts as
        // correct: it sets the player's coin total from the returned player node and shows the
        // reward popup.
        if (reward == 0)
        {
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "Wrong answer... Try harder next time");
        }
        else
        {
            PlayerManager.Instance.UpdatePlayerCoins(data["player"]["pinchCoins"].AsDouble, false, false);
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_CHALLENGE_REWARD_POPUP, reward);
        }
        //We can remove the cached challenge
        PlayerPrefs.DeleteKey(CACHED_CHALLENGE_KEY);

        // The cache is already cleared at this point, so a later ShowOrRequestChallenge will
        // request a new challenge.
        RegisterEventAnsweredChallenge(challenge, reward);
    }

    private void HandleFailedSubmitAnswer(int errorCode, string error)
    {
        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred, please try again later");
    }

    private void RegisterEventAnsweredChallenge(Challenge challenge, double reward)
    {
        Dictionary<string, object> parameter = new Dictionary<string, object>();
        parameter.Add("type", challenge.ChallengeType);
        parameter.Add("correct", reward != 0);
        parameter.Add("reward", reward);
        KPIManager.LogEvent(KPIManager.ANSWERED_CHALLENGE, parameter);
    }

    private void RegisterEventChallengeSeen(string type)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("type", type);
        KPIManager.LogEvent(KPIManager.SEEN_CHALLENGE, parameters);
    }
}
