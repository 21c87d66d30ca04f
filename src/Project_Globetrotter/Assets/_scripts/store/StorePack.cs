/*
 * Wraps one store pack, combining its XML definition with the player's profile record for it. It
 * builds the pack's condition list, always with an expiration check first and optional inventory
 * and gun-rating checks. It works out when the pack ends and formats prices from the in-app
 * purchase catalogue. The constructor assigns both data objects before calling the setters,
 * because setXmlData already calls calculateEndDateTime, which reads mProfileData.
 * StorePackManager calls isValid, the time getters and pollPriceIapData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StorePack
{
	#region Members

	private List<StorePackCondition> mConditions;
	private StorePackXmlData mXmlData;
	private StorePackProfileData mProfileData;
	
	/// <summary>
	/// Starts at MaxValue so timeLeft stays positive until calculateEndDateTime sets a real end.
	/// </summary>
	private DateTime mEndDateTime = DateTime.MaxValue;
	private string mPriceString = "--";
	private string mOriginalPriceString = string.Empty;
	#endregion

	#region Constructor/Destructor
	public StorePack(StorePackXmlData xmlData, StorePackProfileData profileData)
	{
		mXmlData = xmlData;
		mProfileData = profileData;
		
		setXmlData(xmlData);
		setProfileData(profileData);
	}
	
	~StorePack()
	{
	}
	#endregion // Constructor
	
	#region Public: General
		#region Getters and Setters (Setters can be public or private)
	public string id
	{
		get { return mXmlData.id; }
	}
	
	public string purchaseId
	{
		// Falls back to the pack id when no separate purchase id is set; the purchase catalogue
		// and the manager's IAP lookups use this value.
		get { return string.IsNullOrEmpty(mXmlData.purchaseId) ? mXmlData.id : mXmlData.purchaseId; }
	}
	
	public string displayName
	{
		get { return GrUtils.getLocalizedString(mXmlData.displayName); }
	}

	public string title
	{
		get { return GrUtils.getLocalizedString(mXmlData.title); }
	}
	
	public List<string> items
	{
		get { return mXmlData.itemsFlattened; }
	}
	
	public uint discount
	{
		get { return mXmlData.discount; }
	}
	
	public string priceString
	{
		get { return mPriceString; }
	}
	
	public string oldPriceString
	{
		get { return mOriginalPriceString; }
	}
	
	private DateTime endDateTime
	{
		get { return mEndDateTime; }
	}
	
	/// <summary>
	/// Ticks of endDateTime minus the local current time; zero or below means expired.
	/// </summary>
	public long ticksLeft
	{
		get { return timeLeft.Ticks; }
	}
	
	public bool hasBeenDisplayed
	{
		get { return mProfileData.hasBeenDisplayed; }
	}
	
	private TimeSpan timeLeft
	{
		get { return endDateTime - DateTime.Now; }
	}
		#endregion // Getters and Setters

		#region Member Methods

	public void setXmlData(StorePackXmlData xmlData)
	{
		mXmlData = xmlData;
		recreateConditions();
		calculateEndDateTime();
	}

	public void setProfileData(StorePackProfileData profileData)
	{
		mProfileData = profileData;
		calculateEndDateTime();
	}

	public bool isValid(bool checkRepeatDelay)
	{
		// check if we should check for timed reoccurrence conditions like delay
		if(checkRepeatDelay &&  mProfileData.hasBeenDisplayed)
		{
			TimeRange range = new TimeRange();
			
			// Pushes the range's begin to the last display time plus repeatDelay; if the resulting
			// range is not valid, the pack is rejected before any condition is checked.
			range.takeGreaterBegin(mProfileData.lastDisplayed + mXmlData.repeatDelay);
			if(!range.valid)
				return false;
		}
		
		// check that all the conditions pass
		bool hasBeanDisplayed = mProfileData.hasBeenDisplayed;
		for(int i = 0; i < mConditions.Count; ++i)
		{
			StorePackCondition condition = mConditions[i];
			// Conditions marked checkTriggerOnly only gate the first display; once the pack has
			// been shown they are skipped. Any other failing condition rejects the pack, and the
			// expiration check, placed first, is reached first.
			if(condition.checkTriggerOnly && hasBeanDisplayed)
			{
			}
			else if(!condition.valid()) 
			{
				return false;
			}
		}
		
		return true;
	}

	public bool isExpired()
	{
		return (timeLeft.Ticks <= 0);
	}
	
	public void pollPriceIapData()
	{
		// Without network or billing support, both price strings show the localized offline text.
		if(Application.internetReachability == NetworkReachability.NotReachable || !AInAppPurchase.BillingSupported)
		{
			setOfflineStrings();
			return;
		}
		
		IapItem iapItem = GrIap.instance.find(purchaseId);
		if(iapItem != null)
		{
			mPriceString = iapItem.price;
			bool hasCents = mPriceString.Contains(".") || mPriceString.Contains(",");
			string decimalFormat = hasCents ? ".00" : string.Empty;
			
			mOriginalPriceString = iapItem.originalCurrencySymbol;
			// Rebuilds the pre-discount price from the discount percentage. With discount 25 the
			// factor is 0.75, so an original price of 7.5 gives 10, written as "10.00" when the
			// store price has cents. A discount of 100 or more adds no number and leaves just the
			// currency symbol.
			if(discount < 100)
			{
				float discountPercent = (100.0f - (float)discount) / 100.0f;
				mOriginalPriceString += (iapItem.originalPrice / discountPercent).ToString(decimalFormat);
			}
		}
		else
		{
			setOfflineStrings();
		}
	}

	public void calculateEndDateTime()
	{
		// The end is the earlier of the configured range end and first display plus
		// expirationLength. For example, a range ending in 30 days and a 3-day expiration shown
		// today makes the pack end in 3 days.
		mEndDateTime = mXmlData.timeRange.end;
		if(mProfileData.hasBeenDisplayed)
		{
			// get the earliest date
			DateTime expireDateTime = mProfileData.firstDisplayed + mXmlData.expirationLength;
			if(expireDateTime.CompareTo(mEndDateTime) < 0)
				mEndDateTime = expireDateTime;
		}
	}
	
	public void onPopupShown()
	{
		// The profile updates its display record first, so calculateEndDateTime then sees the pack
		// as displayed and can apply the expiration length.
		mProfileData.onPopupShown();
		calculateEndDateTime();
	}
	#endregion //Member Methods

	#region Getters

	[Flags]
	public enum TimeFormat
	{
		Long			= 1 << 0,
		Short			= 1 << 1,
		New				= 1 << 2,
	}
	
	public string getRemainingTime(TimeFormat timeFormat)
	{
		TimeSpan span = timeLeft;
		// With the New flag and more than 14 whole days left, the pack shows the "new" label
		// instead of a timer. For example, 15 days left shows the label, while 14 days shows the
		// timer.
		if((((int)timeFormat & (int)TimeFormat.New)) > 0 && span.Days > 14)
		{
			return GrUtils.getLocalizedString("store:label_new");
		}
		
		// The Short flag picks the short template, otherwise the long one. Days replace [days]
		// with no padding; hours, minutes and seconds are padded to two digits.
		string tokenizedString = GrUtils.getLocalizedString(((int)timeFormat & (int)TimeFormat.Short) > 0 ? ("core:pack_timer_short") : ("core:pack_timer_long"));
		tokenizedString = tokenizedString.Replace("[days]", span.Days.ToString("0"));
		tokenizedString = tokenizedString.Replace("[hours]", span.Hours.ToString("00"));
		tokenizedString = tokenizedString.Replace("[minutes]", span.Minutes.ToString("00"));
		tokenizedString = tokenizedString.Replace("[seconds]", span.Seconds.ToString("00"));
		
		return tokenizedString;
	}
	
	public string getItem(uint index, uint subIndex)
	{
		return mXmlData.getItem(index, subIndex);
	}

	public uint getItemCount(uint index)
	{
		return mXmlData.getItemCount(index);
	}

	public string getItemNameOverride(uint index)
	{
		return GrUtils.getLocalizedString(mXmlData.getItemNameOverride(index));
	}

	public string getItemStarText(uint index)
	{
		return GrUtils.getLocalizedString(mXmlData.getStarText(index));
	}
	#endregion // Getters
	
	public bool testCondition<T>() where T : class
	{
		// Finds the first condition of type T. The result is true when there is none, or when that
		// one is valid.
		StorePackCondition condition = mConditions.Find(delegate(StorePackCondition cond)
                { return cond as T != null; });
		
		return condition == null || condition.valid();
	}

		#endregion // Public: General
	
	#region Private: Helper functions
			private void recreateConditions()
			{
				// Works on the list taken from the XML data and inserts into it directly.
				mConditions = mXmlData.conditions;
				
				// insert the mandatory conditions
				mConditions.Insert(0, new StorePackConditionCheckExpiration(new StorePackConditionCheckExpiration.PollExpiration(isExpired)));

				if(mXmlData.checkInventory)
				{
					mConditions.Add(new StorePackConditionInventoryCheck(items));
				}
				
				if (mXmlData.checkGunRating)
				{
					// cache weapon (last weapon in the list)
					string weaponName = null;
					// The gun compared is the last entry in items that the gun factory recognizes.
					foreach (string item in items)
					{
						GrGunData grGun	= GrGunFactory.instance.getData( item );
						if (grGun != null)
							weaponName = item;
					}
					
					if (!string.IsNullOrEmpty(weaponName))
					{
						mConditions.Add(new StorePackConditionGunCompare( weaponName ));
					}
				}
			}

			/// <summary>
			/// Both the current and the old price show the same offline text.
			/// </summary>
			private void setOfflineStrings()
			{
				mPriceString = GrUtils.getLocalizedString("core:generic_offline");
				mOriginalPriceString = GrUtils.getLocalizedString("core:generic_offline");
			}
		#endregion // Private: Helper functions
}
