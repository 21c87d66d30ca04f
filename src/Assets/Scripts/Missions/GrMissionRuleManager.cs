/*
 * Parses MissionRules.xml into GrMissionRule objects keyed by rule name and answers lookups by
 * name. onDataLoaded is the asset callback. It walks the rule nodes under xml > rules in document
 * order and stops at the first rule that fails to load or repeats a name, keeping the rules added
 * before it.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

//---------------------------------------------------------------//
// class GrMissionRuleManager                                    //
//---------------------------------------------------------------//
public class GrMissionRuleManager
{
    //---------------------------------------------------------------------------------------------
    Dictionary<string, GrMissionRule> mDict;
    
    //---------------------------------------------------------------------------------------------
    public GrMissionRuleManager() 
    { 
        mDict = new Dictionary<string, GrMissionRule>();
    }

    //---------------------------------------------------------------------------------------------
    public void onDataLoaded( object assetData, string assetPath )
    {
        TextAsset textAsset             = assetData as TextAsset;
        GrXmlReader xmlDocument         = new GrXmlReader( textAsset, assetPath );
        XmlDocument document            = xmlDocument.getDoc();
        XmlNode documentRoot            = document["xml"];

        XmlNode ruleNodes               = GrXml.getChild( documentRoot, "rules" );
        if ( ruleNodes != null )
        {
            for ( XmlNode ruleNode = ruleNodes.FirstChild; ruleNode != null; ruleNode = ruleNode.NextSibling )
            {
                if ( ruleNode.Name == "rule" )
                {
                    GrMissionRule newRule            = new GrMissionRule();
                    // A failing rule ends loading, so later rules in the file are not added.
                    if ( !newRule.loadFromXml( ruleNode ) )
                    {
                        return;
                    }
                    string name                 = newRule.getRuleName();
                    
                    // A duplicate name is rejected rather than overwriting the earlier rule, and
                    // loading stops there.
                    if ( mDict.ContainsKey( name ) )
                    {
                        GrDebug.error( string.Format( "Duplicate mission rule '{0}'.", name ) );
                        return;
                    }

                    mDict.Add( name, newRule );
                }
            }
        }
    }

    public bool getValidityOfRule( string rulename )
    {
        if( mDict.ContainsKey( rulename ) )
        {
            return true;
        }
        return false;
    }

    // ---------------------------------------------------------------------------------------------
    public GrMissionRule getMissionRule( string rulename )
    {
        // Unknown names give null, so callers must check the result.
        if( mDict.ContainsKey( rulename ) )
        {
            return mDict[rulename];
        }
        return null;
    }
}
