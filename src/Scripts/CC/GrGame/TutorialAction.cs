/*
 * Runs one action taken from a tutorial element and tracks whether it is done. The action kind and
 * parameter are copied from the element at construction. onEvent finishes a CompleteWave action
 * when a WaveCompleted event arrives. update performs the immediate actions on the current game's
 * HUD or the current tutorial and marks them finished in the same call. Actions handled in neither
 * method never finish, and SaveAndContinue leaves the flag unset.
 */
using UnityEngine;

public class TutorialAction 
{
    private GrTutorialElements.eAction mAction;
    private GrTutorialElements mElement;
    private string mParam;
    private bool mIsFinished;
    
    public TutorialAction(GrTutorialElements element)
    {
        mElement = element;
        mAction = mElement.action;
        mParam = mElement.actionParam;
        mIsFinished = false;
    }

    ~TutorialAction()
    {
    }

    public bool isFinished()
    {
        return mIsFinished;
    }

    public void onEvent(GrTutorialManager.eEvent newEvent)
    {
        // Only CompleteWave reacts to events; every other action ignores them.
        switch (mAction)
        {
            case GrTutorialElements.eAction.CompleteWave:
                if (newEvent == GrTutorialManager.eEvent.WaveCompleted)
                    mIsFinished = true;
                break;
            default:
                break;
        }
    }

    public void update()
    {
        switch (mAction)
        {
            case GrTutorialElements.eAction.HideInventory:
                {
                    // The inventory is hidden only when the current mode is a MainGame, but the
                    // action finishes either way.
                    MainGame game = Main.instance.currentGameMode as MainGame;
                    if (game != null)
                    {
                        game.gameHUD.showInventory(false);
                    }
                    mIsFinished = true;
                }
                break;
            case GrTutorialElements.eAction.HideAllButtons:
            {
                // These button and xray actions expect a current tutorial and act on it
                // immediately.
                GrTutorial currentTutorial = GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
                GrDebug.assert(currentTutorial != null);
                {
                    currentTutorial.setAllButtonsVisible(false);
                    mIsFinished = true;
                }
            }
                break;
            case GrTutorialElements.eAction.PushButtonGroup:
            {
                GrTutorial currentTutorial = GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
                GrDebug.assert(currentTutorial != null);
                {
                    currentTutorial.pushButtonGroup();
                    mIsFinished = true;
                }
            }
                break;
            case GrTutorialElements.eAction.PopButtonGroup:
            {
                GrTutorial currentTutorial = GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
                GrDebug.assert(currentTutorial != null);
                {
                    currentTutorial.popButtonGroup();
                    mIsFinished = true;
                }
            }
                break;
            case GrTutorialElements.eAction.HideCurrentButtonGroup:
            {
                GrTutorial currentTutorial = GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
                GrDebug.assert(currentTutorial != null);
                {
                    currentTutorial.setCurrentGroupsButtonsVisible(false);
                    mIsFinished = true;
                }
            }
                break;
            case GrTutorialElements.eAction.DisableAllButtons:
            {
                GrTutorial currentTutorial = GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
                GrDebug.assert(currentTutorial != null);
                {
                    currentTutorial.setAllButtonsEnabled(false);
                    mIsFinished = true;
                }
            }
                break;
            case GrTutorialElements.eAction.InfiniteXray:
            {
                GrTutorial currentTutorial = GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
                GrDebug.assert(currentTutorial != null);
                {
                    currentTutorial.setInfiniteXray(true);
                    mIsFinished = true;
                }
            }
                break;
            case GrTutorialElements.eAction.SetBulletTimePrecision:
                {
                    GrTutorial currentTutorial = GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
                    GrDebug.assert(currentTutorial != null);

                    GrMissionManager.ePrecision precision;
                    // A parameter that does not parse logs an error, but the action still applies
                    // the precision value and finishes.
                    if (!GrUtils.stringToEnum<GrMissionManager.ePrecision>(mParam, out precision))
                    {
                        GrDebug.error(string.Format("Invalid precision '{0}'.", mParam));
                    }

                    currentTutorial.setPrecision(precision);
                    mIsFinished = true;
                }
                break;
            case GrTutorialElements.eAction.SaveAndContinue:
            {
                GrTutorial currentTutorial = GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
                
                // Make sure to check if the chamling has completed the tutorial first
                // so that the animal won't be locked by the tutorial
                currentTutorial.checkAchievement();

                // To make sure that there won't be locked animals,
                // do not check for achievement after this point
                GrInGameMission currentIGM = Main.instance.playerProfile.currentMission;
                // Marks the in-game mission finished and records the current tutorial as
                // completed. The name is read here, before CurrentTutorial is set to null below.
                if (currentIGM != null)
                {
                    currentIGM.isFinished = true;
                    Main.instance.playerProfile.tutorialData.setCompleted(GrSingleton<GrTutorialManager>.instance.CurrentTutorial.TutorialData.TutorialName);
                }

                // Prevent anything from running
                GrSingleton<GrTutorialManager>.instance.PauseTutorialSystem = true;
                // Both pause flags are set and the current tutorial is cleared, so the tutorial
                // system stops driving the game.
                GrSingleton<GrTutorialManager>.instance.PauseUpdate = true;
                GrSingleton<GrTutorialManager>.instance.CurrentTutorial = null;
                GrSingleton<GrTutorialMessageSystem>.instance.clearCompleteData();

                // Enable checking of tutorial message clear achievement
                if (currentIGM != null)
                {
                    currentIGM.isFinished = false;
                }
                
                // Save profile
                Main.instance.playerProfile.save();
                
                // Continue with our normal lives
                GrDebug.log("Saved and continued ");
            }
                break;
            case GrTutorialElements.eAction.DestroyInventoryScreen:
                {
                    // Performs the same steps as HideInventory, hiding the HUD inventory and
                    // finishing.
                    MainGame game = Main.instance.currentGameMode as MainGame;
                    if (game != null)
                    {
                        game.gameHUD.showInventory(false);
                    }
                    mIsFinished = true;
                }
                break;
            case GrTutorialElements.eAction.EnableCameraButtons:
                {
                    MainGame game = Main.instance.currentGameMode as MainGame;
                    if (game != null)
                    {
                        // Passes -1 to the HUD's camera-button call and finishes whether or not a
                        // MainGame is running.
                        game.gameHUD.showCameraButtons(-1);
                    }
                    mIsFinished = true;
                }
                break;
            default:
                break;
        }
    }
}
