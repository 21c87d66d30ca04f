// Stand-in for the Unity engine (UnityEngine): Animation, AnimationClip, AnimationState and AnimationCurve (states timed by the frames, nothing animated).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }
    public enum AnimationCullingType { BasedOnUserBounds }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode => WrapMode.Default;
    }

    public class AnimationState
    {
        internal bool mPlaying;
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
        internal AnimationState Copy() => (AnimationState)MemberwiseClone();
        internal AnimationClip clip { get; }
        public string name { get; }
        public bool enabled { set { } }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { internal get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime { set => time = value * length; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> mStatesOf = new List<AnimationState>();
        int mOwner;
        // An instantiated copy gets its own states on first use.
        List<AnimationState> mStates
        {
            get
            {
                if (mOwner != GetInstanceID()) { mStatesOf = mStatesOf.Select(x => x.Copy()).ToList(); mOwner = GetInstanceID(); }
                return mStatesOf;
            }
        }
        public AnimationClip clip { get; set; }
        public bool playAutomatically { set { } }
        public WrapMode wrapMode { internal get; set; }
        public AnimationCullingType cullingType { set { } }

        public AnimationState this[string name] => mStates.FirstOrDefault(s => s.name == name) ?? (clip != null && clip.name == name ? State(name) : null);
        public IEnumerator GetEnumerator() => mStates.ToList().GetEnumerator();
        public AnimationClip GetClip(string name) => this[name]?.clip;

        // The state of that name; a state without clip (length 0) is made for a name not yet known.
        AnimationState State(string name)
        {
            AnimationState s = mStates.FirstOrDefault(x => x.name == name);
            if (s == null && name != null) { s = new AnimationState(clip != null && clip.name == name ? clip : null, name) { wrapMode = wrapMode }; mStates.Add(s); }
            return s;
        }
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string name)
        {
            AnimationState s = State(name);
            if (s == null) return false;
            foreach (AnimationState o in mStates) if (o != s) Stop(o);
            s.mPlaying = true;
            return true;
        }
        public void CrossFade(string name, float fadeLength) => Play(name);
        static void Stop(AnimationState s) { s.mPlaying = false; s.time = 0f; }
        public void Stop() { foreach (AnimationState s in mStates) Stop(s); }
        public void Rewind() { foreach (AnimationState s in mStates) s.time = 0f; }
        public void Sample() { }
        public bool IsPlaying(string name) => this[name]?.mPlaying == true;
        public bool isPlaying => mStates.Any(s => s.mPlaying);

        // A frame's time on the playing states: one that does not loop stops at its clip's end (a blank clip's is 0).
        internal void Advance(float dt)
        {
            foreach (AnimationState s in mStates)
            {
                if (!s.mPlaying) continue;
                s.time += dt * s.speed;
                if (s.wrapMode != WrapMode.Loop && s.wrapMode != WrapMode.ClampForever && s.time >= s.length) Stop(s);
            }
        }
    }

    // No keys are set here: the curve is flat at 0.
    public class AnimationCurve
    {
        public WrapMode postWrapMode { set { } }
        public float Evaluate(float time) => 0f;
    }
}
