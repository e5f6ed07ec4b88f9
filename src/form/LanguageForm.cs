/*
 * Draws a language button at the screen's top-right and, on a release over it, moves
 * Config.LANGUAGE on by one and calls the action stored by the most recent DrawButton. The owning
 * form passes touch events in and handles them itself only when true comes back.
 */
using System;
using bririlin.common.cfg;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using surface;

namespace form
{
	using Graphics = bririlin.unity.ui.Graphics;

	/// <summary>
	/// タイトル画面の言語ボタン。押すと Language の知っている次の言語に切り替え、渡された処理を呼ぶ。
	/// </summary>
	public class LanguageForm
	{
		// ボタンのタッチ部品ID
		private const int TOUCH_BUTTON = 30;
		private const int BUTTON_WIDTH = 60;
		private const int BUTTON_HEIGHT = 16;

		private static Action onClick_;

		public static void DrawButton(Graphics g, Action onClick, int y)
		{
			onClick_ = onClick;
			// On a 240-wide screen, x = 240 − 60 − 4 = 176; PushOrigin(0, 0) keeps the button at
			// the right edge whatever origin the caller set.
			int x = GameView.GetInstance().GetGameWidth() - BUTTON_WIDTH - 4;
			g.PushOrigin(0, 0, false);
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			g.DrawRect(x, y, BUTTON_WIDTH, BUTTON_HEIGHT);
			g.DrawString(MyFormBase.LT("言語") + " " + Language.GetLanguageCode(), x + BUTTON_WIDTH / 2, y + 2, 2);
			GameView.AddTouch(g, TOUCH_BUTTON, x, y, BUTTON_WIDTH, BUTTON_HEIGHT, 0);
			g.PopOrigin();
		}

		/// <summary>ボタンの部品なら処理して false、ほかの部品なら true。</summary>
		public static bool OnTouchEvent(TouchEvent e)
		{
			if (e.component.id != TOUCH_BUTTON)
			{
				return true;
			}
			if (e.type == GameView.TOUCH_UP)
			{
				// 範囲外の番号は Language.Get() が先頭の言語にする
				Config.LANGUAGE = Language.Get() + 1;
				Config.LANGUAGE = Language.Get();
				onClick_();
			}
			return false;
		}
	}
}
