/*
 * Tracks the player's progress through an ordered sequence of challenge groups, each holding a
 * list of merits of which up to GrGameConstants.kTotalNumberOfActiveChallenges are marked active
 * at a time. init loads saved state from SavedChallenges.xml, rebuilds group 0 when nothing usable
 * was loaded, fills the active slots and checks for completion. Gameplay events come in through
 * Update, which advances matching active merits, posts a notification for each newly finished one
 * and, when RenderChallenges is false, refills slots and checks completion itself. Finishing a
 * group grants its rewards and loads the next group definition from GrChallengeGroupXMLReader,
 * restarting at group 0 after the last. The shared counter mNumberOfChallengeCompleted carries the
 * number of active finished merits between methods and decides how many replacements the refill
 * steps activate.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Text;


/// <summary>
/// One shared instance reached through GrSingleton; the other managers and the player profile are
/// reached through Main.instance.
/// </summary>
public class GrChallengeGroupManager : GrSingleton<GrChallengeGroupManager>
{
    public delegate void OnChallengeGroupCompleted(string challengeGroupName);
    public event OnChallengeGroupCompleted challengeGroupChangeEvent;

    // Challenge group persistence file name.
    private static readonly string kFileName = "SavedChallenges.xml";

    //current challenge group
    private GrChallengeGroup mCurrentChallengeGroup;
    //index of next challengegroup
    private int mNextChallengeGroupID;

    /// <summary>
    /// Reused buffer: getActiveChallengeStatus fills and returns it, and both that method and
    /// addToNotification clear it first, so a list a caller keeps changes on the next call.
    /// </summary>
    private List<string> mIndividualStatus;
    /// <summary>
    /// Scratch list of indices into Challenges; every method that fills it empties it before
    /// returning, and entries are taken from the front, so lower indices are activated first.
    /// </summary>
    private List<int> mPossibleIncompleteChallenges = new List<int>();
    /// <summary>
    /// Number of merits that are both active and finished; refill methods use it as the number of
    /// replacements to activate and reset it to 0 once they have activated some.
    /// </summary>
    private int mNumberOfChallengeCompleted;
    /// <summary>
    /// Set when a group completes, cleared when a completion check finds the group still in
    /// progress.
    /// </summary>
    private bool mNewChallengeAvailable;
    /// <summary>
    /// Defaults to true; while it is false, Update runs the slot refill and completion check after
    /// every event.
    /// </summary>
    private bool mRenderChallenges;
    /// <summary>
    /// This flag and mShowUnlockedItem are set by onPlayerLevelChanged and cleared only through
    /// their properties.
    /// </summary>
    private bool mPlayerLevelChanged;
    private bool mShowUnlockedItem;
    /// <summary>
    /// Cleared by onHuntBegin and set by checkCompletionOfChallenge when a group is finished, so it
    /// reports completions during the current hunt.
    /// </summary>
    private bool mChallengeGroupChanged;

    /// <summary>
    /// Holds the data of the group that was just finished, kept apart from mCurrentChallengeGroup,
    /// which moves on to the next group.
    /// </summary>
    private GrChallengeGroup mCompletedChallengeGroup;

    /// <summary>
    /// Starts at group index 0 with empty group objects; real data arrives only through init.
    /// </summary>
    public GrChallengeGroupManager()
        : base()
    {
        mNextChallengeGroupID = 0;
        mIndividualStatus = new List<string>();
        mNumberOfChallengeCompleted = 0;
        mNewChallengeAvailable = false;
        mCurrentChallengeGroup = new GrChallengeGroup();
        mCompletedChallengeGroup = new GrChallengeGroup();
        mRenderChallenges = true;
        mShowUnlockedItem = false;

    }

    /// <summary>
    /// Removes the level-changed handler that init subscribes.
    /// </summary>
    ~GrChallengeGroupManager()
    {
        XpManager lXpManager = Main.instance.playerProfile.xpManager;
        lXpManager.levelChangedEvent -= onPlayerLevelChanged;
    }

    /// <summary>
    /// Call once at startup, after the challenge group definitions and the merit readers have
    /// loaded, since loading looks saved names up in them.
    /// </summary>
    public void init()
    {
        // The result is ignored; whether loading produced anything is judged by the challenge
        // count below.
        load();

        if (mCurrentChallengeGroup.Challenges.Count == 0)
        {   // Schema issue would cause no valid challenge;
            // create a new set instead of crashing.
            recreateChallenges();
        }

        forceUpdateWeaponPurchaseMerit();

        // Trims or tops up the active set so the slot limit holds before completion is checked.
        checkNumberOfActiveChallenges();

        checkCompletionOfChallenge();


        // Only acts if mNumberOfChallengeCompleted is still nonzero after the completion check,
        // for example when addNewChallenge found no inactive unfinished merit to activate.
        setActiveChallenges();

        //register for player level changed event;
        XpManager lXpManager = Main.instance.playerProfile.xpManager;
        // Each call to init adds another subscription, so a second call would make the handler run
        // twice per level change; the trophy entry is then forced to match the current group.
        lXpManager.levelChangedEvent += onPlayerLevelChanged;
        //Fix for Tracker104522 - Playe level trophy is not trackable
        //Force update to playetrophyData
        Main.instance.playerProfile.trophyData.forceModifyTrophyStatus(
                                    mCurrentChallengeGroup.TrophyName,
                                    mCurrentChallengeGroup);

    }

    /// <summary>
    /// Looks at every WeaponPurchase merit, active or not, casts it to GrPurchaseCategoryMerit and,
    /// when its ItemName is currently equipped, passes that inventory item to updateMerit with a
    /// count of 0, then saves after each such update.
    /// </summary>
    public void forceUpdateWeaponPurchaseMerit()
    {
        for (int i = 0; i < mCurrentChallengeGroup.Challenges.Count; i++)
        {
            if (mCurrentChallengeGroup.Challenges[i].MeritType ==
                GrMeritsManager.MeritType.WeaponPurchase)
            {
                GrPurchaseCategoryMerit lPurchaseCategoryMerit =
                    (GrPurchaseCategoryMerit)mCurrentChallengeGroup.Challenges[i];

                InventoryManager mInventoryManager = Main.instance.playerProfile.inventoryManager;
                if (mInventoryManager.isItemEquipped(lPurchaseCategoryMerit.ItemName))
                {
                    lPurchaseCategoryMerit.updateMerit(null, 0,
                        mInventoryManager.getItem(lPurchaseCategoryMerit.ItemName), null, null);
                    save();
                }
            }
        }
    }

    //return the specific challenge
    public GrChallengeGroup getCurrentChallengeGroup()
    {
        return mCurrentChallengeGroup;
    }

    /// <summary>
    /// get the merits of active challenges.
    /// </summary>
    /// <returns></returns>
    public List<GrMerits> getActiveMerits()
    {
        // Collects active merits without duplicates; a count different from the slot limit is only
        // logged as a warning and the list is still returned.
        List<GrMerits> lActiveMerits = new List<GrMerits>();
        GrChallengeGroup lCurrentChallengeGroup = getCurrentChallengeGroup();
        foreach (GrMerits merit in lCurrentChallengeGroup.Challenges)
        {
            if (merit.CurrentMerit == true && !(lActiveMerits.Contains(merit)))
            {
                lActiveMerits.Add(merit);
            }
        }

        UnityEngine.Debug.Log("Number of active Challenges are :" + lActiveMerits.Count.ToString());
        if (lActiveMerits.Count != GrGameConstants.kTotalNumberOfActiveChallenges)
        {
            GrDebug.warning("Challenges broken!!!");
        }

        return lActiveMerits;
    }

    /// <summary>
    /// Clears ChallengeGroupModified so that afterwards it shows only whether a group finished
    /// during this hunt.
    /// </summary>
    public void onHuntBegin()
    {
        mChallengeGroupChanged = false;
    }

    public void onHuntEnd()
    {
    }
    /// <summary>
    /// Entry point for gameplay events of one merit type. It returns early when the current
    /// tutorial step disallows challenge updates, or when the group index is at or past the number
    /// of loaded groups, which includes the case where no groups are loaded.
    /// </summary>
    public void Update(GrMeritsManager.MeritType type, GrAnimal animal, InventoryItem item, GrPickUpItem pickUpItem, GrConsumedItem consumedItem, int count)
    {
        //Fix b/15188571
        if (GrSingleton<GrTutorialManager>.instance != null &&
                                    GrSingleton<GrTutorialManager>.instance.active &&
                                    GrSingleton<GrTutorialManager>.instance.CurrentTutorial != null)
        {
            if (!GrSingleton<GrTutorialManager>.instance.CurrentTutorial.TutorialData.UpdateChallenge)
            { return; }
        }

        if (mNextChallengeGroupID >= GrSingleton<GrChallengeGroupXMLReader>.instance.TotalChallengeGroups)
        {   // Keep going forever at the same challenge.
            return;
        }

        List<GrMerits> lMeritList = mCurrentChallengeGroup.Challenges;
        for (int i = 0; i < mCurrentChallengeGroup.Challenges.Count; i++)
        {
            // Only active, unfinished merits whose type equals the event type receive the event;
            // finished ones stay frozen.
            if (mCurrentChallengeGroup.Challenges[i].CurrentMerit == true &&
                (false == mCurrentChallengeGroup.Challenges[i].MeritFinished))
            {
                GrMerits lMerits = mCurrentChallengeGroup.Challenges[i];

                if (lMerits.MeritType == type)
                {
                    lMerits.updateMerit(animal, count, item, pickUpItem, consumedItem);
                }
            }
        }

        // Kill-count merits also count a mission, but only once the current mission is finished.
        increaseMissionCompletionCountForHunt(false);

        // Runs after the merit updates so merits finished by this event get their notification and
        // are counted in mNumberOfChallengeCompleted.
        addToNotification();

        if (mRenderChallenges == false)
        {
            checkNumberOfActiveChallenges();

            checkCompletionOfChallenge();
        }

        //Update trophy
        Main.instance.playerProfile.trophyData.updateTrophy(mCurrentChallengeGroup);
    }

    // Making a copy of this method to force update on merits
    // which have to counts for all the mission.
    public void increaseMissionCompletionCountForHunt(bool forceUpdate)
    {
        // Without a current mission nothing happens, even when forceUpdate is true; otherwise
        // every active, unfinished KillCount merit records one more completed mission when the
        // mission is finished or the update is forced.
        GrInGameMission lInGameMission = Main.instance.playerProfile.currentMission;

        if (lInGameMission == null)
        {
            return;
        }

        if (lInGameMission.isFinished || forceUpdate)
        {
            List<GrMerits> lMeritList = mCurrentChallengeGroup.Challenges;
            for (int i = 0; i < lMeritList.Count; i++)
            {
                if (lMeritList[i].CurrentMerit == true &&
                    (false == lMeritList[i].MeritFinished))
                {
                    GrKillCountMerits lKillCountMerit = null;
                    if (lMeritList[i].MeritType == GrMeritsManager.MeritType.KillCount)
                    {
                        lKillCountMerit = (GrKillCountMerits)lMeritList[i];
                        lKillCountMerit.updateNumberOfMissionCompleted();
                        mCurrentChallengeGroup.Challenges[i] = lKillCountMerit;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each finished active merit produces exactly one notification, because NotificationAdded is
    /// set before the notification is sent and later calls skip merits with that flag.
    /// </summary>
    private void addToNotification()
    {
        List<GrMerits> lMeritList = mCurrentChallengeGroup.Challenges;
        mIndividualStatus.Clear();
        for (int i = 0; i < lMeritList.Count; i++)
        {
            if (null != lMeritList[i] &&
                lMeritList[i].CurrentMerit == true &&
                lMeritList[i].MeritFinished == true &&
                lMeritList[i].NotificationAdded == false)
            {
                mCurrentChallengeGroup.Challenges[i].NotificationAdded = true;
                GrSingleton<GrNotificationSystem>.instance.Style =
                    GrNotificationSystem.NotificationStyle.Stick_To_Top;
                string lMeritInfo = string.Empty;
                string lString = string.Empty;
                lMeritInfo = lMeritList[i].getInfo();
                // Info text containing "needs " gets its underscores turned into spaces and the
                // phrase "needs a description" removed before display.
                if (lMeritInfo.Contains("needs "))
                {
                    lMeritInfo = lMeritInfo.Replace('_', ' ');
                    lMeritInfo = lMeritInfo.Replace("needs a description", string.Empty);
                }
                // Fix b/15276814 Notification while challenges complete part of the tutorial
                if (!GrSingleton<GrTutorialManager>.instance.active &&
                                                    Globals.sGameMode != Globals.EGameMode.Tutorial)
                {
                    GrSingleton<GrNotificationSystem>.instance.addNotification(lString + lMeritInfo,
                                                                GrUtils.getLocalizedString("core:key_challenge"),
                                                                string.Empty);
                }

                // This counter drives how many replacement merits the refill steps activate next.
                mNumberOfChallengeCompleted++;
                lString = lMeritList[i].getInfo();
                lString += "\n\n";
            }
        }
    }


    /// <summary>
    /// Activates up to mNumberOfChallengeCompleted inactive unfinished merits in index order.
    /// Example: a count of 2 with candidates at indices 3, 5 and 6 activates 3 and 5, then resets
    /// the count to 0; when no candidates exist the count is left unchanged.
    /// </summary>
    public void addNewChallenge()
    {
        if (mNumberOfChallengeCompleted == 0)
        {
            return;
        }

        mPossibleIncompleteChallenges.Clear();
        List<GrMerits> lMeritList = mCurrentChallengeGroup.Challenges;
        for (int i = 0; i < lMeritList.Count; i++)
        {
            if (lMeritList[i].CurrentMerit == false &&
                lMeritList[i].MeritFinished == false)
            {
                mPossibleIncompleteChallenges.Add(i);
            }
        }

        if (mPossibleIncompleteChallenges.Count > 0)
        {
            int lMaxNumberOfChallenges =
                UnityEngine.Mathf.Min(mNumberOfChallengeCompleted, mPossibleIncompleteChallenges.Count);

            for (int i = 0; i < lMaxNumberOfChallenges; i++)
            {
                int index = mPossibleIncompleteChallenges[0];
                mCurrentChallengeGroup.Challenges[index].CurrentMerit = true;
                mPossibleIncompleteChallenges.RemoveAt(0);
            }
            mNumberOfChallengeCompleted = 0;
            mPossibleIncompleteChallenges.Clear();
        }
    }

    /// <summary>
    /// Resets every merit to inactive and unfinished and sets CurrentCount to 0, then activates the
    /// first kTotalNumberOfActiveChallenges merits by index. Example: 10 merits and a limit of 3
    /// leave indices 0, 1 and 2 active. The loop bound comes from getAllChallenges while the writes
    /// go to Challenges at the same index.
    /// </summary>
    private void setLinearChallenges()
    {
        mCurrentChallengeGroup.CurrentCount = 0;
        GrMerits[] merits = mCurrentChallengeGroup.getAllChallenges();

        for (int i = 0; i < merits.Length; i++)
        {
            mCurrentChallengeGroup.Challenges[i].MeritFinished = false;
            mCurrentChallengeGroup.Challenges[i].CurrentMerit = false;
            mPossibleIncompleteChallenges.Add(i);
        }

        for (int i = 0; i < GrGameConstants.kTotalNumberOfActiveChallenges; i++)
        {
            if (0 == mPossibleIncompleteChallenges.Count)
            { break; }

            if (mPossibleIncompleteChallenges.Count > 0)
            {
                int lIndex = mPossibleIncompleteChallenges[0];
                mCurrentChallengeGroup.Challenges[lIndex].MeritFinished = false;
                mCurrentChallengeGroup.Challenges[lIndex].CurrentMerit = true;
                mPossibleIncompleteChallenges.RemoveAt(0);
            }
        }

        mPossibleIncompleteChallenges.Clear();
    }

    /// <summary>
    /// Does nothing when no active merit has been counted as finished or the group has already
    /// reached TargetCount. Candidates are every unfinished merit, whether already active or not,
    /// in index order, and up to mNumberOfChallengeCompleted of them are marked active; the counter
    /// itself is not reset here.
    /// </summary>
    private void setActiveChallenges()
    {
        if (mNumberOfChallengeCompleted == 0)
        {
            return;
        }

        if (mCurrentChallengeGroup.CurrentCount < mCurrentChallengeGroup.TargetCount)
        {
            GrMerits[] merits = mCurrentChallengeGroup.getAllChallenges();

            for (int i = 0; i < merits.Length; i++)
            {
                if (merits[i].MeritFinished == false)
                {
                    mPossibleIncompleteChallenges.Add(i);
                }
            }

            int lMaxNumberOfChallenges =
                UnityEngine.Mathf.Min(mNumberOfChallengeCompleted, mPossibleIncompleteChallenges.Count);

            for (int i = 0; i < lMaxNumberOfChallenges; i++)
            {
                int index = mPossibleIncompleteChallenges[0];
                mCurrentChallengeGroup.Challenges[index].CurrentMerit = true;
                mPossibleIncompleteChallenges.RemoveAt(0);
            }
            mPossibleIncompleteChallenges.Clear();
        }
    }

    /// <summary>
    /// Finished merits stop occupying active slots but keep MeritFinished, so the refill methods,
    /// which pick only unfinished merits, never bring them back.
    /// </summary>
    public void resetPreviousActiveChallenges()
    {
        int lNumberOfMerits = mCurrentChallengeGroup.Challenges.Count;
        for (int i = 0; i < lNumberOfMerits; i++)
        {
            if ((mCurrentChallengeGroup.Challenges[i].MeritFinished == true) &&
               (mCurrentChallengeGroup.Challenges[i].CurrentMerit == true))
            {
                mCurrentChallengeGroup.Challenges[i].CurrentMerit = false;
            }
        }
    }

    /// <summary>
    /// First pass counts active merits and deactivates any beyond the slot limit, so those with
    /// higher indices lose their slot; it also adds each active finished merit to
    /// mNumberOfChallengeCompleted without resetting it first.
    /// </summary>
    public void checkNumberOfActiveChallenges()
    {
        GrMerits[] merits = mCurrentChallengeGroup.getAllChallenges();
        int number = 0;
        for (int i = 0; i < merits.Length; i++)
        {
            if (merits[i].CurrentMerit == true)
            {
                number += 1;
            }

            if (merits[i].CurrentMerit == true && merits[i].MeritFinished == true)
            {
                mNumberOfChallengeCompleted++;
            }

            if (number > GrGameConstants.kTotalNumberOfActiveChallenges)
            {
                number--;
                mCurrentChallengeGroup.Challenges[i].CurrentMerit = false;
            }
        }

        // Fills missing slots from inactive unfinished merits in index order. Example: limit 3
        // with only indices 0 and 4 active leaves 1 slot, and candidates 1 and 2 give index 1; the
        // counter is then reset to 0.
        if (number < GrGameConstants.kTotalNumberOfActiveChallenges)
        {
            int numberofIncompleteChallenge =
                GrGameConstants.kTotalNumberOfActiveChallenges - number;

            mPossibleIncompleteChallenges.Clear();

            for (int i = 0; i < merits.Length; i++)
            {
                if (merits[i].CurrentMerit == false &&
                    merits[i].MeritFinished == false)
                {
                    mPossibleIncompleteChallenges.Add(i);
                }
            }

            int lMaxNumberOfChallenges =
                UnityEngine.Mathf.Min(numberofIncompleteChallenge,
                          mPossibleIncompleteChallenges.Count);

            for (int i = 0; i < lMaxNumberOfChallenges; i++)
            {
                int index = mPossibleIncompleteChallenges[0];
                mCurrentChallengeGroup.Challenges[index].CurrentMerit = true;
                mPossibleIncompleteChallenges.RemoveAt(0);
            }

            mNumberOfChallengeCompleted = 0;
            mPossibleIncompleteChallenges.Clear();
        }
    }

    /// <summary>
    /// Decides whether the current group is finished and moves the challenge flow forward when any
    /// active merit has finished since the last reset.
    /// </summary>
    public void checkCompletionOfChallenge()
    {
        GrMerits[] merits = mCurrentChallengeGroup.getAllChallenges();
        int number = 0;
        for (int i = 0; i < merits.Length; i++)
        {
            // Counts finished merits whether active or not, so merits already deactivated after
            // finishing still count toward the group target.
            if (merits[i].MeritFinished == true)
            {
                number += 1;
            }
        }

        mNumberOfChallengeCompleted = 0;

        for (int i = 0; i < merits.Length; i++)
        {

            if (merits[i].CurrentMerit == true && merits[i].MeritFinished == true)
            {
                mNumberOfChallengeCompleted++;
            }

        }

        // Example: TargetCount 5 with 5 finished merits marks the group completed; with 4,
        // CurrentCount becomes 4 and the group stays open.
        if (number >= mCurrentChallengeGroup.TargetCount)
        {
            mCurrentChallengeGroup.ChallengeGroupCompleted = true;
        }
        else
        {
            mCurrentChallengeGroup.CurrentCount = number;
            mCurrentChallengeGroup.ChallengeGroupCompleted = false;
        }

        // With no active finished merit, nothing else changes: no trophy update, no slot refill
        // and no group switch.
        if (mNumberOfChallengeCompleted == 0)
        {
            return;
        }

        //Update the trophy
        Main.instance.playerProfile.trophyData.updateTrophy(mCurrentChallengeGroup);

        // Must come before the refill below so finished merits no longer count as active.
        resetPreviousActiveChallenges();

        if (mCurrentChallengeGroup.ChallengeGroupCompleted)
        {
            // The completed group's data is captured from mNextChallengeGroupID before the index
            // is incremented, so it describes the group just finished, and the rewards are labeled
            // with that group's name.
            mChallengeGroupChanged = true;
            if (mCompletedChallengeGroup == null)
            {
                mCompletedChallengeGroup = new GrChallengeGroup();
            }
            //Store the completed chalenge data for notification
            mCompletedChallengeGroup.setChallengeGroupData(mNextChallengeGroupID);

            //give the player reward at this point.
            givePlayerRewards(mCurrentChallengeGroup.Data.Rewards,
                              mCompletedChallengeGroup.GroupName);

            mNewChallengeAvailable = true;

            // Example: with 4 groups, finishing index 2 loads index 3, while finishing index 3
            // reaches 4, which is not below 4, so recreateChallenges restarts at group 0 with
            // fresh progress.
            mNextChallengeGroupID++;
            if (mNextChallengeGroupID < GrSingleton<GrChallengeGroupXMLReader>.instance.TotalChallengeGroups)
            {
                mCurrentChallengeGroup.setChallengeGroupData(mNextChallengeGroupID);
                // Setting the counter to the slot limit lets setActiveChallenges, if the new
                // group's CurrentCount is below its TargetCount, activate that many unfinished
                // merits in index order.
                mNumberOfChallengeCompleted = GrGameConstants.kTotalNumberOfActiveChallenges;
                setActiveChallenges();
            }
            else
            {   // Hit the end of the challenges; keep repeating the last one.
                recreateChallenges();
            }
        }
        else
        {
            // Group still open: finished merits are replaced by inactive unfinished ones.
            addNewChallenge();
            mNewChallengeAvailable = false;
        }
    }

    /// <summary>
    /// Returns false when no buffer could be built; otherwise returns GrUtils.saveFile's result.
    /// </summary>
    public bool save()
    {
        byte[] xmlBuffer = saveToBuffer();
        if (xmlBuffer == null)
        {
            return false;
        }

        return GrUtils.saveFile(kFileName, xmlBuffer);
    }

    // Save State to XML String.
    public byte[] saveToBuffer()
    {
        // An index equal to the group count is still saved; only an index beyond it produces no
        // buffer.
        if (mNextChallengeGroupID > GrSingleton<GrChallengeGroupXMLReader>.instance.TotalChallengeGroups)
        {
            return (null);
        }

        // Writes format version 1, which loadFromBuffer requires.
        string xml = "<xml>";
        xml += "\n\t<version>";
        xml += "1";
        xml += "</version>";
        xml += "\n\t<challenge_set>";       //challenge group
        xml += "\n\t<challenges>";          //challenge
        xml += "\n\t\t<ChallengeId>";            //id of the challenge
        // Stored one-based; loadFromBuffer subtracts 1. Example: index 0 is saved as 1.
        xml += (mNextChallengeGroupID + 1).ToString();
        xml += "</ChallengeId>";
        xml += "\n\t\t<name>";                     //challenge name
        xml += mCurrentChallengeGroup.GroupName;
        xml += "</name>";

        // save each indivisual challenge  (merit)
        List<GrMerits> lMeritList = mCurrentChallengeGroup.Challenges;
        xml += "\n\t\t<individualChallenge>";
        for (int i = 0; i < lMeritList.Count; i++)
        {
            xml += "\n\t\t<challenge>";

            xml += "\n\t\t\t<challenge_type>";          // type of merit(archievement)
            xml += lMeritList[i].MeritType.ToString();
            xml += "</challenge_type>";

            xml += "\n\t\t\t<challenge_name>";         //name of the merit(archievement)
            xml += lMeritList[i].MeritName;
            xml += "</challenge_name>";

            xml += "\n\t\t\t<current_challenge>";     //whether this merit is being currently rendered(active) challenge
            xml += lMeritList[i].CurrentMerit.ToString();
            xml += "</current_challenge>";

            // Progress encoding depends on type: KillCount writes kills and missions as "7,2",
            // Consumable writes one count per item separated by commas, the other listed types
            // write a single number, and any other type leaves the element empty.
            xml += "\n\t\t\t<total>";                  //total of this merit(archievement)
            if (lMeritList[i].MeritType == GrMeritsManager.MeritType.KillCount)
            {
                xml += ((GrKillCountMerits)lMeritList[i]).TotalKill;
                xml += ",";
                xml += ((GrKillCountMerits)lMeritList[i]).TotalMission;
            }
            if (lMeritList[i].MeritType == GrMeritsManager.MeritType.MissionCompletion)
            {
                xml += ((GrMissionCompletionMerits)lMeritList[i]).TotalCurrentMissionCompleted;
            }
            if (lMeritList[i].MeritType == GrMeritsManager.MeritType.PlayerLevel)
            {
                xml += ((GrPlayerLevelMerit)lMeritList[i]).TotalPlayerLevel;
            }
            if (lMeritList[i].MeritType == GrMeritsManager.MeritType.WeaponPurchase)
            {
                xml += ((GrPurchaseCategoryMerit)lMeritList[i]).TotalPurchaseCount;
            }
            if (lMeritList[i].MeritType == GrMeritsManager.MeritType.PickUp)
            {
                xml += ((GrPickUpMerits)lMeritList[i]).CurrentCount;
            }
            if (lMeritList[i].MeritType == GrMeritsManager.MeritType.Consumable)
            {
                List<GrConsumablEntity> lConsumableItems = ((GrConsumableMerits)lMeritList[i]).ConsumableItems;
                for (int j = 0; j < lConsumableItems.Count; j++)
                {
                    if (j > 0)
                    {
                        xml += ",";
                    }
                    xml += lConsumableItems[j].CurrentCount;
                }
            }
            xml += "</total>";

            xml += "\n\t\t\t<achieved>";           //whether this merit is achieved
            // bool.ToString writes "True" or "False", which bool.TryParse reads back.
            xml += lMeritList[i].MeritFinished.ToString();
            xml += "</achieved>";

            xml += "\n\t\t</challenge>";
        }
        xml += "\n\t\t</individualChallenge>";
        xml += "\n\t</challenges>";
        xml += "\n\t</challenge_set>";
        xml += "\n</xml>";

        UTF8Encoding enc = new UTF8Encoding();
        byte[] aBuffer = enc.GetBytes(xml);
        return aBuffer;
    }

    // Load Game State from XML File.
    public bool load()
    {
        // Returns false when there is no saved file.
        byte[] aBuffer = GrUtils.loadFile(kFileName);
        if (aBuffer == null)
        {
            return (false);
        }

        return (loadFromBuffer(aBuffer));
    }

    /// <summary>
    /// Rebuilds the current group from a saved buffer. It returns false on malformed XML, a missing
    /// version, a version other than 1, a missing ChallengeId or a group name the definition reader
    /// does not know. Challenges is cleared before the group is read, so a false return from that
    /// point on can leave the list empty or partly filled.
    /// </summary>
    public bool loadFromBuffer(byte[] buffer)
    {

        XmlDocument document = new XmlDocument();
        // No external resources such as DTDs are fetched while parsing.
        document.XmlResolver = null;
        MemoryStream stream = new MemoryStream(buffer, 0, buffer.Length);
        bool parseError = false;
        try
        {
            document.Load(stream);
        }
        catch (XmlException e)
        {
            GrDebug.log(string.Format("Exception: {0}", e.ToString()));
            parseError = true;
        }

        if (parseError == true)
        {
            return (false);
        }

        XmlNode lNode = document["xml"];
        XmlNode versionNode = lNode["version"];
        if (null == versionNode)
        {
            return (false);
        }

        // Validate version number.
        int version = int.Parse(lNode.FirstChild.InnerXml);
        if (version != 1)
        {
            return (false);
        }

        if (lNode.HasChildNodes)
        {
            mCurrentChallengeGroup.Challenges.Clear();
            // Walks every child of challenge_set; saveToBuffer writes only one, and if there were
            // several, the last one read would determine the group index.
            for (XmlNode lChallengeGroupNode = lNode["challenge_set"].FirstChild;
                lChallengeGroupNode != null;
                lChallengeGroupNode = lChallengeGroupNode.NextSibling)
            {
                string lName = lChallengeGroupNode["name"].InnerXml;
                XmlNode lChallengeIDNode = GrXml.getChild(lChallengeGroupNode, "ChallengeId");
                if (null == lChallengeIDNode)
                {
                    return (false);
                }

                // int.TryParse writes 0 when parsing fails, replacing the default of 1; a result
                // of 0 or less leaves mNextChallengeGroupID unchanged. Example: "3" gives index 2.
                int lChallengeIndex = 1;
                int.TryParse(lChallengeIDNode.InnerXml, out lChallengeIndex);

                if (lChallengeIndex > 0)
                {
                    mNextChallengeGroupID = lChallengeIndex - 1;
                }


                if (false == GrSingleton<GrChallengeGroupXMLReader>.instance.getValidityOfChallenge(lName))
                {
                    return (false);
                }

                // The group definition for the saved index is loaded before its merits are added
                // back.
                mCurrentChallengeGroup.setChallengeGroupDataForSavedChallenges(mNextChallengeGroupID);
                mCurrentChallengeGroup.ChallengeGroupCompleted = false;
                // read individual challenge (Merit)
                for (XmlNode lIndividualChallengeNode = lChallengeGroupNode["individualChallenge"].FirstChild;
                    lIndividualChallengeNode != null;
                    lIndividualChallengeNode = lIndividualChallengeNode.NextSibling)
                {

                    // Get challenge type (merit)
                    GrMeritsManager.MeritType lType;
                    GrUtils.stringToEnum<GrMeritsManager.MeritType>(lIndividualChallengeNode["challenge_type"].InnerXml, out lType);

                    // Get challenge name (merit)
                    string lChallengeName = lIndividualChallengeNode["challenge_name"].InnerXml;

                    // Get if the merit is currently rendered.
                    bool lActive;
                    bool.TryParse(lIndividualChallengeNode["current_challenge"].InnerXml, out lActive);

                    // Get if the merit is achieved.
                    bool lAchieved;
                    bool.TryParse(lIndividualChallengeNode["achieved"].InnerXml, out lAchieved);

                    int lChallengeTotal = 0;
                    int lMissionCount = 0;
                    string[] lTotalArray = null;

                    // Challenge total (merit)
                    if (lType == GrMeritsManager.MeritType.KillCount)
                    {
                        // Example: "7,2" restores 7 kills into the first target and 2 completed
                        // missions.
                        string[] lDataParts = lIndividualChallengeNode["total"].InnerXml.Split(',');
                        int.TryParse(lDataParts[0], out lChallengeTotal);
                        int.TryParse(lDataParts[1], out lMissionCount);
                    }
                    else if (lType == GrMeritsManager.MeritType.Consumable)
                    {
                        lTotalArray = lIndividualChallengeNode["total"].InnerXml.Split(',');
                    }
                    else
                    {
                        int.TryParse(lIndividualChallengeNode["total"].InnerXml, out lChallengeTotal);
                    }

                    if (lType == GrMeritsManager.MeritType.KillCount)
                    {
                        // Each merit is fetched fresh from its type's definition reader by name,
                        // and the saved progress is laid on top of it; a name the reader does not
                        // know returns null and the merit is dropped.
                        GrKillCountMerits lMerit = GrSingleton<GrKillCountMeritXMLReader>.instance.getMerit(lChallengeName);
                        if (lMerit != null)
                        {
                            lMerit.TargetDetail[0].currentCount = lChallengeTotal;
                            lMerit.TotalMission = lMissionCount;
                            lMerit.CurrentMerit = lActive;
                            lMerit.MeritFinished = lAchieved;
                            mCurrentChallengeGroup.Challenges.Add(lMerit);
                        }
                    }
                    if (lType == GrMeritsManager.MeritType.MissionCompletion)
                    {
                        GrMissionCompletionMerits lMerit = GrSingleton<GrMissionCompletionXMLReader>.instance.getMerit(lChallengeName);
                        if (lMerit != null)
                        {
                            lMerit.TotalCurrentMissionCompleted = lChallengeTotal;
                            lMerit.CurrentMerit = lActive;
                            lMerit.MeritFinished = lAchieved;
                            mCurrentChallengeGroup.Challenges.Add(lMerit);
                        }
                    }
                    if (lType == GrMeritsManager.MeritType.PlayerLevel)
                    {
                        GrPlayerLevelMerit lMerit = GrSingleton<GrPlayerLevelMeritXMLReader>.instance.getMerit(lChallengeName);
                        if (lMerit != null)
                        {
                            lMerit.TotalPlayerLevel = lChallengeTotal;
                            lMerit.CurrentMerit = lActive;
                            lMerit.MeritFinished = lAchieved;
                            mCurrentChallengeGroup.Challenges.Add(lMerit);
                        }
                    }
                    if (lType == GrMeritsManager.MeritType.WeaponPurchase)
                    {
                        GrPurchaseCategoryMerit lMerit = GrSingleton<GrPurchaseCategoryXMLReader>.instance.getMerit(lChallengeName);
                        if (lMerit != null)
                        {
                            lMerit.TotalPurchaseCount = lChallengeTotal;
                            lMerit.CurrentMerit = lActive;
                            lMerit.MeritFinished = lAchieved;
                            mCurrentChallengeGroup.Challenges.Add(lMerit);
                        }
                    }
                    if (lType == GrMeritsManager.MeritType.PickUp)
                    {
                        GrPickUpMerits lMerit = GrSingleton<GrPickUpMeritsXMLReader>.instance.getMerit(lChallengeName);
                        if (lMerit != null)
                        {
                            lMerit.CurrentCount = lChallengeTotal;
                            lMerit.CurrentMerit = lActive;
                            lMerit.MeritFinished = lAchieved;
                            mCurrentChallengeGroup.Challenges.Add(lMerit);
                        }
                    }
                    if (lType == GrMeritsManager.MeritType.Consumable)
                    {
                        GrConsumableMerits lMerit = GrSingleton<GrConsumableMeritXMLReader>.instance.getMerit(lChallengeName);
                        if (lMerit != null)
                        {
                            // Bounded by both lengths, so extra saved counts are ignored, and
                            // items with no saved count keep the value the reader gave them.
                            for (var j = 0; j < lTotalArray.Length && j < lMerit.ConsumableItems.Count; j++)
                            {
                                int lValue = 0;
                                int.TryParse(lTotalArray[j], out lValue);
                                lMerit.ConsumableItems[j].CurrentCount = lValue;
                            }
                            lMerit.CurrentMerit = lActive;
                            lMerit.MeritFinished = lAchieved;
                            mCurrentChallengeGroup.Challenges.Add(lMerit);
                        }
                    }

                    mCurrentChallengeGroup.ChallengeGroupCompleted = false;
                }
            }
        }
        return (true);
    }

    /// <summary>
    /// Returns the shared mIndividualStatus list holding the details of active merits; its contents
    /// are replaced on the next call or by addToNotification.
    /// </summary>
    public List<string> getActiveChallengeStatus()
    {
        mIndividualStatus.Clear();
        List<GrMerits> lMeritList = mCurrentChallengeGroup.Challenges;
        for (int i = 0; i < lMeritList.Count; i++)
        {
            if (null != lMeritList[i] && lMeritList[i].CurrentMerit == true)
            {
                string lString = lMeritList[i].getDetail();
                lString += "\n\n";
                mIndividualStatus.Add(lString);
            }
        }
        return mIndividualStatus;
    }

    /// <summary>
    /// Restarts at group 0 with every merit cleared, then activates the first slots through
    /// setLinearChallenges.
    /// </summary>
    public void recreateChallenges()
    {
        mNextChallengeGroupID = 0;
        mCurrentChallengeGroup.setChallengeGroupData(mNextChallengeGroupID);
        mCurrentChallengeGroup.CurrentCount = 0;
        mNumberOfChallengeCompleted = 0;
        setLinearChallenges();

    }

    public void debugPrint()
    {
        // Asserts that the group holds at least 8 merits, then logs the group summary and each
        // merit's active and finished flags.
        GrDebug.assert((mCurrentChallengeGroup.Challenges.Count >= 8));
        GrDebug.log(string.Format("challenge group {0}: name:{1} completed:{2} target:{3} total:{4}.", 
                    mNextChallengeGroupID, 
                    mCurrentChallengeGroup.GroupName,
                    mCurrentChallengeGroup.CurrentCount, 
                    mCurrentChallengeGroup.TargetCount, 
                    mCurrentChallengeGroup.Challenges.Count));
        int totalFinished = 0;
        int totalCurrent = 0;
        for (int i = 0; i < mCurrentChallengeGroup.Challenges.Count; i++)
        {
            GrMerits merit = mCurrentChallengeGroup.Challenges[i];
            GrDebug.log(string.Format("challenge {0}: name:{1} active:{2} finished:{3}.", i, merit.MeritName, merit.CurrentMerit, merit.MeritFinished));
            if (merit.MeritFinished == true)
            {
                totalFinished += 1;
            }
            if (merit.CurrentMerit == true)
            {
                totalCurrent += 1;
            }
        }
    }

    public static string fileName
    {
        get { return kFileName; }
    }
    public int CompletedFromActiveChallenge
    {
        get { return mNumberOfChallengeCompleted; }
    }

    public bool RenderChallenges
    {
        get { return mRenderChallenges; }
        set { mRenderChallenges = value; }
    }

    public bool PlayerLevelChanged
    {
        get { return mPlayerLevelChanged; }
        set { mPlayerLevelChanged = value; }
    }

    public bool ShowUnlockedItem
    {
        get { return mShowUnlockedItem; }
        set { mShowUnlockedItem = value; }
    }

    public bool ChallengeGroupModified
    {
        get { return mChallengeGroupChanged; }
        set { mChallengeGroupChanged = value; }
    }

    /// <summary>
    /// Zero-based index of the group currently being played.
    /// </summary>
    public int ChallengeGroupID
    {
        get { return mNextChallengeGroupID;}
    }

    public GrChallengeGroup CompletedChallengeGroup
    {
        get { return mCompletedChallengeGroup; }
    }
    public bool getNewChallengeAvailable()
    {
        return mNewChallengeAvailable;
    }


    /// <summary>
    /// Cash grants hard currency and is skipped when the quantity is zero; Gold is recorded through
    /// GWalletHelper and also added to the profile's soft currency; XP is added to the profile. Any
    /// other reward type is ignored.
    /// </summary>
    private void givePlayerRewards(List<GrChallengeGroupData.Reward> rewards, String GroupName)
    {
        PlayerProfile playerProfile = Main.instance.playerProfile;
        foreach (GrChallengeGroupData.Reward reward in rewards)
        {
            switch (reward.mType)
            {
                case GrChallengeGroupData.Reward.Type.Cash:
                    //handle hard currency award
                    if (reward.mQuantity != 0)
                    {
                        playerProfile.addHardCurrency((uint)reward.mQuantity, "Challenge Group Complete:" + GroupName, "CREDIT_IN_GAME_AWARD");
                    }
                    break;
                case GrChallengeGroupData.Reward.Type.Gold:
                    //handle soft currency awards                    
                    GWalletHelper.AddSoftCurrency(reward.mQuantity, "CREDIT_SC", "Challenge Group Complete:" + GroupName);
                    playerProfile.addSoftCurrency((uint)reward.mQuantity);
                    break;
                case GrChallengeGroupData.Reward.Type.XP:
                     playerProfile.addXp((uint)reward.mQuantity);
                     break;
            }
        }
    }

    /// <summary>
    /// Ignores the level passed in and reads the current level instead; only levels above 1 raise
    /// the two flags.
    /// </summary>
    void onPlayerLevelChanged(uint level)
    {
    	if (Main.instance.playerProfile.xpManager.currentLevel > 1)
    	{
        	mPlayerLevelChanged = true;
        	mShowUnlockedItem = true;
        }
    }
}
