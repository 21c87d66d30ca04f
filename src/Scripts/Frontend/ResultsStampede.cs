/*
 * Collects the accuracy, time and wave results of a stampede round and fills a results panel
 * inherited from ResultsMenu. Callers feed in scores through the add and set methods before the
 * screen opens. open refuses unless the current game mode is a Stampede, and then the base class
 * drives preStart and onStartComplete, which fill the title, score, reward and leaderboard fields
 * and wire the buttons. update keeps checking the scoreboard and rebuilds the leaderboard rows
 * whenever its updatedTime differs from the one recorded at the last rebuild. The replay and next
 * buttons both end the screen through onDismissed.
 */
using System;
using UnityEngine;

public class ResultsStampede : ResultsMenu
{
	public ResultsStampede()
	{
	}
	
	public void addAccuracyScore( int score )
	{
		// Each accuracy score also counts toward mTotalScore, so the total is the sum of every
		// accuracy and time score added. For example, addAccuracyScore(300) then addTimeScore(200)
		// gives a total of 500.
		mAccuracyScore += score;
		mTotalScore += score;
	}
	
	public void addCoins( uint coins )
	{
		mAddedCoins += coins;
	}
	
	public void addTimeScore( int score )
	{
		mTimeScore += score;
		mTotalScore += score;
	}
	
	public void setWaveCount( int count )
	{
		// Replaces the count rather than adding to it, unlike the score methods.
		mWaveCount = count;
	}
	
	public override bool open()
	{
		Stampede currentGameMode = Main.instance.currentGameMode as Stampede;
		// The `as` cast yields null both for a null mode and for a non-Stampede mode, and either
		// way the screen stays closed.
		if ( currentGameMode == null )
			return false;
		
		// Reset on each open, because postToFacebook only does its work while this flag is false.
		mPostToFaceBook = false;
		return base.open();
	}
	
	public override void update()
	{
		base.update();
		
		GrScoreboard scoreboard = Main.getScoreboard();
		if ( scoreboard != null )
		{
			DateTime updatedTime = scoreboard.updatedTime;
			// setupLeaderboard stores the timestamp it built from, so the rows are rebuilt when
			// the scoreboard reports a different update time.
			if ( updatedTime != mLeaderboardUpdatedTime )
			{
				setupLeaderboard();
				mPanel.setLeaderboardScores();
			}
		}
	}
	
	protected override void preStart()
	{
		// Runs before the panel is filled. It is skipped when there is no mission, no scoreboard,
		// or no entry for this player.
		confirmPersonalBest();
		
		setupDisplayMode();
		
		setupPostcard();
		
		setupAccuracy();
		
		setupReward();
		
		setupTitleText();
		setupScoreText();
		setupLeaderboard();
	}
	
	protected override void onStartComplete()
	{
		setupReplay();
		setupNextButton();
		
		setupLevelUp();
	}
	
	protected void confirmPersonalBest()
	{
		GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
		if ( currentMission == null )
			return;
		
		GrScoreboard scoreboard = Main.getScoreboard();
		if ( scoreboard == null )
			return;
		
		GrScoreEntry thisEntry = scoreboard.getScoreByPlayerId( Main.getScoreboardPlayerId() );
		if ( thisEntry != null )
		{
			GrSingleton<Leaderboards>.instance.setLocalBest( currentMission.getLeaderboardType(), thisEntry.score );
		}
	}
	
	protected override void setupDisplayMode()
	{
		mPanel.invokeMode = "Stampede";
	}
	
	protected override void setupTitleText()
	{
		string titleText = "core:stampede_gamecomplete";
		mPanel.windowTitle = GrUtils.getLocalizedString( titleText );
	}
	
	protected void setupScoreText()
	{
		mPanel.accuracyScore = mAccuracyScore;
		mPanel.timeScore = mTimeScore;
		mPanel.totalScore = mTotalScore;
		mPanel.wavesCount = mWaveCount;
	}
	
	protected virtual void setupReplay()
	{
		if (mPanel.buttonReplay != null)
		{
			mPanel.buttonReplay.setDelegate( onReplayButtonPressed, string.Empty );
		}
	}
	
	protected override void setupReward()
	{
		MainGame gameMode = Main.instance.currentGameMode as MainGame;
		if ( gameMode != null && gameMode.player != null )
		{
			mPanel.xpAward = 0;
			mPanel.coinAward = (int)gameMode.player.coinsAdded;
		}
	}
	
