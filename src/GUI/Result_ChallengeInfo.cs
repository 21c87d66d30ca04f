/*
 * Plays queued challenge-complete transitions one at a time. Each transition shows its trophy with
 * a fanfare effect, fills the trophy frame's date, progress and title texts, and plays its
 * challenge's sheen. When the sheen finishes, onChallengeSheenDone clears the playing flag,
 * notifies listeners, and either schedules the next transition or, once the queue is empty, fades
 * all completed challenges on the panel. mTransitionIsPlaying and mTransitions are shared by these
 * methods, so at most one sheen is played at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using EZGUI;
using Scoring;

public class Result_ChallengeInfo : MonoBehaviour {

    /// <summary>
    /// Data for one queued step: the challenge whose sheen is played, an optional trophy object to
    /// activate, and the texts for the trophy frame.
    /// </summary>
    public class ChallengeCompleteTransition
    {
        public Event_ChallengeComplete challenge = null;
        public GameObject trophy = null;
        public string textTitle = string.Empty;
        public string textDate = string.Empty;
        public string textProgress = string.Empty;
    }

    public SpriteText 		titleText;
    public Transform 		trophyHandle;
    public ChallengePanel   panel;

    public UIButton 		nextButton;
    public float 			transitionFirstDelay = 1.5f;
    public float 			transitionDelay = 1.5f;
    public GameObject 		fxFanFare;
    public bool 			autoPlay = true;

    private List<ChallengeCompleteTransition>	mTransitions;
    private bool 								mTransitionIsPlaying;

    public delegate void ChallengeCallback();
    public Result_ChallengeInfo.ChallengeCallback onChallengeTransitionEnd = null;

    private Trophy_info 						mTrophyFrame;
    
    void Awake()
    {
        mTransitions = new List<ChallengeCompleteTransition>();
        mTransitionIsPlaying = false;
		
        // The trophy frame is created under trophyHandle once, here, and getTrophyHandle and the
        // transitions all use its handle.
        mTrophyFrame = createTrophyFrame( trophyHandle );
    }
	
	public	Transform getTrophyHandle()
	{
        return mTrophyFrame.trophyHandle.transform;
	}

    public void queueChallengeComplete( ChallengeCompleteTransition transition )
    {
        mTransitions.Add( transition );

        // Starts play only when the queue was empty. If a transition is already playing, the
        // scheduled call returns false and the finished sheen schedules the next one instead.
        if (autoPlay && mTransitions.Count == 1)
        {
            Invoke("tryNextTransition", transitionFirstDelay);
        }
    }

    /// <summary>
    /// Returns false when a transition is playing or the queue is empty. Each transition's
    /// challenge must be non-null, since its sheen is played even when there is no trophy.
    /// </summary>
    public bool tryNextTransition()
    {
        if ( !mTransitionIsPlaying && mTransitions.Count > 0 )
        {
            // The frame's handle is deactivated, and then the transition's own trophy and a fresh
            // fanfare copy under that handle are set up.
            mTrophyFrame.trophyHandle.gameObject.SetActiveRecursively(false);
            if ( mTransitions[0].trophy != null )
            {
                mTransitions[0].trophy.SetActiveRecursively( true );
                
                GameObject go = (GameObject)Instantiate( fxFanFare );
                if( go != null )
                {
                    go.transform.parent = mTrophyFrame.trophyHandle.transform;
                    go.transform.localPosition = Vector3.zero;
                }

                mTrophyFrame.setTextForDate( mTransitions[0].textDate );
                mTrophyFrame.setTextForPercentage( mTransitions[0].textProgress );
                mTrophyFrame.setTextForTitle( mTransitions[0].textTitle );
            }
            
            mTransitions[0].challenge.onSheenDone	= onChallengeSheenDone;
			mTransitions[0].challenge.PlaySheen();
			mTransitionIsPlaying	= true;
            // The entry is removed only after its sheen has started, so mTransitions holds just
            // the transitions that are still waiting.
            mTransitions.RemoveAt(0);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Shows a transition's trophy and texts at once, with no sheen, fanfare or queue change;
    /// trophy must be non-null.
    /// </summary>
    public void setTrophyImmediate( ChallengeCompleteTransition transition )
    {
        transition.trophy.SetActiveRecursively( true );
        mTrophyFrame.setTextForDate( transition.textDate );
        mTrophyFrame.setTextForPercentage( transition.textProgress );
        mTrophyFrame.setTextForTitle( transition.textTitle );
    }

    public bool areAllTransitionsComplete()
    {
        return !mTransitionIsPlaying && mTransitions.Count == 0;
    }

    /// <summary>
    /// With autoPlay off, the remaining transitions wait for an explicit tryNextTransition call;
    /// the final fade is scheduled only when nothing is playing or queued.
    /// </summary>
    private void onChallengeSheenDone()
    {
        mTransitionIsPlaying = false;
        
        if (onChallengeTransitionEnd != null)
        {
            onChallengeTransitionEnd();
        }
        
        if (!areAllTransitionsComplete())
        {
            if (autoPlay)
            {
				Invoke( "tryNextTransition", transitionDelay );
            }
        }
        else
        {
			Invoke( "fadeAll", 0.5f );
        }
    }
    
    /// <summary>
    /// Starts the fade only for the panel's sheens that report their challenge as complete.
    /// </summary>
    private	void	fadeAll()
    {
    	foreach ( Event_ChallengeComplete pair in panel.sheen )
    	{
    		if ( pair.getChallengeComplete() == true 	)
    		{
    			pair.StartFade();
    		}	
    	}
    }

    /// <summary>
    /// Loads the trophy list item prefab from Resources, attaches it under parent with a reset
    /// local transform and the parent's layer, and returns its Trophy_info; it returns null if the
    /// copy is null.
    /// </summary>
    private Trophy_info createTrophyFrame( Transform parent )
    {
        GameObject go = (GameObject)Instantiate( Resources.Load( "Core/Prefabs/TrophyListItem" ) );
        if (go != null )
        {
            Transform t = go.transform;
            t.parent = parent;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            GrUnity.setLayersRecursively( go.transform, parent.gameObject.layer);

            return go.GetComponentInChildren<Trophy_info>();
        }
        return null;
    }
}
