/// <summary>
/// Base wrapper that binds one list row container to the object that fills it. The constructor
/// hooks the container's removed, refresh and hidden callbacks to this object's virtual methods, so
/// subclass overrides receive them. Subclasses call shouldRefresh to skip work on rows that are not
/// visible. onHidden counts hides across all rows to unload unused assets periodically.
/// </summary>
public class StoreListItemBase
{
	private UIStoreListItemContainer mContainer = null;

	public StoreListItemBase( UIStoreListItemContainer obj)
	{
		mContainer = obj;
		// The callbacks are assigned, not added, so a container only notifies the most recently
		// constructed wrapper.
		mContainer.onRemovedFromList = new UIStoreListItemContainer.OnRemoved(this.onRemovedFromList);
        mContainer.onDataRefresh = new UIStoreListItemContainer.OnDataRefresh(this.refresh);
        mContainer.onHidden = new UIStoreListItemContainer.OnHidden(this.onHidden);
	}

    public UIStoreListItemContainer container
    {
        get { return mContainer; }
    }

    public virtual string fullId
    {
        get { return string.Empty; }
    }

	public virtual void refresh()
	{
	}

	/// <summary>
	/// The container argument is ignored. This overload forwards to the parameterless refresh.
	/// </summary>
	public virtual void refresh( UIStoreListItemContainer listItemContainer )
	{
		refresh();
	}

    public virtual void onHidden(UIStoreListItemContainer listItemContainer)
    {
        // The counter is static, so it counts hides across every row. With smHiddenUnload at 20,
        // the 20th, 40th and every later multiple of 20 triggers an unload.
        ++smHiddenCount;

        // Periodically we need to call Unload the Resources
        // to prevent the app from crashing due to out-of-memory.
        if( smHiddenCount % smHiddenUnload == 0 ) {
            UnityEngine.Resources.UnloadUnusedAssets();
        }

    }

    public virtual void onRemovedFromList(UIStoreListItemContainer listItemContainer)
	{
	}

    protected virtual void onListItemFocus( bool opening, bool listFocus )
    {
    }

	protected virtual bool shouldRefresh()
	{
		if( mContainer != null ) {
			// A row with a container refreshes only while the container is visible. A row without
			// one always refreshes.
			return mContainer.isVisible;
		}
		return true;
	}

    private static int smHiddenCount = 0;
    private static readonly int smHiddenUnload = 20; // unload every => hidden item.
}
