/*
 * Counts finished missions for each mission-completion merit, keyed by merit name, and clears the
 * counts that are still below target when a mission ends unfinished, so counts only build across
 * unbroken runs of finished missions. checkMeritCompletionInfo reads
 * Main.instance.playerProfile.currentMission. When that mission is finished and the merit's time
 * and avatar checks pass, it raises the stored merit's TotalCurrentMissionCompleted and flags it
 * modified. The first time a name is seen, it stores the passed merit with a count of 1.
 * mCompletedMeritsList, inherited from GrMeritManagerBase, carries the counts from one call to the
 * next.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrMissionCompletionMeritManager : GrMeritManagerBase
{
    public GrMissionCompletionMeritManager() : base(GrMeritsManager.MeritType.MissionCompletion)
    {
    }

    public override void checkMeritCompletionInfo(GrMerits merit, GrAnimal animal, GrMeritsManager.MeritType MeritType, InventoryItem item, GrPickUpItem pickUpItem, GrConsumedItem consumedItem, int count)
    {
        GrMissionCompletionMerits missionCompletionMerits = (GrMissionCompletionMerits)merit;

        // A merit that is already stored and marked finished is never counted again, so its count
        // stays where it ended.
        if (mCompletedMeritsList.ContainsKey(missionCompletionMerits.MeritName))
        {
            if (mCompletedMeritsList[missionCompletionMerits.MeritName].MeritFinished)
            {
                return;
            }
        }

        // Both checks read the passed merit, not the stored one; the time check compares its
        // CurrentTime with TargetTime, and a TargetTime of 0 or below means no limit.
        bool hasValidAvatarData = missionCompletionMerits.getMissionTimeValidity() && missionCompletionMerits.validAvatarData();

        GrInGameMission grRecentMission = Main.instance.playerProfile.currentMission;

        if (grRecentMission.isFinished)
        {
            if (hasValidAvatarData)
            {
                if (mCompletedMeritsList.ContainsKey(missionCompletionMerits.MeritName))
                {
                    ((GrMissionCompletionMerits)(mCompletedMeritsList[missionCompletionMerits.MeritName])).TotalCurrentMissionCompleted += 1;
                    mCompletedMeritsList[missionCompletionMerits.MeritName].MeritModified = true;
                    mCompletedMeritsList[missionCompletionMerits.MeritName].iconPath = missionCompletionMerits.iconPath;
                }
                else
                {
                    // On first sighting the passed object itself becomes the stored entry, so
                    // later increments change that same instance.
                    missionCompletionMerits.TotalCurrentMissionCompleted = 1;
                    missionCompletionMerits.MeritModified = true;
                    mCompletedMeritsList.Add(missionCompletionMerits.MeritName, missionCompletionMerits);
                }
            }
        }
        else
        {
            // reset if mission not completed
            foreach (KeyValuePair<string, GrMerits> mListVariable in mCompletedMeritsList)
            {
                // Only merits still below target are reset, so one that reached TotalTargetMission
                // keeps its count. Every stored value is cast to GrMissionCompletionMerits, so
                // this dictionary must hold only that type.
                if (((GrMissionCompletionMerits)(mListVariable.Value)).TotalCurrentMissionCompleted < ((GrMissionCompletionMerits)(mListVariable.Value)).TotalTargetMission)
                {
                    ((GrMissionCompletionMerits)(mListVariable.Value)).resetMissionCompletionCountMerit();
                }
            }
        }
    }
}
