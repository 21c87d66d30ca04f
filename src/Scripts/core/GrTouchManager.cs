/*
 * Tracks active touches by finger id, recording how long each has been held and whether it hit the
 * GUI. init must run first to fetch the enabling setting; while that setting is off, update and
 * clearTouches do nothing. Entries are added when a touch begins, aged on each later frame, and
 * removed by clearTouches once they end, or all at once on a frame with no touches.
 */
using UnityEngine;

public class GrTouchManager : GrSingleton<GrTouchManager> {
    

    class TouchData {
        public Touch touch;
        public float touchTime;
        public bool isHitEzGui;

        public TouchData(Touch pTouch) {
            touch = pTouch;
            touchTime = 0f;
            isHitEzGui = false;
        }
        
    }

    Touch mLastTouch;
    GrIntDict<TouchData> mTouchDict;
    GrSettingsBool mSettingEnabled;
    bool mInitialised;

    public GrTouchManager() {
        mTouchDict = new GrIntDict<TouchData>();
        mInitialised = false;
    }

    ~GrTouchManager() {
    }

    public void init() {
        GrSettings settings = Main.instance.settings;
        mSettingEnabled = settings.getBool("TouchManEnabled");
        mInitialised = true;
    }


    public void update(float deltaTime) {

        if (!mInitialised) {
            return;
        }

        if (!mSettingEnabled.value) {
            return;
        }

        if (Input.touchCount == 0) {
            mTouchDict.Clear();
            return;
        }

        for (int i = 0; i < Input.touchCount; i++) {
            Touch touch = Input.GetTouch(i);

            if (touch.phase == TouchPhase.Began) {
                if (!mTouchDict.ContainsKey(touch.fingerId)) {
                    // A finger already in the dictionary keeps its first record, so a repeated
                    // Began phase does not reset its time.
                    TouchData td = new TouchData(touch);
                    mTouchDict.Add(touch.fingerId, td);
                    mLastTouch = touch;
                }
            }
            else if (touch.phase != TouchPhase.Ended) {
                TouchData value;
                if (mTouchDict.TryGetValue(touch.fingerId, out value)) {
                    value.touchTime += deltaTime;
                }

            }
        }
    }


    public void clearTouches() {

        if (!mInitialised) {
            return;
        }

        if (!mSettingEnabled.value) {
            return;
        }

        for (int i = 0; i < Input.touchCount; i++) {
            Touch touch = Input.GetTouch(i);

            // Canceled touches are not removed here; they stay until a frame with no touches
            // clears the dictionary.
            if (touch.phase == TouchPhase.Ended) {
                TouchData value;
                if (mTouchDict.TryGetValue(touch.fingerId, out value)) {
                    mTouchDict.Remove(touch.fingerId);
                }

            }
        }
    }

    public int touchCount => mTouchDict.Count;

    public bool isEzGuiInput(int fingerId) {
        TouchData value;
        if (!mTouchDict.TryGetValue(fingerId, out value)) {
            return false;
        }
        return value.isHitEzGui;
    }

    public Touch getLastTouch() {
        return mLastTouch;
    }

    public void hitEzGui(int fingerId) {
        TouchData value;
        if (mTouchDict.TryGetValue(fingerId, out value)) {
            value.isHitEzGui = true;
        }
    }

    public float getTouchTime(int fingerId) {
        TouchData value;
        if (mTouchDict.TryGetValue(fingerId, out value)) {
            return value.touchTime;
        }

        return 0;
    }

    public Touch getTouchByFingerId(int fingerId) {

        TouchData value;
        if (mTouchDict.TryGetValue(fingerId, out value)) {
            // This is the copy taken when the touch began, not the current frame's state.
            return value.touch;
        }

        return new Touch();//some made up value, so we don't return a null pointer, as it's a touch struct
    }
}
