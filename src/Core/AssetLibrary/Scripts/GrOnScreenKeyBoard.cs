/*
 * Opens the touch-screen keyboard and polls it every frame. When the user confirms, the text, cut
 * to at most 140 characters, becomes the Facebook caption, sign-in starts if needed, and the
 * caption selection UI is created. If the keyboard closes without confirming, the photo is
 * cancelled. initialize must run before the first Update, because Update reads mKeyPad.
 */
using UnityEngine;

public class GrOnScreenKeyBoard : MonoBehaviour
{
    /// <summary>
    /// Makes the done branch run only once after each initialize.
    /// </summary>
    public bool setFaceBookCaption = false;

    TouchScreenKeyboard mKeyPad;
    public string defaultText;

    public void initialize()
    {
        mKeyPad = TouchScreenKeyboard.Open(defaultText, TouchScreenKeyboardType.Default);
        GrDebug.log("OSK: Created.");

        setFaceBookCaption = false;

    }

    void OnDestroy()
    {
        GrDebug.log("OSK: Destroyed.");
    }

    void Update()
    {
        defaultText = mKeyPad.text;

        if (mKeyPad.done)
        {
            if (!setFaceBookCaption)
            {
                GrSingleton<GrFaceBook>.instance.FaceBookCaption = (defaultText != null && defaultText.Length > 140) ? defaultText.Substring(0, 140) : defaultText;

                // When the user is already signed in, nothing more happens here. With a valid
                // session but no sign-in, the photo frame is removed before signing in.
                if (GrSingleton<GrFaceBook>.instance.getUserSignedIn() || GrSingleton<GrFaceBook>.instance.getValidityOfSession())
                {

                    if (!GrSingleton<GrFaceBook>.instance.getUserSignedIn())
                    {
                        GrSingleton<GrFaceBook>.instance.destroyPhotoFrame();
                        GrSingleton<GrFaceBook>.instance.signInUser();
                    }
                }
                else
                {

                    GrSingleton<GrFaceBook>.instance.signInUser();
                }

                setFaceBookCaption = true;

                GrSingleton<GrFaceBook>.instance.createCaptionSelectionAndroid();

            }
        }

        // Not done and no longer active counts as cancelled; because this is checked every frame,
        // cancelPhoto is called each frame while that holds.
        if (!mKeyPad.done && !mKeyPad.active)//canceled
        {
            GrSingleton<GrFaceBook>.instance.cancelPhoto();
        }
    }

}
