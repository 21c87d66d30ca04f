// Replacement for the EZGUI package: pointer events, input and value-changed delegates, the control interfaces.
using System.Collections.Generic;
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

namespace EZGUI
{
    // Which controls are tapped through a host or test: the input delegates and listeners of one event, in order.
    public static class InputChain
    {
        public static void Run(List<EZInputDelegate> delegates, ref POINTER_INFO ptr)
        {
            foreach (EZInputDelegate d in delegates.ToArray())
                d(ref ptr);
        }
    }
}
