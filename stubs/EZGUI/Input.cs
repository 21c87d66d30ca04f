// Replacement for the EZGUI package: pointer events, input and value-changed delegates, the control interfaces.
using UnityEngine;

// One pointer (mouse or finger) event, as controls and pointer listeners receive it.
public struct POINTER_INFO
{
    public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }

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
    string name { get; set; }
}

public interface IUIListObject : IUIObject
{
    int Index { get; set; }
    string Text { get; set; }
    UIScrollList GetScrollList();
    void SetList(UIScrollList list);
    void OnRemovedFromList();
}

public interface IUseCamera
{
    Camera RenderCamera { get; set; }
}
