/*
 * Holds one player's persistent state and moves it to and from disk. The constructor builds the
 * sub-managers (XP, energy, inventory, missions, trophies, tutorials, attributes, daily bonus,
 * store packs) and wires XP level changes to onPlayerLevelChanged; most scalar values live in
 * PublicPlayerData and are reached through thin properties. save serialises everything into one
 * XML document via saveToBuffer, encodes it with GrSwizzle and writes auto.bin. load reads
 * auto.bin or the legacy PlayerProfile.xml, passes the bytes through loadFromBuffer to
 * loadProfile, which fills every manager. When no file can be read, a bundled default profile is
 * loaded asynchronously and fed through the same loadProfile.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;

public class PlayerProfile
{
    /// <summary>
    /// Legacy profile name: an XML file at the app root that is parsed without decoding. load falls
    /// back to it when auto.bin cannot be opened, and save deletes it once auto.bin has been
    /// written.
    /// </summary>
    private const string kOldFileName = "PlayerProfile.xml";
    /// <summary>
    /// Current profile name; its contents are the profile XML passed through GrSwizzle.encode.
    /// </summary>
    private const string kFileName = "auto.bin";

    /// <summary>
    /// Written into the version element as major.minor.micro, here "1.0.2", and returned by
    /// saveVersion; loadProfile logs the loaded version beside these values.
    /// </summary>
    private const int kVersionMajor = 1;
    private const int kVersionMinor = 0;
    private const int kVersionMicro = 2;

    /// <summary>
    /// Time of the last save, or the date_ticks read on load. Both loadProfile and
    /// onApplicationEnterForeground measure elapsed time from it to grant energy, so changing when
    /// it is set changes how much energy refills.
    /// </summary>
    private DateTime mSavedTime;
    private DateTime mVisitedStore;
    /// <summary>
    /// Gate checked by load, saveToBuffer, saveLocal, loadFromBuffer and the consume methods; when
    /// false, loading and saving are refused with a "Not active." console message.
    /// </summary>
    private bool mIsActive;

    /// <summary>
    /// Store for most scalar counters and strings (currencies, totals, options, skin); XP and
    /// energy are copied into it only at save time.
    /// </summary>
    private PublicPlayerData mPlayerData;
    private InventoryManager mInventoryManager;
    private GrInGameMission mCurrentMission;
    private GrMission mMostRecentMission;
    private GrMissionManager mMissionManager;
    private XpManager mXpManager;
    private EnergyManager mEnergyManager;
    private DailyBonusManager mDailyBonusManager;
	private PlayerStatistics mPlayerStatistics;
	private TrophyData mTrophyData;
    private TutorialProfileData mTutorialProfileData;
    private PlayerAttributesCollector mAttributes;
    private StorePackProfileDataCollection mStorePackData;

    private float mTotalDistCovered;
    private bool mIsPreviousMissionFailed;
    /// <summary>
    /// Signed streak: positive values count consecutive hunt successes, negative values consecutive
    /// failures; see onMissionFinished.
    /// </summary>
    private int mMissionSuccessStreak;
    public bool mRateApp;

    /// <summary>
    /// Construction order matters: XpManager is built before EnergyManager and
    /// GrMissionManager.init, which take it, and InventoryManager before the attributes collector
    /// that receives it.
    /// </summary>
    public PlayerProfile()
    {
        mIsActive = true;

        mInventoryManager = new InventoryManager();
        mXpManager = new XpManager();
        mEnergyManager = new EnergyManager(mXpManager);
        mMissionManager = new GrMissionManager();
        mPlayerData = new PublicPlayerData();
        mTrophyData = new TrophyData();
        mTutorialProfileData = new TutorialProfileData();
        mAttributes = new PlayerAttributesCollector(mInventoryManager);
        mDailyBonusManager = new DailyBonusManager();
        mStorePackData = new StorePackProfileDataCollection();
        mVisitedStore = DateTime.Now;
        mPlayerStatistics = new PlayerStatistics();
		mTotalDistCovered = 0f;

        // Level changes reach onPlayerLevelChanged for analytics and the rate-app prompt.
        mXpManager.levelChangedEvent += new XpManager.OnLevelChanged(onPlayerLevelChanged);
        mMissionManager.init(mXpManager);
    }

    ~PlayerProfile()
    {
        mXpManager.levelChangedEvent -= new XpManager.OnLevelChanged(onPlayerLevelChanged);
    }

    public void init()
    {
        GrDebug.assert(mIsActive == true);
    }

    public void update(float deltaTime)
    {
        // Energy advances every frame; attributes are recomputed from the inventory only when
        // marked dirty, so inventory changes take effect on the next update.
        mEnergyManager.update(deltaTime);

        if (mAttributes.isDirty())
        {
            mAttributes.recalculateAttributes(mInventoryManager);
        }
    }

    public void debugClear(string which)
    {
        switch (which)
        {
            case "stats":
                break;
        }
    }

    public void debugPrint(string which)
    {
        // Only "public" produces output, through PublicPlayerData.debugPrint; the other keys do
        // nothing.
        switch (which)
        {
            case "stats":
                break;

            case "public":
                mPlayerData.debugPrint("Player");
                break;

            case "private":
                break;
        }
    }

    /// <summary>
    /// Returns before anything changes: it only starts the asynchronous default-profile load, and
    /// the current state is overwritten when onDefaultProfileLoaded runs.
    /// </summary>
    public void reset()
    {
        addMessage("Loading default profile...");

        startLoadingDefaultProfile();
    }

    /// <summary>
    /// Entry for an externally supplied buffer; it is always treated as the encoded format and
    /// decoded before parsing.
    /// </summary>
    public bool loadFromBuffer(byte[] buffer, out GrVersion version)
    {
        return loadFromBuffer(buffer, false, out version);
    }

    public bool load()
    {
        GrVersion version;

        return load(out version);
    }

    /// <summary>
    /// Returns false both when inactive and when no file could be read; in the second case the
    /// default profile has been requested and will replace the state later through the load
    /// callback, so callers should not assume the profile stays as it was.
    /// </summary>
    public bool load(out GrVersion version)
    {
        version = new GrVersion();

        if (!mIsActive)
        {
            addNotActiveMessage();
            return false;
        }

        addMessage("Loading profile...");

        string fileName = PlayerProfile.profilePath;

        // Falls back to auto.bin under the older app root when the current path has none. If
        // opening that also throws, the legacy XML at the current app root is tried next.
        if (!File.Exists(fileName))
        {
            fileName = GrInputFile.getAppRootOld() + kFileName;
        }

        addMessage(fileName);

        bool failed = false;

        FileStream fileStream = null;

        // Set when the first open throws; it both selects the legacy XML path and tells
        // loadFromBuffer to skip decoding for that file.
        bool tryOldFile = false;

        try
        {
            fileStream = File.Open(fileName, FileMode.Open);
        }
        catch (FileNotFoundException e) // no original file
        {
            GrDebug.log(String.Format("Caught exception {0}.", e.ToString()));
            tryOldFile = true;
        }
        catch (System.IO.IsolatedStorage.IsolatedStorageException e)    // file not available
        {
            GrDebug.log(String.Format("Caught exception {0}.", e.ToString()));
            tryOldFile = true;
        }

        if (tryOldFile)
        {
            fileName = GrOutputFile.getAppRoot() + kOldFileName;

            try
            {
                fileStream = File.Open(fileName, FileMode.Open);
            }
            catch (FileNotFoundException e) // no old file
            {
                GrDebug.log(String.Format("Caught exception {0}.", e.ToString()));
                failed = true;
            }
            catch (System.IO.IsolatedStorage.IsolatedStorageException e)    // file not available
            {
                GrDebug.log(String.Format("Caught exception {0}.", e.ToString()));
                failed = true;
            }
        }

        if (!failed)
        {
            // The whole file is read in one call; a short read counts as a failure and is not
            // retried.
            int length = (int)fileStream.Length;

            byte[] buffer = new byte[length];

            if (buffer != null)
            {
                int numberOfBytesRead = fileStream.Read(buffer, 0, length);

                if (numberOfBytesRead == length)
                {
                    // Passing tryOldFile here is what keeps decoding off for the legacy file while
                    // a file from either auto.bin location is decoded.
                    failed = !loadFromBuffer(buffer, tryOldFile, out version);
                }
                else
                {
                    failed = true;
                }
            }
            else
            {
                failed = true;
            }

            fileStream.Close();
        }

        // Any failure, whether opening, reading or parsing, falls back to the bundled default
        // profile.
        if (failed)
        {
            startLoadingDefaultProfile();

            return false;
        }

        // On an unsecure device with GWallet available, hard currency is held by GWallet, so any
        // locally stored balance is moved there: 50 stored locally becomes 0 locally,
        // addHardCurrency sends 50 to GWallet under this same condition, and the profile is saved
        // so the zero balance persists.
        if (Main.instance.getDeviceStatus() == DeviceStatus.UNSECURE_DEVICE &&
            Main.instance.IsGWalletAvailable() &&
            mPlayerData.getUint(PublicPlayerData.eUint.HardCurrency) > 0)
        {
            uint hard = mPlayerData.getUint(PublicPlayerData.eUint.HardCurrency);

            mPlayerData.subtractFromUint(PublicPlayerData.eUint.HardCurrency, hard);

            if (hard > 0)
            {
                addHardCurrency(hard, "Converting HC from Gold to Zenmetor Credits", "CREDIT_IN_GAME_AWARD");
            }

            save();

        }

        // Flags the what's-new screen only when this is not the first launch ever but is the first
        // launch of this version.
        if (!AJavaTools.Util.IsFirstLaunch() && AJavaTools.Util.IsFirstLaunchThisVersion())
            Main.instance.whatsNewPending = true;

        return true;
    }

    /// <summary>
    /// Builds the full profile XML and returns it encoded, or null when inactive. loadProfile reads
    /// the same element names, so a rename here must be matched there.
    /// </summary>
    public byte[] saveToBuffer()
    {
        if (!mIsActive)
        {
            addNotActiveMessage();
            return null;
        }

        // XP and energy live in their managers; they are copied into player data here so the saved
        // node holds current values.
        mPlayerData.setUint(PublicPlayerData.eUint.Xp, mXpManager.totalXp);
        mPlayerData.setUint(PublicPlayerData.eUint.Energy, mEnergyManager.energy);

        // All pending notifications are cleared and, if the player has notifications enabled,
        // energy and daily-bonus notifications are scheduled again from the current state.
        GrPlatform.clearAllNotifications();
        if (mPlayerData.getUint(PublicPlayerData.eUint.ScheduledNotifications) != 0)
        {
            mEnergyManager.scheduleNotification();
            mDailyBonusManager.scheduleNotification();
        }

        XmlDocument document = new XmlDocument();

        XmlDeclaration declaration = document.CreateXmlDeclaration("1.0", null, null);

        declaration.Encoding = "UTF-8";
        declaration.Standalone = "yes";

        // DocumentElement is still null here, so InsertBefore with a null reference appends the
        // declaration as the first node, ahead of the profile element added next.
        XmlElement root = document.DocumentElement;

        document.InsertBefore(declaration, root);

        XmlNode xmlProfile = document.CreateElement("profile");

        document.AppendChild(xmlProfile);

        XmlNode xmlVersion = document.CreateElement("version");

        xmlVersion.InnerText = String.Format("{0}.{1}.{2}", 
            PlayerProfile.kVersionMajor, 
            PlayerProfile.kVersionMinor, 
            PlayerProfile.kVersionMicro);

        xmlProfile.AppendChild(xmlVersion);

        XmlNode xmlBuild = document.CreateElement("build");

        xmlBuild.InnerText = String.Format("{0}", GrBuild.kVersion);

        xmlProfile.AppendChild(xmlBuild);

        // Saving stamps the current time; load and foreground resume measure elapsed time from it
        // for energy.
        mSavedTime = System.DateTime.Now;

        long ticks = mSavedTime.Ticks;

        XmlNode xmlDate = document.CreateElement("date_ticks");

        xmlDate.InnerText = ticks.ToString();

        xmlProfile.AppendChild(xmlDate);

        XmlNode xmlVisitedStore = document.CreateElement("visit_store_ticks");

        xmlVisitedStore.InnerText = mVisitedStore.Ticks.ToString();

        xmlProfile.AppendChild(xmlVisitedStore);

        // Written only while a daily-bonus day is set. On day 1 the current time is stored; on
        // later days the manager's initialTime is stored instead.
        if (mPlayerData.getUint(PublicPlayerData.eUint.DailyBonusDay) != 0)
        {
            DateTime dailyBonusTime;

            if (mPlayerData.getUint(PublicPlayerData.eUint.DailyBonusDay) == 1)
            {
                dailyBonusTime = System.DateTime.Now;
            }
            else
            {
                dailyBonusTime = mDailyBonusManager.initialTime;
            }

            XmlNode xmlDailyBonusTime = document.CreateElement("dailybonus_ticks");

            xmlDailyBonusTime.InnerText = dailyBonusTime.Ticks.ToString();

            xmlProfile.AppendChild(xmlDailyBonusTime);
        }
        XmlNode xmlPublicPlayerData = mPlayerData.createXmlNode(document);
        xmlProfile.AppendChild(xmlPublicPlayerData);

        XmlNode xmlInventory = mInventoryManager.createXmlNode(document);
        xmlProfile.AppendChild(xmlInventory);

        XmlNode xmlMissions = mMissionManager.createXmlNode(document);
        xmlProfile.AppendChild(xmlMissions);

        XmlNode xmlTrophy = mTrophyData.createXmlNode(document);
        xmlProfile.AppendChild(xmlTrophy);

        XmlNode xmlTutorialData = mTutorialProfileData.createXmlNode(document);
        xmlProfile.AppendChild(xmlTutorialData);

        if (GrSingleton<GrPushNotificationManager>.exists())
        {
            XmlNode pushNotifications = GrSingleton<GrPushNotificationManager>.instance.saveToPlayer(document);

            xmlProfile.AppendChild(pushNotifications);
        }

        // Volumes are stored as text and read back with float.Parse by loadProfile.
        XmlNode xmlMusic = document.CreateElement("music");
        xmlMusic.InnerXml = GrSingleton<GrAudioManager>.instance.MusicVolume.ToString();
        xmlProfile.AppendChild(xmlMusic);

        XmlNode xmlSfx = document.CreateElement("sfx");
        xmlSfx.InnerXml = GrSingleton<GrAudioManager>.instance.SFXVolume.ToString();
        xmlProfile.AppendChild(xmlSfx);

        XmlNode xmlMissionStreak = document.CreateElement("mission_streak");
        xmlMissionStreak.InnerXml = mMissionSuccessStreak.ToString();
        xmlProfile.AppendChild(xmlMissionStreak);

        GrSingleton<Leaderboards>.instance.createXmlNode(document);

        XmlNode packSaveData = mStorePackData.createSaveData(document);
        xmlProfile.AppendChild(packSaveData);

        // GetBuffer returns the stream's internal array, which is usually longer than the written
        // data; resizing to Length trims the unused tail, so a 4096-byte array holding 3000 bytes
        // becomes 3000 bytes before encoding.
        MemoryStream memoryStream = new MemoryStream();

        document.Save(memoryStream);

        byte[] buffer = memoryStream.GetBuffer();

        int length = (int)memoryStream.Length;
		Array.Resize(ref buffer, length);
		
        // Encodes in place; loadFromBuffer calls GrSwizzle.decode over the full buffer length
        // before parsing.
        GrSwizzle.encode(buffer, length);

        return buffer;
    }

    /// <summary>
    /// Writes auto.bin, overwriting any existing file, then removes the legacy XML. The legacy file
    /// is deleted only after the new one is written, so an interruption before that point still
    /// leaves load a file to fall back to.
    /// </summary>
    public void save()
    {
        addMessage("Saving profile...");

        byte[] buffer = saveToBuffer();

        string fileName = PlayerProfile.profilePath;

        FileStream fileStream = File.Open(fileName,FileMode.Create);

        fileStream.Write(buffer, 0, buffer.Length);

        fileStream.Close();

        addMessage(String.Format("Saved profile: {0:00}:{1:00} {2:00}/{3:00}/{4}.",
            mSavedTime.Hour, mSavedTime.Minute, 
            mSavedTime.Day, mSavedTime.Month, mSavedTime.Year));

        string fileNameOld = GrOutputFile.getAppRoot() + kOldFileName;

        if (File.Exists(fileNameOld))
        {
            // Clearing attributes first lets Delete remove a file marked read-only.
            File.SetAttributes(fileNameOld, FileAttributes.Normal);
            File.Delete(fileNameOld);
        }

        // Notifies the platform backup helper that saved data changed.
        AJavaTools.Backup.DataChanged();
    }

    /// <summary>
    /// Only checks the active flag and logs; it writes nothing to disk.
    /// </summary>
    public void saveLocal()
    {
        if (!mIsActive)
        {
            addNotActiveMessage();
            return;
        }

        addMessage("Saving local profile...");
    }

    public void addHunt()
    {
        mPlayerData.addToUint(PublicPlayerData.eUint.TotalHunts, 1);

        // Logs the new hunt total and the current level to analytics after incrementing.
        Main.instance.flurry.logEvent(GrFlurry.eEvent.TotalHunts, null, (int)totalHunts, (int)xpManager.currentLevel);
    }

    public void addMiss(string weapon)
    {
        mPlayerData.addToUint(PublicPlayerData.eUint.TotalMisses, 1);
    }

    public void addShot(string weapon)
    {
        mPlayerData.addToUint(PublicPlayerData.eUint.TotalShots, 1);
    }

    public void addHit(string targetType, string targetName, GrMissionManager.ePrecision precision, string weapon)
    {
        mPlayerData.addToUint(PublicPlayerData.eUint.TotalHits, 1);

    }

    public void addKill(string targetType, string targetName, GrMissionManager.ePrecision precision, string weapon)
    {
        mPlayerData.addToUint(PublicPlayerData.eUint.TotalKills, 1);
    }

    public void setStampedeWaveCount(uint day)
    {
        mPlayerData.setUint(PublicPlayerData.eUint.StampedeWaveCount, day);
    }

    public void resetDeadCount()
    {
        mPlayerData.setUint(PublicPlayerData.eUint.PlayerDeadCount, 0);
    }

    public void incrementDeadCount()
    {
        mPlayerData.addToUint(PublicPlayerData.eUint.PlayerDeadCount, 1);
    }

    public void setDailyBonusDay(uint day)
    {
        mPlayerData.setUint(PublicPlayerData.eUint.DailyBonusDay, day);
    }

    /// <summary>
    /// Returns only the name, without the app root that profilePath prepends.
    /// </summary>
    public static string fileName
    {
        get
        {
            return kFileName;
        }
    }

    public bool isTutorialPresent
    {
        get
        {
            // The default of 7 applies only when settings are absent; otherwise
            // total_tutorial_count decides. Returns false only when the completed count equals
            // that total.
            int totalTutorials = 7;

            if(Main.instance.settings != null)
                totalTutorials = Main.instance.settings.getInt("total_tutorial_count").value;

            if (mTutorialProfileData.getCompleteCount() == totalTutorials)
                return false;

            return true;
        }
    }
	
    public uint dailyBonusDay
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.DailyBonusDay);
        }
    }

    public uint stampedeWaveCount
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.StampedeWaveCount);
        }
    }

    /// <summary>
    /// Nonzero enables notifications: saveToBuffer reschedules them and loadProfile clears them
    /// when the flag is zero. The change is also logged to analytics.
    /// </summary>
    public void setScheduledNotifications(uint flag)
    {
        Main.instance.flurry.logEvent(GrFlurry.eEvent.OptionPushNotification, flag.ToString());
        mPlayerData.setUint(PublicPlayerData.eUint.ScheduledNotifications, flag);
    }

    public bool getScheduleNotifications
    {
        get
        {
            return (mPlayerData.getUint(PublicPlayerData.eUint.ScheduledNotifications) != 0);
        }
    }

    public void setHardCurrency(uint amount)
    {
        mPlayerData.setUint(PublicPlayerData.eUint.HardCurrency, amount);
    }

    public void setSoftCurrency(uint amount)
    {
        mPlayerData.setUint(PublicPlayerData.eUint.SoftCurrency, amount);
    }

    public uint hardCurrency
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.HardCurrency);
        }
    }

    public uint softCurrency
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.SoftCurrency);
        }
    }

    public uint hardCurrencySpent
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.HardCurrencySpent);
        }
    }

    public uint softCurrencySpent
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.SoftCurrencySpent);
        }
    }

    public uint totalXp
    {
        get
        {
            return mXpManager.totalXp;
        }
    }

    /// <summary>
    /// On an unsecure device with GWallet available, the amount goes to GWallet and the local
    /// balance is untouched; a failed call is only logged. Otherwise the local balance is
    /// increased.
    /// </summary>
    public void addHardCurrency(uint amount,string description,string activityType)
    {
        if (Main.instance.getDeviceStatus() == DeviceStatus.UNSECURE_DEVICE  &&  Main.instance.IsGWalletAvailable())
        {
            int currentBalance = 0;
            eGWalletCompletionStatus res = GWallet.AddCurrency(amount, description, activityType, ref currentBalance);
            
            if (res != eGWalletCompletionStatus.SUCCESS)
            {
                Debug.Log("GWALLET ERROR!, adding currency failed with result " + res);
            }

            GrDebug.log("GWALLET return balance is " + currentBalance + " after adding currency");
        }
        else
        {
            mPlayerData.addToUint(PublicPlayerData.eUint.HardCurrency, amount);
        }
    }
    
	public void addSoftCurrency(uint amount)
    {
        mPlayerData.addToUint(PublicPlayerData.eUint.SoftCurrency, amount);
    }

    public void addXp(uint amount)
    {
        mXpManager.addXp(amount);
    }

    public uint faceBookOptionProvided
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.FaceBookOptionProvided);
        }
    }

    public uint knifeConsumablesProvided
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.KnifeConsumablesProvided);
        }
    }

    public void setKnifeOption(uint option)
    {
        mPlayerData.setUint(PublicPlayerData.eUint.KnifeConsumablesProvided, option);
    }

    public void setFaceBookOption(uint option)
    {
        mPlayerData.setUint(PublicPlayerData.eUint.FaceBookOptionProvided, option);
    }

    public uint faceBookActive
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.FaceBookActive);
        }
    }

    public void setFaceBookActive(uint option)
    {
        mPlayerData.setUint(PublicPlayerData.eUint.FaceBookActive, option);
    }

    public uint twitterOptionProvided
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.TwitterOptionProvided);
        }
    }

    public void setTwitterOption(uint option)
    {
        mPlayerData.setUint(PublicPlayerData.eUint.TwitterOptionProvided, option);
    }

    public uint twitterActive
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.TwitterActive);
        }
    }

    public void setTwitterActive(uint option)
    {
        mPlayerData.setUint(PublicPlayerData.eUint.TwitterActive, option);
    }

    public InventoryManager inventoryManager
    {
        get
        {
            return mInventoryManager;
        }
    }

    public uint totalKills
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.TotalKills);
        }
    }

    public uint totalHits
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.TotalHits);
        }
    }
    
    public uint totalShots
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.TotalShots);
        }
    }

    public uint totalMisses
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.TotalMisses);
        }
    }
    
    public uint totalHunts
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.TotalHunts);
        }
    }

    /// <summary>
    /// Hits per shot scaled by 1,000,000, computed in 64 bits so the multiplication cannot
    /// overflow: 3 hits from 4 shots gives 750000. Zero shots returns 0 instead of dividing by
    /// zero.
    /// </summary>
    public uint accuracyScore
    {
        get
        {
            uint accuracy = totalShots;

            if (accuracy == 0)
                return 0;

            return (uint)(((ulong)totalHits * 1000000UL) / accuracy);
        }
    }
    
    /// <summary>
    /// Whole-number percentage of shots that were not misses, truncated: 20 shots with 5 misses
    /// gives 100*15/20 = 75. Zero shots returns 0.
    /// </summary>
    public uint accuracyPercentage
    {
        get
        {
            uint accuracy = totalShots;

            if (accuracy == 0)
                return 0;

            return (uint)(100 * (accuracy - totalMisses) / accuracy);
        }
    }

    public GrInGameMission currentMission
    {
        get
        {
            return mCurrentMission;
        }
        // Setting null clears the current mission but leaves mostRecentMission as it was.
        set
        {
            mCurrentMission = value;

            if (mCurrentMission != null)
            {
                mMostRecentMission = mCurrentMission.mission;
            }
        }
    }

    public GrMission mostRecentMission
    {
        get
        {
            return mMostRecentMission;
        }
    }

    

    public string skeletonType
    {
        get
        {
            return mPlayerData.getStr(PublicPlayerData.eStr.SkeletonType);
        }
        set
        {
            mPlayerData.setStr(PublicPlayerData.eStr.SkeletonType, value);
        }
    }

    public string skinType
    {
        get
        {
            return mPlayerData.getStr(PublicPlayerData.eStr.SkinType);
        }
        set
        {
            mPlayerData.setStr(PublicPlayerData.eStr.SkinType, value);
        }
    }

    public DailyBonusManager dailyBonusManager
    {
        get
        {
            return mDailyBonusManager;
        }
    }

    public XpManager xpManager
    {
        get
        {
            return mXpManager;
        }
    }
    public EnergyManager energyManager
    {
        get
        {
            return mEnergyManager;
        }
    }

    public GrMissionManager missionManager
    {
        get
        {
            return mMissionManager;
        }
    }

    public TrophyData trophyData
    {
        get
        {
            return mTrophyData;
        }
    }

    public TutorialProfileData tutorialData
    {
        get
        {
            return mTutorialProfileData;
        }
    }

    public PlayerAttributesCollector attributes
    {
        get
        {
            return mAttributes;
        }
    }

    /// <summary>
    /// Zero is a no-op and skips the save. Otherwise the amount moves from the balance to the spent
    /// total and the profile is saved at once when active.
    /// </summary>
    public void consumeSoftCurrency(uint amount)
    {
        if (amount == 0)
        {
            return;
        }

        mPlayerData.subtractFromUint(PublicPlayerData.eUint.SoftCurrency, amount);
        mPlayerData.addToUint(PublicPlayerData.eUint.SoftCurrencySpent, amount);

        if (mIsActive)
        {
            save();
        }
    }

    public void consumeHardCurrency(uint amount)
    {
        if (amount == 0)
        {
            return;
        }

        mPlayerData.subtractFromUint(PublicPlayerData.eUint.HardCurrency, amount);
        mPlayerData.addToUint(PublicPlayerData.eUint.HardCurrencySpent, amount);

        if (mIsActive)
        {
            save();
        }
    }

    /// <summary>
    /// Like the overload above, but on an unsecure device with GWallet available the amount is
    /// taken from GWallet instead of the local balance; a failed GWallet call is only logged. The
    /// spent total is increased locally on both paths.
    /// </summary>
    public void consumeHardCurrency(uint amount, string description, string activityType)
    {
        if (amount == 0)
        {
            return;
        }

        if (Main.instance.getDeviceStatus() == DeviceStatus.UNSECURE_DEVICE &&
            Main.instance.IsGWalletAvailable())
        {
            int currentBalance = 0;
            
            eGWalletCompletionStatus res = GWallet.SubtractCurrency(amount, description, activityType, ref currentBalance);

            if (res != eGWalletCompletionStatus.SUCCESS)
            {
                Debug.Log("GWALLET ERROR!, subtracting currency failed with result " + res);
            }
        }
        else
        {
            mPlayerData.subtractFromUint(PublicPlayerData.eUint.HardCurrency, amount);
        }

        mPlayerData.addToUint(PublicPlayerData.eUint.HardCurrencySpent, amount);

        if (mIsActive)
        {
            save();
        }
    }

    public DateTime savedTime
    {
        get
        {
            return mSavedTime;
        }
    }

    public DateTime visitedStoreTime
    {
        get 
        { 
            return mVisitedStore;
        }
        set
        {
            mVisitedStore = value;
        }
    }

    /// <summary>
    /// Saving here also stamps mSavedTime, which onApplicationEnterForeground measures from.
    /// </summary>
    public void onApplicationEnterBackground()
    {
        save();
    }

    public void onApplicationEnterForeground()
    {
        // Elapsed time since the last save becomes energy: backgrounded at 10:00 and resumed at
        // 10:30 passes 1800 seconds to the energy manager.
        TimeSpan timeSpan = new TimeSpan(DateTime.Now.Ticks - mSavedTime.Ticks);

        mEnergyManager.addEnergyFromElapsedTime(timeSpan.TotalSeconds);
    }

    /// <summary>
    /// Only non-tutorial hunts count. The streak grows in one direction and restarts when the
    /// result flips: a streak of 3 followed by a failure resets to 0 then becomes -1; from 0 a
    /// success gives 1, since Sign(0) differs from both results.
    /// </summary>
    public void onMissionFinished(GrInGameMission mission, MainGame.eEndState endState)
    {
        if (mission != null && 
            GrMissionManager.isHunt(mission.missionType) && 
            !mission.mission.rule.isTutorial)
        {
            int myresult = endState == MainGame.eEndState.Success ? 1 : -1;

            if (Math.Sign(mMissionSuccessStreak) != Math.Sign(myresult))
            {
                mMissionSuccessStreak = 0;
            }

            mMissionSuccessStreak += myresult;
            // The rare hunt at index 0 has its roll unlocked after every counted hunt. If that
            // rare hunt was the one played and the setting for its outcome is true, its roll
            // chance resets; in every other case, including any other hunt, the default chance is
            // added.
            GrMission mission1 = missionManager.getRareHunt(0);

            if (mission1 != null)
            {
                mission1.unlockRoll();

                bool rareHuntWasPlayed = (mission1 == mission.mission);

                GrSettingsBool settings = null;

                if (rareHuntWasPlayed && endState == MainGame.eEndState.Success)
                {
                    settings = Main.instance.settings.getBool("rare_hunt_roll_reset_on_success");
                }
                else if(rareHuntWasPlayed && endState != MainGame.eEndState.Success)
                {
                    settings = Main.instance.settings.getBool("rare_hunt_roll_reset_on_fail");
                }

                if (settings != null && settings.value == true)
                {
                    mission1.resetRollChance();
                }
                else
                {
                    mission1.addRollChanceDefault();
                }
            }
        }
    }

    public uint getPlayerDataUint(PublicPlayerData.eUint id)
    {
        return mPlayerData.getUint(id);
    }

    /// <summary>
    /// Returns false when no daily bonus manager exists.
    /// </summary>
    public bool isDailyBonusPopup()
    {
        if (mDailyBonusManager != null)
        {
            return mDailyBonusManager.isDailyBonusPopup();
        }

        return false;
    }

    public void dismissDailyBonusPopup()
    {
        mDailyBonusManager.dismissDailyBonusPopup();
    }


    /// <summary>
    /// Fills every manager from a profile document. Returns false only when profile/version is
    /// missing or cannot be parsed; missing optional elements fall back to defaults such as the
    /// current time or a zero streak.
    /// </summary>
    private bool loadProfile(XmlDocument xmlDoc, out GrVersion version)
    {
        version = new GrVersion();

        XmlNode xmlVersion = xmlDoc["profile"]["version"];

        if (xmlVersion == null)
        {
            return false;
        }

        if (!version.setFromString(xmlVersion.InnerText))
        {
            return false;
        }

        addMessage(String.Format("Loaded Version:  {0}.{1}.{2}", version.major, version.minor, version.micro));
        addMessage(String.Format("Current Version: {0}.{1}.{2}", PlayerProfile.kVersionMajor, PlayerProfile.kVersionMinor, PlayerProfile.kVersionMicro));

        // Defaulting to now means a profile without date_ticks grants no offline energy.
        this.mSavedTime = System.DateTime.Now;

        XmlNode xmlDate = xmlDoc["profile"]["date_ticks"];

        long ticks;

        if (xmlDate != null && Int64.TryParse(xmlDate.InnerText, out ticks) == true)
        {
            this.mSavedTime = new System.DateTime(ticks);
        }

        mVisitedStore = DateTime.Now;

        XmlNode xmlVisitedstore = xmlDoc["profile"]["visit_store_ticks"];

        if (xmlVisitedstore != null && Int64.TryParse(xmlVisitedstore.InnerText, out ticks) == true)
        {
            mVisitedStore = new DateTime(ticks);
        }

        // Player data must be loaded before the daily-bonus, notification, XP and energy steps
        // below, which all read from it.
        mPlayerData.loadFromXml(xmlDoc);

        mPlayerStatistics.loadPlayerStatistics(xmlDoc);

        if (mPlayerData.getUint(PublicPlayerData.eUint.DailyBonusDay) != 0)
        {
            XmlNode xmlDailyBonusTime = xmlDoc["profile"]["dailybonus_ticks"];

            if (xmlDailyBonusTime != null && Int64.TryParse(xmlDailyBonusTime.InnerText, out ticks) == true)
            {
                mDailyBonusManager.initialTime = new System.DateTime(ticks);
            }
        }

        if (mPlayerData.getUint(PublicPlayerData.eUint.ScheduledNotifications) == 0)
        {
            GrPlatform.clearAllNotifications();
        }

        mXpManager.setTotalXp(mPlayerData.getUint(PublicPlayerData.eUint.Xp));

        // Energy is restored to the saved value and then topped up for the time since the save.
        TimeSpan timeSpan = new TimeSpan(DateTime.Now.Ticks - mSavedTime.Ticks);

        mEnergyManager.init(mPlayerData.getUint(PublicPlayerData.eUint.Energy));
        mEnergyManager.addEnergyFromElapsedTime(timeSpan.TotalSeconds);

        mInventoryManager.loadFromXml(xmlDoc);

        // The mission list is rebuilt only after the saved mission data is in place.
        mMissionManager.loadFromXml(xmlDoc);
        mMissionManager.updateMissionList();

        if (GrSingleton<GrPushNotificationManager>.exists())
        {
            GrSingleton<GrPushNotificationManager>.instance.loadFromPlayerprofile(xmlDoc);
        }

        mTrophyData.loadFromXml(xmlDoc);

        mTutorialProfileData.loadFromXml(xmlDoc);

        XmlNode xmlMusic = xmlDoc["profile"]["music"];
        if (xmlMusic != null)
        {
            GrSingleton<GrAudioManager>.instance.MusicVolume = float.Parse(xmlMusic.InnerXml);
        }

        XmlNode xmlSfx = xmlDoc["profile"]["sfx"];
        if (xmlSfx != null)
        {
            GrSingleton<GrAudioManager>.instance.SFXVolume = float.Parse(xmlSfx.InnerXml);
        }

        // Falls back to DEP_load when the packs element cannot be loaded.
        if (!mStorePackData.loadSaveData(xmlDoc["profile"]["packs"]))
            mStorePackData.DEP_load();

        // Ensures these two items exist, adding one of each when a loaded or default profile lacks
        // them.
        InventoryItem itemIRedUpgrade1 = mInventoryManager.getItem("ITEM_IRED_UPGRADE_1");
        if (itemIRedUpgrade1 == null)
        {
            mInventoryManager.addItem("ITEM_IRED_UPGRADE_1", InventoryItem.eType.IRed, 1);
        }

        InventoryItem itemHatNone = mInventoryManager.getItem("ITEM_HAT_NONE");
        if (itemHatNone == null)
        {
            mInventoryManager.addItem("ITEM_HAT_NONE", InventoryItem.eType.Hat, 1);
        }

        // A missing mission_streak element yields 0.
        mMissionSuccessStreak = GrXml.getInt(xmlDoc["profile"], "mission_streak", 0);

        GrSingleton<Leaderboards>.instance.loadFromXml(xmlDoc);

        addMessage(String.Format("Loaded profile: {0:00}:{1:00} {2:00}/{3:00}/{4}.",
            mSavedTime.Hour, mSavedTime.Minute,
            mSavedTime.Day, mSavedTime.Month, mSavedTime.Year));

        return true;
    }

    /// <summary>
    /// Asynchronous: state changes only when onDefaultProfileLoaded runs.
    /// </summary>
    private void startLoadingDefaultProfile()
    {
        BundleManager bundleManager = BundleManager.instance;

        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore, HuntUtils.getConfigPath("DefaultPlayerProfile.xml"), new BundleManager.LoadCallback(this.onDefaultProfileLoaded));
    }

    /// <summary>
    /// Parses the bundled default XML and applies it through loadProfile; the mSetFinished
    /// preference is set to -1 even when parsing yields no document.
    /// </summary>
    private void onDefaultProfileLoaded(object assetData, string assetPath)
    {
        TextAsset textAsset = assetData as TextAsset;

        GrXmlReader reader = new GrXmlReader(textAsset, assetPath);

        XmlDocument xmlDoc = reader.getDoc();

        if (xmlDoc != null)
        {
            GrVersion version;

            loadProfile(xmlDoc, out version);
        }

        PlayerPrefs.SetInt("mSetFinished", -1);
    }

    private void addNotActiveMessage()
    {
        addMessage("Not active.");
    }

    private void addMessage(string text)
    {
        GrConsole console = GrSingleton<GrConsole>.getInstance();

        console.addMessage(GrConsole.eType.Network, "Player Profile: " + text);
    }

    /// <summary>
    /// Each level change is logged with both balances. From APPIRATER_MIN_PLAYER_LEVEL upward each
    /// level adds a significant rate event; reaching level 5 raises mRateApp.
    /// </summary>
    private void onPlayerLevelChanged(uint level)
    {
        Main.instance.flurry.logEvent(GrFlurry.eEvent.LevelUp, level.ToString(), (int)softCurrency, (int)hardCurrency);
        
        GrSettingsInt settings = Main.instance.settings.getInt("APPIRATER_MIN_PLAYER_LEVEL");
        if (settings != null && level >= settings.value)
        {
            addMessage("Adding a significant app rate event.");
            Main.instance.appirater.addSignificantEvent();
        }

        if (level == 5)
            mRateApp = true;
    }

    /// <summary>
    /// Decoding happens after the MemoryStream is created, which still works because that stream
    /// reads the same array it wraps rather than a copy.
    /// </summary>
    private bool loadFromBuffer(byte[] buffer, bool loadOldFile, out GrVersion version)
    {
        version = new GrVersion();

		if (!mIsActive)
        {
			addNotActiveMessage();
			return false;
		}

        if (buffer == null)
            return false;

        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver the parser fetches no external DTDs or entities.
        xmlDoc.XmlResolver = null;

        MemoryStream stream = new MemoryStream(buffer, 0, buffer.Length);

        if (!loadOldFile)
            GrSwizzle.decode(buffer, buffer.Length);

        // Malformed XML is logged and returns false; when reached from load this leads to the
        // default profile.
        try
        {
            xmlDoc.Load(stream);
        }
        catch (XmlException e)
        {
            GrDebug.log(String.Format("Caught exception {0}.", e.ToString()));

            return false;
        }

        return loadProfile(xmlDoc, out version);
    }

    public float TotalDistCovered
	{
		get{return mTotalDistCovered;}
		set{mTotalDistCovered=value;}
	}


	public bool isPreviousMissionFailed
	{
		get{return mIsPreviousMissionFailed;}
		set{mIsPreviousMissionFailed=value;}
	}
    
    public PlayerStatistics playerStatistics
    {
        get
        {
            return mPlayerStatistics;
        }
    }

    public int missionStreak
    {
        get
        {
            return mMissionSuccessStreak;
        }
    }

    public StorePackProfileDataCollection packData
    {
        get { return mStorePackData; }
    }

    /// <summary>
    /// Describes the format saveToBuffer writes, not the version of a loaded file.
    /// </summary>
    public GrVersion saveVersion
    {
        get
        {
            return new GrVersion(PlayerProfile.kVersionMajor, PlayerProfile.kVersionMinor, PlayerProfile.kVersionMicro);
        }
    }
	
    /// <summary>
    /// Current profile location; load also looks under the older app root with the same name.
    /// </summary>
    private static string profilePath
    {
        get
        {
            return GrOutputFile.getAppRoot() + kFileName;
        }
    }
}
