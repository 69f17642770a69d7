/*
 * Selectable header that owns the open state of its Accordion. A left click or a submit flips
 * isOn, and any change made through isOn notifies the accordion with animation. Init, assigning
 * the accordion and OnEnable sync it without animation. Set ignores unchanged values and does
 * nothing while the component is inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.UI.Extensions {
    [AddComponentMenu("UI/Accordion Header")]
    public class AccordionHeader : Selectable,
                                    IPointerClickHandler,
                                    ISubmitHandler{
    	
        /// <summary>
        /// Backgrounds alternate by row index parity.
        /// </summary>
        private static Color oddColor = new Color(0.19f, 0.21f, 0.27f);
        private static Color evenColor = new Color(0.14f, 0.15f, 0.19f);

        [SerializeField] private Accordion m_Accordion;

        public Image background;
        public RectTransform onOffGraphic;
        public Image icon;
        public Text label;
        public Text itemsCount;

        public ClickToggle extraToggle;

		/// <summary>
		/// Keeps values saved under the old field name when the field is loaded.
		/// </summary>
		[FormerlySerializedAs("m_IsActive")]
		[SerializeField]
		private bool m_IsOn;

        public Accordion accordion
        {
            get { return m_Accordion; }
            // Assigning an accordion at once syncs its content without animation.
            set
            {
                m_Accordion = value;
                UpdateAccordion(false);
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                Set(value);
            }
        }

        private void Set(bool value)
        {
            Set(value, true);
        }


        /// <summary>
        /// Both guards leave the flag unchanged, so a toggle while inactive is dropped, not
        /// deferred.
        /// </summary>
        private void Set(bool value, bool withAnimation)
        {
            if (m_IsOn == value)
                return;

            if (!IsActive())
                return;


            m_IsOn = value;

            UpdateAccordion(withAnimation);
        }

        public void Init(int index, Sprite iconSprite, string labelText, UnityAction extraToggleCall, bool toggleOn)
        {
            // Index 3 gets the odd color and index 4 the even one.
            background.color = index % 2 == 0 ? evenColor : oddColor;

            if (iconSprite == null)
            {
                icon.gameObject.SetActive(false);
            }
            else
            {
                icon.gameObject.SetActive(true);
                icon.overrideSprite = iconSprite;    
            }

            
            label.text = labelText;

            if (extraToggleCall == null)
            {
                extraToggle.gameObject.SetActive(false);
            }
            else
            {
                extraToggle.gameObject.SetActive(true);
                // Old listeners are removed so calling Init again does not stack callbacks.
                extraToggle.onClick.RemoveAllListeners();
                extraToggle.onClick.AddListener(extraToggleCall);
                extraToggle.isOn = toggleOn;
            }

            // Closes without animation; if already closed, Set returns before notifying the
            // accordion.
            Set(false, false);
        }

        public void Refresh()
        {
            // Counts every child under the accordion's content transform.
            itemsCount.text = accordion.content.transform.childCount.ToString();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Re-enabling resyncs the accordion's content to the stored state at once.
            UpdateAccordion(false);
        }

        private void UpdateAccordion(bool withAnimation)
        {
            if (!IsActive())
                return;

            if (m_Accordion != null)
            {
                m_Accordion.NotifyToggleHeader(withAnimation);
            }
        }


        private void InternalClick()
        {
            if (!IsActive() || !IsInteractable())
                return;

            GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);

            // Goes through the property so the change is animated.
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Right and middle clicks are ignored.
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            InternalClick();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            InternalClick();
        }
        

    }

}
