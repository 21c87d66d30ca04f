/*
 * Plays one stream of sounds on two AudioSources, so a new clip can fade in on one while the
 * previous clip fades out on the other. init must add the sources before play is called. Fades
 * advance through GrAudioManager.update; this class's update only refreshes volumes and frees
 * finished slots.
 */
using UnityEngine;

public class GrAudioTrack
{
	const int					kBufferSize = 2;
	const float					kFadeTime = 1.0F;
	
	public GrAudioTrack()
	{
		mCurrent = 0;
		mSources = new AudioSource[kBufferSize];
		mAudioObjects = new GrAudioObject[kBufferSize];
	}

	public void		init(GameObject main)
	{
		for(int loop = 0; loop < kBufferSize; loop ++)
		{
			AudioSource source = main.AddComponent<AudioSource>();
			source.playOnAwake = false;
			mSources[loop] = source;
		}
	}

	
	public void		stop()
	{
		stop(kFadeTime);
	}
	
	public void		stop(float fadeTime)
	{
		stopBuffer(mCurrent, fadeTime);
	}
	
	public GrAudioObject play(string name)
	{
		return play(name, kFadeTime);
	}
	
	public GrAudioObject play(string name, float fadeTime)
	{
		// Swap to the next source.
		int lastBuffer = mCurrent;
						
		// Create the clip.
		var audioObject = GrAudioManager.instance.createAudioClip(name);
		if(audioObject==null)
		{
			return null;
		}
		
		// If it is the same clip as last time exit out.
		GrAudioObject oldAudioObject = mAudioObjects[mCurrent];
		// Asking again for the clip already in the current slot leaves that clip playing and
		// returns null.
		if(oldAudioObject!=null && (oldAudioObject.getClip()==audioObject.getClip()))
		{
			return null;
		}

		// Alternates between 0 and 1 on successive calls.
		if(++mCurrent >= kBufferSize)
		{
			mCurrent = 0;
		}
		var source = mSources[mCurrent];	

		GrAudioObject	nextAudioObject = mAudioObjects[mCurrent];
		// A slot still fading out from an earlier swap is cut off so that its source can be
		// reused.
		if(nextAudioObject!=null && !nextAudioObject.isFinished())
		{
			nextAudioObject.stop(0.0F);
		}

		// Add to the source.
		audioObject.setSource(source);
		// Fade-in and fade-out share fadeTime, which gives a crossfade; with 0, the old clip stops
		// at once.
		audioObject.play(fadeTime);
		mAudioObjects[mCurrent] = audioObject;
		
		// Stop the previous clip.
		stopBuffer(lastBuffer, fadeTime);
		
		return audioObject;
	}

	public void		update(float deltaTime)
	{
		for(int loop = 0; loop < kBufferSize; loop ++)
		{
			if(mAudioObjects[loop] == null) 
			{ 
				continue; 
			}

			mAudioObjects[loop].setVolumeOnSource();

			if(mAudioObjects[loop].isFinished())
			{
				mAudioObjects[loop] = null;
			}
		}
	}
	
	void			stopBuffer(int bufferIndex, float fadeTime)
	{
		GrAudioObject audioObject = mAudioObjects[bufferIndex];
		if(audioObject!=null)
		{
			audioObject.stop(fadeTime);
		}
	}
	
	int					mCurrent;
	AudioSource[] 		mSources;
    GrAudioObject[]		mAudioObjects;
}
