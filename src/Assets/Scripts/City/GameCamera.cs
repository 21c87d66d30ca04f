/*
 * Drives a shooting camera that sits on a GrPath, turns within clamped yaw and pitch limits from
 * mouse or touch input plus a sway, and can switch to bullet-time or animal-attack views.
 * processInput and processTouchInput add input to mCurrRotationDelta. update then clamps the frame
 * time and calls updateRotation, which turns that delta into changes of mCameraRatioX/Y and the
 * accuracy ratio. calculateRotations then clamps the ratios and rebuilds mRotation, moveAlongPath
 * may advance along the path, and the result is written to the transform. Field-of-view changes go
 * through setFov, and changes to the limit settings call updateAngleRanges. initCamera must run
 * once after construction to place the camera and create the fade component.
 */
using UnityEngine;

public class GrGameCamera : GrCamera
{
    /// <summary>
    /// Loop index, not fingerId, of the touch that last moved; a touch that begins at this same
    /// index resets the tracking below so the first move does not jump.
    /// </summary>
    private int moveFinger = 0;
		
    /// <summary>
    /// Last touch position and last smoothed touch delta, carried between processTouchInput calls.
    /// </summary>
    private Vector2 previousPos = new Vector2(0.0f, 0.0f);
    private Vector2 previousDelta = new Vector2(0.0f, 0.0f);
    const float LOCK_DISTANCE = 0.0f;
    const float LOCK_TIME = 0.2f;

    /// <summary>
    /// toggleZoom switches on this when restoring the unzoomed view.
    /// </summary>
    public enum eMode
    {
        Centered,
    }
    /// <summary>
    /// Copy of mRotation taken in calculateRotations and returned by getGunRotation.
    /// </summary>
    Quaternion mGunRotation;
    /// <summary>
    /// Base orientation; mRotation is this followed by a yaw of mCameraRatioX and a pitch of
    /// mCameraRatioY degrees.
    /// </summary>
    Quaternion mInitialRotation;
    Quaternion mRotation;
    /// <summary>
    /// Pose used instead of mRotation and mPosition while mBulletTime is set.
    /// </summary>
    Quaternion mBulletRot;
    Vector3 mPosition;
    /// <summary>
    /// Set to the screen centre on every calculateRotations call.
    /// </summary>
    Vector3 mGunScreenPosition;
    Vector3 mBulletPos;

    GrFadeInOut mFadeInOut = null;
    GrPath mCameraPath;
    /// <summary>
    /// Input added since the last update; update zeroes it right after updateRotation, so each
    /// input is applied once.
    /// </summary>
    Vector2 mCurrRotationDelta = new Vector2();

    /// <summary>
    /// Captured from the camera in the constructor and used as the unzoomed FOV.
    /// </summary>
    float mInitialFOV;
    float mBulletFieldOfView;
    /// <summary>
    /// FOV that update writes to the camera outside bullet time; change it only through setFov.
    /// </summary>
    float mFieldOfView;
    float mBulletBlendTime;
    /// <summary>
    /// Half of the horizontal limit setting, so yaw runs from -mAngleRangeX to +mAngleRangeX; pitch
    /// uses separate down and up limits.
    /// </summary>
    float mAngleRangeX;
    float mAngleRangeUp;
    float mAngleRangeDown;

    enum eState
    {
        Running = 0,
        Finished
    };

    /// <summary>
    /// Running enables path movement and sway; setFinished switches to Finished, and no shown code
    /// sets it back.
    /// </summary>
    eState mState = eState.Running;
    bool mBulletTime = false;
    eMode mMode;

    /// <summary>
    /// Phases fed to Mathf.Cos and Mathf.Sin in getOscillation, reset to 0 once they pass 360.
    /// </summary>
    float mOscillatingFactorX = 0;
    float mOscillatingFactorY = 0;
    float mOscillateSizeX;
    float mOscillateSizeY;
    GrSettingsFloat mSettingOscillateMultX;
    GrSettingsFloat mSettingOscillateMultY;

    float mLockTimer;

    /// <summary>
    /// Ramps between the initial and maximum rotation-speed settings in updateRotation.
    /// </summary>
    float mRotationSpeed;
    GrSettingsFloat mSettingCameraRotSpeed;
    GrSettingsFloat mSettingRotationAcceleration;
    GrSettingsFloat mSettingMaxRotationSpeed;
    GrSettingsFloat mSettingInitialRotationSpeed;

    /// <summary>
    /// Kept in 0..1: rises while the view is still and falls while it turns.
    /// </summary>
    float mAccuracyRatio;
    GrSettingsFloat mSettingMaxAccuracyRotationSpeed;

