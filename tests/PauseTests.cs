/*
 * Builds the pause menu's root object by hand and drives PauseMenu by tapping its nav buttons,
 * which are found by control id. The confirmation popup is answered by calling its private
 * guiCallback. For the exit test, the menu is backed by a HUD made without its constructor, and
 * Main's current mode and UIManager's invoke callback are swapped for the call and restored
 * afterwards, so the scene request is only recorded. Every test destroys its menu in a finally
 * block.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Job 9: the hunt's pause menu (PauseMenu, PauseMenu_MainGUIO): resume, options, exit. The hunt and the
// menu's prefab are scene content, so the menu's root is built from the parts its script uses, and the
// hunt's HUD (InGameHud, whose onPressExit the menu calls) stands without its hunt objects.
[Collection("game")]
public class PauseTests
{
    /// <summary>
    /// Used for the private fields and methods of the menu, popup, HUD and managers that the tests
    /// reach by reflection.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    readonly Game game;

    /// <summary>
    /// The shared Game fixture supplies the frames, the log and the data folder.
    /// </summary>
    public PauseTests(Game game)
    {
        this.game = game;
    }

    // The PauseRoot prefab: the menu script, its exit animation, title and the nav buttons Start makes.
    static PauseMenu_MainGUIO pauseRoot()
    {
        GameObject root = new GameObject("PauseRoot");
        // The exit animation is an empty clip with the expected name and a length of 0.2 seconds,
        // well under the 30 frames the tests run.
        root.AddComponent<Animation>().clip = new AnimationClip { name = "PauseLoad_ExitPause", length = 0.2f };
        PauseMenu_MainGUIO gui = root.AddComponent<PauseMenu_MainGUIO>();
        gui.titleText = part<SpriteText>(root, "Title");
        gui.prefabHuntInfo = part<Hunt_Info>(root, "HuntInfo");
        gui.prefabNavButton = part<UIButton>(root, "NavButton");
        part<SpriteText>(gui.prefabNavButton.gameObject, "Text");
        // The hunt info and the trophy both attach to the root itself.
        gui.huntAttach = gui.trophyAttach = root.transform;
        // Call ids and localization keys are paired by index. The attach points are made from the
        // ids, so each button has a child named after its id.
        gui.buttonCall = new[] { "GUI_PAUSE_RESUME", "GUI_PAUSE_OPTIONS", "GUI_PAUSE_EXIT", "GUI_PAUSE_CHALLENGES" };
        gui.buttonLocKeys = new[] { "core:resume", "core:options", "core:generic_exit", "core:challenges" };
        gui.buttonAttach = gui.buttonCall.Select(c => part<Transform>(root, c)).ToArray();
        gui.buttonList = new UIButton[4];
        return gui;
    }

    static T part<T>(GameObject parent, string name) where T : Component
    {
        GameObject part = new GameObject(name);
        part.transform.parent = parent.transform;
        // A Transform cannot be added as a component, and every GameObject already has one, so the
        // new object's own transform is returned.
        return typeof(T) == typeof(Transform) ? (T)(Component)part.transform : part.AddComponent<T>();
    }

    static UIButton button(PauseMenu_MainGUIO gui, string id)
    {
        // First throws if no button has that id yet, which is why each test runs two frames before
        // its first tap.
        return gui.buttonList.First(b => b.controlId == id);
    }

    // The confirmation popup's Yes/No, as its GUI answers (PopupBase_GUI.sendResponse -> guiCallback).
    static void answer(PauseMenu menu, bool yes)
    {
        object popup = typeof(PauseMenu).GetField("mPopup", Private).GetValue(menu);
        // A response of true answers Yes and false answers No.
        typeof(PopupBase).GetMethod("guiCallback", Private).Invoke(popup, new object[] { new PopupResponse(yes) });
    }

    [Fact]
    public void Exit_ConfirmedSavesTheProfileAndAsksForTheFrontEnd()
    {
        PauseMenu_MainGUIO gui = pauseRoot();
        PauseMenu menu = new PauseMenu(gui.gameObject);
        InGameHud hud = (InGameHud)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(InGameHud));
        // Only the HUD's pause menu field is set; it is what the HUD's exit handler reaches.
        typeof(InGameHud).GetField("mPauseMenu", Private).SetValue(hud, menu);
        // Binds the HUD's private onPressExit as the menu's delegate type, so the replacement
        // handler below can call it.
        PauseMenu.OnButtonPress onPressExit = (PauseMenu.OnButtonPress)Delegate.CreateDelegate(typeof(PauseMenu.OnButtonPress), hud, "onPressExit");
        string scene = null;
        FieldInfo invoke = typeof(UIManager).GetField("mInvoke", Private), mode = typeof(Main).GetField("mCurrentMode", Private);
        // The hunt's game mode asks for the front end; the request is caught so that the lodge stays.
        menu.onPressExit = () =>
        {
            // The current mode and the invoke callback are saved before they are replaced, and the
            // finally block restores both even if the exit throws.
            object gameMode = mode.GetValue(Main.instance), onControl = invoke.GetValue(UIManager.instance);
            // A blank Adventure makes the current mode a hunt mode for the length of the call.
            mode.SetValue(Main.instance, System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Adventure)));
            // Records the request as "id arg" and returns true, so the request counts as handled
            // and the lodge stays.
            UIManager.instance.setInvokeCallback((id, arg) => { scene = id + " " + arg; return true; });
            try
            {
                onPressExit();
            }
            finally
            {
                mode.SetValue(Main.instance, gameMode);
                invoke.SetValue(UIManager.instance, onControl);
            }
        };
        string saved = Path.Combine(game.DataPath, "files", "auto.bin");
        try
        {
            game.frames(2);
            // The save file's write time is read first, so a save made by the exit shows up as a
            // later time.
            DateTime before = File.GetLastWriteTimeUtc(saved);
            int mark = game.Log.Count;

            button(gui, "GUI_PAUSE_EXIT").Tap();
            // Tapping Exit opens a confirmation instead of leaving right away.
            Assert.True(menu.isPopupBusy());
            answer(menu, true);
            game.frames(30);

            Assert.Equal("GUI_LOADSCENE FE_Main2", scene);
            Assert.Contains(game.Log.Skip(mark), l => l.Contains("Saved profile"));
            Assert.True(File.GetLastWriteTimeUtc(saved) > before);
            // Unity's equality makes a destroyed object compare equal to null, so this checks that
            // the menu root was destroyed.
            Assert.True(gui == null);
            Assert.DoesNotContain(game.Log.Skip(mark), l => l.StartsWith("[Exception]"));
            Assert.Equal("FE_Lodge", Application.loadedLevelName);
        }
        finally
        {
            menu.destroy();
        }
    }

    [Fact]
    public void Pause_ExitAnsweredNoStaysPausedOptionsSaveOnCloseResumeContinues()
    {
        GameObject options = (GameObject)Resources.Load("Core/Prefabs/PopupOptions", typeof(GameObject));
        // The options popup's prefab gets an Option_Menu if it has none, because tapping Options
        // opens that prefab.
        if (options.GetComponentInChildren<Option_Menu>() == null)
            options.AddComponent<Option_Menu>();
        PauseMenu_MainGUIO gui = pauseRoot();
        PauseMenu menu = new PauseMenu(gui.gameObject);
        string pressed = "";
        menu.onPressContinue = () => pressed += "continue";
        menu.onPressExit = () => pressed += "exit";
        try
        {
            game.frames(2);
            button(gui, "GUI_PAUSE_EXIT").Tap();
            answer(menu, false);
            game.frames(30);
            Assert.False(menu.isPopupBusy());
            // After No, the popup is closed and Resume is still enabled, so the menu stays paused.
            Assert.True(button(gui, "GUI_PAUSE_RESUME").controlIsEnabled);

            button(gui, "GUI_PAUSE_OPTIONS").Tap();
            Assert.True(menu.isOptionScreen());
            int mark = game.Log.Count;
            button(gui, "GUI_PAUSE_RESUME").Tap();
            Assert.False(menu.isOptionScreen());
            Assert.Contains(game.Log.Skip(mark), l => l.Contains("Saved profile"));
            // Resuming saves at once, but the continue handler has not run yet; it runs during the
            // frames that follow.
            Assert.Equal("", pressed);
            game.frames(30);
            Assert.Equal("continue", pressed);
            // Once resumed, the menu's Exit button is disabled.
            Assert.False(button(gui, "GUI_PAUSE_EXIT").controlIsEnabled);
        }
        finally
        {
            menu.destroy();
        }
    }

    [Fact]
    public void Challenges_ShowTheActiveChallengesAndASecondTapClosesThem()
    {
        GameObject item = (GameObject)Resources.Load("Core/GUI/Store/Prefabs/ListItem_Challenge", typeof(GameObject));
        // The list item prefab gets three description texts, three status texts and no check marks
        // or sheens, if an earlier test has not already added them.
        if (item.GetComponentInChildren<ChallengePanel>() == null)
        {
            ChallengePanel prefab = item.AddComponent<ChallengePanel>();
            prefab.challengeDesc = Enumerable.Range(0, 3).Select(i => part<SpriteText>(item, "Desc" + i)).ToArray();
            prefab.challengeStatus = Enumerable.Range(0, 3).Select(i => part<SpriteText>(item, "Status" + i)).ToArray();
            prefab.checkMarks = new SimpleSprite[0];
            prefab.sheen = new Event_ChallengeComplete[0];
        }
        PauseMenu_MainGUIO gui = pauseRoot();
        PauseMenu menu = new PauseMenu(gui.gameObject);
        try
        {
            game.frames(2);
            button(gui, "GUI_PAUSE_CHALLENGES").Tap();
            GrMerits first = GrSingleton<GrChallengeGroupManager>.instance.getActiveMerits()[0];
            Assert.NotEmpty(first.getInfo());
            // The first active merit's info and progress must fill the panel's first row.
            Assert.Equal(first.getInfo(), gui.challengePanel.challengeDesc[0].Text);
            Assert.Equal(first.getInfoProgress(), gui.challengePanel.challengeStatus[0].Text);
            button(gui, "GUI_PAUSE_CHALLENGES").Tap();
            // A second tap destroys the panel, which Unity's null equality shows.
            Assert.True(gui.challengePanel == null);
        }
        finally
        {
            menu.destroy();
        }
    }
}
