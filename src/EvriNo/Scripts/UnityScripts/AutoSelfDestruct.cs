using UnityEngine;

public class AutoSelfDestruct : MonoBehaviour {
	public float delay = 1f;

	// Use this for initialization
	void Start () {
		// Invoke finds the method by name, so renaming iDie silently stops the destroy.
		Invoke("iDie",delay);
	}
	
	void iDie(){
		Destroy(gameObject);
	}
}
