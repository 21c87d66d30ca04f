/// <summary>
/// Base for typed setting values: each subclass calls onChange after a write, which first raises
/// changedEvent for subscribers and then, if the owning item names an onchange command, runs that
/// command through the console singleton. setItem must be called before any write, since onChange
/// reads the item.
/// </summary>
public abstract class GrSettingsValue {
    protected GrSettingsItem mItem;

    public delegate void OnChanged(GrSettingsValue val);
    public event OnChanged changedEvent;

    public GrSettingsValue() {
    }

    ~GrSettingsValue() {
    }

    public void setItem(GrSettingsItem item) {
        mItem = item;
    }

    public virtual void toggle() {
    }
    public abstract bool isDefault();
    public abstract override string ToString();
    public abstract void setFromUserData(System.Xml.XmlNode node);
    public abstract void setToDefault();
    public abstract void increment();
    public abstract void decrement();
    public abstract bool isRanged();
    public abstract float getRatio();
    public abstract void setFromRatio(float ratio);

    protected void onChange() {
        if (changedEvent != null) {
            changedEvent(this);
        }

        if (!string.IsNullOrEmpty(mItem.funcName)) {
            GrConsole console = GrSingleton<GrConsole>.getInstance();
            console.runCommand(mItem.funcName);
        }
    }

}
