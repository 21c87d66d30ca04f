/*
 * ButtonInfo records a registered on-screen button's name, position, size and object.
 * GrOnScreenButtonInfo is a singleton registry of these, keyed by name and tied to the tutorial.
 * Registration and the ButtonName setter are ignored unless GrTutorialManager is active, while
 * destroyAllButtonInfo acts only when it is not. Callers look buttons up by name, optionally
 * suffixed with "_" and a scroll target, to get positions and sizes, toggle colliders or
 * visibility, and restrict input so that only one named button stays clickable. Subscribers to
 * buttonChangedEvent are notified after each add or remove.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ButtonInfo
{
    public string name;
    public Vector3 position;
    public Vector2 size;
    public GameObject gameObject;

    /// <summary>
    /// Destroys the object when there is one and always drops the reference, so a second call does
    /// nothing.
    /// </summary>
    public void destroy()
    {
        if (gameObject != null)
        {
            UnityEngine.Object.Destroy(gameObject);
        }

        gameObject = null;
    }
}

public class GrOnScreenButtonInfo : GrSingleton<GrOnScreenButtonInfo>
{
    /// <summary>
    /// Name of the button the tutorial currently expects; getCurrentButton looks it up in
    /// mButtonInfo.
    /// </summary>
    string mButtonName;
    Dictionary<string, ButtonInfo> mButtonInfo;

    public GrOnScreenButtonInfo()
    {
        mButtonInfo = new Dictionary<string, ButtonInfo>();
        mButtonName = string.Empty;
    }

    // Delegate and event for button changes:
    public delegate void OnButtonsChanged();
    public event OnButtonsChanged buttonChangedEvent;

    public void addButtonInfo(string name, Vector3 position, float width, float height, GameObject obj)
    {

        // Outside an active tutorial nothing is recorded and no event is sent.
        if (!GrSingleton<GrTutorialManager>.instance.active)
        {
            return;
        }

        ButtonInfo info = new ButtonInfo();
        info.name = name;
        info.position = position;
        info.size = new Vector2(width, height);
        info.gameObject = obj;

        // A name that is already registered has its entry replaced, so the latest registration
        // wins.
        if (!mButtonInfo.ContainsKey(name))
        {
            mButtonInfo.Add(name, info);
        }
        else
        {
            mButtonInfo.Remove(name);
            mButtonInfo.Add(name, info);
        }

        sendEventButtonsChanged();
    }

    /// <summary>
    /// Removes only the first entry whose object matches. The change event is sent even when
    /// nothing matched.
    /// </summary>
    public void removeButtonInfo(GameObject obj)
    {
        string key = string.Empty;
        foreach (ButtonInfo info in mButtonInfo.Values)
        {
            if (info.gameObject == obj)
            {
                key = info.name;
                break;
            }
        }

        if (!string.IsNullOrEmpty(key))
        {
            mButtonInfo.Remove(key);
        }

        sendEventButtonsChanged();
    }

    /// <summary>
    /// Unlike destroyAllButtonInfo, this leaves the objects alive, ignores the tutorial state and
    /// sends no event.
    /// </summary>
    public void clearPreviousButtonInfo()
    {
        mButtonInfo.Clear();
    }

    public string ButtonName
    {
        get { return mButtonName; }
        set
        {
            if (!GrSingleton<GrTutorialManager>.instance.active)
            {
                return;
            }

            // In tutorial or stampede mode the name changes only when it equals the current
            // tutorial's expected button; any other value is silently ignored.
            if ((Globals.sGameMode == Globals.EGameMode.Tutorial) ||
                (Globals.sGameMode == Globals.EGameMode.Stampede))
            {
                if (GrSingleton<GrTutorialManager>.instance.CurrentTutorial.CurrentButton == value)
                {
                    mButtonName = value;
                }
            }
            else
            {
                mButtonName = value;
            }
        }
    }

    /// <summary>
    /// Sets the name unconditionally, bypassing the checks in ButtonName.
    /// </summary>
    public string resetButtonName
    {
        set { mButtonName = value; }
    }

    public UIButton getCurrentButton()
    {
        ButtonInfo buttonInfo;
        // Returns null when nothing is registered under the current name, when its object is gone,
        // or when that object has no UIButton.
        if (!mButtonInfo.TryGetValue(mButtonName, out buttonInfo))
        {
            return null;
        }

        GameObject go = buttonInfo.gameObject;

        if (go == null)
        {
            return null;
        }

        return go.GetComponent<UIButton>();
    }

    public UnityEngine.Vector3 getButtonPosition(string name, string scrollTo)
    {
        // Builds the key: name "shop" with scrollTo "item2" looks up "shop_item2", and an empty
        // scrollTo uses the name alone.
        string buttonName = name;

        if (scrollTo != string.Empty)
        {
            buttonName += "_";
            buttonName += scrollTo;
        }


        if (mButtonInfo.ContainsKey(buttonName) && (mButtonInfo[buttonName].gameObject != null))
        {
            GameObject go = mButtonInfo[buttonName].gameObject;

            Vector3 position = go.transform.position;


            // For sprites, the sprite's world centre plus its offset replaces the transform
            // position. Vector3.zero is returned when the button is not found.
            SpriteRoot sprite = go.GetComponent<SpriteRoot>();
            if (sprite != null)
            {
                position = sprite.getWorldCenter();
                position += sprite.offset;
            }

            return position;
        }

        return Vector3.zero;
    }

    public void enableButton(string buttonName)
    {
        setButtonEnabled(buttonName, true);
    }

    public void disableButton(string buttonName)
    {
        setButtonEnabled(buttonName, false);
    }

    public void showButton(string buttonName)
    {
        setButtonVisible(buttonName, true);
    }

    public void hideButton(string buttonName)
    {
        setButtonVisible(buttonName, false);
    }

    public void setButtonEnabled(string buttonName, bool value)
    {
        ButtonInfo buttonInfo;
        // A missing name is logged, but buttonInfo is then null, so the method still returns at
        // the next check.
        if (!mButtonInfo.TryGetValue(buttonName, out buttonInfo))
        {
            GrDebug.error("Cannot find button " + buttonName + ".");
        }

        if (buttonInfo == null || buttonInfo.gameObject == null)
        {
            return;
        }

        GameObject go = buttonInfo.gameObject;

        Collider[] c = go.GetComponentsInChildren<Collider>();
        foreach (Collider col in c)
        {
            bool val = value;
            // For buttons whose name contains "camera", enabling keeps each collider in its
            // current state and disabling turns it off. Colliders on all other buttons are set
            // directly to the value.
            if (buttonName.ToLower().Contains("camera"))
            {
                val = value && col.enabled; //do not mess with the activation of collider
            }

            col.enabled = val;
        }
    }

    public void setButtonVisible(string buttonName, bool value)
    {
        ButtonInfo buttonInfo;
        if (!mButtonInfo.TryGetValue(buttonName, out buttonInfo))
        {
            GrDebug.error("Cannot find button " + buttonName + ".");
        }

        if (buttonInfo == null)
        {
            return;
        }

        GameObject go = buttonInfo.gameObject;
        if (go == null)
        {
            return;
        }

        // SetActiveRecursively changes the object and all of its children together.
        go.SetActiveRecursively(value);
    }

    public void activateButton(string name, string scrollTo)
    {
        // The cast gives null when the current game mode is not a MainGame. It is only
        // dereferenced in stampede or adventure mode.
        MainGame mainGame = Main.instance.currentGameMode as MainGame;

        // "all", in any case, re-enables every registered button's colliders. When a stored object
        // is gone, it falls back to a scene search by the entry's name. In stampede or adventure
        // mode the HUD is forced visible during the pass.
        if (name.ToLower() == "all")
        {
            bool visibility = true;
            if ((Globals.sGameMode == Globals.EGameMode.Stampede) || (Globals.sGameMode == Globals.EGameMode.Adventure))
            {
                visibility = mainGame.gameHUD.getVisibilityOfHUD();
                if (!visibility)
                {
                    mainGame.gameHUD.setVisible(true);
                }
            }
            foreach (KeyValuePair<string, ButtonInfo> entry in mButtonInfo)
            {
                GameObject go = entry.Value.gameObject;
                if (go != null)
                {
                    Collider[] c = go.GetComponentsInChildren<Collider>();
                    for (int i = 0; i < c.Length; i++)
                    {
                        c[i].enabled = true;
                    }
                }
                else
                {
                    go = GameObject.Find(entry.Value.name);
                    if (go != null)
                    {
                        Collider[] c = go.GetComponentsInChildren<Collider>();
                        for (int i = 0; i < c.Length; i++)
                        {
                            c[i].enabled = true;
                        }
                    }
                }
            }

            // The HUD visibility saved above is restored only if the tutorial is no longer active;
            // otherwise the HUD stays visible.
            if ((Globals.sGameMode == Globals.EGameMode.Stampede) || (Globals.sGameMode == Globals.EGameMode.Adventure))
            {
                if (!GrSingleton<GrTutorialManager>.instance.active)
                {
                    mainGame.gameHUD.setVisible(visibility);
                }
            }
            return;
        }

        // Every collider on every registered button is disabled unless the current tutorial's
        // getNextStateOfButton returns true for that collider's name. Colliders it returns true
        // for are left as they are.
        foreach (KeyValuePair<string, ButtonInfo> entry in mButtonInfo)
        {
            GameObject go = entry.Value.gameObject;
            if (go != null)
            {
                Collider[] c = go.GetComponentsInChildren<Collider>();
                for (int i = 0; i < c.Length; i++)
                {
                    if (c[i] != null)
                    {
                        bool hide = false;
                        string text = c[i].name;
                        hide = GrSingleton<GrTutorialManager>.instance.CurrentTutorial.getNextStateOfButton(text);


                        if (!hide)
                        {
                            c[i].enabled = false;
                        }
                    }
                }
            }
        }

        string buttonName = name;

        if (scrollTo != string.Empty)
        {
            buttonName += "_";
            buttonName += scrollTo;
        }

        // The target button is enabled last, so it is clickable even if the pass above turned it
        // off.
        if (mButtonInfo.ContainsKey(buttonName) && (mButtonInfo[buttonName].gameObject != null))
        {
            Collider[] c = mButtonInfo[buttonName].gameObject.GetComponentsInChildren<Collider>();
            for (int i = 0; i < c.Length; i++)
            {
                c[i].enabled = true;
            }
        }
    }

    /// <summary>
    /// Returns Vector2.zero for a name that is not registered.
    /// </summary>
    public Vector2 getButtonSize(string name)
    {
        if (mButtonInfo.ContainsKey(name))
        {
            return mButtonInfo[name].size;
        }

        return Vector2.zero;
    }

    public void destroyAllButtonInfo()
    {
        // Objects are destroyed and entries cleared only when no tutorial is active; during a
        // tutorial this call does nothing.
        if (!GrSingleton<GrTutorialManager>.instance.active)
        {
            foreach (KeyValuePair<string, ButtonInfo> entry in mButtonInfo)
            {

                if (entry.Value != null)
                {
                    entry.Value.destroy();
                }
            }


            mButtonInfo.Clear();
        }
    }

    /// <summary>
    /// Exposes the live dictionary, so changes made through it do not raise buttonChangedEvent.
    /// </summary>
    public Dictionary<string, ButtonInfo> buttonInfo
    {
        get { return mButtonInfo; }
    }

    private void sendEventButtonsChanged()
    {
        if (buttonChangedEvent != null)
        {
            // Alert event listeners that this button info changed.
            buttonChangedEvent();
        }
    }

}
