/*
 * Parses level definitions from an XML document into GrLevelData records and keeps them in a
 * singleton lookup keyed by lowercase level name. A loader callback hands a TextAsset to
 * onLevelDataLoaded, which loads it into the singleton instance; loadPropFile reads xml/levels and
 * parseLevels builds one GrLevelData per level element. Callers then look levels up by name or
 * filter them by comma-separated tags. They can also mark one level as current with
 * setCurrentLevel and read it back through the current-level getters. Every lookup lowercases the
 * name it is given, so names match regardless of case.
 */
using System;
using System.Xml;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Read-only record of one level element's values, built once from XML and then exposed through
/// getters.
/// </summary>
public class GrLevelData
{
    /// <summary>
    /// Each field is read through GrXml with a fallback. Absent entries become empty strings,
    /// except "0" for the level index, null for the lens flare path and false for the night flag.
    /// </summary>
    public GrLevelData(XmlNode node)
    {
        mDisplayName = GrXml.getString(node, "displayname", string.Empty);
        mName = GrXml.getString(node, "name", string.Empty);
        mBGMusic = GrXml.getString(node, "bgmusic", string.Empty);
        mEnvAudio = GrXml.getString(node, "env_audio", string.Empty);
        mLevelIndex = GrXml.getString(node, "levelindex", "0");
        mEnvironmentType = GrXml.getString(node, "environment", string.Empty);
        mIcon = GrXml.getString(node, "icon", string.Empty);
        mLensFlareFilePath = GrXml.getString(node, "lens_flare_path", null);
        mIsNightLevel = GrXml.getBool(node, "night_level", false);

        mTags = new List<string>();

        // The tags element is optional. When present, its inner text is split on commas, so
        // "forest,night" yields two tags, and any whitespace around a comma stays part of the tag.
        if ( node["tags"] != null)
        {
            string[] tag = node["tags"].InnerXml.Split(new char[] { ',' } );
            if (tag.Length > 0)
            {
                for ( int i = 0; i < tag.Length; i++)
                {
                    mTags.Add(tag[i]);
                }
            }
        }
        // Lowercased so later comparisons of the environment type need not care about case; an
        // empty value is left as is.
        if (!string.IsNullOrEmpty(mEnvironmentType))
        {
            mEnvironmentType = mEnvironmentType.ToLower();
        }

        // A per-resolution scene override is looked up first. On a 1280x720 screen the key is
        // scene_1280x720, and only a non-empty value there replaces the default scene name.
        string sizedSceneKey = string.Format("scene_{0}x{1}", Screen.width, Screen.height);

        string sizedScene = GrXml.getString(node, sizedSceneKey, string.Empty);
        
        if (sizedScene != string.Empty)
        {
            mSceneName = sizedScene;
        }
        else
        {
            // Scene names are the same as the level name.
            mSceneName = mName;
        }

        // Boolean.Parse accepts only true or false, in any case, so any other text in level_select
        // throws a FormatException.
        mInLevelSelect = Boolean.Parse(GrXml.getString(node, "level_select", "false"));
        Globals.EGameMode mode;
        // The mode defaults to the FrontEnd name when absent and is converted to the enum through
        // GrUtils.
        string modeString = GrXml.getString(node, "mode", Globals.EGameMode.FrontEnd.ToString());
        GrUtils.stringToEnum<Globals.EGameMode>(modeString, out mode);
        mMode = mode;

    }

    public string getEnvironmentType()
    {
        return mEnvironmentType;
    }

    public string getDisplayName()
    {
        return mDisplayName;
    }

    public string getName()
    {
        return mName;
    }

    public string getBGSound()
    {
        return mBGMusic;
    }

    public string getEnvAudio()
    {
        return mEnvAudio;
    }

    public Globals.EGameMode getGameMode()
    {
        return mMode;
    }

    public bool inLevelSelect()
    {
        return mInLevelSelect;
    }

    public string getLevelIndex()
    {
        return mLevelIndex;
    }

    public string getSceneName()
    {
        return mSceneName;
    }
    
    public List<string> getTagList()
    {
        return mTags;
    }

    public string getIcon()
    {
        return mIcon;
    }

    /// <summary>
    /// Returns true only when every requested tag equals at least one of this level's tags,
    /// ignoring case. For example, level tags {forest, night} with request {Night} give true, and
    /// with {night, snow} give false. An empty request produces an empty result array and so
    /// returns true.
    /// </summary>
    public bool getValidityOfTag(string[] tag)
    {
        bool valid = false;
        bool[] result = new bool[tag.Length];
        for ( int i = 0; i < tag.Length; i++)
        {
            valid = false;
            for ( int j = 0; j < mTags.Count; j++)
            {
                if (tag[i].ToLower() == mTags[j].ToLower())
                    valid = true;
            }
            result[i] = valid;
        }
        valid = true;
        for ( int k = 0; k < result.Length; k++)
        {
            if (!result[k])
                valid = false;
        }
        return valid;
    }

    public string lensFlareFilePath
    {
        get { return mLensFlareFilePath; }
    }

    public bool isNightLevel
    {
        get { return mIsNightLevel; }
    }

    private string mName;               // Internal level name

    private string mSceneName;         // Scene name to use for this level

    private Globals.EGameMode mMode;

    private string mBGMusic;            // Main background music

    private string mEnvAudio;          // Environment audio

    private string mDisplayName;        // Localized display version of name

    private bool mInLevelSelect;        // Is this level available in the level select scene?

    private string mLevelIndex;         // Level Index, used for picking which background to display in level select.

    // Environment Details   
    private string mEnvironmentType;    // For MainGame this tells us which models to load to create the environment

