// Replacement for the EZGUI package: controls (UIButton, UIStateToggleBtn, UIRadioBtn, UIProgressBar, ProgressMeterRadial, UISprite) and their base.
using System.Collections.Generic;
using UnityEngine;

// A sprite that takes input: enabled state, text, input and value-changed delegates.
public abstract class AutoSpriteControlBase : SpriteRoot, IUIObject
{
    SpriteText mSpriteText;
    bool mEnabled = true;
    EZInputDelegate mInputDelegates;
    EZValueChangedDelegate mChangeDelegates;

    // The control's text object: the first SpriteText among its children.
    public SpriteText spriteText
    {
        get { if (mSpriteText == null && gameObject != null) mSpriteText = GetComponentInChildren<SpriteText>(); return mSpriteText; }
    }

    public string Text
    {
        set { if (spriteText != null) spriteText.Text = value ?? ""; }
    }

    public virtual bool controlIsEnabled { get { return mEnabled; } set { mEnabled = value; } }

    // The list item container this control belongs to, if any.
    public UIListItemContainer Container { set { } }

    public override void Hide(bool tf)
    {
        base.Hide(tf);
        if (spriteText != null) spriteText.Hide(tf);
    }

    public void SetInputDelegate(EZInputDelegate del) { mInputDelegates = del; }
    public void AddInputDelegate(EZInputDelegate del) { mInputDelegates += del; }
    public void SetValueChangedDelegate(EZValueChangedDelegate del) { mChangeDelegates = del; }
    public void AddValueChangedDelegate(EZValueChangedDelegate del) { mChangeDelegates += del; }

    // One pointer event on this control: the input delegates first, then the control's own handling.
    void OnInput(ref POINTER_INFO ptr)
    {
        if (!controlIsEnabled) return;
        ptr.targetObj = this;
        if (mInputDelegates != null) mInputDelegates(ref ptr);
        HandleInput(ref ptr);
    }

    protected virtual void HandleInput(ref POINTER_INFO ptr) { }

    // Taps the control, as a finger would: a TAP event whose target is this control.
    public void Tap()
    {
        POINTER_INFO ptr = new POINTER_INFO();
        ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
        ptr.targetObj = this;
        OnInput(ref ptr);
    }

    protected void ValueChanged()
    {
        if (mChangeDelegates != null) mChangeDelegates(this);
    }
}

public class UIButton : AutoSpriteControlBase
{
    // NEW_ACTIVE and NEW_UNAVAILABLE: the game's store states (usable, and shown as not available).
    public enum CONTROL_STATE { NORMAL, ACTIVE, DISABLED, NEW_ACTIVE, NEW_UNAVAILABLE }

    public delegate void Delegate(UIButton button, string param);

    // With a controlId, a tap runs the UIManager's invoke callback with it and its argument.
    public string controlId = "";
    public string controlIdArgument = "";

    CONTROL_STATE mState = CONTROL_STATE.NORMAL;
    Delegate mDelegate;
    string mDelegateParam;

    public CONTROL_STATE controlState { get { return mState; } }

    public virtual void SetControlState(CONTROL_STATE s) { mState = s; }
    // The state shown instead of the control state: nothing is drawn here.
    public void SetVisualStateOverride(CONTROL_STATE s) { }

    public override bool controlIsEnabled
    {
        get { return base.controlIsEnabled && mState != CONTROL_STATE.DISABLED; }
        set { base.controlIsEnabled = value; mState = value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED; }
    }

    public void setDelegate(Delegate del, string param) { mDelegate = del; mDelegateParam = param; }

    protected override void HandleInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) OnTapped();
    }

    void OnTapped()
    {
        if (mDelegate != null) mDelegate(this, mDelegateParam);
        if (!string.IsNullOrEmpty(controlId)) UIManager.instance.runInvokeCallback(controlId, controlIdArgument);
    }
}

// A button that steps through named states on each tap.
public class UIStateToggleBtn : AutoSpriteControlBase
{
    string[] stateNames = { "Normal", "Active" };
    int mState;

    public int StateNum { get { return mState; } }

    // Sets the state without raising the value-changed delegates.
    public void SetToggleState(int s) { if (s >= 0 && s < stateNames.Length) mState = s; }
    public void SetToggleState(string s) { SetToggleState(System.Array.IndexOf(stateNames, s)); }

    // Moves to the next state and raises the value-changed delegates.
    public void ToggleState()
    {
        mState = stateNames.Length > 0 ? (mState + 1) % stateNames.Length : 0;
        ValueChanged();
    }

    protected override void HandleInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) ToggleState();
    }
}

// A radio button: setting one of a group unsets the others of that group.
public class UIRadioBtn : AutoSpriteControlBase
{
    static readonly List<UIRadioBtn> sAll = new List<UIRadioBtn>();
    object mGroup = 0;
    bool mValue;

    void Awake() { if (!sAll.Contains(this)) sAll.Add(this); }
    void OnDestroy() { sAll.Remove(this); }

    // The group: any key (a transform, an object or a number); buttons with an equal key are one group.
    public void SetGroup(object group) { mGroup = group ?? 0; Awake(); }

    public bool Value
    {
        get { return mValue; }
        set
        {
            Awake();
            if (mValue == value) return;
            mValue = value;
            if (value)
            {
                sAll.RemoveAll(b => b == null);
                foreach (UIRadioBtn other in sAll.ToArray())
                    if (other != this && Equals(other.mGroup, mGroup)) other.Value = false;
            }
            ValueChanged();
        }
    }

    protected override void HandleInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) { Awake(); Value = true; }
    }
}

public class UIProgressBar : AutoSpriteControlBase
{
    public float Value { set { } }
}

public class ProgressMeterRadial : MonoBehaviour
{
    float mValue;
    public float Value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

// A sprite control that only shows (with its text).
public class UISprite : AutoSpriteControlBase { }
