/*
 * Binds one store entry to a list-row GameObject and fills that row's Store_ItemPannel from the
 * store item and the player's inventory. refresh first looks up the owned inventory item and
 * caches it in mInventoryItem. The button, sale and level-requirement setup steps then branch on
 * that cached value, so they rely on refresh having run first. When the row is hidden or removed,
 * the panel's sale text, buttons, icon or state are cleared. Focus changes on the panel call back
 * into onListItemFocus, which logs a view event and previews or clears the item on the active
 * avatar.
 */
using System;
using UnityEngine;

public class StoreListItem : StoreListItemBase
{
    /// <summary>
    /// Result of the inventory lookup made in refresh. Null means the player does not own the item,
    /// which selects the cost button, the sale or new label and the level lock. A non-null value
    /// selects the equip button instead.
    /// </summary>
    protected InventoryItem mInventoryItem = null;
    
    private GameObject mObject = null;
    protected StoreItemBase mItem = null;
    private static int smHiddenCount = 0;
    private static readonly int smHiddenUnload = 20;
    
    public StoreListItem(UIStoreListItemContainer obj, StoreItemBase item) : base(obj)
    {
        mObject = obj.gameObject;
        mItem = item;
    }
    
    public GameObject obj
    {
        get { return mObject; }
    }
    
    public StoreItemBase item
    {
        get { return mItem; }
    }
    
    public override string fullId
    {
        get { return mItem.fullId; }
    }
    
    public override void refresh()
    {
        // When the base class reports no refresh is needed, both the cached inventory item and the
        // panel keep their previous contents.
        if (!shouldRefresh())
            return;
        
        // The lookup runs before any panel setup because every setup step that depends on
        // ownership reads mInventoryItem.
        mInventoryItem = Main.instance.playerProfile.inventoryManager.getItem(item.purchaseId);
        
        // Only StoreItem entries fill the panel. Other StoreItemBase kinds just update the cached
        // inventory item.
        StoreItem storeItem = item as StoreItem;
        if (storeItem != null)
        {
            Store_ItemPannel p = obj.GetComponent<Store_ItemPannel>();
            if (p != null)
            {
                setupStoreItemPanel(p, storeItem);
            }
        }
    }
    
    public override void onHidden(UIStoreListItemContainer listItemContainer)
    {
        // A hidden row gives up its sale text, buttons and icon texture, and the next refresh sets
        // them again.
        Store_ItemPannel p = obj.GetComponent<Store_ItemPannel>();
        if (p != null)
        {
            p.clearSale();
            p.clearButtons();
            clearStoreItemPanelIcon(p);
        }
        
        base.onHidden(listItemContainer);
    }
    
    public override void onRemovedFromList(UIStoreListItemContainer listItemContainer)
    {
        Store_ItemPannel p = obj.GetComponent<Store_ItemPannel>();
        if (p != null)
        {
            p.ClearState();
        }
        
        base.onRemovedFromList(listItemContainer);
    }
    
    protected override void onListItemFocus(bool opening, bool listFocus)
    {
        // We only do one the of the paths
        if (!listFocus)
            return;
        
        // From here on, only list-focus changes on StoreItem entries are handled.
        StoreItem storeItem = item as StoreItem;
        if (storeItem == null)
            return;
        
        if (opening)
        {
            // ViewItem is logged only when focus opens, with 1 if the player owns the item and 0
            // if not.
            InventoryItem inventoryItem = Main.instance.playerProfile.inventoryManager.getItem(storeItem.purchaseId);
            bool itemInInventory = (inventoryItem != null);
            Main.instance.flurry.logEvent(GrFlurry.eEvent.ViewItem, storeItem.fullId, itemInInventory ? 1 : 0);
        }
        
        GrAvatar avatar = GrSingleton<GrAvatarManager>.instance.getActiveAvatar();
        // The avatar preview applies only to inventory types the avatar manager accepts, and only
        // when an active avatar exists.
        if (!GrAvatarManager.isAvatarInventoryType(storeItem.inventoryType) ||
            avatar == null)
        {
            return; // Bail if we don't have a valid store item or avatar
        }

        if (opening)
        {
            GrSingleton<GrAvatarManager>.instance.onItemPreview(storeItem);
        }
        else
        {
            // On close the preview is cleared and the avatar is marked dirty.
            GrSingleton<GrAvatarManager>.instance.onItemPreviewClear(storeItem);
            avatar.setDirty();
        }
    }
    
