/*
 * Condition that passes when at least the configured number of whole days have passed since the
 * player's recorded store visit.
 */
using System;
using System.Xml;
using UnityEngine;

public class StorePackConditionReturnAfterDays : StorePackCondition
{
	#region Members
	public const string s_xmlTag = "return_after_days";
	
	private readonly uint mDays;
	#endregion

	#region Constructor
	public StorePackConditionReturnAfterDays(XmlNode node)
	{
		mDays = uint.Parse(node.InnerXml);
	}
	#endregion // Constructor
	
	#region Public: General
	public override bool valid()
	{
		TimeSpan span = new TimeSpan(DateTime.Now.Ticks - Main.instance.playerProfile.visitedStoreTime.Ticks);
		// Days counts only whole days, so 2 days and 23 hours counts as 2.
		return span.Days >= (int)mDays;
	}
	public override string getType()
	{
		return s_xmlTag;
	}
	#endregion
}
