/*
 * Boots the game and keeps one persistent object alive across scenes, which sets up the subsystem
 * singletons, drives them every frame, owns scene and game-mode lifetime, and receives platform
 * callbacks for ads, notifications, purchases and subscriptions. Awake creates the singletons and
 * debug settings, Start queues the config files on BundleManager, and Update then steps through
 * postConfigLoad and postProfileLoad before loading the current level. Scenes go through loadScene
 * or pushScene into SceneLoader. When a scene finishes, Update builds the GameMode, and that mode
 * is not updated, fed input or rendered until BundleManager goes idle. Launch counts, featured-ad
 * counts and a status flag persist in PlayerPrefs between runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Plugins.ASocial;

public class Main : MonoBehaviour
{
    /// <summary>
    /// Request identifiers already handled by onPurchaseStateChange. A purchase callback that
    /// repeats an identifier is ignored, so currency or subscriptions are not granted twice; the
    /// list only grows for the life of this object.
    /// </summary>
    private List<string> processedIDs = new List<string>();
	/// <summary>
	/// Set once ShowPrestitial has shown the prestitial ads, so they appear at most once for this
	/// object, unlike mPrestitialShown, which tracks whether they are still on screen.
	/// </summary>
	private bool prestitialShown = false;
	/// <summary>
	/// Caches a positive gold lookup from isSubscriberToPlan; once true, GWallet is no longer
	/// queried for gold.
	/// </summary>
	public bool m_goldSubscribed = false;
	/// <summary>
	/// Caches a positive silver lookup from isSubscriberToPlan, the same way as the gold flag.
	/// </summary>
	public bool m_silverSubscribed = false;
	
	/// <summary>
	/// Backing field for bCanDisplayFeaturedAds; showFeaturedAds clears it after showing an ad, and
	/// DisplayFeaturedAds sets it again when the counter reaches the frequency.
	/// </summary>
	private bool canDisplayFeaturedAds = true;
	
    /// <summary>
    /// Product identifier of a subscription bought during this session. While it is non-empty,
    /// isSubscriber returns true without asking GWallet.
    /// </summary>
    private string mSessionSubscribed = string.Empty;

    #region public static variable
    /// <summary>
    /// Screen density read from Android DisplayMetrics at the start of Start; zero until then.
    /// </summary>
    public static int DensityDPI { get; protected set; }
    #endregion
    //------------------------------------------------------------------------
    //
    // iAP subscription
    //
    //------------------------------------------------------------------------
    private void onGWalletIAPRecommendationsChanged()
    {
        // Callback for the GWallet plugin; it only logs.
        GWalletHelper.Log("onGWalletIAPRecommendationsChanged()");
    }
    //------------------------------------------------------------------------
    //
    //    Engine Level Events
    //
    //------------------------------------------------------------------------

    private void callNotification(string info)
    {
        // Convert.ToInt32 throws on a non-numeric string, so the native side is expected to send
        // an integer.
        int notifCopy = Convert.ToInt32(info);
        // Only -2 means the user turned notifications off; any other value, including 0, takes the
        // enable branch.
        if (notifCopy == (-2))
        {
            GrDebug.log("User chose to disable notifications");
            ANotificationManager.SetEnabled(false);
            // Clearing the profile's schedule count and the platform's pending notifications keeps
            // nothing queued from firing after opt-out.
            instance.playerProfile.setScheduledNotifications(0);
            GrPlatform.clearAllNotifications();
        }
        else
        {
            GrDebug.log("User chose to enable notifications");
            ANotificationManager.SetEnabled(true);
        }
    }

    private void onTapjoyPointsReceived(string info)
    {
        // Points are parsed as unsigned, so a negative string throws rather than reaching the
        // currency code.
        uint points = Convert.ToUInt32(info);
        Debug.Log("Unity: onTapjoyPointsReceived: " + points);
        if (points > 0)
        {
            // Points convert one to one into hard currency: 50 Tapjoy points add 50.
            instance.playerProfile.addHardCurrency(points, "Tapjoy", "CREDIT_TAPJOY_AWARD");
            // The profile is saved before the plugin balance is cleared, so a crash between the
            // two leaves the points on the Tapjoy side rather than losing them.
            instance.playerProfile.save();
            AAds.Tapjoy.ClearPoints();

            GrSingleton<GrIap>.instance.showCompletePopup(GrSingleton<GrLocalizationManager>.instance.localize("store:tapjoy_hunter_bucks_awarded"), string.Empty, true);
            instance.flurry.logEvent(GrFlurry.eEvent.TapJoyHC, "automatic_point_consume", (int)points);
            addMessage(String.Format("Converted {0} points to {1} Hard Currency.", points, points));
        }
    }

    private void onPlayHavenShouldMakePurchase(string info)
    {
        Debug.Log("Unity: onPlayHavenShouldMakePurchase: " + info);
        // One product id is reserved for the Tapjoy offer wall: it launches the wall and reports
        // the resolution back to PlayHaven instead of buying anything.
        if (info.Equals("com.zenmetor.tapjoy"))
        {
            AAds.Tapjoy.Launch(false);
            AAds.PlayHaven.ReportResolution(info, 1, "buy");
        }
        else
        {
            // Any other id is passed straight to the store as a product purchase.
            AInAppPurchase.RequestPurchase(info);
        }
    }

    void Awake()
    {
        GrUtils.calcuateAndPrintOutMemory("Main Awake Start(" + Application.loadedLevelName + ")");
        // Keeps one Main across scene loads: a second copy, such as one in a newly loaded scene,
        // destroys its own object at once and skips the rest of Awake. OnDestroy checks sInstance
        // for the same reason.
        if (sInstance != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        sInstance = this;
        // DontDestroyOnLoad keeps this object and its children, including the UiManager child,
        // alive when levels change.
        UnityEngine.Object.DontDestroyOnLoad(this.gameObject);

        addMessage("Waking up...");

        mDeviceScale = 1.0f;

        mLoadingScene = false;
        mPushingScene = false;
        mRenderGui = true;
        mShowAds = false;

        mWaitForBundleManager = false;
        mShowLoadingScreen = 0;

        mFrameDeltaTime = new GrAverageValue();
        // Frame-time averaging window: the last 50 frame deltas on device, 200 in the editor.
        int maxFrameDeltaTimes = 50;

        if (Application.isEditor)
        {
            maxFrameDeltaTimes = 200;
        }

        mFrameDeltaTime.init(maxFrameDeltaTimes);

        mDebugSettings = new GrSettings();
        // Debug settings are loaded before the singletons and before the mRender* flags below are
        // read from them.
        mDebugSettings.load("Debug/DebugSettings.xml");

        GrUtils.calcuateAndPrintOutMemory("before create singletons");

        // All GrSingleton instances must exist before anything below uses them, such as
        // GrLocalizationManager's event on the next lines and the loads queued in Start.
        createSingletons();

        GrUtils.calcuateAndPrintOutMemory("After create singletons");

        mSettingsPopup = new GrSettingsPopup();

        mRenderDebugInfo = mDebugSettings.getBool("ShowDebugInfo");
        mRenderFps = mDebugSettings.getBool("ShowFps");
        mRenderMemory = mDebugSettings.getBool("ShowMemory");
        mRenderProfileBar = mDebugSettings.getBool("ShowProfileBar");
        mRenderProfileInfo = mDebugSettings.getBool("ShowProfileInfo");


        // Expects a child object named UiManager under this object; mUiManager is used right after
        // without a null check.
        GameObject uiManager = GrUnity.findChildRecursively(this.gameObject, "UiManager");
        if (uiManager != null)
        {
            mUiManager = uiManager.GetComponent<UIManager>();
        }

        mUiManager.setLocalizeCallback(onLocalizeCallback);
        // Paired with the unsubscribe in OnDestroy; the handler re-localizes the UI when the
        // language data changes.
        GrSingleton<GrLocalizationManager>.instance.localizationChangedEvent += onLocalizationChanged;

        mSettings = new GrSettings();
        mFlurry = new GrFlurry();
        mAppirater = new GrAppirater();
        mScreenshotManager = new GrScreenshotManager();
        addMessage("Awoken.");

        GrUtils.calcuateAndPrintOutMemory("End of Main Awake");

        // AJavaTools needs this object to receive Java-side messages before the signature check.
        AJavaTools.Init(this.gameObject);
        AJavaTools.Util.VerifySignature();

        // Removed again in OnDestroy; C# delegate equality compares target and method, so the new
        // delegate there matches this one.
        Facebook.FacebookLoginHandler += new System.EventHandler<FacebookEventArgs>(onFacebookLoginComplete);
    }


    public static bool IsXGA
    {
        // True for a current resolution at least 1024 wide, for example 1280x800. This picks the
        // XGA prestitial art and hit areas in initializePlugins and onCustomTap.
        get { return (Screen.currentResolution.width >= 1024); }
    }

    void Start()
    {
        // Reads densityDpi through JNI: UnityPlayer.currentActivity, then getWindowManager, then
        // getDefaultDisplay, then getMetrics into a DisplayMetrics object. Each using block
        // disposes its Java reference when it ends.
        using (AndroidJavaClass unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaClass displayMetricsClass = new AndroidJavaClass("android.util.DisplayMetrics"))
            {
                using (AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics"))
                {
                    using (AndroidJavaObject currentActivity = unityActivity.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        using (AndroidJavaObject windowManager = currentActivity.Call<AndroidJavaObject>("getWindowManager"))
                        {
                            using (AndroidJavaObject display = windowManager.Call<AndroidJavaObject>("getDefaultDisplay"))
                            {
                                display.Call("getMetrics", metrics);
                                DensityDPI = metrics.Get<int>("densityDpi");
                            }
                        }
                    }
                }
            }
        }
        GrUtils.calcuateAndPrintOutMemory(" Main Start() start. ");

        addMessage("Start.");

        DateTime currentTime = System.DateTime.Now;

        addMessage(string.Format("Language: '{0}'.", Application.systemLanguage));
        addMessage(string.Format("System Time: {0:00}:{1:00} {2:00}/{3:00}/{4}.", currentTime.Hour, currentTime.Minute, currentTime.Day, currentTime.Month, currentTime.Year));

        // The renderer is initialized before the config loads and before GrGui.init, which the
        // console layout below depends on.
        GrSingleton<GrRenderer>.instance.init();
        GrSingleton<GrICloudManager>.instance.init();

        // Queues the four config bundles, so the loadAssetAsync calls below can name them.
        loadBundles();

        // Every loadAssetAsync call below only queues work; each callback runs when its file
        // loads. Update's LoadingConfig state waits for BundleManager to become idle, so all of
        // these have arrived before postConfigLoad runs.
        BundleManager bundleManager = BundleManager.instance;

        // these probably can be loaded when boot up

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("Store/Iap.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrIap>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("Models.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrGameObjectFactory>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("Levels.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrLevelManager>.instance.onLevelDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("Settings.xml"),
                                                new BundleManager.LoadCallback(mSettings.onDataLoaded));

        // The localization manager takes several files through the same onDataLoaded callback, one
        // per string table, so each call adds to its data rather than replacing it.
        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("LocalizationCore.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrLocalizationManager>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigFrontend,
                                                HuntUtils.getConfigPath("LocalizationStore.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrLocalizationManager>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("LocalizationHuntReq.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrLocalizationManager>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("LocalizationAchievements.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrLocalizationManager>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("LocalizationAchievementsCompleted.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrLocalizationManager>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("LocalizationMissions.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrLocalizationManager>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigInGame,
                                                HuntUtils.getConfigPath("KillCountMerit.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrKillCountMeritXMLReader>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigInGame,
                                                HuntUtils.getConfigPath("MissionCompletionMerit.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrMissionCompletionXMLReader>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("PurchaseCategoryMerit.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrPurchaseCategoryXMLReader>.instance.onDataLoaded));


        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("PlayerLevelMerit.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrPlayerLevelMeritXMLReader>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigInGame,
                                                HuntUtils.getConfigPath("PickUpMerit.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrPickUpMeritsXMLReader>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigInGame,
                                                HuntUtils.getConfigPath("ConsumableMerit.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrConsumableMeritXMLReader>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("WaveCompletion.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrWaveCompletionMeritXMLReader>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigInGame,
                                                HuntUtils.getConfigPath("TutorialCompletionMerit.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrTutorialCompletionMeritXMLReader>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigInGame,
                                                HuntUtils.getConfigPath("Achievements.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrMeritsXMLReader>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigInGame,
                                                HuntUtils.getConfigPath("Challenges.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrChallengeGroupXMLReader>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("Avatar.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrAvatarManager>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("Animals.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrAnimalFactory>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigInGame,
                                                HuntUtils.getConfigPath("BodyPartTable.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrAnimalFactory>.instance.bodyPartTable.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("Guns.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrGunFactory>.instance.onGunDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("Scopes.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrGunFactory>.instance.onScopeDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("Audio.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrAudioManager>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigFrontend,
                                                HuntUtils.getConfigPath("Store/Packs.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<StorePackXmlDataCollection>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigFrontend,
                                                HuntUtils.getConfigPath("FaceBookStatus.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrFaceBookStatusMessages>.instance.onDataLoaded));

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigFrontend,
                                                HuntUtils.getConfigPath("RareHuntConditions.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrRareHuntConditionXMLReader>.instance.onDataLoaded));

        // The mission table reader starts its own loading here instead of going through a
        // loadAssetAsync call in this method.
        GrSingleton<GrMissionTableReader>.instance.startLoading();
        
        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("HelpScreenImages.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrHelpScreenImagePath>.instance.onDataLoaded));

		bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore,
												HuntUtils.getConfigPath("GoldRewardForLevelUp.xml"),
												new BundleManager.LoadCallback(GrSingleton<GrLevelUpReward>.instance.onDataLoaded));

        GrSingleton<GrGui>.instance.init();
        ConsoleFunctions.register();

        GrGuiController.instance.registerCallback(GrGuiController.eCallback.Command, onConsoleCommand);

        GrConsole gc = GrSingleton<GrConsole>.getInstance();
        GrGui gui = GrSingleton<GrGui>.getInstance();

        float consoleHeight = 0.3f;

        // The console is docked at the bottom 30% of the virtual screen. With a virtual height of
        // 768 and mDeviceScale 1, it sits at y 537.6 and is 230.4 high.
        gc.setPosition(new Vector2(0.0f, gui.getVirtualHeight() * (1.0f - consoleHeight)));
        gc.setSize(new Vector2(gui.getVirtualWidth() / mDeviceScale, gui.getVirtualHeight() * consoleHeight / mDeviceScale));
        gc.setScale(mDeviceScale);

        gc.addMessage(GrConsole.eType.Message, string.Format("Device Name: {0}.\n", SystemInfo.deviceName));
        gc.addMessage(GrConsole.eType.Message, string.Format("Device Model: {0}.\n", SystemInfo.deviceModel));
        gc.addMessage(GrConsole.eType.Message, string.Format("Current Resolution Dimensions: {0}x{1}.\n", Screen.currentResolution.width, Screen.currentResolution.height));
        gc.addMessage(GrConsole.eType.Message, string.Format("Screen Dimensions: {0}x{1}.\n", Screen.width, Screen.height));

        mSceneLoader = new SceneLoader();
        GrSingleton<GrIap>.instance.init();

        mFrameCount = 0;

        string sceneName = Application.loadedLevelName;

        // Audio sources are attached to this persistent object, so they survive level changes.
        GrSingleton<GrAudioManager>.getInstance().createAudioSources(this.gameObject);
        GrDebug.log("Audio Manager sources created.");

        UIManager.instance.AddMouseTouchPtrListener(mouseTouchListener);

        // The loading screen is created once and starts hidden; Update shows it while a scene
        // loads or while showLoadingScreen's counter is above zero.
        if (mLoadingScreen == null)
        {
            mLoadingScreen = new LoadingScreen();
            mLoadingScreen.setParent(this.gameObject.transform);
            mLoadingScreen.displayMode = LoadingScreen.DisplayMode.Simple;
            mLoadingScreen.visible = false;
        }

        // FE_Bootup skips the immediate-load path. Any other starting scene, such as one opened
        // directly in the editor, makes Update run postConfigLoad, then postProfileLoad, and then
        // reload that same scene.
        if (sceneName != "FE_Bootup")
        {
            mImmediateLoadIntoScene = eImmediateLoad.LoadingConfig;
            BundleManager.instance.setSystemUpdateFinished();
        }

        bool bIsTegra2 = false;
        // A 480x320 screen gets the Simple quality level. Lowering masterTextureLimit by one, but
        // not below zero, selects one mip level larger for textures.
        if (bIsTegra2 || (Screen.width == 480 && Screen.height == 320))
        {
            QualitySettings.currentLevel = QualityLevel.Simple;

            if (QualitySettings.masterTextureLimit > 0)
                QualitySettings.masterTextureLimit--;
        }
        else if (GrSingleton<GrPlatform>.instance.isLowGeneration() || GrSingleton<GrPlatform>.instance.isMidGeneration())
        {
            QualitySettings.currentLevel = QualityLevel.Good;
        }
        else if (GrSingleton<GrPlatform>.instance.isHighGeneration())
        {
            QualitySettings.currentLevel = QualityLevel.Beautiful;
        }
        else
        {
            GrDebug.assert(false, "Unknown generation");
        }

        GrDebug.assert(GeneralConfig.Version == GrBuild.kVersion);

        // A mismatch between the config version and the build version quits the application before
        // stats, ads and GWallet are initialized.
        if (GeneralConfig.Version != GrBuild.kVersion)
        {
            addMessage(string.Format("Error! General Config Version: {0} Build Version: {1}.", GeneralConfig.Version, GrBuild.kVersion));
            Application.Quit();
            return;
        }
        AStats.Init();
        // NeverSleep keeps the screen on for the rest of the session.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        AStats.Flurry.SetExtras("rooted", AJavaTools.DeviceInfo.IsDeviceRooted().ToString());
        AStats.Flurry.StartSession();
        AStats.MobileAppTracking.Init();
		AAds.ChartBoost.Init();
        // GWallet is initialized last; Update calls GWallet.Update only when IsGWalletAvailable
        // reports device status 0.
        GWalletHelper.Init(this.gameObject);
    }
    #region AAds

    public void ShowPrestitial()
    {
		// Shows only when all of these hold: not yet shown by this object, device status 0, and no
		// silver or gold plan. The next checks add the launch count and a finished tutorial.
		if (!prestitialShown && this.getDeviceStatus() == 0 && instance.IsGWalletAvailable() && !instance.isSubscriberToPlan(".silver") && !instance.isSubscriberToPlan(".gold")) {
			// Launch gate: the second launch and every seventh launch, such as 7, 14 and 21.
			// NumLaunch is the persisted count that initializePlugins increments.
			if (NumLaunch == 2 || NumLaunch%7 == 0){
				if(GrSingleton<GrTutorialManager>.instance.TutorialFinished){
					// Two custom ad slots, 8 and 0, are shown full screen and centered.
					// onCustomTap hit-tests taps on slot 0 for the purchase buttons.
					AAds.Custom.Show("8", Screen.currentResolution.width, Screen.currentResolution.height, (int)(Gravity.CENTER_VERTICAL | Gravity.CENTER_HORIZONTAL));
					AAds.Custom.Show("0", Screen.currentResolution.width, Screen.currentResolution.height, (int)(Gravity.CENTER_VERTICAL | Gravity.CENTER_HORIZONTAL));
					// mPrestitialShown marks the ad as on screen, and onCustomTap or a successful
					// purchase clears it; prestitialShown stays set so this object shows the ad
					// only once.
					instance.mPrestitialShown = true;
					prestitialShown = true;
				}
			}
		}
	}

    #endregion

    #region AAds
    public void InitNotificationManager(bool enable)
    {
        // The enable argument is not used here; the manager is always initialized with an empty
        // string.
        ANotificationManager.Init("");
    }
    #endregion

    public void OnApplicationPause(bool isPaused)
    {
        #region AAds

        // On resume, pending Tapjoy points are requested (they arrive in onTapjoyPointsReceived)
        // and the Facebook access token is extended.
        if (!isPaused)
        {
            AAds.Tapjoy.GetPoints();
            Facebook.ExtendAccess();
        }

        // Featured ads are counted on resume only after initializePlugins has run;
        // DisplayFeaturedAds may show one once the counter reaches the frequency.
        if (!isPaused && sPluginsInitialized)
        {
            instance.DisplayFeaturedAds(false);
        }

        // The Flurry session is ended on pause and restarted on resume, so background time does
        // not count toward it.
        if (isPaused)
            AStats.Flurry.EndSession();
        else
            AStats.Flurry.StartSession();

        #endregion
		// A running MainGame is paused through its HUD pause button after any pause or resume,
		// once the tutorial is finished, so the player comes back to a paused game.
		MainGame mainGame = currentGameMode as MainGame;
		if (mainGame != null && mainGame.getState() == MainGame.eState.Running &&
            GrSingleton<GrTutorialManager>.instance.TutorialFinished)
		{
			mainGame.mInGameHud.onPressPauseButton(null);
		}

        if (!isPaused)
        {
            // Purchases that finished while the app was away are requested again; they come back
            // through onPurchaseStateChange.
            AInAppPurchase.RequestPendingPurchases();

			//reset timer for iap
			GrSingleton<GrIap>.instance.mStartTime = Time.realtimeSinceStartup;
        }

        addMessage(string.Format("OnApplicationPause: {0}", isPaused));

        // GGN In-App Subscription
        if (isPaused)
            GWallet.Pause();
        else
            GWallet.Resume();

        GrDebug.log("oap 1 SCREEN ORIENT: " + Screen.orientation.ToString() + "   DEVICE ORIENT: " + Input.deviceOrientation.ToString());
        GrDebug.log("oap 2 SCREEN ORIENT: " + Screen.orientation.ToString() + "   DEVICE ORIENT: " + Input.deviceOrientation.ToString());
    }

    public void OnApplicationEnterBackground()
    {
        addMessage(String.Format("OnApplicationEnterBackground."));

        // The profile and PlayHaven exist only after postConfigLoad and initializePlugins, hence
        // the null checks.
        if (mPlayerProfile != null)
        {
            mPlayerProfile.onApplicationEnterBackground();
        }

        if (mPlayHaven != null)
        {
            mPlayHaven.onAppHide();
        }
    }

    public void OnApplicationEnterForeground()
    {
        addMessage(String.Format("OnApplicationEnterForeground."));

        if (mPlayerProfile != null)
        {
            mPlayerProfile.onApplicationEnterForeground();
        }

        if (mPlayHaven != null)
        {
            mPlayHaven.onAppResume();
        }

        // GrIap is told about the foreground first. It is only re-initialized when the network is
        // reachable, so offline resumes do not start a store connection.
        if (GrSingleton<GrIap>.exists())
        {
            GrSingleton<GrIap>.instance.OnApplicationEnterForeground();
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                GrSingleton<GrIap>.instance.init();
            }
        }

        // The current game mode and Facebook are notified last, after the profile and IAP state
        // have been refreshed.
        if (mCurrentMode != null)
        {
            mCurrentMode.onApplicationEnterForeground();
        }

		if (GrSingleton<GrFaceBook>.exists())
		{
			GrSingleton<GrFaceBook>.instance.onApplicationEnterForeground();
		}
    }

    public void OnApplicationFocus(bool focus)
    {
        // Focus changes are logged only.
        addMessage(String.Format("OnApplicationFocus: {0}", focus));
    }

    #region public function

    public void startTutorial(string tutorialName, GrMission mission)
    {
        //1 check if we have tutorial data ready
        if (!GrSingleton<GrTutorialManager>.instance.isDataLoaded)
        {
            return;
        }

        //2 clear messages and tutorials
        if (GrSingleton<GrTutorialManager>.instance.active)
        {
            // make sure the tutorial is off
            GrSingleton<GrTutorialManager>.instance.setTutorialFinished();
        }

        GrSingleton<GrTutorialMessageSystem>.instance.resetTutorialMessageSystem();

        //3 start the tutorial
        GrSingleton<GrTutorialManager>.instance.setActiveTutorial(tutorialName, mission);
        //4 load scene
        string sceneToLoad = GrSingleton<GrTutorialManager>.instance.CurrentTutorial.TutorialData.LevelName;

        //5 should we pause?
        Globals.EGameMode mode = GrSingleton<GrTutorialManager>.instance.CurrentTutorial.TutorialData.Mode;
        // Trace: for a mode of Tutorial, pause becomes false and PauseTutorialSystem is set to
        // true; for any other mode, pause stays true and PauseTutorialSystem is set to false.
        bool pause = true;
        if (mode == Globals.EGameMode.Tutorial)
        {
            pause = false;
            // For Tutorial-mode data, mLoadingScene is set from ShowLoadingScreen, with the
            // detailed hunt layout when it is shown; loadScene below sets mLoadingScene true again
            // whenever it runs.
            if (GrSingleton<GrTutorialManager>.instance.CurrentTutorial.TutorialData.ShowLoadingScreen)
            {
                mLoadingScreen.displayMode = LoadingScreen.DisplayMode.DetailedHunt;
                mLoadingScene = true;
            }
            else
                mLoadingScene = false;

        }

        GrSingleton<GrTutorialManager>.instance.PauseTutorialSystem = !pause;
        GrSingleton<GrTutorialManager>.instance.CurrentTutorial.showReticle(false);
        // The profile is saved before any scene change, so the tutorial selection is stored even
        // if loading is interrupted.
        mPlayerProfile.save();
        //6 load scene
        if (mSceneName != sceneToLoad && GrSingleton<GrTutorialManager>.instance.CurrentTutorial.TutorialData.LoadTutorialScene)
        {
            loadScene(sceneToLoad);
        }
    }

    public void showLoadingScreen(bool value)
    {
        // Reference count, not a flag: each true must be matched by a false. createGameMode adds
        // one, and Update removes it when BundleManager goes idle. The assert expects the count to
        // stay between 0 and 9.
        if (value)
            mShowLoadingScreen++;
        else
            mShowLoadingScreen--;

        GrDebug.assert((mShowLoadingScreen >= 0) && (mShowLoadingScreen < 10));
    }

    private void mouseTouchListener(POINTER_INFO info)
    {
        // Touches are ignored until a game mode exists.
        if (mCurrentMode == null) return;

        // A pointer over the EZ GUI layer is reported to the touch manager so that gameplay can
        // ignore it.
        if (UIManager.instance.DidPointerHitUI(info.id))
        {
            GrTouchManager pInput = GrSingleton<GrTouchManager>.instance;
            if (pInput != null)
                pInput.hitEzGui(info.id);

            // In the editor, a left press that starts on the UI sets mIsMouseDownOnEzGui, which
            // blocks mCurrentMode.processInput in Update until the button is released below.
            if (GrPlatform.isEditor() && Input.GetMouseButtonDown(0))
            {
                mIsMouseDownOnEzGui = true;
            }
        }

        if (GrPlatform.isEditor() && Input.GetMouseButtonUp(0))
            mIsMouseDownOnEzGui = false;
    }

    void OnDestroy()
    {
        // Duplicates destroyed in Awake also reach OnDestroy; only the registered instance may
        // unsubscribe and tear down the shared singletons.
        if (this != sInstance)
        {
            return;
        }

        GrSingleton<GrLocalizationManager>.instance.localizationChangedEvent -= onLocalizationChanged;
        Facebook.FacebookLoginHandler -= new System.EventHandler<FacebookEventArgs>(onFacebookLoginComplete);

        // Singletons are destroyed only after the handlers above are removed, so no event reaches
        // a destroyed manager.
        destroySingletons();

        GrDebug.log("Destroyed main.");
    }

    public void ForceQuit()
    {
        // The Flurry session is closed before the process is killed, since nothing after Kill
        // runs.
        AStats.Flurry.EndSession();
        System.Diagnostics.Process.GetCurrentProcess().Kill();
        Application.Quit();
    }

    IEnumerator CoQuit()
    {
        // Waits half a second of scaled time, then shuts down the purchase plugin before quitting.
        yield return new WaitForSeconds(0.5f);
        AInAppPurchase.Destroy();
        Application.Quit();
    }

    public void CheckForceUpdate()
    {
        // Runs the version check as a coroutine on this object, so it stops if the object is
        // destroyed.
        this.StartCoroutine(CheckVersion());
    }

    IEnumerator CheckVersion()
    {
        WWW www;
        // The build type selects which version file is fetched; the request is waited on with
        // yield.
        if (AJavaTools.Properties.GetBuildType().Equals("amazon"))
            www = new UnityEngine.WWW("http://updates.example/dh2/android/force_upgrade/amazon/version_live.txt");
        else
            www = new UnityEngine.WWW("http://updates.example/dh2/android/force_upgrade/version_live.txt");
        yield return www;
        string currentOnlineVersion = www.text;
        onlineVersion = currentOnlineVersion;
        bool isLowerVersion = false;
        // Both versions are split on dots and compared part by part, and only when they have the
        // same number of parts. For example, local 1.2.3 against online 1.3.0: the first parts are
        // equal, then 2 is less than 3, so the build is older. Local 1.4.0 against 1.3.9 stops at
        // the second part without a prompt.
        String[] onlineNumbers = currentOnlineVersion.Split('.');
        String[] localNumbers = GrBuild.kVersion.Split('.');
        if(onlineNumbers.Length != localNumbers.Length)
            yield break;
        for (int i = 0; i < onlineNumbers.Length; i++)
        {
            // Convert.ToInt32 throws on a non-numeric part, which ends the coroutine without a
            // prompt.
            int oNumber = Convert.ToInt32(onlineNumbers[i]);
            int lNumber = Convert.ToInt32(localNumbers[i]);
            if (lNumber < oNumber)
            {
                isLowerVersion = true;
                break;
            }
            else if (lNumber > oNumber)
                break;
        }
        if (isLowerVersion)
        {
            // An open daily bonus popup is dismissed first, so the update prompt is not stacked
            // behind it.
            if(instance.playerProfile.isDailyBonusPopup())
                instance.playerProfile.dismissDailyBonusPopup();
            
            PopupConfirmation popup = PopupConfirmation.create();
            // mPopup holds the prompt, so isPopupBusy and isForceUpgradePopup report true while it
            // is open.
            mPopup = popup;

            if (AJavaTools.Properties.GetBuildType().Equals("amazon"))
                popup.setAllText(GrUtils.getLocalizedString("core:force_update_title")
                    , GrUtils.getLocalizedString("core:force_update_body_android_amazon")
                    , GrUtils.getLocalizedString("core:generic_okay")
                    , GrUtils.getLocalizedString("core:generic_cancel"));
            else
            popup.setAllText(GrUtils.getLocalizedString("core:force_update_title")
                , GrUtils.getLocalizedString("core:force_update_body_android")
                , GrUtils.getLocalizedString("core:generic_okay")
                , GrUtils.getLocalizedString("core:generic_cancel"));

            // The localized text differs only in the body string chosen for the build type; the
            // callback handles both buttons.
            popup.setCallback(forceUpdateCallback);
        }
    }

    private void forceUpdateCallback(PopupResponse response, string identifier, string extraInfo)
    {
        if (response.response == PopupResponse.eResponse.OK)
        {
            // On OK, the old popup is destroyed and the store page for the build type is opened.
            // The same prompt is then built again, so it is still showing when the player returns.
            PopupBase.destroyAndNull(ref mPopup);
            if (AJavaTools.Properties.GetBuildType().Equals("amazon"))
                Application.OpenURL("amzn://apps/android?p=com.zenmetor.deerhuntnew");
            else
                Application.OpenURL("market://details?id=com.zenmetor.deerhuntnew");
            PopupConfirmation popup = PopupConfirmation.create();
            mPopup = popup;
            if (AJavaTools.Properties.GetBuildType().Equals("amazon"))
                popup.setAllText(GrUtils.getLocalizedString("core:force_update_title")
                    , GrUtils.getLocalizedString("core:force_update_body_android_amazon")
                    , GrUtils.getLocalizedString("core:generic_okay")
                    , GrUtils.getLocalizedString("core:generic_cancel"));
            else
            popup.setAllText(GrUtils.getLocalizedString("core:force_update_title")
                , GrUtils.getLocalizedString("core:force_update_body_android")
                , GrUtils.getLocalizedString("core:generic_okay")
                , GrUtils.getLocalizedString("core:generic_cancel"));
            popup.setCallback(forceUpdateCallback);
        }
        else
        {
            // Any response other than OK ends the session through ForceQuit, so an outdated build
            // cannot continue.
            ForceQuit();
        }
    }

    void Update()
    {
        // Only the surviving instance is expected to tick; duplicates are destroyed in Awake.
        GrDebug.assert(this == sInstance);

        mDeltaTime = Time.deltaTime;

        GrSingleton<GrRenderer>.instance.frameStart();

        // The average stores unscaled frame time by dividing by timeScale: a 0.01 s delta at
        // timeScale 0.5 records 0.02 s. A timeScale of zero would divide by zero here.
        mFrameDeltaTime.addValue(mDeltaTime / Time.timeScale);

        // Boot state machine started by Start. LoadingConfig waits for BundleManager to go idle
        // and runs postConfigLoad, which may queue the tutorial files. LoadingProfile waits for
        // those too, runs postProfileLoad, then reloads the scene already open.
        switch (mImmediateLoadIntoScene)
        {
            case eImmediateLoad.Idle:
                break;
            case eImmediateLoad.LoadingConfig:
                if (!BundleManager.instance.isBusy())
                {
                    postConfigLoad();
                    mImmediateLoadIntoScene = eImmediateLoad.LoadingProfile;
                }
                break;
            case eImmediateLoad.LoadingProfile:
                if (!BundleManager.instance.isBusy())
                {
                    postProfileLoad();
                    mImmediateLoadIntoScene = eImmediateLoad.Idle;

                    string sceneName = Application.loadedLevelName;
                    loadScene(sceneName);
                }
                break;
        }

        // Managers are ticked before the scene-loader check below, so a game mode created this
        // frame sees their updated state.
        GrSingleton<GrTouchManager>.instance.update(mDeltaTime);
        GrSingleton<GrGarbage>.instance.update();

        if (mPlayerProfile != null)
        {
            mPlayerProfile.update(mDeltaTime);
        }

        if (GrSingleton<GrICloudManager>.exists())
            GrSingleton<GrICloudManager>.instance.update(mDeltaTime);

        GrSingleton<GrResourceManager>.instance.update();

        if (mScreenshotManager != null)
        {
            mScreenshotManager.update(mDeltaTime);
        }

        GrSingleton<Leaderboards>.instance.update(mDeltaTime);


        if (mTapjoy != null)
        {
            mTapjoy.update(mDeltaTime);
        }

        if (mPlayHaven != null)
        {
            mPlayHaven.update(mDeltaTime);
        }

        if (mFlurry != null)
        {
            mFlurry.update(mDeltaTime);
        }

        if (GrSingleton<GrGameCenter>.exists())
        {
            GrSingleton<GrGameCenter>.instance.update(mDeltaTime);
        }

        if (GrSingleton<GrFaceBook>.exists())
        {
            GrSingleton<GrFaceBook>.instance.update(mDeltaTime);
        }

        if (GrSingleton<GrPopUpQueue>.exists())
        {
            GrSingleton<GrPopUpQueue>.instance.update();
        }

        if (mPurchaseManager != null)
        {
            mPurchaseManager.update(mDeltaTime);
        }

        mSceneLoader.update(mDeltaTime);

        // Runs once when SceneLoader finishes a load or an additive push. For a push, the root of
        // the previous scene is looked up by name while mSceneName still holds the old scene,
        // because createGameMode replaces it right after.
        if ((mPushingScene || mLoadingScene) && mSceneLoader.isFinished())
        {
            mSceneLoader.setIdle();

            if (mPushingScene)
            {
                mPushingScene = false;

                // find and destroy previous scene root.
                GameObject root = GameObject.Find(mSceneName + "_Root");
                if (root != null)
                {
                    UnityEngine.Object.Destroy(root);
                }
            }

            // Creating the game mode here, not in loadScene, means the scene objects exist before
            // the mode starts.
            createGameMode(mLoadingSceneName);
            createParticleManager();
            createGrassManager();

            mLoadingScene = false;
        }

        // With no mode, preload counts as complete, so the loading screen can hide.
        bool isPreloadComplete = true;
        if (mCurrentMode != null)
            isPreloadComplete = mCurrentMode.isPreloadComplete();

        if (mLoadingScreen != null)
        {
            // The loading screen stays up while a scene loads, while the showLoadingScreen count
            // is positive, or while the mode is still preloading.
            if (mLoadingScene || mShowLoadingScreen > 0 || !isPreloadComplete)
            {
                if (!mLoadingScreen.visible)
                {
                    mLoadingScreen.visible = true;
                    mLoadingScreen.refreshData();
                }

                // update loading screen
                float percent = 1.0f;
                // Progress follows SceneLoader: 0 when starting, its own fraction while loading,
                // and 1 when finished or in any other state.
                switch (mSceneLoader.getLoadState())
                {
                    case SceneLoader.eState.StartLoading: percent = 0.0f; break;
                    case SceneLoader.eState.Finished: percent = 1.0f; break;
                    case SceneLoader.eState.Loading: percent = mSceneLoader.getProgress(); break;
                }

                // While the counter holds the screen open, the bar reads 0 even if the scene has
                // finished.
                if (mShowLoadingScreen > 0)
                    percent = 0.0f;

                mLoadingScreen.update(percent);
            }
            else
            {
                // Preload is checked again before hiding, so the screen is only dismissed once the
                // mode is ready.
                if (mLoadingScreen.visible)
                {
                    bool isComplete = true;
                    if (mCurrentMode != null)
                        isComplete = mCurrentMode.isPreloadComplete();

                    if (isComplete)
                        dismissLoadingScreen();
                }
            }
        }

        if (mWaitForBundleManager)
        {
            // Once BundleManager is idle after createGameMode, the loading reference is released,
            // the mode gets onAllAssetsLoaded, and cached resources are cleared. Only then does
            // the mode update, take input and render.
            if (!BundleManager.instance.isBusy())
            {
                showLoadingScreen(false);
                if (mCurrentMode != null)
                {
                    mCurrentMode.onAllAssetsLoaded();
                    GrSingleton<GrResourceManager>.instance.clearAll();
                }

                mWaitForBundleManager = false;
            }
        }

        GrSingleton<GrIap>.instance.update(mDeltaTime);
        GrSingleton<Achievements>.instance.update(mDeltaTime);

        GrSingleton<GrAudioManager>.instance.update(mDeltaTime);

        GrSingleton<GrGui>.instance.update();

        GrSingleton<GrAvatarManager>.instance.update(mDeltaTime);
        GrSingleton<GrConsole>.getInstance().update();

        GrSingleton<GrPushNotificationManager>.instance.updatePushNotification();
        GrSingleton<GrNotificationSystem>.instance.updateNotification();

        // The mode is not updated until its assets are in, matching LateUpdate and OnRenderObject.
        if (mCurrentMode != null && !mWaitForBundleManager)
        {
            mCurrentMode.update(mDeltaTime);
        }

        if (mSoakTest != null)
        {
            mSoakTest.update(mDeltaTime);
        }
        GrSingleton<GrTutorialMessageSystem>.instance.updateMessages();
        GrSingleton<GrTutorialManager>.instance.update(mDeltaTime);

        if (Globals.sIsDebugMode)
        {
            mDebugMode.update(mDeltaTime);
        }

        bool leftClick = Input.GetMouseButtonDown(0);
        bool rightClick = Input.GetMouseButtonDown(1);

        // A click goes to the console at the GUI cursor position. With more than one touch, the
        // last touch's screen position is converted to GUI space instead.
        if (leftClick || rightClick)
        {
            Vector2 cursorPos = GrSingleton<GrGui>.getInstance().getCursorPosition();
            bool now = leftClick;
            if (GrSingleton<GrTouchManager>.instance.touchCount > 1)
            {
                now = false;
                Touch lastTouch = GrSingleton<GrTouchManager>.instance.getLastTouch();
                cursorPos = GrSingleton<GrGui>.instance.screenPosToGuiPos(lastTouch.position);
            }

            GrSingleton<GrConsole>.instance.updateInput(cursorPos);
        }
        mFrameCount++;

        // Input reaches the mode only when it exists, its assets are loaded, and the editor mouse
        // did not go down on the UI.
        bool shouldProcessInput = (mCurrentMode != null) && !mIsMouseDownOnEzGui && !mWaitForBundleManager;

        if (shouldProcessInput)
        {
            mCurrentMode.processInput();
        }

        GrSingleton<GrConsole>.getInstance().renderConsole();
        GrSingleton<GrRenderer>.instance.frameEnd();

        // Touches are cleared at the end of the frame, after every consumer has read them.
        GrSingleton<GrTouchManager>.instance.clearTouches();
        if (instance.IsGWalletAvailable())
            GWallet.Update((int)(mDeltaTime * 1000));
    }

    void LateUpdate()
    {
        // Uses the same guard as Update, so a mode waiting on bundles gets no late update.
        if (mCurrentMode != null && !mWaitForBundleManager)
        {
            mCurrentMode.lateUpdate();
        }
    }

    public void createParticleManager()
    {
        // Runs only when the ParticleSystem setting is on and an object tagged Particle exists.
        // Its children become particle boxes, each given a GrParticleBox component.
        if (mSettings.getBool("ParticleSystem").value)
        {
            mParticleManager = GameObject.FindGameObjectWithTag("Particle");

            if (mParticleManager != null)
            {
                mParticleBoxes = GrUnity.getChildObjects(mParticleManager);
                if (mParticleBoxes == null)
                {
                    return;
                }

                // The manager component is added only if it is missing. The loop below adds a
                // GrParticleBox to each child on every call, and createGameMode calls this after
                // each scene load.
                if (mParticleManager.GetComponent<GrParticleManager>() == null)
                {
                    mParticleManager.AddComponent<GrParticleManager>();
                }
            }
            else
            {
                return;
            }

            for (int i = 0; i < mParticleBoxes.Length; i++)
            {
                mParticleBoxes[i].AddComponent<GrParticleBox>();
            }
        }
    }

    private void showFeaturedAds()
    {
        // Shows only after the tutorial, and only while the flag set by DisplayFeaturedAds is on.
        // After showing, the persisted counter is reset to 0 and the flag cleared.
        if (GrSingleton<GrTutorialManager>.instance.TutorialFinished && bCanDisplayFeaturedAds)
        {
            AAds.Tapjoy.ShowFullScreenAd();
            bCanDisplayFeaturedAds = false;
            FeaturedAdsCounter = 0;
            PlayerPrefs.SetInt("FADsF", FeaturedAdsCounter);
        }
    }

    /// <summary>
    /// Counts launches and resumes toward a full-screen Tapjoy ad. Subscribers and amazon builds
    /// are skipped. Below the frequency the counter is incremented and saved; at or above it the ad
    /// is attempted.
    /// </summary>
    public void DisplayFeaturedAds(bool forceIncrement)
    {
        if (instance.isSubscriber())
            return;
        //Don't show in amazon builds
        if (AJavaTools.Properties.GetBuildType().Equals("amazon"))
            return;
        // Release trace with a frequency of 8: the counter goes 0 to 8 over eight counted calls,
        // and the ninth call finds 8 and shows the ad. If the tutorial is not finished, nothing is
        // reset and the counter stays at 8, so each later call tries again.
        if (FeaturedAdsCounter >= FeaturedAdsFrequency)
        {
            bCanDisplayFeaturedAds = true;
            showFeaturedAds();
        }
        else if (forceIncrement || sPluginsInitialized)
        {
            FeaturedAdsCounter++;
            PlayerPrefs.SetInt("FADsF", FeaturedAdsCounter);
        }
    }

    private int FeaturedAdsFrequency
    {
        get
        {
            // Debug builds show featured ads more often, after 3 counted calls instead of 8.
            if (Debug.isDebugBuild) return 3;

            return 8;
        }
    }

    public void createGrassManager()
    {
    }

    void OnDrawGizmos()
    {
        // Gizmo drawing is off unless the global debug flag is set.
        if (!Globals.sDrawGizmos)
        {
            return;
        }

        GrPenManager.show3dPens();
    }

    /// <summary>
    /// 3D draw order: renderer first, then debug mode, then the current mode once its assets have
    /// loaded.
    /// </summary>
    void OnRenderObject()
    {
        GrRenderer renderer = GrSingleton<GrRenderer>.getInstance();
        if (renderer != null)
        {
            renderer.render3d();
        }

        if (Globals.sIsDebugMode && mDebugMode != null)
        {
            mDebugMode.render3d();
        }

        if (mCurrentMode != null && !mWaitForBundleManager)
        {
            mCurrentMode.render3d();
        }
    }

    #endregion
	#region public property
    public static Main instance
    {
        // Null before the first Awake and after the surviving instance is destroyed.
        get { return sInstance; }
    }
    #endregion

    public void initializePlugins()
    {
        // The static flag makes this run once per process, even if it is called again after a
        // scene change.
        if (sPluginsInitialized)
        {
            return;
        }

        AAds.Init(null);

        AAds.Tapjoy.Init(this.name, "640x100");
        AAds.PlayHaven.Init(this.name);
        AAds.Amazon.Init("600x90");

        Facebook.Init();
        // GrGameCenter and GrFaceBook are created here, not in createSingletons, but
        // destroySingletons still destroys them.
        mPlayHaven = new GrPlayHaven();

        GrSingleton<GrGameCenter>.create();
        GrSingleton<GrGameCenter>.instance.init();
        GrSingleton<GrFaceBook>.create();
        GrSingleton<GrFaceBookStatusMessages>.instance.addLevelUpEvent();

		// Manager prefabs are loaded from Resources and parented under this persistent object, so
		// they survive level changes.
		GameObject GCManager = Instantiate(Resources.Load("Core/Prefabs/GameCenterManager")) as GameObject;
		GrUnity.addChild(this.gameObject, GCManager);
		GameObject FbManager = Instantiate(Resources.Load("Core/Prefabs/FacebookManager")) as GameObject;
		GrUnity.addChild(this.gameObject, FbManager);
		GameObject TwitterManager = Instantiate(Resources.Load("Core/Prefabs/TwitterManager")) as GameObject;
		GrUnity.addChild(this.gameObject, TwitterManager);

        #region init notification
        PushNotification.instance.setActive(true);
        #endregion
        #region Zenmetor Prestitial

        // Slot 8 holds the prestitial background. Slot 0 gets the XGA or WVGA art, chosen by
        // IsXGA, and onCustomTap uses the matching hit areas.
        AAds.Custom.Init("8", this.name, "prestitial_bg", "");
		
		if (IsXGA) {
			newImageHeight = Screen.currentResolution.height;
			newImageWidth = Screen.currentResolution.width;
			AAds.Custom.Init ("0", this.name, "prestitial_xga", "prestitial_xga");
		} else {
			newImageHeight = Screen.currentResolution.height;
			newImageWidth = Screen.currentResolution.width;
			AAds.Custom.Init ("0", this.name, "prestitial_wvga", "prestitial_wvga");
		}
        #endregion

        // The launch count is read from PlayerPrefs (0 when missing), incremented for this launch,
        // and written back. ShowPrestitial reads it.
        NumLaunch = PlayerPrefs.GetInt("mNumLaunch");

        if (!sPluginsInitialized)
            NumLaunch++;

        PlayerPrefs.SetInt("mNumLaunch", mNumLaunch);

        #region Featured Ads
        // The first initialization counts as a featured-ad opportunity and forces the counter to
        // grow.
        if (!sPluginsInitialized)
            DisplayFeaturedAds(true);
        #endregion

        // Set last, so DisplayFeaturedAds above still sees plugins as uninitialized during this
        // first call.
        sPluginsInitialized = true;
    }

    private void onCustomTap(string info)
    {
		// The native tap message is pipe separated: ad id, a url field, then x and y in screen
		// pixels. int.Parse and float.Parse throw on badly formed parts.
		String[] customInfo = info.Split('|');
		int id = int.Parse(customInfo[0]);
		string url = customInfo[1];
		float x = float.Parse (customInfo[2]);
		float y = float.Parse (customInfo[3]);
		// Ad 0 is the prestitial: the tap is scaled to the art's own size and tested against three
		// boxes, for silver, gold and benefits.
		if(id == 0) {
			if(IsXGA) {
				float leftSilinit = 695.0f;
				float rightSilinit = 1010.0f;
				float topSilinit = 16.0f;
	        	float	bottomSilinit = 240.0f;
	        	float	leftGlinit = 695.0f;
	        	float	rightGlinit = 1010.0f;
	        	float	topGlinit = 274.0f;
	        	float	bottomGlinit = 498.0f;
	        	float	leftBenefits = 360.0f;
	        	float	rightBenefits = 584.0f;
	        	float	topBenefits = 56.0f;
	        	float	bottomBenefits = 172.0f;
				// XGA art is laid out for 1024x600. On a 1280x800 screen, a tap at (1000,100)
				// becomes (800,75), which falls in the silver box (695 to 1010, 16 to 240), so
				// BuySilver runs.
				float	normalizedX = x * 1024 / Screen.currentResolution.width;
	        	float	normalizedY = y * 600 / Screen.currentResolution.height;
	        	
	        	if(normalizedX > leftSilinit && normalizedX < rightSilinit && normalizedY > topSilinit && normalizedY < bottomSilinit)
					this.BuySilver();
            	else if(normalizedX > leftGlinit && normalizedX < rightGlinit && normalizedY > topGlinit && normalizedY < bottomGlinit)
					this.BuyGold();
				else if(normalizedX > leftBenefits && normalizedX < rightBenefits && normalizedY > topBenefits && normalizedY < bottomBenefits)
					this.LaunchBenefits();
				else
				instance.mPrestitialShown = false;
			} else {
				float	leftSil = 545.0f;
				float rightSil = 790.0f;
				float topSil = 16.0f;
				float	bottomSil = 190.0f;
				float	leftGl = 545.0f;
				float	rightGl = 790.0f;
				float	topGl = 220.0f;
				float	bottomGl = 394.0f;
				float	leftBenefits = 284.0f;
				float	rightBenefits = 452.0f;
				float	topBenefits = 48.0f;
				float	bottomBenefits = 138.0f;
			// WVGA art is laid out for 800x480. On an 800x480 screen, a tap at (600,300) stays
			// (600,300), which falls in the gold box (545 to 790, 220 to 394), so BuyGold runs.
			float normalizedX = x*800/Screen.currentResolution.width;
	        	float	normalizedY = y*480/Screen.currentResolution.height;
	        	
	        	if(normalizedX > leftSil && normalizedX < rightSil && normalizedY > topSil && normalizedY < bottomSil)
					this.BuySilver();
            	else if(normalizedX > leftGl && normalizedX < rightGl && normalizedY > topGl && normalizedY < bottomGl)
					this.BuyGold();
				else if(normalizedX > leftBenefits && normalizedX < rightBenefits && normalizedY > topBenefits && normalizedY < bottomBenefits)
					this.LaunchBenefits();
				else
				instance.mPrestitialShown = false;
			}
		} else if(id == 1) {
			string GGNLink= "https://portal.example/android/ghome?src=deerhuntnew&deviceid=" + Uri.EscapeDataString(SystemInfo.deviceUniqueIdentifier);
				GGNLink += "&udid=" + Uri.EscapeDataString((instance.IsGWalletAvailable())? GWallet.GetAccountEmail() : String.Empty);
			GGNLink += "&account_id=" + Uri.EscapeDataString((instance.IsGWalletAvailable())? GWallet.GetAccountId().ToString() : String.Empty);
			if (AJavaTools.Properties.GetBuildType().Equals("amazon"))
				GGNLink += "&p=" + ((IsXGA)? "amazontab" : "amazon");
			else
				GGNLink += "&p=" + ((IsXGA)? "androidtab" : "android"); 
			Debug.Log("GGN Link:" + GGNLink);
			Application.OpenURL(GGNLink);
		}
	}
    private void BuyGold()
    {
        // getSubscriptionProductId returns an empty string when no recommendation matches, and
        // that empty id is passed to buyProduct as is.
        GrSingleton<GrIap>.instance.buyProduct(instance.getSubscriptionProductId("gold"), GrSingleton<GrIap>.instance.onBuyIapResult, "subscription");
    }
	private void BuySilver()
    {
        GrSingleton<GrIap>.instance.buyProduct(instance.getSubscriptionProductId("silver"), GrSingleton<GrIap>.instance.onBuyIapResult, "subscription");
    }
	private void LaunchBenefits()
    {
        Application.OpenURL("http://portal.example/android/vip-benefits?navbar=N");
    }
	#region private function
	public void postConfigLoad()
    {
        // Runs from Update once the boot config has loaded; it builds the player profile and
        // merits, which depend on that config.
        addMessage("Post Config called.");

        mUiManager.onLocalizationChanged();

        GrSingleton<GrGarbage>.instance.init();
        GrSingleton<GrTouchManager>.instance.init();

        // The profile is created before the avatar manager subscribes to its events, then
        // initialized and loaded from storage.
        mPlayerProfile = new PlayerProfile();
        GrSingleton<GrAvatarManager>.instance.addToEvents();

        mPlayerProfile.init();
        mPlayerProfile.load();
        // Tutorial data is queued only for profiles that report a tutorial. These loads make
        // BundleManager busy again, which is why Update waits in LoadingProfile before
        // postProfileLoad.
        if (mPlayerProfile.isTutorialPresent)
        {
            BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("LocalizationTutorial.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrLocalizationManager>.instance.onDataLoaded));

            BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigCore,
                                                HuntUtils.getConfigPath("TutorialMode.xml"),
                                                new BundleManager.LoadCallback(GrSingleton<GrTutorialManager>.instance.onDataLoaded));
        }
        // Merits are reset before loading, so a second call does not add to earlier state.
        GrSingleton<GrMeritsManager>.instance.resetMeritManager();
        GrSingleton<GrMeritsManager>.instance.load();

        mAppirater.onSettingsChanged(mSettings);
        mAppirater.onXmlLoaded();

        mSoakTest = new SoakTest();
    }

    public void postProfileLoad()
    {
        addMessage("Post Profile called.");

        // Runs after the tutorial files queued by postConfigLoad have loaded; the purchase manager
        // and challenge groups are created last in the boot sequence.
        mPurchaseManager = new PurchaseManager();
        GrSingleton<GrChallengeGroupManager>.instance.init();
    }

    public void loadScene(string sceneName)
    {
        GrUtils.calcuateAndPrintOutMemory(" before Loading Scene " + sceneName);
        // A full load resets the scene stack to just this scene, so popScene afterwards falls back
        // to the front end.
        mSceneStack.Clear();
        mSceneStack.Add(sceneName);

        mLoadingSceneName = sceneName;

        // The current and debug modes are destroyed before loading starts; Update creates the new
        // mode when SceneLoader finishes.
        if (mCurrentMode != null)
        {
            mCurrentMode.destroy();
            mCurrentMode = null;
        }

        if (mDebugMode != null)
        {
            mDebugMode.destroy();
            mDebugMode = null;
        }

        List<string> sceneList = new List<string>();
        sceneList.Add(sceneName);

        Globals.EGameMode mode = Globals.EGameMode.Test;
        // Unknown levels fall back to the DefaultGame data. If both are missing, the mode stays
        // Test and mGameMode keeps its previous value.
        GrLevelData idata = GrSingleton<GrLevelManager>.instance.getLevelData(sceneName);

        if (idata == null)
        {
            idata = GrSingleton<GrLevelManager>.instance.getLevelData("DefaultGame");
        }

        if (idata != null)
        {
            mode = idata.getGameMode();
            mGameMode = mode;
        }

        GrDebug.log("Game Mode: " + mode);

        switch (mode)
        {
            case Globals.EGameMode.FrontEnd:
                {
                    // Front end and lodge use an orthographic size of 384. The hunting modes use
                    // half the screen height (720 high gives 360) and stop music and ambience
                    // until loadLevelData starts the level's own.
                    Globals.sOrthoGraphicSize = 384;
                }
                break;
            case Globals.EGameMode.Lodge:
                {
                    Globals.sOrthoGraphicSize = 384;
                }
                break;
            case Globals.EGameMode.Stampede:
            case Globals.EGameMode.Adventure:
            case Globals.EGameMode.Tutorial:
                {
                    GrSingleton<GrAudioManager>.getInstance().stop2d(GrAudioManager.eAudioSourceType.Music);
                    GrSingleton<GrAudioManager>.getInstance().stop2d(GrAudioManager.eAudioSourceType.Environment);

                    Globals.sOrthoGraphicSize = Screen.height / 2;
                }
                break;
        }

        mSceneLoader.startLoading(sceneList);

        // mLoadingScene makes Update show the loading screen and call createGameMode once
        // SceneLoader finishes.
        mLoadingScene = true;
        mShowAds = false;
        mExitFromGame = false;

        GrSingleton<GrChallengeGroupManager>.instance.forceUpdateWeaponPurchaseMerit();

        GrSingleton<GrNotificationSystem>.instance.removeAllNotification();

        // Incomplete wave merits are reset only when entering Stampede; mGameMode was set from the
        // level data above.
        if (mGameMode == Globals.EGameMode.Stampede)
        {
            GrSingleton<GrMeritsManager>.instance.WaveCompletionMeritManager.resetInCompletedMerit();
        }
    }

    public void popScene()
    {
        // With fewer than two entries there is nothing to go back to, so the front end scene is
        // loaded fresh.
        if (mSceneStack.Count < 2)
        {
            loadScene(frontEndSceneName);
            return;
        }

        // Stack A,B,C: top is B, both C and B are removed, and pushScene(B) adds B back, leaving
        // A,B.
        string top = mSceneStack[mSceneStack.Count - 2];
        mSceneStack.RemoveAt(mSceneStack.Count - 1);
        mSceneStack.RemoveAt(mSceneStack.Count - 1);
        pushScene(top);
    }


    /// <summary>
    /// Loads a scene on top of the current one. The current mode is destroyed, the old scene's root
    /// is deactivated rather than unloaded, and SceneLoader adds the new scene.
    /// </summary>
    public void pushScene(string sceneName)
    {
        mSceneStack.Add(sceneName);

        mLoadingSceneName = sceneName;

        // destroy current mode
        if (mCurrentMode != null)
        {
            mCurrentMode.destroy();
            mCurrentMode = null;
        }

        if (mDebugMode != null)
        {
            mDebugMode.destroy();
            mDebugMode = null;
        }

        Globals.EGameMode mode = Globals.EGameMode.Test;
        GrLevelData idata = GrSingleton<GrLevelManager>.instance.getLevelData(sceneName);
        if (idata != null)
        {
            mode = idata.getGameMode();
        }

        switch (mode)
        {
            case Globals.EGameMode.FrontEnd:
            case Globals.EGameMode.Lodge:
                break;
            case Globals.EGameMode.Adventure:
            case Globals.EGameMode.Stampede:
                break;
        }

        // find and deactivate previous scene
        GameObject rootToBeDeactivated = GameObject.Find(mSceneName + "_Root");
        if (rootToBeDeactivated != null)
        {
            rootToBeDeactivated.SetActiveRecursively(false);
        }

        mSceneLoader.startAdding(sceneName);
        // mPushingScene makes Update run the finish path with the old-root lookup, then
        // createGameMode.
        mPushingScene = true;
    }

    public void showAds()
    {
        mShowAds = true;
    }

    public void toggleGUI()
    {
        mRenderGui = !mRenderGui;
    }

    public void toggleHud()
    {
        if (mCurrentMode != null)
        {
            mCurrentMode.toggleHud();
        }
    }

    public void showSettings(string which)
    {
        // Only "debug" selects the debug settings; any other value shows the main settings.
        GrSettings settings = mSettings;
        switch (which)
        {
            case "debug":
                settings = mDebugSettings;
                break;
        }

        mSettingsPopup.show(settings);
    }

    public void createGameMode(string levelName)
    {
        GrDebug.log("Creating game mode ");
        // mSceneName changes here, after the previous scene's root was handled in Update.
        mSceneName = levelName;
        GrUtils.calcuateAndPrintOutMemory(" createGameMode " + levelName);

        loadLevelData(levelName);

        // A missing level falls back to DefaultGame, which also becomes the level manager's
        // current level.
        GrLevelData idata = GrSingleton<GrLevelManager>.instance.getLevelData(levelName);
        if (idata == null)
        {
            idata = GrSingleton<GrLevelManager>.instance.getLevelData("DefaultGame");
            GrSingleton<GrLevelManager>.instance.setCurrentLevel("DefaultGame");
        }


        Globals.EGameMode mode = Globals.EGameMode.Test;
        if (idata != null)
        {
            mode = idata.getGameMode();
        }

        mShowAds = false;

        switch (mode)
        {
            case Globals.EGameMode.Void:
                mCurrentMode = new GameMode();
                break;
            case Globals.EGameMode.FrontEnd:
                {
                    Globals.sGameMode = Globals.EGameMode.FrontEnd;
                    mCurrentMode = new FrontEnd();
                }
                break;
            case Globals.EGameMode.Lodge:
                {
                    Globals.sGameMode = Globals.EGameMode.Lodge;
                    mCurrentMode = new FrontEndLodge();
                }
                break;
            case Globals.EGameMode.ModelView:
                mCurrentMode = new ModelViewer();
                break;
            case Globals.EGameMode.Test:
                mCurrentMode = new TestMode();
                break;

            case Globals.EGameMode.Stampede:
                {
                    Globals.sGameMode = Globals.EGameMode.Stampede;
                    mCurrentMode = new Stampede();
                    // Stampede and Adventure register statistics events on the profile and mark a
                    // session as created.
                    instance.playerProfile.playerStatistics.addEvents();

                    ((MainGame)mCurrentMode).setSessionCreatedEvent();
                }
                break;

            case Globals.EGameMode.Adventure:
                {
                    Globals.sGameMode = Globals.EGameMode.Adventure;
                    mCurrentMode = new Adventure();
                    instance.playerProfile.playerStatistics.addEvents();
                    ((MainGame)mCurrentMode).setSessionCreatedEvent();
                }
                break;

            case Globals.EGameMode.Tutorial:
                {
                    Globals.sGameMode = Globals.EGameMode.Tutorial;
                    mCurrentMode = new Tutorial();
                }
                break;
            // Any mode not listed leaves mCurrentMode null, and the console message below
            // dereferences it.
            default:
                GrDebug.assert(true);
                break;
        }

        // The new mode waits for pending bundle loads; showLoadingScreen(true) is balanced by the
        // false call in Update once BundleManager is idle.
        mWaitForBundleManager = true;
        showLoadingScreen(true);
        GrSingleton<GrConsole>.getInstance().addMessage(GrConsole.eType.Message, "Created game mode:" + mCurrentMode.ToString());

        GrUtils.calcuateAndPrintOutMemory(" createGameMode end " + levelName);
    }

    public void playMovie(string name)
    {
        int width = Screen.width;
        int height = Screen.height;

        // Dimensions are swapped so width is the longer side, whatever the orientation.
        if (height > width)
        {
            int temp = height;
            height = width;
            width = temp;
        }

        string size;
        float ratio = (float)width / (float)height;

        // The variant is picked by which width is closer. A 1280 width is 256 from 1024 and 480
        // from 800, giving 1024x600; an 854 width is 170 from 1024 and 54 from 800, giving
        // 800x450.
        float offsetA = Mathf.Abs(width - 1024.0f);
        float offsetB = Mathf.Abs(width - 800.0f);

        if (offsetA < offsetB)
        {
            size = "1024x600";
        }
        else
        {
            size = "800x450";
        }

        string movieName = string.Format("{0}_{1}.3gp", name, size);
        addMessage(string.Format("Playing movie: '{0}'.", movieName));
        addMessage(string.Format("Finished playing movie: '{0}'.", movieName));
    }

    public void dismissLoadingScreen()
    {
        if (mLoadingScreen != null)
        {
            // The display mode is reset to Simple when hiding, so a detailed layout set by
            // startTutorial does not carry into the next load.
            mLoadingScreen.displayMode = LoadingScreen.DisplayMode.Simple;
            mLoadingScreen.visible = false;
        }
    }

    public bool hasPlayerDismissedLoadingScreen()
    {
        if (mLoadingScreen != null)
        {
            return mLoadingScreen.dismissedByPlayer();
        }

        // With no loading screen, it counts as dismissed so callers don't wait.
        return true;
    }

    #endregion

    public static string frontEndSceneName
    { get { return "FE_Main2"; } }

    public string sceneName { get { return mSceneName; } }

    public PlayerProfile playerProfile { get { return mPlayerProfile; } }

    public static GrScoreboard getScoreboard()
    {
        // The scoreboard comes from the current mission's leaderboard; it is null when there is no
        // mission.
        GrInGameMission curMission = instance.playerProfile.currentMission;

        if (curMission != null)
        {
            Leaderboards.eType type = curMission.mission.rule.leaderboard;
            return getScoreboard(type);
        }

        return null;
    }

    public static GrScoreboard getScoreboard(Leaderboards.eType type)
    {
        // Invalid leaderboards, or Game Center being inactive or logged out, give null.
        if(type != Leaderboards.eType.Invalid)
        {
            GrGameCenter gameCenter = GrSingleton<GrGameCenter>.instance;
            if (gameCenter.isActive() && gameCenter.isLoggedIn())
            {
                return gameCenter.getScoreboard(GrSingleton<Leaderboards>.instance.getGcLeaderboard(type));
            }
        }

        return null;
    }

    public static string getScoreboardPlayerId()
    {
        GrGameCenter gameCenter = GrSingleton<GrGameCenter>.instance;
        if (gameCenter.isActive() && gameCenter.isLoggedIn())
        {
            return gameCenter.localPlayerId;
        }

        // Returns an empty string, not null, when Game Center cannot supply an id.
        return string.Empty;
    }

    public static string getScoreboardPlayerName()
    {
        GrGameCenter gameCenter = GrSingleton<GrGameCenter>.instance;
        if (gameCenter.isActive() && gameCenter.isLoggedIn())
        {
            return gameCenter.user;
        }

        return string.Empty;
    }

    public bool LeafMovement { get { return mLeafMovement; } set { mLeafMovement = value; } }

    public SceneLoader SceneLoaderObject { get { return mSceneLoader; } }

    public LoadingScreen LoadingScreenObject { get { return mLoadingScreen; } }

    public Globals.EGameMode currentSceneMode { get { return mGameMode; } }

    public GameMode currentGameMode { get { return mCurrentMode; } }

    public string unityObjectName { get { return this.name; } }

    public GrSettings settings { get { return mSettings; } }

    public GrSettings debugSettings { get { return mDebugSettings; } }


    public GrTapjoy tapjoy { get { return mTapjoy; } }

    public GrPlayHaven playHaven { get { return mPlayHaven; } }

    public GrFlurry flurry { get { return mFlurry; } }

    public GrAppirater appirater { get { return mAppirater; } }

    public PurchaseManager purchaseManager { get { return mPurchaseManager; } }

    public GrScreenshotManager screenshotManager { get { return mScreenshotManager; } }

    public bool ExitFromGame { get { return mExitFromGame; } set { mExitFromGame = value; } }

    public LoadingScreen.DisplayMode loadingScreenDisplayMode
    {
        get
        {
            if (mLoadingScreen != null)
                return mLoadingScreen.displayMode;

            return LoadingScreen.DisplayMode.Simple;
        }
        set
        {
            if (mLoadingScreen != null)
                mLoadingScreen.displayMode = value;
        }
    }

    public bool isPopupBusy()
    {
        // Busy while the force-update popup is open or the profile shows a daily bonus popup;
        // playerProfile must already exist here.
        return mPopup != null || instance.playerProfile.isDailyBonusPopup();
    }

    public bool isForceUpgradePopup()
    {
        return mPopup != null ? true : false;
    }

    public SoakTest soakTest
    { get { return mSoakTest; } }
	#region public variable
	public bool mTapJoyActivated = false;
	#endregion
	#region private function
	
    void loadLevelData(string levelName)
    {
        GrLevelManager levelManager = GrSingleton<GrLevelManager>.getInstance();

        levelManager.setCurrentLevel(levelName);

        // A level with its own music plays it; otherwise the music channel is stopped. Environment
        // audio follows the same rule from the level data, and stops when no level data is found.
        string overrideMusic = levelManager.getLevelMusic(levelName);

        if (overrideMusic != null && overrideMusic != string.Empty)
        {
            GrSingleton<GrAudioManager>.getInstance().play2d(GrAudioManager.eAudioSourceType.Music, overrideMusic);
        }
        else
        {
            GrSingleton<GrAudioManager>.getInstance().stop2d(GrAudioManager.eAudioSourceType.Music);
        }

        GrLevelData idata = levelManager.getLevelData(levelName);

        if (idata != null)
        {
            string overrideEnv = idata.getEnvAudio();

            if (overrideEnv != null && overrideEnv != string.Empty)
            {
                GrSingleton<GrAudioManager>.getInstance().play2d(GrAudioManager.eAudioSourceType.Environment, overrideEnv);
            }
            else
            {
                GrSingleton<GrAudioManager>.getInstance().stop2d(GrAudioManager.eAudioSourceType.Environment);
            }
        }
        else
        {
            GrSingleton<GrAudioManager>.getInstance().stop2d(GrAudioManager.eAudioSourceType.Environment);
        }
    }

    void createSingletons()
    {
        // Creation order: platform, garbage, resources and console first, then data readers and
        // managers, then factories, renderer, audio and GUI. destroySingletons tears them down in
        // reverse.
        GrSingleton<GrPlatform>.create();
        GrSingleton<GrGarbage>.create();
        GrSingleton<GrResourceManager>.create();
        GrSingleton<GrConsole>.create();
        GrSingleton<GrRandom>.create();
        GrSingleton<GrLocalizationManager>.create();
        GrSingleton<Achievements>.create();
        GrSingleton<Leaderboards>.create();
        GrSingleton<GrIap>.create();
        GrSingleton<GrLevelManager>.create();
        GrSingleton<GrRareHuntConditionXMLReader>.create();
        GrSingleton<GrMissionTableReader>.create();
        GrSingleton<GrPushNotificationManager>.create();
        GrSingleton<GrPopUpQueue>.create();
        GrSingleton<GrKillCountMeritXMLReader>.create();
        GrSingleton<GrMissionCompletionXMLReader>.create();
        GrSingleton<GrPurchaseCategoryXMLReader>.create();
        GrSingleton<GrPlayerLevelMeritXMLReader>.create();
        GrSingleton<GrPickUpMeritsXMLReader>.create();
        GrSingleton<GrConsumableMeritXMLReader>.create();
        GrSingleton<GrWaveCompletionMeritXMLReader>.create();
        GrSingleton<GrTutorialCompletionMeritXMLReader>.create();
        GrSingleton<GrMeritsXMLReader>.create();
        GrSingleton<GrMeritsManager>.create();
        GrSingleton<GrChallengeGroupXMLReader>.create();
        GrSingleton<GrChallengeGroupManager>.create();
        GrSingleton<GrNotificationSystem>.create();
        GrSingleton<GrOnScreenButtonInfo>.create();
        GrSingleton<GrTutorialManager>.create();
        GrSingleton<GrTutorialMessageSystem>.create();
        GrSingleton<StorePackXmlDataCollection>.create();
		GrSingleton<GrLevelUpReward>.create();
        GrSingleton<GrHelpScreenImagePath>.create();
        GrSingleton<GrGameObjectFactory>.create();
        GrSingleton<GrAnimalFactory>.create();
        GrSingleton<GrGunFactory>.create();
        GrSingleton<GrRenderer>.create();
        GrSingleton<GrCameraManager>.create();
        GrSingleton<GrAudioManager>.create();
        GrSingleton<GrAvatarManager>.create();
        GrSingleton<GrGui>.create();

        GrSingleton<GrFaceBookStatusMessages>.create();
        GrSingleton<GrTouchManager>.create();
        GrSingleton<GrICloudManager>.create();
    }

    void destroySingletons()
    {
        // Reverse of createSingletons. It also destroys GrFaceBook and GrGameCenter from
        // initializePlugins. The GUI top bar is removed while GrGui still exists.
        GrSingleton<GrICloudManager>.destroy();
        GrSingleton<GrTouchManager>.destroy();
        GrSingleton<GrFaceBookStatusMessages>.destroy();
        GrSingleton<GrFaceBook>.destroy();
        GrSingleton<GrGameCenter>.destroy();
        GrSingleton<GrConsole>.destroy();
        GrSingleton<GrGui>.instance.destroyTopBar();
        GrSingleton<GrGui>.destroy();
        GrSingleton<GrAvatarManager>.destroy();
        GrSingleton<GrAudioManager>.destroy();
        GrSingleton<GrCameraManager>.destroy();
        GrSingleton<GrRenderer>.destroy();
        GrSingleton<GrGunFactory>.destroy();
        GrSingleton<GrAnimalFactory>.destroy();
        GrSingleton<GrGameObjectFactory>.destroy();
        GrSingleton<GrHelpScreenImagePath>.destroy();
   		GrSingleton<GrLevelUpReward>.destroy();
        GrSingleton<StorePackXmlDataCollection>.destroy();
        GrSingleton<GrOnScreenButtonInfo>.destroy();
        GrSingleton<GrTutorialMessageSystem>.destroy();
        GrSingleton<GrTutorialManager>.destroy();
        GrSingleton<GrNotificationSystem>.destroy();
        GrSingleton<GrChallengeGroupManager>.destroy();
        GrSingleton<GrChallengeGroupXMLReader>.destroy();
        GrSingleton<GrMeritsManager>.destroy();
        GrSingleton<GrMeritsXMLReader>.destroy();
        GrSingleton<GrWaveCompletionMeritXMLReader>.destroy();
        GrSingleton<GrTutorialCompletionMeritXMLReader>.destroy();
        GrSingleton<GrConsumableMeritXMLReader>.destroy();
        GrSingleton<GrPickUpMeritsXMLReader>.destroy();
        GrSingleton<GrPlayerLevelMeritXMLReader>.destroy();
        GrSingleton<GrPurchaseCategoryXMLReader>.destroy();
        GrSingleton<GrMissionCompletionXMLReader>.destroy();
        GrSingleton<GrKillCountMeritXMLReader>.destroy();
        GrSingleton<GrPopUpQueue>.destroy();
        GrSingleton<GrPushNotificationManager>.destroy();
        GrSingleton<GrMissionTableReader>.destroy();
        GrSingleton<GrRareHuntConditionXMLReader>.destroy();
        GrSingleton<GrLevelManager>.destroy();
        GrSingleton<GrIap>.destroy();
        GrSingleton<Leaderboards>.destroy();
        GrSingleton<Achievements>.destroy();
        GrSingleton<GrLocalizationManager>.destroy();
        GrSingleton<GrRandom>.destroy();
        GrSingleton<GrResourceManager>.destroy();
        GrSingleton<GrGarbage>.destroy();
        GrSingleton<GrPlatform>.destroy();
    }

    string onLocalizeCallback(string localizationKey)
    {
        // Passed to the UI manager in Awake, so UI keys are resolved through the localization
        // tables.
        return GrSingleton<GrLocalizationManager>.instance.localize(localizationKey);
    }

    void renderProfileBar(Rect rect, float border, float lineHeight)
    {
        // Scale: one 60 Hz frame (1/60 s) is 25 units wide, so a value in seconds times 1500 gives
        // its width. A 10 ms script time draws 15 units.
        float frameBudget = 1.0f / 60.0f; // seconds
        float timeScale = 25.0f;

        GrRenderer renderer = GrSingleton<GrRenderer>.getInstance();

        float scriptTime = GrIPhoneProfiler.getProfilerAverage(GrIPhoneProfiler.Profile.CPUScript);
        scriptTime = GrIPhoneProfiler.ConvertToMiliSecond(scriptTime) / 1000;
        scriptTime *= timeScale / frameBudget;

        float gpuTime = GrIPhoneProfiler.getProfilerAverage(GrIPhoneProfiler.Profile.CPUOgles);
        gpuTime = GrIPhoneProfiler.ConvertToMiliSecond(gpuTime) / 1000;
        gpuTime *= timeScale / frameBudget;

        float cpuWait = GrIPhoneProfiler.getProfilerAverage(GrIPhoneProfiler.Profile.CPUWait);
        cpuWait = GrIPhoneProfiler.ConvertToMiliSecond(cpuWait) / 1000;
        cpuWait *= timeScale / frameBudget;

        float totalCPUTime = mDeltaTime * timeScale / frameBudget;
        // CPU present time is whatever remains of the frame delta after script, OGLES and wait
        // time.
        float cpuPresent = totalCPUTime - (scriptTime + gpuTime + cpuWait);

        float GPUUsageTime = GrIPhoneProfiler.getProfilerAverage(GrIPhoneProfiler.Profile.GPUUsage);
        GPUUsageTime = GrIPhoneProfiler.ConvertToMiliSecond(GPUUsageTime) / 1000;
        GPUUsageTime *= timeScale / frameBudget;

        Rect cpu = rect;
        Rect gpu = rect;

        // The line is split into two bars below the border, CPU on top and GPU underneath; the CPU
        // segments are drawn end to end.
        float lineHeightCPU = (lineHeight - border) / 2.0f;

        cpu.y += border;
        gpu.y += border + lineHeightCPU;
        cpu.height = lineHeightCPU;
        gpu.height = lineHeightCPU;

        cpu.width = scriptTime;
        renderer.rect2d(cpu, GrIPhoneProfiler.CPUScriptColor);
        cpu.x += cpu.width;

        cpu.width = gpuTime;
        renderer.rect2d(cpu, GrIPhoneProfiler.CPUOglesColor);
        cpu.x += cpu.width;

        cpu.width = cpuWait;
        renderer.rect2d(cpu, GrIPhoneProfiler.CpuWaitColor);
        cpu.x += cpu.width;

        cpu.width = cpuPresent;
        renderer.rect2d(cpu, GrIPhoneProfiler.CpuPresentColor);

        gpu.width = GPUUsageTime;
        renderer.rect2d(gpu, GrIPhoneProfiler.GPUUsageColor);

        rect.y += border;

        Vector2 from = new Vector2(rect.x, rect.y);
        Vector2 to = new Vector2(rect.x + 1, rect.y + lineHeight - border);
        Vector2 move = new Vector2(timeScale, 0);

        // Six green ticks spaced 25 units apart mark frame boundaries 0 to 5.
        for (int i = 0; i < 6; i++)
        {
            renderer.rect2d(from, to, Color.green);
            from += move;
            to += move;
        }
    }

	void renderLegends()
    {
		// Does nothing unless the profiler's Legends flag is set.
		if (GrIPhoneProfiler.Legends == false)
		{
			return;
		}

	    float incY = 15.0f;
	    float border = 4.0f;
	    int lineCount = 17;
	    GrGui gui = GrSingleton<GrGui>.getInstance();
	    GrRenderer renderer = GrSingleton<GrRenderer>.getInstance();
	    Color col = GUI.color;
	    Matrix4x4 mat = GUI.matrix;

	    // The GUI matrix is scaled by the device scale for the labels and restored at the end,
	    // together with GUI.color.
	    GrDebug.assert(mDeviceScale > 0.0f);
	    Matrix4x4 newMat = Matrix4x4.Scale(new Vector3(mDeviceScale, mDeviceScale, 1.0f));
	    GUI.matrix = mat * newMat;

	    // The panel sits near the right edge. With a virtual width of 1024 and scale 1 it starts
	    // at 870.4 minus 90, that is 780.4; 17 lines at 15 plus borders make it 263 high.
	    Rect rect = new Rect((gui.getVirtualWidth() * (1.0f - 0.15f * mDeviceScale)) / mDeviceScale, 0.0f, 85.0f, (incY * lineCount) + 2.0f * border);

	    rect.x -= 90.0f;

	    renderer.rect2d(rect, new Color(0.2f, 0.2f, 0.2f, 0.5f));

	    rect.x += border;
	    rect.y += incY;

	    GUI.color = Color.white;
	    GUI.Label(rect, "CPU Legend");
	    rect.y += incY;

	    GUI.color = GrIPhoneProfiler.CPUScriptColor;
	    GUI.Label(rect, "Script");
	    rect.y += incY;

	    GUI.color = GrIPhoneProfiler.CPUOglesColor;
	    GUI.Label(rect, "OGLES");
	    rect.y += incY;

	    GUI.color = GrIPhoneProfiler.CpuWaitColor;
	    GUI.Label(rect, "CPU Wait");
	    rect.y += incY;

	    GUI.color = GrIPhoneProfiler.CpuPresentColor;
	    GUI.Label(rect, "CPU Present");
	    rect.y += incY;

	    GUI.color = GrIPhoneProfiler.CpuPresentColor;
	    GUI.Label(rect, "CPU Present");
	    rect.y += incY;

	    GUI.color = Color.blue;
	    GUI.Label(rect, "Head");
	    rect.y += incY;

	    GUI.color = Color.cyan;
	    GUI.Label(rect, "Eye");
	    rect.y += incY;

	    GUI.color = Color.red;
	    GUI.Label(rect, "Neck");
	    rect.y += incY;

	    GUI.color = Color.green;
	    GUI.Label(rect, "Chest");
	    rect.y += incY;

	    GUI.color = Color.yellow;
	    GUI.Label(rect, "Flank");
	    rect.y += incY;

	    GUI.color = Color.black;
	    GUI.Label(rect, "Leg");
	    rect.y += incY;

	    GUI.color = Color.white;
	    GUI.Label(rect, "Lungs");
	    rect.y += incY;

	    GUI.color = Color.gray;
	    GUI.Label(rect, "Brain");
	    rect.y += incY;

	    GUI.color = Color.magenta;
	    GUI.Label(rect, "Heart");

	    GUI.matrix = mat;
	    GUI.color = col;
	}

    void renderDebugInfo()
    {
        // Returns early when every debug overlay setting is off, so the camera lookup below is
        // skipped.
        if ((!mRenderDebugInfo.value)
            && (!mRenderFps.value)
            && (!mRenderMemory.value)
            && (!mRenderProfileBar.value)
            && (!mRenderProfileInfo.value))
        {
            return;
        }

        GameObject mainCameraObject = GameObject.Find("Main Camera");

        Vector3 mainCameraPos = Vector3.zero;
        if (mainCameraObject != null)
        {
            mainCameraPos = mainCameraObject.transform.position;
        }

        float fpsCameraX = mainCameraPos.x;
        float fpsCameraY = mainCameraPos.y;
        float fpsCameraZ = mainCameraPos.z;

        GrGui gui = GrSingleton<GrGui>.getInstance();
        Vector2 mousePos = gui.getCursorPosition();

        GUI.color = new Color(1, 1, 1, 1);

        float lineHeight = 16.0f;
        float border = 4.0f;

        int lineCount = 0;

        // Height follows the enabled sections: 2 lines for fps, 2 for memory, 1 for the profile
        // bar, 4 for debug info and 6 for profiler info. All on gives 15 lines, 15 times 16 plus
        // 8, or 248 high.
        if (mRenderFps.value) lineCount += 2;
        if (mRenderMemory.value) lineCount += 2;
        if (mRenderProfileBar.value) lineCount += 1;
        if (mRenderDebugInfo.value) lineCount += 4;
        if (mRenderProfileInfo.value) lineCount += 6;

        GrRenderer renderer = GrSingleton<GrRenderer>.instance;

        Rect rect = new Rect(gui.getVirtualWidth() * (1.0f - 0.25f * mDeviceScale) / mDeviceScale - 30.0f, 0.0f, gui.getVirtualWidth(), lineHeight * lineCount + 2.0f * border);
        renderer.rect2d(rect, new Color(0, 0, 0, 0.5f));

        rect.x += border;
        rect.y += border;

        if (mRenderFps.value)
        {
            // Both rows show the averaged value with this frame's value in brackets. An average of
            // 0.02 s reads as 50.0 fps and 20.0 ms.
            float deltaTime = mDeltaTime / Time.timeScale;

            float fps2 = mFrameDeltaTime.average * 1000;
            float fps1 = 1 / mFrameDeltaTime.average;

            float fpsCalculated = 1 / deltaTime;
            float fpsReal = deltaTime * 1000;

            renderer.text2d(rect, string.Format("fps:{0:0.0}({1:0.0})", fps1, fpsCalculated));
            rect.y += lineHeight;

            renderer.text2d(rect, string.Format("ms: {0:0.0}({1:0.0})", fps2, fpsReal));
            rect.y += lineHeight;
        }

        if (mRenderMemory.value)
        {
            uint memory = NUF.CurrentUsedMemory();
            // Byte counts are divided by 1048576 to give megabytes.
            float memoryMb = memory / (1024.0f * 1024.0f);

            uint mallocSize = NUF.getTotalMallocSize();
            float mallocSizeMb = mallocSize / (1024.0f * 1024.0f);

            renderer.text2d(rect, string.Format("Memory :{0:0.0} mb", memoryMb));
            rect.y += lineHeight;
            renderer.text2d(rect, string.Format("Malloc :{0:0.0} mb", mallocSizeMb));
            rect.y += lineHeight;
        }

        if (mRenderProfileBar.value)
        {
            // The profile bar uses one line; renderProfileBar splits it into the CPU and GPU bars.
            renderProfileBar(rect, border, lineHeight);
            rect.y += lineHeight;
        }

        if (mRenderDebugInfo.value)
        {
            renderer.text2d(rect, string.Format("cam pos:[{0:0.0},{1:0.0},{2:0.0}]", fpsCameraX, fpsCameraY, fpsCameraZ));
            rect.y += lineHeight;

            GrCamera cameraBase = GrSingleton<GrCameraManager>.instance.getActive();
            // Camera ratios are shown only for a GrGameCamera; other cameras show 0.0.
            GrGameCamera cameraA = cameraBase as GrGameCamera;

            float camRatioX = 0.0f, camRatioY = 0.0f;

            if (cameraA != null)
            {
                camRatioX = cameraA.cameraRatioX;
                camRatioY = cameraA.cameraRatioY;
            }

            renderer.text2d(rect, string.Format("cam rot:[{0:0.0},{1:0.0}]", camRatioX, camRatioY));
            rect.y += lineHeight;

            renderer.text2d(rect, string.Format("mouse:[{0},{1}]", (int)mousePos.x, (int)mousePos.y));
            rect.y += lineHeight;

            renderer.text2d(rect, string.Format("res:{0}x{1}", Screen.width, Screen.height));
            rect.y += lineHeight;
        }

        if (mRenderProfileInfo.value)
        {
            // profiler
            float totalTriangles = GrIPhoneProfiler.TotalTriCounts;
            float totalVertices = GrIPhoneProfiler.TotalVertexCount;
            float totalDrawCalls = GrIPhoneProfiler.TotalDrawCalls;

            float CPURenderingTime = GrIPhoneProfiler.getProfilerAverage(GrIPhoneProfiler.Profile.Rendering);
            CPURenderingTime = GrIPhoneProfiler.ConvertToMiliSecond(CPURenderingTime);

            float CPUGCTime = GrIPhoneProfiler.getProfilerAverage(GrIPhoneProfiler.Profile.GC);
            CPUGCTime = GrIPhoneProfiler.ConvertToMiliSecond(CPUGCTime);

            float PhysxTime = GrIPhoneProfiler.getProfilerAverage(GrIPhoneProfiler.Profile.Physx);
            PhysxTime = GrIPhoneProfiler.ConvertToMiliSecond(PhysxTime);

            GUI.Label(rect, string.Format("Physx: {0:0.00}ms", PhysxTime));
            rect.y += lineHeight;

            GUI.Label(rect, string.Format("GC: {0:0.00}ms", CPUGCTime));
            rect.y += lineHeight;

            GUI.Label(rect, string.Format("Rendering: {0:0.00}ms", CPURenderingTime));
            rect.y += lineHeight;

            GUI.Label(rect, string.Format("Triangles: {0:0.0}K", totalTriangles / 1000.0f));
            rect.y += lineHeight;

            GUI.Label(rect, string.Format("Vertices: {0:0.0}K", totalVertices / 1000.0f));
            rect.y += lineHeight;

            GUI.Label(rect, string.Format("DrawCalls:{0}", totalDrawCalls));
            rect.y += lineHeight;
        }
    }

    string getHudSceneName()
    {
        bool xga = false;

        // don't think we need to check platform here
        // just check the ratio to tell if the screen 
        // is iPad
        if (GrPlatform.isEditor())
        {
            // In the editor, integer math tests for a 3:2 screen: 480x320 gives 960/320, which is
            // 3, so it is not XGA. On device, the iPad family check decides.
            if (((2 * Screen.width) / Screen.height) != 3)
            {
                xga = true;
            }
        }
        else
        {
            if (GrPlatform.isIpadFamily())
            {
                xga = true;
            }
        }

        if (xga)
            return "Hud2";

        return "Hud2";
    }

    void onConsoleCommand(string command)
    {
        GrSingleton<GrConsole>.instance.runCommand(command);
    }

    void onLocalizationChanged()
    {
        mUiManager.onLocalizationChanged();
    }

    void loadBundles()
    {
        // The four config bundles are started before Start queues any file that names them.
        BundleManager.eBundle[] bundles = {BundleManager.eBundle.ConfigCore,
                                            BundleManager.eBundle.ConfigFrontend,
                                            BundleManager.eBundle.ConfigInGame,
                                            BundleManager.eBundle.ConfigMission};

        foreach (BundleManager.eBundle bundle in bundles)
        {
            BundleManager.instance.loadBundle(bundle);
        }
    }

    void addMessage(string text)
    {
        GrDebug.log("Main: " + text);
    }

    void onTapjoyOfferWallClosed(string info)
    {
        Debug.Log("Unity: onTapjoyOfferWallClosed: " + info);
        // Closing the Tapjoy offer wall triggers the PlayHaven placement for that event.
        AAds.PlayHaven.Show("tj_closed");
    }

    void onBillingSupported(string supported)
    {
        // bool.Parse accepts only true or false, in any case, and throws on anything else.
        AInAppPurchase.BillingSupported = bool.Parse(supported);
        GrDebug.log("Unity: onBillingSupported: " + supported);
    }

    void onSubscriptionSupported(string supported)
    {
        AInAppPurchase.SubscriptionSupported = bool.Parse(supported);
        GrDebug.log("Unity: onSubscriptionSupported: " + supported);
    }

    void onGetUserIdResponse(string userID)
    {
        // Stored for onPurchaseStateChange, which passes it to GWallet.Subscribe with the receipt.
        AInAppPurchase.UserID = userID;
        GrDebug.log("Unity: onGetUserIdResponse: " + userID);
    }

    void onPurchaseStateChange(string response)
    {
        // Callbacks that arrive during boot are dropped without confirming the purchase or
        // recording the id.
        if (BundleManager.instance.isBusy())
            return; //Wait until boot up is complete

        GrDebug.log("Unity: onPurchaseStateChange: " + response);

        //reset timer on iap
        GrSingleton<GrIap>.instance.mStartTime = -1f;
        GrSingleton<GrIap>.instance.mConnecting = false;
        GrSingleton<GrIap>.instance.dismissPopup();

        // The lock serializes concurrent callbacks on processedIDs, so the duplicate check and the
        // add below happen together.
        lock (processedIDs)
        {
            // The response has five pipe-separated fields: request id, state, product id, item
            // type and receipt. Fewer fields throw IndexOutOfRangeException.
            string[] responseComponent = response.Split('|');
            string requestIdentifier = responseComponent[0];
            string transactionResponse = responseComponent[1];
            string productIdentifier = responseComponent[2];
            string itemtype = responseComponent[3];
            string receiptData = responseComponent[4];

            // A repeated request id returns before ConfirmPurchase, so it is handled once.
            if (processedIDs.Contains(requestIdentifier))
                return;

            processedIDs.Add(requestIdentifier);

            // Success covers both PURCHASED and SUCCESSFUL.
            if (transactionResponse.Equals("PURCHASED") || transactionResponse.Equals("SUCCESSFUL"))
            {
                //Close Prestitial window
                if (instance.mPrestitialShown)
                    instance.mPrestitialShown = false;
                //if it's a subscription
                if (itemtype.ToLower().Equals("subscription"))
                {
                    GrDebug.log("*** HANDLED PURCHASED SUBSCRIPTION: " + receiptData);
                    GWallet.Subscribe(receiptData, AInAppPurchase.UserID);
                    AStats.Flurry.LogEvent("SUBSCRIPTION_PURCHASED", productIdentifier);
                    if (productIdentifier.ToLower().Contains("gold"))
                       AAds.Tapjoy.ActionComplete(AJavaTools.Properties.GetTapjoyPPASubscription());

                    FrontEnd fe = instance.currentGameMode as FrontEnd;
					mSessionSubscribed = productIdentifier;
                    if (fe != null)
                    {
                        if (fe.getCurrentView() != null)
                        {
                            fe.onFEBank(string.Empty);
                        }
                    }
                }
                else
                {
                    GrDebug.log("onPurchaseStateChange() succeeded, productIdentifier: " + productIdentifier);
                    GrSingleton<GrIap>.instance.mBuyingProductId = productIdentifier.ToLower();
                    //its an actual iap
                    if (!productIdentifier.ToLower().Contains("com.zenmetor.deerhuntnew.bundle_pack"))
                    {
                        GrSingleton<GrIap>.instance.setBuyCallback(GrSingleton<GrIap>.instance.onBuyIapResult);
                    }
                    else
                    {
                        //Is hand opened?
                        if (GrSingleton<GrIap>.instance.mBuyCallback == null)
                            return;
                    }
                    // The product id is set both before and after onTransactionSuccess, so it
                    // holds this product once the call returns.
                    GrSingleton<GrIap>.instance.onTransactionSuccess(productIdentifier);
                    GrSingleton<GrIap>.instance.mBuyingProductId = productIdentifier.ToLower();
                }
                GrSingleton<GrIap>.instance.showCompletePopup(GrSingleton<GrLocalizationManager>.instance.localize("store:iap_transaction_success"));
                AStats.MobileAppTracking.TrackAction("iap_purchased");
            }
            else if (transactionResponse.Equals("CANCELED"))
            {
                // user canceled the transaction
                GrDebug.log("onPurchaseStateChange() cancelled");
                GrSingleton<GrIap>.instance.showCompletePopup(GrSingleton<GrLocalizationManager>.instance.localize("store:iap_transaction_cancel"));
            }
            else if (transactionResponse.Equals("REFUNDED"))
            {
                GrDebug.log("TODO HANDLE REFUNDED: " + productIdentifier + ": " + itemtype);
            }
            else
            {
                // the item failed to purchase for some reason
                GrDebug.log("onPurchaseStateChange() failed");
                GrSingleton<GrIap>.instance.showCompletePopup(GrSingleton<GrLocalizationManager>.instance.localize("store:iap_transaction_fail"));
            }

            // Every state that reaches this point is confirmed with the store, including cancel,
            // refund and failure.
            AInAppPurchase.ConfirmPurchase(requestIdentifier);
        }
    }

    void onRequestPurchaseResponse(string response)
    {
        GrDebug.log("onRequestPurchaseResponse: " + response);

        // RESULT_OK only means the request was accepted; the final state arrives in
        // onPurchaseStateChange.
        if (response.Equals("RESULT_OK"))
        {
            GrDebug.log("HANDLE REQUEST BEING PROCESSED");
        }
        else if (response.Equals("RESULT_USER_CANCELED"))
        {
            GrDebug.log("HANDLE REQUEST CANCELED BY USER");
            GrSingleton<GrIap>.instance.showCompletePopup(GrSingleton<GrLocalizationManager>.instance.localize("store:iap_transaction_cancel"));
        }
        else
        {
            GrDebug.log("HANDLE REQUEST ERRORED OUT");
            GrSingleton<GrIap>.instance.showCompletePopup(GrSingleton<GrLocalizationManager>.instance.localize("store:iap_transaction_fail"));
        }
    }

    void onRestoreTransactionsResponse(string response)
    {
        GrDebug.log("onRestoreTransactionsResponse: " + response);

        // Both outcomes of a restore are only logged.
        if (response.Equals("RESULT_OK") || response.Equals("SUCCESSFUL"))
        {
            GrDebug.log("TODO HANDLE RESTORE TRANSACTIONS SUCCESSFUL");
        }
        else
        {
            GrDebug.log("TODO HANDLE RESTORE TRANSACTIONS FAILED");
        }
    }

	#endregion
    #region public bool

	public void DisplayBadge(){
		// Runs as a coroutine on this object; the badge appears after a 0.3 s delay in real play
		// time.
		StartCoroutine( ShowBadge() );
	}
	
	IEnumerator ShowBadge()
	{
		yield return new WaitForSeconds(0.3f);
		// The badge is a square pinned top left, one thirtieth of the screen width on each side:
		// 1280 wide gives 42.
		AAds.Custom.Show("2", Screen.currentResolution.width/30, Screen.currentResolution.width/30, (int)(Gravity.TOP | Gravity.LEFT));
	}
	
	public bool IsGWalletAvailable()
    {
        // GWallet counts as available only for device status 0. getDeviceStatus can return 13 from
        // PlayerPrefs without asking GWallet.
        return instance.getDeviceStatus() == 0;
    }

    public int FeaturedAdsCounter
    {
        // Stored in PlayerPrefs, so the count survives restarts; GetInt returns 0 when the key is
        // missing.
        get { return PlayerPrefs.GetInt("FADsF"); }
        set { PlayerPrefs.SetInt("FADsF", value); }
    }

    public bool bCanDisplayFeaturedAds
    {
        get { return canDisplayFeaturedAds; }
        set { canDisplayFeaturedAds = value; }
    }

    public bool isSubscriberToPlan(string plan)
    {
        // Only ".gold" selects the gold search; any other string, ".silver" included, searches for
        // silver. Plans are fetched from GWallet one by one, and the first plan name containing
        // the word returns true.
        if (plan == ".gold")
        {
            if (m_goldSubscribed)
                return true;
            // The array is allocated only when there are plans; with zero plans the loop does not
            // run and the method returns false.
            GWSubscriptionPlan_Unity[] plans = null;
            int numSubscriptionPlans = GWallet.GetNumSubscriptionPlans();
            if (numSubscriptionPlans > 0)
                plans = new GWSubscriptionPlan_Unity[numSubscriptionPlans];
            for (int i = 0; i < numSubscriptionPlans; ++i)
            {
                GWallet.GetSubscriptionPlanAtIndex(i, ref plans[i]);
                // Only a positive result is cached, so a user without the plan is queried again on
                // every call.
                if (plans[i].m_planName.Contains("gold"))
                {
                    m_goldSubscribed = true;
                    return true;
                }
            }
        }
        else
        {
            if (m_silverSubscribed)
                return true;
            GWSubscriptionPlan_Unity[] plans = null;
            int numSubscriptionPlans = GWallet.GetNumSubscriptionPlans();
            if (numSubscriptionPlans > 0)
                plans = new GWSubscriptionPlan_Unity[numSubscriptionPlans];
            for (int i = 0; i < numSubscriptionPlans; ++i)
            {
                GWallet.GetSubscriptionPlanAtIndex(i, ref plans[i]);
                if (plans[i].m_planName.Contains("silver"))
                {
                    m_silverSubscribed = true;
                    return true;
                }
            }
        }
        return false;
    }

    public string getSubscriptionProductId(string plan)
    {
        // Returns the store SKU of the first recommendation whose plan name contains the given
        // text, for example "gold", or an empty string when none matches.
        GWSubscriptionRecommendation_Unity[] recommendations = null;
        int numRecs = GWallet.GetNumSubscriptionRecommendations();
        if (numRecs > 0)
            recommendations = new GWSubscriptionRecommendation_Unity[numRecs];
        for (int i = 0; i < numRecs; ++i)
        {
            GWallet.GetSubscriptionRecommendationAtIndex(i, ref recommendations[i]);
            if (recommendations[i].m_planName.Contains(plan))
                return recommendations[i].m_storeSkuCode;
        }
        return string.Empty;
    }
	
	public bool isSubscriber()
    {
		// A subscription bought this session counts at once; otherwise GWallet decides.
		if (instance.mSessionSubscribed.Length == 0)
			return GWallet.IsSubscriber();
		else
			return true;
    }

    public int getDeviceStatus()
    {
        // On amazon builds, a run count that differs from this version's run count sets
        // mSetFinished to 1 and defers to GWallet. Otherwise, as on other builds, a negative
        // mSetFinished returns 13 without calling GWallet.
        if (AJavaTools.Properties.GetBuildType().Equals("amazon"))
        {
            if (AJavaTools.Util.GetRunCount() != AJavaTools.Util.GetRunCountThisVersion())
            {
                PlayerPrefs.SetInt("mSetFinished", 1);
            }
            else if (PlayerPrefs.GetInt("mSetFinished") < 0)
            {
                return 13;
            }
        }
        else if (PlayerPrefs.GetInt("mSetFinished") < 0)
        {
            return 13;
        }
        return ((int)GWallet.GetDeviceStatus());
    }
	#endregion
    private void onFacebookLoginComplete(object sender, FacebookEventArgs args)
    {
        // Login results are only logged; no game state changes.
        if (args.GetStatus() == FacebookEventArgs.FaceBookLoginStatus.COMPLETE)
        {
            GrDebug.log("Facebook login success!!!");
        }
        else if (args.GetStatus() == FacebookEventArgs.FaceBookLoginStatus.CANCELLED)
        {
            GrDebug.log("Facebook login cancelled!!!");
        }
        else if (args.GetStatus() == FacebookEventArgs.FaceBookLoginStatus.FAILED)
        {
            GrDebug.log("Facebook login failed!!!");
        }
    }

    #region private property

    public int NumLaunch { get { return mNumLaunch; }
        set { mNumLaunch = value; } }

	#endregion	
    #region private component
    /// <summary>
    /// Static, so the instance check in Awake works across scene loads; set in Awake and read
    /// through the instance property.
    /// </summary>
    static Main sInstance = null;
    /// <summary>
    /// Static, so plugin setup in initializePlugins happens once per process; OnApplicationPause
    /// and DisplayFeaturedAds also read it.
    /// </summary>
    static bool sPluginsInitialized = false;
    static int ggnNotifCopy;

    /// <summary>
    /// Boot steps driven by Update: LoadingConfig runs postConfigLoad, LoadingProfile runs
    /// postProfileLoad and reloads the scene, and Idle does nothing.
    /// </summary>
    enum eImmediateLoad
    {
        Idle,
        LoadingConfig,
        LoadingProfile,
    };

    /// <summary>
    /// True from loadScene until Update creates the mode after SceneLoader finishes; it also keeps
    /// the loading screen up.
    /// </summary>
    bool mLoadingScene;
    /// <summary>
    /// True from pushScene until Update handles the finished push and the previous root lookup.
    /// </summary>
    bool mPushingScene;
    bool mExitFromGame;
    bool mShowAds;
    bool mRenderGui;

    float mDeltaTime;
    float mDeviceScale;
    float newImageHeight;
	float newImageWidth;
	/// <summary>
	/// True while the prestitial is on screen; cleared by a purchase or a tap outside the buttons.
	/// </summary>
	public bool mPrestitialShown = false;

    GrSettings mSettings;
    GrSettings mDebugSettings;
    GrSettingsPopup mSettingsPopup;

    /// <summary>
    /// The active mode. It is destroyed by loadScene and pushScene and created by createGameMode;
    /// null between the two.
    /// </summary>
    GameMode mCurrentMode;
    GameObject mGrassManager;
    GameObject[] mGrassPatches;

    GrTapjoy mTapjoy;
    GrPlayHaven mPlayHaven;
    GrFlurry mFlurry;
    GrAppirater mAppirater;
    PurchaseManager mPurchaseManager;
    GrScreenshotManager mScreenshotManager;
    SoakTest mSoakTest;
    int mFrameCount;
    LoadingScreen mLoadingScreen;
    string mSceneName;
    string mLoadingSceneName;
    SceneLoader mSceneLoader;
    PlayerProfile mPlayerProfile;
    string onlineVersion;

    Globals.EGameMode mGameMode;

    /// <summary>
    /// Destroyed alongside the current mode on scene changes; updated and rendered only while debug
    /// mode is on.
    /// </summary>
    GameMode mDebugMode;

    GrAverageValue mFrameDeltaTime;

    /// <summary>
    /// These flags are read from the debug settings in Awake and checked by renderDebugInfo.
    /// </summary>
    GrSettingsBool mRenderProfileBar = null;
    GrSettingsBool mRenderFps = null;
    GrSettingsBool mRenderMemory = null;
    GrSettingsBool mRenderProfileInfo = null;
    GrSettingsBool mRenderDebugInfo = null;

    /// <summary>
    /// Editor-only flag set by mouseTouchListener; blocks game input while the mouse is held over
    /// UI.
    /// </summary>
    bool mIsMouseDownOnEzGui;

    // particle
    GameObject mParticleManager;
    GameObject[] mParticleBoxes;

    // rain splash
    GameObject mRainSplashManager;
    GameObject[] mSplashBoxes;

    UIManager mUiManager;

    /// <summary>
    /// Starts at the enum default, Idle, unless Start moves it to LoadingConfig.
    /// </summary>
    eImmediateLoad mImmediateLoadIntoScene;
    /// <summary>
    /// True from createGameMode until BundleManager is idle. While it is set, the mode gets no
    /// update, late update, input or 3D render.
    /// </summary>
    bool mWaitForBundleManager;
    /// <summary>
    /// Reference count changed only through showLoadingScreen.
    /// </summary>
    int mShowLoadingScreen;

    int mNumLaunch = 0;
    bool mLeafMovement = true;

    /// <summary>
    /// Scene names in load order; loadScene resets it to one entry, pushScene appends and popScene
    /// removes two before pushing one back.
    /// </summary>
    List<string> mSceneStack = new List<string>();
    public bool whatsNewPending = false;

    #endregion
    // Tap Jay Connection
    float mTapJoyServerWait = 0.0f;
    int mTapJoyServerRetry = 0;
    /// <summary>
    /// The force-update prompt created by CheckVersion and forceUpdateCallback; non-null while it
    /// is open.
    /// </summary>
    PopupBase mPopup = null;

    private string serverNotificationURL;
}
