/*
 * Wraps a pen object and answers geometric questions from four corner points made by GrPenManager,
 * cached until the pen is moved. Containment sums the angles the sides subtend at a point.
 * Distance to a wall is found either by stepping or by casting against planes. Ground snapping
 * uses only the colliders found under the corners when the pen was built.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GrPen
{

	public float distanceFromCamera
	{
		get { return mDistanceFromCamera; }
		set { mDistanceFromCamera = value; }
	}

	public GrAnimal animal
	{
		get { return mAnimal; }
		set { mAnimal = value; }
	}
	
	public enum eRange
	{
		None,
		Near,
		Middle,
		Far
	}

	public eRange range
	{
		get { return mRange; }
		set { mRange = value; }
	}

	public GameObject gameObject
	{
		get { return mGameObject; }
	}
	
	/// <summary>
	/// Casts a ray straight down from each corner and keeps each distinct collider hit;
	/// snapPointToGround later tests only these.
	/// </summary>
	public GrPen (GameObject gameObject)
	{
		mGameObject = gameObject;
		getCornerPoints();

		List<Collider> colliders = new List<Collider>();

		for( int i=0;i<mCornerPoints.Length;i++)
		{
			RaycastHit info;
			Ray ray = new Ray( mCornerPoints[i], Vector3.down);
			if ( Physics.Raycast ( ray, out info ) )
			{
				if ( !colliders.Contains ( info.collider ) )
				{
					colliders.Add ( info.collider );
				}
			}
		}

		mMeshColliders = colliders.ToArray();
	}

	~ GrPen()
	{
		
	}
	
	/// <summary>
	/// After this, members that read the pen's GameObject can no longer be used.
	/// </summary>
	public void destroy()
	{
		if ( mGameObject != null )
		{
			GameObject.Destroy ( mGameObject );
		}
		mGameObject = null;
		mMeshColliders = null;
		mAnimal = null;
	}

	public Vector3 getPosition ()
	{
		return mGameObject.transform.position;
	}

	public Quaternion getRotation ()
	{
		return mGameObject.transform.rotation;
	}
	
	public void render3d()
	{
	}

	public int getInstanceId()
	{
		return mGameObject.GetInstanceID();
	}

	public string name
	{
		get { return mGameObject.name; }
	}

	/// <summary>
	/// Inside a convex four-cornered pen the sides subtend angles that add to 360 degrees, and
	/// outside they add to less; 359 absorbs rounding. From the centre of a square each side gives
	/// 90, for 360 in total.
	/// </summary>
	public bool containsPoint ( Vector3 point)
	{
		if ( getTotalDiagonalAngle ( point ) > 359 )
		{
			return true;	
		}
		return false;
	}

	/// <summary>
	/// Steps outward by 0.2 times the direction's length until the probe leaves the pen, so the
	/// result rounds up to a whole step: a wall 0.5 away gives 0.6. A start outside the pen returns
	/// one step.
	/// </summary>
	public float getDisanceInDirection ( Vector3 direction, Vector3 origin )
	{
		Vector3 tempOrigin = origin + direction * 0.2f;
		while( containsPoint ( tempOrigin ) )
		{
			tempOrigin += direction * 0.2f;
		}
		float distance = ( tempOrigin - origin ).magnitude;
		return distance;
	}
	
	/// <summary>
	/// For a rectangle, the plane through corner i whose normal runs along the edge to the next
	/// corner contains the neighbouring side, so the four planes are the walls. The nearest forward
	/// hit wins, with 100 when none is hit.
	/// </summary>
	public float getDisanceInDirectionWithRayCast ( Vector3 direction, Vector3 origin )
	{
		Vector3[] cornerPoints = getCornerPoints();
		Ray ray = new Ray(); ray.direction = direction; ray.origin = origin;
		float minDistance = 100f;

		for( int i=0; i<cornerPoints.Length; i++)
		{
			int next = i+1 > 3 ? 0: i+1;
			Vector3 dir = cornerPoints[i] - cornerPoints[next];
			dir.y = 0;
			dir.Normalize();
			Plane plane = new Plane( dir, cornerPoints[i] );
			float distance;
			if ( plane.Raycast ( ray, out distance ) )
			{
				if ( distance < minDistance )
				{
					minDistance = distance;
				}
			}
		}


		Debug.DrawLine( origin, ray.GetPoint(minDistance), Color.yellow);
		return minDistance;
	}

	/// <summary>
	/// Lowers the point by the distance to the first stored collider hit below it within 100 units;
	/// with no colliders or no hit, the point comes back unchanged.
	/// </summary>
	public Vector3 snapPointToGround(Vector3 point)
	{
		Vector3 snapPoint = point;
		if ( mMeshColliders != null && mMeshColliders.Length > 0 )
		{
			Ray ray = new Ray();
			ray.origin = point;
			ray.direction = Vector3.down;
			RaycastHit info;
			float distance = 100f;
			for( int i=0;i<mMeshColliders.Length;i++)
			{
				if ( mMeshColliders[i].Raycast ( ray, out info, distance ) )
				{
					snapPoint += Vector3.down * info.distance;
					break;
				}
			}
		}
		return snapPoint;
	}

	public Vector3[] getCornerPoints()
	{
		if ( mCornerPoints == null )
		{
			mCornerPoints = GrPenManager.generateCornerPoints ( mGameObject );
		}

		return mCornerPoints;
	}

	/// <summary>
	/// Picks a point between 30% and 70% along each of two edges from corner 0, so a 10-unit edge
	/// gives 3 to 7 and the point stays clear of the walls.
	/// </summary>
	public Vector3 getRandomPositionInPen ()
	{
		Vector3[] cornerPoints = getCornerPoints();

		Vector3 directionLeftToRight = cornerPoints[3] - cornerPoints[0];
		float magLtoR = directionLeftToRight.magnitude;
		directionLeftToRight.Normalize();

		Vector3 directionBackToFront = cornerPoints[1]- cornerPoints[0];
		float magBtoF = directionBackToFront.magnitude;
		directionBackToFront.Normalize();

		Vector3 pointX = cornerPoints[0] + (directionLeftToRight * magLtoR * UnityEngine.Random.Range(0.3f, 0.7f) );
		Vector3 pointXY = pointX + ( directionBackToFront * magBtoF * UnityEngine.Random.Range(0.3f, 0.7f));
		return pointXY;
	}

	/// <summary>
	/// Judged from the object's local x and z scale alone, not from the corner points.
	/// </summary>
	public bool canWalk
	{
		get {
			if ( mGameObject.transform.localScale.x >= 5 &&
			    mGameObject.transform.localScale.z >= 5 )
			{
				return true;
			}
			return false;
		}
	}

	public bool canRotate
	{
		get {
			if ( mGameObject.transform.localScale.x >= 8 &&
			    mGameObject.transform.localScale.z >= 8 )
			{
				return true;
			}
			return false;
		}
	}

	public Vector3 position
	{
		get
		{
			return mGameObject.transform.position;
		}
		set
		{
			mGameObject.transform.position = value;
			mCornerPoints = null;
			getCornerPoints();
		}
	}
	
	private float getTotalDiagonalAngle( Vector3 point)
	{
		Vector3 penPoint = mGameObject.transform.position;
		// Heights are flattened so only horizontal angles count.
		point.y = penPoint.y;
		Vector3[] cornerPoints = getCornerPoints();

		Vector3 A = cornerPoints[3] - point;
		A.y = 0;
		A.Normalize();
		Vector3 B = cornerPoints[0] - point;
		B.y = 0;
		B.Normalize();
		float angle = Vector3.Angle( A, B);
		for ( int i=0; i < cornerPoints.Length - 1; i ++)
		{
			A = cornerPoints[i] - point;
			A.y = 0;
			A.Normalize();
			B = cornerPoints[i+1] - point;
			B.y = 0;
			B.Normalize();
			angle += Vector3.Angle( A, B);
		}
		return angle;
	}

	private float mDistanceFromCamera = 0.0f;
	private GameObject mGameObject;
	private Vector3[] mCornerPoints;
	
	private GrAnimal mAnimal;
	private GrPen.eRange mRange;

	private Collider[] mMeshColliders;


}
