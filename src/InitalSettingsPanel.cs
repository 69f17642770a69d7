/*
 * Chooses what the first-run settings panel shows at start-up. With no favourites, the favourite
 * picker opens. With favourites and saved settings, the main scene loads at once. Otherwise the
 * panel stays up, and the settings page's callback loads the main scene when it is invoked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InitalSettingsPanel : MonoBehaviour
{
    public NotificationsSettingsPage SettingsPage;
    public SelectFavPage SelectFirstFavourite;

    // Use this for initialization
    void Start()
    {
        SettingsPage.SetCallback(LoadMainScene);


        SelectFirstFavourite.Hide();

        Player player = PlayerManager.Instance.Player;

        if (player.Favourites.Count == 0)
        {
            SelectFirstFavourite.Show(true, false, null);
        }
        else if (player.HasSettings())
        {
            LoadMainScene();
        }
    }

    void LoadMainScene()
    {
        SceneManager.LoadScene(GameConstants.MAIN_SCENE);
    }
}
