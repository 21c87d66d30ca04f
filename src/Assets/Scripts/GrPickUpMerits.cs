/*
 * A merit that counts pickups of one named item, or of any item when the name is "any", until
 * CurrentCount reaches TargetCount. saveMerit writes the progress as XML, and
 * loadFromPlayerProfile restores the count from the target_PickUp_completed element. The target
 * itself comes from GrPickUpMeritsXMLReader.
 */
using UnityEngine;
using System;


public class GrPickUpMerits : GrMerits
{
    private int mTargetCount;
    private int mCurrentCount;
    private string mPickUpName;



    /// <summary>
    /// Unlike the bool constructor, this one does not set mMeritType.
    /// </summary>
    public GrPickUpMerits()
    {
        mCurrentCount = 0;
        mPickUpName = string.Empty;
    }

    public GrPickUpMerits(bool finalMerit)
        : base(finalMerit)
    {
        mCurrentCount = 0;
        mPickUpName = string.Empty;
        mMeritType = GrMeritsManager.MeritType.PickUp;
    }

    public int TargetCount
    {
        get { return mTargetCount; }
        set { mTargetCount = value; }
    }

    public int CurrentCount
    {
        get { return mCurrentCount; }
        set { mCurrentCount = value; }
    }

    public string PickUpName
    {
        get { return mPickUpName; }
        set { mPickUpName = value; }
    }

    public override void loadFromPlayerProfile(System.Xml.XmlNode node)
    {
        base.loadFromPlayerProfile(node);

        int attributeValue;
        // A value that fails to parse leaves the count at 0, since TryParse sets its out value to
        // 0 on failure.
        int.TryParse(node["target_PickUp_completed"].InnerXml, out attributeValue);
        CurrentCount = attributeValue;
    }

    public bool getValidPickUpItem(GrPickUpItem item)
    {
        // "any" matches in any letter case, while a specific name must match case-sensitively; for
        // example "Gold" does not match an item named "gold".
        if (PickUpName.ToLower() == "any")
        {
            return true;
        }

        if (PickUpName == item.name)
        {
            return true;
        }

        return false;

    }

    public override void updateMerit(GrAnimal animal, int count, InventoryItem item, GrPickUpItem pickUpItem, GrConsumedItem consumedItem)
    {
        if (MeritFinished == true)
        {
            return;
        }

        if (PickUpName.ToLower() == "any")
        {
            CurrentCount++;
        }
        else if (PickUpName == pickUpItem.name)
        {
            CurrentCount++;
        }

        // Uses equality, so with a target of 3 the third counted pickup sets MeritFinished.
        if (CurrentCount == TargetCount)
        {
            MeritFinished = true;
        }
    }

    /// <summary>
    /// Clears the count and the completion flag and marks the merit modified.
    /// </summary>
    public void resetPickCountMerit()
    {
        mCurrentCount = 0;
        mMeritCompleted = false;
        mMeritModified = true;
    }

    public override string saveMerit()
    {
        string profileData = string.Empty;
        profileData  += "\n\t<merit>";
        profileData += "\n\t\t<type>";
        profileData += MeritType.ToString();
        profileData += "</type>";

        profileData += "\n\t\t<name>";
        profileData += MeritName;
        profileData += "</name>";

        profileData += "\n\t\t<target_PickUp_completed>";
        // Stored as an integer; the <achieved> value below is written through bool.ToString, which
        // gives "True" or "False".
        profileData += CurrentCount;
        profileData += "</target_PickUp_completed>";

        profileData += "\n\t\t<achieved>";
        profileData += MeritFinished;
        profileData += "</achieved>";

        profileData += "\n\t</merit>";
        return profileData;
    }

    public override void getMeritCompletionDetail(int count)
    {
        mStatusOutput = string.Empty;
        // Runs only when the count has reached the target and the merit is not yet finished.
        if (CurrentCount == TargetCount &&
            MeritFinished == false)
        {
            // if met criteria but did not complete the merit
            // output the complete info
            base.getMeritCompletionDetail(count);

            // If the merit is final and finished after the base call, its count is reset to zero.
            if (FinalMerit &&
                MeritFinished == true)
            {
                resetPickCountMerit();
            }
        }
    }

    public override void postPercentageOfAchievement(bool forceUpdate)
    {
        // Posts on a forced update, or when the merit is unfinished, below its target and
        // modified; for example, 2 of 5 posts 40.
        if (forceUpdate ||
            (CurrentCount < TargetCount &&
            MeritFinished == false &&
            MeritModified == true))
        {
            // Don't post unless it has something that should be posted
            PercentageOfCompletion = ((float)CurrentCount / (float)TargetCount) * 100.0f;
            GrSingleton<Achievements>.instance.earn(AchievementType, PercentageOfCompletion);
        }
    }

    public override string getInfoProgress()
    {
        return buildProgressString(mCurrentCount, mTargetCount);
    }
}
