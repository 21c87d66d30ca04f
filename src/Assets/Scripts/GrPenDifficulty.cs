using System;

using System.Collections.Generic;

using System.Xml;

// class to hold difficulty information for a pen
public class GrPenDifficulty
{
    private string mPenDifficultyName;         // difficulty name for pen
    private List<string> mPens;            // tag of pens that have to be killed for score generation

    /// <summary>
    /// The node must contain "name" and "Tags" elements. If either is missing, the parse throws.
    /// </summary>
    public GrPenDifficulty(XmlNode node)
    {
        mPens = new List<string>();                  // create a list for tags separated by comma
        initializePenDifficultyFromXML(node);
    }

    public string penDifficultyName
    {
        get
        {
            return mPenDifficultyName;
        }
        set
        {
            mPenDifficultyName = value;
        }
    }

    public string[] pens
    {
        get
        {
            return mPens.ToArray();
        }
    }

    private void initializePenDifficultyFromXML(XmlNode node)
    {
        // parse attributes
        mPenDifficultyName = node["name"].InnerXml;

        // parse tags - scores.xml uses a string for the tag, e.g. "wolf"
        string[] rTags = node["Tags"].InnerXml.Split(',');
        // Split keeps spaces and empty entries. "wolf, bear" gives "wolf" and " bear", and an
        // empty Tags element gives one empty string.
        for (int i = 0; i < rTags.Length; ++i)
        {
            mPens.Add(rTags[i]);
        }
    }
}
