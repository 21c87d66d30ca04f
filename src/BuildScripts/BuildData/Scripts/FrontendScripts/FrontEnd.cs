/*
 * Runs the front-end game mode. The constructor loads resources, installs its camera in slot 2,
 * drops any mission left on the player profile and registers the bank callback. Once assets load,
 * onAllAssetsLoaded finds the store GUI under "FE_Main", fills the list item pool, points the
 * GUI's shop and hunt delegates at switchToStore and switchToHunt, and asks the GUI to show the
 * store. Those delegates reach setView, which replaces the current view. Each update drives the
 * view, a delayed daily bonus check, Escape handling and the bank screen when hard currency rises.
 */
using UnityEngine;



public class FrontEnd : GameMode
{
	/// <summary>
	/// Only Hunt and Store produce a view in setView; every other value leaves mCurrentView null.
	/// </summary>
	private enum eView
	{
		None,
		Hunt, 
		Store,
		Trophies, 
		Options, 
		Social, 
		Zenmetor
	}
	
	private StoreItemManager mStoreItemMan;
	/// <summary>
	/// Starts at None (the default), so the first request for Store is not skipped as a repeat.
	/// </summary>
	private eView mCurrentViewType;
	private FrontEndView mCurrentView;
	private FrontEndCamera mCamera;
	private GameObject mGuiRoot;
	private AvatarUIView mAvatar;
		
	private Store_MainGUIO mFEIO;
	private ListItemPoolManager mListItemPoolManager;	
	
	/// <summary>
	/// The rate or exit popup this mode opened; while it is set, Escape does not navigate, and the
	/// popup callbacks destroy and null it.
	/// </summary>
	private PopupBase mPopup;
	
	public FrontEnd()
	{
		string[] resources = new string[]{};
		GrSingleton<GrResourceManager>.instance.addResources(resources);
		
		string[] singleLoads = new string[]{"AvatarSkeleton_Male1"};
		GrSingleton<GrGameObjectFactory>.instance.addToResourceManager(singleLoads);
		
		GrSingleton<GrResourceManager>.instance.loadAll();
		
		mCamera = new FrontEndCamera();
		
		GrCameraManager camMan = GrSingleton<GrCameraManager>.getInstance();
		PlayerProfile pp = Main.instance.playerProfile;

		// The camera is registered under key 2 and made active; destroy removes it by reference.
		camMan.add(2,mCamera);
		camMan.setActive(2);
		
		// Any mission left on the profile is destroyed so the front end starts with none.
		if (pp.currentMission != null)
		{
			pp.currentMission.destroy();
		}
		pp.currentMission = null;
		
		mListItemPoolManager = new ListItemPoolManager();
		
		Main.instance.initializePlugins();
		
		GrGuiController guiController = GrGuiController.instance;
		guiController.registerCallback(GrGuiController.eCallback.FEBank, onFEBank);
		
		// if we don't have a tutorial but the GrTutorialManager has been loaded (from the xml file)
		// clear out its content so it doesn't run the tutorial unless the player specifically
		// does so from the setting screen
		if(Main.instance.playerProfile.isTutorialPresent == false && GrSingleton<GrTutorialManager>.instance.isDataLoaded == true )
		{
			GrSingleton<GrTutorialManager>.instance.clearCompleteData();
		}
		
		// Frame counter for the delayed daily bonus check in update.
		timeCount = 0;
		
		// Baseline for update, so only currency gained after entering the front end opens the bank
		// screen.
		previousBalance = pp.hardCurrency;
	}
	
	~FrontEnd()
	{
	}
	
	public override void onApplicationEnterForeground()
	{
		if(mCurrentView != null)
		{
			mCurrentView.onApplicationEnterForeground();
		}
		
		PlayerProfile pp = Main.instance.playerProfile;
		// only check for the bonus when not in a tutorial, because you get all the consumables free in the tutorial
		if(!GrSingleton<GrTutorialManager>.instance.active)
		{
			pp.dailyBonusManager.checkForBonus();
		}
	}
	
