/*
 * Registry of cameras keyed by integer id, with one active camera that receives the forwarded
 * update and input calls. With no camera active, these calls do nothing and return false.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrCameraManager : GrSingleton<GrCameraManager>
{		
	public enum eCameraType { GAME = 0, DEBUG = 1, FRONTEND = 2, MODELVIEW = 3 }
	GrIntDict<GrCamera>	mCameras;
	GrCamera			mCurrent;
	int					mCurrentId;

	public GrCameraManager()
	{
		mCameras = new GrIntDict<GrCamera>();
		mCurrent = null;
		mCurrentId = -1;
	}
	
	~GrCameraManager()
	{
	}

	public void setActive(int id)
	{
		mCurrent = mCameras[id];
		mCurrentId = id;
	}

	public GrCamera getActive()
	{
		return mCurrent;
	}

	public bool hasCameraType(int id)
	{
		return mCameras.ContainsKey(id);
	}

	public int getActiveId()
	{
		return mCurrentId;
	}

	public void add(int id, GrCamera camera)
	{
		mCameras[id] = camera;
	}

	public void remove(GrCamera camera)
	{
		if (camera == mCurrent)
		{
			mCurrent = null;
			mCurrentId = -1;
		}

		// Enumeration restarts after each removal, because changing a Dictionary during foreach
		// invalidates the enumerator. This removes every id that maps to the camera.
		bool didErase;
		do
		{
			didErase = false;
			Dictionary<string, GrCamera> internalDict = mCameras.internalDict;
			foreach (KeyValuePair<string, GrCamera> pair in internalDict)
			{
				if (pair.Value == camera)
				{
					internalDict.Remove(pair.Key);
					didErase = true;
					break;
				}
			}
		} while (didErase);
	}

	public void update()
	{
		if (mCurrent == null)
		{
			return;
		}

		mCurrent.update();
	}

	public bool	processInput()
	{
		if (mCurrent == null)
		{
			return false;
		}

		return mCurrent.processInput();
	}

	public bool processTouchInput()
	{
		if (mCurrent == null)
		{
			return false;
		}

		return mCurrent.processTouchInput();
	}
	
	public void captureScreen(){
		
		// Needs an active camera, since mCurrent is dereferenced without a check. It only sets
		// flags on the first ScreenCapture found under the camera object.
		ScreenCapture screenCapture = mCurrent.cameraObject.GetComponentInChildren<ScreenCapture>();
		
		if(screenCapture!=null){
			
			screenCapture.captureScreen = true;
			screenCapture.frameCaptured = false;
		}
	}
}
