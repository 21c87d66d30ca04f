using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Jobs 2, 4, 8, 12, 13, 19, 20 and the missions console: hunts chosen and started from the hunt list,
// kills counted into the mission and its rewards, time extension, stampede waves, rare hunts,
// challenges and merits.
[Collection("game")]
public class HuntTests
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    readonly Game game;

    public HuntTests(Game game)
    {
        this.game = game;
    }

    static GrMission mission(string id)
    {
        return Game.profile.missionManager.getCurrentMissionList().getAllMissions().Find(m => m.rule.id == id);
    }

    // The hunt list's Next button (Store_MainGUIO.enterHuntDelegate -> FrontEndViewHunt.startHunt) on a
    // mission of the list; the screen itself is scene content, so its script object stands alone.
    void startHunt(string id)
    {
        FrontEndViewHunt view = new FrontEndViewHunt();
        typeof(FrontEndView).GetField("mFEIO", Private).SetValue(view, new GameObject("StoreRoot").AddComponent<Store_MainGUIO>());
        typeof(FrontEndViewHunt).GetField("mSelectedMissionType", Private).SetValue(view, GrMissionManager.eMissionType.Hunt);
        typeof(FrontEndViewHunt).GetField("mSelectedMissionIndex", Private).SetValue(view,
            Game.profile.missionManager.getCurrentMissionList().getAllMissions().FindIndex(m => m.rule.id == id));
        typeof(FrontEndViewHunt).GetMethod("startHunt", Private).Invoke(view, new object[] { new GameObject("Next").AddComponent<UIButton>() });
        game.frames(10);
    }

    // Back in the lodge with no hunt running (the front end drops the finished hunt's mission).
    void backToLodge()
    {
        Main.instance.loadScene("FE_Lodge");
        game.frames(60);
        Game.profile.currentMission = null;
    }

    // A target animal of the running mission, killed as GrAnimal.hit leaves it (precise kill).
    static GrAnimal killedAnimal(string name)
    {
        GrAnimal animal = new GrAnimal(null, GrSingleton<GrAnimalFactory>.instance.getAnimalData(name));
        typeof(GrAnimal).GetField("mIsPrecisionKill", Private).SetValue(animal, true);
        return animal;
    }

    [Fact]
    public void StartHunt_SetsTheMissionSavesAndLoadsItsRegionAsAdventure()
    {
        int mark = game.Log.Count;
        startHunt("hunt_forest_deer");
        try
        {
            Assert.Equal("hunt_forest_deer", Game.profile.currentMission.mission.rule.id);
            Assert.Contains(game.Log.Skip(mark), l => l.Contains("Saved profile"));
            Assert.Equal("hunt_forest", Application.loadedLevelName);
            Assert.Equal(Globals.EGameMode.Adventure, Globals.sGameMode);
        }
        finally
        {
            backToLodge();
        }
    }

    [Fact]
    public void StartHunt_IsRefusedWithoutEnergyOrWithoutTheRequiredGear()
    {
        game.type("noenergy");
        startHunt("hunt_forest_deer");
        game.type("fullenergy");
        Assert.Null(Game.profile.currentMission);
        Assert.Equal("FE_Lodge", Application.loadedLevelName);

        EquipSlot nightVisionSlot = Game.profile.inventoryManager.getEquipSlot(InventoryItem.eType.IRed);
        InventoryItem nightVision = nightVisionSlot.getItem(0);
        nightVisionSlot.setItem(0, null);
        startHunt("hunt_night_predators");
        nightVisionSlot.setItem(0, nightVision);
        Assert.Null(Game.profile.currentMission);
        Assert.Equal("FE_Lodge", Application.loadedLevelName);
    }
}
