// Stand-in for the Unity engine (UnityEngine): the base Object (identity, destroyed-is-null, Instantiate, Destroy, Find).
using System;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int sNextId;
        int mId = ++sNextId;
        string mName = "";
        internal bool mDestroyed;

        public virtual string name { get { return mName; } set { mName = value; } }
        /// <summary>
        /// The flags are dropped here; in Unity they hide objects or keep them out of saving and
        /// unloading.
        /// </summary>
        public HideFlags hideFlags { set { } }
        public int GetInstanceID() { return mId; }
        internal void NewId() { mId = ++sNextId; }
        public override int GetHashCode() { return mId; }
        public override bool Equals(object o) { return o is Object other ? this == other : (o == null && mDestroyed); }
        // The game logs objects by their name.
        public override string ToString() { return name; }

        static bool IsNull(Object o) { return (object)o == null || o.mDestroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        internal static void Destroy(Object obj, float t) { if (!IsNull(obj)) StandIn.ScheduleDestroy(obj, t); }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        public static void DestroyImmediate(Object obj) { StandIn.DestroyNow(obj, true); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object marks its whole root as kept here, while Unity only honours root
            // objects and warns for others.
            if (go != null) go.transform.root.gameObject.mDontDestroy = true;
        }

        public static Object Instantiate(Object original) { return StandIn.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return StandIn.Clone(original, position, rotation); }

        public static Object FindObjectOfType(Type type) { return StandIn.FindObjects(type).FirstOrDefault(); }
        // The array is of the asked type, as callers cast it (e.g. `as GameObject[]`).
        public static Object[] FindObjectsOfType(Type type)
        {
            Object[] found = StandIn.FindObjects(type).ToArray();
            Object[] typed = (Object[])Array.CreateInstance(type, found.Length);
            Array.Copy(found, typed, found.Length);
            return typed;
        }
        internal static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        internal static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
    }

    public enum HideFlags { HideAndDontSave = 1 }
}
