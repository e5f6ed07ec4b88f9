// Replacement for the framework's text layout (bririlin.unity.ui): a text wrapped into a box and
// shown a few characters a frame. Layout tags (<co=...>, </co>, ...) take no room and <br> or a
// newline breaks the line. Draw draws the visible part line by line as strings through Graphics.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace bririlin.unity.ui
{
	public class TextLayout
	{
		private static readonly Regex TAG = new Regex("^</?[a-z]+(=[^>]*)?>");

		private string text_ = "";
		private int width_;
		private int height_;
		private int fontSize_ = 12;
		private int lineSpace_;
		private int color_ = Graphics.GetColorOfRGB(0, 0, 0);
		private int speed_ = 1000;
		private int shown_;
		private int length_;
		private List<string> lines_ = new List<string>();

		public TextLayout()
		{
		}

		public TextLayout(bool flag1, bool flag2)
		{
		}

		public void SetSize(int width, int height)
		{
			width_ = width;
			height_ = height;
			Layout();
		}

		// Characters shown per frame, in thousandths.
		public void SetSpeed(int speed)
		{
			speed_ = speed;
		}

		public void SetFontSize(int size)
		{
			fontSize_ = size;
			Layout();
		}

		public void SetLineSpace(int space)
		{
			lineSpace_ = space;
		}

		public void SetColor(int color)
		{
			color_ = color;
		}

		public void SetText(string text)
		{
			text_ = text ?? "";
			shown_ = 0;
			Layout();
		}

		public string GetText()
		{
			return text_;
		}

		public void Frame()
		{
			shown_ = System.Math.Min(shown_ + speed_, length_ * 1000);
		}

		public void Flush()
		{
			shown_ = length_ * 1000;
		}

		public bool IsEnd()
		{
			return shown_ >= length_ * 1000;
		}

		public int GetHeight()
		{
			return lines_.Count == 0 ? 0 : lines_.Count * fontSize_ + (lines_.Count - 1) * lineSpace_;
		}

		public void Draw(Graphics g, float x, float y)
		{
			Draw(g, x, y, 0);
		}

		// Draws the lines whose top lies scroll to scroll + height below the text's top.
		public void Draw(Graphics g, float x, float y, int scroll)
		{
			DrawLines(g, x, y, scroll, 0);
		}

		public static void Draw(Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace, int anchor)
		{
			Draw(null, g, text, x, y, w, h, color, lineSpace, anchor);
		}

		// Lays out and draws a whole text at once; anchor 2 centres each line, 4 right-aligns it.
		public static void Draw(TextFormat format, Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace, int anchor)
		{
			TextLayout t = new TextLayout();
			t.fontSize_ = format == null ? g.GetFont().GetSize() : format.GetSize(g.GetFont().GetSize());
			if (format != null)
			{
				x += format.GetDX();
				y += format.GetDY();
			}
			t.color_ = color;
			t.lineSpace_ = lineSpace;
			t.SetSize((int)w, (int)h);
			t.SetText(text);
			t.Flush();
			t.DrawLines(g, x, y, 0, anchor);
		}

		private void DrawLines(Graphics g, float x, float y, int scroll, int anchor)
		{
			Font font = new Font(fontSize_);
			int old = g.GetColor();
			g.PushFont(fontSize_);
			g.SetColor(color_);
			int left = shown_ / 1000;
			for (int i = 0; i < lines_.Count && left > 0; i++)
			{
				string line = lines_[i].Substring(0, System.Math.Min(left, lines_[i].Length));
				left -= lines_[i].Length;
				int top = i * (fontSize_ + lineSpace_) - scroll;
				if (top < 0 || (height_ > 0 && top >= height_))
				{
					continue;
				}
				float lx = x;
				if ((anchor & 2) != 0)
				{
					lx += (width_ - font.StringWidthF(line)) / 2;
				}
				else if ((anchor & 4) != 0)
				{
					lx += width_ - font.StringWidthF(line);
				}
				g.DrawString(line, lx, y + top);
			}
			g.PopFont();
			g.SetColor(old);
		}

		private void Layout()
		{
			Font font = new Font(fontSize_);
			lines_.Clear();
			length_ = 0;
			StringBuilder line = new StringBuilder();
			float w = 0;
			for (int i = 0; i < text_.Length; i++)
			{
				char c = text_[i];
				if (c == '<')
				{
					Match m = TAG.Match(text_.Substring(i));
					if (m.Success)
					{
						i += m.Length - 1;
						if (m.Value == "<br>")
						{
							AddLine(line);
							w = 0;
						}
						continue;
					}
				}
				if (c == '\n')
				{
					AddLine(line);
					w = 0;
					continue;
				}
				float cw = font.CharWidthF(c);
				if (width_ > 0 && line.Length > 0 && w + cw > width_)
				{
					AddLine(line);
					w = 0;
				}
				line.Append(c);
				w += cw;
			}
			if (line.Length > 0)
			{
				AddLine(line);
			}
		}

		private void AddLine(StringBuilder line)
		{
			lines_.Add(line.ToString());
			length_ += line.Length;
			line.Clear();
		}
	}
}
