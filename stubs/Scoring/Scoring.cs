// Stand-in for the Scoring namespace (a scoring service the GUI files name): the game names it (using) and calls nothing in it.
namespace Scoring { internal static class NothingCalled { } }
