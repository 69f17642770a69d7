/*
 * Fades a canvas group's alpha from its value at construction to a target value, one step per call
 * to RunAnimation.
 */
using System;
using UnityEngine;

public class AlphaTweenAnimation : TweenAnimation
{
    private CanvasGroup group;
    private float initialAlpha;
    private float finalAlpha;

    public AlphaTweenAnimation(CanvasGroup  group, float finalAlpha, float duration, float delay = 0.0f, Action onComplete = null) : base(duration, delay, onComplete)
    {
        this.group = group;
        // The start alpha is read here, not when the delay ends, so changes made during the delay
        // are overwritten.
        this.initialAlpha = group.alpha;
        this.finalAlpha = finalAlpha;   
    }

    protected override void StepAnimation()
    {
        group.alpha = Mathf.Lerp(initialAlpha, finalAlpha, animationTime / duration);
    }
}
