/*
 * Grows or shrinks a layout element's minimum height from its value at construction to a target,
 * so that layout groups reflow around it as it changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LayoutMinHeightTweenAnimation : TweenAnimation
{
    private LayoutElement element;
    private float initialMinHeight;
    private float finalMinHeight;

    public LayoutMinHeightTweenAnimation(LayoutElement element, float finalMinHeight, float duration, float delay = 0.0f, Action onComplete = null) : base(duration, delay, onComplete)
    {
        this.element = element;
        this.initialMinHeight = this.element.minHeight;
        this.finalMinHeight = finalMinHeight;
    }

    protected override void StepAnimation()
    {
        // Mathf.Lerp clamps its ratio, so an overshooting final step ends exactly on the target.
        element.minHeight = Mathf.Lerp(initialMinHeight, finalMinHeight, (animationTime / duration));
    }
}
