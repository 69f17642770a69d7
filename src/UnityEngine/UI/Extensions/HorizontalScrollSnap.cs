using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    [AddComponentMenu("UI/Extensions/Horizontal Scroll Snap")]
    public class HorizontalScrollSnap : MonoBehaviour,
        IBeginDragHandler,
        IEndDragHandler,
        IDragHandler
    {
        private const float MIN_VELOCITY = 50;

        private ScrollRect scrollRect;
        private RectTransform _screensContainer;
        private Vector2 _lerp_target;
        private bool _lerp;
        private bool _drag;
        private float _screenWidth;

        private int _currentScreenIndex;
        public int CurrentScreenIndex
        {
            get
            {
                return _currentScreenIndex;
            }
            set
            {
                _currentScreenIndex = value;
                _currentOverIndex = _currentScreenIndex;

                // scroll exactly one screen
                _screensContainer.anchoredPosition = new Vector2(-_currentScreenIndex * _screenWidth, 0);

                _onValueChanged(_currentScreenIndex);
            }
        }

        private int _currentOverIndex;
        private int _maxScreens;

        private Action _onBeginDrag;
        private Action<int> _onDrag;
        private Action<int> _onValueChanged;

        private void Awake()
        {
            scrollRect = gameObject.GetComponent<ScrollRect>();
            scrollRect.onValueChanged.AddListener(delegate (Vector2 v)
            {
                int overIndex = FindClosestFrom(_screensContainer.anchoredPosition);

                // current index is different from last time
                if (_currentOverIndex != overIndex)
                {
                    _currentOverIndex = overIndex;
                    _onDrag(_currentOverIndex);

                    GlobalEventManager.Broadcast(GlobalEvent.PLAY_TIMELINE_TICK_SOUND);
                }

                // skip if currently dragging
                // lerp will take effect when drag is finished
                if (_drag)
                    return;

                // calculate current velocity
                float velocity = scrollRect.velocity.magnitude;
                
                // snaps the screen if velocity is less than min
                if (!_lerp && velocity < MIN_VELOCITY && velocity > 1)
                {
                    // stop scroll momentum when lerp flag is not set
                    scrollRect.velocity = Vector2.zero; // instantly stop scroll 

                    // snap the screen according to its current position
                    LerpTo(overIndex);
                }
            });

            _screensContainer = scrollRect.content;

            _screenWidth = _screensContainer.GetComponent<GridLayoutGroup>().cellSize.x;

            _lerp = false;
        }

        // starts the scroll snap functionality
        public void Init(int screensCount,
            Action onBeginDrag,
            Action<int> onDrag,
            Action<int> onValueChanged)
        {
            _maxScreens = screensCount;

            _onBeginDrag = onBeginDrag;
            _onDrag = onDrag;
            _onValueChanged = onValueChanged;
        }

        private void Update()
        {
            if (_lerp)
            {
                _screensContainer.anchoredPosition = Vector2.Lerp(_screensContainer.anchoredPosition, _lerp_target, 5 * Time.deltaTime);
                if (Vector3.Distance(_screensContainer.anchoredPosition, _lerp_target) < 0.5f)
                {
                    scrollRect.velocity = Vector2.zero;

                    // disable lerping if current has reached desired position
                    _lerp = false;

                    _onValueChanged(_currentScreenIndex);
                }
            }

        }

        private void OnDisable()
        {
            // interrupt lerp when disabled
            _lerp = false;
        }


        private int FindClosestFrom(Vector2 pos)
        {
            int screenIndex = Mathf.RoundToInt(-pos.x / _screenWidth);
            screenIndex = Mathf.Clamp(screenIndex, 0, _maxScreens - 1);

            return screenIndex;
        }

        // lerp manually to target screen
        public void GoTo(int screenIndex)
        {
            _onBeginDrag();

            LerpTo(screenIndex);
        }

        // jumps directly at the given screen
        public void GoToDirectly(int screenIndex)
        {
            _lerp = false;
            _currentScreenIndex = screenIndex;
            _screensContainer.anchoredPosition = new Vector2(-screenIndex * _screenWidth, 0);
            _currentOverIndex = FindClosestFrom(_screensContainer.anchoredPosition);
        }

        // sets necessary flags on a lerp
        // basically disables dragging/smooth scrolling
        // to allow lerp to work
        private void LerpTo(int screenIndex)
        {
            _lerp = true;
            _currentScreenIndex = screenIndex;

            _lerp_target = new Vector2(-_currentScreenIndex * _screenWidth, 0);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _onBeginDrag();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _drag = false;

            float velocity = scrollRect.velocity.magnitude;

            // if velocity is not 0
            // OnValueChange will handle invoking snap
            if (velocity < MIN_VELOCITY)
            {
                // snaps the screen according to its current position
                int screenIndex = FindClosestFrom(_screensContainer.anchoredPosition);
                LerpTo(screenIndex);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            // stop lerp while dragging
            _lerp = false;
            _drag = true;
        }

    }
}
