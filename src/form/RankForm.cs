/*
 * Shows the two high-score entries from the system save in a centred window and pops itself on
 * soft label 3 or the checked key pulse. Draw gives each entry its title, its value and, when
 * there is one, the holder's name.
 */
using bririlin.unity.ui;
using main;

namespace form
{
	using Graphics = bririlin.unity.ui.Graphics;

	/// <summary>
	/// ハイスコア画面。システムセーブの lngs[0] が最高得点（名前 strs[0]）、lngs[2] が最高所持金（名前 strs[1]）。
	/// 戻るか決定で閉じる。
	/// </summary>
	public class RankForm : MyFormBase
	{
		public RankForm() : base(3)
		{
		}

		public override bool Init()
		{
			base.Init();
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (apdat_.IsPushSoftLabel(3) || canvas_.CheckKeyPulse(1048576))
			{
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			// The 240×240 area is centred: a 320×480 screen puts the origin at (40, 120). The
			// origin is set back to (0, 0) after drawing.
			g.SetOrigin((view_.GetGameWidth() - 240) / 2, (view_.GetGameHeight() - 240) / 2);
			int[] wnd = DrawWindow(g, 218, 130, "ハイスコア", 8, 8, 8, WNDFLAG_BOX);
			int x = wnd[WNDRET_BOX_LEFT] + 10;
			int y = wnd[WNDRET_BOX_TOP] + 8;
			DrawScore(g, x, y, "最高得点", Comma(apdat_.sysSave_.lngs[0]), apdat_.sysSave_.strs[0]);
			DrawScore(g, x, y + 44, "最高所持金", YEN(apdat_.sysSave_.lngs[2]), apdat_.sysSave_.strs[1]);
			g.SetOrigin(0, 0);
		}

		private void DrawScore(Graphics g, int x, int y, string title, string score, string name)
		{
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(LT(title), x, y);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(score, x + 180, y, 4);
			// A null or empty name leaves the second line blank.
			if (name != null && name.Length > 0)
			{
				g.DrawString(name, x + 180, y + 16, 4);
			}
		}
	}
}
