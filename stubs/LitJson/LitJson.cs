// Stand-in for the LitJson library: the game names its namespace (using) and calls nothing in it.
namespace LitJson { internal static class NothingCalled { } }
