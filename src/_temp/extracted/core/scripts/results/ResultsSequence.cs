/*
 * Runs results screens one at a time in the order they were added. addResults builds a screen for
 * a type, hooks its dismiss callback and calls initPreHunt; openNext drops leading screens whose
 * shouldOpen is false and opens the first one left. When a screen dismisses itself,
 * onScreenDismissed destroys and removes it and calls openNext again, so the chain keeps going
 * until the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultsSequence
{
    public enum eResultsType
    {
        Adventure,
        Stampede,
        Challenge,
        LevelUp,
        DailyBonus,
        TrophyComplete,
        ResultsStampedeReplay,
		RareHuntTrophy,
		FacebookOption,
		TwitterOption,
	};

    /// <summary>
    /// The screen on show; it stays at the front of mResultsList until it is dismissed.
    /// </summary>
    private ResultsScreenBase           mActiveScreen;
    private List<ResultsScreenBase>     mResultsList;

    public ResultsSequence()
    {
        mResultsList = new List<ResultsScreenBase>();
    }

    public void destroy()
    {
        clear();
    }

    public ResultsScreenBase addResults(eResultsType type)
    {
        ResultsScreenBase newResults = null;

        // A type with no case leaves newResults null, so nothing is queued and null is returned.
        switch (type)
        {
            case eResultsType.Adventure:
                newResults = new ResultsMenu();
                break;
            case eResultsType.Stampede:
                newResults = new ResultsStampede();
                break;
            case eResultsType.Challenge:
                newResults = new ChallengeResults();
                break;
            case eResultsType.LevelUp:
                newResults = new ResultsLevelUp();
                break;
            case eResultsType.DailyBonus:
                newResults = new ResultsDailyBonus();
                break;
            case eResultsType.TrophyComplete:
                newResults = new ResultsTrophyComplete();
                break;
            case eResultsType.ResultsStampedeReplay:
                newResults = new ResultsStampedeReplay();
                break;

			case eResultsType.RareHuntTrophy:
				newResults = new ResultRareHuntTrophy();
				break;

			case eResultsType.FacebookOption:
				newResults = new ResultFacebookOption();
				break;

			case eResultsType.TwitterOption:
				newResults = new ResultTwitterOption();
				break;
        }

        if (newResults != null)
        {
            mResultsList.Add(newResults);
            newResults.onDismissedCallback = onScreenDismissed;
            newResults.initPreHunt();
        }

        return newResults;
    }

    public void clear()
    {
		if (mActiveScreen != null)
		{
			mActiveScreen.destroy();
			mActiveScreen = null;

		}

		for (int i = 0 ; i < mResultsList.Count ; i++ )
		{
			mResultsList[i].destroy();
		}

		mResultsList.Clear ();
	}

    public bool openNext()
    {
        // Calling openNext while a screen is up works as a skip: dismissing it already opens the
        // following screen through onScreenDismissed, so this branch only reports whether any
        // remain.
        if (mActiveScreen != null)
        {
            onScreenDismissed(mActiveScreen);
            return !isFinished();
        }
     
        // Skipped screens are removed without being destroyed.
        while (mResultsList.Count > 0 && !mResultsList[0].shouldOpen())
        {
            mResultsList.RemoveAt(0);
        }
        
        // Runs on every call that reaches this point, even when nothing is left to open.
        GrSingleton<GrResourceManager>.instance.clearAll();

        if (!isFinished())
        {
            mActiveScreen = mResultsList[0];
            mActiveScreen.open();
            return true;
        }
        return false;
    }

    public bool isFinished()
    {
        return mResultsList.Count == 0;
    }

    public void update()
    {
        if (mActiveScreen != null)
        {
            mActiveScreen.update();
        }
    }

    private void onScreenDismissed(ResultsScreenBase screen)
    {
        // The active slot is cleared only if it holds the dismissed screen, so a screen that
        // dismisses out of turn does not drop the one on show.
        if (mActiveScreen == screen)
        {
            mActiveScreen = null;
        }

        screen.destroy();
        mResultsList.Remove(screen);
        // Re-entering openNext here is what chains the screens together.
        openNext();
    }
}
