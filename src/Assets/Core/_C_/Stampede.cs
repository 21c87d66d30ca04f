/*
 * Runs a stampede shooting mode on top of MainGame, in which animals are spawned onto the scene's
 * tagged path groups. In the default wave mode, a wave completes when the scene is empty of
 * animals and the wave shooting score has reached the mission's target. The frame update drives
 * spawning, wave completion and random escapes, but only while neither wave popup is open.
 * Finishing a wave goes through waveCompleteCallback, which leads either to the next wave or to a
 * purchase offer for a trial gun. That offer's callbacks end in createNextWave, onSkipPurchaseGun
 * or further hard currency popups. The result and leaderboard overrides copy the player's wave and
 * stampede scores into the results page and the current mission.
 */
using UnityEngine;
using System.Collections.Generic;

public class Stampede : MainGame 
{
	/// <summary>
	/// Selects which per-frame spawner runs: Wave goes through updateWave, Normal through
	/// updateNormalMode. The constructor starts in Wave, and render2d's buttons flip it.
	/// </summary>
	private eStampedeType mStampedeType;
	/// <summary>
	/// Non-null while the wave complete popup exists. Together with mWaveStartScreen, it suspends
	/// spawning and escapes, and lets update close it after five seconds.
	/// </summary>
	private PopupConfirmation mCompletePopup;
	private PopupConfirmation mWaveStartScreen;
	/// <summary>
	/// Real seconds that either wave popup has been open; reset to zero whenever one is created.
	/// </summary>
	private float mPopupTime;
	/// <summary>
	/// Path groups tagged in the scene. Spawned animals are spread across them, and without a
	/// mission their count is the default number of animals per batch.
	/// </summary>
	private GameObject[] mPathgroupObjects;
	private string mInputText = string.Empty;
	/// <summary>
	/// Plane through the camera position, facing its direction. updateWave uses it to see whether
	/// an animal has come within half a unit of the camera once time runs out.
	/// </summary>
	private Plane mPlane;
	/// <summary>
	/// Limits createRecommandedGunPopup to a single showing per Stampede instance.
	/// </summary>
	private bool mGunPopupShown;
	/// <summary>
	/// Cleared in updateWave when time is up and the first active animal reaches the camera plane,
	/// which stops further batches; extendTime and createNextWave set it again.
	/// </summary>
	private bool mHaveTimeToSpawn = true;
	/// <summary>
	/// Holds either the trial offer from createRecommandedGunPopup or the purchase offer from
	/// createRecommandedGunPurchasePopup; isPopupBusy and dismissPopup treat both alike.
	/// </summary>
	private PopupConfirmation mGunRecomdationPopup;
	private PopupConfirmation mHardCurrencyPopup;
	private PopupBase mPopup;
	private int mPreviousSlot = -1;
	
	/// <summary>
	/// Inventory item of the gun the trial gun replaced. While both it and mRecommadedGun are set,
	/// waveCompleteCallback offers the purchase instead of the next wave.
	/// </summary>
	private InventoryItem mPreviousGunItem;
	private GrGun mRecommadedGun;
	/// <summary>
	/// Store item picked by showBuyAllUpgradesPopup, which the buy-all-upgrades callbacks price and
	/// unlock.
	/// </summary>
	private StoreItem mUpgradeGun;
	
	/// <summary>
	/// Stampede page of the results sequence. It stays null until setupResultsSequence runs, so
	/// callers check it before adding scores.
	/// </summary>
	private ResultsStampede mResultsScreen;
	
	private enum eStampedeType
	{
		Normal,
		Wave
	}
	
	// CTOR
	public Stampede()
	{
		// Looked up once here, so only path groups active in the scene at construction are used.
		mPathgroupObjects = GameObject.FindGameObjectsWithTag("pathgroup");
		mStampedeType = eStampedeType.Wave;
		
		mPlane = new Plane(mGameCamera.getDirection(), mGameCamera.position);
		
		// During the tutorial, or when no count is stored, the wave count is set to 3; otherwise
		// it goes up by one for each Stampede created, e.g. 3 becomes 4.
		if (GrSingleton<GrTutorialManager>.instance.active || Main.instance.playerProfile.stampedeWaveCount == 0)
		{
			Main.instance.playerProfile.setStampedeWaveCount(3);
		}
		else
		{
			Main.instance.playerProfile.setStampedeWaveCount(Main.instance.playerProfile.stampedeWaveCount + 1);
		}
	}
	
	// DTOR
	~Stampede()
	{
	}
	
	#region overrides
	
	public override void onAllAssetsLoaded()
	{
		base.onAllAssetsLoaded();
		
		// Passing -1 asks spawnAnimals for its default batch size: the wave data's animals per
		// mini wave with a mission, otherwise one animal per path group.
		spawnAnimals(-1);
	}
	
	//------------------------------------------------------------------
	public override void update(float deltaTime)
	{
		// When softPause() returns true, the whole frame is skipped, including the base update.
		if (softPause())
		{
			return;
		}
		
		base.update(deltaTime);
		
		if(mWaveStartScreen != null || mCompletePopup != null)
		{
			if (mState != eState.Paused)
			{
				// Dividing by the time scale measures real seconds: at a time scale of 0.5, a 0.02
				// s frame adds 0.04 s, so slow motion does not stretch the popup's life.
				mPopupTime += deltaTime / Time.timeScale;
				// After five real seconds either popup is closed; because this branch is not
				// paused, a complete popup then advances to the next wave through hideWavePopup.
				if(mPopupTime >= 5.0f)
				{
					hideWavePopup();	
				}
			}
		}
		else if(getState() == eState.Running && !GrSingleton<GrTutorialManager>.instance.active)
		{		
			if (mStampedeType == eStampedeType.Wave)
			{
				updateWave();
			}
			else
			{
				updateNormalMode();
			}
		
			// Escapes run only in the frames where spawning does, so never while a wave popup is
			// open or the tutorial is active.
			updateEscapeAnimals();
		}
	}	
	
