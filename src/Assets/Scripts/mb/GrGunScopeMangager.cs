/*
 * Loads gun scope definitions from XML into a dictionary keyed by scope name and hands out each
 * scope's zoom range, crosshair and finish textures. loadPropFile reads the document through
 * GrXmlReader and passes its xml/scopes element to parseObjects, which builds a GrGunScope for
 * each "scope" child. getScopeById then looks scopes up by name. A later scope with the same name
 * replaces an earlier one.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Globalization;

public class GrGunScope
{
	string mName;
	string mModel;
	string mZoomCrossHair;
	string mDefaultTexture;
	string mGoldTexture;
	string mChromeTexture;
	float  mMinZoom;
	float  mMaxZoom;
	float  mDisplayZoom;
	
	public GrGunScope(XmlNode node)
	{
		mName        	   = GrXml.getString(node, "name", string.Empty);
		mModel             = GrXml.getString(node, "model", string.Empty);
		mZoomCrossHair     = GrXml.getString(node, "zoomcrosshair", string.Empty);
		// zoomValue must hold at least two comma-separated numbers, e.g. "1.5,4" gives min 1.5 and
		// max 4; a missing element or a single value throws here or on the next two lines.
		string[] zoomValue = node["zoomValue"].InnerXml.Split(","[0]);
		
		// Invariant culture keeps "." as the decimal separator whatever the device locale is, so
		// "1.5" parses the same everywhere.
		mMinZoom           = float.Parse(zoomValue[0], CultureInfo.InvariantCulture);
		mMaxZoom           = float.Parse(zoomValue[1], CultureInfo.InvariantCulture);
		mDisplayZoom	   = GrXml.getFloat(node, "zoom_display", 2.0f);

        mDefaultTexture    = GrXml.getString(node, "defaulttexture", string.Empty);
        mChromeTexture     = GrXml.getString(node, "chrometexture", string.Empty);
        mGoldTexture       = GrXml.getString(node, "goldtexture", string.Empty);
	}
	
    /// <summary>
    /// "UPGRADE1" selects the chrome texture and "UPGRADE2" the gold one; any other value,
    /// including null, falls back to the default texture.
    /// </summary>
    public string getScopeMaterial(string upgrade)
    {
        if (upgrade == "UPGRADE1")
        {
            return mChromeTexture;
        }
        else if (upgrade == "UPGRADE2")
        {
            return mGoldTexture;
        }
        else
        {
            return mDefaultTexture;
        }
    }
    
	public string name
	{
		get { return mName; }
	}
	
	public string modelName
	{
		get { return mModel; }
	}
	
	public float minZoom
	{
		get { return mMinZoom; }
	}
	
	public float maxZoom
	{
		get { return mMaxZoom; }
	}
	
	public string zoomCrossHair
	{
		get { return mZoomCrossHair; }
	} 

    public string defaultTexture
    {
        get { return mDefaultTexture; }
    }

    public string goldTexture
    {
        get { return mGoldTexture; }
    }

    public string chromeTexture
    {
        get { return mChromeTexture; }
    }

	public float displayZoom
	{
		get { return mDisplayZoom; }
	}
}

public class GrGunScopeMangager
{
	Dictionary<string, GrGunScope> mScopeDict;

	public GrGunScopeMangager()
	{
		mScopeDict = new Dictionary<string, GrGunScope>();
	}
	
	public bool loadPropFile(TextAsset textAsset, string filePath)
	{
		GrXmlReader xmlReader = new GrXmlReader(textAsset,filePath);
	    XmlDocument xmlDoc    = xmlReader.getDoc();
	    parseObjects(xmlDoc["xml"]["scopes"]);
	    // Every path that does not throw returns true, so a malformed file shows up as an
	    // exception rather than as false.
	    return true;
	}
	
	public GrGunScope getScopeById(string name)
	{
		GrGunScope grGunScope = null;
		// Unknown names give null instead of throwing, so callers must check the result; a null
		// name still throws from the dictionary.
		if (!mScopeDict.TryGetValue(name, out grGunScope))
			return null;
			
		return grGunScope;
	}
	
	void parseObjects(XmlNode node)
	{
		for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
		{
			if (child.Name == "scope")
			{
				GrGunScope grGunScope = new GrGunScope(child);
				// The indexer is used rather than Add, so a duplicate scope name silently
				// overwrites the earlier entry instead of throwing.
				mScopeDict[grGunScope.name] = grGunScope;
			}
		}
	}
}
