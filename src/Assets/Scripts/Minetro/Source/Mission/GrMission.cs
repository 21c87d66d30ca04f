using System;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

/// <summary>
/// A mission is uniquely identifies a map, animals to kill in that map.
/// A mission can be referred as a Region/Location definition for killing the animals.
/// 
/// A mission is internally represented as 
/// RuleSet->Rule->(animal|map|weather|more...)
/// </summary>
public class GrMission
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GrMission" /> class.
    /// </summary>
    public GrMission()
    {
        mMissionReward = new GrMissionReward();
        mMissionFinished = false;
        mCompletionCount = 0;
        mAnyTargetKillCount = 0;
        mMaxCount = 0;
        // Stored in a uint. Until lockByOrderId is called, the order check in isLocked passes for
        // any order id up to int.MaxValue.
        mCurrentLockOrderId = int.MaxValue;
        // Counts as fulfilled until checkUnlockedCondition evaluates the merit.
        mUnlockedConditionFullFilled = true;
    }

    /// <summary>
    /// Locks the by order id. Other mission with more order id will be locked.
    /// </summary>
    /// <param name="orderId">The order id.</param>
    public void lockByOrderId(uint orderId)
    {
        // Missions whose order id is strictly greater than this one become locked. An equal order
        // id stays unlocked.
        mCurrentLockOrderId = orderId;
    }

    /// <summary>
    /// Determines whether the mission is completed.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if the mission is completed; otherwise, <c>false</c>.
    /// </returns>
    public bool isCompleted()
    {
        uint count = ruleProperties.maxCompletionCount;
        // A maxCompletionCount of 0 means the mission never counts as completed, however often it
        // is finished.
        if (count == 0)
        {
            return false;
        }

        return mCompletionCount >= count;
    }

    /// <summary>
    /// Determines whether this instance is replayable.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if this instance is replayable; otherwise, <c>false</c>.
    /// </returns>
    public bool isReplayable()
    {
        return ruleProperties.MissionReplay;
    }

    /// <summary>
    /// Determines whether this instance is locked.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is locked; otherwise, <c>false</c>.
    /// </returns>
    public bool isLocked()
    {
        bool isLevelLocked = true;

        // mission is Locked if this has lock-order  is lower than current mission
        if (orderId > mCurrentLockOrderId)
        {
            return true;
        }

        // Comparing with true makes this result equal to isAbovePlayerLevel().
        return (isAbovePlayerLevel() == isLevelLocked);
    }

    /// <summary>
    /// Checks the unlocked condition.
    /// </summary>
    public void checkUnlockedCondition()
    {
        string missionCondition = mMissionRuleProperties.getMissionRule().UnlockedCondition;
        GrMeritsManager.MeritType docType = mMissionRuleProperties.getMissionRule().ConditionType;

        // With no condition text or no merit type, the merits manager is not consulted and the
        // mission is unlocked.
        if (missionCondition == null)
        {
            mUnlockedConditionFullFilled = true;
            return;
        }
        else if (docType == GrMeritsManager.MeritType.None)
        {
            mUnlockedConditionFullFilled = true;
            return;
        }
        mUnlockedConditionFullFilled = GrMeritsManager.instance.getMeritCompleted(missionCondition, docType);
    }

    /// <summary>
    /// Determines whether [is unlocked condition full filled].
    /// </summary>
    /// <returns>
    ///   <c>true</c> if [is unlocked condition full filled]; otherwise, <c>false</c>.
    /// </returns>
    public bool isUnlockedConditionFullFilled()
    {
        return mUnlockedConditionFullFilled;
    }

    /// <summary>
    /// Determines whether [is above player level].
    /// </summary>
    /// <returns>
    /// <c>true</c> if [is above player level]; otherwise, <c>false</c>.
    /// </returns>
    public bool isAbovePlayerLevel()
    {
        int currentPlayerLevel = (int) Main.instance.playerProfile.xpManager.currentLevel;
        return (mMissionRuleProperties.ruleSet.minPlayerLevel > currentPlayerLevel);
    }

    /// <summary>
    /// Creates the specified mission rule property.
    /// </summary>
    /// <param name="missionRuleProperty">The mission rule property.</param>
    /// <returns></returns>
    public bool create(GrRuleProperties missionRuleProperty)
    {
        GrDebug.assert(missionRuleProperty != null);

        mMissionRuleProperties = missionRuleProperty;
        GrMissionRule rule = mMissionRuleProperties.getMissionRule();

        // The animal count drives both the duration below and either the any-kill count or the
        // target table.
        uint animalCount = rule.generateRandomTargetAnimalRange();
        uint maxAnimalType = rule.generateMaxTargetTypePerScene();

        mKillType = rule.generateRandomPrecision();
        mAnimalDifficulty = rule.generateRandomAnimalDifficulty();

        mMissionDuration = rule.calculateDuration(animalCount);

        bool AnyKill = rule.getAnyKill();
        // Exactly one of these is filled: the count for any-kill rules or the table otherwise.
        // Other methods branch on getAnyKill and read only the matching one.
        if (AnyKill)
        {
            mAnyTargetKillCount = animalCount;
        }
        else
        {
            mTargetAnimalTable = new GrTargetAnimalTable(rule, animalCount, maxAnimalType);
        }
        return true;

    }

    /// <summary>
    /// Gets the debug text.
    /// </summary>
    /// <returns></returns>
    public string getDebugText()
    {
        // Same fields as the mission name, with a "DBG: " prefix. For example, rule set 2,
        // properties 5 and rule R give "DBG: 2.5.R".
        string strOptionShowMissionName = string.Format("DBG: {0}.{1}.{2}", mMissionRuleProperties.ruleSet.id, mMissionRuleProperties.id, mMissionRuleProperties.rule.getRuleName());
        return(strOptionShowMissionName);
    }
    /// <summary>
    /// Gets the name of the mission.
    /// </summary>
    /// <returns></returns>
    public string getMissionName()
    {
          string strOptionShowMissionName = string.Format("{0}.{1}.{2}", mMissionRuleProperties.ruleSet.id, mMissionRuleProperties.id, mMissionRuleProperties.rule.getRuleName());
          return(strOptionShowMissionName);
    }
    /// <summary>
    /// Gets the total animal to kill.
    /// </summary>
    /// <returns></returns>
    public uint getTotalAnimalToKill()
    {
        // Any-kill missions return the stored count. Otherwise the target counts are summed; for
        // example, 2 and 3 give 5.
        bool AnyKill = rule.getAnyKill();
        if (AnyKill == true)
        {
            return mAnyTargetKillCount;
        }
        uint TotalAnimalToKill = 0;
        List<GrMissionTarget> animalList = mTargetAnimalTable.list;
        foreach (GrMissionTarget swapAnimalObj in animalList)
        {
            TotalAnimalToKill += (uint)swapAnimalObj.count;
        }
        return TotalAnimalToKill;
    }

    /// <summary>
    /// Gets the target animals.
    /// </summary>
    /// <returns></returns>
    public List<GrMissionTarget> getTargetAnimals()
    {
      GrDebug.assert(mTargetAnimalTable != null);
        // Any-kill missions have no table, so this returns null for them.
        return mTargetAnimalTable != null ? mTargetAnimalTable.list : null;
    }

    /// <summary>
    /// Gets the target animal data for rare hunt.
    /// </summary>
    /// <returns></returns>
    public GrAnimalData getTargetAnimalDataForRareHunt()
    {
        List<GrMissionTarget> list = getTargetAnimals();
        if (list.Count > 0)
        {
            // Only the first target supplies the rare hunt animal data. An empty list returns
            // null.
            return (GrAnimalFactory.instance.getAnimalData(list[0].name));
        }
        return null;
    }

    /// <summary>
    /// Gets the mission time.
    /// </summary>
    /// <returns></returns>
    public float getMissionTime()
    {
        return mMissionDuration;
    }

    /// <summary>
    /// Gets the pen difficulty table.
    /// </summary>
    /// <returns></returns>
    public GrPenDifficulty getPenDifficultyTable()
    {
        return (mMissionRuleProperties.rule.penTable);
    }

    /// <summary>
    /// Gets the mission objective.
    /// </summary>
    /// <returns></returns>
    public string getMissionObjective()
    {
        string missionObjective = rule.getRuleDescription();
        if (missionObjective != string.Empty)
        {
            // Parse Mission Objective and generate corresponding Text. format is
            // Remove all position with marking with '[', ']', contain the splitted string in array.
            List<String> list = new List<string>();

            int startPos = -1;
            int endPos = -1;
            for (int i = 0; i < missionObjective.Length; i++)
            {
                // A '[' directly followed by '#' never starts a token. The ']' that closes it only
                // sets endPos, and nothing is collected while startPos is -1.
                if ((missionObjective[i] == '[') && (missionObjective[i + 1] != '#'))
                {
                    startPos = i;
                }
                if (missionObjective[i] == ']')
                {
                    endPos = i;
                }
                // Once both ends are known and the end lies after the start, the inclusive bracket
                // text is collected and both ends are reset. For example, "Kill [target_count]
                // [animal]" collects "[target_count]" and "[animal]".
                if ((startPos != endPos) && (endPos != -1))
                {
                    if ((startPos != -1) && ((endPos - startPos) > 0))
                    {
                        // remove the mark tokens to parse.
                        string tmp = missionObjective.Substring(startPos, endPos - startPos + 1);
                        list.Add(tmp);
                        startPos = -1;
                        endPos = -1;
                    }
                }
            }
            GrDebug.log(" Display Mission name  " + rule.getRuleName());
            for (int i = 0; i < list.Count; i++)
            {
                // display number of target animal to kill in reward type hunt missions.
                if (list[i] == "[target_count]")
                {
                    // Any-kill missions show the total, a single target shows its own count, and
                    // several targets drop the tag. The count then appears per animal through the
                    // [animal] tag.
                    if (rule.getAnyKill())
                    {
                        uint count = getTotalAnimalToKill();
                        missionObjective = missionObjective.Replace(list[i], count.ToString());
                    }
                    else if (mTargetAnimalTable.list.Count == 1)
                    {
                        int count = mTargetAnimalTable.list[0].count;
                        missionObjective = missionObjective.Replace(list[i], count.ToString());
                    }
                    else
                    {
                        missionObjective = missionObjective.Replace(list[i], string.Empty);
                    }
                }
                // display animal names of target animal to kill in reward type hunt missions.
                // this value is generated by rule. here we need to genearte mission objective for target animals.
                if (list[i] == "[animal]")
                {
                    string strTargetList = string.Empty;

                    if (rule.getAnyKill())
                    {
                        strTargetList += "[animal] tag is not supprted as anykill = true . Need to provide clear Description about target animals ";
                        missionObjective = missionObjective.Replace(list[i], strTargetList);
                    }
                    else
                    {
                            List<GrMissionTarget> animalsList = mTargetAnimalTable.list;

                            // Names are joined as "A, B and C". The count prefix is added only
                            // when there is more than one target. Targets with a count of 0 add no
                            // name but still receive separators.
                            for (int j = 0; j < animalsList.Count; j++)
                            {
                                GrMissionTarget animal = animalsList[j];
                                if ((j > 0) && (j < animalsList.Count - 1))
                                {
                                    strTargetList = strTargetList + ", ";
                                }
                                if ((j > 0) && (j == animalsList.Count - 1))
                                {
                                    strTargetList = strTargetList + " ";
                                    strTargetList = strTargetList + GrUtils.getLocalizedString("core:generic_and");
                                    strTargetList = strTargetList + " ";
                                }
                                if (animal.count > 0)
                                {
                                    bool IsSingular = true;
                                    if (animal.count > 1)
                                        IsSingular = false;
                                    // Get Animal Name
                                    GrAnimalData animalDetails = GrAnimalFactory.instance.getAnimalData(animal.name);
                                    //Add count if more than 1 animals exists in target list
                                    if (animalsList.Count > 1)
                                    {
                                        // For example, 2 deer and 1 bear produce "2 <deer plural>
                                        // <and> 1 <bear>". A lone target of 3 deer produces just
                                        // "<deer plural>".
                                        strTargetList = strTargetList + animal.count + " ";
                                    }
                                    if (IsSingular)
                                    {
                                        // Add Animal Name
                                        strTargetList = strTargetList + animalDetails.displayName;
                                    }
                                    else
                                    {
                                        // Add Animal Name
                                        strTargetList = strTargetList + animalDetails.displayNamePlural;
                                    }
                                }
                            }

                            missionObjective = missionObjective.Replace(list[i], strTargetList);
                        }
                }
                // display precision of killing target animals of hunt missions.
                if (list[i] == "[precision]")
                {
                    int totalAnimalInMission = rule.getAnyKill() ? (int)mAnyTargetKillCount : 0;
                    List<GrMissionTarget> animalsList = rule.getAnyKill() ? new List<GrMissionTarget>() : mTargetAnimalTable.list;
                    for (int j = 0; j < animalsList.Count; j++)
                    {
                        totalAnimalInMission += animalsList[j].count;
                    }

                    string strTargetPrecision = string.Empty;
                    // The precision text is singular for one animal or none, and plural otherwise.
                    // In any-kill missions the stored count is used, because there is no target
                    // table.
                    if (totalAnimalInMission <= 1)
                    {
                        strTargetPrecision = Main.instance.playerProfile.missionManager.getPrecisionText(precision);
                    }
                    else
                    {
                        strTargetPrecision = Main.instance.playerProfile.missionManager.getPrecisionTextPlural(precision);
                    }
                    missionObjective = missionObjective.Replace(list[i], strTargetPrecision);
                }
            }
            // A non-empty rule description replaces the generated text below entirely, including
            // the map name line.
            return (missionObjective);
        }
        //Get Description from localization xml

        string msg = GrUtils.getLocalizedString("core:generic_kill");

        // Without a description, the text is built from localized pieces around the
        // "core:generic_kill" string.
        GrMissionManager missionManager = Main.instance.playerProfile.missionManager;
        GrMissionManager.eMissionType type = mMissionRuleProperties.ruleSet.missionType;
        if(GrMissionManager.isHunt( type) )
        {
            // Get total animals to kill to generate objective messages properly, so that person understands what
            // he is going to do.
            uint numAnimalsToKill = getTotalAnimalToKill();

            //Get animals name
            if (rule.getAnyKill())
            {
                bool IsSingular = false;
                // Any-kill names are singular only when exactly one animal must be killed.
                if (mAnyTargetKillCount == 1)
                {
                    IsSingular = true;
                }
                //Get Animal count from row table
                GrAnimalTables countOrderTable = rule.targetTable;
                //Get total rows
                GrAnimalTableEntity[] animalCount = countOrderTable.list;

                msg = msg + " " + mAnyTargetKillCount;
                //Get Animal Names
                int iAnimal = 0;
                int numAnimals = animalCount.Length - 1;
                foreach (GrAnimalTableEntity animalFromGrTable in animalCount)
                {
                    //Add coma for multiple multiple animals
                    if (iAnimal == numAnimals)
                    {
                        msg += " ";
                        msg += GrUtils.getLocalizedString("core:generic_or");
                    }
                    else if (iAnimal > 0)
                    {
                        msg += ", ";
                    }
                    else
                    {
                        msg += " ";
                    }
                    GrAnimalData animalDetails = GrAnimalFactory.instance.getAnimalData(animalFromGrTable.getAnimalName());
                        if (IsSingular)
                            msg += animalDetails.displayName;
                        else
                            msg += animalDetails.displayNamePlural;
                        iAnimal++;
                    }
                }
            else
            {
                    // Get animal name from target list and correspond to its count.
                    int animalListCount = 0;
                    List<GrMissionTarget> animalsList = getTargetAnimals();
                    // Each target adds " <count> <name>", and targets after the first are preceded
                    // by the localized "and".
                    foreach (GrMissionTarget animalFromTable in animalsList)
                    {
                        int animalCount = animalFromTable.count;

                        if (animalListCount > 0)
                        {
                            msg = msg + " " + GrUtils.getLocalizedString("core:generic_and");
                        }

                        GrAnimalData animalDetails = GrAnimalFactory.instance.getAnimalData(animalFromTable.name);
                        msg = msg + " " + animalCount + " ";
                        if (animalCount == 1)
                        {
                            msg = msg + animalDetails.displayName;
                        }
                        else
                        {
                            msg = msg + animalDetails.displayNamePlural;
                        }
                        animalListCount++;
                    
                }
            }

            // Add Precision number the animals must meet to count the kill
            if ((precision != GrMissionManager.ePrecision.AnyWhere))
            {
                //"You must take 1 Deer down with a Perfect kill."
                if (numAnimalsToKill == 1)
                {
                    msg = msg + " " + GrUtils.getLocalizedString("core:generic_with") + GrUtils.getLocalizedString("core:generic_a") + " " + missionManager.getPrecisionText(precision);
                }
                else
                {
                    //"Kill 4 Deers with Perfect kills."
                    msg = msg + " " + GrUtils.getLocalizedString("core:generic_with") + " " + missionManager.getPrecisionText(precision) + GrUtils.getLocalizedString("core:generic_s");
                }
                msg = msg + " " + GrUtils.getLocalizedString("core:killing_blow") + ".";
            }
            // Display Region/Map name, hunt missions will spawn anywhere
            if (!string.IsNullOrEmpty(mMissionRuleProperties.getMapNameToDisplay()))
            {
                msg += string.Format("\n {0}", mMissionRuleProperties.getMapNameToDisplay());
            }

        }//end ishunt
        // FreeHunt replaces the whole message. It uses the region name when the message is empty,
        // and otherwise the map display name.
        if (type == GrMissionManager.eMissionType.FreeHunt)
        {
            if (msg == string.Empty)
            {
                msg = string.Format("{0}", rule.getRegionName());
            }
            else
            {
                msg = string.Format("{0}", mMissionRuleProperties.getMapNameToDisplay());
            }
        }

        GrDebug.log(string.Format("Mission Text: {0}", msg));
        return (msg);
    }

    /// <summary>
    /// Sets the mission as passed.
    /// </summary>
    public void setCompleted()
    {
        // The finished flag and the completion count are updated before any rewards are granted.
        // isCompleted compares the completion count against maxCompletionCount.
        mMissionFinished = true;
        mCompletionCount++;

        PlayerProfile playerProfile = Main.instance.playerProfile;
        GrPushNotificationData data = GrPushNotificationManager.instance.getFirstNotification();

        // Only the first pending push notification is consulted, and only when it is a mission
        // reward. Its amounts are strings, and uint.Parse and int.Parse throw on non-numeric or
        // out-of-range text.
        if (data != null && data.data != null && data.notificationType == GrPushNotificationManager.NotificationType.mission_reward)
        {
            playerProfile.addXp(uint.Parse(data.data.mXP));
            // Soft currency is recorded through the wallet helper and also added to the profile.
            // The same pairing is used for the mission's own cash reward below.
            GWalletHelper.AddSoftCurrency(int.Parse(data.data.mSoftCurrency), "CREDIT_SC", "Mission Completed:" + getDebugText());
            playerProfile.addSoftCurrency(uint.Parse(data.data.mSoftCurrency));
            if (uint.Parse(data.data.mHardCurrency) > 0)
            {
                playerProfile.addHardCurrency(uint.Parse(data.data.mHardCurrency), "Mission Completed:" + getDebugText(), "CREDIT_IN_GAME_AWARD");
            }
            // The notification is removed only after its rewards are granted, so a later
            // completion cannot grant it again.
            GrPushNotificationManager.instance.removeFirstNotification();
        }

        if (mMissionReward.XPReward > 0)
        {
            playerProfile.addXp(mMissionReward.XPReward);
        }

        if (mMissionReward.CashReward > 0)
        {
            GWalletHelper.AddSoftCurrency((int)mMissionReward.CashReward, "CREDIT_SC", "Mission Completed:" + getDebugText());
            playerProfile.addSoftCurrency(mMissionReward.CashReward);
        }

        if (mMissionReward.GoldReward > 0 && mMissionReward.GoldReward > 0)
        {
            playerProfile.addHardCurrency(mMissionReward.GoldReward, "Mission Completed:" + getDebugText(), "CREDIT_IN_GAME_AWARD");
        }

        if ((ruleProperties.ruleSet.getMissionType() == GrMissionManager.eMissionType.RareHunt) &&
            (mMissionReward != null) && (string.IsNullOrEmpty(ruleProperties.rareMissionTrophy) == false))
        {
            TrophyInstance instance = playerProfile.trophyData.findTrophyInstance(ruleProperties.rareMissionTrophy);
            Trophy trophy = playerProfile.trophyData.findTrophy(ruleProperties.rareMissionTrophy);
            // stageCount - 1 is the last stage index, so a rare hunt trophy jumps straight to its
            // final stage.
            instance.setStatus(trophy.stageCount - 1);
            instance.incrementCompleteCount();
            instance.markFinished();
        }

        mMissionReward.grantCustomReward();

    }
    
    /// <summary>
    /// Gets the mission reward.
    /// </summary>
    /// <returns></returns>
    public GrMissionReward getMissionReward()
    {
        return (mMissionReward);
    }

    /// <summary>
    /// Sets the mission reward.
    /// </summary>
    /// <param name="reward">The reward.</param>
    public void setMissionReward(GrMissionReward reward)
    {
        mMissionReward = reward;
    }

    /// <summary>
    /// Calulates the reward for completed mission.
    /// </summary>
    public void calulateRewardForCompletedMission()
    {
        if (mMissionReward != null)
        {
            // The full reward is recalculated when any one of cash, gold or XP is zero.
            if (mMissionReward.CashReward == 0 ||
                mMissionReward.GoldReward == 0 ||
                mMissionReward.XPReward == 0)
            {
                calculateReward();
            }

            GrSettings key = Main.instance.settings;

            // The global weights scale the stored values in place, so every call scales them
            // again. The uint cast truncates; for example, 125 * 0.8 gives 100.
            mMissionReward.CashReward =
                (uint)(mMissionReward.CashReward * key.getFloat("GlobalWeightOfCashforCompletedMission").value);
            mMissionReward.XPReward =
                (uint)(mMissionReward.XPReward * key.getFloat("GlobalWeightOfXPforCompletedMission").value);
            mMissionReward.GoldReward =
                (uint)(mMissionReward.GoldReward * key.getFloat("GlobalWeightOfGoldforCompletedMission").value);
            mMissionReward.EnergyRequired =
                (uint)(mMissionReward.EnergyRequired * key.getFloat("GlobalWeightOfEnergyforCompletedMission").value);
        }
    }

    /// <summary>
    /// Calculates the reward.
    /// </summary>
    public void calculateReward()
    {
        uint energyRewardPerAnimal = 0;

        float animalsMaxHealth = 0;
        // The highest hit points across all known animals is the denominator of the difficulty
        // ratio.
        List<GrAnimalData> animals = GrAnimalFactory.instance.getAnimalDataList();
        for (int i = 0; i < animals.Count; i++)
        {
            if (animals[i].hitPoints > animalsMaxHealth)
            {
                animalsMaxHealth = animals[i].hitPoints;
            }
        }

        uint MinPlayerLevel = (uint)mMissionRuleProperties.ruleSet.minPlayerLevel;

        bool anyKill = rule.getAnyKill();
        float animalHealth = 0;
        uint animalCount = getTotalAnimalToKill();
        if (anyKill)
        {

            GrAnimalTables anyKillTable = rule.targetTable;
            GrAnimalTableEntity[] animalsFromTable = anyKillTable.getAnimalsDetail();
            float animalSum = 0;
            foreach (var animal in animalsFromTable)
            {
                GrAnimalData anyKillAnimal = GrAnimalFactory.instance.getAnimalData(animal.getAnimalName());
                energyRewardPerAnimal += anyKillAnimal.energyToKill;
                animalSum += (float)anyKillAnimal.hitPoints;
            }
            // Any-kill energy is the average per table entry times the kill count. For example,
            // entries costing 4 and 6 with a count of 3 give 10 * 3 / 2 = 15.
            energyRewardPerAnimal = (uint)((float)energyRewardPerAnimal * (float)animalCount / animalsFromTable.Length);
            animalHealth = animalSum / animalsFromTable.Length;
        }
        else
        {
            //Get Animal Count
            if (animalCount > 0)
            {

                List<GrMissionTarget> animalList = getTargetAnimals();
                float targetSum = 0;
                foreach (GrMissionTarget targetAnimal in animalList)
                {
                    GrAnimalData animal = GrAnimalFactory.instance.getAnimalData(targetAnimal.name);
                    energyRewardPerAnimal += (uint)(animal.energyToKill * targetAnimal.count);
                    // Health is summed per animal, so the average below is weighted by count. For
                    // example, 2 animals at 100 and 1 at 400 give 600 / 3 = 200.
                    targetSum += animal.hitPoints * targetAnimal.count;
                }
                animalHealth = (float)(targetSum / animalCount);
            }
            else
            {
                animalHealth = 0;
            }

        }//if anykill

        // Weighted average health over the highest hit points of any animal. For example, 200 /
        // 400 gives 0.5.
        float animalDifficultyRatio = animalHealth / animalsMaxHealth;
         
        if (mMissionRuleProperties.ruleSet.missionType == GrMissionManager.eMissionType.FreeHunt)
        {
            // FreeHunt contributes no per-animal energy.
            energyRewardPerAnimal = 0;
        }

        PlayerProfile player = Main.instance.playerProfile;
        int levelEnergyCapacity = 0;
        if (mMissionRuleProperties.ruleSet.missionType != GrMissionManager.eMissionType.RareHunt)
        {
            levelEnergyCapacity = player.energyManager.calculateCapacity(MinPlayerLevel);
        }

        // Energy floor as a percentage of the capacity at the mission's minimum level. For
        // example, a capacity of 50 at 20% gives 10. RareHunt missions leave the capacity at 0, so
        // they get no floor.
        uint canEnergyCost = (uint)(levelEnergyCapacity * mMissionRuleProperties.energyCostPercentage / 100.0f);

        // The larger of the per-animal energy and the capacity floor wins. A FreeHunt, zeroed
        // above, can still require energy through this floor.
        if (canEnergyCost > energyRewardPerAnimal)
        {
            energyRewardPerAnimal = canEnergyCost;
        }

        //Set Can Cost
        mMissionReward.EnergyRequired = energyRewardPerAnimal;
        

        // This is for XP , soft and Hard currencies
        GrSettings key = Main.instance.settings;

        // get precision constant for this mission, if mission is Hunt
        // there is difference in XP with perfect and non perfect kills of animal.
        GrMissionManager missionManager = player.missionManager;
        float precisionConstant = missionManager.getPrecisionDifficulty(mKillType);
        // The precision difficulty is linear in the precision constant: A + B * constant.
        float precisionDifficulty = key.getFloat("PrecisionConstA").value + (key.getFloat("PrecisionConstB").value*precisionConstant);
    
        // Mission difficulty for player levels . player level Vs player attributest and playstyle.
        // if mission is set for 7th level with difficulty of 4 but player is at 3rd level then there will be greater reward that player can get
        // also for level 3 players, the player will give harder fight for rewards.
        Vector2 animalDifficultyLevel = rule.getPenDifficultyRange();
        // Midpoint of the pen difficulty range. For example, a range of (2, 6) gives 4.
        float averageAnimalDifficulty = animalDifficultyLevel.x + (animalDifficultyLevel.y - animalDifficultyLevel.x) / 2;
        
        // new mission difficulty will depend on this factor and player level playstyle updating all thee time.
        float missionDifficulty = (mAnimalDifficulty + averageAnimalDifficulty) / 2;
        // The mission difficulty averages the rolled animal difficulty with the midpoint of the
        // rule's range.
        float levelDifficulty = key.getFloat("LevelDifficultyConstA").value + (key.getFloat("LevelDifficultyConstB").value * missionDifficulty);

        float animalDifficulty = key.getFloat("AnimalDifficultyConstA").value + (key.getFloat("AnimalDifficultyConstB").value * animalDifficultyRatio);
        // Count factor A + n + (n - 1) * B. For example, n = 3, A = 1 and B = 0.5 give 1 + 3 + 1 =
        // 5. This factor multiplies the summed difficulties.
        float animalCountReward = key.getFloat("AnimalCountConstA").value + (float)animalCount + ((float)animalCount - 1) * key.getFloat("AnimalCountConstB").value;

        float baseReward = (precisionDifficulty + levelDifficulty + animalDifficulty) * animalCountReward;

        // Adding 0.5 before the uint cast rounds non-negative values to the nearest integer. For
        // example, 12.6 becomes 13.
        mMissionReward.XPReward = (uint)(0.5f + (baseReward * mMissionRuleProperties.WeightOfXP * key.getFloat("GlobalWeightOfXP").value));
        mMissionReward.CashReward = (uint)(0.5f + (baseReward * mMissionRuleProperties.WeightOfSoftCurrency * key.getFloat("GlobalWeightOfCash").value));
        uint minSCReward = mMissionRuleProperties.softCurrencyReward;
        // Soft and hard currency never fall below the minimums set in the rule properties.
        if (mMissionReward.CashReward < minSCReward)
        {
            mMissionReward.CashReward = minSCReward;
        }

        float hardCurrencyReward = (baseReward * mMissionRuleProperties.WeightOfHardCurrency * key.getFloat("GlobalWeightOfGold").value);
        // A positive gold value below 0.5 is raised by 0.5 so the rounding below yields at least
        // 1. For example, 0.3 becomes 0.8, then 1.3, which truncates to 1. Zero stays zero.
        if ((hardCurrencyReward > 0) && (hardCurrencyReward < 0.5f))
        {
            hardCurrencyReward += 0.5f;
        }

        mMissionReward.GoldReward = (uint)(0.5f + hardCurrencyReward);
        uint minHCReward = mMissionRuleProperties.hardCurrencyReward;
        if (mMissionReward.GoldReward < minHCReward)
        {
            mMissionReward.GoldReward = minHCReward;
        }

        //Find Level Constant
        int levelXpCapacity = 0;
        if (mMissionRuleProperties.ruleSet.missionType != GrMissionManager.eMissionType.RareHunt)
        {
            levelXpCapacity = player.xpManager.calculateLevelXpTotal(MinPlayerLevel);
        }
        
        // XP floor as a percentage of the XP total at the minimum level. For example, 1000 at 5%
        // gives 50. RareHunt missions have a floor of 0.
        float targetReward = levelXpCapacity * (mMissionRuleProperties.PercentageOfXP / 100.0f);
        
        GrDebug.log(string.Format("Mission: {0}", getDebugText()));
        GrDebug.log(string.Format("Difficulty: precision={0} missiondiff={1} animalhealth={2} animalcount={3}", precisionConstant, missionDifficulty, animalDifficultyRatio, animalCount));
        GrDebug.log(string.Format("Basic Reward: {0} (precision={1} missiondiff={2} animalhealth={3} animalcountreward={4})", baseReward, precisionDifficulty, levelDifficulty, animalDifficulty, animalCountReward));
        GrDebug.log(string.Format("Gold Reward: {0} ({1}*{2}*{3}).", mMissionReward.GoldReward, baseReward, mMissionRuleProperties.WeightOfHardCurrency, key.getFloat("GlobalWeightOfGold").value));
        GrDebug.log(string.Format("Cash Reward: {0} ({1}*{2}*{3}).", mMissionReward.CashReward, baseReward, mMissionRuleProperties.WeightOfSoftCurrency, key.getFloat("GlobalWeightOfCash").value));

        mMissionReward.TrophyForRareHunt = ruleProperties.rareMissionTrophy;
        mMissionReward.customReward = ruleProperties.customReward;

        // The XP floor is applied last, after the gold and cash values have been logged, so it
        // never affects them.
        if (mMissionReward.XPReward < targetReward)
        {
            mMissionReward.XPReward = (uint)targetReward;
            GrDebug.log(string.Format("XP Reward %: {0} ({1}*{2}).", mMissionReward.XPReward, levelXpCapacity, mMissionRuleProperties.PercentageOfXP / 100.0f));
        }
        else
        {
            GrDebug.log(string.Format("XP Reward: {0} ({1}*{2}*{3}).", mMissionReward.XPReward, baseReward, mMissionRuleProperties.WeightOfXP, key.getFloat("GlobalWeightOfXP").value));
        }
    }

    /// <summary>
    /// Loads from XML.
    /// </summary>
    /// <param name="rootNode">The root node.</param>
    /// <param name="missionDataManager">The mission data manager.</param>
    /// <returns></returns>
    public bool loadFromXml(XmlNode rootNode, GrMissionDataManager missionDataManager)
    {
        // Find rule
        string ruleName = GrXml.getString(rootNode, "rule", null);
        // The saved rule path is resolved against the current rules. An unknown path drops the
        // mission instead of loading it partly.
        GrRuleProperties rule = missionDataManager.findRulePropFromPath(ruleName);
        if (rule == null)
        {
            GrDebug.warning(string.Format("Ignoring saved mission as cannot find rule path '{0}'.", ruleName));
            return false;
        }

        mMissionRuleProperties = rule;

        mMissionFinished = GrXml.getBool(rootNode, "finished", false);

        mCompletionCount = GrXml.getUint(rootNode, "completion_count", 0);

        string killTypeName = GrXml.getString(rootNode, "precision", null);
        // Precision is required. A missing or unrecognised name rejects the whole saved mission.
        if (killTypeName == null)
        {
            GrDebug.warning(string.Format("Ignoring saved mission precision is missing."));
            return false;
        }

        if (GrUtils.stringToEnum(killTypeName, out mKillType) == false)
        {
            GrDebug.warning(string.Format("Ignoring saved mission as it has invalid precision '{0}'.", killTypeName));
            return false;
        }

        mAnimalDifficulty = GrXml.getFloat(rootNode, "animal_difficulty", 0);

        bool AnyKill = mMissionRuleProperties.rule.getAnyKill();

        if (AnyKill)
        {
            mAnyTargetKillCount = GrXml.getUint(rootNode, "target_count", 0);
        }
        else
        {

            mTargetAnimalTable = new GrTargetAnimalTable();
            if (mTargetAnimalTable.loadFromXml(rootNode) == false)
            {
                return false;
            }
            
        }

        uint animalCount = getTotalAnimalToKill();
        // The duration is not saved. It is recomputed from the loaded target count.
        mMissionDuration = mMissionRuleProperties.rule.calculateDuration(animalCount);

        // The maximum count comes from the rule properties, not from the save.
        mMaxCount = mMissionRuleProperties.maximumInstanceCount;

        XmlNode firstSeenNode = rootNode["first_seen"];
        // Without this node the first-seen time stays at MinValue, which means the mission has
        // never been shown.
        if (firstSeenNode != null)
        {
            mFirstSeen = TimeRange.loadDateTimeFromXML(firstSeenNode.FirstChild);
        }

        mRollChance = GrXml.getFloat(rootNode, "roll_chance", 0.0f);        
        mPreviousRoll = GrXml.getBool(rootNode, "previous_roll", false);
        mRollLocked = GrXml.getBool(rootNode, "roll_locked", false);

        // The expiration time always comes from the current rule properties, not from the save.
        mExpirationTime = ruleProperties.rareHuntTimeSpan;

        //Rare hunt condition might not be found again if upgrading from older version
        if (ruleProperties.rareHuntConditionName != null && GrRareHuntConditionXMLReader.instance.getConditionData(ruleProperties.rareHuntConditionName) != null)
        {
            mRepeatDelay = GrRareHuntConditionXMLReader.instance.getConditionData(ruleProperties.rareHuntConditionName).repeatDelay;
        }

        return true;
    }

    /// <summary>
    /// Creates the XML node.
    /// </summary>
    /// <param name="doc">The doc.</param>
    /// <returns></returns>
    public XmlNode createXmlNode(XmlDocument doc)
    {
        bool AnyKill = mMissionRuleProperties.rule.getAnyKill();

        XmlNode rootNode = doc.CreateElement("mission");

        XmlNode ruleNameNode = doc.CreateElement("rule");
        // The path is written as "set|id|name". loadFromXml passes this value back to
        // findRulePropFromPath.
        ruleNameNode.InnerXml = rulePath;
        rootNode.AppendChild(ruleNameNode);

        XmlNode finishedNode = doc.CreateElement("finished");
        finishedNode.InnerXml = mMissionFinished.ToString();
        rootNode.AppendChild(finishedNode);

        XmlNode completionCount = doc.CreateElement("completion_count");
        completionCount.InnerXml = mCompletionCount.ToString();
        rootNode.AppendChild(completionCount);

        XmlNode killtypeNode = doc.CreateElement("precision");
        // Written as the enum name, which loadFromXml converts back with stringToEnum.
        killtypeNode.InnerXml = mKillType.ToString();
        rootNode.AppendChild(killtypeNode);

        XmlNode animalDifficultyNode = doc.CreateElement("animal_difficulty");
        animalDifficultyNode.InnerXml = mAnimalDifficulty.ToString();
        rootNode.AppendChild(animalDifficultyNode);

        if (AnyKill)
        {
            XmlNode animalCountNode = doc.CreateElement("target_count");
            animalCountNode.InnerXml = mAnyTargetKillCount.ToString();
            rootNode.AppendChild(animalCountNode);
        }
        else
        {
            XmlNode animalTable = mTargetAnimalTable.createXmlNode(doc);
            rootNode.AppendChild(animalTable);
        }

        XmlNode firstSeenNode = doc.CreateElement("first_seen");
        // Always written, even when the mission has never been shown and the value is still
        // MinValue.
        firstSeenNode.AppendChild(TimeRange.createDateTimeForXML(doc, mFirstSeen, null));
        rootNode.AppendChild(firstSeenNode);

        XmlNode rollChanceNode = doc.CreateElement("roll_chance");
        rollChanceNode.InnerXml = mRollChance.ToString();
        rootNode.AppendChild(rollChanceNode);

        XmlNode previousRollNode = doc.CreateElement("previous_roll");
        previousRollNode.InnerXml = mPreviousRoll.ToString();
        rootNode.AppendChild(previousRollNode);

        XmlNode rollLockedNode = doc.CreateElement("roll_locked");
        rollLockedNode.InnerXml = mRollLocked.ToString();
        rootNode.AppendChild(rollLockedNode);

        return (rootNode);
    }

    /// <summary>
    /// Restarts mission.
    /// </summary>
    public void restart()
    {
        mMissionFinished = false;
    }

    /// <summary>
    /// Roll the chance for a rare hunt mission to appear.
    /// </summary>
    /// <returns></returns>
    public bool roll()
    {
        if (expired == true)
        {
            GrDebug.log(string.Format("Mission {0}: Can't roll as mission expired.", rule.getRuleName()));
            return false;
        }

        // A locked roll keeps the previous result, so repeated calls give the same answer until
        // unlockRoll is called.
        if (mRollLocked == false)
        {
            float rolled = UnityEngine.Random.Range(0.0f, 1.0f);
            // Succeeds when the draw is at most the chance. For example, a chance of 0.05 passes
            // about one draw in twenty.
            mPreviousRoll = (rolled <= mRollChance);
            GrDebug.log(string.Format("Mission {0}: Roll chance {1}. Rolled {2}.", rule.getRuleName(), mRollChance, rolled));
        }
        else
        {
            GrDebug.log(string.Format("Mission {0}: Roll chance {1}. Roll is locked.", rule.getRuleName(), mRollChance));
        }

        // This setting forces a positive result, but an expired mission never reaches this line.
        bool forceRoll = Main.instance.settings.getBool("rare_mission_rolldice").value;

        return (mPreviousRoll || forceRoll);
    }

    /// <summary>
    /// Locks the temporarily generated mission's roll.
    /// </summary>
    public void lockRoll()
    {
        mRollLocked = true;
    }

    /// <summary>
    /// Unlocks the roll of a mission( this unlocks the roll of a rare mission)
    /// </summary>
    public void unlockRoll()
    {
        mRollLocked = false;
    }


    /// <summary>
    /// Gets the repeatable status of the mission.
    /// </summary>
    /// <returns></returns>
    public bool getRepeatable()
    {
        // A mission never shown measures from MinValue, so the elapsed time exceeds any delay and
        // this returns true.
        TimeSpan timeElapsed = DateTime.Now - mFirstSeen;

        if (timeElapsed > mRepeatDelay)
            return true;

        return false;
    }

    /// <summary>
    /// Gets the remaining time.
    /// </summary>
    /// <param name="shortFormat">if set to <c>true</c> [short format].</param>
    /// <returns></returns>
    public string getRemainingTime(bool shortFormat)
    {
        TimeSpan currentTime = (mFirstSeen + mExpirationTime) - DateTime.Now;

        string strSuffixText = GrUtils.getLocalizedString(
            shortFormat ? "core:pack_timer_short" : "core:pack_timer_long");

        // Days is unpadded, while hours, minutes and seconds use two digits. For example, 1 day
        // and 2 hours gives "1" and "02".
        strSuffixText = strSuffixText.Replace("[days]", currentTime.Days.ToString("0"));
        strSuffixText = strSuffixText.Replace("[hours]", currentTime.Hours.ToString("00"));
        strSuffixText = strSuffixText.Replace("[minutes]", currentTime.Minutes.ToString("00"));
        strSuffixText = strSuffixText.Replace("[seconds]", currentTime.Seconds.ToString("00"));

        return (strSuffixText);
    }
    /// <summary>
    /// Gets the remaining time in time Span Format.
    /// </summary>
    /// <returns></returns>
    public TimeSpan getRemainingTimeInTaimeSpanFormat()
    {
        TimeSpan currentTime = (mFirstSeen + mExpirationTime) - DateTime.Now;
        return currentTime;
    }

    /// <summary>
    /// Rares the hunt popup callback.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="identifier">The identifier.</param>
    /// <param name="extraInfo">The extra info.</param>
    private void rareHuntPopupCallback(PopupResponse response, string identifier, string extraInfo)
    {
        PopupBase.destroyAndNull(ref mRareHuntPopUp);
    }

    /// <summary>
    /// Adds to the chance to trigger a popup.
    /// </summary>
    /// <param name="chance">The chance.</param>
    public void addRollChance(float chance)
    {
        // The chance stays within 0 to 1. For example, 0.98 + 0.05 becomes 1.
        mRollChance = Mathf.Clamp01(mRollChance + chance);
    }

    /// <summary>
    /// Adds to the chance to trigger a popup.
    /// </summary>
    public void addRollChanceDefault()
    {
        GrSettingsFloat chanceIncrement = Main.instance.settings.getFloat("rare_hunt_roll_chance_increment");

        if (chanceIncrement != null)
            addRollChance(chanceIncrement.value);
        else
            addRollChance(0.05f);
    }

    /// <summary>
    /// Resets the chance to trigger a popup.
    /// </summary>
    public void resetRollChance()
    {
        GrSettingsFloat chanceIncrement = Main.instance.settings.getFloat("rare_hunt_initial_roll_chance");

        if (chanceIncrement != null)
            mRollChance = chanceIncrement.value;
        else
            mRollChance = 0;
    }

    /// <summary>
    /// Sets the mission as shown by popup.
    /// </summary>
    public void onPopupShown()
    {
        // Any previous popup is destroyed first, so at most one popup is held.
        PopupBase.destroyAndNull(ref mRareHuntPopUp);
        PopupRareHunt rareHunt = PopupRareHunt.create();
        mRareHuntPopUp = rareHunt;
        mRareHuntPopUp.setCallback(rareHuntPopupCallback, "", "");

        // Only the first display sets the time, so later displays do not restart expiry or the
        // repeat delay.
        if (mFirstSeen == DateTime.MinValue)
        {
            mFirstSeen = DateTime.Now;
        }

        rareHunt.setupRareHunt(this);
        rareHunt.spawnYes("");
    }

    /// <summary>
    /// Determines whether [is popup busy].
    /// </summary>
    /// <returns>
    ///   <c>true</c> if [is popup busy]; otherwise, <c>false</c>.
    /// </returns>
    public bool isPopupBusy()
    {
        return (mRareHuntPopUp != null);
    }

    /// <summary>
    /// Dismisses the rare hunt popup.
    /// </summary>
    public void dismissPopup()
    {
        PopupBase.destroyAndNull(ref mRareHuntPopUp);
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    public void update()
    {
        if (mRareHuntPopUp != null)
        {
            PopupRareHunt rh = mRareHuntPopUp as PopupRareHunt;
            if (rh != null)
            {
                rh.update();
            }
            
            var timeLeft = getRemainingTimeInTaimeSpanFormat();
            if (timeLeft.Seconds < 0)
            {
                PopupBase.destroyAndNull (ref mRareHuntPopUp);
            }
        }
    }

    /// <summary>
    /// Gets the rule properties.
    /// </summary>
    /// <value>
    /// The rule properties.
    /// </value>
    public GrRuleProperties ruleProperties
    {
        get { return (mMissionRuleProperties); }
    }

    /// <summary>
    /// Gets the mission rule.
    /// </summary>
    /// <value>
    /// The mission rule.
    /// </value>
    public GrMissionRule rule
    {
        get { return (mMissionRuleProperties.getMissionRule()); }
    }

    /// <summary>
    /// Gets the kill type.
    /// </summary>
    /// <value>
    /// The kill type.
    /// </value>
    public GrMissionManager.ePrecision precision
    {
        get { return (mKillType); }
    }

    /// <summary>
    /// Gets the animal difficulty.
    /// </summary>
    /// <value>
    /// The animal difficulty.
    /// </value>
    public float animalDifficulty
    {
        get { return (mAnimalDifficulty); }
    }

    /// <summary>
    /// Gets a value indicating whether [mission finished].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [mission finished]; otherwise, <c>false</c>.
    /// </value>
    public bool missionFinished
    {
        get
        {
            return (mMissionFinished);
        }
    }

    public uint MaxPossibleCount
    {
        get
        {
            return mMaxCount;
        }
        set
        {
            mMaxCount = value;
        }
    }


    public GrMissionManager.eMissionType missionType
    {
        get
        {
            return ruleProperties.ruleSet.missionType;
        }
    }

    public uint completionCount
    {
        get
        {
            return mCompletionCount;
        }
    }

    /// <summary>
    /// Gets the order id.
    /// </summary>
    /// <value>
    /// The order id.
    /// </value>
    public uint orderId
    {
        get
        {
            return mMissionRuleProperties.orderId;
        }
    }

    /// <summary>
    /// Gets the rule path.
    /// </summary>
    /// <value>
    /// The rule path.
    /// </value>
    public string rulePath
    {
        get
        {
            return string.Format("{0}|{1}|{2}", mMissionRuleProperties.ruleSet.id, 
                mMissionRuleProperties.id, mMissionRuleProperties.rule.getRuleName());
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is active.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is active; otherwise, <c>false</c>.
    /// </value>
    public bool active
    {
        get
        {
            // A mission never shown is inactive, even though it also never counts as expired.
            if (mFirstSeen == DateTime.MinValue)
            {
                return false;
            }

            return !expired;
        }
    }

    /// <summary>
    /// Determines whether this instance [can generate mission from same rare hunt condition].
    /// Condition: Repeat Delay has elapsed since this rare hunt was shown to the player.
    /// Current use is to prevent rare hunt occurring again if requirements are still fulfilled. 
    /// (e.g. It was the same animal type that had previously killed player)
    /// </summary>
    /// <returns>
    ///   <c>true</c> if this instance [can generate mission from same rare hunt condition]; otherwise, <c>false</c>.
    /// </returns>
    public bool canGenerateMissionFromSameRareHuntCondition()
    {
        // Unlike getRepeatable, a mission never shown cannot yet generate another one from the
        // same condition.
        if (mFirstSeen == DateTime.MinValue)
        {
            return false;
        }

        return (DateTime.Now >= mFirstSeen + mRepeatDelay);
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="GrMission"/> is expired.
    /// </summary>
    /// <value>
    ///   <c>true</c> if expired; otherwise, <c>false</c>.
    /// </value>
    public bool expired
    {
        get
        {
            // A mission never shown never expires. Expiry is measured from the first display.
            if (mFirstSeen == DateTime.MinValue)
            {
                return false;
            }

            return (DateTime.Now >= mFirstSeen + mExpirationTime);
        }
    }

    /// <summary>
    /// Gets the duration of mission to expire.
    /// </summary>
    public TimeSpan expirationTime
    {
        get { return mExpirationTime; }
        set { mExpirationTime = value; }
    }

    /// <summary>
    /// Gets the time to delay for starting another mission with the same rare hunt condition.
    /// </summary>
    public TimeSpan repeatDelay
    {
        get { return mRepeatDelay; }
        set { mRepeatDelay = value; }
    }

    /// <summary>
    /// Compare the two missions.
    /// </summary>
    /// <param name="mission1">Mission.</param>
    /// <param name="mission2">Mission.</param>
    /// <return>returns true if two mission are the same.</return>
    public static bool operator ==(GrMission mission1, GrMission mission2)
    {
        if (object.ReferenceEquals(mission1, mission2))
        {
            return true;
        }

        // Casting to object makes these null checks compare references instead of calling this
        // operator recursively.
        if (((object)mission1 == null) || ((object)mission2 == null))
        {
            return false;
        }

        // When either side has no target table, the missions match only if both lack one and share
        // precision and any-kill count.
        if ((mission1.mTargetAnimalTable == null) || (mission2.mTargetAnimalTable == null))
        {
            return (mission1.mTargetAnimalTable == null) && (mission2.mTargetAnimalTable == null) &&
                mission1.precision == mission2.precision &&
                mission1.mAnyTargetKillCount == mission2.mAnyTargetKillCount;
        }

        if(mission1.mTargetAnimalTable.list.Count != mission2.mTargetAnimalTable.list.Count)
        {
            return false;
        }
        bool isSame = true;
        for (int i = 0; i < mission1.mTargetAnimalTable.list.Count; i++)
        {
            // Targets are compared position by position, so the same animals in a different order
            // count as different missions.
            if(mission1.mTargetAnimalTable.list[i] != mission2.mTargetAnimalTable.list[i])
            {
                isSame = false;
            }
        }

        // The rule path is not compared, so missions from different rules with equal targets and
        // precision are equal.
        if (mission1.precision == mission2.precision &&
            mission1.mTargetAnimalTable.targetCount == mission2.mTargetAnimalTable.targetCount &&
            isSame)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Desides weather two mission are different.
    /// </summary>
    /// <param name="mission1">Mission.</param>
    /// <param name="mission2">Mission.</param>
    /// <return>returns true if two mission are diferent.</return>
    public static bool operator !=(GrMission mission1, GrMission mission2)
    {
        return !(mission1 == mission2);
    }

    private GrRuleProperties mMissionRuleProperties;					// root of the mission

    private DateTime mFirstSeen = DateTime.MinValue;					// date and time mission was first seen
    private TimeSpan mExpirationTime = TimeSpan.Zero;					// Time limit for mission (TimeSpan.Zero = is never expire)
    private TimeSpan mRepeatDelay = new TimeSpan(365, 0, 0, 0);			// Time span for same rare hunt condition not spawning without the underlying reason being resolved
    private float mRollChance = 0.05f;									// Chance of rare hunt to happen

    private bool mMissionFinished;										// Whether the mission is finished
    private GrMissionReward mMissionReward;                             // The Mission Rreward

    private GrTargetAnimalTable mTargetAnimalTable;						// Target Animal Table Generated by forumula

    private GrMissionManager.ePrecision mKillType;							// perfect, adequate, lucky

    private float mMissionDuration;
    private float mAnimalDifficulty;									// a measure of how difficult the animals are 

    private uint mAnyTargetKillCount;                                   // Count of animal to kill for Reward
    private uint mMaxCount;
    private uint mCompletionCount;
    private uint mCurrentLockOrderId;
    private bool mUnlockedConditionFullFilled;

    private bool mPreviousRoll;
    private bool mRollLocked;

    PopupBase mRareHuntPopUp;
} // GrMission
