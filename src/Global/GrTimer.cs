using UnityEngine;

// A class used to Time and control the Time of a game.
public class GrTimer
{
	// Creates a class at time 0
	public GrTimer()
	{
		mTime = 0.0f;
		mDestSpeedFactor = mTimeSpeedFactor;
		mDestDelayTime = 1.0f;
		mDelayTimer = 0.0f;
	}
	
	// Returns the internal time to zero.
	public void resetTime()
	{
		mTime = 0.0f;
	}
	
	// Updates the time of the game.
	public void update(float deltaTime)
	{
		mTime = mTime + deltaTime;

		if(mTimeSpeedFactor != mDestSpeedFactor)
		{
			// Dividing by the factor undoes the slow-down, so the blend delay is measured
			// unscaled. For example, a delta of 0.01 at factor 0.5 counts 0.02.
			float scaledTime = deltaTime / mTimeSpeedFactor;
			GrDebug.assert(scaledTime >= 0);
			mDelayTimer = mDelayTimer + scaledTime;
			if(mDelayTimer > mDestDelayTime)
			{
				mTimeSpeedFactor = mDestSpeedFactor;
			}
			else
			{
				GrDebug.assert(mDelayTimer >= 0);
				// This reduces to mDelayTimer / mDestDelayTime. For example, from 1 towards 0.25
				// over 2 with 1 elapsed, diff is 0.5 and the factor is 0.625.
				float diff = 1.0f - (((float)mDestDelayTime - mDelayTimer)/((float)mDestDelayTime));
				
				if(diff > 1.0f)
				    diff = 1.0f;
				else if(diff < 0.0f)
				    diff = 0.0f;

				mTimeSpeedFactor = mPrevSpeedFactor + (mDestSpeedFactor - mPrevSpeedFactor) * diff;
			}

			setSpeedFactor();
		}
	}
	
	// Sets the time to normal.
	public void resetSpeedFactor()
	{
        UnityEngine.Time.timeScale = 1.0f;
		mTimeSpeedFactor = 1.0f;
		mDestSpeedFactor = 1.0f;
		mDestDelayTime = 0.0f;
	}
	
	// sets the time to a specific scale so you can have slow motion.
	public void setTimeScaleFactor(float value, float delayTime)
	{
		GrDebug.assert(delayTime>=0);
		GrDebug.assert(value >= 0 && value <= 1.0f, string.Format("value {0} out of range.", value));
		
		value = GrMaths.Clamp( value, 0.0f, 1.0f );

		// Blending starts from the current factor, so a change made mid-blend carries on from
		// where the last one stopped.
		mPrevSpeedFactor = mTimeSpeedFactor;
		mDestSpeedFactor = value;
		
		// A delay of zero or less applies at once. update then does nothing more, because the
		// factors already match.
		if(delayTime <= 0.0f)
		{
			mTimeSpeedFactor = mDestSpeedFactor;
			setSpeedFactor();
		}		
		
		mDestDelayTime = delayTime;
		mDelayTimer = 0.0f;
	}
	
	#region GrTimer Accessors
	
	// Returns the the time speed factor of the game.
	public float timeSpeedFactor
	{
		get
		{
			return mTimeSpeedFactor;
		}
	}
	
	// return the time of the game external from the speed factor.
	public float time
	{
		get
		{
			return mTime;
		}
	}
	#endregion
	
	#region GrTimer Private Member Data
	
	// Internal funcition to scale the time of the game.
	private void setSpeedFactor()
	{
		GrDebug.assert(mTimeSpeedFactor >= 0);
		UnityEngine.Time.timeScale = mTimeSpeedFactor;
	}
	
	// The internal time of the game external from this class.
	private float mTime;
	
	// The current delay to the time speed factor change.
	private float mDelayTimer;
	
	// The destination delay to the time speed factor change.
	private float mDestDelayTime;
	
	// The time speed factor of the game.
	private float mTimeSpeedFactor = 1.0f;
	
	// The previous time speed factor of the game.
	private float mPrevSpeedFactor = 1.0f;
	
	// The destination speed factor.
	private float mDestSpeedFactor = 1.0f;
	
	#endregion
}
