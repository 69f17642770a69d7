/*
 * Presents a weekly challenge question received through SHOW_WEEKLY_CHALLENGE_POPUP. It fills the
 * question texts, the scorer and other team names, their flags and three options. The stored
 * challenge is passed with the chosen button number to ChallengesManager, then the popup closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeeklyChallengePopup : BasePopup
{
    public Text QuestionContent;
    public Text Question;
    public Text MatchDate;
    public Text ScorerTeam;
    public Text OtherTeam;
    public Image FirstFlag;
    public Image SecondFlag;
    public Text FirstChoice;
    public Text SecondChoice;
    public Text ThirdChoice;

    private Challenge weeklyChallenge;

    private void Awake ()
    {
        GlobalEventManager.AddListener<WeeklyChallenge> (GlobalEvent.SHOW_WEEKLY_CHALLENGE_POPUP, Show);
        Hide ();
    }

    private void OnDestroy ()
    {
        GlobalEventManager.RemoveListener<WeeklyChallenge> (GlobalEvent.SHOW_WEEKLY_CHALLENGE_POPUP, Show);
    }

    public void Show (WeeklyChallenge challenge)
    {
        weeklyChallenge = challenge;
        // QuestionText needs at least three entries: content, question and match date. Options
        // needs at least three as well.
        string[] questionText = challenge.QuestionText;
        QuestionContent.text = questionText [0];
        Question.text = questionText [1];
        MatchDate.text = questionText [2];
        ScorerTeam.text = challenge.ScorerTeam;
        OtherTeam.text = challenge.OtherTeam;
        FirstChoice.text = challenge.Options [0];
        SecondChoice.text = challenge.Options [1];
        ThirdChoice.text = challenge.Options [2];
        // The first flag belongs to the scorer team and the second to the other team, matching the
        // name fields above.
        FirstFlag.overrideSprite = TeamUtils.GetCountryFlag (challenge.ScorerTeamId);
        SecondFlag.overrideSprite = TeamUtils.GetCountryFlag (challenge.OtherTeamId);
        ShowAnimated ();
    }

    public void CheckAnswer (int buttonNumber)
    {
        ChallengesManager.Instance.SubmitAnswer (weeklyChallenge, buttonNumber);
        Close ();
    }

    /// <summary>
    /// Close button handler that plays the click sound, which CheckAnswer does not.
    /// </summary>
    public void ClosePopup ()
    {
        GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
        Close ();
    }




}
