/*
 * Holds the rewards and energy cost of one mission. XP, cash and gold are stored as base amounts
 * and scaled on each read by the player's attributes, then rounded to a whole number, so the
 * getters can return different values as attributes change. The energy cost is rounded to a
 * multiple of ten when set. An optional custom reward can be described for display and granted.
 * For BestOwnedGunGolded, both steps look up the best owned gun without a gold finish at the
 * moment of the call.
 */
using System;
using UnityEngine;

//---------------------------------------------------------------//
// class GrMissionReward                                         //
//---------------------------------------------------------------//
public class GrMissionReward
{
    public enum eCustomReward
    {
        None,
        BestOwnedGunGolded,
    }

    private uint    mMissionXPReward = 0;
    private uint    mMissionCashReward = 0;
    private uint    mEnergyRequiredForMission;
    private uint    mMissionGoldReward = 0;
    private string  mTrophyForRareMission;
    private eCustomReward mCustomReward = eCustomReward.None;


    //---------------------------------------------------------------------------------------------
    public GrMissionReward()
    {
        mMissionXPReward = 0;
        mMissionCashReward = 0;
        mCustomReward = eCustomReward.None;
    }

    public string getCustomRewardDescription()
    {
        // Returns null for None, for an unknown value after the assert, and when no eligible gun
        // is owned.
        string rewardString = null;
        switch( mCustomReward )
        {
        case eCustomReward.None:
            break;

        case eCustomReward.BestOwnedGunGolded:
            // Description and grant each look up the gun when called, so they can name different
            // guns if the inventory changes in between.
            GrGunData bestGun = HuntUtils.getBestOwnedGunWithoutGoldFinish();
            if ( bestGun != null )
            {
                rewardString = string.Format( GrUtils.getLocalizedString( "store:rarehunt_popup_gold_finish_reward" ), bestGun.DisplayName );
            }
            break;

        default:
            GrDebug.assert( false, "Unknown custom reward." );
            break;

        }

        if ( rewardString != null )
        {
            // Turns the two-character sequence backslash-n in the localized text into a real line
            // break.
            rewardString = rewardString.Replace( "\\n", "\n" );
        }

        return rewardString;
    }

    public void grantCustomReward()
    {
        switch( mCustomReward )
        {
        case eCustomReward.None:
            break;

        case eCustomReward.BestOwnedGunGolded:
            GrGunData bestGun = HuntUtils.getBestOwnedGunWithoutGoldFinish();
            if ( bestGun != null )
            {
                InventoryManager inventoryManager = Main.instance.playerProfile.inventoryManager;

                // The finish item is named after the gun, a pipe and UPGRADE2. It is only added
                // when an inventory item carrying the gun's own name exists.
                string name = string.Format( "{0}|{1}", bestGun.name, "UPGRADE2" );
                InventoryItem baseFinish = inventoryManager.getItem( bestGun.name );
                if ( baseFinish != null )
                {
                    InventoryItem newFinish = inventoryManager.addItem( name, InventoryItem.eType.WeaponFinish, 1 );
                    if ( newFinish != null )
                    {
                        // Ensures default avatar is set active before items are equiped.
                        GrSingleton<GrAvatarManager>.instance.getActiveAvatar().setActive( true );
                        // equipItem is called on the gun's own inventory item, passing the new
                        // finish at index 0.
                        baseFinish.equipItem( InventoryItem.eType.WeaponFinish, 0, newFinish );
                        GrSingleton<GrAvatarManager>.instance.getActiveAvatar().setActive( false );
                    }
                }
            }
            break;
        }
    }

    //---------------------------------------------------------------------------------------------
    public  uint        XPReward 
    { 
        get 
        { 
            // Passes the base XP through the player's xp attribute and rounds to the nearest int;
            // Mathf.RoundToInt sends exact halves to the even number.
            return (uint)Mathf.RoundToInt( 
                Main.instance.playerProfile.attributes.apply( 
                mMissionXPReward, PlayerAttributes.EType.xp ) ); 
        }
        // The setter stores the unscaled amount; scaling happens only on read.
        set 
        { mMissionXPReward = value; } 
    }

    public  uint        CashReward 
    {   
        get 
        { return (uint)Mathf.RoundToInt(
                Main.instance.playerProfile.attributes.apply( 
                mMissionCashReward, PlayerAttributes.EType.soft ) ); 
        }
        set 
        { mMissionCashReward = value; }
    }

    public  uint        GoldReward 
    {   
        get { return (uint)Mathf.RoundToInt(
                Main.instance.playerProfile.attributes.apply( 
                mMissionGoldReward, PlayerAttributes.EType.hard ) ); } 
        set 
        { mMissionGoldReward = value; }
    }

    public uint EnergyRequired
    {
        get                         { return mEnergyRequiredForMission; }
        set      
        { 
            mEnergyRequiredForMission = value;
            // Rounds to the nearest multiple of ten, with halves going up: 34 becomes 30, 35
            // becomes 40, and 4 becomes 0.
            mEnergyRequiredForMission = (mEnergyRequiredForMission + 5) / 10 * 10;
        }
    }

    public string TrophyForRareHunt
    {
        get { return mTrophyForRareMission; }
        set { mTrophyForRareMission = value; }
    }

    public eCustomReward customReward
    {
        get 
        { 
            return mCustomReward; 
        }
        set 
        { 
            mCustomReward = value; 
        }
    }
}
