/*
 * A tappable list entry with a title and icon. UpdateUI removes earlier listeners before binding,
 * so a reused item fires only its newest callback, after a click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectFavItem : MonoBehaviour {

	public Image Icon;
	public Text Title;
	public Button Selectable;

	public void UpdateUI (string itemId, string title, Sprite icon, System.Action<string> clickCallback) {
		Title.text = title;
		Icon.overrideSprite = icon;
		Selectable.onClick.RemoveAllListeners ();
		Selectable.onClick.AddListener (delegate () {
			GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
			clickCallback(itemId);
		});
	}

}
