/*
 * Runs the in-game store: it loads the item, bank and pack definitions, registers the GUI and IAP
 * result callbacks, and then sends each buy, equip or pack request through level, ownership and
 * currency checks before changing the player profile. One general popup lives in mPopup, and the
 * hard-currency confirmation and weapon upgrade popups have fields of their own; popupVisible,
 * isPopupBusy and dismissPopup check these slots in a fixed order. When a purchase fails for lack
 * of funds, the item and an action tag are kept so that a later successful bank purchase can bring
 * the player back to that item. update must be called every frame so that expired pack popups
 * close and the active popup is ticked.
 */
using System.Collections.Generic;
using UnityEngine;

public class PurchaseManager
{
    /// <summary>
    /// General popup slot used by pack, buy-all-upgrades, insufficient-funds and level popups.
    /// showPackPopup and showBuyAllUpgradesPopup destroy the previous popup before they store a new
    /// one.
    /// </summary>
    private PopupBase mPopup;
    private PopupConfirmation mHardCurrencyPopup;
    private PopupChangeFinish mUpgradePopup;

    private BankItemManager mBankItemMan;
    private StorePackManager mStorePackMan;
    private StoreItemManager mStoreItemMan;

    /// <summary>
    /// Counts bank purchases since construction. Both onBuyIapResult and
    /// applyBankItemToPlayerProfile increment it, and BankPurchaseCount reads it.
    /// </summary>
    private int mBankPurchaseCount;
    /// <summary>
    /// Set by purchase to the looked-up item, even when that lookup gives null. isPopupBusy and
    /// dismissPopup consult it last.
    /// </summary>
    public StoreItem currentItem;

    /// <summary>
    /// Holds the item and action from the last insufficient-funds popup. useInsufficientFundsMemory
    /// consumes it and resets it to null.
    /// </summary>
    private InsufficientFundsMemory mInsufficientFundsMemory;

    /// <summary>
    /// Loads the store and bank definitions before the pack manager and callbacks are set up. The
    /// GUI and IAP callbacks below can then resolve ids as soon as they fire.
    /// </summary>
    public PurchaseManager()
    {
        mBankPurchaseCount = 0;

        // load up item definitions
        mStoreItemMan = new StoreItemManager();
        mStoreItemMan.loadDefault();

        // load up bank item definitions
        mBankItemMan = new BankItemManager();
        mBankItemMan.loadDefault();

        mStorePackMan = new StorePackManager();
        mStorePackMan.init(GrSingleton<StorePackXmlDataCollection>.instance, Main.instance.playerProfile.packData);

        // setup callbacks
        GrGuiController guiController = GrGuiController.instance;
        guiController.registerCallback(GrGuiController.eCallback.BuyIap, onBuyIap);
        guiController.registerCallback(GrGuiController.eCallback.BuyBank, onBuyBank);
        guiController.registerCallback(GrGuiController.eCallback.EquipItem, onEquipItem);
        guiController.registerCallback(GrGuiController.eCallback.UpgradeItem, onUpgradeItem);
        guiController.registerCallback(GrGuiController.eCallback.BuyItem, onBuyItem);

        GrIap iap = GrSingleton<GrIap>.instance;
        // IAP results reported by GrIap go to the pack handler. That handler also maps non-bundle
        // ids through storePackManager.purchasingPack.
        iap.setBuyCallback(onBuyItemPackIapResult);

        // Check for pending transactions (aka crash/quit before finishing)
        AInAppPurchase.RequestPendingPurchases();
    }

    public void update(float deltaTime)
    {
        // Runs before the popup's own update, so a pack popup that expired is destroyed rather
        // than ticked.
        updateRemainingTime();

        if (mPopup != null)
        {
            mPopup.update(deltaTime);
        }
    }

    /// <summary>
    /// Bank items can always be bought again. Packs can be bought only while ownsAllUsefulPackItems
    /// is false, and unknown ids return false. Example: a pack that holds only consumables has no
    /// useful items, so ownsAllUsefulPackItems returns false and this returns true.
    /// </summary>
    public bool canBuyIap(string iapId)
    {
        BankItem bankItem = mBankItemMan.getItemByIap(iapId);
        if (bankItem != null)
        {
            return true;
        }

        StorePack storePack = mStorePackMan.getPackByIap(iapId);
        if (storePack != null)
        {
            return !ownsAllUsefulPackItems(storePack);
        }

        return false;
    }

    public void showPackPopup()
    {
        // Shows whichever pack the pack manager currently reports as valid. A null result shows
        // nothing.
        showPackPopup(mStorePackMan.getValidItem(true, false));
    }

    public void showPackPopup(StorePack pack)
    {
        if (pack == null)
        {
            return;
        }

        // Replaces any general popup that is already open, so only one pack popup exists at a
        // time.
        PopupBase.destroyAndNull(ref mPopup);
        Main.instance.flurry.logEvent(GrFlurry.eEvent.PackPopup, pack.id);

        PopupPackage popupPackage = PopupPackage.create();
        mPopup = popupPackage;
        string remainingString = pack.getRemainingTime(StorePack.TimeFormat.Long);
        popupPackage.setRemainingTime(remainingString);
        popupPackage.setupPackItem(pack, mStoreItemMan, mBankItemMan);
        // The pack id becomes the callback identifier. packPopupCallback passes it on to
        // onBuyItemPackIap.
        popupPackage.setCallback(packPopupCallback, pack.id, string.Empty);
        pack.onPopupShown();

        // For this one bundle purchase id, showing the popup also clears the profile's
        // isPreviousMissionFailed flag.
        if (pack.purchaseId == "com.zenmetor.deerhuntnew.Bundle_Pack_knives")
        {
            Main.instance.playerProfile.isPreviousMissionFailed = false;
        }
    }