    private List<string> mTags;

    private string mIcon;

    private string mLensFlareFilePath;

    private bool mIsNightLevel;
}

/// <summary>
/// Singleton registry of GrLevelData keyed by lowercase level name, plus the name of the current
/// level.
/// </summary>
public class GrLevelManager : GrSingleton<GrLevelManager>
{
    public enum LevelDifficulty
    {
        Easy = 0,
        Medium = 1,
        Difficult = 2
    }

    public GrLevelManager()
    {
        mLevelDataDict = new Dictionary<string, GrLevelData>();
    }

    /// <summary>
    /// The finalizer empties the dictionary; clear is also public for explicit resets.
    /// </summary>
    ~GrLevelManager()
    {
        clear();
    }

    public void clear()
    {
        if (mLevelDataDict != null)
        {
            mLevelDataDict.Clear();
        }
    }

    /// <summary>
    /// Expects the document root xml to contain a levels element. It returns true whenever parsing
    /// does not throw.
    /// </summary>
    public bool loadPropFile(TextAsset textAsset, string filePath)
    {
        GrXmlReader reader = new GrXmlReader(textAsset, filePath);
        XmlDocument doc = reader.getDoc();

        // Parse out the levels
        parseLevels(doc["xml"]["levels"]);

        return true;
    }

    // Return null if not found
    public GrLevelData getLevelData(string levelName)
    {
        // A null or empty name skips the lookup and falls through to return this initial null.
        GrLevelData data = null;

        if (!String.IsNullOrEmpty(levelName))
        {
            // Return if not found
            if (!mLevelDataDict.TryGetValue(levelName.ToLower(), out data))
            {
                return null;
            }
        }

        return data;
    }

    public string getLevelMusic(string levelName)
    {
        GrLevelData data;

        // Unlike getLevelData, this does not guard the name, so a null name throws on ToLower.
        if (!mLevelDataDict.TryGetValue(levelName.ToLower(), out data))
        {
            return null;
        }

        return data.getBGSound();
    }

    /// <summary>
    /// Stores the name exactly as given; the getters below lowercase it when looking it up.
    /// </summary>
    public void setCurrentLevel(string level)
    {
        mCurrentLevel = level;
    }

    public GrLevelData getCurrentLevelData()
    {
        // The dictionary indexer throws KeyNotFoundException unless setCurrentLevel was given a
        // loaded level name, and a null current level throws on ToLower.
        return mLevelDataDict[mCurrentLevel.ToLower()];
    }

    public string getCurrentLevelIndex()
    {
        return mLevelDataDict[mCurrentLevel.ToLower()].getLevelIndex();
    }

    public List<GrLevelData> getLevelList()
    {
        // Returns a new list, so callers can change it without touching the registry; the order
        // follows the dictionary's enumeration.
        return new List<GrLevelData>(mLevelDataDict.Values);
    }

    /// <summary>
    /// Returns lowercase level keys. A null or empty tag array returns every level; otherwise a
    /// level passes when getValidityOfTag accepts all the given tags. If none pass, every level is
    /// returned instead, so the result is empty only when no levels are loaded.
    /// </summary>
    public List<string> getAllLevelsOfMatchingTag ( string[] tag )
    {
        List<string> levelList = new List<string>(mLevelDataDict.Keys);
        List<string> matchingLevels = new List<string>();

        if (tag == null || tag.Length ==0 )
        {
            // we need to send all if no tag is specified
            for (int i = 0; i < levelList.Count; i++)
            {
                matchingLevels.Add(levelList[i]);
                
            }
            return matchingLevels;
        }
        // find the levels with those tags
        else if (tag.Length > 0)
        {
            for (int i = 0; i < levelList.Count; i++)
            {
                if (mLevelDataDict[levelList[i]].getValidityOfTag(tag))
                {
                    matchingLevels.Add(levelList[i]);
                }
            }
        }

        // if no levels found add any level that exists in the directory,. as I passed the tags from the approaching 
        // stores that means they have that level atleast
        if (matchingLevels.Count == 0)
        {
            for (int i = 0; i < levelList.Count; i++)
            {
                matchingLevels.Add(levelList[i]);
            }
        }
        return matchingLevels;
    }
    /// <summary>
    /// Loader callback that casts the payload to TextAsset and loads it into the instance returned
    /// by getInstance, not necessarily into this object.
    /// </summary>
    public void onLevelDataLoaded(object data, string assetPath)
    {
        TextAsset textAsset = data as TextAsset;
        GrSingleton<GrLevelManager>.getInstance().loadPropFile(textAsset, assetPath);
        
        GrDebug.log("Level data loaded.");
    }

    private void parseLevels(XmlNode node)
    {
        // Walks direct children only; any node not named level, such as a comment, is skipped by
        // the name check.
        for (XmlNode levelNode = node.FirstChild; levelNode != null; levelNode = levelNode.NextSibling)
        {
            if (levelNode.Name == "level")
            {
                GrLevelData levelData = new GrLevelData(levelNode);
                string levelName = levelData.getName().ToLower();

                // Duplicates are reported through GrDebug.assert. The indexer assignment below
                // then replaces the earlier entry instead of throwing as Add would.
                GrDebug.assert(!mLevelDataDict.ContainsKey(levelName), string.Format("Duplicate Level {0} found.", levelName));

                mLevelDataDict[levelName] = levelData;
            }
        }
    }

    /// <summary>
    /// Keys are lowercased level names, and every lookup in this class lowercases before searching.
    /// </summary>
    private Dictionary<string, GrLevelData> mLevelDataDict;
    private string mCurrentLevel;

}
