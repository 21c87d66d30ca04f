/*
 * Drives the in-game pause menu by wrapping a PauseMenu_MainGUIO component on a root object that
 * is either passed in or loaded from a prefab. The constructor wires the component's action and
 * close callbacks, sets the title and enters pause. Sub-screens (options, challenges with trophy,
 * and the exit confirmation popup) are torn down together by destroyAllSub before another is
 * opened. The owner's continue and exit delegates are called only from the close callback.
 */
using System;
using UnityEngine;

public class PauseMenu {
  public delegate void OnButtonPress();
  /// <summary>
  /// Set by the owner; onMenuClosed calls it when the menu closes with Continue, and onPressExit
  /// when it closes with Exit.
  /// </summary>
  public OnButtonPress onPressContinue;
  public OnButtonPress onPressExit;
  private GameObject mRootGameObject;
  private PauseMenu_MainGUIO mMenu;
  private UIButton mExitButton;
  private GameObject mTrophy;
  private PopupConfirmation mPopup;

  public PauseMenu(GameObject preInstantiatedMenu) {
    if (preInstantiatedMenu == null) {
      // Without a supplied object the root is loaded from Resources and instantiated; whichever
      // root is used must carry a PauseMenu_MainGUIO.
      mRootGameObject = UnityEngine.Object.Instantiate(Resources.Load("Core/Prefabs/PauseRoot")) as GameObject;
    } else {
      mRootGameObject = preInstantiatedMenu;
    }
    mMenu = mRootGameObject.GetComponent<PauseMenu_MainGUIO>();
    initialSetup();
  }

  public bool isOptionScreen() { 
    return mMenu.isOptionScreen();
  }
  public bool isBackKeyHandled() {
    return mMenu.isBackKeyHandled();
  }
  public bool isPopupBusy() {
    return !(mPopup == null);
  }
  
  public void dismissPopup() {
    if (mPopup != null) {
      PopupConfirmation.destroyAndNull(ref mPopup);
      mPopup = null;
    }
  }
  public void destroy() {
    if (mTrophy != null) {
      UnityEngine.Object.Destroy(mTrophy);
      mTrophy = null;
    }
    if (mRootGameObject != null) {
      UnityEngine.Object.Destroy(mRootGameObject);
      mRootGameObject = null;
    }
    destroyAllSub();
  }
  protected void initialSetup() {
    // With no menu component the callbacks stay unwired and the menu is not put into pause.
    if (mMenu == null)
      return;
    mMenu.onMenuClosed = this.onMenuClosed;
    mMenu.onMenuAction = this.onMenuAction;
    setupButtons();
    mMenu.setTitle(GrUtils.getLocalizedString("core:paused"));
    mMenu.enterPause();
  }

  protected void setupButtons() {
    // The third entry of the button list is treated as the exit button; with fewer than three
    // entries mExitButton stays null and no relabelling happens.
    if (mMenu.buttonList.Length >= 3) {
      mExitButton = mMenu.buttonList[2];
      if (Globals.sGameMode == Globals.EGameMode.Tutorial) {
        // disble the exit button if it is the tutorial
        mExitButton.enabled = false;
      }
    }

    GrInGameMission mission = Main.instance.playerProfile.currentMission;
    if (mission != null) {
      if (mExitButton != null) {
        // Free hunts label the button as finish, every other mission type as exit.
        if (mission.missionType == GrMissionManager.eMissionType.FreeHunt) {
          mExitButton.Text = GrSingleton<GrLocalizationManager>.instance.localize("core:generic_finish");
        }else {
          mExitButton.Text = GrSingleton<GrLocalizationManager>.instance.localize("core:generic_exit");
        }
      }
    }
  }

	
	protected void onMenuAction(PauseMenu_MainGUIO.EAction currentAction, 
    PauseMenu_MainGUIO.EAction previousAction) {

    switch (currentAction) {
      case PauseMenu_MainGUIO.EAction.Challenges:
        // Challenges acts as a toggle: with no panel open it opens the challenge and trophy
        // screens, otherwise it only closes every sub-screen.
        if (mMenu.challengePanel == null) {
          destroyAllSub();
          setupChallengeScreen();
          setupTrophyScreen();
        }
        else {
          destroyAllSub();
        }
        break;
      case PauseMenu_MainGUIO.EAction.Options:
        destroyAllSub();
        setupOptionScreen();
        break;
      case PauseMenu_MainGUIO.EAction.Exit:
        // Exit does not close the menu at once; it asks for confirmation first.
        createExitConfirmation();
        break;
      case PauseMenu_MainGUIO.EAction.MoreGames:
        Main.instance.playHaven.onMoreGames(string.Empty);
        break;
      case PauseMenu_MainGUIO.EAction.Continue:
        // Sub-screens are removed before closing so none outlive the menu.
        destroyAllSub();
        mMenu.closeMenu();
        break;
    }
  }
  protected void onMenuClosed(PauseMenu_MainGUIO.EAction currentAction, 
    PauseMenu_MainGUIO.EAction previousAction) {
    // Sub-screens are cleared on every close, whatever the action.
    destroyAllSub();
    if (currentAction == PauseMenu_MainGUIO.EAction.Continue && onPressContinue != null) {
      onPressContinue();
    }
    if (currentAction == PauseMenu_MainGUIO.EAction.Exit && onPressExit != null) {
      onPressExit();
    }
  }

