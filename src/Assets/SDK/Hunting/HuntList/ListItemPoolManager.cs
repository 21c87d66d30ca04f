/*
 * Owns a set of item pools keyed by prefab name and fills scroll lists from them. addPrefab must
 * run for a name before addToList can use it, because an unknown name makes addToList return null.
 * Every pool is parented under one organizing object made in the constructor. clearAll tears down
 * all pools and that object. Pools added after clearAll get no parent, because a null parent makes
 * the pool skip parenting.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListItemPoolManager
{
	/// <summary>
	/// Target list for the addToList overload that takes only a prefab name. It is set to null by
	/// clearAll.
	/// </summary>
	private UIScrollList mDefaultScrollList;
	private GameObject mOrganizingObject;
	private Dictionary<string, ListItemPool> mPools = new Dictionary<string, ListItemPool>();

	public ListItemPoolManager()
	{
		mOrganizingObject = new GameObject( "ListItemPoolManager" );
	}

	public UIScrollList defaultScrollList
	{
		get { return mDefaultScrollList; }
		set { mDefaultScrollList = value; }
	}

	public void clearAll()
	{
		foreach( KeyValuePair<string, ListItemPool> pair in mPools ) {
			pair.Value.clearAll();
		}
		mPools.Clear();
		mDefaultScrollList = null;
		Object.Destroy( mOrganizingObject );
		mOrganizingObject = null;
	}

	public void addPrefab( GameObject prefab )
	{
		// Seeds the new pool with 5 inactive instances.
		addPrefab( prefab, 5 );
	}

	public void addPrefab( GameObject prefab, uint instanceSeedCount )
	{
		// Keys are prefab names, so a second prefab with the same name is rejected with a warning
		// and the first pool stays in place.
		if( mPools.ContainsKey( prefab.name ) ) {
			GrDebug.warning( "Prefab with same name, no pool made." );
			return;
		}
		mPools.Add( prefab.name, new ListItemPool( prefab, instanceSeedCount, mOrganizingObject ) );
	}

	public ListItemPool getPool( string prefabName )
	{
		ListItemPool pool = null;
		// Returns null for a name with no pool.
		mPools.TryGetValue( prefabName, out pool );
		return pool;
	}

	public UIStoreListItemContainer addToList( string prefabName )
	{
		return addToList( mDefaultScrollList, prefabName );
	}

	public UIStoreListItemContainer addToList( UIScrollList list, string prefabName )
	{
		// Returns null when no list is given, or when the default list is unset, before any
		// instance is taken from a pool.
		if( list == null ) {
			return null;
		}

		ListItemPool pool = getPool( prefabName );
		if( pool != null ) {
			GameObject instance = pool.get();
			// The instance is bound to its pool through init before it enters the list. This code
			// expects every pooled prefab to carry a UIStoreListItemContainer.
			UIStoreListItemContainer container = instance.GetComponent<UIStoreListItemContainer>();
			container.init( pool );
			list.AddItem( instance );
			return container;
		}
		return null;
	}
}
