// Tests of the player's progression: energy, results, level up, daily bonus, options, notifications,
// save and load, localization, and the console's currency, XP, energy, profile and settings commands.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;
using Xunit;

[Collection("game")]
public class ProgressionTests
{
    readonly Game game;

    public ProgressionTests(Game game)
    {
        this.game = game;
    }

    /// <summary>
    /// Both shortcuts read Game.profile each time, so after a boot they point at the new profile's
    /// managers.
    /// </summary>
    static EnergyManager energy { get { return Game.profile.energyManager; } }
    static XpManager xp { get { return Game.profile.xpManager; } }

    // The prefab's blank stand-in gets a named child, as the prefab would have.
    static GameObject addPart(string prefab, string name)
    {
        GameObject part = new GameObject(name);
        part.transform.parent = ((GameObject)Resources.Load(prefab, typeof(UnityEngine.Object))).transform;
        return part;
    }

    // A new boot here is in the same process, unlike the device's: the old game is kept reachable, as some
    // of the game's finalizers look up the running game's profile (Main.instance.playerProfile), missing
    // while the new one boots; and Main's static "plugins initialized" flag starts over, as in a new
    // process, or the new Main would skip creating GameCenter, Facebook and PlayHaven. What the old game left
    // unreachable (a game mode whose constructor stopped on blank prefabs) is finalized while its profile is there.
    static readonly System.Collections.Generic.List<object> sOldGames = new System.Collections.Generic.List<object>();
    void boot(string path, string firstScene = "FE_Lodge")
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();
        // The list is static and never cleared, so every replaced game stays in memory for the
        // whole run.
        sOldGames.Add(Main.instance);
        sOldGames.Add(GrSingleton<GrFaceBookStatusMessages>.instance);
        sOldGames.Add(GrSingleton<GrChallengeGroupManager>.instance);
        typeof(Main).GetField("sPluginsInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        game.boot(path, firstScene);
    }

    /// <summary>
    /// Single throws when there is no auto.bin or more than one under the data folder, rather than
    /// reading the wrong file.
    /// </summary>
    string autoBin { get { return Directory.GetFiles(game.DataPath, "auto.bin", SearchOption.AllDirectories).Single(); } }

    // Job 3: energy refills with the time since the profile was saved (the load adds what the time gave).
    [Fact]
    public void EnergyRefillsWithTheTimeSinceTheProfileWasSaved()
    {
        // The refill is counted from zero.
        game.type("noenergy");
        game.type("prsave");
        long hourAgo = DateTime.Now.AddHours(-1).Ticks;
        // The whole digit run is replaced, so the saved time becomes exactly an hour ago in local
        // ticks.
        File.WriteAllText(autoBin, Regex.Replace(File.ReadAllText(autoBin), "<date_ticks>\\d+</date_ticks>", "<date_ticks>" + hourAgo + "</date_ticks>"));
        game.type("prload");
        GrSettings settings = Main.instance.settings;
        // The division is integer and comes first. For example, an interval of 300 with 2 per
        // interval gives 3600 / 300 * 2 = 24.
        int refill = 3600 / settings.getInt("EnergyTimeInterval").value * settings.getInt("EnergyPerInterval").value;
        // A refill of zero, or one that reaches capacity, would let the equality below pass
        // without showing the time's effect.
        Assert.InRange(refill, 1, (int)energy.capacity - 1);
        Assert.Equal((uint)refill, energy.energy);
    }

    // Energy rules: no more can be consumed than there is, and a full tank refuses the bank's refill.
    [Fact]
    public void EnergyTooLowIsNotConsumedAndFullEnergyRefusesTheBankRefill()
    {
        game.type("noenergy");
        game.type("addenergy 3");
        // 5 is more than the 3 there, so nothing is taken.
        game.type("consumeenergy 5");
        Assert.Equal(3u, energy.energy);

        game.type("fullenergy");
        uint gold = Game.profile.hardCurrency;
        game.fire(GrGuiController.eCallback.BuyBank, "BANK_ENERGY_REFILL");
        // This clears the refusal popup so it does not block later tests.
        Main.instance.purchaseManager.dismissPopup();
        Assert.Equal(gold, Game.profile.hardCurrency);
        Assert.Equal(energy.capacity, energy.energy);
    }

