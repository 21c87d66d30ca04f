/*
 * Singleton registry that keys animal definitions by name and builds GrAnimal instances from them.
 * onDataLoaded parses each "animal" node into a GrAnimalData and adds it to the dictionary. The
 * query methods then filter the dictionary's values by family, ambient flag, maximum aggression or
 * spawn level. It also owns a GrAnimalBodyPartTable, which is loaded through that table's own
 * onDataLoaded, not through this class.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class GrAnimalFactory : GrSingleton<GrAnimalFactory>
{
	public GrAnimalFactory()
	{
		mAnimalDataDict = new Dictionary<string,GrAnimalData>();
        mBodyPartTable = new GrAnimalBodyPartTable();
	}

	/// <summary>
	/// Uses the dictionary indexer, so an unknown name throws KeyNotFoundException before any game
	/// object is created.
	/// </summary>
	public GrAnimal createAnimal( string name )
	{
		string objectName = mAnimalDataDict[ name ].gameObjectName;
		GrGameObject gameObject = GrGameObjectFactory.getInstance().createGameObject( objectName );
		GrAnimal animal = new GrAnimal( gameObject, mAnimalDataDict[ name ] );
		return animal;
	}

	/// <summary>
	/// Does not clear existing entries, so reloading the same data trips the duplicate assert for
	/// every animal.
	/// </summary>
	public void onDataLoaded( object assetData, string assetPath )
	{
		TextAsset text = assetData as TextAsset;
		GrXmlReader xmlReader = new GrXmlReader( text, assetPath );
		XmlDocument doc = xmlReader.getDoc();

		parseObjects( doc [ "xml" ] [ "animals" ] );
	}

	/// <summary>
	/// Returns a fresh copy each call, so callers can modify it without touching the registry.
	/// </summary>
	public List< GrAnimalData > getAnimalDataList()
	{
		if( mAnimalDataDict != null  )
		{
			return new List< GrAnimalData >( mAnimalDataDict.Values );
		}
		
		return null;
	}

	public GrAnimalData[] getAllAnimalsData()
	{
		List< GrAnimalData > animalDataList = new List< GrAnimalData >( mAnimalDataDict.Values );
		return animalDataList.ToArray();
	}


	public void clear()
	{
		mAnimalDataDict.Clear();
	}

	/// <summary>
	/// Compares families case-insensitively through ToLower, so "Deer" counts toward "deer".
	/// </summary>
	public int getTotalTargetCountForType( string type )
	{
		int total = 0;
		type = type.ToLower();
		
		foreach( KeyValuePair<string, GrAnimalData> item in mAnimalDataDict )
		{
			GrAnimalData data = item.Value;
			
			if( data.family.ToLower()  == type )
			{
				total++;
			}
		}
		
		return total;
	}

	// Get a single animal
	public GrAnimalData getAnimalData( string animalName )
	{
		GrAnimalData data = null;
		
		if (!mAnimalDataDict.TryGetValue( animalName, out data ) )
		{
			return null;
		}
		 
		return data;
	}

	public string[] getAmbientAnimalList()
	{
		List< GrAnimalData > animalDataList = new List< GrAnimalData >( mAnimalDataDict.Values );
		List<string> nameList = new List<string>();

		foreach(GrAnimalData animalData in animalDataList)
		{
			if (animalData.isAmbient)
			{
				nameList.Add(animalData.name);
			}
		}

		return nameList.ToArray();
	}

	public string[] getAggresiveAnimalList()
	{
		List< GrAnimalData > animalDataList = new List< GrAnimalData >( mAnimalDataDict.Values );
		List<string> nameList = new List<string>();

		foreach(GrAnimalData animalData in animalDataList)
		{
			// Uses the strict threshold on the unrolled maximum: a maximum of 80 is excluded and
			// 81 is included.
			if (animalData.maxAggression > 80)
			{
				nameList.Add(animalData.name);
			}
		}

		return nameList.ToArray();
	}

	// get animal list for current level
	public string[] getLevelAnimalList(string levelIndex)
	{
		List< GrAnimalData > animalDataList = new List< GrAnimalData >( mAnimalDataDict.Values );
		List<string> nameList = new List<string>();
		
		foreach(GrAnimalData animalData in animalDataList)
		{
			if (animalData.isAmbient)
			{
				continue;
			}
			// Ambient animals are always left out. A level of "any", in any case, includes every
			// other animal, whatever its spawn list.
			if (animalData.canSpawnInLevel(levelIndex) || (levelIndex.ToLower() == "any"))
			{
				nameList.Add(animalData.name);
			}
		}
		
		return nameList.ToArray();
	}

	public GrAnimalBodyPartTable bodyPartTable
	{
		get
		{
			return mBodyPartTable;
		}
	}

	private void parseObjects( XmlNode node )
	{
		for( XmlNode child = node.FirstChild; child != null; child = child.NextSibling )
		{
			if( child.Name == "animal" )
			{
				GrAnimalData animalData = new GrAnimalData( child );
				// The first definition of a name wins; later duplicates are reported through the
				// assert and dropped.
				if(!mAnimalDataDict.ContainsKey( animalData.name ))
				{
					mAnimalDataDict[ animalData.name ] = animalData;
				}
				else
				{
					GrDebug.assert(false, String.Format("Multiples copies of {0} in Animals.xml", animalData.name));
				}
			}
		}
	}

    private Dictionary< string, GrAnimalData > mAnimalDataDict;
    private GrAnimalBodyPartTable mBodyPartTable;
}
