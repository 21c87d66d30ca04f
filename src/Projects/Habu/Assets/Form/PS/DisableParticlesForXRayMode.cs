/*
 * At Start, finds the first ParticleRenderer among this object's children and turns scene fog off;
 * each frame, while the current game mode is a MainGame whose shader manager reports XRay, sets
 * that renderer's _particleAlpha to 0.2.
 */
using UnityEngine;

public class DisableParticlesForXRayMode : MonoBehaviour
{
	#region Public

	void Start()
	{
		renderer = gameObject.GetComponentInChildren<ParticleRenderer>();
		mParticleActive = true;
		RenderSettings.fog = false;
	}
	
	void Update()
	{
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
		
        if (mainGame != null && mainGame.shaderManager.getState() == GrInGameShaderManager.eRenderState.XRay)
        {
            if( gameObject != null && mParticleActive)
            {
                renderer.material.SetFloat("_particleAlpha", 0.2f);
            }
        }
		else
		{
			if( gameObject != null && !mParticleActive)
			{
			}
		}
	}

	#endregion

	#region Private

	ParticleRenderer renderer;
	private bool mParticleActive = false;

	#endregion
}
