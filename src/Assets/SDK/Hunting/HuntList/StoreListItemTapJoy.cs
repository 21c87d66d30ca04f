/// <summary>
/// Shows a rewarded-offer row on a Bank_Info panel with the item's name, icon and a localized "get"
/// label. Its buy button is bound to a delegate that launches the AAds offer flow.
/// </summary>
internal class StoreListItemTapJoy:StoreListItem
{
	public StoreListItemTapJoy( UIStoreListItemContainer obj,StoreItemBase item):base(obj,item)
	{
	}
	
	public override void refresh()
	{
		base.refresh();
		
		if( !shouldRefresh() )
			return;
		
		BankItem bankItem = item as BankItem;
		
		if( bankItem != null && obj != null ) {
			Bank_Info panel = obj.GetComponent<Bank_Info>();
			if( panel != null ) {
				panel.setDesc(bankItem.displayName);
				panel.setCost( GrUtils.getLocalizedString("core:tapjoy_get!") );
				GuiStoreUtils.setTextureOnGameObject(bankItem.displayTexturePath,panel.sampleIcon);
                if (panel.buy != null)
                {
                    // The buy button runs the delegate with the item's full id, and its control id
                    // and argument are cleared.
                    panel.buy.setDelegate(buttonDelegate, item.fullId);
                    panel.buy.controlId = null;
                    panel.buy.controlIdArgument = null;
                }
			}
		}
	}
	
	private void buttonDelegate( UIButton button, string param )
	{
		AAds.Tapjoy.Launch( true );
	}
}
