/*
 * Runs an in-game store panel with a fixed set of item slots and three modes. Each refresh pulls
 * slot contents per mode through the queryItemData delegate. Buy and use presses are passed out
 * through buyItemCallback and useItemCallback, and the owner reports purchase outcomes back
 * through onPurchaseResponse, which can switch modes. Initialization runs once, from Awake or the
 * first setMode, and creates the per-slot buy buttons plus the shared buy, confirm and cancel
 * buttons. mSelectedItem, with -1 meaning none, drives the highlight, the description text and
 * which shared buttons are visible.
 */
using UnityEngine;

public class HUDStoreNew : MonoBehaviour
{
	[System.Serializable]
	public class ItemGUI
	{
		public UIRadioBtn buttonItem;
		public SimpleSprite iconItem;
		public SpriteText countItem;
		public SimpleSprite countBorderItem;
		public UIButton buttonBuy;

		public bool Value { get	{ return buttonItem.Value; } set { buttonItem.Value = value; }}
		
		public void setActive(bool b)
		{
			if (buttonItem != null)
			{
				buttonItem.gameObject.SetActiveRecursively(b);
			}
		}

		public void setCountActive(bool b)
		{
			if (countItem != null)
			{
				countItem.gameObject.SetActiveRecursively(b);
			}
			if (countBorderItem != null)
			{
				countBorderItem.gameObject.SetActiveRecursively(b);
			}
		}

		public void setBuyActive(bool b)
		{
			if (buttonBuy != null)
			{
				buttonBuy.gameObject.SetActiveRecursively(b);
			}
		}

		public void setBuyData(string buttonText, UIButton.Delegate callback, string callbackParam)
		{
			if (buttonBuy != null)
			{
				buttonBuy.spriteText.Text = buttonText;
				buttonBuy.setDelegate(callback, callbackParam);
			}
		}

		public void setIconTexture(string texturePath)
		{
			if (iconItem != null)
			{
				GuiStoreUtils.setTextureOnGameObject(texturePath, iconItem.gameObject);
			}
		}
		
		public void setCountString(string str)
		{
			if (countItem != null)
			{
				countItem.Text = str;
			}
		}
	}

	public enum Mode
	{
		None = 0,
		Consumables = 1,
		HardCurrency = 2
	}

	public enum ItemType
	{
		Consumable = 0,
		HardCurrency = 1
	}

	/// <summary>
	/// Slot contents returned by queryItemData; a null result hides the slot. itemType decides
	/// whether the slot shows a count or its own buy button. inventoryFullId is passed to the
	/// callbacks and is compared across refreshes to spot changed contents.
	/// </summary>
	public class ItemData
	{
		public string name;
		public string description;
		public string inventoryFullId;
		public string priceString;
		public int quantity;
		public string iconPath;
		public ItemType itemType;
	}

	public Transform[] attachBuy;
	public Transform attachSharedBuy;
	public Transform attachConfirm;
	public Transform attachCancel;

	public Transform highlightObject;

	public int numItems = 6;
	public ItemGUI[] itemsGui;

	public UIButton buttonConfirm;
	public UIButton buttonCancel;
	public UIButton buttonSharedBuy;

	public UIButton prefabBuy;
	public UIButton prefabConfirm;
	public UIButton prefabCancel;

	public SpriteText textItem;
	public SpriteText textDesc;

	/// <summary>
	/// Amount quoted in the insufficient-currency message the next time hard-currency mode is set
	/// up; it is cleared after being shown once.
	/// </summary>
	private uint mHardCurrencyNeeded = 0;

	private int mSelectedItem = -1;
	/// <summary>
	/// Empty until initialize sizes it to numItems. It holds the most recent data for each slot and
	/// is indexed by slot id and mSelectedItem.
	/// </summary>
	private ItemData[] mItemData = new ItemData[0];

	public delegate ItemData QueryItemData(Mode mode, int id);
	public QueryItemData queryItemData;

	public delegate void BuyItem(string inventoryFullId);
	public BuyItem buyItemCallback;

	public delegate void UseItem(string inventoryFullId);
	public UseItem useItemCallback;

