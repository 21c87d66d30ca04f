/*
 * Wraps a Unity GameObject with transform helpers, one tracked legacy Animation clip and an
 * optional companion events animation. The factory builds it around an instantiated model and then
 * calls setData, which loads an anim-events prefab as a child; that child's Animation is played,
 * paused, sped up and stopped in step with the main one. mCurrentAnimation holds the clip started
 * by playAnimation, and the empty string means none. update polls the Animation, and once it stops
 * playing, mAnimationState moves from Playing to Finished and the name is cleared. destroy
 * releases the Unity object and nulls the cached references.
 */
using UnityEngine;
using System.Collections.Generic;

//################################################################################
//--------------------------------------------------------------------------------
public class GrGameObject
{

    /// <summary>
    /// The state is None until playAnimation sets Playing. updateAnimation sets Finished once the
    /// Animation stops, and stopAllAnimatons or resetAnimationState return it to None.
    /// </summary>
    private enum eAnimationState
    {
        None,
        Playing,

        Finished
    }

    private GameObject mGameObject = null;
    private Transform mGameObjectTransform = null;
    /// <summary>
    /// Filled with a snapshot of the child hierarchy each time the object is deactivated through
    /// setActive or refreshActive.
    /// </summary>
    private GameObject[] mChildGameObjects = null;
    private GrGameObjectData mData;
    private string mCurrentAnimation = string.Empty;
    private Animation mAnimation = null;
    /// <summary>
    /// The Animation on the child instantiated from the anim-events prefab; it is null when no such
    /// prefab loads.
    /// </summary>
    private Animation mAnimEvents = null;
    private SoundThemePlayer mAnimEventSoundPlayer = null;
    /// <summary>
    /// Seconds into the current clip, scaled by clip speed; it is reset to 0 whenever a clip is
    /// started or all animations stop.
    /// </summary>
    private float mClipTime = 0.0f;
    /// <summary>
    /// Written by pauseAnimation and read back by restoreAnimation, because stopping an Animation
    /// rewinds its state.
    /// </summary>
    private float mPausedAnimTime = 0.0f;
    eAnimationState mAnimationState = eAnimationState.None;
    GrAudioObject mSound = null;

    //--------------------------------------------------------------------------------
    public GrGameObject( GameObject gameObject )
    {
        mGameObject = gameObject;
        mGameObjectTransform = gameObject.transform;
        // Cached once. A model without an Animation component leaves this null, and the animation
        // methods that check it then do nothing.
        mAnimation = mGameObject.GetComponent<Animation>();
        mAnimationState = eAnimationState.None;
    }

    //--------------------------------------------------------------------------------
    ~GrGameObject()
    {
    }

    public GrGameObjectData getData()
    {
        return mData;
    }
    //--------------------------------------------------------------------------------
    public void setData(GrGameObjectData data)
    {
        mData = data;
        // Loading anim events parents a new child under gameObject, so this has to follow
        // construction.
        createAnimEvents(mData);

    }

    //--------------------------------------------------------------------------------
    public void setTransformParent(Transform transform)
    {
        mGameObjectTransform.parent = transform;
    }

    //--------------------------------------------------------------------------------
    public void setLocalPosition(Vector3 position)
    {
        mGameObjectTransform.localPosition = position;
    }

    //--------------------------------------------------------------------------------
    public void setLocalRotation(Quaternion rotation)
    {
        mGameObjectTransform.localRotation = rotation;
    }

    //--------------------------------------------------------------------------------
    public void destroy()
    {
        if (mGameObject != null)
        {
            // Only a MainGame mode holds the shader manager that this object is removed from;
            // other modes skip this step.
            MainGame mainGame = Main.instance.currentGameMode as MainGame;
            if (mainGame != null)
            {
                mainGame.shaderManager.removeObject(mGameObject);
            }

            if (mAnimEvents != null)
            {
                // This removes the events Animation component; its child object was parented under
                // mGameObject and goes when mGameObject is destroyed.
                GameObject.Destroy(mAnimEvents);
            }

            GameObject.Destroy(mGameObject);
            // After this, getId returns -1 and isVisible returns false.
            mGameObject = null;
            mAnimation = null;
            mGameObjectTransform = null;
        }

        mAnimEventSoundPlayer = null;
        mAnimEvents = null;
        mChildGameObjects = null;
        mAnimEventSoundPlayer = null;
    }


