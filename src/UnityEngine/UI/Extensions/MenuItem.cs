/*
 * Displays a menu entry's title and icon, or blanks both when given no data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    public class MenuItem : MonoBehaviour
    {
        public Image Icon;
        public Text Name;

        // updates the visuals of this element
        public void UpdateUI(MenuItemData item)
        {
            if (item == null)
            {
                Name.text = string.Empty;
                Icon.overrideSprite = null;
                Icon.gameObject.SetActive(false);
            }
            else
            {
                Name.text = item.Title;
                Icon.overrideSprite = item.Icon;
                // The icon object is shown only when the item has a sprite.
                Icon.gameObject.SetActive(item.Icon != null);
            }
        }
    }
}
