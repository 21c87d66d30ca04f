/*
 * Describes one mission rule read from an XML rule node and turns its ranges into random values
 * when a mission is built. loadFromXml fills in the ranges, durations, region tags, stampede waves
 * and combo tables. It resolves pickup, pen and animal tables by name through the
 * GrMissionTableReader singleton, so those tables must already be loaded. The generate methods
 * then draw targets, precision, difficulties, pickups and a region from those ranges. The region
 * is picked on demand by getRegionName and kept until it is regenerated or replaced through
 * setRegionName; tutorial rules may leave out the region and per-scene settings.
 */
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

public class GrMissionRule
{
    GrPickUpTable mPickUpTable;
    GrAnimalTables mTargetAnimalTable;
    GrAnimalTables mAmbientAnimalTable;
    GrPenDifficulty mPenTable;

    uint mTargetAnimalsMin;
    uint mTargetAnimalsMax;
    /// <summary>
    /// These defaults never survive loadFromXml, since GrXml.getUintRange has to assign both out
    /// parameters.
    /// </summary>
    uint mTargetsPerSceneMin                    = 1;
    uint mTargetsPerSceneMax                    = 2;
    /// <summary>
    /// Also used as the fallback for both per-scene target bounds when a non-tutorial rule gives 0
    /// for either.
    /// </summary>
    uint mMaxAnimalPerScene;
    uint mTargetTypeMin;
    uint mTargetTypeMax;
    string mUnlockedCondition;
    GrMeritsManager.MeritType mConditionType;
    uint mPrecisionMin;
    uint mPrecisionMax;
    uint mMaxPickUp;

    float mDurationBase;
    float mDurationPerTarget;
    /// <summary>
    /// Holds comma-separated tags. With the empty default, generateRandomRegion leaves the region
    /// unset.
    /// </summary>
    string mRegionTag                           = string.Empty;
    string mRuleName;
    string mRuleType;
    /// <summary>
    /// Cache filled lazily by getRegionName.
    /// </summary>
    string mRegionName;
    /// <summary>
    /// Holds a localization key, not text; getRuleDescription resolves it.
    /// </summary>
    string mRuleDescription;

    float mAnimalDifficultyMin;
    float mAnimalDifficultyMax;

    float mPenDifficultyMin;
    float mPenDifficultyMax;

    float mMissionDifficultyMin;
    float mMissionDifficultyMax;

    bool mKillAnyTarget;

    /// <summary>
    /// Stampede cycling settings; repeat_Last_waves is read with a default of 1.
    /// </summary>
    uint mRepeatLastWaves;
    uint mSoftCurIncPerWave;
    float mHealthIncPerCycle;
    float mSpeedIncPerCycle;

    /// <summary>
    /// Null when the rule has no waves element with children; totalWaveCount then reports 0.
    /// </summary>
    GrMissionWaveData[] mStampedeWaves;
    Leaderboards.eType mLeaderboard;
    string mTutorial;

    /// <summary>
    /// Both combo arrays stay null unless the matching element exists in the rule.
    /// </summary>
    int[] mComboSeconds;
    int[] mComboMultiplier;

