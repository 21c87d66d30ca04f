/*
 * Loads per-precision reward and timing values from a "bodyparts" XML asset into six parallel
 * arrays, which the getters then read by precision. onDataLoaded parses the asset's xml/bodyparts
 * node, and parseObjects rebuilds every array from scratch. The tables are null until a load has
 * run and again after clearTables, so the getters depend on that load having happened.
 */
using System.Xml;
using UnityEngine;

public class GrAnimalBodyPartTable
{
	public GrAnimalBodyPartTable()
	{
	}

	/// <summary>
	/// Expects the asset to be a TextAsset whose root holds xml/bodyparts.
	/// </summary>
	public void onDataLoaded( object assetData, string assetPath )
	{
		TextAsset text = assetData as TextAsset;
		GrXmlReader xmlReader = new GrXmlReader( text, assetPath );
		XmlDocument doc = xmlReader.getDoc();

		parseObjects( doc[ "xml" ][ "bodyparts" ] );
	}

	/// <summary>
	/// Each getter reads the slot at the precision's integer value, so it needs a prior load and a
	/// value from 0 to 12.
	/// </summary>
	public int getBodyPartMultiplier( GrMissionManager.ePrecision precision )
	{
		return sBodypartMultiplier[ ( int )precision ];
	}

	public int getScore( GrMissionManager.ePrecision precision )
	{
		return sBodypartScore[ ( int )precision ];
	}

	public int getAddTime( GrMissionManager.ePrecision precision )
	{
		return sBodypartAddTime[ ( int )precision ];
	}

	public int getBodyPartXP( GrMissionManager.ePrecision precision )
	{
		return sBodypartXP[ ( int )precision ];
	}

	public int getBodyPartCoins( GrMissionManager.ePrecision precision )
	{
		return sBodypartCoins[ ( int )precision ];
	}

	public string getShotName( GrMissionManager.ePrecision precision )
	{
		return sBodyShotName[ ( int )precision ];
	}

	/// <summary>
	/// Leaves all tables null until parseObjects allocates them again.
	/// </summary>
	public void clearTables()
	{
		sBodypartMultiplier = null;
		sBodypartXP = null;
		sBodyShotName = null;
		sBodypartAddTime = null;
		sBodypartScore = null;
		sBodypartCoins = null;
	}

	/// <summary>
	/// Any precision with no matching part keeps 0 in the numeric tables and null for its shot
	/// name. If a name appears twice, the later part overwrites the earlier one.
	/// </summary>
	private void parseObjects( XmlNode node )
	{
		clearTables();
		sBodypartMultiplier = new int[ 13 ];
		sBodypartXP = new int[ 13 ];
		sBodypartScore = new int[ 13 ];
		sBodypartAddTime = new int[ 13 ];
		sBodyShotName = new string[ 13 ];
		sBodypartCoins = new int[ 13 ];

		string DefaultShotName = GrUtils.getLocalizedString( "core:precision_default" );

		for( XmlNode child = node.FirstChild; child != null; child = child.NextSibling )
		{
			if( child.Name == "part" )
			{
				GrMissionManager.ePrecision myPrecision;
				// Parts whose name does not convert to a precision are skipped.
				if( !GrUtils.stringToEnum<GrMissionManager.ePrecision>( child[ "name" ].InnerXml, out myPrecision ) )
				{
					continue;
				}
				sBodypartXP[ ( int )myPrecision ] = GrXml.getInt( child, "xp", (int)0 );
				sBodypartMultiplier[ ( int )myPrecision ] = GrXml.getInt( child, "hitpoints", (int)0 );
				sBodypartCoins[ ( int )myPrecision ] = GrXml.getInt( child, "coins", ( int )0 );

				sBodypartScore[ ( int )myPrecision ] = GrXml.getInt( child, "score", ( int )0 );
				sBodypartAddTime[ ( int )myPrecision ] = GrXml.getInt( child, "addtime", ( int )0 );

				string bodyShotName = GrXml.getString( child, "shotName", null );
				// A missing or empty shotName uses the localized default instead.
				if( !string.IsNullOrEmpty( bodyShotName ) )
				{
					sBodyShotName[ ( int )myPrecision ] = GrUtils.getLocalizedString( bodyShotName );
				}
				else
				{
					sBodyShotName[ ( int )myPrecision ] = DefaultShotName;
				}
			}
		}
	}

	private int[] sBodypartMultiplier;
	private int[] sBodypartXP;
	private int[] sBodypartCoins;
	private string[] sBodyShotName;
	private int[] sBodypartScore;
	private int[] sBodypartAddTime;
}
