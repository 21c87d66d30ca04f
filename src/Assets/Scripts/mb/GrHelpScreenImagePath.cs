/*
 * Loads an ordered list of help screen image paths from XML into a singleton and serves them by
 * zero-based index. onDataLoaded must run before GrHelpScreenManager asks for getTotalImages and
 * getImagePath.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class GrHelpScreenImagePath : GrSingleton<GrHelpScreenImagePath>
{
    Dictionary<int, string> mHelpScreenDict;

    public GrHelpScreenImagePath()
    {
        mHelpScreenDict = new Dictionary<int, string>();
    }
    //------------------------------------------------------------------------
    public void onDataLoaded(object assetData, string assetPath)
    {
        TextAsset textAsset = assetData as TextAsset;
        GrXmlReader xmlReader = new GrXmlReader(textAsset,assetPath);
        XmlDocument xmlDoc = xmlReader.getDoc();

        //parsing the XML
        XmlNode helpScreenImagePath = xmlDoc["xml"]["iPhone3GS"]; 

            helpScreenImagePath = xmlDoc["xml"]["Android"];
        
        // Each child's inner XML becomes the next path, keyed by the current count, so keys run 0,
        // 1, 2 in file order; a second load appends after the existing keys instead of replacing
        // them.
        for (XmlNode child = helpScreenImagePath.FirstChild; child != null; child = child.NextSibling)
        {
            int tempCount = mHelpScreenDict.Count;
            string imagePath = child.InnerXml;
            mHelpScreenDict.Add(tempCount, imagePath);
        }
    }
    //-------------------------------------------------------------------------
	public int getTotalImages()
	{
        return mHelpScreenDict.Count;
	}
    //-------------------------------------------------------------------------
    public string getImagePath(int screenId)
    {
        // Ids outside 0 to getTotalImages()-1 throw KeyNotFoundException.
        return mHelpScreenDict[screenId];
    }
}
