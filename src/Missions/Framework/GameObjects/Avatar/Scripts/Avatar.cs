using System;
using UnityEngine;

// ============================================================================
// This script builds a customizable character based on the avatar datasets in
// the Profile.
// ============================================================================
public class Avatar : MonoBehaviour
{
    // Number of avatar slots.
    private const int kNumSlots = 12;

    /// <summary>
    /// Per-slot table of bones that rigid pieces are parented to, indexed by AvatarSlot and sized
    /// to kNumSlots.
    /// </summary>
    private class SkeletonData
    {
        private Transform[] attachPoints;
        
        public SkeletonData()
        {
            attachPoints = new Transform[kNumSlots];
        }
        
        /// <summary>
        /// Slots at or above kNumSlots are ignored rather than throwing.
        /// </summary>
        public void setAttachPoint(AvatarSlot slot, Transform transform)
        {
            if ((int) slot < kNumSlots)
            {
                attachPoints[(int) slot] = transform;
            }
        }
        
        /// <summary>
        /// Returns null for an unset slot or one at or above kNumSlots; processMesh treats null as
        /// "attach to the root".
        /// </summary>
        public Transform getAttachPoint(AvatarSlot slot)
        {
            if ((int) slot < kNumSlots)
            {
                return attachPoints[(int) slot];
            }
            
            return null;
        }
    }
    
    // The "bones" of this character.
    private SkeletonData mSkeletonData = new SkeletonData();

    // Pieces of whole instance.
    private AvatarPieceMetadata[] mPieces = new AvatarPieceMetadata[kNumSlots];

    /// <summary>
    /// This function removes an old piece in a given slot, if it exists, and then replaces it with the new piece specified.
    /// </summary>
    /// <returns>True if a new piece was loaded into the slot.  False otherwise.</returns>
    public bool setMesh(AvatarSlot slot, string pieceResourcePath)
    {
        // Rejects slots beyond mPieces before getPieceBySlot indexes the array.
        if ((int) slot >= kNumSlots)
        {
            return false;
        }
       
        // Check to see if we need to change anything.
        AvatarPieceMetadata rPiece = getPieceBySlot(slot);
  
        // If something exists there already, and it is identical, then we don't need to make the change
        if (rPiece != null && rPiece.mMeshResourcePath == pieceResourcePath)
        {
            // False here means "nothing changed", not a failure; the identical piece stays in
            // place.
            return false;
        }
        
        // Remove the old piece in this slot, if it exists.
        removePieceBySlot(slot);
    
        // If we're just trying to clear a slot, then we're done.
        if (String.IsNullOrEmpty(pieceResourcePath))
        {
            // A null or empty path only clears the slot, and still returns false even though the
            // old piece was removed.
            return false;
        }

        // Load our new mesh resource
        GameObject srcObject = Resources.Load(pieceResourcePath) as GameObject;
        
        // The old piece is already gone at this point, so a failed load leaves the slot empty.
        if (srcObject == null)
        {
            return false;
        }

        // Set and metadata for the mesh.
        if (setMesh(slot, srcObject))
        {
            // The path is recorded only after the piece exists, so the identical-path check above
            // matches on the next call.
            getPieceBySlot(slot).mMeshResourcePath = pieceResourcePath;

            return true;
        }

        return false;
    }

