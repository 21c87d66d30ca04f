using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

public class TutorialMessage
{
	public string message;
	public UnityEngine.Vector2 targetPosition;
	public float targetButton;
	public string msgkey;
}

/// <summary>
/// Class GrTutorialManager
/// </summary>
public class GrTutorialManager : GrSingleton<GrTutorialManager>
{ 
	/// <summary>
	/// Keyed by tutorial_name. When two entries share a name, the first one loaded is kept.
	/// </summary>
	private Dictionary<string, GrTutorialData> mTutorialData;
	private GrTutorial mCurrentTutorial;
	private bool mPauseUpdate; 		// Whether to pause on the swipe/touch input update
	private bool mPauseTutorialSystem;
	private bool mLoadNextScene; // determines if the Tutorial Manager forces us to load the next scene defined in the tutorial data sheet.
    private bool mIsDataLoaded;
    private bool mShowPlayhavenStartAd = false;

	///<summary>
    /// creates a new GrTutorialManager object
	/// </summary>
    public GrTutorialManager()
	{
		mTutorialData = new Dictionary<string, GrTutorialData>();
		this.mCurrentTutorial = null;
        mShowPlayhavenStartAd = false;

		resetTutorial();
	}

    ///<summary>
    /// Parses the tutorial list from the loaded xml asset.
    ///</summary>
    public void onDataLoaded(object assetData, string assetPath)
    {
        UnityEngine.TextAsset xmlAsset = assetData as UnityEngine.TextAsset;

        GrXmlReader grXmlReader = new GrXmlReader(xmlAsset, assetPath);

        XmlDocument doc = grXmlReader.getDoc();

        XmlNode root = doc["xml"];

        // Upper bound on tutorial entries, used only for the assert; it is 7 when no settings
        // object exists. Every entry past the bound asserts again, duplicates included.
        int totalTutorialCount = 7;
        if (Main.instance.settings != null)
        {
            totalTutorialCount = Main.instance.settings.getInt("total_tutorial_count").value;
        }

        int tutorialCount = 0;
        if (root.HasChildNodes)
        {
            XmlNode tutorialNode = root["tutorials"];

            for (XmlNode levelNode = tutorialNode.FirstChild; levelNode != null; levelNode = levelNode.NextSibling)
            {
                GrTutorialData data = new GrTutorialData();
                data.initializeTutorialData(levelNode);
                if (!mTutorialData.ContainsKey(data.TutorialName))
                {
                    mTutorialData.Add(data.TutorialName, data);
                }

                tutorialCount++;
                if (tutorialCount > totalTutorialCount)
                {
                    GrDebug.assert(false, " ================== TUTORIAL IS BROKEN ==================  ");
                }
            }
        }

        mIsDataLoaded = true;
    }

	//-------------------------------------------
	private void resetTutorial()
	{
		mPauseUpdate = false;
		mPauseTutorialSystem = false;
		mLoadNextScene = true;
	}

