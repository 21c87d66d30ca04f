/*
 * Builds the popup offered when a hunt runs out of time or a mating call can be used. setup picks
 * the title and body from the mission type, adds either a stampede points line or an animal
 * plaque, lets MatingCall mode override the text, and then hands off to setupText. setupText
 * checks the player's mating call stock to decide whether the yes button says use or shows a cash
 * cost, and it spawns a second yes button for a discounted combo pack. setup turns the shared top
 * bar on and destroy turns it off, so the two belong together.
 */
using UnityEngine;

public class PopupTimeExtend : PopupConfirmation
{
    private Popup_TimeExtend mGUI;

    /// <summary>
    /// Picks which title and body setup ends with; MatingCall keeps the plaque or points built for
    /// the mission but replaces the text.
    /// </summary>
    public enum Mode
    {
        MatingCall,
        TimeExtend
    };
    
    protected PopupTimeExtend(GameObject obj) : base(obj)
    {
        if( obj != null )
        {
            mGUI = obj.GetComponentInChildren<Popup_TimeExtend>();
        }
    }

	public static PopupTimeExtend create()
	{
        return create(null);
    }

    public static PopupTimeExtend create(string optionalPrefab)
    {
        if (string.IsNullOrEmpty(optionalPrefab))
        {
            // Unlike the sibling popups, this one assigns the default path instead of recursing.
            optionalPrefab = "Core/Prefabs/PopupTimeExtender";
        }

        GameObject obj = instantiate(optionalPrefab);

        if (obj != null)
        {
            return new PopupTimeExtend(obj);
        }

        return null;
    }

	public static void destroyAndNull(ref PopupTimeExtend popup)
	{
		if(popup != null)
		{
			popup.destroy();
			popup = null;
		}
	}

    public override void destroy()
    {
        // hide the top bar
        GrSingleton<GrGui>.instance.topBar.active = false;
        // Undoes the topBar enable done in setup before the base teardown.
        base.destroy();
    }
    
    public void setupText(string titleText, string bodyText, uint extendCost, uint extendTimeLength)
    {
        // Set the title
        setTitle(titleText);
        // the main body
        setBody(bodyText);
        // set the description
        setItemIconText(GrUtils.getLocalizedString("core:mating_call_single"));

        // The yes button depends on stock: owning at least one ITEM_CONSUMABLE_MATINGCALL makes it
        // a use button, otherwise it shows the cash symbol and extendCost.
        InventoryManager inventoryManager = Main.instance.playerProfile.inventoryManager;
        InventoryItem matingCallItem = inventoryManager.getItem("ITEM_CONSUMABLE_MATINGCALL");

        // does the player have a mating call?
        if( matingCallItem != null && matingCallItem.quantity > 0 )
        {
            // already have the consumable, display how many the user has currently and says 'use'
            if( matingCallItem.quantity == 1 )
            {
                // Owning exactly one uses the singular string; owning more uses the plural
                // template with the count.
                mGUI.haveText.Text = GrUtils.getLocalizedString("core:mating_call_single_use");
            }
            else
            {
                mGUI.haveText.Text = string.Format(GrUtils.getLocalizedString("core:mating_call_single_use_plural"), matingCallItem.quantity);
            }
            setYes(GrUtils.getLocalizedString("core:generic_use"));
        }
        else
        {
            mGUI.haveText.Text = string.Empty;
            setYes(Globals.sCashCharacter + extendCost.ToString());
        }
        // set the combo pack
        setNo(string.Empty);

        GrInGameMission mission = Main.instance.playerProfile.currentMission;
        // The second yes button is spawned each time setupText runs and is priced from the current
        // mission's combo pack, whose quantity goes into the cost text and whose discount goes
        // into the discount label.
        mGUI.yesSpawner2.spawn();
        mGUI.yesSpawner2.getButton().Text = Globals.sCashCharacter + mission.extendTimeCostComboPack.ToString();
        setCostText(string.Format(GrUtils.getLocalizedString("core:mating_call_plural"), mission.extendTimeComboPack.quantity));
        mGUI.discountText.Text = string.Format(GrUtils.getLocalizedString("core:mating_call_discount"), mission.extendTimeComboPack.discount);
    }

