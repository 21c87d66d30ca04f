/*
 * Holds the challenge group definitions read from an XML text asset. GrChallengeGroupManager looks
 * groups up by index, uses their count as the end of the sequence, and checks saved group names
 * against them. Each kept child of challenges becomes one entry, in document order, which fixes
 * each group's index.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

public class GrChallengeGroupXMLReader : GrSingleton<GrChallengeGroupXMLReader>
{
    private List<GrChallengeGroupData> mChallengeGroupsDataList;

    public GrChallengeGroupXMLReader()
        : base()
    {
        mChallengeGroupsDataList = new List<GrChallengeGroupData>();

    }

    /// <summary>
    /// Each call appends to the list. A group lacking groupName or trophyName is skipped and takes
    /// no index; an unparsable target_count becomes 0, a reward without quantity gets 1, and a
    /// reward whose type is not recognized is dropped.
    /// </summary>
    public void onDataLoaded(System.Object data, string assetPath) 
    {
		UnityEngine.TextAsset lChallengeGroupXML = data as UnityEngine.TextAsset;
        GrXmlReader aXml = new GrXmlReader(lChallengeGroupXML, assetPath);
        XmlDocument aDoc = aXml.getDoc();
        XmlNode root = aDoc["xml"];
		if (root.HasChildNodes)
		{
			for (XmlNode lChild = (root["challenges"].FirstChild); 
				 lChild != null; lChild = lChild.NextSibling)
			{
				string lChallengeGroupName = string.Empty;
				string lTrophyName = string.Empty;
				int lTargetCount = 0;
				List<GrChallengeGroupData.Reward> lRewards = new List<GrChallengeGroupData.Reward>();

				for (XmlNode lLeaf = lChild.FirstChild;
					lLeaf != null; lLeaf = lLeaf.NextSibling)
				{
					if(lLeaf.Name == "groupName")
					{
						lChallengeGroupName = lLeaf.InnerXml;
					}
					else if(lLeaf.Name == "trophyName")
					{
						lTrophyName = lLeaf.InnerXml;
					}
                    else if (lLeaf.Name == "target_count")
                    {
                        int.TryParse(lLeaf.InnerXml, out lTargetCount);
                    }
                    else if (lLeaf.Name == "reward")
                    {
                        GrChallengeGroupData.Reward.Type lType;
                        int lQuantity = GrXml.getInt(lLeaf, "quantity", 1);
                        if (GrUtils.stringToEnum<GrChallengeGroupData.Reward.Type>(lLeaf["type"].InnerXml, out lType))
                        {
                            lRewards.Add(new GrChallengeGroupData.Reward(lType, lQuantity));
                        }
                    }
				}

				if(lChallengeGroupName == string.Empty || lTrophyName == string.Empty)
				{
					continue;
				}

				GrChallengeGroupData lChallengeGroupData = 
							new GrChallengeGroupData(lChild, 
										 lChallengeGroupName, 
										 lTrophyName,
                                         lRewards,
										 lTargetCount);
				mChallengeGroupsDataList.Add(lChallengeGroupData);
			}
		}
	}

	/// <summary>
	/// id must be between 0 and TotalChallengeGroups minus 1; the List indexer throws for anything
	/// else.
	/// </summary>
	public GrChallengeGroupData getChallengeGroupData(int id)
	{
		return mChallengeGroupsDataList[id];
	}

    public int TotalChallengeGroups
    {
        get { return mChallengeGroupsDataList.Count; }
    }

    // Check if the  saved challenge is valid from XML Schema
    public bool getValidityOfChallenge(string name)
    {
        bool isValid = false;
        for (int i = 0; i < mChallengeGroupsDataList.Count; i++)
        {
            if (mChallengeGroupsDataList[i].GroupName == name)
            {
                isValid = true;
            }
        }
        return isValid;
    }
}
