/*
 * Runs a slow-motion chase camera that follows a shot to each animal it hit, then may stage a
 * posed screenshot of the last one. setParametersForBulletTime must run first: it copies the hit
 * animals, measures the flight, spawns the projectile model, trail and sound player, and slows the
 * shared GrTimer. updateBulletTime is then called every frame to move the projectile, step through
 * the eState machine once per hit animal, and place the camera behind the projectile. Guns home
 * straight in; bows fly under gravity and, on long shots, switch to a spline. The last state calls
 * either exit or startScreenCapture; exit restores time scale, animals, avatar and camera, and
 * destroy releases the remaining objects.
 */
using System;
using UnityEngine;

public class GrBulletTime
{
    //---------------------------------------
    // Private Variables
    //---------------------------------------
 
    private static readonly float kBulletVelocity = 100f;
    /// <summary>
    /// The chase camera starts this many units behind the projectile and closes to
    /// kCamDistanceBehindBulletEnd as the flight progresses.
    /// </summary>
    private static readonly float kCamDistanceBehindBulletStart = 3f;
    private static readonly float kCamDistanceBehindBulletEnd = 0.2f;

    private Vector3 mDirection;
    private Vector3 mInitialPosition;
    private Vector3 mCamPos;            // camera position at the current point in time.
    private Vector3 mStartCamPos;
    private Vector3 mInitialCameraOffset;
    private Vector3 mCameraOffset;       // this is the current camera offset from the bullet.
    private Vector3 mBulletPosition;
    private Vector3 mTargetPosition;

    private GameObject mBulletObject;
    private GameObject mBulletTrailResource;
    private GameObject mBulletTrailInstance;
    private GameObject mEffectRoot;
    private GrGameObject mBulletGameObject;

    private SoundThemePlayer mSoundTheme;
    private GrTimer mGameTimer;

    private GrGameCamera mCurrentCamera;

    private GrAnimal[] mHitAnimals;

    private GrAvatar mAvatar = null;
  
    private int mCurrentAnimalHitCount;
    /// <summary>
    /// The previous horizontal sweep choice; the random pick in setParametersForBulletTime is
    /// redrawn until it differs from this value.
    /// </summary>
    private int mPrevRandMode;

    private eState mState;
    private float mStateTimer;

    private float mElapsedTime;          // time since the bullet cam was enabled in seconds, this ignores time scale and always moves at normal speed.
    private float mElapsedSlowTime;      // time since the bullet cam was enabled in seconds, scaled by the time scale.
    /// <summary>
    /// 95% of the flight length; the distance the camera has moved is divided by this to get the
    /// animation fraction t, which is clamped to 0..1.
    /// </summary>
    private float mMaxCamAnimDistance;
    private float mCamDistanceBehindBullet;
    private float mBulletSpeed;
    private float mDistanceTravelled;    // distance in units that the camera has travelled.
    /// <summary>
    /// Sideways camera offset at the start and end of the flight; both stay 0 unless a sweep is
    /// chosen for a long gun shot.
    /// </summary>
    private float mHorizontalRangeStart;
    private float mHorizontalRangeEnd;    

    private float mBulletRotateAngle;
    private float mTotalDistance;        // total distance in units for this bullet cam.
    private float mBulletRotationSpeed;  // the speed of the bullets rotation.
    
    private bool mCanBulletRotate;
    
    private bool mBulletTimeActive;      // is bullet time active or not.
    private bool mBulletFired;           // has the bullet been fired or not.
    
    // variables added for capturing the screen shot and photopoint logic
    private MotionBlur mMotionBlur;
    /// <summary>
    /// Set once startScreenCapture runs; it blocks canCancel and stops a second capture in the
    /// final state.
    /// </summary>
    private bool mIsScreenCaptured = false;
    
    /// <summary>
    /// Index into the animal manager's photoPoints, wrapped at both ends by
    /// setAvatarToNextPhotoPoint.
    /// </summary>
    private int mCurrentPhotoPoint = 0;
	
	private Vector3 mArrowVelocity;
	private Vector3 mCloseArrowPosition;
	private GrPath mArrowPath;
	private bool mIsArrowPathNeeded = false;
	/// <summary>
	/// Parameter along mArrowPath, advanced in steps of deltaTime / 100; a value above 0.99 counts
	/// as reaching the target.
	/// </summary>
	private float mArrowTime;
	private GameObject mArrowPathFirstPoint;
	private GameObject mArrowPathSecondPoint;
	private Light mPointLight;
	
	//---------------------------------------
	// Constructor
	//---------------------------------------
	
	public GrBulletTime( GrTimer gameTimer )
	{
		// Caches the timer, the trail prefab and the active camera's MotionBlur. Blur stays off
		// until a shot starts, and on platforms that are not high generation the reference is
		// dropped, so every later enable or disable is skipped.
		mGameTimer = gameTimer;
		mBulletFired = false;
		mBulletTimeActive = false;
		mPrevRandMode = -1;
		
		// cache the bullet trail prefab
		mBulletTrailResource = Resources.Load( "Core/Objects/VFX/BulletTrailPrefab" ) as GameObject;
		
		// The cast assumes the active camera is a GrGameCamera; every bullet-time position and
		// rotation call goes through this reference.
		mCurrentCamera = (GrGameCamera)GrSingleton< GrCameraManager >.instance.getActive();
		
		mMotionBlur = mCurrentCamera.cameraObject.GetComponent<MotionBlur>();
		if ( mMotionBlur != null )
		{
			mMotionBlur.enabled = false;
			
			// if not high generation they don't have the shader so disable it
			if ( !GrSingleton<GrPlatform>.instance.isHighGeneration() )
			{
				mMotionBlur = null;
			}
		}		
	}

    //---------------------------------------
    // Destructor
    //---------------------------------------

    ~GrBulletTime()
    {
    }

