/*
 * Holds the title and sprite for one menu row; MenuItem hides whichever part is empty or null.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	public class MenuItemData
	{
		public string Title;
		public Sprite Icon;

		public MenuItemData(string title, Sprite icon)
		{
			Title = title;
			Icon = icon;
		}
	}
}
