/*
 * Runs one animal's behaviour as a state machine. setNewState binds a start, update and end
 * delegate for the chosen GrAnimal state and runs the start at once. update calls the bound update
 * delegate only while the clip phase is Playing, and it also moves the animal during an attack
 * lunge. playNextAnimation moves the phase from Start to Playing to End, and can repeat a clip or
 * chain an end clip, before calling the end delegate, which usually picks the next state through
 * mAnimal.setState. Fields such as mAnimData, mSpeed and mEscapeTime are written by one state's
 * start method and read by its update and end methods.
 */
using UnityEngine;
using System;

public class GrAnimalStateMachine
{
    /// <summary>
    /// Clip phase of the current state: Start while an optional lead-in clip plays, Playing for the
    /// main clip (the only phase in which update delegates run), and End once no further clip
    /// remains.
    /// </summary>
    private enum eAnimationState
    {
        None,
        Start,
        Playing,
        End
    }

    /// <summary>
    /// Walk speed from startWalkState. In the death state a value above zero enables the death
    /// slide; only the run branch of startDeathState leaves it unchanged from the run speed.
    /// </summary>
    private float mSpeed = 0.0f;
    /// <summary>
    /// Parameter along escapePath, stepped forward by updateRunState and clamped to 0.999.
    /// </summary>
    private float mEscapeTime = 0.0f;
    /// <summary>
    /// Random offset in Stampede mode and zero otherwise, added to every sampled path point and to
    /// the final escaped position.
    /// </summary>
    private Vector3 mPathOffset;
    /// <summary>
    /// Centre of the circle the animal follows while in ROTATE, set one turnRadius to the side of
    /// the animal.
    /// </summary>
    private Vector3 mTurnPoint;
    /// <summary>
    /// Total degrees to turn before updateRotateState ends the rotation.
    /// </summary>
    private float mTurnAngle = 0.0f;
    /// <summary>
    /// Degrees turned so far in the current rotation, reset to zero by startRotateState.
    /// </summary>
    private float mCurrentRotation = 0.0f;
    private Vector3 mDeathStartPosition;
    /// <summary>
    /// Turn direction, -1 or +1, used as the sign of every yaw step in updateRotateState.
    /// </summary>
    private int mRotateSide = 0;
    private GrAnimal mAnimal = null;
    private StateDelegate mStartState = null;
    private StateDelegate mEndState = null;
    private UpdateStateDelegate mUpdateState = null;
    private eAnimationState mAnimationState = eAnimationState.None;
    /// <summary>
    /// Data for the clip that governs the current state. playNextAnimation replaces it with the end
    /// clip's data so that chained end clips are followed.
    /// </summary>
    private GrGameObjectData.AnimData mAnimData;
    /// <summary>
    /// Whether startRunState may play a lead-in clip. endRunState clears it before chaining a new
    /// escape, and endHitState sets it again.
    /// </summary>
    private bool mUseRunStart = true;
    private Vector3 mRunStopPosition;
    private float mRunStopTime = 0.0f;
    /// <summary>
    /// Side suffix for death clip names. The attack branch of startDeathState reuses whatever value
    /// was stored earlier.
    /// </summary>
    private string mDeadAnimSide = null;
    /// <summary>
    /// Number of times the main clip has finished in the current state, reset after every start
    /// delegate runs.
    /// </summary>
    private int mAnimationRepeatCount = 0;

    /// <summary>
    /// The attack lunge runs from the animal's position when the attack began toward a point in
    /// front of the camera.
    /// </summary>
    private Vector3 mAttackEndPosition;
    private Vector3 mAttackStartPosition;

    private Quaternion mAttackStartRotation;
    private Quaternion mAttackEndRotation;
 
    /// <summary>
    /// Slerp parameter for the lunge rotation, growing by 2.5 per second, so the turn completes
    /// after 0.4 s.
    /// </summary>
    private float mAttackTimer = 0.0f;
    /// <summary>
    /// Number of times the attack clip plays before endAttackState runs; updateRunState sets it to
    /// 1 or 2.
    /// </summary>
    private int mAttackRepeatCount = 2;
    delegate void StateDelegate();
    delegate void UpdateStateDelegate(float deltaTime);


    public GrAnimalStateMachine(GrAnimal animal)
    {
        mAnimal = animal;
    }

    /// <summary>
    /// Picks the next resting behaviour. In Stampede mode the animal always idles. Otherwise an
    /// ambient, non-flying animal that is not running and not alerted escapes with a 25% chance
    /// (Range(0,100) &lt; 25). In all other cases it walks if a random value beats a threshold; for
    /// example, difficulty 0.5 gives a threshold of 14, and Range(1,30) yields 1..29, so 13 of 29
    /// values choose WALK. Walking also needs a pen that allows it.
    /// </summary>
    public void setIdle()
    {
        if( Globals.sGameMode == Globals.EGameMode.Stampede )
        {
            mAnimal.setState(GrAnimal.eState.IDLE);
        }
        else
        {
            if(mAnimal.data.isAmbient && mAnimal.data.type != GrAnimalData.eType.Fly && 
               mAnimal.getState() != GrAnimal.eState.RUN && 
               UnityEngine.Random.Range(0, 100) < 25 && mAnimal.isAlerted == false)
            {
                mAnimal.escape();
            }
            else
            {
                // Clearing the flag lets the next endIdleState come back through this method,
                // including the escape roll, rather than looping IDLE directly.
                mAnimal.isAlerted = false;

                GrInGameMission inGameMission = Main.instance.playerProfile.currentMission;
                float randomNumber = 15.0f;
                if(inGameMission != null)
                {
                    randomNumber = 28.0f * inGameMission.animalDifficulty;
                }

                if(UnityEngine.Random.Range(1, 30) < randomNumber && 
                  mAnimal.pen != null &&
                  mAnimal.pen.canWalk)
                {
                    mAnimal.setState(GrAnimal.eState.WALK);
                }
                else
                {
                    mAnimal.setState(GrAnimal.eState.IDLE);
                }
            }
        }
    }

