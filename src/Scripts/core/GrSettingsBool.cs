/// <summary>
/// Holds one on/off setting with a default; writes through the value property report the change via
/// the base class, and increment or decrement both flip it.
/// </summary>
public class GrSettingsBool : GrSettingsValue {
    bool mDefault;
    bool mValue;

    public GrSettingsBool() {
    }

    ~GrSettingsBool() {
    }

    public bool value {
        get {
            return mValue;
        }
        set {
            mValue = value;
            onChange();

        }
    }

    public override void setFromUserData(System.Xml.XmlNode node) {
        // A successful parse writes the field directly, so no change is reported; a failed one
        // leaves false in the field and then sends the default through the property, which does
        // report.
        if (!bool.TryParse(GrXml.getString(node, "value", null), out mValue)) {
            value = mDefault;
        }

    }

    public void setDefault(bool defValue) {
        mDefault = defValue;
    }

    public override bool isDefault() => mValue == mDefault;

    public override void setToDefault() {
        value = mDefault;
    }

    public override void increment() {
        toggle();
    }

    public override void decrement() {
        toggle();
    }

    public override bool isRanged() {
        return false;
    }

    public override float getRatio() {
        return 1;
    }

    public override void setFromRatio(float ratio) {

    }

    public override string ToString() {
        string str = string.Format("{0}", mValue);
        return str;
    }

    public override void toggle() {
        value = !value;
    }



}
