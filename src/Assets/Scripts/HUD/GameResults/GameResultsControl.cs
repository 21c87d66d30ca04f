/*
 * Builds and animates the end-of-game results panel. Start sets the title and invokes, by name,
 * the method held in invokeMode, such as the private Stampede or Mission, which nothing in this
 * class calls directly. Start also begins the accuracy count-up, schedules the exit button and the
 * start-complete callback, and subscribes to world rank updates. Displayed numbers climb through
 * ticker methods that re-Invoke themselves every 0.1 seconds, each adding TickUp's share of the
 * remaining gap. Prefabs are created at runtime and placed on attach points through AttachObject.
 * The public parameters and arrays must be filled before the invoked methods read them.
 */
using UnityEngine;

public class GameResultsControl : MonoBehaviour
{
    // Color Tints
    public Color tintGood;
    public Color tintBad;
    public Color tintHighlight;
    public Color tintNuetral;
    public Color tintLowImpact;

    // Component prefabs
    public float tickRate;
    public LeaderBoardControl prefabLeaderBoard;
    public AnimalBoardControl prefabAnimalBoard;
    public RankBadgeControl prefabRankBadge;
    public Transform prefabSuccess;
    public Transform prefabFail;
    public AnimalPlaqueControl prefabAnimalPlaque;
    public LevelUpControl prefabLevelUp;
    public UIButton prefabExit;
    public UIButton prefabReplay;

    // Attach Points
    public GameObject attachStatusCenter;
    public GameObject attachStatusLeft;
    public GameObject attachStatusRight;
    public GameObject attachExit;
    public GameObject attachAnimals;
    public GameObject attachLeaderBoard;
    public GameObject attachReplay;

    // GameResult Parameters
    public string windowTitle;
    public string[] resultNames;

    // Button Parameters.
    public string replayLable;

    // Animal Board Parameters
    public float standardDelay = 3.0f;
    public float postLevelUpDelay = 2.25f;
    /// <summary>
    /// Name of a method on this component that Start invokes with zero delay to build the
    /// mode-specific content; it must match a method name exactly or nothing is built.
    /// </summary>
    public string invokeMode;

    // Burst Accuracy
    public int accuracyFired;
    public int accuracyHit;

    // Mission Parameters
    public int accuracyValue;
    public int xpAward;
    public int coinAward;
    public bool missionSuccess;
    public int animalTypes;
    public int[] animalKills;
    public int[] animalTargets;
    public string[] animalTexturePaths;

    // Leader Board Parameters;
    public int playerIs; // Index of scores and names of carrage occupant that is player.
    public int wavesCount;
    public int accuracyScore;
    public int timeScore;
    public int totalScore;
    public int[] playerScores; // Carriage Passenger Scores
    public int friendRank;
    public bool showWorldRank = true;
    public bool showFriendRank = true;
    public int worldRank;

    /// <summary>
    /// Per-row flags written by setLeaderboardScores: true only for the player's row, and used to
    /// enable that row's SpawnDelayed effect. It needs at least four entries.
    /// </summary>
    public bool[] listSheen;

    // Game GUI: Components
    public SpriteText fieldWindowTitle;
    public SpriteText fieldAccuracyLable;
    public SpriteText fieldAccuracyFraction;
    public SpriteText fieldAccuracyPercent;
    public SpriteText fieldRewardLable;
    public SpriteText[] fieldRewards;

    // Buttons

    public UIButton buttonReplay;
    public UIButton buttonExit;

    // Components
    public LeaderBoardControl leaderBoard;
    public RankBadgeControl worldRankBadge;
    public RankBadgeControl friendRankBadge;
    public AnimalBoardControl animalBoard;
    public Transform resultStatus;
    public SpawnDelayed fanfareControl;
    public SpawnDelayed[] rewardFlashes;
    public LevelUpControl levelUp;
    public bool hardCurrencyAvailable = false;
    /// <summary>
    /// Currently displayed values of the count-up animations. They start at 0 and rise toward
    /// accuracyFired, accuracyHit, xpAward and coinAward. coinAwardTick is shared by both coin
    /// tickers.
    /// </summary>
    private int accuracyFiredTick;
    private int accuracyHitTick;
    private int xpAwardTick;
    private int coinAwardTick;

