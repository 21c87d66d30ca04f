/// <summary>
/// Pairs an animal name with an unsigned weight, both settable after construction; the
/// parameterless constructor leaves the name null and the weight zero.
/// </summary>
public class GrAnimalTableEntity
{
	private string mAnimalName = null;
	private uint mWeight = 0;
	
	public GrAnimalTableEntity ()
	{
	}
	
	public GrAnimalTableEntity(string name, uint weight)
	{
		mAnimalName = name;
		mWeight = weight;
	}

	public string getAnimalName(){
		return mAnimalName;
	}
	public void setAnimalName(string animalName)
	{
		mAnimalName = animalName;
	}

	public void setWeight(uint weight)
	{
		mWeight = weight;
	}
	public uint getWeight()
	{
		return mWeight;
	}
	
}
