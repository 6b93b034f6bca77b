// Stand-in for the GameAnalytics SDK; for now it only compiles: events go nowhere.
namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static void NewDesignEvent(string eventName) { }
		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature) { }
	}
}
