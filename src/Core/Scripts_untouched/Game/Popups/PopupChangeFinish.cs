/*
 * A popup listing a gun's finishes and one scope choice, each with a cost label and a mode string
 * the GUI component uses. Callers create it from a prefab and then call setGunName, setFinishList
 * and setScope. All three rely on the Popup_ChangeFinish component found on the prefab. The mode
 * is equip, purchase_soft or purchase_hard, chosen from ownership and from whether the item has a
 * soft currency price.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupChangeFinish : PopupBase
{
	protected PopupChangeFinish(GameObject obj) : base (obj)
	{
		if (obj != null)
		{
			mGUI = obj.GetComponentInChildren<Popup_ChangeFinish>();
		}
	}
	
	public static PopupChangeFinish create()
	{
		return create(null);
	}
	
	public static PopupChangeFinish create(string optionalPrefab)
	{
		if (string.IsNullOrEmpty(optionalPrefab))
		{
			// A null or empty prefab path falls back to a default path.
			optionalPrefab = "Core/Prefabs/PopupScopeUpgrade";
		}

		GameObject go = instantiate(optionalPrefab);
		if (go != null)
		{
			return new PopupChangeFinish(go);
		}
		return null;
	}
	
	public static void destroyAndNull(ref PopupChangeFinish popup)
	{
		if (popup != null)
		{
			popup.destroy();
			popup = null;
		}
	}
	
	public void setGunName(string str)
	{
		mGUI.setGunName(str);
	}

	public void setFinishList(List<StoreItem> list)
	{
		if (list == null)
		{
			return;
		}

		// The list position becomes the GUI slot index.
		for (int t = 0; t < list.Count; t++)
		{
			StoreItem item = list[t];
			string cost = string.Empty;
			string mode = "purchase_hard";
			
			InventoryManager inventoryMan = Main.instance.playerProfile.inventoryManager;
			InventoryItem inventoryItem = inventoryMan.getItem(item.fullId);
			
			bool owned = (inventoryItem != null);
			bool equipped = inventoryItem != null && inventoryItem.isEquipped();
			
			// An owned finish is offered for equipping rather than buying, and its label shows
			// whether it is already equipped.
			if (owned)
			{
				mode = "equip";
				if (equipped)
				{
					cost = GrSingleton<GrLocalizationManager>.instance.localize("core:generic_equipped");
				}
				else
				{
					cost = GrSingleton<GrLocalizationManager>.instance.localize("core:generic_equip");
				}
			}
			else
			{
				// An unowned item defaults to hard currency unless a soft price is set. For
				// example, softCurrency 0 with a hard price gives purchase_hard.
				if (item.softCurrency > 0)
				{
					mode = "purchase_soft";
				}
				cost = item.getCostString();
			}
			mGUI.setFinish(t, item.fullId, item.displayName, item.displayTexturePath, cost, mode, equipped);
		}
	}
	
	public void setScope(StoreItem currentScope, StoreItem upgradeScope, StoreItem bestScope)
	{
		string cost = string.Empty;
		string mode = "equip"; // invalid/unavailable
		string extra = string.Empty;
		string id = string.Empty;
		string tex = string.Empty;
		
		// Three cases: the best scope is already current, an upgrade is offered, or neither. The
		// last case leaves the id and texture empty.
		if (bestScope != null && currentScope == bestScope)
		{
			mode = "equip";
			cost = GrSingleton<GrLocalizationManager>.instance.localize("store:popup_scope_max_button");
			id = currentScope.fullId;
			tex = currentScope.displayTexturePath;
			extra = string.Format(GrUtils.getLocalizedString("store:popup_scope_max"), 
				GuiStoreUtils.getScopeZoom(currentScope));
		}
		else if (upgradeScope != null)
		{
			if (upgradeScope.softCurrency > 0)
			{
				mode = "purchase_soft";
			}
			else
			{
				mode = "purchase_hard";
			}
			cost = upgradeScope.getCostString();
			id = upgradeScope.fullId;
			tex = upgradeScope.displayTexturePath;
			extra = string.Empty;
			// The text shows the current and best zoom, then a newline and the upgrade's zoom.
			extra += string.Format(GrUtils.getLocalizedString("store:popup_scope_compare"), 
				GuiStoreUtils.getScopeZoom(currentScope),
				GuiStoreUtils.getScopeZoom(bestScope));
			extra = extra + '\n' + string.Format(GrUtils.getLocalizedString("store:popup_scope_upgrade"),
				GuiStoreUtils.getScopeZoom(upgradeScope));
		}
		else
		{
			// With no upgrade and no best scope in place, the button shows not-available text in
			// equip mode.
			cost = GrSingleton<GrLocalizationManager>.instance.localize("core:tag_notavailable");
			extra = string.Empty;
		}

		mGUI.setScope(id, extra, tex, cost, mode);
	}
	
	private Popup_ChangeFinish mGUI;
};
