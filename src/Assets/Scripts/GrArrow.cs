/*
 * Wraps a game object as an arrow stuck where it hit. It is placed at the hit point, faces the
 * flight direction and is parented to the hit object so it moves with it.
 */
using UnityEngine;

public class GrArrow 
{
	private RaycastHit mHitInfo;

	private GrGameObject mGameObject;
	private float mArrowSpeed = 30f;


	public GrArrow( GrGameObject obj, GameObject hitObject, Vector3 hitPosition, Vector3 arrowDirection)
	{
		mGameObject = obj;
		mGameObject.setPosition(hitPosition);
		mGameObject.setRotation( Quaternion.LookRotation(arrowDirection));
		mGameObject.setTransformParent(hitObject.transform);
	}

	public void update( float deltaTime )
	{

	}
	
	public void destroy()
	{
		if ( mGameObject != null )
		{
			// Only the wrapped object is destroyed; mGameObject keeps its reference.
			mGameObject.destroy();
		}
	}
	
	public GrGameObject grGameObject
	{
		get { return mGameObject; }
	}
}
