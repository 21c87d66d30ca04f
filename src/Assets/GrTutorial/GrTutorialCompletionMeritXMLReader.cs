/*
 * Loads tutorial-completion merit definitions from an XML text asset into a table keyed by merit
 * name, and gives out copies of them. onDataLoaded is the load callback and must run before
 * getMerit finds anything. getMerit returns null for names that are not in the table.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// GrTutorialCompletionMeritXMLReader
/// </summary>
public class GrTutorialCompletionMeritXMLReader : GrSingleton<GrTutorialCompletionMeritXMLReader>
{
    private Dictionary<string, GrTutorialCompletionMerit> mDict;

    public GrTutorialCompletionMeritXMLReader()
    {
        mDict = new Dictionary<string, GrTutorialCompletionMerit>();
    }

    /// <summary>
    /// Fills the merit table from the loaded xml asset.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="assetPath"></param>
    public void onDataLoaded(object data, string assetPath)
    {
        TextAsset xmlContent = data as TextAsset;
        GrXmlReader reader = new GrXmlReader(xmlContent, assetPath);
        XmlDocument doc = reader.getDoc();

        XmlNode root = doc["xml"];

        // Expects a root "xml" element with a "merit_set" child. Every child of merit_set is read
        // as a merit with a required "name" and an optional "desc". A repeated name makes
        // Dictionary.Add throw.
        if (root.HasChildNodes)
        {
            XmlNode meritsSet = root["merit_set"];
            for (XmlNode node = meritsSet.FirstChild; node != null; node = node.NextSibling)
            {
                // fill merit
                GrTutorialCompletionMerit merit = new GrTutorialCompletionMerit(false);
                string meritName = node["name"].InnerXml;
                merit.MeritName = meritName;

                XmlNode descNode = node["desc"];
                merit.DescriptionLocTag = (descNode != null) ? descNode.InnerXml : String.Empty;

                mDict.Add(meritName, merit);
            }
        }
    }

    /// <summary>
    /// Gets the merit.
    /// </summary>
    /// <returns>The merit.</returns>
    /// <param name="name">Name.</param>
    public GrTutorialCompletionMerit getMerit(string name)
    {
        GrTutorialCompletionMerit merit = null;

        if (mDict.ContainsKey(name))
        {
            // Builds a new merit from the stored entry, so changes made by callers do not alter
            // the table; the copy always starts with MeritModified false.
            merit = new GrTutorialCompletionMerit(false);

            merit.MeritFinished = mDict[name].MeritFinished;
            merit.MeritName = mDict[name].MeritName;
            merit.DescriptionLocTag = mDict[name].DescriptionLocTag;
            merit.MeritType = mDict[name].MeritType;
            merit.NotificationAdded = mDict[name].NotificationAdded;
            merit.MeritModified = false;
            merit.iconPath = mDict[name].iconPath;
        }

        return merit;
    }
}
