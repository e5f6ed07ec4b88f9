/*
 * Calls static methods on the Android Java classes plugin.Config and plugin.Utility. Init calls
 * Java directly on the current thread, and the other methods go through RunOnUiThread with true.
 */
using System.Threading;
using bririlin.unity.ui;
using UnityEngine;
	
namespace native
{
	public static class AppPlugin
	{
		//UnityCall to Java
		private static AndroidJavaClass Config;
		private static AndroidJavaClass Utility;
		
		/// <summary>
		/// Binds both Java classes once, before the first use of this class.
		/// </summary>
		static AppPlugin()
		{
			Config  = new AndroidJavaClass("plugin.Config");
			Utility = new AndroidJavaClass("plugin.Utility");
		}
		
		public static void Init(int language, bool log, string licenseKey)
		{
			Config.CallStatic("init", new object[]{language, log, licenseKey});
		}
		
		public static void Finish()
		{
			ThreadStart ph = () =>
			{
				Config.CallStatic("finish");
			};

			IApplication.GetCurrentApp().RunOnUiThread(ph, true);
		}
		
		/// <summary>
		/// Returns the int from the Java showPurchaseLog call, which runs on the UI thread.
		/// </summary>
		public static int ShowPurchaseLog(string title, int num, string text, bool log)
		{
			return (int)IApplication.GetCurrentApp().RunOnUiThread(() =>
			{
				return Utility.CallStatic<int>("showPurchaseLog", new object[]{title, num, text, log});
			}, true);
		}
		
		public static void LaunchMailer(string subject, string text) 
		{
			ThreadStart ph = () =>
			{
				Utility.CallStatic("launchMailer", new object[]{subject, text});
			}; 
			
			IApplication.GetCurrentApp().RunOnUiThread(ph, true);			
		}
	}
}
