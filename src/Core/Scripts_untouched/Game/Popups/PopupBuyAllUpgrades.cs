/*
 * A confirmation popup offering a weapon's paid finishes and its scope as one bundle. create
 * instantiates the prefab and wraps it. setupStoreItem then fills the title, body, price texts,
 * finish and scope slots and both buttons from the weapon's child items. While the bundle GUI is
 * active, update keeps the top bar shown, and destroy hides it. On a response, guiCallback passes
 * 0 unless the weapon is now owned.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupBuyAllUpgrades : PopupConfirmation
{
	protected PopupBuyAllUpgrades(GameObject obj) : base(obj)
	{
		if (obj != null)
		{
			mGUI = obj.GetComponentInChildren<Popup_BuyAllGunUpgrades>();
		}
	}
	
	public static PopupBuyAllUpgrades create()
	{
		return create(null);
	}
	
	public static PopupBuyAllUpgrades create(string optionalPrefab)
	{
		if (string.IsNullOrEmpty(optionalPrefab))
		{
			// A null or empty path recurses once with the default prefab path.
			return create("Core/Prefabs/PopupBuyAllGunUpgrades");
		}
		
		GameObject go = instantiate(optionalPrefab);
		if (go != null)
		{
			return new PopupBuyAllUpgrades(go);
		}
		return null;
	}
	
	public static void destroyAndNull(ref PopupBuyAllUpgrades popup)
	{
		if (popup != null)
		{
			popup.destroy();
			popup = null;
		}
	}
	
	public override void destroy()
	{
		base.destroy();
		GrSingleton<GrGui>.instance.topBar.active = false;
	}

	public override void update(float deltaTime)
	{
		if (mGUI != null && mGUI.gameObject.active && GrSingleton<GrGui>.instance.topBar.active == false)
		{
			GrSingleton<GrGui>.instance.topBar.active = true;
		}
	}

	public void setupStoreItem(StoreItem item)
	{
		// A non-weapon item leaves the popup unfilled and mItem null.
		if (item == null || item.inventoryType != InventoryItem.eType.Weapon)
		{
			return;
		}
		mItem = item;

		List<StoreItem> upgrades = new List<StoreItem>();
		StoreItem scope = null;
		foreach (StoreItem child in item.childList)
		{
			if (child.inventoryType == InventoryItem.eType.WeaponFinish)
			{
				// Free finishes are left out of the bundle list.
				if (child.softCurrency > 0 || child.hardCurrency > 0)
				{
					upgrades.Add(child);
				}
			}
			else if (child.inventoryType == InventoryItem.eType.Scope)
			{
				// When several children are scopes, the last one wins.
				scope = child;
			}
		}
		
		setTitle(GrUtils.getLocalizedString("core:buyallgunupgrades_title"));
		setBody(string.Format(GrUtils.getLocalizedString("core:buyallgunupgrades_body"), mItem.displayName));

		mGUI.setOriginalPriceText(
			string.Format(GrUtils.getLocalizedString("core:buyallgunupgrades_originalprice"), item.getCostStringBuyAllChildrenOriginalPrice()));
		mGUI.setPercentOffText(
			string.Format(GrUtils.getLocalizedString("core:buyallgunupgrades_percentoff"), item.buyAllChildrenDisplayDiscount));
		// Finishes beyond the GUI's slot count are not shown, and unused slots are hidden. For
		// example, 2 paid finishes and 4 slots hide slots 2 and 3.
		for (int t = 0; t < mGUI.getNumFinishes(); t++)
		{
			if (t < upgrades.Count)
			{
				mGUI.setFinish(t, upgrades[t].displayName, upgrades[t].displayTexturePath);
			}
			else
			{
				mGUI.hideFinish(t);
			}
		}
		
		if (scope != null)
		{
			mGUI.setScope(scope.displayName, scope.displayTexturePath);
		}
		else
		{
			mGUI.hideScope();
		}
		
		// The No button gets empty text, and Yes shows the bundle cost.
		setNo(string.Empty);
		setYes(mItem.getCostStringBuyAllChildren());
	}

	public StoreItem storeItem
	{
		get { return mItem; }
	}

	protected override void guiCallback(PopupResponse response)
	{
		if (mItem != null)
		{
			// Ownership decides the outcome, so any button press without a completed purchase
			// reaches the callback as 0.
			if (!Main.instance.playerProfile.inventoryManager.isItemOwned(mItem.purchaseId))
			{
				response = 0; // effectively no item added to inventory - force close
			}
		}
		base.guiCallback(response);
	}

	StoreItem mItem;
	Popup_BuyAllGunUpgrades mGUI;
};
