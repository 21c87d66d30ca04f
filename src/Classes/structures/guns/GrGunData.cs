/*
 * Parses one gun element of the weapon XML into read-only gun settings plus a table of named
 * upgrades. The constructor reads every field from the node's child elements once, derives the
 * time between bullets, and then fills the upgrade table from the upgrades child. Afterwards the
 * properties only return stored values, except DisplayName, which looks up localized text on each
 * read. Upgrades are found by name through getUpgrade, or getDefaultUpgrade returns the first one
 * the table enumerates.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

[System.Serializable]
public class GrGunData
{   
    public enum eGunType
    {
        None        = 0,
        Rifle       = 1,
        HandGun     = 2,
        ShotGun     = 3,
        Assault     = 4,
        Bow         = 5,
        BB          = 6,
        Knife       = 7,
        Count       = 8
    }

    public enum eFireType
    {
        SingleShot          = 0,
        SemiAutomatic       = 1,
        NormalBow           = 2,
        CrossBow            = 3,
        Count               = 4
    }

    private string mName;
    private string mObjectName;
    private string mDisplayName;
    private string mHudIcon;
    private string mBulletIcon;
    private int mLoadBulletCount;
    private bool mHasRecoilState    = false;
    private float mFireDelay     = 0f;
    private uint mEnergyPerShot  = 0;
    private float mZoomCap       = 32f;
    private float mTimePerShot   = 0f;
    private float mReloadTime    = 0f;
    private uint  mRating        = 0;
    private uint mBulletCountRatio  = 1;
    private uint mBulletsFiredPerSecond = 1;
    private string [] mFireSplash   = null;
    private string mDefaultScope = string.Empty;
    private eGunType mType = eGunType.None;
    private eFireType mFireType = eFireType.SingleShot;
    private Dictionary<string, GrGunUpgrade> mUpgradeDict;
    /// <summary>
    /// Seconds between bullets, worked out in the constructor from bulletsFiredPerSecond rather
    /// than read from XML.
    /// </summary>
    private float mShootBulletTimeGap;

    public GrGunData (XmlNode node)
    {
        // Elements read through the XmlNode indexer (name, gameobject, hudicon, bulleticon,
        // hasrecoil, bulletcount, type, upgrades) are required: a missing one gives null, and the
        // following InnerXml or member access throws NullReferenceException.
        mName = node["name"].InnerXml;
        mDisplayName = GrXml.getString(node, "display_name", string.Empty);
        mObjectName = node["gameobject"].InnerXml;
        mHudIcon = node["hudicon"].InnerXml;
        mBulletIcon = node["bulleticon"].InnerXml;
        // Recoil is on only for the exact integer 1; any other integer, such as 0 or 2, turns it
        // off, and non-numeric text makes int.Parse throw FormatException.
        mHasRecoilState = int.Parse(node["hasrecoil"].InnerXml) == 1;
        mLoadBulletCount = int.Parse(node["bulletcount"].InnerXml);
        mEnergyPerShot = GrXml.getUint(node, "energy_per_shot", 0);
        mZoomCap = GrXml.getFloat(node, "zoom_cap", 32f);
        mTimePerShot = GrXml.getFloat(node, "time_per_shot", 0f);
        mReloadTime = GrXml.getFloat(node, "reload_time", 0f);
        mRating = GrXml.getUint(node, "rating", 0);

        // When the element is absent mFireSplash stays null, so readers of fireSplash must handle
        // null. Comma-separated names become the array, e.g. "A,B" gives two entries, with any
        // spaces kept as part of each name.
        if (node["firesplash"] != null)
        {
            mFireSplash = GrXml.getString(node, "firesplash", "FireSplash_Rifle_1").Split(',');
        }

        mBulletCountRatio = GrXml.getUint(node, "bullet_count_ratio", 1);
        mBulletsFiredPerSecond = GrXml.getUint(node, "bullets_per_second", 1);
        // Float division: 4 bullets per second gives a 0.25 s gap, and 0 gives positive infinity
        // rather than an exception.
        mShootBulletTimeGap = 1.0f / (float)mBulletsFiredPerSecond;

        // Only fire_type below acts on the conversion's result; here mType holds whatever
        // stringToEnum writes to its out argument.
        GrUtils.stringToEnum(node["type"].InnerXml, out mType);
        
        if (node["fire_type"] != null)
        {
            // A fire_type that does not convert falls back to SingleShot, and a missing element
            // keeps the SingleShot initializer.
            if (!GrUtils.stringToEnum(node["fire_type"].InnerXml, out mFireType))
            {
                mFireType = eFireType.SingleShot;
            }
        }

        if (node["defaultscope"] != null)
        {
            mDefaultScope = node["defaultscope"].InnerXml;
        }

        if (node["firedelay"] != null)
        {
            // Invariant culture makes "0.5" parse as one half whatever the device locale.
            mFireDelay = float.Parse(node["firedelay"].InnerXml, CultureInfo.InvariantCulture);
        }
        // The table must exist before populateUpgrades, which writes into it.
        mUpgradeDict = new Dictionary<string, GrGunUpgrade>();
        populateUpgrades(node["upgrades"]);
    }

    public uint bulletCountRatio
    {
        get { return mBulletCountRatio; }
    }
    
    public string name
    {
        get { return mName; }
    }
    
    public string gameObjectName
    {
        get { return mObjectName; }
    }

    public bool hasRecoilState
    {
        get { return mHasRecoilState; }
    }

    public int bulletCount
    {
        get { return mLoadBulletCount; }
    }

    public uint bulletsFiredPerSecond
    {
        get { return mBulletsFiredPerSecond; }
    }

    public uint energyPerShot
    {
        get { return mEnergyPerShot; }
    }

    public uint rating
    {
        get { return mRating; }
    }

    public float fireDelay
    {
        get { return mFireDelay; }
    }

    public string hudIcon
    {
        get { return mHudIcon; }
    }

    public string bulletIcon
    {
        get { return mBulletIcon; }
    }

    public string[] fireSplash
    {
        get { return mFireSplash; }
    }    

    public string defaultScope
    {
        get { return mDefaultScope; }
    }

    public float zoomCap
    {
        get { return mZoomCap; }
    }
    
    public float timePerShot
    {
        get { return mTimePerShot; }
    }
    
    public float reloadTime
    {
        get { return mReloadTime; }
    }

    public eGunType type
    {
        get { return mType; }
    }
    
    public eFireType fireType
    {
        get { return mFireType; }
    }  

    public float shootBulletTimeGap
    {
        get { return mShootBulletTimeGap; }
    }

    public string DisplayName
    {
        get {return GrUtils.getLocalizedString(mDisplayName);}
    }

    /// <summary>
    /// TryGetValue turns an unknown name into a null result instead of an exception; a null name
    /// still throws ArgumentNullException.
    /// </summary>
    public GrGunUpgrade getUpgrade (string name)
    {
        GrGunUpgrade gunUpgrade;
        if (!mUpgradeDict.TryGetValue(name, out gunUpgrade))
        {
            return null;
        }
        return gunUpgrade;
    }

    /// <summary>
    /// Returns the first value the dictionary enumerates, or null when the gun has no upgrades.
    /// </summary>
    public GrGunUpgrade getDefaultUpgrade ()
    {
        if(mUpgradeDict.Values.Count > 0)
            return mUpgradeDict.Values.ElementAt(0);
        else
            return null;
    }
    
    /// <summary>
    /// Only children named upgrade are parsed, so comments and other elements are skipped. A
    /// repeated upgrade name replaces the earlier entry through the indexer rather than throwing as
    /// Add would. node must not be null, because FirstChild is read without a check.
    /// </summary>
    public void populateUpgrades (XmlNode node)
    {
        for (XmlNode entry = node.FirstChild; entry != null; entry = entry.NextSibling)
        {
            if ((entry).Name == "upgrade")
            {
                GrGunUpgrade gunUpgrade = new GrGunUpgrade(entry);
                mUpgradeDict[gunUpgrade.name] = gunUpgrade;
            }
        }
    }    
}
