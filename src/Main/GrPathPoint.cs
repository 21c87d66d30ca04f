/*
 * Editor behaviour of one route point. It finds its Prev and Next handle children by name and
 * draws its icon and the line between the handles when the parent GrPath allows it. It keeps both
 * handles on one line when one of them is dragged, and it destroys the handles along with itself.
 */
using System;
using UnityEngine;

public class GrPathPoint : MonoBehaviour
{
	public bool snapToGround = false;
	
	private GameObject mPrevPoint = null;
	private GameObject mNextPoint = null;

	/// <summary>
	/// The search includes this object itself; if several children share a name, the last one found
	/// wins.
	/// </summary>
	private void SetControlPoints()
	{
		Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
		foreach( Transform child in childs )
		{
			if (child.name == "Prev")
			{
				mPrevPoint = child.gameObject;
			}
			else if ( child.name == "Next" )
			{
				mNextPoint = child.gameObject;
			}
			else
			{
				continue;
			}
		}
	}

	void OnDestroy()
	{
		if ( mPrevPoint != null )
		{
			Destroy ( mPrevPoint );
		}
		if ( mNextPoint != null )
		{
			Destroy ( mNextPoint );
		}
		mPrevPoint = null;
		mNextPoint = null;
	}

	void OnDrawGizmos ()
	{
		if ( !Globals.sDrawGizmos)
		{
			return;
		}
		if (mPrevPoint == null || mNextPoint == null)
		{
			SetControlPoints();
		}

		if ( transform.parent != null )
		{
			GrPath path = transform.parent.GetComponent( typeof ( GrPath) ) as GrPath;
			if ( path != null && path.mDrawGizmos )
			{
				Gizmos.DrawIcon(transform.position, "/PathImages/PathPoint.png");
				
				if ( path.mDrawControlPoints )
				{
					// The handle line appears only once the GrRenderer singleton exists, which
					// GrPath creates when it draws with z-testing.
					if ( GrSingleton<GrRenderer>.exists() )
					{
						GrSingleton<GrRenderer>.instance.line3d ( mNextPoint.transform.position, mPrevPoint.transform.position, Color.red );
					}
				}
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		if ( !Globals.sDrawGizmos )
		{
			return;
		}
		if ( snapToGround )
		{
			transform.position = Globals.SnapPointToGround ( transform.position );
		}
	}

	/// <summary>
	/// Places the handle opposite the moved one, along the normalized vector and at the moved
	/// handle's distance from the point: if Prev sits 2 units away, Next goes 2 units along the
	/// vector.
	/// </summary>
	public void SetPositionOfOther ( GrControlPoint controlPoint, Vector3 vectorToFootPoint )
	{
		vectorToFootPoint.Normalize();
		Vector3 myPoint = transform.position;
		if ( mPrevPoint == null || mNextPoint == null )
		{
			SetControlPoints();
		}
		if ( controlPoint.name == "Prev" )
		{
			float distance = ( myPoint - mPrevPoint.transform.position ).magnitude;
			mNextPoint.transform.position = myPoint + vectorToFootPoint * distance;
		}
		else
		{
			float distance = ( myPoint - mNextPoint.transform.position ).magnitude;
			mPrevPoint.transform.position =  myPoint + vectorToFootPoint * distance;
		}
	}
	
}