    //---------------------------------------------------------------------------------------------
    public GrMissionRule()
    {

    }

    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Load mission rule from xml node
    /// </summary>
    /// <param name="node">XmlNode to read from</param>
    /// <returns>Returns true if loaded</returns>
    //---------------------------------------------------------------------------------------------
    public bool loadFromXml( XmlNode node )
    {
        mRuleName = GrXml.getString( node, "name");
        // For a rule named X the description key is "mis:X_desc".
        mRuleDescription = "mis:" + mRuleName + "_desc";
        mRuleType = GrXml.getString( node, "type" );

        // Read before the region checks because isTutorial, which those checks use, depends on
        // this field being non-null.
        mTutorial = GrXml.getString( node, "tutorial" );
        mUnlockedCondition = GrXml.getString( node, "unlock_condition" );
        // A missing unlock_condition_type falls back to None.
        GrUtils.stringToEnum<GrMeritsManager.MeritType>( GrXml.getString( node, "unlock_condition_type", "None" ), out mConditionType );
        // Defaults to Invalid. A leaderboard value that does not name an enum member fails the
        // whole rule.
        mLeaderboard = Leaderboards.eType.Invalid;
        string leaderboard = GrXml.getString( node, "leaderboard" );
        if ( leaderboard != null && !GrUtils.stringToEnum( leaderboard, out mLeaderboard ) )
        {
            GrDebug.error( string.Format( "Unknown leaderboard {0}", leaderboard ) );
            return false;
        }

        // Non-tutorial rules must carry region_tag; its raw inner XML is kept as the tag list.
        if ( node[ "region_tag" ] != null )
        {
            mRegionTag = node[ "region_tag" ].InnerXml;
        }
        else if ( !isTutorial )
        {
            GrDebug.error( string.Format( "Rule {0}: region tag is missing.", mRuleName ) );
            return false;
        }

        // The per-scene range is mandatory outside tutorials and is checked before any range is
        // read.
        if ( !isTutorial && GrXml.getChild( node, "targets_per_scene_range" ) == null )
        {
            GrDebug.error( string.Format( "Rule {0}: targets_per_scene_range tag is missing.", mRuleName ) );
            return false;
        }
        
        GrXml.getUintRange( node, "target_count_range", out mTargetAnimalsMin, out mTargetAnimalsMax );
        // The code reads the element spelled precison_range, so the XML has to use that spelling.
        GrXml.getUintRange( node, "precison_range", out mPrecisionMin, out mPrecisionMax );

        //
        // Animal Difficulty
        //
        GrXml.getFloatRange( node, "animal_difficulty", out mAnimalDifficultyMin, out mAnimalDifficultyMax );

        //
        // Pen Difficulty
        //
        GrXml.getFloatRange( node, "pen_difficulty", out mPenDifficultyMin, out mPenDifficultyMax );

        //
        // Animals Per Scene Constraints
        //
        GrXml.getUintRange( node, "targets_per_scene_range", out mTargetsPerSceneMin, out mTargetsPerSceneMax );
        GrXml.getUintRange( node, "max_target_type", out mTargetTypeMin, out mTargetTypeMax );
        mMaxAnimalPerScene              = GrXml.getUint( node, "max_animals_per_scene" );

        // Outside tutorials, a zero in either per-scene bound replaces both bounds with
        // max_animals_per_scene; for example, range 0-3 with a max of 4 becomes 4-4. This is
        // logged as an error, but loading continues.
        if ( !isTutorial )
        {
            if ( mTargetsPerSceneMin == 0 || mTargetsPerSceneMax == 0 )
            {
                GrDebug.error( string.Format( "Rule {0}: targets_per_scene_range can be 0 so setting it to max_animals_per_scene.", mRuleName ) );
                mTargetsPerSceneMin = mTargetsPerSceneMax = mMaxAnimalPerScene;
            }
        }

        mMaxPickUp                      = GrXml.getUint( node, "totalpickups" );
        mDurationBase                   = GrXml.getFloat( node, "duration_base" );
        mDurationPerTarget              = GrXml.getFloat( node, "duration_per_target" );
        mKillAnyTarget                  = GrXml.getBool( node, "any_target" );

        string tableName = GrXml.getString( node, "pickup_name");
        // Each table name is optional. An absent name leaves the table null, while a name that is
        // given but not found fails the rule.
        if ( !string.IsNullOrEmpty( tableName ) )
        {
            mPickUpTable = GrSingleton<GrMissionTableReader>.instance.getPickUpItemManager().getPickUpTable( tableName );
            if ( mPickUpTable == null )
            {
                GrDebug.error( string.Format( "Rule {0}: Pickup table '{1}' not found.", mRuleName, tableName ) );
                return false;
            }
        }

        tableName = GrXml.getString( node, "pen_table" );
        if ( !string.IsNullOrEmpty( tableName ) )
        {
            mPenTable = GrSingleton<GrMissionTableReader>.instance.getPenDifficultyManager().getPenInformation( tableName );
            if ( mPenTable == null )
            {
                GrDebug.error( string.Format( "Rule {0}: Pen table '{1}' not found.", mRuleName, tableName ) );
                return false;
            }
        }

        tableName = GrXml.getString( node, "target_table" );
        if ( !string.IsNullOrEmpty( tableName ) )
        {
            mTargetAnimalTable = GrSingleton<GrMissionTableReader>.instance.getAnimalTableManager().getTargetAnimalTable( tableName );
            if ( mTargetAnimalTable == null )
            {
                GrDebug.error( string.Format( "Rule {0}: target animal table '{1}' not found.", mRuleName, tableName ) );
                return false;
            }
        }

        // Any-target is switched off, with a warning, when the target table has exactly one entry;
        // tableName still holds the target table name for the message.
        if ( mKillAnyTarget && mTargetAnimalTable != null && mTargetAnimalTable.count == 1 )
        {
            GrDebug.warning( string.Format( "Rule {0}: target animal table '{1}' only has one target so setting any_target to false.", mRuleName, tableName ) );
            mKillAnyTarget = false;
        }

        tableName = GrXml.getString( node, "ambient_table" );
        if ( !string.IsNullOrEmpty( tableName ) )
        {
            // Ambient animals are resolved with the same target-table lookup used for targets.
            mAmbientAnimalTable = GrSingleton<GrMissionTableReader>.instance.getAnimalTableManager().getTargetAnimalTable( tableName );
            if ( mAmbientAnimalTable == null )
            {
                GrDebug.error( string.Format( "Rule {0}: ambient animal table '{1}' not found.", mRuleName, tableName ) );
                return false;
            }
        }

        mRepeatLastWaves            = GrXml.getUint( node, "repeat_Last_waves", 1 );
        mHealthIncPerCycle          = GrXml.getFloat( node, "health_Inc_per_cycle" );
        mSpeedIncPerCycle           = GrXml.getFloat( node, "speed_Inc_per_cycle" );
        mSoftCurIncPerWave          = GrXml.getUint( node, "softcurrency_Inc_per_wave" );

        // Waves are built only when a waves element exists and has children; children not named
        // wave are ignored.
        if ( node[ "waves" ] != null && node[ "waves" ].HasChildNodes )
        {
            //
            // Allocate wave table.
            //
            List<GrMissionWaveData> waves = new List<GrMissionWaveData>();
            // uint.MaxValue means no cap. On low-generation devices the
            // StampedeLowEndDeviceMaxAnimals setting is passed to every wave instead.
            uint maxLowEndAnimals = uint.MaxValue;

            // Allow maxanimals to be specified for low end devices
            if( GrSingleton<GrPlatform>.instance.isLowGeneration() )
            {
                maxLowEndAnimals = (uint)Main.instance.settings.getInt("StampedeLowEndDeviceMaxAnimals").value;
            }

            for ( XmlNode waveNode = node["waves"].FirstChild; waveNode != null; waveNode = waveNode.NextSibling )
            {
                if ( waveNode.Name == "wave" )
                {
                    GrMissionWaveData wave = new GrMissionWaveData( waveNode, maxLowEndAnimals );
                    waves.Add( wave );
                }
            }

            mStampedeWaves = waves.ToArray();
        }

        if ( node[ "combo_seconds" ] != null )
        {
            // Each comma-separated entry must parse as an int or int.Parse throws; "10,8,6" yields
            // {10, 8, 6}.
            string[] comboPoints = GrXml.getString( node, "combo_seconds", "10,8,6,4,2" ).Split(',');
            
            mComboSeconds = new int[comboPoints.Length];
            
            for(int i = 0; i < comboPoints.Length; ++i)
            {
                mComboSeconds[i]    = int.Parse( comboPoints[i] );
            }
        }

        if ( node[ "combo_multiplier" ] != null )
        {
            // Parsed the same way, independently of the seconds array.
            string[] comboMulti = GrXml.getString( node, "combo_multiplier", "1,2,3,4,4" ).Split(',');
            
            mComboMultiplier = new int[comboMulti.Length];
            
            for(int i = 0; i < comboMulti.Length; ++i)
            {
                mComboMultiplier[i]    = int.Parse( comboMulti[i] );
            }
        }
        
        return true;
    }

    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Generate a list of random, valid pickups.
    /// </summary>
    /// <returns>Returns a list of random pickups.</returns>
    //---------------------------------------------------------------------------------------------
    public List<GrPickUpEntity> generateRandomPickups()
    {
        List<GrPickUpEntity> pickupList = new List<GrPickUpEntity>();
        // The count comes from getInt with mMaxPickUp + 1 as its single bound. Each pickup is
        // drawn independently, so repeats can occur, and a count of 0 gives an empty list.
        int totalPickups = GrSingleton<GrRandom>.instance.getInt( (int)mMaxPickUp + 1 );
        for ( int i = 0; i < totalPickups; i++ )
        {
            pickupList.Add( mPickUpTable.getRandom() );
        }
        
        return pickupList;
    }

    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Calculate mission duration based on animals targeted
    /// </summary>
    /// <param name="targetCount"># of animals to target in mission</param>
    /// <returns>Returns mission duration in seconds</returns>
    //---------------------------------------------------------------------------------------------
    public float calculateDuration( uint targetCount )
    {
        // With a base of 60, 15 per target and 3 targets, this gives 60 + 45 = 105 seconds.
        return mDurationBase + ( mDurationPerTarget * targetCount );
    }

    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Generate a random precision shot type
    /// </summary>
    /// <returns>Returns a random precision shot type</returns>
    //---------------------------------------------------------------------------------------------
    public GrMissionManager.ePrecision generateRandomPrecision()
    {
        // A drawn 3 becomes Neck, because range values map onto the enum by its numeric order.
        int precision = GrSingleton<GrRandom>.instance.getInt( (int)mPrecisionMin, (int)mPrecisionMax );
        return GrUtils.intToEnum<GrMissionManager.ePrecision>( precision );
    }

    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Generate a vector where x is min, y is max
    /// </summary>
    /// <returns>Returns a vector where x is min, y is max</returns>
    //---------------------------------------------------------------------------------------------
    public Vector2 getPenDifficultyRange()
    {
        return new Vector2( mPenDifficultyMin, mPenDifficultyMax );
    }


    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Generate a random pen difficulty
    /// </summary>
    /// <returns>Returns a random pen difficulty between min-max</returns>
    //---------------------------------------------------------------------------------------------
    public float generateRandomPenDifficulty()
    {
        // Random.Range with float arguments can return either end of the range.
        return UnityEngine.Random.Range( mPenDifficultyMin, mPenDifficultyMax );
    }

    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Generate a random animal difficulty
    /// </summary>
    /// <returns>Returns a random animaldifficulty between min-max</returns>
    //---------------------------------------------------------------------------------------------
    public float generateRandomAnimalDifficulty()
    {
        return UnityEngine.Random.Range( mAnimalDifficultyMin, mAnimalDifficultyMax );
    }

    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Generate a random value between TargetAnimalsMin and TargetAnimalsMax.
    /// </summary>
    /// <returns>Returns the random value.</returns>
    //---------------------------------------------------------------------------------------------
    public uint generateRandomTargetAnimalRange()
    {
        return (uint) GrSingleton<GrRandom>.instance.getInt( (int)mTargetAnimalsMin, (int)mTargetAnimalsMax );
    }

    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Generate a random value between Min and Max
    /// </summary>
    /// <returns>Returns a random value between min and max.</returns>
    //---------------------------------------------------------------------------------------------
    public uint generateRandomTargetAnimalsPerScene()
    {
        return (uint) GrSingleton<GrRandom>.instance.getInt( (int)mTargetsPerSceneMin, (int)mTargetsPerSceneMax );
    }

    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Generate a random value between Min and Max
    /// </summary>
    /// <returns>Returns a random value between min and max.</returns>
    //---------------------------------------------------------------------------------------------
    public uint generateMaxTargetTypePerScene()
    {
        int _maxTypePerScene = GrSingleton<GrRandom>.instance.getInt( (int)mTargetTypeMin, (int)mTargetTypeMax );
        return (uint) _maxTypePerScene;
    }

    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Generate a random region
    /// </summary>
    //---------------------------------------------------------------------------------------------
    public void generateRandomRegion()
    {
        // Without a tag the region stays as it was, so getRegionName can still return null or
        // empty.
        if ( mRegionTag != string.Empty )
        {
            string[] regionTags = mRegionTag.Split( ',' );
            if ( regionTags != null && regionTags.Length > 0 )
            {
                List<string> levels = GrSingleton<GrLevelManager>.instance.getAllLevelsOfMatchingTag( regionTags );
                if ( levels != null )
                {
                    // Picks one level at random from those the level manager reports for the tags.
                    mRegionName = levels[ GrSingleton<GrRandom>.instance.getInt( levels.Count ) ];
                }
            }
        }
    }