	//------------------------------------------------------------------
	public override void render2d()
	{
		base.render2d();
		
		// These manual spawn and mode controls are drawn only when no mission is running.
		if(Main.instance.playerProfile.currentMission != null)
		{
			return;
		}
																	
		if(GrSingleton<GrGui>.exists())
		{
			GrGui gui = GrSingleton<GrGui>.getInstance();
			mInputText = GUI.TextField(new Rect(0.0f, gui.getVirtualHeight() / 3.0f, 100.0f, 35.0f), mInputText, 100);
			if(GUI.Button(new Rect(5.0f, gui.getVirtualHeight() / 3.0f - 42.0f, 90.0f, 38.0f), "  P  "))
			{
				if(mInputText != string.Empty)
				{
					// The typed number becomes the batch size; spawnAnimals clears the current
					// animals first.
					spawnAnimals(int.Parse(mInputText));
				}	
			}
				
			if(mStampedeType == eStampedeType.Normal)
			{
				if(GUI.Button(new Rect(5.0f, gui.getVirtualHeight() / 3.0f + 40.0f, 90.0f, 38.0f), " Wave "))
				{
					mStampedeType = eStampedeType.Wave;
				}
			}
			else
			{
				if(GUI.Button(new Rect(5.0f, gui.getVirtualHeight() / 3.0f + 40.0f, 90.0f, 38.0f), " Normal "))
				{
					mStampedeType = eStampedeType.Normal;
				}
			}
		}
	}
	
	//------------------------------------------------------------------
	public override void onGameFinish()
	{
		//log mission end
		GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
		if(currentMission != null && currentMission.mission != null)
		{
			Main.instance.flurry.logEvent( GrFlurry.eEvent.StampedeComplete, currentMission.mission.rule.id, (int)currentMission.numberOfWavesDone, player.stampedeScore );
		}
		
		base.onGameFinish();
	}
	
	//------------------------------------------------------------------
	public override void onGameResults()
	{
		// Final coins and scores go onto the results page before the base class handles results.
		if (mResultsScreen != null)
		{
			mResultsScreen.addCoins(mPlayer.coinsAdded);
			mResultsScreen.addAccuracyScore(player.waveShootingScore);			
			mResultsScreen.addTimeScore(player.waveTimeScore);
			
			GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
			if(currentMission != null)
			{
				mResultsScreen.setWaveCount((int)currentMission.numberOfWavesDone);
				// The wave count is set on the results page before its total is copied to the
				// mission.
				currentMission.totalScore = mResultsScreen.getTotalScore(); 
			}
		}
		
		base.onGameResults();
	}
	
	//------------------------------------------------------------------
	public override void determineEndState()
	{
		// Stampede always ends in Success, whatever the score.
		mEndState = eEndState.Success;
	}
	
	//------------------------------------------------------------------
	public override void onStateChanged(eState currentState)
	{
		base.onStateChanged(currentState);
		
		switch (currentState)
		{
		case eState.Paused:
			{
				// Pausing destroys the wave start screen but only hides the complete popup,
				// keeping mCompletePopup set for the Running case below.
				hideWavePopup();
				break;
			}
			
		case eState.Running:
			{
				// Resuming with a hidden complete popup finishes it at once, so the wave advances
				// just as if the popup had timed out.
				if (mCompletePopup != null)
				{
					waveCompleteCallback(new PopupResponse(), string.Empty, string.Empty);
				}
				break;
			}
		}
	}
	
	protected override void updateLeaderboardsAndAchievements()
	{
		int stampedeScore = mPlayer.stampedeScore;
		
		GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
		if(currentMission != null)
		{
			// The mission receives the score before the stampede leaderboards for its type are
			// updated.
			currentMission.reportScore(stampedeScore);
			GrSingleton<Leaderboards>.instance.updateStampedeLeaderBoards(currentMission.getLeaderboardType());
		}					
		
		base.updateLeaderboardsAndAchievements();
	}
	
	#endregion
	
	//------------------------------------------------------------------
	public override void destroy()
	{
		base.destroy();
		
		if (mResultsScreen != null)
		{
			mResultsScreen.destroy();
		}
		
		// The trial gun and the results page are destroyed along with the mode.
		if (mRecommadedGun != null)
		{
			mRecommadedGun.destroy();
		}
		
		mPathgroupObjects = null;
		mPreviousGunItem = null;
		mRecommadedGun = null;
		mResultsScreen = null;
	}
	