	//-------------------------------------------
	/// <summary>
	/// Sets the active tutorial to the xml file named name. 
	/// </summary>
	/// <param name='name'>
	/// Name of the Xml file minus .xml.
	/// </param>
	/// <param name='mission'>
	/// Mission played during the tutorial, may be null.
	/// </param>
	public void setActiveTutorial(string name, GrMission mission)
	{
		// Any tutorial whose name contains "stampede" sets mSetFinished in PlayerPrefs. When the
		// conditions below hold, the whole hard currency balance is consumed and added back under
		// the given reason, so the balance ends where it started.
		if (name.Contains("stampede"))
		{
			uint hardCurrency = Main.instance.playerProfile.hardCurrency;
			UnityEngine.PlayerPrefs.SetInt("mSetFinished", 1);
			if (Main.instance.getDeviceStatus() == 0 && Main.instance.IsGWalletAvailable() && hardCurrency > 0)
			{
				Main.instance.playerProfile.consumeHardCurrency(hardCurrency);
				Main.instance.playerProfile.addHardCurrency(hardCurrency, "Adding leftover tutorial credits", "CREDIT_IN_GAME_AWARD");
			}
		}

		if (mTutorialData.ContainsKey(name))
		{
		    // A running tutorial is finished first, so its setFinished runs before it is replaced.
		    if (this.mCurrentTutorial != null)
			{
				setTutorialFinished();
			}

			// Restores the unpaused state and mLoadNextScene = true for the new tutorial.
			resetTutorial();

			if (mission != null)
			{
				Main.instance.playerProfile.currentMission = new GrInGameMission(mission);
			}

			this.mCurrentTutorial = new GrTutorial(mission);
			this.mCurrentTutorial.setTutorialData(mTutorialData[name]);

            // The start ad is armed only while no tutorial has been completed; update shows it
            // later.
            if (Main.instance.playerProfile.tutorialData.getCompleteCount() == 0)
            {
                mShowPlayhavenStartAd = true;
            }
            else
            {
                mShowPlayhavenStartAd = false;
            }
		}
		else
		{
			GrDebug.error(string.Format("Cannot find tutorial '{0}'.", name));
		}
	}

	//-------------------------------------------
	public void update(float deltaTime)
	{ 
        // Nothing runs before onDataLoaded, or after clearCompleteData until data is loaded again.
        if (mPauseTutorialSystem || !mIsDataLoaded)
        {
			return;
        }

		if (mCurrentTutorial != null)
		{
			if (!mPauseUpdate)
			{
				// A Stampede scene runs the tutorial whatever its configured mode; any other scene
				// must match the tutorial's mode.
				if (mCurrentTutorial.TutorialData.Mode == Main.instance.currentSceneMode || Main.instance.currentSceneMode == Globals.EGameMode.Stampede)
				{
					if (mShowPlayhavenStartAd)
					{
						MainGame mainGame = Main.instance.currentGameMode as MainGame;
						// While the MainGame screen is fading, the ad stays armed and is retried
						// on the next frame.
						if (mainGame == null || !mainGame.isFadingScreen())
						{
							Main.instance.playHaven.onTutorialStart();
							mShowPlayhavenStartAd = false;
						}
					}

					GrPenManager penManager = null;
					// Only Adventure and Tutorial scenes supply a pen manager; other modes pass
					// null.
					switch (Main.instance.currentSceneMode)
					{
					case Globals.EGameMode.Adventure:
						Adventure adventure = Main.instance.currentGameMode as Adventure;
						if (adventure != null)
						{
							penManager = adventure.penManager;
						}
						break;
					case Globals.EGameMode.Tutorial:
						Tutorial tutorial = Main.instance.currentGameMode as Tutorial;
						if (tutorial != null)
						{
							penManager = tutorial.penManager;
						}
						break;
					}

					mCurrentTutorial.updateTutorial(penManager, deltaTime);
				}
			}
	
			// -------- has the tutorial completed?? ---------
			if (mCurrentTutorial != null && mCurrentTutorial.TutorialCompleted && mLoadNextScene)
            {
                // hide the current reticle.
                mCurrentTutorial.showReticle(false, string.Empty);
                // Reached only when mLoadNextScene is true; with it false, a completed tutorial
                // stays current and nothing is loaded. The follow-up fields are read before the
                // reference is cleared.
                GrTutorialData tutData = mCurrentTutorial.TutorialData;

                bool loadTutorialScene = tutData.LoadTutorialScene;

				string nextTutorialString = tutData.nextTutorial;
				string missionPath = tutData.nextTutorialMission;
                // Cleared before startTutorial, so the finished tutorial is no longer current when
                // the next one starts.
                mCurrentTutorial = null;

                GrMission currentMission = null;

                //// if there is a mission path listed for the next tutorial, 
                //// find the mission in the player's current mission list
                if (!string.IsNullOrEmpty(missionPath))
                {
					GrMissionManager currentMissionList = Main.instance.playerProfile.missionManager;

                    // A follow-up tutorial with no mission path starts with a null mission.
                    currentMission = currentMissionList.findFirstMatchingMission(missionPath);

                    GrDebug.assert(currentMission != null, string.Format("Cannot find mission {0} in the player's current mission list.", missionPath));
                }

                // --- go to the next tutorial, if there is one ---
                if (!string.IsNullOrEmpty(nextTutorialString))
                {
                    // -------- go to next tutorial ----------
                    Main.instance.startTutorial(nextTutorialString, currentMission);
                }
                else if (loadTutorialScene)
                {
                    // -------- load next scene ----------
                    Main.instance.loadScene(Main.frontEndSceneName);
                }
			}
			// While paused, the on-screen button name is cleared on every frame.
			if (mPauseUpdate)
			{
                GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = string.Empty;
			}

		}

	}

