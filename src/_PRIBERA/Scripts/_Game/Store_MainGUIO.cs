/*
 * Builds the store's two tab columns, shop and hunt, and turns taps on them into section changes.
 * A tap reaches inputEvent, which records pressedBtn and lets parseControlId pick a go method by
 * control id. Each go method first calls prepShop or prepHunt, which switch mView and play the
 * frame animations only when the view actually changes. It then disables the chosen tab and
 * rebuilds the scroll list through the matching callback delegate, while bank visits are tracked
 * across calls with mInBank and a purchase-count snapshot. Start must run first, since the tab
 * buttons exist only after it.
 */
using UnityEngine;

public class Store_MainGUIO : MonoBehaviour 
{
	/// <summary>
	/// Fills the given scroll list for a section; makeList scrolls to and selects the returned
	/// item, and a null return scrolls to the top.
	/// </summary>
	public delegate IUIListObject InitializeListCallback( UIScrollList  scrollList, string arg );
	public delegate void EnterHunt( UIButton button);
	public delegate void GenericDelegate();
	
	public bool debugLists = false;
	public UIButton nextButton;
	public UIButton backButton;
	
	public UIScrollList list = null;
	public UIButton[] buttonList;
	public UIButton SectionButtonPrefab;
	public UIButton PackButtonPrefab; 
	public Transform SectionListShop;
	public Transform SectionListHunt;
	
	private UIButton pressedBtn = null;

	public string[] sectionLocKeys;
	public string[] sectionControlID;
	public float ButtonSpacing = 40f;
	
	public float huntOffset = 85f;
	
	public GameObject listItem = null;
	public GameObject listGun = null;
	public GameObject listHunt = null;
	public GameObject listBank = null;
	public GameObject listSection = null;
	public GameObject listGetBucks = null;
	public GameObject listAvatar = null;
	public GameObject listBuyVip = null;
	public GameObject listCombo = null;
	public GameObject listPack = null;
	
	public Transform  leftFrameShop;
	public Transform  leftFrameHunt;
	public Transform  rightFrame;
	public ButtonTextCycle packButtonTextCycle = null;
	public float packButtonTextSwitchTime = 5.3f;

	public ButtonTextCycle rareButtonTextCycle = null;
	
	private enum EView
	{
		None,
		Shop,
		Hunt,
	}
	/// <summary>
	/// Starts as None, so the first prepShop or prepHunt always runs its view switch, including the
	/// list offset.
	/// </summary>
	private EView mView = EView.None;
	
	private float mPackButtonTime = 0f;
	private int mPackButtonMode = 0;
	
	private bool mInBank = false;
	/// <summary>
	/// Bank purchase count stored when goBank runs; -1 while no visit is tracked.
	/// </summary>
	private int mPrevBankPurchaseCount = -1;
	
	/// <summary>
	/// When set, goShop calls this instead of opening the guns tab.
	/// </summary>
	public GenericDelegate onGoShop;
	
	public InitializeListCallback initListWeapons = null;
	public InitializeListCallback initListUpgrades = null;
	public InitializeListCallback initListGear = null;
	public InitializeListCallback initListItems = null;
	public InitializeListCallback initListBank = null;
	public InitializeListCallback initListFace = null;
	public InitializeListCallback initListUnlocked = null;
	public InitializeListCallback initListPack = null;
	
	public InitializeListCallback initListHuntMission = null;
	public InitializeListCallback initListHuntOpen = null;
	public InitializeListCallback initListHuntStampede = null;
	public InitializeListCallback initListHuntChallenges = null;
	public InitializeListCallback initHunt = null;
	
	public InitializeListCallback initListShop = null;
	
	public EnterHunt enterHuntDelegate = null;
	
