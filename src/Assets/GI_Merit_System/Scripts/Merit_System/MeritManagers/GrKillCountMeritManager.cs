/*
 * Tracks progress on kill-count merits. Each reported kill, or a call with no animal, is matched
 * against one merit's animal and hit-precision rules. Matching merits are kept in
 * mCompletedMeritsList under the merit name. The first match stores the passed merit object
 * itself; later matches raise the stored object's count and copy the icon path onto it. A separate
 * pass lets each stored merit that has missions update its mission tally.
 */
using System.Collections.Generic;
using UnityEngine;
using GameDataEditor;

public class GrKillCountMeritManager : GrMeritManagerBase
{
	public GrKillCountMeritManager()
		: base(GrMeritsManager.MeritType.KillCount)
	{
	}
	

	/// <summary>
	/// The merit is cast to GrKillCountMerits without a check. The count is raised on the stored
	/// entry when one exists, and on the passed merit otherwise.
	/// </summary>
	public override void checkMeritCompletionInfo(GrMerits merit,
	                                              GrAnimal animal, 
	                                              GrMeritsManager.MeritType MeritType,
	                                              InventoryItem item,
	                                              GrPickUpItem pickUpItem,
	                                              GrConsumedItem consumedItem, int count)
	{
		GrKillCountMerits killMerit = (GrKillCountMerits)merit;
		
		string key = killMerit.MeritName;

		// With no animal, only the existence test with AnyKill false decides. Precision and the
		// validation conditions are skipped, and a finished merit is not counted again.
		if (animal == null)
		{
			if (killMerit.getAnimalExists(animal, false))
			{
				if (mCompletedMeritsList.ContainsKey(killMerit.MeritName))
				{
					if (!mCompletedMeritsList[killMerit.MeritName].MeritFinished)
					{
						((GrKillCountMerits)mCompletedMeritsList[killMerit.MeritName]).increaseCurrentKillCount(animal, false);
						mCompletedMeritsList[killMerit.MeritName].iconPath = killMerit.iconPath;
					}
				}
				else
				{
					killMerit.increaseCurrentKillCount(animal, false);
					mCompletedMeritsList.Add(killMerit.MeritName, killMerit);
				}
			}
			
			return;
		}

		// A finished merit stops counting, so later kills return here before any precision work.
		if (mCompletedMeritsList.ContainsKey(killMerit.MeritName) && mCompletedMeritsList[killMerit.MeritName].MeritFinished)
		{
			return;
		}
		
		List<GrMissionManager.ePrecision> precisionList = animal.precisionList;
		bool allConditionsValidated = killMerit.getAllConditionsValidated(animal, count);
		
		// AnyWhere precision counts the kill wherever the animal was hit, as long as
		// getAllConditionsValidated passed.
		if (killMerit.getAnimalExists(animal, killMerit.AnyKill) && killMerit.Precision == GrMissionManager.ePrecision.AnyWhere)
		{
			if (mCompletedMeritsList.ContainsKey(killMerit.MeritName))
			{
				if (allConditionsValidated)
				{
					((GrKillCountMerits)mCompletedMeritsList[killMerit.MeritName]).increaseCurrentKillCount(animal, killMerit.AnyKill);
					mCompletedMeritsList[killMerit.MeritName].iconPath = killMerit.iconPath;
				}
			}
			else
			{
				if (allConditionsValidated)
				{
					killMerit.increaseCurrentKillCount(animal, killMerit.AnyKill);
					mCompletedMeritsList.Add(killMerit.MeritName, killMerit);
				}
			}
		}
		
		if (killMerit.getAnimalExists(animal, killMerit.AnyKill))
		{
			// The first hit that matches the merit's precision counts the kill, and the break ends
			// the scan, so an animal with several matching hits counts once here. Example:
			// Precision Heart with hits [Lung, Heart] matches at index 1.
			for (int i = 0; i < precisionList.Count; i++)
			{
				bool tempValidated = false;
				
				//A heart, lung or brain hit counts as a vital organ kill.
				if (killMerit.Precision == GrMissionManager.ePrecision.VitalOrgans)
				{
					if (precisionList[i] == GrMissionManager.ePrecision.Heart ||
					    precisionList[i] == GrMissionManager.ePrecision.Lung ||
					    precisionList[i] == GrMissionManager.ePrecision.Brain)
					{
						tempValidated = true;
					}
				}
				
				if (killMerit.Precision == precisionList[i] || tempValidated)
				{
					if (mCompletedMeritsList.ContainsKey(killMerit.MeritName))
					{
						if (allConditionsValidated)
						{
							((GrKillCountMerits)mCompletedMeritsList[killMerit.MeritName]).increaseCurrentKillCount(animal, killMerit.AnyKill);
							mCompletedMeritsList[killMerit.MeritName].iconPath = killMerit.iconPath;
						}
					}
					else
					{
						if (allConditionsValidated)
						{
							killMerit.increaseCurrentKillCount(animal, killMerit.AnyKill);
							mCompletedMeritsList.Add(killMerit.MeritName, killMerit);
						}
					}
					break;
				}
			}
		}
	}
	
	public void increaseNumberOfMissionCompleted()
	{
		// Every stored value is cast to GrKillCountMerits, so the dictionary must hold only
		// kill-count merits. Merits whose TotalMission is zero are skipped.
		foreach (KeyValuePair<string, GrMerits> kv in mCompletedMeritsList)
		{
			GrKillCountMerits killMeritManager = (GrKillCountMerits)kv.Value;
			
			if (killMeritManager.TotalMission > 0)
			{
				killMeritManager.updateNumberOfMissionCompleted();
			}
		}
	}
}
