/*
 * Scales a transform from its scale at construction to a target, or in yoyo mode goes out to the
 * target and back again within the same duration.
 */
using System;
using UnityEngine;

public class ScaleTweenAnimation : TweenAnimation
{
    private Transform transform;
    private Vector3 fromScale;
    private Vector3 toScale;
    private bool yoyo;
    private float halfDuration;

    public ScaleTweenAnimation(Transform transform, Vector3 toScale, float duration, bool yoyo = false, float delay = 0.0f, Action onComplete = null) : base(duration, delay, onComplete)
    {
        this.transform = transform;
        this.fromScale = transform.localScale;
        this.toScale = toScale;
        this.yoyo = yoyo;
        this.halfDuration = this.duration / 2.0f;
    }

    protected override void StepAnimation()
    {
        // With a duration of 1, the yoyo reaches the target at 0.5 and is back at the starting
        // scale at 1.
        if (yoyo)
        {
            if (animationTime >= halfDuration)
            {
                // The second half runs in reverse, with its ratio restarting from 0 at the
                // midpoint.
                transform.localScale = Vector3.Lerp(toScale, fromScale, (animationTime - halfDuration) / halfDuration);
            }
            else
            {
                transform.localScale = Vector3.Lerp(fromScale, toScale, animationTime / halfDuration);
            }
        }
        else
        {
            transform.localScale = Vector3.Lerp(fromScale, toScale, animationTime / duration);
        }
    }
}
