/*
 * Condition comparing the player's current level with a level read from XML, using the compare
 * attribute to pick less-than, greater-than or equality.
 */
using System.Xml;
using UnityEngine;

public class StorePackConditionLevel : StorePackCondition
{
	#region Members
	public const string s_xmlTag = "level";
	
	private readonly uint mLevel;
	private readonly int mCompare;
	#endregion

	#region Constructor
	public StorePackConditionLevel(XmlNode node)
	{
		mLevel = GrXml.getUint(node, s_xmlTag, 0);
		mCompare = GrXml.getInt(node, "compare", 0);
	}
	#endregion // Constructor
	
	#region Public: General
	/// <summary>
	/// compare -1 means below and 1 means above; any other value, including the default 0, means
	/// equal. For example, level 5 with compare -1 passes only at levels under 5.
	/// </summary>
	public override bool valid()
	{
		if(mCompare == -1)
		{
			return Main.instance.playerProfile.xpManager.currentLevel < mLevel;
		}
		else if(mCompare == 1)
		{
			return Main.instance.playerProfile.xpManager.currentLevel > mLevel;
		}

		return Main.instance.playerProfile.xpManager.currentLevel == mLevel;
	}
	public override string getType()
	{
		return s_xmlTag;
	}
	#endregion
}
