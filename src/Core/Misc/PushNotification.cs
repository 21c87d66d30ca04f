/*
 * Collects push notifications from the PushNotification plugin queue, keeps them in an ordered
 * list that is saved in the player profile XML, and applies their rewards or starts rare hunts. A
 * caller drives updatePushNotification repeatedly. Until the manager becomes active, each call
 * only checks for the plugin, and on iPhone also for a device token. Once active, each call pulls
 * at most one notification into mCurrentNotification, appends it to mNotificationStack unless its
 * type is invalid, and then handles the head of the list. mDataReceived and mMessageSend gate the
 * pull and append steps, and resetParameters clears them together. saveToPlayer and parseObjects
 * use the same element names, so the list survives a save and reload.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GrPushNotificationManager : GrSingleton<GrPushNotificationManager>
{
    public enum NotificationType
    {
        invalid = 0,
        message = 1,
        mission_reward = 2,
        instant_reward = 3,
        rare_hunt = 4
    };

    /// <summary>
    /// Holds the one notification popped from the plugin but not yet appended; its data is null
    /// between pulls.
    /// </summary>
    private GrPushNotificationData mCurrentNotification;
    /// <summary>
    /// Used first-in first-out despite the name: entries are appended at the end and read and
    /// removed at index 0.
    /// </summary>
    private List<GrPushNotificationData> mNotificationStack; 
    public bool mMessageSend;
    public bool mDataReceived;
    /// <summary>
    /// Stays false until updatePushNotification finds the plugin; getFirstNotification,
    /// removeFirstNotification and resetParameters do nothing while it is false.
    /// </summary>
    public bool mActive;
	
	public GrPushNotificationManager()
	{
        mNotificationStack = new List<GrPushNotificationData>();
        mCurrentNotification = new GrPushNotificationData();
        mCurrentNotification.data = null;
        mActive = false;
	}

    /// <summary>
    /// The steps run in the order pull, append, process, so a notification popped in this call can
    /// be applied in the same call when the list was empty.
    /// </summary>
    public void updatePushNotification()
    {
        if (mActive)
        {
            getCurrentNotificationData();
            addNotificationToCurrentList();
            processNotification();
        }
        else
        {
            if (PushNotification.instance != null)
            {
                string DevideToken = PushNotification.instance.DeviceToken;
                // On iPhone, activation waits until the plugin reports a device token, and the
                // token is logged to Flurry when that happens; other platforms activate as soon as
                // the plugin exists.
                if(Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    if (DevideToken != null)
                    {
                        mActive = true;
                        Main.instance.flurry.logEvent(GrFlurry.eEvent.PushNotificationDeviceToken, DevideToken);
                    }
                }
                else
                {
                    mActive = true;    
                }
            }
        }
    }

    public void getCurrentNotificationData()
    {
        // Pulls only when nothing is held. mDataReceived stays true until the held item has been
        // appended, so a second pop cannot overwrite it; a null pop leaves the flag false and is
        // retried on the next call.
        if (!mDataReceived)
        {
            if (PushNotification.instance.count() > 0)
            {
                mCurrentNotification.data = PushNotification.instance.popNotification();
                if (mCurrentNotification.data != null)
                {
                    mDataReceived = true;
                }
            }
        }
    }

    public void addNotificationToCurrentList()
    {
        if (!mMessageSend)
        {
            if (mCurrentNotification.data != null)
            {
                if (mDataReceived)
                {
                    // The comparison goes through ToUpper, so an invalid type in any letter case
                    // is dropped. The flags are still reset below, so the next notification can be
                    // pulled.
                    if (mCurrentNotification.data.mNotificationType.ToUpper() != "INVALID")
                    {
                        GrPushNotificationData notificationData = new GrPushNotificationData();
                        notificationData.data = new PushNotification.PushNotificationData();
                        notificationData.data = mCurrentNotification.data;

                        // The plugin's string type is turned into NotificationType here, because
                        // processNotification only checks the enum.
                        GrUtils.stringToEnum(notificationData.data.mNotificationType, out notificationData.notificationType);

                        mNotificationStack.Add(notificationData);
                    }

                    // mMessageSend is set and then cleared at once by resetParameters, because the
                    // manager is always active at this point, so each call appends at most one
                    // notification.
                    mMessageSend = true;
                    mCurrentNotification.data = null;
                    resetParameters();
                    // Saving right after the append keeps the saved list in step with
                    // mNotificationStack.
                    Main.instance.playerProfile.save();
                }
            }
        }
    }

    /// <summary>
    /// Looks only at the head entry and consumes at most one entry per call. An instant_reward is
    /// removed in the first block, and the second block then sees the same instant_reward type and
    /// skips it. Entries of any other type stay at the head.
    /// </summary>
    public void processNotification()
    {
        if (Main.instance != null)
        {
            PlayerProfile playerProfile = Main.instance.playerProfile;
            GrPushNotificationData notificationData = getFirstNotification();
            if (notificationData != null)
            {
                if (notificationData.data != null)
                {
                    if (notificationData.notificationType == NotificationType.instant_reward)
                    {
                        // The reward fields are strings, and uint.Parse and int.Parse throw on
                        // empty or non-numeric text, so each field must hold a number. Soft
                        // currency is credited both through GWalletHelper and to the profile,
                        // while hard currency is added only when it is above zero.
                        playerProfile.addXp(uint.Parse(notificationData.data.mXP));
                        GWalletHelper.AddSoftCurrency(int.Parse(notificationData.data.mSoftCurrency), "CREDIT_SC", "Retention Notification");
                        playerProfile.addSoftCurrency(uint.Parse(notificationData.data.mSoftCurrency));
                        if (uint.Parse(notificationData.data.mHardCurrency) > 0)
                        {
                            playerProfile.addHardCurrency(uint.Parse(notificationData.data.mHardCurrency), "Retention Notification", "CREDIT_IN_GAME_AWARD");
                        }
                        playerProfile.energyManager.addEnergy(int.Parse(notificationData.data.mEnergy));

                        removeFirstNotification();
                        Main.instance.playerProfile.save();
                    }
                }
            }
            if (notificationData != null)
            {
                if (notificationData.data != null)
                {
                    if (notificationData.notificationType == NotificationType.rare_hunt)
                    {
                        // A rare hunt starts only in the front end; in any other mode the entry
                        // stays at the head and is retried on later calls.
                        if ((int)Globals.sGameMode == (int)Globals.EGameMode.FrontEnd)
                        {
                            Main.instance.playerProfile.missionManager.createRareHunt(notificationData.data.mRareHuntMissionName, true);
                            removeFirstNotification();
                            Main.instance.playerProfile.save();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clearing both flags lets getCurrentNotificationData pop the next notification on the
    /// following call.
    /// </summary>
    public void resetParameters()
    {
        if (mActive)
        {
            mMessageSend = false;
            mDataReceived = false;
        }
    }

    public GrPushNotificationData getFirstNotification()
    {
        if (mActive)
        {
            if (mNotificationStack.Count > 0)
            {
                return mNotificationStack[0];
            }
        }
        return null;
    }

    public void removeFirstNotification()
    {
        if (mActive)
        {
            if (mNotificationStack.Count > 0)
            {
                mNotificationStack.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Writes one notification element per entry, in list order. The type is written as the enum
    /// name, so parseObjects can convert it back with stringToEnum.
    /// </summary>
    public System.Xml.XmlNode saveToPlayer(System.Xml.XmlDocument xmlDoc)
    {
        System.Xml.XmlNode listNode = xmlDoc.CreateElement("notification_list");

        for (int i = 0; i < mNotificationStack.Count; i++ )
        {
            System.Xml.XmlNode notificationNode = xmlDoc.CreateElement("notification");

            System.Xml.XmlNode typeNode = xmlDoc.CreateElement("type");
            typeNode.InnerXml = mNotificationStack[i].notificationType.ToString();
            notificationNode.AppendChild(typeNode);

            System.Xml.XmlNode xpNode = xmlDoc.CreateElement("xp");
            xpNode.InnerText = mNotificationStack[i].data.mXP;
            notificationNode.AppendChild(xpNode);

            System.Xml.XmlNode softcurrencyNode = xmlDoc.CreateElement("softcurrency");
            softcurrencyNode.InnerText = mNotificationStack[i].data.mSoftCurrency;
            notificationNode.AppendChild(softcurrencyNode);

            System.Xml.XmlNode hardcurrencyNode = xmlDoc.CreateElement("hardcurrency");
            hardcurrencyNode.InnerText = mNotificationStack[i].data.mHardCurrency;
            notificationNode.AppendChild(hardcurrencyNode);

            System.Xml.XmlNode energyNode = xmlDoc.CreateElement("energy");
            energyNode.InnerText = mNotificationStack[i].data.mEnergy;
            notificationNode.AppendChild(energyNode);

            System.Xml.XmlNode missionNode = xmlDoc.CreateElement("mission");
            missionNode.InnerText = mNotificationStack[i].data.mRareHuntMissionName;
            notificationNode.AppendChild(missionNode);

            System.Xml.XmlNode messageNode = xmlDoc.CreateElement("message");
            messageNode.InnerText = mNotificationStack[i].data.mNotificationMsg;
            notificationNode.AppendChild(messageNode);

            listNode.AppendChild(notificationNode);
        }

        return listNode;
    }

    /// <summary>
    /// Expects notification_list directly under the profile element; parseObjects ignores a missing
    /// list.
    /// </summary>
    public void loadFromPlayerprofile(System.Xml.XmlDocument xmlDoc)
    {
        parseObjects(xmlDoc["profile"]["notification_list"]);
    }

    /// <summary>
    /// Loaded entries are appended after any already in mNotificationStack, so loading into a
    /// filled list keeps both. Message and mission fall back to empty strings when absent, and the
    /// other fields use an empty default.
    /// </summary>
    public void parseObjects(System.Xml.XmlNode node)
    {
        if (node != null)
        {
            System.Xml.XmlNode childNode = node.FirstChild;
            while (childNode != null)
            {
                GrPushNotificationData notificationData = new GrPushNotificationData();

                notificationData.data = new PushNotification.PushNotificationData();
                notificationData.data.mEnergy = GrXml.getString(childNode, "energy", "");
                notificationData.data.mHardCurrency = GrXml.getString(childNode, "hardcurrency", ""); 
                notificationData.data.mNotificationMsg = (childNode["message"] != null) ? childNode["message"].InnerText : ""; 
                notificationData.data.mNotificationProcessed = false; 
                notificationData.data.mNotificationType = GrXml.getString(childNode, "type", "");
                notificationData.data.mRareHuntMissionName = (childNode["mission"] != null) ? childNode["mission"].InnerText : "";
                notificationData.data.mSoftCurrency = GrXml.getString(childNode, "softcurrency", "");
                notificationData.data.mXP = GrXml.getString(childNode, "xp", "");

                GrUtils.stringToEnum(notificationData.data.mNotificationType, out notificationData.notificationType);

                mNotificationStack.Add(notificationData);
                childNode = childNode.NextSibling;
            }
        }
    }
};