	//------------------------------------------------------------------
	public void createWavePopup(GrInGameMission currentMission)
	{
		// An existing wave start screen is reused, and only its texts are rewritten.
		if(mWaveStartScreen == null)
		{
			mWaveStartScreen = PopupConfirmation.create("Core/GUI/Generic/UIPrefabWave");
		}
			
		Popup_WaveComplete popupWC = mWaveStartScreen.gameObject.GetComponentInChildren<Popup_WaveComplete>();
		popupWC.setMainTitle(string.Format(GrUtils.getLocalizedString("core:stampede_wave_startcount"), currentMission.numberOfWavesDone));
		
		popupWC.SetBody(string.Format(GrUtils.getLocalizedString("core:stampede_wave_startpoints"), currentMission.currentWaveData.pointsToComplete));
		
		// Remaining seconds become minutes and seconds: 75.4 s gives 75400 ms and the text 1:15.
		System.TimeSpan ts = new System.TimeSpan(0, 0, 0, 0, (int)(currentMission.remainingTime * 1000.0f));
		string timeStr = string.Format("{0:0}:{1:00}", ts.Minutes, ts.Seconds);
		
		popupWC.SetItemText(string.Format(GrUtils.getLocalizedString("core:stampede_wave_starttime"), timeStr));
		
		mPopupTime = 0.0f;
		
		// take a snapshot of the score
		mPlayer.setWaveStartScore();
		mPlayer.resetWaveScores();
		
		mInGameHud.updatePlayerScore();
		mInGameHud.updateStampdeScores();
	}
	
	//------------------------------------------------------------------
	public void updateScore()
	{
		GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
		// The HUD score refresh is skipped when no mission is running.
		if(currentMission != null)
		{
			mInGameHud.updatePlayerScore();
			mInGameHud.updateStampdeScores();
		}
	}
	
	//------------------------------------------------------------------
	public void deleteHoverText(GameObject container)
	{
		mInGameHud.deleteHoverText(container);
	}
	
	//------------------------------------------------------------------
	public void hideWavePopup()
	{
		if(mWaveStartScreen != null)
		{
			mWaveStartScreen.destroy();
			mWaveStartScreen = null;
		}
		
		if(mCompletePopup != null)
		{
			// While paused, the complete popup is only deactivated, and onStateChanged finishes it
			// on resume; otherwise it is finished now, which advances the wave.
			if (mState == eState.Paused)
			{
				mCompletePopup.gameObject.SetActiveRecursively(false);				
			}
			else
			{
				waveCompleteCallback(new PopupResponse(), string.Empty, string.Empty);
			}
		}
	}
	
	//------------------------------------------------------------------
	public override void extendTime()
	{
		base.extendTime();
		
		// Extra time lets updateWave spawn batches again after it stopped at the camera plane.
		mHaveTimeToSpawn = true;
	}
	
	//---------------------------------------------------
	protected override void setupResultsSequence()
	{
		// The Stampede page comes first and is kept in mResultsScreen; a Challenge page follows.
		mResults.clear();
		
		//add the wave score
		mResultsScreen = mResults.addResults(ResultsSequence.eResultsType.Stampede) as ResultsStampede;
			
		mResults.addResults(ResultsSequence.eResultsType.Challenge);
	}
	
	//--------------------------------------------------
	public bool createRecommandedGunPopup(GrInGameMission currentMission)
	{
		// Returns true only when the offer is shown, which happens once per instance and only if
		// the mission has a recommended gun item.
		if(!mGunPopupShown)
		{
			if(currentMission.stampedeRecommandGunItem != null)
			{
				mInGameHud.clearScoreCards();
				mInGameHud.deleteAllHoverText();
				
				mGunRecomdationPopup = PopupConfirmation.create("Core/Prefabs/PopUpGunTrial");
			
				StoreItem storeItem = currentMission.stampedeRecommandGunItem;
								
				string body = string.Format(GrUtils.getLocalizedString("core:stampede_gun_try_body"), storeItem.displayName);				
				mGunRecomdationPopup.setAllText(GrUtils.getLocalizedString("core:stampede_gun_try_title"), 
					body, Color.black.ToString() + GrUtils.getLocalizedString("core:generic_trynow"), GrUtils.getLocalizedString("core:generic_skip"));
				
				mGunRecomdationPopup.setItemIconWithDimensions(storeItem.displayTexturePath);
				mGunRecomdationPopup.setItemIconText(storeItem.displayName);
				// The store item's fullId comes back as the identifier that gunTryPopupCallback
				// uses to build the trial gun.
				mGunRecomdationPopup.setCallback(gunTryPopupCallback, storeItem.fullId, string.Empty);
				
				// Showing the offer sets the stampede wave count to 1, stores the scores from
				// before the trial and pauses the game until a button is chosen.
				Main.instance.playerProfile.setStampedeWaveCount(1);
				mPlayer.setBeforeTrailScores();
				setState(eState.Paused);
				
				mGunPopupShown = true;
				
				return true;
			}
		}
	
		return false;
	}
	
	//------------------------------------------------------------------
	public void soakTestUpdate()
	{
		// While running, kills one running animal per call and counts the kill on the mission;
		// when not running, closes a pending complete popup so the next wave starts.
		if(isShowingWavePopup)
		{
			return;
		}
		
		if(getState() == eState.Running)
		{		
			GrAnimal[] animals = mAnimalManager.getActiveAnimals();
			if(animals != null && animals.Length > 0)
			{
				foreach(GrAnimal animal in animals)
				{
					if(animal.getState() == GrAnimal.eState.RUN)
					{
						Main.instance.playerProfile.currentMission.addKill(animal);
						
						animal.kill();
						mInGameHud.updateStampdeScores();
						return;
					}	
				}
			}
		}
		else
		{
			if(mCompletePopup != null)
			{
				waveCompleteCallback(new PopupResponse(), null, null);
			}
		}
		return;
	}
	
	public override bool isPopupBusy()
	{
		// Only the purchase-flow popups count as busy; wave popups do not.
		return (mGunRecomdationPopup != null || mHardCurrencyPopup != null);
	}
	