    /// <summary>
    /// Acts only when the general popup is a pack popup. Other popup types are left alone.
    /// </summary>
    public void updateRemainingTime()
    {
        PopupPackage package = mPopup as PopupPackage;
        if (package != null)
        {
            // An invalid pack is closed straight away and not updated.
            if (!package.isValid())
            {
                PopupBase.destroyAndNull(ref mPopup);
                return;
            }
            package.update();
        }
    }

    /// <summary>
    /// Passes online data to both definition managers and to the open general popup, if there is
    /// one.
    /// </summary>
    public void applyOnlineInformation()
    {
        mBankItemMan.applyOnlineInformations();
        mStorePackMan.applyOnlineInformations();

        if (mPopup != null)
        {
            mPopup.applyOnlineInformations();
        }
    }

    /// <summary>
    /// Grants an IAP without starting a payment flow. The bank manager is checked before the pack
    /// manager, so an id known to both is credited as a bank item.
    /// </summary>
    public void redeemIap(string iapId)
    {
        GrDebug.log(string.Format("Redeeming IAP: {0}", iapId));

        GrDebug.assert(GrSingleton<GrIap>.instance.find(iapId) != null,
                string.Format("Unknown IAP {0}", iapId));

        BankItem bankItem = mBankItemMan.getItemByIap(iapId);
        if (bankItem != null)
        {
            GrDebug.log(string.Format("Redeeming IAP: {0} Bank Item", iapId));
            // Reuses the normal success path, so the currency, energy, save, purchase count and
            // funds memory steps all run.
            onBuyIapResult(iapId, GrIap.ePurchaseState.Success);
            return;
        }

        StorePack storePack = mStorePackMan.getPackByIap(iapId);
        if (storePack != null)
        {
            GrDebug.log(string.Format("Redeeming IAP: {0} Store Pack", iapId));
            // Unlocks the pack contents and equips them, the same as a live pack purchase.
            unlockPackItems(storePack, true);
            return;
        }

        GrDebug.assert(false, string.Format("IAP {0} not in pack or bank managers", iapId));
    }

    /// <summary>
    /// Only one currency is checked: when the soft price is nonzero it decides alone, and a zero
    /// price in both currencies is always affordable. Example: soft 500 and hard 10 compares only
    /// the soft balance against 500.
    /// </summary>
    public static bool canAfford(uint softCurrency, uint hardCurrency)
    {
        if (softCurrency > 0)
        {
            return Main.instance.playerProfile.softCurrency >= softCurrency;
        }

        if (hardCurrency > 0)
        {
            return Main.instance.playerProfile.hardCurrency >= hardCurrency;
        }

        return true;
    }

    /// <summary>
    /// Returns whether the item is in the inventory after the attempt, not whether a purchase took
    /// place. An item that is already owned returns true after being equipped, and unknown ids or
    /// an unmet level return false.
    /// </summary>
    public bool purchase(string fullId)
    {
        StoreItem item = mStoreItemMan.getItemById(fullId);
        currentItem = item;
        if (item == null)
        {
            return false;
        }

        PlayerProfile profile = Main.instance.playerProfile;
        InventoryManager inventoryManager = profile.inventoryManager;

        // When the level is too low, the level popup is shown and nothing is bought.
        if (item.levelRequirement > Main.instance.playerProfile.xpManager.currentLevel)
        {
            showInsufficentLevelPopup(item);
            return false;
        }

        InventoryItem owned = null;
        switch (item.inventoryType)
        {
            //cos stuff isnt stackable, so if its not already owned, purchase/set
            case InventoryItem.eType.Consumable:
                // Consumables always go through the store item's purchase, whether or not the
                // player already holds some.
                item.purchase(onPurchaseDone);
                break;
            default:
                owned = inventoryManager.getItem(fullId);
                if (owned == null)
                {
                    item.purchase(onPurchaseDone);
                }
                else
                {
                    // For a non-consumable the player already owns, the request becomes an equip.
                    checkForEquip(fullId);
                }
                break;
        }
        owned = inventoryManager.getItem(fullId);
        bool purchased = owned != null;
        return purchased;
    }

    /// <summary>
    /// Weapons use special slot handling when their equip slot holds more than one item; everything
    /// else simply equips into slotIndex. refresh runs afterwards in every case except a null item.
    /// </summary>
    public void equipInventoryItem(InventoryItem item, int slotIndex)
    {
        if (item == null)
        {
            return;
        }

        if (item.type == InventoryItem.eType.Weapon)
        {
            EquipSlot weaponEquipSlot = Main.instance.playerProfile.inventoryManager.getEquipSlot(InventoryItem.eType.Weapon);
            if (weaponEquipSlot != null && weaponEquipSlot.maxItemCount > 1)
            {
                int curSlotIndex = item.getEquipSlotIndex();
                if (curSlotIndex > -1)
                {
                    // The weapon is already equipped, so swap is called with its current index and
                    // the target index. Example: with A in 0 and B in 1, equipping A to 1 calls
                    // swap(0, 1).
                    weaponEquipSlot.swap(curSlotIndex, slotIndex);
                    item.setSlot(weaponEquipSlot);
                }
                else
                {
                    InventoryItem equippedItem = weaponEquipSlot.getItem(slotIndex);
                    if (equippedItem == null)
                    {
                        item.equip(slotIndex);
                    }
                    else
                    {
                        // The weapon that was in the target slot is moved into a free index
                        // instead of being dropped from the slot.
                        item.equip(slotIndex);
                        weaponEquipSlot.addItemToEmptyIndex(equippedItem);
                    }
                }
            }
            else
            {
                item.equip(slotIndex);
            }
        }
        else
        {
            item.equip(slotIndex);
        }


        refresh();
    }

