using UnityEngine.SceneManagement;

/// <summary>
/// Starts what the loading scene needs each time it opens, then checks the login.
/// </summary>
public static class StartUp
{
    private static int currentLevel = -1;

    public static void Initialize()
    {
        GlobalEventManager.Initialize();
        KPIManager.Init();
        PurchaseManager.Instance.Init();
        // Removing first keeps a single subscription however often the loading scene opens.
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;

        ServerManager.Instance.CheckLogin();
    }

    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        int previousLevel = currentLevel;
        currentLevel = scene.buildIndex;
        GlobalEventManager.Broadcast(GlobalEvent.LEVEL_CHANGED, previousLevel, currentLevel);
    }
}
