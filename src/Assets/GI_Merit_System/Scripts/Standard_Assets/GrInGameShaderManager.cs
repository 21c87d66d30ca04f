/*
 * Switches the scene between normal, X-ray, grey and infrared looks by swapping the shader on
 * renderers of animals and of objects on layers 9, 10, 11 and 14. Each swap records the renderer's
 * previous shader in mModifiedGameObjects. renderSceneWithNormalVision walks that list backwards
 * to put shaders back, and keeps animal entries when colliders are shown. setState performs the
 * swap once per change, while update must run each frame to fade the grey intensity or animate the
 * infrared noise and scan-line overlays. Which X-ray and infrared shaders get loaded depends on
 * the level, the platform tier and the game mode.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

public class GrInGameShaderManager
{
	public enum eRenderObjects { Animal, StaticObjects, Scene, Count}
	public enum eRenderState { Normal, XRay, Gray, Infrared, Any, Count }

	/// <summary>
	/// Holds one entry per replaced shader, storing what to restore. destroy sets it to null.
	/// </summary>
	List<PreviousObjects> mModifiedGameObjects = null;

	float mGreyIntensity;
	Shader mXRayShaderForAnimals;
	Shader mXRayForDiffuse;
	Shader mXRayForTransparent;
	Shader mXRayForTransparentCutOut;
	
	Shader mFriendShaderForAnimals;
	
	Shader mGreySaturationDiffuse;
	Shader mGreySaturationTransparent;
	
	Shader mInfraredForAnimals;
	Shader mInfraredDiffuse;
	Shader mInfraredTransparent;
	Shader mInfraredTransparentCutOut;
	Shader mInfraredSky;

	/// <summary>
	/// Count marks that there is no previous state until setState first changes state. mState
	/// starts at Normal, the enum's first value.
	/// </summary>
	eRenderState mPrevState = eRenderState.Count;
	eRenderState mState;
	
	//NOISEOVERLAY
	GameObject mNoiseOverlay;
	GameObject mScanLineOverlay;
	GameObject mVignetteOverlay;
	float mPauseNoiseTime;
	float mCurrentNoiseTime;
	float mOffset;
	/// <summary>
	/// Scrolls the scan-line texture at this many UV units per second; see updateNoiseOverlay.
	/// </summary>
	float mScrollSpeed = 1.8f;
	
	Texture2D mColorSpectrum;
	Texture2D mVignetteMask;
	
	public GrInGameShaderManager ()
	{
		mXRayShaderForAnimals = Shader.Find("GI/XRay");

		// The friend highlight shader is loaded only in Stampede mode, so mFriendShaderForAnimals
		// stays null in other modes.
		if(Globals.sGameMode == Globals.EGameMode.Stampede)
		{
			mFriendShaderForAnimals = Shader.Find("GI/FriendHighlight");
		}
		
		GrLevelData data = GrSingleton<GrLevelManager>.instance.getCurrentLevelData ();
		
		GrInGameMission mission = Main.instance.playerProfile.currentMission;

        // Scene X-ray shaders load only outside night missions, and infrared shaders only outside
        // day missions; with no current mission both sets load. In a night mission the X-ray
        // static-object fields therefore stay null.
        if (mission == null || !data.isNightLevel)
        {
            // The low tier gets the plain X-ray set. Otherwise the second set loads, with a
            // separate cut-out variant on the high tier.
            if (GrSingleton<GrPlatform>.instance.isLowGeneration())
            {
                mXRayForDiffuse = Shader.Find("GI/XRayDiffuse");
                mXRayForTransparent = Shader.Find("GI/XRayTransparent");
                mXRayForTransparentCutOut = Shader.Find("GI/XRayTransparentCutOut");

                GrDebug.log("Running on lower version ");
            }
            else
            {
                mXRayForDiffuse = Shader.Find("GI/XRayDiffuse_iPad2");
                mXRayForTransparent = Shader.Find("GI/XRayTransparent_iPad2");

                if (GrSingleton<GrPlatform>.instance.isHighGeneration())
                {
                    mXRayForTransparentCutOut = Shader.Find("GI/XRayTransparentCutOut_iPad3");
                }
                else
                {
                    mXRayForTransparentCutOut = Shader.Find("GI/XRayTransparentCutOut_iPad2");
                }
            }
        }

		if(mission == null || data.isNightLevel)
		{
			mInfraredForAnimals = Shader.Find("GI/InfraredCharacter");
			mInfraredDiffuse = Shader.Find("GI/InfraredDiffuse");
			mInfraredTransparent = Shader.Find("GI/InfraredTransparent");
			
			if(GrSingleton<GrPlatform>.instance.isHighGeneration())
			{
				mInfraredTransparentCutOut = Shader.Find("GI/InfraredTransparentCutOut_iPad3");
			}
			else
			{
				mInfraredTransparentCutOut = Shader.Find("GI/InfraredTransparentCutOut");
			}
		}
		
		mGreySaturationDiffuse = Shader.Find("GI/GreySaturationDiffuse");
		mGreySaturationTransparent = Shader.Find("GI/GreySaturationTransparent");
		
		mModifiedGameObjects = new List<PreviousObjects>();
		
		//Noise Overlay
		mNoiseOverlay = UnityEngine.Object.Instantiate(Resources.Load("Core/Prefabs/NoiseOverlay")) as GameObject;
		mNoiseOverlay.SetActiveRecursively(false);
		
		mScanLineOverlay = UnityEngine.Object.Instantiate(Resources.Load("Core/Prefabs/ScanLineOverlay")) as GameObject;
		mScanLineOverlay.SetActiveRecursively(false);
		
		mVignetteOverlay = UnityEngine.Object.Instantiate(Resources.Load("Core/Prefabs/VignetteOverlay")) as GameObject;
		mVignetteOverlay.SetActiveRecursively(false);
		
		// Sets the minimum seconds between noise offset changes, read in updateNoiseOverlay.
		mPauseNoiseTime = 0.01f;
		mCurrentNoiseTime = 0.0f;
		
		mColorSpectrum = Resources.Load("Core/Objects/VFX/nightvisionSpectrum", typeof(Texture2D)) as Texture2D;
		mVignetteMask = Resources.Load("Core/Objects/VFX/vignette", typeof(Texture2D)) as Texture2D;
	}
	
	/// <summary>
	/// Repeating the current state does nothing, so shaders are never swapped twice in a row.
	/// mPrevState is saved before the switch because renderSceneWithNormalVision and
	/// renderSceneWithGreySaturation read it to decide what to restore. If the current game mode is
	/// not MainGame, the state still changes but no shaders are swapped.
	/// </summary>
	public void setState(eRenderState state)
	{
		if (state == mState)
		{
			return;
		}
		
		mPrevState = mState;
		mState = state;
		
		MainGame game = Main.instance.currentGameMode as MainGame;
		eRenderState eState = mState;
		
		if (game != null)
		{
			switch (eState)
			{
				case eRenderState.XRay:
				{
					game.animalManager.setOrganVisibility(true);
					
					renderSceneWithXRayVision(game.animalManager, eRenderObjects.Scene);
				}
				break;

				case eRenderState.Gray:
				{
					game.animalManager.setOrganVisibility(false);
					renderSceneWithGreySaturation(0.0f);
				}
				break;
				
				case eRenderState.Infrared:
				{
					game.animalManager.setOrganVisibility(false);
					
					renderSceneWithInfrared(game.animalManager, eRenderObjects.Scene);
					
					// On the one graphics device name compared here, the overlays stay off while
					// the infrared shaders still apply.
					if(!SystemInfo.graphicsDeviceName.Equals("NVIDIA Tegra"))
					{
						mNoiseOverlay.SetActiveRecursively(true);
						mScanLineOverlay.SetActiveRecursively(true);
						mVignetteOverlay.SetActiveRecursively(true);
					}
					else
					{
						mNoiseOverlay.SetActiveRecursively(false);
						mScanLineOverlay.SetActiveRecursively(false);
						mVignetteOverlay.SetActiveRecursively(false);
					}
				}
				break;
				
				// Normal, Any and Count all land here: organs are hidden, original shaders are
				// restored and the overlays are switched off.
				default:
				{
					game.animalManager.setOrganVisibility(false);
					
					renderSceneWithNormalVision();
					mNoiseOverlay.SetActiveRecursively(false);
					mScanLineOverlay.SetActiveRecursively(false);
					mVignetteOverlay.SetActiveRecursively(false);
				}
				break;
			};
			
			game.updateXrayButton();
		}
	}
	
	public void updateNoiseOverlay(float deltaTime)
	{
		mCurrentNoiseTime += deltaTime;

		// mOffset wraps into 0..2 by subtracting 2. Example: 1.95 plus a 0.05 s frame at 1.8 per
		// second gives 2.04, which becomes 0.04.
		mOffset += deltaTime * mScrollSpeed;
		if (mOffset > 2.0f)
		{
			mOffset -= 2.0f;
		}

		if(mNoiseOverlay.active)
		{
			Renderer renderer = mNoiseOverlay.GetComponentInChildren<Renderer> ();
			
			if(renderer != null)
			{
				Material mat = renderer.material;
				
				// Each axis of the noise offset is getInt(10) divided by 10, so it moves in
				// tenths.
				Vector4 vec = new Vector4(((float)GrSingleton<GrRandom>.instance.getInt(10))/10.0f, ((float)GrSingleton<GrRandom>.instance.getInt(10))/10.0f, 0, 0);
				
				// A new offset is applied only after more than mPauseNoiseTime has built up, and
				// then the timer restarts.
				if(mat != null && mCurrentNoiseTime > mPauseNoiseTime )
				{
					mat.SetVector("_uvOffset", vec);
					mCurrentNoiseTime = 0;
				}
			}
		}
		
		if(mScanLineOverlay.active)
		{
			Renderer renderer = mScanLineOverlay.GetComponentInChildren<Renderer> ();
			
			if(renderer != null)
			{
				Material mat = renderer.material;
				
				mat.SetTextureOffset("_MainTex", new Vector2(0, mOffset));
			}
		}
	}
	
	/// <summary>
	/// Applies the current look to an animal added after the switch. In Gray and Normal this does
	/// nothing.
	/// </summary>
	public void setShaderStateToAnimal(GrAnimal animal)
	{
		if(mState == eRenderState.XRay)
		{
			animal.setInnerOrganVisibility(true);
			assignXRayShader(mXRayShaderForAnimals, animal.gameObject.gameObject, animal.active);
		}
		else if(mState == eRenderState.Infrared)
		{
			assignInfraredShader(mInfraredForAnimals, animal.gameObject.gameObject, animal.active);
		}
	}
	
	/// <summary>
	/// The swap made here is not recorded in mModifiedGameObjects, so renderSceneWithNormalVision
	/// does not undo it.
	/// </summary>
	public void setFriendShaderToAnimal(GrAnimal animal)
	{
		assignFriendShader(mFriendShaderForAnimals, animal.gameObject.gameObject, animal.active);
	}

	/// <summary>
	/// After this the list is null, and the methods that test it for null do nothing.
	/// </summary>
	public void destroy()
	{
		if (mModifiedGameObjects != null)
		{
			mModifiedGameObjects.Clear();
			mModifiedGameObjects = null;
		}
	}
	
	/// <summary>
	/// Applies X-ray to animals only, and only while the animal manager's colliders are not active.
	/// </summary>
	public void renderColliders(GrAnimalManager animalManager)
	{
		renderSceneWithXRayVision(animalManager, eRenderObjects.Animal);
	}
	
	/// <summary>
	/// Records one replaced shader. objectName tags the entry Animal or Object, and entries made by
	/// assignNewShader carry no tag. active is set only for animal children.
	/// </summary>
	internal class PreviousObjects
	{
		public GameObject gameObject;
		public Shader objectShader;
		public string objectName;
		public bool active;
	}
	
	public eRenderState getPreviousState()
	{
		return mPrevState;
	}
	
	public eRenderState getState()
	{
		return mState;
	}
	
	/// <summary>
	/// Puts the original shader back on animal entries but keeps them in the list. Non-animal
	/// entries are dropped without having their shaders restored.
	/// </summary>
	public void hideColliders()
	{
		if (mModifiedGameObjects != null)
		{
			for (int i = mModifiedGameObjects.Count - 1; i >= 0; i--)
			{
				Renderer renderer = mModifiedGameObjects[i].gameObject.GetComponent<Renderer>();
				string type = mModifiedGameObjects[i].objectName;
				
				if (renderer != null)
				{
					if (type == "Animal")
					{
						renderer.material.shader = mModifiedGameObjects[i].objectShader;
					}
				}
			}
			
			for (int i = mModifiedGameObjects.Count - 1; i >= 0; i--)
			{
				if (mModifiedGameObjects[i].objectName != "Animal")
				{
					mModifiedGameObjects.RemoveAt(i);
				}
			}
		}
	}
	
	public void renderSceneWithNormalVision()
	{
		MainGame game = Main.instance.currentGameMode as MainGame;
		if (mModifiedGameObjects != null)
		{
			for (int i = mModifiedGameObjects.Count - 1; i >= 0; i--)
			{
				//restore original shaders
				if (mModifiedGameObjects[i].gameObject == null)
				{
					continue;
				}

				Renderer renderer = mModifiedGameObjects[i].gameObject.GetComponent<Renderer>();
				string type = mModifiedGameObjects[i].objectName;

				if (renderer != null)
				{
					// With colliders off, every entry gets its shader back. With colliders on,
					// only non-animal entries are restored, and only when leaving X-ray, infrared
					// or grey, so animals keep their current shader.
					if (!game.animalManager.getColliderActive())
					{
						renderer.material.shader = mModifiedGameObjects[i].objectShader;
					}
					
					if (game.animalManager.getColliderActive() && (mPrevState == eRenderState.XRay || mPrevState == eRenderState.Infrared || mPrevState == eRenderState.Gray) && type != "Animal")
					{
						renderer.material.shader = mModifiedGameObjects[i].objectShader;
					}
				}
			}
			
			// Example: colliders on, leaving X-ray, list [animal child, rock]. The rock is
			// restored and removed, while the animal child keeps its X-ray shader and stays
			// listed. Leaving Normal with colliders on clears the list without restoring anything.
			if (!game.animalManager.getColliderActive())
			{
				for (int i = mModifiedGameObjects.Count - 1; i >= 0; i--)
				{
					mModifiedGameObjects.RemoveAt(i);
				}
			}
			else if (game.animalManager.getColliderActive())
			{
				if (mPrevState == eRenderState.Normal)
				{
					for (int i = mModifiedGameObjects.Count - 1; i >= 0; i--)
					{
						mModifiedGameObjects.RemoveAt(i);
					}
				}
				
				if (mPrevState == eRenderState.XRay || mPrevState == eRenderState.Infrared || mPrevState == eRenderState.Gray)
				{
					for (int i = mModifiedGameObjects.Count - 1; i >= 0; i--)
					{
						if (mModifiedGameObjects[i].objectName != "Animal")
						{
							mModifiedGameObjects.RemoveAt(i);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Per-frame hook: grey fades in and infrared animates the overlays. Other states need no work
	/// here.
	/// </summary>
	public void update(float deltaTime)
	{
		switch(mState)
		{	
			case eRenderState.Gray:
				updateGrayShader(deltaTime);
			break;
			
			case eRenderState.Infrared:
			{
				updateNoiseOverlay(deltaTime);
			}
			break;
		}
	}
	
	/// <summary>
	/// Drops the entries for obj and all its nested children without restoring their shaders. The
	/// children pass runs backwards so RemoveAt does not skip entries. For obj itself, only the
	/// first matching entry is removed.
	/// </summary>
	public void removeObject(GameObject obj)
	{
		if (mModifiedGameObjects != null)
		{
			GameObject[] child = GrUnity.getChildObjectsRecursively(obj);
			if (child != null && child.Length > 0)
			{
				for (int i0 = 0; i0 < child.Length; i0++)
				{
					for (int i = mModifiedGameObjects.Count - 1; i >= 0; i--)
					{
						if (mModifiedGameObjects[i].gameObject == child[i0])
						{
							mModifiedGameObjects.RemoveAt(i);
						}
					}
				}
			}

			for (int i = 0; i < mModifiedGameObjects.Count; i++)
			{
				if (mModifiedGameObjects[i].gameObject == obj)
				{
					mModifiedGameObjects.RemoveAt(i);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// id 1 selects the low-tier X-ray set and id 2 the second set, cut-out included. Any other id
	/// leaves the shaders unchanged.
	/// </summary>
	public void setXRayDiffuseShader(int id)
	{
		if(id==1)
		{
			mXRayForDiffuse = Shader.Find("GI/XRayDiffuse");
			mXRayForTransparent = Shader.Find("GI/XRayTransparent");
			mXRayForTransparentCutOut = Shader.Find("GI/XRayTransparentCutOut");
			Debug.Log("Running on lower version ");
		}
		
		if(id==2)
		{
			mXRayForDiffuse = Shader.Find("GI/XRayDiffuse_iPad2");
			mXRayForTransparent = Shader.Find("GI/XRayTransparent_iPad2");
			mXRayForTransparentCutOut = Shader.Find("GI/XRayTransparentCutOut_iPad2");
			Debug.Log("Running on iPAD2");
		}			
	}
	
	void renderSceneWithXRayVision(GrAnimalManager animalManager, eRenderObjects objects)
	{
		GrAnimal[] animals = animalManager.getObjectList();
		
		List<GameObject> gameObjects = new List<GameObject>();
		
		// FindObjectsOfType returns only active objects. Layers 9 and 14 get the diffuse X-ray
		// shader below, layer 10 the transparent one and layer 11 the cut-out one.
		GameObject[] objectsInScene = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		
		for (int i = 0; i < objectsInScene.Length; i++)
		{
			if (objectsInScene[i].layer == 9 || objectsInScene[i].layer == 10 || objectsInScene[i].layer == 11 || objectsInScene[i].layer == 14)
			{
				gameObjects.Add(objectsInScene[i]);
			}
		}

		if (objects == eRenderObjects.Animal || objects == eRenderObjects.Scene)
		{
			// While colliders are active, animals keep whatever shader they have.
			if (!animalManager.getColliderActive())
			{
				for (int i = 0; i < animals.Length; i++)
				{
					assignXRayShader(mXRayShaderForAnimals, animals[i].gameObject.gameObject, animals[i].active);
				}
			}
		}
		
		if (objects == eRenderObjects.StaticObjects || objects == eRenderObjects.Scene)
		{
			for (int i = 0; i < gameObjects.Count; i++)
			{
				if (gameObjects[i].layer == 9 || gameObjects[i].layer == 14)
				{
					assignXRayShader(mXRayForDiffuse, gameObjects[i], true);
					
				}
				if (gameObjects[i].layer == 10)
				{
					assignXRayShader(mXRayForTransparent, gameObjects[i], true);
				}
				
				if (gameObjects[i].layer == 11)
				{
					assignXRayShader(mXRayForTransparentCutOut, gameObjects[i], true);
				}
			}
		}
	}
	
	void renderSceneWithInfrared(GrAnimalManager animalManager, eRenderObjects objects)
	{
		GrAnimal[] animals = animalManager.getObjectList();
		
		List<GameObject> gameObjects = new List<GameObject>();
		
		GameObject[] objectsInScene = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		
		for (int i = 0; i < objectsInScene.Length; i++)
		{
			if (objectsInScene[i].layer == 9 || objectsInScene[i].layer == 10 || objectsInScene[i].layer == 11 || objectsInScene[i].layer == 14)
			{
				gameObjects.Add(objectsInScene[i]);
			}
		}

		if (objects == eRenderObjects.Animal || objects == eRenderObjects.Scene)
		{
			if (!animalManager.getColliderActive())
			{
				for (int i = 0; i < animals.Length; i++)
				{
					assignInfraredShader(mInfraredForAnimals, animals[i].gameObject.gameObject, animals[i].active);
				}
			}
		}
		
		// Uses the same layer split as the X-ray path, with the infrared diffuse, transparent and
		// cut-out shaders.
		if (objects == eRenderObjects.StaticObjects || objects == eRenderObjects.Scene)
		{
			for (int i = 0; i < gameObjects.Count; i++)
			{
				if (gameObjects[i].layer == 9 || gameObjects[i].layer == 14)
				{
					assignInfraredShader(mInfraredDiffuse, gameObjects[i], true);
				}
				if (gameObjects[i].layer == 10)
				{
					assignInfraredShader(mInfraredTransparent, gameObjects[i], true);
				}
				
				if (gameObjects[i].layer == 11)
				{
					assignInfraredShader(mInfraredTransparentCutOut, gameObjects[i], true);
				}
			}
		}
	}
	
	void renderSceneWithGreySaturation(float delta)
	{
		// When leaving X-ray, shaders are restored first so that the grey pass records the
		// original shaders rather than the X-ray ones.
		if(mPrevState == eRenderState.XRay)
		{
			renderSceneWithNormalVision();
		}
		
		MainGame game = Main.instance.currentGameMode as MainGame;
		
		GrAnimalManager animalManager = game.animalManager;
		
		GrAnimal[] animals = animalManager.getObjectList();
		
		List<GameObject> gameObjects = new List<GameObject>();
		
		GameObject[] objectsInScene = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];

		for (int i = 0; i < objectsInScene.Length; i++)
		{
			if (objectsInScene[i].layer == 9 || objectsInScene[i].layer == 10 || objectsInScene[i].layer == 11 || objectsInScene[i].layer == 14)
			{
				gameObjects.Add(objectsInScene[i]);
			}
		}

		// Animals get the grey diffuse shader whatever the collider state. Layers 10 and 11 share
		// the grey transparent shader.
		for (int i = 0; i < animals.Length; i++)
		{
			assignNewShader(mGreySaturationDiffuse, animals[i].gameObject.gameObject);
		}
		
		for (int i = 0; i < gameObjects.Count; i++)
		{
			if (gameObjects[i].layer == 9 || gameObjects[i].layer == 14)
			{
				assignNewShader(mGreySaturationDiffuse, gameObjects[i]);
				
			}
			if (gameObjects[i].layer == 10 || gameObjects[i].layer == 11)
			{
				assignNewShader(mGreySaturationTransparent, gameObjects[i]);
			}
		}
	}
	
	void assignXRayShader(Shader shaderObj, GameObject gameObject, bool active)
	{
		Renderer renderer = null;
		GameObject[] childs = null;
		// vec tints non-organ animal parts at about (0, 0.81, 0.97) RGB. color tints static
		// objects at (0, 24/255, 29/255).
		Vector4 vec = new Vector4(0.0f, 206.0f / 255.0f, 247.0f / 255.0f, 1.0f);
		Vector4 color = new Vector4(0.0f, 0.09411765f, 0.11372549f, 1.0f);
		
		// The shader name picks the path: the animal X-ray shader goes onto the animal's direct
		// children, and any other shader onto the object's own renderer.
		if(shaderObj.name == "GI/XRay")
		{
			childs = GrUnity.getChildObjects(gameObject);

			if (childs != null)
			{
				for (int i = 0; i < childs.Length; i++)
				{
					Renderer childRenderer = childs[i].GetComponent<Renderer>();

					// A renderer already using the target shader is skipped, so applying the look
					// twice never records the X-ray shader as the original.
					if (childRenderer != null && childRenderer.material.shader.name != shaderObj.name)
					{
						PreviousObjects prev = new PreviousObjects();
						prev.gameObject = childs[i];
						prev.objectShader = childRenderer.material.shader;
						prev.objectName = "Animal";
						prev.active = active;
						mModifiedGameObjects.Add(prev);
						
						childRenderer.material.shader= shaderObj;
						
						string nameString = childs[i].name.ToLower();
						
						// Children whose lower-cased name contains organ keep their own colour
						// with a black tint; the rest get the vec tint.
						if (nameString.Contains("organ"))
						{
							childRenderer.material.SetFloat("_MaintainColor", 1);
							childRenderer.material.SetVector("_ColorTint", Color.black);
						}
						else
						{
							childRenderer.material.SetFloat("_MaintainColor", 0);
							childRenderer.material.SetVector("_ColorTint", vec);
						}
					}
				}
			}
		}
		else
		{
			renderer = null; 

			renderer = gameObject.GetComponent<Renderer>();
			
			if (renderer != null && renderer.material.shader.name != shaderObj.name)
			{
				PreviousObjects prev = new PreviousObjects();

				prev.gameObject = gameObject;
				prev.objectShader = renderer.material.shader;
				prev.objectName = "Object";
				mModifiedGameObjects.Add(prev);
				
				renderer.material.shader = shaderObj;
				
				renderer.material.SetVector("_ColorTint", color);
			}
		}
	}
		
	void assignInfraredShader(Shader shaderObj, GameObject gameObject, bool active)
	{
		Renderer renderer = null; 
		GameObject[] childs = null;
		
		// Splits the same way as assignXRayShader, keyed on the infrared character shader. Both
		// paths give the new shader the spectrum texture.
		if(shaderObj.name == "GI/InfraredCharacter")
		{
			childs = GrUnity.getChildObjects(gameObject);

			if (childs != null)
			{
				for (int i = 0; i < childs.Length; i++)
				{
					Renderer childRenderer = childs[i].GetComponent<Renderer>();

					if (childRenderer != null && childRenderer.material.shader.name != shaderObj.name)
					{
						PreviousObjects prev = new PreviousObjects();
						prev.gameObject = childs[i];
						prev.objectShader = childRenderer.material.shader;
						prev.objectName = "Animal";
						prev.active = active;
						mModifiedGameObjects.Add(prev);
						
						childRenderer.material.shader= shaderObj;
						childRenderer.material.SetTexture("_ColorSpectrum", mColorSpectrum);
					}
				}
			}
		}
		else
		{
			renderer = null; 
			
			renderer = gameObject.GetComponent<Renderer>();
			
			if (renderer != null && renderer.material.shader.name != shaderObj.name)
			{
				PreviousObjects prev = new PreviousObjects();
				
				prev.gameObject = gameObject;
				prev.objectShader = renderer.material.shader;
				prev.objectName = "Object";
				mModifiedGameObjects.Add(prev);
				
				renderer.material.shader = shaderObj;
				renderer.material.SetTexture("_ColorSpectrum", mColorSpectrum);
			}
		}
	}

	void assignFriendShader(Shader shaderObj, GameObject gameObject, bool active)
	{
		GameObject[] childs = null;
		
		Vector4 color = new Vector4(255.0f/255.0f, 153.0f/255.0f, 34.0f/255.0f, 1.0f);

		if(shaderObj.name == "GI/FriendHighlight")
		{
			childs = GrUnity.getChildObjects(gameObject);
			
			for (int i = 0; i < childs.Length; i++)
			{
				Renderer childRenderer = childs[i].GetComponent<Renderer>();

				if (childRenderer != null && childRenderer.material.shader.name != shaderObj.name)
				{
					childRenderer.material.shader= shaderObj;
					
					string nameString = childs[i].name.ToLower();
					
					if (nameString.Contains("organ"))
					{
						childRenderer.material.SetFloat("_MaintainColor", 1);
						childRenderer.material.SetVector("_ColorTintFriend", Color.black);
					}
					else
					{
						childRenderer.material.SetFloat("_MaintainColor", 0);
						childRenderer.material.SetVector("_ColorTintFriend", color);
					}
				}
			}
		}
	}
	
	void updateGrayShader(float delta)
	{
		MainGame game = Main.instance.currentGameMode as MainGame;
		List<GameObject> gameObjects = new List<GameObject>();
		GameObject[] objectsInScene = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		
		for (int i = 0; i < objectsInScene.Length; i++)
		{
			if (objectsInScene[i].layer == 9 || objectsInScene[i].layer == 10 || objectsInScene[i].layer == 11 || objectsInScene[i].layer == 14)
			{
				gameObjects.Add(objectsInScene[i]);
			}
		}
		// Intensity rises by the frame time and caps at 1; at 0.016 s per frame it reaches 1 after
		// 63 frames. Nothing in this class resets it, so a later grey view starts from the value
		// already reached.
		mGreyIntensity += delta;
		if(mGreyIntensity > 1)
		{
			mGreyIntensity = 1.0f;
		}
		for (int i = 0; i < gameObjects.Count; i++)
		{
			if (gameObjects[i] != null)
			{
				if (gameObjects[i].renderer != null)
				{
					// Only scene objects on the four layers get the value; animals are not in this
					// list.
					gameObjects[i].renderer.material.SetFloat("greyIntensity", mGreyIntensity);
				}
			}
		}
	}
	
	/// <summary>
	/// Unlike the X-ray and infrared helpers, this records and swaps without checking the current
	/// shader, and leaves objectName unset.
	/// </summary>
	void assignNewShader(Shader shaderObj, GameObject gameObject)
	{
		Renderer renderer = gameObject.GetComponent<Renderer>();
		
		if (renderer != null)
		{
			PreviousObjects prev = new PreviousObjects();
			
			prev.gameObject = gameObject;
			prev.objectShader = renderer.material.shader;
			mModifiedGameObjects.Add(prev);
			
			renderer.material.shader = shaderObj;
		}
	}
}
