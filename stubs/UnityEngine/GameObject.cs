// Stand-in for the Unity engine (UnityEngine): GameObject (components, activity, tags, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActive = true;
        internal bool mDontDestroy;
        internal bool mPrefab;          // a placeholder asset kept aside: not in the scene, no callbacks
        Transform mTransform;
        string mTag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            mPrefab = prefab;
            mTransform = new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            if (!prefab) StandIn.sObjects.Add(this);
        }

        public Transform transform { get { return mTransform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is taken as a tag here, and null becomes Untagged; Unity rejects a tag not
        /// defined in the project.
        /// </summary>
        public string tag { get { return mTag; } set { mTag = value ?? "Untagged"; } }
        public int layer { get; set; }
        /// <summary>
        /// Internal here, whereas Unity's CompareTag is public.
        /// </summary>
        internal bool CompareTag(string tag) { return mTag == tag; }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        // Unity 3 activity: each object has its own flag; SetActiveRecursively sets a whole branch.
        public bool active { get { return mActive; } set { SetActive(value); } }
        internal bool activeInHierarchy { get { return mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        void SetActive(bool value)
        {
            if (mActive == value || mDestroyed) return;
            mActive = value;
            if (mPrefab) return;
            foreach (Component c in mComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null) continue;
                if (value) StandIn.Wake(mb);
                else
                {
                    mb.StopAllCoroutines();
                    if (mb.enabled && mb.mAwake) StandIn.Call(mb, "OnDisable");
                }
            }
        }
        public void SetActiveRecursively(bool state)
        {
            SetActive(state);
            foreach (Transform child in transform.mChildren.ToArray()) child.gameObject.SetActiveRecursively(state);
        }

        internal Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.mType != null && GetComponent(r.mType) == null) AddComponent(r.mType);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.mGameObject = this;
            mComponents.Add(c);
            if (c is MonoBehaviour mb) StandIn.Wake(mb);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component GetComponent(Type type) { return mComponents.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.mDestroyed); }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return mComponents.FirstOrDefault(c => c.GetType().Name == type && !c.mDestroyed); }
        Component[] GetComponents(Type type) { return mComponents.Where(c => type.IsInstanceOfType(c) && !c.mDestroyed).ToArray(); }

        IEnumerable<GameObject> Branch(bool includeInactive)
        {
            if (!includeInactive && !mActive) yield break;
            yield return this;
            foreach (Transform child in transform.mChildren.ToArray())
                foreach (GameObject g in child.gameObject.Branch(includeInactive)) yield return g;
        }
        public T GetComponentInChildren<T>() where T : Component { return (T)Branch(false).Select(g => g.GetComponent(typeof(T))).FirstOrDefault(c => c != null); }
        internal Component[] GetComponentsInChildren(Type type) { return Branch(false).SelectMany(g => g.GetComponents(type)).ToArray(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
        internal T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return Branch(includeInactive).SelectMany(g => g.GetComponents(typeof(T))).Cast<T>().ToArray(); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (Component c in mComponents.ToArray())
                if (c is MonoBehaviour mb && !mb.mDestroyed) found |= StandIn.Call(mb, methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
                foreach (GameObject root in StandIn.Live().Where(g => g.transform.parent == null && g.name == parts[0]))
                {
                    Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.mActive) return t.gameObject;
                }
                return null;
            }
            return StandIn.Live().FirstOrDefault(g => g.name == name);
        }
        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return StandIn.Live().FirstOrDefault(g => g.mTag == tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return StandIn.Live().Where(g => g.mTag == tag).ToArray(); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
