/*
 * Condition that passes when the pack's gun rating is at least that of the weapon equipped in slot
 * 0.
 */
using UnityEngine;

public class StorePackConditionGunCompare : StorePackCondition
{
	#region Members
	public const string s_xmlTag = "gun_compare";
	
	private readonly uint mGunRating;
	#endregion

	#region Constructor
	public StorePackConditionGunCompare(string gunId)
	{
		// Rating is captured once at construction; an unknown gun id leaves it at 0.
		GrGunData grGun		= GrGunFactory.instance.getData( gunId );
		if (grGun != null)
			mGunRating	= grGun.rating;
	}
	#endregion // Constructor
	
	#region Public: General
	public override bool valid()
	{
		InventoryItem invItem = Main.instance.playerProfile.inventoryManager.getEquippedItem( InventoryItem.eType.Weapon, 0 );
		GrGunData grGun		= GrGunFactory.instance.getData( invItem.id );

		// If the equipped weapon has no gun data, the condition passes.
		if (grGun !=  null)
		{
			return mGunRating >= grGun.rating;
		}

		return true;
	}
	public override string getType()
	{
		return s_xmlTag;
	}
	#endregion
}