	//-------------------------------------------------
	public void clearCompleteData()
	{
        GrDebug.log(" Clearing complete tutorial data on complete  GrTutorialManager");
		if (mTutorialData != null) {
			foreach (string key in mTutorialData.Keys)
			{
				mTutorialData[key].destroy();
			}
			mTutorialData.Clear();
		}

        GrSingleton<GrTutorialMessageSystem>.instance.clearCompleteData();
       
        if (GrSingleton<GrOnScreenButtonInfo>.exists() == true)
        {
            GrSingleton<GrOnScreenButtonInfo>.instance.destroyAllButtonInfo();
        }

		// update does nothing until onDataLoaded runs again.
		mIsDataLoaded = false;
	}

    /// <summary>
    /// Sets that the tutorial file has finished.
    /// flags the current tutorial as finished.
    /// </summary>
    /// <returns>true if there is no follow-up tutorial. false otherwise</returns>
    public bool setTutorialFinished()
    {
        // Requires an active tutorial, and clears it, so a second call in a row fails the assert.
        GrDebug.assert(mCurrentTutorial != null);

        mCurrentTutorial.setFinished();
        String nextTutorialString = mCurrentTutorial.TutorialData.nextTutorial;
        mCurrentTutorial = null;

        if (String.IsNullOrEmpty(nextTutorialString))
        {
            return true;
        }

        return false;
    }

    public void postEvent(GrTutorialManager.eEvent newEvent)
    {
        // Events that arrive while no tutorial is active are dropped.
        if (mCurrentTutorial != null)
        {
            mCurrentTutorial.onEvent(newEvent);
        }
    }

	public bool TutorialFinished
	{
		get 
        {
            // With no active tutorial this reports true, so an idle manager reads as finished.
            if (mCurrentTutorial != null)
            {
                return mCurrentTutorial.TutorialCompleted; 
            }
            else
            {
                return true;
            }

        }
	}

    public bool isDataLoaded
    {
        get { return mIsDataLoaded; }
    }

	/// <summary>
	/// Gets or sets a value indicating whether this instance pause update. Set true to stop the current tutorial from updating itself 
	/// that is, pause it.
	/// </summary>
	/// <value><c>true</c> if pause update; otherwise, <c>false</c>.</value>
	public bool PauseUpdate
	{
		get { return mPauseUpdate; } 
		set { mPauseUpdate = value; }
	}

	/// <summary>
	/// Gets or sets a value indicating whether this instance pause tutorial system. This entirely stops this object from updating.
	/// </summary>
	/// <value><c>true</c> if pause tutorial system; otherwise, <c>false</c>.</value>
	public bool PauseTutorialSystem
	{
		get { return mPauseTutorialSystem; } 
		set { mPauseTutorialSystem = value; }
	}

	public GrTutorial CurrentTutorial
	{
		get { return mCurrentTutorial; }
		set { mCurrentTutorial = value; }
	}

	public bool LoadNextScene
	{
		get { return mLoadNextScene; }
		set { mLoadNextScene = value; }
	}
	
	public bool active
	{
		get { return mCurrentTutorial != null; }
	}

	public enum eEvent
	{
		ResultsScreenFinished = 0,
        ChallengesScreenFinished,
        WaveCompleted,
		SaveAndContinue
	}
}
