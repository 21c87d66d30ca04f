// Stand-in for the Unity engine (UnityEngine): audio clips and sources (state only, nothing is heard).
namespace UnityEngine
{
    // A blank placeholder: the sounds are not shipped.
    public class AudioClip : Object
    {
        internal float length => 0f;
    }

    public class AudioSource : Behaviour
    {
        bool mPlaying;
        public AudioClip clip { internal get; set; }
        public float volume { set { } }
        public bool loop { get; set; }
        public bool playOnAwake { set { } }
        public float time { get; private set; }
        // Playing until stopped or, when not looping, until the frames bring it to its clip's end.
        public bool isPlaying => mPlaying && clip != null;
        public void Play() { mPlaying = true; }
        public void Stop() { mPlaying = false; time = 0f; }
        // A frame's time on a playing source (a blank clip's length is 0: it ends at once).
        internal void Advance(float dt)
        {
            if (!isPlaying) return;
            time += dt;
            if (time < clip.length) return;
            if (loop) time = clip.length > 0f ? time % clip.length : 0f; else Stop();
        }
        // A temporary object with a source playing the clip, as the engine makes.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource s = go.AddComponent<AudioSource>();
            s.clip = clip; s.Play();
            Destroy(go, clip.length);
        }
    }
}
