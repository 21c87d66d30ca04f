/*
 * Holds one social entry read from an XML node. Its command, display name and display texture path
 * are copied from the node's values at construction and then exposed read-only.
 */
using System.Xml;

public class SocialItem
{
	
	public SocialItem(XmlNode node)
	{
		mCommand 							= GrXml.getString(node, "command");
		mDisplayName 						= GrXml.getString(node, "display_name");
		mDisplayTexturePath 				= GrXml.getString(node, "display_texture");
	}
	
	~SocialItem()
	{
	}

	public string command
	{
		get { return mCommand; }
	}

	public string displayName
	{
		get { return mDisplayName; }
	}
	
	public string displayTexturePath
	{
		get { return mDisplayTexturePath; }
	}
	
	private string 							mCommand;
	private string 							mDisplayName;
	private string 							mDisplayTexturePath;	
}
