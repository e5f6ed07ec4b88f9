// Stand-in for the framework's renderer (bririlin.unity.ui): draws no pixels. It keeps the state
// the game reads back (colour, origin, clip, font, matrices, render and flip modes, mesh managers)
// and, per frame, records every string drawn (text and position after the origin). The host reads
// the last complete frame with GetFrameStrings and starts the next one with NewFrame. Glyphs of placeholder art (RecordGlyph, from Seb) are
// joined at the frame's end: those that touch on one line make one string.
using System.Collections.Generic;
using bririlin.unity.graphics;

namespace bririlin.unity.ui
{
	public class Graphics
	{
		private static List<(string text, int x, int y)> strings_ = new List<(string text, int x, int y)>();
		private static List<(string text, int x, int y)> lastStrings_ = new List<(string text, int x, int y)>();
		private static List<(string text, int x, int y, int w)> glyphs_ = new List<(string text, int x, int y, int w)>();
		private static bool autoTextLayout_;

		private int color_ = GetColorOfRGB(0, 0, 0);
		private int originX_;
		private int originY_;
		private Stack<int[]> origins_ = new Stack<int[]>();
		private float[] clip_;
		private Stack<float[]> clips_ = new Stack<float[]>();
		private Font font_ = new Font(12);
		private Stack<Font> fonts_ = new Stack<Font>();
		private Stack<Matrix> matrices_ = new Stack<Matrix>();
		private int localDepth_;
		private int renderOperator_;
		private int renderSrcRatio_ = 255;
		private int renderDstRatio_;
		private int flipMode_;
		private bool sharpness_;
		private List<MeshManager> meshManagers_ = new List<MeshManager>();
		private int currentMeshManager_;

		// Host side: the strings (text, x, y) of the last complete frame.
		public static List<(string text, int x, int y)> GetFrameStrings()
		{
			return lastStrings_;
		}

		// Host side: ends the current frame (it becomes the last complete one) and starts the next.
		public static void NewFrame()
		{
			glyphs_.Sort((a, b) => a.y != b.y ? a.y.CompareTo(b.y) : a.x.CompareTo(b.x));
			for (int i = 0; i < glyphs_.Count; i++)
			{
				var first = glyphs_[i];
				string text = first.text;
				int end = first.x + first.w;
				for (; i + 1 < glyphs_.Count && glyphs_[i + 1].y == first.y && glyphs_[i + 1].x <= end + 10; i++)
				{
					text += glyphs_[i + 1].text;
					end = System.Math.Max(end, glyphs_[i + 1].x + glyphs_[i + 1].w);
				}
				strings_.Add((text, first.x, first.y));
			}
			glyphs_.Clear();
			lastStrings_ = strings_;
			strings_ = new List<(string text, int x, int y)>();
		}

		public static void SetAutoTextLayout(bool enable)
		{
			autoTextLayout_ = enable;
		}

		public static int GetColorOfRGB(int r, int g, int b)
		{
			return GetColorOfRGB(r, g, b, 255);
		}

		public static int GetColorOfRGB(int r, int g, int b, int a)
		{
			return (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff);
		}

		// Anchor bits: 2 centre and 4 right horizontally, 32 centre and 64 bottom vertically.
		public static float[] GetAnchorPositionF(float x, float y, float width, float height, int anchor)
		{
			if ((anchor & 2) != 0)
			{
				x -= width / 2;
			}
			else if ((anchor & 4) != 0)
			{
				x -= width;
			}
			if ((anchor & 32) != 0)
			{
				y -= height / 2;
			}
			else if ((anchor & 64) != 0)
			{
				y -= height;
			}
			return new float[] { x, y };
		}

		public void SetColor(int color)
		{
			color_ = color;
		}

		public void SetColor(int r, int g, int b)
		{
			color_ = GetColorOfRGB(r, g, b);
		}

		public int GetColor()
		{
			return color_;
		}

		public void SetOrigin(int x, int y)
		{
			originX_ = x;
			originY_ = y;
		}

