// Stand-in for Unity's particle system: nothing is drawn, so playing and emitting leave no state.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool loop = true;

        public void Play() { }

        public void Emit(int count) { }
    }
}
