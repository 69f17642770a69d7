/*
 * Keeps an ordered list of rows added through AddChild and shows or hides them when its header
 * toggles. The header calls NotifyToggleHeader, which either switches visibility at once through
 * ToggleContent or builds a staggered slide, fade, arrow and height animation in PlayEffect. When
 * the content transform has no children, the empty placeholder is shown or animated instead. At
 * most one animation is tracked at a time: a toggle during a running animation cancels it and
 * settles the layout first. ResetContent clears only the tracked list; objects already parented
 * under content stay there and still count for the empty check and the header count.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;


namespace UnityEngine.UI.Extensions {
	[AddComponentMenu("UI/Accordion")]
	public class Accordion : UIBehaviour {
        /// <summary>
        /// Duration of each tween step and base of the stagger: opening delays row i by (i + 1) *
        /// 0.075 seconds.
        /// </summary>
        private const float CELL_ANIMATION_TIME = 0.15f;

		[SerializeField] private AccordionHeader m_Header;
        [SerializeField] private LayoutElement m_EmptyContent;
        [SerializeField] private AccordionChild m_EmptyView;
        [SerializeField] private LayoutElement m_Content;

        /// <summary>
        /// Rows in the order they were added, which sets the stagger order of the animations.
        /// </summary>
        private List<AccordionChild> children;
        /// <summary>
        /// Animation currently running, or null once its completion callback has fired.
        /// </summary>
        private GroupAnimation anim;

        protected Accordion()
        {
            children = new List<AccordionChild>();
        }

        public AccordionHeader header{
        	get{ return this.m_Header; }
        }

        public LayoutElement content
        {
        	set { this.m_Content = value; }
        	get { return this.m_Content; }
        }

        /// <summary>
        /// Header setup runs first, then ResetContent forces the header closed.
        /// </summary>
        public void Init(int index, Sprite iconSprite, string labelText, UnityAction extraToggleCall = null, bool toggleOn = false){
            header.Init(index, iconSprite, labelText, extraToggleCall, toggleOn);
            ResetContent();
        }


        public void ResetContent()
        {
            // Setting isOn goes through the header's Set, which notifies this accordion only if
            // the value changes and the header is active.
            children.Clear();
            header.isOn = false;
            header.Refresh();
        }

        public void Show()
        {
            header.isOn = true;
        }

        // Notify the accordion that the header has been toggled, allow the accordion to 
        // react in an appropriate manner
        //
        // @param {bool} withAnimation - Determines if the transition will be animated or instant
        //
        public void NotifyToggleHeader(bool withAnimation){
            if (withAnimation)
            {
                // Emptiness is judged by the content transform's children, not by the tracked
                // list.
                if (content.transform.childCount == 0)
                {
                    // The placeholder is wrapped in a one-item list so the same effect code
                    // animates it like a row.
                    PlayEffect(m_EmptyContent, new List<AccordionChild> { m_EmptyView });
                    content.gameObject.SetActive(false);
                }
                else
                {
                    PlayEffect(content, children);
                    m_EmptyContent.gameObject.SetActive(false);
                }
            }
            else{
                // The instant path shows or hides to match the header's current state.
                ToggleContent(header.isOn);
            }
        }

        private void ToggleContent(bool show){
            if (content.transform.childCount == 0)
            {
                m_EmptyContent.gameObject.SetActive(show);
                content.gameObject.SetActive(false);
            }
            else
            {
                content.gameObject.SetActive(show);
                m_EmptyContent.gameObject.SetActive(false);
            }

            // perform the arrow turn
            header.onOffGraphic.localEulerAngles = new Vector3(0, 0, show ? 180f : 0);
        }

        // Plays either the expand or collapse based on the header state
        //
        // @param {LayoutElement} element - Must be the content/body of the accordion!
        // @param {List<AccordionChild>} children - List of children contained in the accordion
        //
        private void PlayEffect(LayoutElement element, List<AccordionChild> children)
        {
            // A running animation is removed and the content snapped to the state before this
            // toggle, so the new animation starts from a settled layout.
            if (anim != null){
                TweenAnimator.Instance.RemoveAnimation(anim);
                ToggleContent(!header.isOn);
            }

            // On completion the reference is cleared and the element stays active only if the
            // header is still on.
            anim = new GroupAnimation(delegate ()
            {
                anim = null;

                element.gameObject.SetActive(header.isOn);
            });

            RectTransform rect = (RectTransform)element.transform;
            // Pinning minHeight to the rendered height makes the height tween start from the
            // actual size.
            element.minHeight = rect.rect.height;

            if (header.isOn)
            {
                // Each row starts one width to the left and transparent, then slides in and fades
                // in; with 3 rows the starts are 0.075, 0.15 and 0.225 seconds.
                float totalHeight = 0;
                for (int i = 0; i < children.Count; i++)
                {
                    AccordionChild child = children[i];
                    totalHeight += child.Height;
                    child.Container.anchorMin = new Vector2(-1, 0);
                    child.Container.anchorMax = new Vector2(0, 1);
                    child.Group.alpha = 0;

                    anim.AddAnimation(new AnchorsTweenAnimation(child.Container, new Vector2(0f, 0f), new Vector2(1f, 1f), CELL_ANIMATION_TIME, (i + 1) * CELL_ANIMATION_TIME / 2));
                    anim.AddAnimation(new AlphaTweenAnimation(child.Group, 1, CELL_ANIMATION_TIME, (i + 1) * CELL_ANIMATION_TIME / 2));
                }
                // The element must be active for the rows to be visible while they animate in.
                element.gameObject.SetActive(true);

                // The arrow turns 0 to 90 degrees in the first 0.15 seconds, then 90 to 180 in the
                // next.
                anim.AddAnimation(new LocalRotationTweenAnimation(header.onOffGraphic, 0, 90f, CELL_ANIMATION_TIME, 0f));
                anim.AddAnimation(new LocalRotationTweenAnimation(header.onOffGraphic, 90, 180f, CELL_ANIMATION_TIME, CELL_ANIMATION_TIME));
                // Height grows to the sum of row heights over Count * 0.075 seconds, so 4 rows
                // take 0.3 seconds.
                anim.AddAnimation(new LayoutMinHeightTweenAnimation(element, totalHeight, children.Count * CELL_ANIMATION_TIME / 2, 0));
            }
            else
            {
                // Closing walks from the last row so it leaves first; its delay (Count - i - 1) *
                // 0.075 is 0.
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    AccordionChild child = children[i];
                    child.Container.anchorMin = new Vector2(0, 0);
                    child.Container.anchorMax = new Vector2(1, 1);
                    child.Group.alpha = 1;

                    anim.AddAnimation(new AnchorsTweenAnimation(child.Container, new Vector2(-1f, 0f), new Vector2(0f, 1f), CELL_ANIMATION_TIME, (children.Count - i - 1) * CELL_ANIMATION_TIME / 2));
                    anim.AddAnimation(new AlphaTweenAnimation(child.Group, 0, CELL_ANIMATION_TIME, (children.Count - i - 1) * CELL_ANIMATION_TIME / 2));
                }

                anim.AddAnimation(new LocalRotationTweenAnimation(header.onOffGraphic, 180, 90, CELL_ANIMATION_TIME, 0f));
                anim.AddAnimation(new LocalRotationTweenAnimation(header.onOffGraphic, 90, 0, CELL_ANIMATION_TIME, CELL_ANIMATION_TIME));
                // Height collapses to 0 after a 0.15 second delay, so rows begin leaving before
                // the body shrinks.
                anim.AddAnimation(new LayoutMinHeightTweenAnimation(element, 0, children.Count * CELL_ANIMATION_TIME / 2, CELL_ANIMATION_TIME));
            }

            TweenAnimator.Instance.AddAnimation(anim);
        }

        public void AddChild(AccordionChild child)
        {
            children.Add(child);
            // Passing false keeps the row's local layout values instead of its world position.
            child.transform.SetParent(content.transform, false);

            // Updates the header's item count, which reads the content's child count.
            header.Refresh();
        }

		
	}
}