	/// <summary>
	/// Indexes 0 to 8 are written, so buttonList, sectionControlID and sectionLocKeys each need at
	/// least nine entries; slots 0 to 5 are shop tabs and 6 to 8 hunt tabs.
	/// </summary>
	void Start()
	{
		for (int i = 0; i < 6; ++i) // Shop Tabs
		{
			buttonList[i] = Instantiate(SectionButtonPrefab) as UIButton;
			buttonList[i].transform.parent = SectionListShop;
			// Tabs stack downward from the parent's origin: with ButtonSpacing 40, tab 2 sits at y
			// = -80.
			buttonList[i].transform.localPosition = Vector3.up * ButtonSpacing * (float)(-i);
			buttonList[i].controlId = sectionControlID[i];
			buttonList[i].name = sectionLocKeys[i];
			
			GrEzGui.setLocalizedText(buttonList[i].spriteText, sectionLocKeys[i]);
		}
		// When a pack control id is configured, a PackButtonPrefab instance takes that slot in
		// buttonList at the first tab's local position, and its ButtonTextCycle is kept in
		// packButtonTextCycle.
		int packButtonIndex = getButtonIndexByPrefabControlId("GUI_FE_PACK");
		if(packButtonIndex != -1)
		{
			UIButton packInst = Instantiate(PackButtonPrefab) as UIButton;
			packInst.transform.parent = SectionListShop;
			packInst.transform.localPosition = buttonList[0].transform.localPosition;
			packInst.controlId = sectionControlID[packButtonIndex];
			packInst.name = "PackButton";
			buttonList[packButtonIndex] = packInst;
			packButtonTextCycle = packInst.gameObject.GetComponent<ButtonTextCycle>();
		}
		
		// Hunt tabs restart at y = 0 under SectionListHunt, so with spacing 40 tab 7 sits at -40;
		// they also report presses through onSideButtonPressed.
		for (int i = 6; i < 9; ++i) // Hunt Tabs
		{
			buttonList[i] = Instantiate(SectionButtonPrefab) as UIButton;
			UIButton btn = buttonList[i];
			btn.transform.parent = SectionListHunt;
			btn.transform.localPosition = Vector3.up * ButtonSpacing * (float)(-(i - 6));
			btn.controlId = sectionControlID[i];
			btn.name = sectionLocKeys[i];
			Vector3 pos = btn.transform.position + btn.transform.localPosition;
			GrEzGui.setLocalizedText(btn.spriteText, sectionLocKeys[i]);
			
			GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(btn.name, btn.transform.position, btn.width, btn.height, btn.gameObject);
			btn.setDelegate(onSideButtonPressed, string.Empty);
		}
		// With spacing 40, tab 8 moves from -80 to -120 and gets character size 35.
		if(buttonList.Length > 8 && buttonList[8] != null)
		{
			//fix challenges button since GUI_FE_TROPHY is too long of a name.
			buttonList[8].transform.localPosition -= Vector3.up * ButtonSpacing;
			buttonList[8].spriteText.SetCharacterSize(35f);
		}
		
		#region Find me a camera to render too!
		// Uses the first camera named "Camera2d"; when none exists, child controls keep their
		// current camera and are not repositioned on screen.
		Camera cam = null;
		foreach (Camera curCam in Camera.allCameras)
		{
			if (curCam.name == "Camera2d")
			{
				cam = curCam;
				break;
			}
		}
		if (cam != null)
		{
			Component[] components = GetComponentsInChildren<Component>();
			foreach (Component curComponent in components)
			{
				IUseCamera cameraUi = curComponent as IUseCamera;
				if (cameraUi != null)
				{
					cameraUi.RenderCamera = cam;
				}
				
				EZScreenPlacement ezPosition = curComponent as EZScreenPlacement;
				if (ezPosition != null)
				{
					ezPosition.PositionOnScreen();
				}
			}
		}
		#endregion
		
		// Every tab still in buttonList routes input to inputEvent and is registered with
		// GrOnScreenButtonInfo when that singleton exists.
		foreach (UIButton button in buttonList)
		{
			if (button != null)
			{
				button.AddInputDelegate( inputEvent );
				
				if(GrSingleton<GrOnScreenButtonInfo>.exists())
				{
					GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(button.name, button.transform.position, button.width, button.height, button.gameObject);
				}
			}
		}
		
		// Clears bank tracking so checkIfLeavingBank does nothing until goBank runs.
		mInBank = false;
		mPrevBankPurchaseCount = -1;
	}
	
	public void clear()
	{
		if (list != null)
		{
			list.ClearList(true);
		}
	}
	
	/// <summary>
	/// Only records the pressed button's name in GrOnScreenButtonInfo; section changes for these
	/// tabs come through inputEvent.
	/// </summary>
	public void onSideButtonPressed(UIButton button, string param)
	{
		GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = button.name;
	}
	
