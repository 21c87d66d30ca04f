/*
 * Drives a scrolling store panel: one StoreItemHUD slot per list entry, with detail text and a buy
 * or use button for the selected entry. Awake sizes the data array, other scripts fill it through
 * setStoreItemData before Start, and init then binds slots to list items and removes inactive
 * ones. Selecting an entry, by radio toggle or setSelectedHighlight, runs SetStoreToggle, which
 * switches the button between use and buy modes. Purchases and uses go through the
 * onUseButtonPress callback, whose return value becomes the new quantity; queryQuantity supplies
 * quantities on refresh.
 */
using UnityEngine;

public class HUDStore_MainGUI : MonoBehaviour {
	
	public StoreItemHUD[] storeItemData;

	public int selectedID = 0;
	
	public UIScrollList scrollList;

	public SpriteText titleText;

	public SpriteText descText;
	
	public UIButton buyButton;
	
	public UISprite priceTag;
	
	public SpriteText priceText;

    public UISprite priceIcon;

    public UISprite playerCash;
	
	public UISprite haveText;
	
	public UISprite selectText;
	
	public UIButton backgroundTouch;

    public delegate int OnUseButtonPress(string purchaseId);
    
    public OnUseButtonPress onUseButtonPress;

    public delegate int QueryQuantity(string fullId);

    public QueryQuantity queryQuantity;

    [System.NonSerialized]
	public bool disableBuyForConsumable;

	public string buyText = "core:hud_cs_buy";

	public string useText = "core:hud_cs_use";

	[System.NonSerialized]
	public string mSelectedItemID = string.Empty;
	
    void Awake()
    {
        selectedID = 0;
		// One slot per prefab, scene and existing list item; only the first scrollList.Count slots
		// are bound to list objects in init.
		storeItemData = new StoreItemHUD[scrollList.prefabItems.Length + scrollList.sceneItems.Length + scrollList.Count];
    }
	
	// Use this for initialization
	void Start () 
	{
		init();
	}
	
	void init()
	{	
		// Empty slots get an inactive placeholder, so SetUpItem removes their list item; slots
		// past scrollList.Count stay unbound.
		for(int i = 0; i < storeItemData.Length; i++)
		{
			if(storeItemData[i] == null){
				storeItemData[i] = new StoreItemHUD();	
				storeItemData[i].active = false;
			}
			if(i < scrollList.Count) storeItemData[i].listObject = scrollList.GetItem(i);
		}
		for(int i = storeItemData.Length - 1; i >= 0; i--) {
            SetUpItem(i);
			HUDStore_Item data = GetStoreItem(i);
            // In tutorial mode each bound item's name, position and button size are registered
            // with GrOnScreenButtonInfo.
            if (data != null && Globals.sGameMode == Globals.EGameMode.Tutorial) {
                GrOnScreenButtonInfo.instance.addButtonInfo(data.gameObject.name, data.gameObject.transform.position, data.itemButton.width, data.itemButton.height, data.gameObject);
            }
        }
		// Initial highlight is skipped only while in tutorial mode with the tutorial manager
		// active.
		if (!GrTutorialManager.instance.active || Globals.sGameMode != Globals.EGameMode.Tutorial) {
			setSelectedHighlight(selectedID);
		}
		refreshQuantities();
	}

	public void setStoreItemData (int id, StoreItemHUD data) {
		if(id >= 0 && id < storeItemData.Length) { 
			// Keeps the list binding of the slot being replaced, so new data can arrive before or
			// after init.
			if(storeItemData[id] != null) {
				data.listObject = storeItemData[id].listObject;
			}
			storeItemData[id] = data;
		}
	}

	public void SetUpItem(int id)
	{
		HUDStore_Item data = GetStoreItem(id);
		if(data == null) return;
		
		data.id = id;
		data.itemIcon.SetToggleState(id);
		// Naming the item after purchaseId lets toggleEvent report that name as the pressed
		// button.
		data.itemButton.AddValueChangedDelegate(toggleEvent);
		SetQuantity(id, storeItemData[id].quantity);
		if(storeItemData[id].listObject != null)
		{
			storeItemData[id].listObject.gameObject.name = storeItemData[id].purchaseId;
		}
		// Inactive entries are removed from the scroll list and unbound, so GetStoreItem returns
		// null for them from then on.
		if(!storeItemData[id].active)
		{
			scrollList.RemoveItem(storeItemData[id].listObject, true);
			storeItemData[id].listObject = null;
		}
	}
	
	/// <summary>
	/// Returns null for unbound slots; every caller checks this before using the result.
	/// </summary>
	public HUDStore_Item GetStoreItem(int id)
	{
		IUIListObject listObj = storeItemData[id].listObject;
		if(listObj != null) return listObj.gameObject.GetComponent<HUDStore_Item>();
		return null;
	}

    public void onVisible() {
        refreshQuantities();
        setSelectedHighlight(selectedID);
        resetScroll();
    }

    public void refreshQuantities() {
        for (int i = 0; i < storeItemData.Length; i++) {
            StoreItemHUD curItem = storeItemData[i];
            // Skipped entirely when queryQuantity has not been set.
            if (curItem != null && queryQuantity != null) {
                SetQuantity(i, queryQuantity(curItem.purchaseId));
            }
        }
    }

	public void disableConsumableItems() {
		for(int i = 0; i < storeItemData.Length; i++) {
			// Deactivates every bound item whose priceType is not 1.
			if (storeItemData[i] != null && storeItemData[i].listObject != null && storeItemData[i].priceType != 1) {
				storeItemData[i].listObject.gameObject.SetActiveRecursively(false);
			}
		}
	}

