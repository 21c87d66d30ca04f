// Stand-in for the Unity engine (UnityEngine): Animation, AnimationClip, AnimationState, AnimationCurve and Keyframe (state held, nothing animated).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers, BasedOnClipBounds, BasedOnUserBounds }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        internal bool mPlaying;
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; if (clip != null) wrapMode = clip.wrapMode; }
        internal AnimationState Copy() => (AnimationState)MemberwiseClone();
        public AnimationClip clip { get; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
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
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationCullingType cullingType { get; set; }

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
            foreach (AnimationState o in mStates) if (o != s && o.layer == s.layer) Stop(o);
            s.enabled = true; s.mPlaying = true; s.weight = 1f;
            return true;
        }
        public void CrossFade(string name) => Play(name);
        public void CrossFade(string name, float fadeLength) => Play(name);
        public void Blend(string name) => Blend(name, 1f);
        public void Blend(string name, float targetWeight) { AnimationState s = State(name); if (s != null) { s.enabled = true; s.mPlaying = true; s.weight = targetWeight; } }
        static void Stop(AnimationState s) { s.enabled = false; s.mPlaying = false; s.time = 0f; }
        public void Stop() { foreach (AnimationState s in mStates) Stop(s); }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) Stop(s); }
        public void Rewind() { foreach (AnimationState s in mStates) s.time = 0f; }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
        public void Sample() { }
        public bool IsPlaying(string name) => this[name]?.mPlaying == true;
        public bool isPlaying => mStates.Any(s => s.mPlaying);
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    public class AnimationCurve
    {
        List<Keyframe> mKeys = new List<Keyframe>();
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys { get => mKeys.ToArray(); set => mKeys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList(); }
        public int length => mKeys.Count;
        public Keyframe this[int i] => mKeys[i];
        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        static float Wrap(float t, float start, float end, WrapMode mode)
        {
            float len = end - start;
            if (len <= 0f) return start;
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(t - start, len);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(t - start, len);
            return Mathf.Clamp(t, start, end);
        }
        // Cubic Hermite between the keys around t, using their tangents.
        public float Evaluate(float time)
        {
            int n = mKeys.Count;
            if (n == 0) return 0f;
            if (n == 1) return mKeys[0].value;
            float start = mKeys[0].time, end = mKeys[n - 1].time;
            if (time < start) time = Wrap(time, start, end, preWrapMode);
            else if (time > end) time = Wrap(time, start, end, postWrapMode);
            int i = 1;
            while (i < n - 1 && mKeys[i].time < time) i++;
            Keyframe a = mKeys[i - 1], b = mKeys[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }
}