    public void equipInventoryItem(InventoryItem item)
    {
        // Defaults to the first slot. This is the path used for auto-equip after purchases and
        // pack unlocks.
        equipInventoryItem(item, 0);
    }

    public void clearInsufficientFundsMemory()
    {
        mInsufficientFundsMemory = null;
    }

    public void showWeaponUpgradePopup(StoreListItemWeapon weapon)
    {
        // The existing upgrade popup is destroyed before the null check, so passing null only
        // closes it.
        PopupChangeFinish.destroyAndNull(ref mUpgradePopup);

        if (weapon == null)
        {
            return;
        }

        string gunName = string.Empty;
        StoreItem storeItem = weapon.item as StoreItem;
        if (storeItem != null)
        {
            // The gun name stays empty when the weapon's item is not a StoreItem.
            gunName = storeItem.displayName;
        }

        weapon.onShowUpgradePopup();

        mUpgradePopup = PopupChangeFinish.create();
        mUpgradePopup.setGunName(gunName);
        mUpgradePopup.setFinishList(weapon.getFinishes());
        mUpgradePopup.setScope(weapon.getCurrentScope(), weapon.getUpgradeScope(), weapon.getBestScope());
        mUpgradePopup.setCallback(weaponUpgradeCallback, string.Empty, null);
    }

    /// <summary>
    /// Any truthy response that carries a button parameter is treated as a full store id and bought
    /// through purchase, which runs the level and ownership checks again.
    /// </summary>
    public void weaponUpgradeCallback(PopupResponse response, string identifier, string extraInfo)
    {
        PopupChangeFinish.destroyAndNull(ref mUpgradePopup);

        if (response && !string.IsNullOrEmpty(response.buttonParam))
        {
            purchase(response.buttonParam);
        }
    }

    /// <summary>
    /// Static, so it builds the popup without touching mPopup; the caller decides where to keep it.
    /// </summary>
    public static PopupBase createBuyAllUpgradesPopup(StoreItem storeItem)
    {
        PopupBuyAllUpgrades popUp = PopupBuyAllUpgrades.create();
        popUp.setupStoreItem(storeItem);
        return popUp;
    }

    public void showBuyAllUpgradesPopup(StoreItem storeItem)
    {
        //this is special case popup for tutorial 2, if this is executing, tutorial will be disabled
        if (GrSingleton<GrTutorialManager>.instance.active == true)
        {
            return;
        }

        // The popup is offered only for weapons that still have at least one child upgrade the
        // player does not own.
        if (storeItem.inventoryType == InventoryItem.eType.Weapon && storeItem.numberOfChildrenOwned < storeItem.childCount)
        {
            PopupBase.destroyAndNull(ref mPopup);
            mPopup = createBuyAllUpgradesPopup(storeItem);
            if (mPopup != null)
            {
                mPopup.setCallback(buyAllUpgradesCallback, string.Empty, string.Empty);
            }
        }
    }

    /// <summary>
    /// The store item is read from the popup before destroyAndNull clears mPopup; otherwise it
    /// could no longer be reached.
    /// </summary>
    public void buyAllUpgradesCallback(PopupResponse response, string identifier, string extraInfo)
    {
        StoreItem storeItem = null;
        PopupBuyAllUpgrades popUp = mPopup as PopupBuyAllUpgrades;
        if (popUp != null)
        {
            storeItem = popUp.storeItem;
        }


        PopupBase.destroyAndNull(ref mPopup);

        if (response && storeItem != null)
        {
            if (canAfford(storeItem.buyAllChildrenPrice.soft, storeItem.buyAllChildrenPrice.hard))
            {
                // The children are unlocked before payment is taken. Hard currency is debited only
                // when that price is nonzero, while the soft amount is always passed on, even when
                // it is zero.
                unlockItemChildren(storeItem);

                if (storeItem.buyAllChildrenPrice.hard > 0)
                {
                    Main.instance.playerProfile.consumeHardCurrency(storeItem.buyAllChildrenPrice.hard, storeItem.fullId + "|allUpgrades", "DEBIT_IN_APP_PURCHASE");
                }

                GWalletHelper.SubtractSoftCurrency((int)storeItem.buyAllChildrenPrice.soft, "DEBIT_SC", storeItem.fullId + "|allUpgrades");
                Main.instance.playerProfile.consumeSoftCurrency(storeItem.buyAllChildrenPrice.soft);

                // The transaction is logged under the item id with the "|allUpgrades" suffix,
                // matching the currency debit references.
                StoreItem.reportFlurryTransaction(storeItem.fullId + "|allUpgrades", storeItem.buyAllChildrenPrice.soft, storeItem.buyAllChildrenPrice.hard);
            }

            else //if you dont have enough soft or hard currency
            {
                // The "buyAllGunUpgrades" tag is what useInsufficientFundsMemory and
                // hardCurrencyDeficet look for to reopen this popup and to price the shortfall.
                showInsufficentFundsPopup(storeItem.buyAllChildrenPrice.soft, storeItem.buyAllChildrenPrice.hard, storeItem, "buyAllGunUpgrades");
            }
        }
    }