	public override void dismissPopup()
	{
		// Dismissing the gun offer opens the mission's time extender popup, and dismissing the
		// hard currency popup returns to the purchase offer; in both cases the replacement is
		// created before the old popup is destroyed.
		if(mGunRecomdationPopup != null)
		{
			Main.instance.playerProfile.currentMission.createTimeExtenderPopup(this);
			mGunRecomdationPopup.destroy();
			mGunRecomdationPopup = null;
		}
		else if(mHardCurrencyPopup != null)
		{
			createRecommandedGunPurchasePopup(Main.instance.playerProfile.currentMission);
			mHardCurrencyPopup.destroy();
			mHardCurrencyPopup = null;
		}
	}
	
	/// <summary>
	/// True while a trial gun created by gunTryPopupCallback is held.
	/// </summary>
	public bool isUsingTrailGun
	{
		get
		{
			if(mRecommadedGun != null)
			{
				return true;
			}
			
			return false;
		}
	}
	
	public bool isShowingWavePopup
	{
		get
		{
			// check to see popup for next wave is on
			if(mCompletePopup != null)
			{
				return true;
			}
			
			// check to see popup for wave start is open
			if(mWaveStartScreen != null)
			{
				return true;
			}
			
			return false;
		}
	}
	
	private void updateNormalMode()
	{
		// Tops the scene up: with a mission, up to its maximum animals per scene; otherwise, up to
		// one per path group. A negative shortfall spawns nothing, and each spawn picks a random
		// animal name and a random path group.
		int numberActive = mAnimalManager.getActiveAnimalCount();
		
		GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
		int spawnCount = 0;
		string[] animals = null;
		
		if(currentMission != null)
		{
			spawnCount = (int)currentMission.maxAnimalPerScene - numberActive;
			animals = currentMission.targetAnimals;				
		}
		else
		{
			animals = GrSingleton<GrAnimalFactory>.instance.getLevelAnimalList("any");
			spawnCount = mPathgroupObjects.Length - numberActive;
		}
		
		if(spawnCount > 0)
		{
			for (int i = 0; i < spawnCount; i++)
			{
				string animalName = animals[GrSingleton<GrRandom>.instance.getInt(0, animals.Length - 1)];
				spawnAnimalInPathGroup(animalName, mPathgroupObjects[GrSingleton<GrRandom>.instance.getInt(0, mPathgroupObjects.Length - 1)]);
			}
		}
	}
	
	private void updateWave()
	{
		// With a mission, an empty scene either completes the wave, once the wave shooting score
		// reaches the wave's points, or spawns a new batch while time and mHaveTimeToSpawn allow.
		// Without a mission, an empty scene is simply refilled.
		GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
		if(currentMission != null)
		{
			GrMissionWaveData waveData = currentMission.currentWaveData;
			if(mAnimalManager.getActiveAnimalCount() == 0)
			{
				if(mPlayer.waveShootingScore >= waveData.pointsToComplete)
				{
					onWaveComplete(currentMission);
				}
				else
				{
					if(currentMission.remainingTime > 0.0f && mHaveTimeToSpawn)
					{
						spawnAnimals(-1);
					}	
				}
			}
			else
			{
				// Once time has run out, the first active animal coming within 0.5 units of the
				// camera plane stops any further spawning.
				if(currentMission.remainingTime <= 0.0f)
				{
					GrAnimal[] animals = animalManager.getActiveAnimals();
					if(animals != null && animals.Length > 0)
					{
						float distance = mPlane.GetDistanceToPoint(animals[0].position);
						if(distance <= 0.5f)
						{
							mHaveTimeToSpawn = false;
						}
					}
					
				}
			}
		}
		else
		{
			//soak test
			if(mAnimalManager.getActiveAnimalCount() == 0)
			{
				spawnAnimals(-1);
			}
		}
	}
	
	//------------------------------------------------------------------
	private void onWaveComplete(GrInGameMission currentMission)
	{
		// The wave's accuracy and time scores are added to the results page before the animals and
		// HUD items are cleared.
		if (mResultsScreen != null)
		{
			mResultsScreen.addAccuracyScore(player.waveShootingScore);
			mResultsScreen.addTimeScore(player.waveTimeScore);
		}
		
		mAnimalManager.deleteAnimals();
		mInGameHud.deleteAllHoverText();
		mInGameHud.clearScoreCards();
		currentMission.resetSerialKill();
		
		GrSingleton<GrResourceManager>.instance.clearAll();
		
		showWaveCompletePopup(currentMission);
	}	
	
