/*
 * Cycles through this object's children, showing one at a time and hiding the rest each frame.
 * Every mTimeCycle seconds it moves to the next child, waits mHoldTime, then activates it and
 * drives its Meteor_ASW02 Update by hand while no hold is running.
 */
using UnityEngine;

public class Meteor : MonoBehaviour 
{
	
	public float mHoldTime = 3.0f;
	
	GameObject[] mChildrenObjects = null;
	float mTimeCycle;
	float mCurrentTime;
	float mCurrentHoldTime;
	
	int mCurrentID;
	
	bool mHoldTimeActivated;
	
	// Use this for initialization
	void Start () 
	{
		mCurrentTime = 0.0f;
		mTimeCycle = 0.5f;
		mCurrentID = 0;
		mCurrentHoldTime = 0.0f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		MainGame lMainGame = Main.instance.currentGameMode as MainGame;
		if( lMainGame == null )
		{
			return;	
		}
		
		// Paused or screen-capture states freeze all timers.
		if( lMainGame.getState() == MainGame.eState.Paused || lMainGame.getState() == MainGame.eState.ScreenCapture )
		{
			return;	
		}
		if( mChildrenObjects == null )
		{
			mChildrenObjects = GrUnity.getChildObjects(gameObject);
		}
		if( mHoldTimeActivated == false )
		{
			mCurrentTime += Time.deltaTime;
		}	
		for( int i = 0; i < mChildrenObjects.Length; i++ )
		{
			if( i != mCurrentID )
			{
				mChildrenObjects[i].SetActiveRecursively(false);
			}
		}
		
		// Example: with cycle 0.5 and hold 3, index 0 moves to 1 after 0.5 s, and child 1 is shown
		// about 3 s later; the index wraps to 0 past the last child.
		if( mCurrentTime > mTimeCycle )
		{
			mCurrentTime = 0;		
			mCurrentID ++;
			mHoldTimeActivated = true;
			if( mCurrentID >= mChildrenObjects.Length )
			{
				mCurrentID = 0;
			}
		}
		
		if( mHoldTimeActivated == true )
		    mCurrentHoldTime += Time.deltaTime;
		if( ! mChildrenObjects[ mCurrentID ].active )
		{
			if( mCurrentHoldTime > mHoldTime )
			{
				mChildrenObjects[ mCurrentID ].SetActiveRecursively( true );
				mHoldTimeActivated = false;
				mCurrentHoldTime = 0;			
			}
		}
		
		if( mHoldTimeActivated == false )
		{
			mChildrenObjects[ mCurrentID ].GetComponent<Meteor_ASW02>().Update();
		}
		
		
	}
}
