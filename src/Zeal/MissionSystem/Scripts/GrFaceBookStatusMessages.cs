/*
 * Singleton that loads templated status messages from XML, grouped by a type key, and turns them
 * into Facebook posts queued on GrFaceBook. onDataLoaded parses each child of the xml root into a
 * group of (fb, twitter) text pairs. Once addLevelUpEvent subscribes to the XP manager, each level
 * change picks a random message from the "post_facebook_playerlevelchange" group.
 * createAndPostStatusMessage localizes the message key, gathers mission, score, animal, precision,
 * gun and item details, formats the Facebook text and appends it to GrFaceBook's queue while the
 * queue is under its cap.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using UnityEngine;
using MiniJSON;

using debug = UnityEngine.Debug;

public class GrFaceBookStatusMessages : GrSingleton<GrFaceBookStatusMessages>
{
	Dictionary<string, statusMessagesGroup> mStatusMessages;

	public GrFaceBookStatusMessages() 
    {
        mStatusMessages = new Dictionary<string, statusMessagesGroup>();
	}

	~GrFaceBookStatusMessages() 
    {
        // Removes the subscription made by addLevelUpEvent.
        XpManager xpManager = Main.instance.playerProfile.xpManager;
        xpManager.levelChangedEvent -= onPlayerLevelChanged;
	}

    public void addLevelUpEvent()
    {
        XpManager xpManager = Main.instance.playerProfile.xpManager;
        xpManager.levelChangedEvent += onPlayerLevelChanged;
    }

	public void onDataLoaded(object assetData, string filePath)
	{
		TextAsset levelTextData = assetData as TextAsset;
		GrXmlReader xmlReader = new GrXmlReader(levelTextData, filePath);
        if (xmlReader==null)
        {
            return;
        }
		XmlDocument doc = xmlReader.getDoc();
		// Nothing is loaded unless the document root element is named "xml".
		XmlNode xmlRootNode = doc["xml"];
		if (xmlRootNode == null)
			return;

		for ( XmlNode node = xmlRootNode.FirstChild; node != null; node = node.NextSibling)
		{
			createMessages(node);
		}
	}

    public void createMessages(XmlNode node)
    {
        // Each node needs both type and data children; if either is missing, the indexer returns
        // null and a NullReferenceException follows.
        string type = node["type"].InnerXml;

        node = node["data"];
        // A data element with no children adds no group, so getMessageCount returns 0 for that
        // type.
        if (node.FirstChild != null)
        {
            statusMessagesGroup group = new statusMessagesGroup();
            for (XmlNode statusNode = node.FirstChild; statusNode != null; statusNode = statusNode.NextSibling)
            {
                // Missing fb or twitter entries become empty strings.
                string messageFb = GrXml.getString(statusNode, "fb", string.Empty);
				string messageTw = GrXml.getString(statusNode, "twitter", string.Empty);

                group.addMessage(messageFb, messageTw);
            }
            // Dictionary.Add throws ArgumentException on a repeated type, for example when the
            // same file is loaded twice.
            mStatusMessages.Add(type, group);
        }
    }
	
    public int getMessageCount(string statusType)
    {
        if (mStatusMessages.ContainsKey(statusType))
        {
            return mStatusMessages[statusType].messages.Count;
        }
        return 0;
    }

	public void getMessage(string statusType, int randomID, out string facebookMessage, out string twitterMessage)
    {
        facebookMessage = string.Empty;
		twitterMessage = string.Empty;
        // Both outputs stay empty when the type is unknown or the index is negative or past the
        // end.
        if (randomID >= 0 && mStatusMessages.ContainsKey(statusType))
        {
            if (randomID < mStatusMessages[statusType].messages.Count)
            {
                facebookMessage = mStatusMessages[statusType].messages[randomID].facebookStatus;
				twitterMessage = mStatusMessages[statusType].messages[randomID].twitterStatus;
            }
        }
    }

    public void onPlayerLevelChanged(uint level)
    {
        int amount = GrFaceBookStatusMessages.instance.getMessageCount("post_facebook_playerlevelchange");
        // With an empty group, amount - 1 is -1; whatever index comes back, getMessage yields
        // empty strings for anything out of range.
        int select = GrRandom.instance.getInt(0, amount - 1);

        string messageFB = string.Empty;
		string messageTW = string.Empty;
        getMessage("post_facebook_playerlevelchange", select, out messageFB, out messageTW);

        // Level-up posts fill only the message texts and the level; every other detail is null.
        createAndPostStatusMessage(messageFB, messageTW, null,null,null,null,null, level);
    }

    public void createAndPostStatusMessage(string msgFb, 
											string msgTw, 
											StoreItem item, 
											string friendsScoreCrossed, 
											string trophyName, 
											string achievementName, 
											string unlockedMissionName,
											uint playerLevel)
    {
        // Nothing is queued while the tutorial is active.
        if (GrSingleton<GrTutorialManager>.instance.active)
            return;

        // Message keys are prefixed with "core:" before localization.
        string captionStringFb = GrUtils.getLocalizedString(string.Format("core:{0}", msgFb));
        string captionStringTw = GrUtils.getLocalizedString(string.Format("core:{0}", msgTw));

        GrAnimal lastKilledAnimal = null;
        GrMissionManager.ePrecision precision = GrMissionManager.ePrecision.AnyWhere;
        getLastKilledAnimalAndPrecision(out lastKilledAnimal, out precision);

        string animalName = string.Empty;
        if (lastKilledAnimal != null)
        {
            animalName = lastKilledAnimal.data.displayName;
        }

        string precisionText = string.Empty;
        precisionText = Main.instance.playerProfile.missionManager.getPrecisionText(precision);

        GrInGameMission activeMission = Main.instance.playerProfile.currentMission;
        string currentActiveMission = string.Empty;
        string currentActiveMissionLocalized = string.Empty;
        if (activeMission != null)
        {
            currentActiveMission = string.Format("mis:{0}_name", activeMission.mission.ruleProperties.rule.getRuleName());
            currentActiveMissionLocalized = GrUtils.getLocalizedString(currentActiveMission);
        }

        // Score falls back to 0 when there is no scoreboard, no player id or no entry.
        GrScoreboard sb = Main.getScoreboard();
        int score = 0;
        if (sb != null)
        {
            string playerId = Main.getScoreboardPlayerId();
            if (!string.IsNullOrEmpty(playerId))
            {
                GrScoreEntry entry = sb.getScoreByPlayerId(playerId);
                if (entry != null)
                {
                    score = entry.score;
                }
            }
        }

        string gunUsedMissionSucceed = string.Empty;
        string itemBought = string.Empty;
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        if (mainGame!=null && mainGame.getActiveGun()!=null )
        {
            gunUsedMissionSucceed = mainGame.getActiveGun().getData().DisplayName;
        }
        if (item != null)
        {
            itemBought = item.displayName;
        }
        if ( !string.IsNullOrEmpty( captionStringFb ) )
        {
			// Placeholders: {0} mission, {1} unlocked mission, {2} score, {3} level, {4} animal,
			// {5} precision, {6} player name, {7} gun, {8} item, {9} friend score, {10} trophy,
			// {11} achievement.
			string captionFacebook = string.Format(captionStringFb, currentActiveMissionLocalized, unlockedMissionName, score, playerLevel, animalName, precisionText, GrFaceBook.instance.playerName, gunUsedMissionSucceed, itemBought, friendsScoreCrossed, trophyName, achievementName);
			// New messages are dropped once the queue holds maxQueueSize entries.
			if (GrFaceBook.instance.messageQueue.Count < GrFaceBook.instance.maxQueueSize)
			{
	            GrFaceBook.instance.messageQueue.Add(captionFacebook);
			}
        }
    }

    public void getLastKilledAnimalAndPrecision(out GrAnimal lastKilledAnimal, out GrMissionManager.ePrecision precision)
    {
        lastKilledAnimal = null;
        precision = GrMissionManager.ePrecision.AnyWhere;
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        if (mainGame != null)
        {
            GrAnimal[] animalShot = mainGame.animalManager.getHitAnimals();
            if (animalShot.Length > 0)
            {
                // The last element of the hit-animals array is taken as the last kill.
                lastKilledAnimal = animalShot[animalShot.Length - 1];
                if (lastKilledAnimal!=null && lastKilledAnimal.precisionList!=null)
                {
                    List<GrMissionManager.ePrecision> precisionList = lastKilledAnimal.precisionList;
                    if (precisionList != null || precisionList.Count> 0)
                    {
                        precision = lastKilledAnimal.getCurrentPrecision(Main.instance.playerProfile.currentMission, precisionList);
                    }
                }
            }
        }
    }
}
