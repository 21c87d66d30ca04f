/*
 * Loads kill-count merit templates from XML into a name-keyed dictionary and hands out fresh
 * copies of them on request. onDataLoaded is the asset loader callback: it reads each child of
 * xml/merit_set, fills a GrKillCountMerits from its name and target elements, and stores it under
 * the merit name. getMerit then builds a new GrKillCountMerits from a stored template, copying its
 * settings and arrays with kill counts set to zero. Each caller therefore gets its own progress
 * state while the templates stay unchanged.
 */
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

public class GrKillCountMeritXMLReader : GrSingleton<GrKillCountMeritXMLReader>
{
    /// <summary>
    /// Templates keyed by the exact merit name text, so lookups are case-sensitive. The dictionary
    /// is created in the constructor and only added to by onDataLoaded.
    /// </summary>
    Dictionary<string, GrKillCountMerits> mMeritDict = null;

    public GrKillCountMeritXMLReader()
    {
        mMeritDict = new Dictionary<string, GrKillCountMerits>();
    }

    public void onDataLoaded(object assetData, string assetPath)
    {
        TextAsset textAsset = assetData as TextAsset;
        GrXmlReader reader = new GrXmlReader(textAsset, assetPath);
        XmlDocument doc = reader.getDoc();
        XmlNode xmlNode = doc["xml"];
        // Every child of merit_set is read as one merit. The name and target children are read
        // without null checks, as are the target children final_state, anyKill, animal, count,
        // precision, weapon_type and weapon_name. The remaining target children are optional.
        if (xmlNode.HasChildNodes)
        {
            for (XmlNode levelSet = xmlNode["merit_set"].FirstChild; levelSet != null; levelSet = levelSet.NextSibling)
            {
                string meritName = levelSet["name"].InnerXml;

                // The first definition of a name wins; later duplicates are logged and skipped.
                if (mMeritDict.ContainsKey(meritName))
                {
                    Debug.LogError("DUPLICATE KillCountMerit: " + meritName);
                    continue;
                }
                GrKillCountMerits killCount = new GrKillCountMerits(false);
                killCount.MeritName = meritName;
                // The localization key is derived from the name, so the name deer_hunter gives
                // ach:deer_hunter_desc.
                killCount.DescriptionLocTag = "ach:" + meritName + "_desc";

                XmlNode target = levelSet["target"];
                string finalState = target["final_state"].InnerXml;
                killCount.FinalState = finalState;
                bool temp;
                // Unparseable text leaves temp false, so anyKill falls back to false.
                bool.TryParse(target["anyKill"].InnerXml, out temp);
                killCount.AnyKill = temp;
             
                // Animals and counts are paired by position. With animal deer,boar and count 3,
                // deer needs 3 kills, and boar falls back to 1 because there is no second count. A
                // count that fails to parse becomes 0.
                string[] animalName = target["animal"].InnerXml.Split(new char[] { ',' });
                string[] targetCount = target["count"].InnerXml.Split(new char[] { ',' });
                
                List<TargetCountDetail> targetCountList = new List<TargetCountDetail>();
                   
                for( int i = 0; i < animalName.Length; i++)
                {
                    TargetCountDetail tDetail = new TargetCountDetail();
                    tDetail.animalName = animalName[i];
                    tDetail.currentCount = 0;
                    if (i <= (targetCount.Length - 1))
                    {
                        uint count;
                        uint.TryParse(targetCount[i], out count);
                        tDetail.targetCount = count;
                    }
                    else
                        tDetail.targetCount = 1;
                    targetCountList.Add(tDetail);
                }

                killCount.TargetDetail = targetCountList.ToArray();
                // Optional. A zero or unparseable value is raised to 1, so the one-shot
                // requirement is never below one kill.
                if( target["killIn_OneShot"] != null)
                {
                    uint oneShotKill;
                    uint.TryParse(target["killIn_OneShot"].InnerXml, out oneShotKill);
                    if (oneShotKill < 1)
                        oneShotKill = 1;
                    killCount.TotalKillInOneShot = oneShotKill;
                }
                GrMissionManager.ePrecision precision;
                GrUtils.stringToEnum<GrMissionManager.ePrecision>(target["precision"].InnerXml, out precision);
                killCount.Precision = precision;

                List<GrGunData.eGunType> gunTypeList = new List<GrGunData.eGunType>();
                // Types and names are parallel comma lists read by gunExists; a None type entry
                // there matches any gun. An empty weapon_name still yields one empty-string entry,
                // because Split always returns at least one element.
                string[] gunType = target["weapon_type"].InnerXml.Split(new char[] { ',' });
                for (int i = 0; i < gunType.Length; i++)
                {
                    GrGunData.eGunType type = GrGunData.eGunType.None;
                    GrUtils.stringToEnum<GrGunData.eGunType>(gunType[i], out type);
                    gunTypeList.Add(type);
                }
                killCount.GunObjectType = gunTypeList.ToArray();

                List<string> gunNameList = new List<string>();
                string[] gunName = target["weapon_name"].InnerXml.Split(new char[] { ',' });
                for (int i = 0; i < gunName.Length; i++)
                {
                    gunNameList.Add(gunName[i]);
                }
                killCount.GunObjectName = gunNameList.ToArray();

                // Without a rendermode child, the merit requires the Normal render state.
                GrInGameShaderManager.eRenderState renderMode = GrInGameShaderManager.eRenderState.Normal;
                if (target["rendermode"] != null)
                {
                    string renderModeString = target["rendermode"].InnerXml;
                    GrUtils.stringToEnum<GrInGameShaderManager.eRenderState>(renderModeString, out renderMode);
                }
                killCount.RenderMode = renderMode;

                // An absent missionCount keeps 100000. If the child exists but fails to parse,
                // int.TryParse sets targetMission to 0.
                int targetMission = 100000; // default total mission number
                if (target["missionCount"] != null)
                {
                    int.TryParse(target["missionCount"].InnerXml, out targetMission);
                }
                killCount.TargetMission = targetMission;

                // The zoom mode stays a string; validZoomMode recognises any, zoom and normal.
                string zoomNode = "Any";
                if(target["zoom_mode"] != null)
                {
                    zoomNode = target["zoom_mode"].InnerXml;
                }
                killCount.ZoomMode = zoomNode;
                bool scopeUpgradeMode = false;
                if (target["scope_upgraded"] != null)
                {
                    bool.TryParse(target["scope_upgraded"].InnerXml, out scopeUpgradeMode);
                }
                killCount.ScopeUpgrade = scopeUpgradeMode;

                if(target["avatar_slot"] != null)
                {
                    killCount.AvatarSlotName = target["avatar_slot"].InnerXml;
                }

                if(target["avatar_item"] != null)
                {
                    killCount.AvatarItemName = target["avatar_item"].InnerXml;
                }

                // An empty finish means validGunFinish accepts any weapon finish.
                string gunUpgrade = string.Empty;
                if( target["finish"] != null)
                {
                    gunUpgrade = target["finish"].InnerXml;
                }
                killCount.GunUpgradeFinish = gunUpgrade;

                // animal_state is uppercased before enum conversion, so dead and DEAD read the
                // same. Without it the state is IDLE, replacing the NONE the constructor sets, so
                // getValidAnimalState then requires the animal's previous state to be IDLE.
                GrAnimal.eState animalState = GrAnimal.eState.IDLE;
                if( target["animal_state"] != null)
                {
                    GrUtils.stringToEnum<GrAnimal.eState>(target["animal_state"].InnerXml.ToUpper(), out animalState);
                }
                killCount.AnimalState = animalState;

                // Add cannot hit a duplicate key here because duplicates were skipped above.
                mMeritDict.Add(meritName, killCount);
            }
        }
    }