	//------------------------------------------------------------------
	private void showWaveCompletePopup(GrInGameMission currentMission)
	{
		mCompletePopup = PopupConfirmation.create("Core/Prefabs/PopupWaveComplete");
		
		Popup_WaveComplete popupWC = mCompletePopup.gameObject.GetComponentInChildren<Popup_WaveComplete>();
		mCompletePopup.setMainTitle(GrUtils.getLocalizedString("core:stampede_wavecomplete"));
		mCompletePopup.setAllText(string.Empty, "Next Wave In: 10 sec", null, null);
		
		// Coins are awarded only when the prefab has the Popup_WaveComplete labels. The score text
		// lists the coin reward, initial wave time, wave time score, wave shooting score and
		// stampede score, in that order.
		if(popupWC != null && popupWC.labelText != null && popupWC.pointText != null)
		{
			GrEzGui.setLocalizedText(popupWC.labelText.gameObject, "core:stampede_scorelabel");
			
			uint sCReward = currentMission.getStamepedeSCReward();		
			string pointText = string.Format(GrUtils.getLocalizedString("core:stampede_scoreformat"), sCReward, 
				currentMission.initialWaveTime, mPlayer.waveTimeScore, mPlayer.waveShootingScore, mPlayer.stampedeScore);
			
			popupWC.pointText.text = pointText;
			
			mPlayer.addCoins(sCReward);
		}
		
		// Closing always goes through waveCompleteCallback, whether triggered by the button, the
		// five-second timer in update or a resume from pause.
		mCompletePopup.setCallback(waveCompleteCallback, string.Empty, null);
		mPopupTime = 0.0f;
		
		GrSingleton<GrMeritsManager>.instance.updatePlayerMerit(null, GrMeritsManager.MeritType.WaveCompletion, null, null, null, 0);
	}
	
	//----------------------------------------------------
	private void waveCompleteCallback(PopupResponse response, string identifier, string extraInfo)
	{
		// The field is cleared first, so that setState(Running) in createNextWave does not
		// re-enter this callback through onStateChanged.
		mCompletePopup.destroy();
		mCompletePopup = null;
		
		GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
		currentMission.incrementWave();
		
		// A finished mission goes to results. Otherwise, an active trial (both mPreviousGunItem
		// and mRecommadedGun set) leads to the purchase offer instead of the next wave.
		if(currentMission.isFinished)
		{
			setState(eState.Results);
		}
		else
		{
			//only if the game wasn't paused from gun trial popup
			if(mState != eState.Paused)
			{
				if(mPreviousGunItem != null && mRecommadedGun != null)
				{
					createRecommandedGunPurchasePopup(currentMission);
				}
				else
				{
					createNextWave();	
				}
			}			
		}
	}
	
	//----------------------------------------------------
	private void gunTryPopupCallback(PopupResponse response, string gunIdentifier, string extraInfo)
	{
		// A non-zero response accepts the trial: the score returns to the wave start snapshot, the
		// next wave starts, the active gun is swapped for the recommended one, and the
		// stampede_gun_recomandTime setting adds time. Any other response opens the time extender
		// popup.
		if(response.response != 0)
		{			
			mPlayer.resetToWaveStartScore();
			
			createNextWave();
			// Zoom is turned off while the old gun is still the active one.
			if(mGunManager.getActive().isZoom)
			{
				toggleZoom();
			}
			// The previous gun's item must be read before the swap, because afterwards getActive
			// returns the trial gun.
			mPreviousGunItem = Main.instance.playerProfile.inventoryManager.getItem(mGunManager.getActive().getData().name);
			mRecommadedGun = GrSingleton<GrGunFactory>.instance.createGun(gunIdentifier, null, null);
			mRecommadedGun.setResetFireCallback(mInGameHud.resetFireButton);
			mGunManager.replaceGunAndActivate(mGunManager.getActive(), mRecommadedGun);
			
			mInGameHud.setGuns(mRecommadedGun, mGunManager.getSecondary());
			
			Main.instance.playerProfile.currentMission.addExtraTime(Main.instance.settings.getInt("stampede_gun_recomandTime").value);
		}
		else
		{
			Main.instance.playerProfile.currentMission.createTimeExtenderPopup(this);
		}
		
		mGunRecomdationPopup.destroy();
		mGunRecomdationPopup = null;		
	}
	
	//--------------------------------------------------
	private void createRecommandedGunPurchasePopup(GrInGameMission currentMission)
	{
		mGunRecomdationPopup = PopupConfirmation.create("Core/Prefabs/PopUpGunTrialBuy");
		
		StoreItem storeItem = currentMission.stampedeRecommandGunItem;
		// The discount is applied to the store item itself; above zero the body quotes the
		// percentage, otherwise it names the gun.
		int discountPercentage = Main.instance.settings.getInt("stampede_gun_recomand_discount").value;
		storeItem.setDiscount((uint)discountPercentage);
			
		string body = string.Empty;
		if(discountPercentage > 0)
		{
			body = string.Format(GrUtils.getLocalizedString("core:stampede_gun_purchase_body_discount"), discountPercentage);		
		}	
		else
		{
			body = string.Format(GrUtils.getLocalizedString("core:stampede_gun_purchase_body"), storeItem.displayName);
		}		
		
		// Any hard currency price gives the purchase_hard yes button; otherwise purchase_soft is
		// used.
		if(storeItem.hardCurrency > 0)
		{
			mGunRecomdationPopup.spawnYes("purchase_hard");
		}
		else
		{
			mGunRecomdationPopup.spawnYes("purchase_soft");
		}
		
		
		mGunRecomdationPopup.setAllText(GrUtils.getLocalizedString("core:stampede_gun_purchase_title"), 
			body, storeItem.getCostString(Color.black), GrUtils.getLocalizedString("core:generic_skip"));
		
		mGunRecomdationPopup.setItemIconWithDimensions(storeItem.displayTexturePath);
		mGunRecomdationPopup.setItemIconText(storeItem.displayName);
		mGunRecomdationPopup.setCallback(gunPurchasePopupCallback, storeItem.fullId, string.Empty);
		
		// The game stays paused, with the top bar shown, until gunPurchasePopupCallback hides the
		// bar.
		setState(eState.Paused);
		GrSingleton<GrGui>.instance.topBar.active = true;
	}
	
