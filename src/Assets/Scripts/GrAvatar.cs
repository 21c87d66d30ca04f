/*
 * Dresses a skinned character from avatar piece data, holding at most one piece per AvatarSlot.
 * Public setSlot looks a piece up by name through GrAvatarManager, applies it at once and marks
 * the avatar dirty; update then reapplies every active piece through refreshAllSlots and clears
 * the flag. Applying a piece stores it and recomputes the hidden-slot list. It then loads mesh and
 * material for the current skin type of the piece's category, patches shirt and leg meshes that
 * depend on other slots, and hides the slots that pieces cover. Changing a skin type also marks
 * the avatar dirty, so the next update reapplies all pieces.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrAvatar
{
    /// <summary>
    /// When set and the scene mode is Stampede, private setSlot stores the piece and hidden slots
    /// but returns before touching meshes; public setSlot then returns false and does not mark the
    /// avatar dirty.
    /// </summary>
    public static bool mSkipEquip = false;
    /// <summary>
    /// Holds the current and default value of one skin category. The == and != operators compare
    /// only the current value with a string, which is what setSkinType relies on.
    /// </summary>
    private class SkinType
    {
        public SkinType(string def)
        {
            mCurrent = mDefault = def;
        }

        public void set(string type)
        {
            mCurrent = type;
        }

        public static bool operator !=(SkinType type, string typeString)
        {
            return type.mCurrent != typeString;
        }

        public static bool operator ==(SkinType type, string typeString)
        {
            return type.mCurrent == typeString;
        }

        public string mCurrent;
        public string mDefault;
    }

	private bool											mDirty;
	/// <summary>
	/// Indexed by (int)AvatarSlot, so each slot holds at most one piece; NUM is the array length
	/// and is never a valid slot.
	/// </summary>
	private GrAvatarPieceData[]								mActivePieces = new GrAvatarPieceData[ (int)AvatarSlot.NUM ];
	private GrGameObject									mGameObject			= null;
	private AvatarSkeletonData								mSkeletonData		= null;
    private Avatar                                          mAvatar             = null;

    /// <summary>
    /// Only the skin and finish categories added in the constructor exist; setSkinType ignores any
    /// other category and getSkinType returns "DEFAULT" for it.
    /// </summary>
    private Dictionary<string, SkinType>					mSkinTypes          = null;
	private string											mSkeletonName		= null;
	/// <summary>
	/// Rebuilt from scratch by addHideSlots each time a piece is applied; it can list the same slot
	/// twice when several pieces hide it.
	/// </summary>
	private List<AvatarSlot>								mHideSlots			= new List<AvatarSlot> ();


	public GrAvatar( GrGameObject grGameObject, AvatarSkeletonData skeletonData )
	{
        mSkinTypes = new Dictionary<string, SkinType>();
        mSkinTypes.Add("skin", new SkinType("WHITE"));
        mSkinTypes.Add("finish", new SkinType("basic"));

        mGameObject = grGameObject;
		mAvatar = mGameObject.gameObject.AddComponent<Avatar>();

        // Copies the skeleton's attach point for each slot value from FACE up to, but not
        // including, NUM.
        for (AvatarSlot i = AvatarSlot.FACE; i < AvatarSlot.NUM; ++i)
        {
			mAvatar.setAttachPoint( i, skeletonData.getAttachPoint( i ) );
        }

        mSkeletonData = skeletonData;
		mSkeletonName = skeletonData.GameObjectName;

        // Autoplay is turned off and Idle is started looping; no pieces are active yet, so no
        // animation override applies.
        mGameObject.gameObject.animation.playAutomatically = false;
		playAnimation ( "Idle", 0.0f, true, WrapMode.Loop);
	}

	public void destroy()
	{
		// The manager is notified before the game object is destroyed; the null check lets destroy
		// run when no manager instance exists.
		if ( GrSingleton<GrAvatarManager>.instance != null )
		{
			GrSingleton<GrAvatarManager>.instance.notifyAvatarDestroyed( this );
		}
		if ( mGameObject != null )
		{
			mGameObject.destroy();
		}
	}

	public void setDirty()
	{
		mDirty = true;
	}

	public bool isDirty()
	{
		return mDirty;
	}

	public GrGameObject grGameObject
	{
		get { return mGameObject; }
	}

	public GameObject gameObject
	{
		get 
		{ 
			return mGameObject != null ? mGameObject.gameObject : null; 
		}
	}
	
	public string skeletonName
	{
		get
		{
			return mSkeletonName;
		}
	}
	
	public float height
	{
		get { return 1.7f; }
	}

	/// <summary>
	/// Example: setSkinType("skin", null) resets skin to WHITE. If skin was already WHITE, nothing
	/// changes and the avatar is not marked dirty.
	/// </summary>
	public void setSkinType( string category, string type )
	{
		if ( !mSkinTypes.ContainsKey( category ) )
		{
			return;
		}

		if ( type == null )
		{
			type = mSkinTypes[ category ].mDefault;
		}

		if ( mSkinTypes[ category ] != type )
		{
			mSkinTypes[ category ].set( type );
			setDirty();
		}
	}


	public string getSkinType( string category )
	{
		SkinType skinType;
		if ( !string.IsNullOrEmpty( category ) && mSkinTypes.TryGetValue( category, out skinType ) )
		{
			return skinType.mCurrent;
		}
		return "DEFAULT";
	}

	public void playSoundEffect( string theName )
	{
		GrAudioObject audioObject = GrSingleton<GrAudioManager>.instance.createAudioClip( theName );
		if ( audioObject != null )
		{
			AudioSource sourceLeft = grGameObject.getAudioSource( );
			audioObject.setSource( sourceLeft );
			audioObject.play ( 0 );
		}
	}
	
	public void setSkinTypeToDefault( string category )
	{
		setSkinType( category, null );
	}

	/// <summary>
	/// Returns false when no manager exists, the name is empty, the manager has no piece of that
	/// name, or the Stampede skip applies; on success the next update reapplies every piece.
	/// </summary>
	public bool setSlot( string avatarPieceName )
	{
		if ( GrSingleton<GrAvatarManager>.exists() )
		{
			if ( !string.IsNullOrEmpty( avatarPieceName ) )
			{
				if ( setSlot( GrSingleton<GrAvatarManager>.instance.getPieceData( avatarPieceName ) ) )
				{
					setDirty();
					
					return true;
				}
			}
		}
		
		return false;
	}

	public bool isAvatarPieceActive( string avatarPieceName )
	{
		for ( int i = 0; i < mActivePieces.Length; ++i )
		{
			if ( mActivePieces[i] != null && mActivePieces[i].getName () == avatarPieceName )
			{
				return true;
			}
		}
		
		return false;
	}

	public void setActive( bool b )
	{
		mGameObject.setActive( b, false );
	}
	
	public void setVisible( bool b )
	{
		mGameObject.setVisible( b );
	}

	public void playAnimation( string animName ) { playAnimation( animName, 0.0f, false ); }

	public void playAnimation( string animName, float fadein, bool loop ) { playAnimation( animName, fadein, true, loop ? WrapMode.Loop : WrapMode.Once ); }

	/// <summary>
	/// With checkOverride, the first active piece in slot order that reports an override for this
	/// clip supplies the clip name that is played.
	/// </summary>
	public void playAnimation( string animName, float fadein, bool checkOverride, WrapMode wrapMode )
	{
		if ( mGameObject != null )
		{
			if ( checkOverride )
			{
				animName = getAnimationOverride( animName );
			}

			mGameObject.playAnimation( animName, fadein );
	        mGameObject.setAnimWrapMode( wrapMode );
		}
    }

    public void update( float dt )
    {
		if ( mGameObject != null )
		{
			mGameObject.update( dt );
		}
        // refreshAllSlots clears the flag, so the rebuild runs once per change rather than every
        // frame.
        if (isDirty())
        {
            refreshAllSlots();

            mGameObject.refreshActive();
        }
    }
	
	public void setLayer( int layer )
	{
		setLayerRecursive( gameObject, layer );
	}

	public GrAvatarPieceData getEquippedPieceDataForSlot( AvatarSlot slot )
	{
		for ( int i = 0; i < mActivePieces.Length; ++i )
		{
			if ( mActivePieces[ i ] != null && mActivePieces[ i ].getSlot() == slot )
			{
				return mActivePieces[i];
			}
		}
		return null;
	}

	public void removeSlot( AvatarSlot slot )
	{
		if ( mAvatar != null )
		{
			mAvatar.removePieceBySlot( slot );
			
			// Clearing the stored piece keeps getEquippedPieceDataForSlot and later refreshes from
			// seeing it.
			mActivePieces[ (int)slot ] = null;
		}
	}

	public void removeSlotByPiece( string avatarPieceName )
	{
		if ( mAvatar != null )
		{
			GrAvatarPieceData theData = GrSingleton<GrAvatarManager>.instance.getPieceData( avatarPieceName );
			
			if ( theData != null )
			{
				// Reference comparison: the slot is cleared only when the exact piece object the
				// manager returns is equipped, not just any piece in that slot.
				if ( (object)mActivePieces[ (int)theData.getSlot() ] == (object)theData )
				{
					removeSlot( theData.getSlot() );
				}
			}
		}
	}
	public List<AvatarSlot> hiddenSlots
	{
		get
		{
			return mHideSlots;
		}
	}
	private static void setLayerRecursive(GameObject obj, int layer )
	{
		if ( obj != null )
		{
			obj.layer = layer;
			
			for ( int i = 0; i < obj.transform.childCount; ++i )
			{
				setLayerRecursive( obj.transform.GetChild( i ).gameObject, layer );
			}
		}
	}
	/// <summary>
	/// Walks slots in enum order and appends every equipped piece's hidden-slot list.
	/// </summary>
	private void addHideSlots()
	{
		mHideSlots.Clear();
		for ( AvatarSlot i = AvatarSlot.FACE; i < AvatarSlot.NUM; ++i )
		{
			GrAvatarPieceData data = getEquippedPieceDataForSlot( i );
			if ( data == null )
			{
				continue;
			}
			AvatarSlot[] hideSlots = data.getHiddenSlots();
			if ( hideSlots != null && hideSlots.Length>0 )
			{
				foreach ( AvatarSlot hideSlot in hideSlots )
				{
					mHideSlots.Add( hideSlot );
				}
			}
		}
	}
    private bool setSlot( GrAvatarPieceData data )
    {
        if( data == null || mAvatar == null )
        {
            return false;
        }

		AvatarSlot slot = data.getSlot();
		// A piece that reports NUM is refused, since NUM would index past mActivePieces.
		if ( slot == AvatarSlot.NUM )
		{
			return false;
		}

		// Stored before the Stampede early return, so the piece is still reapplied once skipping
		// is turned off.
		mActivePieces[ (int)data.getSlot() ] = data;
		addHideSlots ();
		
		if ( mSkipEquip )
		{
			if ( Main.instance.currentSceneMode == Globals.EGameMode.Stampede )
			{
				return false;
			}
		}

		// The piece's skin category selects which mesh and material variant is loaded.
		string type = getSkinType( data.getSkinTypeCategory() );

        string meshName = data.getMesh( type );
        string materialName = data.getMaterial( type );

		mAvatar.setMesh( slot, meshName );
		
		// With no material name, setMaterial is not called for the slot.
		if ( !string.IsNullOrEmpty ( materialName ) )
		{
			mAvatar.setMaterial( slot, materialName );
		}

		updateSpecificSlots ( data, type );
		updatePostSetSlot ( data );
		updateHiddenSlots ();
        return true;
    }
	

	/// <summary>
	/// Patches shirt and leg meshes that depend on other slots, using the new piece in place of
	/// whatever is stored for its slot. Example: equipping ITEM_PANTS_WW2 while the feet piece name
	/// contains "cowboy" sets the legs mesh to mMeshDefaultPath + "/Pants_Half_ww2". The suffix is
	/// the last underscore-separated part of the pants name, in lower case.
	/// </summary>
	private void updateSpecificSlots( GrAvatarPieceData data, string slotSkinType )
	{
		if ( mActivePieces[(int)AvatarSlot.NECK] == null )
		{
			// Fills an empty neck slot with the placeholder piece. This goes back through public
			// setSlot, so it runs this method again for the neck piece and also marks the avatar
			// dirty.
			setSlot( "ITEM_NECK_NONE" );
		}

        // The patches below read the shirt, neck, face, legs and feet pieces, so nothing is
        // patched until all five are set.
        if (isAnySlotEmpty()) return;

		GrAvatarPieceData neckActive = getEquippedPieceDataForSlot( AvatarSlot.NECK );
		GrAvatarPieceData vestActive = getEquippedPieceDataForSlot( AvatarSlot.VEST );
		GrAvatarPieceData shirtActive = getEquippedPieceDataForSlot( AvatarSlot.SHIRT );
		GrAvatarPieceData legActive = getEquippedPieceDataForSlot(AvatarSlot.LEGS);
        GrAvatarPieceData feetActive = getEquippedPieceDataForSlot(AvatarSlot.FEET);

		bool setShirt = false;
		bool setFeet = false;
		
		switch ( data.getSlot() )
		{
		case AvatarSlot.VEST:
			vestActive = data;
			setShirt = true;
			break;
		case AvatarSlot.NECK:
			neckActive = data;
			setShirt = true;
			break;
		case AvatarSlot.SHIRT:
			shirtActive = data;
			setShirt = true;
			break;
        case AvatarSlot.FEET:
            feetActive = data;
            setFeet = true;
            break;
        case AvatarSlot.LEGS:
            legActive = data;
            setFeet = true;
            break;
		}
		
		// Legs or feet changes take this branch; only the four listed pants are patched, and they
		// get the half mesh when the feet name contains one of the listed words.
		if(setFeet)
		{
			if (legActive.getName () == "ITEM_PANTS_REVOLUTION" ||
			    legActive.getName () == "ITEM_PANTS_SANTA" ||
			    legActive.getName () == "ITEM_PANTS_WW2" ||
			    legActive.getName () == "ITEM_PANTS_PILGRIM" )
			{
				string footActiveLower = feetActive.getName ().ToLower ();
				if ( footActiveLower.Contains ("crocdundee") ||
				    footActiveLower.Contains ("cowboy") ||
				    footActiveLower.Contains ("long") ||
				    footActiveLower.Contains ("ww2") ||
				    footActiveLower.Contains ("santa") )
				{
					string[] names = legActive.getName ().Split('_');
					mAvatar.setMesh( AvatarSlot.LEGS,
					                 GrAvatarManager.mMeshDefaultPath + "/Pants_Half_" + names[ names.Length - 1 ].ToLower() );
				}
				else
				{
					mAvatar.setMesh (AvatarSlot.LEGS, legActive.getMesh (slotSkinType));
				}
				mAvatar.setMaterial( AvatarSlot.LEGS, legActive.getMaterial( slotSkinType ) );
			}
		}
		else if ( setShirt )
		{
			string meshString = shirtActive.getMesh( slotSkinType );
			string shirtSuffix = string.Empty;
			
			if ( vestActive != null )
			{
				string vestActiveLower = vestActive.getName().ToLower();
				
				if ( vestActiveLower.Contains ( "jacket" ) )
				{
					// The jacket shirt mesh is used only when the vest slot is not hidden by
					// another piece.
					if (!mHideSlots.Contains(AvatarSlot.VEST))
					{
						meshString = meshString.Replace ( "/Shirt", "/Jacket_Shirt" ); 
					}
				}
			}
			
			if ( neckActive != null && neckActive.getName() != "ITEM_NECK_NONE" )
			{
				// Any neck piece other than the placeholder selects the shirt mesh with this
				// suffix.
				shirtSuffix = "_Sam";
			}
			
			mAvatar.setMesh( AvatarSlot.SHIRT, meshString + shirtSuffix );
			mAvatar.setMaterial( AvatarSlot.SHIRT, shirtActive.getMaterial( slotSkinType ) );
		}
	}

	private void updateHiddenSlots()
	{
		if ( mHideSlots == null || mHideSlots.Count == 0 ) return;

		for (int i = 0; i < mHideSlots.Count; i++)
		{
			mAvatar.setSlotVisible (mHideSlots[i], false);
		}
	}
	/// <summary>
	/// Lists the five slots that updateSpecificSlots dereferences; VEST is not among them, which is
	/// why vestActive is checked for null there.
	/// </summary>
	private bool isAnySlotEmpty()
	{
		int[] requiredSlotIndexList = new int[] { 
				(int)AvatarSlot.SHIRT, 
				(int)AvatarSlot.NECK, 
				(int)AvatarSlot.FACE, 
				(int)AvatarSlot.LEGS, 
				(int)AvatarSlot.FEET };

		for( int i = 0; i < requiredSlotIndexList.Length; i++)
		{
			if ( mActivePieces[ requiredSlotIndexList[i] ] == null )
			{
				return true;
			}
		}
		
		return false;

	}

	private string getAnimationOverride( string animName )
	{
		foreach ( GrAvatarPieceData active in mActivePieces )
		{
			if ( active != null )
			{
				string newName = string.Empty;
				if ( active.getAnimationOverride( animName, out newName ) )
				{
					return newName;
				}
			}
		}
		return animName;
	}

	private void updatePostSetSlot( GrAvatarPieceData data )
	{
		AvatarSlot slot = data.getSlot();
		// Equipping a gun reloads the SCOPE attach point from the skeleton data.
		if ( slot == AvatarSlot.GUN )
		{
			mAvatar.setAttachPoint( AvatarSlot.SCOPE, mSkeletonData.getAttachPoint( AvatarSlot.SCOPE ) );
		}
	}

	/// <summary>
	/// Reapplies pieces in slot order; empty slots pass null, which private setSlot rejects.
	/// </summary>
	private void refreshAllSlots()
	{
		foreach (GrAvatarPieceData piece in mActivePieces)
		{
			setSlot (piece);
		}
		
		mDirty = false;
	}
}
