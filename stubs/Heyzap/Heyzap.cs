// Stand-in for the Heyzap ads SDK: no ad is ever available; listeners are kept.
namespace Heyzap
{
	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		public static void Start(string publisherId, int options) { }
		public static bool OnBackPressed() => false;
	}

	public static class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string state, string tag);
		/// <summary>
		/// Never called in this stub; the SDK calls it as ads show and hide.
		/// </summary>
		internal static AdDisplayListener listener;

		public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }
		public static void Fetch() { }
		public static bool IsAvailable() => false;
		public static void Show() { }
	}

	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string state, string tag);
		internal static AdDisplayListener listener;

		public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }
		public static void Fetch() { }
		public static bool IsAvailable() => false;
		public static void Show() { }
	}
}
