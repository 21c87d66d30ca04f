// The game booted as the host boots it (host/Program.cs), shared by the tests of the "game" collection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class Game
{
    public readonly List<string> Log = new List<string>();
    public string DataPath { get; private set; }

    public Game()
    {
        // Only plain log messages are stored as they are; every other type is prefixed as "[Type]
        // ", which is what tests look for when they check for "[Exception]".
        StandIn.Log += (message, stack, type) => Log.Add(type == LogType.Log ? message : "[" + type + "] " + message);
        boot(freshDataPath());
    }

    // A new data folder; unless a test wants the first launch's tutorial, the player's user settings there turn
    // the tutorials off (the game's `tutorials` setting), so that the boot reaches the lodge.
    public static string freshDataPath(bool tutorials = false)
    {
        string path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(path, "files"));
        if (!tutorials)
            File.WriteAllText(Path.Combine(path, "files", "user_settings.xml"), "<settings><item><id>tutorials</id><value>False</value></item></settings>");
        return path;
    }

    // Opens FE_Bootup and runs frames until the first scene (the lodge) is loaded and the bundle jobs are done.
    public void boot(string dataPath, string firstScene = "FE_Lodge")
    {
        DataPath = dataPath;
        GameHost.openBootScene(GameHost.findResources(), dataPath);
        // The wait is capped at 3000 frames and does not fail if the lodge never loads. The 30
        // frames after it let the first scene settle either way.
        for (int frame = 0; frame < 3000; frame++)
        {
            StandIn.Frame(GameHost.FrameStep);
            if (Application.loadedLevelName == firstScene && BundleManager.instance != null && !BundleManager.instance.isBusy())
                break;
        }
        frames(30);
    }

    public void frames(int count)
    {
        for (int i = 0; i < count; i++)
            StandIn.Frame(GameHost.FrameStep);
    }

    // Types a console command as the host does and runs a frame; returns what the log got meanwhile.
    public string type(string command)
    {
        // Only log lines added after this mark are returned, so earlier output from the shared
        // game is left out.
        int mark = Log.Count;
        GameHost.type(command);
        frames(1);
        return string.Join("\n", Log.Skip(mark));
    }

    // Fires a control's callback through GrGuiController, as its button would.
    public string fire(GrGuiController.eCallback callback, string arg)
    {
        int mark = Log.Count;
        GrGuiController.instance.onCallback(callback, arg);
        frames(1);
        return string.Join("\n", Log.Skip(mark));
    }

    public static PlayerProfile profile { get { return Main.instance.playerProfile; } }
}

/// <summary>
/// Every test in the "game" collection shares one booted Game, so each test must undo the profile
/// and scene changes it makes.
/// </summary>
[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<Game>
{
}
