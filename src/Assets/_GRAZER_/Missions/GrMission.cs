/*
 * GrMissionData describes one rule set read from a rule_set XML node: the player level range it
 * applies to, how many mission instances it should supply, whether its rules run in order, its
 * mission type and its list of GrRuleProperties. loadFromXml fills it and gives each rule an id
 * equal to its index in the list. getRandomRule and checkValidityOfRule choose rules for new
 * missions, weighting by getWeightOfRule and honouring each rule's maximumInstanceCount against
 * the missions already in a list.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class GrMissionData
{
    public GrMissionData(int id)
    {
        mId = id;
    }

    public bool loadFromXml(XmlNode node)
    {
        // The rule list is rebuilt on every load; if a rule fails, loading stops with false and
        // the rules read before it stay in the list.
        mMissionRuleProperties = new List<GrRuleProperties>();

        // minimum player level
        mMinPlayerLevel = mMaxPlayerLevel = -1;
        GrXml.getIntRange(node, "level_range", out mMinPlayerLevel, out mMaxPlayerLevel);

        mTotalMissions = GrXml.getUint(node, "total_instances", 0);

        // sequential hint for missions
        mSequentialOrder = GrXml.getBool(node, "sequential_order", false);

        // The default handed to getString is the Invalid enum name.
        GrUtils.stringToEnum(GrXml.getString(node, "type",  GrMissionManager.eMissionType.Invalid.ToString()), out mMissionType);

        mName = GrXml.getAttributeValueFromNode(node, "name", string.Empty);

        // if there are rules, loop
        XmlNode rulesNode = GrXml.getChild(node, "rules");
        if (rulesNode != null)
        {
            int ruleCount = 0;

            for (XmlNode ruleNode = rulesNode.FirstChild; ruleNode != null; ruleNode = ruleNode.NextSibling)
            {
                // Only rule elements advance ruleCount, so a rule's id matches its index in
                // mMissionRuleProperties, which findRulePropFromPath and the sequential advance in
                // GrMissionList depend on.
                if (ruleNode.Name == "rule")
                {
                    // create new rule from file
                    GrRuleProperties rule = new GrRuleProperties(this, ruleCount++);

                    if (!rule.loadFromXml(ruleNode))
                    {
                        return false;
                    }
                    mMissionRuleProperties.Add(rule);
                }
            }
        }

        return true;
    }

    public bool isLevelInRange(int level)
    {
        // Both bounds are inclusive: with a range of 3 to 5, levels 3 and 5 pass and level 6
        // fails.
        if (level < mMinPlayerLevel)
        {
            return false;
        }

        if (level > mMaxPlayerLevel)
        {
            return false;
        }

        return true;
    }

    public GrMissionManager.eMissionType getMissionType()
    {
        return mMissionType;
    }

    public uint getMissionInstanceCount()
    {
        return mTotalMissions;
    }

    // get number of rules with this mission type
    public int getRuleCount()
    {
        return mMissionRuleProperties.Count;
    }

    public  GrRuleProperties getRule(int index)
    {
        return mMissionRuleProperties[index];
    }

    public GrRuleProperties getRuleByName(string ruleName)
    {
        for(int i =0;i < mMissionRuleProperties.Count;i++)
        {
            // Lowering both names makes the match ignore case; the first match wins.
            if (mMissionRuleProperties[i].getMissionRule().getRuleName().ToLower() == ruleName.ToLower())
            {
                return mMissionRuleProperties[i];
            }
        }

        return null;
    }

    public GrRuleProperties getRandomRule(List<GrMission> currentMissionList)
    {
		// Weighted pick over the rules that pass checkValidityOfRule. Example: valid weights 1 and
		// 3 give a total of 4; a roll of 2.5 passes the first rule at running total 1 and returns
		// the second at running total 4.
		float totalWeight = 0;
		for (int i = 0; i < this.mMissionRuleProperties.Count; i++)
		{
            // Check if this rule can be used to create mission (check if it has exceeded maximum count)
            if (checkValidityOfRule(mMissionRuleProperties[i],currentMissionList))
            {
                totalWeight += this.mMissionRuleProperties[i].getWeightOfRule();
            }
		}
		float random = UnityEngine.Random.Range(0f, totalWeight);
		float total = 0;
		for (int i = 0; i < this.mMissionRuleProperties.Count; i++)
		{
            if (checkValidityOfRule(mMissionRuleProperties[i],currentMissionList))
            {
                total += this.mMissionRuleProperties[i].getWeightOfRule();
                if (random < total)
                {
                    return this.mMissionRuleProperties[i];
                }
            }
		}
		// When no rule is valid the total weight is 0, no roll is below a running total, and the
		// method asserts and returns null.
		GrDebug.assert(false);
		return null;
    }

    public bool checkValidityOfRule(GrRuleProperties ruleproperties,List<GrMission> currentList)
    {
        // if there is no current list , then this rule is valid
        if (currentList == null)
        {
            return true;
        }
        if (currentList.Count == 0)
        {
            return true;
        }
        // if the rule doesn't have maximum count limit , it is always valid
        if (ruleproperties.maximumInstanceCount == 0)
        {
            return true;
        }
        // Instances are matched by rule name. Example: with maximumInstanceCount 2 and two
        // same-named missions already in the list, the rule is invalid.
        int count = 0;
        for (int i = 0; i < currentList.Count; i++)
        {
            if (ruleproperties.rule.getRuleName() == currentList[i].rule.getRuleName())
            {
                count++;
            }
        }
        if (count < ruleproperties.maximumInstanceCount)
        {
            return true;
        }
        return false;
    }
    public GrMissionManager.eMissionType missionType
    {
        get { return mMissionType; }
    }

    public int minPlayerLevel
    {
        get { return mMinPlayerLevel; }
    }

    public int maxPlayerLevel
    {
        get { return mMaxPlayerLevel; }
    }

    public int id
    {
        get { return mId; }
    }

    public string name
    {
        get { return mName; }
    }

    public bool isSequential
    {
        get { return mSequentialOrder; }
    }

    // Member variables.
    List<GrRuleProperties> mMissionRuleProperties;
    uint mTotalMissions;
    int mMinPlayerLevel;
    int mMaxPlayerLevel;
    int mId;
    string mName;
    bool mSequentialOrder;
    GrMissionManager.eMissionType mMissionType;
}