    //---------------------------------------------------------------------------------------------
    public uint getMaxAnimalPerScene()
    {
        return mMaxAnimalPerScene;
    }

    //---------------------------------------------------------------------------------------------
    public string getRuleType()
    {
        return mRuleType;
    }

    //---------------------------------------------------------------------------------------------
    public string getRuleName()
    {
        return mRuleName;
    }

    //---------------------------------------------------------------------------------------------
    public string getRegionName()
    {
        // Generates a region only when none is set, so repeated calls return the same level until
        // setRegionName or generateRandomRegion changes it.
        if ( string.IsNullOrEmpty( mRegionName )  )
        {
            generateRandomRegion();
        }

        return mRegionName;
    }

        //---------------------------------------------------------------------------------------------
    public void setRegionName( string regionName )
    {
        mRegionName = regionName;
    }

    //---------------------------------------------------------------------------------------------
    public float getBaseTime()
    {
        return mDurationBase;
    }

    //---------------------------------------------------------------------------------------------
    public float getDurationPerTarget()
    {
        return mDurationPerTarget;
    }

    //---------------------------------------------------------------------------------------------
    public bool getAnyKill()
    {
        return mKillAnyTarget;
    }


    public string getRuleDescription()
    {
        // Resolves the key built in loadFromXml on every call.
        return GrUtils.getLocalizedString( mRuleDescription );
    }

