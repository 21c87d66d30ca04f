// Store, packs, bank, ads and offers, in-hunt inventory, vision batteries, pickups; the inventory and IAP console groups.
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the store, bank, paid packs, offer points, in-hunt consumables, night-vision refills,
/// pickups and the inventory and IAP console commands through the running game. Each test buys,
/// equips or loads through the game's GUI callbacks, console commands or its config loaders, then
/// checks currency, inventory and popups. All tests share one game and profile, so tests that
/// change level, currency, the current mission or the inventory put them back, often in a finally
/// block. Async config loads are awaited by stepping frames until the bundle manager is idle.
/// </summary>
[Collection("game")]
public class StoreTests
{
    /// <summary>
    /// The shared game fixture of the "game" collection; its profile and log carry over from test
    /// to test.
    /// </summary>
    readonly Game game;

    public StoreTests(Game game)
    {
        this.game = game;
    }

    /// <summary>
    /// These properties re-read the game's static profile and managers on every access, so they
    /// follow whatever profile is current after a console reload.
    /// </summary>
    static PlayerProfile p { get { return Game.profile; } }
    static InventoryManager inv { get { return Game.profile.inventoryManager; } }
    static PurchaseManager pm { get { return Main.instance.purchaseManager; } }

    // Runs frames until the bundle jobs queued (config loads) are done.
    void settle()
    {
        // Stops after 300 frames even if the bundle manager stays busy, and stops at once when it
        // is idle.
        for (int i = 0; i < 300 && BundleManager.instance.isBusy(); i++)
            game.frames(1);
    }

    // Moves the player to a level through the console's levelup / leveldown.
    void setLevel(uint level)
    {
        while (p.xpManager.currentLevel < level)
            game.type("levelup");
        while (p.xpManager.currentLevel > level)
            game.type("leveldown");
    }

    /// <summary>
    /// Returns the log written while the GUI's BuyItem callback ran.
    /// </summary>
    string buy(string id) { return game.fire(GrGuiController.eCallback.BuyItem, id); }

