/*
 * Keeps the player's missions in five GrMissionList instances: hunts, free hunts, stampedes, open
 * rare hunts and completed rare hunts. init hooks the manager to the XP manager's level event, so
 * a level change runs updateMissionList, which updates the four live lists and then calls the
 * listener set through setMissionsChangedDel. Rare hunts are spawned from mission rules read
 * through GrMissionTableReader, and the completed list decides whether a rule may spawn again.
 * loadFromXml and createXmlNode mirror each other over the hunt, rare_hunt and completed_rarehunt
 * child elements; the free hunt and stampede lists are neither written nor read by them.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

//---------------------------------------------------------------//
// class GrMissionManager                                        //
//---------------------------------------------------------------//
public class GrMissionManager
{
    //
    // Types
    //
    public enum eMissionType
    {
        /// <summary>
        /// Count is a sentinel one past the last real type, not a mission type itself.
        /// </summary>
        Invalid					= 0,
        Hunt					= 1,
        FreeHunt				= 2,
        Stampede				= 3,
        RareHunt				= 4,
        Count					= 5,
    }

    public enum eMissionDuration
    {
        Long,
        Average,
        Short
    }

    public enum eMissionDifficulty
    {
        Easy,
        Medium,
        Hard
    }

    /// <summary>
    /// The numeric order matters because GrMissionRule.generateRandomPrecision turns a number from
    /// a rule's precision range straight into this enum, so 0 is AnyWhere, 2 is Head and 9 is
    /// Combo.
    /// </summary>
    public enum ePrecision
    {
        AnyWhere,
        Chest,
        Head,
        Neck,
        Lung,
        Brain,
        Heart,
        Eye,
        Leg,
        Combo,
        Flank,
        HeadOrChest,
        VitalOrgans,
        Count,
    };

    public delegate void MissionsChangedDel();


    //	
    // Members
    //
    MissionsChangedDel mMissionsChangedDelegate;
    GrMissionList mHuntList;
    GrMissionList mFreeHuntList;
    GrMissionList mStampedeList;
    GrMissionList mRareHuntList;
    /// <summary>
    /// Holds finished rare hunts. It is built with the RareHunt type like mRareHuntList, but
    /// updateMissionList does not update it. createRareHunt checks it to decide whether a rule may
    /// spawn again.
    /// </summary>
    GrMissionList mComletedRareHuntList;	

    /// <summary>
    /// Difficulty per precision shot type, from 0.0 for AnyWhere up to 1.0 for Combo; filled once
    /// in the constructor.
    /// </summary>
    Dictionary<ePrecision, float> mPrecisionDifficultyLookupDict;

    //---------------------------------------------------------------------------------------------
    public GrMissionManager()
    {
        mHuntList = new GrMissionList( eMissionType.Hunt );
        mFreeHuntList = new GrMissionList( eMissionType.FreeHunt );
        mStampedeList = new GrMissionList( eMissionType.Stampede );
        mRareHuntList = new GrMissionList( eMissionType.RareHunt );
        mComletedRareHuntList = new GrMissionList( eMissionType.RareHunt );

        mPrecisionDifficultyLookupDict = new Dictionary<ePrecision, float>()
        {
            { ePrecision.AnyWhere,	0.0f },
            { ePrecision.Chest,		0.1f },
            { ePrecision.Head,		0.2f },
            { ePrecision.Neck,		0.3f },
            { ePrecision.Lung,		0.6f },
            { ePrecision.Brain,		0.7f },
            { ePrecision.Heart,		0.8f },
            { ePrecision.Eye,		0.9f },
            { ePrecision.Combo,		1.0f },
        };
    }

    //---------------------------------------------------------------------------------------------
    ~GrMissionManager() 
    {
        // The finalizer removes the handler added by init, reading the XP manager from the player
        // profile rather than using the one passed to init.
        XpManager xpManager = Main.instance.playerProfile.xpManager;
        xpManager.levelChangedEvent -= onPlayerLevelChanged;
    }

    //---------------------------------------------------------------------------------------------
    public bool init( XpManager xpManager )
    {
        // Until init runs, level changes do not refresh the mission lists; it always returns true.
        xpManager.levelChangedEvent += onPlayerLevelChanged;

        return true;
    }

    //---------------------------------------------------------------------------------------------
    public void updateMissionList()
    {
        // Updates the hunt, free hunt, stampede and rare hunt lists in that order, then notifies
        // the listener if one is set; the completed rare hunt list is left alone.
        mHuntList.update();
        mFreeHuntList.update();
        mStampedeList.update();
        mRareHuntList.update();
        if ( mMissionsChangedDelegate != null )
        {
            mMissionsChangedDelegate();
        }
    }

    //---------------------------------------------------------------------------------------------
    public void debugPrint() 
    {
        mHuntList.debugPrint();
    }


    //---------------------------------------------------------------------------------------------
    public void calculateLocked() 
    { 
        // Hunt and free hunt lists recompute their lock state, while stampedes are checked against
        // their unlock conditions; rare hunts are not touched here.
        mHuntList.calculateLocked();
        mFreeHuntList.calculateLocked();
        mStampedeList.checkUnlockedConditionForAllMissions();
    }

    //---------------------------------------------------------------------------------------------
    public void createNewMissions()
    {
        // Only the hunt, free hunt and stampede lists are emptied before the update, so open rare
        // hunts survive.
        mHuntList.clear();
        mFreeHuntList.clear();
        mStampedeList.clear();
        updateMissionList();
    }

    //---------------------------------------------------------------------------------------------
    public void addToCompletedRareHuntList(GrMission mission)
    {
        mComletedRareHuntList.addToCompletedRareHuntList(mission);
    }

    //---------------------------------------------------------------------------------------------
    public void createRareHuntOnTimeCondition()
    {
        // Nothing is created, and the profile is not saved, when the condition reader says no rare
        // hunt may start yet.
        if( GrSingleton<GrRareHuntConditionXMLReader>.instance.canInitiateRareHunt() == false )
        {
            return;
        }
        // Collects the names of rare hunt rules whose condition file has at least one condition
        // reporting valid; rules without a condition name are skipped.
        List<string> list = new List<string>();	

        List<GrMissionData> list2 = GrSingleton<GrMissionTableReader>.instance.getMissionDataManager().getMissionData();
        for( int i = 0; i < list2.Count; i++ )
        {
            if( list2[i].getMissionType() == eMissionType.RareHunt )
            {
                for( int j = 0; j < list2[i].getRuleCount(); j++ )
                {
                    string conditionFile = list2[i].getRule( j ).rareHuntConditionName;
                    if( string.IsNullOrEmpty(conditionFile) == false )
                    {
                        GrRareHuntXMLData data = GrSingleton<GrRareHuntConditionXMLReader>.instance.getConditionData( conditionFile );
                        bool materialChanceIsValid = false;
                        for( int k = 0; k < data.conditions.Count; k++ )
                        {
                            if( data.conditions[k].valid() == true )
                            {
                                materialChanceIsValid = true;
                                break;
                            }
                        }
                        if( materialChanceIsValid )
                        {
                            list.Add( list2[i].getRule(j).rule.getRuleName() );
                        }
                    }
                }
            }
        }
        if( list.Count > 0 )
        {
            // Picks one candidate at random with bounds 0 and Count - 1; with a single candidate
            // both bounds are 0.
            int num2 = GrSingleton<GrRandom>.instance.getInt( 0, list.Count - 1 );
            // Passing false keeps the repeat delay in force for time-triggered rare hunts.
            createRareHunt( list[num2], false );
        }
        // The profile is saved whether or not a rare hunt was added.
        Main.instance.playerProfile.save();
    }

    //---------------------------------------------------------------------------------------------
    // Need to ignore the repeat delay as  we need to create rarehunt after even activating.
    public bool createRareHunt( string name, bool ignoreRepeatDelay )
    {
        // Takes the rule from the first RareHunt mission data that knows the name; the null check
        // stops later matches from replacing it.
        GrRuleProperties missionProp = null;
        List<GrMissionData> list = GrSingleton<GrMissionTableReader>.instance.getMissionDataManager().getMissionData();
        for( int i = 0; i < list.Count; i++ )
        {
            if( list[i].getMissionType() ==  eMissionType.RareHunt && missionProp == null )
            {
                missionProp = list[i].getRuleByName( name );
            }
        }
        if( missionProp != null )
        {
            // Each completed rare hunt with the same rule name decides through
            // canGenerateMissionFromSameRareHuntCondition. When several match, the last one in the
            // list sets the outcome. A rule with no completed entry may spawn.
            int count = mComletedRareHuntList.getAllMissions().Count;
            bool CanISpawn = true;	
            for( int i = 0; i < count; i++ )
            {
                if( missionProp.rule.getRuleName() == mComletedRareHuntList.getAllMissions()[i].rule.getRuleName() )
                {
                    CanISpawn = mComletedRareHuntList.getAllMissions()[i].canGenerateMissionFromSameRareHuntCondition();
                }
            }
            if( CanISpawn )
            {
                // Returns what the rare hunt list reports when adding; false is returned instead
                // when the rule is unknown or spawning is blocked.
                return mRareHuntList.addRareHuntToList( missionProp, ignoreRepeatDelay );
            }
        }

        return false;
    }

    //---------------------------------------------------------------------------------------------
    public GrMissionList getCurrentMissionList()
    {
        return mHuntList;
    }

    //---------------------------------------------------------------------------------------------
    public GrMissionList gerCurrentFreeHuntList()
    {
        return mFreeHuntList;
    }

    //---------------------------------------------------------------------------------------------
    public GrMissionList getStampedeList()
    {
        return mStampedeList;
    }

    //---------------------------------------------------------------------------------------------
    public GrMissionList getRareHuntList()
    {
        return mRareHuntList;
    }	

    //---------------------------------------------------------------------------------------------
    public GrMissionList getCompletedRareHuntList()
    {
        return mComletedRareHuntList;
    }	

    //---------------------------------------------------------------------------------------------
    public GrMission getRareHunt( int index )
    {
        // Returns null when index is at or beyond the number of open rare hunts.
        if( mRareHuntList.getAllMissions().Count > index )
        {
            return mRareHuntList.getMissionByIndex( index );
        }
        return null;
    }	

    //---------------------------------------------------------------------------------------------
    public bool getRareHuntActive( )
    {
        // True as soon as any open rare hunt is marked active.
        foreach( GrMission mission in mRareHuntList.getAllMissions() )
        {
            if( mission.active )
                return true;
        }
        return false;
    }

    //---------------------------------------------------------------------------------------------
    public bool loadFromXml( XmlNode rootNode )
    {
        // These three lists are cleared before the XML is checked, so a missing profile or
        // missions element still leaves them empty and returns false; the rare hunt lists are not
        // cleared here.
        mHuntList.clear();
        mFreeHuntList.clear();
        mStampedeList.clear();

        // Expects root > profile > missions; each list element below missions is optional.
        XmlNode nodeProfile = GrXml.getChild( rootNode, "profile" );
        if ( nodeProfile == null )
        {
            return false;
        }

        XmlNode nodeMissions = GrXml.getChild( nodeProfile, "missions" );
        if ( nodeMissions == null )
        {
            return false;
        }

        XmlNode nodeHunt = GrXml.getChild( nodeMissions, "hunt" );
        if ( nodeHunt != null )
        {
            mHuntList.loadFromXml( nodeHunt );
        }

        XmlNode nodeRareHunt = GrXml.getChild( nodeMissions, "rare_hunt" );
        if ( nodeRareHunt != null )
        {
            mRareHuntList.loadFromXml( nodeRareHunt );
        } 

        XmlNode nodeCompletedRareHunt = GrXml.getChild( nodeMissions, "completed_rarehunt" );
        if ( nodeCompletedRareHunt != null )
        {
            mComletedRareHuntList.loadFromXml( nodeCompletedRareHunt );
        } 

        GrDebug.log( "Loaded Missions." );
        return true;
    }

    //---------------------------------------------------------------------------------------------
    public XmlNode createXmlNode( XmlDocument doc ) 
    {
        XmlNode nodeMissions = doc.CreateElement( "missions" );

        // The hunt element is always written, even when the list is empty.
        XmlNode nodeHunt = mHuntList.createXmlNode( doc, "hunt" );
        nodeMissions.AppendChild( nodeHunt );

        // Empty rare hunt lists are left out, which loadFromXml tolerates because those children
        // are optional.
        if ( mRareHuntList != null && mRareHuntList.getAllMissions().Count > 0 )
        {
            XmlNode nodeRareHunt = mRareHuntList.createXmlNode( doc, "rare_hunt" );
            nodeMissions.AppendChild( nodeRareHunt );
        }

        if ( mComletedRareHuntList != null && mComletedRareHuntList.getAllMissions().Count > 0 )
        {
            XmlNode nodeCompletedRareHunt = mComletedRareHuntList.createXmlNode( doc, "completed_rarehunt" );
            nodeMissions.AppendChild( nodeCompletedRareHunt );
        }

        return nodeMissions;
    }

    //---------------------------------------------------------------------------------------------
    public GrMissionReward getMissionReward( int missionId )
    {
        // missionId is used as a position in the hunt list, not matched against an id; a position
        // outside the list makes the List indexer throw ArgumentOutOfRangeException.
        return mHuntList.getAllMissions()[missionId].getMissionReward();
    }

    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Find the first matching valid mission
    /// </summary>
    /// <param name="missionName">Mission name</param>
    /// <returns>Returns the first valid mission or null</returns>
    //---------------------------------------------------------------------------------------------
    public GrMission findFirstMatchingMission( string missionName ) 
    {
        // The search order is hunt, stampede, free hunt, rare hunt, so a name present in several
        // lists resolves to the earliest; completed rare hunts are not searched.
        var missionLists = new[]  
            {   
                mHuntList,
                mStampedeList, 
                mFreeHuntList,
                mRareHuntList
            };

        foreach( GrMissionList list in missionLists )
        {
            GrMission mission = list.findFirstMatchingMission( missionName );
            if ( mission != null )
            {
                return mission;
            }
        }

        return null;
    }

    //---------------------------------------------------------------------------------------------
    //---------------------------------------------------------------------------------------------
    public float getPrecisionDifficulty( ePrecision precision )
    {
        float result;
        // Precisions without an entry in the table, such as Leg, Flank, HeadOrChest and
        // VitalOrgans, count as 0 difficulty.
        if( !mPrecisionDifficultyLookupDict.TryGetValue( precision, out result ) )
            return 0.0f;

        return result;
    }

    //---------------------------------------------------------------------------------------------
    //---------------------------------------------------------------------------------------------
    public string getPrecisionText( ePrecision precision ) 
    {
        string result;
        // Builds the localization key from the enum name, so Head becomes "mis:Head_singular".
        string key = "mis:" + precision.ToString() + "_singular";
        result = GrUtils.getLocalizedString( key);
        return result;
    }
    public string getPrecisionTextPlural( ePrecision precision ) 
    {
        string result;
        // Uses the same key scheme with a _plural suffix, for example "mis:Neck_plural".
        string key = "mis:" + precision.ToString() + "_plural";
        result = GrUtils.getLocalizedString( key);
        return result;
    }

    //---------------------------------------------------------------------------------------------
    public void setMissionsChangedDel( MissionsChangedDel del )
    {
        // Only one listener is kept: a later call replaces the earlier one, and null removes it.
        mMissionsChangedDelegate = del;
    }

    //---------------------------------------------------------------------------------------------
    public static bool isHunt( eMissionType type )
    {
        // Regular and rare hunts count as hunts; free hunts and stampedes do not.
        if ( type == eMissionType.RareHunt || 
            type == eMissionType.Hunt )
        {
            return true;
        }

        return false;
    }

    //---------------------------------------------------------------------------------------------
    void onPlayerLevelChanged( uint level )
    {
        // Refreshes the four live lists through updateMissionList whenever the player's level
        // changes.
        updateMissionList();

        if ( mMissionsChangedDelegate != null )
        {
            mMissionsChangedDelegate();
        }
    }
}
