/*
 * Game mode for viewing a model, which registers its own camera as the active one and moves it
 * from on-screen buttons. Movement requests reach the camera two ways each frame: update reads
 * ModelSelect's button states, and render2d draws labelled boxes and tests the held mouse cursor
 * against matching hit rects. Both call Shift, so their offsets add up until the camera consumes
 * them. lateUpdate then runs the camera manager update, and destroy unregisters the camera.
 */
using UnityEngine;
using System;

public class ModelViewer : GameMode
{
	public ModelViewer()
	{
		Globals.sGameMode = Globals.EGameMode.ModelView;
		
		mModelViewCamera = new ModelViewCamera();
		
		
		// The camera is added under the MODELVIEW slot and made active, so getActive in
		// processInput hands input to it.
		GrCameraManager cm = GrCameraManager.getInstance();
		cm.add( (int)GrCameraManager.eCameraType.MODELVIEW, mModelViewCamera );
		cm.setActive( (int)GrCameraManager.eCameraType.MODELVIEW );
		
		// initialize the ModelSelect class partf of this mode
		ModelSelect ms = ModelSelect.instance;
		if( ms != null )
		{
			ms.init();
		}
		
		//unload assets that we won't need
		GrSingleton<GrResourceManager>.instance.clearAll();
	}
	
	~ModelViewer()
	{
		destroy();
	}
	
	public override void destroy()
	{
		// The null check lets destroy run from both an explicit call and the finalizer; after the
		// first run the reference is null and later calls do nothing.
		if (mModelViewCamera != null)
		{
			GrCameraManager cm = GrCameraManager.getInstance();
			cm.remove( mModelViewCamera );
			mModelViewCamera = null;
		}
	}
	
	public override bool processInput()
	{
		// Only iPhone builds route to the touch handler; every other platform uses processInput.
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			GrCameraManager.instance.getActive().processTouchInput();
		}else
		{
			GrCameraManager.instance.getActive().processInput();
		}
		
		ModelSelect ms = ModelSelect.instance;
		if( ms != null )
		{
			ms.processInput();
		}
		
		return true;
	}
	
	public override void update(float deltaTime)
	{
		ModelSelect ms = ModelSelect.instance;
		
		// Without a spawned model no button is read and this path queues no shift.
		if( ms == null || !ms.isModelSpawned )
		{
			return;	
		}
		
		// The else-if chain applies at most one direction per frame, taking the first active
		// button in the order top, bottom, left, right, forward, backward.
		if( ms.topButton.controlState == UIButton.CONTROL_STATE.ACTIVE )
		{
			mModelViewCamera.Shift( -1 * Vector3.up );
		}
		else if( ms.bottomButton.controlState == UIButton.CONTROL_STATE.ACTIVE )
		{
			mModelViewCamera.Shift( Vector3.up );
		}
		else if( ms.leftButton.controlState == UIButton.CONTROL_STATE.ACTIVE )
		{
			mModelViewCamera.Shift( -1 * Vector3.left );
		}
		else if( ms.rightButton.controlState == UIButton.CONTROL_STATE.ACTIVE )
		{
			mModelViewCamera.Shift( Vector3.left );
		}
		else if( ms.forwardButton.controlState == UIButton.CONTROL_STATE.ACTIVE )
		{
			mModelViewCamera.Shift( Vector3.forward );
		}
		else if( ms.backwardButton.controlState == UIButton.CONTROL_STATE.ACTIVE )
		{
			mModelViewCamera.Shift( -1 * Vector3.forward );
		}
	}
	
	public override void lateUpdate()
	{
		base.lateUpdate();
		
		GrCameraManager.getInstance().update();
	}
	
	public override void render3d()
	{
	}
	
	public override void render2d()
	{
		renderButtons();
	}
	
	void renderButtons()
	{
		GrGui gui = GrGui.getInstance();
		// Layout example with a virtual width of 1400: w at x 1000, y 10; s at y 130; a and d at y
		// 70, x 940 and 1060; z+ at x 840, y 10. Each box is 60 by 60.
		Rect topButtonRect = new Rect( gui.getVirtualWidth() / 1.4f, 10 , 60, 60);
		Rect topHitRect = new Rect( gui.getVirtualWidth() / 1.4f, 10 , 60, 60);			/// for some reason the rect collider doesn't work as usual with these rects coordinates
                                                                                        ///hitRect was created for all the 3d stuffs
		GUI.Box( topButtonRect, " w " );
		
		topButtonRect.y += 120;
		Rect bottomHitRect = new Rect( gui.getVirtualWidth() / 1.4f, 130 , 60, 60);
		GUI.Box( topButtonRect, " s " );
		
		
		topButtonRect.y -= 60;
		topButtonRect.x -= 60;
		Rect leftHitRect = new Rect( gui.getVirtualWidth() / 1.4f - 60, 70 , 60, 60);
		GUI.Box( topButtonRect, " a " );
		
		topButtonRect.x += 120;
		Rect rightHitRect = new Rect( gui.getVirtualWidth() / 1.4f + 60, 70 , 60, 60);
		GUI.Box( topButtonRect, " d " );	
		
		topButtonRect.x = gui.getVirtualWidth() / 1.4f - 160;
		topButtonRect.y = 10;
		Rect zForwardHitRect = new Rect( gui.getVirtualWidth() / 1.4f - 160, 10 , 60, 60);
		GUI.Box( topButtonRect, " z+ " );	
		
		topButtonRect.y = 80;
		Rect zBackwardHitRect = new Rect( gui.getVirtualWidth() / 1.4f - 160, 70 , 60, 60);
		GUI.Box( topButtonRect, " z- " );	
		
		// While the left mouse button is held, the first hit rect that contains the cursor queues
		// one shift per frame.
		if ( Input.GetMouseButton( 0 ) )
		{
			Vector2 cursorScreenPosition = GrGui.getInstance().getCursorPosition();
			// process each option	
			if( topHitRect.Contains( cursorScreenPosition ) )
			{
				mModelViewCamera.Shift( -1 * Vector3.up );
			}
			else if( bottomHitRect.Contains( cursorScreenPosition ) )
			{
				mModelViewCamera.Shift( Vector3.up );
			}
			else if( leftHitRect.Contains( cursorScreenPosition ) )
			{
				mModelViewCamera.Shift( -1 * Vector3.left );
			}
			else if( rightHitRect.Contains( cursorScreenPosition ) )
			{
				mModelViewCamera.Shift( Vector3.left );
			}
			else if( zForwardHitRect.Contains( cursorScreenPosition ) )
			{
				mModelViewCamera.Shift( Vector3.forward );
			}
			else if( zBackwardHitRect.Contains( cursorScreenPosition ) )
			{
				mModelViewCamera.Shift( -1 * Vector3.forward );
			}
		}
	}
	#region members
	ModelViewCamera mModelViewCamera;
	#endregion members
}
