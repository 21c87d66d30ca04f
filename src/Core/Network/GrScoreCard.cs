/*
 * Shows a floating score label built from a prefab and animates it until it reports itself
 * inactive. In Stampede mode the constructor loads a prefab with Score, Status and Combo texts; in
 * other modes it loads a plain prefab with Score and Status only. In Stampede mode, update pins
 * the label to a world position projected through the active game camera and fades it out over
 * mFadeTime. In other modes it drifts upward on screen. The owner polls Active and calls destroy
 * to remove the GameObject.
 */
using System;
using UnityEngine;

public class GrScoreCard
{
    public enum eType
    {
        None = 0,
        XP,
        Coins,
        Cash,
        Energy,
        Time,
        
        count
    };

    /// <summary>
    /// The instantiated GameObject; it is null after destroy, and update then returns at once.
    /// </summary>
    private GameObject mScorePrefabValue;
    private SpriteText mScoreText;
    private SpriteText mStatusText;
    /// <summary>
    /// Found only in Stampede mode and null otherwise, so the combo setters do nothing outside
    /// Stampede.
    /// </summary>
    private SpriteText mComboText;
    private bool       mActive;
    private float      mFadeTime;
    private float      mTimer;
    private Vector3    mWorldPosition;
    private Camera     mRenderCamera;
    /// <summary>
    /// Scales how fast the timer uses up the fade time; a value of 2 halves the visible time.
    /// </summary>
    private int        mFadeMultiplier;
    public  GrScoreCard(Camera renderCamera)
    {
        mRenderCamera = renderCamera;
        if (Globals.sGameMode == Globals.EGameMode.Stampede)
        {
            mScorePrefabValue = GameObject.Instantiate(Resources.Load("Core/GUI/Generic/UiPrefabStampedeScoreCard")) as GameObject;

            // find the combo text object
            GameObject comboObject = GrUnity.findChild(mScorePrefabValue, "Combo");
            mComboText = comboObject.GetComponent<SpriteText>();
        }
        else
        {
            mScorePrefabValue = GameObject.Instantiate(Resources.Load("Core/GUI/Generic/UiPrefabScore")) as GameObject;
        }

        // find the score text object
        GameObject scoreObject = GrUnity.findChild(mScorePrefabValue, "Score");
        mScoreText = scoreObject.GetComponent<SpriteText>();

        // find the status text object
        GameObject statusObject = GrUnity.findChild(mScorePrefabValue, "Status");
        mStatusText = statusObject.GetComponent<SpriteText>();
        
        // set default fade time
        mFadeTime = 2.0f;
        mTimer    = 0.0f;
        mFadeMultiplier = 1;
        
        mActive = true;
    }

    public void setScreenPositionForScoreCard(Vector3 screenPosition)
    {
        mScorePrefabValue.transform.position = screenPosition;
    }
    
    public void setStatusColor(Color color)
    {
        mStatusText.Color = color;
    }

    public void setScoreColor(Color color)
    {
        mScoreText.Color = color;
    }

    public void setComoboColor(Color color)
    {
        if(mComboText != null)
        {
            mComboText.Color = color;
        }
    }

    public void destroy()
    {
        if (mScorePrefabValue != null)
        {
            UnityEngine.Object.Destroy(mScorePrefabValue);
            mScorePrefabValue = null;
        }
    }

    /// <summary>
    /// A score of zero or below hides the score text instead of showing +0. Time scores use the
    /// localized core:scorecard_time format, and every other type shows +N, for example +25. The
    /// color is reset to opaque white.
    /// </summary>
    public void setScore(int score, eType type)
    {
        if (score <= 0)
        {
            mScoreText.Hide(true);
            return;
        }

        switch(type)
        {
            case eType.Time:
            {                    
                mScoreText.Text = string.Format(GrUtils.getLocalizedString("core:scorecard_time"), score);
                break;
            }
            default:
            {
                mScoreText.Text = string.Format("+{0}", score);
                break;
            }
        }

            mScoreText.Color = Color.white;

    }