	private Mode mMode = Mode.None;
	/// <summary>
	/// When not None, overrides whatever mode is passed to setMode.
	/// </summary>
	private Mode mModeRestriction = Mode.None;

	private bool mInitialized = false;

	/// <summary>
	/// Initializes if needed and applies any restriction. It acts only when the mode actually
	/// changes, so repeated calls with the same mode do nothing. Items are refreshed before the
	/// mode setup, so setupModeConsumables selects slot 2 using that slot's fresh data.
	/// </summary>
	public void setMode(Mode mode)
	{
		if (!mInitialized)
		{
			initialize();
		}
		
		if (mModeRestriction != Mode.None)
		{
			mode = mModeRestriction;
		}
		
		if (mode != mMode)
		{
			mMode = mode;
			refreshItems();
			
			switch (mMode)
			{
			case Mode.None:
				setupModeNone();
				break;
			case Mode.Consumables:
				setupModeConsumables();
				break;
			case Mode.HardCurrency:
				setupModeHardCurrency();
				break;
			}

			animateIn();
		}
	}

	/// <summary>
	/// Passing None clears the restriction and requests mode None.
	/// </summary>
	public void setModeRestricted(Mode mode)
	{
		mModeRestriction = mode;
		setMode(mModeRestriction);
	}

	/// <summary>
	/// Lifts the restriction without changing the current mode.
	/// </summary>
	public void clearModeRestriction()
	{
		mModeRestriction = Mode.None;
	}

	public Mode getMode()
	{
		return mMode;
	}

	public Mode getModeRestriction()
	{
		return mModeRestriction;
	}

	public bool isModeRestricted()
	{
		return mModeRestriction != Mode.None;
	}

	public void setHardCurrencyNeeded(uint needed)
	{
		mHardCurrencyNeeded = needed;
	}

	/// <summary>
	/// A success in hard-currency mode returns to consumables, and insufficient funds in
	/// consumables mode switches to hard currency; other failures only refresh. The final
	/// refreshItems re-queries every slot and recomputes the confirm button from the fresh
	/// quantities.
	/// </summary>
	public void onPurchaseResponse(StoreItem.PurchaseResult purchaseResult)
	{
		if (purchaseResult == StoreItem.PurchaseResult.Success)
		{
			if (mMode == Mode.Consumables)
			{
				ItemData itemData = mItemData[mSelectedItem];
				if (itemData != null && itemData.itemType == ItemType.Consumable)
				{
					buttonConfirm.gameObject.SetActiveRecursively(itemData.quantity > 0);
				}
			}
			else if (mMode == Mode.HardCurrency)
			{
				setMode(Mode.Consumables);
			}
		}
		else
		{
			if (mMode == Mode.Consumables)
			{
				if (purchaseResult == StoreItem.PurchaseResult.InsufficientFunds)
				{
					setMode(Mode.HardCurrency);
				}
			}
		}

		refreshItems();
	}

	/// <summary>
	/// In the tutorial, registers button positions before refreshing and animating.
	/// </summary>
	public void onVisible()
	{
		if (Globals.sGameMode == Globals.EGameMode.Tutorial)
		{
			addTutorialButtonInfo();
		}
		refreshItems();
		animateIn();
	}

	/// <summary>
	/// Does nothing until queryItemData is assigned.
	/// </summary>
	public void refreshItems()
	{
		if (queryItemData == null)
		{
			return;
		}
		
		for (int i = 0; i < numItems; ++i)
		{
			setupItem(i);
		}

		refreshBuyUseButtonState();
	}

	/// <summary>
	/// With a consumable selected, the shared buy button shows, and the confirm (use) button shows
	/// only when quantity is above 0. For example, quantity 0 shows buy only and quantity 3 shows
	/// both. No selection or a hard-currency item hides both.
	/// </summary>
	public void refreshBuyUseButtonState()
	{
		bool buyButtonActive = false;
		bool useButtonActive = false;
		if (mSelectedItem >= 0)
		{
			ItemData itemData = mItemData[mSelectedItem];
			if (itemData != null && itemData.itemType == ItemType.Consumable)
			{
				buyButtonActive = itemData.quantity > 0;
				useButtonActive = true;
			}
		}

		buttonConfirm.gameObject.SetActiveRecursively(buyButtonActive);
		buttonSharedBuy.gameObject.SetActiveRecursively(useButtonActive);
	}

