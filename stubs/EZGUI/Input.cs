// Replacement for the EZGUI package: pointer events, input and value-changed delegates, the control interfaces.
using UnityEngine;

// One pointer (mouse or finger) event, as controls and pointer listeners receive it.
public struct POINTER_INFO
{
    public enum INPUT_EVENT { PRESS, RELEASE, TAP, RELEASE_OFF, DRAG }

    public INPUT_EVENT evt;
    public int id;
    public Vector3 devicePos;
    public Vector3 inputDelta;
    public IUIObject targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
public delegate void EZValueChangedDelegate(IUIObject obj);

public interface IUIObject
{
    GameObject gameObject { get; }
    Transform transform { get; }
}

public interface IUIListObject : IUIObject
{
    int Index { set; }
    string Text { set; }
    void SetList(UIScrollList list);
    void OnRemovedFromList();
}

public interface IUseCamera
{
    Camera RenderCamera { set; }
}
