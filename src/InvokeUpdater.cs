/*
 * Runs the match update loop on a timer only while the main scene is active. It starts and stops
 * the timer in response to level-change events, and it persists across scene loads.
 */
using UnityEngine;

public class InvokeUpdater : MonoBehaviour
{
    void Start()
    {
        GlobalEventManager.AddListener<int, int>(GlobalEvent.LEVEL_CHANGED, OnLevelChanged);
        DontDestroyOnLoad(this);
    }

    void OnDestroy()
    {
        GlobalEventManager.RemoveListener<int, int>(GlobalEvent.LEVEL_CHANGED, OnLevelChanged);
    }

    private void UpdateMatches()
    {
        MatchesManager.Instance.UpdateLoop();
        // Each run schedules the next, giving a repeating timer.
        Invoke("UpdateMatches", GameConstants.MATCHES_UPDATE_TIMEOUT);
    }

    private void OnLevelChanged(int oldLevel, int newLevel)
    {
        if (newLevel == GameConstants.MAIN_SCENE)
        {
            Invoke("UpdateMatches", GameConstants.MATCHES_UPDATE_TIMEOUT);
        }
        else
        {
            // Cancels every pending Invoke on this component, which stops the loop.
            CancelInvoke();
        }
    }
}
