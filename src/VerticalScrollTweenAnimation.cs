/*
 * Scrolls a scroll rect vertically from its normalized position at construction to a target, where
 * 0 is the bottom and 1 is the top.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VerticalScrollTweenAnimation : TweenAnimation
{
    private ScrollRect scroll;
    private float fromPosition;
    private float toPosition;

    public VerticalScrollTweenAnimation(ScrollRect scroll, float toPosition, float duration, float delay = 0.0f, Action onComplete = null) : base(duration, delay, onComplete)
    {
        this.scroll = scroll;
        this.fromPosition = scroll.verticalNormalizedPosition;
        this.toPosition = toPosition;
    }

    protected override void StepAnimation()
    {
        float ratio = animationTime / duration;
        // Mathf.Lerp clamps its ratio, so the last step ends exactly on the target.
        scroll.verticalNormalizedPosition = Mathf.Lerp(fromPosition, toPosition, ratio);
    }
}
