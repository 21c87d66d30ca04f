using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class GrConsumableManager
{
    // Member variables.
    private List<GrConsumedItem> mConsumedItems;    // Item consumed.
    private Dictionary<string, GrConsumableData> mDataDict;     // The data of all the consumable's items.

    // Constructor.
    public GrConsumableManager()
    {
        //- Initialize the variables.
        mDataDict = new Dictionary<string, GrConsumableData>();
        mConsumedItems = new List<GrConsumedItem>();
    }

    // Callback when the Resource of the all Items' information is called from XML.
    public void onDataLoaded(object assetData, string assetPath)
    {
        TextAsset asset = assetData as TextAsset;
        GrXmlReader reader = new GrXmlReader(asset, assetPath);
        XmlDocument xml = reader.getDoc();

        XmlNode xmlRoot = xml["xml"];
        parseObjects(xmlRoot["consumables"]);     // Call a method to parse all the objects in the XML.
    }

    // Gets the data of the item.
    public GrConsumableData getData(string item)
    {
        // An unknown name gives null here.
        GrConsumableData data;
        if (!mDataDict.TryGetValue(item, out data))
            return null;

        return data;
    }

    // Destroys the manager itself.
    public void destroy()
    {
        mDataDict.Clear();
        mConsumedItems.Clear();
    }

    // Performs consume this item.
    public GrConsumedItem consumeItem(InventoryItem item)
    {
        // Variable.
        GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
        // Consuming outside a mission does nothing.
        if (currentMission == null)
            return null;

        // Unlike getData, the indexer throws KeyNotFoundException for an id missing from the
        // config.
        GrConsumableData data = mDataDict[item.id];

        // Effects.
        if (data.type == GrConsumableData.eType.MatingCall)
        {
            // A mating call only extends mission time. It is never tracked as a consumed item, so
            // it has no duration and returns null.
            currentMission.extendTime();
        }
        else
        {
            // Check the previous consumable item is over.
            if (!isConsumed(data.type))
            {
                // Only one timed effect runs at a time. A type that is already running is refused.
                // Any other running effect is finished, with its factor reset, before the new one
                // starts.
                removePreviousConsumableEffect();

                // Add the new consumable item.
                GrConsumedItem newItem = new GrConsumedItem(data);
                // The constructor has already applied the effect to the mission.
                mConsumedItems.Add(newItem);

                return newItem;
            }
        }

        return null;
    }

    // Updates the manager itself.
    public void update(float deltaTime)
    {
        // Update for each of the consumed item.
        for (int index = 0; index < mConsumedItems.Count; index++)
        {
            // Items are updated first so they can expire this frame. Removal then runs backwards
            // so RemoveAt does not shift entries still to be visited.
            mConsumedItems[index].update(deltaTime);
        }

        // Check for deleting the finished one.
        for (int index = mConsumedItems.Count - 1; index >= 0; index--)
        {
            GrConsumedItem item = mConsumedItems[index];
            if (item.getState() == GrConsumedItem.eState.Finished)
            {
                mConsumedItems.RemoveAt(index);
            }
        }
    }

    // Gets all the consumed items.
    public GrConsumedItem[] getConsumedItems()
    {
        // Returns a copy, so callers can hold it while the list changes.
        if (mConsumedItems != null)
            return mConsumedItems.ToArray();

        return null;
    }

    // Check whether the item is consumed.
    public bool isConsumed(GrConsumableData.eType type)
    {
        for (int index = 0; index < mConsumedItems.Count; index++)
        {
            if (mConsumedItems[index].type == type)
            {
                return true;
            }
        }

        return false;
    }

    //Internal.
    // Method for removing the previous Consumable effect.
    private void removePreviousConsumableEffect()
    {
        if (mConsumedItems != null && mConsumedItems.Count > 0)
        {
            // Update for each of the consumed item.
            for (int index = mConsumedItems.Count - 1; index >= 0; index--)
            {
                GrConsumedItem item = mConsumedItems[index];
                // Each item is finished before removal so its mission factor goes back to 1.
                item.setFinished();
                mConsumedItems.RemoveAt(index);
            }
        }
    }

    // Method for reading the xml nodes in the config. 
    private void parseObjects(XmlNode node)
    {
        // Only item children are read; a repeated name overwrites the earlier entry.
        for (var i = node.FirstChild; i != null; i = i.NextSibling)
        {
            if (i.Name == "item")
            {
                GrConsumableData data = new GrConsumableData(i);
                mDataDict[data.name] = data;
            }
        }
    }

}
