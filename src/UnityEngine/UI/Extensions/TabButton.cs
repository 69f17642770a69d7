/*
 * Acts as one selectable tab. It owns a TabBody, created from bodyPrefab on first enable,
 * registers itself with its TabGroup, and shows or hides the body as its on state changes. Turning
 * a tab on with events notifies the group, which switches every other tab off, and invokes the
 * body's onShow or onHide. Clicking an unselected tab fires onClick and selects it, while a click
 * on the selected tab is reported to the group instead. The optional CanvasGroup fades to alpha 1
 * when on and 0 when off.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Tab Button"), RequireComponent(typeof(RectTransform))]
	public class TabButton : Selectable, IPointerClickHandler, ISubmitHandler, ICanvasElement
	{	
		public string Id;
		public CanvasGroup graphic;
		public TabBody bodyPrefab;
		public TabBody m_body;

		public TabBody body
		{
			get { return m_body; }
			private set { m_body = value; }
		}

		[Serializable]
		public class ButtonClickedEvent : UnityEvent {}

		[SerializeField]
		private TabGroup m_Group;
		public bool m_MoreTabsGroup = false;

		[FormerlySerializedAs("m_IsActive")]
		[SerializeField]
		private bool m_IsOn;

		[SerializeField]
		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public virtual void Rebuild(CanvasUpdate executing) {	}

		public virtual void LayoutComplete() { 	}

		public virtual void GraphicUpdateComplete() {	}

		public void SelectTab() {
			Set(true, true);
		}

		public void DeselectTab() {
			Set(false, false);
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set (value, true); }
		}

		private void Set(bool value, bool fireEvent) {
			
			// Setting the current state again, or changing an inactive tab, does nothing, so no
			// events fire in those cases.
			if (m_IsOn == value || 
				!this.IsActive())
				return;

			m_IsOn = value;
			// Without a group only the state and the fade change; the body is left as it is.
			if (m_Group != null)
			{
				if (fireEvent)
				{
					// DeselectTab passes fireEvent false, so it only hides the body, with no group
					// notice and no onHide.
					if (m_IsOn)
					{   m_Group.NotifyTabOn(this);
						body.gameObject.SetActive(m_IsOn);
						
						body.onShow.Invoke();
					}
					else
					{	body.gameObject.SetActive(m_IsOn);
						
						body.onHide.Invoke();
					}					
				}
				else	
					body.gameObject.SetActive(m_IsOn);
						
			}

			PlayEffect(false);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			NotifyTabGroup();
			PlayEffect(true);
		}

		private void NotifyTabGroup() {
			if (m_Group != null && this.IsActive()) {
				// The body is built once from the prefab and reused on later enables.
				if (body == null) {
					body = Instantiate<TabBody>(bodyPrefab);
				}
				m_Group.RegisterTab(this);
				body.gameObject.SetActive(isOn);
				if (isOn) {
					m_Group.NotifyTabOn (this);
					body.onShow.Invoke ();
				}
			}
		}

		private void PlayEffect(bool instant)
		{	
			if (graphic == null)
				return;

			if (instant)
				graphic.alpha = m_IsOn ? 1f: 0f;  
			else
				TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(graphic, m_IsOn ? 1f : 0f, 0.25f));
		}

		protected override void Start()
		{
			PlayEffect(true);
		}

		private void InternalClick()
		{
			if(!this.IsActive() || IsInteractable() == false)
				return;
			
			GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);

			if(isOn)
			{
				if(m_Group != null)
					m_Group.NotifyClickOnSelectedTab(this);
			}
			else
			{
				onClick.Invoke();
				// isOn is false in this branch, so this always turns the tab on through Set with
				// events.
				isOn = !isOn;
			}
		}
		
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;

			InternalClick();
		}
		
		public virtual void OnSubmit(BaseEventData eventData)
		{
			InternalClick();
		}		

		public TabGroup group
		{
			get { return m_Group; }
			set 
			{
				m_Group = value;
				NotifyTabGroup();
				PlayEffect(true);
			}
		}

		public bool moreTabs
		{
			get {return m_MoreTabsGroup;}
				private set {
				m_MoreTabsGroup = value;
			}
		}


		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		Transform ICanvasElement.transform
		{
			get { return base.transform; }
		}

		bool ICanvasElement.IsDestroyed()
		{
			return base.IsDestroyed();
		}
	}
}
