/*
 * Fills a trophy scroll list and then scrolls it. When initListTrophy is set it does the filling;
 * otherwise makeList builds one row per trophy in the player profile's trophy data. Each row gets
 * its title, a progress line and completion text, and a spawned trophy model under the row's
 * trophyHandle.
 */
using UnityEngine;
using System.Collections.Generic;
public class TrophyList_Menu : MonoBehaviour
{
	public delegate IUIListObject InitializeListCallback( UIScrollList  scrollList, string arg );
	public InitializeListCallback initListTrophy = null;
	
	public UIScrollList list = null;
	public GameObject listItem = null;
	
	public void initializeTrophyList()
	{
		makeList(initListTrophy, string.Empty, listItem);	
	}
	
	public void resetScroll(IUIListObject scrollTo)
	{
		float time = 1f;
		// Sets a starting position of -2048 / ContentExtents, e.g. -0.5 for extents of 4096,
		// before the 1-second scroll to the target or first item.
		list.ScrollPosition = 2048f / list.ContentExtents * -1f;
		
		if (scrollTo != null)
		{
			list.ScrollToItem(scrollTo, time);
			list.SelectedItem = scrollTo;
		}
		else
		{
			list.ScrollToItem(0, time);
		}
	}
	
	public void makeList(InitializeListCallback cb, string arg, GameObject defaultListItem)
	{
		list.ClearList(true);
		IUIListObject scrollTo = null;
		
		if (cb != null)
		{
			scrollTo = cb(list, arg);
		}
		else if (defaultListItem != null)
		{
			// This path reads the profile's trophy data and each trophy's instance without null
			// checks, so both must exist.
			TrophyData data = Main.instance.playerProfile.trophyData;
			
			List<Trophy> trophies = data.trophies;
			
			uint totalChallengeProgress = 0;
			uint totalChallengeTotal = 0;
			
            foreach (Trophy trophy in trophies)
            {
				TrophyInstance instance = data.findTrophyInstance(trophy.name);
				
                IUIListObject uiItem = list.CreateItem(defaultListItem);
                Trophy_info uiTrophyInfo = (uiItem as IUIObject).gameObject.GetComponent<Trophy_info>();
				string displayTitle = trophy.displayTitle;
				if (displayTitle == null || displayTitle.Length == 0)
				{
					GrDebug.log(trophy.name);
				}
				uiTrophyInfo.setTextForTitle(displayTitle);	
				
				GameObject trophyObj = data.instantiateTrophy(trophy.name, uiTrophyInfo.trophyHandle.transform, instance.status);
				
				// Status counts as progress and the last stage index as total: a four-stage trophy
				// at status 2 reads 2/3.
				uint progress = (uint)instance.status;
				uint progressTotal = (uint)(trophy.stageCount - 1);
				
				uint updateToProgress = 0;
				uint updateToTotal = 0;
				string unlockedTime = string.Empty;
				
				switch(trophy.type)
				{
				// Challenge rows show a running sum over the challenges listed so far, so rows at
				// 2/3 and 1/4 display 2/3 then 3/7; types other than these two display 0/0.
				case Trophy.eType.Challenge:
				{
					// Lets give users some sense of progress regardless of the trophies (which can only go so high)
					totalChallengeProgress += progress;
					totalChallengeTotal += progressTotal;
					updateToProgress = totalChallengeProgress;
					updateToTotal = totalChallengeTotal;
					break;
				}
				case Trophy.eType.RareAnimal:
				{
					updateToProgress = progress;
					updateToTotal = progressTotal;
					break;
				}
				}
				
				// Cap progress at total
				if (updateToProgress > updateToTotal)
				{
					updateToProgress = updateToTotal;
					// Also makes this trophy count as finished in the check below.
					progress = progressTotal;
				}
				
				string progText = string.Format("{0}/{1}", updateToProgress, updateToTotal);
				
				string completedText = GrUtils.getLocalizedString("core:trophy_completion_info") + " " + progText;
				
				// Done
				if (progress == progressTotal)
				{
					switch(trophy.type)
					{
					case Trophy.eType.Challenge:
					{
						unlockedTime = GrUtils.getLocalizedString("core:trophy_completion_on") + instance.finishedTime;
						break;
					}
					case Trophy.eType.RareAnimal:
					{
						unlockedTime = string.Format(GrUtils.getLocalizedString("core:trophy_first_killed"), instance.finishedTime);
						
						completedText = string.Format(GrUtils.getLocalizedString("core:trophy_killed_to_date"), instance.completeCount);

						break;
					}
					}
				}
				
				uiTrophyInfo.setTextForPercentage(completedText);	
				uiTrophyInfo.setTextForDate(unlockedTime);	
				
				if(trophyObj != null)
				{
					GrUnity.setLayerRecursively(trophyObj, 8, false);
				}
            }
		}
		// Runs on both paths, so a callback-built list is scrolled the same way.
		resetScroll(scrollTo);
	}
}