	//------------------------------------------------------------------
	private void gunPurchasePopupCallback(PopupResponse response, string gunIdentifier, string extraInfo)
	{
		GrSingleton<GrGui>.instance.topBar.active = false;
		if(response.response != 0)
		{
			// buy the gun
			StoreItem storeItem = Main.instance.playerProfile.currentMission.stampedeRecommandGunItem;
			// Buying first asks for hard currency confirmation, which is handled by
			// currencyCallback.
			createHardCurrencyPopup(storeItem.hardCurrency, currencyCallback);
		}
		else
		{
			onSkipPurchaseGun();
		}
		
		// The offer popup is always destroyed here; the hard currency popup lives in its own
		// field.
		mGunRecomdationPopup.destroy();
		mGunRecomdationPopup = null;
	}
	
	//------------------------------------------------------------------
	private void onSkipPurchaseGun()
	{
		// Declining ends the trial: references are dropped, scores revert to before the trial and
		// the mission's stampede is marked finished.
		mRecommadedGun = null;
		mPreviousGunItem = null;
		
		mPlayer.revertFromTrailScores();
		
		Main.instance.playerProfile.currentMission.setStampedeFinished();
	}
	
	//------------------------------------------------------------------
	private void revertToPreviousGun()
	{	
		// Rebuilds the replaced gun with its equipped finish and scope, each left null when its
		// slot or item is missing, then swaps it in for the trial gun and updates the HUD.
		string upgradeIdentifier = null;
		string scopeIdentifier = null;
		
		// get upgrade for gun
		EquipSlot slot = mPreviousGunItem.getEquipSlot(InventoryItem.eType.WeaponFinish);
		if(slot != null)
		{
			InventoryItem item = slot.getItem();
			
			if (item != null)
			{
				upgradeIdentifier = item.id;
			}
		}
		
		// get scope for gun
		slot = mPreviousGunItem.getEquipSlot(InventoryItem.eType.Scope);
		if(slot != null)
		{
			InventoryItem item = slot.getItem(); 
			if (item != null)
			{
				scopeIdentifier = item.id;
			}
		}
		
		GrGun gun = GrSingleton<GrGunFactory>.instance.createGun(mPreviousGunItem.fullId, upgradeIdentifier, scopeIdentifier);
		gun.setResetFireCallback(mInGameHud.resetFireButton);
		mGunManager.replaceGunAndActivate(mRecommadedGun, gun);
		
		mInGameHud.setGuns(gun, mGunManager.getSecondary());
	}
	
	//------------------------------------------------------------------
	private void createNextWave() 
	{
		// Spawning is re-enabled and a batch spawned before the wave start screen appears and the
		// state returns to Running.
		GrSingleton<GrResourceManager>.instance.clearAll();
		
		mHaveTimeToSpawn = true;
		spawnAnimals(-1);	
		createWavePopup(Main.instance.playerProfile.currentMission);
		
		setState(eState.Running);
		mInGameHud.updateStampdeScores();
	}
	
	//------------------------------------------------------------------
	private bool buyGunTakingCash(bool b)
	{
		// Used directly and as the continuation after the cash store. With b true, it buys only if
		// the balance covers the price and returns false otherwise; with b false, it skips the
		// purchase.
		GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
		if (b)
		{
			if (currentMission.stampedeRecommandGunItem.hardCurrency <= Main.instance.playerProfile.hardCurrency)
			{
				// purchaseGun reads mPreviousGunItem and mRecommadedGun, so both are cleared only
				// afterwards, along with removing the first recommended item.
				purchaseGun(currentMission);
				createNextWave();
		
				currentMission.stampedeRecommandGunItems.RemoveAt(0);
				mRecommadedGun = null;
				mPreviousGunItem = null;
			}
			else
			{
				return false;
			}
		}
		else
		{
			onSkipPurchaseGun();
		}
		
		return true;
	}
	
	//------------------------------------------------------------------
	private void purchaseGun(GrInGameMission currentMission)
	{		
		currentMission.stampedeRecommandGunItem.purchaseItem();
		int location = GrFlurry.getPurchaseLocation(Main.instance.currentSceneMode);
		Main.instance.flurry.logEvent(GrFlurry.eEvent.StampedeRecommendPurchase, 
			currentMission.stampedeRecommandGunItem.fullId,
			(int)currentMission.stampedeRecommandGunItem.hardCurrency, location);
		
		InventoryManager inventoryManager = Main.instance.playerProfile.inventoryManager;
		// The bought gun is equipped at the weapon slot position holding the previous gun's
		// fullId, e.g. position 1 if it sits there; if no position matches, nothing is equipped.
		// The profile is saved either way.
		EquipSlot slot = inventoryManager.root.getEquipSlot(InventoryItem.eType.Weapon);
		for(int i = 0; i < slot.maxItemCount; ++i)
		{
			InventoryItem item = slot.getItem(i);
			if(item != null)
			{
				if(item.fullId == mPreviousGunItem.fullId)
				{
					InventoryItem itemToEquip = inventoryManager.getItem(mRecommadedGun.getData().name);
					itemToEquip.equip(i);
					
					break;
				}
			}
		}
		Main.instance.playerProfile.save();
	}
	
