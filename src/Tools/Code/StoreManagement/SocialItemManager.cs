/*
 * Loads social entries from an XML file and keeps them in two places: a list in file order and a
 * dictionary for lookup. load reads the file and passes its xml/social element to parseObjects,
 * which builds a SocialItem for each item child. applyDelegateToItem then visits every item in
 * list order.
 */
using System.Collections.Generic;
using System.Xml;

public class SocialItemManager
{
	public delegate void Delegate(SocialItem item);

	public SocialItemManager()
	{
		mDict 								= new Dictionary<string, SocialItem>();
		mList 								= new List<SocialItem>();
	}
	
	~SocialItemManager()
	{
	}

	public void load(string filePath)
	{
		GrXmlReader reader 					= new GrXmlReader(filePath);
		XmlDocument doc 					= reader.getDoc();
		parseObjects(doc["xml"]["social"]);
	}
	
	public SocialItem getItemById(string id)
	{
		SocialItem item;
		if (!mDict.TryGetValue(id, out item))
		{
			return null;
		}
		return item;
	}
	
	public void applyDelegateToItem(Delegate delegateMethod)
	{
		foreach (SocialItem item in mList)
		{
			delegateMethod(item);
		}
	}	
	
	//---------------------------------------------------------------------------------------------------
	private void parseObjects(XmlNode node)
	{
		for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
		{
			if (child.Name == "item")
			{
				SocialItem item			= new SocialItem(child);
				// The dictionary key is the display name, so getItemById expects a display name. A
				// repeated name replaces the earlier dictionary entry, while the list keeps both
				// items.
				mDict[item.displayName] = item;
				mList.Add(item);
			}
		}
	}

	// Add a message to the console.
	private void addMessage(string message)
	{
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage(GrConsole.eType.Message, "Social Item Manager: " + message);
	}
	
	private Dictionary<string, SocialItem> 		mDict;
	private List<SocialItem>						mList;

}
