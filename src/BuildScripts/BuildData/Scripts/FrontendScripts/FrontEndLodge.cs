/*
 * Game mode for the lodge main menu. The constructor installs the camera, finds the Lodge_Main GUI
 * and the TrophyList object, which starts hidden, and creates the avatar. It also queues a hidden
 * version-update popup when the settings mark the version as expired. On the first load since
 * startup, when no update popup is queued, onAllAssetsLoaded shows launch placements and ads.
 * Public methods open and close the option and trophy screens, hiding the avatar while either is
 * open and restoring it with an idle loop when it closes. Each frame checks the daily bonus
 * outside the tutorial and routes the back key by a fixed priority.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FrontEndLodge : GameMode
{
	private FrontEndCamera mCamera;
	private GameObject mGuiRoot;
	private Lodge_MainGUIO mLodge;
	private GameObject mOptionScreen;
	private GameObject mTrophyObject;
	private GameObject mHelpObject;
	private TrophyList_Menu mTrophyMenu;
	private AvatarUIView mAvatar;
	private PopupConfirmation mVersionUpdatePopup;
	
	private PlayerProfileChecker mProfileChecker;
	private PopupBase mPopup;
	private PopupConfirmation mWhatsNewPopup;
	
	public FrontEndLodge()
	{
		mCamera = new FrontEndCamera();
		
		GrCameraManager camMan = GrSingleton<GrCameraManager>.getInstance();

		camMan.add(2,mCamera);
		camMan.setActive(2);
		
		mGuiRoot = GameObject.Find("Lodge_Main");
		// Requires a Lodge_Main object carrying Lodge_MainGUIO; mLodge is used unchecked in
		// updateInput.
		mLodge = mGuiRoot.GetComponent<Lodge_MainGUIO>();
		
		mTrophyObject = GameObject.Find("TrophyList");
		if (mTrophyObject != null)
		{
			mTrophyObject.SetActiveRecursively(false);
		}
		
		mTrophyMenu = null;
		mHelpObject = GameObject.Find("Help");
		
		Main.instance.initializePlugins();
		
		createAvatar();
		
		// Check if app version expired
		if(Main.instance.settings.getBool("is_version_expired").value == true)
		{
			mVersionUpdatePopup = PopupConfirmation.create();
			if(AJavaTools.Properties.GetBuildType().Equals("amazon"))
			{
				mVersionUpdatePopup.setAllText(GrUtils.getLocalizedString("core:update_version_title"), 
				GrUtils.getLocalizedString("core:update_version_body_android_amazon"), 
				GrUtils.getLocalizedString("core:generic_update"),
				GrUtils.getLocalizedString("core:generic_no"));
			}
			else
			{
				mVersionUpdatePopup.setAllText(GrUtils.getLocalizedString("core:update_version_title"), 
				GrUtils.getLocalizedString("core:update_version_body_android"), 
				GrUtils.getLocalizedString("core:generic_update"),
				GrUtils.getLocalizedString("core:generic_no"));
			}
			mVersionUpdatePopup.setCallback(versionUpdateCallback);
			// The popup is built hidden and handed to GrPopUpQueue, which decides when it appears.
			mVersionUpdatePopup.gameObject.SetActiveRecursively(false);
			GrSingleton<GrPopUpQueue>.instance.addPopUpToQueue(mVersionUpdatePopup);
		}
		
		mProfileChecker = new PlayerProfileChecker(Main.instance.playerProfile);
		
		Main.instance.CheckForceUpdate();
        Main.instance.InitNotificationManager(Main.instance.playerProfile.getScheduleNotifications);
	}
	
	/// <summary>
	/// The popup is removed from the queue first. Any response except Cancel opens the store URL
	/// from the settings, and Cancel exits the game.
	/// </summary>
	private void versionUpdateCallback(PopupResponse response, string identifier, string info)
    {
		GrSingleton<GrPopUpQueue>.instance.destoryPopUp(mVersionUpdatePopup);
			
		if(response.response != PopupResponse.eResponse.Cancel)
		{
			string urlToVisit = Main.instance.settings.getString("store_game_url").value;
			NUF.launchStoreForUpdate(urlToVisit);
			return;
		}
		
		NUF.exitGame();
	}

	/// <summary>
	/// Supplies the trophy list's item container, or null when mTrophyObject has no
	/// UIListItemContainer.
	/// </summary>
	private IUIListObject initListTrophy(UIScrollList scrollList, string arg)
	{ 
		UIListItemContainer container = mTrophyObject.GetComponentInChildren<UIListItemContainer>();
		if (container != null)
		{
			return container;
		}
		
		return null;
	}
	
	~FrontEndLodge()
	{
	}

	private void createAvatar()
	{
		mAvatar = Object.FindObjectOfType(typeof(AvatarUIView)) as AvatarUIView;

		if (mAvatar != null)
		{
			PlayerProfile data = Main.instance.playerProfile;
			GrAvatar avatar = GrSingleton<GrAvatarManager>.instance.createAvatar(data);
			if (avatar != null)
			{
				mAvatar.init(avatar);
			}
		}
	}
	
	public override void onAllAssetsLoaded()
	{	
		base.onAllAssetsLoaded();
       
		// The flag is static, so it outlives this instance. It is cleared only when no update
		// popup was queued, so the launch placements and ads wait for a later lodge load.
		if (sFirstTimeLoadedFromBootup)
		{
			if (mVersionUpdatePopup == null)
			{
				sFirstTimeLoadedFromBootup = false;
				if (GrSingleton<GrTutorialManager>.instance.TutorialFinished == true)
				{
					Main.instance.StartCoroutine(ShowPH("game_launch"));
								 
					if(Main.instance.getDeviceStatus() == 0)
					{
						// A second placement, chosen by subscription status, is shown only when
						// getDeviceStatus returns 0.
						Main.instance.StartCoroutine(ShowPH(Main.instance.isSubscriber() ? "subscriber" : "non_subscriber"));
					}
				}
				
				Main.instance.showAds();
			}
		}
		
		AInAppPurchase.RequestPendingPurchases();
		mProfileChecker.checkBeginnerPack();
	}
	
	/// <summary>
	/// Waits half a second before showing the placement; runs as a coroutine on Main.instance.
	/// </summary>
	private IEnumerator ShowPH(string placement)
    {
        yield return new WaitForSeconds(0.5f);
        AAds.PlayHaven.Show(placement);
    }
	
	public override void onApplicationEnterForeground()
	{
		PlayerProfile pp = Main.instance.playerProfile;
		if(!GrSingleton<GrTutorialManager>.instance.active)
		{
			pp.dailyBonusManager.checkForBonus();
		}
	}
	
	private static bool sFirstTimeLoadedFromBootup = true;
	
	public override void destroy()
	{	
		if(mCamera != null)
		{
			GrCameraManager camMan = GrSingleton<GrCameraManager>.getInstance();
			camMan.remove(mCamera);
			mCamera = null;
		}
		
		if (mAvatar != null)
		{
			mAvatar = null;
		}
		if (GrSingleton<GrAvatarManager>.instance.getActiveAvatar() != null)
		{
			GrSingleton<GrAvatarManager>.instance.getActiveAvatar().destroy();
		}
		
		Debug.Log("Destroyed Lodge");
	}
	
	public override bool processInput()
	{
		return true;
	}
	
	/// <summary>
	/// Unlike FrontEnd, there is no start-up delay: the bonus is checked on every frame outside the
	/// tutorial.
	/// </summary>
	public override void update(float deltaTime)
	{
		if(!GrSingleton<GrTutorialManager>.instance.active)
		{
			Main.instance.playerProfile.dailyBonusManager.checkForBonus();
		}

		updateInput();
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
		
		// With the tutorial finished, Escape closes the first open thing in order: trophy screen,
		// force-upgrade popup (which quits), daily bonus, option screen unless it handles back
		// itself, credits. Only then does it open the exit confirmation, or else close this
		// class's popup.
		if(Input.GetKeyUp(KeyCode.Escape) && GrSingleton<GrTutorialManager>.instance.TutorialFinished == true)
        {
			if (mTrophyMenu != null)
			{
				// destroy back button..
				mTrophyMenu.initListTrophy = null;
				destroyTrophyScreen();
			}
			else if (Main.instance.isForceUpgradePopup())
			{
				Main.instance.ForceQuit();
			}
			else if(Main.instance.playerProfile.isDailyBonusPopup())
			{
				Main.instance.playerProfile.dismissDailyBonusPopup();
			}
			else if (mOptionScreen != null && !mOptionScreen.GetComponentInChildren<Option_Menu>().isBackKeyHandled())
			{
				destroyOptionScreen();
			}
			else if (mLodge.isCreditsScreen())
			{
				mLodge.destroyCreditsScreen();
			}
			else if (mPopup == null && mOptionScreen == null && !Main.instance.isPopupBusy()) // destroyOptionScreen has priority, so destroyOptionScreen checkin goes first.
			{
				PopupConfirmation pc = PopupConfirmation.create();
				mPopup = pc;
				pc.setAllText(GrUtils.getLocalizedString("core:exit_game_title"), 
				GrUtils.getLocalizedString("core:exit_game_body"), 
				GrUtils.getLocalizedString("core:generic_okay"),
				GrUtils.getLocalizedString("core:generic_cancel"));
				pc.setCallback(exitCallback);
			}
			else
			{
				PopupBase.destroyAndNull(ref mPopup);
			}
		}
	}
	
	/// <summary>
	/// Any response except Cancel quits the game; the popup is destroyed in all cases.
	/// </summary>
	private void exitCallback(PopupResponse response, string identifier, string extraInfo)
	{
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

	/// Option screen
	public void createOptionScreen()
	{
		// An existing option screen is destroyed before a fresh prefab instance replaces it.
		if (mOptionScreen != null)
		{
			GameObject.Destroy(mOptionScreen);
		}
		
		mOptionScreen = Object.Instantiate(Resources.Load("Core/Prefabs/PopupOptions")) as GameObject;
		mOptionScreen.GetComponentInChildren<Option_Menu>().HelpObject = mHelpObject;
		GrSingleton<GrAvatarManager>.instance.getActiveAvatar().setVisible(false);
	}
	
	/// <summary>
	/// The profile is saved only if a screen was open, but the avatar is always shown again with a
	/// looping Idle animation.
	/// </summary>
	public void destroyOptionScreen()
	{
		if (mOptionScreen != null)
		{
			Main.instance.playerProfile.save();
			GameObject.Destroy(mOptionScreen);
			mOptionScreen = null;
		}
		GrSingleton<GrAvatarManager>.instance.getActiveAvatar().setVisible(true);
		GrSingleton<GrAvatarManager>.instance.getActiveAvatar().playAnimation("Idle", 0.0f, true, WrapMode.Loop);
	}

	/// <summary>
	/// Acts as a toggle: if TrophyList is already active it closes. Otherwise it is shown, and its
	/// menu is fetched and initialised only when mTrophyMenu is null.
	/// </summary>
	public void createTrophyScreen()
	{
		if (mTrophyObject.active)
		{
			mTrophyMenu.initListTrophy = null;
			destroyTrophyScreen();
		}
		else
		{
			mTrophyObject.SetActiveRecursively(true);
			if (mTrophyMenu == null)
			{
				mTrophyMenu = mTrophyObject.GetComponent<TrophyList_Menu>();
				mTrophyMenu.initializeTrophyList();
				mTrophyMenu.initListTrophy = initListTrophy;

			}
			GrSingleton<GrAvatarManager>.instance.getActiveAvatar().setVisible(false);
		}	
	}
	
	/// <summary>
	/// Clearing mTrophyMenu makes the next createTrophyScreen fetch and reinitialise the menu;
	/// updateInput uses it to tell whether the trophy screen is open.
	/// </summary>
	public void destroyTrophyScreen()
	{
		mTrophyObject.SetActiveRecursively(false);
		mTrophyMenu = null;
		GrSingleton<GrAvatarManager>.instance.getActiveAvatar().setVisible(true);
		GrSingleton<GrAvatarManager>.instance.getActiveAvatar().playAnimation("Idle", 0.0f, true, WrapMode.Loop);
	}

	public GameObject getTrophyScreen()
	{
		return mTrophyObject;
	}

	public GameObject getOptionScreen()
	{
		return mOptionScreen;
	}

	private void addError(string message)
	{
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage(GrConsole.eType.Error, message);
	}
	
	private void addMessage(string message)
	{
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage(GrConsole.eType.Message, message);
	}
}
