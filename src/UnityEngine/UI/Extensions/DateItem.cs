using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    public class DateItem : MonoBehaviour
    {
        private static Color disabledColor = new Color(0.52f, 0.52f, 0.52f);
        private static Color todayColor = new Color(0f / 255f, 0f / 255f, 0f / 255f);

        public Text MonthDate;
        public Text Day;

        public DateTime Date;

        // The actual object that handles clicking this date item
        public Button ClickableArea;

        // the colors the texts are given in the scene, for dates that are neither disabled nor today
        private Color monthDateColor, dayColor;

        private void Awake()
        {
            monthDateColor = MonthDate.color;
            dayColor = Day.color;
        }

        public void UpdateUI(DateTime date, bool disabled = false)
        {
            Date = date;
            MonthDate.text = date.ToString("dd");
            Day.text = date.ToString("ddd").Substring(0, 2);

            // coloring since some item may be out of range
            if (disabled)
            {
                MonthDate.color = disabledColor;
                Day.color = disabledColor;
            }
            else
            {
                if (date == DateTime.Today)
                {
                    MonthDate.color = todayColor;
                    Day.color = todayColor;
                }
                else
                {
                    MonthDate.color = monthDateColor;
                    Day.color = dayColor;
                }
            }

            ClickableArea.onClick.RemoveAllListeners();
        }

        public void AddClickListener(UnityAction action)
        {
            ClickableArea.onClick.AddListener(action);
        }
    }
}
