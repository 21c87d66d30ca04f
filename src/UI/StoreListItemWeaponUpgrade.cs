/*
 * A store list entry for weapon upgrades. Its refresh runs the base refresh and finds the item
 * panel but adds no setup of its own.
 */
using UnityEngine;

namespace UI
{
	class StoreListItemWeaponUpgrade : StoreListItem
	{
		public StoreListItemWeaponUpgrade (UIStoreListItemContainer obj, StoreItemBase item) : base(obj, item)
		{
		}
		
		GameObject m_object = null;
		StoreItemBase m_item = null;
		
		public override void refresh ()
		{
			base.refresh ();
			
			if( !shouldRefresh() )
				return;
			
			StoreItem storeItem = item as StoreItem;
			if( storeItem != null && obj != null)
			{
				Store_ItemPannel storePanel = obj.GetComponent<Store_ItemPannel>();
				if(storePanel != null)
				{
				}
			}
		}
	}
}
