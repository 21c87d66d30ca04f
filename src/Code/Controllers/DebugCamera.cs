/*
 * Free-look debug camera. Dragging with the mouse or a touch accumulates Euler angles, and Shift
 * collects a movement that update applies once in local space and then clears. update does not
 * call the base, so mCamera stays the main camera found at construction.
 */
using UnityEngine;

public class DebugCamera : GrCamera 
{

	bool				mRotating = false;
	Vector2 			mDragStartPoint = new Vector2(0.0f, 0.0f);
	Vector3 			mRotation = new Vector3(0.0f, 0.0f, 0.0f);
	Vector2 			mMousePosition = new Vector2(0.0f, 0.0f);
	float				mRotationSpeed = 8.0f; 
	Vector3				mShift = Vector3.zero;
	float				mTranslationSpeed = 8.0f;

	public DebugCamera() : base()
	{
	}
	
	public override void update()
	{
		if (mCamera != null)
		{			
			// Overwrites the transform rotation every frame, so setRotation is the way to seed it.
			mCamera.transform.rotation = Quaternion.Euler(mRotation);

			// Move
			mCamera.transform.Translate(mShift*Time.deltaTime*mTranslationSpeed);
			mShift = Vector3.zero;
		}
	}
	
	public void		Shift(Vector3 shiftVec)
	{
		mShift += shiftVec;
	}

	public override bool processInput()
	{		
		mMousePosition = Input.mousePosition;

		if (Input.GetMouseButtonDown(0))
		{
			mDragStartPoint = mMousePosition;
			mRotating = true;
		}

		if (mRotating && Input.GetMouseButtonUp(0))
		{
			mRotating = false;
		}
		
		if (mRotating)
		{
			return processRotating();
		}

		return false;
	}

	public override bool processTouchInput()
	{
		if(Input.touchCount > 0)
		{
			var touch = Input.GetTouch(0);

			if (GrTouchManager.instance.isEzGuiInput(touch.fingerId))
			{
				return false;
			}
			mMousePosition = touch.position;

			if (!mRotating)
			{
				mDragStartPoint = mMousePosition;
				mRotating = true;
			}
			
			if (mRotating && touch.phase == TouchPhase.Moved)
			{
				return processRotating();
			}
		}
		
		if (mRotating && (Input.touchCount == 0))
		{
			mRotating = false;
		}

		return false;
	}


	public bool		processRotating()
	{
		// Uses the drag since the last call. A move of (10, 5) at speed 8 and delta 0.02 adds
		// (-0.8, 1.6, 0): horizontal drag turns yaw and vertical drag turns pitch.
		Vector2 diffVec = mMousePosition - mDragStartPoint;

		Vector3 rotAmount = diffVec*mRotationSpeed*Time.deltaTime;
		mRotation += new Vector3(-rotAmount.y, rotAmount.x, 0.0f);

		mDragStartPoint = mMousePosition;

		return true;
	}

	public void	setRotation(Vector3 rotation)
	{
		mRotation = rotation;
	}

	public void	render()
	{
	}
}
