/*
 * Builds the master list of merit definitions from an XML asset. onDataLoaded walks each merit_set
 * entry and, for every level, takes the merit object that type's own reader returns, stamps it
 * with the level's finalMerit flag, achievement type and icon path, and stores it by name.
 * getListOfTargetMerits hands out a snapshot of the stored merits, while getMerit returns a new
 * GrMerits holding copies of selected fields.
 */
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

public class GrMeritsXMLReader : GrSingleton< GrMeritsXMLReader >
{
	/// <summary>
	/// Keyed by merit name; the first definition of a name wins and later duplicates are logged and
	/// skipped.
	/// </summary>
	private Dictionary< string, GrMerits > 		mMeritDict;
	
	public GrMeritsXMLReader()
	{
		mMeritDict = new Dictionary<string, GrMerits>();
	}

	public void onDataLoaded(System.Object data, string assetPath)
	{
		TextAsset xmlAsset = data as TextAsset;
		
		GrXmlReader		xmlReader		= new GrXmlReader(xmlAsset, assetPath);
		XmlDocument		doc				= xmlReader.getDoc();
		XmlNode 		xml				= doc["xml"];
		
		if ( xml.HasChildNodes )
		{
			// Each child of merit_set is one merit chain whose Type child picks the typed reader.
			// A level whose name that reader does not return is skipped with a warning, so the
			// typed readers need their data before this runs.
			for ( XmlNode	node = xml["merit_set"].FirstChild; node != null; node = node.NextSibling )
			{
				// A chain whose type is None stores none of its levels, since no branch below
				// handles None.
				GrMeritsManager.MeritType Type = GrMeritsManager.MeritType.None;
				GrUtils.stringToEnum< GrMeritsManager.MeritType >(node["Type"].InnerXml, out Type);
				
				// Starts at the chain's first levels element and visits it and every following
				// sibling, so each of those is read as one level and needs name, finalMerit,
				// achievement_type and icon_path children.
				for ( XmlNode level = node["levels"]; level != null; level = level.NextSibling )
				{
					string name = level["name"].InnerXml;
						
					if(mMeritDict.ContainsKey(name))
					{
						Debug.LogError("DUPLICATE Merit: "+name);
					}
					else
					{
						bool finalMerit;
						
						// If the text is not a valid boolean, TryParse leaves finalMerit false.
						bool result = bool.TryParse(level["finalMerit"].InnerXml, out finalMerit);
						
 						string rankName = level["achievement_type"].InnerXml;
						
						Achievements.eType eRankType = Achievements.eType.Invalid;

						// An unknown achievement name is logged, but the level is still stored
						// with whatever value stringToEnum produced.
						if(!GrUtils.stringToEnum<Achievements.eType>(rankName, out eRankType))
						{
							GrDebug.error(string.Format("Achievement: {0} Unknown Achievement type '{1}'.", name, rankName));
						}
						
 						string icon_path = level["icon_path"].InnerXml;
			
						if (Type == GrMeritsManager.MeritType.Tutorial)
						{
							GrTutorialCompletionMerit tutorial = GrTutorialCompletionMeritXMLReader.instance.getMerit(name); 
							if (tutorial != null)
							{
								tutorial.FinalMerit = finalMerit;
								
								tutorial.AchievementType = eRankType;
								tutorial.iconPath = icon_path;
								
								mMeritDict.Add(name, tutorial);
							}
							else 
							{
								Debug.LogWarning(name + "Does not exist in KillCountMerit.xml");
							}
						} 
					
						if (Type == GrMeritsManager.MeritType.KillCount)
						{
							GrKillCountMerits meritDefinition = GrKillCountMeritXMLReader.instance.getMerit(name); 
							if (meritDefinition != null)
							{
								meritDefinition.FinalMerit = finalMerit; 	
								
								meritDefinition.AchievementType = eRankType;
								meritDefinition.iconPath = icon_path;

								mMeritDict.Add(name, meritDefinition);
							}
							else 
							{
								Debug.LogWarning(name + "Does not exist in KillCountMerit.xml");
							}
						} 
						
						if (Type == GrMeritsManager.MeritType.MissionCompletion)
						{
							GrMissionCompletionMerits meritDefinition = GrMissionCompletionXMLReader.instance.getMerit(name); 
							if (meritDefinition != null)
							{
								meritDefinition.FinalMerit = finalMerit; 	
								
								meritDefinition.AchievementType = eRankType;
								meritDefinition.iconPath = icon_path;

								mMeritDict.Add(name, meritDefinition);
							}
							else 
							{
								Debug.LogWarning(name + "Does not exist in MissionCompletionMerit.xml");
							}
						}
						
						if (Type == GrMeritsManager.MeritType.PlayerLevel)
						{
							GrPlayerLevelMerit meritDefinition = GrPlayerLevelMeritXMLReader.instance.getMerit(name);
							if (meritDefinition != null)
							{
								meritDefinition.FinalMerit = finalMerit; 	
								
								meritDefinition.AchievementType = eRankType;
								meritDefinition.iconPath = icon_path;
					
 								mMeritDict.Add(name, meritDefinition);
							}
							else 
							{
								Debug.LogWarning(name + "Doesnot exist in PlayerLevelMerit.xml");
							}
						}
						
						if (Type == GrMeritsManager.MeritType.WeaponPurchase)
						{
							GrPurchaseCategoryMerit meritDefinition = GrPurchaseCategoryXMLReader.instance.getMerit(name);
							if (meritDefinition != null)
							{
								meritDefinition.FinalMerit = finalMerit; 	
								
								meritDefinition.AchievementType = eRankType;
								meritDefinition.iconPath = icon_path;
					
 								mMeritDict.Add(name, meritDefinition);
							}
							else 
							{
								Debug.LogWarning(name + "Doesnot exist in PurchaseCategoryMerit.xml");
							}
						}
						
						if (Type == GrMeritsManager.MeritType.PickUp)
						{
							GrPickUpMerits meritDefinition = GrPickUpMeritsXMLReader.instance.getMerit(name);
							if (meritDefinition != null)
							{
								meritDefinition.FinalMerit = finalMerit; 	
								
								meritDefinition.AchievementType = eRankType;
								meritDefinition.iconPath = icon_path;
					
 								mMeritDict.Add(name, meritDefinition);
							}
							else 
							{
								Debug.LogWarning(name + "Doesnot exist in PickUp.xml");
							}
						}
						
						if (Type == GrMeritsManager.MeritType.Consumable)
						{
							GrConsumableMerits meritDefinition = GrConsumableMeritXMLReader.instance.getMerit(name);
							if (meritDefinition != null)
							{
								meritDefinition.FinalMerit = finalMerit; 	
								
								meritDefinition.AchievementType = eRankType;
								meritDefinition.iconPath = icon_path;
					
 								mMeritDict.Add(name, meritDefinition);
							}
							else 
							{
								Debug.LogWarning(name + "Doesnot exist in Consumable.xml");
							}
						}
						
						
						if (Type == GrMeritsManager.MeritType.WaveCompletion)
						{
							GrWaveCompletionMerit meritDefinition = GrWaveCompletionMeritXMLReader.instance.getMerit(name);
							if (meritDefinition != null)
							{
								meritDefinition.FinalMerit = finalMerit; 	
								
								meritDefinition.AchievementType = eRankType;
								meritDefinition.iconPath = icon_path;
					
 								mMeritDict.Add(name, meritDefinition);
							}
							else 
							{
								Debug.LogWarning(name + "Doesnot exist in WaveCompeltion.xml");
							}
						}
					}
				}	
			}	
		}
	}
	
