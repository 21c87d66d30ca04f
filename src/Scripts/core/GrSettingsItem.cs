/// <summary>
/// Builds one setting from an XML node: it reads the id, display name, change command and type,
/// then creates the matching typed value and seeds its bounds, step and default from the node's
/// attributes. All forwarding methods act on that single value. Each parse links the value back to
/// this item before the first write, so that write already reports a change, and an item with a
/// non-empty onchange attribute runs its console command during construction. The as methods return
/// null when the requested type differs from the stored one.
/// </summary>
public class GrSettingsItem {
    public enum eType {
        Float,
        Int,
        Bool,
        STring,
    }

    string mName;
    string mId;
    eType mType;
    GrSettingsValue mValue;
    string mFuncName;

    public GrSettingsItem(System.Xml.XmlNode node) {
        mId = GrXml.getString(node, "id", null);
        mName = GrXml.getString(node, "name", null);
        mFuncName = GrXml.getString(node, "onchange", null);
        GrUtils.stringToEnum(GrXml.getString(node, "type", "Invalid"), out mType);

        // A type outside these four cases leaves mValue unset.
        switch (mType) {
        case eType.Float:
            parseAsFloat(node);
            break;
        case eType.Int:
            parseAsInt(node);
            break;
        case eType.Bool:
            parseAsBool(node);
            break;
        case eType.STring:
            parseAsString(node);
            break;
        }
    }

    ~GrSettingsItem() {
    }

    public void setToDefault() {
        mValue.setToDefault();
    }

    public void increment() {
        mValue.increment();
    }

    public void decrement() {
        mValue.decrement();
    }

    public void setFromUserData(System.Xml.XmlNode node) {
        mValue.setFromUserData(node);
    }

    public string id => mId;

    public string name => mName;

    public string funcName => mFuncName;

    public GrSettingsValue value => mValue;

    public eType type => mType;

    public GrSettingsFloat asFloat() {
        GrSettingsFloat floatVal = mValue as GrSettingsFloat;
        return floatVal;
    }

    public GrSettingsBool asBool() {
        GrSettingsBool boolVal = mValue as GrSettingsBool;
        return boolVal;
    }

    public GrSettingsInt asInt() {
        GrSettingsInt intVal = mValue as GrSettingsInt;
        return intVal;
    }

    public GrSettingsString asString() {
        GrSettingsString stringVal = mValue as GrSettingsString;
        return stringVal;
    }

    public void debugPrint() {
        GrDebug.log($"setting:'{mName}' value:{mValue}\n");
    }

    private void parseAsFloat(System.Xml.XmlNode node) {

        GrSettingsFloat value = new GrSettingsFloat();
        // Must come before the first write to value.value, since the base onChange reads this
        // item's funcName.
        value.setItem(this);
        mValue = value;

        float fMin;
        // Parsing uses the invariant culture, so the decimal separator is a dot whatever the
        // device locale.
        if (float.TryParse(GrXml.getString(node, "min", null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fMin)) {
            value.setMin(fMin);
        }

        float fMax;
        if (float.TryParse(GrXml.getString(node, "max", null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fMax)) {
            value.setMax(fMax);
        }

        float defaultValue;
        // If min was missing too, its failed parse left fMin at 0, so the default becomes 0.
        if (!float.TryParse(GrXml.getString(node, "default", null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out defaultValue)) {
            // use the min if there is no default set
            defaultValue = fMin;
        }

        float fStep;
        if (float.TryParse(GrXml.getString(node, "step", null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fStep)) {
            value.setStep(fStep);
        }

        float fValue = defaultValue;
        value.setDefault(defaultValue);
        value.value = fValue;

    }

    private void parseAsInt(System.Xml.XmlNode node) {
        GrSettingsInt value = new GrSettingsInt();
        value.setItem(this);
        mValue = value;

        int iMin;
        if (int.TryParse(GrXml.getString(node, "min", null), out iMin)) {
            value.setMin(iMin);
        }

        int iMax;
        if (int.TryParse(GrXml.getString(node, "max", null), out iMax)) {
            value.setMax(iMax);
        }

        int defaultValue;
        if (!int.TryParse(GrXml.getString(node, "default", null), out defaultValue)) {
            // Example: min 5, max 10 and no default gives a default of 5; a default of 20 is
            // stored as the default, but the setter clamps the current value to 10, so isDefault
            // is then false.
            defaultValue = iMin;
        }

        int iStep;
        if (int.TryParse(GrXml.getString(node, "step", null), out iStep)) {
            value.setStep(iStep);
        }

        int iValue = defaultValue;
        value.setDefault(defaultValue);
        value.value = iValue;
    }

    private void parseAsBool(System.Xml.XmlNode node) {
        GrSettingsBool value = new GrSettingsBool();
        value.setItem(this);
        mValue = value;

        bool defaultValueTmp;
        // A missing or unparseable default leaves false.
        bool.TryParse(GrXml.getString(node, "default", null), out defaultValueTmp);

        bool defaultValue;
        // The current value comes from the value attribute when present: default true with no
        // value attribute gives true, while value false gives false and isDefault false.
        if (!bool.TryParse(GrXml.getString(node, "value", null), out defaultValue)) {
            defaultValue = defaultValueTmp;
        }

        value.setDefault(defaultValueTmp);
        value.value = defaultValue;
    }

    private void parseAsString(System.Xml.XmlNode node) {
        GrSettingsString value = new GrSettingsString();
        value.setItem(this);
        mValue = value;

        // Either attribute may be missing; a missing default stores null, replacing the
        // empty-string initial default.
        string defaultValue = GrXml.getString(node, "default", null);
        string userValue = GrXml.getString(node, "value", null);


        if (userValue == null) {
            userValue = defaultValue;
        }

        value.setDefault(defaultValue);
        value.value = userValue;
    }
}
