/*
 * Keeps a whole-number value between 1 and a maximum, changed with plus and minus buttons or by
 * typing, and reports every change through onValueChanged.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
	public class SetValueComponent : MonoBehaviour
	{
		public InputField BetInputValue;
		public Button MinusButton;
		public Button PlusButton;

		[Serializable]
		public class ValueChangedEvent : UnityEvent<double> {}

		[SerializeField]
		private ValueChangedEvent onValueChanged = new ValueChangedEvent();

		private double currentValue;
		private double maxValue;

		public void InitiateValue(double value, double maxValue)
		{
			this.maxValue = Math.Floor(maxValue);
			UpdateCurrent(Math.Floor(value));
		}

		public double GetCurrentValue()
		{
			return currentValue;
		}
		
		public void Plus()
		{
			GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
			UpdateCurrent(currentValue+1);
			MinusButton.interactable = true;
		}

		public void Minus()
		{
			GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
			UpdateCurrent(currentValue-1);
			PlusButton.interactable = true;
		}

		private void UpdateCurrent(double value)
		{
			// Clamps to [1, maxValue] and disables the button that would leave that range; with
			// maxValue 10, a value of 15 becomes 10 and Plus turns off.
			currentValue = Math.Min( Math.Max(value, 1), maxValue);

			MinusButton.interactable = (currentValue!=1);
			PlusButton.interactable = (currentValue!=maxValue);
			BetInputValue.text = currentValue.ToString();

			onValueChanged.Invoke(currentValue);
		}

		public void OnValueChanged()
		{
			int value;

			try 
			{	
				// Text that is not a whole number or does not fit an int is logged and treated as
				// 1: "abc" gives 1, while " 7 " gives 7.
				value = int.Parse(BetInputValue.text.Trim());
			} 
			catch(Exception e) when (e is FormatException || e is OverflowException)
			{
				Debug.LogError(e.Message);
				value = 1;
			}

			UpdateCurrent(value);
		}
	}
}
