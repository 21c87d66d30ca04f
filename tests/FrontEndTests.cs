// Front-end jobs (trophy room, leaderboards, kill photo, front-end extras, debug modes) and the console's command groups.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the same xUnit collection run one after another, so the shared game state that each
/// test changes and then restores is not touched by another test in the meantime.
/// </summary>
[Collection("game")]
public class FrontEndTests
{
    /// <summary>
    /// The running game, handed in by xUnit for the collection. Each test drives it by typing
    /// console commands, stepping frames and reading back its log.
    /// </summary>
    readonly Game game;

    public FrontEndTests(Game game)
    {
        this.game = game;
    }

    [Fact]
    public void ConsoleAnswersUnknownEmptyAndFailingCommandsWithItsOwnErrors()
    {
        Assert.Contains("Error: Command 'xyzzy' not found.", game.type("xyzzy"));
        Assert.Contains("Error: No command to run.", game.type(""));
        string failed = game.type("setbool no_such_setting true");
        Assert.Contains("Executing: setbool no_such_setting true.", failed);
        Assert.Contains("Error: Command 'setbool' - Cannot find setting: no_such_setting.", failed);
    }

    [Fact]
    public void DebugCommandsToggleConsoleGuiProfilerAndLegends()
    {
        GrConsole console = GrSingleton<GrConsole>.instance;
        // mRenderGui is private, so it is read through reflection to watch the toggle without a
        // public getter.
        FieldInfo renderGui = typeof(Main).GetField("mRenderGui", BindingFlags.NonPublic | BindingFlags.Instance);
        // Each starting state is recorded so that every toggle is checked against it, and the
        // second toggle of each pair must bring it back.
        bool gui = (bool)renderGui.GetValue(Main.instance);
        bool visible = console.isVisible();
        bool legends = GrIPhoneProfiler.Legends;

        // typed without a frame between: the console's overlay draws with prefabs that are not shipped
        GameHost.type("toggleGrConsole");
        Assert.NotEqual(visible, console.isVisible());
        GameHost.type("toggleGrConsole");
        Assert.Equal(visible, console.isVisible());

        game.type("toggleGui");
        Assert.NotEqual(gui, (bool)renderGui.GetValue(Main.instance));
        game.type("toggleGui");
        Assert.Equal(gui, (bool)renderGui.GetValue(Main.instance));

        game.type("toggleLegends");
        Assert.NotEqual(legends, GrIPhoneProfiler.Legends);
        // The second toggle puts Legends back. Unlike the GUI flag, the restored value is not
        // asserted.
        game.type("toggleLegends");

        // The CPU script average reads zero while the profiler is off. Two frames after switching
        // it on give a positive average, and switching it off brings the average back to zero
        // rather than holding the last value.
        Assert.Equal(0.0f, GrIPhoneProfiler.getProfilerAverage(GrIPhoneProfiler.Profile.CPUScript));
        game.type("toggleProfiler");
        game.frames(2);
        Assert.True(GrIPhoneProfiler.getProfilerAverage(GrIPhoneProfiler.Profile.CPUScript) > 0.0f);
        game.type("toggleProfiler");
        Assert.Equal(0.0f, GrIPhoneProfiler.getProfilerAverage(GrIPhoneProfiler.Profile.CPUScript));

        // outside a hunt there is no HUD: Main passes the toggle to no game mode
        string hud = game.type("hud");
        Assert.Contains("Executing: hud.", hud);
        Assert.DoesNotContain("Exception", hud);
    }

    [Fact]
    public void AudioCommandsSetAndPrintEachChannelsVolumeAndStopAllStopsTheMusic()
    {
        GrAudioManager audio = GrSingleton<GrAudioManager>.instance;
        // Pairs each console command with the channel it drives. The reply prints the enum name,
        // so "musvol 0.25" must answer with "Music Volume: 0.25".
        var channels = new[] { ("sfxvol", GrAudioManager.eAudioSourceType.Effect), ("envvol", GrAudioManager.eAudioSourceType.Environment),
                               ("musvol", GrAudioManager.eAudioSourceType.Music), ("uivol", GrAudioManager.eAudioSourceType.Ui) };
        foreach (var (command, type) in channels)
        {
            float before = audio.getAudioTypeVolume(type);
            Assert.Contains(type + " Volume: 0.25", game.type(command + " 0.25"));
            Assert.Equal(0.25f, audio.getAudioTypeVolume(type));
            // With no argument, the same command prints the channel's current volume instead of
            // setting it.
            Assert.Contains(type + " Volume: 0.25", game.type(command));
            // Puts back the volume read before the change, so later tests hear the same mix.
            game.type(command + " " + before);
        }

        // The sources are gathered before stopping, and at least one must be playing, so the later
        // check proves that audiostopall stopped something.
        AudioSource[] sources = Main.instance.GetComponentsInChildren<AudioSource>();
        Assert.Contains(sources, s => s.isPlaying);
        game.type("audiostopall");
        // Sixty frames give the stop time to take effect before every source is checked.
        game.frames(60);
        Assert.DoesNotContain(sources, s => s.isPlaying);
        // Restarts the front-end music so later tests, such as the memory listing of audio clips,
        // find it loaded and playing.
        audio.play2d(GrAudioManager.eAudioSourceType.Music, "MUSIC_FRONTEND");
    }

