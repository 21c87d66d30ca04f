using UnityEngine;

// A store popup made from a prefab, stacked on GrGui until removed.
public abstract class GrGuiPopup
{
    private GameObject mObject;

    public GameObject gameObject { get { return mObject; } }

    public abstract void refresh();

    protected void createPrefab(string prefabPath)
    {
        mObject = Object.Instantiate(Resources.Load(prefabPath)) as GameObject;
        GrSingleton<GrGui>.instance.addPopup(this);
    }

    public virtual void destroy()
    {
        if (mObject != null)
        {
            Object.Destroy(mObject);
        }
        mObject = null;
    }
}
