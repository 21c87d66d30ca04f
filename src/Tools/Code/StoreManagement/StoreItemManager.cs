/*
 * Loads store entries from several XML configuration files and serves lookups by hierarchical id
 * and lists filtered by inventory type. loadDefault starts five asynchronous loads that each end
 * in onDataLoaded. onDataLoaded parses the xml/store element into the shared list and dictionary,
 * handling items, headers and sales in the order they appear. Sales attach only to top-level items
 * that have already been parsed, so OnSale.xml has to be processed after the files that define its
 * items.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class StoreItemManager
{
	
	public delegate void Delegate(StoreItem item);
	
	public StoreItemManager()
	{
		mDict 							= new Dictionary<string, StoreItem>();
		mList 							= new List<StoreItem>();
	}
	
	~StoreItemManager()
	{
	}

    public void loadDefault()
    {
		BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath("Store/WeaponItems.xml"), onDataLoaded);
		BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath("Store/AvatarItems.xml"), onDataLoaded);
		BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath("Store/ConsumableItems.xml"), onDataLoaded);
		BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath("Store/XRayItems.xml"), onDataLoaded);
		BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath("Store/OnSale.xml"), onDataLoaded);
    }

    public void onDataLoaded(object assetData, string filePath)
    {
		TextAsset xmlAsset = assetData as TextAsset;

		GrXmlReader reader = new GrXmlReader(xmlAsset, filePath);
		XmlDocument doc = reader.getDoc();
		parseObjects(doc["xml"]["store"]);
	}
	
	/// <summary>
	/// Splits the id on '|' and walks down from the top-level item: rifle|scope looks up rifle,
	/// then its child scope. If the first segment is not a top-level id, the direct children of
	/// every top-level item are searched for it and the first match is returned, ignoring any
	/// further segments. Any missing step returns null.
	/// </summary>
	public StoreItem getItemById(string fullId)
	{
		string[] subIds 				= fullId.Split(kIdSeparators);
		StoreItem item;
		if (!mDict.TryGetValue(subIds[0], out item))
		{
			foreach (KeyValuePair<string, StoreItem> i in mDict)
			{
				StoreItem siblingItem = null;
				if (i.Value != null)
				{
					siblingItem = i.Value.getChildById(subIds[0]);
				}

				if (siblingItem != null)
				{
					return siblingItem;
				}
			}

			return null;
		}
			
		int count 						= subIds.Length;
		for (int n = 1; n < count; ++n)
		{
			string id 					= subIds[n];
			item 						= item.getChildById(id);
			if (item == null)
			{
				return null;
			}
		}
		return item;
	}
	
	public void applyDelegateToItemType(InventoryItem.eType type, Delegate delegateMethod)
	{
		foreach (StoreItem item in mList)
		{
			if (item.inventoryType == type)
			{
				delegateMethod(item);
			}
		}
	}
	
	/// <summary>
	/// Filters by type and by each item's display condition against the current player's inventory,
	/// keeping list order.
	/// </summary>
	public List<StoreItem> getStoreItemList(InventoryItem.eType type)
	{
		List<StoreItem> typeList		= new List<StoreItem>();
		foreach (StoreItem item in mList)
		{
			if ((item.inventoryType == type) && item.shouldShowInList(Main.instance.playerProfile.inventoryManager))
			{
				typeList.Add(item);
			}
		}
		
		return typeList;
	}
	
	public List<StoreItem>	CurrentStoreItemList
	{
		get { return mList; }
	}
	
	//---------------------------------------------------------------------------------------------------
	private void parseObjects(XmlNode node)
	{
		for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
		{
			if (child.Name == "item")
			{
				StoreItem item			= new StoreItem(child);
				// A repeated id replaces the dictionary entry while the list keeps both items.
				mDict[item.id] 			= item;
				mList.Add(item);
			}
			else if (child.Name == "header")
			{
				// Headers go into the list but not the dictionary, so getItemById cannot find
				// them.
				StoreItem header		= new StoreItem(child);
				mList.Add(header);
			}
			else if (child.Name == "sale")
			{
				StoreSale sale			= new StoreSale(child);
				// Sales without an item id are ignored.
				if (!String.IsNullOrEmpty(sale.itemId))
				{
					StoreItem item 		= null;
					if (mDict.TryGetValue(sale.itemId, out item))
					{
						item.setSale(sale);
					}
					else
					{
						Debug.LogWarning(string.Format("SALE: item ({0}) not found. Make sure sales are loaded after items and that IDs match.", sale.itemId));
					}
				}
			}
		}
	}

	// Add a message to the console.
	private void addMessage(string message)
	{
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage(GrConsole.eType.Message, "Store Item Manager: " + message);
	}
	
	/// <summary>
	/// Must match the '|' separator that fullId uses to join ids.
	/// </summary>
	private static char[]					kIdSeparators				= new char[] { '|' };
	
	private Dictionary<string, StoreItem> 	mDict;
	private List<StoreItem>					mList;

}
