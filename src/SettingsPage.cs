/*
 * Shows the player's name and current settings on the settings tab and passes each toggle tap to
 * the object that owns that setting. OnShow reads every toggle's state fresh. The three
 * notification toggles are updated only in the callback given to SettingsManager, so they show the
 * player's stored value after the change rather than the tap itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class SettingsPage : BaseMainTabPage {

	public Text PlayerUserName;
	public DualTransitionButton LoginButton;
	public ClickToggle FavTeamToggle;
	public ClickToggle FavLeagueToggle;
	public ClickToggle ChallengeToggle;
	public ClickToggle CollectPopupToggle;
	public ClickToggle SoundToggle;

	public override void OnShow () {
		base.OnShow ();
		bool logged = GameServicesManager.Instance.IsAuthenticated ();
		LoginButton.gameObject.SetActive (!logged);
		Player player = PlayerManager.Instance.Player;
		// A signed-in game services user's name is shown instead of the stored player name, and
		// the login button is hidden once signed in.
		PlayerUserName.text = logged ? GameServicesManager.Instance.User.userName : player.UserName;
		FavTeamToggle.isOn = player.IsFavTeamNotificationEnabled ();
		FavLeagueToggle.isOn = player.IsFavLeagueNotificationEnabled ();
		ChallengeToggle.isOn = player.IsChallengeNotificationEnabled ();
		// This toggle is inverted: it is on when the collect popup is not being shown.
		CollectPopupToggle.isOn = !CollectPopup.IsShowPopup ();
		SoundToggle.isOn = SoundManager.GetSoundState ();
	}

	public void ToggleFavTeamNotifications () {
		GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
		SettingsManager.Instance.ToggleFavTeamNotification (delegate() {
			FavTeamToggle.isOn = PlayerManager.Instance.Player.IsFavTeamNotificationEnabled ();
		});
	}

	public void ToggleFavLeagueNotifications () {
		GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
		SettingsManager.Instance.ToggleFavLeagueNotification (delegate() {
			FavLeagueToggle.isOn = PlayerManager.Instance.Player.IsFavLeagueNotificationEnabled ();
		});
	}

	public void ToggleChallegesNotifications () {
		GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
		SettingsManager.Instance.ToggleChallengeNotification (delegate() {
			ChallengeToggle.isOn = PlayerManager.Instance.Player.IsChallengeNotificationEnabled ();
		});
	}

	public void ToggleCollectPopupState () {
		GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
		CollectPopup.ToggleShowPopup ();
	}

	public void ToggleSoundState () {
		SoundManager.ToggleSoundState ();
		GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
	}

	/// <summary>
	/// Acts only when the player is not signed in; this page offers no sign-out.
	/// </summary>
	public void SwitchLoggedInState () {
		GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
		if (!GameServicesManager.Instance.IsAuthenticated ()) {
			ServerManager.Instance.AuthenticateGuestPlayer ();
		}
	}

}
