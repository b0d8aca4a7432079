// Stand-in for Unity's audio: clips and sources keep their state (playing, volume, clip, loop); no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        float delay = -1f, played;

        public void Play()
        {
            delay = -1f;
            played = 0f;
            isPlaying = clip != null;
        }

        // Starts after `delay` seconds of scaled time.
        public void PlayDelayed(float delay)
        {
            Stop();
            this.delay = Mathf.Max(delay, 0f);
        }

        public void Stop()
        {
            delay = -1f;
            isPlaying = false;
        }

        // A one-shot source on a new object that is destroyed when the clip has played.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length);
        }

        internal override void EngineTick()
        {
            if (delay >= 0f)
            {
                delay -= Time.deltaTime;
                if (delay <= 0f) Play();
                return;
            }
            if (!isPlaying || loop) return;
            played += Time.unscaledDeltaTime;
            if (played >= clip.length) isPlaying = false;
        }
    }
}
