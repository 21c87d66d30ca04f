/*
 * PlaySoundEvent makes a child object with its own AudioSource and plays the found clip on it;
 * Update walks the tracked sources and destroys each one's object once it has stopped playing, and
 * drops entries already destroyed elsewhere.
 */
using UnityEngine;
using System.Collections.Generic;

// Plays named sound events (animation events, pickups, bullet time) from the audio data,
// as "<theme>_<event>" when a base theme is set, else by the event name; each on a source of its own.
public class SoundThemePlayer : MonoBehaviour
{
    public string baseTheme;

    private GrGameObject mGameObject;
    private List<AudioSource> mSources = new List<AudioSource>();

    public void setBaseTheme(string theme)
    {
        baseTheme = theme;
    }

    public void setGameObject(GrGameObject gameObject)
    {
        mGameObject = gameObject;
    }

    public AudioSource PlaySoundEvent(string eventName)
    {
        GrAudioManager audioManager = GrSingleton<GrAudioManager>.instance;
        GrAudioObject audioObject = null;
        if (!string.IsNullOrEmpty(baseTheme))
        {
            audioObject = audioManager.createAudioClip(baseTheme + "_" + eventName);
        }
        // A themed clip that does not exist falls back to the plain event name; when neither
        // exists, nothing is created and null is returned.
        if (audioObject == null)
        {
            audioObject = audioManager.createAudioClip(eventName);
        }
        if (audioObject == null)
        {
            return null;
        }

        GameObject soundObject = new GameObject(eventName);
        // Parenting the sound to the linked game object makes it follow that object.
        soundObject.transform.parent = (mGameObject != null) ? mGameObject.gameObject.transform : transform;
        soundObject.transform.localPosition = Vector3.zero;
        AudioSource source = soundObject.AddComponent<AudioSource>();
        audioObject.setSource(source);
        audioObject.play(0.0f);
        mSources.Add(source);
        return source;
    }

    private void Update()
    {
        // Walking backwards keeps the indices valid while entries are removed.
        for (int i = mSources.Count - 1; i >= 0; i--)
        {
            if (mSources[i] == null || !mSources[i].isPlaying)
            {
                if (mSources[i] != null)
                {
                    Destroy(mSources[i].gameObject);
                }
                mSources.RemoveAt(i);
            }
        }
    }
}
