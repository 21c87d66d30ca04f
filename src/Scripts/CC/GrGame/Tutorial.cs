/*
 * A MainGame variant for the tutorial that adds a pen manager. The constructor enters the Preload
 * state and queues the pens' tutorial resources before loading everything. Once assets are loaded,
 * it creates the tutorial animal with collision disabled. It draws pens after the base 3D pass,
 * always ends in success, and queues adventure then challenge results.
 */
using UnityEngine;

public class Tutorial : MainGame
{
    private GrPenManager mPenManager;

    public Tutorial()
    {
        mPenManager = new GrPenManager();

        mState = eState.Preload;

        // mPenManager has to exist before this call, because loadResources adds its resources.
        loadResources();
    }

    ~Tutorial()
    {
    }
    
    public override void onAllAssetsLoaded()
    {
        base.onAllAssetsLoaded();

        mPenManager.createAnimalForTutorial(mAnimalManager);
        // Collision is switched off only after the tutorial animal has been created.
        mAnimalManager.setCollision(false);
    }

    public override void update(float deltaTime)
    {
        base.update(deltaTime);
    }
    
    public override void render3d()
    {
        base.render3d();
        
        mPenManager.renderPens();
    }
    
    public override void onGameFinish()
    {
        base.onGameFinish();
    }

    public override void determineEndState()
    {
        mEndState = eEndState.Success;
    }

    public override void destroy()
    {
        base.destroy();
        
        if (mPenManager != null)
        {
            mPenManager.destroy();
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

    protected override void exitLevel()
    {
        base.exitLevel();
    }

    protected override void setupResultsSequence()
    {
        // The results are cleared first, so only these two entries exist when the base setup runs.
        mResults.clear();
        mResults.addResults(ResultsSequence.eResultsType.Adventure);
        mResults.addResults(ResultsSequence.eResultsType.Challenge);
        base.setupResultsSequence();
    }

    private void loadResources()
    {
        mPenManager.addResourcesForTutorial(mAnimalManager);
        GrSingleton<GrResourceManager>.instance.loadAll();
    }
}