	/// <summary>
	/// Registers every slot's buttons except the last, then the three shared buttons.
	/// </summary>
	public void addTutorialButtonInfo()
	{
		for (int i = 0; i < numItems - 1; i++)
		{
			addButtonInfo(itemsGui[i].buttonItem);
			addButtonInfo(itemsGui[i].buttonBuy);
		}
		
		addButtonInfo(buttonConfirm);
		addButtonInfo(buttonSharedBuy);
		addButtonInfo(buttonCancel);
	}

	void Awake()
	{
		initialize();
	}

	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// Hard-currency slots hide their count and show their own buy button; consumable slots show
	/// their count and hide the buy button. Slots with null data only toggle the radio button.
	/// Hiding the selected slot also clears the selection.
	/// </summary>
	private void setItemActive(int id, bool b)
	{
		if (id >= 0 && id < numItems)
		{
			itemsGui[id].setActive(b);

			ItemData itemData = mItemData[id];
			if (itemData != null && itemData.itemType == ItemType.HardCurrency)
			{
				itemsGui[id].setCountActive(false);
				itemsGui[id].setBuyActive(b);
			}
			else if (itemData != null && itemData.itemType == ItemType.Consumable)
			{
				itemsGui[id].setCountActive(b);
				itemsGui[id].setBuyActive(false);
			}
		}

		if (mSelectedItem == id && !b)
		{
			setSelectedItem(-1);
		}
	}

	/// <summary>
	/// Ids of numItems or more become -1. Selecting a slot with null data recurses with -1, which
	/// deselects that slot and clears the text and highlight. mSelectedItem is updated before Value
	/// is set, so a re-entrant call for the same id stops at the early return. Selecting a
	/// consumable rebinds the shared buy button to that item's price and id.
	/// </summary>
	private void setSelectedItem(int id)
	{
		if (mSelectedItem == id)
		{
			return;
		}

		if (id >= numItems)
		{
			id = -1;
		}

		int oldItem = mSelectedItem;
		mSelectedItem = id;
		if (mSelectedItem > -1)
		{		
			ItemData itemData = mItemData[mSelectedItem];
			if (itemData != null)
			{
				setItemDescText(itemData.name, itemData.description);

				if (itemData.itemType == ItemType.Consumable)
				{
					buttonSharedBuy.spriteText.Text = itemData.priceString;
					buttonSharedBuy.setDelegate(new UIButton.Delegate(pressBuyEvent), itemData.inventoryFullId);
				}

				if (itemsGui[mSelectedItem].buttonItem != null)
				{
					setHighlightLocation(itemsGui[mSelectedItem].buttonItem.transform);
				}

				if (!itemsGui[mSelectedItem].Value)
				{
					itemsGui[mSelectedItem].Value = true;
				}
			}
			else
			{
				setSelectedItem(-1);
			}
		}
		else
		{
			if (oldItem > -1)
			{
				itemsGui[oldItem].Value = false;
			}

			setItemDescText(string.Empty, string.Empty);
			setHighlightLocation(null);
		}

		refreshBuyUseButtonState();
	}

	/// <summary>
	/// A null location hides the highlight by scaling it to zero; otherwise it is moved to the
	/// button's world position, shifted along z.
	/// </summary>
	private void setHighlightLocation(Transform location)
	{
		if (highlightObject != null)
		{
			if (location == null)
			{
				highlightObject.transform.localScale = Vector3.zero;
			}
			else
			{
				highlightObject.transform.localScale = Vector3.one;
				highlightObject.transform.position = location.transform.position + new Vector3(0f, 0f, -2.1f);
			}
		}
	}

	private void setItemDescText(string itemName, string desc)
	{
		textItem.Text = itemName;
		textDesc.Text = desc;
	}

	private void setupModeNone()
	{
		buttonCancel.gameObject.SetActiveRecursively(true);

		setSelectedItem(-1);
		setItemDescText(string.Empty, string.Empty);
	}

