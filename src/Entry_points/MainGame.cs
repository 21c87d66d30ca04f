/*
 * Runs one hunt as a game mode. The constructor builds the camera, player, gun, animal, pickup and
 * HUD managers and starts loading their data. setState drives a state machine whose main path is
 * Preload, Intro, Running, Results and Finished, with side states BulletCamMode, MatingCall,
 * Paused and ScreenCapture. Each frame, update calls updateState, which polls mission, player and
 * manager flags and calls setState; setState undoes the old state before setting up the new one. A
 * shot comes in as the HUD's "fire" callback and is ray-cast in gunFired. It is settled either at
 * once in bulletHit or after the bullet camera finishes, through the shared last ray and hit
 * fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Main game instance for the game and class that manages it
/// initialization and play out.
/// Most gane logic pertaining to the active game play should reside
/// in this file.
/// </summary>
public class MainGame : GameMode
{
    /// <summary>
    /// String characters to trim in specific cases.
    /// </summary>
    protected char[] charsToTrim = new char[] { 'E', '_', 'M' };

    /// <summary>
    /// Callback for when special ingame hud buttons are clicked
    /// </summary>
    /// <param name="callback">Identifier of the button clicked</param>
    public delegate void InGameHudCallback(string callback);
    
    /// <summary>
    /// Callback fired when gun needs to be reset after reloading
    /// </summary>
    public delegate void ResetFireCallback();

    /// <summary>
    /// Ingame state machine
    /// </summary>
    public enum eState
    {
        Preload,
        Paused,
        Intro,
        Running,
        BulletCamMode,
        MatingCall,
        Results,
        ScreenCapture,
        Finished,
    }
    
    /// <summary>
    /// Ending state for the game
    /// </summary>
    public enum eEndState
    {
        Success,
        Fail,
        Dead,
        TimedOut,
        Quit,
    }

    /// <summary>
    /// These events are static, so handlers attach to the class and outlive any one game. Each is
    /// raised only when it has at least one handler. ShotFireEvent gets 1 for every shot.
    /// AnimalKilledEvent gets the animal whenever a shot strikes a managed animal, including one
    /// already dead.
    /// </summary>
    public static event Action<int> ShotFireEvent;
    public static event Action<GrAnimal> AnimalKilledEvent;
    /// <summary>
    /// SessionCreatedEvent is raised with 0 by setSessionCreatedEvent. SessionFinishedEvent is
    /// raised with 1 and the daily-bonus day-changed flag at the end of onGameFinish.
    /// EnergyConsumedEvent gets the energy charged when play leaves Preload.
    /// </summary>
    public static event Action<int> SessionCreatedEvent;
    public static event Action<int, bool> SessionFinishedEvent;
    public static event Action<int> EnergyConsumedEvent;

    /// <summary>
    /// Order matters here. The camera is initialised with the path manager before it is registered
    /// as camera 0 and made active. The bullet-time helper shares the same timer that update
    /// advances. The HUD is given processIngameCallback, so its fire, zoom and gun-change buttons
    /// reach this class.
    /// </summary>
    public MainGame()
    {
        // Load additional plugings if there are any basted on the game mode
        Main.instance.initializePlugins();

        // The avatar is built from the current profile. It is shown only during the intro and the
        // mating call, and is destroyed by onGameFinish or destroy, whichever runs first.
        mAvatar = GrSingleton<GrAvatarManager>.instance.createAvatar(Main.instance.playerProfile);
        // Stays null unless the level names a lens-flare file and the platform is high generation;
        // every later use checks for null.
        mLensFlareMan = null;
        mShaderManager = new GrInGameShaderManager();

        mGameObjectMan = new GrGameObjectManager();
        mAnimalManager = new GrAnimalManager();
        mGunManager = new GrGunManager();

        mPathManager = new GrPathManager();

        mGameTimer = new GrTimer();
        mGameCamera = new GrGameCamera();
        mPlayer = new Player();
        mVisionManager = new PlayerVisionManager();

        mGameCamera.initCamera(mPathManager);
        GrCameraManager cameraMan = GrSingleton<GrCameraManager>.getInstance();
        cameraMan.add(0, mGameCamera);
        cameraMan.setActive(0);

        mInGameHud = new InGameHud();
        mInGameHud.setCallbacks(new InGameHudCallback(this.processIngameCallback));

        mPickUpManager = new GrPickUpItemManager();
        mBulletTime = new GrBulletTime(mGameTimer);

        GrLevelData levelData = GrSingleton<GrLevelManager>.instance.getCurrentLevelData();
        if (levelData != null)
        {
            string path = levelData.lensFlareFilePath;
            if (!string.IsNullOrEmpty(path) && GrSingleton<GrPlatform>.instance.isHighGeneration())
            {
                mLensFlareMan = new GrLensFlareManager();
                BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigInGame, path, mLensFlareMan.onDataLoaded);
            }
            // Night levels load the night-vision config and other levels the X-ray config into the
            // same vision manager. onAllAssetsLoaded makes the matching night or X-ray choice when
            // it initialises that manager with the equipped item.
            if (levelData.isNightLevel)
            {
                BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigCore, HuntUtils.getConfigPath("NightVision.xml"), mVisionManager.onDataLoaded);
            }
            else
            {
                BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigCore, HuntUtils.getConfigPath("XRay.xml"), mVisionManager.onDataLoaded);
            }
            BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigCore, HuntUtils.getConfigPath("BatteryRefillData.xml"), mVisionManager.onRefillDataLoaded);
        }
        // Pickup data loads even when there is no level data; the pickups themselves are placed
        // later in onAllAssetsLoaded from the scene's pickup points.
        BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigInGame, HuntUtils.getConfigPath("Pickups.xml"), mPickUpManager.onDataLoaded);
        // Assets are queued and loaded before createGuns builds the gun objects; both walk the
        // same weapon slots, so every gun built has had its assets requested.
        loadResources();

        createGuns();
        // Clears bit 8 (value 256) of the main camera's culling mask, so objects on layer 8 are
        // not drawn by it; all other layers keep their setting.
        Camera.main.cullingMask &= ~(1 << 8);

        GrGuiController instance = GrGuiController.instance;
        instance.registerCallback(GrGuiController.eCallback.FacebookPost, onFacebookPost);
        instance.registerCallback(GrGuiController.eCallback.TwitterPost, onTwitterPost);

        mShaderManager.setState(GrInGameShaderManager.eRenderState.Normal);
        // The machine starts in Preload, so isPreloadComplete reports false until updateState sees
        // the loading screen dismissed and moves to Intro. The HUD toggle below is the first of a
        // pair; the second comes on entry to Running from Intro.
        mState = eState.Preload;
        toggleHud();
        mInGameHud.hidePenListButtons();
        //reset previousmissionfailed flag
        Main.instance.playerProfile.isPreviousMissionFailed = false;
            
        // Created before setupResultsSequence runs, so a subclass override of that hook can fill
        // it. setState opens it on entering Results and destroys it on leaving Results.
        mResults = new ResultsSequence();

        // bind to player XP changed event.
        XpManager xpManager = Main.instance.playerProfile.xpManager;
        // Removed again in destroy and in the finalizer; removing a handler that is no longer
        // attached has no effect.
        xpManager.levelChangedEvent += onPlayerLevelChanged;

        // Flurry event log.
        string missionRuleType = null;
        // With no current mission, the hunt-begin analytics event gets a null rule type.
        GrInGameMission mission = Main.instance.playerProfile.currentMission;
        if (mission != null)
        {
            missionRuleType = mission.mission.rule.id;
        }

        // The challenge manager is told the hunt began here; onGameFinish sends the matching
        // hunt-end call.
        GrSingleton<GrChallengeGroupManager>.instance.onHuntBegin();
        setupResultsSequence();
        Main.instance.flurry.logEvent(GrFlurry.eEvent.HuntBegin, missionRuleType);

        // Log guns used.
        InventoryManager inventoryMan = Main.instance.playerProfile.inventoryManager;
        if (inventoryMan != null)
        {
            EquipSlot weaponSlot = inventoryMan.getEquipSlot(InventoryItem.eType.Weapon);
            if (weaponSlot != null)
            {
                // Each non-empty weapon slot index below maxItemCount is logged once, by full id;
                // empty slots are skipped.
                for (int i = 0; i < weaponSlot.maxItemCount; i++)
                {
                    InventoryItem item = weaponSlot.getItem(i);
                    if (item != null)
                    {
                        Main.instance.flurry.logEvent(GrFlurry.eEvent.HuntGun, item.fullId);
                    }
                }
            }
        }

        // Looked up once by name. It is null if the scene has no such object, and toggleGodRays
        // then does nothing.
        mGodRayObject = GameObject.Find("NewRays");
    }

    /// <summary>
    /// Callback when game has finished (syncing all values to server).
    /// </summary>
    public virtual void onGameFinish()
    {
        // Called from setState on entering Results, just before onGameResults. It tears down
        // animals, guns, avatar, paths, pickups, bullet time and the mating-call border, and
        // clears the resource cache. The avatar field is nulled so that destroy later skips it.
        // The null checks let it run on a game whose managers are missing.
        GrSingleton<GrChallengeGroupManager>.instance.onHuntEnd();
        mGameTimer.resetSpeedFactor();
        if (mAnimalManager != null)
        {
            mAnimalManager.deleteAnimals();
        }
        if (mGunManager != null)
        {
            mGunManager.deleteAllObjects();
        }

        if (mInGameHud != null)
        {
            mInGameHud.setFinished();
        }
        if (mGameCamera != null)
        {
            mGameCamera.setFinished();
        }
        if (mAvatar != null)
        {
            mAvatar.destroy();
            mAvatar = null;
        }

        if (GrSingleton<GrOnScreenButtonInfo>.exists())
        {
            GrSingleton<GrOnScreenButtonInfo>.instance.destroyAllButtonInfo();
        }

        if (mPathManager != null)
        {
            mPathManager.destroy();
        }
        if (mPickUpManager != null)
        {
            mPickUpManager.destroy();
        }
        if (mBulletTime != null)
        {
            mBulletTime.destroy();
        }

        destroyMatingCallBorder();
        // Empties the shared resource cache; the same clear also happens on leaving Intro and on
        // entering Finished.
        GrSingleton<GrResourceManager>.instance.clearAll();

        if (GrSingleton<GrTutorialMessageSystem>.exists())
        {
            GrSingleton<GrTutorialMessageSystem>.instance.removeAllMessages();
            if (GrSingleton<GrTutorialManager>.instance.CurrentTutorial != null)
            {
                GrSingleton<GrTutorialManager>.instance.CurrentTutorial.destroyReticle();
            }
        }

        // Leaf movement is switched back on both here and in destroy, so it is on again whichever
        // teardown runs.
        Main.instance.LeafMovement = true;

        // Scoring related.
        if (SessionFinishedEvent != null)
        {
            SessionFinishedEvent(1, Main.instance.playerProfile.dailyBonusManager.DayChanged);
        }
    }

    /// <summary>
    /// Callback to run when game has finished and results are to be
    /// computed but the screens have not popped up yet.
    /// </summary>
    public virtual void onGameResults()
    {
        // Runs right after onGameFinish on entry to Results. It repeats the timer speed reset and
        // the HUD finish call, then has the challenge manager check completion before the result
        // screens open.
        mGameTimer.resetSpeedFactor();
        if (mInGameHud != null)
        {
            mInGameHud.setFinished();
        }

        // Save challenge status.
        GrSingleton<GrChallengeGroupManager>.instance.checkCompletionOfChallenge();
    }

    /// <summary>
    /// Determine the end state of the game from tally of
    /// certain in game parameters
    /// </summary>
    public virtual void determineEndState()
    {
        // No current mission always ends as Fail and leaves the previous-mission-failed flag
        // untouched. With a mission, the result starts at Success and the flag is cleared before
        // the failure checks below.
        GrInGameMission mission = Main.instance.playerProfile.currentMission;
        if (mission == null)
        {
            mEndState = eEndState.Fail;
            return;
        }
        else
        {
            mEndState = eEndState.Success;
            Main.instance.playerProfile.isPreviousMissionFailed = false;
            // The checks run in priority order and the first match wins, so a dead player who also
            // timed out ends as Dead. Only hunt missions also need isFinished; any other mission
            // type that is neither dead nor timed out stays Success.
            if (player.isDead)
            {
                mEndState = eEndState.Dead;
                Main.instance.playerProfile.isPreviousMissionFailed = true;
                return;
            }
            else if (mission.isTimedOut)
            {
                mEndState = eEndState.TimedOut;
                Main.instance.playerProfile.isPreviousMissionFailed = true;
                return;
            }
            else if (GrMissionManager.isHunt(mission.missionType))
            {
                if (!mission.isFinished)
                {
                    mEndState = eEndState.Fail;
                    Main.instance.playerProfile.isPreviousMissionFailed = true;
                    return;
                }
            }
            return;
        }
    }

    /// <summary>
    /// Hook called by setState after mState holds the new state and mTimeInState is zeroed, but
    /// before that state's entry actions run.
    /// </summary>
    public virtual void onStateChanged(eState currentState)
    {
        // Left here if can be used by the subclass.
    }

    /// <summary>
    /// Notify observers that a session was created.
    /// </summary>
    public void setSessionCreatedEvent()
    {
        if (SessionCreatedEvent != null)
        {
            // 0 => huntQuest.
            SessionCreatedEvent(0);
        }
    }

    /// <summary>
    /// Runs when the object is collected and drops the level-changed handler, as destroy also does.
    /// </summary>
    ~MainGame()
    {
        XpManager xpManager = Main.instance.playerProfile.xpManager;
        xpManager.levelChangedEvent -= onPlayerLevelChanged;
    }

    /// <summary>
    /// Runs once the mode's assets are loaded. Pickups are placed from the scene's pickup points,
    /// and the vision manager gets its equipped item.
    /// </summary>
    public override void onAllAssetsLoaded()
    {
        base.onAllAssetsLoaded();

        // The pickup-points object is used once: pickups are created from it and the object is
        // destroyed, so a second call finds nothing and places nothing.
        GameObject pickupGameObject = GameObject.Find("PickupPoints");
        if (pickupGameObject != null)
        {
            mPickUpManager.createPickUps(pickupGameObject);
            UnityEngine.Object.Destroy(pickupGameObject);
        }      
        // Uses the same night-level test as the constructor's config load. getItemId(0) reads the
        // first item of the infrared slot on night levels and of the X-ray slot otherwise.
        GrLevelData levelData = GrSingleton<GrLevelManager>.instance.getCurrentLevelData();
        if (levelData != null && levelData.isNightLevel)
        {
            EquipSlot irEquipSlot = Main.instance.playerProfile.inventoryManager.root.getEquipSlot(InventoryItem.eType.IRed);
            mVisionManager.init(irEquipSlot.getItemId(0), PlayerVisionManager.eType.Night);
        }
        else
        {
            EquipSlot irEquipSlot = Main.instance.playerProfile.inventoryManager.root.getEquipSlot(InventoryItem.eType.XRay);
            mVisionManager.init(irEquipSlot.getItemId(0), PlayerVisionManager.eType.XRay);
        }

        // The HUD is told last, after pickups and vision are ready.
        mInGameHud.onAllAssetsLoaded();
    }

    public override void onApplicationEnterForeground()
    {
        base.onApplicationEnterForeground();
        mInGameHud.onApplicationForeground();
    }

    public override bool isPreloadComplete()
    {
        return (mState != eState.Preload);
    }

    /// <summary>
    /// Input is read only while Running. Android and iPhone builds use touch and every other
    /// platform uses the mouse. The method always returns true.
    /// </summary>
    public override bool processInput()
    {
        if (mState == eState.Running)
        {
            if (Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.IPhonePlayer)
            {
                processTouchInput();
            }
            else
            {
                processMouseInput();
            }
        }

        return true;
    }

    public override void update(float deltaTime)
    {
        // softPause returns before anything else. While an in-app purchase popup is visible, no
        // state, shader, timer, mission or HUD update runs, but nothing is formally paused.
        if (softPause())
        {
            return;
        }

        updateState(deltaTime);

        if (mShaderManager != null)
        {
            mShaderManager.update(deltaTime);
        }

        // check if back key is being processed by the app from the prestitial. Handled here.
        if (Input.GetKeyUp(KeyCode.Escape) &&
            Main.instance.mPrestitialShown)
        {
            // A back key while a prestitial is showing only closes it; the state-dependent
            // back-key handling below is skipped for that frame.
            Main.instance.mPrestitialShown = false;
            AAds.Custom.Hide("0");
            AAds.Custom.Hide("8");
        }
        else if (mState == eState.Paused || mState == eState.Finished ||
            mState == eState.Intro || mState == eState.Preload ||
            mState == eState.Results)
        {
            // In the non-play states the back key acts only when Paused. With the tutorial
            // finished, it closes the first open item in this order: the mating-call popup (which
            // also ends the hunt in Results), a mission popup, a Stampede game-mode popup, and
            // otherwise the HUD's own back handling.
            if (Input.GetKeyUp(KeyCode.Escape) && mState == eState.Paused &&
                GrSingleton<GrTutorialManager>.instance.TutorialFinished)
            {
                if (mMatingCallPopup != null)
                {
                    setState(eState.Results);
                    mMatingCallPopup.destroy();
                    mMatingCallPopup = null;
                }
                else if (Main.instance.playerProfile.currentMission.isPopupBusy())
                {
                    Main.instance.playerProfile.currentMission.dismissPopup();
                }
                else if (Globals.sGameMode == Globals.EGameMode.Stampede &&
                    Main.instance.currentGameMode.isPopupBusy())
                {
                    Main.instance.currentGameMode.dismissPopup();
                }
                else if (mState == eState.Paused)
                {
                    mInGameHud.handleBackKey();
                }
            }
            else if (Input.GetKeyUp(KeyCode.Escape) && mState == eState.Paused &&
                !GrSingleton<GrTutorialManager>.instance.TutorialFinished)
            {
                // During an unfinished tutorial, the back key only dismisses the HUD's exit
                // prompt.
                mInGameHud.dismissExitPrompt();
            }
        }
        else
        {
            // Only the play states reach here: Running, BulletCamMode, MatingCall and
            // ScreenCapture.
            base.update(deltaTime);
            // The "TimerStop" setting freezes the game timer, while the mission and HUD still
            // update.
            if (!Main.instance.settings.getBool("TimerStop").value)
            {
                mGameTimer.update(deltaTime);
            }
            float time = mGameTimer.time;

            GrInGameMission mission = Main.instance.playerProfile.currentMission;
            if (mission != null)
            {
                mission.update(deltaTime);
                // The HUD shows the mission's elapsed time for FreeHunt and its remaining time for
                // every other type. With no mission, it shows the game timer's own time.
                if (mission.mission.ruleProperties.ruleSet.missionType == GrMissionManager.eMissionType.FreeHunt)
                {
                    time = mission.elapsedTime;
                }
                else
                {
                    time = mission.remainingTime;
                }
            }

            mInGameHud.update(deltaTime, time);
        }
    }

    /// <summary>
    /// The base game reports no popup, and dismissPopup does nothing. In Stampede mode, update asks
    /// the current game mode through these two methods.
    /// </summary>
    public override bool isPopupBusy()
    {
        return false;
    }

    public override void dismissPopup()
    {
    }

    /// <summary>
    /// Runs after update each frame. The camera moves first. The lens flare then takes its X-ray
    /// look whenever the render state is XRay or Gray, and is updated with a time of 0.
    /// </summary>
    public override void lateUpdate()
    {
        base.lateUpdate();
        updateGameCamera();

        if (mLensFlareMan != null)
        {
            if (mShaderManager.getState() == GrInGameShaderManager.eRenderState.XRay ||
                (mShaderManager.getState() == GrInGameShaderManager.eRenderState.Gray))
            {
                mLensFlareMan.applyXRay(true);
            }
            else
            {
                mLensFlareMan.applyXRay(false);
            }
            mLensFlareMan.update(0);
        }
    }

    public override void render3d()
    {
        base.render3d();
    }

    public override void render2d()
    {
        base.render2d();
        // The HUD is drawn only in Running, BulletCamMode, MatingCall, Results and ScreenCapture.
        if (mState != eState.Finished && mState != eState.Paused &&
            mState != eState.Intro && mState != eState.Preload)
        {
            mInGameHud.render2d();
        }
    }

    public override void destroy()
    {
        // Final teardown. It unsubscribes the level handler, destroys the managers and removes
        // this game's camera from the camera manager. The fields are then nulled, so update,
        // setState and most accessors here would fail if called afterwards.
        mGameTimer.resetSpeedFactor();
        Main.instance.playerProfile.xpManager.levelChangedEvent -= onPlayerLevelChanged;

        mGameObjectMan.destroy();
        mAnimalManager.destroy();
        mGunManager.destroy();

        Globals.removeMeshColliders();
        mShaderManager.destroy();
        Main.instance.LeafMovement = true;

        if (mLensFlareMan != null)
        {
            mLensFlareMan.destroy();
            mLensFlareMan = null;
        }

        if (mAvatar != null)
        {
            mAvatar.destroy();
            mAvatar = null;
        }

        // The camera is removed only while the camera manager singleton still exists. If it does
        // not, the field keeps its value.
        if (mGameCamera != null && GrSingleton<GrCameraManager>.exists())
        {
            GrCameraManager cameraMan = GrSingleton<GrCameraManager>.getInstance();
            cameraMan.remove(mGameCamera);
            mGameCamera = null;
        }
        if (mInGameHud != null)
        {
            mInGameHud.destroy();
            mInGameHud = null;
        }
        mGameTimer = null;
        mGameObjectMan = null;
        mAnimalManager = null;
        mGunManager = null;
        mShaderManager = null;
    }

    public override void quitGameMode()
    {
        // The end state is set to Quit before the analytics call, so the hunt-end log records Quit
        // rather than the state left from play.
        mEndState = eEndState.Quit;
        reportFlurryHuntEnd();
        UIManager.instance.runInvokeCallback("GUI_LOADSCENE", Main.frontEndSceneName);
    }

    /// <summary>
    /// Toggle the hud visibility. Used so that Hud has more game data
    /// to work with.
    /// </summary>
    public override void toggleHud()
    {
        mInGameHud.toggleVisibility();
    }
    
    /// <summary>
    /// The base version only returns rendering to Normal. Subclasses can override it to extend the
    /// time itself.
    /// </summary>
    public virtual void extendTime()
    {
        mShaderManager.setState(GrInGameShaderManager.eRenderState.Normal);
    }

    /// <summary>
    /// Toggle debug animal info window
    /// </summary>
    public void toggleDebugAnimalInfo()
    {
        mInGameHud.toggleDebugAnimalInfo();
    }

    public void toggleDebugStealthInfo()
    {
        mInGameHud.toggleStealthInfo();
    }

    /// <summary>
    /// For debugging.
    /// </summary>
    public void toggleFireButton()
    {
        mInGameHud.toggleFireButton();
    }
    /// <summary>
    /// For debugging lensFlire.
    /// </summary>
    public void toggleLensFlare()
    {
        if (mLensFlareMan != null)
        {
            mLensFlareMan.toggle();
        }
    }

    /// <summary>
    /// On and Off GodRay.
    /// </summary>
    /// <param name="value"></param>
    public void toggleGodRays(bool value)
    {
        if (mGodRayObject != null)
        {
            mGodRayObject.SetActiveRecursively(value);
        }
    }

    public void disablePauseScreen()
    {
        mInGameHud.destroyPauseScreen();
    }

    public void updateXrayButton()
    {
        mInGameHud.updateXrayButton(mShaderManager);
    }

    public void applyOnlineIapData()
    {
        mInGameHud.applyOnlineData();
    }

    public void showInventoryToBuyCash(uint hardCurrencyNeeded, InGameHud.CallBackAfterBuyingCash callback)
    {
        mInGameHud.showInventoryToBuyCash(hardCurrencyNeeded, callback);
    }

    public void showInventoryToBuyCash(InGameHud.CallBackAfterBuyingCash callback)
    {
        mInGameHud.showInventoryToBuyCash(callback);
    }

    public Player player
    {
        get
        {
            return mPlayer;
        }
    }

    public GrTimer gameTimer
    {
        get
        {
            return mGameTimer;
        }
    }

    public GrPathManager pathManager
    {
        get
        {
            return mPathManager;
        }
    }

    public GrAnimalManager animalManager
    {
        get
        {
            return mAnimalManager;
        }
    }

    public GrInGameShaderManager shaderManager
    {
        get
        {
            return mShaderManager;
        }
    }

    public PlayerVisionManager visionManager
    {
        get
        {
            return mVisionManager;
        }
    }
    
    public GrGun getActiveGun()
    {
        return mGunManager.getActive();
    }

    public GrGunManager getGunManager()
    {
        return mGunManager;
    }

    /// <summary>
    /// gunFired clears this just before animal.hit. Anything that sets it during that hit sends the
    /// shot to the bullet camera, and updateState clears it once the bullet-cam hit is settled.
    /// </summary>
    public bool isBulletCamHit
    {
        get
        {
            return mIsBulletCamHit;
        }
        set
        {
            mIsBulletCamHit = value;
        }
    }
    
    /// <summary>
    /// The mating-call state waits on this flag before checking its own exit conditions.
    /// </summary>
    public bool isFadingScreen()
    {
        return mGameCamera.isFadingScreen;
    }

    public GrPickUpItemManager pickUpManager
    {
        get
        {
            return mPickUpManager;
        }
    }

    /// <summary>
    /// Returns the HUD's card, so the caller can keep a handle to it.
    /// </summary>
    public GrScoreCard showStatusMessage(int score, string message, GrScoreCard.eType type)
    {
        GrScoreCard card = mInGameHud.addScoreCard(score, message, type);
        return card;
    }

    public void disableFireButton()
    {
        mInGameHud.disableFireButton();
    }

    public InGameHud gameHUD
    {
        get
        {
            return mInGameHud;
        }
    }

    /// <summary>
    /// The particle object is created by name from the factory and positioned; no handle is kept
    /// here.
    /// </summary>
    public void showParticles(Vector3 position, string particleName, Quaternion rotation)
    {
        GrGameObjectFactory goFactory = GrSingleton<GrGameObjectFactory>.getInstance();
        GrGameObject part = goFactory.createGameObject(particleName);
        part.setPosition(position);
        part.setRotation(rotation);
    }

    public GrBulletTime bulletTime
    {
        get
        {
            return mBulletTime;
        }
    }

    /// <summary>
    /// The ray of the latest shot. The matching hit info is reset to a default RaycastHit once the
    /// shot is settled, so it must be read before then.
    /// </summary>
    public Ray lastHitRay
    {
        get
        {
            return mRay;
        }

    }

    public RaycastHit lastHitInfo
    {
        get
        {
            return mRayCastInfo;
        }
    }

    /// <summary>
    /// Does nothing without an active gun or on a gun that cannot zoom. Otherwise the camera and
    /// gun toggle together, the hand gloves are hidden while the gun is zoomed, and the HUD is
    /// told.
    /// </summary>
    public void toggleZoom()
    {
        GrGun gun = mGunManager.getActive();
        if (gun == null)
        {
            return;
        }

        if (gun.canZoom())
        {
            // A zoom value of -1 is set to 1 before the first toggle, so the gun never zooms with
            // -1.
            if (gun.zoomValue == -1)
            {
                gun.zoomValue = 1;
            }
            
            mGameCamera.toggleZoom();
            gun.toggleZoom();
            mGunManager.setVisibilityHandGloves(!gun.isZoom);
            mInGameHud.toggleZoom(string.Empty);
        }
    }

    /// <summary>
    /// Log the end of the hunt and the distance covered.
    /// </summary>
    public void reportFlurryHuntEnd()
    {
        // Logs the hunt end with the end state's enum number, for example 3 for TimedOut. Without
        // a mission, the rule type is null and the distance is 0.
        GrInGameMission mission = Main.instance.playerProfile.currentMission;
        string missionRuleType = null;
        int distance = 0;
        if (mission != null)
        {
            missionRuleType = mission.mission.rule.id;
            // The covered distance is truncated toward zero, so 12.7 is logged as 12.
            distance = (int)mission.distanceCovered;
        }

        Main.instance.flurry.logEvent(GrFlurry.eEvent.HuntEnd, missionRuleType, (int)mEndState);
        // Stampede hunts skip the movement event.
        if (Globals.sGameMode != Globals.EGameMode.Stampede)
        {
            Main.instance.flurry.logEvent(GrFlurry.eEvent.HuntMovement, missionRuleType, distance);
        }
    }

    /// <summary>
    /// Read by exitLevel, which clears it before reloading the scene, so one request replays one
    /// time.
    /// </summary>
    public bool replayOnFinish
    {
        get
        {
            return mReplayOnFinish;
        }
        set
        {
            mReplayOnFinish = value;
        }
    }

    public eEndState endState
    {
        get
        {
            return mEndState;
        }
    }

    public GrAvatar avatar
    {
        get
        {
            return mAvatar;
        }
    }

    #region private methods

    /// <summary>
    /// Pushes the profile's lifetime kills, hunts and XP to the leaderboards. Each uint is cast to
    /// int, so a total above 2,147,483,647 would arrive as a negative score.
    /// </summary>
    protected virtual void updateLeaderboardsAndAchievements()
    {
        GrDebug.log("Running updateLeaderboardsAndAchievements.");

        PlayerProfile pp = Main.instance.playerProfile;

        Leaderboards leaderboards = GrSingleton<Leaderboards>.instance;

        // Total Kills.
        uint tempTotalKills = pp.totalKills;
        leaderboards.setScore(Leaderboards.eType.TotalKills, (int)tempTotalKills);

        // Total Hunts.
        uint tempTotalHunts = pp.totalHunts;
        leaderboards.setScore(Leaderboards.eType.TotalHunts, (int)tempTotalHunts);

        // Total Xp.
        uint tempTotalXp = pp.totalXp;
        leaderboards.setScore(Leaderboards.eType.TotalXp, (int)tempTotalXp);
    }

    /// <summary>
    /// A level change at level 1 or below, as on a new profile, grants no merit and updates no
    /// challenge. Any higher level updates both with the PlayerLevel type.
    /// </summary>
    private void onPlayerLevelChanged(uint level)
    {
        // Do not add merit or update challenge when starting new profile.
        if (Main.instance.playerProfile.xpManager.currentLevel > 1)
        {
            GrSingleton<GrMeritsManager>.instance.updatePlayerMerit(null, GrMeritsManager.MeritType.PlayerLevel);
            GrSingleton<GrChallengeGroupManager>.instance.Update(GrMeritsManager.MeritType.PlayerLevel, null, null, null, null, 0);
        }
    }

    /// <summary>
    /// True while either the in-game purchase popup or the purchase manager's popup is visible.
    /// update then skips the whole frame, so the purchase UI keeps running while the game does not.
    /// </summary>
    protected virtual bool softPause()
    {
        // If we invoke a real pause here then the in-app purchases will not come badk up.
        // If we add all pausing things here, it will not animate/update.
        if (GrSingleton<GrIap>.instance.popupVisible)
        {
            return true;
        }
        if (Main.instance.purchaseManager.popupVisible)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Maps HUD button ids to actions. Any id other than "fire", "toggleZoom" or "changeGun" is
    /// ignored.
    /// </summary>
    private void processIngameCallback(string callback)
    {
        switch (callback)
        {
            case "fire":
                {
                    gunFired();
                }
                break;

            case "toggleZoom":
                {
                    toggleZoom();
                }
                break;

            case "changeGun":
                {
                    changeGun();
                }
                break;
        }
    }

    /// <summary>
    /// Builds one gun for each equipped weapon slot. Empty slots and items with no gun data are
    /// skipped, and the finish and scope come from the first item of each sub-slot. The order of
    /// Add sets the gun indices that setGunToHud later selects by mission.currentGun.
    /// </summary>
    private void createGuns()
    {
        InventoryManager inventory = Main.instance.playerProfile.inventoryManager;
        EquipSlot weaponSlot = inventory.root.getEquipSlot(InventoryItem.eType.Weapon);
        for (int i = 0; i < weaponSlot.maxItemCount; i++)
        {
            InventoryItem item = weaponSlot.getItem(i);
            if (item == null)
            {
                continue;
            }

            GrGunData gunData = GrSingleton<GrGunFactory>.instance.getData(item.id);
            if (gunData == null)
            {
                continue;
            }

            string finish = null, scope = null;
            EquipSlot slot = item.getEquipSlot(InventoryItem.eType.WeaponFinish);
            if (slot != null)
            {
                InventoryItem finishItem = slot.getItem(0);
                if (finishItem != null)
                {
                    finish = finishItem.id;
                }
            }
            slot = item.getEquipSlot(InventoryItem.eType.Scope);
            if (slot != null)
            {
                InventoryItem scopeItem = slot.getItem(0);
                if (scopeItem != null)
                {
                    scope = scopeItem.id;
                }
            }
            GrGun gun = GrSingleton<GrGunFactory>.instance.createGun(item.id, finish, scope);
            mGunManager.Add(gun);
            // Each gun gets resetGun as its reset callback, so a gun that finishes reloading
            // resets the HUD fire button.
            gun.setResetFireCallback(new ResetFireCallback(resetGun));
        }

        // The knife object is created after all guns, whatever guns were equipped.
        mGunManager.createKnifeObject();
    }

    /// <summary>
    /// Called when Intro ends. The gun manager is initialised, the active gun is the mission's
    /// current gun (index 0 without a mission), and the HUD gets the active and secondary guns.
    /// </summary>
    private void setGunToHud()
    {
        mGunManager.init();

        GrInGameMission mission = Main.instance.playerProfile.currentMission;
        if (mission != null)
        {
            mGunManager.setActive(mission.currentGun);
        }
        else
        {
            mGunManager.setActive(0);
        }

        mInGameHud.setGuns(mGunManager.getActive(), mGunManager.getSecondary());
    }

    /// <summary>
    /// With fewer than two guns, the HUD's secondary slot is cleared and nothing switches.
    /// </summary>
    private void changeGun()
    {
        if (mGunManager.gunCount < 2)
        {
            mInGameHud.setSecondaryGun(null);
            return;
        }

        mGunManager.changeActiveGun();
        GrGun currentGun = mGunManager.getActive();
        if (currentGun != null)
        {
            mInGameHud.setGuns(mGunManager.getActive(), mGunManager.getSecondary());
            // A newly active gun with an empty magazine reloads, and its reset callback later
            // restores the fire button. A loaded gun is reset and the button is restored at once.
            if (currentGun.bulletCount == 0)
            {
                currentGun.reload();
            }
            else
            {
                currentGun.resetGun();
                mInGameHud.resetFireButton();
            }
        }
    }

    private void resetGun()
    {
        mInGameHud.resetFireButton();
    }

    /// <summary>
    /// Handles one shot. The aim is ray-cast through the active gun, the struck object is matched
    /// to a managed animal, and the shot is then settled. An animal hit is sent to the bullet
    /// camera or straight to bulletHit. Other targets get an impact effect, and a shot that hits no
    /// animal is counted as a miss. mRayCastInfo and mRay hold the result for the methods that
    /// follow.
    /// </summary>
    private void gunFired()
    {
        // projectile effect happens here
        // Report it back to game center.
        if (ShotFireEvent != null)
        {
            ShotFireEvent(1);
        }

        GrGun gun = mGunManager.getActive();
        GrGameCamera camera = (GrGameCamera)GrSingleton<GrCameraManager>.getInstance().getActive();
        // The screen point is the gun's crosshair plus the HUD's accuracy shift. A crosshair at
        // (512, 384) with a shift of (6, -4) aims at (518, 380) before the camera turns it into a
        // world point.
        Vector2 position = gun.getCrossHairPosition() + mInGameHud.getAccuracyShift();
        Vector3 vectorRay = camera.getScreenToWorldPoint(position.x, position.y);

        // The hit list is cleared first, so getHitAnimals afterwards reflects only this shot.
        mAnimalManager.clearHitAnimals();

        if (gun.shootBullet(vectorRay, out mRayCastInfo, out mRay))
        {
            GameObject hitGameObject =
                GrSingleton<GrGameObjectFactory>.instance.getRootObject(mRayCastInfo.collider.gameObject);

            // Animals are keyed by the instance id of the root object, so a hit on any child
            // collider still finds its animal.
            GrAnimal animal = mAnimalManager.getObjectById(hitGameObject.GetInstanceID());
            mIsBulletCamHit = false;

            // if animal
            if (animal != null)
            {
                if (animal.getState() != GrAnimal.eState.DEAD)
                {
                    animal.hit(mRayCastInfo, mGunManager.getActive(), mRay);
                    GrAnimal[] hitAnimals = animalManager.getHitAnimals();
                    // The bullet camera starts only if the hit set the flag and bullet time
                    // accepts the first animal in the hit list. It is handed the whole hit list,
                    // and bulletHit is deferred until updateState sees the bullet land.
                    if (mIsBulletCamHit && mBulletTime.canStartBulletCam(hitAnimals[0]))
                    {
                        mBulletTime.setParametersForBulletTime(hitAnimals);
                        setState(eState.BulletCamMode);
                    }
                    else
                    {
                        // Only the last animal in the hit list can get an arrow, and only while
                        // its health percentage is above 0.05: 0.30 spawns one, 0.04 does not.
                        if(hitAnimals[hitAnimals.Length - 1].healthPercentage  > 0.05f)
                        {
                            hitAnimals[hitAnimals.Length - 1].spawnArrow();
                        }
                        bulletHit();
                    }
                }
                if (AnimalKilledEvent != null)
                {
                    AnimalKilledEvent(animal);
                }
            }
            else
            {
                // The collider's name is matched case-insensitively, so a name such as
                // "RiverWater_01" gets the water splash and anything else the small impact.
                if (mRayCastInfo.collider.gameObject.name.ToLower().Contains("water"))
                {
                    showParticles(mRayCastInfo.point, "Bullet_Impact_Water", Quaternion.identity);
                }
                else
                {
                    showParticles(mRayCastInfo.point, "Bullet_Impact_Small", Quaternion.identity);
                }

                // A bow shot that struck something other than an animal leaves an arrow at the hit
                // point, pointing along the shot.
                if (gun.getData().type == GrGunData.eGunType.Bow)
                {
                    gun.createArrow(mRayCastInfo, mRay.direction);
                }

                // The kill-count merit is still updated, with no animal, for shots that hit no
                // animal or nothing at all.
                GrSingleton<GrMeritsManager>.instance.updatePlayerMerit(null, GrMeritsManager.MeritType.KillCount, null);
            }
        }
        else
        {
            GrSingleton<GrMeritsManager>.instance.updatePlayerMerit(null, GrMeritsManager.MeritType.KillCount, null);
        }

        // The muzzle flash is skipped only when the shot went to the bullet camera.
        if (!mIsBulletCamHit)
        {
            gun.createFireFlash();
        }

        // A miss is recorded against the active gun's name. Animals are alerted before the hit
        // info is reset, because onGunFiredDone reads its collider and point.
        if (mAnimalManager.getHitAnimals().Length <= 0)
        {
            mPlayer.addMiss(mGunManager.getActive().getData().name);
            onGunFiredDone(false);

            mRayCastInfo = new RaycastHit();// build mRayCastInfo again
        }
    }

    /// <summary>
    /// Settles a hit. It is called straight from gunFired or, after the bullet camera, from
    /// updateState; in the latter case it first restores animations and returns to Running.
    /// </summary>
    private void bulletHit()
    {
        if (mState == eState.BulletCamMode)
        {
            mAnimalManager.restoreAllAnimations();
            setState(eState.Running);
        }

        GrAnimal[] animals = mAnimalManager.getHitAnimals();

        if (animals.Length > 0)
        {
            for (int i = 0; i < animals.Length; ++i)
            {
                // Each hit animal gets a marker position 5 units higher than the one before: index
                // 0 at the hit point, index 2 at 10 units above it. The index is also passed to
                // challenges and merits.
                Vector3 position = mRayCastInfo.point + new Vector3(0.0f, 5.0f * i, 0.0f);
                animals[i].onAnimalHitDone(mRayCastInfo, position, mGunManager.getActive());
                GrSingleton<GrChallengeGroupManager>.instance.Update(GrMeritsManager.MeritType.KillCount, animals[i], null, null, null, i);
                GrSingleton<GrMeritsManager>.instance.updatePlayerMerit(animals[i], GrMeritsManager.MeritType.KillCount, null, null, null, i);
            }
        }

        // The animals are alerted while the hit info still holds the impact. Only after that are
        // the hit info reset and animal collision turned off.
        onGunFiredDone(animals.Length > 0);

        // build raycast info again
        mRayCastInfo = new RaycastHit();
        mAnimalManager.setCollision(false);
    }

    /// <summary>
    /// callback on when a gun has fired and hit target is done calculating
    /// </summary>
    /// <param name="isAnimalHit"></param>
    private void onGunFiredDone(bool isAnimalHit)
    {
        // Alerts nearby animals to the shot. This applies only in Adventure mode, and only when
        // there is no mission or the scent blocker has not been used. The shot ends the
        // serial-kill streak when it hit no animal.
        GrGun gun = mGunManager.getActive();
        GrInGameMission mission = Main.instance.playerProfile.currentMission;
        if (Globals.sGameMode == Globals.EGameMode.Adventure)
        {
            // A bow alerts animals only if its ray struck a collider, and only around the impact
            // point. Its sound distance is halved on a miss.
            if (mission == null || !mission.consumableManager.isConsumed(GrConsumableData.eType.ScentBlocker))
            {
                if (gun.getData().type == GrGunData.eGunType.Bow)
                {
                    if (mRayCastInfo.collider != null)
                    {
                        int gunSoundDistance = gun.currentUpgrade.soundDistance;
                        if (!isAnimalHit)
                        {
                            // Integer division, so a sound distance of 25 becomes 12.
                            gunSoundDistance /= 2;
                        }
                        if (gun.getData().type != GrGunData.eGunType.BB)
                        {
                            mAnimalManager.setAlertState(gunSoundDistance, mRayCastInfo.point);
                        }
                    }
                }
                else
                {
                    if (gun.getData().type != GrGunData.eGunType.BB)
                    {
                        // Every other gun except the BB gun alerts twice: around its own position
                        // with its upgrade's sound distance, and around the impact point with a
                        // fixed 20.
                        mAnimalManager.setAlertState(gun.currentUpgrade.soundDistance, gun.getPosition());
                        mAnimalManager.setAlertState(20, mRayCastInfo.point);
                    }
                }
            }
        }
        //update
        if (mission != null && mAnimalManager.getHitAnimals().Length <= 0)
        {
            // A shot with no animal hit ends the current serial-kill streak.
            mission.resetSerialKill();
        }
    }

    /// <summary>
    /// A tap ends bullet time early, but only once bullet time allows cancelling. In Adventure mode
    /// with every target killed, it jumps to ScreenCapture and kills all animals; otherwise it just
    /// exits bullet time.
    /// </summary>
    private void checkForBulletTap()
    {
        if (!mBulletTime.canCancel())
        {
            return;
        }

        // The editor reacts to a mouse press. In the editor, a missing mission still triggers the
        // capture in Adventure mode, whereas on devices a missing mission does nothing.
        if (GrPlatform.isEditor())
        {
            if (Input.GetMouseButtonDown(0))
            {
                GrInGameMission missionForScreenCapture = Main.instance.playerProfile.currentMission;
                if (missionForScreenCapture != null)
                {
                    if (Globals.sGameMode == Globals.EGameMode.Adventure &&
                        missionForScreenCapture.killTargets == missionForScreenCapture.totalTargets)
                    {
                        setState(eState.ScreenCapture);
                        mBulletTime.killAllAnimals();
                        mBulletTime.startScreenCapture();
                    }
                    else
                    {
                        mBulletTime.exit();
                    }
                }
                else if (Globals.sGameMode == Globals.EGameMode.Adventure)
                {
                    setState(eState.ScreenCapture);
                    mBulletTime.killAllAnimals();
                    mBulletTime.startScreenCapture();
                }
            }
        }
        else if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.phase == TouchPhase.Ended)
                {
                    float touchTime = GrSingleton<GrTouchManager>.instance.getTouchTime(touch.fingerId);
                    // On devices, only a touch that has ended and lasted under 0.5 seconds counts;
                    // a 0.7-second hold is ignored.
                    if (touchTime < 0.5f)
                    {
                        GrInGameMission missionForScreenCapture = Main.instance.playerProfile.currentMission;
                        if (missionForScreenCapture != null)
                        {
                            if (Globals.sGameMode == Globals.EGameMode.Adventure &&
                                missionForScreenCapture.killTargets == missionForScreenCapture.totalTargets)
                            {
                                setState(eState.ScreenCapture);
                                mBulletTime.killAllAnimals();
                                mBulletTime.startScreenCapture();
                            }
                            else
                            {
                                mBulletTime.exit();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Queues everything the hunt needs, then loads it in one go at the end. That covers the fixed
    /// particle effects, the mission's target and other animals (or the level's "any" list without
    /// a mission), and every equipped gun with its finish and scope.
    /// </summary>
    private void loadResources()
    {
        GrResourceManager resourceMan = GrSingleton<GrResourceManager>.instance;
        GrGameObjectFactory gameObjectFactory = GrSingleton<GrGameObjectFactory>.instance;
        GrInGameMission mission = Main.instance.playerProfile.currentMission;

        string[] object_list = new string[] {};
        resourceMan.addResources(object_list);

        string[] particle_list = new string[] {
            "AvatarSkeleton_Male1",
            "Blood_Split",
            "Blood_Split_BulletCam",
            "Bullet_Impact_Small",
            "Bullet_Impact_Water",
            "FireSplash_Rifle_1",
            "FireSplash_Rifle_2",
            "FireSplash_Rifle_3",
            "FireSplash_Rifle_4",
            "FireSplash_Rifle_5",
            "FireSplash_Pistol_1",
            "FireSplash_Pistol_2",
            "FireSplash_Pistol_3",
            "FireSplash_Pistol_4",
            "FireSplash_Pistol_5"
              };
        gameObjectFactory.addToResourceManager(particle_list);

        // Each listed animal name is resolved to its animal data, and that data's game object name
        // is what gets queued.
        if (mission != null)
        {
            string[] animalNameList = mission.targetAnimals;
            foreach (var name in animalNameList)
            {
                GrAnimalData animalData = GrSingleton<GrAnimalFactory>.instance.getAnimalData(name);
                gameObjectFactory.addToResourceManager(animalData.gameObjectName);
            }

            animalNameList = mission.otherAnimals;
            foreach (var name in animalNameList)
            {
                GrAnimalData animalData = GrSingleton<GrAnimalFactory>.instance.getAnimalData(name);
                gameObjectFactory.addToResourceManager(animalData.gameObjectName);
            }            
        }
        else
        {
            string[] animalNameList = GrSingleton<GrAnimalFactory>.instance.getLevelAnimalList("any");
            foreach (var name in animalNameList)
            {
                GrAnimalData animalData = GrSingleton<GrAnimalFactory>.instance.getAnimalData(name);
                gameObjectFactory.addToResourceManager(animalData.gameObjectName);
            }
        }

        // Walks the weapon slots exactly as createGuns does, so each gun created later has its
        // resources requested here.
        InventoryManager inventory = Main.instance.playerProfile.inventoryManager;
        EquipSlot weaponSlot = inventory.root.getEquipSlot(InventoryItem.eType.Weapon);
        for (int i = 0; i < weaponSlot.maxItemCount; i++)
        {
            InventoryItem item = weaponSlot.getItem(i);
            if (item == null)
            {
                continue;
            }

            GrGunData gunData = GrSingleton<GrGunFactory>.instance.getData(item.id);
            if (gunData == null)
            {
                continue;
            }

            string finish = null, scope = null;
            EquipSlot slot = item.getEquipSlot(InventoryItem.eType.WeaponFinish);
            if (slot != null)
            {
                InventoryItem finishItem = slot.getItem(0);
                if (finishItem != null)
                {
                    finish = finishItem.id;
                }
            }
            slot = item.getEquipSlot(InventoryItem.eType.Scope);
            if (slot != null)
            {
                InventoryItem scopeItem = slot.getItem(0);
                if (scopeItem != null)
                {
                    scope = scopeItem.id;
                }
            }

            GrSingleton<GrGunFactory>.instance.loadResources(item.id, finish, scope);
        }

        // Nothing queued above is loaded until this call.
        resourceMan.loadAll();
    }

    /// <summary>
    /// Camera input is handled only in Running, while gun and HUD input are always passed on.
    /// processInput calls this only while Running.
    /// </summary>
    private void processMouseInput()
    {
        switch (mState)
        {
            case eState.Running:
            {
                GrCameraManager cameraMan = GrSingleton<GrCameraManager>.getInstance();

                cameraMan.processInput();
            }
            break;
        }

        mGunManager.processInput();
        mInGameHud.processInput();
    }

    private void processTouchInput()
    {
        switch (mState)
        {
            case eState.Running:
                {
                    GrCameraManager cameraMan = GrSingleton<GrCameraManager>.getInstance();

                    cameraMan.processTouchInput();
                }
                break;
        }

        mGunManager.processTouchInput();
        mInGameHud.processTouchInput();
    }
    /// <summary>
    /// The camera stays still while Paused or in Preload and moves in every other state.
    /// </summary>
    private void updateGameCamera()
    {
        if (mState == eState.Paused || mState == eState.Preload)
        {
            return;
        }

        GrCameraManager cameraMan = GrSingleton<GrCameraManager>.getInstance();

        cameraMan.update();
    }

    /// <summary>
    /// Setting the current state again does nothing. Otherwise the old state's exit actions run
    /// first, then mState changes and mTimeInState goes to 0, then onStateChanged runs, and finally
    /// the new state's entry actions. Some actions depend on both states, such as BulletCamMode
    /// restoring speed only when going to Running.
    /// </summary>
    public void setState(eState state)
    {
        if (mState == state)
        {
            return;
        }

        switch (mState)
        {
            case eState.Preload:
                {
                    // Leaving Preload is when the loading screen closes and the mission's energy
                    // cost is charged. It happens only once, since Preload is never entered again.
                    Main.instance.dismissLoadingScreen();

                    // consume energy
                    EnergyManager energyMem = Main.instance.playerProfile.energyManager;
                    GrInGameMission missionForEnergyConsume = Main.instance.playerProfile.currentMission;

                    if (energyMem != null && missionForEnergyConsume != null)
                    {
                        // Energy is charged only when both an energy manager and a mission exist;
                        // the event reports the same amount, cast to int.
                        energyMem.consumeEnergy(missionForEnergyConsume.mission.getMissionReward().EnergyRequired);
                        if (EnergyConsumedEvent != null)
                        {
                            EnergyConsumedEvent((int)missionForEnergyConsume.mission.getMissionReward().EnergyRequired);
                        }
                    }
                }
                break;

            case eState.Finished:
                {
                    mGameTimer.resetSpeedFactor();
                }
                break;

            case eState.ScreenCapture:
                {
                    mAnimalManager.restoreAllAnimations();
                }
                break;

            case eState.Paused:
                {
                    // Leaving Paused undoes the pause. Animations and the crosshair come back, and
                    // the mission's time scale factor is restored (1 without a mission). The HUD
                    // time text resets and the level's ambient audio plays again.
                    mAnimalManager.restoreAllAnimations();
                    mGunManager.getActive().restoreAnimation();

                    mInGameHud.showCrossHair(true);

                    GrInGameMission mission = Main.instance.playerProfile.currentMission;
                    float timeScaleFactor = 1.0f;
                    if (mission != null)
                    {
                        timeScaleFactor = mission.timeScaleFactor;
                    }
                    
                    mGameTimer.setTimeScaleFactor(timeScaleFactor, 0.1f);
                    mInGameHud.resetTimeText();

                    // Restore level audio.
                    restoreLevelAudio();
                }
                break;

            // Leaving MatingCall restores the mission's time scale, returns rendering to Normal if
            // it was not Normal before the call, and re-zooms a gun that was zoomed on entry.
            case eState.MatingCall:
                {
                    GrInGameMission mission = Main.instance.playerProfile.currentMission;
                    float timeScaleFactor = 1.0f;
                    if (mission != null)
                    {
                        timeScaleFactor = mission.timeScaleFactor;
                    }

                    mGameTimer.setTimeScaleFactor(timeScaleFactor, 0.1f);

                    if (mShaderManager.getPreviousState() != GrInGameShaderManager.eRenderState.Normal)
                    {
                        mShaderManager.setState(GrInGameShaderManager.eRenderState.Normal);
                    }

                    if (mGunManager.getActive().isZoomPreviously)
                    {
                        toggleZoom();
                    }

                    // The gun and gloves are shown only when not zoomed. Because setVisible resets
                    // the gun, the gun then reloads if it was reloading or is a normal bow, and is
                    // reset otherwise.
                    mGunManager.getActive().setVisible(!mGunManager.getActive().isZoom);
                    mGunManager.setVisibilityHandGloves(!mGunManager.getActive().isZoom);

                    // let's update bullets here, calling setVisible above reset gun
                    if (mGunManager.getActive().getState() == GrGun.eState.Reload ||
                        mGunManager.getActive().getData().fireType == GrGunData.eFireType.NormalBow)
                    {
                        mGunManager.getActive().autoReload();
                    }
                    else
                    {
                        mGunManager.getActive().resetGun();
                    }
                }
                break;
            case eState.BulletCamMode:
                {
                    // Only a move to Running restores full speed, the crosshair, the gun and the
                    // time scale. A move to ScreenCapture keeps the slowed animations. The
                    // tutorial is unpaused in either case.
                    if (state == eState.Running)
                    {
                        mAnimalManager.setAllAnimationSpeed(1.0f);

                        mInGameHud.showCrossHair(true);
                        mGunManager.getActive().setVisible(!mGunManager.getActive().isZoom);
                        mGunManager.setVisibilityHandGloves(!mGunManager.getActive().isZoom);

                        float timeScaleFactor = 1.0f;
                        GrInGameMission mission = Main.instance.playerProfile.currentMission;
                        if (mission != null)
                        {
                            timeScaleFactor = mission.timeScaleFactor;
                        }

                        mGameTimer.setTimeScaleFactor(timeScaleFactor, 0.1f);
                    }
                    if (Globals.sGameMode == Globals.EGameMode.Tutorial &&
                        GrSingleton<GrTutorialManager>.instance.active &&
                        GrSingleton<GrTutorialManager>.instance.CurrentTutorial != null)
                    {
                        GrSingleton<GrTutorialManager>.instance.PauseTutorialSystem = false;
                        GrSingleton<GrTutorialManager>.instance.CurrentTutorial.HideReticle = false;
                    }
                }
                break;

            case eState.Intro:
                {
                    // Leaving Intro hands the guns to the HUD, hides the avatar and fades in from
                    // black over the intro fade time. It also clears the resource cache and adds
                    // the screenshot component to the active camera.
                    setGunToHud();
                    GrInGameMission mission = Main.instance.playerProfile.currentMission;
                    if (mAvatar != null)
                    {
                        mAvatar.setActive(false);
                    }

                    mGameCamera.fadeScreen(Color.black, Color.clear, mIntroFadeTime);

                    GrSingleton<GrResourceManager>.instance.clearAll();

					// set the filter here
                    if (mission != null)
                    {
                        // For Stampede missions, the nearest targets are computed before play
                        // begins.
                        if (mission.mission.ruleProperties.ruleSet.missionType == GrMissionManager.eMissionType.Stampede)
                        {
                            // AllTargetsAreDead is always true at this stage
                            // so it doesn't matter if we set the NearTarget filiter
                            GrSingleton<GrGameCenter>.instance.calculateNeraestTargets();
                        }
                    }

                    // Added for Screenshot functionality.
                    GrSingleton<GrCameraManager>.instance.getActive().cameraObject.AddComponent<ScreenCapture>();
                }

                break;

            case eState.Results:
                // Leaving Results destroys the results sequence and unloads assets no longer
                // referenced.
                mResults.destroy();
                Resources.UnloadUnusedAssets();
                break;
        }

        eState oldState = mState;
        mState = state;
        mTimeInState = 0;

        onStateChanged(mState);

        switch (mState)
        {
            case eState.Intro:
            {
                // Every hunt starts with end state Fail until determineEndState runs in Results or
                // Finished.
                mEndState = eEndState.Fail;
                if (mAvatar != null)
                {
                    // The avatar is placed 2 units ahead of the camera along its view direction
                    // and lowered by its height, then turned 180 degrees about its own up axis so
                    // it faces the camera.
                    Vector3 position = mGameCamera.getTransform().position -
                        new Vector3(0.0f, mAvatar.height, 0.0f) +
                        mGameCamera.getDirection() * 2.0f;

                    mAvatar.grGameObject.setPosition(position);
                    mAvatar.grGameObject.setRotation(mGameCamera.getTransform().rotation *
                        Quaternion.AngleAxis(180.0f, mAvatar.gameObject.transform.up));
                    bool is_loop = true;

                    mAvatar.playAnimation("Intro", 0, is_loop);
                    // The intro lasts the clip length plus the fade time, so a 3.5-second clip
                    // gives 4.5 seconds before updateState moves to Running.
                    mTimer = mAvatar.grGameObject.animClipLength;
                    mTimer += mIntroFadeTime;
                }
                break;
            }

            case eState.ScreenCapture:
            {
                break;
            }

            case eState.Paused:
            {
                // Pausing freezes animal and gun animations, hides the HUD and its buttons, resets
                // the timer speed and stops the ambient audio, which restoreLevelAudio restarts on
                // leaving Paused.
                mAnimalManager.pauseAllAnimations();
                mGunManager.getActive().pauseAnimation();

                mInGameHud.showCrossHair(false);
                mInGameHud.setVisible(false);
                mInGameHud.setActiveAllButtons(false);
                mGameTimer.resetSpeedFactor();
                playPauseMenuAudio();

                break;
            }
            
            case eState.BulletCamMode:
            {
                // Only a bullet camera started from Running hides the HUD, crosshair, gun and
                // gloves, and slows all animals to 0.6 of normal speed. It also pauses the
                // tutorial and hides its reticle.
                if (oldState == eState.Running)
                {
                    toggleHud();
                    mInGameHud.showCrossHair(false);
                    mGunManager.getActive().pauseAnimation();
                    mGunManager.getActive().setVisible(false);
                    mGunManager.setVisibilityHandGloves(false);

                    mAnimalManager.setAllAnimationSpeed(0.6f);

                    if (Globals.sGameMode == Globals.EGameMode.Tutorial &&
                        GrSingleton<GrTutorialManager>.instance.active &&
                        GrSingleton<GrTutorialManager>.instance.CurrentTutorial != null)
                    {
                        GrSingleton<GrTutorialManager>.instance.PauseTutorialSystem = true;
                        GrSingleton<GrTutorialManager>.instance.CurrentTutorial.HideReticle = true;
                    }
                }

                break;
            }

            case eState.Running:
            {
                // Coming from Intro, the second HUD toggle runs and the animals are initialised.
                // Stampede mode opens its first wave popup, and the mission's time scale is
                // applied.
                if (oldState == eState.Intro)
                {
                    toggleHud();
                    mInGameHud.hidePenListButtons();
                    mAnimalManager.init();

                    GrInGameMission mission = Main.instance.playerProfile.currentMission;
                    if (mission != null)
                    {
                        if (Globals.sGameMode == Globals.EGameMode.Stampede)
                        {
                            // In Stampede mode this object is taken as a Stampede to create the
                            // wave popup for the current mission.
                            Stampede stampedeInstance = this as Stampede;
                            stampedeInstance.createWavePopup(Main.instance.playerProfile.currentMission);

                        }
                        mGameTimer.setTimeScaleFactor(mission.timeScaleFactor, 0.1f);
                    }                    
                }
                else if (oldState == eState.BulletCamMode)
                {
                    toggleHud();
                    mAnimalManager.setAllAnimationSpeed(1.0f);
                }

                // Buttons stay off while a tutorial is active, and the HUD stays hidden while the
                // knife is active.
                if (!GrSingleton<GrTutorialManager>.instance.active)
                {
                    mInGameHud.setActiveAllButtons(true);
                }
                if (!mGunManager.isKnifeActive)
                {
                    mInGameHud.setVisible(true);
                }
                break;
            }

            case eState.MatingCall:
                {
                    mInGameHud.setVisible(false);
                    mInGameHud.showCrossHair(false);

                    // A zoomed, idle gun is unzoomed for the mating-call view. isZoomPreviously is
                    // set so that leaving MatingCall zooms it back.
                    if (mGunManager.getActive().isZoom && mGunManager.getActive().getState() == GrGun.eState.Idle)
                    {
                        toggleZoom();
                        mGunManager.getActive().isZoomPreviously = true;
                    }

                    mGunManager.getActive().setVisible(false);
                    mGunManager.getActive().stopAllAnimations();
                    mGunManager.setVisibilityHandGloves(false);
                    mGameTimer.resetSpeedFactor();
                    mShaderManager.setState(GrInGameShaderManager.eRenderState.Normal);
                    // Starts the 1-second fade to black; the avatar is only spawned when that fade
                    // completes.
                    startMatingCall();
                }
                break;

            case eState.Results:
                {
                    // Entering Results first pushes leaderboards and sets the end state, before
                    // teardown, so the merits, saves and notifications below all see the final
                    // result. onGameFinish then runs before onGameResults.
                    updateLeaderboardsAndAchievements();
                    determineEndState();
                    GrSingleton<GrMeritsManager>.instance.updatePlayerMerit(null, GrMeritsManager.MeritType.MissionCompletion, null);
                    GrSingleton<GrChallengeGroupManager>.instance.Update(GrMeritsManager.MeritType.MissionCompletion, null, null, null, null, 0);
                    onGameFinish();
                    onGameResults();

                    mResults.openNext();

                    // The screen turns gray unless the player died.
                    if (!player.isDead)
                    {
                        mShaderManager.setState(GrInGameShaderManager.eRenderState.Gray);
                    }

                    GrSingleton<Achievements>.instance.save();
                    GrSingleton<GrMeritsManager>.instance.save();
                    GrSingleton<GrChallengeGroupManager>.instance.save();
                    Main.instance.playerProfile.save();

                    // Adventure sends a mission-completed notification on Success and
                    // mission-failed otherwise. Stampede always reports completion, and other
                    // modes send nothing.
                    switch (Globals.sGameMode)
                    {
                        case Globals.EGameMode.Adventure:
                            {
                                if (mEndState == eEndState.Success)
                                {
                                    Main.instance.playHaven.missionCompleted();
                                }
                                else
                                {
                                    Main.instance.playHaven.missionFailed();
                                }
                            }
                            break;

                        case Globals.EGameMode.Stampede:
                            {
                                Main.instance.playHaven.stampedeCompleted();
                            }
                            break;
                    }
                }
                break;

            case eState.Finished:
            {
                PlayerProfile playerProfile = Main.instance.playerProfile;
                // Entering Finished counts the hunt, submits mission stats, logs the hunt end,
                // records the mission result and refreshes the mission list, then saves and clears
                // the cache. updateState calls exitLevel on the next update.
                determineEndState();
                playerProfile.addHunt();

                if (Main.instance.playerProfile.currentMission != null)
                {
                    Main.instance.playerProfile.currentMission.submitStats();
                }

                reportFlurryHuntEnd();
                playerProfile.onMissionFinished(playerProfile.currentMission, mEndState);
                playerProfile.missionManager.updateMissionList();
                GrSingleton<Achievements>.instance.save();
                GrSingleton<GrMeritsManager>.instance.save();
                GrSingleton<GrMeritsManager>.instance.postPercentageOfAchievementForPlayer(false);
                GrSingleton<GrChallengeGroupManager>.instance.save();
                
                playerProfile.save();
                GrSingleton<GrResourceManager>.instance.clearAll();
            }
            break;
        }
    }

    /// <summary>
    /// Replays the level's ambient sound only when the level gives a non-empty name.
    /// </summary>
    private void restoreLevelAudio()
    {
        GrLevelData levelData = GrSingleton<GrLevelManager>.instance.getCurrentLevelData();
        if (levelData != null)
        {
            string ambiance = levelData.getEnvAudio();
            if (ambiance != null && ambiance != string.Empty)
            {
                GrSingleton<GrAudioManager>.getInstance().play2d(GrAudioManager.eAudioSourceType.Environment, ambiance);
            }
        }
    }

    /// <summary>
    /// Scales each channel by the player's own setting: a volume of 0.5 with a music setting of 0.8
    /// plays music at 0.4.
    /// </summary>
    private void setLevelAudioVolume(float volume)
    {
        GrAudioManager audioMan = GrSingleton<GrAudioManager>.instance;
        audioMan.setVolume(GrAudioManager.eAudioSourceType.Music,       volume * audioMan.MusicVolume);
        audioMan.setVolume(GrAudioManager.eAudioSourceType.Environment, volume * audioMan.SFXVolume);
    }

    private void playPauseMenuAudio()
    {
        GrSingleton<GrAudioManager>.instance.stop2d(GrAudioManager.eAudioSourceType.Environment);
    }

    /// <summary>
    /// Per-frame driver. It accumulates the time in state, then runs the current state's logic,
    /// which may call setState. While a mission is unfinished, the MissionCompletion challenge
    /// update runs every frame, whatever the state.
    /// </summary>
    private void updateState(float deltaTime)
    {
        mTimeInState += deltaTime;

        GrInGameMission mission = Main.instance.playerProfile.currentMission;
        if (mission != null && !mission.isFinished)
        {
            GrSingleton<GrChallengeGroupManager>.instance.Update(GrMeritsManager.MeritType.MissionCompletion, null, null, null, null, 0);
        }

        switch (mState)
        {
            case eState.Running:
            {
                // In Running, death ends the hunt first, then a timeout; each break skips the
                // object updates on the frame a transition is made.
                if (mPlayer.isDead)
                {
                    setState(eState.Results);
                }
                else
                {
                    if (mission != null)
                    {
                        if (mission.isTimedOut)
                        {
                            setState(eState.Results);
                            break;
                        }
                        else if (Globals.sGameMode == Globals.EGameMode.Adventure)
                        {
                            // Adventure hunt missions go to Results once finished. With no active
                            // targets left and the player never attacked, they open the
                            // mating-call popup, which pauses the game.
                            if (GrMissionManager.isHunt(mission.mission.ruleProperties.ruleSet.missionType))
                            {
                                if (mission.isFinished)
                                {
                                    setState(eState.Results);
                                    break;
                                }
                                else if (mAnimalManager.getActiveTargetCount(mission) == 0 && !mPlayer.attacked)
                                {
                                    createMatingCallPopup();
                                    break;
                                }
                            }
                            else if (mission.mission.ruleProperties.ruleSet.missionType == GrMissionManager.eMissionType.FreeHunt &&
                                mAnimalManager.getActiveAnimalCount() == 0)
                            {
                                // An Adventure FreeHunt ends once no active animals remain.
                                setState(eState.Results);
                                break;
                            }

                            // Animals react to the player's current stealth against its maximum
                            // every Running frame in Adventure mode.
                            mAnimalManager.onStealthReduced(mission.playerStealth, mission.maxPlayerStealth);
                        }
                    }

                    mGameObjectMan.updateObjects(deltaTime);
                    mGunManager.updateObjects(deltaTime);
                    mAnimalManager.updateObjects(deltaTime);

                    if (GrSingleton<GrPlatform>.instance.isHighGeneration())
                    {
                        mAnimalManager.updateShadowContainer();
                    }

                    mPickUpManager.updateObjects(deltaTime);
                }
            }
            break;

            case eState.BulletCamMode:
            {
                mBulletTime.updateBulletTime();

                // The hit is settled only after the bullet camera's bullet has stopped flying. The
                // flag is cleared so bulletHit runs once, and bulletHit itself returns the game to
                // Running.
                if (mIsBulletCamHit)
                {
                    checkForBulletTap();
                    if (!mBulletTime.BulletFired)
                    {
                        bulletHit();
                        mIsBulletCamHit = false;
                    }
                }

                if (GrSingleton<GrPlatform>.instance.isHighGeneration())
                {
                    mAnimalManager.updateShadowContainer();
                }
                mAnimalManager.updateObjects(deltaTime);
            }
            break;

            case eState.MatingCall:
            {
                mGameObjectMan.updateObjects(deltaTime);
                mAnimalManager.updateObjects(deltaTime);

                // Nothing is decided while the camera is fading.
                if (!mGameCamera.isFadingScreen)
                {
                    if (mAnimalManager.isMatingActive)
                    {
                        // mTimer holds the clip length plus 0.5 from spawnAvatarForMatingCall, and
                        // the time in state includes the first 1-second fade. With a 4-second
                        // clip, the call is forced to end 5 seconds after entering MatingCall.
                        if (mTimeInState > (mTimer + 0.5f))
                        {
                            forceExitMatingCall();
                        }
                    }
                    else
                    {
                        // After the mating call ends, play resumes once the avatar, hidden by
                        // matingCallFadeEnd, no longer reports visible.
                        if (!mAvatar.grGameObject.isVisible())
                        {
                            setState(eState.Running);
                        }
                    }
                }
            }
            break;

            case eState.ScreenCapture:
            {
                // Shadows are refreshed only during the first 0.1 seconds of ScreenCapture.
                if (GrSingleton<GrPlatform>.instance.isHighGeneration() && mTimeInState < 0.1f)
                {
                    mAnimalManager.updateShadowContainer();
                }

                mBulletTime.updateScreenCapture();
            }
            break;

            case eState.Intro:
            {
                GrAvatar avatar = mAvatar;

                // With no avatar the intro ends at once. Otherwise it ends when the time in state
                // passes mTimer, the clip length plus the fade time.
                if (avatar == null || mTimeInState > mTimer)
                {
                    setState(eState.Running);

                    if (GrSingleton<GrTutorialManager>.exists())
                    {
                        GrSingleton<GrTutorialManager>.instance.PauseTutorialSystem = false;
                    }
                }
                else if (avatar.grGameObject.animClipLength > 0 &&
                    Time.deltaTime > 0.0f)
                {
                    if (GrSingleton<GrTutorialManager>.exists())
                    {
                        GrSingleton<GrTutorialManager>.instance.PauseTutorialSystem = true;
                        if (GrSingleton<GrTutorialManager>.instance.CurrentTutorial != null)
                        {
                            GrSingleton<GrTutorialManager>.instance.CurrentTutorial.showReticle(false, string.Empty);
                        }
                    }
                    // currStart is the clip length minus the clip time before this frame, and
                    // currTime is the same value plus this frame's delta. With a 3.0-second clip,
                    // a clip time of 3.01 and a delta of 0.02, they are -0.01 and 0.01, so the
                    // fade to black starts on that frame. The intro then ends after the fade time.
                    float currTime = avatar.grGameObject.animClipLength -
                        avatar.grGameObject.animClipTime + deltaTime;
                    float currStart = avatar.grGameObject.animClipLength -
                        avatar.grGameObject.animClipTime;

                    // check if half the time has passed
                    if (currStart < 0.0f && currTime >= 0.0f)
                    {
                        mGameCamera.fadeScreen(Color.clear, Color.black, mIntroFadeTime);
                    }
                }

                mAnimalManager.updateObjects(deltaTime);

                break;
            }

            case eState.Preload:
            {
                // Preload lasts until the player dismisses the loading screen; animals keep
                // updating meanwhile.
                if (Main.instance.hasPlayerDismissedLoadingScreen() == true)
                {
                    setState(eState.Intro);
                }
                mAnimalManager.updateObjects(deltaTime);
            }
            break;

            case eState.Finished:
            {
                // Finished runs this on every update until the scene load takes over.
                GrSingleton<GrTutorialManager>.instance.LoadNextScene = true;
                exitLevel();
            }
            break;

            case eState.Results:
            {
                // The results sequence advances each frame and moves the game to Finished once it
                // is done.
                mResults.update();
                if (mResults.isFinished())
                {
                    setState(eState.Finished);
                }
            }
            break;
        }
    }

    /// <summary>
    /// Go back to the front end (device dependent)
    /// </summary>
    protected virtual void exitLevel()
    {
        // A replay builds a fresh mission object from the same mission data, keeps the recommended
        // Stampede guns, and reloads the current scene. Otherwise the game returns to the front
        // end, except for a living FreeHunt player not exiting the game, who moves on to the
        // mission's random level.
        mResults.destroy();
        if (mReplayOnFinish)
        {
            replayOnFinish = false;
            List<StoreItem> gunList = Main.instance.playerProfile.currentMission.stampedeRecommandGunItems;
            Main.instance.playerProfile.currentMission = new GrInGameMission(Main.instance.playerProfile.currentMission.mission);
            Main.instance.playerProfile.currentMission.stampedeRecommandGunItems = gunList;
            Main.instance.loadScene(Main.instance.sceneName);
        }
        else
        {
            string level = Main.frontEndSceneName;
            GrInGameMission mission = Main.instance.playerProfile.currentMission;
            if (mission != null && !player.isDead &&
                !Main.instance.ExitFromGame &&
                mission.mission.ruleProperties.ruleSet.missionType == GrMissionManager.eMissionType.FreeHunt)
            {
                level = mission.randomLevel;
            }

            UIManager.instance.runInvokeCallback("GUI_LOADSCENE", level);
        }
    }

    /// <summary>
    /// Empty in the base class; the constructor calls it after mResults exists, so subclasses can
    /// add screens there.
    /// </summary>
    protected virtual void setupResultsSequence()
    {
        
    }

    /// <summary>
    /// Both handlers are registered with the GUI controller in the constructor; each ignores its
    /// argument and does nothing.
    /// </summary>
    private void onFacebookPost(string unused)
    {}

    private void onTwitterPost(string unused)
    {}

    private void destroyMatingCallBorder()
    {
        // Destroys the borders only when both exist, then nulls both fields, so repeated calls are
        // harmless.
        if (mTopBorder != null && mBottomBorder != null)
        {
            UnityEngine.Object.Destroy(mTopBorder.gameObject);
            UnityEngine.Object.Destroy(mBottomBorder.gameObject);

            mTopBorder = null;
            mBottomBorder = null;
        }
    }
    private void createMatingCallBorder()
    {
        // For UI locations part, 72dpi (scale-pixel) is one unit in world, so need convert device pixel or others to scale pixel
        // when create the ui in 3d world
        // for good trick, it need only cover x axis, so just need to make square that long above the screenWidth
        GameObject gobj = (GameObject)GameObject.Instantiate(Resources.Load("Core/GUI/Generic/UiPrefabFadeInOut"));

        
        mTopBorder = gobj.GetComponentInChildren<Sprite>();
        mTopBorder.width = Screen.width * 2;
        // The borders sit at y = 384 and y = -384 with height 160, framing the view from above and
        // below. Both end up 1400 wide because the later assignments replace the Screen.width * 2
        // values.
        gobj.transform.position = new Vector3(0, 384f, 0);
        mTopBorder.height = 160;

        gobj = (GameObject)GameObject.Instantiate(Resources.Load("Core/GUI/Generic/UiPrefabFadeInOut"));
        mBottomBorder = gobj.GetComponentInChildren<Sprite>();
        mBottomBorder.width = Screen.width * 2;
        gobj.transform.position = new Vector3(0, -384f, 0);
        mBottomBorder.height = 160;

        mTopBorder.width = 1400;
        mBottomBorder.width = 1400;

        // One 1×1 texture is created, applied and shared by both border sprites.
        Texture2D blackTexture = new Texture2D(1, 1);
        blackTexture.SetPixel(20, 0, Color.black);
        blackTexture.Apply();

        mTopBorder.SetTexture(blackTexture);
        mBottomBorder.SetTexture(blackTexture);
    }

    private void startMatingCall()
    {
        // The fade to black runs for 1 second and then calls matingCallFadeStart.
        mGameCamera.fadeScreen(Color.clear, Color.black, 1.0f, matingCallFadeStart);
    }

    private void matingCallFadeStart()
    {
        // If the mating call ended during the fade, no avatar, border or fade-in follows.
        if (mAnimalManager.isMatingActive)
        {
            spawnAvatarForMatingCall();
            createMatingCallBorder();
            mGameCamera.fadeScreen(Color.black, Color.clear, 1.0f);
        }
    }

    private void forceExitMatingCall()
    {
        // Fades to black over 1 second, and matingCallFadeEnd restores the normal view while the
        // screen is dark.
        mGameCamera.fadeScreen(Color.clear, Color.black, 1.0f, matingCallFadeEnd);
    }

    private void matingCallFadeEnd()
    {
        // Runs while the screen is black. It hides the avatar, removes the night light, resets the
        // camera, ends the animals' mating call, removes the borders and fades back in.
        // pathManager.revesePaths is then called with false.
        if (mAvatar != null)
        {
            mAvatar.setActive(false);
        }
        if (mPointLight != null)
        {
            UnityEngine.Object.Destroy(mPointLight.gameObject);
            mPointLight = null;
        }

        mGameCamera.resetCameraFromMatingCall();
        mAnimalManager.forceExitMatingCall();
        destroyMatingCallBorder();
        mGameCamera.fadeScreen(Color.black, Color.clear, 1.0f);
        pathManager.revesePaths(false);
    }

    private void spawnAvatarForMatingCall()
    {
        // Uses the same placement as the intro, 2 units ahead of the camera and turned to face it.
        // The gun and bow slots are removed so the avatar shows empty-handed.
        if (mAvatar != null)
        {
            mGameCamera.setCameraForMatingCall();

            mAvatar.setActive(true);
            Vector3 position = mGameCamera.getTransform().position -
                                new Vector3(0.0f, mAvatar.height, 0.0f) +
                                mGameCamera.getDirection() * 2.0f;
            mAvatar.grGameObject.setPosition(position);
            mAvatar.grGameObject.setRotation(mGameCamera.getTransform().rotation *
                Quaternion.AngleAxis(180.0f, mAvatar.gameObject.transform.up));

            mAvatar.removeSlot(AvatarSlot.GUN);
            mAvatar.removeSlot(AvatarSlot.BOW);

            GrLevelData levelData = GrSingleton<GrLevelManager>.instance.getCurrentLevelData();

            if (levelData.isNightLevel)
            {
                // Night levels add a point light on the camera so the avatar stays visible.
                createPointLightInMatingCall();
            }
            mAvatar.playAnimation("MatingCall");
            // mTimer becomes the clip length plus 0.5; updateState adds another 0.5 before forcing
            // the exit.
            mTimer = mAvatar.grGameObject.animClipLength + 0.5f;

            mAvatar.playSoundEffect("MatingCall");
        }
    }

    private void createPointLightInMatingCall()
    {
        // The light is created once as a child of the camera at its origin and reused on later
        // calls; each call resets it to a white point light at intensity 0.8.
        if (mPointLight == null)
        {
            GameObject lightObject = new GameObject("pointlight");
            lightObject.transform.parent        = mGameCamera.getTransform();
            lightObject.transform.localPosition = Vector3.zero;
            mPointLight                         = lightObject.AddComponent<Light>();
        }

        mPointLight.type        = LightType.Point;
        mPointLight.intensity   = 0.8f;
        mPointLight.color       = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    }

    private void createMatingCallPopup()
    {
        // Any earlier popup is destroyed and its field nulled first, so only one mating-call popup
        // exists at a time.
        PopupTimeExtend.destroyAndNull(ref mMatingCallPopup);
        mInGameHud.clearScoreCards();

        mMatingCallPopup = PopupTimeExtend.create();
        mMatingCallPopup.setup(PopupTimeExtend.Mode.MatingCall, player, Main.instance.playerProfile.currentMission);
        mMatingCallPopup.setCallback(matingCallPopupCallback);
        // Entering Paused hides the HUD and freezes animations while the popup is open. In that
        // state, the back key closes the popup and moves the game to Results.
        setState(eState.Paused);
    }

    private void matingCallPopupCallback(PopupResponse response, string identifier, string extraInfo)
    {
        GrInGameMission mission = Main.instance.playerProfile.currentMission;
        if (mission != null)
        {
            InventoryManager inventory = Main.instance.playerProfile.inventoryManager;
            InventoryItem inventoryItem = inventory.getItem("ITEM_CONSUMABLE_MATINGCALL");
            
            // Response 1 is a single time extension. It uses an owned mating-call item if any is
            // left, else pays if hard currency covers extendTimeCost, else opens the cash shop
            // with extendTime as its callback. With 30 currency and a cost of 25 it extends; with
            // 20 it opens the shop.
            if (response.response == 1)
            {
                mission.isBuyingComboPack = false;

                //use item or show inventory to buy cash
                if (inventoryItem != null && inventoryItem.quantity > 0)
                {
                    mission.extendTime();
                }
                else if (Main.instance.playerProfile.hardCurrency >= mission.extendTimeCost)
                {
                    mission.extendTime();
                }
                else
                {
                    showInventoryToBuyCash(new InGameHud.CallBackAfterBuyingCash(mission.extendTime));
                }
            }
            else if (response.response == 2)
            {
                // Response 2 is the combo pack, checked against its own cost; any other response
                // ends the hunt in Results.
                mission.isBuyingComboPack = true;

                //show inventory to buy cash
                if (Main.instance.playerProfile.hardCurrency >= mission.extendTimeCostComboPack)
                {
                    mission.extendTime();
                }
                else
                {
                    showInventoryToBuyCash(new InGameHud.CallBackAfterBuyingCash(mission.extendTime));
                }
            }
            else //exit
            {
                setState(eState.Results);
            }
        }

        // The popup is destroyed after every response, including when the cash shop was opened.
        mMatingCallPopup.destroy();
        mMatingCallPopup = null;
    }

    //
    // Getter/Setter.
    //
    public eState getState()
    {
        return mState;
    }

    #endregion

    protected GrInGameShaderManager mShaderManager;
    private GrLensFlareManager mLensFlareMan;
    protected GrGameCamera mGameCamera;

    protected GrGameObjectManager mGameObjectMan;
    protected GrAnimalManager mAnimalManager;
    protected GrGunManager mGunManager;
    /// <summary>
    /// Public field as well as the gameHUD property; destroy nulls it.
    /// </summary>
    public InGameHud mInGameHud = null;
    protected GrPathManager mPathManager;
    protected GrBulletTime mBulletTime;
    protected GrTimer mGameTimer;
    protected GrPickUpItemManager mPickUpManager;
    protected Player mPlayer;
    protected GrAvatar mAvatar = null;

    protected ResultsSequence mResults;

    /// <summary>
    /// Changed only through setState, apart from its initial Preload value set in the constructor.
    /// </summary>
    protected eState mState;
    protected eEndState mEndState = eEndState.Fail;

    /// <summary>
    /// One second, used for the fade in when Intro ends, for the fade out near the end of the intro
    /// clip, and as part of mTimer.
    /// </summary>
    private readonly float mIntroFadeTime = 1.0f;
    /// <summary>
    /// Seconds since the last state change. setState zeroes it and updateState adds each frame's
    /// delta.
    /// </summary>
    private float mTimeInState;
    /// <summary>
    /// Deadline in seconds, shared by Intro (clip length plus fade time) and MatingCall (clip
    /// length plus 0.5), and compared against mTimeInState.
    /// </summary>
    private float mTimer;

    /// <summary>
    /// Backing field for isBulletCamHit; true means the current shot is being shown by the bullet
    /// camera.
    /// </summary>
    private bool mIsBulletCamHit = false;

    /// <summary>
    /// Hit and ray of the latest shot, filled by shootBullet. The hit is reset to a default value
    /// once the shot is settled.
    /// </summary>
    private RaycastHit mRayCastInfo;
    private Ray mRay;
    /// <summary>
    /// Non-null while the mating-call popup is open; update uses this to route the back key.
    /// </summary>
    private PopupTimeExtend mMatingCallPopup = null;
    private bool mReplayOnFinish = false;
    /// <summary>
    /// Exists only after a night-level mating call and is destroyed in matingCallFadeEnd.
    /// </summary>
    private Light mPointLight = null;
    /// <summary>
    /// Top and bottom border sprites of the mating-call view, both null outside it.
    /// </summary>
    private Sprite mTopBorder = null;
    private Sprite mBottomBorder = null;
    private PlayerVisionManager mVisionManager = null;
    private GameObject mGodRayObject = null;
}
