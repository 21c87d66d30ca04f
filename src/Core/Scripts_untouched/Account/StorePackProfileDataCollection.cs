/*
 * Holds one StorePackProfileData per pack id and moves them to and from a packs XML element. get
 * creates an entry on first request, so every load path and every lookup adds a record for an id
 * not yet seen. The DEP_ methods read an older standalone save file and merge only its
 * last-displayed times into the records through get.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

public class StorePackProfileDataCollection
{
	public const string DEP_kFileName = "SavedPackData.xml";
	
	public StorePackProfileDataCollection()
	{
		mDict = new Dictionary<string, StorePackProfileData>();
	}
	
	public static readonly GrVersion DEP_SaveVersion = new GrVersion(1, 0, 1);
	
	// ONLY load data saved in first version of save file
	// we load that data when we migrate data
	public bool DEP_load()
	{
		byte[] buffer = GrUtils.loadFile(DEP_kFileName);
		if (buffer == null)
		{
			// A missing file reports false without touching the collection.
			return false;
		}
		return DEP_loadFromBuffer(buffer);
	}
	
	public bool DEP_loadFromBuffer(byte[] buffer)
	{
		if (buffer == null || buffer.Length == 0)
		{
			return false;
		}
		
		XmlDocument doc = new XmlDocument();
		// With no resolver, external DTDs and entities referenced by the file are not fetched.
		doc.XmlResolver = null;
		MemoryStream stream = new MemoryStream(buffer, 0, buffer.Length);
		bool loaded = true;
		try
		{
			doc.Load(stream);
		}
		catch (XmlException e)
		{
			GrDebug.log(string.Format("Exception: {0}", e.ToString()));
			// Only XmlException is caught. Malformed XML gives false, and other exceptions
			// propagate.
			loaded = false;
		}
		
		if (!loaded)
		{
			return false;
		}
		
		XmlNode baseNode = doc["packs"];
		if (baseNode != null)
		{
			foreach (XmlNode child in baseNode.ChildNodes)
			{
				if (child.Name == "pack")
				{
					string packId = StorePackProfileData.getIdFromXml(child);
					StorePackProfileData data = get(packId);
					if (data != null)
					{
						data.DEP_loadFromSavedPackData(child);
					}
				}
			}
		}
		
		// Reports true for any parsable document, even one without a packs root.
		return true;
	}
	
	~StorePackProfileDataCollection()
	{
	}

	///////////////////////////
	// CLASS PUBLIC FUNCTIONS
	///////////////////////////
	
	public bool loadSaveData(XmlNode node)
	{
		if (node != null && node.Name == "packs")
		{
			// Every child is treated as a pack, whatever its element name.
			foreach (XmlNode child in node.ChildNodes)
			{
				string packId = StorePackProfileData.getIdFromXml(child);
				StorePackProfileData data = get(packId);
				data.loadFromXml(child);
			}
			return true;
		}
		return false;
	}
	
	public XmlNode createSaveData(XmlDocument xmlDoc)
	{
		XmlNode packsNode = xmlDoc.CreateElement("packs");
		
		// Output order follows the dictionary's enumeration, not any pack order.
		foreach (StorePackProfileData data in mDict.Values)
		{
			XmlNode packNode = data.createXmlNode(xmlDoc);
			packsNode.AppendChild(packNode);
		}
		
		return packsNode;
	}
	
	public StorePackProfileData get(string id)
	{
		StorePackProfileData data = null;
		// Creates and stores an empty record for an unknown id, so this returns a record for any
		// non-null id. A null id throws ArgumentNullException from the dictionary.
		if (!mDict.TryGetValue(id, out data))
		{
			data = new StorePackProfileData(id);
			mDict.Add(id, data);
			
		}
		return data;
	}
	
	public void clear()
	{
		// Replaces the dictionary. Records handed out earlier stay with their callers but are no
		// longer saved.
		mDict = new Dictionary<string, StorePackProfileData>();
	}
	
	///////////////////////////
	// INSTANCE DATA
	///////////////////////////
	
	private Dictionary<string, StorePackProfileData> mDict;
};
