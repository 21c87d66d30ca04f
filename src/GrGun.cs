/*
 * Runs one weapon's state machine (Idle, Fire, Recoil, Reload, Walk) on top of a GrGameObject that
 * holds its model and animations. setState plays the first animation listed for the new state.
 * update advances mAnimTime each frame and, when a non-looping clip ends, calls onAnimationDone,
 * which picks what comes next: recoil, one more reload step, or back to idle through resetGun.
 * Bows also track a draw strength, slide the model toward a drawn pose and narrow the camera FOV;
 * their shots are stepped along a falling arc, while guns use one raycast. setInitialRotation,
 * setUpgrade and setResetFireCallback must run before update, setActive, shooting and resetGun,
 * which use what they set.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrGun
{
	/// <summary>
	/// Member names are passed through ToString to getStateAnimations, so renaming a member changes
	/// which animation list is looked up.
	/// </summary>
	public enum eState
	{
		/// <summary>
		/// None is only the starting value, so the first setState(Idle) always counts as a change
		/// and plays its animation.
		/// </summary>
		None = -1,
		Idle = 0,
		Fire,
		Recoil,
		Reload,
		Change,
		Walk

	}

	/// <summary>
	/// Set by fire(); cleared by resetGun and whenever setState enters Idle.
	/// </summary>
	bool				mIsFired = false;
	bool 				mIsZoom = false;
	bool				mIsVisible = true;
	float				mZoomValue = -1.0f;
	
	GrGameObject		mGameObject;
	GrGunData			mData;
	
	/// <summary>
	/// Rounds left in the magazine: shootBullet takes one, each reload step adds one, and the end
	/// of a reload or autoReload refills it to mData.bulletCount.
	/// </summary>
	int					mBulletCount;
	
	GrGun.eState 		mState;
	
	Vector2				mGunLookAtPoint;
	
	
	/// <summary>
	/// Time into the current clip, scaled by the mission speed factors in update; playAnimation and
	/// a state change set it back to zero.
	/// </summary>
	float 				mAnimTime;
	string 				mCurrentAnimation;
	/// <summary>
	/// Called by resetGun without a null check, so it must be set first.
	/// </summary>
	MainGame.ResetFireCallback	mResetFireCallback = null;
	
	
	/// <summary>
	/// Either the "Player2" child or the gun root; update rotates it to mInitialGunRotation times
	/// the camera's gun rotation.
	/// </summary>
	GameObject				mRotatingObject;
	Quaternion 				mInitialGunRotation;				
	
	GrGunScope				mScopeData = null;
	GameObject				mScopeObject = null;
	
	GrGunUpgrade			mCurrentUpgrade = null;
	
	/// <summary>
	/// Slerp factor built up during the first and last quarter of a reload or recoil clip; zeroed
	/// on entering those states and during the middle half.
	/// </summary>
	float					mAnimStartTime;
	Quaternion				mAnimStartRotation;
	
	int						mPenetrationCount = 0;
	
	
	/// <summary>
	/// Holds the zoom state at the moment a reload or recoil began, so onAnimationDone can zoom
	/// back in afterwards.
	/// </summary>
	bool					mIsZoomPreviously = false;
	
	
	Animation			mWalkAnim = null;
	
	GrGameObject		mFireSplash = null;
	GameObject          mFireSpot = null;
	/// <summary>
	/// Real seconds the current muzzle flash has existed; update removes it after 0.09 s.
	/// </summary>
	float				mFireSplashTime = 0.0f;
	
	/// <summary>
	/// Share of the full semi-automatic burst already elapsed, from 0 to 1.
	/// </summary>
	float				mFireAccuracyRatio = 0.0f;
	
	
	/// <summary>
	/// Arrow mesh on a bow; hidden shortly after release and shown again when the state leaves Fire
	/// while not zoomed.
	/// </summary>
	Renderer				mBowArrowRenderer = null;
	
	
	/// <summary>
	/// Created only for bows; createArrow keeps at most ten arrows in the scene.
	/// </summary>
	List<GrArrow>		mArrowList = null;
	
	/// <summary>
	/// Bow draw from 0 to 1; shootBullet refuses shots below 0.2 and scales arrow speed by it.
	/// </summary>
	float				mBowStrength = 0.0f;
	/// <summary>
	/// Camera FOV while a drawn bow is held.
	/// </summary>
	float				mFireIdleFOV = 35.0f;
	
	
	/// <summary>
	/// Rest position set from outside through initialLocalPosition; update snaps the model back to
	/// it on every frame without a bow offset.
	/// </summary>
	Vector3				mInitialLocalPosition;
	
	/// <summary>
	/// Only set for two named bows; any other bow keeps Vector3.zero as its drawn pose.
	/// </summary>
	Vector3				mFireIdlePosition;
	
	
	List<Vector3>		mDebugLineList = new List<Vector3>();
	Vector3				mShootDirection;
	
	/// <summary>
	/// Bow child whose world position anchors the HUD distance markers while "fireidle" plays.
	/// </summary>
	GameObject			mBottomPin = null;
	
	public GrGun( GrGameObject gameObject, GrGunData data )
	{
		mData = data;
		mGameObject = gameObject;
		
		mState = eState.None;
		mIsZoomPreviously = false;
		mBulletCount = mData.bulletCount;
		mFireSpot = GrUnity.findChildRecursively(mGameObject.gameObject,"EFire");
		
		if( mData.type == GrGunData.eGunType.Bow )
		{
			//Find the arrow
			GameObject tmp = GrUnity.findChildRecursively(mGameObject.gameObject,"Arrow");
			// A bow model must contain a child named "Arrow" that has a Renderer.
			mBowArrowRenderer = tmp.GetComponent<Renderer>();
			
			mArrowList = new List<GrArrow>();
		}
		
		
		
		if( data.fireType == GrGunData.eFireType.NormalBow )
		{
			if(data.name == "ITEM_WEAPON_BOW_MBIRD")
			{
				mFireIdlePosition = new Vector3( 0.003f, -1.675f, -0.68f );
			}
			else if(data.name == "ITEM_WEAPON_BOW_MADMAN")
			{
				mFireIdlePosition = new Vector3( 0.0184f, -1.6755f, -0.68f );
			}
			
			mBottomPin = GrUnity.findChildRecursively(mGameObject.gameObject,"EBottomPin");
		}
	}
	
	~GrGun()
	{
		
	}
	
	
	/// <summary>
	/// Must be called before update, setActive or toggleZoom, which all write mRotatingObject's
	/// rotation. Each call creates a new walk animation instance; destroy removes the one held
	/// last.
	/// </summary>
	public void	setInitialRotation()
	{
		mRotatingObject = GrUnity.getChildObjectByName(mGameObject.gameObject, "Player2" );
		
		if( mRotatingObject == null )
			mRotatingObject = mGameObject.gameObject;
		
		mInitialGunRotation = mRotatingObject.transform.localRotation;
		
		GameObject walkAnim = Object.Instantiate(Resources.Load("Core/Objects/Weapons/WalkAnims/WalkAnim")) as GameObject;
		if(walkAnim != null)
		{
			mWalkAnim = walkAnim.GetComponent<Animation>();
		}	
	}
	
	/// <summary>
	/// restoreAnimation does not restart the walk animation; update starts it again once the camera
	/// moves.
	/// </summary>
	public void	pauseAnimation()
	{
		mGameObject.pauseAnimation();
		
		if(mWalkAnim != null)
			mWalkAnim.Stop();
	}
	
	public void restoreAnimation()
	{
		mGameObject.restoreAnimation();
	}
	
	/// <summary>
	/// Also removes any muzzle flash, so a stopped gun shows no leftover flash.
	/// </summary>
	public void stopAllAnimations()
	{
		if( mFireSplash != null )
		{
			mFireSplash.destroy();
			mFireSplash = null;
		}
		
		mGameObject.stopAllAnimatons();
		
		if(mWalkAnim != null)
		{
			mWalkAnim.Stop();
		}
	}
	
	/// <summary>
	/// Destroys the walk animation, the scope and the gun model; the instances in mArrowList are
	/// not touched here.
	/// </summary>
	public void destroy()
	{
		if( mWalkAnim != null )
		{
			GameObject.Destroy(mWalkAnim.gameObject);
			mWalkAnim = null;
		}
		
		if( mScopeObject != null )
		{
			GameObject.Destroy(mScopeObject);
			mScopeData = null;
		}
		
		if( mGameObject != null )
		{
			mGameObject.stopAllAnimatons();
			
			mGameObject.destroy();
			mGameObject = null;
			
		}
		
		
		
	}
	
	
	
	
	/// <summary>
	/// An unknown name falls back to "basic". The scope material is still looked up with the
	/// requested name, so asking for "gold" when only "basic" exists gives the basic finish with
	/// the scope's "gold" material.
	/// </summary>
	public void setUpgrade( string upgrade )
	{
		GrDebug.log(string.Format("Weapon: {0} Setting upgrade to {1}",mData.name,upgrade));
		
		mCurrentUpgrade = mData.getUpgrade(upgrade);
		
		if( mCurrentUpgrade == null)
		{
			GrDebug.log(string.Format("Weapon: {0} Cannot find upgrade {1}",mData.name,upgrade));
			mCurrentUpgrade = mData.getUpgrade("basic"); //set default upgrade as weapon uppgrade not found.
		}
		
		setGunMaterial( mCurrentUpgrade.weaponFinishMaterial );
		
		if( mScopeData != null )
		{
			setScopeMaterial( mScopeData.getScopeMaterial( upgrade ) );
		}
		GrDebug.assert(mCurrentUpgrade != null);
	}
	
	/// <summary>
	/// Looks for a "Gun" child, or a "Bow" child on bows. The "Magzine" child gets the same
	/// material only when the first target was found and the material loaded.
	/// </summary>
	public void setGunMaterial( string material )
	{
		GameObject targetObj = GrUnity.findChild( mGameObject.gameObject, "Gun" );
		
		
		if( targetObj == null && mData.type == GrGunData.eGunType.Bow )
		{
			targetObj = GrUnity.findChild( mGameObject.gameObject, "Bow" );
		}
		
		
		if( targetObj != null &&  targetObj.GetComponent<Renderer>() != null )
		{
			// A missing material is logged and the method returns, so the magazine is left as it
			// was too.
			Material newMat = Resources.Load(material) as Material;
			if(newMat == null)
			{
				Debug.LogError(" Material Missing "+material);
				return;
			}
			targetObj.GetComponent<Renderer>().material = newMat;
			
			targetObj = GrUnity.findChild( mGameObject.gameObject, "Magzine" );
			if( targetObj != null &&  targetObj.GetComponent<Renderer>() != null )
			{
				targetObj.GetComponent<Renderer>().material = newMat;
			}
			
		}
	}
	
	public void setScopeMaterial( string material )
	{
		if( mScopeObject != null &&  mScopeObject.GetComponent<Renderer>() != null )
		{
			Material newMat = Resources.Load(material) as Material;
			if(newMat == null)
			{
				Debug.LogError(" Material Missing "+material);
				return;
			}
			mScopeObject.GetComponent<Renderer>().material = newMat;
			
		}
	}
	
	public float getcurrentAnimClipLength()
	{
		return mGameObject.getAnimClipLength( mCurrentAnimation);
	}
	
	/// <summary>
	/// Any earlier scope instance is destroyed first. The new model is placed on the "EScope" child
	/// with zero offset and rotation; with no such child it stays unparented.
	/// </summary>
	public void addScope( GrGunScope scope )
	{
		Debug.Log(string.Format("Weapon: {0} Setting scope to {1}",mData.name,scope.name));
		
		if( mScopeObject != null )
		{
			GameObject.Destroy(mScopeObject);
			mScopeData = null;
		}
		mScopeData = scope;
		
		
		Object obj = Resources.Load( scope.modelName ); 
		
		if(obj == null)
			return;
		Debug.Log(" Added Scope to gun "+obj);
		mScopeObject = Object.Instantiate( obj ) as GameObject;
		
		GameObject scopeChildObj = GrUnity.findChildRecursively(mGameObject.gameObject,"EScope" );
		if( mScopeObject != null && scopeChildObj != null )
		{
			mScopeObject.transform.parent = scopeChildObj.gameObject.transform;
			mScopeObject.transform.localPosition = Vector3.zero;
			mScopeObject.transform.localRotation = Quaternion.identity;
		}
	}
	
	public GrGameObject getGunObject()
	{
		return mGameObject;
	}
	
	public GameObject getPlayerObject()
	{
		return mRotatingObject;
	}
	
	public Vector3	getDirection()
	{
		return mGameObject.getDirection();
	}
	
	/// <summary>
	/// Runs once per frame for the active weapon. It scales the animation clock, handles clip ends
	/// and the bow draw pose, tracks walking, turns the gun toward the camera, and then updates the
	/// model and muzzle flash.
	/// </summary>
	public void update( float deltaTime )
	{
		
		
		
		
		
		
		
		// While the knife is active the gun is left alone for the frame, so neither its clock nor
		// its pose changes.
		MainGame mainGame = Main.instance.currentGameMode as MainGame;
		if( mainGame.getGunManager().isKnifeActive == true )
		{
			return;
		}
		
		GrInGameMission mission = Main.instance.playerProfile.currentMission;
		
		if(mission != null)
		{
			// Undoes the game's time-speed factor so gun animations keep normal speed; a factor of
			// 0.5 gives animSpeed 2. Reload clips and "startfire" also get the mission reload
			// factor, but "speedreload" does not.
			float animSpeed = 1.0f/mainGame.gameTimer.timeSpeedFactor;
			
			if(mCurrentAnimation != "speedreload")
			{
				if( mCurrentAnimation.ToLower().Contains("reload") || mCurrentAnimation == "startfire")
				{
					animSpeed *= mission.reloadSpeedFactor;
				}
			}
			mAnimTime += deltaTime * animSpeed;
			mGameObject.setAnimationSpeed(animSpeed);
			
		}
		else
		{
			mAnimTime += deltaTime;
		}
		// Becomes true when this frame set a bow position; otherwise the model is put back at its
		// rest position near the end.
		bool	hasOffset = false;
		
		GrGameCamera gameCamera = (GrGameCamera)GrSingleton<GrCameraManager>.getInstance().getActive();
		
		AnimationClip animClip = mGameObject.getAnimClip( mCurrentAnimation );
		GrDebug.assert(animClip != null, string.Format(" Gun does not have {0} animation ",mCurrentAnimation));
		
		// Looping clips never count as finished here; only a non-looping clip that has run its
		// length moves the state machine on.
		if( mAnimTime >= animClip.length && animClip.wrapMode != WrapMode.Loop )
		{
			mGameObject.resetAnimationState();
			onAnimationDone();
			
			mAnimTime = 0.0f;
			
			
			// When a bow's "fireidle" or "reload" clip ends, the bow is held fully drawn at its
			// drawn pose.
			if( mData.fireType == GrGunData.eFireType.NormalBow )
			{
				if(mCurrentAnimation == "fireidle"
				   || mCurrentAnimation == "reload")
				{
					hasOffset = true;
					mGameObject.setLocalPosition(mFireIdlePosition);
					mBowStrength = 1.0f;
				}
			}
		}
		else
		{
			float time = mGameObject.getAnimClipLength( mCurrentAnimation );
			
			
			float	currentNormalisedTime = mAnimTime/time;
			
			if( mState == eState.Fire )
			{
				
				//If fire state semi automatic, then go on fire for bulletCount / bulletsFiredPerSecond
				if( mData.fireType == GrGunData.eFireType.SemiAutomatic )
				{
					// The burst lasts bulletCount / bulletsFiredPerSecond seconds; with 30 rounds
					// at 10 per second that is 3 s, so 1.5 s in gives a ratio of 0.5.
					mFireAccuracyRatio = mAnimTime/((float)mData.bulletCount/(float)mData.bulletsFiredPerSecond );
					mFireAccuracyRatio = GrMaths.Clamp<float>(mFireAccuracyRatio , 0.0f, 1.0f );
					
					// The burst ends as soon as the fire button is released, the magazine is empty
					// or the game stops running, without waiting for the clip to end.
					if( mainGame.gameHUD.isFiring == false || mBulletCount == 0 || mainGame.getState() != MainGame.eState.Running) //Abort the semi automatic.
					{
						mGameObject.resetAnimationState();
						onAnimationDone();
						mAnimTime = 0.0f;
						
						
					}
				}
				else if( mData.fireType == GrGunData.eFireType.NormalBow ) //Bow
				{
					
					// For the first 0.85 s of "startfire" the bow is not drawn. After that u goes
					// from 0 to 1 over the rest of the clip and moves the model toward the drawn
					// pose. With a 1.85 s clip, u is 0.5 at 1.35 s.
					if( mCurrentAnimation == "startfire" )
					{
						if(mAnimTime < 0.85f)
						{
							mBowStrength = 0.0f;
						}
						else
						{
							float u = Mathf.Clamp((mAnimTime - 0.85f)/(mGameObject.getAnimClipLength( mCurrentAnimation ) - 0.85f),0.0f,1.0f);
							
							// Strength follows the clip's normalised time less 0.05, so a
							// "startfire" that is cut off early can still fall under the 0.2 shot
							// limit.
							mBowStrength = currentNormalisedTime - 0.05f;
							
							mGameObject.setLocalPosition( mInitialLocalPosition + ( mFireIdlePosition - mInitialLocalPosition )*  u );
							hasOffset = true;
						}
						// Over the last 0.5 s of the clip the FOV moves from initalFOV toward
						// mFireIdleFOV; v is 0 at 0.5 s before the end and 1 at the end.
						if( mAnimTime > time - 0.5f && gameCamera.fieldOfView > mFireIdleFOV )
						{
							float v = Mathf.Clamp((mAnimTime - time + 0.5f)/0.5f,0.0f,1.0f);
							gameCamera.setFov(gameCamera.initalFOV + ( mFireIdleFOV - gameCamera.initalFOV )*v);
						}
						
						
						
					}
					else if(mCurrentAnimation == "fireidle" || mCurrentAnimation == "fire" )
					{
						gameCamera.setFov(mFireIdleFOV);
						hasOffset = true;
						mGameObject.setLocalPosition(mFireIdlePosition);
						mBowStrength = 1.0f;
					}
					
					
					
				}
								
				//Hide the bow attaching to line after releasing blow.
				if( mCurrentAnimation == "fire" )
				{
					if(mAnimTime > 0.05f)
					{
						if(mBowArrowRenderer != null)
						{
							mBowArrowRenderer.enabled = false;
						}	
					}
				}
			}
			else if( mData.fireType == GrGunData.eFireType.NormalBow ) //Bow
			{
				{
					// localPosition reads the model's transform, so this compares against where
					// the last frame left it.
					if( localPosition != mInitialLocalPosition )
					{
						//return to anim state.
						
						float v = Mathf.Clamp(mAnimTime/0.8f,0.0f,1.0f);
						
						mGameObject.setLocalPosition( mFireIdlePosition + (mInitialLocalPosition - mFireIdlePosition) * v );
						hasOffset = true;
					}
					
					//Reset camera focus after fire.
					if( gameCamera.fieldOfView != gameCamera.initalFOV )
					{
						float t = Mathf.Clamp(mAnimTime/0.3f,0.0f,1.0f);
						
						gameCamera.setFov(gameCamera.initalFOV + ( gameCamera.initalFOV - mFireIdleFOV )*t); //Reset FOV.
						
						//At times previous statement FOV fails, setting the normal FOV.
						if(gameCamera.fieldOfView > gameCamera.initalFOV)
						{
							gameCamera.setFov(gameCamera.initalFOV);
						}
						
						
					}
				}
			}
		}
		
		// With no bow offset this frame, the model is pinned to its rest position.
		if( hasOffset == false )
		{
			mGameObject.setLocalPosition(mInitialLocalPosition);
		}
		
		if( gameCamera != null )
		{
			//Play walk animation when player is walking.
			
			
			if( gameCamera.moveSpeed != 0.0f )
			{
				mIsZoomPreviously = false;
				if( mWalkAnim != null && mWalkAnim.isPlaying == false)
				{
					mWalkAnim.Play(mData.gameObjectName);
				}
				
				if(mState == eState.Idle)
				{
					setState(eState.Walk);
				}
			}
			else
			{
				if(mWalkAnim != null && mWalkAnim.isPlaying == true )
				{
					mWalkAnim.Stop();
				}
				
				if( mState == eState.Walk )
				{
					setState(eState.Idle);
				}
			}
			
			//Interpolate rotation while reloading.
			mAnimStartRotation = mInitialGunRotation * gameCamera.getGunRotation();			
			if( mState == eState.Reload || mState == eState.Recoil )
			{
				if(mAnimTime < mGameObject.getAnimClipLength( mCurrentAnimation ) * 0.25f )
				{
					mAnimStartTime+= deltaTime/(mGameObject.getAnimClipLength( mCurrentAnimation ) * 0.25f);
					mRotatingObject.transform.rotation = Quaternion.Slerp(mAnimStartRotation,gameCamera.getTransform().rotation, mAnimStartTime );
				}
				else if(mAnimTime > mGameObject.getAnimClipLength( mCurrentAnimation ) * 0.75f )
				{
					mAnimStartTime+= deltaTime/(mGameObject.getAnimClipLength( mCurrentAnimation ) * 0.25f);
					mRotatingObject.transform.rotation = Quaternion.Slerp(gameCamera.getTransform().rotation, mAnimStartRotation, mAnimStartTime );
				}
				else
					mAnimStartTime = 0.0f;
			}
			else
			{
				// Outside reload and recoil the gun follows the camera's gun rotation directly.
				mRotatingObject.transform.rotation = mInitialGunRotation *   gameCamera.getGunRotation( );
			}
			mGunLookAtPoint = gameCamera.getGunScreenPosition();
		}
		
		
		
		mGameObject.update( deltaTime );
		
		if( mFireSplash != null )
		{
			// Dividing by Time.timeScale gives real time, so slow motion does not keep the flash
			// up longer; at timeScale 0.5 a 0.01 step adds 0.02.
			mFireSplashTime += deltaTime/Time.timeScale;
			
			if(mFireSplashTime > 0.09f)
			{
				mFireSplash.destroy();
				mFireSplash = null;
			}
		}
		
	}
	
	/// <summary>
	/// Bows are also snapped back to their rest position.
	/// </summary>
	public void setIdle()
	{
		setState(eState.Idle);
	
		if( mData.fireType == GrGunData.eFireType.NormalBow )
		{
			mGameObject.setLocalPosition(mInitialLocalPosition);
		}
	}
	
	/// <summary>
	/// Needs setUpgrade to have run, since it reads currentUpgrade's oscillation. Sets Idle, clears
	/// the saved zoom, points the gun at the camera aim and has the gun manager attach hands and
	/// gloves.
	/// </summary>
	public void setActive()
	{
		GrGameCamera gameCamera = (GrGameCamera)GrSingleton<GrCameraManager>.instance.getActive();
		
		if( gameCamera != null )
		{
			gameCamera.setOscillation(currentUpgrade.oscillateX, currentUpgrade.oscillateY);
			mRotatingObject.transform.rotation = mInitialGunRotation *  gameCamera.getGunRotation();
			mGunLookAtPoint = gameCamera.getGunScreenPosition();
		}
		
		mIsZoomPreviously = false;
		setState(eState.Idle);	//Bug fix, gun not displaying.
		mGameObject.setLocalPosition(mInitialLocalPosition);
		
		MainGame mainGame = Main.instance.currentGameMode as MainGame;
		mainGame.getGunManager().attachHandsAndGlovesToGun( mGameObject );
	}
	
	public void setPosition( Vector3 position )
	{
		mGameObject.setPosition( position );
	}
	
	public void setRotation( Quaternion rotation )
	{
		mGameObject.setRotation( rotation );
	}
	
	/// <summary>
	/// Parents the model and zeroes its local offset and rotation, so the new parent alone decides
	/// the placement.
	/// </summary>
	public void setTransformParent( Transform transform )
	{
		mGameObject.setTransformParent( transform );
		mGameObject.setLocalPosition( Vector3.zero );
		mGameObject.setLocalRotation( Quaternion.identity );
	}
	
	public void toggleVisiblity()
	{
		setVisible(!mIsVisible);
	}
	
	/// <summary>
	/// Only a semi-automatic weapon that is firing is ended early; onAnimationDone then chooses
	/// recoil, reset or reload.
	/// </summary>
	public void stopFiring()
	{
		if( mData.fireType == GrGunData.eFireType.SemiAutomatic && mState == eState.Fire)
		{
			mGameObject.resetAnimationState();
			onAnimationDone();
			mAnimTime = 0.0f;
		}
	}
	
	/// <summary>
	/// Returns early when nothing changes. Hiding pauses the animation, and any muzzle flash is
	/// removed either way.
	/// </summary>
	public void setVisible( bool visible )
	{
		if(visible == mIsVisible )
			return;
		
		mIsVisible = visible;
		
		if( mIsVisible == false )
		{
			mGameObject.pauseAnimation();
		}
		
		
		
		
		if( mFireSplash != null )
		{
			mFireSplash.destroy();
			mFireSplash = null;
			mFireSplashTime = 0.0f;
		}
		
		mGameObject.setVisible(mIsVisible);
		
		
		// In other states setState already decides the arrow's visibility, so it is only tied to
		// visibility while firing.
		if( mBowArrowRenderer != null )
		{
			if( mState == eState.Fire )
			{
				mBowArrowRenderer.enabled = mIsVisible;
			}
		}
		
	}
	
	public void setResetFireCallback( MainGame.ResetFireCallback resetCallback )
	{
		mResetFireCallback = resetCallback;
	}
	
	public bool isFired()
	{
		return mIsFired;
	}
	
	public Vector2 getCrossHairPosition()
	{
		return new Vector2(mGunLookAtPoint.x,mGunLookAtPoint.y);
	}
	
	
	
	/// <summary>
	/// Entering Fire plays the first Fire animation; the draw always starts again from zero
	/// strength.
	/// </summary>
	public void fire()
	{
		mIsFired = true;
		mBowStrength = 0.0f;
		setState( eState.Fire );
		mFireAccuracyRatio = 0.0f;
	}
	
	/// <summary>
	/// Builds the same ray as shootBullet, from the plane point outward along the camera-to-point
	/// direction, but changes no ammo, counters or animation.
	/// </summary>
	public bool shootTest(Vector3 planePoint, out RaycastHit info, out Ray ray )
	{
		GrGameCamera gameCamera = (GrGameCamera)GrSingleton<GrCameraManager>.getInstance().getActive();
		
		ray = new Ray();
		
		Vector3	forwardVec = planePoint - gameCamera.getTransform().position;
		forwardVec.Normalize();
		
		
		ray.direction = forwardVec;
		ray.origin = planePoint;
		
		if( Physics.Raycast(ray, out info) )
		{
			if(info.distance < currentUpgrade.range*2.0f )
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Every call counts a shot for the player, takes one round, restarts the flash timer and
	/// resets penetrationCount, even if it then returns false.
	/// </summary>
	public bool shootBullet( Vector3 planePoint, out RaycastHit info, out Ray ray )
	{
		
		mPenetrationCount = 0;
		
		
		if( mData.fireType == GrGunData.eFireType.NormalBow )
		{
			playAnimation("fire",0.0f);
		}
		
		MainGame mainGame = Main.instance.currentGameMode as MainGame;
		
		mainGame.player.addShot( mData.name ); //maintaining the total shots for the player
		
		mFireSplashTime = 0.0f;
		
		mBulletCount--;
		
		GrGameCamera gameCamera = (GrGameCamera)GrSingleton<GrCameraManager>.getInstance().getActive();
		
		ray = new Ray();
		
		Vector3	forwardVec = planePoint - gameCamera.getTransform().position;
		forwardVec.Normalize();
		
		
		Vector3 tmpRight = Vector3.Cross(forwardVec, Vector3.up);
		tmpRight.Normalize();
		
		
		
		ray.direction = forwardVec;
		ray.origin = planePoint;
		
		mShootDirection = ray.direction;
		
		// Crossbows and a bow already held in "fireidle" shoot at full strength. A bow under 0.2
		// returns false with an empty hit.
		if( mData.type == GrGunData.eGunType.Bow )
		{
			if(mData.fireType == GrGunData.eFireType.CrossBow ) //Crossbow doesn't use bow strength to shoot. Its a direct shot.
				mBowStrength = 1.0f;
			else if(mCurrentAnimation == "fireidle")
			{
				mBowStrength = 1.0f;
			}
			
			//The bow must be pulled atleast 20% to shoot the arrow.
			if( mBowStrength < 0.2f )
			{
				info = new RaycastHit();
				return false;
			}
			
			// A 2 m raycast comes first, so targets right in front are hit directly rather than
			// along the arc.
			if( Physics.Raycast(ray, out info, 2.0f) )
				return true;
			
			
			
			//Angle the bullet based on the bow strength, more strength means flatter shot.
			float angle = 5.3f;

			if(mData.fireType == GrGunData.eFireType.CrossBow)
			{
				angle = 2.0f;
			}
			
			// The arrow starts tilted 5.3 degrees, or 2 for crossbows, about the horizontal axis
			// across the shot, and the arc is traced from the camera position.
			Vector3	newForwardVec = Quaternion.AngleAxis(angle,tmpRight)*ray.direction;
			
			Vector3	prevOrigin = gameCamera.position;
			
			mShootDirection = newForwardVec;
			
			// The arrow starts at fireVelocity times strength; a fireVelocity of 60 at strength
			// 0.5 gives 30 units per second.
			float shootVelocity = mCurrentUpgrade.fireVelocity * mBowStrength;
			float gravity = Main.instance.settings.getFloat("gravity_force").value ;
			float horzVelDec = Main.instance.settings.getFloat("horizon_vel_decrement").value ;
			
			Vector3 prevStepPos = prevOrigin;
			
			Vector3	prevStepForwardVec = newForwardVec;
			
			Vector3 prevStepHorizVelocity = newForwardVec*shootVelocity;
			
			float timeStep = 0.033333335f;
			
			float	timer = timeStep;
			
			Vector3 accel = new Vector3(0.0f, -gravity, 0.0f);
			
			mDebugLineList.Clear();
			
			// Steps at 1/30 s until the arrow has dropped 5 units below its start. Each step damps
			// the whole velocity by horizon_vel_decrement, adds gravity, and raycasts along the
			// step with 0.15 extra length so thin colliders between steps are caught.
			while(prevStepPos.y > prevOrigin.y - 5.0f)
			{
				Vector3 currentStepHorizVelocity = prevStepHorizVelocity*(1.0f-horzVelDec*timeStep) + accel*timeStep;
				
				Vector3 currentStepPos = prevStepPos + currentStepHorizVelocity*timeStep;
				
				
				Vector3	currentForward = currentStepPos - prevStepPos;
				
				float currentForwardLength = currentForward.magnitude;
				
				currentForward.Normalize();

				ray.origin = currentStepPos;
				ray.direction = currentForward;
				
				if( Physics.Raycast(ray, out info, currentForwardLength + 0.15f) )
				{
					
					Debug.Log(" DISTANCE ===== "+Vector3.Distance(gameCamera.position, info.point)*1.0936133f);
					
					return true;
				}
				
				prevStepPos = currentStepPos;
				prevStepForwardVec = currentForward;
				prevStepHorizVelocity = currentStepHorizVelocity;
				
				
				
				timer += timeStep;
				
				
			}
			
		}
		else
		{
			// Guns use one unlimited raycast; a hit beyond twice the upgrade range is logged and
			// counts as a miss.
			if( Physics.Raycast(ray, out info) == true )
			{
				if(info.distance < currentUpgrade.range*2.0f )
					return true;
				else
					GrSingleton<GrConsole>.instance.addMessage(GrConsole.eType.Io," hit object is out of range " );
			}
			
		}
		return false;
	}
	
	/// <summary>
	/// No flash is shown while zoomed or when the weapon has no "EFire" child. An existing flash is
	/// replaced by a randomly picked prefab that is parented to the fire spot.
	/// </summary>
	public void createFireFlash()
	{
		if( mData.fireSplash == null || mData.fireSplash.Length == 0 )
			return;
		
		if( mFireSplash != null )
		{
			mFireSplash.destroy();
			mFireSplash = null;
		}
		
		if( mIsZoom == false && mFireSplash == null && mFireSpot != null )
		{
			mFireSplash = GrSingleton<GrGameObjectFactory>.getInstance().createGameObject(mData.fireSplash[GrSingleton<GrRandom>.instance.getInt(0, mData.fireSplash.Length -  1)]);
			mFireSplash.setPosition( mFireSpot.transform.position );
			mFireSplash.setRotation( mFireSpot.transform.rotation );
			mFireSplash.setTransformParent( mFireSpot.transform );
		}
	}
	
	public void createArrow(RaycastHit hitInfo, Vector3 rayDirection )
	{
		
		// When ten arrows already exist, the oldest is destroyed before the new one is added.
		if( mArrowList.Count > 9 )
		{
			//Destroy the first pone and add new one.
			GrArrow arrow =  mArrowList[0];
			arrow.destroy();
			mArrowList.RemoveAt(0);
		}
		
		
		
		GrGameCamera gameCamera = GrSingleton<GrCameraManager>.instance.getActive() as GrGameCamera;
		
		
		GrGameObject arrowObj = GrSingleton<GrGameObjectFactory>.getInstance().createGameObject(mCurrentUpgrade.bulletTimeModel);
		
		if( arrowObj != null )
		{
			// The arrow sticks to the hit collider at the hit point, facing back along the shot.
			GrArrow arrow = new GrArrow(arrowObj, hitInfo.collider.gameObject,hitInfo.point,rayDirection*-1.0f);
			mArrowList.Add( arrow );
		}
		
	}
	
	public Vector3 getPosition()
	{
		return mGameObject.getPosition();
	}
	
	public Transform getTransform()
	{
		return mGameObject.getTransform();
	}
	
	public GrGunData	getData()
	{
		return mData;
	}
	
	public Vector3	localPosition
	{
		get
		{
			return mGameObject.getTransform().localPosition;
		}
	}
	
	public Vector3	initialLocalPosition
	{
		get
		{
			return mInitialLocalPosition;
		}
		set
		{
			mInitialLocalPosition = value;
		}
	}
	
	public float	animTime
	{
		get
		{
			return mAnimTime;
		}
	}
	
	public int				getId()
	{
		return mGameObject.getId();
	}
	
	
	/// <summary>
	/// Zooming in hides the gun and clears the saved zoom flag; zooming out shows it again. Either
	/// way the gun is pointed at the camera aim at once.
	/// </summary>
	public void toggleZoom()
	{
		mIsZoom = !mIsZoom;
		
		if(mIsZoom == true)
		{
			setVisible(false);
			mIsZoomPreviously = false;		//We set zoom to false as gun will be hidden. If not true an instance to reload will show the gun unecessarily.
			
		}
		else
		{
			setVisible(!mIsZoom);
		}
		
		GrGameCamera gameCamera = (GrGameCamera)GrSingleton<GrCameraManager>.instance.getActive();
		
		if( gameCamera != null )
		{
			mRotatingObject.transform.rotation = mInitialGunRotation *  gameCamera.getGunRotation();
			mGunLookAtPoint = gameCamera.getGunScreenPosition();
		}
	}
	
	public bool	canZoom()
	{
		return mScopeData != null;		//only can zoom if you have a scope.
	}
	
	
	public bool	isZoom
	{
		get
		{
			return mIsZoom;
		}
	}
	
	public int	bulletCount
	{
		get
		{
			return mBulletCount;
		}
	}
	
	public int	totalBulletCount
	{
		get
		{
			return mData.bulletCount;
		}
	}
	
	public float	fireAccuracyRatio
	{
		get
		{
			return mFireAccuracyRatio;
		}
	}
	public GrGun.eState	getState()
	{
		return mState;
	}
	
	/// <summary>
	/// Works only from Idle and only when the magazine is not full. It records the zoom, leaves
	/// zoom through MainGame, disables the fire button and enters Reload.
	/// </summary>
	public void reload()
	{
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
		
		if( mState != eState.Idle )
			return;
		
		// In the tutorial, a reload asked for on a full magazine still unpauses the tutorial
		// system.
		if(Globals.sGameMode == Globals.EGameMode.Tutorial && mBulletCount == mData.bulletCount && Globals.sGameMode == Globals.EGameMode.Tutorial && GrSingleton<GrTutorialManager>.instance.active)
		{
			GrSingleton<GrTutorialManager>.instance.PauseTutorialSystem = false;
		}
		
		if(mBulletCount < mData.bulletCount)
		{
			mIsZoomPreviously = mIsZoom; //This is to reload after coming out of zoom,  SEE MESS.
			
			if( mIsZoom == true )
			{
				mainGame.toggleZoom();
			}
			mainGame.disableFireButton();
			
			setState( eState.Reload );
		}
	}
	
	/// <summary>
	/// Saves and leaves zoom like reload, but enters Recoil whatever the ammo count.
	/// </summary>
	public void recoil()
	{
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
		
		mIsZoomPreviously = mIsZoom; //This is to reload after coming out of zoom,  SEE MESS.
		
		if( mIsZoom == true )
		{
			mainGame.toggleZoom();
		}
		mainGame.disableFireButton();
		setState( eState.Recoil );
		
	}
	
	/// <summary>
	/// True only when a scope is fitted and it is not the weapon's default scope.
	/// </summary>
	public bool isUpgradedScope()
	{
		//return false if no scopes or not upgraded.";
		if(mScopeData != null && mData.defaultScope != mScopeData.name)
			return true;
		else
			return false;
	}
	
	public GrGunUpgrade currentUpgrade
	{
		get
		{
			return mCurrentUpgrade;
		}
	}
	
	public GrGunScope currentScope
	{
		get
		{
			return mScopeData;
		}
	}
	
	/// <summary>
	/// Reset to zero by each shootBullet; other code raises it as the shot passes through targets.
	/// </summary>
	public int penetrationCount
	{
		get
		{
			return mPenetrationCount;
		}
		set
		{
			mPenetrationCount = value;
		}
	}
	
	public float bowStrength
	{
		get
		{
			return mBowStrength;
		}
	}
	
	//Workaround mess below.
	//This is where stuff gets shady as hell.
	//We have previous zoomed information.
	//This is useful for anoying case of FOV after reload.
	//The root of the issue was the gun should not a command to go into zoom at the end of the reload.
	//Instead it issues a command to the game to go into zoom,
	//this is is a fraction after "onReload end" is called. This method must go.
	
	public bool isZoomPreviously
	{
		get
		{
			return mIsZoomPreviously;
		}
		set
		{
			mIsZoomPreviously = value;
		}
	}
	
	public float	zoomValue
	{
		get
		{
			return mZoomValue;
		}
		set
		{
			mZoomValue = value;
		}
	}
	
	/// <summary>
	/// For guns this is the straight ray direction; for arrows it is the tilted launch direction.
	/// </summary>
	public Vector3	shootDirection
	{
		get
		{
			return mShootDirection;
		}
	}
	 
	
	
	public void	forceReload()
	{
		// Writing the state directly plays no idle animation and just lets reload's Idle check
		// pass.
		mState = eState.Idle;
		reload();
	}
	
	public void autoReload()
	{
		// Refills the magazine at once, with no reload animation.
		mBulletCount = mData.bulletCount;
		
		//Reset the bow position in case of state interruption
		if( mData.fireType == GrGunData.eFireType.NormalBow )
		{
			mGameObject.setLocalPosition(mInitialLocalPosition);
		}
		
		resetGun();
		
	}
	
	/// <summary>
	/// Resets the gun after a shot, recoil or reload. A bow with an empty magazine is refilled and
	/// goes into Reload; every other case returns to Idle.
	/// </summary>
	public void resetGun()
	{
		//reset state to idle.
		mIsFired = false;
		// setResetFireCallback must have run earlier, as this call has no null check.
		mResetFireCallback();
		
		mGameObject.stopAllAnimatons();
		
		mFireAccuracyRatio = 0.0f;
		
		//Check for bullets, if bullet count is zero , reload.
		if( mBulletCount == 0 && mData.fireType == GrGunData.eFireType.NormalBow )
		{
			mBulletCount = totalBulletCount;	//refill bullets after timer;
			setState(eState.Reload);
		}
		else
		{
			setState(eState.Idle);
		}
		
	}
	
	/// <summary>
	/// Changing the clip restarts mAnimTime, so clip-end checks in update count from here. For
	/// bows, "fireidle" shows the HUD distance markers and any other clip hides them.
	/// </summary>
	public void playAnimation( string anim, float fadeTime )
	{
		mGameObject.setAnimCullingType(AnimationCullingType.BasedOnUserBounds);
		mGameObject.playAnimation(anim,fadeTime);
		mCurrentAnimation = anim;
		mAnimTime = 0.0f;
		
		if( mBottomPin != null )
		{
			MainGame mainGame = Main.instance.currentGameMode as MainGame;
			if( anim == "fireidle" )
			{
				mainGame.gameHUD.showBowDistances(mBottomPin.transform.position);
			}
			else
			{
				mainGame.gameHUD.hideBowDistances();
			}
		}
		
	}
	
	/// <summary>
	/// Only a real change resets the clock, plays the state animation, zeroes the reload/recoil
	/// rotation factor, shows the bow arrow again when not zoomed, and clears the fired flag on
	/// Idle.
	/// </summary>
	void setState( eState state )
	{
		if(mState != state)
		{
			mState = state;
			mAnimTime = 0.0f;
			playStateAnimation();
			
			if( mState == eState.Recoil || mState == eState.Reload)
			{
				mAnimStartTime = 0.0f;
			}
			
			if( mBowArrowRenderer != null )
			{
				if( mState != eState.Fire )
				{
					if( mIsZoom == false )
						mBowArrowRenderer.enabled = true;
				}
			}
			
			if( mState == eState.Idle )
			{
				mIsFired = false;
			}
		}
		
		// Even without a change, a state whose model has stopped animating is replayed; resetGun
		// stops all animations before setState(Idle), so this brings idle back when the gun was
		// already Idle.
		if( mGameObject.isPlayingAnimation == false && mState != eState.None) //This solves a whole list of issues , when there no animations being played, due to multiple animations being played.
		{
			playStateAnimation();
		}
	}
	
	//To take action either on change of state or animation state.
	void onAnimationDone()
	{
        // Chooses what follows a finished clip, depending on the current state.
        MainGame mainGame = (Main.instance.currentGameMode as MainGame);
		
		switch( mState )
		{
		case eState.Fire:
			
			// With rounds left, a bow that finished "startfire" moves on to "fireidle" and stays
			// in Fire while held drawn; other weapons recoil if they have that state, or reset.
			if( mBulletCount > 0 )
			{
				if(mData.fireType == GrGunData.eFireType.NormalBow && mCurrentAnimation == "startfire")
				{
					playAnimation("fireidle",0.2f);
					
				}
				else if( mData.hasRecoilState == true )
					recoil();
				else
					resetGun();
			}
			else
			{
				
				// The empty magazine turns straight into a reload; the state is set without
				// playing the idle animation so reload's Idle check passes.
				mState = eState.Idle; //Silently set the state as idle
				reload();
			}
			break;
		case eState.Recoil:
			
			resetGun();
			
			//Zoom back if you Zoomed because of reload previously.
			//Removed from reload, because it is confusing as hell.
			if( mIsZoomPreviously && mainGame.getState() == MainGame.eState.Running )
			{
				mainGame.toggleZoom();
			}
			
			if(Globals.sGameMode == Globals.EGameMode.Tutorial && GrSingleton<GrTutorialManager>.instance.active)
			{
				GrTutorial currentTut =  GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
				if(currentTut != null)
					currentTut.HideReticle = false;
			}
			break;
		case eState.Reload:
			// Shell-style reloads add one round per step. With a 5-round magazine holding 3:
			// "reloadstart" ends, 3 is not 4, so "reloadbullet" plays and the count becomes 4;
			// then 4 equals 4, so "reloadend" plays and the count becomes 5.
			if( mCurrentAnimation == "reloadstart" || mCurrentAnimation == "reloadbullet" ||  mCurrentAnimation == "reloadbullet2")
			{							//Keep on playing reload bullet.
				mGameObject.stopAllAnimatons();
				
				if(mBulletCount == mData.bulletCount - 1 )
				{
					playAnimation("reloadend", 0);
					
				}
				else
				{
					playAnimation( getOtherReloadAnim(), 0);
				}
				
				mBulletCount++;
			}
			else
			{
				// Any other reload clip, including "reloadend", fills the magazine, resets the
				// gun, zooms back in if the reload began zoomed, and unpauses a paused tutorial.
				mBulletCount = mData.bulletCount; //Hack to set the number of bullets, exact count will be undependable, due to animation frame rate drops.
				resetGun();
				
				//Zoom back if you Zoomed because of reload previously.
				//Removed from reload, because it is confusing as hell.
				if( mIsZoomPreviously && mainGame.getState() == MainGame.eState.Running )
				{
					mainGame.toggleZoom();
				}
				
				if(Globals.sGameMode == Globals.EGameMode.Tutorial && GrSingleton<GrTutorialManager>.instance.active && GrSingleton<GrTutorialManager>.instance.PauseTutorialSystem)
				{
					GrSingleton<GrTutorialManager>.instance.PauseTutorialSystem = false;
					
					GrTutorial currentTut =  GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
					if(currentTut != null)
						currentTut.HideReticle = false;
				}
				
			}
			break;
		}
	}
	
	/// <summary>
	/// "reloadstart" leads to "reloadbullet"; "reloadbullet" and "reloadbullet2" both lead to
	/// "reloadbullet2".
	/// </summary>
	string	 getOtherReloadAnim()
	{
		if(mCurrentAnimation == "reloadstart" )
			return "reloadbullet";
		else
			return "reloadbullet2";
		
	}
	
	
	/// <summary>
	/// Plays the first animation listed for the state, and does nothing if that list is missing or
	/// its first name is empty. With the speed-loader consumable in use, Reload plays "speedreload"
	/// if the model has that clip. Changes to or from "walk" blend over 0.2 s, others over 0.1 s.
	/// </summary>
	void playStateAnimation()
	{
		string[] namesList = mGameObject.getStateAnimations( mState.ToString() );
		
		if(namesList != null && namesList.Length > 0  && namesList[0] != string.Empty )
		{
			string animName = namesList[0];
			
			GrInGameMission mission = Main.instance.playerProfile.currentMission;
			if( mission != null && mission.consumableManager.isConsumed(GrConsumableData.eType.SpeedLoader) )
			{
				if( mState == eState.Reload )
				{
					//Check for the new speedload animation names.
					if( mGameObject.hasAnimationClip("speedreload") == true )
						animName = "speedreload";
				}
			}
			
			
			if(mCurrentAnimation == "walk" || namesList[0] == "walk") //refine animation to fit better.
				playAnimation(animName,0.2f);
			else
				playAnimation(animName,0.1f);
		}
	}
}
