// Stand-in for the Unity engine (UnityEngine): audio clips, sources and the listener (state only, nothing is heard).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool mPlaying;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        // Playing until stopped (nothing advances the clip here).
        public bool isPlaying => mPlaying && clip != null;
        public void Play() { mPlaying = true; }
        public void Stop() { mPlaying = false; time = 0f; }
        public void Pause() { mPlaying = false; }
        // A temporary object with a source playing the clip, as the engine makes.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource s = go.AddComponent<AudioSource>();
            s.clip = clip; s.volume = volume; s.Play();
            Destroy(go, clip.length);
        }
    }
}
