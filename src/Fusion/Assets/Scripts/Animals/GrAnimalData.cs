/*
 * Holds one animal definition built from a single XML node, including stats that are rolled at
 * random when the object is constructed. The constructor reads every field once. Several values
 * come from "min,max" strings: hit points and, for non-Ambient families, the hearing and sight
 * ranges. The aggression getter rolls a new value on each read instead. The factory in this folder
 * builds one instance per animal node and filters its lists by the flags and ranges exposed here.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class GrAnimalData
{
	public enum eType
	{
		Ground = 0x0,
		Fly = 0x1,
		count = 0x2
	}

    public GrAnimalData( XmlNode node )
	{
		mName = GrXml.getString( node, "name", String.Empty );
		mFamily = GrXml.getString( node, "family", String.Empty );
		mObjectName = GrXml.getString( node, "gameobject", String.Empty );
		mTargetIconPath = GrXml.getString( node, "target_icon", String.Empty );
		mTrophyPathName = GrXml.getString( node, "trophy_path", String.Empty );
        mDisplayName = GrXml.getString(node, "display_name", String.Empty);
        mDisplayNamePlural = GrXml.getString(node, "display_name_plural", String.Empty);
		mTurnRadius = GrXml.getFloat( node, "turnradius", 1.0f );
		mTurnSpeed = GrXml.getFloat( node, "turnspeed", 10.0f );

		// Missing numeric, string and float tags fall back to the defaults given here.
		mEnergyToKill = GrXml.getUint( node, "energyToKill", 0 );

		// hit_points must hold two comma-separated integers. Unity's int Random.Range excludes the
		// maximum, so "10,20" yields a value from 10 to 19, fixed for this instance.
		string hp = node[ "hit_points" ].InnerXml;

        string[] hitpoints = hp.Split(',');
        mHitPoints = (uint)(UnityEngine.Random.Range(int.Parse(hitpoints[0]), int.Parse(hitpoints[1])));
        
		// Split never returns an empty array, so an empty spawnlevels tag gives [""]. Such an
		// animal matches only an empty level string.
		mSpawnLevels = node[ "spawnlevels" ].InnerXml.Split( ',' );

		// The type defaults to "Ground" when the tag is absent, and an unrecognized value also
		// falls back to Ground.
		if( !GrUtils.stringToEnum<GrAnimalData.eType>( GrXml.getString( node, "type", "Ground" ), out mType ) )
		{
			mType = GrAnimalData.eType.Ground;
		}
		// Only non-Ambient families read hearing, sight, aggression and damage. For Ambient ones
		// these stay 0, and the animal is flagged as ambient.
		if( mFamily != "Ambient" )
		{
			string hearing = node[ "hear_range" ].InnerXml;

			// random hearing range (HEAR_MIN/HEAR_MAX)
			string[] hearingRanges = hearing.Split( ',' );

            mHearingRange = (uint)(UnityEngine.Random.Range(int.Parse(hearingRanges[0]), int.Parse(hearingRanges[1])));
			string sight = node[ "sight_range" ].InnerXml;

			// random sight range (SIGHT_MIN/SIGHT_MAX)
			string[] sightRanges = sight.Split( ',' );

            mSightRange = (uint)(UnityEngine.Random.Range(int.Parse(sightRanges[0]), int.Parse(sightRanges[1])));
			string angressRange = node[ "aggression" ].InnerXml;

			// anger bounds (AGGRESSION_MIN/AGGRESSION_MAX)
			string[] angerRanges = angressRange.Split( ',' );
			// Aggression bounds are stored as given and rolled later in the aggression getter, not
			// here.
			mMinAggression = uint.Parse( angerRanges[ 0 ] );
			mMaxAggression = uint.Parse( angerRanges[ 1 ] );

			mPlayerDamage = uint.Parse( node[ "playerdamage" ].InnerXml );
			mMinAggressionLevel = GrXml.getUint( node, "aggression_min_level", 1 );
		}
		else
		{
			mIsAmbient = true;
		}

		mShadowPrefab = GrXml.getString( node, "shadow_prefab", "Projectors/Shadow_Projector" );
		mShadowFarClip = GrXml.getFloat( node, "shadow_farclip", 5.0f );
		mShadowFov = GrXml.getFloat( node, "shadow_fov", 30.0f );
		mShadowAspectRatio = GrXml.getFloat( node, "shadow_aspect_ratio", 1.0f );

		mOverrideMaterial = GrXml.getString( node, "override_material", string.Empty );

		mIsRareAnimal = GrXml.getBool( node, "rare_animal", false );
	}
			
	/// <summary>
	/// Compares each value exactly, with no trimming. For "1,2,3", the value "2" matches but " 2"
	/// does not. A null or empty list allows every level.
	/// </summary>
	public bool canSpawnInLevel( string levelIndex )
	{
		if( mSpawnLevels != null && mSpawnLevels.Length > 0 )
		{
			for( int i = 0; i < mSpawnLevels.Length; i++ )
			{
				if( mSpawnLevels[ i ] == levelIndex )
				{
					return true;
				}
			}
		}
		else
		{
			return true;
		}

		return false;
	}

	public string name
	{
		get { return mName;	}
	}

	public string displayName
	{
        // Localizes on every read rather than caching the result.
        get { return GrUtils.getLocalizedString(mDisplayName); }
	}

    public string displayNamePlural
    {
        get { return GrUtils.getLocalizedString(mDisplayNamePlural); }
    }

	public bool isAmbient
	{
		get { return mIsAmbient; }
	}

	public bool isRareAnimal
	{
		get { return mIsRareAnimal; }
	}

	public string family
	{
		get { return mFamily; }
	}

	public GrAnimalData.eType type
	{
		get { return mType; }
	}

	public string gameObjectName
	{
		get { return mObjectName; }
	}

	public string targetIconPath
	{
		get { return mTargetIconPath; }
	}

	public float turnSpeed
	{
		get { return mTurnSpeed; }
	}

	public float turnRadius
	{
		get { return mTurnRadius; }
	}

	public uint hitPoints
	{
		get { return mHitPoints; }
	}

	public uint energyToKill
	{
		get { return mEnergyToKill; }
	}

	/// <summary>
	/// Returns 0 until the player's current level reaches mMinAggressionLevel, which defaults to 1.
	/// After that, it rolls a new value between the bounds on each access.
	/// </summary>
	public uint aggression
	{
		get 
		{ 
			if( Main.instance.playerProfile.xpManager.currentLevel >= mMinAggressionLevel )
			{
			    return ( uint )GrSingleton< GrRandom >.instance.getInt(( int )mMinAggression, ( int )mMaxAggression );
			}
			return 0;
		}
	}

	/// <summary>
	/// The unrolled upper bound, which the factory uses to pick out aggressive animals.
	/// </summary>
	public uint maxAggression
	{
		get { return mMaxAggression; }
	}

	public uint sightRange
	{
		get { return mSightRange; }
	}

	public uint hearingRange
	{
		get { return mHearingRange; }
	}

	public uint playerDamage
	{
		get { return mPlayerDamage; }
	}

    public string trophyPathName
	{
		get { return mTrophyPathName; }
	}

	public string overrideMaterial
	{
		get { return mOverrideMaterial; }
	}

	public string shadowPrefab
	{
		get { return mShadowPrefab; }
	}

	public float shadowAspectRatio
	{
		get { return mShadowAspectRatio; }
	}

	public float shadowFov
	{
		get { return mShadowFov; }
	}

	public float shadowFarClip
	{
		get { return mShadowFarClip; }
	}


	// Members
	private string mName;
    private string mDisplayName;
    private string mDisplayNamePlural;
	private string mObjectName;
	private GrAnimalData.eType mType;
    private string mTargetIconPath;
    private string mTrophyPathName;

    private uint mHitPoints;
	private float mTurnRadius;
	private float mTurnSpeed;
	private string mParticleEffect;
	private string mSoundEffect;
	private uint mMinAggression;
	private uint mMaxAggression;
	private uint mHearingRange;
	private uint mSightRange;
	private uint mPlayerDamage;
	private uint mEnergyToKill;
	private uint mMinAggressionLevel;

	private bool mIsAmbient;
	private string mFamily;

	private string[] mSpawnLevels;


	private List< string > mBodyparts;
	private List< string > mCollectionItems;

	private string mShadowPrefab;
	private float mShadowFov;
	private float mShadowFarClip;
	private float mShadowAspectRatio;

	private bool mIsRareAnimal = false;

    // Special case stuff
    private string mOverrideMaterial;
}
