using UnityEngine;
using System;
using System.Xml;

//Common save and load code for all challenges 
//Also common functionalities

/**
 * All classes will be inheriting from this class.
 */
public class GrMerits
{
	protected string 						mMeritName;
	protected string 						mDescription;
	protected GrMeritsManager.MeritType 	mMeritType;
	
	protected bool 							mMeritCompleted;
	
	protected float							mPercentageOfCompletion;
	
	protected bool 							mFinalMerit;
	protected bool 							mCurrentMerit;
	protected bool							mNotificationAdded;
	protected bool							mMeritModified;
	
	protected Achievements.eType			mAchievementType;
	
	protected string						mStatusOutput;
	
	protected string mIconPath = string.Empty;
	
	/// <summary>
	/// Leaves name and description null, whereas the bool constructor sets both to empty.
	/// </summary>
	public GrMerits() {}
	/**
	  * @param finalMerit true when this is the final merit level of the chain.
	  */
	public GrMerits ( bool finalMerit)
	{
		mMeritCompleted			= false;
		mFinalMerit				= finalMerit;
		mCurrentMerit			= false;
		mNotificationAdded		= false;
		mMeritName				= string.Empty;
		mDescription 			= string.Empty;
		
		mMeritModified			= false;
	}
	
	public virtual string getInfo()
	{
		return Description;
	}
	
	public virtual string getInfoProgress()
	{
		return " ";
	}
	
	public virtual string getDetail()
	{
		
		return string.Empty;
	}
	
	public virtual void updateMerit(GrAnimal animal, int count, InventoryItem item, GrPickUpItem pickUpItem,
		GrConsumedItem consumedItem)
	{
		
	}

	public virtual void checkMerit(GrAnimal animal, int count, InventoryItem item, GrPickUpItem pickUpItem,
		GrConsumedItem consumedItem)
	{
		
	}
	
	/**
	 * Load the save data for a Merit from a player profile node.
	 *
	 * @param node  Node from which to load the data.
	 */
	public virtual void loadFromPlayerProfile(XmlNode node)
	{
		// MeritName must exist in GrMeritsXMLReader, because getMerit returns null otherwise and
		// the next dereference throws. loadFromBuffer checks this before calling.
		GrMeritsXMLReader definitionReader = GrMeritsXMLReader.instance;

		FinalMerit 			= definitionReader.getMerit(MeritName).FinalMerit;
		
		AchievementType = definitionReader.getMerit(MeritName).AchievementType;

 		bool achieved;
		
		if (node["achieved"] != null)
		{
			// Text that is not a valid bool makes TryParse set achieved to false.
			bool result = bool.TryParse(node["achieved"].InnerXml, out achieved);
		}
		else 
		{
			achieved = false;
		}
		
		MeritFinished = achieved;

		definitionReader.getMerit(MeritName).MeritFinished = MeritFinished;
	}
	
	/**
	 * Marks the merit finished, adds its completion status text and earns its achievement.
	 */
	public virtual void getMeritCompletionDetail(int count)
	{
		string statusOutput = string.Empty;
		
		MeritFinished = true;
		
		string achievementTag = "completed_ach:" + AchievementType.ToString();
		
		string meritTag = "completed_" + DescriptionLocTag;
		
		// Matches the placeholder Description returns when no loc tag is set. In that case
		// meritTag goes unused.
		if (Description.Contains("needs a description"))
		{
			statusOutput += GrUtils.getLocalizedString(achievementTag);
			statusOutput += "\n Description is Missing ";
			statusOutput += "\n";
		}
		else
		{
			statusOutput += GrUtils.getLocalizedString(achievementTag);
			statusOutput += "\n " + GrUtils.getLocalizedString(meritTag);
			statusOutput += "\n";
		}

		Achievements.instance.earn(AchievementType,  100); 
		 
		mStatusOutput += statusOutput;
	}
	
	/**
	 * Save just the specific information about this
	 * level of the challenge.
	 *
	 * @return save string
	 */
	public virtual string saveMerit()
	{
		return string.Empty;
	}
	
	public string MeritName 
	{
		get
		{
			return mMeritName;
		}
		
		set
		{
			mMeritName = value;
		}
	}
	
	public string Description 
	{
		get 
		{ 
			// An empty tag yields a placeholder quoting the name, e.g. "Kill10" needs a
			// description.
			if (mDescription.Length == 0)
			{
				return '"' + MeritName  + "\" needs a description";
			}
			return GrUtils.getLocalizedString(mDescription); 
		}
	}
	
	public string DescriptionLocTag
	{
		get
		{
			return mDescription;
		}
		
		set
		{
			mDescription = value;
		}
	}
	
	public bool MeritModified 
	{
		get
		{
			return mMeritModified; 
		}
		
		set
		{
			mMeritModified = value;
		}
	}
	
	public bool MeritFinished
	{
		get
		{
			return mMeritCompleted;
		}
		set
		{
			bool wasComplete			= mMeritCompleted;
			mMeritCompleted				= value;

 			// Post flurry event on change to completed.
			if (mMeritCompleted && !wasComplete)
			{
				if (CurrentMerit)
				{
					Main.instance.flurry.logEvent(GrFlurry.eEvent.ChallengeCompleted, MeritName);
				}
			}

			if (mMeritCompleted)
			{
 				GrDebug.log(string.Format("Finished Challenge {0}.", MeritName));
			}
		}
	}
	
	public GrMeritsManager.MeritType MeritType
	{
		get 
		{
			return mMeritType;
		}
		
		set
		{
			mMeritType = value;
		}
	}
	
	public Achievements.eType AchievementType
	{
		get
		{
			return mAchievementType;
		}
		set
		{
			mAchievementType = value;
		}
	}
	
	public string iconPath
	{
		get 
		{
			return mIconPath;
		}
		set
		{
			mIconPath = value;
		}
	}
	
	public float PercentageOfCompletion
	{
		get
		{
			return mPercentageOfCompletion;
		}
		set
		{
			mPercentageOfCompletion = value;
		}
	}
	
	public bool FinalMerit
	{
		get
		{
			return mFinalMerit;
		}
		set
		{
			mFinalMerit = value;
		}
	}
	
	public bool CurrentMerit
	{
		get
		{
			return mCurrentMerit;
		}
		set
		{
			mCurrentMerit = value;
			
			if (mCurrentMerit)
			{
				GrDebug.log(string.Format("Current Merit: {0}", mMeritName));
			}
		}
	}

	public bool NotificationAdded 
	{
		get
		{
			return mNotificationAdded; 
		}
		
		set
		{
			mNotificationAdded = value;
		}
	}
	
	
	/**
	 * Helper to build a string with the form "completed / total".
	 *
	 * @param completed  Number of items completed.
	 * @param totoal     Total number of items to complete.
	 *
	 * @return Returns a string of the form "completed / total".
	 */
	protected virtual string buildProgressString(int completed, int total)
	{
		string output = string.Empty;

		// A completed merit shows the localized completion text instead of counts. Unfinished, 3
		// and 10 give "3/10".
		if (!mMeritCompleted)
		{
			output += completed.ToString() + '/' + total.ToString();
		}
		else
		{
			output += GrUtils.getLocalizedString("ach:challenge_complete");
		}

		return output;
	}
	
	public virtual void postPercentageOfAchievement(bool forceUpdate)
	{
		
	}
}
