// Stand-in for the Unity engine (UnityEngine): Resources (text assets from StandIn.ResourcesRoot, blank placeholders for art) and TextAsset.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] mBytes;
        internal TextAsset(string name, byte[] bytes) { this.name = name; mBytes = bytes; }
        public byte[] bytes { get { return mBytes; } }
        public string text { get { return new UTF8Encoding(false).GetString(mBytes).TrimStart('\uFEFF'); } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, List<Object>> sLoaded = new Dictionary<string, List<Object>>();

        // An untyped load is asked for the type the caller casts it to (castclass/isinst right after the call).
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Object Load(string path) { return Load(path, CastAfterCall(new StackFrame(1)) ?? typeof(Object)); }
        static Type CastAfterCall(StackFrame frame)
        {
            try
            {
                MethodBase m = frame.GetMethod();
                byte[] il = m?.GetMethodBody()?.GetILAsByteArray();
                for (int i = Math.Max(frame.GetILOffset(), 0); il != null && i + 10 <= il.Length; i++)
                {
                    if (il[i] != 0x28 || !IsLoad(m, BitConverter.ToInt32(il, i + 1))) continue;
                    if (il[i + 5] != 0x74 && il[i + 5] != 0x75) return null;
                    Type t = m.Module.ResolveType(BitConverter.ToInt32(il, i + 6), m.DeclaringType?.GetGenericArguments(), m.IsGenericMethod ? m.GetGenericArguments() : null);
                    return typeof(Object).IsAssignableFrom(t) ? t : null;
                }
            }
            catch (Exception) { }
            return null;
        }
        static bool IsLoad(MethodBase caller, int token)
        {
            try { MethodBase m = caller.Module.ResolveMethod(token); return m.DeclaringType == typeof(Resources) && m.Name == "Load" && m.GetParameters().Length == 1; }
            catch (Exception) { return false; }
        }
        public static Object Load(string path, Type systemTypeInstance)
        {
            // One asset per path and type: every load of a path gets the same object, as from an asset bundle.
            if (!sLoaded.TryGetValue(path, out List<Object> loaded)) sLoaded[path] = loaded = new List<Object>();
            Object o = loaded.FirstOrDefault(x => x && systemTypeInstance.IsInstanceOfType(x));
            if (o != null) return o;
            string file = FindFile(path);
            // Only a missing TextAsset gives null, as in Unity; any other missing asset yields a
            // blank object here where Unity returns null.
            if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                o = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
            else if (systemTypeInstance == typeof(TextAsset))
                return null;
            else
            {
                o = Placeholder(Path.GetFileName(path), systemTypeInstance);
                Debug.Log("Resources.Load: '" + path + "' is not shipped; a blank " + o.GetType().Name + " stands in for it.");
            }
            if (o != null) loaded.Add(o);
            return o;
        }
        /// <summary>
        /// Does nothing here; Unity frees the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// Done at once with nothing freed here, unlike Unity, which unloads assets that nothing
        /// references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { mDone = true }; }

        // The file at that path with any extension; names match regardless of case where no exact match exists.
        static string FindFile(string path)
        {
            string dir = StandIn.ResourcesRoot;
            string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length - 1 && dir != null; i++)
                dir = Match(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], parts[i], Path.GetFileName);
            if (dir == null || !Directory.Exists(dir) || parts.Length == 0) return null;
            return Match(Directory.GetFiles(dir), parts[parts.Length - 1], Path.GetFileNameWithoutExtension);
        }
        static string Match(string[] paths, string name, Func<string, string> key)
        {
            Array.Sort(paths, StringComparer.Ordinal);
            return paths.FirstOrDefault(p => key(p) == name) ?? paths.FirstOrDefault(p => string.Equals(key(p), name, StringComparison.OrdinalIgnoreCase));
        }
        // The art is not shipped: a blank object of the asked type, kept aside from the scene.
        // A prefab's object carries a renderer, as art the game shows and hides does.
        static Object Placeholder(string name, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject g = new GameObject(name, true);
                g.AddComponent<MeshRenderer>();
                if (type == typeof(Object) || type == typeof(GameObject)) return g;
                return type == typeof(Transform) ? g.transform : type.IsAbstract ? null : g.AddComponent(type);
            }
            Object o = null;
            foreach (ConstructorInfo c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(c => c.GetParameters().Length))
            {
                try { o = (Object)c.Invoke(c.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray()); break; }
                catch (TargetInvocationException) { }
            }
            o = o ?? (Object)RuntimeHelpers.GetUninitializedObject(type);
            o.name = name;
            return o;
        }
        internal static void Reset()
        {
            foreach (Object o in sLoaded.Values.SelectMany(l => l)) StandIn.DestroyNow(o, false);
            sLoaded.Clear();
        }
    }
}
