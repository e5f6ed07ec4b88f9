/*
 * Collects touch components that forms register while drawing, stored in screen coordinates with
 * later entries in front, and routes host touches through them to the top form. A down picks the
 * front-most component under the point and keeps it as the pressed one, so later moves and the
 * release go to that component even outside its bounds. A release inside it that the form lets
 * through runs Click, which turns the component's id and value into key presses or SetTouchValue
 * calls. Scroll moves a scroll-bar component's list while it is pressed.
 */
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;
using form;
using java.util;

namespace surface
{
	/// <summary>
	/// ゲーム画面。フォームは描画のたびにタッチ部品を登録し（AddTouch）、ホストからのタッチは直前に
	/// 描画された部品で判定して最上位のフォームに渡す。
	/// </summary>
	public class GameView
	{
		// ホストからのタッチの種類（TouchEvent.type と同じ）
		public const int TOUCH_DOWN = 0;
		public const int TOUCH_UP = 1;
		public const int TOUCH_RELEASE = 5;
		public const int TOUCH_MOVE = 8;
		public const int TOUCH_PINCH = 12;

		private static GameView instance_;

		/// <summary>
		/// Updated on every host touch of any type, before any routing.
		/// </summary>
		public int lastTouchX;
		public int lastTouchY;
		// 描画中に登録された部品（後のものが手前）
		private Vector components_ = new Vector();
		// 押している部品
		private TouchComponent first_;
		/// <summary>
		/// The position of the last down or move; Send measures dx/dy from it. Pinch and release
		/// leave it unchanged.
		/// </summary>
		private int prevX_;
		private int prevY_;

