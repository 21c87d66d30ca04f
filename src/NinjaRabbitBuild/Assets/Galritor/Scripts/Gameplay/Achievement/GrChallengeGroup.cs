/*
 * Holds the runtime state of one challenge group: its name, trophy, target and current counts,
 * completion flag and list of merits. setChallengeGroupData loads a group by id from the
 * GrChallengeGroupXMLReader singleton, then clears the list and refills it with merits taken from
 * GrChallengeGroupData.getChallengeData. setChallengeGroupDataForSavedChallenges copies only the
 * header fields and the data reference. Index-based accessors then read challenges or set their
 * finished flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrChallengeGroup
{
	private List<GrMerits> mChallenges;
	private string mName;

	private string mTrophyName;

	private bool mChallengeGroupCompleted;
	private int mTargetCount;
	private int mCurrentCount;

	private GrChallengeGroupData mData;


	public GrChallengeGroup()
	{
		mChallenges = new List<GrMerits>();
		mCurrentCount = 0;
	}
	
	/// <summary>
	/// Resets the completion flag and empties the list before refilling it, so a second call for
	/// another id replaces the challenges instead of appending to them.
	/// </summary>
	public void setChallengeGroupData(int id)
	{
		mChallengeGroupCompleted = false;
		mChallenges.Clear();
		GrChallengeGroupData data = GrSingleton<GrChallengeGroupXMLReader>.instance.getChallengeGroupData(id);
		mName = data.GroupName;
		mTargetCount = data.TargetCount;
		mTrophyName = data.TrophyName;
		// Each merit is fetched again by index through the data object, which asks the reader that
		// matches the stored merit's type, by name.
		for (int i = 0; i < data.TotalChallenges; i++)
		{
			GrMerits merits = data.getChallengeData(i);
			GrDebug.log(string.Format("Added Challenge {0}: {1}", i, merits.MeritName));
			mChallenges.Add(merits);
		}
		mData = data;
	}

    /// <summary>
    /// Unlike setChallengeGroupData, this leaves mChallenges, mChallengeGroupCompleted and
    /// mCurrentCount as they are, so challenges already held stay in place.
    /// </summary>
    public void setChallengeGroupDataForSavedChallenges(int id)
    {
        GrChallengeGroupData data = GrSingleton<GrChallengeGroupXMLReader>.instance.getChallengeGroupData(id);
        mName = data.GroupName;
        mTargetCount = data.TargetCount;
        mTrophyName = data.TrophyName;
        mData = data;
    }

	public string GroupName
	{
		get { return mName; }
		set { mName = value; }
	}

	public string TrophyName
	{
		get { return mTrophyName; }
		set { mTrophyName = value; }
	}

	public bool ChallengeGroupCompleted
	{
		get { return mChallengeGroupCompleted; }
		set { mChallengeGroupCompleted = value; }
	}

	public int TargetCount
	{
		get { return mTargetCount; }
		set { mTargetCount = value; }
	}

	public int CurrentCount
	{
		get { return mCurrentCount; }
		set { mCurrentCount = value; }
	}
	
	/// <summary>
	/// id is a list index, not a merit identifier; an out-of-range index throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public void changeStatusOfChallenge(int id, bool status)
	{
		mChallenges[id].MeritFinished = status;
	}	
	
	/// <summary>
	/// Returns the list copied into a new array, whereas Challenges hands out the live list itself.
	/// </summary>
	public GrMerits[] getAllChallenges()
	{
		return mChallenges.ToArray();		
	}
	
	public List<GrMerits> Challenges
	{
		get { return mChallenges; }
	}

	public GrMerits getChallenge(int id)
	{
		return mChallenges[id];
	}

    public GrChallengeGroupData Data
    {
        get { return mData; }
    }

}
