/*
 * Owns the inventory tree's root InventoryItem and the per-type EquipSlotTables that decide which
 * nodes get equip slots. Callers name items by '|'-separated paths, which getItem resolves through
 * the root's recursive getChildById. Adding, equipping and loading are all delegated to the item
 * nodes. Item equip events are forwarded through onItemEquipped to itemEquippedEvent.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

public class InventoryManager
{
	public		delegate void							OnItemEquipped		( InventoryItem item );
	public event OnItemEquipped						itemEquippedEvent;
	
	/// <summary>
	/// The separator used to split a full id path, the same one that fullId joins with.
	/// </summary>
	static	char[]				kIdSeparators				= { '|' };
		
	InventoryItem												mRoot;
	Dictionary<InventoryItem.eType, EquipSlotTable>				mEquipSlotTableDict;
	
	/// <summary>
	/// The tables must be built first, because createRoot fetches the Root table to give the root
	/// its slots.
	/// </summary>
	public InventoryManager()
	{
		createEquipSlotTables();
		createRoot();
	}
	
	~InventoryManager()
	{
	}
	
	// -----------------------------------------------------
	public bool isItemOwned( string fullId )
	{
		return ( getItem( fullId ) != null );
	}	

	public bool isItemEquipped( string id )
	{
		InventoryItem	item = getItem( id );
		if ( item == null )	return ( false );
		if ( item.slot == null ) return ( false );
		return ( true );
	}

	/// <summary>
	/// For example, "rifle|s1" splits into two segments that are walked from the root; the method
	/// returns null if any segment is not found.
	/// </summary>
	public InventoryItem getItem( string fullId )
	{
		string[]	splitIds	= fullId.Split( kIdSeparators );
		return ( mRoot.getChildById( splitIds, 0, splitIds.Length ) );
	}

	/// <summary>
	/// An id that is already present only has its quantity increased, and the merit and challenge
	/// updates below are skipped. A new item gets its slots from its type's table, if there is one.
	/// </summary>
	public InventoryItem addItem( string fullId, InventoryItem.eType type, int quantity )
	{
		addMessage( string.Format( "Added {0}x{1} to the inventory.", fullId, quantity ) );
		InventoryItem	item	= getItem( fullId );
		if ( item != null ) 
		{
			item.addQuantity( quantity );
			return ( item );
		}

		string[]		splitIds	= fullId.Split( kIdSeparators );
		string			id			= splitIds[ splitIds.Length - 1 ];
		
		// create the item
		item = new InventoryItem( this );
		EquipSlotTable	table		= getEquipSlotTable( type );
		item.setId( id );
		item.setType( type, table );
		item.setQuantity( quantity );

		// find its parent
		InventoryItem	parent = mRoot.getChildById( splitIds, 0, splitIds.Length - 1 );
		if ( parent == null )
		{
			GrDebug.assert( false, "You can't add the child item when the parent hasn't been added." );
			return ( null );
		}

		// link it to the parent
		parent.addChild( item, true );
		
		// Every newly created item is reported as a weapon purchase, whatever its type.
		GrSingleton<GrMeritsManager>.instance.updatePlayerMerit( null, GrMeritsManager.MeritType.WeaponPurchase, item, null, null, 0 );
		GrSingleton<GrChallengeGroupManager>.instance.Update( GrMeritsManager.MeritType.WeaponPurchase, null, item, null, null, 0 );
		return ( item );
	}
	
	// -----------------------------------------------------
	public void applyDelegateToItemType( InventoryItem.eType type, InventoryItem.Delegate delegateMethod )
	{
		mRoot.applyDelegateToChildenWithItemType( type, delegateMethod );
	}

	// -----------------------------------------------------
	public InventoryItem		getEquippedItem	( InventoryItem.eType slotType, int index )
	{
		return ( mRoot.getEquippedItem( slotType, index ) );
	}

	// -----------------------------------------------------
	public EquipSlot		getEquipSlot	( InventoryItem.eType slotType )
	{
		return ( mRoot.getEquipSlot( slotType ) );
	}
	
	// -----------------------------------------------------
	public bool	equipItemToEmptyIndex	( InventoryItem.eType slotType, string id )
	{
		InventoryItem		item	= getItem( id );
		GrDebug.assert( item != null );
		return ( equipItemToEmptyIndex( slotType, item ) );
	}

	// -----------------------------------------------------
	public bool	equipItem	( InventoryItem.eType slotType, int index, string id )
	{
		InventoryItem		item	= getItem( id );
		if ( item == null ) return ( false );
		return ( equipItem( slotType, index, item ) );
	}


	// -----------------------------------------------------
	public bool	equipItem	( int index, string id )
	{
		InventoryItem		item	= getItem( id );
		if ( item == null ) return ( false );
		return ( item.parent.equipItem( item.type, index, item ) );
	}
	
	// -----------------------------------------------------
	public bool equipItemToEmptyIndex( InventoryItem.eType slotType, InventoryItem item )
	{
		return ( item.parent.equipItemToEmptyIndex( slotType, item ) );
	}

	// -----------------------------------------------------
	public bool equipItem( InventoryItem.eType slotType, int index, InventoryItem item )
	{
		return ( item.parent.equipItem( slotType, index, item ) );
	}

	
	// -----------------------------------------------------
	public void loadFromXml( XmlDocument xmlDoc )
	{
		// clean out the inventory
		clear( );
		
		mRoot.loadFromXml( xmlDoc[ "profile" ][ "inventory" ], this );
		
		addMessage( "Loaded Inventory." );
	}

	public XmlNode createXmlNode( XmlDocument xmlDoc )
	{
		XmlNode			invNode		= mRoot.createXmlNode( xmlDoc );
		return ( invNode );
	}	
	
	/// <summary>
	/// Replaces the root but keeps the equip slot tables, because they do not depend on inventory
	/// contents.
	/// </summary>
	public void clear( )
	{
		createRoot();
	}
	
	
	public void debugPrint()
	{
		XmlDocument		xmlDoc	= new XmlDocument( );
		XmlNode			child	= createXmlNode( xmlDoc );
		
		StringWriter	sw		= new StringWriter();
		XmlTextWriter	xw		= new XmlTextWriter( sw );
		xw.Formatting = Formatting.Indented;

		child.WriteTo(xw);
		
		addMessage( "-\n" + sw.ToString() );
	}

	// -----------------------------------------------------
	public EquipSlotTable		getEquipSlotTable		( InventoryItem.eType type )
	{
		EquipSlotTable	table		= null;
		if ( ! mEquipSlotTableDict.TryGetValue( type, out table ) ) return null;
		return ( table );
	}

	// ------------------------------------------------------
	public void onItemEquipped( InventoryItem item ) 
	{ 
		if ( itemEquippedEvent != null )
		{
			itemEquippedEvent( item );
		}
	}	
	
	
	// --------------------------------------------------------
	public InventoryItem root	
	{ 
		get { return mRoot;}
	}
	
	// -----------------------------------------------------
	void						addMessage					( string text )
	{
		GrConsole	console = GrSingleton<GrConsole>.getInstance( );
		console.addMessage( GrConsole.eType.Message, "Inventory Manager: " + text );
	}
	void						createRoot					( )
	{
		// create the root node
		mRoot = new InventoryItem( this );
		mRoot.setType( InventoryItem.eType.Root, getEquipSlotTable( InventoryItem.eType.Root ) );
	}
	
	/// <summary>
	/// The numbers are slot capacities. For example, the root holds up to 2 equipped weapons and 6
	/// consumables, and each weapon holds one finish and one scope.
	/// </summary>
	void						createEquipSlotTables		( )
	{
		// root
		EquipSlotTable	tableRoot	= new EquipSlotTable();
		tableRoot.addEntry( InventoryItem.eType.Weapon,				2 );
		tableRoot.addEntry( InventoryItem.eType.Consumable,			6 );
		tableRoot.addEntry( InventoryItem.eType.XRay,				1 );
		tableRoot.addEntry( InventoryItem.eType.IRed,				1 );
		tableRoot.addEntry( InventoryItem.eType.IKnife,				1 );
		
		// player model
		tableRoot.addEntry( InventoryItem.eType.Face,				1 );
		tableRoot.addEntry( InventoryItem.eType.Shirt,				1 );
		tableRoot.addEntry( InventoryItem.eType.Vest,				1 );
		tableRoot.addEntry( InventoryItem.eType.Legs,				1 );
		tableRoot.addEntry( InventoryItem.eType.Feet,				1 );
		tableRoot.addEntry( InventoryItem.eType.Hands,				1 );
		tableRoot.addEntry( InventoryItem.eType.Hat,				1 );
		tableRoot.addEntry( InventoryItem.eType.Glasses,			1 );
		tableRoot.addEntry( InventoryItem.eType.Neck,				1 );

		// weapon
		EquipSlotTable	tableWeapon	= new EquipSlotTable();
		tableWeapon.addEntry( InventoryItem.eType.WeaponFinish,		1 );
		tableWeapon.addEntry( InventoryItem.eType.Scope,			1 );
		
		// collect the tables
		mEquipSlotTableDict = new Dictionary<InventoryItem.eType, EquipSlotTable>( );
		mEquipSlotTableDict.Add( InventoryItem.eType.Root, tableRoot );
		mEquipSlotTableDict.Add( InventoryItem.eType.Weapon, tableWeapon );
	}
}
