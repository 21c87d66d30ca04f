/*
 * Shows an equip-slot popup for an owned store item. Each slot object in the prefab is either
 * labelled with what is equipped there and wired to an equip button, or destroyed when the
 * parent's equip slot has fewer places. Pressing a button equips the item at that slot index,
 * saves the profile and closes the top popup.
 */
using UnityEngine;

public class EquipItemPopup : GrGuiPopup
{
	const int kMaxSlotsInPrefab = 5;

	public EquipItemPopup(StoreItemManager storeItemMan, StoreItem item)
	{
		GrDebug.assert(item != null);
		createPrefab("Core/GUI/Screens/FE_Store/UiPrefabEquipPopup");
		mSelectedItem = item;
		mStoreItemMan = storeItemMan;
		
		initalise();
	}
	~EquipItemPopup()
	{
	}

	public override void refresh()
	{
	}

	private void initalise()
	{
		InventoryManager inventoryMan = Main.instance.playerProfile.inventoryManager;
		mInvItem = inventoryMan.getItem(mSelectedItem.fullId);
		GrDebug.assert(mInvItem != null);

		InventoryItem parent = mInvItem.parent;
		GrDebug.assert(parent != null);
		
		EquipSlot slot = parent.getEquipSlot(mSelectedItem.inventoryType);
		int slots = slot.maxItemCount;

		// update the consumable slots with the names of equipped items
		GameObject go = gameObject;
		// The prefab holds Slot0 to Slot4. When the equip slot allows more than five items only
		// the first five are shown, and a smaller slot leaves the extra objects destroyed.
		for (int t = 0; t < kMaxSlotsInPrefab; ++t)
		{
			GameObject slotObject = GrUnity.findChildRecursively(go, "Slot" + t);
			GrDebug.assert(slotObject != null);
			if (t < slots)
			{
				InventoryItem equippedItem = slot.getItem(t);
				string itemName;
				// The label falls back from the store display name to the raw inventory id, or to
				// EMPTY for a free place.
				if (equippedItem == null)
				{
					itemName = "EMPTY";
				}
				else
				{
					StoreItem storeItem = mStoreItemMan.getItemById(equippedItem.id);
					if (storeItem == null)
					{
						itemName = equippedItem.id;
					}
					else
					{
						itemName = storeItem.displayName;
					}
				}
					
				GameObject current = GrUnity.findChildRecursively(slotObject, "Current");
				GrEzGui.setText(current, itemName);
			
				GameObject button = GrUnity.findChildRecursively(slotObject, "Button");
				// The slot index travels as the button's string parameter and is parsed back in
				// onEquipPressed.
				GrEzGui.setCallback(button, onEquipPressed, t.ToString());
			}
			else
			{
				GrUnity.destroyGameObject(slotObject);
			}
		}
	}
	
	private void onEquipPressed(UIButton button, string param)
	{
		int index = int.Parse(param);

		PlayerProfile playerProfile = Main.instance.playerProfile;		
		mInvItem.equip(index);
		playerProfile.save();
		
		// remove ourselves
		GrSingleton<GrGui>.instance.removeTopPopup();
	}
	
	StoreItem mSelectedItem;
	StoreItemManager mStoreItemMan;
	InventoryItem mInvItem;
}
