/*
 * Loads level merit definitions from an XML asset into a name-keyed dictionary and hands out
 * copies of them. onDataLoaded walks every child of the root's merit_set element. It logs and
 * skips any name already loaded, so the first definition wins, and stores a non-final merit with
 * its description tag and target level. getMerit builds a new GrPlayerLevelMerit from the stored
 * fields with MeritModified cleared, so callers can change it without touching the stored
 * definition. It returns null for an unknown name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class GrPlayerLevelMeritXMLReader : GrSingleton<GrPlayerLevelMeritXMLReader>
{
	private Dictionary<string, GrPlayerLevelMerit> mMeritDict;
	
	public GrPlayerLevelMeritXMLReader()
	{
		mMeritDict = new Dictionary<string, GrPlayerLevelMerit>();
	}
	
	public void onDataLoaded(object data, string assetPath)
	{
		TextAsset xml = data as TextAsset;
		GrXmlReader gunXmlReader = new GrXmlReader(xml, assetPath);
		XmlDocument doc = gunXmlReader.getDoc();
		
		XmlNode xmlRoot = doc["xml"]; 
		
		// A root that has children must include merit_set, and each child of merit_set must have
		// name and target/targetCount elements; only desc is optional.
		if (xmlRoot.HasChildNodes)
		{
			for(XmlNode playerLevelNode = xmlRoot["merit_set"].FirstChild; playerLevelNode != null; playerLevelNode = playerLevelNode.NextSibling)
			{			
				string meritName = playerLevelNode ["name"].InnerXml;
				if (mMeritDict.ContainsKey(meritName))
				{
					GrDebug.error("DUPLICATE PlayerLevelMerit: " + meritName);
					continue;
				}
				GrPlayerLevelMerit meritData = new GrPlayerLevelMerit ( false );
				meritData.MeritName = meritName;
				
				XmlNode descriptionNode = playerLevelNode ["desc"];
				meritData.DescriptionLocTag = descriptionNode != null ? descriptionNode.InnerXml : string.Empty;
				
				XmlNode targetNode = playerLevelNode ["target"];
				
				int targetCount;
				// A targetCount that does not parse leaves the target at 0, which counts as
				// reached at any level.
				int.TryParse ( targetNode ["targetCount"].InnerXml, out targetCount );
				meritData.TargetPlayerLevel = targetCount;
				
				mMeritDict.Add(meritName, meritData);
			}			
		}
	}
    
    public GrPlayerLevelMerit getMerit(string name)
    {
        GrPlayerLevelMerit merit = new GrPlayerLevelMerit ( false );
        if (mMeritDict != null && mMeritDict.ContainsKey( name ))
        {            
            merit.MeritFinished = mMeritDict[name].MeritFinished;
            merit.MeritName = mMeritDict[name].MeritName;
            merit.MeritType = mMeritDict[name].MeritType;
            merit.DescriptionLocTag = mMeritDict[name].DescriptionLocTag;
            merit.TargetPlayerLevel = mMeritDict[name].TargetPlayerLevel;
            merit.TotalPlayerLevel = mMeritDict[name].TotalPlayerLevel;
            merit.NotificationAdded = mMeritDict[name].NotificationAdded;
            merit.MeritModified = false;
            merit.iconPath = mMeritDict[name].iconPath;
            return merit;
        }
          
        return null;            
    }
}
