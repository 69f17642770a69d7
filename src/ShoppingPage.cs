/*
 * A shop tab that scrolls back to the top each time it opens. The video button is enabled only
 * while the latest AD_AVAILABLE event reported true, and a video is requested by broadcasting
 * WATCH_VIDEO.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShoppingPage : BaseMainTabPage {

	public ScrollRect ScrollView;
	public Button VideoButton;

	protected override void ExtraAwake() {
		GlobalEventManager.AddListener<bool>(GlobalEvent.AD_AVAILABLE, OnAdAvailable);
	}

	protected override void ExtraDestroy() {
		GlobalEventManager.RemoveListener<bool>(GlobalEvent.AD_AVAILABLE, OnAdAvailable);
	}

	public override void OnShow() {
		ScrollView.verticalNormalizedPosition = 1; 
		base.OnShow ();
	}

	void OnAdAvailable(bool available) {
		VideoButton.interactable = available;
	}

	public void WatchVideo() {
		GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
		GlobalEventManager.Broadcast(GlobalEvent.WATCH_VIDEO);
	}

}
