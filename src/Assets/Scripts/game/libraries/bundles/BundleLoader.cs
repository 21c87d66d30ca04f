using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Loads asset bundles and their assets; a bundle's assets are the files under Assets/Resources that their paths name.
public static class BundleLoader
{
	const string kResourcesPrefix = "Assets/Resources/";

	static HashSet<string> sLoadedBundles = new HashSet<string>();
	static Dictionary<string, Object> sLoadedAssets = new Dictionary<string, Object>();

	public static IEnumerator LoadBundle(string bundleName)
	{
		sLoadedBundles.Add(bundleName);
		yield break;
	}

	public static bool IsBundleLoaded(string bundleName)
	{
		return sLoadedBundles.Contains(bundleName);
	}

	// Loads fullPath ("Assets/Resources/...", a text asset unless a type is given) from its bundle.
	public static IEnumerator LoadAsset(string fullPath, string bundleName, System.Type type)
	{
		sLoadedBundles.Add(bundleName);
		string path = fullPath.StartsWith(kResourcesPrefix) ? fullPath.Substring(kResourcesPrefix.Length) : fullPath;
		Object asset = Resources.Load(System.IO.Path.ChangeExtension(path, null), type ?? typeof(TextAsset));
		if (asset == null)
		{
			Debug.LogError(string.Format("BundleLoader: {0} not found in {1}.", fullPath, bundleName));
			yield break;
		}
		sLoadedAssets[fullPath] = asset;
	}

	public static Object GetLoadedAsset(string fullPath)
	{
		Object asset;
		sLoadedAssets.TryGetValue(fullPath, out asset);
		return asset;
	}
}
