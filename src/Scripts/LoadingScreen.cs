/*
 * Runs the loading overlay: a root object found in the scene or instantiated from a prefab, kept
 * across scene loads, whose menu component shows the title, tips, flavor messages and progress
 * bar. Callers pass load progress to update each frame. Reaching 1.0 switches to the complete
 * state, and a drop after completion returns to loading. DetailedHunt mode also shows mission info
 * and a rare-hunt search panel, and it waits for a fullscreen tap after loading, while Simple mode
 * counts as dismissed at once. Setting visible to false destroys the objects and clears the
 * resource manager.
 */
using UnityEngine;

public class LoadingScreen
{
	public enum DisplayMode
	{
		Simple,
		DetailedHunt,
	}

	public delegate void OnButtonPress();

	public OnButtonPress onPressContinue = null;
	public OnButtonPress onPressExit = null;

	private GameObject mRootGameObject = null;
	private GameObject mBackgroundGameObject = null;
	private LoadingScreen_MainGUIO mMenu = null;
	private RareHuntSearchUI mRareHuntGUI = null;
	
	private DisplayMode mDisplayMode = DisplayMode.Simple;
	
	/// <summary>
	/// Returned by dismissedByPlayer; set at once in Simple mode, or by a fullscreen tap once
	/// progress reaches 1.
	/// </summary>
	private bool mDismissed = false;
	/// <summary>
	/// Last progress passed to update; comparing it with the new value detects entering and leaving
	/// completion.
	/// </summary>
	private float mProgress = 0;

	private GrMission mMission = null;

	private int mLoadingTipCount = 0;
	/// <summary>
	/// Seconds per flavor message, and also the period of the repeating bar sweep in
	/// calculateProgressBarValue.
	/// </summary>
	private float mLoadingMessageTime = 2.0f;
	private float mLoadingMessageChangedRealTime = 0;
	private int mLoadingMessageCount = 0;
	private int mLoadingMessageIndex = 0;

	private HuntListItem mHuntItem = null;

	private GameObject mTrophy = null;

	/// <summary>
	/// Finds or builds the overlay at once, in Simple mode.
	/// </summary>
	public LoadingScreen()
	{
		mDisplayMode = DisplayMode.Simple;
		create();
	}

	public bool dismissedByPlayer()
	{
		return mDismissed;
	}
	
	public void setParent(Transform parent)
	{
		if(mRootGameObject != null)
		{
			mRootGameObject.transform.parent = parent;
		}
	}

	public void setMission(GrMission mission)
	{
		mMission = mission;
	}

	public void refreshData()
	{
		mProgress = 0f;
		initialSetup();
	}

	public void update(float progress)
	{
		if(mMenu == null)
			return;

		// onLoadComplete fires only on the crossing to 1.0, so it runs once per load: 0.9 then 1.0
		// fires it, 1.0 then 1.0 does not.
		if(mProgress < 1.0f &&
			progress >= 1.0f )
		{
			onLoadComplete();
		}
		else if(mProgress >= 1.0f &&
				progress < mProgress)
		{
			setLoadingText("core:loading");
			setStatusOfBackButton(false);
		}

		// While a tutorial is active, the back button stays disabled even after completion.
		if(GrSingleton<GrTutorialManager>.instance.active)
		{
			setStatusOfBackButton(false);
		}

		mProgress = progress;
		mMenu.setLoadingValue(calculateProgressBarValue());
		updateInput();
	}

	private void updateInput()
	{
		// Escape first clears the prestitial flag and hides the custom ads. Only when no
		// prestitial is shown, tutorials are finished and the back button is enabled does Escape
		// act as the back button.
		if(Input.GetKeyUp(KeyCode.Escape) && Main.instance.mPrestitialShown) {            
			Main.instance.mPrestitialShown = false;
			AAds.Custom.Hide("0");
			AAds.Custom.Hide("8");
		}
		else if( Input.GetKeyUp(KeyCode.Escape) &&
			GrSingleton<GrTutorialManager>.instance.TutorialFinished && mMenu.isBackButtonEnable())
		{
			mMenu.backButton.setDelegate(null, null);
			mDisplayMode = DisplayMode.Simple;
			refreshData();
			UIManager.instance.runInvokeCallback("GUI_LOADSCENE", "FE_Main2");
		}
	}

	public void setStatusOfBackButton(bool enable)
	{
		mMenu.setStatusOfBackButton(enable);
	}

	public DisplayMode displayMode 
	{
		get 
		{
			return mDisplayMode;
		}
		set
		{
			mDisplayMode = value;
		}
	}
	
	public bool visible 
	{
		get
		{
			return (mMenu != null);
		}
		set
		{
			// Visibility means having a menu; setting the current value again does nothing.
			bool visible = (mMenu != null);
			if(value == visible)
				return;
				
			if(value)
			{
				create();
			}
			else
			{
				mProgress = 0;
				destroy();
			}
		}
	}
	
