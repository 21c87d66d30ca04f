/*
 * Tracks a merit that completes when the player reaches a target level. Unlike a counter,
 * updateMerit copies the profile's current level into TotalPlayerLevel on every call, and sets
 * MeritFinished once that level reaches TargetPlayerLevel. saveMerit writes the level under
 * target_PlayerLevel_completed, the same tag that loadFromPlayerProfile reads back, so the two
 * names must change together. postPercentageOfAchievement turns the ratio of level to target into
 * a percentage for the achievements singleton.
 */
using UnityEngine;
using System.Xml;

public class GrPlayerLevelMerit : GrMerits
{
    private int mTargetPlayerLevel;
    private int mCurrentPlayerLevel;
    
    public GrPlayerLevelMerit() : base()
    {
        mCurrentPlayerLevel = 0;
    }
    
    /// <summary>
    /// Only this constructor sets the merit type; the parameterless one leaves whatever the base
    /// class assigns.
    /// </summary>
    public GrPlayerLevelMerit ( bool finalMerit ): base ( finalMerit )
    {
        mCurrentPlayerLevel = 0;
        mMeritType = GrMeritsManager.MeritType.PlayerLevel;
    }
    
    public override void loadFromPlayerProfile ( XmlNode node )
    {
        base.loadFromPlayerProfile ( node );

        int playerLevelComplete;
        // The node must have a target_PlayerLevel_completed child, because indexing a missing
        // child yields null. Text that fails to parse leaves playerLevelComplete at 0.
        int.TryParse( node ["target_PlayerLevel_completed"].InnerXml, out playerLevelComplete );
        TotalPlayerLevel = playerLevelComplete;
    }
    
    public override void updateMerit ( GrAnimal animal, int count, InventoryItem item, GrPickUpItem pickUpItem, GrConsumedItem consumedItem )
    {
        // The level is assigned, not added, so repeated calls with the same level change nothing.
        // The animal, count and item arguments are not used.
        int newPlayerLevel = ( int )Main.instance.playerProfile.xpManager.currentLevel;
        TotalPlayerLevel = newPlayerLevel;
        if( TotalPlayerLevel >= TargetPlayerLevel )
        {                   
            if(!MeritFinished)
            {
                MeritFinished = true;                
            }
        }
    }
    
    public override void getMeritCompletionDetail ( int count )
    {
        mStatusOutput = string.Empty;
        // The base detail is produced only while the target is met and the merit is not yet marked
        // finished. A final merit that the base call marks finished is then reset to level 0, with
        // its completed and modified flags cleared.
        if( TotalPlayerLevel >= TargetPlayerLevel )
        {
            if(!MeritFinished)
            {                               
                base.getMeritCompletionDetail( count );
                
                if (FinalMerit && MeritFinished)
                {
                    resetPlayerLevelCountMerit();    
                }                
            }
        }
    }
    
    public override string saveMerit ()
    {
        string meritData = string.Empty;     
        
        meritData += "\n\t<merit>";
        meritData += "\n\t\t<type>";
        meritData += MeritType.ToString();
        meritData += "</type>";
        meritData += "\n\t\t<name>";
        meritData += MeritName;
        meritData += "</name>";
        meritData += "\n\t\t<target_PlayerLevel_completed>";
        meritData += TotalPlayerLevel;
        meritData += "</target_PlayerLevel_completed>";
        meritData += "\n\t\t<achieved>";
        meritData += MeritFinished;
        meritData += "</achieved>";
        meritData += "\n\t</merit>";

        return meritData;
    }
    
    public override void postPercentageOfAchievement ( bool forceUpdate )
    {
        // Because && binds tighter than ||, forceUpdate alone is enough to post. Otherwise the
        // level must not exceed the target, and the merit must be unfinished and modified.
        // Example: level 6 of a target of 8 posts 75. A target of 0 gives Infinity, or NaN at
        // level 0, from the float division rather than an exception.
        if (forceUpdate || TotalPlayerLevel <= TargetPlayerLevel && !MeritFinished && MeritModified)
        {
            PercentageOfCompletion = (((float)TotalPlayerLevel)/(float)TargetPlayerLevel) * 100.0f;
            GrSingleton<Achievements>.instance.earn (AchievementType, PercentageOfCompletion);
        }
    }
    
    public int TargetPlayerLevel
    {
        get 
        {
            return mTargetPlayerLevel;
        }
        set
        {
            mTargetPlayerLevel = value;
        }
    }
    
    public int TotalPlayerLevel
    {
        get 
        {
            return mCurrentPlayerLevel;
        }
        set
        {
            mCurrentPlayerLevel = value;
        }
    }
    
    public void resetPlayerLevelCountMerit()
    {
        // Only the level and the base class's completed and modified fields are cleared; the
        // target is kept.
        mCurrentPlayerLevel = 0;
        mMeritCompleted = false;
        mMeritModified = false;
    }    
    
    public override string getInfoProgress() 
    {
        return buildProgressString (mCurrentPlayerLevel, mTargetPlayerLevel);
    }
}
