/*
 * Holds one localization XML file's entries by key for GrLocalizationManager. load reads from a
 * TextAsset or the file path, requires a <localization> root with a name attribute, and builds a
 * GrLocalizationEntry for each <key> child using the manager's current and default languages.
 * Since entries are built at load time, a language change takes effect only after load runs again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class GrLocalizationFile
{
	#region Public

	public GrLocalizationFile(GrLocalizationManager manager)
	{
		mDict = new Dictionary<string, GrLocalizationEntry>();
		mManager = manager;
	}

	// dtor
	~GrLocalizationFile()
	{
	}

	public bool load(TextAsset data, string filePath)
	{
		// The path is stored before any failure so a reload can reuse it; entries are cleared
		// first, so a failed load leaves none.
		mFilePath = filePath;
		
		// remove previous entries
		mDict.Clear();
		
		mManager.addMessage(string.Format("Loading {0}...", filePath));
		
		// open file
		GrXmlReader xmlReader = null;
		// A null asset means the reader opens the file from filePath itself.
		if(data == null)
		{
			xmlReader = new GrXmlReader(filePath);
		}
		else
		{
			xmlReader = new GrXmlReader(data, filePath);
		}
		
		// upon errors
		if(!xmlReader.okay)
		{
			GrDebug.log(string.Format("Error in file {0}.", filePath));
			return false;
		}
		
		// root node
		XmlDocument xmlDoc = xmlReader.getDoc();
		XmlNode rootNode = GrXml.getChild(xmlDoc, "localization");
		if(rootNode == null)
		{
			mManager.addError(string.Format("Tag <localization> in {0} not found.", filePath));
			return false;
		}

		// get name attribute
		XmlAttributeCollection attributes = rootNode.Attributes;
		mName = attributes["name"].Value;

		GrDebug.assert(mName != null);
		
		// parse the rest
		parseNode(rootNode);
		
		mManager.addMessage(string.Format("Loaded {0}.", filePath));

		return true;
	}

	public string localize(string key)
	{
		GrLocalizationEntry entry;
		if(!mDict.TryGetValue(key, out entry))
		{
			return null;
		}
		
		if(mManager.isTesting)
		{
			// Test mode marks localized text, so "Play" becomes "*Play*".
			return "*" + entry.text + "*";
		}
		else
		{
			return entry.text;
		}
	}
	
	public string name
	{
		get { return mName; }
	}
	
	public string assetPath
	{
		get { return mFilePath; }
	}

	#endregion

	#region Private

	private void onDataLoaded(System.Object assetData, String assetPath)
	{
		TextAsset textAsset = assetData as TextAsset;
		load(textAsset, assetPath);
	}

	private void parseNode(XmlNode parentNode)
	{
		SystemLanguage language = mManager.currentLanguage;
		SystemLanguage defLanguage = mManager.defaultLanguage;
		
		for(XmlNode node = parentNode.FirstChild; node != null; node = node.NextSibling)
		{
			switch(node.Name)
			{
			case "key":
				GrLocalizationEntry LString = new GrLocalizationEntry(this, language, defLanguage, node);
				// A duplicate key keeps the first entry and logs an error for later ones.
				if(!mDict.ContainsKey(LString.key))
				{
					mDict.Add(LString.key, LString);
				}
				else
				{
					GrDebug.error("Key exists :" + LString.key);
				}
				break;
			}
		}
	}
	#endregion

	#region Private attributes

	Dictionary<string, GrLocalizationEntry> mDict;
	
	GrLocalizationManager mManager;

	string mFilePath;
	
	string mName;

	#endregion 
}
