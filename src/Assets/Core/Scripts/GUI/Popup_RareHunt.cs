/*
 * Shows a rare-hunt popup with a row of reward slots, each filled with a name and an icon texture
 * or hidden by index.
 */
using UnityEngine;
using EZGUI;


public class Popup_RareHunt : Popup_GUI
{
    public GameObject[] rewardItems = new GameObject[0];
    public SpriteText timeRemaining;
	
	void Awake()
	{
	}
	
	public void clearRewardItem(int index)
	{
		if (rewardItems == null || rewardItems.Length == 0) 
		{
			return;
		}
		
		// The index wraps around the array length: with three items, index 4 uses item 1.
		GameObject rewardItem = rewardItems[index % rewardItems.Length];
		if (rewardItem != null) 
		{
			rewardItem.SetActiveRecursively(false);
		}
	}
	
	public void setRewardItem(int index, string iconPath, string itemName)
	{
		if (rewardItems == null || rewardItems.Length == 0) 
		{
			return;
		}
		
		// Activates the whole slot, writes the name to the first SpriteText found under it, and
		// loads the icon texture onto the slot object.
		GameObject rewardItem = rewardItems[index % rewardItems.Length];
		if (rewardItem != null) 
		{
			rewardItem.SetActiveRecursively(true);
			
			SpriteText text = rewardItem.GetComponentInChildren<SpriteText>();
			if (text != null) 
			{
				text.Text = itemName;
			}
			
			GuiStoreUtils.setTextureOnGameObject(iconPath, rewardItem);
		}
	}
}
