/*
 * Float setting with an optional minimum and maximum, a default, and a step that is 1 unless
 * setStep is called. The value setter clamps to whichever bounds are set and then calls onChange.
 * The ratio methods map the value to and from 0..1 and need both bounds.
 */
using System.Xml;
using System;

public class GrSettingsFloat : GrSettingsValue
{
    public GrSettingsFloat()
    {
    }
    
    ~GrSettingsFloat()
    {
    }

    public void setMin(float min)
    {
        mMin = min;
        mIsMin = true;
    }
    
    public void setMax(float max)
    {
        mMax = max;
        mIsMax = true;
    }
    
    public void setDefault(float defValue)
    {
        mDefault = defValue;
    }

    public void setStep(float stepValue)
    {
        mStep = stepValue;
    }

    public override bool isDefault()
    {
        // Compares the printed forms, so values that print the same count as the default.
        return mValue.ToString() == mDefault.ToString();
    }

    public override bool isRanged()
    {
        bool r = true;
        // True only when both bounds have been set.
        return mIsMin && mIsMax == r;
    }
    
    public override void setFromUserData(XmlNode node)
    {
        // A parsed value is stored without clamping or onChange; text that does not parse falls
        // back to the default.
        if( Single.TryParse(GrXml.getString(node, "value"), out mValue) == false ) {
            value = mDefault;
        }
    }

    public override void setToDefault()
    {
        value = mDefault;
    }

    public override void increment()
    {
        value += mStep;
    }

    public override void decrement()
    {
        value -= mStep;
    }

    public override string ToString()
    {
        string str = string.Format("{0:0.00}", mValue);
        return str;
    }

    public override float getRatio()
    {
        bool r = true;
        GrDebug.assert(isRanged() == r, "Must be ranged to get the ratio");
        float dif = mMax - mMin;
        if( dif == 0.0f ) {
            return 0.0f;
        }
        // Example: min 0, max 10 and value 2.5 give 0.25; equal bounds give 0.
        return (mValue - mMin) / dif;
    }

    public override void setFromRatio(float ratio)
    {
        bool r = true;
        GrDebug.assert(isRanged() == r, "Must be ranged to set the ratio");
        // Out-of-range ratios are clamped, so 1.5 gives the maximum.
        ratio = GrMaths.Clamp(ratio, 0.0f, 1.0f);
        float val = mMin + (mMax - mMin) * ratio;
        value = val;
    }

    public float value
    {
        get { return mValue; }
        set {
            mValue = value;
            if( mIsMin && mValue < mMin ) {
                mValue = mMin;
            }
            if( mIsMax && mValue > mMax ) {
                mValue = mMax;
            }
            onChange();
        }
    }

    public float step
    {
        get { return mStep; }
    }

    private float mMin;
    private float mMax;
    private float mDefault;
    private float mValue;

    private bool mIsMin;
    private bool mIsMax;

    private float mStep = 1.0f;
}