	private void create()
	{
		// Reuses a LoadingRoot already in the scene before instantiating one. The rename lets the
		// next Find succeed, and DontDestroyOnLoad keeps the object through scene loads.
		if(mRootGameObject == null)
		{
			mRootGameObject = GameObject.Find("LoadingRoot");
			if (mRootGameObject == null)
				mRootGameObject = Object.Instantiate(Resources.Load("Core/Prefabs/LoadingRoot")) as GameObject;

			if(mRootGameObject)
			{
				Object.DontDestroyOnLoad(mRootGameObject);
				mRootGameObject.name = "LoadingRoot";
				mRootGameObject.transform.position = new Vector3(0, 0, -45);
				mMenu = mRootGameObject.GetComponent<LoadingScreen_MainGUIO>();
				mRareHuntGUI = mRootGameObject.GetComponentInChildren<RareHuntSearchUI>();
				// When the search animation finishes, the hunt info switches to the rare hunt.
				mRareHuntGUI.onSearchAnimComplete = onRareAnimalAnimComplete;
				mMenu.initBackButtonEnable();

				initialSetup();
			}
		}
	}
	
	/// <summary>
	/// Uses DestroyImmediate so the objects are gone within this call. The mission is cleared so
	/// the next setupHunt falls back to the profile's current mission.
	/// </summary>
	private void destroy()
	{
		if(mTrophy != null)
		{
			Object.DestroyImmediate(mTrophy);
			mTrophy = null;
		}

		if(mBackgroundGameObject != null)
		{
			Object.DestroyImmediate(mBackgroundGameObject);
			mBackgroundGameObject = null;
		}
		
		if(mRootGameObject != null)
		{
			Object.DestroyImmediate(mRootGameObject);
			mRootGameObject = null;
		}
		
		mMission = null;

		GrSingleton<GrResourceManager>.instance.clearAll();
	}

	/// <summary>
	/// Does nothing without a menu. It resets dismissal and the message timer, and reads the timing
	/// and count settings, which keep their previous values when missing.
	/// </summary>
	protected void initialSetup()
	{
		if(mMenu == null)
		{
			return;
		}

		mDismissed = false;
		mLoadingMessageChangedRealTime = 0;

		GrSettingsFloat messageTime = Main.instance.settings.getFloat("LoadingFlavorMessageTime");
		if(messageTime != null)
			mLoadingMessageTime = messageTime.value;

		GrSettingsInt messageCount = Main.instance.settings.getInt("LoadingFlavorMessageCount");
		if(messageCount != null)
			mLoadingMessageCount = messageCount.value;

		GrSettingsInt tipCount = Main.instance.settings.getInt("LoadingTipCount");
		if(tipCount != null)
			mLoadingTipCount = tipCount.value;

		// Integer Range excludes the maximum, so the index runs from 0 to count minus one; a count
		// of 0 gives 0.
		mLoadingMessageIndex = UnityEngine.Random.Range(0, mLoadingMessageCount );
		setRandomTip();
		setStatusOfBackButton(false);
		setLoadingText("core:loading");
		// Show menu and hide appropriate panels.
		mMenu.setVisible(mDisplayMode, true);

		if(mDisplayMode == DisplayMode.DetailedHunt)
		{
			if(mMenu.fullscreenButton != null)
			{
				mMenu.fullscreenButton.setDelegate(OnClickButton, null);
			}
			if(mMenu.backButton != null)
			{
				mMenu.backButton.setDelegate(OnClickButton, null);
			}
			setupHunt();
		}
		else if(mDisplayMode == DisplayMode.Simple)
		{
			mDismissed = true;
		}

		mMenu.setLoadingValue(0);
	}

	/// <summary>
	/// Uses the mission from setMission, or else the profile's current mission. The rare-hunt panel
	/// stays active only for a non-tutorial Hunt-type mission while a rare hunt is active, and
	/// animalFound is true when that rare hunt is the current mission.
	/// </summary>
	protected void setupHunt()
	{
		Hunt_Info info = mMenu.huntInfo;
		if(info == null)
		{
			return;
		}
		PlayerProfile profile = Main.instance.playerProfile;
		GrMission currentMission = null;
		if(Main.instance.playerProfile.currentMission != null)
		{
			currentMission = profile.currentMission.mission;
		}

		if(mMission == null &&
			currentMission != null)
		{
			mMission = currentMission;
		}

		refreshHuntInfo(mMission);

		bool active = profile.missionManager.getRareHuntActive();
		if(!mMission.rule.isTutorial && 
			active && mMission.ruleProperties.ruleSet.getMissionType() == GrMissionManager.eMissionType.Hunt)
		{
			GrMission rareHunt = profile.missionManager.getRareHunt(0);
			if(rareHunt != null)
			{
				if(rareHunt == currentMission)
				{
					mRareHuntGUI.animalFound = true;
				}
				else
				{
					mRareHuntGUI.animalFound = false;
				}

				GrAnimalData animalData = rareHunt.getTargetAnimalDataForRareHunt();
				if(animalData != null)
				{
					mRareHuntGUI.animalName = animalData.displayName;
					mRareHuntGUI.animalIconPath = animalData.targetIconPath;
				}
			}
		}
		else
		{
			((RareHuntSearchUI)mRareHuntGUI).gameObject.SetActiveRecursively(false);
		}
	}

