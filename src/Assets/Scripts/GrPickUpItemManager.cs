/*
 * Loads pickup definitions keyed by name, spawns pickup objects at the child points of a spawn
 * root, and handles the player collecting one. Each spawned item is stored under its GameObject
 * instance id written as a string, and getPickUpItemById and pickUp use that key to find and
 * remove it. createPickUps decides what to spawn from the tutorial's pickup table, the current
 * mission's pickup list, or a random roll over all loaded definitions, in that order. pickUp
 * grants the reward and shows a popup that pauses the game, and cancelPopup resumes the game when
 * that popup closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using System.Xml;


public class GrPickUpItemManager
{
    /// <summary>
    /// Keeps the last item passed to pickUp, even after that item's object has been destroyed.
    /// </summary>
    private GrPickUpItem mCurrentPickUpItem;       // will be null if player hasn't been offered a pickup yet
    /// <summary>
    /// Keyed by GameObject.GetInstanceID() converted to a string.
    /// </summary>
    private Dictionary<string, GrPickUpItem> mPickUpItemsDict;
    /// <summary>
    /// Keyed by item name; parseObjects assigns through the indexer, so a later node with the same
    /// name replaces the earlier one.
    /// </summary>
    private Dictionary<string, GrPickUpItemData> mDataDict;
    /// <summary>
    /// Non-null only while a pickup message is on screen; PickUpPopUpActive reports exactly this.
    /// </summary>
    private PopupConfirmation mPopup;

    public GrPickUpItemManager()
    {
        mDataDict = new Dictionary<string, GrPickUpItemData>();
        mPickUpItemsDict = new Dictionary<string, GrPickUpItem>();
        mCurrentPickUpItem = null;
    }

    public void onDataLoaded(object assetData, string assetPath)
    {
        TextAsset objectTextAsset = assetData as TextAsset;
        GrXmlReader xmlReader = new GrXmlReader(objectTextAsset, assetPath);
        XmlDocument xmlDoc = xmlReader.getDoc();
        // Expects the definitions under an <xml> root inside a <pickups> element.
        parseObjects(xmlDoc[ "xml" ]["pickups"]);
    }

    public GrPickUpItemData getData(string item)
    {
        GrPickUpItemData data;
        if (!mDataDict.TryGetValue(item, out data))
        {
            return null;
        }

        return data;
    }

    public GrPickUpItem createPickUpItem(string name, GameObject point)
    {
        GrPickUpItemData data = null;
        if (!mDataDict.TryGetValue(name, out data))
        {
            Debug.LogError(string.Format("Failed find pickup data '{0}'", name));
            return null;
        }

        // modelFile is a path under a Resources folder.
        UnityEngine.Object model = Resources.Load(data.modelFile);

        GameObject pickUpSelectPoint = GameObject.Instantiate(model) as GameObject;
        pickUpSelectPoint.tag = "pickup";
        // The object is placed one unit above the spawn point, then passed to
        // Globals.SnapPointToGround; its rotation is copied from the point.
        pickUpSelectPoint.transform.position = Globals.SnapPointToGround(point.transform.position + Vector3.up);
        pickUpSelectPoint.transform.rotation = point.transform.rotation;

        // create a new pickUpItem
        GrPickUpItem pickUpItem = new GrPickUpItem(pickUpSelectPoint, data);

        // add to the dicitonary
        mPickUpItemsDict.Add(pickUpItem.getInstanceId().ToString(), pickUpItem);

        return pickUpItem;
    }

    public void activateColliders(bool enableCollision)
    {
        if (mPickUpItemsDict != null)
        {
            // Values are copied into a list before the loop.
            List<GrPickUpItem> items = new List<GrPickUpItem>(mPickUpItemsDict.Values);
            for (int i = 0; i < items.Count; ++i)
            {
                // Only the first collider found among the object's children is switched.
                Collider collisionMesh = items[i].getGameObject().GetComponentInChildren<Collider>();
                if (collisionMesh != null)
                {
                    collisionMesh.enabled = enableCollision;
                }
            }
        }
    }

    public void destroy()
    {
        if (mPickUpItemsDict != null)
        {
            foreach (string key in mPickUpItemsDict.Keys)
            {
                mPickUpItemsDict[key].destroy();
            }

            mPickUpItemsDict.Clear();
        }

        if (mPickUpItemsDict != null)
        {
            mDataDict.Clear();
        }

        // After this, getData, createPickUpItem and the lookups would all dereference null.
        mDataDict = null;
        mPickUpItemsDict = null;
    }

    public void createPickUps(GameObject pickUpPoint)
    {
        // get points to create the pickSelectPoint
        List<GameObject> points = new List<GameObject>(GrUnity.getChildObjects(pickUpPoint));
        // With no child points, nothing is spawned.
        if (points == null || points.Count == 0)
        {
            return;
        }


        // get access to mission directly
        Main main = Main.instance;
        // The mission is read before the mode check, but it is used only outside tutorial mode.
        GrInGameMission mission = main.playerProfile.currentMission;

        // create all the pickup items
		if(Globals.sGameMode == Globals.EGameMode.Tutorial)
		{
			// In tutorial mode every point gets one item, drawn by weight from the current
			// tutorial's pickup table; with no current tutorial or no table, nothing spawns.
			if(GrSingleton<GrTutorialManager>.instance.CurrentTutorial != null)
			{
				// Get current tutorial
				GrPickUpTable pickUp = GrSingleton<GrTutorialManager>.instance.CurrentTutorial.TutorialData.pickUpTable;
				
				if(pickUp != null)
				{
					// Go through all spawn points
					for(int i = 0; i < points.Count; i ++)
					{
						// Spawn pick UP item using the pick up table currently assigned
						createPickUpItem(pickUp.getRandom().name, points[i]);
					}
				}
			}
		}
        else if (mission != null)
        {
            // pickups look into a mission pickups first
            string[] pickUps = mission.pickUps;

            // Each mission pickup name goes to a different random point, and that point is removed
            // after use. Names beyond the number of points are skipped by the check below; for
            // example, 3 names with 2 points place the first two and skip the third.
            for (int i = 0; i < pickUps.Length; ++i)
			{
				if(points.Count > 0)
				{
		            // get a random point
		            int randomIndex = GrSingleton<GrRandom>.getInstance().getInt(points.Count);
		            createPickUpItem(pickUps[i], points[randomIndex]);
		            points.Remove(points[randomIndex]);
				}
            }
        }
        else
        {
            // chance to create pickup or not
            List<string> pickupTypeList = new List<string>(mDataDict.Keys);
            for (int i = 0; i < points.Count; ++i)
            {
                // Random.Range with ints excludes its maximum, so the roll is 0–69 and only rolls
                // of 0–9 spawn. That gives each point a 10 in 70, or 1 in 7, chance.
                if (UnityEngine.Random.Range(0, 70) >= 10)
                {
                    continue;
                }
                // The item type is picked uniformly from every loaded definition name.
                createPickUpItem(pickupTypeList[UnityEngine.Random.Range(0, pickupTypeList.Count)], points[i]);
            }
        }
    }

    public void updateObjects(float deltaTime)
    {
    }

    public void pickUp(GrPickUpItem item)
    {
        // Order of work: update merits and challenges, log the event, grant the reward, show the
        // popup and pause, notify the mission, play the sound, and finally remove and destroy the
        // item.
        MainGame game = Main.instance.currentGameMode as MainGame;

        InventoryManager inventoryMan = Main.instance.playerProfile.inventoryManager;
        GrInGameMission mission = Main.instance.playerProfile.currentMission;

        // merit update
        GrSingleton<GrMeritsManager>.instance.updatePlayerMerit(null, GrMeritsManager.MeritType.PickUp, null, item, null, 0);
        GrSingleton<GrChallengeGroupManager>.instance.Update(GrMeritsManager.MeritType.PickUp, null, null, item, null, 0);

        // flurry
        Main.instance.flurry.logEvent(GrFlurry.eEvent.EnvironmentCratePickup, item.name);

        mCurrentPickUpItem = item;

        // get message based on item
        string message = string.Empty;
        string plural = string.Empty;
        // Any quantity other than exactly 1 uses the plural text key; for example 2.0 and 0.5 both
        // add "_plural", while 1.0 does not.
        if (item.data.quantity != 1.0f)
        {
            plural = "_plural";
        }
        switch (item.type)
        {
            case GrPickUpItemData.eType.Consumable:
                // The quantity is truncated to an int. A message is set only when addItem returns
                // an item, so a failed add shows no popup and does not pause the game.
                InventoryItem newItem = inventoryMan.addItem(item.data.consumableId, InventoryItem.eType.Consumable, ( int) item.data.quantity);
                if (newItem != null)
                {
                    message = string.Format(GrUtils.getLocalizedString("core:pickup_consumable_reward" + plural), ( int) item.data.quantity, item.data.displayName);
                }
                break;
            case GrPickUpItemData.eType.Gold:
                // Gold is credited both through GWalletHelper and to the player profile.
                GWalletHelper.AddSoftCurrency((int)item.data.quantity, "CREDIT_SC", "Random Loot Pickup");
                Main.instance.playerProfile.addSoftCurrency(( uint) item.data.quantity);
                message = string.Format(GrUtils.getLocalizedString("core:pickup_softcurrency_reward" + plural), ( int) item.data.quantity);
                break;
            case GrPickUpItemData.eType.HardCurrency:
                // Hard currency is added only when the quantity cast to uint is above zero, but
                // the message is built either way.
                if ((uint)item.data.quantity > 0)
                {
                    Main.instance.playerProfile.addHardCurrency((uint)item.data.quantity, "Random Loot Pickup", "CREDIT_IN_GAME_AWARD");
                }
                message = string.Format(GrUtils.getLocalizedString("core:pickup_hardcurrency_reward" + plural), ( int) item.data.quantity);
                break;
            // Covers Invalid and any other type: no reward is granted, only a colored "found" line
            // showing the display name and the raw float quantity.
            default:
                message = GrUtils.getLocalizedString("core:you_found") +
                    "[#FFCB30FF]" + item.data.displayName + " [#FFFFFFFF]x" + item.data.quantity.ToString();
                break;
        }



        // message
        if (message != string.Empty)
        {
            // Any earlier popup is destroyed first, so only one is held.
            if (mPopup != null)
            {
                mPopup.destroy();
            }
            mPopup = PopupConfirmation.create();
            mPopup.setAllText(string.Empty, message, GrUtils.getLocalizedString("core:generic_okay"), null);
            // Closing the popup calls cancelPopup, which undoes the pause set below.
            mPopup.setCallback(cancelPopup, null, null);

			if(GrSingleton<GrTutorialManager>.instance.active == true && Globals.sGameMode == Globals.EGameMode.Tutorial)
			{
                // Mark that this won't be able to get raycasted from the player
				GrSingleton<GrTutorialManager>.instance.CurrentTutorial.HideReticle = true;
			}

            // The pause lasts until cancelPopup sets the state back to Running.
            game.setState(MainGame.eState.Paused); // pause the game
        }


        // notify mission
        if (mission != null)
        {
            // The mission is told which pickup name was taken.
            mission.removePickUp(item.name);
        }

        // play a pick noise!
        SoundThemePlayer soundPlayer = item.getGameObject().GetComponent<SoundThemePlayer>();
        if (soundPlayer != null)
        {
            AudioSource sound = soundPlayer.PlaySoundEvent("onPickup");
            if (sound != null)
            {
                // Unparenting the sound keeps it from being destroyed with the pickup object a few
                // lines below.
                sound.transform.parent = null;
            }
        }

        // remove it, and destroy all the assets
        mPickUpItemsDict.Remove(item.getInstanceId().ToString());
        // The dictionary key is computed before this call, because getInstanceId needs the
        // GameObject that destroy releases.
        item.destroy();
    }

    public GrPickUpItem getPickUpItemById(int id)
    {
        GrPickUpItem pickUp;
        // The id is turned into a string to match the dictionary's keys.
        if (!mPickUpItemsDict.TryGetValue(id.ToString(), out pickUp))
        {
            return null;
        }

        return pickUp;
    }

    public GrPickUpItem getCurrentPickUpItem()
    {
        return mCurrentPickUpItem;
    }

    public bool PickUpPopUpActive()
    {
	    return mPopup != null;
    }

    void cancelPopup(PopupResponse response, string identifier, string extraInfo)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        // Expects a popup to exist; it is cleared here so PickUpPopUpActive turns false.
        mPopup.destroy();
        mPopup = null;
		
		if(GrSingleton<GrTutorialManager>.instance.active == true && Globals.sGameMode == Globals.EGameMode.Tutorial)
		{
            // Allow the player to grap this object again
		    GrSingleton<GrTutorialManager>.instance.CurrentTutorial.HideReticle = false;
		}

        // Resumes the game that pickUp paused.
        game.setState(MainGame.eState.Running); // unpaused the game

        if (GrSingleton<GrTutorialManager>.instance.active == true && game != null)
        {
            // In tutorials, a specific HUD button's collider is restored once the popup closes.
            game.gameHUD.restoreColliderForSpecificButton();
        }
    }

    // private
    void parseObjects(XmlNode node)
    {
        // Only child nodes named "item" are parsed; all others are ignored.
        for (XmlNode childNode = node.FirstChild; childNode != null; childNode = childNode.NextSibling)
        {
            if (childNode.Name == "item")
            {
                GrPickUpItemData data = new GrPickUpItemData(childNode);
                // A duplicate name overwrites the earlier entry, so the last one wins.
                mDataDict[data.name] = data;
            }
        }
    }
}
