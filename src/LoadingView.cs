using UnityEngine;

/// <summary>
/// Shown on SHOW_LOADING while a call runs, hidden on HIDE_LOADING.
/// </summary>
public class LoadingView : MonoBehaviour
{
	void Awake()
	{
		GlobalEventManager.AddListener(GlobalEvent.SHOW_LOADING, Show);
		GlobalEventManager.AddListener(GlobalEvent.HIDE_LOADING, Hide);
		Hide();
	}

	void OnDestroy()
	{
		GlobalEventManager.RemoveListener(GlobalEvent.SHOW_LOADING, Show);
		GlobalEventManager.RemoveListener(GlobalEvent.HIDE_LOADING, Hide);
	}

	void Show()
	{
		gameObject.SetActive(true);
	}

	void Hide()
	{
		gameObject.SetActive(false);
	}
}
