/*
 * Keeps a per-leaderboard list of GrScoreEntry records sorted by score, highest first. addEntry
 * inserts each entry in order and, for the authenticated local player, never lets the stored score
 * fall below the best score seen. updateScore replaces an entry only with a higher score. Lookups
 * go by player id, user name or list position, and every change stamps mUpdateTime.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GrScoreEntry
{
    private string mUser;
    private string mPlayerId;
    private int mScore;
    private int mRank;
    private bool mIsFriend;

    public GrScoreEntry(string playerId, string user, int rank, int score, bool isFriend)
    {
        mPlayerId = playerId;
        mUser = user;
        mRank = rank;
        mScore = score;
        mIsFriend = isFriend;
    }

    ~GrScoreEntry()
    {
    }

    public int rank
    {
        set
        {
            this.mRank = value;
        }
        get
        {
            return this.mRank;
        }
    }

    public int score
    {
        set
        {
            this.mScore = value;
        }
        get
        {
            return this.mScore;
        }
    }

    public string playerId
    {
        get
        {
            return mPlayerId;
        }
    }

    public string user
    {
        get
        {
            return mUser;
        }
    }

    public bool isFriend
    {
        get
        {
            return mIsFriend;
        }
    }
};

public class GrScoreboard
{
    // delegate applied to each score entry
    public delegate void Delegate(GrScoreEntry item);

    private String mleaderboardId;
    private DateTime mUpdateTime;
    private List<GrScoreEntry> mScores;
    private int mHighestScoreOfCurrentUser;  // keep track of current user highest score

    public GrScoreboard(String leaderboardId)
    {
        mleaderboardId = leaderboardId;
        mScores = new List<GrScoreEntry>();
    }

    ~GrScoreboard()
    {
    }
   
    /// <summary>
    /// Example: with a local best of 500, adding the local player with 300 stores 500, while adding
    /// 600 stores 600 and raises the best.
    /// </summary>
    public void addEntry(String playerId, String user, int rank, int score, bool isFriend)
    {
        setUpdated();
        if (GrSingleton<GrGameCenter>.instance.PlayerAuthenticated && playerId == GrSingleton<GrGameCenter>.instance.localPlayerId)
        {
            if(score < mHighestScoreOfCurrentUser)
            {
                // make sure that the score is the highest for current user
                score = mHighestScoreOfCurrentUser;
            }
            else
            {
                mHighestScoreOfCurrentUser = score;
            }
        }
        GrScoreEntry entry = new GrScoreEntry(playerId, user, rank, score, isFriend);
        // Inserts before the first entry with a strictly lower score, so an entry equal to
        // existing ones goes after them. The rank argument is stored as given, and no other rank
        // is recomputed.
        for (int i = 0; i < mScores.Count; ++i)
        {
            GrScoreEntry candidate = mScores[i];
            if (score > candidate.score)
            {
                mScores.Insert(i, entry);
                return;
            }
        }
        mScores.Add(entry);
    }
    public void removeEntry(GrScoreEntry entry)
    {
        setUpdated();
        mScores.Remove(entry);
    }

    public void applyDelegateToScores(Delegate delegateMethod)
    {
        foreach (GrScoreEntry item in mScores)
        {
            delegateMethod(item);
        }
    }

    public GrScoreEntry getScoreByPlayerId(String playerId)
    {
        foreach (GrScoreEntry entry in mScores)
        {
            if (playerId == entry.playerId)
            {
                return entry;
            }
        }
        return null;
    }
    public GrScoreEntry getScoreByUser(String user)
    {
        foreach (GrScoreEntry entry in mScores)
        {
            if (user == entry.user)
            {
                return entry;
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the 1-based list position, not the stored rank field.
    /// </summary>
    public GrScoreEntry getScoreByRank(int rank)
    {        
        if ((rank > 0) && (rank <= mScores.Count))
        {
            return mScores[rank - 1];
        }
        return null;
    }

    /// <summary>
    /// Walks from the lowest score upward and returns one more than the rank of the first entry
    /// whose score is at least the given score. With ranks 1:900, 2:700 and 3:400, a score of 500
    /// gives 3, and 950 gives 1 because no entry reaches it.
    /// </summary>
    public int getExpectedRank(int score)
    {
        if(mScores.Count > 0)
        {
            for(int i = mScores.Count - 1; i >= 0; --i)
            {
                if(mScores[i].score >= score)
                {
                    return mScores[i].rank + 1;
                }
            }
        }
        return 1;
    }

    public bool containsPlayerId(String playerId)
    {
        return getScoreByPlayerId(playerId) != null;
    }

    public bool containsUser(String user)
    {
        return getScoreByUser(user) != null;
    }

    public void clear()
    {
        setUpdated();
        mScores.Clear();
    }

    /// <summary>
    /// An equal or lower score leaves the existing entry untouched. Otherwise the old entry is
    /// removed and the new one is added with rank 1. The local player's best is set first, so
    /// addEntry does not clamp the new score.
    /// </summary>
    public void updateScore(String playerId, String user, int score, bool isFriend)
    {
        GrScoreEntry oldScore = getScoreByPlayerId(playerId);
        if (oldScore != null)
        {
            if (oldScore.score >= score)
            {
                return;
            }
            removeEntry(oldScore);
        }

        // set the highest score for the user
        if (playerId == GrSingleton<GrGameCenter>.instance.localPlayerId)
        {
            mHighestScoreOfCurrentUser = score;
        }

        // update the score
        addEntry(playerId, user, 1, score, isFriend);
    }

    public void debugPrint()
    {
        addMessage(String.Format("Leaderboard - {0}", mleaderboardId));
        foreach (GrScoreEntry entry in mScores)
        {
            addMessage(String.Format("rank:{0} id:{1} user:{2} score:{3}",
            entry.rank, entry.playerId, entry.user, entry.score));
        }
    }

    /// <summary>
    /// Returns the internal list itself, holding every entry whether or not isFriend is set.
    /// </summary>
    public List<GrScoreEntry> friendsScore
    {
        get 
        {
            return mScores;
        }
    }

    public int scoreCount
    {
        get 
        {
            return mScores.Count;
        }
    }

    public DateTime updatedTime
    {
        get 
        { 
            return mUpdateTime; 
        }
    }

    public int PlayerCurrentHighestScore
    {
        set { mHighestScoreOfCurrentUser = value; }
        get { return mHighestScoreOfCurrentUser; }
    }

    private void addMessage(String text)
    {
        GrConsole console = GrSingleton<GrConsole>.getInstance();
        console.addMessage(GrConsole.eType.Network, "GrSB: " + text);
    }

    /// <summary>
    /// Stamped with local time on add, remove and clear, so updatedTime reflects the last change to
    /// the list.
    /// </summary>
    private void setUpdated()
    {
        mUpdateTime = System.DateTime.Now;
    }
};
