/*
 * Base class for a job that retries on failure, with subclasses driving its four states. A job is
 * constructed Idle, start() moves it to Running, and a subclass's update() work ends by calling
 * setFinished() or setError(). setError() sends the job back to Idle so start() can run it again,
 * until the retry budget is used up; after that it marks the job Failed. Each logged step goes
 * through addMessage, tagged with a per-instance id drawn from a counter shared by all jobs.
 */
using UnityEngine;

//-----------------------------------------------------------------------------

public class GrICloudJob
{
	//-------------------------------------------------------------------------
	// Types
	//-------------------------------------------------------------------------
	
	public enum eState
	{
		Idle,
		Running,
		Finished,
		Failed
	}
	
	//-------------------------------------------------------------------------
	// Public Interface
	//-------------------------------------------------------------------------
	
	#region Public Functions
	
	public GrICloudJob()
	{
		// The static counter is shared by every instance and bumped after its value is copied, so
		// the first job gets id 0, the next 1, and so on; nothing resets it.
		mJobId		= sJobId++;		

		mState		= eState.Idle;
		mRetryCount	= 0;
		
		addMessage("Created.");
	}
	
	//-------------------------------------------------------------------------	
	
    public virtual void start()
    {
		GrDebug.assert(mState == eState.Idle);
		
		mState = eState.Running;
		
		addMessage("Starting...");
    }

	//-------------------------------------------------------------------------
	
    public virtual void update()
	{
		GrDebug.assert(mState == eState.Running);
	}
	
	#endregion
	
	//-------------------------------------------------------------------------
	
	#region Properties
	
	public eState state
	{
		get { return mState; }
	}

	#endregion
	
	//-------------------------------------------------------------------------
	// Protected Interface
	//-------------------------------------------------------------------------
	
	#region Protected Functions

	protected void setFinished()
	{
		GrDebug.assert(mState == eState.Running);
		
		mState = eState.Finished;
		
		addMessage("Finished.");
	}

	//-------------------------------------------------------------------------

	protected void setError()
	{
		// With kMaxRetryCount at 3, the first three errors each return the job to Idle, which
		// start() asserts, so it can be started again; the fourth error finds mRetryCount at 3 and
		// marks the job Failed. Unlike the other transitions, this one logs no message.
		if (mRetryCount < kMaxRetryCount)
		{
			mRetryCount++;
			mState = eState.Idle;
		}
		else
		{
			mState = eState.Failed;
		}
	}

	//-------------------------------------------------------------------------
	
	protected void addMessage(string text)
	{
		GrConsole console = GrConsole.getInstance();
		// ToString() is virtual, so a subclass that overrides it gets its own description into
		// every log line.
		console.addMessage(GrConsole.eType.Network, "iCloud job " + mJobId + " (" + ToString() + "): " + text);
	}

	#endregion
	
	//-------------------------------------------------------------------------
	// Data
	//-------------------------------------------------------------------------
	
	#region Data
		
	eState mState;
	int mJobId;
	
	static int sJobId = 0;
	
	int mRetryCount;
	protected readonly int kMaxRetryCount = 3;
	
	#endregion
}
