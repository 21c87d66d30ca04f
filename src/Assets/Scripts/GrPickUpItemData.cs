/*
 * Holds one pickup definition parsed from an XML item node: its type, internal name, localized
 * display name, model resource path, and an optional consumable id and quantity. Missing text
 * fields default to empty strings and a missing quantity to 0.
 */
using UnityEngine;

using System.Xml;

public class GrPickUpItemData
{
    public enum eType
    {
        Invalid,
        Gold,
        HardCurrency,
        Consumable,
        count
    }

    private string mName;
    private eType mType;

    private string mDisplayName;
    private string mModelFile;

    // optional attributes

    // currency
    private string mConsumableId;
    private float mQuantity;


    public GrPickUpItemData(XmlNode node)
    {
        // A type string that does not parse as an eType becomes Invalid, which
        // GrPickUpItemManager.pickUp handles in its default branch.
        if (!GrUtils.stringToEnum<eType>(node ["type"].InnerXml, out mType))
        {
            mType = eType.Invalid;
        }
            
        mName = GrXml.getString(node, "name", string.Empty);
        // The XML holds a localization key, and the text stored here is already localized.
        mDisplayName = GrUtils.getLocalizedString(GrXml.getString(node, "display_name", string.Empty));
        mModelFile = GrXml.getString(node, "model", string.Empty);

        // The element name must be spelled "consumeableid" in the XML for this lookup to find it.
        mConsumableId = GrXml.getString(node, "consumeableid", string.Empty);
        mQuantity = GrXml.getFloat(node, "quantity", 0.0f);

    }

    public string name
    {
        get
        {
            return mName;
        }
    }

    public string modelFile
    {
        get
        {
            return mModelFile;
        }
    }

    public string displayName
    {
        get
        {
            return mDisplayName;
        }
    }

    public string consumableId
    {
        get
        {
            return mConsumableId;
        }
    }

    public float quantity
    {
        get
        {
            return mQuantity;
        }
    }

    public eType type
    {
        get
        {
            return mType;
        }
    }
}
