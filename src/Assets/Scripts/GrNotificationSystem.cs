/*
 * Queues notifications and shows them one at a time in a single instantiated prefab. The prefab
 * slides down from above the top edge, holds for mTime seconds, slides back up, and is then reset
 * for the next entry. addNotification creates the prefab on first use. updateNotification must be
 * called every frame: it fills the prefab from the queue head and drives the slide through
 * updateStickToUp. mNotificationDataSet makes sure each entry is written into the prefab once.
 * Clearing everything and finishing an entry both tell GrPushNotificationManager to reset.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrNotificationSystem : GrSingleton<GrNotificationSystem>
{
	/// <summary>
	/// The slide in updateStickToUp is the same for every style; only setInitialPosition treats a
	/// value other than Stick_To_Top differently.
	/// </summary>
	public enum NotificationStyle
	{
		Stick_To_Top,
		count
	}
	
	public class NotificationPrefab
	{
		public GameObject Prefab;
		public bool Active; 
	}
	
	struct NotificationData
	{
		public string mTitle;
		public string mDescription;
		public string mIconPath;
	}
	
	private List<NotificationData> mNotificationList;
	private GameObject mNotificationPrefab;
	private GameObject mTextBody;
	private GameObject mTextTitle;
	private GameObject mIcon;
	
	private GameObject mNotificationPrefabResouce;
	
	private NotificationStyle mNotificationStyle;
	
	/// <summary>
	/// mTime is how long, in seconds, a notification holds in place. mCurrentTime accumulates
	/// during the hold and goes back to 0 when the entry leaves. mActiveNotification stays 0 in
	/// this class, so the queue head is always shown.
	/// </summary>
	private float mTime;
	private float mCurrentTime;
	private int  mActiveNotification;
	private float mSpeed;
	private float mPrefabWidth;
	private float mPrefabHeight;
	
	private bool mProcessNotification = true;

	private float left;
	private float right;
	private float top;
	private float buttom;
	
	private float mScreenWidth = 1024f;
	private float mScreenHeight = 768f;
	
	private float mDeltaTime;
	private bool mNotificationDataSet;


	public GrNotificationSystem()
	{
		mNotificationList = new List<NotificationData>();

		mActiveNotification = 0;

		mTime = 2f;
		mCurrentTime = 0f;
		mSpeed = 200f;
		mDeltaTime = Time.deltaTime;
		
		// The template is loaded once here; createNotificationPrefab instantiates a copy of it.
		mNotificationPrefabResouce = Resources.Load("Core/GUI/Generic/UIPrefabNotificationInGame") as GameObject;
	}
	
	public void createNotificationPrefab()
	{
		
		mNotificationPrefab = Object.Instantiate(mNotificationPrefabResouce) as GameObject;
		mPrefabWidth = mNotificationPrefab.GetComponentInChildren<UISprite>().width;
		mPrefabHeight = mNotificationPrefab.GetComponentInChildren<UISprite>().height;
		
		mTextBody = GrUnity.findChildRecursively(mNotificationPrefab, "Challenge0_Status");
		mTextTitle = GrUnity.findChildRecursively(mNotificationPrefab, "Challenge0_Header");
		mIcon = GrUnity.findChild(mNotificationPrefab, "Icon");
		// Bounds of a 1024 by 768 area centred on the origin: left -512, right 512, top 384,
		// bottom -384.
		left = - mScreenWidth / 2f;
		top = mScreenHeight / 2f;
		right = mScreenWidth / 2f;
		buttom = - mScreenHeight / 2f;

	}
	
	public void addNotification(string name, string title, string iconPath)
	{	
		// Entries with an empty description are dropped, while the title and icon path may be
		// empty.
		if(string.IsNullOrEmpty(name))
		{
			return;
		}
		
		// The prefab is created lazily, so updateNotification returns early until the first
		// notification arrives.
		if(mNotificationPrefab == null)
		{
			
			createNotificationPrefab();
			setInitialPosition();
		}

		NotificationData info = new NotificationData();
		info.mTitle = title;
		info.mDescription = name;
		info.mIconPath = iconPath;
		mNotificationList.Add(info);
	}
	 
	/// <summary>
	/// Parks the prefab off screen, either above the top edge by a full prefab height or left of
	/// the left edge by its width plus 30 units.
	/// </summary>
	public void setInitialPosition()
	{
		if(mNotificationStyle == NotificationStyle.Stick_To_Top)
		{
			Vector3 position = mNotificationPrefab.transform.localPosition;
			position.x = 0f;
			position.y = top + mPrefabHeight;
			mNotificationPrefab.transform.localPosition = position;
		}
		else
		{
			Vector3 position = mNotificationPrefab.transform.localPosition;
			position.y = 0f;
			position.x = left - mPrefabWidth - 30f;
			mNotificationPrefab.transform.localPosition = position;
		}
	}
	
    public void updateNotification()
    {
		if(!mProcessNotification)
		{
			return;
		}
		if(mNotificationPrefab == null)
		{
			return;
		}
		setNotificationData();
		updateStickToUp();
	}
	
	public void setNotificationData()
	{
		// Runs once per entry, because the flag is cleared only when the entry is removed or
		// everything is cleared; this stops the text being rewritten every frame.
		if(mNotificationList.Count > 0 && !mNotificationDataSet)
		{
			mNotificationDataSet = true;
			NotificationData info = mNotificationList[mActiveNotification];
			string title = info.mTitle;
			string name = info.mDescription;
		
			mNotificationPrefab.SetActiveRecursively(true);

			mTextBody.GetComponentInChildren<SpriteText>().Text = name;
			mTextTitle.GetComponentInChildren<SpriteText>().Text = title;
	
		    // Titles containing "achievement" in any letter case get a wider vertical gap between
		    // title and body.
		    if(title.ToLower().Contains("achievement"))
			{
				Vector3 pos = mTextTitle.transform.localPosition;
				pos.y = 37f;
				mTextTitle.transform.localPosition = pos;
				pos = mTextBody.transform.localPosition;
				pos.y = -18f;
				mTextBody.transform.localPosition = pos;
			}
			else
			{
				Vector3 pos = mTextTitle.transform.localPosition;
				pos.y = 18f;
				mTextTitle.transform.localPosition = pos;
				pos = mTextBody.transform.localPosition;
				pos.y = -10f;
				mTextBody.transform.localPosition = pos;
			}
			
			// The icon object is shown whenever a path is given, even if the texture fails to
			// load, in which case the previous texture remains.
			if(!string.IsNullOrEmpty(info.mIconPath))
			{
				Texture2D image = Resources.Load(info.mIconPath, typeof(Texture2D)) as Texture2D;
				if(mIcon != null)
				{
					mIcon.SetActiveRecursively(true);
				}
				
				if(image != null)
				{
					Sprite sprite = mNotificationPrefab.GetComponentInChildren<Sprite>();
					if(sprite != null)
					{
						sprite.SetTexture(image);
					}
				}
			}
			else
			{
				if(mIcon != null)
				{
					mIcon.SetActiveRecursively(false);
				}
			}
		}
	}
	
	public void updateStickToUp()
	{
		mDeltaTime = Time.deltaTime;
		if(mNotificationList.Count > 0)
		{
			// Resting y for the prefab: with top 384 and a prefab height of 100, yPos is 384 - 50
			// + 35 = 369.
			float yPos = top - ( mPrefabHeight / 2f) + 35f;
			// Phase one slides the prefab down at mSpeed units per second while it is above the
			// resting y. The mCurrentTime == 0 test ends this phase once the hold has begun.
			if(Mathf.Abs(mNotificationPrefab.transform.localPosition.y - yPos) > 0.1f
				&& yPos < mNotificationPrefab.transform.localPosition.y && mCurrentTime == 0)
			{
				Vector3 newPosition = mNotificationPrefab.transform.localPosition;
				newPosition.y -= mDeltaTime * mSpeed;
				mNotificationPrefab.transform.localPosition = newPosition;
			}
			else
			{
				// Phase three: after the hold, the prefab slides up until it passes top plus its
				// height. The entry is then removed, the timer and flag are reset, and the prefab
				// is parked again for the next entry.
				if(mCurrentTime >= mTime)
				{
					if(mNotificationPrefab.transform.localPosition.y < top + mPrefabHeight )
					{
						Vector3 newPosition = mNotificationPrefab.transform.localPosition;
						newPosition.y += mDeltaTime * mSpeed;
						mNotificationPrefab.transform.localPosition = newPosition;
					}
					else
					{
						mNotificationList.RemoveAt(mActiveNotification);
						mCurrentTime = 0;
						
						setInitialPosition();
						mNotificationDataSet = false;
						
						GrSingleton<GrPushNotificationManager>.instance.resetParameters();
					}
				}
				else
				{
					// Phase two snaps the prefab exactly to the resting y and accumulates hold
					// time; with mTime 2 at 60 frames per second, this lasts about 120 frames.
					Vector3 newPosition = mNotificationPrefab.transform.localPosition;
					newPosition.y = yPos;
					mNotificationPrefab.transform.localPosition = newPosition;
					mCurrentTime += mDeltaTime;
				}
			}
		}
	}
	
	public void removeAllNotification()
	{
		if(mNotificationList.Count > 0)
		{
			mNotificationList.Clear();
		}
		
		if(mNotificationPrefab != null)
		{
			Object.Destroy(mNotificationPrefab);
			mNotificationPrefab = null;
		}
		
		mNotificationDataSet = false;
		
		GrSingleton<GrPushNotificationManager>.instance.resetParameters();
		
	}
	
	/// <summary>
	/// Only resets the slide speed and leaves the prefab and queue as they are.
	/// </summary>
	public void destroyPopUp()
	{
		mSpeed = 200f;
	}
	
	public bool ProcessNotification
	{
		get{return mProcessNotification;}
		set{mProcessNotification = value;}
	}
		
	public NotificationStyle Style
	{
		get{return mNotificationStyle;}
		set{mNotificationStyle = value;}
	}
	
	public float TimeForIndividualNotification
	{
		get{return mTime;}
		set{mTime = value;}
	}
}