    [Fact]
    public void QualityCommandsStepTheQualityLevelAndTheMipmapLimit()
    {
        QualityLevel level = QualitySettings.currentLevel;
        // qdec lowers the level by one and prints the new level as a number. For example, from
        // level 3 the reply contains "Current quality settings: 2". qinc then returns the level to
        // where it was.
        Assert.Contains("Current quality settings: " + (int)(level - 1), game.type("qdec"));
        Assert.Equal(level - 1, QualitySettings.currentLevel);
        game.type("qinc");
        Assert.Equal(level, QualitySettings.currentLevel);

        int limit = QualitySettings.masterTextureLimit;
        // qmmlinc raises the texture limit by one and prints it. For example, a limit of 0 gives
        // "Max Mipmap Level: 1".
        Assert.Contains("Max Mipmap Level: " + (limit + 1), game.type("qmmlinc"));
        game.type("qmmldec");
        Assert.Equal(limit, QualitySettings.masterTextureLimit);
        // With the limit forced to 0, qmmldec leaves it at 0, so the decrement stops at zero.
        QualitySettings.masterTextureLimit = 0;
        game.type("qmmldec");
        Assert.Equal(0, QualitySettings.masterTextureLimit);
        // Restores the limit directly, and qprint then reports the level that qinc put back.
        QualitySettings.masterTextureLimit = limit;
        Assert.Contains("Current quality settings: " + (int)level, game.type("qprint"));
    }

    [Fact]
    public void MemoryCommandsListWhatIsLoadedAndGcCollectRunsACollection()
    {
        Assert.Contains("MUSIC_FRONTEND", game.type("memprintaudioclips"));
        string all = game.type("memprintall");
        Assert.Contains("Textures in use", all);
        Assert.Contains("Meshes in use", all);
        Assert.Contains("managed heap", game.type("memprintheap"));

        // The count for the oldest generation rises only on a full collection, so an increase
        // shows that gccollect ran one.
        int collections = GC.CollectionCount(GC.MaxGeneration);
        game.type("gccollect");
        Assert.True(GC.CollectionCount(GC.MaxGeneration) > collections);
        // gcprint names the generation and its count. With MaxGeneration 2 and five collections,
        // the reply contains "Collection Count 2 = 5".
        Assert.Contains("Collection Count " + GC.MaxGeneration + " = " + GC.CollectionCount(GC.MaxGeneration), game.type("gcprint"));
    }

    [Fact]
    public void LocCommandSwitchesTheLanguageAndTestModeAndNeedsALanguage()
    {
        GrLocalizationManager loc = GrSingleton<GrLocalizationManager>.instance;
        SystemLanguage language = loc.currentLanguage;
        // The localized text of a known key serves as a reference to tell the normal language from
        // the keys mode.
        string okay = loc.localize("core:generic_okay");

        // A bare loc is rejected with a usage error and changes nothing.
        Assert.Contains("Error: Command 'loc' - Expected loc <language>.", game.type("loc"));
        game.type("loc keys");
        // The language change is applied over the following frames, so thirty frames pass before
        // it is checked.
        game.frames(30);
        Assert.Equal(SystemLanguage.Unknown, loc.currentLanguage);
        Assert.NotEqual(okay, loc.localize("core:generic_okay"));
        // The saved language is passed by its enum name, for example "loc English", which must
        // restore both the language and the reference text.
        game.type("loc " + language);
        game.frames(30);
        Assert.Equal(language, loc.currentLanguage);
        Assert.Equal(okay, loc.localize("core:generic_okay"));

        // "loc test" toggles testing mode on, and a second call toggles it off again.
        game.type("loc test");
        Assert.True(loc.isTesting);
        game.type("loc test");
        Assert.False(loc.isTesting);
    }

