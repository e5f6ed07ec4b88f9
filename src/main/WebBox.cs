/*
 * Wraps the native web view plugin. Instances hold no handle, so every method goes to the one
 * static WebBoxPlugin and all instances drive the same native view. SetViewRect converts game
 * coordinates to screen pixels before passing them on.
 */
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace main
{
    public class WebBox
    {
        /// <summary>
        /// Creates the native view and ignores the result; the static Create returns null instead
        /// when creation reports failure.
        /// </summary>
        public WebBox()
        {
            native.WebBoxPlugin.Create();
        }

        /// <summary>
        /// Used by Create after the native view already exists, so it does not create it a second
        /// time.
        /// </summary>
        private WebBox(bool nativeCreated)
        {
        }

        public static WebBox Create()
        {
            bool success = native.WebBoxPlugin.Create();
            if (!success)
                return null;

            return new WebBox(true);
        }

        public void SetViewRect(int x, int y, int width, int height)
        {
            SetViewRect(null, x, y, width, height);
        }

        /// <summary>
        /// Adds the graphics origin when g is given, then scales by GetScaleRatio as a percentage
        /// and adds the view position; x 100 at ratio 150 becomes GetX() + 150. The 0.01 keeps a
        /// result such as 149.999 from truncating to 149.
        /// </summary>
        public void SetViewRect(Graphics g, int x, int y, int width, int height)
        {
            if (g != null)
            {
                x += g.GetOriginX();
                y += g.GetOriginY();
            }

            surface.GameView gv = surface.GameView.GetInstance();
            x = gv.GetX() + (int)((x * gv.GetScaleRatio() / 100.0f) + 0.01f);
            y = gv.GetY() + (int)((y * gv.GetScaleRatio() / 100.0f) + 0.01f);
            width = (int)((width * gv.GetScaleRatio() / 100.0f) + 0.01f);
            height = (int)((height * gv.GetScaleRatio() / 100.0f) + 0.01f);

            native.WebBoxPlugin.SetViewRect(x, y, width, height);
        }

        public void LoadUrl(string url)
        {
            native.WebBoxPlugin.LoadUrl(url);
        }

        public void Dispose()
        {
            native.WebBoxPlugin.Dispose();
        }

        public bool Visible()
        {
            return native.WebBoxPlugin.Visible();
        }

        public void SetVisible(bool visible)
        {
            native.WebBoxPlugin.SetVisible(visible);
        }
    }
}