	public void setSelectedHighlight(int id)
	{
		// With this flag set, the requested id is replaced by the first bound item with priceType
		// 1, which is also scrolled into view.
		if (disableBuyForConsumable) {
			for (int i = 0; i < storeItemData.Length; i++) {
				if (storeItemData[i] != null && storeItemData[i].listObject != null && storeItemData[i].priceType == 1) {
					id = i;
					scrollList.ScrollToItem(storeItemData[i].listObject, 0.1f);
					break;
				}
			}
		}
        HUDStore_Item data = GetStoreItem(id);
		// Falls back to slot 0 when the chosen slot has no list item.
		if (data == null) {
			id = 0;
			data = GetStoreItem(id);
		}
		if (data != null) {
			data.itemButton.Value = true;
		}
		scrollList.SetSelectedItem(id);
		SetStoreToggle(id);
	}
	
	public void SetQuantity(int id, int quantity)
	{
		HUDStore_Item data = GetStoreItem(id);
		StoreItemHUD newData = storeItemData[id];
		// The stored quantity changes only when the slot still has a list item.
		if(data != null) {
			data.itemQuantity = quantity;
			newData.quantity = quantity;
		}
	}

	public void onPurchaseSelectedItem (int quantity) {
		SetQuantity(selectedID, quantity);
		SetStoreToggle(selectedID);
    }

    void toggleEvent(IUIObject toggleButton)
    {
        UIRadioBtn button = toggleButton as UIRadioBtn;
        if (button != null) {
            // Expects the radio button to be a direct child of the object holding HUDStore_Item.
            SetStoreToggle(button.transform.parent.gameObject.GetComponent<HUDStore_Item>().id);
            StoreItemHUD item = storeItemData[selectedID];
            if (item != null && item.listObject != null) {
                GrOnScreenButtonInfo.instance.ButtonName = item.listObject.gameObject.name;
            }
        }
    }
	
	void SetStoreToggle(int id)
	{
		selectedID = id;		
		StoreItemHUD dat = storeItemData[id];
		if(dat == null) return;
		
		titleText.Text = dat.name;
		descText.Text = dat.desc;

		bool bEnableBuy = true; // if the item is owned and in the future it is not a consumable .. disable operations on this item

		// Owned items show "use" and hide the price; with disableBuyForConsumable set, the button
		// is disabled.
		if(dat.quantity > 0) {
			buyButton.Text = GrUtils.getLocalizedString(useText);
			buyButton.SetInputDelegate(UseItem);
			priceTag.Hide(true);
			priceText.Hide(true);
			priceIcon.Hide(true);
			bEnableBuy = !disableBuyForConsumable;
		}else{
			buyButton.Text = GrUtils.getLocalizedString(buyText);
			buyButton.SetInputDelegate(BuyAndUseItem);
			priceTag.Hide(false);
			priceText.Hide(false);
			// priceType 1 prices are stored in hundredths and shown in local currency format, e.g.
			// 199 becomes 1.99 with the culture's symbol, or an offline label when there is no
			// network.
			if (dat.priceType == 1) {
				priceIcon.Hide(true);
				if (Application.internetReachability == NetworkReachability.NotReachable) {
					priceText.Text = GrUtils.getLocalizedString("core:generic_offline");
				}else{
					float price = dat.price;
					priceText.Text = (price / 100.0f).ToString("C2");
				}
			}else{
				priceIcon.Hide(false);
				priceText.Text = dat.price.ToString();
				// Other price types show the plain number with the price icon and are also
				// disabled under disableBuyForConsumable.
				bEnableBuy = !disableBuyForConsumable;
			}
		}

		// Enabling or disabling the collider is what turns taps on the buy button on or off.
		if (buyButton.collider != null) {
			buyButton.collider.enabled = bEnableBuy;
		}
	}

	void UseItem(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            // Acts only on taps when a callback is set and selectedID is inside the array.
            if (onUseButtonPress != null && selectedID >= 0 && selectedID < storeItemData.Length) {
                int newQuantity = onUseButtonPress(storeItemData[selectedID].purchaseId);
				SetQuantity(selectedID, newQuantity);
				SetStoreToggle(selectedID);
			}else{
                Debug.Log("User used item they own.");
            }
        }
    }

    void BuyAndUseItem(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            if (onUseButtonPress != null && selectedID >= 0 && selectedID < storeItemData.Length) {
                int newQuantity = onUseButtonPress(storeItemData[selectedID].purchaseId);
				SetQuantity(selectedID, newQuantity);
				SetStoreToggle(selectedID);
			}else{
                Debug.Log("User bought an item.");
            }
        }
    }

	public void SetPlayerCash (int cash) {
		// "N0" adds group separators with no decimals, e.g. 12345 becomes "12,345" in an English
		// culture.
		playerCash.Text = cash.ToString("N0");
	}
	
	public void SetHaveText(string newString) {
		haveText.Text = newString;
	}
	
	public void SetSelectText(string newString) {
		selectText.Text = newString;
	}

    private void resetScroll() {
        float duration = 1.0f;

        // Skipped when ContentExtents is zero, which avoids dividing by zero in the next line.
        if (scrollList.ContentExtents != 0) {
            scrollList.ScrollPosition = 2048 / scrollList.ContentExtents * -1;            
            scrollList.ScrollToItem(selectedID, duration);
        }
    }
}
