/*
 * Boolean setting with a default; changes through the value property call onChange, and increment,
 * decrement and toggle all flip the value.
 */
using System.Xml;
using System;

public class GrSettingsBool : GrSettingsValue
{
    public GrSettingsBool()
    {
    }
    
    ~GrSettingsBool()
    {
    }
    
    public void setDefault(bool defValue)
    {
        mDefault = defValue;
    }

    public override bool isDefault()
    {
        return mValue == mDefault;
    }

    public override bool isRanged()
    {
        return false;
    }

    public override void setFromUserData(XmlNode node)
    {
        // A parsed value is stored directly, without onChange; text that does not parse falls back
        // to the default through the setter, which does call onChange.
        if( Boolean.TryParse(GrXml.getString(node, "value"), out mValue) == false ) {
            value = mDefault;
        }
    }

    public override void setToDefault()
    {
        value = mDefault;
    }
    
    public override void increment()
    {
        toggle();
    }

    public override void decrement()
    {
        toggle();
    }

    public override float getRatio()
    {
        if (mValue)
            return 1.0f;
        return 0.0f;
    }

    public override void setFromRatio(float ratio)
    {
        // Below 0.5 gives false, otherwise true; the field is set directly, so onChange does not
        // run.
        if (ratio < 0.5f)
            mValue = false;
        else
            mValue = true;
    }

    public override void toggle()
    {
        value = !value;
    }

    public bool value
    {
        get { return mValue; }
        set { 
            mValue = value;
            onChange();
        }
    }

    public override string ToString()
    {
        // Gives TRUE or FALSE.
        string str = string.Format("{0}", mValue).ToUpper();
        return str;
    }

    private bool mDefault;
    private bool mValue;
}
