/*
 * Drives the boot sequence as a per-frame state machine. Awake queues the intro movie and starts
 * the update system; Update then plays the movies through a coroutine, shows download progress
 * until the update system reports Finished or Error or times out, and waits for config and then
 * profile bundles to load before startGame chooses a tutorial or the lodge scene. The update
 * system reports back only through onUpdateSystemEvent, which sets mUpdated, and Update polls that
 * flag instead of reacting directly. A black full-screen texture covers the screen from OnGUI
 * until the movies end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bootup : MonoBehaviour
{
    /// <summary>
    /// Drawn on every OnGUI call while true; the MovieEnd state clears it.
    /// </summary>
    public bool showBlackScreen = true;
	public int counter = 0;

    // Constant Defines.
    private const float kWaitTime = 2.0f;
    private const float kFadeTime = 1.0f;
    private const float kSelectionTime = 5.0f;
    private const float kMovieWaitTime = 5.0f;
    /// <summary>
    /// Seconds of waiting with no download progress before the update is treated as done; also the
    /// divisor for the time-based fill of the progress bar.
    /// </summary>
    private const float kTimeoutLimit = 20.0f;

    /// <summary>
    /// Update steps through these states roughly in the listed order; Finished is terminal and
    /// Update does nothing in it.
    /// </summary>
    private enum eState
    {
        MovieStart,
        MovieWait,
        MovieEnd,
        SelectSettings,
        UpdateSystemStart,
        UpdateSystemRunning,
        UpdateSystemEnd,
        WaitForConfigResourcesToLoad,
        WaitForProfileResourcesToLoad,
        Finished,
    }

    private Texture2D mTexture;
    private float mTimer;
    private float mSelectionTimer;
    /// <summary>
    /// Seconds counted by updateTimeout while no download progress is reported; reset when the
    /// progress UI is first shown.
    /// </summary>
    private float mTimeout;
    private eState mState;
    private GameObject mRootObject;
    private GameObject mUpdateSystemGuiDesc;
    private UpdateSystem mUpdateSystem;
    private GameObject mSystemUpdateRoot;
    private GameObject mTotalProgressDesc;
    private UIProgressBar mTotalProgressBar;
    private UpdateSystem.UpdateState mUpdateSystemState;
    /// <summary>
    /// Set true by the update event handler on Finished or Error, by startUpdateSystem when there
    /// is no network, or by updateTimeout; Update reads it to leave the update states.
    /// </summary>
    private bool mUpdated;
    private string mTotalProgressDescText;
    private Texture blackTexture;

    void OnGUI()
    {
        if (showBlackScreen)
        {
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), blackTexture);
        }
    }

    private void Awake()
    {
        GrDebug.log("Bootup: Waking...");

        mTimeout = 0.0f;
        mState = eState.MovieStart;
        mMovies = new List<string>();
        mMovies.Add("DHR_Open");
        GrDebug.log("Bootup: Awoken.");

        // Must be found before startUpdateSystem, which searches for its UI objects under this
        // root.
        mRootObject = GameObject.Find("FE_Bootup_Root");

        startUpdateSystem();
    }

    void Start()
    {
        GrDebug.log("Bootup: Start.");
               
        blackTexture = new Texture2D(Screen.width, Screen.height);
        blackTexture = (Texture2D)Resources.Load("BlackSquare");
    }

    private void OnDestroy()
    {
        GrDebug.log("Bootup: Destroyed.");
    }

    private void Update()
    {
        float dt = Time.deltaTime;
		float targetDT = 1.0f / 30.0f;
        // We want to avoid update spikes
		if (dt > targetDT)
        {
			dt = targetDT;
        }

        switch (mState)
        {
            // State moves to MovieWait before the coroutine starts, so the next frame does not
            // start it a second time; the coroutine itself later sets MovieEnd.
            case eState.MovieStart :

				mState = eState.MovieWait;
				StartCoroutine(playMovies());

                break;
            case eState.MovieWait: // we'll get the milestone after the movie
                break;

            case eState.MovieEnd :

                showBlackScreen = false;
                           
                mState = eState.UpdateSystemStart;

                break;

            case eState.SelectSettings :

                mSelectionTimer += Time.deltaTime;
                // Counts down from kSelectionTime plus half a second, rounded to a whole number;
                // for example, after 1.2 s it shows 4.3 rounded to "4".
                setTitle(string.Format("Select Option: {0:0}", ((kSelectionTime + 0.5f) - mSelectionTimer)));
                if (mSelectionTimer >= kSelectionTime)
                {
                    startGame();
                }
                
                break;

			case eState.UpdateSystemStart :

				// If the update already completed, for example because there was no network, the
				// progress UI is never shown.
				if (mUpdated)
				{
					mState = eState.UpdateSystemEnd;
				}
				else
				{
					mState = eState.UpdateSystemRunning;
					mTimeout = 0.0f;
					// The progress UI is made visible only here; startUpdateSystem hid it.
					mSystemUpdateRoot.SetActiveRecursively(true);
					mTotalProgressDescText = "DOWNLOADING";
					GrDebug.log("Ready to display update system progress.");
				}
				break;

			case eState.UpdateSystemRunning :

				// updateTimeout may set mUpdated and destroy the updater, so the check below can
				// react in the same frame.
				updateTimeout();

				if (mUpdated)
				{
					mState = eState.UpdateSystemEnd;
				}
				else
				{
					GrEzGui.setText(mTotalProgressDesc, mTotalProgressDescText);
					updateProgressBar();
				}
			
				break;

			case eState.UpdateSystemEnd:

				if (mUpdateSystem != null)
				{
					// Unsubscribing first means later updater events can no longer change
					// mUpdated.
					mUpdateSystem.StateChangeHandler -= this.onUpdateSystemEvent;
				}

				BundleManager.instance.setSystemUpdateFinished();

				if (mSystemUpdateRoot != null)
				{
					mSystemUpdateRoot.SetActiveRecursively(false);
				}

				Main.instance.showLoadingScreen(true);

				// Config bundles may need to finish downloading.
				mState = eState.WaitForConfigResourcesToLoad;
				break;

			case eState.WaitForConfigResourcesToLoad:
				// Config and profile loading sit in separate states, so postProfileLoad runs only
				// on a later frame, once BundleManager is idle again after postConfigLoad.
				if (!BundleManager.instance.isBusy())
				{
					Main.instance.postConfigLoad();

					mState = eState.WaitForProfileResourcesToLoad;
				}
				break;

			case eState.WaitForProfileResourcesToLoad:
				if (!BundleManager.instance.isBusy())
				{
					Main.instance.postProfileLoad();

					Main.instance.showLoadingScreen(false);

					// startGame sets Finished, so this state runs only once.
					startGame();
				}
				break;

            case eState.Finished :

                break;
        }
    }

    private void onChooseOption(UIButton button, string configFolder)
    {
        // "default" is matched in any letter case and leaves Globals.configFolder unchanged; any
        // other name replaces it.
        if (configFolder.ToLower() != "default")
		{
			Globals.configFolder = configFolder;
        }

        startGame();
    }

    private void startGame()
    {
        GrDebug.log("Bootup: Starting game...");
        // Clears the config list and title even when the selection screen was not used.
        GameObject configList = GrUnity.findChildRecursively(this.gameObject, "ConfigList");
        UIScrollList scrollList = configList.GetComponent<UIScrollList>();
        scrollList.ClearList(true);

        setTitle(string.Empty);

        GrUtils.calcuateAndPrintOutMemory("before initializePlugins ");
        Main.instance.initializePlugins();
        GrUtils.calcuateAndPrintOutMemory("After initializePlugins ");
        TutorialProfileData tutorialData = Main.instance.playerProfile.tutorialData;
        string missionName = tutorialData.getLoadedCurrentTutorial();

        GrSettings settings = Main.instance.settings;

        // The tutorial path needs a loaded tutorial name, an unexpired version and the tutorials
        // setting on; otherwise the lodge scene loads.
        if (missionName != null && !settings.getBool("is_version_expired").value
                && settings.getBool("tutorials").value)
        {
            // determine if we should continue past the tutorial
            string missionNameContinue = tutorialData.getLoadedCurrentTutorialMissionName();
            // Stays null when there is no continuation name, and is passed to startTutorial that
            // way.
            GrMission missionContinue  = null;

            if (!string.IsNullOrEmpty(missionNameContinue))
            {
                GrMissionManager missionManager = Main.instance.playerProfile.missionManager;
                missionContinue = missionManager.findFirstMatchingMission(missionNameContinue);
            }

			AJavaTools.Util.LogEventOBB();
						
			GrDebug.log("Bootup GetRunCount():" + AJavaTools.Util.GetRunCount() 
					          + " GetRunCountThisVersion():" + AJavaTools.Util.GetRunCountThisVersion());
		
			//only prompt on the first launch and after the tutorial has started
			if( AJavaTools.Util.IsFirstLaunch() )
			{
				AJavaTools.UI.ShowNotificationPrompt( Main.instance.gameObject.name, "callNotification" );
			}
            Main.instance.startTutorial(missionName, missionContinue); 
        }
        else
        {
            Main.instance.loadScene("FE_Lodge");
        }

        // Set after the scene or tutorial is requested, so Update stops driving the sequence.
        mState = eState.Finished;
    }

    private void setTitle(string title)
    {
        GameObject titleGameObject = GrUnity.findChildRecursively(this.gameObject, "Title");
        GrEzGui.setText(titleGameObject, title);
    }

    private void createConfigSelect()
    {
        // Get a handle to the scrollable list
        GameObject configList = GrUnity.findChildRecursively(this.gameObject, "ConfigList");
        UIScrollList scrollList = configList.GetComponent<UIScrollList>();

        // Load the prefab to use for our list items
        GameObject uiListItemPrefab = Instantiate(Resources.Load("Core/GUI/Generic/UiPrefabListButton")) as GameObject;

        if (uiListItemPrefab != null)
        {
            // Picking "Default" leaves the config folder unchanged, through onChooseOption.
            string[] configs = new string[] { "Default", "Test" };
            
            foreach (string config in configs)
            {
                UIListItem ezButton = (UIListItem) scrollList.CreateItem(uiListItemPrefab, config);
                ezButton.text = config;
                ezButton.setDelegate(this.onChooseOption, config);
            }
        }
        
        Destroy(uiListItemPrefab);

        // Preselects the first entry, "Default".
        scrollList.SetSelectedItem(0);
    }

    // Coroutine function for moving through our vector of movie names.
	// Plays a movie, waits for that movie to end, then returns
    private List<string> mMovies;
    /// <summary>
    /// Each movie gets one yield, so the next playMovie call, or the switch to MovieEnd, happens on
    /// a later frame; with one movie, MovieEnd is set one frame after playback is requested.
    /// </summary>
    IEnumerator playMovies()
    {
        foreach (string movie in mMovies)
        {
            Main.instance.playMovie(movie);
            yield return null; // unity doc says what we need here comes after hence reversed coroutine order
        }
        mState = eState.MovieEnd;
    }

    // Event handler for update system.
    private void onUpdateSystemEvent (object sender, UpdateSystem.StateChangeEventArgs args)
    {
        mUpdateSystemState = args.State;
        
        GrDebug.log(string.Format("UpdateSystemEvent: {0}", mUpdateSystemState));
        
        // Only Error and Finished end the wait; other states are just recorded and logged.
        switch (mUpdateSystemState)
        {
        case UpdateSystem.UpdateState.Error:
            mUpdated = true;
            break;
        case UpdateSystem.UpdateState.Finished:
            mUpdated = true;
            break;
        }
    }

    #region Update System
    
    private void startUpdateSystem()
    {
        mSystemUpdateRoot = GrUnity.findChildRecursively(mRootObject, "UpdateSystemRoot");
        GameObject totalProgressBarBone = GrUnity.findChildRecursively(mRootObject, "TotalProgressBar");
        mTotalProgressDesc = GrUnity.findChildRecursively(mRootObject, "TotalProgressDesc");

        // disable the ones we use to get budget information so that they don't render yet.
        if (totalProgressBarBone != null)
        {
            mTotalProgressBar = totalProgressBarBone.GetComponentInChildren<UIProgressBar>();
            mTotalProgressBar.gameObject.SetActiveRecursively(false);
        }

        // Stays hidden until the UpdateSystemStart state shows it.
        mSystemUpdateRoot.SetActiveRecursively(false);

        // With no network no updater is created, and mUpdated lets UpdateSystemStart go straight
        // to UpdateSystemEnd.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            mUpdated = true;
            return;
        }

        // Guards against creating a second updater.
        GrDebug.assert(mUpdateSystem == null);

        GameObject gameObject = Instantiate(Resources.Load("Core/Prefabs/SystemUpdater")) as GameObject;
        GrDebug.assert(gameObject != null);
        mUpdateSystem = gameObject.GetComponent<UpdateSystem>();
        GrDebug.assert(mUpdateSystem != null);

        mUpdateSystem.StateChangeHandler += this.onUpdateSystemEvent;
        mUpdated = false;
    }

    private void updateTimeout()
    {
        // Once any progress is reported the timeout stops counting, so a slow but active download
        // is never cut off.
        if (mUpdateSystem != null && mUpdateSystem.TotalDownloadProgress() > 0.0f)
        {
            // Once we start seeing data get pulled down via updatesystem, we don't timeout.
            return;
        }
        
        mTimeout += Time.deltaTime;

        // A missing updater also ends the wait at once.
        if (mTimeout > kTimeoutLimit || mUpdateSystem == null)
        {
            mUpdated = true;
            
            if (mUpdateSystem != null)
            {
                mUpdateSystem.StateChangeHandler -= this.onUpdateSystemEvent;
                UnityEngine.Object.DestroyImmediate(mUpdateSystem.gameObject);
                mUpdateSystem = null;
            }
        }
    } 

    private void updateProgressBar()
    {
        // The bar shows the larger of elapsed timeout share and real progress; for example, if
        // progress starts after 5 s, the bar holds 5/20 = 0.25 until the real download passes
        // 0.25.
        float progress = Mathf.Clamp01(mTimeout / kTimeoutLimit);

        if (mUpdateSystem != null)
        {
            progress = Mathf.Max(progress, mUpdateSystem.TotalDownloadProgress());
        }

        // Update the progress bar
        mTotalProgressBar.Value = progress;
    }

    #endregion // Update System
}
