/*
 * Holds the debug console's command handlers and registers them by name with the GrConsole
 * singleton. register() must run before any command can be reached; it binds each command word to
 * a static handler that receives the split command line, in which args[0] is the command word
 * itself and the first parameter is args[1]. Most handlers fetch a singleton, Main.instance, or
 * the current game mode, forward one call, and return string.Empty; a non-empty return carries a
 * usage or error message instead. The handlers hold no state of their own; only toggleDebugMode
 * and dropGameCamera share state, through Globals.sIsDebugMode and Globals.sPrevCameraId.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using UnityEngine;

/// <summary>
/// A static container: every handler is static, so the empty public constructor is never needed to
/// run a command.
/// </summary>
public class ConsoleFunctions
{
    public ConsoleFunctions()
    {
    }

    /// <summary>
    /// Each console.add pairs a command word with a method group, so every handler here has the
    /// same string(string[]) shape that GrConsole.add takes.
    /// </summary>
    public static void register()
    {
        // All of the registrations below go into this one console instance.
        GrConsole console = GrSingleton<GrConsole>.getInstance();

        console.add("setPosition", setPosition);
        console.add("toggleProfiler", toggleProfiler);
        console.add("toggleLegends", toggleLegends);
        console.add("toggleGrConsole", toggleGrConsole);
        console.add("toggleDebug", toggleDebugMode);
        console.add("toggleGui", toggleGui);
        console.add("settings", showSettings);
        console.add("hud", toggleHud);
        // ls takes exactly one scene name; see loadScene for the argument check.
        console.add("ls", loadScene);
        console.add("newmissions", createNewMissions);
        console.add("missionprint", missionPrint);
        console.add("rarehunt", rareHunt);
        console.add("mvp", playMovie);
        console.add("loadencodedfile", loadEncodedFile);
        console.add("memprintall", memoryPrintAll);
        console.add("memprinttextures", memoryPrintTextures);
        console.add("memprintaudioclips", memoryPrintAudioClips);
        console.add("memprintanims", memoryPrintAnims);
        console.add("memprintmeshes", memoryPrintMeshes);
        console.add("memprintheap", memoryPrintHeap);
        console.add("cammode", setGameCameraMode);
        console.add("dropCamera", dropGameCamera);
        console.add("vibrate", vibrate);
        // setcash and setgold replace the balance, while addcash and addgold add to it; all four
        // read a uint from args[1].
        console.add("setcash", setSoftCurrency);
        console.add("setgold", setHardCurrency);
        console.add("addcash", addSoftCurrency);
        console.add("addgold", addHardCurrency);
        console.add("invclr", inventoryClear);
        console.add("invprint", inventoryPrint);
        console.add("addxp", addXp);
        console.add("levelup", levelUp);
        console.add("leveldown", levelDown);
        // addenergy and consumeenergy take an int amount; fullenergy, noenergy and enprint take no
        // argument, and all five print the energy state afterwards.
        console.add("addenergy", addEnergy);
        console.add("consumeenergy", consumeEnergy);
        console.add("fullenergy", fullEnergy);
        console.add("noenergy", noEnergy);
        console.add("enprint", energyPrint);
        console.add("setRemainingTime", setRemainingTime);
        console.add("UnloadUnusedAssets", unityUnloadUnusedAssets);
        console.add("generateAssetList", generateListOfAssets);
        // setbool, setfloat and setint all take '<name> <value>' and change a setting that already
        // exists; they never create one.
        console.add("setbool", setSettingBool);
        console.add("setfloat", setSettingFloat);
        console.add("setint", setSettingInt);
        console.add("prclear", profileClear);
        console.add("prprint", profilePrint);
        console.add("prload", profileLoad);
        console.add("prsave", profileSave);
        console.add("prreset", profileReset);
        // Each ph* command forwards one call, with no arguments, to Main.instance.playHaven.
        console.add("phmg", playHavenMoreGames);
        console.add("phgl", playHavenGameLaunch);
        console.add("phbl", playHavenBankLaunch);
        console.add("phsl", playHavenStoreLaunch);
        console.add("phtjo", playHavenTapjoyOfferClosed);
        console.add("phtiapc", playHavenIapCancelled);
        console.add("phts", playHavenTutorialStart);
        console.add("phte", playHavenTutorialEnd);
        console.add("phmf", playHavenMissionFailed);
        console.add("phmc", playHavenMissionCompleted);
        console.add("phlu", playHavenLevelUp);
        console.add("phsc", playHavenStampedeCompleted);
        console.add("phesnp", playHavenExitStoreNoPurchase);
        console.add("phebnp", playHavenExitBankNoPurchase);
        console.add("phprint", playHavenPrint);
        // The tj* commands forward to Main.instance.tapjoy; only tjconsume and tjdbgadd read an
        // amount, as a uint.
        console.add("tjdash", tapjoyDash);
        console.add("tjshowad", tapjoyShowAd);
        console.add("tjhidead", tapjoyHideAd);
        console.add("tjshowfeature", tapjoyShowFeaturedAppFullScreenAd);
        console.add("tjconsume", tapjoyConsumePoints);
        console.add("tjdbgadd", tapjoyDebugAddPoints);
        console.add("tjprint", tapjoyPrint);
        console.add("fbauthorize", facebookAuthorize);
        console.add("fbreauthorize", facebookReauthorize);
        console.add("fblogout", facebookLogout);
        console.add("fbwpost", facebookWallPost);
        console.add("fblistfriends", facebookListFriends);
        console.add("fbpostphoto", facebookPostPhoto);
        console.add("fbpoststatus", facebookPostStatus);
        console.add("onscreenkeyboard", OnScreenKeyBoard);
        console.add("twlogin", twitterLogin);
        console.add("twlogout", twitterLogout);
        console.add("twpoststatus", twitterWallPost);
        console.add("twpostphoto", twitterImagePost);
        console.add("twlistfriends", twitterListFriends);
        console.add("twlowgen", twitterLowGen);
        console.add("twhighgen", twitterHighGen);
        console.add("gcresetachievements", gameCenterResetAchievements);
        console.add("gcachievements", gameCenterAchievements);
        console.add("gcleaderboards", gameCenterLeaderboards);
        console.add("gcscore", gameCenterSetScore);
        console.add("gcfriends", gameCenterShowFriends);
        console.add("gcovertakefriendsscore", gameCenterOvertakeFriendsScore);
        console.add("earnach", earnAchievement);
        console.add("leadscore", leaderboardScore);
        console.add("appiraterrateme", appiraterRateApp);
        console.add("appiratersig", appiraterUserDidSignificantEvent);
        console.add("iapreq", iapRequest);
        console.add("iapbuy", iapBuyProduct);
        console.add("iapsync", iapSyncTransactions);
        console.add("icloudload", icloudLoad);
        console.add("icloudsave", icloudSave);
        console.add("icloudprint", icloudPrint);
        console.add("icloudstart", icloudStart);
        console.add("qprint", renderQualitySettingsPrint);
        console.add("qdec", renderQualitySettingsDecrease);
        console.add("qinc", renderQualitySettingsIncrease);
        console.add("qmmldec", renderQualitySettingsMaxMipmapLevelDecrease);
        console.add("qmmlinc", renderQualitySettingsMaxMipmapLevelIncrease);
        console.add("setXRay", setXRay);
        console.add("setinfrared", toggleInfrared);
        //Audio commands
        console.add("sfxvol", sfxVol);
        console.add("envvol", envVol);
        console.add("musvol", musVol);
        console.add("uivol", uiVol);
        console.add("audiostopall", audioStopAll);
        //Animal commands
        console.add("clearAllAnimals", clearAllAnimals);
        console.add("doMatingCall", doMatingCall);
        console.add("spawnAnimal", spawnAnimal);
        // ancoll, mc and renderCollider each need a true/false argument that bool.Parse accepts.
        console.add("ancoll", setAnimalCollision);
        console.add("mc", setMeshColliders);
        console.add("setAnimalsToPause", setAnimalsToPause);
        console.add("toggleDebugAnimalInfo", toggleDebugAnimalInfo);
        console.add("toggleDebugStealthInfo", toggleDebugStealthInfo);
        console.add("increaseAggression", increaseAggression);
        console.add("toggleRendering", toggleRendering);
        console.add("toggleAnimalShadows", toggleAnimalShadows);
        console.add("renderCollider", setColliderRenderer);

        console.add("setGunMaterial", setGunMaterial);
        console.add("guntogglevis", gunToggleVisibility);
        console.add("toggle_shadows_container", toggle_shadows_container);
        console.add("applybloodoverlay", apply_blood_overlay);
        console.add("setiPhoneGeneration", setiPhoneGeneration);
        console.add("toggleFireButton", toggleFireButton);
        // setLocalization is private, but a method group can still be bound to a delegate from
        // inside this class.
        console.add("loc", setLocalization);
        console.add("UnhideChallenges", unhideChallenges);
        console.add("newchallenges", createNewChallenges);
        console.add("hidechallenges", hidechallenges);
        console.add("challengeprint", printChallenges);
        console.add("gcprint", garbageCollectionPrint);
        console.add("gccollect", garbageCollectionCollect);
        console.add("setglow", toggleGlow);
        console.add("setbloom", toggleBloom);
        console.add("setmotionblur", toggleMotionBlur);
        console.add("setLeafMovement", toggleLeafMovement);
        console.add("setGodRays", toggleGodRays);
        console.add("toggleLensFlare", toggleLensFlare);
        console.add("screenshot", captureScreenshot);
    }//register

    public static string vibrate(string[] args)
    {
        return string.Empty;
    }//vibrate

    /// <summary>
    /// Acts only when the current mode is a MainGame; in any other mode the command does nothing
    /// and reports nothing.
    /// </summary>
    public static string toggleFireButton(string[] args)
    {
        if(Main.instance.currentGameMode is MainGame)
        {
            MainGame mainGame = Main.instance.currentGameMode as MainGame;
            mainGame.toggleFireButton();
        }
                    
        
        return string.Empty;
    }

    /// <summary>
    /// Reads auto.bin, runs GrSwizzle.decode over the full buffer length and writes the same buffer
    /// to PlayerProfileDecoded.xml.
    /// </summary>
    public static string loadEncodedFile(string[] args)
    {
        byte[] content =  GrUtils.loadFile("auto.bin");
        GrSwizzle.decode(content,content.Length);
        // saveFile receives the very array that was passed to decode, so the output relies on
        // decode changing that buffer in place.
        GrUtils.saveFile("PlayerProfileDecoded.xml",content);
        
        return string.Empty;
    }//loadEncodedFile

    /// <summary>
    /// Replaces the soft currency with args[1]; uint.Parse throws on a missing, negative,
    /// non-numeric or larger than 4294967295 value, and the profile is not touched in that case.
    /// </summary>
    public static string setSoftCurrency(string[] args)
    {
        Main main = Main.instance;
        PlayerProfile pp = main.playerProfile;
        uint currency = uint.Parse(args[1]);

        pp.setSoftCurrency(currency);
        return string.Empty;
    }//setSoftCurrency

    /// <summary>
    /// Same flow as setSoftCurrency, but writes the hard currency.
    /// </summary>
    public static string setHardCurrency(string[] args)
    {
        Main main = Main.instance;
        PlayerProfile pp = main.playerProfile;
        uint currency = uint.Parse(args[1]);

        pp.setHardCurrency(currency);
        return string.Empty;
    }//setHardCurrency

    /// <summary>
    /// Adds to the soft balance rather than replacing it; unlike addHardCurrency there is no zero
    /// check, so 'addcash 0' still calls addSoftCurrency.
    /// </summary>
    public static string addSoftCurrency(string[] args)
    {
        Main main = Main.instance;
        PlayerProfile pp = main.playerProfile;
        uint currency = uint.Parse(args[1]);
        
        pp.addSoftCurrency(currency);
        return string.Empty;
    }//addSoftCurrency

    /// <summary>
    /// The XP amount comes from args[1] as a uint; whatever happens when a level threshold is
    /// crossed is left to PlayerProfile.addXp.
    /// </summary>
    public static string addXp(string[] args)
    {
        Main main = Main.instance;
        PlayerProfile pp = main.playerProfile;
        uint xp = uint.Parse(args[1]);
        
        pp.addXp(xp);
        return string.Empty;
    }//addXp

    /// <summary>
    /// Moves exactly one level through the profile's xpManager and ignores any arguments; levelDown
    /// below does the reverse.
    /// </summary>
    public static string levelUp(string[] args)
    {
        PlayerProfile pp = Main.instance.playerProfile;
        pp.xpManager.levelUp();
        return string.Empty;
    }//levelUp

    public static string levelDown(string[] args)
    {
        PlayerProfile pp = Main.instance.playerProfile;
        pp.xpManager.levelDown();
        return string.Empty;
    }//levelDown

    /// <summary>
    /// Only positive amounts reach addEnergy: 'addenergy 5' adds 5, while 'addenergy 0' or
    /// 'addenergy -5' changes nothing but still prints the state. A missing or non-numeric amount
    /// throws in int.Parse before anything is printed.
    /// </summary>
    public static string addEnergy(string[] args)
    {
        Main main = Main.instance;
        EnergyManager em = main.playerProfile.energyManager;
        int amount = int.Parse(args[1]);
        if (amount > 0)
        {
            em.addEnergy(amount);
        }
        em.debugPrint();
        return string.Empty;
    }//addEnergy

    /// <summary>
    /// Mirror of addEnergy: 'consumeenergy 3' calls consumeEnergy(3) and then prints, while zero or
    /// negative amounts only print.
    /// </summary>
    public static string consumeEnergy(string[] args)
    {
        Main main = Main.instance;
        EnergyManager em = main.playerProfile.energyManager;
        int amount = int.Parse(args[1]);
        if (amount > 0)
        {
            em.consumeEnergy(amount);
        }
        em.debugPrint();
        return string.Empty;
    }//consumeEnergy

    /// <summary>
    /// Fills energy and then prints, so the console shows the new value at once.
    /// </summary>
    public static string fullEnergy(string[] args)
    {
        Main main = Main.instance;
        EnergyManager em = main.playerProfile.energyManager;
        em.setFullEnergy();
        em.debugPrint();
        return string.Empty;
    }//fullEnergy

    public static string energyPrint(string[] args)
    {
        Main main = Main.instance;
        EnergyManager em = main.playerProfile.energyManager;
        em.debugPrint();
        return string.Empty;
    }//energyPrint

    /// <summary>
    /// Empties energy and then prints the resulting state.
    /// </summary>
    public static string noEnergy(string[] args)
    {
        Main main = Main.instance;
        EnergyManager em = main.playerProfile.energyManager;
        em.setNoEnergy();
        em.debugPrint();
        return string.Empty;
    }//noEnergy

    /// <summary>
    /// Example: 'setbool &lt;name&gt; true' gives args {"setbool", "&lt;name&gt;", "true"}, looks
    /// up the bool setting by that name and sets it to true. Any token count other than three
    /// returns the usage line built from args[0].
    /// </summary>
    public static string setSettingBool(string[] args)
    {
        if (args.Length != 3)
        {
            return string.Format("Expected {0} <name> <value>.", args[0]);
        }
        string name = args[1];

        GrSettings settings = Main.instance.settings;
        // getBool returns null for an unknown name, which is reported rather than turned into a
        // new setting.
        GrSettingsBool setting = settings.getBool(name);

        if (setting == null)
        {
            return string.Format("Cannot find setting: {0}.", name);
        }

        string sValue = args[2];
        bool value;
        
        // bool.TryParse accepts only "true" or "false", in any letter case, so "1" or "yes" fail
        // here.
        if (!bool.TryParse(sValue, out value))
        {
            // After a failed TryParse the value keeps its default, so GetType() still names
            // System.Boolean in the message.
            return string.Format("Cannot convert {0} into {1}.", name, value.GetType().ToString());
        }

        setting.value = value;

        return string.Empty;
    }//setSettingBool

    /// <summary>
    /// Same flow as setSettingBool, with int.TryParse; e.g. 'setint &lt;name&gt; 12' stores 12, and
    /// a failure message names System.Int32.
    /// </summary>
    public static string setSettingInt(string[] args)
    {
        if (args.Length != 3)
        {
            return string.Format("Expected {0} <name> <value>.", args[0]);
        }
        string name = args[1];
        
        GrSettings settings = Main.instance.settings;
        GrSettingsInt setting = settings.getInt(name);
        
        if (setting == null)
        {
            return string.Format("Cannot find setting: {0}.", name);
        }
        
        string sValue = args[2];
        int value;
        
        if (!int.TryParse(sValue, out value))
        {
            return string.Format("Cannot convert {0} into {1}.", name, value.GetType().ToString());
        }
        
        setting.value = value;
        
        return string.Empty;

    }//setSettingInt

    /// <summary>
    /// Same flow again, with float.TryParse; this overload uses the current culture, so the decimal
    /// separator it accepts depends on the device locale.
    /// </summary>
    public static string setSettingFloat(string[] args)
    {
        if (args.Length != 3)
        {
            return string.Format("Expected {0} <name> <value>.", args[0]);
        }
        string name = args[1];
        
        GrSettings settings = Main.instance.settings;
        GrSettingsFloat setting = settings.getFloat(name);
        
        if (setting == null)
        {
            return string.Format("Cannot find setting: {0}.", name);
        }
        
        string sValue = args[2];
        float value;
        
        if (!float.TryParse(sValue, out value))
        {
            return string.Format("Cannot convert {0} into {1}.", name, value.GetType().ToString());
        }
        
        setting.value = value;
        
        return string.Empty;
    }//setSettingFloat

    /// <summary>
    /// Adds hard currency tagged with two fixed reason strings; an amount of zero is skipped
    /// without a message, and a negative amount throws in uint.Parse.
    /// </summary>
    public static string addHardCurrency(string[] args)
    {
        Main main = Main.instance;
        PlayerProfile pp = main.playerProfile;
        uint currency = uint.Parse(args[1]);
        if (currency > 0)
        {
            pp.addHardCurrency(currency, "Console Cheat Used", "CREDIT_IN_GAME_AWARD");
        }
        return string.Empty;
    }//addHardCurrency

    /// <summary>
    /// The profile is saved straight after the clear, so the emptied inventory is written out
    /// together with it.
    /// </summary>
    public static string inventoryClear(string[] args)
    {
        Main main = Main.instance;
        PlayerProfile pp = main.playerProfile;
        pp.inventoryManager.clear();
        pp.save();
        return string.Empty;
    }//inventoryClear

    public static string inventoryPrint(string[] args)
    {
        Main main = Main.instance;
        PlayerProfile pp = main.playerProfile;
        pp.inventoryManager.debugPrint();
        return string.Empty;
    }//inventoryPrint

    /// <summary>
    /// Needs exactly one argument; both a bare 'ls' and 'ls a b' return the syntax line without
    /// loading anything.
    /// </summary>
    public static string loadScene(string[] args)
    {
        Main main = Main.instance;
        if (args.Length != 2)
        {
            return "Syntax is ls <name>";
        }

        main.loadScene(args[1]);

        return string.Empty;
    }//loadScene

    /// <summary>
    /// Plays the movie named by args[1]; there is no count check, so a bare 'mvp' throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static string playMovie(string[] args)
    {
        Main main = Main.instance;

        main.playMovie(args[1]);
        return string.Empty;
    }

    public static string createNewMissions(string[] args)
    {
        Main.instance.playerProfile.missionManager.createNewMissions();
        return string.Empty;
    }//createNewMissions

    public static string missionPrint(string[] args)
    {
        Main.instance.playerProfile.missionManager.debugPrint();
        return string.Empty;
    }//missionPrint

    /// <summary>
    /// Creates a rare hunt for the id in args[1], passing true as the second argument.
    /// </summary>
    public static string rareHunt(string[] args)
    {
        Main.instance.playerProfile.missionManager.createRareHunt(args[1], true);
        return string.Empty;
    }

    /// <summary>
    /// args[1] goes to debugPrint unchanged; profileClear below hands args[1] to debugClear the
    /// same way.
    /// </summary>
    public static string profilePrint(string[] args)
    {
        Main main = Main.instance;
        main.playerProfile.debugPrint(args[1]);
        return string.Empty;
    }//profilePrint

    public static string profileClear(string[] args)
    {
        Main main = Main.instance;
        main.playerProfile.debugClear(args[1]);
        return string.Empty;
    }//profileClear

    public static string profileLoad(string[] args)
    {
        Main main = Main.instance;
        main.playerProfile.load();
        return string.Empty;
    }//profileLoad

    /// <summary>
    /// Challenges are recreated and saved before the player profile itself is reset, so one command
    /// rebuilds both.
    /// </summary>
    public static string profileReset(string[] args)
    {
        Main main = Main.instance;
        GrSingleton<GrChallengeGroupManager>.instance.recreateChallenges();
        GrSingleton<GrChallengeGroupManager>.instance.save();
        main.playerProfile.reset();
        return string.Empty;
    }//profileReset

    public static string profileSave(string[] args)
    {
        Main main = Main.instance;
        main.playerProfile.save();
        return string.Empty;
    }//profileSave

    public static string profileSaveLocal(string[] args)
    {
        Main main = Main.instance;
        main.playerProfile.saveLocal();
        return string.Empty;
    }//profileSaveLocal

    /// <summary>
    /// This and each playHaven handler below reads Main.instance.playHaven fresh on every call and
    /// ignores its arguments.
    /// </summary>
    public static string playHavenMoreGames(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.showMoreGames();
        return string.Empty;
    }//playHavenMoreGames

    public static string playHavenGameLaunch(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.gameLaunch();
        return string.Empty;
    }//playHavenGameLaunch

    public static string playHavenStoreLaunch(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.storeLaunch();
        return string.Empty;
    }//playHavenStoreLaunch

    public static string playHavenBankLaunch(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.bankLaunch();
        return string.Empty;
    }//playHavenBankLaunch

    public static string playHavenTapjoyOfferClosed(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.tapjoyOfferWallClosed();
        return string.Empty;
    }//playHavenTapjoyOfferClosed

    public static string playHavenIapCancelled(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.iapCancelledInStore();
        return string.Empty;
    }//playHavenIapCancelled

    public static string playHavenTutorialStart(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.onTutorialStart();
        return string.Empty;
    }//playHavenTutorialStart

    public static string playHavenTutorialEnd(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.onTutorialEnd();
        return string.Empty;
    }//playHavenTutorialEnd

    public static string playHavenMissionFailed(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.missionFailed();
        return string.Empty;
    }//playHavenMissionFailed

    public static string playHavenMissionCompleted(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.missionCompleted();
        return string.Empty;
    }//playHavenMissionCompleted

    public static string playHavenLevelUp(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.levelUp();
        return string.Empty;
    }//playHavenLevelUp

    public static string playHavenStampedeCompleted(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.stampedeCompleted();
        return string.Empty;
    }//playHavenStampedeCompleted

    public static string playHavenExitStoreNoPurchase(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.exitStoreWithoutPurchase();
        return string.Empty;
    }//playHavenExitStoreNoPurchase

    public static string playHavenExitBankNoPurchase(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.exitBankWithoutPurchase();
        return string.Empty;
    }//playHavenExitBankNoPurchase

    public static string playHavenPrint(string[] args)
    {
        GrPlayHaven ph = Main.instance.playHaven;
        ph.debugPrint();
        return string.Empty;
    }//playHavenPrint

    /// <summary>
    /// The tapjoy handlers read Main.instance.tapjoy fresh on every call; only the two point
    /// commands use args.
    /// </summary>
    public static string tapjoyDash(string[] args)
    {
        GrTapjoy tj = Main.instance.tapjoy;
        tj.showDash();
        return string.Empty;
    }//tapjoyDash

    public static string tapjoyShowAd(string[] args)
    {
        GrTapjoy tj = Main.instance.tapjoy;
        tj.showAd();
        return string.Empty;
    }//tapjoyShowAd

    public static string tapjoyHideAd(string[] args)
    {
        GrTapjoy tj = Main.instance.tapjoy;
        tj.hideAd();
        return string.Empty;
    }//tapjoyHideAd

    public static string tapjoyShowFeaturedAppFullScreenAd(string[] args)
    {
        GrTapjoy tj = Main.instance.tapjoy;
        tj.showFeaturedAppFullScreenAd();
        return string.Empty;
    }//tapjoyShowFeaturedAppFullScreenAd

    public static string tapjoyConsumePoints(string[] args)
    {
        GrTapjoy tj = Main.instance.tapjoy;

        // The point amount must be a non-negative integer that fits a uint, or uint.Parse throws
        // before consumePoints runs.
        uint amount = uint.Parse(args[1]);
        tj.consumePoints(amount);

        return string.Empty;
    }//tapjoyConsumePoints

    public static string tapjoyDebugAddPoints(string[] args)
    {
        GrTapjoy tj = Main.instance.tapjoy;

        uint amount = uint.Parse(args[1]);
        tj.debugAddPoints(amount);

        return string.Empty;
    }//tapjoyDebugAddPoints

    public static string tapjoyPrint(string[] args)
    {
        GrTapjoy tj = Main.instance.tapjoy;
        tj.debugPrint();
        return string.Empty;
    }//tapjoyPrint


    /// <summary>
    /// Ignores args and calls onInvalidSession with an empty string.
    /// </summary>
    public static string facebookReauthorize(string[] args)
    {
        GrSingleton<GrFaceBook>.instance.onInvalidSession(string.Empty);
        return string.Empty;
    }

    public static string facebookAuthorize(string[] args)
    {
        GrSingleton<GrFaceBook>.instance.signInUser();
        return string.Empty;
    }//facebookAuthorize

    /// <summary>
    /// Goes ahead when the user is signed in or the session is valid; if only the session is valid,
    /// it signs the user in first and then posts the photo. With neither, it only writes a log
    /// line.
    /// </summary>
    public static string facebookPostPhoto(string[] args)
    {

        if (GrSingleton<GrFaceBook>.instance.getUserSignedIn() == true || GrSingleton<GrFaceBook>.instance.getValidityOfSession() == true)
        {
            if (GrSingleton<GrFaceBook>.instance.getUserSignedIn() == false)
            {
                GrSingleton<GrFaceBook>.instance.signInUser();
            }

            GrSingleton<GrFaceBook>.instance.postPhotoToFaceBook();

        }
        else
        {
            Debug.Log("Invalid sesssion");

        }
        return string.Empty;
    }//facebookPostPhoto

    /// <summary>
    /// The fixed status text is queued and statusAvailable is set before signInUser is called.
    /// </summary>
    public static string facebookPostStatus(string[] args)
    {
        GrSingleton<GrFaceBook>.instance.messageQueue.Add("Posting status is working " + ".");
        GrSingleton<GrFaceBook>.instance.statusAvailable = true;
        GrSingleton<GrFaceBook>.instance.signInUser();

        Debug.Log("Invalid sesssion");

        return string.Empty;
    }//facebookPostStatus

    /// <summary>
    /// Opens the on-screen keyboard through the GrFaceBook singleton.
    /// </summary>
    public static string OnScreenKeyBoard(string[] args)
    {
        GrSingleton<GrFaceBook>.instance.showKeyBoard();
        return string.Empty;

    }

    public static string facebookLogout(string[] args)
    {
        return string.Empty;
    }//facebookLogout

    public static string facebookWallPost(string[] args)
    {
        string message = string.Empty;
        for (int i = 1; i < args.Length; i++)
        {
            message += args[i] + " ";
        }
        return string.Empty;
    }//facebookWallPost

    public static string facebookListFriends(string[] args)
    {
        return string.Empty;
    }//facebookListFriends

    /// <summary>
    /// Marks the twitter singleton as disabled and stores 0 through setTwitterActive;
    /// twitterHighGen below clears the flag and stores 1.
    /// </summary>
    public static string twitterLowGen(string[] args)
    {
        GrSingleton<GrTwitter>.instance.twitterIsDisabled = true;
        Main.instance.playerProfile.setTwitterActive(0);
        return string.Empty;
    }

    public static string twitterHighGen(string[] args)
    {
        GrSingleton<GrTwitter>.instance.twitterIsDisabled = false;
        Main.instance.playerProfile.setTwitterActive(1);
        return string.Empty;
    }

    public static string twitterLogin(string[] args)
    {
        return string.Empty;
    }//twitterLogin

    public static string twitterLogout(string[] args)
    {
        return string.Empty;
    }//twitterLogout

    /// <summary>
    /// Posts a fixed status text and ignores args.
    /// </summary>
    public static string twitterWallPost(string[] args)
    {
        GrSingleton<GrTwitter>.instance.postStatus("Twitter is working");
        return string.Empty;
    }//twitterWallPost

    /// <summary>
    /// Completion callback for twitterImagePost; it only logs the success flag.
    /// </summary>
    private static void onPhotoResult(bool success)
    {
        GrDebug.log(string.Format("Photo result: {0}.", success));
    }//onPhotoResult

    /// <summary>
    /// Posts temp.png from the app root folder, and the caption is assigned before
    /// postPhotoToTwitter is called.
    /// </summary>
    public static string twitterImagePost(string[] args)
    {
        string path = System.IO.Path.Combine(GrOutputFile.getAppRoot(), "temp.png");
        
        GrSingleton<GrTwitter>.instance.twitterCaption = "My photo";
        GrSingleton<GrTwitter>.instance.postPhotoToTwitter(path, new GrTwitter.OnPhotoResult(onPhotoResult));
        return string.Empty;
    }//twitterImagePost

    public static string twitterListFriends(string[] args)
    {
        return string.Empty;
    }//twitterListFriends

    public static string gameCenterLogin(string[] args)
    {
        //unimplemented
        return string.Empty;
    }

    /// <summary>
    /// Both arguments are optional and positional: a percent first, then an achievement name. For
    /// example, 'earnach 50 X' earns X at 50, and a bare 'earnach' picks both at random.
    /// </summary>
    public static string earnAchievement(string[] args)
    {
        // i indexes the next unread argument, and each optional argument that is accepted advances
        // it by one.
        int i = 1;
        // Default percent, used when no numeric first argument is given; the range comes from
        // GrRandom.getInt(100).
        float percent = GrSingleton<GrRandom>.instance.getInt(100);

        //Percent should be first, but is not required.
        if (i < args.Length && float.TryParse(args[i], out percent))
        {
            ++i;
        }

        Achievements.eType achievement;
        // A name that matches no eType value returns the list of every value instead of earning
        // anything.
        if (i < args.Length)
        {
            if (GrUtils.stringToEnum<Achievements.eType>(args[i], out achievement))
            {
                ++i;
            }
            else
            {
                string text = "Achivements are:-\n";
                // Count is used as the number of entries, so the loop lists each value from 0 up
                // to Count - 1.
                for (int j = 0; j < (int)Achievements.eType.Count; j++)
                {
                    Achievements.eType ach = (Achievements.eType)j;
                    text += ach.ToString() + "\n";
                }
                return text;
            }
        }
        else
        {
            // With no name given, a random index in 0..Count range is cast back to the enum.
            int randAchi = GrSingleton<GrRandom>.instance.getInt((int)Achievements.eType.Count);
            achievement = (Achievements.eType)randAchi;
        }


        // The chosen achievement is earned through Achievements with the percent, and then the
        // same value is passed to GrMeritsManager.unlockRandomAchievement.
        GrSingleton<Achievements>.instance.earn(achievement, percent);

        GrSingleton<GrMeritsManager>.instance.unlockRandomAchievement(achievement);

        return string.Empty;
    }//earnAchievement

    /// <summary>
    /// Board name, then score, both optional. 'leadscore' picks a random board and a score from
    /// getInt(1000), 'leadscore B' uses board B with a random score, and 'leadscore B 250' sets
    /// 250. With no board given, i stays 1 and args has length 1, so the score is random too.
    /// </summary>
    public static string leaderboardScore(string[] args)
    {
        int i = 1;

        Leaderboards.eType boardType;
        if (i < args.Length)
        {
           

            if (GrUtils.stringToEnum<Leaderboards.eType>(args[i], out boardType))
            {
                ++i;
            }
            else
            {
                string text = "Leaderboards are:-\n";
                for (int j = 0; j < (int)Leaderboards.eType.Count; j++)
                {
                    Leaderboards.eType ach = (Leaderboards.eType)j;
                    text += ach.ToString() + "\n";
                }
                return text;
            }
        }
        else
        {
            int randBoards = GrSingleton<GrRandom>.instance.getInt((int)Leaderboards.eType.Count);
            boardType = (Leaderboards.eType)randBoards;
        }


        int score = 0;
        if (i < args.Length)
        {
            // A score that is not an integer returns an error and sets nothing.
            if (!int.TryParse(args[i], out score))
            {
                return string.Format("Invalid score {0}", args[i]);
            }

            ++i;
        }
        else
        {
            score = GrSingleton<GrRandom>.instance.getInt(1000);
        }

        GrSingleton<Leaderboards>.instance.setScore(boardType, score);
        return string.Empty;
    }//leaderboardScore

    public static string gameCenterShowFriends(string[] args)
    {
        GrSingleton<GrGameCenter>.instance.friendsList.debugPrint();
        return string.Empty;
    }

    public static string gameCenterOvertakeFriendsScore(string[] args)
    {
        GrSingleton<GrGameCenter>.instance.calculateNeraestTargets();
        GrSingleton<GrGameCenter>.instance.postToFacebook();
        return string.Empty;
    }

    /// <summary>
    /// Accepts only one or three tokens: 'gcscore' uses a random board and a score from
    /// getInt(100), and 'gcscore B 42' sets 42 on board B. Two tokens, or more than three, fall to
    /// default and return the syntax line; the default label comes first, but a switch matches by
    /// value and not by order.
    /// </summary>
    public static string gameCenterSetScore(string[] args)
    {
        Leaderboards.eType boardType;
        int score = 0;
        switch (args.Length)
        {
        default:
            return string.Format("Syntax {0} [name] [score]", args[0]);
        case 1:
            int randBoards = GrSingleton<GrRandom>.instance.getInt((int)Leaderboards.eType.Count);
            boardType = (Leaderboards.eType)randBoards;
            score = GrSingleton<GrRandom>.instance.getInt(100);
            break;
        case 3:
            // An unknown board name returns the list of all boards instead of a score.
            if (!GrUtils.stringToEnum<Leaderboards.eType>(args[1], out boardType))
            {
                string text = "Leaderboards are:-\n";
                for (int i = 0; i < (int)Leaderboards.eType.Count; i++)
                {
                    Leaderboards.eType ach = (Leaderboards.eType)i;
                    text += ach.ToString() + "\n";
                }
                return text;
            }

            if (!int.TryParse(args[2], out score))
            {
                return string.Format("Invalid score '{0}'.", args[2]);
            }
            break;

        }


        GrSingleton<Leaderboards>.instance.setScore(boardType, score);
        return string.Empty;
    }//gameCenterSetScore

    public static string gameCenterResetAchievements(string[] args)
    {
        GrSingleton<GrGameCenter>.instance.debugResetAchievements();
        return string.Empty;
    }//gameCenterResetAchievements

    public static string gameCenterAchievements(string[] args)
    {
        GrSingleton<GrGameCenter>.instance.showAchievements();
        return string.Empty;
    }//gameCenterAchievements

    public static string gameCenterLeaderboards(string[] args)
    {
        GrSingleton<GrGameCenter>.instance.showLeaderboards();
        return string.Empty;
    }//gameCenterLeaderboards

    /// <summary>
    /// Calls GrResourceManager.clearAll; no Unity API is called here despite the command word.
    /// </summary>
    public static string unityUnloadUnusedAssets(string[] args)
    {
        GrSingleton<GrResourceManager>.instance.clearAll();
        return string.Empty;
    }

    /// <summary>
    /// Writes a tab-separated text report of gun, animal and avatar piece data to
    /// AssetItemList.txt. Each section appears only when its array is non-null and non-empty, and
    /// the ' Items ' header is always written, so the file is never empty.
    /// </summary>
    public static string generateListOfAssets(string[] args)
    {
        GrGunData[] allGunData = GrSingleton<GrGunFactory>.instance.getAllGunsData();
        GrAnimalData[] allAnimalData = GrSingleton<GrAnimalFactory>.instance.getAllAnimalsData();
        GrAvatarPieceData[] allPieces = GrSingleton<GrAvatarManager>.instance.getAllPieces();
        string toAssetsFile = " Items \n";
        if (allGunData != null && allGunData.Length > 0)
        {

            toAssetsFile += " ======================== GUNS ============================ \n";

            foreach (GrGunData theGun in allGunData)
            {
                // One line per gun: its type, its gameObjectName and its DisplayName.
                toAssetsFile += theGun.type.ToString() + "\t\t\t\t  org: " + theGun.gameObjectName + "  \t\t\t  name:" + theGun.DisplayName + "\n";
            }

            toAssetsFile += " ========================================================== \n\n\n";

        }

        if (allAnimalData != null && allAnimalData.Length > 0)
        {

            // Animals are deduplicated by gameObjectName, keeping the first entry for each name in
            // input order; e.g. entries named A, B, A give two lines, A then B. List.Contains is a
            // linear scan, so this step is quadratic in the number of animals.
            List<string> alreadyWritten = new List<string>();
            List<GrAnimalData> written = new List<GrAnimalData>();

            foreach (GrAnimalData theAnimal in allAnimalData)
            {
                if (!alreadyWritten.Contains(theAnimal.gameObjectName))
                {
                    written.Add(theAnimal);
                    alreadyWritten.Add(theAnimal.gameObjectName);
                }

            }

            toAssetsFile += " ================= ANIMALS =============================== \n";

            foreach (GrAnimalData theAnimal in written)
            {
                toAssetsFile += theAnimal.family + "\t\t\t\t\t  name: " + theAnimal.gameObjectName + "\n";
            }

            toAssetsFile += " ========================================================== \n\n\n";

        }

        if (allPieces != null && allPieces.Length > 0)
        {

            toAssetsFile += " ================= Avatar Pieces ========================= \n";

            foreach(GrAvatarPieceData gg in allPieces)
            {
                // One line per avatar piece: its slot, then its name.
                toAssetsFile += gg.getSlot().ToString() + " \t\t\t  type: " + gg.getName() + "\n";
            }

           

            toAssetsFile += " ========================================================== \n\n\n";

        }

        // The whole report is encoded as UTF-8, and GetBytes adds no byte order mark.
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] content = encoding.GetBytes(toAssetsFile);

        GrUtils.saveFile("AssetItemList.txt", content);

        return string.Empty;
    }


    /// <summary>
    /// Only an active mission is changed; with no current mission, args[1] is not even parsed.
    /// </summary>
    public static string setRemainingTime(string[] args)
    {
        GrInGameMission mission = Main.instance.playerProfile.currentMission;
        if (mission != null)
        {
            mission.setRemainingTime(float.Parse(args[1]));
        }
        return string.Empty;

    }//setRemainingTime

    public static string appiraterRateApp(string[] args)
    {
        // Calls AppiraterBinding directly, with no platform check here.
        AppiraterBinding.AppiraterRateApp();
        return string.Empty;
    }

    public static string appiraterUserDidSignificantEvent(string[] args)
    {
        AppiraterBinding.AppiraterUserDidSignificantEvent();
        return string.Empty;
    }

    /// <summary>
    /// The IAP commands use the GrIap singleton; only iapbuy reads an argument.
    /// </summary>
    public static string iapRequest(string[] args)
    {
        GrIap iap = GrSingleton<GrIap>.instance;

        iap.requestProductInfo();
        return string.Empty;
    }//iapRequest


    /// <summary>
    /// Purchase callback for iapBuyProduct; it does nothing with the product id or the state.
    /// </summary>
    public static void onBuyProduct(string iapId, GrIap.ePurchaseState state)
    {
    }//onBuyProduct

    public static string iapBuyProduct(string[] args)
    {
        // args[1] is the product id passed to GuiStoreUtils.purchaseIAP.
        GuiStoreUtils.purchaseIAP(args[1], new GrIap.BuyCallback(onBuyProduct));
        return string.Empty;
    }//iapBuyProduct

    public static string iapSyncTransactions(string[] args)
    {
        GrIap iap = GrSingleton<GrIap>.instance;

        iap.syncTransactions();
        return string.Empty;
    }//iapSyncTransactions

    public static string icloudLoad(string[] args)
    {
        return string.Empty;
    }//icloudLoad

    public static string icloudSave(string[] args)
    {
        return string.Empty;
    }//icloudSave

    public static string icloudPrint(string[] args)
    {
        return string.Empty;
    }//icloudPrint

    public static string icloudStart(string[] args)
    {
        return string.Empty;
    }//icloudStart

    /// <summary>
    /// Each memprint command forwards to one MemoryScanner listing; only memprinttextures reads an
    /// argument.
    /// </summary>
    public static string memoryPrintAll(string[] args)
    {
        MemoryScanner.ListAll();
        return string.Empty;
    }//memoryPrintAll

    public static string memoryPrintTextures(string[] args)
    {
        // args[1] must be "true" or "false" in any case, or bool.Parse throws.
        MemoryScanner.ListAllTextures(bool.Parse(args[1]));
        return string.Empty;
    }//memoryPrintTextures
    public static string memoryPrintAudioClips(string[] args)
    {
        MemoryScanner.ListAllAudioClips();
        return string.Empty;
    }//memoryPrintAudioClips
    public static string memoryPrintAnims(string[] args)
    {
        MemoryScanner.ListAllAnimations();
        return string.Empty;
    }//memoryPrintAnims
    public static string memoryPrintMeshes(string[] args)
    {
        MemoryScanner.ListAllMeshes();
        return string.Empty;
    }//memoryPrintMeshes

    public static string memoryPrintHeap(string[] args)
    {
        MemoryScanner.ListHeapUsage();
        return string.Empty;
    }//memoryPrintHeap

    public static string garbageCollectionPrint(string[] args)
    {
        // The gc* commands work on the GrGarbage singleton, not on the .NET GC class directly.
        GrSingleton<GrGarbage>.instance.debugPrint();
        return string.Empty;
    }//garbageCollectionPrint

    public static string garbageCollectionCollect(string[] args)
    {
        GrSingleton<GrGarbage>.instance.collect();
        return string.Empty;
    }//garbageCollectionCollect

    public static string gunToggleVisibility(string[] args)
    {
        // Outside a MainGame this returns "Not in-game" and touches no gun.
        if (!(Main.instance.currentGameMode is MainGame))
        {
            return "Not in-game";
        }

        MainGame game = (MainGame)Main.instance.currentGameMode;
        GrGun gun = game.getActiveGun();

        gun.toggleVisiblity();

        return string.Empty;
    }

    /// <summary>
    /// Skipped when GrSingleton&lt;GrPlatform&gt;.exists() is false; otherwise args[1] is parsed as
    /// an int and passed to setDebugIphoneGeneration.
    /// </summary>
    public static string setiPhoneGeneration(string[] args)
    {
        if (GrSingleton<GrPlatform>.exists())
        {
            GrSingleton<GrPlatform>.instance.setDebugIphoneGeneration(int.Parse(args[1]));
        }

        return string.Empty;
    }
    //Audio Volume commands
    public static string sfxVol(string[] args)
    {
        // Each volume command passes its own eAudioSourceType and the raw args to internalVolCmd,
        // and always returns an empty string because the volume report is written to the console
        // directly.
        internalVolCmd(GrAudioManager.eAudioSourceType.Effect, args);
        return string.Empty;
    }//sfxVol

    public static string musVol(string[] args)
    {
        internalVolCmd(GrAudioManager.eAudioSourceType.Music, args);
        return string.Empty;
    }//musVol

    public static string envVol(string[] args)
    {
        internalVolCmd(GrAudioManager.eAudioSourceType.Environment, args);
        return string.Empty;
    }//envVol

    public static string uiVol(string[] args)
    {
        internalVolCmd(GrAudioManager.eAudioSourceType.Ui, args);
        return string.Empty;
    }//uiVol

    //Audio commands
    public static string audioStopAll(string[] args)
    {
        GrSingleton<GrAudioManager>.instance.stopAll();
        return string.Empty;
    }//audioStopAll


    //Animal commands
    public static string clearAllAnimals(string[] args)
    {
        // Acts only in an Adventure mode; 'as' gives null in any other mode, and then the command
        // does nothing.
        Adventure main = Main.instance.currentGameMode as Adventure;
        
        if (main != null)
        {
            GrAnimalManager am = main.animalManager;
            am.deleteAnimals();
        }

        return string.Empty;
    }//clearAllAnimals

    public static string doMatingCall(string[] args)
    {
        Adventure main = Main.instance.currentGameMode as Adventure;
        
        if (main != null)
        {
            // The only effect of this command is a call to extendTime on the Adventure mode.
            main.extendTime();
        }
        
        return string.Empty;
    }//doMatingCall

    public static string spawnAnimal(string[] args)
    {
        Adventure main = (Adventure)Main.instance.currentGameMode;
        if (main != null)
        {
            // args[1] names the animal passed to showPensForAnimal.
            main.showPensForAnimal(args[1]);
        }

        return string.Empty;
    }//spawnAnimal

    public static string setAnimalCollision(string[] args)
    {

        if (Main.instance.currentGameMode is MainGame)
        {
            MainGame game = (MainGame)Main.instance.currentGameMode;
            GrAnimalManager am = game.animalManager;

            // The flag goes straight to the animal manager's setCollision.
            bool trueorfalse = bool.Parse(args[1]);

            am.setCollision(trueorfalse);
            return string.Empty;
        }
        else
        {
            return "Not in the main game";
        }
    }//setAnimalCollision

    /// <summary>
    /// Applies the upgrade named in args[1] to the active gun when there is one; "Gun Updated" is
    /// logged even when no gun is active.
    /// </summary>
    public static string setGunMaterial(string[] args)
    {
        if (Main.instance.currentGameMode is MainGame)
        {
            MainGame game = (MainGame)Main.instance.currentGameMode;
            GrGun gun = game.getActiveGun();

            if (gun != null)
            {
                gun.setUpgrade(args[1]);
            }

            GrDebug.log("Gun Updated");
            return string.Empty;
        }
        else
        {
            return "Not in the main game";
        }
    }//setGunMaterial

    public static string setColliderRenderer(string[] args)
    {
        if (Main.instance.currentGameMode is MainGame)
        {
            MainGame game = (MainGame)Main.instance.currentGameMode;
            GrAnimalManager am = game.animalManager;

            bool trueorfalse = bool.Parse(args[1]);

            // The order is mirrored: when enabling, collision is switched on before the mesh is
            // shown, and when disabling, the mesh is hidden before collision goes off. So the
            // collision mesh is never visible while collision is off.
            if (trueorfalse)
            {
                am.setCollision(trueorfalse);
                am.setVisibilityOfCollisionMesh(trueorfalse);
            }
            else
            {
                am.setVisibilityOfCollisionMesh(trueorfalse);
                am.setCollision(trueorfalse);
            }
            return string.Empty;
        }
        else
        {
            return "Not in the main game";
        }
    }//setColliderRenderer


    /// <summary>
    /// Sets the mesh colliders of every GameObject that FindObjectsOfType returns, through
    /// GrUnity.activateMeshColliders.
    /// </summary>
    public static string setMeshColliders(string[] args)
    {
        GameObject[] _objects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
        // The flag is parsed before the loop, so a missing or bad value throws before any object
        // is changed.
        bool trueorfalse = bool.Parse(args[1]);
        if (_objects != null)
        {
            foreach (GameObject _o in _objects)
            {

                GrUnity.activateMeshColliders(_o, trueorfalse);

            }
        }
        return string.Empty;
    }//setMeshColliders

    public static string toggleDebugAnimalInfo(string[] args)
    {
        if (Main.instance.currentGameMode is MainGame)
        {
            MainGame game = (MainGame)Main.instance.currentGameMode;
            game.toggleDebugAnimalInfo();
            return string.Empty;
        }
        else
        {
            return "Not in the main game";
        }
    }//toggleDebugAnimalInfo

    public static string toggleDebugStealthInfo(string[] args)
    {
        if (Main.instance.currentGameMode is MainGame)
        {
            MainGame game = (MainGame)Main.instance.currentGameMode;
            game.toggleDebugStealthInfo();
            return string.Empty;
        }
        else
        {
            return "Not in the main game";
        }
    }//toggleDebugStealthInfo

    /// <summary>
    /// Ignores args and works on the active animals only.
    /// </summary>
    public static string increaseAggression(string[] args)
    {
        if (Main.instance.currentGameMode is MainGame)
        {
            MainGame game = (MainGame)Main.instance.currentGameMode;
            GrAnimal[] _objects = game.animalManager.getActiveAnimals();
            for (int i = 0; i < _objects.Length; ++i)
            {
                // Each active animal gets aggression 166, and escapeAll then runs once on the
                // animal manager.
                _objects[i].aggression = 166;
            }
            game.animalManager.escapeAll();
            return string.Empty;
        }
        else
        {
            return "Not in the main game";
        }
    }//increaseAggression

    public static string setAnimalsToPause(string[] args)
    {
        if (Main.instance.currentGameMode is MainGame)
        {
            MainGame game = (MainGame)Main.instance.currentGameMode;

            // args[1] must parse as a bool; the flag goes straight to the manager.
            game.animalManager.setAnimalsToPause(bool.Parse(args[1]));

            return string.Empty;
        }
        else
        {
            return "Not in the main game";
        }
    }//setAnimalsToPause

    public static string toggleRendering(string[] args)
    {
        if (Main.instance.currentGameMode is MainGame)
        {
            MainGame game = (MainGame)Main.instance.currentGameMode;
            // getObjectList is used here instead of getActiveAnimals, so every animal the manager
            // lists is covered.
            GrAnimal[] _objects = game.animalManager.getObjectList();
            for (int i = 0; i < _objects.Length; ++i)
            {
                // Only SkinnedMeshRenderer components are switched; other renderer types under the
                // animal are left as they are.
                Renderer[] _rendererList = _objects[i].gameObject.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int j = 0; j < _rendererList.Length; ++j)
                {
                    if (_rendererList[j] != null)
                    {
                        // bool.Parse runs inside the inner loop, so when there are no skinned
                        // renderers the argument is never read.
                        _rendererList[j].enabled = bool.Parse(args[1]);
                    }

                }
            }

            return string.Empty;
        }
        else
        {
            return "Not in the main game";
        }
    }//toggleRendering

    public static string toggle_shadows_container(string[] args)
    {
        if (Main.instance.currentGameMode is MainGame)
        {
            MainGame game = (MainGame)Main.instance.currentGameMode;
            // Sets ShadowContainerSwap from args[1]; outside a MainGame the message below is
            // returned instead.
            game.animalManager.ShadowContainerSwap = bool.Parse(args[1]);

            return string.Empty;
        }

        return "Not in the main game";
    }//toggle_shadows_container

    public static string toggleAnimalShadows(string[] args)
    {
        if (Main.instance.currentGameMode is MainGame)
        {
            MainGame game = (MainGame)Main.instance.currentGameMode;
            // Ignores args and applies the current animal_shadows setting to every listed animal;
            // e.g. 'setbool animal_shadows false' followed by this command turns their shadows
            // off.
            GrSettingsBool animal_shadows_setting = Main.instance.settings.getBool("animal_shadows");
            GrAnimal[] _objects = game.animalManager.getObjectList();
            for (int i = 0; i < _objects.Length; ++i)
            {
                _objects[i].toggleShadow(animal_shadows_setting.value);
            }

            return string.Empty;
        }
        else
        {
            return "Not in the main game";
        }
    }//toggleAnimalShadows

    /// <summary>
    /// Calls setBloodOverlay only in a MainGame; in other modes it returns without a message.
    /// </summary>
    public static string apply_blood_overlay(string[] args)
    {
        if (Main.instance.currentGameMode is MainGame)
        {
            MainGame game = (MainGame)Main.instance.currentGameMode;

            game.animalManager.setBloodOverlay();
        }

        return string.Empty;
    }//apply_blood_overlay

    /// <summary>
    /// The q* commands each forward one call to the GrRenderer singleton and take no arguments.
    /// </summary>
    public static string renderQualitySettingsPrint(string[] args)
    {
        GrRenderer renderer = GrSingleton<GrRenderer>.getInstance();

        renderer.printQualityDetails();
        return string.Empty;
    }//renderQualitySettingsPrint

    public static string renderQualitySettingsMaxMipmapLevelDecrease(string[] args)
    {
        GrRenderer renderer = GrSingleton<GrRenderer>.getInstance();

        renderer.decreaseMaxMipmapLevel();
        return string.Empty;
    }//renderQualitySettingsMaxMipmapLevelDecrease

    public static string renderQualitySettingsMaxMipmapLevelIncrease(string[] args)
    {
        GrRenderer renderer = GrSingleton<GrRenderer>.getInstance();

        renderer.increaseMaxMipmapLevel();
        return string.Empty;
    }//renderQualitySettingsMaxMipmapLevelIncrease

    public static string renderQualitySettingsDecrease(string[] args)
    {
        GrRenderer renderer = GrSingleton<GrRenderer>.getInstance();

        renderer.decreaseQuality();
        return string.Empty;
    }//renderQualitySettingsDecrease

    public static string renderQualitySettingsIncrease(string[] args)
    {
        GrRenderer renderer = GrSingleton<GrRenderer>.getInstance();

        renderer.increaseQuality();
        return string.Empty;
    }//renderQualitySettingsIncrease

    public static string setXRay(string[] args)
    {
        
        if (Main.instance.currentGameMode is MainGame)
        {
            MainGame game = (MainGame)Main.instance.currentGameMode;

            // The value is parsed as an int and given to setXRayDiffuseShader unchanged.
            int flux = int.Parse(args[1]);
            game.shaderManager.setXRayDiffuseShader(flux);
        }
        else
        {
            return "Not in the main game";
        }

        return string.Empty;
    }//setXRay

    /// <summary>
    /// An argument of "1" switches to infrared, any other value switches back to normal, and no
    /// argument changes nothing.
    /// </summary>
    public static string toggleInfrared(string[] args)
    {

        if (Main.instance.currentGameMode is MainGame)
        {
            MainGame game = (MainGame)Main.instance.currentGameMode;
            if (args.Length > 1)
            {
                if (args[1] == "1")
                {
                    // The active camera is cast directly to GrGameCamera, and its post-processing
                    // controller is looked up among the camera object's children.
                    GrGameCamera _cam = (GrGameCamera)GrSingleton<GrCameraManager>.instance.getActive();

                    // Glow is turned off while infrared is on and back on in normal state; a
                    // camera without that controller only gets the shader state change.
                    if (_cam.cameraObject.GetComponentInChildren<DHR_PostProcessing_Controller>() != null)
                        _cam.cameraObject.GetComponentInChildren<DHR_PostProcessing_Controller>().toggleGlow(false);
                    
                    
                    game.shaderManager.setState(GrInGameShaderManager.eRenderState.Infrared);
                }
                else
                {
                    GrGameCamera _cam = (GrGameCamera)GrSingleton<GrCameraManager>.instance.getActive();
                    if (_cam.cameraObject.GetComponentInChildren<DHR_PostProcessing_Controller>() != null)
                        _cam.cameraObject.GetComponentInChildren<DHR_PostProcessing_Controller>().toggleGlow(true);
                    game.shaderManager.setState(GrInGameShaderManager.eRenderState.Normal);
                }

               
            }
            
        }

        return string.Empty;
    }//toggleInfrared

    /// <summary>
    /// Each call flips debug mode. On entry it saves the active camera id, registers a DebugCamera
    /// only if none exists yet, and activates it; on exit it reactivates the saved id.
    /// </summary>
    public static string toggleDebugMode(string[] args)
    {
        Globals.sIsDebugMode = !Globals.sIsDebugMode;

        GrCameraManager manager = GrSingleton<GrCameraManager>.getInstance();
        GrCamera currentCam = manager.getActive();

        if (Globals.sIsDebugMode)
        {
            // Kept in Globals so the next toggle, a separate command call, can return to this
            // camera.
            Globals.sPrevCameraId = manager.getActiveId();
            // dCam stays null when a debug camera is already registered, so the rotation copy
            // below only happens on the first switch to it.
            DebugCamera dCam = null;

            if (!manager.hasCameraType((int)GrCameraManager.eCameraType.DEBUG))
            {
                dCam = new DebugCamera();
                manager.add((int)GrCameraManager.eCameraType.DEBUG, dCam);
            }

            GrSingleton<GrCameraManager>.getInstance().setActive((int)GrCameraManager.eCameraType.DEBUG);

            if (currentCam != null && dCam != null)
            {
                // The new debug camera starts with the previous camera's rotation.
                dCam.setRotation(currentCam.getTransform().eulerAngles);
            }
        }
        else
        {
            // Goes back to whatever camera was active before debug mode was entered.
            GrSingleton<GrCameraManager>.getInstance().setActive(Globals.sPrevCameraId);
        }

        return string.Empty;
    }//toggleDebugMode

    public static string setGameCameraMode(string[] args)
    {
        GrGameCamera.eMode newMode;
        // args[1] must name a GrGameCamera.eMode value, or the command stops here with a message.
        if (!GrUtils.stringToEnum<GrGameCamera.eMode>(args[1], out newMode))
        {
            return "Unknown camera mode.";
        }

        GrCamera cam = GrSingleton<GrCameraManager>.instance.getActive();
        GrGameCamera gameCam = cam as GrGameCamera;

        // The active camera may be some other GrCamera type, such as the debug camera, and then no
        // mode is set.
        if (gameCam == null)
        {
            return "Not a game camera.";
        }

        gameCam.setMode(newMode);

        return string.Empty;
    }//setGameCameraMode

    /// <summary>
    /// Leaves debug mode by activating the GAME camera type, rather than sPrevCameraId, at the
    /// debug camera's position; outside debug mode it does nothing.
    /// </summary>
    public static string dropGameCamera(string[] args)
    {
        if (!Globals.sIsDebugMode)
        {
            return string.Empty;
        }

        Globals.sIsDebugMode = false;

        //Switch to game camera, but copy debug camera's position.
        GrCamera debugCam = GrSingleton<GrCameraManager>.getInstance().getActive();
        // debugCam has to be read before setActive, because getActive returns the game camera
        // afterwards.
        GrSingleton<GrCameraManager>.getInstance().setActive((int)GrCameraManager.eCameraType.GAME);

        GrGameCamera gameCam = (GrGameCamera)GrSingleton<GrCameraManager>.getInstance().getActive();
        gameCam.setPosition(debugCam.getTransform().position);

        // Keeps the game camera's own pitch and yaw and clears the roll; e.g. angles (10, 90, 5)
        // become (10, 90, 0).
        Vector3 eulerAngles = gameCam.getTransform().eulerAngles;
        eulerAngles.z = 0;

        gameCam.setRotation(Quaternion.Euler(eulerAngles));

        return string.Empty;
    }//dropGameCamera

    public static string toggleProfiler(string[] args)
    {
        GrIPhoneProfiler.toggleStatus();
        return string.Empty;
    }//toggleProfiler

    public static string toggleLegends(string[] args)
    {
        GrIPhoneProfiler.toggleLegends();
        return string.Empty;
    }//toggleLegends

    public static string toggleGrConsole(string[] args)
    {
        GrConsole console = GrSingleton<GrConsole>.getInstance();

        console.toggleConsole();
        return string.Empty;
    }//toggleGrConsole

    public static string toggleGui(string[] args)
    {
        Main.instance.toggleGUI();
        return string.Empty;
    }//toggleGui

    public static string toggleHud(string[] args)
    {
        Main.instance.toggleHud();
        return string.Empty;
    }//toggleHud

    /// <summary>
    /// The optional first argument becomes the initial value passed to showSettings, and null is
    /// passed when none is given; extra tokens are ignored.
    /// </summary>
    public static string showSettings(string[] args)
    {
        string initial = null;
        if (args.Length > 1)
        {
            initial = args[1];
        }
        Main.instance.showSettings(initial);
        return string.Empty;
    }//showSettings

   
    /// <summary>
    /// Sets the manager's RenderChallenges flag to true; hidechallenges below sets it to false.
    /// </summary>
    public static string unhideChallenges(string[] args)
    {
        GrSingleton<GrChallengeGroupManager>.instance.RenderChallenges = true;
        return string.Empty;
    }//unhideChallenges

    public static string createNewChallenges(string[] args)
    {
        GrSingleton<GrChallengeGroupManager>.instance.recreateChallenges();
        return string.Empty;
    }//createNewChallenges

    public static string hidechallenges(string[] args)
    {
        GrSingleton<GrChallengeGroupManager>.instance.RenderChallenges = false;
        return string.Empty;
    }//hidechallenges

    public static string printChallenges(string[] args)
    {
        GrSingleton<GrChallengeGroupManager>.instance.debugPrint();
        return string.Empty;
    }//printChallenges

    /// <summary>
    /// Finds the GlowEffect component on the active camera's object by type name. "1" enables it
    /// only on a high generation platform; any other value, or "1" elsewhere, disables it, and no
    /// argument leaves it as it is.
    /// </summary>
    public static string toggleGlow(string[] args)
    {

        GrCamera cam = GrSingleton<GrCameraManager>.instance.getActive();
        GrGameCamera game_cam = cam as GrGameCamera;
        if (cam != null)
        {
            MonoBehaviour glow = cam.cameraObject.GetComponent("GlowEffect") as MonoBehaviour;
            if (glow != null)
            {
                if (args.Length > 1)
                {
                    if (args[1] == "1" && GrSingleton<GrPlatform>.instance.isHighGeneration())
                    {
                        glow.enabled = true;
                    }
                    else
                    {
                        glow.enabled = false;
                    }
                }
            }
        }

        return string.Empty;
    }//toggleGlow

    /// <summary>
    /// Same rule as toggleGlow, for the BloomAndLensFlares component.
    /// </summary>
    public static string toggleBloom(string[] args)
    {
        GrCamera cam = GrSingleton<GrCameraManager>.instance.getActive();
        GrGameCamera game_cam = cam as GrGameCamera;
        if (cam != null)
        {
           MonoBehaviour bloom = cam.cameraObject.GetComponent("BloomAndLensFlares") as MonoBehaviour;
            if (bloom != null)
            {
                if (args.Length > 1)
                {
                    if (args[1] == "1" && GrSingleton<GrPlatform>.instance.isHighGeneration())
                    {
                        bloom.enabled = true;
                    }
                    else
                    {
                        bloom.enabled = false;
                    }
                }

            }
        }

        return string.Empty;
    }//toggleBloom

    /// <summary>
    /// Same pattern for the MotionBlur component, but with no platform generation check, so "1"
    /// always enables it.
    /// </summary>
    public static string toggleMotionBlur(string[] args)
    {
        GrCamera cam = GrSingleton<GrCameraManager>.instance.getActive();
        GrGameCamera game_cam = cam as GrGameCamera;
        if (cam != null)
        {
            MonoBehaviour motion_blur = cam.cameraObject.GetComponent("MotionBlur") as MonoBehaviour;
            if (motion_blur != null)
            {
                if (args.Length > 1)
                {
                    if (args[1] == "1" )
                    {
                        motion_blur.enabled = true;
                    }
                    else
                    {
                        motion_blur.enabled = false;
                    }
                }

            }
        }

        return string.Empty;
    }//toggleMotionBlur
   
    /// <summary>
    /// "1" turns leaf movement on, any other value turns it off, and no argument leaves it
    /// unchanged.
    /// </summary>
    public static string toggleLeafMovement(string[] args)
    {
        if (args.Length > 1)
        {
            if (args[1] == "1")
            {
                Main.instance.LeafMovement = true;
            }
            else
            {
                Main.instance.LeafMovement = false;
            }
        }

        return string.Empty;
    }//toggleLeafMovement

    public static string toggleGodRays(string[] args)
    {
        // Outside a MainGame this returns quietly; inside one, args[1] must parse as a bool.
        MainGame game = Main.instance.currentGameMode as MainGame;
        if (game == null)
        {
            return string.Empty;
        }

        game.toggleGodRays(bool.Parse(args[1]));
        return string.Empty;
    }//toggleGodRays

    public static string toggleLensFlare(string[] args)
    {
        // Toggles lens flare in a MainGame and ignores args.
        MainGame main = Main.instance.currentGameMode as MainGame;
        
        if (main != null)
        {
            main.toggleLensFlare();            
        }
        
        return string.Empty;
    }//toggleLensFlare

    public static string captureScreenshot(string[] args)
    {
        // Capture is delegated to the screenshot manager held by Main.instance.
        GrScreenshotManager manager = Main.instance.screenshotManager;

        manager.capture();
        return string.Empty;
    }

    /// <summary>
    /// Example: 'setPosition Player 1 2.5 -3' moves the GameObject named Player to world position
    /// (1, 2.5, -3). GameObject.Find only finds active objects, and float.Parse uses the current
    /// culture's decimal separator.
    /// </summary>
    public static string setPosition(string[] args)
    {
        if (args.Length != 5)
        {
            return "Expected syntax setPosition( GameObject, x, y, z )";
        }

        string name = args[1];
        GameObject go = GameObject.Find(name);

        if (go == null)
        {
            return string.Format("GameObject '{0}' not found", name);
        }

        float x = float.Parse(args[2]);
        float y = float.Parse(args[3]);
        float z = float.Parse(args[4]);

        go.transform.position = new Vector3(x, y, z);

        return string.Empty;
    }

    /// <summary>
    /// Returns empty when a GameObject named str[0] is found and "error" otherwise; here str[0] is
    /// the first token itself.
    /// </summary>
    public static string echo(string[] str)
    {
        GameObject go = GameObject.Find(str[0]);
        
        if (go != null)
        {
            return string.Empty;
        }
        
        return "error";
    }

    /// <summary>
    /// Works out an arithmetic expression with the XPath engine and writes the number to the
    /// console. Example: "3/4+1" becomes "3  div 4  +  1", which gives 1.75.
    /// </summary>
    public static string Evaluate(string expression) 
    {
        XmlDocument doc = new XmlDocument();
        XPathNavigator nav = doc.CreateNavigator();
        
        // XPath names may contain '-', so "a-b" would be read as one name; surrounding each +, -
        // and * with spaces makes them operators, and ${1} puts the matched sign back.
        expression = Regex.Replace(expression, @"([\+\-\*])", " ${1} ");
        // XPath has no '/' or '%' arithmetic operators, so they become div and mod; e.g. "7%3*2"
        // becomes "7 mod 3  *  2", which gives 2.
        expression = expression.Replace("/", " div ").Replace("%", " mod ");
        
        // Wrapping the expression in number() makes the result a double, which the cast below
        // depends on; a malformed expression makes Evaluate throw an XPathException.
        object result = nav.Evaluate(string.Format("number({0})", expression));
        
        double value = (double)result;
        GrSingleton<GrConsole>.getInstance().addMessage(GrConsole.eType.Message, value.ToString());
        
        return string.Empty;
    }

    /// <summary>
    /// Sets the volume only when there is exactly one non-empty value token. E.g. 'musvol 0.3' sets
    /// Music to 0.3 and prints "Music Volume: 0.3", while a bare 'musvol' only prints. Non-numeric
    /// text throws in float.Parse before anything is printed.
    /// </summary>
    private static void internalVolCmd(GrAudioManager.eAudioSourceType type, string[] args)
    {
        GrAudioManager audio_manager = GrSingleton<GrAudioManager>.instance;
        if (args.Length == 2 && args[1] != string.Empty)
        {
            float volume = float.Parse(args[1]);
            audio_manager.setVolume(type, volume);
        }

        // The printed volume is read back from the audio manager, not taken from the argument.
        GrSingleton<GrConsole>.instance.addMessage(GrConsole.eType.Message, 
            string.Format("{0} Volume: {1}\n", type, audio_manager.getAudioTypeVolume(type)));
    }//internalVolCmd

    /// <summary>
    /// Needs exactly one argument. 'loc test' toggles the localization test mode instead of
    /// choosing a language, and any other word is passed to setLanguage.
    /// </summary>
    private static string setLocalization(string[] args)
    {
        if (args.Length != 2)
        {
            return string.Format("Expected {0} <language>", args[0]);
        }
        
        if (args[1] == "test")
        {
            GrSingleton<GrLocalizationManager>.instance.toggleTestMode();
        }
        else
        {
            GrSingleton<GrLocalizationManager>.instance.setLanguage(args[1]);
        }
        
        return string.Empty;
    }//setLocalization

}//ConsoleFunctions
