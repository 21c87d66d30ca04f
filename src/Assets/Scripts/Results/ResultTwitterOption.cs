/*
 * Results screen that asks whether to enable Twitter, opening only while no answer is recorded and
 * Twitter is not disabled. The popup reuses the Facebook option prefab. The answer is stored, and
 * a yes also sets the active flag and queues a status message built from the player's current
 * level.
 */
using System;
using UnityEngine;

public class ResultTwitterOption : ResultsScreenBase {
  
  private Result_ChallengeInfo mChallengePanel;
  private uint mStartingTrophyStatus;
  PopupConfirmation mPopUpConfirmation;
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

    // A disabled Twitter suppresses the screen even when no answer is recorded; open repeats this
    // check.
    if (GrSingleton<GrTwitter>.instance.twitterIsDisabled) {
      return false;
    }

    if (Main.instance.playerProfile.twitterOptionProvided == 0)
      return true;
    return false;
  }
  public override void initPreHunt() {
  }

  public override bool open() {

    if (GrSingleton<GrTwitter>.instance.twitterIsDisabled) { 
      return false;
    }
    createTwitterSelection();
    return base.open();
  }


  private void createTwitterSelection() {
    if (Main.instance.playerProfile.twitterOptionProvided == 0) {
      // Any earlier popup is destroyed so only one is live.
      if (mPopUpConfirmation != null) {
        mPopUpConfirmation.destroy();
        mPopUpConfirmation = null;
      }
      mPopUpConfirmation = PopupConfirmation.create("Core/Prefabs/PopupFacebookOption");
      mPopUpConfirmation.setAllText(GrUtils.getLocalizedString("core:twitter_title"),
                                GrUtils.getLocalizedString("core:twitter_Body"),
                                GrUtils.getLocalizedString("core:generic_yes"),
                                GrUtils.getLocalizedString("core:generic_no"));
      mPopUpConfirmation.setCallback(this.twitterSelection, string.Empty, string.Empty);
    }
  }

  private void twitterSelection(PopupResponse response, string identifier, string extraInfo) {
    // Marking the option as answered for either response keeps shouldOpen from returning true
    // again.
    Main.instance.playerProfile.setTwitterOption(1);
    if (response == PopupResponse.Yes) {
      Main.instance.playerProfile.setTwitterActive(1);
      string statusText = GrUtils.getLocalizedString("core:face_book_default_status");
      // The localized template gets the current level as its first format argument, so a level of
      // 5 fills {0} with 5 before the text is queued on GrTwitter.
      string statusMessage = string.Format(statusText, Main.instance.playerProfile.xpManager.currentLevel);
      GrSingleton<GrTwitter>.instance.messageQueue.Add(statusMessage);
    }else {
      Main.instance.playerProfile.setTwitterActive(0);
    }

    // The popup is destroyed before the screen reports itself dismissed.
    mPopUpConfirmation.destroy();
    mPopUpConfirmation = null;
    onDismissed();
  }
}
