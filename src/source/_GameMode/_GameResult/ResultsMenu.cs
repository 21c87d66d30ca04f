/*
 * Builds the end-of-mission results screen from a prefab and fills its GameResultsControl panel
 * with the outcome, title, kill counts, accuracy, rewards and level-up information. open
 * instantiates the prefab, runs preStart for the main sections and plays a win or lose stinger.
 * The panel later calls onStartComplete for rank badges, the next button and level-up. Every setup
 * step is virtual so derived screens can replace parts. The screen also offers a time extension
 * paid in hard currency, opening the HUD cash purchase when the player is short.
 */
using UnityEngine;

public class ResultsMenu : ResultsScreenBase
{
	
	protected GameObject		mObject;
	protected GameResultsControl	mPanel;
	protected bool				mOpen			= false;
	protected bool				mPostToFaceBook;

	public override GameObject	getObject ()	{ return mObject; }
	
	public override void destroy()
	{
		if (mObject != null)
		{
			// Hides the top bar that open showed, and destroys the level-up object separately from
			// the root.
			GrSingleton<GrGui>.instance.topBar.active		= false;
			if (mPanel.levelUp != null)
				GameObject.Destroy(mPanel.levelUp.gameObject);
				
			GameObject.Destroy(mObject);		
			mObject = null;
		}
	}
	
	public override bool shouldOpen()
	{
		return true;
	}	

	public override bool open()
	{
		MainGame game = Main.instance.currentGameMode as MainGame;
		GameObject obj = GameObject.Instantiate(Resources.Load("Core/Prefabs/ResultRoot")) as GameObject;
		if (obj == null)
		{
			// error
			return false;
		}
		else
		{
			mOpen					= true;
	        mObject					= obj;
			GuiStoreUtils.fixRenderCamera(mObject);
			mPanel					= mObject.GetComponent<GameResultsControl>();
			// Without the panel component the screen cannot be filled, so the instance is
			// discarded and open fails.
			if (mPanel == null)
			{
				GameObject.Destroy(mObject);
				mObject = null;
				return false;
			}
			
			GrSingleton<GrGui>.instance.topBar.active							= true;
			// The top bar is shown with its buttons disabled while results are displayed.
			GrSingleton<GrGui>.instance.topBar.enableButtons(false, false, false);
			// Set before preStart so the panel can call back once its own start has finished.
			mPanel.onStartComplete 						= onStartComplete;	
			
			preStart();
			
			playResultsMenuAudio(game.player);

			return base.open();
		}
	}
	
	public override void update()
	{
		base.update();
	}

	public bool isOpen()
	{
		return mOpen;
	}

	// pre-start - initializes all the 'main' parts
	protected virtual void preStart()
	{
		setupDisplayMode();
		setupPostcard();
		setupAnimalKillCounts();
		setupAccuracy();
		setupReward();
		setupTitleText();		
	}

	// on-start complete - initializes all the 'additional' parts
	protected virtual void onStartComplete()
	{
		setupRankBadges();		
		setupNextButton();
		setupLevelUp();
	}
	
	protected virtual void setupDisplayMode()
	{
		mPanel.invokeMode	= "Mission";
	}
	
	protected virtual void setupPostcard()
	{
		MainGame game = Main.instance.currentGameMode as MainGame;

		MainGame.eEndState state = game.endState;
		mPanel.missionSuccess = state == MainGame.eEndState.Success;
	}
	
	protected virtual void setupTitleText()
	{
		MainGame game = Main.instance.currentGameMode as MainGame;

		MainGame.eEndState state = game.endState;
		GrInGameMission mission = Main.instance.playerProfile.currentMission;
		// Key precedence is tutorial mode first, then death, then timeout (stampede or other),
		// then free hunt, then fail, and otherwise success.
		string key = "core:results_screen_status_adventure_fail";
		if ( Globals.sGameMode == Globals.EGameMode.Tutorial )
		{
			key = "core:results_screen_status_tutorial";
		}
		else if (state == MainGame.eEndState.Dead)
		{
			key = "core:results_screen_status_player_dead";
		}
		else if (state == MainGame.eEndState.TimedOut)
		{
			if (mission != null && mission.missionType == GrMissionManager.eMissionType.Stampede)
			{
				key = "core:results_screen_status_stampede_timeout";
			}
			else
			{
				key = "core:results_screen_status_adventure_timeout";
			}
		}
		else
		{
			if (mission != null && mission.missionType == GrMissionManager.eMissionType.FreeHunt)
			{
				key = "core:results_screen_status_adventure_free_hunt";
			}
			else
			{
				if (state == MainGame.eEndState.Fail)
				{
					key = "core:results_screen_status_adventure_fail";
				}
				else
				{
					key = "core:results_screen_status_adventure_success";
				}
			}
		}
		mPanel.windowTitle = GrUtils.getLocalizedString(key);
	}
	
