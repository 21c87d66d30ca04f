/*
 * Logs analytics events: the constructor marks the wrapper active only on iOS and there picks the
 * stage key for debug builds or the live key otherwise. Every logEvent overload calls the
 * four-argument version. That version echoes the event to the in-game console and sends it to
 * AStats.Flurry as a named event with three string parameters. The active flag gates the
 * constructor setup and update, but not logEvent. The eEvent numbering is fixed, so new entries
 * are appended at the end.
 */
using System.Collections.Generic;
using UnityEngine;


public class GrFlurry
{
    /// <summary>
    /// Selected in place of the live key whenever Debug.isDebugBuild is true.
    /// </summary>
    private const string kStageServer = "YOUR_FLURRY_STAGE_API_KEY";
    private const string kLiveServer  = "YOUR_FLURRY_LIVE_API_KEY";

	public enum eParameterKeys { Action }
	//---------------------------------------------------------------------
	/// Event types that we are catching and sending to Flurry
	///
	///		ONLY ADD TO THE BOTTOM OF THIS LIST
	public enum eEvent
	{	
		/// <summary>
		/// logEvent sends the enum identifier through ToString, not the number, so renaming an
		/// entry changes the event name that is reported.
		/// </summary>
		Invalid=0,
		InAppPurchase=1,
		HardCurrencyTransaction=2,
		SoftCurrencyTransaction=3,
		NotEnoughHardCurrency=4,
		NotEnoughSoftCurrency=5,
		NotEnoughEnergy=6,
		HuntBegin=7,
        HuntEnd=8,
		ChallengeCompleted=9,
		AchievementCompleted=10,
		TutorialStepCompleted=11,
		UseConsumable=12,
		EnvironmentCratePickup=13,
		LevelUp=14,
		GunRecommendation=15,
		OptionPushNotification=16,
		OptionAimSensitivity=17,
		OpenOF=18,
		OpenGC=19,
		OpenInGameStore=20,
		StampedeComplete=21,
		HuntGun=22,
		ViewItem=23,
		ScopesPopup=24,
		FinishesPopup=25,
		HuntMovement=26, 
		TapJoyHC=27,
		TotalHunts=28,
		StampedeRecommendPurchase=29,
		MissionReplayGrinding=30,
		PushNotificationDeviceToken=31,
		iCloud=32,
		PackPopup=33,
		UseMatingCall=34,
		BuyAllGunUpgrades=35,
        FacebookAuthorize=36,
        FacebookDeauthorize=37,
        FacebookPhotoPost=38,
        TwitterAuthorize=39,
        TwitterDeauthorize=40,
        TwitterPhotoPost=41,
        TwitterDisabled=42,
	};
	//---------------------------------------------------------------------
	
    private string mServerKey;
    /// <summary>
    /// True only on iOS; on other platforms mServerKey is never assigned, so serverKey returns
    /// null.
    /// </summary>
    private bool mIsActive;

    public GrFlurry()
    {
        mIsActive = GrPlatform.isIos();
        if ( ! mIsActive ) return;

        mServerKey = kLiveServer;
		if ( Debug.isDebugBuild ) mServerKey = kStageServer;

		addMessage( string.Format("Initialised.") );
    }

    ~GrFlurry()
    {
    }

    public void update(float deltaTime)
    {
        if ( ! mIsActive ) return;
    }

	//---------------------------------------------------------------------
	///
	/// Call this to log a flurry event
	///		Parameters
	///			eventType			The event type (enumeration above)
	///			eventValue			Extra meaningful data
	///			info				A string associated with this event (which can be empty)
    public void logEvent(eEvent eventType, int eventValue)
	{
        logEvent( eventType, null, eventValue, 0 );
	}
    public void logEvent(eEvent eventType, uint eventValue)
	{
        // The uint is cast to int in an unchecked context, so values above int.MaxValue wrap, e.g.
        // 4294967295 becomes -1.
        logEvent( eventType, null, (int)eventValue, 0 );
	}
	public void logEvent(eEvent eventType, string info)
	{
        logEvent( eventType, info, 0, 0 );
	}
    public void logEvent(eEvent eventType, string info, int eventValue)
	{
        logEvent( eventType, info, eventValue, 0 );
	}
    public void logEvent(eEvent eventType, string info, uint eventValue)
	{
        logEvent( eventType, info, (int)eventValue, 0 );
	}
    public void logEvent(eEvent eventType, string info, int eventValue, int externalReference)
    {
		addMessage( string.Format("Event {0} = [{1}, {2}, {3}]", eventType, 
			( info == null ) ? "<none>" : info,
			eventValue, externalReference ) );

        // Swapped only after the console message, so the console can still tell an absent info
        // from an empty one.
        if ( info == null ) info = string.Empty;

        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add( "info", info );
        eventParams.Add( "eventValue", eventValue.ToString() );
        eventParams.Add( "externalRef", externalReference.ToString() );
        // Parameters always carry the keys info, eventValue and externalRef, all as strings.
        AStats.Flurry.LogEvent(eventType.ToString(), eventParams);
    }

	public static int getPurchaseLocation( Globals.EGameMode currentGameMode )
	{
		// FrontEnd maps to 0 and every other game mode maps to 1.
		return ( currentGameMode == Globals.EGameMode.FrontEnd ) ? 0 : 1;
	}
	//---------------------------------------------------------------------

    public string serverKey
    {
        get { return mServerKey; }
    }
	//---------------------------------------------------------------------
	private void addMessage(string message)
	{
		// Console lines get the "Flurry: " prefix under the Analytics type.
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage( GrConsole.eType.Analytics, "Flurry: " + message );
	}
}
