/*
 * Condition that defers to a TimeRange; a null range always passes.
 */
using UnityEngine;

public class StorePackConditionTimeRange : StorePackCondition
{
	#region Members
	public const string s_xmlTag = "time_range";
	
	private readonly TimeRange mTimeRange;
	#endregion

	#region Constructor
	public StorePackConditionTimeRange(TimeRange range)
	{
		mTimeRange = range;
	}
	#endregion // Constructor
	
	#region Public: General
	public override bool valid()
	{
		return mTimeRange == null || mTimeRange.valid;
	}
	public override string getType()
	{
		return s_xmlTag;
	}
	#endregion
}
