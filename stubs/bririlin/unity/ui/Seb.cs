// Stand-in for the framework's sprite set (bririlin.unity.ui): blank placeholder art. Each frame
// has a row per layer, as the callers index it: [0] 0, [1] image index, [2] sx, [3] sy, [4] w,
// [5] h, [6] dx, [7] dy, [8] flip h, [9] flip v. Drawing goes through Graphics.DrawImage. A set
// the descriptor gives glyphs (placeholder "art" whose frame n is glyph n, e.g. a number font)
// also records drawing such a frame as that text through Graphics.RecordGlyph.
using System;

namespace bririlin.unity.ui
{
	public class Seb
	{
		private static float[] clip_;

		private ResourceManager manager_;
		private int[][][] frames_;
		private int frame_;
		internal string[] glyphs_;

		public Seb(ResourceManager manager, int frames, int layers)
		{
			manager_ = manager;
			frames_ = new int[frames][][];
			for (int f = 0; f < frames; f++)
			{
				frames_[f] = new int[layers][];
				for (int l = 0; l < layers; l++)
				{
					frames_[f][l] = new int[] { 0, 0, 0, 0, 16, 16, 0, 0, 0, 0 };
				}
			}
		}

		// Clip for sprite drawing, kept for all sets.
		public static void SetClip(float x, float y, float w, float h)
		{
			clip_ = new float[] { x, y, w, h };
		}

		public static void ClearClip()
		{
			clip_ = null;
		}

		public ResourceManager GetManager()
		{
			return manager_;
		}

		// Advances the set's own animation by one frame.
		public void Frame()
		{
			frame_ = (frame_ + 1) % frames_.Length;
		}

		public int GetMaxFrame()
		{
			return frames_.Length;
		}

		public int GetLayersNum()
		{
			return frames_.Length == 0 ? 0 : frames_[0].Length;
		}

		public int[][] GetSprites(int frame)
		{
			return frames_[frame];
		}

		public int[] GetSprite(int frame, int layer)
		{
			return frames_[frame][layer];
		}

		// Bounding rect of one frame: x, y, width, height.
		public short[] GetBoundingRect(int frame)
		{
			int[] r = Bounds(frames_[frame]);
			return new short[] { (short)r[0], (short)r[1], (short)(r[2] - r[0]), (short)(r[3] - r[1]) };
		}

		// Bounding rect of all frames: left, top, right, bottom.
		public int[] GetBoundingRect()
		{
			int[] r = new int[] { int.MaxValue, int.MaxValue, int.MinValue, int.MinValue };
			foreach (int[][] f in frames_)
			{
				int[] b = Bounds(f);
				r[0] = Math.Min(r[0], b[0]);
				r[1] = Math.Min(r[1], b[1]);
				r[2] = Math.Max(r[2], b[2]);
				r[3] = Math.Max(r[3], b[3]);
			}
			return r[0] > r[2] ? new int[4] : r;
		}

		private static int[] Bounds(int[][] sprites)
		{
			int[] r = new int[] { int.MaxValue, int.MaxValue, int.MinValue, int.MinValue };
			foreach (int[] s in sprites)
			{
				r[0] = Math.Min(r[0], s[6]);
				r[1] = Math.Min(r[1], s[7]);
				r[2] = Math.Max(r[2], s[6] + s[4]);
				r[3] = Math.Max(r[3], s[7] + s[5]);
			}
			return r[0] > r[2] ? new int[4] : r;
		}

		// Draws the current animation frame; layer -1 draws every layer.
		public void Draw(Graphics g, float x, float y, Image[] imgs)
		{
			DrawFrame(g, x, y, imgs, frame_, -1);
		}

		public void Draw(Graphics g, float x, float y, Image[] imgs, int layer)
		{
			DrawFrame(g, x, y, imgs, frame_, layer);
		}

		public void DrawFrame(Graphics g, float x, float y, Image[] imgs, int frame)
		{
			DrawFrame(g, x, y, imgs, frame, -1);
		}

		public void DrawFrame(Graphics g, float x, float y, Image[] imgs, int frame, int layer)
		{
			// A negative frame is "no picture" (e.g. a facility's location rank -1): nothing is drawn.
			if (frame < 0)
			{
				return;
			}
			int[][] sprites = frames_[frame];
			if (glyphs_ != null && frame < glyphs_.Length)
			{
				g.RecordGlyph(glyphs_[frame], x, y, sprites[0][4]);
			}
			for (int l = 0; l < sprites.Length; l++)
			{
				int[] s = sprites[l];
				if ((layer == -1 || layer == l) && s[1] >= 0)
				{
					g.DrawImage(imgs[s[1]], x + s[6], y + s[7], s[2], s[3], s[4], s[5]);
				}
			}
		}
	}
}
