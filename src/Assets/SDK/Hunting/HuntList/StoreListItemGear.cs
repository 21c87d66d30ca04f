/*
 * Shows a gear item's attributes compared with the item currently equipped in the same inventory
 * slot. refresh finds the equipped item, and rebuilds the stat text only when the cached equipped
 * id is empty or has changed. getAttributes turns an item id into avatar piece attributes, or into
 * empty attributes when there is none. buildDisplayString writes one line per non-zero attribute,
 * colored by whether this item beats the equipped one.
 */
using System;

internal class StoreListItemGear:StoreListItem
{
	public StoreListItemGear( UIStoreListItemContainer obj,StoreItemBase item):base(obj,item)
	{
	}

    /// <summary>
    /// Full id of the equipped item that the current stat text was built against. While nothing is
    /// equipped it stays empty, so the text is rebuilt on every visible refresh.
    /// </summary>
    private string mCacheEquippedCompare = string.Empty;

	public override void refresh()
	{
		base.refresh();
		
		if( !shouldRefresh() )
			return;
		
		StoreItem storeItem = item as StoreItem;
		
		if( storeItem != null && obj != null ) {
			Store_ItemPannel panel = obj.GetComponent<Store_ItemPannel>();
			if( panel != null ) {
                // Focus changes on the panel are routed to onListItemFocus.
                panel.onFocusChanged = new Store_ItemPannel.OnFocusChanged(this.onListItemFocus);

                string equippedCompareFullId = string.Empty;

                // Looks up the equipped item at index 0 for this item's inventory type. An empty
                // id here means nothing is equipped.
                InventoryItem equippedItem = Main.instance.playerProfile.inventoryManager.getEquippedItem(storeItem.inventoryType, 0);
                if (equippedItem != null)
                    equippedCompareFullId = equippedItem.fullId;

                // Compare only if they are different items otherwise compute attributes only the first time.
                if (string.IsNullOrEmpty(mCacheEquippedCompare) || mCacheEquippedCompare != equippedCompareFullId)
                {
                    mCacheEquippedCompare = equippedCompareFullId;
                    string text = buildDisplayString(getAttributes(storeItem.fullId), getAttributes(equippedCompareFullId));
                    // A null text leaves the previous stat text in place.
                    if (text != null)
                    {
                        panel.setStatText(text);
                    }
                }
				bool active = !string.IsNullOrEmpty(panel.statField.Text) || !string.IsNullOrEmpty(panel.levelField.Text);
                panel.statField.gameObject.transform.parent.gameObject.active = active;
			}
		}
	}

    private PlayerAttributes getAttributes(string itemFullId)
    {
        if (!string.IsNullOrEmpty(itemFullId))
        {
            GrAvatarPieceData pieceData = GrSingleton<GrAvatarManager>.instance.getPieceData(itemFullId);
            if (pieceData != null)
            {
                return pieceData.getAttributes();
            }
        }
        // A missing id or missing piece data gives default attributes, which the comparison treats
        // as an item with no stats.
        return new PlayerAttributes();
    }

    private string buildDisplayString(PlayerAttributes thisAttributes, PlayerAttributes equipAttributes)
    {
        string format = "0.";

        if (thisAttributes == equipAttributes)
        {
            format = "0.";
        }

        string retVal = string.Empty;

        // Walks every attribute type in the enum and appends one line per type that has a non-zero
        // difference or a non-zero own value.
        foreach( PlayerAttributes.EType type in Enum.GetValues(typeof(PlayerAttributes.EType))  ) {
            UnityEngine.Color PosNegColor = UnityEngine.Color.white;
            
            float thisValue = thisAttributes.getAttribute( type );
            float val = thisValue;
            // When both sets compare equal, no subtraction happens, so val is the item's own value
            // and the line stays white.
            if( thisAttributes != equipAttributes ) {
                val -= equipAttributes.getAttribute( type );
            }

            if( val != 0 || thisValue != 0 ) {
                if( thisAttributes != equipAttributes) {
                     // Example: own 0.15 against equipped 0.10 gives a difference of 0.05, so the
                     // line is green. The number printed is the item's own value, 0.15 × 100 = 15,
                     // not the difference.
                     if( val > 0 ) {
                        PosNegColor = UnityEngine.Color.green;
                     }
                     else if( val < 0 ) {
                        PosNegColor = UnityEngine.Color.red;
                     }
                }
                // The string form of a color is inserted before the prefix, and the signed color
                // before the value. The format "0." prints no fractional digits.
                retVal += UnityEngine.Color.white.ToString() + 
                    PlayerAttributes.getPrefix(type) + " " + PosNegColor +                    
                        ( (thisValue*100).ToString(format) ) + PlayerAttributes.getSuffix(type)+
                            System.Environment.NewLine;
            }
        }
        return retVal;
	}
}