	public override void onAllAssetsLoaded()
	{
		Main.instance.purchaseManager.applyOnlineInformation();
        mGuiRoot = GameObject.Find("FE_Main");
		
		GameObject storeSystem = null;
		// If either "FE_Main" or "StoreRoot" is missing, mFEIO stays null, so no pool prefabs are
		// added, no view is triggered, and triggerUIView returns early.
		if(mGuiRoot != null)
		{
			storeSystem = GrUnity.findChildRecursively(mGuiRoot, "StoreRoot");	
		}
		
		if(storeSystem != null)
		{
			mFEIO = storeSystem.GetComponent<Store_MainGUIO>();						 
		
			if(mFEIO != null)
			{
				mListItemPoolManager.defaultScrollList = mFEIO.list;
				mListItemPoolManager.addPrefab(mFEIO.listBank, 17);
				mListItemPoolManager.addPrefab(mFEIO.listGun, 16);
				mListItemPoolManager.addPrefab(mFEIO.listHunt, 5);
				mListItemPoolManager.addPrefab(mFEIO.listItem, 60);
				mListItemPoolManager.addPrefab(mFEIO.listSection, 7);
				mListItemPoolManager.addPrefab(mFEIO.listCombo, 1);
				mListItemPoolManager.addPrefab(mFEIO.listBuyVip, 2);
				mListItemPoolManager.addPrefab(mFEIO.listGetBucks, 1);
				mListItemPoolManager.addPrefab(mFEIO.listAvatar, 4);
				mListItemPoolManager.addPrefab(mFEIO.listPack, 2);
				// triggerUIView only calls goShop or goHunt on the GUI; setView is reached only
				// through these two delegates.
				mFEIO.initListShop = switchToStore;
				mFEIO.initHunt = switchToHunt;
		
				if (GrSingleton<GrGui>.instance.topBar != null)
				{
					GrSingleton<GrGui>.instance.topBar.initialSetup();
				}
				
				triggerUIView(eView.Store);
			}
		}
		
		createAvatar();
		
		// Two knife consumables are granted outside the tutorial only while
		// knifeConsumablesProvided is 0.
		if(!GrSingleton<GrTutorialManager>.instance.active && Main.instance.playerProfile.knifeConsumablesProvided == 0 )
		{
			InventoryManager inv = Main.instance.playerProfile.inventoryManager;
			inv.addItem("ITEM_CONSUMABLE_KNIFE_MELEE", InventoryItem.eType.Consumable, 2);
			Main.instance.playerProfile.setKnifeOption(1);
		}

		Main.instance.showAds();
		
		if (Main.instance.playerProfile.mRateApp)
		{
			PopupConfirmation pc = PopupConfirmation.create();
			mPopup = pc;
			// Only the body text differs between the two build types.
			if(AJavaTools.Properties.GetBuildType().Equals("amazon"))
			{
				pc.setAllText(GrUtils.getLocalizedString("core:rateapp_title"), 
					GrUtils.getLocalizedString("core:rateapp_body_amazon"), 
					GrUtils.getLocalizedString("core:generic_okay"),
					GrUtils.getLocalizedString("core:generic_cancel"));
			}
			else{
				pc.setAllText(GrUtils.getLocalizedString("core:rateapp_title"), 
					GrUtils.getLocalizedString("core:rateapp_body_android"), 
					GrUtils.getLocalizedString("core:generic_okay"),
					GrUtils.getLocalizedString("core:generic_cancel"));
			}
			pc.setCallback(rateCallback);
		}
		
		// Cleared whether or not the prompt was shown, so the next entry to the front end does not
		// prompt again.
		Main.instance.playerProfile.mRateApp = false;
	}
	
	private void rateCallback(PopupResponse response, string identifier, string extraInfo)
	{
		// Any response other than Cancel opens the store page; only the non-matching build type
		// also credits 5 hard currency. The popup is destroyed either way.
		if (response.response != PopupResponse.eResponse.Cancel)
		{	
			if(AJavaTools.Properties.GetBuildType().Equals("amazon"))
			{
				Application.OpenURL("amzn://apps/android?p=com.example.huntgame");
			}
			else{
				// This credit raises hardCurrency above previousBalance, so the next update opens
				// the bank screen through onFEBank unless the tutorial is active.
				Main.instance.playerProfile.addHardCurrency(5, "Incentivized Rate Me", "CREDIT_IN_GAME_AWARD");
				Application.OpenURL("market://details?id=com.example.huntgame");
			}
		}
		PopupBase.destroyAndNull(ref mPopup);
	}
	
