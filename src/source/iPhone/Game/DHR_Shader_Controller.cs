/*
 * Keeps each object's renderer shader in step with the in-game render state and the LeafMovement
 * setting, and feeds the leaf-movement shaders their animation inputs. Start runs
 * removeIfLowerEnd. On platforms that are not high generation, that gives objects on layers 10 and
 * 11 the Transparent/Diffuse shader and disables the component, so LateUpdate no longer runs for
 * them. Otherwise LateUpdate checks every frame whether the shader name fits the Normal, XRay or
 * Infrared state and the LeafMovement flag, and calls swapShader when it does not. It then writes
 * time, camera and wind values into the material when a moving-leaf shader is active.
 */
using UnityEngine;

//this script goes on all of the gameObjects whose shaders it will set
public class DHR_Shader_Controller : MonoBehaviour
{
	private const float mMaxAmplitue = 0.6f;
	private const float mMaxWind = 0.9f;
	
	/// <summary>
	/// Animation clock for the leaf shaders. mLeafTimeDir is +1 or -1 and flips, so the clock runs
	/// back and forth between about 0 and 1000.
	/// </summary>
	private float mLeafTime;
	private float mLeafTimeDir;
	
	/// <summary>
	/// Refreshed from the material's _Speed and _Amplitude whenever they are read. _Speed scales
	/// how fast mLeafTime advances.
	/// </summary>
	private float mWindSpeed;
	private float mAmplitudeOfMovement;
	
	private float mWindTime;
	private float mWindBreakTime;
	
	private float mCurrentWindTime;
	private float mCurrentWindBreakTime;
	
	private bool mBreakTimeSet;
	private bool mWindTimeSet;
	
	void Start()
	{
		mLeafTime = 0.0f;
		mLeafTimeDir = 1.0f;		
		
		removeIfLowerEnd();
	}
	
