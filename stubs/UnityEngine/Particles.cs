// Stand-in for the Unity engine (UnityEngine): particle systems and the legacy particle components (nothing is emitted).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Play(bool withChildren) { }
        public void Pause(bool withChildren) { }
    }

    public class ParticleEmitter : Component
    {
        public bool enabled { set { } }
    }

    public class ParticleRenderer : Renderer { }

}