    /// <summary>
    /// Allows bullet time only when the hit point is more than 5 units from the active camera; at
    /// exactly 5 it returns false. Closer shots would leave almost no room for the chase.
    /// </summary>
    public bool canStartBulletCam( GrAnimal animal )
    {
        Vector3 pos = GrSingleton<GrCameraManager>.instance.getActive().getTransform().position;
        float distance = ( animal.lastHitPosition - pos ).magnitude;

        if ( distance > 5 )
        {
            return true;
        }
        
        GrDebug.log( string.Format( " Not switching into bullet cam as the total distance is less than 5. disance : {0}", distance ) );
        
        return false;
    }

    /// <summary>
    /// Sets up one bullet-time run for the given hit animals, which are visited in array order. It
    /// needs a MainGame with an active gun, and at least one animal, since element 0 gives the
    /// first target. If there is no camera it returns early: the animals are copied and the state
    /// is set, but nothing is spawned and bullet time stays inactive.
    /// </summary>
    public void setParametersForBulletTime( GrAnimal[] animals )
    {		
        MainGame gameMode = ( Main.instance.currentGameMode as MainGame );
        GrGun gun = gameMode.getActiveGun();

        mBulletSpeed = 0;
		
		// The state is set before the early return below, so the state timer always starts from 0
		// for a new shot.
		setState( eState.TravellingToTarget );

        // make a copy of active animal
        mHitAnimals = new GrAnimal[animals.Length];
        for ( int i = 0; i < animals.Length; ++i )
        {
            mHitAnimals[i] = animals[i];
        }

        // Set the captions for facebook
        GrSingleton<GrFaceBook>.instance.createCaptionString( animals );		
		
        // this first version uses the default camera
        if ( mCurrentCamera == null ) return;
		
		mIsArrowPathNeeded = false;
		mIsScreenCaptured = false;
		
        mCurrentCamera.startBulletTime();
        mInitialPosition = mCurrentCamera.getTransform().position;
        mCamPos = mInitialPosition;
        mTargetPosition = mHitAnimals[0].lastHitPosition;
		
		if ( gun.getData().type == GrGunData.eGunType.Bow )
		{
			gun.getGunObject().animEventSoundThemePlayer.PlaySoundEvent( "BowFire" );
		}
		else
		{
        	gun.getGunObject().animEventSoundThemePlayer.PlaySoundEvent( "Shot" );
		}
		
		if ( gun.getData().type == GrGunData.eGunType.Bow )
		{
			// A bow launches along the aim direction at the upgrade's fire speed, and that
			// velocity is kept in mArrowVelocity for the gravity step in updateBulletTime.
			mDirection = gun.shootDirection * gun.currentUpgrade.fireVelocity;
			mArrowVelocity = mDirection;
			
			// Approx what the length of the travel is
			mTotalDistance = Vector3.Distance( mCurrentCamera.position, mTargetPosition );
		    mDirection.Normalize();
		        
		    mBulletPosition = mInitialPosition;
		    // For a bow the projectile starts at the camera, so the initial camera offset is zero.
		    mInitialCameraOffset = mBulletPosition - mInitialPosition;
		    
		    mBulletRotationSpeed = 10f;
		    mCurrentCamera.setBulletPosition( mBulletPosition - mDirection );
		    
		    // Only bow shots longer than 17 units may switch to the spline path once the arrow
		    // starts falling.
		    if ( mTotalDistance > 17 )
		    {
			    mIsArrowPathNeeded = true;
			}
		}
		else
		{
		    mDirection = mTargetPosition - mInitialPosition;
		    mTotalDistance = mDirection.magnitude;
    		
		    // For guns the projectile starts 0.25 up and 3 back along world -z from the camera,
		    // and that same offset becomes the starting camera offset that later eases toward (0,
		    // 0.015, 0).
		    mBulletPosition = mInitialPosition + new Vector3( 0f, 0.25f, -kCamDistanceBehindBulletStart );
		    mInitialCameraOffset = mBulletPosition - mInitialPosition;
    		    
		    mBulletRotationSpeed = 30f;
		}
        mMaxCamAnimDistance = mTotalDistance * 0.95f;

        const float kMinTravelTimeSeconds = 1.5f;
        const float kMinTravelTimeUnits = 5;
        const float kMaxTravelTimeUnits = 100;

        // Scales the slow-motion length with distance: 45 units gives 1.5 * 40 / 100 = 0.6
        // seconds. Anything under about 11.7 units falls below 0.1 and is raised to 0.1.
        float gameplaySeconds = kMinTravelTimeSeconds * ( mTotalDistance - kMinTravelTimeUnits ) / kMaxTravelTimeUnits;

        if ( gameplaySeconds < 0.1f )
        {
            gameplaySeconds = 0.1f;
        }

        mDirection.Normalize();
        
        mBulletTimeActive = true;
        mBulletFired = true;
        
        mElapsedTime = 0;
        mElapsedSlowTime = 0;
        mDistanceTravelled = 0;
        mBulletRotateAngle = 0;
        
        mCanBulletRotate = true;

        string bulletTimeModel = gun.currentUpgrade.bulletTimeModel;
        // The model comes from the upgrade, and both it and the trail instance are placed under
        // mEffectRoot, so moving or rotating the root carries both.
        mBulletGameObject = GrSingleton<GrGameObjectFactory>.getInstance().createGameObject( bulletTimeModel );
        mBulletObject = mBulletGameObject.gameObject;
        mBulletTrailInstance = GameObject.Instantiate( mBulletTrailResource ) as GameObject;

        // parent it to the bullet
        mEffectRoot = new GameObject( "BulletTime" );
		
		mAvatar = gameMode.avatar;

        GrUnity.addChild( mEffectRoot, mBulletTrailInstance );
        GrUnity.addChild( mEffectRoot, mBulletGameObject.gameObject );

        // add the sound theme player and give this a list of sounds to play back
        mSoundTheme = mBulletObject.AddComponent<SoundThemePlayer>();
        mSoundTheme.setBaseTheme( "BulletSoundTheme" );
        
        // The root faces opposite the flight direction; updateBulletTime keeps this orientation
        // every frame.
        Quaternion rot = Quaternion.LookRotation( -mDirection );

        mEffectRoot.transform.localPosition = mBulletPosition;
        mEffectRoot.transform.localRotation = rot;

        playSoundEvent( "BulletFlyby" );

        mCurrentAnimalHitCount = 0;

        // Asks the game timer for a 0.1 time scale factor, passing the computed gameplay seconds.
        mGameTimer.setTimeScaleFactor( 0.1f, gameplaySeconds );
        
        mHorizontalRangeStart = 0;
        mHorizontalRangeEnd = 0;

        // Long gun shots pick a sideways camera sweep. Criteria 0 sweeps from positive to negative
        // x, 1 from negative to positive, 2 stays positive, 3 stays negative, and 4 or higher adds
        // no sweep. Bow shots and shorter shots set mPrevRandMode to 4.
        if( mTotalDistance > 40 && ( gun.getData().type != GrGunData.eGunType.Bow ) )
        {
            int criteria = -1;

            do
            {
                criteria = GrSingleton<GrRandom>.instance.getInt( 5 );
            }
            while ( ( criteria == mPrevRandMode ) );

            if ( criteria < 4 )
            {
                mHorizontalRangeStart = UnityEngine.Random.Range( 0.5f, 1f );
                mHorizontalRangeEnd = UnityEngine.Random.Range( 0.05f, 0.1f );

                if( criteria < 2 )
                {
                    mHorizontalRangeEnd *= -1;
                }

                if( criteria == 1 || criteria == 3 )
                {
                    mHorizontalRangeStart *= -1;
                    mHorizontalRangeEnd *= -1;
                }
            }
        }
        else
        {
            mPrevRandMode = 4;
        }

		if( mMotionBlur != null )
		{
            mMotionBlur.enabled = true;
        }
		
        // The distance and seconds in this log are the values that drive the slow motion and the
        // camera timing above.
        GrDebug.log( string.Format( "Bullet time initial position=[{0}]. Animals={1} lastpos=[{2}] initpos=[{3}] dist={4} sec={5} hstart:{6} hend:{7} bullet dir: {8} cam dir:{9}",
            mBulletPosition, animals.Length, animals[0].lastHitPosition, animals[0].lastHitInitalPosition, mTotalDistance, gameplaySeconds, mHorizontalRangeStart, mHorizontalRangeEnd, GrUnity.format( mDirection ), GrUnity.format( mCurrentCamera.getDirection() ) ) );
    }

