/*
 * Loads purchase merit definitions from an XML asset into a name-keyed dictionary and returns
 * copies on request. Each child of the root's merit_set becomes a non-final merit, and a repeated
 * name is logged and skipped, so the first definition wins. Under target, ObjectName is optional
 * and defaults to empty, while targetCount, targetType and category must be present. The two type
 * strings are converted to enums through GrUtils.stringToEnum. getMerit copies the stored fields
 * into a new merit with MeritModified cleared, and returns null for an unknown name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class GrPurchaseCategoryXMLReader : GrSingleton<GrPurchaseCategoryXMLReader>
{
	private Dictionary<string, GrPurchaseCategoryMerit> mMeritDict;
	
	public GrPurchaseCategoryXMLReader()
	{
		mMeritDict = new Dictionary<string, GrPurchaseCategoryMerit>();
	}
	
	public void onDataLoaded(object data, string assetPath)
	{
		TextAsset xml = data as TextAsset;
		GrXmlReader gunXmlReader = new GrXmlReader(xml, assetPath);
		XmlDocument doc = gunXmlReader.getDoc();
		
		XmlNode xmlRoot = doc["xml"]; 
		
		if (xmlRoot.HasChildNodes)
		{
	        for(XmlNode purchaseCategoryNode = xmlRoot["merit_set"].FirstChild; purchaseCategoryNode != null; purchaseCategoryNode = purchaseCategoryNode.NextSibling)
			{			
				string meritName = purchaseCategoryNode["name"].InnerXml;
				if (mMeritDict.ContainsKey(meritName))
				{
					GrDebug.error("DUPLICATE PurchaseCategoryMerit: " + meritName);
					continue;
				}
				GrPurchaseCategoryMerit meritData = new GrPurchaseCategoryMerit ( false );
				meritData.MeritName = meritName;
				
				XmlNode descriptionNode = purchaseCategoryNode["desc"];
				meritData.DescriptionLocTag = descriptionNode != null ? descriptionNode.InnerXml : string.Empty;
				
				XmlNode targetNode = purchaseCategoryNode["target"];
				
				string targetItem = string.Empty;
				if( targetNode ["ObjectName"] != null )
				{
					// An absent ObjectName leaves ItemName empty, which updateMerit treats like
					// "any".
					targetItem = targetNode ["ObjectName"].InnerXml;
				}
				meritData.ItemName = targetItem;

				int targetCount;
				// A targetCount that does not parse leaves the target at 0, so the merit finishes
				// on its first updateMerit call.
				int.TryParse ( targetNode ["targetCount"].InnerXml, out targetCount );
				meritData.TargetPurchaseCount = targetCount;

				InventoryItem.eType type;
				string xmlTypeString = targetNode ["targetType"].InnerXml;
				GrUtils.stringToEnum<InventoryItem.eType>(xmlTypeString, out type);
				meritData.PurchaseType = type;

				GrGunData.eGunType huntType;
				string xmlTypeGunString = targetNode ["category"].InnerXml;
				GrUtils.stringToEnum<GrGunData.eGunType>(xmlTypeGunString, out huntType);		
	            meritData.Category = huntType;

				mMeritDict.Add(meritName, meritData);
			}			
		}
	}
    
    public GrPurchaseCategoryMerit getMerit(string name)
    {
        GrPurchaseCategoryMerit merit = new GrPurchaseCategoryMerit ( false );
        if (mMeritDict != null && mMeritDict.ContainsKey( name ))
        {            
            merit.Category = mMeritDict[name].Category;
            merit.MeritFinished = mMeritDict[name].MeritFinished;
            merit.MeritName = mMeritDict[name].MeritName;
            merit.MeritType = mMeritDict[name].MeritType;
            merit.DescriptionLocTag = mMeritDict[name].DescriptionLocTag;
            merit.PurchaseType = mMeritDict[name].PurchaseType;
            merit.TargetPurchaseCount = mMeritDict[name].TargetPurchaseCount;
            merit.TotalPurchaseCount = mMeritDict[name].TotalPurchaseCount;
            merit.NotificationAdded = mMeritDict[name].NotificationAdded;
            merit.MeritModified = false;
            merit.ItemName = mMeritDict[name].ItemName;
            merit.iconPath = mMeritDict[name].iconPath;
            return merit;
        }
          
        return null;            
    }
}
