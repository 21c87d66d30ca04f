/*
 * Turns camera image effects on or off by looking them up by type name on the same object. On
 * platforms that are not high generation, Start disables bloom, motion blur and glow.
 * toggleNoiseAndGrain works everywhere; toggleGlow does nothing on platforms that are not high
 * generation.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class DHR_PostProcessing_Controller : MonoBehaviour
{
	// Use this for initialization
	private void Start()
	{
		if(GrSingleton<GrPlatform>.instance.isHighGeneration() == true) return;
		
		string[] unusedEffects = new string[] {"BloomAndLensFlares","MotionBlur","GlowEffect"};
		foreach(string s in unusedEffects)
		{			
			// GetComponent with a string returns null when no component of that name is attached,
			// so missing effects are skipped.
			MonoBehaviour m = transform.GetComponent(s) as MonoBehaviour;
			if(m != null)
			{
				m.enabled = false;
			}	
		}
	
	}
	
	public void toggleNoiseAndGrain(bool value)
	{
		string[] unusedEffects = new string[] {"NoiseAndGrain"};
		foreach(string s in unusedEffects)
		{			
			MonoBehaviour m = transform.GetComponent(s) as MonoBehaviour;
			if(m != null)
			{
				m.enabled = value;
			}	
		}	
	}
	
	public void toggleGlow(bool value)
	{
		if(GrSingleton<GrPlatform>.instance.isHighGeneration() == false) return;
		
		string[] unusedEffects = new string[] {"GlowEffect"};
		foreach(string s in unusedEffects){		
			MonoBehaviour m = transform.GetComponent(s) as MonoBehaviour;
			if(m != null){
				m.enabled = value;
			}	
		}
	}
}
