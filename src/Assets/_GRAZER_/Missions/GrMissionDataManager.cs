/*
 * Owns the parsed mission tables: a list of GrMissionData in file order, a lookup of the same
 * objects by name, and equipment requirements keyed by id. onDataLoaded rebuilds the rule sets and
 * also clears the requirements, so onLoadRequirementsData has to run after it.
 * findRulePropFromPath resolves a stored set|rule|name path back to its GrRuleProperties.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

#pragma warning disable 618

public class GrMissionDataManager
{
    public GrMissionDataManager()
    {
        mMissionData = new List<GrMissionData>();
        mMissionDataDictionary = new Dictionary<string, GrMissionData>();
        mReqData = new Dictionary<string, GrEquipReq>();
    }

    public void onDataLoaded(System.Object assetData, string assetPath)
    {
        mReqData.Clear();
        mMissionData.Clear();
        mMissionDataDictionary.Clear();

        TextAsset asset = assetData as TextAsset;
        GrXmlReader xml = new GrXmlReader(asset, assetPath);
        XmlDocument xmlDoc = xml.getDoc();

        XmlNode missionsNode = xmlDoc["xml"];

        int ruleSetId = 0;
        for (XmlNode node = missionsNode.FirstChild; node != null; node = node.NextSibling)
        {
            if (node.Name == "rule_set")
            {
                // Ids count only rule_set nodes, in order, so a set's id equals its index in
                // mMissionData.
                GrMissionData missionData = new GrMissionData(ruleSetId++);

                if (!missionData.loadFromXml(node))
                {
                    // A set that fails to load ends the whole load; the sets read before it
                    // remain.
                    return;
                }

                mMissionData.Add(missionData);

                // An unnamed set can be reached only by index; a repeated name makes
                // Dictionary.Add throw.
                if(!string.IsNullOrEmpty(missionData.name))
                    mMissionDataDictionary.Add(missionData.name, missionData);
            }
        }
    }

    public void onLoadRequirementsData(System.Object assetData, string assetPath)
    {
        TextAsset asset = assetData as TextAsset;
        GrXmlReader xml = new GrXmlReader(asset, assetPath);
        XmlDocument xmlDoc = xml.getDoc();
        XmlNode rootNode = xmlDoc["xml"];

        for (XmlNode node = rootNode.FirstChild; node != null; node = node.NextSibling)
        {
            GrEquipReq req = new GrEquipReq();
            // Nodes whose requirement fails to load are skipped; a repeated id makes Add throw.
            if (req.loadFromXml(node))
            {
                mReqData.Add(req.id, req);
            }
        }
    }

    public GrRuleProperties findRulePropFromPath(string rulePath)
    {
        if (rulePath == null)
        {
            return null;
        }

        // Example: "3|1|name" gives set 3 and rule 1, and it is accepted only if that rule is
        // still named "name", so a path whose rule no longer matches resolves to null rather than
        // to another rule.
        string[] pathParts = rulePath.Split('|');
        if (pathParts.Length != 3)
        {
            return null;
        }

        int ruleSetId;
        if (!int.TryParse(pathParts[0], out ruleSetId))
        {
            return null;
        }

        int ruleId;
        if (!int.TryParse(pathParts[1], out ruleId))
        {
            return null;
        }

        if (ruleSetId >= mMissionData.Count)
        {
            return null;
        }

        GrMissionData missionSet = mMissionData[ruleSetId];
        GrDebug.assert(missionSet.id == ruleSetId);

        if (ruleId >= missionSet.getRuleCount())
        {
            return null;
        }

        GrRuleProperties ruleProps = missionSet.getRule(ruleId);
        GrDebug.assert(ruleProps.id == ruleId);

        string name = pathParts[2];
        if (ruleProps.rule.getRuleName() != name)
        {
            return null;
        }

        return ruleProps;
    }

    public List<GrMissionData> getMissionData()
    {
        return mMissionData;
    }

    public GrMissionData getMissionData(string missionName)
    {
        GrMissionData outValue = null;
        mMissionDataDictionary.TryGetValue(missionName, out outValue);
        return outValue;
    }

    public GrEquipReq getEquipReq(string id)
    {
        GrEquipReq req = null;
        // A null or empty id returns null without a lookup.
        if (!string.IsNullOrEmpty(id))
        {
            mReqData.TryGetValue(id, out req);
        }
        return req;
    }

    private List<GrMissionData> mMissionData;
    private Dictionary<string, GrMissionData> mMissionDataDictionary;
    private Dictionary<string, GrEquipReq> mReqData;
}
