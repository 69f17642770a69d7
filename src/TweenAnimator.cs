/*
 * Steps every registered animation from a single object that persists across scene loads. The
 * Instance getter creates that object on first use, and each fixed-timestep tick advances all
 * animations by the fixed delta and drops the ones that report done.
 */
using System.Collections.Generic;
using UnityEngine;

public class TweenAnimator : MonoBehaviour
{
    private static TweenAnimator instance;
    private List<TweenAnimation> animations;

    public static TweenAnimator Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject gameObject = new GameObject("TweenAnimator");
                // AddComponent calls Awake at once, so the list exists before the instance is
                // returned.
                instance = gameObject.AddComponent<TweenAnimator>();
                GameObject.DontDestroyOnLoad(gameObject);
            }

            return instance;
        }
    }

    public void AddAnimation(TweenAnimation anim)
    {
        animations.Add(anim);
    }

    public void RemoveAnimation(TweenAnimation anim)
    {
        if (animations.Contains(anim))
        {
            animations.Remove(anim);
        }
    }

    private void Awake()
    {
        animations = new List<TweenAnimation>();
    }

    private void FixedUpdate()
    {
        if (animations.Count == 0)
        {
            return;
        }

        int i = 0;
        // Count is read again on every pass, so an animation added from a completion callback is
        // stepped in the same tick.
        while (i < animations.Count)
        {
            TweenAnimation anim = animations[i];
            if (anim.RunAnimation(Time.fixedDeltaTime))
            {
                animations.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }
}
