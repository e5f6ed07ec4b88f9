// Stand-in for the framework's analytics (bririlin.unity.analytics.AnalyticsTracker): no analytics
// service here; the page views are only recorded in memory.
using System.Collections.Generic;

namespace bririlin.unity.analytics
{
	public static class AnalyticsTracker
	{
		/// <summary>"id:path" of every page view, in order.</summary>
		public static readonly List<string> pageViews_ = new List<string>();

		/// <summary>Records the page path (prefixed with the package name when packageName).</summary>
		public static void TrackPageView(bool packageName, string id, string[] paths)
		{
			lock (pageViews_)
			{
				foreach (string path in paths)
				{
					string page = packageName ? bririlin.unity.ui.IApplication.GetCurrentApp().GetPackageName() + "/" + path : path;
					pageViews_.Add(id + ":" + page);
				}
			}
		}
	}
}