		public int GetOriginX()
		{
			return originX_;
		}

		public int GetOriginY()
		{
			return originY_;
		}

		public void PushOrigin(int x, int y, bool relative)
		{
			origins_.Push(new int[] { originX_, originY_ });
			if (relative)
			{
				x += originX_;
				y += originY_;
			}
			SetOrigin(x, y);
		}

		public void PopOrigin()
		{
			int[] o = origins_.Pop();
			SetOrigin(o[0], o[1]);
		}

		public void SetClip(float x, float y, float w, float h)
		{
			clip_ = new float[] { x + originX_, y + originY_, w, h };
		}

		public void ClearClip()
		{
			clip_ = null;
		}

		// Pushes the current clip and sets a new one, cut to the current clip when intersect is set.
		public void ClipRect(float x, float y, float w, float h, bool intersect)
		{
			clips_.Push(clip_);
			float[] old = clip_;
			SetClip(x, y, w, h);
			if (intersect && old != null)
			{
				float l = System.Math.Max(old[0], clip_[0]);
				float t = System.Math.Max(old[1], clip_[1]);
				float r = System.Math.Min(old[0] + old[2], clip_[0] + clip_[2]);
				float b = System.Math.Min(old[1] + old[3], clip_[1] + clip_[3]);
				clip_ = new float[] { l, t, System.Math.Max(0, r - l), System.Math.Max(0, b - t) };
			}
		}

		public void PopClip()
		{
			clip_ = clips_.Pop();
		}

		public Font GetFont()
		{
			return font_;
		}

		public Font GetFont(TextFormat format)
		{
			if (format == null)
			{
				return font_;
			}
			Font f = new Font(font_);
			f.SetSize(format.GetSize(font_.GetSize()), true);
			return f;
		}

		public void SetFont(Font font)
		{
			font_ = font;
		}

		public void PushFont(int size)
		{
			fonts_.Push(font_);
			font_ = new Font(size);
		}

		public void PopFont()
		{
			font_ = fonts_.Pop();
		}

		public void PushMatrix(Matrix m)
		{
			matrices_.Push(m);
		}

		public void PopMatrix()
		{
			matrices_.Pop();
		}

		// Turns a screen length into the local one under the current matrix.
		public void BeginLocalCoordination(ref int dx, ref int dy)
		{
			localDepth_++;
			if (matrices_.Count > 0)
			{
				Matrix m = matrices_.Peek();
				dx = (int)(dx / m.scaleX);
				dy = (int)(dy / m.scaleY);
			}
		}

		public void EndLocalCoordination()
		{
			localDepth_--;
		}

		public void SetRenderMode()
		{
			SetRenderMode(0, 255, 0);
		}

		public void SetRenderMode(int op, int src)
		{
			SetRenderMode(op, src, 0);
		}

		public void SetRenderMode(int op, int src, int dst)
		{
			renderOperator_ = op;
			renderSrcRatio_ = src;
			renderDstRatio_ = dst;
		}

		public int GetRenderModeOperator()
		{
			return renderOperator_;
		}

		public int GetRenderModeSrcRatio()
		{
			return renderSrcRatio_;
		}

		public void SetFlipMode(int mode)
		{
			flipMode_ = mode;
		}

		public void SetSharpnessEnable(bool enable)
		{
			sharpness_ = enable;
		}

		public void SetSharpnessEnable(bool enable, int mode, int width, int height)
		{
			sharpness_ = enable;
		}

		public MeshManager GetMeshManager()
		{
			while (meshManagers_.Count <= currentMeshManager_)
			{
				meshManagers_.Add(new MeshManager());
			}
			return meshManagers_[currentMeshManager_];
		}

		public void SetCurrentMeshManager(int index)
		{
			currentMeshManager_ = index;
		}

		public void BeginGLRender(bool clear)
		{
		}

		public void EndGLRender(bool flush)
		{
		}

		public void GLClear(bool clearDepth, bool clearColor, bool clearStencil, int color)
		{
		}

		public void Dispose(bool disposeImage)
		{
		}

