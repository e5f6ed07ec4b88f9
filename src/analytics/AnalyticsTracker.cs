/*
 * Joins the given path segments with "/" into one page path and forwards it, with the package-name
 * flag and a property id, to the bririlin analytics tracker. DispatchPageView does nothing.
 */
namespace analytics {

	public class AnalyticsTracker {
		
		private const string PROPERTY_ID = "UA-XXXXXXXX-X";
		
		public static void TrackPageView(bool packageName, params string[] p) {
			TrackPageViewId(packageName, PROPERTY_ID, p);
		}
		
		public static void TrackPageViewId(bool packageName, string id, params string[] p) {
			// For example, segments "menu", "shop" become "menu/shop"; no segments give an empty
			// path.
			string s = string.Empty;
			for(int i=0; i<p.Length; i++) {
				if(i != 0) s += "/";
				s += p[i];
			}
			bririlin.unity.analytics.AnalyticsTracker.TrackPageView(packageName, id, new string[]{ s });
		}
		
		public static void DispatchPageView() {
		}
		
	}
}
