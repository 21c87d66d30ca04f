/*
 * Holds one node of an inventory tree, which is either the root, an owned item, or a child of an
 * owned item such as an attachment, together with the equip slots that its children can occupy.
 * InventoryManager creates the root and adds nodes through addChild, finding them by walking
 * '|'-separated id paths from the root. Equip slots come from an EquipSlotTable passed to setType,
 * so a node can only equip children of types its table lists. Loading from XML rebuilds children
 * first, then the saved slot contents, then links the slots and auto-equips whatever is still
 * unplaced. Each equip goes through setSlot, which raises onEquippedEvent and so notifies the
 * owning manager.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;


public class InventoryItem: IComparable
{
	public		delegate void						Delegate			( InventoryItem item );
	/// <summary>
	/// Invalid is -1 so that the loop in autoEquipItems, which runs from 0 up to Count, never
	/// visits it; Count is the number of values after Invalid.
	/// </summary>
	public enum eType
	{
		Invalid = -1,
		
		Root,

		Weapon,
		WeaponFinish,
		Scope,
		Consumable,
		XRay,
		HuntTime,
		Face,

		Shirt,
		Vest,
		Legs,
		Feet,
		Hands,
		Hat,
		Glasses,
		Neck,

		IRed,
		IKnife,

		Any,
		
		Count,
	};
	
	/// <summary>
	/// The constructor subscribes the manager's onItemEquipped, so this event always has at least
	/// one handler when setSlot raises it.
	/// </summary>
	public event		Delegate							onEquippedEvent;
	
	// -----------------------------------------------------
	public		string						id					{ get { return mId; } }
	public		eType						type				{ get { return mType; } }		
	public		InventoryItem				parent				{ get { return mParent; } }		
	public		EquipSlot					slot				{ get { return mSlot; } }
	public		int							quantity			{ get { return mQuantity; } }
	/// <summary>
	/// Root nodes are left out of the path. For example, a scope "s1" under a weapon "rifle" under
	/// the root gives "rifle|s1", which is the same form that InventoryManager.getItem splits on
	/// '|'.
	/// </summary>
	public		string						fullId				
	{ get 
		{ 
			string	result = mId;
			for ( InventoryItem parent = mParent; parent != null; parent = parent.mParent ) 
			{
				if ( parent.type != eType.Root ) 
				{
					result = parent.mId + "|" + result;
				}
			}
			return result;
		}
	}

	
	/// <summary>
	/// Keeps insertion order for serialization and for the auto-equip scans, while mChildDict gives
	/// lookup by id; addChild fills both together.
	/// </summary>
	List<InventoryItem>							mChildList						;
	Dictionary<string, InventoryItem>			mChildDict						;
	InventoryItem								mParent							;
	/// <summary>
	/// Created only when setType receives a table, so it stays null for item types that have no
	/// EquipSlotTable.
	/// </summary>
	Dictionary<eType, EquipSlot>				mEquipSlotDict					;
	string										mId								;
	eType										mType							;
	EquipSlot									mSlot							;
	int											mQuantity						= 1	;
	
	
	public InventoryItem( InventoryManager invMan )
	{
		mType = eType.Invalid;
		mSlot = null;

		onEquippedEvent += invMan.onItemEquipped;
	}
	
	~InventoryItem( )
	{
	}

	public void setId( string id )
	{
		mId = id;
	}
	
	/// <summary>
	/// The table calls addEquipSlot once for each entry. Calling setType again with a table
	/// replaces the dictionary, which drops any slots built before.
	/// </summary>
	public void setType( eType type, EquipSlotTable table )
	{
		mType = type;
		
		if ( table != null )
		{
			mEquipSlotDict = new Dictionary<eType, EquipSlot>();
			table.applyDelateToItems( addEquipSlot );
		}
	}
	
	/// <summary>
	/// Requires a parent whose slot dictionary has an entry for this item's type, because the slot
	/// is looked up on the parent rather than on this item.
	/// </summary>
	public void equip( int slotIndex )
	{
		EquipSlot slot = mParent.getEquipSlot( mType );
		slot.setItem( slotIndex, this );
	}
	
	public void setSlot( EquipSlot slot )
	{
		mSlot = slot;
		
		onEquippedEvent( this );
	}

	/// <summary>
	/// The root writes an "inventory" element without id, quantity or type, and every other node
	/// writes an "item" element. Children are written recursively under "items", followed by each
	/// of this node's equip slots under "equipped".
	/// </summary>
	public XmlNode createXmlNode( XmlDocument xmlDoc )
	{
		bool		rootNode	= mType == eType.Root;
		string		nodeName	= rootNode ? "inventory" : "item";
		XmlNode		result		= xmlDoc.CreateElement( nodeName );
		if ( ! rootNode )
		{
			XmlNode		idNode		= xmlDoc.CreateElement( "id" );
			idNode.InnerText = mId;
			result.AppendChild( idNode );
			
			XmlNode		quanNode	= xmlDoc.CreateElement( "quantity" );
			quanNode.InnerText = mQuantity.ToString();
			result.AppendChild( quanNode );
			
			XmlNode		typeNode	= xmlDoc.CreateElement( "type" );
			typeNode.InnerText = mType.ToString();
			result.AppendChild( typeNode );
		}
		
		if ( mChildList != null )
		{
			XmlNode		itemListNode	= xmlDoc.CreateElement( "items" );
			result.AppendChild( itemListNode );
			foreach ( InventoryItem item in mChildList )
			{
				XmlNode		childNode	= item.createXmlNode( xmlDoc );
				itemListNode.AppendChild( childNode );
			}
		
			XmlNode		equippedSlotsNode	= xmlDoc.CreateElement( "equipped" );
			foreach ( KeyValuePair<eType, EquipSlot> pair in mEquipSlotDict )
			{
				EquipSlot	slot		= pair.Value;
				XmlNode		child		= slot.createXmlNode( xmlDoc );
				equippedSlotsNode.AppendChild( child );
			}
			result.AppendChild( equippedSlotsNode );
		}
		
		return ( result );
	}
	
	public bool isEquipped( )
	{
		return mSlot != null;
	}
	
	/// <summary>
	/// Index 0 is treated as the primary position in a slot and index 1 as the secondary one.
	/// </summary>
	public bool isEquippedPrimary( )
	{
		return mSlot != null && this == mSlot.getItem( 0 );
	}

	public bool isEquippedSecondary( )
	{
		return mSlot != null && this == mSlot.getItem( 1 );
	}

	
	public int getEquipSlotIndex( )
	{
		if ( mSlot == null ) return -1;
		return mSlot.getItemIndex( this );
	}
	
	/// <summary>
	/// Ordering relies only on hash codes, so two different items with equal hash codes compare as
	/// 0.
	/// </summary>
	public int CompareTo( object other ) 
	{
		int ha = GetHashCode();
		int hb = other.GetHashCode();
		
		if ( ha < hb ) return -1;
		if ( ha > hb ) return 1;
		
		return 0;
	}

	
	
	public void	setQuantity( int quantity )
	{
		mQuantity = quantity;
	}
	
	public void	addQuantity( int quantity )
	{
		mQuantity += quantity;
	}
	
	public InventoryItem	getChildById( string	childId )
	{
		if ( mChildDict == null ) return null;
		InventoryItem	child;
		if ( ! mChildDict.TryGetValue( childId, out child ) ) return null;
		return child;
	}	

	/// <summary>
	/// Walks the path one segment per level. With ["rifle","s1"], index 0 finds "rifle" among the
	/// root's children, index 1 finds "s1" under it, and index 2 equals maxLength, so "s1" is
	/// returned. If maxLength is 0, this node itself is returned.
	/// </summary>
	public InventoryItem	getChildById( string [] splitIds, int index, int maxLength )
	{
		if ( index == maxLength ) return this;
		if ( mChildDict == null ) return null;
		
		string		childId	= splitIds[index];
		InventoryItem	child	= getChildById( childId );
		if ( child == null ) return null;
		
		index++;
		return child.getChildById( splitIds, index, maxLength );
	}	
	
	/// <summary>
	/// A duplicate child id makes Dictionary.Add throw ArgumentException. With autoEquip set, every
	/// unequipped child of the same type is tried against the matching slot.
	/// </summary>
	public void addChild( InventoryItem child, bool autoEquip )
	{
		if ( mChildList == null ) 
		{
			mChildList = new List<InventoryItem>();
			mChildDict = new Dictionary<string, InventoryItem>();
		}
		if ( mChildDict == null ) mChildDict = new Dictionary<string, InventoryItem>();
			
		child.mParent = this;
		mChildList.Add( child );
		mChildDict.Add( child.id, child );
		
		if ( autoEquip )
		{
			autoEquipSlot( child.mType );
		}
	}
	
	/// <summary>
	/// Looks in this node's own slots first. It searches the children only when this node itself
	/// sits in a slot, and returns the first child slot found for the type.
	/// </summary>
	public EquipSlot	getEquipSlot( eType type )
	{
		if ( mEquipSlotDict == null ) return null;
		
		EquipSlot	slot;
		if ( mEquipSlotDict.TryGetValue( type, out slot	) ) return slot;
		
		if ( isEquipped() )
		{
			foreach ( InventoryItem item in mChildList )
			{
				slot = item.getEquipSlot( type );
				if ( slot != null ) return slot;
			}
		}
		
		return null;
	}
	
	public void applyDelegateToChildenWithItemType( eType type, Delegate delegateMethod )
	{
		foreach ( InventoryItem item in mChildList )
		{
			if ( item.type == type ) 
			{
				delegateMethod( item );
			}
		}
	}	
	
	
	/// <summary>
	/// The slot stores item ids, and those ids are resolved only among this node's direct children.
	/// </summary>
	public InventoryItem getEquippedItem( eType slotType, int index = 0 )
	{
		if ( mEquipSlotDict == null ) return null;
		
		EquipSlot		slot	= getEquipSlot( slotType );
		if ( slot == null ) return null;
		
		string		id		= slot.getItemId( index );
		if ( string.IsNullOrEmpty( id ) ) return null;

		InventoryItem	item	= getChildById( id );
		return item;
	}
					
	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException when this node has no slot for slotType.
	/// </summary>
	public bool equipItemToEmptyIndex( eType slotType, InventoryItem item )
	{
		GrDebug.assert( item.mParent == this );
		
		EquipSlot	slot = mEquipSlotDict[ slotType ];
		return slot.addItemToEmptyIndex( item );
	}

	public bool equipItem( eType slotType, int index, InventoryItem item )
	{
		GrDebug.assert( item.mParent == this );
		
		EquipSlot	slot = mEquipSlotDict[ slotType ];
		slot.setItem( index, item );
		
		return true;
	}
	
	
	/// <summary>
	/// The order of these steps matters. The type is set first so that the slot dictionary exists
	/// before the saved slots are read. Children are loaded and added without auto-equip so that
	/// saved slot data is applied before any automatic placement. The root keeps the type that
	/// InventoryManager.createRoot gave it.
	/// </summary>
	public void loadFromXml( XmlNode node, InventoryManager invMan )
	{
		GrDebug.assert( node != null );
		
		if ( mType != eType.Root )
		{
			mId			= GrXml.getString	( node, "id", null );
			mQuantity				= GrXml.getInt		( node, "quantity", 1 );
			eType	thisType	= eType.Invalid;
			GrUtils.stringToEnum<eType>( GrXml.getString( node, "type", "Invalid" ), out thisType );
			EquipSlotTable	table		= invMan.getEquipSlotTable( thisType );
			setType( thisType, table );
		}
		
		// Register all items
		XmlNode		itemNode	= GrXml.getChild( node, "items" );
		if ( itemNode != null )
		{
			for ( XmlNode childNode = itemNode.FirstChild; childNode != null; childNode = childNode.NextSibling )
			{
				if ( childNode.Name == "item" )
				{
					InventoryItem	item	= new InventoryItem( invMan );
					item.loadFromXml( childNode, invMan );
					addChild( item, false );
				}
			}
		}

		// Register all equipped items
		XmlNode		equippedNode	= GrXml.getChild( node, "equipped" );
		if ( equippedNode != null )
		{
			for ( XmlNode childNode = equippedNode.FirstChild; childNode != null; childNode = childNode.NextSibling )
			{
				if ( childNode.Name == "slot" )
				{
					eType	slotType	= eType.Invalid;
					GrUtils.stringToEnum<eType>( GrXml.getString( childNode, "type", eType.Invalid.ToString() ), out slotType );
					// A saved slot whose type has no slot on this node is skipped.
					EquipSlot	slot	= getEquipSlot( slotType );
					if ( slot != null ) slot.loadFromXml( childNode );
				}
			}
		}

		// linkObjects runs before autoEquipItems, so whatever linkItems sets up from the saved
		// slots is already in place when autoEquipSlot checks isEquipped.
		if ( mChildList != null )
		{
			linkObjects( );
			autoEquipItems();
		}
	}
	
	// assume the item has already been registered 
	void		autoEquipItems( )
	{
		int		totesTypes	= (int)eType.Count;
		for ( int i = 0; i < totesTypes; i++ ) 
		{
			eType	invType		= GrUtils.intToEnum<eType>( i );
			autoEquipSlot( invType );
		}
	}
	
	/// <summary>
	/// Stops at the first item the slot rejects. For example, with a 6-entry Consumable slot and
	/// eight unequipped consumables, six are placed, and the scan returns when the seventh fails.
	/// </summary>
	void autoEquipSlot( eType invType )
	{
		EquipSlot	slot		= getEquipSlot( invType );
		if ( slot == null ) return;
		foreach ( InventoryItem item in mChildList )
		{
			if ( item.type != invType ) continue;
			if ( item.isEquipped( ) ) continue;

			addMessage( string.Format( "auto equipping {0}...", item.fullId ) );
			if ( ! equipItemToEmptyIndex( invType, item ) ) return;
			addMessage( string.Format( "auto equipped {0}", item.fullId ) );
		}
	}
	
	/// <summary>
	/// Applies the same type and unequipped filter as autoEquipSlot, but returns the first match
	/// instead of equipping it.
	/// </summary>
	InventoryItem	findFirstNonEquippedItem( eType invType )
	{
		foreach ( InventoryItem item in mChildList )
		{
			if ( item.type != invType ) continue;
			if ( item.isEquipped( ) ) continue;

			return item;
		}
		return null;
	}

	// -----------------------------------------------------
	void		linkObjects( )
	{
		GrDebug.assert( mEquipSlotDict != null );
		
		foreach ( KeyValuePair<eType, EquipSlot> pair in mEquipSlotDict )
		{
			EquipSlot	slot = pair.Value;
			
			slot.linkItems( this );
		}
	}
	
	/// <summary>
	/// Prefixes each message with this node's fullId, so messages can be traced to a node in the
	/// tree.
	/// </summary>
	void		addMessage						( string text )
	{
		GrConsole	console = GrSingleton<GrConsole>.getInstance( );
		console.addMessage( GrConsole.eType.Message, string.Format( "Inv. {0}: {1}", fullId, text ) );
	}

	/// <summary>
	/// Passed as the callback to the table in setType. maxCount becomes the slot's capacity, and a
	/// duplicate type makes Dictionary.Add throw.
	/// </summary>
	void		addEquipSlot					( eType type, int maxCount )
	{
		EquipSlot	slot	= new EquipSlot( type, maxCount );
		mEquipSlotDict.Add( type, slot );
	}
}	