    //---------------------------------------------------------------------------------------------
    // Getters
    //---------------------------------------------------------------------------------------------
    public GrAnimalTables targetTable { get { return mTargetAnimalTable; } }
    public GrAnimalTables ambientTable { get { return mAmbientAnimalTable; } }
    public GrPenDifficulty penTable {get { return mPenTable; } }
    public string id { get { return mRuleName; } }
    public GrMissionWaveData[] stampedeWaves { get { return mStampedeWaves; } }
    public int[] comboSecondsArray 
    {
        get
        {
            return mComboSeconds;
        }
    }
    public int[] comboMultiplerArray 
    {
        get
        {
            return mComboMultiplier;
        }
    }
    public int totalWaveCount 
    {
        get
        {
            // Zero when the rule defined no waves.
            if ( mStampedeWaves != null )
            {
                return mStampedeWaves.Length;
            }
            return 0;
        }
    }
    public uint repeatLastWaveCount { get { return mRepeatLastWaves; } } 
    public uint softCurIncPerWave { get { return mSoftCurIncPerWave; } }
    public float healthIncPerCycle { get { return mHealthIncPerCycle; } }
    public float speedIncPerCycle { get { return mSpeedIncPerCycle; } }
    public Leaderboards.eType leaderboard { get { return mLeaderboard; } }

    public string UnlockedCondition
    {
        get 
        { 
            return mUnlockedCondition; 
        }
    }

    public GrMeritsManager.MeritType ConditionType
    {
        get 
        { 
            return mConditionType; 
        }
    }

    //---------------------------------------------------------------------------------------------
    public string tutorialName { get { return mTutorial; } }
    /// <summary>
    /// True whenever a tutorial value was read, which lets the rule skip the region and per-scene
    /// checks in loadFromXml.
    /// </summary>
    public bool isTutorial { get { return mTutorial != null; } }
}
