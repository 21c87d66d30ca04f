// Stand-in for the GameDataEditor library: the game names its namespace (using) and calls nothing in it.
namespace GameDataEditor { internal static class NothingCalled { } }
