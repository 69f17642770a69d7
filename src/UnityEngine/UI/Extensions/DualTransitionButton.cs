/*
 * Button that drives a second target graphic with its own transition type, colors and sprites,
 * alongside the usual one. The DoStateTransition override runs the base transition, then maps the
 * same selection state to the second color or sprite. Setting any second property reapplies the
 * current state at once, through the same override.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI.Extensions;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Dual Transition Button")]
    public class DualTransitionButton : Button
    {
        #region Serialized Properties

        [FormerlySerializedAs("secondTransition")]
        [SerializeField]
        private Transition m_SecondTransition = Transition.ColorTint;
        public Transition secondTransition
        {
            get { return m_SecondTransition; }
            // Each second-property setter reapplies the current state so the change shows
            // immediately.
            set { m_SecondTransition = value; OnSetSecondProperty(); }
        }

        [FormerlySerializedAs("secondColors")]
        [SerializeField]
        private ColorBlock m_SecondColors = ColorBlock.defaultColorBlock;
        public ColorBlock secondColors
        {
            get { return m_SecondColors; }
            set { m_SecondColors = value; OnSetSecondProperty(); }
        }

        [FormerlySerializedAs("secondSpriteState")]
        [SerializeField]
        private SpriteState m_SecondSpriteState;
        public SpriteState secondSpriteState
        {
            get { return m_SecondSpriteState; }
            set { m_SecondSpriteState = value; OnSetSecondProperty(); }
        }

        /// <summary>
        /// Two former names are listed so data saved under either still loads.
        /// </summary>
        [FormerlySerializedAs("secondHighlightGraphic")]
        [FormerlySerializedAs("m_SecondHighlightGraphic")]
        [SerializeField]
        private Graphic m_SecondTargetGraphic;
        public Graphic secondTargetGraphic
        {
            get { return m_SecondTargetGraphic; }
            set { m_SecondTargetGraphic = value; OnSetSecondProperty(); }
        }

        /// <summary>
        /// Null when the second graphic is not an Image, which disables sprite swapping.
        /// </summary>
        public Image secondImage { get { return m_SecondTargetGraphic as Image; } }

        #endregion

        private void OnSetSecondProperty()
        {
            InternalEvaluateAndTransitionToSecondSelectionState(false);
        }

        private void InternalEvaluateAndTransitionToSecondSelectionState(bool instant)
        {
            // An active but non-interactable button is shown as Disabled even if its tracked state
            // differs.
            var state = currentSelectionState;
            if (IsActive() && !IsInteractable())
                state = SelectionState.Disabled;

            DoStateTransition(state, instant);
        }

        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            base.DoStateTransition(state, instant);

            Color tintColor;
            Sprite transitionSprite;

            switch (state)
            {
                case Selectable.SelectionState.Normal:
                    // Normal clears the override sprite so the image's own sprite shows again.
                    tintColor = m_SecondColors.normalColor;
                    transitionSprite = null;
                    break;
                case Selectable.SelectionState.Highlighted:
                    tintColor = m_SecondColors.highlightedColor;
                    transitionSprite = m_SecondSpriteState.highlightedSprite;
                    break;
                case Selectable.SelectionState.Pressed:
                    tintColor = m_SecondColors.pressedColor;
                    transitionSprite = m_SecondSpriteState.pressedSprite;
                    break;
                case Selectable.SelectionState.Disabled:
                    tintColor = m_SecondColors.disabledColor;
                    transitionSprite = m_SecondSpriteState.disabledSprite;
                    break;
                default:
                    // Any other state tints black and clears the sprite.
                    tintColor = Color.black;
                    transitionSprite = null;
                    break;
            }

            // Transitions are skipped while the object is inactive in the hierarchy.
            if (gameObject.activeInHierarchy)
            {
                // Transition values other than ColorTint and SpriteSwap leave the second graphic
                // unchanged.
                switch (m_SecondTransition)
                {
                    case Transition.ColorTint:
                        // The multiplier scales the tint: a 0.5 gray with multiplier 2 becomes
                        // white.
                        StartSecondColorTween(tintColor * m_SecondColors.colorMultiplier, instant);
                        break;
                    case Transition.SpriteSwap:
                        DoSecondSpriteSwap(transitionSprite);
                        break;
                }
            }
        }

        private void StartSecondColorTween(Color targetColor, bool instant)
        {
            if (m_SecondTargetGraphic == null)
                return;

            // An instant transition uses a zero fade; the fade ignores time scale and includes
            // alpha.
            m_SecondTargetGraphic.CrossFadeColor(targetColor, instant ? 0f : m_SecondColors.fadeDuration, true, true);
        }

        private void DoSecondSpriteSwap(Sprite newSprite)
        {
            if (secondImage == null)
                return;

            secondImage.overrideSprite = newSprite;
        }
    }
}