    /// <summary>
    /// Static helper. It unlocks every child of the item and equips into slot 0 each child that
    /// then appears in the inventory, looked up by its purchase id, and saves the profile once at
    /// the end.
    /// </summary>
    public static void unlockItemChildren(StoreItem storeItem)
    {
        if (storeItem != null)
        {
            storeItem.unlockChildren(false);
            InventoryManager inventory = Main.instance.playerProfile.inventoryManager;

            foreach (StoreItem child in storeItem.childList)
            {
                InventoryItem inventoryChild = inventory.getItem(child.purchaseId);
                if (inventoryChild != null)
                {
                    inventoryChild.equip(0);
                }
            }
            Main.instance.playerProfile.save();
        }
    }

    /// <summary>
    /// True only when the pack contains at least one non-consumable store item and the player
    /// already owns all of them. Example: an owned rifle, one consumable and a bank id gives a
    /// useful count of 1 and an unlockable count of 0, so the result is true.
    /// </summary>
    public bool ownsAllUsefulPackItems(StorePack pack)
    {
        List<string> packItemFullIds = pack.items;
        InventoryManager inventory = Main.instance.playerProfile.inventoryManager;

        int unlockableItemCount = 0;
        int usefulItemCount = 0;
        foreach (string fullId in packItemFullIds)
        {
            StoreItem packItem = mStoreItemMan.getItemById(fullId);
            if (packItem == null)
            {
                //bank item, cannot be owned
                continue;
            }

            //don't count consumables, view them as not pertinent.
            if (packItem.inventoryType == InventoryItem.eType.Consumable)
            {
                continue;
            }
            // Only non-consumable store items reach this point, so these are the items that count
            // as useful.
            usefulItemCount++;

            InventoryItem inventoryItem = inventory.getItem(packItem.purchaseId);
            if (inventoryItem == null)
            {
                unlockableItemCount++;
            }
        }

        GrDebug.log(string.Format("Pack: {0} ({1}) has {2} new useful items out of {3}. Total items: {4}.", pack.id, pack.purchaseId, unlockableItemCount, usefulItemCount, packItemFullIds.Count));
        return unlockableItemCount == 0 && usefulItemCount > 0;
    }

    /// <summary>
    /// Each id is tried as a store item first and then as a bank IAP. Store items are unlocked and,
    /// when equip is set, equipped; bank ids are credited through onBuyIapResult. An empty pack
    /// does nothing and does not save.
    /// </summary>
    public void unlockPackItems(StorePack pack, bool equip)
    {
        if (pack != null)
        {
            StoreItem packWeapon = null;
            List<string> packItemFullIds = pack.items;
            if (packItemFullIds.Count > 0)
            {
                foreach (string fullId in packItemFullIds)
                {
                    StoreItem packItem = mStoreItemMan.getItemById(fullId);
                    if (packItem != null)
                    {
                        packItem.unlockItem(false, false);
                        //equip item, first try to find in inventory from the defaults
                        InventoryItem inventoryItem = Main.instance.playerProfile.inventoryManager.getItem(packItem.purchaseId);
                        if (inventoryItem != null && equip == true)
                        {
                            equipInventoryItem(inventoryItem);
                        }

                        if (packItem.inventoryType == InventoryItem.eType.Weapon)
                        {
                            // Later weapons overwrite earlier ones, so the last weapon in pack
                            // order is the one scrolled to and offered upgrades.
                            packWeapon = packItem;
                        }
                        continue;
                    }

                    BankItem bankItem = mBankItemMan.getItemByIap(fullId);
                    if (bankItem != null)
                    {
                        onBuyIapResult(bankItem.fullId, GrIap.ePurchaseState.Success);
                    }
                }

                // Saves once after all items are granted, not once per item.
                Main.instance.playerProfile.save();

                if (packWeapon != null)
                {
                    FrontEndView view = getFrontEndView();
                    if (view != null)
                    {
                        view.scrollToTargetItem(packWeapon.fullId);
                    }

                    showBuyAllUpgradesPopup(packWeapon);
                }
            }
        }
    }

    public PopupBase popup
    {
        get
        {
            return mPopup;
        }
    }

    public bool popupVisible
    {
        get
        {
            // Unlike isPopupBusy, this ignores IAP popups and the current item's popup.
            return mPopup != null || mHardCurrencyPopup != null || mUpgradePopup != null;
        }
    }
    
    public bool hasInsufficientFundsMemory
    {
        get
        {
            return mInsufficientFundsMemory != null;
        }
    }

    public BankItemManager bankItemManager
    {
        get
        {
            return mBankItemMan;
        }
    }

    public StoreItemManager storeItemManager
    {
        get
        {
            return mStoreItemMan;
        }
    }

    public StorePackManager storePackManager
    {
        get
        {
            return mStorePackMan;
        }
    }