    private string levelUpStrA = string.Empty;
    private string levelUpStrB = string.Empty;

    /// <summary>
    /// Raised 0.1 seconds after Start through CallOnStartComplete, so listeners run after Start has
    /// scheduled everything.
    /// </summary>
    public delegate void OnStartComplete();
    public OnStartComplete onStartComplete;

    /// <summary>
    /// Bound to the exit button when MakeExitWait creates it, so it must be assigned before that
    /// delay elapses.
    /// </summary>
    public UIButton.Delegate exitButtonDelegate;

    // Use this for initialization
    void Start()
    {
        fieldWindowTitle.Text = windowTitle;
        // Invoke schedules the call by name rather than running it inline, so the mode content is
        // built after Start returns.
        Invoke(invokeMode, 0.0f);
        Invoke("AccuracyTicker", 0.3f);
        MakeExit();

        Invoke("CallOnStartComplete", 0.1f);

        // Paired with the removal in OnDestroy, so the handler does not stay registered after this
        // panel is destroyed.
        GrSingleton<GrGameCenter>.instance.WorldRankUpdated += showUpdatedRank;
    }

    void OnDestroy()
    {
        // Removes the handler only while the GrGameCenter singleton still exists.
        if (GrSingleton<GrGameCenter>.exists())
        {
            GrSingleton<GrGameCenter>.instance.WorldRankUpdated -= showUpdatedRank;
        }
    }

    public void updateFriendScore(string result)
    {
    }

    private bool worldRankJobAdded = false;
    /// <summary>
    /// Handles WorldRankUpdated. When the world badge is shown, updates for any leaderboard other
    /// than the current mission's are ignored, and that early return also skips the score
    /// comparison below. Otherwise the badge text and Rank are set from the reported rank.
    /// Separately, when the current mode is MainGame, a stampede leaderboard update is requested if
    /// the local stampede score beats the reported score.
    /// </summary>
    public void showUpdatedRank(string leaderboardId, int score, int rank)
    {
        GrDebug.log(string.Format("GameResultsControl.showUpdatedRank leaderboard={0} score={1} rank={2}", leaderboardId, score, rank));

        Leaderboards.eType leaderboardType = Main.instance.playerProfile.currentMission.getLeaderboardType();

        if (showWorldRank && worldRankBadge != null)
        {
            string matchingLeaderboardId = null;

            matchingLeaderboardId = GrSingleton<Leaderboards>.instance.getGcLeaderboard(leaderboardType);

            // only let us update with the proper leaderboard
            if (matchingLeaderboardId != leaderboardId)
            {
                GrDebug.log("GameResultsControl.showUpdatedRank incorrect leaderboard");
                return;
            }

            string newRank = null;
            // A rank of zero or less shows the localized "not ranked" text, but Rank is still set
            // to that value.
            if (rank <= 0)
            {
                newRank = GrUtils.getLocalizedString("core:not_ranked");
            }
            else
            {
                newRank = string.Format("{0}", rank);
            }

            worldRankBadge.rankText.Text = newRank;
            worldRankBadge.Rank = rank;
        }

        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        if (mainGame != null)
        {
            // For example, a stampedeScore of 1200 against a reported 1000 triggers an update;
            // equal scores do not.
            if (mainGame.player.stampedeScore > score)
            {
                GrSingleton<Leaderboards>.instance.updateStampedeLeaderBoards(leaderboardType);
            }
            else
            {
                Debug.Log("Score is less than prev");
            }
        }
    }

    private void CallOnStartComplete()
    {
        if (onStartComplete != null)
        {
            onStartComplete();
        }
    }

    public void MatingCall()
    {

    }

    public void MissionDone()
    {

    }

