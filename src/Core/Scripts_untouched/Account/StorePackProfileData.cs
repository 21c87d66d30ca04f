/*
 * Tracks, for one store pack, its id and when a popup for it was first and last shown, with
 * DateTime.MinValue as the never-shown marker. An instance starts from a pack id or from a saved
 * element through loadFromXml. onPopupShown updates it, and createXmlNode writes it back under the
 * same id, first_displayed and last_displayed names that loadFromXml reads.
 * DEP_loadFromSavedPackData merges an older saved element into values already loaded, keeping the
 * later time.
 */
using System;
using System.Xml;

public class StorePackProfileData
{
	public StorePackProfileData(XmlNode node)
	{
		// Both times start at the marker, so a field missing from the XML reads as never shown.
		mFirstDisplayed = defaultTime;
		mLastDisplayed = defaultTime;
		loadFromXml(node);
	}
	
	public StorePackProfileData(string packId)
	{
		mFirstDisplayed = defaultTime;
		mLastDisplayed = defaultTime;
		mId = packId;
	}
	
	~StorePackProfileData()
	{
	}

	///////////////////////////
	// CLASS PUBLIC FUNCTIONS
	///////////////////////////
	public void onPopupShown()
	{
		// keep track of when we last showed this pack
		mLastDisplayed = System.DateTime.Now;
		// The first time is set only once, so later shows move only the last time.
		if (isDefaultTime(mFirstDisplayed))
		{
			mFirstDisplayed = System.DateTime.Now;
		}
	}
	
	public static string getIdFromXml(XmlNode node)
	{
		return GrXml.getString(node, "id", null);
	}
	
	public void loadFromXml(XmlNode node)
	{
		// Unknown child elements are ignored, and a repeated element overwrites the earlier value.
		foreach (XmlNode child in node)
		{
			switch (child.Name)
			{
				case "id":
				{
					mId = child.InnerXml;
					break;
				}
				case "first_displayed":
				{
					mFirstDisplayed = TimeRange.loadDateTimeFromXML(child["date_time"]);
					break;
				}
				case "last_displayed":
				{
					mLastDisplayed = TimeRange.loadDateTimeFromXML(child["date_time"]);
					break;
				}
			}
		}
	}
	
	// Gets data for saving to file.
	public XmlNode createXmlNode(XmlDocument xmlDoc)
	{
		XmlNode packNode = xmlDoc.CreateElement("pack");
		
		// pack id
		XmlNode idNode = xmlDoc.CreateElement("id");
		idNode.InnerXml = id;
		packNode.AppendChild(idNode);
		
		// first displayed
		XmlNode firstNode = xmlDoc.CreateElement("first_displayed");
		firstNode.AppendChild(TimeRange.createDateTimeForXML(xmlDoc, mFirstDisplayed, null));
		packNode.AppendChild(firstNode);
		
		// last displayed pack
		XmlNode lastNode = xmlDoc.CreateElement("last_displayed");
		lastNode.AppendChild(TimeRange.createDateTimeForXML(xmlDoc, mLastDisplayed, null));
		packNode.AppendChild(lastNode);
		
		return packNode;
	}
	
	public void DEP_loadFromSavedPackData(XmlNode node)
	{
		// load the most recent info from the node now that we have
		// the authorative values loaded.
		foreach (XmlNode child in node)
		{
			switch (child.Name)
			{
				case "last_displayed":
				{
					System.DateTime loaded = TimeRange.loadDateTimeFromXML(child["date_time"]);
					// Keeps the later of the two last times. For example, a current last of
					// MinValue and a loaded time T gives T, and a current time later than T is
					// kept.
					if (isDefaultTime(mLastDisplayed) || (mLastDisplayed.CompareTo(loaded) < 0))
					{
						mLastDisplayed = loaded;
					}
					// Then pulls the first time back so it is never after the last time, and an
					// unset first time takes the last time's value.
					if (isDefaultTime(mFirstDisplayed) || (mFirstDisplayed.CompareTo(mLastDisplayed) > 0))
					{
						mFirstDisplayed = mLastDisplayed;
					}
					break;
				}
			}
		}
	}
	
	///////////////////////////
	// INSPECTOR FUNCTIONS
	///////////////////////////
	public string id { get { return mId; } }
	
	/// <summary>
	/// Depends only on the first time, which onPopupShown sets on the first show.
	/// </summary>
	public bool hasBeenDisplayed { get { return !isDefaultTime(mFirstDisplayed); } }
	public System.DateTime firstDisplayed
	{
		get { return mFirstDisplayed; }
		set { mFirstDisplayed = value; }
	}
	
	public System.DateTime lastDisplayed
	{
		get { return mLastDisplayed; }
		set { mLastDisplayed = value; }
	}
	
	///////////////////////////
	// CLASS PRIVATE FUNCTIONS
	///////////////////////////
	private bool isDefaultTime(System.DateTime time) { return time.CompareTo(defaultTime) == 0; }
	
	///////////////////////////
	// CLASS DATA
	///////////////////////////
	
	private static readonly System.DateTime defaultTime = System.DateTime.MinValue;
	
	///////////////////////////
	// INSTANCE DATA
	///////////////////////////
	
	string mId;
	System.DateTime mFirstDisplayed;
	System.DateTime mLastDisplayed;
};
