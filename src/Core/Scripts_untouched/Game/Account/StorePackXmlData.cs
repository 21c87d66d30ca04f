/*
 * Holds one store pack definition parsed from an XML element: ids and display text, a discount,
 * two flags, two time spans, grouped item ids, per-index name and star-text tags, and a list of
 * display conditions. The constructor runs setFromXML once. That method fills scalar fields by
 * element name and sends indexed elements through helpers that pad the lists up to the given
 * index. List and TimeRange accessors hand back copies, and the index getters return null or zero
 * for an index past the end instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class StorePackXmlData
{
	public StorePackXmlData(XmlNode node)
	{
		setFromXML(node);
	}
	
	~StorePackXmlData()
	{
	}
		
	///////////////////////////
	// CLASS PUBLIC FUNCTIONS
	///////////////////////////
	
	// return the item for the given indexes
	public string getItem(uint index, uint subIndex)
	{
		if (index < mItems.Count)
		{
			List<string> list = mItems[(int)index];
			if (list != null && list.Count > 0)
			{
				// Wraps the sub-index around the group. For example, a group of 3 items with
				// subIndex 7 gives 7 % 3 = 1, the second item. An empty group, which padding can
				// leave, gives null.
				subIndex %= (uint)list.Count;
				return mItems[(int)index][(int)subIndex];
			}
		}
		return null;
	}
	
	public uint getItemCount(uint index)
	{
		if (index < mItems.Count)
		{
			// Counts one group, and an index past the last group gives 0.
			return (uint)mItems[(int)index].Count;
		}
		return 0;
	}
	
	// returns the item name locTag for the given index
	public string getItemNameOverride(uint index)
	{
		if (index < mItemNameOverrides.Count)
		{
			// May return null for an index that padding filled but no element set.
			return mItemNameOverrides[(int)index];
		}
		return null;
	}

	// returns the star text locTag for the given index
	public string getStarText(uint index)
	{
		if (index < mStarText.Count)
		{
			return mStarText[(int)index];
		}
		return null;
	}
	
	///////////////////////////
	// INSPECTOR FUNCTIONS
	///////////////////////////
	
	public string id { get { return mId; } }
	public string purchaseId { get { return mPurchaseId; } }
	public string displayName { get { return mDisplayName; } }
	public string title { get { return mTitle; } }
	public uint discount { get { return mDiscount; } }
	public bool checkInventory { get { return mCheckInventory; } }
	public bool checkGunRating { get { return mCheckGunRating; } }
	public System.TimeSpan expirationLength { get { return mExpirationLength; } }
	public System.TimeSpan repeatDelay { get { return mRepeatDelay; } }
	/// <summary>
	/// Returns a clone, so callers cannot change the stored range.
	/// </summary>
	public TimeRange timeRange { get { return mTimeRange.clone(); } }
	
	public List<List<string>> items
	{
		get 
		{
			List<List<string>> items = new List<List<string>>();
			foreach (List<string> subItems in mItems)
			{
				// Copies each inner list as well, so changes to the result do not reach the stored
				// groups.
				items.Add(new List<string>(subItems));
			}				
			return items;
		}
	}
	
	public List<string> itemsFlattened
	{
		get 
		{
			List<string> items = new List<string>();
			// Concatenates groups in index order, keeping each group's item order.
			foreach (List<string> subItems in mItems)
			{
				foreach (string item in subItems)
				{
					items.Add(item);
				}
			}				
			return items;
		}
	}
	
	public List<string> itemNameOverrides { get { return new List<string>(mItemNameOverrides); } }
	
	public List<StorePackCondition> conditions
	{
		get
		{
			List<StorePackCondition> list = new List<StorePackCondition>();
			// Only the list is new, so callers share the condition objects themselves.
			foreach (StorePackCondition condition in mConditions)
			{
				list.Add(condition);
			}
			return list;
		}
	}

	///////////////////////////
	// CLASS PRIVATE FUNCTIONS
	///////////////////////////
	
	private void setFromXML(XmlNode node)
	{
		// Starts from fresh lists, while star text and the scalar defaults come from the field
		// initialisers.
		mItems = new List<List<string>>();
		mItemNameOverrides = new List<string>();
		mConditions = new List<StorePackCondition>();
			
		// Unrecognised elements are skipped. A repeated scalar element keeps the last value, while
		// items accumulate.
		foreach (XmlNode child in node)
		{
			switch (child.Name)
			{
				case "id":
				{
					mId = child.InnerXml;
					break;
				}
				case "purchase_id":
				{
					mPurchaseId = child.InnerXml;
					break;
				}
				case "display_name":
				{
					mDisplayName = child.InnerXml;
					break;
				}
				case "title":
				{
					mTitle = child.InnerXml;
					break;
				}
				case "discount":
				{
					// uint.Parse throws on empty, negative or non-numeric text, so such a value
					// aborts construction.
					mDiscount = uint.Parse(child.InnerXml);
					break;
				}
				case "item":
				{
					string item = child.InnerXml;
					// Empty item ids are dropped before their index is read.
					if (!string.IsNullOrEmpty(item))
					{
						uint index = uint.Parse( GrXml.getAttributeValueFromNode( child, "index", "0" ));
						addItemToList(index, item);
					}
					break;
				}
				case "item_name_override":
				{
					// Unlike items and star text, an empty override is still stored at its index.
					uint index = uint.Parse( GrXml.getAttributeValueFromNode( child, "index", "0" ));
					addItemNameOverrideToList(index, child.InnerXml);
					break;
				}
				case "star_text":
				{
					string locTag = child.InnerXml;
					if (!string.IsNullOrEmpty(locTag))
					{
						// Without an index attribute, star text goes to index 3.
						uint index = uint.Parse( GrXml.getAttributeValueFromNode( child, "index", "3" ));
						addItemStarTextToList(index, locTag);
					}
					break;
				}
				case "check_inventory":
				{
					mCheckInventory = bool.Parse(child.InnerXml);
					break;
				}
				case "check_gun_rating":
				{
					mCheckGunRating = bool.Parse(child.InnerXml);
					break;
				}
				case "repeat_delay":
				{
					mRepeatDelay = TimeRange.loadTimeSpanFromXML(child["time_span"]);
					break;
				}
				case "expiration_length":
				{
					mExpirationLength = TimeRange.loadTimeSpanFromXML(child["time_span"]);
					break;
				}
				case "condition":
				{
					parseCondition(child);
					break;
				}
			}
		}
	}

	private void parseCondition(XmlNode node)
	{
		StorePackCondition condition = null;
		XmlAttribute typeAttr = GrXml.getAttributeFromNode(node, "type");
		if (typeAttr != null)
		{
			switch (typeAttr.Value)
			{
				case "time_range":
				{
					// The range is also kept on the pack for the timeRange accessor. The condition
					// gets its own clone, so the two share no state.
					mTimeRange = new TimeRange(node["time_range"]);
					condition = new StorePackConditionTimeRange(mTimeRange.clone());
					break;
				}
				case "level":
				{
					condition = new StorePackConditionLevel(node);
					break;
				}
				case "mission_completed":
				{
					condition = new StorePackConditionMissionCompleted(node);
					break;
				}
				case "mission_just_completed":
				{
					condition = new StorePackConditionMissionJustCompleted(node);
					break;
				}
				case "mission_streak":
				{
					condition = new StorePackConditionMissionStreak(node);
					break;
				}
				case "return_after_days":
				{
					condition = new StorePackConditionReturnAfterDays(node);
					break;
				}
				case "player_data_uint":
				{
					condition = new StorePackConditionPlayerDataUint(node);
					break;
				}
			}
		}
		
		// A missing or unrecognised type attribute yields no condition, and the element is
		// skipped.
		if (condition != null)
		{
			// triggerOnly defaults to false when the attribute is absent.
			condition.checkTriggerOnly = bool.Parse( GrXml.getAttributeValueFromNode( node, "triggerOnly", "false" ) );
			mConditions.Add(condition);
		}
	}
	
	private void addItemToList(uint index, string itemId)
	{
		// Pads with empty groups until the index exists. For example, index 2 on an empty list
		// adds three groups and puts the item in the third.
		while (index >= mItems.Count)
		{
			mItems.Add(new List<string>());
		}
		mItems[(int)index].Add(itemId);
	}
	
	private void addItemNameOverrideToList(uint index, string itemNameLocTag)
	{
		// Pads with nulls so the index can be set directly, and a repeated index overwrites the
		// earlier value.
		while (index >= mItemNameOverrides.Count)
		{
			mItemNameOverrides.Add(null);
		}
		mItemNameOverrides[(int)index] = itemNameLocTag;
	}
	
	private void addItemStarTextToList(uint index, string locTag)
	{
		while (index >= mStarText.Count)
		{
			mStarText.Add(null);
		}
		mStarText[(int)index] = locTag;
	}
	
	///////////////////////////
	// INSTANCE DATA
	///////////////////////////
	
	private string mId;
	private string mPurchaseId;
	private string mDisplayName;
	private string mTitle;
	private uint mDiscount;
	private List<List<string>> mItems;
	private List<string> mItemNameOverrides;
	private List<string> mStarText = new List<string>();
	/// <summary>
	/// Both checks stay on unless the XML sets them.
	/// </summary>
	private bool mCheckInventory = true;
	private bool mCheckGunRating = true;
	/// <summary>
	/// 50 * 365 days ignores leap days, giving 18250 days in all.
	/// </summary>
	private TimeSpan mExpirationLength = new System.TimeSpan(50 * 365, 0, 0, 0); // 50 years
	private TimeSpan mRepeatDelay = new System.TimeSpan(0, 0, 0); // 0s
	private TimeRange mTimeRange = new TimeRange(); // default
	private List<StorePackCondition> mConditions;
};
