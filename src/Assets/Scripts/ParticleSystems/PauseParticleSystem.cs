/*
 * Mirrors the main game's pause state onto this object's particles. On Paused it pauses the
 * ParticleSystem and disables the legacy ParticleEmitter, and on Running or MatingCall it resumes
 * them. One flag records whether they are paused, so each transition acts once rather than every
 * frame.
 */
using UnityEngine;
 
 public class PauseParticleSystem : MonoBehaviour 
 {
     bool pauseParticle = false;
	 ParticleSystem particleSystem = null;
	 ParticleEmitter particleEmitter = null;
     // Use this for initialization
     void Start () 
     {
     	particleSystem = GetComponent<ParticleSystem>();
     	particleEmitter = GetComponent<ParticleEmitter>();
     }	
     	
     // Update is called once per frame
     void Update ()
     {
         if( enabled && gameObject != null )
         {
	     	// The as cast yields null outside MainGame, which skips both blocks.
	     	MainGame lMainGame = Main.instance.currentGameMode as MainGame;
	     	// Components are looked up again while missing, so ones added after Start are still
	     	// found.
	     	if( particleSystem == null )
	     	{
	     		particleSystem = GetComponent<ParticleSystem>();
	     	}
	     	if( particleEmitter == null )
	     	{
	     		particleEmitter = GetComponent<ParticleEmitter>();
	     	}
	     	
	     	// The same pauseParticle flag guards this block and the emitter block below.
	     	if( lMainGame != null && particleSystem != null )
	     	{
	            if( pauseParticle == true )
	            {
	                // States other than Paused, Running and MatingCall leave the particles as they
	                // are.
	                if( lMainGame.getState() == MainGame.eState.Running || lMainGame.getState() == MainGame.eState.MatingCall )
	                {
	                    pauseParticle = false;
	                    particleSystem.Play( true );
	                }
	            }
	            if( pauseParticle == false && lMainGame.getState() == MainGame.eState.Paused )
	            {
	                pauseParticle = true;
	                particleSystem.Pause( true );
	            }
	     	}
	     	if( lMainGame != null && particleEmitter != null )
	     	{		
	            if( pauseParticle == true )
	            {
	                if( lMainGame.getState() == MainGame.eState.Running || lMainGame.getState() == MainGame.eState.MatingCall )
	                {
	                    pauseParticle = false;
	                    particleEmitter.enabled = true;
	                }
	            }
	            if( pauseParticle == false && lMainGame.getState() == MainGame.eState.Paused )
	            {
	                pauseParticle = true;
	                particleEmitter.enabled = false;
	            }      		
	     	}
         }
     }
 }
