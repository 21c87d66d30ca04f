/*
 * Turns a radial drag on a knob into a zoom value. The pointer's angle around the screen centre
 * sets the knob rotation, which is clamped between zAngleMin and the angle for zoomMax. The full
 * zAngleRange spans zoomMin to zoomCap, so the reachable part is a fraction of it. Zoom is
 * recomputed from the clamped angle, displayed, and passed to onZoomChanged.
 */
using UnityEngine;

public class ZoomBarScript : MonoBehaviour {
	public float zoomMin;
	public float zoomMax = 20f;
	public float zoomCap = 32f;
	public float zoom;
	public UIButton zoomKnob;
	public UIButton zoomBar;
	public SpriteText zoomText;
	public float zAngleRange = 90;
	public float zAngleMin;
	public float zAngleOffset = -15;
	public delegate void OnZoomChanged(float zoom, float zoomAsPercentage);
	public OnZoomChanged onZoomChanged;

	ProgressMeterRadial zoomAccess;
	
	void Start ()
	{
		zoomKnob.AddInputDelegate(inputEvent);
		zoomBar.AddInputDelegate(inputEvent);
		zoomAccess = zoomBar.gameObject.GetComponent<ProgressMeterRadial>();
		
		UpdateZoomRange();
	}
	
	public void UpdateZoomRange() {
		if (zoomAccess != null) {
			// Fraction of the dial that can be reached, e.g. min 0, max 20, cap 32 gives 0.625.
			float zoomProg = (zoomMax - zoomMin) / (zoomCap - zoomMin);
			zoomAccess.Value = zoomProg;
		}
	}
	
	void inputEvent(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG || ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			zoomKnob.transform.parent.transform.localEulerAngles = (Mathf.Repeat(Mathf.Atan2((float)(ptr.devicePos.y-Screen.height/2), (float)(ptr.devicePos.x-Screen.width/2))*Mathf.Rad2Deg, 360)+zAngleOffset)*Vector3.forward;

			float zAngle = zoomKnob.transform.parent.transform.localEulerAngles.z;
			
			// Angle matching zoomMax, e.g. 90 * 20/32 = 56.25 degrees with a zero minimum.
			float angleTop = zAngleMin + zAngleRange * (zoomMax-zoomMin)/(zoomCap-zoomMin);
			// Euler angles read back as 0 to 360, so values above 180 are made negative before
			// clamping.
			if (zAngle > 180) {
				zAngle = -360 + zAngle;
			}
			
			zAngle = Mathf.Clamp(zAngle, zAngleMin, angleTop);
			
			// E.g. 45 degrees with a 90-degree range, min 0 and cap 32 gives zoom 16, and a
			// percentage of 16/20 = 0.8 for the callback.
			zoom = (zAngle - zAngleMin) / zAngleRange * (zoomCap-zoomMin) + zoomMin;
			
			zoomKnob.transform.parent.transform.localEulerAngles = zAngle*Vector3.forward;

			refreshText();
			
			if (onZoomChanged != null) {
				onZoomChanged(zoom, (zoom-zoomMin)/(zoomMax-zoomMin));
			}
		}
	}
	
	public void setZoomByPercentage (float zoomPercent) {
		// Percentage is relative to zoomMax, not zoomCap: 0.5 gives zoom 10 and a knob angle of
		// 10/32 * 90 = 28.125 degrees.
		zoom = zoomPercent * (zoomMax - zoomMin) + zoomMin;
		
		zoomKnob.transform.parent.transform.localEulerAngles = (zoom-zoomMin)/(zoomCap-zoomMin)*zAngleRange * Vector3.forward;
		
		refreshText();
	}
	
	public void setZoom (float newZoom) {
		zoom = newZoom;
		
		zoomKnob.transform.parent.transform.localEulerAngles = (zoom-zoomMin)/(zoomCap-zoomMin)*zAngleRange * Vector3.forward;
		
		refreshText();
	}
	
	void refreshText () {		
		// The "##" format prints nothing for a rounded zoom of 0, leaving just "x".
		zoomText.Text = Mathf.RoundToInt(zoom).ToString("##") + "x";
	}
	
	
}