    //--------------------------------------------------------------------------------
    public float getMoveSpeed(string animName)
    {
        return mData.getMoveSpeed(animName);
    }

    //--------------------------------------------------------------------------------
    public float getCurrentAnimSpeed()
    {
        // Returns 0 when no clip is tracked.
        if (mCurrentAnimation != string.Empty)
            return mAnimation[mCurrentAnimation].speed;
        else
            return 0.0f;
    }

    //--------------------------------------------------------------------------------
    public void update(float deltaTime)
    {
        // The deltaTime argument is not passed on; updateAnimation reads Time.deltaTime itself.
        updateAnimation();
    }

    //--------------------------------------------------------------------------------
    public void updateAnimation()
    {
        if (mCurrentAnimation != string.Empty)
        {
            // Example: at speed 0.5 and a 0.02 second frame, the clip time grows by 0.01.
            mClipTime += Time.deltaTime * mAnimation[mCurrentAnimation].speed;

            // isPlaying stays true while any state on the Animation plays, so a looping clip keeps
            // its name tracked and never reaches Finished.
            if (mAnimation == null || !mAnimation.isPlaying)
            {
                onAnimationDone(mCurrentAnimation);
                mCurrentAnimation = string.Empty;
            }
        }
    }

    //--------------------------------------------------------------------------------
    public float animClipTime
    {
        get
        {
            return mClipTime;
        }
    }

    //--------------------------------------------------------------------------------
    public AnimationClip getAnimClip(string clip)
    {
        // Returns null when there is no Animation component or no state with that name.
        if (mAnimation != null && mAnimation[clip] != null)
        {

            return mAnimation.GetClip(clip);
        }
        else
        {
            return null;
        }
    }

    //--------------------------------------------------------------------------------
    public float getAnimClipLength(string clip)
    {
        if (mAnimation != null && mAnimation[clip] != null)
        {

            return mAnimation[clip].length;
        }
        else
        {
            return 0.0f;
        }
    }

    //--------------------------------------------------------------------------------
    public float animClipLength
    {
        get
        {
            // Returns 0 when nothing is tracked; otherwise it returns the current clip's length in
            // seconds at speed 1.
            if (mCurrentAnimation == string.Empty)
            {
                return 0.0f;
            }

            return mAnimation[mCurrentAnimation].length;

        }
    }

    //--------------------------------------------------------------------------------
    public string name
    {
        get
        {
            return mData.getName();
        }
    }
    //--------------------------------------------------------------------------------
    public void setAnimCullingType(AnimationCullingType type)
    {

        if (mAnimation != null)
        {
            mAnimation.cullingType = type;
        }
    }
    //--------------------------------------------------------------------------------
    public void setAnimWrapMode(WrapMode wrapMode)
    {
        if (mAnimation != null)
        {
            mAnimation.wrapMode = wrapMode;
        }


    }
    //--------------------------------------------------------------------------------
    public void onAnimationDone(string animName)
    {
        // The name argument is not used; any completion marks the tracked clip finished.
        mAnimationState = eAnimationState.Finished;
    }
    //--------------------------------------------------------------------------------
    public bool isAnimationFinished()
    {
        // This stays true after updateAnimation clears the name, until a new clip starts or the
        // state is reset.
        return (mAnimationState == eAnimationState.Finished);
    }


    //--------------------------------------------------------------------------------
    public void resetAnimationState()
    {
        mCurrentAnimation = string.Empty;
        mAnimationState = eAnimationState.None;
    }
    //--------------------------------------------------------------------------------
    public void render3d()
    {

    }
    //--------------------------------------------------------------------------------
    public bool ownsGameObject(GameObject gameObject)
    {
        return (mGameObject == gameObject);
    }
    //--------------------------------------------------------------------------------
    public void setPosition(Vector3 position)
    {
        mGameObjectTransform.position = position;
    }

