/*
 * Ties a spawned pickup GameObject to its loaded GrPickUpItemData; the item's name and type are
 * read from that data, and its lookup key is the GameObject's instance id. destroy removes the
 * object from the MainGame shader manager before destroying it, then drops the reference.
 */
using UnityEngine;

public class GrPickUpItem
{
    private GameObject mGameObject;
    private GrPickUpItemData mData;

    public GrPickUpItem()
    {

    }

    public GrPickUpItem(GameObject pickUp, GrPickUpItemData data)
    {
       
        mData = data;
        mGameObject = pickUp;
    }

    public void update(float deltaTime)
    {

    }

    public void destroy()
    {
        if (mGameObject != null)
        {
            // remove from shader manager
            MainGame game = Main.instance.currentGameMode as MainGame;
            game.shaderManager.removeObject(mGameObject);

            // destroy it
            GameObject.Destroy(mGameObject);
            // With the reference null, a second destroy does nothing, but getInstanceId and
            // getGameObject no longer have an object to use.
            mGameObject = null;
        }
    }

    public int getInstanceId()
    {
        return mGameObject.GetInstanceID();
    }

    public GameObject getGameObject()
    {
        return mGameObject;
    }

    public  GrPickUpItemData.eType type
    {
        get
        {
            return mData.type;
        }
    }

    public GrPickUpItemData data
    {
        get
        {
            return mData;
        }
    }

    public string name
    {
        get
        {
            return mData.name;
        }
    }
}
