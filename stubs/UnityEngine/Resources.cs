// Stand-in for the Unity engine (UnityEngine): Resources (text assets from StandIn.ResourcesRoot, blank placeholders for art) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] mBytes = new byte[0];
        public TextAsset() { }
        internal TextAsset(string name, byte[] bytes) { this.name = name; mBytes = bytes; }
        public byte[] bytes { get { return mBytes; } }
        public string text { get { return new UTF8Encoding(false).GetString(mBytes).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance.FullName;
            if (sLoaded.TryGetValue(key, out Object o) && o) return o;
            string file = FindFile(path);
            if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                o = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
            else if (systemTypeInstance == typeof(TextAsset))
                return null;
            else
            {
                o = Placeholder(Path.GetFileName(path), systemTypeInstance);
                Debug.Log("Resources.Load: '" + path + "' is not shipped; a blank " + o.GetType().Name + " stands in for it.");
            }
            return sLoaded[key] = o;
        }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(StandIn.ResourcesRoot, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir).Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), systemTypeInstance))
                .Where(x => x != null).ToArray();
        }
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { mDone = true }; }

        static string FindFile(string path)
        {
            string full = Path.Combine(StandIn.ResourcesRoot, path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"))
                .OrderBy(f => f).FirstOrDefault();
        }
        // The art is not shipped: a blank object of the asked type, kept aside from the scene.
        static Object Placeholder(string name, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject g = new GameObject(name, true);
                if (type == typeof(Object) || type == typeof(GameObject)) return g;
                return type == typeof(Transform) ? g.transform : type.IsAbstract ? null : g.AddComponent(type);
            }
            Object o;
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { o = (Object)RuntimeHelpers.GetUninitializedObject(type); }
            o.name = name;
            return o;
        }
        internal static void Reset() { sLoaded.Clear(); }
    }
}
