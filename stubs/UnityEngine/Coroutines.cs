// Stand-in for Unity's coroutines and yield instructions: each routine runs to its next yield and waits on it.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal Engine.CoroutineState state;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    /// <summary>
    /// Unity's version also overrides Reset to clear the stored end time. This stub keeps the base
    /// class's empty Reset, so after Reset a partly used instance still waits for its old end time
    /// instead of starting over.
    /// </summary>
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float waitUntilTime = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntilTime < 0f) waitUntilTime = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < waitUntilTime;
                if (!wait) waitUntilTime = -1f;
                return wait;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    internal static class Coroutines
    {
        // Runs the routine until it yields something to wait on, or ends.
        internal static void Step(Engine.CoroutineState state)
        {
            state.waitingOn = null;
            state.frame = Time.frameCount;
            while (!state.done && state.stack.Count > 0)
            {
                IEnumerator top = state.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(state);
                    return;
                }
                if (state.done) return;
                if (!more)
                {
                    state.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    state.stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait) state.waitingOn = Time.time + wait.seconds;
                else state.waitingOn = current ?? FrameWait.Instance;
                return;
            }
            Finish(state);
        }

        internal static void Finish(Engine.CoroutineState state)
        {
            state.done = true;
            Engine.coroutines.Remove(state);
        }

        internal sealed class FrameWait
        {
            internal static readonly FrameWait Instance = new FrameWait();
        }
    }
}