	protected virtual void playResultsMenuAudio(Player player)
	{
		// Music and ambient sound stop before the stinger plays.
		GrSingleton<GrAudioManager>.instance.stop2d(GrAudioManager.eAudioSourceType.Music);
		GrSingleton<GrAudioManager>.instance.stop2d(GrAudioManager.eAudioSourceType.Environment);
		
		GrInGameMission mission = Main.instance.playerProfile.currentMission;
		// Without a mission, only tutorial mode gets a stinger.
		if (mission == null)
		{
			if (Globals.sGameMode == Globals.EGameMode.Tutorial)
			{
				GrSingleton<GrAudioManager>.instance.play2d(GrAudioManager.eAudioSourceType.Stinger, "PlayerWin");
			}
		}
		else
		{
			// Hunt missions lose when unfinished, when the player died or when time ran out. Every
			// other mission type plays the win stinger.
			if (GrMissionManager.isHunt(mission.missionType))
			{
				// Is the player Dead or are we done hunting?
				if (!mission.isFinished || player.isDead || mission.isTimedOut)
				{
					GrSingleton<GrAudioManager>.instance.play2d(GrAudioManager.eAudioSourceType.Stinger, "PlayerLose");	
					return;
				}
			}
			GrSingleton<GrAudioManager>.instance.play2d(GrAudioManager.eAudioSourceType.Stinger, "PlayerWin");

		}
	}
	
	protected virtual void setupLevelUp()
	{
		// The flag is cleared first, so the message and reward are given once per level change.
		if (GrSingleton<GrChallengeGroupManager>.instance.PlayerLevelChanged)
		{
            GrSingleton<GrChallengeGroupManager>.instance.PlayerLevelChanged = false;
            PlayerProfile playerProfile = Main.instance.playerProfile;

			string levelUp = string.Format(GrUtils.getLocalizedString("core:results_levelup_A"), playerProfile.xpManager.currentLevel);
			string levelReward = string.Format(GrUtils.getLocalizedString("core:results_levelup_B"), Globals.sCashCharacter + GrSingleton<GrLevelUpReward>.instance.getHardCurrencyReward());
			mPanel.LevelUp(levelUp, levelReward);
			
			// Adding level up reward to player's wallet
			if (GrSingleton<GrLevelUpReward>.instance.getHardCurrencyReward() > 0)
			{
				playerProfile.addHardCurrency((uint)GrSingleton<GrLevelUpReward>.instance.getHardCurrencyReward(), "Level " + playerProfile.xpManager.currentLevel + " Reward", "CREDIT_IN_GAME_AWARD");
			}
        }
	}

	protected virtual void setupNextButton()
	{
		// Uses the button's own delegate when the panel has an exit button, otherwise hands the
		// handler to the panel.
		if (mPanel.buttonExit != null)
		{
			mPanel.buttonExit.setDelegate(onNextButtonPressed, string.Empty);
		} 
		else
		{
			mPanel.exitButtonDelegate = onNextButtonPressed;
		}
	}

	protected virtual void setupAccuracy()
	{
		MainGame game = Main.instance.currentGameMode as MainGame;
		if (game != null)
		{
			Player player = game.player;
			if (player != null)
			{
				mPanel.accuracyFired						= (int) player.totalShots;
				mPanel.accuracyHit							= (int) player.totalHits;
				mPanel.accuracyValue 						= (int) player.accuracyPercentage;
			}
		}
	}	
	
