/*
 * Adds a copy of the UIBlocker prefab, if one is set, as a child at this object's local origin.
 */
using UnityEngine;

public class PopUpBlocker : MonoBehaviour {	
	public Transform UIBlocker;
	void Awake() {
		if (UIBlocker != null) { 
			Transform blocker = Instantiate(UIBlocker) as Transform;
			blocker.transform.parent = gameObject.transform;
			blocker.transform.localPosition = new Vector3(0, 0, 0);
		}
	}
}