    // note that this needs to update 30fps scaled by timescale to always be at 30
    public void updateBulletTime()
    {
        // Advances one frame of bullet time; it returns at once until setParametersForBulletTime
        // has armed it. It tracks the current target, moves the projectile, runs the state
        // machine, then places the camera and the effect root. In the last state it returns before
        // camera placement, so the pose set by startScreenCapture is not overwritten.
        MainGame gameMode = ( Main.instance.currentGameMode as MainGame );
        GrGun gun = gameMode.getActiveGun();

        if ( !mBulletTimeActive ) return;

        if ( !mBulletFired ) return;

        float deltaTime = Time.deltaTime;
        // Caps each step at one thirtieth of a second scaled by the time scale. At a scale of 0.1
        // no step exceeds about 0.0033 seconds, so a long frame cannot jump the projectile through
        // the target plane.
        float toSeconds = ( 1f / 30f ) * Time.timeScale;

        if ( deltaTime > toSeconds )
        {
            deltaTime = toSeconds;
        }

		mBulletSpeed = kBulletVelocity;

        float distance = 0;
        GrAnimal anim = null;
        if ( mCurrentAnimalHitCount < mHitAnimals.Length )
        {
            anim = mHitAnimals[mCurrentAnimalHitCount];
            // Adds how far the hit collider has moved since the hit to the recorded hit point, so
            // the target follows a moving animal.
            Vector3 diff = anim.lastHitCollider.gameObject.transform.position - anim.lastHitInitalPosition;
            mTargetPosition = anim.lastHitPosition + diff;
			
			if ( mArrowPathSecondPoint != null )
			{
				// The spline is rebuilt only when the target drifts more than 0.2 units from its
				// end point, which avoids rebuilding it every frame.
				if ( ( mArrowPathSecondPoint.transform.position - mTargetPosition ).magnitude > 0.2f )
				{
					mArrowPathSecondPoint.transform.position = mTargetPosition;
					
					mArrowPath.setupPath();
				}
			}
        }
		
		if ( gun.getData().type == GrGunData.eGunType.Bow )
		{
			// Signed distance to a plane through the target whose normal points back toward the
			// shooter. It is positive while the projectile is short of the target and turns
			// negative once it passes, which the states below use as the hit test.
			Plane pnew = new Plane( -gameMode.lastHitRay.direction, mTargetPosition );
	        distance = pnew.GetDistanceToPoint( mBulletPosition );
		}
		else
		{
			Plane p = new Plane( -mDirection, mTargetPosition );
	        distance = p.GetDistanceToPoint( mBulletPosition );
		}
		
		// calculate the new mDirection only until we hit the plane, close to the hit position
		if ( distance > 0 )
		{
			if ( gun.getData().type == GrGunData.eGunType.Bow )
			{
			    // update the velocity, taking the affect of gravity into effect.
				if ( mArrowPath == null )
				{
					float gForce = Main.instance.settings.getFloat("gravity_force").value;
					float horizVelDecrement = Main.instance.settings.getFloat("horizon_vel_decrement").value;
					
					Vector3 gravity = new Vector3( 0, -gForce, 0 );
					// Damps the velocity by horizon_vel_decrement per second and adds gravity.
					// Once the arrow is falling (vertical speed under 0.25) on a long shot, the
					// spline replaces this integration.
					mArrowVelocity = ( mArrowVelocity * ( 1 - ( horizVelDecrement * deltaTime ) ) ) + ( gravity * deltaTime );
					
					// Now we create the path and from now on we'll just interpolate the position according to the the timestep taken
					if ( mArrowPath == null && mArrowVelocity.y < 0.25f && mIsArrowPathNeeded )
					{
						mArrowPath = createArrowPath();
						mArrowTime = 0;
					}
					else
					{
				    	mDirection = mArrowVelocity;
				    	mDirection.Normalize();
				    }
				}
			}
			else
			{
				// Guns home: the direction is re-aimed at the moving target every frame until the
				// plane is crossed, then it is kept.
				mDirection = mTargetPosition - mBulletPosition;
				mDirection.Normalize();			
			}
		
		}

        float amountMoved = 0;
		if ( gun.getData().type == GrGunData.eGunType.Bow )
		{			
			// If this is the arrow and we're in flight, adjust it accordingly
			// If this is a bow and/or path needed flag is false then just let it keep going in the same direction and velocity
		    if ( mArrowPath == null )
		    {
				    Vector3 change = mArrowVelocity * deltaTime;
				    amountMoved = change.magnitude;
				    mBulletPosition += change;
		    }
		    else if ( mState == eState.TravellingToTarget || mState == eState.CloseToTarget )
		    {
				// On the spline the step follows the arrow's speed but is clamped to 0.04..0.5
				// units. A speed of 60 over a 0.0033 second step gives 0.2 units.
				amountMoved = mArrowVelocity.magnitude * deltaTime;
				amountMoved = Mathf.Clamp( amountMoved, 0.04f, 0.5f );
				
				mArrowTime += deltaTime / 100;
				Vector3 position = mArrowPath.getPointAtTime( mArrowTime );
				
				// advance along the arrow path until the point is at least amountMoved away from the current bullet position
				Vector3 endpoint = mBulletPosition;
				
				float acutalmoved = Vector3.Distance( endpoint, position );
		
				// The spline parameter keeps advancing until the sampled point is at least the
				// wanted step away, so the arrow never stalls on a short stretch of the curve.
				while ( acutalmoved < amountMoved )
				{
					mArrowTime += deltaTime / 100;
					position = mArrowPath.getPointAtTime( mArrowTime );
					
					acutalmoved = Vector3.Distance( endpoint, position );
				}
				
				mDirection = position - endpoint;
			    mDirection.Normalize();
					
			    mBulletPosition = position;
		    }
		    
		    
		    
		}
		else
		{
		    // Guns move at a fixed 100 units per scaled second in the current direction.
		    amountMoved = mBulletSpeed * deltaTime;
		    Vector3 change = mDirection * amountMoved;
		    mBulletPosition += change;	
		}
		
        // Dividing by the time scale turns the scaled step back into real seconds; 0.0033 at a
        // scale of 0.1 counts as 0.033 real seconds.
        mElapsedTime += deltaTime / Time.timeScale;
        mElapsedSlowTime += deltaTime;

        // This plane always uses the hit ray, for guns too, and only gates when the camera follows
        // while travelling.
        Plane plane = new Plane( -gameMode.lastHitRay.direction, mTargetPosition );
        float distanceFromTransitionPlane = plane.GetDistanceToPoint( mBulletPosition );
        
        // Progress is measured from the camera position before any offset, as a straight-line
        // distance from the start.
        mDistanceTravelled = ( mInitialPosition - mCamPos ).magnitude;

        float distanceForAnimation = mDistanceTravelled;

        if ( distanceForAnimation > mMaxCamAnimDistance )
        {
            distanceForAnimation = mMaxCamAnimDistance;
        }
        else if ( distanceForAnimation < 0 )
        {
            distanceForAnimation = 0;
        }
        
        float t = distanceForAnimation / mMaxCamAnimDistance;
        t = GrMaths.sineSmooth( t );

        // Eases the chase distance from 3 down to 0.2 as t goes from 0 to 1; a smoothed t of 0.5
        // gives 3 + (0.2 - 3) * 0.5 = 1.6.
        mCamDistanceBehindBullet = kCamDistanceBehindBulletStart + ( kCamDistanceBehindBulletEnd - kCamDistanceBehindBulletStart ) * t;
		
		float toClamp = 2f;
		if ( gun.getData().type == GrGunData.eGunType.Bow )
		{
		    // Bows never follow closer than 1.2 units, and their camera stops following 2.5 units
		    // from the target instead of 2.
		    mCamDistanceBehindBullet = Mathf.Clamp( mCamDistanceBehindBullet, 1.2f, 5f );
			toClamp = 2.5f;
		}

        // Counted in real seconds, so the state delays below do not stretch with the slow motion.
        mStateTimer += deltaTime / Time.timeScale;

        switch ( mState )
        {
            case eState.TravellingToTarget:
	                // The camera stops following within 2 units of the plane, so the projectile
	                // flies on alone into the target.
	                if ( distanceFromTransitionPlane >= 2 )
	                {
	                    mCamPos = ( mBulletPosition - mCamDistanceBehindBullet * mDirection );
	                }
                if ( distance < 5 )
                {
                    // Within 5 units of the target the time scale factor drops further to 0.05.
                    mGameTimer.setTimeScaleFactor( 0.05f, 0.1f );
                    setState( eState.CloseToTarget );
                }
				
                break;

            case eState.CloseToTarget:
                if ( distance >= toClamp )
                {
                    mCamPos = ( mBulletPosition - mCamDistanceBehindBullet * mDirection );
                }

                // A hit is a crossed target plane, or the spline parameter past 0.99 for a bow on
                // its path.
                if ( distance < 0 || ( mArrowPath != null && mArrowTime > 0.99f ) )
                {
				    // Play the bullet splatter sound now, when the animal is hit.
				    playSoundEvent( "BulletImpact" );
						
					if ( mMotionBlur != null )
					{
						mMotionBlur.enabled = false;
					}
					
					// remove the bullet game object if it's the bow
					if ( gun.getData().type == GrGunData.eGunType.Bow && mBulletGameObject != null )
					{
                        mBulletGameObject.destroy();
                        mBulletGameObject = null;
					}

					// The trail is only hidden here and is shown again if another animal is still
					// to be visited.
					mBulletTrailInstance.SetActiveRecursively( false );

					Quaternion hitNormal = mHitAnimals[mCurrentAnimalHitCount].lastHitNormal;
					gameMode.showParticles( mTargetPosition, "Blood_Split_BulletCam", hitNormal );

                    setState( eState.PassingTarget );
                    GrAnimalManager animalManager = gameMode.animalManager;
                    GrAnimal[] animalList = animalManager.getActiveAnimals();

                    // An animal at 5% health or less is put into the DEAD state at the moment of
                    // impact, unless it is already dead.
                    if ( mHitAnimals[mCurrentAnimalHitCount].healthPercentage <= 0.05f 
						&& mHitAnimals[mCurrentAnimalHitCount].getState() != GrAnimal.eState.DEAD )
                    {
	                    mHitAnimals[mCurrentAnimalHitCount].setState( GrAnimal.eState.DEAD );
                    }
                }
				
                break;

            case eState.PassingTarget:
                // Holds on the hit for one real second, then restores normal speed and moves on to
                // the next animal, or to the final state after the last one.
                if ( mStateTimer > 1 )
                {
                    mGameTimer.setTimeScaleFactor( 1f, 0.1f );

                    ++mCurrentAnimalHitCount;
                    if ( mCurrentAnimalHitCount < mHitAnimals.Length )
                    {
                        setState( eState.TravellingToTarget );
                        mBulletTrailInstance.SetActiveRecursively( true );
                    }
                    else
                    {
                        setState( eState.PassedAllTargets );
                    }
                }

                break;

            case eState.PassedAllTargets:
                // Waits until no hit animal is still active, or 3 real seconds. Tutorials exit
                // straight away. Adventure missions capture only once every target is killed and
                // exit otherwise; with no mission data the capture always runs.
                if ( allHitAnimalsDead() || mStateTimer > 3 )
                {
                    if ( GrSingleton<GrTutorialManager>.instance.active )
                    {
                        exit();
                    }
                    else if ( !mIsScreenCaptured )
                    {
                        GrInGameMission currentMission = Main.instance.playerProfile.currentMission;

                        if ( gameMode != null && currentMission != null )
                        {
                            if ( Globals.sGameMode == Globals.EGameMode.Adventure && currentMission.killTargets == (int)currentMission.totalTargets )
                            {
                                startScreenCapture();
                            }
                            else
                            {
                                exit();
                            }
                        }
                        else
                        {
                            startScreenCapture();
                        }
                    }

                    // Returning here skips camera placement for this and every later frame of the
                    // final state.
                    return;
                }
                break;
        }
		
		mCameraOffset = new Vector3(0, 0.015f, 0f);
        // The offset eases linearly from the starting offset (zero for bows, (0, 0.25, -3) for
        // guns) to (0, 0.015, 0) as t reaches 1.
        Vector3 maxOffset = mCameraOffset - mInitialCameraOffset;
		
		// the rate at which the camera moves -- from 2 to 10
		float minStillSpeed = 2f, maxStillSpeed = 10f;
		float camMoveSpeed = ( minStillSpeed + ( maxStillSpeed - minStillSpeed ) * t );
		
        mCameraOffset = mInitialCameraOffset + maxOffset * t;
		
		// Here we add the horizontal movement we get as a range
		float toAdd = mHorizontalRangeStart + ( mHorizontalRangeEnd - mHorizontalRangeStart ) * t * t;
        mCameraOffset.x += toAdd;
		
        Vector4 offset = new Vector4( mCameraOffset.x, mCameraOffset.y, mCameraOffset.z, 1.0f );

        Quaternion bulletRotationAroundY = Quaternion.LookRotation( -mDirection );
        Quaternion cameraRotationAroundY = Quaternion.LookRotation( mDirection );

        // The offset is rotated into the projectile's heading before it is added, so x is always
        // sideways to the flight.
        Vector3 finalcamPos = mCamPos + cameraRotationAroundY * (Vector3)offset;
		
		// The camera looks at a point ahead of the projectile, from 2 units at the start to 10 at
		// the end, which levels the view as it closes in.
		Vector3 target = mBulletPosition + ( mDirection * camMoveSpeed );
		Vector3 dir = target - finalcamPos;
		dir.Normalize();
		
		Quaternion camerarotation = Quaternion.LookRotation( dir );

        mCurrentCamera.setBulletPosition( finalcamPos );
        mEffectRoot.transform.localPosition = mBulletPosition;
        mEffectRoot.transform.localRotation = bulletRotationAroundY;
        mCurrentCamera.setBulletRotation( camerarotation );

        if ( mCanBulletRotate && mBulletGameObject != null )
        {
            // The angle grows each frame and the whole angle is applied again as a further local-z
            // rotation, so the spin speeds up over the flight.
            mBulletRotateAngle += mBulletRotationSpeed * deltaTime;
            mBulletObject.transform.Rotate( 0.0f, 0.0f, mBulletRotateAngle, Space.Self );
        }
    }

