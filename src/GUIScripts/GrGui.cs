using System.Collections.Generic;
using UnityEngine;

// The game's screen-space gui: virtual screen size, cursor, the stack of store popups and the top bar.
public class GrGui : GrSingleton<GrGui>
{
    public delegate void onPopupQueueChanged();
    public event onPopupQueueChanged popupQueueChangedEvent;

    private List<GrGuiPopup> mPopups = new List<GrGuiPopup>();
    private Store_TopBarGUI mTopBar;

    public void init()
    {
        mPopups.Clear();
    }

    public void update()
    {
        for (int i = mPopups.Count - 1; i >= 0; --i)
        {
            if (mPopups[i].gameObject == null)
            {
                removePopup(mPopups[i]);
            }
        }
        // the active top bar counts up to the profile's figures
        if (mTopBar != null && mTopBar.active)
        {
            mTopBar.updateData();
        }
    }

    // Gui space is the screen in pixels with its origin at the top left.
    public float getVirtualWidth()
    {
        return Screen.width;
    }

    public float getVirtualHeight()
    {
        return Screen.height;
    }

    public Vector2 screenPosToGuiPos(Vector2 screenPos)
    {
        return new Vector2(screenPos.x, getVirtualHeight() - screenPos.y);
    }

    public Vector2 getCursorPosition()
    {
        Vector3 mouse = Input.mousePosition;
        return screenPosToGuiPos(new Vector2(mouse.x, mouse.y));
    }

    // The scene's top bar (currency, energy, level), kept across scenes once found.
    public Store_TopBarGUI topBar
    {
        get
        {
            if (mTopBar == null)
            {
                mTopBar = Object.FindObjectOfType(typeof(Store_TopBarGUI)) as Store_TopBarGUI;
                if (mTopBar != null)
                {
                    Object.DontDestroyOnLoad(mTopBar.gameObject);
                }
            }
            return mTopBar;
        }
    }

    public void destroyTopBar()
    {
        if (mTopBar != null)
        {
            Object.Destroy(mTopBar.gameObject);
        }
        mTopBar = null;
    }

    public void addPopup(GrGuiPopup popup)
    {
        mPopups.Add(popup);
        if (popupQueueChangedEvent != null)
        {
            popupQueueChangedEvent();
        }
    }

    private void removePopup(GrGuiPopup popup)
    {
        if (mPopups.Remove(popup))
        {
            popup.destroy();
            if (popupQueueChangedEvent != null)
            {
                popupQueueChangedEvent();
            }
        }
    }

    public void removeTopPopup()
    {
        if (mPopups.Count > 0)
        {
            removePopup(mPopups[mPopups.Count - 1]);
        }
    }

    public void refreshPopups()
    {
        foreach (GrGuiPopup popup in mPopups.ToArray())
        {
            popup.refresh();
        }
    }
}
