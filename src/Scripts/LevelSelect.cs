/*
 * Fills a scroll list with one button for each level flagged for level select, and each button
 * loads that level's scene. Start discards any mission left on the profile. Update retries the
 * fill each frame until at least one button is added, then selects the first item on every frame.
 */
using UnityEngine;

public class LevelSelect : MonoBehaviour 
{
	public UIScrollList list = null;

	bool mPopulatedList = false;
	
	// Use this for initialization
	void Start () 
	{
		// Destroys and clears any leftover mission so that a level is always entered without one.
		if(Main.instance != null && Main.instance.playerProfile != null && Main.instance.playerProfile.currentMission != null)
		{
			Main.instance.playerProfile.currentMission.destroy();
			Main.instance.playerProfile.currentMission = null;
		}
		mPopulatedList = false;
	}

	// Update is called once per frame
	void Update () 
	{
		// Repeats each frame until the button prefab is available and at least one level
		// qualifies.
		if(!mPopulatedList)
		{
			GameObject defaultListButton = GrGuiController.getListButtonPrefab();
			if(defaultListButton != null)
			{
				// Dynamically generate regions.
				GrLevelManager levelManager = GrSingleton<GrLevelManager>.instance;
				System.Collections.Generic.List<GrLevelData> levelList = levelManager.getLevelList();
				foreach(GrLevelData levelData in levelList)
				{
					if(!levelData.inLevelSelect())
						continue;

					string regionText = levelData.getDisplayName();

					//Add button with text
					UIListItem newRegionButton = (UIListItem)list.CreateItem(defaultListButton, regionText);
					newRegionButton.text = regionText;
					// Passes the level's internal name, not its display text, to loadScene.
					newRegionButton.setDelegate(loadScene, levelData.getName());
					mPopulatedList = true;
				}
			}
		}

		if(mPopulatedList)
		{
			list.SetSelectedItem(0);
		}
	}
	
	/// <summary>
	/// Pauses any active tutorial, hides its reticle and resets its messages before the scene
	/// changes.
	/// </summary>
	public void loadScene(UIButton button, string sceneName)
	{
		Main main = Main.instance;
		if(GrSingleton<GrTutorialManager>.instance.active)
		{
			GrSingleton<GrTutorialManager>.instance.PauseTutorialSystem = true;
			GrSingleton<GrTutorialManager>.instance.CurrentTutorial.showReticle(false, "");
			GrSingleton<GrTutorialMessageSystem>.instance.resetTutorialMessageSystem();
		}
		main.loadScene(sceneName);
	}
}
