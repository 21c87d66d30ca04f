/*
 * Runs the store screen of the front end. create hands the main store GUI object a list-building
 * callback for each tab. When a tab opens, its callback records the tab in mCategory, clears the
 * shared StoreList and fills it with rows for weapons, gear, items, faces, bank offers, newly
 * unlocked items or packs. Outside the tutorial, create and refresh pick the pack nearest
 * expiration, which drives the pack and "New" buttons. update re-checks that pack every frame and
 * may queue a recommendation popup after a failed mission. destroy unhooks the popup-queue and
 * pack callbacks, restores the avatar's equipped items and saves the profile.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Front End state for the Store 
/// </summary>
public class FrontEndViewStore : FrontEndView
{
	/// <summary>
	/// Rows of the tab that is open now. Each initList callback clears it before refilling, and
	/// getStoreListItem and getFirstBankItem search it by id or index, so those lookups only see
	/// the current tab.
	/// </summary>
	private StoreList mStoreList;
	/// <summary>
	/// The recommendation popup queued after a failed mission. While it is set, isPopupBusy reports
	/// true. destroyRecomdation or dismissPopup sets it back to null.
	/// </summary>
	private PopupConfirmation mHuntRecomdationPopup;
	private PopupBase mPopup;
	/// <summary>
	/// Kept only when create receives a non-null GUI object, so destroy can tell it the bank is
	/// being left.
	/// </summary>
	private Store_MainGUIO mStoreMainGUIO;
	/// <summary>
	/// Pack chosen by initValidPack outside the tutorial. While it is set, the pack button shows
	/// and the "New" button is hidden.
	/// </summary>
	private StorePack mValidPack;
	
	/// <summary>
	/// The store tabs. None (-1) means no tab has been built yet, so the first openCategory call
	/// always navigates. openCategory has no case for Face or Pack, so those tabs are entered only
	/// through their list callbacks.
	/// </summary>
	private enum eCategory
	{
		None = -1,
		Weapons = 0,
		Upgrades,
		Gear,
		Items,
		Bank,
		Face,
		Unlocked,		
		Pack,
		Count
	}
	/// <summary>
	/// Tab whose list was built last. Only setCategory writes it, and openCategory reads it to skip
	/// navigating to the tab that is already open.
	/// </summary>
	private eCategory mCategory = eCategory.None;
	
	/// <summary>
	/// Subscribes refresh to popup-queue changes, so the store rebuilds as popups come and go.
	/// destroy removes it with a new delegate for the same target and method, which delegate
	/// equality matches.
	/// </summary>
	public FrontEndViewStore() : base()
	{
		mStoreList = new StoreList();
		GrSingleton<GrGui>.instance.popupQueueChangedEvent += new GrGui.onPopupQueueChanged(refresh);
	}

	~FrontEndViewStore()
	{
	}

	/// <summary>
	/// Wires the tab callbacks, then prepares the top bar and, outside the tutorial, the pack popup
	/// and the pack and "New" buttons. A null fe skips the wiring and leaves mStoreMainGUIO unset.
	/// </summary>
	public override void create(GameObject guiRoot, Store_MainGUIO fe)
	{
		base.create(guiRoot, fe);

		// Friend list and leaderboard scores are cached only for a player logged in to Game
		// Center.
		if (GrSingleton<GrGameCenter>.instance.isLoggedIn())
		{
			GrSingleton<GrGameCenter>.instance.cachesFriendList();
			GrSingleton<Leaderboards>.instance.cacheScores(true);
		}
		
		// Initializing the GUI List Callbacks.
		if (fe != null)
		{
			fe.onGoShop = new Store_MainGUIO.GenericDelegate(onGoShop);
			fe.initListWeapons = new Store_MainGUIO.InitializeListCallback(initListWeapons);
			fe.initListGear = new Store_MainGUIO.InitializeListCallback(initListGear);
			fe.initListItems = new Store_MainGUIO.InitializeListCallback(initListItems);
			fe.initListBank = new Store_MainGUIO.InitializeListCallback(initListBank);
			fe.initListFace = new Store_MainGUIO.InitializeListCallback(initListFace);
			fe.initListUnlocked = new Store_MainGUIO.InitializeListCallback(initListUnlocked);
			fe.initListPack = new Store_MainGUIO.InitializeListCallback(initListPack);

			// The store_launch ad placement is shown only after the tutorial is finished.
			if (GrSingleton<GrTutorialManager>.instance.TutorialFinished)
			{
				AAds.PlayHaven.Show("store_launch");
			}
			
			mStoreMainGUIO = fe;
		}
		Main.instance.appirater.postSignificantEvents();
		GrSingleton<GrGui>.instance.topBar.active = true;
        GrSingleton<GrGui>.instance.topBar.enableButtons(true, true, true);

        // The pack popup and the pack and "New" buttons are skipped while the tutorial runs.
        // initValidPack checks the same flag again on its own.
        if (!GrSingleton<GrTutorialManager>.instance.active)
        {
            Main.instance.purchaseManager.showPackPopup();
            initValidPack();
            initNewItemsButton();
        }
	}
	
	public override void destroy()
	{
		// Runs before base.destroy, while the GUI object is still held.
		if (mStoreMainGUIO != null)
		{
			mStoreMainGUIO.checkIfLeavingBank();
		}
		
		GrSingleton<GrGui>.instance.topBar.active = false;
		base.destroy();

		GrSingleton<GrGui>.instance.popupQueueChangedEvent -= new GrGui.onPopupQueueChanged(refresh);		
		// Unregistered whether or not initPackButton ever registered it.
		GrGuiController.instance.unregisterCallback(GrGuiController.eCallback.FEPack, new GrGuiController.Callback(onFEPackCallback));
		// Make sure we restore the player avatar back to his default loadout.
        GrSingleton<GrAvatarManager>.instance.setToEquippedItems();

		// Tick the Visited store so that the daily bonus popup doesn't popup again
        Main.instance.playerProfile.visitedStoreTime = DateTime.Now;
		// Saved after the visit time is stamped, so the daily-bonus check sees this visit.
		Main.instance.playerProfile.save();
	}
	
	/// <summary>
	/// Runs every frame. It keeps the top bar on, may queue the recommendation popup, drops an
	/// expired pack and jumps to the unlocked tab when one is flagged.
	/// </summary>
	public override void update(float deltaTime)
	{
		base.update(deltaTime);

		// Forces the top bar back on each frame if something turned it off.
		if(!GrSingleton<GrGui>.instance.topBar.active)
		{
			GrSingleton<GrGui>.instance.topBar.active = true;
		}

        // Waits until the purchase manager has no popup. Clearing the failed-mission flag first
        // means the recommendation is queued once, not every frame.
        if (Main.instance.purchaseManager.popup == null && Main.instance.playerProfile.isPreviousMissionFailed)
        {
            Main.instance.playerProfile.isPreviousMissionFailed = false;
            createHuntRecomdations();
            // Daily bonus popup will get created when Recomdations popup destroyed
            Main.instance.playerProfile.dailyBonusManager.Active = false;
        }

		updateValidPack();

		// openCategory clears ShowUnlockedItem for the Unlocked tab, so this jump fires once per
		// flag.
		if(GrSingleton<GrChallengeGroupManager>.instance.ShowUnlockedItem)
		{
			openCategory(eCategory.Unlocked);
		}
	}

	/// <summary>
	/// Treats targetname as a store item id and opens the tab for its inventory type, scrolled to
	/// it. Types not listed do nothing. It then also tries targetname as a bank IAP id, so an id
	/// that matches both opens both in turn.
	/// </summary>
	public override void scrollToTargetItem(string targetname)
	{
		StoreItem item = Main.instance.purchaseManager.storeItemManager.getItemById(targetname);
        if (item != null)
	    {
            switch (item.inventoryType)
            {
                case InventoryItem.eType.Weapon:
                case InventoryItem.eType.WeaponFinish:
                case InventoryItem.eType.Scope:
                    mFEIO.goGuns(item.fullId);
                    break;
                case InventoryItem.eType.Consumable:
                case InventoryItem.eType.XRay:
                case InventoryItem.eType.IRed:
                case InventoryItem.eType.IKnife:
                    mFEIO.goItems(item.fullId);
                    break;
                case InventoryItem.eType.Face:
                    mFEIO.goFace(item.fullId);
                    break;
                case InventoryItem.eType.Shirt:
                case InventoryItem.eType.Vest:
                case InventoryItem.eType.Legs:
                case InventoryItem.eType.Feet:
                case InventoryItem.eType.Hands:
                case InventoryItem.eType.Hat:
                case InventoryItem.eType.Glasses:
                case InventoryItem.eType.Neck:
                    mFEIO.goGear(item.fullId);
                    break;
            }
	    }
        
        BankItem bankItem = Main.instance.purchaseManager.bankItemManager.getItemByIap(targetname);
	    if (bankItem != null)
	    {
            mFEIO.goBank(bankItem.fullId);
	    }

	}

	/// <summary>
	/// Returns the control state of the button named buttonname under StoreFrame. Failing that, it
	/// searches the item panels under Mover for one whose name text plus action-button name equals
	/// scrollTargetName plus buttonname. For example, a panel showing "Bow" with an action button
	/// named "Buy" matches the pair ("Bow", "Buy"). It returns NORMAL when FE_Main or a match is
	/// missing.
	/// </summary>
	public override UIButton.CONTROL_STATE getStateOfButton(string buttonname, string scrollTargetName)
	{
		GameObject tempFEMain = GameObject.Find("FE_Main");
		
		if(tempFEMain == null)
		{
			return UIButton.CONTROL_STATE.NORMAL;
		}
		
		// get some generic information
		GameObject tempStore = GrUnity.findChildRecursively(tempFEMain, "StoreRoot");
		GameObject tempStoreFrame = GrUnity.findChildRecursively(tempStore, "StoreFrame");
		GameObject tempListMover = GrUnity.findChildRecursively(tempStore, "Mover");
		GameObject[] tempItemPannels = null;
		
		if(tempListMover != null)
		{
			tempItemPannels = GrUnity.getChildObjects(tempListMover);
		}
		
		// The list of items inside the storeframe such as the tabs to scroll to different lists
		GameObject[] lItems = GrUnity.getChildObjects(tempStoreFrame);

		// StoreFrame's direct children are searched first, so a tab button wins over a panel
		// button with the same name.
		for (int i = 0; i < lItems.Length; i++)
		{
			UIButton[] lButtons = lItems[i].GetComponentsInChildren<UIButton>();
            for (int j = 0; j < lButtons.Length; ++j)
			{
				if (((UIButton)lButtons[j]).name == buttonname)
				{
					// we found the correct button in normal FE View, now get the collider
					return lButtons[j].controlState;
				}
			}
		}
	
		// most likely its inside an item pannel
		if(tempItemPannels != null && scrollTargetName != string.Empty)
		{
			// search for the target list
			for (int i = 0; i < tempItemPannels.Length; ++i)
			{
				Store_ItemPannel pannelScriptTemp = tempItemPannels[i].GetComponent<Store_ItemPannel>();

				// A panel without a Store_ItemPannel ends the whole search with NORMAL.
				if (pannelScriptTemp == null)
				{
					return UIButton.CONTROL_STATE.NORMAL;
				}

				string pannelTemp = pannelScriptTemp.nameField.Text;
				
				if (scrollTargetName + buttonname == pannelTemp + pannelScriptTemp.actButton.name && pannelScriptTemp.actButton != null)
				{
					return pannelScriptTemp.actButton.controlState;
				}
			}
		}
		return UIButton.CONTROL_STATE.NORMAL;
	}

	/// <summary>
	/// Leaves a single store button tappable. It disables every collider under StoreFrame's
	/// children and every panel action-button collider, then enables only the panel button matching
	/// scrollTargetName plus buttonname and any StoreFrame button named buttonname.
	/// </summary>
	public override void activateFrontEndButton(string buttonname, string scrollTargetName)
	{		
		GameObject tempFEMain = GameObject.Find("FE_Main");
		
		// exit if this button is made with a spacebasedlayout
		if(buttonname.ToLower() == "all")
		{
			return;
		}
		
		if(tempFEMain == null)
		{
			return;
		}
		
		GameObject tempStore = GrUnity.findChildRecursively(tempFEMain, "StoreRoot");
		GameObject tempStoreFrame = GrUnity.findChildRecursively(tempStore, "StoreFrame");
		GameObject tempListMover = GrUnity.findChildRecursively(tempStore, "Mover");

		GameObject[] tempItemPannels = null;
		if(tempListMover != null)
		{
			tempItemPannels = GrUnity.getChildObjects(tempListMover);
		}
		
		// The list of items inside the storeframe such as the tabs to scroll to different lists
		GameObject[] lItems = GrUnity.getChildObjects(tempStoreFrame);
		for (int i = 0; i < lItems.Length; i++)
		{
			Collider[] lColliders = lItems[i].GetComponentsInChildren<Collider>();
			for (int j = 0; j < lColliders.Length; ++j)
			{
				if (lColliders[j] != null)
				{
					lColliders[j].enabled = false;
				}
			}
		}
		
		// switch off all pannels
		if(tempItemPannels != null)
		{
			for (int i = 0; i < tempItemPannels.Length; ++i)
			{
				Store_ItemPannel pannelScriptTemp = tempItemPannels[i].GetComponent<Store_ItemPannel>();

				if (pannelScriptTemp != null && pannelScriptTemp.actButton.collider != null)
				{
					pannelScriptTemp.actButton.collider.enabled = false;
				}
			}
		}
		
		// most likely its inside an item pannel
		if(tempItemPannels != null && scrollTargetName != string.Empty)
		{
			// search for the target list
			for (int i = 0; i < tempItemPannels.Length; ++i)
			{
				Store_ItemPannel pannelScriptTemp = tempItemPannels[i].GetComponent<Store_ItemPannel>();

				// Panels without a Store_ItemPannel are skipped here, not treated as the end of
				// the search.
				if (pannelScriptTemp == null)
				{
					continue;
				}

				string pannelTemp = pannelScriptTemp.nameField.Text;
				
				if (scrollTargetName + buttonname == pannelTemp + pannelScriptTemp.actButton.name && pannelScriptTemp.actButton.collider != null)
				{
					// we found the correct button in normal FE View, now get the collider
					pannelScriptTemp.actButton.collider.enabled = true;
				}
			}
		}
		
		// With an empty buttonname, every StoreFrame collider stays disabled.
		if (buttonname != string.Empty)
		{
			// Find normal FE buttons.
			// The list of items inside the storeframe such as the tabs to scroll to different lists
			for (int i = 0; i < lItems.Length; i++)
			{
				UIButton[] lButtons = lItems[i].GetComponentsInChildren<UIButton>();
	            for (int j = 0; j < lButtons.Length; ++j)
				{
					if (((UIButton)lButtons[j]).name == buttonname)
					{
						Collider collider = ((UIButton)lButtons[j]).gameObject.GetComponent<Collider>();
						if (collider != null)
						{	// we found the correct button in normal FE View, now get the collider
							collider.enabled = true;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returning from the background rebuilds the rows and reapplies online purchase data.
	/// </summary>
	public override void onApplicationEnterForeground()
	{
		base.onApplicationEnterForeground();
		mStoreList.refresh();
		Main.instance.purchaseManager.applyOnlineInformation();
	}

	/// <summary>
	/// Also runs on every popup-queue change. It reapplies online purchase data, refreshes popups,
	/// rows and the top bar, then reselects the pack, which re-registers or unregisters the pack
	/// callback and resets the pack and "New" buttons.
	/// </summary>
	public override void refresh()
	{
		base.refresh();
		Main.instance.purchaseManager.applyOnlineInformation();
        GrSingleton<GrGui>.instance.refreshPopups();

		mStoreList.refresh();

		if (GrSingleton<GrGui>.instance.topBar != null)
		{
			GrSingleton<GrGui>.instance.topBar.refresh();
		}
		
		initValidPack();
	}
	
	public override bool isPopupBusy()
	{
		return mPopup != null || Main.instance.purchaseManager.isPopupBusy() || mHuntRecomdationPopup != null;
	}
	
	/// <summary>
	/// Closes at most one popup per call: the purchase manager's first, then mPopup, then the
	/// recommendation.
	/// </summary>
	public override void dismissPopup()
	{
		if (Main.instance.purchaseManager.isPopupBusy())
		{
			Main.instance.purchaseManager.dismissPopup();
		}
		else
		if (mPopup != null)
		{
			PopupBase.destroyAndNull(ref mPopup);
		}
        else if (mHuntRecomdationPopup != null)
        {
            mHuntRecomdationPopup.destroy();
            mHuntRecomdationPopup = null;
        }
	}

	/// <summary>
	/// Builds the recommendation popup and adds it to the popup queue. It tries the best gun first,
	/// then the best scope, then a random consumable, and the type label ("gun", "scope" or
	/// "consumable") follows whichever was found. The daily bonus stays off until
	/// destroyRecomdation turns it back on.
	/// </summary>
	private void createHuntRecomdations()
	{
        // Daily bonus popup will get created when Recomdations popup destroyed
        Main.instance.playerProfile.dailyBonusManager.Active = false;

        mHuntRecomdationPopup = PopupConfirmation.create("Core/Prefabs/PopUpHuntRecomdation");

        string type = string.Empty;
        StoreItemManager storeItemManager = Main.instance.purchaseManager.storeItemManager;
        StoreItem itemToRecomend = HuntRecomdations.getBestGun(storeItemManager);

        if (itemToRecomend != null)
        {
            type = GrUtils.getLocalizedString("core:gun");
        }
        else
        {
            itemToRecomend = HuntRecomdations.getBestScope(storeItemManager);
            if (itemToRecomend == null)
            {
                itemToRecomend = HuntRecomdations.getRandomConsumable(storeItemManager);
                type = GrUtils.getLocalizedString("core:consumable");
            }
            else
            {
                type = GrUtils.getLocalizedString("core:scope");
            }
        }

        if (itemToRecomend == null)
        {
            // With nothing to recommend it logs an error and returns before any text, callback or
            // queueing is set up.
            GrDebug.error("No item found for Recomdations ");
            return;
        }

        string body = String.Format(GrUtils.getLocalizedString("core:hunt_recommendation_body"), type);
        
        // Items with a hard-currency price get the hard-currency buy button; all others, including
        // free ones, get the soft-currency one.
        if (itemToRecomend.hardCurrency > 0)
        {
            mHuntRecomdationPopup.spawnYes("purchase_hard");
        }
        else
        {
            mHuntRecomdationPopup.spawnYes("purchase_soft");
        } 

        // Title, then the body with the type filled in, then the item's cost drawn in black as the
        // yes label, then the localized no label.
        mHuntRecomdationPopup.setAllText(GrUtils.getLocalizedString("core:hunt_recommendations"),
                                        body,
                                        itemToRecomend.getCostString(Color.black),
                                        GrUtils.getLocalizedString("core:generic_no"));
        string itemIconPath = itemToRecomend.displayTexturePath;
        // Only consumables take the "_popup" icon variant: a display path "X" becomes "X_popup".
        if (itemToRecomend.inventoryType == InventoryItem.eType.Consumable)
        {
            //All consumables look right at this size - special case for RocketBoots
            itemIconPath += "_popup";
        }
        mHuntRecomdationPopup.setItemIconWithDimensions(itemIconPath);
        mHuntRecomdationPopup.setItemIconText(itemToRecomend.displayName);
        // The item's full id comes back as the third argument of destroyRecomdation.
        mHuntRecomdationPopup.setCallback(destroyRecomdation, string.Empty, itemToRecomend.fullId);
        // Hidden before it is handed to the popup queue.
        mHuntRecomdationPopup.gameObject.SetActiveRecursively(false);
        GrSingleton<GrPopUpQueue>.instance.addPopUpToQueue(mHuntRecomdationPopup);
	}

    /// <summary>
    /// Handles the recommendation popup's answer. It removes the popup through the queue and logs
    /// the response code against the last mission's rule id. Yes scrolls the store to the item, and
    /// Backup buys it at once and refreshes the "New" button. The daily bonus is turned back on
    /// only when the purchase manager shows no popup.
    /// </summary>
    private void destroyRecomdation(PopupResponse response, string identifier, string fullItemId)
    {
        GrSingleton<GrPopUpQueue>.instance.destoryPopUp(mHuntRecomdationPopup);
        mHuntRecomdationPopup = null;
        if (Main.instance.playerProfile.mostRecentMission != null)
        {
            int trackId = response.response;
            Main.instance.flurry.logEvent(GrFlurry.eEvent.GunRecommendation, Main.instance.playerProfile.mostRecentMission.rule.id, trackId, (int)GrFlurry.eParameterKeys.Action);
        }
        if (response.response == ((int)PopupConfirmation.Response.Yes))
        {
			scrollToTargetItem(fullItemId);
        }
        if (response.response == ((int)PopupConfirmation.Response.Backup))
        {
			Main.instance.purchaseManager.purchase(fullItemId);
			initNewItemsButton();
        }

        if(Main.instance.purchaseManager.popup == null)
        {
            Main.instance.playerProfile.dailyBonusManager.Active = true;
        }
    }

    /// <summary>
    /// Takes a container from the pool, keyed by the prefab's name, and adds it to the GUI list.
    /// </summary>
    private UIStoreListItemContainer addListItem(GameObject prefab)
	{
		return base.mListItemPoolManager.addToList(mFEIO.list, prefab.name);
	}
	
	/// <summary>
	/// Adds every store item of one type. Outside the tutorial it first reorders the list in place:
	/// sale items move up to sit just below their section header, and headers with no items under
	/// them are dropped.
	/// </summary>
	private void addStoreItems(InventoryItem.eType type)
	{
		List<StoreItem> itemList = Main.instance.purchaseManager.storeItemManager.getStoreItemList(type);

		// The tutorial shows items in plain list order.
		if (GrSingleton<GrTutorialManager>.instance.active)
		{	// don't do the special sorting during tutorial.
			foreach(StoreItem item in itemList)
			{
				addStoreItem(item);
			}
			return;
		}

		// iInsertIndex is where the next sale item goes; iSection is the header seen last.
		// Example: [H1, a, b(sale), H2, c(sale)]. b moves to index 1, giving [H1, b, a, H2, c]. c
		// is already at the insert index, so it stays. An input [H1, H2, x] loses H1, because H2
		// follows it at once; iCount steps back so the loop resumes at the right place.
		int iInsertIndex = 0;
		StoreItem iSection = null;
		int iCount = 0;
		while (iCount < itemList.Count)
		{
			StoreItem item = itemList[iCount];
			if (item.isSectionHeader)
			{	//  Insert the section always at the top.
				if ((iSection != null) && (itemList.LastIndexOf(iSection) == (iCount-1))) // Check if the last section was only a Section alone.
				{
			 		iSection = null;
					itemList.RemoveAt(iCount-1);
					iCount--;
				}
				iSection = item;
				iInsertIndex = iCount + 1;
			}
			else if (item.isOnSale)
			{	//  Move all items on sale to the top (below the section).
				// Sale items the player owns are left where they are and do not advance the insert
				// index. Consumables always count, because more can be bought.
				if ((item.inventoryType == InventoryItem.eType.Consumable) || (Main.instance.playerProfile.inventoryManager.getItem(item.fullId) == null)) // Skip item if you already own it. (Doesn't count consumables, since you can buy multiple.)
				{
					if (iCount > iInsertIndex)
					{
						itemList.RemoveAt(iCount);
						itemList.Insert(iInsertIndex, item);
					}
					// Next time insert next.
					iInsertIndex++;
				}
			}
			iCount++;
		}
		// A header left as the very last entry has no items, so it is removed. iCount equals Count
		// here, so iCount-1 is the last index.
		if ((iSection != null) && (itemList.LastIndexOf(iSection) == (itemList.Count - 1))) // Check if last item is the Section.
		{
		 	iSection = null;
			itemList.RemoveAt(iCount-1);
		}
		
		foreach(StoreItem item in itemList)
		{
			addStoreItem(item);
		}
	}
	
	/// <summary>
	/// Adds one row for a store item. Face items, items shouldShowInList hides, and items whose
	/// parent storeItemParentIsOwned rejects are left out. Headers become section rows, and the
	/// inventory type picks the row prefab and row class.
	/// </summary>
	private void addStoreItem(StoreItem item)
	{
		// Faces are built by addFaceToStore, which gives them a buy delegate.
		if (item == null || item.inventoryType == InventoryItem.eType.Face)
		{
			return;
		}
		if (!item.shouldShowInList(Main.instance.playerProfile.inventoryManager))
		{
			return;
		}
		if (item.isSectionHeader)
		{
			GuiStoreUtils.addSectionToStore(mFEIO, mListItemPoolManager, item.displayName);
			return;
		}
		
		if (GuiStoreUtils.storeItemParentIsOwned(item))
		{
			StoreListItem res = null;
			UIStoreListItemContainer container = null;
			switch (item.inventoryType)
			{
				case InventoryItem.eType.Weapon:
					container = addListItem(mFEIO.listGun);
					res = new StoreListItemWeapon(container, item);
					break;
				case InventoryItem.eType.XRay:
				case InventoryItem.eType.IRed:
				case InventoryItem.eType.IKnife:
					container = addListItem(mFEIO.listItem);
					res = new UI.StoreListItemXRay(container, item);
					break;
				case InventoryItem.eType.Consumable:
					container = addListItem(mFEIO.listItem);
					res = new StoreListItemConsumable(container, item);
					break;
				default:
					container = addListItem(mFEIO.listItem);
					res = new StoreListItemGear(container, item);
					break;
			}

			if (res != null)
			{
				setupStoreItem(res);				
			}
		}
	}

	private void setupStoreItem(StoreListItem storeListItem)
	{
		if (storeListItem != null)
		{
			mStoreList.add(storeListItem);
		}
	}

	/// <summary>
	/// Adds a face row and points its Bank_Info buy button at onActionButtonPressedFace, passing
	/// the face's full id. A face row without Bank_Info is still added, just without that delegate.
	/// </summary>
	private void addFaceToStore(StoreItem item)
	{
		if (item == null)
		{
			return;
		}
		
		UIStoreListItemContainer container = addListItem(mFEIO.listAvatar);
		if (container != null)
		{	
			StoreListItemFace res = new StoreListItemFace(container, item);
			if (res != null)
			{
				// Set up double click delegate.
				Bank_Info bankInfo = res.obj.GetComponent<Bank_Info>();
				if (bankInfo != null)
				{
					bankInfo.buy.setDelegate(onActionButtonPressedFace, res.item.fullId);
				}
				
				// Add to our list of stuff.
				mStoreList.add(res);
			}
		}
	}
	
	/// <summary>
	/// Adds a bank offer row. Items with hudIndex 0 or above are skipped. "gwallet_" offers appear
	/// only on the Google store: the tapjoy combo gets the combo prefab, and the gold or silver VIP
	/// gets the VIP prefab only while that plan is not subscribed. Any other gwallet offer gets no
	/// container and is not added.
	/// </summary>
	private void addBankToStore(BankItem item)
	{
		if (item.isSectionHeader)
		{
			GuiStoreUtils.addSectionToStore(mFEIO, mListItemPoolManager, item.displayName);
			return;
		}
		
		bool bIsTapjoy = item.id.Contains("tapjoy");
		UIStoreListItemContainer container = null;

        if (item.hudIndex >= 0)
		{
			return;
		}
		if (item.id.Contains("gwallet_")) // only add VIP package on Android
		{
			// Android is platform specific.
			if (Main.instance.getDeviceStatus() == DeviceStatus.GOOGLE_STORE)
			{
				if (item.id.Contains("gwallet_tapjoy_combo"))
				{	
					container = addListItem(mFEIO.listCombo);
				}
				else if (item.id.Contains("gwallet_goldvip") && !Main.instance.isSubscriberToPlan(".gold"))
				{
					container = addListItem(mFEIO.listBuyVip);
				}
				else if (item.id.Contains("gwallet_silvervip") && !Main.instance.isSubscriberToPlan(".silver"))
				{
					container = addListItem(mFEIO.listBuyVip);
				}
			}
			else
			{
				return;
			}
		}
		else
		{
			// Tapjoy offers outside the gwallet group are hidden on the Google store.
			if (bIsTapjoy && (Main.instance.getDeviceStatus() == DeviceStatus.GOOGLE_STORE))
			{
				return;
			}
			
			if (bIsTapjoy)
			{
				container = addListItem(mFEIO.listGetBucks);
			}
			else 
			{
				container = addListItem(mFEIO.listBank);
			}
		}
		if (item != null && container != null)
		{

			// Repeats the tests used to pick the container, so the row class always matches the
			// prefab chosen above.
			StoreListItem res = null;
			if (item.id.Contains("gwallet_tapjoy_combo"))
			{
				res = new StoreListItemCombo(container, item, Main.instance.purchaseManager);
			}
			else if (item.id.Contains("gwallet_goldvip") && !Main.instance.isSubscriberToPlan(".gold"))
			{
				res = new StoreListItemVIP(container, item, Main.instance.purchaseManager);
			}
			else if (item.id.Contains("gwallet_silvervip") && !Main.instance.isSubscriberToPlan(".silver"))
			{
				res = new StoreListItemVIP(container, item, Main.instance.purchaseManager);
			}
			else if(bIsTapjoy)
			{
				res = new StoreListItemTapJoy(container, item);
			}
			else
			{
				res = new StoreListItemBank(container, item);
			}
			
			mStoreList.add(res);
		}
	}
	
	/// <summary>
	/// Adds one pack row; null packs and failed pool lookups add nothing.
	/// </summary>
	private void addPackToStore(StorePack pack)
	{
		if (pack == null)
		{
			return;
		}
		
		UIStoreListItemContainer container = addListItem(mFEIO.listPack);
		if (container != null)
		{	
			StoreListItemBase res;
			res = new StoreListItemPack(container, pack);
			mStoreList.add(res);
		}
	}
	
	/// <summary>
	/// Asks the GUI to open the tab with no scroll target. mCategory changes only when that tab's
	/// list callback calls setCategory.
	/// </summary>
	private void openCategory(eCategory category)
	{
		if (mCategory == category)
		{
			return;
		}
		
		switch(category)
		{
		case eCategory.Weapons:		mFEIO.goGuns(string.Empty); break;
		case eCategory.Upgrades:	mFEIO.goUpgrades(string.Empty); break;
		case eCategory.Gear:		mFEIO.goGear(string.Empty); break;
		case eCategory.Items:		mFEIO.goItems(string.Empty); break;
		case eCategory.Bank:		mFEIO.goBank(string.Empty); break;
		// The flag is cleared before navigating, so update stops reopening this tab.
		case eCategory.Unlocked:	GrSingleton<GrChallengeGroupManager>.instance.ShowUnlockedItem = false; mFEIO.goUnlockedItems(); break;
		}
	}
	
	/// <summary>
	/// The tests run on the tab being left, before mCategory changes. Leaving Unlocked refreshes
	/// the "New" button, and leaving Bank clears the purchase manager's insufficient-funds memory.
	/// Every switch, even to the same tab, re-equips the avatar and unloads unused assets.
	/// </summary>
	private void setCategory(eCategory category)
	{
		if (mCategory == eCategory.Unlocked)
		{
			//Make sure the "New" button goes away after the user visits the "New" store tab
			initNewItemsButton();
		}
		if (mCategory == eCategory.Bank)
		{
			// Exiting the Bank
			Main.instance.purchaseManager.clearInsufficientFundsMemory();
		}
		mCategory = category;
		if (mCategory == eCategory.Unlocked)
		{
			GrSingleton<GrChallengeGroupManager>.instance.ShowUnlockedItem = false;
		}
		// Very Dirty hack, I don't know why this cannot find the general weapon_stock when the player hits "Star" and enters the special item like the Explosive arrow.
		// When you navigate away from the gun you select the weapon box, pick a new weapon then everything works fine
		GrSingleton<GrAvatarManager>.instance.setToEquippedItems();

		// force unload to clear memory
		Resources.UnloadUnusedAssets();
	}	
    /// <summary>
    /// Picks the first tab. Insufficient funds remembered by the purchase manager win, then a
    /// pending unlocked item, then weapons.
    /// </summary>
    private void onGoShop()
    {
        if (Main.instance.purchaseManager.hasInsufficientFundsMemory)
        {
            openCategory(eCategory.Bank);
        }
        else if (GrSingleton<GrChallengeGroupManager>.instance.ShowUnlockedItem)
        {
            openCategory(eCategory.Unlocked);
        }
        else
        {
            openCategory(eCategory.Weapons);
        }
    }
	
	/// <summary>
	/// Builds the weapons tab: tapjoy bank rows first, then weapon rows. When arg names a weapon
	/// finish or scope whose parent weapon row exists, it opens that weapon's upgrade popup and
	/// scrolls to the parent. Otherwise it scrolls to the row for arg, or nowhere if there is none.
	/// </summary>
	private IUIListObject initListWeapons(UIScrollList scrollList, string arg)
	{
		setCategory(eCategory.Weapons);
		mStoreList.clear();

		string wepId = arg;
		Main.instance.purchaseManager.bankItemManager.applyDelegateToItems("tapjoy", new BankItemManager.Delegate(addBankToStore));
		addStoreItems(InventoryItem.eType.Weapon);
		
		StoreItem storeItem = Main.instance.purchaseManager.storeItemManager.getItemById(arg);
		if (storeItem != null)
		{
			if (storeItem.inventoryType == InventoryItem.eType.WeaponFinish || storeItem.inventoryType == InventoryItem.eType.Scope)
			{
				// Parent item should have been created before upgrade items
				if (storeItem.parent != null)
				{
					StoreListItemWeapon weapon = mStoreList.getItem(storeItem.parent.fullId) as StoreListItemWeapon;
					if (weapon != null)
					{
       					Main.instance.purchaseManager.showWeaponUpgradePopup(weapon);
						return getStoreListItem(storeItem.parent.fullId);
					}
				}
			}
		}
		
		return getStoreListItem(wepId);
	}
	
	/// <summary>
	/// Gear tab: tapjoy bank rows, then each clothing type in a fixed order. Face items are dropped
	/// inside addStoreItem.
	/// </summary>
	private IUIListObject initListGear(UIScrollList scrollList, string arg)
	{
		setCategory(eCategory.Gear);
		mStoreList.clear();
		
		Main.instance.purchaseManager.bankItemManager.applyDelegateToItems("tapjoy", new BankItemManager.Delegate(addBankToStore));
		
		addStoreItems(InventoryItem.eType.Face);
		addStoreItems(InventoryItem.eType.Shirt);
		addStoreItems(InventoryItem.eType.Vest);
		addStoreItems(InventoryItem.eType.Legs);
		addStoreItems(InventoryItem.eType.Feet);
		addStoreItems(InventoryItem.eType.Hands);
		addStoreItems(InventoryItem.eType.Hat);
		addStoreItems(InventoryItem.eType.Glasses);
		addStoreItems(InventoryItem.eType.Neck);

		return getStoreListItem(arg);
	}
	
	/// <summary>
	/// Items tab: consumables come first with no header, then X-ray, infrared and knife groups,
	/// each under its own localized header.
	/// </summary>
	private IUIListObject initListItems(UIScrollList scrollList, string arg)
	{
		setCategory(eCategory.Items);
		mStoreList.clear();
		
		Main.instance.purchaseManager.bankItemManager.applyDelegateToItems("tapjoy", new BankItemManager.Delegate(addBankToStore));
		addStoreItems(InventoryItem.eType.Consumable);

		GuiStoreUtils.addSectionToStore(mFEIO, mListItemPoolManager, GrSingleton<GrLocalizationManager>.instance.localize("store:listheader_xray"));
		addStoreItems(InventoryItem.eType.XRay);
		
		GuiStoreUtils.addSectionToStore(mFEIO, mListItemPoolManager, GrSingleton<GrLocalizationManager>.instance.localize("store:listheader_ired"));
		addStoreItems(InventoryItem.eType.IRed);
		
		GuiStoreUtils.addSectionToStore(mFEIO, mListItemPoolManager, GrSingleton<GrLocalizationManager>.instance.localize("store:listheader_knives"));
		addStoreItems(InventoryItem.eType.IKnife);

		return getStoreListItem(arg);
	}
	
	/// <summary>
	/// Returns null, so the face list opens with no scroll target.
	/// </summary>
	private IUIListObject initListFace(UIScrollList scrollList, string arg)
	{
		setCategory(eCategory.Face);
		mStoreList.clear();
		Main.instance.purchaseManager.storeItemManager.applyDelegateToItemType(InventoryItem.eType.Face, new StoreItemManager.Delegate(addFaceToStore));
		return null;
	}

	/// <summary>
	/// With nothing unlocked it returns to weapons without calling setCategory, so mCategory stays
	/// on the tab left behind.
	/// </summary>
	private IUIListObject initListUnlocked(UIScrollList scrollList, string arg)
	{
		List<StoreItem> unlockedItems = getUnlockedItems();
		if (unlockedItems.Count == 0)
		{
			// Nothing new to show, fall back to the weapons list.
			openCategory(eCategory.Weapons);
			return null;
		}

		setCategory(eCategory.Unlocked);
		mStoreList.clear();

		GuiStoreUtils.addSectionToStore(mFEIO, mListItemPoolManager, GrSingleton<GrLocalizationManager>.instance.localize("store:listheader_unlocked"));
		foreach(StoreItem item in unlockedItems)
		{
			addStoreItem(item);
		}
		return null;
	}

	private IUIListObject initListPack(UIScrollList scrollList, string arg)
	{
		setCategory(eCategory.Pack);
		mStoreList.clear();
		List<StorePack> lPacks = Main.instance.purchaseManager.storePackManager.getAllValidItems(false);
		// Sort by expiration date
		lPacks.Sort(delegate(StorePack a, StorePack b) { return a.ticksLeft.CompareTo(b.ticksLeft); });

		foreach(StorePack pack in lPacks)
		{
			addPackToStore(pack);
		}
		return null;
	}

	/// <summary>
	/// Builds the bank tab with every bank offer. arg "SOFT", "HARD" or "ENERGY" scrolls to the
	/// first row granting that resource; any other arg gives no scroll target.
	/// </summary>
	private IUIListObject initListBank(UIScrollList scrollList, string arg)
	{
        if (GrSingleton<GrTutorialManager>.instance.TutorialFinished)
        {
		    AAds.PlayHaven.Show("bank_launch");
        }
		setCategory(eCategory.Bank);
		mStoreList.clear();
		
		Main.instance.purchaseManager.bankItemManager.applyDelegateToItems(new BankItemManager.Delegate(addBankToStore));
		
		StoreListItem fillList = null;
		// try to find the first valid item, wich fits in this category
		switch (arg)
		{
			case "SOFT": fillList = getFirstBankItem(true, false, false); break;
			case "HARD": fillList = getFirstBankItem(false, true, false); break;
			case "ENERGY": fillList = getFirstBankItem(false, false, true); break;
		}
		
		if (fillList != null)
		{
			UIListItemContainer container = fillList.obj.GetComponent<UIListItemContainer>();
			if (container != null)
			{
				return container;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first row, in list order, whose bank item grants a requested resource; flags
	/// combine with OR. Example: with only hasHard set, an item granting 100 soft and 0 hard is
	/// skipped. Rows that are not bank items are ignored.
	/// </summary>
	private StoreListItem getFirstBankItem(bool hasSoft, bool hasHard, bool hasEnergy)
	{
		BankItemManager bankItemManager = Main.instance.purchaseManager.bankItemManager;
		for (int i=0; i<mStoreList.Count; ++i)
		{
			StoreListItem item = mStoreList.getItem(i) as StoreListItem;
			if (item != null)
			{
				BankItem bankItem = bankItemManager.getItemByIap(item.fullId);
				if (bankItem != null)
				{
					if ((bankItem.softCurrency > 0 && hasSoft) || (bankItem.hardCurrency > 0 && hasHard) || (bankItem.energy > 0 && hasEnergy))
					{
						return item;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Lists items whose level requirement equals the current level exactly and whose purchase id
	/// is not in the inventory. At level 7, an unowned item needing level 7 counts; one needing
	/// level 6 does not.
	/// </summary>
	private List<StoreItem> getUnlockedItems()
	{
		uint currentLevel = Main.instance.playerProfile.xpManager.currentLevel;
		List<StoreItem> newItems = new List<StoreItem>();
		List<StoreItem> items = Main.instance.purchaseManager.storeItemManager.CurrentStoreItemList;

		foreach(StoreItem item in items)
		{
			if(item.levelRequirement == currentLevel)
			{
				InventoryItem inventoryItem = Main.instance.playerProfile.inventoryManager.getItem(item.purchaseId);

				if(inventoryItem == null)
				{
					newItems.Add(item);
				}
			}
		}

		return newItems;
	}

	/// <summary>
	/// Finds the first item whose level requirement equals the current level and returns whether
	/// the player lacks it; returns false when no item matches.
	/// </summary>
	private bool hasUnlockedItems()
	{
		uint currentLevel = Main.instance.playerProfile.xpManager.currentLevel;
		List<StoreItem> items = Main.instance.purchaseManager.storeItemManager.CurrentStoreItemList;
		
		foreach (StoreItem item in items)
		{
			if (item.levelRequirement == currentLevel)
			{
				InventoryItem inventoryItem = Main.instance.playerProfile.inventoryManager.getItem(item.purchaseId);
				return inventoryItem == null;
			}
		}
		
		return false;
	}

	private void initNewItemsButton()
	{
		// The pack button takes precedence: "New" shows only when there is no valid pack.
		feio.showButtonByControlId("GUI_FE_NEW", mValidPack == null && hasUnlockedItems());
	}
	
	/// <summary>
	/// Shows the pack button when a pack is selected and registers the FEPack callback. Its text
	/// cycle shows fixed text in slot 0 and asks getPackTimeRemaining for slot 1. With no pack, the
	/// button is hidden and the callback unregistered.
	/// </summary>
	private void initPackButton()
	{
		bool show = (mValidPack != null);
		feio.showButtonByControlId("GUI_FE_PACK", show);
		if (show)
		{
			GrGuiController.instance.registerCallback(GrGuiController.eCallback.FEPack, new GrGuiController.Callback(onFEPackCallback));
			if (mFEIO.packButtonTextCycle != null)
			{
				mFEIO.packButtonTextCycle.setString(0, GrUtils.getLocalizedString("store:packbutton_text"));
				mFEIO.packButtonTextCycle.setStringQuery(1, new ButtonTextCycle.StringQuery(getPackTimeRemaining));
			}
		}
		else
		{
			GrGuiController.instance.unregisterCallback(GrGuiController.eCallback.FEPack, new GrGuiController.Callback(onFEPackCallback));
		}
	}
	
	private void initValidPack()
	{
		if (!GrSingleton<GrTutorialManager>.instance.active)
		{
			// The same call used for packs everywhere in this class, passing false.
			mValidPack = Main.instance.purchaseManager.storePackManager.getValidItemNearestExpiration(false);
			initPackButton();
			initNewItemsButton();
		}
	}
	
	/// <summary>
	/// Called each frame. Only a held pack that has stopped being valid triggers a reselect; while
	/// no pack is held, a new one appears only after initValidPack runs again.
	/// </summary>
	private void updateValidPack()
	{
		// if existing mValidPack expired, reset and get a new mValidPack.
		if (mValidPack != null && !mValidPack.isValid(false))
		{
			initValidPack();
		}
	}

	/// <summary>
	/// index is ignored; an empty string is returned when no pack is held.
	/// </summary>
	private string getPackTimeRemaining(int index)
	{
		if (mValidPack != null)
		{
			return mValidPack.getRemainingTime(StorePack.TimeFormat.Short | StorePack.TimeFormat.New);
		}
		return string.Empty;
	}
		
	/// <summary>
	/// With more than one valid pack, the pack button opens the packs view; otherwise it shows the
	/// held pack's popup, if still valid, and refreshes both buttons.
	/// </summary>
	private void onFEPackCallback(string argument)
	{
		List<StorePack> lPacks = Main.instance.purchaseManager.storePackManager.getAllValidItems(false);
		
		if (lPacks.Count > 1)
		{	// Goto PackHD View.
			feio.goPacks();
			return;
		}
		
		if (mValidPack != null && mValidPack.isValid(false))
		{
			Main.instance.purchaseManager.showPackPopup(mValidPack);
			initPackButton();
			initNewItemsButton();
		}
	}
	
	/// <summary>
	/// Returns the list container of the row with this id, or null, for example when arg is empty
	/// or the id belongs to another tab.
	/// </summary>
	private IUIListObject getStoreListItem(string fullId)
	{
		StoreListItemBase item = mStoreList.getItem(fullId);
		if (item != null)
		{
			UIStoreListItemContainer itemContainer = item.container;
			if (itemContainer != null)
			{
				return itemContainer;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Applies the chosen face. It stores the item id as the profile's skin type, sets it on the
	/// active avatar and marks the avatar dirty, saves the profile, then refreshes the store.
	/// Unknown ids do nothing.
	/// </summary>
	private void onActionButtonPressedFace(UIButton button, string param)
	{
		StoreItem item = Main.instance.purchaseManager.storeItemManager.getItemById(param);
		if (item == null)
		{
			return;
		}
		
		GrAvatar avatar = GrSingleton<GrAvatarManager>.instance.getActiveAvatar();
		PlayerProfile pp = Main.instance.playerProfile;

		pp.skinType = item.id;
		if (avatar != null)
		{
			GrSingleton<GrAvatarManager>.instance.getActiveAvatar().setSkinType("skin", item.id);
			GrSingleton<GrAvatarManager>.instance.getActiveAvatar().setDirty();
		}
		pp.save();

		refresh();
	}
	
	private void onActionButtonPressed(UIButton button, string param)
	{
		if (button != null)
		{
			// Records which button was pressed before the purchase call.
			GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = button.name;
		}

		// Action button in the store is either "close" or "purchase" - either way, we want to let IAPStore know
		Main.instance.purchaseManager.purchase(param);
	}
	
	/// <summary>
	/// Both helpers prefix "Store: " and differ only in the console message type.
	/// </summary>
	private void addError(string message)
	{
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage(GrConsole.eType.Error, "Store: " + message);
	}
	
	private void addMessage(string message)
	{
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage(GrConsole.eType.Message, "Store: " + message);
	}
}