    /// <summary>
    /// Schedules the exit button. With the defaults, it appears at 3.0 s, or at 5.25 s when the
    /// player level changed, which is 2.25 s after LevelUpWait shows its panel at standardDelay.
    /// </summary>
    public void MakeExit()
    {
        // exit should always be appearing at the end of things. we base our calculations off the level up delayed time for convenience
        float delayTime = standardDelay;
        if (GrSingleton<GrChallengeGroupManager>.instance.PlayerLevelChanged)
        {
            delayTime += postLevelUpDelay;
        }

        Invoke("MakeExitWait", delayTime);
    }

    private void MakeExitWait()
    {
        buttonExit = Object.Instantiate(prefabExit) as UIButton;
        AttachObject(buttonExit.transform, attachExit.transform);
        buttonExit.setDelegate(exitButtonDelegate, string.Empty);
    }

    /// <summary>
    /// Creates the replay button under the leaderboard attach point with replayLable as its text;
    /// no delegate is bound here.
    /// </summary>
    public void MakeReplay()
    {
        buttonReplay = Object.Instantiate(prefabReplay) as UIButton;
        AttachObject(buttonReplay.transform, attachLeaderBoard.transform);
        buttonReplay.Text = replayLable;
    }

    /// <summary>
    /// Stores the two texts for LevelUpWait, which shows them after standardDelay: strA goes into
    /// the level field and strB into the text block.
    /// </summary>
    public void LevelUp(string strA, string strB)
    {
        levelUpStrA = strA;
        levelUpStrB = strB;

        Invoke("LevelUpWait", standardDelay);
    }

    /// <summary>
    /// Fills the four leaderboard rows from resultNames and playerScores, so those arrays,
    /// listSheen and the board's field arrays need at least four entries. Each name field's parent
    /// needs a SpawnDelayed component.
    /// </summary>
    public void setLeaderboardScores()
    {
        GrDebug.log("setLeaderboardScores");

        // Samples the colour of the row after the player's, wrapping 3 to 0. With playerIs in 0..3
        // that row is never the player's own. For example, playerIs 3 samples row 0. Every
        // non-player row gets this colour and the player's row is white.
        int whoIsPlayer = playerIs + 1;
        if (whoIsPlayer >= 4) whoIsPlayer = 0;
        
        SpriteText singleField = leaderBoard.fieldNames[whoIsPlayer];
        Color cacheColor = singleField.Color;

        for (int index = 0; index < 4; index++)
        {
            leaderBoard.fieldNames[index].Text = resultNames[index];
            listSheen[index] = (index == playerIs);

            Color a = (index == playerIs) ? Color.white : cacheColor;

            leaderBoard.fieldNames[index].SetColor(a);
            leaderBoard.fieldScores[index].SetColor(a);

            GrDebug.log(string.Format("setLeaderboardScores: index={0} name ={1} score={2}.", index, resultNames[index], playerScores[index]));
            
            // Scores of zero or less leave the cell blank. Positive scores get group separators,
            // for example 12345 becomes "12,345" in a culture that uses commas.
            if (playerScores[index] > 0)
                leaderBoard.fieldScores[index].Text = playerScores[index].ToString("#,###,###");
            else
                leaderBoard.fieldScores[index].Text = string.Empty;

            leaderBoard.fieldNames[index].transform.parent.GetComponent<SpawnDelayed>().enabled = listSheen[index];
        }
    }

    private void LevelUpWait()
    {
        // instantiate in the center
        levelUp = Object.Instantiate(prefabLevelUp) as LevelUpControl;

        AttachObject(levelUp.transform, attachStatusCenter.transform);
        levelUp.level.Text = levelUpStrA;
        levelUp.textBlock.Text = levelUpStrB;
    }

    /// <summary>
    /// Stampede results always show the success status, flash reward slot 0, count up coins into
    /// fieldRewards[0] starting after 1.5 s, and add the replay button.
    /// </summary>
    private void Stampede()
    {
        resultStatus = Object.Instantiate(prefabSuccess) as Transform;
        AttachObject(resultStatus, attachStatusCenter.transform);

        Invoke("StampedeRewardTicker", 1.5f);
        rewardFlashes[0].enabled = true;
        MakeReplay();
    }