	//------------------------------------------------------------------
	private void createHardCurrencyPopup(uint currency, PopupBase.OnResponse callback)
	{
		// Any existing hard currency popup is replaced, so at most one exists.
		if (mHardCurrencyPopup != null)
		{
			mHardCurrencyPopup.destroy();
			mHardCurrencyPopup = null;
		}
		
		mHardCurrencyPopup = PopupConfirmation.create();
		mHardCurrencyPopup.setAllText(string.Empty, 
			GrUtils.getLocalizedString("core:hardcurrency_spend"), GrUtils.getLocalizedString("core:generic_yes"), GrUtils.getLocalizedString("core:generic_no"));
		
		mHardCurrencyPopup.setCallback(callback, string.Empty, string.Empty);
	}
	
	//------------------------------------------------------------------
	private void currencyCallback(PopupResponse response, string identifier, string extraInfo)
	{
		// Confirming with too little hard currency opens the cash store with buyGunTakingCash as
		// the continuation; with enough, the gun is bought at once. Declining returns to the
		// purchase offer.
		if(response.response != 0)
		{
			// buy the gun
			StoreItem storeItem = Main.instance.playerProfile.currentMission.stampedeRecommandGunItem;
			if(storeItem.hardCurrency > Main.instance.playerProfile.hardCurrency)
			{
				showInventoryToBuyCash(buyGunTakingCash);
			}
			else
			{
				buyGunTakingCash(true);			
			}
		}
		else
		{
			createRecommandedGunPurchasePopup(Main.instance.playerProfile.currentMission);
		}
		
		PopupConfirmation.destroyAndNull(ref mHardCurrencyPopup);	
	}
	
	//------------------------------------------------------------------	
	private void buyAllUpgradesCurrencyCallback(PopupResponse response, string identifier, string extraInfo)
	{
		// The response is tested as a boolean. Yes repeats the purchase in buyAllUpgradesCallback
		// with empty extra info, which skips the cost threshold check.
		if (response)
		{			
			buyAllUpgradesCallback(response, identifier, extraInfo);
		}
		else
		{
			PopupBase.destroyAndNull(ref mPopup);
		}
		
		PopupConfirmation.destroyAndNull(ref mHardCurrencyPopup);	
	}
	
	//------------------------------------------------------------------
	private bool buyAllUpgradesInventoryCallback(bool bought)
	{
		// Returns true only when cash was bought and now covers the buy-all price; the bought flag
		// is forwarded either way.
		if(bought && mUpgradeGun != null)
		{
			StoreItem item = (StoreItem)mUpgradeGun;
			uint hardCost = item.buyAllChildrenPrice.hard;
			if (hardCost <= Main.instance.playerProfile.hardCurrency)
			{
				buyAllUpgradesCurrencyCallback(new PopupResponse(bought), string.Empty, string.Empty);						
				return true;
			}
		}
		
		buyAllUpgradesCurrencyCallback(new PopupResponse(bought), string.Empty, string.Empty);		
		return false;
	}
	
	//------------------------------------------------------------------
	private void showBuyAllUpgradesPopup(StoreItem storeItem)
	{
		PopupBase.destroyAndNull(ref mPopup);
		
		// Only weapons with some unowned children get the offer; the extra info check_hardCurrency
		// marks the first pass for buyAllUpgradesCallback.
		if (storeItem.inventoryType == InventoryItem.eType.Weapon)
		{
			if(storeItem.numberOfChildrenOwned < storeItem.childCount)
			{
				mUpgradeGun = storeItem;
				mPopup = PurchaseManager.createBuyAllUpgradesPopup(storeItem);
				if (mPopup != null)
				{
		        	mPopup.setCallback(buyAllUpgradesCallback, string.Empty, "check_hardCurrency");
					
					GrSingleton<GrGui>.instance.topBar.active = true;
				}
			}
		}
	}	
		
	//------------------------------------------------------------------
	private void buyAllUpgradesCallback(PopupResponse response, string identifier, string extraInfo)
	{
		// The top bar is hidden whatever the response.
		GrSingleton<GrGui>.instance.topBar.active = false;
		
		if (response && mUpgradeGun != null)
		{
			StoreItem storeItem = (StoreItem)mUpgradeGun;
			uint hardCost = storeItem.buyAllChildrenPrice.hard;
		
			// Too little hard currency sends the player to the cash store. A first-pass cost at or
			// above the hard_currency_popupvalue setting asks for confirmation; e.g. with a
			// setting of 50, a cost of 80 asks, and a yes returns here with empty extra info and
			// buys.
			if (hardCost > Main.instance.playerProfile.hardCurrency)
			{
				PopupBase.destroyAndNull(ref mPopup);
				showInventoryToBuyCash(buyAllUpgradesInventoryCallback);
				return;
			}
			else if (extraInfo == "check_hardCurrency" && hardCost >= (uint)Main.instance.settings.getInt("hard_currency_popupvalue").value)
			{
				PopupBase.destroyAndNull(ref mPopup);
				createHardCurrencyPopup(hardCost, buyAllUpgradesCurrencyCallback);
				return;
			}
			
			// Children are unlocked before currency is taken; a zero hard cost consumes nothing
			// but is still reported.
			PurchaseManager.unlockItemChildren(storeItem);
				
			if (hardCost > 0)
			{
				Main.instance.playerProfile.consumeHardCurrency(hardCost, storeItem.fullId + "|allUpgrades", "DEBIT_IN_APP_PURCHASE");
			}
			
			StoreItem.reportFlurryTransaction(storeItem.fullId + "|allUpgrades", 0, hardCost);
							
			// see if we need to update the mini HUD
			InventoryItem purchase = Main.instance.playerProfile.inventoryManager.getItem(storeItem.purchaseId);
			// If the upgraded gun is loaded in the gun manager, its equipped scope and finish are
			// applied to it and the HUD guns are refreshed.
			GrGun gun = mGunManager.getGun(storeItem.purchaseId);
			if(purchase != null && gun != null)
			{
				InventoryItem scopeItem = purchase.getEquippedItem(InventoryItem.eType.Scope);
				if(scopeItem != null)
				{
					GrGunScope equippedScope = GrSingleton<GrGunFactory>.instance.getScopeData(scopeItem.id);
					if(equippedScope != null)
					{
						gun.addScope(equippedScope);					
					}
				}
				
				InventoryItem upgradeItem = purchase.getEquippedItem(InventoryItem.eType.WeaponFinish);
				if(upgradeItem != null)
				{
					gun.setUpgrade(upgradeItem.id);					
				}
				
				mInGameHud.setGuns(mGunManager.getActive(), mGunManager.getSecondary());
			}
		}
		            
        // Reached after a purchase or a declined response; the early returns destroy the popup
        // themselves.
        PopupBase.destroyAndNull(ref mPopup);
	}
	
