/*
 * Builds a store sale from an XML node: an item id, a percentage discount, an optional time_range
 * and an optional condition whose integer range comes from "range". The calculateNewPrice
 * overloads apply the percentage only when getValidityOfCondition passes, which checks player
 * statistics from the main profile against the range. Time validity is separate: valid reports
 * whether the parsed time range contains the current time, and calculateNewPrice does not consult
 * it, so callers check both.
 */
using System;
using System.Xml;

public class StoreSale
{
	// Constructors
	public StoreSale( XmlNode node )
	{
		setSaleFromXML( node );
	}

	~StoreSale()
	{
	}

	// Functions
	public void setSaleFromXML( XmlNode node )
	{
		// The range is reset to 0..0 first, so a sale without a condition, or a reparse that drops
		// one, counts as unconditional.
		mMaxValueForDiscountCondition = mMinValueForDiscountCondition = 0;
		// If several time_range children exist, the last one wins; with none, mTimeRange keeps its
		// previous value, null on a fresh object, which makes valid false.
		foreach( XmlNode subNode in node )
		{
			if ( subNode.Name == "time_range" )
			{
				mTimeRange = new TimeRange( subNode );
			}
		}
		
		mItemId				= GrXml.getString	( node, "id",			string.Empty );
		mDiscount			= GrXml.getUint		( node, "discount",		0 );
		
		// The text must match a DiscountCondition name; a missing attribute means "none".
		string discountConditionString = GrXml.getString( node, "condition", "none" );
		GrUtils.stringToEnum( discountConditionString, out mDiscountCondition );
		if ( this.mDiscountCondition != DiscountCondition.none )
		{
			// Load the range.
			GrXml.getIntRange( node, "range", out mMinValueForDiscountCondition, out mMaxValueForDiscountCondition );
		}

	}

	public float calculateNewPrice( float price )
	{
		if ( getValidityOfCondition() )
		{
			// Example: a discount of 20 on 4.99 gives 80 * 4.99 / 100 = 3.992.
			return (100.0f - mDiscount) * price / 100;
		}

		return price;
	}
	
	public uint calculateNewPrice( uint price )
	{
		if ( getValidityOfCondition() )
		{
			// Integer division truncates: a discount of 15 on 99 gives 85 * 99 / 100 = 8415 / 100
			// = 84.
			return (100 - mDiscount) * price / 100;
		}
		
		return price;
	}
	
	public int calculateNewPrice( int price )
	{
		if ( getValidityOfCondition() )
		{
			// Multiplying before dividing keeps precision: a discount of 30 on 10 gives 70 * 10 /
			// 100 = 7, where 10 / 100 first would give 0.
			return (int)(100 - mDiscount) * price / 100;
		}
		
		return price;
	}
	
	public bool getValidityOfCondition()
	{
		// No condition, or both bounds left at zero, makes the sale apply to everyone.
		if ( mDiscountCondition == DiscountCondition.none ||
		     ( mMinValueForDiscountCondition == 0 && mMaxValueForDiscountCondition == 0 ) )
		{
			return true;
		}
		
		if ( mDiscountCondition == DiscountCondition.hardcurrency_bought )
		{
			int totalHardCurrencyBoughtBeforeCurrentPurchase = Main.instance.playerProfile.playerStatistics.TotalHardCurrenyBought;
			
			// Both bounds are exclusive: a range of 10..50 accepts totals 11 through 49.
			if ( mMinValueForDiscountCondition < totalHardCurrencyBoughtBeforeCurrentPurchase &&
			     totalHardCurrencyBoughtBeforeCurrentPurchase < mMaxValueForDiscountCondition )
			{
				return true;
			}
		}
		
		if ( mDiscountCondition == DiscountCondition.gametime_played )
		{
			// Get the amount of game time played.
			TimeSpan playedGameTime = Main.instance.playerProfile.playerStatistics.TotalGameTime;
			// The range values are read as ticks of 100 nanoseconds, so 600000000 means one
			// minute.
			TimeSpan minTimeSpan	= new TimeSpan( mMinValueForDiscountCondition );
			TimeSpan maxTimeSpan	= new TimeSpan( mMaxValueForDiscountCondition );
			
			// A max of 0 leaves the range open above, so only the lower bound is tested.
			if ( minTimeSpan < playedGameTime && mMaxValueForDiscountCondition == 0 )
			{
				return true;
			}
			else if ( minTimeSpan < playedGameTime && playedGameTime < maxTimeSpan )
			{
				return true;
			}
		}
		
		return false;
	}
	
	// Attributes
	public bool valid
	{
		// False when no time_range was parsed or the current time lies outside it.
		get { return mTimeRange != null && mTimeRange.valid; }
	}
	
	public string itemId
	{
		get { return mItemId; }
	}

	public uint discount
	{
		get { return mDiscount; }
	}

	// Members
	private string		mItemId				= string.Empty;
	private TimeRange	mTimeRange			= null;
	private uint		mDiscount			= 0;
	
	// Discount conditions.
	private enum DiscountCondition
	{
		hardcurrency_bought,
		gametime_played,
		none
	}
	private DiscountCondition	mDiscountCondition = DiscountCondition.none;
	/// <summary>
	/// Both bounds are read only when a condition is set; otherwise they stay at 0.
	/// </summary>
	private int					mMinValueForDiscountCondition;
	private int					mMaxValueForDiscountCondition;
};