    /// <summary>
    /// Kept as a per-frame hook for the capture phase; it does nothing.
    /// </summary>
    public void updateScreenCapture()
    {
        // nothing to do.
    }

    /// <summary>
    /// Destroys every object this instance created and clears its references, including the timer
    /// and camera. After this the instance cannot start another shot.
    /// </summary>
    public void destroy()
    {
        if ( mBulletObject != null )
        {
            UnityEngine.Object.Destroy( mBulletObject );
        }
        if ( mBulletTrailInstance != null )
        {
            UnityEngine.Object.Destroy( mBulletTrailInstance );
        }
        if ( mEffectRoot != null )
        {
            UnityEngine.Object.Destroy( mEffectRoot );
        }
        if ( mBulletGameObject != null )
        {
            mBulletGameObject.destroy();
        }
        if ( mSoundTheme != null )
        {
            UnityEngine.Object.Destroy( mSoundTheme );
        }

        mBulletObject = null;
        mBulletTrailResource = null;
        mBulletTrailInstance = null;
        mEffectRoot = null;
        mBulletGameObject = null;
        mSoundTheme = null;
        mGameTimer = null;
        mCurrentCamera = null;
        mHitAnimals = null;
    }

    /// <summary>
    /// Restores full speed at once, then finishes every active hit animal at 5% health or less.
    /// Ones not yet dead are set to DEAD with doubled animation speed, and each is then snapped to
    /// the last frame of its animation.
    /// </summary>
    public void killAllAnimals()
    {
        mGameTimer.setTimeScaleFactor( 1, 0f );

	    for ( int i = 0; i < mHitAnimals.Length; ++i )
	    {
            if ( mHitAnimals[i].active && mHitAnimals[i].healthPercentage <= 0.05f )
            {
	            if ( mHitAnimals[i].getState() != GrAnimal.eState.DEAD )
	            {
	                mHitAnimals[i].setState( GrAnimal.eState.DEAD );
                    mHitAnimals[i].gameObject.setAnimationSpeed( 2f );
	            }

	            mHitAnimals[i].gameObject.setAnimaltionToLastFrame();
	        }
	    }
    }

