using UnityEngine;
using System.Collections.Generic;

//========================================================================
/// <summary>
/// The class that loads maps/scenes, both the main map(s) and overlayed scene map(s).
/// </summary>
public class SceneLoader
{
    //------------------------------------------------------------------------
    // Public members.

    /// <summary>
    /// Constructor.
    /// </summary>
    public SceneLoader()
    {
        mState = eState.Idle;
        mSceneQueue = new List<string>();
    }

    /// <summary>
    /// Destructor.
    /// </summary>
    ~SceneLoader()
    {
    }

    /// <summary>
    /// Start adding maps.
    /// No maps are added if the named map is the main map and there are no current missions.
    /// </summary>
    /// <param name="sceneName">Name of the file for the map to load.</param>
    public void startAdding(string sceneName)
    {
        // Callers must put the loader back to Idle with setIdle before adding again, because a
        // finished load stays in Finished. mFirstScene is not set here, so the scene loads
        // additively on top of the current main scene.
        GrDebug.assert(mState == eState.Idle);

        // Do not add scenes when the current main map is the same as the map to load and the
        // level is not a mission.
        if (sceneName == mMainScene &&
            Main.instance.playerProfile.currentMission == null)
        {
            // State stays Idle here, so neither isFinished nor isProcessing reports true for a
            // skipped add.
            return;
        }

        mSceneQueue.Add(sceneName);
        mState = eState.StartLoading;
    }

    /// <summary>
    /// Start loading a list of scenes, the first of which becomes the main scene.
    /// </summary>
    /// <param name="sceneNames">Names of the scenes to load.</param>
    public void startLoading(List<string> sceneNames)
    {
        // Any scenes still queued from an earlier request are dropped.
        mSceneQueue.Clear();

        foreach (string sceneName in sceneNames)
        {
            // Do not add scenes when the current main scene is the same as the scene to load and the
            // level is not a mission.
            if (sceneName == mMainScene
                && Main.instance.playerProfile.currentMission == null)
            {
                continue;
            }

            mSceneQueue.Add(sceneName);
        }

        // mFirstScene applies to the first scene actually dequeued. If the first listed name was
        // skipped, the next one becomes the main scene.
        mFirstScene = true;
        mState = eState.StartLoading;
    }

    /// <summary>
    /// Set the loader back to idle.  This is a bit hacky and should only 
    /// be used when forcing adding scenes on top of the current scene such
    /// as the model viewer.
    /// </summary>
    public void setIdle()
    {
        // Needed because startAdding asserts Idle, and a completed load otherwise stays in
        // Finished.
        mState = eState.Idle;
    }

