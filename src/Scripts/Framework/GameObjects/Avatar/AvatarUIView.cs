/*
 * Shows an avatar in its own camera viewport and lets the player orbit that camera by dragging.
 * init parents the avatar under this transform, scales it, and fits the render camera's viewport
 * to this object's box as seen by the camera named Camera2d. The camera's animation is frozen at
 * speed zero and sampled by hand, so rotation.y picks a point along the clip and rotation.x
 * becomes a turn around the box midpoint; recalculateCamera redoes both whenever rotation or
 * offset changes. Drags set a rotation velocity that Update integrates and decays, and a double
 * tap animates rotation back to its value at Start.
 */
using UnityEngine;

public class AvatarUIView : MonoBehaviour
{
    public Camera mRenderCamera;
    /// <summary>
    /// Divisor in init: the avatar's scale is multiplied by this object's y scale over this value,
    /// so a 4-unit-tall box with 2.0 doubles the avatar.
    /// </summary>
    public float mAvatarScale = 2.0f;

    // Functional members.
    private float mMaxRotationSpeed = 1.0f; // may want to be a Vector2...
    private Vector2 mRotationDelta = new Vector2(0.0f,0.0f);
    private Vector2 mRotationSensitivity = new Vector2(2.0f, 3.0f);
    
    private Vector2 mRotation = new Vector2(0.0f, 0.5f);  // x is horizontal rotation, y is sample offset.
    private Vector3 mOffset = new Vector3(0.0f, 0.0f, 0.0f);  // x is horizontal scaling, y is absolute vertical offset, z is sample offset.

    private Transform mTransform;    
    private Transform mCameraTransform;
    private Animation mCameraAnimation;

    private UIButton mUIObject;

    /// <summary>
    /// Counts down from mAnimationStartingTime during a double-tap return; rotation is the target
    /// plus mAnimationVector times the remaining fraction.
    /// </summary>
    private float mAnimationTime;
    private float mAnimationStartingTime;
    private Vector2 mAnimationTarget = new Vector2(0.0f, 0.0f);
    private Vector2 mAnimationVector = new Vector2(0.0f, 0.0f);

    /// <summary>
    /// Starts at 10 s so the first tap can never count as a double tap.
    /// </summary>
    private float mTimeSinceLastTap = 10.0f;
    
    /// <summary>
    /// True while dragging; when false, the rotation velocity decays each frame.
    /// </summary>
    private bool inputActive;
    
    private void Awake()
    {
        mTransform = transform;
        if (mRenderCamera != null)
        {
            mCameraTransform = mRenderCamera.transform;
            mCameraAnimation = mRenderCamera.animation;
        }
    }

    private void Start()
    {
        if (mCameraAnimation != null)
        {
            mCameraAnimation.Play(); // we trick this by playing but not letting it run...
            
            AnimationState state = mCameraAnimation[mCameraAnimation.clip.name];
            
            if (state != null)
            {
                // lets turn our animations off
                state.speed = 0;
                // ClampForever holds the clip at its end pose when normalizedTime is set to 1.
                state.wrapMode = WrapMode.ClampForever;
            }
        }

        // Subscribe to input events across the HUD.  Common to all scripts.
        mUIObject = this.gameObject.GetComponent<UIButton>();
        if (mUIObject != null)
        {
            mUIObject.SetInputDelegate(this.onInputEvent);
        }
        
        // The rotation at startup becomes the target that a double tap returns to; by default x is
        // 0 and the clip is sampled halfway.
        mAnimationTarget = rotation;
        recalculateCamera();
    }