  protected void processPreviousAction(PauseMenu_MainGUIO.EAction previousAction) {
    // Only the screens tied to the previous action are removed; other actions need nothing.
    switch (previousAction) {
      case PauseMenu_MainGUIO.EAction.Challenges:
        destroyChallengeScreen();
        destroyTrophyScreen();
        break;
      case PauseMenu_MainGUIO.EAction.Options:
        destroyOptionScreen();
        break;
    }
  }
  /// <summary>
  /// Every teardown is called whether or not its screen is open, so this can run before opening any
  /// screen.
  /// </summary>
  protected void destroyAllSub() {
    PopupConfirmation.destroyAndNull(ref mPopup);
    destroyOptionScreen();
    destroyTrophyScreen();
    destroyChallengeScreen();
  }

  protected void OnClickButton(UIButton button, string param) {
    // Stores the pressed button's name in the shared GrOnScreenButtonInfo.
    GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = button.name;
  }


  protected void createExitConfirmation() {
    destroyAllSub();
    PopupConfirmation.destroyAndNull(ref mPopup);
    // The popup answers through responseExitConfirmation; its body text differs in Stampede mode
    // and the title is left empty.
    mPopup = PopupConfirmation.create();
    mPopup.setCallback(this.responseExitConfirmation, null, null);
    if (Globals.sGameMode == Globals.EGameMode.Stampede) {
      mPopup.setBody(GrUtils.getLocalizedString("core:exit_confirm_stampede"));
    }
    else {
      mPopup.setBody(GrUtils.getLocalizedString("core:exit_confirm"));
    }
    mPopup.setYes(GrUtils.getLocalizedString("core:generic_yes"));
    mPopup.setNo(GrUtils.getLocalizedString("core:generic_no"));
    mPopup.setTitle(string.Empty);
  }

  protected void responseExitConfirmation(PopupResponse response, 
    string identifer, string extraInfo) {
    // The popup is removed on any answer; only a positive one clears sub-screens and closes the
    // menu.
    PopupConfirmation.destroyAndNull(ref mPopup);
    if (response == true) {
      destroyAllSub();
      mMenu.closeMenu();
    }

  }

  protected void setupOptionScreen() {
    Lodge_MainGUIO.onLoadFlag = 1;
    Option_Menu options = mMenu.createOptionScreen();
  }
  public void destroyOptionScreen() {
    mMenu.destroyOptionScreen();
  }

  protected void setupChallengeScreen() {
    // Nothing is built when no challenge group manager exists; otherwise the panel is filled with
    // the active merits.
    if (GrSingleton<GrChallengeGroupManager>.exists() == false) {
      return;
    }
    ChallengePanel challengePanel = mMenu.createChallengeScreen();
    if (challengePanel != null) {
      challengePanel.autoSetup(GrSingleton<GrChallengeGroupManager>.instance.getActiveMerits());
    }
  }
  protected void destroyChallengeScreen() {
    mMenu.destroyChallengeScreen();
  }

  protected void setupTrophyScreen() {
    // Profile, manager and current challenge group must all exist or no trophy screen is built.
    if (Main.instance.playerProfile == null || GrSingleton<GrChallengeGroupManager>.exists() == false) {
      return;
    }
    GrChallengeGroup currGroup = GrSingleton<GrChallengeGroupManager>.instance.getCurrentChallengeGroup();
    if (currGroup == null) {
      return;
    }
    GrChallengeGroupData currData = currGroup.Data;
    Trophy_info trophyInfo = mMenu.createTrophyScreen();
    TrophyData trophies = Main.instance.playerProfile.trophyData;
    if (trophyInfo != null && trophies != null) {
      string trophyName = currData.TrophyName;
      // The trophy model is instantiated under the screen's trophy handle.
      GameObject refreshTrophy = Main.instance.playerProfile.trophyData.instantiateTrophy(trophyName, 
        trophyInfo.trophyHandle.transform);
      if (refreshTrophy != null) { 
        trophyInfo.setTrophyObject(refreshTrophy);
        GrUnity.setLayerRecursively(refreshTrophy, 8, false);
      }
      // Date and percentage are blanked; the title falls back to the group name when the trophy
      // has no display title.
      trophyInfo.setTextForDate(string.Empty);
      trophyInfo.setTextForPercentage(string.Empty);
      Trophy trophy = trophies.findTrophy(currData.TrophyName);
      string title = trophy.displayTitle;
      if (string.IsNullOrEmpty(title)) {
        title = currData.GroupName;
      }
      trophyInfo.setTextForTitle(title);
    }
  }
  protected void destroyTrophyScreen() {
    mMenu.destroyTrophyScreen();
  }
}
