/*
 * Store list row that reports visibility changes and returns itself to a pool. Hide reacts only to
 * real changes tracked in mVisible: becoming visible calls onDataRefresh, becoming hidden plays
 * onHiddenSound and calls onHidden. base.Hide and the forceHidden pass run on every call.
 * OnRemovedFromList notifies and hands the GameObject to the pool given in init.
 */
using UnityEngine;

public class UIStoreListItemContainer : UIListItemContainer
{
	new public delegate void OnDataRefresh();
	public OnDataRefresh onDataRefresh = null;
	
	public delegate void OnHidden(UIStoreListItemContainer listItemContainer);
	public OnHidden onHidden = null;
	
	public delegate void OnRemoved(UIStoreListItemContainer listItemContainer);
	public OnRemoved onRemovedFromList = null;
	
	public MeshRenderer[] forceHidden = new MeshRenderer[0];
	public AudioClip onHiddenSound = null;
	
	/// <summary>
	/// Starts false, so the first Hide(false) counts as becoming visible and refreshes data, while
	/// an early Hide(true) triggers nothing.
	/// </summary>
	private bool mVisible = false;
	private ListItemPool mPool = null;
	
	public void init(ListItemPool itemPool)
	{
		mPool = itemPool;
	}
	
	public override void Hide(bool tf)
	{
		bool show = !tf;
		
		if (mVisible != show)
		{
			mVisible = show;
			
			if (mVisible)
			{
				if (onDataRefresh != null)
				{
					onDataRefresh();
				}
			}
			else
			{
				if (onHiddenSound != null)
				{
					AudioSource.PlayClipAtPoint(onHiddenSound, this.transform.position, UIManager.instance.volume);
				}
				
				if (onHidden != null)
				{
					onHidden(this);
				}
			}
		}
        base.Hide(tf);
		
		// unity turns on the mesh renderer just before calling OnDisable so this disables it after the fact
		foreach (var renderer in forceHidden)
		{
			if (renderer != null)
			{
				renderer.enabled = false;
			}
		}
	}
	
	public override void OnRemovedFromList()
	{
		if (onRemovedFromList != null)
		{
			onRemovedFromList(this);
		}
		
		if (mPool != null)
		{
			mPool.give(this.gameObject);
		}
	}
	
	public bool isVisible
	{
		get
		{
			return mVisible;
		}
	}
}