	/// <summary>
	/// Preselects slot 2; if that slot has no data, the selection ends up as -1.
	/// </summary>
	private void setupModeConsumables()
	{
		buttonCancel.gameObject.SetActiveRecursively(true);

		setSelectedItem(2);
	}

	/// <summary>
	/// For example, a needed amount of 50 is formatted into the "needed" message once; later
	/// entries show the generic message.
	/// </summary>
	private void setupModeHardCurrency()
	{
		buttonCancel.gameObject.SetActiveRecursively(true);

		setSelectedItem(-1);

		string str1 = GrUtils.getLocalizedString("core:hudstore_insufficient_currency_1");
		string str2 = string.Empty;
		if (mHardCurrencyNeeded > 0)
		{
			str2 = string.Format(GrUtils.getLocalizedString("core:hudstore_insufficient_currency_2_needed"), mHardCurrencyNeeded);
			mHardCurrencyNeeded = 0;
		}
		else
		{
			str2 = GrUtils.getLocalizedString("core:hudstore_insufficient_currency_2");
		}

		setItemDescText(str1, str2);
	}

	/// <summary>
	/// The buy data and icon are reset only when the slot's inventoryFullId differs from the
	/// previous refresh, so the texture is not reloaded every time. Counts are capped and
	/// zero-padded: 5 shows "x05" and 150 shows "x99".
	/// </summary>
	private void setupItem(int id)
	{
		string oldFullId = (mItemData[id] == null) ? string.Empty : mItemData[id].inventoryFullId;

		// store data off the query item callback
		ItemData itemData = queryItemData(mMode, id);
		mItemData[id] = itemData;

		if (itemData != null)
		{
			setItemActive(id, true);

			if (oldFullId != itemData.inventoryFullId)
			{
				itemsGui[id].setBuyData(itemData.priceString, new UIButton.Delegate(pressBuyEvent), itemData.inventoryFullId);
				itemsGui[id].setIconTexture(itemData.iconPath);
			}

			if (itemData.itemType == ItemType.Consumable)
			{
				int quantity = Mathf.Min(99, itemData.quantity);
				itemsGui[id].setCountString("x" + quantity.ToString("00"));
			}
		}
		else
		{
			setItemActive(id, false);
		}
	}

