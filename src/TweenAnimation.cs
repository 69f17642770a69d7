/*
 * Base for all timed animations: each call first uses up any delay, then adds elapsed time and
 * lets the subclass apply its state. It returns true after the step that reaches the duration,
 * once the completion callback has run.
 */
using System;

public abstract class TweenAnimation
{
    protected float duration;
    private float delay;
    protected float animationTime;
    private Action onComplete;

    public TweenAnimation(float duration, float delay = 0.0f, Action onComplete = null)
    {
        this.duration = duration;
        this.delay = delay;
        this.animationTime = 0.0f;
        this.onComplete = onComplete;
    }

    public virtual bool RunAnimation(float deltaTime)
    {
        if (delay > 0.0f)
        {
            // Time left over on the tick that ends the delay is dropped, so motion starts on the
            // next tick.
            delay -= deltaTime;
            return false;
        }

        animationTime += deltaTime;

        if (animationTime >= duration)
        {
            StepAnimation();
            FinishAnimation();
            return true;
        }
        else
        {
            StepAnimation();
            return false;
        }
    }

    protected void FinishAnimation()
    {
        if (onComplete != null)
        {
            onComplete();
        }
    }

    protected abstract void StepAnimation();
}
