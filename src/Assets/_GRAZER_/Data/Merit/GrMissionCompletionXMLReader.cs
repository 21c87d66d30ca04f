/*
 * Loads mission-completion merit definitions from an XML asset into a dictionary keyed by name and
 * hands out fresh copies of them. onDataLoaded walks the children of the merit_set element under
 * the xml root and builds one GrMissionCompletionMerits per entry from its name, desc and target
 * fields. getMerit later copies a stored definition, so each caller works on its own progress
 * fields.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;

public class GrMissionCompletionXMLReader : GrSingleton<GrMissionCompletionXMLReader>
{
    private Dictionary<string, GrMissionCompletionMerits> mMeritDict;

    public GrMissionCompletionXMLReader()
    {
        mMeritDict = new Dictionary<string, GrMissionCompletionMerits>();
    }

    public void onDataLoaded(System.Object data, string assetPath)
    {
        TextAsset asset = data as TextAsset;
        GrXmlReader xml = new GrXmlReader(asset, assetPath);
        XmlDocument xmlDoc = xml.getDoc();
        XmlNode meritsNode = xmlDoc["xml"];
        if (meritsNode.HasChildNodes)
        {
            for (XmlNode node = meritsNode["merit_set"].FirstChild; node != null; node = node.NextSibling)
            {
                string name = node["name"].InnerXml;

                // A duplicate name is logged and skipped, so the first definition wins.
                if (mMeritDict.ContainsKey(name))
                {
                    Debug.LogError("DUPLICATE MissionCompletionMerit: " + name);
                }
                else
                {
                    GrMissionCompletionMerits merit = new GrMissionCompletionMerits(false);

                    merit.MeritName = name;

                    XmlNode descNode = node["desc"];
                    merit.DescriptionLocTag = descNode != null ? descNode.InnerXml : string.Empty;
                    XmlNode targetNode = node["target"];

                    int target_mission = 0;
                    // Text in totalMission that fails to parse sets the target to 0.
                    int.TryParse(targetNode["totalMission"].InnerXml, out target_mission);
                    merit.TotalTargetMission = target_mission;
                    // total_time and dist are optional and keep the -1 sentinel when absent;
                    // float.TryParse writes 0 on a parse failure, which for total_time means no
                    // time limit. InvariantCulture makes "1.5" parse the same whatever the device
                    // locale.
                    float totalTime = -1f;
                    
                    if(targetNode["total_time"] != null)
                    {
                        float.TryParse(targetNode["total_time"].InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out totalTime);
                        merit.TargetTime = totalTime;
                    }
                    
                    float dist = -1f;
                    if (targetNode["dist"] != null)
                    {
                        float.TryParse(targetNode["dist"].InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out dist);
                        merit.Distance = dist;
                    }
                                        
                    // validAvatarData requires the item only when both avatar fields are set.
                    if (targetNode["avatar_slot"] != null)
                    {
                        merit.AvatarSlotName = targetNode["avatar_slot"].InnerXml;
                    }
                    
                    if (targetNode["avatar_item"] != null)
                    {
                        merit.AvatarItemName = targetNode["avatar_item"].InnerXml;
                    }
                    mMeritDict.Add(name, merit);
                }
            }
        }
    }

    public GrMissionCompletionMerits getMerit(string name)
    {
        // A new object is built on each call, so progress on one copy never touches the stored
        // definition; MeritModified starts false and CurrentTime is not copied.
        GrMissionCompletionMerits result = new GrMissionCompletionMerits(false);

        if (mMeritDict != null && mMeritDict.ContainsKey(name))
        {
            result.MeritFinished = mMeritDict[name].MeritFinished;
            result.MeritName = mMeritDict[name].MeritName;
            result.DescriptionLocTag = mMeritDict[name].DescriptionLocTag;
            result.MeritType = mMeritDict[name].MeritType;
            result.TotalCurrentMissionCompleted = mMeritDict[name].TotalCurrentMissionCompleted;
            result.TotalTargetMission = mMeritDict[name].TotalTargetMission;
            result.NotificationAdded = mMeritDict[name].NotificationAdded;
            result.MeritModified = false;
            result.iconPath = mMeritDict[name].iconPath;
            result.AvatarItemName = mMeritDict[name].AvatarItemName;
            result.AvatarSlotName = mMeritDict[name].AvatarSlotName;
            result.TargetTime = mMeritDict[name].TargetTime;
            result.Distance = mMeritDict[name].Distance;

            return result;
        }

        // Unknown names return null, and the object built above is dropped.
        return null;
    }
}
