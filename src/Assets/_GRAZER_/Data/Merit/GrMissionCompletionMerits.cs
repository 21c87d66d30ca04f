/*
 * Holds one mission-completion merit: a target mission count, an optional distance goal, an
 * optional time limit, an optional equipped avatar item, and the running count. updateMerit picks
 * one of three modes from the -1 sentinels in Distance and TotalTargetMission, and it sets
 * mMeritCompleted when every goal of that mode is met. getMissionTimeValidity and validAvatarData
 * are the gates the modes share. Only the count and the achieved flag pass through saveMerit and
 * loadFromPlayerProfile; the goals come from the definition that
 * GrMissionCompletionXMLReader.getMerit copies.
 */
using UnityEngine;

public class GrMissionCompletionMerits : GrMerits
{
    private int mTargetMission;
    private int mTotalMission;
    private float mDistance;
    private float mTargetTime;
    private float mCurrentTime;
    private string mAvatarSlotName;
    private string mAvatarItemName;

    public GrMissionCompletionMerits()
    {
        mTotalMission = 0;
        // -1 marks a goal as unset: a TargetTime at or below 0 means no time limit, and a Distance
        // of -1 selects the count-only mode in updateMerit.
        mTargetTime = -1f;
        mDistance = -1f;
        mAvatarItemName = string.Empty;
        mAvatarSlotName = string.Empty;
    }

	public GrMissionCompletionMerits(bool finalMerit) : base(finalMerit)
    {
        mTotalMission = 0;
        // Only this overload sets mMeritType; the parameterless one leaves whatever the base sets.
        mMeritType = GrMeritsManager.MeritType.MissionCompletion;
        mTargetTime = -1f;
        mDistance = -1f;
        mAvatarItemName = string.Empty;
        mAvatarSlotName = string.Empty;
    }

    public override void loadFromPlayerProfile(System.Xml.XmlNode node)
    {
        base.loadFromPlayerProfile(node);
        int missionComplted = 0;
        // Reads back the count written by saveMerit; text that fails to parse gives 0, so the run
        // starts over.
        int.TryParse(node["target_mission_completed"].InnerXml, out missionComplted);
        TotalCurrentMissionCompleted = missionComplted;
    }

    public bool getMissionTimeValidity()
    {
        // Example: TargetTime 60 with CurrentTime 45 passes and with CurrentTime 75 fails; a
        // TargetTime of -1 or 0 always passes.
        if (mTargetTime <= 0f)
        {
            return true;
        }
        if (mCurrentTime <= mTargetTime)
        {
            return true;
        }
        return false;
    }

    public bool validAvatarData()
    {
        // If either name is empty there is no avatar requirement; otherwise only the item name is
        // looked up, and the slot name acts just as an on/off switch.
        if (mAvatarItemName == string.Empty || mAvatarSlotName == string.Empty)
        {
            return true;
        }
        bool isItemEquipped = Main.instance.playerProfile.inventoryManager.isItemEquipped(mAvatarItemName);
        if (isItemEquipped)
        {
            return true;
        }
        return false;
    }

    public override void updateMerit(GrAnimal animal, int count,InventoryItem item,GrPickUpItem pickUpItem,GrConsumedItem consumedItem)
    {
        GrInGameMission grRecentMission = Main.instance.playerProfile.currentMission;

        if (grRecentMission != null)
        {
            // Count-only mode: each finished mission that meets the avatar requirement adds 1 and
            // records the mission's elapsedTime as CurrentTime, which the time check then reads.
            // Example: target 3, third finish at 40 with TargetTime 60, sets mMeritCompleted.
            if (Distance == -1f)
            {
                if (grRecentMission.isFinished && validAvatarData())
                {
                    mTotalMission += 1;
                    mCurrentTime = grRecentMission.elapsedTime;
                }
                if (mTargetMission <= mTotalMission && getMissionTimeValidity() && validAvatarData() && !mMeritCompleted)
                {
                    mMeritCompleted = true;
                }
            }
            else if (mTargetMission == -1)
            {
                // Distance-only mode compares the profile's running TotalDistCovered with Distance
                // and keeps no mission count.
                if (mDistance <= Main.instance.playerProfile.TotalDistCovered && getMissionTimeValidity() && validAvatarData())
                {
                    mMeritCompleted = true;
                }
            }
            else
            {
                // Combined mode counts finished missions without the avatar check and without
                // recording CurrentTime, then needs both the distance goal and the count goal.
                if (grRecentMission.isFinished)
                {
                    mTotalMission += 1;
                }
                if (mDistance <= Main.instance.playerProfile.TotalDistCovered && mTargetMission <= mTotalMission && getMissionTimeValidity() && validAvatarData()
                    && !mMeritCompleted)
                {
                    mMeritCompleted = true;
                }
            }
        }
    }