	public override void destroy()
	{
		GWalletHelper.HideAd();
		
		GrGuiController guiController = GrGuiController.instance;
		guiController.unregisterCallback(GrGuiController.eCallback.FEBank, onFEBank);
		
		if (mListItemPoolManager != null)
		{
			mListItemPoolManager.clearAll();
		}
		
		if(mCamera != null)
		{
			GrCameraManager camMan = GrSingleton<GrCameraManager>.getInstance();
			camMan.remove(mCamera);
			mCamera = null;
		}
		
		if (mCurrentView != null)
		{
			mCurrentView.destroy();
			mCurrentView = null;
		}

		if (mAvatar != null)
		{
			mAvatar = null;
		}
		// Destroys the avatar that createAvatar obtained from the avatar manager.
		if (GrSingleton<GrAvatarManager>.instance.getActiveAvatar() != null)
		{
			GrSingleton<GrAvatarManager>.instance.getActiveAvatar().destroy();
		}
		
		mFEIO.clear();
		GrDebug.log("Destroyed Frontend");
	}
	
	public override bool processInput()
	{		
		// Input is handled in update through updateInput instead.
		return true;
	}

	private int timeCount;

	private uint previousBalance;
	
	public override void update(float deltaTime)
	{		
		GrTapjoy tapjoy = Main.instance.tapjoy;
		
		if (mCurrentView != null)
		{
			mCurrentView.update(deltaTime);
		}
		
		if(!GrSingleton<GrTutorialManager>.instance.active)
		{
		// timeCount stops at 30. After 29 frames outside the tutorial it exceeds 28, and from then
		// on checkForBonus runs every such frame.
		if(timeCount < 30)
			timeCount++;
		if(timeCount > 28)
			Main.instance.playerProfile.dailyBonusManager.checkForBonus();
		}

		
		updateInput();
		
		PlayerProfile player = Main.instance.playerProfile;
		// previousBalance only moves up here. After a spend, for example from 100 to 80, the bank
		// opens only once the balance passes 100 again.
		if(getCurrentView() != null && player.hardCurrency > previousBalance)
		{
			onFEBank(string.Empty);			
			previousBalance = player.hardCurrency;
		}
	}
	
	private void updateInput()
	{		
		// Start an intentional exit action with either mouse button or key down
		if(Input.GetKeyUp(KeyCode.Escape) && Main.instance.mPrestitialShown == true)
        {
			Main.instance.mPrestitialShown = false;
			AAds.Custom.Hide("0");
			AAds.Custom.Hide("8");
			return;
		}
		
		// Once the tutorial is finished and nothing is open, Escape goes from Hunt to the shop and
		// from Store loads the lodge scene. Otherwise it closes, in order of priority, the daily
		// bonus popup, the view's popup and then mPopup.
		if(Input.GetKeyUp(KeyCode.Escape) && GrSingleton<GrTutorialManager>.instance.TutorialFinished == true)
        {
			// not print help page and daily bonus screen up!
			if (mPopup == null && !mCurrentView.isPopupBusy() && !Main.instance.playerProfile.isDailyBonusPopup())
			{
				if(mCurrentViewType == eView.Hunt)
				{
					mFEIO.goShop();
				}
				else if(mCurrentViewType == eView.Store)
				{
					UIManager.instance.runInvokeCallback("GUI_LOADSCENE", "FE_Lodge");
				}
			}
			else if(Main.instance.playerProfile.isDailyBonusPopup())
			{
				Main.instance.playerProfile.dismissDailyBonusPopup();
			}
			else if (mCurrentView.isPopupBusy())
			{
			    mCurrentView.dismissPopup();	
			}
			else
			{
				PopupBase.destroyAndNull(ref mPopup);
			}
		}
		else if(Input.GetKeyUp(KeyCode.Escape) && GrSingleton<GrTutorialManager>.instance.TutorialFinished == false)
		{
			if(mPopup == null)
			{
				PopupConfirmation pc = PopupConfirmation.create();
				mPopup = pc;
				pc.setAllText(GrUtils.getLocalizedString("core:exit_game_title"), 
				GrUtils.getLocalizedString("core:exit_game_body"), 
				GrUtils.getLocalizedString("core:generic_okay"),
				GrUtils.getLocalizedString("core:generic_cancel"));
				pc.setCallback(exitCallback);

				return;
			}
			
			PopupBase.destroyAndNull(ref mPopup);
		}
	}
	
	private void exitCallback(PopupResponse response, string identifier, string extraInfo)
	{
		// Any response other than Cancel quits the application; the popup is cleared in both
		// cases.
		if (response.response != PopupResponse.eResponse.Cancel)
		{		
			Main.instance.ForceQuit();
		}
		
		PopupBase.destroyAndNull(ref mPopup);
	}
	
