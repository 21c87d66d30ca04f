/*
 * Keeps the summed attribute bonuses of the equipped avatar pieces in one array with a slot per
 * EType. Equipping an avatar item only marks the totals dirty; recalculateAttributes rebuilds
 * them, and apply scales a base value by the matching bonus.
 */
using System;

public class PlayerAttributesCollector
{
	public PlayerAttributesCollector( InventoryManager invMan )
	{
		clear();
		
		invMan.itemEquippedEvent += new InventoryManager.OnItemEquipped( onItemEquipped );
	}
	
	~PlayerAttributesCollector()
	{
		InventoryManager invMan = Main.instance.playerProfile.inventoryManager;
		invMan.itemEquippedEvent -= new InventoryManager.OnItemEquipped( onItemEquipped );
	}
	
	public float apply( float baseValue, PlayerAttributes.EType type )
	{
		// Example: a bonus of 0.25 turns a base of 100 into 125; a bonus of 0 leaves it unchanged.
		return ( getAttribute( type ) + 1.0f ) * baseValue;
	}
	
	public float getAttribute( PlayerAttributes.EType type )
	{
		return mAttributes[ (int)type ].value;
	}
	
	public bool isDirty()
	{
		return mDirty;
	}
	
	public void onItemEquipped( InventoryItem item )
	{
		// only consume attributes from equipped avatars
		if( item != null && GrAvatarManager.isAvatarInventoryType( item.type ) )
		{
			GrAvatarPieceData piece = GrSingleton<GrAvatarManager>.instance.getPieceData( item.id );
			if( piece != null )
			{
				mDirty = true;
			}
		}
	}
	
	public void recalculateAttributes( InventoryManager invManager )
	{
		// safety check
		if( invManager == null || mAttributes == null )
		{
			return;
		}
		
		// Totals restart from zero, then the first equipped item of each avatar inventory type
		// adds its piece's attributes.
		clear();
		foreach( InventoryItem.eType invType in GrAvatarManager.inventoryTypes )
		{
			InventoryItem item = invManager.getEquippedItem( invType, 0 );
			if( item != null )
			{
				GrAvatarPieceData piece = GrSingleton<GrAvatarManager>.instance.getPieceData( item.id );
				if( piece != null )
				{
					PlayerAttributes attributes = piece.getAttributes();
					attributes.addToArray( ref mAttributes );
				}
			}
		}
		
		mDirty = false;
	}
	
	void clear()
	{
		int numTypes = Enum.GetValues( typeof( PlayerAttributes.EType ) ).Length;
		// Slot i holds EType i, which getAttribute and addToArray rely on when indexing by type.
		mAttributes = new PlayerAttributes.Attribute[ numTypes ];
		for( int iii=0; iii<numTypes; ++iii )
		{
			mAttributes[ iii ].type = (PlayerAttributes.EType)iii;
		}
	}
	
	#region members
	PlayerAttributes.Attribute[] mAttributes;
	bool mDirty;
	#endregion members
}
