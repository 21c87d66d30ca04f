/*
 * Keeps the registry of live animals and drives their behaviour each frame: spawning them along
 * escape paths, reacting to noise, stealth loss and mating calls, and removing them once they are
 * inactive. Each animal is kept in two collections: an id dictionary for lookup and a list for
 * ordered per-frame iteration. Every add and remove must touch both. On high and mid generation
 * platforms it also sorts animals into high-detail, low-detail or no-shadow containers, using a
 * frustum test stretched along the light direction. The constructor prepares containers, shadows
 * and water colliders, updateObjects runs every frame, and destroy tears everything down, after
 * which list-based calls that check for a null list return early.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class that manages all the in game animals
/// </summary>
public class GrAnimalManager
{
	/// <summary>
	/// Measured from the nearest visible animal, not from the camera; animals within this many
	/// units of it go into the high-detail shadow container, the rest into the low-detail one.
	/// </summary>
	private const float mDetailShadowRange = 5f; // Any thing withen this range is considered as high detailed shadow
	/// <summary>
	/// Upper bound on how far calculatePointInsideFrustrum pushes the test point along the light
	/// direction, so long shadows at low sun angles are capped at five units.
	/// </summary>
	private const float mMaxShadowRadius = 5f;
	
	/// <summary>
	/// Id-to-animal lookup that must hold exactly the animals in mAnimalList; Add, deleteObject,
	/// deleteIdleAnimals and the removal pass in updateObjects update both together.
	/// </summary>
	private GrIntDict<GrAnimal> mAnimalDict;
	private List<GrAnimal> mAnimalList;
	/// <summary>
	/// Animals registered through addHitAnimal; updateObjects drops an animal from here when it
	/// removes that animal, and clearHitAnimals empties it.
	/// </summary>
	private List<GrAnimal> mHitAnimalList;
	
	/// <summary>
	/// When true, updateObjects only refreshes collision, and the noise and stealth reactions are
	/// skipped; changed only through setAnimalsToPause.
	/// </summary>
	private bool mIsAnimalsPaused;
	
	private Material mColliderMaterial;
	/// <summary>
	/// Tracks whether collider meshes are currently drawn, so setVisibilityOfCollisionMesh only
	/// does work when the requested state differs from this one.
	/// </summary>
	private bool mIsColliderActive;
	private bool mIsMatingActive;
	
	/// <summary>
	/// Filled only on non-low-generation platforms when the level has objects tagged groundwater;
	/// stays null otherwise, and updateObjects then skips water particles.
	/// </summary>
	private List<Collider> mWaterMeshColliders;
	private GameObject mAnimalContainer_High;
	private GameObject mAnimalContainer_Low;
	private GameObject mAnimalContainer_None;
	
	private CharacterShadow mAnimalShadow_Low;
	private CharacterShadow mAnimalShadow_High;
    private GrSettingsBool mSettingShowShadows;
	
	/// <summary>
	/// Distance from the camera to the nearest animal found inside the frustum; 999999 acts as the
	/// "none found yet" starting value that any real distance beats.
	/// </summary>
	private float mNearsetDistFromCamera;
	/// <summary>
	/// Position that swapShadowContainer measures detail distance from; it falls back to the camera
	/// position when no animal passes the frustum test.
	/// </summary>
	private Vector3 mNearsetPositionFromCamera;
	/// <summary>
	/// Only non-null while updateShadowContainer is running; calculatePointInsideFrustrum and
	/// swapShadowContainer read it, so they must only be called from inside that method.
	/// </summary>
	private Plane[] mFrsutrumPlanes;
	private GameObject[] mPhotoPoints;
	private bool mShadowContainerSwapEnabled = true; //This bool is for XRay Mode, since we dont want the swap to happe in this case
	private Texture2D mBloodTexture;
	private Shader mBloodOverlay;
	private Shader mHideInfraredCharacter;
	
	public GrAnimalManager()
	{
		// Create Animal Data
		mAnimalDict = new GrIntDict<GrAnimal>();
		mAnimalList = new List<GrAnimal>();
		mHitAnimalList = new List<GrAnimal>();
		
        // The no-shadow container is created on every platform because Add parents animals here
        // whenever the high-generation shadow path is not taken.
        mAnimalContainer_None = Object.Instantiate( Resources.Load( "Core/Objects/Animals/AnimalContainerPrefab_None" ) ) as GameObject;
		
		mBloodTexture = Resources.Load("Core/Objects/VFX/BloodOverlay", typeof(Texture2D)) as Texture2D;
		mBloodOverlay = Shader.Find("GI/BloodOverlay");
		
		mHideInfraredCharacter = Shader.Find("GI/HideInfraredCharacter");
		
		GameObject shadowObject_Low = GameObject.Find("AnimalShadows_Low");
		GameObject shadowObject_High = GameObject.Find("AnimalShadows_High");
		
		// Only high and mid generation platforms get the two shadow containers; on other platforms
		// mAnimalContainer_Low and mAnimalContainer_High stay null.
		if(
			GrSingleton<GrPlatform>.instance.isHighGeneration() ||
			GrSingleton<GrPlatform>.instance.isMidGeneration()
			)
		{
			// Load animal High and Low detail shadow containers
            mAnimalContainer_Low = Object.Instantiate( Resources.Load( "Core/Objects/Animals/AnimalContainerPrefab_LowDetail" ) ) as GameObject;
			mAnimalContainer_High = Object.Instantiate( Resources.Load( "Core/Objects/Animals/AnimalContainerPrefab_HighDetail" ) ) as GameObject;
			
			if(shadowObject_Low != null)
			{
				mAnimalShadow_Low = shadowObject_Low.GetComponent<CharacterShadow>();
			}
			if(shadowObject_High != null)
			{
				mAnimalShadow_High = shadowObject_High.GetComponent<CharacterShadow>();
			}
			// Shadows are wired up only when both shadow components exist, so mSettingShowShadows
			// stays null otherwise and destroy skips unsubscribing.
			if(mAnimalShadow_Low != null && mAnimalShadow_High != null)
			{
                mSettingShowShadows = Main.instance.settings.getBool("animal_shadows");
                // Subscribing here means any later change of the animal_shadows setting reruns
                // updateShadows; destroy removes this handler again.
                mSettingShowShadows.changedEvent += onShadowsStateChanged;

                // Applies the current setting once at startup, because the event only fires on
                // later changes.
                updateShadows();
            }
		}
        else
		{
			// Destroy shadow game containers
			if(shadowObject_Low != null)
			{
				// On platforms without shadow containers the scene's shadow objects are removed
				// outright rather than left disabled.
				Object.Destroy(shadowObject_Low);
			}
			if(shadowObject_High != null)
			{
				Object.Destroy(shadowObject_High);
			}
		}
		
		mNearsetDistFromCamera = 999999;
		
		// Get the photo points form the level if it exists
		GameObject photoPointsOject = GameObject.Find("PhotoPoints");
		if(photoPointsOject != null)
		{
			// The children of the PhotoPoints object become the candidates for
			// getNearestPhotoPoint; without that object the array stays null.
			mPhotoPoints = GrUnity.getChildObjects(photoPointsOject);
		}
		
		//Material for the collision mesh
		mColliderMaterial = Resources.Load("Core/Objects/VFX/CollisionMaterial") as Material;
		
		// Water colliders are gathered once here because collecting them every frame would repeat
		// the scene search; low-generation platforms skip water particles entirely.
		if(!GrSingleton<GrPlatform>.instance.isLowGeneration())
		{
			GameObject[] groundWaterObjects = GameObject.FindGameObjectsWithTag("groundwater");
			if(groundWaterObjects != null && groundWaterObjects.Length > 0)
			{
				mWaterMeshColliders = new List<Collider>();
				for(int cgo = 0; cgo < groundWaterObjects.Length; cgo++)
				{
					Collider[] temp = groundWaterObjects[cgo].GetComponentsInChildren<Collider>();
					if(temp != null && temp.Length > 0)
					{
						for(int cgc = 0; cgc < temp.Length; cgc++)
						{
							mWaterMeshColliders.Add(temp[cgc]);
						}
					}
				}
			}
		}
	}
	
	~GrAnimalManager()
	{
	}
	
	/// <summary>
	/// Restes the states of the animals.
	/// </summary>
	public void init()
	{
		// Forces every animal, active or not, back to idle through its state machine.
		for(int i = 0 ; i < mAnimalList.Count ; i++)
		{
			mAnimalList[i].stateMachine.setIdle();
		}
	}

    public void pauseAllAnimations()
    {
        for (int i = 0; i < mAnimalList.Count; ++i)
        {
            GrAnimal animal = mAnimalList[i];
            // Inactive animals are skipped, unlike stopAllAnimations which touches every animal.
            if (animal.active)
            {
                animal.pauseAnimation();
            }
        }
    }

    public void setAnimalsToPause(bool isPause)
    {
        // Repeating the current state does nothing, so pause and restore calls are never doubled.
        if (isPause == mIsAnimalsPaused) return;

        if (isPause)
        {
            mIsAnimalsPaused = true;
            pauseAllAnimations();
        }
        else
        {
            // The flag must be cleared before restoreAllAnimations runs, because that method
            // returns early while the flag is still set.
            mIsAnimalsPaused = false;
            restoreAllAnimations();
        }
    }

    public void destroy()
	{
        if (mSettingShowShadows != null)
        {
            // Unsubscribes before dropping the reference so the settings object no longer calls
            // back into this torn-down manager.
            mSettingShowShadows.changedEvent -= onShadowsStateChanged;
            mSettingShowShadows = null;
        }

        if (mAnimalContainer_Low != null)
        {
            Object.Destroy(mAnimalContainer_Low);
            mAnimalContainer_Low = null;
        }
        if (mAnimalContainer_High != null)
        {
            Object.Destroy(mAnimalContainer_High);
            mAnimalContainer_High = null;
        }
        if (mAnimalContainer_None != null)
        {
            Object.Destroy(mAnimalContainer_None);
            mAnimalContainer_None = null;
        }

        if (mAnimalShadow_Low != null)
        {
            Object.Destroy(mAnimalShadow_Low.gameObject);
            mAnimalShadow_Low = null;
        }
        if (mAnimalShadow_High != null)
        {
            Object.Destroy(mAnimalShadow_High.gameObject);
            mAnimalShadow_High = null;
        }
		
		if(mWaterMeshColliders != null)
		{
			mWaterMeshColliders.Clear();
			mWaterMeshColliders = null;
		}

		mHitAnimalList = null;
		mColliderMaterial = null;
        // deleteAnimals must run before the dictionary and list are nulled, since it iterates and
        // clears them.
        deleteAnimals();
        mAnimalDict = null;
        mAnimalList = null;
	}
	
	/// <summary>
	/// Raises the stealth reduced event.
	/// </summary>
	/// <param name='playerStealth'>
	/// Player stealth.
	/// </param>
	/// <param name='maxStealth'>
	/// Max stealth.
	/// </param>
	public void onStealthReduced(float playerStealth, float maxStealth)
	{
		// Stealth changes are ignored while animals are paused or after destroy has nulled the
		// list.
		if(mAnimalList != null && !mIsAnimalsPaused)
		{
			// At zero stealth each penned idle or walking animal gets an independent roll:
			// Random.Range with int arguments returns 0 to 49, so values below 5 give a 5 in 50
			// (10%) chance per call.
			if(playerStealth <= 0)
			{
				for(int i=0 ; i < mAnimalList.Count ; i++)
				{
					if(mAnimalList[i].pen != null && Random.Range(0, 50) < 5)
					{
						if(mAnimalList[i].getState() == GrAnimal.eState.IDLE || mAnimalList[i].getState() == GrAnimal.eState.WALK)
						{
							mAnimalList[i].isSpooked = true;
							mAnimalList[i].stateMachine.useRunStart = true;
							mAnimalList[i].isRunningBack = false;
							mAnimalList[i].escape();
						}
					}
				}	
			}
			else if(playerStealth < (maxStealth/2f))
			{
				GrGameCamera gameCam = GrSingleton<GrCameraManager>.instance.getActive() as GrGameCamera;
				for(int i=0 ; i < mAnimalList.Count ; i++)
				{
					if(mAnimalList[i].pen != null && mAnimalList[i].pen.range == GrPen.eRange.Near)
					{
						if(mAnimalList[i].getState() == GrAnimal.eState.IDLE || mAnimalList[i].getState() == GrAnimal.eState.WALK)
						{
							// Check if the player is in the immediate radius and directly in front of the animal
							Vector3 dirCamAnimal = gameCam.position-mAnimalList[i].position;
							// Flattening removes height, so a camera above or below the animal
							// still counts as in front when it is level-aligned with it.
							dirCamAnimal.y = 0;
							dirCamAnimal.Normalize();
							float angleBetween =  Vector3.Angle(mAnimalList[i].gameObject.getDirection(), dirCamAnimal);
							// The animal flees only when the direction its game object reports is
							// within 20 degrees of the flattened direction to the camera.
							if(angleBetween < 20f)
							{
								mAnimalList[i].isSpooked = true;
								mAnimalList[i].stateMachine.useRunStart = true;
								mAnimalList[i].isRunningBack = false;
								mAnimalList[i].escape();
							}
						}
					}
				}
			}
		}
	}
	
	public void setBloodOverlay()
	{
		if(mAnimalList != null)
		{
			for(int i=0 ; i < mAnimalList.Count ; i++)
			{
				mAnimalList[i].applyBloodOverlay();
			}
		}
	}
	
	public void setAllAnimationSpeed(float speed)
	{
		if(mAnimalList != null)
		{
			for(int i=0 ; i < mAnimalList.Count ; i++)
			{
				mAnimalList[i].setAnimationSpeed(speed);
			}
		}
	}
	public void resetAllAnimationSpeed()
	{
		if(mAnimalList != null)
		{
			for(int i=0 ; i < mAnimalList.Count ; i++)
			{
				mAnimalList[i].setAnimationSpeed(1);
			}
		}
	}
	
	public int getTotalAnimalCount()
	{
		int count=0;
		if (mAnimalList != null)
		{
			for (int i = 0; i < mAnimalList.Count; ++i)
			{
				// Ambient animals are excluded by a case-insensitive match on their family name,
				// which is a different test from the isAmbient flag used by getAmbientAnimalCount.
				if (mAnimalList[i].data.family.ToLower() == "ambient")
					continue;
				
				count++;
			}
		}
		return count;
	}
	
	public void setCollision( bool value  )
	{
		foreach ( GrAnimal animal in mAnimalList )
		{
			// Animals whose collider mesh is on display are left untouched, so showing colliders
			// is not undone by this call.
			if(!animal.ColliderVisible)
			{
				animal.setCollision( value );
			}
		}
	}
	
	public void setCollisionForAnimalsInCameraDirection()
	{
		GrGameCamera gameCam = GrSingleton<GrCameraManager>.instance.getActive() as GrGameCamera;
		List<GrAnimal> enableAnimals = new List<GrAnimal>();
		foreach ( GrAnimal animal in mAnimalList)
		{
			// Dead animals keep whatever collision they already had.
			if(animal.getState() == GrAnimal.eState.DEAD)
			{
				continue;
			}
			
			if(animal.ColliderVisible)
			{
				// Animals with visible collider meshes are turned off first and only turned back
				// on if they pass the camera test below.
				animal.setCollision(false);
			}
			
			Vector3 dirCamAnimal = animal.position-gameCam.position;
			// The squared distance is stored before y is zeroed, so it is the full 3D distance
			// while the angle test below uses the flattened one.
			animal.sqrDistanceFromCamera = dirCamAnimal.sqrMagnitude;
			dirCamAnimal.y = 0;
	
			// Collision turns on for animals within 15 degrees of the camera's direction or closer
			// than 8 units horizontally; apart from visible-collider animals, nothing here
			// switches collision off.
			if(Vector3.Angle(dirCamAnimal, gameCam.getDirection()) < 15f || dirCamAnimal.magnitude < 8f)
			{
				enableAnimals.Add(animal);
				animal.setCollision(true);
			}
		}
	}
	
	public void deleteAnimals()
	{
		foreach(GrAnimal obj in mAnimalList)
		{
			if(obj.pen != null)
			{
				// Clearing the pen's back-reference marks the pen as free, which is what
				// getAnimalsBack and getAmbientAnimalsBack check before spawning into it.
				obj.pen.animal = null;
			}
			obj.destroy();
		}
		mAnimalDict.Clear();
		mAnimalList.Clear();
	}
	
	public void setAlertState(int soundDistance, Vector3 soundOrigin)
	{
		// Noise is ignored while animals are paused.
		if(mIsAnimalsPaused)
			return;
		
		for(int i=0 ; i < mAnimalList.Count ; i++)
		{
			GrAnimal animal = mAnimalList[i];
			// Ambient animals never react to noise.
			if(animal.data.isAmbient)
			{
				continue;
			}
			if(animal.getState() == GrAnimal.eState.IDLE || 
				animal.getState() == GrAnimal.eState.WALK || 
				animal.getState() == GrAnimal.eState.ROTATE)
			{
				if(!animal.isAlerted)
				{
					// Determine if the noise is within animals hearing range
					float sqrDistance = Vector3.Distance(soundOrigin, animal.position);
					// Both ranges must exceed the distance: with hearingRange 30, soundDistance 20
					// and a distance of 25, the animal could hear it but the sound does not carry,
					// so it stays calm.
					if(animal.data.hearingRange > sqrDistance && soundDistance > sqrDistance)
					{
						animal.setState(GrAnimal.eState.ALERT);
					}
				}
			}
			else if(animal.getState() == GrAnimal.eState.RUN || animal.getState() == GrAnimal.eState.ESCAPED)
			{
				// check if the animals have reached their destination
				if(animal.escapePath != null && animal.escapePath.getDestinationPen() != null)
				{
					// A running animal counts as arrived when its escape timer passes 0.85 or it
					// stands inside its destination pen; it is then marked ESCAPED and escape is
					// called again with the run start turned off.
					if(animal.stateMachine.escapeTime > 0.85f || animal.escapePath.getDestinationPen().containsPoint(animal.position))
					{
						animal.setState(GrAnimal.eState.ESCAPED);
						animal.stateMachine.useRunStart = false;
						animal.isRunningBack = false;
						animal.escape();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Make all the active animals escape
	/// </summary>
	public void escapeAll()
	{
		for(int i = 0 ; i < mAnimalList.Count ; i++)
		{
			GrAnimal animal = mAnimalList[i];
			if(!animal.active)
			{
				continue;
			}
			
			if(animal.getState() == GrAnimal.eState.IDLE || 
				animal.getState() == GrAnimal.eState.WALK || 
				animal.getState() == GrAnimal.eState.ROTATE)
			{
				animal.isRunningBack = false;
				animal.escape();
			}
		}
	}
	
	public void doMatingCall()
	{
		for(int i=0 ; i < mAnimalList.Count ; i++)
		{
			GrAnimal animal = mAnimalList[i];
			
			if(!animal.active)
			{
				continue;
			}
			
			// Hit or alerted animals are only calmed to idle on this call; they can answer the
			// mating call on a later one.
			if(animal.getState() == GrAnimal.eState.HIT || animal.getState() == GrAnimal.eState.ALERT)
			{
				animal.setState(GrAnimal.eState.IDLE);
			}
			else if(animal.getState() == GrAnimal.eState.IDLE || 
				animal.getState() == GrAnimal.eState.WALK || 
				animal.getState() == GrAnimal.eState.ROTATE)
			{
				// Animals in Near pens are left in place.
				if(animal.pen != null && animal.pen.range == GrPen.eRange.Near)
					continue;

				animal.isAlerted = false;
				animal.isRunningBack = true;
				animal.escape();
				
				// If the animal actually ran back mark as mating is active
				if(animal.getState() == GrAnimal.eState.RUN)
				{
					if(animal.escapePath.isBackward)
					{
						mIsMatingActive = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Adds to high shadow.
	/// Used when ever the geometry is loaded during runtime
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	public void addToHighShadow(GameObject obj)
	{
		if(mAnimalContainer_High != null)
		{
			// The layer is set before reparenting so runtime-loaded geometry is drawn into the
			// high-detail shadow like the animals in that container.
			GrUnity.setLayerRecursively(obj, mAnimalContainer_High.layer, false);
			obj.transform.parent = mAnimalContainer_High.transform;
		}
	}
	
	public List<GrAnimal> getCurrentHitAnimalList()
	{
		// Returns the live list rather than a copy, so callers see and can change later additions;
		// getHitAnimals returns a snapshot instead.
		return mHitAnimalList;
	}
	
	public void addHitAnimal(GrAnimal animal)
	{
		mHitAnimalList.Add(animal);
	}
	
	public void Add(GrAnimal grAnimal)
	{
		// The dictionary Add comes first, so an id that is already registered fails here before
		// the animal reaches the list.
		mAnimalDict.Add(grAnimal.getId(), grAnimal);
		mAnimalList.Add(grAnimal);
		// Only high-generation platforms re-sort shadow containers on add; on mid and low
		// platforms, and for flying animals, the animal goes straight into the no-shadow
		// container.
		if (GrSingleton<GrPlatform>.instance.isHighGeneration() && grAnimal.data.type != GrAnimalData.eType.Fly)
		{
			// This re-sorts every animal, not just the new one, because adding an animal can
			// change which animal is nearest to the camera.
			updateShadowContainer();
		}
		else
		{
			grAnimal.gameObject.setTransformParent(mAnimalContainer_None.transform);
		}
	}

    public void updateShadowContainer()
    {
        if (mShadowContainerSwapEnabled)
        {
            mNearsetPositionFromCamera = GrSingleton<GrCameraManager>.instance.getActive().getTransform().position;
            Vector3 cameraPos = mNearsetPositionFromCamera;
            // Resetting to the sentinel makes the first in-frustum animal always become the
            // nearest.
            mNearsetDistFromCamera = 999999;

            // The planes are computed once per pass and shared by every
            // calculatePointInsideFrustrum call below, then cleared at the end.
            mFrsutrumPlanes = GeometryUtility.CalculateFrustumPlanes(GrSingleton<GrCameraManager>.instance.getActive().mainCamera);
            for (int i = 0; i < mAnimalList.Count; ++i)
            {
                GrAnimal a = mAnimalList[i];
                if (a.data.type == GrAnimalData.eType.Fly) continue;

                Vector4 pos = new Vector4(a.position.x, a.position.y, a.position.z, 1.0f);

                // Animals without renderers have no bounds and are skipped, both here and in
                // swapShadowContainer.
                if (a.renderers == null || a.renderers.Length == 0) continue;
                Bounds b = a.renderers[0].bounds;
                // Half the box diagonal gives a bounding-sphere radius; a 2 by 2 by 2 box yields
                // about 1.73.
                float radius = Vector3.Magnitude(b.size / 2);

                if (calculatePointInsideFrustrum(pos, radius))
                {
                    if (Vector3.Distance(a.position, cameraPos) < mNearsetDistFromCamera)
                    {
                        mNearsetPositionFromCamera = a.position;
                        mNearsetDistFromCamera = Vector3.Distance(a.position, cameraPos);
                    }
                }
            }

            // The nearest point has to be fixed in a complete first pass before any animal is
            // sorted, because every swap measures distance from it.
            for (int i = 0; i < mAnimalList.Count; i++)
            {
                GrAnimal animal = mAnimalList[i];
                if (animal.data.type == GrAnimalData.eType.Fly) continue;
                swapShadowContainer(animal);
            }

            mFrsutrumPlanes = null;
        }
        else
        {
            // With swapping disabled, every non-flying animal is forced into the high-detail
            // container, which keeps all animals in a single container in that mode.
            for (int i = 0; i < mAnimalList.Count; i++)
            {
                GrAnimal animal = mAnimalList[i];
                if (animal.data.type == GrAnimalData.eType.Fly) continue;
                assignAnimalsToHighShadowLayer(animal);
            }
        }
    }
	
	/// <summary>
	/// Returns false only when both the animal's centre and a point pushed along the light
	/// direction lie outside some frustum plane, so animals just off-screen whose shadow may still
	/// reach the view are kept. The radius only sets how far the point is pushed.
	/// </summary>
	public bool calculatePointInsideFrustrum(Vector4 point, float radius)
	{
		for(int i=0 ; i < mFrsutrumPlanes.Length ; i++)
		{
			Plane plane = mFrsutrumPlanes[i];
			Vector4 planeV4 = new Vector4(plane.normal.x, plane.normal.y, plane.normal.z, plane.distance);
			
			// Calculate angle between down vector and the light dir
			Vector3 worldDown = new Vector3(0, -1f, 0);
			// Without a low-detail shadow the light is taken as straight down, which gives an
			// angle of zero and no push.
			Vector3 lightDir = mAnimalShadow_Low != null ? mAnimalShadow_Low.lightSource.forward : worldDown;
			
			double angleBetweenDownAndShadow = Vector3.Angle(worldDown, lightDir);
			// Vector3.Angle returns degrees and System.Math.Cos expects radians; this factor
			// converts between them.
			angleBetweenDownAndShadow *= 0.01745329238474369;
 
			//O=H*SinA;where O is the tickness needed that would corespond to
            //a shadow from a caster(like sphere or your volume) of Radius of SpehreRadius or RadiusOfYourVolume;
            //is equal to H*SinAngleBetween((0,1,0) and CurrentLightDirection);
            //
            //So we need to find for a given angleBetween what tickness we need to use for that specific Sphere or any volume!
            //You need to find how long your sphere/volume will look along the light direction or
			//what radius does the circle your sphere or volume would make in a light direction space so to say

			float angleSphereRadius = radius*2;
			// Worked example with radius 1 and the light 60 degrees from straight down:
			// angleSphereRadius is 2, the hypotenuse is 2 / cos 60 = 4, and the thickness below is
			// sqrt(16 - 4) / 1.5, about 2.31.
			float angleHypotenuse = angleSphereRadius/(float)System.Math.Cos(angleBetweenDownAndShadow);
			
			// Also take into account the cameras forward direction in caluclating the cull range
			Vector3 forward = GrSingleton<GrCameraManager>.instance.getActive().getTransform().forward;
			
			float tickness = (float)System.Math.Sqrt((angleHypotenuse*angleHypotenuse)-(angleSphereRadius*angleSphereRadius))/1.5f;
			if(tickness > mMaxShadowRadius)
			{
				// Near-horizontal light would make cos approach zero and the thickness grow
				// without bound, so it is clamped to mMaxShadowRadius.
				tickness = mMaxShadowRadius;
			}
			
			// Only the horizontal part of the light direction is used, so the test point slides
			// along the ground in the direction the shadow falls.
			Vector4 ShadowDirFormed_vector = point+new Vector4(lightDir.x,0,lightDir.z,1)*tickness;
			
				point.w = 1;
				// The offset added tickness to w, so w is reset to 1 for both points; the dot
				// products below then equal normal-dot-position plus plane distance.
				ShadowDirFormed_vector.w = 1;
				
				float dist1 = Vector4.Dot(planeV4, ShadowDirFormed_vector);
				float dist2 = Vector4.Dot(planeV4, point);
				
				if( dist1 < 0 && dist2 < 0)
				{
					// GetDistanceToPoint gives the same signed value as dist2, so this check adds
					// a half-unit margin: a centre only 0.3 units outside the plane is still
					// treated as visible.
					float distance = plane.GetDistanceToPoint(new Vector3(point.x, point.y, point.z));
	
					if(dist2 < 0 && distance < -0.5f)
					{
						return false;
					}			
				}
		}
		
		return true;
	}
	
	public void swapShadowContainer(GrAnimal animal)
	{
		// Distance is measured from the nearest visible animal, so that animal itself, at distance
		// zero, always lands in the high-detail container when it passes the test below.
		float dist = Vector3.Distance(mNearsetPositionFromCamera, animal.position);
		GrGameObject gameObject = animal.gameObject;

        if (animal.renderers == null || animal.renderers.Length == 0) return;
        Bounds b = animal.renderers[0].bounds;
        float radius = Vector3.Magnitude(b.size / 2);
		
		Vector4 pos = new Vector4( animal.position.x, animal.position.y, animal.position.z, 1.0f );
		MainGame game = Main.instance.currentGameMode as MainGame;
		
		// Infrared rendering sends every animal to the no-shadow container, just as animals
		// outside the frustum are.
		if( calculatePointInsideFrustrum( pos, radius ) && game.shaderManager.getState() != GrInGameShaderManager.eRenderState.Infrared)
		{
			if(dist <= mDetailShadowRange)
			{
				gameObject.setTransformParent(mAnimalContainer_High.transform);
				GrUnity.setLayerRecursively(gameObject.gameObject, mAnimalContainer_High.layer, true);
			}
			else
			{
				gameObject.setTransformParent(mAnimalContainer_Low.transform);
				GrUnity.setLayerRecursively(gameObject.gameObject, mAnimalContainer_Low.layer, true);
			}
		}
		else if(mAnimalContainer_None != null)
		{
			gameObject.setTransformParent(mAnimalContainer_None.transform);
			GrUnity.setLayerRecursively(gameObject.gameObject, mAnimalContainer_None.layer, true);
		}
	}
	
	public void assignAnimalsToHighShadowLayer(GrAnimal animal)
	{
		GrGameObject gameObject = animal.gameObject;
		// The final false passed to setLayerRecursively differs from the true used in
		// swapShadowContainer.
		gameObject.setTransformParent(mAnimalContainer_High.transform);
		GrUnity.setLayerRecursively(gameObject.gameObject, mAnimalContainer_High.layer, false);
	}

	public GrAnimal getObjectById(int id)
	{
		// Starts as null so the method returns null whenever TryGetValue does not set a value.
		GrAnimal gi = null;
		mAnimalDict.TryGetValue(id, out gi);
		return gi;
	}
	
	public void getAnimalsBack(GrInGameMission currentMission, GrPathManager pathManager, int spawnCount)
	{
		// Obtain all the escape paths on the level
		GrPath[] paths = pathManager.getEscapePaths();
		// Species used when no mission exists; with a mission the target is chosen inside the loop
		// instead.
		string targetId = "BrownBear";

		// Release animals for all the available paths
		// Evaluate how many animals we need to release
		int count = 0;
		List<GrPath> availableEscapePaths = new List<GrPath>();
		if(paths != null)
		{
			for(int i=0 ; i < paths.Length; i++)
			{
				// Only backward paths whose destination pen exists and is empty can take a
				// returning animal.
				if(paths[i].isBackward && paths[i].getDestinationPen() != null && paths[i].getDestinationPen().animal == null)
				{
					availableEscapePaths.Add(paths[i]);
				}
			}
		}
		
		string[] targetAnimals = null;
		// Kill-any missions pick a random target each iteration instead of using the fixed target
		// list.
		if(currentMission!=null && !currentMission.isAnyKill)
		{
			targetAnimals = currentMission.targetAnimals;
		}
		
		// At most one animal per available path is spawned, and spawnCount lowers that further:
		// with 3 free paths and spawnCount 2, two animals appear.
		while(count < availableEscapePaths.Count)
		{
			if(currentMission != null)
			{
				if(currentMission.isAnyKill)
				{
					targetId = currentMission.getRandomTarget();
				}
				else if(targetAnimals != null && targetAnimals.Length > 0)
				{
					targetId = targetAnimals[GrSingleton<GrRandom>.instance.getInt(0,targetAnimals.Length-1)];
				}
				else
				{
					// A mission that is neither kill-any nor has targets spawns nothing.
					break;
				}
			}
			
			
			GrPath path = availableEscapePaths[GrSingleton<GrRandom>.getInstance().getInt(0,availableEscapePaths.Count-1)];

			// Skip if this pen already has an animal
			if(path.getDestinationPen().animal != null) continue;

			GrAnimal animal = GrSingleton<GrAnimalFactory>.instance.createAnimal(targetId);
			// Add runs before pen, path and position are assigned, so any shadow-container sort it
			// triggers sees the new animal at its spawn-time position.
			Add(animal);
			
			// Animals spawned at the escape point will escape backwards
			animal.pen = path.getDestinationPen();
			animal.escapePath = path;	
			animal.isRunningBack = true;
			animal.escape(path);
			// Spawning returning animals counts as an active mating call, the same as a successful
			// doMatingCall.
			mIsMatingActive = true;
			
			animal.position = path.getStartPoint();
			
			MainGame game = Main.instance.currentGameMode as MainGame;
			if(game != null)
			{
				// Applies the current render mode to the new animal so it matches animals that
				// already existed when the shader state was set.
				game.shaderManager.setShaderStateToAnimal(animal);
			}
			count++;
			
			if(count >= spawnCount)
			{
				break;
			}
		}		
	}
	
	public void getAmbientAnimalsBack(GrPathManager pathManager)
	{
		int ambientCountOnMap = getAmbientAnimalCount(); //in game animals + available
		// Ambient animals are topped up to three; with one already on the map, at most two more
		// are spawned.
		int ambientCountRequired = 3; //limit we like to maintain
		
		if(ambientCountOnMap >= ambientCountRequired)
		{
			return;	
		}
		
		
		// Obtain all the escape paths on the level
		GrPath[] paths = pathManager.getAmbientPaths();
		string targetId = "Squirrel";

		// Release animals for all the available paths
		// Evaluate how many animals we need to release
		int count = 0;
        string[] ambientNames = GrSingleton<GrAnimalFactory>.instance.getAmbientAnimalList();
		List<GrPath> availableEscapePaths = new List<GrPath>();
		if(paths != null)
		{
			for(int i=0 ; i < paths.Length; ++i)
			{
				// Paths that cannot move are never used for ambient animals.
				if(!paths[i].canMove)
					continue;
					
				GrPen fPen = paths[i].getFeedingPen();
				if(fPen != null && fPen.animal==null && fPen.range!=GrPen.eRange.Far)
				{
					// The path is reversed before its direction and destination pen are checked,
					// so an ambient animal walks back into an empty feeding pen that is not in the
					// Far range.
					paths[i].reverse(true);
					if(paths[i].isBackward && paths[i].getDestinationPen().animal == null)
					{
						availableEscapePaths.Add(paths[i]);	
					}
				}
			}
			
		}
		
		if(availableEscapePaths.Count == 0)
			return;

		while(count < availableEscapePaths.Count)
		{
			//pick up random animal type among ambients
			targetId = ambientNames[GrSingleton<GrRandom>.instance.getInt(0,ambientNames.Length-1)];
			GrAnimalData _ambientAnimalData = GrSingleton<GrAnimalFactory>.instance.getAnimalData (targetId);
			// Flying ambient types are rejected and re-rolled rather than spawned on ground paths.
			if (_ambientAnimalData.type == GrAnimalData.eType.Fly)
				continue;
		
			//pick up random path among ambient paths
			GrPath path = availableEscapePaths[GrSingleton<GrRandom>.getInstance().getInt(0,availableEscapePaths.Count-1)];

			// Skip if this pen already has an animal
			if(path.getDestinationPen().animal != null)
				continue;

			//create and run animal
			GrAnimal animal = GrSingleton<GrAnimalFactory>.instance.createAnimal(targetId);
			Add(animal);
			
			// Animals spawned at the escape point will escape backwards
			animal.pen = path.getDestinationPen();
			animal.escapePath = path;	
			animal.isRunningBack = true;
			animal.escape(path);
			animal.position = path.getStartPoint();
		
			MainGame game = Main.instance.currentGameMode as MainGame;
			if(game != null)
			{
				game.shaderManager.setShaderStateToAnimal(animal);
			}
			
			count++;
			// Stops once the shortfall is filled, so the ambient count reaches but does not pass
			// three.
			if(count >= ambientCountRequired-ambientCountOnMap)
			{
				break;
			}
		}		
	}
	
	public int getAmbientAnimalCount()
	{
		// Counts by the isAmbient flag, unlike getTotalAnimalCount, which matches the family name.
		int amibentCount=0;
		foreach ( GrAnimal animal in mAnimalList)
		{
			if (animal.data.isAmbient)
				amibentCount++;
		}
		
		return amibentCount;
	}
	
	public void setOrganVisibility(bool visibility)
	{
		for(int i = 0 ; i < mAnimalList.Count ; i++)
		{
			if(mAnimalList[i].active)
			{
				mAnimalList[i].setInnerOrganVisibility(visibility);
			}
		}
	}

    public void setVisibilityOfCollisionMesh(bool visibility)
    {
        if (mColliderMaterial == null) return;

        MainGame game = Main.instance.currentGameMode as MainGame;
        if (visibility == true)
        {
            // The renderers are built or re-enabled only on a change from hidden to shown;
            // repeating a show request does nothing.
            if (!mIsColliderActive)
            {
                // The shader manager is told first so it can switch its render state before the
                // collider renderers appear.
                game.shaderManager.renderColliders(this);
                for (int i = 0; i < mAnimalList.Count; i++)
				{
					// Get the renderers for the
					GameObject parent = mAnimalList[i].gameObject.gameObject;
					mAnimalList[i].ColliderVisible = true;
					MeshCollider[] meshColliders = parent.GetComponentsInChildren<MeshCollider>();
					for(int j=0 ; j < meshColliders.Length; j++)
					{
						GameObject go = meshColliders[j].gameObject;
						// Colliders without a mesh are logged to the console and skipped, because
						// there is nothing to draw or name-color for them.
						if (meshColliders[j].sharedMesh == null)
						{
							GrSingleton<GrConsole>.instance.addMessage(
							GrConsole.eType.Io, " Collision mesh missing for "+mAnimalList[i].name+" "+meshColliders[j].name);
							continue;
						}
						Color c = getColorForCollider(meshColliders[j].sharedMesh.name);
						// On first display a MeshFilter and MeshRenderer are added that reuse the
						// collider's mesh; on later displays the existing renderer is simply
						// re-enabled and recolored.
						if(go.GetComponent<Renderer>() == null)
						{
							MeshFilter mf = go.AddComponent<MeshFilter>();
							mf.sharedMesh = meshColliders[j].sharedMesh;
							MeshRenderer mr = go.AddComponent<MeshRenderer>();
							mr.material.shader = mColliderMaterial.shader;
							// Reading mr.material gives this renderer its own material instance,
							// so each collider keeps its own color.
							mr.material.CopyPropertiesFromMaterial(mColliderMaterial);
							mr.material.SetVector("_Color", new Vector4(c.r, c.g, c.b, 1.0f));
						}
						else
						{
							go.GetComponent<Renderer>().enabled = true;

							go.GetComponent<Renderer>().material.SetVector("_Color", new Vector4(c.r, c.g, c.b, 1.0f));
						}
					}
				}
            }
        }
        else
        {
            if (mIsColliderActive)
            {
                // In XRay mode the shader manager's state is left alone and only the renderers are
                // disabled.
                if (game.shaderManager.getState() != GrInGameShaderManager.eRenderState.XRay)
                {
                    game.shaderManager.hideColliders();
                }

                for (int i = 0; i < mAnimalList.Count; i++)
				{
					// Get the renderers for the
					GameObject parent = mAnimalList[i].gameObject.gameObject;
					mAnimalList[i].ColliderVisible = false;
					MeshCollider[] meshColliders = parent.GetComponentsInChildren<MeshCollider>();
					for(int j=0 ; j < meshColliders.Length; j++)
					{
						GameObject go = meshColliders[j].gameObject;
						if(go.GetComponent<Renderer>() != null)
						{
							// Renderers are disabled, not removed, so the next show takes the
							// faster re-enable branch.
							go.GetComponent<Renderer>().enabled = false;
						}
					}
				}
            }
        }
		
		// Stored even when no transition happened, so the flag always matches the last request.
		mIsColliderActive = visibility;
    }

    public void updateObjects(float deltaTime)
    {
        if (mIsAnimalsPaused)
        {
            // While paused, collision still tracks the camera, so shots can hit animals even
            // though their behaviour is frozen.
            setCollisionForAnimalsInCameraDirection();
            return;
        }

        bool matingGoingOn = false;
		bool randomRun = false;
        setCollisionForAnimalsInCameraDirection();
		
		MainGame game = Main.instance.currentGameMode as MainGame;
        for (int i = 0; i < mAnimalList.Count; i++)
        {
			if(mAnimalList[i].active)
			{
				// Unalerted animals are only checked for a backward run during a mating call; the
				// random-run rolls below apply only to alerted animals.
				if(!mAnimalList[i].isAlerted)
                {
					if(mAnimalList[i].getState() == GrAnimal.eState.RUN && game.getState() == MainGame.eState.MatingCall && mAnimalList[i].escapePath != null && mAnimalList[i].escapePath.isBackward)
                	{
						matingGoingOn = true;
                	}
                }
				else if(!randomRun && mAnimalList[i].getState() == GrAnimal.eState.IDLE && GrSingleton<GrRandom>.instance.getInt(0,50) < 5)
				{
					mAnimalList[i].isRunningBack = false;
					mAnimalList[i].stateMachine.useRunStart = true;
					// If no animals are running randomly then increase the probability
					if(mAnimalList[i].pen != null && mAnimalList[i].pen.range == GrPen.eRange.Near)
					{
						mAnimalList[i].escape();
						randomRun = true;
					}
					else if(mAnimalList[i].stateTime > 2f && mAnimalList[i].pen != null && mAnimalList[i].pen.range == GrPen.eRange.Middle)
					{
						mAnimalList[i].escape();
						randomRun = true;
					}
					else if(mAnimalList[i].stateTime > 4f && mAnimalList[i].pen != null && mAnimalList[i].pen.range == GrPen.eRange.Far)
					{
						mAnimalList[i].escape();
						randomRun = true;
					}
					else if(mAnimalList[i].stateTime > 5f)
					{
						mAnimalList[i].escape();
						randomRun = true;
					}
				}
				
				if(mWaterMeshColliders != null)
					mAnimalList[i].generateWaterParticle (mWaterMeshColliders);
			}
            else
            {
                if (game.getState() != MainGame.eState.BulletCamMode)
                {
                    // Inactive animals are hidden over time, except during the bullet camera, when
                    // they stay visible.
                    mAnimalList[i].hideGameObject(deltaTime);
                }
            }
			// Every animal, active or not, is updated once per frame, after the behaviour checks
			// above.
			mAnimalList[i].update(deltaTime);
        }
		
		// Iterating backwards lets RemoveAt run without skipping the element that moves into the
		// freed slot.
		for (int i = mAnimalList.Count - 1; i >= 0; i--)
		{
			if (mAnimalList[i].active == false)
            {
				// An inactive animal is removed once its delay reaches one second, or right away
				// if it escaped.
				if(mAnimalList[i].currentDelayTime >= 1f || mAnimalList[i].getState() == GrAnimal.eState.ESCAPED)
				{
					// Remove this animals from the hitlist 
					if(mHitAnimalList.Contains(mAnimalList[i]))
					{
						mHitAnimalList.Remove(mAnimalList[i]);
					}
					mAnimalDict.Remove(mAnimalList[i].getId());
					mAnimalList[i].destroy();
					mAnimalList.RemoveAt(i);
				}
            }
		}

        GrInGameMission mission = Main.instance.playerProfile.currentMission;
        if (mission != null) 
        {
            // When stealth is gone and every animal is spooked, the spook flags are cleared and
            // stealth is refilled to its maximum, so the hunt can continue; with no animals left
            // isEveryoneSpooked is true and this reset also happens.
            if (mission.playerStealth <= 0 && isEveryoneSpooked())
            {
                setAllSpooked(false);
                mission.playerStealth = mission.maxPlayerStealth;
            }
        }

	}
	
	public void forceExitMatingCall()
	{
		for(int i=0 ; i < mAnimalList.Count ; i++)
		{
			GrAnimal animal = mAnimalList[i];
			
			if(!animal.active)
			{
				continue;
			}
			
			if(animal.getState() == GrAnimal.eState.RUN)
			{
				if(animal.escapePath != null && animal.escapePath.isBackward)
				{
					// Backward-running animals are snapped to the end of their path rather than
					// left mid-run when the call ends.
					animal.setPositionToPathEndPoint();
				}
			}
		}
		mIsMatingActive = false;
	}
	
	public void deleteObject(GrAnimal grAnimal)
	{
		// Removes from both collections without calling destroy on the animal or clearing its pen,
		// unlike the removal in updateObjects.
		mAnimalDict.Remove(grAnimal.getId());
		mAnimalList.Remove(grAnimal);
	}
	
	public GrAnimal [] getObjectList ()
	{
		return mAnimalList.ToArray ();
	}
	
	public int getActiveTargetCount(GrInGameMission mission)
	{
		int count=0;
		foreach ( GrAnimal animal in mAnimalList)
		{
			if(animal.active && mission.isTargetAnimal(animal.name))
			{
				count++;
			}
		}
		return count;
	}
	
	public GrAnimal[] getActiveTargetAnimals(GrInGameMission mission)
	{
		List<GrAnimal> targetAnimals = new List<GrAnimal>();
		foreach ( GrAnimal animal in mAnimalList)
		{
			if(animal.active && mission.isTargetAnimal(animal.name))
			{
				targetAnimals.Add(animal);
			}
		}
		return targetAnimals.ToArray();
	}
	
	public int getActiveTargetCountForMatingCall(GrInGameMission mission)
	{
		int count=0;
		foreach ( GrAnimal animal in mAnimalList)
		{
			if(animal.active && mission.isTargetAnimal(animal.name))
			{
				// Running animals whose path has no destination pen are leaving the area and are
				// not counted as available targets.
				if(animal.getState() == GrAnimal.eState.RUN && 
					animal.escapePath != null && animal.escapePath.getDestinationPen() == null)
				{
					continue;
				}
				count++;
			}
		}
		
		return count;
	}

	public void deleteIdleAnimals()
	{
		// Backward iteration keeps indices valid while RemoveAt shifts later entries.
		for(int i=mAnimalList.Count-1 ; i>= 0 ; i--)
		{
			if(mAnimalList[i].active && mAnimalList[i].getState() == GrAnimal.eState.IDLE)
			{
				mAnimalDict.Remove(mAnimalList[i].getId());
				mAnimalList[i].destroy ();
				mAnimalList.RemoveAt (i);
			}	
		}
	}

	public int getActiveAnimalCount()
	{
		int count=0;
		foreach ( GrAnimal animal in mAnimalList)
		{
			if(animal.active)
			{
				count++;
			}
		}
		return count;
	}

	public GrAnimal[] getActiveAnimals()
	{
		List<GrAnimal> activeAnimals = new List<GrAnimal>();
		foreach ( GrAnimal animal in mAnimalList)
		{
			if(animal.active)
			{
				activeAnimals.Add(animal);
			}
		}
		return activeAnimals.ToArray();
	}
	/// <summary>
	/// Sets the animation state of the animals to pause.
	/// </summary>
	public void stopAllAnimations()
	{
		if(mAnimalList != null)
		{
			for(int i=0 ; i < mAnimalList.Count; i++)
			{
				mAnimalList[i].stopAnimation();
			}
		}
	}
    
	public void restoreAllAnimations()
	{
		// Does nothing while the paused flag is set, so only setAnimalsToPause can resume a pause
		// it started.
		if(mIsAnimalsPaused)
			return;

		if(mAnimalList != null)
		{
			for(int i=0 ; i < mAnimalList.Count; i++)
			{
				mAnimalList[i].restoreAnimation();
			}
		}
	}
	
	/// <summary>
	/// Stops all the active animals.
	/// </summary>
	public void stopAllAnimals()
	{
		if(mAnimalList != null)
		{
			for(int i=0 ; i < mAnimalList.Count; i++)
			{
				// Unlike pauseAllAnimations, this also forces every animal to idle, including
				// inactive ones.
				mAnimalList[i].setState(GrAnimal.eState.IDLE);
				mAnimalList[i].stopAnimation();
			}
		}
	}

	// Accessors
	
	public bool isMatingActive
	{
		get { return mIsMatingActive;}
		// Set by doMatingCall and getAnimalsBack, cleared by forceExitMatingCall.
		set { mIsMatingActive = value;}
	}
	
	// If Swap is disabled all the animals will the high detaild animals
	public bool ShadowContainerSwap
	{
		get {return mShadowContainerSwapEnabled;}
		// When false, updateShadowContainer skips the frustum test and puts every non-flying
		// animal into the high-detail container.
		set { mShadowContainerSwapEnabled = value;}
	}
	
	public bool getColliderActive()
	{
		return mIsColliderActive;
	}
	
	public bool isAnimalsPaused()
	{
		return mIsAnimalsPaused;
	}
	
	public GrAnimal[] getHitAnimals()
	{
		return mHitAnimalList.ToArray();
	}
	
	public void clearHitAnimals()
	{
		mHitAnimalList.Clear();
	}
    
	public GameObject[] photoPoints
	{
		get { return mPhotoPoints; }
	}
	
	public Vector3 getNearestPhotoPoint(Vector3 currenPos)
	{
		// With no photo points, the caller's own position is returned.
		if(mPhotoPoints == null || mPhotoPoints.Length == 0)
			return currenPos;
		
		Vector3 nearest = mPhotoPoints[0].transform.position;
		float minDist = Vector3.Distance (currenPos, nearest);
		
		for(int i = 1 ; i < mPhotoPoints.Length ; i++)
		{
			float dist = Vector3.Distance (currenPos, mPhotoPoints[i].transform.position);
			// The strict comparison keeps the earlier point on ties.
			if(minDist > dist)
			{
				nearest = mPhotoPoints[i].transform.position;
				minDist = dist;
			}
		}
		return nearest;
	}
	
	public void setAllVisible(bool visible, bool isXrayOn=false)
	{
		if(mAnimalList != null)
		{
			for(int i=0 ; i < mAnimalList.Count; i++)
			{
				mAnimalList[i].setVisible(visible, isXrayOn);
			}
		}
	}
	
	public Texture2D bloodTexture
	{
		get { return mBloodTexture;}
	}
	
	public Shader bloodOverlayShader
	{
		get { return mBloodOverlay;}
	}
	
	public Shader hideInfraredObjectShader
	{
		get { return mHideInfraredCharacter;}
	}

    #region private

    private void onShadowsStateChanged ( GrSettingsValue val )
	{
		updateShadows ();
	}

    private void updateShadows()
    {
        // Guards the settings callback, since shadows are only wired when both shadow components
        // exist.
        if (mAnimalShadow_Low == null || mAnimalShadow_High == null)
        {
            return;
        }

        // Sizes, casters and light are configured only when shadows are turned on; turning them
        // off just deactivates the objects below.
        if (mSettingShowShadows.value == true)
        {
            GrSettingsInt textureSize = Main.instance.settings.getInt("shadow_tex_size");
            mAnimalShadow_Low.textureSize = textureSize.value;
            mAnimalShadow_High.textureSize = textureSize.value;

            mAnimalShadow_Low.shadowCaster = mAnimalContainer_Low;
            mAnimalShadow_High.shadowCaster = mAnimalContainer_High;

            // The low-detail shadow renders at half the texture scale of the high-detail one.
            mAnimalShadow_Low.textureScaleValue = 0.50f;
            mAnimalShadow_High.textureScaleValue = 1.00f;

            if (mAnimalShadow_Low.lightSource == null || mAnimalShadow_High.lightSource == null)
            {
                GameObject lightObj = GameObject.Find("Directional light");
                // The assert reports a missing light, and the null check below keeps the method
                // going without one.
                GrDebug.assert(lightObj, "Light not found");
                if (lightObj != null)
                {
                    if (mAnimalShadow_Low.lightSource == null)
                    {
                        mAnimalShadow_Low.lightSource = lightObj.transform;
                    }
                    if (mAnimalShadow_High.lightSource == null)
                    {
                        mAnimalShadow_High.lightSource = lightObj.transform;
                    }
                }
            }

            // init runs after the texture size, caster, scale and light are set, so it starts with
            // the final configuration.
            mAnimalShadow_Low.init();
            mAnimalShadow_High.init();
        }

        // Runs for both on and off, so the shadow objects always match the setting.
        mAnimalShadow_Low.gameObject.SetActiveRecursively(mSettingShowShadows.value);
        mAnimalShadow_High.gameObject.SetActiveRecursively(mSettingShowShadows.value);
    }

    private Color getColorForCollider(string colliderName)
	{
		string namename = colliderName.ToLower();
		// The first matching word wins, so a name containing both head and eye, such as HeadEye,
		// is colored blue.
		if(namename.Contains("head"))
		{
			return Color.blue;
		}
		else if(namename.Contains("eye"))
		{
			return Color.cyan;
		}
		else if(namename.Contains("back"))
		{
			return Color.green;
		}
		else if(namename.Contains("neck"))
		{
			return Color.red;
		}
		else if(namename.Contains("root"))
		{
			return Color.yellow;
		}
		else if(namename.Contains("brain"))
		{
			return Color.gray;
		}
		else if(namename.Contains("heart"))
		{
			return Color.magenta;
		}
		else if(namename.Contains("lung"))
		{
			return Color.white;
		}
		else if (namename.Contains("hip") || namename.Contains("knee") || namename.Contains("ankle") || namename.Contains("foot"))
		{
			return Color.black;
		}
		return Color.black;
	}
	
	private bool isEveryoneSpooked()
	{
		// Returns true for an empty list as well.
		foreach (GrAnimal animal in mAnimalList)
		{
			if(!animal.isSpooked)
			{
				return false;
			}
		}
		return true;
	}
	
	private void setAllSpooked(bool b)
	{
		foreach (GrAnimal animal in mAnimalList)
		{
			animal.isSpooked = b;
		}
	}

    #endregion
}
