/*
 * Forwards web view commands to static methods of the Android Java class plugin.WebBox, each
 * wrapped in RunOnUiThread with true. Create and Visible return values through that call, and the
 * other methods make Java calls with no result.
 */
using System.Threading;
using bririlin.unity.ui;
using UnityEngine;
 
namespace native
{
    public static class WebBoxPlugin
    {
        // UnityCall to Java
        private static AndroidJavaClass WebBox;

        /// <summary>
        /// Binds the Java class once, before the first call.
        /// </summary>
        static WebBoxPlugin()
        {
            WebBox = new AndroidJavaClass("plugin.WebBox");
        }

        public static bool Create()
        {
            // Returns true once the Java create call completes inside the UI-thread callback; Java
            // itself supplies no result here.
            return (bool)IApplication.GetCurrentApp().RunOnUiThread(() =>
            {
                WebBox.CallStatic("create");
                return true;
            }, true);
        }

        public static void SetViewRect(int x, int y, int width, int height)
        {
            ThreadStart ph = () =>
            {
                WebBox.CallStatic("setViewRect", new object[] { x, y, width, height });
            };

            IApplication.GetCurrentApp().RunOnUiThread(ph, true);
        }

        public static void LoadUrl(string url)
        {
            ThreadStart ph = () =>
            {
                WebBox.CallStatic("loadUrl", new object[] { url });
            };

            IApplication.GetCurrentApp().RunOnUiThread(ph, true);
        }

        public static void Dispose()
        {
            ThreadStart ph = () =>
            {
                WebBox.CallStatic("dispose");
            };

            IApplication.GetCurrentApp().RunOnUiThread(ph, true);
        }

        public static bool Visible()
        {
            // The Java boolean comes back through RunOnUiThread and is cast back to bool.
            return (bool)IApplication.GetCurrentApp().RunOnUiThread(() =>
            {
                return WebBox.CallStatic<bool>("visible");
            }, true);
        }

        public static void SetVisible(bool visible)
        {
            ThreadStart ph = () =>
            {
                WebBox.CallStatic("setVisible", new object[] { visible});
            };

            IApplication.GetCurrentApp().RunOnUiThread(ph, true);
        }
    }
}