	protected void refreshHuntInfo(GrMission mission)
	{
		if(mission != null)
		{
			mHuntItem = new HuntListItemMission(mMenu.huntInfo.gameObject, mission);
			mHuntItem.canShowLocked = false;
			mHuntItem.refresh();
		}
	}

	protected void onRareAnimalAnimComplete()
	{
		GrMission rareHunt = Main.instance.playerProfile.missionManager.getRareHunt(0);
		if(rareHunt != null)
		{
			refreshHuntInfo(rareHunt);
		}
	}

	protected void OnClickButton(UIButton button, string param)
	{
		GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = button.name;

		// Fullscreen dismisses only once loading has reached 1.
		if(button == mMenu.fullscreenButton)
		{
			if(mProgress >= 1.0f)
			{
				mDismissed = true;
			}
		}
		else if(button == mMenu.backButton)
		{
			mMenu.backButton.setDelegate(null, null);
			mDisplayMode = DisplayMode.Simple;
			refreshData();
			UIManager.instance.runInvokeCallback("GUI_LOADSCENE", "FE_Main2");
		}
	}

	/// <summary>
	/// Until loading completes, the bar shows a timed sweep instead of real progress. t rises from
	/// 0 to 1 over mLoadingMessageTime seconds and then restarts; with 2 seconds, 1 second in gives
	/// 0.5. Each restart advances the flavor message in DetailedHunt mode. After completion, or
	/// when the time is not positive, the real progress is shown.
	/// </summary>
	protected float calculateProgressBarValue()
	{
		if(mLoadingMessageTime > 0 && mProgress < 1)
		{
			float t = Mathf.Clamp01((Time.realtimeSinceStartup - mLoadingMessageChangedRealTime)/mLoadingMessageTime);
			if(t >= 1)
			{
				mLoadingMessageChangedRealTime = Time.realtimeSinceStartup;
				if(mDisplayMode == DisplayMode.DetailedHunt)
				{
					incrementLoadingFlavorMessage();
				}
			}
			return t;
		}

		return mProgress;
	}

	protected void incrementLoadingFlavorMessage()
	{
		if(mLoadingMessageCount > 0)
		{
			// Wraps around, so with a count of 3 the index goes 1, 2, 0.
			mLoadingMessageIndex++;
			if(mLoadingMessageIndex >= mLoadingMessageCount)
			{
				mLoadingMessageIndex = 0;
			}
			
			string flavor = GrUtils.getLocalizedString("core:loading_flavor_" + mLoadingMessageIndex);
			mMenu.flavorText.Text = flavor;
		}
	}

	protected void clearLoadingFlavorMessage()
	{
		mMenu.flavorText.Text = string.Empty;
	}

	/// <summary>
	/// Needs a mission and a positive tip count. On a night level that passes the random check, the
	/// key comes from mLoadingTipCount up to, but excluding, mLoadingTipCount plus the night count;
	/// otherwise it comes from 0 up to, but excluding, mLoadingTipCount minus one minus the night
	/// count. With 10 tips and 3 night tips, that is keys 10 to 12, or 0 to 5.
	/// </summary>
	protected void setRandomTip()
	{
		// Set tip.
		if(mLoadingTipCount > 0 && mMission != null)
		{
			int nightIndex = Main.instance.settings.getInt("LoadingNightTipCount").value;
			GrLevelData regionData = GrSingleton<GrLevelManager>.instance.getLevelData(mMission.rule.getRegionName());
			if(regionData.isNightLevel == true && GrSingleton<GrRandom>.instance.getInt(10) < 6)
			{
				int totalTipCount = mLoadingTipCount + nightIndex;
				string tip = GrUtils.getLocalizedString("core:loading_tip_" + UnityEngine.Random.Range(mLoadingTipCount, totalTipCount));
				mMenu.tipText.Text = tip;
			}
			else
			{
				string tip = GrUtils.getLocalizedString("core:loading_tip_" + UnityEngine.Random.Range(0, mLoadingTipCount - 1 - nightIndex));
				mMenu.tipText.Text = tip;
			}
		}
	}

	protected void setLoadingText(string locTag)
	{
		if(GrSingleton<GrLocalizationManager>.exists())
		{
			// Error printing is switched off for this lookup and then restored to its earlier
			// value.
			bool tempErrorPrint = GrSingleton<GrLocalizationManager>.instance.printErrorsToString;
			GrSingleton<GrLocalizationManager>.instance.printErrorsToString = false;
			
			mMenu.titleText.localizationKey = locTag;
			mMenu.titleText.registerLocalized();
			mMenu.titleText.Text = GrUtils.getLocalizedString(locTag);
			GrSingleton<GrLocalizationManager>.instance.printErrorsToString = tempErrorPrint;
		}
	}

	/// <summary>
	/// Shows the complete title, enables the back button, clears the flavor text and tells the
	/// rare-hunt panel the search is done.
	/// </summary>
	protected void onLoadComplete()
	{
		setLoadingText("core:loading_complete");
		setStatusOfBackButton(true);
		clearLoadingFlavorMessage();

		if(mRareHuntGUI != null)
		{
			mRareHuntGUI.searchComplete();
		}
	}
}
