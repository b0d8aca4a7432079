// Stand-in for Unity's engine part: Behaviour, MonoBehaviour, Coroutine, WaitForSeconds, WaitForEndOfFrame.
using System;
using System.Collections;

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
        internal IEnumerator routine;
        internal bool done;
        // What it waits for: 0 next frame, 1 scaled time `at`, 2 end of frame.
        int kind, frame;
        float at;

        internal Coroutine() { }

        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (owner.destroyed || !owner.go.running) { done = true; return false; }
            if (kind == 2 || endOfFrame) return kind == 2 && endOfFrame;
            return Time.frameCount >= frame && (kind == 0 || Time.Reached(at));
        }

        // Runs the coroutine up to its next yield.
        internal void Step()
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); done = true; return; }
            if (!more) { done = true; return; }
            frame = Time.frameCount + 1;
            kind = 0;
            switch (routine.Current)
            {
                case WaitForSeconds w: at = Time.time + w.seconds; kind = 1; return;
                case WaitForEndOfFrame _: kind = 2; return;
            }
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
