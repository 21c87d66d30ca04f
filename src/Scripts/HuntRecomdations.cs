/*
 * Picks store items to recommend from the store manager's current list. Candidates are filtered by
 * player level and by ownership in the profile inventory. The gun and scope pickers gather items
 * that beat the equipped gun or its scope and pass them to getLessCostItem, which picks the
 * cheapest soft-currency-only item and falls back to hard-currency-only items. The stampede picker
 * returns every better non-bow gun that has a hard price, sorted cheapest first. Each picker
 * returns null when nothing qualifies.
 */
using UnityEngine;
using System.Collections.Generic;

public static class HuntRecomdations {
	public static StoreItem getBestGun(StoreItemManager storeManager)
	{
		InventoryManager inventoryManager = Main.instance.playerProfile.inventoryManager;
		int playerLevel = (int)Main.instance.playerProfile.xpManager.currentLevel;
		
		List<StoreItem> weaponToCompareList = new List<StoreItem>();
		
		// Slot 0 of the weapon type is treated as the equipped gun to compare against.
		InventoryItem equippedGun = inventoryManager.getEquippedItem(InventoryItem.eType.Weapon, 0);
		GrGunData equippedGunData = GrSingleton<GrGunFactory>.instance.getData(equippedGun.fullId);
		// Lowest rating found so far that is above the equipped gun; it starts at the maximum so
		// the first qualifying gun sets it.
		uint lastMinIndex = uint.MaxValue;
		
		for(int i = 0; i < storeManager.CurrentStoreItemList.Count; ++i)
		{
			StoreItem item = storeManager.CurrentStoreItemList[i];
			if(item.inventoryType == InventoryItem.eType.Weapon &&
			   item.levelRequirement <= playerLevel &&
			   !inventoryManager.isItemOwned(item.fullId))
			{
				GrGunData gunData = GrSingleton<GrGunFactory>.instance.getData(item.fullId);
				
				//Find the best next level weapon
				if(gunData.rating > equippedGunData.rating &&
				   gunData.rating <= lastMinIndex)
				{
					// A strictly lower rating starts a new candidate set, and an equal rating
					// joins the set. With an equipped rating of 3 and store ratings 5, 4, 4, both
					// rating-4 guns remain.
					if(gunData.rating < lastMinIndex)
					{
						weaponToCompareList.Clear();
						lastMinIndex = gunData.rating;
					}
					
					weaponToCompareList.Add(item);
				}
			}
		}
		
		if(weaponToCompareList.Count > 0)
		{
			//We found some weapons that are next level up.
			//Return the cheapest.
			return HuntRecomdations.getLessCostItem(weaponToCompareList);
		}
		return null;
	}
	
	public static StoreItem getBestScope(StoreItemManager storeManager)
	{
		InventoryManager inventoryManager = Main.instance.playerProfile.inventoryManager;
		int playerLevel = (int)Main.instance.playerProfile.xpManager.currentLevel;
		
		InventoryItem gun = inventoryManager.getEquippedItem(InventoryItem.eType.Weapon, 0);
		// Scope ownership is checked per gun, using the key gun id, a bar, then scope id.
		EquipSlot slot = gun.getEquipSlot(InventoryItem.eType.Scope);
		
		GrGunScope currentGrScope = null;
		if(slot != null)
		{
			InventoryItem scope = slot.getItem(0);
			if(scope != null)
			{
				currentGrScope = GrSingleton<GrGunFactory>.instance.getScopeData(scope.fullId);
			}
		}
		
		List<StoreItem> weaponToCompareList = new List<StoreItem>();
		
		for(int i = 0; i < storeManager.CurrentStoreItemList.Count; ++i)
		{
			StoreItem item = storeManager.CurrentStoreItemList[i];
			if(item.inventoryType == InventoryItem.eType.Scope &&
			   item.levelRequirement <= playerLevel &&
			   !inventoryManager.isItemOwned(gun.fullId + "|" + item.fullId))
			{
				// With no scope equipped, every level-eligible unowned scope is a candidate.
				// Otherwise only scopes with a larger maxZoom than the current scope qualify.
				if(currentGrScope == null)
				{
					weaponToCompareList.Add(item);
				}
				else
				{
					GrGunScope scopeData = GrSingleton<GrGunFactory>.instance.getScopeData(item.fullId);
					if(scopeData.maxZoom > currentGrScope.maxZoom)
					{
						weaponToCompareList.Add(item);
					}
				}
			}
		}
		
		if(weaponToCompareList.Count > 0)
		{
			//We found some scopes that are next level up.
			//Return the cheapest.
			return HuntRecomdations.getLessCostItem(weaponToCompareList);
		}
		return null;
	}

