/// <summary>
/// Holds a free-text setting with a default; writes through the value property report the change,
/// and because text has no order, stepping does nothing and it reports no range.
/// </summary>
public class GrSettingsString : GrSettingsValue {
    string mDefault = string.Empty;
    string mValue = string.Empty;

    public GrSettingsString() {
    }

    ~GrSettingsString() {

    }

    public string value {
        get {
            return mValue;
        }
        set {
            mValue = value;
            onChange();

        }
    }

    public override void setFromUserData(System.Xml.XmlNode node) {
        // When the attribute is absent the property is written twice, first null and then the
        // default, so the change is reported twice.
        value = GrXml.getString(node, "value", null);
        if (value == null) {
            value = mDefault;
        }
    }
    public void setDefault(string defValue) {
        mDefault = defValue;
    }

    public override bool isDefault() => mValue == mDefault;

    public override void setToDefault() {
        value = mDefault;
    }

    public override void increment() {

    }

    public override void decrement() {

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
        return mValue;
    }

}