    protected virtual void setupStoreItemPanel(Store_ItemPannel panel, StoreItem storeItem)
    {
        panel.setItemFullId(storeItem.fullId);
        // Plain assignment replaces any earlier handler, so repeated refreshes leave one focus
        // callback on the panel.
        panel.onFocusChanged = onListItemFocus;
        setupStoreItemPanelName(panel, storeItem);
        setupStoreItemPanelDesc(panel, storeItem);
        setupStoreItemPanelIcon(panel, storeItem);
        setupStoreItemPanelButtons(panel, storeItem);
        setupStoreItemPanelSale(panel, storeItem);
        // For unowned items the level step enables or disables every action button, so it has to
        // run after the cost button is set up.
        setupStoreItemPanelLevelReq(panel, storeItem);
    }
    
    protected virtual void setupStoreItemPanelButtons(Store_ItemPannel panel, StoreItem storeItem)
    {
        // Item is in inventory or not?
        if (mInventoryItem == null)
            setupStoreItemPanelCostButton(panel, storeItem);
        else
            setupStoreItemPanelEquipButtons(panel, storeItem);
    }
    
    protected virtual void setupStoreItemPanelName(Store_ItemPannel panel, StoreItem storeItem)
    {
        panel.setNameText(storeItem.displayName);
    }
    
    protected virtual void setupStoreItemPanelDesc(Store_ItemPannel panel, StoreItem storeItem)
    {
        panel.setDescText(storeItem.description);
    }

    protected virtual void setupStoreItemPanelIcon(Store_ItemPannel panel, StoreItem storeItem)
    {
        GuiStoreUtils.setTextureOnGameObject(storeItem.displayTexturePath, panel.sampleIcon);
    }
    
    protected virtual void clearStoreItemPanelIcon(Store_ItemPannel panel)
    {
        GuiStoreUtils.clearTextureOnGameObject(panel.sampleIcon);
    }
    
    protected virtual void setupStoreItemPanelSale(Store_ItemPannel panel, StoreItem storeItem)
    {
        string saleOrNewText = null;
        // The sale or new label appears only for unowned or consumable items; in every other case
        // null is passed to setSaleText.
        if (mInventoryItem == null || mInventoryItem.type == InventoryItem.eType.Consumable)
        {
            uint discount = storeItem.discount;
            if (discount > 0)
            {
                // set discount text
                string localizedText = GrSingleton<GrLocalizationManager>.instance.localize("store:label_sale");
                // The discount is passed as format argument 0; for example, a discount of 25 is
                // inserted into the localized sale label.
                saleOrNewText = String.Format(localizedText, discount);
            }
            else
            {
                // set new text
                uint curLevel = Main.instance.playerProfile.xpManager.currentLevel;
                // "New" appears only when the requirement equals the current level and that level
                // is above 1. For example, a level 5 player sees it on a level 5 item, but a level
                // 1 player never does.
                if (storeItem.levelRequirement == curLevel && curLevel > 1)
                {
                    saleOrNewText = GrSingleton<GrLocalizationManager>.instance.localize("store:label_new");
                }
            }
        }
        
        panel.setSaleText(saleOrNewText);
    }
    
