/*
 * Turns a transform about its local z axis between two given angles and resets its x and y
 * rotation to zero.
 */
using System;
using UnityEngine;

public class LocalRotationTweenAnimation : TweenAnimation
{
    private Transform transform;
    private float fromLocalAngle;
    private float toLocalAngle;

    public LocalRotationTweenAnimation(Transform transform, float fromLocalAngle, float toLocalAngle, float duration, float delay = 0.0f, Action onComplete = null) : base(duration, delay, onComplete)
    {
        this.transform = transform;
        this.fromLocalAngle = fromLocalAngle;
        this.toLocalAngle = toLocalAngle;
    }

    protected override void StepAnimation()
    {
        float ratio = animationTime / duration;

        // LerpAngle takes the shorter way round: 350 to 10 passes through 0 and covers 20 degrees,
        // not 340.
        transform.localEulerAngles = new Vector3(0.0f, 0.0f, Mathf.LerpAngle(fromLocalAngle, toLocalAngle, ratio));
    }
}
