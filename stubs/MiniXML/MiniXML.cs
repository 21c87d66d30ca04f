// Stand-in for the MiniXML library: the game names its namespace (using) and calls nothing in it.
namespace MiniXML { internal static class NothingCalled { } }
