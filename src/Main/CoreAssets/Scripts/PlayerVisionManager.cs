/*
 * Tracks the remaining time of a vision mode, X-ray or night, against a maximum taken from upgrade
 * data, and prices refills in hard currency from tiered cost lists. Two XML loaders fill the
 * upgrade table and the stampede and adventure cost arrays. init then picks an upgrade by id, sets
 * the maximum and fills the timer. Gameplay drains the timer through reduceTime. refill restores
 * it, counts the refill on the current mission and charges the tier cost, while autoRefill
 * restores it at no charge.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class PlayerVisionManager
{
    /// <summary>
    /// Remaining time. reduceTime floors it at 0, and every refill path resets it to mMaxTime.
    /// </summary>
    private float mCurrentTime;
    private float mMaxTime;
    private VisionUpgradeData mData;
    private Dictionary<string, VisionUpgradeData> mUpgradeDataDict;
    private uint[] mStampedeRefilCostData;
    private uint[] mAdventureRefilCostData;
    private eType mType;

    public PlayerVisionManager()
    {
        this.mMaxTime = 0f;
        this.mUpgradeDataDict = new Dictionary<string, VisionUpgradeData>();
    }

    ~PlayerVisionManager()
    {
    }

    public void onDataLoaded(object assetData, string assetPath)
    {
        TextAsset asset = assetData as TextAsset;
        GrXmlReader reader = new GrXmlReader(asset, assetPath);
        XmlDocument document = reader.getDoc();
        this.parseObjects(document["xml"]["data"]);
    }

    public void onRefillDataLoaded(object assetData, string assetPath)
    {
        TextAsset asset = assetData as TextAsset;
        GrXmlReader reader = new GrXmlReader(asset, assetPath);
        XmlDocument document = reader.getDoc();
        this.parseRefillObjects(document["xml"]["refills"]);
    }

    public void init(string upgrade, eType pType)
    {
        // TryGetValue writes straight into mData. An empty or unknown id leaves mData null, so
        // maxTime is 0 and currentVisionId returns null.
        if (!string.IsNullOrEmpty(upgrade) && this.mUpgradeDataDict.TryGetValue(upgrade, out this.mData))
        {
            this.setMaxTime(this.mData.time);
        }
        else
        {
            this.mData = null;
            this.setMaxTime(0f);
        }
        this.mType = pType;
        this.autoRefill();
    }

    public void setMaxTime(float value)
    {
        this.mMaxTime = value;
        this.mCurrentTime = this.mMaxTime;
    }

    public void reduceTime(float value)
    {
        this.mCurrentTime -= value;
        if (this.mCurrentTime < 0f)
        {
            this.mCurrentTime = 0f;
        }
    }

    public void refill()
    {
        GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
        uint num = 1;
        if (currentMission != null)
        {
            // The cost is read before xRayRefillCount is incremented, so a mission's first refill
            // uses the first tier. With costs 5, 10, 20 the refills cost 5, 10 and 20, then 20
            // again for each later one. Outside a mission the cost stays 1 and no refill is
            // counted.
            num = this.refillCost;
            currentMission.xRayRefillCount++;
        }
        this.mCurrentTime = this.mMaxTime;
        object[] args = new object[] { "EVENT_Xray_Refill", (int) num, 1 };
        Main.instance.flurry.logEvent(GrFlurry.eEvent.HardCurrencyTransaction, (string)args[0], (int)args[1], (int)args[2]);
        // A tier cost of 0 in the data skips the currency charge, though the transaction event
        // above is still logged.
        if (num > 0)
        {
            Main.instance.playerProfile.consumeHardCurrency(num, "Battery Refill", "DEBIT_IN_APP_PURCHASE");
        }
    }

    public void autoRefill()
    {
        this.mCurrentTime = this.mMaxTime;
    }

    private void parseObjects(XmlNode node)
    {
        for (XmlNode node1 = node.FirstChild; node1 != null; node1 = node1.NextSibling)
        {
            if (node1.Name == "upgrade")
            {
                VisionUpgradeData data = new VisionUpgradeData();
                data.time = GrXml.getFloat(node1, "time", 0f);
                data.id = GrXml.getString(node1, "id", string.Empty);
                // Dictionary.Add throws on a repeated key, so each upgrade id must be unique in
                // the data.
                this.mUpgradeDataDict.Add(data.id, data);
            }
        }
    }

    private void parseRefillObjects(XmlNode node)
    {
        for (XmlNode node1 = node.FirstChild; node1 != null; node1 = node1.NextSibling)
        {
            if (node1.Name == "stampede")
            {
                // If several stampede or adventure nodes appear, the last one parsed replaces the
                // earlier cost array.
                this.mStampedeRefilCostData = this.parseRefillCosts(node1);
            }
            else if (node1.Name == "adventure")
            {
                this.mAdventureRefilCostData = this.parseRefillCosts(node1);
            }
        }
    }

    private uint[] parseRefillCosts(XmlNode node)
    {
        List<uint> list = new List<uint>();
        for (XmlNode node1 = node.FirstChild; node1 != null; node1 = node1.NextSibling)
        {
            if (node1.Name == "refill")
            {
                // A refill node without a cost attribute costs 1. Document order becomes tier
                // order, which refillCost indexes by the mission's refill count.
                list.Add(GrXml.getUint(node1, "cost", 1));
            }
        }
        return list.ToArray();
    }

    public uint refillCost
    {
        get
        {
            GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
            uint num = 1;
            if (currentMission != null)
            {
                if (currentMission.missionType == GrMissionManager.eMissionType.Stampede)
                {
                    // The refill count is clamped to the last index, so once the tiers run out the
                    // final cost repeats.
                    num = this.mStampedeRefilCostData[Mathf.Clamp((int) currentMission.xRayRefillCount, 0, this.mStampedeRefilCostData.Length - 1)];
                }
                else
                {
                    num = this.mAdventureRefilCostData[Mathf.Clamp((int) currentMission.xRayRefillCount, 0, this.mAdventureRefilCostData.Length - 1)];
                }
            }
            return num;
        }
    }

    public float currentTime
    {
        get
        {
            return this.mCurrentTime;
        }
    }

    public float maxTime
    {
        get
        {
            return this.mMaxTime;
        }
    }

    public string currentVisionId
    {
        get
        {
            if (this.mData != null)
            {
                return this.mData.id;
            }
            return null;
        }
    }

    public eType type
    {
        get
        {
            return this.mType;
        }
    }

    public enum eType
    {
        XRay,
        Night
    }

    internal class VisionUpgradeData
    {
        internal string id;
        internal float time;
    }
}
