/*
 * Checks whether a profile owns a particular weapon item but lacks its "basic" child; in that case
 * it shows a popup listing the beginner pack's contents. When the popup closes, the pack is looked
 * up again and passed, with the response cast to bool, to the purchase manager's unlockPackItems.
 * The profile is bound through init, which the constructor also calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerProfileChecker
{
    private PlayerProfile mProfile;

    public PlayerProfileChecker(PlayerProfile profile)
    {
        init(profile);
    }

    /// <summary>
    /// Replaces the profile that checkBeginnerPack reads, so one checker can be pointed at another
    /// profile without being rebuilt.
    /// </summary>
    public void init(PlayerProfile profile)
    {
        this.mProfile = profile;
    }

    public void checkBeginnerPack()
    {
        InventoryItem item = this.mProfile.inventoryManager.getItem("ITEM_WEAPON_10_Gauge_Varia");
        if (item != null)
        {
            // The popup appears only when the weapon is owned and has no child with id "basic". A
            // missing weapon, a present child or a missing pack ends the check with nothing shown.
            InventoryItem child = item.getChildById("basic");
            if (child == null)
            {
                StorePack pack = Main.instance.purchaseManager.storePackManager.getPack("PACK_Beginner");
                if (pack != null)
                {
                    PopupConfirmation confirmation = PopupConfirmation.create("Core/Prefabs/PopupTall");
                    confirmation.manageSelf();
                    confirmation.setCallback(new PopupBase.OnResponse(this.onCheckBeginnerPackPopupClosed), string.Empty, string.Empty);
                    string message = GrUtils.getLocalizedString("store:profilefix_items_awarded") + Color.yellow + pack.displayName + Color.white + Environment.NewLine;
                    BankItemManager bankItemManager = Main.instance.purchaseManager.bankItemManager;
                    List<string> items = pack.items;
                    // Each id is named from the store items first and from bank items by IAP id
                    // second. An id found in neither adds no text but still gets a separator:
                    // items A, unknown, B give "A, , B".
                    for (int i = 0; i < items.Count; i++)
                    {
                        string itemId = items[i];
                        StoreItem itemById = Main.instance.purchaseManager.storeItemManager.getItemById(itemId);
                        if (itemById != null)
                        {
                            message = message + itemById.displayName;
                        }
                        else
                        {
                            BankItem itemByIap = bankItemManager.getItemByIap(itemId);
                            if (itemByIap != null)
                            {
                                message = message + itemByIap.displayName;
                            }
                        }
                        if (i < (items.Count - 1))
                        {
                            message = message + ", ";
                        }
                    }
                    confirmation.setAllText(GrUtils.getLocalizedString("store:profilefix_header"), message, GrUtils.getLocalizedString("core:generic_equip"), GrUtils.getLocalizedString("core:generic_okay"));
                }
            }
        }
    }

    /// <summary>
    /// The pack is fetched again by id rather than kept from the check, and nothing happens if it
    /// can no longer be found.
    /// </summary>
    private void onCheckBeginnerPackPopupClosed(PopupResponse response, string arg, string arg2)
    {
        StorePack pack = Main.instance.purchaseManager.storePackManager.getPack("PACK_Beginner");
        if (pack != null)
        {
            Main.instance.purchaseManager.unlockPackItems(pack, (bool) response);
        }
    }
}
