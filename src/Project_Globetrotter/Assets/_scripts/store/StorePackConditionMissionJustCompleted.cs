/*
 * Condition that checks the player's most recent mission: its rule id must match, and its outcome
 * must match the successful attribute, which defaults to true.
 */
using System.Xml;
using UnityEngine;

public class StorePackConditionMissionJustCompleted : StorePackCondition
{
	#region Members
	public const string s_xmlTag = "mission_just_completed";
	
	private readonly string mMission = string.Empty;
	private readonly bool mSuccess = true;
	#endregion

	#region Constructor
	public StorePackConditionMissionJustCompleted(XmlNode node)
	{
		mMission = GrXml.getString(node, "mission_rule_id", string.Empty);
		mSuccess = GrXml.getBool(node, "successful", true);
	}
	#endregion // Constructor
	
	#region Public: General
	public override bool valid()
	{
		GrMission mission = Main.instance.playerProfile.mostRecentMission;
		if(!string.IsNullOrEmpty(mMission) && mission != null)
		{
			// With mSuccess true the previous mission must not have failed; with false it must
			// have failed.
			return mission.rule.id == mMission && mSuccess != Main.instance.playerProfile.isPreviousMissionFailed;
		}

		return false;
	}
	public override string getType()
	{
		return s_xmlTag;
	}
	#endregion
}
