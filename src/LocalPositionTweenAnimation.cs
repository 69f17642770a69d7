/*
 * Slides a transform's local x and y position from where it stands at construction to a target.
 */
using System;
using UnityEngine;

public class LocalPositionTweenAnimation : TweenAnimation
{
    private Transform transform;
    private Vector2 oldPosition;
    private Vector2 newPosition;

	public LocalPositionTweenAnimation(Transform transform, Vector2 newPosition, float duration, float delay = 0.0f, Action onComplete = null) : base(duration, delay, onComplete)
	{
        this.transform = transform;
        // The position is stored as a Vector2, so z is dropped here and written back as 0 on every
        // step.
        this.oldPosition = transform.localPosition;
        this.newPosition = newPosition;
	}

    protected override void StepAnimation()
    {
        transform.localPosition = Vector2.Lerp(oldPosition, newPosition, animationTime / duration);
    }
}