    // The purchase manager's popup answered as its GUI answers (PopupBase_GUI -> guiCallback); returns the log meanwhile.
    string answer(PopupResponse response)
    {
        // The log count is taken first so that only the lines written by the popup's answer are
        // returned.
        int mark = game.Log.Count;
        // The popup's callback is private, so it is reached by reflection; the purchase manager
        // must have an open popup, or Invoke has no instance to call.
        typeof(PopupBase).GetMethod("guiCallback", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(pm.popup, new object[] { response });
        return string.Join("\n", game.Log.Skip(mark));
    }

    [Fact]
    public void StoreBuysWithCashAndGoldUpgradesEquipsAndSaves()
    {
        game.type("addcash 2000");
        game.type("addgold 20");
        uint cash = p.softCurrency;
        buy("ITEM_SHIRT_CAMO");
        // The camo shirt costs 400 cash, and buying it equips it at once.
        Assert.Equal(cash - 400, p.softCurrency);
        Assert.True(inv.isItemEquipped("ITEM_SHIRT_CAMO"));
        uint gold = p.hardCurrency;
        // A consumable that is not owned yet counts as 0.
        int calls = inv.getItem("ITEM_CONSUMABLE_MATINGCALL")?.quantity ?? 0;
        buy("ITEM_CONSUMABLE_MATINGCALL");
        // The mating call costs 2 gold and adds one to the stack.
        Assert.Equal(gold - 2, p.hardCurrency);
        Assert.Equal(calls + 1, inv.getItem("ITEM_CONSUMABLE_MATINGCALL").quantity);

        // An upgrade of the rifle (the upgrade popup's choice goes to the same purchase), then back to its basic finish.
        cash = p.softCurrency;
        buy("ITEM_WEAPON_RIFLE_BOLT|UPGRADE1");
        // The rifle's upgrade is bought under its own id for 500 cash and equipped on purchase.
        Assert.Equal(cash - 500, p.softCurrency);
        Assert.True(inv.isItemEquipped("ITEM_WEAPON_RIFLE_BOLT|UPGRADE1"));
        game.fire(GrGuiController.eCallback.EquipItem, "ITEM_WEAPON_RIFLE_BOLT|basic~0");
        Assert.True(inv.isItemEquipped("ITEM_WEAPON_RIFLE_BOLT|basic"));
        // Equipping the basic finish replaces the upgrade in the slot.
        Assert.False(inv.isItemEquipped("ITEM_WEAPON_RIFLE_BOLT|UPGRADE1"));

        // Reloads the profile from its save, so each check below shows that the purchases and the
        // equip were saved.
        game.type("prload");
        Assert.True(inv.isItemEquipped("ITEM_SHIRT_CAMO"));
        Assert.NotNull(inv.getItem("ITEM_WEAPON_RIFLE_BOLT|UPGRADE1"));
        Assert.Equal(calls + 1, inv.getItem("ITEM_CONSUMABLE_MATINGCALL").quantity);
        Assert.True(inv.isItemEquipped("ITEM_WEAPON_RIFLE_BOLT|basic"));
    }

    [Fact]
    public void StoreRefusesWhenCashOrGoldIsShort()
    {
        // Remembered so that both currencies can be set back at the end of the test.
        uint cash = p.softCurrency, gold = p.hardCurrency;
        game.type("setcash 50");
        game.type("setgold 1");
        int aims = inv.getItem("ITEM_CONSUMABLE_STEADYAIM")?.quantity ?? 0;
        buy("ITEM_CONSUMABLE_STEADYAIM");
        // A refused purchase leaves the count unchanged, and the 50 cash stays as it is.
        Assert.Equal(aims, inv.getItem("ITEM_CONSUMABLE_STEADYAIM")?.quantity ?? 0);
        Assert.Equal(50u, p.softCurrency);
        // the not-enough-cash popup: "Cancel" stays, "Store" (its Yes) is the way to the bank
        Assert.Contains("Event NotEnoughSoftCurrency = [ITEM_CONSUMABLE_STEADYAIM, 50, 0]", answer(PopupResponse.No));
        // Answering the popup closes it.
        Assert.Null(pm.popup);
        buy("ITEM_CONSUMABLE_KNIFE_MELEE_INFINITE");
        Assert.Null(inv.getItem("ITEM_CONSUMABLE_KNIFE_MELEE_INFINITE"));
        // With 1 gold the knife is refused, and the gold is left as it was.
        Assert.Equal(1u, p.hardCurrency);
        Assert.Contains("Event NotEnoughHardCurrency = [ITEM_CONSUMABLE_KNIFE_MELEE_INFINITE, 1, 1]", answer(PopupResponse.Yes));
        // The coin pack costs gold (10 of it in the bank test), so with only 1 gold the bank
        // changes neither currency.
        game.fire(GrGuiController.eCallback.BuyBank, "BANK_COINS_1000");
        Assert.Equal(50u, p.softCurrency);
        Assert.Equal(1u, p.hardCurrency);
        // Closes any popup left open so that the next test starts without one.
        pm.dismissPopup();
        game.type("setcash " + cash);
        game.type("setgold " + gold);
    }

    [Fact]
    public void StoreRefusesAnItemAboveThePlayersLevel()
    {
        // The level is restored in finally, even when an assert fails.
        uint level = p.xpManager.currentLevel;
        setLevel(2);
        try
        {
            game.type("addgold 30");
            uint gold = p.hardCurrency;
            // The bow needs level 3, so at level 2 it is refused before any gold is taken.
            buy("ITEM_WEAPON_BOW_MADMAN"); // level 3
            Assert.Null(inv.getItem("ITEM_WEAPON_BOW_MADMAN"));
            Assert.Equal(gold, p.hardCurrency);
            Assert.NotNull(pm.popup);
            answer(PopupResponse.Ok); // let go once answered: the back key and the hunt's gear wait on it
            Assert.Null(pm.popup);
        }
        finally
        {
            // Closes the popup again in case an assert failed before it was answered.
            pm.dismissPopup();
            setLevel(level);
        }
    }

    [Fact]
    public void StoreBuyingAnOwnedItemEquipsItWithoutCharging()
    {
        game.type("addcash 300");
        // The hat is bought only if it is not owned, so the quantity check below expects exactly
        // 1.
        if (inv.getItem("ITEM_HAT_CAMO") == null)
            buy("ITEM_HAT_CAMO");
        // Equipping the no-hat item empties the hat slot.
        game.fire(GrGuiController.eCallback.EquipItem, "ITEM_HAT_NONE~0");
        Assert.False(inv.isItemEquipped("ITEM_HAT_CAMO"));
        uint cash = p.softCurrency;
        buy("ITEM_HAT_CAMO");
        // Buying an item that is already owned costs nothing, does not add a second one, and
        // equips it.
        Assert.Equal(cash, p.softCurrency);
        Assert.Equal(1, inv.getItem("ITEM_HAT_CAMO").quantity);
        Assert.True(inv.isItemEquipped("ITEM_HAT_CAMO"));
    }

    [Fact]
    public void UnknownItemIdsChangeNothing()
    {
        uint cash = p.softCurrency, gold = p.hardCurrency;
        // The four callbacks' logs are joined so that one check covers all of them for exceptions.
        string log = buy("ITEM_NOPE")
            + game.fire(GrGuiController.eCallback.EquipItem, "ITEM_NOPE~0")
            + game.fire(GrGuiController.eCallback.BuyBank, "BANK_NOPE")
            + game.fire(GrGuiController.eCallback.BuyIap, "BANK_NOPE");
        Assert.Null(inv.getItem("ITEM_NOPE"));
        Assert.Null(pm.popup);
        Assert.Equal(cash, p.softCurrency);
        Assert.Equal(gold, p.hardCurrency);
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void LimitedTimePackIsOfferedFromLevelTwoAndBillingRefusalGivesNothing()
    {
        StorePack pack = pm.storePackManager.getPack("PACK_Beginner");
        uint level = p.xpManager.currentLevel;
        setLevel(1);
        try
        {
            // The beginner pack is not valid at level 1 and becomes valid at level 2.
            Assert.False(pack.isValid(false));
            setLevel(2);
            Assert.True(pack.isValid(false));
            // At level 2 this pack is the one the pack manager offers.
            Assert.Same(pack, pm.storePackManager.getValidItem(true, false));
            Assert.True(pm.canBuyIap(pack.purchaseId));
            // The pack popup's buy button (onBuyItemPackIap): the billing stand-in answers unpaid.
            uint gold = p.hardCurrency;
            // Goes through the same purchase path as the pack popup, with the pack manager's
            // result handler.
            GuiStoreUtils.purchaseIAP(pack.purchaseId, pm.onBuyItemPackIapResult);
            // The billing answer arrives after one frame.
            game.frames(1);
            // An unpaid purchase grants neither the pack's weapon nor any gold.
            Assert.Null(inv.getItem("ITEM_WEAPON_10_Gauge_Varia"));
            Assert.Equal(gold, p.hardCurrency);
            Assert.True(GrSingleton<GrIap>.instance.isPopupBusy()); // "transaction failed"
        }
        finally
        {
            // Closes the failure popup even when an assert fails.
            GrSingleton<GrIap>.instance.dismissPopup();
            setLevel(level);
        }
    }

    [Fact]
    public void BankSellsGoldByIapAndCoinsAndEnergyForGold()
    {
        // Waits for queued config loads so that the bank items are loaded before buying.
        settle();
        uint gold = p.hardCurrency;
        // Lets the next billing request come back paid, so the 50-gold product below is credited.
        AInAppPurchase.TestOnlyNextPurchaseSucceeds = true;
        game.fire(GrGuiController.eCallback.BuyIap, "com.zenmetor.deerhuntnew.bucks_50");
        GrSingleton<GrIap>.instance.dismissPopup();
        Assert.Equal(gold + 50, p.hardCurrency);

        uint cash = p.softCurrency;
        game.fire(GrGuiController.eCallback.BuyBank, "BANK_COINS_1000");
        Assert.Equal(cash + 1000, p.softCurrency);
        // Gold went up by 50, then the coin pack cost 10, leaving +40.
        Assert.Equal(gold + 40, p.hardCurrency);

        game.type("fullenergy");
        // Empties part of the energy bar so that the refill has something to add.
        game.type("consumeenergy 10");
        uint energy = (uint)p.energyManager.energy;
        game.fire(GrGuiController.eCallback.BuyBank, "BANK_ENERGY_REFILL");
        Assert.Equal(energy + 20, (uint)p.energyManager.energy);
        // The refill cost 5 more gold, leaving +35 over the start.
        Assert.Equal(gold + 35, p.hardCurrency);
        // Fills the energy again for later tests.
        game.type("fullenergy");

        // the HUD's page for buying bucks takes the bank items that have a hud_index
        System.Collections.Generic.List<int> hudPage = new System.Collections.Generic.List<int>();
        // Keeps the HUD index of every bank item that has one and gives gold.
        pm.bankItemManager.applyDelegateToItems(item => { if (item.hudIndex >= 0 && item.hardCurrency > 0) hudPage.Add(item.hudIndex); });
        Assert.Contains(0, hudPage);

        // Neither subscription plan is active on this profile.
        Assert.False(Main.instance.isSubscriberToPlan(".gold"));
        Assert.False(Main.instance.isSubscriberToPlan(".silver"));
    }

    [Fact]
    public void BillingRefusalGivesNoGold()
    {
        settle();
        uint gold = p.hardCurrency;
        // Without the paid flag the billing request fails and no gold is given.
        game.fire(GrGuiController.eCallback.BuyIap, "com.zenmetor.deerhuntnew.bucks_500");
        Assert.Equal(gold, p.hardCurrency);
        Assert.True(GrSingleton<GrIap>.instance.isPopupBusy()); // "transaction failed"
        GrSingleton<GrIap>.instance.dismissPopup();
        // The console's IAP purchase command is refused the same way.
        game.type("iapbuy com.zenmetor.deerhuntnew.bucks_150");
        Assert.Equal(gold, p.hardCurrency);
        GrSingleton<GrIap>.instance.dismissPopup();
    }

    [Fact]
    public void TapjoyPointsBecomeGoldAndNoneGiveNothing()
    {
        uint gold = p.hardCurrency;
        // Resuming the app asks for offer points; none come back, so gold is unchanged.
        Main.instance.OnApplicationPause(false); // on resume the game asks Tapjoy for points: the stand-in has none
        game.frames(1);
        Assert.Equal(gold, p.hardCurrency);
        // The plugin's answer when offers were completed.
        Main.instance.gameObject.SendMessage("onTapjoyPointsReceived", "5", SendMessageOptions.RequireReceiver);
        Assert.Equal(gold + 5, p.hardCurrency);
        GrSingleton<GrIap>.instance.dismissPopup();
        // The more-games callback shows the ad network's more_games placement.
        Assert.Contains("AAds.PlayHaven.Show(more_games)", game.fire(GrGuiController.eCallback.PlayhavenMoreGames, string.Empty));
    }

    [Fact]
    public void HudStoreBuysAConsumableAndUsingItStartsItsEffect()
    {
        game.type("addcash 100");
        // A separate manager is loaded from the HUD's consumable list, apart from the game's own
        // store.
        StoreItemManager hudStore = new StoreItemManager(); // as InGameHud loads its store
        BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath("Store/HUDConsumableItems.xml"), hudStore.onDataLoaded);
        settle();
        uint cash = p.softCurrency;
        int knives = inv.getItem("ITEM_CONSUMABLE_KNIFE_MELEE")?.quantity ?? 0;
        // It starts as Fail, and no frame passes before the check, so Success shows that the
        // callback ran before purchase returned.
        StoreItem.PurchaseResult result = StoreItem.PurchaseResult.Fail;
        hudStore.getItemById("ITEM_CONSUMABLE_KNIFE_MELEE").purchase((r, item) => result = r);
        Assert.Equal(StoreItem.PurchaseResult.Success, result);
        // The knife costs 100 cash here.
        Assert.Equal(cash - 100, p.softCurrency);
        Assert.Equal(knives + 1, inv.getItem("ITEM_CONSUMABLE_KNIFE_MELEE").quantity);

        // The HUD's tryUseConsumable hands the item to the hunt's consumable manager.
        GrInGameMission mission = new GrInGameMission(p.missionManager.getCurrentMissionList().getAllMissions()[0]);
        // The current mission is cleared in finally so that later tests run outside a hunt.
        p.currentMission = mission;
        try
        {
            settle();
            // Consuming the knife returns a record of type Knife and marks that type as consumed.
            GrConsumedItem used = mission.consumableManager.consumeItem(inv.getItem("ITEM_CONSUMABLE_KNIFE_MELEE"));
            Assert.Equal(GrConsumableData.eType.Knife, used.type);
            Assert.True(mission.consumableManager.isConsumed(GrConsumableData.eType.Knife));
            // A second knife is refused while the first one is consumed, so null is returned.
            Assert.Null(mission.consumableManager.consumeItem(inv.getItem("ITEM_CONSUMABLE_KNIFE_MELEE")));
        }
        finally
        {
            p.currentMission = null;
        }
    }

    [Fact]
    public void NightVisionBatteryRunsDownAndRefillCostsGold()
    {
        PlayerVisionManager vision = new PlayerVisionManager(); // as MainGame loads it on a night level
        // Both the vision data and the refill price data load asynchronously; settle waits for
        // both callbacks.
        BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigCore, HuntUtils.getConfigPath("NightVision.xml"), vision.onDataLoaded);
        BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigCore, HuntUtils.getConfigPath("BatteryRefillData.xml"), vision.onRefillDataLoaded);
        settle();
        // Starts night vision with the item in the infrared equip slot.
        vision.init(inv.root.getEquipSlot(InventoryItem.eType.IRed).getItemId(0), PlayerVisionManager.eType.Night);
        Assert.Equal(60f, vision.maxTime);
        // Spending the whole 60 seconds drains the battery to 0.
        vision.reduceTime(60f);
        Assert.Equal(0f, vision.currentTime);