	public void removeIfLowerEnd()
	{
		if(GrSingleton<GrPlatform>.instance.isHighGeneration() == false)
		{
			if(this.gameObject.layer == 10 || this.gameObject.layer == 11) 
			{
				Shader newShader = Shader.Find("Transparent/Diffuse");
				Renderer myRenderer = GetComponent<Renderer>();
				if(null != myRenderer)
				{
					// Renderer.material gives this renderer its own material instance, so the
					// shader change affects only this object.
					myRenderer.material.shader = newShader;				
				}
				
				// Disabling the component stops LateUpdate, so the per-frame checks never swap the
				// diffuse shader set here back.
				enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Picks the shader from two inputs: the shader manager's render state and
	/// Main.instance.LeafMovement. It applies only to objects on layers 10 and 11; for example,
	/// XRay with LeafMovement on gives GI/XRayTransparentCutOut_iPad3. Objects on other layers, or
	/// a game mode that is not MainGame, are left untouched.
	/// </summary>
	public void swapShader()
	{
		MainGame game = Main.instance.currentGameMode as MainGame;
		
		if(game != null)
		{
			if(game.shaderManager.getState() == GrInGameShaderManager.eRenderState.Normal)
			{
				if(!Main.instance.LeafMovement)
				{
					if(this.gameObject.layer == 10 || this.gameObject.layer == 11) 
					{
						Shader newShader = Shader.Find("Transparent/Diffuse");
						Renderer myRenderer = GetComponent<Renderer>();
						if(null != myRenderer)
						{
							myRenderer.material.shader = newShader;					
						}
					}
				}
				
				if(Main.instance.LeafMovement)
				{
					if(this.gameObject.layer == 10 || this.gameObject.layer == 11) 
					{
						Shader newShader = Shader.Find("GI/LeafMovement");
						Renderer myRenderer = GetComponent<Renderer>();			
						if(null != myRenderer)
						{
							myRenderer.material.shader = newShader;
							
							mWindSpeed = myRenderer.material.GetFloat("_Speed");
							mAmplitudeOfMovement = myRenderer.material.GetFloat("_Amplitude");
						}
									
					}
				}			
			}
					
			if(game.shaderManager.getState() == GrInGameShaderManager.eRenderState.XRay)
			{
				if(!Main.instance.LeafMovement)
				{
					if(this.gameObject.layer == 10 || this.gameObject.layer == 11) 
					{
						Renderer myRenderer = GetComponent<Renderer>();
						if(null != myRenderer)
						{
							Shader newShader = Shader.Find("GI/XRayTransparentCutOut_iPad2");
							myRenderer.material.shader = newShader;
						}					
					}
				}
				
				if(Main.instance.LeafMovement)
				{
					if(this.gameObject.layer == 10 || this.gameObject.layer == 11) 
					{
						Renderer myRenderer = GetComponent<Renderer>();
						if(null != myRenderer)
						{
							Shader newShader = Shader.Find("GI/XRayTransparentCutOut_iPad3");
							myRenderer.material.shader = newShader;
						}
					}
				}				
			}
				
			if(game.shaderManager.getState() == GrInGameShaderManager.eRenderState.Infrared)
			{
				if(!Main.instance.LeafMovement)
				{
					if(this.gameObject.layer == 10 || this.gameObject.layer == 11) 
					{
						Renderer myRenderer = GetComponent<Renderer>();
						if(null != myRenderer)
						{
							Shader newShader = Shader.Find("GI/InfraredTransparentCutOut");
							myRenderer.material.shader = newShader;
						}
					}
				}
				
				if(Main.instance.LeafMovement)
				{
					if(this.gameObject.layer == 10 || this.gameObject.layer == 11) 
					{
						Renderer myRenderer = GetComponent<Renderer>();
						if(null != myRenderer)
						{
							Shader newShader = Shader.Find("GI/InfraredTransparentCutOut_iPad3");
							myRenderer.material.shader = newShader;
						}
					}
				}				
			}			
		}
	}
	
	void LateUpdate()
	{
		Renderer myRenderer = GetComponent<Renderer>();
		GrCamera rCam = GrSingleton<GrCameraManager>.instance.getActive();
		GrGameCamera rGameCam = rCam as GrGameCamera;
		
		MainGame game = Main.instance.currentGameMode as MainGame;
		
		if(game != null)
		{			
			if(game.shaderManager.getState() == GrInGameShaderManager.eRenderState.Normal)
			{
				//Normal
				if(Main.instance.LeafMovement && !myRenderer.material.shader.name.ToLower().Contains("leafmovement"))
				{
					swapShader();
				}
				else if(!Main.instance.LeafMovement && myRenderer.material.shader.name.ToLower().Contains("leafmovement"))
				{
					swapShader();
				}
			}
			
			if(game.shaderManager.getState() == GrInGameShaderManager.eRenderState.XRay)
			{
				//X-Ray
				if(Main.instance.LeafMovement && !myRenderer.material.shader.name.ToLower().Contains("xraytransparentcutout_ipad3"))
				{
					swapShader();
				}
				else if(!Main.instance.LeafMovement && !myRenderer.material.shader.name.ToLower().Contains("xraytransparentcutout_ipad2"))
				{
					swapShader();
				}		
			}
				
			if(game.shaderManager.getState() == GrInGameShaderManager.eRenderState.Infrared)
			{
				//Infra-Red
				if(Main.instance.LeafMovement && !myRenderer.material.shader.name.ToLower().Contains("infraredtransparentcutout_ipad3"))
				{
					swapShader();
				}
				else if(!Main.instance.LeafMovement && !myRenderer.material.shader.name.ToLower().Contains("infraredtransparentcutout"))
				{
					swapShader();
				}
			}
		}
		
		if(myRenderer != null && rGameCam != null)
		{
			Vector4 v = new Vector4(rGameCam.position.x,rGameCam.position.y,rGameCam.position.z,0.0f);
			// Only the moving-leaf variants, LeafMovement and the two _iPad3 cut-out shaders,
			// receive the inputs below; other shaders get nothing from this block.
			if(myRenderer.material.shader.name.ToLower().Contains("leafmovement") || myRenderer.material.shader.name.ToLower().Contains("xraytransparentcutout_ipad3")
										|| myRenderer.material.shader.name.ToLower().Contains("infraredtransparentcutout_ipad3"))
			{
				mWindSpeed = myRenderer.material.GetFloat("_Speed");
				mAmplitudeOfMovement = myRenderer.material.GetFloat("_Amplitude");
				
				// Each step is direction × frame time × a constant × _Speed, so a _Speed of 0
				// freezes the animation.
				mLeafTime += mLeafTimeDir * Time.deltaTime * 3.142f * mWindSpeed;
			
				// Once the clock passes 1000 or drops below 0, the direction flips. The clock
				// overshoots by at most one step and then heads back, so it stays bounded without
				// a sudden reset.
				if(mLeafTime > 1000.0f || mLeafTime < 0.0f)
				{
					mLeafTimeDir *= -1.0f;
				}
				
				// _PhaseShift is added only to the value sent to the shader, not stored, so
				// materials with different phase shifts sway out of step.
				float phaseShift = myRenderer.material.GetFloat("_PhaseShift");
	
				if(game != null)
				{
					// While paused, mLeafTime still advances above, but nothing is written to the
					// material, so the leaves hold their last pose.
					if(game.getState() != MainGame.eState.Paused)
					{
						myRenderer.material.SetVector("_cameraRight", rCam.getTransform().right);
						myRenderer.material.SetFloat("_leafTime",mLeafTime + phaseShift);
						
						Vector3 windDir = myRenderer.material.GetVector("_WindDirection");
			
						// The Vector4 read from the material loses its w component when assigned
						// to a Vector3. It is then normalised and written back as a unit vector.
						windDir.Normalize();
						myRenderer.material.SetVector("_WindDirection", windDir);
					}
				}
			}
		}
	}
}
