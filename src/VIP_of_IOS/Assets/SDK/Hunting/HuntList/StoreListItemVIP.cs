/*
 * Shows a VIP subscription row on a Bank_Info panel and binds its buy button to a delegate. When
 * tapped, the delegate buys the gold or silver subscription product according to the item id, and
 * logs a message when the id names neither.
 */
using System;

internal class StoreListItemVIP:StoreListItem
{
    public StoreListItemVIP(UIStoreListItemContainer obj, StoreItemBase item, PurchaseManager fepurchaser) : base(obj, item) { }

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
				if( panel.buy != null ) {
					// Binds the buy button to the subscription delegate with the item's full id,
					// clearing its control id and argument.
					panel.buy.setDelegate(buttonDelegate, item.fullId);
					panel.buy.controlId = null;
					panel.buy.controlIdArgument = null;
				}
			}
		}
	}
	
	private void buttonDelegate( UIButton button, string param )
	{
        // Matching is a substring test on the item id with "gold" checked first. For example, an
        // id containing "gold" buys the gold subscription even if it also contains "silver".
        if(item.id.Contains("gold") ) {
            GrSingleton<GrIap>.instance.buyProduct(Main.instance.getSubscriptionProductId("gold"), new GrIap.BuyCallback(GrSingleton<GrIap>.instance.onBuyIapResult), "subscription");
        }
		else if(item.id.Contains("silver") ) {
            // Ids that contain "silver" but not "gold" buy the silver subscription. The result
            // goes to the same GrIap callback as the gold purchase.
            GrSingleton<GrIap>.instance.buyProduct(Main.instance.getSubscriptionProductId("silver"), new GrIap.BuyCallback(GrSingleton<GrIap>.instance.onBuyIapResult), "subscription");
		}
		else {
			GrDebug.log("No Subscription selected");
		}
	}


}
