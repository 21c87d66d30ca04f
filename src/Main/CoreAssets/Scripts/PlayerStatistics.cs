/*
 * Holds a player's play statistics as private fields: time played, accuracy, sessions, hard
 * currency bought, energy spent, distance, precision shots and kills. Most of them are exposed
 * through get/set properties, and createPlayerStatisticsNode builds the "player_statistics" XML
 * element used to save them. Values are only held here; anything that sets a property replaces the
 * stored figure directly.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class PlayerStatistics
{
    private TimeSpan mAverageTimePerDay;
    private TimeSpan mAverageTimePerGame;
    private TimeSpan mTotalGameTime;
    private int mTotalNumberOfDays;
    private float mAverageAccuracy;
    /// <summary>
    /// A DateTime field, so it holds DateTime.MinValue until assigned; no property exposes it.
    /// </summary>
    private DateTime mSessionStartTime;
    private TimeSpan mTotalSessionTime;
    private int mTotalSession;
    private int mTotalShotsFiredPerGame;
    private int mTotalAnimalKilledPerGame;
    private int mTotalHardCurrencyBoughtPerGame;
    private int mTotalHardCurrencyBought;
    private float mAveargeHardCurrencyBoughtPerGame;
    private float mAveargeHardCurrencyBoughtPerDay;
    private int mTotalEnergySpendPerGame;
    private int mTotalEnergySpend;
    private float mEnergySpendPerSession;
    private float mEnergySpendPerDay;
    private float mTotalDistTravelled;
    private float mTotalDistTravelledPerGame;
    private float mAverageDistTravelledPerDay;
    private float mAverageDistTravelledPerSession;
    private GrMissionManager.ePrecision mFavouritePrecisionShot;
    private int mFavouritePrecisionCount;
    /// <summary>
    /// Shot totals keyed by precision kind. Neither this dictionary nor mTotalKills is created by
    /// the constructor, so both stay null until assigned.
    /// </summary>
    private Dictionary<GrMissionManager.ePrecision, int> mTotalPrecisionShots;
    private Dictionary<string, int> mTotalKills;
    /// <summary>
    /// Starts as an empty string, so FavouriteWeapon reads as empty rather than null before any
    /// assignment.
    /// </summary>
    private string mFavouriteWeapon = string.Empty;
    private int mTotalKillsWithFavouriteWeapon;

    public PlayerStatistics()
    {
    }

    public void addEvents()
    {
    }

    public void addShotsFired(int count)
    {
    }

    public void addTotalNumberOfSession(int count, bool daychange)
    {
    }

    public void setSessionStartTime(int count)
    {
    }

    public void addDistTravelled(float dist)
    {
    }

    public void addHardCurrencyBought(int hardCurrency)
    {
    }

    public void addTotalEnergySpend(int energy)
    {
    }

    public void calculateAverageTime(bool dayChange)
    {
    }

    public void calculateAccuracy()
    {
    }

    public void calculatePrecisionShot(GrAnimal animal)
    {
    }

    public void calculateAverageHardCurrenyBought(bool daychange)
    {
    }

    public void calculateAverageEnergyConsumed(bool daychange)
    {
    }

    public void calculateAverageDistTravelled(bool daychange)
    {
    }

    public void loadPlayerStatistics(XmlDocument xmlDoc)
    {
    }

    /// <summary>
    /// CreateElement makes a node owned by doc but does not attach it to the document. The caller
    /// must append the returned element, which has no children or attributes, where it belongs.
    /// </summary>
    public XmlNode createPlayerStatisticsNode(XmlDocument doc)
    {
        XmlNode newChild = doc.CreateElement("player_statistics");
        return newChild;
    }

    /// <summary>
    /// Each property below is a plain get/set over one private field with no validation, so any
    /// value, including a negative one, is stored as given.
    /// </summary>
    public TimeSpan AverageTimePerDay
    {
        get
        {
            return this.mAverageTimePerDay;
        }
        set
        {
            this.mAverageTimePerDay = value;
        }
    }

    public TimeSpan AverageTimePerGame
    {
        get
        {
            return this.mAverageTimePerGame;
        }
        set
        {
            this.mAverageTimePerGame = value;
        }
    }

    public float AverageAccuracy
    {
        get
        {
            return this.mAverageAccuracy;
        }
        set
        {
            this.mAverageAccuracy = value;
        }
    }

    /// <summary>
    /// Exposes the all-time mTotalEnergySpend; the per-game counter mTotalEnergySpendPerGame has no
    /// property.
    /// </summary>
    public int TotalEnergyConsumed
    {
        get
        {
            return this.mTotalEnergySpend;
        }
        set
        {
            this.mTotalEnergySpend = value;
        }
    }

    /// <summary>
    /// Reads and writes mEnergySpendPerSession, so the per-game and per-session energy figures are
    /// one stored value.
    /// </summary>
    public float AverageEnergyConsumedPerGame
    {
        get
        {
            return this.mEnergySpendPerSession;
        }
        set
        {
            this.mEnergySpendPerSession = value;
        }
    }

    public float AverageEnergyConsumedPerDay
    {
        get
        {
            return this.mEnergySpendPerDay;
        }
        set
        {
            this.mEnergySpendPerDay = value;
        }
    }

    /// <summary>
    /// Exposes the all-time mTotalHardCurrencyBought; the per-game counter
    /// mTotalHardCurrencyBoughtPerGame has no property.
    /// </summary>
    public int TotalHardCurrenyBought
    {
        get
        {
            return this.mTotalHardCurrencyBought;
        }
        set
        {
            this.mTotalHardCurrencyBought = value;
        }
    }

    public float AverageHardCurrecnyBoughtPerGame
    {
        get
        {
            return this.mAveargeHardCurrencyBoughtPerGame;
        }
        set
        {
            this.mAveargeHardCurrencyBoughtPerGame = value;
        }
    }

    public float AverageHardCurrecnyBoughtPerDay
    {
        get
        {
            return this.mAveargeHardCurrencyBoughtPerDay;
        }
        set
        {
            this.mAveargeHardCurrencyBoughtPerDay = value;
        }
    }

    public int TotalNumberOfDays
    {
        get
        {
            return this.mTotalNumberOfDays;
        }
        set
        {
            this.mTotalNumberOfDays = value;
        }
    }

    /// <summary>
    /// FavouritePrecision and FavouritePrecisionCount are set independently. Nothing here keeps the
    /// count in step with the shot kind or with mTotalPrecisionShots.
    /// </summary>
    public GrMissionManager.ePrecision FavouritePrecision
    {
        get
        {
            return this.mFavouritePrecisionShot;
        }
        set
        {
            this.mFavouritePrecisionShot = value;
        }
    }

    public int FavouritePrecisionCount
    {
        get
        {
            return this.mFavouritePrecisionCount;
        }
        set
        {
            this.mFavouritePrecisionCount = value;
        }
    }

    /// <summary>
    /// Returns the overall total; mTotalDistTravelledPerGame has no property.
    /// </summary>
    public float TotalDistTravelled
    {
        get
        {
            return this.mTotalDistTravelled;
        }
        set
        {
            this.mTotalDistTravelled = value;
        }
    }

    public float AverageDistCoveredPerDay
    {
        get
        {
            return this.mAverageDistTravelledPerDay;
        }
        set
        {
            this.mAverageDistTravelledPerDay = value;
        }
    }

    public float AverageDistCoveredPerSession
    {
        get
        {
            return this.mAverageDistTravelledPerSession;
        }
        set
        {
            this.mAverageDistTravelledPerSession = value;
        }
    }

    /// <summary>
    /// FavouriteWeapon and TotalKillUsingFavWeapon are also independent, and nothing here ties them
    /// to the counts in mTotalKills.
    /// </summary>
    public string FavouriteWeapon
    {
        get
        {
            return this.mFavouriteWeapon;
        }
        set
        {
            this.mFavouriteWeapon = value;
        }
    }

    public int TotalKillUsingFavWeapon
    {
        get
        {
            return this.mTotalKillsWithFavouriteWeapon;
        }
        set
        {
            this.mTotalKillsWithFavouriteWeapon = value;
        }
    }

    /// <summary>
    /// A TimeSpan, so it reads as zero duration until set.
    /// </summary>
    public TimeSpan TotalGameTime
    {
        get
        {
            return this.mTotalGameTime;
        }
        set
        {
            this.mTotalGameTime = value;
        }
    }

    private void setInnerXml(XmlNode node, string str)
    {
    }
}
