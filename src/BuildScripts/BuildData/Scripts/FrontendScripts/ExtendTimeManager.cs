/*
 * Loads per-mission-type tables of time extensions from an XML text asset and reports the cost and
 * the seconds of the next extension for the player's current mission. onDataLoaded finds the
 * xml/extend_time_data node, and parseObjects fills one table for stampede and one for adventure
 * from their extended_time children, in document order. Both properties index the matching table
 * by the mission's extendTimeCount, clamped so counts past the end reuse the last entry. With no
 * current mission they return 1 and 60.
 */
using System.Xml;

using System.Collections.Generic;

public class ExtendTimeManager
{
	private ExtendTimeData[] mStampedeTimeExtendData;
	private ExtendTimeData[] mAdventureTimeExtendData;
	public ExtendTimeManager()
	{
		
	}
	
	/// <summary>
	/// One table row; when an attribute is absent, time and cost take the fallbacks 60 and 1 passed
	/// to GrXml.getUint.
	/// </summary>
	internal class ExtendTimeData
	{
		internal uint cost;
		internal uint time;
	}
	
	/// <summary>
	/// Expects assetData to be a TextAsset whose document has an xml root holding an
	/// extend_time_data child; the tables stay unset until this has run.
	/// </summary>
	public void onDataLoaded(object assetData, string assetPath)
	{
		UnityEngine.TextAsset textAsset = assetData as UnityEngine.TextAsset;
		GrXmlReader reader = new GrXmlReader(textAsset,assetPath);
		XmlDocument doc = reader.getDoc();
		XmlNode node = doc["xml"];
		XmlNode listNode = node["extend_time_data"];
		parseObjects(listNode);
	}
	
	
	public uint extendTimeCost
	{
		get
		{
			GrInGameMission mission = Main.instance.playerProfile.currentMission;
			uint cost = 1;
			if (mission != null)
			{
				if (mission.missionType == GrMissionManager.eMissionType.Stampede)
				{
					// Example: with three stampede entries and extendTimeCount 5, Clamp(5, 0, 2)
					// picks index 2, the last entry.
					cost = mStampedeTimeExtendData[UnityEngine.Mathf.Clamp((int)mission.extendTimeCount,0,mStampedeTimeExtendData.Length-1)].cost;
				}
				else
				{
					cost = mAdventureTimeExtendData[UnityEngine.Mathf.Clamp((int)mission.extendTimeCount,0,mAdventureTimeExtendData.Length-1)].cost;
				}
			}
			return cost;
		}
	}
	
		public uint extendTimeValue
	{
		get
		{
			GrInGameMission mission = Main.instance.playerProfile.currentMission;
			// Despite its name, this variable holds the extension in seconds, not a price.
			uint cost = 60;
			if (mission != null)
			{
				if (mission.missionType == GrMissionManager.eMissionType.Stampede)
				{
				
					cost = mStampedeTimeExtendData[UnityEngine.Mathf.Clamp((int)mission.extendTimeCount,0,mStampedeTimeExtendData.Length-1)].time;
				}
				else
				{
					cost = mAdventureTimeExtendData[UnityEngine.Mathf.Clamp((int)mission.extendTimeCount,0,mAdventureTimeExtendData.Length-1)].time;
				}
			}
			return cost;
		}
	}
	
	private void  parseObjects(XmlNode node)
	{
		// If a stampede or adventure node appears twice, the later one replaces the earlier table.
		for (XmlNode child = node.FirstChild; (child != null); child = child.NextSibling)
		{
			if (child.Name == "stampede")
			{
				mStampedeTimeExtendData = parseTimeData(child);
			}
			else if (child.Name == "adventure")
			{
				mAdventureTimeExtendData = parseTimeData(child);
			}
		}
	}
	
	private ExtendTimeData[] parseTimeData(XmlNode node)
	{
		List<ExtendTimeData> data = new List<ExtendTimeData>();
		
		for (XmlNode child = node.FirstChild; (child != null); child = child.NextSibling)
		{
			if (child.Name == "extended_time")
			{
				ExtendTimeData entry = new ExtendTimeData();
				entry.time = GrXml.getUint(child, "time", 60);
				entry.cost = GrXml.getUint(child, "cost", 1);
				data.Add(entry);
			}
			
		}
		
		return data.ToArray();
	}
}