    public void init (GrAvatar grAvatar)
    {
        if (mRenderCamera == null || grAvatar == null)
        {
            return;
        }

        // Parent the avatar to this transform, but maintain the scale of the character, local to it's transform.
        grAvatar.setLayer(this.gameObject.layer);

        grAvatar.gameObject.transform.position = this.transform.position;
        grAvatar.gameObject.transform.rotation = this.transform.rotation;
        grAvatar.gameObject.transform.parent = this.transform;
        grAvatar.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        // Avatar scale is multiplied, not set, so any scale the avatar already has is kept in
        // proportion.
        float scaleFactor = transform.localScale.y / mAvatarScale;
        grAvatar.gameObject.transform.localScale = grAvatar.gameObject.transform.localScale * scaleFactor;
        
        Camera camera = null;
        
        // Looked up by name; if no camera matches, the viewport is left unchanged.
        foreach (Camera cam in Camera.allCameras)
        {
            if (cam.name == "Camera2d")
            {
                camera = cam;
                break;
            }
        }
        
        if (camera != null)
        {
            Vector3 avatarMidPt = getMidPoint();
            Vector3 halfScale = transform.localScale / 2.0f;
            // Corners are the midpoint minus and plus half the world scale; for example, P1 (0.2,
            // 0.1) and P2 (0.5, 0.6) give Rect(0.2, 0.1, 0.3, 0.5).
            Vector3 P1 = camera.WorldToViewportPoint(avatarMidPt - halfScale);
            Vector3 P2 = camera.WorldToViewportPoint(avatarMidPt + halfScale);
            
            mRenderCamera.rect = new Rect(P1.x, P1.y, P2.x - P1.x, P2.y - P1.y);
        }
    }

    public void setVisibility(bool b)
    {
        if (mUIObject != null)
        {
            mUIObject.gameObject.active = b;
        }
        
        if (mRenderCamera != null)
        {
            mRenderCamera.enabled = b;
        }
    }

    // Properties
    public Vector3 offset
    {
        set
        {
            if (mOffset != value)
            {
                mOffset = value;
                // z is capped at 0.4, so the camera moves at most 40% of its distance to the
                // midpoint; there is no lower bound.
                if (mOffset.z > 0.4f)
                {
                    mOffset.z = 0.4f;
                }

                recalculateCamera();
            }
        }
        
        get
        {
            return mOffset;
        }
    }

    public Vector2 rotation
    {
        set
        {
            Vector2 vec = value;

            // x wraps by one full turn into -0.5..0.5, for example 0.7 becomes -0.3 and -0.6
            // becomes 0.4; a value beyond one turn, such as 1.7, wraps to 0.7 and is then clamped
            // to 0.5.
            if(vec.x < -0.5f)
            {
                vec.x = 1.0f + vec.x;
            }
            if(vec.x > 0.5f)
            {
                vec.x = vec.x - 1.0f;
            }

            // Compared after wrapping but before clamping; y is clamped to 0..1 because it is used
            // as the clip's normalized time.
            if (mRotation != vec)
            {
                mRotation.x = Mathf.Clamp(vec.x, -0.5f, 0.5f);
                mRotation.y = Mathf.Clamp(vec.y, 0.0f, 1.0f);

                recalculateCamera();
            }
        }
        
        get
        {
            return mRotation;
        }
    }

    public Vector2 rotationSensitivity
    {
        set
        {
            if (mRotationSensitivity != value)
            {
                mRotationSensitivity = value;
            }
        }
        
        get
        {
            return mRotationSensitivity;
        }
    }

    public float maxRotationSpeed
    {
        set
        {
            if (mMaxRotationSpeed != value)
            {
                mMaxRotationSpeed = value;
            }
        }
        
        get
        {
            return mMaxRotationSpeed;
        }
    }

    /// <summary>
    /// While true, input is ignored and updateRotation drives the return animation.
    /// </summary>
    public bool isAnimating
    {
        get
        {
            return mAnimationTime > 0.0f;
        }
    }


