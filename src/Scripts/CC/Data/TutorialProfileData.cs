/*
 * Tracks the player's tutorial progress: the set of completed tutorial names, plus the current
 * tutorial and mission names read back from a save. createXmlNode builds a "tutorials" element
 * from the live tutorial manager state and the completed list. loadFromXml reads the same layout
 * under "profile/tutorials" and passes each completed name through setCompleted, which ignores
 * empty and duplicate names. The loaded current names are only stored for the getters, and every
 * completion is echoed to the console's Network channel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class TutorialProfileData
{
    public TutorialProfileData()
    {
        mCurrentName = null;
        mCompleted = new List<string>();
        addMessage("Created.");
    }

    public XmlNode createXmlNode(XmlDocument xmlDoc)
    {
        XmlNode tutorialsNode = xmlDoc.CreateElement("tutorials");

        GrTutorial currentTutorial = GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
        
        // Save if currently in one or if in the last one.
        if (currentTutorial != null)
        {
            // inLastOne means the tutorial is completed and has a next tutorial, so the save names
            // that next tutorial and loading resumes there. A completed tutorial without a next
            // one writes no current node.
            bool inLastOne = currentTutorial.TutorialCompleted && !string.IsNullOrEmpty(currentTutorial.TutorialData.nextTutorial);
            bool inOne = !currentTutorial.TutorialCompleted;
            if (inOne || inLastOne)
            {
                XmlNode curNode = xmlDoc.CreateElement("current");
                XmlNode nameNode = xmlDoc.CreateElement("name");
                
                GrMission mission = null;

                // Only save progress if we are not in last one.
                if (inLastOne)
                {
                    nameNode.InnerText = currentTutorial.TutorialData.nextTutorial;

                    GrMissionManager missionManager = Main.instance.playerProfile.missionManager;
                    // The saved mission becomes the first mission that matches the next tutorial's
                    // mission name. It may be null, in which case no mission element is written.
                    mission = missionManager.findFirstMatchingMission(currentTutorial.TutorialData.nextTutorialMission);
                }
                else
                {
                    nameNode.InnerText = currentTutorial.TutorialData.TutorialName;
                    mission = currentTutorial.mission; // save current mission
                }
                
                curNode.AppendChild(nameNode);
                
                if (mission != null)
                {
                    XmlNode missionNode = xmlDoc.CreateElement("mission");
                    // The mission is stored by the name of its mission rule.
                    missionNode.InnerText = mission.ruleProperties.getMissionRule().getRuleName();
                    curNode.AppendChild(missionNode);
                }

                tutorialsNode.AppendChild(curNode);
            }
        }

        XmlNode completedNode = xmlDoc.CreateElement("completed");

        tutorialsNode.AppendChild(completedNode);

        foreach (string name in mCompleted)
        {
            XmlNode tutorialNode = xmlDoc.CreateElement("tutorial");
            XmlNode nameNode = xmlDoc.CreateElement("name");

            nameNode.InnerXml = name;
            tutorialNode.AppendChild(nameNode);
            completedNode.AppendChild(tutorialNode);
        }

        return tutorialsNode;
    }

    public void loadFromXml(XmlDocument xmlDoc)
    {
        // The list is cleared before the node checks, so a save without profile or tutorials nodes
        // loads as nothing completed. The current names are not reset when no current node is
        // found.
        mCompleted.Clear();
        
        XmlNode profileNode = GrXml.getChild(xmlDoc, "profile");
        
        if (profileNode == null)
            return;
        
        XmlNode tutorialsNode = GrXml.getChild(profileNode, "tutorials");
        
        if (tutorialsNode == null)
            return;

        XmlNode curNode = GrXml.getChild(tutorialsNode, "current");
        if (curNode != null)
        {
            mCurrentName = GrXml.getString(curNode, "name", null);
            mCurrentMissionName = GrXml.getString(curNode, "mission", null);
        }

        XmlNode completedNode = GrXml.getChild(tutorialsNode, "completed");
        
        if (completedNode != null)
        {
            for (XmlNode node = completedNode.FirstChild; node != null; node = node.NextSibling)
            {
                // Child names are compared in lower case, so "Tutorial" also matches; any other
                // element is skipped.
                string lowerCaseName = node.Name.ToLower();
                switch (lowerCaseName)
                {
                    case "tutorial":
                        {
                            string name = GrXml.getString(node, "name", null);
                            setCompleted(name);
                        }
                        break;
                }
            }
        }
    }

    public void setCompleted(string name)
    {
        // Empty names and repeats are dropped, so getCompleteCount counts distinct tutorials.
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        
        if (hasCompleted(name))
        {
            return;
        }
        
        addMessage(string.Format("Completed {0}.", name));
        mCompleted.Add(name);
    }

    public bool hasCompleted(string name)
    {
        return mCompleted.Contains(name);
    }
    
    public int getCompleteCount()
    {
        return mCompleted.Count;
    }
    
    public string getLoadedCurrentTutorial()
    {
        return mCurrentName;
    }
    
    public string getLoadedCurrentTutorialMissionName()
    {
        return mCurrentMissionName;
    }
    
    private void addMessage(string text)
    {
        GrConsole console = GrSingleton<GrConsole>.getInstance();
        console.addMessage(GrConsole.eType.Network, string.Format("Tutorial Data: {0}", text));
    }
    
    private string mCurrentName;
    private string mCurrentMissionName;
    private List<string> mCompleted;
}
