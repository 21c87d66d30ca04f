/// <summary>
/// Holds a rank and a score, both as strings, for one leaderboard id; addEntry overwrites both, so
/// only the latest entry is kept.
/// </summary>
public class GrWorldRank
{
	private string	mWorldRank;
	private string	mLeaderBoardId;
	private string	mScore;
	
	public		GrWorldRank( string leaderBoard )
	{
		mLeaderBoardId = leaderBoard;
	}
	
	public	void	addEntry( string rank,string score )
	{
		mWorldRank = rank;
		mScore = score;
	}
	
	~GrWorldRank()
	{
	}
	
	public string leaderBoardID { get { return mLeaderBoardId; } }
	public string	WorldRank { get { return mWorldRank; } }
	public string	Score { get { return mScore; } }
}
