/*
 * Tracks a merit earned by consuming items: a list of entities, each pairing an item name with a
 * target and a running count. Definitions come from initializeConsumableMerit, and counts rise
 * through updateMerit or updateConsumableEntity for each consumed item. saveMerit and
 * loadFromPlayerProfile round-trip only names and counts, so the entities must already be built
 * from the definition before a saved profile is applied. Completion means every entity has reached
 * its target, and an averaged percentage derived from the same counts is posted to Achievements.
 */
using System.Collections.Generic;
using System.Xml;

public class GrConsumableMerits : GrMerits
{
	//Member variables
	private List<GrConsumablEntity> mConsumable;
	
	// Constructor.
	public GrConsumableMerits()
	{
		mConsumable = new List<GrConsumablEntity>();
		mMeritType = GrMeritsManager.MeritType.Consumable;
	}	
    /// <summary>
    /// Passes finalMerit to the base; both constructors start with an empty entity list and the
    /// Consumable type.
    /// </summary>
    public GrConsumableMerits(bool finalMerit) : base(finalMerit)
	{
		mConsumable = new List<GrConsumablEntity>();
		mMeritType = GrMeritsManager.MeritType.Consumable;
	}

	//Override method from the GrMerit class used when the Player profile is loaded to restore the state of the merit
    public override void loadFromPlayerProfile(XmlNode node)
    {
        base.loadFromPlayerProfile(node);
        loadConsumableEntityFromSavedXML(node["consumable_items"]);
    }

	//Method for initializing the Consumable Merit from the Xml file
	public void initializeConsumableMerit(XmlNode node)
	{
		if (node.HasChildNodes)
		{
			// A node with children must contain consumable_items, and each child of that element
			// becomes one entity.
			XmlNode ConsumableNode = node["consumable_items"];
			for (XmlNode childNode = ConsumableNode.FirstChild; childNode != null; childNode = childNode.NextSibling) 
			{
				GrConsumablEntity new_consumable = new GrConsumablEntity();
				new_consumable.createEntity(childNode);
				mConsumable.Add(new_consumable);
			}
		}
    }

	//Property
	public List<GrConsumablEntity> ConsumableItems
	{
		set { mConsumable = value; }
		get { return mConsumable; }
	}

	public override void updateMerit(GrAnimal animal, 
                                    int count,
									InventoryItem item,
									GrPickUpItem pickUpItem,
									GrConsumedItem consumedItem)
	{ 
		// Counts are updated first, then mMeritCompleted is recomputed from the new counts.
		updateConsumableEntity(consumedItem );
        // Check for completion;
        checkForCompletion();
    }

    // update consumable entity with the consumedItem
    public void updateConsumableEntity(GrConsumedItem item)
    {
        //set up
        string itemName = item.id;

        //update Current Counts
        for (int count = 0; count < mConsumable.Count; count++)
        {// for Any type -> update all 
            // An entry named any, in any letter case, is counted for every consumed item, while
            // other entries need an exact, case-sensitive id match; consuming deer_scent against
            // entries any and deer_scent raises both by one.
            if (mConsumable[count].ItemName.ToLower() == "any")
            {
                mConsumable[count].CurrentCount++;
                mConsumable[count].ItemDisplayName = "Any";
                mMeritModified = true;
            }
            else if (itemName == mConsumable[count].ItemName)
            {
                mConsumable[count].CurrentCount++;
                mConsumable[count].ItemDisplayName = item.DisplayName;
                mMeritModified = true;
            }
        }
    }

	public void checkForCompletion()
	{
		bool isFinished = true;
		// True only when no entity is below its target, so an empty list counts as complete; only
		// mMeritCompleted is set here.
		for (int count =0; count < mConsumable.Count; count++)
		{
			if (mConsumable[count].CurrentCount < mConsumable[count].TargetCount)
			{
				isFinished = false;
				break;
			}
		}
        // Update member.
		mMeritCompleted = isFinished;
	}

    //method for writing to the playerpreference XML file
	public string saveConsumableEntity()
	{
        // Emits one item block per entity with its name and current count; targets are not saved
        // and come back from the definition.
        string outputString = string.Empty;
        for (int count = 0; count < mConsumable.Count; count++)
		{
            outputString += "\n\t\t\t<item>";
                outputString += "\n\t\t\t\t<item_name>";
                    outputString += mConsumable[count].ItemName;
                outputString += "</item_name>";
                outputString += "\n\t\t\t\t<item_count>";
                    outputString += mConsumable[count].CurrentCount;
                outputString += "</item_count>";
            outputString += "\n\t\t\t</item>";
		}
        return outputString;
	}

