/*
 * Read-only description of one consumable item, built from a single XML node. The type is parsed
 * into eType, falling back to Invalid when it is not recognized. The display name passes through
 * localization, value defaults to 0, and time is read only when a time element exists, otherwise
 * staying 0.
 */
using System;
using System.Xml;

public class GrConsumableData 
{
    public enum eType
    {
        Invalid,
        SteadyAim,
        DamageBoost,
        ScentBlocker,
        SpeedLoader,
        SportsDrink,
        MatingCall,
        Knife,
        count
    };

    private String mName;
    private String mDisplayName;
    private eType mType;
    private float mValue;
    private String mIcon;
    private uint mTime;

    /// <summary>
    /// The name, display_name, icon and type elements are read directly, without any check that
    /// they exist.
    /// </summary>
    public GrConsumableData(XmlNode node)
    {   // Node is a leaf node, minimal error checking here.
        if (false == GrUtils.stringToEnum<eType>(node["type"].InnerXml, out mType))
        {
            mType = eType.Invalid;
        }
        mName = node["name"].InnerXml;
        mDisplayName = GrUtils.getLocalizedString(node["display_name"].InnerXml);
        mIcon = node["icon"].InnerXml;
        mValue = GrXml.getFloat(node, "value", 0.0f);
        if (node["time"] != null)
        {
            mTime = GrXml.getUint(node, "time", 0);
        }
    }

    public String name
    {
        get
        {
            return (mName);
        }
    }

    public String displayName
    {
        get
        {
            return (mDisplayName);
        }
    }

    public String icon
    {
        get
        {
            return (mIcon);
        }
    }

    public float value
    {
        get
        {
            return (mValue);
        }
    }

    public uint time
    {
        get
        {
            return (mTime);
        }
    }

    public eType type
    {
        get
        {
            return (mType);
        }
    }
}
