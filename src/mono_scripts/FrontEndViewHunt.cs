/*
 * Runs the hunt-selection screen of the front end. It installs list builders on the store GUI that
 * fill the scroll list with campaign hunts, free hunts, stampedes or a challenge panel, and it
 * tracks the player's pick as a mission type plus a list index. The enter button runs startHunt,
 * which may first show an equipment requirement or recommendation popup; startHunt2 then checks
 * energy, may swap in a rolled rare hunt, stores the in-game mission on the profile, saves and
 * loads the region's scene. When a popup choice starts an equip or purchase, startIfPurchaserReady
 * defers startHunt2 until update sees that the purchase manager's popup is gone. Each frame the
 * rare-hunt button and timer are refreshed from mission manager state, and isPopupBusy and
 * dismissPopup cover both this view's popup and the rare-hunt missions' popups.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FrontEndViewHunt : FrontEndView
{
	/// <summary>
	/// Chooses which mission list getSelectedMission reads. Each list builder sets it, except the
	/// challenges builder, which leaves the previous value in place.
	/// </summary>
	private GrMissionManager.eMissionType mSelectedMissionType;
	/// <summary>
	/// Position in the list chosen by mSelectedMissionType, or -1 for no selection. It counts every
	/// mission, including locked ones left out of the display, so it lines up with
	/// getMissionByIndex.
	/// </summary>
	private int mSelectedMissionIndex;
	/// <summary>
	/// The single popup this view owns. Each creator destroys the old one first, and a non-null
	/// value makes isPopupBusy report busy.
	/// </summary>
	private PopupConfirmation mPopup = null;
	/// <summary>
	/// Set after a popup choice started an equip or a purchase. update then calls startHunt2 once
	/// the purchase manager shows no popup.
	/// </summary>
	private bool startIfPurchaserReady = false;
	
	public FrontEndViewHunt()
	{
	}
	
	~FrontEndViewHunt()
	{
	}
	
    /// <summary>
    /// Hooks this view into the mission manager and the store GUI. The mission-changed delegate set
    /// here is cleared in destroy, so create and destroy must come in pairs.
    /// </summary>
    public override void create(GameObject guiRoot, Store_MainGUIO fe)
    {
		base.create(guiRoot, fe);
		
		GrMissionManager missionManager = Main.instance.playerProfile.missionManager;
		missionManager.setMissionsChangedDel(new GrMissionManager.MissionsChangedDel(onMissionsChanged));
		
		if (fe != null)
		{
			fe.initListHuntMission = new Store_MainGUIO.InitializeListCallback(initListHuntMission);
			fe.initListHuntOpen = new Store_MainGUIO.InitializeListCallback(initListHuntOpen);
			fe.initListHuntStampede = new Store_MainGUIO.InitializeListCallback(initListHuntStampede);
			fe.initListHuntChallenges = new Store_MainGUIO.InitializeListCallback(initListHuntChallenges);
			fe.goMission();
		}
		
        // Rare hunts are created from their time condition only outside the tutorial. The same
        // tutorial test gates the rare-hunt button in initRareHuntButton.
        if (!GrSingleton<GrTutorialManager>.instance.active)
        {
            if (Main.instance.playerProfile.missionManager != null)
                Main.instance.playerProfile.missionManager.createRareHuntOnTimeCondition();
        }
		
		// show top bar here now since we update it to show player's energy
        GrSingleton<GrGui>.instance.topBar.active = true;
        GrSingleton<GrGui>.instance.topBar.enableButtons(true, true, true);
		
		initRareHuntButton();
    }	
	
	public void createMissionList()
	{
	}
	
    /// <summary>
    /// Runs every frame: it keeps the top bar visible, resumes a hunt that is waiting on a purchase
    /// or equip, and ticks the rare-hunt missions.
    /// </summary>
    public override void update(float deltaTime)
    {
        base.update(deltaTime);
		
		// show top bar here
		if (!GrSingleton<GrGui>.instance.topBar.active)
		{
			GrSingleton<GrGui>.instance.topBar.active = true;
		}
		
		// start the hunt if we are now ready
		if (startIfPurchaserReady && Main.instance.purchaseManager.popup == null)
		{
			// The flag is cleared before startHunt2 runs. This makes the deferred start run only
			// once, even if startHunt2 returns early.
			startIfPurchaserReady = false;
			startHunt2();
		}
		
		updateRareHuntButton();
    }
	
	public override void destroy()
	{
		// Hides the top bar that create showed. It also clears the delegate so the mission manager
		// no longer calls into this view once it is gone.
		GrSingleton<GrGui>.instance.topBar.active = false;
		
		Main.instance.playerProfile.missionManager.setMissionsChangedDel(null);
		base.destroy();
	}
	
	/// <summary>
	/// Limits input to one control. It disables every collider under StoreFrame and every scroll
	/// item's action button. It then re-enables the scroll item whose name text plus button name
	/// equals scrollTargetName plus buttonname, and every UIButton under StoreFrame named
	/// buttonname. For example, target "Rifle" with button "Buy" matches an item whose name field
	/// reads "Rifle" and whose action button is named "Buy".
	/// </summary>
	public override void activateFrontEndButton(string buttonname, string scrollTargetName)
	{
		GameObject feMain = GameObject.Find("FE_Main");
		
		// ToLower makes "all" match in any letter case. This return comes before anything is
		// disabled, so the current collider states stay as they are.
		if (buttonname.ToLower() == "all")
		{
			return;
		}
		
		if (feMain == null)
		{
			return;
		}
		
		GameObject storeRoot = GrUnity.findChildRecursively(feMain, "StoreRoot");
		GameObject storeFrame = GrUnity.findChildRecursively(storeRoot, "StoreFrame");
		// Mover is looked up under storeRoot rather than storeFrame, so the scroll items are
		// handled apart from the frame's own colliders.
		GameObject scrollList = GrUnity.findChildRecursively(storeRoot, "Mover");
		GameObject[] allScrollObjects = null;

		if (scrollList != null)
		{
			allScrollObjects = GrUnity.getChildObjects(scrollList);
		}
		GameObject[] allObjects = GrUnity.getChildObjects(storeFrame);
		
		// disable all colliders in side of the frame
		for (int i = 0; i < allObjects.Length; i++)
		{
			Collider[] col = allObjects[i].GetComponentsInChildren<Collider>();
			for (int j = 0; j < col.Length; j++)
			{
				if (col[j] != null)
				{
					col[j].enabled = false;
				}		
			}
		}
				
		// disable all the scrolllist objects
		if (allScrollObjects != null)
		{
			for (int i = 0; i < allScrollObjects.Length; i++)
			{
				Store_ItemPannel store = allScrollObjects[i].GetComponent<Store_ItemPannel>();
				if (store != null && store.actButton.collider != null)
				{
					store.actButton.collider.enabled = false;
				}
			}
		}
		
		// enable the right scrolllist object
		if (allScrollObjects != null && scrollTargetName != string.Empty)
		{	
			// go trough all objects
			for (int i = 0; i < allScrollObjects.Length; i++)
			{
				Store_ItemPannel store = allScrollObjects[i].GetComponent<Store_ItemPannel>();
				if (store == null)
				{
					continue;
				}
				string itemName = store.nameField.Text;
				
				// check if the buttons are the same.
				if (scrollTargetName + buttonname == itemName + store.actButton.name
				    && store.actButton.collider != null)
				{
					store.actButton.collider.enabled = true;
				}
			}
		}
		
		
		// enable the right button
		if (buttonname != string.Empty)
		{
			for (int i = 0; i < allObjects.Length; i++)
			{
				UIButton[] currentarray = allObjects[i].GetComponentsInChildren<UIButton>();
				// loop through the array and/ search for the correct button
				for (int j = 0; j < currentarray.Length; j++)
				{
					if (currentarray[j].name == buttonname)
					{
                        Collider col = ((UIButton)currentarray[j]).gameObject.GetComponent<Collider>();
						if (col != null)
						{
                            col.enabled = true;
						}
					}
				}
			}
		}
	}
	
    /// <summary>
    /// Somebody asked to know if we should enable or disable the next button.
    /// </summary>
    /// <returns><c>true</c> if this instance is popup busy; otherwise, <c>false</c>.</returns>	
    public override bool isPopupBusy()
    {
        // Every source is checked instead of returning at the first hit. While a rare hunt is
        // active, the first rare hunt and every mission in the rare-hunt list can also report
        // busy.
        bool busy = false;

        if (mPopup != null)
        {
            busy = true;
        }
		
		if (Main.instance.playerProfile.missionManager.getRareHuntActive())
		{
			GrMission mission = Main.instance.playerProfile.missionManager.getRareHunt(0);
			if (mission.isPopupBusy())
			{
				busy = true;
			}
			GrMissionList missionList = Main.instance.playerProfile.missionManager.getRareHuntList();
			if (missionList != null)
			{
				List<GrMission> missions = missionList.getAllMissions();
				if (missions != null)
				{
					for (int i = 0; i < missions.Count; i++)
					{
						GrMission currentMission = missions[i];
						if (currentMission!=null &&
							currentMission.isPopupBusy())
						{
							busy = true;
						}	
					}
				}
			}
		}

        return busy;
    }
	
    /// <summary>
    /// Somebody asked us to forcefully kill any popup we have running.
    /// </summary>	
    public override void dismissPopup()
    {
        // Only one layer is dismissed per call. While this view's popup exists, rare-hunt popups
        // are left for a later call.
        if (mPopup != null)
        {
            PopupConfirmation.destroyAndNull(ref mPopup);
        }
		else if (Main.instance.playerProfile.missionManager.getRareHuntActive())
		{
			GrMission mission = Main.instance.playerProfile.missionManager.getRareHunt(0);
			if (mission.isPopupBusy())
			{
				mission.dismissPopup();
			}
			GrMissionList missionList = Main.instance.playerProfile.missionManager.getRareHuntList();
			if (missionList != null)
			{
				List<GrMission> missions = missionList.getAllMissions();
				if (missions != null)
				{
					for (int i = 0; i < missions.Count; i++)
					{
						GrMission currentMission = missions[i];
						if (currentMission!=null &&
							currentMission.isPopupBusy())
						{
							currentMission.dismissPopup();
						}	
					}
				}
			}
		}
    }	
	
	private UIStoreListItemContainer addHuntListItem()
	{
		// Takes a pooled row into the main list using the hunt list's prefab name. It can return
		// null, and every caller checks for that.
		return mListItemPoolManager.addToList(mFEIO.list, mFEIO.listHunt.name);
	}
	
	/// <summary>
	/// Builds a campaign-hunt row and routes its radio button to selectHunt with the mission's list
	/// index. It also registers on-screen button info keyed by the hunt object's name, "_Hunt" and
	/// the index, so a hunt object "H" at index 3 gives "H_Hunt3". The container is returned so
	/// initListHuntMission can set the checked state.
	/// </summary>
	private IUIListObject addMissionToList(GrMission mission, int missionIndex)
	{
		UIStoreListItemContainer listItem = addHuntListItem();
		if (listItem != null)
		{
			Hunt_Info huntInfo = listItem.gameObject.GetComponent<Hunt_Info>();
			if (huntInfo != null)
			{
				HuntListItemMission mi = new HuntListItemMission(listItem, mission);
				mi.refresh();
				// make the mission the target which knows about its index in the mission list
				huntInfo.setButtonDelegate(selectHunt, missionIndex);

                GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(huntInfo.hunt.name + "_Hunt" +
                                                                                    missionIndex.ToString(), huntInfo.hunt.transform.position, 0.0f, 0.0f, huntInfo.hunt.gameObject);
			}
		}
		return listItem;
	}
		
	/// <summary>
	/// Builds a free-hunt row. Unlike campaign rows, it registers no on-screen button info.
	/// </summary>
	private void addFreeHuntToList(GrMission mission, int missionIndex)
	{
		UIStoreListItemContainer listItem = addHuntListItem();
		if (listItem != null)
		{
			Hunt_Info huntInfo = listItem.gameObject.GetComponent<Hunt_Info>();
			if (huntInfo != null)
			{
				HuntListItemMission mi = new HuntListItemMission(listItem, mission);
				mi.refresh();
				// The count already includes the row just added, so 1 means this is the first
				// visible row. Locked missions skipped by the caller don't count.
				if (mFEIO.list.Count == 1)
				{
					huntInfo.setValue(true);
				}
				// make the mission the target which knows about its index in the mission list
				huntInfo.setButtonDelegate(selectHunt, missionIndex);
			}
		}
	}
	
	private void addStampedeToList(GrMission mission, int missionIndex)
	{
		UIStoreListItemContainer listItem = addHuntListItem();
		if (listItem != null)
		{
			Hunt_Info huntInfo = listItem.gameObject.GetComponent<Hunt_Info>();
			if (huntInfo != null)
			{
				HuntListItemMission mi = new HuntListItemMission(listItem, mission);
				mi.refresh();
	
				// default to first in list
				if (mFEIO.list.Count == 1)
				{
					huntInfo.setValue(true);
				}
				// make the mission the target which knows about its index in the mission list
				huntInfo.setButtonDelegate(selectHunt, missionIndex);
			}
		}
	}
	
    /// <summary>
    /// Lists every campaign hunt, locked or not, after calculateLocked refreshes lock state. The
    /// first mission that is neither completed nor locked is checked and selected. If missions 0
    /// and 1 are completed and 2 is open, only row 2 is checked and the index becomes 2. If none
    /// qualify, the index stays -1 and getSelectedMission returns null. Null is returned because
    /// rows are added through the pool.
    /// </summary>
    private IUIListObject initListHuntMission(UIScrollList scrollList, string arg)
    {
		if (mFEIO == null)
		{
			return null;
		}

		setSelectedMissionType(GrMissionManager.eMissionType.Hunt);
		mSelectedMissionIndex = -1;
		mFEIO.enterHuntDelegate = startHunt;
		GrMissionManager missionManager = Main.instance.playerProfile.missionManager;
		missionManager.calculateLocked();

		GrMissionList missionList = missionManager.getCurrentMissionList();
		
		// populate the list
		List<GrMission> missions = missionList.getAllMissions();
		for (int i = 0; i < missions.Count; i++)
		{
			GrMission mission = missions[i];
			IUIListObject newItem = addMissionToList(mission, i);

			// At most one row is checked, because mSelectedMissionIndex leaves -1 as soon as one
			// mission qualifies.
			bool dochecked = (mSelectedMissionIndex == -1 && !mission.isCompleted() && !mission.isLocked());
			if (newItem != null)
			{
				Hunt_Info huntInfo = newItem.gameObject.GetComponent<Hunt_Info>();
				if (huntInfo != null)
				{
					huntInfo.setValue(dochecked);
				}
			}
			if (dochecked)
			{
				mSelectedMissionIndex = i;
			}
		}
		return null;
    }
	
	/// <summary>
	/// Free hunts hide locked missions and select the first unlocked one, which is the row
	/// addFreeHuntToList checks. Indices keep the gaps: if mission 0 is locked, the first row shows
	/// mission 1 and the index is 1. calculateLocked is not called here, so the lock state is
	/// whatever was last computed.
	/// </summary>
	private IUIListObject initListHuntOpen(UIScrollList scrollList, string arg)
    {
		if (mFEIO == null)
		{
			return null;
		}

		setSelectedMissionType(GrMissionManager.eMissionType.FreeHunt);
		mSelectedMissionIndex = -1;
		mFEIO.enterHuntDelegate = startHunt;
		GrMissionManager missionManager = Main.instance.playerProfile.missionManager;
		GrMissionList missionList = missionManager.gerCurrentFreeHuntList();

		// populate the list
		List<GrMission> missions = missionList.getAllMissions();
		for (int i = 0; i < missions.Count; i++)
		{
			GrMission mission = missions[i];
			// cant access locked missions
			if (mission.isLocked())
			{
				continue;
			}

			addFreeHuntToList(mission, i);
			if (mSelectedMissionIndex == -1)
			{
				mSelectedMissionIndex = i;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Works like initListHuntOpen, but calls calculateLocked first and reads the stampede list.
	/// </summary>
	private IUIListObject initListHuntStampede(UIScrollList scrollList, string arg)
	{
		if (mFEIO == null)
		{
			return null;
		}

		setSelectedMissionType(GrMissionManager.eMissionType.Stampede);
		mSelectedMissionIndex = -1;
		mFEIO.enterHuntDelegate = startHunt;
		GrMissionManager missionManager = Main.instance.playerProfile.missionManager;
		missionManager.calculateLocked();
		GrMissionList missionList = missionManager.getStampedeList();

		// populate the list
		List<GrMission> missions = missionList.getAllMissions();
		for (int i = 0; i < missions.Count; i++)
		{
			GrMission mission = missions[i];
			// cant access locked missions
			if (mission.isLocked())
			{
				continue;
			}

			addStampedeToList(mission, i);
			if (mSelectedMissionIndex == -1)
			{
				mSelectedMissionIndex = i;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The challenges tab instantiates a fresh prefab instead of a pooled row and fills it from the
	/// active merits. Nulling enterHuntDelegate detaches startHunt from the enter button, and the
	/// selected type and index keep their previous values.
	/// </summary>
	private IUIListObject initListHuntChallenges(UIScrollList scrollList, string arg)
	{
        if (mFEIO == null)
        {
            return null;
        }
		mFEIO.enterHuntDelegate = null;

        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("Core/GUI/Store/Prefabs/ListItem_Challenge")) as GameObject;
        if (obj != null)
        {
            ChallengePanel panel = obj.GetComponentInChildren<ChallengePanel>();
            if (panel != null)
            {
                List<GrMerits> merits = GrSingleton<GrChallengeGroupManager>.instance.getActiveMerits();
                panel.autoSetup(merits);
            }
            
            scrollList.AddItem(obj);

            UIStoreListItemContainer container = obj.GetComponent<UIStoreListItemContainer>();
            if (container != null)
            {
                container.onRemovedFromList = onListItemChallengeRemoved;
            }
        }
		return null;
	}

	private void setSelectedMissionType(GrMissionManager.eMissionType type)
	{
		mSelectedMissionType = type;
	}
	
    /// <summary>
    /// Static so it can be stored on the container. The challenge object is destroyed outright
    /// because it never came from the pool.
    /// </summary>
    public static void onListItemChallengeRemoved(UIStoreListItemContainer listItemContainer)
    {
        Debug.Log("destroying challenge item");
        UnityEngine.Object.Destroy(listItemContainer.gameObject);
    }

	// define the custom event listener
	void onMissionsChanged ()
	{
		createMissionList();
	}
	
	/// <summary>
	/// Radio-button delegate. It stores the index and the button name for on-screen info. For
	/// anything but a rare hunt, it enables the next button only when the mission is unlocked.
	/// </summary>
	private void selectHunt(UIRadioBtn button, int missionIndex)
	{
		// update the index (will be undone by the button but thats ok)
		mSelectedMissionIndex = missionIndex;
        GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName =  button.name;
		GrMission mission = getSelectedMission();
		if (mission != null && mission.ruleProperties.ruleSet.missionType != GrMissionManager.eMissionType.RareHunt)
		{
			mFEIO.setNextButtonEnabled(!mission.isLocked());
		}
	}
	
    /// <summary>
    /// Sets the on-screen button name, adding "_FreeHunt" for every type other than Hunt, stampedes
    /// included. It refuses to start while a mission is running, or when the selection is missing,
    /// locked or has unmet unlock conditions. If a requirement popup is shown, the start waits for
    /// the player's answer; otherwise startHunt2 runs at once.
    /// </summary>
    private void startHunt(UIButton button)
    {
		if (mSelectedMissionType == GrMissionManager.eMissionType.Hunt)
		{
        	GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName =  button.name;
		}
		else
		{
			GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName =  button.name + "_FreeHunt";
		}
        Main main = Main.instance;
        PlayerProfile profile = main.playerProfile;

        if (profile.currentMission != null)
        {
            return; // busy
        }

        GrMission mission = getSelectedMission();
        if (mission == null || mission.isLocked() || !mission.isUnlockedConditionFullFilled())
        {
            return; // no mission selected, busy or can't play this
        }


		// hack - the store is showing guns that aren't always compatible with the world,
		// so let's go via requirements to make sure we have a nice gun for this hunt
		GrEquipReq req = GrSingleton<GrMissionTableReader>.instance.getMissionDataManager().getEquipReq(mission.ruleProperties.equipmentRequirement);
		if (req != null)
		{
			if (createHuntRequirementPopup(req))
			{
				return;
			}
		}
		
		startHunt2();
    }

    /// <summary>
    /// Second stage of starting a hunt, also reached from update and huntSuggestionCallback. The
    /// running-mission check is repeated because this can run frames after startHunt.
    /// </summary>
    private void startHunt2()
    {
        Main main = Main.instance;
        PlayerProfile profile = main.playerProfile;

        if (profile.currentMission != null)
        {
            return; // busy
        }

        GrMission mission = getSelectedMission();

        // During the tutorial, completed missions cannot be started again.
        if (mission.isCompleted() && GrSingleton<GrTutorialManager>.instance.active)
        {
            return;
        }
		
		// check energy
		EnergyManager energyManager = profile.energyManager;
		
		// With 3 energy and a requirement of 5, the energy popup opens and nothing is saved or
		// loaded.
		if (energyManager.energy < mission.getMissionReward().EnergyRequired)
		{
			createEnergyPopup(mission.rule.id);
			return;
		}

        // stop tutorial manager
        GrTutorialManager tmm = GrSingleton<GrTutorialManager>.instance;
        GrTutorial tutorial = tmm.CurrentTutorial;
        if (tutorial != null)
        {
            tmm.setTutorialFinished();
        }

		string levelName = mission.rule.getRegionName();

        bool finalCheck = true;

        // Tutorial missions whose tutorial isn't completed go through startTutorial instead of a
        // scene load. finalCheck is always true, so every other mission takes the else branch.
        if (mission != null && mission.rule.isTutorial && !Main.instance.playerProfile.tutorialData.hasCompleted(mission.rule.tutorialName))
        {
            string tutorialName = mission.rule.tutorialName;
            Main.instance.startTutorial(tutorialName, mission);
        }
        else if (finalCheck)
		{
            // The loading screen gets the mission picked in the list, before any rare-hunt swap
            // below.
            Main.instance.LoadingScreenObject.setMission(mission);

            // roll for rare hunt
            if (mission.missionType == GrMissionManager.eMissionType.Hunt && profile.missionManager.getRareHuntActive())
            {
                GrMission rareHunt = profile.missionManager.getRareHunt(0);

                if (rareHunt != null && !mission.rule.isTutorial)
                {
                    // When the roll succeeds, the rare hunt replaces this hunt and takes its
                    // energy requirement and region. lockRoll runs after every roll, whether or
                    // not it succeeded.
                    if (rareHunt.roll())
                    {
                        // transfer rare hunt conditions to mission

                        GrMissionReward rewardToTransfer = mission.getMissionReward();

                        rareHunt.getMissionReward().EnergyRequired = rewardToTransfer.EnergyRequired;
                        rareHunt.rule.setRegionName(mission.rule.getRegionName());

                        mission = rareHunt; // overwrite
                    }

                    rareHunt.lockRoll();
                }
            }
	
			GrInGameMission currentMission = new GrInGameMission(mission);
			
			// Stampedes get recommended guns from the store item manager. Completed, replayable
			// hunts instead log a replay analytics event with the completion count.
			if (currentMission.missionType == GrMissionManager.eMissionType.Stampede)
			{
				currentMission.stampedeRecommandGunItems = HuntRecomdations.getRecommendedGunsForStampede(Main.instance.purchaseManager.storeItemManager);
			}
            // show replay flurry event for hunts
            else if ( GrMissionManager.isHunt(currentMission.missionType) &&
                            mission.isCompleted() &&
							mission.isReplayable())
            {
                Main.instance.flurry.logEvent(GrFlurry.eEvent.MissionReplayGrinding, mission.rule.id, mission.completionCount);
            }

            // A set currentMission makes later startHunt and startHunt2 calls return early. The
            // profile is saved before the scene load begins.
            profile.currentMission = currentMission;			
			profile.save();

            loadScene(levelName);
        }
	}
	
	private void loadScene(string levelName)
	{
		// Hides the whole GUI tree before the load. The display mode is set before loadScene is
		// called.
		mFEIO.gameObject.SetActiveRecursively(false);

        Main.instance.loadingScreenDisplayMode = LoadingScreen.DisplayMode.DetailedHunt;
		Main.instance.loadScene(levelName);		
	}

    /// <summary>
    /// Replaces any existing popup with an energy confirmation. The identifier "ENERGY" and the
    /// mission id come back to energyCallback.
    /// </summary>
    private void createEnergyPopup(string missionId)
    {
        if (mPopup != null)
        {
            PopupConfirmation.destroyAndNull(ref mPopup);
        }

        mPopup = PopupConfirmation.create();
		if (mPopup != null)
		{
			mPopup.setAllText(GrUtils.getLocalizedString("core:confirm_energy_title"),
			                  GrUtils.getLocalizedString("core:confirm_energy_body"),
			                  GrUtils.getLocalizedString("core:generic_store"),
			                  GrUtils.getLocalizedString("core:generic_cancel"));
			mPopup.setCallback(this.energyCallback, "ENERGY", missionId);
		}
    }
	private void energyCallback(PopupResponse response, string identifier, string missionId)
	{
		// Any non-zero response opens the bank. The analytics event records the energy truncated
		// to an int and 1 or 0 for the bank choice. The popup is destroyed in every case.
		bool goStore = (response.response != 0);
		if (goStore)
		{
			mFEIO.goBank(identifier);
		}
		int currentEnergy = (int)Main.instance.playerProfile.energyManager.energy;
		Main.instance.flurry.logEvent(GrFlurry.eEvent.NotEnoughEnergy, missionId, currentEnergy, goStore?1:0);
		PopupConfirmation.destroyAndNull(ref mPopup);
	}
	
    /// <summary>
    /// Returns true only when a popup was shown, which stops startHunt; false lets the hunt start
    /// at once. The store item starts as the required equipment. On night levels without the
    /// infinite knife equipped and with no knives in stock, it becomes the knife pack instead. A
    /// popup is skipped when the item is already equipped (except for knives) or when a stronger
    /// gun is already equipped.
    /// </summary>
    private bool createHuntRequirementPopup(GrEquipReq req)
    {

		InventoryManager inventoryManager = Main.instance.playerProfile.inventoryManager;
		StoreItemManager store = Main.instance.purchaseManager.storeItemManager;

		StoreItem storeItem = store.getItemById(req.equipment);
		// Night is taken from the level data of the selected mission's region.
		bool isNight = GrSingleton<GrLevelManager>.getInstance().getLevelData(this.getSelectedMission().rule.getRegionName()).isNightLevel;
		bool wantsKnife = false;
		if (isNight && !inventoryManager.isItemEquipped("ITEM_CONSUMABLE_KNIFE_MELEE_INFINITE"))
		{
			InventoryItem knifeItem = inventoryManager.getItem("ITEM_CONSUMABLE_KNIFE_MELEE");
			// A missing knife item or one with quantity 0 both count as having no knives.
			if (knifeItem == null || knifeItem.quantity == 0)
			{
				wantsKnife = true;
				storeItem = store.getItemById("ITEM_CONSUMABLE_KNIFE_MELEE_6PACK");
			}
		}

		if (storeItem == null)
		{
			return false;
		}
		
		// parent item?
		if (storeItem.parent != null && !inventoryManager.isItemEquipped(storeItem.parent.fullId))
		{
			GrEquipReq newReq = req.shallowCopy();
			newReq.equipment = storeItem.parent.fullId;
			return createHuntRequirementPopup(newReq);
		}
	
		// already equipped?
		if (req.isItemEquipped(inventoryManager, store) && !wantsKnife)
		{
			return false;
		}
		
		// gun better than required one?
		if (storeItem.inventoryType == InventoryItem.eType.Weapon)
		{
			EquipSlot equipSlot = inventoryManager.getEquipSlot(InventoryItem.eType.Weapon);
			GrGunData requestedGunData = GrSingleton<GrGunFactory>.instance.getData(storeItem.fullId);
			for (int i = 0; i < equipSlot.maxItemCount; i++)
			{
				InventoryItem item = equipSlot.getItem(i);
				
				if (item != null)
				{
					GrGunData currentGunData = GrSingleton<GrGunFactory>.instance.getData(item.fullId);
					// Only a strictly higher rating skips the popup. An equipped gun rated 4
					// against a required rating of 4 still shows it.
					if (currentGunData.rating > requestedGunData.rating)
					{
						return false;
					}
				}
			}
		}
		
		// scope better than required one?
		else if (storeItem.inventoryType == InventoryItem.eType.Scope)
		{
			EquipSlot weaponSlot = inventoryManager.getEquipSlot(InventoryItem.eType.Weapon);
			GrGunScope requestedScope = GrSingleton<GrGunFactory>.instance.getScopeData(storeItem.fullId);
			for (int i = 0; i < weaponSlot.maxItemCount; i++)
			{
				InventoryItem item = weaponSlot.getItem(i);
				
				if (item != null)
				{
					EquipSlot scopeSlot = item.getEquipSlot(InventoryItem.eType.Scope);
					InventoryItem scopeItem = scopeSlot.getItem(0);
					if (scopeItem != null)
					{
						GrGunScope currentScope = GrSingleton<GrGunFactory>.instance.getScopeData(scopeItem.fullId);
						if (currentScope.maxZoom < requestedScope.maxZoom)
						{
							return false;
						}
					}
				}
			}		
		}
		
		// in inventory already (not equipped but doesnt need a purchase)
		bool needsPurchase = inventoryManager.getItem(storeItem.fullId) == null;

        PopupConfirmation.destroyAndNull(ref mPopup);
        mPopup = PopupConfirmation.create("Core/Prefabs/PopupMediumItem"); 
		if (mPopup != null)
		{
			// A Requirement uses huntRequirementCallback, where declining does not start the hunt.
			// Any other type uses huntSuggestionCallback, where skipping starts it. The item's
			// full id is passed back as the identifier.
			if (req.type == GrEquipReq.Type.Requirement)
			{
				mPopup.setItemName(GrUtils.getLocalizedString("core:key_required") + " " + storeItem.displayName);
				mPopup.setCallback(huntRequirementCallback, storeItem.fullId, null);
				mPopup.setNo(GrUtils.getLocalizedString("core:generic_cancel_lower"));
			}
			else
			{
				mPopup.setItemName(GrUtils.getLocalizedString("core:key_recommended") + " " + storeItem.displayName);
				mPopup.setCallback(huntSuggestionCallback, storeItem.fullId, null);
				mPopup.setNo(GrUtils.getLocalizedString("core:generic_skip"));
			}
			
			// overrides
			if (!String.IsNullOrEmpty(req.title))
			{
				mPopup.setTitle(req.title);
			} 
			
			if (wantsKnife)
			{
				mPopup.setBody(GrUtils.getLocalizedString("core:night_hunt_knife_recommended"));
			}
			else if (!String.IsNullOrEmpty(req.description))
			{
				mPopup.setBody(req.description);
			}
			
			if (needsPurchase)
			{
				// Any hard-currency cost picks the hard purchase button; otherwise the soft one is
				// used. Either way the label shows the cost string.
				if (storeItem.hardCurrency > 0)
				{
					mPopup.spawnYes("purchase_hard");
				}
				else
				{
					mPopup.spawnYes("purchase_soft");
				}
				mPopup.setYes(storeItem.getCostString(Color.black));
			}
			else
			{
				mPopup.spawnYes("equip");
				mPopup.setYes(GrUtils.getLocalizedString("core:generic_equip"));
			}
			
			// Consumables use the texture path with "_popup" appended; other types use the plain
			// path.
			if (storeItem.inventoryType == InventoryItem.eType.Consumable)
			{
				// set the picture
				mPopup.setItemIcon(storeItem.displayTexturePath + "_popup");
			}
			else
			{
				// set the picture
				mPopup.setItemIcon(storeItem.displayTexturePath);
			}
			return true;
		}
		return false;
    }

	/// <summary>
	/// Logs the choice with flag 1 for a requirement. Yes equips an owned item, or buys it, and
	/// defers the start to update. Other positive responses open the matching store page. Zero or
	/// negative responses start nothing.
	/// </summary>
	private void huntRequirementCallback(PopupResponse response, string identifier, string extraInfo)
	{
		PopupConfirmation.destroyAndNull(ref mPopup);
		
		// log data for flurry
		GrMission mission = getSelectedMission();
		if (mission != null)
		{
			Main.instance.flurry.logEvent(GrFlurry.eEvent.GunRecommendation, mission.rule.id, response.response, 1);
		}
		
		if (response > 0)
		{
			if (response == PopupResponse.Yes)
			{
				// check if the inventory contains the item already but no need to purchase
				InventoryManager inventoryManager = Main.instance.playerProfile.inventoryManager;
				InventoryItem item = inventoryManager.getItem(identifier);
				if (item != null)
				{
					// equip and start hunt
					Main.instance.purchaseManager.equipInventoryItem(item);
					// If purchase returns false, the flag stays unset and no hunt starts.
					startIfPurchaserReady = true;
				}
				else if (Main.instance.purchaseManager.purchase(identifier))
				{
					// do purchase, when done it will run watchreceipt
					startIfPurchaserReady = true;
				}
			}
			else
			{
				goToStore(Main.instance.purchaseManager.storeItemManager.getItemById(identifier));
			}
		}
	}
	
	/// <summary>
	/// Same as huntRequirementCallback but logged with flag 0. A non-positive response, the skip
	/// button, starts the hunt right away.
	/// </summary>
	private void huntSuggestionCallback(PopupResponse response, string identifier, string extraInfo)
	{
		PopupConfirmation.destroyAndNull(ref mPopup);
		
		// log data for flurry
		GrMission mission = getSelectedMission();
		if (mission != null)
		{
			Main.instance.flurry.logEvent(GrFlurry.eEvent.GunRecommendation, mission.rule.id, response.response, 0);
		}
		
		bool huntNow = false;
		
		if (response > 0)
		{
			if (response == PopupResponse.Yes)
			{
				// check if the inventory contains the item already but no need to purchase
				InventoryManager inventoryManager = Main.instance.playerProfile.inventoryManager;
				InventoryItem item = inventoryManager.getItem(identifier);
				if (item != null)
				{
					// equip and start hunt
					Main.instance.purchaseManager.equipInventoryItem(item);
					startIfPurchaserReady = true;
				}
				else if (Main.instance.purchaseManager.purchase(identifier))
				{
					// do purchase, when done it will run watchreceipt
					startIfPurchaserReady = true;
				}
			}
			else
			{
				goToStore(Main.instance.purchaseManager.storeItemManager.getItemById(identifier));
			}
		}
		else
		{
			huntNow = true;
		}
		
		if (huntNow)
		{
			startHunt2();
		}
	}
	
	/// <summary>
	/// Looks the index up again in the list chosen by type, so the index must follow that list's
	/// order. The value -1, or any type other than Hunt, FreeHunt or Stampede, gives null.
	/// </summary>
	private GrMission getSelectedMission()
	{
		GrMission mission = null;
		if (mSelectedMissionIndex != -1)
		{
			if (mSelectedMissionType == GrMissionManager.eMissionType.Hunt)
			{
				mission = Main.instance.playerProfile.missionManager.getCurrentMissionList().getMissionByIndex(mSelectedMissionIndex);
			}
			else if (mSelectedMissionType == GrMissionManager.eMissionType.FreeHunt)
			{
				mission = Main.instance.playerProfile.missionManager.gerCurrentFreeHuntList().getMissionByIndex(mSelectedMissionIndex);
			}
			else if (mSelectedMissionType == GrMissionManager.eMissionType.Stampede)
			{
				mission = Main.instance.playerProfile.missionManager.getStampedeList().getMissionByIndex(mSelectedMissionIndex);
			}
		}
		return mission;
	}

	/// <summary>
	/// Weapons open the guns page and consumables the items page. Finishes and scopes open the guns
	/// page of their parent gun when the parent is a StoreItem. Null or other types do nothing.
	/// </summary>
	private void goToStore(StoreItem storeItem)
	{
		if (storeItem != null)
		{
			switch (storeItem.inventoryType)
			{
			case InventoryItem.eType.Weapon:
				mFEIO.goGuns(storeItem.fullId);
				break;
				
			case InventoryItem.eType.Consumable:
				mFEIO.goItems(storeItem.fullId);
				break;
				
			case InventoryItem.eType.WeaponFinish:
			case InventoryItem.eType.Scope:
				StoreItem parentStoreItem = storeItem.parent as StoreItem;
				if (parentStoreItem != null)
				{
					mFEIO.goGuns(parentStoreItem.fullId);
				}
				break;
			}
		}
	}

    /// <summary>
    /// The button shows only while a rare hunt is active outside the tutorial. Slot 0 of the text
    /// cycle is a fixed label and slot 1 is queried from getRareHuntTimeRemaining. Otherwise the
    /// callback is unregistered. updateRareHuntButton calls this every frame while no rare hunt is
    /// active.
    /// </summary>
    private void initRareHuntButton()
    {
        bool set = Main.instance.playerProfile.missionManager.getRareHuntActive() && !GrSingleton<GrTutorialManager>.instance.active;
		feio.showButtonByControlId("GUI_FE_RAREHUNT_TIMER", set);
		
		if (set)
		{
			GrGuiController.instance.registerCallback(GrGuiController.eCallback.FERareHunt, onFERareHuntCallback);
			if (mFEIO.rareButtonTextCycle != null)
			{
				mFEIO.rareButtonTextCycle.setString(0, GrUtils.getLocalizedString("store:rarehuntbutton_text"));
				mFEIO.rareButtonTextCycle.setStringQuery(1, getRareHuntTimeRemaining);
			}
		}
		else
		{
			GrGuiController.instance.unregisterCallback(GrGuiController.eCallback.FERareHunt, onFERareHuntCallback);
		}
    }	
 
    private void onFERareHuntCallback(string argument)
    {
        // Tells the first rare hunt, if there is one, that its popup was shown.
        GrMission mission = Main.instance.playerProfile.missionManager.getRareHunt(0);
        if (mission != null)
        {
            mission.onPopupShown();
        }
    }

	/// <summary>
	/// Re-running init while no rare hunt is active keeps the button hidden. Every non-null
	/// rare-hunt mission gets update each frame.
	/// </summary>
	private void updateRareHuntButton()
	{
        if (!Main.instance.playerProfile.missionManager.getRareHuntActive())
        {
            initRareHuntButton();
        }
		
		GrMissionList missionList = Main.instance.playerProfile.missionManager.getRareHuntList();
		if (missionList != null)
		{
			List<GrMission> missions = missionList.getAllMissions();
			if (missions != null)
			{
				for (int i = 0; i < missions.Count; i++)
				{
					GrMission currentMission = missions[i];
					if (currentMission!=null)
					{
						currentMission.update();
					}	
				}
			}
		}
	}

	/// <summary>
	/// The index argument is ignored. TimeSpan.Seconds is the seconds component, not the total, so
	/// a remaining time of -0.5 s gives 0 and still shows text. Once it is negative, the timer is
	/// hidden, the rare-hunt list is updated and an empty string is returned.
	/// </summary>
	private string getRareHuntTimeRemaining(int index)
	{
		string timeRemaining = string.Empty;
		GrMission mission = Main.instance.playerProfile.missionManager.getRareHunt(0);
		if (mission != null)
		{
            if (mission.getRemainingTimeInTaimeSpanFormat().Seconds < 0)
            {
                feio.showButtonByControlId("GUI_FE_RAREHUNT_TIMER", false);
                Main.instance.playerProfile.missionManager.getRareHuntList().update();
            }
            else
            {
			    timeRemaining = mission.getRemainingTime(true);
            }
		}
		return timeRemaining;
	}

}
