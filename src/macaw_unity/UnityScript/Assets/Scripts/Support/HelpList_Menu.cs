using UnityEngine;

public class HelpList_Menu : MonoBehaviour
{
    /// <summary>
    /// Optional builder for the list. When it is null, makeList creates three default entries
    /// instead.
    /// </summary>
    public HelpList_Menu.InitializeListCallback initListHelp;

    public UIScrollList list;

    public GameObject listItem;

    public void initializeHelpList()
    {
        // Passes an empty argument string through to the builder.
        this.makeList(this.initListHelp, string.Empty, this.listItem);
    }

    public void resetScroll(IUIListObject scrollTo)
    {
        float damping = 1f;
        // Sets the position directly before the damped ScrollToItem below, which then animates to
        // the target from there.
        this.list.ScrollPosition = 1f * -2048f / this.list.ContentExtents;
        if (scrollTo != null)
        {
            this.list.ScrollToItem(scrollTo, damping);

            this.list.SelectedItem = scrollTo;
        }
        else
        {
            // With no target item, the list scrolls to its first entry.
            this.list.ScrollToItem(0, damping);
        }
    }

    /// <summary>
    /// Clears the list, then fills it with either the callback or the default template, and finally
    /// scrolls. The callback's return value picks the item to scroll to and select.
    /// </summary>
    public void makeList(HelpList_Menu.InitializeListCallback cb, string arg, GameObject defaultListItem)
    {
        this.list.ClearList(true);

        IUIListObject scrollTo = null;

        if (cb != null)
        {
            scrollTo = cb(this.list, arg);
        }
        else if (defaultListItem != null)
        {
            // Builds exactly three entries labelled "1/3", "2/3" and "3/3", taking the image for
            // entry i from the help-screen image path for index i.
            for (int maxItems = 3, i = 0; i < maxItems; i++)
            {
                IUIListObject obj = this.list.CreateItem(defaultListItem);
                HelpItem_info component = obj.gameObject.GetComponent<HelpItem_info>();
                component.setTextForId(string.Format("{0}/{1}", i + 1, maxItems));

                string path = GrSingleton<GrHelpScreenImagePath>.instance.getImagePath(i);
                component.setSpriteImage(path);
            }
        }

        this.resetScroll(scrollTo);
    }

    public delegate IUIListObject InitializeListCallback(UIScrollList scrollList, string arg);
}
