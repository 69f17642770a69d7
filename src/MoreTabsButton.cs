/*
 * Toggles the more-tabs panel and keeps this button's label and graphic in step with it. The label
 * reads LESS while the panel is open, and the graphic fades in only when a tab from the more panel
 * is selected and the panel is closed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MoreTabsButton : MonoBehaviour {
	
	public TabGroup Group;	
	
	public CanvasGroup Graphic;
	public MoreTabsPanel MoreTabsPanel;
	
	public Text OffLabel;
	public Text OnLabel;
	
	private bool moreTabSelected = false;
	
	public void ToggleMoreTabsPanel() {
		GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);	
		MoreTabsPanel.ToggleMoreTabsPanel(MoreTabsPanelClosed);
		
		if(MoreTabsPanel.IsMoreTabsPanelOpened()){
			OnLabel.text = OffLabel.text = "LESS";
			TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(Graphic, 0, 0.25f, 0f, null));
		}else{
			OnLabel.text = OffLabel.text = "MORE";
			// Checked after the toggle, so this branch covers the panel having just closed.
			TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(Graphic,  moreTabSelected ? 1 : 0, 0.25f, 0f, null));
		}
	}
	
	public void MainTabSelected(bool moreTabs) {
		moreTabSelected = moreTabs;
		MoreTabsPanelClosed();
		MoreTabsPanel.HideAnimated();
	}
	
	public void MoreTabsPanelClosed(){
		OnLabel.text = OffLabel.text = "MORE";
		TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(Graphic, moreTabSelected ? 1 : 0, 0.25f, 0f, null));
	}
}
