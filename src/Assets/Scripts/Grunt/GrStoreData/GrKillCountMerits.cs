/*
 * Represents one kill-count merit: per-animal kill targets plus conditions a kill must meet to
 * count. The conditions cover the weapon, finish, render state, zoom, scope, animal state, final
 * state and equipped avatar item. updateMerit is called per kill; it checks the conditions through
 * getAllConditionsValidated, matches the animal with getAnimalExists and increments matching
 * targets. It sets MeritFinished once all targets are met within the mission window.
 * updateNumberOfMissionCompleted advances that window and resets progress when it runs out without
 * success, while saveMerit and loadFromPlayerProfile persist the per-target counts in TargetDetail
 * order.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One kill target: the animal name or family to match, the kills needed and the kills counted so
/// far.
/// </summary>
public class TargetCountDetail
{
    public string animalName;
    public uint targetCount;
    public int currentCount;
}

public class GrKillCountMerits : GrMerits
{
    // Variable related to counting  the kill count merits.
    
    private TargetCountDetail[] mTargetDetail;
    private GrMissionManager.ePrecision mMissionPrecision;
    private bool mAnyKill;
    private GrGunData.eGunType[] mGunObjectType;
    private string[] mGunName;
    /// <summary>
    /// Number of missions within which the targets must be met. A value of -1 removes the limit in
    /// getValidityOfMission, and 100000 is the default.
    /// </summary>
    private int mNumberOfTargetMission;
    /// <summary>
    /// Missions completed since the last reset, incremented by updateNumberOfMissionCompleted.
    /// </summary>
    private int mTotalMission;

    private GrInGameShaderManager.eRenderState mRenderState;
    private string mZoomMode;
    private bool mScopeUpgrade;
    private GrAnimal.eState mAnimationState;
    private string mFinalState;
    /// <summary>
    /// Minimum kills required from a single shot, checked by getValidSingleShotKill; the default is
    /// 1.
    /// </summary>
    private uint mTotalKillInOneShot;
    private string mGunUpgrade;
    private string mAvatarSlotName;
    private string mAvatarItemName;
    /// <summary>
    /// Sets the same defaults as the other constructor, but it does not set mMeritType or pass a
    /// final-merit flag to the base class.
    /// </summary>
    public GrKillCountMerits() 
    {
        mAnyKill = false;
        mNumberOfTargetMission = 100000;
        mRenderState = GrInGameShaderManager.eRenderState.Normal;
        mZoomMode = "Any";
        mScopeUpgrade = false;
        mAnimationState = GrAnimal.eState.NONE;
        mTotalKillInOneShot = 1;
        mGunUpgrade = string.Empty;
        mAvatarItemName = string.Empty;
        mAvatarSlotName = string.Empty;
    }

    public GrKillCountMerits( bool finalMerit ) : base(finalMerit)
    {
        mAnyKill = false;
        mNumberOfTargetMission = 100000;
        mRenderState = GrInGameShaderManager.eRenderState.Normal;
        mMeritType = GrMeritsManager.MeritType.KillCount;
        mZoomMode = "Any";
        mScopeUpgrade = false;
        mAnimationState = GrAnimal.eState.NONE;
        mTotalKillInOneShot = 1;
        mGunUpgrade = string.Empty;
        mAvatarItemName = string.Empty;
        mAvatarSlotName = string.Empty;
    }

    /// <summary>
    /// Restores the per-target counts written by saveMerit. TargetDetail must already hold at least
    /// as many entries as saved values, as getMerit's copies do. An unparseable value loads as 0.
    /// </summary>
    public override void loadFromPlayerProfile( XmlNode node )
    {
        base.loadFromPlayerProfile( node );

        XmlNode currentCountNode = node["target_killed"];
        if (currentCountNode != null)
        {
            string[] temp = currentCountNode.InnerXml.Split(new char[] { ',' });
            for( int i = 0; i < temp.Length; i++)
            {
                int newVal = 0;
                int.TryParse( temp[i], out newVal);
                mTargetDetail[i].currentCount = newVal;
            }
        }
        
        XmlNode totalMission = node["total_mission"];
        if( totalMission != null)
        {
            int newVal = 0;
            int.TryParse(totalMission.InnerXml, out newVal);
            TotalMission = newVal;
        }
    }
    
    /// <summary>
    /// A None entry in the type list accepts any gun. For a matching type, an empty name list
    /// accepts any name, and a single name applies to every type. Otherwise the name at the same
    /// index is used, and an empty name there accepts any gun of that type. For example, types
    /// T0,T1 with names A,B accept a T1 named B but not a T1 named A.
    /// </summary>
    public bool gunExists ( GrGunData.eGunType gunType, string gunName)
    {
        for ( int i = 0; i < GunObjectType.Length; i++)
        {
            if( GunObjectType[i] == GrGunData.eGunType.None)
            {
                return true;
            }
            else if( GunObjectType[i] == gunType)
            {
                if( GunObjectName.Length == 0)
                {
                    return true;
                }
                else
                {
                    int nameIndex = GunObjectName.Length == 1 ? 0 : i;
                    if (nameIndex < GunObjectName.Length)
                    {
                        if (GunObjectName[nameIndex] == string.Empty ) 
                            return true;

                        if (GunObjectName[nameIndex] == gunName)
                            return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// An empty required finish passes. Otherwise the current upgrade's finish material must
    /// contain it, ignoring case.
    /// </summary>
    public bool validGunFinish(GrGunUpgrade currentUpgrade)
    {
        if (GunUpgradeFinish == string.Empty)
            return true;

        if (currentUpgrade.weaponFinishMaterial.ToLower().Contains(GunUpgradeFinish.ToLower()))
            return true;

        return false;
    }

    /// <summary>
    /// Any passes without consulting the game. Otherwise the current game mode must be a MainGame
    /// whose shader manager reports the required state.
    /// </summary>
    public bool validRenderMode()
    {
        if (RenderMode == GrInGameShaderManager.eRenderState.Any)
            return true;

        // need to get MainGame instance and get the shader state.
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        if( mainGame != null)
        {
            if (RenderMode == mainGame.shaderManager.getState())
                return true;
        }
        return false;
    }

    /// <summary>
    /// The mode string is compared in lowercase. Any always passes, zoom needs the active gun
    /// zoomed, normal needs it unzoomed, and any other text fails; only the zoom and normal cases
    /// touch mainGame.
    /// </summary>
    public bool validZoomMode()
    {
        MainGame mainGame = Main.instance.currentGameMode as MainGame;

        if (ZoomMode.ToLower() == "any")
            return true;

        else if (ZoomMode.ToLower() == "zoom")
        {
            if (mainGame.getActiveGun().isZoom)
                return true;
        }
        else if (ZoomMode.ToLower() == "normal")
        {
            if (!mainGame.getActiveGun().isZoom)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Passes when no scope upgrade is required; otherwise the active gun must report an upgraded
    /// scope.
    /// </summary>
    public bool validScope()
    {
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        if (!ScopeUpgrade)
            return true;

        if (mainGame.getActiveGun().isUpgradedScope())
            return true;

        return false;
    }

    /// <summary>
    /// The check applies only when both the item and slot names are set. The item must then be
    /// equipped, and the slot name is not consulted further.
    /// </summary>
    public bool validAvatarData()
    {
        if (mAvatarItemName == string.Empty || mAvatarSlotName == string.Empty)
            return true;

        bool valid = Main.instance.playerProfile.inventoryManager.isItemEquipped(mAvatarItemName);
        if (valid)
            return true;
        
        return false;
    }

    /// <summary>
    /// Compares against the animal's previous state rather than its current one; NONE accepts any
    /// state.
    /// </summary>
    public bool getValidAnimalState( GrAnimal animal )
    {
        if (AnimalState == GrAnimal.eState.NONE)
            return true;

        else if (AnimalState == animal.getPreviousState())
            return true;
        
        else
            return false;
    }

    /// <summary>
    /// A value of -1 disables the mission limit. Otherwise the merit stays valid while completed
    /// missions do not exceed TargetMission, so with TargetMission 3 it is valid at 3 missions and
    /// not at 4.
    /// </summary>
    public bool getValidityOfMission()
    {
        if (TargetMission == -1)
            return true;

        else if( TotalMission <= TargetMission)
            return true;
        
        return false;
    }

    /// <summary>
    /// A null animal passes. Otherwise a FinalState of any passes, dead needs the animal in the
    /// DEAD state, and any other text fails.
    /// </summary>
    public bool getValidityOfFinalState(GrAnimal animal)
    {
        if (animal != null)
        {
            if (FinalState.ToLower() == "any" || (FinalState.ToLower() == "dead" && (animal.getState() == GrAnimal.eState.DEAD)))
                return true;
            else
                return false;
        }   
        return true;
        
    }

    /// <summary>
    /// Passes when count + 1 reaches TotalKillInOneShot. With 3 required, count 2 passes and count
    /// 1 fails, and the default of 1 passes for any count of zero or more.
    /// </summary>
    public bool getValidSingleShotKill(int count)
    {
        if ( (count+1) >= TotalKillInOneShot)
            return true;

        return false;
    }

    /// <summary>
    /// Returns true as soon as one target entry matches. An empty or any name always matches. With
    /// anykill the animal's family must equal the name; otherwise the animal's name must equal or
    /// contain it, all ignoring case, so a target boar matches an animal named WildBoar.
    /// </summary>
    public bool getAnimalExists(GrAnimal animal, bool anykill)
    {
        for (int i = 0; i < mTargetDetail.Length; i++)
        {
            // target animal name is not specified, so by default it is any animal.
            if (mTargetDetail[i].animalName == string.Empty)
                return true;

            if (mTargetDetail[i].animalName.ToLower() == "any")
                return true;

            if (animal != null)
            {
                if (mTargetDetail[i].animalName.ToLower() == "any")
                    return true;
                if (anykill)
                {
                    // Check if any animal of the same family is killed.
                    if (mTargetDetail[i].animalName.ToLower() == animal.data.family.ToLower())
                        return true;
                }
                else if (mTargetDetail[i].animalName.ToLower() == animal.name.ToLower() || animal.name.ToLower().Contains(mTargetDetail[i].animalName.ToLower()))
                    return true;
            }

        }
        return false;
    }

    /// <summary>
    /// True only when every target's count has reached its goal, so an empty target list counts as
    /// achieved. As a side effect it refreshes the completion percentage.
    /// </summary>
    public bool getTargetAchieved()
    {
        bool isAchieved = true;

        for (int i = 0; i < mTargetDetail.Length; i++)
        {
            if (mTargetDetail[i].currentCount < mTargetDetail[i].targetCount)
                isAchieved = false;
        }
        updatePercentageOfCompletion();

        return isAchieved;
    }

    /// <summary>
    /// Averages the per-target percentages, each capped at 100 and taken as 100 when the target
    /// count is 0. For example, goals 10 and 4 with counts 5 and 6 give 50 and 100, which average
    /// to 75.
    /// </summary>
    public void updatePercentageOfCompletion()
    {
        float percentage = 0;
        for (int i = 0; i < mTargetDetail.Length; i++)
        {
            float targetPercentage = (mTargetDetail[i].targetCount > 0)
                ? (mTargetDetail[i].currentCount / (float)mTargetDetail[i].targetCount) * 100
                : 100.0f;
            percentage += System.Math.Min(targetPercentage, 100.0f);
        }
        mPercentageOfCompletion = percentage / (float)mTargetDetail.Length;
    }

    /// <summary>
    /// Unlike getAnimalExists, this checks every entry, so a single kill can advance several
    /// targets, such as both an any entry and a named one. An empty name always advances, and the
    /// other matching rules are the same as in getAnimalExists.
    /// </summary>
    public void increaseCurrentKillCount(GrAnimal animal, bool anykill)
    {
        for (int i = 0; i < mTargetDetail.Length; i++)
        {
            if (mTargetDetail[i].animalName == string.Empty)
            {
                mTargetDetail[i].currentCount++;
                mMeritModified = true;
            }

            if (animal != null && mTargetDetail[i].animalName != string.Empty)
            {
                if (mTargetDetail[i].animalName.ToLower() == "any")
                {
                    mTargetDetail[i].currentCount++;
                    mMeritModified = true;
                }
                else if (anykill)
                {
                    // Check if any animal of the same family is killed.
                    if (mTargetDetail[i].animalName.ToLower() == animal.data.family.ToLower())
                    {
                        mTargetDetail[i].currentCount++;
                        mMeritModified = true;
                    }
                }
                else if (mTargetDetail[i].animalName.ToLower() == animal.name.ToLower() || animal.name.ToLower().Contains(mTargetDetail[i].animalName.ToLower()))
                {
                    mTargetDetail[i].currentCount++;
                    mMeritModified = true;
                }
            }
        }
    }

    /// <summary>
    /// When the knife is active, it replaces the active gun's type and name before checking. The
    /// checks are joined with &amp;&amp;, so the first failing one skips the rest, and the gun
    /// lookups expect the current game mode to be a MainGame.
    /// </summary>
    public bool getAllConditionsValidated( GrAnimal animal, int cout )
    {
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        string gunName = mainGame.getActiveGun().getData().name;
        GrGunData.eGunType gunType = mainGame.getActiveGun().getData().type;
        GrGunUpgrade currentUpgrade = mainGame.getActiveGun().currentUpgrade;
        
        if( mainGame.getGunManager().isKnifeActive)     
        {
            gunType = GrGunData.eGunType.Knife;
            gunName = "ITEM_CONSUMABLE_KNIFE_MELEE";
        }

        bool conditionMatchedStatus = gunExists(gunType, gunName) &&
                    validGunFinish( currentUpgrade ) &&
                    validRenderMode() &&
                    validZoomMode() &&
                    validScope() &&
                    getValidAnimalState(animal) &&
                    getValidityOfFinalState(animal) &&
                    validAvatarData() ;
        
        return conditionMatchedStatus;
    }

    /// <summary>
    /// Runs once per kill and passes count on to getValidSingleShotKill. Kills of a null animal or
    /// of an animal without a precision list are ignored.
    /// </summary>
    public override void updateMerit( GrAnimal animal, int count, InventoryItem item, GrPickUpItem pickUpItem, GrConsumedItem consumedItem)
    {
        if (animal == null)
            return;

        List<GrMissionManager.ePrecision> precisionList = animal.precisionList;
        if (precisionList == null)
            return;

        // The conditions are evaluated once and reused by both counting paths below.
        bool allValidated = getAllConditionsValidated( animal, count );
        
        if ( getAnimalExists( animal, AnyKill ) &&
            Precision == GrMissionManager.ePrecision.AnyWhere)
        {
            // increase count without checking the precision param as we will check it when the bullet is hit to a particular object.

            if (allValidated)
                increaseCurrentKillCount( animal, AnyKill );
        }

        // If precision variable is something special then it needs the check apart.
        if ( getAnimalExists( animal, AnyKill ) )
        {
            // Looks for the first hit location that matches the required precision, where
            // VitalOrgans accepts Heart, Lung or Brain. The break allows at most one increment
            // from this loop per kill, and only when the conditions were validated.
            for( int i = 0; i < precisionList.Count; i++)
            {
                bool vitalForgeValidation = false;
                if( Precision == GrMissionManager.ePrecision.VitalOrgans )
                {
                    if( precisionList[i] == GrMissionManager.ePrecision.Heart ||
                        precisionList[i] == GrMissionManager.ePrecision.Lung  ||
                        precisionList[i] == GrMissionManager.ePrecision.Brain )
                    {
                        vitalForgeValidation = true;
                    }
                }

                if (Precision == precisionList[i] || vitalForgeValidation)
                {
                    if( allValidated)
                        increaseCurrentKillCount(animal, AnyKill);
                    break;
                }
            }
        }

        // this is to cover the scenario where we have more than 1 target to be killed in one go and if one of them is not achieved in the middle then we have to reset this whole merit.
        if ( !getTargetAchieved() && !getValidityOfMission() && !MeritFinished)
        {
            // Reached only when the targets are unmet, the mission window is exceeded and the
            // merit is not finished, so counts and the mission total start over.
            resetKillCountMerit();
        }

        // getTargetAchieved is called again because the increments above may have changed the
        // result. Finishing also needs the mission window and the one-shot count to pass.
        if ( getTargetAchieved() && getValidityOfMission() && !MeritFinished && getValidSingleShotKill(count))
        {
            MeritFinished = true;
        }
    }

    /// <summary>
    /// Counts one completed mission. Reaching exactly TargetMission without meeting the targets
    /// resets progress, so with TargetMission 3 the third unsuccessful mission zeroes all counts.
    /// </summary>
    public void updateNumberOfMissionCompleted()
    {
        TotalMission++;

        // Since total kill is not met and we reached out poing, reset the merit.
        if (TotalMission == TargetMission && !getTargetAchieved() && !MeritFinished)
        {
            resetKillCountMerit();  
        }
        else if( getTargetAchieved() && getValidityOfMission() && !MeritFinished)
        {
            MeritFinished = true;
        }
    }
    public override void getMeritCompletionDetail( int count )
    {
        // The status output is cleared on every call. The base completion handling runs only for a
        // merit that meets all conditions and is not yet finished.
        mStatusOutput = string.Empty;
        if (getTargetAchieved() && getValidityOfMission() && getValidSingleShotKill(count) && !MeritFinished)
        {
            base.getMeritCompletionDetail(count);

            // Checked after the base call, so the reset happens only if that call left
            // MeritFinished set on a final merit.
            if (FinalMerit && MeritFinished)
            {
                // reset the kill count merit whenever the last merit is finished so that it can again works for the infinity merit in the next mission.
                resetKillCountMerit();
            }
        }
    }

    /// <summary>
    /// Writes a merit element holding the type, the name, the current counts joined by commas in
    /// TargetDetail order, the mission total and the finished flag. Counts 3 and 0 become the
    /// target_killed text 3,0, the format loadFromPlayerProfile reads back.
    /// </summary>
    public override string saveMerit()
    {
        string outputString = string.Empty;
        outputString += "\n\t" + "<merit>";
            outputString += "\n\t\t" + "<type>" + MeritType.ToString() + "</type>";
            outputString += "\n\t\t" + "<name>" + MeritName + "</name>";

            string targetCountString = string.Empty;
            for( int i = 0; i < TargetDetail.Length; i++)
            {
                if( i == 0)
                    targetCountString += TargetDetail[i].currentCount;
                else
                    targetCountString += "," + TargetDetail[i].currentCount;
            }
            outputString += "\n\t\t" + "<target_killed>" + targetCountString + "</target_killed>";
            outputString += "\n\t\t" + "<total_mission>" + TotalMission + "</total_mission>";

            outputString += "\n\t\t" + "<achieved>" + MeritFinished + "</achieved>";
        outputString += "\n\t" + "</merit>";

        return outputString;
    }

    /// <summary>
    /// Unless forced, progress is posted only while the merit is unfinished, unachieved and
    /// modified since the last reset. The getTargetAchieved call in the condition also recomputes
    /// the percentage.
    /// </summary>
    public override void postPercentageOfAchievement( bool forceUpdate )
    {
        if( forceUpdate || (!getTargetAchieved() && !MeritFinished && MeritModified))
        {
            updatePercentageOfCompletion();
            GrSingleton<Achievements>.instance.earn(AchievementType, PercentageOfCompletion);
        }
    }

    /// <summary>
    /// Reads only the first target entry and throws if TargetDetail is empty; TotalKill and
    /// AnimalName work the same way.
    /// </summary>
    public uint TargetKill
    {
        get { return mTargetDetail[0].targetCount; }
    }

    public int TotalKill
    {
        get {return mTargetDetail[0].currentCount;}
    }

    public string AnimalName
    {
        get { return mTargetDetail[0].animalName; }
    }

    public GrMissionManager.ePrecision Precision
    {
        get { return mMissionPrecision; }
        set { mMissionPrecision = value; }
    }

    public string GunUpgradeFinish
    {
        get { return mGunUpgrade; }
        set { mGunUpgrade = value; }
    }

    public bool AnyKill
    {
        get { return mAnyKill; }
        set { mAnyKill = value; }
    }

    public int TotalMission
    {
        get { return mTotalMission; }
        set { mTotalMission = value; }
    }

    public int TargetMission
    {
        get { return mNumberOfTargetMission; }
        set { mNumberOfTargetMission = value; }
    }

    public GrGunData.eGunType[] GunObjectType
    {
        get { return mGunObjectType; }
        set { mGunObjectType = value; }
    }

    public string[] GunObjectName
    {
        get { return mGunName; }
        set { mGunName = value; }
    }

    public TargetCountDetail[] TargetDetail
    {
        get { return mTargetDetail; }
        set { mTargetDetail = value; }
    }
    
    public GrInGameShaderManager.eRenderState RenderMode
    {
        get { return mRenderState; }
        set { mRenderState = value; }
    }
    
    public string ZoomMode
    {
        get { return mZoomMode; }
        set { mZoomMode = value; }
    }
    
    public bool ScopeUpgrade
    {
        get { return mScopeUpgrade; }
        set { mScopeUpgrade = value; }
    }

    public GrAnimal.eState AnimalState
    {
        get { return mAnimationState; }
        set { mAnimationState = value; }
    }

    public string FinalState
    {
        get { return mFinalState; }
        set { mFinalState = value; }
    }

    public uint TotalKillInOneShot
    {
        get { return mTotalKillInOneShot; }
        set { mTotalKillInOneShot = value; }
    }

    public string AvatarSlotName
    {
        get { return mAvatarSlotName; }
        set { mAvatarSlotName = value; }
    }

    public string AvatarItemName
    {
        get { return mAvatarItemName; }
        set { mAvatarItemName = value; }
    }
    
    /// <summary>
    /// Zeroes every target count and the mission total and clears the completed and modified flags.
    /// The configured goals and conditions stay unchanged.
    /// </summary>
    public void resetKillCountMerit()
    {
        for (int i = 0; i < mTargetDetail.Length; i++)
        {
            mTargetDetail[i].currentCount = 0;
        }
        
        mTotalMission = 0;
        mMeritCompleted = false;
        mMeritModified = false;
    }

    /// <summary>
    /// The progress text covers only the first target.
    /// </summary>
    public override string getInfoProgress()
    {
        return buildProgressString(this.mTargetDetail[0].currentCount, (int)this.mTargetDetail[0].targetCount);
    }
}