    /// <summary>
    /// Yaw and pitch offsets in degrees from mInitialRotation, clamped to the angle ranges.
    /// </summary>
    float mCameraRatioX;
    float mCameraRatioY;
    /// <summary>
    /// Path parameter of the current position; the previous value is saved by
    /// setCameraForMatingCall and read back by resetCameraFromMatingCall.
    /// </summary>
    float mCameraPointTime;
    float mCameraPreviousPointTime;

    /// <summary>
    /// Signed path speed set through moveSpeed; the sign picks the direction, and values under 0.1
    /// in magnitude are ignored.
    /// </summary>
    float mMoveSpeed;

    GrSettingsFloat mSettingMoveAccelMult;
    GrSettingsFloat mSettingMoveAccelMin;
    GrSettingsFloat mSettingMoveAccelMax;

    GrSettingsFloat mSettingMaxHorzRotation;
    GrSettingsFloat mSettingMaxUpRotation;
    GrSettingsFloat mSettingMaxDownRotation;


    /// <summary>
    /// Reads mCamera from the base class and requires Main.instance.settings to supply every named
    /// float setting.
    /// </summary>
    public GrGameCamera()
    {
        GrSettings settings = Main.instance.settings;

        mInitialFOV = mCamera.fieldOfView;
        mOscillatingFactorX = 0;
        mOscillatingFactorY = 0;
        mCameraRatioX = 0;
        mCameraRatioY = 0;
        mState = eState.Running;
        mBulletTime = false;

        // Camera settings
        mSettingOscillateMultX = settings.getFloat("OscillateMultX");
        mSettingOscillateMultY = settings.getFloat("OscillateMultY");
        mSettingCameraRotSpeed = settings.getFloat("CameraRotationMult");
        mSettingRotationAcceleration = settings.getFloat("CameraRotationAccel");
        mSettingMaxRotationSpeed = settings.getFloat("CameraMaxRotationSpeed");
        mSettingInitialRotationSpeed = settings.getFloat("CameraInitialRotationSpeed");
        mSettingMoveAccelMult = settings.getFloat("CameraMoveAccelMult");
        mSettingMoveAccelMin = settings.getFloat("CameraMoveAccelMin");
        mSettingMoveAccelMax = settings.getFloat("CameraMoveAccelMax");

        // Bounds the clamp of mMoveSpeed in update.
        mMoveSpeedSettings = settings.getFloat("CameraSplineMoveSpeed");



        mSettingMaxHorzRotation = settings.getFloat("CameraMaxHorzRotation");
        mSettingMaxUpRotation = settings.getFloat("CameraMaxUpRotation");
        mSettingMaxDownRotation = settings.getFloat("CameraMaxDownRotation");

        mSettingMaxAccuracyRotationSpeed = settings.getFloat("CameraMaxAccuracyRotationSpeed");

        // Use different rotation limits for stampede mode
        if (Globals.sGameMode == Globals.EGameMode.Stampede)
        {
            // Replaced before the event hooks below, so the hook attaches to the setting actually
            // in use.
            mSettingMaxHorzRotation = settings.getFloat("CameraStpMaxHorzRotation");
        }

        // Editing any limit setting at runtime recomputes the angle ranges at once.
        mSettingMaxHorzRotation.changedEvent += onMaxRotationChanged;
        mSettingMaxUpRotation.changedEvent += onMaxRotationChanged;
        mSettingMaxDownRotation.changedEvent += onMaxRotationChanged;

        // Camera far / near must have a certain ratio, recalc if necessary
        if (mCamera.nearClipPlane < 0.05f)
        {
            // Raising the near plane moves the camera back along world X by the same amount, e.g.
            // near 0.01 moves x by -0.04 and sets near to 0.05.
            mCamera.transform.position = new Vector3(mCamera.transform.position.x - (0.05f - mCamera.nearClipPlane), mCamera.transform.position.y, mCamera.transform.position.z);
            mCamera.nearClipPlane = 0.05f;
        }

        if(mCamera.farClipPlane > 10000.0f)
        {
            // e.g. a far plane of 20000 becomes 2000.
            mCamera.farClipPlane /= 10.0f;
        }

        // mFieldOfView starts at 0, so this first call stores the FOV and fills the angle ranges,
        // unless the camera's FOV is itself 0.
        setFov(mInitialFOV);
    }

    /// <summary>
    /// Detaches the handlers added in the constructor.
    /// </summary>
    ~GrGameCamera()
    {
        mSettingMaxHorzRotation.changedEvent -= onMaxRotationChanged;
        mSettingMaxUpRotation.changedEvent -= onMaxRotationChanged;
        mSettingMaxDownRotation.changedEvent -= onMaxRotationChanged;
    }