	public override void getMeritCompletionDetail(int count)
	{
		// Status is cleared first. The base detail runs only on the move into completion, and a
		// final merit that reads as finished afterwards has its counts and flags reset.
		mStatusOutput = string.Empty;
        //see if the merit is complete 
		if (getCompletionOfConsumableMerit()
                && !MeritFinished)
		{
            base.getMeritCompletionDetail(count);

            if (FinalMerit
                    && MeritFinished)
            {
                resetConsumableMerit();
            }
		}
	}

	public override string saveMerit()
	{
        string outputString = string.Empty;
		outputString += "\n\t<merit>";
			outputString += "\n\t\t<type>";
				outputString += MeritType.ToString();
			outputString += "</type>";
			outputString += "\n\t\t<name>";
				outputString += MeritName;
			outputString += "</name>";
			outputString += "\n\t\t<consumable_items>";
			    outputString += saveConsumableEntity();
			outputString += "\n\t\t</consumable_items>";
			outputString += "\n\t\t<achieved>";
				outputString += MeritFinished;
			outputString += "</achieved>";
		outputString += "\n\t</merit>";
        return outputString;
	}
    
    // Post percentage of achievement for Consumable.
    public override void postPercentageOfAchievement(bool forceUpdate)
    {
        // Force update can be done when level is failed or finished.
        if (forceUpdate || 
                (!getCompletionOfConsumableMerit() && 
                    !MeritFinished && 
                    MeritModified))
        {
            // Reached on a forced call, or while the merit is unfinished, incomplete and modified;
            // the percentage is recomputed so the posted value matches the current counts.
            updatePercentageOfCompletion();

            GrSingleton<Achievements>.instance.earn(AchievementType, PercentageOfCompletion);
        }
    }

	/*----------------------utility functions------------------------*/
    public void loadConsumableEntityFromSavedXML(XmlNode node)
    {
        // Starts at the first item child and walks every following sibling. Saved names that match
        // no entity are ignored, and an unparsable count becomes 0 through int.TryParse.
        for (XmlNode childNode = node["item"]; childNode != null; childNode = childNode.NextSibling) 
		{
            string savedItemName = childNode["item_name"].InnerXml;
            int savedItemCount;
            int.TryParse(childNode["item_count"].InnerXml, out savedItemCount);
            for (int count = 0; count < mConsumable.Count; count++)
			{
                if (mConsumable[count].ItemName == savedItemName)
                {
                    mConsumable[count].CurrentCount = savedItemCount;
                }
			}
		}
    }

    /// <summary>
    /// Zeros every count and clears the completed and modified flags; MeritFinished is left as it
    /// is.
    /// </summary>
    public void resetConsumableMerit()
    {
        for (int count = 0; count < mConsumable.Count; count++)
        {
            mConsumable[count].resetConsumableEntity();
        }
        //reset the Merit specific flags
        mMeritCompleted = false;
        mMeritModified = false;
    }

	public override string getInfoProgress()
	{
		// Get the target and current count all of the items.
		int totalTargetCount = 0;
		int totalCount = 0;
		// Raw counts are summed without capping, so targets 3 and 2 with counts 4 and 0 give 4 of
		// 5 even though the second item is untouched.
		foreach (GrConsumablEntity entity in mConsumable)
		{
			totalTargetCount += entity.TargetCount;
			totalCount += entity.CurrentCount;
		}

		// Build the progress string.
		return buildProgressString(totalCount, totalTargetCount);
	}

    // Method to see if the Merit has been finished
	public bool getCompletionOfConsumableMerit()
	{
		bool isComplete = true;
		for (int count =0; count < mConsumable.Count; count++)
		{
			if (mConsumable[count].CurrentCount < mConsumable[count].TargetCount)
			{
				isComplete = false;
				break;
			}
		}
        // Besides returning the answer, this refreshes mPercentageOfCompletion as a side effect.
        updatePercentageOfCompletion();
		return isComplete;
    }

	// Returns the percentage of completion
	public void updatePercentageOfCompletion()
	{
        float totalPercentage = 0.0f;

        for (int count = 0; count < mConsumable.Count; count++)
        {
            // Each item is capped at 100 and a zero target counts as 100; counts of 3 of 4 and 5
            // of 2 give 75 and 100, which average to 87.5.
            float itemPercentage = (mConsumable[count].TargetCount > 0)
                ? ((float)mConsumable[count].CurrentCount / (float)mConsumable[count].TargetCount) * 100
                : 100.0f;
            totalPercentage += System.Math.Min(itemPercentage, 100.0f);
        }

		// Update the member + average percentages.
        mPercentageOfCompletion = totalPercentage / mConsumable.Count;
	}    
}
