/// <summary>
/// Fills a bank row's Bank_Info panel from a BankItem while the row is visible. It sets the
/// description, price, icon and buy button routing, then the sale label. The sale step is a
/// protected virtual method, so subclasses can change it.
/// </summary>
internal class StoreListItemBank:StoreListItem
{
	public StoreListItemBank( UIStoreListItemContainer obj,StoreItemBase item):base(obj,item)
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
				// The quantity shown is the first non-zero amount among soft currency, hard
				// currency and energy. For example, soft 0 and hard 50 give "Name\n50". If all
				// three are 0, "0" is shown.
				uint currencyQuantity = bankItem.softCurrency;
				if( currencyQuantity == 0)
					currencyQuantity = bankItem.hardCurrency;
				if( currencyQuantity == 0)
					currencyQuantity = bankItem.energy;

				panel.setDesc(bankItem.displayName + '\n' + currencyQuantity);
				panel.setCost(bankItem.displayPrice);
				
				GuiStoreUtils.setTextureOnGameObject(bankItem.displayTexturePath,panel.sampleIcon);

                if (panel.buy != null)
                {
                    // In-app purchase items route the buy button to GUI_BUY_IAP and all other
                    // price types to GUI_BUY_BANK. Both pass the item's full id as the argument.
                    if ( bankItem.priceType == BankItem.EPriceType.iap ) {
                        panel.buy.controlId = "GUI_BUY_IAP";
                        panel.buy.controlIdArgument = bankItem.fullId;
                    }
                    else
                    {
                        panel.buy.controlId = "GUI_BUY_BANK";
                        panel.buy.controlIdArgument = bankItem.fullId;
                    }
				}
                setupBankItemPanelSale(panel, bankItem);
			}
		}
	}

    protected virtual void setupBankItemPanelSale( Bank_Info panel, BankItem bankItem )
    {
        // Stays null when the item is not on sale, so setSaleText receives null in that case.
        string label = null;
        if (bankItem.isOnSale)
        {
            string saleLabel = GrUtils.getLocalizedString("store:label_sale");
            // The localized sale text is a format string that receives the discount as argument 0.
            label = string.Format(saleLabel, bankItem.discount);
        }

        panel.setSaleText( label );
    }
}
