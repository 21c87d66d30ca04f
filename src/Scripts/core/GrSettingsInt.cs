/// <summary>
/// Holds an integer setting with optional bounds, a default and a step; every write through the
/// value property clamps to whichever bounds are set and then reports the change, so stepping,
/// setToDefault and ratio writes are all clamped too.
/// </summary>
public class GrSettingsInt : GrSettingsValue {
    int mMin;
    int mMax;
    int mDefault;
    int mValue;
    bool mIsMin;
    bool mIsMax;
    int mStep = 1;

    public GrSettingsInt() {
    }

    ~GrSettingsInt() {
    }

    public void setMin(int min) {
        mMin = min;
        mIsMin = true;
    }

    public void setMax(int max) {
        mMax = max;
        mIsMax = true;
    }

    public void setDefault(int defValue) {
        mDefault = defValue;
    }

    public override bool isDefault() => mValue == mDefault;

    public int value {
        get {
            return mValue;
        }
        set {
            mValue = value;
            if (mIsMin && mValue < mMin) {
                mValue = mMin;
            }
            if (mIsMax && mValue > mMax) {
                mValue = mMax;
            }
            onChange();
        }
    }

    /// <summary>
    /// True only when both a minimum and a maximum have been set.
    /// </summary>
    public override bool isRanged() => mIsMin && mIsMax == true;

    public override void setFromUserData(System.Xml.XmlNode node) {
        // A parsed number goes into the field directly, skipping clamping and the change report;
        // only a failed parse sends the default through the property.
        if (!int.TryParse(GrXml.getString(node, "value", null), out mValue)) {
            value = mDefault;
        }
    }

    public override void setToDefault() {
        value = mDefault;
    }

    public override void increment() {
        // Clamped by the setter: with max 10, value 9 and step 5, the sum 14 is stored as 10.
        value += mStep;
    }

    public override void decrement() {
        value -= mStep;
    }

    public void setStep(int value) {
        mStep = value;
    }

    public override float getRatio() {
        GrDebug.assert(isRanged() == true, "Must be ranged to get the ratio");

        float range = (float)mMax - (float)mMin;
        if (range == 0) {
            return 0;
        }

        return ((float)mValue - (float)mMin) / range;
    }

    public override void setFromRatio(float ratio) {
        GrDebug.assert(isRanged() == true, "Must be ranged to set the ratio");

        ratio = GrMaths.Clamp(ratio, 0, 1);

        // The cast truncates toward zero: with min 0 and max 10, a ratio of 0.37 gives 3.7 and
        // stores 3.
        float number = mMin + ((mMax - mMin) * ratio);

        value = (int)number;
    }


    public override string ToString() {
        string str = string.Format("{0}", mValue);
        return str;
    }
}
