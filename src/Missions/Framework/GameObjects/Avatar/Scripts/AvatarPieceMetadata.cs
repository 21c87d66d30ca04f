using System;
using UnityEngine;

// ============================================================================
// This script holds information about the pieces of a character, so that operations
// can be done later on all of the pieces without needing to regenerate the character.
// ============================================================================
public class AvatarPieceMetadata : MonoBehaviour
{
    // Attachment Points
    public AvatarSlot   mSlot;

    // Resource Paths
    public string       mMeshResourcePath      = String.Empty;
    /// <summary>
    /// Empty until a resource is loaded; compared with the requested path so an identical mesh or
    /// material is not reloaded.
    /// </summary>
    public string       mMaterialResourcePath  = String.Empty;
}
