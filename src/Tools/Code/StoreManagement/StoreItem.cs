/*
 * Models one purchasable store entry parsed from XML, with an optional tree of upgrade children, a
 * discountable price and the buying flow. The constructor reads the entry's fields and builds its
 * children recursively from the upgrades node. purchase checks funds and may ask for confirmation
 * in a popup when the hard-currency cost is large. It then calls purchaseItem, which debits
 * currency, adds the inventory item, saves the profile and reports through the callback that
 * purchase stored. unlockItem and unlockChildren grant items without payment, and prices live in
 * the nested Price class.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class StoreItem : StoreItemBase
{

	public delegate void OnPurChaseDoneCallBack(PurchaseResult isPurchased, StoreItem item);
		
	public StoreItem(XmlNode node) : base(node)
	{
		mDisplayName 						= GrXml.getString(node, "display_name", string.Empty);
		mDisplayTexturePath 				= GrXml.getString(node, "display_texture");
		mDescription 						= GrXml.getString(node, "description", string.Empty);
		mQuantity 							= GrXml.getInt(node, "quantity", 1);
		mLevelRequirement 					= GrXml.getUint(node, "level_req", 0);
		mEquipRating 						= GrXml.getUint(node, "equip_rating", 0);
		mCurrency 							= new Price(GrXml.getUint(node, "soft_currency", 0), GrXml.getUint(node, "hard_currency", 0));

		string inventoryType 				= GrXml.getString(node, "inventory_type", "Invalid");
		GrUtils.stringToEnum(inventoryType, out mInventoryType);
		
		string displayCondition 			= GrXml.getString(node, "display_condition");
		GrUtils.stringToEnum(displayCondition, out mDisplayCondition);
		
		XmlNode upgradesNode 				= GrXml.getChild(node, "upgrades");
		if (upgradesNode != null)
		{
			mChildList 						= new List<StoreItem>();
			mChildDict						= new Dictionary<string, StoreItem>();

			// Upgrade levels count from 1 in document order and only advance on upgrade nodes. A
			// child with no equip rating of its own takes its level as its rating, so a third
			// upgrade without equip_rating gets 3.
			uint level 						= 1;
			for (XmlNode current = upgradesNode.FirstChild; current != null; current = current.NextSibling)
			{
				if (current.Name == "upgrade")
				{
					StoreItem child 		= new StoreItem(current, level);
					// Linking the parent lets fullId on the child prefix the parent's id.
					child.mParent 			= this;
					mChildList.Add(child);

					// Child ids must be unique within one parent because getChildById looks them
					// up in this dictionary.
					GrDebug.assert(!mChildDict.ContainsKey(child.id), string.Format("Already have a store item called {0} for item {1}.", child.id, this.id));
					mChildDict.Add(child.id,child);
					
					++level;
				}
				else if (current.Name == "buy_all_price")
				{
					// A buy_all_price node sets the bundle price for all upgrades. Without one,
					// the price stays at zero from the field initializer.
					mBuyAllChildrenPrice	= new Price(GrXml.getUint(current, "soft_currency", 0), GrXml.getUint(current, "hard_currency", 0));
					mBuyAllChildrenDisplayDiscount = GrXml.getUint(current, "displayed_discount", 0);
				}
			}
		}
		
		// Only descriptions containing a colon are kept, like the localization keys passed to
		// getLocalizedString elsewhere. Any other text, including the empty default, becomes
		// empty.
		if (!mDescription.Contains(":"))
			mDescription = string.Empty;
	}

	/// <summary>
	/// Used for upgrade children, where equipRating is the upgrade level. It is applied only when
	/// the node gave no nonzero equip_rating.
	/// </summary>
	public StoreItem(XmlNode node, uint equipRating) : this (node)
	{
		if (mEquipRating == 0)
			mEquipRating = equipRating;
	}

	~StoreItem()
	{
	}

	/// <summary>
	/// Searches direct children only, and returns null when the item has no upgrades or the id is
	/// unknown.
	/// </summary>
	public StoreItem getChildById(string id)
	{
		StoreItem child;
		if ((mChildDict == null) || !mChildDict.TryGetValue(id, out child))
		{
			return null;
		}
		return child;
	}

	/// <summary>
	/// The callback is stored first because currencyCallback and purchaseItem report through it,
	/// possibly only after the player answers a popup.
	/// </summary>
	public void purchase(OnPurChaseDoneCallBack callback)
	{
		PlayerProfile profile 				= Main.instance.playerProfile;
		mPurchaseCallback 					= callback;
		// The purchase is refused if either price part exceeds the player's balance. When both
		// fall short, only the soft-currency shortfall is logged, because of the else-if.
		if ((mCurrency.soft > profile.softCurrency) || (mCurrency.hard > profile.hardCurrency))
		{
			GuiStoreUtils.addMessage("Cannot afford " + fullId);

			if (mCurrency.soft > profile.softCurrency)
			{
				Main.instance.flurry.logEvent(GrFlurry.eEvent.NotEnoughSoftCurrency, fullId, profile.softCurrency);
			}
			else if (mCurrency.hard > profile.hardCurrency)
			{
				Main.instance.flurry.logEvent(GrFlurry.eEvent.NotEnoughHardCurrency, fullId, profile.hardCurrency);
			}

			mPurchaseCallback(PurchaseResult.InsufficientFunds, this);
		}
		else
		{
			// Hard-currency costs at or above the hard_currency_popupvalue setting ask for
			// confirmation first, except during an active tutorial. Smaller costs and soft-only
			// costs are bought at once. With a threshold of 10, a cost of 10 shows the popup and a
			// cost of 9 does not.
			if ( mCurrency.hard > 0 ) 
			{
				if (!GrSingleton<GrTutorialManager>.instance.active && mCurrency.hard >= (uint)Main.instance.settings.getInt("hard_currency_popupvalue").value)
				{
					createHardCurrencyPopup( mCurrency.hard );
				}
				else
				{
					purchaseItem();
				}
			}
			else
			{
				purchaseItem();
			}
		}
	}

	private void createHardCurrencyPopup(uint currency)
	{
        // Destroys any popup still open, so each item has at most one confirmation popup.
        if (mHardCurrencyPopup != null)
        {
            mHardCurrencyPopup.destroy();
            mHardCurrencyPopup = null;
        }

        mHardCurrencyPopup = PopupConfirmation.create();
		mHardCurrencyPopup.setAllText(string.Empty, GrUtils.getLocalizedString("core:hardcurrency_spend"), GrUtils.getLocalizedString("core:generic_yes"), GrUtils.getLocalizedString("core:generic_no"));
		mHardCurrencyPopup.setCallback(currencyCallback, string.Empty, string.Empty);
    }

	/// <summary>
	/// A yes completes the purchase and a no reports Fail. The popup is destroyed in both cases,
	/// which also turns isPopupBusy back to false.
	/// </summary>
	private void currencyCallback(PopupResponse response, string identifier, string extraInfo)
	{
        if ((bool)response)
        {
            purchaseItem();
        }
        else
        {
		    mPurchaseCallback(PurchaseResult.Fail, this);
        }

        mHardCurrencyPopup.destroy();
        mHardCurrencyPopup = null;
    }

	/// <summary>
	/// Debits the effective, discounted prices. Soft currency goes through both the wallet helper
	/// and the profile even when it is zero; hard currency is debited only when nonzero. The
	/// profile is saved right after the debit and the inventory add, before the added item is
	/// checked.
	/// </summary>
	public void purchaseItem()
	{
		PlayerProfile profile 				= Main.instance.playerProfile;
		
		GWalletHelper.SubtractSoftCurrency((int) mCurrency.soft, "DEBIT_SC", purchaseId + " Qty:" + mQuantity);
		profile.consumeSoftCurrency(mCurrency.soft);

		if ( mCurrency.hard > 0 )
		{
            profile.consumeHardCurrency(mCurrency.hard, purchaseId + " Qty:" + mQuantity, "DEBIT_IN_APP_PURCHASE");
		}
		
		InventoryManager 		inventoryManager 			= profile.inventoryManager;
		InventoryItem			item						= inventoryManager.addItem(purchaseId, mInventoryType, mQuantity);
		
        profile.save();

		if (item == null)
		{
			mPurchaseCallback(PurchaseResult.Fail, this);
			return;
		}

		// Transactions for the current tutorial's target item are not reported to analytics.
		if (!isTutorialItem())
        {
		    reportFlurryTransaction(fullId, mCurrency.soft, mCurrency.hard);
        }

		// Free children, with both prices zero, are bought along with the parent through their own
		// purchaseItem, which reports to the child's own stored callback.
		if (mChildList != null)
		{
			foreach (StoreItem child in mChildList)
			{
				if ((child.hardCurrency == 0) && (child.softCurrency == 0))
				{
					child.purchaseItem();
				}
			}
		}

		if (mPurchaseCallback != null)
		{
			mPurchaseCallback(PurchaseResult.Success, this);
		}
	}

	/// <summary>
	/// Grants the item without payment. Children are granted too: all of them when unlockChildren
	/// is true, otherwise only the free ones. Recursive calls pass save as false, so only the
	/// outermost call saves the profile.
	/// </summary>
	public void unlockItem(bool save, bool unlockChildren)
	{
		InventoryManager		inventoryManager 	= Main.instance.playerProfile.inventoryManager;
		InventoryItem			item				= inventoryManager.addItem(purchaseId, mInventoryType, mQuantity);
		if (mChildList != null)
		{
			foreach (StoreItem child in mChildList)
			{
				if (unlockChildren || ((child.hardCurrency == 0) && (child.softCurrency == 0)))
				{
					child.unlockItem(false, unlockChildren);
				}
			}
		}

		if (save)
		{
			Main.instance.playerProfile.save();
		}
	}

	/// <summary>
	/// Grants every direct child and, through unlockItem with unlockChildren true, all of their
	/// descendants, but not this item itself.
	/// </summary>
	public void unlockChildren(bool save)
	{
		if (childList != null)
		{
			foreach (StoreItem child in mChildList)
			{
				child.unlockItem(false, true);
			}
		}

		if (save)
		{
			Main.instance.playerProfile.save();
		}
	}

	/// <summary>
	/// A null sale clears the discount. A sale that is invalid, or whose condition fails, leaves
	/// the current discount unchanged.
	/// </summary>
	public void setSale(StoreSale sale)
	{
		if (sale == null)
		{
			mCurrency.discount		= 0;
		}
		else if (sale.valid && sale.getValidityOfCondition())
		{
			mCurrency.discount		= sale.discount;
		}
	}
	
	public void setDiscount(uint discount)
	{
		mCurrency.discount = discount;
	}

	/// <summary>
	/// Converts a soft-only price to hard currency at 50 soft per hard unit, truncating, so a soft
	/// price of 120 gives 2. A hard price takes precedence.
	/// </summary>
	public uint getHardCurrency()
	{
		if (hardCurrency > 0)
		{
			return hardCurrency;
		}
		if (softCurrency > 0)
		{
			return softCurrency / 50;
		}
		return 0;
	}

	/// <summary>
	/// The reverse of getHardCurrency: a hard price of 3 gives 150, and with both prices zero the
	/// result is 0.
	/// </summary>
	public uint getSoftCurrency()
	{
		if (hardCurrency > 0)
		{
			return hardCurrency * 50;
		}
		if (softCurrency > 0)
		{
			return softCurrency;
		}
		return 0;
	}

	
	public uint softCurrency
	{
		get { return mCurrency.soft; }
	}

	public uint hardCurrency
	{
		get { return mCurrency.hard; }
	}

	public uint discount
	{
		get { return mCurrency.discount; }
	}
	
	public bool isOnSale
	{
		get {return discount != 0; }
	}

	public uint levelRequirement
	{
		get { return mLevelRequirement; }
	}

	public int quantity
	{
		get { return mQuantity; }
	}
	
	public string displayName
	{
		get { return GrUtils.getLocalizedString(mDisplayName); }
	}

	public string description
	{
		get { return GrUtils.getLocalizedString(mDescription); }
	}

	public string displayTexturePath
	{
		get { return mDisplayTexturePath; }
	}

	public InventoryItem.eType inventoryType
	{
		get { return mInventoryType; }
	}

	public uint equipRating
	{
		get { return mEquipRating; }
	}
	
	public int childCount
	{
		get { return (mChildList == null) ? 0 : mChildList.Count; }
	}
	
	public List<StoreItem> childList
	{
		get { return mChildList; }
	}
	
	/// <summary>
	/// Counts the direct children whose purchaseId the inventory reports as owned.
	/// </summary>
	public int			numberOfChildrenOwned
	{
		get
		{
			InventoryManager		inventoryManager 	= Main.instance.playerProfile.inventoryManager;
			int		count								= 0;
			foreach (StoreItem store in mChildList)
			{
				if (inventoryManager.isItemOwned(store.purchaseId))
				{
					++count;
				}
			}
			return count;
		}
	}

    public Price buyAllChildrenPrice
    {
        get { return mBuyAllChildrenPrice; }
    }

    public uint buyAllChildrenDisplayDiscount
    {
        get { return mBuyAllChildrenDisplayDiscount; }
    }

	public DisplayCondition displayCondition
	{
		get { return mDisplayCondition; }
	}

	/// <summary>
	/// A hard price takes precedence over a soft one. The string is the currency symbol, then the
	/// color's ToString text, then the amount; it is empty when both prices are zero.
	/// </summary>
	private string		getCostString(Price price, Color color)
	{
		string		cost 						= string.Empty;
		if (price.hard > 0)
		{
			cost 								+= Globals.sCashCharacter;
			cost 								+= color.ToString();
            cost 								+= price.hard.ToString();
		}
		else if (price.soft > 0)
		{
			cost 								+= Globals.sCoinCharacter;
			cost 								+= color.ToString();
            cost 								+= price.soft.ToString();
		}
		return cost;
	}

	public string 		getCostString(Color color)
	{
		return getCostString(mCurrency, color);
	}

	public string 		getCostString()
	{
		return getCostString(Color.white);
	}
	
	public string 		getCostStringBuyAllChildren()
	{
		return getCostString(mBuyAllChildrenPrice, Color.white);
	}

	public string 		getCostStringBuyAllChildrenOriginalPrice()
	{
		// Rebuilds the pre-discount bundle price in hard currency only, from the displayed
		// discount. A hard price of 80 with a 20 percent display discount gives 80 / 0.8 = 100,
		// and the float result is truncated to uint.
		Price			price						= new Price(0, (uint) ((float)mBuyAllChildrenPrice.hard / (1.0f - ((float) mBuyAllChildrenDisplayDiscount / 100.0f))));
		return getCostString(price, Color.white);
	}

	public enum PurchaseResult
	{
		Success,
		InsufficientFunds,
		Fail
	}

	public enum DisplayCondition
	{
		Always,
		IfOwned,
		Never
	}

	public bool isPopupBusy()
	{
		return (mHardCurrencyPopup != null);
	}

    /// <summary>
    /// Closes the confirmation popup without invoking the purchase callback.
    /// </summary>
    public void dismissPopup()
    {
        mHardCurrencyPopup.destroy();
        mHardCurrencyPopup = null;
    }

	/// <summary>
	/// IfOwned items are listed only once the inventory owns their purchaseId, and unknown
	/// conditions are shown.
	/// </summary>
	public bool shouldShowInList(InventoryManager invManager)
	{
		switch (mDisplayCondition)
		{
			case DisplayCondition.Always:
				return true;

			case DisplayCondition.Never:
				return false;
				
			case DisplayCondition.IfOwned:
				return invManager.isItemOwned(purchaseId);
	
			default:
				return true;
		}
	}
	
	/// <summary>
	/// Sends one analytics event for each nonzero currency, tagged with a purchase location derived
	/// from the current scene mode.
	/// </summary>
	public static void reportFlurryTransaction(string fullId, uint softCurrency, uint hardCurrency)
	{
	    int 		currentContext 				= GrFlurry.getPurchaseLocation(Main.instance.currentSceneMode);
        if (softCurrency != 0)
        {
            Main.instance.flurry.logEvent(GrFlurry.eEvent.SoftCurrencyTransaction, fullId, (int) softCurrency, currentContext);
        }
        if (hardCurrency != 0)
        {
            Main.instance.flurry.logEvent(GrFlurry.eEvent.HardCurrencyTransaction, fullId, (int) hardCurrency, currentContext);
        }
	}
	

	/// <summary>
	/// True only while a tutorial is active and its current tutorial targets this item's fullId.
	/// </summary>
	private bool isTutorialItem()
	{
		if (GrSingleton<GrTutorialManager>.instance.active && GrSingleton<GrTutorialManager>.instance.CurrentTutorial != null)
		{
			return GrSingleton<GrTutorialManager>.instance.CurrentTutorial.isActiveTargetItem(fullId);
		}
		
		return false;
	}
	
	/// <summary>
	/// Keeps base prices apart from effective prices, so a discount can be changed or removed
	/// without losing the original amounts.
	/// </summary>
	public class Price
	{
		public Price(uint softPrice, uint hardPrice)
		{
			mBaseSoft						= softPrice;
			mBaseHard						= hardPrice;
			mEffectiveSoft					= softPrice;
			mEffectiveHard					= hardPrice;
		}

		public uint discount
		{
			get { return mDiscount; }
			set { mDiscount = value;  calculateEffectivePrices();}
		}

		public uint soft
		{
			get { return mEffectiveSoft; }
		}
		
		public uint hard
		{
			get { return mEffectiveHard; }
		}

		/// <summary>
		/// Applies an integer percentage: base 200 with discount 25 gives (75 * 200) / 100 = 150.
		/// The division truncates, so base 3 with discount 50 gives 1.
		/// </summary>
		private void calculateEffectivePrices()
		{
			mEffectiveSoft					= ((100 - mDiscount) * mBaseSoft)/100;
			mEffectiveHard					= ((100 - mDiscount) * mBaseHard)/100;
		}		

		private uint 						mBaseSoft;
		private uint 						mBaseHard;
		
		private uint 						mDiscount;
		
		private uint 						mEffectiveSoft;
		private uint 						mEffectiveHard;
	}
	
	private List<StoreItem>					mChildList;
	private Dictionary<string, StoreItem>	mChildDict;
	private Price 							mBuyAllChildrenPrice	= new Price(0, 0);

	private string 							mDisplayName;
	private string 							mDescription;
	private string 							mDisplayTexturePath;
	private InventoryItem.eType 			mInventoryType;
	
	private Price		 					mCurrency;
    private uint                            mBuyAllChildrenDisplayDiscount;
	private int 							mQuantity;
	
	private uint 							mLevelRequirement;
	private uint 							mEquipRating;
	
	/// <summary>
	/// Non-null while a hard-currency confirmation is on screen, which is what isPopupBusy reports.
	/// </summary>
	private PopupConfirmation 			    mHardCurrencyPopup					= null;
	/// <summary>
	/// Set by purchase and read by currencyCallback and purchaseItem.
	/// </summary>
	private OnPurChaseDoneCallBack	 		mPurchaseCallback;
	
	private DisplayCondition 				mDisplayCondition;
}
