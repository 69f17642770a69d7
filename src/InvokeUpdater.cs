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
        Invoke("UpdateMatches", 15);
    }

    private void OnLevelChanged(int oldLevel, int newLevel)
    {
        if (newLevel == GameConstants.MAIN_SCENE)
        {
            Invoke("UpdateMatches", 15);
        }
        else
        {
            CancelInvoke();
        }
    }
}
