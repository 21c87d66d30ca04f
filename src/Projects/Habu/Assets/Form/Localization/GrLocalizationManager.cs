/*
 * Singleton that maps file names to loaded GrLocalizationFile objects and resolves "name:key"
 * strings against them. Files arrive through onDataLoaded, and a later file with the same name
 * replaces the earlier one. setLanguage asks the BundleManager to reload every registered file
 * asynchronously; onDataReloaded counts the returns and raises localizationChangedEvent once all
 * have arrived. toggleTestMode raises the event at once, because starring happens at lookup time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GrLocalizationManager : GrSingleton<GrLocalizationManager>
{
	#region Public
	
	public delegate void OnLocalizationChanged();
	public event OnLocalizationChanged localizationChangedEvent;
	
	public GrLocalizationManager()
	{
		mCurrentLanguage = Application.systemLanguage;
		mDefaultLanguage = SystemLanguage.English;
		mTestMode = false;
		mPrintErrorsToString = true;
        
        // An unrecognized system language falls back to English.
        if (mCurrentLanguage == SystemLanguage.Unknown)
        {
            mCurrentLanguage = mDefaultLanguage;
        }
		
		// construct the database
		mDict = new Dictionary<string, GrLocalizationFile>();
	}

	// split chars
	private static char[] kSplitChars = new char[]{':'};

	// dtor
	~GrLocalizationManager()
	{
	}

	// New data arrived from the Bundle Manager
	public void onDataLoaded(System.Object data, String assetPath)
	{
		GrDebug.assert(data != null);
		
		// finished: de-serialize and make it the current data
		TextAsset assetData = data as TextAsset;
		GrLocalizationFile locFile = new GrLocalizationFile(this);
		// A failed load is dropped, and any file already registered under that name stays.
		if(!locFile.load(assetData, assetPath))
		{
			return;
		}

		// Files are keyed by the name attribute of their root tag, not by asset path.
		if(mDict.ContainsKey(locFile.name))
		{
			mDict[locFile.name] = locFile;
		}
		else
		{
			mDict.Add(locFile.name, locFile);
		}
	}

	public string localize(string key)
	{
		// Exactly one colon is required: "menu:play" looks up key play in file menu, while "play"
		// or "a:b:c" is rejected as invalid format.
		string[] keySplit = key.Split(kSplitChars);
		if(keySplit.Length != 2) // invalid format
		{
            addError(string.Format("Expected key format name:key, but got {0}", key));
			return getInvalidKeyFormatText(key);
		}
		
		// get the file
		GrLocalizationFile locFile;
		string name = keySplit[0];
		if(!mDict.TryGetValue(name, out locFile))
		{
			// Unlike a bad format, a missing file or key is not posted to the console; it only
			// shapes the returned text.
			return getFileNotFoundText(key, name);
		}
		
		// get the key
		string _key = keySplit[1];
		string ret = locFile.localize(_key);
		if(string.IsNullOrEmpty(ret))
		{
			return getKeyNotFoundText(key);
		}

	    return ret;
	}
	
	public bool setLanguage(string language)
	{
		SystemLanguage lang;

		// "keys" selects SystemLanguage.Unknown; any other string must parse, ignoring case, as a
		// SystemLanguage name, or nothing changes and false is returned.
		if (language == "keys")
        {
            lang = SystemLanguage.Unknown;
        }
		else if (!GrUtils.stringToEnum<SystemLanguage>(language, out lang))
		{
			return false;
		}
		
		mCurrentLanguage = lang;
		reload();

		return true;
	}
	
	public bool isFileLoaded(string fileName)
	{
		return mDict.ContainsKey(fileName);
	}

    public void addError(string text)
    {
        GrConsole console = GrSingleton<GrConsole>.getInstance();
        console.addMessage(GrConsole.eType.Error, "Localization: " + text);
    }

    public void addMessage(string text)
    {
        GrConsole console = GrSingleton<GrConsole>.getInstance();
        console.addMessage(GrConsole.eType.Localization, "Localization: " + text);
    }
	
	public void toggleTestMode()
	{
		mTestMode = !mTestMode;
		
		runChangedEvent();
	}
	
	public SystemLanguage currentLanguage
	{
		get { return mCurrentLanguage; }
	}
	
	public SystemLanguage defaultLanguage
	{
		get { return mDefaultLanguage; }
	}
	
	public bool isTesting
	{
		get { return mTestMode; }
	}
	
	public bool printErrorsToString
	{
		get { return mPrintErrorsToString; }
		set { mPrintErrorsToString = value; }
	}
	
	private string getInvalidKeyFormatText(string key)
	{
		// With printErrorsToString off, each error text becomes an empty string, so the failure
		// shows as blank text.
		return (printErrorsToString) ? string.Format("KEY '{0}'\nINVALID FORMAT", key) : string.Empty;
	}
	
	private string getFileNotFoundText(string key, string name)
	{
		// key not found
		return (printErrorsToString) ? string.Format("KEY '{0}'\nNAMESPACE {1} NOT FOUND", key, name) : string.Empty;
	}
	
	private string getKeyNotFoundText(string key)
	{
		return (printErrorsToString) ? string.Format("KEY '{0}'\nNOT FOUND", key) : string.Empty;
	}

	#endregion
	
	#region private
	
	private void reload()
	{
		// The count restarts at zero and each returned file adds one; with three files registered,
		// the event fires on the third return.
		mReloadFileCount = 0;
		BundleManager bm = BundleManager.instance;
		foreach(KeyValuePair<string, GrLocalizationFile> kvp in mDict)
		{
			GrLocalizationFile locFile = kvp.Value;
			bm.loadAssetAsync(BundleManager.eBundle.ConfigCore, locFile.assetPath, onDataReloaded);
		}
	}
	
	private void onDataReloaded(System.Object data, String assetPath)
	{
		GrDebug.assert(data != null);
		
		TextAsset assetData = data as TextAsset;
		foreach(KeyValuePair<string, GrLocalizationFile> kvp in mDict)
		{
			GrLocalizationFile locFile = kvp.Value;
			// A returned asset is matched to its file by asset path; an unmatched path adds
			// nothing to the count.
			if(locFile.assetPath == assetPath)
			{
				locFile.load(assetData, assetPath);
				mReloadFileCount++;
				break;
			}
		}
		
		if(mReloadFileCount == mDict.Count)
		{
			runChangedEvent();
		}
	}
	
	private void runChangedEvent()
	{
		// The event is null when nothing has subscribed.
		if(localizationChangedEvent != null)
		{
			localizationChangedEvent();
		}
	}

	#endregion
	
	#region Private attributes
	
	Dictionary<string, GrLocalizationFile> mDict;
	SystemLanguage mCurrentLanguage;
	SystemLanguage mDefaultLanguage;
	
	int mReloadFileCount;
	bool mTestMode;
	bool mPrintErrorsToString;

	#endregion
}
