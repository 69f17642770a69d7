/*
 * Cycles through a list of items one at a time, showing the selected item's label. ScrollLeft and
 * ScrollRight wrap around at the ends and pass the newly selected item's Type to the matching
 * callback. Initiate must run first with a non-empty list, since it reads the first item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    public class CircularView : MonoBehaviour
    {
        public Text Label;

        // Index of item currently showing
        private int selectedItem;

        // List of items to show in the circular view
        private List<CircularViewItem> ViewItems;

        private Action<string> leftCallback;
        private Action<string> rightCallback;

        public void Initiate(List<CircularViewItem> items, Action<string> leftCallback, Action<string> rightCallback)
        {
            ViewItems = items;
            selectedItem = 0;

            this.leftCallback = leftCallback;
            this.rightCallback = rightCallback;

            // present first item
            Label.text = ViewItems[selectedItem].Label;
        }

        public void ScrollLeft()
        {
            GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);

            // Adding Count before the modulo keeps the result non-negative: index 0 of 4 items
            // goes to 3.
            selectedItem = (selectedItem - 1 + ViewItems.Count) % ViewItems.Count;
            Label.text = ViewItems[selectedItem].Label;

            // invoke left callback
            leftCallback.Invoke(ViewItems[selectedItem].Type);
        }

        public void ScrollRight()
        {
            GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);

            // The last index wraps to 0: index 3 of 4 items goes to 0.
            selectedItem = (selectedItem + 1) % ViewItems.Count;
            Label.text = ViewItems[selectedItem].Label;

            // invoke right callback
            rightCallback.Invoke(ViewItems[selectedItem].Type);
        }

    }
}
