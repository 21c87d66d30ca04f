/*
 * Loads weighted animal tables from an XML text asset and picks animals from them at random.
 * onDataLoaded parses the asset, passes the root xml element to initializeTargetAnimalTable, then
 * unloads the asset. Each child element of that root becomes one GrAnimalTables, keyed by its name
 * element. A GrAnimalTables keeps its animals' names and weights in an array plus a running total,
 * and getRandomAnimal walks that array with a random value below the total. Lookups of unknown
 * table names return null or false, and clearAnimalTables empties the dictionary so a later load
 * starts fresh.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class GrAnimalTableManager
{
	/// <summary>
	/// Keyed by each table's name text; the first table with a given name is kept and later
	/// duplicates are dropped after an assert.
	/// </summary>
	private Dictionary< string, GrAnimalTables>		mTargetAnimalDict;



	public GrAnimalTableManager( )
	{
		// List Tables
		mTargetAnimalDict   = new Dictionary< string, GrAnimalTables >();
	}

	public GrAnimalTables				getTargetAnimalTable( string  tablename )
	{
		if( mTargetAnimalDict.ContainsKey( tablename ) )
		{
			return mTargetAnimalDict[ tablename ];
		}
		return null;
	}

	public void						onDataLoaded( object assetData, string assetPath )
	{
		TextAsset asset = assetData as TextAsset;
		GrXmlReader    xr = new GrXmlReader( asset, assetPath );
		XmlDocument    xD = xr.getDoc();

		// Indexing by "xml" takes the first child element with that name, so the tables must sit
		// directly beneath it.
		initializeTargetAnimalTable( xD[ "xml" ]  );



		// Once we've used the xml file we should unload it so it doesn't clutter up memory.
		Resources.UnloadAsset( asset as UnityEngine.Object );

		// Tables should now be filled

	}

	public void						initializeTargetAnimalTable( XmlNode node )
	{

		// Create our table(s)
		for( XmlNode childNode = node.FirstChild;  childNode != null;  childNode = childNode.NextSibling )
		{
			GrAnimalTables tNewAnimalTable = new GrAnimalTables();
			tNewAnimalTable.initializeTargetAnimalEntity( childNode );

			if( !mTargetAnimalDict.ContainsKey( tNewAnimalTable.getTableName() ) )
			{
				mTargetAnimalDict.Add( tNewAnimalTable.getTableName(), tNewAnimalTable );
			}
			else
			{
				GrDebug.assert( false, string.Format( "Multiples copies of {0} in AnimalTables.xml", tNewAnimalTable.getTableName() ) );
			}
		}

	}

	public bool						getValidityOfAnimalTable( string name )
	{
		if( mTargetAnimalDict.ContainsKey( name ) )
		{
			return true;
		}
		return false;
	}

	public void						clearAnimalTables()
	{
		mTargetAnimalDict.Clear();
	}

}

public class GrAnimalTables
{
	private string						mName;
	/// <summary>
	/// Animals in XML order; getRandomAnimal relies on this order when it adds up weights.
	/// </summary>
	private GrAnimalTableEntity[]		mAnimalEntity;

	// just to make things easy
	private uint						mTotalWeight;		// This is only the weight of my animal Table




	public GrAnimalTables()
	{

	}

	public string						getTableName()
	{
		return mName;
	}

	public GrAnimalTableEntity[]		getAnimalsDetail()
	{
		return mAnimalEntity;
	}

	public void					initializeTargetAnimalEntity( XmlNode childNode )
	{
		// Both the name and animals elements are required; if one is missing the indexer gives
		// null and this method throws.
		mName = childNode[ "name" ].InnerXml;
		// Reset so that initializing the same object twice does not add the old total to the new
		// one.
		mTotalWeight = 0;

		List<GrAnimalTableEntity> animalEntity = new List<GrAnimalTableEntity>();
		// Animals
		if( childNode["animals"].HasChildNodes )
		{
			XmlNode animalsNodes = childNode[ "animals" ];

			for( XmlNode animalNode = animalsNodes.FirstChild;  animalNode != null;  animalNode = animalNode.NextSibling )
			{
				string animalNodeName =  animalNode[ "animalname" ].InnerXml;
				// A weight of 0 adds nothing to the total, so that animal is never returned by
				// getRandomAnimal.
				uint weight = GrXml.getUint( animalNode, "weight", 0 );
				GrAnimalTableEntity tTableEntity = new GrAnimalTableEntity( animalNodeName, weight );

				animalEntity.Add( tTableEntity);
				mTotalWeight += weight;
			}

		}
		mAnimalEntity = animalEntity.ToArray();
	}

	/// <summary>
	/// Example: weights 2, 3 and 5 give a total of 10. A draw of 4.7 is not below the first bound
	/// of 2 but is below the second bound of 5, so the second animal is returned. With an empty
	/// table or a total of 0, no entry matches and the method returns null.
	/// </summary>
	public string					getRandomAnimal()
	{
		//  get a random lookup

		float fRandomNum = Random.Range( 0f, (float) mTotalWeight - float.Epsilon ); // epsilon so we never reach the total weight


		float fWeightLookedAt = 0;
		foreach( GrAnimalTableEntity animal in mAnimalEntity )
		{
			fWeightLookedAt += animal.getWeight();
			if( fRandomNum < fWeightLookedAt ) // it is weighted forward for we < vs <=
			{
				return animal.getAnimalName();
			}
		}

		// Shouldn't get here
		GrDebug.assert( false );
		return null;

	}

	public string name
	{
		get { return mName; }
	}

	public int count
	{
		// Throws if initializeTargetAnimalEntity was never called, because only that method sets
		// mAnimalEntity.
		get { return mAnimalEntity.Length; }
	}

	public GrAnimalTableEntity[] list
	{
		get { return mAnimalEntity; }
	}
};
