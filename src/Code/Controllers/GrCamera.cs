/*
 * Wraps Unity's main camera, with virtual update and input hooks that return false when unhandled.
 * The base update re-reads Camera.main every frame.
 */
using UnityEngine;

public class GrCamera 
{
	protected Camera	mCamera;

	public GrCamera()
	{
		mCamera = Camera.main;
	}

	~GrCamera()
	{

	}
	
	public virtual void update()
	{
		mCamera = Camera.main;
	}

	public virtual bool processInput()
	{
		return false;
	}

	public virtual bool	processTouchInput()
	{
		return false;
	}

	public Vector3 getScreenToWorldPoint(float xPos, float yPos)
	{
		// Uses the near clip plane as the depth, so the point lies on that plane.
		return mCamera.ScreenToWorldPoint(new Vector3(xPos, yPos, mCamera.nearClipPlane));
	}

	public Vector3 getWorldToScreenPoint(Vector3 point)
	{
		return mCamera.WorldToScreenPoint(point);
	}

	public float 	getNearClipPlane()
	{
		return mCamera.nearClipPlane;
	}

	public float 	getFarClipPlane()
	{
		return mCamera.farClipPlane;
	}

	public Transform getTransform()
	{
		return mCamera.transform;
	}

	public Vector3	getDirection()
	{
		// Column 2 of the local-to-world matrix is the transform's z axis in world space.
		return mCamera.transform.localToWorldMatrix.GetColumn(2);
	}

	public Camera	mainCamera
	{
		get{ return mCamera;}
	}

	public GameObject cameraObject
	{
		get{ return mCamera.gameObject; }
	}

	public float fieldOfView
	{
		get{ return mCamera.fieldOfView; }
	}
}
