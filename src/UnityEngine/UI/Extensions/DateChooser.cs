using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    // The actual date chooser script that handles
    // shifting the calendar and changing dates
    public class DateChooser : MonoBehaviour
    {
        private const int PREV_DAYS_COUNT = 7;
        private const int NEXT_DAYS_COUNT = 14;
        private const int EXTRA_CELLS_COUNT = 5;
        private const float SCALE_SIZE = 1.2f;

        public Text Month;

        // The prefab to represent the date item
        public DateItem DateItemPrefab;

        // The scroll view wrapping the calendar
        public ScrollRect ScrollView;

        // Where scroll snapping to dates is handled
        public HorizontalScrollSnap HorizontalScrollSnap;
        
        private List<DateItem> items;
        private DateItem currentItem;

        // Event that will be invoked when drag has began
        [Serializable]
        public class DateBeginDragEvent : UnityEvent { }

        [SerializeField]
        private DateBeginDragEvent m_OnBeginDrag = new DateBeginDragEvent();

        // Event that will be invoked when value has changed
        [Serializable]
        public class DateChangedEvent : UnityEvent<DateTime> { }

        [SerializeField]
        private DateChangedEvent m_OnValueChanged = new DateChangedEvent();

        public DateBeginDragEvent onBeginDrag
        {
            get { return m_OnBeginDrag; }
            set { m_OnBeginDrag = value; }
        }

        public DateChangedEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        private void Awake()
        {
            // set the new first item by -12 days
            DateTime date = DateTime.Today.AddDays(- PREV_DAYS_COUNT - EXTRA_CELLS_COUNT);

            // pre-generate date items to allow shifting
            items = new List<DateItem>();
            for (int i = 0; i < PREV_DAYS_COUNT + NEXT_DAYS_COUNT + EXTRA_CELLS_COUNT * 2 + 1; i++)
            {
                items.Add(CreateDateItem(date, i));
                date = date.AddDays(1);
            }

            // initiate the horizontal scroll
            HorizontalScrollSnap.Init(PREV_DAYS_COUNT + NEXT_DAYS_COUNT + 1,
                OnBeginDrag,
                OnDateScroll,
                OnDateChanged);

            // should refresh the calendar when
            // the date has changed
            GlobalEventManager.AddListener(GlobalEvent.DATE_CHANGED, Refresh);
            
        }

        private void OnDestroy()
        {
            // removes listener regarding date changed
            GlobalEventManager.RemoveListener(GlobalEvent.DATE_CHANGED, Refresh);
        }

        private void Refresh()
        {
            // set the new first item by -12 days
            DateTime date = DateTime.Today.AddDays(- PREV_DAYS_COUNT - EXTRA_CELLS_COUNT);

            // current item must be centered
            // and correct date

            // diff between the new first date and the current first item
            int diff = (int)(date - items[0].Date).TotalDays;
            int currentIndex = items.IndexOf(currentItem) - diff;

            for (int i = 0; i < items.Count; i++)
            {
                DateItem item = items[i];
                RefreshDateItem(item, date, i);

                date = date.AddDays(1);
            }

            // clicking date near current directly will result
            // in a new date being out of visible calendar area.
            if (currentIndex < EXTRA_CELLS_COUNT)
            {
                Reset(-PREV_DAYS_COUNT);
            }
            else
            { 
                currentItem.transform.localScale = Vector3.one;
                currentItem = items[currentIndex];
                currentItem.transform.localScale = Vector3.one * SCALE_SIZE;

                // don't move to screen directly!
                // maybe future date selected will cause
                // it to scroll to this index
                // resulting in selected date going out of
                // clickable area
                HorizontalScrollSnap.GoToDirectly(currentIndex - EXTRA_CELLS_COUNT);
            }
        }

        // Resets the calendar by recentering around the item that is marked as current item
        public void Reset(int resetShift)
        {
            // current shifted item is next to current item
            int index = PREV_DAYS_COUNT + resetShift;
            
            HorizontalScrollSnap.CurrentScreenIndex = index;

            // reset current item visuals
            if (currentItem != null)
            {
                currentItem.transform.localScale = Vector3.one;
            }

            index += EXTRA_CELLS_COUNT;

            // recenter current to selected date
            currentItem = items[index];

            // update visuals to display current item center
            currentItem.transform.localScale = Vector3.one * SCALE_SIZE;

            Month.text = currentItem.Date.ToString("MMMMM");
        }

        private DateItem CreateDateItem(DateTime date, int index)
        {
            DateItem dateItem = Instantiate<DateItem>(DateItemPrefab);
            dateItem.transform.SetParent(ScrollView.content.transform, false);

            RefreshDateItem(dateItem, date, index);

            return dateItem;
        }

        private void RefreshDateItem(DateItem dateItem, DateTime date, int index)
        {
            // the index is shifted because of the
            // extra cells for smooth scrolling
            index -= EXTRA_CELLS_COUNT;

            // item is out of range
            // should disable date change on click
            bool disabled = (index < 0 || index > PREV_DAYS_COUNT + NEXT_DAYS_COUNT);

            dateItem.UpdateUI(date, disabled);

            if (!disabled)
            {
                dateItem.AddClickListener(delegate
                {
                    GoTo(index);
                    GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
                });
            }
        }

        public void GoTo(int index)
        {
            // display selected date to center of scrollview
            HorizontalScrollSnap.GoTo(index);
        }

        private void OnBeginDrag()
        {
            onBeginDrag.Invoke();
        }

        private void OnDateScroll(int overIndex)
        {
            // shifted to account for the extra cells at the start
            int currentIndex = EXTRA_CELLS_COUNT + overIndex;

            // updates the displayed month by who ever has the
            // highest screen coverage
            Month.text = items[currentIndex].Date.ToString("MMMMM");

            // however, we want date to be a bit bigger than
            // the rest to be in focus
            TweenAnimator.Instance.AddAnimation(new ScaleTweenAnimation(items[currentIndex].transform, Vector3.one * SCALE_SIZE, 0.2f));
            TweenAnimator.Instance.AddAnimation(new ScaleTweenAnimation(currentItem.transform, Vector3.one, 0.2f));

            currentItem = items[currentIndex];
        }

        private void OnDateChanged(int currentIndex)
        {
            // shifted to account for the extra cells at the start
            onValueChanged.Invoke(items[EXTRA_CELLS_COUNT + currentIndex].Date);
        }

    }
}