    /// <summary>
    /// Checks the three owned popup slots and the IAP popup first, then the current item's own
    /// popup.
    /// </summary>
    public bool isPopupBusy()
    {
        bool ret = false;

        if (mPopup != null || mHardCurrencyPopup != null || mUpgradePopup != null || GrSingleton<GrIap>.instance.isPopupBusy())
        {
            ret = true;
        }
        else if (currentItem != null && currentItem.isPopupBusy())
        {
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// Closes only one popup per call, in the same order isPopupBusy checks them, so a caller has
    /// to repeat the call to clear several.
    /// </summary>
    public void dismissPopup()
    {
        if (mPopup != null)
        {
            PopupBase.destroyAndNull(ref mPopup);
        }
        else if (mHardCurrencyPopup != null)
        {
            mHardCurrencyPopup.destroy();
            mHardCurrencyPopup = null;
        }
        else if (mUpgradePopup != null)
        {
            PopupChangeFinish.destroyAndNull(ref mUpgradePopup);
            mUpgradePopup = null;
        }
        else if (GrSingleton<GrIap>.instance.isPopupBusy())
        {
            GrSingleton<GrIap>.instance.dismissPopup();
        }
        else if (currentItem != null && currentItem.isPopupBusy())
        {
            currentItem.dismissPopup();
        }
    }

    public int BankPurchaseCount { get { return mBankPurchaseCount; } }

    #region Private Methods

    string[] splitGuiArgs(string callbackArg)
    {
        // GUI callback arguments are separated by '~'. Example: "rifle_01~2" gives ["rifle_01",
        // "2"].
        return callbackArg.Split('~');
    }

    void onBuyItem(string callbackArg)
    {
        string[] args = splitGuiArgs(callbackArg);
        if (args != null && args.Length >= 1)
        {
            // The first argument is the full store id.
            purchase(args[0]);
        }
    }

    void onEquipItem(string callbackArg)
    {
        string[] args = splitGuiArgs(callbackArg);
        if (args != null && args.Length >= 2)
        {
            string inventoryId = args[0];
            // Negative slot indexes are clamped to 0, so "-3" becomes slot 0. Text that is not a
            // number makes int.Parse throw a FormatException.
            int slotIndex = Mathf.Max(0, int.Parse(args[1]));
            InventoryManager inventory = Main.instance.playerProfile.inventoryManager;
            // A null lookup is ignored by equipInventoryItem, but the profile is still saved.
            equipInventoryItem(inventory.getItem(inventoryId), slotIndex);
            Main.instance.playerProfile.save();
        }
    }

    void onUpgradeItem(string callbackArg)
    {
    }

    /// <summary>
    /// Equips into slot 0 only when the id is found in the inventory.
    /// </summary>
    void checkForEquip(string param)
    {
        InventoryManager inventory = Main.instance.playerProfile.inventoryManager;
        InventoryItem invitem = inventory.getItem(param);
        if (invitem != null)    //if item is owned, equip it
        {
            equipInventoryItem(invitem);
        }
    }


    /// <summary>
    /// Completion callback passed to StoreItem.purchase. Every result other than Success is handled
    /// as a lack of funds, using the item's own soft and hard prices.
    /// </summary>
    void onPurchaseDone(StoreItem.PurchaseResult purchaseResult, StoreItem item)
    {
        if (purchaseResult == StoreItem.PurchaseResult.Success)
        {
            if (item.inventoryType == InventoryItem.eType.Weapon)
            {
                // A newly bought weapon is offered its remaining upgrades before it is equipped.
                showBuyAllUpgradesPopup(item);
            }

            checkForEquip(item.purchaseId);
            Main.instance.playerProfile.save();
        }

        else //if you dont have enough soft or hard currency
        {
            // The empty action sends useInsufficientFundsMemory to its default branch, which
            // scrolls back to the item.
            showInsufficentFundsPopup(item.softCurrency, item.hardCurrency, item, string.Empty);
        }
    }


    /// <summary>
    /// Soft currency is checked first, so at most one popup opens. When both balances already cover
    /// the prices, nothing is shown and nothing is remembered.
    /// </summary>
    private void showInsufficentFundsPopup(uint softCurrency, uint hardCurrency, StoreItemBase item, string action)
    {
        string fullItemId = (item != null) ? item.fullId : string.Empty;

        PlayerProfile profile = Main.instance.playerProfile;
        if (profile.softCurrency < softCurrency)
        {
            PopupConfirmation popup = PopupConfirmation.create();
            mPopup = popup;
            popup.setAllText(
                GrUtils.getLocalizedString("core:confirm_softcurrency_title"),
                GrUtils.getLocalizedString("core:confirm_softcurrency_body"),
                GrUtils.getLocalizedString("core:generic_store"),
                GrUtils.getLocalizedString("core:generic_cancel"));
            // "SOFT" or "HARD" becomes the callback identifier. fundsCallback uses it as the bank
            // destination and to choose the analytics event.
            popup.setCallback(fundsCallback, "SOFT", fullItemId);
        }
        else if (profile.hardCurrency < hardCurrency)
        {
            PopupConfirmation popup = PopupConfirmation.create();
            mPopup = popup;
            popup.setAllText(
                GrUtils.getLocalizedString("core:confirm_hardcurrency_title"),
                GrUtils.getLocalizedString("core:confirm_hardcurrency_body"),
                GrUtils.getLocalizedString("core:generic_store"),
                GrUtils.getLocalizedString("core:generic_cancel"));
            popup.setCallback(fundsCallback, "HARD", fullItemId);
        }

        // The memory is recorded only when a popup actually opened and an item was given.
        if (mPopup != null && item != null)
        {
            mInsufficientFundsMemory = new InsufficientFundsMemory(item, action);
        }
    }

    /// <summary>
    /// On Yes, the player is sent where currency can be bought: the bank view in the front end, the
    /// in-game inventory in MainGame, or a reload of the front-end scene from the lodge. The funds
    /// memory is kept so that a later purchase can return to the item.
    /// </summary>
    private void fundsCallback(PopupResponse response, string identifier, string fullItemId)
    {
        bool purchased = response.response == PopupResponse.eResponse.Yes;
        if (purchased)
        {
            FrontEndView view = getFrontEndView();
            if (view != null)
            {
                view.feio.goBank(identifier);
            }
            else
            {
                MainGame mainGame = Main.instance.currentGameMode as MainGame; // if the current gamemode is not null, then return the object as MainGame's type
                if (mainGame != null)
                {
                    uint deficet = 0;
                    if (mInsufficientFundsMemory != null)
                    {
                        deficet = mInsufficientFundsMemory.hardCurrencyDeficet;
                    }

                    // The hard-currency shortfall is passed so that the inventory can suggest an
                    // amount; it is 0 when nothing is remembered.
                    mainGame.showInventoryToBuyCash(deficet, inventoryPurchaseCallback);
                }
                else
                {
                    FrontEndLodge frontEndLodge = Main.instance.currentGameMode as FrontEndLodge;
                    if (frontEndLodge != null)
                    {
                        Main.instance.loadScene(Main.frontEndSceneName);
                    }
                }
            }
        }

        GrFlurry.eEvent eventId = GrFlurry.eEvent.Invalid;
        int price = 0;
        switch (identifier)
        {
            case "HARD":
                eventId = GrFlurry.eEvent.NotEnoughHardCurrency;
                // The logged value is the player's current balance of that currency, not the item
                // price. The last argument records whether the player accepted.
                price = (int)Main.instance.playerProfile.hardCurrency;
                break;

            case "SOFT":
                eventId = GrFlurry.eEvent.NotEnoughSoftCurrency;
                price = (int)Main.instance.playerProfile.softCurrency;
                break;
        }

        if (eventId != GrFlurry.eEvent.Invalid)
        {
            Main.instance.flurry.logEvent(eventId, fullItemId, price, purchased ? 1 : 0);
        }
        // The popup is destroyed after routing and logging, in every response case.
        PopupBase.destroyAndNull(ref mPopup);
    }

    private bool inventoryPurchaseCallback(bool b)
    {
        // The argument is ignored. The remembered item is resumed, and true is always returned.
        useInsufficientFundsMemory();
        return true;
    }

    private void showInsufficentLevelPopup(StoreItem item)
    {
        PlayerProfile profile = Main.instance.playerProfile;
        // The level is checked again here, so the popup appears only while the requirement is
        // still unmet.
        if (profile.xpManager.currentLevel < item.levelRequirement)
        {
            PopupConfirmation popup = PopupConfirmation.create();
            mPopup = popup;
            popup.setAllText(
                GrUtils.getLocalizedString("core:confirm_itemlevel_title"),
                GrUtils.getLocalizedString("core:confirm_itemlevel_body"),
                GrUtils.getLocalizedString("core:generic_okay"),
                null);
            popup.setCallback(insufficientLevelCallback);
        }
    }

    private void insufficientLevelCallback(PopupResponse response, string identifier, string extraInfo)
    {
        PopupBase.destroyAndNull(ref mPopup);
    }

    private void showEnergyFullPopup()
    {
        PopupConfirmation popup = PopupConfirmation.create();
        // The popup manages itself and is not stored in any field, so popupVisible, isPopupBusy
        // and dismissPopup do not see it.
        popup.manageSelf();
        popup.setTitle(" ");
        popup.setBody(GrUtils.getLocalizedString("core:full_energy_body"));
        popup.setYes(GrUtils.getLocalizedString("core:generic_okay"));
        popup.setNo(null);
        popup.setCallback(null, null, null);
    }

    /// <summary>
    /// Starts a real-money purchase for a bank item. The result comes back to onBuyIapResult.
    /// </summary>
    void onBuyIap(string iapId)
    {
        BankItem bankItem = mBankItemMan.getItemByIap(iapId);

        GrDebug.assert(bankItem != null);
        GuiStoreUtils.purchaseIAP(bankItem, onBuyIapResult);
    }

    /// <summary>
    /// Unsuccessful states are ignored. Ids that are not bank items, such as pack ids, also do
    /// nothing here.
    /// </summary>
    void onBuyIapResult(string iapId, GrIap.ePurchaseState state)
    {
        if (state != GrIap.ePurchaseState.Success)
        {
            return;
        }

        // Add purchased item to player profile
        BankItem bankItem = mBankItemMan.getItemByIap(iapId);
        if (bankItem != null)
        {
            PlayerProfile profile = Main.instance.playerProfile;

            if (bankItem.hardCurrency > 0)
            {
                profile.addHardCurrency(bankItem.hardCurrency, iapId, "CREDIT_GC_PURCHASE");
            }

            if (bankItem.softCurrency > 0)
            {
                GWallet.AddSoftCurrency((int)bankItem.softCurrency, iapId, "CREDIT_SC");
            }

            // After the optional wallet credit, the soft amount is also added to the profile,
            // along with any energy in the item.
            profile.addSoftCurrency(bankItem.softCurrency);
            profile.energyManager.addEnergy(bankItem.energy);

            profile.save();

            mBankPurchaseCount++;
            // A completed bank purchase resumes the item the player was short of funds for, if one
            // was remembered.
            useInsufficientFundsMemory();
        }
    }

    void onBuyItemPackIap(string packId)
    {
        // storePackManager.purchasingPack acts as a lock: only one pack purchase can be in flight.
        // It is set before the store call and cleared again when the call reports it did not
        // start.
        if (string.IsNullOrEmpty(storePackManager.purchasingPack))
        {
            StorePack pack = storePackManager.getPack(packId);
            if (pack != null)
            {
                storePackManager.purchasingPack = pack.id;
                bool result = GuiStoreUtils.purchaseIAP(pack.purchaseId, onBuyItemPackIapResult);
                if (!result)
                {
                    storePackManager.purchasingPack = null;
                }
            }
        }
        else
        {
            GrSingleton<GrConsole>.instance.addMessage(GrConsole.eType.Message, "Ignoring pack purchase, another is already in progress.");
        }

    }
    
    /// <summary>
    /// Bundle ids, matched case-insensitively on the bundle prefix, are resolved by purchase id.
    /// Any other id is replaced by the pending purchasingPack and resolved by pack id, and that
    /// pending value is cleared.
    /// </summary>
    public void onBuyItemPackIapResult(string iapId, GrIap.ePurchaseState state)
    {
        StorePack pack;

        if (iapId.ToLower().Contains("com.zenmetor.deerhuntnew.bundle_pack"))
        {
            pack = storePackManager.getItemByPurchaseId(iapId);
        }
        else
        {
            if (!string.IsNullOrEmpty(storePackManager.purchasingPack))
            {
                iapId = storePackManager.purchasingPack;
                storePackManager.purchasingPack = null;
            }
            pack = storePackManager.getPack(iapId);
        }

        if (pack != null)
        {
            if (state == GrIap.ePurchaseState.Success)
            {
                // A successful purchase grants and equips the pack contents.
                unlockPackItems(pack, true);
            }
            else
            {
                //resshow the popup
                showPackPopup(pack);
            }
        }

        // Whatever the result, if no general popup is open afterwards, the next valid pack is
        // offered.
        if (mPopup == null)
        {
            showPackPopup(mStorePackMan.getValidItem(true, false));
        }
      
    }

    /// <summary>
    /// IAP-priced items go through the store. For other price types, an energy item is refused
    /// while energy is at capacity, and hard-priced items are paid from the balance. Any other
    /// price type does nothing after the energy check.
    /// </summary>
    void onBuyBank(string bankId)
    {
        BankItem bankItem = mBankItemMan.getItemByIap(bankId);
        if (bankItem != null)
        {
            if (bankItem.priceType == BankItem.EPriceType.iap)
            {
                onBuyIap(bankId);
            }
            else
            {
                EnergyManager energyManager = Main.instance.playerProfile.energyManager;
                if (bankItem.energy > 0 && energyManager.energy >= energyManager.capacity)
                {
                    showEnergyFullPopup();
                    return;
                }

                if (bankItem.priceType == BankItem.EPriceType.hard)
                {
                    uint hardCost = (uint)bankItem.price;
                    if (Main.instance.playerProfile.hardCurrency >= hardCost)
                    {
                        //if popup off for amounts above value && not in the tutorial
                        if (GrSingleton<GrTutorialManager>.instance.active == false && hardCost >= (uint)Main.instance.settings.getInt("hard_currency_popupvalue").value)
                        {
                            createHardCurrencyPopup(hardCost, bankId);
                        }
                        else
                        {
                            applyBankItemToPlayerProfile(bankItem);
                            refresh();
                            useInsufficientFundsMemory();
                        }
                    }
                    else
                    {
                        // Only the hard cost is passed, so the popup can only be the hard-currency
                        // variant.
                        showInsufficentFundsPopup(0, hardCost, bankItem, string.Empty);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces any confirmation already open. The bank id is carried as the callback identifier.
    /// </summary>
    private void createHardCurrencyPopup(uint currency, string bankId)
    {
        if (mHardCurrencyPopup != null)
        {
            mHardCurrencyPopup.destroy();
            mHardCurrencyPopup = null;
        }
        mHardCurrencyPopup = PopupConfirmation.create();
        mHardCurrencyPopup.setAllText(string.Empty, GrUtils.getLocalizedString("core:hardcurrency_spend"), GrUtils.getLocalizedString("core:generic_yes"), GrUtils.getLocalizedString("core:generic_no"));
        mHardCurrencyPopup.setCallback(currencyCallback, bankId, string.Empty);
    }

    /// <summary>
    /// A truthy response looks up the bank item by the identifier and applies it. The confirmation
    /// is destroyed in either case.
    /// </summary>
    private void currencyCallback(PopupResponse response, string identifier, string extraInfo)
    {
        if (response)
        {
            BankItem bankItem = mBankItemMan.getItemByIap(identifier);
            applyBankItemToPlayerProfile(bankItem);
            refresh();
        }
        mHardCurrencyPopup.destroy();
        mHardCurrencyPopup = null;
    }

    /// <summary>
    /// Credits the item's hard currency, soft currency and energy, then debits item.price as hard
    /// currency. Example: a bank item worth 500 soft priced at 30 hard gives +500 soft and −30
    /// hard. A null item is ignored.
    /// </summary>
    private void applyBankItemToPlayerProfile(BankItem item)
    {
        if (item != null)
        {
            PlayerProfile profile = Main.instance.playerProfile;
            if (item.hardCurrency > 0)
            {
                profile.addHardCurrency(item.hardCurrency, item.fullId, "CREDIT_GC_PURCHASE");
            }


            GWalletHelper.AddSoftCurrency((int)item.softCurrency, "CREDIT_SC", item.fullId);

            
            profile.addSoftCurrency(item.softCurrency);
            profile.energyManager.addEnergy(item.energy);

            if ((uint)item.price > 0)
            {
                profile.consumeHardCurrency((uint)item.price, item.fullId, "DEBIT_IN_APP_PURCHASE");
            }

            mBankPurchaseCount++;

            // The analytics event records the price and a purchase location derived from the
            // current scene mode.
            int location = GrFlurry.getPurchaseLocation(Main.instance.currentSceneMode);
            Main.instance.flurry.logEvent(GrFlurry.eEvent.HardCurrencyTransaction, item.fullId, (int)item.price, location);

        }
    }

    /// <summary>
    /// The popup is destroyed first, so the showPackPopup call below can open a new one. The
    /// identifier is the pack id given in showPackPopup.
    /// </summary>
    private void packPopupCallback(PopupResponse response, string identifier, string extraInfo)
    {
        PopupBase.destroyAndNull(ref mPopup);
        if (response)
        {
            onBuyItemPackIap(identifier);
        }


        // The profile is saved and the view refreshed whether or not the pack was bought.
        Main.instance.playerProfile.save();
        refresh();

        if (!response)
        {
            //Show other popup if a previous one was dismissed, some iap's appears for a report time, we dont want them to disaper forever
            showPackPopup(mStorePackMan.getValidItem(true, false));
        }
    }

    /// <summary>
    /// Only does something while a front-end view is active.
    /// </summary>
    private void refresh()
    {
        FrontEndView view = getFrontEndView();
        if (view != null)
        {
            view.refresh();
        }
    }

    /// <summary>
    /// Consumes the remembered item once. Weapons tagged "buyAllGunUpgrades" reopen the upgrades
    /// popup; other store items and bank items scroll the front end back to the item. The memory is
    /// cleared in every path.
    /// </summary>
    private void useInsufficientFundsMemory()
    {
        if (mInsufficientFundsMemory == null)
        {
            return;
        }

        StoreItem storeItem = mInsufficientFundsMemory.item as StoreItem;
        if (storeItem != null)
        {
            switch (mInsufficientFundsMemory.action)
            {
                case "buyAllGunUpgrades":
                    if (storeItem.inventoryType == InventoryItem.eType.Weapon)
                    {
                        showBuyAllUpgradesPopup(storeItem);
                    }
                    break;
                default:
                    FrontEndView view = getFrontEndView();
                    if (view != null)
                    {
                        view.scrollToTargetItem(storeItem.fullId);
                    }
                    break;
            }
        }
        else
        {
            BankItem bankItem = mInsufficientFundsMemory.item as BankItem;
            if (bankItem != null)
            {
                FrontEndView view = getFrontEndView();
                if (view != null)
                {
                    view.scrollToTargetItem(bankItem.fullId);
                }
            }
        }

        mInsufficientFundsMemory = null;
    }

    private void addError(string message)
    {
        GrConsole console = GrSingleton<GrConsole>.instance;
        // Messages are given a "Store: " prefix in the console.
        console.addMessage(GrConsole.eType.Error, "Store: " + message);
    }

    private void addMessage(string message)
    {
        GrConsole console = GrSingleton<GrConsole>.instance;
        console.addMessage(GrConsole.eType.Message, "Store: " + message);
    }

    /// <summary>
    /// Returns null whenever the current game mode is not FrontEnd. Callers use this to skip view
    /// work in other modes.
    /// </summary>
    private FrontEndView getFrontEndView()
    {
        FrontEnd frontEnd = Main.instance.currentGameMode as FrontEnd;
        if (frontEnd == null)
        {
            return null;
        }

        FrontEndView frontEndView = frontEnd.getCurrentView();
        return frontEndView;
    }
    #endregion

    #region InsufficentFundsMemory
    /// <summary>
    /// Pairs the item the player could not afford with an action tag; an empty tag means a plain
    /// item purchase.
    /// </summary>
    private class InsufficientFundsMemory
    {
        public StoreItemBase item;
        public string action;

        public InsufficientFundsMemory(StoreItemBase item, string action)
        {
            this.item = item;
            this.action = action;
        }

        /// <summary>
        /// Works out the item's hard cost (the buy-all-children price for the upgrades action,
        /// otherwise the hard price, or the price for hard-priced bank items) and returns what the
        /// balance lacks. Example: cost 120 with a balance of 45 gives 75, while a balance of 200
        /// gives 0.
        /// </summary>
        public uint hardCurrencyDeficet
        {
            get
            {
                uint cost = 0;
                StoreItem storeItem = item as StoreItem;
                if (storeItem != null)
                {
                    if (action == "buyAllGunUpgrades")
                    {
                        cost = storeItem.buyAllChildrenPrice.hard;
                    }
                    else
                    {
                        cost = storeItem.hardCurrency;
                    }
                }
                else
                {
                    BankItem bankItem = item as BankItem;
                    if (bankItem != null && bankItem.priceType == BankItem.EPriceType.hard)
                    {
                        cost = (uint)bankItem.price;
                    }
                }

                // The values are unsigned, so the subtraction happens only when the cost exceeds
                // the balance; otherwise it would wrap around.
                if (cost > Main.instance.playerProfile.hardCurrency)
                {
                    return cost - Main.instance.playerProfile.hardCurrency;
                }

                return 0;
            }
        }
    }
    #endregion
}
