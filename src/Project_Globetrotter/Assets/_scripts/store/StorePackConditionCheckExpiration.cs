/*
 * Condition that passes while the callback reports not expired. StorePack passes its own isExpired
 * and always places this check first.
 */
using UnityEngine;

public class StorePackConditionCheckExpiration : StorePackCondition
{
	#region Members
	public const string s_xmlTag = "check_expire";
	
	public delegate bool PollExpiration();
	
	private readonly PollExpiration mCB;
	#endregion

	#region Constructor
	public StorePackConditionCheckExpiration(PollExpiration cb)
	{
		mCB = cb;
	}
	#endregion // Constructor
	
	#region Public: General
	public override bool valid()
	{
		// Without a callback the condition always passes.
		return mCB != null ? !mCB() : true;
	}
	
	public override string getType()
	{
		return s_xmlTag;
	}
	#endregion
}
