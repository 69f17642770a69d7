/*
 * A panel that fades and moves its container's anchors between on screen and one screen height
 * below. Its open flag drives both toggling and Update. Update closes the panel on a mouse release
 * when the selected object is neither the more button nor one of the panel's own children, then
 * runs the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class MoreTabsPanel : MonoBehaviour {
	
	private const float POPUP_ANIMATION_TIME = 0.25f;

	public RectTransform Container;
	public CanvasGroup Group;
	public Transform MoreButton;
	
	private bool moreTabsPanelIsOpened  = false;

	private Action callback;

	void Awake(){
		Group.alpha = 0;	
	}

	void Update() {	
		if(moreTabsPanelIsOpened && Input.GetMouseButtonUp(0)){
			GameObject currentSelection = EventSystem.current.currentSelectedGameObject;
			// The selection is checked only against the direct children of this object, so a
			// deeper descendant counts as outside.
			if(currentSelection == null || (currentSelection.transform != MoreButton 
		                                && currentSelection.transform.parent != gameObject.transform)){	
				HideAnimated();
				if(callback != null)
					callback();
			}
		}
	}
	
	/* ------------------------------------------- Public Methods ---------------------------------------- */
	
	public void ToggleMenu(){
		if(moreTabsPanelIsOpened){
			HideAnimated();
		}else{
			ShowAnimated();
		}
	}
	
	/* ------------------------------------------- More Tabs Panel ---------------------------------------- */

	public bool IsMoreTabsPanelOpened(){
		return moreTabsPanelIsOpened;
	}
	
	public void ToggleMoreTabsPanel(Action callback){
		// The first non-null callback is kept, and later ones are ignored.
		if(this.callback == null)
			this.callback = callback;
		
		if(moreTabsPanelIsOpened){
			HideAnimated();
		}else{
			ShowAnimated();
		}
	}
	
	private void ShowAnimated(){
		moreTabsPanelIsOpened = true;
		TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(Group, 1, POPUP_ANIMATION_TIME, 0, null));
		TweenAnimator.Instance.AddAnimation(new AnchorsTweenAnimation(Container, new Vector2(0, 0), new Vector2(1, 1), POPUP_ANIMATION_TIME, 0, null));
	}
	
	public void HideAnimated(){
		moreTabsPanelIsOpened = false;
		TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(Group, 0, POPUP_ANIMATION_TIME, 0, null));	
		// Anchors with y from -2 to -1 place the container one full parent height below its
		// visible 0 to 1 range.
		TweenAnimator.Instance.AddAnimation(new AnchorsTweenAnimation(Container, new Vector2(0, -2), new Vector2(1, -1), POPUP_ANIMATION_TIME, 0, null));
	}
}
