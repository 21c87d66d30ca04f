// Stand-in for the Unity engine (UnityEngine): Input (no key, button or touch is ever pressed here) and the on-screen keyboard.
using System;

namespace UnityEngine
{
    public enum KeyCode { Escape, Menu, LeftControl }
    public enum TouchPhase { Began, Moved, Ended }
    public enum DeviceOrientation { LandscapeLeft }
    public enum TouchScreenKeyboardType { Default }

    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
        public TouchPhase phase { get; }
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }

        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static float GetAxis(string axisName) { return 0f; }
        public static int touchCount { get { return 0; } }
        /// <summary>
        /// Every index throws here, as touchCount is 0; Unity returns the touch for any index below
        /// touchCount.
        /// </summary>
        public static Touch GetTouch(int index) { throw new IndexOutOfRangeException("Index out of bounds."); }
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.LandscapeLeft; } }
    }

    public class TouchScreenKeyboard
    {
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            return new TouchScreenKeyboard { text = text ?? "", active = true };
        }
        public string text { get; private set; }
        public bool active { get; private set; }
        /// <summary>
        /// Never true here, and text stays as it was opened; in Unity the user edits it.
        /// </summary>
        public bool done { get; }
    }
}
