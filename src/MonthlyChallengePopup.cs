/*
 * Presents a monthly challenge question received through SHOW_MONTHLY_CHALLENGE_POPUP. It fills
 * the description, the legend's names, the country and three options, and loads the legend photo
 * by challenge id. The answer button number goes to ChallengesManager for the stored challenge,
 * then the popup closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonthlyChallengePopup : BasePopup
{
    public Text Description;
    public Text LegendNickName;
    public Text LegendFullName;
    public Text CountryName;
    public Image LegendImage;
    public Text FirstChoice;
    public Text SecondChoice;
    public Text ThirdChoice;

    private Challenge monthlyChallenge;

    private void Awake ()
    {
        GlobalEventManager.AddListener<MonthlyChallenge> (GlobalEvent.SHOW_MONTHLY_CHALLENGE_POPUP, Show);
        Hide ();
    }

    private void OnDestroy ()
    {
        GlobalEventManager.RemoveListener<MonthlyChallenge> (GlobalEvent.SHOW_MONTHLY_CHALLENGE_POPUP, Show);
    }

    public void Show (MonthlyChallenge challenge)
    {
        monthlyChallenge = challenge;
        // QuestionText needs at least three entries: description, nickname and full name. Options
        // needs at least three as well.
        string[] questionText = challenge.QuestionText;
        Description.text = questionText [0];
        LegendNickName.text = questionText [1];
        LegendFullName.text = questionText [2];
        CountryName.text = challenge.CountryName;
        FirstChoice.text = challenge.Options [0];
        SecondChoice.text = challenge.Options [1];
        ThirdChoice.text = challenge.Options [2];
        // The id is turned into a string by concatenation to key the photo lookup.
        LegendImage.overrideSprite = TeamUtils.GetLegendPhoto (challenge.Id + string.Empty);
        ShowAnimated ();
    }

    public void CheckAnswer (int buttonNumber)
    {
        ChallengesManager.Instance.SubmitAnswer (monthlyChallenge, buttonNumber);
        Close ();
    }

    public void ClosePopup ()
    {
        GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
        Close ();
    }

}
