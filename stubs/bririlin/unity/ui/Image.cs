// Stand-in for the framework's image (bririlin.unity.ui): a size and a kept pixel array (blank,
// all clear, until SetPixels writes it); drawing onto it goes through a recording Graphics.
using UnityEngine;

namespace bririlin.unity.ui
{
	public class Image
	{
		public enum Format
		{
			RGB24,
			ARGB32,
		}

		public enum Filter
		{
			Default,
			Point,
		}

		private int width_;
		private int height_;
		private Format format_;
		private Filter filter_;
		private Color[] pixels_;
		private Graphics graphics_;
		private int transparentColor_;
		private bool transparentEnabled_;

		public static Image CreateImage(int width, int height, Format format, Filter filter)
		{
			Image img = new Image();
			img.width_ = width;
			img.height_ = height;
			img.format_ = format;
			img.filter_ = filter;
			img.pixels_ = new Color[width * height];
			return img;
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		public Graphics GetGraphics()
		{
			if (graphics_ == null)
			{
				graphics_ = new Graphics();
			}
			return graphics_;
		}

		public Color GetPixel(int x, int y)
		{
			if (x < 0 || y < 0 || x >= width_ || y >= height_)
			{
				return new Color();
			}
			return pixels_[y * width_ + x];
		}

		public void SetPixels(int x, int y, int w, int h, Color[] colors, int offset)
		{
			for (int j = 0; j < h; j++)
			{
				for (int i = 0; i < w; i++)
				{
					pixels_[(y + j) * width_ + x + i] = colors[offset + j * w + i];
				}
			}
		}

		public void SetTransparentColor(int color)
		{
			transparentColor_ = color;
		}

		public void SetTransparentEnabled(bool enable)
		{
			transparentEnabled_ = enable;
		}

		// The engine texture behind the image; the stand-in engine's texture holds no pixels.
		public Texture2D GetImage()
		{
			return new Texture2D();
		}

		public void Dispose()
		{
			pixels_ = null;
			graphics_ = null;
		}
	}
}
