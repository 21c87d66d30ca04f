// Stand-in for the Unity engine (UnityEngine): namespace AOT (ahead-of-time compilation hints); the game names it (using) and calls nothing in it.
namespace AOT { internal static class NothingCalled { } }
