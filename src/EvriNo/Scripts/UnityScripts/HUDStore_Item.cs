/*
 * Holds the data for one store entry and the script on each store list item that shows how many of
 * that item the player owns. The quantity setter stores the value and then hides the count sprite
 * or fills it with a localized "owned" label.
 */
using System;
using UnityEngine;

[Serializable]
public class StoreItemHUD {
    
    public string name = string.Empty;

    public string desc = string.Empty;

    public int quantity;

    public int price;

    public string purchaseId = string.Empty;

    public int priceType;

    public bool active;
    
    public IUIListObject listObject;
}

public class HUDStore_Item : MonoBehaviour {
    
    public UIRadioBtn itemButton;

    public UIStateToggleSprite itemIcon;

    public UISprite itemQuantitySprite;

    public int id;
    
    public string ownedString = "core:hud_cs_owned";

    /// <summary>
    /// Assigning this always redraws the count sprite, so set it instead of writing
    /// itemQuantityReturn, which would leave the display stale.
    /// </summary>
    public int itemQuantity {
        get { return itemQuantityReturn; }
        set {
            itemQuantityReturn = value;
            SetQuantity(value);
        }
    }

    private void SetQuantity(int quantity) {
        
        // Zero or negative counts hide the sprite and also shrink it to zero scale.
        if (quantity < 1) {
            itemQuantitySprite.Hide(true);
            itemQuantitySprite.transform.localScale = Vector3.zero;
        }
        else {
            itemQuantitySprite.Hide(false);
            itemQuantitySprite.transform.localScale = Vector3.one;
            itemQuantitySprite.Text = getOwnedString(quantity);
        }
        
    }

    private string getOwnedString(int quantity) {
        
        string newString = GrUtils.getLocalizedString(ownedString);
        // Counts of 1 to 99 are appended as digits; 100 or more show "**" after the label.
        if (quantity < 100) {
            newString += quantity.ToString();
        }
        else {
            newString += "**";
        }
        
        return newString;
    }

    public int itemQuantityReturn;
}
