/*
 * Holds a fixed number of inventory items of one item type at indexed positions. It keeps a count
 * of filled positions and sets each item's slot back-reference. Loading takes two steps:
 * loadFromXml stores item ids from the items element, and linkItems later resolves them against a
 * parent item's children and discards the ids. linkItems therefore must run once, after loading.
 * createXmlNode writes the slot back out with one item element per position.
 */
using System.Xml;

public class EquipSlot
{
	private string[] mTempItemIds;
	private int mItemCount;
	private InventoryItem[] mItems;
	
	private InventoryItem.eType mType;
	
	private int mMaxItemCount;
	
	public EquipSlot(InventoryItem.eType type, int maxItemCount)
	{
		mType = type;
		mTempItemIds = new string[maxItemCount];
		mItems = new InventoryItem[maxItemCount];
		
		mMaxItemCount = maxItemCount;
	}
	
	~EquipSlot()
	{
	}
	
	public void loadFromXml(XmlNode node)
	{
		for(XmlNode n = node.FirstChild; n != null; n = n.NextSibling)
		{
			if(n.Name == "items")
			{
				parseItems(n);
			}
		}
	}
	
	/// <summary>
	/// A non-null item is first removed from any other position it holds here, so it appears only
	/// once. The item being replaced loses its slot back-reference, and passing null empties the
	/// index.
	/// </summary>
	public void setItem(int itemIndex, InventoryItem item)
	{
		if(item != null)
		{
			mItemCount -= GrUtils.removeItemPreserveIndices(mItems,item);
		}
		
		InventoryItem curItem = mItems[itemIndex];
		
		if(curItem != null)
		{
			curItem.setSlot(null);
			--mItemCount;
		}
		
		mItems[itemIndex] = item;
		
		if(item != null)
		{
			++mItemCount;
			item.setSlot(this);
		}
	}
	
	/// <summary>
	/// Swaps positions only; the count and the items' slot references stay unchanged.
	/// </summary>
	public void swap(int itemIndexA, int itemIndexB)
	{
		InventoryItem itemA = mItems[itemIndexA];
		InventoryItem itemB = mItems[itemIndexB];
		
		mItems[itemIndexA] = itemB;
		mItems[itemIndexB] = itemA;
	}
	
	/// <summary>
	/// Fills the lowest empty index, and returns false when the slot is already full.
	/// </summary>
	public bool addItemToEmptyIndex(InventoryItem item)
	{
		if(mItemCount == mMaxItemCount)
		{
			GrDebug.log("full!" + mItemCount);
			
			return false;
		}
		for(int i = 0; i < mMaxItemCount; ++i)
		{
			if(mItems[i] == null)
			{
				setItem(i, item);
				
				return true;
			}
		}
		
		return false;
	}
	
	public void setType(InventoryItem.eType type)
	{
		mType = type;
	}
	
	public bool isFull()
	{
		return mItemCount == mMaxItemCount;
	}
	
	/// <summary>
	/// Every position gets an item element, with an empty id element for an empty position, so the
	/// number of entries written always equals the maximum count.
	/// </summary>
	public XmlNode createXmlNode(XmlDocument xmlDoc)
	{
		// slot node
		XmlNode rootNode = xmlDoc.CreateElement("slot");
		
		// type node
		XmlNode typeNode = xmlDoc.CreateElement("type");
		typeNode.InnerText = mType.ToString();
		rootNode.AppendChild(typeNode);
		
		// items node
		XmlNode itemsNode = xmlDoc.CreateElement("items");
		rootNode.AppendChild(itemsNode);
		
		// id nodes
		for(int i = 0; i < mMaxItemCount; ++i)
		{
			InventoryItem item = mItems[i];
			
			// item node
			XmlNode itemNode = xmlDoc.CreateElement("item");
			itemsNode.AppendChild(itemNode);
			
			// id node
			XmlNode idNode = xmlDoc.CreateElement("id");
			if(item != null) idNode.InnerText = item.id;
			itemNode.AppendChild(idNode);
		}
		
		return rootNode;
	}
	
	public string getItemId(int which)
	{
		// An index at or past the end returns null rather than throwing.
		if(which >= mItems.Length)
		{
			return null;
		}
		
		InventoryItem item = mItems[which];
		if(item == null)
		{
			return null;		
		}
		
		return mItems[which].id;
	}
	
	public InventoryItem getItem(int which = 0)
	{
		if(which >= mItems.Length)
		{
			return null;
		}
		
		return mItems[which];
	}
	
	public int getItemIndex(InventoryItem item)
	{
		for(int i = 0; i < mItems.Length; ++i)
		{
			if(mItems[i] == item)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	public void linkItems(InventoryItem parentItem)
	{
		for(int i = 0; i < mMaxItemCount; ++i)
		{
			string parentItemId = mTempItemIds[i];
			
			if(parentItemId == null)
			{
				continue;
			}
			
			InventoryItem item = parentItem.getChildById(parentItemId);
			if(item == null)
			{
				continue;
			}
			
			// Only a previously empty index raises the count, so linking over an existing item
			// does not count it twice.
			if(mItems[i] == null)
			{
				++mItemCount;
			}
			mItems[i] = item;
			item.setSlot(this);
		}
		
		// we no longer need this anymore
		mTempItemIds = null;
	}
	
	private void parseItems(XmlNode node)
	{
		int i = 0;
		
		// Ids fill mTempItemIds in reading order. Item elements without an id are skipped, and
		// reading stops once the maximum count is reached.
		for(XmlNode n = node.FirstChild; n != null; n = n.NextSibling)
		{
			if(n.Name == "item")
			{
				string id = GrXml.getString(n, "id", null);
				if(id != null)
				{
					if(i >= mMaxItemCount)
					{
						break;
					}
					mTempItemIds[i] = id;
					
					++i;
				}
			}
		}
	}
	
	public InventoryItem.eType type
	{
		get{return mType;}
	}
	
	public int itemCount
	{
		get{return mItemCount;}
	}
	
	public int maxItemCount
	{
		get{return mMaxItemCount;}
	}
	
	private void addMessage(string message)
	{
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage(GrConsole.eType.Message, string.Format("EquipSlot: {0}", message));
	}
}
