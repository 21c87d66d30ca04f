// Stand-in for the MemoryScanner debug tool: lists the textures, sounds, animations and meshes that the live scene objects hold, and this process's heap.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public static class MemoryScanner
{
    public static void ListAll()
    {
        ListAllTextures(true);
        ListAllAudioClips();
        ListAllAnimations();
        ListAllMeshes();
        ListHeapUsage();
    }

    public static void ListAllTextures(bool eachOne)
    {
        IEnumerable<Texture> textures = Object.FindObjectsOfType<Renderer>()
            .SelectMany(r => r.sharedMaterials).Where(m => m != null).Select(m => m.mainTexture);
        Report("Textures", textures, t => t.name + " " + t.width + "x" + t.height, eachOne);
    }

    public static void ListAllAudioClips()
    {
        Report("AudioClips", Object.FindObjectsOfType<AudioSource>().Select(s => s.clip), c => c.name, true);
    }

    public static void ListAllAnimations()
    {
        IEnumerable<AnimationClip> clips = Object.FindObjectsOfType<Animation>()
            .SelectMany(a => a.Cast<AnimationState>()).Select(s => s.clip);
        Report("Animations", clips, c => c.name, true);
    }

    public static void ListAllMeshes()
    {
        IEnumerable<Mesh> meshes = Object.FindObjectsOfType<MeshFilter>().Select(f => f.sharedMesh)
            .Concat(Object.FindObjectsOfType<SkinnedMeshRenderer>().Select(r => r.sharedMesh));
        Report("Meshes", meshes, m => m.name, true);
    }

    public static void ListHeapUsage()
    {
        Debug.Log(string.Format("MemoryScanner: managed heap {0} B, working set {1} B, collections {2}/{3}/{4}",
            GC.GetTotalMemory(false), Process.GetCurrentProcess().WorkingSet64,
            GC.CollectionCount(0), GC.CollectionCount(1), GC.CollectionCount(2)));
    }

    static void Report<T>(string kind, IEnumerable<T> found, Func<T, string> describe, bool eachOne) where T : Object
    {
        List<T> distinct = found.Where(o => o != null).Distinct().ToList();
        Debug.Log("MemoryScanner: " + distinct.Count + " " + kind + " in use");
        if (eachOne)
            foreach (T o in distinct) Debug.Log("MemoryScanner:   " + describe(o));
    }
}
