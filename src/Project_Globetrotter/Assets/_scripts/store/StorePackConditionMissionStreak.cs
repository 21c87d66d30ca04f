/*
 * Condition that passes when the player's mission streak has the same sign as the configured value
 * and at least its size.
 */
using System;
using System.Xml;
using UnityEngine;

public class StorePackConditionMissionStreak : StorePackCondition
{
	#region Members
	public const string s_xmlTag = "mission_streak";
	
	private readonly int mStreak;
	#endregion

	#region Constructor
	public StorePackConditionMissionStreak(XmlNode node)
	{
		// The node text must be an integer; int.Parse throws otherwise.
		mStreak = int.Parse(node.InnerXml);
	}
	#endregion // Constructor
	
	#region Public: General
	public override bool valid()
	{
		// For example, a configured -3 passes for streaks -3 and -5 but not for -2 or 4. A
		// configured 0 passes only for a streak of 0.
		return Math.Sign(Main.instance.playerProfile.missionStreak) == Math.Sign(mStreak) && Math.Abs(Main.instance.playerProfile.missionStreak) >= Math.Abs(mStreak);
	}
	public override string getType()
	{
		return s_xmlTag;
	}
	#endregion
}
