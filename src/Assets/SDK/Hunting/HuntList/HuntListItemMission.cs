/*
 * Fills a Hunt_Info panel from the item's mission: reward figures, time and objective, an
 * equipment line, the first target's icon, the lock state with its unlock level, and completion.
 * Nothing is drawn when the item is hidden, has no object or mission, or its object carries no
 * Hunt_Info.
 */
using UnityEngine;
using System.Collections.Generic;

// A mission of the hunt list shown in its Hunt_Info panel: rewards, objective, equipment, target icon, lock.
public class HuntListItemMission : HuntListItem
{
    public HuntListItemMission(UIStoreListItemContainer obj, GrMission mis) : base(obj, mis)
    {
    }

    public HuntListItemMission(GameObject obj, GrMission mis) : base(obj, mis)
    {
    }

    public override void refresh()
    {
        base.refresh();
        if (!shouldRefresh() || obj == null || mission == null)
            return;

        Hunt_Info panel = obj.GetComponent<Hunt_Info>();
        if (panel == null)
            return;

        GrMissionReward reward = mission.getMissionReward();
        if (reward != null)
        {
            panel.setBucks((int)reward.GoldReward);
            panel.setCoins((int)reward.CashReward);
            panel.setExp((int)reward.XPReward);
            panel.setEnergyCost((int)reward.EnergyRequired);
        }
        panel.setTime((int)mission.getMissionTime());
        panel.setDesc(mission.getMissionObjective());

        // hunt_requires = 0, hunt_suggested = 1, blank = 2
        string required = string.Empty;
        int requiredColor = 2;
        string equipReq = mission.ruleProperties.equipmentRequirement;
        // The equipment line appears only when the requirement names an item the store knows;
        // otherwise the text stays empty with colour 2.
        if (!string.IsNullOrEmpty(equipReq) && GrSingleton<GrMissionTableReader>.exists())
        {
            GrEquipReq req = GrSingleton<GrMissionTableReader>.instance.getMissionDataManager().getEquipReq(equipReq);
            StoreItem item = (req != null) ? Main.instance.purchaseManager.storeItemManager.getItemById(req.equipment) : null;
            if (item != null)
            {
                // A requirement of type Requirement gives colour 0 and the "core:hunt_requires"
                // text followed by the item's display name; any other type gives colour 1 and the
                // suggested text.
                requiredColor = (req.type == GrEquipReq.Type.Requirement) ? 0 : 1;
                required = GrUtils.getLocalizedString(requiredColor == 0 ? "core:hunt_requires" : "core:hunt_suggested") + item.displayName;
            }
        }
        panel.setRequired(required, requiredColor);

        // Only the first target animal's icon is used, even when the mission lists several.
        List<GrMissionTarget> targets = mission.getTargetAnimals();
        if (targets != null && targets.Count > 0 && panel.huntIcon != null)
        {
            GrAnimalData animalData = GrSingleton<GrAnimalFactory>.instance.getAnimalData(targets[0].name);
            if (animalData != null)
            {
                GuiStoreUtils.setTextureOnGameObject(animalData.targetIconPath, panel.huntIcon.gameObject);
            }
        }

        // With canShowLocked false, a locked mission is shown as unlocked; the lock text fills in
        // the rule set's minimum player level.
        bool locked = canShowLocked && mission.isLocked();
        panel.setLocked(locked);
        if (locked)
        {
            panel.setLockText(string.Format(GrUtils.getLocalizedString("core:hunt_unlock_level"), mission.ruleProperties.ruleSet.minPlayerLevel));
        }
        panel.setComplete(mission.isCompleted(), mission.isReplayable());
        panel.setActive(true);
    }
}
