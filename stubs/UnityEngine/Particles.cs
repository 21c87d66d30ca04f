// Stand-in for the Unity engine (UnityEngine): particle systems and the legacy particle components (switches only, nothing is emitted).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public void Play(bool withChildren) { isPlaying = true; isPaused = false; }
        public void Pause(bool withChildren) { if (isPlaying) { isPlaying = false; isPaused = true; } }
    }

    public class ParticleEmitter : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class ParticleRenderer : Renderer { }

}
