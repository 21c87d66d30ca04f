// Stand-in for the store SDK namespaces StoreKit, Soomla.Store and AmazonIAP: the game names them (using) and calls nothing in them.
namespace StoreKit { internal static class NothingCalled { } }
namespace Soomla.Store { internal static class NothingCalled { } }
namespace AmazonIAP { internal static class NothingCalled { } }
