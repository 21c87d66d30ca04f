/*
 * 2D transform (position, scale, rotation in degrees about z) that builds its Matrix4x4 lazily:
 * each setter marks it dirty and the matrix getter rebuilds once before returning.
 */
using UnityEngine;

public class GrNode2d
{
	#region Public
	public GrNode2d()
	{
		mPosition = new Vector2(0.0f, 0.0f);
		mScale = new Vector2(1.0f, 1.0f);
		mRotation = 0.0f;
		
		// Identity matches the initial position, scale and rotation, so the matrix starts valid
		// without the dirty flag.
		mMatrix = Matrix4x4.identity;
	}
	
	// dtor
	~GrNode2d()
	{
	}
	
	public Vector2 position
	{
		get { return mPosition; }
		set 
		{ 
			mPosition = value; 
			mDirty = true;
		}
	}
	
	public Vector2 scale
	{
		get { return mScale; }
		set
		{
			mScale = value;
			mDirty = true;
		}
	}
	
	public float rotation
	{
		get { return mRotation; }
		set
		{
			mRotation = value;
			mDirty = true;
		}
	}
	
	public Matrix4x4 matrix
	{
		get 
		{
			if(mDirty)
			{
				buildMatrix();
				mDirty = false;
			}
			
			return mMatrix;
		}
	}

	#endregion


	#region Private

	private void buildMatrix()
	{
		Vector3 pos = new Vector3(mPosition.x, mPosition.y, 0.0f);
		Vector3 scale = new Vector3(mScale.x, mScale.y, 1.0f);
		Quaternion rot = Quaternion.Euler(0.0f, 0.0f, mRotation);
		
		// SetTRS scales, then rotates, then translates: with position (2,3) and rotation 90, point
		// (1,0) lands at (2,4).
		mMatrix.SetTRS(pos, rot, scale);
	}

	#endregion

	#region Private members
	
	Matrix4x4	mMatrix;
	Vector2		mPosition;
	Vector2		mScale;
	float		mRotation;
	bool		mDirty;

	#endregion

}
