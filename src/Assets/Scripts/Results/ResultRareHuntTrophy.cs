/*
 * Results screen shown after a finished rare hunt that has a trophy. initPreHunt records the
 * trophy's status before the hunt. shouldOpen decides whether to show and caches the unlit shader.
 * open instantiates the result prefab, builds the trophy with its title, progress and finish date,
 * switches it to the unlit shader on night levels, and shows the top bar with buttons disabled.
 * The next button dismisses the screen, and destroy hides the top bar and removes the prefab.
 */
using System;
using UnityEngine;

public class ResultRareHuntTrophy : ResultsScreenBase {

  private Result_ChallengeInfo mChallengePanel;
  private uint mStartingTrophyStatus;
  /// <summary>
  /// Cached by shouldOpen; open uses it on night levels, so shouldOpen must have returned true
  /// first.
  /// </summary>
  private Shader mUnlitTexture;

  /// <summary>
  /// Static, so shared by all instances of this screen.
  /// </summary>
  private static GameObject mObject = null;
  public override GameObject getObject() { return mObject; }

  public override void destroy() {
    GrSingleton<GrGui>.instance.topBar.active = false;
    if (mObject != null) {
      UnityEngine.Object.Destroy(mObject);
      mObject = null;
    }
  }

  public override bool shouldOpen() {
    GrInGameMission mission = Main.instance.playerProfile.currentMission;
    if (mission != null) {
      // All three must hold: a rare hunt mission, a named trophy, and the mission finished.
      if (mission.missionType == GrMissionManager.eMissionType.RareHunt &&
          string.IsNullOrEmpty(mission.mission.ruleProperties.rareMissionTrophy) == false &&
          mission.isFinished == true) {
        mUnlitTexture = Shader.Find("Unlit/Texture");

        return true;
      }
    }
    return false;
  }
  

  public override void initPreHunt() {
    // Read before the hunt so the results can compare against the status the trophy started with.
    GrMission rareHunt = Main.instance.playerProfile.missionManager.getRareHunt(0);
    if (rareHunt != null) {
      string trophyBaseName = rareHunt.ruleProperties.rareMissionTrophy;
      if (string.IsNullOrEmpty(trophyBaseName) == false) {
        mStartingTrophyStatus = Main.instance.playerProfile.trophyData.getTrophyStatus(trophyBaseName);
      }
    }
  }


  
  public override bool open() {
    mObject = UnityEngine.Object.Instantiate(Resources.Load("Core/Prefabs/ResultRareHunt")) as GameObject;
    if (mObject == null) {
      return false;
    }
    GuiStoreUtils.fixRenderCamera(mObject, null);
    mChallengePanel = mObject.GetComponent<Result_ChallengeInfo>();
    GrMission rareHunt = Main.instance.playerProfile.missionManager.getRareHunt(0);
    string trophyBaseName = rareHunt.ruleProperties.rareMissionTrophy;
    buttonSetup(mChallengePanel);
    Result_ChallengeInfo.ChallengeCompleteTransition trophyTransition = new Result_ChallengeInfo.ChallengeCompleteTransition();
    GameObject trophy = createTrophy(trophyBaseName,
                      mChallengePanel.getTrophyHandle(),
                      mStartingTrophyStatus, trophyTransition);

    GrLevelData currData = GrSingleton<GrLevelManager>.instance.getCurrentLevelData();
    // On night levels every renderer under the trophy is switched to the cached unlit shader.
    if (currData.isNightLevel) {
      setToUnlitShader(trophy);
    }

    mChallengePanel.setTrophyImmediate(trophyTransition);
    uint starting = mStartingTrophyStatus;
    TrophyData trophies = Main.instance.playerProfile.trophyData;

    // The top bar is shown with false passed for all three button flags, and the challenge group
    // change flag is cleared.
    GrSingleton<GrGui>.instance.topBar.active = true;
    GrSingleton<GrGui>.instance.topBar.enableButtons(false,false, false);
    GrSingleton<GrChallengeGroupManager>.instance.ChallengeGroupModified = false;
    return base.open();

  }

  private void setToUnlitShader(GameObject trophy) {
    Renderer [] renderer = trophy.GetComponentsInChildren<Renderer>();
    // Reading material gives each renderer its own material instance, so shared materials keep
    // their shader.
    for (int i = 0; i < renderer.Length; ++i) {
      renderer[i].material.shader = mUnlitTexture;
    }
  }

  private GameObject createTrophy(string trophyBaseName,
                                  Transform parent,
                                  uint status,
                                  Result_ChallengeInfo.ChallengeCompleteTransition transition) {

    TrophyData trophies = Main.instance.playerProfile.trophyData;
    // Returns null without a parent or trophy data, building nothing.
    if (parent != null &&
        trophies != null) {
      uint trophyStatus = trophies.getTrophyStatus(trophyBaseName);
      GameObject trophyObject = trophies.instantiateTrophy(trophyBaseName, parent, trophyStatus);
      // The trophy and its children are moved to the parent's layer so they match the panel they
      // sit in.
      GrUnity.setLayersRecursively(trophyObject.transform, parent.gameObject.layer);
      transition.trophy = trophyObject;
      setupTrophyText(trophyBaseName, trophyStatus, transition);
      return trophyObject;
    }
    return null;
  }
  private void setupTrophyText(string trophyBaseName, uint status, Result_ChallengeInfo.ChallengeCompleteTransition transition) {
    TrophyData trophies = Main.instance.playerProfile.trophyData;
    Trophy trophy = trophies.findTrophy(trophyBaseName);
    string title = trophy.displayTitle;
    transition.textDate = string.Empty;
    transition.textProgress = string.Empty;
    transition.textTitle = title;
    // Progress shows the localized completion title and date the finish time, overwriting the
    // blanks set just above.
    transition.textProgress = GrUtils.getLocalizedString("core:trophy_complete_title");
    transition.textDate = trophies.getTrophyFinishedTime(trophyBaseName);
  }

  private void buttonSetup(Result_ChallengeInfo challengePanel) {
    if (challengePanel != null) {
      if (challengePanel.nextButton != null) {
        UIButton button = challengePanel.nextButton;
        button.setDelegate(this.onDismissedDefault, string.Empty);
      }
    }
  }
}