		public void FillRect(float x, float y, float w, float h)
		{
		}

		public void DrawRect(float x, float y, float w, float h)
		{
		}

		public void DrawRect2(float x, float y, float w, float h)
		{
		}

		public void DrawLine(float x1, float y1, float x2, float y2, float width)
		{
		}

		public void FillArc(float x, float y, float w, float h, int start, int arc)
		{
		}

		public void FillRoundRect(float x, float y, float w, float h, float r)
		{
		}

		public void DrawPolygons(Image texture, float[] vertices, float[] uvs, int[] colors, int[] indices, float[] normals)
		{
		}

		public void DrawImage(Image img, float x, float y)
		{
		}

		public void DrawImage(Image img, float x, float y, int sx, int sy, int w, int h)
		{
		}

		public void DrawScaledImage(Image img, float x, float y, float w, float h, int sx, int sy, int sw, int sh)
		{
		}

		public void DrawString(string text, float x, float y)
		{
			Record(null, text, x, y, 0, autoTextLayout_);
		}

		public void DrawString(string text, float x, float y, int anchor)
		{
			Record(null, text, x, y, anchor, autoTextLayout_);
		}

		public void DrawString(TextFormat format, string text, float x, float y)
		{
			Record(format, text, x, y, 0, autoTextLayout_);
		}

		public void DrawString(TextFormat format, string text, float x, float y, int anchor)
		{
			Record(format, text, x, y, anchor, autoTextLayout_);
		}

		public void DrawString2(string text, float x, float y)
		{
			Record(null, text, x, y, 0, true);
		}

		public void DrawString2(string text, float x, float y, int anchor)
		{
			Record(null, text, x, y, anchor, true);
		}

		public void DrawString2(TextFormat format, string text, float x, float y)
		{
			Record(format, text, x, y, 0, true);
		}

		public void DrawString2(TextFormat format, string text, float x, float y, int anchor)
		{
			Record(format, text, x, y, anchor, true);
		}

		public void DrawStringBold(string text, float x, float y, int color)
		{
			DrawStringBold(null, text, x, y, color, 0);
		}

		public void DrawStringBold(string text, float x, float y, int color, int anchor)
		{
			DrawStringBold(null, text, x, y, color, anchor);
		}

		public void DrawStringBold(TextFormat format, string text, float x, float y, int color, int anchor)
		{
			int old = color_;
			color_ = color;
			Record(format, text, x, y, anchor, autoTextLayout_);
			color_ = old;
		}

		// Records a glyph w wide at its place after the origin, unless it lies wholly outside the clip.
		public void RecordGlyph(string text, float x, float y, int w)
		{
			x += originX_;
			y += originY_;
			if (clip_ == null || (x < clip_[0] + clip_[2] && x + w > clip_[0] && y < clip_[1] + clip_[3] && y >= clip_[1]))
			{
				glyphs_.Add((text, (int)x, (int)y, w));
			}
		}

		// Records each line of the text at its place after the format offset, anchor and origin,
		// unless it lies wholly outside the clip.
		private void Record(TextFormat format, string text, float x, float y, int anchor, bool layout)
		{
			if (text == null)
			{
				return;
			}
			Font font = GetFont(format);
			if (format != null)
			{
				x += format.GetDX();
				y += format.GetDY();
			}
			if (layout)
			{
				text = Font.StripTags(text.Replace("<br>", "\n"));
			}
			string[] lines = text.Split('\n');
			int h = font.GetHeight();
			for (int i = 0; i < lines.Length; i++)
			{
				float w = font.StringWidthF(lines[i]);
				float[] p = GetAnchorPositionF(x + originX_, y + originY_ + i * h, w, h, anchor);
				if (clip_ != null && (p[0] >= clip_[0] + clip_[2] || p[0] + w <= clip_[0] || p[1] >= clip_[1] + clip_[3] || p[1] + h <= clip_[1]))
				{
					continue;
				}
				strings_.Add((lines[i], (int)p[0], (int)p[1]));
			}
		}
	}
}
