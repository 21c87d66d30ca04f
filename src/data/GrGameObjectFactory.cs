/*
 * Holds the parsed gameobject definitions by name and builds game objects from them. onDataLoaded
 * parses the definitions XML into the dictionary. addToResourceManager registers a definition's
 * model name with GrResourceManager, and createGameObject fetches the model there by that same
 * name, instantiates it with an identity local transform and wraps it together with its data. The
 * remaining methods search a Unity transform hierarchy for a top object or a registered animal.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class GrGameObjectFactory : GrSingleton<GrGameObjectFactory>
{
    private Dictionary<string, GrGameObjectData> mDict;

    //--------------------------------------------------------------------------------
    public GrGameObjectFactory()
    {
        mDict = new Dictionary<string, GrGameObjectData>();
    }

    //--------------------------------------------------------------------------------
    public GrGameObject createGameObject( string name )
    {
        GrGameObjectData gameObjectData = null;

        // An unknown name is logged as an error and yields null.
        if (!mDict.TryGetValue(name, out gameObjectData))
        {
            GrDebug.error(string.Format("Failed find game object '{0}'", name));
            return null;
        }

        Object resource = GrSingleton<GrResourceManager>.instance.getResource(gameObjectData.getModelName());

        // If the resource manager returns no resource for the model, the result is null with no
        // error logged.
        if (resource == null)
        {
            return null;
        }
        GrDebug.log(" Model " + resource);
        
        GameObject gameObject = Object.Instantiate(resource) as GameObject;
        // The instance is reset to the origin with no rotation and unit scale before it is
        // wrapped.
        gameObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        gameObject.transform.localScale = new Vector3(1, 1, 1);

        GrGameObject grGameObject = new GrGameObject(gameObject);

        // setData also instantiates the anim-events prefab, so the returned wrapper is ready to
        // play animations.
        grGameObject.setData(gameObjectData);


        return grGameObject;
    }

    //--------------------------------------------------------------------------------
    public void addToResourceManager(string name)
    {
        GrGameObjectData gameObjectData = null;

        if (!mDict.TryGetValue(name, out gameObjectData))
        {
            GrDebug.error(string.Format("Failed find game object '{0}'", name));
            return;
        }


        GrSingleton<GrResourceManager>.instance.addResource(gameObjectData.getModelName());
    }

    //--------------------------------------------------------------------------------
    public void addToResourceManager(string[] names)
    {
        foreach (string name in names)
        {
            addToResourceManager(name);
        }
    }


    //--------------------------------------------------------------------------------
    public List<string> getObjectList()
    {
        if (mDict != null)
        {
            // Returns a new list of the names, so callers can change it without affecting the
            // factory.
            return new List<string>(mDict.Keys);
        }
        return null;
    }

    //--------------------------------------------------------------------------------
    public void clear()
    {
        if (mDict != null)
        {
            mDict.Clear();
        }

    }


    //--------------------------------------------------------------------------------
    public void onDataLoaded(object assetData, string assetPath)
    {
        // Expects to run on an empty factory, although parseObjects clears the dictionary anyway.
        GrDebug.assert(mDict.Count == 0);
        TextAsset asset = assetData as TextAsset;

        GrXmlReader xmlReader = new GrXmlReader(asset, assetPath);
        XmlDocument doc = xmlReader.getDoc();
        // The document root must be an element named xml.
        parseObjects(doc["xml"]);
    }

    //--------------------------------------------------------------------------------
    public GameObject getRootObject(GameObject gameObject)
    {

        Transform parent = gameObject.transform.parent;

        // With no parent, the object itself is returned.
        if (parent == null)
        {
            return gameObject;
        }
        else
        {

            Transform prevParent = parent;

            // The loop climbs until parent has no parent and then returns prevParent. For an
            // object under A under B, with B topmost, it returns A; for an object directly under a
            // topmost A, it also returns A.
            while (parent.parent != null)
            {
                prevParent = parent;
                parent = parent.transform.parent;
            }

            return prevParent.gameObject;
        }

    }


    //--------------------------------------------------------------------------------
    public GrAnimal getAnimalInHeirarchy(GameObject gameObject, GrAnimalManager animalManager)
    {
        Transform parent = gameObject.transform.parent;

        if (parent == null)
        {
            return animalManager.getObjectById(gameObject.GetInstanceID());
        }
        else
        {

            // The search starts at the object itself and then tries each ancestor, returning the
            // first whose instance ID is registered with the animal manager, or null if none is.
            parent = gameObject.transform;

            while (parent != null)
            {
                GrAnimal results = animalManager.getObjectById(parent.gameObject.GetInstanceID());

                if (results != null)
                    return results;

                parent = parent.parent;
            }

            return null;
        }

    }

    //--------------------------------------------------------------------------------
    // Private
    //--------------------------------------------------------------------------------
    private void parseObjects(XmlNode node)
    {
        // Clearing first means a reload replaces every definition; a later gameobject with an
        // existing name overwrites the earlier one.
        clear();

        for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            if (child.Name == "gameobject")
            {
                GrGameObjectData objectData = new GrGameObjectData(child);
                mDict[objectData.getName()] = objectData;
            }
        }   
    }

}