    [Fact]
    public void SocialCommandsWithoutNetworkFailTheLoginAndPostNoPhoto()
    {
        // The Facebook flag is set to 1 so that the failed login can be seen clearing it back to
        // 0.
        Game.profile.setFaceBookActive(1);
        string login = game.type("fbauthorize");
        Assert.Contains("FacebookDeauthorize", login);
        Assert.Equal(0u, Game.profile.faceBookActive);
        Assert.False(GrSingleton<GrFaceBook>.instance.getUserSignedIn());

        // Only log lines written after this mark are checked, so earlier tests' output cannot
        // match.
        int mark = game.Log.Count;
        Assert.Contains("Invalid sesssion", game.type("fbpostphoto"));
        // 150 frames give any delayed photo post the chance to appear in the log before its
        // absence is asserted.
        game.frames(150);
        Assert.DoesNotContain(game.Log.Skip(mark), l => l.Contains("PostPhoto"));

        // Each appirater command must reach the binding call named in its reply.
        Assert.Contains("AppiraterBinding.AppiraterRateApp", game.type("appiraterrateme"));
        Assert.Contains("AppiraterBinding.AppiraterUserDidSignificantEvent", game.type("appiratersig"));
    }

    [Fact]
    public void PlayHavenCommandsRequestNoContentOnThisPlatformAndPrintTheirState()
    {
        // Each command in turn must log its "Executing" line within two frames, with neither an
        // error nor a content display.
        foreach (string command in new[] { "phgl", "phsl", "phbl", "phmc", "phmf", "phlu", "phmg" })
        {
            int mark = game.Log.Count;
            game.type(command);
            game.frames(2);
            string log = string.Join("\n", game.Log.Skip(mark));
            Assert.Contains("Executing: " + command + ".", log);
            Assert.DoesNotContain("Error", log);
            Assert.DoesNotContain("Displaying request", log);
        }
        Assert.Contains("PlayHaven: version:", game.type("phprint"));
    }

    [Fact]
    public void ICloudCommandsRunButLeaveTheSavedProfileAlone()
    {
        // Saving first leaves a known auto.bin to compare against once every iCloud command has
        // run.
        game.type("prsave");
        string saved = Path.Combine(files, "auto.bin");
        byte[] before = File.ReadAllBytes(saved);
        // The write time is compared as well as the bytes, because a rewrite with identical
        // content would still change the time.
        DateTime written = File.GetLastWriteTimeUtc(saved);
        foreach (string command in new[] { "icloudstart", "icloudsave", "icloudload", "icloudprint" })
        {
            string log = game.type(command);
            Assert.Contains("Executing: " + command + ".", log);
            Assert.DoesNotContain("Error", log);
        }
        Assert.Equal(before, File.ReadAllBytes(saved));
        Assert.Equal(written, File.GetLastWriteTimeUtc(saved));
    }

    [Fact]
    public void GameCenterScoreCommandReportsTheScoreAndRejectsBadBoardsAndScores()
    {
        Leaderboards boards = GrSingleton<Leaderboards>.instance;
        // Seven above the current best is always a new best, so the score must be taken and
        // reported.
        int best = boards.getLocalBest(Leaderboards.eType.TotalHunts);
        string set = game.type("gcscore TotalHunts " + (best + 7));
        Assert.Contains("Leaderboards: Setting score 'TotalHunts' = " + (best + 7) + ".", set);
        // The score report is queued as a job with GameCenter rather than sent inline.
        Assert.Contains("GameCenter: Added job 'GrGameCenter+JobReportScore'", set);
        Assert.Equal(best + 7, boards.getLocalBest(Leaderboards.eType.TotalHunts));

        // An unknown board name answers with the list of boards, which starts with TotalKills.
        Assert.Contains("Leaderboards are:-\nTotalKills", game.type("gcscore NoSuchBoard 5"));
        Assert.Contains("Invalid score 'many'.", game.type("gcscore TotalHunts many"));
        Assert.Contains("Syntax gcscore [name] [score]", game.type("gcscore TotalHunts"));
        // None of the three rejected calls (bad board, non-numeric score, missing score) may
        // change the stored best.
        Assert.Equal(best + 7, boards.getLocalBest(Leaderboards.eType.TotalHunts));

        Assert.Contains("GrFriendsList: Friends:-", game.type("gcfriends"));
    }

