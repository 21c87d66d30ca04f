/*
 * Shows a framed photo overlay, lets the player save the current frame or send it to Facebook, and
 * lays out the action buttons for that overlay. Setting captureScreen starts it: on the next
 * Update the renderer is forced to its normal shader state, the frame and logo are shown, and the
 * game switches to its screen-capture state. manageButtons then creates the buttons once, and
 * their GUI callbacks hide them and start a frame countdown. The countdown captures the screenshot
 * and then, after a longer wait, exports it to the album or to Facebook. destroyButtons and
 * destroy undo all of this, so both must run before the overlay can be shown fresh again.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ScreenCapture : MonoBehaviour {
	
	/// <summary>
	/// Set by other code to request a capture; Update and setState consume it and reset it to
	/// false.
	/// </summary>
	public bool captureScreen = false;
		
	protected GameObject		mScreenCapturePrefab;
	protected GameObject		mScreenCaptureLogo;
	
	/// <summary>
	/// Reference layout size used to place the logo and buttons, independent of the real screen
	/// resolution.
	/// </summary>
	protected float mScreenHeight = 768.0f;
    protected float mScreenWidth = 1024.0f;
	
	protected SimpleSprite mSpriteObject;
	protected Texture2D mFrameTextrue;

	protected GameObject mSaveButton = null;
	protected GameObject mExitButton = null;
    protected GameObject mFacebookButton = null;
	protected GameObject mTwitterButton = null;
	
	protected GameObject mSaveButtonCompletedSign = null;
	protected GameObject mFacebookButtonCompletedSign = null;
	protected GameObject mTwitterButtonCompletedSign = null;
	
	protected Renderer mSBSignRenderer = null;
	protected Renderer mFBSignRenderer = null;
	protected Renderer mTBSignRenderer = null;
	
	/// <summary>
	/// While true, manageButtons advances its timers and creates the buttons if they do not exist
	/// yet.
	/// </summary>
	protected bool mShowButton = false;
	
	protected float mDelayTime;
	protected float mExitTime;

	protected GrInGameShaderManager.eRenderState mPreviousRenderState;

	/// <summary>
	/// Cycles through 1..9 then 0 on each createFileName call; it does not affect the returned
	/// name.
	/// </summary>
	private static int sScreenshotId = 0;

	protected bool mSendToFacebook = false;
	protected bool mSendToTwitter = false;

	/// <summary>
	/// Frames left before the screenshot is taken; zero means no capture is pending.
	/// </summary>
	private int mCaptureFrameCount = 0;
	/// <summary>
	/// Frames left after the capture before saveImage runs; it only counts down once
	/// mCaptureFrameCount is zero.
	/// </summary>
	private int mExportFrameCount = 0;

	private string mScreenshotFilePath;

    private readonly int kCaptureFrameCountToWait = 2; 
    private readonly int kExportFrameCountToWait = 50; 

	public bool frameCaptured;

    void Start()
    {
        // init must run before the callbacks can fire, because the handlers use the prefab, sprite
        // and buttons it sets up.
        init();
        setUpButtonCallBack();
    }
	
	// Use this for initialization
	public virtual void init()
	{
        Object prefab = null;
        // Picks the prefab and postcard texture by exact screen width; any width other than 480,
        // 960 or 1024 falls through to the largest set.
        if (Screen.width == 480)
        {
            prefab = Resources.Load("Core/Prefabs/UIPrefabScreenCapture3GS");
            mFrameTextrue = Resources.Load("Core/GUI/PhotoFrame/DHR_Postcard320") as Texture2D;
        }
        else if (Screen.width == 960)
        {
            prefab = Resources.Load("Core/Prefabs/UIPrefabScreenCaptureiPhone");
            mFrameTextrue = Resources.Load("Core/GUI/PhotoFrame/DHR_Postcard960") as Texture2D;
        }
        else if (Screen.width == 1024)
        {
            prefab = Resources.Load("Core/Prefabs/UIPrefabScreenCaptureiPad");
            mFrameTextrue = Resources.Load("Core/GUI/PhotoFrame/DHR_Postcard1024") as Texture2D;
        }
        else
        {
            prefab = Resources.Load("Core/Prefabs/UIPrefabScreenCaptureiPad3");
            mFrameTextrue = Resources.Load("Core/GUI/PhotoFrame/DHR_Postcard1440") as Texture2D;
        } 

        // Create a SimpleSprite out of running application
		mScreenCapturePrefab = Instantiate(prefab) as GameObject;
		
	    if (mScreenCapturePrefab != null) 
		{
            mSpriteObject = mScreenCapturePrefab.GetComponent<SimpleSprite>();	
			
		}

		mScreenCaptureLogo = Instantiate(Resources.Load("Core/Prefabs/UIPrefabScreenCaptureLogo")) as GameObject;
		
		// Both objects start hidden and are only shown when a capture is requested.
		mScreenCaptureLogo.SetActiveRecursively(false);
		mScreenCapturePrefab.SetActiveRecursively(false);

		mScreenshotFilePath = null;
		mExportFrameCount = 0;

	}
	
	// Update is called once per frame
	void Update () 
	{	
		manageButtons();
				
		if(captureScreen)
		{
			// Store the previous shader state before changing anything so destroy can restore it.
			setRenderingMode();
						
			mScreenCapturePrefab.SetActiveRecursively(true);
			
            mSpriteObject.SetTexture(mFrameTextrue);
            mSpriteObject.SetPixelDimensions(mFrameTextrue.width, mFrameTextrue.height);
			
            // The sprite is drawn at 1024x1024 whatever the frame texture's pixel size.
            mSpriteObject.width  = 1024.0f;
            mSpriteObject.height = 1024.0f;

			mScreenCaptureLogo.SetActiveRecursively(true);
			
			// Parenting the logo to the prefab means deactivating the prefab in destroy hides the
			// logo too.
			mScreenCaptureLogo.transform.parent = mScreenCapturePrefab.transform;
			
			// With the 1024x768 reference the logo lands at (-256, 192), a quarter of the way in
			// from the centre.
			float scaleX = - mScreenWidth / 2.0f * 0.5f;
			float scaleY =   mScreenHeight / 2.0f * 0.5f;

			// Scales the logo with real screen width, for example 960 / 1024 * 1.2 = 1.125.
			float scaleXY = Screen.width / mScreenWidth * 1.2f;
			
			mScreenCaptureLogo.transform.localScale = new Vector3(scaleXY, scaleXY, 1.0f);
			mScreenCaptureLogo.transform.localPosition = new Vector3(scaleX, scaleY, -2.0f);
			
			
			MainGame mainGame = Main.instance.currentGameMode as MainGame;
			if (mainGame != null)
			{
				mainGame.setState(MainGame.eState.ScreenCapture);
			}	

			captureScreen = false;
			mShowButton = true;
		}		
		
		// Capture and export are chained: the else branch means the export countdown starts on the
		// frame after the capture counter reaches zero.
		if(mCaptureFrameCount > 0)
		{
			mCaptureFrameCount--;
			if(mCaptureFrameCount == 0)
			{
				GrDebug.log("Capturing frame...");
				string fileName = createFileName();
				// The file is written under a fixed name, and the full path is kept for the export
				// step.
				Application.CaptureScreenshot(fileName);
				mScreenshotFilePath = addFilePath(fileName);
				mExportFrameCount = kExportFrameCountToWait;
			}
		}
		else if(mExportFrameCount > 0)
		{
			mExportFrameCount--;
			if(mExportFrameCount == 0)
			{
				GrDebug.log("Exporting image...");
				saveImage(mScreenshotFilePath);
			}
		}
	}


    /// <summary>
    /// Registers the four button handlers only when a GUI controller exists; without it the buttons
    /// appear but do nothing.
    /// </summary>
    public virtual void setUpButtonCallBack()
    {
        if (GrGuiController.exists())
        {
            GrGuiController guiController = GrGuiController.instance;
            if (guiController != null)
            {
                guiController.registerCallback(GrGuiController.eCallback.SaveScreenShot,
                                               new GrGuiController.Callback(onPressScreenSaveButton));
                guiController.registerCallback(GrGuiController.eCallback.ExitScreenShot,
                                               new GrGuiController.Callback(onPressExitButton));
                guiController.registerCallback(GrGuiController.eCallback.SendToFaceBook,
                                               new GrGuiController.Callback(onPressFaceBookButton));
                guiController.registerCallback(GrGuiController.eCallback.SendToTwitter,
                                               new GrGuiController.Callback(onPressTwitterButton));
            }
        }
    }

	public virtual void manageButtons()
	{
		if(mShowButton)
		{
			mDelayTime += Time.deltaTime;
			mExitTime += Time.deltaTime;
			
			// mSaveButton acts as the created-once flag, so buttons are built on the first frame
			// mShowButton is true and not again until destroyButtons nulls them.
			if(mDelayTime > 0.0f && mSaveButton == null)
			{
				mSaveButton = Instantiate(Resources.Load("Core/Prefabs/Buttons/NavButton_save")) as GameObject; 
				mSaveButtonCompletedSign = GrUnity.findChild(mSaveButton, "CheckMark");
				
				mSBSignRenderer = mSaveButtonCompletedSign.GetComponentInChildren<Renderer>();
				if (mSBSignRenderer != null)
				{		
					mSBSignRenderer.enabled = false;
				}
				
				mExitButton = Instantiate(Resources.Load("Core/Prefabs/Buttons/NavButton_exit")) as GameObject; 
				mDelayTime = 0.0f;
				
				// Save and exit are always present; each active social flag adds a slot.
				int numOfButtons = 2;
				if(Main.instance.playerProfile.faceBookActive == 1)
				{
					numOfButtons++;
				}
				if(Main.instance.playerProfile.twitterActive == 1)
				{
					numOfButtons++;
				}

                float buttonWidth = 120.0f;
				// Centres the row: with four buttons 120 apart the offset starts at -180, giving x
				// = -180, -60, 60, 180.
				float xPositionOffset = -buttonWidth*(numOfButtons-1)/2.0f;
				
				// y is -334 with the reference height, near the bottom edge, and z -10 puts the
				// buttons in front of the frame.
				mSaveButton.transform.position = new Vector3(xPositionOffset, -mScreenHeight / 2 + 50, -10.0f);
				xPositionOffset += buttonWidth;
				
				// Facebook additionally needs network reachability, while the slot count above
				// uses only the profile flag.
				if(Main.instance.playerProfile.faceBookActive == 1 
					&& Application.internetReachability != NetworkReachability.NotReachable)
				{
					mFacebookButton = Instantiate(Resources.Load("Core/Prefabs/Buttons/NavButton_Facebook")) as GameObject; 
					mFacebookButtonCompletedSign = GrUnity.findChild(mFacebookButton, "CheckMark");
					
					mFBSignRenderer = mFacebookButtonCompletedSign.GetComponentInChildren<Renderer>();
					if(mFBSignRenderer != null)
					{	
						mFBSignRenderer.enabled = false;
					}		
	
					mFacebookButton.transform.position = new Vector3(xPositionOffset, -mScreenHeight / 2 + 50, -10.0f);
					xPositionOffset += buttonWidth;
				}
				if(Main.instance.playerProfile.twitterActive == 1)
				{
					mTwitterButton = Instantiate(Resources.Load("Core/Prefabs/Buttons/NavButton_Twitter")) as GameObject; 
					mTwitterButtonCompletedSign = GrUnity.findChild(mTwitterButton, "CheckMark");
					
					mTBSignRenderer = mTwitterButtonCompletedSign.GetComponentInChildren<Renderer>();
					if(mTBSignRenderer != null)
					{	
						mTBSignRenderer.enabled = false;
					}		
	
					mTwitterButton.transform.position = new Vector3(xPositionOffset, -mScreenHeight / 2 + 50, -10.0f);
					xPositionOffset += buttonWidth;
				}
				
				mExitButton.transform.position = new Vector3(xPositionOffset, -mScreenHeight / 2 + 50, -10.0f);
				xPositionOffset += buttonWidth;
			}
		}
	}
	
	/// <summary>
	/// Performs only the state-switch part of Update's capture branch, without showing the frame or
	/// changing the render state.
	/// </summary>
	public void setState()
	{
	
		if(captureScreen)
		{
			MainGame mainGame = Main.instance.currentGameMode as MainGame;
			if (mainGame != null)
			{
				mainGame.setState(MainGame.eState.ScreenCapture);
			}	
			
			captureScreen = false;
			mShowButton = true;
		}
	}

	public void setRenderingMode()
	{
		MainGame mainGame = Main.instance.currentGameMode as MainGame;
		if(mainGame != null)
		{
			mPreviousRenderState = mainGame.shaderManager.getState();
			// Only a non-normal state is changed, which matches resetRenderingState restoring only
			// in that case.
			if(mPreviousRenderState != GrInGameShaderManager.eRenderState.Normal)
			{
				mainGame.shaderManager.setState(GrInGameShaderManager.eRenderState.Normal);
			}
		}
	}
	
	public void resetRenderingState()
	{
		if(mPreviousRenderState != GrInGameShaderManager.eRenderState.Normal)
		{
			MainGame mainGame = Main.instance.currentGameMode as MainGame;
			if(mainGame != null)
			{
				mainGame.shaderManager.setState(mPreviousRenderState);
			}
		}
	}
	
	private void saveImage(string filePath)
	{
		GrDebug.log(string.Format("Saving photo to '{0}'...", filePath));
		
		// Buttons hidden for the capture are shown again once the export begins.
		setVisibilityOfAllButtons(true);
		
		// The Facebook flag is consumed here; without it the file goes to the photo album.
		if(mSendToFacebook)
		{
			mSendToFacebook = false;
		
			GrSingleton<GrFaceBook>.instance.createCaptionSelection(filePath, onFaceBookResult);
		}
		else
		{
			ScreenCaptureBinding.moveScreenShotToAlbum(filePath);
		}
	}
	
	private void onPressExitButton(string argument)
	{
			destroyButtons();
			destroy();
	}
	
	private void onPressScreenSaveButton(string argument)
	{
		// Unless frameCaptured is set, the save button is greyed out with its check mark shown,
		// and all buttons are hidden before the countdown so they do not appear in the capture.
		if(!frameCaptured)
		{
			UIButton button = mSaveButton.GetComponentInChildren<UIButton>();
			if(button != null)
			{
				button.SetColor(new Color(128, 123, 128, 128));
				button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				mSBSignRenderer.enabled = true;
			}
			
			setVisibilityOfAllButtons(false);
			
            mCaptureFrameCount = kCaptureFrameCountToWait;
		}
	}

	private void onPressFaceBookButton(string argument)
	{
		if(!frameCaptured)
		{
			setVisibilityOfAllButtons(false);
			
            mCaptureFrameCount = kCaptureFrameCountToWait;
		}
		
		// Set even when no new capture starts, so the next export goes to Facebook.
		mSendToFacebook = true;
	}
	
	private void onPressTwitterButton(string argument)
	{
		if(!frameCaptured)
		{
			setVisibilityOfAllButtons(false);

            mCaptureFrameCount = kCaptureFrameCountToWait;
		}
		
		mSendToTwitter = true;
	}

	void onFaceBookResult(bool success)
	{
		// Only success changes the button; a failure leaves it active so the player can press it
		// again.
		if (success)
		{
			// Indicate to the user the photo was uploaded.
			UIButton button = mFacebookButton.GetComponentInChildren<UIButton>();
			if (button != null)
			{
				button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				mFBSignRenderer.enabled = true;
			}
		}
	}

	void onTwitterResult(bool success)
	{
		if (success)
		{
			// Indicate to the user the photo was uploaded.
			UIButton button = mTwitterButton.GetComponentInChildren<UIButton>();
			if (button != null)
			{
				button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				mTBSignRenderer.enabled = true;
			}
		}
	}


	public void setVisibilityOfFacebookButton(bool visibility)
	{
		if(mFacebookButton != null)
		{
			mFacebookButton.SetActiveRecursively(visibility);
		}
	}
		
	public void setVisibilityOfTwitterButton(bool visibility)
	{
		if(mTwitterButton != null)
		{
			mTwitterButton.SetActiveRecursively(visibility);
		}
	}

	public void setVisibilityOfSaveButton(bool visibility)
	{
		if(mSaveButton != null)
		{
			mSaveButton.SetActiveRecursively(visibility);
		}
	}

	public void setVisibilityOfExitButton(bool visibility)
	{
		if(mExitButton != null)
		{
			mExitButton.SetActiveRecursively(visibility);
		}
	}

	public virtual void setVisibilityOfAllButtons(bool visibility)
	{
		setVisibilityOfFacebookButton(visibility);
		setVisibilityOfTwitterButton(visibility);
		setVisibilityOfSaveButton(visibility);
		setVisibilityOfExitButton(visibility);
	}

	/// <summary>
	/// Each reference is nulled after Destroy so manageButtons rebuilds the buttons next time and
	/// the visibility setters skip them meanwhile.
	/// </summary>
	public virtual void destroyButtons()
	{
		if(mSaveButton != null)
		{
			Destroy(mSaveButton);
		}
		mSaveButton = null;

		if(mSaveButtonCompletedSign != null)
		{
			Destroy(mSaveButtonCompletedSign);
		}
		mSaveButtonCompletedSign = null;

		if(mExitButton != null)
		{
			Destroy(mExitButton);
		}		
		mExitButton = null;
		
		if(mFacebookButton != null)
		{
			Destroy(mFacebookButton);
		}	
		mFacebookButton = null;

		if(mFacebookButtonCompletedSign != null)
		{
			Destroy(mFacebookButtonCompletedSign);
		}
		mFacebookButtonCompletedSign = null;
		
		if(mTwitterButton != null)
		{
			Destroy(mTwitterButton);
		}	
		mTwitterButton = null;

		if(mTwitterButtonCompletedSign != null)
		{
			Destroy(mTwitterButtonCompletedSign);
		}		
		mTwitterButtonCompletedSign = null;
		
		mShowButton = false;
		
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Returns the game to its pre-capture look: hides the overlay, leaves bullet time if it is
	/// running, clears frameCaptured and restores the saved shader state.
	/// </summary>
	public void destroy()
	{
		mExitTime = 0.0f;
		mDelayTime = 0.0f;
		mScreenCapturePrefab.SetActiveRecursively(false);
		MainGame mainGame = Main.instance.currentGameMode as MainGame;
		if(mainGame != null)
		{	
			if(mainGame.bulletTime != null)
			{	
				mainGame.bulletTime.exit();
			}	
		}
		mShowButton = false;	
		
		frameCaptured = false;
		
		resetRenderingState();
		Resources.UnloadUnusedAssets();
	}
	
	protected string createFileName()
	{
		string name = "ScreenCaptured.png";

		// Wraps after 9 back to 0, but the name returned is fixed, so each capture overwrites the
		// previous file.
		if (++sScreenshotId > 9)
		{
			sScreenshotId = 0;
		}
		
        return name; 
	}
	
	protected string addFilePath(string fileName)
	{
		// Places the file under the application root directory given by GrOutputFile.
		return System.IO.Path.Combine(GrOutputFile.getAppRoot(), fileName);
	}

	protected string createFilePath()
	{	
        return addFilePath(createFileName());
	}
}
