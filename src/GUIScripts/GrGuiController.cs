using System;
using System.Collections.Generic;
using UnityEngine;

// The user-interface event hub: a handler registers per callback; tapped controls (through UIManager's invoke callback,
// by their control id) and the console's typed commands (Command) fire them.
public class GrGuiController
{
    public enum eCallback
    {
        Command,
        Fire,
        Zoom,
        Reload,
        Pause,
        ChangeWeapon,
        ChangeCamera,
        RenderMode,
        Inventory,
        ShowChallenge,
        BuyItem,
        BuyBank,
        BuyIap,
        EquipItem,
        UpgradeItem,
        FEBank,
        FEPack,
        FERareHunt,
        FacebookPost,
        TwitterPost,
        SaveScreenShot,
        ExitScreenShot,
        SendToFaceBook,
        SendToTwitter,
        ExitFaceBook,
        ExitTwitter,
        PlayhavenMoreGames,
    }

    public delegate void Callback(string arg);

    private static GrGuiController sInstance;
    private static UIManager sUiManager;
    private Dictionary<eCallback, Callback> mCallbacks = new Dictionary<eCallback, Callback>();

    public static GrGuiController instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new GrGuiController();
            }
            // the scene's UIManager hands over the controls' ids
            if (UIManager.exists && sUiManager != UIManager.instance)
            {
                sUiManager = UIManager.instance;
                sUiManager.setInvokeCallback(sInstance.onControl);
            }
            return sInstance;
        }
    }

    public static bool exists()
    {
        return sInstance != null;
    }

    public static GameObject getListButtonPrefab()
    {
        return Resources.Load("Core/GUI/Generic/UiPrefabListButton") as GameObject;
    }

    // A callback keeps the handler registered last: the game holds one live handler of each at a time.
    public void registerCallback(eCallback cb, Callback callback)
    {
        mCallbacks[cb] = callback;
    }

    public void unregisterCallback(eCallback cb, Callback callback)
    {
        Callback current;
        if (mCallbacks.TryGetValue(cb, out current) && current == callback)
        {
            mCallbacks.Remove(cb);
        }
    }

    // Fires the handler of a callback with its argument (a typed command, an item id...).
    public void onCallback(eCallback cb, string arg)
    {
        Callback callback;
        if (mCallbacks.TryGetValue(cb, out callback))
        {
            // the handler of a destroyed object is dropped
            UnityEngine.Object owner = callback.Target as UnityEngine.Object;
            if (owner is UnityEngine.Object && owner == null)
            {
                mCallbacks.Remove(cb);
                return;
            }
            callback(arg);
        }
    }

    // Tapped controls and the game's own requests arrive through UIManager's invoke callback by control id
    // ("GUI_BUY_ITEM", "GUI_FE_BANK"...): the id names the callback; GUI_LOADSCENE loads the scene its argument
    // names. False when the id names nothing.
    private bool onControl(string controlId, string arg)
    {
        if (controlId == "GUI_LOADSCENE")
        {
            Main.instance.loadScene(arg);
            return true;
        }
        eCallback cb;
        string name = controlId == "GUI_FE_RAREHUNT_TIMER" ? "FERareHunt" : controlId.Replace("GUI_", "").Replace("_", "");
        if (!Enum.TryParse<eCallback>(name, true, out cb) || !Enum.IsDefined(typeof(eCallback), cb))
        {
            return false;
        }
        onCallback(cb, arg);
        return true;
    }
}
