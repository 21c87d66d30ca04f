// Stand-in for the asset bundle loader (BundleLoader): no .unity3d bundles here; the game's bundles hold only config texts, read from the Resources folder under their path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class BundleLoader
{
    const string ResourcesPrefix = "Assets/Resources/";
    static readonly HashSet<string> sBundles = new HashSet<string>();
    static readonly Dictionary<string, object> sAssets = new Dictionary<string, object>();

    public static IEnumerator LoadBundle(string bundleName)
    {
        sBundles.Add(bundleName);
        yield break;
    }

    public static bool IsBundleLoaded(string bundleName) { return sBundles.Contains(bundleName); }

    // fullPath: "Assets/Resources/<path>.<ext>", read as the text asset Resources.Load("<path>"); one not there stays not loaded, as in a bundle without it.
    public static IEnumerator LoadAsset(string fullPath, string bundleName, Action<object> onLoaded)
    {
        string path = fullPath.StartsWith(ResourcesPrefix) ? fullPath.Substring(ResourcesPrefix.Length) : fullPath;
        object asset = Resources.Load(Path.ChangeExtension(path, null), typeof(TextAsset));
        if (asset != null)
            sAssets[fullPath] = asset;
        else
            Debug.LogError("BundleLoader: " + fullPath + " not found (bundle " + bundleName + ")");
        if (onLoaded != null)
            onLoaded(asset);
        yield break;
    }

    public static object GetLoadedAsset(string fullPath)
    {
        object asset;
        return sAssets.TryGetValue(fullPath, out asset) ? asset : null;
    }
}
