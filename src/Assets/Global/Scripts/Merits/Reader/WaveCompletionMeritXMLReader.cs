/*
 * Loads wave-completion merit definitions from an XML asset into a dictionary keyed by name and
 * hands out copies of them. onDataLoaded expects an xml root with a merit_set element whose
 * children each have a name, an optional desc and a target element with a targetCount. getMerit
 * builds a new merit from the stored definition, so callers can change its progress without
 * altering the definition.
 */
using System.Collections.Generic;
using System.Xml;

public class GrWaveCompletionMeritXMLReader : GrSingleton<GrWaveCompletionMeritXMLReader>
{
	private Dictionary< string, GrWaveCompletionMerit >	mMeritDict;
	
    public GrWaveCompletionMeritXMLReader()
    {
        mMeritDict = new Dictionary< string, GrWaveCompletionMerit >();
    }

    public void onDataLoaded(object data, string assetPath)
    {
        var textAsset = data as UnityEngine.TextAsset;
        var reader = new GrXmlReader(textAsset, assetPath);
        var doc = reader.getDoc();
        var root = doc["xml"];
        if (root.HasChildNodes)
        {
            for (XmlNode set = root["merit_set"].FirstChild; null != set; set = set.NextSibling)
            {
                string name = set["name"].InnerXml;
                // Duplicate names are logged and skipped, so the first definition is kept.
                if (mMeritDict.ContainsKey(name))
                {
                    GrDebug.error("DUPLICATE Wave CompletionMerit: " + name);
                    continue;
                }

                var merit = new GrWaveCompletionMerit(false);
                merit.MeritName = name;
                XmlNode descNode = set["desc"];
                // A missing desc element gives an empty description tag.
                merit.DescriptionLocTag = descNode != null ? descNode.InnerXml : string.Empty;

                //Get other desc
                merit.OnFinishDesc = GrXml.getString(set, "desc_on_finish", string.Empty);

                XmlNode target = set["target"];
                int waveCount;
                // A non-numeric count gives a target of 0 waves.
                int.TryParse(target["targetCount"].InnerXml, out waveCount);
                merit.TargetWaveCount = waveCount;

                // mission_name defaults to "Any", which getValidTarget treats as matching every
                // mission.
                merit.TargetLevelName = GrXml.getString(target, "mission_name", "Any");
                merit.unlockedLevelName = GrXml.getString(target, "unlock_level_name", string.Empty);
                mMeritDict.Add(name, merit);
            }
        }
    }
	
	public GrWaveCompletionMerit getMerit(string name)
	{
		// Returns a fresh copy with MeritModified cleared, or null for an unknown name.
		GrWaveCompletionMerit meritData = new GrWaveCompletionMerit(false);
		if(mMeritDict != null && mMeritDict.ContainsKey( name ))
		{
			meritData.MeritFinished		= mMeritDict[name].MeritFinished;
			meritData.MeritName			= mMeritDict[name].MeritName;
			meritData.DescriptionLocTag	= mMeritDict[name].DescriptionLocTag;
			meritData.TargetWaveCount	= mMeritDict[name].TargetWaveCount;
			meritData.CurrentWaveCount	= mMeritDict[name].CurrentWaveCount;
			meritData.NotificationAdded	= mMeritDict[name].NotificationAdded;
			meritData.TargetLevelName	= mMeritDict[name].TargetLevelName;
			meritData.OnFinishDesc		= mMeritDict[name].OnFinishDesc;
			meritData.unlockedLevelName = mMeritDict[name].unlockedLevelName;
			meritData.MeritModified 	= false;
			meritData.iconPath = mMeritDict[name].iconPath;
			return meritData;
		}
		return null;
	}
}
