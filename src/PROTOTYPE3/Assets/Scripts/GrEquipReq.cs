using UnityEngine;
using System.Xml;

public class GrEquipReq
{
    // Internal enum for the item type.
    public enum Type
    {
        Requirement,        // Necessary equipment to get the placement.
        Suggestion          // Equipment for getting the bonus to the placement.
    }

    // Member variables.
    private Type mType;
    private string mId;
    private string mEquip;

    // Constructor.
    public GrEquipReq() { }

    // Loads the equipment requirements from XML nodes.
    public bool loadFromXml(XmlNode node)
    {
        // Check the node is empty.
        if (node == null)
        {
            return false;
        }

        // Retrieves the ID of the item from the node.
		XmlAttribute attr = GrXml.getAttributeFromNode(node, "id");
		// mId is set only when the attribute exists; otherwise any earlier value is kept.
		if(attr != null)
			mId = attr.Value;

        if (string.IsNullOrEmpty(mId))
        {
            GrDebug.log("Equipment suggestion/requirement missing id");
            return false;
        }

        // Checks the node name which is requriement or suggestion, sets the member.
        if (node.Name == "req")
        {
            // The element name decides the type: req is a requirement and sug a suggestion. Any
            // other name fails the load.
            mType = Type.Requirement;
        }
        else if (node.Name == "sug")
        {
            mType = Type.Suggestion;
        }
        else
        {
            GrDebug.log("Invalid equipment type (suggestion/requirement)");
            return false;
        }

        // The requirement present as equiped item ?
        mEquip = GrXml.getString(node, "item_id", null);
        // A missing or empty item_id fails without a log message, though id and type are already
        // set.
        if (string.IsNullOrEmpty(mEquip))
            return false;

        return true;
    }

    public GrEquipReq shallowCopy()
    {
        // MemberwiseClone copies the three fields. They are strings and an enum, so nothing
        // mutable is shared.
        return (GrEquipReq)MemberwiseClone();
    }

    /// <summary>
    /// True if the exact item is equipped. Also true if the slot for the target's inventory type
    /// holds an item rated at least as high as the target and above zero. A target rated 2 is met
    /// by an equipped rating 3, and a target rated 0 needs at least 1.
    /// </summary>
    public bool isItemEquipped(InventoryManager invManager, StoreItemManager storeManager)
    {   
        // if our exact item is equipped, return true
        // exact
        InventoryItem item = invManager.getItem(mEquip);
        if (item != null && item.isEquipped())
        {
            return true;
        }

        // Get the equip slot associated with the store item (if any)
        // if our suggested item is the same as or better than our equipped item, return true
        StoreItem targetStoreItem = storeManager.getItemById(mEquip);
        if (targetStoreItem == null)
        {
            return false;
        }       
        EquipSlot equipSlot = invManager.getEquipSlot(targetStoreItem.inventoryType);
        for (int i = 0; i < equipSlot.maxItemCount; ++i)
        {
            InventoryItem equipSlotItem = equipSlot.getItem(i);
            if (equipSlotItem != null)
            {
                StoreItem equippedStoreItem = storeManager.getItemById(equipSlotItem.fullId);                
                if (equippedStoreItem != null && equippedStoreItem.equipRating >= targetStoreItem.equipRating && equippedStoreItem.equipRating > 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    // Gets the type of the member.
    public Type type
    {
        get
        {
            return mType;
        }
    }

    // Gets the ID from the member.
    public string id
    {
        get
        {
            return mId;
        }
    }

    // Gets the title node ID of the requirement.
    public string title
    {
        get
        {
            // Keys are built from the id, so id x gives hreq:hreq_t_x, and hreq:hreq_d_x for the
            // description.
            return GrUtils.getLocalizedString("hreq:hreq_t_" + mId);
        }
    }

    // Gets the description ID of the requirement.
    public string description
    {
        get
        {
            return GrUtils.getLocalizedString("hreq:hreq_d_" + mId);
        }
    }

    // Gets and sets the equipment of the requirement.
    public string equipment
    {
        get
        {
            return mEquip;
        }

        set
        {
            mEquip = value;
        }
    }
}
