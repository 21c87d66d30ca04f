/*
 * Trophy describes a trophy definition: its name, the localization key for its title, its type, an
 * optional challenge name, and an ordered list of stage asset names whose count is the stage
 * count. TrophyInstance holds the player's saved progress for one trophy: a status number,
 * finished-time text and a completion count. markFinished stamps the current date only when no
 * finished time is recorded yet.
 */
using System.Collections.Generic;

public class Trophy
{
    public enum eType
    {
        Invalid,

        Challenge,
        RareAnimal,
    }

    private string mName;
    private string mDisplayTitle;
    private string mChallengeName;
    private List<string> mAssets;
    private eType mType;

    public Trophy(string name)
    {
        mType = eType.Invalid;
        mName = name;
        mAssets = new List<string>();
    }

    public void setDisplayTitle(string title)
    {
        mDisplayTitle = title;
    }

    public void setType(eType type)
    {
        mType = type;
    }

    public void setChallengeName(string challengeName)
    {
        mChallengeName = challengeName;
    }

    /// <summary>
    /// The index must be between 0 and stageCount - 1; the list throws ArgumentOutOfRangeException
    /// otherwise.
    /// </summary>
    public string getAsset(int which)
    {
        return mAssets[which];
    }

    public void addAsset(string asset)
    {
        mAssets.Add(asset);
    }

    public string name
    {
        get { return mName; }
    }

    public string displayTitle
    {
        // The stored key is localized again on every read.
        get { return GrUtils.getLocalizedString(mDisplayTitle); }
    }

    public eType type
    {
        get { return mType; }
    }

    public uint stageCount
    {
        get { return (uint)mAssets.Count; }
    }
}

//Instance of profile data
public class TrophyInstance
{
    public TrophyInstance(string name, uint status, string finishedTime, uint completeCount)
    {
        mName = name;
        mStatus = status;
        mFinishedTime = finishedTime;
        mCompleteCount = completeCount;
    }

    public void markFinished()
    {
        // Only the first finish is stamped. setFinishedTime can still overwrite the value.
        if (string.IsNullOrEmpty(mFinishedTime))
        {
            mFinishedTime = NUF.GetFormattedDateMedium(System.DateTime.Now);
        }
    }

    public void setStatus(uint status)
    {
        mStatus = status;
    }

    public void setFinishedTime(string description)
    {
        mFinishedTime = description;
    }

    public void incrementCompleteCount()
    {
        mCompleteCount++;
    }

    public string name
    {
        get { return mName; }
    }

    public uint status
    {
        get { return mStatus; }
    }

    public string finishedTime
    {
        get { return mFinishedTime; }
    }

    public uint completeCount
    {
        get { return mCompleteCount; }
    }

    private string mName;
    private uint mStatus;
    private uint mCompleteCount;
    private string mFinishedTime = string.Empty;
}
