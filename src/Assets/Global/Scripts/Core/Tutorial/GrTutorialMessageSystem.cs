/*
 * Queues tutorial pop-up messages and shows them one at a time through a single pop-up instance
 * that is created on demand from a loaded prefab. Callers add messages with addNotification and
 * call updateMessages each frame. updateMessages runs popUpMessage only while the tutorial manager
 * is not paused and no loading screen is visible. A message stays at its target until
 * RemoveMessage is set true; its timer then runs to mTime times its stored factor, after which the
 * instance is destroyed, the message dropped and the tutorial manager's paused update released.
 * removeAllMessages, clearCompleteData and resetTutorialMessageSystem empty the queue and destroy
 * the instance but keep the template in mParent.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrTutorialMessageSystem : GrSingleton<GrTutorialMessageSystem> 
{
	/// <summary>
	/// Pending messages in the order they were added; popUpMessage reads index mActiveNotification,
	/// which only this class sets and which stays 0, so the oldest message is the one shown.
	/// </summary>
	private List<TutorialMessage>	mNotificationList;
	/// <summary>
	/// The one live pop-up instance; null means none exists, and popUpMessage rebuilds it from
	/// mParent.
	/// </summary>
	private GameObject				mNotificationPrefab;
	/// <summary>
	/// Loaded prefab asset used as the template for every instance; it is kept when the instance is
	/// destroyed.
	/// </summary>
	private GameObject				mParent;
	private UIButton				mNextButton;
	
	/// <summary>
	/// Base display time in seconds; a message's removal delay is this multiplied by its
	/// targetButton factor.
	/// </summary>
	private float mTime;
	/// <summary>
	/// Seconds accumulated for the active message; it advances only after RemoveMessage is set, and
	/// while it is 0 with no removal requested the pop-up is simply held at its target.
	/// </summary>
	private float mCurrentTime;
	private float mSpeed;
	/// <summary>
	/// Set from outside through RemoveMessage; true starts the timed removal of the active message
	/// and freezes the Next button's state in setVisibilityOfNextButton.
	/// </summary>
	private bool  mRestorePrefab;
	private bool  mAnimationFinished;
	private int   mActiveNotification;
	
	/// <summary>
	/// Reference resolution that scales normalized target positions into local units; half its
	/// height gives top and bottom.
	/// </summary>
	private float mScreenWidth = 1024.0f;
	private float mScreenHeight = 768.0f;
	
	/// <summary>
	/// Height of the pop-up's sprite, read when the prefab is created and used to park the pop-up
	/// fully past a screen edge.
	/// </summary>
	private float mPrefabHeight;
	private float top;
	private float bottom;
	
	private float mDeltaTime;

    public GrTutorialMessageSystem()
    {
		mNotificationList = new List<TutorialMessage>();
		resetTutorialMessageSystem();
	}
	
	public void resetTutorialMessageSystem()
	{
		// With these defaults, a message without a target button is removed 2 s after removal is
		// requested, and a message with one after 2 × 0.2 = 0.4 s.
		mTime					= 2.0f;
		mCurrentTime 			= 0.0f;
		mSpeed					= 450.0f;
		mDeltaTime				= Time.deltaTime;
		mRestorePrefab			= false;
		mAnimationFinished		= false;
		mActiveNotification		= 0;
		
		if(mNotificationList.Count > 0)
			mNotificationList.Clear();
		if(mNotificationPrefab != null)
		{
			Object.Destroy(mNotificationPrefab);
			mNotificationPrefab = null;
		}	
	}
	
	public void removeAllMessages()
	{
		if(mNotificationList.Count > 0)
			mNotificationList.Clear();
		if(mNotificationPrefab != null)
		{
			Object.Destroy(mNotificationPrefab);
			mNotificationPrefab = null;
		}	
	}
	
	public void removeTOS()
	{
		int count = mNotificationList.Count;
		// Removes the most recently added message, then destroys the instance so that popUpMessage
		// rebuilds it from mParent on the next update.
		mNotificationList.RemoveAt(count-1);
		if(mNotificationPrefab != null)
		{
			Object.Destroy(mNotificationPrefab);
			mNotificationPrefab = null;
		}
	}
	
	public void createNotificationPrefab()
	{
		bool UsingFramework23 = false;
		
		if(UsingFramework23)
		{
			mParent = Resources.Load("Core/Prefabs/PopUpTutorial") as GameObject;
			mNotificationPrefab = Object.Instantiate(mParent) as GameObject;
			GrDebug.assert(mNotificationPrefab != null);
			mPrefabHeight =	mNotificationPrefab.GetComponentInChildren<SpriteNineSlice>().height;
			mSpeed = 1000.0f;
		}
		else
		{
			mParent = Resources.Load("Core/Prefabs/PopUpTutorial") as GameObject;
			mNotificationPrefab = Object.Instantiate(mParent) as GameObject;
			GrDebug.assert(mNotificationPrefab != null);
			mPrefabHeight =	mNotificationPrefab.GetComponentInChildren<UISprite>().height;
		}
		
		// Marks the template with DontDestroyOnLoad, since popUpMessage re-instantiates from it
		// after each timed removal.
		Object.DontDestroyOnLoad(mParent);
		
		Vector3 pos = mNotificationPrefab.transform.position;
		pos.z = -48.0f;
		// The instance starts at y 500, above the 384 top edge of the 768-high reference screen,
		// until popUpMessage moves it to its target.
		pos.y = 500.0f;
		mNotificationPrefab.transform.position = pos;
		
		// Registers the Next button's name, position and size with the shared on-screen button
		// registry and routes its clicks to OnClickNextButton.
		GameObject button = GrUnity.findChildRecursively(mNotificationPrefab,"Next");
		if(button != null)
		{
			mNextButton = button.GetComponent<UIButton>();
			GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(mNextButton.name, 
				mNextButton.transform.localPosition, mNextButton.width, mNextButton.height, mNextButton.gameObject);
		}
		if(mNextButton != null)
			mNextButton.setDelegate(OnClickNextButton, null);
		// Screen edges in local units: with the 768 reference height, top is 384 and bottom is
		// -384.
		top = mScreenHeight/2.0f;
		bottom = -mScreenHeight/2.0f;
	}
	
	public void OnClickNextButton(UIButton button, string param )
	{
		// Records only the clicked button's name in the shared registry; the click has no other
		// effect in this class.
		GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = button.name;
	}
	
	public void addNotification(string message, Vector2 targetPosition, string targetButton, bool forceadd)
	{
		if(mNotificationPrefab == null)
			createNotificationPrefab();
			
		// A message equal to the newest queued one is dropped unless forceadd is set, so the same
		// message added on consecutive frames is queued only once.
		if(mNotificationList != null && mNotificationList.Count >= 1)
		{
		  string s = mNotificationList[mNotificationList.Count-1].message;
		  if(s == message && !forceadd)
		  	return;
		}
		TutorialMessage notification = new TutorialMessage();
		notification.message = message;
		notification.targetPosition = targetPosition;
		// Despite the name, this holds a time factor: 1.0 when no target button is named and 0.2
		// when one is, and popUpMessage multiplies mTime by it.
		notification.targetButton = 1.0f;
		if(targetButton.Length > 0)
			notification.targetButton = 0.2f;
		
		mNotificationList.Add(notification);		
	}
	
	public void setVisibilityOfNextButton(bool visibility,Vector2 msgPosition)
	{
		// While RemoveMessage is set, the button keeps its state until the message is removed;
		// msgPosition is not used.
		if(!mRestorePrefab && mNextButton != null)
		{
			mNextButton.enabled = visibility;
			mNextButton.Hide(!visibility);
		}
	}
	
	public void setInitialPosition(Vector2 targetPosition)
	{
		// Parks the pop-up off screen on the target's side: for a target y of 0 or more it goes
		// above the top edge (384 + 200 + 100 = 684 for a 200-high sprite), and for a negative y
		// to the mirrored spot below the bottom edge.
		float yPolarity = -1.0f;
	
		if(targetPosition.y < 0.0f)
			yPolarity = 1.0f;
		
		if(yPolarity == -1.0f)
		{
			Vector3 posPrefab = mNotificationPrefab.transform.localPosition;
			posPrefab.x = targetPosition.x;
			posPrefab.y = top + mPrefabHeight + 100.0f;
			mNotificationPrefab.transform.localPosition = posPrefab;
		}
		if(yPolarity == 1.0f)
		{
			Vector3 posPrefab = mNotificationPrefab.transform.localPosition;
			posPrefab.x = targetPosition.x;
			posPrefab.y = bottom - mPrefabHeight - 100.0f;
			mNotificationPrefab.transform.localPosition = posPrefab;
		}
	}
	
	public void updateMessages()
	{
		// Delta time is sampled every frame, but the message timer only advances when popUpMessage
		// runs, so paused frames and loading-screen frames do not count toward removal.
		mDeltaTime = Time.deltaTime;
		if(!GrSingleton<GrTutorialManager>.instance.PauseTutorialSystem && !Main.instance.LoadingScreenObject.visible)
			popUpMessage();
	}
	
	public void clearCompleteData()
	{	
		GrDebug.log(" Clearing complete tutorial data on complete  GrTutorialManager");
		
		if(mNotificationList != null)
			mNotificationList.Clear();

		if(mNotificationPrefab != null)
		{
			Object.Destroy(mNotificationPrefab);
			mNotificationPrefab = null;
		}
	}
	
	public void popUpMessage()
	{
		if(mNotificationList.Count > 0)
		{
			string message = mNotificationList[mActiveNotification].message;
		    Vector2 targetPosition = mNotificationList[mActiveNotification].targetPosition;
			// Target positions are fractions of the reference size; for example, (0.25, -0.1)
			// becomes (256, -76.8) in local units.
			Vector3 positionMsgObject = new Vector3(mScreenWidth * targetPosition.x, mScreenHeight * targetPosition.y, 0.0f);		
		
			// Rebuilds the instance after a timed removal destroyed it; the new Next button starts
			// disabled and hidden until setVisibilityOfNextButton shows it.
			if( mNotificationPrefab == null && mParent != null )
			{
				mNotificationPrefab = Object.Instantiate(mParent) as GameObject;
				mNotificationPrefab.SetActiveRecursively(true);
				GameObject button = GrUnity.findChildRecursively(mNotificationPrefab,"Next");
				if(button != null)
				{
					mNextButton = button.GetComponent<UIButton>();
					GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(mNextButton.name, 
						mNextButton.transform.localPosition, mNextButton.width, mNextButton.height, mNextButton.gameObject);
					mNextButton.setDelegate(OnClickNextButton, null);
					mNextButton.enabled = false;
					mNextButton.Hide(true);
				}
			}
			
			// The text is rewritten every frame, so the next queued message appears as soon as the
			// previous one is removed from index 0.
			mNotificationPrefab.GetComponentInChildren<SpriteText>().Text = message;
			
			// Before removal is requested and while no time has accrued, the pop-up is re-placed
			// at its target with z -48 on every frame.
			if(mCurrentTime == 0.0f && !mRestorePrefab)
			{
				positionMsgObject.z = -48.0f;
				mNotificationPrefab.transform.localPosition = positionMsgObject;
			}
			else
			{
				float time = mNotificationList[mActiveNotification].targetButton;
				
				// Removal requires both RemoveMessage and an expired timer; for example, a
				// button-targeted message goes 2 × 0.2 = 0.4 s after RemoveMessage is set.
				if(mCurrentTime >= (mTime * time) && mRestorePrefab)
				{
					mAnimationFinished = true;
				
					if(mRestorePrefab || mAnimationFinished)
					{
						Object.Destroy(mNotificationPrefab);
						mNotificationPrefab = null;
						mCurrentTime = 0.0f;
						mRestorePrefab = false;
						mNotificationList.RemoveAt(mActiveNotification);
						// If the tutorial manager paused its update for this message, it is
						// resumed, and if the queue has just become empty, the current tutorial's
						// count advances.
						if(GrSingleton<GrTutorialManager>.instance.PauseUpdate)
						{
							GrSingleton<GrTutorialManager>.instance.PauseUpdate = false;
							if(mNotificationList.Count < 1)
         				    	GrSingleton<GrTutorialManager>.instance.CurrentTutorial.increaseCurrentCount();
						}
					}
				}
				else
				{
					mCurrentTime = mCurrentTime + mDeltaTime;
					// While the timer runs, the pop-up's position is published to the current
					// tutorial on each frame.
					if(GrSingleton<GrTutorialManager>.instance.CurrentTutorial != null)
					 GrSingleton<GrTutorialManager>.instance.CurrentTutorial.ParentPosition =
					 							mNotificationPrefab.transform.localPosition;
				}
			}
		}
	}
	
	/// <summary>
	/// Changing this alters the removal delay of every queued message, because mTime is shared and
	/// only scaled per message.
	/// </summary>
	public float TimeForIndividualNotification
	{
		get{return mTime; }
		set{mTime = value; }
	}
	
	public bool RemoveMessage
	{
		get{return mRestorePrefab; }
		set{mRestorePrefab = value; }
	}

	public bool MessageAnimationFinished
	{
		get{return mAnimationFinished; }
		set{mAnimationFinished = value; }
	}
}
