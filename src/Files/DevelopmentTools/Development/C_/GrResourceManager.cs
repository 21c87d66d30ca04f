/*
 * Preloads Unity Resources by path and serves them from a cache. Callers queue paths with
 * addResource or addResources. update() then loads each queued path once through loadAll and
 * stores the result under its lower-cased path. getResource looks paths up the same way and, on a
 * miss, falls back to an uncached Resources.Load with a warning. clearAll() drops both the cache
 * and the queue and asks Unity to unload assets that are no longer referenced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//-----------------------------------------------------------------------------

public class GrResourceManager : GrSingleton<GrResourceManager>
{
	//-------------------------------------------------------------------------
	// Public Interface
	//-------------------------------------------------------------------------

	#region Public Functions

	public GrResourceManager()
	{
		mResourcesToLoad	= new List<String>();
		mDict				= new Dictionary<string, Entry>();
	}

	//-------------------------------------------------------------------------
	
	~GrResourceManager()
	{
	}

	//-------------------------------------------------------------------------

	public void addResource(string path)
	{
		// Null and empty paths are dropped silently; duplicate paths stay in the queue and are
		// filtered out when loaded.
		if (path == null || path == string.Empty)
		{
			return;
		}

		// We don't want to lower case this path as it is manually supplied,
		// and the path may appear in game.
		mResourcesToLoad.Add(path);
	}

	//-------------------------------------------------------------------------

	public void addResources(string[] paths)
	{
		foreach (string path in paths)
		{
			addResource(path);
		}
	}

	//-------------------------------------------------------------------------

	public void clearAll()
	{
		mDict.Clear();

		mResourcesToLoad.Clear();		
		// Clearing the cache references first lets assets held only by the cache count as unused
		// for UnloadUnusedAssets.
		GrGarbage.instance.collect();

		Resources.UnloadUnusedAssets();
	}

	//-------------------------------------------------------------------------

	public void loadAll()
	{
		foreach (string s in mResourcesToLoad)
		{
			loadResource(s);
		}
		// Every path queued before the call is processed and then discarded, so a path that fails
		// to load is not retried on the next update.
		mResourcesToLoad.Clear();
	}

	//-------------------------------------------------------------------------

	public void update()
	{
		loadAll();
	}

	//-------------------------------------------------------------------------

	public UnityEngine.Object getResource(string path)
	{
		Entry entry;
		string newLowerPath	= path.ToLower();
		// The lookup uses the lower-cased path to match the keys written by loadResource, so
		// "UI/Button" finds an entry loaded as "ui/button".
		if (mDict.TryGetValue(newLowerPath, out entry) == false)
		{		

			GrDebug.warning(string.Format("Resource Manager Warning: Loading resource '{0}' on demand.", path));
			// The on-demand load uses the caller's original casing and is not added to the cache,
			// so every repeated miss reloads the asset and warns again.
			return Resources.Load(path);
		}

		return entry.mResource;
	}
	
	#endregion

	//-------------------------------------------------------------------------
	
	#region Private Functions
	
	private void loadResource(string path)
	{
		string lowerPath = path.ToLower();
		if (mDict.ContainsKey(lowerPath) == true)
		{
			// This file is already loaded.
			return;
		}

		// Loading also uses the lower-cased path rather than the casing the path was queued with.
		UnityEngine.Object resource = Resources.Load(lowerPath);
		GrDebug.assert(resource != null, string.Format("Cannot load resource {0}", path));

		Entry entry		= new Entry();
		entry.mPath		= lowerPath;
		entry.mResource	= resource;

		addMessage(string.Format("Loaded Resource '{0}'.", lowerPath));

		mDict.Add(lowerPath, entry);
	}

	//-------------------------------------------------------------------------

	private void addMessage(string text)
	{
		GrConsole console = GrConsole.instance;
		console.addMessage(GrConsole.eType.Io, "Resource: " + text);
	}

	#endregion

	//-------------------------------------------------------------------------
	// Types
	//-------------------------------------------------------------------------

	private class Entry
	{
		public string mPath;
		public UnityEngine.Object mResource;

		~Entry()
		{
		}
	}

	//-------------------------------------------------------------------------
	// Private Data
	//-------------------------------------------------------------------------
	
	// This is a list of the resources the Resource Manager is to load.

	private List<String> mResourcesToLoad;

	// This is the Resource Database (the main resource assets) - keyed by the path used to load

	private Dictionary<String, Entry> mDict;
}
