// Stand-in for Unity's legacy Animation: clip states with time, speed and wrap mode, cross-fades and queues (no poses).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        ClampForever = 8,
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 5,
    }

    public class AnimationClip : Object { }

    public class AnimationState
    {
        public float speed = 1f;
        public float time;
        public WrapMode wrapMode = WrapMode.Once;
        internal string name;
        internal bool playing;

        internal AnimationState() { }

        internal AnimationState Copy() =>
            new AnimationState { speed = speed, wrapMode = wrapMode, name = name };
    }

    public class Animation : Behaviour
    {
        // Every clip is a blank placeholder of this length.
        const float ClipLength = 1f;
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        readonly HashSet<AnimationState> clones = new HashSet<AnimationState>();
        readonly Queue<AnimationState> queue = new Queue<AnimationState>();

        // A state per clip name.
        public AnimationState this[string name]
        {
            get
            {
                // Unity's indexer gives null for a name with no clip; this stub makes a new state
                // for any name instead, so a misspelt name never gives null.
                if (states.TryGetValue(name, out AnimationState s)) return s;
                return states[name] = new AnimationState { name = name };
            }
        }

        List<AnimationState> Playing()
        {
            var list = new List<AnimationState>();
            foreach (AnimationState s in states.Values) if (s.playing) list.Add(s);
            foreach (AnimationState s in clones) if (s.playing) list.Add(s);
            return list;
        }

        static void Halt(AnimationState s)
        {
            s.playing = false;
            s.time = 0f;
        }

        void StopAllBut(AnimationState keep)
        {
            foreach (AnimationState s in Playing()) if (s != keep) Halt(s);
            clones.RemoveWhere(s => !s.playing);
            queue.Clear();
        }

        // A state that is already playing goes on from its time; a stopped one starts from its time (0 after a stop).
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            StopAllBut(s);
            s.playing = true;
            // Unity returns false when there is no clip to play; this stub always returns true.
            return true;
        }

        public void CrossFade(string animation) => Play(animation);

        /// <summary>
        /// fadeLength is ignored: Unity blends over that time, but here the clip switches at once
        /// and the others stop.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) => Play(animation);

        // Plays a copy of the state: at once (PlayNow) or once every other state has stopped (CompleteOthers).
        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            AnimationState copy = this[animation].Copy();
            bool idle = Playing().Count == 0;
            if (queue == QueueMode.PlayNow || idle)
            {
                if (queue == QueueMode.PlayNow) StopAllBut(null);
                copy.playing = true;
                clones.Add(copy);
            }
            else
            {
                this.queue.Enqueue(copy);
            }
            return copy;
        }

        public bool IsPlaying(string name)
        {
            foreach (AnimationState s in Playing()) if (s.name == name) return true;
            return false;
        }

        public void Stop() => StopAllBut(null);

        internal override void EngineTick()
        {
            foreach (AnimationState s in Playing())
            {
                s.time += Time.deltaTime * s.speed;
                if (s.time < ClipLength && s.time >= 0f) continue;
                if (s.wrapMode == WrapMode.Loop)
                    s.time = ((s.time % ClipLength) + ClipLength) % ClipLength;
                else if (s.wrapMode == WrapMode.ClampForever)
                    s.time = Mathf.Clamp(s.time, 0f, ClipLength);
                else
                    Halt(s);
            }
            clones.RemoveWhere(s => !s.playing);
            if (queue.Count > 0 && Playing().Count == 0)
            {
                AnimationState next = queue.Dequeue();
                next.playing = true;
                clones.Add(next);
            }
        }
    }
}