    // Energy spent after a long time full refills only with the time since it was spent.
    [Fact]
    public void EnergySpentAfterALongTimeFullIsNotRefilledAtOnce()
    {
        game.type("fullenergy");
        // Moving the manager's clock back an hour stands for a long time spent full.
        typeof(EnergyManager).GetField("mCurrentTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(energy, DateTime.Now.AddHours(-1));
        game.frames(1);
        game.type("consumeenergy 5");
        game.frames(2);
        // Only the 5 spent are missing. The hour full did not count toward a refill.
        Assert.Equal(energy.capacity - 5, energy.energy);
    }

    // Job 10: a completed mission pays its XP, cash and gold (a failed hunt's part: HuntTests).
    [Fact]
    public void CompletedMissionPaysItsXpCashAndGold()
    {
        GrMission mission = Game.profile.missionManager.gerCurrentFreeHuntList().getAllMissions()[0];
        GrMissionReward reward = mission.getMissionReward();
        uint rewardCash = reward.CashReward, rewardGold = reward.GoldReward, rewardXp = reward.XPReward;
        uint cash = Game.profile.softCurrency, gold = Game.profile.hardCurrency, totalXp = Game.profile.totalXp;
        mission.setCompleted();
        Assert.Equal(cash + rewardCash, Game.profile.softCurrency);
        Assert.Equal(gold + rewardGold, Game.profile.hardCurrency);
        Assert.Equal(totalXp + rewardXp, xp.totalXp);
        // All three rewards are positive, else the sums above would prove nothing.
        Assert.True(rewardCash > 0 && rewardGold > 0 && rewardXp > 0);
    }

    // Job 11: XP past the level's total raises the level, which refills energy to the new, larger
    // capacity, replaces finished hunts with the new level's missions and flags the level-up reward.
    [Fact]
    public void LevelUpRefillsEnergyRenewsMissionsAndFlagsTheReward()
    {
        GrMissionList hunts = Game.profile.missionManager.getCurrentMissionList();
        GrMission finished = hunts.getAllMissions()[0];
        finished.setCompleted();
        // Energy is emptied so that the refill to the new capacity shows.
        game.type("noenergy");
        uint level = xp.currentLevel, capacity = energy.capacity;

        // The missing XP is added exactly. For example, a total of 100 with 40 gained adds 60.
        game.type("addxp " + (xp.levelXpTotal - xp.currentLevelXp));

        Assert.Equal(level + 1, xp.currentLevel);
        Assert.True(energy.capacity > capacity);
        Assert.Equal(energy.capacity, energy.energy);
        Assert.DoesNotContain(finished, hunts.getAllMissions());
        Assert.NotEmpty(hunts.getAllMissions());
        Assert.True(GrSingleton<GrChallengeGroupManager>.instance.PlayerLevelChanged);
        Assert.True(GrSingleton<GrLevelUpReward>.instance.getHardCurrencyReward() > 0);
    }

    // Job 18: the daily bonus pays once a day, the next day's bonus on consecutive days, and restarts
    // after a gap. The popup's prefab is not shipped: its named parts are put on the stand-in's blank.
    [Fact]
    public void DailyBonusPaysOncePerDayGrowsOnConsecutiveDaysAndRestartsAfterAGap()
    {
        foreach (string part in new[] { "RewardCursor", "Reward1", "Reward2", "Reward3", "Reward4", "Reward5" })
            addPart("Core/Prefabs/PopupDailyBonus", part);
        for (int day = 1; day <= 5; day++)
            foreach (string part in new[] { "Count", "DayLable", "DayNum" })
                addPart("Core/Prefabs/DailyBonusReward" + day, part).AddComponent<SpriteText>();
        PlayerProfile profile = Game.profile;
        DailyBonusManager bonus = profile.dailyBonusManager;
        // Day 0 makes the first check day 1.
        profile.setDailyBonusDay(0);
        uint cash = profile.softCurrency;

        bonus.checkForBonus();
        Assert.Equal(1u, profile.dailyBonusDay);
        // Day 1 pays 100.
        Assert.Equal(cash + 100, profile.softCurrency);

        // A second check on the same day pays nothing.
        bonus.checkForBonus();
        Assert.Equal(cash + 100, profile.softCurrency);

        // Moving the start back one day makes the next check a consecutive day.
        bonus.initialTime = DateTime.Now.AddDays(-1);
        bonus.checkForBonus();
        Assert.Equal(2u, profile.dailyBonusDay);
        // Day 2 pays 200, so 100 + 200 = 300.
        Assert.Equal(cash + 300, profile.softCurrency);

        // A three-day gap restarts at day 1, which pays 100, so the total is 400.
        bonus.initialTime = DateTime.Now.AddDays(-3);
        bonus.checkForBonus();
        Assert.Equal(1u, profile.dailyBonusDay);
        Assert.Equal(cash + 400, profile.softCurrency);

        // closed as the lodge's back key does: the bonus popup, then the Facebook question it leads to
        for (int i = 0; i < 3 && profile.isDailyBonusPopup(); i++)
            profile.dismissDailyBonusPopup();
        Assert.False(profile.isDailyBonusPopup());

        // the next day's popup answered through its button frees the lodge
        uint facebookOption = profile.faceBookOptionProvided;
        profile.setFaceBookOption(1);
        bonus.initialTime = DateTime.Now.AddDays(-1);
        bonus.checkForBonus();
        object popup = typeof(DailyBonusManager).GetField("mDailyBonusPopup", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bonus);
        typeof(PopupBase).GetMethod("guiCallback", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(popup, new object[] { new PopupResponse(true) });
        // The player's own Facebook option is put back.
        profile.setFaceBookOption(facebookOption);
        Assert.False(Main.instance.isPopupBusy());
    }

    // Job 24: the options screen's toggles switch music, sound effects and notifications; OK saves them.
    [Fact]
    public void OptionsTogglesChangeMusicSfxNotificationsAndOkSavesThem()
    {
        GameObject root = new GameObject("Options");
        // Controls are children of root, so destroying root removes them all.
        T control<T>(string name) where T : Component
        {
            GameObject child = new GameObject(name);
            child.transform.parent = root.transform;
            return child.AddComponent<T>();
        }
        Option_Menu menu = root.AddComponent<Option_Menu>();
        menu.musicToggle = control<UIStateToggleBtn>("Music");
        menu.sfxToggle = control<UIStateToggleBtn>("Sfx");
        menu.notification = control<UIStateToggleBtn>("Notification");
        menu.okButton = control<UIButton>("Ok");
        // One frame lets the menu's Start run with its controls already set.
        game.frames(1);
        GrAudioManager audio = GrSingleton<GrAudioManager>.instance;
        float music = audio.MusicVolume, sfx = audio.SFXVolume;
        bool notifications = Game.profile.getScheduleNotifications;

        menu.musicToggle.Tap();
        menu.sfxToggle.Tap();
        menu.notification.Tap();
        menu.okButton.Tap();

        // A tap moves a volume to the other end, so 1 - v is the new value, for example 0 to 1.
        Assert.Equal(1 - music, audio.MusicVolume);
        Assert.Equal(1 - sfx, audio.SFXVolume);
        Assert.NotEqual(notifications, Game.profile.getScheduleNotifications);
        XmlDocument saved = new XmlDocument();
        saved.Load(autoBin);
        Assert.Equal((1 - music).ToString(), saved["profile"]["music"].InnerText);
        Assert.Equal((1 - sfx).ToString(), saved["profile"]["sfx"].InnerText);

        // The second round restores music, sound and notifications and saves them again for later
        // tests.
        menu.musicToggle.Tap();
        menu.sfxToggle.Tap();
        menu.notification.Tap();
        menu.okButton.Tap();
        UnityEngine.Object.Destroy(root);
    }

    // Job 25: saving schedules the energy-full and daily-bonus notifications only when they are on.
    [Fact]
    public void SaveSchedulesLocalNotificationsOnlyWhenTheyAreOn()
    {
        PlayerProfile profile = Game.profile;
        bool was = profile.getScheduleNotifications;
        // Energy is emptied so an energy-full notification has something to wait for.
        game.type("noenergy");
        if (profile.dailyBonusDay == 0)
            profile.setDailyBonusDay(1);
        // A bonus day and a fresh start time give the daily bonus a notification to schedule.
        profile.dailyBonusManager.initialTime = DateTime.Now;

        profile.setScheduledNotifications(1);
        string on = game.type("prsave");
        profile.setScheduledNotifications(0);
        string off = game.type("prsave");
        // The player's own setting is put back.
        profile.setScheduledNotifications(was ? 1u : 0u);

        Assert.Contains("Energy: Notification scheduled for", on);
        Assert.Contains("DailyBonus: Daily Bonus Notification scheduled for", on);
        // Exactly two are scheduled: energy and daily bonus.
        Assert.Equal(2, Regex.Matches(on, "ANotificationManager: in \\d+s").Count);
        Assert.DoesNotContain("ANotificationManager: in ", off);
    }

    // Job 25: a pushed instant reward is paid at once; a pushed mission reward with the next completed mission.
    [Fact]
    public void PushedRewardsArePaidInstantlyOrWithTheNextCompletedMission()
    {
        PlayerProfile profile = Game.profile;
        GrPushNotificationManager pushes = GrSingleton<GrPushNotificationManager>.instance;
        uint cash = profile.softCurrency, totalXp = profile.totalXp, en = energy.energy;
        pushes.parseObjects(pushed("instant_reward", 7, 50, 2));
        game.frames(2);
        Assert.Equal(cash + 50, profile.softCurrency);
        Assert.Equal(totalXp + 7, profile.totalXp);
        Assert.Equal(en + 2, energy.energy);
        // An instant reward is paid and not kept.
        Assert.Null(pushes.getFirstNotification());

        pushes.parseObjects(pushed("mission_reward", 0, 40, 0));
        game.frames(2);
        GrMission mission = profile.missionManager.gerCurrentFreeHuntList().getAllMissions()[0];
        // The expected cash is the mission's own reward; the pushed 40 is added on top.
        cash = profile.softCurrency + mission.getMissionReward().CashReward;
        mission.setCompleted();
        Assert.Equal(cash + 40, profile.softCurrency);
        Assert.Null(pushes.getFirstNotification());
    }

    // A pushed message is kept in the profile as it was sent, markup characters and all.
    [Fact]
    public void PushedMessageWithMarkupCharactersIsSavedAndLoadedAsSent()
    {
        GrPushNotificationManager pushes = GrSingleton<GrPushNotificationManager>.instance;
        var stack = (System.Collections.IList)typeof(GrPushNotificationManager).GetField("mNotificationStack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pushes);
        XmlDocument doc = new XmlDocument();
        // &amp; and &lt; are escaped XML, so the message text is "Deer & elk < 50% off".
        doc.LoadXml("<notification_list><notification><type>message</type><message>Deer &amp; elk &lt; 50% off</message></notification></notification_list>");
        try
        {
            pushes.parseObjects(doc.DocumentElement);
            XmlNode saved = pushes.saveToPlayer(new XmlDocument());
            // Clearing leaves the reloaded entry as the only one. The finally clears it again for
            // later tests.
            stack.Clear();
            pushes.parseObjects(saved);
            Assert.Equal("Deer & elk < 50% off", pushes.getFirstNotification().data.mNotificationMsg);
        }
        finally
        {
            stack.Clear();
        }
    }

    // A push notification's data as the profile keeps it.
    static XmlNode pushed(string type, int xp, int cash, int energy)
    {
        XmlDocument doc = new XmlDocument();
        // Values are inserted unescaped, so type must not contain XML markup. Hard currency is
        // always 0.
        doc.LoadXml(string.Format("<notification_list><notification><type>{0}</type><xp>{1}</xp><softcurrency>{2}</softcurrency>" +
                                  "<hardcurrency>0</hardcurrency><energy>{3}</energy></notification></notification_list>", type, xp, cash, energy));
        return doc.DocumentElement;
    }

    // Job 26: the profile and the user settings saved are what a new boot on the same data folder loads.
    [Fact]
    public void SavedProfileAndSettingsAreLoadedOnANewBoot()
    {
        game.type("setcash 4321");
        game.type("setgold 77");
        game.type("addxp 30");
        game.type("noenergy");
        game.type("addenergy 3");
        game.type("setint hard_currency_popupvalue 31");
        uint totalXp = Game.profile.totalXp;
        // Settings are saved on their own, and prsave saves only the profile.
        Main.instance.settings.save();
        game.type("prsave");

        boot(game.DataPath);

        Assert.Equal(4321u, Game.profile.softCurrency);
        Assert.Equal(77u, Game.profile.hardCurrency);
        Assert.Equal(totalXp, Game.profile.totalXp);
        Assert.Equal(3u, energy.energy);
        Assert.Equal(31, Main.instance.settings.getInt("hard_currency_popupvalue").value);
        // The setting goes back to 20 and is saved, so the data folder does not keep 31 for later
        // boots.
        game.type("setint hard_currency_popupvalue 20");
        Main.instance.settings.save();
    }

    // On a device whose locale has a comma decimal, the game data's dot decimals and the numbers the game
    // saved itself (in the device's culture) both read back as they are.
    [Fact]
    public void DecimalsOfGameDataAndOfSavedMissionsReadRightOnACommaDecimalDevice()
    {
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // Clone gives a writable copy, because InvariantCulture itself is read-only.
        System.Globalization.CultureInfo commaDecimal = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
        commaDecimal.NumberFormat.NumberDecimalSeparator = ",";
        commaDecimal.NumberFormat.NumberGroupSeparator = ".";
        // Commas now mark decimals and dots mark groups.
        System.Globalization.CultureInfo.CurrentCulture = commaDecimal;
        try
        {
            XmlDocument data = new XmlDocument();
            data.LoadXml("<setting><default>0.05</default></setting>");
            // The game data's dot decimal must read as 0.05 whatever the device's culture.
            Assert.Equal(0.05f, GrXml.getFloat(data.DocumentElement, "default", -1f));
            GrMission mission = Game.profile.missionManager.getCurrentMissionList().getAllMissions()[0];
            XmlNode saved = mission.createXmlNode(new XmlDocument());
            // A value the game wrote in the current culture must read back unchanged.
            Assert.Equal(mission.animalDifficulty, GrXml.getFloat(saved, "animal_difficulty", -1f));
        }
        finally
        {
            // CurrentCulture is restored even when an assertion fails.
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    // A missing profile (fresh folder) and a damaged auto.bin both give the default profile.
    [Fact]
    public void MissingOrDamagedProfileFileLoadsTheDefaultProfile()
    {
        string path = Game.freshDataPath();
        int mark = game.Log.Count;
        boot(path);
        Assert.Contains(game.Log.Skip(mark), l => l.Contains("DefaultPlayerProfile.xml"));
        uint defaultCash = Game.profile.softCurrency;
        game.type("addcash 500");
        game.type("prsave");

        // These bytes are not a well-formed profile.
        File.WriteAllBytes(autoBin, new byte[] { 0x3c, 0xff, 0x00, 0x13, 0x8a, 0x3e, 0x3c, 0x2f });
        boot(path);

        // The 500 added before is gone.
        Assert.Equal(defaultCash, Game.profile.softCurrency);
    }

    // Job 1, a first launch: the default profile's current tutorial starts (its range in Tutorial mode) while the
    // player's `tutorials` setting is on.
    [Fact]
    public void FirstLaunchStartsTheDefaultProfilesTutorial()
    {
        try
        {
            boot(Game.freshDataPath(tutorials: true), "tutorial_range");
            Assert.Equal("tut_first_hunt", GrSingleton<GrTutorialManager>.instance.CurrentTutorial.TutorialData.TutorialName);
            Assert.Equal(Globals.EGameMode.Tutorial, Globals.sGameMode);
        }
        finally
        {
            // This boots a fresh folder without tutorials so later tests do not start in Tutorial
            // mode.
            boot(Game.freshDataPath());
        }
    }

    // Job 27: the texts shown are looked up in the language `loc` sets ("keys" shows the keys); an unknown
    // language is refused and a missing key is marked.
    [Fact]
    public void LocCommandSwitchesTheLanguageTextsAreShownIn()
    {
        game.type("loc keys");
        // These frames let the language change take effect before the lookup.
        game.frames(20);
        Assert.Equal("core:animal_wolf", GrUtils.getLocalizedString("core:animal_wolf"));

        game.type("loc English");
        game.frames(20);
        Assert.Equal("Wolf", GrUtils.getLocalizedString("core:animal_wolf"));

        game.type("loc Klingon");
        // An unknown language leaves English in place.
        Assert.Equal(SystemLanguage.English, GrSingleton<GrLocalizationManager>.instance.currentLanguage);
        Assert.Contains("NOT FOUND", GrUtils.getLocalizedString("core:no_such_key"));
    }

    // The top bar (the store's prefab, scene content: its figures' texts and bars) counts up to the new figures.
    [Fact]
    public void ConsoleCurrencyCommandsSetAndAddCashAndGoldThatTheTopBarShows()
    {
        GameObject root = new GameObject("TopBar");
        Store_TopBarGUI bar = root.AddComponent<Store_TopBarGUI>();
        // All figures share one text, and both bars share one progress bar. Only the counted
        // figures are checked.
        bar.coinField = bar.buckField = bar.energyField = bar.lvlField = bar.expField = root.AddComponent<SpriteText>();
        bar.energyBar = bar.expBar = root.AddComponent<UIProgressBar>();
        // Adding the component makes it the GUI's top bar.
        Assert.Same(bar, GrSingleton<GrGui>.instance.topBar);
        try
        {
            game.type("setcash 1234");
            game.type("addcash 66");
            game.type("setgold 40");
            game.type("addgold 2");
            // 1234 + 66 = 1300, and 40 + 2 = 42.
            Assert.Equal(1300u, Game.profile.softCurrency);
            Assert.Equal(42u, Game.profile.hardCurrency);
            Assert.Equal(1300, bar.playerCoins);
            Assert.Equal(42, bar.playerBucks);
        }
        finally
        {
            // This lets a later test start without this bar.
            GrSingleton<GrGui>.instance.destroyTopBar();
        }
    }

    [Fact]
    public void ConsoleLevelUpAndLevelDownCommands()
    {
        uint level = xp.currentLevel;
        game.type("levelup");
        Assert.Equal(level + 1, xp.currentLevel);
        game.type("leveldown");
        Assert.Equal(level, xp.currentLevel);
    }

    [Fact]
    public void ConsoleEnergyCommands()
    {
        game.type("fullenergy");
        Assert.Equal(energy.capacity, energy.energy);
        game.type("consumeenergy 3");
        Assert.Equal(energy.capacity - 3, energy.energy);
        game.type("noenergy");
        game.type("addenergy 2");
        Assert.Equal(2u, energy.energy);
        Assert.Contains("Energy: Energy:2 Capacity:" + energy.capacity, game.type("enprint"));
    }

    [Fact]
    public void ConsoleProfileCommandsSaveLoadResetAndPrint()
    {
        game.type("setcash 2468");
        game.type("prsave");
        Assert.Contains("<SoftCurrency>2468</SoftCurrency>", File.ReadAllText(autoBin));
        game.type("setcash 1");
        game.type("prload");
        Assert.Equal(2468u, Game.profile.softCurrency);

        game.type("prreset");
        // The reset needs a few frames to finish.
        game.frames(5);
        XmlDocument defaults = new XmlDocument();
        defaults.Load(Path.Combine(GameHost.findResources(), "Core/Config/Default/DefaultPlayerProfile.xml"));
        Assert.Equal(defaults["profile"]["data"]["uint"]["SoftCurrency"].InnerText, Game.profile.softCurrency.ToString());
        Assert.Contains("SoftCurrency", game.type("prprint public"));
        string clear = game.type("prclear stats");
        Assert.Contains("Executing: prclear stats.", clear);
        Assert.DoesNotContain("[Exception]", clear);
    }

    // Settings: the set commands change a setting the game reads (energy capacity is recalculated);
    // `settings` lists them.
    [Fact]
    public void ConsoleSettingsCommandsChangeWhatTheGameReads()
    {
        GrSettings settings = Main.instance.settings;
        int baseCapacity = settings.getInt("EnergyBaseCapacity").value;
        uint capacity = energy.capacity;
        // Capacity follows the base: 5 more base gives 5 more capacity.
        game.type("setint EnergyBaseCapacity " + (baseCapacity + 5));
        game.frames(1);
        Assert.Equal(capacity + 5, energy.capacity);
        game.type("setint EnergyBaseCapacity " + baseCapacity);
        game.frames(1);
        Assert.Equal(capacity, energy.capacity);

        game.type("setbool rare_hunt_roll_reset_on_fail true");
        Assert.True(settings.getBool("rare_hunt_roll_reset_on_fail").value);
        // Each setting is put back, to false and to 0.5.
        game.type("setbool rare_hunt_roll_reset_on_fail false");
        game.type("setfloat DailyBonusMultiplierInc 0.75");
        Assert.Equal(0.75f, settings.getFloat("DailyBonusMultiplierInc").value);
        game.type("setfloat DailyBonusMultiplierInc 0.5");
        Assert.Contains("EnergyBaseCapacity = " + baseCapacity, game.type("settings"));
    }

    // Missing and wrong arguments are reported by the console and change nothing.
    [Fact]
    public void ConsoleReportsMissingAndBadArguments()
    {
        int baseCapacity = Main.instance.settings.getInt("EnergyBaseCapacity").value;
        Assert.Contains("Error: Command 'setint' - Expected setint <name> <value>.", game.type("setint EnergyBaseCapacity"));
        Assert.Contains("Cannot convert EnergyBaseCapacity", game.type("setint EnergyBaseCapacity lots"));
        Assert.Contains("Cannot convert tutorials", game.type("setbool tutorials maybe"));
        Assert.Equal(baseCapacity, Main.instance.settings.getInt("EnergyBaseCapacity").value);
        uint cash = Game.profile.softCurrency;
        // A value that is not a number is reported with a FormatException, and the cash stays as
        // it was.
        Assert.Contains("FormatException", game.type("addcash lots"));
        Assert.Equal(cash, Game.profile.softCurrency);
    }
}
