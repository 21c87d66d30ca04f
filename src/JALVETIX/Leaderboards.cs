/*
 * Maps each leaderboard type to a GrGameCenter board id, submits scores and requests board data
 * through the GrGameCenter singleton, and keeps a local best score per type. update accumulates
 * elapsed time, which cacheScores uses to throttle non-forced refreshes of the stampede boards.
 * Local bests are saved to and restored from a "leaderboards" element under the profile.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class Leaderboards : GrSingleton<Leaderboards>
{
	public enum eType
	{
		Invalid = -1,
		
		//Top Scores
		TotalKills,
        TotalXp,
        TotalHunts,
        
        Stampede1,
        Stampede2,
        Stampede3,
        Stampede4,
        
		Count,
	};
	
	/// <summary>
	/// Compared against the sum of deltaTime values passed to update since the last cache.
	/// </summary>
	const float 								kMinimumTimeBetweenCachingScores = 600f;
    
	Dictionary<eType, int> 						mLocalBests;
	Dictionary<eType, string> 					mDictGameCenter;
	float 										mCachedScoresTime;
	bool 										mRankUpdated = false;
	
	public Leaderboards()
	{
		//gamecenter string : identifiers in iTunesConnect
		mDictGameCenter = new Dictionary<eType, string>()
		{
			{ eType.TotalKills, 	"DEERHUNTNEW_TOTAL_KILLS" },
			{ eType.TotalXp, 		"DEERHUNTNEW_TOTAL_XP" },
			{ eType.TotalHunts,		"DEERHUNTNEW_TOTAL_HUNTS" },
			{ eType.Stampede1, 	"DEERHUNTERNEW_STAMP_1" },
			{ eType.Stampede2, 	"DEERHUNTERNEW_STAMP_2" },
			{ eType.Stampede3, 		"DEERHUNTERNEW_STAMP_3" },
			{ eType.Stampede4, 		"DEERHUNTERNEW_STAMP_4" },
		};
		
		// Starting at the maximum value lets the first non-forced cacheScores call go through;
		// afterwards the timer is reset to 0.
		mCachedScoresTime = float.MaxValue;
		mLocalBests = new Dictionary<eType, int>();
		
		mRankUpdated = false;
	}
	
	~Leaderboards()
	{
	}
	
	public void update(float deltaTime)
	{
		mCachedScoresTime += deltaTime;
	}
	
	/// <summary>
	/// Only the four stampede boards are refreshed, and each one gets both a score cache and a
	/// world-rank request.
	/// </summary>
	public void cacheScores(bool force)
	{
		if (!force && mCachedScoresTime < kMinimumTimeBetweenCachingScores)
			return;
		Leaderboards.eType[] leadertypes = new Leaderboards.eType[]{
			Leaderboards.eType.Stampede1, Leaderboards.eType.Stampede2, Leaderboards.eType.Stampede3, Leaderboards.eType.Stampede4
		};
		foreach (Leaderboards.eType leadertype in leadertypes)
		{
			string id = mDictGameCenter[leadertype];
			
			GrSingleton<GrGameCenter>.instance.cacheScores(id);
			GrSingleton<GrGameCenter>.instance.cachesWorldRank(id);
		}
		
		mCachedScoresTime = 0;
	}
	
	/// <summary>
	/// Submits the score to the board, then keeps the higher of it and the stored local best.
	/// </summary>
	public void setScore(eType type, int score)
	{
		addMessage(string.Format("Setting score '{0}' = {1}.", type, score));
		
		string id = mDictGameCenter[type];
		
		GrSingleton<GrGameCenter>.instance.setScore(id, score);
		setLocalBest(type, score);
	}
	
	public void updateStampedeLeaderBoards(eType type)
	{
		GrDebug.log("Updating stampede leaderboards");
		string id = mDictGameCenter[type];
		
		GrSingleton<GrGameCenter>.instance.cacheScores(id);
		GrSingleton<GrGameCenter>.instance.cachesWorldRank(id);
	}
	
	/// <summary>
	/// A missing entry counts as 0. For example, a first score of -5 is stored as 0, and a later
	/// score of 120 replaces a stored 90.
	/// </summary>
	public void setLocalBest(eType type, int score)
	{
		int oldScore = 0;
		mLocalBests.TryGetValue(type, out oldScore);
		
		mLocalBests[type] = Mathf.Max(oldScore, score);
	}
	
	public int getLocalBest(eType type)
	{
		int score = 0;
		mLocalBests.TryGetValue(type, out score);
		
		return score;
	}
	
	public string				getGcLeaderboard	(eType type)
	{
		string score = mDictGameCenter[type];
			
		return score;	
	}
	/// <summary>
	/// int.Parse throws FormatException on non-numeric text. Elements are matched by enum name,
	/// including Invalid and Count.
	/// </summary>
	public void					loadFromXml		( XmlDocument xmlDoc )
	{
		XmlNode leadersNode = xmlDoc[ "profile" ][ "leaderboards" ];
		if (leadersNode != null)
		{
			foreach (Leaderboards.eType type in System.Enum.GetValues(typeof(Leaderboards.eType)))
			{
				XmlNode zoneNode = leadersNode[ type.ToString() ];
				if (zoneNode != null)
				{
					XmlNode localBestNode = zoneNode["local_best"];
					if (localBestNode != null && !string.IsNullOrEmpty(localBestNode.InnerText))
					{
						setLocalBest(type, int.Parse(localBestNode.InnerText));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Requires an existing "profile" element. An element is written for every enum value,
	/// including Invalid and Count, and values without a local best are written as 0.
	/// </summary>
	public XmlNode				createXmlNode	( XmlDocument xmlDoc )
	{
		XmlNode	profNode		= xmlDoc[ "profile" ];
		
		XmlNode	leadersNode		= xmlDoc.CreateElement( "leaderboards" );
		profNode.AppendChild( leadersNode );
		
		foreach (Leaderboards.eType type in System.Enum.GetValues(typeof(Leaderboards.eType)))
		{
			XmlNode zoneNode = xmlDoc.CreateElement( type.ToString() );
			leadersNode.AppendChild( zoneNode );

			XmlNode localBestNode = xmlDoc.CreateElement( 	"local_best" );
			localBestNode.InnerText = getLocalBest(type).ToString();
			zoneNode.AppendChild( localBestNode );
		}

		return leadersNode;
	}
	
	public Dictionary<eType, string> GameCenterDictionary
	{
		get{return mDictGameCenter;}
	}
	
	public bool LeaderBoardRankUpdated
	{
		get{return mRankUpdated;}
		set{mRankUpdated = value;}
	}
	
	
	void addMessage(string text)
	{
		GrConsole console = GrSingleton<GrConsole>.getInstance();
		console.addMessage(GrConsole.eType.Network, "Leaderboards: " + text);
	}
}
