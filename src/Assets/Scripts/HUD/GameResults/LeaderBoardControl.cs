/*
 * Holds references to the leaderboard's text fields so the results panel can fill them.
 */
using UnityEngine;

public class LeaderBoardControl : MonoBehaviour
{
	public SpriteText fieldAccuracyPoints;
	public SpriteText fieldTimePoints;
	public SpriteText fieldTotalPoints;
	public SpriteText fieldWaveCount;
	public SpriteText[] fieldNames;
	public SpriteText[] fieldScores;

	
}