    public bool setMaterial(AvatarSlot slot, string materialResourcePath)
    {
        if ((int) slot >= kNumSlots || materialResourcePath.Length < 0)
        {
            return false;
        }

        // Check to see if we need to change anything.
        AvatarPieceMetadata rPiece = getPieceBySlot(slot);

        // If something exists there already, and it is identical, then we don't need to make the change
        if (rPiece != null && rPiece.mMaterialResourcePath == materialResourcePath)
        {
            return false;
        }
                
        // Load our material resource
        Material mat = Resources.Load(materialResourcePath, typeof(Material)) as Material;

        if (mat == null)
        {
            return false;
        }

        // setMaterial(Material) returns true even for an empty slot, so the path is recorded only
        // when a piece is there.
        if (setMaterial(slot, mat) && getPieceBySlot(slot) != null)
        {
            getPieceBySlot(slot).mMaterialResourcePath = materialResourcePath;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Searches the whole hierarchy under this object; if no bone has that name, null is stored and
    /// rigid pieces fall back to the root.
    /// </summary>
    public void setAttachPoint(AvatarSlot slot, string boneName)
    {
        mSkeletonData.setAttachPoint(slot, findChildByName(boneName, gameObject.transform));
    }

    public void removePieceBySlot(AvatarSlot slot)
    {
        AvatarPieceMetadata rPiece = getPieceBySlot(slot);

        if (rPiece != null)
        {
            // Destroyed immediately so the old piece is out of the hierarchy before a replacement
            // is built in the same call.
            DestroyImmediate(rPiece.gameObject);
            mPieces[(int)slot] = null;
        }
    }

    public void setSlotVisible(AvatarSlot slot, bool visible)
    {
        AvatarPieceMetadata rPiece = getPieceBySlot(slot);
        
        if (rPiece != null && rPiece.renderer != null)
        {
            rPiece.renderer.enabled = visible;
        }
    }

    private bool setMaterial(AvatarSlot slot, Material mat)
    {
        if (mat == null)
        {
            return false;
        }

        AvatarPieceMetadata rPiece = getPieceBySlot(slot);
        
        if (rPiece != null)
        {
            rPiece.renderer.material = mat;
        }
        
        return true;
    }

    // Helper Functions
    private bool setMesh(AvatarSlot slot, GameObject resource)
    {
        // We should always instantiate a copy of the resouce, so we're not altering the master asset.
        GameObject srcObject = Instantiate(resource) as GameObject;

        // Each mesh could be either a SkinnedMeshRenderer, or a MeshRenderer.  Process both and update layers accordingly.
        SkinnedMeshRenderer skinnedMeshRenderer = srcObject.GetComponentInChildren<SkinnedMeshRenderer>();
        // When a prefab has both kinds of renderer, only the skinned one is used.
        MeshRenderer meshRenderer = srcObject.GetComponentInChildren<MeshRenderer>();

        // Handle SkinnedMeshes
        if (skinnedMeshRenderer != null)
        {
            // The skinned path copies mesh, materials and bones onto a new object, so the whole
            // instantiated copy can be destroyed.
            mPieces[(int)slot] = processSkinnedMesh(slot, gameObject, skinnedMeshRenderer, resource.name);
            GameObject.DestroyImmediate(srcObject);
            return true;
        }

        // Handle Meshes
        if (meshRenderer != null)
        {
            MeshFilter meshFilter = meshRenderer.gameObject.GetComponent<MeshFilter>();

            mPieces[(int)slot] = processMesh(slot, gameObject, meshRenderer, meshFilter, resource.name);
            // The rigid path keeps the renderer's own object as the piece; processMesh has already
            // reparented it, so destroying the copy only removes the rest of it, and if the
            // renderer sits on the copy's root the copy itself is kept.
            if (meshRenderer.gameObject != srcObject)
            {
                GameObject.DestroyImmediate(srcObject);
            }
        }

        return true;
    }

    private AvatarPieceMetadata processSkinnedMesh(AvatarSlot slot, GameObject rootObj, SkinnedMeshRenderer srcRenderer, string identifier)
    {
        if (srcRenderer == null)
        {
            return null;
        }
                    
        // Create a new gameObject to hold this bit of the character.  It needs to be nested as a child but still respond correctly to animations.
        GameObject meshObject = new GameObject(identifier);
        // Parented to the root rather than an attach bone, because skinned vertices follow the
        // bones, not the parent.
        meshObject.transform.parent = rootObj.transform;
        meshObject.layer = rootObj.layer;

        // Make sure it's tagged and returned correctly.
        AvatarPieceMetadata result = meshObject.AddComponent<AvatarPieceMetadata>();

        // Add a SkinnedMeshRenderer so that it has weight to it's bones.
        SkinnedMeshRenderer meshRenderer = meshObject.AddComponent<SkinnedMeshRenderer>();

        // Slots the active avatar lists as hidden start with the renderer disabled.
        GrAvatar activeAvatar = GrSingleton<GrAvatarManager>.instance.getActiveAvatar();
        if ( activeAvatar != null && activeAvatar.hiddenSlots != null && activeAvatar.hiddenSlots.Contains(slot) )
	        meshRenderer.enabled = false;

        // Fix up the bone list.
        Transform[] bones = new Transform[srcRenderer.bones.Length];
        int boneCount = srcRenderer.bones.Length;
        // Bones are remapped by name onto this avatar's skeleton so the piece does not reference
        // bones of the copy, which is destroyed afterwards; a name with no match leaves a null
        // entry.
        for (int i = 0; i < boneCount; ++i)
        {
            // Each bone name should match exactly with the name of a bone object under the root.
            bones[i] = this.findChildByName(srcRenderer.bones[i].name, rootObj.transform);
        }

        result.mSlot = slot;
        meshRenderer.sharedMaterials = srcRenderer.sharedMaterials;
        meshRenderer.sharedMesh = srcRenderer.sharedMesh;
        // Bone order must match the source renderer's order, since the mesh's bone weights index
        // into this array.
        meshRenderer.bones = bones;

        return result;
    }

    private AvatarPieceMetadata processMesh(AvatarSlot slot, GameObject rootObj, MeshRenderer srcRenderer, MeshFilter srcFilter, string identifier)
    {
        if (srcRenderer == null)
        {
            return null;
        }

        GameObject meshObject = srcRenderer.gameObject;
        meshObject.name = identifier;

        // Find the bone associated with the attachment slot.  defaults to root bone.
        Transform attachmentPoint = mSkeletonData.getAttachPoint(slot);

        // Sometimes the attachment points aren't created, so fall back to the root.
        if (attachmentPoint == null)
        {
            attachmentPoint = rootObj.transform;
        }

        // The local transform is reset so the piece sits exactly on its bone, whatever placement
        // the prefab had.
        meshObject.transform.parent = attachmentPoint;
        meshObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        meshObject.transform.localRotation = new Quaternion();
        meshObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        meshObject.layer = rootObj.layer;
        // The layer on the line above covers only this object; children need the recursive pass.
        GrUnity.setLayerRecursively(meshObject, rootObj.layer, false);

        AvatarPieceMetadata result = meshObject.AddComponent<AvatarPieceMetadata>();
        result.mSlot = slot;

        return result;
    }

    private AvatarPieceMetadata getPieceBySlot(AvatarSlot slot)
    {
        // Does no bounds check; an out-of-range slot throws IndexOutOfRangeException. setMesh and
        // setMaterial check the bound first.
        return mPieces[(int)slot];
    }

    /// <summary>
    /// Depth-first and pre-order: rootObj itself is checked before its children, the first match
    /// wins when names repeat, and null means no match.
    /// </summary>
    private Transform findChildByName(string findName, Transform rootObj)
    {
        Transform foundTransform = null;

        // Check this is the right one.
        if (rootObj.name == findName)
        {
            return rootObj.transform;
        }

        // Otherwise, try searching our children.
        foreach (Transform child in rootObj)
        {
            foundTransform = findChildByName(findName, child);
            if (foundTransform)
            {
                return foundTransform;
            }
        }

        return null;
    }
}
