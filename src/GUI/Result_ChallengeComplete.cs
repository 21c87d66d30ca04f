/*
 * Animates the swap from one challenge's text to the next. completeChallenge stores a callback,
 * spawns a sheen copy under this object, and after 0.5 seconds starts a one-second fade-out that
 * also grows the panel to 1.2 times its size. Then the text queued by nextChallenge is applied,
 * the scale is reset, and a one-second fade-in runs before the callback fires. Each fade step
 * reschedules itself by name with Invoke about every 0.033 seconds.
 */
using UnityEngine;
using EZGUI;

public class Result_ChallengeComplete : MonoBehaviour {
	public SpriteText challengeDescField;
	public SpriteText challengeStatusField;
	public UISprite sheenActive;
	public UISprite sheenSource;

	public string challengeDescText;
	public string challengeStatusText;

	/// <summary>
	/// Time.time at the start of the current fade; each step measures its progress from it.
	/// </summary>
	public float fadeTimer	= 0;
	
	private const float InternalFrameDelay	= 0.033f;

	public delegate	void		OnSheenDone();
	
	private OnSheenDone			mOnSheenDone;
	

	public void	setChallenge( string desc, string status )
	{
		challengeDescField.text	= desc;
		challengeDescField.Text	= desc;
		
		challengeStatusField.text	= status;
		challengeStatusField.Text	= status;
	}

	/// <summary>
	/// Only stores the text; it appears when the fade-out ends, so this must be called before then.
	/// </summary>
	public void nextChallenge( string desc, string status )
	{
		challengeDescText = desc;
		challengeStatusText = status;
	}

	public void	completeChallenge( OnSheenDone callback )
	{
		mOnSheenDone = callback;

		// The sheen copy is parented to this object and placed at its local origin.
		sheenActive = Instantiate( sheenSource, Vector3.zero, Quaternion.identity) as UISprite;
		sheenActive.transform.parent	= transform;
		sheenActive.transform.localPosition = Vector3.zero;
		
		Invoke( "StartTextTransition", 0.5f );
	}

	private void	StartTextTransition()
	{
		fadeTimer = Time.time;

		FadeOutText();
	}
	
	private void	FadeOutText()
	{
		// Lerp clamps its factor to 0–1, so halfway through, at 0.5 seconds, the text is half
		// transparent and the scale is 1.1.
		challengeDescField.SetColor( Color.Lerp( Color.white, Color.clear, Time.time - fadeTimer ) );
		challengeStatusField.SetColor( Color.Lerp( Color.white, Color.clear, Time.time - fadeTimer ) );
		transform.localScale	= Mathf.Lerp( 1.0f, 1.2f, Time.time - fadeTimer ) * Vector3.one;
		
		if ( ( Time.time - fadeTimer ) < 1.0f )
		{
			Invoke( "FadeOutText", InternalFrameDelay );
		}
		else
		{
			// The text is swapped while the fields are fully transparent, and fadeTimer is reset
			// so the fade-in measures from zero.
			updateChallenge();
			fadeTimer = Time.time;
			FadeInText();
		}

	}

	private void updateChallenge()
	{
		challengeDescField.text	= challengeDescText;
		challengeDescField.Text	= challengeDescText;

		challengeStatusField.text	= challengeStatusText;
		challengeStatusField.Text	= challengeStatusText;

		transform.localScale = Vector3.one;
	}

	private void	FadeInText()
	{
		challengeDescField.SetColor( Color.Lerp( Color.clear, Color.white, Time.time - fadeTimer ) );
		challengeStatusField.SetColor( Color.Lerp( Color.clear, Color.white, Time.time - fadeTimer ) );
		
		// The callback runs once, after the fade-in passes one second.
		if ( ( Time.time - fadeTimer ) < 1.0f )
		{
			Invoke( "FadeInText", InternalFrameDelay );
		}
		else if ( mOnSheenDone != null )
		{
			mOnSheenDone(); 
		}
	}

}