		public static GameView GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new GameView();
			}
			return instance_;
		}

		// --- 画面の大きさ ---

		public int GetGameWidth()
		{
			return IApplication.GetCurrentApp().GetViewportWidth();
		}

		public int GetGameHeight()
		{
			return IApplication.GetCurrentApp().GetViewportHeight();
		}

		/// <summary>端末画面に対する拡大率（百分率）。ゲーム画面が端末画面に収まる最大の倍率。</summary>
		public int GetScaleRatio()
		{
			IApplication app = IApplication.GetCurrentApp();
			// Integer percent, limited by the tighter axis: a 720×1280 device with a 240×400 game
			// gives min(300, 320) = 300.
			return System.Math.Min(app.GetWidth() * 100 / GetGameWidth(), app.GetHeight() * 100 / GetGameHeight());
		}

		/// <summary>端末画面上のゲーム画面の左端（中央寄せ）。</summary>
		public int GetX()
		{
			// With that example, GetX is (720 − 240·300/100)/2 = 0 and GetY is (1280 −
			// 400·300/100)/2 = 40.
			return (IApplication.GetCurrentApp().GetWidth() - GetGameWidth() * GetScaleRatio() / 100) / 2;
		}

		public int GetY()
		{
			return (IApplication.GetCurrentApp().GetHeight() - GetGameHeight() * GetScaleRatio() / 100) / 2;
		}

		/// <summary>左右に置くソフトキーの幅。GamePad のモード 2 でだけ置くが、その幅の部品は無い。</summary>
		public int GetSideSoftWidth()
		{
			return 0;
		}

		// --- タッチ部品 ---

		public static void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			// The graphics origin is added at registration, so hit tests use screen coordinates
			// whatever origin is set later.
			GetInstance().components_.AddElement(new TouchComponent(id, x + g.GetOriginX(), y + g.GetOriginY(), w, h, value, option));
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value)
		{
			AddTouch(g, id, x, y, w, h, value, null);
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int w, int h)
		{
			AddTouch(g, id, x, y, w, h, 0, null);
		}

		/// <summary>SEB の絵の範囲を部品にする。</summary>
		public static void AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value)
		{
			// The bounding rect is {x, y, w, h}, offset from the sprite's drawing position.
			var r = seb.GetBoundingRect(frame);
			AddTouch(g, id, x + r[0], y + r[1], r[2], r[3], value, null);
		}

		/// <summary>画面全体を部品にする。</summary>
		public static void AddTouch(int id)
		{
			GameView view = GetInstance();
			view.components_.AddElement(new TouchComponent(id, 0, 0, view.GetGameWidth(), view.GetGameHeight(), 0, null));
		}

		public void ClearTouchComponent()
		{
			components_.RemoveAllElements();
		}

		/// <summary>登録された部品のうち id と値が一致する最も手前のもの。</summary>
		public TouchComponent GetComponent(int id, int value)
		{
			// Searching from the end returns the component registered last, which is the
			// front-most one.
			for (int i = components_.Size() - 1; i >= 0; i--)
			{
				TouchComponent c = (TouchComponent)components_.ElementAt(i);
				if (c.id == id && c.value == value)
				{
					return c;
				}
			}
			return null;
		}

		/// <summary>押している指が id の部品で押し始めたか。</summary>
		public bool CheckFirstTouch(int id)
		{
			return first_ != null && first_.id == id;
		}

		public TouchEffect AddEffect(int type, int x, int y, int dir, TouchComponent component)
		{
			TouchEffect effect = new TouchEffect(this, type, x, y, dir, component);
			TouchEffectManager.GetInstance().Add(effect);
			return effect;
		}

		// --- ホストからのタッチ ---

		/// <summary>
		/// ホストからのタッチ（ゲーム画面の座標）。type: 0 押す、8 動かす、1 離す、12 ピンチ（pinch は拡大量）。
		/// タップは 0 と 1、ドラッグは 0、8、1 を順に渡す。
		/// </summary>
		public void OnHostTouch(int type, int x, int y, int pinch)
		{
			lastTouchX = x;
			lastTouchY = y;
			if (type == TOUCH_DOWN)
			{
				// The front-most component under the point becomes the pressed one; with none
				// there, the following moves and releases are dropped.
				first_ = Hit(x, y);
				prevX_ = x;
				prevY_ = y;
				if (first_ != null)
				{
					Send(first_, TOUCH_DOWN, x, y, 0);
					// prev is set just before, so a down reports dx = dy = 0.
					Scroll(first_, y);
				}
				return;
			}
			if (type == TOUCH_PINCH)
			{
				// A pinch uses the pressed component if there is one, else whatever is under the
				// point, and never changes first_.
				TouchComponent c = first_ != null ? first_ : Hit(x, y);
				if (c != null)
				{
					Send(c, TOUCH_PINCH, x, y, pinch);
				}
				return;
			}
			TouchComponent comp = first_;
			if (comp == null)
			{
				return;
			}
			if (type == TOUCH_MOVE)
			{
				Send(comp, TOUCH_MOVE, x, y, 0);
				Scroll(comp, y);
				prevX_ = x;
				prevY_ = y;
				return;
			}
			if (type == TOUCH_UP)
			{
				// first_ is cleared before sending, so CheckFirstTouch is already false in the
				// form's release handling. Click needs both the form's true and a release inside
				// the component; RELEASE is sent after in every case.
				first_ = null;
				if (Send(comp, TOUCH_UP, x, y, 0) && Contains(comp, x, y))
				{
					Click(comp);
				}
				Send(comp, TOUCH_RELEASE, x, y, 0);
			}
		}

		private TouchComponent Hit(int x, int y)
		{
			for (int i = components_.Size() - 1; i >= 0; i--)
			{
				TouchComponent c = (TouchComponent)components_.ElementAt(i);
				if (Contains(c, x, y))
				{
					return c;
				}
			}
			return null;
		}

		private static bool Contains(TouchComponent c, int x, int y)
		{
			// Bounds are half-open: a component at x=10 with w=20 takes x 10 to 29.
			return c.x <= x && x < c.x + c.w && c.y <= y && y < c.y + c.h;
		}

		private static MyFormBase TopForm()
		{
			// A top form that isn't a MyFormBase yields null, and Send and Click then do nothing.
			return FormManager.GetInstance().GetTopForm() as MyFormBase;
		}

		/// <summary>最上位のフォームに渡す。false ならフォームが処理したので、部品の既定の動作はしない。</summary>
		private bool Send(TouchComponent c, int type, int x, int y, int pinch)
		{
			MyFormBase form = TopForm();
			if (form == null)
			{
				// With no form, false comes back, so no click follows a release.
				return false;
			}
			TouchEvent e = new TouchEvent(c, type, x, y);
			e.dx = x - prevX_;
			e.dy = y - prevY_;
			e.pinch = pinch;
			return form.OnTouchEvent(e);
		}

		/// <summary>
		/// 部品を離したときの既定の動作。値の上位16bitがフォームの値の種類（SetTouchValue）、下位16bitがその値。
		/// 1, 4, 5, 18: 値がキー番号のキー。0: タイトルのメニュー行（種類 0x30000）。
		/// 2 と、8, 9 のメニュー行: 決定ボタン（種類があれば先にその値を設定する）。種類の無い部品は、オプション 2 のとき決定。
		/// そのほかの種類のある部品は、選択中の値なら決定、違えばその値を選ぶ。12 のスクロールバーは押している間に動かす。
		/// </summary>
		private void Click(TouchComponent c)
		{
			MyFormBase form = TopForm();
			// Scroll-bar components (id 12) act in Scroll during the down and moves, never on
			// release.
			if (form == null || c.id == 12)
			{
				return;
			}
			if (c.id == 1 || c.id == 4 || c.id == 5 || c.id == 18)
			{
				form.SetTouchValue(65536, c.value);
				return;
			}
			// The upper 16 bits name the value type and the lower 16 bits hold the value:
			// 0x00020005 gives type 0x20000 and value 5. Id 0 always uses type 0x30000.
			int type = c.id == 0 ? 0x30000 : (int)(c.value & 0xffff0000);
			int value = c.value & 0xffff;
			if (c.id == 2 || c.id == 8 || c.id == 9)
			{
				if (type != 0)
				{
					form.SetTouchValue(type, value);
				}
				// Key 20 is the number Host sends for "ok".
				form.SetTouchValue(65536, 20);
			}
			else if (type == 0)
			{
				if (c.option != null && (c.option.flag & 2) != 0)
				{
					form.SetTouchValue(65536, 20);
				}
			}
			else if (form.GetTouchValue(type, 0) == value)
			{
				form.SetTouchValue(65536, 20);
			}
			else
			{
				form.SetTouchValue(type, value);
			}
		}

		/// <summary>スクロールバー（値 262144、オプション {行数, 表示行数, 選択の値の種類}）を押した位置の行へ動かす。</summary>
		private void Scroll(TouchComponent c, int y)
		{
			MyFormBase form = TopForm();
			// The option must carry at least three args, since args[2] is read below.
			if (form == null || c.id != 12 || c.option == null || c.option.args == null || c.h <= 0)
			{
				return;
			}
			int num = c.option.args[0];
			int showMax = c.option.args[1];
			// For a bar at y=100 with h=200 and 20 rows, a touch at y=250 gives row 150·20/200 =
			// 15. With 8 rows shown, the first visible row is clamped to 12 and stored under
			// c.value; a positive args[2] also receives 15 as the selection.
			int row = System.Math.Clamp((y - c.y) * num / c.h, 0, System.Math.Max(num - 1, 0));
			form.SetTouchValue(c.value, System.Math.Clamp(row, 0, System.Math.Max(num - showMax, 0)));
			if (c.option.args[2] > 0)
			{
				form.SetTouchValue(c.option.args[2], row);
			}
		}
	}
}
