/*
 * Keeps GrGameObject wrappers in an integer dictionary keyed by each wrapper's Unity instance ID,
 * so they can be looked up by ID, updated together and destroyed together. A wrapper has to be
 * added while its Unity object still exists, because a destroyed wrapper reports -1 as its ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrGameObjectManager
{
    private GrIntDict<GrGameObject> mObjectDict = null;

    //--------------------------------------------------------------------------------
    public GrGameObjectManager()
    {
        mObjectDict = new GrIntDict<GrGameObject>();
    }

    //--------------------------------------------------------------------------------
    ~GrGameObjectManager()
    {
    }

    //--------------------------------------------------------------------------------
    public void destroy()
    {
        // Values are copied into a list first so the dictionary is not walked while each object is
        // torn down; the dictionary is emptied only after all of them are destroyed.
        List<GrGameObject> objectList = new List<GrGameObject>(mObjectDict.internalDict.Values);

        foreach (GrGameObject gameObject in objectList)
        {
            gameObject.destroy();
        }

        mObjectDict.Clear();
    }

    //--------------------------------------------------------------------------------
    public void Add(GrGameObject grGameObject)
    {
        mObjectDict.Add(grGameObject.getId(), grGameObject);
    }

    //--------------------------------------------------------------------------------
    public void updateObjects(float deltaTime)
    {
        // Iterates over a copy, so an update that adds or removes objects does not disturb the
        // loop.
        List<GrGameObject> gameObjectList = new List<GrGameObject>(mObjectDict.internalDict.Values);

        foreach (GrGameObject gameObject in gameObjectList)
        {
            gameObject.update(deltaTime);
        }
    }
    //--------------------------------------------------------------------------------
    public GrGameObject getObjectById(int id)
    {
        GrGameObject animal;
        // Returns null for an ID that was never added.
        if (!mObjectDict.TryGetValue(id, out animal))
        {
            return null;
        }
        return animal;

    }
}
