/*
 * Asks the player in a confirmation popup whether to replay the stampede. A yes answer sets
 * replayOnFinish on the current MainGame. The popup is created in open and exposed through
 * getObject, then destroyed on dismissal or by destroy.
 */
using UnityEngine;

public class ResultsStampedeReplay : ResultsScreenBase
{
	public ResultsStampedeReplay()
	{
	}
	
	public override GameObject getObject()
	{
		if ( mPopup != null )
			return mPopup.gameObject;
		return null;
	}
	
	public override void destroy()
	{
		PopupConfirmation.destroyAndNull( ref mPopup );
	}
	
	public override bool shouldOpen()
	{
		return true;
	}
	
	public override bool open()
	{
		// Clears the level-changed flag every time this screen opens.
		GrSingleton<GrChallengeGroupManager>.instance.PlayerLevelChanged = false;
		
		mPopup = PopupConfirmation.create();
		mPopup.setAllText( 
						  GrUtils.getLocalizedString( "core:stampede_replay_title" ),
						  GrUtils.getLocalizedString( "core:stampede_replay_body" ),
						  GrUtils.getLocalizedString( "core:stampede_replay_yes" ),
						  GrUtils.getLocalizedString( "core:stampede_replay_no" ) );
		mPopup.setCallback( onPopupDismissed, "destroyStampedeReplay", null );
		
		return base.open();
	}
	
	void onPopupDismissed( PopupResponse response, string identifier, string extraInfo )
	{
		MainGame gameMode = Main.instance.currentGameMode as MainGame;
		PopupConfirmation.destroyAndNull( ref mPopup );
		
		// The response converts to true for the confirming button, and only then is a replay
		// requested.
		if ( ( bool )response )
		{
			GrDebug.log( "Replaying stampede" );
			gameMode.replayOnFinish = true;
		}
		
		base.onDismissed();
	}
	
	private PopupConfirmation mPopup;
}
