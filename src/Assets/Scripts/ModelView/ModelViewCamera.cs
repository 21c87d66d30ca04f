/*
 * Camera for the model viewer. Shift calls add up into one pending offset, which update applies as
 * a single frame-scaled translation and then clears; reset restores the pose read from the camera
 * at construction.
 */
using UnityEngine;

public class ModelViewCamera : GrCamera
{
	public ModelViewCamera()
	{
		mInitialRotation = mCamera.transform.rotation;
		mInitialPosition = mCamera.transform.position;
	}
	
	~ModelViewCamera()
	{

	}
	
	public override void update()
	{
		// One-argument Translate moves along the camera's own local axes.
		mCamera.transform.Translate(mShift * Time.deltaTime * mTranslationSpeed);
		mShift = Vector3.zero;
	}
	
	public void reset()
	{
		mCamera.transform.position = mInitialPosition;
		mCamera.transform.rotation = mInitialRotation;
		mShift = Vector3.zero;
	}
	
	public void Shift( Vector3 shiftVec )
	{
		mShift += shiftVec;
	}
	
	public override bool processInput()
	{
		return true;
	
	}
	public override bool processTouchInput()
	{
		return true;
	}
	
	public void render()
	{
	}
	
	#region members
	Vector3 mInitialPosition;
	Quaternion mInitialRotation;
	
	Vector3 mShift = Vector3.zero;
	float mTranslationSpeed = 1.0f;
	#endregion members
}
