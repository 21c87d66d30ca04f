/*
 * Handles taps on the lodge front-end buttons and routes them by controlId to the options,
 * credits, trophy, Game Center or next-scene actions. It works through the current game mode, cast
 * to FrontEndLodge, which owns the option and trophy screens. The credits screen is created and
 * ticked here. The static onLoadFlag blocks reopening options or credits while one of them is
 * open.
 */
using UnityEngine;

public class Lodge_MainGUIO : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares it: 0 means nothing open, 1 means options, and 2 means
    /// credits. While it is above 0, options and credits taps are ignored.
    /// </summary>
    public static int onLoadFlag;

    public UIButton optionButton;

    public UIButton creditsButton;

    public UIButton trophyButton;

    public UIButton startButton;

    public GrCredits mCredits;

    public UIButton pressedBtn;

    public void inputEvent(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // Taps on targets that are not UIButtons leave pressedBtn null and are ignored.
            this.pressedBtn = (ptr.targetObj as UIButton);

			if (this.pressedBtn != null) {
				this.parseControlId (this.pressedBtn.controlId);
			}
        }
    }

    public bool isCreditsScreen()
    {
        return this.mCredits != null;
    }

    public void destroyCreditsScreen()
    {
        if (this.mCredits != null)
        {
            // Tears down the credits screen, then drops the reference so isCreditsScreen reports
            // false and Update stops ticking it.
            this.mCredits.destroy(null, string.Empty);
        }
        this.mCredits = null;
    }

    public void createCreditsScreen()
    {
        // The direct cast passes null through but throws if the current mode is some other type.
        FrontEndLodge frontEndLodge = (FrontEndLodge)Main.instance.currentGameMode;
        if (frontEndLodge != null)
        {
            // Closes the trophy screen before showing credits.
            frontEndLodge.destroyTrophyScreen();
            this.mCredits = new GrCredits();
            this.mCredits.init();
        }
    }

    public void createOptionScreen()
    {
        FrontEndLodge frontEndLodge = (FrontEndLodge)Main.instance.currentGameMode;
        if (frontEndLodge != null)
        {
            frontEndLodge.destroyTrophyScreen();
            frontEndLodge.createOptionScreen();
        }
    }

    public void createTrophyScreen()
    {
        FrontEndLodge frontEndLodge = (FrontEndLodge)Main.instance.currentGameMode;
        if (frontEndLodge != null)
        {
            frontEndLodge.destroyOptionScreen();
            frontEndLodge.createTrophyScreen();
        }
    }

    /// <summary>
    /// Switches on pressedBtn.controlId, not on the controlId argument, so pressedBtn must be set
    /// before calling.
    /// </summary>
    public void parseControlId(string controlId)
    {
        if (GrSingleton<GrOnScreenButtonInfo>.exists())
        {
            GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = pressedBtn.name;
        }

        FrontEndLodge frontEndLodge = (FrontEndLodge)Main.instance.currentGameMode;
        string value = this.pressedBtn.controlId;
        switch (value)
        {
        case "GUI_FE_OPTIONS":
            if (onLoadFlag > 0)
            {
                break;
            }
            onLoadFlag = 1;
            
            this.createOptionScreen();
            break;
        case "GUI_FE_CREDITS":
            if (onLoadFlag > 0)
            {
                break;
            }
            onLoadFlag = 2;

            this.createCreditsScreen();
            break;
        case "GUI_FE_TROPHIES":
            // Trophies reset the flag, which allows options or credits to be opened again.
            onLoadFlag = 0;

            this.createTrophyScreen();
            break;
        case "GUI_FE_GAMECENTER_LEADERBOARD":
            if (frontEndLodge != null)
            {
                frontEndLodge.destroyOptionScreen();
                frontEndLodge.destroyTrophyScreen();
            }
            // Closes the lodge overlays, logs the analytics event, pushes achievements, and only
            // then opens the Game Center leaderboards.
            Main.instance.flurry.logEvent(GrFlurry.eEvent.OpenGC, "Leaderboards");

            GrSingleton<GrMeritsManager>.instance.ForceUpdateAchievementGC = true;
            GrSingleton<GrMeritsManager>.instance.sendAchievementsOnPlayerLogIn();

            GrSingleton<GrGameCenter>.instance.showLeaderboards();
            break;
        case "GUI_FE_GAMECENTER_ACHIEVEMENT":
            if (frontEndLodge != null)
            {
                frontEndLodge.destroyOptionScreen();
                frontEndLodge.destroyTrophyScreen();
            }
            Main.instance.flurry.logEvent(GrFlurry.eEvent.OpenGC, "Achievements");
            
            GrSingleton<GrMeritsManager>.instance.ForceUpdateAchievementGC = true;
            GrSingleton<GrMeritsManager>.instance.sendAchievementsOnPlayerLogIn();

            GrSingleton<GrGameCenter>.instance.showAchievements();
            break;
        case "GUI_FE_NEXT":
            onLoadFlag = 0;

            // Hides the active avatar before switching scenes.
            GrSingleton<GrAvatarManager>.instance.getActiveAvatar().setVisible(false);
            Main.instance.loadScene("FE_Main2");
            break;
        case "GUI_FE_ICLOUD":         
            break;
        }
    }

    private void Update()
    {
        if (this.mCredits != null)
        {
            // The credits screen is a plain object, not a component, so it is advanced here each
            // frame.
            this.mCredits.update(Time.deltaTime);
        }
    }

    private void Start()
    {
        // Routes all four buttons to inputEvent. Buttons not assigned in the inspector are
        // skipped.
        this.setButtonInputDelegate(this.optionButton, new EZInputDelegate(this.inputEvent));
        this.setButtonInputDelegate(this.trophyButton, new EZInputDelegate(this.inputEvent));
        this.setButtonInputDelegate(this.startButton, new EZInputDelegate(this.inputEvent));
        this.setButtonInputDelegate(this.creditsButton, new EZInputDelegate(this.inputEvent));
    }

    private void setButtonInputDelegate(UIButton button, EZInputDelegate del)
    {
        if (button != null)
        {
            button.SetInputDelegate(del);
        }
    }
}
