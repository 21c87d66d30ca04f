/*
 * Loads named rare hunt condition sets from an XML asset and decides whether a rare hunt may run
 * now. GrRareHuntConditionXMLReader.onDataLoaded walks the condition nodes under xml/conditions,
 * builds a GrRareHuntXMLData for each, and stores it by name so that getConditionData can look it
 * up. Each GrRareHuntXMLData parses its own node into a type, a repeat delay and a list of
 * GrRareHuntCondition objects. Each condition's valid() checks either a TimeRange or a weekday or
 * calendar-day match against the local clock.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class GrRareHuntConditionXMLReader : GrSingleton<GrRareHuntConditionXMLReader>
{
    /// <summary>
    /// Condition sets keyed by their name element; filled by onDataLoaded.
    /// </summary>
    private Dictionary<string, GrRareHuntXMLData> mDict;

	~GrRareHuntConditionXMLReader()
	{
	}

	public GrRareHuntConditionXMLReader()
	{
        mDict = new Dictionary<string, GrRareHuntXMLData>();
	}

    public void onDataLoaded(object assetData, string filePath)
    {
        TextAsset textAsset = assetData as TextAsset;

        GrXmlReader reader = new GrXmlReader(textAsset, filePath);
        if (reader == null)
        {
            return;
        }
 
        XmlDocument doc = reader.getDoc();
        XmlNode xmlNode = doc["xml"];
        if (xmlNode == null)
        {
            return;
        }

        XmlNode listRootNode = xmlNode["conditions"];
        if (listRootNode == null)
        {
            return;
        }
        // Only child elements named condition are read; when two share a name, the first one
        // loaded is kept.
        foreach (XmlNode node in listRootNode.ChildNodes)
        {
            if (node.Name == "condition")
            {
                GrRareHuntXMLData data = new GrRareHuntXMLData(node);
                if (mDict.ContainsKey(data.name) == false)
                {
                    mDict.Add(data.name, data);
                }
            }
        }

    }

    /// <summary>
    /// Returns null when no condition set has that name.
    /// </summary>
    public GrRareHuntXMLData getConditionData(string name)
    {
        GrRareHuntXMLData data = null;

        mDict.TryGetValue(name, out data);
        return data;
    }

    /// <summary>
    /// A rare hunt cannot start while the tutorial is active.
    /// </summary>
    public bool canInitiateRareHunt()
    {
        if (GrSingleton<GrTutorialManager>.instance.active)
        {
            return false;
        }
        return true;
    }

};

public class GrRareHuntCondition
{
	public GrRareHuntCondition()
	{
	}
    /// <summary>
    /// The base condition always passes; the subclasses override valid().
    /// </summary>
    public virtual bool valid()
    {
        return true;
    }
};

public class GrRareHuntConditionTimeRange : GrRareHuntCondition
{
    private readonly TimeRange mTimeRange;

    public GrRareHuntConditionTimeRange(TimeRange range)
    {
        mTimeRange = range;
    }

    public override bool valid()
    {
        // A missing range counts as always valid.
        return mTimeRange == null || mTimeRange.valid;
    }
};

public class GrRareHuntConditionOncePerTime : GrRareHuntCondition
{
    private int mMonth = 0;
    private int mDayOfMonth = 0;
    private int mDayOfWeek = 0;

    /// <summary>
    /// weekday is taken as 1 to 7 and shifted to System.DayOfWeek numbering: 1 becomes 0 (Sunday),
    /// 7 becomes 6 (Saturday), and 0 becomes -1, which never matches a weekday. The day is clamped
    /// by month, with February capped at 28, so 2,30 becomes February 28.
    /// </summary>
    public GrRareHuntConditionOncePerTime(int weekday, int mon, int dayOfMon)
    {
        mDayOfWeek = Mathf.Clamp(weekday, 0, 7) -1;
        mMonth = Mathf.Clamp(mon, 1, 12);
        if (mon == 1 || mon == 3 || mon == 5 || mon == 7 || mon == 8 || mon == 10 || mon == 12)
        {
            mDayOfMonth = Mathf.Clamp(dayOfMon, 1, 31);
        }
        else if (mon == 2)
        {
            mDayOfMonth = Mathf.Clamp(dayOfMon, 1, 28);
        }
        else
        {
            mDayOfMonth = Mathf.Clamp(dayOfMon, 1, 30);
        }
    }

    /// <summary>
    /// Passes when today is the stored day and month, or when today is the stored weekday. For
    /// example, 3,1,1 passes every Tuesday and also on January 1.
    /// </summary>
    public override bool valid()
    {
        System.DateTime now = System.DateTime.Now;
        if (mDayOfMonth == now.Day && mMonth == now.Month)
        {
            return true;
        }
        if (mDayOfWeek == (int)now.DayOfWeek)
        {
            return true;
        }
        return false;
    }
};

public class GrRareHuntXMLData
{
    public enum RareHuntConditionType
    {
        time_range,
        once_per_time,
        invalid
    };
    private string mName;
    private RareHuntConditionType mType = RareHuntConditionType.invalid;
    /// <summary>
    /// Defaults to 365 days. A repeat_delay element replaces it, and any once_per_time entry parsed
    /// after that sets it to one day.
    /// </summary>
    private System.TimeSpan mRepeatDelay = new System.TimeSpan(365, 0, 0, 0);
    private List<GrRareHuntCondition> mCondition;

    public GrRareHuntXMLData(XmlNode node)
    {
        setFromXML(node);
    }

    ~GrRareHuntXMLData()
    {
    }

    /// <summary>
    /// Elements are handled in document order, and parseCondition switches on mType, so the type
    /// element must come before once_per_time or time_ranges. Otherwise mType is still invalid and
    /// no conditions are added. Unknown element names are ignored.
    /// </summary>
    private void setFromXML(XmlNode node)
    {
        mCondition = new List<GrRareHuntCondition>();
        foreach (XmlNode n in node)
        {
            switch (n.Name)
            {
                case "name":
                    mName = n.InnerXml;
                    break;
                case "type":
                    GrUtils.stringToEnum(n.InnerXml, out mType);
                    break;
                case "repeat_delay":
                    mRepeatDelay = TimeRange.loadTimeSpanFromXML(n["time_span"]);
                    break;
                case "once_per_time":
                    parseCondition(n);
                    break;
                case "time_ranges":
                    parseCondition(n);
                    break;
            }
        }
    }

    private void parseCondition(XmlNode node)
    {
        XmlNode child = node.FirstChild;
        GrRareHuntConditionTimeRange cond;
        int weekday;
        int month;
        int day;

        while (child != null)
        {
            switch (mType)
            {
                case RareHuntConditionType.time_range:
                    {
                        TimeRange range = new TimeRange(child);
                        cond = new GrRareHuntConditionTimeRange(range);
                        mCondition.Add(cond);
                    }
                    break;
                case RareHuntConditionType.once_per_time:
                    {
                        // Each child holds a comma-separated weekday, month and day; missing
                        // trailing values default to month 1 and day 1, so "3" means weekday 3
                        // with month 1 and day 1. Split always yields at least one part, so every
                        // entry sets the repeat delay to one day, and int.Parse throws on a
                        // non-numeric part.
                        string[] array = child.InnerXml.Split(new char[]{','});
                        weekday = 0;
                        month = 1;
                        day = 1;
                        if (array.Length > 0)
                        {
                            weekday = int.Parse(array[0]);
                            mRepeatDelay = new System.TimeSpan(1, 0, 0, 0);
                        }
                        if (array.Length > 1)
                        {
                            month = int.Parse(array[1]);
                            mRepeatDelay = new System.TimeSpan(1, 0, 0, 0);
                        }
                        if (array.Length > 2)
                        {
                            day = int.Parse(array[2]);
                            mRepeatDelay = new System.TimeSpan(1, 0, 0, 0);
                        }
                        GrRareHuntConditionOncePerTime _onceCond = new GrRareHuntConditionOncePerTime(
                            weekday, month, day);
                        mCondition.Add(_onceCond);
                    }
                    break;
            }
            child = child.NextSibling;
        }
    }

    public string name
    {
        get
        {
            return mName;
        }
    }
    public RareHuntConditionType conditionType
    {
        get
        {
            return mType;
        }
    }
    public System.TimeSpan repeatDelay
    {
        get 
        {
            return mRepeatDelay;
        }
    }
    /// <summary>
    /// Returns the list object itself, not a copy.
    /// </summary>
    public List<GrRareHuntCondition> conditions
    {
        get
        {
            return mCondition;
        }
    }
};