	protected virtual void setupLeaderboard()
	{
		GrDebug.log( "Setting up the leaderboard." );
		
		// The panel needs at least one score slot. Otherwise nothing is cleared or filled, and the
		// timestamp is not recorded.
		if ( mPanel.playerScores != null && mPanel.playerScores.Length > 0 )
		{
			clearScoreboardEntries();
			
			bool noOnlineScores = false;
			GrScoreboard leaderboard = Main.getScoreboard();
			
			if ( leaderboard != null )
			{
				mLeaderboardUpdatedTime = leaderboard.updatedTime;
				
				GrScoreEntry playerScore = leaderboard.getScoreByPlayerId( Main.getScoreboardPlayerId() );
				if ( playerScore != null )
				{
					// Ranks 1 through 999 show four consecutive ranks around the player, and any
					// other rank falls back to the first four friend scores.
					if ( playerScore.rank >= 1 && playerScore.rank < 1000 )
					{
						int numScores = leaderboard.scoreCount;
						int minRank = 1;
						if ( numScores > 4 )
						{
							// The window starts two ranks above the player, clamped at 1. Rank 7
							// shows ranks 5 to 8 with the player in row 2, and rank 2 shows ranks
							// 1 to 4. Boards with four or fewer scores always start at rank 1.
							minRank = Mathf.Max( 1, playerScore.rank - 2 );
						}
						
						for ( int count = 0; count < 4; count++ )
						{
							// A rank with no entry leaves its row as cleared above.
							GrScoreEntry score = leaderboard.getScoreByRank( minRank + count );
							
							if ( score != null )
							{
								if ( score.playerId == Main.getScoreboardPlayerId() )
								{
									// Found the players score, record how to highlight it.
									mPanel.playerIs = count;
								}
								setScoreboardEntry( count, score.rank, score.user, score.score );
							}
						}
						
						postToFacebook( playerScore );
					}
					else
					{
						//show the top four friends
						int maxFriends = 0;
						int friendsCount = leaderboard.scoreCount;
						
						// Caps the rows at four; for example, 10 scores give 4 rows and 3 scores
						// give 3.
						if ( friendsCount > 4 )
						{
							maxFriends = 4;
						}
						else
						{
							maxFriends = friendsCount;
						}
						
						for ( int counter = 0; counter < maxFriends; counter++ )
						{
							GrScoreEntry playerNScore = leaderboard.friendsScore[counter];
							setScoreboardEntry( counter, playerNScore.rank, playerNScore.user, playerNScore.score );
						}
					}
				}
				else
				{
					noOnlineScores = true;
				}
			}
			else
			{
				noOnlineScores = true;
			}
			
			if ( noOnlineScores == true )
			{
				// Row 1 shows the not-signed-in text when there is no scoreboard or the player has
				// no entry on it.
				mPanel.resultNames[1] = GrUtils.getLocalizedString( "core:not_signedin" );
			}
		}
	}
	
	protected void postToFacebook( GrScoreEntry playerScore )
	{
		if ( !mPostToFaceBook )
		{
			string playerNames = string.Empty;
			GrScoreboard leaderboard = GrSingleton<GrGameCenter>.instance.nearestTarget;
			
			for ( int count = 0; count < leaderboard.scoreCount; count++ )
			{
				// Collects the other users whose score the player matched or beat, joining their
				// names with commas.
				if ( playerScore.score >= leaderboard.friendsScore[count].score
					 && playerScore.user != leaderboard.friendsScore[count].user )
				{
					playerNames += leaderboard.friendsScore[count].user;
					if ( leaderboard.scoreCount > 1 && count < ( leaderboard.scoreCount - 1 ) )
					{
						playerNames += ",";
					}
				}
			}
		}
	}
	
	protected void setScoreboardEntry( int index, int rank, string name, int score )
	{
		GrDebug.log( string.Format( "setScoreboardEntry index={0} rank={1} name={2} score={3}", index, rank, name, score ) );
		// Produces text such as "#12 name" for rank 12.
		mPanel.resultNames[index] = '#' + rank.ToString() + ' ' + name.ToString();
		mPanel.playerScores[index] = score;
	}
	
	protected void clearScoreboardEntries()
	{
		// Indexes playerScores with the same counter, so playerScores must be at least as long as
		// resultNames.
		for ( int count = 0; count < mPanel.resultNames.Length; ++count )
		{
			mPanel.resultNames[count] = string.Empty;
			mPanel.playerScores[count] = 0;
		}
	}
	
	protected override void setupRankBadges()
	{
		mPanel.ShowRanks();
		
		if ( mPanel.worldRankBadge != null )
		{
			mPanel.worldRankBadge.Catagory = GrUtils.getLocalizedString( "core:results_stampede_worldrank" );
		}
	}
	
	protected int getBadgeValue( int rank )
	{
		// Ranks below 1000 yield 0, and ranks of 1000 or more yield 2.
		if ( rank < 100 )
		{
			return 0;
		}
		else if ( rank < 1000 )
		{
			return 0;
		}
		
		return 2;
	}
	
	protected override void onNextButtonPressed( UIButton button, string param )
	{
		// The platform leaderboard for the current mission is shown only if the GrGameCenter
		// singleton exists, is active and is logged in. The screen is dismissed in every case.
		if ( GrSingleton<GrGameCenter>.exists() && GrSingleton<GrGameCenter>.instance.isActive() && GrSingleton<GrGameCenter>.instance.isLoggedIn() )
		{
			string gcBoardId = GrSingleton<Leaderboards>.instance.getGcLeaderboard( Main.instance.playerProfile.currentMission.mission.rule.leaderboard );
			GrSingleton<GrGameCenter>.instance.showLeaderboard( gcBoardId );
		}
		
		onDismissed();
	}
	
	protected void onReplayButtonPressed( UIButton button, string param )
	{
		MainGame gameMode = Main.instance.currentGameMode as MainGame;
		// Assumes the current mode is a MainGame. The flag is set before dismissal so the mode
		// sees it when the round finishes.
		gameMode.replayOnFinish = true;
		
		onDismissed();
	}
	
	public int getTotalScore()
	{
		return mTotalScore;
	}
	
	private DateTime mLeaderboardUpdatedTime;

	private int mTotalScore;
	private int mAccuracyScore;
	private int mTimeScore;
	private int mWaveCount;

	private uint mAddedCoins;
}