    //--------------------------------------------------------------------------------
    public Vector3 getPosition()
    {
        return mGameObjectTransform.position;
    }

    //--------------------------------------------------------------------------------
    public void setRotation(Quaternion rotation)
    {
        mGameObjectTransform.rotation = rotation;
    }

    //--------------------------------------------------------------------------------
    public Quaternion getRotation()
    {
        return mGameObjectTransform.rotation;
    }

    //--------------------------------------------------------------------------------
    public void playAnimation(string animName)
    {
        // Uses a default cross-fade of 0.3 seconds.
        playAnimation(animName, 0.3f);
    }

    //--------------------------------------------------------------------------------
    public void playAnimation(string animName, float fadeTime)
    {
        // Asking for the clip that is already tracked does nothing, so calling this every frame
        // with the same name neither restarts nor re-fades it.
        if (mAnimation != null && animName != mCurrentAnimation)
        {
            // This runs while mCurrentAnimation still names the previous clip, so it puts that
            // clip's speed back to 1 before fading away from it. A speed set for the old clip does
            // not carry over to the new one.
            setAnimationSpeed(1.0f);

            AnimationClip clip = mAnimation.GetClip(animName);

            if (clip != null)
            {
                // CrossFade blends from whatever is playing into the new clip over fadeTime
                // seconds.
                mAnimation.CrossFade(animName, fadeTime);

                mCurrentAnimation = animName;
                mAnimationState = eAnimationState.Playing;

                if (mAnimEvents != null)
                {
                    // The events Animation plays the same clip name without blending, so its
                    // events start together with the main clip.
                    mAnimEvents.Play(animName);
                }
            }
            else
            {
                // An unknown clip name stops everything and clears the tracked state instead of
                // leaving the old clip running.
                stopAllAnimatons();
            }

            mClipTime = 0.0f;
        }
    }

    //--------------------------------------------------------------------------------
    public string getCurrentAnimation()
    {
        return mCurrentAnimation;
    }

    //--------------------------------------------------------------------------------
    public string[] getStateAnimations(string state)
    {
        return mData.getStateAnimations(state);
    }


    //--------------------------------------------------------------------------------
    public void pauseAnimation()
    {
        if (mCurrentAnimation != string.Empty && mAnimation.isPlaying)
        {
            // The time is saved before Stop because Stop rewinds the state to its start.
            mPausedAnimTime = mAnimation[mCurrentAnimation].time;

            mAnimation.Stop();

            if (mAnimEvents != null)
            {
                mAnimEvents.Stop();
            }
        }
    }

    //--------------------------------------------------------------------------------
    public void restoreAnimation()
    {
        if (mCurrentAnimation != string.Empty)
        {
            // The time is set before Play in both the main and the events Animation, so playback
            // resumes at the paused point.
            mAnimation[mCurrentAnimation].time = mPausedAnimTime;
            mAnimation.Play(mCurrentAnimation);

            if (mAnimEvents != null)
            {
                mAnimEvents[mCurrentAnimation].time = mPausedAnimTime;
                mAnimEvents.Play(mCurrentAnimation);
            }
        }
    }

    //--------------------------------------------------------------------------------
    public void setAnimaltionToLastFrame()
    {
        if (!string.IsNullOrEmpty(mCurrentAnimation))
        {
            // Jumping the time to the clip length and then playing makes the clip show its final
            // frame.
            mAnimation[mCurrentAnimation].time = getAnimClipLength(mCurrentAnimation);
            mAnimation.Play(mCurrentAnimation);
        }
    }