    /// <summary>
    /// Creates the world rank badge once; later calls do nothing while a badge exists. When the
    /// player is signed in, the cached rank string is shown or parsed. An empty string leaves the
    /// badge waiting for data, which showUpdatedRank can fill in later. When not signed in, the
    /// badge is marked offline with the "not signed in" text.
    /// </summary>
    public void ShowRanks()
    {
        if (showWorldRank && worldRankBadge == null)
        {
            worldRankBadge = Object.Instantiate(prefabRankBadge) as RankBadgeControl;

            if (worldRankBadge != null)
                AttachObject(worldRankBadge.transform, attachStatusLeft.transform);

            string world = string.Empty;
            bool worldLocal = false;
            MainGame mainGame = Main.instance.currentGameMode as MainGame;
            if (mainGame != null)
            {
                Leaderboards.eType type = Main.instance.playerProfile.currentMission.getLeaderboardType();
                if (GrSingleton<GrGameCenter>.instance.PlayerAuthenticated)
                {
                    world = GrSingleton<GrGameCenter>.instance.getUserRank(GrSingleton<Leaderboards>.instance.getGcLeaderboard(type));
                }
                else
                {
                    worldLocal = true;
                }

                if (worldLocal)
                {
                    worldRankBadge.online = false;
                    worldRankBadge.waitingForData = false;
                    worldRankBadge.rankText.Text = GrUtils.getLocalizedString("core:not_signedin");
                }
                else
                {

                    worldRankBadge.online = true;

                    if (!string.IsNullOrEmpty(world))
                    {
                        int rankValue = int.Parse(world);

                        // A parsed rank of zero or less is replaced by the "not ranked" text, but
                        // Rank keeps the parsed number.
                        if (rankValue <= 0)
                        {
                            world = GrUtils.getLocalizedString("core:not_ranked");
                        }

                        worldRankBadge.waitingForData = false;
                        worldRankBadge.rankText.Text = world;
                        worldRankBadge.Rank = rankValue;
                    }
                    else
                    {
                        // We're going to try to wait for data
                        worldRankBadge.restrictRank = false;
                        worldRankBadge.waitingForData = true;
                    }
                }
            }

            // Force some sane badge values
            if (!worldLocal || worldRankBadge.online)
            {
                // Runs whenever worldLocal is false, including when the current mode is not
                // MainGame. A signed-out player has online false and worldLocal true, so this is
                // skipped.
                worldRankBadge.Badge = 2;
                worldRankBadge.Decoration = 2;
            }
        }
    }

    /// <summary>
    /// Counts shots fired and hits up together and reschedules itself every 0.1 s until both reach
    /// their targets. For example, fired 50, hit 20 and tickRate 5 first show "4/10" and 40%. The
    /// percentage rounds up, so 1 hit of 3 shows 34%.
    /// </summary>
    private void AccuracyTicker()
    {
        // Always values from run
        accuracyFiredTick += TickUp(accuracyFired, accuracyFiredTick);
        accuracyHitTick += TickUp(accuracyHit, accuracyHitTick);

        fieldAccuracyFraction.Text = accuracyHitTick + "/" + accuracyFiredTick;

        // Avoid divide by zero exceptions
        if (accuracyFiredTick > 0)
            fieldAccuracyPercent.Text = (Mathf.CeilToInt((float)accuracyHitTick / (float)accuracyFiredTick * 100.0f)).ToString() + "%";
        else
            fieldAccuracyPercent.Text = "0%";

        if (accuracyFiredTick < accuracyFired || accuracyHitTick < accuracyHit)
            Invoke("AccuracyTicker", 0.1f);

    }