	/// <summary>
	/// Linear search of the slot radio buttons; returns -1 for null or for a button that belongs to
	/// no slot.
	/// </summary>
	private int getItemId(UIRadioBtn button)
	{
		if (button != null)
		{
			for (int i = 0; i < numItems; ++i)
			{
				if (button == itemsGui[i].buttonItem)
				{
					return i;
				}
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Reacts only to a button turning on; buttons turning off are ignored, since selecting another
	/// slot covers that.
	/// </summary>
	private void pressItemToggleEvent(IUIObject button)
	{
		UIRadioBtn curButton = button as UIRadioBtn;
		if (curButton != null && curButton.Value)
		{
			GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = curButton.gameObject.name;

			int id = getItemId(curButton);
			if (id > -1)
			{
				setSelectedItem(id);
			}
		}
	}

	/// <summary>
	/// Uses the selected item when a callback and a selection exist, doing nothing if that slot's
	/// data is null; otherwise it falls back to the "GUI_INVENTORY" callback.
	/// </summary>
	private void pressUseEvent(UIButton button, string unused)
	{
		GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = button.name;

		if (useItemCallback != null && mSelectedItem > -1)
		{
			if (mItemData[mSelectedItem] != null)
			{
				useItemCallback(mItemData[mSelectedItem].inventoryFullId);
			}
		}
		else
		{
			UIManager.instance.runInvokeCallback("GUI_INVENTORY", string.Empty);
		}
	}

	/// <summary>
	/// In unrestricted hard-currency mode, cancel returns to consumables; otherwise it falls back
	/// to the "GUI_INVENTORY" callback.
	/// </summary>
	private void pressCancelEvent(UIButton button, string unused)
	{
		GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = button.name;

		if (mMode == Mode.HardCurrency && !isModeRestricted())
		{
			setMode(Mode.Consumables);
		}
		else
		{
			UIManager.instance.runInvokeCallback("GUI_INVENTORY", string.Empty);
		}
	}

	/// <summary>
	/// inventoryFullId is the parameter bound by setDelegate. Buttons bound in initialize carry an
	/// empty id until setupItem or setSelectedItem rebinds them.
	/// </summary>
	private void pressBuyEvent(UIButton button, string inventoryFullId)
	{
		GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = button.name;

		if (buyItemCallback != null)
		{
			buyItemCallback(inventoryFullId);
		}
	}

	private void addButtonInfo(SpriteRoot button)
	{
		GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(button.name,
			                                                     button.gameObject.transform.position,
			                                                     button.width,
			                                                     button.height,
			                                                     button.gameObject);
	}

	/// <summary>
	/// Animates only while the GameObject is active and has a UICascadeScale component.
	/// </summary>
	private void animateIn()
	{
		if (gameObject.active)
		{
			UICascadeScale script = gameObject.GetComponent<UICascadeScale>();
			if (script != null)
			{
				script.StartCascadeIn();
			}
		}
	}

	/// <summary>
	/// Guarded so it runs once. numItems is clamped to the itemsGui length, for example 6 with four
	/// entries becomes 4. The slot radio buttons are grouped under this transform and report to
	/// pressItemToggleEvent.
	/// </summary>
	private void initialize()
	{
		if (mInitialized)
		{
			return;
		}
		
		mInitialized = true;
		
		numItems = Mathf.Min(numItems, itemsGui.Length);
		mItemData = new ItemData[numItems];
		
		for (int i = 0; i < numItems; ++i)
		{
			UIRadioBtn buttonItem = itemsGui[i].buttonItem;
			if (buttonItem != null)
			{
				buttonItem.AddValueChangedDelegate(pressItemToggleEvent);
				buttonItem.SetGroup(transform);
			}
		}

		// Each buy button is moved to attachBuy[i]'s world position before being parented, which
		// keeps that position. Each slot therefore needs a buttonItem, and attachBuy needs
		// numItems entries. Any buttonBuy assigned beforehand is replaced.
		for (int i = 0; i < numItems; ++i)
		{
			UIButton button = Instantiate(prefabBuy) as UIButton;
			button.name = "ButtonBuy" + i.ToString();
			button.transform.position = attachBuy[i].position;
			button.setDelegate(new UIButton.Delegate(pressBuyEvent), string.Empty);
			button.transform.parent = itemsGui[i].buttonItem.transform;
			itemsGui[i].buttonBuy = button;
		}
		
		// The shared buttons are parented first and then zeroed in local space, so each sits
		// exactly on its attach point.
		buttonSharedBuy = Instantiate(prefabBuy) as UIButton;
		buttonSharedBuy.name = "ButtonSharedBuy";
		buttonSharedBuy.transform.parent = attachSharedBuy;
		buttonSharedBuy.transform.localPosition = Vector3.zero;
		buttonSharedBuy.setDelegate(new UIButton.Delegate(pressBuyEvent), string.Empty);

		buttonConfirm = Instantiate(prefabConfirm) as UIButton;
		buttonConfirm.name = "ButtonConfirm";
		buttonConfirm.transform.parent = attachConfirm;
		buttonConfirm.transform.localPosition = Vector3.zero;
		buttonConfirm.setDelegate(new UIButton.Delegate(pressUseEvent), string.Empty);
		GrEzGui.setLocalizedText(buttonConfirm.spriteText, "core:hudstore_use");
		BoxCollider collider = buttonConfirm.GetComponent<BoxCollider>();
		if (collider != null)
		{
			collider.center = new Vector3(0, 0, 0);
		}
		
		buttonCancel = Instantiate(prefabCancel) as UIButton;
		buttonCancel.name = "ButtonCancel";
		buttonCancel.transform.parent = attachCancel;
		buttonCancel.transform.localPosition = Vector3.zero;
		buttonCancel.setDelegate(new UIButton.Delegate(pressCancelEvent), string.Empty);
	}
}
