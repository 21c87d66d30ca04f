using UnityEngine;

/// <summary>
/// GameMode provides the framework for states like Adventure, FrontEnd, WorldMap...
/// New game modes should derive from this class and implement all it's functions.
///
/// The update, lateUpdate, processInput, render2d, render3d functions are run when the state is set as the MainLoop's currentMode.
/// 
/// To initialize and free any memory or gameobjects when switching states
/// to keep memory foot print low, implement destroy and isPreloadComplete.
/// </summary>
public class GameMode
{
	/// <summary>
	/// isPreloadComplete gets called before the game mode gets set as the current mode... set to false to stall the main menu
	/// Game Modes will use this to delay state transitions for loading, etc.
	/// </summary>
	/// <returns><c>true</c>, if preload complete was ised, <c>false</c> otherwise.</returns>
	public virtual bool isPreloadComplete()
	{
		// Returning true lets a mode with nothing to load become current at once. An override
		// returns false until its loading is done.
		return true;
	}

	/// <summary>
	/// Implement to free all memory associated with GameMode.
	/// destroy is self-contained, no further frees happen in MainLoop/GameMode
	/// </summary>
	public virtual void destroy()
	{
	}

	/// <summary>
	/// Update the specified deltaTime.
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	public virtual void update( float deltaTime ) {}

	/// <summary>
	/// Late the update.
	/// </summary>
	public virtual void lateUpdate() {}

	/// <summary>
	/// Should process input everything in global touches, gui menus and in-game gestures
	/// </summary>
	/// <returns><c>true</c>, if input was processed, <c>false</c> otherwise.</returns>
	public virtual bool processInput()
	{
		// The base mode handles no input but still reports it as processed. Overrides decide what
		// false means for their own mode.
		return true;
	}
	
	/// <summary>
	/// Implement to render the 2D Gui camera.
	/// Other functions are optional.
	/// </summary>
	public virtual void render2d() {}

	/// <summary>
	/// Implement to render 3D scene.
	/// </summary>
	public virtual void render3d() {}

	/// <summary>
	/// Toggles the hud.
	/// If your game mode uses a 2D hud, use this function to toggle it's visibility (ie, anim out and set inactive)
	/// </summary>
	public virtual void toggleHud() {}

	/// <summary>
	/// Implement to get a trigger when all the pertinant assets have been loaded in from cache.
	/// </summary>
	public virtual void onAllAssetsLoaded() {}
 	
	/// <summary>
	/// Implement this to get a trigger when application enters foreground
	/// </summary>
	public virtual void onApplicationEnterForeground() {}

	/// <summary>
	/// Implement so that when the torn on mobile devices and it resumes that it quits the current game mode.  Mainly used in test game mode, where you
	/// go to your own mission during the application resuming process.
	/// </summary>
	public virtual void quitGameMode() {}

	/// <summary>
	/// isPopupBusy just returns false by default, need to override it for BIG features, such as multiplayer search with popups concurrently running during adventures.
	/// </summary>
	/// <returns><c>true</c>, if popup busy was ised, <c>false</c> otherwise.</returns>
	public virtual bool isPopupBusy()
	{
		// A base mode never reports a popup in progress, which matches the empty dismissPopup
		// default. A mode that overrides one of the pair should override both.
		return false;
	}

	/// <summary>
	/// dismissPopup -- supports isPopupBusy, default, does nothing
	/// </summary>
	public virtual void dismissPopup()
	{
	}
}