    /// <summary>
    /// Builds the animal board with one plaque per animal type, using resultNames for the plaque
    /// names. The board's positions are read in blocks of four per type count: with animalTypes 2,
    /// the plaques take positions[4] and positions[5]. Animals and every per-animal array need at
    /// least animalTypes entries. XP and coins then start counting at 1.5 s and 1.85 s.
    /// </summary>
    private void Mission()
    {
        // Instantiate prefab and attachments
        animalBoard = Object.Instantiate(prefabAnimalBoard) as AnimalBoardControl;
        AttachObject(animalBoard.transform, attachAnimals.transform);

        for (int index = 0; index < animalTypes; index++)
        {
            animalBoard.Animals[index] = Object.Instantiate(prefabAnimalPlaque) as AnimalPlaqueControl;
            AttachObject(animalBoard.Animals[index].transform, animalBoard.transform);
            animalBoard.Animals[index].transform.localPosition = animalBoard.positions[index + (animalTypes - 1) * 4];
            animalBoard.Animals[index].setup(index, resultNames[index], animalTexturePaths[index], animalKills[index], animalTargets[index]);
        }

        MissionSuccess();

        Invoke("MissionXPTicker", 1.5f);
        Invoke("MissionCoinTicker", 1.85f);
    }

    /// <summary>
    /// Success turns on the fanfare and reward flashes 1 and 2. Failure dims the reward label with
    /// tintLowImpact. Either way, the matching status prefab is placed at the centre.
    /// </summary>
    public void MissionSuccess()
    {
        if (missionSuccess)
        {
            fanfareControl.enabled = true;
            rewardFlashes[1].enabled = true;
            rewardFlashes[2].enabled = true;
            resultStatus = Object.Instantiate(prefabSuccess) as Transform;
        }
        else
        {
            fieldRewardLable.SetColor(tintLowImpact);
            resultStatus = Object.Instantiate(prefabFail) as Transform;
        }
        AttachObject(resultStatus, attachStatusCenter.transform);
    }

    /// <summary>
    /// Parents first, then resets local position and scale, so the child sits exactly on the attach
    /// point at the parent's scale.
    /// </summary>
    private void AttachObject(Transform childObject, Transform newParent)
    {
        childObject.parent = newParent;
        childObject.localPosition = Vector3.zero;
        childObject.localScale = Vector3.one;
    }

    private void StampedeRewardTicker()
    {
        coinAwardTick += TickUp(coinAward, coinAwardTick);
        // hardCurrencyAvailable only chooses which currency symbol prefixes the coin count.
        if (hardCurrencyAvailable)
        {
            fieldRewards[0].Text = Globals.sCashCharacter + "+" + coinAwardTick;
        }
        else
        {
            fieldRewards[0].Text = Globals.sCoinCharacter + "+" + coinAwardTick;
        }
        
        if (coinAwardTick < coinAward)
            Invoke("StampedeRewardTicker", 0.1f);
    }

    private void MissionXPTicker()
    {
        xpAwardTick += TickUp(xpAward, xpAwardTick);
        fieldRewards[1].Text = Globals.sXpCharacter + "+" + xpAwardTick;
        if (xpAwardTick < xpAward)
            Invoke("MissionXPTicker", 0.1f);

    }

    private void MissionCoinTicker()
    {
        coinAwardTick += TickUp(coinAward, coinAwardTick);
        if (hardCurrencyAvailable)
        {
            fieldRewards[2].Text = Globals.sCashCharacter + "+" + coinAwardTick;
        }else
        {
            fieldRewards[2].Text = Globals.sCoinCharacter + "+" + coinAwardTick;
        }

        if (coinAwardTick < coinAward)
            Invoke("MissionCoinTicker", 0.1f);
    }

    /// <summary>
    /// Returns ceil((target - current) / tickRate) using float division. For example, target 100
    /// and current 0 with tickRate 4 gives 25; target 100 and current 97 gives ceil(0.75) = 1; an
    /// equal current gives 0.
    /// </summary>
    private int TickUp(int a, int b)
    {
        return Mathf.CeilToInt((a - b) / tickRate);
    }
}
