using UnityEngine;

//========================================================================
/// <summary>
/// Soak tests loads and unloads levels to ensure there are no memory leaks.
/// </summary>
public class SoakTest
{
    /// <summary>
    /// Each level is separated by a front-end load, so every iteration leaves a level fully. The
    /// list ends on a different front-end map before wrapping.
    /// </summary>
    private static string[] sMaps = new string[]
    { 
        "FE_Main2", "ASW01", "FE_Main2", "ASW02", "FE_Main2", "ASW03", 
        "FE_Main2", "APN01", "FE_Main2", "APN02", "FE_Main2", "APN03", 
        "FE_Lodge" 
    };

    public SoakTest()
    {
        mSettingActive = Main.instance.settings.getBool("SoakTest");

        // Starting at minus kTimeInMap doubles the first wait, so with 20 s the first load happens
        // after 40 s. Field initialisers run before the constructor body, so kTimeInMap is already
        // set.
        mTimer = -kTimeInMap;
        // Starting on the last index makes the first increment wrap to 0, so the first map loaded
        // is sMaps[0].
        mMapIndex = sMaps.Length - 1;
        mCurrentIteration = 0;
        mMaxUsedMemoryBytes = 0;
        mCurrentMap = "unknown";
    }

    /// <summary>
    /// Update the soak test.
    /// </summary>
    /// <param name="deltaTime">The length of the render frame.</param>
    public void update(float deltaTime)
    {
        if (!mSettingActive.value)
        {
            return;
        }

        Rect rc = new Rect(50, 200, Screen.width, Screen.height);

        // Get memory usage and convert from bytes to megabytes.
        uint bytes = NUF.CurrentUsedMemory();
        // The peak is kept for the whole run, across map changes.
        if (bytes > mMaxUsedMemoryBytes)
        {
            mMaxUsedMemoryBytes = bytes;
        }
        // 1048576 is bytes per megabyte (2^20), so 52428800 bytes shows as 50 MB.
        float megabytes = bytes / 1048576.0f;
        float maxMegabytes = mMaxUsedMemoryBytes / 1048576.0f;

        string msg = string.Format("Soak Test - Iteration: {0} level: {1} level time: {2:0.0}s up time: {3:0.}m.\n"
            + "Used Memory: {4}MB ({5}B).\nMax Used Memory: {6}MB ({7}B).",
            mCurrentIteration, mCurrentMap, mTimer, mTotalTimer / 60.0f, megabytes, bytes,
            maxMegabytes, mMaxUsedMemoryBytes);

        GrSingleton<GrRenderer>.instance.text2d(rc, msg, Color.green);

        // Remove new lines from message since the debug console won't recognize them
        msg = msg.Replace("\n", " ");

        // The text above shows the timer before this frame's time is added.
        mTimer += deltaTime;
        mTotalTimer += deltaTime;

        if( Globals.sGameMode == Globals.EGameMode.Stampede)
        {
            // Stampede only: every quarter period (5 s) it logs and, when a mission is active,
            // asks the game mode for a new mission instead of loading a map.
            if (mTimer >= kTimeInMap/4 )
            {
                // Out put result to log viewer.
                GrDebug.log(msg);
                // Reset to zero rather than subtracting, so any overshoot past the period is
                // dropped.
                mTimer = 0;

                if (Main.instance.playerProfile.currentMission != null)
                {
                    // reload scene with mission.
                    // This will spawn a new random mission and reload the scene.
                    Stampede game = Main.instance.currentGameMode as Stampede;                    
                    game.soakTestUpdate();
                }

            }
        }
        else if (Globals.sGameMode == Globals.EGameMode.ModelView)
        {
			// Model view only logs, and no scenes are loaded.
			if (mTimer >= kTimeInMap/4)
            {
                // Out put result to log viewer.
                GrDebug.log(msg);
                mTimer = 0; 
            }
        }
        else if (mTimer >= kTimeInMap)
        {
            // Out put result to log viewer.
            GrDebug.log(msg);
            mTimer = 0;

            // While a mission is running the timer still resets, so the map change waits another
            // full period.
            if (Main.instance.playerProfile.currentMission == null)
            {
                // Increment the iteration count and select a new map
                mCurrentIteration++;
                mMapIndex++;
                if (mMapIndex >= sMaps.Length)
                {
                    mMapIndex = 0;
                }
                mCurrentMap = sMaps[mMapIndex];

                Main.instance.loadScene(mCurrentMap);
            }
        }
    }

    private GrSettingsBool mSettingActive;

    /// <summary>
    /// A timer used to track how long the map has run.
    /// </summary>
    private float mTimer;

    /// <summary>
    /// A timer used to track how long the the app has been running.
    /// </summary>
    private float mTotalTimer;

    /// <summary>
    /// The time in seconds before reloading a new map.
    /// </summary>
    private readonly float kTimeInMap = 20.0f;

    /// <summary>
    /// The current map index.
    /// </summary>
    private int mMapIndex;

    /// <summary>
    /// The iteration count.
    /// </summary>
    private int mCurrentIteration;

    /// <summary>
    /// The maximum amount of memory used.
    /// </summary>
    private uint mMaxUsedMemoryBytes;

    /// <summary>
    /// The name of the current map.
    /// </summary>
    private string mCurrentMap;
}
