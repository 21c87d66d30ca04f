/*
 * Counts completed waves for wave-completion merits, keeping one tracked instance per merit name
 * in the inherited completed-merit list. The first valid wave stores the passed merit with a count
 * of 1, and later waves increment the stored instance and flag it as modified. Merits already
 * finished are ignored.
 */
using System.Collections.Generic;

public class GrWaveCompletionMeritManager:GrMeritManagerBase
{
	public	GrWaveCompletionMeritManager():base(GrMeritsManager.MeritType.WaveCompletion)
	{
		
	}
	
	public override void checkMeritCompletionInfo(GrMerits merit, GrAnimal animal,  GrMeritsManager.MeritType MeritType, 
																 InventoryItem item, GrPickUpItem pickUpItem, 
																 GrConsumedItem consumedItem, int count)
	{		
		GrWaveCompletionMerit meritData = (GrWaveCompletionMerit)merit;	
		if(mCompletedMeritsList.ContainsKey(meritData.MeritName) && 
		   mCompletedMeritsList[meritData.MeritName].MeritFinished == true)
		{
			return;
		}
		
		if(meritData.getValidTarget())
		{
			if(mCompletedMeritsList.ContainsKey(meritData.MeritName))
			{
				((GrWaveCompletionMerit)mCompletedMeritsList[meritData.MeritName]).CurrentWaveCount++;
				mCompletedMeritsList[meritData.MeritName].MeritModified = true;
				mCompletedMeritsList[meritData.MeritName].iconPath = meritData.iconPath;
			}
			else
			{
				// The passed merit object itself becomes the tracked instance, so later increments
				// change that object.
				meritData.CurrentWaveCount = 1;
				meritData.MeritModified = true;
				mCompletedMeritsList.Add( meritData.MeritName, meritData );
			}
		}
	}
	
	public void resetInCompletedMerit()
	{
		// Resets the counts of merits that neither reached their target nor finished, so partial
		// wave progress does not carry over.
		foreach(KeyValuePair<string, GrMerits> item in mCompletedMeritsList)
		{
			if(!((GrWaveCompletionMerit)item.Value).getTargetAchieved() && !item.Value.MeritFinished)
			{
				((GrWaveCompletionMerit)item.Value).resetWaveCompletionMerit();
			}
		}					
	}	
}
