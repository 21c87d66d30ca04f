/// <summary>
/// Wraps a timed store pack in a list row. refresh fills the Store_PackPanel's name, discount text
/// and popup button, and hands the panel an updateState callback. updateState removes the row from
/// its scroll list once the pack expires and writes the remaining time on the button. Removal from
/// the list clears the panel's state before the base handler runs.
/// </summary>
internal class StoreListItemPack:StoreListItemBase
{
    private StorePack mPack = null;

	public StoreListItemPack( UIStoreListItemContainer obj, StorePack storePack ):base(obj)
	{
        mPack = storePack;
	}

    public override string fullId
    {
        // The row's id is the pack id.
        get { return mPack.id; }
    }

    public override void refresh()
	{
		base.refresh();
		if( !shouldRefresh() )
            return;

        Store_PackPanel panel = container.gameObject.GetComponent<Store_PackPanel>();
        if (panel != null)
        {
            panel.nameText.Text = mPack.displayName;
            // The localized text is a format string that receives the pack discount as argument 0.
            panel.discountText.Text = string.Format(GrUtils.getLocalizedString("core:package_percentoff"),mPack.discount);
            panel.popupButton.setDelegate(onButtonPressed, string.Empty);
            // The panel keeps this callback and calls it whenever it updates, which is how the
            // countdown and the expiry removal reach this row.
            panel.updateState = updateState;
        }
    }

    public override void onRemovedFromList(UIStoreListItemContainer listItemContainer)
	{
        Store_PackPanel panel = container.gameObject.GetComponent<Store_PackPanel>();
        if (panel != null)
        {
            // Clears the panel's state first, so a reused pooled panel does not keep this pack's
            // state.
            panel.ClearState();
        }
        base.onRemovedFromList(listItemContainer);
	}

    private void updateState()
    {
        if (mPack.isExpired())
        {
            // An expired pack removes its own container from the owning scroll list. The button
            // text is still written afterwards.
            container.GetScrollList().RemoveItem(container, false);
        }

        Store_PackPanel panel = container.gameObject.GetComponent<Store_PackPanel>();
        if (panel != null)
        {
            panel.buttonTextField.Text = mPack.getRemainingTime(StorePack.TimeFormat.New | StorePack.TimeFormat.Short);
        }
    }

    private void onButtonPressed(UIButton button, string arg)
    {
        // The popup opens only for a pack that is set and still valid by isValid(false).
        if (mPack != null && mPack.isValid(false) )
        {
            Main.instance.purchaseManager.showPackPopup(mPack);
        }
    }
}
