/// <summary>
/// Shows a VIP combo row on a Bank_Info panel and binds two buttons. For gold or silver subscribers
/// the refresh swaps in the matching VIP icon and a "Benefits" cost label. For other players it
/// leaves the panel as it is. The first button launches the AAds offer flow. The second opens a
/// benefits page for subscribers and starts a gold subscription purchase for everyone else.
/// </summary>
internal class StoreListItemCombo:StoreListItem
{
	public StoreListItemCombo( UIStoreListItemContainer obj,StoreItemBase item,PurchaseManager fepurchaser):base(obj,item)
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
                // Gold is checked first, so a player subscribed to both plans gets the gold icon.
                if(Main.instance.isSubscriberToPlan(".gold") ) 		
                {
					GuiStoreUtils.setTextureOnGameObject("Core/GUI/Store/StoreItems/VIP_Gold", panel.sampleIcon);
					panel.setCost("Benefits");
					panel.setDesc( string.Empty);
                }
                else if(Main.instance.isSubscriberToPlan(".silver") ) 
                {
					GuiStoreUtils.setTextureOnGameObject("Core/GUI/Store/StoreItems/VIP_Silver", panel.sampleIcon);
					panel.setCost("Benefits");
					panel.setDesc( string.Empty);
                }

                // Both buttons are bound to delegates with the item's full id, and their control
                // id and argument are cleared. This happens again on every visible refresh.
                if (panel.buy != null)
                {
                    panel.buy.setDelegate(buttonDelegate, item.fullId);
                    panel.buy.controlId = null;
                    panel.buy.controlIdArgument = null;
                }
                if (panel.buy2 != null)
                {
                    panel.buy2.setDelegate(buttonDelegate2, item.fullId);
                    panel.buy2.controlId = null;
                    panel.buy2.controlIdArgument = null;
                }
			}
		}
	}
	
	private void buttonDelegate( UIButton button, string param )
	{
		AAds.Tapjoy.Launch( true );
	}

	private void buttonDelegate2( UIButton button, string param )
	{
        // Subscribers to either plan are sent to an external web page through Application.OpenURL.
        if (Main.instance.isSubscriberToPlan(".gold") || Main.instance.isSubscriberToPlan(".silver"))
        {
            UnityEngine.Application.OpenURL("http://m.gamestudio.example/android/vip-benefits?navbar=N");
		}
		else {
            // Other players get the gold subscription product, and the result goes to GrIap's own
            // onBuyIapResult.
            GrSingleton<GrIap>.instance.buyProduct(Main.instance.getSubscriptionProductId("gold"), new GrIap.BuyCallback(GrSingleton<GrIap>.instance.onBuyIapResult), "subscription");
		}
	}
}
