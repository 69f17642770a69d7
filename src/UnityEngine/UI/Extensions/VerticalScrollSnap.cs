/*
 * Makes a vertical ScrollRect settle on whole cells, with the cell height taken from the content's
 * GridLayoutGroup; index i sits at anchored y = i × cell height. A scroll listener tracks the
 * nearest index and reports changes through the onDrag callback. When a free scroll slows below
 * MIN_VELOCITY, or a drag ends slowly, Update eases the content to that cell and then calls the
 * onValueChanged callback. Init must run before any scrolling or CurrentScreenIndex write, since
 * the stored callbacks are invoked without null checks.
 */
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	[RequireComponent(typeof(ScrollRect))]
	[AddComponentMenu("UI/Extensions/Vertical Scroll Snap")]
	public class VerticalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		private const float MIN_VELOCITY = 50f;

		private ScrollRect scrollRect;
		private RectTransform _screensContainer;
		private Vector2 _lerp_target;
		private bool _lerp;
		private bool _drag;
		private float _screenHeight;
		private int _currentScreenIndex;
		private int _currentOverIndex;
		private int _maxScreens;
		private Action _onBeginDrag;
		private Action<int> _onDrag;
		private Action<int> _onValueChanged;

		public int CurrentScreenIndex
		{
			get { return _currentScreenIndex; }
			set
			{
				_currentScreenIndex = value;
				_currentOverIndex = _currentScreenIndex;
				// Jumps straight to the cell without easing and reports the change at once.
				_screensContainer.anchoredPosition = new Vector2(0, _currentScreenIndex * _screenHeight);
				_onValueChanged(_currentScreenIndex);
			}
		}

		private void Awake()
		{
			scrollRect = gameObject.GetComponent<ScrollRect>();
			scrollRect.onValueChanged.AddListener((Vector2 position) =>
			{
				int closestIndex = FindClosestFrom(_screensContainer.anchoredPosition);
				if(_currentOverIndex != closestIndex)
				{
					_currentOverIndex = closestIndex;
					_onDrag(_currentOverIndex);
				}

				if(_drag)
					return;

				float speed = scrollRect.velocity.magnitude;
				// Easing takes over only at speeds between 1 and MIN_VELOCITY, when no drag or
				// earlier ease is under way.
				if(!_lerp && speed < MIN_VELOCITY && speed > 1f)
				{
					scrollRect.velocity = Vector2.zero;
					LerpTo(closestIndex);
				}
			});

			_screensContainer = scrollRect.content;
			_screenHeight = _screensContainer.GetComponent<GridLayoutGroup>().cellSize.y;
			_lerp = false;
		}

		public void Init(int screensCount, Action onBeginDrag, Action<int> onDrag, Action<int> onValueChanged)
		{
			_maxScreens = screensCount;
			_onBeginDrag = onBeginDrag;
			_onDrag = onDrag;
			_onValueChanged = onValueChanged;
		}

		private void Update()
		{
			if(_lerp)
			{
				// Each frame moves 5 × deltaTime of the remaining distance, about 8% at 60 fps,
				// and stops once within 0.5 units.
				_screensContainer.anchoredPosition = Vector2.Lerp(_screensContainer.anchoredPosition, _lerp_target, 5f * Time.deltaTime);
				if(Vector2.Distance(_screensContainer.anchoredPosition, _lerp_target) < 0.5f)
				{
					scrollRect.velocity = Vector2.zero;
					_lerp = false;
					_onValueChanged(_currentScreenIndex);
				}
			}
		}

		private void OnDisable()
		{
			_lerp = false;
		}

		private int FindClosestFrom(Vector2 pos)
		{
			// Rounds to the nearest cell and clamps to the valid range: with 80-unit cells, y 190
			// gives 2.375, so index 2, and y -30 gives 0.
			int index = Mathf.RoundToInt(pos.y / _screenHeight);
			return Mathf.Clamp(index, 0, _maxScreens - 1);
		}

		public void GoTo(int screenIndex)
		{
			_onBeginDrag();
			LerpTo(screenIndex);
		}

		private void LerpTo(int screenIndex)
		{
			_lerp = true;
			_currentScreenIndex = screenIndex;
			_currentOverIndex = _currentScreenIndex;
			_lerp_target = new Vector2(0, _currentScreenIndex * _screenHeight);
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			_onBeginDrag();
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			_drag = false;

			float speed = scrollRect.velocity.magnitude;
			if(speed < MIN_VELOCITY)
			{
				int closestIndex = FindClosestFrom(_screensContainer.anchoredPosition);
				LerpTo(closestIndex);
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			_lerp = false;
			_drag = true;
		}
	}
}
