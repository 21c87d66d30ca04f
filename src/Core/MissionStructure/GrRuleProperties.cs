/*
 * Holds the per-rule settings of one mission entry, read once from an XML node by loadFromXml and
 * then exposed through read-only getters. The node's name element selects a GrMissionRule from the
 * mission table reader's rule manager. Loading fails with a logged error when the name is missing
 * or unknown. The other elements fill instance counts, reward weights and amounts, order, replay,
 * equipment, trophy, custom reward and rare hunt settings, each with its own default when absent.
 */
using System;
using System.Xml;

public class GrRuleProperties
{
    private GrMissionData mMissionDataOwner;
    private GrMissionRule mMissionRule;
    private string mMapNameToDisplay;
    private string mEquipmentRequirement;
    private float mWeightOfRule;
	private float mSoftCurrencyWeight;
	private float mHardCurrencyWeight;
	private float mXPWeight;
	private float mXPPercentage;
    private float mEnergyCostPercentage;
    private uint mMinInstanceCount;
    private uint mMaxInstanceCount;
    private uint mMaxCompletionCount;
    private int mId;
    private uint mSoftCurrencyReward;
    private uint mHardCurrencyReward;
    private uint mOrderId;
    private bool mReplayMission;
    private TimeSpan mSpanTimeForRareHunt;
    private string mRareMissionTrophy;
    private GrMissionReward.eCustomReward mCustomReward;
    private string mRareHuntConditionName;

	/// <summary>
	/// Leaves the owner null, but loadFromXml reads the owner's id when it reports a missing name,
	/// so that path needs the two-argument constructor.
	/// </summary>
	public GrRuleProperties()
	{
    }

    public GrRuleProperties(GrMissionData missionData, 
                            int id)
	{
        mMissionDataOwner = missionData;
        mId = id;
	}
    
    /// <summary>
    /// Returns false before reading any other element when the rule cannot be resolved, which
    /// leaves those fields at their C# defaults of zero, null or false.
    /// </summary>
    public bool loadFromXml(XmlNode node)
    {
        string RuleName = GrXml.getString(node, "name", null);
        if (string.IsNullOrEmpty(RuleName))
        {
            GrDebug.error(String.Format("Rule name is missing for {0}.{1}", 
                                        mMissionDataOwner.id,
                                        mId));
            return false;
        }

        mMissionRule = GrSingleton<GrMissionTableReader>.instance.getRuleManager().getMissionRule(RuleName);
        if (mMissionRule == null)
        {
            GrDebug.error(String.Format("Rule name '{0}' not found.", RuleName));
            return false;
        }

        // map_name falls back to an empty string, not null, when the element is absent.
        mMapNameToDisplay = string.Empty;
        if (node["map_name"] != null)
        {
            mMapNameToDisplay = GrXml.getString(node, "map_name", null);
        }
        
        mMinInstanceCount = GrXml.getUint(node, "min_instances", 0);
        mMaxInstanceCount = GrXml.getUint(node, "max_instances", 0);
        mMaxCompletionCount = GrXml.getUint(node, "max_completion_count", 0);
        // Without order_id the order is int.MaxValue, which is 2147483647, and replay defaults to
        // true.
        mOrderId = GrXml.getUint(node, "order_id", int.MaxValue);
        mReplayMission = GrXml.getBool(node, "replay_mission", true);
        // Raises an inconsistent maximum to the minimum, so min 3 and max 2 become 3 and 3; a
        // maximum of 0 is left unchanged.
        if (mMaxInstanceCount < mMinInstanceCount && mMaxInstanceCount != 0)
        {
            mMaxInstanceCount = mMinInstanceCount;
        }
        mWeightOfRule = GrXml.getFloat(node, "weight", 0);
        mSoftCurrencyWeight = GrXml.getFloat(node, "softcurrency_weight", 0);
        mHardCurrencyWeight = GrXml.getFloat(node, "hardcurrency_weight", 0);
        mXPWeight = GrXml.getFloat(node, "xp_weight", 0);
        mXPPercentage = GrXml.getFloat(node, "xp_percentage", 0);
        mSoftCurrencyReward = GrXml.getUint(node, "softcurrency_reward", 0);
        mHardCurrencyReward = GrXml.getUint(node, "hardcurrency_reward", 0);
        mEnergyCostPercentage = GrXml.getFloat(node, "energy_cost_percentage", 0);
        // The equipment requirement defaults to empty, while trophy_reward and rarehunt_condition
        // stay null when absent.
        mEquipmentRequirement = GrXml.getString(node, "equip_req", string.Empty);
        mRareMissionTrophy = GrXml.getString(node, "trophy_reward", null);
        mRareHuntConditionName = GrXml.getString(node, "rarehunt_condition", null);

        // Without custom_reward, the default string None parses to eCustomReward.None.
        string temp = GrXml.getString(node, "custom_reward", GrMissionReward.eCustomReward.None.ToString());
        GrUtils.stringToEnum(temp, out mCustomReward);
        // Without time_span, the rare hunt span is a zero TimeSpan.
        XmlNode timeSapnNode = node["time_span"];
        if (timeSapnNode != null)
        {
            mSpanTimeForRareHunt = TimeRange.loadTimeSpanFromXML(timeSapnNode);
        }
        else
        {
            mSpanTimeForRareHunt = new TimeSpan(0);
        }
        return true;
    }
    public float getWeightOfRule()
    {
        return mWeightOfRule;
    }

    public GrMissionRule getMissionRule()
    {
        return mMissionRule;
    }
    public string getMapNameToDisplay()
    {
        return mMapNameToDisplay;
    }
    public string rareMissionTrophy
    {
        get
        {
            return mRareMissionTrophy;
        }
    }
    public GrMissionReward.eCustomReward customReward
    {
        get
        {
            return mCustomReward;
        }
    }
    public float WeightOfSoftCurrency
    {
        get
        {
            return mSoftCurrencyWeight;
        }
    }
    public float WeightOfHardCurrency
    {
        get
        {
            return mHardCurrencyWeight;
        }
    }
    public float WeightOfXP
    {
        get
        {
            return mXPWeight;
        }
    }
    public float PercentageOfXP
    {
        get
        {
            return mXPPercentage;
        }
    }
    /// <summary>
    /// Returns the same field as getMissionRule().
    /// </summary>
    public GrMissionRule rule
    {
        get { return mMissionRule; }
    }
    /// <summary>
    /// Returns the owning GrMissionData passed to the constructor, not a rule.
    /// </summary>
    public GrMissionData ruleSet
    {
        get { return mMissionDataOwner; }
    }
    public uint minimumInstanceCount
    {
        get { return mMinInstanceCount; }
    }
    public uint maximumInstanceCount
    {
        get { return mMaxInstanceCount; }
    }
    public int id
    {
        get { return mId; }
    }
    public uint softCurrencyReward
    {
        get { return mSoftCurrencyReward; }
    }
    public uint hardCurrencyReward
    {
        get { return mHardCurrencyReward; }
    }

    public float energyCostPercentage
    {
        get { return mEnergyCostPercentage; }
    }

    public string equipmentRequirement
    {
        get { return mEquipmentRequirement; }
    }
    
    public uint maxCompletionCount
    {
        get { return mMaxCompletionCount; }
    }

    public uint orderId
    {
        get { return mOrderId; }
    }

    public bool MissionReplay
    {
        get { return mReplayMission; }
    }

    public TimeSpan rareHuntTimeSpan
    {
        get { return mSpanTimeForRareHunt; }
    }

    public  string rareHuntConditionName
    {
        get { return mRareHuntConditionName; }
    }
};
