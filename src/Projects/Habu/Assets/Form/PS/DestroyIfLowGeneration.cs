/*
 * Two components that check the device generation once at Start: the first destroys its GameObject
 * on Low devices, the second on Low or Mid devices, and also turns scene fog off, which stays off
 * after the object is gone.
 */
using UnityEngine;

public class DestroyIfLowGeneration : MonoBehaviour
{
	#region Public

	// Use this for initialization
	void Start()
    {
		GrPlatform.eGeneration generation = GrSingleton<GrPlatform>.instance.generation;
	
		if (generation == GrPlatform.eGeneration.Low)
		{
			Destroy(gameObject);
		}
	}

	#endregion	
}

//---------------------------------------------------

public class DestroyIfLowOrMidGeneration : MonoBehaviour
{
	#region Public
	
	// Use this for initialization
	void Start()
    {
		GrPlatform.eGeneration generation = GrSingleton<GrPlatform>.instance.generation;
	
		if (generation == GrPlatform.eGeneration.Low || generation == GrPlatform.eGeneration.Mid)
		{
            if (RenderSettings.fog)
            {
                RenderSettings.fog = false;
             }
             
			Destroy(gameObject);
		}
	}

	#endregion	
}
