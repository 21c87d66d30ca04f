/*
 * Represents one spawned animal: its renderers, hit colliders, skeleton points, health, behaviour
 * state and escape path. The constructor caches renderers, colliders and bones. init then places
 * the animal through start, at once or after a hidden delay that update counts down. Each frame
 * update drives the state machine, animation and ground alignment. A shot goes through hit, where
 * checkInnerCollisions, checkHitType and getCurrentPrecision turn the ray into body-part
 * precisions and damage, and then through onAnimalHitDone, which shows feedback and either kills
 * the animal or makes it react. Escapes go from escape to findPath, getNearPaths and runAlongPath,
 * and destroy releases the pen, path, particles, arrows and game object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GrAnimal
{
    /// <summary>
    /// Behaviour states passed to the state machine by setState; Count follows the last real state,
    /// so its value is 11, the number of members before it.
    /// </summary>
    public enum eState
    {
        NONE = 0,
        IDLE,
        WALK,
        RUN,
        JUMP,
        ROTATE,
        ALERT,
        DEAD,
        ATTACK,
        HIT,
        ESCAPED,	
        Count
    }

    /// <summary>
    /// Current state; only setState writes it, and setState also keeps mPrevState and mStateTime in
    /// step.
    /// </summary>
    private GrAnimal.eState mState = eState.NONE;

    private GrAnimal.eState mPrevState = eState.NONE;

    private bool mIsActive = true;

	private GrPen mPen = null;
	private GrGameObject mGameObject = null;
	private GrAnimalData mData = null;
    /// <summary>
    /// Signed so damage can drive it below zero; healthPercentage divides it by mAnimalFullHealth,
    /// so it can also go negative.
    /// </summary>
    private int mHitPoints = 0;
	/// <summary>
	/// Path the animal is running on. Set by escape, and released by destroy, start,
	/// setPositionToPathEndPoint and the ambient branch of escape.
	/// </summary>
	private GrPath mEscapePath = null;
	private GrPath[] mStampedePaths = null;
	private GrAnimalStateMachine mStateMachine = null;
	private bool mIsAlerted = false;
	/// <summary>
	/// Seconds spent in the current state; setState resets it only on a real change and update adds
	/// each frame's deltaTime.
	/// </summary>
	private float mStateTime = 0f;
	private string mCurrentAnimation = string.Empty;
	private Renderer mOrganRenderer = null;
	private bool mColliderVisible = false;
	private bool mIsPrecisionKill = false;
	/// <summary>
	/// Body parts hit by the latest shot, rebuilt by checkHitType on every hit; onAnimalHitDone
	/// records its last entry as the kill precision.
	/// </summary>
	private List<GrMissionManager.ePrecision> mPrecisionList = null;
	/// <summary>
	/// The last-hit fields are written by hit and setLastHitData and read by spawnArrow and
	/// onAnimalHitDone to place arrows and blood.
	/// </summary>
	private Vector3 mLastHitCameraPosition = Vector3.zero;
	private Vector3 mLastHitPosition = Vector3.zero;
	private Vector3 mLastHitInitalPosition = Vector3.zero;
	private Quaternion mLastHitNormal = Quaternion.identity;
	private Collider mLastHitCollider = null;
	/// <summary>
	/// Fade progress for hideGameObject: 0 means the fade has not started, the first call moves it
	/// to -1, and each later call raises it.
	/// </summary>
	private float mDelayToRemoveAnimal = 0;
	private Shader mHideObjects = null;
	/// <summary>
	/// Set once the fade shader has been put on the renderers, so the swap happens only once per
	/// animal.
	/// </summary>
	private bool mShaderReplaced = false;
	public bool mCanUpdateBodyRotation = true;

	private GameObject mRoot = null;
	private GameObject mEye = null;
	private GameObject mNeck = null;
	/// <summary>
	/// Either "front" or "back", set by findPath; escape reverses the facing vector when it is
	/// "back".
	/// </summary>
	private string mPathSide = "front";
	
	/// <summary>
	/// Denominator for the health ratios. It starts from the data's hit points, is scaled by
	/// setHealthMultiplier and is reset by start.
	/// </summary>
	private uint mAnimalFullHealth = 1;
	private bool mShowFriendsName = false;
	private string mFriendName = string.Empty;
	private bool mIsRunningBack = false;
	private bool mIsSpooked = false;
	
	private GameObject mHoverTextContainer;

	private float mSqrDistanceFromCamera = 0f;
	
	/// <summary>
	/// Seconds the animal stays hidden after init; update counts it down and calls start when it
	/// runs out.
	/// </summary>
	private float mShowTimer = 0.0f;
	/// <summary>
	/// Name of a scene object whose position and forward direction start uses for placement; when
	/// it is null, start picks a spot in the pen.
	/// </summary>
	private string mLocator = null;
	private List<SubCollider> mColliders = null;
	
	private GameObject mFrontFoot = null;
	private GameObject mBackFoot = null;
	
	private GrGameObject mFrontWaterParticle = null;
	private GrGameObject mBackWaterParticle = null;
	
	private Projector mShadowLight = null;
	
	private Vector3 mDeadPosition = Vector3.zero;
	private Quaternion mDeadRotation = Quaternion.identity;
	
	private List<GrArrow> mArrowList = null;
	
	/// <summary>
	/// Chance out of 100 that canAttack lets the animal attack; the constructor scales it up on
	/// night levels.
	/// </summary>
	private uint mAggression = 0;
	
	/// <summary>
	/// Score of the last Stampede kill, computed by calculateScore and shown on the score card in
	/// onAnimalHitDone.
	/// </summary>
	private int mKillScore = 0;
	
	private bool mShowKnifeBlood = false;
	
	/// <summary>
	/// Up to three neck blood streams from knife attacks; spawnKnifeBlood kills the animal on the
	/// call after the third.
	/// </summary>
	private List<GrGameObject> mKnifeBloodParticles = new List<GrGameObject>();
	
	private Renderer[] mRenderers = null;
	
	/// <summary>
	/// Builds the animal around an existing game object. Full health and aggression come from the
	/// data, and renderers, colliders and bone objects are looked up once here.
	/// </summary>
	public GrAnimal(GrGameObject gameObject, GrAnimalData data)
	{
		mGameObject = gameObject;
		mData = data;
		
		mAnimalFullHealth = mData.hitPoints;
		mHitPoints = (int)mAnimalFullHealth;
		mStateMachine = new GrAnimalStateMachine(this);
		mPrecisionList = new List<GrMissionManager.ePrecision>();
		mIsActive = true;
		
		mDelayToRemoveAnimal = 0;
		mShaderReplaced = false;
		
		mHideObjects = Shader.Find("GI/HideObjects");

		mAggression = mData.aggression;
		// On night levels aggression is multiplied by a setting and truncated, e.g. 40 with a
		// multiplier of 1.5 becomes 60.
		GrLevelData levelData = GrSingleton<GrLevelManager>.instance.getCurrentLevelData();
		if (levelData.isNightLevel)
		{
			mAggression = (uint)(mData.aggression*Main.instance.settings.getFloat("attack_night_mul").value);	
		}
		
		// Renderers whose name contains "organ" are kept apart as the inner-organ mesh and never
		// get the override material; if several match, the last one wins.
		mRenderers = mGameObject.gameObject.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < mRenderers.Length; ++i)
        {
			if (mRenderers[i].name.ToLower().Contains("organ"))
				mOrganRenderer = mRenderers[i];
			else if (!string.IsNullOrEmpty(mData.overrideMaterial))
			{
				Material mat = Resources.Load(mData.overrideMaterial) as Material;
				GrDebug.assert(mat != null, string.Format("Cannot find material of animal {0}", mData.name));
				mRenderers[i].material = mat;
			}
			
        }
		// cacheColliders must run before setCollision, because setCollision loops over the list it
		// builds; organ meshes and colliders start hidden and disabled.
		cacheColliders();
		setCollision(false);
		setInnerOrganVisibility(false);
		mColliderVisible = false;
		// Bone lookups by exact child name. Ambient animals use the head as their eye point and
		// get no feet, so generateWaterParticle and update never place water particles for them.
		mRoot = GrUnity.findChildRecursively(mGameObject.gameObject, "ERoot_M");
		mNeck = GrUnity.findChildRecursively(mGameObject.gameObject, "ENeck_M");
		if (mData.isAmbient)
			mEye = GrUnity.findChildRecursively(mGameObject.gameObject, "EHead_M");
		else
		{
			mEye = GrUnity.findChildRecursively(mGameObject.gameObject, "EEye");
			mBackFoot = GrUnity.findChildRecursively(mGameObject.gameObject, "EbackFoot_L");
			mFrontFoot = GrUnity.findChildRecursively(mGameObject.gameObject, "EfrontFoot_L");
			
			// Rigs without the back-foot bone fall back to the left ankle for the back water
			// particle.
			if( mBackFoot == null )
			{
				mBackFoot = GrUnity.findChildRecursively(mGameObject.gameObject, "EAnkle_L");
			}
			
		}
		
		mArrowList = new List<GrArrow>();
	}
	
	~GrAnimal()
	{
	}
	
	/// <summary>
	/// Puts the blood look on every non-particle renderer, but only in the Normal or Infrared
	/// render state. Infrared sets a shader float and keeps the current shader, Normal swaps in the
	/// manager's blood shader, and both then get the blood texture.
	/// </summary>
	public void applyBloodOverlay()
	{
		MainGame mainGame = Main.instance.currentGameMode as MainGame;
        if (mainGame != null)
        {
			if (mainGame.shaderManager.getState() == GrInGameShaderManager.eRenderState.Normal
				|| mainGame.shaderManager.getState() == GrInGameShaderManager.eRenderState.Infrared)
			{
				for (int i = 0; i < mRenderers.Length; ++i)
		        {
					if (mRenderers[i].gameObject.particleEmitter != null)
						continue;
					
					if (mainGame.shaderManager.getState() == GrInGameShaderManager.eRenderState.Infrared)
						mRenderers[i].material.SetFloat("_bloodOverlay", 1.0f);
					else
						mRenderers[i].material.shader = mainGame.animalManager.bloodOverlayShader;
					
					mRenderers[i].material.SetTexture("_BloodTex", mainGame.animalManager.bloodTexture);
		        }
			}
        }
	}
	
	/// <summary>
	/// Fades the animal out over repeated calls. The first call in the Normal state only swaps
	/// shaders, while later calls push "totalTime" and "Xray" to every renderer. Progress starts at
	/// -1 and rises by a third of Time.deltaTime per call, so at 60 fps it passes 0.35 after about
	/// 4 seconds.
	/// </summary>
	public void hideGameObject(float deltaTime)
	{
		if(  mDelayToRemoveAnimal == 0.0f )
		{
			mDelayToRemoveAnimal = -1;
		}
		
		MainGame mainGame = Main.instance.currentGameMode as MainGame;
		if (!mShaderReplaced && mainGame.shaderManager.getState() == GrInGameShaderManager.eRenderState.Normal)
		{
			for (int i = 0; i < mRenderers.Length; ++i)
	        {
				if (mRenderers[i].gameObject.particleEmitter != null)
					continue;
				mRenderers[i].material.shader = mHideObjects;
	        }
			
			mShaderReplaced = true;
		}
		else
		{
			// In the Infrared state the shader swap and the first uniform update happen in the
			// same call.
			if (!mShaderReplaced && mainGame.shaderManager.getState() == GrInGameShaderManager.eRenderState.Infrared)
			{
				for (int i = 0; i < mRenderers.Length; ++i)
		        {
					if (mRenderers[i].gameObject.particleEmitter != null)
						continue;
					mRenderers[i].material.shader = mainGame.animalManager.hideInfraredObjectShader;
		        }
				
				mShaderReplaced = true;
			}
			
			for (int i = 0; i < mRenderers.Length; ++i)
	        {
				mRenderers[i].material.SetFloat("totalTime", mDelayToRemoveAnimal);
				
				if (mainGame.shaderManager.getState() != GrInGameShaderManager.eRenderState.Normal)
					mRenderers[i].material.SetFloat("Xray", 1.0f);
				else	
					mRenderers[i].material.SetFloat("Xray", 0f);
			}
			
			// After passing 0.35 the object is detached from its parent on each further call.
			if( mDelayToRemoveAnimal > 0.35f )
			{
				mGameObject.setTransformParent(null);
			}		
		}
		
		mDelayToRemoveAnimal += Time.deltaTime / 3f;
	}
	
	public bool isSpooked
	{
		get { return mIsSpooked; }
		set { mIsSpooked = value;}
	}
	
	public Renderer[] renderers
	{
		get { return mRenderers; }
	}
	
	public GrAnimalData data
	{
		get { return mData; }
	}
	
	/// <summary>
	/// Enables or disables every cached collider. When enabling outside X-ray, heart, lung and
	/// brain colliders are skipped, so organs can only be hit while X-ray is on; disabling always
	/// covers every collider.
	/// </summary>
	public void setCollision(bool value)
	{
		MainGame mainGame = Main.instance.currentGameMode as MainGame;
		bool isXrayOn = (mainGame != null && mainGame.shaderManager.getState() == GrInGameShaderManager.eRenderState.XRay);
		foreach (SubCollider sc in mColliders)
		{
			if (!isXrayOn && value && 
				(sc.mPrecision == GrMissionManager.ePrecision.Heart || 
					sc.mPrecision == GrMissionManager.ePrecision.Lung || 
					sc.mPrecision == GrMissionManager.ePrecision.Brain))
			{
				continue;
			}
			else
				sc.mCollider.enabled = value;
		}
	}
	
	public void toggleShadow(bool enableShadow)
	{
	}
	
	/// <summary>
	/// Health ratio after a possible hit, clamped to 0..1; e.g. 100 of 100 hit points and 30 damage
	/// gives 0.7, while 150 damage gives 0.
	/// </summary>
	public float getHealthPercentageTakingDamage(int damage)
	{
		return Mathf.Clamp((mHitPoints-damage)/(float)mAnimalFullHealth,0f,1f);
	}
	
	public float healthPercentage
	{
		// Not clamped; callers treat 0.05 or less as dead.
		get { return mHitPoints / (float)mAnimalFullHealth; }
	}

	public bool active
	{
		get { return mIsActive; }
		set { mIsActive = value; }
	}

	public float escapeTime
	{
		get { return mStateMachine.escapeTime; }
	}

	public GrPen pen
	{
		get { return mPen;  }
		set { mPen = value; }
	}

	public string name
	{
		get { return mData.name; }
	}

	public bool showFriendsName
	{
		get { return mShowFriendsName; }
		set { mShowFriendsName = value; }
	}
	
	public string friendName
	{
		get { return mFriendName; }
		set { mFriendName = value; }
	}
	
	public string family
	{
		get { return mData.family; }
	}

	public bool ColliderVisible
	{
		get { return mColliderVisible;  }
		set { mColliderVisible = value; }
	}

	public int getId()
	{
		return mGameObject.getId();
	}

	public float currentDelayTime
	{
		get { return mDelayToRemoveAnimal; }
	}

	/// <summary>
	/// Tears the animal down: colliders, pen link, escape path, water particles, bone references,
	/// precision list, game object, arrows and hover text. Each reference is nulled so a second
	/// call skips what is already gone.
	/// </summary>
	public void destroy()
	{
		if(mColliders!= null)
		{
			while( mColliders.Count > 0 )
			{
				mColliders[0].destroy();
				mColliders.RemoveAt(0);
			}
		
			mColliders.Clear();
		}
		
		if (mPen != null)
		{
			// Clears the pen's link only while the pen still points at this animal, so an animal
			// that has since taken the pen keeps it.
			if (mPen.animal == this)
				mPen.animal = null;
			mPen = null;
		}
		
		if (mEscapePath != null)
		{
			// Ensure animal removed from path.
			mEscapePath.removePathPoints();
			mEscapePath.removeAnimal(this);

			mEscapePath = null;
		}
		
		if(mBackWaterParticle != null )
		{
			mBackWaterParticle.destroy();
			mBackWaterParticle = null;
		}
		
		if(mFrontWaterParticle != null )
		{
			mFrontWaterParticle.destroy();
			mFrontWaterParticle = null;
		}
		
		mFrontFoot = null;
		mBackFoot  = null;
			
		mRoot = null;
		mEye = null;

		mStampedePaths = null;
		
		if(mPrecisionList != null )
		{
			mPrecisionList.Clear();
			mPrecisionList = null;
		}
		
		if(mGameObject != null )
		{
			mGameObject.destroy();
			mGameObject = null;
		}
		
		if(mArrowList != null)
		{
			foreach (GrArrow arrow in mArrowList)
			{
				arrow.destroy();
			}
			
			mArrowList.Clear();
			mArrowList = null;
		}
		
		deleteHoverText();
	}

	public GrAnimal.eState getState()
	{
		return mState;
	}
	
	/// <summary>
	/// Sets enabled to visible on each renderer, the organ renderer included; an empty or missing
	/// array does nothing.
	/// </summary>
	public void setVisible(bool visible,bool isXrayOn)
	{
		if (mRenderers != null && mRenderers.Length > 0)
		{
			foreach (Renderer r in mRenderers)
			{
				if (visible && isXrayOn && r.gameObject.name.ToLower().Contains("organ"))
				{
					r.enabled = visible;
				}
				else
				{
					r.enabled = visible;					
				}
			}
		}
	}

	public GrAnimal.eState getPreviousState()
	{
		return mPrevState;
	}

	/// <summary>
	/// Jumps to the end of the escape path, aligns to the ground, releases the path and returns to
	/// idle; mEscapePath must be set before the call.
	/// </summary>
	public void setPositionToPathEndPoint()
	{
		Vector3 position = mEscapePath.getEndPoint();
		mGameObject.setPosition(position);
		updateBodyRotation();
		mEscapePath.removePathPoints();
		mEscapePath.removeAnimal(this);
		mEscapePath = null;
		mStateMachine.setIdle();
	}
	
	public void enableShadow(bool enable)
	{
		if( mShadowLight != null )
		{
			if(mShadowLight.enabled != enable)
			{
				mShadowLight.enabled = enable;
			}
		}
	}
	
	/// <summary>
	/// Resets mStateTime only when the state really changes. Repeating the current state makes
	/// mPrevState equal to it: from RUN with previous IDLE, setState(RUN) leaves both at RUN. The
	/// state machine is told about every call, repeated ones too.
	/// </summary>
	public void setState(GrAnimal.eState state)
	{
        if (mState != state)
        {
			mStateTime = 0.0f;
        }		


        if (mPrevState != state)
        {
            mPrevState = mState;
        }

        mState = state;

        mStateMachine.setNewState(mState);
	}

	public UnityEngine.Vector3 position
	{
		get { 
			return  mGameObject.getPosition();
		}
		set	{ 
			mGameObject.setPosition(value); 
		}
	}

    /// <summary>
    /// Handles one ray hit. It registers the hit, collects the colliders along the ray, turns them
    /// into precisions, computes damage and applies mission-specific kill handling. Dead animals
    /// ignore hits, and penetrationCount goes up once for each animal the bullet enters.
    /// </summary>
    public void hit(RaycastHit info, GrGun gun, Ray ray)
    {
        if (mState == eState.DEAD)
            return;

        gun.penetrationCount++;
        
        MainGame game = Main.instance.currentGameMode as MainGame;
        game.animalManager.addHitAnimal(this);

        setLastHitData(info);

        mLastHitCameraPosition = UnityEngine.Camera.main.transform.position;
        string[] colliders = null;
        // May call hit on another animal further along the ray, which raises gun.penetrationCount
        // again before this method goes on.
        checkInnerCollisions(info, ray, out colliders, gun, gun.penetrationCount);
        checkHitType(info, colliders, mPrecisionList);

		GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
		
		GrMissionManager.ePrecision precision = getCurrentPrecision(currentMission, mPrecisionList);



        // Damage is looked up by the lower-case name of the chosen precision, then scaled by the
        // body-part multiplier.
        int damage = gun.currentUpgrade.getDamage(precision.ToString().ToLower());
		
		int multiplier = GrSingleton<GrAnimalFactory>.instance.bodyPartTable.getBodyPartMultiplier(precision);
		
		// Example: base 20, damage boost 1.5 gives 30; a hit beyond the gun's range halves it with
		// integer division to 15; a multiplier of 3 gives a total of 45.
		if (currentMission != null)
		{
			damage = (int)(damage * currentMission.damageBoost);
		}
		
		if( Vector3.Distance(info.point,gun.getPosition()) > gun.currentUpgrade.range )
		{
			damage = (int)(damage / 2);
		}
		
		int totalDamage = multiplier*damage;
		
		GrSingleton<GrConsole>.instance.addMessage(GrConsole.eType.Io, string.Format(
			"actual gun damage :{0}  current gun damage :{1}  multiplier :{2}  totalDamage {3} \n",
			gun.currentUpgrade.getDamage(precision.ToString().ToLower()),damage,
			multiplier,totalDamage));
		
		
		
		GrSingleton<GrConsole>.instance.addMessage(GrConsole.eType.Io, string.Format(
			"Animal Health before hit :{0} Animal Health after hit :{1}",
			mHitPoints, mHitPoints - totalDamage));
		
        mHitPoints -= totalDamage;

        // if animal is hit with a tutorial weapon kill him instantly...
        if (Globals.sGameMode == Globals.EGameMode.Tutorial)
        {
            mHitPoints = 0;
        }

        // Without a mission, the bullet camera is requested only for near-lethal hits in Adventure
        // mode.
        if (currentMission == null)
        {
            if (healthPercentage <= 0.05f && Globals.sGameMode == Globals.EGameMode.Adventure)
            {
                game.isBulletCamHit = true;
            }
        }
        else
        {
            // Whether this shot met the mission's precision requirement; onAnimalHitDone uses it
            // for the hint text and Stampede for scoring.
            mIsPrecisionKill = currentMission.isPrecisionHit(mPrecisionList);
            if (healthPercentage <= 0.05f)
            {
                currentMission.addKill(this);
            }
            switch (currentMission.missionType)
            {
                // Both branches score the kill; the second also clears idle animals when this kill
                // is the one that reaches the wave's target score.
                case GrMissionManager.eMissionType.Stampede:
                    {
                        if (healthPercentage <= 0.05f)
                        {
                            if (game.player.waveShootingScore >= (long)currentMission.currentWaveData.pointsToComplete)
                            {
                                /* This means in this wave you cannot shoot anymore animals. */
                                calculateScore(currentMission);
                            }
                            else
                            {
                                calculateScore(currentMission);
                                if (game.player.waveShootingScore >= (long)currentMission.currentWaveData.pointsToComplete)
                                {
                                    game.animalManager.deleteIdleAnimals();
                                }
                            }
                        }
                        break;
                    }
                case GrMissionManager.eMissionType.FreeHunt:
                    if (healthPercentage <= 0.05f)
                        game.isBulletCamHit = true;
                    break;
                default:
                    {
                        // A running tutorial takes priority: a hit on its required body part, or
                        // on any part when the tutorial accepts AnyWhere, triggers the bullet
                        // camera and hides the reticle even if the animal survives.
                        GrTutorial tutorial = GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
                        if (tutorial != null)
                        {
                            GrMissionManager.ePrecision tutorialPrecision = tutorial.precision;

                            if (tutorialPrecision == GrMissionManager.ePrecision.AnyWhere || mPrecisionList.Contains(tutorialPrecision))
                            {
                                game.isBulletCamHit = true;

                                tutorial.HideReticle = true;
                                tutorial.showReticle(false, string.Empty);
                            }

                        }
                        else if (healthPercentage <= 0.05f && currentMission.isTargetAnimal(name))
                        {
                            // Lethal hits on target animals get the bullet camera only for
                            // precision kills or shots that went through more than one animal.
                            if (mIsPrecisionKill || gun.penetrationCount > 1)
                            {
                                game.isBulletCamHit = true;
                            }
                        }
                        break;
                    }
            }
        }//end normal missions.
    }//end hit function

	/// <summary>
	/// Scores a Stampede kill as body-part score times friend bonus (x2 when the friend name is
	/// shown) times the precision streak times the HUD combo; e.g. 10 × 2 × 3 × 2 = 120. It does
	/// nothing outside Stampede mode.
	/// </summary>
	public void calculateScore(GrInGameMission currentMission)
	{
		GrMissionManager.ePrecision precision = getCurrentPrecision(currentMission, mPrecisionList);
		MainGame game = Main.instance.currentGameMode as MainGame;
		if (Globals.sGameMode == Globals.EGameMode.Stampede)
		{

			int bodyPartScore = GrSingleton<GrAnimalFactory>.instance.bodyPartTable.getScore(precision);
			int friendMultiplier = 1;
			if (showFriendsName)
				friendMultiplier = 2;
			// The streak count is updated with this precision before it is read, so the current
			// kill counts toward its own multiplier.
			currentMission.calculateStreakCount(precision);
			int streakMultiplier = currentMission.serialPrecisionKillCount;
			int serialKillMultiplier = game.gameHUD.getComboMultipler(currentMission);		
			
			mKillScore = bodyPartScore * friendMultiplier * streakMultiplier * serialKillMultiplier;
			
			String logMessage = String.Format(" basic {0:2}, Friend x{1:2}, streak({2:8}={3:8}) x{4:2}, combo(serial Kills = {5:2}) x{6:2}, Total = {7:4}",
					bodyPartScore.ToString(), friendMultiplier.ToString(),
					currentMission.previousPrecision.ToString(), precision.ToString(),
					streakMultiplier.ToString(),
					currentMission.serialKillCount.ToString(),
					serialKillMultiplier.ToString(),
					mKillScore.ToString());
			
			// The total goes to the player's stampede score and is also kept in mKillScore for the
			// score card.
			game.player.addStampedeShootingScore(mKillScore);
			GrDebug.log(logMessage);
		}
	}
	
	/// <summary>
	/// Runs after hit to show the result: blood particles, the hit record, score cards or status
	/// text, and then either kill or the hit reaction. It relies on mPrecisionList and mKillScore
	/// from the same shot.
	/// </summary>
	public void onAnimalHitDone(RaycastHit info, Vector3 hitPoint, GrGun gun)
	{
		string weaponName = gun.getData().name;
        MainGame game = Main.instance.currentGameMode as MainGame;
		game.showParticles(mLastHitPosition, "Blood_Split", mLastHitNormal);
		GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
		
		GrMissionManager.ePrecision precision = getCurrentPrecision(currentMission, mPrecisionList);
		string shotName = GrSingleton<GrAnimalFactory>.instance.bodyPartTable.getShotName(precision);
		game.player.addHit(mData.family, mData.name, precision, weaponName);

			if (currentMission != null && !mData.isAmbient)
			{
                if (currentMission.missionType == GrMissionManager.eMissionType.Stampede)
                {
					if (data.isAmbient)
						shotName = string.Empty;
					
                    // A lethal Stampede hit shows the kill score, combo and streak; a non-lethal
                    // one breaks the serial-kill chain and shows a zero card.
                    if (healthPercentage <= 0.05f)
                    {
                        int streak = currentMission.serialPrecisionKillCount;
                        int combo = game.gameHUD.getComboMultipler(currentMission);
						
						game.gameHUD.increaseScoreCardsFadeMultiplier(3);
						
						GrScoreCard scoreCard = game.showStatusMessage(mKillScore, shotName, GrScoreCard.eType.None);
						// Places the score card a fixed offset above the hit point and slightly
						// toward the negative x and z axes.
						scoreCard.setWorldPosition(hitPoint + new Vector3(-0.1f, 1f, -0.8f));
						scoreCard.setCombo(combo);
						scoreCard.setFadeTime(Main.instance.settings.getFloat("kill_text_fadetime").value);
                        if (streak > 1)
                        {
                            scoreCard.setStatus(string.Format("{0} {1} Streak!", streak, shotName));
							scoreCard.setStatusColor(Color.yellow);
                        }
                    }
                    else
                    {
						currentMission.resetSerialKill();
						GrScoreCard scoreCard2 = game.showStatusMessage(0, shotName, GrScoreCard.eType.None);
						scoreCard2.setCombo(0);
                    }
					
					game.gameHUD.resetComboTimer();
					game.gameHUD.setComboTimer(currentMission);
                }
                else 
				{
                    // Target animals hit without the required precision get a localized hint
                    // naming the kill type the mission wants.
                    if (!mIsPrecisionKill && !GrSingleton<GrTutorialManager>.instance.active && currentMission.isTargetAnimal(name))
                    {
                        string suggestedKillType = GrSingleton<GrAnimalFactory>.instance.bodyPartTable.getShotName(currentMission.killType);
                        shotName += "\n" + string.Format(GrUtils.getLocalizedString("core:hover_needed"), suggestedKillType);
                    }
                    game.showStatusMessage(0, shotName, GrScoreCard.eType.None);
                }
				// Stored so the next call to calculateStreakCount can compare against this shot.
				currentMission.previousPrecision = precision;
			}
			else if (!mData.isAmbient)
			{
				game.showStatusMessage(0, shotName, GrScoreCard.eType.None);
			}

        // At or below 5% health the animal dies and the kill is recorded with the last precision
        // in the list.
        if (healthPercentage <= 0.05f)
        {
            kill();
			GrMissionManager.ePrecision precisionHit = mPrecisionList[mPrecisionList.Count - 1];
			game.player.addKill(mData.family, mData.name, precisionHit,weaponName);
        }
        else
        {
            // Running or escaped animals are not knocked into HIT. They finish their escape once
            // escapeTime is past 0.85 or they are inside the destination pen; otherwise they only
            // play a hit sound. Attacking animals keep attacking.
            if (mState == GrAnimal.eState.RUN || mState == GrAnimal.eState.ESCAPED)
            {
                if (mEscapePath != null && mEscapePath.getDestinationPen() != null)
                {                     
                    if(mStateMachine.escapeTime > 0.85f || mEscapePath.getDestinationPen().containsPoint(mGameObject.getPosition()))
                    {
                        setState(eState.ESCAPED);
                        mStateMachine.useRunStart = false;
                        mIsRunningBack = false;
                        escape();
                    }
                }
                if(mGameObject.animEventSoundThemePlayer)
                {
                    mGameObject.animEventSoundThemePlayer.PlaySoundEvent("HitRunning");
                }
            }
            else if (mState != eState.ATTACK)
            {
                setState(eState.HIT);
            }
        }
	}
	
	public float stateTime
	{
		get { return mStateTime; }
	}
	
	public void setAnimationSpeed(float speed)
	{
		mGameObject.setAnimationSpeed(speed);
	}
	
	public GrAnimalStateMachine stateMachine
	{
		get { return mStateMachine; }
	}
	
	public GrPath escapePath
	{
		get { return mEscapePath; }
		set { mEscapePath = value; }
	}
	
	public GameObject hoverTextContainer
	{
		get { return mHoverTextContainer; }
		set { mHoverTextContainer = value; }
	}
	
	public void deleteHoverText()
	{
		if (mHoverTextContainer != null)
		{
			if (Globals.sGameMode == Globals.EGameMode.Stampede)
			{
				Stampede stampede = (Main.instance.currentGameMode as Stampede);
				stampede.deleteHoverText(mHoverTextContainer);
				mHoverTextContainer = null;
			}
		}
	}
	
	public bool isAlerted
	{
		get { return mIsAlerted; }
		set { mIsAlerted = value; }
	}
	
	public GrPath[] stampedePaths
	{
		get { return mStampedePaths; }
		set { mStampedePaths = value; }
	}

	public GrGameObject gameObject
	{
		get { return mGameObject; }
	}

	/// <summary>
	/// Per-frame tick. While the show timer is running nothing else updates. Otherwise the state
	/// machine, game object and state time advance, the next animation is queued when one ends, the
	/// body is aligned to the ground and water particles follow the feet.
	/// </summary>
	public void update(float deltaTime)
	{
		// just passthrough if hidden
		if (mShowTimer > 0.0f)
		{
			mShowTimer -= deltaTime;
			if (mShowTimer > 0.0f)
				return;
			// Runs once, on the frame the timer reaches zero; e.g. a 2-second timer at 60 fps
			// keeps the animal hidden for about 120 frames.
			mGameObject.gameObject.SetActiveRecursively(true);
			start();
		}
		
		mStateMachine.update(deltaTime);

		mGameObject.update(deltaTime);
		mStateTime += deltaTime;

		if (mGameObject.isAnimationFinished())
		{
			mGameObject.resetAnimationState();
			mStateMachine.playNextAnimation();
		}
		
		
		if (mCanUpdateBodyRotation)
		{
			updateBodyRotation();
		}
		
		// Water particles stay where they were created on low-generation platforms.
		if( !GrSingleton<GrPlatform>.instance.isLowGeneration() )
		{
			if( mFrontWaterParticle != null && mFrontFoot != null)
			{
				mFrontWaterParticle.setPosition(mFrontFoot.transform.position);
				mFrontWaterParticle.setRotation(mFrontFoot.transform.rotation);
			}
			
			if( mBackWaterParticle != null && mBackFoot != null)
			{
				mBackWaterParticle.setPosition(mBackFoot.transform.position);
				mBackWaterParticle.setRotation(mBackFoot.transform.rotation);
			}
		}
	}
	
	/// <summary>
	/// Each knife hit adds one blood stream at the neck, placed from a three-entry offset table
	/// indexed by the current count (0, 1, 2). The call after the third stream kills the animal as
	/// a knife kill, if it is not already dead.
	/// </summary>
	public void spawnKnifeBlood(string attackAnim)
	{
		if(mKnifeBloodParticles.Count < 3)
		{
			GrGameObject particle = GrSingleton<GrGameObjectFactory>.instance.createGameObject("Blood_Stream");
			
			// Position
			particle.setTransformParent(mNeck.transform);
			
			// Attack animations containing "left" use the same three offsets in reverse order, so
			// the streams build up from the other side.
			if(attackAnim.Contains("left"))
			{
				Vector3[] bloodOffsets = { new Vector3(0.073797f, -0.0622f, 0.2956f), new Vector3(0.018007f, -0.07922f, 0.3096f), new Vector3(-0.03467f, -0.0875f, 0.3188f) };
				particle.setLocalPosition(bloodOffsets[mKnifeBloodParticles.Count]);
			}
			else
			{
				Vector3[] bloodOffsets = { new Vector3(-0.03467f, -0.0875f, 0.3188f), new Vector3(0.018007f, -0.07922f, 0.3096f), new Vector3(0.073797f, -0.0622f, 0.2956f) };
				particle.setLocalPosition(bloodOffsets[mKnifeBloodParticles.Count]);		
			}
			
			mKnifeBloodParticles.Add(particle);
		}
		else
		{
			if(mState != GrAnimal.eState.DEAD)
			{
				applyBloodOverlay();
				kill();
				MainGame mainGame = Main.instance.currentGameMode as MainGame;			
				mainGame.player.addKill(mData.family, mData.name, GrMissionManager.ePrecision.AnyWhere,"Knife");
				GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
				if (currentMission != null)
				{
					// A knife kill only counts as a precision kill when the mission accepts any
					// body part.
					if (currentMission.killType == GrMissionManager.ePrecision.AnyWhere)
						mIsPrecisionKill = true;
					Main.instance.playerProfile.currentMission.addKill(this);
				}
				GrSingleton<GrMeritsManager>.instance.updatePlayerMerit(this, GrMeritsManager.MeritType.KillCount,null,null,null);
			}
		}
	}
	
	public void deleteKnifeBlood()
	{
		// Destroys every stream and empties the list, so spawnKnifeBlood starts again from the
		// first offset.
		foreach (GrGameObject child in mKnifeBloodParticles)
		{
			child.destroy();
		}
		
		mKnifeBloodParticles.Clear();
	}
	
	public bool precisionKill
	{
		get { return mIsPrecisionKill; }
	}

	public UnityEngine.Quaternion rotation
	{
		get { return mGameObject.getRotation(); }
		set { mGameObject.setRotation(value); }
	}

	public string currentAnimation
	{
		get { return mCurrentAnimation; }
	}
	
	public string pathSide
	{
		get { return mPathSide; }
	}
	
	public Vector3 lastHitInitalPosition
	{
		get { return mLastHitInitalPosition; }
	}
	
	public Vector3 lastHitPosition
	{
		get { return mLastHitPosition; }
	}
	
	public Collider lastHitCollider
	{
		get{ return mLastHitCollider; }
	}
	
	public Quaternion lastHitNormal
	{
		get{ return mLastHitNormal; }
	}

	public void playAnimation(string anim)
	{
		playAnimation(anim, 0.3f);
	}

	/// <summary>
	/// Empty or null names are ignored and leave currentAnimation unchanged; the one-argument
	/// overload blends over 0.3 seconds.
	/// </summary>
	public void playAnimation(string anim, float time)
	{
		if (anim != string.Empty && anim != null)
		{
			mGameObject.playAnimation(anim, time);
			mCurrentAnimation = anim;
		}
	}

	public void stopAnimation()
	{
		// Remembers the playing animation before stopping everything.
		mCurrentAnimation = mGameObject.getCurrentAnimation();
		mGameObject.stopAllAnimatons(); 
	}
	
	public void restoreAnimation()
	{
		mGameObject.restoreAnimation();
	}
	
	public void pauseAnimation()
	{
		mGameObject.pauseAnimation();
	}

	public List<GrMissionManager.ePrecision> precisionList
	{
		get { return mPrecisionList; }
	}

	public GameObject eyeObj
	{
	    get { return mEye; }
	}

    public GameObject rootObj
    {
        get { return mRoot; }
    }

    /// <summary>
    /// Rotates the facing 90° about the vertical axis to get the animal's right-hand direction and
    /// uses it as the normal of a plane through the animal. Points on its positive side are
    /// "right", all others "left".
    /// </summary>
    public string getHitSide(Vector3 hitPoint)
    {
        Quaternion rotation = Quaternion.Euler(0.0f,90.0f,0.0f);
        Vector3 dirP = mGameObject.getDirection();
        dirP = rotation*dirP;
        
        Plane pLeftSide = new Plane(dirP,position);
        if (pLeftSide.GetSide(hitPoint))
             return "right";
        
        return "left";
    }

    public bool isRunningBack
    {
        get{ return mIsRunningBack;}
		set { mIsRunningBack = value; }
    }

	public bool canUpdateBodyRotation
	{
		get { return mCanUpdateBodyRotation; }
		set { mCanUpdateBodyRotation = value; }
	}

	public float sqrDistanceFromCamera
	{
		get { return mSqrDistanceFromCamera; }
		set { mSqrDistanceFromCamera = value; }
	}

    /// <summary>
    /// Same plane test as getHitSide, applied to the active camera's position; the active camera
    /// must be a GrGameCamera.
    /// </summary>
    public string getCameraSide()
    {
        GrGameCamera camera = (GrGameCamera)GrSingleton<GrCameraManager>.instance.getActive();
        Quaternion rotation = Quaternion.Euler(0.0f, 90.0f, 0.0f);
		Vector3 dirP = mGameObject.getDirection();
		dirP = rotation * dirP;

		Plane pLeftSide = new Plane(dirP, position);
		Vector3 cameraPos = camera.getTransform().position;
		if (pLeftSide.GetSide(cameraPos))
		    return "right";
        
		return "left";
    }

	/// <summary>
	/// A positive showTimer hides the object and leaves start to update; zero or less starts at
	/// once.
	/// </summary>
	public void init(string locator, float showTimer)
	{
		mLocator = locator;
		mShowTimer = showTimer;
			
		if (mShowTimer > 0.0f)
		{
			mGameObject.gameObject.SetActiveRecursively(false);
		}
		else
		{
			start();
		}
	}
	
    /// <summary>
    /// No locator, so start places the animal at a random spot in its pen (outside Stampede).
    /// </summary>
    public void init()
    {
        init(null, 0f);	
	}
	
	/// <summary>
	/// Probes from one unit above each foot against the given water colliders. An unchanged point
	/// is treated as no water under the foot and destroys that foot's particle; otherwise a
	/// particle is created once and then moved by update.
	/// </summary>
	public void generateWaterParticle(List<Collider>waterColliders)
	{
		if(mFrontFoot != null)
		{
			Vector3 posFront = mFrontFoot.transform.position + Vector3.up;
		
			if(Globals.SnapPointToGround(waterColliders,posFront) == posFront )
			{
				if(mFrontWaterParticle != null )
				{
					mFrontWaterParticle.destroy();
					mFrontWaterParticle = null;
				}
			}
			else if (mFrontWaterParticle == null)
			{
				mFrontWaterParticle = GrSingleton<GrGameObjectFactory>.getInstance().createGameObject("Animal_Water_Particles");
				mFrontWaterParticle.setPosition(mFrontFoot.transform.position);
				mFrontWaterParticle.setRotation(mFrontFoot.transform.rotation);
			}
		}
		
		if(mBackFoot != null)
		{
			Vector3 posBack = mBackFoot.transform.position + Vector3.up;

			if(Globals.SnapPointToGround(waterColliders,posBack)  == posBack )
			{
				
				if(mBackWaterParticle != null )
				{
					mBackWaterParticle.destroy();
					mBackWaterParticle = null;
				}
				
			}
			else if (mBackWaterParticle == null)
			{
				mBackWaterParticle = GrSingleton<GrGameObjectFactory>.getInstance().createGameObject("Animal_Water_Particles");
				mBackWaterParticle.setPosition(mBackFoot.transform.position);
				mBackWaterParticle.setRotation(mBackFoot.transform.rotation);
			}
		}
	}
	

	/// <summary>
	/// Raises both current and full health by the fraction given, so the health ratio stays at 1;
	/// e.g. 100 hit points with 0.5 gives 150. start resets both values, so this has to be called
	/// after start has run.
	/// </summary>
	public void setHealthMultiplier(float multiplier)
	{
		mHitPoints = (int) (mData.hitPoints + mData.hitPoints*multiplier);
		mAnimalFullHealth =  (uint)mHitPoints;
	}
	
	/// <summary>
	/// Leaves a bullet-time arrow model in the last-hit collider, only when the active gun is a bow
	/// and the knife is not out.
	/// </summary>
	public void spawnArrow()
	{
		MainGame mainGame = Main.instance.currentGameMode as MainGame;
		if (mainGame.getActiveGun().getData().type != GrGunData.eGunType.Bow
			|| mainGame.getGunManager().isKnifeActive)
		{
			return;
		}
		
		GrGameObject arrowObject = GrSingleton<GrGameObjectFactory>.getInstance().createGameObject(mainGame.getActiveGun().currentUpgrade.bulletTimeModel);
		
		// How far the hit collider has moved since the hit, so the arrow follows a collider that
		// moved meanwhile; it is placed 0.1 along the hit ray past the hit point.
		Vector3 offset = mLastHitCollider.gameObject.transform.position - mLastHitInitalPosition;
		Vector3 v2 = mLastHitPosition - mLastHitCameraPosition;
		v2.Normalize();
		
		Vector3 relativePosition = mLastHitPosition + (mainGame.lastHitRay.direction * 0.1f) + offset;
		
		if (arrowObject != null)
		{
			GrArrow newArrow = new GrArrow(arrowObject, mLastHitCollider.gameObject, relativePosition, (mainGame.lastHitRay.direction*-1));
			mArrowList.Add(newArrow);
		}
	}

	/// <summary>
	/// Escapes along a given path, adding its destination points first; a null path only clears
	/// mEscapePath.
	/// </summary>
	public void escape(GrPath path)
	{
		// if the animal is running then don't alter its path whatsoever
        if (mState == eState.RUN)
            return;

		mEscapePath = path;
		if (mEscapePath != null)
		{
			addDestinationPoints();
			runAlongPath();
		}
	}

	/// <summary>
	/// Picks and prepares an escape path for the current game mode and starts running it. Stampede
	/// takes a random stampede path, and Adventure searches with findPath and adds lead-in points
	/// from the animal's position.
	/// </summary>
	public void escape()
	{
		// if the animal is running then don't alter its path whatsoever
        if (mState == eState.RUN)
            return;

		// Only ambient animals release their previous path here before it is dropped.
		if( mData.isAmbient && mEscapePath != null )
		{
			mEscapePath.removePathPoints();
			mEscapePath.removeAnimal(this);
		}
		
		mEscapePath = null;

		if (Globals.sGameMode == Globals.EGameMode.Stampede)
		{
			// Integer Range excludes its upper bound, so with 3 paths the roll is 0..29 and
			// dividing by 10 gives 0, 1 or 2 with equal chance.
			int pathIndex = (mStampedePaths != null) ? UnityEngine.Random.Range(0,mStampedePaths.Length*10)/10 : 0;
			if (mStampedePaths != null && mStampedePaths[pathIndex] != null && mStampedePaths[pathIndex].canMove)
			{
			    mStateMachine.useRunStart = false;
				mEscapePath = mStampedePaths[pathIndex];
			}
		}
		else if (Globals.sGameMode == Globals.EGameMode.Adventure)
		{
			mEscapePath = findPath();
			if (mEscapePath == null)
			{
				string message = string.Empty;
				
				// Hit points below full health means the animal is wounded; a wounded animal with
				// no path dies, while an unhurt one calms down and idles.
				if (mHitPoints < mAnimalFullHealth)
				{
					message = string.Format("Killing '{0} ({1})' as there is no path to escape from pen {2}.\n",
							mData.name, mGameObject.getData().getName(), mPen.name);
					kill();
				}
				else
				{
					message = string.Format("Animal '{0} ({1})' not escaping as there is no path from pen {2}.\n",
							mData.name, mGameObject.getData().getName(), mPen.name);
					mIsAlerted = false;
					setState(eState.IDLE);
				}
				GrSingleton<GrConsole>.getInstance().addMessage(GrConsole.eType.Error, message);
				return;
			}
			

            Vector3 futureDirection = mGameObject.getDirection();
			
			if (mPathSide == "back")
				futureDirection *= -1f;
				
            // Direction for the first lead-in point: the facing blended with the offset to the
            // path start, normalized.
            Vector3 direction = futureDirection + (mEscapePath.getStartPoint() - position);
            direction.Normalize();

			// Ambient animals use a tenth of the offsets and widths, so the lead-in keeps them
			// close to where they stand.
			float scaleMultiper = 1f;
			
			if (data.isAmbient)
			{
				// if this is an ambient animal we want to 
				// reduce the scale multiplier to make the animal stay in place.
				scaleMultiper = 0.1f;
			}
			
			// Backward paths get the two lead-in points with reversed directions and in the
			// opposite order.
			if (mEscapePath.isBackward)
			{
				mEscapePath.addPathPoint(position + futureDirection * 2.5f * scaleMultiper, direction * -1, 0.8f * scaleMultiper, "Z_0", false);
				mEscapePath.addPathPoint(position, futureDirection * -1 * scaleMultiper, 1.3f * scaleMultiper, "Z_1", false);
			}
			else
			{
				mEscapePath.addPathPoint(position + futureDirection * 2.5f * scaleMultiper, direction, 0.8f * scaleMultiper, "_1", false);
				mEscapePath.addPathPoint(position, futureDirection , 1.3f * scaleMultiper, "_0", false);
			}
			
			// The current pen is freed before running; mPen itself still refers to it until
			// addDestinationPoints changes it.
			mPen.animal = null;
			if (mEscapePath.mIsAttackPath)
			{
				GrGameCamera camera = (GrGameCamera)GrSingleton<GrCameraManager>.instance.getActive();
				
				// v is the horizontal unit vector from the camera to the path end. The attack tail
				// runs 0.6 units toward the end, through the camera, then 5 and 30 units out past
				// the camera on the far side.
				Vector3 v = mEscapePath.getEndPoint() - camera.position;
				v.y = 0;
				v.Normalize();
				mEscapePath.addPathPoint(camera.position + v * 0.6f * scaleMultiper, v*-1f, 0.3f * scaleMultiper, "Zend0", true);
				mEscapePath.addPathPoint(camera.position, v * -1f * scaleMultiper, 0.3f * scaleMultiper, "Zend1", true);
				mEscapePath.addPathPoint(camera.position + v * -5f * scaleMultiper, v*-1f, 0.3f * scaleMultiper, "Zend2", true);
				mEscapePath.addPathPoint(camera.position + v * -30f * scaleMultiper, v*-1f, 0.3f * scaleMultiper, "Zend3", true);
			}
			else
			{
                addDestinationPoints();
			}
		}

		if (mEscapePath != null)
		{
			runAlongPath();
		}
	}
    
    /// <summary>
    /// Claims the path's destination pen, making it the animal's pen and marking it occupied, and
    /// ends the path at a random point inside it; paths without a destination pen are left
    /// unchanged.
    /// </summary>
    private void addDestinationPoints()
    {
        if (mEscapePath.getDestinationPen() != null)
        {
            mPen = mEscapePath.getDestinationPen(); // destination pen
            mPen.animal = this;
            if(mEscapePath.isBackward)
            {
                mEscapePath.addPathPoint(mPen.getRandomPositionInPen(), Vector3.zero, 0f, "_0", true);
            }
            else
            {
                mEscapePath.addPathPoint(mPen.getRandomPositionInPen(), Vector3.zero, 0f, "Zend", true);
            }
        }
    }
	
	public void setInnerOrganVisibility(bool visible)
	{
		if (mOrganRenderer != null)
			mOrganRenderer.enabled = visible;
	}
	
	/// <summary>
	/// Passes a penetration count of 10000, so another animal further along the ray is hit only if
	/// the gun's penetration count is larger than that.
	/// </summary>
	public void checkInnerCollisions(RaycastHit pInfo, Ray pRay, out string[] colliders, GrGun gun)
	{
		checkInnerCollisions(pInfo, pRay, out colliders, gun, 10000);
	}
	
	/// <summary>
	/// Collects mesh names along the shot. The first entry is always the mesh of the collider hit
	/// first. The ray is then re-cast up to three more times, each from 0.001 past the last hit.
	/// The walk stops past twice the gun's range, on a non-animal collider, or on another animal,
	/// which is hit in turn while the penetration count allows. Hit colliders are cast to
	/// MeshCollider.
	/// </summary>
	public void checkInnerCollisions(RaycastHit pInfo, Ray pRay, out string[] colliders, GrGun gun, Int32 penetrationCount)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        List<string> list = new List<string>();
        MeshCollider myCollider = (MeshCollider)pInfo.collider;
        list.Add(myCollider.sharedMesh.name);

        RaycastHit myInfo = pInfo;
		
		//Check up to 3 more collisions along trajectory.  Lung is usually too short to intercept directly.
        for (int i = 0; i < 3; i++)
        {
            Ray myRay = new Ray();
            
			myRay.direction = pRay.direction;
			
            myRay.origin = myInfo.point + pRay.direction * 0.001f;
            if (Physics.Raycast(myRay, out myInfo))
            {
                if (Vector3.Distance(myInfo.point, gun.getPosition()) > gun.currentUpgrade.range*2.0f)
                    break;

                GameObject newRootObj = GrSingleton<GrGameObjectFactory>.getInstance().getRootObject(myInfo.collider.gameObject);
                GrAnimal animal = game.animalManager.getObjectById(newRootObj.GetInstanceID());
                if (animal != null)
                {
                    if (animal != this)
                    {
						if( penetrationCount < gun.currentUpgrade.penetrationCount )
						{
							animal.hit(myInfo, gun, myRay);
						}
                        
						break;
                    }
                    else
                    {
                        // Each further hit on this animal updates the last-hit data, even when its
                        // mesh name is not added.
                        myCollider = (MeshCollider)myInfo.collider;
                        setLastHitData(myInfo);

                        if (!list.Contains(myCollider.sharedMesh.name))
                        {
						
							// Under X-ray, with any gun but BB, every new inner mesh is collected.
							// Otherwise only an eye mesh is added, and it ends the walk.
							if (game.shaderManager.getState() == GrInGameShaderManager.eRenderState.XRay && 
								gun.getData().type != GrGunData.eGunType.BB)
                        	{
								//Watch out for weird side effects where this is double-called when we hit an animal.
                            	list.Add(myCollider.sharedMesh.name);
							}
							else if (myCollider.sharedMesh.name.ToLower().Contains( "eye" ))
							{
								// add eyesocket/head as hit region so we don't confuse eyesocket for head hits.
								list.Add(myCollider.sharedMesh.name);
                            	break;
							}
                        }
                    }
                }
                else
                    break;
            }
            else
                break;
        }
        colliders = list.ToArray();
    }

    /// <summary>
    /// Resets the animal for play: it applies the current shader state, releases any old path,
    /// places and orients the animal for the game mode, restores full health, enters IDLE and
    /// aligns to the ground.
    /// </summary>
    private void start()
    {
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        
		if (mainGame.shaderManager != null)
        	mainGame.shaderManager.setShaderStateToAnimal(this);

		if (mEscapePath != null)
        {
            mEscapePath.removeAnimal(this);
            mEscapePath.removePathPoints();
        }

		switch (Globals.sGameMode)
		{
			case Globals.EGameMode.Stampede:
				// Stampede animals start at the start of their first stampede path and keep their
				// current rotation.
				if (stampedePaths != null && stampedePaths.Length > 0)
					position = stampedePaths[0].getStartPoint();
				break;
			default:
				if (mLocator != null)
				{
					GameObject locator = UnityEngine.GameObject.Find(mLocator);
					GrDebug.assert(locator != null, string.Format("Could not find locator {0}.", mLocator));
					position = locator.transform.position;
					Vector3 direction = locator.transform.forward;
					rotation = Quaternion.LookRotation(direction);
				}
				else
				{
		            // Without a locator the pen must be set. The animal faces the camera, turned
		            // by a random angle of up to 90° either way.
		            position = mPen.getRandomPositionInPen();

                    //==== Set random rotation ====
                    GrGameCamera camera = GrSingleton<GrCameraManager>.getInstance().getActive() as GrGameCamera;
                    Vector3 vVel = camera.position - position;
                    vVel.y = 0.0f;
                    vVel.Normalize();
                    float offSetAngle = UnityEngine.Random.Range(-90.0f, 90.0f);
                    vVel = Quaternion.Euler(0.0f, offSetAngle, 0.0f) * vVel;
                    rotation = Quaternion.LookRotation(vVel);
				}
				break;
		}
		mEscapePath = null;
		
		mAnimalFullHealth = mData.hitPoints;
		mHitPoints = (int) mData.hitPoints;

		setState(eState.IDLE);
		updateBodyRotation();
    }
	

	
	/// <summary>
	/// Registers the animal on its path and switches to RUN; running an attack path marks the
	/// player as attacked.
	/// </summary>
	private void runAlongPath()
	{
		MainGame game = (MainGame)Main.instance.currentGameMode;

		mEscapePath.addAnimal(this);
		
		setState(eState.RUN);
		
		if (mEscapePath.mIsAttackPath)
            game.player.attacked = true;
		
	}

	/// <summary>
	/// Kills the animal: zero hit points, off its path, DEAD once, pen freed. The player's attacked
	/// flag is cleared only if this animal was the attacker, meaning it was attacking or running an
	/// attack path. While animals are paused the death state is ended at once.
	/// </summary>
	public void kill()
    {
		MainGame game = Main.instance.currentGameMode as MainGame;
		// set back attacked to normal if we are legit killed.
		if (game.player.attacked)
		{
			if (mState == GrAnimal.eState.ATTACK || 
				(mState == GrAnimal.eState.RUN && mEscapePath.mIsAttackPath))
			{
				game.player.attacked = false;
				game.gameHUD.showAttackText(false);
				game.gameHUD.showAttackBorder(false);
			}
		}
		
        mHitPoints = 0;
		
		if (mEscapePath != null)
		{
			mEscapePath.removeAnimal(this);
		}

		if (mState != GrAnimal.eState.DEAD)
			setState(GrAnimal.eState.DEAD);

		if (mPen != null)
			mPen.animal = null;
		
		if(game.animalManager.isAnimalsPaused()) 
		{
			mStateMachine.forceEndState();
		}
    }
    
    /// <summary>
    /// Returns the mission's required precision when this shot has it; otherwise the hit part with
    /// the highest body-part multiplier. E.g. with [Leg, Head] and kill type Head the result is
    /// Head; with kill type AnyWhere or no mission it is the highest-multiplier part.
    /// </summary>
    public GrMissionManager.ePrecision getCurrentPrecision(GrInGameMission currentMission, List<GrMissionManager.ePrecision> oPrecisionList)
    {
		if (currentMission != null && currentMission.killType != GrMissionManager.ePrecision.AnyWhere)
		{
            for (int i = 0; i < oPrecisionList.Count; i++)
            {
                if (currentMission.killType == oPrecisionList[i])
                {
					return oPrecisionList[i];
				}
			}
		}
		return  getMaxHitPrecision(oPrecisionList);
	}
	
	private GrMissionManager.ePrecision getMaxHitPrecision(List<GrMissionManager.ePrecision> oPrecisionList)
	{
		int max = 0;
		// Starts from the last entry, or AnyWhere for an empty list. The strict comparison keeps
		// the first part with the top multiplier: Leg 1, Chest 2, Head 2 gives Chest. If no
		// multiplier is above 0, the last entry stays.
		GrMissionManager.ePrecision maxPrecision = (oPrecisionList.Count > 0) ? oPrecisionList[oPrecisionList.Count - 1] : GrMissionManager.ePrecision.AnyWhere;
		for (int i = 0; i < oPrecisionList.Count; i++)
		{
			int multiplier = GrSingleton<GrAnimalFactory>.instance.bodyPartTable.getBodyPartMultiplier(oPrecisionList[i]);
			if (max < multiplier)
			{
				max = multiplier;
				maxPrecision = oPrecisionList[i];
			}
		}
		return maxPrecision;			
	}

    /// <summary>
    /// Turns collected mesh names into a precision list. Names are matched in a fixed order, so a
    /// name containing both "head" and "eye" counts as Head. Brain, heart and lung count only under
    /// X-ray, and once one is found it replaces the whole list and ends the scan. E.g. ["Back",
    /// "Lung"] gives [Lung] under X-ray and [Chest] without it. Duplicate parts and unmatched names
    /// are ignored.
    /// </summary>
    public void checkHitType(RaycastHit info, string[] colliders, List<GrMissionManager.ePrecision>oPrecisionList)
    {
        oPrecisionList.Clear();
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        bool foundVital = false;
		
		bool isXrayOn = mainGame.shaderManager.getState() == GrInGameShaderManager.eRenderState.XRay;
		
		for (int i = 0; i < colliders.Length; i++)
        {
			string mystring = colliders[i].ToLower();
			GrMissionManager.ePrecision hitPrecision = GrMissionManager.ePrecision.AnyWhere;
            if (mystring.Contains("head") && !foundVital)
            {
                hitPrecision = GrMissionManager.ePrecision.Head;
            }
            else if (mystring.Contains("back") && !foundVital)
            {
                hitPrecision = GrMissionManager.ePrecision.Chest;
            }
			else if (mystring.Contains("neck") && !foundVital)
			{
				hitPrecision = GrMissionManager.ePrecision.Neck;
			}
            else if (mystring.Contains("root") && !foundVital)
            {
                hitPrecision = GrMissionManager.ePrecision.Flank;
            }
            else if (mystring.Contains("eye") && !foundVital)
            {
                hitPrecision = GrMissionManager.ePrecision.Eye;
            }
            else if (mystring.Contains("brain") && isXrayOn)
            {
                hitPrecision = GrMissionManager.ePrecision.Brain;
                foundVital = true;
            }
            else if (mystring.Contains("heart") && isXrayOn)
            {
                hitPrecision = GrMissionManager.ePrecision.Heart;
                foundVital = true;
            }
            else if (mystring.Contains("lung") && isXrayOn)
            {
                hitPrecision = GrMissionManager.ePrecision.Lung;
                foundVital = true;
            }
			else if (!foundVital && (mystring.Contains("hip") || mystring.Contains("knee") ||
					mystring.Contains("ankle") || mystring.Contains("foot"))) 
			{
				hitPrecision = GrMissionManager.ePrecision.Leg;
			}
			
			if (hitPrecision != GrMissionManager.ePrecision.AnyWhere && !oPrecisionList.Contains(hitPrecision))
			{
				if(foundVital)
				{
					oPrecisionList.Clear();
					oPrecisionList.Add(hitPrecision);
					break;
				}
				else
				{
					oPrecisionList.Add(hitPrecision);
					
					// Add the head mission when eye hit, because you can't hit the eye, since there is no collider there.
					if( hitPrecision == GrMissionManager.ePrecision.Eye )
					{
						// Eye hits also add Head so head-shot missions accept them.
						oPrecisionList.Add( GrMissionManager.ePrecision.Head );
					}
				}
			}
        }
    }

	/// <summary>
	/// Pair with restoreDeadPositionAndRotation to put a dead animal back where it fell.
	/// </summary>
	public void saveDeathPositionAndRotation()
	{
		mDeadPosition = position;
		mDeadRotation = rotation;
	}
	
	public void restoreDeadPositionAndRotation()
	{
		position = mDeadPosition;
		rotation = mDeadRotation;
	}
	
	/// <summary>
	/// True when at least one player attack path from the current pen passes the getNearPaths
	/// filters for the animal's facing.
	/// </summary>
	public bool hasAttackPathsNearBy()
	{
		MainGame mainGame = Main.instance.currentGameMode as MainGame;
		GrPathManager pathManager = mainGame.pathManager;
		GrPath[] attackPaths = pathManager.getPlayerAttackPaths(mPen, mainGame.getActiveGun().getPosition());
		if (attackPaths != null && attackPaths.Length > 0)
		{
			List<GrPath> nearPaths = getNearPaths(attackPaths, mGameObject.getDirection());
			if (nearPaths != null && nearPaths.Count > 0)
			{
				return true;
			}
		}
		return false;
	}
	
	public uint aggression
	{
		get { return mAggression; }
		set { mAggression = value;}
	}
	
    private void createShadow()
    {
    }

    /// <summary>
    /// Keeps the collider's position at hit time so spawnArrow can tell how far the collider has
    /// moved since.
    /// </summary>
    private void setLastHitData(RaycastHit info)
    {
		mLastHitInitalPosition = info.collider.gameObject.transform.position;
        mLastHitPosition = info.point;
        mLastHitNormal = Quaternion.LookRotation(info.normal);
        mLastHitCollider = info.collider;
    }

    /// <summary>
    /// Aligns the animal to the ground under it. Points one facing-length behind and ahead of a
    /// spot 3 units up are snapped through the pen. Only when both snaps change their points does
    /// the animal move to their midpoint and face from the back point to the front, which tilts it
    /// with the slope. Flying and pen-less animals are skipped.
    /// </summary>
    private void updateBodyRotation()
    {
        if (mData.type == GrAnimalData.eType.Fly)
            return;
		
		if (mPen == null)
			return;
		
		// 3 corners of triangle patch to evaluate.
		Vector3 posOrigin = mGameObject.getPosition() + Vector3.up*3.0f;
		Vector3 posBackRight = posOrigin - mGameObject.getDirection();
		Vector3 posFrontRight = posOrigin + mGameObject.getDirection();
		
		//Map Points to Water
		Vector3 posBackRightOnWater = mPen.snapPointToGround(posBackRight);
		Vector3 posFrontRightOnWater = mPen.snapPointToGround(posFrontRight);
		
		if (posBackRightOnWater != posBackRight && posFrontRightOnWater != posFrontRight)
		{
			position = (posBackRightOnWater + posFrontRightOnWater)/2.0f;
			Vector3 vNorth = posFrontRightOnWater - posBackRightOnWater;
			vNorth.Normalize();
			rotation = Quaternion.LookRotation(vNorth);
		}
    }

    /// <summary>
    /// Chooses the escape path. Ambient animals use ambient paths. Others may attack (always with
    /// the BB gun, otherwise 70%) through attack paths, or through reversed back-link paths from
    /// pens that are not near, and otherwise fall back to link paths and then escape paths. The
    /// best path closely ahead or behind is then chosen and mPathSide is set.
    /// </summary>
    private GrPath findPath()
    {
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        GrPathManager pathManager = mainGame.pathManager;
		
		GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
		
		Vector3 direction = mGameObject.getDirection();
		int type = 0;
        GrPath[] paths = null;
		List<GrPath> nearPaths = null;
		
		// if this animal is an ambient animal then don't find any escape path
		// for it. Instead find an non-escape path.
		if (mData.isAmbient)
		{
			paths = pathManager.getAmbientPaths();
			type = 3; // some random type to indicate it is not any of the type: escape, link or attack.
			
			// stopping ambient animals from escaping. Animals turn toward the player instead.
			if (paths == null)
				return null;
		}
		else
		{
			// The local type codes are 0 for escape, 1 for link, 2 for attack, 3 for ambient and 6
			// for back-link paths.
			bool attackPathsNearBy = canAttack(mainGame, currentMission);
			
			if (attackPathsNearBy)
			{
				// Bird Blitz gets person attack 100% of the time.
				if (mainGame.getActiveGun().getData().type == GrGunData.eGunType.BB 
					|| GrSingleton<GrRandom>.instance.getInt(100) < 70)
				{
					type = 2;
					paths = pathManager.getPlayerAttackPaths(mPen, mainGame.getActiveGun().getPosition());
					if (paths == null && mPen.range != GrPen.eRange.Near)
					{
						paths = pathManager.getBackLinkPaths(mPen);
						type = 6;
					}
				}
			}
			
			if (paths == null)
			{
				paths = pathManager.getLinkPaths();
				type = 1;
			}
			
			if (paths == null)
			{
				paths = pathManager.getEscapePaths();
				type = 0;
			}
		}
		
		if (paths == null && type == 0)
			return null;
		

		//Evaluate type
		
        if (type == 6)
        {
			//front facing attack path
			//match target by inverting valid paths...
			
			foreach (GrPath p in paths)
			{
				// Back-link paths are reversed before they are tested; if none qualifies they are
				// restored and link paths are tried instead.
				p.reverse(true);
			}
			
			nearPaths = getNearPaths(paths, direction);
			if (nearPaths == null)
			{
				foreach (GrPath p in paths)
				{
					p.reverse(false);
				}
	
				paths = pathManager.getLinkPaths();
				type = 1;
				nearPaths = getNearPaths(paths, direction);
			}
        }
		else
		{
			nearPaths = getNearPaths(paths, direction);
		}
		
		//Check
		if (nearPaths == null && type != 0)
		{
            paths = pathManager.getEscapePaths();
            type = 0;
            if (paths != null)
            {
                nearPaths = getNearPaths(paths, direction);
            }
			else
			{
				return null;
			}
		}
		if (nearPaths == null || nearPaths.Count == 0)
		{
			return null;
		}		
			
		
        // here get the paths which are nearly based on front and back
        mPathSide = "front";
        // max holds the path most nearly straight ahead (angle under 50°), min the one most nearly
        // straight behind (angle over 150°).
        int max = -1;
        int min = -1;
        for (int i = 0; i < nearPaths.Count; i++)
        {
            if (nearPaths[i].angleForAnimal < 50)
            {
                if (max == -1)
                    max = i;
                else if (nearPaths[i].angleForAnimal < nearPaths[max].angleForAnimal)
                {
                    max = i;
                }
            }
            else if (nearPaths[i].angleForAnimal  > 150)
            {
                if (min == -1)
                    min = i;
                else if (nearPaths[i].angleForAnimal > nearPaths[min].angleForAnimal)
                {
                    min = i;
                }
            }
        }

        if (max != -1 && min != -1)
        {
            // The candidate closer to a straight line wins: ahead at 30° against behind at 170°
            // picks behind (10 < 30), and 20° against 155° picks ahead. Ties go to behind.
            if (180 - nearPaths[min].angleForAnimal > nearPaths[max].angleForAnimal)
            {
                mPathSide = "front";
                return nearPaths[max];
            }
			mPathSide = "back";
            return nearPaths[min];
        }
		
		if (max != -1 && min == -1)
		{
			mPathSide = "front";
            return nearPaths[max];
		}
		
		if (max == -1 && min != -1)
		{
			mPathSide = "back";
            return nearPaths[min];
		}
        
        // With no candidate in either cone the list is sorted by angle; if even the smallest is
        // over 100° and the largest over 120°, the largest counts as behind, otherwise the
        // smallest is used.
        if (nearPaths[0].angleForAnimal > 100 && nearPaths[nearPaths.Count - 1].angleForAnimal > 120)
        {
            mPathSide = "back";
            return nearPaths[nearPaths.Count - 1];
        }
        
        return nearPaths[0];
    }
    
    /// <summary>
    /// Filters paths that can move, skipping attack paths while the player is already under attack,
    /// and sets angleForAnimal on each path it keeps. The result is sorted by that angle, or null
    /// when nothing passes.
    /// </summary>
    private List<GrPath> getNearPaths(GrPath[] paths, Vector3 direction)
    {
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        List<GrPath> nearPaths = new List<GrPath>();
        for (int i = 0; i < paths.Length; i++)
        {
            if (!paths[i].canMove)
                continue;
			
			if (mainGame.player.attacked && paths[i].mIsAttackPath)
				continue;
          
            
            Vector3 startPos = paths[i].getStartPoint();

			if (mData.isAmbient)
			{
				// if this is an ambient animal then it can only go to also ambient paths
				// that are closest to their current pen, so that they are not idle all the time.
				
				if (paths[i].getFeedingPen() == mPen)
				{
					nearPaths.Add(paths[i]);
					continue;
				}
				else if( Vector3.Distance(mPen.getPosition(), startPos ) > 5)
				{
					continue;
				}
			}
			else
			{
                if(paths[i].getDestinationPen() != null)
                {
                    
				    // Non-ambient animals skip paths leading back to their own pen or into an
				    // occupied pen, and any path starting more than 15 units away.
				    if (paths[i].getDestinationPen() == mPen || paths[i].getDestinationPen().animal != null )
				    {
					    
				    	continue;
				    }
                }

                if (Vector3.Distance(mPen.getPosition(), startPos) > 15)
                {
                    continue;
                }
			}
				Vector3 direr = startPos - mPen.getPosition();
				direr.y = 0;
				direr.Normalize();
				
			// The pen-to-start direction must match the path's start direction: within 60° for
			// paths with a destination pen, 90° for attack paths, 30° for the rest.
			if (paths[i].getDestinationPen() != null)
			{
				if (Vector3.Angle(direr, paths[i].getStarDirection()) > 60f)
	            		continue;
			}
			else
			{
				// Attack paths accept a wider angle variance than other paths.
				float theta = Vector3.Angle(direr, paths[i].getStarDirection());
				if (paths[i].mIsAttackPath)
				{
					if (theta  > 90f)
					{
						continue;
					}
				}
				else if (theta > 30f)
					continue;
			}


            Vector3 direction2 = startPos - mGameObject.getPosition();
			direction2.Normalize();
            // Angle between the animal's facing and the direction to the path start; findPath uses
            // it to tell paths ahead from paths behind.
            paths[i].angleForAnimal = Vector3.Angle(direction, direction2);
            nearPaths.Add(paths[i]);
        }
        if (nearPaths.Count == 0)
            return null;
        nearPaths.Sort(delegate(GrPath a, GrPath b)
        {
            return a.angleForAnimal.CompareTo(b.angleForAnimal);
        });
        return nearPaths;
    }

	/// <summary>
	/// Attack is refused while the player is already attacked, the game is not running, the animal
	/// is running back, or the random roll beats its aggression, so higher aggression passes more
	/// rolls. The last active target of a mission never attacks.
	/// </summary>
	private bool canAttack(MainGame mainGame, GrInGameMission currentMission)
	{
        int randAggression = GrSingleton<GrRandom>.instance.getInt(1, 100);
        
		if (mainGame.player.attacked || mainGame.getState() != MainGame.eState.Running || (mAggression < randAggression) || mIsRunningBack)
			return false;

        if (currentMission != null && currentMission.isTargetAnimal(mData.name) && mainGame.animalManager.getActiveTargetCount(currentMission) == 1)
            return false;
		
		return true;
	}
	
	/// <summary>
	/// Wraps each collider under the rig's "Export_Grp" child with a body-part precision taken from
	/// its name. The same keyword order is used as in checkHitType, without X-ray gating; unmatched
	/// colliders get AnyWhere.
	/// </summary>
	private void cacheColliders()
	{
		mColliders = new List<SubCollider>();
		GameObject gameObject = mGameObject.gameObject;
		GameObject grp = GrUnity.findChildRecursively(gameObject, "Export_Grp");
		Collider[] colliders = grp.GetComponentsInChildren<Collider>();
		foreach (Collider collider in colliders)
		{
			if (collider == null)
				continue;
			string lowerCaseName = collider.name.ToLower();
			GrMissionManager.ePrecision precision = GrMissionManager.ePrecision.AnyWhere;
			if (lowerCaseName.Contains("head"))
			{
				precision = GrMissionManager.ePrecision.Head;
			}
			else if (lowerCaseName.Contains("back"))
			{
				precision = GrMissionManager.ePrecision.Chest;
			}
			else if (lowerCaseName.Contains("neck"))
			{
				precision = GrMissionManager.ePrecision.Neck;
			}
			else if (lowerCaseName.Contains("root"))
			{
				precision = GrMissionManager.ePrecision.Flank;
			}
			else if (lowerCaseName.Contains("eye"))
			{
				precision = GrMissionManager.ePrecision.Eye;
			}
			else if (lowerCaseName.Contains("brain"))
			{
				precision = GrMissionManager.ePrecision.Brain;
			}
			else if (lowerCaseName.Contains("heart"))
			{
				precision = GrMissionManager.ePrecision.Heart;
			}
			else if (lowerCaseName.Contains("lung"))
			{
				precision = GrMissionManager.ePrecision.Lung;
			}
			else if (lowerCaseName.Contains("hip") || lowerCaseName.Contains("knee") || lowerCaseName.Contains("ankle") || lowerCaseName.Contains("foot"))
			{
				precision = GrMissionManager.ePrecision.Leg;
			}
			mColliders.Add(new SubCollider(precision, collider));
		}
	}
	
	/// <summary>
	/// Pairs a collider with its body part so setCollision can keep organ colliders off outside
	/// X-ray; destroy only drops the collider reference.
	/// </summary>
	private class SubCollider
	{
		public SubCollider(GrMissionManager.ePrecision precision, Collider collider)
		{
			mPrecision = precision;
			mCollider = collider;
		}
		
		public void destroy()
		{
			mCollider = null;
		}
		
		public GrMissionManager.ePrecision mPrecision;
		public Collider mCollider;
	}
}
