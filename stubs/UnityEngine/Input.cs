// Stand-in for the Unity engine (UnityEngine): Input (only keys the host presses through StandIn), touches and the on-screen keyboard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Escape, Menu, LeftControl }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public enum TouchScreenKeyboardType { Default }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> sPending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> sPressed = new HashSet<KeyCode>();

        // A key the host pressed is down, held and released within the next frame.
        internal static void BeginFrame() { sPressed.Clear(); sPressed.UnionWith(sPending); sPending.Clear(); }
        internal static void EndFrame() { sPressed.Clear(); }
        internal static void Reset() { sPending.Clear(); sPressed.Clear(); }

        public static bool GetKey(KeyCode key) { return sPressed.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return sPressed.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return sPressed.Contains(key); }
        public static bool GetKey(string name) { return GetKey(Key(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Key(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(Key(name)); }
        static KeyCode Key(string name) { return Enum.TryParse(name.Replace(" ", ""), true, out KeyCode k) ? k : KeyCode.None; }

        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static float GetAxis(string axisName) { return 0f; }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new IndexOutOfRangeException("Index out of bounds."); }
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.LandscapeLeft; } }
    }

    public class TouchScreenKeyboard
    {
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            return new TouchScreenKeyboard { text = text ?? "", active = true };
        }
        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; internal set; }
    }
}