    protected virtual void setupStoreItemPanelLevelReq(Store_ItemPannel panel, StoreItem storeItem)
    {
        if (mInventoryItem == null)
        {
            // For example, a requirement of 6 at level 5 locks the item: the level text becomes
            // the localized label followed by "6", and all action buttons are disabled.
            bool locked = storeItem.levelRequirement > Main.instance.playerProfile.xpManager.currentLevel;
            if (locked)
            {
                string leveltext = GrUtils.getLocalizedString("store:item_levelreq") + storeItem.levelRequirement.ToString();
                panel.setLevelText(leveltext);
                // Index -1 applies the state to every action button.
                setPanelActionButtonState(-1, UIButton.CONTROL_STATE.DISABLED, panel);
            }
            else
            {
                setPanelActionButtonState(-1, UIButton.CONTROL_STATE.NORMAL, panel);
                panel.setLevelText(string.Empty);
            }

            panel.enableLockIcon(locked);
        }
        else
        {
            // Owned items never show a lock or level text.
            panel.setLevelText(string.Empty);
            panel.enableLockIcon(false);
        }
    }
    
    protected virtual void setupStoreItemPanelCostButton(Store_ItemPannel panel, StoreItem storeItem)
    {
        PlayerProfile playerProfile = Main.instance.playerProfile;
        int capacity = 0;
        int currencyTypeInt = 0;
        Store_ItemPannel.eStatusColor color = Store_ItemPannel.eStatusColor.Available;
        // Hard currency wins whenever its price is above zero. Otherwise the soft price is shown,
        // even when it is zero. The currency type is 1 for hard and 0 for soft, and the status is
        // Unavailable when the price exceeds the player's balance.
        if (storeItem.hardCurrency > 0)
        {
            if (storeItem.hardCurrency > playerProfile.hardCurrency)
                color = Store_ItemPannel.eStatusColor.Unavailable;
            else
                color = Store_ItemPannel.eStatusColor.Available;
            
            currencyTypeInt = 1;
            capacity = (int)storeItem.hardCurrency;
        }
        else
        {
            if (storeItem.softCurrency > playerProfile.softCurrency)
                color = Store_ItemPannel.eStatusColor.Unavailable;
            else
                color = Store_ItemPannel.eStatusColor.Available;
            
            currencyTypeInt = 0;
            capacity = (int)storeItem.softCurrency;
        }
        
        panel.setCostStatus((int)color);
        panel.setCost(currencyTypeInt, capacity);
        
        UIButton withoutPanelActButton = panel.actButton;
        // Clicking buy sends this control id with the item's fullId as its argument.
        withoutPanelActButton.controlId = "GUI_BUY_ITEM";
        withoutPanelActButton.controlIdArgument = item.fullId;
    }
    
    protected virtual void setupStoreItemPanelEquipButtons(Store_ItemPannel panel, StoreItem storeItem)
    {
        panel.setButtonType(Store_ItemPannel.ButtonType.Equip);
        
        UIButton equipButton = panel.actButton;
        // When the panel has no action button, only the button type is set.
        if (equipButton == null)
            return;

        equipButton.controlId = getEquipItemControlId();
        // The equip argument always targets slot 0.
        equipButton.controlIdArgument = getEquipItemControlIdArg(0);

        // An already equipped item shows the equipped label and a disabled button, so it cannot be
        // equipped again.
        if (mInventoryItem.isEquipped())
        {
            equipButton.Text = GrUtils.getLocalizedString("core:generic_equipped");
            equipButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
        else
        {
            equipButton.Text = GrUtils.getLocalizedString("core:generic_equip");
            equipButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }
    }
    
    protected void setPanelActionButtonState(int buttonIndex, UIButton.CONTROL_STATE state, Store_ItemPannel panel)
    {
        // A negative index changes every action button. An index at or past the array length
        // changes nothing.
        int numActionButtons = panel.actionButtons.Length;
        
        // Do all if buttonIndex is negative
        if (buttonIndex < 0)
        {
            // Do all
            for (int iIndex = 0; iIndex < numActionButtons; iIndex++)
            {
                panel.actionButtons[iIndex].SetControlState(state);
            }
        }
        // Only do specified if buttonIndex is in bounds
        else if (buttonIndex < numActionButtons)
        {
            panel.actionButtons[buttonIndex].SetControlState(state);
        }
    }
    
    protected string getEquipItemControlId()
    {
        string ret = "GUI_EQUIP_ITEM";
        return ret;
    }
    
    protected string getEquipItemControlIdArg(int slotIndex)
    {
        return item.purchaseId + '~' + slotIndex.ToString();
    }
}
