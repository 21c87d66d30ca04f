/*
 * Loads one asset as a queued job and passes it to the caller's callback. When loading from
 * bundles, start launches a loader coroutine and update polls each frame until the asset appears.
 * Otherwise update loads it from Resources on the first call. finish then delivers the asset and
 * marks the job finished.
 */
using UnityEngine;

public class BundleJobLoadAsset : BundleJob 
{
	private BundleJob.eState mState;
	private BundleManager.eBundle mBundle;
	private string mAssetPath;
	private string mFullPath;
	private object mAsset;
	private BundleManager.LoadCallback mLoadCallback;

	public BundleJobLoadAsset(BundleManager.eBundle bundle, string assetPath, BundleManager.LoadCallback loadCallback)
	{
		mAsset = null;
		mBundle = bundle;
		mAssetPath = assetPath;
		mLoadCallback = loadCallback;

		addMessage(string.Format("Created load asset job {0}({1})", assetPath, bundle.ToString()));
	}
	
	public override void start(BundleManager manager)
	{
		addMessage(string.Format("Loading asset {0}...", mAssetPath));
		base.start(manager);

		if (BundleManager.instance.loadAssetsFromBundles)
		{
			// The loader keys the asset by this full path, and update polls with the same string,
			// so the two must match.
			mFullPath = "Assets/Resources/" + mAssetPath;
			manager.StartCoroutine(BundleLoader.LoadAsset(mFullPath, mBundle.ToString() + ".unity3d", null));
		}
	}
	
	public override void update()
	{
		base.update();
		object asset = null;
		if (BundleManager.instance.loadAssetsFromBundles)
		{
			asset = BundleLoader.GetLoadedAsset(mFullPath);
			if ( asset == null )
			{
				return;
			}
		}
		else
		{
			// Resources.Load takes paths without an extension, so "ui/menu.prefab" becomes
			// "ui/menu".
			string assetPath = System.IO.Path.ChangeExtension(mAssetPath, null);
			asset = Resources.Load(assetPath);
		}
		
		finish(asset);
	}

	public string assetPath
	{
		get { return mAssetPath; }
	}

	public BundleManager.eBundle bundle
	{
		get { return mBundle; }
	}
	
	void finish(object asset)
	{
		GrDebug.assert( asset != null, string.Format("Failed to load {0}.",mAssetPath));

		// The last path segment, such as "menu.prefab" from "ui/menu.prefab", labels the memory
		// readouts taken around the callback.
		string[] l_path = mAssetPath.Split('/');
		GrUtils.calcuateAndPrintOutMemory(l_path[l_path.Length-1] + " start ");

		mAsset = asset;
		mLoadCallback(mAsset, mAssetPath);
		setFinished();

		GrUtils.calcuateAndPrintOutMemory(l_path[l_path.Length-1] + " end ");
	}
}
