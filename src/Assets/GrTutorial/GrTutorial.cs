/*
 * Runs a step-by-step tutorial over the element list in GrTutorialData. It moves to the next
 * element when the element's TutorialAction finishes, when its button is pressed (and held, if a
 * hold time is set), when its kill-count or pickup rule completes, or when its target item is
 * already owned in the required equip slot. Each frame, updateTutorial respawns configured pen
 * animals, highlights and scrolls to the element's button, and places a reticle or an off-screen
 * arrow over it. Per-button enabled and visible flags live in a dictionary that is seeded from
 * GrOnScreenButtonInfo for the first element and pushed back out whenever elements or HUD events
 * change. setTutorialData must run before updateTutorial; moving past the last element calls
 * setFinished in Tutorial and FrontEnd modes and pauses the tutorial manager in other modes.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// GrTutorial
/// </summary>
public class GrTutorial
{

    /// <summary>
    /// Element list indexed by mActiveTutorialElementId; stays null until setTutorialData is
    /// called, and every update path dereferences it.
    /// </summary>
    private GrTutorialData mData;
	/// <summary>
	/// Rule for the current element, chosen in initCurrentElement from the element's RuleType: a
	/// kill-count or pickup merit, otherwise null.
	/// </summary>
	private GrMerits mCurrentRule;
	private GrKillCountMerits mRule;
    /// <summary>
    /// Action built for each element in initCurrentElement; updateTutorial advances the element
    /// whenever this reports finished.
    /// </summary>
    private TutorialAction mCurrentAction;
	private GrMission mMission;

    /// <summary>
    /// Used only to clamp the off-screen arrow: half of 768 is 384, minus a 30 margin gives a band
    /// of -354 to 354.
    /// </summary>
    private float mScreenHeight = 768.0f;
    /// <summary>
    /// Group number stamped on newly created button states; changed by pushButtonGroup and
    /// popButtonGroup.
    /// </summary>
    private int mCurrentButtonGroup;

    // ui reticle prefab
    private GameObject mReticlePrefab;
    /// <summary>
    /// Shown in place of the reticle when a front-end target lies above or below the clamped screen
    /// band.
    /// </summary>
    private GameObject mArrowPrefab;
    
    /// <summary>
    /// Index of the current element; once it equals TutorialElements.Count there is no current
    /// element.
    /// </summary>
    private int mActiveTutorialElementId;
    /// <summary>
    /// True once initButtonStates has subscribed to button and HUD events; clearEvents unsubscribes
    /// only when this is set.
    /// </summary>
    private bool mAddedEvents;
    
    private bool mInfiniteXray;
    private bool mTutorialComplete;
    /// <summary>
    /// Makes the one-time initialisation of element 0 happen on the first update instead of in
    /// setTutorialData.
    /// </summary>
    private bool mFirstMessageAdded;
    /// <summary>
    /// Set while the arrow replaces the reticle, so updateTutorial stops calling showReticle.
    /// </summary>
    private bool mHideReticle;
    
    /// <summary>
    /// Per-button state keyed by button name; setFinished clears it and sets it to null.
    /// </summary>
    private Dictionary<string, ButtonState> mButtonStateDict;
    /// <summary>
    /// Reset for each element so the front-end view scrolls to an element's target only once.
    /// </summary>
    private bool mbScrollIsActivated;

    private GrMissionManager.ePrecision mPrecision;
	
	private Vector3 mParentPosition;
	
	/// <summary>
	/// Last scroll target; stops consecutive elements with the same target from scrolling the view
	/// again.
	/// </summary>
	private string mPrevScrollTo;

    /// <summary>
    /// Seconds since the current element started, accumulated by showReticle; the reticle appears
    /// only after this passes its delay.
    /// </summary>
    private float mDelayToActivateCursor;

    /// <summary>
    /// Hold tracking for the element's button: mIsPressing starts when the pressed button matches,
    /// and mHoldTime counts while the UIButton stays ACTIVE.
    /// </summary>
    private bool mIsPressing;
    private float mHoldTime;
    /// <summary>
    /// Set when an owned target item skips an element, so the next element's button is activated
    /// once in Tutorial mode.
    /// </summary>
    private bool mElementSkipped;

    /// <summary>
    /// Creates the reticle and arrow instances with their renderers hidden and parents them under
    /// Main's game object; the tutorial data comes later through setTutorialData.
    /// </summary>
    public GrTutorial(GrMission mission)
    {
		mMission = mission;
        mAddedEvents = false;
        mIsPressing = false;
        mHoldTime = 0.0f;

		mTutorialComplete = false;
        mActiveTutorialElementId = 0;
        // Both prefabs are instantiated copies, so destroyReticle destroys these copies and not
        // the loaded resources.
        mReticlePrefab = (Object.Instantiate(Resources.Load("Core/GUI/Generic/UiPrefabReticle")) as GameObject);
        mArrowPrefab = (Object.Instantiate(Resources.Load("Core/GUI/Generic/UiPrefabArrow")) as GameObject);
        mReticlePrefab.transform.parent = Main.instance.gameObject.transform;
        mArrowPrefab.transform.parent = Main.instance.gameObject.transform;
        mReticlePrefab.renderer.enabled = false;
        mArrowPrefab.renderer.enabled = false;
        mDelayToActivateCursor = 1.0f;

		mPrecision = GrMissionManager.ePrecision.AnyWhere;
        mbScrollIsActivated = false;
        mInfiniteXray = false;
        mCurrentAction = null;
        mButtonStateDict = new Dictionary<string, ButtonState>();

    }


    /// <summary>
    /// On finalization this unsubscribes from the button and HUD events; clearEvents does nothing
    /// if the events were never added.
    /// </summary>
    ~GrTutorial()
    {
        clearEvents();
    }

   
    /// <summary>
    /// Forwards an event to the current action.
    /// </summary>
    public void onEvent(GrTutorialManager.eEvent newEvent)
    {
        // Events that arrive before the first element is initialised, or after setFinished, are
        // dropped because no action exists.
        if (mCurrentAction != null)
        {
            mCurrentAction.onEvent(newEvent);
        }
    }

    /// <summary>
    /// Sets the tutorial data
    /// </summary>
    /// <param name="data"></param>
    public void setTutorialData(GrTutorialData data)
    {
        // Resets progress to element 0 and re-arms the first-element initialisation. The button
        // dictionary, the event subscriptions and mCurrentAction are left as they are.
        mData = data;
        mFirstMessageAdded = false;
        mActiveTutorialElementId = 0;
        mTutorialComplete = false;
        // Starts the cursor delay at zero so the reticle waits the full delay for the first
        // element.
        mDelayToActivateCursor = 0.0f;
        // Lets the message system keep notifications again after a previous completion set
        // RemoveMessage.
        GrSingleton<GrTutorialMessageSystem>.instance.RemoveMessage = false;

        mbScrollIsActivated = false;
		mCurrentRule = null;

		mPrevScrollTo = string.Empty;
		mTutorialComplete = false;
        mHideReticle = false;

    }

    
    /// <summary>
    /// Updates the state of the tutorial.
    /// </summary>
    public void updateTutorial(GrPenManager penManager, float deltaTime)
    {
        // Null outside in-game modes such as the front end, so animalManager stays null there.
        MainGame game = Main.instance.currentGameMode as MainGame;

        // After completion, each call only keeps asking the message system to remove its message.
        if (mTutorialComplete)
        {
            GrSingleton<GrTutorialMessageSystem>.instance.RemoveMessage = true;
            return;
        }

        GrAnimalManager animalManager = null;
        if(game != null)
        {
            animalManager = game.animalManager;
        }
        updateAnimals(penManager, animalManager, deltaTime);

        // These values are read from the element that is current at the start of the frame and are
        // used for the rest of the call, even if the element advances below. The reads assume the
        // index is still within the list.
        string currentButtonName = mData.TutorialElements[mActiveTutorialElementId].ButtonName;
        string currentTargetItem = mData.TutorialElements[mActiveTutorialElementId].ScrollTarget;
        bool showCursor = mData.TutorialElements[mActiveTutorialElementId].ShowCursor;
        bool parallelCursor = mData.TutorialElements[mActiveTutorialElementId].ParallelCursor;
        Vector2 cursorOffset = mData.TutorialElements[mActiveTutorialElementId].CursorOffset;
        Vector2 messagePosition = mData.TutorialElements[mActiveTutorialElementId].MessagePosition;

        // e.g check for pickup item
        string itemFullId = mData.TutorialElements[mActiveTutorialElementId].TargetItem;
        int targetEquipSlot = mData.TutorialElements[mActiveTutorialElementId].equipSlotIndex;

        // ShowChallenge on the data follows the current element each frame.
        mData.ShowChallenge = mData.TutorialElements[mActiveTutorialElementId].ShowChallenge;
        // pickups are disabled until a pickup rule is active
        if ((Globals.sGameMode != Globals.EGameMode.FrontEnd) &&
            (Globals.sGameMode != Globals.EGameMode.Lodge) && (game != null) && (game.pickUpManager != null))
        {
            // Pickup colliders are switched off every frame in game modes other than FrontEnd and
            // Lodge; only the pickup-rule branch below turns them back on.
            game.pickUpManager.activateColliders(false);
        }

        if (mCurrentAction != null)
        {
            // Each finished action advances the element, and initCurrentElement creates a new
            // action. The loop then updates that action and repeats while it is also finished, so
            // a run of instantly finished elements passes within one frame.
            do
            {
                if (mCurrentAction.isFinished())
                {
                    increaseCurrentCount();
                    // Stop once the tutorial has completed or the index has run past the list,
                    // because no current element remains to read.
                    if (TutorialCompleted == true || mActiveTutorialElementId >= mData.TutorialElements.Count)
                    {
                        // TutorialCompleted might cause the game mode to change and update tutorial
                        // to be called from elsewhere - return here for safety
                        return;
                    }
                }
                mCurrentAction.update();
            } while (mCurrentAction.isFinished());
        }

        // Null when the index is out of range; the press-handling code below is skipped in that
        // case.
        GrTutorialElements currentElement = null;
        if( mActiveTutorialElementId < mData.TutorialElements.Count )
        {
            currentElement = mData.TutorialElements[mActiveTutorialElementId];
        }

        GameMode gm = Main.instance.currentGameMode;

        // add the main button or disable added buttons
        if (gm != null && Globals.sGameMode == Globals.EGameMode.FrontEnd)
        {
            // In the front end a "Next" element highlights no button, because activateButton
            // receives empty strings; any other element highlights its own button and scroll
            // target.
            if (currentButtonName != "Next")
            {
                string scrollTarget = string.Empty;
                if (currentTargetItem != string.Empty)
					scrollTarget = currentTargetItem;
				
				GrSingleton<GrOnScreenButtonInfo>.instance.activateButton(currentButtonName,scrollTarget);
            }
            else
            {
				GrSingleton<GrOnScreenButtonInfo>.instance.activateButton(string.Empty, string.Empty);
            }
        }

        // skipping an element
        if(gm != null && Globals.sGameMode == Globals.EGameMode.Tutorial && mElementSkipped)
        {
            // Reactivates the button of the element reached by a skip, once, without a scroll
            // target.
            if(!string.IsNullOrEmpty(currentButtonName))
            {
                GrSingleton<GrOnScreenButtonInfo>.instance.activateButton(currentButtonName, string.Empty);
            }
            mElementSkipped = false;
        }
        
        // scroll to target, do here because FrontEndView is most certainly active when gm is FrontEnd
        if (currentTargetItem != string.Empty && !mbScrollIsActivated && currentTargetItem != mPrevScrollTo && gm != null)
        {
            FrontEnd cm = gm as FrontEnd;
			if(cm != null)
			{
				FrontEndView cv = cm.getCurrentView();
				if(cv != null)
				{
		            cv.scrollToTargetItem(currentTargetItem);
                    mbScrollIsActivated = true;
					mPrevScrollTo = currentTargetItem;
				}
			}			
        }
        
        // if the target item is owned, we have an auto skip
        if(gm != null && itemFullId != string.Empty)
        {
            bool itemOwned = false;
            bool isEquippedPrimary = true;
            int itemEquipSlotIndex = -1;
            InventoryManager inventory = Main.instance.playerProfile.inventoryManager;
            itemOwned = inventory.isItemOwned(itemFullId);
            InventoryItem currentItem = inventory.getItem(itemFullId);
            if (currentItem != null && currentItem.type == InventoryItem.eType.Weapon)
            {
                isEquippedPrimary = currentItem.isEquippedPrimary();
                itemEquipSlotIndex = currentItem.getEquipSlotIndex();
            }


            // An owned item in a different slot does not skip, and it clears any pending skip
            // flag.
            if (itemOwned && (itemEquipSlotIndex == targetEquipSlot))
            {
                GrSingleton<GrTutorialMessageSystem>.instance.removeTOS();
                increaseCurrentCount();
                if (TutorialCompleted == true || mActiveTutorialElementId >= mData.TutorialElements.Count)
                {
                    return;
                }
                // we've skipped the current tutorial element, we need to recurse, but
                // we need to ensure the next tutorial element sets the correct button 
                // enabled states. at the moment it relies on explicitly settings once
                // for the first tutorial element and restoring the state after each 
                // tutorial element update using the currentButtonName variable. By marking
                // the current element skipped, anythong after that has currentButtonName
                // with an empty string, we need to make sure we still set the state in that
                // case for the first element we encounter
                mElementSkipped = true;
                // Recursion handles the next element within the same frame; several owned-item
                // elements in a row each recurse once.
                updateTutorial(penManager, deltaTime);
                return;
            }
            else
            {
                mElementSkipped = false;
            }
        }
        
        // init the first tutorial element.
        if(mActiveTutorialElementId == 0 && !mFirstMessageAdded)
        {
            initButtonStates();
            initCurrentElement();
            mFirstMessageAdded = true;
        }

        // The message system's Next button is shown only for elements whose button name is exactly
        // "Next".
        GrSingleton<GrTutorialMessageSystem>.instance.setVisibilityOfNextButton(currentButtonName == "Next", messagePosition);

        bool ruleFinished = false;
        // wait until the next is pressed when there is a message and no action
        if (currentButtonName == string.Empty && mData.TutorialElements[mActiveTutorialElementId].RuleName == string.Empty)
        {
            GrSingleton<GrTutorialManager>.instance.PauseUpdate = true;
            GrSingleton<GrTutorialMessageSystem>.instance.RemoveMessage = true; 
			GrSingleton<GrTutorialMessageSystem>.instance.TimeForIndividualNotification = 4.0f;
            return;
        }
        // do not show a button if it is a pickup rule - e.g remove. At this point, we've already calculated everything
        else if (string.IsNullOrEmpty(currentButtonName) && mCurrentRule != null && mCurrentRule.MeritType == GrMeritsManager.MeritType.PickUp)
        {
            game.pickUpManager.activateColliders(true);
            // change of rule when at pickUp     
            if (mCurrentRule != null && TutorialData.Mode == Globals.EGameMode.Tutorial)
            {
                GrPickUpItem PICKUPITEM = game.pickUpManager.getCurrentPickUpItem();
                if (PICKUPITEM != null)
                {
                    if (mCurrentRule.MeritType == GrMeritsManager.MeritType.PickUp)
                        mCurrentRule.updateMerit(null, 0, null, PICKUPITEM, null);
                    if (mCurrentRule.MeritFinished == false)
                        return;
                    else
                        ruleFinished = true;
                }
                else
                {
                    GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = string.Empty;
                    return;
                }
            }
        }
        // Name of the button last pressed, as reported by GrOnScreenButtonInfo. It is lower-cased
        // so the comparison below ignores case.
        string buttonName = GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName;
        if (buttonName != null)
        {
            buttonName = buttonName.ToLower();
        }

        // state management for button pressing
        if (mIsPressing == false)
        {
            // test if start of press
            if (string.IsNullOrEmpty(currentButtonName) == false && currentButtonName.ToLower() == buttonName)
            {
                mIsPressing = true;
                mHoldTime = 0f;
            }
        }
        // Hold timing applies only when buttonHoldTime is above 0. Time builds up while the
        // UIButton stays ACTIVE, and any other state cancels the press. With a hold time of 0, a
        // press satisfies the check below at once because 0 >= 0.
        if (mIsPressing == true && currentElement != null && currentElement.buttonHoldTime > 0f)
        {
            UIButton button = GrSingleton<GrOnScreenButtonInfo>.instance.getCurrentButton();
            if (button.controlState == UIButton.CONTROL_STATE.ACTIVE)
            {
                mHoldTime += deltaTime;
            }
            else
            {
                mHoldTime = 0f;
                mIsPressing = false;
            }
        }

        if (currentElement != null)
        {
            // if the button is pressed and the hold time is over, then next tutorial instruction
            if ((mIsPressing && mHoldTime >= currentElement.buttonHoldTime) || ruleFinished == true)
            {
                mIsPressing = false;

                // if tutorial has rule that needs to be changed after pressing button
                if (mCurrentRule != null && mCurrentRule.MeritType == GrMeritsManager.MeritType.KillCount)
                {
                    List<GrAnimal> animalList;
                    animalList = animalManager.getCurrentHitAnimalList();

                    if (animalList.Count > 0)
                    {
                        if (mCurrentRule.MeritType == GrMeritsManager.MeritType.KillCount)
                        {
                            foreach (GrAnimal animal in animalList)
                            {
                                mCurrentRule.updateMerit(animal, 0, null, null, null);
                            }
                        }

                        if (mCurrentRule.MeritFinished == false)
                        {
                            return;
                        }
                    }
                    else
                    {
                        string message = mData.TutorialElements[mActiveTutorialElementId].Message;
                        string buttonNameNew = mData.TutorialElements[mActiveTutorialElementId].ButtonName;

                        GrSingleton<GrTutorialMessageSystem>.instance.addNotification(message, messagePosition, buttonNameNew, false);
                        // Clears resetButtonName after the element's message is re-posted.
                        GrSingleton<GrOnScreenButtonInfo>.instance.resetButtonName = string.Empty;
                        return;
                    }
                }

                // save profile if required
                if (mData.TutorialElements[mActiveTutorialElementId].SaveTutorial)
                {
                    Main.instance.playerProfile.save();
                }
                // Dismisses the current message after 1 second instead of the 4 seconds used for
                // message-only elements.
                GrSingleton<GrTutorialMessageSystem>.instance.TimeForIndividualNotification = 1.0f;
                GrSingleton<GrTutorialMessageSystem>.instance.RemoveMessage = true;

                increaseCurrentCount();

                if (TutorialCompleted == true)
                {
                    // When completion was reached, the reticle update is skipped, because
                    // setFinished has already destroyed the reticle and arrow.
                    return;
                }
            }
        }

        bool showNextButton = false;
        if (currentButtonName == "Next") { showNextButton = true; }
        // Uses the button name and cursor settings read at the start of the frame.
        setArrowTransform(showCursor, currentButtonName, currentTargetItem, parallelCursor, cursorOffset, showNextButton);
        // The reticle stays hidden while the loading screen is visible or while the off-screen
        // arrow is in use.
        if (Main.instance.LoadingScreenObject.visible == false && !mHideReticle)
        {
            showReticle(showCursor, currentTargetItem);
        }
    }

	/// <summary>
	/// Moves the reticle to the target button's position plus cursorOffset, at z -40. In FrontEnd
	/// mode, a y above 354 or below -354 is clamped to that edge, and the arrow is shown there
	/// instead, rotated 180 degrees about X when the target is below. The reticle renderer is
	/// switched off at the end; showReticle turns it back on after the delay.
	/// </summary>
	public void setArrowTransform(bool show, string buttonName, string scrollTarget, bool parallelCursor, Vector2 cursorOffset, bool parent)
	{
        if (show && mReticlePrefab != null)
        {
            Vector3 pos = GrSingleton<GrOnScreenButtonInfo>.instance.getButtonPosition(buttonName, scrollTarget);
            // Direction from the origin to the unadjusted button position; the on-screen branch
            // uses its y to push the reticle further along that direction.
            Vector3 rayOff = Vector3.Normalize(pos);
            pos.x += cursorOffset.x;
            pos.y += cursorOffset.y;
            pos.z = -40;

			float height = mScreenHeight*0.5f;
			float upperScree = height - 30;
			float lowerScreen = -height + 30;	
			
			if(mData.Mode == Globals.EGameMode.FrontEnd)
			{
				if(pos.y > upperScree || pos.y < lowerScreen)
				{
					Quaternion q = Quaternion.AngleAxis(0.0f, new Vector3(1,0,0));
					if(pos.y > upperScree)
					{
						pos.y = upperScree;
					}
					if(pos.y < lowerScreen)
					{
						pos.y = lowerScreen;
						q = Quaternion.AngleAxis(180.0f, new Vector3(1,0,0));
					}
					if(mReticlePrefab.renderer != null || mArrowPrefab.renderer != null)
					{
						mReticlePrefab.renderer.enabled = false;
						mArrowPrefab.renderer.enabled = true;
						mArrowPrefab.renderer.material.SetFloat("_StaticDynamic", 1.0f);
						mArrowPrefab.transform.position = pos;
						mArrowPrefab.transform.rotation = q;
						mHideReticle = true;
					}
					return;
				}
                // Example: for a button at (0, 200, 0) with cursorOffset.y 20, rayOff.y is 1, so y
                // becomes 200 + 20 + 20 = 240.
                pos.y += rayOff.y * cursorOffset.y;
				if(mReticlePrefab.renderer != null || mArrowPrefab.renderer != null)
				{
					mArrowPrefab.renderer.enabled = false;
					mReticlePrefab.renderer.enabled = true;
					mHideReticle = false;
				}
			}        
            mReticlePrefab.transform.position = pos;            
            mReticlePrefab.renderer.enabled = false;
        }
	}
	
	/// <summary>
	/// Adds this frame's time to mDelayToActivateCursor. The reticle is enabled once that passes
	/// the delay: 0 seconds normally, or 1.2 seconds when the element has a scroll target. When
	/// show is false, the reticle is hidden at once.
	/// </summary>
	public void showReticle(bool show, string scrollTarget = "")
	{
        if (mReticlePrefab == null) { return; }
        mDelayToActivateCursor += Time.deltaTime;
        float delay = 0.0f;
        if (scrollTarget != string.Empty)
            delay = 1.2f;

        if (mReticlePrefab != null && show && mDelayToActivateCursor > delay)
            mReticlePrefab.renderer.enabled = true;
        if (mReticlePrefab != null && !show)
            mReticlePrefab.renderer.enabled = false;


	}

    /// <summary>
    /// Destroys both cursor objects and nulls the fields, so later calls and the cursor methods
    /// skip them.
    /// </summary>
    public void destroyReticle()
    {
        if (mReticlePrefab != null)
        {
            Object.Destroy(mReticlePrefab);
            mReticlePrefab = null;
        }
        if (mArrowPrefab != null)
        {
            Object.Destroy(mArrowPrefab);
            mArrowPrefab = null;
        }
    }

    /// <summary>
    /// Gets the tutorial data.
    /// </summary>
    /// <value>The tutorial data.</value>
    public GrTutorialData TutorialData
    {
        get
        {
            return mData;
        }
    }

    /// <summary>
    /// Gets the active element id.
    /// </summary>
    /// <value>The active element id.</value>
    public int ActiveElement
    {
        get
        {
            return mActiveTutorialElementId;
        }
    }

    /// <summary>
    /// Gets name of the current button.
    /// </summary>
    /// <value>The name of the current button.</value>
    public string CurrentButton
    {
        get
        {
            // Throws if the index is outside the list; setFinished resets it to 0, which keeps
            // this readable when the list is not empty.
            return mData.TutorialElements[mActiveTutorialElementId].ButtonName;
        }
    }

    /// <summary>
    /// Returns the state of the next state of the button.
    /// </summary>
    /// <returns><c>true</c>, if next state of button was gotten, <c>false</c> otherwise.</returns>
    /// <param name="name">Button name.</param>
    public bool getNextStateOfButton(string name)
    {
        // Scans every element; the last element whose ButtonName matches supplies RemainActive,
        // and false is returned when none match.
        bool remainActive = false;
        int numberOfGames = mData.TutorialElements.Count;
        for (int i = 0; i < numberOfGames; i++)
        {
            if (mData.TutorialElements[i].ButtonName == name)
            {
                remainActive = mData.TutorialElements[i].RemainActive;
            }
        }
        return remainActive;
    }

    /// <summary>
    /// Clears the events.
    /// </summary>
    public void clearEvents()
    {
        if (mAddedEvents == true)
        {
            mAddedEvents = false;
            GrOnScreenButtonInfo buttonInfo = GrSingleton<GrOnScreenButtonInfo>.instance;
            // A new delegate for the same instance and method compares equal, so this removes the
            // handler that initButtonStates added.
            buttonInfo.buttonChangedEvent -= new GrOnScreenButtonInfo.OnButtonsChanged(onButtonsChanged);
            MainGame game = Main.instance.currentGameMode as MainGame;
            if (game != null)
            {
                InGameHud hud = game.gameHUD;
                if( hud != null )
                {
                    hud.visibilityChangedEvent -= new InGameHud.OnVisibilityChanged(onInGameHudChanged);
                    hud.activeChangedEvent -= new InGameHud.OnActiveChanged(onInGameHudChanged);
                }
            }
        }
    }


    /// <summary>
    /// Check acchievement.
    /// </summary>
    public void checkAchievement()
    {
        // achievement Tutorial
        Achievements.eType eAchievements = mData.EarnAchievement;
        // Only tutorials with a valid EarnAchievement post a Tutorial merit update and save the
        // merits. The TutorialComplete achievement is also reported to the tracking, ad and
        // PlayHaven services.
        if (eAchievements != Achievements.eType.Invalid)
        {
            GrSingleton<GrMeritsManager>.instance.updatePlayerMerit(null, GrMeritsManager.MeritType.Tutorial, null, null, null, 0);
            GrSingleton<GrMeritsManager>.instance.save();
            
            if (eAchievements == Achievements.eType.TutorialComplete)
            {
                AStats.MobileAppTracking.TrackAction("tutorial_complete");
                AAds.Tapjoy.ActionComplete( AJavaTools.Properties.GetProperty( "TAPJOY_PPA_TUTORIAL_COMPLETE", null ) );
                Main.instance.playHaven.onTutorialEnd();
            }
        }
    }

    /// <summary>
    /// Sets the is completed.
    /// </summary>
    public void setFinished()
    {
        // Game is read before any state changes and is used later to move a Tutorial-mode game to
        // its Results state.
        MainGame game = Main.instance.currentGameMode as MainGame;

        checkAchievement();
        clearEvents();

        // Clears the button dictionary and sets it to null.
        mButtonStateDict.Clear();
        mButtonStateDict = null;
        mCurrentAction = null;
        mTutorialComplete = true;
        // The index goes back to 0, so CurrentButton and the element reads stay in range.
        mActiveTutorialElementId = 0;
        GrSingleton<GrTutorialMessageSystem>.instance.removeAllMessages();
        GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = string.Empty;
        GrSingleton<GrOnScreenButtonInfo>.instance.clearPreviousButtonInfo();
        // In Tutorial mode the game moves to its Results state, so the manager is told not to load
        // the next scene; in other modes it should.
        if (Globals.sGameMode == Globals.EGameMode.Tutorial)
        {
            GrSingleton<GrTutorialManager>.instance.LoadNextScene = false;

        }
        else
        {
            GrSingleton<GrTutorialManager>.instance.LoadNextScene = true;
        }        
        destroyReticle();
        if (game != null && Globals.sGameMode == Globals.EGameMode.Tutorial)
        {
            GrInGameMission mission = Main.instance.playerProfile.currentMission;
            if (mission != null) mission.setMissionFinished();
            game.setState(MainGame.eState.Results);
        }

        // save tutorial data
        Main.instance.playerProfile.tutorialData.setCompleted(mData.TutorialName);
        Main.instance.playerProfile.save();
    }


    /// <summary>
    /// Pushs the button group.
    /// </summary>
    public void pushButtonGroup()
    {
        // Affects only buttons added to the dictionary afterwards and the group matched by
        // setCurrentGroupsButtonsVisible.
        ++mCurrentButtonGroup;
    }

    /// <summary>
    /// Pops the button group.
    /// </summary>
    public void popButtonGroup()
    {
        --mCurrentButtonGroup;
        // Each pop must match an earlier push; the group number is asserted never to drop below 0.
        GrDebug.assert((mCurrentButtonGroup >= 0));
    }

    /// <summary>
    /// Sets buttons of current group visible.
    /// </summary>
    public void setCurrentGroupsButtonsVisible(bool value)
    {
        // ButtonState is a class, so changing entryState changes the dictionary entry;
        // applyButtonStates then pushes all states to the on-screen buttons.
        foreach( KeyValuePair<string, ButtonState> entry in mButtonStateDict)
        {
            ButtonState entryState = entry.Value;
            if( entryState.mGroup == mCurrentButtonGroup )
            {
                entryState.mVisible = value;
            }
        }
        applyButtonStates();
    }

    /// <summary>
    /// Sets all buttons visibility.
    /// </summary>
    public void setAllButtonsVisible(bool value)
    {
        foreach (KeyValuePair<string, ButtonState> entry in mButtonStateDict)
        {
            ButtonState entryState = entry.Value;
            entryState.mVisible = value;
        }
        applyButtonStates();
    }

    /// <summary>
    /// Sets all buttons enabled state.
    /// </summary>
    public void setAllButtonsEnabled(bool value)
    {
        foreach (KeyValuePair<string, ButtonState> entry in mButtonStateDict)
        {
            ButtonState entryState = entry.Value;
            entryState.mEnabled = value;
        }
        applyButtonStates();
    }

    /// <summary>
    /// This should define the current state
    /// </summary>
    public void increaseCurrentCount()
    {
        // Logs the element that has just finished as "TutorialName.index", for example "Name.3",
        // before the index moves on.
        Main.instance.flurry.logEvent(GrFlurry.eEvent.TutorialStepCompleted, mData.TutorialName + "." + mActiveTutorialElementId.ToString());

        ++mActiveTutorialElementId;
        // A remaining element is initialised immediately. Past the last element, Tutorial and
        // FrontEnd modes finish the tutorial; other modes pause the manager, remove messages and
        // destroy the cursor without setting mTutorialComplete.
        if (mActiveTutorialElementId < mData.TutorialElements.Count)
        {
            initCurrentElement();
        }
        else
        {
            if (Globals.sGameMode == Globals.EGameMode.Tutorial || Globals.sGameMode == Globals.EGameMode.FrontEnd)
            {
                setFinished();
            }
            else
            {                
                GrSingleton<GrTutorialManager>.instance.PauseTutorialSystem = true;
                GrSingleton<GrTutorialManager>.instance.PauseUpdate = true;
                GrSingleton<GrTutorialMessageSystem>.instance.removeAllMessages();
                destroyReticle();
            }
        }
    }


    /// <summary>
    /// Sets the infinite xray.
    /// </summary>
    /// <param name="value">If set to <c>true</c> value.</param>
    public void setInfiniteXray(bool value)
    {
        mInfiniteXray = value;
    }

    public void setPrecision(GrMissionManager.ePrecision precision)
    {
        mPrecision = precision;
    }
    
    /// <summary>
    /// Determines if is active target item the specified itemFullId.
    /// </summary>
    /// <returns><c>true</c> if is active target item the specified itemFullId; otherwise, <c>false</c>.</returns>
    /// <param name="itemFullId">Item full identifier.</param>
    public bool isActiveTargetItem(string itemFullId)
    {
        // Matches the current element's target item, or the previous element's while the index is
        // still within the list. Null or empty ids never match.
        if (!string.IsNullOrEmpty(itemFullId))
        {
            if (mActiveTutorialElementId < mData.TutorialElements.Count && itemFullId == mData.TutorialElements[mActiveTutorialElementId].TargetItem)
            {
                return true;
            }
            else if (mActiveTutorialElementId > 0 && mActiveTutorialElementId < mData.TutorialElements.Count && itemFullId == mData.TutorialElements[mActiveTutorialElementId - 1].TargetItem)
            {
                return true;
            }
        }
        return false;
    }

	public float DelayToActivateCursor
	{
		get { return mDelayToActivateCursor; }
		set { mDelayToActivateCursor = value;}
	}
	
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="GrTutorial"/> tutorial completed.
    /// </summary>
    /// <value><c>true</c> if tutorial completed; otherwise, <c>false</c>.</value>
    public bool TutorialCompleted
    {
        get { return mTutorialComplete; }
        set { mTutorialComplete = value; }
    }

	public Vector3 ParentPosition
	{
		get { return mParentPosition; }
		set { mParentPosition = value; }
	}

    public bool HideReticle
    {
        get { return mHideReticle; }
        set { mHideReticle = value; }
    }
    /// <summary>
    /// Gets a value indicating whether this <see cref="GrTutorial"/> infinite xray.
    /// </summary>
    /// <value><c>true</c> if infinite xray; otherwise, <c>false</c>.</value>
    public bool infiniteXray
    {
        get { return mInfiniteXray; }
    }

    /// <summary>
    /// Gets the precision.
    /// </summary>
    /// <value>The precision.</value>
    public GrMissionManager.ePrecision precision
    {
        get { return mPrecision; }
    }

    /// <summary>
    /// Gets the mission.
    /// </summary>
    /// <value>The mission.</value>
    public GrMission mission
    {
        get { return mMission; }
    }
    

    /// <summary>
    /// Inits the current tutorial.
    /// </summary>
    private void initCurrentElement()
    {
        // Does nothing past the end of the list. Otherwise it looks up the rule named by the
        // element in the matching XML reader, asserting it exists, and posts the element's
        // message. It resets the pressed button, cursor delay and scroll flag, and creates a fresh
        // action.
        if( mActiveTutorialElementId >= mData.TutorialElements.Count )
        {
            return;
        }

        GrTutorialElements currentElement = mData.TutorialElements[mActiveTutorialElementId];

        GrMeritsManager.MeritType ruleType = currentElement.RuleType;

        if (ruleType == GrMeritsManager.MeritType.KillCount)
        {
            string ruleName = currentElement.RuleName;
            mCurrentRule = GrSingleton<GrKillCountMeritXMLReader>.instance.getMerit(ruleName);
            GrDebug.assert(mCurrentRule != null, string.Format("Can't find kill count tutorial rule '{0}'.", ruleName));
        }
        // change of rule on pickup
        else if (ruleType == GrMeritsManager.MeritType.PickUp)
        {
            string ruleName = currentElement.RuleName;
            mCurrentRule = GrSingleton<GrPickUpMeritsXMLReader>.instance.getMerit(ruleName);
            GrDebug.assert(mCurrentRule != null, string.Format("Can't find pickup tutorial rule '{0}'.", ruleName));
        }
        else
        {
            mCurrentRule = null;
        }
        string message = mData.TutorialElements[mActiveTutorialElementId].Message;
        Vector2 messagePosition = mData.TutorialElements[mActiveTutorialElementId].MessagePosition;
        string buttonName = mData.TutorialElements[mActiveTutorialElementId].ButtonName;

        // create a notification
        if (string.IsNullOrEmpty(message) == false)
        {
            GrSingleton<GrTutorialMessageSystem>.instance.addNotification(message, messagePosition, buttonName, true);
        }

        // Clears the pressed button name so a press meant for the previous element cannot count
        // for this one.
        GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = string.Empty;
        mDelayToActivateCursor = 0.0f;

        mbScrollIsActivated = false;        
        
        mCurrentAction = new TutorialAction(currentElement);

        // setup buttons
        currentElement.applyDelegateToButtonList(GrTutorialElements.eType.Enabled,    new GrTutorialElements.ButtonDelegate(enableButton));
        currentElement.applyDelegateToButtonList(GrTutorialElements.eType.Disabled,   new GrTutorialElements.ButtonDelegate(disableButton));
        currentElement.applyDelegateToButtonList(GrTutorialElements.eType.Visible,    new GrTutorialElements.ButtonDelegate(showButton));
        currentElement.applyDelegateToButtonList(GrTutorialElements.eType.Invisible,  new GrTutorialElements.ButtonDelegate(hideButton));

        string mainButtonName = currentElement.ButtonName;
        // The element's own button is always forced enabled and visible. Names not in the
        // dictionary, including an empty string, are ignored by the setters.
        if( mainButtonName != null )
        {
            enableButton(mainButtonName);
            showButton(mainButtonName);
        }

        applyButtonStates();
    }


    /// <summary>
    /// Returns null for a name that is not in the dictionary, so the setters ignore unknown
    /// buttons.
    /// </summary>
    private ButtonState getButtonState(string buttonName)
    {
        ButtonState state;
        if (mButtonStateDict.TryGetValue(buttonName, out state) == false)
        {
            return null;
        }
        return state;
    }

    private void setButtonVisible(string name, bool value)
    {
        ButtonState state = getButtonState(name);
        if (state == null)
        {
            return;
        }
        state.mVisible = value;
    }

    private void setButtonEnabled(string name, bool value)
    {
        ButtonState state = getButtonState(name);
        if (state == null)
        {
            return;
        }
        state.mEnabled = value;
    }

    private void enableButton(string name)
    {
        setButtonEnabled(name, true);
    }

    
    private void disableButton(string name)
    {
        setButtonEnabled(name, false);
    }

    private void showButton(string name)
    {
        setButtonVisible(name, true);
    }

    private void hideButton(string name)
    {
        setButtonVisible(name, false);
    }

    /// <summary>
    /// Marks every button known to GrOnScreenButtonInfo as enabled, visible and in the current
    /// group, creating entries as needed. It then subscribes to button-set changes and, when a game
    /// HUD exists, to its visibility and active events.
    /// </summary>
    private void initButtonStates()
    {
        Dictionary<string, ButtonInfo> buttons = GrSingleton<GrOnScreenButtonInfo>.instance.buttonInfo;
        foreach(KeyValuePair<string, ButtonInfo> entry in buttons)
        {
            ButtonState state;
            if( mButtonStateDict.TryGetValue(entry.Key, out state) == false )
            {
                state = new ButtonState();
                mButtonStateDict.Add(entry.Key, state);
            }

            state.mEnabled = true;
            state.mVisible = true;
            state.mGroup = mCurrentButtonGroup;
        }

        mAddedEvents = true;
        GrSingleton<GrOnScreenButtonInfo>.instance.buttonChangedEvent += onButtonsChanged;


        // attach to event for when the in game hud visibility changes so we
        // can reset the states corresponding to buttons we set at this point in time
        MainGame game = Main.instance.currentGameMode as MainGame;
        if (game != null)
        {
            InGameHud hud = game.gameHUD;
            if (hud != null)
            {
                hud.visibilityChangedEvent += onInGameHudChanged;
                hud.activeChangedEvent += onInGameHudChanged;
            }
        }
    }
    

    /// <summary>
    /// Keeps the dictionary keys in step with GrOnScreenButtonInfo. Stale names are collected first
    /// and removed after the loop, because a Dictionary cannot be changed while it is being
    /// enumerated. New buttons start enabled, visible and in the current group, and the states are
    /// not reapplied here.
    /// </summary>
    private void onButtonsChanged()
    {

        // remove buttons not in new set not in our dictionary
        Dictionary<string, ButtonInfo> buttons = GrSingleton<GrOnScreenButtonInfo>.instance.buttonInfo;
        List<string> invalidEntries = new List<string>();
        foreach (KeyValuePair<string, ButtonState> entry in mButtonStateDict)
        {
            if (buttons.ContainsKey(entry.Key) == false)
            {
                invalidEntries.Add(entry.Key);
            }
        }

        // add new buttons and default to enabled, visible
        foreach (KeyValuePair<string, ButtonInfo> entry in buttons )
        {
            if (mButtonStateDict.ContainsKey(entry.Key) == false)
            {
                ButtonState state = new ButtonState();
                state.mEnabled = true;
                state.mVisible = true;
                state.mGroup = mCurrentButtonGroup;
                mButtonStateDict.Add(entry.Key, state);
            }
            else
            {
                // existing buttons maintain their properties
            }
        }

        foreach (string invalidEntry in invalidEntries)
        {
            mButtonStateDict.Remove(invalidEntry);
        }
    }

    /// <summary>
    /// The bool argument is ignored. States are reapplied only while the tutorial manager reports a
    /// current tutorial.
    /// </summary>
    private void onInGameHudChanged(bool unused)
    {
        // need to ensure that tutorial still running as hide during while tutorial
        // not applicable - hud changes will be invoked during changing to next mode
        // which activates the next tutorial, this can cause unexpected sequencing of
        // events and re-set button props incorrectly
        if (GrSingleton<GrTutorialManager>.instance.CurrentTutorial != null)
        {
            // re-apply the current button config
            applyButtonStates();
        }
    }

    /// <summary>
    /// Pushes every stored enabled and visible flag to GrOnScreenButtonInfo; buttons not in the
    /// dictionary are left untouched.
    /// </summary>
    private void applyButtonStates()
    {
        GrOnScreenButtonInfo info = GrSingleton<GrOnScreenButtonInfo>.instance;
        foreach(KeyValuePair<string, ButtonState> entry in mButtonStateDict)
        {
            string buttonName = entry.Key;
            ButtonState state = entry.Value;

            info.setButtonEnabled(buttonName, state.mEnabled);
            info.setButtonVisible(buttonName, state.mVisible);
        }
    }

    /// <summary>
    /// For each respawn rule, an animal of the rule's type is created at its locator when the
    /// rule's pen exists and is empty. Nothing happens without a pen manager or an animal list.
    /// </summary>
    private void updateAnimals( GrPenManager penManager, GrAnimalManager animalManager, float deltaTime )
    {
        if( penManager == null )
        {
            return;
        }

        List<TutorialAnimal> animals = mData.animals;
        if( animals == null )
        {
            return;
        }

        foreach( TutorialAnimal animalRule in animals)
        {
            if( animalRule.respawn == false )
            {
                continue;
            }

            GrPen pen = penManager.findPen(animalRule.penTag);
            if( pen == null )
            {
                continue;
            }

            GrAnimal animal = pen.animal;
            if (animal != null)
            {
                continue;
            }
            penManager.createAnimal(pen, animalManager, animalRule.type, animalRule.locator, 5.0f);
        }
    }


    /// <summary>
    /// A class rather than a struct, so the state returned by getButtonState, or read from a
    /// dictionary entry, can be changed in place.
    /// </summary>
    private class ButtonState
    {
        public int mGroup;
        public bool mEnabled;
        public bool mVisible;
    }
}
