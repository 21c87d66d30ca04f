/*
 * Maps each item type to the maximum number of items an equip slot of that type holds, and passes
 * each pair to a caller-supplied delegate.
 */
using System.Collections.Generic;

public class EquipSlotTable
{
	public delegate void ApplyToDelegate(InventoryItem.eType type, int equipSlotMaxCount);
	
	private Dictionary<InventoryItem.eType, int> mMaxItemCountDict;
	
	public EquipSlotTable()
	{
		mMaxItemCountDict = new Dictionary<InventoryItem.eType, int>();
	}
	
	~EquipSlotTable()
	{
	}
	
	public void addEntry(InventoryItem.eType type, int maxCount)
	{
		// Dictionary.Add throws if the type is already present.
		mMaxItemCountDict.Add(type, maxCount);
	}
	
	public void applyDelateToItems(ApplyToDelegate del)
	{
		foreach(KeyValuePair<InventoryItem.eType, int> keyValuePair in mMaxItemCountDict)
		{
			del.Invoke(keyValuePair.Key, keyValuePair.Value);
		}
	}
}
