// Stand-in for the Unity engine (UnityEngine): StandIn, the host's control of the engine (frame loop, scripts, logging).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        static string sDataPath = Path.Combine(Path.GetTempPath(), "standin-data");
        public static string ResourcesRoot { internal get; set; } = "Resources";
        public static string DataPath
        {
            internal get { Directory.CreateDirectory(sDataPath); return sDataPath; }
            set { sDataPath = value; }
        }
        public static bool QuitRequested { get; set; }
        public static event Action<string, string, LogType> Log;

        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        static readonly List<Coroutine> sRunning = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> sDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();
        static int sLogDepth;
        static float sFixed;

        internal sealed class Invocation
        {
            public readonly string Method;
            public float Due;
            public readonly float Repeat;
            public Invocation(string method, float due, float repeat) { Method = method; Due = due; Repeat = repeat; }
        }

        // One frame: Start, Update, coroutines, Invokes, animations and sounds, LateUpdate, OnGUI, level loads, destroys.
        public static void Frame(float dt)
        {
            Time.Advance(dt);
            MonoBehaviour[] scripts = Scripts();
            foreach (MonoBehaviour mb in scripts)
                if (Runs(mb) && !mb.mStarted) { mb.mStarted = true; Call(mb, "Start"); }
            for (sFixed += Math.Min(Time.deltaTime, 1f / 3f); sFixed >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f; sFixed -= Time.fixedDeltaTime)
                Each(scripts, "FixedUpdate");
            Each(scripts, "Update");
            RunCoroutines();
            foreach (MonoBehaviour mb in scripts) RunInvokes(mb);
            // Sounds play in real time; animations, in the game's (scaled) time.
            foreach (Component c in Live().SelectMany(g => g.mComponents).ToArray())
                if (c is Animation a) a.Advance(Time.deltaTime); else if (c is AudioSource s) s.Advance(dt);
            Each(scripts, "LateUpdate");
            Each(scripts, "OnGUI");
            Application.RunLevelLoads();
            foreach (var d in sDestroys.ToArray())
                if (d.Value <= Time.time) { sDestroys.Remove(d); DestroyNow(d.Key, true); }
        }

        public static void Reset()
        {
            foreach (GameObject g in sObjects.ToArray()) if (g.transform.parent == null) DestroyNow(g, true);
            foreach (GameObject g in sObjects.ToArray()) Forget(g);
            sObjects.Clear();
            sRunning.Clear();
            sDestroys.Clear();
            sFixed = 0f;
            Resources.Reset();
            Time.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            AInAppPurchase.TestOnlyNextPurchaseSucceeds = false;
            QuitRequested = false;
        }
        static void Forget(GameObject g)
        {
            g.mDestroyed = true;
            foreach (Component c in g.mComponents) c.mDestroyed = true;
        }

        static MonoBehaviour[] Scripts()
        {
            return sObjects.ToArray().SelectMany(g => g.mComponents.OfType<MonoBehaviour>()).ToArray();
        }
        static bool Runs(MonoBehaviour mb)
        {
            GameObject g = mb.mGameObject;
            return !mb.mDestroyed && mb.mAwake && mb.enabled && g != null && g.mActive && !g.mDestroyed && !g.mPrefab;
        }
        static void Each(MonoBehaviour[] scripts, string callback)
        {
            foreach (MonoBehaviour mb in scripts) if (Runs(mb) && mb.mStarted) Call(mb, callback);
        }
        internal static IEnumerable<GameObject> Live() { return sObjects.Where(g => g.mActive && !g.mDestroyed).ToArray(); }
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (type == typeof(GameObject)) return Live();
            return Live().SelectMany(g => g.mComponents).Where(c => type.IsInstanceOfType(c) && !c.mDestroyed);
        }

        // Script callbacks, found by name as the engine does.
        // Without an argument only a method without parameters; with one, preferably the method taking it.
        static MethodInfo Method(Type type, string name, bool withArg)
        {
            if (sMethods.TryGetValue((type, name + withArg), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= (withArg ? 1 : 0) && !x.IsGenericMethodDefinition)
                     .OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            return sMethods[(type, name + withArg)] = m;
        }
        internal static object Invoke(MonoBehaviour mb, string name, object arg, out bool found)
        {
            MethodInfo m = Method(mb.GetType(), name, arg != null);
            found = m != null;
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg };
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }
        internal static bool Call(MonoBehaviour mb, string name, object arg = null)
        {
            object r = Invoke(mb, name, arg, out bool found);
            if (r is IEnumerator e && !mb.mDestroyed) StartCoroutine(mb, e);
            return found;
        }
        // Awake (once) and OnEnable, when the script's object is in the scene and active.
        internal static void Wake(MonoBehaviour mb)
        {
            GameObject g = mb.mGameObject;
            if (mb.mDestroyed || g == null || !g.mActive || g.mPrefab || g.mDestroyed) return;
            if (!mb.mAwake) { mb.mAwake = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.mDestroyed && g.mActive) Call(mb, "OnEnable");
        }
        internal static void Broadcast(string callback, object arg)
        {
            foreach (MonoBehaviour mb in Scripts()) if (Runs(mb)) Call(mb, callback, arg);
        }

        // Coroutines.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { mOwner = owner };
            if (routine == null) { co.mDone = true; return co; }
            co.mStack.Push(routine);
            owner.mCoroutines.Add(co);
            sRunning.Add(co);
            Step(co);
            return co;
        }
        static void Step(Coroutine co)
        {
            while (!co.mDone)
            {
                IEnumerator top = co.mStack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); moved = false; co.mStack.Clear(); }
                if (!moved)
                {
                    if (co.mStack.Count > 0) co.mStack.Pop();
                    if (co.mStack.Count == 0) { co.mDone = true; co.mOwner.mCoroutines.Remove(co); }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested) { co.mStack.Push(nested); continue; }
                co.mWait = cur;
                co.mWaitUntil = Time.time + (cur is WaitForSeconds w ? w.mSeconds : 0f);
                co.mFrame = Time.frameCount;
                return;
            }
        }
        static bool Ready(Coroutine co)
        {
            object w = co.mWait;
            if (Time.frameCount <= co.mFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.mWaitUntil;
            if (w is Coroutine c) return c.mDone;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WWW www) return www.isDone;
            return true;
        }
        static void RunCoroutines()
        {
            foreach (Coroutine co in sRunning.ToArray())
            {
                GameObject g = co.mOwner.mGameObject;
                if (co.mDone || co.mOwner.mDestroyed || g == null || g.mDestroyed || !g.mActive)
                {
                    co.mDone = true;
                    sRunning.Remove(co);
                    co.mOwner.mCoroutines.Remove(co);
                    continue;
                }
                if (Ready(co)) Step(co);
            }
        }
        static void RunInvokes(MonoBehaviour mb)
        {
            GameObject g = mb.mGameObject;
            if (mb.mInvokes.Count == 0 || mb.mDestroyed || g == null || g.mDestroyed || !g.mActive || g.mPrefab) return;
            foreach (Invocation i in mb.mInvokes.ToArray())
            {
                if (i.Due > Time.time || !mb.mInvokes.Contains(i)) continue;
                if (i.Repeat > 0f) i.Due += i.Repeat; else if (i.Repeat == 0f) i.Due = Time.time + 0.0001f; else mb.mInvokes.Remove(i);
                if (!Call(mb, i.Method)) Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + i.Method + " couldn't be called.");
            }
        }

        // Destroying.
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            sDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }
        internal static void DestroyNow(Object obj, bool callbacks)
        {
            if ((object)obj == null || obj.mDestroyed) return;
            if (obj is GameObject g)
            {
                foreach (Transform child in g.transform.mChildren.ToArray()) DestroyNow(child.gameObject, callbacks);
                foreach (Component c in g.mComponents.ToArray()) if (!(c is Transform)) DestroyNow(c, callbacks);
                g.mDestroyed = true;
                g.transform.mDestroyed = true;
                g.transform.mParent?.mChildren.Remove(g.transform);
                sObjects.Remove(g);
                return;
            }
            if (obj is Transform t) { DestroyNow(t.gameObject, callbacks); return; }
            if (obj is MonoBehaviour mb && mb.mAwake && callbacks)
            {
                if (mb.enabled && mb.mGameObject.mActive) Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
                mb.StopAllCoroutines();
            }
            obj.mDestroyed = true;
            (obj as Component)?.mGameObject?.mComponents.Remove((Component)obj);
        }

        // A branch put under a prefab template leaves the scene with it.
        internal static void SetAside(GameObject g)
        {
            g.mPrefab = true;
            sObjects.Remove(g);
            foreach (Transform child in g.transform.mChildren) SetAside(child.gameObject);
        }

        // Instantiate: a copy of the object's branch, references inside it remapped to the copy.
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Objects outside any GameObject are copied shallowly here, so reference-typed
                // fields such as arrays and lists are shared with the original, unlike Unity,
                // whose Instantiate gives the copy its own serialized data.
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.NewId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyBranch(source, null, map);
            root.name = source.name + "(Clone)";
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            foreach (Object o in map.Values.ToArray())
                if (o is MonoBehaviour mb) Wake(mb);
            return map[original];
        }
        static GameObject CopyBranch(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            g.mActive = src.mActive;
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            if (parent != null) { g.transform.mParent = parent; parent.mChildren.Add(g.transform); }
            foreach (Component c in src.mComponents)
            {
                if (c is Transform || c.mDestroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.mGameObject = g;
                g.mComponents.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.mChildren) CopyBranch(child.gameObject, g.transform, map);
            return g;
        }
        // An engine component is copied whole; a script, as the engine serializes it: its public fields
        // (not [NonSerialized], delegates or dictionaries); its other fields keep the copy's own initial values.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst).enabled = b.enabled;
            bool script = src is MonoBehaviour;
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!script || f.IsPublic && !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !typeof(IDictionary).IsAssignableFrom(f.FieldType))
                        f.SetValue(dst, Remap(f.GetValue(src), map));
        }
        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : v;
            if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)
                && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in l) copy.Add(Remap(e, map));
                return copy;
            }
            // A List<int> field, for example, comes back as the very same list, so changing it on
            // the clone changes the original too.
            return v;
        }

        // Logging: each line to the host and to the game's registered callback.
        internal static void Emit(string message, LogType type, string stackTrace = null)
        {
            if (sLogDepth > 4) return;
            sLogDepth++;
            try
            {
                stackTrace = stackTrace ?? new System.Diagnostics.StackTrace(2, false).ToString();
                Log?.Invoke(message, stackTrace, type);
                Application.sLogCallback?.Invoke(message, stackTrace, type);
            }
            finally { sLogDepth--; }
        }
    }
}
