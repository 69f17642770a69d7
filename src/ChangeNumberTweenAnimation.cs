/*
 * Counts a text label from one given number to another, rewriting the formatted value on each
 * step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChangeNumberTweenAnimation : TweenAnimation
{
    private double initialNumber;
    private double finalNumber;
    private Text text;

    public ChangeNumberTweenAnimation(Text text, double initialNumber, double finalNumber, float duration, float delay = 0.0f, Action onComplete = null) : base(duration, delay, onComplete)
    {
        this.text = text;
        this.initialNumber = initialNumber;
        this.finalNumber = finalNumber;
    }

    protected override void StepAnimation()
    {
        // The clamp makes the final step, where time may overshoot, show exactly the final number;
        // for example, 100 to 200 at ratio 0.25 gives 125.
        float ratio = Mathf.Clamp(animationTime / duration, 0.0f, 1.0f);
        double newNumber = (finalNumber - initialNumber) * ratio + initialNumber;

        text.text = NumberUtils.FormatNumber(newNumber);
    }
}
