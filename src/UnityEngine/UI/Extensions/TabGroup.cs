/*
 * Keeps the TabButtons that registered with it and parents each tab's body under content. When a
 * tab reports itself on, it raises onTabChanged with that tab's Id and switches every other tab
 * off. A click on an already selected tab raises onTabClicked instead. Tabs must register before
 * they notify the group, or ValidateTabIsInGroup throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Tab Group")]
	[DisallowMultipleComponent]
	public class TabGroup : UIBehaviour
	{
		[Serializable]
		public class TabChangedEvent : UnityEvent<string> {}

		[Serializable]
		public class TabClickedEvent : UnityEvent<string> {}

		[SerializeField]
		private RectTransform m_Content;
		[SerializeField]
		private MoreTabsButton m_MoreButton;

		[SerializeField]
		private TabChangedEvent m_OnTabChanged = new TabChangedEvent();
		[SerializeField]
		private TabClickedEvent m_OnTabClicked = new TabClickedEvent();

		private List<TabButton> m_Tabs = new List<TabButton>();

		protected TabGroup()
		{}

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public MoreTabsButton moreButton
		{
			get { return m_MoreButton; }
			set { m_MoreButton = value; }
		}

		public TabChangedEvent onTabChanged
		{
			get { return m_OnTabChanged; }
			set { m_OnTabChanged = value; }
		}

		public TabClickedEvent onTabClicked
		{
			get { return m_OnTabClicked; }
			set { m_OnTabClicked = value; }
		}
			
		private void ValidateTabIsInGroup(TabButton tab)
		{
			if (tab == null || m_Tabs.Contains(tab) == false)
				throw new ArgumentException(string.Format("Tab {0} is not part of TabGroup {1}", tab, this));
		}

		// Called by Tabs
		public void NotifyTabOn(TabButton tab)
		{
			ValidateTabIsInGroup(tab);

			for (int i = 0; i < m_Tabs.Count; ++i)
			{
				if (m_Tabs[i] == tab)
				{
					onTabChanged.Invoke(tab.Id);
					if(moreButton != null)
					{
						// moreButton is told whether the newly selected tab has its moreTabs flag
						// set.
						moreButton.MainTabSelected(tab.moreTabs);
					}
				}
				else
					m_Tabs[i].isOn = false;
			}
		}


		// Called by Tabs
		public void NotifyClickOnSelectedTab(TabButton tab)
		{
			ValidateTabIsInGroup(tab);
			onTabClicked.Invoke(tab.Id);
		}

		public void RegisterTab(TabButton tab)
		{
			if (!m_Tabs.Contains(tab))
			{
				m_Tabs.Add(tab);
				// Only the first registration moves the body, so re-registering through the group
				// setter or OnEnable does not reparent it again.
				tab.body.transform.SetParent(content, false); 	
			}
		}			

		// Comprobar si hay tabs activos.
		public bool AnyTabsOn()
		{
			return m_Tabs.Find(x => x.isOn) != null;
		}

		// Devuelve el tab activo
		public TabButton ActiveTab()
		{
			// First throws InvalidOperationException when no tab is on; AnyTabsOn reports that
			// case without throwing.
			return m_Tabs.Where(x => x.isOn).First();
		}

		public void GoToTab(string tabId)
		{
			// Throws InvalidOperationException when no registered tab has this Id.
			m_Tabs.Where(x => x.Id == tabId).First().SelectTab();
		}

		public void SetAllTabsOff()
		{
			// Uses DeselectTab, so bodies are hidden without onHide or onTabChanged.
			for (int i = 0; i < m_Tabs.Count; ++i)
				m_Tabs[i].DeselectTab();
		}
	}
}
