/*
 * Owns one manager per mission config file and hands them out as a singleton, so other mission
 * code reaches tables through GrMissionTableReader.instance. startLoading requests each config
 * from the ConfigMission bundle asynchronously and routes it to that manager's loader.
 * Missions.xml and HuntRequirements.xml both feed GrMissionDataManager, through different
 * callbacks.
 */
using UnityEngine;

/// <summary>
///     This class handles the reading of all the game mission data separated accross the following configs:
/// 
///     PenTable.xml
///     PickUpItems.xml
///     AnimalTables.xml
///     MissionRules.xml
///     Missions.xml
///     HuntRequirements.xml
/// </summary>
public class GrMissionTableReader : GrSingleton<GrMissionTableReader>
{
    GrMissionRuleManager            mRuleManager;
    GrAnimalTableManager            mAnimalManger;
    GrMissionDataManager            mMissionDataManager;
    GrPenDifficultyManager          mPenDifficultyManager;
    GrPickUpTableManager            mPickUpItemManager;

    //-----------------------------------------------------------------------------------------
    public GrMissionTableReader()
    {
        // The managers are created here and never reassigned, so the getters never return null,
        // even before startLoading.
        mPenDifficultyManager       = new GrPenDifficultyManager();
		mPickUpItemManager          = new GrPickUpTableManager();
        mAnimalManger               = new GrAnimalTableManager();
        mRuleManager                = new GrMissionRuleManager();
        mMissionDataManager         = new GrMissionDataManager();
    }

    //-----------------------------------------------------------------------------------------
    public void startLoading()
    {
        BundleManager bundleManager = BundleManager.instance;

        // Rule parsing looks up pen, pickup and animal tables through this reader, so those three
        // must be loaded before MissionRules.xml is parsed; the requests are issued in that order.
        bundleManager.loadAssetAsync( BundleManager.eBundle.ConfigMission, HuntUtils.getConfigPath( "PenTable.xml" ), mPenDifficultyManager.onDataLoaded );
        bundleManager.loadAssetAsync( BundleManager.eBundle.ConfigMission, HuntUtils.getConfigPath( "PickUpItems.xml" ), mPickUpItemManager.onDataLoaded );
        bundleManager.loadAssetAsync( BundleManager.eBundle.ConfigMission, HuntUtils.getConfigPath( "AnimalTables.xml" ), mAnimalManger.onDataLoaded );
        bundleManager.loadAssetAsync( BundleManager.eBundle.ConfigMission, HuntUtils.getConfigPath( "MissionRules.xml" ), mRuleManager.onDataLoaded );
        bundleManager.loadAssetAsync( BundleManager.eBundle.ConfigMission, HuntUtils.getConfigPath( "Missions.xml" ), mMissionDataManager.onDataLoaded );
        bundleManager.loadAssetAsync( BundleManager.eBundle.ConfigMission, HuntUtils.getConfigPath( "HuntRequirements.xml" ), mMissionDataManager.onLoadRequirementsData );
    }

    //-----------------------------------------------------------------------------------------
    public GrAnimalTableManager getAnimalTableManager()
    {
        return mAnimalManger;
    }

    //-----------------------------------------------------------------------------------------
    public GrMissionRuleManager getRuleManager()
    {
        return mRuleManager;
    }

    //-----------------------------------------------------------------------------------------
    public GrMissionDataManager getMissionDataManager()
    {
        return mMissionDataManager;
    }

    //-----------------------------------------------------------------------------------------
    public GrPenDifficultyManager getPenDifficultyManager()
    {
        return mPenDifficultyManager;
    }

    //-----------------------------------------------------------------------------------------
    public GrPickUpTableManager getPickUpItemManager()
    {
        return mPickUpItemManager;
    }
}
