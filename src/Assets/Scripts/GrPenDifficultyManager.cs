using System.Collections.Generic;
using UnityEngine;
using System.Xml;

// refacotr from GrScoreManager, that is responsible for loading and querying PenDifficulty Time
public class GrPenDifficultyManager
{
    private Dictionary<string, GrPenDifficulty> mPenDict; // it maps to its difficulty xp by penname

    public GrPenDifficultyManager()
    {
        mPenDict = new Dictionary<string, GrPenDifficulty>();
    }

    // called when data is finished loaded
    public void onDataLoaded(object assetData, string assetPath)
    {
        // get text data asset and create an xml reader
        TextAsset penDifficultyTextAsset = assetData as TextAsset;
        GrXmlReader xmlReader = new GrXmlReader(penDifficultyTextAsset, assetPath);
        XmlDocument xmlDoc = xmlReader.getDoc();
        XmlNode topNode = xmlDoc[ "xml" ];

        // setup pen difficulties
        XmlNode difficultyNode = topNode[ "Pen_Difficulties" ];
        // Every child node, including XML comments, is parsed as a difficulty entry.
        if (difficultyNode.HasChildNodes)
        {
            // initialize the dictionary with the difficulty level as the key and the difficulty object as value
            for (XmlNode childNode = difficultyNode.FirstChild; childNode != null; childNode = childNode.NextSibling)
            {
                // create a new instance for the pendifficulty
                GrPenDifficulty aPenDifficulty = new GrPenDifficulty(childNode);
                // Add throws on a repeated name, so names under Pen_Difficulties must be unique.
                // Loading the same asset twice also throws.
                mPenDict.Add(aPenDifficulty.penDifficultyName, aPenDifficulty);
            }
        }
    }

    /// <summary>
    /// Returns null for a null, empty or unknown name. The lookup is case-sensitive.
    /// </summary>
    public GrPenDifficulty getPenInformation(string name)
    {
        if (name != null && name != string.Empty && mPenDict.ContainsKey(name) == true)
        {
            return mPenDict[name];
        }
        return null;
    }
}