    #region Debug

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(getMidPoint(), transform.localScale);
    }

    #endregion //Debug


    #region Update and EZGUI Delegates

    private void Update()
    {
        mTimeSinceLastTap += Time.deltaTime;
        
        updateRotation();
    }

    private void onInputEvent(ref POINTER_INFO ptr)
    {
        if (!isAnimating)
        {
            switch (ptr.evt)
            {
            case POINTER_INFO.INPUT_EVENT.TAP:
                // A second tap within 0.5 s starts a 0.75 s return to mAnimationTarget and stops
                // any drag velocity.
                if (mTimeSinceLastTap < 0.5f) // under half a second, this is a double tap.
                {
                    mRotationDelta = new Vector2(0.0f, 0.0f);
                    mAnimationVector = rotation - mAnimationTarget;
                    mAnimationTime = mAnimationStartingTime = 0.75f;
                }
                
                mTimeSinceLastTap = 0.0f;
                inputActive = false;
                    
                break;
            case POINTER_INFO.INPUT_EVENT.DRAG:
                Vector2 delta = new Vector2(ptr.inputDelta.x, ptr.inputDelta.y);
                mRotationDelta = delta;

                float absDeltaX = Mathf.Abs(mRotationDelta.x);
                float absDeltaY = Mathf.Abs(mRotationDelta.y);
                // Axis lock: when both axes move and one is under 0.8 of the other, the smaller is
                // dropped; (10, 5) becomes (10, 0), while (10, 9) keeps both.
                if (absDeltaX > 0.00001f && absDeltaY > 0.00001f)
                {
                    if (absDeltaY / absDeltaX < 0.8f)
                    {
                        mRotationDelta.y = 0.0f;
                    }
                    else if (absDeltaX / absDeltaY < 0.8f)
                    {
                        mRotationDelta.x = 0.0f;
                    }
                }

                // Scaled by sensitivity and frame time here, and by frame time again when
                // updateRotation applies it.
                mRotationDelta.Scale(rotationSensitivity * Time.deltaTime);
                inputActive = true;

                break;
            case POINTER_INFO.INPUT_EVENT.PRESS:
                break;
            // Released, on or off the control.
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
                inputActive = false;
                break;
            default:
                break;
            }
        }
    }
    
    #endregion //Update and Delegates


    #region Static Update Helper Functions
    
    private void recalculateCamera()
    {
        // Without a camera animation nothing is recomputed, neither the offset nor the turn.
        if (mCameraAnimation == null)
        {
            return;
        }
        else // clear the verticle offset...
        {
            AnimationState state = mCameraAnimation[mCameraAnimation.clip.name];
            
            if (state != null)
            {
                state.enabled = true;
                // Sampling the clip first lets it pose the camera before the offset and turn below
                // are added on top.
                state.normalizedTime = rotation.y;
                mCameraAnimation.Sample();
                state.enabled = false;
            }
        }
                
        // Get the offset from the Midpoint along the boresight.
        Vector3 vecDist = getMidPoint() - mCameraTransform.position;
        // Distance to the midpoint along the view direction; with a distance of 10 and z 0.4, the
        // camera moves 4 units forward.
        float cameraDistance = Vector3.Dot(vecDist, mCameraTransform.forward);
        Vector3 offset = mOffset.z * cameraDistance * mCameraTransform.forward;
        mCameraTransform.position += offset;
                
        // One turn maps to 360 degrees, so x 0.25 orbits 90 degrees around this transform's up
        // axis through the midpoint.
        mCameraTransform.RotateAround(getMidPoint(), mTransform.up, rotation.x * 360f);
    }

    private void updateRotation()
    {
        if (isAnimating)
        {
            // On the last frame rotation snaps exactly to the target instead of overshooting.
            if (mAnimationTime - Time.deltaTime <= 0.0f)
            {
                rotation = mAnimationTarget;
                mAnimationTime = 0.0f;
            }
            else
            {
                // For example, with a start of 0.75 s and 0.375 s left, rotation is halfway
                // between the start value and the target.
                rotation = mAnimationTarget + mAnimationVector * (mAnimationTime / mAnimationStartingTime);
                mAnimationTime -= Time.deltaTime;
            }
        }
        else
        {
            mRotationDelta = Vector2.ClampMagnitude(mRotationDelta, mMaxRotationSpeed);
            
            if (!inputActive)
            {
                decayRotation();
            }
            
            rotation += mRotationDelta * Time.deltaTime;
        }
    }

    private void decayRotation()
    {
        // Scales the velocity by 1 - 2·dt each frame; at 30 fps that is about 0.933, halving it in
        // about a third of a second.
        mRotationDelta *= (1.0f - Time.deltaTime * 2.0f);
    }

    private Vector3 getMidPoint()
    {
        // Cached here as well, so this works when called before Awake, such as from OnDrawGizmos
        // in the editor.
        if (mTransform == null)
        {
            mTransform = transform;
        }
        
        // The box is taken to rise from the pivot, so its centre lies half the local y scale above
        // the position.
        return (mTransform.position + (mTransform.up * mTransform.localScale.y * 0.5f));
    }

    #endregion // Static
}
