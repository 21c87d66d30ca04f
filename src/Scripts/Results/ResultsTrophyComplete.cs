/*
 * Shows a trophy-complete popup for the challenge group that the manager reports as completed,
 * filling in its reward lines and trophy. shouldOpen follows the manager's ChallengeGroupModified
 * flag, and open clears that flag, so the popup appears once per modification.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResultsTrophyComplete : ResultsScreenBase
{
	public ResultsTrophyComplete()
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
		return GrSingleton<GrChallengeGroupManager>.instance.ChallengeGroupModified;
	}
	
	public override bool open()
	{
		mPopup = PopupConfirmation.create( "Core/Prefabs/PopupTrophyComplete" );
		
		Popup_TrophyComplete trophyComplete = mPopup.gameObject.GetComponentInChildren<Popup_TrophyComplete>();
		
		GrChallengeGroup completedGroup = GrSingleton<GrChallengeGroupManager>.instance.CompletedChallengeGroup;
		if( trophyComplete != null && GrSingleton<GrChallengeGroupManager>.instance.ChallengeGroupModified && completedGroup != null)
		{
			List<GrChallengeGroupData.Reward> rewards = completedGroup.Data.Rewards;
			// Fills only as many lines as both the prefab's text slots and the reward list allow;
			// for example, 3 slots and 5 rewards give 3 lines.
			int count = Math.Min( trophyComplete.rewardText.Length, 
								 completedGroup.Data.Rewards.Count);
			
			for ( int i = 0; i < count; ++i )
			{
				var reward = rewards[i];
				var text = trophyComplete.rewardText[i];
				// Each line is the currency symbol followed by the quantity. A reward of any other
				// type leaves its text as the prefab had it.
				switch( reward.mType ) 
				{
				case GrChallengeGroupData.Reward.Type.Cash:
					text.Text = Globals.sCashCharacter + reward.mQuantity.ToString();
					break;
				case GrChallengeGroupData.Reward.Type.Gold:
					text.Text = Globals.sCoinCharacter + reward.mQuantity.ToString();
					break;
				case GrChallengeGroupData.Reward.Type.XP:
					text.Text = Globals.sXpCharacter + reward.mQuantity.ToString();
					break;
				}
			}
			
			trophyComplete.setTrophy( completedGroup.GroupName );
		}
		
		mPopup.setCallback( onPopupDismissed, null, null );
		
		
		// Cleared even when nothing was filled, so shouldOpen returns false until the manager sets
		// the flag again.
		GrSingleton<GrChallengeGroupManager>.instance.ChallengeGroupModified = false;
		return base.open();
	}
	
	void onPopupDismissed( PopupResponse response, string identifier, string extraInfo )
	{
		PopupConfirmation.destroyAndNull( ref mPopup );
		
		base.onDismissed();
	}
	
	private PopupConfirmation mPopup;
}
