/// <summary>
/// Shows how many of a consumable store item the player already owns on a Store_ItemPannel. It
/// looks up the owned quantity in inventory, writes the owned-quantity line only when it is above
/// zero, and hides the stat area when both its stat and level text are empty. Button setup is
/// narrowed to the cost button alone.
/// </summary>
internal class StoreListItemConsumable:StoreListItem
{
	public StoreListItemConsumable( UIStoreListItemContainer obj,StoreItemBase item):base(obj,item)
	{
	}

	public override void refresh()
	{
		base.refresh();
		
		if( !shouldRefresh() )
			return;
		
		StoreItem storeItem = item as StoreItem;
		
		if( storeItem != null && obj != null ) {
			Store_ItemPannel panel = obj.GetComponent<Store_ItemPannel>();
			if( panel != null ) {
				string text = string.Empty;

                int quantity = 0;
                // Inventory is looked up by the item's purchase id. A missing entry counts as 0,
                // which leaves the stat text empty.
                InventoryItem invItem = Main.instance.playerProfile.inventoryManager.getItem( storeItem.purchaseId );
                if( invItem != null ) {
                    quantity = invItem.quantity;
                }

				if ( quantity > 0) 
					text += string.Format( GrUtils.getLocalizedString("store:itemlist_havequantity"), quantity );
				
				panel.setStatText( text );
				bool active = !string.IsNullOrEmpty(panel.statField.Text) || !string.IsNullOrEmpty(panel.levelField.Text);
				// The stat field's parent is shown only if the stat or level text is non-empty, so
				// an unowned item with no level text hides the whole stat area.
				panel.statField.gameObject.transform.parent.gameObject.active = active;
			}
		}
	}

	protected override void setupStoreItemPanelButtons(Store_ItemPannel panel,StoreItem storeItem)
	{
		// Sets up only the cost button for consumables.
		setupStoreItemPanelCostButton(panel,storeItem);
	}
}
