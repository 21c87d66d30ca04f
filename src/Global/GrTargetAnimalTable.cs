using System.Xml;
using System.Collections.Generic;

// This class is used for mission target animals.  
// The class manages a list of target animals and the 
// frequency they can be spawned.
// This is usually generated when the mission is created.
public class GrTargetAnimalTable
{
	public GrTargetAnimalTable()
	{
		mTargetList = new List<GrMissionTarget>();
	}
	
	// Build a target table from the mission rules, mission target animal counts and maximum distinct target animal count.
	public GrTargetAnimalTable(GrMissionRule rule, uint targetAnimals, uint maxTargetType)
	{
		mTargetList = new List<GrMissionTarget>();

		GrAnimalTables animalTable = rule.targetTable;
		Dictionary<string,int> animalTypes = new Dictionary<string,int>();
		// Build the target table
		int count = 0;
		// i only advances on an accepted draw. With maxTargetType 0 every draw counts and the
		// number of types is unlimited.
		for (int i=0; i<targetAnimals; )
		{
			string animal = animalTable.getRandomAnimal();
			
			// Check we're populating the target with the correct number of distinct animal types.
			if(count < maxTargetType || maxTargetType == 0)
			{
				// As there can be a maximum number of targets but minimum number of animals, we have 
				// to treat animal entries differently until the target type reaches its maximum.

				// If it's already in the list increment the counter
				if(animalTypes.ContainsKey(animal))
				{
					// A repeat draw adds one more of that animal without using up a distinct type
					// slot.
					animalTypes[animal]++;
				}
				else
				{
					// Otherwise add an entry
					count++;
					animalTypes.Add(animal,1);
				}
				i++;
			}
			else
			{
				// Previously have populated the animals with the maximum number of entries required
				if(animalTypes.ContainsKey(animal))
				{
					animalTypes[animal]++;
					i++;
				}
			}
		}
		
		// Fill in the mission target list.
		foreach(KeyValuePair<string,int> pair in animalTypes)
		{
			GrMissionTarget target = new GrMissionTarget(pair.Key,pair.Value);
			mTargetList.Add(target);
		}
	}
	
	public bool loadFromXml(System.Xml.XmlNode rootNode)
	{	
		// rootNode is the parent of the "animals" node that createXmlNode builds, not that node
		// itself.
		XmlNode animalsTableNode = GrXml.getChild(rootNode, "animals");
			
		// If we dont have target animal node, dump the save game and start again.
		if(animalsTableNode == null)
		{
			GrDebug.warning("Ignoring saved mission as it's missing the animal tag in the target table.");
			return false;
		}
		
		// If we dont have target animal node, dump the save game and start again.
		XmlNode targetTableNode = GrXml.getChild(animalsTableNode, "target");
		if(targetTableNode == null)
		{
			GrDebug.warning("Ignoring saved mission as it's missing the target tag in the target table.");
			return false;
		}
		
		// Then get all the target animals from the save game
		for(XmlNode currentTargetNode = targetTableNode.FirstChild; currentTargetNode != null; currentTargetNode = currentTargetNode.NextSibling)
		{
			// Children other than "animal" are skipped.
			if(currentTargetNode.Name == "animal")
			{
				GrMissionTarget target = new GrMissionTarget();
				// If an animal entry loads badly dump the save game and start again.
				if(!target.loadFromXml(currentTargetNode))
				{
					return false;
				}
				
				mTargetList.Add(target);
			}
		}
		
		return true;
	}

	/// <summary>
	/// Builds the animals/target/animal nesting that loadFromXml reads back.
	/// </summary>
	public XmlNode createXmlNode(XmlDocument doc)
	{
		XmlNode rootNode = doc.CreateElement("animals");
		XmlNode targetTableNode = doc.CreateElement("target");
		rootNode.AppendChild(targetTableNode);
		
		foreach(GrMissionTarget target in mTargetList)
		{
			XmlNode animalNode = target.createXmlNode(doc);
			targetTableNode.AppendChild(animalNode);
		}

		return rootNode;
	}

	#region GrTargetAnimalTable Accessors
	// Return the list of target animals, may be empty if no targets need to be spawned as it was spawned before saving.
	public List<GrMissionTarget> list
	{
		get
		{
			return mTargetList;
		}
	}

	// Accessor for the target count.
	public int targetCount
	{
		get
		{
			return mTargetList.Count;
		}
	}
	#endregion
	
	#region GrTargetAnimalTable Private Member Data
	// Holds the target animals for the mission.
	private List<GrMissionTarget> mTargetList;
	#endregion
}