    [Fact]
    public void LeaderboardKeepsTheLocalBestAndSavesItInTheProfile()
    {
        Leaderboards boards = GrSingleton<Leaderboards>.instance;
        // Adding 300 keeps the new score above whatever best earlier runs left behind.
        int best = boards.getLocalBest(Leaderboards.eType.Stampede2) + 300;
        game.type("leadscore Stampede2 " + best);
        Assert.Equal(best, boards.getLocalBest(Leaderboards.eType.Stampede2));
        // A lower score, 200 below the new best, leaves the best unchanged, so the board keeps the
        // maximum.
        game.type("leadscore Stampede2 " + (best - 100));
        Assert.Equal(best, boards.getLocalBest(Leaderboards.eType.Stampede2));
        Assert.Contains("Invalid score lots", game.type("leadscore Stampede2 lots"));
        // Stampede9 is not a board, so the reply lists the valid ones.
        Assert.Contains("Leaderboards are:-", game.type("leadscore Stampede9 5"));

        // After saving, loadencodedfile leaves the decoded profile as PlayerProfileDecoded.xml in
        // the files folder. That file is read to prove the best is stored in the profile.
        game.type("prsave");
        game.type("loadencodedfile");
        var doc = System.Xml.Linq.XDocument.Load(Path.Combine(files, "PlayerProfileDecoded.xml"));
        Assert.Equal(best.ToString(), doc.Root.Element("leaderboards").Element("Stampede2").Element("local_best").Value);
    }

    [Fact]
    public void TrophyDataGivesEachTrophyItsStageAssetAndTracksItsChallengeGroup()
    {
        TrophyData trophies = Game.profile.trophyData;
        // Exactly three trophies, in this order.
        Assert.Equal(new[] { "TROPHY_CHALLENGE_1", "TROPHY_CHALLENGE_2", "TROPHY_RARE_ELK" }, trophies.trophies.Select(t => t.name));
        Assert.Equal("Core/Objects/Trophies/Trophy_Challenge_1", trophies.getTrophyFileName("TROPHY_CHALLENGE_1", 0));
        // Stage 5 gives the same asset path as stage 0 for this trophy.
        Assert.Equal("Core/Objects/Trophies/Trophy_Challenge_1", trophies.getTrophyFileName("TROPHY_CHALLENGE_1", 5));
        // An unknown trophy name yields an empty string rather than a path.
        Assert.Equal(string.Empty, trophies.getTrophyFileName("NO_SUCH_TROPHY", 0));

        GrChallengeGroup group = GrSingleton<GrChallengeGroupManager>.instance.getCurrentChallengeGroup();
        // The group's finished flags are recorded so that the finally block can put the profile
        // back as it was.
        bool[] finished = group.Challenges.Select(m => m.MeritFinished).ToArray();
        try
        {
            foreach (GrMerits merit in group.Challenges)
                merit.MeritFinished = false;
            // With no challenge finished, updateTrophy sets the trophy's status to 0.
            trophies.updateTrophy(group);
            Assert.Equal(0u, trophies.getTrophyStatus(group.TrophyName));
            group.Challenges[0].MeritFinished = true;
            group.Challenges[1].MeritFinished = true;
            trophies.updateTrophy(group);
            // Finishing the first two challenges raises the status to the trophy's stageCount.
            Assert.Equal(trophies.findTrophy(group.TrophyName).stageCount, trophies.getTrophyStatus(group.TrophyName));

            game.type("prsave");
            game.type("loadencodedfile");
            var doc = System.Xml.Linq.XDocument.Load(Path.Combine(files, "PlayerProfileDecoded.xml"));
            // Picks the saved entry for this group's trophy by name. Single fails if the name is
            // missing or appears twice.
            var saved = doc.Root.Element("trophies").Elements("trophy").Single(t => t.Element("name").Value == group.TrophyName);
            Assert.Equal(trophies.getTrophyStatus(group.TrophyName).ToString(), saved.Element("status").Value);
        }
        finally
        {
            // Restores each challenge's flag and recomputes the trophy, so its status matches the
            // restored flags.
            for (int i = 0; i < finished.Length; i++)
                group.Challenges[i].MeritFinished = finished[i];
            trophies.updateTrophy(group);
        }
    }

