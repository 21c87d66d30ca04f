/*
 * Results screen that asks whether to link Facebook, opening only while the profile has no
 * recorded answer. The popup's answer is stored and sets the active flag. A yes logs in when no
 * user is signed in, a no logs out, and then the screen reports itself dismissed.
 */
using System;
using UnityEngine;

public class ResultFacebookOption : ResultsScreenBase {

  private Result_ChallengeInfo mChallengePanel;
  private uint mStartingTrophyStatus;
  PopupConfirmation mPopUpConfirmation;

  /// <summary>
  /// Static and shared by all instances; destroy removes it if set and always hides the top bar.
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
    if (Main.instance.playerProfile.faceBookOptionProvided == 0)
      return true;
    return false;
  }


  public override void initPreHunt() {
  }

  public override bool open() {
    createFacebookSelection();
    return base.open();
  }
  /** Facebook **/


  public void createFacebookSelection() {
    if (Main.instance.playerProfile.faceBookOptionProvided == 0) {
      // Any earlier popup is destroyed so only one is live.
      if (mPopUpConfirmation != null) {
        mPopUpConfirmation.destroy();
        mPopUpConfirmation = null;
      }
      mPopUpConfirmation = PopupConfirmation.create("Core/Prefabs/PopupFacebookOption");
      mPopUpConfirmation.setAllText(GrUtils.getLocalizedString("core:face_book_title"),
                                GrUtils.getLocalizedString("core:face_book_Body_android"),
                                GrUtils.getLocalizedString("core:generic_yes"),
                                GrUtils.getLocalizedString("core:generic_no"));
      mPopUpConfirmation.setCallback(this.facebookSelection, string.Empty, string.Empty);
    }
  }

  private void facebookSelection(PopupResponse response, string identifier, string extraInfo) {
    // Recording that an answer was given, whatever it was, stops shouldOpen from returning true
    // again.
    Main.instance.playerProfile.setFaceBookOption(1);
    if (response == PopupResponse.Yes) {
      Main.instance.playerProfile.setFaceBookActive(1);

      string statusText = GrUtils.getLocalizedString("core:face_book_default_status");
      string statusMessage = string.Format(statusText, Main.instance.playerProfile.xpManager.currentLevel);
      if (!GrSingleton<GrFaceBook>.instance.getUserSignedIn()) {
        // Login is requested with an empty string array, and only when no user is signed in.
        Zenmetor.Plugins.ASocial.Facebook.Login(new string[0]);
      }
    } else {
      Main.instance.playerProfile.setFaceBookActive(0);
      Zenmetor.Plugins.ASocial.Facebook.Logout();
    }
    
    mPopUpConfirmation.destroy();
    mPopUpConfirmation = null;
    onDismissed();
  }
  
}
