/*
 * Renders one selection menu row from MenuItemData, hiding the title or icon object when its value
 * is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MenuItem : MonoBehaviour
{
	public Text ItemTitle;
	public Image ItemIcon;
	public ClickToggle ClickToggle;

	public void UpdateUI(MenuItemData data)
	{
		// Null data hides both parts; SelectionMenu passes null for its blank padding rows.
		if(data == null)
		{
			ItemTitle.gameObject.SetActive(false);
			ItemIcon.gameObject.SetActive(false);
		}
		else
		{
			if(string.IsNullOrEmpty(data.Title))
				ItemTitle.gameObject.SetActive(false);
			else
			{
				ItemTitle.gameObject.SetActive(true);
				ItemTitle.text = data.Title;
			}

			if(data.Icon == null)
				ItemIcon.gameObject.SetActive(false);
			else
			{
				ItemIcon.gameObject.SetActive(true);
				ItemIcon.sprite = data.Icon;
			}
		}
	}
}
