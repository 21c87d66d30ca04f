/*
 * Loads trophy definitions and the player's trophy progress, and maps that progress to stage
 * assets. loadFromXml first rebuilds the progress instances from the profile's "trophies" element,
 * then asynchronously loads the trophy asset list. The load callback rebuilds the definitions and
 * adds an empty instance for any trophy without saved progress. Until that callback runs there are
 * no definitions, so findTrophy returns null and file names come back empty. updateTrophy
 * recomputes a status from finished challenges, getTrophyFileName and instantiateTrophy turn a
 * status into a prefab path and an object, and createXmlNode writes every instance back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class TrophyData
{
    /// <summary>
    /// Definitions keyed by name. mTrophyList holds the same objects in asset-list order.
    /// </summary>
    private Dictionary<string, Trophy> mTrophies;
    private List<Trophy> mTrophyList;
    
    /// <summary>
    /// Player progress keyed by trophy name, filled from the save or created in parseTrophy.
    /// </summary>
    private Dictionary<string, TrophyInstance> mTrophyInstances;

    public TrophyData()
    {
        mTrophies = new Dictionary<string, Trophy>();
        mTrophyList = new List<Trophy>();
        
        mTrophyInstances = new Dictionary<string, TrophyInstance>();
    }

    public void updateTrophy(GrChallengeGroup challengeGroup)
    {
        if (challengeGroup == null || string.IsNullOrEmpty(challengeGroup.TrophyName))
        {
            return;
        }

        Trophy trophy = findTrophy(challengeGroup.TrophyName);
        if (trophy != null)
        {
            // parseTrophy creates an instance for each defined trophy.
            TrophyInstance data = findTrophyInstance(challengeGroup.TrophyName);
            
            // Recalculate the stage of the challenge group
            data.setStatus(0);
            foreach (GrMerits merit in challengeGroup.Challenges)
            {
                if (merit.MeritFinished)
                {
                    // Status counts finished challenges, capped at the stage count. For example,
                    // with 3 stages and 4 finished challenges the status goes 1, 2, 3, 3.
                    uint status = (uint)System.Math.Min(data.status + 1, trophy.stageCount);

                    data.setStatus(status);

                    if (challengeGroup.ChallengeGroupCompleted)
                    {
                        // This runs once per finished challenge while the group is complete, but
                        // only the first call stamps a time.
                        data.markFinished();
                    }
                }
            }
        }
    }

    public TrophyInstance findTrophyInstance(string name)
    {
        TrophyInstance trophy;
        if (!mTrophyInstances.TryGetValue(name, out trophy))
        {
            return null;
        }

        return trophy;
    }

    public uint getTrophyStatus(string name)
    {
        TrophyInstance trophy = findTrophyInstance(name);
        if (trophy == null)
        {
            return 0;
        }

        return trophy.status;
    }

    public string getTrophyFinishedTime(string trophyBaseName)
    {
        TrophyInstance trophyData = findTrophyInstance(trophyBaseName);
        if (trophyData == null)
        {
            return string.Empty;
        }

        return trophyData.finishedTime;
    }

    public void setTrophyFinishedTime(string trophyBaseName)
    {
        TrophyInstance trophyData = findTrophyInstance(trophyBaseName);
        if (trophyData == null)
        {
            return;
        }

        trophyData.markFinished();
    }

    public string getTrophyFileName(string trophyBaseName)
    {
        return getTrophyFileName(trophyBaseName, getTrophyStatus(trophyBaseName));
    }

    public string getTrophyFileName(string trophyBaseName, uint statusIndex)
    {
        Trophy trophyBaseData = null;
        if (mTrophies.TryGetValue(trophyBaseName, out trophyBaseData) &&
            trophyBaseData.stageCount > 0)
        {
            // For example, with 3 stages, status 0, 1 and 2 select assets 0, 1 and 2. Status 3 or
            // 5 is clamped to 3 and then stepped back, so it also shows asset 2.
            int editedStatusIndex = Math.Min((int)statusIndex, (int)trophyBaseData.stageCount);

            //If earned the complete trophy, display the final one
            if (editedStatusIndex == trophyBaseData.stageCount)
            {
                editedStatusIndex--;
            }

            return trophyBaseData.getAsset(editedStatusIndex);
        }

        // Unknown names and trophies without stage assets give an empty name, and
        // instantiateTrophy then returns null.
        return string.Empty;
    }

    public GameObject instantiateTrophy(string trophyBaseName, Transform parent)
    {
        return instantiateTrophy(trophyBaseName, parent, getTrophyStatus(trophyBaseName));
    }

    public GameObject instantiateTrophy(string trophyBaseName, Transform parent, uint status)
    {
        // Needs a loaded profile and an existing challenge group manager; otherwise nothing is
        // created.
        if (Main.instance.playerProfile == null ||
            !GrSingleton<GrChallengeGroupManager>.exists())
        {
            return null;
        }

        // Load the prefab
        string prefabName = getTrophyFileName(trophyBaseName, status);

        if (string.IsNullOrEmpty(prefabName))
        {
            return null;
        }

        return createTrophy(prefabName, parent);
    }

    public static GameObject createTrophy(string trophyFullFileName, Transform parent)
    {
        if (string.IsNullOrEmpty(trophyFullFileName))
        {
            return null;
        }

        UnityEngine.Object trophyObject = Resources.Load(trophyFullFileName);
        // Returns null when the resource is missing or is not a GameObject.
        GameObject prefab = trophyObject as GameObject;

        if (prefab != null)
        {
            GameObject trophyContent = UnityEngine.Object.Instantiate(prefab) as GameObject;

            // Setup parent and initial transform
            if (trophyContent != null)
            {
                if (parent != null)
                {
                    // The parent is set before the local transform is reset, so the trophy sits at
                    // the parent's origin with unit scale. When there is no parent, the values
                    // apply in world space.
                    trophyContent.transform.parent = parent;
                }
                trophyContent.transform.localPosition = new Vector3(0, 0, 0);
                trophyContent.transform.localScale = new Vector3(1, 1, 1);
                trophyContent.transform.localRotation = new Quaternion();
            }

            return trophyContent;
        }

        return null;
    }

    public XmlNode createXmlNode(XmlDocument xmlDoc)
    {
        XmlNode trophiesNode = xmlDoc.CreateElement("trophies");

        foreach (TrophyInstance data in mTrophyInstances.Values)
        {
            XmlNode trophyNode = xmlDoc.CreateElement("trophy");
            trophiesNode.AppendChild(trophyNode);

            XmlNode nameNode = xmlDoc.CreateElement("name");
            nameNode.InnerXml = data.name;
            trophyNode.AppendChild(nameNode);

            XmlNode statusNode = xmlDoc.CreateElement("status");
            statusNode.InnerXml = data.status.ToString();
            trophyNode.AppendChild(statusNode);

            XmlNode completeNode = xmlDoc.CreateElement("complete_count");
            completeNode.InnerXml = data.completeCount.ToString();
            trophyNode.AppendChild(completeNode);

            XmlNode timeNode = xmlDoc.CreateElement("time");
            timeNode.InnerXml = data.finishedTime;
            trophyNode.AppendChild(timeNode);
        }

        return trophiesNode;
    }

    public void forceModifyTrophyStatus(string trophyBaseName, GrChallengeGroup challengeGroup)
    {
        if (challengeGroup == null || string.IsNullOrEmpty(challengeGroup.TrophyName))
        {
            return;
        }

        TrophyInstance data = findTrophyInstance(challengeGroup.TrophyName);

        // Recalculate the stage of the challenge group
        int status = 0;

        if (data != null)
        {
            foreach (GrMerits merit in challengeGroup.Challenges)
            {
                if (merit.MeritFinished)
                {
                    ++status;
                    // Unlike updateTrophy, this caps the status at the group's TargetCount and
                    // leaves the finished time alone. For example, with TargetCount 2 and three
                    // finished challenges the status is 2. When no instance exists, nothing
                    // changes.
                    status = Math.Min(status, challengeGroup.TargetCount);
                }
            }

            data.setStatus((uint)status);
        }
    }

    public void loadFromXml(XmlDocument xmlDoc)
    {
        // Saved instances are parsed before the asset list load starts, so parseTrophy finds them
        // and only adds empty ones for trophies with no saved progress.
        parseObjects(xmlDoc["profile"]["trophies"]);

        startLoadingTrophyAssetList();
    }

    public Trophy findTrophy(string name)
    {
        Trophy trophy;
        if (!mTrophies.TryGetValue(name, out trophy))
        {
            return null;
        }

        return trophy;
    }

    public List<Trophy> trophies
    {
        get { return mTrophyList; }
    }

    private void startLoadingTrophyAssetList()
    {
        BundleManager bundleManager = BundleManager.instance;
        bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigFrontend,
                                     HuntUtils.getConfigPath("TrophyAssets.xml"),
                                     onTrophyAssetListLoaded);
    }

    private void onTrophyAssetListLoaded(object assetData, string assetPath)
    {
        // Only the definitions are rebuilt; the player's instances are kept.
        mTrophies.Clear();
        mTrophyList.Clear();

        TextAsset textAsset = assetData as TextAsset;
        GrXmlReader reader = new GrXmlReader(textAsset, assetPath);
        XmlDocument xmlDoc = reader.getDoc();
        // Reads the children of the root "xml" element and handles only those named "trophy".
        XmlNode xmlNode = xmlDoc["xml"];
        for (XmlNode node = xmlNode.FirstChild; node != null; node = node.NextSibling)
        {
            if (node.Name == "trophy")
            {
                parseTrophy(node);
            }
        }
    }

    private void parseTrophy(XmlNode node)
    {
        // Basic data
        string name = GrXml.getString(node, "name", string.Empty);
        Trophy trophy = new Trophy(name);
        // A repeated trophy name makes Dictionary.Add throw ArgumentException, before the trophy
        // reaches the list.
        mTrophies.Add(name, trophy);
        mTrophyList.Add(trophy);
        
        TrophyInstance trophyInstance = findTrophyInstance(name);
        if (trophyInstance == null)
        {
            trophyInstance = new TrophyInstance(name, 0, string.Empty, 0);
            mTrophyInstances.Add(name, trophyInstance);
        }
        
        string displayTitle = GrXml.getString(node, "display_title", null);
        trophy.setDisplayTitle(displayTitle);

        Trophy.eType trophyType;
        // A missing type falls back to the "Invalid" name. The challenge name is read only for
        // Challenge trophies.
        GrUtils.stringToEnum(GrXml.getString(node, "type", Trophy.eType.Invalid.ToString()), out trophyType);
        trophy.setType(trophyType);
        switch (trophyType)
        {
            case Trophy.eType.Challenge:
                {
                    string challengeName = GrXml.getString(node, "challenge_name", null);
                    trophy.setChallengeName(challengeName);
                }
                break;
        }

        // When there is no asset_list child, loadTrophyAssets gets null and the trophy has zero
        // stages.
        loadTrophyAssets(trophy, node["asset_list"]);
    }

    private void loadTrophyAssets(Trophy trophy, XmlNode node)
    {
        if (trophy == null || node == null)
        {
            return;
        }

        for (XmlNode assetNode = node.FirstChild; assetNode != null; assetNode = assetNode.NextSibling)
        {
            if (assetNode.Name == "asset")
            {
                string stageAsset = assetNode.InnerXml;
                // Empty entries are skipped, so the stage count counts only named assets.
                if (!string.IsNullOrEmpty(stageAsset))
                {
                    trophy.addAsset(stageAsset);
                }
            }
        }
    }

    private void parseObjects(XmlNode node)
    {
        // The instances are cleared even when the node is missing, so a profile without trophies
        // starts with no progress.
        mTrophyInstances.Clear();

        if (node == null || !node.HasChildNodes)
        {
            return;
        }

        for (XmlNode currNode = node.FirstChild; currNode != null; currNode = currNode.NextSibling)
        {
            if (currNode.Name == "trophy")
            {
                string trophyName = GrXml.getString(currNode, "name", string.Empty);
                string finishedTime = GrXml.getString(currNode, "time", string.Empty);
                uint trophyStatus = GrXml.getUint(currNode, "status", 0);
                uint completeCount = GrXml.getUint(currNode, "complete_count", 0);

                TrophyInstance data = new TrophyInstance(trophyName, trophyStatus, finishedTime, completeCount);
                // A repeated trophy name in the save makes Dictionary.Add throw ArgumentException.
                mTrophyInstances.Add(trophyName, data);
            }
        }
    }
}
