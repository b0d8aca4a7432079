// Stand-in for Unity's particle system: play state, looping and the number of particles emitted (nothing is drawn).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool loop = true;
        internal bool isPlaying { get; private set; }
        internal float duration = 5f, elapsed;
        internal int emitted;

        public void Play()
        {
            isPlaying = true;
            elapsed = 0f;
        }

        public void Emit(int count) => emitted += count;

        // A system that no longer loops stops at the end of its current cycle.
        internal override void EngineTick()
        {
            if (!isPlaying) return;
            elapsed += Time.deltaTime;
            if (elapsed < duration) return;
            if (loop) elapsed -= duration;
            else isPlaying = false;
        }
    }
}
