/*
 * Holds one tutorial animal's type, locator, pen tag and respawn flag. The strings stay null and
 * the flag false until loadFromXml reads each value from the node by key, with null or false as
 * the default.
 */
using UnityEngine;
using System.Xml;

public class TutorialAnimal
{
    private string mType;
    private string mLocator;
    private string mPenTag;
    private bool mRespawn;

    public TutorialAnimal()
    {
        mType = null;
        mLocator = null;
        mPenTag = null;
        mRespawn = false;
    }

    public bool loadFromXml(XmlNode node)
    {
        mType = GrXml.getString(node, "type", null);
        mLocator = GrXml.getString(node, "locator", null);
        mPenTag = GrXml.getString(node, "pen_tag", null);
        mRespawn = GrXml.getBool(node, "respawn", false);

        // Always reports success, including when every value is missing.
        return true;
    }

    public string type
    {
        get { return mType; }
    }
    
    public string penTag
    {
        get { return mPenTag; }
    }
    
    public string locator
    {
        get { return mLocator; }
    }
    
    public bool respawn
    {
        get { return mRespawn; }
    }
}
