using System;
using UnityEngine;

/// <summary>
/// Per-session tallies. Each add call also forwards to the player profile, which keeps the
/// persistent totals.
/// </summary>
public class Player
{
	public Player()
	{
		mXpGained = 0;
		mShotCount = 0;
		mHitCount = 0;
		
		mKillCount = 0;
		
		mIsDead = false;
		mIsAttacked = false;
		
		mMissCount = 0;
	}
	
	public void addXp( uint value )
	{
		mXpGained += value;
		Main.instance.playerProfile.addXp( value );
	}
	/// <summary>
	/// mCoinsAdded is not set in the constructor and starts at its field default of 0.
	/// </summary>
	public void addCoins( uint value )
	{
		mCoinsAdded += value;
		Main.instance.playerProfile.addSoftCurrency( value );
	}
	
	public void addKill( string targetType, string targetName, GrMissionManager.ePrecision precision, string weapon )
	{
		// add kill count to the total will be updated to achievement later
		mKillCount++;
		// now go to the player profile to see if this is the first times that we kill something.
		Main.instance.playerProfile.addKill( targetType, targetName, precision, weapon );
	}
	
	// shot that happen in game, call this after the player pull the trigger
	public void addShot( string weapon )
	{
		mShotCount ++;
		Main.instance.playerProfile.addShot( weapon );
	}
	
	// hit will come from the cursorrenderer call
	public void addHit( string targetType, string targetName, GrMissionManager.ePrecision precision, string weapon )
	{
		mHitCount ++;
		Main.instance.playerProfile.addHit( targetType, targetName, precision, weapon );
	}
	
	// miss came from the geometry(mountain side) or the three
	// LOS is tranparent cylinder which made it possible for us to count the missed bullets
	// jump of victory is also one type of miss as the bullet doesn't go to the hold track.
	public void addMiss( string weapon )
	{
		mMissCount ++;
		Main.instance.playerProfile.addMiss( weapon );
	}
	
	public uint totalKills
	{
		get
		{
			return mKillCount;
		}
	}
	
	public uint xpGained
	{
		get
		{
			return mXpGained;
		}
	}
	public uint coinsAdded
	{
		get
		{
			return mCoinsAdded;
		}
	}
	public uint totalShots
	{
		get
		{
			return mShotCount;
		}
	}
	public uint totalHits
	{
		get
		{
			return mHitCount;
		}
	}
	
	public uint accuracyPercentage
	{
		get
		{
			if( mShotCount == 0 )
			{
				return 0;
			}
			// Accuracy counts shots minus misses, not hits: 10 shots and 3 misses give 70.
			// mMissCount must not exceed mShotCount, since the subtraction is unsigned.
			return ( 100 * ( mShotCount - mMissCount ) / mShotCount );
		}
	}
	
	public void setDead()
	{
		mIsDead = true;
	}
	
	public bool isDead
	{
		get
		{
			return mIsDead;	
		}
	}
	
	public int waveShootingScore
	{
		get
		{
			return mWaveShootingScore;	
		}
	}
	public int waveTimeScore
	{
		get
		{
			return mWaveTimeScore;	
		}
	}
	
	public int waveKillCount
	{
		get
		{
			return mWaveKillCount;
		}
		set
		{
			mWaveKillCount = value;
		}
	}
	
	public int stampedeScore
	{
		get
		{
			return mStampedeScore;	
		}
	}
	
	/// <summary>
	/// Snapshot of all three scores, restored together by revertFromTrailScores.
	/// </summary>
	public void setBeforeTrailScores()
	{
		mWaveBeforeTrailScore             = mStampedeScore;
		mWaveBeforeTrailShootingScore     = mWaveShootingScore;
		mWaveBeforeTrailTimeScore         = mWaveTimeScore;
	}
	
	public void revertFromTrailScores()
	{
		mStampedeScore = mWaveBeforeTrailScore;
		mWaveShootingScore = mWaveBeforeTrailShootingScore;
		mWaveTimeScore = mWaveBeforeTrailTimeScore;
	}
	
	public void setWaveStartScore()
	{
		mWaveStartScore = mStampedeScore;
	}
	
	/// <summary>
	/// Restores only the stampede score; the wave shooting and time scores are left alone.
	/// </summary>
	public void resetToWaveStartScore()
	{
		mStampedeScore = mWaveStartScore;
	}
	
	/// <summary>
	/// The current game mode must be Stampede, or st is null and updateScore throws.
	/// </summary>
	public void addStampedeShootingScore( int score )
	{
		mWaveShootingScore += score;
		mStampedeScore += score;
		
		// update score immednetly
		Stampede st = Main.instance.currentGameMode as Stampede;
		st.updateScore();
		
		
	}
	
	/// <summary>
	/// Clears the per-wave counters but keeps the running stampede score.
	/// </summary>
	public void resetWaveScores()
	{
			mWaveKillCount = 0; 
			mWaveTimeScore = 0;
			mWaveShootingScore = 0;
	}
	public bool attacked
	{
		get
		{
			return mIsAttacked;	
		}
		set
		{
			// Music switches on every assignment, even if the value is unchanged. False returns to
			// the current level's music, unless its name is null or empty.
			mIsAttacked = value;
			
			// switch the music to attacked sounds and switch back
			if( mIsAttacked == true )
			{
				// a dedicated music was requested for this, so just using the word start
				GrSingleton<GrAudioManager>.getInstance().play2d( GrAudioManager.eAudioSourceType.Music, "ENV_ATTACK_START" );
			}else
			{
				GrLevelManager levelManager = GrLevelManager.instance;
				string music = levelManager.getLevelMusic( levelManager.getCurrentLevelData().getName() );
				if( music != null && music != String.Empty )
				{
					GrSingleton<GrAudioManager>.getInstance().play2d( GrAudioManager.eAudioSourceType.Music, music );
				}
			}
		}
	}
	
	#region members
	bool mIsAttacked; // whether the ark is being attacked
	
	uint mXpGained; // a general tally of all the xps.
	uint mCoinsAdded; // a general tally of all the soft coins.
	uint mShotCount = 0; // Total shots fired by player
	uint mHitCount = 0; // Total hit count
	
	uint mKillCount; // total kills
	
	bool mIsDead;
	
	int mWaveKillCount;
	int mStampedeScore;
	
	int mWaveShootingScore;
	int mWaveTimeScore;
	
	int mWaveBeforeTrailScore;
	int mWaveBeforeTrailShootingScore;
	int mWaveBeforeTrailTimeScore;
	
	int mWaveStartScore; // from level selection, this is the copy of mStampedeScore transfer to Stampede script
	
	uint mMissCount; // Total missers  
	#endregion members
}
