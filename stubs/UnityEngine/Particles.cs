// Stand-in for the Unity engine (UnityEngine): particle systems and the legacy particle components (switches only, nothing is emitted).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public void Play() { isPlaying = true; isPaused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
        public void Stop() { isPlaying = false; isPaused = false; }
    }

    public class ParticleEmitter : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class ParticleRenderer : Renderer { }

}