    // this is called when bullet cam is about to exit
    public void exit()
    {
        // Ends bullet time; it does nothing unless a shot is active. It undoes everything the run
        // and the capture changed, then hands the camera back with stopBulletTime.
        if ( !mBulletTimeActive ) return;
		
		if ( mMotionBlur != null )
		{
			mMotionBlur.enabled = false;
		}

        // Make all the hidden animals visible again
	    MainGame mainGame = Main.instance.currentGameMode as MainGame;
        
        if ( mainGame.animalManager != null )
        {
            // The X-ray render state is passed along so re-shown animals match the current shader
            // mode.
            mainGame.animalManager.setAllVisible( true, mainGame.shaderManager.getState() == GrInGameShaderManager.eRenderState.XRay );
        }
		
		// remove the  path
		if ( mArrowPath != null )
		{
			GameObject.Destroy( mArrowPath.gameObject );
			mArrowPath = null;
		}
		
	    for ( int i = 0; i < mHitAnimals.Length; ++i )
	    {
	        // Applies the same 5% health rule as at impact, for animals that are still active.
	        if ( mHitAnimals[i].healthPercentage <= 0.05f && 
	             mHitAnimals[i].getState() != GrAnimal.eState.DEAD && 
	             mHitAnimals[i].active )
	        {
	             mHitAnimals[i].setState( GrAnimal.eState.DEAD );
	        }
	        
	        if ( mHitAnimals[i].getState() == GrAnimal.eState.DEAD )
	        {
	            float time = mHitAnimals[i].gameObject.getAnimClipLength( mHitAnimals[i].currentAnimation );

	            // Moves each dead animal's paused animation forward by the slowed time spent in
	            // bullet time, capped just inside the clip. A 2.0 second clip paused at 1.5, with
	            // 0.8 seconds elapsed, ends at 1.999.
	            if ( mHitAnimals[i].gameObject.pausedAnimTime + mElapsedSlowTime < time )
                {
	                mHitAnimals[i].gameObject.pausedAnimTime += mElapsedSlowTime;
                }
                else
                {
	                mHitAnimals[i].gameObject.pausedAnimTime = time-0.001f;
                }
				
				if ( mainGame.getState() == MainGame.eState.ScreenCapture )
				{
					// Puts the animal back where it died, undoing the pose set for the screenshot.
					mHitAnimals[i].restoreDeadPositionAndRotation();
				}
	        }
	    }
		
		// leave the screen capture state.
		if ( mainGame.getState() == MainGame.eState.ScreenCapture )
		{
			mainGame.setState( MainGame.eState.BulletCamMode );
		}
		
		if ( mAvatar != null )
		{
			// The avatar is unparented, parked at the origin and hidden until the next capture.
			mAvatar.grGameObject.gameObject.transform.parent = null;
			mAvatar.grGameObject.setPosition( Vector3.zero );
			mAvatar.setActive( false );
		}
		
		if ( mPointLight != null )
		{
			GameObject.Destroy( mPointLight.gameObject );
			mPointLight = null;
		}
		
        // Destroying the root also takes its children, the projectile model and the trail, so only
        // the references need clearing after this.
        UnityEngine.Object.Destroy( mEffectRoot );

        mEffectRoot = null;
        mBulletObject = null;
        mBulletTrailInstance = null;
        mBulletTimeActive = false;
        mBulletFired = false;
        mElapsedTime = 0;
        mElapsedSlowTime = 0;
        mIsScreenCaptured = false;
        mGameTimer.setTimeScaleFactor( 1.0f, 0 );
        mCurrentCamera.stopBulletTime();
    }

