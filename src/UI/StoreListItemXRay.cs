/*
 * A store list entry for X-ray items. It clears the panel's stat text and hooks focus handling,
 * then shows or hides the stat area depending on whether any text remains.
 */
using UnityEngine;

namespace UI
{
	class StoreListItemXRay : StoreListItem
	{
		public StoreListItemXRay (UIStoreListItemContainer obj, StoreItemBase item) : base(obj, item)
		{
		}
		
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
					storePanel.setStatText( string.Empty );
					storePanel.onFocusChanged		= onListItemFocus;

					// True when the stat or level field still holds text after setStatText.
					bool noStats = !string.IsNullOrEmpty(storePanel.statField.Text) || !string.IsNullOrEmpty(storePanel.levelField.Text);
					// Toggles the stat field's parent, using the legacy active property, so the
					// whole stat area disappears when both fields are empty.
					storePanel.statField.gameObject.transform.parent.gameObject.active = noStats;
				}
			}
		}
		
		
	}
}
