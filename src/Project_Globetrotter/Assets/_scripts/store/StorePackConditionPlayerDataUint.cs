/*
 * Condition comparing one unsigned player statistic, chosen by the type attribute, against a
 * configured value.
 */
using System.Xml;
using UnityEngine;

public class StorePackConditionPlayerDataUint : StorePackCondition
{
	#region Members
	public const string s_xmlTag = "player_data_uint";
	
	private readonly PublicPlayerData.eUint mDataType;
	private readonly uint mValue;
	private readonly int mCompare;
	#endregion

	#region Constructor
	public StorePackConditionPlayerDataUint(XmlNode node)
	{
		string type = GrXml.getString(node, "type", null);
		if(!string.IsNullOrEmpty(type))
		{
			// When the type attribute is missing, mDataType keeps its default enum value.
			GrUtils.stringToEnum<PublicPlayerData.eUint>( type, out mDataType);
		}

		mValue = GrXml.getUint(node, "value", 0);
		mCompare = GrXml.getInt(node, "compare", 0);
	}
	#endregion // Constructor
	
	#region Public: General
	public override bool valid()
	{
		uint value = Main.instance.playerProfile.getPlayerDataUint(mDataType);
		
		// compare -1 checks below, 1 checks above and any other value checks equality, as in the
		// level condition.
		if(mCompare == -1)
		{
			return value < mValue;
		}
		else if(mCompare == 1)
		{
			return value > mValue;
		}
		
		return value == mValue;
	}

	public override string getType()
	{
		return s_xmlTag;
	}
	#endregion
}
