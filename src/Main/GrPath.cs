/*
 * Holds a route made of child objects, each with Prev and Next handle children, and evaluates it
 * as a chain of cubic Bezier segments over a time running from 0 to 1. setupPath rebuilds the
 * ordered point list from the hierarchy and must run before getPointAtTime or the start and end
 * queries, because they index that list. Reversing swaps the handles and the sort order.
 * addPathPoint adds temporary points that removePathPoints strips again. Animals registered on the
 * path decide, through canMove, whether a reversal is allowed, and pens are looked up through the
 * Adventure mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GrPath : MonoBehaviour
{
	public bool mDrawGizmos = true;
	public bool mDrawControlPoints = true;
	public float mSecondsForFullLoop = 10.0f;
	public bool mEnableDistanceCalculations = false;
	public bool mIsLoop = false;
	public bool mZTestEnabled = true;
	private List<PathPoint> mPathPoints = new List<PathPoint>();

	public bool mIsAttackPath = false;
	public bool mIsAmbientPath = false;
	
	private const int NumberOfArray = 1000;
	private float[] distanceArray = new float[NumberOfArray];
	private float[] timeArray = new float[NumberOfArray];
	private float MaxDistance = 0;
	/// <summary>
	/// Equals 1 / NumberOfArray and is the time step of every sampling loop below, so each full
	/// pass takes about 1000 samples.
	/// </summary>
	private const float OneOverNum = 0.001f;
	public Color mColor;
	
	/// <summary>
	/// When true, setupPath swaps the Prev and Next handles and sorts points in descending name
	/// order, so the same hierarchy is travelled the other way.
	/// </summary>
	private bool mIsBackward = false;
	
	private float mAngleForAnimal = 10f;

	/// <summary>
	/// Points made by addPathPoint, kept so removePathPoints can take out and destroy exactly
	/// those.
	/// </summary>
	private List<PathPoint> mAddedPoints = new List<PathPoint>();
	
	public GameObject mDestinationPen;

	public GameObject mFeedingPen;
	

	/// <summary>
	/// Wraps one route point and the transforms of its two handles; the handle getters need
	/// prevPoint and nextPoint to have been set by setupPath or addPathPoint.
	/// </summary>
	internal class PathPoint
	{
		internal GameObject mPoint;
		internal Transform mPointTransform;

		internal Transform nextPoint;
		internal Transform prevPoint;

		internal PathPoint( GameObject point)
		{
			mPoint = point;
			mPointTransform = point.transform;
		}
		internal Vector3 getPosition()
		{
			return mPointTransform.position; 
		}
		internal Vector3 getPrevPointPosition()
		{
			return prevPoint.position;
		}
		internal Vector3 getNextPointPosition()
		{
			return nextPoint.position;
		}

	}

	public Vector3 getStartPoint()
	{
		return mPathPoints[0].getPosition();
	}

	public Vector3 getStarDirection()
	{
		// Horizontal unit tangent at the first point, from its incoming handle to its outgoing
		// one; in backward mode the handles are already swapped.
		Vector3 dirPos = ( mPathPoints[0].getNextPointPosition() - mPathPoints[0].getPrevPointPosition() );
		dirPos.y = 0;
		dirPos.Normalize();
		return dirPos;
	}

	public GameObject getFirstPoint()
	{
		return mPathPoints[0].mPoint;
	}

	public GameObject getLastPoint()
	{
		return mPathPoints[ mPathPoints.Count-1 ].mPoint;
	}
	public Vector3 getEndPoint()
	{
		return mPathPoints[ mPathPoints.Count-1 ].getPosition();
	}

	public bool isNearToAnyPointByDistance( Vector3 pointPosition, float distance )
	{
		for( int i=0;i<mPathPoints.Count;i++)
		{
			if ( Vector3.Distance ( pointPosition, mPathPoints[i].mPoint.transform.position ) < distance )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Steps t by 0.001 until the straight-line distance from the start point reaches the requested
	/// distance, so on a curving or looping path this is not arc length. Returns 0, the start time,
	/// when no sample gets that far.
	/// </summary>
	public float getTimeForDistance ( float distance )
	{
		Vector3 startPoint = getStartPoint();
		float t = 0;
		while( t <= 1)
		{
			t += OneOverNum;
			if ( Vector3.Distance ( getPointAtTime ( t ), startPoint ) >= distance )
			{
				return t;
			}
		}
		return 0;
	}

	public void addPathPoint( Vector3 position, Vector3 direction, float step, string name, bool isEnd )
	{
		GameObject newPathPoint = new GameObject( name );
		newPathPoint.AddComponent<GrPathPoint>();
		newPathPoint.transform.position = position;
		newPathPoint.transform.parent = gameObject.transform;
		if (isBackward )
		{
			direction *= -1;
		}

		// Handles sit step units before and after the point along the direction; as children they
		// keep these offsets when the point is moved below.
		GameObject prevPoint = new GameObject( "Prev" );
		prevPoint.AddComponent<GrControlPoint>();
		prevPoint.transform.position = position - ( direction * step );
		prevPoint.transform.parent = newPathPoint.transform;
		GameObject nextPoint = new GameObject( "Next" );
		nextPoint.AddComponent<GrControlPoint>();
		nextPoint.transform.position = position + ( direction * step );
		nextPoint.transform.parent = newPathPoint.transform;
		// A point whose name contains end1 is lowered by a fixed offset instead of being snapped
		// to the ground.
		if ( name.Contains ("end1") )
		{
			newPathPoint.transform.position = position + Vector3.down * 1.62f;
		}
		else
		{
			newPathPoint.transform.position = Globals.SnapPointToGround(newPathPoint.transform.position);
		}

		PathPoint pathPoint = new PathPoint( newPathPoint );
		if ( prevPoint != null )
		{
			pathPoint.prevPoint = prevPoint.transform;
		}
		if ( nextPoint != null )
		{
			pathPoint.nextPoint = nextPoint.transform;
		}

		// End points are appended and others go to the front, without sorting, so the order of
		// calls sets the order among added points.
		if ( isEnd )
		{
			mPathPoints.Add ( pathPoint );

		}
		else
		{
			mPathPoints.Insert ( 0, pathPoint );
		}
		
		mAddedPoints.Add ( pathPoint );
		
	}

	/// <summary>
	/// Forward travel heads to the destination pen and backward travel to the feeding pen. Outside
	/// Adventure mode, or when the matching pen object is unset, the result is null. Pens are found
	/// by GameObject instance ID.
	/// </summary>
	public GrPen getDestinationPen()
	{
		if ( mIsBackward )
		{
			if ( Globals.sGameMode == Globals.EGameMode.Adventure && (mFeedingPen != null ) )
			{
				Adventure adventure = Main.instance.currentGameMode as Adventure;
				return adventure.getPenById( mFeedingPen.GetInstanceID ( ) );
			}
		}
		else
		{
			if ( Globals.sGameMode == Globals.EGameMode.Adventure && (mDestinationPen != null ) )
			{
				Adventure adventure = Main.instance.currentGameMode as Adventure;
				return adventure.getPenById( mDestinationPen.GetInstanceID ( ) );
			}
		}
		return null;
	}

	public GrPen getFeedingPen()
	{
		if ( Globals.sGameMode == Globals.EGameMode.Adventure && (mFeedingPen != null ) )
		{
			Adventure adventure = Main.instance.currentGameMode as Adventure;
			return adventure.getPenById( mFeedingPen.GetInstanceID ( ) );
		}
		return null;
	}
	
	/// <summary>
	/// DestroyImmediate removes the objects at once, so the setupPath run by reverse(false) does
	/// not find them again as children. If reverse returns early, for example while canMove is
	/// false, the path stays backward.
	/// </summary>
	public void removePathPoints()
	{
		for ( int i=0; i<mAddedPoints.Count; i ++ )
		{
			mPathPoints.Remove ( mAddedPoints[i] );
			DestroyImmediate ( mAddedPoints[i].mPoint );
		}
		if ( mIsBackward )
		{
			reverse ( false );
		}
		mAddedPoints.Clear();
	} 

	public bool isBackward
	{
		get { return mIsBackward; }
	}

	public float angleForAnimal
	{
		get { return mAngleForAnimal; }
		set { mAngleForAnimal = value; }
	}

	/// <summary>
	/// Wraps t into 0..1, so -0.25 becomes 0.75, then picks a segment and a local time. An open
	/// path with 4 points has 3 segments: t = 0.5 gives 1.5, so segment 1 with localT 0.5, blending
	/// point 1, its Next handle, point 2's Prev handle and point 2. A loop with 4 points has 4
	/// segments: t = 0.9 gives segment 3, and the following index 4 wraps to point 0.
	/// </summary>
	public Vector3 getPointAtTime ( float t )
	{
		t %= 1.0f;
		if ( t < 0.0f )
		{
			t = 1f + t;
		}
		
		int length = 1;
		if ( mIsLoop )
		{
			length = mPathPoints.Count;
		}
		else
		{
			length = mPathPoints.Count - 1;
		}
		
		
		int arrayIndex = Mathf.FloorToInt(t * length);
		
		float localT = ( t * length ) - arrayIndex;

		Vector3 p0 = mPathPoints[ CheckWithinArray( arrayIndex, mPathPoints.Count ) ].getPosition();
		Vector3 p1 = mPathPoints[ CheckWithinArray( arrayIndex, mPathPoints.Count ) ].getNextPointPosition();
		Vector3 p2 = mPathPoints[ CheckWithinArray( arrayIndex + 1, mPathPoints.Count ) ].getPrevPointPosition();		
		Vector3 p3 = mPathPoints[ CheckWithinArray( arrayIndex + 1, mPathPoints.Count ) ].getPosition();
		
		return DoBezierFor4Points ( localT, p0, p1, p2, p3 );
	}

	/// <summary>
	/// Ignored on attack paths, when already in the requested direction, or while canMove is false;
	/// otherwise the point list is rebuilt.
	/// </summary>
	public void reverse(bool flag)
	{
		if ( mIsAttackPath )
		{
			return;
		}
		if ( mIsBackward == flag )
		{
			return;
		}
		if ( !canMove )
		{
			return;
		}
		mIsBackward = flag;
		setupPath();

	}

	public void setupPath()
	{
		mPathPoints.Clear();
			
		// The result includes this object and all deeper transforms; only direct children become
		// route points.
		List<Component> temp = new List<Component>( GetComponentsInChildren ( typeof( Transform ) ) );
		List<Transform> pointsInChildren = temp.ConvertAll<Transform> ( delegate(Component c) 
		                                                               {
			return (Transform)c; 
		} );

		for( int i=0;i<pointsInChildren.Count;i++)
		{
			if ( pointsInChildren[i].parent != null )
			{
				if ( pointsInChildren[i].parent.gameObject == gameObject )
				{
					PathPoint pp = new PathPoint( pointsInChildren[i].gameObject );	
					mPathPoints.Add ( pp );
				}
			}
		}

		// Backward mode reads each point's Next child as its incoming handle and its Prev child as
		// its outgoing one, which reverses every segment's tangents.
		string prev = "Prev";
		string next = "Next";

		if ( mIsBackward )
		{
			prev = "Next";
			next = "Prev";
		}

		for( int i=0;i<mPathPoints.Count;i++)
		{
			for( int j=0;j<pointsInChildren.Count;j++)
			{
				if ( pointsInChildren[j].parent != null )
				{
					if ( pointsInChildren[j].parent.gameObject == mPathPoints[i].mPoint )
					{
						if ( pointsInChildren[j].name == prev )
						{
							mPathPoints[i].prevPoint = pointsInChildren[j];
						}
						else
						{
							if ( pointsInChildren[j].name == next )
							{
								mPathPoints[i].nextPoint = pointsInChildren[j];
							}
						}
					}
				}
			}
		}
		// Route order comes only from the point names, compared as strings, so Point10 sorts
		// before Point2.
		if ( mIsBackward )
		{
			mPathPoints.Sort ( delegate(PathPoint a, PathPoint b) {
				return b.mPoint.name.CompareTo( a.mPoint.name); } );
		}
		else
		{
			mPathPoints.Sort ( delegate(PathPoint a, PathPoint b) {
				return a.mPoint.name.CompareTo( b.mPoint.name); } );

		}
		
	}

	/// <summary>
	/// Wraps an index past the end back to the start; with a count of 4, index 4 becomes 0.
	/// </summary>
	int CheckWithinArray ( int x, int c )
	{
		if ( x >= c )
		{
			return x % c;
		}
		return x;
	}

	/// <summary>
	/// Cubic Bezier in Bernstein form: t = 0 gives p0 and t = 1 gives p3, while p1 and p2 only
	/// shape the curve.
	/// </summary>
	private Vector3 DoBezierFor4Points ( float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
    	Vector3 Position = Vector3.zero;
		float invert = 1 - t;
        Position += p0 * invert * invert * invert;
        Position += p1 * t * 3f * invert * invert;
        Position += p2 * 3f * t * t * invert;
        Position += p3 * t * t * t;
		return Position;
	}

	/// <summary>
	/// Wraps the distance into 0..MaxDistance and returns the time of the first table entry whose
	/// distance exceeds it, or the last entry's time.
	/// </summary>
	private float FindTimePointAlongeSplineAtDistance(float distance)
	{
		distance %= MaxDistance;
		if ( distance < 0 )
		{
			distance = MaxDistance + distance;	
		}
		float time = 0;
		for( int i=0;i<NumberOfArray;i++)
		{
			time = timeArray[i];
			if ( distance < distanceArray[i] )
			{
				break;
			}
		}
		return time;
	}

	/// <summary>
	/// Reverse lookup: the distance of the first entry whose time exceeds the wrapped time, or the
	/// last entry's distance.
	/// </summary>
	private float LookupDistanceOfExistingTime ( float time)
	{
		time %= 1.0f;
		float distance = 0;
		for( int i=0; i<NumberOfArray; i++)
		{
			distance = distanceArray[i];
			if ( time < timeArray[i] )
			{
				break;
			}
		}
		return distance;
	}

	/// <summary>
	/// In Adventure mode, any registered animal blocks a change. In Stampede mode, only a running
	/// animal whose escapeTime is under 0.3 seconds (0.1 for ambient animals) blocks it. Other
	/// modes and an empty list allow it.
	/// </summary>
	public bool canMove
	{
		get {
			if ( mAnimalsInPath != null && mAnimalsInPath.Count > 0 )
			{
				if ( Globals.sGameMode == Globals.EGameMode.Adventure )
				{
					return false;
				}
				if ( Globals.sGameMode == Globals.EGameMode.Stampede )
				{
					for( int i=0;i<mAnimalsInPath.Count;i++)
					{
						GrAnimal animal = mAnimalsInPath[i];
						float secs = 0.3f;
						if ( animal.data.isAmbient )
						{
							secs = 0.1f;
						}
						if ( animal.getState() == GrAnimal.eState.RUN && animal.escapeTime < secs )
						{
							return false;		
						}
					}
				}
			}
			return true;
		}
	}

	List<GrAnimal> mAnimalsInPath = new List<GrAnimal>();

	public void addAnimal ( GrAnimal animal )
	{
		mAnimalsInPath.Add ( animal );
	}

	public void removeAnimal ( GrAnimal animal )
	{
		mAnimalsInPath.Remove ( animal );
	}

	/// <summary>
	/// Approximates the remaining arc length by summing chords between samples 0.001 apart until t
	/// passes 0.99; from time 0.5 that is about 490 chords.
	/// </summary>
	public float getDistanceToEndFromPoint (float time)
	{
		float t = time;
		float distance = 0;
		Vector3 prevPoint = getPointAtTime ( t );
		while ( t <= 0.99f )
		{
			t += OneOverNum;
			Vector3 nextPoint = getPointAtTime ( t );
			distance += Vector3.Distance ( prevPoint, nextPoint );
			prevPoint = nextPoint;
		}
		return distance;
	}
	
	/// <summary>
	/// Rebuilds the point list on every draw, so edits in the editor show at once.
	/// </summary>
	void OnDrawGizmos ()
	{
		if ( !Globals.sDrawGizmos || !mDrawGizmos )
		{
			return;
		}
		setupPath();
		if ( mPathPoints.Count == 0 )
		{
			return;
		}

		if ( mZTestEnabled )
		{
			showPath3d ( mColor );
		}
		else
		{
			for ( float t= 0; t < 0.999f; t += OneOverNum )
			{
				Debug.DrawLine( getPointAtTime ( t ), getPointAtTime ( t + OneOverNum ), mColor );
			}
		}
	}

	/// <summary>
	/// Creates the renderer singleton on first use, queues about 1000 segments and renders them in
	/// one call.
	/// </summary>
	private void showPath3d(Color color)
	{
		if ( !GrSingleton<GrRenderer>.exists() )
		{
			GrSingleton<GrRenderer>.create();
		}
		for ( float t= 0; t < 0.999f; t += OneOverNum )
		{
			GrSingleton<GrRenderer>.getInstance().line3d( getPointAtTime ( t ), getPointAtTime ( t + OneOverNum ), color);
		}
		GrSingleton<GrRenderer>.getInstance().render3d();
	}

	void Start ()
	{
	}

	/// <summary>
	/// After this, none of the path queries may be called.
	/// </summary>
	void OnDestroy()
	{
		if ( mPathPoints != null )
		{
			mPathPoints.Clear();
		}
		if ( mAnimalsInPath != null )
		{
			mAnimalsInPath.Clear();
		}
		if ( mAddedPoints != null )
		{
			mAddedPoints.Clear();
		}
		distanceArray = null;
		timeArray = null;
		mAnimalsInPath = null;
		mAddedPoints = null;
		mAnimalsInPath = null;
	}
}
