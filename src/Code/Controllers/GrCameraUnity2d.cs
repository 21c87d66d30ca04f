/*
 * Forces the attached camera to be orthographic with size Globals.sOrthoGraphicSize, at start and
 * again every frame, so later changes to that value take effect; the aspect is only logged.
 */
using UnityEngine;

public class GrCameraUnity2d : MonoBehaviour {
	
	void Start () {	
		
		Camera camera = gameObject.camera;
		camera.orthographic= true;
		float thisAspect = (float)Screen.width/(float)Screen.height;
		camera.orthographicSize = (float)Globals.sOrthoGraphicSize;
		GrDebug.log("camera aspect: " +camera.aspect +" screen aspect: "+thisAspect +" size:"+camera.orthographicSize);
	}
	
	void Update () {
		
		Camera camera = gameObject.camera;
		camera.orthographic= true;
		camera.orthographicSize = (float)Globals.sOrthoGraphicSize;		
	}
}
