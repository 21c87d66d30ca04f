/*
 * Wraps an instantiated popup prefab's Popup_GUI and offers setters for its title, body, buttons,
 * cost, item text and icon, which the derived popups build on. Every setter checks for the GUI
 * first, so calls on a popup whose prefab had no Popup_GUI do nothing. create instantiates
 * PopupMedium by default and returns null if instantiation fails; destroyAndNull destroys the
 * popup and clears the caller's reference.
 */
using UnityEngine;

/// <summary>
/// Basically just a wrapper with extra helper code.
/// </summary>
public class PopupConfirmation : PopupBase
{
    public enum Response { No, Yes, Backup }

    /// <summary>
    /// Found among the children of the instantiated object; it stays null if there is none.
    /// </summary>
    public Popup_GUI mGUI;

    protected PopupConfirmation (GameObject obj) : base(obj)
    {
        if (obj != null)
        {
            mGUI = obj.GetComponentInChildren<Popup_GUI>();
        }
    }

    public static PopupConfirmation create()
    {
        return create(null);
    }

    public static PopupConfirmation create (string optionalPrefab)
    {
        if (string.IsNullOrEmpty (optionalPrefab))
        {
            optionalPrefab = "Core/Prefabs/PopupMedium";
        }

        GameObject obj = instantiate (optionalPrefab);

        if (obj != null)
        {
            return new PopupConfirmation(obj);
        }

        return null;
    }

	public static void destroyAndNull(ref PopupConfirmation popup)
	{
		if(popup != null)
		{
			popup.destroy();
			popup = null;
		}
	}

    public void setAllText (string title, string body, string yes, string no)
    {
        setTitle (title);
        setBody (body);
        setYes (yes);
        setNo (no);
    }

    public void setTitle (string text)
    {
        if (mGUI != null)
        {
            mGUI.SetTitle (text);
        }
    }

    public void setBody (string text)
    {
        if (mGUI != null)
        {
            mGUI.SetBody (text);
        }
    }

    public void setYes (string text)
    {
        if (mGUI != null)
        {
            mGUI.SetYes (text);
        }
    }

    public void setNo (string text)
    {
        if (mGUI != null)
        {
            mGUI.SetNo (text);
        }
    }

    public void setCostText(string str)
    {
        if (mGUI != null)
        {
            mGUI.SetCost(str);
        }
    }

    public void setMainTitle(string str)
    {
        if (mGUI != null)
        {
            mGUI.setMainTitle(str);
        }
    }
    
    public void setItemIconText(string str)
    {
        if (mGUI != null)
        {
            mGUI.SetItemText(str);
        }
    }

    public void setItemIcon(string iconFilePath)
    {
        if (mGUI != null && mGUI.itemIcon != null)
        {
            GuiStoreUtils.setTextureOnGameObject(iconFilePath, mGUI.itemIcon);
        }
    }

    public void setItemIconWithDimensions(string iconFilePath)
    {
        if (mGUI != null && mGUI.itemIcon != null)
        {
            // The sprite is resized to the texture's pixel width and height only when a texture
            // comes back; otherwise the icon keeps its previous size.
            Texture texture = GuiStoreUtils.setTextureOnGameObject(iconFilePath, mGUI.itemIcon);
            if (texture != null)
            {
                SimpleSprite sprite = mGUI.itemIcon.GetComponent<SimpleSprite>();
                sprite.SetPixelDimensions(texture.width, texture.height);
                sprite.width = texture.width;
                sprite.height = texture.height;
            }
        }
    }
    public void setItemIconWithDimensions(string iconFilePath, bool isConsumable)
    {
        if (mGUI != null && mGUI.itemIcon != null)
        {
            Texture texture = GuiStoreUtils.setTextureOnGameObject(iconFilePath, mGUI.itemIcon);
            if (isConsumable == true)
            {
                // Consumable icons get their local x scale set to 0.3 whether or not a texture was
                // found, before any resizing.
                mGUI.itemIcon.transform.localScale = new Vector3(0.3f, 1, 1);
            }
            if (texture != null)
            {
                SimpleSprite sprite = mGUI.itemIcon.GetComponent<SimpleSprite>();
                sprite.SetPixelDimensions(texture.width, texture.height);
                sprite.width = texture.width;
                sprite.height = texture.height;
            }
        }
    }

    /// <summary>
    /// Has the same effect as setItemIconText; both write through SetItemText.
    /// </summary>
    public void setItemName(string text)
    {
        if (mGUI != null)
        {
            mGUI.SetItemText(text);
        }
    }

    /// <summary>
    /// Button creation is passed to Popup_GUI along with the definition name.
    /// </summary>
    public void spawnYes (string buttonDefName)
    {
        if (mGUI != null)
        {
            mGUI.spawnYes(buttonDefName);
        }
    }

    public void spawnNo(string buttonDefName)
    {
        if (mGUI != null)
        {
            mGUI.spawnNo(buttonDefName);
        }
    }
}
