/*
 * Reads one tutorial's definition from an XML node into fields, an animal list and an ordered list
 * of GrTutorialElements status steps, then exposes them through read-only properties (only
 * ShowChallenge is writable). The constructor sets defaults and initializeTutorialData overwrites
 * only the tags present, so it must run before addResources, getTotalTargetAnimals or the list
 * accessors are used. GrTutorialManager builds one instance per child of the "tutorials" node and
 * keys it by TutorialName. destroy tears down the elements and leaves both lists null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Class GrTutorialData
/// </summary>
public class GrTutorialData
{
    /// ---------------------------------------
    /// Native XML data variables.
    /// ---------------------------------------
	private string mTutorialName; // tutorial name.
	private string mMissionDescription; // text shown at the beginning of the tutorial
    private string mLevelName; // the level name to load.
    /// <summary>
    /// Not set by the constructor, so it stays null when the on_completion tag is absent; the
    /// manager treats null or empty as "no follow-up tutorial".
    /// </summary>
    private string mOnCompletion; // name of the tutorial to run after completion.
    private string mNextTutorialMission; // mission path used by the tutorial run after completion.
    private Achievements.eType mEarnAchievement;
    private Globals.EGameMode mMode; // for which game mode is this?

	private bool mUpdateChallenge; // update the challenge system at the end of the tutorial
    private bool mShowChallenge; // show the challenge list at the end of the tutorial

    private bool mLoadTutorialScene; // load the front end scene when no tutorial follows this one.
    private bool mShowLoadingScreen;

    /// <summary>
    /// Kept in XML order, which is the order the status messages are stepped through.
    /// </summary>
    private List<GrTutorialElements> mTutorialElements; // contains the entire list of all the status messages for this tutorial.

    /// <summary>
    /// Created only in initializeTutorialData, so it is null until that runs.
    /// </summary>
    private List<TutorialAnimal> mAnimalList;

	private GrPickUpTable mPickUpTable;

	public GrTutorialData()
	{
        mTutorialName = string.Empty;
        mMissionDescription = string.Empty;
        mLevelName = string.Empty;
        mTutorialElements = new List<GrTutorialElements>();
		mMode = Globals.EGameMode.Void;
        mEarnAchievement = Achievements.eType.Invalid;
        mUpdateChallenge = false;
        mShowChallenge = false;
		// Defaults to true, so a tutorial with no follow-up returns to the front end unless the
		// XML sets load_tutorial_scene to false.
		mLoadTutorialScene = true;
        mShowLoadingScreen = true;
	}

	public void initializeTutorialData(XmlNode node)
	{
		if (node["tutorial_name"] != null)
		{
			this.mTutorialName = node["tutorial_name"].InnerXml;
		}
		if (node["mission_description"] != null)
		{
			this.mMissionDescription = node["mission_description"].InnerXml;
		}
		if (node["level"] != null)
		{
			this.mLevelName = node["level"].InnerXml;
		}
		if (node["mode"] != null)
		{
			string mode = node["mode"].InnerXml;
			GrUtils.stringToEnum<Globals.EGameMode>(mode, out mMode);
		}
		if (node["on_completion"] != null)
		{
			this.mOnCompletion = node["on_completion"].InnerXml;
		}
		if (node["show_loading_scree"] != null)
		{
			// bool.Parse throws on anything other than true or false (case-insensitive), unlike
			// the TryParse calls used for the per-message flags.
			this.mShowLoadingScreen = bool.Parse(node["show_loading_scree"].InnerXml);
		}

        // Null when the tag is absent; the manager only looks up a mission when this is non-empty.
        mNextTutorialMission = GrXml.getString(node, "on_completion_mission_path", null);

        if (node["earn_achievement"] != null)
        {
            string attr = node["earn_achievement"].InnerXml;
            // An empty tag keeps the Invalid default instead of attempting an enum conversion.
            if (attr != string.Empty)
            {
                GrUtils.stringToEnum<Achievements.eType>(attr, out mEarnAchievement);
            }
        }

        string pickUpTableName = GrXml.getString(node, "pickup_table", null);
        if (pickUpTableName != null)
        {
            GrPickUpTableManager pickUpManager = GrSingleton<GrMissionTableReader>.instance.getPickUpItemManager();
            mPickUpTable = pickUpManager.getPickUpTable(pickUpTableName);
            // Debug assert only; execution continues with a null table if the name is unknown.
            GrDebug.assert(mPickUpTable != null, string.Format("Cannot find pickup table {0}.", pickUpTableName));
        }

        // Each child of animals becomes one TutorialAnimal; addResources later preloads their game
        // objects.
        XmlNode animalsNode = GrXml.getChild(node, "animals");
        mAnimalList = new List<TutorialAnimal>();
        if (animalsNode != null)
        {
            for (XmlNode child = animalsNode.FirstChild; child != null; child = child.NextSibling) 
            {
                TutorialAnimal animal = new TutorialAnimal();
                if (animal.loadFromXml(child) == false)
                {
                    return;
                }

                mAnimalList.Add(animal);
            }
        }

        if (node["update_challenge"] != null)
        {
            mUpdateChallenge = bool.Parse(node["update_challenge"].InnerXml);
        }
        if (node["load_tutorial_scene"] != null)
        {
            mLoadTutorialScene = bool.Parse(node["load_tutorial_scene"].InnerXml);
        }
		
		for (XmlNode child = node["status_elements"].FirstChild; child != null; child = child.NextSibling)
		{
	
			// Localized once at load time, whereas MissionDescription is localized on every read.
			string message = GrUtils.getLocalizedString(GrXml.getString(child, "message", null));
			Vector2 messagePosition = Vector2.zero;
			string positionString = GrXml.getString(child, "message_position", null);
			if (positionString != null)
			{
				// Format is "x,y" parsed with the invariant culture so '.' is the decimal point on
				// any device locale; "0.5,0.25" gives (0.5, 0.25), ",3" gives (0, 3), and a
				// missing component stays 0.
				string[] array = positionString.Split(new char[] { ',' });
				if (array.Length > 0)
				{
					if (array[0] != string.Empty)
					{
						messagePosition.x = float.Parse(array[0], CultureInfo.InvariantCulture);
					}
					if (array.Length > 1)
					{
						messagePosition.y = float.Parse(array[1], CultureInfo.InvariantCulture);
					}
				}
			}	
			
			///// get the name of the button to attach the status message to.
            string buttonName = GrXml.getString(child, "button", null);

			//// action buttons remain active during this entire status message cycle.  (for messages not attached to a button.)
			bool remainActive = false;
			if (child["remain_active"] != null)
			{
				// TryParse leaves the flag false when the text is not a valid boolean instead of
				// throwing.
				bool.TryParse(child["remain_active"].InnerXml, out remainActive);
			}	
			
			string tempButtonName = string.Empty;
			if (child["target_item"] != null)
			{
				// Passed to the element as its target item, not as its button name.
				tempButtonName = child["target_item"].InnerXml;
			}	

			// -1 when no target_slot tag is present; int.Parse throws on non-integer text. Passed
			// to the element as its equip slot index.
			int targetSlot = -1;
			if (child["target_slot"] != null)
			{
				targetSlot = int.Parse(child["target_slot"].InnerXml);
			}
			
			string scroll = GrXml.getString(child, "scroll_to", null);
			
			string rule = GrXml.getString(child, "rule", null);
			
			GrMeritsManager.MeritType type = GrMeritsManager.MeritType.None;
			if (child["rule_type"] != null)
			{
				string attr = child["rule_type"].InnerXml;
				if (attr != string.Empty)
				{
					// Only KillCount elements are counted by getTotalTargetAnimals.
					GrUtils.stringToEnum<GrMeritsManager.MeritType>(attr, out type);
				}
			}
			
			bool showCursor = GrXml.getBool(child, "show_cursor", false);

			Vector2 cursorOffset = Vector2.zero;
			// Same "x,y" invariant-culture format as message_position.
			string cursorOffsetString = GrXml.getString(child, "cursor_offset", null);
			if (cursorOffsetString != null)
			{
				string[] array = cursorOffsetString.Split(new char[] { ',' });
				if (array.Length > 0)
				{
					if (array[0] != string.Empty)
					{
						cursorOffset.x = float.Parse(array[0], CultureInfo.InvariantCulture);
					}
					if (array.Length > 1)
					{
						cursorOffset.y = float.Parse(array[1], CultureInfo.InvariantCulture);
					}
				}
			}
			
			bool parallelCursor = true;
				
			bool showChallenge = false;
			if (child["show_challenge"] != null)
			{
				bool.TryParse(child["show_challenge"].InnerXml, out showChallenge);
			}
			
			bool saveTutorial = false;
			if (child["save_tutorial"] != null)
			{
				bool.TryParse(child["save_tutorial"].InnerXml, out saveTutorial);
			}

            GrTutorialElements.eAction action;
            // Defaults to "None" when the tag is absent, and an unrecognised name also falls back
            // to None because the conversion result is checked.
            if (GrUtils.stringToEnum<GrTutorialElements.eAction>(GrXml.getString(child, "action", "None"), out action) == false)
            {
                action = GrTutorialElements.eAction.None;
            }

            string actionParam = GrXml.getString(child, "action_param", null);

			string hideButtonString = GrXml.getString(child, "hide_buttons", null);
			string[] invisibleButtons = null;
			if (hideButtonString != null)
			{
				// Split on commas without trimming, so names must be written without spaces; a
				// null array means no list of that kind is stored in the element.
				invisibleButtons = hideButtonString.Split(new char[] { ',' });
			}

			string showButtonString = GrXml.getString(child, "show_buttons", null);
			string[] visibleButtons = null;
			if (showButtonString != null)
			{
				visibleButtons = showButtonString.Split(new char[] { ',' });
			}

			string enableButtonString = GrXml.getString(child, "enable_buttons", null);
			string[] enabledButtons = null;
			if (enableButtonString != null)
			{
				enabledButtons = enableButtonString.Split(new char[] { ',' });
			}

			string disableButtonString = GrXml.getString(child, "disable_buttons", null);
			string[] disabledButtons = null;
			if (disableButtonString != null)
			{
				disabledButtons = disableButtonString.Split(new char[] { ',' });
			}

			// Defaults to 0 when the tag is absent.
			float buttonHoldTime = GrXml.getFloat(child, "button_hold_time", 0f);
			
			GrTutorialElements element = new GrTutorialElements(
				message, 
				messagePosition, 
				buttonName, 
				remainActive, 
				scroll, 
				tempButtonName, 
				type, 
				rule, 
				showCursor, 
				parallelCursor, 
				cursorOffset,
                showChallenge,
                saveTutorial,
                action,
                actionParam,
				visibleButtons,
                invisibleButtons, 
                enabledButtons, 
                disabledButtons,
                buttonHoldTime,
                targetSlot);
            
			mTutorialElements.Add(element);
            
		}
            
	}
	
	public void addResources()
	{
		// Requires initializeTutorialData to have run; each animal's type is mapped to its animal
		// data and that data's game object name is registered with the resource manager.
		foreach (TutorialAnimal animal in mAnimalList)
		{
			GrAnimalData animalData = GrSingleton<GrAnimalFactory>.instance.getAnimalData(animal.type);
			GrSingleton<GrGameObjectFactory>.instance.addToResourceManager(animalData.gameObjectName);
		}
	}
	
	public void destroy()
	{
		// Each element's destroy clears its button dictionary before it is removed from the front
		// of the list.
		if (mTutorialElements != null) {
			while (mTutorialElements.Count > 0) {
				mTutorialElements[0].destroy();
				mTutorialElements.RemoveAt(0);
			}
			mTutorialElements.Clear();
		}

        if (mAnimalList != null)
        {
            mAnimalList.Clear();
        }
        // After this, TutorialElements and animals return null and getTotalTargetAnimals would
        // throw.
        mTutorialElements = null;
        mAnimalList = null;
	}
	
	public string TutorialName
	{
		get { return mTutorialName; }
	}

	public string MissionDescription
	{
		// Localized on each access from the stored key.
		get { return GrUtils.getLocalizedString(mMissionDescription); }
	}

	public string LevelName
	{
		get { return mLevelName; }
	}

	public string nextTutorial
	{
        get { return mOnCompletion; }
    }

	public string nextTutorialMission
	{
        get { return mNextTutorialMission; }
    }
	
	public Globals.EGameMode Mode
	{
        get { return mMode; }
	}

    public List<TutorialAnimal> animals
    {
        get { return mAnimalList; }
    }
    
	public bool UpdateChallenge
	{
		get { return mUpdateChallenge; }
	}

    public bool ShowChallenge
    {
        get { return mShowChallenge; }
        // The only writable setting; initializeTutorialData leaves it false.
        set { mShowChallenge = value; }
    }

    public bool LoadTutorialScene
    {
        get { return mLoadTutorialScene; }
    }

    public bool ShowLoadingScreen
    {
        get { return mShowLoadingScreen; }
    }
	
	public GrPickUpTable pickUpTable
	{
		get { return this.mPickUpTable; }
	}

    public Achievements.eType EarnAchievement
    {
        get { return mEarnAchievement; }
    }

	public List<GrTutorialElements> TutorialElements
	{
		get { return mTutorialElements; }
	}

	/// <summary>
	/// Counts status elements whose rule type is KillCount; e.g. three kill-count steps and two
	/// others give 3.
	/// </summary>
	public int getTotalTargetAnimals()
	{
        int count = 0;
        for (int i = 0; i < mTutorialElements.Count; i++)
        {
            if (mTutorialElements[i].RuleType == GrMeritsManager.MeritType.KillCount)
            {
                count++;
            }
        }
		return count;
	}
}