    [Fact]
    public void TrophyRoomListsEveryTrophyWithItsTitleProgressAndModel()
    {
        // the trophy screen's content: the list and its item prefab (title, progress, date, model handle)
        GameObject screen = new GameObject("TrophyList");
        TrophyList_Menu menu = screen.AddComponent<TrophyList_Menu>();
        menu.list = new GameObject("List").AddComponent<UIScrollList>();
        menu.listItem = new GameObject("TrophyItem");
        menu.listItem.AddComponent<UIListItemContainer>();
        Trophy_info info = menu.listItem.AddComponent<Trophy_info>();
        info.title = text(menu.listItem, "Title");
        info.percentage = text(menu.listItem, "Percentage");
        info.dateField = text(menu.listItem, "Date");
        info.trophyHandle = new GameObject("Handle");
        info.trophyHandle.transform.parent = menu.listItem.transform;
        try
        {
            // Fills the scroll list from the profile's trophy data, one item per trophy, cloned
            // from listItem.
            menu.initializeTrophyList();
            TrophyData data = Game.profile.trophyData;
            Assert.Equal(data.trophies.Count, menu.list.Count);
            for (int i = 0; i < data.trophies.Count; i++)
            {
                // GetItem returns the list's item interface, so it is cast to MonoBehaviour to
                // reach the Trophy_info on the same object.
                Trophy_info item = ((MonoBehaviour)menu.list.GetItem(i)).GetComponent<Trophy_info>();
                Assert.Equal(data.trophies[i].displayTitle, item.title.Text);
                // Rare-animal trophies show the kills-to-date text and all others the completion
                // text, and the item's percentage line starts with that localized string.
                string progress = data.trophies[i].type == Trophy.eType.RareAnimal ? "core:trophy_killed_to_date" : "core:trophy_completion_info";
                Assert.StartsWith(GrUtils.getLocalizedString(progress), item.percentage.Text);
                // The handle must hold exactly one child, the trophy's model.
                Assert.Equal(1, item.trophyHandle.transform.childCount);
            }
        }
        finally
        {
            // The list and the item template were created as separate root objects, not children
            // of the screen, so each is destroyed on its own.
            UnityEngine.Object.Destroy(menu.list.gameObject);
            UnityEngine.Object.Destroy(menu.listItem);
            UnityEngine.Object.Destroy(screen);
        }
    }

    /// <summary>
    /// Creates a named child under parent with a SpriteText, giving the item template the text
    /// fields that Trophy_info fills.
    /// </summary>
    static SpriteText text(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child.AddComponent<SpriteText>();
    }

    [Fact]
    public void ReachingLevelFiveAsksToRateTheAppAndLevelUpsAreRatingEvents()
    {
        // Moves the player to exactly level 4 from either side, so the next level up is the one
        // that reaches 5.
        XpManager xp = Game.profile.xpManager;
        while (xp.currentLevel > 4)
            game.type("leveldown");
        while (xp.currentLevel < 4)
            game.type("levelup");
        // Posting first clears any pending events, so the count below sees only the event added by
        // this level up.
        Main.instance.appirater.postSignificantEvents();
        // Cleared so that the level up can be seen setting it.
        Game.profile.mRateApp = false;

        Assert.Contains("Adding a significant app rate event.", game.type("levelup"));
        Assert.True(Game.profile.mRateApp);

        int mark = game.Log.Count;
        Main.instance.appirater.postSignificantEvents();
        // The single pending event is posted once to the appirater binding.
        Assert.Single(game.Log.Skip(mark), l => l == "AppiraterBinding.AppiraterUserDidSignificantEvent");
    }

    [Fact]
    public void LsLoadsTheDebugModesOfLevelsXmlAndBackToTheLodge()
    {
        Assert.Contains("Error: Command 'ls' - Syntax is ls <name>.", game.type("ls"));
        // ModelViewer must appear in the level list and be selectable in level select.
        Assert.Contains(GrSingleton<GrLevelManager>.instance.getLevelList(), l => l.getName() == "ModelViewer" && l.inLevelSelect());

        // the model viewer's scene brings the camera it looks through
        GameObject camera = new GameObject("ModelViewerCamera");
        // Tagged MainCamera and kept across loads so that it is still present when the viewer's
        // scene starts. It is destroyed once the mode is checked.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        UnityEngine.Object.DontDestroyOnLoad(camera);
        load("ModelViewer");
        Assert.IsType<ModelViewer>(Main.instance.currentGameMode);
        Assert.Equal(Globals.EGameMode.ModelView, Globals.sGameMode);
        UnityEngine.Object.Destroy(camera);
        load("TestLevel");
        Assert.IsType<TestMode>(Main.instance.currentGameMode);
        // Ends back in the lodge, so the next test starts in the same scene.
        load("FE_Lodge");
        Assert.Equal(Globals.EGameMode.Lodge, Globals.sGameMode);
    }

