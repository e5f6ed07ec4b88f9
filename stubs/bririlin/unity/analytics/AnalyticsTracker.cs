// Stand-in for the framework's analytics (bririlin.unity.analytics.AnalyticsTracker): no analytics
// service here; a page view goes nowhere.
namespace bririlin.unity.analytics
{
	public static class AnalyticsTracker
	{
		public static void TrackPageView(bool packageName, string id, string[] paths)
		{
		}
	}
}