    /// <summary>
    /// Adds the fade component and picks a start point on the path. The tutorial uses the fixed
    /// time 0.65/5.2, which is 0.125. Other modes pick a random time in [0.05, 0.95] and draw again
    /// while an obstacle lies within 8 units. The ratios are then zeroed and the current pose
    /// applied again, so the path-facing rotation becomes the base with no offset. Without a path,
    /// the scene pose becomes the base.
    /// </summary>
    public void initCamera(GrPathManager pathManager)
    {
        mFadeInOut = mCamera.gameObject.AddComponent<GrFadeInOut>();
        if (pathManager.cameraPath != null)
        {
            mCameraPath = pathManager.cameraPath;
            if (mCameraPath != null)
            {
                if (Globals.sGameMode == Globals.EGameMode.Tutorial)
                {
                    setCameraPositionByTime(0.65f / 5.2f);
                }
                else
                {
                    setCameraPositionByTime(Random.Range(0.05f, 0.95f));
                    while (isObstuclePresent(8.0f))
                    {
                        setCameraPositionByTime(Random.Range(0.05f, 0.95f));
                    }
                }
            }
        }

        mCameraRatioX = 0.0f;
        mCameraRatioY = 0.0f;

        setCameraPositionAndRotation(mCamera.transform.position, mCamera.transform.localRotation);
    }

    /// <summary>
    /// Starts from the current normal pose; setBulletPosition and setBulletRotation can replace it
    /// afterwards.
    /// </summary>
    public void startBulletTime()
    {
        mBulletTime = true;

        mBulletFieldOfView = mInitialFOV;
        mBulletBlendTime = 0.0f;
		
		// Store first bullet time position and rotation
		mBulletPos = mPosition;
		mBulletRot = mRotation;
    }

    public void stopBulletTime()
    {
        mBulletTime = false;
    }

    // BulletTime overrides the position
    public void setBulletPosition(Vector3 pos)
    {
        const bool bBulletTime = true;
        GrDebug.assert(mBulletTime == bBulletTime);
        mBulletPos = pos;
    }

    public void setBulletRotation(Quaternion rot)
    {
        const bool bBulletTime = true;
        GrDebug.assert(mBulletTime == bBulletTime);
        mBulletRot = rot;
    }

    public void setMode(eMode mode)
    {
        mMode = mode;
    }

    public eMode getMode()
    {
        return mMode;
    }

    /// <summary>
    /// Raw sway sizes; getOscillation scales them by settings, mission steadiness and zoom.
    /// </summary>
    public void setOscillation(float x, float y)
    {
        mOscillateSizeX = x;
        mOscillateSizeY = y;
    }

    /// <summary>
    /// Makes the given pose the new base and applies it to the transform. The current yaw and pitch
    /// ratios are kept and applied again on top of the new base. calculateRotations then clamps
    /// them to the limits.
    /// </summary>
    public void setCameraPositionAndRotation(Vector3 position, Quaternion rotation)
    {
        mCamera.transform.localRotation = rotation;
        mCamera.transform.position = position;

        mInitialRotation = rotation;
        mPosition = position;

        updateCameraRotation();

        mCamera.transform.localRotation = mRotation;


        calculateRotations();
    }

    /// <summary>
    /// Sets the base and clears the offsets without touching the transform; update writes the pose
    /// on its next pass.
    /// </summary>
    public void setRotation(Quaternion rotation)
    {
        mRotation = mInitialRotation = rotation;
        mCameraRatioX = 0;
        mCameraRatioY = 0;
    }

    public void setPosition(Vector3 position)
    {
        mPosition = position;
    }

    /// <summary>
    /// Requires the current game mode to be a MainGame. Frame time is capped at 1/30 s, so a 0.1 s
    /// frame counts as 0.0333 s. It is then scaled by 1/timeSpeedFactor; a factor of 0.5 doubles
    /// it. Rotation is updated before the input delta is cleared, and the pose is written last.
    /// </summary>
    public override void update()
    {
        if (mCamera == null)
            return;

        base.update();

        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        DrawDebugLines();

        float deltaTime = Time.deltaTime;

        const float maxDeltaTime = 1.0f / 30.0f;
        if (deltaTime > maxDeltaTime)
        {
            deltaTime = maxDeltaTime;
        }

        float speedFactor = 1.0f / mainGame.gameTimer.timeSpeedFactor;

        deltaTime *= speedFactor;

        updateRotation(deltaTime, speedFactor);

        mCurrRotationDelta.x = 0.0f;
        mCurrRotationDelta.y = 0.0f;

        switch (mState)
        {
            case eState.Running:
                {
                    calculateRotations();

                    // The clamp writes back into mMoveSpeed, so an oversized value set from
                    // outside is limited from this frame on.
                    if (Mathf.Abs(mMoveSpeed) >= 0.1f)
                    {
                        mMoveSpeed = Mathf.Clamp(mMoveSpeed, mMoveSpeedSettings.value * -1.0f, mMoveSpeedSettings.value);
                        if (mainGame.getState() == MainGame.eState.Running)
                        {
                            moveAlongPath(deltaTime);
                        }
                    }
                }
                break;
        }

        // In bullet time the stored bullet pose and the initial FOV replace the normal pose and
        // any zoom.
        if (mBulletTime)
        {
            mBulletBlendTime += deltaTime;
            GrBulletTime bulletTimeRef = mainGame.bulletTime;
			
			float bulletTimeStart;
			
			bulletTimeStart = bulletTimeRef.elapsedTime;
			if( bulletTimeStart > 1.0f)
			{
				bulletTimeStart = 1.0f;
			}
			
			mBulletFieldOfView = mInitialFOV;
			
			mCamera.transform.localPosition = mBulletPos;
			mCamera.transform.localRotation = mBulletRot;
			
            mCamera.fieldOfView = mBulletFieldOfView;
        }
        else
        {
            // Writes local position, while path placement sets world position; these agree only
            // while the camera has no parent offset.
            mCamera.transform.localRotation = mRotation;
            mCamera.transform.localPosition = mPosition;

			mCamera.fieldOfView = mFieldOfView;
        }
    }

