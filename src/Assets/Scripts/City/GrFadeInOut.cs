/*
 * StartFade sets a from-colour, a to-colour and a duration; Update lerps the overlay colour each
 * frame and, at the end, returns to Idle and fires the registered callback; OnGUI draws that
 * colour over the whole screen, tinting a white pixel it builds on first use.
 */
using UnityEngine;

// Fades a colour over the screen (a camera component): from one colour to another in a time, then calls back.
public class GrFadeInOut : MonoBehaviour
{
    public enum eState
    {
        Idle,
        Fading,
    }

    public delegate void FadeFinishCallback();

    private eState mState = eState.Idle;
    private Color mStartColor = Color.clear;
    private Color mEndColor = Color.clear;
    private Color mColor = Color.clear;
    private float mDuration;
    private float mTime;
    private FadeFinishCallback mCallback;
    private Texture2D mTexture;

    public void StartFade(Color startColor, Color endColor, float duration)
    {
        mStartColor = startColor;
        mEndColor = endColor;
        mDuration = duration;
        mTime = 0.0f;
        mColor = startColor;
        mState = eState.Fading;
    }

    public void setFadeFinishCallBack(FadeFinishCallback callback)
    {
        mCallback = callback;
    }

    public void SetScreenOverlayColor(Color color)
    {
        mColor = color;
    }

    public eState getState()
    {
        return mState;
    }

    void Update()
    {
        if (mState != eState.Fading)
        {
            return;
        }
        mTime += Time.deltaTime;
        // A zero or negative duration jumps straight to the end colour on the first frame; for
        // example, a duration of 2 s at mTime 0.5 gives t = 0.25.
        float t = (mDuration > 0.0f) ? Mathf.Clamp01(mTime / mDuration) : 1.0f;
        mColor = Color.Lerp(mStartColor, mEndColor, t);
        if (t >= 1.0f)
        {
            mState = eState.Idle;
            // The callback is cleared before it is called, so it runs once, and a new callback or
            // fade that it sets up is not undone afterwards.
            FadeFinishCallback callback = mCallback;
            mCallback = null;
            if (callback != null)
            {
                callback();
            }
        }
    }

    void OnGUI()
    {
        if (mColor.a <= 0.0f)
        {
            return;
        }
        if (mTexture == null)
        {
            mTexture = new Texture2D(1, 1);
            mTexture.SetPixel(0, 0, Color.white);
            mTexture.Apply();
        }
        Color old = GUI.color;
        GUI.color = mColor;
        GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), mTexture);
        GUI.color = old;
    }
}
