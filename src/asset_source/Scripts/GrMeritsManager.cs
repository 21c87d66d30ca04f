/*
 * Owns one per-type merit manager for each merit category except None, and moves the player's
 * merit progress between those managers and a versioned XML save file. Loading parses the file,
 * empties every manager, then fetches each saved merit from its type's reader, restores its saved
 * state when the master definition also knows the name, and files it by the merit's own type. Game
 * events enter through updatePlayerMerit, which asks the type's manager to check completion for
 * each matching definition. Saving writes every manager's save string under the Version 2 header
 * that loading requires.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using System.Xml;

public class GrMeritsManager : GrSingleton< GrMeritsManager >
{
	/// <summary>
	/// Keyed by MeritType; the constructor registers eight entries, one per value except None, so
	/// any lookup with None throws KeyNotFoundException.
	/// </summary>
	private Dictionary< MeritType, GrMeritManagerBase > mMeritManagers;

	/// <summary>
	/// When one of these flags is true, updatePlayerMerit skips that type's branch and processes
	/// nothing for it; resetMeritManager clears all six. Tutorial and WaveCompletion have no flag
	/// and are always processed.
	/// </summary>
	private bool mMissionCompletionMeritsActivated;
	private bool mKillCountCompletionActivated;
	private bool mPlayerLevelMeritsActivated;
	private bool mPickUpMeritActivated;
	private bool mPurchaseCategoryActivated;
	private bool mConsumableMeritActivated;
	
	/// <summary>
	/// Both start true. The GC flag lets sendAchievementsOnPlayerLogIn force-post every manager
	/// once and is then cleared; the OF flag is only read and written through its property here.
	/// </summary>
	private bool mForceUpdateOF = true;
	private bool mForceUpdateGC = true;

	public enum MeritType
	{
		KillCount,
		MissionCompletion,
		PlayerLevel,
		WeaponPurchase,
		PickUp,
		Consumable,
		Tutorial,
		WaveCompletion,
		None,
	}
	
	public GrMeritsManager()
	{
		GrKillCountMeritManager killCountMeritManager = new GrKillCountMeritManager();
		GrMissionCompletionMeritManager missionCompletionMerits = new GrMissionCompletionMeritManager();
		GrPlayerLevelMeritManager playerLevelManager = new GrPlayerLevelMeritManager();
		GrPurchaseCategoryMeritManager purchaseCategoryMeritManager = new GrPurchaseCategoryMeritManager();
		GrPickUpMeritManager pickUpItems = new GrPickUpMeritManager();
		GrConsumableMeritManager consumeItems = new GrConsumableMeritManager();
		GrTutorialCompletionMeritManager tutorial = new GrTutorialCompletionMeritManager();
		GrWaveCompletionMeritManager waveCompletion = new GrWaveCompletionMeritManager();
		
		mMeritManagers = new Dictionary< MeritType, GrMeritManagerBase >();
		mMeritManagers.Add(MeritType.KillCount, killCountMeritManager);
		mMeritManagers.Add(MeritType.MissionCompletion, missionCompletionMerits);
		mMeritManagers.Add(MeritType.PlayerLevel, playerLevelManager);
		mMeritManagers.Add(MeritType.PickUp, pickUpItems);
		mMeritManagers.Add(MeritType.Consumable, consumeItems);
		mMeritManagers.Add(MeritType.Tutorial, tutorial);
		mMeritManagers.Add(MeritType.WeaponPurchase, purchaseCategoryMeritManager);
		mMeritManagers.Add(MeritType.WaveCompletion, waveCompletion);
	}

	/**
	 * File name for storing and loading the save data.
	 */
	private static readonly string kFileName = "SavedMerits.xml";

	//====================================================================================
	// Save / Load
	//====================================================================================

	/**
	 * Load.
	 */
	public bool load()
	{
		// A null buffer is reported as a failed load before any manager is cleared.
		byte[] buffer = GrUtils.loadFile(kFileName);
		if (buffer == null)
		{
			return false;
		}

		return loadFromBuffer(buffer);
	}

	public bool loadFromBuffer(byte[] buffer)
	{
		if (buffer == null)
		{
			return false;
		}

		XmlDocument doc	= new XmlDocument();
		// With no resolver, the parser does not fetch external DTDs or entities referenced by the
		// file.
		doc.XmlResolver = null;
		MemoryStream	stream	= new MemoryStream(buffer, 0, buffer.Length);
		
		try
		{
			doc.Load(stream);
		}
		catch (XmlException e)
		{
			GrDebug.log(string.Format("Exception: {0}", e.ToString()));
			return false;
		}

		XmlNode   xml		= doc["xml"];
		
		// Only the presence of a Version element is checked here; the value read next comes from
		// the root's first child, which relies on Version being written first, as saveToBuffer
		// does.
		if (xml["Version"] == null)
		{
			return false;
		}
		
		int version = int.Parse(xml.FirstChild.InnerXml);
		// Only version 2, the value saveToBuffer writes, is accepted; a rejected or malformed file
		// returns false before the managers are cleared, so they keep their current contents.
		if (version != 2)
		{
			return false;
		}
		
		foreach (KeyValuePair< MeritType, GrMeritManagerBase> pair in mMeritManagers)
		{
			pair.Value.clearPreviousInfo();
		}
		
		GrMeritsXMLReader meritDefintionReader = GrMeritsXMLReader.instance;
		if ( xml.HasChildNodes )
		{
			
			// Each child of Merits_set is one saved merit and must carry name and type children.
			for ( XmlNode node = xml["Merits_set"].FirstChild; node != null; node = node.NextSibling )
			{
				string name = node["name"].InnerXml;
				GrMeritsManager.MeritType Type = GrMeritsManager.MeritType.KillCount;
				GrUtils.stringToEnum< MeritType >(node["type"].InnerXml, out Type);
				
				GrMerits temp = null;
				
				// Every branch follows one rule: take the merit from that type's reader and
				// restore its saved fields only if the master definition reader also knows the
				// name. A merit missing from the master list is still filed below, just without
				// its saved state.
				if (Type == MeritType.KillCount)
				{
					temp = GrKillCountMeritXMLReader.instance.getMerit(name);
					if (temp != null && (meritDefintionReader.getMerit(name)) != null)
					{
 						temp.loadFromPlayerProfile(node);
					}
				}
				else if (Type == MeritType.Tutorial)
				{
					temp = GrTutorialCompletionMeritXMLReader.instance.getMerit(name);
					if (temp != null && (meritDefintionReader.getMerit(name)) != null)
					{
 						temp.loadFromPlayerProfile(node);
					}
				}
				else if (Type == MeritType.MissionCompletion)
				{
					temp = GrMissionCompletionXMLReader.instance.getMerit(name);
					if (temp != null && (meritDefintionReader.getMerit(name)) != null)
					{
 						temp.loadFromPlayerProfile(node);
					}
				}
				else if (Type == MeritType.PlayerLevel)
				{
					temp = GrPlayerLevelMeritXMLReader.instance.getMerit(name);
					if (temp != null && (meritDefintionReader.getMerit(name)) != null)
					{
 						temp.loadFromPlayerProfile(node);
					}
				}
				else if (Type == MeritType.WeaponPurchase)
				{
					temp = GrPurchaseCategoryXMLReader.instance.getMerit(name);
					if (temp != null && (meritDefintionReader.getMerit(name)) != null)
					{
 						temp.loadFromPlayerProfile(node);
					}
				}
				else if (Type == MeritType.PickUp)
				{
					temp = GrPickUpMeritsXMLReader.instance.getMerit(name);
					if (temp != null && (meritDefintionReader.getMerit(name)) != null)
					{
 						temp.loadFromPlayerProfile(node);
					}
				}
				else if (Type == MeritType.Consumable)
				{
					temp = GrConsumableMeritXMLReader.instance.getMerit(name);
					if (temp != null && (meritDefintionReader.getMerit(name)) != null)
					{
 						temp.loadFromPlayerProfile(node);
					}
				}
				else if (Type == MeritType.WaveCompletion)
				{
					temp = GrWaveCompletionMeritXMLReader.instance.getMerit(name);
					if (temp != null && (meritDefintionReader.getMerit(name)) != null)
					{
 						temp.loadFromPlayerProfile(node);
					}
				}
				
				// A null merit, from a name unknown to the typed reader or a type with no branch,
				// is dropped by addToList.
				addToList(temp, name);
			}
		}
		
		return true;
	}
	
	public void addToList(GrMerits merit, string meritName)
	{
		if (merit != null)
		{
			// Routing uses the merit object's own MeritType, not the type written in the save
			// node.
			if (mMeritManagers.ContainsKey(merit.MeritType))
			{
				mMeritManagers[merit.MeritType].addToList(merit, meritName);
			}
		}
	}
	
	/// <summary>
	/// For each master definition of the given type, looks up the typed merit, copies FinalMerit,
	/// AchievementType and iconPath onto it, then lets the type's manager check completion and
	/// report details. Example: a PickUp event with three PickUp definitions runs the check three
	/// times, unless mPickUpMeritActivated is set.
	/// </summary>
	public void updatePlayerMerit(GrAnimal animal, MeritType meritType, InventoryItem item = null, GrPickUpItem pickUpItem = null, 
		GrConsumedItem consumedItem = null, int count = 0)
	{
		List< GrMerits > meritsDefinition = GrMeritsXMLReader.instance.getListOfTargetMerits();
		
		// Mission completions raise the kill-count manager's mission tally even when the
		// mission-completion flag below suppresses the rest of the update.
		if (meritType == MeritType.MissionCompletion)
		{
			(mMeritManagers[MeritType.KillCount] as GrKillCountMeritManager).increaseNumberOfMissionCompleted();
		}
		
		// Set before the loop so any notification added during the checks uses this style.
		GrSingleton<GrNotificationSystem>.instance.Style = GrNotificationSystem.NotificationStyle.Stick_To_Top;
		
		for (int i = 0; i < meritsDefinition.Count; i++)
		{
			GrMerits temp = null;
			if (meritType == MeritType.Tutorial)
			{
				if (meritsDefinition[i].MeritType == meritType)
				{
					temp = GrTutorialCompletionMeritXMLReader.instance.getMerit(meritsDefinition[i].MeritName);
					if (temp != null)
					{
						temp.FinalMerit = meritsDefinition[i].FinalMerit;
						temp.AchievementType = meritsDefinition[i].AchievementType;
						temp.iconPath = meritsDefinition[i].iconPath;
					}
				}
			}
			else if (meritType == MeritType.KillCount)
			{
				if (meritsDefinition[i].MeritType == meritType && !mKillCountCompletionActivated)
				{
					temp = GrKillCountMeritXMLReader.instance.getMerit(meritsDefinition[i].MeritName);
					if (temp != null)
					{	
						temp.FinalMerit = meritsDefinition[i].FinalMerit;
						temp.AchievementType = meritsDefinition[i].AchievementType;
						temp.iconPath = meritsDefinition[i].iconPath;
					}
				}
			}
			else if (meritType == MeritType.MissionCompletion && !mMissionCompletionMeritsActivated)
			{
				if (meritsDefinition[i].MeritType == meritType)
				{
					temp = GrMissionCompletionXMLReader.instance.getMerit(meritsDefinition[i].MeritName);
					
					temp.FinalMerit = 
						meritsDefinition[i].FinalMerit;
					temp.AchievementType = 
						meritsDefinition[i].AchievementType;
					temp.iconPath = meritsDefinition[i].iconPath;
				}
			}
			else if (meritType == MeritType.PlayerLevel && !mPlayerLevelMeritsActivated)
			{
				if (meritsDefinition[i].MeritType == meritType)
				{
					temp = GrPlayerLevelMeritXMLReader.instance.getMerit(meritsDefinition[i].MeritName);
					temp.FinalMerit = 
						meritsDefinition[i].FinalMerit;
					temp.AchievementType = 
						meritsDefinition[i].AchievementType;
					temp.iconPath = meritsDefinition[i].iconPath;
				}
			}
			else if (meritType == MeritType.WeaponPurchase && !mPurchaseCategoryActivated)
			{
				if (meritsDefinition[i].MeritType == meritType)
				{
					temp = GrPurchaseCategoryXMLReader.instance.getMerit(meritsDefinition[i].MeritName);
					
					temp.FinalMerit = 
						meritsDefinition[i].FinalMerit;
					temp.AchievementType = 
						meritsDefinition[i].AchievementType;
					temp.iconPath = meritsDefinition[i].iconPath;
				}	
			}
			else if (meritType == MeritType.PickUp && !mPickUpMeritActivated)
			{
				if (meritsDefinition[i].MeritType == meritType)
				{
					temp = GrPickUpMeritsXMLReader.instance.getMerit(meritsDefinition[i].MeritName);
					temp.FinalMerit = 
						meritsDefinition[i].FinalMerit;
					temp.AchievementType = 
						meritsDefinition[i].AchievementType;
					temp.iconPath = meritsDefinition[i].iconPath;
				}
			}
			else if (meritType == MeritType.Consumable && !mConsumableMeritActivated)
			{
				if (meritsDefinition[i].MeritType == meritType)
				{
					temp = GrConsumableMeritXMLReader.instance.getMerit(meritsDefinition[i].MeritName);
					temp.FinalMerit = 
						meritsDefinition[i].FinalMerit;
					temp.AchievementType = 
						meritsDefinition[i].AchievementType;
					temp.iconPath = meritsDefinition[i].iconPath;
				}
			}
			else if (meritType == MeritType.WaveCompletion)
			{
				if (meritsDefinition[i].MeritType == meritType)
				{
					temp = GrWaveCompletionMeritXMLReader.instance.getMerit(meritsDefinition[i].MeritName);
					temp.FinalMerit = 
						meritsDefinition[i].FinalMerit;
					temp.AchievementType = 
						meritsDefinition[i].AchievementType;
					temp.iconPath = meritsDefinition[i].iconPath;
				}
			}
				
			// temp stays null for definitions of other types, for suppressed types and for None,
			// so the manager lookup below never runs with None.
			if (temp != null)
			{
				mMeritManagers[meritType].checkMeritCompletionInfo(temp, animal, meritType, item, pickUpItem, consumedItem, count);
				// Runs over every merit already stored in this manager, once per matching
				// definition; with the base GrMerits implementation each of those merits marks
				// itself finished and earns its achievement at 100 again.
				mMeritManagers[meritType].getCompletionDetail(count);
			}	
		}
	}

	/**
	 * Save the Save Data.
	 */
	public bool save()
	{
		byte[] buffer = saveToBuffer();
		if (buffer == null)
		{
			return false;
		}
		return GrUtils.saveFile(kFileName, buffer);
	}

	/**
	 * Save to Buffer.
	 *
	 * @return Returns a buffer with the XML data.  Null on failure.
	 */
	public byte[] saveToBuffer()
	{
		// The XML is built by plain concatenation; each merit's saveMerit must return well-formed
		// elements, since nothing here escapes or validates them.
		string xmlString = "<xml>";
		
		// Version must be the root's first child, because loadFromBuffer reads the version from
		// xml.FirstChild.
		xmlString += "\n\t<Version>";
		xmlString += "2";
		xmlString += "</Version>";

		
		xmlString += "\n\t<Merits_set>";
		foreach (KeyValuePair< MeritType, GrMeritManagerBase > pair in mMeritManagers)
		{
			xmlString += pair.Value.saveMeritManager();	
		}
		xmlString += "\n\t</Merits_set>";
		
		xmlString += "\n</xml>";	
		
		// GetBytes emits no byte-order mark, so the buffer starts directly with <xml>.
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] buffer = encoding.GetBytes(xmlString);

		return buffer;
	}
	
	/// <summary>
	/// Passes forceUpdate to every manager, which forwards it to each merit it holds; the base
	/// GrMerits.postPercentageOfAchievement does nothing.
	/// </summary>
	public void postPercentageOfAchievementForPlayer(bool forceUpdate)
	{
		foreach (KeyValuePair< MeritType, GrMeritManagerBase > pair in mMeritManagers)
		{
			pair.Value.postPercentageOfAchievement(forceUpdate);
		}
	}
	
	public void resetMeritManager()
	{
		// Only the activation flags are reset; stored merits and the force-update flags are left
		// as they are.
		mMissionCompletionMeritsActivated = false;
		mKillCountCompletionActivated = false;
		mPlayerLevelMeritsActivated = false;
		mPurchaseCategoryActivated = false;
		mPickUpMeritActivated = false;
		mConsumableMeritActivated = false;
	}
	
	//====================================================================================
	// Load DATA
	//====================================================================================

	public static string fileName
	{
		get { return kFileName; }
	}
	
	
	
	//====================================================================================
	// Getting Managers
	//====================================================================================

	public GrTutorialCompletionMeritManager TutorialCompletionMerit
	{
		// Each getter casts with 'as', so it returns null if the registered manager is not of the
		// expected subclass.
		get 
		{
			return mMeritManagers[MeritType.Tutorial] as GrTutorialCompletionMeritManager;
		}	
	}
	
	public GrKillCountMeritManager KillCountMerirManager
	{
		get 
		{
			return mMeritManagers[MeritType.KillCount] as GrKillCountMeritManager;
		}	
	}

	public GrMissionCompletionMeritManager MissionCompletionMeritManager
	{
		get 
		{
			return mMeritManagers[MeritType.MissionCompletion] as GrMissionCompletionMeritManager;
		}
	}
	
	public GrPlayerLevelMeritManager PlayerLevelMeritManager
	{
		get 
		{
			return mMeritManagers[GrMeritsManager.MeritType.PlayerLevel] as GrPlayerLevelMeritManager;
		}
	}
	
	public GrPurchaseCategoryMeritManager PurchaseCategoryMeritManager
	{
		get
		{
			return mMeritManagers[GrMeritsManager.MeritType.WeaponPurchase] as GrPurchaseCategoryMeritManager;
		}
	}
	
	public GrPickUpMeritManager PickUpItemManager
	{
		get 
		{
			return mMeritManagers[GrMeritsManager.MeritType.PickUp] as GrPickUpMeritManager;
		}
	}
	
	public GrConsumableMeritManager ConsumableMeritManager
	{
		get 
		{
			return mMeritManagers[GrMeritsManager.MeritType.Consumable] as GrConsumableMeritManager;
		}
	}
	
	public GrWaveCompletionMeritManager WaveCompletionMeritManager
	{
		get
		{
			return mMeritManagers[GrMeritsManager.MeritType.WaveCompletion] as GrWaveCompletionMeritManager;
		}
	}
	
	public bool ForceUpdateAchievementOF
	{
		get 
		{
			return mForceUpdateOF;
		}
		set
		{
			mForceUpdateOF = value;
		}
	}
	
	public bool ForceUpdateAchievementGC
	{
		get 
		{
			return mForceUpdateGC;
		}
		set
		{
			mForceUpdateGC = value;
		}
	}
	
	/// <summary>
	/// Adds one notification, with the achievement's name and that definition's icon, for each
	/// master definition tied to the given achievement type; it does not earn the achievement. No
	/// matching definition means no notification.
	/// </summary>
	public void unlockRandomAchievement(Achievements.eType achievementType)
	{
		List< GrMerits > meritsDefinition = GrMeritsXMLReader.instance.getListOfTargetMerits();
		
		for (int i = 0; i < meritsDefinition.Count; i++)
		{
			if (meritsDefinition[i].AchievementType == achievementType)
			{
				string name = GrSingleton<Achievements>.instance.getAchievementName(achievementType);
				string iconPath = meritsDefinition[i].iconPath;
 				GrSingleton<GrNotificationSystem>.instance.Style = GrNotificationSystem.NotificationStyle.Stick_To_Top;
				GrSingleton<GrNotificationSystem>.instance.addNotification(name, string.Empty, iconPath);
			}
		}
	}
	
	public void sendAchievementsOnPlayerLogIn()
	{
		// Runs only while the GC flag is set and a Game Center player is authenticated; otherwise
		// nothing is posted and the flag stays set, so a later call can retry.
		if (mForceUpdateGC && GrGameCenter.exists() && GrGameCenter.instance.PlayerAuthenticated)
		{
			foreach(KeyValuePair<MeritType, GrMeritManagerBase> pair in mMeritManagers)
			{
				pair.Value.postPercentageOfAchievement(true);
			}
			
			// Cleared after the forced post so later calls post nothing until
			// ForceUpdateAchievementGC is set true again.
			mForceUpdateGC = false;
		}
	}
	
	/// <summary>
	/// condition is a merit name; the result is false when that name is not stored in the type's
	/// manager. type must not be None, which has no manager.
	/// </summary>
	public bool getMeritCompleted(string condition, MeritType type)
	{
		return mMeritManagers[type].getStatusOfMerit(condition);
	}
}