    public void setup(Mode mode, Player player, GrInGameMission mission)
    {
		string titleText = string.Empty;
		string bodyText = string.Empty;

        // enable the top bar
        GrSingleton<GrGui>.instance.topBar.active = true;
        // override title text to suit stampede
        if (mission.missionType == GrMissionManager.eMissionType.Stampede)
        {
            // Stampede missions always get the stampede text and show the wave score against the
            // points the current wave needs.
            bool failed = true;
            if (failed)
            {
                titleText = GrUtils.getLocalizedString("core:popup_extendTime_stampede_title");
                bodyText = GrUtils.getLocalizedString("core:popup_extendTime_stampede_body");
                setupPoints(player.waveShootingScore, (int) mission.currentWaveData.pointsToComplete);
            }
        }
        else
        {
            // the given reward is for the current mission
            uint cashReward = 0;
            uint xpReward = 0;
            if (mission.mission != null)
            {
                GrMissionReward missionReward = mission.mission.getMissionReward();
                if (missionReward != null)
                {
                    // Gold takes precedence: if the reward has any gold, only gold is counted,
                    // otherwise cash is, so the two are never added together.
                    if (missionReward.GoldReward > 0)
                        cashReward += missionReward.GoldReward;
                    else
                        cashReward += missionReward.CashReward;
                    xpReward += missionReward.XPReward;
                }
            }
            //add in the extended reward if it's a rarehunt.
			titleText = GrUtils.getLocalizedString("core:popup_extendTime_title");

			// Rare hunts use the cash symbol when the reward is gold and the coin symbol
			// otherwise.
			if (mission.mission.ruleProperties.ruleSet.getMissionType() == GrMissionManager.eMissionType.RareHunt)
			{
				// Add in the new xp worth for rare hunts.
				GrMissionReward missionReward = mission.mission.getMissionReward();
				if (missionReward.GoldReward > 0)
				{
					bodyText = string.Format(GrUtils.getLocalizedString("core:popup_extendTime_body_rarehunt"), Globals.sCashCharacter + cashReward, Globals.sXpCharacter + xpReward);
				}
				else
				{
					bodyText = string.Format(GrUtils.getLocalizedString("core:popup_extendTime_body_rarehunt"), Globals.sCoinCharacter + cashReward, Globals.sXpCharacter + xpReward);
				}
			}
			else
			{
				bodyText = string.Format(GrUtils.getLocalizedString("core:popup_extendTime_body"), Globals.sCoinCharacter + cashReward, Globals.sXpCharacter + xpReward);
			}

            // Figure out the animal plaque
            GrInGameMission.NamedCount[] targetKills = mission.getTargetKillCounts();
            // "any" is a marker read by setupAnimalPlaque; it is replaced only when exactly one
            // target kind exists.
            string targetAnimal = "any";
			int totalPreciseKillCount = 0;
			int totalKillCount = 0;
            if (targetKills.Length == 1)
            {
                targetAnimal = targetKills[0].mName;
            }
			//tally up the total kill count (precise and total)
			if (targetKills.Length > 0)
			{
				// Example: two target kinds with precise counts 2 and 3 and mission counts 5 and 5
				// give a various-animals plaque with 5 and 10.
				foreach (GrInGameMission.NamedCount count in targetKills)
				{
					totalPreciseKillCount += count.mPreciseCount;
					totalKillCount += mission.getTargetAnimalCount(count.mName);
				}
			}

            setupAnimalPlaque(targetAnimal,totalPreciseKillCount,totalKillCount);
        }
        // Checked last so that MatingCall text overrides whatever the mission branch chose.
        if (mode == Mode.MatingCall)
        {
            titleText = GrUtils.getLocalizedString("core:popup_matingcall_title");
            bodyText = GrUtils.getLocalizedString("core:popup_matingcall_body");
        }
        setupText(titleText, bodyText, mission.extendTimeCost, mission.extendTimeLength);
    }

    public void setupAnimalPlaque(string animalName, int killCount, int targetCount)
    {
        string titleText = string.Empty;
        string iconPath = string.Empty;
        // The "any" marker shows the localized various-animals title with no icon; any other name
        // is looked up in the animal factory for its display name and target icon.
        if (animalName == "any")
        {
            titleText = GrUtils.getLocalizedString("core:animal_various");
        }
        else
        {
            GrAnimalData animalData = GrSingleton<GrAnimalFactory>.instance.getAnimalData(animalName);

            titleText = animalData.displayName;
            iconPath = animalData.targetIconPath;
        }

        if (mGUI != null)
        {
            // A plaque is added only when the GUI exists and createPlaque returns one.
            AnimalPlaqueControl plaque = mGUI.createPlaque();
            if (plaque != null)
            {
                plaque.setup(0.0f, titleText, iconPath, killCount, targetCount);
            }
        }
    }

    public void setupBadge(string titleText, int rank, int fancyness)
    {
        if (mGUI != null)
        {
            RankBadgeControl badge = mGUI.createBadge();
            if (badge != null)
            {
                // fancyness drives both the badge style and the decoration style.
                badge.Catagory = titleText;
                badge.Rank = rank;
                badge.Badge = fancyness;
                badge.Decoration = fancyness;
            }
        }
    }

    // Stampede points
    public void setupPoints(int pointCount, int targetPointCount)
    {
        if (mGUI != null)
        {
            // Formats the score and target into the localized points template, for example 1200
            // and 2000.
            SpriteText pointsToWin = mGUI.createPointsText();
            if (pointsToWin != null)
            {
                pointsToWin.Text = string.Format(GrUtils.getLocalizedString("core:popup_extendTime_stampede_points"), pointCount, targetPointCount);
            }
        }
    }
}
