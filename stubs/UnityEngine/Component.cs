// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour (scripts, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject?.transform; } }
        public override string name { get { return mGameObject != null ? mGameObject.name : base.name; } set { if (mGameObject != null) mGameObject.name = value; else base.name = value; } }
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
        public bool active { get { return mGameObject.active; } set { mGameObject.active = value; } }
        public Renderer renderer { get { return mGameObject.GetComponent<Renderer>(); } }
        public Animation animation { get { return mGameObject.GetComponent<Animation>(); } }
        public Collider collider { get { return mGameObject.GetComponent<Collider>(); } }
        public Camera camera { get { return mGameObject.GetComponent<Camera>(); } }
        public Light light { get { return mGameObject.GetComponent<Light>(); } }
        public AudioSource audio { get { return mGameObject.GetComponent<AudioSource>(); } }
        public ParticleEmitter particleEmitter { get { return mGameObject.GetComponent<ParticleEmitter>(); } }

        public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return mGameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return mGameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() where T : Component { return mGameObject.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type) { return mGameObject.GetComponentsInChildren(type); }
        public T[] GetComponentsInChildren<T>() where T : Component { return mGameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return mGameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;
        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (this is MonoBehaviour mb && mb.mAwake && mGameObject != null && mGameObject.mActive && !mGameObject.mPrefab)
                    StandIn.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwake, mStarted;
        internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();
        internal readonly List<StandIn.Invocation> mInvokes = new List<StandIn.Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine) { return StandIn.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object r = StandIn.Invoke(this, methodName, value, out bool found);
            if (r is IEnumerator e) return StandIn.StartCoroutine(this, e, methodName);
            if (!found) Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
        public void StopCoroutine(string methodName) { foreach (Coroutine c in mCoroutines.Where(c => c.mMethod == methodName)) c.mDone = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in mCoroutines.Where(c => c.mStack.Contains(routine))) c.mDone = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.mDone = true; }
        public void StopAllCoroutines() { foreach (Coroutine c in mCoroutines) c.mDone = true; mCoroutines.Clear(); }

        public void Invoke(string methodName, float time) { mInvokes.Add(new StandIn.Invocation(methodName, Time.time + time, -1f)); }
        public void CancelInvoke() { mInvokes.Clear(); }
        public void CancelInvoke(string methodName) { mInvokes.RemoveAll(i => i.Method == methodName); }
        public bool IsInvoking() { return mInvokes.Count > 0; }
        public bool IsInvoking(string methodName) { return mInvokes.Any(i => i.Method == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
