/*
 * Parses one gameobject XML node into a name, a model resource name, an optional anim-events
 * prefab name, named states that list animation clips, and per-animation movement data. Every key
 * is stored in lower case and every query is lower-cased too, so lookups ignore case. A missing
 * entry gives null for a state, 0 for a speed and a default AnimData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class GrGameObjectData
{
    private struct State
    {
        public string name;
        public string[] animList;
    }

    public struct AnimData
    {
        public string name;
        public string startAnim;
        public string endAnim;
        public float speed;
        public float duration;
        public float distance;
    }

    private string mName;
    private string mModelFile;
    private string mAnimEventsFile;
    private Dictionary<string, State> mStates;
    private Dictionary<string, AnimData> mAnimDataDict;

    //--------------------------------------------------------------------------------
    public GrGameObjectData( XmlNode node )
    {
        // The name and model elements must be present; the indexer returns null for a missing
        // child, and reading InnerXml from it would then throw.
        mName = node["name"].InnerXml;
        mModelFile = node["model"].InnerXml;

        // Without an animevents element, the field stays null.
        if (node["animevents"] != null)
        {
            mAnimEventsFile = node["animevents"].InnerXml;
        }

        mStates = new Dictionary<string, State>();
        mAnimDataDict = new Dictionary<string, AnimData>();

        // Animation data is read only when a states element exists; the anims element may still be
        // absent, which setAnimData allows.
        if (node["states"] != null)
        {
            this.setAnimStates(node["states"]);
            this.setAnimData(node["anims"]);
        }
    }

    //--------------------------------------------------------------------------------
    public string[] getStateAnimations( string name )
    {

        State state;

        if (!mStates.TryGetValue(name.ToLower(), out state))
            return null;

        return state.animList;

    }
    //--------------------------------------------------------------------------------
    public float getMoveSpeed( string animName )
    {
        AnimData animData;
        if (!mAnimDataDict.TryGetValue(animName.ToLower(), out animData))
            return 0.0f;

        return animData.speed;
    }

    //--------------------------------------------------------------------------------
    public string getName()
    {
        return mName;
    }

    //--------------------------------------------------------------------------------
    public string getModelName()
    {
        return mModelFile;
    }

    public string getAnimEventsName()
    {
        return mAnimEventsFile;
    }

    //--------------------------------------------------------------------------------
    public AnimData getAnimData(string name)
    {
        AnimData animData;

        // An unknown name yields a zeroed struct with null strings, not an error.
        if (!mAnimDataDict.TryGetValue(name.ToLower(), out animData))
            return new AnimData();

        return animData;
    }

    //--------------------------------------------------------------------------------
    private void setAnimStates( XmlNode animStates )
    {
        if (animStates.HasChildNodes)
        {
            for (XmlNode child = animStates.FirstChild; child != null; child = child.NextSibling)
            {
                // Only child elements named state are read; other nodes are skipped.
                if (child.Name == "state")
                {
                    parseState(child);
                }
            }

        }
    }

    //--------------------------------------------------------------------------------
    private void parseState( XmlNode node )
    {
        XmlAttributeCollection attribs = node.Attributes;
        State state;
        state = new State();

        //--------------------
        // xml attribs for state
        for (int i = 0; i < node.Attributes.Count; i++)
        {
            // Only the name attribute is used, and it is required, because the dictionary key
            // below is built from it.
            if (attribs[i].Name == "name")
                state.name = attribs[i].Value;
        }

        //--------------------
        // the inner xml is the list of animations for this state
        char[] splitCRTC = { ',' };
        // The text is split on commas without trimming, so "idle,walk" gives idle and walk, but
        // "idle, walk" gives idle and " walk".
        state.animList = node.InnerXml.Split(splitCRTC);

        // A later state with the same name replaces the earlier one.
        mStates[state.name.ToLower()] = state;
    }

    //--------------------------------------------------------------------------------
    private void setAnimData(XmlNode anims)
    {
        if (anims != null && anims.HasChildNodes)
        {
            for (XmlNode child = anims.FirstChild; child != null; child = child.NextSibling)
            {

                if (child.Name == "anim")
                {
                    parseAnimation(child);
                }
            }
        }
    }

    //--------------------------------------------------------------------------------
    private void parseAnimation(XmlNode node)
    {
        AnimData animData;
        animData = new AnimData();

        // Values read through GrXml fall back to the given defaults, so a missing speed, distance
        // or duration becomes 0.
        animData.name = GrXml.getString(node, "name", string.Empty );
        animData.speed = GrXml.getFloat(node, "speed", 0.0f);
        animData.distance = GrXml.getFloat(node, "distance", 0.0f);
        animData.duration = GrXml.getFloat(node, "duration", 0.0f);
        animData.startAnim = GrXml.getString(node, "startanim", string.Empty);
        animData.endAnim = GrXml.getString(node, "endanim", string.Empty);

        // An attack with no distance, or a distance of 0, is given a distance of 1.
        if (animData.name == "attack" && animData.distance == 0.0f)
        {
            animData.distance = 1.0f;
        }
        // A duplicate anim name overwrites the earlier entry.
        mAnimDataDict[animData.name.ToLower()] = animData;
    }


}