    //--------------------------------------------------------------------------------
    public void stopAllAnimatons()
    {
        if (mCurrentAnimation != string.Empty)
        {
            mAnimation.Stop();
            // The stopped clip's speed goes back to 1, so the next time it plays it starts at
            // normal speed.
            mAnimation[mCurrentAnimation].speed = 1.0f;


            if (mAnimEvents != null)
            {
                mAnimEvents.Stop();
            }
        }
        mCurrentAnimation = string.Empty;
        mClipTime = 0.0f;
        mAnimationState = eAnimationState.None;
    }

    //--------------------------------------------------------------------------------
    public void setAnimationSpeed(float speed)
    {
        // Only the tracked clip is changed, and the events Animation gets the same speed so its
        // events stay in time with the visible clip.
        if (mAnimation != null && mCurrentAnimation != string.Empty && mAnimation[mCurrentAnimation].speed != speed)
        {
            mAnimation[mCurrentAnimation].speed = speed;

            if (mAnimEvents != null)
            {
                mAnimEvents[mCurrentAnimation].speed = speed;
            }
        }
    }

    //--------------------------------------------------------------------------------
    public AudioSource getAudioSource()
    {
        // An AudioSource is added on first use and reused after that; playOnAwake is switched off
        // on every call.
        AudioSource source = mGameObject.GetComponent<AudioSource>();
        if (source == null)
        {
            source = mGameObject.AddComponent<AudioSource>();
        }
        source.playOnAwake = false;

        return source;
    }
    //--------------------------------------------------------------------------------
    public bool isVisible()
    {
        if (mGameObject != null)
        {

            // Checks only the first Renderer found on the object or its children; that renderer's
            // isVisible is true while any camera renders it.
            Renderer renderer = mGameObject.GetComponentInChildren<Renderer>();

            if (renderer != null)
            {
                return renderer.isVisible;
            }
        }

        return false;
    }
    //--------------------------------------------------------------------------------
    public string[] getAnims()
    {

        // Reads the Animation component fresh instead of using the cached one. It returns null,
        // never an empty array, when there is no component or the component has no states.
        Animation animation = mGameObject.GetComponent<Animation>();

        if (animation != null)
        {

            List<string> animList = new List<string>();


            foreach (AnimationState animState in animation)
            {
                animList.Add(animState.name);
            }

            if (animList.Count > 0)
            {
                return animList.ToArray();
            }
        }

        return null;

    }
    //--------------------------------------------------------------------------------
    public bool hasAnimationClip(string animName)
    {
        if (mAnimation != null)
        {
            if (mAnimation.GetClip(animName) != null)
            {
                return true;
            }
        }
        return false;
    }

    //--------------------------------------------------------------------------------
    public Vector3 getDirection()
    {
        Matrix4x4 ltwMatrix = mGameObjectTransform.localToWorldMatrix;

        // The third column of the local-to-world matrix is the local Z axis in world space;
        // normalizing it removes any scale and leaves a unit forward direction.
        Vector3 direction = ltwMatrix.GetColumn(2);

        direction.Normalize();

        return direction;
    }

    public Transform getTransform()
    {
        return mGameObjectTransform;
    }

    //--------------------------------------------------------------------------------
    public Component getComponent(string type)
    {
        if (mGameObject != null)
        {
            return mGameObject.GetComponent(type);
        }

        return null;
    }


    //--------------------------------------------------------------------------------
    public int getId()
    {
        if (mGameObject == null)
        {
            return -1;
        }
        else
        {
            // The instance ID is the key under which GrGameObjectManager stores this object.
            return mGameObject.GetInstanceID();
        }
    }

    //--------------------------------------------------------------------------------
    public void setVisible(bool visible)
    {
        // Toggles every Renderer on the object and its children without changing the active state,
        // so components and animation keep running while hidden.
        Renderer[] renderers = mGameObject.GetComponentsInChildren<Renderer>();

        if (renderers != null && renderers.Length > 0)
        {
            for (int i = 0; i < renderers.Length; ++i)
            {
                renderers[i].enabled = visible;
            }
        }

    }