	protected virtual void setupReward()
	{
		GrInGameMission mission = Main.instance.playerProfile.currentMission;
		// Defaults to Success when the current mode is not a MainGame.
		MainGame.eEndState state = MainGame.eEndState.Success;
		MainGame game = Main.instance.currentGameMode as MainGame;
		
		if (game != null)
		{
			state = game.endState;
		}
		
		int moneyAward = 0;
		int xpAward = 0;
		if (mission != null)
		{
			GrMission missionAsset = mission.mission;
			
			if (missionAsset != null)
			{

				// On success the mission reward is only shown by this method. Only the hunt branch
				// below credits XP and soft currency.
				if (state == MainGame.eEndState.Success)
				{
					GrMissionReward rewards = missionAsset.getMissionReward();
					if(rewards != null)
					{
						// A nonzero gold reward replaces the cash reward, and
						// hardCurrencyAvailable tells the panel which currency the amount is in.
						if((int)rewards.GoldReward > 0)
						{
							moneyAward = moneyAward + (int)rewards.GoldReward;
							mPanel.hardCurrencyAvailable = true;
						}
						else
						{
							moneyAward = moneyAward + (int)rewards.CashReward;
							mPanel.hardCurrencyAvailable = false;
						}
							
						xpAward = xpAward + (int)rewards.XPReward;

						//Check for push notification
						GrPushNotificationData pushData = GrSingleton<GrPushNotificationManager>.instance.getFirstNotification();
						// Only a first queued notification of type mission_reward adds its XP and
						// soft currency. It is then removed, so the bonus applies once.
						if(pushData != null && (pushData.data != null) && (pushData.notificationType == GrPushNotificationManager.NotificationType.mission_reward))
						{
							xpAward		+= int.Parse(pushData.data.mXP);
							moneyAward	+= int.Parse(pushData.data.mSoftCurrency);

							GrSingleton<GrNotificationSystem>.instance.addNotification("You got extra reward from Pushed Notification", "Push Notification", string.Empty);

							GrSingleton<GrPushNotificationManager>.instance.removeFirstNotification();
						}
					}
					
				}
			    else if (GrMissionManager.isHunt(missionAsset.missionType))
                {
				    // Hunts that did not succeed still pay what the mission reports as earned. The
				    // XP goes to the profile and the soft currency to both the wallet helper and
				    // the profile.
				    int moneyReward = mission.getCashReward();
				    int xpReward = mission.getXpReward();
				    moneyAward				   += moneyReward;
				    xpAward					   += xpReward;
				
					Main.instance.playerProfile.addXp((uint)xpReward);

					GWalletHelper.AddSoftCurrency(moneyReward, "CREDIT_SC", "Mission Award");
					Main.instance.playerProfile.addSoftCurrency((uint) moneyReward);
				}
                
			}
			
		}
		mPanel.xpAward 		= xpAward;
		mPanel.coinAward 	= moneyAward;
		
	}	

	protected virtual void setupAnimalKillCounts ()
	{
		GrInGameMission mission = Main.instance.playerProfile.currentMission;
		if (mission != null)
		{
			GrInGameMission.NamedCount[]	killList 							= mission.getKillCounts();
			// The panel arrays are sized to the kill list, so index i in each array refers to the
			// same animal.
			mPanel.animalTypes 									= killList.Length;
			mPanel.animalKills 									= new int[killList.Length];
			mPanel.animalTargets 								= new int[killList.Length];
			mPanel.animalTexturePaths 							= new string[killList.Length];
			if (killList.Length > 0)
			{
				int		numAnimals	= killList.Length;
				
				for (int i = 0; i < numAnimals; ++i)
				{
					GrInGameMission.NamedCount killCountInfo 			= killList[i];
					GrAnimalData	animalData							= GrSingleton<GrAnimalFactory>.instance.getAnimalData(killCountInfo.mName);
					mPanel.animalKills[i] 						= killCountInfo.mPreciseCount;
					// Kills use the precise count, and targets come from the mission for each
					// animal name.
					mPanel.animalTargets[i] 					= mission.getTargetAnimalCount(killCountInfo.mName);
					mPanel.resultNames[i] 						= animalData.displayName;
					mPanel.animalTexturePaths[i] 				= animalData.targetIconPath;
				}
			}
		}
	}

	protected virtual void setupRankBadges()
	{
	}

	/// <summary>
	/// Extending time costs hard currency. With enough, it is bought directly; otherwise the HUD
	/// cash purchase opens with onBuyCashForExtendTime as its callback.
	/// </summary>
	protected virtual void onPressMatingCall(UIButton button, string param)
	{
		onDismissed();
		uint cost = getExtendTimeCost();
		if (Main.instance.playerProfile.hardCurrency >= cost)
		{
			onBuyCashForExtendTime(true);
		}
		else
		{
			MainGame game = Main.instance.currentGameMode as MainGame;
			game.gameHUD.showInventoryToBuyCash(new InGameHud.CallBackAfterBuyingCash(onBuyCashForExtendTime));
		}
	}

	/// <summary>
	/// The balance is checked again because this also runs as the callback after buying cash.
	/// Returns whether time was extended.
	/// </summary>
	protected virtual bool onBuyCashForExtendTime(bool b)
	{
		if (b)
		{
			uint cost = getExtendTimeCost();
			if (Main.instance.playerProfile.hardCurrency >= cost)
			{
				Main.instance.playerProfile.currentMission.extendTime();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Falls back to a cost of 1 when no mission is active.
	/// </summary>
	protected virtual uint getExtendTimeCost()
	{
		uint cost = 1;
		if (Main.instance.playerProfile.currentMission != null)
		{
			cost = Main.instance.playerProfile.currentMission.extendTimeCost;
		}
		
		return cost;
	}
	
	/// <summary>
	/// Next only dismisses the screen.
	/// </summary>
	protected virtual void onNextButtonPressed(UIButton button, string param)
	{
		onDismissed();
	}
}