    /// <summary>
    /// Cancelling is refused once a screenshot has been taken; before that it is allowed after one
    /// real second of bullet time.
    /// </summary>
    public bool canCancel()
    {
        if( mIsScreenCaptured )
        {
            return false;
        }
        else
        {
            return mElapsedTime >= 1;
        }
    }

    /// <summary>
    /// Real seconds since the shot started, unaffected by the time scale.
    /// </summary>
    public float elapsedTime
    {
        get
        {
            return mElapsedTime;
        }
    }

    public bool BulletFired
    {
        get
        {
            return mBulletFired;
        }
    }

    /// <summary>
    /// Does nothing when no sound player exists, before the first shot or after destroy.
    /// </summary>
    public void playSoundEvent( string eventName )
    {
        if ( mSoundTheme != null )
        {
            mSoundTheme.PlaySoundEvent( eventName );
        }
    }

	/// <summary>
	/// Builds a two-point spline from the arrow's current position to the target. The first point's
	/// handles lie along the camera direction, each an eighth of the flight length long (3 units
	/// for a 24 unit shot). The target's handles lie 3.5 units along the hit ray, so the arrow
	/// arrives along the original shot line.
	/// </summary>
	private GrPath createArrowPath()
	{
		MainGame gameMode = ( Main.instance.currentGameMode as MainGame );
		GrGameCamera currentCamera = GrSingleton<GrCameraManager>.instance.getActive() as GrGameCamera;
		
		GameObject pathObj = new GameObject( "ArrowPath" );
		pathObj.tag = "path";
		pathObj.transform.position = mBulletPosition;
		GrPath newPath = pathObj.AddComponent<GrPath>();
		newPath.mColor = Color.cyan;
		newPath.mDrawGizmos = true;
		newPath.mDrawControlPoints = true;
		
		mArrowPathFirstPoint = new GameObject( "point0" );
		mArrowPathFirstPoint.AddComponent<GrPathPoint>();
		mArrowPathFirstPoint.transform.position = mBulletPosition;
		// Points and handles are parented to the path object, so destroying it in exit removes
		// them all.
		mArrowPathFirstPoint.transform.parent = newPath.transform;
				
		GameObject cp = new GameObject( "Prev" );				
		cp.AddComponent<GrControlPoint>();		
		cp.transform.position = mArrowPathFirstPoint.transform.position - ( currentCamera.getDirection() * ( mTotalDistance / 8 ) );		
		cp.transform.parent = mArrowPathFirstPoint.transform;
				
		GameObject nextCp = new GameObject( "Next" );				
		nextCp.AddComponent<GrControlPoint>();		
		nextCp.transform.position = mArrowPathFirstPoint.transform.position + ( currentCamera.getDirection() * ( mTotalDistance / 8 ) );		
		nextCp.transform.parent = mArrowPathFirstPoint.transform;
		
		mArrowPathSecondPoint = new GameObject( "point2" );
		mArrowPathSecondPoint.AddComponent<GrPathPoint>();
		mArrowPathSecondPoint.transform.position = mTargetPosition;
		mArrowPathSecondPoint.transform.parent = newPath.transform;		

		GameObject cp1 = new GameObject( "Prev" );				
		cp1.AddComponent<GrControlPoint>();		
		cp1.transform.position = mArrowPathSecondPoint.transform.position - ( gameMode.lastHitRay.direction * 3.5f );		
		cp1.transform.parent = mArrowPathSecondPoint.transform;
				
		GameObject nextCp1 = new GameObject( "Next" );				
		nextCp1.AddComponent<GrControlPoint>();		
		nextCp1.transform.position = mArrowPathSecondPoint.transform.position + ( gameMode.lastHitRay.direction * 3.5f );		
		nextCp1.transform.parent = mArrowPathSecondPoint.transform;
		
		newPath.setupPath();
		
		return newPath;
	}
	
