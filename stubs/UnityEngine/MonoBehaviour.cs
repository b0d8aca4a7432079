// Stand-in for Unity's engine part: Behaviour, MonoBehaviour, Coroutine, WaitForSeconds, WaitForEndOfFrame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                (this as MonoBehaviour)?.Sync();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // awoken: Awake sent; started: Start sent; live: OnEnable sent and no OnDisable since.
        internal bool awoken, started, live;

        public MonoBehaviour() { }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        // Calls the method after `time` seconds of scaled time.
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        // Sends OnEnable / OnDisable when the script's enabled-and-active state changes.
        internal void Sync()
        {
            bool want = isEnabled && awoken && !destroyed && go != null && go.running;
            if (want == live) return;
            live = want;
            Engine.Call(this, want ? "OnEnable" : "OnDisable");
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        // What it waits for: 0 next frame, 1 scaled time `at`, 2 end of frame, 3 the coroutine `wait`.
        int kind, frame;
        float at;
        Coroutine wait;

        internal Coroutine() { }

        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (owner.destroyed || owner.go != null && !owner.go.running) { done = true; return false; }
            if (kind == 2 || endOfFrame) return kind == 2 && endOfFrame;
            if (kind == 3) return wait.done;
            return Time.frameCount >= frame && (kind == 0 || Time.Reached(at));
        }

        // Runs the coroutine up to its next yield.
        internal void Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); done = true; return; }
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                frame = Time.frameCount + 1;
                kind = 0;
                switch (y)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case Coroutine c: if (c.done) continue; wait = c; kind = 3; return;
                    case WaitForSeconds w: at = Time.time + w.seconds; kind = 1; return;
                    case WaitForEndOfFrame _: kind = 2; return;
                    default: return;
                }
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame
    {
        public WaitForEndOfFrame() { }
    }
}
