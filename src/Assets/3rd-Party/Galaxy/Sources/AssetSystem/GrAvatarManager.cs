/*
 * Loads avatar definitions from one XML text asset and keeps them in two name-keyed dictionaries:
 * skeletons for building avatars, and pieces for dressing them. createAvatar builds a game object
 * from a skeleton and makes the result the single active avatar. Equipped inventory items reach
 * that avatar through onItemEquipped, then setInventoryItem, then setItemToAvatar, which call the
 * avatar's setSlot and setSkinType. Store previews use the same path, with mIsPreviewing set so
 * that forced pieces are shown but not equipped in the inventory. onDataLoaded must run before
 * createAvatar can find a skeleton, and addToEvents must be called for equip events to reach the
 * avatar.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class GrAvatarManager : GrSingleton<GrAvatarManager> {

    // GrAvatarManager////////////////////////
    //
    // Handles loading and creating avatars
    // Also manages all GrAvatarPiece data in one place
    //
    // Note: Should be avoided unless needed
    // GrAvatarFactory is the apt way to create/get avatars

    public static string mMeshDefaultPath;
    public static string mMaterialDefaultPath;

    /// <summary>
    /// Read from the required material_gloves_path and material_shirt_path nodes in onDataLoaded,
    /// and exposed through ingameGlovesPath and ingameShirtPath.
    /// </summary>
    private string mIngamePlayerGlovesPath;
    private string mIngamePlayerShirtPath;

    /// <summary>
    /// Keyed by each piece's "id" value, which is matched against InventoryItem.fullId and against
    /// names in force_equip lists.
    /// </summary>
    private Dictionary<string, GrAvatarPieceData> mPieceDict;
    private Dictionary<string, AvatarSkeletonData> mSkeletonDict;

    /// <summary>
    /// Each successful createAvatar(string) replaces this reference. notifyAvatarDestroyed clears
    /// it, and every equip and preview method acts on it.
    /// </summary>
    private GrAvatar mAvatar;
	/// <summary>
	/// While true, forced pieces are shown on the avatar but fItem.equip(0) is skipped, so a
	/// preview never changes the inventory.
	/// </summary>
	private bool mIsPreviewing;
	
	/// <summary>
	/// Used only to find the avatar slot to empty when an equip slot holds no item. WeaponFinish
	/// has no entry because a finish is a skin type, not a slot.
	/// </summary>
	private Dictionary<InventoryItem.eType, AvatarSlot> mSlotMap;

    public GrAvatarManager() {
        mPieceDict = new Dictionary<string, GrAvatarPieceData>();
        mSkeletonDict = new Dictionary<string, AvatarSkeletonData>();
		
		mSlotMap = new Dictionary<InventoryItem.eType, AvatarSlot>();
		mSlotMap.Add(InventoryItem.eType.Face, AvatarSlot.FACE);
		mSlotMap.Add(InventoryItem.eType.Shirt, AvatarSlot.SHIRT);
		mSlotMap.Add(InventoryItem.eType.Vest, AvatarSlot.VEST);
		mSlotMap.Add(InventoryItem.eType.Legs, AvatarSlot.LEGS);
		mSlotMap.Add(InventoryItem.eType.Feet, AvatarSlot.FEET);
		mSlotMap.Add(InventoryItem.eType.Hands, AvatarSlot.HANDS);
		mSlotMap.Add(InventoryItem.eType.Hat, AvatarSlot.HAT);
		mSlotMap.Add(InventoryItem.eType.Glasses, AvatarSlot.GLASSES);
		mSlotMap.Add(InventoryItem.eType.Weapon, AvatarSlot.GUN);
		mSlotMap.Add(InventoryItem.eType.Scope, AvatarSlot.SCOPE);
		mSlotMap.Add(InventoryItem.eType.Neck, AvatarSlot.NECK);
    }

    /// <summary>
    /// These 12 types count as avatar types in isAvatarInventoryType, and setToEquippedItems
    /// applies them in this order.
    /// </summary>
    static public readonly InventoryItem.eType[] inventoryTypes = new InventoryItem.eType[]{
        InventoryItem.eType.Face,
        InventoryItem.eType.Shirt,
        InventoryItem.eType.Vest,
        InventoryItem.eType.Legs,
        InventoryItem.eType.Feet,
        InventoryItem.eType.Hands,
        InventoryItem.eType.Hat,
        InventoryItem.eType.Glasses,
		InventoryItem.eType.Weapon,
		InventoryItem.eType.WeaponFinish,
		InventoryItem.eType.Scope,
		InventoryItem.eType.Neck
    };

    //events
	~GrAvatarManager () {
		// Removes the handler added by addToEvents. Each call to addToEvents adds another
		// subscription, so onItemEquipped would then run once per call for every event.
		InventoryManager im = Main.instance.playerProfile.inventoryManager;
		im.itemEquippedEvent -= onItemEquipped;
	}
	
	public void addToEvents () {
		InventoryManager im = Main.instance.playerProfile.inventoryManager;
		im.itemEquippedEvent += onItemEquipped;
	}

    // ACCESS API

    public GrAvatar getActiveAvatar() {
        return mAvatar;
    }

    /// <summary>
    /// An empty skeleton type is written back into the profile, so later calls with this profile
    /// also see "SKELETON_MALE1". The result is null when that skeleton is not loaded.
    /// </summary>
    public GrAvatar createAvatar(PlayerProfile profile) {
        if(profile.skeletonType == null || profile.skeletonType.Length == 0) {
            profile.skeletonType = "SKELETON_MALE1"; // default
        }

        GrAvatar av = GrSingleton<GrAvatarManager>.instance.createAvatar(profile.skeletonType);
        if(av != null) {
            setToEquippedItems(av, profile);
        }
        return av;
    }

    /// <summary>
    /// Skin and slot removals go to the given avatar, but pieces go through onItemEquipped, which
    /// acts on the active avatar. In createAvatar both are the same object, because
    /// createAvatar(string) makes the new avatar active first.
    /// </summary>
    public void setToEquippedItems(GrAvatar avatar, PlayerProfile profile) {
        if(avatar == null || profile == null) {
            return;
        }

        // set skin
        avatar.setSkinType("skin", profile.skinType);

        // set the avatar pieces
        InventoryManager im = profile.inventoryManager;
        foreach(InventoryItem.eType invType in inventoryTypes) {
			// A null equip slot means the inventory root has no slot for this type, so the avatar
			// is left unchanged for it.
			EquipSlot es = im.root.getEquipSlot(invType);
			if(es != null) {
				InventoryItem item = es.getItem(0);
				if(item != null) {
					onItemEquipped(item);
				} else {
					// An empty equip slot empties the matching avatar slot. WeaponFinish has no
					// mapping, so an empty finish slot removes nothing here.
					AvatarSlot slot;
					if(mSlotMap.TryGetValue(invType, out slot)) {
						avatar.removeSlot(slot);	
					}
				}
			}
        }
        
        // play the default animation
        avatar.playAnimation("Idle", 0f, true, WrapMode.Loop);
    }
	
	/// <summary>
	/// Callers that set mIsPreviewing to true first keep it true during the reapply, so forced
	/// pieces are not equipped. The flag is cleared only afterwards.
	/// </summary>
	public void setToEquippedItems () {
		setToEquippedItems (getActiveAvatar(), Main.instance.playerProfile);
		mIsPreviewing = false;
	}

    /// <summary>
    /// Returns null, and leaves the active avatar unchanged, when the skeleton name is unknown, as
    /// it is before onDataLoaded has run. Any previous active avatar is not touched here; only the
    /// reference moves.
    /// </summary>
    public GrAvatar createAvatar(string name) {
        GrAvatar av = null;
        AvatarSkeletonData data = getSkeletonData(name);
        if(data != null) {
            string gameObjectName = data.GameObjectName;
            GrGameObject gameObject = GrSingleton<GrGameObjectFactory>.getInstance().createGameObject(gameObjectName);
            av = new GrAvatar(gameObject, data);
            mAvatar = av;
        }
        return av;
    }

    public GrAvatarPieceData getPieceData(string pieceName) {
        GrAvatarPieceData data = null;
        mPieceDict.TryGetValue(pieceName, out data);
        return data;
    }

    /// <summary>
    /// Returns a snapshot in dictionary order; later loads or a clear do not change the returned
    /// array.
    /// </summary>
    public GrAvatarPieceData[] getAllPieces() {
        List<GrAvatarPieceData> piecesList = new List<GrAvatarPieceData>(mPieceDict.Values);
        return piecesList.ToArray();
    }

    public AvatarSkeletonData getSkeletonData(string skeletonName) {
        AvatarSkeletonData data = null;
        mSkeletonDict.TryGetValue(skeletonName, out data);
        return data;
    }

    /// <summary>
    /// The parse ignores case, so "hat" gives AvatarSlot.HAT. An empty string returns NUM without a
    /// log, and an unknown name such as "SLOT_HAT" logs and returns NUM. NUM therefore works as a
    /// "no slot" result.
    /// </summary>
    static public AvatarSlot getSlotFromString(string slotString) {
        // Note: this method assumes XML doesn't have the leading "SLOT_" string
        if(slotString.Length > 0) {
            try {
                AvatarSlot slot = (AvatarSlot)Enum.Parse(typeof(AvatarSlot), slotString, true);
                return slot;
            } catch {
                GrDebug.log("Unsupported slot identifier: " + slotString);
            }
        }
        return AvatarSlot.NUM;
    }

    // Checks if the given InventoryType is of the avatar type
    static public bool isAvatarInventoryType(InventoryItem.eType type) {
        return Array.Exists<InventoryItem.eType>(inventoryTypes, delegate(InventoryItem.eType i) {
            return i == type;
        });
    }

    /// <summary>
    /// Destroying any avatar other than the active one leaves mAvatar in place.
    /// </summary>
    public void notifyAvatarDestroyed(GrAvatar avatar) {
        if(avatar == mAvatar) {
            mAvatar = null;
        }
    }

    /// <summary>
    /// Only the two dictionaries are emptied. The default paths, the gloves and shirt paths and the
    /// active avatar keep their values. onDataLoaded adds skeletons with Add, so reloading the same
    /// skeleton names without a clear throws.
    /// </summary>
    public void clear() {
        mPieceDict.Clear();
        mSkeletonDict.Clear();
   }

    /// <summary>
    /// The data is read as a TextAsset whose root element is "xml". The default paths are parsed
    /// before the pieces because skin-type parsing puts them in place of "$default".
    /// </summary>
    public void onDataLoaded(object data, string assetPath) {
        TextAsset asset = data as TextAsset;
        GrXmlReader xmlReader = new GrXmlReader(asset, assetPath);
        XmlDocument doc = xmlReader.getDoc();

        XmlNode root = doc["xml"];

        // parse base paths
        XmlNode meshDefaultNode = root["mesh_path_default"];
        if(meshDefaultNode != null) {
            mMeshDefaultPath = meshDefaultNode.InnerXml;
        }
        XmlNode materialDefaultNode = root["material_path_default"];
        if(materialDefaultNode != null) {
            mMaterialDefaultPath = materialDefaultNode.InnerXml;
        }

        // parse skeletons
        XmlNode skeletonsNode = root["avatar_skeletons"];
        if(skeletonsNode != null && skeletonsNode.HasChildNodes) {
            for(XmlNode node = skeletonsNode.FirstChild; node != null; node = node.NextSibling) {
                // Each child of avatar_skeletons needs a name element. Empty names are skipped,
                // and a repeated name throws from Dictionary.Add.
                string name = node["name"].InnerXml;
                if(name.Length > 0) {
                    mSkeletonDict.Add(name, new AvatarSkeletonData(node));
                }
            }
        }

        // parse pieces
        XmlNode piecesNode = root["avatar_pieces"];
        if(piecesNode != null && piecesNode.HasChildNodes) {
            // A piece whose "copy" value names an already loaded piece starts as a shallow clone
            // of it, and its own XML then overwrites the fields it sets. Only pieces earlier in
            // document order, or from an earlier load, can be copied. For a repeated id the first
            // piece is kept.
            for(XmlNode pieceNode = piecesNode.FirstChild; pieceNode != null; pieceNode = pieceNode.NextSibling) {
                GrAvatarPieceData pieceData = new GrAvatarPieceData();
                copyData(GrXml.getString(pieceNode, "copy", null), ref pieceData);
                pieceData.loadXML(pieceNode);
                string id = pieceData.getName();
                if(mPieceDict.ContainsKey(id)) {
                    GrDebug.log("Ignoring Duplicate AvatarPiece ... " + id);
                } else {
                    mPieceDict.Add(id, pieceData);
                }
            }
        }
        
        // These two nodes are read without null checks, so the asset must contain both.
        mIngamePlayerGlovesPath = root["material_gloves_path"].InnerXml;
        mIngamePlayerShirtPath = root["material_shirt_path"].InnerXml;
    }

    // MONO FUNCTIONS

    public void update(float dt) {
        // Forwards the frame time to the active avatar; does nothing while there is none.
        GrAvatar av = getActiveAvatar();
        if(av != null) {
            av.update(dt);
        }
    }

    public GrAvatarPieceData getAvatarPieceDataForSlot(InventoryItem.eType type) {
        // Takes the player's first equipped item of this type and maps its fullId to piece data.
        // Returns null when nothing is equipped or no piece has that id.
        InventoryManager im = Main.instance.playerProfile.inventoryManager;
        InventoryItem item = im.getEquippedItem(type, 0);
        if(item != null) {
            GrAvatarPieceData data = getPieceData(item.fullId);
            return data;
        }
        return null;
    }

    public void onItemEquipped(InventoryItem item) {
        // Items of other types, items with no slot, and items whose avatar-type parent is not
        // equipped are ignored. Examples of the last case are a scope or finish on a weapon that
        // is not equipped.
        if(item==null || !isAvatarInventoryType(item.type)) {
            return;
        } else {
			if (item.slot == null)
				return;
			
			if (item.parent != null 
			    && isAvatarInventoryType(item.parent.type) 
			    && !item.parent.isEquipped())
				return;

            GrAvatarPieceData avPieceData = GrSingleton<GrAvatarManager>.instance.getPieceData(item.fullId);
            if(avPieceData != null && getActiveAvatar() != null) {
                // A forced piece is shown only when the player owns the matching item and the
                // avatar already shows a piece in that slot. For example, with "Y" shown and "X"
                // forced into that slot, the avatar shows "X" and X is equipped unless previewing.
                // If "X" is already shown, the avatar is set but X is not equipped again.
                string[] items = avPieceData.getForceEquipItems();
                if(items != null) {
                    foreach(string pieceName in items) {
                        GrAvatarPieceData pieceData = GrSingleton<GrAvatarManager>.instance.getPieceData(pieceName);
                        if(pieceData != null) {
                            InventoryItem fItem = Main.instance.playerProfile.inventoryManager.getItem(pieceName);
                            if (fItem != null) {

                                GrAvatarPieceData oldData = getActiveAvatar().getEquippedPieceDataForSlot(pieceData.getSlot());
                                if (oldData != null) {

                                    getActiveAvatar().setSlot(pieceName);

                                    if (!mIsPreviewing && pieceData.getName() != oldData.getName()) {
                                        fItem.equip(0);
                                    }
                                }
                            }
                        }
                    }
                } else if(avPieceData.getSlot() == AvatarSlot.VEST
                          && avPieceData.getName() != "ITEM_VEST_NONE") {

                    GrAvatarPieceData legPieceData = getActiveAvatar().getEquippedPieceDataForSlot(AvatarSlot.LEGS);
                    InventoryItem item2 = Main.instance.playerProfile.inventoryManager.getEquippedItem(InventoryItem.eType.Legs, 0);

                    if (legPieceData != null 
                        && item2 != null 
                        && item2.fullId == "ITEM_PANTS_PULLMAN") {
                        
                        InventoryItem fItem = Main.instance.playerProfile.inventoryManager.getItem("ITEM_PANTS_DENIM_1");
                        
                        getActiveAvatar().setSlot("ITEM_PANTS_DENIM_1");
                        
                        if (!mIsPreviewing && fItem != null) {
                            fItem.equip(0);
                        }
                    }
                }
            }
        }
        // The item's own piece is applied after any forced or replacement pieces.
        setInventoryItem(item);
    }
	
    /// <summary>
    /// An owned store item is shown through the normal equip path. An unowned one is shown by first
    /// restoring the equipped items, which undoes an earlier preview, then putting its purchaseId
    /// on the avatar.
    /// </summary>
    public void onItemPreview(StoreItem storeItem) {
        GrAvatar avatar = getActiveAvatar();
        if(avatar == null || storeItem == null || !isAvatarInventoryType(storeItem.inventoryType)) {
            return;
        } else {

			// checkOverlapItems reads this flag, so it must be true before that call to keep the
			// preview out of the inventory.
			mIsPreviewing = true;
			
			InventoryItem item = Main.instance.playerProfile.inventoryManager.getItem(storeItem.purchaseId);
			if(item!=null) {
					
				setInventoryItem (item);
				checkOverlapItems(storeItem, avatar);
				mIsPreviewing = false;
				return;
				
		    } else {
				
				// setToEquippedItems clears the flag on return, so it is set again here before the
				// preview pieces and checkOverlapItems.
				setToEquippedItems();
				mIsPreviewing = true;
				
				// A previewed weapon drops the equipped weapon's scope and finish, then gets the
				// gun factory's default scope for the previewed gun, if one exists.
				if (storeItem.inventoryType == InventoryItem.eType.Weapon) {
					avatar.removeSlot(AvatarSlot.SCOPE);
					avatar.setSkinTypeToDefault("finish");
				}
				
				if (storeItem.inventoryType == InventoryItem.eType.WeaponFinish) {
					avatar.setSkinType("finish", storeItem.purchaseId);
				} else {
					setItemToAvatar(storeItem.inventoryType, storeItem.purchaseId);
				
					if (storeItem.inventoryType == InventoryItem.eType.Weapon) {
						GrGunScope emptyScope = GrSingleton<GrGunFactory>.instance.getDefaultScope(storeItem.purchaseId);
						if (emptyScope != null) {
							setItemToAvatar(InventoryItem.eType.Scope, emptyScope.name);
						}
					}
				
				}
				
				checkOverlapItems(storeItem, avatar);
				mIsPreviewing = false;
			}
        }
    }
	
	/// <summary>
	/// Uses the same forced-piece and vest-over-PULLMAN rules as onItemEquipped, with fewer checks.
	/// Forced pieces are set even when not owned or when their slot is empty, and equipping needs
	/// ownership plus an empty or different slot. Both callers set mIsPreviewing first, so on those
	/// paths nothing is equipped.
	/// </summary>
	public void checkOverlapItems (StoreItem storeItem, GrAvatar avatar) {
		GrAvatarPieceData avPieceData = GrSingleton<GrAvatarManager>.instance.getPieceData(storeItem.fullId);
            
		if(avPieceData != null) {
			string[] items = avPieceData.getForceEquipItems();

			if(items != null) {
				foreach(string pieceName in items) {
						GrAvatarPieceData pieceData = GrSingleton<GrAvatarManager>.instance.getPieceData(pieceName);
						if (pieceData == null)
							continue;
						GrAvatarPieceData oldData = avatar.getEquippedPieceDataForSlot(pieceData.getSlot());
						InventoryItem fItem = Main.instance.playerProfile.inventoryManager.getItem(pieceName);
						
						GrAvatarPieceData newPieceData = GrSingleton<GrAvatarManager>.instance.getPieceData(pieceName);
						
						getActiveAvatar().setSlot(pieceName);
	
						if (!mIsPreviewing && fItem != null && (oldData == null || oldData.getName() != newPieceData.getName())) {
							fItem.equip(0);
						}
				}
			} else if(avPieceData.getSlot() == AvatarSlot.VEST) {
				
				GrAvatarPieceData legPieceData = avatar.getEquippedPieceDataForSlot(AvatarSlot.LEGS);
				// Unlike onItemEquipped, this checks the legs piece the avatar shows rather than
				// the equipped inventory item, and does not exclude ITEM_VEST_NONE.
				if (legPieceData != null && legPieceData.getName() == "ITEM_PANTS_PULLMAN") {
					
					InventoryItem fItem = Main.instance.playerProfile.inventoryManager.getItem("ITEM_PANTS_DENIM_1");
					
					getActiveAvatar().setSlot("ITEM_PANTS_DENIM_1");
					
					if (!mIsPreviewing && fItem != null) {
						fItem.equip(0);
					}
				}
				
			}
			
			// A shirt piece whose slot the avatar lists as hidden also removes the vest. No other
			// slot has a case here.
			if (avatar.hiddenSlots.Contains(avPieceData.getSlot())) {

				switch (avPieceData.getSlot())
				{
				    case AvatarSlot.SHIRT:
							
						avatar.removeSlot(AvatarSlot.VEST);
						break;
						
				}
			}
		}
		
	}
	
	public void onItemPreviewClear(StoreItem storeItem) {
        GrAvatar avatar = getActiveAvatar();
        // Acts only when the previewed piece is currently shown. The flag stays true during the
        // restore so nothing is equipped, and setToEquippedItems clears it.
        if(avatar == null || storeItem == null || !isAvatarInventoryType(storeItem.inventoryType) || !avatar.isAvatarPieceActive(storeItem.purchaseId)) {
            return;
        } else {
					
			mIsPreviewing = true;
			
			setToEquippedItems();
        }
    }
	
	// INGAME HELPERS /////////////////////

    public string ingameGlovesPath {
        get {
            return mIngamePlayerGlovesPath;
        }
    }

    public string ingameShirtPath {
        get {
            return mIngamePlayerShirtPath;
        }
    }

    public void setInventoryItem(InventoryItem item) {
        if(item == null) {
            return ;
        }
        
        GrAvatar avatar = getActiveAvatar();

        if(avatar == null || !isAvatarInventoryType(item.type)) {
            return;
        }

        // A finish sets the skin and then puts the parent weapon's piece on again, so the finish
        // needs a non-null parent. For example, a weapon removes the scope, then applies its
        // equipped finish and scope through this method. Those calls do not recurse further, and
        // null children return at once.
        if(item.type == InventoryItem.eType.WeaponFinish) {
            avatar.setSkinType("finish", item.id);
			setItemToAvatar(item.parent.type, item.parent.id);
		}
		else
        	setItemToAvatar(item.type, item.id);

        if(item.type == InventoryItem.eType.Weapon) {
			avatar.removeSlot(AvatarSlot.SCOPE);
			setInventoryItem(item.getEquippedItem(InventoryItem.eType.WeaponFinish, 0));
            setInventoryItem(item.getEquippedItem(InventoryItem.eType.Scope, 0));
        }
    }

    /// <summary>
    /// Applying a weapon clears both BOW and GUN so that only one weapon is shown. Idle restarts
    /// with a 0.25 blend only when setSlot returns true.
    /// </summary>
    private void setItemToAvatar(InventoryItem.eType itemType, string itemId) {
        
        if(itemType == InventoryItem.eType.WeaponFinish) {
            getActiveAvatar().setSkinType("finish", itemId);
        } else {
            if(itemType == InventoryItem.eType.Weapon) {
                getActiveAvatar().removeSlot(AvatarSlot.BOW);
                getActiveAvatar().removeSlot(AvatarSlot.GUN);
            }
            if(getActiveAvatar().setSlot(itemId)) {

               getActiveAvatar().playAnimation("Idle", 0.25f, true, WrapMode.Loop);
			}
        }
    }

    /// <summary>
    /// An empty name leaves the fresh instance. A missing name logs and also keeps it. A found name
    /// replaces it with a MemberwiseClone that shares the source's collections. The XML loaders
    /// then assign new objects instead of writing into shared ones, and anim overrides are copied
    /// before new entries are added.
    /// </summary>
    private void copyData(string str, ref GrAvatarPieceData data) {
        if(!String.IsNullOrEmpty(str)) {
            GrAvatarPieceData copyData = getPieceData(str);
            if(copyData != null) {
                data = copyData.shallowCopy();
            } else {
                GrDebug.log("GrAvatarPieceData copy not found: " + str);
            }
        }
    }
}

// AvatarSkeletonData ////////////////////////////////

public class AvatarSkeletonData {

    /// <summary>
    /// A fixed pairing of an avatar slot with a bone name, built from one attach_point element.
    /// </summary>
    public class AttachPoint {
        private AvatarSlot mSlot;
        private string mBoneName;

        public AttachPoint(AvatarSlot slot, string boneName) {
            mSlot = slot;
            mBoneName = boneName;
        }

        public AvatarSlot Slot {
            get { return mSlot; }
        }
        public string BoneName {
            get { return mBoneName; }
        }
    }

    private string mGameObjectName;
    private List<AttachPoint> mAttachPoints;

    /// <summary>
    /// A missing gameobject element gives an empty name, and attach_points is optional.
    /// </summary>
    public AvatarSkeletonData(XmlNode node) {
        mAttachPoints = new List<AttachPoint>();
        mGameObjectName = getXmlString(node["gameobject"]);
        loadAttachPoints(node["attach_points"]);
    }

    public string GameObjectName {
        get { return mGameObjectName; }
    }

    /// <summary>
    /// The first attach point for a slot wins, so later ones for the same slot are never returned.
    /// Returns null when no attach point matches.
    /// </summary>
    public string getAttachPoint(AvatarSlot slot) {
        AttachPoint attachPt = mAttachPoints.Find(delegate(AttachPoint p) {
            return p.Slot == slot;
        });
        if(attachPt != null) {
            return attachPt.BoneName;
        }
        return null;
    }

    private void loadAttachPoints(XmlNode attachPointsNode) {
        if(attachPointsNode != null && attachPointsNode.HasChildNodes) {
            for(XmlNode node = attachPointsNode.FirstChild; node != null; node = node.NextSibling) {
                // Children with other names are skipped. An unparseable slot is stored as NUM.
                if(node.Name == "attach_point") {
                    AvatarSlot slot = GrAvatarManager.getSlotFromString(getXmlString(node["slot"]));
                    string boneName = getXmlString(node["bone"]);
                    mAttachPoints.Add(new AttachPoint(slot, boneName));
                }
            }
        }
    }

    /// <summary>
    /// A missing node gives an empty string. InnerXml returns markup as written, so "&amp;amp;" is
    /// not turned into "&amp;".
    /// </summary>
    private string getXmlString(XmlNode node) {
        if(node == null) {
            return string.Empty;
        }

        return node.InnerXml;
    }
}

// GrAvatarPieceData ////////////////////////////////

public class GrAvatarPieceData {

    /// <summary>
    /// Mesh, material and in-game texture for one skin type. As a struct it is copied whenever it
    /// is stored or returned.
    /// </summary>
    private struct ModelResource {
        public string mMesh;
        public string mMaterial;
        public string mIngameTexture;

        public ModelResource(string mesh, string mat, string tex) {
            mMesh = mesh;
            mMaterial = mat;
            mIngameTexture = tex;
        }
    }

    // private classes for holding a single/multiple set of data
    // based on skintype
    private abstract class Data<TResource> {
        abstract public TResource getResources(string rscName);
        abstract public void setResources(string rscName, TResource rsc);
    }
    /// <summary>
    /// The resource name is ignored: each set replaces the one value, and a get before any set
    /// returns a struct with null strings.
    /// </summary>
    private class SingleData<TResource> : Data<TResource> { // data has only one resource
        private TResource mResources;

        public SingleData() { }
        override public TResource getResources(string rscName) {
            return mResources;
        }
        override public void setResources(string rscName, TResource rsc) {
            mResources = rsc;
        }
    }
    private class MultiData<TResource> : Data<TResource> { // data has multiple resources
        private Dictionary<string, TResource> mResources;
        private string mDefault;

        public MultiData(string defaultString) {
            mResources = new Dictionary<string, TResource>();
            mDefault = defaultString;
        }

        /// <summary>
        /// With entries "DEFAULT" and "dark", asking for "light" returns the "DEFAULT" entry. With
        /// no "DEFAULT" entry it returns a struct with null strings, so getMesh then gives null.
        /// </summary>
        override public TResource getResources(string rscName) {
            TResource rsc;
            if(mResources.TryGetValue(rscName, out rsc)) {
                return rsc;
            }
            if(mResources.TryGetValue(mDefault, out rsc)) {
                return rsc;
            }
            return rsc;
        }
        /// <summary>
        /// A later set for the same name replaces the earlier entry instead of throwing.
        /// </summary>
        override public void setResources(string rscName, TResource rsc) {
            if(mResources.ContainsKey(rscName)) {
                mResources.Remove(rscName);
            }
            mResources.Add(rscName, rsc);
        }
    }

    private string mProperty = string.Empty;
    private string mName;
    private string mIngameMaterial;    
    /// <summary>
    /// Keeps the enum's default value when the XML has no slot element.
    /// </summary>
    private AvatarSlot mSlot;
    private string mSkinTypeCategory;
    private PlayerAttributes mAttributes;
    private Data<ModelResource> mModelData;
    private Dictionary<string, string> mAnimOverride;
    /// <summary>
    /// Null when the XML has no hide_slots element.
    /// </summary>
    private List<AvatarSlot> mHideSlots;
    /// <summary>
    /// Null when the XML has no force_equip element. onItemEquipped and checkOverlapItems use null
    /// to choose the vest and legs rule instead of forced pieces.
    /// </summary>
    private string[] mForceEquipItems;
 
    /// <summary>
    /// The constructor used by onDataLoaded. loadXML is called separately, after copyData.
    /// </summary>
    public GrAvatarPieceData() {
        mAnimOverride = new Dictionary<string, string>();
        mModelData = new SingleData<ModelResource>();
        mAttributes = new PlayerAttributes();
    }

    /// <summary>
    /// Unlike the parameterless constructor, mAttributes stays null here unless the XML has an
    /// attributes element.
    /// </summary>
    public GrAvatarPieceData(XmlNode node) {
        mAnimOverride = new Dictionary<string, string>();
        loadXML(node);
        if(mModelData == null) {
            mModelData = new SingleData<ModelResource>(); // default
        }
    }

    /// <summary>
    /// The clone shares all reference fields with this instance.
    /// </summary>
    public GrAvatarPieceData shallowCopy() {
        return (GrAvatarPieceData)this.MemberwiseClone();
    }

    // Properties

    public string getProperty() {
        return mProperty;
    }
	
    public string getName() {
        return mName;
    }

    public string getIngameMaterial() {
        return mIngameMaterial;
    }

    public AvatarSlot getSlot() {
        return mSlot;
    }

    /// <summary>
    /// Returns a new array on each call, or null when no slots are hidden.
    /// </summary>
    public AvatarSlot[] getHiddenSlots() {
        if(mHideSlots != null) {
            return mHideSlots.ToArray();
        }
        return null;
    }
    
    public string[] getForceEquipItems() {
        return mForceEquipItems;
    }

    public string getSkinTypeCategory() {
        return mSkinTypeCategory;
    }

    public PlayerAttributes getAttributes() {
        return mAttributes;
    }

    // API

    public string getMesh(string skinType) {
        // With SingleData the skin type is ignored. With MultiData an unknown type falls back to
        // "DEFAULT".
        return mModelData.getResources(skinType).mMesh;
    }

    public string getMaterial(string skinType) {
        return mModelData.getResources(skinType).mMaterial;
    }

    public string getIngameTexture(string skinType) {
        return mModelData.getResources(skinType).mIngameTexture;
    }

    public bool getAnimationOverride(string animName, out string animOverride) {
        return mAnimOverride.TryGetValue(animName, out animOverride);
    }

    // XML LOADING

    public void loadXML(XmlNode node) {
        // Children are read in document order, so a repeated element overrides the earlier one.
        // Unknown elements are ignored. Fields whose elements are absent keep their current
        // values, which keeps the values of a copied piece.
        if(node == null) {
            return;
        }

        if(node != null && node.HasChildNodes) {
            for(XmlNode attrNode = node.FirstChild; attrNode != null; attrNode = attrNode.NextSibling) {
               if(attrNode.Name == "skin_types")  {
                    loadSkinTypes(attrNode);
               }
               else if(attrNode.Name == "anim_overrides") {
                    mAnimOverride = new Dictionary<string, string>(mAnimOverride); // a shallow copy shares the original's
                    loadAnimOverrides(attrNode);
               }
               else if(attrNode.Name == "property") {
                    mProperty = getXmlString(attrNode);
               }
               else if(attrNode.Name == "id") {
                    mName = getXmlString(attrNode);
               }
               else if(attrNode.Name == "slot") {
                    // An unparseable slot name becomes NUM.
                    mSlot = GrAvatarManager.getSlotFromString(getXmlString(attrNode));
               }
               else if(attrNode.Name == "hide_slots") {
                    loadHiddenSlots(attrNode);
               }
               else if(attrNode.Name == "force_equip") {
                    loadForceItems(attrNode);
               }
               else if(attrNode.Name == "attributes") {
                    mAttributes = new PlayerAttributes();
                    mAttributes.loadFromXml(attrNode);
               }
            }
        }
    }

    // XML PARSING

	private void loadSkinTypes(XmlNode node) {
        XmlAttribute attribute = GrXml.getAttributeFromNode(node, "category");
        if(attribute != null) {
            mSkinTypeCategory = attribute.Value;
        }
        if(node.HasChildNodes) {
            // The count covers all child nodes, including XML comments. A single skin_type with a
            // comment beside it therefore gets MultiData with the "DEFAULT" fallback.
            if(node.ChildNodes.Count > 1) {
                mModelData = new MultiData<ModelResource>("DEFAULT");
            } else {
                mModelData = new SingleData<ModelResource>();
            }
            string defaultMesh = string.Empty;
            for(XmlNode curNode = node.FirstChild; curNode != null; curNode = curNode.NextSibling) {
                if(curNode.Name == "skin_type") {
                    string type = getXmlString(curNode["type"]);
                    // defaultMesh is passed as the fallback. After the first non-empty mesh, later
                    // skin types that omit mesh reuse it, with "$default" already replaced.
                    string mesh = GrXml.getString(curNode, "mesh", defaultMesh);
					string material = getXmlString(curNode["material"]);
					string texture = getXmlString(curNode["ingame_texture"]);
                    // An empty type is stored under "DEFAULT", the key MultiData falls back to.
                    if(type.Length == 0) { // default
                        type = "DEFAULT";
                    }
					
					// Uses whatever static paths are set at parse time, which is why onDataLoaded
					// reads them before the pieces.
					mesh = mesh.Replace("$default", GrAvatarManager.mMeshDefaultPath);
					material = material.Replace("$default", GrAvatarManager.mMaterialDefaultPath);

					mModelData.setResources(type, new ModelResource(mesh, material, texture));

                    if(String.IsNullOrEmpty(defaultMesh) && !String.IsNullOrEmpty(mesh)) {
                        defaultMesh = mesh;
                    }
				}
			}
		}
	}

	/// <summary>
	/// Each anim_override needs a non-empty name attribute; its text is the replacement animation.
	/// For a repeated name the last entry wins.
	/// </summary>
	private void loadAnimOverrides(XmlNode node) {
		if(node.HasChildNodes) {
            for(XmlNode curNode = node.FirstChild; curNode != null; curNode = curNode.NextSibling) {
                if(curNode.Name == "anim_override") {
                    string name = string.Empty;
                    XmlAttribute nameAttr = GrXml.getAttributeFromNode(curNode, "name");
                    if(nameAttr != null) {
                        name = nameAttr.Value;
                    }
                    if(name.Length == 0) {
                        continue;
                    }
                    string animName = getXmlString(curNode);
                    if(mAnimOverride.ContainsKey(name)) {
                        mAnimOverride.Remove(name);
                    }
                    mAnimOverride.Add(name, animName);
                }
			}
		}
	}
    
    private void loadHiddenSlots(XmlNode node) {
        if(node!=null && !String.IsNullOrEmpty(node.InnerXml)) {
            // "HAT,GLASSES" gives [HAT, GLASSES]. Entries are not trimmed, and any name that fails
            // to parse is stored as NUM.
            string[] hideSlots = node.InnerXml.Split(',');
            if(hideSlots != null && hideSlots.Length > 0) {
                mHideSlots = new List<AvatarSlot>();
                foreach(string slotName in hideSlots) {
                    mHideSlots.Add(GrAvatarManager.getSlotFromString(slotName));
                }
            }
        }
    }
    
    private void loadForceItems(XmlNode node) {
        if(node != null && !String.IsNullOrEmpty(node.InnerXml)) {
            // The entries are piece ids, looked up with getPieceData and with inventory getItem.
            mForceEquipItems = node.InnerXml.Split(',');
        }
    }
    
    private string getXmlString(XmlNode node) {
		if(node == null) {
			return string.Empty;
		}
		
		return node.InnerXml;
	}
}
