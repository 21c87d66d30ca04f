/*
 * Keeps the live missions of one mission type and keeps that list stocked from the rule sets in
 * GrMissionTableReader's data manager. update drops missions outside the player's level range,
 * advances, restarts or removes finished ones, tops the list up with initializeMissions, prunes
 * duplicates, recomputes rewards, and sorts the list for hunts. Rare hunts take a separate path
 * that only retires expired or finished entries to the mission manager's completed list.
 * createXmlNode and loadFromXml save and restore the list. Since every count is read from the live
 * list, missions removed earlier in update are replaced in the same call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class GrMissionList
{
    public GrMissionList(GrMissionManager.eMissionType type)
    {
        mMissions = new List<GrMission>();
        mType = type;
    }

    public void calculateLocked()
    {
        // Finds the smallest orderId among missions that are neither completed nor above the
        // player's level, then hands it to every mission's lockByOrderId; if no mission qualifies,
        // uint.MaxValue is passed.
        uint lowestOrderid = uint.MaxValue;
        foreach(GrMission mission in mMissions)
        {
            if(mission.isCompleted())
                continue;
            
            if(mission.isAbovePlayerLevel())
                continue;

            if(mission.orderId < lowestOrderid)
                lowestOrderid = mission.orderId;
        }

        foreach(GrMission mission in mMissions)
        {
            mission.lockByOrderId(lowestOrderid);
        }
    }
    
    public void checkUnlockedConditionForAllMissions()
    {
        foreach(GrMission mission in mMissions)
        {
            mission.checkUnlockedCondition();
        }
    }

    public void update()
    {
        if (mType == GrMissionManager.eMissionType.RareHunt)
        {
            updateRareHunt();
            return;
        }

        // Walks backwards so that RemoveAt and in-place replacement don't shift entries still to
        // be visited.
        int playerLevel = (int)Main.instance.playerProfile.xpManager.currentLevel;
        for (int i = mMissions.Count - 1; i >= 0; i--)
        {
            GrMission currentMission = mMissions[i];
            GrMissionData missionSet = currentMission.ruleProperties.ruleSet;

            // Missions from sets whose top level is below the player's are dropped whether
            // finished or not.
            if (missionSet.maxPlayerLevel < playerLevel)
            {
                // out of range for player level, just remove
                mMissions.RemoveAt(i);
            }
            else if (currentMission.missionFinished)
            {
                if (missionSet.isSequential)
                {
                    // can't be larger than count, otherwise it would be filtered out above
                    int ruleId = currentMission.ruleProperties.id + 1;
                    // The next id is clamped to the last rule, so once a set reaches its final
                    // rule each finish recreates that same rule. Example: with 3 rules, finishing
                    // rule 2 makes a new mission from rule 2 again.
                    if (ruleId >= missionSet.getRuleCount())
                    {
                        ruleId = missionSet.getRuleCount() - 1;
                    }

                    // increment to next rule in the set
                    GrRuleProperties ruleProperties = missionSet.getRule(ruleId);
                    GrMission nextMission = new GrMission();
                    nextMission.create(ruleProperties);
                    mMissions[i] = nextMission;
                }
                else
                {
                    // A repeatable mission restarts until completionCount reaches
                    // maxCompletionCount, after which it stays finished in the list; a
                    // maxCompletionCount of 0 marks a one-shot mission.
                    uint maxCompletionCount = currentMission.ruleProperties.maxCompletionCount;
                    if (maxCompletionCount > 0)
                    {
                        // completed repeatable mission
                        if (currentMission.completionCount < maxCompletionCount)
                        {
                            // restart
                            currentMission.restart();
                        }
                    }
                    else
                    {
                        // not repeatable, remove
                        mMissions.RemoveAt(i);
                    }
                }
                // do nothing if rules can't advance (sequential) or duplicate (random)
            }
        }

        // create missions for player's current level
        initializeMissions(1, playerLevel);

        // create missions for one level above player's current level
        if (mType != GrMissionManager.eMissionType.FreeHunt)
        {
            // Because the loop inside adds 0 and 1 to the base level, this call checks levels
            // playerLevel + 1 and playerLevel + 2.
            initializeMissions(2, playerLevel + 1);
        }

        // player may have raised level as result of state machine, so remove any out of range missions
        if (mType != GrMissionManager.eMissionType.FreeHunt)
        {
            // Free hunts skip this pruning as they skip the look-ahead above.
            removeDuplicateMissions(playerLevel);
        }


        // give rewards for non sequential and sequential missions
        calculateRewards();

        // sort hunt missions
        if (mType == GrMissionManager.eMissionType.Hunt)
        {
            // Sorting runs last, so rewards are already set for the gold, cash and energy
            // tie-breaks in compareMissions.
            mMissions.Sort(compareMissions);
        }
    }

    public void debugPrint()
    {
        GrDebug.log(string.Format("Missions - {0}:-", mType));
        foreach (GrMission mission in mMissions)
        {
            GrDebug.log(string.Format("mission: {0}.", mission.ruleProperties.getMissionRule().getRuleDescription()));
        }
    }

    /// <summary>
    /// Fills every set of this list's type whose level range holds playerLevel + level, for each
    /// level below numberOfNextLevel. Counts come from the live list, so a set that is in range for
    /// two levels is not filled twice.
    /// </summary>
    public void initializeMissions(int numberOfNextLevel, int playerLevel)
    {
        GrDebug.log(string.Format("Creating missions for {0}.", mType));

        int oldMissionCount = 0;

        List<GrMissionData> missionDataList = GrSingleton<GrMissionTableReader>.instance.getMissionDataManager().getMissionData();

        for (int level = 0; level < numberOfNextLevel; level++)
        {
            foreach (GrMissionData missionData in missionDataList)
            {
                if (mType != missionData.getMissionType())
                {
                    continue;
                }

                if (!missionData.isLevelInRange(playerLevel + level))
                {
                    continue;
                }

                int ruleCount = missionData.getRuleCount();
                uint ruleInstanceCount = missionData.getMissionInstanceCount();
                bool sequentialOrder = missionData.isSequential;
                uint totalRuleMissionCount = 0;

                // count up all instances of missions so far
                for (int ruleIndex = 0; ruleIndex < ruleCount; ++ruleIndex)
                {
                    GrRuleProperties ruleProperties = missionData.getRule(ruleIndex);
                    // totalRuleMissionCount starts as the number of live missions made from any
                    // rule of this set.
                    uint numberOfMission = calculateMissionsCreatedFromRule(ruleProperties);
                    totalRuleMissionCount += numberOfMission;
                }

                // create missions
                for (int ruleIndex = 0; ruleIndex < ruleCount; ++ruleIndex)
                {
                    GrRuleProperties ruleProperties = missionData.getRule(ruleIndex);

                    uint numberOfMission = calculateMissionsCreatedFromRule(ruleProperties);

                    // A sequential set gets at most one live mission: if it already has one,
                    // nothing is created; otherwise the first rule that passes checkValidityOfRule
                    // gets it, and the count reaching 1 stops the loop.
                    if (sequentialOrder && totalRuleMissionCount >= 1)
                    {
                        break;
                    }

                    // create sequential missions
                    uint requiredCount;
                    if (sequentialOrder)
                    {
                        requiredCount = 1;
                    }
                    else
                    {
                        // Non-sequential sets first guarantee each rule's minimumInstanceCount.
                        // Example: minimums of 1 and 2 with nothing live create 1 + 2 missions.
                        requiredCount = ruleProperties.minimumInstanceCount;
                    }

                    if (numberOfMission >= requiredCount)
                    {
                        continue;
                    }

                    if (!missionData.checkValidityOfRule(ruleProperties, mMissions))
                    {
                        continue;
                    }

                    uint createCount = requiredCount - numberOfMission;
                    if (sequentialOrder)
                    {
                        createCount = 1;
                    }

                    for (int i = 0; i < createCount; i++)
                    {
                        GrMission mission = new GrMission();

                        oldMissionCount++;
                        mission.create(ruleProperties);
                        mMissions.Add(mission);

                        totalRuleMissionCount++;
                    }
                }

                // create random missions ...
                if (sequentialOrder)
                {
                    continue;
                }

                // The rest, up to total_instances, are weighted random picks. Example: 5 instances
                // with 3 live gives 2 picks. With 7 live, the unsigned 5 - 7 wraps and the int
                // cast comes out as -2, so none are made. A null pick is skipped.
                int ruleCreateCount = (int)(ruleInstanceCount - totalRuleMissionCount);
                for (int ruleIndex = 0; ruleIndex < ruleCreateCount; ++ruleIndex)
                {
                    GrRuleProperties rule = missionData.getRandomRule(mMissions);
                    if (rule != null)
                    {
                        GrMission mission = new GrMission();

                        oldMissionCount++;

                        mission.create(rule);
                        mMissions.Add(mission);
                    }
                }
            }
        }
    }

    public List<GrMission> getAllMissions()
    {
        return mMissions;
    }

    public GrMission getMissionByIndex(int index)
    {
        GrDebug.assert(index >= 0 && index < mMissions.Count);
        return mMissions[index];
    }

    public void clear()
    {
        mMissions.Clear();
    }

    public XmlNode createXmlNode(XmlDocument doc, string rootName)
    {
        XmlNode list = doc.CreateElement(rootName);

        foreach (GrMission mission in mMissions)
        {
            XmlNode missionNode = mission.createXmlNode(doc);

            // Append mission to mission list.
            list.AppendChild(missionNode);
        }

        return list;
    }

    public bool loadFromXml(XmlNode rootNode)
    {
        GrMissionDataManager manager = GrSingleton<GrMissionTableReader>.instance.getMissionDataManager();

        for (XmlNode node = rootNode.FirstChild; node != null; node = node.NextSibling)
        {
            if (node.Name == "mission")
            {
                GrMission mission = new GrMission();

                // Missions whose loadFromXml returns false are left out of the list.
                if (mission.loadFromXml(node, manager))
                {
                    mMissions.Add(mission);
                }
            }
        }

        // resolve mission rewards and check for completed
        calculateRewards();

        // remove if we are out of range for current level
        int playerLevel = (int)Main.instance.playerProfile.xpManager.currentLevel;
        // Pruning runs after rewards are computed, on the list as loaded; this method always
        // reports true.
        removeDuplicateMissions(playerLevel);

        return true;
    }

    public void removeDuplicateMissions(int playerLevel)
    {
        // m1Index fixes the count before the loop; marking only changes MaxPossibleCount, so
        // indices stay valid until RemoveAll at the end.
        for (int m1Index = mMissions.Count, i = 0; i < m1Index; ++i)
        {
            int counter = 1;
            for (int j=0; j < m1Index; ++j)
            {
                if (j != i)
                {
                    string firstMissionName = mMissions[i].ruleProperties.rule.getRuleName();
                    string secondMissionName = mMissions[j].ruleProperties.rule.getRuleName();
                    // Another entry counts as a duplicate when the rule names and MaxPossibleCount
                    // values match and the two missions compare equal with ==.
                    if (firstMissionName == secondMissionName && mMissions[i].MaxPossibleCount == mMissions[j].MaxPossibleCount && mMissions[i] == mMissions[j])
                    {
                        counter++;
                    }
                }
            }
            // A duplicated mission is dropped only if its set no longer covers playerLevel; it is
            // marked with MaxPossibleCount 1000000, the threshold that MaxLimitExceeds tests.
            if (counter > 1)
            {
                int maxPlayerLevel = mMissions[i].ruleProperties.ruleSet.maxPlayerLevel;
                int minPlayerLevel = mMissions[i].ruleProperties.ruleSet.minPlayerLevel;

                if (playerLevel < minPlayerLevel || playerLevel > maxPlayerLevel)
                {
                    mMissions[i].MaxPossibleCount = 1000000;
                }
            }
        }
        mMissions.RemoveAll(MaxLimitExceeds);
    }

    public GrMission findFirstMatchingMission(string missionName)
    {
        foreach (GrMission mission in mMissions)
        {
            // Rule names are matched exactly, and the first mission in list order is returned, or
            // null if none matches.
            if (mission.ruleProperties.getMissionRule().getRuleName() == missionName)
            {
                return mission;
            }
        }
        return null;
    }

    public bool addRareHuntToList(GrRuleProperties ruleProperty, bool ignoreRepeatDelay)
    {
        // The mission is built before the checks and is simply discarded if it is not added.
        GrMission missionRule = new GrMission();
        missionRule.create(ruleProperty);
        missionRule.expirationTime = ruleProperty.rareHuntTimeSpan;
        missionRule.resetRollChance();

        bool previouslyRolled = false;

        // A rare hunt whose rule name is already in the list is never added a second time.
        for (int i = 0; i < mMissions.Count; i++)
        {
            if (mMissions[i].ruleProperties.rule.getRuleName() == ruleProperty.rule.getRuleName())
            {
                previouslyRolled = true;
            }
        }

        bool isOnCoolDown = false;

        // Unless ignoreRepeatDelay is set, any listed mission with the same rareHuntConditionName
        // whose getRepeatable returns false blocks the add.
        if (!ignoreRepeatDelay)
        {
            for (int i = 0; i < mMissions.Count; i++)
            {
                if (mMissions[i].ruleProperties.rareHuntConditionName == ruleProperty.rareHuntConditionName
                    && !mMissions[i].getRepeatable())
                {
                    isOnCoolDown = true;
                }
            }
        }

        if (!previouslyRolled && !isOnCoolDown)
        {
            // Rewards are computed only after the mission joins the list; then onPopupShown is
            // called and true is returned.
            mMissions.Add(missionRule);
            missionRule.calculateReward();
            missionRule.onPopupShown();
            return true;
        }

        return false;
    }

    public void addToCompletedRareHuntList(GrMission mission)
    {
        mMissions.Add(mission);
    }

    public void removewRareHuntFromList(int id, bool addToCompletedRareHunt)
    {
        // id is a list index, and values past the end are ignored. When asked, the mission goes to
        // the mission manager's completed list before it is removed.
        if (id < mMissions.Count)
        {
            GrMission mission = mMissions[id];

            if(addToCompletedRareHunt)
                Main.instance.playerProfile.missionManager.addToCompletedRareHuntList(mission);

            mMissions.RemoveAt(id);
        }
    }

    static bool MaxLimitExceeds(GrMission obj)
    {
        // Removal predicate for removeDuplicateMissions: a value of 1000000 or more marks a
        // mission for deletion.
        if (obj.MaxPossibleCount >= 1000000)
            return true;
        
        return false;
    }

    // Resolve mission rewards and check for completed
    void calculateRewards()
    {
        // Every mission gets calculateReward, and completed ones then also get
        // calulateRewardForCompletedMission.
        for (int i = 0; i < mMissions.Count; i++)
        {
            mMissions[i].calculateReward();
            if (mMissions[i].isCompleted())
            {
                mMissions[i].calulateRewardForCompletedMission();
            }
        }
    }

    uint calculateMissionsCreatedFromRule(GrRuleProperties rule)
    {
        // Matches by reference to the same GrRuleProperties object, not by rule name as
        // checkValidityOfRule does.
        uint count = 0;
        foreach (GrMission mission in this.mMissions)
        {
            if (mission.ruleProperties == rule)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns a negative value when a sorts first; each later criterion applies only when all
    /// earlier ones tie.
    /// </summary>
    static int compareMissions(GrMission a, GrMission b)
    {
        // put completed missions at the start so we can scroll past quickly
        if (a.isCompleted() && !b.isCompleted())
        {
            return -1;
        }

        if (!a.isCompleted() && b.isCompleted())
        {
            return 1;
        }

        // sort by order id
        if (a.orderId < b.orderId)
        {
            return -1;
        }
        else if (a.orderId > b.orderId)
        {
            return 1;
        }

        // The level comparisons apply only between missions from different sets.
        GrMissionData aSet = a.ruleProperties.ruleSet;
        GrMissionData bSet = b.ruleProperties.ruleSet;
        if (aSet != bSet)
        {
            // sort by lowest player level first
            if (aSet.minPlayerLevel < bSet.minPlayerLevel)
            {
                return -1;
            }
            else if (aSet.minPlayerLevel > bSet.minPlayerLevel)
            {
                return 1;
            }
            // order by smallest range
            if (aSet.maxPlayerLevel < bSet.maxPlayerLevel)
            {
                return -1;
            }
            else if (aSet.maxPlayerLevel > bSet.maxPlayerLevel)
            {
                return 1;
            }
        }
        
        // sort by lowest rewards first
        if (a.getMissionReward().GoldReward < b.getMissionReward().GoldReward)
        {
            return -1;
        }
        else if (a.getMissionReward().GoldReward > b.getMissionReward().GoldReward)
        {
            return 1;
        }

        // check cash reward
        if (a.getMissionReward().CashReward < b.getMissionReward().CashReward)
        {
            return -1;
        }
        else if (a.getMissionReward().CashReward > b.getMissionReward().CashReward)
        {
            return 1;
        }

        // sort by lowest energy required first (makes tutorial easier)
        if (a.getMissionReward().EnergyRequired < b.getMissionReward().EnergyRequired)
        {
            return -1;
        }
        else if (a.getMissionReward().EnergyRequired > b.getMissionReward().EnergyRequired)
        {
            return 1;
        }
      
        return a.rule.getRuleDescription().CompareTo(b.rule.getRuleDescription());
    }

    void updateRareHunt()
    {
        GrDebug.assert(mType == GrMissionManager.eMissionType.RareHunt);

        // Walks backwards because removewRareHuntFromList removes by index; expired and finished
        // hunts both go to the completed list.
        for (int i = mMissions.Count - 1; i >= 0; i--)
        {
            if (mMissions[i].expired)
            {
                // remove if mission has expired from it's time
                removewRareHuntFromList(i, true);
            }
            else if (mMissions[i].missionFinished)
            {
                // remove if mission has already been completed
                removewRareHuntFromList(i, true);
            }
        }

        // give rewards for
        calculateRewards();
    }

    // Member variables.
    List<GrMission> mMissions;
    GrMissionManager.eMissionType mType;
}