    public void setFinished()
    {
        mState = eState.Finished;
    }

    /// <summary>
    /// Attacks block mouse steering. Holding the left button turns the mouse axes times 3 into
    /// input. A zero delta is still added when the button is up.
    /// </summary>
    public override bool processInput()
    {
        if (mIsAttacked)
        {
            return false;
        }

        Vector2 rotation = new Vector3();

        if (Input.GetMouseButton(0))
        {
            Vector2 mouseDelta = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
            rotation = mouseDelta * 3.0f;
        }

        addToInputRotation(rotation);

        return true;
    }

    /// <summary>
    /// Skips touches that GrTouchManager reports as EzGui input and steers from the first moved
    /// touch only. The raw delta (previous minus current) is averaged with the last delta, clamped
    /// to ±85 per axis, then negated. Example: last delta (0,0), finger moves from (100,200) to
    /// (140,200): raw (-40,0), averaged (-20,0), input (+20,0).
    /// </summary>
    public override bool processTouchInput()
    {
        if (Input.touchCount == 0 || mIsAttacked)
        {
            return false;
        }

        for (int i = 0; i < Input.touchCount; i++)
        {
            UnityEngine.Touch touch = Input.GetTouch(i);

            if (GrSingleton<GrTouchManager>.instance.isEzGuiInput(touch.fingerId))
            {
                continue;
            }

            if (touch.phase == TouchPhase.Began && moveFinger == i)
            {
                previousPos = touch.position;
                previousDelta = new Vector2(0.0f, 0.0f);
            }

            if (touch.phase == TouchPhase.Moved)
            {
                moveFinger = i;

                if (GrSingleton<GrTouchManager>.instance.isEzGuiInput(touch.fingerId))
                {
                    continue;
                }

                Vector2 delta = previousPos - touch.position;
                delta = Vector2.Lerp(previousDelta, delta, 0.5f);

                delta.x = Mathf.Clamp(delta.x, -85.0f, 85.0f);
                delta.y = Mathf.Clamp(delta.y, -85.0f, 85.0f);
                
                previousPos = touch.position;
                previousDelta = delta;

                addToInputRotation(delta * -1.0f);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Interpolates the scope FOV: zoomValue 0 gives minZoom and 1 gives maxZoom. With min 30, max
    /// 10 and zoom 0.5: 30 - 0.5*20 = 20. Requires an active gun with a scope.
    /// </summary>
    public void setZoomLevel(float zoomValue)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        GrGun gun = game.getActiveGun();

        mZoomFov = gun.currentScope.minZoom - zoomValue * (gun.currentScope.minZoom - gun.currentScope.maxZoom);
        setZoomRatios();
    }


    public void fadeScreen(Color startColor, Color endColor, float duration)
    {
        // Something stupid with this graphics card, crashes when doing FadeToBlack
        if (SystemInfo.graphicsDeviceName.StartsWith("Adreno"))
        {
            return;
        }


        // Does nothing before initCamera, since the fade component is created there.
        if (mFadeInOut != null)
        {
            mFadeInOut.StartFade(startColor, endColor, duration);
        }
    }

    public void fadeScreen(Color startColor, Color endColor, float duration, GrFadeInOut.FadeFinishCallback callback)
    {
        // Something stupid with this graphics card, crashes when doing FadeToBlack
        if (SystemInfo.graphicsDeviceName.StartsWith("Adreno"))
        {
            // The callback still runs so that code waiting for the fade goes on; if the fade
            // component is missing, the callback is never called.
            callback();
            return;
        }

        if (mFadeInOut != null)
        {
            mFadeInOut.setFadeFinishCallBack(callback);
            mFadeInOut.StartFade(startColor, endColor, duration);
        }
    }

    public void setOverLayColor(Color color)
    {
        if (mFadeInOut != null)
        {
            mFadeInOut.SetScreenOverlayColor(color);
        }
    }

    public Quaternion getGunRotation()
    {
        return mGunRotation;
    }

    public Vector3 getGunScreenPoint()
    {
        return mGunScreenPosition;
    }

    /// <summary>
    /// Zooming in uses the active gun's stored zoomValue; zooming out restores the initial FOV only
    /// in Centered mode. calculateRotations then clamps and rebuilds the rotation for the new view.
    /// </summary>
    public void toggleZoom()
    {
        mIsZoom = !mIsZoom;

        MainGame game = Main.instance.currentGameMode as MainGame;
        if (mIsZoom)
        {
            GrGun gun = game.getActiveGun();

            setZoomLevel(gun.zoomValue);


        }
        else
        {
            switch (mMode)
            {
                case eMode.Centered:
                    setFov(mInitialFOV);
                    updateCameraRotation();
                    break;
            }
        }

        calculateRotations();
    }

     public Vector3 getGunScreenPosition()
     {
         return mGunScreenPosition;
     }

     /// <summary>
     /// Straight-line distance between the object and the camera in world space.
     /// </summary>
     public float getMinDistanceFromCamera(GameObject gameObject)
     {
         float dist = Vector3.Distance(gameObject.transform.position, mCamera.transform.position);
         return dist;
     }

     public void removeAttack()
     {
         mAttackAnimal = null;
         mIsAttacked = false;
         mAttackStartTime = 0.0f;
     }

     /// <summary>
     /// Makes the view turn toward a point 1.67 units above the animal and drops the FOV to 20,
     /// which updateCameraRotation then widens again. While attacked, both input methods return
     /// false.
     /// </summary>
     public void setAttacked(GrAnimal animal)
     {
         mAttackAnimal = animal;
         mIsAttacked = true;
         mAttackStartTime = 0;

         mAttackStartRotation = mRotation;

         Vector3 direction = mAttackAnimal.position + (Vector3.up) * 1.67f - mCamera.transform.position;
         direction.Normalize();

         mAttackEndRotation = Quaternion.LookRotation(direction);

         setFov(20.0f);
     }

    GrAnimal mAttackAnimal;
    bool mIsZoom = false;
    float mZoomFov = 30.0f;
    bool mIsAttacked = false;
    float mAttackStartTime;
    

    Quaternion mAttackStartRotation;
    Vector3 mAttackStartPosition;
    Quaternion mAttackEndRotation;

    void onMaxRotationChanged(GrSettingsValue val)
    {
        updateAngleRanges();
    }



    /// <summary>
    /// Finds the path tangent by sampling 0.01 further on and flattening it to the horizontal
    /// plane. The tangent is then turned -90° about Y, so the camera faces sideways to the path,
    /// e.g. travel along +Z gives a view along -X. The time is recorded after placement.
    /// </summary>
    void setCameraPositionByTime(float time)
    {
        Vector3 point = mCameraPath.getPointAtTime(time);
        Vector3 pointPlusOne = mCameraPath.getPointAtTime(time + 0.01f);

        Vector3 dir = pointPlusOne - point;
        dir.y = 0.0f;
        dir.Normalize();

        dir = Quaternion.Euler(0.0f, -90.0f, 0.0f) * dir;
        Quaternion rot = Quaternion.LookRotation(dir);

        setCameraPositionAndRotation(point, rot);

        mCameraPointTime = time;
    }

    // Checks within a certain distance whether anything is blocking from the camera
    bool isObstuclePresent(float distance)
    {
        for (int i = 1; i < 10; i++)
        {
            Ray ray = new Ray();

            Vector3 target = getScreenToWorldPoint(i * Screen.width / 10.0f, Screen.height / 2.0f);
            Vector3 direction = target - getTransform().position;
            direction.Normalize();
            ray.direction = direction;
            ray.origin = target;

            RaycastHit raycastHit = new RaycastHit();
            if (Physics.Raycast(ray, out raycastHit))
            {
                if (raycastHit.distance < distance)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Steps the path time by mMoveSpeed*dt/100 until the world distance from the current position
    /// reaches |mMoveSpeed|*dt, so speed is roughly units per second whatever the path's spacing.
    /// Example: speed 5 and dt 0.02 want 0.1 units with 0.001 time steps. It stops early if a step
    /// gives zero distance. Movement happens only for times inside (0.05, 0.95). The distance
    /// covered goes to the profile and the mission, and stealth drops by dt for each moving frame.
    /// </summary>
    void moveAlongPath(float deltaTime)
    {
        if (mCameraPath != null)
        {
            float desiredMoveDist = Mathf.Abs(mMoveSpeed) * deltaTime;
            float time = mCameraPointTime + mMoveSpeed * deltaTime / 100;
            Vector3 point = mCameraPath.getPointAtTime(time);
            Vector3 currPoint = mCamera.transform.position;

            float actualMoveDist = Vector3.Distance(currPoint, point);
            while (actualMoveDist < desiredMoveDist)
            {
                time += mMoveSpeed * deltaTime / 100;
                point = mCameraPath.getPointAtTime(time);
                actualMoveDist = Vector3.Distance(currPoint, point);
                if (actualMoveDist == 0.0f)
                {
                    break;
                }
            }

            if (time > 0.05f && time < 0.95f)
            {
                Vector3 prevPos = mCamera.transform.position;
                setCameraPositionByTime(time);
                Vector3 postPos = mCamera.transform.position;

                float distCovered = Vector3.Distance(prevPos, postPos);
                Main.instance.playerProfile.TotalDistCovered += distCovered;

                // Update mission for distance covered
                GrInGameMission mission = Main.instance.playerProfile.currentMission;

                if (mission != null)
                {
                    mission.distanceCovered += distCovered;

                    // Scent Blocker consumable - prevents the player's stealth value from decreasing
                    if (mission.playerStealth > 0.0f && !mission.consumableManager.isConsumed(GrConsumableData.eType.ScentBlocker))
                    {
                        mission.playerStealth -= deltaTime;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Normal case: yaw about world up by mCameraRatioX, then a turn about Vector3.left by
    /// mCameraRatioY, both after the base. Attack case: the FOV widens by 25°/s; once it is not
    /// below the initial FOV yet differs from it, the turn restarts from the current transform and
    /// the FOV becomes 50. Attacking or dead animals are tracked flat at their position at scale 1,
    /// others at the eye at scale 1.6. Dividing by timeScale keeps the turn in real time, and Slerp
    /// stops at t = 1, so a 1.6 turn ends in 0.625 s.
    /// </summary>
    void updateCameraRotation()
    {
        if (!mIsAttacked)
        {
            Quaternion quantX = Quaternion.AngleAxis(mCameraRatioX, Vector3.up);
            Quaternion quantY = Quaternion.AngleAxis(mCameraRatioY, Vector3.left);
            mRotation = mInitialRotation * quantX * quantY;
        }
        else
        {
            float attackTimerScale = 1.6f;

            if (mFieldOfView < mInitialFOV)
            {
                setFov(mFieldOfView + 25 * Time.deltaTime);
            }
            else if (mFieldOfView != mInitialFOV)
            {
                resetAttackStartTime();
                setFov(50.0f);
            }

            Vector3 direction;
            if (mAttackAnimal.getState() == GrAnimal.eState.ATTACK || mAttackAnimal.getState() == GrAnimal.eState.DEAD)
            {
                direction = mAttackAnimal.position - mCamera.transform.position;
                direction.y = 0.0f;
                attackTimerScale = 1.0f;
            }
            else
            {
                direction = mAttackAnimal.eyeObj.transform.position - mCamera.transform.position;
            }

            direction.Normalize();
            mAttackEndRotation = Quaternion.LookRotation(direction);

            mAttackStartTime += (attackTimerScale * Time.deltaTime) / Time.timeScale;
            mRotation = Quaternion.Slerp(mAttackStartRotation, mAttackEndRotation, mAttackStartTime);
        }
    }

    /**
     * sets the ratios and rotation for current orientation
     */
    void calculateRotations()
    {
        // Example: a horizontal setting of 90 limits yaw to ±45; pitch runs from minus the down
        // limit to plus the up limit.
        mCameraRatioX = GrMaths.Clamp(mCameraRatioX, -mAngleRangeX, mAngleRangeX);
        mCameraRatioY = GrMaths.Clamp(mCameraRatioY, -mAngleRangeDown, mAngleRangeUp);

        // Update rotation
        updateCameraRotation();

        mGunScreenPosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);

        mGunRotation = mRotation;
    }

    void setZoomRatios()
    {
        setFov(mZoomFov);
    }



    void DrawDebugLines()
    {
    }

    /// <summary>
    /// Levels the pitch and saves the path time. If an obstacle is within 2 units, it moves 0.1
    /// toward the middle of the path, e.g. 0.7 becomes 0.6 and 0.3 becomes 0.4. It restores the
    /// unzoomed FOV and writes the rotation to the transform at once instead of waiting for update.
    /// </summary>
    public void setCameraForMatingCall()
    {
        mCameraRatioY = 0.0f;
        mCameraPreviousPointTime = mCameraPointTime;

        bool isObstaclePresent = isObstuclePresent(2.0f);

        if (isObstaclePresent)
        {
            if (mCameraPointTime > 0.5f)
            {
                setCameraPositionByTime(mCameraPreviousPointTime - 0.1f);
            }
            else
            {
                setCameraPositionByTime(mCameraPreviousPointTime + 0.1f);
            }
        }

        if (mFieldOfView != mInitialFOV)
        {
            setFov(mInitialFOV);
            updateCameraRotation();
        }

        calculateRotations();

        mCamera.transform.localRotation = mRotation;
    }


    /// <summary>
    /// Expects setCameraForMatingCall to have run first, since only that method stores the saved
    /// time.
    /// </summary>
    public void resetCameraFromMatingCall()
    {
        if (mCameraPointTime != mCameraPreviousPointTime)
        {
            setCameraPositionByTime(mCameraPreviousPointTime);
        }

        calculateRotations();
    }


    /// <summary>
    /// Returns the horizontal sway phase, not a size.
    /// </summary>
    public float getOscillate()
    {
        return mOscillatingFactorX;
    }

    /// <summary>
    /// Returns zero, and leaves the phases still, unless the game is Running. The phases advance at
    /// 1 and 1.5 per second, so the two axes drift out of step. Sizes scale by the settings, the
    /// mission's aimSteadyFactor and, when zoomed, initial/current FOV, e.g. 60/20 gives 3 times.
    /// The result is multiplied by 10.
    /// </summary>
    Vector2 getOscillation()
    {
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        if (mainGame.getState() != MainGame.eState.Running)
        {
            return Vector2.zero;
        }

        mOscillatingFactorX += 1.0f * Time.deltaTime;
        mOscillatingFactorY += 1.5f * Time.deltaTime;
        if (mOscillatingFactorX > 360.0f)
        {
            mOscillatingFactorX = 0.0f;
        }
        if (mOscillatingFactorY > 360.0f)
        {
            mOscillatingFactorY = 0.0f;
        }

        float shakeSizeX = mOscillateSizeX * mSettingOscillateMultX.value;
        float shakeSizeY = mOscillateSizeY * mSettingOscillateMultY.value;

        if (Main.instance.playerProfile.currentMission != null)
        {
            shakeSizeX *= Main.instance.playerProfile.currentMission.aimSteadyFactor;
            shakeSizeY *= Main.instance.playerProfile.currentMission.aimSteadyFactor;
        }

        if (mIsZoom)
        {
            shakeSizeX *= mInitialFOV / mFieldOfView;
            shakeSizeY *= mInitialFOV / mFieldOfView;
        }

        Vector2 oscillation = new Vector2(Mathf.Cos(mOscillatingFactorX) * shakeSizeX, Mathf.Sin(mOscillatingFactorY) * shakeSizeY);

        return oscillation * 10.0f;
    }

    /// <summary>
    /// Unchanged values are skipped; the camera itself picks up the new FOV in update.
    /// </summary>
    public void setFov(float fov)
    {
        if (mFieldOfView != fov)
        {
            mFieldOfView = fov;
            updateAngleRanges();
        }
    }

    /// <summary>
    /// Scales by the aspect ratio, e.g. 60 at 1920x1080 gives about 106.7.
    /// </summary>
    float convertToHorzFov(float fov)
    {
        return fov * Screen.width / Screen.height;
    }


    public float cameraRatioX
    {
        get { return mCameraRatioX; }
    }

    public float cameraRatioY
    {
        get { return mCameraRatioY; }
    }

    public float accuracyRatio
    {
        get { return GrMaths.sineSmooth(mAccuracyRatio); }
    }

    public float rotationSpeed
    {
        get { return mRotationSpeed; }
    }

    public float maxRotationSpeed
    {
        get { return mSettingMaxRotationSpeed.value; }
    }

    public GrPath cameraPath
    {
        get { return mCameraPath; }
    }

    public bool isAttacked
    {
        get { return mIsAttacked; }
    }





    /// <summary>
    /// Negative settings count as 0. A horizontal setting of 120 gives ±60; up and down are used as
    /// they are. The result does not depend on the current FOV.
    /// </summary>
    void updateAngleRanges()
    {
        float maxHorzRotation = mSettingMaxHorzRotation.value;
        if (maxHorzRotation < 0.0f)
        {
            maxHorzRotation = 0.0f;
        }

        float maxDownRotation = mSettingMaxDownRotation.value;
        if (maxDownRotation < 0.0f)
        {
            maxDownRotation = 0.0f;
        }
        float maxUpRotation = mSettingMaxUpRotation.value;
        if (maxUpRotation < 0.0f)
        {
            maxUpRotation = 0.0f;
        }

        mAngleRangeX = maxHorzRotation / 2.0f;
        mAngleRangeDown = maxDownRotation;
        mAngleRangeUp = maxUpRotation;
    }

    /// <summary>
    /// Several calls before one update add together.
    /// </summary>
    void addToInputRotation(Vector2 rotation)
    {
        mCurrRotationDelta += rotation;
    }

    /// <summary>
    /// Speed ramps up while there is input and decays to the initial floor without it. The step is
    /// |delta|*mult clamped to [min, max], times the acceleration setting and dt. Input is scaled
    /// by 50*speed*mult*speedFactor. The sway, times 50, is added while Running. Everything is then
    /// scaled by (fov/50)*Time.deltaTime/50. So a FOV of 25 halves sensitivity compared with 50.
    /// </summary>
    void updateRotation(float deltaTime, float speedFactor)
    {
        float curDelta = mCurrRotationDelta.magnitude;

        // Calculate the acceleration for the quick touch action
        float accel = curDelta * mSettingMoveAccelMult.value;
        accel = GrMaths.Clamp(accel, mSettingMoveAccelMin.value, mSettingMoveAccelMax.value);

        float rotationAperSec = accel * mSettingRotationAcceleration.value * deltaTime;
        if (curDelta < 0.00005f)
        {
            mRotationSpeed -= rotationAperSec;

            if (mRotationSpeed < mSettingInitialRotationSpeed.value)
            {
                mRotationSpeed = mSettingInitialRotationSpeed.value;
            }
        }
        else
        {
            mRotationSpeed += rotationAperSec;

            if (mRotationSpeed >= mSettingMaxRotationSpeed.value)
            {
                mRotationSpeed = mSettingMaxRotationSpeed.value;
            }
        }

		const float factor = 50.0f;
		Vector2 delta = mCurrRotationDelta;
		Vector2 deltaTmp = new Vector2(factor, factor);
		Vector2 mul = deltaTmp * mRotationSpeed * mSettingCameraRotSpeed.value * speedFactor;
        delta.x *= mul.x;
        delta.y *= mul.y;

        switch (mState)
        {
            // In running state add oscillation
            case eState.Running:
                {
                    // add camera oscillation
                    Vector2 oscillation = getOscillation();
                    oscillation.x *= deltaTmp.x;
                    oscillation.y *= deltaTmp.y;
                    delta += oscillation;
                }
                break;
        }

        // adjust sensitivity for camera zoom
        float fov = mFieldOfView / 50.0f;
        delta *= fov * Time.deltaTime / factor;

        // Update camera rotation
        mCameraRatioX += delta.x;
        mCameraRatioY += delta.y;

        // Accuracy ratio increases until max rotation and then decreases as more aggressive rotation applied
        float accuracyRotationPerSec = mCurrRotationDelta.magnitude * deltaTime * speedFactor;
        if (accuracyRotationPerSec >= mSettingMaxAccuracyRotationSpeed.value)
        {
            accuracyRotationPerSec = mSettingMaxAccuracyRotationSpeed.value;
        }
        float accuracyRotFactor = accuracyRotationPerSec / mSettingMaxAccuracyRotationSpeed.value;

        if (accuracyRotFactor < 0.01f)
        {
            accuracyRotFactor = 0.01f;
        }
        accuracyRotFactor *= deltaTime * speedFactor * 10.0f;
        if (accuracyRotationPerSec < 0.01f)
        {
            mAccuracyRatio += (deltaTime * speedFactor) / 0.5f; // 0 - 1 after 0.5s
        }
        else
        {
            mAccuracyRatio -= accuracyRotFactor;
        }

        mAccuracyRatio = GrMaths.Clamp(mAccuracyRatio, 0.0f, 1.0f);
    }

    /// <summary>
    /// False before initCamera has created the fade component.
    /// </summary>
    public bool isFadingScreen
    {
        get
        {
            if (mFadeInOut != null)
            {
                return (mFadeInOut.getState() == GrFadeInOut.eState.Fading);
            }
            return false;
        }
    }

    public float moveSpeed
    {
        get { return mMoveSpeed; }
        set { mMoveSpeed = value; }
    }

    public float cameraPointTime
    {
        get { return mCameraPointTime; }
    }

    GrSettingsFloat mMoveSpeedSettings;

    /// <summary>
    /// These edges lie inside the limits where movement stops, (0.05, 0.95), so they can warn
    /// before movement halts.
    /// </summary>
    public bool isNearSplineEdge
    {
        get { return (isNearSplineLeftEdge || isNearSplineRightEdge); }
    }

    public bool isNearSplineLeftEdge
    {
        get { return mCameraPointTime < 0.08f; }
    }

    public bool isNearSplineRightEdge
    {
        get { return mCameraPointTime > 0.9f; }
    }

    /// <summary>
    /// The stored normal position, not the transform's, which differs during bullet time.
    /// </summary>
    public Vector3 position
    {
        get { return mPosition; }
    }

    public bool isBulletTime
    {
        get { return mBulletTime; }
    }

    public GrFadeInOut FadeOutScreen
    {
        get { return mFadeInOut; }
    }

    public Vector3 attackStartPosition
    {
        get { return mAttackStartPosition; }
        set { mAttackStartPosition = value; }
    }

    public float initalFOV
    {
        get { return mInitialFOV; }
    }

    /// <summary>
    /// Restarts the attack turn from the transform's current world rotation.
    /// </summary>
    public void resetAttackStartTime()
    {
        mAttackStartTime = 0.0f;
        mAttackStartRotation = mCamera.transform.rotation;
    }
}