    /// <summary>
    /// Only combos above 1 are shown, for example as 3X.
    /// </summary>
    public void setCombo(int combo)
    {
        if(mComboText != null)
        {
            if (combo >1)
            {
                // show the combo text
                mComboText.Text = string.Format("{0}X", combo);
                mComboText.Hide(false);
            }
            else
            {
                mComboText.Hide(true);
            }
        }
    }
    
    /// <summary>
    /// Dividing by Time.timeScale turns scaled frame time back into real time, so the label moves
    /// and fades at the same speed in slow motion.
    /// </summary>
    public void update(float deltaTime)
    {
        if(mScorePrefabValue == null)
        {
            return;
        }

        // move scorecard up and increase fade timer
        mTimer += deltaTime/Time.timeScale;

        if (Globals.sGameMode == Globals.EGameMode.Stampede)
        {
            setPositionOnScreen();
            // make it fade away using the fade time
            Color tempScoreColor = mScoreText.Color;
            Color tempStatusColor = mStatusText.Color;
            // Alpha runs from 1 down to 0 and below. With the 2 s default and multiplier 1, it is
            // 0.75 at 0.5 s and 0 at 2 s, which marks the card inactive.
            float fadeValue = (mFadeTime - mTimer*mFadeMultiplier) / mFadeTime;
            setScoreColor(new Color(tempScoreColor.r, tempScoreColor.g, tempScoreColor.b, fadeValue));           
            setStatusColor(new Color(tempStatusColor.r, tempStatusColor.g, tempStatusColor.b, fadeValue));
            if (mComboText != null)
            {
                Color tempComboColor = mScoreText.Color;
                setComoboColor(new Color(tempComboColor.r, 
                                         tempComboColor.g, 
                                         tempComboColor.b, 
                                         fadeValue));
            }

            if (mScoreText.Color.a <= 0.0f)
            {
                mActive = false;
            }
        }
        else
        {
            Vector3 position = mScorePrefabValue.transform.position;
            // Rises 100 to 120 units per real second, with a new random speed each frame, and goes
            // inactive once it is above half the screen height plus 30.
            position.y += deltaTime / Time.timeScale * UnityEngine.Random.Range(100f, 120f);
            mScorePrefabValue.transform.position = position;

            if (mScorePrefabValue.transform.position.y > ((Screen.height / 2.0f) + 30.0f))
            {
                mActive = false;
            }
        }
    }
    
    public void setStatus(string status)
    {
        if(status == string.Empty ||
           status == "0")
        {
            mStatusText.Hide(true);
        }
        else
        {
            mStatusText.Text = status;
            mStatusText.Hide(false);
        }    
    }

    public void setWorldPosition(Vector3 position)
    {
        // The label's anchor sits 0.30 world units above the given point.
        mWorldPosition = position + (Vector3.up * 0.30f);
        setPositionOnScreen();
    }

    /// <summary>
    /// Replaces the multiplier rather than adding to it.
    /// </summary>
    public void increaseFadeMultiplier(int multiplier)
    {
        mFadeMultiplier = multiplier;
    }

    public void setFadeTime(float time)
    {
        mFadeTime = time;
    }

    public Vector3 position
    {
        get { return mScorePrefabValue.transform.position; }
    }

    public bool Active
    {
        get { return mActive; }
    }

    /// <summary>
    /// Projects the world point to screen pixels with the active game camera, divides by the screen
    /// size to get a viewport point, and then maps that into the render camera's world space with z
    /// fixed at 1. The active camera must be a GrGameCamera, or the cast throws.
    /// </summary>
    private void setPositionOnScreen()
    {
        GrGameCamera gameCamera = (GrGameCamera)GrSingleton<GrCameraManager>.getInstance().getActive();
        Vector3 screenPosition = gameCamera.getWorldToScreenPoint(mWorldPosition);
        screenPosition = mRenderCamera.ViewportToWorldPoint(new Vector3(screenPosition.x / Screen.width,screenPosition.y / Screen.height, 0));
        screenPosition.z = 1;
        mScorePrefabValue.transform.position = screenPosition;
    }

};
