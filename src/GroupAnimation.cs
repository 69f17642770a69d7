/*
 * Runs several animations in parallel as one unit: each call steps every unfinished child and
 * removes the ones that finish, and the group completes and fires its own callback once none
 * remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GroupAnimation : TweenAnimation
{
    private List<TweenAnimation> animations;
    private bool running;

    /// <summary>
    /// Duration and delay are zero because RunAnimation is overridden, so only each child's own
    /// delay staggers the timing.
    /// </summary>
    public GroupAnimation(Action onComplete = null) : base(0.0f, 0.0f, onComplete)
    {
        this.animations = new List<TweenAnimation>();
        this.running = false;
    }

    public void AddAnimation(TweenAnimation animation)
    {
        if (running)
        {
            Debug.LogError("Cannot add animation while the animation group is running");
            return;
        }

        animations.Add(animation);
    }

    public override bool RunAnimation(float deltaTime)
    {
        int i = 0;
        while (i < animations.Count)
        {
            TweenAnimation animation = animations[i];
            if (animation.RunAnimation(deltaTime))
            {
                animations.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }

        // An empty group finishes on its first step.
        if (animations.Count == 0)
        {
            FinishAnimation();
            return true;
        }
        else
        {
            return false;
        }
    }

    protected override void StepAnimation()
    {

    }
}
