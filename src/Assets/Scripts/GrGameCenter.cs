/*
 * Wraps GameCenterManager events in a singleton that tracks login, queues leaderboard requests as
 * jobs, and caches their results. The constructor subscribes handlers to the manager's static
 * events, and playerAuthenticated moves the state machine toward Finished while queueing friend,
 * score and world-rank jobs. update takes one job at a time from the queue, starts it in the
 * Finished state when the network is reachable, and clears it once it has finished. Each result
 * callback casts mCurrentJob to the job type it expects and passes the data to that job's
 * processResults. processResults fills the shared GrScoreboard, GrFriendsList or GrWorldRank and
 * marks the job finished. update does nothing while mIsActive is false.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GrGameCenter : GrSingleton<GrGameCenter>
{
    // --------------------------------------------------------------------
    // Constants.
    // --------------------------------------------------------------------
    private enum eState
    {
        /// <summary>
        /// Starting and LoadAchievementMetaData each last one update call; Authenticating and
        /// LoadingAchievementMetaData wait for manager callbacks; queued jobs are started only in
        /// Finished.
        /// </summary>
        Starting,
        Authenticating,
		LoadAchievementMetaData,
		LoadingAchievementMetaData,
        AuthenticationFailed,
		Finished,
    }

    public enum eScoreboard
    {
        Friends,
        
		Count,
    }

	public delegate void AfterLoginCallback();

    // --------------------------------------------------------------------
    // State.
    // --------------------------------------------------------------------
	private bool               mPlayerAuthenticated                         = true;
	
    private eState             mState;
    private bool               mIsActive;
    /// <summary>
    /// First-in, first-out list of pending jobs; update moves the head into mCurrentJob only while
    /// no job is current, so at most one request is in flight.
    /// </summary>
    private List< Job >        mJobQueue;
    /// <summary>
    /// Every result callback casts this to its own job type; a callback that arrives while a
    /// different job type is current gets null from the cast.
    /// </summary>
    private Job                mCurrentJob;

    /// <summary>
    /// Keyed by leaderboard id; cacheScores creates the boards and JobGetScores fills them in
    /// place.
    /// </summary>
    private Dictionary< string, GrScoreboard > mScoreBoards;
    /// <summary>
    /// Set from localPlayerId in playerAuthenticated and passed to each JobGetWorldRank when it is
    /// queued.
    /// </summary>
    private string                             mUserID          = string.Empty;
    private GrFriendsList                      mFriendsList;

    // --------------------------------------------------------------------
    // Target (least friend based).
    // --------------------------------------------------------------------
    private GrScoreboard                       mNearestTarget;

    // --------------------------------------------------------------------
    // Callback after login completes.
    // --------------------------------------------------------------------
    AfterLoginCallback mLoginCallback;
	
	
	//World Rank
	Dictionary<string, GrWorldRank> 		mWorldRankDict;
	
	//current player rank
    string mCurrentRank;
	
    /// <summary>
    /// Raised with leaderboard id, score and rank after each world-rank response that finds a
    /// JobGetWorldRank current.
    /// </summary>
    public event Action<string, int, int> WorldRankUpdated;
    /// <summary>
    /// Raised with an empty string after every scores response, not after the friends job.
    /// </summary>
    public event Action<string> FriendListRetrieved;

    // --------------------------------------------------------------------
    // Constructor.
    // --------------------------------------------------------------------
    public GrGameCenter() { 
        mIsActive = false; // In Current implementation we use tapjoy or so, so this made active false.
        mState      = eState.Starting;
		
		// -- Hook up delegates.
		GameCenterManager.loadPlayerDataFailed+=loadPlayerDataFailed;
		// Each handler either only logs or routes the result to mCurrentJob; the job then finishes
		// and the queue advances.
		GameCenterManager.playerDataLoaded+=playerDataLoaded;
		GameCenterManager.playerAuthenticated+=playerAuthenticated;
		GameCenterManager.playerFailedToAuthenticate+=playerFailedToAuthenticate;
		GameCenterManager.playerLoggedOut+=playerLoggedOut;
		GameCenterManager.loadCategoryTitlesFailed+=loadCategoryTitlesFailed;
		GameCenterManager.categoriesLoaded+=categoriesLoaded;
		GameCenterManager.reportScoreFailed+=reportScoreFailed;
		GameCenterManager.reportScoreFinished+=reportScoreFinished;
		GameCenterManager.retrieveScoresFailed+=retrieveScoresFailed;
		GameCenterManager.scoresLoaded+=scoresLoaded;
		GameCenterManager.retrieveScoresForPlayerIdFailed+=retrieveScoresForPlayerIdFailed;
		GameCenterManager.scoresForPlayerIdLoaded+=scoresForPlayerIdLoaded;
		GameCenterManager.playerWorldRankReceived+=playerWorldRankReceived;
		
		GameCenterManager.reportAchievementFailed+=reportAchievementFailed;
		GameCenterManager.reportAchievementFinished+=reportAchievementFinished;
		GameCenterManager.loadAchievementsFailed+=loadAchievementsFailed;
		GameCenterManager.achievementsLoaded+=achievementsLoaded;
		GameCenterManager.resetAchievementsFailed+=resetAchievementsFailed;
		GameCenterManager.resetAchievementsFinished+=resetAchievementsFinished;		
		GameCenterManager.retrieveAchievementMetadataFailed+=retrieveAchievementMetadataFailed;
		GameCenterManager.achievementMetadataLoaded+=achievementMetadataLoaded;

        mScoreBoards             = new Dictionary< string, GrScoreboard >();
        mWorldRankDict           = new Dictionary<string, GrWorldRank>();
        mJobQueue                = new List< Job >();
        mFriendsList             = new GrFriendsList();
    }
	
	~GrGameCenter()
	{
        // -- Unhook delegates.
		GameCenterManager.loadPlayerDataFailed-=loadPlayerDataFailed;
		GameCenterManager.playerDataLoaded-=playerDataLoaded;
		GameCenterManager.playerAuthenticated-=playerAuthenticated;
		GameCenterManager.playerLoggedOut-=playerLoggedOut;
		GameCenterManager.loadCategoryTitlesFailed-=loadCategoryTitlesFailed;
		GameCenterManager.categoriesLoaded-=categoriesLoaded;
		GameCenterManager.reportScoreFailed-=reportScoreFailed;
		GameCenterManager.reportScoreFinished-=reportScoreFinished;
		GameCenterManager.retrieveScoresFailed-=retrieveScoresFailed;
		GameCenterManager.scoresLoaded-=scoresLoaded;
		GameCenterManager.retrieveScoresForPlayerIdFailed-=retrieveScoresForPlayerIdFailed;
		GameCenterManager.scoresForPlayerIdLoaded-=scoresForPlayerIdLoaded;
		
		GameCenterManager.reportAchievementFailed-=reportAchievementFailed;
		GameCenterManager.reportAchievementFinished-=reportAchievementFinished;
		GameCenterManager.loadAchievementsFailed-=loadAchievementsFailed;
		GameCenterManager.achievementsLoaded-=achievementsLoaded;
		GameCenterManager.resetAchievementsFailed-=resetAchievementsFailed;
		GameCenterManager.resetAchievementsFinished-=resetAchievementsFinished;	
		GameCenterManager.retrieveAchievementMetadataFailed-=retrieveAchievementMetadataFailed;
		GameCenterManager.achievementMetadataLoaded-=achievementMetadataLoaded;
    }
	
	/// <summary>
	/// Raises the world rank update for the given leaderboard.
	/// </summary>
	/// <param name='leaderboard'>
	/// Game Center leaderboard.
	/// </param>
	/// <param name='score'>
	/// Player score.
	/// </param>
	/// <param name='rank'>
	/// Player rank.
	/// </param>
	
	public void rankUpdateCallBack(string leaderboard, int score, int rank)
	{
		// The null check avoids invoking an event that has no subscribers, which would throw.
		if(WorldRankUpdated!=null)
		{
			WorldRankUpdated(leaderboard, score, rank);
		}
	}
	
	/// <summary>
	/// Raises the friend list retrieved event.
	/// </summary>
	/// <param name='result'>
	/// String to Pass.
	/// </param>
	public void friendScoreUpdated(string result)
	{
		if(FriendListRetrieved!=null)
			FriendListRetrieved(result);
	}
	
    // --------------------------------------------------------------------
    // Get the scoreboard of the given leaderboard id.
    // --------------------------------------------------------------------
    public GrScoreboard getScoreboard(string leaderboardId)
    {
        GrScoreboard board = null;
        // TryGetValue leaves board null for an id that was never cached, so callers must check for
        // null.
        mScoreBoards.TryGetValue(leaderboardId, out board);
        return board;
    }
	
	/// <summary>
	/// Used to get the User Rank.
	/// *Note we only calculates rank for Local players*
	/// </summary>
	/// <returns>
	/// The user rank.
	/// </returns>
	/// <param name='leaderBoardID'>
	/// Leader board ID.
	/// </param>
	public string getUserRank(string leaderBoardID)
	{
		GrWorldRank rank;
		// Returns the string stored by the last valid world-rank result, or "0" when the
		// leaderboard has never been cached.
		if(mWorldRankDict.TryGetValue(leaderBoardID,  out rank)){
			return mWorldRankDict[leaderBoardID].WorldRank;
		}
		return "0";
	}
	
	
	/// <summary>
	/// Used to get the User Score.
	/// *Note we only calculates score for Local players*
	/// </summary>
	/// <returns>
	/// The user score.
	/// </returns>
	/// <param name='leaderBoardID'>
	/// Leader board ID.
	/// </param>
	public string getUserScore(string leaderBoardID)
	{
		GrWorldRank rank;
		if(mWorldRankDict.TryGetValue(leaderBoardID,  out rank)){
			// Same lookup as getUserRank but returns the stored score; calculateNeraestTargets
			// parses this as an int.
			return mWorldRankDict[leaderBoardID].Score;
		}
		return "0";
	}

    // --------------------------------------------------------------------
    // Initialise.
    // --------------------------------------------------------------------
    public void init()
    {
        mIsActive = false;

        if(false == mIsActive)
        {
            return;
        }
    }
	
	
	// --------------------------------------------------------------------
	// Update.
	// --------------------------------------------------------------------
	public void update(float deltaTime)
	{
		// With mIsActive false nothing below runs, so there is neither a state change nor any job
		// progress.
		if(mIsActive == false)
		{
			return;
		}

		// The queue head moves into mCurrentJob regardless of mState, so a dequeued job may sit
		// Waiting until the state reaches Finished.
		if(mCurrentJob == null && isLoggedIn() == true && mJobQueue.Count > 0)
		{
			mCurrentJob = mJobQueue[0];
			mJobQueue.RemoveAt(0);
		}
		
		// State transitions.
		switch(mState)
		{
			case eState.Starting:
				// Starting lasts one call; Authenticating then waits for playerAuthenticated or
				// for a failure callback.
				mState = eState.Authenticating;
				break;
				
			case eState.Authenticating:
				break;
				
			case eState.LoadAchievementMetaData:
				// LoadingAchievementMetaData is left only by achievementMetadataLoaded, which sets
				// Finished.
				mState = eState.LoadingAchievementMetaData;
				break;
				
			case eState.LoadingAchievementMetaData:
				break;
				
			case eState.Finished:
				if(mCurrentJob != null)
	            {
		            switch(mCurrentJob.state)
		            {
			            case Job.eState.Waiting:
			                // Without connectivity the job stays Waiting and is tried again on the
			                // next update.
			                if(Application.internetReachability != NetworkReachability.NotReachable)
			                {
			                	mCurrentJob.start();
			                }
			                break;
				
			            case Job.eState.Running:
			                break;
				
			            case Job.eState.Finished:
			                // Clearing mCurrentJob lets the following update call take the next
			                // queued job.
			                addMessage(string.Format("Finished job '{0}'. Remaining job count = {1}.", mCurrentJob.ToString(), mJobQueue.Count));
			                mCurrentJob = null;
			                break;
		            }
	            }
	            break;
	
			// Only playerAuthenticated moves the state away from AuthenticationFailed, so jobs
			// stay paused until then.
			case eState.AuthenticationFailed:
	            break;
        }
	}
	
	// --------------------------------------------------------------------
	// Show leaderboards.
	// --------------------------------------------------------------------
	public void showDash()
	{
	}
	
	public void showLeaderboard(string leaderboardId)
	{
	}
	
	public void showLeaderboards()
	{
	}

	// --------------------------------------------------------------------
	// Achievements.
	// --------------------------------------------------------------------
	public void debugResetAchievements()
	{
	}

	public void showAchievements()
	{
	}

	// --------------------------------------------------------------------
	// Update Score and Achievements.
	// --------------------------------------------------------------------
	public void setScore(string leaderboard, int score)
    {
        // The job is queued only when logged in, through addJob; the local board is updated at
        // once so the new score shows before any reply.
        JobReportScore job = new JobReportScore(leaderboard, score);
        addJob(job);

        // We also add the result to the scoreboard (not wait for reply jobs).
        GrScoreboard board = getScoreboard(leaderboard);
        if(null != board)
        {
            board.updateScore(localPlayerId, user, score, false);
        }
    }

	public void unlockAchievement(string achievement, float percentComplete)
	{
	}


    // --------------------------------------------------------------------
    // Output the state of the manager.
    // --------------------------------------------------------------------
    public void debugPrint()
    {
        addMessage(string.Format("User ID: {0}", localPlayerId));
        addMessage(string.Format("User Alias: {0}", user));
    }
	
	// --------------------------------------------------------------------
	// Cache scores.
	// --------------------------------------------------------------------
	public void cacheScores(string leaderboardId)
    {
		if(isLoggedIn())
    	{
			GrScoreboard board = null;
			// The board is created on first use and the same instance goes to the job, so results
			// land in the board that getScoreboard returns.
			if(mScoreBoards.TryGetValue(leaderboardId, out board) == false)
			{
				board = new GrScoreboard(leaderboardId);
				mScoreBoards.Add(leaderboardId, board);
			}
		
		    JobGetScores job = new JobGetScores(true, 1, 100, leaderboardId, board);
			addJob(job);
		}
    }
	
	// --------------------------------------------------------------------
	// Calculate and cache our nearest friend(s).
	// --------------------------------------------------------------------
	public void calculateNeraestTargets()
	{
		if(isActive() == false || isLoggedIn() == false)
		{
			return;
		}
		
		GrScoreboard board = Main.getScoreboard();
		
		int playerScore = 0;
		
		// Make absolutely sure we have a player.
		if(Main.instance.playerProfile.currentMission != null && board != null)
		{
			Leaderboards.eType type = Main.instance.playerProfile.currentMission.mission.rule.leaderboard;
			// The player's score comes from the cached world rank; a missing or non-numeric value
			// leaves playerScore at 0, because a failed TryParse writes 0.
			int.TryParse(getUserScore(GrSingleton<Leaderboards>.instance.getGcLeaderboard(type)), out playerScore);
			
			// The target board is created once and cleared on later calls, so it holds only the
			// latest result.
			if(mNearestTarget == null)
			{
				mNearestTarget = new GrScoreboard(GrSingleton<Leaderboards>.instance.getGcLeaderboard(type));
			}
			else
			{
				mNearestTarget.clear();
			}
			for(int i = 0; i < board.friendsScore.Count; i++)
			{
				// Keeps friends strictly above the player: with the player on 500 and friends on
				// 400, 500, 600 and 900, only the entries on 600 and 900 are added.
				if(board.friendsScore[i].score > playerScore)
				{
					mNearestTarget.addEntry(
						board.friendsScore[i].playerId,
						board.friendsScore[i].user,
						board.friendsScore[i].rank,
						board.friendsScore[i].score,
						true);
				}
			}
		}
		
	}
	
	// --------------------------------------------------------------------
	// Test external functions.
	// --------------------------------------------------------------------
	public void postToFacebook()
	{
		GrScoreboard board = Main.getScoreboard();
		
        GrScoreEntry entry = board.getScoreByPlayerId( Main.getScoreboardPlayerId() );
        // Returns early when the player has no entry on the current scoreboard.
        if(entry == null)
        {
            return;
        }
        
        string returnString = string.Empty;
        
        GrScoreboard scoreboard = GrSingleton<GrGameCenter>.instance.nearestTarget;
        for(int i=0; i < scoreboard.scoreCount; i++)
        {    
             // Collects other users whose scores the player has matched or beaten; a comma follows
             // any match that is not at the last index, so matches at indexes 0 and 2 of three
             // entries give "A,C".
             if(entry.score >= scoreboard.friendsScore[i].score && entry.user != scoreboard.friendsScore[i].user)
             {
                returnString += scoreboard.friendsScore[i].user;
                    
                if(scoreboard.scoreCount > 1 && i < scoreboard.scoreCount-1)
                {
                    returnString += ",";
                }
            }
        }			
        
	}
	
    // --------------------------------------------------------------------
    // Queries.
    // --------------------------------------------------------------------
    public bool isLoggedIn()
    {
        // Returns true in every case, so every isLoggedIn gate in this class passes.
        return true;
    }
	
    public bool isActive()
    {
        // Returns true in every case; calculateNeraestTargets checks it together with isLoggedIn.
        return true;
    }

    public string user
    {
        get{ 
            string   user = string.Empty;
            // The local name is empty, so this yields "Player" each time.
            if(string.IsNullOrEmpty(user)){
                return "Player";
            }
            return user;
        }
    }

    public string localPlayerId
    {
        get{
            string id = string.Empty;
			// id is empty, so this branch is not taken and the stored mUserID is returned, which
			// starts as string.Empty.
			if(mUserID == string.Empty && !string.IsNullOrEmpty(id))
			{
				mUserID = id;
				GrDebug.log("Player is added to Game Center with ID :"+mUserID);
			}
			
			return mUserID;
        }
    }

	
    public GrScoreboard nearestTarget
    {
        get{ 
			return mNearestTarget; 
		}
    }
    
    public GrFriendsList friendsList
    {
        get{ 
			return mFriendsList;
		}
    }
    
    public bool PlayerAuthenticated
	{
		get{
			return mPlayerAuthenticated;
		}
	}
	
	
    // --------------------------------------------------------------------
    // Help methods.
    // --------------------------------------------------------------------
    private void addMessage(string text)
	{
		GrConsole console = GrSingleton< GrConsole >.getInstance();
		// Prefixes every line with "GameCenter: " and posts it on the console's Network channel.
		console.addMessage(GrConsole.eType.Network, "GameCenter: " + text);
	}
	
	private void addJob(Job job)
	{
	    // Jobs offered while logged out are dropped, not deferred.
	    if(isLoggedIn() == true)
	    {
		    mJobQueue.Add(job);
		    addMessage(string.Format("Added job '{0}' to end. Total job count = {1}.", job.ToString(), mJobQueue.Count));
		}
	}

    private void getFriendScores(string leaderboardId)
    {
    }

    private void getTopScores(string leaderboardId)
    {
    }
	
	private void onShowAchievements(string unused)
	{
		showAchievements();
	}
	
	private void onShowLeaderboards(string unused)
	{
		showLeaderboards();
	}
	
	private void onShowDash(string unused)
	{
		AAds.Tapjoy.Launch(true);
	}
	
    private void playerAuthenticated()
    {
        addMessage(string.Format("player Authenticated. Player Id: {0}", localPlayerId));

        mUserID = localPlayerId;
        // Moving to LoadAchievementMetaData lets update advance toward Finished; the jobs queued
        // below start only once Finished is reached.
        mState = eState.LoadAchievementMetaData;
		
		mPlayerAuthenticated = true;
		GrSingleton< GrMeritsManager >.instance.ForceUpdateAchievementGC = true;
		
		//get Social friends
		cachesFriendList();
		
		// Do initial scoreboard cache.  Get scores for each leaderboard.
    	Leaderboards.eType[] types = new Leaderboards.eType[] { Leaderboards.eType.Stampede1, 
																Leaderboards.eType.Stampede2, 
																Leaderboards.eType.Stampede3, 
																Leaderboards.eType.Stampede4};
		
		// Queues the friends job first and then a scores job and a world-rank job for each
		// leaderboard, so nine jobs run in order: friends, scores 1, rank 1, scores 2, rank 2, and
		// so on.
		foreach(Leaderboards.eType type in types)
    	{
    		// The dictionary indexer throws KeyNotFoundException if one of these types has no Game
    		// Center id.
    		string leaderboardGC = GrSingleton<Leaderboards>.instance.GameCenterDictionary[type];
			cacheScores(leaderboardGC);
			cachesWorldRank(leaderboardGC);
		}
    }
	public void cachesFriendList()
	{
		JobGetFriends job = new JobGetFriends(mFriendsList);
		addJob(job);
	}
	public void cachesWorldRank(string leaderboardGameCenter)
	{
	    if(isLoggedIn() == true)
    	{
			GrWorldRank rank = null;
			// The rank holder is created once per leaderboard and shared with the job, which fills
			// it on a valid response.
			if(mWorldRankDict.TryGetValue(leaderboardGameCenter, out rank) == false)
			{
				rank = new GrWorldRank(leaderboardGameCenter);
				mWorldRankDict.Add(leaderboardGameCenter, rank);
			}
		
		    // mUserID is captured when the job is queued, not when it starts.
		    JobGetWorldRank job = new JobGetWorldRank(leaderboardGameCenter, mUserID, rank);
			addJob(job);
		}		
	}
	
    private void playerFailedToAuthenticate(string error)
    {
        addMessage(string.Format("playerFailedToAuthenticate: {0}", error));
        
        // Failure and logout both move to AuthenticationFailed, which stops job processing in
        // update; both also drop any pending login callback and empty the friends list.
        mState = eState.AuthenticationFailed;
		mPlayerAuthenticated = false;
		GrSingleton< GrMeritsManager >.instance.ForceUpdateAchievementGC = false;
		
		mLoginCallback = null;
		mFriendsList.clear();
	}

	private void playerLoggedOut()
    {
        addMessage("playerLoggedOut");

        mState = eState.AuthenticationFailed;
		mPlayerAuthenticated = false;
		GrSingleton< GrMeritsManager >.instance.ForceUpdateAchievementGC = false;
		
		mLoginCallback = null;
		mFriendsList.clear();
	}

    private void playerDataLoaded(List< GameCenterPlayer > players)
    {
        JobGetFriends job = mCurrentJob as JobGetFriends;
        // Expects the friends job to be current; the assert flags a response that arrives while
        // another job is current.
        GrDebug.assert(null != job);

        job.processResults(players);
	}

    private void loadPlayerDataFailed(string error)
    {
        addMessage("load Player Data Failed.");

        JobGetFriends job = mCurrentJob as JobGetFriends;
        GrDebug.assert(null != job);

        // Passing null finishes the job without touching the friends list.
        job.processResults(null);
    }

    private void categoriesLoaded(List< GameCenterLeaderboard > leaderboards)
    {
        addMessage("categoriesLoaded:-");
    }	
	
    private void loadCategoryTitlesFailed(string error)
    {
        addMessage("loadCategoryTitlesFailed: ");
    }
	
	private void playerWorldRankReceived(string jsonString)
	{		
		string score = string.Empty;
		string rank = string.Empty;
		
		// Parses a JSON array of objects with string fields score and rank; when several objects
		// are present, the last one wins.
		if(jsonString!=string.Empty){
			
			ArrayList jsonList = MiniJsonExtensions.arrayListFromJson(jsonString);
			
			if(jsonList.Count > 0){
				
				foreach(Hashtable result in jsonList){
					score =  result["score"] as string;
					rank = result["rank"] as string;
				}
			}
			// An empty rank or score, or a value of -1, is not stored, so mCurrentRank keeps the
			// value from an earlier response.
			if(rank != string.Empty && rank != "-1" && score != string.Empty && score != "-1")
			{
				mCurrentRank = rank;
			}
		}

		JobGetWorldRank job = mCurrentJob as JobGetWorldRank;
		if(job != null){
			// The job receives mCurrentRank and this response's score; JobGetWorldRank stores them
			// only when both are non-empty.
			job.processResults(mCurrentRank, score);
		
			int intRank, intScore;
			// The event gets parsed numbers, with an unparsable rank becoming -1 and an unparsable
			// score 0: an empty response reports 0 and -1, while score "1200" and rank "15" report
			// 1200 and 15.
			if (!int.TryParse(rank, out intRank)){
				intRank = -1;
			}
			if (!int.TryParse(score, out intScore)){
				intScore = 0;
			}
			
			rankUpdateCallBack(job.leaderboard, intScore, intRank);
		}
	}

    private void scoresLoaded(List< GameCenterScore > scores)
    {
        JobGetScores job = mCurrentJob as JobGetScores;
        GrDebug.assert(null != job);

        // Fills the board and finishes the job; FriendListRetrieved is raised afterwards.
        job.processResults(scores);
		friendScoreUpdated(string.Empty);
    }
	
    private void retrieveScoresFailed(string error)
    {
        addMessage("retrieveScoresFailed.");

        JobGetScores job = mCurrentJob as JobGetScores;
        GrDebug.assert(null != job);

        // A failure finishes the job directly and leaves the board's old entries in place, so the
        // queue keeps moving.
        job.setState(Job.eState.Finished);
    }
	
	private void retrieveScoresForPlayerIdFailed(string error)
    {
        addMessage("retrieveScoresForPlayerIdFailed: ");

        JobGetScores job = mCurrentJob as JobGetScores;
        GrDebug.assert(null != job);

        // Also expects a JobGetScores to be current and finishes it so the queue advances.
        job.setState(Job.eState.Finished);
    }

    private void scoresForPlayerIdLoaded (List< GameCenterScore > scores)
    {
        addMessage("scoresForPlayerIdLoaded");
    }

    private void reportScoreFinished(string category)
    {
        addMessage("reportScoreFinished for category: " + category);

        JobReportScore job = mCurrentJob as JobReportScore;
        // Checked with if rather than assert, so a report reply that arrives with no report job
        // current is only logged.
        if(null != job)
        {
            job.processResults(true);
        }
    }

    private void reportScoreFailed(string error)
    {
        addMessage("reportScoreFailed: ");
        
        JobReportScore job = mCurrentJob as JobReportScore;
        if(null != job)
        {
            job.processResults(false);
        }        
    }

	private void achievementMetadataLoaded(List<GameCenterAchievementMetadata> achievementMetadata)
    {
		addMessage("Achievement Metadata Loaded");
        // Reaching Finished is what lets update start queued jobs; the login callback runs once
        // and is then cleared.
        mState = eState.Finished;
        
        if(mLoginCallback != null)
        {
            mLoginCallback();
            mLoginCallback = null;
        }
    }
	
	private void retrieveAchievementMetadataFailed(string error)
    {
		// This only logs, so mState stays LoadingAchievementMetaData and update starts no job.
		addMessage("retrieveAchievementMetadataFailed: ");
    }	    

    private void resetAchievementsFinished()
    {
        addMessage("resetAchievmenetsFinished");
    }

    private void resetAchievementsFailed(string error)
    {
        addMessage("resetAchievementsFailed: ");
    }

    private void achievementsLoaded(List< GameCenterAchievement > achievements)
	{
		addMessage("achievementsLoaded");
	}

	private void loadAchievementsFailed(string error)
    {
		addMessage("loadAchievementsFailed: ");
    }

	private void reportAchievementFinished(string identifier)
    {
		addMessage("reportAchievementFinished: " + identifier);
    }

	private void reportAchievementFailed(string error)
    {
		addMessage("reportAchievementFailed: ");
    }

    // --------------------------------------------------------------------
    // Job class.
    // --------------------------------------------------------------------
    private class Job
    {
        public enum eState
        {
            Waiting,
            Running,
            Finished,
        }

        private eState mState;
        private int    mId;
        /// <summary>
        /// Static counter shared by all job types; each construction takes the next id, which is
        /// used only in log lines.
        /// </summary>
        private static int sId = 0; 

        public Job(){ 
            mId     = sId++;
            mState  = eState.Waiting;
        }

        public eState state{
            get{ 
                return mState; 
            }
        }

        /// <summary>
        /// Marks the job Running and logs it; every derived start calls this first.
        /// </summary>
        public virtual void start()
        {
            mState = eState.Running;
            GrDebug.log(string.Format("GC Job {0}: Starting {1}", mId, GetType().ToString()));
        }

        /// <summary>
        /// Result handlers call this with Finished, and update then releases the job.
        /// </summary>
        public virtual void setState(eState newState)
        {
            GrDebug.log(string.Format("GC job {0}: State {1}", mId, newState));
            mState = newState;
        }
    }
    
    //--------------------------------------
    // Job share FriendList to Local Users
    //--------------------------------------
    private class JobGetFriends : Job
    {
        /// <summary>
        /// Holds the manager's own mFriendsList, so results appear through friendsList directly.
        /// </summary>
        GrFriendsList mFriends;
		
		public JobGetFriends(GrFriendsList list)
        {
            mFriends = list;
        }
        
		public override void start()
        {
			base.start();
        }
		
		public void processResults(List<GameCenterPlayer> players)
        {
            // Make sure the request was good. If it wasn't, do not update any of the scores.
            if(null != players)
            {
              
                // An empty list keeps the previous friends; finalise still runs after the loop.
                if(players.Count > 0)
                {
                    mFriends.clear();
                }
				foreach(GameCenterPlayer entry in players)
				{
					mFriends.addEntry(entry.playerId, entry.alias);
				}
                
                mFriends.finalise();
            }

            // Finishes whether or not players was null, so a failed load does not stall the queue.
            setState(eState.Finished);
        }
    }
	
	//--------------------------------
	// Job Get Scores Associated to Local player from Leaderboard
	//--------------------------------
    private class JobGetScores : Job
    {
        private GrScoreboard mScoreboard;
        private int          mStart;
        private int          mEnd;
        private string       mLeaderboardId;
        private bool         mOnlyFriends;

        public JobGetScores(bool onlyFriends, int start, int end, string leaderboardId, GrScoreboard board)
        {
            mOnlyFriends    = onlyFriends;
            mStart          = start;
            mEnd            = end;
            mLeaderboardId  = leaderboardId;
            mScoreboard     = board;
        }

        public override void start()
        {
            base.start();
        }

        public void processResults(List< GameCenterScore > scores)
        {
            // Only a non-empty reply replaces the board's entries; an empty reply keeps the old
            // ones.
            if(scores.Count > 0)
            {
                mScoreboard.clear();
            }
			
			foreach (GameCenterScore entry in scores)
			{
				mScoreboard.addEntry(entry.playerId, entry.alias, entry.rank, entry.value, entry.isFriend);				
			}

            setState(eState.Finished);
        }
    }

	//--------------------------------
	// Job Report Score for Leader board
	//--------------------------------
    private class JobReportScore : Job
    {
        private string mLeaderboard;
        private int    mScore;

        public JobReportScore(string leaderboard, int score)
        {
            mLeaderboard  = leaderboard;
            mScore        = score;
        }

        public override void start()
        {
            base.start();
        }

        public void processResults(bool success)
        {
            // The success flag is not read: success and failure both finish the job.
            setState(eState.Finished);
        }
    }
	
	//---------------------------------------------
	// Job WorldRank for local PlayerID from LeaderBoard
	//---------------------------------------------
	private class JobGetWorldRank : Job
	{
        private string mLeaderboardId;
        private string mLocalPlayerId;
		private GrWorldRank mWorldRank;
		
        public JobGetWorldRank(string leaderboardId, string playerId, GrWorldRank rank)
		{
			mLeaderboardId = leaderboardId;
			mLocalPlayerId = playerId;
			mWorldRank = rank;
        }

        public override void start()
        {
            base.start();
        }
		
		public void processResults(string rank, string score)
        {
			// An empty rank or score leaves the stored GrWorldRank unchanged.
			if(!String.IsNullOrEmpty(rank) && !String.IsNullOrEmpty(score))
			{
				mWorldRank.addEntry(rank, score);
			}
			setState(eState.Finished);
        }
		
		/// <summary>
		/// playerWorldRankReceived reads this to tag WorldRankUpdated with the leaderboard id.
		/// </summary>
		public string leaderboard
		{
			get{ return mLeaderboardId; }
		}
	}
	
}
