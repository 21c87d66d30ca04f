// Replacement for the EZGUI package: UIManager, the scene's UI hub (pointer listeners, localization, invoke callback).
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public delegate void PointerInfoDelegate(POINTER_INFO ptr);
    public delegate string LocalizeDelegate(string localizationKey);
    public delegate bool InvokeDelegate(string controlId, string argument);

    static UIManager sInstance;

    // Volume of the UI's sounds.
    public float volume = 1f;

    List<SpriteText> mLocalized = new List<SpriteText>();
    LocalizeDelegate mLocalize;
    InvokeDelegate mInvoke;

    // The UIManager of the scene ("UiManager" object), or one made on first use.
    public static UIManager instance
    {
        get
        {
            if (sInstance == null) sInstance = FindObjectOfType<UIManager>();
            if (sInstance == null) sInstance = new GameObject("UiManager").AddComponent<UIManager>();
            return sInstance;
        }
    }

    public static bool exists { get { return sInstance != null; } }

    void Awake()
    {
        if (sInstance == null) sInstance = this;
    }

    void OnDestroy()
    {
        if (sInstance == this) sInstance = null;
    }

    // No pointer touches the screen here: the listeners hear nothing and no pointer hits the UI.
    public void AddMouseTouchPtrListener(PointerInfoDelegate del) { }
    public bool DidPointerHitUI(int id) { return false; }

    public void setLocalizeCallback(LocalizeDelegate del) { mLocalize = del; }

    internal string Localize(string localizationKey)
    {
        return mLocalize != null ? mLocalize(localizationKey) : localizationKey;
    }

    internal void registerLocalized(SpriteText text) { if (!mLocalized.Contains(text)) mLocalized.Add(text); }
    internal void unregisterLocalized(SpriteText text) { mLocalized.Remove(text); }

    // The language changed: every registered text asks for its string again.
    public void onLocalizationChanged()
    {
        mLocalized.RemoveAll(t => t == null);
        foreach (SpriteText text in mLocalized.ToArray()) text.onLocalized();
    }

    // The invoke callback receives the controlId (and argument) of tapped buttons and the game's own requests
    // ("GUI_LOADSCENE"...); it answers whether it handled the id.
    public void setInvokeCallback(InvokeDelegate del) { mInvoke = del; }

    public bool runInvokeCallback(string controlId, string argument)
    {
        return mInvoke != null && mInvoke(controlId, argument);
    }
}