	//------------------------------------------------------------------
	private void updateEscapeAnimals()
	{
		int numberActive = mAnimalManager.getActiveAnimalCount();
		// No escapes happen while a wave popup is open, path groups are missing or no animals are
		// active.
		if(mCompletePopup != null || mWaveStartScreen != null || mPathgroupObjects == null || numberActive == 0)
		{
			return;
		}
		
		GrAnimal[] array = mAnimalManager.getObjectList();
		// With ints, Random.Range excludes the maximum, so an animal is hit with a one-third
		// chance per frame: with 4 animals the draw is 0 to 11, and only 0 to 3 pick an animal,
		// which escapes if idle.
		int chanceHit = Random.Range(0, array.Length * 3);
		
		if(chanceHit < array.Length && array[chanceHit].getState() == GrAnimal.eState.IDLE)
		{
			array[chanceHit].escape();
		}
	}
	
	//-------------------------------------------------------------------
	private void spawnAnimals(int count)
	{
		// Every batch first clears hover texts, score cards and all current animals.
		mInGameHud.deleteAllHoverText();
		mInGameHud.clearScoreCards();
		
		mAnimalManager.deleteAnimals();
		
		// Bison is used only when there is no animal list.
		string animalName = "Bison";
		GrInGameMission mission = Main.instance.playerProfile.currentMission;
		string[] animals = null;
		float healthMultipler = 1.0f;
		
		if(mission != null)
		{
			GrMissionWaveData md = mission.currentWaveData;
			// With a mission, the passed count is ignored in favour of the wave's animals per mini
			// wave, and the health multiplier comes from the mission.
			count = md.animalsPerMiniWave;
			animals = mission.targetAnimals;		
			healthMultipler = mission.infiniteWaveHealthInc;
		}
		else
		{
			animals = GrSingleton<GrAnimalFactory>.instance.getLevelAnimalList("any");
			if (count == -1)
			{
				count = mPathgroupObjects.Length;
			}
		}
		
		List<string> lFriends = null;
		
		// Friend names are attached only when GrGameCenter is active and logged in. A used name is
		// removed from this copy, so it is not drawn again within the batch.
		if(GrSingleton<GrGameCenter>.instance.isActive() && GrSingleton<GrGameCenter>.instance.isLoggedIn())
		{
			lFriends = new List<string>(GrSingleton<GrGameCenter>.instance.friendsList.names);
		}
		
		int pI = 0;
		
		for(int i = 0; i < count; i++)
		{	
			if(animals != null && animals.Length > 0)
			{
				animalName = animals[GrSingleton<GrRandom>.instance.getInt(0, animals.Length-1)];
			}
				
			GrAnimal animal = spawnAnimalInPathGroup(animalName, mPathgroupObjects[pI]);
			animal.setHealthMultiplier(healthMultipler);
			
			if(lFriends != null)
			{
				if(lFriends.Count > 0)
				{
					// An animal gets a name when the getInt(200) draw is below the number of names
					// left, e.g. with 5 names left only draws 0 to 4 qualify.
					int chanceFriend = GrSingleton<GrRandom>.instance.getInt(200);
					if(chanceFriend < lFriends.Count)
					{		
						int index = GrSingleton<GrRandom>.instance.getInt(0,lFriends.Count-1);
						animal.showFriendsName = true;
						animal.friendName = lFriends[index];
						mInGameHud.addHoverText(animal);
						
						mShaderManager.setFriendShaderToAnimal(animal);
						lFriends.RemoveAt(index);
						
						mShaderManager.setShaderStateToAnimal(animal);
					}
				}
			}
			
			// Path groups are used in rotation: 3 groups and 5 animals give groups 0, 1, 2, 0, 1.
			++pI;
					
			if(pI >= mPathgroupObjects.Length)
			{
				pI = 0;
			}
		}
	}
	
	//------------------------------------------------------------------
	private GrAnimal spawnAnimalInPathGroup(string animalName, GameObject pathGroup)
	{
		GrAnimal a = GrSingleton<GrAnimalFactory>.instance.createAnimal(animalName);
		mAnimalManager.Add(a);
		
		// Paths and the start point of the group's first path are set before init; collision is
		// turned off afterwards.
		a.stampedePaths = pathGroup.GetComponentsInChildren<GrPath>(); 
		a.position = a.stampedePaths[0].getStartPoint();
		a.init();
		mShaderManager.setShaderStateToAnimal(a);
		a.setCollision(false);
				
		return a;
	}
};
