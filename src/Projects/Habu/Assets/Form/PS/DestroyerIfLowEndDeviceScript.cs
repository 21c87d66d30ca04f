/*
 * Destroys its GameObject at Start on an exactly 480×320 screen and, with m_destroyIfNoChildren
 * set, on any frame once no children remain.
 */
using UnityEngine;

public class DestroyerIfLowEndDeviceScript : MonoBehaviour
{
	public bool m_destroyIfNoChildren;
	
	// Use this for initialization
	void Start()
	{
		bool willDestroy = false;
		
		// nifty hack foo
		if(Screen.width == 480 && Screen.height == 320)
		{
			willDestroy = true;
		}

		if(willDestroy)
		{
			Destroy(gameObject);
		}
	}

	void Update()
	{
		if (m_destroyIfNoChildren && transform.childCount < 1)
			Destroy(gameObject);
	}
}
