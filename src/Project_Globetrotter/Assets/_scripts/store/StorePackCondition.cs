/*
 * Base pack condition that always passes and reports an empty type. checkTriggerOnly tells
 * StorePack.isValid to skip the condition once the pack has been displayed.
 */
using UnityEngine;

public class StorePackCondition
{
	#region Members
	private bool mCheckTriggerOnly;
	#endregion

	#region Public: General
		#region Getters and Setters
		public bool checkTriggerOnly
		{
			get { return mCheckTriggerOnly; }
			set { mCheckTriggerOnly = value; }
		}
		#endregion // Getters and Setters

	public virtual bool valid()
	{
		return true;
	}

	public virtual string getType()
	{
		return string.Empty;
	}
	#endregion
}