    /// <summary>
    /// Poses the last hit animal beside the avatar at the nearest photo point and takes a
    /// screenshot. The death pose is saved first so exit can restore it. From the camera or its
    /// path midpoint, the camera is placed 4.5 units before the point, the animal 1 unit to one
    /// side and the avatar 1.1 to the other, both snapped to the ground.
    /// </summary>
    public void startScreenCapture()
    {
        MainGame gameMode = ( Main.instance.currentGameMode as MainGame );
        GrAnimal targetAnimal = mHitAnimals[ mHitAnimals.Length - 1 ];
		
		targetAnimal.saveDeathPositionAndRotation();

        if ( mAvatar != null && targetAnimal != null )
        {
            Vector3 centerPos = gameMode.animalManager.getNearestPhotoPoint( targetAnimal.position );
            
            Vector3 v0 = mCurrentCamera.position;
            if ( mCurrentCamera.cameraPath != null )
            {
                v0 = mCurrentCamera.cameraPath.getPointAtTime( 0.5f );
            }

            Vector3 toCenter = ( centerPos - v0 );
            toCenter.y = 0;
            toCenter.Normalize();

            // A 90 degree turn about y gives the horizontal sideways axis used to separate animal
            // and avatar.
            Vector3 cross = Quaternion.Euler( 0, 90, 0 ) * toCenter;
            cross.Normalize();

            Vector3 cameraBehindAnimalPos = centerPos - toCenter * 4.5f;

            mCurrentCamera.setBulletPosition( cameraBehindAnimalPos );
            mCurrentCamera.setBulletRotation( Quaternion.LookRotation( toCenter ) );

            targetAnimal.position = Globals.SnapPointToGround( centerPos - cross * 1f );
            // The animal faces the camera direction turned 130 degrees about y, an angled pose
            // toward the viewer.
            targetAnimal.rotation = Quaternion.LookRotation( Quaternion.Euler( 0, 130, 0 ) * toCenter );

            Vector3 avatarworldpos = centerPos + ( cross * 1.1f );

            avatarworldpos = Globals.SnapPointToGround( avatarworldpos );
            mAvatar.grGameObject.setPosition( avatarworldpos );
			
			Vector3 direction = cameraBehindAnimalPos - avatarworldpos;
			direction.y = 0;
			direction.Normalize();
 			mAvatar.grGameObject.setRotation( Quaternion.LookRotation( direction ) );

            gameMode.animalManager.addToHighShadow( mAvatar.grGameObject.gameObject );

            if ( targetAnimal.gameObject != null && targetAnimal.gameObject.gameObject != null )
            {
                gameMode.animalManager.addToHighShadow( targetAnimal.gameObject.gameObject );
            }

            // The camera is raised to 1.1 units above the avatar's ground height after both are
            // placed.
            cameraBehindAnimalPos.y = mAvatar.grGameObject.getPosition().y + 1.1f;

            mCurrentCamera.setBulletPosition( cameraBehindAnimalPos );
			
			InventoryManager inventoryMgr = Main.instance.playerProfile.inventoryManager;
			
			// Hides every animal except the target, so only the posed pair shows in the capture;
			// exit makes them visible again.
			gameMode.animalManager.setAllVisible( false, gameMode.shaderManager.getState() == GrInGameShaderManager.eRenderState.XRay );
			targetAnimal.setVisible( true, gameMode.shaderManager.getState() == GrInGameShaderManager.eRenderState.XRay );
			mAvatar.setActive( true );
			GrSingleton<GrAvatarManager>.instance.setInventoryItem( inventoryMgr.getItem( gameMode.getActiveGun().getData().name ) );
			mAvatar.playAnimation( "Idle", 0, true, WrapMode.Once );
			
			GrLevelData levelData = GrSingleton<GrLevelManager>.instance.getCurrentLevelData();
			if ( levelData.isNightLevel )
			{
				createPointLight();
			}
        }
		
        // The capture runs even without an avatar, in which case the scene is not rearranged.
        Main.instance.screenshotManager.capture();
		
        mIsScreenCaptured = true;
    }
	
