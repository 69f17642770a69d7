/*
 * Toggle that also raises a parameterless onClick event after its normal toggle handling. A left
 * click or a submit flips the toggle in the base class, then invokes onClick. Other mouse buttons
 * still reach the base handling but do not invoke onClick.
 */
using System;
using UnityEngine.Serialization;
using UnityEngine.Events;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions {
	[AddComponentMenu("UI/Click Toggle")]
	public class ClickToggle : Toggle {


		[FormerlySerializedAs("onClick")]
		[SerializeField]
		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		// Event delegates triggered on click.
		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		private void Press()
		{
			m_OnClick.Invoke();
		}

		public override void OnPointerClick(PointerEventData eventData)
		{
            base.OnPointerClick(eventData);

			if (eventData.button != PointerEventData.InputButton.Left)
				return;

			Press();
		}

		public override void OnSubmit(BaseEventData eventData)
		{
            base.OnSubmit(eventData);
			Press();
		}

		/// <summary>
		/// A concrete subclass lets Unity serialize the event and show it in the inspector.
		/// </summary>
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
        {
			public ButtonClickedEvent() {}
		}
	}

}