    /// <summary>
    /// Update the loader.
    /// </summary>
    /// <param name="deltaTime">Amount of time that has elapsed since the last call to this method.</param>
    public void update(float deltaTime)
    {
        switch (mState)
        {
            case eState.Idle:
                break;

            case eState.StartLoading:
                if (mSceneQueue.Count == 0)
                {
                    onLoadFinish();
                }
                else
                {
                    // Scenes are taken in request order, one per pass through StartLoading.
                    mCurrentScene = mSceneQueue[0];
                    mSceneQueue.RemoveAt(0);

                    // First guess for the name of the scene is the name of the level data file.
                    string sceneName = mCurrentScene;
                    // mCurrentScene keeps the level name for lookups and messages, while sceneName
                    // is what Unity actually loads.
                    GrLevelData levelData = GrSingleton<GrLevelManager>.instance.getLevelData(mCurrentScene);
                    if (levelData != null)
                    {
                        // There is level defining a scene.
                        sceneName = levelData.getSceneName();
                    }

                    if (mFirstScene)
                    {
                        // Clear all resources and shared assets before loading the first scene.
                        GrSingleton<GrResourceManager>.instance.clearAll();

                        // Collect all junk before loading a level.
                        GrSingleton<GrGarbage>.instance.collect();
                        GrSingleton<GrGarbage>.instance.debugPrint();

                        addMessage(string.Format("Loading scene {0}({1})...\n", mCurrentScene, sceneName));

                        // Load empty level.
                        // This cleans up shared resources between loads,
                        // and prevents flickering.
                        Application.LoadLevel("Empty");
                        // The async load starts only after Empty has synchronously replaced every
                        // previously loaded scene.
                        mAsyncOperation = Application.LoadLevelAsync(sceneName);
                        mFirstScene = false;
                        // The level name, not the resolved scene name, is stored, and startAdding
                        // and startLoading compare requests against it.
                        mMainScene = mCurrentScene;
                    }
                    else
                    {
                        addMessage(string.Format("Adding scene {0}({1})...\n", mCurrentScene, sceneName));

                        // Collect all junk before loading a level.
                        GrSingleton<GrGarbage>.instance.collect();

                        // Additive loads keep the main scene and earlier overlays in place.
                        mAsyncOperation = Application.LoadLevelAdditiveAsync(sceneName);
                    }

                    if (mAsyncOperation == null)
                    {
                        // Didn't create an asynchronous operation, don't bother waiting for it
                        // to finish.
                        onLoadFinish();
                    }
                    else
                    {
                        mState = eState.Loading;
                    }
                }

                break;

            case eState.Loading:
                // Progress is logged every frame while the operation runs.
                GrLevelData levelData2 = GrSingleton<GrLevelManager>.instance.getLevelData(mCurrentScene);
                if (levelData2 == null)
                {
                    Debug.Log(string.Format("AsyncOperation.progress {0}: {1,3:F}.\n", mCurrentScene, mAsyncOperation.progress));
                }
                else
                {
                    Debug.Log(string.Format("AsyncOperation.progress {0} ({1}): {2,3:F}.\n", mCurrentScene,
                        levelData2.getSceneName(), mAsyncOperation.progress));
                }

                if (mAsyncOperation.isDone)
                {
                    // Returning to StartLoading makes the next update start the next queued scene,
                    // or finish when the queue is empty.
                    mState = eState.StartLoading;

                    // Collect all junk after finish loading the level.
                    GrSingleton<GrGarbage>.instance.collect();
                    GrSingleton<GrGarbage>.instance.debugPrint();

                    if (levelData2 == null)
                    {
                        addMessage(string.Format("Loaded scene {0}.\n", mCurrentScene));
                    }
                    else
                    {
                        addMessage(string.Format("Loaded scene {0} ({1}).\n", mCurrentScene, levelData2.getSceneName()));
                    }

                    // Count game objects 
                    GameObject[] gameObjects = Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
                    addMessage(string.Format("Scene: {0} Total Game objects after load = {1}.", mCurrentScene, gameObjects.Length));
                }

                break;

            case eState.Finished:   // Loading finished.
                break;
        }
    }

    /// <summary>
    /// Render methods.
    /// </summary>
    public void render3d()
    {
    }

    public void render2d()
    {
    }

    /// <summary>
    /// Test if the loader has finished.
    /// </summary>
    /// <returns>True if the loader finished, false otherwise.</returns>
    public bool isFinished()
    {
        return mState == eState.Finished;
    }

    /// <summary>
    /// Test if the loader is currently processing scene(s).
    /// </summary>
    /// <returns>True if the loader is processing.</returns>
    public bool isProcessing()
    {
        // True only in StartLoading and Loading.
        return mState != eState.Finished && mState != eState.Idle;
    }

    /// <summary>
    /// Get the name of the scene.
    /// </summary>
    /// <returns>The name of the scene.</returns>
    public string getSceneName()
    {
        return mMainScene;
    }

    /// <summary>
    /// Get the current state of the loader.
    /// </summary>
    /// <returns>The state of the loader.</returns>
    public eState getLoadState()
    {
        return mState;
    }

    /// <summary>
    /// Get the current progress of loading a scene.
    /// </summary>
    /// <returns>Value between 0.0 and 1.0.</returns>
    public float getProgress()
    {
        // mAsyncOperation is never cleared, so after loading this keeps reporting the last
        // operation's progress. Before any load it is 0.
        if (mAsyncOperation != null)
        {
            return mAsyncOperation.progress;
        }

        return 0.0f;
    }

    //------------------------------------------------------------------------
    // Protected and private members.

    /// <summary>
    /// The states of the scene loader.
    /// </summary>
    public enum eState
    {
        Idle,           // Loader waiting for new scenes
        StartLoading,   // Loader prepares to load the next scene
        Loading,        // Loader loading a scene in the background
        Finished        // Loading is finished
    };

    /// <summary>
    /// Log a message to the in-game or construct console.
    /// </summary>
    /// <param name="message">The message to log.</param>
    private void addMessage(string message)
    {
        GrConsole console = GrSingleton<GrConsole>.instance;
        if (console != null)
        {
            console.addMessage(GrConsole.eType.Message, "Scene Loader: " + message);
        }
    }

    /// <summary>
    /// Set the state to finished.
    /// </summary>
    private void onLoadFinish()
    {
        mState = eState.Finished;
    }

    //------------------------------------------------------------------------
    private AsyncOperation mAsyncOperation;
    private eState mState;
    private List<string> mSceneQueue;
    private string mCurrentScene;
    private string mMainScene;
    private bool mFirstScene;
}
