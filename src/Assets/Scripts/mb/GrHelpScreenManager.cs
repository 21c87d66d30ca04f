/*
 * Builds a horizontal strip of help screen sprites in front of a background blocker, slides them
 * toward target positions and tears them down. initializeHelpScreens reads the image count and
 * paths from the GrHelpScreenImagePath singleton, so that data must be loaded first. updateSlide
 * moves one item per call using its Direction and DeltaTime, which the caller sets along with
 * TargetPosition. destroyHelpScreen removes one screen at a time for its first two calls, then
 * destroys the rest and the blocker and turns isVisible off.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-screen slide state: the instantiated sprite, where it should end up, whether it has arrived,
/// and the direction and time divisor updateSlide uses for its step.
/// </summary>
public class HelpItem
{
    public GameObject Item;
    public Vector3    TargetPosition;
    public bool       TargetReached;
    public Vector3    Direction;
    public float      DeltaTime;
    public string     ImagePath;
}

public class GrHelpScreenManager 
{
	List<HelpItem>   mHelpItems;
	GameObject       mBackGroundBlocker;
	Vector2          mLastMousePosition;
	bool             mFirstClickDetected;
	int 			 mActive;
	int              mNextActive;
	bool 			 mAutoSlideEnable;
	Vector3          mCurrentDirection;
	float            mTime;
	bool             mIsVisible;
	float            mScreenWidth;
	int              mCurrentScreen;
	
	/// <summary>
	/// All help items sit at this z; the blocker is placed at mDepth + 0.5, i.e. -19.5.
	/// </summary>
	float            mDepth	= -20.0f;
	
	public GrHelpScreenManager()
	{
		mHelpItems = new List<HelpItem>();
		resetParameters();
	}

	/// <summary>
	/// Only the slide and input state is reset; mHelpItems, mCurrentScreen and mIsVisible are left
	/// as they are.
	/// </summary>
	public void resetParameters()
	{
		mFirstClickDetected = false;
		mActive 			= 0;
		mAutoSlideEnable 	= false;
		mCurrentDirection 	= Vector3.zero;
		mLastMousePosition  = Vector2.zero;
		mTime               = 0.0f;
	}
    //--------------------------------------------------------------------------
    public void initializeHelpScreens()
    {	
		resetParameters();

        mBackGroundBlocker = Object.Instantiate(Resources.Load("Core/Prefabs/BackGroundBlocker")) as GameObject;
		mBackGroundBlocker.transform.position = new Vector3(0, 0, mDepth + 0.5f);
		
		mIsVisible         = true;
        Object helpItemToLoad = null;

        helpItemToLoad = Resources.Load("Core/Prefabs/HelpItemiPhone");

        // mCurrentScreen counts front screens removed by destroyHelpScreen, so a fresh build
        // starts it at zero.
        mCurrentScreen = 0;
        int totalScreens = GrSingleton<GrHelpScreenImagePath>.instance.getTotalImages();
        for (int index = 0; index < totalScreens; ++index)
        {
            Vector3 tempPosition= new Vector3(0, 0, mDepth);
            HelpItem currentItem= new HelpItem();
            GameObject helpItem	= Object.Instantiate(helpItemToLoad) as GameObject;
            HelpItem_info helpItemInfo = helpItem.GetComponent<HelpItem_info>();
            helpItemInfo.setTextForId(string.Format("{0}/{1}",index+1,totalScreens));
            string imageToSet = GrSingleton<GrHelpScreenImagePath>.instance.getImagePath(index);
            helpItemInfo.setSpriteImage(imageToSet);
            SimpleSprite helpItemSprite= helpItem.GetComponent<SimpleSprite>();

            // The sprite is stretched to the full screen width and half the screen height, e.g. a
            // 480x320 sprite on a 960x640 screen gets scale (2, 1).
            float scaleWidth = Screen.width * 1.0f / helpItemSprite.width;
            float scaleHeight = Screen.height*0.5f/ helpItemSprite.height;
 			
			// Ends up holding the width of the last sprite built.
			mScreenWidth = helpItemSprite.width;
			
			helpItem.transform.localScale = new Vector3(scaleWidth,scaleHeight,1);
			// Each item is offset by its index times the unscaled sprite width, e.g. width 480
			// gives x = 0, 480, 960; items still in the list from an earlier build push new ones
			// further right.
			helpItem.transform.position   = tempPosition+((float)mHelpItems.Count * new Vector3(helpItemSprite.width,0,0));
			
			GrDebug.log(string.Format(" screen width {0}  transformpos {1} spritewidht {2} ",mScreenWidth,helpItem.transform.position.x,helpItemSprite.width));
			helpItemSprite.RenderCamera = helpItemInfo.id.RenderCamera;
			currentItem.Item            = helpItem;
			// Every item starts with the origin as its target, so a slide moves it toward x = 0
			// unless the caller changes TargetPosition.
			currentItem.TargetPosition  = new Vector3(0,0,mDepth);
			currentItem.TargetReached   = false;
			currentItem.ImagePath 		= imageToSet;
			mHelpItems.Add(currentItem);
		}

        
    }
    //---------------------------------------------------------------------------
    public void updateHelpScreen()
    {

    }
    //---------------------------------------------------------------------------
    public void updateSlide(int i)
    {
		// Only an empty list is guarded; i must be a valid index into mHelpItems.
		if (mHelpItems.Count == 0)
			return;
		
		Vector3 currentPosition = mHelpItems[i].Item.transform.position;
		Vector3 targetPosition  = mHelpItems[i].TargetPosition;
		Vector3 direction       = mHelpItems[i].Direction;
        // A zero or positive x direction moves right until x passes the target, then snaps to it;
        // the step is deltaTime * 500 * Direction / DeltaTime, e.g. 0.02 s with Direction (1,0,0)
        // and DeltaTime 1 moves 10 units per frame.
        if (direction.x >= 0)
        {
            if (currentPosition.x < targetPosition.x )
            {
                currentPosition     = currentPosition + (Time.deltaTime * 500.0f * direction/mHelpItems[i].DeltaTime);
                // z is forced back to mDepth so any z in Direction cannot push the item off the
                // help layer.
                currentPosition.z   = mDepth ;
                mHelpItems[i].Item.transform.position = currentPosition;
            }
            else
            {
                targetPosition.z    = mDepth;
                mHelpItems[i].Item.transform.position = targetPosition;
                mHelpItems[i].TargetReached           = true;
            }
        }
        // The negative case mirrors the one above, moving left until x falls to the target; a zero
        // x direction is handled only by the first branch.
        if (direction.x < 0)
        {
            if (currentPosition.x > targetPosition.x) 
            {
                currentPosition     = currentPosition + (Time.deltaTime * 500.0f * direction/mHelpItems[i].DeltaTime);
                currentPosition.z   = mDepth;
                mHelpItems[i].Item.transform.position = currentPosition;
            }
            else
            {
                targetPosition.z    = mDepth;
                mHelpItems[i].Item.transform.position = targetPosition;
                mHelpItems[i].TargetReached           = true;
            }
        }
    }

    public bool destroyHelpScreen()
    {
        // The first two calls (mCurrentScreen 0 and 1) drop just the front screen and return
        // false; they need a second item in the list, because the new front is repositioned right
        // after the removal.
        if (mCurrentScreen < 2)
        {
            ++mCurrentScreen;
            Object.Destroy(mHelpItems[0].Item);
            mHelpItems.RemoveAt(0);

            // Only x is reset to 0 so the new front screen is centred; y and z are kept.
            mHelpItems[0].Item.transform.position = new Vector3(0, mHelpItems[0].Item.transform.position.y, mHelpItems[0].Item.transform.position.z);

            return false;
        }
        else
        {
            // The third call destroys every remaining item and the blocker and returns true so the
            // caller knows the help screens are gone.
            mIsVisible = false;
            while (mHelpItems.Count > 0)
            {
                GameObject tempObject = mHelpItems[0].Item;
                Object.Destroy(tempObject);
                mHelpItems.RemoveAt(0);
            }
            Object.Destroy(mBackGroundBlocker);
            return true;
        }
    }

	public bool isVisible
	{
		get{ return mIsVisible;}
	}

	
}
