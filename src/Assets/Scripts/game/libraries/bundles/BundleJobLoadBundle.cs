/*
 * Loads a whole bundle file as one queued job. start launches the loader coroutine, and update
 * polls each frame until the loader reports the bundle loaded, then marks the job finished.
 */
using UnityEngine;

public class BundleJobLoadBundle : BundleJob 
{
	private BundleJob.eState mState;
	private BundleManager.eBundle mBundle;
	private string mBundleName;

	public BundleJobLoadBundle(BundleManager.eBundle bundle)
	{
		mBundle = bundle;
		// ConfigCore becomes "ConfigCore.unity3d", the same name BundleJobLoadAsset passes when
		// loading assets from that bundle.
		mBundleName = mBundle.ToString() + ".unity3d";
	}
	
	public override void start(BundleManager manager)
	{
		GrUtils.calcuateAndPrintOutMemory(mBundleName + " loading Start ");
		addMessage(string.Format("Loading Bundle {0}...", mBundleName));
		base.start(manager);
		manager.StartCoroutine(BundleLoader.LoadBundle(mBundleName));
	}
	
	public override void update()
	{
		base.update();
		bool loaded = BundleLoader.IsBundleLoaded(mBundleName);
		if ( !loaded )
		{
			return;
		}

		GrUtils.calcuateAndPrintOutMemory(mBundleName + " loading Finished ");
		setFinished();
	}
	
	public BundleManager.eBundle bundle
	{
		get { return mBundle; }
	}
}
