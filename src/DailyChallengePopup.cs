/*
 * Presents a daily challenge question received through SHOW_DAILY_CHALLENGE_POPUP. It fills the
 * text fields from the challenge and shows both teams' flags. The chosen answer button number is
 * passed to ChallengesManager before the popup closes. The challenge is kept between Show and
 * CheckAnswer, so an answer always refers to the last challenge shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengePopup : BasePopup
{
    public Text HostCountry;
    public Text MatchDate;
    public Text GroupName;
    public Image FirstFlag;
    public Image SecondFlag;
    public Image MixFirstFlag;
    public Image MixSecondFlag;
    public Text FirstChoice;
    public Text SecondChoice;
    public Text ThirdChoice;

    private Challenge dailyChallenge;

    private void Awake ()
    {
        GlobalEventManager.AddListener<DailyChallenge> (GlobalEvent.SHOW_DAILY_CHALLENGE_POPUP, Show);
        Hide ();
    }

    private void OnDestroy ()
    {
        GlobalEventManager.RemoveListener<DailyChallenge> (GlobalEvent.SHOW_DAILY_CHALLENGE_POPUP, Show);
    }

    public void Show (DailyChallenge challenge)
    {
        dailyChallenge = challenge;
        // QuestionText must hold at least three entries: host country, match date and group name.
        // Options must also hold at least three entries.
        string[] questionText = challenge.QuestionText;
        HostCountry.text = questionText [0];
        MatchDate.text = questionText [1];
        GroupName.text = questionText [2];
        FirstChoice.text = challenge.Options [0];
        SecondChoice.text = challenge.Options [1];
        ThirdChoice.text = challenge.Options [2];
        // Each team's flag is set on two images, the separate flag and the mixed one.
        FirstFlag.overrideSprite = TeamUtils.GetCountryFlag (challenge.FirstTeamId);
        MixFirstFlag.overrideSprite = TeamUtils.GetCountryFlag (challenge.FirstTeamId);
        MixSecondFlag.overrideSprite = TeamUtils.GetCountryFlag (challenge.SecondTeamId);
        SecondFlag.overrideSprite = TeamUtils.GetCountryFlag (challenge.SecondTeamId);
        ShowAnimated ();
    }

    public void CheckAnswer (int buttonNumber)
    {
        // buttonNumber is passed through unchanged; any mapping to an option happens in
        // SubmitAnswer.
        ChallengesManager.Instance.SubmitAnswer (dailyChallenge, buttonNumber);
        Close ();
    }

    /// <summary>
    /// Close button handler. Unlike CheckAnswer, it plays the click sound.
    /// </summary>
    public void ClosePopup ()
    {
        GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
        Close ();
    }



}