	/// <summary>
	/// Any consumable qualifies regardless of level or ownership; the index comes from GrRandom,
	/// given the list count minus one.
	/// </summary>
	public static StoreItem getRandomConsumable(StoreItemManager storeManager)
	{
		List<StoreItem> consumables = new List<StoreItem>();

		for(int i = 0; i < storeManager.CurrentStoreItemList.Count; ++i)
		{
			StoreItem item = storeManager.CurrentStoreItemList[i];
			if(item.inventoryType == InventoryItem.eType.Consumable)
			{
				consumables.Add(item);
			}
		}

		if(consumables.Count > 0)
		{
			return consumables[GrSingleton<GrRandom>.instance.getInt(consumables.Count - 1)];
		}
		return null;
	}

	/// <summary>
	/// Unlike getBestGun, keeps every gun rated above the equipped one instead of only the next
	/// rating step, and excludes bows and guns with no hard-currency price.
	/// </summary>
	public static List<StoreItem> getRecommendedGunsForStampede(StoreItemManager storeManager)
	{
		InventoryManager inventoryManager = Main.instance.playerProfile.inventoryManager;
		int playerLevel = (int)Main.instance.playerProfile.xpManager.currentLevel;
		
		List<StoreItem> weaponToCompareList = new List<StoreItem>();
		
		InventoryItem equippedGun = inventoryManager.getEquippedItem(InventoryItem.eType.Weapon, 0);
		
		for(int i = 0; i < storeManager.CurrentStoreItemList.Count; ++i)
		{
			StoreItem item = storeManager.CurrentStoreItemList[i];
			if(item.inventoryType == InventoryItem.eType.Weapon &&
			   item.levelRequirement <= playerLevel &&
			   !inventoryManager.isItemOwned(item.fullId))
			{
				GrGunData equippedGunData = GrSingleton<GrGunFactory>.instance.getData(equippedGun.fullId);
				GrGunData gunData = GrSingleton<GrGunFactory>.instance.getData(item.fullId);
				
				if(gunData.type != GrGunData.eGunType.Bow &&
				   gunData.rating > equippedGunData.rating &&
				   item.hardCurrency > 0)
				{
					weaponToCompareList.Add(item);
				}
			}
		}
		
		// Sorted ascending by hard currency, so index 0 is the cheapest.
		if(weaponToCompareList.Count > 0)
		{
			//sort by cost
			weaponToCompareList.Sort((a, b) =>
			                         {
				return(a.hardCurrency.CompareTo(b.hardCurrency));
			});
			return weaponToCompareList;
		}
		return null;
	}
	
	/// <summary>
	/// Items priced in both currencies, or in neither, fall into no group and are never returned.
	/// Soft-only items win outright, and hard-only items are used only when no soft-only item
	/// exists.
	/// </summary>
	public static StoreItem getLessCostItem(List<StoreItem> items)
	{
		List<StoreItem> softItems = new List<StoreItem>();
		List<StoreItem> hardItems = new List<StoreItem>();
		
		foreach(StoreItem item in items)
		{
			if(item.softCurrency > 0 &&
			   item.hardCurrency <= 0)
			{
				softItems.Add(item);
			}
			else if(item.hardCurrency > 0 &&
			        item.softCurrency <= 0)
			{
				hardItems.Add(item);
			}
		}
		
		if(softItems.Count > 0)
		{
			//sort by cost.
			softItems.Sort((a, b) =>
			               {
				return(a.softCurrency.CompareTo(b.softCurrency));
			});
			return softItems[0];
		}
		
		//If there are no soft items. then use hard items.
		hardItems.Sort((a, b) =>
		               {
			return(a.hardCurrency.CompareTo(b.hardCurrency));
		});
		
		return hardItems[0];
	}
}
