using UnityEngine;

public class GrControlPoint : MonoBehaviour
{
	void OnDrawGizmos()
	{
		if( Globals.sDrawGizmos == false )
		{
			return;
		}

	    // Assumes a parent exists. The grandparent is where the GrPath is looked for.
	    if(transform.parent.parent != null)
		{
			GrPath path = transform.parent.parent.GetComponent<GrPath>();
			if( path != null )
			{
				if( path.mDrawControlPoints == true && path.mDrawGizmos == true )
				{
					// A point named "Prev" gets the P icon, and any other name gets the N icon.
					if( name == "Prev")
					{
						Gizmos.DrawIcon( transform.position, "/PathImages/ControlPointP.png" );
					}
					else
					{
						Gizmos.DrawIcon( transform.position, "/PathImages/ControlPointN.png" );
					}
				}
			}
	    }
	}

	void OnDrawGizmosSelected()
	{
		if( Globals.sDrawGizmos == false )
		{
			return;
		}

		// we need to change the position of the owning path point so we can't use 
		// OnDrawGizmos to do that.   Use OnDrawGizmosSelected instead.
        if(transform.parent != null)
        {
            GrPathPoint pointPoint = transform.parent.GetComponent<GrPathPoint>();
            if(pointPoint != null)
            {
                // The offset runs from this point to its owner, e.g. owner at 0,0,0 and this at
                // 1,0,0 gives -1,0,0.
                Vector3 off = pointPoint.transform.position - transform.position;
                pointPoint.SetPositionOfOther(this, off);
            }
        }


	}
}