    public override string saveMerit()
    {
        string text = string.Empty;
        text += "\n\t<merit>";
        text += "\n\t\t<type>";
        text += MeritType.ToString();
        text += "</type>";
        text += "\n\t\t<name>";
        text += MeritName;
        text += "</name>";
        text += "\n\t\t<target_mission_completed>";
        text += TotalCurrentMissionCompleted;
        text += "</target_mission_completed>";
        text += "\n\t\t<achieved>";
        text += MeritFinished;
        text += "</achieved>";
        text += "\n\t</merit>";
        return text;
    }

    public override void getMeritCompletionDetail(int count)
    {
        mStatusOutput = string.Empty;

        // The base completion step runs only when the count equals the target exactly, e.g. 5 of 5
        // but not 6 of 5; a final merit that finishes then has its count reset for a new run.
        if (TotalCurrentMissionCompleted == TotalTargetMission && !MeritFinished)
        {
            base.getMeritCompletionDetail(count);

            if (FinalMerit && MeritFinished)
            {
                resetMissionCompletionCountMerit();
            }
        }
    }

    public override void postPercentageOfAchievement(bool forceUpdate)
    {
        // Example: 3 of 5 missions gives 60 percent, which is passed to Achievements.earn. Without
        // forceUpdate only unfinished, modified merits below target post, so the 100 percent case
        // is left to forceUpdate.
        if(forceUpdate || (TotalCurrentMissionCompleted < TotalTargetMission && !MeritFinished && MeritModified))
        {
            PercentageOfCompletion = (float)TotalCurrentMissionCompleted / (float)TotalTargetMission * 100;
            GrSingleton<Achievements>.instance.earn(AchievementType, PercentageOfCompletion);
        }
    }

    public int TotalTargetMission
    {
        get { return mTargetMission; }
        set { mTargetMission = value; }
    }

    public int TotalCurrentMissionCompleted
    {
        get { return mTotalMission; }
        set { mTotalMission = value; }
    }

    public float Distance
    {
        get { return mDistance; }
        set { mDistance = value; }
    }

    public float CurrentTime
    {
        get { return mCurrentTime; }
        set { mCurrentTime = value; }
    }
    public float TargetTime
    {
        get { return mTargetTime; }
        set { mTargetTime = value; }
    }
    public string AvatarSlotName
    {
        get { return mAvatarSlotName; }
        set { mAvatarSlotName = value; }
    }
    public string AvatarItemName
    {
        get { return mAvatarItemName; }
        set { mAvatarItemName = value; }
    }
    public void resetMissionCompletionCountMerit()
    {
        // Zeroes the count and clears both the completed and modified flags; the manager calls it
        // on an unfinished mission, and getMeritCompletionDetail calls it after a final merit
        // finishes.
        mTotalMission = 0;
        mMeritCompleted = false;
        mMeritModified = false;
    }

	public override string getInfoProgress()
    {
        // Distance goals show covered distance against Distance, both truncated to int; other
        // goals show the mission count against the target.
        if (mDistance != -1)
        {
            return buildProgressString((int)Main.instance.playerProfile.TotalDistCovered,(int)mDistance);
        }
        else
        {
            return buildProgressString(mTotalMission, mTargetMission);
        }
    }
}
