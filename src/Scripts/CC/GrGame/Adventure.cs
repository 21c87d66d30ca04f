/*
 * A game mode that adds animal pens to the main game. The constructor queues tutorial resources
 * when the current tutorial brings its own animals, onAllAssetsLoaded then fills the scene from
 * the tutorial, the current mission or the pens, and extendTime runs the mating call that brings
 * animals back. The debug pair showPensForAnimal then spawnAnimalInPen remembers an animal name
 * and places that animal in a chosen pen.
 */
using UnityEngine;

public class Adventure : MainGame
{
    private GrPenManager mPenManager;
    private string mDebugAnimalName;

    public Adventure()
    {
        mPenManager = new GrPenManager();

        mState = eState.Preload;

        // Only the tutorial case starts loading here; the same check later picks the tutorial
        // animals once all assets are in.
        if (hasTutorialAnimals())
        {
            mPenManager.addResourcesForTutorial(mAnimalManager);
            GrSingleton<GrResourceManager>.instance.loadAll();
        }
    }

    ~Adventure()
    {
    }

    public override void onAllAssetsLoaded()
    {
        base.onAllAssetsLoaded();

        // Exactly one source fills the scene, checked in this order: tutorial animals, then the
        // current mission, else the pens' own animals.
        if (hasTutorialAnimals())
        {
            mPenManager.createAnimalForTutorial(mAnimalManager);
        }
        else if (Main.instance.playerProfile.currentMission != null)
        {
            mPenManager.createMissionAnimals(mAnimalManager);
        }
        else
        {
            mPenManager.initializePens(mAnimalManager);
        }
        // Collision is switched off for the animals created above; debug-spawned animals get the
        // same after their creation.
        mAnimalManager.setCollision(false);
    }

    public override void render3d()
    {
        base.render3d();

        mPenManager.renderPens();
    }

    public override void destroy()
    {
        base.destroy();

        if (mPenManager != null)
        {
            mPenManager.destroy();
        }
    }

    // the mating call: animals run back towards their pens, and the missing targets come back along the escape paths
    public override void extendTime()
    {
        base.extendTime();

        mPathManager.revesePaths(true);
        mAnimalManager.doMatingCall();
        GrInGameMission mission = Main.instance.playerProfile.currentMission;
        // With 5 targets per scene and 3 still active, 2 animals are brought back along the
        // reversed paths.
        int missing = (int)mission.targetsPerScene - mAnimalManager.getActiveTargetCount(mission);
        if (missing > 0)
        {
            mAnimalManager.getAnimalsBack(mission, mPathManager, missing);
        }
        // Paths stay reversed only while the mating call is active; otherwise they are turned back
        // at once.
        if (mAnimalManager.isMatingActive)
        {
            setState(eState.MatingCall);
        }
        else
        {
            mPathManager.revesePaths(false);
        }
    }

    public GrPen getPenById(int id)
    {
        return mPenManager.getPenById(id);
    }

    public GrPenManager penManager
    {
        get { return mPenManager; }
    }

    // debug: lists the pens in the hud to spawn the animal in
    public void showPensForAnimal(string animalName)
    {
        if (GrSingleton<GrAnimalFactory>.instance.getAnimalData(animalName) == null)
        {
            GrDebug.warning("Unknown animal: " + animalName);
            return;
        }
        mDebugAnimalName = animalName;
        mInGameHud.createPenListButtons(mPenManager);
    }

    public void spawnAnimalInPen(int id)
    {
        GrPen pen = getPenById(id);
        // Nothing spawns until showPensForAnimal has stored a known animal name.
        if (pen == null || string.IsNullOrEmpty(mDebugAnimalName))
        {
            return;
        }
        GrAnimal animal = mPenManager.createAnimal(pen, mAnimalManager, mDebugAnimalName);
        mShaderManager.setShaderStateToAnimal(animal);
        animal.setCollision(false);
    }

    public void spawnAnimalsInAll()
    {
        GrPen[] pens = mPenManager.pens;
        for (int i = 0; i < pens.Length; i++)
        {
            spawnAnimalInPen(pens[i].getInstanceId());
        }
    }

    // a tutorial that places its own animals in the pens
    private bool hasTutorialAnimals()
    {
        GrTutorial tutorial = GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
        return tutorial != null && tutorial.TutorialData.animals.Count > 0;
    }

    protected override void setupResultsSequence()
    {
        // The list is cleared first so that repeated setups don't stack results, and the base
        // setup runs only after these five are added.
        mResults.clear();
        mResults.addResults(ResultsSequence.eResultsType.Adventure);
        mResults.addResults(ResultsSequence.eResultsType.RareHuntTrophy);
        mResults.addResults(ResultsSequence.eResultsType.Challenge);
        mResults.addResults(ResultsSequence.eResultsType.TrophyComplete);
        mResults.addResults(ResultsSequence.eResultsType.FacebookOption);
        base.setupResultsSequence();
    }
}
