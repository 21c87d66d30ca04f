/*
 * Wraps the static TapjoyInterface calls in one object, where most calls return early, or return
 * 0, while mIsActive is false. The per-frame update watches whether the Tapjoy interface is open:
 * it mutes music on the frame it opens and restores the saved volume when it closes. Either way it
 * then forwards the tick to TapjoyInterface.Update. Debug output goes to the game console as
 * Network messages prefixed with "Tapjoy: ".
 */
using UnityEngine;

/* WARNING:
 *  I've simply converted this code from the Tapjoy 7.0.0
 *  code release. Hence, it doesn't use coding conventions
 *  or proper error checking.
 * */
public class GrTapjoy
{
	public GrTapjoy()
	{
	}
	
	/// <summary>
	/// The finalizer runs on the garbage collector's schedule, so the Tapjoy interface is destroyed
	/// at an unpredictable time after the object is dropped.
	/// </summary>
	~GrTapjoy()
	{
		if(!mIsActive)
		{
			return;
		}
		
		TapjoyInterface.Destroy();
	}
	
	public void update(float deltaTime)
	{
		if(!mIsActive)
		{
			return;
		}
		
		if(TapjoyInterface.InterfaceIsOpen())
		{
			// mPrevState records that the interface was open last frame, so the volume is saved
			// only on the first open frame; saving every frame would store the muted 0 and lose
			// the real volume.
			if(!mPrevState)
			{
				mPrevState = true;
				mPrevSoundValue = GrSingleton<GrAudioManager>.instance.MusicVolume;
				GrSingleton<GrAudioManager>.instance.MusicVolume = 0.0f;
			}
		}
		else
		{
			// On the first frame after closing, restore the saved volume and notify the playHaven
			// handler that the offer wall closed.
			if(mPrevState)
			{
				GrSingleton<GrAudioManager>.instance.MusicVolume = mPrevSoundValue;
				mPrevState = false;
				Main.instance.playHaven.onTapjoyOfferWallClosed();
			}
		}
		
		TapjoyInterface.Update();
	}
	
	public void showDash()
	{
		if(!mIsActive)
		{
			return;
		}

		TapjoyInterface.OpenTapjoyInterface();
	}
	
	public void showAd()
	{
		if(!mIsActive)
		{
			return;
		}
		
		TapjoyInterface.showAd(0);
	}
	
	public void checkForNewPoints(float deltaTime)
	{
	}

	public void hideAd()
	{
		if(!mIsActive)
		{
			return;
		}
		
		TapjoyInterface.hideAd();
	}

	public void showFeaturedAppFullScreenAd()
	{
		if(!mIsActive)
		{
			return;
		}
		
		TapjoyInterface.showFeaturedAppFullScreenAd();

	}
	
	public void consumePoints(uint points)
	{
		if(!mIsActive)
		{
			return;
		}
		
		TapjoyInterface.ConsumeTapjoyPoints(points);
	}
	
	public uint convertPointsToHardCurrency(uint points)
	{
		if(!mIsActive)
		{
			// An inactive wrapper converts any amount to 0 hard currency.
			return 0;
		}
		
		return TapjoyInterface.ConvertPointsToGameCurrency(points);
	}
	
	public void debugAddPoints(uint points)
	{
		if(!mIsActive)
		{
			return;
		}
		
		TapjoyInterface.DebugGivePoints(points);
	}
	
	public void debugPrint()
	{
		if(!mIsActive)
		{
			this.addMessage(string.Format("Not Initialised."));
			return;
		}
		
		this.addMessage(string.Format("Id: {0}.", TapjoyInterface.GetTapjoyID()));
		this.addMessage(string.Format("Remaining Points = {0}", this.pointCount));
		this.addMessage(string.Format("Exchange Rate = {0}", this.exchangeRate));
	}
	
	public uint pointCount
	{
		get 
		{
			uint pointCount_internal = TapjoyInterface.GetRemainingTapjoyPoints();
			return pointCount_internal;
		}
	}
	
	public uint exchangeRate
	{
		get
		{ 
			return TapjoyInterface.GetExchangeRate();
		}
	}
	
	private void addMessage(string message)
	{
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage(GrConsole.eType.Network, "Tapjoy: "+message);
	}
	
	#region GrTapjoy Private Member Data
	
	private float mCheckPointsTimer = 0.0f;
	
	private bool mIsActive = false;
	
	private float mPrevSoundValue = 0.0f;
	
	private bool mPrevState = false;
	#endregion
}
