/*
 * Parses consumable merit definitions from an XML asset into a name-keyed dictionary and hands out
 * fresh copies of them on request. onDataLoaded must run before getMerit, which otherwise finds
 * nothing and returns null. Each copy carries the definition's targets but its own counts, so
 * progress on one copy never touches the stored definition.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class GrConsumableMeritXMLReader : GrSingleton<GrConsumableMeritXMLReader> 
{
	//Member variable
	private Dictionary<string, GrConsumableMerits> mDict;
	
	//Constructor
	public GrConsumableMeritXMLReader()
	{
		mDict = new Dictionary<string, GrConsumableMerits>();
	}

    public void onDataLoaded(object data, string assetPath)
    {
		TextAsset asset = data as TextAsset;
		GrXmlReader reader = new GrXmlReader(asset, assetPath);
		XmlDocument xml = reader.getDoc();
		
		XmlNode xmlRoot = xml["xml"];
		if (xmlRoot.HasChildNodes)
        {
			XmlNode meritSetNode = xmlRoot["merit_set"];
			// Every child of merit_set is read as a merit; its name element is required, and a
			// repeated name makes Dictionary.Add throw.
			for (XmlNode childNode = meritSetNode.FirstChild; childNode != null; childNode = childNode.NextSibling) 
			{
				GrConsumableMerits consumableMerit = new GrConsumableMerits(false);
				string meritName = childNode["name"].InnerXml;
				consumableMerit.MeritName = meritName;
				consumableMerit.initializeConsumableMerit(childNode);
                XmlNode descNameNode = childNode["desc"];
                // A missing desc element leaves the description tag empty rather than null.
                consumableMerit.DescriptionLocTag = (descNameNode != null) ? descNameNode.InnerXml : string.Empty;
                mDict.Add(meritName, consumableMerit);
			}
		}
	}

	public GrConsumableMerits getMerit(string name)
	{
		GrConsumableMerits consumableMerit = null;
		if (mDict.ContainsKey(name))
		{
			consumableMerit = new GrConsumableMerits(false);
			consumableMerit.MeritFinished = mDict[name].MeritFinished;
			consumableMerit.MeritName = mDict[name].MeritName;
			consumableMerit.DescriptionLocTag = mDict[name].DescriptionLocTag;
			consumableMerit.MeritType = mDict[name].MeritType;
			consumableMerit.NotificationAdded = mDict[name].NotificationAdded;
			consumableMerit.MeritModified = false;
            consumableMerit.iconPath = mDict[name].iconPath;
			// Item entities are rebuilt rather than shared, and CurrentCount starts at zero from
			// the entity constructor. ItemDisplayName is read through its localizing getter, so
			// the copy stores text that is already localized.
			int noOfConsumableItems = mDict[name].ConsumableItems.Count;
			for (int count = 0; count < noOfConsumableItems; count++)
			{
				GrConsumablEntity new_item = new GrConsumablEntity();
				new_item.ItemName = mDict[name].ConsumableItems[count].ItemName;
				new_item.TargetCount = mDict[name].ConsumableItems[count].TargetCount;
				new_item.ItemDisplayName = mDict[name].ConsumableItems[count].ItemDisplayName;
				consumableMerit.ConsumableItems.Add(new_item);
			}
		}
		return consumableMerit;
	}
}
