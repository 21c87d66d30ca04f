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

    PointerInfoDelegate mPtrListeners;
    List<SpriteText> mLocalized = new List<SpriteText>();
    Dictionary<int, bool> mPointerHitUI = new Dictionary<int, bool>();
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

    public void AddMouseTouchPtrListener(PointerInfoDelegate del) { mPtrListeners += del; }

    // Hands one pointer event to its target control (if any), then to the pointer listeners.
    public void DispatchPointer(POINTER_INFO ptr)
    {
        mPointerHitUI[ptr.id] = ptr.targetObj != null;
        AutoSpriteControlBase control = ptr.targetObj as AutoSpriteControlBase;
        if (control != null) control.OnInput(ref ptr);
        if (mPtrListeners != null) mPtrListeners(ptr);
    }

    // Whether the last event of this pointer hit a UI control.
    public bool DidPointerHitUI(int id)
    {
        bool hit;
        return mPointerHitUI.TryGetValue(id, out hit) && hit;
    }

    public void setLocalizeCallback(LocalizeDelegate del) { mLocalize = del; }

    public string Localize(string localizationKey)
    {
        return mLocalize != null ? mLocalize(localizationKey) : localizationKey;
    }

    public void registerLocalized(SpriteText text) { if (!mLocalized.Contains(text)) mLocalized.Add(text); }
    public void unregisterLocalized(SpriteText text) { mLocalized.Remove(text); }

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