	/// <summary>
	/// Creates the light only once, at the camera's origin and moving with it; later calls just
	/// reset it to a white point light of intensity 1.
	/// </summary>
	private void createPointLight()
	{
		if ( mPointLight == null )
		{
			GameObject lightObj = new GameObject( "pointlight" );
			
			lightObj.transform.parent = mCurrentCamera.getTransform();
			lightObj.transform.localPosition = Vector3.zero;
			
			mPointLight = lightObj.AddComponent<Light>();
		}
		
		mPointLight.type = LightType.Point;
		mPointLight.intensity = 1.0f;
		mPointLight.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	}

    /// <summary>
    /// Repeats the posing from startScreenCapture at the indexed photo point without hiding animals
    /// or capturing. The index wraps from the array length to 0 and from below 0 to the last entry
    /// before use.
    /// </summary>
    private void setAvatarToNextPhotoPoint()
    {
        MainGame gameMode = ( Main.instance.currentGameMode as MainGame );
        GrAnimal targetAnimal = mHitAnimals[ mHitAnimals.Length - 1 ];
		
		targetAnimal.saveDeathPositionAndRotation();

        if ( mAvatar != null && targetAnimal != null )
        {
            if( mCurrentPhotoPoint == gameMode.animalManager.photoPoints.Length )
            {
                mCurrentPhotoPoint = 0;
            }
            else if( mCurrentPhotoPoint < 0 )
            {
                mCurrentPhotoPoint = gameMode.animalManager.photoPoints.Length - 1;
            }

            Vector3 centerPos = gameMode.animalManager.photoPoints[ mCurrentPhotoPoint ].transform.position;

            Vector3 v0 = mCurrentCamera.position;
            if ( mCurrentCamera.cameraPath != null )
            {
                v0 = mCurrentCamera.cameraPath.getPointAtTime( 0.5f );
            }

            Vector3 toCenter = ( centerPos - v0 );
            toCenter.y = 0;
            toCenter.Normalize();

            Vector3 cross = Quaternion.Euler( 0, 90, 0 ) * toCenter;
            cross.Normalize();

            Vector3 cameraBehindAnimalPos = centerPos - toCenter * 4.5f;

            mCurrentCamera.setBulletPosition( cameraBehindAnimalPos );
            mCurrentCamera.setBulletRotation( Quaternion.LookRotation( toCenter ) );

            targetAnimal.position = Globals.SnapPointToGround( centerPos - cross * 1f );
            targetAnimal.rotation = Quaternion.LookRotation( Quaternion.Euler( 0, 130, 0 ) * toCenter );

            Vector3 avatarworldpos = centerPos + ( cross * 1.1f );

            avatarworldpos = Globals.SnapPointToGround( avatarworldpos );
            mAvatar.grGameObject.setPosition( avatarworldpos );

            Vector3 direction = cameraBehindAnimalPos - avatarworldpos;
            direction.y = 0;
            direction.Normalize();
            mAvatar.grGameObject.setRotation( Quaternion.LookRotation( direction ) );

            gameMode.animalManager.addToHighShadow( mAvatar.grGameObject.gameObject );

            if ( targetAnimal.gameObject != null && targetAnimal.gameObject.gameObject != null )
            {
                gameMode.animalManager.addToHighShadow( targetAnimal.gameObject.gameObject );
            }

            cameraBehindAnimalPos.y = mAvatar.grGameObject.getPosition().y + 1.1f;

            mCurrentCamera.setBulletPosition( cameraBehindAnimalPos );
        }
    }

    /// <summary>
    /// Every state change restarts the state timer, which the one and three second waits depend on.
    /// </summary>
    private void setState( eState state )
    {
        GrDebug.log( "state: " + state.ToString() );

        mStateTimer = 0;
        mState = state;
    }

    /// <summary>
    /// Counts an animal as finished when its active flag is off; a null list counts as all
    /// finished.
    /// </summary>
    private bool allHitAnimalsDead()
    {
        if( mHitAnimals != null )
        {
            foreach( GrAnimal animal in mHitAnimals )
            {
                if ( animal.active )
                {
                    return false;
                }
            }
        }

        return true;
    }
    
    /// <summary>
    /// States run in this order for each hit animal, returning from PassingTarget to
    /// TravellingToTarget while animals remain.
    /// </summary>
    private enum eState
    {
        TravellingToTarget,
        CloseToTarget,
        PassingTarget,
        PassedAllTargets,
    }
}
