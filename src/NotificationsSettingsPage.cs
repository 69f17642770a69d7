/*
 * Edits two notification toggles, favourite team and favourite league. On save, their states and
 * any callback given earlier through SetCallback are passed to SettingsManager.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// Enables editing the notifications settings
/// </summary>
public class NotificationsSettingsPage : MonoBehaviour
{
    public ClickToggle FavTeamNotifications;
    public ClickToggle FavLeagueNotifications;

    /// <summary>
    /// This stays null until SetCallback is called and is forwarded as is.
    /// </summary>
    private System.Action callback;

    public void SetCallback(System.Action callback)
    {
        this.callback = callback;
    }

    public void SaveSettings()
    {
        GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
        SettingsManager.Instance.CreatePlayerSettings(FavTeamNotifications.isOn, FavLeagueNotifications.isOn, callback);
    }

    public void OnSettingChanged()
    {
        GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