    //--------------------------------------------------------------------------------
    public void setActive(bool active, bool isAvatar = false)
    {
        if (mGameObject != null && mGameObject.active != active)
        {
            if (!active)
            {
                // The child list is captured while the hierarchy is still active, before
                // SetActiveRecursively turns it off.
                mChildGameObjects = GrUnity.getChildObjectsRecursively(gameObject);
            }
            mGameObject.SetActiveRecursively(active);
        }
    }

    //--------------------------------------------------------------------------------
    public void refreshActive()
    {

        if (mGameObject != null)
        {
            if (!mGameObject.active)
            {
                mChildGameObjects = GrUnity.getChildObjectsRecursively(gameObject);
            }

            // Reapplies the root's current active flag to every descendant, bringing children that
            // were toggled on their own back in line.
            mGameObject.SetActiveRecursively(mGameObject.active);
        }
    }

    //--------------------------------------------------------------------------------
    public void resetLocalTransform()
    {
        mGameObjectTransform.localPosition = Vector3.zero;
        mGameObjectTransform.localRotation = Quaternion.identity;
    }

    //--------------------------------------------------------------------------------
    public void rotateAround(Vector3 turnPoint, Vector3 axis, float angle)
    {
        mGameObjectTransform.RotateAround(turnPoint, axis, angle);
    }


    //--------------------------------------------------------------------------------
    public Bounds getBounds()
    {
        Bounds meshBounds;
        // Prefers the first MeshFilter's mesh bounds and falls back to the first
        // SkinnedMeshRenderer's bounds.
        MeshFilter meshFilter = mGameObject.GetComponentInChildren<MeshFilter>();

        if (meshFilter != null)
        {
            Mesh mesh = meshFilter.mesh;
            meshBounds = mesh.bounds;
        }
        else
        {
            SkinnedMeshRenderer smr = mGameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            meshBounds = smr.bounds;
        }


        Vector3 boundExt = meshBounds.extents;
        // Example: extents (1,2,1) with local scale (2,2,2), mesh center (0,1,0) and local
        // position (0,5,0) give a box centred at (0,6,0) with extents (2,4,2). Rotation is not
        // applied.
        boundExt.Scale(this.mGameObjectTransform.localScale);

        Bounds bounds = new Bounds()
        {
            center = meshBounds.center + mGameObjectTransform.localPosition,
            extents = boundExt
        };

        return bounds;

    }

    public GameObject gameObject
    {
        get { return mGameObject; }
    }

    public float pausedAnimTime
    {
        get { return mPausedAnimTime; }
        set { mPausedAnimTime = value; }
    }

    public bool IsPlayingAnimation(string anim)
    {
        // Asks the Animation about the named state directly, without regard to the tracked clip.
        if (mAnimation != null)
        {
            if (mAnimation.IsPlaying(anim))
            {
                return true;
            }
        }
        return false;
    }

    public bool isPlayingAnimation
    {
        get
        {
            // True only when a clip is tracked and the Animation reports that it is playing.
            if (mAnimation != null && mCurrentAnimation != string.Empty && mAnimation.isPlaying)
            {
                return true;
            }
            return false;
        }
    }

    public SoundThemePlayer animEventSoundThemePlayer
    {
        get { return mAnimEventSoundPlayer; }
    }


    //--------------------------------------------------------------------------------
    protected void createAnimEvents(GrGameObjectData data)
    {
        mAnimEvents = null;
        // An anim-events prefab is optional; when none loads, mAnimEvents stays null and every
        // mirrored call on it is skipped.
        Object resource = Resources.Load(data.getAnimEventsName());

        if (resource)
        {
            GameObject animEventsGameObject = Object.Instantiate(resource) as GameObject;

            if (animEventsGameObject)
            {
                // Parenting the events object under this object makes it follow this object and be
                // destroyed with it.
                animEventsGameObject.transform.parent = gameObject.transform;

                mAnimEvents = animEventsGameObject.GetComponent<Animation>();
                mAnimEventSoundPlayer = animEventsGameObject.GetComponent<SoundThemePlayer>();
                // Hands this wrapper to the sound player found on the events object.
                mAnimEventSoundPlayer.setGameObject(this);
            }
        }
    }
}