    /// <summary>
    /// Binds the three delegates for the state and runs the start at once. A state with no case
    /// keeps the previous delegates, so the old start delegate would run again.
    /// </summary>
    public void setNewState(GrAnimal.eState state)
    {
        switch(state)
        {
            case GrAnimal.eState.IDLE:
                    mAnimal.canUpdateBodyRotation = false;
                    mStartState = startIdleState;
                    mUpdateState = updateIdleState;
                    mEndState = endIdleState;
                    break;

            case GrAnimal.eState.WALK:
                    mAnimal.canUpdateBodyRotation = true;
                    mStartState = startWalkState;
                    mUpdateState = updateWalkState;
                    mEndState = endWalkState;
                    break;
            
            case GrAnimal.eState.ROTATE:
                    mAnimal.canUpdateBodyRotation = true;
                    mStartState = startRotateState;
                    mUpdateState = updateRotateState;
                    mEndState = endRotateState;
                    break;

            case GrAnimal.eState.DEAD:
                    mAnimal.canUpdateBodyRotation = true;
                    mStartState = startDeathState;
                    mUpdateState = updateDeathState;
                    mEndState = endDeathState;
                    break;

            case GrAnimal.eState.RUN:
                    mAnimal.canUpdateBodyRotation = false;
                    mStartState = startRunState;
                    mUpdateState = updateRunState;
                    mEndState = endRunState;
                    break;

            case GrAnimal.eState.ATTACK:
                    mAnimal.canUpdateBodyRotation = false;
                    mStartState = startAttackState;
                    mUpdateState = updateAttackState;
                    mEndState = endAttackState;
                    break;

            case GrAnimal.eState.ALERT:
                    mAnimal.canUpdateBodyRotation = false;
                    mStartState = startAlertState;
                    mUpdateState = updateAlertState;
                    mEndState = endAlertState;
                    break;

            case GrAnimal.eState.HIT:
                mAnimal.canUpdateBodyRotation = false;
                mStartState = startHitState;
                mUpdateState = updateHitState;
                mEndState = endHitState;
                break;

            case GrAnimal.eState.ESCAPED:
                mAnimal.canUpdateBodyRotation = true;
                mStartState = startEscapeState;
                mUpdateState = updateEscapeState;
                mEndState = endEscapeState;
                break;
        }
        mStartState();
        // The count is reset after the start delegate, so a start that itself switches state (for
        // example Fly animals in startIdleState) still ends with a zero count.
        mAnimationRepeatCount = 0;
    }

    public string deadAnimSide
    {
        get
        {
            return mDeadAnimSide;
        }
        set
        {
            mDeadAnimSide = value;
        }
    }

    public float escapeTime
    {
        get
        {
            return mEscapeTime;
        }
    }

    public bool useRunStart
    {
        get
        {
            return mUseRunStart;
        }
        set
        {
            mUseRunStart = value;
        }
    }

    /// <summary>
    /// Update delegates run only in the Playing phase. The attack lunge below runs every frame
    /// while the animal is in ATTACK, whatever the phase.
    /// </summary>
    public void update(float deltaTime)
    {
        if(mAnimationState == eAnimationState.Playing)
        {
            mUpdateState(deltaTime);
        }

        if(mAnimal.getState() == GrAnimal.eState.ATTACK)
        {
            // During the attack lead-in clip, once its play time passes the attack clip's
            // duration, the knife becomes usable and the attack text appears; the flag check makes
            // this happen only once.
            if(mAnimationState == eAnimationState.Start)
            {	
                MainGame mainGame;
                mainGame = (Main.instance.currentGameMode as MainGame);

                if(!mainGame.getGunManager().canAttackWithKnife)
                {
                    if(mAnimal.gameObject.animClipTime > mAnimData.duration)
                    {
                        mainGame.gameHUD.showAttackText(true && mainGame.getGunManager().isKnifeActive);
                        mainGame.getGunManager().canAttackWithKnife = true;
                    }
                }
            }


            mAttackTimer +=  2.5f*deltaTime;

            // Each frame moves by the whole start-to-end vector times 2·deltaTime, so the lunge
            // covers the distance in about 0.5 s and then snaps to the end point once it is within
            // 0.02.
            if(Vector3.Distance(mAttackEndPosition, mAnimal.position) > 0.02f)
            {
                Vector3 direction = (mAttackEndPosition - mAttackStartPosition);
                mAnimal.position += direction * deltaTime * 2.0f;
            }
            else
            {
                mAnimal.position = mAttackEndPosition;
            }

            mAnimal.rotation = Quaternion.Slerp(mAttackStartRotation, mAttackEndRotation, mAttackTimer);
        }
    }

    /// <summary>
    /// Runs the bound end delegate immediately, which usually moves the animal to its next state.
    /// </summary>
    public void forceEndState()
    {
        if(mEndState != null)
        {
            mEndState();
        }
    }

