/*
 * Plays one clip on an assigned AudioSource through the states Idle, FadingIn, Playing, FadingOut
 * and Finished, with optional callbacks taken from its GrAudioData. Calls must run setData, then
 * setSource, then play. update advances fades once per frame and then pushes the volume to the
 * source. Stopping, faded or immediate, ends in Finished, after which the owners drop the object.
 */
using UnityEngine;

public class GrAudioObject
{
	enum eState
	{
		Idle=0,
		FadingIn,
		Playing,
		FadingOut,
		Finished
	}
	
	public GrAudioObject(AudioClip audioClip)
	{
		mClip = audioClip;
		mState = eState.Idle;
		
		mDstVolume = 1.0F;
		mCurrentVolume = 0.0F;
		mActualVolume = -1.0F;
		mForceStop = false;
		mCallBackDone = false;
	}

	~GrAudioObject()
	{
	}
	
	public void setData(GrAudioData data)
	{
		mData = data;
		mDstVolume = mData.maxVolume;
	}
	
	public void setSource(AudioSource source)
	{
		mSource = source;
		mSource.clip = mClip;
		// Reads mData, so setData must come first.
		mSource.loop = mData.isLoop;
		mSource.volume = 1.0F;
		mSource.Stop();
	}
	
	public void play(float fadeInTime)
	{
		if(fadeInTime>0.0F)
		{
			mState = eState.FadingIn;
			mTotalFadeTime = fadeInTime;
			mCurrentFadeTime = 0.0F;
			mCurrentVolume = 0.0F;
			mActualVolume = 0.0F;
		}
		else
		{
			mCurrentVolume = mDstVolume;
			mState = eState.Playing;
		}
		setVolumeOnSource();
		
		mSource.Play();
	}
	
	public AudioClip	getClip()
	{
		return mClip;
	}
	
	public GrAudioData getData()
	{
		return mData;
	}
	
	public int getType()
	{
		return (int)mData.audioType;
	}
	
	public void setVolumeOnSource()
	{
		var type = getData().audioType;
		
		// The source volume is the fade level times the per-type scale times the master volume.
		// For example, maxVolume 0.8 halfway through a fade-in gives 0.4, a type scale of 0.5
		// gives 0.2, and a MusicVolume of 0.5 leaves 0.1. Ui matches neither branch and skips the
		// master.
		float typeVolume = 1.0F;
		if (type == GrAudioManager.eAudioSourceType.Music || type == GrAudioManager.eAudioSourceType.Stinger)
		{
			typeVolume = GrAudioManager.instance.MusicVolume;
		}
		else if (type == GrAudioManager.eAudioSourceType.Environment || type == GrAudioManager.eAudioSourceType.Effect)
		{
			typeVolume = GrAudioManager.instance.SFXVolume;
		}
						
		var volumeScale = GrAudioManager.instance.getAudioTypeVolume(mData.audioType);

		mActualVolume = mCurrentVolume*volumeScale;

		if (mSource != null)
		{
			mSource.volume = mActualVolume*typeVolume;
		}
	}

	public void update(float deltaTime)
	{
		switch(mState)
		{
			case eState.FadingIn:
			{
				mCurrentFadeTime += deltaTime;
				if(mCurrentFadeTime >= mTotalFadeTime)
				{
					mCurrentFadeTime = mTotalFadeTime;
					mState = eState.Playing;
				}
				
				// Linear ramp: with a 2 s fade and 0.5 s elapsed, the level is a quarter of
				// mDstVolume. Elapsed time is clamped, so the ramp ends exactly at mDstVolume.
				mCurrentVolume = mDstVolume * (mCurrentFadeTime/mTotalFadeTime);
				break;
			}
			
			case eState.FadingOut:
			{
				mCurrentFadeTime += deltaTime;
				
				if(mCurrentFadeTime >= mTotalFadeTime)
				{
					mCurrentFadeTime = mTotalFadeTime;
					internalStop();
				}
				
				// Ramps down to 0 from the level held when stop was called, so a fade-out begun
				// mid fade-in starts from that partial level.
				mCurrentVolume = mInitialFadeVolume * (1.0F - (mCurrentFadeTime/mTotalFadeTime));
				break;
			}
			
			case eState.Playing:
			{
				// mCallBackDone makes the timed callback fire only once; the default CallbackTime
				// of -1 disables it.
				if((mData.callbackState == "Playing") && (mData.CallbackTime > 0.0F) && !mCallBackDone)
				{
					if(mSource.time >= mData.CallbackTime)
					{						
						mCallBackDone = true;
						checkForCallBack();
					}
				}

				// A looping source never ends here; only stop can finish it.
				if(mSource!=null && !mSource.loop && !mSource.isPlaying)
				{
					internalStop();
				}

				break;
			}
		}

		setVolumeOnSource();
    }
	
	public void stop(float fadeTime)
	{
		// FadingOut is entered only here, so every fade-out sets mForceStop. The Finished callback
		// therefore fires only when a non-looping clip reaches its end on its own.
		mForceStop = true;
		
		if(fadeTime==0.0F)
		{
			internalStop();
			return;
		}
		
		mTotalFadeTime = fadeTime;
		mCurrentFadeTime = 0.0F;
		mInitialFadeVolume = mCurrentVolume;
		mState = eState.FadingOut;
	}
	
    public bool isFinished()
    {
        return (mState == eState.Finished);
    }
    
    void	checkForCallBack()
    {
    	switch (mData.callbackType)
    	{
    		case GrAudioData.eCallbackType.Invalid:
    			break;
    	
    		case GrAudioData.eCallbackType.PlayAudio:
    		{
    			// Goes through the music track, so the new clip crossfades with the current music.
    			GrAudioManager.getInstance().play2d(GrAudioManager.eAudioSourceType.Music, mData.callbackArg);
    			break;
  			}
  
    		case GrAudioData.eCallbackType.LoadScene:
    		{
    			// Load the level.
    			Main.instance.loadScene(mData.callbackArg);
    			break;
    		}
    		
    	}
    }
    
    void	internalStop()
    {	
    	mSource.Stop();
        GrDebug.log("Stopped " + mClip.ToString()+" ("+GetHashCode()+")");
        mState = eState.Finished;
        
        if (mData.callbackState == "Finished" && !mForceStop && !mData.isLoop)
        {
        	checkForCallBack();
        }
    }
	
	AudioClip				mClip;
	AudioSource				mSource;
	GrAudioData				mData;
	
	eState					mState;
	bool					mForceStop;
	
	float					mCurrentFadeTime;
	float					mTotalFadeTime;
	float					mInitialFadeVolume;	
	
	float					mCurrentVolume;
	float					mActualVolume;


	float					mDstVolume;
	bool					mCallBackDone;
}