    [Fact]
    public void FrontEndSceneWithoutAnAvatarViewFinishesItsSetupAndGivesTheKnives()
    {
        // Exceptions logged during the load are looked for only after this mark.
        int mark = game.Log.Count;
        load("FE_Main2");
        Assert.IsType<FrontEnd>(Main.instance.currentGameMode);
        Assert.DoesNotContain(game.Log.Skip(mark), l => l.StartsWith("[Exception]"));
        // The front end gives the knives once, so the provided count is 1.
        Assert.Equal(1u, Game.profile.knifeConsumablesProvided);
        // leaving clears the scene's store panel (FE_Main's StoreRoot, not built here)
        typeof(FrontEnd).GetField("mFEIO", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(Main.instance.currentGameMode, new GameObject("StoreRoot").AddComponent<Store_MainGUIO>());
        // Returns to the lodge, which tears down the front end and its assigned store panel.
        load("FE_Lodge");
    }

    // where the game saves (the Android files folder of the data folder)
    string files { get { return Path.Combine(game.DataPath, "files"); } }

    /// <summary>
    /// Types ls and steps one frame at a time until the scene name matches and the bundle manager
    /// is idle, for at most 600 frames. Ten more frames let the scene settle. A scene that never
    /// loads ends in a failed name assert rather than a hang.
    /// </summary>
    void load(string scene)
    {
        game.type("ls " + scene);
        for (int frame = 0; frame < 600 && (Application.loadedLevelName != scene || BundleManager.instance.isBusy()); frame++)
            game.frames(1);
        game.frames(10);
        Assert.Equal(scene, Application.loadedLevelName);
    }

    [Fact]
    public void KillPhotoIsCapturedFromTheHuntCameraAndTheSaveButtonPutsItInTheAlbum()
    {
        GrCameraManager cameras = GrSingleton<GrCameraManager>.instance;
        // The active camera id is kept so that it can be restored. A negative id means none was
        // active.
        int previous = cameras.getActiveId();
        GameObject cameraObject = new GameObject("HuntCamera");
        cameraObject.tag = "MainCamera";
        PhotoScreen photo = cameraObject.AddComponent<PhotoScreen>();
        GrCamera camera = new GrCamera();
        // Registers a fresh camera under the GAME slot and makes it active, so the capture comes
        // from the hunt camera.
        cameras.add((int)GrCameraManager.eCameraType.GAME, camera);
        cameras.setActive((int)GrCameraManager.eCameraType.GAME);
        // Every log line from here on is checked for exceptions at the end.
        int start = game.Log.Count;
        try
        {
            game.frames(1);
            Assert.Contains("Screenshot: Captured.", game.type("screenshot"));
            // Two frames let the screen show its buttons, which the manageButtons override
            // creates.
            game.frames(2);
            Assert.NotNull(photo.saveButton);
            Assert.True(photo.saveButton.active);

            int mark = game.Log.Count;
            game.fire(GrGuiController.eCallback.SaveScreenShot, string.Empty);
            // Pressing save hides the save button at once, while the capture and the move to the
            // album run.
            Assert.False(photo.saveButton.active);
            // Sixty frames cover the capture and the move to the album, after which the button is
            // shown again.
            game.frames(60);
            string saved = string.Join("\n", game.Log.Skip(mark));
            Assert.Contains("Application.CaptureScreenshot:", saved);
            Assert.Contains("ScreenCaptureBinding.moveScreenShotToAlbum", saved);
            Assert.Contains("ScreenCaptured.png", saved);
            Assert.True(photo.saveButton.active);

            game.fire(GrGuiController.eCallback.ExitScreenShot, string.Empty);
            // Exiting the photo screen leaves no save button.
            Assert.Null(photo.saveButton);
            Assert.DoesNotContain(game.Log.Skip(start), l => l.StartsWith("[Exception]"));
        }
        finally
        {
            // Removes the four GUI callbacks the screen registered. A new delegate on the same
            // instance and method compares equal to the registered one, which lets
            // unregisterCallback find it. No later GUI event then reaches the destroyed screen.
            foreach (var (callback, handler) in new[] { (GrGuiController.eCallback.SaveScreenShot, "onPressScreenSaveButton"),
                     (GrGuiController.eCallback.ExitScreenShot, "onPressExitButton"), (GrGuiController.eCallback.SendToFaceBook, "onPressFaceBookButton"),
                     (GrGuiController.eCallback.SendToTwitter, "onPressTwitterButton") })
                GrGuiController.instance.unregisterCallback(callback,
                    (GrGuiController.Callback)Delegate.CreateDelegate(typeof(GrGuiController.Callback), photo, typeof(ScreenCapture).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)));
            cameras.remove(camera);
            // The earlier camera is reactivated only if one was active before the test.
            if (previous >= 0)
                cameras.setActive(previous);
            UnityEngine.Object.Destroy(cameraObject);
            // One frame lets Unity carry out the pending destroy.
            game.frames(1);
        }
    }