    /// <summary>
    /// Advances the clip sequence. Start begins the main clip from mAnimData.name. Playing either
    /// replays the attack clip, plays the chained end clip, or finishes the state. End reruns the
    /// end delegate.
    /// </summary>
    public void playNextAnimation()
    {
        if(mAnimationState == eAnimationState.Start)
        {
            mAnimationState = eAnimationState.Playing;
            mAnimal.playAnimation(mAnimData.name, 0.01f);
        }
        else if(mAnimationState == eAnimationState.Playing)
        {
            mAnimationRepeatCount++;
            // With mAttackRepeatCount 2, the first finish replays the clip (count 1 < 2) and the
            // second finish goes on; with 1 it goes on straight away.
            if(mAnimal.getState() == GrAnimal.eState.ATTACK &&
               mAnimationRepeatCount < mAttackRepeatCount)
            {
                mAnimal.playAnimation(mAnimal.currentAnimation, 0.01f);
            }
            else if(!string.IsNullOrEmpty(mAnimData.endAnim))
            {
                mAnimal.playAnimation(mAnimData.endAnim, 0.01f);
                // Switching mAnimData to the end clip's data means the next finish checks that
                // clip's own endAnim, so chains continue until a clip has none.
                mAnimData = mAnimal.gameObject.getData().getAnimData(mAnimData.endAnim);
            }
            else
            {
                mAnimationState = eAnimationState.End;
                mEndState();
            }
        }
        else if(mAnimationState == eAnimationState.End)
        {
            mEndState();
        }
    }

    /// <summary>
    /// Flying animals never idle and are sent straight to WALK. Others play a random idle clip at a
    /// random speed between 0.7 and 1.1.
    /// </summary>
    private void startIdleState()
    {
        if(mAnimal.data.type == GrAnimalData.eType.Fly)
        {
            mAnimal.setState(GrAnimal.eState.WALK);
            return;
        }

        mEscapeTime = 0.0f;
        string[] animArr = mAnimal.gameObject.getStateAnimations(mAnimal.getState().ToString());
        string nextAnim = animArr[GrSingleton<GrRandom>.instance.getInt(0, animArr.Length - 1)];

        checkForStartAnimation(nextAnim);

        mAnimal.setAnimationSpeed(UnityEngine.Random.Range(0.7f, 1.1f));
    }

    private void updateIdleState(float deltaTime)
    {
    }

    /// <summary>
    /// Alerted animals keep idling; everything else rerolls through setIdle.
    /// </summary>
    private void endIdleState()
    {
        if(mAnimal.isAlerted == true)
        {
            mAnimal.setState(GrAnimal.eState.IDLE);
        }
        else
        {
            setIdle();
        }
    }

    /// <summary>
    /// Sets up a run along escapePath using the first RUN clip. In Stampede mode the position is
    /// shifted at once by up to 1 unit on x and z.
    /// </summary>
    private void startRunState()
    {
        string nextAnim = mAnimal.gameObject.getStateAnimations(mAnimal.getState().ToString())[0];
        mAnimData = mAnimal.gameObject.getData().getAnimData(nextAnim);
        mSpeed = mAnimData.speed;
        mAnimal.isAlerted = false;

        if(Globals.sGameMode == Globals.EGameMode.Stampede)
        {
            mPathOffset = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f, UnityEngine.Random.Range(-1.0f, 1.0f));
            mAnimal.position += mPathOffset;
        }
        else
        {
            mPathOffset = Vector3.zero;
        }

        // When a lead-in clip is used, the phase stays Start, so updateRunState does not run until
        // playNextAnimation switches to Playing. mEscapeTime begins at the path time that matches
        // the lead-in clip's distance, so the run continues from where that clip leaves the
        // animal.
        if(mUseRunStart && !string.IsNullOrEmpty(mAnimData.startAnim))
        {
            mAnimationState = eAnimationState.Start;

            if(mAnimal.pathSide == "front")
            {
                nextAnim = "runstart";
            }
            else
            {
                nextAnim = "turnleft";
            }

            GrGameObjectData.AnimData startAnimData = mAnimal.gameObject.getData().getAnimData(nextAnim);

            mEscapeTime = mAnimal.escapePath.getTimeForDistance(startAnimData.distance);
        }
        else
        {
            mEscapeTime = 0.0f;
            mAnimationState = eAnimationState.Playing;
        }

        // Records the camera position at the start of an attack run; updateRunState later triggers
        // the attack only while the camera is still within 0.2 of this point.
        if(mAnimal.escapePath.mIsAttackPath)
        {
            GrGameCamera gameCamera = GrSingleton<GrCameraManager>.getInstance().getActive() as GrGameCamera;
            gameCamera.attackStartPosition = gameCamera.position;
        }

