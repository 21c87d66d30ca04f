/*
 * Holds the live state of one mission while it is played: targets, ambient animals, pickups, kill
 * tallies, the clock, stampede waves and paid time extensions. The constructor reads the mission
 * rule once to build the target and ambient pools and starts async loads of store and consumable
 * data. The game loop calls update each frame to advance the clock and, when time runs out, raise
 * a time-extension popup or move the game to results. addKill feeds kill data back in and can
 * finish the mission. The popup callback, extendTime and addExtraTimeByCash work together to
 * charge the player and push the deadline back.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrInGameMission
{
    public int totalScore;
    private float mDamageBoost = 1f;
    private float mAimSteadyFactor = 1f;
    private float mReLoadSpeedFactor = 1f;
    private float mTimeScaleFactor = 1f;

    public GrInGameMission (GrMission mission)
    {
        mConsumableItemManager = new StoreItemManager ();
        // Both store files go to the same handler, so the time-extension store items are only set
        // once a load completes; extendTimeCost and extendTime read them and need at least one
        // load to have finished.
        BundleManager.instance.loadAssetAsync (BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath ("Store/ConsumableItems.xml"), onConsumableItemsLoaded);
        BundleManager.instance.loadAssetAsync (BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath ("Store/OnSale.xml"), onConsumableItemsLoaded);
        mMission = mission;
        // The mission's required precision decides which hits count as kills in isPrecisionHit.
        mKillType = mission.precision;
        mGuns = new string[] {
            "R700",
            "Glock_M20"
        };
        mMissionTime = mission.getMissionTime ();
        mElapsedTime = 0;
        mIsAnyKill = mission.rule.getAnyKill ();
        mTargetCount = 0;
        mIsFinished = false;
        mIsTimedOut = false;
        mPenTable = mission.rule.penTable;
        mDistanceCovered = 0;
        mExtraTime = 0;
        mIsTutorial = mission.rule.isTutorial;
        if (!mIsTutorial) {
            // Left null in tutorials; killTargets and checkMissionStatus compare it with "Any".
            mKillAnimalType = mission.rule.targetTable.name;
        }
        mMissionObjects = new Dictionary<string, MissionObject>();
        mOtherObjects = new Dictionary<string, MissionObject>();
        mPickUpObjects = new List<string>();
        mKillCounts = new List<NamedCount>();
        mPenDifficultyRange = mission.rule.getPenDifficultyRange();
        mAnimalDifficulty = mission.animalDifficulty;
        mMaxAnimalPerScene = mission.rule.getMaxAnimalPerScene();
        mTargetsPerScene = mission.rule.generateRandomTargetAnimalsPerScene();
        // A region is generated only when the rule has none yet, so a preset region is kept.
        if (string.IsNullOrEmpty (mission.rule.getRegionName()))
            mission.rule.generateRandomRegion();
        // Clamping here keeps targets per scene at or below the per-scene maximum, which the
        // unsigned subtraction for ambient animals further down relies on.
        if (mTargetsPerScene > mMaxAnimalPerScene) {
            GrDebug.warning (string.Format ("Mission: {0} Target animals per scene greater than the max animals per scene.", mission.getDebugText ()));
            mTargetsPerScene = mMaxAnimalPerScene;
        }
        mSettingPauseTimer = Main.instance.settings.getBool("GamePauseTimer");
        // Replaces the zero set above with the rule's total kill requirement.
        mTargetCount = mission.getTotalAnimalToKill();
        mTargetAnimals = new List<string>();
        // For stampede, mWaveNumber is still zero here, so the first wave's target table fills the
        // target list.
        if(missionType == GrMissionManager.eMissionType.Stampede)
        {
            mTargetAnimals.Clear();
            GrMissionWaveData[] waveData = mMission.rule.stampedeWaves;
            GrAnimalTables wave = waveData[mWaveNumber].targetTable;
            foreach(GrAnimalTableEntity entity in wave.list)
                mTargetAnimals.Add(entity.getAnimalName());
            Leaderboards leaderboards = GrSingleton<Leaderboards>.instance;
            // The stampede leaderboard for this mission's type is refreshed as soon as a stampede
            // starts.
            leaderboards.updateStampedeLeaderBoards(getLeaderboardType());
        }
        else if (mIsAnyKill)
        {
            foreach (GrAnimalTableEntity entity in mission.rule.targetTable.list)
                mTargetAnimals.Add(entity.getAnimalName());
        }
        else
        {
            // Copy target
            List<GrMissionTarget> targetAnimals = mission.getTargetAnimals();
			// Target names must be unique, because Dictionary.Add throws on a duplicate key; each
			// name also gets a zero kill tally up front.
			foreach(GrMissionTarget item in targetAnimals)
			{
				GrDebug.log(string.Format("Target animal: {0}x{1}", item.count, item.name));
                
                MissionObject obj = new MissionObject(item.name, item.count);
				mMissionObjects.Add(item.name, obj);

                mTargetAnimals.Add(item.name);
                mKillCounts.Add(new NamedCount(item.name));
			}
		}

        // On low-end hardware in hunt modes the animal counts are capped, but the cap never drops
        // below the total animals the player must kill. Example: setting 6, 8 targets to kill, 10
        // animals per scene gives a cap of 8, so both per-scene values become 8.
        if (GrMissionManager.isHunt (missionType) && GrSingleton<GrPlatform>.instance.isLowGeneration ()) {
            uint targetTotalCount = mMission.getTotalAnimalToKill ();
            uint maxAnimalsOnMap = (uint)(Main.instance.settings.getInt ("AdventureLowEndDeviceMaxAnimals")).value;
            if (targetTotalCount > maxAnimalsOnMap)
                maxAnimalsOnMap = targetTotalCount;

            // Update the number of animals on map
            if (mTargetsPerScene > maxAnimalsOnMap)
                mTargetsPerScene = maxAnimalsOnMap;
            // Capping both values with the same limit keeps targets per scene at or below the
            // maximum, so the subtraction below cannot wrap.
            if (mMaxAnimalPerScene > maxAnimalsOnMap)
                mMaxAnimalPerScene = maxAnimalsOnMap;
        }

        GrAnimalTables table = mission.rule.ambientTable;

        
        // Create other objects list
        mOtherAnimals = new List<string>();
        // The rest of each scene is filled with ambient animals. Example: maximum 8 and 3 targets
        // give 5 random draws from the ambient table.
        uint extraAnimalsCount = mMaxAnimalPerScene - mTargetsPerScene;
        for (uint i = 0; i < extraAnimalsCount; ++i)
        {
            string animalName = table.getRandomAnimal();
            // A repeated draw only raises that animal's count, so mOtherAnimals lists each ambient
            // name once while mOtherObjects holds how many of it appear.
            if (mOtherObjects.ContainsKey(animalName))
                mOtherObjects[animalName].count++;
            else
            {
                MissionObject item = new MissionObject(animalName, 1);
                mOtherObjects.Add(animalName, item);
                mOtherAnimals.Add(animalName);
            }
        }

        mKilledAnimals = new List<string>();

        // Pickup item list
        List<GrPickUpEntity> pickUps = mission.rule.generateRandomPickups();
		// Pickups are generated once per mission; removePickUp takes them off as they are
		// collected.
		foreach(GrPickUpEntity item in pickUps)
			mPickUpObjects.Add(item.name);

        mConsumableManager = new GrConsumableManager();
        mExtendTimeManager = new ExtendTimeManager();
        BundleManager bundleManager = BundleManager.instance;
        // These loads are async too; mExtendTimeManager.extendTimeValue is only meaningful after
        // ExtendTimeData.xml has arrived.
        bundleManager.loadAssetAsync (BundleManager.eBundle.ConfigInGame, HuntUtils.getConfigPath ("ExtendTimeData.xml"), mExtendTimeManager.onDataLoaded);
        bundleManager.loadAssetAsync (BundleManager.eBundle.ConfigInGame, HuntUtils.getConfigPath ("Consumables.xml"), mConsumableManager.onDataLoaded);

        // The gun in weapon slot 0 is taken as the current gun at mission start.
        mCurrentGun = Main.instance.playerProfile.inventoryManager.getEquippedItem(InventoryItem.eType.Weapon, 0).id;

        mMaxPlayerStealth = Main.instance.settings.getFloat("StealthPerMission").value;
        // The base stealth from settings is adjusted by the player's stealth attribute to give the
        // mission maximum.
        mMaxPlayerStealth = Main.instance.playerProfile.attributes.apply(mMaxPlayerStealth, PlayerAttributes.EType.stealth);
    }

    /// <summary>
    /// Called once per loaded store file. Each call feeds the data to the store item manager and
    /// then looks up the single and six-pack time-extension items again, so the lookups see
    /// whatever has been loaded so far.
    /// </summary>
    public void onConsumableItemsLoaded (object assetData, string filePath) {
        
        mConsumableItemManager.onDataLoaded(assetData, filePath);

        mExtendTimePack = mConsumableItemManager.getItemById ("ITEM_CONSUMABLE_MATINGCALL");
        mExtendTimeComboPack = mConsumableItemManager.getItemById ("ITEM_CONSUMABLE_MATINGCALL_6PACK");
    }

    /// <summary>
    /// Advances the mission clock for the current frame and reacts to time running out, but only
    /// while the game is in a state where time should pass.
    /// </summary>
    public void update(float deltaTime)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        // The clock is frozen during these three game states, and the consumable update at the end
        // is skipped as well.
        if (game.getState() == MainGame.eState.MatingCall || 
            game.getState() == MainGame.eState.BulletCamMode || 
            game.getState() == MainGame.eState.ScreenCapture)
            return;

        if (GrSingleton<GrTutorialManager>.instance.active && Globals.sGameMode == Globals.EGameMode.Tutorial) {
            return;
        }

        // When the pause-timer setting is on, no clock or time-out logic runs, but consumables
        // still update.
        if (!mSettingPauseTimer.value)
        {
            if (GrMissionManager.isHunt (missionType) && !mIsFinished) {
                // In hunt modes time stops counting once the mission is finished.
                mElapsedTime += deltaTime;
                
                // The extension popup is only raised while the player is not being attacked, so
                // the time-out waits until that flag clears.
                if (remainingTime <= 0f && !game.player.attacked)
                    createTimeExtenderPopup (game);
            } else if(missionType == GrMissionManager.eMissionType.Stampede) {
                Stampede game_stampede = game as Stampede;
                if (remainingTime > 0f) {
                    // In stampede the clock halts during the tutorial, while the wave popup shows,
                    // and once the wave's point target is reached.
                    if (!GrSingleton<GrTutorialManager>.instance.active && 
                        !game_stampede.isShowingWavePopup && 
                        game.player.waveShootingScore < (long)currentWaveData.pointsToComplete)
                        mElapsedTime += deltaTime;
                } else {
                    GrAnimalManager am = game.animalManager;
                    // After time is up, idle animals are removed so the wave ends once the
                    // remaining active animals are gone.
                    am.deleteIdleAnimals();
                    if(am.getActiveAnimalCount() == 0) {
                        // With the trail gun in use the stampede ends at once with no offer to
                        // extend.
                        if(game_stampede.isUsingTrailGun) {
                            setStampedeFinished();
                        } else if (game.player.waveShootingScore < (long)currentWaveData.pointsToComplete) {
                            // A player short of the wave's points is offered a recommended gun
                            // only after more stampede waves than the setting allows; if that
                            // popup is not created, the time-extension popup is shown instead.
                            if(Main.instance.playerProfile.stampedeWaveCount > Main.instance.settings.getInt("stampede_gun_recomand_per").value)
                            {
                                if (!game_stampede.createRecommandedGunPopup(this))
                                    createTimeExtenderPopup (game);
                            }
                            else
                            {
                                createTimeExtenderPopup (game);
                            }
                        }
                    }
                }
            }
        }
        mConsumableManager.update(deltaTime);
    }

    /// <summary>
    /// Empties all per-mission lists and dictionaries; the instance should not be used for play
    /// afterwards, since the collections are cleared and not rebuilt.
    /// </summary>
    public void destroy()
    {
        mTargetAnimals.Clear();
        mOtherAnimals.Clear();
        mKilledAnimals.Clear();
        mOtherObjects.Clear();
        mMissionObjects.Clear();
        mKillCounts.Clear();
    }

    /// <summary>
    /// Returns null when the rule has no pen table.
    /// </summary>
    public string[] getPens()
    {
        if (mPenTable == null)
            return null;

        return mPenTable.pens;
    }

    /// <summary>
    /// Scores go to the rule's leaderboard, and nothing is sent when that leaderboard is Invalid.
    /// </summary>
    public void reportScore(int score)
    {
        Leaderboards.eType type = mMission.rule.leaderboard;
        if (type == Leaderboards.eType.Invalid)
            return;

        Leaderboards leaderboards = GrSingleton<Leaderboards>.instance;
        leaderboards.setScore(type, score);
    }
    public Leaderboards.eType getLeaderboardType()
    {
        return mMission.rule.leaderboard;
    }

    /// <summary>
    /// Tells whether the hit areas in the list satisfy the mission's required precision.
    /// </summary>
    public bool isPrecisionHit(List<GrMissionManager.ePrecision> precisionList)
    {
        bool killed = false;
        switch (mKillType)
        {
            case GrMissionManager.ePrecision.AnyWhere:
                killed = true;
                break;
            case GrMissionManager.ePrecision.HeadOrChest:
                if (precisionList.Contains (GrMissionManager.ePrecision.Head) ||
				    precisionList.Contains (GrMissionManager.ePrecision.Chest))
                        killed = true;
                break;
            // Combo never counts here, so a Combo mission always gets false from this check.
            case GrMissionManager.ePrecision.Combo:
                break;
            // Any other precision needs that exact area in the list.
            default:
			    if(precisionList.Contains (mKillType))
				    killed = true;
                break;
        }
        return killed;
    }
    /// <summary>
    /// Records one kill: mission progress for precision kills, the per-animal tally for every kill,
    /// and stampede counters.
    /// </summary>
    public void addKill(GrAnimal animal)
    {
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        bool wasPrecisionKilled = animal.precisionKill;

        // Stored so isFinished can wait until this animal is no longer active.
        mLastAnimal = animal;

        // Only precision kills move mission progress; any other kill is tallied below but never
        // completes a target.
        if (wasPrecisionKilled)
        {
            // Add animal to counts
            if(mIsAnyKill)
                mKilledAnimals.Add(animal.name);
            else
            {
                if (mMissionObjects.ContainsKey(animal.name))
                {
                    // The killed count stops at the required count, so extra kills of a finished
                    // target are ignored and checkMissionStatus can test for equality.
                    if(mMissionObjects[animal.name].killed < mMissionObjects[animal.name].count)
                        mMissionObjects[animal.name].killed++;
                }
            }
        }

        // Completion is checked only for hunt missions and only right after progress may have
        // changed.
        if (GrMissionManager.isHunt (mMission.ruleProperties.ruleSet.missionType)) 
            checkMissionStatus ();

        // Update kill counts

        NamedCount nc = getKillCount(animal.name);
        // Animals with no tally yet (ambient ones, for example) get one on their first kill.
        if (nc == null)
        {
            mKillCounts.Add(new NamedCount(animal.name));
            nc = getKillCount(animal.name);
        }
        ++nc.mCount;
        // Precise kills are tallied separately so submitStats can work out accuracy as precise
        // over total.
        if (animal.precisionKill)
            nc.mPreciseCount++;

        if (missionType == GrMissionManager.eMissionType.Stampede) {
            mainGame.player.waveKillCount++;
            mSerialKillCount++;
            // Once the wave's point target is reached, idle animals are removed so the wave can
            // wind down.
            if(mainGame.player.waveShootingScore >= (long)currentWaveData.pointsToComplete)
                mainGame.animalManager.deleteIdleAnimals();
        }
    }
    public int getTargetAnimalCount(string animal)
    {
        if (mMissionObjects.ContainsKey(animal))
            return mMissionObjects[animal].count;
        return 0;
    }
    public int getOtherAnimalCount(string animal)
    {
        // The name must be a key of mOtherObjects, or the indexer throws KeyNotFoundException.
        return mOtherObjects[animal].count;
    }
    public bool isTargetAnimal(string name)
    {
        if (mTargetAnimals.Contains(name))
            return true;
        return false;
    }

    public void removePickUp(string item)
    {
        mPickUpObjects.Remove(item);
    }

    /// <summary>
    /// Draws a fresh random animal from the target table on each call; repeated calls can return
    /// different names.
    /// </summary>
    public string getRandomTarget()
    {
        return mMission.rule.targetTable.getRandomAnimal();
    }

    public NamedCount getKillCount(string animalName)
    {
        // Linear search by name; returns null when the animal has no tally yet.
        return mKillCounts.Find(nc => nc.mName == animalName);
    }

    public NamedCount[] getKillCounts()
    {
        return mKillCounts.ToArray();
    }

    /// <summary>
    /// Keeps only tallies for names in the current target list, which in stampede changes with each
    /// wave.
    /// </summary>
    public NamedCount[] getTargetKillCounts()
    {
        List<NamedCount> targetKillCounts = new List<NamedCount>();
        foreach (NamedCount nc in mKillCounts)
        {
            if (isTargetAnimal(nc.mName))
                targetKillCounts.Add(nc);
        }
        return targetKillCounts.ToArray();
    }

    /// <summary>
    /// Sets elapsed time so that remainingTime returns the given value. Example: 120 s mission, 30
    /// s extra, time 50 gives elapsed 100.
    /// </summary>
    public void setRemainingTime(float time)
    {
        mElapsedTime = (mMissionTime + mExtraTime) - time;
    }

    public GrMissionManager.eMissionType missionType { get { return mMission.ruleProperties.ruleSet.missionType; } }
    public bool isTimedOut { get { return mIsTimedOut; } }
    public string[] pickUps { get { return mPickUpObjects.ToArray(); } }
    /// <summary>
    /// Outside tutorials, finishing is reported only after the last reported animal is no longer
    /// active, and it is false before any kill.
    /// </summary>
    public bool isFinished { 
        get {
            if (mMission != null && mMission.rule.isTutorial)
                return mIsFinished;
            if (mLastAnimal != null && !mLastAnimal.active)
                return mIsFinished;
            return false;
        }
        set { mIsFinished = value; }
    }
    /// <summary>
    /// Total allowed time minus elapsed, never below zero. Example: 120 s mission plus 30 s extra
    /// with 140 s elapsed gives 10.
    /// </summary>
    public float remainingTime { get { return Mathf.Clamp((mMissionTime + mExtraTime) - mElapsedTime, 0f, float.MaxValue); } }
    
    public string currentGun
    {
        get { return mCurrentGun; }
        set { mCurrentGun = value; }
    }
    public bool isAnyKill { get { return mIsAnyKill; } }
    public bool isBuyingComboPack { get { return mIsBuyingComboPack; } set { mIsBuyingComboPack = value; } }
    public string[] targetAnimals {
        get {
            // In adventure missions with named targets, targets whose required count is already
            // met are left out, so the list shrinks as targets are completed.
            if (Globals.sGameMode == Globals.EGameMode.Adventure && !mIsAnyKill)
            {
                List<string> remainingTargets =  new List<string>();
                for(int i = 0; i < mTargetAnimals.Count; ++i)
                    if(mMissionObjects[mTargetAnimals[i]].killed < mMissionObjects[mTargetAnimals[i]].count)
                        remainingTargets.Add(mTargetAnimals[i]);
                return remainingTargets.ToArray();
            }
            else
                return mTargetAnimals.ToArray();
        }
    }

    /// <summary>
    /// Moves a stampede to its next wave, loads that wave's targets and adds its starting time to
    /// the clock.
    /// </summary>
    public void incrementWave()
    {
        // mWaveNumber counts waves played; mCurrentWaveNumber is the index into the wave table,
        // and the two stay equal until the table runs out.
        mWaveNumber++;
        mCurrentWaveNumber++;

        mTargetAnimals.Clear();
        GrMissionWaveData[] waveData = mMission.rule.stampedeWaves;
        
        if(mWaveNumber >= waveData.Length) {
            // Past the last wave, a wave is picked at random from the last repeatLastWaveCount
            // entries of the table.
            mCurrentWaveNumber = (uint)GrSingleton<GrRandom>.instance.getInt(waveData.Length - (int)mMission.rule.repeatLastWaveCount, waveData.Length - 1);

            mInfiniteWaveCycleCount++;
            // Every repeatLastWaveCount infinite waves the cycle restarts and animal health and
            // speed bonuses grow. Example: with a count of 2 the bonuses grow on the 3rd, 5th and
            // 7th infinite waves.
            if(mInfiniteWaveCycleCount > mMission.rule.repeatLastWaveCount) {
                mInfiniteWaveCycleCount = 1;
                mInfiniteWaveHealthInc += mMission.rule.healthIncPerCycle;
                mInfiniteWaveSpeedInc += mMission.rule.speedIncPerCycle;
            }                
        }

        GrAnimalTables wave = waveData[mCurrentWaveNumber].targetTable;
        foreach(GrAnimalTableEntity entity in wave.list)
                mTargetAnimals.Add(entity.getAnimalName());
        
        // The wave's starting time is added to the extra time, not set as the mission time.
        addExtraTime(waveData[mCurrentWaveNumber].initialWavetime);
    }

    /// <summary>
    /// Pays 5% of the mission cash reward as a base, plus that amount again for each kill of a
    /// target animal, precise or not. Example: reward 1000 gives base 50, and 3 target kills give
    /// 50 + 150 = 200.
    /// </summary>
    public int getCashReward()
    {
        // The int cast drops fractions, so a reward under 20 gives 0 and the whole result is 0.
        int cashReward = (int)(mMission.getMissionReward().CashReward * 0.05f);
        int totalReward = cashReward;
        foreach (NamedCount nc in mKillCounts)
        {
            if (isTargetAnimal(nc.mName))
                totalReward += nc.mCount * cashReward;
        }
        return totalReward;
    }

    public int getXpReward()
    {
        int xpReward = (int)(mMission.getMissionReward().XPReward * 0.05f);
        int totalReward = xpReward;
        foreach (NamedCount nc in mKillCounts)
        {
            if (isTargetAnimal(nc.mName))
                totalReward += nc.mCount * xpReward;
        }
        return totalReward;
    }

    /// <summary>
    /// Within the wave table, the current wave's soft currency reward is used; past it, the last
    /// wave's reward plus a step per extra wave. Example: 5 waves, mWaveNumber 7 gives wave 4's
    /// reward plus 2 steps.
    /// </summary>
    public uint getStamepedeSCReward() {
        GrMissionWaveData[] waveData = mMission.rule.stampedeWaves;
        if(mWaveNumber >= waveData.Length)
            return waveData[waveData.Length - 1].softCurrencyReward + ((uint)(mWaveNumber - waveData.Length) * mMission.rule.softCurIncPerWave);
        return waveData[mWaveNumber].softCurrencyReward;
    }

    public float infiniteWaveHealthInc { get { return mInfiniteWaveHealthInc; } }
    public float infiniteWaveSpeedInc { get { return mInfiniteWaveSpeedInc; } }
    public float initialWaveTime { get { return mMission.rule.stampedeWaves[mCurrentWaveNumber].initialWavetime; } }
    public string[] killedAnimals { get { return mKilledAnimals.ToArray(); } }
    public GrMissionManager.ePrecision killType { get { return mKillType; } }
    
    public int totalKillCount
    {
        get
        {
            int total = 0;
            for (int i = 0; i < mKillCounts.Count; ++i)
                total += mKillCounts[i].mCount;
            return total;
        }
    }

    public uint currentWaveNumber { get { return mCurrentWaveNumber; } }
    public uint numberOfWavesDone { get { return mWaveNumber + 1; } }
    public GrMissionWaveData currentWaveData { get { return mMission.rule.stampedeWaves[mCurrentWaveNumber]; } }
    public int totalWaveCount { get { return mMission.rule.stampedeWaves.Length; } }
    public string[] otherAnimals { get { return mOtherAnimals.ToArray(); } }
    public GrConsumableManager consumableManager { get { return mConsumableManager; } }
    public float missionTime { get { return mMissionTime; } }
    public float elapsedTime { get { return mElapsedTime; } }
    public string[] missionGuns { get { return mGuns; } }

    /// <summary>
    /// Each read generates a new random region on the rule before returning it, so reading this
    /// property changes the mission's region.
    /// </summary>
    public string randomLevel
    {
        get
        {
            mMission.rule.generateRandomRegion();
            return mMission.rule.getRegionName();
        }
    }

    public float animalDifficulty { get { return mAnimalDifficulty; } }

    /// <summary>
    /// Returns a random pen difficulty between the x and y of the rule's range.
    /// </summary>
    public float generatePenDifficulty()
    {
        return Random.Range(mPenDifficultyRange.x, mPenDifficultyRange.y);
    }

    /// <summary>
    /// Charges the player for one time extension, logs it for analytics and adds the configured
    /// extension time.
    /// </summary>
    public void addExtraTimeByCash (uint hard_currency, string fullId)
    {
        uint value = mExtendTimeManager.extendTimeValue;
        
        // The currency transaction event is logged only when a price was paid, while the mating
        // call use event is always logged.
        if(hard_currency != 0)
            Main.instance.flurry.logEvent (GrFlurry.eEvent.HardCurrencyTransaction, fullId, (int)hard_currency, 1);
        
        Main.instance.flurry.logEvent (GrFlurry.eEvent.UseMatingCall, mMission.rule.id);

        // A price of zero means an owned consumable was used, so no currency is taken.
        if(hard_currency > 0)
            Main.instance.playerProfile.consumeHardCurrency (hard_currency, "Purchased Extra Time", "DEBIT_IN_APP_PURCHASE");
        addExtraTime ((int)value);
        mExtendTimeCount++;
    }

    /// <summary>
    /// Runs extendTime only when the flag is set and always returns true; it fits callbacks that
    /// expect a bool result.
    /// </summary>
    public bool extendTime(bool b)
    {
        if(b)
            extendTime();
        return true;
    }

    /// <summary>
    /// Applies one purchased or owned extension, then resumes the game unless it is in the mating
    /// call state.
    /// </summary>
    public void extendTime()
    {
        MainGame game = Main.instance.currentGameMode as MainGame;

        if (mIsBuyingComboPack)
        {
            addExtraTimeByCash (extendTimeCostComboPack, mExtendTimeComboPack.fullId);
            // One call in the pack is used at once, so the rest go to inventory. Example: a
            // six-pack adds 5 mating calls.
            Main.instance.playerProfile.inventoryManager.addItem ("ITEM_CONSUMABLE_MATINGCALL", InventoryItem.eType.Consumable, mExtendTimeComboPack.quantity - 1);
        } else {
            InventoryItem item = Main.instance.playerProfile.inventoryManager.getItem("ITEM_CONSUMABLE_MATINGCALL");
            // An owned mating call is used before any currency is charged.
            if(item != null && item.quantity > 0)
            {
                // Consume consumable item
                item.addQuantity(-1);
                addExtraTimeByCash (0, mExtendTimePack.fullId);
            }
            else
            {
                addExtraTimeByCash(extendTimeCost, mExtendTimePack.fullId);
            }
        }
        
        GrSingleton<GrMeritsManager>.instance.updatePlayerMerit(null, GrMeritsManager.MeritType.WeaponPurchase);
        if (Globals.sGameMode == Globals.EGameMode.Adventure)
            game.extendTime();
        else if (Globals.sGameMode == Globals.EGameMode.Stampede)
            game.extendTime();

        // The state is set back to Running unless the game is in the mating call state.
        if (game.getState () != MainGame.eState.MatingCall) {
            game.setState (MainGame.eState.Running);
        }

        // Reset so a later single extension is not charged as a combo pack.
        mIsBuyingComboPack = false;
    }

    /// <summary>
    /// Adds time to the clock and works out the timed-out flag again; a finished mission never
    /// counts as timed out.
    /// </summary>
    public void addExtraTime(float time)
    {
        mExtraTime += time;
        mIsTimedOut = (remainingTime <= 0f && !mIsFinished);
    }

    /// <summary>
    /// Counts same-precision kills in a row during a streak. It reads the last precision but does
    /// not store the new one; the caller sets previousPrecision after this.
    /// </summary>
    public void calculateStreakCount(GrMissionManager.ePrecision precision)
    {
        // With no serial kills the streak count is left as it is.
        if (mSerialKillCount > 0)
        {
            if (mPreviousPrecision == precision)
                mSerialPrecisionKillCount++;
            else
                mSerialPrecisionKillCount = 1;
        }
    }

    public void setMissionFinished() {
        mIsFinished = true;
        mMission.setCompleted();
    }

    public void resetSerialKill()
    {
        mSerialKillCount = 0;
        mSerialPrecisionKillCount = 1;
        // Count marks that there is no previous precision, so the next kill cannot match it.
        mPreviousPrecision = GrMissionManager.ePrecision.Count;
    }

    public uint serialKillCount { get { return mSerialKillCount; } }
    public int serialPrecisionKillCount { get { return mSerialPrecisionKillCount; } }

    /// <summary>
    /// Counts completed targets in the same way as checkMissionStatus: precision kills of listed
    /// targets in any-kill missions (or all such kills when the type is "Any"), otherwise the sum
    /// of killed counts.
    /// </summary>
    public int killTargets
    {
        get 
        {
            int totalKilledTargets = 0;
            if (mIsAnyKill) {
                for (int i = 0; i < mKilledAnimals.Count; ++i)
                {
                    if(mTargetAnimals.Contains(mKilledAnimals[i]) || mKillAnimalType == "Any")
                        totalKilledTargets++;
                }
            } else {
                for(int i = 0; i < mTargetAnimals.Count; ++i)
                    totalKilledTargets += mMissionObjects[mTargetAnimals[i]].killed;
            }
            return totalKilledTargets; 
        }
    }
    public uint targetsPerScene { get { return mTargetsPerScene; } }
    public uint totalTargets { get { return mTargetCount; } }
    public uint maxAnimalPerScene { get { return mMaxAnimalPerScene; } }
    public uint extendTimeCount { get { return mExtendTimeCount; } }
    public uint xRayRefillCount { get { return mXRayRefillCount; } set { mXRayRefillCount = value; } }
    public GrMission mission { get { return mMission; } }
    public float playerStealth { get { return mPlayerStealth; } set { mPlayerStealth = value; } }
    public float maxPlayerStealth { get { return mMaxPlayerStealth; } set { mMaxPlayerStealth = value; } }
    public float distanceCovered { get { return mDistanceCovered; } set { mDistanceCovered = value; } }
    public GrAnimal lastAnimal { get { return mLastAnimal; } }
    /// <summary>
    /// Returns the first recommended gun, or null when the list is unset or empty.
    /// </summary>
    public StoreItem stampedeRecommandGunItem { get { if (mStampedeRecommandGunItems != null && mStampedeRecommandGunItems.Count > 0) return mStampedeRecommandGunItems [0]; return null; } }
    public List<StoreItem> stampedeRecommandGunItems { get { return mStampedeRecommandGunItems; } set { mStampedeRecommandGunItems = value; } }
    public float timeScaleFactor { get { return mTimeScaleFactor; } set { mTimeScaleFactor = value; } }
    public float reloadSpeedFactor { get { return mReLoadSpeedFactor; } set { mReLoadSpeedFactor = value; } }
    public float damageBoost { get { return mDamageBoost; } set { mDamageBoost = value; } }
    public float aimSteadyFactor { get { return mAimSteadyFactor; } set { mAimSteadyFactor = value; } }

    /// <summary>
    /// Uses the hard currency price when one is set, otherwise the soft currency price; the pack
    /// must already be loaded from the store data.
    /// </summary>
    public uint extendTimeCost { 
        get
        { 
            if(mExtendTimePack.hardCurrency > 0)
                return mExtendTimePack.hardCurrency;
            else
                return mExtendTimePack.softCurrency;
        }
    }
    public uint extendTimeCostComboPack { 
        get 
        { 
            if(mExtendTimeComboPack.hardCurrency > 0)
                return mExtendTimeComboPack.hardCurrency;
            else
                return mExtendTimeComboPack.softCurrency;
        }
    }
    public StoreItem extendTimeComboPack { get { return mExtendTimeComboPack; } }
    public uint extendTimeLength { get { return mExtendTimeManager.extendTimeValue; } }
    public GrMissionManager.ePrecision previousPrecision { get { return mPreviousPrecision; } set { mPreviousPrecision = value; } }

    /// <summary>
    /// Ends a stampede. The run counts as timed out unless it was already finished, then the game
    /// goes straight to the results state.
    /// </summary>
    public void setStampedeFinished()
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        if (!mIsFinished)
            mIsTimedOut = true;
        game.setState(MainGame.eState.Results);
    }

    /// <summary>
    /// Replaces any open extension popup with a fresh one, sets up timeOutCallback to handle the
    /// answer, and pauses the game.
    /// </summary>
    public void createTimeExtenderPopup(MainGame mainGame)
    {
        if (mPopup != null) {
            mPopup.destroy ();
            mPopup = null;
        }
        // Each new popup starts as a single-extension offer until the player picks the combo.
        mIsBuyingComboPack = false;
        mPopup = PopupTimeExtend.create ();
        mPopup.setup (PopupTimeExtend.Mode.TimeExtend, mainGame.player, this);
        mPopup.setCallback(timeOutCallback, "timeout");

        // Score cards are cleared and the gun is set idle before the pause so neither keeps
        // running behind the popup.
        mainGame.gameHUD.clearScoreCards();
        mainGame.getActiveGun().setIdle();
        mainGame.setState(MainGame.eState.Paused);
    }

    /// <summary>
    /// True while an extension popup exists; the callback and dismissPopup clear it.
    /// </summary>
    public bool isPopupBusy()
    {
        return mPopup != null;
    }

    /// <summary>
    /// Closes the popup as if the player had declined: the mission is marked timed out unless
    /// finished, and results are shown unless in the mating call state.
    /// </summary>
    public void dismissPopup()
    {
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        PopupTimeExtend.destroyAndNull(ref mPopup);
        if (!mIsFinished)
            mIsTimedOut = true;
        if (mainGame.getState() != MainGame.eState.MatingCall)
            mainGame.setState(MainGame.eState.Results);
    }

    /// <summary>
    /// Handles the popup answer: 0 declines, 1 buys or uses a single extension, 2 buys the combo
    /// pack; any other value only closes the popup.
    /// </summary>
    private void timeOutCallback(PopupResponse response, string identifier, string extraInfo)
    {
        MainGame game = Main.instance.currentGameMode as MainGame;
        PopupTimeExtend.destroyAndNull(ref mPopup);
        if (response.response != 0)
        {
            InventoryManager inventoryManager = Main.instance.playerProfile.inventoryManager;
            InventoryItem item = inventoryManager.getItem("ITEM_CONSUMABLE_MATINGCALL");

            if (response.response == 1)
            {
                mIsBuyingComboPack = false;
                // An owned mating call is used even when the player has too little hard currency.
                if (item != null && item.quantity > 0)
                    extendTime();
                else
                {
                    uint matingCallCost = extendTimeCost;
                    // The price is checked against hard currency only.
                    if (Main.instance.playerProfile.hardCurrency >= matingCallCost)
                    {
                        extendTime();
                    }
                    else
                    {
                        // With too little currency the shop opens with extendTime as its callback,
                        // and the early return leaves the game paused until then.
                        game.showInventoryToBuyCash(extendTime);
                        return;
                    }
                }
            }
            else if (response.response == 2)
            {
                // The flag is set before extendTime runs, or before the shop opens, so the combo
                // pack is the one charged.
                mIsBuyingComboPack = true;
                uint matingCallComboCost = extendTimeCostComboPack;
                if (Main.instance.playerProfile.hardCurrency >= matingCallComboCost)
                {
                    extendTime();
                }
                else
                {
                    game.showInventoryToBuyCash(extendTime);
                    return;
                }
            }
        }
        else
        {
            if (!mIsFinished)
                mIsTimedOut = true;
            if(game.getState() != MainGame.eState.MatingCall)
                game.setState(MainGame.eState.Results);
        }
    }

    /// <summary>
    /// Marks the mission finished once the kill requirement is met; tutorials never finish through
    /// here.
    /// </summary>
    private void checkMissionStatus()
    {
        if (mIsTutorial)
            return;

        if (mIsAnyKill)
        {
            int totalKilledTargets = 0;
            for(int i = 0; i < mKilledAnimals.Count; ++i)
            {
                if(mTargetAnimals.Contains(mKilledAnimals[i]) || mKillAnimalType == "Any")
                    totalKilledTargets++;
            }
            // Equality works because this runs after every added kill, so the count hits the
            // target exactly once.
            if (totalKilledTargets == mTargetCount)
                setMissionFinished();
        }
        else
        {
            for(int i = 0; i < mTargetAnimals.Count; ++i)
            {
                // Any target whose killed count is below its required count stops the check; only
                // when all are met is the mission finished.
                if(mMissionObjects[mTargetAnimals[i]].killed != mMissionObjects[mTargetAnimals[i]].count) {
                    return;
                }
            }
            setMissionFinished();
        }       
    }

    /// <summary>
    /// Builds a set of mission statistics and submits them with a score, identified by app
    /// properties and the device ID. Stampede submits totalScore, hunt submits 0, and tutorial
    /// hunts submit nothing.
    /// </summary>
    public void submitStats() {
        int skillzId = AJavaTools.Properties.GetPropertyInt("SKILLZ_ID");
        string skillzSecret = AJavaTools.Properties.GetProperty("SKILLZ_SECRET");
        string deviceHash = AJavaTools.DeviceInfo.GetAndroidID();
        int score = 0;
        Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();

        if(missionType == GrMissionManager.eMissionType.Stampede) {         
            keyValuePairs["Game Type"] = "Stampede";
            keyValuePairs["Mission Name"] = mMission.getMissionName();
            keyValuePairs["Wave Number"] = "" + mWaveNumber;
            keyValuePairs["Kill Count"] = "" + mKilledAnimals.Count;
            keyValuePairs["Gun 1"] = Main.instance.playerProfile.inventoryManager.getEquippedItem(InventoryItem.eType.Weapon, 0).id;
            keyValuePairs["Gun 2"] = Main.instance.playerProfile.inventoryManager.getEquippedItem(InventoryItem.eType.Weapon, 1).id;

            score = totalScore;
       } else if(!mIsTutorial) {         
            keyValuePairs["Game Type"] = "Hunt";
            keyValuePairs["Mission Name"] = mMission.getMissionName();

           keyValuePairs["Region"] = mMission.rule.getRegionName();
           keyValuePairs["Mission Time"] = "" + mMissionTime;                               
           keyValuePairs["Target Count"] = "" + mTargetCount;
           keyValuePairs["Kill Type"] = "" + mKillType;
           keyValuePairs["Animal Difficulty"] = "" + mAnimalDifficulty;
           keyValuePairs["Targets Per Scene"] = "" + mTargetsPerScene;
           keyValuePairs["Mission Success"] = "" + mIsFinished;
           keyValuePairs["Extend Time Count"] = "" + mExtendTimeCount;
           keyValuePairs["Elapsed Time"] = "" + mElapsedTime;
           
           int targetCount = 0;
           float totalPreciseCountRatio = 0;
           foreach(NamedCount nc in mKillCounts) {
               ++targetCount;
               if (nc.mCount > 0)
                   totalPreciseCountRatio += ((float)nc.mPreciseCount / nc.mCount);
            }
           // Accuracy is the mean of the per-animal precise/total ratios, and untouched tallies
           // count as 0. Example: ratios 2/4, 1/1 and one unkilled target give (0.5 + 1 + 0) / 3 =
           // 0.5.
           totalPreciseCountRatio /= targetCount;
           
           keyValuePairs["Accuracy"] = "" + totalPreciseCountRatio;
           keyValuePairs["Gun 1"] = Main.instance.playerProfile.inventoryManager.getEquippedItem(InventoryItem.eType.Weapon, 0).id;
           keyValuePairs["Gun 2"] = Main.instance.playerProfile.inventoryManager.getEquippedItem(InventoryItem.eType.Weapon, 1).id;
           keyValuePairs["Stealth"] = "" + mMaxPlayerStealth;
       } else
           return;

        // In debug builds each key/value pair is also written to the log before submitting.
        if(Debug.isDebugBuild) {
            foreach(KeyValuePair<string, string> pair in keyValuePairs)
                Debug.Log("[Skillz Submission] Key:" + pair.Key + " Value:" + pair.Value);
        }
        SkillzStats.SubmitScore(skillzId, skillzSecret, deviceHash, score, keyValuePairs);
    }

    #region Member variables

    GrMission mMission;
    string[] mGuns;
    float mMissionTime;
    /// <summary>
    /// Grows only while the clock runs; remainingTime subtracts it from mission time plus extra
    /// time.
    /// </summary>
    float mElapsedTime;

    // Mission animal list
    List<string> mTargetAnimals;
    List<string> mOtherAnimals;

    bool mIsAnyKill;
    /// <summary>
    /// The name of the rule's target table, compared with "Any" to count any precision kill as a
    /// target.
    /// </summary>
    string mKillAnimalType;
    bool mIsFinished;

    /// <summary>
    /// Tracks one named target's required count and how many have been killed so far.
    /// </summary>
    internal class MissionObject
    {
        internal MissionObject(string name, int cnt)
        {
            animalName = name;
            count = cnt;
            killed = 0;
        }

        internal string animalName;
        /// <summary>
        /// Raised only by precision kills in addKill and never above count.
        /// </summary>
        internal int killed;
        internal int count; // Amount needed to kill
    }
    List<string> mKilledAnimals;
    /// <summary>
    /// The total kills the mission needs, compared with kill counts in any-kill missions.
    /// </summary>
    uint mTargetCount;

    // Mission pick up items
    List<string> mPickUpObjects;

    // Kill counts during the game (igm variables)
    public class NamedCount
    {
        public NamedCount(string name)
        {
            mName = name;
            mCount = 0;
            mPreciseCount = 0;
        }
        public string mName;
        public int mCount;
        public int mPreciseCount;
    }
    /// <summary>
    /// One tally per animal name, created in the constructor for named targets and on first kill
    /// for any other animal.
    /// </summary>
    List<NamedCount> mKillCounts;

    GrPenDifficulty mPenTable;
    /// <summary>
    /// x and y are the bounds passed to Random.Range in generatePenDifficulty.
    /// </summary>
    Vector2 mPenDifficultyRange;

    // Pool of mission object (For replacing)
    Dictionary<string, MissionObject> mOtherObjects;

    // Mission objects the player needs to kill.
    Dictionary<string, MissionObject> mMissionObjects;

    GrMissionManager.ePrecision mKillType;
    float mAnimalDifficulty;

    GrConsumableManager mConsumableManager;
    
    ExtendTimeManager mExtendTimeManager;
    PopupTimeExtend mPopup;

    /// <summary>
    /// A settings flag; while its value is true, update leaves the mission clock alone.
    /// </summary>
    GrSettingsBool mSettingPauseTimer;

    uint mTargetsPerScene;
    uint mMaxAnimalPerScene;
    string mCurrentGun;

    float mPlayerStealth;
    float mMaxPlayerStealth;
    float mDistanceCovered;

    // Time extend
    float mExtraTime;
    /// <summary>
    /// Set by addExtraTime, setStampedeFinished, dismissPopup and a declined popup; it stays false
    /// once the mission is finished.
    /// </summary>
    bool mIsTimedOut;

    // Stampede variables
    uint mWaveNumber;
    /// <summary>
    /// Index into the stampede wave table; it may differ from mWaveNumber once waves repeat.
    /// </summary>
    uint mCurrentWaveNumber;

    GrAnimal mLastAnimal;

    // Stampede score multiplier
    uint mSerialKillCount;
    /// <summary>
    /// Starts at 0 and only reaches its reset value of 1 through resetSerialKill.
    /// </summary>
    int mSerialPrecisionKillCount;

    // Infinite Wave variables
    uint mInfiniteWaveCycleCount;
    /// <summary>
    /// Extra health and speed added to animals in infinite waves, growing each time a cycle
    /// restarts in incrementWave.
    /// </summary>
    float mInfiniteWaveHealthInc;
    float mInfiniteWaveSpeedInc;
    
    bool mIsTutorial;
    uint mXRayRefillCount;
    uint mExtendTimeCount;

    List<StoreItem> mStampedeRecommandGunItems;
    StoreItem mExtendTimePack;
    StoreItem mExtendTimeComboPack;
    bool mIsBuyingComboPack;
    StoreItemManager mConsumableItemManager;
    /// <summary>
    /// Starts as Count, which means no kill has set a precision yet.
    /// </summary>
    GrMissionManager.ePrecision mPreviousPrecision = GrMissionManager.ePrecision.Count;

    #endregion
}