        game.type("addgold 10");
        // A hunt is set as the current mission for the refill; it is cleared in finally.
        p.currentMission = new GrInGameMission(p.missionManager.getCurrentMissionList().getAllMissions()[0]);
        try
        {
            settle();
            uint gold = p.hardCurrency;
            vision.refill(); // the HUD's battery popup, bought (buyXRay)
            // The refill brings the battery back to its 60-second maximum and takes 2 gold.
            Assert.Equal(60f, vision.currentTime);
            Assert.Equal(gold - 2, p.hardCurrency);
            Assert.Equal(4u, vision.refillCost); // the next refill of the hunt costs more
        }
        finally
        {
            p.currentMission = null;
        }
    }

    [Fact]
    public void InventoryConsoleClearsAndPrints()
    {
        // Snapshots the inventory inside a profile element so that finally can load it back.
        XmlDocument saved = new XmlDocument();
        saved.AppendChild(saved.CreateElement("profile")).AppendChild(inv.createXmlNode(saved));
        Assert.Contains("ITEM_WEAPON_RIFLE_BOLT", game.type("invprint"));
        game.type("invclr");
        try
        {
            Assert.Null(inv.getItem("ITEM_WEAPON_RIFLE_BOLT"));
            // After invclr the print no longer lists the rifle.
            Assert.DoesNotContain("ITEM_WEAPON_RIFLE_BOLT", game.type("invprint"));
        }
        finally
        {
            // Restores the snapshot and saves it, so later tests and the stored profile have the
            // rifle again.
            inv.loadFromXml(saved);
            p.save();
        }
        // The restored inventory has the rifle equipped as before.
        Assert.True(inv.isItemEquipped("ITEM_WEAPON_RIFLE_BOLT"));
    }

    [Fact]
    public void IapConsoleCommandsRun()
    {
        // Both console commands' logs are joined so that one check covers them for exceptions.
        string log = game.type("iapreq") + game.type("iapsync");
        Assert.Contains("Executing: iapreq", log);
        Assert.Contains("Executing: iapsync", log);
        Assert.DoesNotContain("[Exception]", log);
    }


    [Fact]
    public void PrestitialBadgeTapOpensThePortalOverHttps()
    {
        int mark = game.Log.Count;
        // the ad plugin's message for a tap on the prestitial's badge (id 1)
        typeof(Main).GetMethod("onCustomTap", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(Main.instance, new object[] { "1|badge|0|0" });
        // Looks for an OpenURL log line, written after the mark, with the https portal address and
        // this device's unique identifier.
        Assert.Contains(game.Log.Skip(mark), l => l.StartsWith("Application.OpenURL: https://portal.example/android/ghome?src=deerhuntnew&deviceid=" + SystemInfo.deviceUniqueIdentifier + "&udid=&account_id=&p="));
    }

    [Fact]
    public void AvatarPieceThatCopiesAnotherLoadsItsOwnAttributesAndAnimOverridesApart()
    {
        // as GrAvatarManager.onDataLoaded reads a piece with <copy>: the copied piece's data, then the piece's own
        XmlDocument pieces = new XmlDocument();
        // Piece B names A in its copy element and sets its own stealth and idle override.
        pieces.LoadXml("<avatar_pieces><p><id>A</id><attributes><stealth>10</stealth></attributes><anim_overrides><anim_override name=\"idle\">idle_a</anim_override></anim_overrides></p>" +
            "<p><copy>A</copy><id>B</id><attributes><stealth>30</stealth></attributes><anim_overrides><anim_override name=\"idle\">idle_b</anim_override></anim_overrides></p></avatar_pieces>");
        GrAvatarPieceData original = new GrAvatarPieceData();
        original.loadXML(pieces.DocumentElement.FirstChild);
        // B starts as a shallow copy of A, then B's own XML is read over it.
        GrAvatarPieceData copy = original.shallowCopy();
        copy.loadXML(pieces.DocumentElement.LastChild);
        string anim;
        // Loading B leaves A's idle override as idle_a.
        Assert.True(original.getAnimationOverride("idle", out anim));
        Assert.Equal("idle_a", anim);
        // Attribute values are read as percents: A's 10 becomes 0.1, B's 30 becomes 0.3, and A
        // stays 0.1 after B loads.
        Assert.Equal(0.1f, original.getAttributes()[PlayerAttributes.EType.stealth]);
        Assert.Equal(0.3f, copy.getAttributes()[PlayerAttributes.EType.stealth]);
    }

    [Fact]
    public void PickupGivesItsRewardAsFarAsItRunsOutsideAHunt()
    {
        // A fresh manager is loaded from the pickups config the way the main game loads it.
        GrPickUpItemManager pickups = new GrPickUpItemManager(); // as MainGame loads it
        BundleManager.instance.loadAssetAsync(BundleManager.eBundle.ConfigInGame, HuntUtils.getConfigPath("Pickups.xml"), pickups.onDataLoaded);
        settle();
        GameObject point = new GameObject("PickupPoint");
        GrPickUpItem coins = pickups.createPickUpItem("PU_COINS_50", point);
        // The spawn point's object is only needed while the pickup is created.
        Object.Destroy(point);
        uint cash = p.softCurrency;
        // The HUD's touch on the crate; pickUp's last step pauses the hunt (MainGame), which isn't here.
        Assert.Throws<System.NullReferenceException>(() => pickups.pickUp(coins));
        Assert.Equal(cash + 50, p.softCurrency);
        Assert.Same(coins, pickups.getCurrentPickUpItem());
        // the shipped pickup merit counts any item
        Assert.Contains("<name>PICKUP_5</name>\n\t\t<target_PickUp_completed>1<", GrSingleton<GrMeritsManager>.instance.PickUpItemManager.saveMeritManager());
        // Removes the pickup's object from the scene.
        Object.Destroy(coins.getGameObject());
    }
}
