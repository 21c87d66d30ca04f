/*
 * Runs bundle and asset loading jobs one at a time, in the order they were queued, on a
 * single-instance component. Callers can queue jobs with loadBundle or loadAssetAsync at any time,
 * but none starts until setSystemUpdateFinished switches the manager to Running.
 */
using UnityEngine;
using System.Collections.Generic;

public class BundleManager : MonoBehaviour 
{
	public delegate void LoadCallback(object obj, string assetPath);

	public enum eBundle
	{
		ConfigCore,
		ConfigFrontend,
		ConfigInGame,
		ConfigMission
	}
	
	private enum eState
	{
		WaitingForUpdate,
		Running,
	}
	
	private static BundleManager sInstance = null;
	private List<BundleJob> mJobs;
	private BundleJob mCurrentJob;
	private eState mState;

    private bool mLoadAssetsFromBundles = true;

	void Awake()
	{
		// Only the first instance to wake initializes itself and becomes sInstance; later copies
		// skip Update and OnDestroy.
		if ( sInstance != null )
		{
			return;
		}

		mLoadAssetsFromBundles = true;

		sInstance = this;
		mState = eState.WaitingForUpdate;
		mJobs = new List<BundleJob>();
		mCurrentJob = null;
	}

	void Start () 
	{
		if ( this != sInstance )
		{
			return;
		}
	}

	void OnDestroy()
	{
		if ( this != sInstance )
		{
			return;
		}
		sInstance = null;
	}

	// Update is called once per frame
	void Update () 
	{
		if ( this != sInstance )
		{
			return;
		}
		
		switch ( mState )
		{
		case eState.WaitingForUpdate:
			break;
		case eState.Running:
			processJobs();
			break;
		}
	}

	public void loadAssetAsync(eBundle bundle, string assetPath, LoadCallback loadCallback)
	{
		BundleJobLoadAsset job = new BundleJobLoadAsset(bundle, assetPath, loadCallback);
		mJobs.Add(job);
	}
	
	public void loadBundle(eBundle bundle)
	{
		string bundleName = bundle.ToString();
		addMessage(string.Format("Loading bundle: {0}",bundleName));
		BundleJobLoadBundle job = new BundleJobLoadBundle(bundle);
		mJobs.Add(job);
	}

	public void setSystemUpdateFinished()
	{
		// This may be called only once, because nothing sets the state back to WaitingForUpdate.
		GrDebug.assert(mState == eState.WaitingForUpdate );
		mState = eState.Running;
	}
	
	/// <summary>
	/// The current job counts too, so this stays true until processJobs has seen the last job
	/// finish.
	/// </summary>
	public bool isBusy()
	{
		if ( mCurrentJob != null )
		{
			return true;
		}
		
		if ( mJobs.Count > 0 )
		{
			return true;
		}
		
		return false;
	}

	public static BundleManager instance
	{
		get{ return sInstance; }
	}

	public bool loadAssetsFromBundles
	{
		get{ return mLoadAssetsFromBundles; }
	}

	void addMessage(string text)
	{
		GrConsole console = GrSingleton<GrConsole>.getInstance();
		console.addMessage(GrConsole.eType.Bundle,string.Format("BundleMan: {0}",text));
	}

	void processJobs()
	{
		// A job advances one step per frame: it is started on the frame it is taken from the
		// queue, updated on later frames, and dropped one frame after it finishes.
		if ( ( mCurrentJob == null ) && ( mJobs.Count > 0 ) )
		{
			mCurrentJob = mJobs[0];
			mJobs.RemoveAt(0);
		}
		
		if ( mCurrentJob == null )
		{
			return;
		}
		
		BundleJob.eState state = mCurrentJob.state;
		switch ( state )
		{
		case BundleJob.eState.Idle:
			mCurrentJob.start(this);
			break;
		case BundleJob.eState.Running:
			mCurrentJob.update();
			break;
		case BundleJob.eState.Finished:
			mCurrentJob = null;
			if ( mJobs.Count == 0 )
			{
				addMessage("Finished.");
			}
			break;
		}
	}
	
	public BundleJob CurrentBundleJob
	{
		get{ return mCurrentJob; }
	}
}
