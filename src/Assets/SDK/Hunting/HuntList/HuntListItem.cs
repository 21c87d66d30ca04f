/*
 * Pairs a hunt-list entry's object with its mission, and subclasses override refresh to fill the
 * entry.
 */
using UnityEngine;

// An entry of the hunt list (or a hunt info panel) shown from its mission.
public class HuntListItem
{
    public bool canShowLocked = true;

    protected GrMission mMission = null;
    private GameObject mObject = null;
    private UIStoreListItemContainer mContainer = null;

    public HuntListItem(UIStoreListItemContainer obj, GrMission mis) : this(obj.gameObject, mis)
    {
        mContainer = obj;
        // The container's onDataRefresh delegate is pointed at refresh, so the container can
        // trigger this item's redraw.
        mContainer.onDataRefresh = new UIStoreListItemContainer.OnDataRefresh(this.refresh);
    }

    public HuntListItem(GameObject obj, GrMission mis)
    {
        mObject = obj;
        mMission = mis;
    }

    public GameObject obj
    {
        get { return mObject; }
    }

    public GrMission mission
    {
        get { return mMission; }
    }

    public virtual void refresh()
    {
    }

    protected virtual bool shouldRefresh()
    {
        // A plain object with no container always refreshes; a container entry refreshes only
        // while it is visible.
        return mContainer == null || mContainer.isVisible;
    }
}
