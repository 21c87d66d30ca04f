/*
 * Keeps the player's carried guns, tracks which one is current, and manages the first-person arms,
 * gloves and melee knife drawn with them. The constructor instantiates hidden glove and arm models
 * under the main camera. On each switch, attachArmsToCurrentWeapon and then
 * attachGlovesToCurrentWeapon rebind those skinned meshes onto the weapon's same-named bones and
 * apply the outfit textures. The knife is a separate object: setKnifeAsCurrentWeapon moves the
 * arms onto it, processInput or processTouchInput turn a horizontal swipe into a stab once
 * canAttackWithKnife is set, updateObjects runs the stab and blood, and hideKnifeObject returns
 * the arms to the current gun.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GrGunManager
{
    private List<GrGun> mGunList;
    /// <summary>
    /// After setActive(int), mCurrent is mGunList[mCurrentId]; setActive(string) leaves both as
    /// before when no name matches.
    /// </summary>
    private GrGun mCurrent;
    private int mCurrentId;
        
    private GrGameObject mKnifeObject;
    private bool mIsKnifeActive;
    /// <summary>
    /// Animal being stabbed; set when the knife comes out and cleared when it is put away.
    /// </summary>
    private GrAnimal mAttackAnimal;
    private bool mCanAttackWithKnife;
    private Vector3 mMouseDownPosition;
    private bool mIsMouseDown;
    /// <summary>
    /// Time accumulated during a stab clip, compared with a small threshold in updateObjects.
    /// </summary>
    private float mTimeGap;
    private GameObject mKnifeTip;
    private GameObject mCurrentGlove;
    private GameObject mArms;
    /// <summary>
    /// -1 before any press; afterwards the realtime of the last mouse press, used to time the
    /// swipe.
    /// </summary>
    private float mMouseDownTime = -1f;
    /// <summary>
    /// Finger id of the touch that began a swipe, or -1 when no finger is tracked.
    /// </summary>
    private int mTouchId = -1;

    public GrGunManager ()
    {
        mGunList = new List<GrGun>();

        // The glove prefab is chosen by a case-insensitive substring of the hands item's property.
        // fingerless is tested first, so a property containing both fingerless and another keyword
        // gets the fingerless model.
        GrAvatarPieceData gloveItem = GrSingleton<GrAvatarManager>.instance.getAvatarPieceDataForSlot(InventoryItem.eType.Hands);
        string symbol = gloveItem.getMaterial(Main.instance.playerProfile.skinType);
        string gloveType = gloveItem.getProperty();
		
	if (gloveType.ToLower().Contains ("fingerless")) {
            mCurrentGlove = UnityEngine.Object.Instantiate(Resources.Load("Core/Objects/PlayerGloves/Gloves/Gloves_Fingerless")) as GameObject;
        } else if (gloveType.ToLower().Contains("base")) {
            mCurrentGlove = UnityEngine.Object.Instantiate(Resources.Load("Core/Objects/PlayerGloves/Gloves/FullFingers")) as GameObject;
        } else if (gloveType.ToLower().Contains("fullfinger"))  {
            mCurrentGlove = UnityEngine.Object.Instantiate(Resources.Load("Core/Objects/PlayerGloves/Gloves/Gloves_FullFingers")) as GameObject;
	} else {
	    GrDebug.assert(false);	
        }

        // Glove and arms start disabled, parented to the main camera and on its layer; the attach
        // methods enable them once a weapon's bones are known.
        mCurrentGlove.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
        mCurrentGlove.transform.parent = Camera.main.transform;
        GrUnity.setLayerRecursively(mCurrentGlove,Camera.main.gameObject.layer);
        mCurrentGlove.active = false;
        
        mArms = UnityEngine.Object.Instantiate(Resources.Load("Core/Objects/PlayerGloves/Arms/HandBare_Shirt")) as GameObject;
        mArms.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
        mArms.transform.parent = Camera.main.transform;
        GrUnity.setLayerRecursively(mArms, Camera.main.gameObject.layer);
        mArms.active = false;
    }

    public void init ()
    {
    }

    ~GrGunManager ()
    {

    }    
    
    /// <summary>
    /// Must run before the knife is used: setKnifeAsCurrentWeapon does nothing while mKnifeObject
    /// is null, and spawnKnifeBlood needs the mKnifeTip found here.
    /// </summary>
    public void createKnifeObject()
    {
        InventoryManager inventory = Main.instance.playerProfile.inventoryManager;

        if (inventory.isItemEquipped("ITEM_CONSUMABLE_KNIFE_MELEE_INFINITE"))
        {
            mKnifeObject = GrSingleton<GrGameObjectFactory>.instance.createGameObject("GR_Infinite_Knife");
        }
        else
        {
            mKnifeObject = GrSingleton<GrGameObjectFactory>.instance.createGameObject("GR_Knife");
        }

        GrDebug.assert(mKnifeObject != null);

        mKnifeObject.setTransformParent(GrSingleton<GrCameraManager>.getInstance().getActive().getTransform());
        // Same local offset that GrGunFactory.createGun gives non-bow guns.
        mKnifeObject.setLocalPosition(new Vector3(0.04f, -1.735f, -0.15f));
        mKnifeObject.setLocalRotation(Quaternion.identity);
        mKnifeObject.setVisible(false);
        mKnifeObject.setAnimCullingType(AnimationCullingType.BasedOnUserBounds);
        
        mKnifeTip = GrUnity.findChildRecursively(mKnifeObject.gameObject, "KnifeTip");

        GrUnity.setLayerRecursively(mKnifeObject.gameObject,Camera.main.gameObject.layer);
    }
       
    public void setKnifeAsCurrentWeapon(GrAnimal animal)
    {
        // While the knife is already out, a second call does nothing and keeps the first animal.
        // Attacks stay off until a caller sets canAttackWithKnife.
        if (mKnifeObject != null && !mIsKnifeActive)
        {
            mAttackAnimal = animal;
            mKnifeObject.setVisible(true);

            // Arms go first because the glove step copies the arms' position and rotation.
            attachArmsToCurrentWeapon(mKnifeObject);
            attachGlovesToCurrentWeapon(mKnifeObject);
            attachHandsAndGlovesToGun(mKnifeObject);

            mKnifeObject.playAnimation("idle");
            mIsKnifeActive = true;
            mCanAttackWithKnife = false;
        }
    }    
    
    /// <summary>
    /// If the player is alive and the knife was out, the arms return to mCurrent, which must be
    /// set. If the player is dead, only the knife is hidden and the attack state cleared, and the
    /// camera's attack is left as is.
    /// </summary>
    public void hideKnifeObject(bool isPlayerDead)
    {
        if (mKnifeObject != null)
        {
            mKnifeObject.setVisible(false);

            if (!isPlayerDead && mIsKnifeActive)
            {                
                attachArmsToCurrentWeapon(mCurrent.getGunObject());
                attachGlovesToCurrentWeapon(mCurrent.getGunObject());
                attachHandsAndGlovesToGun(mCurrent.getGunObject());
                
                // Bows reload automatically; other guns force a reload when the magazine is at 0
                // and otherwise only reset.
                if (mCurrent.getData().fireType == GrGunData.eFireType.NormalBow)
                {
                    mCurrent.autoReload();
                }
                else
                {
                    if (mCurrent.bulletCount == 0)
                    {
                        mCurrent.forceReload();
                    }
                    else
                    {
                        mCurrent.resetGun();
                    }
                }
                
                // A zoomed gun stays hidden, and the hands are hidden with it.
                if (mCurrent.isZoom == false)
                {
                    mCurrent.setVisible(true);
                }
                else
                {
                    setVisibilityHandGloves(false);
                }
                mIsKnifeActive = false;
                
                InventoryManager inventory = Main.instance.playerProfile.inventoryManager;
                // Each knife use spends one consumable knife unless the infinite knife is
                // equipped; the quantity is only lowered while it is above zero.
                if (!inventory.isItemEquipped("ITEM_CONSUMABLE_KNIFE_MELEE_INFINITE"))
                {
                    InventoryItem knife = inventory.getItem("ITEM_CONSUMABLE_KNIFE_MELEE");
                    if (knife != null && knife.quantity > 0)
                    {
                        knife.addQuantity(-1);
                    }
                }
            }

            mCanAttackWithKnife = false;
            mAttackAnimal = null;
        }

        if (!isPlayerDead)
        {
            GrGameCamera gameCamera = GrSingleton<GrCameraManager>.instance.getActive() as GrGameCamera;
            gameCamera.removeAttack();
        }
    }

    /// <summary>
    /// Every gun is hidden, and the last one whose name matches becomes current; with no match, the
    /// previous current gun is shown again. The gun stays hidden while zoomed. The arms and gloves
    /// are rebound but not reparented here.
    /// </summary>
    public void setActive(string name)
    {
        for (int i = 0; i < mGunList.Count; i ++)
        {
            mGunList[i].setVisible(false);
            if (mGunList[i].getData().name == name)
            {
                mCurrentId = i;
                mCurrent = mGunList[i];
            }
        }

        mCurrent.setVisible(!mCurrent.isZoom);
        attachArmsToCurrentWeapon(mCurrent.getGunObject());
        attachGlovesToCurrentWeapon(mCurrent.getGunObject());
    }

    /// <summary>
    /// Leaves the glove untouched when there is no glove or when the texture for the player's skin
    /// type cannot be loaded.
    /// </summary>
    public void attachGlovesToCurrentWeapon(GrGameObject grGameObject) 
    {
		if(mCurrentGlove == null) {
			return;	
		}
		
        GrAvatarPieceData gloveItem = GrSingleton<GrAvatarManager>.instance.getAvatarPieceDataForSlot( InventoryItem.eType.Hands);
        string t = GrSingleton<GrAvatarManager>.instance.ingameGlovesPath + gloveItem.getIngameTexture(Main.instance.playerProfile.skinType);
		
        Texture assetTexture = Resources.Load(t, typeof(Texture)) as Texture;
        if(assetTexture == null) {
            Debug.LogError(" Unknown Texture  : " + t);
            return;					
        }

        mCurrentGlove.active = true;
        mCurrentGlove.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
        mCurrentGlove.GetComponentInChildren<SkinnedMeshRenderer>().updateWhenOffscreen = true;
        // The glove copies the arms' pose, so the arms must already be attached to this weapon.
        mCurrentGlove.transform.position = mArms.transform.position;
        mCurrentGlove.transform.rotation = mArms.transform.rotation;

        SkinnedMeshRenderer renderer = mCurrentGlove.GetComponentInChildren<SkinnedMeshRenderer>();

        if (renderer == null) {
            Debug.Log("Renderer missing ");
            return;
        }
        
        Transform[] bones = renderer.bones;
        List<Transform> matchedBones = new List<Transform>();

        // Each glove bone is looked up by name anywhere under the weapon object. Rebinding happens
        // only when every bone is found: with 20 of 20 the bones and texture are replaced, but
        // with 19 of 20 the old bones and texture stay and a message is logged.
        for (int i = 0; i < bones.Length; i++) {

            string strBoneName = bones[i].name;
            GameObject foundBone = GrUnity.findChildRecursively(grGameObject.gameObject, strBoneName);

            if (foundBone != null) {
                matchedBones.Add(foundBone.transform);
            }
        }

        if (matchedBones.Count == bones.Length) {
            renderer.bones = matchedBones.ToArray();
            renderer.material.mainTexture = assetTexture;
        } 
        else {
            Debug.Log("Bone Mismatch , check bone hierarchy ");
        }
    }

    public void attachArmsToCurrentWeapon(GrGameObject grGameObject) 
    {       
		// Read Shirt Item
        GrAvatarPieceData shirtItem = GrSingleton<GrAvatarManager>.instance.getAvatarPieceDataForSlot(InventoryItem.eType.Shirt);
		// Read Vest Item
		GrAvatarPieceData vestItem = GrSingleton<GrAvatarManager>.instance.getAvatarPieceDataForSlot(InventoryItem.eType.Vest);
		
		// If the Vest is a Jacket
		if (vestItem != null && vestItem.getName().ToLower().Contains("jacket"))
		{
			shirtItem = vestItem;
		}
		
		// Find Shirt skinType Texture
        string asset = GrSingleton<GrAvatarManager>.instance.ingameShirtPath + shirtItem.getIngameTexture(Main.instance.playerProfile.skinType);

        Texture assetTexture = Resources.Load(asset, typeof(Texture)) as Texture;

        if (assetTexture == null) {
            Debug.LogError(" Unknown Texture  : " + asset);
            return;
        }

        mArms.active = true;
        mArms.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
        mArms.GetComponentInChildren<SkinnedMeshRenderer>().updateWhenOffscreen = true;
        SkinnedMeshRenderer renderer = mArms.GetComponentInChildren<SkinnedMeshRenderer>();

        if (renderer == null) {
            Debug.LogError("Renderer missing ");
            return;
        }

        Transform[] bones = renderer.bones;
        List<Transform> matchedBones = new List<Transform>();

        // Same all-or-nothing bone matching as for the glove, e.g. one missing bone leaves the
        // arms' old bones and texture in place.
        for (int i = 0; i < bones.Length; i++) {

            string strBoneName = bones[i].name;
            GameObject foundBone = GrUnity.findChildRecursively(grGameObject.gameObject, strBoneName);

            if (foundBone != null) {
                matchedBones.Add(foundBone.transform);
            }
        }

        if (matchedBones.Count == bones.Length) {
            renderer.bones = matchedBones.ToArray();
            renderer.material.mainTexture = assetTexture;
        }
        else {
            Debug.Log("Bone Mismatch , check bone hierarchy ");
        }
    }

    /// <summary>
    /// Reparents the arm and glove transforms so they move with the weapon; does nothing unless
    /// both exist.
    /// </summary>
    public void attachHandsAndGlovesToGun(GrGameObject grGameObject)
    {
        if (mArms != null && mCurrentGlove != null)
        {
            mArms.transform.parent = grGameObject.getTransform();
            mCurrentGlove.transform.parent = grGameObject.getTransform();
        }
    }

    public void stopAllGuns()
    {
        if (mGunList != null)
        {
            for (int i = 0; i < mGunList.Count; i++)
            {
                mGunList[i].stopAllAnimations();
            }
        }
    }

    /// <summary>
    /// Guns match by data name, not by reference. Only the first match is reset, destroyed and
    /// replaced in the same slot, so list order and count stay the same, and the new gun then
    /// becomes current.
    /// </summary>
    public void replaceGunAndActivate(GrGun fromGun, GrGun toGun)
    {
        if (mGunList != null)
        {
            for (int i = 0; i < mGunList.Count; i++)
            {
                GrGun gun = mGunList[i];

                if (gun.getData().name == fromGun.getData().name)
                {
                    gun.resetGun();
                    gun.stopAllAnimations();
                    gun.destroy();
                    mGunList[i] = toGun;
                    setActive(toGun.getData().name);

                    break;
                }
            }
        }
    }

    /// <summary>
    /// id must be below gunCount; larger ids are ignored. Unlike the name overload, this shows the
    /// gun even while zoomed.
    /// </summary>
    public void setActive(int id)
    {
        if (id >= mGunList.Count)
        {
            return;
        }

        mCurrentId = id;
        mCurrent = mGunList[mCurrentId];

        for (int i = 0; i < mGunList.Count; i ++)
        {
            mGunList[i].setVisible(false);
        }

        mCurrent.setVisible(true);
        attachArmsToCurrentWeapon(mCurrent.getGunObject());
        attachGlovesToCurrentWeapon(mCurrent.getGunObject());
    }

    public GrGun getActive()
    {
        return mCurrent;
    }

    /// <summary>
    /// Returns the gun after the current one, wrapping to index 0; with 3 guns and current id 2 it
    /// returns index 0. Returns null with fewer than two guns.
    /// </summary>
    public GrGun getSecondary()
    {
        if (mGunList.Count > 1)
        {
            int nextId = getNextGunIndex();

            if (mGunList[nextId] != mCurrent)
            {
                return mGunList[nextId];
            }
        }

        return null;
    }
    
    public GrGun getGun(string gunName)
    {
        if (mGunList != null)
        {
            return mGunList.Find(gun => gun.getData().name == gunName);
        }
        return null;
    }

    /// <summary>
    /// Unlike destroy, this keeps the list empty but usable, so guns can be added again.
    /// </summary>
    public void deleteAllObjects()
    {
        foreach (GrGun gun in mGunList)
        {
            gun.destroy();
        }
        if (mCurrentGlove != null)
        {
            UnityEngine.Object.Destroy(mCurrentGlove);
        }
        if (mArms != null)
        {
            UnityEngine.Object.Destroy(mArms);
        }
        mGunList.Clear();
        mCurrentGlove = null;
        mArms = null;
    }

    /// <summary>
    /// Afterwards mGunList is null, so only methods that test it for null (stopAllGuns,
    /// replaceGunAndActivate, getGun, deleteObject) can still be called.
    /// </summary>
    public void destroy()
    {
        foreach (GrGun gun in mGunList)
        {
            gun.destroy();
        }
        if (mCurrentGlove != null)
        {
            UnityEngine.Object.Destroy(mCurrentGlove);
        }
        if (mArms != null)
        {
            UnityEngine.Object.Destroy(mArms);
        }
        mGunList.Clear();
        mGunList = null;
        mCurrentGlove = null;
        mArms = null;
    }

    public List<GrGun> list
    {
        get
        {
            return mGunList;
        }
    }

    public int gunCount
    {
        get
        {
            return mGunList.Count;
        }
    }

    public bool isKnifeActive
    {
        get { return mIsKnifeActive; }
    }

    public bool canAttackWithKnife
    {
        get { return mCanAttackWithKnife; }
        set { mCanAttackWithKnife = value; }
    }

    /// <summary>
    /// Cycles forward with wraparound, so 3 guns at id 2 go to 0. The old gun's animations are
    /// stopped first, so mCurrent must already be set.
    /// </summary>
    public void changeActiveGun()
    {
        if (mGunList.Count < 1)
        {
            return;
        }

        mCurrent.setVisible(false);
        mCurrent.stopAllAnimations();

        mCurrentId++;
        if(mCurrentId >= mGunList.Count)
        {
            mCurrentId = 0;
        }
        
        setActive(mCurrentId);
    }

    public void Add(GrGun grGun)
    {
        mGunList.Add(grGun);
    }

    /// <summary>
    /// Runs each frame; while the knife is out and no clip is playing, the knife goes back to idle.
    /// </summary>
    public void updateObjects(float deltaTime)
    {
        if(mCurrent != null)
            mCurrent.update(deltaTime);

        if (mKnifeObject != null)           
        {
            mKnifeObject.update(deltaTime);

            if (mIsKnifeActive)
            {
                if (mKnifeObject.isPlayingAnimation)
                {
                    if (mKnifeObject.IsPlayingAnimation("attackright"))
                    {
                        // Blood starts once animClipTime passes 0.25. mTimeGap returns to zero
                        // only in spawnKnifeBlood below, so once it passes the threshold, the
                        // animal's blood method runs on every later frame of the stab.
                        if (mKnifeObject.animClipTime > 0.25f)
                        {                             
                            mTimeGap += deltaTime;
                            if (mTimeGap > 0.0002f)
                            {
                                mAttackAnimal.spawnKnifeBlood(mKnifeObject.getCurrentAnimation());
                            }
                        }
                    }
                    else if (mKnifeObject.IsPlayingAnimation("attackleft"))
                    {
                        if (mKnifeObject.animClipTime > 0.25f)
                        {
                            mTimeGap += deltaTime;
                            if (mTimeGap > 0.0002f)
                            {
                                mAttackAnimal.spawnKnifeBlood(mKnifeObject.getCurrentAnimation());
                            }
                        }
                    }
                }
                else
                {
                    mKnifeObject.playAnimation("idle");
                }
            }
        }
    }

    public void deleteObject(GrGun grGun)
    {
        if (mGunList != null)
        {
            mGunList.Remove(grGun);
        }
    }

    public GrGun[] getObjectList()
    {
        return mGunList.ToArray();
    }
    
    //functions to set visibility of hand and gloves animations.
    public void setVisibilityHandGloves(bool visibility)
    {
        if(mCurrentGlove != null && mArms != null)
        {
            SkinnedMeshRenderer renderer = mCurrentGlove.GetComponentInChildren<SkinnedMeshRenderer>();
            
            if(renderer != null)
            {
                renderer.enabled = visibility;
            }
            
            renderer = mArms.GetComponentInChildren<SkinnedMeshRenderer>();
            if(renderer != null)
            {
                renderer.enabled = visibility;
            }
        }
    }

    /// <summary>
    /// Mouse path: a press records position and time, and the release passes the hold duration and
    /// horizontal shift to tryKnifeAttack. It always returns false.
    /// </summary>
    public bool processInput()
    {
        if (mIsKnifeActive && mCanAttackWithKnife)
        {
            if (Input.GetMouseButtonDown(0))
            {
                mMouseDownPosition = Input.mousePosition;
                mIsMouseDown = true;
                mMouseDownTime = Time.realtimeSinceStartup;
            }

            if (mIsMouseDown)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    Vector3 diff = mMouseDownPosition - Input.mousePosition;
                    float timeDiff = Time.realtimeSinceStartup - mMouseDownTime;
                    
                    tryKnifeAttack(timeDiff, diff.x);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Touches owned by EzGui are skipped, and one finger is followed from Began to Ended through
    /// mTouchId. Returns true when any other touch was present, even if no swipe finished.
    /// </summary>
    public bool processTouchInput()
    {
        if (Input.touchCount == 0 || !mIsKnifeActive || !mCanAttackWithKnife)
        {
            return false;
        }

        bool handled = false;
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);            
            if (GrSingleton<GrTouchManager>.instance.isEzGuiInput(touch.fingerId))
            {
                continue;
            }
            
            if (touch.phase == TouchPhase.Began && mTouchId == -1)
            {
                mMouseDownPosition = new Vector3(touch.position.x, touch.position.y, 0f);
                mTouchId = touch.fingerId;
            }
            else if (touch.phase == TouchPhase.Ended && mTouchId == touch.fingerId)
            {
                mTouchId = -1;
                Vector3 diff = mMouseDownPosition - new Vector3(touch.position.x, touch.position.y, 0f);
                float touchTime = GrSingleton<GrTouchManager>.instance.getTouchTime(touch.fingerId);

                tryKnifeAttack(touchTime, diff.x);
            }

            handled = true;
        }

        return handled;
    }

    /// <summary>
    /// Places a Blood_Split object at the knife tip and resets mTimeGap; needs the KnifeTip that
    /// createKnifeObject found.
    /// </summary>
    private void spawnKnifeBlood()
    {
        GrGameObject gameObject = GrSingleton<GrGameObjectFactory>.instance.createGameObject("Blood_Split");
        gameObject.setTransformParent(mKnifeTip.transform);
        gameObject.setLocalPosition(Vector3.zero);

        mTimeGap = 0f;
    }

    /// <summary>
    /// A stab needs a gesture under 1.3 seconds that starts while the knife is idle. xShift is
    /// press minus release, so a swipe from x 600 to x 400 gives 200, plays attackright and makes
    /// the animal fall to the left. A shift between -150 and 150 starts no attack but still sets
    /// the knife's speed from knife_stab_speed.
    /// </summary>
    private void tryKnifeAttack(float timeDiff, float xShift)
    {
        if (timeDiff < 1.3f)
        {
            if (mKnifeObject.getCurrentAnimation() == "idle")
            {
                if (xShift > 150f)
                {
                    mKnifeObject.playAnimation("attackright", 0f);
                    mAttackAnimal.stateMachine.deadAnimSide = "left";
                }
                else if (xShift < -150f)
                {
                    mKnifeObject.playAnimation("attackleft", 0f);
                    mAttackAnimal.stateMachine.deadAnimSide = "right";
                }                

                mKnifeObject.setAnimationSpeed(Main.instance.settings.getFloat("knife_stab_speed").value);
            }
        }
    }

    private void onStabbingDone()
    {
        mKnifeObject.playAnimation("idle");
    }

    /// <summary>
    /// Index after the current gun, wrapping to 0 past the end of the list.
    /// </summary>
    private int getNextGunIndex()
    {
        int nextId = mCurrentId + 1;
        if (nextId >= mGunList.Count)
        {
            nextId = 0;
        }
        return nextId;
    }
}
