using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class LevelReward
{
    public int mLevel;
    public int mReward;
}
public class GrLevelUpReward : GrSingleton<GrLevelUpReward>
{
    List<LevelReward> mRewardList;

    public GrLevelUpReward()
    {
        mRewardList = new List<LevelReward>();
    }

    /// <summary>
    /// Every child of &lt;xml&gt; needs integer player_level and hard_currency values, or int.Parse
    /// throws. The list is sorted by level after loading.
    /// </summary>
    public void onDataLoaded(System.Object assetData, string assetPath)
    {
        TextAsset textAsset = assetData as TextAsset;
        GrXmlReader reader = new GrXmlReader(textAsset, assetPath);
        XmlDocument doc = reader.getDoc();
        XmlNode xmlNode = doc["xml"];

        if(xmlNode.HasChildNodes)
        {
             for (XmlNode levelSet = xmlNode.FirstChild; levelSet != null; levelSet = levelSet.NextSibling)
            {
                int playerLevel = int.Parse(levelSet["player_level"].InnerXml);
                int hardCurrency = int.Parse(levelSet["hard_currency"].InnerXml);
                LevelReward level = new LevelReward();
                level.mLevel = playerLevel;
                level.mReward = hardCurrency;
                mRewardList.Add(level);
            }
        }

        // Sort the level based on the level value so that we can get the reward in right sequence.
        mRewardList.Sort(delegate(LevelReward a, LevelReward b)
        {
            return a.mLevel.CompareTo(b.mLevel);
        });
    }

    public int getHardCurrencyReward()
    {
        // The reward is looked up for the previous level, so reaching level 5 uses the entry for
        // level 4.
        int levelUpValue = (int)(Main.instance.playerProfile.xpManager.currentLevel) - 1 ;

        // See if all list item has a match so that we can return it.
        for( int i = 0; i < mRewardList.Count; i++)
        {
            if( mRewardList[i].mLevel == levelUpValue)
            {
                return mRewardList[i].mReward;
            }
        }

        // Since we didnt find a proper match, find the closet match and return that.
        int min = 999999;
        int currentIndex = -1;
        
        for( int i = 0; i < mRewardList.Count; i++)
        {
            if( Mathf.Abs((int)(mRewardList[i].mLevel - levelUpValue) ) < min )
            {
                currentIndex = i;
                min = Mathf.Abs((int)(mRewardList[i].mLevel - levelUpValue));
            }
        }

        return mRewardList[currentIndex].mReward;

    }
}