	/// <summary>
	/// True restores NORMAL and false sets DISABLED; without a nextButton nothing happens.
	/// </summary>
	public void setNextButtonEnabled(bool b)
	{
		if (nextButton != null)
		{
			if (b)
			{
				nextButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}
			else
			{
				nextButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			}
		}
	}
	
	public IUIListObject createListItem(GameObject listPrefab)
	{
		if (list != null)
		{
			return list.CreateItem(listPrefab);
		}
		return null;
	}

	
	/// <summary>
	/// Acts on the first tab with that id; an unknown id changes nothing.
	/// </summary>
	public void showButtonByControlId(string controlId, bool show)
	{
		UIButton button = getButtonByControlId(controlId);
		if (button != null)
		{
		button.gameObject.SetActiveRecursively(show);
	}
	}
	
	/// <summary>
	/// Only taps on UIButton targets are handled; other events and other targets are dropped.
	/// </summary>
	private void inputEvent(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			pressedBtn = ptr.targetObj as UIButton;
			if (pressedBtn != null)
			{
				parseControlId(pressedBtn.controlId);
			}
		}
	}
	
	/// <summary>
	/// Switches on pressedBtn's control id and name rather than on the argument, so pressedBtn must
	/// be set before any call; ids not listed change nothing, and GUI_FE_FILTER is matched but does
	/// nothing.
	/// </summary>
	public void parseControlId(string controlId)
	{
		if(GrSingleton<GrOnScreenButtonInfo>.exists())
		{
			GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = pressedBtn.name;
		}
		switch(pressedBtn.controlId)
		{
		case "GUI_FE_NEW":
			goUnlockedItems();
		break;
		
		case "GUI_FE_GUNS":
			goGuns(string.Empty);
		break;
		
		case "GUI_FE_UPGRADES":
			goUpgrades(string.Empty);
		break;
		
		case "GUI_FE_GEAR":
			goGear(string.Empty);
		break;
		
		case "GUI_FE_ITEMS":
			goItems(string.Empty);
		break;
		
		case "GUI_FE_FACE":
			goFace(string.Empty);
		break;
		
		case "GUI_FE_BANK":
			goBank(string.Empty);
		break;
		
		case "GUI_FE_SHOP":
			goShop();
		break;
		
		case "GUI_FE_HUNT":
			goHunt();
		break;
		
		case "GUI_FE_MISSION":
			goMission();
		break;
		
		case "GUI_FE_OPENHUNT":
			goOpenHunt();
		break;
		
		case "GUI_FE_STAMPEDE":
			goStampede();
		break;
		
		case "GUI_FE_TROPHY":
			goTrophy();
		break;

        // Next moves Shop to Hunt, and in Hunt hands the button to enterHuntDelegate; in None
        // nothing happens.
        case "GUI_FE_NEXT":
			if (mView == EView.Shop)
			{
				goHunt();
			}
			else if (mView == EView.Hunt)
			{
				if (enterHuntDelegate != null)
				{
					enterHuntDelegate(pressedBtn);
				}
			}
        break;
		
		// Back leaves Hunt for Shop; from Shop or None it asks UIManager to load the FE_Lodge
		// scene.
		case "GUI_FE_BACK":
			if (mView == EView.Hunt)
			{
				goShop();
			}
			else
			{
				UIManager.instance.runInvokeCallback("GUI_LOADSCENE", "FE_Lodge");
			}
		break;
		
		case "GUI_FE_FILTER":
		break;
		
		// These three buttons open the bank with an argument that goBank passes on to
		// initListBank.
		case "GUI_FE_BANKBUCKS":
			goBank("HARD");
		break;
		
		case "GUI_FE_BANKCOINS":
			goBank("SOFT");
		break;
		
 		case "GUI_FE_BANKENERGY":
			goBank("ENERGY");
		break;
		}
	}
	
	private void changeSection(UIButton pressed)
	{
		foreach (UIButton button in buttonList)
		{
			if (button != null)
			{
				button.controlIsEnabled = true;
			}
		}
		pressed.controlIsEnabled = false;
	}
	
	/// <summary>
	/// The matching tab is disabled to mark it current; if no tab matches, every tab ends up
	/// enabled.
	/// </summary>
	private void changeSectionByControlId(string controlId)
	{
		foreach (UIButton button in buttonList)
		{
			if (button != null)
			{
				if (button.controlId == controlId)
				{
					button.controlIsEnabled = false;
				}
				else
				{
					button.controlIsEnabled = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the first match, skipping null slots, or null.
	/// </summary>
	private UIButton getButtonByControlId(string controlId)
	{
		foreach (UIButton button in buttonList)
		{
			if (button != null)
			{
				if (button.controlId == controlId)
				{
					return button;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Searches the configured ids rather than the buttons, so it works in Start before the pack
	/// slot is filled; returns -1 when absent.
	/// </summary>
	private int getButtonIndexByPrefabControlId(string controlId)
	{
		for (int i = 0; i < sectionControlID.Length; i++)
		{
			if(controlId == sectionControlID[i])
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Plays ListRefreshAnimation on the list's parent, which therefore needs an animation
	/// component. With a target it scrolls there over 1 second, selects it and, unless a tutorial
	/// is active, flags its Store_ItemPannel to expand; otherwise it scrolls to index 0.
	/// </summary>
	private void resetScroll(IUIListObject scrollTo)
	{
		float time = 1f;
		list.transform.parent.animation.Play("ListRefreshAnimation");
		if (scrollTo != null)
		{
			list.ScrollToItem(scrollTo, time);
			list.SelectedItem = scrollTo;
			Store_ItemPannel itemPanel = (scrollTo as IUIObject).gameObject.GetComponent<Store_ItemPannel>();
			if (itemPanel != null && ! GrSingleton<GrTutorialManager>.instance.active)
			{
				itemPanel.expandOnStart = true;
			}
		}
		else
		{
			list.ScrollToItem(0, time);
		}
	}
	
	/// <summary>
	/// A callback fills the list and picks the focus item. Without one, debugLists mode adds six
	/// copies of defaultListItem; otherwise the list stays empty.
	/// </summary>
	private void makeList(InitializeListCallback cb, string arg, GameObject defaultListItem)
	{
		list.ClearList(false);
		IUIListObject scrollTo = null;
		if (cb != null)
		{
			scrollTo = cb(list, arg);
		}
		else if (defaultListItem != null && debugLists)
		{
			for (int i = 0; i < 6; i++)
			{
				list.CreateItem(defaultListItem);
			}
		}
		resetScroll(scrollTo);
	}
	
	/// <summary>
	/// Fires onExitBankWithoutPurchase when the count still equals the goBank snapshot, e.g. 3 and
	/// 3. Clearing mInBank either way reports each visit at most once. prepShop calls this,
	/// prepHunt does not.
	/// </summary>
	public void checkIfLeavingBank()
	{
		if (mInBank)
		{
			if (mPrevBankPurchaseCount == Main.instance.purchaseManager.BankPurchaseCount)
			{
				Main.instance.playHaven.onExitBankWithoutPurchase();
			}
			mInBank = false;
		}
	}
	
	/// <summary>
	/// The list shifts left by huntOffset here and right in prepHunt, so with 85 the shop list sits
	/// 85 units left of the hunt position. Shifting only on a view change keeps repeated calls from
	/// stacking offsets; initListShop runs on every call and its return value is ignored.
	/// </summary>
	private void prepShop()
	{
		checkIfLeavingBank();
		
		if (mView != EView.Shop)
		{
			list.transform.localPosition -= huntOffset * Vector3.right;
			
			leftFrameShop.animation.Play("StoreLeft_Expand");
			leftFrameHunt.animation.Play("StoreLeft_Retract");
			rightFrame.animation.Play("StoreRight_Expand");
			
			if (nextButton != null && nextButton.spriteText != null)
			{
				GrEzGui.setLocalizedText(nextButton.spriteText, "core:generic_next");
				setNextButtonEnabled(true);
			}
	
			mView = EView.Shop;
		}
		
		if (initListShop != null)
		{
			initListShop(list, string.Empty);
		}
	}
	
	/// <summary>
	/// initHunt is called without a null check, so it must be assigned before any hunt view opens.
	/// Next is relabelled and re-enabled only when the view changes.
	/// </summary>
	private void prepHunt()
	{
		if (mView != EView.Hunt)
		{
			list.transform.localPosition += huntOffset * Vector3.right;
			
			leftFrameShop.animation.Play("StoreLeft_Retract");
			leftFrameHunt.animation.Play("StoreLeft_Expand");
			rightFrame.animation.Play("StoreRight_Retract");
			
			if (nextButton != null && nextButton.spriteText != null)
			{
				GrEzGui.setLocalizedText(nextButton.spriteText, "core:generic_hunt_exclamation");
				setNextButtonEnabled(true);
			}
			
			mView = EView.Hunt;
		}
		
		initHunt(list, string.Empty);
	}
	
	public void goGuns(string arg)
	{
		prepShop();
		
		changeSectionByControlId("GUI_FE_GUNS");
		
		makeList(initListWeapons, arg, listGun);
	}
	
	public void goUpgrades(string arg)
	{
		prepShop();
		
		changeSectionByControlId("GUI_FE_UPGRADES");
		
		makeList(initListUpgrades, arg, listItem);
	}
	
	public void goGear(string arg)
	{
		prepShop();
		
		changeSectionByControlId("GUI_FE_GEAR");
		
		makeList(initListGear, arg, listItem);
	}
	
	public void goItems(string arg)
	{
		prepShop();
		
		changeSectionByControlId("GUI_FE_ITEMS");
		
		makeList(initListItems, arg, listItem);
	}
	
	public void goFace(string arg)
	{
		prepShop();
		
		changeSectionByControlId("GUI_FE_FACE");
		
		makeList(initListFace, arg, listItem);
	}
	
	/// <summary>
	/// prepShop runs first so a previous bank visit is judged before the new snapshot replaces it.
	/// </summary>
	public void goBank(string arg)
	{
		prepShop();
		
		mInBank = true;
		mPrevBankPurchaseCount = Main.instance.purchaseManager.BankPurchaseCount;
		
		changeSectionByControlId("GUI_FE_BANK");
		
		makeList(initListBank, arg, listBank);
	}
	
	/// <summary>
	/// Without onGoShop it falls back to goGuns, which calls prepShop again; the view is already
	/// Shop by then, so only the bank check and initListShop repeat.
	/// </summary>
	public void goShop()
	{
		prepShop();
		
		if (onGoShop != null)
		{
			onGoShop();
		}
		else
		{
			goGuns(string.Empty);
		}
	}
	
	/// <summary>
	/// Only switches the view; no tab is selected and the list is not cleared here, leaving its
	/// contents to initHunt.
	/// </summary>
	public void goHunt()
	{
		prepHunt();
	}
	
	public void goMission()
	{
		prepHunt();
		
		changeSectionByControlId("GUI_FE_MISSION");
		
		makeList(initListHuntMission, string.Empty, listHunt);
	}
	
	public void goOpenHunt()
	{
		prepHunt();
		
		changeSectionByControlId("GUI_FE_OPENHUNT");
		
		makeList(initListHuntOpen, string.Empty, listHunt);
	}
	
	public void goStampede()
	{
		prepHunt();
		
		changeSectionByControlId("GUI_FE_STAMPEDE");
		
		makeList(initListHuntStampede, string.Empty, listHunt);
	}
	
	public void goTrophy()
	{
		prepHunt();
		
		changeSectionByControlId("GUI_FE_TROPHY");

		// Next stays disabled until prepHunt next enters the hunt view from another view.
		setNextButtonEnabled(false);
		
		makeList(initListHuntChallenges, string.Empty, listHunt);
	}
	
	//The catchAll area for unlocked items. This method is safe to use for any new section in shop, and can be expanded as needed.
	public void goUnlockedItems()
	{
		prepShop();
		
		changeSectionByControlId("GUI_FE_NEW");
		
		makeList(initListUnlocked, string.Empty, listItem);
	}
	
	/// <summary>
	/// Uses listItem as the debug placeholder, like the other item-style shop tabs.
	/// </summary>
	public void goPacks()
	{
		prepShop();
		
		changeSectionByControlId("GUI_FE_PACK");
		
		makeList(initListPack, string.Empty, listItem);
	}
}
