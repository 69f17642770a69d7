/*
 * Moves a rect transform's minimum and maximum anchors together, from their values at construction
 * to target values, so a UI element slides or resizes relative to its parent.
 */
using System;
using UnityEngine;

public class AnchorsTweenAnimation : TweenAnimation
{
    private RectTransform transform;
    private Vector2 fromAnchorMin;
    private Vector2 toAnchorMin;
    private Vector2 fromAnchorMax;
    private Vector2 toAnchorMax;

    public AnchorsTweenAnimation(RectTransform transform, Vector2 toAnchorMin, Vector2 toAnchorMax, float duration, float delay = 0.0f, Action onComplete = null) : base(duration, delay, onComplete)
    {
        this.transform = transform;
        this.fromAnchorMin = transform.anchorMin;
        this.toAnchorMin = toAnchorMin;
        this.fromAnchorMax = transform.anchorMax;
        this.toAnchorMax = toAnchorMax;
    }

    protected override void StepAnimation()
    {
        // On the final step time may pass the duration and push the ratio above 1, but
        // Vector2.Lerp clamps it, so both anchors land exactly on their targets.
        float ratio = animationTime / duration;

        transform.anchorMin = Vector2.Lerp(fromAnchorMin, toAnchorMin, ratio);
        transform.anchorMax = Vector2.Lerp(fromAnchorMax, toAnchorMax, ratio);
    }
}
