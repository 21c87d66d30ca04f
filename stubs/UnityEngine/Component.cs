// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour (scripts, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject?.transform; } }
        public override string name { get { return mGameObject != null ? mGameObject.name : base.name; } set { if (mGameObject != null) mGameObject.name = value; else base.name = value; } }
        public bool active { get { return mGameObject.active; } set { mGameObject.active = value; } }
        public Renderer renderer { get { return mGameObject.GetComponent<Renderer>(); } }
        public Animation animation { get { return mGameObject.GetComponent<Animation>(); } }
        public Collider collider { get { return mGameObject.GetComponent<Collider>(); } }

        public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return mGameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return mGameObject.GetComponent(type); }
        internal T GetComponentInChildren<T>() where T : Component { return mGameObject.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type) { return mGameObject.GetComponentsInChildren(type); }
        public T[] GetComponentsInChildren<T>() where T : Component { return mGameObject.GetComponentsInChildren<T>(); }
        internal T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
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

        public Coroutine StartCoroutine(IEnumerator routine) { return StandIn.StartCoroutine(this, routine); }
        internal void StopAllCoroutines() { foreach (Coroutine c in mCoroutines) c.mDone = true; mCoroutines.Clear(); }

        public void Invoke(string methodName, float time) { mInvokes.Add(new StandIn.Invocation(methodName, Time.time + time, -1f)); }
        public void CancelInvoke() { mInvokes.Clear(); }
    }
}
