/*
 * Loads every child of the <xml> root as a pickup table and indexes the tables by name. The first
 * table with a given name is kept and later ones are dropped. getPickUpTable returns null, and
 * getValidityOfPickUp returns false, for unknown names.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class GrPickUpTableManager
{
    private Dictionary<string, GrPickUpTable> mPickUpTableDict;

    public GrPickUpTableManager()
    {
        mPickUpTableDict = new Dictionary<string, GrPickUpTable>();
    }

    public GrPickUpTable getPickUpTable(string tablename)
    {
        GrPickUpTable pickUpTable;
        if (!mPickUpTableDict.TryGetValue(tablename, out pickUpTable))
        {
            return null;
        }
        return pickUpTable;
    }


    public void onDataLoaded(object assetData, string assetPath)
    {
        TextAsset pickUpTableTextAsset = assetData as TextAsset;
        GrXmlReader xmlReader = new GrXmlReader(pickUpTableTextAsset, assetPath);
        XmlDocument xmlDoc = xmlReader.getDoc();
        initializePickUpTable(xmlDoc["xml"]);
    }

    public void initializePickUpTable(XmlNode node)
    {
        // Every child is treated as a table, so each one needs name and pickup_item elements.
        for (XmlNode childNode = node.FirstChild; childNode != null; childNode = childNode.NextSibling)
        {
            GrPickUpTable table = new GrPickUpTable();
            table.initializePickUpEntity(childNode);
            // A duplicate name is still parsed but is not stored.
            if(mPickUpTableDict != null && !mPickUpTableDict.ContainsKey(table.TableName))
            {
                mPickUpTableDict.Add(table.TableName, table);
            }
        }
    }

    public bool getValidityOfPickUp(string name)
    {
        if (mPickUpTableDict.ContainsKey(name))
        {
          return true;
        }

        return false;
    }
}
