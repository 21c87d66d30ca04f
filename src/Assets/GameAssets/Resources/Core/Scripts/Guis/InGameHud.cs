/*
 * Builds and drives the in-game heads-up display. The constructor instantiates the HUD prefab and
 * finds each on-screen button under it. It registers the button handlers with the GUI controller
 * and records every button in mOnScreenButtons and in the on-screen button info singleton.
 * onAllAssetsLoaded must run next, to build the crosshair, the score card list, the shared hover
 * label and the in-game store slots, before update is called each frame. update turns the pending
 * shot in mFired into bullets, drains the vision meter, animates labels and the crosshair, and
 * then polls keys, while visibility always flows through mIsVisible and updateVisibility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InGameHud
{
    /// <summary>
    /// Starts true, so a first setVisible(true) returns early. Every visibility path reads this
    /// flag, and updateVisibility pushes it onto the whole prefab tree.
    /// </summary>
    private bool mIsVisible = true;

    /// <summary>
    /// True while the scope view is shown. It decides which of mCrossHair and mZoomCrossHair is
    /// active, and whether the camera buttons, the weapon button and the zoom slider are shown.
    /// </summary>
    private bool mIsZoom;
    /// <summary>
    /// The current weapon, set by setActiveGun. Many per-frame and button methods dereference it,
    /// so they expect setActiveGun to have run first.
    /// </summary>
    private GrGun mGun;
    private GrGun mSecondaryGun;
    /// <summary>
    /// Receives the string commands "fire", "changeGun" and "toggleZoom". It is set by setCallbacks
    /// and invoked without a null check, so it must be set before any shot, weapon swap or zoom
    /// request.
    /// </summary>
    private MainGame.InGameHudCallback mInGameCallback;

    private BulletContainer mBulletContainer;

    private GameObject mFireButton;
    private UIButton mUIFireButton;

    private GameObject mRoot;
    private WeaponIcon mWeaponIcon;
    private GameObject mTime;
    private SpriteText mTimeSpriteText;
    /// <summary>
    /// Remaining time, in the same units as setGameTime's argument, below which the clock flashes
    /// red. It is read from the HUD_TimeFlash setting and only for missions that have a clock.
    /// </summary>
    private float mTimeToFlash;
    /// <summary>
    /// Time passed to the previous setGameTime call. It lets the flash animations start only on the
    /// frame the time crosses mTimeToFlash, not on every frame below it.
    /// </summary>
    private float mTimePrevious;

    private ZoomBarScript mZoomSlider;
    private GameObject mZoomSliderObject;
    private UIStateToggleBtn mZoomButton;

    private GameObject mLeftCameraButton;
    private GameObject mRightCameraButton;
    private CameraButton mLeftCameraButtonComponent;
    private CameraButton mRightCameraButtonComponent;

    /// <summary>
    /// Set when onPressFireButton starts a shot and cleared by update once the shot is released or
    /// sent. While it is set, further presses are ignored.
    /// </summary>
    private bool mFired;
    /// <summary>
    /// These -1 sentinels differ from any real pair such as (0, 0). The first setCompletionStatus
    /// call therefore always passes its change test and updates the label.
    /// </summary>
    private int mCompletionStatusCurrent = -1;
    private int mCompletionStatusMax = -1;

    private ToggleMeter mInventoryButton;
    private HUDStoreNew mInventory;
    /// <summary>
    /// Whether the in-game store is open. showInventory keeps it in step with the store's active
    /// state and the HUD visibility.
    /// </summary>
    private bool mShowInventory;
    private StoreItemManager mStoreItemMan;
    /// <summary>
    /// Store slots indexed by each item's hudIndex. Both arrays are sized to the store's numItems
    /// in onAllAssetsLoaded and are read by queryItemData with the slot id the store asks for.
    /// </summary>
    private BankItem[] mBankItems;
    private StoreItem[] mStoreItems;

    private Camera mRenderCamera;
    /// <summary>
    /// Every registered HUD button, keyed by its name. destroy destroys each value,
    /// setActiveAllButtons toggles their colliders and activeButton looks one up. Dictionary.Add
    /// throws on a repeated key, so each button name must be unique.
    /// </summary>
    private Dictionary<string, GameObject> mOnScreenButtons;

    private GameObject mZoomCrossHair;
    private GameObject mCrossHair;
    /// <summary>
    /// The four arms of the normal crosshair, rotated 0, 90, 180 and 270 degrees. Each arm is
    /// offset by the current radius, so the cross opens and closes with accuracy.
    /// </summary>
    private Sprite[] mCrossHairSprites;
    private Color mCrossHairColor = Color.white;
    /// <summary>
    /// Spread in HUD pixels around the crosshair centre. It is recomputed by updateCrossHair,
    /// widens the hover hit test and bounds the random shift in getAccuracyShift. A value of 0
    /// means no shift is applied.
    /// </summary>
    private float mCrossHairRadius;
    private float mCrossHairTexture;
    private float mRotateStartRadius;

    /// <summary>
    /// Tunable pixel values that feed the crosshair radius formula in updateCrossHair: the minimum
    /// and maximum breathing spread, and the extra spread while a semi-automatic gun fires.
    /// </summary>
    private GrSettingsFloat mSettingWeaponPixelAccuracyMin;
    private GrSettingsFloat mSettingWeaponPixelAccuracyMax;
    private GrSettingsFloat mSettingWeaponPixelFireAccuracy;

    private PauseMenu mPauseMenu;
    private GameObject mPenListObject;

    /// <summary>
    /// When true, the fire button's renderer is hidden and a tap or click on the scene fires
    /// instead. toggleFireButton flips it together with that renderer.
    /// </summary>
    private bool mIsTapToFire = false;
    private GameObject mPauseButton;
    private GameObject mGunButton;

    private UIStateToggleBtn mXRayButton;
    private ToggleMeter mXRayMeter;

    private bool mShowDebugAnimalText = false;
    private bool mShowStealthInfo = false;

    private HoverTextContainer mHoverTextContainer;
    private GrAnimal mHoverAnimal;

    private PopupConfirmation mPopup;
    private PopupConfirmation mPopup_Xray;

    /// <summary>
    /// Set once the player has dismissed the store hint popup, either by the back key or by its
    /// callback. After that, declining a refill just resumes play without another hint.
    /// </summary>
    private bool mSecondXrayPopUpIsActivated = false;

    /// <summary>
    /// Per-animal friend name tags created by addHoverText. updateFriendsHoverText drops entries
    /// whose animal or container is gone.
    /// </summary>
    private List<HoverTextContainer> mHoverContainerList;
    /// <summary>
    /// Floating score cards. The list is null until onAllAssetsLoaded creates it, and addScoreCard
    /// relies on that.
    /// </summary>
    private List<GrScoreCard> mScoreCardList;

    private StampedeScoreContainer mPlayerScore;
    private StampedeScoreContainer mTopScore;
    private StampedeScoreContainer mBottomScore;

    private List<StampedeScore> mStampedeScores;
    /// <summary>
    /// Id used to find the local player's row in mStampedeScores. It is "Player" unless the
    /// leaderboard service supplies one.
    /// </summary>
    private string mPlayerId;

    public delegate bool CallBackAfterBuyingCash(bool b);
    /// <summary>
    /// Follow-up for a cash purchase made from the store while it is restricted to hard currency.
    /// It is called with true after a successful purchase and with false when the store is closed
    /// instead. Returning true lets the store close.
    /// </summary>
    private CallBackAfterBuyingCash mAfterBuyingCallBack;

    private Collider[] mBulletContainerCollider;
    private MeshRenderer[] mBulletContainerRenderer;
    private MeshRenderer[] mXRayRenderer;
    private Renderer mCameraLeftButtonRenderer;
    private Renderer mCameraRightButtonRenderer;
    private Collider mCameraLeftButtonCollider;
    private Collider mCameraRightButtonCollider;

    private UISprite mCompletionStatus;

    private bool mPlayerHighestScoreModified;

    /// <summary>
    /// Body-part precision types under the crosshair. The animal's hit check fills this list in
    /// doRaycast, and it is used for the green crosshair and the damage preview.
    /// </summary>
    private List<GrMissionManager.ePrecision> mHoverPrecisionList;

    private float mShootBulletTime = 0.0f;

    private ToggleMeter mComboMeter;
    /// <summary>
    /// Seconds since the last kill of the current streak. queryComboTime compares it with the
    /// rule's combo window.
    /// </summary>
    private float mComboTimer = 0.0f;
    private GameObject mPinDistances;
    /// <summary>
    /// The five distance labels created by showBowDistances. update fades their alpha while a
    /// normal bow stays drawn.
    /// </summary>
    private SpriteText[] mPinDistanceText;

    private SpriteText mAttackText;
    private SimpleSprite mAttackSwipeSprite;

    private GrGPSArrow mGPSArrow;
    /// <summary>
    /// Seconds since the player last hovered a target animal. The GPS arrow appears once this
    /// passes the gps_arrow_time setting.
    /// </summary>
    private float mGPSArrowTimer;
    private GrSettingsFloat mGPSArrowTime;

    //Attack Border
    private SimpleSprite mAttackSprite;
    /// <summary>
    /// Width part of the hit image path in setNextAttackImage. It stays 1024 unless
    /// createAttackSprite falls back to the last prefab, which sets it to 2048.
    /// </summary>
    private int mAttakSpriteWidth = 1024;
    private Color mAttackSpirteColor;
    /// <summary>
    /// Direction of the attack border pulse in updateAttackBorder. showAttackBorder(false) resets
    /// it, so the next show fades in from transparent.
    /// </summary>
    private bool mIsAttackFadingIn = true;

    /// <summary>
    /// Builds the HUD from prefabs. The crosshair and store data are added later by
    /// onAllAssetsLoaded, which must run before update.
    /// </summary>
    public InGameHud()
    {
        // The GUI controller routes each callback type to the matching handler below. A prefab
        // button triggers these methods through its callback type.
        var manager = GrGuiController.instance;
        manager.registerCallback(GrGuiController.eCallback.Fire,
                                 new GrGuiController.Callback(onPressFireButton));
        manager.registerCallback(GrGuiController.eCallback.Zoom,
                                 new GrGuiController.Callback(onPressZoomButton));
        manager.registerCallback(GrGuiController.eCallback.Reload,
                                 new GrGuiController.Callback(onPressReloadButton));
        manager.registerCallback(GrGuiController.eCallback.Pause,
                                 new GrGuiController.Callback(onPressPauseButton));
        manager.registerCallback(GrGuiController.eCallback.ChangeWeapon,
                                 new GrGuiController.Callback(onPressGunButton));
        manager.registerCallback(GrGuiController.eCallback.ChangeCamera,
                                 new GrGuiController.Callback(onPressChangeCamera));
        manager.registerCallback(GrGuiController.eCallback.RenderMode,
                                 new GrGuiController.Callback(changeRenderMode));
        manager.registerCallback(GrGuiController.eCallback.Inventory,
                                 new GrGuiController.Callback(onGuiInventory));
        manager.registerCallback(GrGuiController.eCallback.ShowChallenge,
                                 new GrGuiController.Callback(onGuiShowChallenge));

        // Must exist before any button is added below.
        mOnScreenButtons = new Dictionary<string, GameObject>();
        mSettingWeaponPixelAccuracyMin = Main.instance.settings.getFloat("WeaponPixelAccuracyMin");
        mSettingWeaponPixelAccuracyMax = Main.instance.settings.getFloat("WeaponPixelAccuracyMax");
        mSettingWeaponPixelFireAccuracy = Main.instance.settings.getFloat("WeaponPixelFireAccuracy");
        // Read once here; toggleFireButton can flip it later.
        mIsTapToFire = Main.instance.settings.getBool("TapToFire").value;

        // Root of all HUD elements. destroy and updateVisibility act on this tree as a whole.
        mRoot = safeInstantiate("Core/Prefabs/HudRoot");

        // Needed before the crosshair, the hover labels and the score cards convert screen
        // positions into this camera's space.
        findRenderCamera("Camera2d");

        mPauseButton = GrUnity.findChildRecursively(mRoot, "ButtonPause");
        // Each button is recorded twice. mOnScreenButtons is used for enabling and destroying, and
        // the on-screen button info singleton gets the button's position and size.
        mOnScreenButtons.Add(mPauseButton.GetComponent<UIButton>().name, mPauseButton);
        GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(
            mPauseButton.GetComponent<UIButton>().name, mPauseButton.transform.position,
            mPauseButton.GetComponent<UIButton>().width,
            mPauseButton.GetComponent<UIButton>().height, mPauseButton);

        var xrayButton = GrUnity.findChildRecursively(mRoot, "ButtonXray");
        mXRayButton = xrayButton.GetComponent<UIStateToggleBtn>();
        mXRayRenderer = xrayButton.GetComponentsInChildren<MeshRenderer>();
        mOnScreenButtons.Add(mXRayButton.name, xrayButton);
        GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(
            xrayButton.name, xrayButton.transform.position, 
            mXRayButton.width, mXRayButton.height, xrayButton);
        // The label depends on whether the current level is a night level.
        setXRayButtonText(xrayButton);

        mGunButton = GrUnity.findChildRecursively(mRoot, "ButtonWeapon");
        mOnScreenButtons.Add(mGunButton.GetComponent<UIButton>().name, mGunButton);
        GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(
            mGunButton.GetComponent<UIButton>().name, mGunButton.transform.position, 
            mGunButton.GetComponent<UIButton>().width, 
            mGunButton.GetComponent<UIButton>().height, mGunButton);

        mXRayMeter = mXRayButton.GetComponent<ToggleMeter>();
        if (mXRayMeter != null)
        {
            // The meter pulls its fill from the vision manager through this delegate.
            mXRayMeter.percentageQuery = new ToggleMeter.PercentageQuery(queryXRayPercentage);
        }

        var bulletContainer = GrUnity.findChildRecursively(mRoot, "BulletContainer");
        // Cached so updateVisibility can show or hide the ammo display, and block touches on it,
        // without searching again.
        mBulletContainerRenderer = bulletContainer.GetComponentsInChildren<MeshRenderer>();
        mBulletContainerCollider = bulletContainer.GetComponentsInChildren<Collider>();

        if (bulletContainer != null)
        {
            mBulletContainer = bulletContainer.GetComponent<BulletContainer>();
            mOnScreenButtons.Add(mBulletContainer.GetComponent<UIButton>().name, bulletContainer);
            GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(
                mBulletContainer.GetComponent<UIButton>().name,
                mBulletContainer.transform.position,
                mBulletContainer.GetComponent<UIButton>().width,
                mBulletContainer.GetComponent<UIButton>().height,
                mBulletContainer.GetComponent<UIButton>().gameObject);
        }

        mFireButton = GrUnity.findChildRecursively(mRoot, "ButtonFire");
        mUIFireButton = mFireButton.GetComponent<UIButton>();
        mOnScreenButtons.Add(mUIFireButton.name, mFireButton);
        GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(
            mUIFireButton.name, mFireButton.transform.position,
            mUIFireButton.width, mUIFireButton.height, mUIFireButton.gameObject);

        var comboHud = GrUnity.findChildRecursively(mRoot, "ComboHud");
        if (comboHud != null)
        {
            mComboMeter = comboHud.GetComponent<ToggleMeter>();
            // The combo meter's fill is the time left in the combo window.
            mComboMeter.percentageQuery = new ToggleMeter.PercentageQuery(queryComboTime);
        }

        // Tap-to-fire hides only the fire button's renderer; its collider and callbacks are
        // untouched here.
        if (mIsTapToFire)
        {
            mFireButton.renderer.enabled = false;
        }

        mZoomSliderObject = GrUnity.findChildRecursively(mRoot, "ZoomRoot");
        if (mZoomSliderObject != null)
        {
            mZoomSlider = mZoomSliderObject.GetComponentInChildren<ZoomBarScript>();
            // Starts hidden. toggleZoom shows it only while zoomed with a non-bow weapon.
            mZoomSliderObject.SetActiveRecursively(false);
            mZoomSlider.onZoomChanged = new ZoomBarScript.OnZoomChanged(onChangeZoom);
            // Initial range only; setActiveGun replaces the maximum with the scope's display zoom.
            mZoomSlider.zoomMin = 1.0f;
            mZoomSlider.zoomMax = 32.0f;
            mZoomSlider.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            // The knob's name is the key, but the entry maps it to the whole slider root, so
            // destroy removes the full slider.
            mOnScreenButtons.Add(
                mZoomSlider.zoomKnob.name,
                mZoomSliderObject);
            GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(
                mZoomSlider.zoomKnob.name,
                mZoomSlider.zoomKnob.transform.position,
                0, 0, mZoomSlider.zoomKnob.gameObject);
        }

        var zoomButton = GrUnity.findChildRecursively(mRoot, "ButtonZoom");
        if (zoomButton != null)
        {
            mZoomButton = zoomButton.GetComponent<UIStateToggleBtn>();
            mOnScreenButtons.Add(
                zoomButton.name,
                zoomButton);
            GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(
                zoomButton.name, zoomButton.transform.position,
                zoomButton.GetComponentInChildren<UIStateToggleBtn>().width, 
                zoomButton.GetComponentInChildren<UIStateToggleBtn>().width, zoomButton);
        }
        
        if (mGunButton != null)
        {
            mWeaponIcon = mGunButton.GetComponent<WeaponIcon>();
        }

        // The mission type decides which optional parts are built. Every type except free hunt
        // gets the clock, stampede gets the friends' score list, and hunt types get the GPS arrow.
        GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
        if (currentMission != null)
        {
            if (currentMission.missionType != GrMissionManager.eMissionType.FreeHunt)
            {
                mTime = GrUnity.getChildObjectByName(mRoot, "Time");
                mTimeSpriteText = mTime.GetComponentInChildren<SpriteText>();
                mTimeToFlash = Main.instance.settings.getFloat("HUD_TimeFlash").value;
            }

            if (currentMission.missionType == GrMissionManager.eMissionType.Stampede)
            {
                populateFriendsStampedeScores();
            }
        }

        mLeftCameraButton = GrUnity.findChildRecursively(mRoot, "ButtonCameraLeft");
        mRightCameraButton = GrUnity.findChildRecursively(mRoot, "ButtonCameraRight");

        mLeftCameraButtonComponent = mLeftCameraButton.GetComponent<CameraButton>();
        mRightCameraButtonComponent = mRightCameraButton.GetComponent<CameraButton>();

        mCameraLeftButtonRenderer = mLeftCameraButton.GetComponentInChildren<Renderer>();
        mCameraRightButtonRenderer = mRightCameraButton.GetComponentInChildren<Renderer>();
        mCameraLeftButtonCollider = mLeftCameraButton.GetComponentInChildren<Collider>();
        mCameraRightButtonCollider = mRightCameraButton.GetComponentInChildren<Collider>();

        mOnScreenButtons.Add(mLeftCameraButton.GetComponent<UIButton>().name, mLeftCameraButton);
        GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(
            mLeftCameraButton.GetComponent<UIButton>().name, mLeftCameraButton.transform.position,
            mLeftCameraButton.GetComponent<UIButton>().width,
            mLeftCameraButton.GetComponent<UIButton>().height, mLeftCameraButton);
        mOnScreenButtons.Add(mRightCameraButton.GetComponent<UIButton>().name, mRightCameraButton);
        GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(
            mRightCameraButton.GetComponent<UIButton>().name, mRightCameraButton.transform.position,
            mRightCameraButton.GetComponent<UIButton>().width,
            mRightCameraButton.GetComponent<UIButton>().height, mRightCameraButton);

        var inventoryButton = GrUnity.findChildRecursively(mRoot, "ButtonConsumable");
        if (inventoryButton != null)
        {
            mInventoryButton = inventoryButton.GetComponent<ToggleMeter>();
            mOnScreenButtons.Add(mInventoryButton.name, inventoryButton);
            GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(
                mInventoryButton.name, mInventoryButton.transform.position,
                inventoryButton.GetComponent<UIButton>().width,
                inventoryButton.GetComponent<UIButton>().height,
                mInventoryButton.gameObject);
        }

        var store = safeInstantiate("Core/Prefabs/InGameStoreRoot");
        // The store is its own root, not a child of mRoot, which is why destroy destroys it
        // separately.
        mInventory = store.GetComponent<HUDStoreNew>();

        mHoverPrecisionList = new List<GrMissionManager.ePrecision>();
        
        var completecountStatus = GrUnity.findChildRecursively(mRoot, "Requirments");
        if (completecountStatus != null)
        {
            mCompletionStatus = completecountStatus.GetComponent<UISprite>();
            // With a total of 0 this hides the requirement label. The -1 sentinels make sure the
            // call is not skipped as unchanged.
            setCompletionStatus(0, 0);
        }

        if (GrGuiController.exists())
        {
            GrGuiController.instance.registerCallback(GrGuiController.eCallback.FEBank,
                                                        new GrGuiController.Callback(onFEBank));
        }
        // Two config files feed the same manager through onDataLoaded. These loads are
        // asynchronous, and onAllAssetsLoaded later reads the items they produced.
        mStoreItemMan = new StoreItemManager();
        BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath("Store/HUDConsumableItems.xml"), mStoreItemMan.onDataLoaded);
        BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath("Store/OnSale.xml"), mStoreItemMan.onDataLoaded);
        
        mPlayerHighestScoreModified = false;
        if (currentMission != null && GrMissionManager.isHunt(currentMission.missionType))
        {
            // The arrow stays hidden until update decides a hint is due.
            mGPSArrow = new GrGPSArrow();
            mGPSArrow.setObjectsParent(mRoot);
            mGPSArrowTime = Main.instance.settings.getFloat("gps_arrow_time");
            mGPSArrowTimer = 0;
            mGPSArrow.setActive(false);
        }
        
        if (Globals.sGameMode == Globals.EGameMode.Adventure)
        {
            // The attack border exists only in this mode; showAttackBorder and updateAttackBorder
            // check it for null.
            createAttackSprite();    
        }
    }

    /// <summary>
    /// Raised by updateVisibility with the new visibility, and by toggleZoom with true.
    /// </summary>
    public delegate void OnVisibilityChanged(bool visible);
    public event OnVisibilityChanged visibilityChangedEvent;

    /// <summary>
    /// Raised by setActiveAllButtons after the button colliders are switched.
    /// </summary>
    public delegate void OnActiveChanged(bool active);
    public event OnActiveChanged activeChangedEvent;

    /// <summary>
    /// Tears down every HUD object and nulls each field, so a repeated call finds nothing left to
    /// destroy. Unity destroys objects at the end of the frame, so destroying children before their
    /// parent in the same call does no harm. Score cards go through their own destroy method
    /// because they are GrScoreCard objects, not GameObjects held here.
    /// </summary>
    public void destroy()
    {
        if (mFireButton != null)
        {
            UnityEngine.Object.Destroy(mFireButton);
        }
        mFireButton = null;

        if (mTime != null)
        {
            UnityEngine.Object.Destroy(mTime);
        }
        mTime = null;

        if (mZoomSliderObject != null)
        {
            UnityEngine.Object.Destroy(mZoomSliderObject);
        }
        mZoomSliderObject = null;

        if (mLeftCameraButton != null)
        {
            UnityEngine.Object.Destroy(mLeftCameraButton);
        }
        mLeftCameraButton = null;

        if (mRightCameraButton != null)
        {
            UnityEngine.Object.Destroy(mRightCameraButton);
        }
        mRightCameraButton = null;

        if (mOnScreenButtons != null)
        {
            Debug.Log("Total On Screen Buttons :" + mOnScreenButtons.Count);
            foreach (KeyValuePair<string, GameObject> kvp in mOnScreenButtons)
            {
                if (kvp.Value != null)
                {
                    UnityEngine.Object.Destroy(kvp.Value);
                    Debug.Log(kvp.Key + " is destroyed ");
                }
            }
            mOnScreenButtons.Clear();
            mOnScreenButtons = null;
        }

        if (mZoomCrossHair != null)
        {
            UnityEngine.Object.Destroy(mZoomCrossHair);
        }
        mZoomCrossHair = null;

        if (mCrossHair != null)
        {
            UnityEngine.Object.Destroy(mCrossHair);
        }
        mCrossHair = null;

        if (mPenListObject != null)
        {
            UnityEngine.Object.Destroy(mPenListObject);
        }
        mPenListObject = null;

        if (mPauseButton != null)
        {
            UnityEngine.Object.Destroy(mPauseButton);
        }
        mPauseButton = null;

        if (mGunButton != null)
        {
            UnityEngine.Object.Destroy(mGunButton);
        }
        mGunButton = null;

        if (mBulletContainerCollider != null)
        {
            for (int i = 0; i < mBulletContainerCollider.Length; i++)
            {
                UnityEngine.Object.Destroy(mBulletContainerCollider[i]);
            }
            mBulletContainerCollider = null;
        }

        // Renderers are only dropped here, not destroyed; they belong to children of mRoot and go
        // with it below.
        mBulletContainerRenderer = null;

        mXRayRenderer = null;

        mCameraLeftButtonRenderer = null;
        mCameraRightButtonRenderer = null;

        if (mCameraLeftButtonCollider != null)
        {
            UnityEngine.Object.Destroy(mCameraLeftButtonCollider);
        }
        mCameraLeftButtonCollider = null;

        if (mCameraRightButtonCollider != null)
        {
            UnityEngine.Object.Destroy(mCameraRightButtonCollider);
        }
        mCameraRightButtonCollider = null;

        // Destroying the root takes every remaining child with it, including the crosshair, hover
        // labels and pin labels parented to it.
        if (mRoot != null)
        {
            UnityEngine.Object.Destroy(mRoot);
            mRoot = null;
        }

        // The store was instantiated outside mRoot, so it needs its own Destroy.
        if (mInventory != null)
        {
            GameObject.Destroy(mInventory.gameObject);
        }

        if (mScoreCardList != null)
        {
            foreach (GrScoreCard scoreCard in mScoreCardList)
            {
                scoreCard.destroy();
            }
            mScoreCardList.Clear();
            mScoreCardList = null;
        }
        mInventory = null;
    }

    /// <summary>
    /// Second stage of setup. It fills the store slot arrays, wires the store's query, buy and use
    /// delegates, and starts the store closed. It then creates the score card list, the crosshair
    /// and the single hover label that the hover updates move between animals.
    /// </summary>
    public void onAllAssetsLoaded()
    {
        PlayerProfile playerProfile = Main.instance.playerProfile;

        if (mInventory != null)
        {
            // One slot per store position. initConsumables and initBankItems fill the slots by
            // hudIndex and leave unmatched slots null, which queryItemData treats as empty.
            mStoreItems = new StoreItem[mInventory.numItems];
            mBankItems = new BankItem[mInventory.numItems];

            mStoreItemMan.applyDelegateToItemType(
                        InventoryItem.eType.Consumable, new StoreItemManager.Delegate(initConsumables));

            Main.instance.purchaseManager.applyOnlineInformation();
    
            Main.instance.purchaseManager.bankItemManager.applyDelegateToItems(new BankItemManager.Delegate(initBankItems));

            mInventory.queryItemData = new HUDStoreNew.QueryItemData(queryItemData);
            mInventory.buyItemCallback = new HUDStoreNew.BuyItem(storeBuy);
            mInventory.useItemCallback = new HUDStoreNew.UseItem(storeUse);

            mShowInventory = false;
            // The store always starts closed, which also hides the top bar.
            setInventoryActiveRecursively(mShowInventory);
        }

        mScoreCardList = new List<GrScoreCard>();
        // The crosshair is parented to mRoot, so mRoot must exist here. updateCrossHair,
        // showCrossHair and toggleZoom use what this builds.
        addCrosshair();
        mHoverContainerList = new List<HoverTextContainer>();
        GameObject healthBar = safeInstantiate("Core/GUI/Generic/uiPrefabAnimalHealth");
        if (healthBar != null)
        {
            healthBar.transform.parent = mRoot.transform;
            // This one label is shared by every animal that does not show a friend's name. It has
            // no animal until a hover update picks one.
            mHoverTextContainer = new HoverTextContainer(healthBar, null);
            mHoverTextContainer.setActive(false);
        }
    }

    /// <summary>
    /// Loads a prefab from Resources and instantiates it. It returns null for an empty path or a
    /// missing resource, and a missing resource also logs a console warning. Callers that use the
    /// result without a check rely on the prefab being present.
    /// </summary>
    private GameObject safeInstantiate(string path)
    {
        if (!string.IsNullOrEmpty(path))
        {
            UnityEngine.Object newObject = Resources.Load(path);
            if (newObject != null)
            {
                return UnityEngine.Object.Instantiate(newObject) as GameObject;
            }
            else
            {
                GrSingleton<GrConsole>.instance.addMessage(
                    GrConsole.eType.Warning, "Instantiate failed: " + path);
            }
        }
        return null;
    }

    /// <summary>
    /// Shows the remaining time as minutes, seconds and hundredths. It plays the red flash when the
    /// time drops below mTimeToFlash and the white idle animation when it rises back above it. It
    /// does nothing when the clock was not built for this mission or its text is inactive.
    /// </summary>
    public void setGameTime(float time)
    {
        if (mTime == null || mTimeSpriteText == null || !mTimeSpriteText.gameObject.active)
        {
            return;
        }

        // For 75.34 the span is 75340 ms, shown as 1:15.34. Only the Minutes component is used, so
        // any whole hours are not displayed.
        TimeSpan timeSpan = new TimeSpan(0, 0, 0, 0, (int)(time * 1000.0f));
        mTimeSpriteText.Text = string.Format("{0:0}:{1:00}.{2:00}", timeSpan.Minutes,
            timeSpan.Seconds, timeSpan.Milliseconds / 10);

        // Edge test against the previous frame. With a threshold of 10, going from 10.02 to 9.98
        // starts the flash once, and later frames below 10 play nothing.
        if (time < mTimeToFlash && mTimePrevious >= mTimeToFlash)
        {
            var animation = mTime.GetComponentInChildren<Animation>();
            if (animation != null)
            {
                animation.Play("HUDRedFlash");
            }
        }
        else if (time > mTimeToFlash && mTimePrevious <= mTimeToFlash)
        {
            var animation = mTime.GetComponentInChildren<Animation>();
            if (animation != null)
            {
                animation.Play("HUDWhiteIdle");
            }
        }

        mTimePrevious = time;
    }

    /// <summary>
    /// Stops the clock animation and sets the previous time to the threshold itself. The next
    /// setGameTime then plays the red flash if the time is below the threshold, or the white idle
    /// animation if it is above.
    /// </summary>
    public void resetTimeText()
    {
        if (mTime == null)
        {
            return;
        }

        mTimePrevious = mTimeToFlash;

        var animation = mTime.GetComponentInChildren<Animation>();
        if (animation != null)
        {
            animation.Stop();
        }
    }
    
    /// <summary>
    /// Creates a friend name tag for one animal. The tag holds the friend's name trimmed to fit,
    /// shown in yellow, and a health bar at the animal's current health. The tag starts hidden
    /// until updateFriendsHoverText shows it, and the animal is given the container object, which
    /// deleteHoverText matches on.
    /// </summary>
    public void addHoverText(GrAnimal animal)
    {
        var newObject = UnityEngine.Object.Instantiate(Resources.Load("Core/GUI/Generic/uiPrefabAnimalHealth")) as GameObject;
        if (newObject != null)
        {
            GrUnity.addChild(mRoot, newObject);
            HoverTextContainer hoverContainer = new HoverTextContainer(newObject, animal);
            GrEzGui.setText(hoverContainer.name.gameObject, string.Format("{0}", getScoreNameByLength(animal.friendName, hoverContainer.name)));
            hoverContainer.name.SetColor(Color.yellow);
            hoverContainer.deltaBar.Value = animal.healthPercentage;
            hoverContainer.setActive(false);
            animal.hoverTextContainer = hoverContainer.container;
            mHoverContainerList.Add(hoverContainer);
        }
    }

    /// <summary>
    /// Places the card at the screen centre, which the overload below turns into an offset of zero.
    /// </summary>
    public GrScoreCard addScoreCard(int score, string status, GrScoreCard.eType type)
    {
        return addScoreCard(score, status, type, new Vector3(Screen.width / 2, Screen.height / 2, 0));
    }

    /// <summary>
    /// Creates a floating score card near a point given in screen pixels. The point is first made
    /// relative to the screen centre. Cards are nudged right past earlier cards, while energy and
    /// cash cards are raised instead. mScoreCardList must exist, so this needs onAllAssetsLoaded to
    /// have run.
    /// </summary>
    public GrScoreCard addScoreCard(int score, string status, GrScoreCard.eType type, Vector3 screenPosition)
    {
        GrScoreCard scoreCard = new GrScoreCard(mRenderCamera);

        screenPosition.x -= Screen.width / 2;
        screenPosition.y -= Screen.height / 2;

        Vector3 deltaPosition = Vector3.zero;
        // Each existing card whose y minus the new y is under 30 pushes the new card 85 to the
        // right; two such cards give an offset of 170.
        if (mScoreCardList != null && mScoreCardList.Count > 0)
        {
            for (int i = 0; i < mScoreCardList.Count; i++)
            {
                if (mScoreCardList[i].position.y - screenPosition.y < 30.0f)
                {
                    deltaPosition.x += 85;
                }
            }
        }
        // Energy and cash cards drop the sideways shift and are placed 50 above the point, plus
        // any height already added.
        if (type == GrScoreCard.eType.Energy || type == GrScoreCard.eType.Cash)
        {
            deltaPosition.x = 0;
            deltaPosition.y += 50;
        }
        scoreCard.setScore(score, type);
        scoreCard.setStatus(status);
        scoreCard.setScreenPositionForScoreCard(screenPosition + deltaPosition);

        mScoreCardList.Add(scoreCard);
        return scoreCard;
    }

    /// <summary>
    /// Scales the gun's ammo down by its bulletCountRatio, rounding up. For example, 30 rounds with
    /// a ratio of 3 give 10 slots, and 7 loaded rounds give ceil(2.33) = 3 filled. The assert
    /// expects the scaled total to stay within 15, and mGun must be set.
    /// </summary>
    public void addBullets()
    {
        if (mBulletContainer != null)
        {
            var totalBulletsCount = (int)Mathf.Ceil((mGun.totalBulletCount / (float)mGun.getData().bulletCountRatio));
            var bulletsCount = (int)Mathf.Ceil((mGun.bulletCount / (float)mGun.getData().bulletCountRatio));
            GrDebug.assert(totalBulletsCount <= 15, " Bullet count after ratio should be less then 15 for now");
            mBulletContainer.setMaxAmmo(totalBulletsCount);
            mBulletContainer.setBulletCount(bulletsCount);
        }
    }

    /// <summary>
    /// Flips the fire button's renderer and keeps mIsTapToFire as its inverse, so a hidden button
    /// always means tapping the scene fires.
    /// </summary>
    public void toggleFireButton()
    {
        if (mFireButton != null)
        {
            mFireButton.renderer.enabled = !mFireButton.renderer.enabled;
            mIsTapToFire = !mFireButton.renderer.enabled;
        }
    }

    /// <summary>
    /// Refreshes the store's items when the app returns to the foreground with the store open.
    /// </summary>
    public void onApplicationForeground()
    {
        if (mShowInventory)
        {
            mInventory.refreshItems();
        }
    }

    /// <summary>
    /// Ends the HUD for a finished game. It hides the crosshair and the HUD, destroys the score
    /// cards, and then tears everything down with destroy, which also nulls the emptied list.
    /// </summary>
    public void setFinished()
    {
        showCrossHair(false);
        setVisible(false);

        if (mScoreCardList != null)
        {
            foreach (GrScoreCard scoreCard in mScoreCardList)
            {
                scoreCard.destroy();
            }
            mScoreCardList.Clear();
        }
        destroy();
    }

    /// <summary>
    /// Changes visibility only when the value differs. If a shot is pending, it is dropped for
    /// bows, and for semi-automatic guns only when the HUD is being shown. A normal bow also has
    /// its draw reset.
    /// </summary>
    public void setVisible(bool value)
    {
        if (value == mIsVisible)
        {
            return;
        }

        if (mFired)
        {
            if (mGun.getData().type == GrGunData.eGunType.Bow ||
                (mGun.getData().fireType == GrGunData.eFireType.SemiAutomatic && value))
            {
                mFired = false;

                if (mGun.getData().fireType == GrGunData.eFireType.NormalBow)
                {
                    mGun.resetGun();
                }
            }
        }

        mIsVisible = value;
        updateVisibility();
    }

    /// <summary>
    /// Flips visibility without the pending-shot handling of setVisible.
    /// </summary>
    public void toggleVisibility()
    {
        mIsVisible = !mIsVisible;
        updateVisibility();
    }

    /// <summary>
    /// Showing creates the swipe prompt once, fully transparent; update then raises its alpha by 15
    /// per second, so it is opaque after about 0.07 s. Hiding destroys the prompt, and showing it
    /// again builds a new one.
    /// </summary>
    public void showAttackText(bool show)
    {
        if (show)
        {
            if (mAttackText == null)
            {
                GameObject obj = safeInstantiate("Core/GUI/Generic/UiPrefabSlash");
                mAttackText = obj.GetComponent<SpriteText>();
                mAttackText.Color = Color.white;
                Color c = Color.white;
                c.a = 0.0f;
                mAttackText.Color = c;
                mAttackText.Text = GrUtils.getLocalizedString("core:attack_swipe");
                mAttackSwipeSprite = obj.GetComponentInChildren<SimpleSprite>();
                mAttackSwipeSprite.Color = c;
            }
        }
        else
        {
            if (mAttackText != null)
            {
                GameObject.Destroy(mAttackText.gameObject);
                mAttackText = null;
            }
        }
    }

    /// <summary>
    /// Semi-automatic guns redraw the ammo display from the gun's current counts through
    /// addBullets. Other guns remove one icon with the container's fire.
    /// </summary>
    public void removeBullet()
    {
        if (mBulletContainer != null)
        {
            if (mGun.getData().fireType == GrGunData.eFireType.SemiAutomatic)
            {
                addBullets();
            }
            else
            {
                mBulletContainer.fire();
            }
        }
    }

    /// <summary>
    /// Per-frame HUD update, which expects the current game mode to be a MainGame. It first
    /// advances the pending shot. It then updates the vision meter, clock, attack border, score
    /// cards, debug text, hover labels, combo meter, GPS arrow, crosshair, camera buttons and
    /// completion label, and ends with key handling.
    /// </summary>
    public void update(float deltaTime, float gameTime)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        // Left Control acts as a keyboard fire button, but only while the fire button's collider
        // is enabled, the same condition a touch on the button would need.
        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            var cFireButton = mFireButton.GetComponentInChildren<Collider>();
            if (cFireButton != null && cFireButton.enabled)
            {
                // simulate pressing the fire button
                onPressFireButton("fire");
            }
        }

        // While a shot is pending and the knife is not in use, the gun's fire type decides when
        // the bullet is actually sent.
        if (mGun != null && mFired && !game.getGunManager().isKnifeActive)
        {
            GrGunData.eFireType type = mGun.getData().fireType;
            // Single-shot and crossbow guns fire once. The bullet goes out when the fire animation
            // reaches the gun's fireDelay, and then the pending shot ends.
            if (type == GrGunData.eFireType.SingleShot || type == GrGunData.eFireType.CrossBow)
            {
                if (mGun.animTime >= mGun.getData().fireDelay)
                {
                    shootBullet();
                    mFired = false;
                }
            }
            else
            {
                // For every other fire type, the shot lasts while the trigger is held. It ends
                // when play stops, the magazine is empty, Left Control is released, or, on the
                // iPhone and Android players, the fire button returns to its NORMAL state.
                if (game.getState() != MainGame.eState.Running)
                {
                    mFired = false;
                }
                else if (mGun.bulletCount == 0)
                {
                    mFired = false;
                }

                if (Input.GetKeyUp(KeyCode.LeftControl))
                {
                    mFired = false;
                }

                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
                {
                    if (mUIFireButton.controlState == UIButton.CONTROL_STATE.NORMAL)
                    {
                        mFired = false;
                    }
                }

                // A normal bow shoots on release if any draw strength has built up; otherwise the
                // draw is cancelled. While the bow is still drawn, the distance labels fade over
                // the bow_text_fadetime setting.
                if (mGun.getData().fireType == GrGunData.eFireType.NormalBow)
                {
                    if (!mFired)
                    {
                        if (mGun.bowStrength > 0.0f)
                        {
                            shootBullet();
                        }
                        else
                        {
                            mGun.resetGun();
                        }
                    }
                    else if (mPinDistanceText != null)
                    {
                        float fadeDuration = Main.instance.settings.getFloat("bow_text_fadetime").value;
                        // With a fade time of 2 and an animTime of 0.5, alpha is 0.75. Once
                        // animTime reaches 2, alpha is no longer positive and the labels are
                        // removed.
                        float alpha = (fadeDuration - mGun.animTime)/(fadeDuration);

                        if (alpha > 0.0f)
                        {
                            for (int i = 0; i < mPinDistanceText.Length; i++)
                            {
                                mPinDistanceText[i].Color = new Color(1, 1, 1, alpha);
                            }
                        }
                        else
                        {
                            hideBowDistances();
                        }
                    }
                }
                else if (type == GrGunData.eFireType.SemiAutomatic)
                {
                    // Semi-automatic guns send a bullet on every frame the shot is still pending
                    // after the release checks above.
                    if (mFired)
                    {
                        shootBullet();
                    }
                }
            }
        }

        updateXrayMeter(deltaTime);
        setGameTime(gameTime);

        updateAttackBorder(deltaTime);
        UpdateScoreCards(deltaTime);
        renderAnimalInfo();

        // In adventure mode, the crosshair_collision_check setting switches hover detection from
        // the screen-distance test to a physics ray cast.
        if (Globals.sGameMode == Globals.EGameMode.Adventure &&
            Main.instance.settings.getBool("crosshair_collision_check").value)
        {
            updateAnimalHoverTextByCollision();
        }
        else
        {
            updateAnimalHoverText();
        }

        // Update friends hover text here.
        updateFriendsHoverText();

        if (Globals.sGameMode == Globals.EGameMode.Stampede)
        {
            updateComboMeter(deltaTime);
        }

        if (Globals.sGameMode == Globals.EGameMode.Adventure)
        {
            // The arrow timer runs only while the HUD is visible. The arrow shows once the timer
            // passes gps_arrow_time, which is off when 0 or less, and only when two or fewer
            // target animals are active.
            if (mGPSArrow != null && mIsVisible)
            {
                mGPSArrowTimer += deltaTime;
                GrInGameMission mission = Main.instance.playerProfile.currentMission;
                GrAnimal[] targets = game.animalManager.getActiveTargetAnimals(mission);

                if (mGPSArrowTime.value > 0 && mGPSArrowTimer > mGPSArrowTime.value && targets.Length <= 2)
                {
                    mGPSArrow.setActive(true);
                    mGPSArrow.update(deltaTime, targets, mRenderCamera);
                }
                else
                {
                    mGPSArrow.setActive(false);
                }
            }
        }
        updateCrossHair();
        updateCameraButtons();
        updateCompletionStatus();

        if (mAttackText != null && mAttackSwipeSprite != null)
        {
            Color c = mAttackSwipeSprite.Color;
            c.a += (deltaTime * 15);
            mAttackText.Color = mAttackSwipeSprite.Color = c;
        }
        
        updateInput();
    }

    /// <summary>
    /// Handles the Escape and Menu keys. Once the tutorial is finished, the key pauses a running
    /// non-tutorial game or dismisses the purchase popup; otherwise it closes the GrFaceBook popup
    /// or an open screen capture. Before the tutorial is finished, Escape opens an exit
    /// confirmation instead.
    /// </summary>
    private void updateInput()
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        // When mPrestitialShown is set, Escape hides the two AAds slots, clears the flag and
        // returns, so nothing else reacts to that key press.
        if (Input.GetKeyUp(KeyCode.Escape) && Main.instance.mPrestitialShown)
        {
            Main.instance.mPrestitialShown = false;
            AAds.Custom.Hide("0");
            AAds.Custom.Hide("8");
            return;
        }

        if (Input.GetKeyUp(KeyCode.Escape) ||
            Input.GetKeyUp(KeyCode.Menu))
        {
            if (GrSingleton<GrTutorialManager>.instance.TutorialFinished)
            {
                if (game.getState() == MainGame.eState.Running &&
                    Globals.sGameMode != Globals.EGameMode.Tutorial)
                {
                    if (GrSingleton<GrIap>.instance.mPopup == null)
                    {
                        onPressPauseButton(null);
                    }
                    else
                    {
                        GrSingleton<GrIap>.instance.dismissPopup();
                    }
                }
                else if (GrSingleton<GrFaceBook>.instance.isPopupBusy())
                {
                    GrSingleton<GrFaceBook>.instance.dismissPopup();
                }
                else if (GrSingleton<GrCameraManager>.instance.getActive().cameraObject.GetComponentInChildren<ScreenCapture>() != null)
                {
                    // Destroys the capture's buttons before the capture itself.
                    GrSingleton<GrCameraManager>.instance.getActive().cameraObject.GetComponentInChildren<ScreenCapture>().destroyButtons();
                    GrSingleton<GrCameraManager>.instance.getActive().cameraObject.GetComponentInChildren<ScreenCapture>().destroy();
                }
            }
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!GrSingleton<GrTutorialManager>.instance.TutorialFinished)
            {
                // Only one exit prompt exists at a time. The game pauses while it is up, and
                // exitCallback handles its answer.
                if (mPopup == null)
                {
                    mPopup = PopupConfirmation.create();
                    mPopup.setAllText(GrUtils.getLocalizedString("core:exit_game_title"),
                                        GrUtils.getLocalizedString("core:exit_game_body"),
                                        GrUtils.getLocalizedString("core:generic_okay"),
                                        GrUtils.getLocalizedString("core:generic_cancel"));

                    mPopup.setCallback(new PopupBase.OnResponse(exitCallback));
                    game.setState(MainGame.eState.Paused);
                }
            }
        }
    }

    /// <summary>
    /// Any response other than Cancel quits the application, while Cancel resumes play. Either way
    /// the popup is destroyed and mPopup is nulled.
    /// </summary>
    private void exitCallback(PopupResponse response, string identifier, string extraInfo)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        if (response.response != PopupResponse.eResponse.Cancel)
        {
            Main.instance.ForceQuit();
        }
        else
        {
            game.setState(MainGame.eState.Running);
        }
        PopupConfirmation.destroyAndNull(ref mPopup);
    }

    /// <summary>
    /// Closes the exit prompt from outside. Play resumes unless the game has already reached the
    /// results state.
    /// </summary>
    public void dismissExitPrompt()
    {
        if (mPopup != null)
        {
            MainGame game = Main.instance.currentGameMode as MainGame;
            PopupConfirmation.destroyAndNull(ref mPopup);
            if (game.getState() != MainGame.eState.Results)
            {
                game.setState(MainGame.eState.Running);
            }
        }
    }

    /// <summary>
    /// Back key handling in priority order: the purchase popup, the open store, the refill popup in
    /// mPopup, the store hint popup, a pause menu popup, and then the pause menu itself. Only the
    /// first matching case acts.
    /// </summary>
    public void handleBackKey()
    {
        if (GrSingleton<GrIap>.instance.mPopup != null)
        {
            GrSingleton<GrIap>.instance.dismissPopup();
            return;
        }
        else if (mShowInventory)
        {
            showInventory(false);
        }
        else if (mPopup != null)
        {
            // Closing the refill popup turns the vision effect off. The first time, it is replaced
            // by a hint popup about the store and play stays paused; after that, the refill popup
            // simply closes and play resumes.
            MainGame game = Main.instance.currentGameMode as MainGame;
            GrSingleton<GrGui>.instance.topBar.active = false;
            game.shaderManager.setState(GrInGameShaderManager.eRenderState.Normal);

            if (mSecondXrayPopUpIsActivated == false)
            {
                if (mPopup_Xray != null)
                {
                    mPopup_Xray.destroy();
                    mPopup_Xray = null;
                }

                game.setState(MainGame.eState.Paused);

                mPopup_Xray = PopupConfirmation.create();
                mPopup_Xray.setAllText(GrUtils.getLocalizedString("core:option_to_buy_XRay"),
                                    GrUtils.getLocalizedString("core:buy_xray_from_store"),
                                    GrUtils.getLocalizedString("core:generic_okay"), null);

                mPopup_Xray.setCallback(new PopupBase.OnResponse(xRayCallback1), "xray");

                mPopup.destroy();
                mPopup = null;
            }
            else
            {
                mPopup.destroy();
                mPopup = null;
                game.setState(MainGame.eState.Running);
            }
        }
        else if (mPopup_Xray != null)
        {
            // Closing the store hint with the back key counts as having seen it, so later declines
            // do not show it again.
            MainGame game = Main.instance.currentGameMode as MainGame;
            mPopup_Xray.destroy();
            mPopup_Xray = null;
            mSecondXrayPopUpIsActivated = true;
            game.setState(MainGame.eState.Running);
        }
        else if (mPauseMenu.isPopupBusy())
        {
            mPauseMenu.dismissPopup();
        }
        else if (!mPauseMenu.isOptionScreen())
        {
            // Back on the pause menu's main page acts like Continue. On the option screen it
            // closes that screen instead, unless the menu handled the key itself.
            onPressContinue();
        }
        else if (mPauseMenu != null && mPauseMenu.isBackKeyHandled() == false)
        {
            mPauseMenu.destroyOptionScreen();
        }
    }

    /// <summary>
    /// Computes the crosshair spread and placement each frame. When zoomed, the radius is the
    /// firing spread of a firing semi-automatic gun, otherwise 0. When not zoomed, the cross moves
    /// to the gun's aim point and its arms open to a radius built from breathing, firing spread and
    /// the weapon's accuracy. The cross is then shown unless the gun is reloading or walking,
    /// bullet time is on, or a normal bow is mid-shot.
    /// </summary>
    public void updateCrossHair()
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        GrGameCamera camera = (GrGameCamera)GrSingleton<GrCameraManager>.instance.getActive();
        if (mGun != null)
        {
            if (mIsZoom)
            {
                float fAccuracy = 0.0f;
                if (mGun != null && mGun.getData().fireType == GrGunData.eFireType.SemiAutomatic && mGun.getState() == GrGun.eState.Fire)
                {
                    fAccuracy = mGun.fireAccuracyRatio * mSettingWeaponPixelFireAccuracy.value;
                }
                mCrossHairRadius = fAccuracy;
            }
            else
            {
                Vector3 position = mGun.getCrossHairPosition();
                // The aim point is in screen pixels. It is turned into viewport fractions and then
                // into the 2D camera's world space, with z cleared so the cross lies on the HUD
                // plane.
                position = mRenderCamera.ViewportToWorldPoint(new Vector3((float)position.x / Screen.width, (float)position.y / Screen.height, 0));
                position.z = 0;
                mCrossHair.transform.position = position;

                if (mCrossHairSprites != null)
                {
                    float fItemAccuracy = Mathf.Clamp(mGun.currentUpgrade.accuracy, 0.0f, 1.0f);
                    float fBreath = camera.accuracyRatio;
                    GrInGameMission mission = Main.instance.playerProfile.currentMission;
                    if (mission != null)
                    {
                        var consumableManager = mission.consumableManager;
                        // Steady aim removes breathing sway by treating breath as perfectly
                        // steady.
                        if (consumableManager.isConsumed(GrConsumableData.eType.SteadyAim))
                        {
                            fBreath = 1.0f;
                        }
                    }
                    float fMaxMinMove = mSettingWeaponPixelAccuracyMax.value - mSettingWeaponPixelAccuracyMin.value;
                    float fAccuracy = 0.0f;
                    if (mGun != null && mGun.getData().fireType == GrGunData.eFireType.SemiAutomatic && mGun.getState() == GrGun.eState.Fire)
                    {
                        fAccuracy = mGun.fireAccuracyRatio * mSettingWeaponPixelFireAccuracy.value;
                    }
                    // The formula is radius = (min + (1 - breath) * (max - min) + fire spread) *
                    // (1 - accuracy). With min 10, max 30, breath 0.5, no firing spread and
                    // accuracy 0.2, the radius is (10 + 10) * 0.8 = 16. An accuracy of 1 closes it
                    // to 0.
                    mCrossHairRadius = (mSettingWeaponPixelAccuracyMin.value + (1.0f - fBreath) * fMaxMinMove + fAccuracy) * (1.0f - fItemAccuracy);

                    for (int i = 0; i < mCrossHairSprites.Length; i++)
                    {
                        // Each arm is rotated by its own transform, so one negative x offset moves
                        // all four arms outward by the radius.
                        mCrossHairSprites[i].SetOffset(new Vector3(-1*(mCrossHairRadius), 0, 0));
                        mCrossHairSprites[i].Color = mCrossHairColor;
                    }
                }
            }

            // The crosshair is shown or hidden here only in a running game with a visible HUD;
            // otherwise its state is left as it is.
            if (game.getState() == MainGame.eState.Running && game.gameHUD.mIsVisible)
            {
                showCrossHair(mGun.getState() != GrGun.eState.Reload &&
                    mGun.getState() != GrGun.eState.Walk && !camera.isBulletTime &&
                    (mGun.getData().fireType != GrGunData.eFireType.NormalBow ||
                     (mGun.getState() != GrGun.eState.Fire)));
            }
        }
    }

    /// <summary>
    /// Drains the vision time while the x-ray or infrared effect is on during play, and opens the
    /// refill popup when it runs out. Draining is suspended during tutorial steps with infinite
    /// x-ray and while a stampede wave popup is shown.
    /// </summary>
    public void updateXrayMeter(float deltaTime)
    {
        GrTutorial tutorial = GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
        if (tutorial != null && tutorial.infiniteXray)
        {
            // Don't deplete during the special XRay tutorial steps
            return;
        }

        MainGame game = Main.instance.currentGameMode as MainGame;
        if (Globals.sGameMode == Globals.EGameMode.Stampede)
        {
            Stampede stampede = game as Stampede;
            if (stampede.isShowingWavePopup)
            {
                return;
            }
           
        }
        if (game.shaderManager.getState() != GrInGameShaderManager.eRenderState.Normal &&
            game.getState() == MainGame.eState.Running)
        {
            PlayerVisionManager visionManager = game.visionManager;
            if (visionManager.maxTime > 0.0f)
            {
                if (visionManager.currentTime > 0.0f)
                {
                    // Dividing by timeScale drains in unscaled time, so slow motion does not
                    // stretch the battery. At a timeScale of 0.5, a scaled frame of 0.02 costs
                    // 0.04.
                    visionManager.reduceTime(deltaTime / Time.timeScale);
                }
                else if (!game.player.attacked && !game.getGunManager().isKnifeActive)
                {
                    // An empty battery opens the popup only when the player is not being attacked
                    // and the knife is not out. showXRayPopup pauses the game, so this branch does
                    // not repeat while the popup is up.
                    showXRayPopup();
                }
            }
        }

        if (mXRayMeter != null) 
        { 
            mXRayMeter.percentageQuery = new ToggleMeter.PercentageQuery(queryXRayPercentage);
        }
    }

    /// <summary>
    /// Turns held camera buttons into camera movement, flashes the arrows at the path ends, and
    /// keeps the fire button state in line with camera movement.
    /// </summary>
    public void updateCameraButtons()
    {
        var camera = (GrGameCamera)GrSingleton<GrCameraManager>.instance.getActive();
        if (mLeftCameraButton != null && mRightCameraButton != null)
        {
            UIButton rightButton = mRightCameraButton.GetComponent<UIButton>();
            UIButton leftButton = mLeftCameraButton.GetComponent<UIButton>();

            float accumulatedSpeed = 0.0f;
            
            // Holding both buttons stops the camera.
            if (leftButton.controlState == UIButton.CONTROL_STATE.ACTIVE &&
                rightButton.controlState == UIButton.CONTROL_STATE.ACTIVE)
            {
                camera.moveSpeed = 0.0f;
            }
            else
            {
                // A held button speeds the camera along its path until it nears an end: left works
                // only while cameraPointTime is above 0.07, and right only below 0.93. The 0.2 is
                // added every frame, so after 5 frames of holding right moveSpeed is 1.0.
                // Releasing the button, or reaching the limit, resets it to 0.
                if (leftButton.controlState == UIButton.CONTROL_STATE.ACTIVE &&
                    camera.cameraPointTime > 0.07f)
                {
                    accumulatedSpeed = -0.2f;
                }
                if (rightButton.controlState == UIButton.CONTROL_STATE.ACTIVE &&
                    camera.cameraPointTime < 0.93f)
                {
                    accumulatedSpeed = 0.2f;
                }
            }

            if (accumulatedSpeed != 0.0f)
            {
                camera.moveSpeed += accumulatedSpeed;
            }
            else
            {
                camera.moveSpeed = 0.0f;
            }

            // Update flashing arrows
            if (mLeftCameraButtonComponent != null)
            {
                // An arrow flashes only when the camera is near that end of its spline and the
                // player still holds that button.
                mLeftCameraButtonComponent.setFlashing(camera.isNearSplineLeftEdge &&
                    leftButton.controlState == UIButton.CONTROL_STATE.ACTIVE);
            }

            if (mRightCameraButtonComponent != null)
            {
                mRightCameraButtonComponent.setFlashing(camera.isNearSplineRightEdge &&
                    rightButton.controlState == UIButton.CONTROL_STATE.ACTIVE);
            }

            // Check for valid state
            if (camera.moveSpeed != 0.0f)
            {
                // While the camera moves, a fire button in its NORMAL state is disabled, and a
                // button already held is left alone. The button is re-enabled only when the camera
                // stops with the gun idle.
                if (mUIFireButton != null && mUIFireButton.controlState == UIButton.CONTROL_STATE.NORMAL)
                {
                    mUIFireButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                }
            }
            else if (mUIFireButton != null && mGun.getState() == GrGun.eState.Idle && mUIFireButton.controlState == UIButton.CONTROL_STATE.DISABLED)
            {
                mUIFireButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
        }
    }

    /// <summary>
    /// Advances every card, then removes inactive ones walking backwards, so RemoveAt does not
    /// shift cards that are still to be checked.
    /// </summary>
    public void UpdateScoreCards(float deltaTime)
    {
        if (mScoreCardList != null)
        {
            for (int i = 0; i < mScoreCardList.Count; i++)
            {
                mScoreCardList[i].update(deltaTime);
            }

            int count = mScoreCardList.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                if (!mScoreCardList[i].Active)
                {
                    mScoreCardList[i].destroy();
                    mScoreCardList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Passes the multiplier on to each card's fade.
    /// </summary>
    public void increaseScoreCardsFadeMultiplier(int multiplier)
    {
        if (mScoreCardList != null)
        {
            for (int i = mScoreCardList.Count - 1; i >= 0; i--)
            {
                mScoreCardList[i].increaseFadeMultiplier(multiplier);
            }
        }
    }

    public void clearScoreCards()
    {
        if (mScoreCardList != null)
        {
            for (int i = mScoreCardList.Count - 1; i >= 0 ; i--)
            {
                mScoreCardList[i].destroy();
            }
            mScoreCardList.Clear();
        }
    }

    public void setCallbacks(MainGame.InGameHudCallback callback)
    {
        mInGameCallback = callback;
    }

    /// <summary>
    /// Re-enables the fire button after a shot disabled it, and redraws the ammo display.
    /// </summary>
    public void resetFireButton()
    {
        if (mFireButton != null)
        {
            mUIFireButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }
        addBullets();
    }

    public bool getVisibilityOfHUD()
    {
        return mIsVisible;
    }

    /// <summary>
    /// Random offset within the crosshair spread, which doRaycast adds to the aim point. A distance
    /// is drawn from 0 to mCrossHairRadius and an angle value from 0 to 360, giving the offset
    /// (dist * cos(angle), dist * sin(angle)). Returns zero before the crosshair exists or when the
    /// spread is 0.
    /// </summary>
    public Vector2 getAccuracyShift()
    {
        if (mCrossHairSprites == null || mCrossHairSprites.Length == 0 || mCrossHairRadius == 0.0f)
        {
            return Vector2.zero;
        }

        float dist = UnityEngine.Random.Range(0.0f, mCrossHairRadius);
        float angle = UnityEngine.Random.Range(0.0f, 360.0f);

        return new Vector2((dist) * Mathf.Cos(angle),
                           (dist) * Mathf.Sin(angle));
    }

    public void render2d()
    {
    }

    /// <summary>
    /// Debug overlay, drawn only when toggled on. It shows a table of active animals with their
    /// state and either their escape path (while running) or their pen, followed by an optional
    /// stealth summary. The table is 20 pixels high for the header plus 20 per animal, and the
    /// stealth box is placed below that height.
    /// </summary>
    public void renderAnimalInfo()
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        float height = 0.0f;
        if (mShowDebugAnimalText == true)
        {
            GrRenderer renderer = GrSingleton<GrRenderer>.instance;

            string header0 = string.Format(" Animal\t\n ");
            string header1 = string.Format(" State\t\t\n ");
            string header2 = string.Format(" Pen/Path name\t\n ");
            height += 20.0f;

            GrAnimal[] activeAnimals = game.animalManager.getActiveAnimals();
            foreach (GrAnimal animal in activeAnimals)
            {
                header0 += string.Format(animal.name) + "\n ";
                header1 += string.Format(animal.getState().ToString()) + "\n ";
                if (animal.getState() == GrAnimal.eState.RUN)
                {
                    header2 += animal.escapePath.name + "\n ";
                }
                else
                {
                    header2 += animal.pen.name + "\n ";
                }
                height += 20.0f;
            }

            renderer.rect2d(new Rect(40, 90, 450, height + 10), new Color(0.2f, 0.2f, 0.2f, 0.5f));
            renderer.text2d(new Rect(40, 100, 100, height), header0);
            renderer.text2d(new Rect(180, 100, 100, height), header1);
            renderer.text2d(new Rect(300, 100, 200, height), header2);
        }

        if (mShowStealthInfo == true && Main.instance.playerProfile.currentMission != null)
        {
            GrRenderer renderer = GrSingleton<GrRenderer>.instance;
            GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
            // Gear stealth is the mission's maximum stealth minus the StealthPerMission setting.
            string header0 = string.Format("\n Player StealthInfo \n Mission Stealth : {0:0.00} \n additional stealth by Gear : {1:0.00} \n current stealth {2:0.00}",
                Main.instance.settings.getFloat("StealthPerMission").value,
                currentMission.maxPlayerStealth - Main.instance.settings.getFloat("StealthPerMission").value, currentMission.playerStealth);

            renderer.rect2d(new Rect(40, 110 + height, 450, 90), new Color(0.2f, 0.2f, 0.2f, 0.5f));
            renderer.text2d(new Rect(40, 100 + height, 100, 80), header0);
        }
    }

    public void toggleDebugAnimalInfo()
    {
        mShowDebugAnimalText = !mShowDebugAnimalText;
    }

    public void toggleStealthInfo()
    {
        mShowStealthInfo = !mShowStealthInfo;
    }

    /// <summary>
    /// Reapplies online purchase data and refreshes the store if it is open.
    /// </summary>
    public void applyOnlineData()
    {
        Main.instance.purchaseManager.applyOnlineInformation();
        if (mShowInventory)
        {
            mInventory.refreshItems();
        }
    }

    /// <summary>
    /// Mouse version of tap-to-fire, active only while the HUD is visible.
    /// </summary>
    public void processInput()
    {
        if (!mIsVisible) return;

        // checkForPickUp runs before mIsTapToFire is tested, so a click still collects a pickup
        // when tap-to-fire is off, and a click that collects one does not fire.
        if (Input.GetMouseButtonUp(0) && !checkForPickUp(Input.mousePosition) && mIsTapToFire)
        {
            onPressFireButton("fire");
        }
    }

    /// <summary>
    /// Touch version of tap-to-fire. A touch counts as a tap when it ends less than 0.5 s after
    /// starting, is not marked as GUI input, and does not hit a pickup. Any such tap fires when
    /// tap-to-fire is on. Quick taps collect pickups whether or not tap-to-fire is on.
    /// </summary>
    public void processTouchInput()
    {
        if (!mIsVisible) return;

        bool isTap = false;

        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);

                // Touches the touch manager marks as GUI input are skipped.
                if (GrSingleton<GrTouchManager>.instance.isEzGuiInput(t.fingerId))
                {
                    continue;
                }

                if (t.phase == TouchPhase.Ended)
                {
                    float touchTime = GrSingleton<GrTouchManager>.instance.getTouchTime(t.fingerId);
                    if (touchTime < 0.5f && !checkForPickUp(t.position))
                    {
                        isTap = true;
                    }
                }
            }

            if (mIsTapToFire)
            {
                if (isTap)
                {
                    onPressFireButton("fire");
                }
            }
        }
    }

    /// <summary>
    /// Switches between the scope view and the normal view. The slider is set to the gun's stored
    /// zoom and shown only for non-bow weapons. Zooming applies the scope's crosshair texture,
    /// while unzooming restores the gun's normal crosshair at the aim point. The weapon and camera
    /// buttons are hidden while zoomed, and listeners get a visibility event.
    /// </summary>
    public void toggleZoom(string argument)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        mIsZoom = !mIsZoom;

        if (mZoomSlider != null)
        {
            mZoomSlider.setZoomByPercentage(mGun.zoomValue);
        }

        if (mZoomSliderObject != null)
        {
            if (mGun.getData().type == GrGunData.eGunType.Bow)
            {
                mZoomSliderObject.SetActiveRecursively(false);
                mZoomSlider.gameObject.SetActiveRecursively(false);
            }
            else
            {
                // The knob's renderers follow the zoom state separately from the slider root.
                MeshRenderer[] renderers = mZoomSlider.zoomKnob.gameObject.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].enabled = mIsZoom;
                }
                mZoomSliderObject.SetActiveRecursively(mIsZoom);
            }
        }

        if (mIsZoom)
        {
            GuiStoreUtils.setTextureOnGameObject(
                mGun.currentScope.zoomCrossHair, mZoomCrossHair);
            mCrossHair.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            mZoomCrossHair.transform.position = Vector3.zero;
        }
        else
        {
            GrEzGui.setImage(mCrossHair, mGun.currentUpgrade.normalCrossHair);
            var crossHairPosition = mGun.getCrossHairPosition();
            // The aim point is moved from screen pixels to the HUD's centred coordinates, with y
            // flipped and z at -9. On an 800×480 screen, an aim point of (500, 100) puts the cross
            // at (100, 140, -9).
            mCrossHair.transform.position = new Vector3(
                crossHairPosition.x - Screen.width / 2f, Screen.height / 2f - crossHairPosition.y, -9f);
        }
        mZoomCrossHair.SetActiveRecursively(mIsZoom && mIsVisible);
        mCrossHair.SetActiveRecursively(!mIsZoom && mIsVisible);

        mGunButton.SetActiveRecursively(!mIsZoom && mIsVisible);

        if (game.getState() == MainGame.eState.Running)
        {
            // showCameraButtons hides the camera buttons while zoomed and shows them again when
            // not.
            showCameraButtons(-1);
        }

        mZoomButton.SetToggleState(mIsZoom ? "Active" : "Normal");
        sendEventVisibilityChanged(true);
    }

    public void disableFireButton()
    {
        if (mFireButton != null)
        {
            mUIFireButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
    }

    public void setVisibilityOfZoomButton(bool visibility)
    {
        mZoomButton.gameObject.active = visibility;
    }

    /// <summary>
    /// Sets the primary gun first, because setSecondaryGun may call updateVisibility, which reads
    /// mGun.
    /// </summary>
    public void setGuns(GrGun gun, GrGun secondary)
    {
        setActiveGun(gun);
        setSecondaryGun(secondary);
    }

    /// <summary>
    /// Makes the gun current and rebuilds everything that depends on it: the mission's recorded
    /// gun, the ammo display, the crosshair image and position, the reload and zoom buttons, the
    /// slider range and the fire button label. A null gun is ignored.
    /// </summary>
    public void setActiveGun(GrGun gun)
    {
        if (gun != null)
        {
            mGun = gun;

            if (Main.instance.playerProfile.currentMission != null)
            {
                Main.instance.playerProfile.currentMission.currentGun = mGun.getData().name;
            }
            mGun.setActive();

            addBullets();

            var crossHairPosition = mGun.getCrossHairPosition();
            GrEzGui.setImage(mCrossHair, mGun.currentUpgrade.normalCrossHair);
            if (mCrossHair != null)
            {
                mCrossHair.transform.position = new Vector3(
                    crossHairPosition.x - Screen.width / 2f, Screen.height / 2f - crossHairPosition.y, -9f);
            }

            updateReloadButtonVisibility();
            updateZoomButtonVisibility();

            // The slider runs from 1 to the scope's display zoom, capped by the gun's zoomCap.
            if (mZoomSlider != null && mGun != null && mGun.currentScope != null)
            {
                mZoomSlider.zoomMin = 1.0f;
                mZoomSlider.zoomMax = mGun.currentScope.displayZoom;
                mZoomSlider.zoomCap = mGun.getData().zoomCap;
                mZoomSlider.UpdateZoomRange();
            }

            switch (mGun.getData().fireType)
            {
                // Normal bows label the fire button with the draw text; every other fire type uses
                // the fire text.
                case GrGunData.eFireType.NormalBow:
                    setFireButtonText("core:hud_draw");
                    break;
                default:
                    setFireButtonText("core:hud_fire");
                    break;
            }

            showCameraButtons(-1);
        }
    }

    /// <summary>
    /// The weapon button shows the secondary gun's icon. When the HUD is visible, updateVisibility
    /// hides the weapon button if there is no secondary gun.
    /// </summary>
    public void setSecondaryGun(GrGun gun)
    {
        mSecondaryGun = gun;
        if (mWeaponIcon != null && mSecondaryGun != null)
        {
            mWeaponIcon.setState(mSecondaryGun.getData().hudIcon);
        }

        if (mIsVisible)
        {
            updateVisibility();
        }
    }

    /// <summary>
    /// Shows or hides the crosshair that matches the zoom state, plus the zoom slider while zoomed.
    /// Showing is refused while the HUD is hidden, but hiding always works.
    /// </summary>
    public void showCrossHair(bool active)
    {
        if (!mIsVisible && active)
        {
            return;
        }
        if (mCrossHair != null)
        {
            mCrossHair.SetActiveRecursively(active && !mIsZoom);
        }

        if (mZoomCrossHair != null)
        {
            mZoomCrossHair.SetActiveRecursively(active && mIsZoom);
        }

        if (mIsZoom && mZoomSliderObject != null)
        {
            if (mGun.getData().type == GrGunData.eGunType.Bow)
            {
                mZoomSliderObject.SetActiveRecursively(false);
                mZoomSlider.gameObject.SetActiveRecursively(false);
            }
            else
            {
                MeshRenderer[] renderers = mZoomSlider.zoomKnob.gameObject.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].enabled = mIsZoom;
                }
                mZoomSliderObject.SetActiveRecursively(active);
            }
        }
    }

    /// <summary>
    /// Builds a list with a Spawn All entry and one entry per pen. Each pen entry passes the pen's
    /// instance id as text, which spawnAnimalInPen parses. Any earlier list is destroyed first, and
    /// the list's own button closes it.
    /// </summary>
    public void createPenListButtons(GrPenManager penManager)
    {
        disablePenButtons(null, string.Empty);
        mPenListObject = safeInstantiate("Core/Prefabs/PenList");
        if (mPenListObject == null)
        {
            return;
        }
        var listPrefab = GrGuiController.getListButtonPrefab();

        UIScrollList list = mPenListObject.GetComponentInChildren<UIScrollList>();
        var button = mPenListObject.GetComponentInChildren<UIButton>();
        button.setDelegate(new UIButton.Delegate(disablePenButtons), string.Empty);

        if (mPenListObject != null && listPrefab != null && list != null)
        {
            GrPen[] pens = penManager.pens;
            UIListItem listButton = (UIListItem)list.CreateItem(listPrefab, "Spawn All");
            listButton.text = "Spawn All";
            listButton.setDelegate(new UIButton.Delegate(spawnAnimalsInAll), "Spawn All");

            for (int i = 0; i < pens.Length; i++)
            {
                string penId = pens[i].name;
                string penText = penId;

                listButton = (UIListItem)list.CreateItem(listPrefab, penId);
                listButton.text = penText;
                listButton.setDelegate(new UIButton.Delegate(spawnAnimalInPen),
                    pens[i].getInstanceId().ToString());
            }
        }
    }

    public void hidePenListButtons()
    {
        disablePenButtons(null, string.Empty);
    }

    /// <summary>
    /// Keeps the x-ray button's toggle in step with the render mode. On night levels the Active
    /// state means infrared; elsewhere it means x-ray.
    /// </summary>
    public void updateXrayButton(GrInGameShaderManager shaderManager)
    {
        if (mXRayButton != null && mXRayButton.gameObject.active)
        {
            var levelManager = GrSingleton<GrLevelManager>.instance;
            var levelData = levelManager.getCurrentLevelData();
            if (levelData.isNightLevel)
            {
                mXRayButton.SetToggleState(shaderManager.getState() ==
                       GrInGameShaderManager.eRenderState.Infrared ? "Active" : "Normal");
            }
            else
            {
                mXRayButton.SetToggleState(shaderManager.getState() ==
                       GrInGameShaderManager.eRenderState.XRay ? "Active" : "Normal");
            }
        }
    }

    /// <summary>
    /// Re-enables the first collider and every renderer of a registered button. Unknown names are
    /// ignored.
    /// </summary>
    public void activeButton(string buttonname)
    {
        if (mOnScreenButtons.ContainsKey(buttonname))
        {
            var bCollider = mOnScreenButtons[buttonname].GetComponentInChildren<Collider>();
            if (bCollider != null)
            {
                bCollider.enabled = true;
            }

            var bRenderers = mOnScreenButtons[buttonname].GetComponentsInChildren<Renderer>();
            if (bRenderers != null)
            {
                for (int i = 0; i < bRenderers.Length; i++)
                {
                    bRenderers[i].enabled = true;
                }
            }
        }
    }

    public void destroyPauseScreen()
    {
        if (mPauseMenu != null)
        {
            mPauseMenu.destroy();
            mPauseMenu = null;
        }
    }

    public void destoryOptionScreen()
    {
        if (mPauseMenu != null)
        {
            mPauseMenu.destroyOptionScreen();
        }
    }

    /// <summary>
    /// Destroys every friend name tag and hides the shared hover label. Its animal is cleared too,
    /// so the fallback branch of the hover updates, which needs an animal, cannot bring the label
    /// back.
    /// </summary>
    public void deleteAllHoverText()
    {
        if (mHoverContainerList != null)
        {
            foreach (HoverTextContainer hoverContainer in mHoverContainerList)
            {
                if (hoverContainer.container != null)
                {
                    UnityEngine.Object.Destroy(hoverContainer.container);
                }
            }
            mHoverContainerList.Clear();
        }
        mHoverTextContainer.setActive(false);
        mHoverTextContainer.hoverAnimal = null;
    }

    /// <summary>
    /// Removes the tag whose container matches. The loop stops right after Remove, because changing
    /// the list inside foreach would break the enumeration.
    /// </summary>
    public void deleteHoverText(GameObject container)
    {
        if (mHoverContainerList != null)
        {
            foreach (HoverTextContainer hoverContainer in mHoverContainerList)
            {
                if (hoverContainer.container == container)
                {
                    UnityEngine.Object.Destroy(hoverContainer.container);
                    mHoverContainerList.Remove(hoverContainer);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Updates the requirement label only when the pair changes, so calling it twice with (2, 5)
    /// formats the text once. A total of 0 or less hides the label. Otherwise it shows the
    /// localized text filled with current and total, using the points wording in stampede mode, and
    /// stays hidden while the HUD is hidden.
    /// </summary>
    public void setCompletionStatus(int current, int total)
    {
        if (mCompletionStatusCurrent != current || mCompletionStatusMax != total)
        {
            mCompletionStatusCurrent = current;
            mCompletionStatusMax = total;
            string completion = "core:hud_completion";
            if (Globals.sGameMode == Globals.EGameMode.Stampede)
            {
                completion = "core:points_completion";
            }

            if (mCompletionStatus != null)
            {
                if (mCompletionStatusMax <= 0)
                {
                    mCompletionStatus.gameObject.SetActiveRecursively(false);
                }
                else
                {
                    mCompletionStatus.gameObject.SetActiveRecursively(true && mIsVisible);
                    mCompletionStatus.spriteText.Text = string.Format(
                        GrUtils.getLocalizedString(completion),
                        mCompletionStatusCurrent,
                        mCompletionStatusMax
                        );
                }
            }
        }
    }

    /// <summary>
    /// Stampede missions count the wave shooting score against the wave's points target; every
    /// other mission counts kills against total targets.
    /// </summary>
    public void updateCompletionStatus()
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        GrInGameMission mission = Main.instance.playerProfile.currentMission;
        if (game != null && mission != null)
        {
            if (mission.missionType == GrMissionManager.eMissionType.Stampede)
            {
                setCompletionStatus(game.player.waveShootingScore,
                    (int)mission.currentWaveData.pointsToComplete);
            }
            else
            {
                setCompletionStatus(mission.killTargets, (int)mission.totalTargets);
            }
        }
    }

    /// <summary>
    /// Copies the player's current stampede score into their row, found by mPlayerId. If no row
    /// matches, nothing is copied.
    /// </summary>
    public void updatePlayerScore()
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        int playerScoreIndex = mStampedeScores.FindIndex(score => score.id == mPlayerId);
        if (playerScoreIndex >= 0)
        {
            mStampedeScores[playerScoreIndex].score = game.player.stampedeScore;
        }

        Leaderboards.eType leaderboardType = Main.instance.playerProfile.currentMission.getLeaderboardType();
        int iHighestScore = 0;
        int.TryParse(GrSingleton<GrGameCenter>.instance.getUserScore(
            GrSingleton<Leaderboards>.instance.getGcLeaderboard(leaderboardType)), out iHighestScore);
    }

    /// <summary>
    /// Sorts the scores in ascending order and shows the player with the rows just above and below.
    /// Ranks count from the top: with four rows and the player at index 1, the player is 3rd, index
    /// 2 shows as 2nd and index 0 as 4th. A neighbour that does not exist hides its row.
    /// </summary>
    public void updateStampdeScores()
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        if (mStampedeScores == null || mStampedeScores.Count == 0)
        {
            return;
        }

        mStampedeScores.Sort(
            delegate(StampedeScore a, StampedeScore b)
            {
                return a.score.CompareTo(b.score);
            }
        );
        // mPlayerScore is a struct whose container stays null until createScorePrefabs fills it,
        // which skips this display.
        if (mPlayerScore.container != null)
        {
            int playerScoreIndex = mStampedeScores.FindIndex(score => score.id == mPlayerId);
            string playername = getScoreNameByLength(mStampedeScores[playerScoreIndex].name, mPlayerScore.name);
            mPlayerScore.setText(intToRank(mStampedeScores.Count - playerScoreIndex),
                playername, mStampedeScores[playerScoreIndex].score.ToString());
            if (playerScoreIndex < mStampedeScores.Count - 1)
            {
                mTopScore.container.SetActiveRecursively(true);
                string playername1 = getScoreNameByLength(mStampedeScores[playerScoreIndex + 1].name, mTopScore.name);
                mTopScore.setText(intToRank(mStampedeScores.Count - (playerScoreIndex + 1)),
                    playername1, mStampedeScores[playerScoreIndex + 1].score.ToString());
            }
            else
            {
                mTopScore.container.SetActiveRecursively(false);
            }

            if (playerScoreIndex > 0)
            {
                mBottomScore.container.SetActiveRecursively(true);
                string playername1 = getScoreNameByLength(mStampedeScores[playerScoreIndex - 1].name, mBottomScore.name);
                mBottomScore.setText(intToRank(mStampedeScores.Count - (playerScoreIndex - 1)),
                    playername1, mStampedeScores[playerScoreIndex - 1].score.ToString());
            }
            else
            {
                mBottomScore.container.SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// One leaderboard row. The constructor logs each row as it is created.
    /// </summary>
    internal class StampedeScore
    {
        public string name;
        public int score;
        public string id;

        public StampedeScore(string playername, int playerscore, string playerId)
        {
            name = playername;
            score = playerscore;
            id = playerId;

            GrDebug.log(string.Format("stampede score id:{0} name:{1} score:{2}", id, name, score));
        }
    }

    /// <summary>
    /// Builds mStampedeScores from the mission's leaderboard. The player is added with a score of 0
    /// when neither their id nor their user name is on the board. A list that ends up empty still
    /// gets the player, so it always has at least one row.
    /// </summary>
    public void populateFriendsStampedeScores()
    {
        mStampedeScores = new List<StampedeScore>();
        GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
        mPlayerId = "Player";
        string username = "Player";
        if (currentMission != null)
        {
            Leaderboards.eType leaderboard = currentMission.mission.rule.leaderboard;
            GrScoreboard scoreboard = null;

            if (leaderboard != Leaderboards.eType.Invalid)
            {
                GrGameCenter gameCenter = GrSingleton<GrGameCenter>.instance;
                // On the iPhone player the board is read only when the GrGameCenter service is
                // active and logged in; on other platforms it is read directly.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    if (gameCenter.isActive() && gameCenter.isLoggedIn())
                    {
                        scoreboard = gameCenter.getScoreboard(
                            GrSingleton<Leaderboards>.instance.getGcLeaderboard(leaderboard));
                        mPlayerId = gameCenter.localPlayerId;
                        username = gameCenter.user;
                    }
                }
                else
                {
                    scoreboard = gameCenter.getScoreboard(
                        GrSingleton<Leaderboards>.instance.getGcLeaderboard(leaderboard));
                    mPlayerId = gameCenter.localPlayerId;
                    username = gameCenter.user;
                }
            }
            if (scoreboard != null)
            {
                scoreboard.applyDelegateToScores(addStampedeScore);

                if (!scoreboard.containsPlayerId(mPlayerId)
                        && !scoreboard.containsUser(username))
                {
                    mStampedeScores.Add(new StampedeScore(username, 0, mPlayerId));
                }
                GrDebug.log("Friend List Created " + scoreboard.scoreCount.ToString());
            }
        }

        if (mStampedeScores.Count == 0)
        {
            mStampedeScores.Add(new StampedeScore(username, 0, mPlayerId));
        }
    }

    public GameObject HUDRoot
    {
        get
        {
            return mRoot;
        }
    }

    /// <summary>
    /// True while a shot is pending and either the fire button is held or Left Control is down.
    /// </summary>
    public bool isFiring
    {
        get
        {
            return mFired && (mUIFireButton.controlState == UIButton.CONTROL_STATE.ACTIVE ||
                              Input.GetKey(KeyCode.LeftControl));
        }
    }

    /// <summary>
    /// Fits a name into the text's maxWidth. A name that already fits is returned unchanged.
    /// Otherwise the longest prefix that fits beside the width of "... " is kept and "..." is
    /// appended; if even the first character is too wide, the result is just "...".
    /// </summary>
    private string getScoreNameByLength(string name, SpriteText text)
    {
        if (text.GetWidth(name) < text.maxWidth)
        {
            return name;
        }

        float width = text.maxWidth - text.GetWidth("... ");
        for (int i = 0; i < name.Length; ++i)
        {
            if (text.GetWidth(name.Substring(0, i+1)) > width)
            {
                return name.Substring(0, i) + "...";
            }
        }
        return name;
    }

    /// <summary>
    /// Delegate for applyDelegateToScores, adding one row per scoreboard entry.
    /// </summary>
    private void addStampedeScore(GrScoreEntry entry)
    {
        mStampedeScores.Add(new StampedeScore(entry.user, entry.score, entry.playerId));
    }

    /// <summary>
    /// Adds an ordinal suffix chosen from the value modulo 100. Values ending in 1, 2 and 3 get
    /// their own strings and everything else gets the fourth string, so 3 uses the third suffix,
    /// 101 the first, and 12 or 21 the fourth.
    /// </summary>
    private string intToRank(int value)
    {
        int last = value % 100;
        string word = GrUtils.getLocalizedString("core:tag_fourth");
        switch (last)
        {
            case 1:
                word = GrUtils.getLocalizedString("core:tag_first");
                break;
            case 2:
                word = GrUtils.getLocalizedString("core:tag_second");
                break;
            case 3:
                word = GrUtils.getLocalizedString("core:tag_third");
                break;
            default:
                break;
        }
        return string.Format("{0}{1}", value, word);
    }

    /// <summary>
    /// Raises the event only when a listener is subscribed.
    /// </summary>
    private void sendEventVisibilityChanged(bool visible)
    {
        if (visibilityChangedEvent != null)
        {
            visibilityChangedEvent(visible);
        }
    }

    private void sendEventActiveChanged(bool active)
    {
        if (activeChangedEvent != null)
        {
            activeChangedEvent(active);
        }
    }

    /// <summary>
    /// Handles the refill popup. Accepting buys a refill when hard currency covers refillCost;
    /// otherwise it opens the cash store with buyXRay as the follow-up. Declining turns the effect
    /// off. The first decline replaces the popup with a hint about the store, and later declines
    /// just resume play.
    /// </summary>
    private void xRayCallback(PopupResponse response, string identifier, string extraInfo)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        GrSingleton<GrGui>.instance.topBar.active = false;

        // PopupResponse converts to bool here, and the true branch is taken as acceptance.
        if (response)
        {
            if (Main.instance.playerProfile.hardCurrency >= game.visionManager.refillCost)
            {
                buyXRay(true);
            }
            else
            {
                showInventoryToBuyCash(new CallBackAfterBuyingCash(buyXRay));
                PopupConfirmation.destroyAndNull(ref mPopup);
                // Returns before resuming, so the game stays paused while the store is open, and
                // buyXRay runs after a successful purchase.
                return;
            }
        }
        else
        {
            game.shaderManager.setState(GrInGameShaderManager.eRenderState.Normal);

            if (mSecondXrayPopUpIsActivated == false)
            {
                if (mPopup_Xray != null)
                {
                    mPopup_Xray.destroy();
                    mPopup_Xray = null;
                }

                string friendlyMode = "core:option_to_buy_XRay";
                string buyFriendlyMode = "core:buy_xray_from_store";
                if (game.visionManager.type == PlayerVisionManager.eType.Night)
                {
                    friendlyMode = "core:option_to_buy_IRed";
                    buyFriendlyMode = "core:buy_ired_from_store";
                }

                game.setState(MainGame.eState.Paused);

                mPopup_Xray = PopupConfirmation.create();
                mPopup_Xray.setAllText(GrUtils.getLocalizedString(friendlyMode),
                                    GrUtils.getLocalizedString(buyFriendlyMode),
                                    GrUtils.getLocalizedString("core:generic_okay"), null);

                mPopup_Xray.setCallback(new PopupBase.OnResponse(xRayCallback1), string.Empty);

                PopupConfirmation.destroyAndNull(ref mPopup);
                return;
            }
        }

        PopupConfirmation.destroyAndNull(ref mPopup);

        game.setState(MainGame.eState.Running);
    }

    /// <summary>
    /// Refills the vision battery and records a purchase merit for the current vision item. If the
    /// effect was off, it switches on infrared on night levels or x-ray elsewhere. Returns b, so a
    /// false call does nothing and keeps the store open.
    /// </summary>
    private bool buyXRay(bool b)
    {
        if (b)
        {
            MainGame game = Main.instance.currentGameMode as MainGame;
            game.visionManager.refill();
            string itemId = game.visionManager.currentVisionId;
            InventoryItem item = Main.instance.playerProfile.inventoryManager.getItem(itemId);
            GrSingleton<GrMeritsManager>.instance.updatePlayerMerit(null, GrMeritsManager.MeritType.WeaponPurchase, item, null, null, 0);
            if (game.shaderManager.getState() == GrInGameShaderManager.eRenderState.Normal)
            {
                var levelManager = GrSingleton<GrLevelManager>.instance;
                var levelData = levelManager.getCurrentLevelData();
                if (levelData.isNightLevel)
                {
                    game.shaderManager.setState(GrInGameShaderManager.eRenderState.Infrared);
                }
                else
                {
                    game.shaderManager.setState(GrInGameShaderManager.eRenderState.XRay);
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Closes the store hint, marks it as seen, and resumes play.
    /// </summary>
    private void xRayCallback1(PopupResponse response, string identifier, string extraInfo)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        PopupConfirmation.destroyAndNull(ref mPopup_Xray);

        mSecondXrayPopUpIsActivated = true;
        game.setState(MainGame.eState.Running);
    }

    /// <summary>
    /// Ray cast version of the hover label. The crosshair colour is reset to white first and may
    /// change while the label is filled. A live animal under the aim point gets the shared label.
    /// When the ray finds no live animal, the label hides; when the hit animal shows a friend's
    /// name, the label keeps following the previous animal while its health bar animates.
    /// </summary>
    private void updateAnimalHoverTextByCollision()
    {
        mCrossHairColor = Color.white;

        if (mCrossHair == null || !mCrossHair.active)
        {
            mHoverTextContainer.setActive(false);
            return;
        }

        GrAnimal noHoverAnimal = null;
        if (doRaycast(out noHoverAnimal))
        {
            if (noHoverAnimal != null && !noHoverAnimal.showFriendsName)
            {
                mHoverTextContainer.setActive(true);
                updateAnimalHoverContainerByCollision(mHoverTextContainer, noHoverAnimal);
            }
            else if (mHoverTextContainer.hoverAnimal != null &&
                     mHoverTextContainer.container != null &&
                     mHoverTextContainer.hoverAnimal.active &&
                     mHoverTextContainer.deltaBar.IsAnimating())
            {
                updateAnimalHoverContainerByCollision(mHoverTextContainer, mHoverTextContainer.hoverAnimal);
            }
            else
            {
                mHoverTextContainer.setActive(false);
            }
        }
        else
        {
            mHoverTextContainer.setActive(false);
        }
    }

    /// <summary>
    /// Fills the label for a hit animal and colours the crosshair. In hunt missions it turns green
    /// for a target hit in the required body part, or anywhere when that is allowed. It turns red,
    /// with a no-permit label, for a non-target outside tutorials. It stays white while a target's
    /// bar is draining. When body parts are known and the bar is idle, it previews the health left
    /// after the shot.
    /// </summary>
    private void updateAnimalHoverContainerByCollision(HoverTextContainer hoverContainer, GrAnimal animal)
    {
        mHoverAnimal = animal;
        GrEzGui.setText(hoverContainer.name.gameObject,
                string.Format("{0}", animal.data.displayName));
        hoverContainer.name.SetColor(Color.white);
        hoverContainer.hoverAnimal = mHoverAnimal;
        hoverContainer.deltaBar.ForceValue(animal.healthPercentage);

        GrInGameMission mission = Main.instance.playerProfile.currentMission;
        if (mission != null)
        {
            if (mission.missionType == GrMissionManager.eMissionType.Hunt)
            {
                if (mission.isTargetAnimal(animal.name))
                {
                    if (hoverContainer.deltaBar.IsAnimating() && !hoverContainer.deltaBar.isFilling)
                    {
                        // Player hit a single animal and they are losing health so display nothing for the name.
                    }
                    else if (mission.killType == GrMissionManager.ePrecision.AnyWhere ||
                             mHoverPrecisionList.Contains(mission.killType))
                    {
                        mCrossHairColor = Color.green;
                    }
                }
                else if (!mission.mission.rule.isTutorial)
                {
                    hoverContainer.setLabel(true, GrUtils.getLocalizedString("core:hover_nopermit"));
                    mCrossHairColor = Color.red;
                }
            }

            if (!hoverContainer.deltaBar.IsAnimating() && mHoverPrecisionList.Count > 0)
            {
                // The damage preview is ceil(damage) times the mission's damageBoost, halved with
                // integer division beyond the gun's range, then multiplied by the body-part
                // multiplier. Damage 12.3 with a boost of 1 gives 13, which is halved to 6 out of
                // range, and a multiplier of 2 then gives 12.
                int damage = (int)Mathf.Ceil(mGun.currentUpgrade.damage) * (int)mission.damageBoost;
                if (Vector3.Distance(mHoverAnimal.position, mGun.getPosition()) > mGun.currentUpgrade.range)
                {
                    damage = damage / 2;
                }
                int bPercentage = GrSingleton<GrAnimalFactory>.instance.bodyPartTable.getBodyPartMultiplier(
                    mHoverAnimal.getCurrentPrecision(mission, mHoverPrecisionList));
                int damageAmount = bPercentage * damage;
                hoverContainer.deltaBar.ForceValue(mHoverAnimal.healthPercentage);
                hoverContainer.deltaBar.damageValue = mHoverAnimal.getHealthPercentageTakingDamage(damageAmount);
            }

            hoverContainer.deltaBar.isRayCasting = true;
        }

        updateContainerByPosition(hoverContainer, animal);
    }

    /// <summary>
    /// Screen-distance version of the hover label, used when the ray cast check is off. It finds
    /// active animals near the aim point, or near the screen centre when zoomed, and labels the
    /// nearest. If none is near, the label stays on the previous animal while its health bar
    /// animates, and otherwise it hides. Nothing shows unless the game is running and the crosshair
    /// is visible or zoomed.
    /// </summary>
    private void updateAnimalHoverText()
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        GrGameCamera camera = (GrGameCamera)GrSingleton<GrCameraManager>.getInstance().getActive();
        mCrossHairColor = Color.white;

        if (game.getState() != MainGame.eState.Running)
        {
            mHoverTextContainer.setActive(false);
            return;
        }

        if (mCrossHair == null || !mCrossHair.active)
        {
            if (!mIsZoom)
            {
                mHoverTextContainer.setActive(false);
                return;
            }
        }

        Vector3 crossHairPosition;
        if (mIsZoom)
        {
            crossHairPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }
        else
        {
            crossHairPosition = (Vector3)mGun.getCrossHairPosition();
        }

        GrAnimal[] activeAnimals = game.animalManager.getActiveAnimals();
        List<GrAnimal> hoverAnimals = new List<GrAnimal>();
        if (activeAnimals != null && activeAnimals.Length > 0)
        {
            float nearDist = float.MaxValue;
            for (int i = 0; i < activeAnimals.Length; i++)
            {
                // Attacking and flying animals are never labelled, and in stampede mode only
                // running or dead ones are.
                if (activeAnimals[i].getState() == GrAnimal.eState.ATTACK)
                {
                    continue;
                }
                if (activeAnimals[i].data.type == GrAnimalData.eType.Fly)
                {
                    continue;
                }
                if (Globals.sGameMode == Globals.EGameMode.Stampede && activeAnimals[i].getState() != GrAnimal.eState.RUN &&
                    activeAnimals[i].getState() != GrAnimal.eState.DEAD)
                {
                    continue;
                }

                //only check animal certain angle close to direction.
                Vector3 toItem = activeAnimals[i].position - camera.position;
                // Directions are compared on the horizontal plane only, so animals more than 35
                // degrees off the camera's facing are skipped whatever their height.
                toItem.y = 0;

                Vector3 forward = camera.getDirection();
                forward.y = 0;

                if (Vector3.Angle(toItem, forward) > 35)
                {
                    continue;
                }

                GameObject eyeObject = activeAnimals[i].eyeObj;
                GameObject rootObj = activeAnimals[i].rootObj;
                // A missing eye or root object logs a warning and ends the whole method for this
                // frame, leaving the label as it was.
                if (eyeObject == null || rootObj == null)
                {
                    GrDebug.warning(activeAnimals[i].name + "  eye  " + eyeObject + "  root  " + rootObj);
                    return;
                }

                Vector3 position = camera.getWorldToScreenPoint(eyeObject.transform.position);
                position.z = 0;

                Vector3 footPosition = camera.getWorldToScreenPoint(rootObj.transform.position);
                footPosition.z = 0;

                Vector3 averageFootEyePosition = camera.getWorldToScreenPoint(
                    (eyeObject.transform.position + rootObj.transform.position) / 2.0f);
                averageFootEyePosition.z = 0;

                float distanceToCeterOfScreen = Vector3.Distance(
                    averageFootEyePosition, crossHairPosition);

                float distanceFootToEye = Vector3.Distance(
                    averageFootEyePosition, position);

                // An animal counts as under the crosshair when its screen middle is within twice
                // the middle-to-eye distance plus the crosshair radius. With the eye 40 pixels
                // from the middle and a radius of 16, the aim point must be within 96 pixels.
                if (distanceToCeterOfScreen <= distanceFootToEye * 2 + mCrossHairRadius)
                {
                    if (hoverAnimals.Count == 0)
                    {
                        nearDist = distanceToCeterOfScreen;
                        hoverAnimals.Add(activeAnimals[i]);
                    }
                    else if (distanceToCeterOfScreen < nearDist)
                    {
                        // A closer animal is inserted at the front, so index 0 is always the
                        // nearest one found; farther ones are appended.
                        nearDist = distanceToCeterOfScreen;
                        hoverAnimals.Insert(0, activeAnimals[i]);
                    }
                    else
                    {
                        hoverAnimals.Add(activeAnimals[i]);
                    }
                }
            }
        }
        if (hoverAnimals.Count > 0 && !hoverAnimals[0].showFriendsName)
        {
            mHoverTextContainer.setActive(true);
            updateAnimalHoverContainer(mHoverTextContainer, hoverAnimals[0]);
            mHoverTextContainer.hoverAnimal = hoverAnimals[0];
        }
        else if (mHoverTextContainer.hoverAnimal != null &&
                 mHoverTextContainer.container != null &&
                 mHoverTextContainer.hoverAnimal.active &&
                 mHoverTextContainer.deltaBar.IsAnimating())
        {
            updateAnimalHoverContainer(mHoverTextContainer, mHoverTextContainer.hoverAnimal);
        }
        else
        {
            mHoverTextContainer.setActive(false);
        }
    }

    /// <summary>
    /// Fills a label for an animal and places it. Normal animals get their display name in white
    /// and a health bar. The label adds the distance in yards while an idle bow is held, and a
    /// no-permit note for a non-target in hunt missions outside tutorials. Hovering a hunt target
    /// resets the GPS arrow timer. Friend-named animals only get their health bar updated.
    /// </summary>
    private void updateAnimalHoverContainer(HoverTextContainer hoverContainer, GrAnimal animal)
    {
        if (!animal.showFriendsName)
        {
            GrAnimal prevHover = mHoverAnimal;
            mHoverAnimal = animal;
            GrEzGui.setText(hoverContainer.name.gameObject,
                string.Format("{0}", animal.data.displayName));
            hoverContainer.name.SetColor(Color.white);
            // The bar animates only for the animal already shown; a newly hovered animal snaps to
            // its health, so the bar does not slide from another animal's value.
            if (prevHover == animal)
            {
                hoverContainer.deltaBar.Value = animal.healthPercentage;
            }
            else
            {
                hoverContainer.deltaBar.ForceValue(animal.healthPercentage);
            }

            GrInGameMission mission = Main.instance.playerProfile.currentMission;
            string additionalInfo = string.Empty;
            if (mGun.getData().type == GrGunData.eGunType.Bow &&
                mGun.getState() == GrGun.eState.Idle)
            {
                GrGameCamera cam = GrSingleton<GrCameraManager>.instance.getActive() as GrGameCamera;
                int distance = (int)Vector3.Distance(cam.position, animal.position);
                // The distance is cast to int, so 23.8 shows as 23yds.
                additionalInfo = string.Format(" {0}yds", distance);
            }

            if (mission != null && GrMissionManager.isHunt(mission.missionType))
            {
                if (mission.isTargetAnimal(animal.name))
                {
                    mGPSArrowTimer = 0;
                }
                else if (!mission.mission.rule.isTutorial)
                {
                    additionalInfo = GrUtils.getLocalizedString("core:hover_nopermit") + additionalInfo;
                }
            }

            if (!string.IsNullOrEmpty(additionalInfo))
            {
                hoverContainer.setLabel(true, additionalInfo);
            }
        }
        else
        {
            hoverContainer.deltaBar.Value = animal.healthPercentage;
        }

        updateContainerByPosition(hoverContainer, animal);
    }

    /// <summary>
    /// Places the label one world unit above the animal's root height, converted from the game
    /// camera's screen pixels into the HUD camera's world space at z 1. Labels of normal animals
    /// whose y ends up above 384 are moved down to a y of 290; friend tags are not moved.
    /// </summary>
    private void updateContainerByPosition(HoverTextContainer hoverContainer, GrAnimal animal)
    {
        GrGameCamera camera = (GrGameCamera)GrSingleton<GrCameraManager>.getInstance().getActive();
        Vector3  worldPoint = animal.position;
        worldPoint.y = animal.rootObj.transform.position.y + 1.0f;
        Vector3 position = camera.getWorldToScreenPoint(worldPoint);
        position = mRenderCamera.ViewportToWorldPoint(new Vector3(
            (float)position.x / Screen.width, (float)position.y / Screen.height, 0));
        position.z = 1;
        hoverContainer.container.transform.position = position;

        if (!animal.showFriendsName)
        {
            if (hoverContainer.container.transform.position.y > 384)
            {
                Vector3 offset = new Vector3 (hoverContainer.container.transform.position.x, 290,
                                    hoverContainer.container.transform.position.z);
                hoverContainer.container.transform.position = offset;
            }
        }
    }

    /// <summary>
    /// Stampede-only pass over the friend name tags. A tag shows while its animal runs, or lies
    /// dead with the health bar still animating, and is within 110 degrees of the camera's facing.
    /// Tags whose animal or container is gone are destroyed and removed, iterating backwards so
    /// RemoveAt does not skip entries.
    /// </summary>
    private void updateFriendsHoverText()
    {
        if (Globals.sGameMode != Globals.EGameMode.Stampede)
        {
            return;
        }

        GrGameCamera camera = GrSingleton<GrCameraManager>.instance.getActive() as GrGameCamera;
        for (int i = mHoverContainerList.Count - 1; i >= 0; i--)
        {
            HoverTextContainer hoverContainer = mHoverContainerList[i];
            bool drawNameTag = false;
            if (hoverContainer.hoverAnimal != null && hoverContainer.container != null)
            {
                if ((hoverContainer.hoverAnimal.getState() == GrAnimal.eState.RUN) ||
                    (hoverContainer.hoverAnimal.getState() == GrAnimal.eState.DEAD && hoverContainer.deltaBar.IsAnimating()))
                {
                    //only check animal certain angle close to direction.
                    Vector3 toItem = hoverContainer.hoverAnimal.position - camera.position;
                    toItem.y = 0;

                    if (Vector3.Angle(toItem, camera.getDirection()) < 110.0f)
                    {
                        drawNameTag = true; 
                    }
                }

                if (drawNameTag)
                {
                    if (!hoverContainer.container.active)
                    {
                        hoverContainer.setActive(true);
                    }
                    updateAnimalHoverContainer(hoverContainer, hoverContainer.hoverAnimal);
                }
                else
                {
                    hoverContainer.setActive(false);
                }
            }
            else
            {
                UnityEngine.Object.Destroy(hoverContainer.container);
                mHoverContainerList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Casts the gun's test ray at the aim point plus a random spread offset. A hit maps its
    /// collider to the root object, and then to an animal by instance id. A live animal has its
    /// inner collisions and hit type checked, which refills mHoverPrecisionList. Returns false with
    /// a null animal otherwise.
    /// </summary>
    private bool doRaycast(out GrAnimal hitAnimal)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        Vector2 crossHair = mGun.getCrossHairPosition() + getAccuracyShift();
        Vector3 farPos = GrSingleton<GrCameraManager>.instance.getActive()
            .getScreenToWorldPoint(crossHair.x, crossHair.y);

        RaycastHit hit;
        Ray ray;
        if (mGun.shootTest(farPos, out hit, out ray))
        {
            GameObject hitRoot = GrSingleton<GrGameObjectFactory>.getInstance().getRootObject(hit.collider.gameObject);
            GrAnimal animal = game.animalManager.getObjectById(hitRoot.GetInstanceID());
            if (animal != null && animal.getState() != GrAnimal.eState.DEAD)
            {
                string[] boneNames;
                animal.checkInnerCollisions(hit, ray, out boneNames, mGun);
                animal.checkHitType(hit, boneNames, mHoverPrecisionList);
                hitAnimal = animal;
                return true;
            }
        }
        hitAnimal = null;
        return false;
    }

    /// <summary>
    /// Ray casts from the touch point into the scene. When the first object hit is tagged pickup,
    /// it collects that pickup and returns true. The ray starts at the world point found for the
    /// touch and continues along the camera-to-point direction.
    /// </summary>
    private bool checkForPickUp(Vector2 touchPosition)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        GrGameCamera camera = (GrGameCamera)GrSingleton<GrCameraManager>.getInstance().getActive();
        Vector3 farPos = camera.getScreenToWorldPoint(touchPosition.x, touchPosition.y);

        Ray ray = new Ray();
        Vector3 direction = farPos - camera.getTransform().position;
        direction.Normalize();
        ray.direction = direction;
        ray.origin = farPos;

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            GameObject hitObject = hit.collider.gameObject;
            if (hitObject.tag == "pickup")
            {
                GrPickUpItemManager pickUpItemManager = game.pickUpManager;
                GrPickUpItem item = pickUpItemManager.getPickUpItemById(hitObject.GetInstanceID());
                pickUpItemManager.pickUp(item);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Closes the pen list. It is also the delegate of the list's close button, hence the UI
    /// delegate signature.
    /// </summary>
    private void disablePenButtons(UIButton button, string arg)
    {
        if (mPenListObject != null)
        {
            UnityEngine.Object.Destroy(mPenListObject);
            mPenListObject = null;
        }
    }

    private void spawnAnimalsInAll(UIButton button, string penId)
    {
        Adventure game = Main.instance.currentGameMode as Adventure;
        game.spawnAnimalsInAll();
    }

    /// <summary>
    /// penId is the pen's instance id written as text by createPenListButtons. The current game
    /// mode must be an Adventure.
    /// </summary>
    private void spawnAnimalInPen(UIButton button, string penId)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        int id = int.Parse(penId);
        Adventure ad = game as Adventure;
        ad.spawnAnimalInPen(id);
    }

    private void addDebugBowCrossHairs()
    {
    }

    private void renderDebugCrossHair()
    {
    }

    /// <summary>
    /// Builds the normal crosshair from four arm sprites around an invisible centre sprite, plus
    /// the zoom crosshair. Both are parented to mRoot and start hidden. The radius starts at 20
    /// until updateCrossHair recomputes it.
    /// </summary>
    private void addCrosshair()
    {
        mCrossHair = UnityEngine.Object.Instantiate(
            Resources.Load("Core/GUI/Generic/UiPrefabSprite")) as GameObject;
        mZoomCrossHair = UnityEngine.Object.Instantiate(
            Resources.Load("Core/GUI/Generic/UiPrefabZoom")) as GameObject;

        if (mCrossHair == null)
        {
            return;
        }
        mCrossHair.transform.parent = mRoot.transform;

        // The centre sprite itself stays invisible; only the arms draw.
        mCrossHair.renderer.enabled = false;

        Sprite sprite = mCrossHair.GetComponent<Sprite>();
        if (sprite != null)
        {
            sprite.renderCamera = mRenderCamera;
        }

        mCrossHairRadius = 20.0f;

        int textureSize = 4;
        mCrossHairSprites = new Sprite[textureSize];
        for (int i = 0; i < textureSize; i++)
        {
            GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("Core/GUI/Generic/UiPrefabSpriteRight")) as GameObject;
            obj.transform.parent = mCrossHair.transform;

            // Arms are rotated 0, 90, 180 and 270 degrees, so one offset along local x spreads
            // them evenly, and every arm uses the breath_cross_hair image.
            obj.transform.localRotation = Quaternion.Euler(0, 0, i * 90);
            mCrossHairSprites[i] = obj.GetComponent<Sprite>();
            GrEzGui.setImage(mCrossHairSprites[i].gameObject, Main.instance.settings.getString("breath_cross_hair").value);
            mCrossHairSprites[i].renderCamera = mRenderCamera;
        }
        addDebugBowCrossHairs();

        mZoomCrossHair.transform.parent = mRoot.transform;
        mZoomCrossHair.SetActiveRecursively(false);
        showCrossHair(false);
    }

    /// <summary>
    /// Puts a consumable in its store slot. Items with a hudIndex outside the arrays are left out.
    /// </summary>
    private void initConsumables(StoreItem item)
    {
        PlayerProfile playerProfile = Main.instance.playerProfile;
        InventoryManager inventoryMan = playerProfile.inventoryManager;

        if (mInventory == null || item == null || item.hudIndex < 0 || item.hudIndex >= mStoreItems.Length)
        {
            return;
        }

        mStoreItems[item.hudIndex] = item;
    }

    /// <summary>
    /// Puts a bank item in its store slot, but only when a mission exists and the hudIndex is in
    /// range.
    /// </summary>
    private void initBankItems(BankItem item)
    {
        PlayerProfile playerProfile = Main.instance.playerProfile;
        GrInGameMission mission = playerProfile.currentMission;

        if (mInventory == null || mission == null || item == null || item.hudIndex < 0 || item.hudIndex >= mBankItems.Length)
        {
            return;
        }

        mBankItems[item.hudIndex] = item;
    }

    /// <summary>
    /// Answers the store's request for slot id in the given mode. Consumables report their name,
    /// description, price, icon and the quantity owned (0 when the item is not in the inventory).
    /// Hard currency items use the currency symbol and amount as the description and report a
    /// quantity of 0. Empty slots and other modes return null.
    /// </summary>
    private HUDStoreNew.ItemData queryItemData(HUDStoreNew.Mode mode, int id)
    {
        if (mode == HUDStoreNew.Mode.Consumables)
        {
            StoreItem item = mStoreItems[id];
            if (item != null)
            {
                InventoryItem inventoryItem = Main.instance.playerProfile.inventoryManager.getItem(item.purchaseId);
                HUDStoreNew.ItemData itemData = new HUDStoreNew.ItemData();
                itemData.name = item.displayName;
                itemData.description = item.description;
                itemData.inventoryFullId = item.fullId;
                itemData.priceString = item.getCostString();
                itemData.quantity = (inventoryItem == null) ? 0 : inventoryItem.quantity;
                itemData.iconPath = item.displayTexturePath;
                if (string.IsNullOrEmpty(itemData.iconPath))
                {
                    itemData.iconPath = item.displayTexturePath;
                }
                itemData.itemType = HUDStoreNew.ItemType.Consumable;
                return itemData;
            }
        }
        else if (mode == HUDStoreNew.Mode.HardCurrency)
        {
            BankItem item = mBankItems[id];
            if (item != null)
            {
                HUDStoreNew.ItemData itemData = new HUDStoreNew.ItemData();
                itemData.name = item.displayName;
                itemData.description = Globals.sCashCharacter + item.hardCurrency.ToString();
                itemData.inventoryFullId = item.fullId;
                itemData.priceString = item.displayPrice;
                itemData.quantity = 0;
                itemData.iconPath = item.displayTexturePath;
                if (string.IsNullOrEmpty(itemData.iconPath))
                {
                    itemData.iconPath = item.displayTexturePath;
                }
                itemData.itemType = HUDStoreNew.ItemType.HardCurrency;
                return itemData;
            }
        }
        return null;
    }

    /// <summary>
    /// Buys an item by id. Store items use their own purchase flow and report to onPurchaseDone.
    /// Any other id is looked up as a bank item by its purchase id and bought through
    /// GuiStoreUtils.purchaseIAP.
    /// </summary>
    private void storeBuy(string inventoryFullId)
    {
        if (string.IsNullOrEmpty(inventoryFullId))
        {
            return;
        }

        StoreItem item = mStoreItemMan.getItemById(inventoryFullId);
        if (item != null)
        {
            item.purchase(new StoreItem.OnPurChaseDoneCallBack(onPurchaseDone));    
        }
        else
        {
            GuiStoreUtils.purchaseIAP(Main.instance.purchaseManager.bankItemManager.getItemByIap(inventoryFullId),
                new GrIap.BuyCallback(onBuyIapResult));
        }
    }

    /// <summary>
    /// Uses a consumable from the store; ids not in the store manager are ignored.
    /// </summary>
    private void storeUse(string inventoryFullId)
    {
        if (string.IsNullOrEmpty(inventoryFullId))
        {
            return;
        }

        StoreItem item = mStoreItemMan.getItemById(inventoryFullId);
        if (item != null)
        {
            tryUseConsumable(item);
        }
    }

    /// <summary>
    /// Consumes one unit of an owned consumable in the current mission. Only when the consumable
    /// manager accepts it does the count drop by one, challenge and merit progress and analytics
    /// get the event, and the inventory button switch to the item's meter and icon. The store
    /// closes whenever the type check passes.
    /// </summary>
    private void tryUseConsumable(StoreItem storeItem)
    {
        InventoryItem item = Main.instance.playerProfile.inventoryManager.getItem(storeItem.purchaseId);
        if (item == null || item.type != InventoryItem.eType.Consumable)
        {
            return;
        }

        if (item.quantity > 0 && Main.instance.playerProfile.currentMission != null)
        {
            GrConsumableManager consumableManager = Main.instance.playerProfile.currentMission.consumableManager;
            GrConsumedItem consumedItem = consumableManager.consumeItem(item);
            if (consumedItem != null)
            {
                item.setQuantity(item.quantity - 1);
                GrSingleton<GrChallengeGroupManager>.instance.Update(GrMeritsManager.MeritType.Consumable, null, null, null, consumedItem, 0);
                GrSingleton<GrMeritsManager>.instance.updatePlayerMerit(null, GrMeritsManager.MeritType.Consumable, null, null, consumedItem, 0);
                Main.instance.flurry.logEvent(GrFlurry.eEvent.UseConsumable, item.fullId);

                consumedItem.setCurrentItem(item);
                mInventoryButton.percentageQuery = new ToggleMeter.PercentageQuery(consumedItem.percentageQuery);
                Texture texture = GrSingleton<GrResourceManager>.instance.getResource(storeItem.displayTexturePath) as Texture;
                if (texture != null)
                {
                    mInventoryButton.SetIcon(texture);
                }
            }
        }
        showInventory(false);
    }

    /// <summary>
    /// Forwards the purchase result to the store's UI.
    /// </summary>
    private void onPurchaseDone(StoreItem.PurchaseResult purchaseResult, StoreItem item)
    {
        mInventory.onPurchaseResponse(purchaseResult);
    }

    /// <summary>
    /// After a bank purchase the shared store handler runs first. On success in restricted mode the
    /// store closes. With a follow-up callback, it closes only once that callback returns true, and
    /// the callback is then cleared; without one, it closes straight away.
    /// </summary>
    private void onBuyIapResult(string iapId, GrIap.ePurchaseState state)
    {
        GuiStoreUtils.onBuyIapResult(Main.instance.purchaseManager.bankItemManager.getItemByIap(iapId), state);
        if (mInventory != null && state == GrIap.ePurchaseState.Success)
        {
            if (mInventory.isModeRestricted())
            {
                if (mAfterBuyingCallBack != null)
                {
                    if (mAfterBuyingCallBack(true))
                    {
                        showInventory(false);
                        mAfterBuyingCallBack = null;
                    }
                }
                else
                {
                    showInventory(false);
                }
            }
        }
    }

    /// <summary>
    /// Owned quantity, or 0 when the item is not in the inventory.
    /// </summary>
    private int queryQuantity(string fullId)
    {
        InventoryItem item = Main.instance.playerProfile.inventoryManager.getItem(fullId);
        if (item != null)
        {
            return item.quantity;
        }
        return 0;
    }

    /// <summary>
    /// Shows and enables both camera buttons only when not zoomed, the camera has a path and the
    /// mode is not stampede. Otherwise it hides them, disables their colliders and puts them in the
    /// disabled state.
    /// </summary>
    public void showCameraButtons(int index)
    {
        GrGameCamera camera = (GrGameCamera)GrSingleton<GrCameraManager>.instance.getActive();

        if (!mIsZoom && camera.cameraPath != null && Globals.sGameMode != Globals.EGameMode.Stampede)
        {
            if (mCameraLeftButtonRenderer != null && mCameraLeftButtonCollider != null)
            {
                mCameraLeftButtonRenderer.enabled = true;
                mCameraLeftButtonCollider.enabled = true;
                mLeftCameraButton.GetComponent<UIButton>().SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }

            if (mCameraRightButtonRenderer != null && mCameraRightButtonCollider != null)
            {
                mCameraRightButtonRenderer.enabled = true;
                mCameraRightButtonCollider.enabled = true;
                mRightCameraButton.GetComponent<UIButton>().SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
        }
        else
        {
            if (mCameraLeftButtonRenderer != null && mCameraLeftButtonCollider != null)
            {
                mCameraLeftButtonRenderer.enabled = false;
                mCameraLeftButtonCollider.enabled = false;
                mLeftCameraButton.GetComponent<UIButton>().SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }

            if (mCameraRightButtonRenderer != null && mCameraRightButtonCollider != null)
            {
                mCameraRightButtonRenderer.enabled = false;
                mCameraRightButtonCollider.enabled = false;
                mRightCameraButton.GetComponent<UIButton>().SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
        }
    }

    /// <summary>
    /// Slider callback. While zoomed, it stores the percentage on the gun, which toggleZoom reads
    /// back into the slider, and applies it to the camera. The knob name is recorded whether or not
    /// the HUD is zoomed.
    /// </summary>
    private void onChangeZoom(float zoom, float zoomAsPercentage)
    {
        GrGameCamera camera = (GrGameCamera)GrSingleton<GrCameraManager>.instance.getActive();
        if (camera != null && mIsZoom)
        {
            mGun.zoomValue = zoomAsPercentage;
            camera.setZoomLevel(zoomAsPercentage);
        }

        GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = mZoomSlider.zoomKnob.name;
    }

    /// <summary>
    /// Toggles the vision effect for the "xray" argument, compared in lower case. A maxTime of 0
    /// allows unlimited use. Otherwise the toggle works only while battery time is left, and opens
    /// the refill popup when it is empty. Turning the effect on picks infrared on night levels and
    /// x-ray elsewhere; from any other state it returns to normal.
    /// </summary>
    private void changeRenderMode(string argument)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        if (argument.ToLower() == "xray")
        {
            PlayerVisionManager visionManager = game.visionManager;

            if (game.getState() == MainGame.eState.Running)
            {
                GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = mXRayButton.name;
            }

            if (visionManager.maxTime == 0.0f || (visionManager.maxTime > 0.0f && visionManager.currentTime > 0.0f))
            {
                if (game.shaderManager.getState() == GrInGameShaderManager.eRenderState.Normal)
                {
                    var levelManager = GrSingleton<GrLevelManager>.instance;
                    var levelData = levelManager.getCurrentLevelData();
                    if (levelData.isNightLevel)
                    {
                        game.shaderManager.setState(GrInGameShaderManager.eRenderState.Infrared);
                    }
                    else
                    {
                        game.shaderManager.setState(GrInGameShaderManager.eRenderState.XRay);
                    }
                }
                else
                {
                    game.shaderManager.setState(GrInGameShaderManager.eRenderState.Normal);
                }
            }
            else
            {
                showXRayPopup();
            }
        }
    }

    /// <summary>
    /// Replaces any popup in mPopup with the refill popup, pausing the game and showing the top
    /// bar. Night vision uses the infrared wording. The button label is the currency symbol
    /// followed by refillCost, and the answer goes to xRayCallback.
    /// </summary>
    private void showXRayPopup()
    {
        if (mPopup != null)
        {
            mPopup.destroy();
            mPopup = null;
        }

        MainGame game = Main.instance.currentGameMode as MainGame; 

        game.setState(MainGame.eState.Paused);
        GrSingleton<GrGui>.instance.topBar.active = true;

        string friendlyMode = "core:generic_noBattery";
        string refillFriendlyMode = "core:xray_ranOutOfBattery";
        string buyFriendlyMode = "core:battery_refill_xray";

        if (game.visionManager.type == PlayerVisionManager.eType.Night)
        {
            refillFriendlyMode = "core:ired_ranOutOfBattery";
            buyFriendlyMode = "core:battery_refill_ired";
        }

        mPopup = PopupConfirmation.create("Core/Prefabs/PopUpXRayRefill");
        mPopup.setAllText(GrUtils.getLocalizedString(friendlyMode),
        GrUtils.getLocalizedString(refillFriendlyMode), Globals.sCashCharacter +
        game.visionManager.refillCost.ToString(), string.Empty);
        mPopup.setItemIcon("Core/GUI/Store/StoreItems/upgrade_xray_battery");
        mPopup.setItemName(GrUtils.getLocalizedString(buyFriendlyMode));
        mPopup.setCallback(new PopupBase.OnResponse(xRayCallback), string.Empty);
    }

    /// <summary>
    /// Applies mIsVisible to the whole HUD tree, then corrects the parts that must not simply
    /// follow it. Showing also resets the fire label, the GPS arrow, the attack prompt and border,
    /// and refreshes the stampede scores. Hiding removes the bow distance labels. Listeners are
    /// told the new state at the end, even when there is no root.
    /// </summary>
    private void updateVisibility()
    {
        if (mRoot != null)
        {
            // SetActiveRecursively turns on every child, including ones that should stay hidden,
            // such as the clock in tutorials and free hunts, so the corrections below must follow
            // it.
            mRoot.SetActiveRecursively(mIsVisible);

            GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
            if (Globals.sGameMode == Globals.EGameMode.Tutorial ||
               (currentMission != null && currentMission.mission.ruleProperties.ruleSet.missionType ==
                GrMissionManager.eMissionType.FreeHunt))
            {
                if (mTime != null && mTimeSpriteText != null)
                {
                    mTime.SetActiveRecursively(false);
                    mTimeSpriteText.enabled = false;
                }
            }

            if (mIsVisible)
            {
                showCameraButtons(-1);
                // Showing requires mInventoryButton, mGun, mGunButton, mZoomSlider and
                // mZoomSliderObject to exist.
                mInventoryButton.refreshIcon();
                mInventoryButton.GetComponent<UIButton>().SetControlState(UIButton.CONTROL_STATE.NORMAL);
                if (Globals.sGameMode == Globals.EGameMode.Stampede)
                {
                    updateStampdeScores();
                }

                if (mCompletionStatusMax <= 0 && mCompletionStatus != null)
                {
                    mCompletionStatus.gameObject.SetActiveRecursively(false);
                }

                if (mSecondaryGun == null)
                {
                    mGunButton.SetActiveRecursively(false);
                }

                switch (mGun.getData().fireType)
                {
                    case GrGunData.eFireType.NormalBow:
                        setFireButtonText("core:hud_draw");
                        break;
                    default:
                        setFireButtonText("core:hud_fire");
                        break;
                }

                if (mGPSArrow != null)
                {
                    mGPSArrow.setActive(false);
                }

                if (mAttackText != null)
                {
                    GameObject.Destroy(mAttackText.gameObject);
                    mAttackText = null;
                }
                showAttackBorder(false);
            }
            else
            {
                hideBowDistances();
            }

            updateReloadButtonVisibility();
            updateZoomButtonVisibility();

            // When not zoomed, the zoom crosshair, the knob renderers and the slider are turned
            // back off after the recursive activation above.
            if (mIsVisible && !mIsZoom)
            {
                mZoomCrossHair.SetActiveRecursively(false);

                MeshRenderer[] renderers = mZoomSlider.zoomKnob.gameObject.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].enabled = mIsZoom;
                }

                if (mGun.getData().type == GrGunData.eGunType.Bow)
                {
                    mZoomSliderObject.SetActiveRecursively(false);
                }
                else
                {
                    mZoomSliderObject.SetActiveRecursively(mIsZoom);
                }
            }

            if (mGunButton != null)
            {
                mGunButton.SetActiveRecursively(!mIsZoom && mIsVisible);
            }

            if (mInventory != null && mIsVisible)
            {
                setInventoryActiveRecursively(mShowInventory);
            }

            for (int i = 0; i < mXRayRenderer.Length; i++)
            {
                mXRayRenderer[i].enabled = mIsVisible;
            }

            for (int i = 0; i < mBulletContainerRenderer.Length; i++)
            {
                mBulletContainerRenderer[i].enabled = mIsVisible;
            }

            for (int i = 0; i < mBulletContainerCollider.Length; i++)
            {
                mBulletContainerCollider[i].enabled = mIsVisible;
            }

            // The combo meter is considered only in a stampede game with a mission; setComboTimer
            // then shows or hides it from the kill streak.
            if (mComboMeter != null && mIsVisible)
            {
                MainGame game = Main.instance.currentGameMode as MainGame;
                if (game != null && currentMission != null && Globals.sGameMode == Globals.EGameMode.Stampede)
                {
                    setComboTimer(currentMission);
                }
                else
                {
                    mComboMeter.gameObject.SetActiveRecursively(false);
                }
            }
        }
        sendEventVisibilityChanged(mIsVisible);
    }

    /// <summary>
    /// Enables or disables the first collider of every registered button, leaving their appearance
    /// unchanged, and then notifies listeners.
    /// </summary>
    public void setActiveAllButtons(bool active)
    {
        if (mOnScreenButtons != null)
        {
            foreach (KeyValuePair<string, GameObject> kvp in mOnScreenButtons)
            {
                Collider c = kvp.Value.GetComponentInChildren<Collider>();
                if (c != null)
                {
                    c.enabled = active;
                }
            }
        }
        sendEventActiveChanged(active);
    }

    /// <summary>
    /// Re-enables the two camera buttons' colliders. The dictionary keys are UIButton names, which
    /// in Unity equal their GameObject names, so the GameObject name finds the entry.
    /// </summary>
    public void restoreColliderForSpecificButton()
    {
        mOnScreenButtons[mLeftCameraButton.name].collider.enabled = true;
        mOnScreenButtons[mRightCameraButton.name].collider.enabled = true;
    }

    /// <summary>
    /// Outside tutorials and while the HUD is visible, the ammo display hides for guns with one
    /// round or fewer in total, and shows otherwise.
    /// </summary>
    private void updateReloadButtonVisibility()
    {
        if (!GrSingleton<GrTutorialManager>.instance.active && mIsVisible && mGun != null)
        {
            if (mGun.totalBulletCount <= 1)
            {
                mBulletContainer.gameObject.SetActiveRecursively(false);
            }
            else
            {
                mBulletContainer.gameObject.SetActiveRecursively(mIsVisible);
            }
        }
    }

    /// <summary>
    /// The zoom button shows only for a gun that can zoom while the HUD is visible, with its toggle
    /// matching the zoom state.
    /// </summary>
    private void updateZoomButtonVisibility()
    {
        if (mZoomButton != null)
        {
            if (mGun == null || !mGun.canZoom())
            {
                mZoomButton.gameObject.SetActiveRecursively(false);
            }
            else
            {
                mZoomButton.gameObject.SetActiveRecursively(true && mIsVisible);
                mZoomButton.SetToggleState(mIsZoom ? "Active" : "Normal");
            }
        }
    }

    /// <summary>
    /// Starts a reload whatever the game state. In a running tutorial game the tutorial system is
    /// paused as well.
    /// </summary>
    private void onPressReloadButton(string argument)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        if (mGun != null)
        {
            if (game.getState() == MainGame.eState.Running)
            {
                GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = mBulletContainer.GetComponent<UIButton>().name;
                if (GrSingleton<GrTutorialManager>.instance.active && Globals.sGameMode == Globals.EGameMode.Tutorial)
                {
                    GrSingleton<GrTutorialManager>.instance.PauseTutorialSystem = true;
                }
            }
            mGun.reload();
        }
    }

    /// <summary>
    /// Asks the game to swap weapons through the "changeGun" callback, unless zoomed or the gun is
    /// walking or firing.
    /// </summary>
    private void onPressGunButton(string argument)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        if (!mIsZoom && mGun != null)
        {
            if (mGun.getState() != GrGun.eState.Walk && mGun.getState() != GrGun.eState.Fire)
            {
                mInGameCallback("changeGun");
            }
        }
        if (game.getState() == MainGame.eState.Running && !mIsZoom && GrSingleton<GrTutorialManager>.instance.active)
        {
            GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = mGunButton.GetComponent<UIButton>().name;
        }
    }

    /// <summary>
    /// The argument gives the direction: -1 presses the left button, and any other number presses
    /// the right one. Putting the button in ACTIVE is what updateCameraButtons reads to move the
    /// camera. A non-numeric argument makes int.Parse throw.
    /// </summary>
    private void onPressChangeCamera(string argument)
    {
        int id = int.Parse(argument);
        MainGame game = Main.instance.currentGameMode as MainGame;
        if (id == -1)
        {
            UIButton button = mLeftCameraButton.GetComponent<UIButton>();
            button.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
            if (game.getState() == MainGame.eState.Running)
            {
                GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = button.name;
            }
        }
        else
        {
            UIButton button = mRightCameraButton.GetComponent<UIButton>();
            button.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
            if (game.getState() == MainGame.eState.Running)
            {
                GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = button.name;
            }
        }
    }

    /// <summary>
    /// Opens a new pause menu unless the game is already paused. It hides the HUD, pauses the game,
    /// and also hides the zoom, weapon, fire and inventory buttons. setVisible(true) on continue
    /// brings these back through updateVisibility.
    /// </summary>
    public void onPressPauseButton(string argument)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        if (game.getState() == MainGame.eState.Paused)
        {
            return;
        }

        destroyPauseScreen();
        mPauseMenu = new PauseMenu(null);
        mPauseMenu.onPressContinue = new PauseMenu.OnButtonPress(onPressContinue);
        mPauseMenu.onPressExit = new PauseMenu.OnButtonPress(onPressExit);

        setVisible(false);
        game.setState(MainGame.eState.Paused);

        GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = mPauseButton.GetComponent<UIButton>().name;
        if (Main.instance.playHaven != null)
        {
            Main.instance.playHaven.onPauseMenu();
        }
        mZoomButton.gameObject.SetActiveRecursively(false);
        mGunButton.SetActiveRecursively(false);
        mFireButton.SetActiveRecursively(false);
        mInventoryButton.gameObject.SetActiveRecursively(false);
    }

    public void OnClickButton(UIButton button, string param)
    {
        GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = button.name;
    }

    /// <summary>
    /// Saves the profile and then the achievement, challenge and merit progress, counts the hunt
    /// toward mission completion, closes any running tutorial, and then leaves the game mode.
    /// </summary>
    private void onPressExit()
    {
        Main.instance.playerProfile.save();

        destroyPauseScreen();
        GrSingleton<GrChallengeGroupManager>.instance.increaseMissionCompletionCountForHunt(true);
        GrSingleton<Achievements>.instance.save();
        GrSingleton<GrChallengeGroupManager>.instance.save();
        GrSingleton<GrMeritsManager>.instance.save();
        GrSingleton<GrMeritsManager>.instance.postPercentageOfAchievementForPlayer(false);
        if (GrSingleton<GrTutorialManager>.instance.CurrentTutorial != null)
        {
            GrSingleton<GrTutorialManager>.instance.CurrentTutorial.setFinished();
            GrSingleton<GrTutorialMessageSystem>.instance.resetTutorialMessageSystem();
            GrSingleton<GrTutorialManager>.instance.CurrentTutorial = null;
        }
        Main.instance.currentGameMode.quitGameMode();
    }

    /// <summary>
    /// Closes the pause menu, shows the HUD and resumes play.
    /// </summary>
    private void onPressContinue()
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        destroyPauseScreen();
        setVisible(true);
        game.setState(MainGame.eState.Running);
    }
    
    /// <summary>
    /// Leaves the game for the front end after saving challenge progress. It loads FE_Main2 when
    /// challenges are not being rendered, or the main front end scene when nothing was completed
    /// from the active challenge and the player level did not change. In any other case only the
    /// pause menu closes.
    /// </summary>
    private void onGuiShowChallenge(string argument)
    {
        destroyPauseScreen();
        if (GrSingleton<GrChallengeGroupManager>.instance.RenderChallenges == false)
        {
            Main main = Main.instance;
            if (GrSingleton<GrChallengeGroupManager>.instance != null)
            {
                GrSingleton<GrChallengeGroupManager>.instance.save();
            }
            main.loadScene("FE_Main2");
        }
        else if (GrSingleton<GrChallengeGroupManager>.instance.CompletedFromActiveChallenge == 0 &&
            GrSingleton<GrChallengeGroupManager>.instance.PlayerLevelChanged == false)
        {
            Main main = Main.instance;
            if (GrSingleton<GrChallengeGroupManager>.instance != null)
            {
                GrSingleton<GrChallengeGroupManager>.instance.save();
            }
            main.loadScene(Main.frontEndSceneName);
        }
    }

    /// <summary>
    /// Inventory button. In a running game it toggles the store. When the game is not running but
    /// the store is open, for example after showInventoryToBuyCash paused it, the store is closed,
    /// and a pending cash follow-up is first told that nothing was bought.
    /// </summary>
    private void onGuiInventory(string argument)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        if (game.getState() == MainGame.eState.Running)
        {
            showInventory(!mShowInventory, true);
            GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = mInventoryButton.name;
        }
        else if (mShowInventory)
        {
            if (mInventory.isModeRestricted() && mAfterBuyingCallBack != null)
            {
                mAfterBuyingCallBack(false);
            }
            showInventory(!mShowInventory, true);
            GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = mInventoryButton.name;
        }
    }

    public void showInventoryToBuyCash(CallBackAfterBuyingCash callback)
    {
        showInventoryToBuyCash(0, callback);
    }

    /// <summary>
    /// Opens the store locked to hard currency, with the amount needed. The callback is kept for
    /// onBuyIapResult or onGuiInventory to call.
    /// </summary>
    public void showInventoryToBuyCash(uint hardCurrencyNeeded, CallBackAfterBuyingCash callback)
    {
        mAfterBuyingCallBack = callback;

        mInventory.setHardCurrencyNeeded(hardCurrencyNeeded);
        mInventory.setModeRestricted(HUDStoreNew.Mode.HardCurrency);

        showInventory(true);
    }

    public void showInventory(bool b)
    {
        showInventory(b, false);
    }

    /// <summary>
    /// Opens or closes the in-game store. The HUD is hidden while the store is open and shown
    /// afterwards, except in the Finished and MatingCall states, which also keep their game state
    /// on close. Opening pauses the game, refreshes online data, starts in consumables mode and
    /// logs whether the player opened it. Closing clears any mode restriction, restores the
    /// inventory button and resumes play.
    /// </summary>
    public void showInventory(bool b, bool playerOpened)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        mShowInventory = b;
        if (mInventory != null)
        {
            if (game.getState() != MainGame.eState.Finished && game.getState() != MainGame.eState.MatingCall)
            {
                setVisible(!mShowInventory);
            }

            setInventoryActiveRecursively(mShowInventory);
            if (mShowInventory)
            {
                game.setState(MainGame.eState.Paused);
                Main.instance.purchaseManager.applyOnlineInformation();
                mInventory.setMode(HUDStoreNew.Mode.Consumables);
                mInventory.onVisible();
                Main.instance.flurry.logEvent(GrFlurry.eEvent.OpenInGameStore,
                    playerOpened ? 1 : 0);
            }
            else
            {
                mInventory.clearModeRestriction();
                mInventoryButton.gameObject.SetActiveRecursively(true);
                mInventoryButton.refreshIcon();

                if(game.getState() != MainGame.eState.Finished && game.getState() != MainGame.eState.MatingCall)
                    game.setState(MainGame.eState.Running);
            }
        }
    }

    /// <summary>
    /// The top bar follows the store, and enableButtons(true, false, false) is applied in both
    /// cases.
    /// </summary>
    public void setInventoryActiveRecursively(bool b)
    {
        mInventory.gameObject.SetActiveRecursively(b);
        GrSingleton<GrGui>.instance.topBar.active = b;
        GrSingleton<GrGui>.instance.topBar.enableButtons(true, false, false);
    }

    public void resetComboTimer()
    {
        mComboTimer = 0.0f;
    }

    /// <summary>
    /// Shows the combo meter with the multiplier for the current streak, or hides it and resets the
    /// timer when there is no streak. The index is the kill count clamped to the array, so with
    /// four multipliers and a streak of 6 the last one is shown.
    /// </summary>
    public void setComboTimer(GrInGameMission currentMission)
    {
        if (mComboMeter == null)
        {
            return;
        }

        if (currentMission == null || currentMission.serialKillCount == 0)
        {
            mComboMeter.gameObject.SetActiveRecursively(false);
            mComboTimer = 0.0f;
        }
        else
        {
            mComboMeter.gameObject.SetActiveRecursively(true);
            int id = (int)Mathf.Clamp((int)currentMission.serialKillCount, 0, currentMission.mission.rule.comboMultiplerArray.Length-1);
            mComboMeter.text.Text = string.Format("{0}X", currentMission.mission.rule.comboMultiplerArray[id]);
        }
    }

    /// <summary>
    /// Multiplier for the streak so far, indexed by kill count minus one and clamped, so a streak
    /// of 1 uses the first entry. Returns 1 when the meter is hidden or there is no streak.
    /// </summary>
    public int getComboMultipler(GrInGameMission currentMission)
    {
        if (mComboMeter.gameObject.active && currentMission.serialKillCount > 0)
        {
            int id = (int)Mathf.Clamp((int)currentMission.serialKillCount - 1, 0, currentMission.mission.rule.comboMultiplerArray.Length-1);
            return currentMission.mission.rule.comboMultiplerArray[id];
        }
        return 1;
    }

    /// <summary>
    /// Builds five labels for 20, 30, 40, 50 and 60 under a new PinText object on mRoot. They sit
    /// at an x of 130 with fixed y offsets running from 65 down to -110.
    /// </summary>
    public void showBowDistances(Vector3 worldPosition)
    {
        GrGameCamera camera = (GrGameCamera)GrSingleton<GrCameraManager>.getInstance().getActive();

        Vector3 pinPosition = new Vector3(130, 0, 0);

        mPinDistances = new GameObject("PinText");
        mPinDistances.transform.parent = mRoot.transform;

        int[] YOffset = new int[] { 65, 32, -15, -55, -110 };
        int[] distances = new int[] { 20, 30, 40, 50, 60 };
        Debug.Log(pinPosition);
        mPinDistanceText = new SpriteText[5];
        for (int i = 0; i < 5; i++)
        {
            GameObject pinText = UnityEngine.Object.Instantiate(
                Resources.Load("Core/GUI/Generic/UIPrefabText")) as GameObject;
            SpriteText text = pinText.GetComponent<SpriteText>();
            text.Text = string.Format("{0}", distances[i]);
            mPinDistanceText[i] = text;
            pinText.transform.position = pinPosition + new Vector3(0, YOffset[i], 0);
            pinText.transform.parent = mPinDistances.transform;
        }
    }

    /// <summary>
    /// Destroys the labels and clears both references, which update's fade code checks.
    /// </summary>
    public void hideBowDistances()
    {
        if (mPinDistances != null)
        {
            UnityEngine.Object.Destroy(mPinDistances);
            mPinDistances = null;
            mPinDistanceText = null;
        }
    }

    /// <summary>
    /// Loads the hit image for the chosen width into the border sprite, then reapplies the sprite's
    /// current colour and caches it.
    /// </summary>
    public void setNextAttackImage()
    {
        if (mAttackSprite.active)
        {
            string spriteImagePath = string.Format("Core/GUI/HitImages/Hit_01_{0}", mAttakSpriteWidth);
            HelpItem_info helpItem = mAttackSprite.gameObject.GetComponent<HelpItem_info>();
            helpItem.setSpriteImage(spriteImagePath);
            mAttackSpirteColor = mAttackSprite.Color;
            mAttackSprite.SetColor(mAttackSpirteColor);
        }
    }

    /// <summary>
    /// Switches the border only on a change. Hiding resets the cached alpha to 0 and the fade
    /// direction to inward, so the next show starts transparent.
    /// </summary>
    public void showAttackBorder(bool active)
    {
        if (mAttackSprite != null && mAttackSprite.active != active)
        {
            mAttackSprite.active = active;
            setNextAttackImage();

            if (!active)
            {
                mAttackSpirteColor.a = 0.0f;
                mIsAttackFadingIn = true;
            }
        }
    }

    /// <summary>
    /// Pulses the border alpha while it is shown. It fades in at 2 per second, 0.5 s from clear to
    /// solid, then out at 1.2 per second, about 0.83 s back to clear, and repeats.
    /// </summary>
    private void updateAttackBorder(float deltaTime)
    {
        if (mAttackSprite != null && mAttackSprite.gameObject.active)
        {
            float lightningStrikeSpeed = 2.0f;

            if (mIsAttackFadingIn)
            {
                mAttackSpirteColor.a += deltaTime * lightningStrikeSpeed;
                if (mAttackSpirteColor.a >= 1.0f)
                {
                    mIsAttackFadingIn = false;
                    mAttackSpirteColor.a = 1.0f;
                }
            }
            else
            {
                mAttackSpirteColor.a -= (deltaTime * lightningStrikeSpeed) * 0.6f;
                if (mAttackSpirteColor.a <= 0.0f)
                {
                    mIsAttackFadingIn = true;
                    mAttackSpirteColor.a = 0.0f;
                }
            }

            mAttackSprite.SetColor(mAttackSpirteColor);
        }
    }
    
    /// <summary>
    /// Advances the combo timer only while the meter is shown, play is running and no wave popup is
    /// up.
    /// </summary>
    private void updateComboMeter(float deltaTime)
    {
        if (mComboMeter != null)
        {
            if (mComboMeter.gameObject.active)
            {
                Stampede game = Main.instance.currentGameMode as Stampede;

                if (!game.isShowingWavePopup && game.getState() == MainGame.eState.Running)
                {
                    mComboTimer += deltaTime;
                    mComboMeter.percentageQuery = new ToggleMeter.PercentageQuery(queryComboTime);
                }
            }
        }
    }

    /// <summary>
    /// Sends the shot through the "fire" callback, then updates the ammo display and records the
    /// fire button as the last button used.
    /// </summary>
    private void shootBullet()
    {
        mInGameCallback("fire");
        removeBullet();

        if (GrSingleton<GrOnScreenButtonInfo>.instance != null)
        {
            GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = mFireButton.name;
        }
    }

    /// <summary>
    /// Starts a shot only in a running game, with an idle gun that is not already firing. Every gun
    /// except bows and semi-automatics disables the button, which resetFireButton or
    /// updateCameraButtons re-enables once the gun is idle again. update then decides when the
    /// bullet leaves.
    /// </summary>
    private void onPressFireButton(string argument)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        if (game.getState() == MainGame.eState.Running)
        {

            if (mGun != null && !mGun.isFired() && !mFired && mGun.getState() == GrGun.eState.Idle)
            {
                var gunType = mGun.getData().type;
                var gunFireType = mGun.getData().fireType;
                if (gunType != GrGunData.eGunType.Bow && gunFireType != GrGunData.eFireType.SemiAutomatic)
                {
                    disableFireButton();
                }
                mGun.fire();
                mFired = true;
            }
        }
    }

    /// <summary>
    /// The refusal test reads as (not zoomed and gun not idle) or camera moving. Entering zoom
    /// needs an idle gun, and no change is allowed while the camera pans. Either way the toggle is
    /// set back to match mIsZoom, so the button's look follows the actual zoom state.
    /// </summary>
    private void onPressZoomButton(string argument)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        if (GrSingleton<GrOnScreenButtonInfo>.instance != null && game.getState() == MainGame.eState.Running)
        {
            GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = mZoomButton.name;
        }

        GrGameCamera camera = (GrGameCamera)GrSingleton<GrCameraManager>.instance.getActive();
        if (!mIsZoom && mGun.getState() != GrGun.eState.Idle || camera.moveSpeed != 0.0f)
        {
            mZoomButton.SetToggleState(mIsZoom ? "Active" : "Normal");
            return;
        }

        mInGameCallback("toggleZoom");
        mZoomButton.SetToggleState(mIsZoom ? "Active" : "Normal");
    }

    /// <summary>
    /// Labels the button with the infrared text on night levels and the x-ray text elsewhere.
    /// </summary>
    private void setXRayButtonText(GameObject xrayButton)
    {
        if (xrayButton != null)
        {
            var levelManager = GrSingleton<GrLevelManager>.instance;
            var levelData = levelManager.getCurrentLevelData();
            var component = xrayButton.GetComponentInChildren<SpriteText>();
            if (levelData.isNightLevel)
            {
                GrEzGui.setLocalizedText(component, "core:hud_ired_button");
            }
            else
            {
                GrEzGui.setLocalizedText(component, "core:hud_xray_button");
            }
        }
    }

    /// <summary>
    /// Applies the localization key to every text under the fire button.
    /// </summary>
    private void setFireButtonText(string locKey)
    {
        if (mFireButton != null)
        {
            var components = mFireButton.GetComponentsInChildren<SpriteText>();
            for (int i = 0; i < components.Length; ++i)
            {
                GrEzGui.setLocalizedText(components[i], locKey);
            }
        }
    }

    /// <summary>
    /// Meter query for the combo window. The window length comes from comboSecondsArray, indexed by
    /// streak minus one and clamped. Once the timer passes the window, the streak is reset and the
    /// meter hidden. Otherwise the fill is the time left: a 4 s window after 1 s gives 0.75.
    /// Returns false when the meter should not fill.
    /// </summary>
    private bool queryComboTime(out float percentage)
    {
        GrInGameMission mission = Main.instance.playerProfile.currentMission;
        percentage = 0.0f;
        if (mission == null || mission.serialKillCount == 0)
        {
            mComboMeter.gameObject.SetActiveRecursively(false);
            mComboTimer = 0.0f;
            return false;           
        }

        int id = (int)Mathf.Clamp((int)mission.serialKillCount - 1, 0, mission.mission.rule.comboSecondsArray.Length-1);
        if (mComboTimer > mission.mission.rule.comboSecondsArray[id])
        {
            mission.resetSerialKill();
            mComboTimer = 0.0f;
            mComboMeter.gameObject.SetActiveRecursively(false);
            return false;    
        }
        else if (mComboMeter.gameObject.active)
        {
            float duration = mission.mission.rule.comboSecondsArray[id];
            percentage = 1.0f - (mComboTimer / duration);
        }
        return true;
    }


    /// <summary>
    /// The fill is current over maximum vision time. A maxTime of 0, which changeRenderMode treats
    /// as unlimited, reports a full meter and returns false.
    /// </summary>
    private bool queryXRayPercentage(out float percentage)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        PlayerVisionManager visionManager = game.visionManager;
        if (visionManager.maxTime != 0.0f)
        {
            percentage = visionManager.currentTime / visionManager.maxTime;
            return true;
        }
        percentage = 1.0f;
        return false;
    }

    /// <summary>
    /// Gives every component of type T under obj that implements IUseCamera the camera to render
    /// with.
    /// </summary>
    private void assignRenderCameraInChildren<T>(GameObject obj, Camera cam) where T : Component
    {
        if (obj != null)
        {
            T[] children = obj.GetComponentsInChildren<T>();
            if (children != null)
            {
                foreach (T child in children)
                {
                    IUseCamera hasCam = child as IUseCamera;
                    if (hasCam != null)
                    {
                        hasCam.RenderCamera = cam;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the HUD camera by name if none is cached, then assigns it to the sprite roots and
    /// screen placements under obj.
    /// </summary>
    private void assignRenderCameraInChildren(GameObject obj, string camName)
    {
        if (mRenderCamera == null)
        {
            findRenderCamera(camName);
        }

        assignRenderCameraInChildren<SpriteRoot>(obj, mRenderCamera);
        assignRenderCameraInChildren<EZScreenPlacement>(obj, mRenderCamera);
    }

    /// <summary>
    /// Takes the first enabled camera with the given name, falling back to Camera.main.
    /// </summary>
    private void findRenderCamera(string camName)
    {
        mRenderCamera = Array.Find(Camera.allCameras, delegate(Camera a) { return (a.name == camName); });
        if (mRenderCamera == null)
        {
            mRenderCamera = Camera.main;
        }
    }

    /// <summary>
    /// Adds the stampede score panel under mRoot and binds its three rows. Leader0 is the row above
    /// the player, Leader1 the player and Leader2 the row below, matching updateStampdeScores.
    /// </summary>
    private void createScorePrefabs()
    {
        GameObject scoreObject = safeInstantiate("Core/GUI/Generic/UiPrefabStampedeScores");
        if (scoreObject != null)
        {
            GrUnity.addChild(mRoot, scoreObject);
            mBottomScore = new StampedeScoreContainer(GrUnity.findChild(scoreObject, "Leader2"));
            mPlayerScore = new StampedeScoreContainer(GrUnity.findChild(scoreObject, "Leader1"));
            mTopScore = new StampedeScoreContainer(GrUnity.findChild(scoreObject, "Leader0"));
        }
    }

    /// <summary>
    /// Handles to one floating animal label. As a struct it is copied on assignment and when passed
    /// as an argument. Its fields are references, so changes to the shared objects show through
    /// every copy, but reassigning a field of a copy does not reach the original.
    /// </summary>
    private struct HoverTextContainer
    {
        public GameObject container;
        public SpriteText name;
        public SpriteText labelText;
        public UIDeltaBar deltaBar;
        public GrAnimal hoverAnimal;

        /// <summary>
        /// Expects the prefab to have Name and Label children and a UIDeltaBar; the extra label
        /// starts hidden.
        /// </summary>
        public HoverTextContainer(GameObject obj, GrAnimal animal)
        {
            container = obj;
            name = GrUnity.findChild(container, "Name").GetComponent<SpriteText>();
            labelText = GrUnity.findChild(container, "Label").GetComponent<SpriteText>();
            deltaBar = container.GetComponentInChildren<UIDeltaBar>();
            hoverAnimal = animal;
            deltaBar.type = UIDeltaBar.EType.ANIMAL;

            labelText.gameObject.active = false;
        }

        /// <summary>
        /// Does nothing without a container. Every call also clears and hides the extra label, so
        /// setLabel must come after it each frame.
        /// </summary>
        public void setActive(bool active)
        {
            if (container == null)
            {
                return;
            }
            container.gameObject.active = active;
            name.gameObject.active = active;
            deltaBar.gameObject.SetActiveRecursively(active);
            labelText.gameObject.active = false;
            labelText.Text = string.Empty;
        }

        public void setLabel(bool active, string text)
        {
            labelText.Text = text;
            labelText.gameObject.active = active;
        }
    }

    /// <summary>
    /// Bank button from the top bar: switches an open store to hard currency, except during
    /// tutorials.
    /// </summary>
    private void onFEBank(string arg)
    {
        if (!GrSingleton<GrTutorialManager>.instance.active && mShowInventory)
        {
            mInventory.setMode(HUDStoreNew.Mode.HardCurrency);
        }
    }

    /// <summary>
    /// One score row, with a rank-and-name text and a score text.
    /// </summary>
    private struct StampedeScoreContainer
    {
        public GameObject container;
        public SpriteText name;
        public SpriteText score;

        public StampedeScoreContainer(GameObject obj)
        {
            container = obj;
            name = GrUnity.findChild(container, "rankAndName").GetComponent<SpriteText>();
            score = GrUnity.findChild(container, "score").GetComponent<SpriteText>();
        }

        /// <summary>
        /// Rank and name share one text, separated by a space.
        /// </summary>
        public void setText(string serialNo, string playerName, string playerScore)
        {
            GrEzGui.setText(name.gameObject, serialNo + " " + playerName);
            GrEzGui.setText(score.gameObject, playerScore);
        }
    }

    /// <summary>
    /// Picks the border prefab by exact screen width. Widths of 480, 960 and 1024 have their own
    /// prefabs, and any other width uses the last prefab with 2048-wide hit images. The border
    /// starts inactive.
    /// </summary>
    private void createAttackSprite()
    {
        UnityEngine.Object obj = null;

        if (Screen.width == 480)
        {
            obj = Resources.Load("Core/Prefabs/HelpItem3GS");
        }
        else if (Screen.width == 960)
        {
            obj = Resources.Load("Core/Prefabs/HelpItemiPhone");
        }
        else if (Screen.width == 1024)
        {
            obj = Resources.Load("Core/Prefabs/HelpItemiPad");
        }
        else
        {
            mAttakSpriteWidth = 2048;
            obj = Resources.Load("Core/Prefabs/HelpItemiPad3");
        }
        GameObject aObj = UnityEngine.Object.Instantiate(obj) as GameObject;
        mAttackSprite = aObj.GetComponent<SimpleSprite>();
        aObj.SetActiveRecursively(false);
    }
}
