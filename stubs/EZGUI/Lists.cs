// Replacement for the EZGUI package: the scroll list (UIScrollList) and its items (UIListItem, UIListItemContainer).
using System.Collections.Generic;
using UnityEngine;
using EZGUI;

// A vertical list of items: created from prefabs or added, and laid out top-down.
public class UIScrollList : MonoBehaviour
{
    public GameObject[] prefabItems = new GameObject[0];
    public GameObject[] sceneItems = new GameObject[0];

    // Held as MonoBehaviours (every list object is one), so that a copied list gets its own list.
    List<MonoBehaviour> mItems = new List<MonoBehaviour>();
    float mExtents;

    void Start()
    {
        foreach (GameObject go in sceneItems) if (go != null) AddItem(go);
        foreach (GameObject go in prefabItems) if (go != null) CreateItem(go);
    }

    public int Count { get { return mItems.Count; } }
    public IUIListObject GetItem(int index) { return index >= 0 && index < mItems.Count ? mItems[index] as IUIListObject : null; }

    // Total length of the laid-out items.
    public float ContentExtents { get { return mExtents; } }

    // Scroll position, 0 (top) to 1 (bottom): nothing is shown, so nothing scrolls.
    public float ScrollPosition { set { } }

    public IUIListObject CreateItem(GameObject prefab) { return CreateItem(prefab, null); }

    public IUIListObject CreateItem(GameObject prefab, string text)
    {
        if (prefab == null) return null;
        GameObject go = (GameObject)Object.Instantiate(prefab);
        IUIListObject item = AddItem(go);
        if (item != null && text != null) item.Text = text;
        return item;
    }

    public IUIListObject AddItem(GameObject go)
    {
        IUIListObject item = go == null ? null : go.GetComponent(typeof(IUIListObject)) as IUIListObject;
        if (item != null)
        {
            mItems.Remove(item as MonoBehaviour);
            mItems.Add(item as MonoBehaviour);
            item.transform.parent = transform;
            item.SetList(this);
            RepositionItems();
        }
        return item;
    }

    public void RemoveItem(IUIListObject item, bool destroy)
    {
        if (item == null || !mItems.Remove(item as MonoBehaviour)) return;
        item.SetList(null);
        item.OnRemovedFromList();
        if (destroy) Object.Destroy(item.gameObject);
        RepositionItems();
    }

    public void ClearList(bool destroy)
    {
        while (mItems.Count > 0) RemoveItem(mItems[mItems.Count - 1] as IUIListObject, destroy);
    }

    // Lays the items out downwards from the list's origin, each below the one before, and numbers them.
    public void RepositionItems()
    {
        float y = 0f;
        for (int i = 0; i < mItems.Count; i++)
        {
            IUIListObject item = (IUIListObject)mItems[i];
            item.Index = i;
            float h = ListLayout.ItemHeight(item);
            Vector3 p = item.transform.localPosition;
            item.transform.localPosition = new Vector3(p.x, -y - h / 2f, p.z);
            y += h;
        }
        mExtents = y;
    }

    // Scrolling and selection show nothing here.
    public void ScrollToItem(IUIListObject item, float scrollTime) { }
    public void ScrollToItem(int index, float scrollTime) { }
    public IUIListObject SelectedItem { set { } }
    public void SetSelectedItem(int index) { }
}

// A button that is an item of a scroll list.
public class UIListItem : UIButton, IUIListObject
{
    public int Index { set { } }
    public string text { set { Text = value; } }
    public void SetList(UIScrollList list) { }
    public virtual void OnRemovedFromList() { }
}

// A list item made of child controls and sprites; its edges enclose its children.
public class UIListItemContainer : MonoBehaviour, IUIListObject
{
    UIScrollList mList;
    SpriteRoot[] mSprites = new SpriteRoot[0];
    SpriteText[] mTexts = new SpriteText[0];

    public int Index { set { } }
    public Vector2 TopLeftEdge { get; private set; }
    public Vector2 BottomRightEdge { get; private set; }

    public UIScrollList GetScrollList() { return mList; }
    public void SetList(UIScrollList list) { mList = list; }
    public virtual void OnRemovedFromList() { }

    // The first child text.
    public string Text
    {
        set { ScanIfEmpty(); if (mTexts.Length > 0) mTexts[0].Text = value; }
    }

    void ScanIfEmpty() { if (mSprites.Length == 0 && mTexts.Length == 0) ScanChildren(); }

    // Finds the sprites, controls and texts below this object.
    public void ScanChildren()
    {
        mSprites = GetComponentsInChildren<SpriteRoot>(true);
        mTexts = GetComponentsInChildren<SpriteText>(true);
    }

    // Top-left and bottom-right corners (in this object's space) of the rectangle holding every child sprite.
    public void FindOuterEdges()
    {
        ScanIfEmpty();
        bool any = false;
        Vector2 tl = Vector2.zero, br = Vector2.zero;
        foreach (SpriteRoot s in mSprites)
        {
            Vector3 c = transform.InverseTransformPoint(s.transform.position) + s.offset;
            float l = c.x - s.width / 2f, r = c.x + s.width / 2f, t = c.y + s.height / 2f, b = c.y - s.height / 2f;
            if (!any) { tl = new Vector2(l, t); br = new Vector2(r, b); any = true; continue; }
            tl = new Vector2(Mathf.Min(tl.x, l), Mathf.Max(tl.y, t));
            br = new Vector2(Mathf.Max(br.x, r), Mathf.Min(br.y, b));
        }
        TopLeftEdge = tl;
        BottomRightEdge = br;
    }

    public virtual void Hide(bool tf)
    {
        ScanIfEmpty();
        foreach (SpriteRoot s in mSprites) if (s != null) s.Hide(tf);
        foreach (SpriteText t in mTexts) if (t != null) t.Hide(tf);
    }

}

namespace EZGUI
{
    // Layout of list items: an item's height is its sprite's, or a container's outer edges' span.
    internal static class ListLayout
    {
        public static float ItemHeight(IUIListObject item)
        {
            UIListItemContainer c = item as UIListItemContainer;
            if (c != null) return Mathf.Abs(c.TopLeftEdge.y - c.BottomRightEdge.y);
            SpriteRoot s = item as SpriteRoot;
            return s != null ? s.height : 0f;
        }
    }
}
