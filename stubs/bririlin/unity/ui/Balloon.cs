// Stand-in for the framework's speech balloon (bririlin.unity.ui): a rounded box above a point
// holding a text and, when SetSpace gives one, a sprite in front of the text.
namespace bririlin.unity.ui
{
	public class Balloon
	{
		private string text_;
		private int color_;
		private Seb seb_;
		private int sebFrame_;
		private Image[] images_;

		public int TextColor = Graphics.GetColorOfRGB(0, 0, 0);

		public Balloon(string text, int color)
		{
			text_ = text;
			color_ = color;
		}

		// Room for a sprite of seb (frame) in front of the text, drawn from images or, when null,
		// from the seb's own pack.
		public void SetSpace(Image image, int imageIndex, Seb seb, int frame, int dx, int dy, Image[] images)
		{
			seb_ = seb;
			sebFrame_ = frame;
			images_ = images;
		}

		// The balloon's tail points at (x, y).
		public void Draw(Graphics g, int x, int y)
		{
			Font font = g.GetFont();
			int space = seb_ == null ? 0 : seb_.GetBoundingRect(sebFrame_)[2];
			int w = font.StringWidth2(text_) + space + 8;
			int h = font.GetHeight() + 6;
			int left = x - w / 2;
			int top = y - h - 6;
			int old = g.GetColor();
			g.SetColor(color_);
			g.FillRoundRect(left, top, w, h, 4);
			if (seb_ != null)
			{
				seb_.DrawFrame(g, left + 4, top + 3, images_ ?? seb_.GetManager().img, sebFrame_);
			}
			g.SetColor(TextColor);
			g.DrawString(text_, left + 4 + space, top + 3);
			g.SetColor(old);
		}
	}
}
