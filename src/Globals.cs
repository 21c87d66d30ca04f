using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Globals namespace.
/// Contains enums and static variables used widely throughout the project.
/// </summary>
public static class Globals
{
	/// <summary>
	/// The k default config folder.
	/// This is the top level GameConfig folder that contains the table json files.
	/// </summary>
	public const string kDefaultConfigFolder = "Default";

	/// <summary>
	/// The m config folder.
	/// </summary>
	private static string mConfigFolder = kDefaultConfigFolder;

	/// <summary>
	/// Gets or sets the config folder.
	/// </summary>
	/// <value>The config folder.</value>
	public static string configFolder
	{
		get { return mConfigFolder; }
		// Any value is stored as given. Nothing here checks for null or empty, and nothing resets
		// it to kDefaultConfigFolder.
		set { mConfigFolder = value; }
	}
#region Enums	
	/// <summary>
	/// Ordinals run from 0 and Count is one past the last real mode, so it can size per-mode
	/// arrays. Reordering or inserting members changes the stored numbers.
	/// </summary>
	public enum EGameMode
	{
		Invalid = -1,
		FrontEnd,				// 0
		WorldMap,				// 1
		Adventure,				// 2
		Stampede,				// 3
		MiniGame,				// 4
		Tutorial,				// 5
		ModelView,				// 6
		Lodge,					// 7
		Test,					// 8
		Void,					// 9
		Count					// 10
	}
	
	public enum EInputEventType
	{
		eEvent_None		= 0,
		eEvent_Gui,		// UI
		eEvent_Game		// Gameplay
	}

	public enum ECamera
	{
		main		= 0,		// Gameplay camera
		debug		= 1,		// Debug camera
		frontend	= 2,		// The camera used to render the frontend menus
		modelview	= 3			// The camera used in the model viewer
	}

	//=============================================================================
	// Static Variables
	//=============================================================================
	public static EGameMode sGameMode = EGameMode.Invalid;

	public static int sOrthoGraphicSize = 384;

	public static int sPrevCameraId = -1;

	public static bool sDrawGizmos = true;

	public static EInputEventType sEventType;

	public static bool sIsDebugMode = false;

////UNICODE strings					_________
	public static readonly string sEnergyCharacter = "\u25BA";                              /// ►, BLACK RIGHT-POINTING TRIANGLE, U+25BA
	public static readonly string sCashCharacter = "\u25BC";                                /// ▼, BLACK DOWN-POINTING TRIANGLE, U+25BC
	public static readonly string sCoinCharacter = "\u25B2";                                /// ▲, BLACK UP-POINTING TRIANGLE, U+25B2
	public static readonly string sXpCharacter = "\u25C4";                                  /// ◄, BLACK LEFT-POINTING TRIANGLE, U+25C4
	public static readonly string sStealthCharacter = "\u263C";                             /// ☼, WHITE SUN WITH RAYS, U+263C


	public static List<Collider> sGroundMeshColliders = null;

	/// <summary>
	/// Setting the cache back to null makes the next SnapPointToGround rescan the "ground" tagged
	/// objects.
	/// </summary>
	public static void removeMeshColliders()
	{
		if( sGroundMeshColliders != null )
		{
			sGroundMeshColliders.Clear();
			sGroundMeshColliders = null;
		}
	}
#endregion

	public static Vector3 SnapPointToGround(Vector3 point)
	{
		// The cache is built once, on first use, from every collider under objects tagged
		// "ground". It stays until removeMeshColliders is called.
		if( sGroundMeshColliders == null )
		{
			sGroundMeshColliders = new List<Collider>();

			GameObject[] ground = GameObject.FindGameObjectsWithTag( "ground" );
			if( ground != null )
			{
				for( int i=0; i<ground.Length; ++i )
				{
					Collider[] colliders = ground[i].GetComponentsInChildren<Collider>();
					if( colliders != null && colliders.Length > 0 )
					{
						for( int j=0; j<colliders.Length; ++j )
						{
							sGroundMeshColliders.Add( colliders[j] );
						}
					}
				}
			}
		}

		// With no ground colliders, the list stays empty but not null. Later calls skip the rescan
		// and return the point unchanged until removeMeshColliders runs.
		if( sGroundMeshColliders != null && sGroundMeshColliders.Count > 0 )
		{
			for( int i=0; i<sGroundMeshColliders.Count; ++i )
			{
				// A destroyed collider compares equal to null in Unity. The whole cache is dropped
				// and this call returns the point unchanged, and the next call rebuilds the cache.
				if( sGroundMeshColliders[i] == null )
				{
					removeMeshColliders();
					return point;
				}
			}

			return SnapPointToGround( sGroundMeshColliders, point );
		}

		return point;
	}

	public static Vector3 SnapPointToGround( List<Collider> colliders, Vector3 point )
	{
		Vector3 result = point;
		if( colliders != null && colliders.Count > 0 )
		{
			Ray ray = new Ray();
			ray.origin = point;
			ray.direction = Vector3.down;
			RaycastHit hitInfo;
			// The cast only reaches 100 units straight down. Ground above the point, or further
			// below, leaves it unchanged.
			float length = 100.0f;

			for( int i=0; i<colliders.Count; ++i )
			{
				// The first collider in list order that is hit wins, not the nearest one. For
				// example, a point at y 10 that hits at distance 4 moves to y 6.
				if( colliders[i].Raycast( ray, out hitInfo, length ) )
				{
					result = result + Vector3.down * hitInfo.distance;
					break;
				}
			}
		}
		
		return result;
	}
}
