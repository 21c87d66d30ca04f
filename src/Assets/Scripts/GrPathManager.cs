/*
 * Collects every scene object tagged "path" once, at construction, and calls setupPath on each
 * GrPath it finds. A path whose object name contains "camera" in any letter case becomes the
 * camera path; if several match, the last one found is kept. Every other path goes into mList and
 * into exactly one category list, chosen in the order attack, ambient, link, escape. The getters
 * return new arrays copied from those lists, and null stands for an empty category. destroy clears
 * and nulls every list, so no getter or revesePaths may run after it.
 */
using UnityEngine;

using System.Collections.Generic;

public class GrPathManager
{
    /// <summary>
    /// Every non-camera path regardless of category; revesePaths walks this list.
    /// </summary>
    private List< GrPath > mList;

    private List< GrPath > mAttackPaths;    // list of paths predestined for attacking
    private List< GrPath > mAmbientPaths;   // list of paths for ambient animals
    private List< GrPath > mEscapePaths;
    private List< GrPath > mLinkPaths;
    /// <summary>
    /// Stays null when no tagged path's name contains "camera".
    /// </summary>
    private GrPath mCameraPath;
	
	public GrPathManager()
	{
        mList = new List< GrPath >();
        mEscapePaths = new List<GrPath>();
        mAmbientPaths = new List<GrPath>();
        mLinkPaths = new List<GrPath>();
        mAttackPaths = new List<GrPath>();
        
        GameObject[] paths = GameObject.FindGameObjectsWithTag( "path" );
        
        if (paths == null)
        {
            return;
        }
        // add paths
        for ( int i = 0; i < paths.Length; ++i )
        {
            // A tagged object without a GrPath component is logged and skipped, so it lands in no
            // list.
            GrPath path = paths[i].GetComponent<GrPath>();
            if ( path == null )
            {
                GrDebug.error( string.Format( "Object {0} is tagged as a path but it doesn't have a GrPath Component.", GrUnity.getGameObjectPath(paths[i]) ) );
                continue;
            }

            // setup up path
            path.setupPath();

            // check for camera paths
            if ( paths[ i ].name.ToLower().Contains( "camera" ) )
            {
                // found a camera path!
                mCameraPath = path;
            }
            else
            {
                // add it to the list
                mList.Add( path );

                // ---- support setting up paths based on tags
                if (path.mIsAttackPath == true)
                {
                    // The attack flag is checked first, so a path flagged both attack and ambient
                    // counts only as an attack path.
                    mAttackPaths.Add(path);
                }
                else if (path.mIsAmbientPath == true)
                {
                    mAmbientPaths.Add(path);
                }
                else if (path.mDestinationPen != null && path.mFeedingPen != null)
                {
                    // Both pens must be set; a path with only one of them falls through to the
                    // escape list.
                    mLinkPaths.Add(path);
                }
                else
                {
                    // Fallback for any path with neither flag and without both pens.
                    mEscapePaths.Add(path);
                }
            }
        }
	}
	
	public void destroy()
	{
        if (mList != null)
        {
            mList.Clear();
        }
        if (mAttackPaths != null)
        {
            mAttackPaths.Clear();
        }
        if (mAmbientPaths != null)
        {
            mAmbientPaths.Clear();
        }
        if (mEscapePaths != null)
        {
            mEscapePaths.Clear();
        }
        if (mLinkPaths != null)
        {
            mLinkPaths.Clear();
        }

        // From here on the lists are null, so every query method would dereference null.
        mList = null;
        mAttackPaths = null;
        mAmbientPaths = null;
        mLinkPaths = null;
        mEscapePaths = null;
        mCameraPath = null;
	}

    // return all possible paths for attacking.
    public GrPath[] getPlayerAttackPaths(GrPen pen, Vector3 playerPosition)
    {
        // pick the closest attack path to player

        List<GrPath> availPth = new List<GrPath>();
        // A path qualifies when its start is within 15 units of the pen (inclusive) and its end is
        // strictly within 20 units of the player. For example, a start 15.0 away with an end 19.9
        // away passes, but an end exactly 20.0 away fails.
        for (int x = 0; x < mAttackPaths.Count; x++)
        {
            if (Vector3.Distance(mAttackPaths[x].getStartPoint(), pen.position) <= 15.0f)
            {
                if (Vector3.Distance(mAttackPaths[x].getEndPoint(), playerPosition) < 20.0f)
                {
                    availPth.Add(mAttackPaths[x]);
                }
            }
        }

        // Returns null rather than an empty array, so callers must test for null.
        if (availPth.Count == 0)
        {
            return null;
        }

        return availPth.ToArray();
    }

    // return all paths for ambient
    public GrPath[] getAmbientPaths()
    {
        // return them all

        if (mAmbientPaths.Count == 0)
        {
            return null;
        }
        // ToArray builds a new array, so callers cannot change the stored list through it.
        return mAmbientPaths.ToArray();
    }

    // get path for escaping
    public GrPath[] getEscapePaths()
    {
        if (mEscapePaths.Count == 0)
        {
            return null;
        }
        return mEscapePaths.ToArray();
    }

    /// <summary>
    /// Returns every link path, with no filter by pen.
    /// </summary>
    public GrPath[] getLinkPaths()
    {
        if (mLinkPaths.Count == 0)
        {
            return null;
        }
        return mLinkPaths.ToArray();
    }

    // get path for linkage ( e.g. from hungry to current sleepy pen )
    public GrPath[] getBackLinkPaths(GrPen pen)
    {
        // Null only when no link paths exist at all; if link paths exist but none end at this pen,
        // an empty array comes back instead.
        if (mLinkPaths.Count == 0)
        {
            return null;
        }

        // any path that ends at the penie's current sleeping pen
        List<GrPath> availPth = new List<GrPath>();
        for (int x = 0; x < mLinkPaths.Count; x++)
        {
            // Compares the destination against the pen's GameObject by reference.
            if (mLinkPaths[x].mDestinationPen == pen.gameObject)
            {
                availPth.Add(mLinkPaths[x]);
            }
        }

        return availPth.ToArray();
    }

    public void revesePaths(bool flag)
    {
        // Only paths with canMove set are reversed; the camera path is not in mList, so it is
        // never touched.
        for (int i = 0; i < mList.Count; ++i)
        {
            if (mList[ i ].canMove == true)
            {
                mList[i].reverse(flag);
            }
        }
    }

    /// <summary>
    /// Null when the scene held no camera path.
    /// </summary>
    public GrPath cameraPath
    {
        get
        {
            return mCameraPath;
        }
    }
}
