/*
 * A named, weighted list of pickup entities read from an XML node, with getRandom making a choice
 * in proportion to weight. mMaxWeight holds the sum of all weights and must be recomputed whenever
 * the list is rebuilt, which initializePickUpEntity does.
 */
using UnityEngine;
using System;

using System.Collections.Generic;
using System.Xml;
using System.Globalization;

public class GrPickUpTable
{
    private string mName;
    private List<GrPickUpEntity> mPickUpEntity;
    private float mMaxWeight;
    public GrPickUpTable()
    {
        mPickUpEntity = new List<GrPickUpEntity>();
    }

    public string TableName
    {
        get
        {
            return mName;
        }
        set
        {
            mName = value;
        }
    }
    public List<GrPickUpEntity> PickUpItems
    {
        get
        {
            return mPickUpEntity;
        }
        set
        {
            mPickUpEntity = value;
        }
    }
    public void initializePickUpEntity(XmlNode childNode)
    {
        // Re-initializing replaces the previous entries.
        mPickUpEntity.Clear();
        mName = childNode["name"].InnerXml;
        if (childNode["pickup_item"].HasChildNodes)
        {
            for (XmlNode xmlNode = childNode["pickup_item"].FirstChild; xmlNode != null; xmlNode = xmlNode.NextSibling)
            {
                String pickUpName = xmlNode["itemname"].InnerXml;
                String weight = xmlNode["weight"].InnerXml;
                float floatWeight;
                // An entry whose weight fails to parse with the invariant culture is dropped; for
                // example "1,5" fails.
                if (float.TryParse(weight, NumberStyles.Float, CultureInfo.InvariantCulture, out floatWeight))
                {
                    GrPickUpEntity aPickUp = new GrPickUpEntity(pickUpName, floatWeight);
                    mPickUpEntity.Add(aPickUp);
                }
            }
        }

        mMaxWeight = 0;
        foreach (GrPickUpEntity entity in mPickUpEntity)
        {
            mMaxWeight += entity.weight;
        }
    }
    public GrPickUpEntity getRandom()
    {
        // Example: weights 1 and 3 give a total of 4; a pick of 0.5 returns the first entity
        // because 0.5 < 1, and 2.7 returns the second because 2.7 < 4, so the chances are 1 in 4
        // and 3 in 4.
        float pickedWeight = UnityEngine.Random.Range(0, mMaxWeight - float.Epsilon);

        float currentWeight = 0;
        foreach(GrPickUpEntity entity in mPickUpEntity)
        {
            currentWeight += entity.weight;
            if(pickedWeight < currentWeight)
            {
                return entity;
            }
        }
        // Reached only when no cumulative weight exceeds the pick, as with an empty table.
        GrDebug.assert(false);
        return null;
    }
}
