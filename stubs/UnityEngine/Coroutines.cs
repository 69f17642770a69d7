// Stand-in for Unity's coroutine machinery: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction. Nested IEnumerators (and CustomYieldInstructions such as WWW) run as sub-coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour owner;
        internal bool done, endOfFrame;
        internal double until;
        internal Coroutine wait;
        internal int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Step()
        {
            frame = EngineHost.frame;
            endOfFrame = false;
            wait = null;
            until = 0;
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineHost.Print("exception", e.ToString()); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: until = EngineHost.now + w.seconds; return;
                    case WaitForEndOfFrame _: endOfFrame = true; return;
                    case Coroutine c: wait = c; return;
                    case IEnumerator e: stack.Push(e); continue;
                    default: return;
                }
            }
            // A coroutine waiting on this one goes on in the same frame, as in Unity.
            foreach (var c in EngineHost.coroutines.ToArray())
                if (c.wait == this && !c.done) c.Step();
        }
    }
}
