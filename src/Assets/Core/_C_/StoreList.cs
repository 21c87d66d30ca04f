/*
 * Keeps store entries in insertion order for index access, alongside a dictionary keyed by fullId
 * for lookup. add writes to both, clear empties both, and refresh forwards to each entry in list
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

internal class StoreList 
{
	private List<StoreListItemBase> mList;
	private Dictionary<string, StoreListItemBase> mDict;
	
	public StoreList()
	{
		mList = new List<StoreListItemBase>();
		mDict = new Dictionary<string, StoreListItemBase>();
	}
	
	public void clear()
	{
		mList.Clear();
		mDict.Clear();
	}
	
	public void add(StoreListItemBase item)
	{
		mList.Add(item);
		// Duplicates still enter the list, so Count and index access include them, while lookup by
		// fullId keeps returning the first entry added with that id.
		if (mDict.ContainsKey(item.fullId))
		{
			Debug.LogWarning(string.Format("duplicate key {0}", item.fullId));
		}
		else
		{
			mDict.Add(item.fullId, item);
		}				
	}
	
	public void refresh()
	{
		foreach(StoreListItemBase item in mList)
		{
			item.refresh();
		}
	}
	
	public StoreListItemBase getItem(int index)
	{
		if(index < mList.Count && index >= 0)
		{
			return mList[index];
		}
	
		return null;
	}
	
	public StoreListItemBase getItem(string fullId)
	{
		StoreListItemBase item = null;
		if (!string.IsNullOrEmpty(fullId))
		{
			mDict.TryGetValue(fullId, out item);
		}
		return item;
	}
	
	public StoreListItemBase First
	{
		get
		{
			if(mList.Count > 0)
			{
				return mList[0];
			}
			
			return null;
		}
	}
	
	public int Count
	{
		get
		{
			return mList.Count;
		}
	}	
};
