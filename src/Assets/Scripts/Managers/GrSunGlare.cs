/*
 * Draws a sun glare in two layers. Each GrLensFlare is a sprite image on the 2D camera, placed
 * along the line from the sun's centred viewport point. GrLensFlareManager owns those images plus
 * a full-screen white-out overlay that fades in as that line gets shorter. The manager is
 * constructed first; onDataLoaded then supplies the XML naming the sun object and listing
 * lens_flare nodes. While active, update reads the sun object without a null check, so it needs
 * that load done. applyXRay swaps the sun's LensFlare asset between its original flare and a
 * matching "-xray" resource.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class GrLensFlare
{
	private GameObject mImageObject;
	private Color mColor;
	private float mDistanceRatio;
	private Camera mCamera;
	private Vector2 mSize;

	/// <summary>
	/// Missing XML values default to ratio 0, white, no image change and a zero size. A camera
	/// named "Camera2d" must exist, or the sprite gets no render camera.
	/// </summary>
	public GrLensFlare(XmlNode node)
	{
		mDistanceRatio = GrXml.getFloat(node, "distance_ratio", 0f);
		mColor = GrXml.getColor(node, "color", Color.white);
		mImageObject = UnityEngine.Object.Instantiate(Resources.Load("Effects/LensFlares/PrefabLensFlareImage")) as GameObject;
		Sprite sprite = mImageObject.GetComponent<Sprite>();
		mCamera = null;
		foreach (Camera camera in Camera.allCameras)
		{
			if (camera.name == "Camera2d")
			{
				mCamera = camera;
				break;
			}
		}
		sprite.RenderCamera = mCamera;
		
		string imageName = GrXml.getString(node, "image", null);
		if (imageName != null)
		{
			GrEzGui.setImage(mImageObject, imageName);
		}
		mSize = GrXml.getVector2(node, "size", Vector2.zero);
		sprite.SetSize(mSize.x, mSize.y);
		sprite.SetColor(mColor);
	}

	public void update(Vector3 sunPosition, Vector3 normal, float length, float deltaTime)
	{
		Camera camera = Camera.main;
		// Steps from the given point along normal by length times the ratio: ratio 0 keeps the
		// point, and ratio 1 reaches the far end of the vector the manager measured. The result is
		// converted through the 2D camera and placed at a fixed depth of 100.
		Vector3 viewPosition = (sunPosition + (normal * length * mDistanceRatio));
		Vector3 screenPosition = mCamera.ViewportToScreenPoint(viewPosition); 
		screenPosition.z = 100f;
		mImageObject.transform.localPosition = screenPosition;
	}

	public void setActive(bool value)
	{
		mImageObject.SetActiveRecursively(value);
	}
}

public class GrLensFlareManager
{
	private GameObject mSunObject;
	private GameObject mWhiteOutObject;
	private Texture2D mWhiteOutTexture;
	private Camera mCamera;
	private List<GrLensFlare> mLensFlares;
	/// <summary>
	/// Viewport-space distance below which the white-out appears; it stays 0 until data loads, so
	/// no white-out shows before then.
	/// </summary>
	private float mWhiteOutDistanceStart;
	private Color mWhiteOutColorMax;
	private bool mWhiteOutActive;
	private bool mActive;
	private Flare mColouredFlare;
	private Flare mXRayFlare;
	private LensFlare mLensFlareObj;
	private bool mXRayLensFlareAdded;

	public GrLensFlareManager()
	{
		mLensFlares = new List<GrLensFlare>();
		mCamera = null;
		foreach (Camera camera in Camera.allCameras)
		{
			if (camera.name == "Camera2d")
			{
				mCamera = camera;
				break;
			}
		}
		// The white-out is a 1x1 texture stretched over a sprite 1.1 times the 2D camera's view,
		// so its single pixel sets the overlay colour. orthographicSize times 2 is the full view
		// height.
		mWhiteOutObject = UnityEngine.Object.Instantiate(Resources.Load("Core/GUI/Generic/UiPrefabWhiteOut")) as GameObject;
		mWhiteOutTexture = new Texture2D(1, 1);
		Sprite s = mWhiteOutObject.GetComponent<Sprite>();
		float halfCameraHeight = mCamera.orthographicSize * 2.0f;
		float halfCameraWidth = mCamera.aspect * halfCameraHeight;

		s.SetSize(halfCameraWidth * 1.1f, halfCameraHeight * 1.1f);
		s.SetTexture(mWhiteOutTexture);
		mWhiteOutTexture.SetPixel(0, 0, new Color(1f, 1f, 1f, 0.5f));
		mWhiteOutTexture.Apply();
		mWhiteOutActive = false;
		mWhiteOutObject.active = mWhiteOutActive;
		// Runs before any data is loaded, while mSunObject is null and no flares exist, which
		// setActive allows for.
		setActive(true);
	}

	public void onDataLoaded(object assetData, string assetPath)
	{
		TextAsset textAsset = assetData as TextAsset;
		GrXmlReader xmlReader = new GrXmlReader(textAsset, assetPath);
		XmlDocument xmlDoc = xmlReader.getDoc();
		if (!loadData(xmlDoc))
		{
			GrDebug.error(string.Format("Failed to load the lens flare file '{0}'.", assetPath));
		}
	}

	public void update(float deltaTime)
	{
		if (!mActive)
		{
			return;
		}
		Vector3 sunPosition = mSunObject.transform.position;
		Camera camera = Camera.main;
		Vector3 sunPoint = camera.WorldToViewportPoint(sunPosition);
		Vector3 eyePoint = camera.WorldToViewportPoint(camera.transform.position);  
		// Shifting by 0.5 makes the sun point relative to the viewport centre; length is its
		// distance from eyePoint with z dropped.
		sunPoint -= new Vector3(0.5f, 0.5f, 0);  
		Vector3 sunScreenPoint = camera.WorldToScreenPoint(sunPosition); 
		sunPoint.z = 0;  
		eyePoint.z = 0;
		Vector3 center = eyePoint - sunPoint;
		float length = center.magnitude;
		Vector3 normal = center.normalized;
		// For example, start 0.4 and length 0.1 give a ratio of 0.75 before sineSmooth, which then
		// scales the max colour.
		mWhiteOutActive = length < mWhiteOutDistanceStart;

		//set Color is a time consuming function
		if (mWhiteOutActive) {
			float whiteOutDistance = mWhiteOutDistanceStart;
			float distanceRatio = 1f - (length / whiteOutDistance);
			distanceRatio = GrMaths.sineSmooth(distanceRatio);
			Color currentColor = mWhiteOutColorMax * distanceRatio;
			mWhiteOutTexture.SetPixel(0, 0, currentColor);
			mWhiteOutTexture.Apply();
		}

		mWhiteOutObject.active = mWhiteOutActive;
		foreach (GrLensFlare lensFlare in mLensFlares)
		{
			lensFlare.update(sunPoint, normal, length, deltaTime);
		}
	}

	public void toggle()
	{
		setActive(!mActive);
	}

	public void setActive(bool value)
	{
		// Hiding turns the white-out off at once; showing leaves it for the next update to decide.
		mActive = value;
		if (mSunObject != null)
		{
		mSunObject.SetActiveRecursively(mActive);
		}
		if (!mActive && mWhiteOutObject != null)
		{
			mWhiteOutObject.active = false;
		}
		foreach (GrLensFlare lensFlare in mLensFlares)
		{
			lensFlare.setActive(value);
		}
	}

	public bool isActive
	{
		get { return mActive; }
	}

	private void clear()
	{
		mLensFlares.Clear();
	}

	private bool loadData(XmlDocument xmlDoc)
	{
		// Old flares are cleared first, so a reload replaces them. The sun object must exist and
		// carry a LensFlare in its children, and Effects/LensFlares must hold that flare's name
		// with "-xray" appended.
		clear();
		XmlNode rootNode = xmlDoc["lens_flare_data"];
		if (rootNode == null)
		{
			return false;
		}
		mWhiteOutDistanceStart = GrXml.getFloat(rootNode, "whiteout_distance_start", 0f);
		mWhiteOutColorMax = GrXml.getColor(rootNode, "whiteout_max_color", new Color(0f, 0f, 0f, 0f));
		string sunObjectName = GrXml.getString(rootNode, "sun_object", null);
		mSunObject = GameObject.Find(sunObjectName);
		GrDebug.assert(mSunObject != null, string.Format("Cannot find sun object {0} in scene.", sunObjectName));
		mLensFlareObj = mSunObject.GetComponentInChildren<LensFlare>();
		mColouredFlare = mLensFlareObj.flare;
		string flareResourcePath = string.Format("Effects/LensFlares/{0}-xray", mLensFlareObj.flare.name);
		UnityEngine.Object res = Resources.Load(flareResourcePath);
		GrDebug.assert(res != null, string.Format("Cannot find xray flare resource '{0}'.", flareResourcePath));
		mXRayFlare = UnityEngine.Object.Instantiate(res) as Flare;
		GrDebug.assert(mXRayFlare != null, string.Format("Cannot instiantiate xray flare resource '{0}'.", flareResourcePath));

		for (XmlNode node = rootNode.FirstChild; node != null; node = node.NextSibling)
		{
			if (node.Name == "lens_flare")
			{
				GrLensFlare lensFlare = new GrLensFlare(node);
				if (lensFlare == null)
				{
					return false;
				}
				// New flares take the current active state, so loading while hidden keeps them
				// hidden.
				lensFlare.setActive(mActive);
				mLensFlares.Add(lensFlare);
			}
		}
		return true;
	}

	public void applyXRay(bool apply)
	{
		// Does nothing before data loads. The flag stops repeated calls from reassigning, and
		// turning X-ray off restores the flare saved at load.
		if(mLensFlareObj != null)
		{
			if (apply)
			{
				if (!mXRayLensFlareAdded)
				{
					mLensFlareObj.flare = mXRayFlare;
					mXRayLensFlareAdded = true;
				}
			}
			else
			{
				if (mXRayLensFlareAdded)
				{
					mLensFlareObj.flare = mColouredFlare;
					mXRayLensFlareAdded = false;
				}
			}
		}
	}

	public void destroy()
	{
		// Destroys the sun GameObject and drops the flare references, after which applyXRay does
		// nothing.
		if (mSunObject != null)
		{
			UnityEngine.Object.Destroy(mSunObject);
		}
		mSunObject = null;
		mColouredFlare = null;
		mXRayFlare = null;
		mLensFlareObj = null;
	}
}
