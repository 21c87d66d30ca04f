/*
 * Wraps the native Twitter binding for the game: it posts photos with a caption built from the
 * last hunted animal and sends queued status messages at a configured interval. On iOS the
 * constructor subscribes to the binding's result events and the finalizer unsubscribes them. Those
 * events resolve the photo callback, remove posted statuses from the queue, record the signed-in
 * name or disable the system. update must be called each frame with elapsed seconds to advance the
 * posting timer. The player's yes/no choice, asked through createTwitterSelection, is stored in
 * the profile, and twitterActive must be 1 before postStatus sends anything.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrTwitter : GrSingleton<GrTwitter>
{
	/// <summary>
	/// Invoked once with true when the photo-posted event arrives, and with false when the tweet is
	/// cancelled or the system is disabled.
	/// </summary>
	public delegate void OnPhotoResult(bool success);

	private const int mMaxMessageQueueSize = 10;
	
	private string							mTwitterCaption;
	
	private GameObject 						mOnScreenKeyBoard;
	private GrOnScreenKeyBoard 				mKeyBoardScript;
	private bool 							mPhotoAvailable;
	
	private PopupConfirmation 				mPopUp;
	private PopupConfirmation				mPopUpConfirmation;
	private PopupConfirmation 				mTwitterOptionProvided;
	private bool 							mPhotoFrameDestroyed;
	
	/// <summary>
	/// Status texts waiting to be posted, oldest first; update posts index 0, which then leaves the
	/// queue at once off iOS, or on iOS when the status-posted event arrives.
	/// </summary>
	private List<string>					mMessageQueue;
	private string							mPlayerName;
	private bool 							mPauseMessagePostingSystem;
	/// <summary>
	/// Posting interval in minutes, read from settings; update compares it times 60 with the
	/// seconds held in mCurrentTime.
	/// </summary>
	private GrSettingsFloat					mTargetTimeInMinutes;
	/// <summary>
	/// Starts at float.MaxValue so the first queued status goes out on the first eligible update
	/// instead of after a full interval.
	/// </summary>
	private float							mCurrentTime;
	
	private bool 							mTwitterIsDisbled;
	private OnPhotoResult					mOnPhotoResult;
	private string							mPhotoFilePath;
		
	public		GrTwitter()
	{
		mTwitterCaption = string.Empty;
		// The on-screen keyboard is created once, kept across scene loads and starts inactive;
		// destroyPhotoFrame deactivates it again.
		mOnScreenKeyBoard = Object.Instantiate(Resources.Load("Core/Prefabs/OnScreenKeyBoard")) as GameObject;
		Object.DontDestroyOnLoad(mOnScreenKeyBoard);
		mOnScreenKeyBoard.SetActiveRecursively(false);

		// Hook delegate events
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			TwitterManager.tweetCancelled += onTweetCancelled;
			TwitterManager.statusPosted += onStatusPosted;
			TwitterManager.photoPosted += onPhotoPosted;
			TwitterManager.userSignIn += onSignInUser;
			TwitterManager.twitterUnavailable += onTwitterUnavailable;
			TwitterManager.tweetUnauthorize += onTweetDeauthorize;
		}

		// The exit handler is registered only if the GUI controller already exists when this
		// singleton is built.
		if( GrGuiController.exists() )
		{
			GrGuiController controller = GrGuiController.instance;
			if( controller != null ) 
			{
				controller.registerCallback( GrGuiController.eCallback.ExitTwitter, onPressTwitterExitButton );
			}
		}

		mPhotoAvailable = false;
		// Default name, kept until onSignInUser supplies a non-empty one.
		mPlayerName = "I";
		mMessageQueue = new List<string>();
		mCurrentTime = float.MaxValue;
		mTargetTimeInMinutes = Main.instance.settings.getFloat("facebookintervalforposting");
		
		if( TwitterBinding.isAvailable() )
		{
			TwitterBinding.init();
			TwitterBinding.setWebAddressForApp("http://www.example-games.example/game/hunting");
		}
	}

	~GrTwitter()
	{
		// Unhook delegate events
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			TwitterManager.tweetCancelled -= onTweetCancelled;
			TwitterManager.statusPosted -= onStatusPosted;
			TwitterManager.photoPosted -= onPhotoPosted;
			TwitterManager.userSignIn -= onSignInUser;
			TwitterManager.twitterUnavailable -= onTwitterUnavailable;
			TwitterManager.tweetUnauthorize -= onTweetDeauthorize;
		}
	}
	
	void onPressTwitterExitButton( string argument )
	{
		if(mPopUp != null)
			mPopUp.destroy();
		mPopUp = null;
		destroyPhotoFrame();
	}

	public void onTweetCancelled(string output )
	{
		if(mOnPhotoResult != null)
		{
			mOnPhotoResult(false);
			mOnPhotoResult = null;
		}
	}
	
	public void onTweetDeauthorize(string output)
	{
		Main.instance.flurry.logEvent(GrFlurry.eEvent.TwitterDeauthorize, "core:twitter_deauthorize:" + output);
	}

	public void onTwitterUnavailable(string output )
	{
		// Once set, update, postStatus, createCaptionString, createTwitterSelection,
		// twitterSelection and postPhotoToTwitter return early; only the public twitterIsDisabled
		// setter clears it.
		mTwitterIsDisbled = true;
		Main.instance.playerProfile.setTwitterActive((uint)0);
		Main.instance.flurry.logEvent(GrFlurry.eEvent.TwitterDisabled, "iOS Version :"+ output);
	}



	public void update(float delta)
	{
		if( mTwitterIsDisbled ) { return; }
		
		// While the player has not answered the option prompt, active is forced to 0 ×
		// twitterActive = 0.
		if( Main.instance.playerProfile.twitterOptionProvided == 0)
		{
			Main.instance.playerProfile.setTwitterActive(Main.instance.playerProfile.twitterOptionProvided * Main.instance.playerProfile.twitterActive);
		}
		
		if(!mPauseMessagePostingSystem)
		{
			mCurrentTime = mCurrentTime + delta;
		
			// For example, with a 5-minute interval a queued status is posted once more than 300 s
			// have passed since the last post, but only in the front end or lodge; in other modes
			// the timer keeps growing, so the post happens as soon as one of those modes is
			// entered.
			if( mMessageQueue.Count > 0 && mCurrentTime > (mTargetTimeInMinutes.value * 60) )
			{
				if(Globals.sGameMode == Globals.EGameMode.FrontEnd || Globals.sGameMode == Globals.EGameMode.Lodge)
				{
					postStatus(mMessageQueue[0]);
					// On iOS the entry is removed by onStatusPosted, so if that event never
					// arrives the same status stays first and is posted again after the next
					// interval.
					if( Application.platform != RuntimePlatform.IPhonePlayer )
					{		
						mMessageQueue.RemoveAt(0);
					}
					mCurrentTime = 0.0f;
				}
			}	
		}
	}

	
	public		void	onSignInUser(string output )
	{
		if(!string.IsNullOrEmpty(output))
		{
			mPlayerName = output;
		}
		
		Main.instance.flurry.logEvent(GrFlurry.eEvent.TwitterAuthorize, "core:twitter_authorize");
	}

	public void postPhotoToTwitter(string photoFilePath, OnPhotoResult onPhotoResult)
	{
		if(mTwitterIsDisbled )
		{	
			if(onPhotoResult != null)
			{
				onPhotoResult(false);
			}
			return;
		}
		mOnPhotoResult = onPhotoResult;
		Main.instance.flurry.logEvent(GrFlurry.eEvent.TwitterPhotoPost, "core:twitter_photo_post");
		// The result arrives later through onPhotoPosted or onTweetCancelled, which invoke and
		// clear mOnPhotoResult; a second call before then replaces the pending callback.
		TwitterBinding.postPhoto(photoFilePath, mTwitterCaption);
		mPhotoAvailable = false;
	}

	public void destroyPhotoFrame()
	{
		// The teardown runs only on the first call, since this class never resets
		// mPhotoFrameDestroyed.
		if(mPhotoFrameDestroyed == false)
		{
			ScreenCapture capture = GrSingleton<GrCameraManager>.instance.getActive().cameraObject.GetComponent<ScreenCapture>();
			
			if(capture != null)
				capture.destroy();
			mOnScreenKeyBoard.SetActiveRecursively(false);
			mPhotoFrameDestroyed = true;
		}
	}

	public void createCaptionString(GrAnimal[] animal)
	{
		if(mTwitterIsDisbled){ return; }
		
		Vector3 camPos = GrSingleton<GrCameraManager>.instance.getActive().getTransform().position; 
		// Distance from the active camera to the first animal's last hit point, scaled by a fixed
		// factor; the caption rounds it up with Mathf.Ceil.
		float fDistance = (animal[0].lastHitPosition - camPos).magnitude * 1.0936133f; 
	
		MainGame mg =  Main.instance.currentGameMode as MainGame;
		GrGun currentGun = mg != null ? mg.getActiveGun() : null;
		
		// Chooses the article from the lowercased first letter of the display name: "Elk" gives
		// "an", and "Deer" gives "a".
		string getFirstLetter = animal[0].data.displayName.Substring(0, 1).ToLower();
		string getAorAn = "a";
		
		if (getFirstLetter == "a" || getFirstLetter == "e" || getFirstLetter == "i" || getFirstLetter == "o" || getFirstLetter == "u")
			getAorAn = "an"; 
		
		// When the current mode is not MainGame, the previous caption is kept; the format receives
		// the article, name, precision, distance and gun name in that order.
		if(mg != null)
		{
			mTwitterCaption = string.Format(GrUtils.getLocalizedString("core:twitter_caption"), getAorAn, animal[0].data.displayName,
				animal[0].getCurrentPrecision(Main.instance.playerProfile.currentMission, animal[0].precisionList), 
				Mathf.Ceil(fDistance), currentGun.getData().DisplayName);
		}
	}

	public void onCrossDailyLimit(string output)
	{
		// Stops both the queue timer in update and postStatus; nothing in this class clears the
		// pause.
		mPauseMessagePostingSystem = true;
	}
	
	public void onPhotoPosted( string output )
	{
		mPhotoAvailable = false;
		
		if(mOnPhotoResult != null)
		{
			mOnPhotoResult(true);
			mOnPhotoResult = null;
		}
	}
	
	public void postStatus(string status)
	{
		if(mPauseMessagePostingSystem || mTwitterIsDisbled) { return; }
		
		// Empty statuses are skipped, and nothing is sent unless the player opted in with
		// twitterActive equal to 1.
		if(!string.IsNullOrEmpty(status) && Main.instance.playerProfile.twitterActive == 1)
		{
			TwitterBinding.postStatus(status);
		}
	}
	
	public void createTwitterSelection( )
	{
		if(mTwitterIsDisbled){ return; }
		
		// The prompt is built only while the player has not answered; any older prompt is
		// destroyed first, so one is queued, and it is added inactive to the pop-up queue.
		if(Main.instance.playerProfile.twitterOptionProvided == 0)
		{
			if(mTwitterOptionProvided != null)
			{
				mTwitterOptionProvided.destroy();
				mTwitterOptionProvided = null;
			}
			mTwitterOptionProvided = PopupConfirmation.create("Core/Prefabs/PopupFacebookOption");
			mTwitterOptionProvided.setAllText(GrUtils.getLocalizedString("core:twitter_title"),
					GrUtils.getLocalizedString("core:twitter_Body"),
					GrUtils.getLocalizedString("core:generic_yes"), GrUtils.getLocalizedString("core:generic_no"));
			mTwitterOptionProvided.setCallback(twitterSelection, string.Empty, string.Empty);
			mTwitterOptionProvided.gameObject.SetActiveRecursively(false);
			GrSingleton<GrPopUpQueue>.instance.addPopUpToQueue(mTwitterOptionProvided);
		}
	}
	
	private	 void	twitterSelection(PopupResponse response, string identifier, string extraInfo)
	{
		if(mTwitterIsDisbled){ return; }
		
		// Any answer marks the option as provided, which stops the prompt from being offered
		// again; Ok also enables posting and queues a default status formatted with the player's
		// level.
		Main.instance.playerProfile.setTwitterOption(1);
		if(response == PopupResponse.Ok)
		{
			Main.instance.playerProfile.setTwitterActive(1);
			string defaultStatus = GrUtils.getLocalizedString("core:twitter_default_status");
			string newStatus = string.Format(defaultStatus, Main.instance.playerProfile.xpManager.currentLevel);
			mMessageQueue.Add(newStatus);
		}
		else
		{
			Main.instance.playerProfile.setTwitterActive(0);
		}
		GrSingleton<GrPopUpQueue>.instance.destoryPopUp(mTwitterOptionProvided);
	}
	
	public void onStatusPosted(string output )
	{
		if(mMessageQueue.Count>0)
		{
			mMessageQueue.RemoveAt(0);
		}
	}
	
	public void	onApplicationEnterForeground()
	{
		// Availability is re-queried only when the player opted in and the network is reachable.
		if( Main.instance.playerProfile.twitterActive==1 && (Application.internetReachability != NetworkReachability.NotReachable))
		{
			TwitterBinding.isAvailable();
		}
	}
	
	public string twitterCaption { get {return mTwitterCaption; }  
		set{ mTwitterCaption = value; } }

	public bool PhotoAvailable{get{return mPhotoAvailable;} set{mPhotoAvailable = value;}}
	
	public List<string>			messageQueue { get { return mMessageQueue; } }
	public string				playerName { get{return mPlayerName;} set{ mPlayerName = value; } }
	
	public int					maxQueueSize { get { return mMaxMessageQueueSize; } }
	
	public bool					twitterIsDisabled { get { return mTwitterIsDisbled; } set { mTwitterIsDisbled = value; } }
}
