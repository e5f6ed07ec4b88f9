// Stand-in for the framework's offscreen target (bririlin.unity.graphics): an image the play
// screen renders into. Reading Image sizes the image through the game's layout method and runs the
// game's render method on the image's Graphics; RenderStatics runs the static-layer render method.
// The statics' transforms are not kept (nothing is drawn).
using bririlin.unity.ui;

namespace bririlin.unity.graphics
{
	public class Offscreen
	{
		public delegate bool RenderMethod(Graphics g, Offscreen offscreen);

		public delegate void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode);

		private RenderMethod render_;
		private RenderMethod staticRender_;
		private GetLayoutMethod layout_;
		private Image image_;
		private bool empty_ = true;

		public static Offscreen CreateOffscreen(RenderMethod render, RenderMethod staticRender, GetLayoutMethod layout, int mode)
		{
			Offscreen o = new Offscreen();
			o.render_ = render;
			o.staticRender_ = staticRender;
			o.layout_ = layout;
			return o;
		}

		public bool IsEmpty
		{
			get { return empty_; }
		}

		public Image Image
		{
			get
			{
				int w, h;
				Image.Format format;
				Image.Filter filter;
				layout_(out w, out h, out format, out filter);
				if (image_ == null || image_.GetWidth() != w || image_.GetHeight() != h)
				{
					image_ = Image.CreateImage(w, h, format, filter);
					empty_ = true;
				}
				if (render_(image_.GetGraphics(), this))
				{
					empty_ = false;
				}
				return image_;
			}
		}

		public void RenderStatics()
		{
			staticRender_(image_.GetGraphics(), this);
		}

		public void SetMultiStaticsTransform(int index, float x, float y, float z, float scaleX, float scaleY)
		{
		}
	}
}
