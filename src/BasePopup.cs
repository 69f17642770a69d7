/*
 * Fades a popup's CanvasGroup in when shown and out when closed, broadcasting a toggle sound each
 * way; subclasses can override the sound and OnShow, which runs after the fade-in ends.
 */
using UnityEngine;

public class BasePopup : Closeable {
	
	protected const float POPUP_ANIMATION_TIME = 0.25f;

	public CanvasGroup Group;

	protected virtual void ShowAnimated() {
		Show();
	}
    
	public virtual void HideAnimated() {
		GlobalEventManager.Broadcast (GetToggleSound());
		// Hide runs as the tween's completion callback, so the object stays active until alpha
		// reaches 0.
		TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(Group, 0, POPUP_ANIMATION_TIME, 0, delegate {
			Hide();
		}));
	}

	protected virtual GlobalEvent GetToggleSound(){
		return GlobalEvent.PLAY_TOGGLE_POPUP_FADE_SOUND;
	}

	protected virtual void Hide(){
		Group.alpha = 0;
		gameObject.SetActive (false);
	}
	
	public override void Close() {
		base.Close();
		HideAnimated();
	}
	
	protected override void Show(){
		base.Show();
		gameObject.SetActive (true);
		GlobalEventManager.Broadcast (GetToggleSound());
		TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(Group, 1, POPUP_ANIMATION_TIME, 0, OnShow));
		
	}

	protected virtual void OnShow(){}
}
