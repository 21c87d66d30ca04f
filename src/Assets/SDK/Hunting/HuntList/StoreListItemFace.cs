/// <summary>
/// Shows a face skin row on a Bank_Info panel. The skin that is currently equipped gets a disabled
/// button and an "active" label, and the other skins get an enabled button and a "use" label.
/// </summary>
internal class StoreListItemFace:StoreListItem
{
	public StoreListItemFace( UIStoreListItemContainer obj,StoreItemBase item):base(obj,item)
	{
	}

	public override void refresh()
	{
		base.refresh();
		
		if( !shouldRefresh() )
			return;
		
		StoreItem storeItem = item as StoreItem;
		
		if( storeItem != null && obj != null ) {
			Bank_Info panel = obj.GetComponent<Bank_Info>();
			if( panel != null ) {
				// Control id and argument are set to empty strings rather than null.
				panel.buy.controlId = string.Empty;
				panel.buy.controlIdArgument = string.Empty;
				
				panel.setDesc(storeItem.displayName);

				GuiStoreUtils.setTextureOnGameObject(storeItem.displayTexturePath, panel.sampleIcon);

				// The face is equipped when the profile's skin type equals this item's id.
				bool faceEquipped = Main.instance.playerProfile.skinType == item.id;
				UIButton.CONTROL_STATE state = faceEquipped ? UIButton.CONTROL_STATE.DISABLED : UIButton.CONTROL_STATE.NORMAL;
				panel.buy.SetControlState( state );
				panel.setCost( faceEquipped ? GrUtils.getLocalizedString("core:generic_active") : GrUtils.getLocalizedString("core:generic_use") );
			}
		}
	}
}
