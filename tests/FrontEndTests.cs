// Front-end jobs (trophy room, leaderboards, kill photo, front-end extras, debug modes) and the console's command groups.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("game")]
public class FrontEndTests
{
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
        FieldInfo renderGui = typeof(Main).GetField("mRenderGui", BindingFlags.NonPublic | BindingFlags.Instance);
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
        game.type("toggleLegends");

        Assert.Equal(0.0f, GrIPhoneProfiler.getProfilerAverage(GrIPhoneProfiler.Profile.CPUScript));
        game.type("toggleProfiler");
        game.frames(2);
        Assert.True(GrIPhoneProfiler.getProfilerAverage(GrIPhoneProfiler.Profile.CPUScript) > 0.0f);
        game.type("toggleProfiler");
        Assert.Equal(0.0f, GrIPhoneProfiler.getProfilerAverage(GrIPhoneProfiler.Profile.CPUScript));

        string hud = game.type("hud");
        Assert.Contains("Executing: hud.", hud);
        Assert.DoesNotContain("Exception", hud);
    }

    [Fact]
    public void AudioCommandsSetAndPrintEachChannelsVolumeAndStopAllStopsTheMusic()
    {
        GrAudioManager audio = GrSingleton<GrAudioManager>.instance;
        var channels = new[] { ("sfxvol", GrAudioManager.eAudioSourceType.Effect), ("envvol", GrAudioManager.eAudioSourceType.Environment),
                               ("musvol", GrAudioManager.eAudioSourceType.Music), ("uivol", GrAudioManager.eAudioSourceType.Ui) };
        foreach (var (command, type) in channels)
        {
            float before = audio.getAudioTypeVolume(type);
            Assert.Contains(type + " Volume: 0.25", game.type(command + " 0.25"));
            Assert.Equal(0.25f, audio.getAudioTypeVolume(type));
            Assert.Contains(type + " Volume: 0.25", game.type(command));
            game.type(command + " " + before);
        }

        AudioSource[] sources = Main.instance.GetComponentsInChildren<AudioSource>();
        Assert.Contains(sources, s => s.isPlaying);
        game.type("audiostopall");
        game.frames(60);
        Assert.DoesNotContain(sources, s => s.isPlaying);
        audio.play2d(GrAudioManager.eAudioSourceType.Music, "MUSIC_FRONTEND");
    }

    [Fact]
    public void QualityCommandsStepTheQualityLevelAndTheMipmapLimit()
    {
        QualityLevel level = QualitySettings.currentLevel;
        Assert.Contains("Current quality settings: " + (int)(level - 1), game.type("qdec"));
        Assert.Equal(level - 1, QualitySettings.currentLevel);
        game.type("qinc");
        Assert.Equal(level, QualitySettings.currentLevel);

        int limit = QualitySettings.masterTextureLimit;
        Assert.Contains("Max Mipmap Level: " + (limit + 1), game.type("qmmlinc"));
        game.type("qmmldec");
        Assert.Equal(limit, QualitySettings.masterTextureLimit);
        QualitySettings.masterTextureLimit = 0;
        game.type("qmmldec");
        Assert.Equal(0, QualitySettings.masterTextureLimit);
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

        int collections = GC.CollectionCount(GC.MaxGeneration);
        game.type("gccollect");
        Assert.True(GC.CollectionCount(GC.MaxGeneration) > collections);
        Assert.Contains("Collection Count " + GC.MaxGeneration + " = " + GC.CollectionCount(GC.MaxGeneration), game.type("gcprint"));
    }

    [Fact]
    public void LocCommandSwitchesTheLanguageAndTestModeAndNeedsALanguage()
    {
        GrLocalizationManager loc = GrSingleton<GrLocalizationManager>.instance;
        SystemLanguage language = loc.currentLanguage;
        string okay = loc.localize("core:generic_okay");

        Assert.Contains("Error: Command 'loc' - Expected loc <language>.", game.type("loc"));
        game.type("loc keys");
        game.frames(30);
        Assert.Equal(SystemLanguage.Unknown, loc.currentLanguage);
        Assert.NotEqual(okay, loc.localize("core:generic_okay"));
        game.type("loc " + language);
        game.frames(30);
        Assert.Equal(language, loc.currentLanguage);
        Assert.Equal(okay, loc.localize("core:generic_okay"));

        game.type("loc test");
        Assert.True(loc.isTesting);
        game.type("loc test");
        Assert.False(loc.isTesting);
    }
}
