/*
 * Holds the content shown for one tab, plus the two UnityEvents that a TabButton invokes when that
 * tab is shown or hidden.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Tab Body"), DisallowMultipleComponent]
	public class TabBody : UIBehaviour
	{

		public ShowTabEvent onShow
		{
			get { return m_OnShow; }
			set { m_OnShow = value; }
		}

		public HideTabEvent onHide
		{
			get { return m_OnHide; }
			set { m_OnHide = value; }
		}

		/// <summary>
		/// FormerlySerializedAs lets values saved under the old field names onShow and onHide load
		/// into these renamed fields.
		/// </summary>
		[FormerlySerializedAs("onShow")]
		[SerializeField]
		private ShowTabEvent m_OnShow = new ShowTabEvent();
		[FormerlySerializedAs("onHide")]
		[SerializeField]
		private HideTabEvent m_OnHide = new HideTabEvent();

		#region Aux Classes

		[System.Serializable]
		public class ShowTabEvent : UnityEvent {}

		[System.Serializable]
		public class HideTabEvent : UnityEvent {}

		#endregion

	}
}
