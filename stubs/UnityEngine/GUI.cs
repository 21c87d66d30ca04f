// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI (its state is kept, nothing is drawn and no control is ever pressed).
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, string text) => false;
        public static string TextField(Rect position, string text, int maxLength) => text;
        public static void DrawTexture(Rect position, Texture image) { }
    }
}