	public List< GrMerits > getListOfTargetMerits()
	{
		// Copies the values into a new list, so callers may change the list without touching the
		// dictionary; the merit objects themselves are the same references.
		return new List< GrMerits > (mMeritDict.Values);	
	}
	
	public GrMerits getMerit(string name)
	{
		if (mMeritDict != null)
		{
			// A fresh object per call: MeritName and iconPath are not copied and stay empty, and
			// writes to the result, such as setting MeritFinished, leave the stored definition
			// unchanged.
			GrMerits newMeritDef = new GrMerits(false);
			if (mMeritDict.ContainsKey(name))
			{
				newMeritDef.AchievementType = mMeritDict[name].AchievementType;
				newMeritDef.FinalMerit = mMeritDict[name].FinalMerit;
				// This goes through the MeritFinished setter, which logs when the value is true;
				// CurrentMerit is false on the new object, so no completion event is sent.
				newMeritDef.MeritFinished = mMeritDict[name].MeritFinished;
				newMeritDef.MeritType = mMeritDict[name].MeritType;
				newMeritDef.PercentageOfCompletion = mMeritDict[name].PercentageOfCompletion;
				newMeritDef.DescriptionLocTag = mMeritDict[name].DescriptionLocTag;
  				return newMeritDef;
			}
		}
		
		// Returned for names not in the dictionary; loadFromBuffer treats null as having no master
		// definition and skips restoring saved state.
		return null;
	}
}
