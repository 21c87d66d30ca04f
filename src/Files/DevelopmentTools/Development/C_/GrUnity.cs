/*
 * Static helpers over Unity's transform hierarchy: walking children, finding objects by name,
 * building name paths, and setting layers, colours, visibility and colliders across subtrees, plus
 * destroying objects. The recursive helpers handle an object and then each of its children
 * depth-first through the Transform enumerator. The GetComponentsInChildren helpers work instead
 * from the flat array that call returns. A few small utilities format vectors and quaternions for
 * logs and map a side name to its opposite.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//-----------------------------------------------------------------------------

public static class GrUnity
{
	#region Scene Traversal

	public static void getTextureDependencies(Texture2D texture, List<GameObject> objects, ref List<GameObject> dependencies)
	{
		// The output list is cleared first, so results from an earlier call never carry over. An
		// object reachable from two entries in objects is added once for each entry.
		dependencies.Clear();
		
		foreach (GameObject g in objects)
		{
			internalGetTextureDependencies(texture, g, ref dependencies);
		}
	}
	
	//-------------------------------------------------------------------------
	
	private static void internalGetTextureDependencies(	Texture2D texture, 
														GameObject currentObject,
														ref List<GameObject> dependencies)
	{
		bool match = false;
		Renderer currentRenderer = currentObject.GetComponent<Renderer>();
		
		if (currentRenderer != null)
		{
			// Only each material's main texture is compared; no other texture slots are checked.
			foreach (Material material in currentRenderer.materials)
			{
				if (texture == material.mainTexture)
				{
					match = true;
					
					break;
				}
			}
			
			int i = currentRenderer.lightmapIndex;
			
			// If you have a lightmapped object, but have "Generate Lightmaps" turned off when rendering light maps, 
			// Unity 3.5 makes lightmapIndex = 254.  It should be zero, or it doesn't match the lightmaps array below.
			if (i == 254)
			{
				i = 0;
			}
			
			// A negative index, used for an object that is not lightmapped, or one beyond the
			// lightmaps array is ignored.
			if (i >= 0 && i < LightmapSettings.lightmaps.Length)
			{
				LightmapData l = LightmapSettings.lightmaps[i];
				
				if (texture == l.lightmapFar || texture == l.lightmapNear)
				{
					match = true;
				}
			}
		}
		
		if (match == true)
		{
			dependencies.Add(currentObject);
		}
		
		// Children are searched whether or not the parent matched, so matches appear in
		// parent-before-children order.
		foreach (Transform t in currentObject.transform)
		{
			GameObject childObject = t.gameObject;
			internalGetTextureDependencies(texture, childObject, ref dependencies);
		}
	}
	
	#endregion
	
	//-------------------------------------------------------------------------
	
	#region Parents
	
	public static string getGameObjectPath(GameObject gameObject)
	{
		string path = gameObject.name;
	
		// Names are joined with '|' from the root down: a "Hand" under "Arm" under "Body" gives
		// "Body|Arm|Hand".
		for (Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
		{
			path = parent.gameObject.name + "|" + path;
		}

		return path;
	}

	public static GameObject getParent(GameObject child)
	{
		Transform parentTransform = child.transform.parent;
		if (parentTransform == null)
		{
			return null;
		}

		return parentTransform.gameObject;
	}
	
	#endregion
		
	//-------------------------------------------------------------------------
	
	#region Axis functions
	
	// NB: The Unity convention is that the Z-axis faces forward, but the artists aren't using this convention, hard to sway them,

	public static GameObject getRoot(GameObject obj)
	{
		GameObject root = obj;
		while(true)
		{
			Transform parent = root.transform.parent;
			
			if (parent == null)
				break;
			
			root = parent.gameObject;
		}
		
		return root;
	}
	
	//-------------------------------------------------------------------------
	
	public static Vector3 getObjectDirection(GameObject gameObject)
	{
		// Column 2 of the local-to-world matrix is the object's local z axis in world space,
		// including any scale, which is why it is normalized.
		Vector3 direction = (Vector3) gameObject.transform.localToWorldMatrix.GetColumn(2);
		direction.Normalize();
		return direction;
	}
	
	#endregion
	//-------------------------------------------------------------------------

	#region Heierarchy

	public static GameObject findChild(GameObject parent, string name)
	{
		if (parent == null)
		{
			return null;
		}
		
		// Transform.Find matches a direct child's name, or a '/'-separated path below the parent.
		Transform t = parent.transform.Find(name);
		if (t == null)
		{
			return null;
		}

		return t.gameObject;
	}
	
	//-------------------------------------------------------------------------
	
	public static GameObject findChildRecursively(GameObject parent, string name)
	{
		// The starting object is checked first, so it is returned if its own name matches;
		// otherwise the first match in depth-first order wins.
		if (parent.gameObject.name == name)
			return parent.gameObject;
		
		foreach (Transform t in parent.transform)
		{
			GameObject b = findChildRecursively(t.gameObject, name);
			if (b != null)
				return b;
		}
		
		return null;		
	}

	//-------------------------------------------------------------------------
	
	public static void setLayerRecursively(GameObject parent, int layer, bool ignoreParticles = false)
	{
		parent.layer = layer;
		
		foreach (Transform t in parent.transform)
		{
            // A child whose lower-cased name contains "blood" keeps its layer, and its whole
            // subtree is skipped too, because the recursion never enters it.
            if (t.gameObject.name.ToLower().Contains("blood"))
            {
                continue;
            }
			setLayerRecursively(t.gameObject, layer);
		}
	}

	//-------------------------------------------------------------------------

	public static void addChild(GameObject parent, GameObject child)
	{
		child.transform.parent = parent.transform;
	}

	//-------------------------------------------------------------------------

	public static void destroyGameObject(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		
		// Detaching first removes the object from its parent's children right away, since Destroy
		// only takes effect later in the frame.
		obj.transform.parent = null;
		UnityEngine.Object.Destroy(obj);
	}

	//-------------------------------------------------------------------------

	public static void destroyAllChildren(GameObject parent)
	{
		// Build an array of the children as we can't collect at the same time as destroying in this iteration
		List<GameObject> gameObjects = new List<GameObject>(parent.transform.childCount);
		foreach (Transform t in parent.transform)
		{
			gameObjects.Add(t.gameObject);
		}

		// Destroy all the children
		foreach (GameObject go in gameObjects)
		{
			go.transform.parent = null;
			UnityEngine.Object.Destroy(go);
		}
	}
	#endregion

	//-------------------------------------------------------------------------

	#region Misc.
    public static string format(Quaternion q)
    {
        // Components are printed with four fixed decimals, so 0.5 shows as 0.5000.
        return string.Format("({0:0.0000}, {1:0.0000}, {2:0.0000}, {3:0.0000})", q.x, q.y, q.z, q.w);
    }

	public static string format(Vector2 v)
	{
		// Unlike the other overloads, no fixed decimal format is applied here.
		return string.Format("({0}, {1})", v.x, v.y);
	}

	//-------------------------------------------------------------------------

	public static string format(Vector3 v)
	{
		return string.Format("({0:0.0000}, {1:0.0000}, {2:0.0000})", v.x, v.y, v.z);
	}
	
	//-------------------------------------------------------------------------
	
	public static string format(Vector4 v)
	{
		return string.Format("({0:0.0000}, {1:0.0000}, {2:0.0000}, {3:0.0000})", v.x, v.y, v.z, v.w);
	}
	
	//-------------------------------------------------------------------------
	
	public static GameObject[] getChildObjects(GameObject parent)
	{
		Transform[] transforms = parent.GetComponentsInChildren<Transform>();
		List<GameObject> gameObjects = new List<GameObject>();
		
		for (int i = 0; i < transforms.Length; i++)
		{
			// GetComponentsInChildren includes the parent itself and skips inactive children. The
			// parent is excluded, and only transforms whose parent is the given object count as
			// children.
			if (transforms[i].gameObject != parent && transforms[i].parent.gameObject == parent)
			{
				gameObjects.Add(transforms[i].gameObject);
			}
		}		
		
		if (gameObjects.Count == 0)
		{
			// Having no direct children gives null rather than an empty array, unlike
			// getChildObjectsRecursively.
			return null;
		}
		
		return gameObjects.ToArray();
	}
	
	//-------------------------------------------------------------------------
	
	public static GameObject[] getChildObjectsRecursively(GameObject parent)
	{
		Transform[] transforms = parent.GetComponentsInChildren<Transform>();
		List<GameObject> gameObjects = new List<GameObject>();
		
		for (int i = 0; i < transforms.Length; i++)
		{
			if (transforms[i].gameObject != parent)
			{
				gameObjects.Add(transforms[i].gameObject);
			}
		}		
		
		return gameObjects.ToArray();
	}

	//-------------------------------------------------------------------------
	
	public static GameObject getChildObjectByName(GameObject parent, string name)
	{
		Transform[] transforms = parent.GetComponentsInChildren<Transform>();
		for( int i = 0; i < transforms.Length; i++)
		{
			// The first match in the array's order is returned, and the parent's own name is never
			// matched.
			if( (transforms[i].gameObject != parent) && ( transforms[i].gameObject.name == name))
			{
				return transforms[i].gameObject;
			}
		}
		
		return null;
	}
	
	//-------------------------------------------------------------------------

	public static void setColor(GameObject obj, Color color)
	{
		if (obj == null)
		{
			return;
		}
		
		SpriteRoot spriteRoot	= obj.GetComponent<SpriteRoot>();
		SpriteText spriteText	= obj.GetComponent<SpriteText>();
		
		// An object with both components gets the colour on both, and every descendant is coloured
		// as well.
		if (spriteRoot != null)
		{
			spriteRoot.SetColor(color);
		}
		
		if (spriteText != null)
		{
			spriteText.SetColor(color);
		}
		
		foreach (Transform t in obj.transform)
		{
			GrUnity.setColor(t.gameObject, color);
		}
	}

	//-------------------------------------------------------------------------

	public static string getOppsiteSide(string side)
	{
		switch (side)
		{
		case "right":
			return "left";
		
		case "left":
			return "right";
		
		case "up":
			return "down";
		
		case "down":
			return "up";
		}
		
		// Any other string, including a different capitalisation, comes back unchanged: "Left"
		// returns "Left".
		return side;
	}

	//-------------------------------------------------------------------------
	
	/** This function deactivates the mesh colliders for 3D meshes loaded in as environment pieces.
	 * THIS MUST BE CALLED AFTER THE MESH HAS BEEN MADE VISIBLE
	 */
	public static void activateMeshColliders(GameObject parent, bool value)
	{
		if( parent == null )
		{
			return;	
		}
		
		MeshCollider meshCollider = parent.GetComponent<MeshCollider>();
		
		if( meshCollider != null )
		{
			// The mesh reference is cleared whether value is true or false; only the enabled flag
			// follows value.
			meshCollider.mesh = null;
			meshCollider.enabled = value;
		}
		
		foreach (Transform t in parent.transform)
		{
			GrUnity.activateMeshColliders(t.gameObject, value);
		}

		// Globals.removeMeshColliders runs once for every object visited, not once per top-level
		// call, because each recursive level reaches this line.
		Globals.removeMeshColliders();
	}
	
	//-------------------------------------------------------------------------
	
	public static void setChildrenVisibility(GameObject parent, bool visible)
	{
		Transform[] transforms = parent.GetComponentsInChildren<Transform>();
		
		for (int i = 0; i < transforms.Length; i++)
		{
			// Only descendants are changed: the parent's own renderer is left as is, and objects
			// without a renderer are skipped.
			if (transforms[i].gameObject != parent && transforms[i].gameObject.renderer != null)
			{
				transforms[i].gameObject.renderer.enabled = visible;
			}
		}
	}
	
	//-------------------------------------------------------------------------
	
	public static void setLayersRecursively(Transform trans, int layer)
	{
	    // Unlike setLayerRecursively, every descendant is changed with no name filter, and a null
	    // transform is simply ignored.
	    if (trans != null)
	    {
	        trans.gameObject.layer = layer;
		
	        for (int i = 0; i < trans.childCount; i++)
	            setLayersRecursively(trans.GetChild(i), layer);
	    }
	}

	#endregion
}