    /// <summary>
    /// Returns null when the name is unknown. Otherwise every field is copied from the template
    /// into a new merit whose MeritType is KillCount and MeritModified is false. The three arrays
    /// are rebuilt element by element, so changes to the copy's counts or lists do not reach the
    /// template.
    /// </summary>
    public GrKillCountMerits getMerit(string name)
    {
        GrKillCountMerits merit = new GrKillCountMerits(false);
        if (mMeritDict != null)
        {
            
            if (mMeritDict.ContainsKey(name))
            {
                merit.AnyKill = mMeritDict[name].AnyKill;
                merit.MeritType = GrMeritsManager.MeritType.KillCount;
                merit.MeritName = mMeritDict[name].MeritName;
                merit.DescriptionLocTag = mMeritDict[name].DescriptionLocTag;
                merit.MeritFinished = mMeritDict[name].MeritFinished;
                merit.Precision = mMeritDict[name].Precision;
                merit.TargetMission = mMeritDict[name].TargetMission;
                merit.MeritModified = false;
                merit.iconPath = mMeritDict[name].iconPath;
                merit.GunUpgradeFinish = mMeritDict[name].GunUpgradeFinish;
                merit.AvatarItemName = mMeritDict[name].AvatarItemName;
                merit.AvatarSlotName = mMeritDict[name].AvatarSlotName;
                merit.TotalMission = mMeritDict[name].TotalMission;
                merit.RenderMode = mMeritDict[name].RenderMode;
                merit.AnimalState = mMeritDict[name].AnimalState;
                merit.ScopeUpgrade = mMeritDict[name].ScopeUpgrade;
                merit.ZoomMode = mMeritDict[name].ZoomMode;
                merit.FinalState = mMeritDict[name].FinalState;
                merit.NotificationAdded = mMeritDict[name].NotificationAdded;
                merit.TotalKillInOneShot = mMeritDict[name].TotalKillInOneShot;
                List<TargetCountDetail> targetCountList = new List<TargetCountDetail>();
                // Target entries are new objects that keep the animal names and target counts but
                // start with currentCount 0.
                for( int i = 0; i < mMeritDict[ name ].TargetDetail.Length; i++)
                {
                    TargetCountDetail targetCountDetail = new TargetCountDetail();
                    targetCountDetail.animalName = mMeritDict[name].TargetDetail[i].animalName;
                    targetCountDetail.targetCount = mMeritDict[name].TargetDetail[i].targetCount;
                    targetCountDetail.currentCount = 0;
                    targetCountList.Add(targetCountDetail);
                }
                merit.TargetDetail = targetCountList.ToArray();

                List<GrGunData.eGunType> gunTypeList = new List<GrGunData.eGunType>();
                for (int i = 0; i < mMeritDict[name].GunObjectType.Length; i++)
                {
                    gunTypeList.Add( mMeritDict[name].GunObjectType[i]);
                }
                merit.GunObjectType = gunTypeList.ToArray();

                List<string> gunNameList = new List<string>();
                for (int i = 0; i < mMeritDict[name].GunObjectName.Length; i++)
                {
                    gunNameList.Add(mMeritDict[name].GunObjectName[i]);
                }
                merit.GunObjectName = gunNameList.ToArray();
                
                return merit;
            }
        }
        return null;
    }
    
}
