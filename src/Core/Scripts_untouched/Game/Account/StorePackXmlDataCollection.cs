/*
 * A singleton registry of pack definitions keyed by pack id. It is filled from a text asset whose
 * root xml element holds a packs element of pack children. Each load adds to the dictionary
 * without clearing it. The first definition seen for an id is kept, and later duplicates are
 * dropped. get returns null for an unknown id instead of creating one.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class StorePackXmlDataCollection : GrSingleton<StorePackXmlDataCollection>
{
	public StorePackXmlDataCollection()
	{
		mDict = new Dictionary<string, StorePackXmlData>();
	}
	
	~StorePackXmlDataCollection()
	{
	}
		
	///////////////////////////
	// CLASS PUBLIC FUNCTIONS
	///////////////////////////

	public void onDataLoaded(object assetData, string filePath)
	{
		TextAsset asset = assetData as TextAsset;
		GrXmlReader xmlReader = new GrXmlReader(asset, filePath);
		if (xmlReader == null)
		{
			return;
		}
		
		XmlDocument doc = xmlReader.getDoc();
		XmlNode baseNode = doc["xml"];
		if (baseNode == null)
		{
			return;
		}
		
		XmlNode packsNode = baseNode["packs"];
		if (packsNode == null)
		{
			return;
		}
		
		foreach (XmlNode packNode in packsNode.ChildNodes)
		{
			if (packNode.Name == "pack")
			{
				StorePackXmlData packXmlData = new StorePackXmlData(packNode);
				if (!mDict.ContainsKey(packXmlData.id))
				{
					mDict.Add(packXmlData.id, packXmlData);
				}
			}
		}
	}
	
	public StorePackXmlData get(string id)
	{
		StorePackXmlData pack = null;
		mDict.TryGetValue(id, out pack);
		return pack;
	}
	
	public List<string> getPackIdList()
	{
		// A copy, so callers can change it without changing the registry.
		return new List<string>(mDict.Keys);
	}
	
	///////////////////////////
	// INSTANCE DATA
	///////////////////////////
	
	private Dictionary<string, StorePackXmlData> mDict;
};
