/*
 * Runs a slide-up popup for picking one entry from a list by scrolling. It is opened through the
 * SHOW_SELECTION_MENU event, which passes the items, the starting index and a callback. Show fills
 * the scroll content with pooled MenuItem rows, adding two blank rows before and after the real
 * ones, and then hands the real-item count to VerticalScrollSnap. Select passes the snapped index
 * to the callback and closes the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
	public class SelectionMenu : BasePopup
	{	
		private const int EMPTY_CELLS_COUNT = 2;

		public ScrollRect ScrollView;
		public VerticalScrollSnap VerticalScrollSnap;
		public RectTransform Container;
		public Button HideButton;

		private List<global::MenuItem> menuItems;
		private Action<int> callback;
		/// <summary>
		/// These are the vertical anchors from the scene layout, read before Hide moves the
		/// container away; the show animation returns to them.
		/// </summary>
		private float initalMinYAnchor;
		private float initalMaxYAnchor;

		private void Awake()
		{
			initalMinYAnchor = Container.anchorMin.y;
			initalMaxYAnchor = Container.anchorMax.y;			

			Hide();
			HideButton.interactable = false;
			menuItems = new List<global::MenuItem>();
			GlobalEventManager.AddListener<List<MenuItemData>, int, Action<int>>(GlobalEvent.SHOW_SELECTION_MENU, Show);
		}			
    	
		private void OnDestroy()
		{
			GlobalEventManager.RemoveListener<List<MenuItemData>, int, Action<int>>(GlobalEvent.SHOW_SELECTION_MENU, Show);
		}			

		private void Show(List<MenuItemData> items, int currentSelection, Action<int> callback)
		{
			this.callback = callback;

			// Rows from a previous opening go back to the pool first, so reopening the menu does
			// not stack rows.
			ClearItems();

			for(int i = 0; i < EMPTY_CELLS_COUNT; i++)
			{
				global::MenuItem menuItem = PoolingSystem.Instance.SpawnSelectionMenuItem();
				menuItems.Add(menuItem);

				menuItem.UpdateUI(null);
				menuItem.transform.SetParent(ScrollView.content.transform, false);
			}

			for (int i = 0; i < items.Count; i++)
			{
				global::MenuItem menuItem = PoolingSystem.Instance.SpawnSelectionMenuItem();
				menuItems.Add(menuItem);

				menuItem.UpdateUI(items[i]);
				menuItem.transform.SetParent(ScrollView.content.transform, false);
			}

			for(int j = 0; j < EMPTY_CELLS_COUNT; j++)
			{
				global::MenuItem menuItem = PoolingSystem.Instance.SpawnSelectionMenuItem();
				menuItems.Add(menuItem);

				menuItem.UpdateUI(null);
				menuItem.transform.SetParent(ScrollView.content.transform, false);
			}

			ShowAnimated();

			// Only the real items are counted, so snap index i still refers to items[i] despite
			// the padding rows. Init has to come before setting CurrentScreenIndex, because that
			// setter calls the value-changed callback stored here.
			VerticalScrollSnap.Init(items.Count, OnBeginDrag, OnSelectionScroll, OnSelectionChanged);
			VerticalScrollSnap.CurrentScreenIndex = currentSelection;
		}

		private void ClearItems()
		{
			foreach(global::MenuItem menuItem in menuItems)
			{
				PoolingSystem.Instance.DespawnSelectionMenuItems(menuItem);
			}

			menuItems.Clear();
		}

		private void OnBeginDrag()
		{

		}

		private void OnSelectionScroll(int overIndex)
		{

		}

		private void OnSelectionChanged(int currentIndex)
		{

		}

		public void Select()
		{
			callback(VerticalScrollSnap.CurrentScreenIndex);
			Close();
		}

		protected override void ShowAnimated()
		{
			base.ShowAnimated();
			// HideButton becomes usable only once the container has finished sliding into place.
			TweenAnimator.Instance.AddAnimation(new AnchorsTweenAnimation(Container, new Vector2(0,initalMinYAnchor), new Vector2(1, initalMaxYAnchor), POPUP_ANIMATION_TIME, 0, () => { HideButton.interactable = true; }));
		}

		public override void HideAnimated()
		{
			HideButton.interactable = false;
			base.HideAnimated();
			TweenAnimator.Instance.AddAnimation(new AnchorsTweenAnimation(Container, new Vector2(0,-initalMaxYAnchor), new Vector2(1,0), POPUP_ANIMATION_TIME));
		}

		protected override void Hide()
		{
			// Anchors the container wholly below the parent's bottom edge, the same place where
			// the hide animation ends.
			Container.anchorMin = new Vector2(0,-initalMaxYAnchor);
			Container.anchorMax = new Vector2(1,0);
			base.Hide();
		}

		protected override GlobalEvent GetToggleSound()
		{
			return GlobalEvent.PLAY_TOGGLE_POPUP_SLIDE_SOUND;
		}
	}
}
