/*
 * Shows a timed store bundle in a confirmation popup. setupPackItem binds a StorePack and the
 * store and bank catalogues, fills up to four item slots, and sets the title, buy button and
 * percent-off text. Each slot's item id is looked up in the store catalogue first and then in the
 * bank catalogue by IAP id, and the visible icons are then spread evenly across the popup width.
 * update is meant to run every frame after setupPackItem: it refreshes the countdown and, every
 * itemRotationTime seconds, bumps a rotation counter that the pack uses to choose what each slot
 * shows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupPackage : PopupConfirmation
{
    
    private Popup_Package mGUI;
    private StorePack mPack;
    private StoreItemManager mStoreItemManager;
    private BankItemManager mBankItemManager;

    /// <summary>
    /// Time.time of the last slot refresh; update compares it against itemRotationTime to decide
    /// when to rotate.
    /// </summary>
    private float mTime;
    /// <summary>
    /// Passed to StorePack.getItem so a slot can cycle through alternatives; it only ever
    /// increases.
    /// </summary>
    private uint mRotationCount = 0;
    
    protected PopupPackage(GameObject obj) : base(obj)
	{
        if( obj != null )
        {
            mGUI = obj.GetComponentInChildren<Popup_Package>();
        }
    }
     
	public static PopupPackage create()
	{
        return create(null);
    }

    public static PopupPackage create(string optionalPrefab)
    {
        // A null or empty path recurses once with the default prefab, so both overloads end in the
        // same instantiate call.
        if (string.IsNullOrEmpty(optionalPrefab))
        {
            return create("Core/Prefabs/PopupPackage");
        }

        GameObject obj = instantiate(optionalPrefab);

        if (obj != null)
        {
            return new PopupPackage(obj);
        }

        return null;
    }

	public static void destroyAndNull(ref PopupPackage popup)
	{
		if(popup != null)
		{
			popup.destroy();
			popup = null;
		}
	}

    public override void destroy()
    {
        base.destroy();
    }

    public void setRemainingTime(string text)
    {
        mGUI.timeRemaining.Text = text;
    }
    
    /// <summary>
    /// False until setupPackItem has stored a pack; after that the pack's own validity check
    /// decides.
    /// </summary>
    public bool isValid()
    {
        if (mPack != null)
        {
            return mPack.isValid(false);
        }
        return false;
    }

    public void update()
    {
        // Reads mPack without a null check, so update must not run before setupPackItem.
        setRemainingTime(mPack.getRemainingTime(StorePack.TimeFormat.Long));

        // Example: with itemRotationTime 3 and mTime 10, the refresh fires on the first frame
        // after 13 seconds, then mTime takes that frame's time so the next refresh waits another 3
        // seconds.
        if (Time.time > mTime + mGUI.itemRotationTime)
        {
            mTime = Time.time;
            mRotationCount++;
            refreshPackItems();
        }
    }

    public override void applyOnlineInformations()
    {
        if (mPack != null)
        {
            // Replaces the "Buy" placeholder that setupPackItem puts on the yes button with the
            // pack's price string.
            setYes(mPack.priceString);

            // set up description
            setupDescription(mPack.oldPriceString, mPack.discount);
        }
    }

    public void setupPackItem(StorePack pack, StoreItemManager storeItemManager, BankItemManager bankItemManager)
    {
        if (pack == null) return;
        // These fields must be set before refreshPackItems, which reads the pack and both
        // managers; resetting mTime starts the rotation timer from now.
        mPack = pack;
        mStoreItemManager = storeItemManager;
        mBankItemManager = bankItemManager;
        mTime = Time.time;

        refreshPackItems();

        // Set the title
        setMainTitle(pack.title);
        // set the description
        setTitle(pack.displayName);

        // force poll the iap
        pack.pollPriceIapData();

        setNo(string.Empty);
        setYes("Buy");

        // set up description
        setupDescription(pack.oldPriceString, pack.discount);
    }

    public void setupItem(uint index, string texturePath, string itemName, uint quantity)
    {
        // An empty texture path hides the icon, which also drops it from the layout, because
        // spreadItems skips inactive icons.
        if (!string.IsNullOrEmpty(texturePath))
        {
            if (mGUI.packItemIcons != null && mGUI.packItemIcons[index] != null)
            {
                GuiStoreUtils.setTextureOnGameObjectAutoResize(texturePath, mGUI.packItemIcons[index], mGUI.iconMaxDimensions);
            }
        }
        else
        {
            mGUI.packItemIcons[index].SetActiveRecursively(false);
        }

        if (!string.IsNullOrEmpty(itemName))
        {
            if (mGUI.packItemText != null && mGUI.packItemText[index] != null)
            {
                mGUI.packItemText[index].Text = itemName;
            }
        }
        else
        {
            mGUI.packItemText[index].gameObject.SetActiveRecursively(false);
        }
        
        // Setup stack count, hiding if the item is 1.
        if (mGUI.packItemCount != null && mGUI.packItemCount[index] != null 
            && mGUI.packItemCountText != null && mGUI.packItemCountText[index] != null)
        {
            // The stack badge shows only for quantities above 1, so bank items, which
            // refreshPackItems always passes as 1, never show one.
            if (quantity > 1)
            {
                mGUI.packItemCount[index].SetActiveRecursively(true);
                mGUI.packItemCountText[index].Text = quantity.ToString();
            }
            else
            {
                mGUI.packItemCount[index].SetActiveRecursively(false);
            }
        }

        // A non-empty star text from the pack turns the ribbon on with that text; an empty one
        // hides the ribbon.
        string exclusiveItemNote = mPack.getItemStarText(index);
        setItemStar(index, !string.IsNullOrEmpty(exclusiveItemNote), exclusiveItemNote);
    }

    public void setItemStar(uint index, bool b, string exclusiveTag)
    {
        if (mGUI.packItemRibbon[index] != null 
            && mGUI.packItemRibbonText[index] != null)
        {
            mGUI.packItemRibbon[index].SetActiveRecursively(b);

            // Text is written only when the ribbon is shown; a hidden ribbon keeps whatever text
            // it had.
            if (b == true)
            {
                mGUI.packItemRibbonText[index].Text = exclusiveTag;
            }
        }
    }

    public void setupDescription(string oldPriceString, uint percentOff)
    {
        // The body is always cleared, and the old price argument is not shown here; only the
        // percentage is formatted into the localized template.
        mGUI.SetBody(string.Empty);
        // Setup percentage off text
        if( mGUI.percentOffText != null )
        {
            mGUI.percentOffText.Text = string.Format(GrUtils.getLocalizedString("core:package_percentoff"), percentOff);
        }
    }

    protected void refreshPackItems()
    {
        // There are always four slots, and each is filled from the pack using the current rotation
        // count.
        for (int i = 0; i < 4; i++)
        {
            uint count = mPack.getItemCount((uint)i);
            string itemId = mPack.getItem((uint)i, mRotationCount);
            string itemNameOverride = mPack.getItemNameOverride((uint)i);

            if (!string.IsNullOrEmpty(itemId))
            {
                // Only slots whose pack count is above 1 get the colour animation.
                mGUI.enableColorAnimation((uint)i, count > 1);
                // Try to look up the item in store and bank, we'll have to detect
                // if there's a duplication in ID.
                StoreItem storeItem = mStoreItemManager.getItemById(itemId);
                // When an id exists in both catalogues, the store item wins, and its own quantity
                // feeds the stack badge.
                if (storeItem != null)
                {
                    // A name override supplied by the pack wins over the catalogue display name.
                    if (string.IsNullOrEmpty(itemNameOverride))
                    {
                        itemNameOverride = storeItem.displayName;
                    }

                    setupItem((uint)i, storeItem.displayTexturePath, itemNameOverride, (uint)storeItem.quantity);
                }
                else
                {
                    // Bank items are matched by IAP id rather than item id; if neither catalogue
                    // knows the id, the slot is left as it was.
                    BankItem bankItem = mBankItemManager.getItemByIap(itemId);
                    if (bankItem != null)
                    {
                        if (string.IsNullOrEmpty(itemNameOverride))
                        {
                            itemNameOverride = bankItem.displayName;
                        }
                        setupItem((uint)i, bankItem.displayTexturePath, itemNameOverride, 1);
                    }
                }
            }
            else
            {
                // An empty slot gets a null texture and name, which hides both its icon and its
                // text.
                setupItem((uint)i, null, null, 1);
            }
        }
        // Layout runs after every refresh because hiding or showing slots changes which icons take
        // part.
        spreadItems();
    }

    protected void spreadItems()
    {
        // calculate total width of icons
        float totalIconWidthPx = 0;
        List<SimpleSprite> icons = new List<SimpleSprite>();
        foreach (GameObject itemIcon in mGUI.packItemIcons)
        {
            if (itemIcon.active)
            {
                SimpleSprite iconSprite = itemIcon.GetComponent<SimpleSprite>();
                if (iconSprite != null)
                {
                    icons.Add(iconSprite);
                    totalIconWidthPx += iconSprite.width;
                }
            }
        }
        if (icons.Count > 0)
        {
            // The leftover width is split into one gap per icon, with half a gap at each edge.
            // Example: popupWidth 400 and three 80-wide icons give a gap of 160/3 ≈ 53.3; the
            // centres land at about -133.3, 0 and 133.3, symmetric about zero. If the icons are
            // wider than the popup, the gap clamps to 0 and they are packed edge to edge starting
            // from the left.
            float totalGapPx = Mathf.Max(0, (mGUI.popupWidth - totalIconWidthPx) / icons.Count);
            float startPx = -mGUI.popupWidth / 2f + totalGapPx / 2f;
            foreach (SimpleSprite icon in icons)
            {
                // Only the x of the world-space position changes; y and z stay where the prefab
                // put them.
                Vector3 v = icon.transform.position;
                v.x = startPx + icon.width / 2f;
                icon.transform.position = v;
                startPx += icon.width + totalGapPx;
            }
        }
    }

}
