// The start: plays the Unity engine's part for the game. It opens the first scene, FE_Bootup, with
// only the root objects its start classes stand on (Main with its UiManager and BundleManager, the
// Bootup object and FE_Bootup_Root), runs the frames, hands each line typed on standard input to the
// game's console and prints the game's log. No game logic lives here.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

public static class GameHost
{
    public const float FrameStep = 1.0f / 30.0f;

    // Finds src/Assets/Resources from the working directory or the program's folder upwards.
    public static string findResources()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "src", "Assets", "Resources");
                if (Directory.Exists(path))
                    return path;
            }
        }
        throw new DirectoryNotFoundException("src/Assets/Resources not found");
    }

    // The scene FE_Bootup: the objects that Main, BundleManager and Bootup look up by name.
    public static void openBootScene(string resourcesRoot, string dataPath)
    {
        StandIn.Reset();
        StandIn.ResourcesRoot = resourcesRoot;
        StandIn.DataPath = dataPath;
        Application.LoadLevel("FE_Bootup");
        StandIn.Frame(FrameStep);

        GameObject main = new GameObject("Main");
        child(main, "UiManager").AddComponent<UIManager>();
        child(main, "BundleManager").AddComponent<BundleManager>();
        main.AddComponent<Main>();

        // the loading screen that Main.Start finds by name, with the texts it fills
        GameObject loadingRoot = new GameObject("LoadingRoot");
        LoadingScreen_MainGUIO loading = loadingRoot.AddComponent<LoadingScreen_MainGUIO>();
        loading.titleText = child(loadingRoot, "TitleText").AddComponent<SpriteText>();
        loading.flavorText = child(loadingRoot, "FlavorText").AddComponent<SpriteText>();
        loading.tipText = child(loadingRoot, "TipText").AddComponent<SpriteText>();
        loading.loadingBar = child(loadingRoot, "LoadingBar").AddComponent<UIProgressBar>();
        RareHuntSearchUI search = child(loadingRoot, "RareHuntSearch").AddComponent<RareHuntSearchUI>();
        search.centeredText = child(search.gameObject, "CenteredText").AddComponent<SpriteText>();
        search.iconText = child(search.gameObject, "IconText").AddComponent<SpriteText>();
        search.icon = child(search.gameObject, "Icon").AddComponent<SimpleSprite>();

        GameObject root = new GameObject("FE_Bootup_Root");
        child(root, "UpdateSystemRoot");
        GameObject bootup = new GameObject("Bootup");
        child(bootup, "ConfigList").AddComponent<UIScrollList>();
        child(bootup, "Title").AddComponent<SpriteText>();
        bootup.AddComponent<Bootup>();
    }

    static GameObject child(GameObject parent, string name)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.parent = parent.transform;
        return gameObject;
    }

    // What the console's entry does with a typed line.
    public static void type(string line)
    {
        try
        {
            GrGuiController.instance.onCallback(GrGuiController.eCallback.Command, line);
        }
        catch (Exception e)
        {
            // as the engine does with an exception in a script's callback
            Debug.LogException(e);
        }
    }

    // The first scene is left once the boot is done; the console takes input from then on.
    public static bool bootDone()
    {
        return Application.loadedLevelName != "FE_Bootup";
    }

    public static int Main(string[] args)
    {
        string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
        StandIn.Log += (message, stack, type) =>
        {
            Console.WriteLine(type == LogType.Log ? message : string.Format("[{0}] {1}", type, message));
            if (type == LogType.Exception && !string.IsNullOrEmpty(stack))
                Console.WriteLine(stack);
        };
        openBootScene(findResources(), data);

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        bool inputEnded = false;
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                lines.Enqueue(line);
            inputEnded = true;
        });
        reader.IsBackground = true;
        reader.Start();

        int framesAfterInput = 0;
        int frame = 0;
        while (!StandIn.QuitRequested && framesAfterInput < 60)
        {
            StandIn.Frame(FrameStep);
            frame++;
            string line;
            if ((bootDone() || frame > 3000) && lines.TryDequeue(out line) && line.Trim().Length > 0)
                type(line.Trim());
            if (inputEnded && lines.IsEmpty)
                framesAfterInput++;
            else if (bootDone() && lines.IsEmpty)
                Thread.Sleep((int)(FrameStep * 1000));
        }
        // the player leaves: the device pauses the app and sends it to the background (where the game saves), then it quits
        GameObject main = GameObject.Find("Main");
        if (main != null && !StandIn.QuitRequested)
        {
            main.SendMessage("OnApplicationPause", true, SendMessageOptions.DontRequireReceiver);
            main.SendMessage("OnApplicationEnterBackground", null, SendMessageOptions.DontRequireReceiver);
            Application.Quit();
        }
        return 0;
    }
}
