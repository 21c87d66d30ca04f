/// <summary>
/// Fills a rare hunt row's RareHunt_Info panel from its mission. The row is filled only while its
/// container is visible and both the object and the mission are set. refresh writes the reward
/// figures, time and objective. It then builds a requirement line from the mission's equipment
/// requirement, with a special case for stampede missions, and blanks that line when nothing was
/// set. Last it writes the timer, description and the icon of the first target animal.
/// </summary>
internal class RareHuntListItem:HuntListItem
{
    public RareHuntListItem( UIStoreListItemContainer obj, GrMission mis):base(obj,mis)
	{
	}

    public RareHuntListItem( UnityEngine.GameObject obj, GrMission mis):base(obj,mis)
    {
    }

    public override void refresh()
	{
		base.refresh();
		// base.refresh runs before the visibility check, so base work happens even for hidden
		// rows.
		if( !shouldRefresh() )
			return;

		if(obj == null || mission == null )
			return;

        RareHunt_Info panel = obj.GetComponent<RareHunt_Info>();
		if( panel == null )
			return;

        GrMissionReward reward = mission.getMissionReward();
        // Only set reward values if valid
        if (reward != null)
        {
            // Reward amounts are cast to int for display, and all four are left untouched when the
            // mission has no reward.
            panel.setBucks((int)reward.GoldReward);
            panel.setCoins((int)reward.CashReward);
            panel.setExp((int)reward.XPReward);
            panel.setEnergyCost((int)reward.EnergyRequired);
        }

        panel.setTime((int)mission.getMissionTime());
		
		string text = string.Empty;
		
		text += mission.getMissionObjective();
		
		bool reqDesc = false;
		StoreItemManager manager = Main.instance.purchaseManager.storeItemManager;
		// The requirement line is built only when the store item manager, player profile and
		// inventory manager all exist. Otherwise reqDesc stays false and the line is blanked
		// below.
		if( manager != null && Main.instance.playerProfile != null && Main.instance.playerProfile.inventoryManager != null ) {
			string equipReq = mission.ruleProperties.equipmentRequirement;
			if( !string.IsNullOrEmpty(equipReq) ) {
				if( GrSingleton<GrMissionTableReader>.exists() ) {
					// Looks up the named requirement in the mission table data. An unknown name
					// trips the assert message.
					GrEquipReq req = GrSingleton<GrMissionTableReader>.instance.getMissionDataManager().getEquipReq(equipReq);
					GrDebug.assert(req != null, string.Format("Invalid requirement '{0}'.", equipReq));

					StoreItem item = manager.getItemById(req.equipment);
					if( item != null ) {
                        // Requirement type gives visibility 0 and the localized "requires" label.
                        // Any other type gives visibility 1 and "suggested".
                        int visibilityType = 0;
						string equipString = string.Empty;

                        // hunt_requires = 0, hunt_suggested = 1
                        if ( req.type == GrEquipReq.Type.Requirement ) {
							visibilityType = 0;
							equipString += GrUtils.getLocalizedString("core:hunt_requires");
							} 
						else {
							visibilityType = 1;
							equipString += GrUtils.getLocalizedString("core:hunt_suggested");
							}

						if( item.parent != null ) {
							// When the item has a parent, the text becomes label + parent name +
							// localized "with" + item name, for example "requires" label, "Rifle",
							// "with", "Scope".
							StoreItem equipParent = manager.getItemById(item.parent.fullId);
							if( equipParent != null ) {
								equipString += equipParent.displayName + GrUtils.getLocalizedString("core:hunt_with");
							}
						}
						equipString += item.displayName;
						panel.setRequired( equipString, visibilityType );
						reqDesc = true;
					}
				}
			}
			else if( mission.missionType == GrMissionManager.eMissionType.Stampede) {			
				GrGameCenter gGC = GrSingleton<GrGameCenter>.instance;
				string username = gGC.user;
				string stampedeString= string.Empty;

                panel.setRequired( stampedeString , 2 );
                
				reqDesc = true; // so it isnt overriden below
			}
		}
		// Covers every path that set nothing, including an unknown store item or a missing mission
		// table reader.
		if( !reqDesc ) {
			panel.setRequired(string.Empty,2); // This value puts a blank at the spot 
		}

		panel.setTimerText(mMission.getRemainingTime(false));
		
		panel.setActive(true);
		panel.setDesc(text);

        System.Collections.Generic.List<GrMissionTarget> targets = mMission.getTargetAnimals();
        if (targets.Count > 0)
        {
            // Only the first target animal's icon is shown. An empty target list leaves the icon
            // as it was.
            GrAnimalData animalData = GrSingleton<GrAnimalFactory>.instance.getAnimalData(targets[0].name);
            if (animalData != null)
            {
                GuiStoreUtils.setTextureOnGameObject(animalData.targetIconPath, panel.huntIcon.gameObject);
            }
        }
	}
}