	public override void render3d()
	{			
	}
	
	public override void render2d()
	{
	}

	
	public FrontEndView getCurrentView()
	{
		return mCurrentView;
	}
	
	public bool isCurrentViewStore()
	{
		return mCurrentViewType == eView.Store;
	}
	
	private void setView(eView view)
	{
		// Requesting the current view again is ignored, so the view is not rebuilt.
		if (view == mCurrentViewType)
		{
			return;
		}
		
		if (mCurrentView != null)
		{
			// The old view is destroyed before the new one is built, so only one view is alive at
			// a time.
			mCurrentView.destroy();
		}
		
		mCurrentViewType = view;
		mCurrentView = null;
		switch(mCurrentViewType)
		{
			case eView.Hunt:
			{
				setAvatarVisibility(false);
				mCurrentView = new FrontEndViewHunt();
				break;
			}
						
			case eView.Store:
			{
				setAvatarVisibility(true);
				mCurrentView = new FrontEndViewStore();
				break;
			}
			
			case eView.Social:
			{
				break;
			}
			
			default: break;
		}
		
		// setManagers must run before create so the view has the item pool while it builds its
		// lists.
		if(mCurrentView != null)
		{
			addMessage("Creating view " + mCurrentViewType);
			mCurrentView.setManagers(mListItemPoolManager);
			mCurrentView.create(mGuiRoot, mFEIO);
		}
	}
	
	private void triggerUIView(eView view)
	{
		// This only asks the GUI to switch; mCurrentViewType changes later, when the GUI's
		// delegate reaches setView.
		if (view == mCurrentViewType || mFEIO == null)
		{
			return;
		}
		
		switch(view)
		{
			case eView.Hunt:
			{
				mFEIO.goHunt();
				break;
			}
						
			case eView.Store:
			{					
				mFEIO.goShop();
				break;
			}
			
			case eView.Social:
			{
				break;
			}
			
			default: break;
		}
	}
	
	private IUIListObject switchToStore(UIScrollList scrollList, string arg)
	{
		// While a scene load is in progress, view switches are ignored. The null return means no
		// list item is produced.
		if(Main.instance.SceneLoaderObject.isProcessing() == true)
		{
			return null;
		}
		
		setView(eView.Store);
		return null;
	}
	
	private IUIListObject switchToHunt(UIScrollList scrollList, string arg)
	{
		if(Main.instance.SceneLoaderObject.isProcessing() == true)
		{
			return null;
		}
		
		setView(eView.Hunt);
		return null;
	}

	private void createAvatar()
	{
		// Uses an AvatarUIView already in the scene; if there is none, no avatar is created and
		// setAvatarVisibility does nothing.
		mAvatar = Object.FindObjectOfType(typeof(AvatarUIView)) as AvatarUIView;
		
		if (mAvatar != null)
		{
			PlayerProfile data = Main.instance.playerProfile;
			GrAvatar avatar = GrSingleton<GrAvatarManager>.instance.createAvatar(data);
			if (avatar != null)
			{
				mAvatar.init(avatar);
			}
		
			float x = mAvatar.mRenderCamera.rect.x;
			float y = mAvatar.mRenderCamera.rect.y;
			float height = mAvatar.mRenderCamera.rect.height;
		
			// Keeps x, y and height but sets the normalized viewport width to 0.5, so the avatar
			// camera covers half the screen width.
			mAvatar.mRenderCamera.rect = new Rect(x,y,0.5f,height);
		}
	}
	
	private void setAvatarVisibility(bool b)
	{
		if (mAvatar != null)
		{
			mAvatar.setVisibility(b);
		}
	}
	
	public void onFEBank(string arg)
	{
		// The bank screen is never opened during the tutorial, either from the GUI callback or
		// from the currency rise in update.
		if(GrSingleton<GrTutorialManager>.instance.active == false)
		{
			mFEIO.goBank(arg);
		}
	}
	
	/// <summary>
	/// Writes the message to the shared console as an error entry.
	/// </summary>
	private void addError(string message)
	{
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage(GrConsole.eType.Error, message);
	}
	
	/// <summary>
	/// Writes the message to the shared console as a plain message; setView logs each view it
	/// creates here.
	/// </summary>
	private void addMessage(string message)
	{
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage(GrConsole.eType.Message, message);
	}
}
