/*
 * Lists an exception's text one line per row from top_ downward. Repeated key input moves top_ by
 * one, within 0 to the last line, and soft label 3 pops the form.
 */
using bririlin.unity.ui;
using main;

namespace form
{
	using Graphics = bririlin.unity.ui.Graphics;

	/// <summary>
	/// 例外の内容を見る画面（エラー時にキー 2048 を押していると開く）。上下で行を送り、戻るで閉じる。
	/// </summary>
	public class SpForm : MyFormBase
	{
		private const int LINE_HEIGHT = 14;

		private string[] lines_;
		private int top_;

		public SpForm(System.Exception e) : base(6)
		{
			// Splitting on '\n' leaves a trailing '\r' on CRLF lines; Draw trims it.
			lines_ = e.ToString().Split('\n');
		}

		public override bool Init()
		{
			base.Init();
			top_ = 0;
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (canvas_.CheckKeyRepeat(131072) && top_ > 0)
			{
				top_--;
			}
			if (canvas_.CheckKeyRepeat(524288) && top_ < lines_.Length - 1)
			{
				top_++;
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			int y = 2;
			// Drawing stops at the bottom of the screen: 14-pixel rows starting at y=2 fit 17
			// lines on a screen 240 high.
			for (int i = top_; i < lines_.Length && y < view_.GetGameHeight(); i++)
			{
				g.DrawString(lines_[i].TrimEnd('\r'), 2, y);
				y += LINE_HEIGHT;
			}
		}
	}
}