    [Fact]
    public void ExpiredVersionMakesTheLodgeQueueTheUpdatePopupWhoseAnswersOpenTheStoreOrQuit()
    {
        // the lodge scene's root object that FrontEndLodge looks up; its popup answers arrive through the
        // popup prefab's buttons (not shipped), so the answer handler is called as they would call it
        GameObject root = new GameObject("Lodge_Main");
        // FrontEndLodge looks up this root object and its Lodge_MainGUIO when it is constructed.
        root.AddComponent<Lodge_MainGUIO>();
        // The popup field and its answer handler are private, so both are reached through
        // reflection.
        FieldInfo popupOf = typeof(FrontEndLodge).GetField("mVersionUpdatePopup", BindingFlags.NonPublic | BindingFlags.Instance);
        MethodInfo answer = typeof(FrontEndLodge).GetMethod("versionUpdateCallback", BindingFlags.NonPublic | BindingFlags.Instance);
        try
        {
            // With the version not expired, a new lodge creates no update popup.
            Assert.Null(popupOf.GetValue(new FrontEndLodge()));

            game.type("setbool is_version_expired true");
            FrontEndLodge lodge = new FrontEndLodge();
            PopupConfirmation popup = (PopupConfirmation)popupOf.GetValue(lodge);
            // The popup is built inactive and appears only after a frame has passed.
            Assert.False(popup.gameObject.active);
            game.frames(1);
            Assert.True(popup.gameObject.active);

            int mark = game.Log.Count;
            // Answering Ok opens the store page through Application.OpenURL and does not quit.
            answer.Invoke(lodge, new object[] { PopupResponse.Ok, string.Empty, string.Empty });
            Assert.Contains("Application.OpenURL: market://details?id=com.zenmetor.deerhuntnew", game.Log.Skip(mark));
            Assert.False(StandIn.QuitRequested);

            // A fresh lodge is used for the No answer, so no state left by the first answer
            // carries over.
            lodge = new FrontEndLodge();
            answer.Invoke(lodge, new object[] { PopupResponse.No, string.Empty, string.Empty });
            Assert.True(StandIn.QuitRequested);
        }
        finally
        {
            // Clears the quit request and the expired flag so that later lodges behave normally.
            StandIn.QuitRequested = false;
            game.type("setbool is_version_expired false");
            UnityEngine.Object.Destroy(root);
            game.frames(1);
        }
    }

    // The kill photo screen on the hunt's camera, with the content its prefabs would bring (the photo sprite, the buttons).
    class PhotoScreen : ScreenCapture
    {
        /// <summary>
        /// Exposes the base class's save button so the test can watch it appear, hide and go away.
        /// </summary>
        public GameObject saveButton { get { return mSaveButton; } }

        public override void init()
        {
            base.init();
            // Gives the capture prefab the sprite that shows the photo.
            mSpriteObject = mScreenCapturePrefab.AddComponent<SimpleSprite>();
        }

        public override void manageButtons()
        {
            // When buttons should show and none exist yet, creates plain objects under the nav
            // button names. The base logic then shows and hides them. For example, with
            // mShowButton true and no save button, both buttons are created once.
            if (mShowButton && mSaveButton == null)
            {
                mSaveButton = new GameObject("NavButton_save");
                mExitButton = new GameObject("NavButton_exit");
            }
            base.manageButtons();
        }
    }
}
