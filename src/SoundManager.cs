/*
 * Plays short interface clips in answer to global sound events, through one lazily created
 * non-positional AudioSource on the same object. Whether sound is on is kept in a static flag,
 * which Awake loads from PlayerPrefs and ToggleSoundState flips and saves. The setting therefore
 * survives restarts and applies to every instance. Each new clip replaces the one playing, so only
 * one interface sound is heard at a time.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private const string SOUND_STATUS = "me.quaridex.fvb.sound_status";

    public AudioClip Click;
    public AudioClip TogglePopupFade;
    public AudioClip TogglePopupSlide;
    public AudioClip CollectCoins;
    public AudioClip TimelineTick;

    private AudioSource singleSoundAudioSource;

    /// <summary>
    /// 1 means on and any other value off. Until Awake runs it holds the default 0, so
    /// GetSoundState reports off.
    /// </summary>
    private static int soundOnOff;

    public SoundManager() { }

    void Awake()
    {
        // Defaults to 1, so a fresh install starts with sound on.
        soundOnOff = PlayerPrefs.GetInt(SOUND_STATUS, 1);
        GlobalEventManager.AddListener(GlobalEvent.PLAY_CLICK_SOUND, PlayClickSound);
        GlobalEventManager.AddListener(GlobalEvent.PLAY_TOGGLE_POPUP_FADE_SOUND, PlayTogglePopupFadeSound);
        GlobalEventManager.AddListener(GlobalEvent.PLAY_TOGGLE_POPUP_SLIDE_SOUND, PlayTogglePopupSlideSound);
        GlobalEventManager.AddListener(GlobalEvent.PLAY_COLLECT_COINS_SOUND, PlayCollectCoinsSound);
        GlobalEventManager.AddListener(GlobalEvent.PLAY_TIMELINE_TICK_SOUND, PlayTimelineTickSound);
    }

    void OnDestroy()
    {
        // Listeners are removed so the event manager stops calling methods on a destroyed
        // component.
        GlobalEventManager.RemoveListener(GlobalEvent.PLAY_CLICK_SOUND, PlayClickSound);
        GlobalEventManager.RemoveListener(GlobalEvent.PLAY_TOGGLE_POPUP_FADE_SOUND, PlayTogglePopupFadeSound);
        GlobalEventManager.RemoveListener(GlobalEvent.PLAY_TOGGLE_POPUP_SLIDE_SOUND, PlayTogglePopupSlideSound);
        GlobalEventManager.RemoveListener(GlobalEvent.PLAY_COLLECT_COINS_SOUND, PlayCollectCoinsSound);
        GlobalEventManager.RemoveListener(GlobalEvent.PLAY_TIMELINE_TICK_SOUND, PlayTimelineTickSound);
    }

    public static void ToggleSoundState()
    {
        if (soundOnOff == 1)
        {
            soundOnOff = 0;
        }
        else
        {
            soundOnOff = 1;
        }

        // Saved at once, so the choice persists even if the game closes right after.
        PlayerPrefs.SetInt(SOUND_STATUS, soundOnOff);
    }

    public static bool GetSoundState()
    {
        return soundOnOff == 1;
    }

    private bool CanPlaySound()
    {
        return soundOnOff == 1;
    }

    /// <summary>
    /// The source is added once and reused. spatialBlend 0 makes it play in 2D, so its volume does
    /// not depend on where the listener is.
    /// </summary>
    private AudioSource GetSingleSoundAudioSource()
    {
        if (this.singleSoundAudioSource == null)
        {
            this.singleSoundAudioSource = this.gameObject.AddComponent<AudioSource>();
            this.singleSoundAudioSource.spatialBlend = 0;
            this.singleSoundAudioSource.volume = 1;
            this.singleSoundAudioSource.minDistance = 20000;
            this.singleSoundAudioSource.maxDistance = 20001;
        }

        return this.singleSoundAudioSource;
    }

    private void PlaySingleSound(AudioClip clip)
    {
        if (!CanPlaySound())
        {
            return;
        }

        // Setting the clip and calling Play on the same source cuts off any sound still playing
        // from it.
        this.GetSingleSoundAudioSource().clip = clip;
        this.GetSingleSoundAudioSource().Play();
    }

    private void PlayClickSound()
    {
        this.PlaySingleSound(this.Click);
    }

    private void PlayTogglePopupSlideSound()
    {
        this.PlaySingleSound(this.TogglePopupSlide);
    }

    private void PlayTogglePopupFadeSound()
    {
        this.PlaySingleSound(this.TogglePopupFade);
    }

    private void PlayCollectCoinsSound()
    {
        this.PlaySingleSound(this.CollectCoins);
    }

    private void PlayTimelineTickSound()
    {
        this.PlaySingleSound(this.TimelineTick);
    }
}
