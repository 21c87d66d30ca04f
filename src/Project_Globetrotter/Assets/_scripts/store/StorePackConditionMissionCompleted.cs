/*
 * Condition that passes once the first mission matching the configured rule id has been completed
 * at least once.
 */
using System.Xml;
using UnityEngine;

public class StorePackConditionMissionCompleted : StorePackCondition
{
	#region Members
	public const string s_xmlTag = "mission_completed";
	
	private readonly string mMission = string.Empty;
	#endregion

	#region Constructor
	public StorePackConditionMissionCompleted(XmlNode node)
	{
		mMission = GrXml.getString(node, "mission_rule_id", string.Empty);
	}
	#endregion // Constructor
	
	#region Public: General
	public override bool valid()
	{
		// An empty rule id always fails rather than matching any mission.
		if(!string.IsNullOrEmpty(mMission))
		{
			GrMission mission = Main.instance.playerProfile.missionManager.findFirstMatchingMission(mMission);
			return mission != null && mission.completionCount > 0;
		}

		return false;
	}
	public override string getType()
	{
		return s_xmlTag;
	}
	#endregion
}
