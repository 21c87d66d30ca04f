/*
 * Shows a chosen model in a viewer and lets the player spin it by dragging. init fills the model
 * list from the object factory. Picking an entry destroys the current model, spawns the new one,
 * resets camera and rotation, and fills a second list with the model's animations, each button
 * playing its animation. processInput, called from outside, adds drag into a running delta. Update
 * rebuilds the rotation from that delta each frame, applies it to the model and sets the status
 * text from whether an animation is playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelSelect : MonoBehaviour {
  public UIScrollList list;
  public UIScrollList animlist;
  public GameObject mModelSelectPrefab;
  public UIButton leftButton;
  public UIButton rightButton;
  public UIButton topButton;
  public UIButton bottomButton;
  public UIButton forwardButton;
  public UIButton backwardButton;
  public UIButton resetButton;
  public SpriteText animatingText;
  private GrGameObject mGameObject;
  private List<string> mObjectsList;
  /// <summary>
  /// Degrees of turn per unit of accumulated drag: a total drag of 100 on x gives 100 * 0.1 = 10
  /// degrees about the up axis.
  /// </summary>
  private float mRotationSpeed = 0.1f;
  /// <summary>
  /// Finger used for touch rotation; -1 means none, so the next finger seen moving is taken.
  /// </summary>
  private int mTouchId;
  /// <summary>
  /// Running total of drag since the last reset, not a per-frame change; processRotating rebuilds
  /// the whole rotation from it.
  /// </summary>
  private Vector2 mRotationDelta = new Vector2();
  private Quaternion mRotation;
  private Quaternion mInitialRotation;
  private string mCurrentAnimation;
  private string[] mAnims;

  // Singleton method
  private static ModelSelect sInstance = null;
  void Awake() { 
    // The first instance wins; a later one leaves the static untouched but is not destroyed.
    if(sInstance != null) return; sInstance = this;
  }
  public static ModelSelect instance { get { return sInstance; } }

  /// <summary>
  /// Must run before the model list can have entries, since populateButtons skips item creation
  /// while the object list is null.
  /// </summary>
  public void init() {
    mObjectsList = GrSingleton<GrGameObjectFactory>.getInstance().getObjectList();
    populateButtons();
  }

  void Start() {
    if (resetButton != null) { 
      resetButton.setDelegate(this.onPressReset, string.Empty);
    }
    // animatingText is used without a null check, unlike resetButton.
    animatingText.Text = "---------";
    resetAll();
  }

  void onPressReset(UIButton button, string param) { 
    resetAll();
    GrSingleton<GrResourceManager>.instance.clearAll();
  }
	void Update () {
    processRotating();
    if (mGameObject != null) {
      mGameObject.setRotation(mRotation);
      if (mGameObject.gameObject.animation != null) {
        Animation animation = mGameObject.gameObject.animation;
        if (animation.isPlaying) {
          animatingText.Text = "Playing Animation";
        }
        else {
          animatingText.Text = mGameObject.name;
        }
      }
      else {
        animatingText.Text = "---------";
      }
    }
	}

  public bool isModelSpawned { 
    get { return !(mGameObject == null); }
  }

  public bool processInput(){
    if (Application.platform == RuntimePlatform.IPhonePlayer) {
      processTouchInput();
    }else {
      processMouseInput();
    }
    return true;
  }

  void OnDestroy(){
    // Only the registered instance clears the static, so destroying a duplicate does not erase the
    // live one.
    if(this != sInstance) return;
    sInstance = null;
  }
  private void populateButtons() {
    if (mModelSelectPrefab != null && mObjectsList != null) {
      for (int i = 0; i < mObjectsList.Count; i++) {
        string name = mObjectsList[i];
        UIListItem listItem = (UIListItem)list.CreateItem(mModelSelectPrefab, name);
        listItem.text = name;
        listItem.setDelegate(this.spawnModel, name);
      }
    }
    list.SetSelectedItem(0);
  }


  private void spawnModel(UIButton button, string name) {
    // The previous model is torn down first; its animation buttons are cleared only if it had
    // animations.
    if (mGameObject != null) {
      mGameObject.destroy();
      mGameObject = null;
      if (mAnims != null) {
        animlist.ClearList(true);
      }
      mAnims = null;
    }
    mGameObject = GrSingleton<GrGameObjectFactory>.getInstance().createGameObject(name);
    if (mGameObject != null) {
      // The new model starts from origin and identity before its animations are read.
      resetAll();
      mAnims = mGameObject.getAnims();
    }
    if (mAnims != null) {
      createAnimsButtons();
    }
    GrSingleton<GrResourceManager>.instance.clearAll();
  }

  private void resetAll() {
    // Only a ModelViewCamera is reset; any other active camera is left alone.
    ModelViewCamera cam = GrSingleton<GrCameraManager>.getInstance().getActive() as ModelViewCamera;
    if (cam != null) {
      cam.reset();
    }
    if (mGameObject != null) {
      mGameObject.setPosition(Vector3.zero);
      mGameObject.setRotation(Quaternion.identity);
    }
    // Clearing the delta as well as the rotation stops the next Update from reapplying the old
    // drag.
    mRotation = mInitialRotation = Quaternion.identity;
    mRotationDelta = Vector2.zero;
    GrSingleton<GrResourceManager>.instance.clearAll();
  }
  private void createAnimsButtons() {
    if (mModelSelectPrefab != null) {
      for (int i = 0; i < mAnims.Length; i++) {
        UIListItem item = (UIListItem)animlist.CreateItem(mModelSelectPrefab, mAnims[i]);
        item.text = mAnims[i];
        item.setDelegate(this.playSelectedAnimation, mAnims[i]);
      }
    }
    list.SetSelectedItem(0);
  }
  private void processMouseInput() {
    Vector2 deltaPosition = new Vector2();
    if (Input.GetMouseButton(0)) {
      Vector2 delta = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
      // Mouse axis values are scaled by 3; with the button up the delta stays zero and nothing is
      // added.
      deltaPosition = (delta * 3);
    }
    // Horizontal drag is subtracted and vertical drag added, the same signs the touch path uses.
    mRotationDelta.x -= deltaPosition.x;
    mRotationDelta.y += deltaPosition.y;
  }
  private void processTouchInput() {
    // Lifting every finger releases the tracked finger.
    if (Input.touchCount == 0) {
      mTouchId = -1;
    }
    for (int i = 0; i < Input.touchCount; i++) {
      Touch touch = Input.GetTouch(i);
      // Touches claimed by the GUI do not rotate the model.
      if (GrSingleton<GrTouchManager>.instance.isEzGuiInput(touch.fingerId)) {
            continue;
      }
      if (touch.phase == TouchPhase.Moved) {
        // The first finger seen moving becomes the tracked one; other fingers are ignored until
        // all are lifted.
        if (mTouchId == -1) {
          mTouchId = touch.fingerId;
        }
        if (touch.fingerId == mTouchId) {
          mRotationDelta.x -= touch.deltaPosition.x;
          mRotationDelta.y += touch.deltaPosition.y;
        }
      }
    }
  }
  private void playSelectedAnimation(UIButton button, string anim) {
    if (mGameObject != null) {
      mGameObject.stopAllAnimatons();
      mCurrentAnimation = anim;
      mGameObject.playAnimation(mCurrentAnimation, 0.0f);
    }
  }
  private void processRotating() {
    Quaternion r0 = Quaternion.AngleAxis(mRotationDelta.x * mRotationSpeed, Vector3.up);
    Quaternion r1 = Quaternion.AngleAxis(mRotationDelta.y * mRotationSpeed, Vector3.left);
    // Yaw about up is applied before pitch about left, both on top of mInitialRotation, which
    // resetAll sets to identity.
    mRotation =  mInitialRotation * r0 * r1;
  }

}
