/*
 * Singleton that reads pickup merit definitions from <xml><merit_set> into a dictionary keyed by
 * merit name. getMerit hands out fresh copies, so callers can change progress without altering the
 * loaded definitions. A repeated name is logged and skipped, so the first definition wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class GrPickUpMeritsXMLReader : GrSingleton<GrPickUpMeritsXMLReader>
{
    private Dictionary<string, GrPickUpMerits> mMeritDict;

    public GrPickUpMeritsXMLReader()
    {
        mMeritDict = new Dictionary<string, GrPickUpMerits>();
    }

    public void onDataLoaded(object data, string assetPath)
    {
        // get text data asset and create an xml reader
        TextAsset meritsTextAsset = data as TextAsset;
        GrXmlReader xmlReader = new GrXmlReader(meritsTextAsset, assetPath);
        XmlDocument xmlDoc = xmlReader.getDoc();
        XmlNode topNode = xmlDoc["xml"];

        if (topNode.HasChildNodes)
        {
            // Only the top node's having children is checked before merit_set is read.
            for (XmlNode childNode = topNode["merit_set"].FirstChild; childNode != null; childNode = childNode.NextSibling)
            {
                String meritName = childNode["name"].InnerXml;

                if (mMeritDict.ContainsKey(meritName))
                {
                    GrDebug.error("DUPLICATE PickupMerit: " + meritName);
                    continue;
                }

                // Definitions are built as non-final merits.
                GrPickUpMerits tmpMerit = new GrPickUpMerits(false);
                tmpMerit.MeritName = meritName;


                XmlNode descNode = childNode["desc"];
                // desc is optional and defaults to an empty string.
                tmpMerit.DescriptionLocTag = descNode != null ? descNode.InnerXml : string.Empty;

                XmlNode targetNode = childNode["target"];

                // A missing or unparsable total leaves the target at 0.
                int targetCount = 0;
                if (targetNode["total"] != null)
                {
                    int.TryParse(targetNode["total"].InnerXml, out targetCount);
                }

                tmpMerit.TargetCount = targetCount;

                string pickUpItemName = string.Empty;
                // A missing item element leaves the pickup name empty.
                if (targetNode["item"] != null)
                {
                    pickUpItemName = targetNode["item"].InnerXml;
                }

                tmpMerit.PickUpName = pickUpItemName;


                mMeritDict.Add(meritName, tmpMerit);

            }
        }
    }

    public GrPickUpMerits getMerit(string name)
    {
        // and copy over the data from the merit stored in the meritsDictionary
        GrPickUpMerits tempMerit = new GrPickUpMerits(false);
        // Unknown names return null after the copy has been built.
        if (mMeritDict != null &&
            mMeritDict.ContainsKey(name))
        {
            tempMerit.MeritFinished = mMeritDict[name].MeritFinished;
            tempMerit.MeritName = mMeritDict[name].MeritName;
            tempMerit.DescriptionLocTag = mMeritDict[name].DescriptionLocTag;
            tempMerit.MeritType = mMeritDict[name].MeritType;
            
            tempMerit.CurrentCount = mMeritDict[name].CurrentCount;
            tempMerit.TargetCount = mMeritDict[name].TargetCount;
            
            tempMerit.PickUpName = mMeritDict[name].PickUpName;
            tempMerit.NotificationAdded = mMeritDict[name].NotificationAdded;
            // Every copy starts out unmodified, whatever the stored definition says.
            tempMerit.MeritModified = false;
            tempMerit.iconPath = mMeritDict[name].iconPath;
            return tempMerit;
        }
        return null;
    }
}
