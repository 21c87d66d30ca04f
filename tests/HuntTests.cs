/*
 * Drives hunts end to end through the shared game: hunts are started from the hunt list's script,
 * kills are counted into a mission, and the profile's currency, counters and saved files are
 * checked afterwards. Helpers build only the data a step reads. killedAnimal and finishedHunt give
 * uninitialized or plain objects their private fields through reflection, and startHunt and
 * notificationPrefab make bare GameObjects in place of screen and prefab content. Tests that start
 * a hunt, or set the profile's current mission, return to the lodge or clear the mission in a
 * finally block. The next test then starts with no hunt running.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Jobs 2, 4, 8, 12, 13, 19, 20 and the missions console: hunts chosen and started from the hunt list,
// kills counted into the mission and its rewards, time extension, stampede waves, rare hunts,
// challenges and merits.
[Collection("game")]
public class HuntTests
{
    /// <summary>
    /// Reflection flags for the private instance fields and methods that the helpers set or call.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    readonly Game game;

    public HuntTests(Game game)
    {
        this.game = game;
    }

    /// <summary>
    /// Looks up a mission of the current hunt list by its rule id. The result is null when no
    /// mission has that id, and the callers use it without a check.
    /// </summary>
    static GrMission mission(string id)
    {
        return Game.profile.missionManager.getCurrentMissionList().getAllMissions().Find(m => m.rule.id == id);
    }

    // The hunt list's Next button (Store_MainGUIO.enterHuntDelegate -> FrontEndViewHunt.startHunt) on a
    // mission of the list; the screen itself is scene content, so its script object stands alone.
    void startHunt(string id, GrMissionManager.eMissionType type = GrMissionManager.eMissionType.Hunt)
    {
        // Stampede missions sit in their own list, so the index written into the view below must
        // come from the list that matches the type. Otherwise mSelectedMissionIndex would point at
        // a different mission.
        GrMissionList list = type == GrMissionManager.eMissionType.Stampede ? Game.profile.missionManager.getStampedeList() : Game.profile.missionManager.getCurrentMissionList();
        FrontEndViewHunt view = new FrontEndViewHunt();
        Store_MainGUIO screen = new GameObject("StoreRoot").AddComponent<Store_MainGUIO>();
        UIButton next = new GameObject("Next").AddComponent<UIButton>();
        // The view reads its screen, mission type and mission index from private fields that the
        // hunt list would fill, so the fields are written directly before startHunt is invoked
        // with the Next button as its sender.
        typeof(FrontEndView).GetField("mFEIO", Private).SetValue(view, screen);
        typeof(FrontEndViewHunt).GetField("mSelectedMissionType", Private).SetValue(view, type);
        typeof(FrontEndViewHunt).GetField("mSelectedMissionIndex", Private).SetValue(view, list.getAllMissions().FindIndex(m => m.rule.id == id));
        typeof(FrontEndViewHunt).GetMethod("startHunt", Private).Invoke(view, new object[] { next });
        // Ten frames let the save and the scene load begin before the screen and button objects
        // are destroyed.
        game.frames(10);
        Object.Destroy(screen.gameObject);
        Object.Destroy(next.gameObject);
    }

    // Back in the lodge with no hunt running (the front end drops the finished hunt's mission).
    void backToLodge()
    {
        // Loads the lodge directly rather than through the console, then waits 60 frames for it.
        // Clearing currentMission afterwards means later tests do not see the finished hunt's
        // mission.
        Main.instance.loadScene("FE_Lodge");
        game.frames(60);
        Game.profile.currentMission = null;
    }

    // An animal as GrAnimal.hit leaves it after a precise kill (its model and animations are scene
    // content, so only its data is set).
    static GrAnimal killedAnimal(string name, bool precise = true)
    {
        // An object made without running its constructor, so no model or animation code runs. Only
        // mData, which comes from the factory's entry for the given name, and the precision-kill
        // flag are set. Anything else GrAnimal reads from its other fields would be default
        // values.
        GrAnimal animal = (GrAnimal)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(GrAnimal));
        typeof(GrAnimal).GetField("mData", Private).SetValue(animal, GrSingleton<GrAnimalFactory>.instance.getAnimalData(name));
        typeof(GrAnimal).GetField("mIsPrecisionKill", Private).SetValue(animal, precise);
        return animal;
    }

    // The running hunt's mission with all its targets killed (as GrAnimal.hit reports them).
    static GrInGameMission finishedHunt()
    {
        // Sets hunt_forest_deer as the running mission and reports one kill for every animal each
        // target asks for. For example, a target of 3 deer adds 3 kills, so the mission reads as
        // complete before any finish logic runs.
        GrMission hunt = mission("hunt_forest_deer");
        GrInGameMission inGame = new GrInGameMission(hunt);
        Game.profile.currentMission = inGame;
        foreach (GrMissionTarget target in hunt.getTargetAnimals())
            for (int i = 0; i < target.count; i++)
                inGame.addKill(killedAnimal(target.name));
        return inGame;
    }

    // The notification toast's prefab is scene content: the parts GrNotificationSystem looks up.
    static void notificationPrefab()
    {
        // Reads the toast prefab from the notification system's private field. It returns early if
        // a UISprite is already present, so repeated calls from several tests add the parts only
        // once.
        GameObject prefab = (GameObject)typeof(GrNotificationSystem).GetField("mNotificationPrefabResouce", Private).GetValue(GrSingleton<GrNotificationSystem>.instance);
        if (prefab.GetComponentInChildren<UISprite>() != null)
            return;
        prefab.AddComponent<UISprite>();
        // These two named children with SpriteText are the parts the notification system looks up
        // when it fills a toast.
        foreach (string part in new[] { "Challenge0_Status", "Challenge0_Header" })
        {
            GameObject child = new GameObject(part);
            child.transform.parent = prefab.transform;
            child.AddComponent<SpriteText>();
        }
    }

    /// <summary>
    /// Each row gives a mission id, its list type, the scene it loads and the game mode that must
    /// be set. The forest deer hunt loads hunt_forest in Adventure mode, and stampede_plains loads
    /// a scene of the same name in Stampede mode.
    /// </summary>
    [Theory]
    [InlineData("hunt_forest_deer", GrMissionManager.eMissionType.Hunt, "hunt_forest", Globals.EGameMode.Adventure)]
    [InlineData("stampede_plains", GrMissionManager.eMissionType.Stampede, "stampede_plains", Globals.EGameMode.Stampede)]
    public void StartHunt_SetsTheMissionSavesAndLoadsItsRegionInItsMode(string id, GrMissionManager.eMissionType type, string region, Globals.EGameMode mode)
    {
        // Marks the log position so that only the "Saved profile" line written by this start
        // counts.
        int mark = game.Log.Count;
        startHunt(id, type);
        try
        {
            Assert.Equal(id, Game.profile.currentMission.mission.rule.id);
            Assert.Contains(game.Log.Skip(mark), l => l.Contains("Saved profile"));
            Assert.Equal(region, Application.loadedLevelName);
            Assert.Equal(mode, Globals.sGameMode);
        }
        finally
        {
            backToLodge();
        }
    }

    [Fact]
    public void LoadingScreen_EachDisplayModeShowsItsOwnPanelAndHidesTheOther()
    {
        // the loading prefab's root (not shipped) with its two panels
        LoadingScreen_MainGUIO menu = new GameObject("LoadingRoot").AddComponent<LoadingScreen_MainGUIO>();
        menu.detailedObject = new GameObject("Detailed");
        menu.simpleObject = new GameObject("Simple");
        // Both panels are parented to the root, so setVisible can find and toggle them.
        menu.detailedObject.transform.parent = menu.simpleObject.transform.parent = menu.transform;
        try
        {
            // Each display mode turns its own panel on and the other panel off. Switching from
            // Simple to DetailedHunt therefore flips both flags.
            menu.setVisible(LoadingScreen.DisplayMode.Simple, true);
            Assert.True(menu.simpleObject.active);
            Assert.False(menu.detailedObject.active);
            menu.setVisible(LoadingScreen.DisplayMode.DetailedHunt, true);
            Assert.True(menu.detailedObject.active);
            Assert.False(menu.simpleObject.active);
        }
        finally
        {
            Object.Destroy(menu.gameObject);
        }
    }

    [Fact]
    public void StartHunt_IsRefusedWithoutEnergyOrWithoutTheRequiredGear()
    {
        // Slot 0's night-vision item is kept here, so the finally block can put it back after it
        // is removed for the gear check.
        EquipSlot nightVisionSlot = Game.profile.inventoryManager.getEquipSlot(InventoryItem.eType.IRed);
        InventoryItem nightVision = nightVisionSlot.getItem(0);
        try
        {
            // With no energy the start is refused: no mission is set and the game stays in the
            // lodge.
            game.type("noenergy");
            startHunt("hunt_forest_deer");
            Assert.Null(Game.profile.currentMission);
            Assert.Equal("FE_Lodge", Application.loadedLevelName);

            game.type("fullenergy");
            // hunt_night_predators needs the night-vision item, so emptying its slot must also
            // refuse the start, even with full energy.
            nightVisionSlot.setItem(0, null);
            startHunt("hunt_night_predators");
            Assert.Null(Game.profile.currentMission);
            Assert.Equal("FE_Lodge", Application.loadedLevelName);
        }
        finally
        {
            game.type("fullenergy");
            nightVisionSlot.setItem(0, nightVision);
            // A start that went through anyway would leave a hunt scene loaded, so the lodge is
            // reloaded only in that case.
            if (Application.loadedLevelName != "FE_Lodge")
                backToLodge();
        }
    }

    [Fact]
    public void Kill_CountsForThePlayerAndCompletesTheMissionWithItsRewards()
    {
        GrMission hunt = mission("hunt_forest_deer");
        GrInGameMission inGame = new GrInGameMission(hunt);
        Game.profile.currentMission = inGame;
        // A few frames with the mission set before the counters are read, so the values taken
        // below are the ones the kills start from.
        game.frames(5);
        uint kills = Game.profile.totalKills, cash = Game.profile.softCurrency, completions = hunt.completionCount;
        int targets = 0;
        try
        {
            foreach (GrMissionTarget target in hunt.getTargetAnimals())
            {
                // targets counts every kill. Both the player's total kills and the mission's
                // killTargets must grow by exactly this many.
                for (int i = 0; i < target.count; i++, targets++)
                {
                    GrAnimal animal = killedAnimal(target.name);
                    // The player's kill record and the mission's kill count are separate paths:
                    // Player.addKill feeds totalKills, and inGame.addKill feeds the mission's
                    // progress.
                    new Player().addKill(animal.family, animal.name, GrMissionManager.ePrecision.Heart, "ITEM_WEAPON_RIFLE_BOLT");
                    inGame.addKill(animal);
                }
            }
            inGame.submitStats(); // as MainGame.setState(Finished) does, with both equipped guns
        }
        finally
        {
            Game.profile.currentMission = null;
        }
        Assert.Equal(kills + targets, Game.profile.totalKills);
        Assert.Equal(targets, inGame.killTargets);
        Assert.Equal(completions + 1, hunt.completionCount);
        // The cash check uses >= because submitting the stats may pay more than the mission's own
        // cash reward.
        Assert.True(Game.profile.softCurrency >= cash + hunt.getMissionReward().CashReward);
    }

    [Fact]
    public void FailedHunt_GivesOnlyAPartOfTheRewardForEachTargetKilled()
    {
        GrMission hunt = mission("hunt_forest_deer");
        GrInGameMission inGame = new GrInGameMission(hunt);
        // With no kills the failed-hunt reward is already part, which lies between 1 and a tenth
        // of the full cash reward. One imprecise kill doubles it. If part is 25, the reward
        // becomes 50 after the kill, and the hunt is still not finished.
        int part = inGame.getCashReward();
        inGame.addKill(killedAnimal(hunt.getTargetAnimals()[0].name, false));
        Assert.False(inGame.isFinished);
        Assert.InRange(part, 1, (int)hunt.getMissionReward().CashReward / 10);
        Assert.Equal(2 * part, inGame.getCashReward());
    }

    [Fact]
    public void TimeExtension_SetRemainingTimeThenBuyingExtraTimeChargesGoldAndAddsTime()
    {
        GrInGameMission inGame = new GrInGameMission(mission("hunt_forest_deer"));
        Game.profile.currentMission = inGame;
        try
        {
            // Thirty frames with the mission running before the remaining time is forced to 5
            // seconds by the console.
            game.frames(30);
            // Ten gold is added first so the extension can be paid from hard currency.
            game.type("addgold 10");
            game.type("setRemainingTime 5");
            Assert.Equal(5f, inGame.remainingTime);
            uint gold = Game.profile.hardCurrency;
            // Buying an extension charges extendTimeCost in gold, adds extendTimeLength seconds
            // and counts one extension. For example, 5 seconds left plus a length of 30 gives 35.
            inGame.addExtraTimeByCash(inGame.extendTimeCost, "ITEM_CONSUMABLE_MATINGCALL");
            Assert.Equal(gold - inGame.extendTimeCost, Game.profile.hardCurrency);
            Assert.Equal(5f + inGame.extendTimeLength, inGame.remainingTime);
            Assert.Equal(1u, inGame.extendTimeCount);
        }
        finally
        {
            Game.profile.currentMission = null;
        }
    }

    [Fact]
    public void Stampede_EachWavePaysItsCashRewardAndTheNextWaveAddsItsTime()
    {
        GrInGameMission stampede = new GrInGameMission(Game.profile.missionManager.getStampedeList().getMissionByIndex(0));
        uint cash = Game.profile.softCurrency, reward = stampede.getStamepedeSCReward();
        // Paying the wave reward through Player.addCoins must raise soft currency by exactly that
        // reward.
        new Player().addCoins(reward);
        Assert.Equal(cash + reward, Game.profile.softCurrency);
        float time = stampede.remainingTime;
        // The next wave changes the reward and adds the wave's initial time to what was left.
        stampede.incrementWave();
        Assert.NotEqual(reward, stampede.getStamepedeSCReward());
        Assert.Equal(time + stampede.initialWaveTime, stampede.remainingTime);
    }

    [Fact]
    public void StampedeStart_OffersTheGoldGunRatedAboveTheEquippedOne()
    {
        // One level up before the start. At that level the stampede must recommend the gold
        // 10-gauge gun over the one equipped, and the level is stepped back down in the finally
        // block.
        game.type("levelup");
        try
        {
            startHunt("stampede_plains", GrMissionManager.eMissionType.Stampede);
            Assert.Equal("ITEM_WEAPON_10_Gauge_Varia", Game.profile.currentMission.stampedeRecommandGunItem.fullId);
        }
        finally
        {
            backToLodge();
            game.type("leveldown");
        }
    }

    [Fact]
    public void GuiCallbacks_TheHandlerRegisteredLastGetsTheTapAndStaysWhenAnOldOneIsUnregistered()
    {
        var taps = new System.Collections.Generic.List<string>();
        // Two handlers on the same callback record what they receive. Only the one registered last
        // is expected to get the tap, so the list holds only "live" entries.
        GrGuiController.Callback finishedHud = arg => taps.Add("finished " + arg), liveHud = arg => taps.Add("live " + arg);
        GrGuiController.instance.registerCallback(GrGuiController.eCallback.Fire, finishedHud);
        GrGuiController.instance.registerCallback(GrGuiController.eCallback.Fire, liveHud);
        game.fire(GrGuiController.eCallback.Fire, "fire");
        // Unregistering the older handler must not remove the newer one, which then still gets the
        // second tap.
        GrGuiController.instance.unregisterCallback(GrGuiController.eCallback.Fire, finishedHud);
        game.fire(GrGuiController.eCallback.Fire, "again");
        Assert.Equal(new[] { "live fire", "live again" }, taps);
        GrGuiController.instance.unregisterCallback(GrGuiController.eCallback.Fire, liveHud);
    }

    [Fact]
    public void RareHunt_ConsoleSpawnsItAndCompletingItFinishesItsTrophy()
    {
        // An unknown rare hunt id leaves no rare hunt active. The output of the valid command is
        // passed to the assert as its failure message.
        game.type("rarehunt no_such_hunt");
        Assert.False(Game.profile.missionManager.getRareHuntActive());
        string output = game.type("rarehunt rare_elk");
        Assert.True(Game.profile.missionManager.getRareHuntActive(), output);
        GrMission rareHunt = Game.profile.missionManager.getRareHunt(0);
        // an any-kill hunt (it has no target table) finished meanwhile is told apart from the rare hunt
        GrInGameMission anyKill = new GrInGameMission(mission("hunt_night_predators"));
        // A successful any-kill hunt raises the mission streak, and it must not count as the rare
        // hunt's completion.
        Game.profile.onMissionFinished(anyKill, MainGame.eEndState.Success);
        Assert.True(Game.profile.missionStreak > 0);
        // Cash and the rare elk trophy's completion count are taken before the rare hunt
        // completes.
        uint cash = Game.profile.softCurrency, trophies = Game.profile.trophyData.findTrophyInstance("TROPHY_RARE_ELK").completeCount;
        // Completing the rare hunt pays cash and adds one completion, with a finish time, to the
        // TROPHY_RARE_ELK trophy.
        rareHunt.setCompleted();
        Assert.True(Game.profile.softCurrency > cash);
        TrophyInstance trophy = Game.profile.trophyData.findTrophyInstance("TROPHY_RARE_ELK");
        Assert.Equal(trophies + 1, trophy.completeCount);
        Assert.NotEmpty(trophy.finishedTime);
        // Updating the rare hunt list after completion is what ends the rare hunt.
        Game.profile.missionManager.getRareHuntList().update();
        Assert.False(Game.profile.missionManager.getRareHuntActive());
    }

    // A hunt that ends with no mission (a debug mode's free hunt) still finishes and saves the profile.
    [Fact]
    public void Finish_WithoutAMissionSavesTheProfile()
    {
        // An Adventure object built without its constructor, so no scene content is needed. Only
        // mState is set to Running, which lets setState(Finished) go through its finish path with
        // no mission set.
        MainGame mode = (MainGame)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Adventure));
        typeof(MainGame).GetField("mState", Private).SetValue(mode, MainGame.eState.Running);
        Game.profile.currentMission = null;
        int mark = game.Log.Count;
        mode.setState(MainGame.eState.Finished);
        Assert.Contains(game.Log.Skip(mark), l => l.Contains("Saved profile"));
    }

    [Fact]
    public void Challenges_ProgressOnAFinishedHuntAndTheGroupRewardIsGivenOnce()
    {
        // The toast parts must exist before any challenge or merit finishes, since finishing one
        // queues a notification.
        notificationPrefab();
        // newchallenges deals a fresh challenge group, so MISSION_1 starts unfinished. It is typed
        // again in the finally block so later tests also start with a fresh group.
        game.type("newchallenges");
        GrChallengeGroupManager challenges = GrSingleton<GrChallengeGroupManager>.instance;
        GrMerits missionChallenge = challenges.getCurrentChallengeGroup().Challenges.Find(m => m.MeritName == "MISSION_1");
        try
        {
            finishedHunt();
            // A MissionCompletion update with no further details, checked against the finished
            // hunt just set as the current mission. The check afterwards marks MISSION_1 finished
            // and counts one finished challenge.
            challenges.Update(GrMeritsManager.MeritType.MissionCompletion, null, null, null, null, 0);
            challenges.checkCompletionOfChallenge();
            Assert.True(missionChallenge.MeritFinished);
            Assert.Equal(1, challenges.getCurrentChallengeGroup().CurrentCount);

            // Finishing every active merit completes the group. The next check moves to group id 1
            // and pays 500 gold.
            foreach (GrMerits merit in challenges.getActiveMerits())
                merit.MeritFinished = true;
            uint gold = Game.profile.hardCurrency;
            challenges.checkCompletionOfChallenge();
            Assert.Equal(1, challenges.ChallengeGroupID);
            Assert.Equal(gold + 500, Game.profile.hardCurrency);
            // Checking again after the group has advanced must not pay the 500 gold a second time.
            challenges.checkCompletionOfChallenge();
            Assert.Equal(gold + 500, Game.profile.hardCurrency);

            // save writes the challenge file under the data folder's files directory.
            Assert.True(challenges.save());
            Assert.True(File.Exists(Path.Combine(game.DataPath, "files", GrChallengeGroupManager.fileName)));
        }
        finally
        {
            Game.profile.currentMission = null;
            game.type("newchallenges");
        }
    }

    [Fact]
    public void Merits_AFinishedHuntAndTheConsoleEarnAchievementsThatAreSaved()
    {
        notificationPrefab();
        try
        {
            finishedHunt();
            // Updating merits for a MissionCompletion while the finished hunt is current earns
            // MissionCompletion1, which the saved file then records as 100.
            GrSingleton<GrMeritsManager>.instance.updatePlayerMerit(null, GrMeritsManager.MeritType.MissionCompletion);
        }
        finally
        {
            Game.profile.currentMission = null;
        }
        // earnach sets WeaponPurchase1 to 100. The command's output is used as the failure message
        // if the save fails.
        string output = game.type("earnach 100 WeaponPurchase1");
        Assert.True(GrSingleton<Achievements>.instance.save(), output);
        string saved = File.ReadAllText(Path.Combine(game.DataPath, "files", "SavedAchievements.xml"));
        Assert.Contains("<MissionCompletion1>100</MissionCompletion1>", saved);
        Assert.Contains("<WeaponPurchase1>100</WeaponPurchase1>", saved);

        // their toasts show for their time, one after another, and go
        System.Collections.IList toasts = (System.Collections.IList)typeof(GrNotificationSystem).GetField("mNotificationList", Private).GetValue(GrSingleton<GrNotificationSystem>.instance);
        Assert.NotEmpty(toasts);
        for (int frame = 0; frame < 900 && toasts.Count > 0; frame++)
            game.frames(1);
        Assert.Empty(toasts);
    }

    [Fact]
    public void MissionsConsole_NewMissionsDealsAFreshListAndMissionPrintRuns()
    {
        // The old mission object is kept, so the check below can show that the new list holds none
        // of the old objects.
        GrMission before = mission("hunt_forest_deer");
        string output = game.type("newmissions") + game.type("missionprint");
        Assert.DoesNotContain("[Exception]", output);
        Assert.NotEmpty(Game.profile.missionManager.getCurrentMissionList().getAllMissions());
        Assert.DoesNotContain(before, Game.profile.missionManager.getCurrentMissionList().getAllMissions());
    }
}
