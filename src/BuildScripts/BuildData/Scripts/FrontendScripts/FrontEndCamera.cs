/*
 * Adds no behaviour to GrCamera; FrontEnd and FrontEndLodge each put one in camera slot 2.
 */
using UnityEngine;
	

public class FrontEndCamera : GrCamera
{	
	public FrontEndCamera()
	{
		
	}
	
	~FrontEndCamera()
	{
	}
}
