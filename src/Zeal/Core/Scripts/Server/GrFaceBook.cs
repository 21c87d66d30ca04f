/*
 * Singleton that handles Facebook sharing. It builds photo captions and caption popups, posts a
 * captured screenshot after a delay, and sends queued status messages one at a time on a timer.
 * Sign-in, photo, status, daily-limit and session callbacks come from FacebookManager events,
 * which are subscribed on Android only. They set flags such as mPhotoAvailable, mLogInFailed and
 * mPauseMessagePostingSystem, which the popup handlers and update read. A photo goes through
 * createCaptionString, then createCaptionSelection, then captionSelection, which either signs in
 * (onSignIn then posts) or posts directly through PostPhoto. messageQueue is filled by
 * facebookSelection and by outside callers, and update drains it only in FrontEnd or Lodge mode.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

using debug = UnityEngine.Debug;
using SynergyIntegration;

public class GrFaceBook : GrSingleton<GrFaceBook>
{
    /// <summary>
    /// Handed to createCaptionSelection and invoked at most once, with true from onPhotoPosted or
    /// false from cancelPhoto, then cleared.
    /// </summary>
    public delegate void OnPhotoResult(bool success);
	/// <summary>
	/// Exposed through maxQueueSize; nothing here enforces it, so callers check it before adding to
	/// messageQueue.
	/// </summary>
	const int mMaxMessageQueueSize = 10;
    private string mFaceBookCaption;
    private GameObject mOnScreenKeyBoard;
    private GrOnScreenKeyBoard mKeyBoardScript;
    private bool mPhotoAvailable;
    private bool mStatusAvailable;
    private PopupConfirmation mPopUp = null;
    private PopupConfirmation mPopUpConfirmation = null;
    private PopupConfirmation mPopUpInvalidSession = null;
    private PopupConfirmation mFaceBookOptionProvided = null;
    private bool mPhotoFrameDestroyed;
    private string mStatus;
    /// <summary>
    /// First-in, first-out: index 0 is the next message update hands to postStatus.
    /// </summary>
    private List<string> mMessageQueue;
    private string mPlayerName;
    private bool mLogInFailed = false;
    private PopupConfirmation mConnectingPopup = null;
    private MainGame.eState mPrevState = MainGame.eState.Running;

	/// <summary>
	/// Set by the daily-limit, failed sign-in and invalid-session handlers and cleared only by
	/// onSignIn; while set, update neither advances its timer nor posts, and postStatus returns at
	/// once.
	/// </summary>
	bool mPauseMessagePostingSystem = false;

	OnPhotoResult mOnPhotoResult = null;

    public GrFaceBook()
    {
        mFaceBookCaption = string.Empty;
        // The keyboard object is created once, kept across scene loads and hidden until
        // showKeyBoard activates it.
        mOnScreenKeyBoard = UnityEngine.Object.Instantiate(Resources.Load("Core/Prefabs/OnScreenKeyBoard")) as GameObject;
        GameObject.DontDestroyOnLoad(mOnScreenKeyBoard);
        mOnScreenKeyBoard.SetActiveRecursively(false);

        // Subscribed only on Android; on other platforms none of these handlers are wired here, so
        // flags they set keep their defaults.
        if (Application.platform == RuntimePlatform.Android)
        {
            FacebookManager.photoPosted += onPhotoPosted;
            FacebookManager.playerSignIn += onSignIn;
            FacebookManager.logInFailed += onSignInFailed;
            FacebookManager.statusPosted += onStatusPosted;
            FacebookManager.crossDailyPostingLimit += onCrossDailyLimit;
            FacebookManager.invalidSession += onInvalidSession;
        }

        if (GrGuiController.exists())
        {
            GrGuiController guiController = GrGuiController.instance;
            if (guiController != null)
            {
                guiController.registerCallback(GrGuiController.eCallback.ExitFaceBook, onPressFaceBookExitButton);
            }
        }
        mPhotoAvailable = false;
        mStatusAvailable = false;
        // Default name used in captions until onSignIn receives a non-empty name.
        mPlayerName = "I";
        mMessageQueue = new List<string>();
        // Starting at float.MaxValue makes the first queued message eligible on the first update
        // instead of after a full interval.
        mCurrentTime = float.MaxValue;
		// The setting is in minutes; update multiplies it by 60 to compare against accumulated
		// seconds.
		mTargetTimeInMinutes = Main.instance.settings.getFloat("facebookintervalforposting");
    
        FacebookBinding.init();
    }

    /// <summary>
    /// Mirrors the Android subscriptions made in the constructor.
    /// </summary>
    ~GrFaceBook()
    {
        if ( Application.platform == RuntimePlatform.Android )
        {
            FacebookManager.photoPosted -= onPhotoPosted;
            FacebookManager.playerSignIn -= onSignIn;
            FacebookManager.statusPosted -= onStatusPosted;
            FacebookManager.invalidSession -= onInvalidSession;
            FacebookManager.logInFailed -= onSignInFailed;
            FacebookManager.crossDailyPostingLimit -= onCrossDailyLimit;
        }
    }

    void onPressFaceBookExitButton(string argument)
    {
        // Dereferences mPopUp without a check, so this callback relies on the caption popup still
        // existing when the exit button is pressed.
        mPopUp.destroy();
        mPopUp = null;
    }

	/// <summary>
	/// Seconds accumulated from update deltas; reset to 0 after each post attempt.
	/// </summary>
	float mCurrentTime = float.MaxValue;
	GrSettingsFloat mTargetTimeInMinutes;

	public void update(float delta)
	{
		if (!mPauseMessagePostingSystem)
		{
			mCurrentTime += delta;
			{
				// Example: a setting of 30 needs more than 1800 accumulated seconds before the
				// head message is posted.
				if (mMessageQueue.Count > 0 &&  mCurrentTime > mTargetTimeInMinutes.value * 60.0f)
				{
					// Outside FrontEnd and Lodge the timer keeps running, so an overdue message
					// goes out on the first update after the player returns.
					if (Globals.sGameMode == Globals.EGameMode.FrontEnd || Globals.sGameMode == Globals.EGameMode.Lodge)
					{	
						postStatus(mMessageQueue[0]);
						// On Android the head is removed only when onStatusPosted fires; elsewhere
						// it is removed right away.
						if ( Application.platform != RuntimePlatform.Android )
						{
							mMessageQueue.RemoveAt(0);
						}
						// Reset even when postStatus did nothing, for example when the profile has
						// Facebook turned off.
						mCurrentTime = 0.0f;
					}
				}
			}
		}
	}

    public void signInUser()
	{
        // Logs in with an empty permission list.
        Glu.Plugins.ASocial.Facebook.Login(new string[0]);
    }

    public void reauthorizeUser()
    {
        Glu.Plugins.ASocial.Facebook.ExtendAccess();
    }

    public bool getUserSignedIn()
    {
        return Glu.Plugins.ASocial.Facebook.IsLoggedIn();
    }

    /// <summary>
    /// Makes the same call as getUserSignedIn.
    /// </summary>
    public bool getValidityOfSession()
    {
        return Glu.Plugins.ASocial.Facebook.IsLoggedIn();
    }

    public void postPhotoToFaceBook()
    {
		// The caption is captured now; the frame teardown and flag resets below run before the
		// coroutine actually posts.
		Main.instance.StartCoroutine(PostPhoto(mFaceBookCaption));
        destroyPhotoFrame();
        mPhotoAvailable = false;
        mLogInFailed = false;
    }

    IEnumerator PostPhoto(string caption)
    {
		// The post request is issued at least four seconds after postPhotoToFaceBook is called.
		yield return new WaitForSeconds(4f);

		string path = Path.Combine( Application.persistentDataPath, "ScreenCaptured.png" );

        Glu.Plugins.ASocial.Facebook.PostPhoto(path, caption);
		// Removes the connecting popup and caption popup once the post request has been made.
		GrSingleton<GrFaceBook>.instance.clearPopups();
    }

    public void cancelPhoto()
    {
		// Cleared after firing so a later onPhotoPosted cannot report the same photo again.
		if (mOnPhotoResult != null)
		{
			mOnPhotoResult(false);
            mOnPhotoResult = null;
		}
        disableOnScreenKeyBoard();
    }

    public void destroyPhotoFrame()
    {
        // createCaptionSelection and createCaptionSelectionAndroid reset this flag, so teardown
        // runs once per caption session.
        if (!mPhotoFrameDestroyed)
        {
            GrCamera camera = GrSingleton<GrCameraManager>.instance.getActive();
            ScreenCapture captureScript = camera.cameraObject.GetComponent<ScreenCapture>();
            if (captureScript != null)
            {
                captureScript.destroy();
            }
            mOnScreenKeyBoard.SetActiveRecursively(false);
            mPhotoFrameDestroyed = true;
        }
    }
	
    /// <summary>
    /// Same popup setup as createCaptionSelection, but it stores neither a file path nor a result
    /// callback.
    /// </summary>
    public void createCaptionSelectionAndroid()
    {
		// Any earlier caption popup is destroyed first, so only one exists at a time.
		if (mPopUp != null)
		{
			mPopUp.destroy();
			mPopUp=null;
		}
        mPopUp = PopupConfirmation.create("Core/Prefabs/PopupFacebook");
        mPopUp.setAllText(GrUtils.getLocalizedString("core:caption_title"), mFaceBookCaption, GrUtils.getLocalizedString("core:generic_yes"), GrUtils.getLocalizedString("core:generic_no"));
        mPopUp.setCallback(captionSelection, string.Empty, string.Empty);
		mPopUp.mGUI.isPersistent = true; 
        // Lets onSignIn post the photo once a sign-in started from captionSelection completes.
        mPhotoAvailable = true;
        mPhotoFrameDestroyed = false;
    }
	
	private string mPhotoFilePath;

    public void createCaptionSelection( string photoFilePath, OnPhotoResult onPhotoResult )
    {
		if (mPopUp != null)
		{
			mPopUp.destroy();
			mPopUp=null;
		}
		
		// Stored for later callers; PostPhoto reads a fixed file name instead.
		mPhotoFilePath = photoFilePath;

		mOnPhotoResult = onPhotoResult;
		
        mPopUp = PopupConfirmation.create("Core/Prefabs/PopupFacebook");
        mPopUp.setAllText(GrUtils.getLocalizedString("core:caption_title"), mFaceBookCaption, GrUtils.getLocalizedString("core:generic_yes"), GrUtils.getLocalizedString("core:generic_no"));
        mPopUp.setCallback(captionSelection, string.Empty, string.Empty);

        mPopUp.mGUI.isPersistent = true;
        mPhotoAvailable = true;
        mPhotoFrameDestroyed = false;
    }

    /// <summary>
    /// Yes with a signed-in user shows a connecting popup and posts. Yes without a session signs in
    /// on Android and the Windows editor, and posts directly elsewhere. No opens the caption
    /// keyboard on those two platforms and posts elsewhere.
    /// </summary>
    void captionSelection(PopupResponse response, string identifier,string extraInfo)
    {
        if (response)
        {
            if (getUserSignedIn() || getValidityOfSession())
            {
                if (!getUserSignedIn())
                {
                    signInUser();
                }
                else
                {
                    // This popup has no buttons and is removed by clearPopups after PostPhoto
                    // runs.
                    mConnectingPopup = PopupConfirmation.create();
                    mConnectingPopup.setAllText(string.Empty, GrUtils.getLocalizedString("core:post_to_facebook"), null, null);
                    postPhotoToFaceBook();
                    mPopUp.destroy();
                    mPopUp=null;
                }
            }
            else if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) 
            {
                signInUser();
            }
            else
            {
                postPhotoToFaceBook();
                mPopUp.destroy();
                mPopUp=null;
            }
        }
        else
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {	
                showKeyBoard();
            }
            else
            {
                postPhotoToFaceBook();
            }
        }
    }

    /// <summary>
    /// Uses only animal[0]; the array must be non-empty, and displayName must be non-empty for
    /// Substring(0, 1).
    /// </summary>
    public void createCaptionString(GrAnimal[] animal)
    {
        Vector3 camPos = GrSingleton<GrCameraManager>.instance.getActive().getTransform().position;
		
		// Distance from me, to KILL location
		float distanceCameraToKill = (animal[0].lastHitPosition - camPos).magnitude;
		
        // Convert distance to "yards"
        float distanceToKill = distanceCameraToKill * 1.09361329834f;
        string animalArticle = "a";
        string vowel = animal[0].data.displayName.Substring(0, 1).ToLower();
        // The article comes from the first letter only, so "Moose" gets "a" and "Elk" gets "an".
        if (vowel == "a" || vowel == "e" || vowel == "i" || vowel == "o" || vowel == "u")
        {
            animalArticle = "an";
        }

        // Outside MainGame the caption is left as it was.
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
		if (mainGame != null)
		{
	        GrGun gun = mainGame.getActiveGun();
			// Arguments in order: article, animal name, precision, distance rounded up and gun
			// name; e.g. 100 units becomes 109.36 yards, shown as 110.
			mFaceBookCaption = string.Format(GrUtils.getLocalizedString("core:facebook_caption"), animalArticle, animal[0].data.displayName, animal[0].getCurrentPrecision(Main.instance.playerProfile.currentMission, animal[0].precisionList), Mathf.Ceil( distanceToKill ), gun.getData().DisplayName);
		}
    }

    public string FaceBookCaption
    {
        get
        {
            return mFaceBookCaption;
        }
        set
        {
            mFaceBookCaption = value;
        }
    }
    
    public void showKeyBoard()
    {
        if (mOnScreenKeyBoard != null)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // Only on Android: the keyboard is shown and seeded with the current caption.
                mOnScreenKeyBoard.SetActiveRecursively(true);
                mKeyBoardScript = mOnScreenKeyBoard.GetComponent<GrOnScreenKeyBoard>();
                if (mKeyBoardScript != null)
                {
                    mKeyBoardScript.defaultText = mFaceBookCaption;
                    mKeyBoardScript.initialize();
                }
            }
        }
    }

    public void onCrossDailyLimit(string output)
    {
		// Pauses queued posting until the next successful sign-in, and is logged as a deauthorize
		// event.
		mPauseMessagePostingSystem=true;
		Main.instance.flurry.logEvent (GrFlurry.eEvent.FacebookDeauthorize, "core:facebook_dailylimit_crossed");
    }

    public void onSignInFailed(string output)
    {
		// A failed sign-in also turns Facebook off in the player profile, so postStatus stops
		// trying to sign in.
		mPauseMessagePostingSystem=true;
        Main.instance.playerProfile.setFaceBookActive(0);
        mLogInFailed = true;
		Main.instance.flurry.logEvent (GrFlurry.eEvent.FacebookDeauthorize, "core:facebook_deauthorize");
    }

    public void onSignIn(string output)
    {
		// A successful sign-in is the only place that resumes the queue.
		mPauseMessagePostingSystem = false;
		Main.instance.flurry.logEvent (GrFlurry.eEvent.FacebookAuthorize, "core:facebook_authorize");
        if (!string.IsNullOrEmpty(output))
        {
            mPlayerName = output;
        }
        mLogInFailed = false;
        // A photo left pending by captionSelection is posted now; otherwise the capture frame is
        // torn down.
        if (mPhotoAvailable)
        {
            postPhotoToFaceBook();
        }
        else
        {
            destroyPhotoFrame();
        }
    }

    public void onPhotoPosted(string output)
    {
        mPhotoAvailable = false;
		if (mOnPhotoResult != null)
		{
			mOnPhotoResult(true);
			mOnPhotoResult = null;
		}
    }
    
    public void postStatus(string status)
    {
		if (mPauseMessagePostingSystem)
			return;
        {
            if (!string.IsNullOrEmpty(status))
            {
                // Beyond checking that the text is non-empty, this method only deals with sign-in:
                // it clears mLogInFailed if signed in, or starts a sign-in if not, and only for
                // profiles with Facebook active.
                if (Main.instance.playerProfile.faceBookActive == 1)
                {
                    if (getUserSignedIn())
                    {
                        mLogInFailed = false;
                    }
                    else
                    {
                        signInUser();
                    }
                }
            }
        }
    }

    private void onStatusPosted(string output)
    {
        // Android counterpart of the immediate removal in update: the head is dropped only after
        // the post is confirmed.
        mStatusAvailable = false;
        if (mMessageQueue.Count>0)
        {
            mMessageQueue.RemoveAt(0);
        }
    }

    /// <summary>
    /// Returns the live list, so callers add to the queue directly.
    /// </summary>
    public List<string> messageQueue
    {
        get
        {
            return mMessageQueue;
        }
    }

    public string playerName
    {
        get
        {
            return mPlayerName;
        }
        set
        {
            mPlayerName = value;
        }
    }

    public bool PhotoAvailable
    {
        get
        {
            return mPhotoAvailable;
        }
        set
        {
            mPhotoAvailable = value;
        }
    }

    public bool statusAvailable
    {
        get
        {
            return mStatusAvailable;
        }
        set
        {
            mStatusAvailable = value;
            debug.Log("Status is"+mStatusAvailable);
        }
    }
  
    public void createFacebookSelection()
    {
        // The question is asked only until the profile records an answer; facebookSelection sets
        // that flag whatever the response.
        if (Main.instance.playerProfile.faceBookOptionProvided == 0)
        {
            if (mFaceBookOptionProvided != null)
            {
                mFaceBookOptionProvided.destroy();
                mFaceBookOptionProvided = null;
            }
            mFaceBookOptionProvided = PopupConfirmation.create("Core/Prefabs/PopupFacebookOption");
            mFaceBookOptionProvided.setAllText(GrUtils.getLocalizedString("core:face_book_title"), GrUtils.getLocalizedString("core:face_book_Body_android"), GrUtils.getLocalizedString("core:generic_yes"), GrUtils.getLocalizedString("core:generic_no"));
            mFaceBookOptionProvided.setCallback(facebookSelection, string.Empty, string.Empty);
			// Hidden here and handed to GrPopUpQueue, which controls when it appears.
			mFaceBookOptionProvided.gameObject.SetActiveRecursively(false);
			GrSingleton<GrPopUpQueue>.instance.addPopUpToQueue( mFaceBookOptionProvided );
        }
    }

    void facebookSelection(PopupResponse response, string identifier, string extraInfo)
    {
        Main.instance.playerProfile.setFaceBookOption(1);
        if (response == PopupResponse.Yes)
        {
            Main.instance.playerProfile.setFaceBookActive(1);
            string captionText = GrUtils.getLocalizedString("core:face_book_default_status");
			// On yes, a default status formatted with the current level is queued for update to
			// post.
			string captionString = string.Format (captionText,
		                                     	Main.instance.playerProfile.xpManager.currentLevel);
            mMessageQueue.Add(captionString);
        }
        else
        {
            Main.instance.playerProfile.setFaceBookActive(0);
        }
        // Released through GrPopUpQueue, which it was added to.
        GrSingleton<GrPopUpQueue>.instance.destoryPopUp(mFaceBookOptionProvided);
    }

    public void onApplicationEnterForeground()
    {
        if (Main.instance.playerProfile.faceBookActive == 1 )
        {
			// Access is extended only when Facebook is active in the profile and a network is
			// reachable.
			if ( Application.internetReachability != NetworkReachability.NotReachable )
			{
            	Glu.Plugins.ASocial.Facebook.ExtendAccess();
			}
        }
    }

    public void onInvalidSession(string output)
    {
        if (mPopUpInvalidSession != null)
        {
            mPopUpInvalidSession.destroy();
            mPopUpInvalidSession = null;
        }

        // Replaces any earlier invalid-session popup and parents the new one under Main's object.
        mPopUpInvalidSession = PopupConfirmation.create();
        mPopUpInvalidSession.gameObject.transform.parent = Main.instance.gameObject.transform;
        mPopUpInvalidSession.gameObject.transform.localPosition = new Vector3(0, 0, -34.0f);
        mPopUpInvalidSession.setAllText(GrUtils.getLocalizedString("core:caption_title"), GrUtils.getLocalizedString("core:face_book_invalidsession_Body"), GrUtils.getLocalizedString("core:generic_yes"), GrUtils.getLocalizedString("core:generic_no"));
        mPopUpInvalidSession.setCallback(invalidSession, string.Empty, string.Empty);
    }

    void invalidSession(PopupResponse response, string identifier, string extraInfo)
    {
		// Posting pauses whatever the answer; only onSignIn resumes it. Yes asks to extend access,
		// and no turns Facebook off.
		mPauseMessagePostingSystem=true;
		
        mPopUpInvalidSession.destroy();
        mPopUpInvalidSession = null;

        if (response)
        {
            reauthorizeUser();
        }
        else
        {
            Main.instance.playerProfile.setFaceBookActive(0);
			Main.instance.flurry.logEvent (GrFlurry.eEvent.FacebookDeauthorize, "core:facebook_deauthorize");
        }
    }

    public bool isPopupBusy()
    {
        // Busy while either the option popup or the caption popup exists.
        return (mFaceBookOptionProvided != null || mPopUp !=null);
    }

    public void dismissPopup()
    {
        // Dismissing the option popup records the question as answered and Facebook as declined.
        if (mFaceBookOptionProvided != null)
        {
            Main.instance.playerProfile.setFaceBookOption(1);
            Main.instance.playerProfile.setFaceBookActive(0);
            mFaceBookOptionProvided.destroy();
            mFaceBookOptionProvided = null;
        }
        else if (mPopUp != null)
        {
            mPopUp.destroy();
            mPopUp = null;
            // Also tears down the capture frame, since this popup belonged to a photo session.
            destroyPhotoFrame();
        }
    }

    private void disableOnScreenKeyBoard()
    {
        if (mOnScreenKeyBoard != null)
        {
            mOnScreenKeyBoard.SetActiveRecursively(false);
        }
    }

    public void clearPopups()
    {
        if (mConnectingPopup != null)
        {
            PopupConfirmation.destroyAndNull(ref mConnectingPopup);
            mConnectingPopup = null;
        }
        if (mPopUp != null)
        {
            PopupConfirmation.destroyAndNull(ref mPopUp);
            mPopUp = null;
        }
    }
	
	/// <summary>
	/// Fixed at 10; GrFaceBookStatusMessages checks it before adding.
	/// </summary>
	public int maxQueueSize
	{
		get { return mMaxMessageQueueSize; }
	}
}
