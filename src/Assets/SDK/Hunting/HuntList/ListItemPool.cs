/*
 * Keeps a reusable stock of inactive copies of one list item prefab so that list rows can be taken
 * and handed back instead of being created and destroyed each time. The constructor clones the
 * caller's prefab into a private template, deactivates it and seeds the pool. get and give move
 * instances between callers and the pool group, and get creates a new clone when the pool is
 * empty. clearAll tears everything down. After clearAll, give destroys any instance handed back
 * because the pool group is gone. makePlaceholder builds a bare object whose collider covers the
 * template's measured edges.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListItemPool
{
	/// <summary>
	/// Private inactive clone of the caller's prefab. Every pooled instance is cloned from it, and
	/// it is the source of the edges the placeholder methods read.
	/// </summary>
	private GameObject mPrefab;
	/// <summary>
	/// Idle instances. get takes from index 0 and give appends to the end.
	/// </summary>
	private List<GameObject> mInstances;
	/// <summary>
	/// Parent object for idle instances. It is null after clearAll, which makes give destroy
	/// instead of store.
	/// </summary>
	private GameObject mPoolGroup;
	
	public ListItemPool( GameObject prefab, uint instanceSeedCount, GameObject poolParent )
	{
		if( prefab == null ) {
			GrDebug.error( "Prefab empty" );
		}

		mPrefab = GameObject.Instantiate( prefab ) as GameObject;
		
		// The container scans its children and finds its outer edges once, on the template, so
		// makePlaceholder can read TopLeftEdge and BottomRightEdge from it later.
		UIListItemContainer container = mPrefab.GetComponent<UIListItemContainer>();
		if( container != null ) {
			container.ScanChildren();
			container.FindOuterEdges();
		}
		
		// Instantiate appends a clone suffix to the name, so the source name is restored. Every
		// clone made in instantiate copies this name.
		mPrefab.name = prefab.name;
		// Clones copy the template's active state, so new instances from grow or get start
		// inactive like pooled ones.
		mPrefab.SetActiveRecursively( false );
		
		mInstances = new List<GameObject>();

		mPoolGroup = new GameObject( "ListItemPool " + mPrefab.name );
		
		if( poolParent != null ) {
			mPrefab.transform.parent = poolParent.transform;
			mPoolGroup.transform.parent = poolParent.transform;
		}

		// Each seeded instance goes through give, so it is parented under the pool group and
		// deactivated. A seed count of 0 leaves the pool empty, and get then clones on demand.
		grow( instanceSeedCount );
	}

    public void clearInstances()
    {
        if (mInstances != null)
        {
            // Only idle instances are destroyed. Instances currently out with callers are not
            // tracked here and stay alive.
            while (mInstances.Count > 0)
            {
                GameObject.DestroyObject(mInstances[0]);
                mInstances.RemoveAt(0);
            }
        }
    }
	
	public void clearAll()
	{
        clearInstances();
		if( mPrefab != null ) {
			// The template and group are destroyed immediately and set to null, so a later give
			// sees no group and destroys what it receives.
			GameObject.DestroyImmediate( mPrefab );
			mPrefab = null;
		}
		if( mPoolGroup != null ) {
			GameObject.DestroyImmediate( mPoolGroup );
			mPoolGroup = null;
		}
	}
	
	public void grow( uint count )
	{
		for( uint i=0; i < count; ++i ) {
			give(instantiate());
		}
	}
	
	public GameObject get()
	{
		// Pool is empty, so a fresh clone is returned. The caller receives it inactive, the same
		// as a pooled one.
		if( mInstances.Count == 0 ) {
			return instantiate();
		}

		GameObject ret = mInstances[0];
		mInstances.RemoveAt(0);
		
		return ret;
	}
	
	public void give( GameObject instance )
	{
		// A null instance is ignored.
		if( instance != null ) {
			if( mPoolGroup != null ) {
				instance.transform.parent = mPoolGroup.transform;
				instance.SetActiveRecursively( false );
				mInstances.Add( instance );
			} else {
				Object.Destroy( instance );
			}
		}
	}

    public GameObject makePlaceholder()
    {
        // Example: TopLeftEdge (0, 0) and BottomRightEdge (200, -80) give a collider size of (200,
        // 80, 0) and a center of (100, -40, 50). With no container on the template, the
        // placeholder is returned with no collider.
        GameObject placeholder = new GameObject(mPrefab.name + "_Placeholder");
        UIListItemContainer prefabContainer = mPrefab.GetComponent<UIListItemContainer>();
        
        if(prefabContainer != null)
        {
            BoxCollider newCollider;
            newCollider = placeholder.AddComponent<BoxCollider>();
            newCollider.size = new Vector3(System.Math.Abs(prefabContainer.BottomRightEdge.x - prefabContainer.TopLeftEdge.x),
                                           System.Math.Abs(prefabContainer.TopLeftEdge.y - prefabContainer.BottomRightEdge.y),
                                           0);
            newCollider.center = new Vector3(prefabContainer.TopLeftEdge.x + newCollider.size.x / 2, prefabContainer.TopLeftEdge.y - newCollider.size.y / 2, 50);
        }

        return placeholder;
    }

    // Call makePlaceholder() instead
    public void addPlaceholder(GameObject gameObject)
    {
        // Adds a BoxCollider to the object, then sizes the first BoxCollider found on it or its
        // children, using the same edge math as makePlaceholder.
        UIListItemContainer prefabContainer = mPrefab.GetComponent<UIListItemContainer>();
        
        if(prefabContainer != null)
        {
            BoxCollider newCollider;
            newCollider = gameObject.AddComponent<BoxCollider>();

            BoxCollider existingCollider = gameObject.GetComponentInChildren<BoxCollider>();
            if(existingCollider != null)
            {
                existingCollider.size = new Vector3(System.Math.Abs(prefabContainer.BottomRightEdge.x - prefabContainer.TopLeftEdge.x),
                                               System.Math.Abs(prefabContainer.TopLeftEdge.y - prefabContainer.BottomRightEdge.y),
                                               0);
                existingCollider.center = new Vector3(prefabContainer.TopLeftEdge.x + existingCollider.size.x / 2, prefabContainer.TopLeftEdge.y - existingCollider.size.y / 2, 50);
            }
        }

    }
	
	
	private GameObject instantiate()
	{
		// Clones the private template, not the caller's prefab, so every clone carries the
		// template's scanned container state and inactive flag.
		GameObject obj = GameObject.Instantiate( mPrefab ) as GameObject;
		obj.name = mPrefab.name;

		return obj;
	}
}