        mAnimal.playAnimation(nextAnim);
    }

    /// <summary>
    /// Moves the animal along escapePath at the clip speed, slowed to 20% in BulletCamMode. It
    /// handles the attack trigger on attack paths and ends the run near the path's end.
    /// </summary>
    private void updateRunState(float deltaTime)
    {
        MainGame mainGame = (Main.instance.currentGameMode as MainGame);

        if(Globals.sGameMode == Globals.EGameMode.Stampede)
        {
            if(Main.instance.playerProfile.currentMission != null)
            {
                GrInGameMission inGameMission = Main.instance.playerProfile.currentMission;
                mAnimal.setAnimationSpeed(inGameMission.currentWaveData.animalRunSpeed + Main.instance.playerProfile.currentMission.infiniteWaveSpeedInc);
            }
        }

        float speed = mAnimData.speed * mAnimal.gameObject.getCurrentAnimSpeed();
        if(mainGame.getState() == MainGame.eState.BulletCamMode)
        {
            speed *= 0.2f;
        }

        float movement = speed * deltaTime;
        // The path parameter grows in steps of deltaTime/100 (0.0002 at 0.02 s) until the sampled
        // point is at least the frame's movement away from the current position.
        mEscapeTime += deltaTime / 100.0f;
        Vector3 nextPosition = mAnimal.escapePath.getPointAtTime(mEscapeTime) + mPathOffset;
        Vector3 currPosition = mAnimal.position;
        float distance = Vector3.Distance(currPosition, nextPosition);
        
        while(distance < movement)
        {
            mEscapeTime += deltaTime / 100.0f;
            nextPosition = mAnimal.escapePath.getPointAtTime(mEscapeTime) + mPathOffset;
            distance = Vector3.Distance(currPosition, nextPosition);
        }

        if(mEscapeTime > 0.999f)
        {
            mEscapeTime = 0.999f;
            nextPosition = mAnimal.escapePath.getPointAtTime(mEscapeTime) + mPathOffset;
        }

        Vector3 moveDir = (nextPosition - currPosition);
        Quaternion lookAtRotation = Quaternion.LookRotation(moveDir);

        // The first block fires when the HUD is visible, the animal is above 5% health, within 9.5
        // of the camera, and the camera has not moved from attackStartPosition. It hides the HUD,
        // so it runs only once; later frames fall through to the second check, which requires the
        // hidden HUD.
        if(mAnimal.escapePath.mIsAttackPath && mainGame.getState() == MainGame.eState.Running)
        {
            GrGameCamera gameCamera = GrSingleton<GrCameraManager>.getInstance().getActive() as GrGameCamera;
            Vector3 camPosition = gameCamera.position;
            Vector3 directionToCam = mAnimal.position - camPosition;
            directionToCam.y = 0.0f;
            directionToCam.Normalize();
            float animalDistToCam = Vector3.Distance(camPosition, nextPosition);
            float camDistToAttackStart = Vector3.Distance(gameCamera.attackStartPosition, gameCamera.position); 

            if(mAnimal.healthPercentage > 0.05f &&
               mainGame.gameHUD.getVisibilityOfHUD() &&
               animalDistToCam < 9.5f && camDistToAttackStart < 0.2f)
            {
                mainGame.getActiveGun().setIdle();
                mainGame.getActiveGun().stopAllAnimations();
                mainGame.getActiveGun().setVisible(false);
                mainGame.gameHUD.setVisible(false);
                mainGame.gameTimer.setTimeScaleFactor( 0.4f , 1.0f );
                gameCamera.setAttacked(mAnimal);
                mAttackRepeatCount = 1;

                // With the infinite knife equipped, or at least one consumable knife in stock, the
                // knife becomes the weapon and the attack clip plays twice. Otherwise it plays
                // once and the dead count goes up.
                InventoryManager inventoryManager = Main.instance.playerProfile.inventoryManager;
                if(inventoryManager.isItemEquipped("ITEM_CONSUMABLE_KNIFE_MELEE_INFINITE"))
                {
                    mainGame.getGunManager().setKnifeAsCurrentWeapon(mAnimal);
                    mAttackRepeatCount = 2;
                }
                else
                {
                    InventoryItem knifeItem = inventoryManager.getItem("ITEM_CONSUMABLE_KNIFE_MELEE");
                    if(knifeItem != null && knifeItem.quantity > 0)
                    {
                        mainGame.getGunManager().setKnifeAsCurrentWeapon(mAnimal);
                        mAttackRepeatCount = 2;
                    }
                    else
                    {
                        Main.instance.playerProfile.incrementDeadCount();
                    }
                }
            }

            GrGameObjectData.AnimData attackAnimData = mAnimal.gameObject.getData().getAnimData("attack");
            // Once the animal is within the attack clip distance plus 0.65 of the camera after the
            // trigger, it switches to ATTACK. Returning here skips the position update and the
            // end-of-run check.
            if(mAnimal.healthPercentage > 0.05f && 
               animalDistToCam < attackAnimData.distance + 0.65f &&
                !mainGame.gameHUD.getVisibilityOfHUD())
            {
                mAnimal.setState(GrAnimal.eState.ATTACK);
                return;
            }
            else
            {
                mAnimal.position = nextPosition;
                mAnimal.rotation = lookAtRotation;
            }
        }
        else
        {
            mAnimal.position = nextPosition;
            mAnimal.rotation = lookAtRotation;
        }

        // Ends the run when the remaining path is shorter than the runstop clip's distance plus
        // 0.2, leaving room for the stop clip played in startEscapeState.
        GrGameObjectData.AnimData stopAnimData = mAnimal.gameObject.getData().getAnimData("runstop");
        if(mAnimal.escapePath.getDistanceToEndFromPoint(mEscapeTime) < stopAnimData.distance + 0.2f && mAnimal.getState() != GrAnimal.eState.ATTACK)
        {
            mEndState();
        }
    }

    /// <summary>
    /// Always enters ESCAPED first, so startEscapeState runs against the finished path. On a
    /// backward path while the game is Running, the animal then escapes again without a lead-in
    /// clip: far pens always do this, and near pens only when the player is not attacked and attack
    /// paths are nearby.
    /// </summary>
    private void endRunState()
    {
        MainGame mainGame = (Main.instance.currentGameMode as MainGame);
        if((mainGame.getState() == MainGame.eState.Running) && mAnimal.escapePath.isBackward == true)
        {
            mAnimal.setState(GrAnimal.eState.ESCAPED);

            if( mAnimal.pen != null )
            {
                if( mAnimal.pen.range == GrPen.eRange.Near )
                {
                    if(!mainGame.player.attacked && mAnimal.hasAttackPathsNearBy())
                    {
                        useRunStart = false;
                        mAnimal.escape();
                    }
                }
                else
                {
                    useRunStart = false;
                    mAnimal.escape();
                }
            }
        }
        else
        {
            mAnimal.setState(GrAnimal.eState.ESCAPED);
        }
    }

    /// <summary>
    /// Chooses a random WALK clip. checkForStartAnimation reloads mAnimData for the same clip and
    /// starts either its lead-in or the clip itself.
    /// </summary>
    private void startWalkState() 
    {
        string[] animArr = mAnimal.gameObject.getStateAnimations(mAnimal.getState().ToString());
        string nextAnim = animArr[GrSingleton<GrRandom>.getInstance().getInt(0, animArr.Length - 1)];
        mAnimData = mAnimal.gameObject.getData().getAnimData(nextAnim);
        mSpeed = mAnimal.gameObject.getMoveSpeed(nextAnim); 

        checkForStartAnimation(nextAnim);
    }

    /// <summary>
    /// Steps the animal forward along its facing. Once the pen distance ahead falls to 2.5 turn
    /// radii or less (5 for a radius of 2), it starts a 130–180° turn, or idles if the pen forbids
    /// rotating.
    /// </summary>
    private void updateWalkState(float deltaTime)
    {
        Vector3 dir = mAnimal.gameObject.getDirection();
        float dist = mSpeed * deltaTime * mAnimal.gameObject.getCurrentAnimSpeed();

        Vector3 nextPosition = mAnimal.position + (dist*mAnimal.gameObject.getDirection());
        float distanceInDir = mAnimal.pen.getDisanceInDirection(dir, nextPosition);

        if(distanceInDir > mAnimal.data.turnRadius * 2.5f)
        {
            mAnimal.position = nextPosition;
        }
        else
        {
            if( !mAnimal.pen.canRotate )
            {
                mAnimal.setState(GrAnimal.eState.IDLE);
                return;
            }

            mTurnAngle = UnityEngine.Random.Range(130f, 180f);
            int turnSign = UnityEngine.Random.Range(0, 10) < 5 ? -1 : 1;

            // Tries the randomly chosen side first, then the other side. A side is accepted if a
            // point two radii out lies inside the pen or there is more than two radii of clearance
            // that way; the second try is accepted regardless.
            for(int i = 0; i < 2; i++)
            {
                Vector3 cross = Quaternion.Euler(0.0f, 90.0f * turnSign, 0.0f) * mAnimal.gameObject.getDirection();
                Vector3 turnPointToCheck = mAnimal.position + (cross * mAnimal.data.turnRadius * 2.0f);
                distanceInDir = mAnimal.pen.getDisanceInDirection(cross, mAnimal.position);

                if( mAnimal.pen.containsPoint(turnPointToCheck) ||
                   distanceInDir > mAnimal.data.turnRadius * 2.0f ||
                   i == 1)
                {
                    mTurnPoint = mAnimal.position + (cross * mAnimal.data.turnRadius);
                    mAnimal.setState(GrAnimal.eState.ROTATE);
                    mRotateSide = turnSign;
                    return;
                }

                turnSign *= -1;
            }
        }

        // An animal that has left the pen looks for the shortest turn back inside.
        if(!mAnimal.pen.containsPoint(mAnimal.position))
        {
            turnTowardsPen();
        }
    }

    /// <summary>
    /// Searches arcs in increasing degrees, trying side -1 before +1 at each angle, around a circle
    /// centre one turnRadius to that side, and takes the first arc whose end point lies inside the
    /// pen. Angle 0 lands back on the current position, so the search only moves past it when the
    /// animal is outside the pen, which is how both callers use it.
    /// </summary>
    private void turnTowardsPen()
    {
        for(int angle = 0; angle < 360; angle++)
        {
            for( int x = -1; x < 2; x += 2)
            {
                Vector3 cross = Quaternion.Euler(0.0f, 90 * x, 0.0f) * mAnimal.gameObject.getDirection();
                Vector3 crossPoint = mAnimal.position + (cross * mAnimal.data.turnRadius);
             
                Vector3 dir = mAnimal.position - crossPoint;
                dir.Normalize();
                Vector3 newDir = Quaternion.Euler(0.0f, angle * (float)x, 0.0f) * dir;
                Vector3 futureLocation = crossPoint + (newDir * mAnimal.data.turnRadius);

                if(mAnimal.pen.containsPoint(futureLocation))
                {
                    mTurnPoint = crossPoint;
                    mTurnAngle = angle;
                    mRotateSide = x;
                    mAnimal.setState(GrAnimal.eState.ROTATE);
                    return;
                }
            }
        }

        // If no arc was found, mTurnPoint and mRotateSide keep their previous values and a 350°
        // turn is set.
        mTurnAngle = 350.0f;
        Debug.Log(" SomeThing Wrong :Turning Towards pen unsucceded so turning 350 deg idiotically in " + mAnimal.pen.name);
        mAnimal.setState(GrAnimal.eState.ROTATE);
    }

    private void endWalkState()
    {
    }

    /// <summary>
    /// Keeps replaying the current walk clip and enters Playing straight away, so updateRotateState
    /// runs from the next frame.
    /// </summary>
    private void startRotateState()
    {
        mCurrentRotation = 0.0f;
        mAnimal.playAnimation(mAnimal.currentAnimation);
        mAnimationState = eAnimationState.Playing;
    }

    /// <summary>
    /// Moves the animal along a circle of turnRadius around mTurnPoint. mAnimData still holds the
    /// walk clip's data from startWalkState.
    /// </summary>
    private void updateRotateState(float deltaTime)
    {
        float dist = mAnimData.speed * deltaTime * mAnimal.gameObject.getCurrentAnimSpeed();
        Vector3 dir = mAnimal.position - mTurnPoint;
        dir.Normalize();
        float frameAngle = mAnimal.data.turnSpeed * deltaTime / 100f;
        Vector3 newdir = Quaternion.Euler(0, frameAngle * mRotateSide, 0) * dir;
        Vector3 pos = mTurnPoint + (newdir * mAnimal.data.turnRadius);
        float distr = Vector3.Distance(pos, mAnimal.position);

        // The angle grows in steps of turnSpeed·deltaTime/100 until the chord covers the frame's
        // walking distance, so ground speed follows the clip speed.
        while(distr < dist)
        {
            frameAngle += mAnimal.data.turnSpeed * deltaTime / 100f;
            newdir = Quaternion.Euler(0, frameAngle * mRotateSide, 0) * dir;
            pos = mTurnPoint + (newdir * mAnimal.data.turnRadius);
            distr = Vector3.Distance(mAnimal.position, pos);
        }

        Vector3 direction = (pos - mAnimal.position) ;
        direction.Normalize();

        mAnimal.position = pos;
        // The body yaws by the same angle it moved around the circle, so its facing follows the
        // curve.
        mAnimal.rotation = mAnimal.rotation * Quaternion.AngleAxis(frameAngle * mRotateSide, Vector3.up);

        mCurrentRotation += frameAngle;

        if(Mathf.Abs(mCurrentRotation) >= mTurnAngle)
        {
            endRotateState();
        }
    }

    /// <summary>
    /// Ends a turn inside the pen by walking (Fly) or idling (others); a turn that ends outside the
    /// pen starts another turn back.
    /// </summary>
    private void endRotateState()
    {
        if(mAnimal.pen.containsPoint(mAnimal.position))
        {
            if(mAnimal.data.type == GrAnimalData.eType.Fly)
            {
                mAnimal.setState(GrAnimal.eState.WALK);
            }
            else
            {
                mAnimal.setState(GrAnimal.eState.IDLE);
            }
        }
        else
        {
            turnTowardsPen();
        }
    }

    /// <summary>
    /// Builds the death clip name from the first DEAD clip and the current clip: standing, run and
    /// idle prefix it and append the side opposite the camera, while attack places the stored side
    /// before the base name. Only the run case keeps mSpeed, which enables the slide in
    /// updateDeathState.
    /// </summary>
    private void startDeathState()
    {
        string nextAnim = mAnimal.gameObject.getStateAnimations(mAnimal.getState().ToString())[0];
        mAnimData = mAnimal.gameObject.getData().getAnimData(nextAnim);

        if(!mAnimal.data.isAmbient)
        {
            if( mAnimal.currentAnimation == "standing")
            {
                mDeadAnimSide = GrUnity.getOppsiteSide(mAnimal.getCameraSide());
                nextAnim =  "standing" + nextAnim + mDeadAnimSide;
                mSpeed = 0.0f;
            }
            else if(mAnimal.currentAnimation == "run" || mAnimal.currentAnimation == "runstart")
            {
                mDeadAnimSide = GrUnity.getOppsiteSide(mAnimal.getCameraSide());
                mDeathStartPosition = mAnimal.position;
                nextAnim = "run" + nextAnim + mDeadAnimSide;
            }
            else if(mAnimal.currentAnimation.ToLower().Contains("attack"))
            {
                nextAnim = "attack" + mDeadAnimSide + nextAnim;
                mSpeed = 0.0f;
                mAnimal.canUpdateBodyRotation = false;
            }
            else
            {
                mDeadAnimSide = GrUnity.getOppsiteSide(mAnimal.getCameraSide());
                nextAnim = "idle" + nextAnim + mDeadAnimSide;
                mSpeed = 0.0f;
            }
        }

        //setting the thingy to 0
        if(Globals.sGameMode == Globals.EGameMode.Stampede && mAnimal.showFriendsName && mAnimal.hoverTextContainer != null)
        {
            UIDeltaBar deltabar = mAnimal.hoverTextContainer.GetComponentInChildren<UIDeltaBar>();
            deltabar.Value = 0.0f;
        }
         // The clip starts in Playing directly; no lead-in clip is used for death.
         mAnimal.playAnimation(nextAnim);
        mAnimationState = eAnimationState.Playing;
        mAnimal.spawnArrow();
    }

    /// <summary>
    /// Removes the knife blood once the clip passes 0.4 s. For a non-ambient animal killed while
    /// running, the body slides along its facing by 2·(2·sigmoid(t)−1), which starts at 0 and
    /// approaches 2 units. For example, t=1 gives y≈0.731 and a slide of about 0.92.
    /// </summary>
    private void updateDeathState(float deltaTime)
    {
        if(mAnimal.gameObject.animClipTime > 0.4f)
        {
            mAnimal.deleteKnifeBlood();
        }

        if( mSpeed > 0.0f && !mAnimal.data.isAmbient)
        {
            float y = 1 / (1 + Mathf.Exp(-mAnimal.gameObject.animClipTime));
            float newTime = (2 * y - 1) * 2;
            Vector3 nextPos = mDeathStartPosition + (newTime * 1.0f * mAnimal.gameObject.getDirection());
            nextPos = Globals.SnapPointToGround(nextPos);
            
            MainGame mainGame = (Main.instance.currentGameMode as MainGame);
            if(mainGame != null && mainGame.getState() != MainGame.eState.ScreenCapture)
            {
                mAnimal.position = nextPos;
            }
        }
    }

    /// <summary>
    /// Cleans up after death and deactivates the animal. With an escape path, it first takes the
    /// animal off the path. In Adventure mode it then restores the HUD and time scale after an
    /// attack path, or releases a destination pen this animal had claimed, and removes the path
    /// points.
    /// </summary>
    private void endDeathState()
    {
        mAnimal.deleteKnifeBlood();
        mAnimal.canUpdateBodyRotation = true;
        
        if(mAnimal.escapePath != null)
        {
            MainGame mainGame = (Main.instance.currentGameMode as MainGame);
            mAnimal.escapePath.removeAnimal(mAnimal);
            if(Globals.sGameMode == Globals.EGameMode.Adventure)
            {
                if(mAnimal.escapePath.mIsAttackPath)
                {
                    mainGame.getGunManager().hideKnifeObject(mainGame.player.isDead);

                    if(!mainGame.player.isDead && mainGame.getState() == MainGame.eState.Running)
                    {
                        mainGame.gameHUD.setVisible(true);
                    }

                    if(Main.instance.playerProfile.currentMission != null)
                    {
                        mainGame.gameTimer.setTimeScaleFactor(Main.instance.playerProfile.currentMission.timeScaleFactor, 0.2f);
                    }
                    else
                    {
                        mainGame.gameTimer.setTimeScaleFactor(1.0f, 0.2f);
                    }
                }
                else if(mAnimal.escapePath.getDestinationPen() != null &&
                    mAnimal.escapePath.getDestinationPen().animal == mAnimal)
                {
                    mAnimal.escapePath.getDestinationPen().animal = null;
                }

                mAnimal.escapePath.removePathPoints();
            }

            if(mainGame.player.attacked && mAnimal.escapePath.mIsAttackPath)
            {
                mainGame.player.attacked = false;
            }

            mAnimal.escapePath = null;
        }
        mAnimal.active = false;
    }

    /// <summary>
    /// Plays the first ALERT clip. Non-ambient animals add a side suffix: with a bow, the side
    /// where the last hit landed; with other guns, the camera side.
    /// </summary>
    private void startAlertState()
    {
        MainGame mainGame = (Main.instance.currentGameMode as MainGame);

        string nextAnim = mAnimal.gameObject.getStateAnimations(mAnimal.getState().ToString())[0];
        mAnimData = mAnimal.gameObject.getData().getAnimData(nextAnim);
        if(!mAnimal.data.isAmbient)
        {
            GrGunData gunData = mainGame.getActiveGun().getData();

            if(gunData.type == GrGunData.eGunType.Bow)
            {
                nextAnim = nextAnim + mAnimal.getHitSide(mainGame.lastHitInfo.point);
            }
            else
            {
                nextAnim = nextAnim + mAnimal.getCameraSide();
            }
        }

        mAnimal.playAnimation(nextAnim);
        mAnimationState = eAnimationState.Playing;
    }

    private void updateAlertState(float deltaTime)
    {
    }

    /// <summary>
    /// Setting isAlerted makes endIdleState keep the animal idling and makes setIdle skip its
    /// escape roll.
    /// </summary>
    private void endAlertState()
    {
        mAnimal.isAlerted = true;
        mAnimal.setState(GrAnimal.eState.IDLE);
    }

    private void startHitState()
    {
        string nextAnim = mAnimal.gameObject.getStateAnimations(mAnimal.getState().ToString())[0];
        mAnimData = mAnimal.gameObject.getData().getAnimData(nextAnim);

        mAnimal.playAnimation(nextAnim);
        mAnimationState = eAnimationState.Playing;
    }

    private void updateHitState(float deltaTime)
    {
    }

    /// <summary>
    /// A BB-gun hit on an animal above 5% health whose data allows aggression sets aggression to
    /// 100. Every hit then triggers an escape with a lead-in clip.
    /// </summary>
    private void endHitState()
    {
        MainGame mainGame = (Main.instance.currentGameMode as MainGame);
        
        GrGun activeGun = mainGame.getActiveGun();
        if( activeGun .getData().type == GrGunData.eGunType.BB && mAnimal.healthPercentage > 0.05 && mAnimal.data.maxAggression > 0) {
            mAnimal.aggression = 100;
        }
        useRunStart = true;
        mAnimal.isRunningBack = false;
        mAnimal.escape();
    }

    /// <summary>
    /// A lead-in clip leaves the phase at Start, which is when update checks whether to enable the
    /// knife. The lunge target is the attack clip's distance from the camera toward the animal,
    /// lowered by 1.67 units, and the animal ends up facing the camera.
    /// </summary>
    private void startAttackState()
    {
        string nextAnim = mAnimal.gameObject.getStateAnimations(mAnimal.getState().ToString())[0];
        checkForStartAnimation(nextAnim);

        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        GrGameCamera gameCamera = GrSingleton<GrCameraManager>.instance.getActive() as GrGameCamera;

        gameCamera.resetAttackStartTime();

        Vector3 directionToAnimal = (mAnimal.position - gameCamera.position);
        directionToAnimal.y = 0.0f;
        directionToAnimal.Normalize();

        GrGameObjectData.AnimData attackAnimData =  mAnimal.gameObject.getData().getAnimData("attack");

        mAttackEndPosition = gameCamera.position + directionToAnimal * attackAnimData.distance + Vector3.down * 1.67f;
        mAttackEndRotation = Quaternion.LookRotation(-directionToAnimal);
        
        mAttackStartPosition = mAnimal.position;
        mAttackStartRotation = mAnimal.rotation;

        mAttackTimer = 0.0f;
    }

    /// <summary>
    /// Keeps the attack border on screen every frame while the attack clip plays.
    /// </summary>
    private void updateAttackState(float deltaTime)
    {
        MainGame mainGame = (Main.instance.currentGameMode as MainGame);
        mainGame.gameHUD.showAttackBorder(true);
    }

    /// <summary>
    /// An attack that runs to its end kills the player and clears the attack HUD.
    /// </summary>
    private void endAttackState()
    {
        MainGame mainGame = (Main.instance.currentGameMode as MainGame);
        mainGame.player.setDead();
        mainGame.getGunManager().hideKnifeObject(mainGame.player.isDead);
        mainGame.gameHUD.showAttackText(false);
        mainGame.gameHUD.showAttackBorder(false);
    }

    /// <summary>
    /// In Adventure mode with a destination pen, the animal plays runstop if that clip has a
    /// positive duration and distance, and idles otherwise. Without a destination pen it is
    /// deactivated. In other modes it is placed at the path end plus offset and deactivated.
    /// </summary>
    private void startEscapeState()
    {
        MainGame mainGame = (Main.instance.currentGameMode as MainGame);

        mAnimal.gameObject.stopAllAnimatons();
        if(mAnimal.escapePath != null)
        {
            mAnimal.escapePath.removeAnimal(mAnimal);
            if(Globals.sGameMode == Globals.EGameMode.Adventure)
            {
                if(mAnimal.escapePath.getDestinationPen() != null)
                {
                    GrGameObjectData.AnimData animData = mAnimal.gameObject.getData().getAnimData("runstop");

                    if(animData.duration > 0.0f && animData.distance > 0.0f)
                    {
                        mAnimData = animData;
                        mAnimal.playAnimation("runstop", 0.01f);

                        mRunStopPosition = mAnimal.position;
                        mRunStopTime = 0.0f;
                    }
                    else
                    {
                        mAnimal.setState(GrAnimal.eState.IDLE);
                    }
                }
                else
                {
                    if(mAnimal.escapePath.mIsAttackPath && mainGame.player.attacked)
                    {
                        mainGame.player.attacked = false;
                    }
                    mAnimal.active = false;
                }
                mAnimal.escapePath.removePathPoints();
            }
            else
            {
                mAnimal.position = mAnimal.escapePath.getPointAtTime(0.999f) + mPathOffset;
                mAnimal.active = false;
            }

            // escapePath is kept only while runstop plays; endEscapeState clears it later.
            if(mAnimal.currentAnimation != "runstop")
            {
                mAnimal.escapePath = null;
            }
        }
    }

    /// <summary>
    /// During runstop, the animal advances linearly at distance/duration. For example, a distance
    /// of 3 over 1.5 s puts it 1 unit along after 0.5 s, and it stops advancing after the duration.
    /// During runstopend it moves at the clip speed.
    /// </summary>
    private void updateEscapeState(float deltaTime)
    {
        if(mAnimal.currentAnimation == "runstop")
        {
            mRunStopTime += deltaTime;
            if(mRunStopTime < mAnimData.duration)
            {
                mAnimal.position = mRunStopPosition + mAnimal.gameObject.getDirection() * mRunStopTime * mAnimData.distance / mAnimData.duration ;
            }
        }
        else if(mAnimal.currentAnimation == "runstopend")
        {
            mAnimal.position = mAnimal.position + mAnimal.gameObject.getDirection() * mAnimData.speed * deltaTime;
        }
    }

    /// <summary>
    /// Adventure animals return to idle after escaping; in every mode the path reference is
    /// dropped.
    /// </summary>
    private void endEscapeState()
    {
        if(Globals.sGameMode == Globals.EGameMode.Adventure)
        {
            mAnimal.setState(GrAnimal.eState.IDLE);
        }

        mAnimal.escapePath = null;
    }

    /// <summary>
    /// Loads the clip's data and plays its lead-in clip in the Start phase if one exists; otherwise
    /// it plays the clip itself in Playing. playNextAnimation later plays mAnimData.name when the
    /// lead-in ends.
    /// </summary>
    private void checkForStartAnimation(string nextAnim)
    {
        mAnimData = mAnimal.gameObject.getData().getAnimData(nextAnim);

        if(!string.IsNullOrEmpty(mAnimData.startAnim))
        {
            mAnimationState = eAnimationState.Start;
            mAnimal.playAnimation(mAnimData.startAnim);
        }
        else
        {
            mAnimationState = eAnimationState.Playing;
            mAnimal.playAnimation(nextAnim);
        }
    }
}
