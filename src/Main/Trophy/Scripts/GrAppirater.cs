/*
 * Counts significant user events and forwards them to the Appirater rating prompt binding.
 * addSignificantEvent only raises a counter. postSignificantEvents logs the count to GrConsole,
 * then reports each pending event to AppiraterBinding and leaves the counter at zero.
 * onSettingsChanged and onXmlLoaded read the prompt settings and localized strings into local
 * variables.
 */
using UnityEngine;

#pragma warning disable 0162
public class GrAppirater
{
	/// <summary>
	/// Events wait here and reach the binding only when postSignificantEvents runs.
	/// </summary>
	private int mSignificantEvents;
	
	
	public GrAppirater()
	{
		mSignificantEvents = 0;
	}
	
	~GrAppirater()
	{
	}

	// Settings changed event callback
	public void								onSettingsChanged( GrSettings settings ) 
	{
		if( settings == null )
		{
			return;
		}	
		setConditions( settings );
	}
	
	// Xml loaded event callback
	public void								onXmlLoaded() 
	{
		setStrings();
	}

	public void								postSignificantEvents()
	{
		GrSingleton<GrConsole>.instance.addMessage ( GrConsole.eType.Message, "GrAppirater::postSignificantEvents " + mSignificantEvents );
		
		// Calls the binding once per buffered event; for example, three adds produce three calls
		// and end with a count of 0.
		while ( mSignificantEvents > 0 )
		{
			AppiraterBinding.AppiraterUserDidSignificantEvent ();
			--mSignificantEvents;
		}
	}
	
	// Add significant event
	public void								addSignificantEvent()
	{
		++mSignificantEvents;
	}
	
	// Set conditions
	private void							setConditions( GrSettings settings )
	{
		GrSettingsFloat daysUntilPrompt = settings.getFloat( "APPIRATER_DAYS_UNTIL_PROMPT" );
		GrSettingsInt   usesUntilPrompt = settings.getInt( "APPIRATER_USES_UNTIL_PROMPT" );
		GrSettingsInt   sigEventsUntilPrompt = settings.getInt( "APPIRATER_SIG_EVENTS_UNTIL_PROMPT" );
		GrSettingsFloat timeBeforeReminding = settings.getFloat( "APPIRATER_TIME_BEFORE_REMINDING" );
	}
	
	// Set strings
	private void							setStrings()
	{
		string message = GrUtils.getLocalizedString( "core:APPIRATER_MESSAGE" );
		string title   = GrUtils.getLocalizedString( "core:APPIRATER_MESSAGE_TITLE" );
		string cancel  = GrUtils.getLocalizedString( "core:APPIRATER_CANCEL_BUTTON" );
		string rate    = GrUtils.getLocalizedString( "core:APPIRATER_RATE_BUTTON" );
		string ratelater = GrUtils.getLocalizedString( "core:APPIRATER_RATE_LATER" );
	}
}
#pragma warning restore 0162
