/*
 * Condition that rejects a pack when the player already owns any of its non-consumable items, so a
 * pack isn't offered for gear already held.
 */
using System.Collections.Generic;
using UnityEngine;

public class StorePackConditionInventoryCheck : StorePackCondition
{
	#region Members
	public const string s_xmlTag = "check_inventory";
	
	private readonly string[] mItems;
	#endregion

	#region Constructor
	public StorePackConditionInventoryCheck(List<string> items)
	{
		// ToArray makes a new array, so later changes to the passed list do not affect this check.
		mItems = items.ToArray();
	}
	#endregion // Constructor
	
	#region Public: General
	public override bool valid()
	{
		if(mItems != null)
		{
			foreach(string item in mItems)
			{
				// Null or empty entries are skipped, and consumables never block the pack.
				if(!string.IsNullOrEmpty(item))
				{
					InventoryItem invItem = Main.instance.playerProfile.inventoryManager.getItem(item);
					if(invItem != null && invItem.type != InventoryItem.eType.Consumable)
						return false;
				}
			}
		}

		return true;
	}
	
	public override string getType()
	{
		return s_xmlTag;
	}
	#endregion
}
