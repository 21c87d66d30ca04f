/*
 * Holds one item goal of a consumable merit: the item name, a target read from XML and a running
 * count, with text helpers for display.
 */
using System.Xml;

public class GrConsumablEntity
{
	//Member variables
	private int mTargetCount;
	private int mCurrentCount;
	private string mConsumeItemName;
	private string mDisplayName;

	// Constructor.
	public GrConsumablEntity()
	{
		mTargetCount = 0;
		mCurrentCount = 0;
        mConsumeItemName = string.Empty;
		mDisplayName = string.Empty;
	}

    public void createEntity(XmlNode node)
	{
        // A missing or unparsable target_count leaves the target at 0, which the merit treats as
        // already met.
        int.TryParse(node["target_count"].InnerXml, out mTargetCount);
        mConsumeItemName = node["item_name"].InnerXml;
        mDisplayName = node["display_name"].InnerXml;
	}

	public int TargetCount
	{
		get { return mTargetCount; }
		set { mTargetCount = value; }	
	}

	public int CurrentCount
	{
		get { return mCurrentCount; }
		set { mCurrentCount = value; }	
	}

	public string ItemName
	{
		get { return mConsumeItemName; }
		set { mConsumeItemName = value;	}
	}

	public string ItemDisplayName
	{
		// Localization happens on read, so the field keeps the raw tag, and getInfo uses that raw
		// value.
		get { return GrUtils.getLocalizedString(mDisplayName); }
		set { mDisplayName = value;	}
	}	

	public void resetConsumableEntity()
	{
		mCurrentCount = 0;
	}

	public string getInfo()
    {
        string outputString = string.Empty;
        outputString += mTargetCount.ToString() + " " + mDisplayName;
		return outputString;
	}
    
    public string getTargetRemainingInfo()
    {
        string outputString = string.Empty;
        string genericItem = string.Empty;
        // The any entry drops the item name; target 5 with count 2 gives 3 followed by the display
        // tag, or just 3 and a space for any.
        if (mConsumeItemName.ToLower() != "any")
        {
            genericItem = mDisplayName;
        }
        outputString += (mTargetCount - mCurrentCount).ToString() + " " + genericItem;
        return outputString;
    }
}
