/*
 * Serves as the base for the game's forms: Init binds the shared singletons and surfaces, Update
 * and Draw keep frame counters, and the rest are helpers built on those fields. A touch control
 * carries a setting code in its upper 16 bits and a value in its lower 16 (see Tv). GetTouchValue
 * and SetTouchValue map each code to a save slot, and setting a value also applies side effects
 * such as volume, filtering or orientation. DrawWindow draws a window centred in a 240-unit frame
 * and returns its layout in one reused array indexed by the WNDRET constants, while the string
 * helpers format numbers, translate text and render money by language and a saved dollar switch.
 */
using System;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.util;
using main;
using surface;
using bririlin.common.cfg;
using java.lang;
namespace form
{
	using Canvas = bririlin.unity.ui.Canvas;
	using Graphics = bririlin.unity.ui.Graphics;
	using Image = bririlin.unity.ui.Image;
	using SoundPlayer = bririlin.unity.ui.SoundPlayer;
	using TextFormat = bririlin.unity.ui.TextFormat;

	public class MyFormBase : FormBase
	{
		internal IApplication app_;
		internal AppData apdat_;
		internal Canvas canvas_;
		internal FormManager formMan_;
		internal GameView view_;
		internal GamePad pad_;
		/// <summary>
		/// Frame counters advanced by Update and Draw; they wrap to 0 instead of overflowing.
		/// </summary>
		internal int update_;
		internal int draw_;
		internal SubForm dialog_;
		/// <summary>
		/// Set to -1 by Init until Pop(int) stores a result.
		/// </summary>
		internal int result_;
		/// <summary>
		/// Animation counter for the page arrows, advanced only while this form is on top.
		/// </summary>
		internal int arwFrame_;
		/// <summary>
		/// This field has no initializer, so it keeps the default 0 and indexes the first slot of
		/// DrawWindow's result. The other WNDRET indices run up to 11, and WNDRET_BOX_END, 12, is
		/// the array length.
		/// </summary>
		internal static readonly int WNDRET_TOP;

		internal MyFormBase(int id) : base(id)
		{
		}
		internal static readonly int TITLE_HEIGHT = 16;
		/// <summary>
		/// Bit flags for DrawWindow: page arrows on the left and right, and an inner box.
		/// </summary>
		internal static readonly int WNDFLAG_LEFT_ARW = 1;
		internal static readonly int WNDFLAG_RIGHT_ARW = 2;
		internal static readonly int WNDFLAG_BOX = 4;
		internal static readonly int WNDRET_RIGHT = 1;
		internal static readonly int WNDRET_BOTTOM = 2;
		internal static readonly int WNDRET_LEFT = 3;
		internal static readonly int WNDRET_WIDTH = 4;
		internal static readonly int WNDRET_HEIGHT = 5;
		internal static readonly int WNDRET_BOX_TOP = 6;
		internal static readonly int WNDRET_BOX_RIGHT = 7;
		internal static readonly int WNDRET_BOX_BOTTOM = 8;
		internal static readonly int WNDRET_BOX_LEFT = 9;
		internal static readonly int WNDRET_BOX_WIDTH = 10;
		internal static readonly int WNDRET_BOX_HEIGHT = 11;
		internal static readonly int WNDRET_BOX_END = 12;

		public override bool Init()
		{
			// The singletons and surfaces are bound here before RemoveSurface uses view_.
			this.app_ = IApplication.GetCurrentApp();
			this.apdat_ = AppData.GetInstance();
			this.canvas_ = Canvas.GetInstance();
			this.formMan_ = FormManager.GetInstance();
			this.view_ = surface.SurfaceManager.view_;
			this.pad_ = surface.SurfaceManager.gpad_;
			this.result_ = -1;
			this.canvas_.DecideKeyState();
			TouchEffectManager.GetInstance().RemoveSurface(this.view_);
			return true;
		}

		public override bool Update()
		{
			// Wraps to 0 on reaching int.MaxValue: at int.MaxValue-1 the sum is int.MaxValue and
			// the remainder is 0.
			this.update_ = (this.update_ + 1) % 2147483647;
			return true;
		}

		public override void Draw(Graphics g)
		{
			this.draw_ = (this.draw_ + 1) % 2147483647;
		}

		public override bool Resume()
		{
			return true;
		}

		public override bool Finish()
		{
			TouchEffectManager.GetInstance().RemoveSurface(this.view_);
			return true;
		}

		/// <summary>
		/// Formats the absolute value, optionally with thousands separators, then restores the
		/// sign, so -1234567 with cs gives "-1,234,567".
		/// </summary>
		public static string Unit(long value, bool cs)
		{
			bool minus = value < 0;
			string result = JString.ValueOf(JMath.Abs(value));
			if (cs)
			{
				string @base = result;
				result = string.Empty;
				int cnt = 0;
				// Walks the digits from the right and puts a comma before every group of three:
				// "1234" builds "4", "34", "234", then ",234" and "1,234".
				for (int n = StringEx.Length(@base) - 1; n >= 0; n--)
				{
					if (cnt > 0 && cnt % 3 == 0)
					{
						result = "," + result;
					}
					result = StringEx.CharAt(@base, n) + result;
					cnt++;
				}
			}
			if (minus)
			{
				result = "-" + result;
			}
			return result;
		}

		internal static string Comma(long value)
		{
			return Unit(value, true);
		}

		/// <summary>
		/// The Format overloads turn numbers into text and pass everything to
		/// StringUtil.FormatString.
		/// </summary>
		internal string Format(string str, int len)
		{
			return StringUtil.FormatString(str, len);
		}

		internal string Format(string str, int len, char padding)
		{
			return StringUtil.FormatString(str, len, padding);
		}

		internal string Format(int v, int len)
		{
			return StringUtil.FormatString(JString.ValueOf(v), len);
		}

		internal string Format(int v, int len, char padding)
		{
			return StringUtil.FormatString(JString.ValueOf(v), len, padding);
		}

		internal string Format(long v, int len)
		{
			return StringUtil.FormatString(JString.ValueOf(v), len);
		}

		internal string Format(long v, int len, char padding)
		{
			return StringUtil.FormatString(JString.ValueOf(v), len, padding);
		}

		public static string Replace(string text, string arg)
		{
			return StringUtil.Replace(text, arg);
		}

		public string Replace(string text, string oldStr, string newStr)
		{
			return StringUtil.Replace(text, oldStr, newStr);
		}

		internal bool Active()
		{
			// True only for the topmost form while the application has focus.
			FormManager formMan = FormManager.GetInstance();
			return this == formMan.GetTopForm() && this.app_.Focus();
		}

		internal bool Push(string text)
		{
			// Unlike the overloads that take commands, this one leaves dialog_ unchanged.
			return this.Push(SubForm.MakeDialog(text));
		}

		internal bool Push(string text, string cmds)
		{
			// dialog_ keeps a reference to the pushed dialog.
			this.dialog_ = SubForm.MakeDialog(text, cmds);
			return this.Push(this.dialog_);
		}

		internal bool Push(string text, string cmds, int defaultSelect)
		{
			this.dialog_ = SubForm.MakeDialog(text, cmds, defaultSelect);
			return this.Push(this.dialog_);
		}

		internal bool Pop(int result)
		{
			this.result_ = result;
			return this.Pop();
		}

		internal bool Check(int flag, int bit)
		{
			return (flag & bit) != 0;
		}

		internal static bool Jp()
		{
			return Language.Japanese();
		}

		internal static bool En()
		{
			return Language.English();
		}

		public override int GetTouchValue(int type, int index)
		{
			// Only the upper 16 bits select the setting, because the value packed by Tv is masked
			// off.
			type = (int)(type & 4294901760L);
			switch (type)
			{
				case 65536:
				{
					return 0;
				}
				
				case 393216:
				{
					return this.apdat_.save_.ints[83];
				}
				
				case 786432:
				{
					return this.apdat_.save_.ints[68];
				}
				
				case 458752:
				{
					return this.apdat_.save_.ints[11];
				}
				
				case 524288:
				{
					return this.apdat_.sysSave_.ints[3];
				}
				
				case 589824:
				{
					return this.apdat_.sysSave_.ints[4];
				}
				
				case 655360:
				{
					return this.apdat_.sysSave_.ints[13];
				}
				
				case 720896:
				{
					return this.apdat_.sysSave_.ints[12];
				}
				
				case 851968:
				{
					return this.apdat_.save_.ints[37];
				}
				
				default:
				{
					// Unknown codes throw only when Config.PRINT is set; otherwise they read as 0.
					if (Config.PRINT)
					{
						throw new System.ArgumentException("getTouchValue() : not found value type (" + type + ")");
					}
					break;
				}
				
			}
			return 0;
		}

		public override void SetTouchValue(int type, int value)
		{
			SoundPlayer soundPlayer = SoundPlayer.GetInstance();
			type = (int)(type & 4294901760L);
			switch (type)
			{
				case 65536:
				{
					// Code 65536 presses the key bit given by value, so value 3 clicks key 8.
					this.canvas_.KeyClick(1 << value);
					break;
				}
				
				case 393216:
				{
					this.apdat_.save_.ints[83] = value;
					// Save slot 83 also switches linear filtering, on only for value 1, then
					// forces the offscreen buffer to be rebuilt and all forms to be redrawn.
					this.canvas_.SetLinearFilterEnable(value == 1);
					this.apdat_.frmGame_.ResetOffscreen();
					this.formMan_.DrawAllForms();
					break;
				}
				
				case 786432:
				{
					this.apdat_.save_.ints[68] = value;
					this.apdat_.frmGame_.ResetOffscreen();
					this.formMan_.DrawAllForms();
					break;
				}
				
				case 458752:
				{
					this.apdat_.save_.ints[11] = value;
					break;
				}
				
				case 524288:
				{
					// An unchanged value returns early, so the volume is not applied again. Each
					// step is 51 volume units, and 0 also mutes the channel.
					if (this.apdat_.sysSave_.ints[3] == value)
					{
						break;
					}
					this.apdat_.sysSave_.ints[3] = value;
					soundPlayer.SetVolume(0, this.apdat_.sysSave_.ints[3] * 51);
					soundPlayer.SetMute(0, this.apdat_.sysSave_.ints[3] == 0);
					soundPlayer.ReflectVolumeAndMute();
					break;
				}
				
				case 589824:
				{
					if (this.apdat_.sysSave_.ints[4] == value)
					{
						break;
					}
					this.apdat_.sysSave_.ints[4] = value;
					soundPlayer.SetVolume(1, this.apdat_.sysSave_.ints[4] * 51);
					soundPlayer.SetMute(1, this.apdat_.sysSave_.ints[4] == 0);
					soundPlayer.ReflectVolumeAndMute();
					// The second channel plays sound 7 after each change.
					soundPlayer.Play(this.apdat_.resSound_.sound[7]);
					break;
				}
				
				case 655360:
				{
					// This slot is the dollar switch that YEN reads, so all forms are redrawn.
					this.apdat_.sysSave_.ints[13] = value;
					this.formMan_.DrawAllForms();
					break;
				}
				
				case 720896:
				{
					this.apdat_.sysSave_.ints[12] = value;
					// -1 is passed on as it is; any other value reapplies the app's current
					// orientation, after which the screen is rebuilt and rotation is checked
					// again.
					if (value == -1)
					{
						this.app_.SetOrientation(-1);
					}
					else
					{
						this.app_.SetOrientation(this.app_.GetOrientation());
					}
					this.apdat_.frmGame_.ResetOffscreen();
					this.formMan_.DrawAllForms();
					if (this.canvas_.GetSurfaceManager() != null)
					{
						this.canvas_.GetSurfaceManager().CheckScreenRotation(true);
					}
					break;
				}
				
				case 851968:
				{
					// When beforeDeckState_ is non-zero, a deck change moves the cursor 30 units
					// per deck: going from deck 0 to deck 2 gives dy -2, which adds 60 to the
					// cursor's y.
					int dy = this.apdat_.save_.ints[37] - value;
					this.apdat_.frmGame_.ChangeDeck(value);
					if (this.apdat_.frmGame_.beforeDeckState_ != 0)
					{
						this.apdat_.frmGame_.SetCursor(this.apdat_.save_.ints[4], this.apdat_.save_.ints[5] - dy * 30);
					}
					break;
				}
				
				default:
				{
					if (Config.PRINT)
					{
						throw new System.ArgumentException("setTouchValue() : not found value type (" + type + ")");
					}
					break;
				}
				
			}
		}

		/// <exception cref="System.ApplicationException"></exception>
		public virtual bool OnTouchEvent(TouchEvent e)
		{
			return true;
		}

		public int Tv(int type, int value)
		{
			// Packs a setting code with a 16-bit value: Tv(65536, 3) is 65539, and -1 becomes
			// 65536 | 65535.
			return type | (short)value & 65535;
		}

		private int[] drawWindow_tmp;
		
		internal int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int flag)
		{
			return this.DrawWindow(g, width, height, title, sideSpace, topSpace, bottomSpace, -1, flag, 0, -1);
		}

		internal int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int flag, int page, int pageMax)
		{
			return this.DrawWindow(g, width, height, title, sideSpace, topSpace, bottomSpace, -1, flag, page, pageMax);
		}

		internal int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int barArwSpace, int flag)
		{
			return this.DrawWindow(g, width, height, title, sideSpace, topSpace, bottomSpace, barArwSpace, flag, 0, -1);
		}

		/// <summary>
		/// Lays the window out on a frame centred at 120: width 200 and height 160 give left 20,
		/// right 220, top 56 below the 16-unit title, bottom 200, and an inclusive width of 201 and
		/// height of 145.
		/// </summary>
		internal int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int barArwSpace, int flag, int page, int pageMax)
		{
			// The result array is allocated once and reused, so each call overwrites the previous
			// layout.
			if (this.drawWindow_tmp == null)
			{
				this.drawWindow_tmp = new int[WNDRET_BOX_END];
			}
			// A page count of at least 1 adds "page/pageMax" to the title, shown 1-based, and
			// outside Japanese the arrow gap widens by 10. Two or more pages force both arrows on.
			if (pageMax >= 1)
			{
				string @base = title;
				title = @base + " " + (page + 1) + "/" + pageMax;
				if (!Jp() && barArwSpace != -1)
				{
					barArwSpace += 10;
				}
			}
			if (pageMax > 1)
			{
				flag |= WNDFLAG_LEFT_ARW | WNDFLAG_RIGHT_ARW;
			}
			this.apdat_.DrawWindow(g, width, height, 0, title);
			if (this.apdat_.IsTopForm(this))
			{
				this.arwFrame_ = (this.arwFrame_ + 1) % 2147483647;
				// The arrows bob outward by 0 to 3 units over a 20-frame cycle. With barArwSpace
				// -1 they sit 15 units inside the window edges and follow draw_ instead.
				int ax = 120 - barArwSpace - 6 - this.arwFrame_ % 20 / 5;
				int bx = 120 + barArwSpace + 3 + this.arwFrame_ % 20 / 5;
				if (barArwSpace == -1)
				{
					ax = 120 - width / 2 + 15 - this.draw_ % 20 / 5;
					bx = 120 + width / 2 - 15 + this.draw_ % 20 / 5 - 5;
				}
				if (BitUtil.Check(flag, WNDFLAG_LEFT_ARW))
				{
					// The arrows sit 7 units below the window's top edge, whose y is (240 -
					// height)/2.
					GameView.AddTouch(g, 1, ax, 7 + (240 - height) / 2, this.apdat_.resCom_.seb[9], 3, 16);
				}
				if (BitUtil.Check(flag, WNDFLAG_RIGHT_ARW))
				{
					GameView.AddTouch(g, 1, bx, 7 + (240 - height) / 2, this.apdat_.resCom_.seb[9], 1, 18);
				}
			}
			this.drawWindow_tmp[WNDRET_TOP] = 120 - height / 2 + TITLE_HEIGHT;
			this.drawWindow_tmp[WNDRET_LEFT] = 120 - width / 2;
			this.drawWindow_tmp[WNDRET_RIGHT] = this.drawWindow_tmp[WNDRET_LEFT] + width;
			this.drawWindow_tmp[WNDRET_BOTTOM] = this.drawWindow_tmp[WNDRET_TOP] + height - TITLE_HEIGHT;
			this.drawWindow_tmp[WNDRET_WIDTH] = this.drawWindow_tmp[WNDRET_RIGHT] - this.drawWindow_tmp[WNDRET_LEFT] + 1;
			this.drawWindow_tmp[WNDRET_HEIGHT] = this.drawWindow_tmp[WNDRET_BOTTOM] - this.drawWindow_tmp[WNDRET_TOP] + 1;
			this.drawWindow_tmp[WNDRET_BOX_LEFT] = this.drawWindow_tmp[WNDRET_LEFT] + sideSpace;
			this.drawWindow_tmp[WNDRET_BOX_RIGHT] = this.drawWindow_tmp[WNDRET_RIGHT] - sideSpace;
			this.drawWindow_tmp[WNDRET_BOX_TOP] = this.drawWindow_tmp[WNDRET_TOP] + topSpace;
			this.drawWindow_tmp[WNDRET_BOX_BOTTOM] = this.drawWindow_tmp[WNDRET_BOTTOM] - bottomSpace;
			this.drawWindow_tmp[WNDRET_BOX_WIDTH] = this.drawWindow_tmp[WNDRET_BOX_RIGHT] - this.drawWindow_tmp[WNDRET_BOX_LEFT] + 1;
			this.drawWindow_tmp[WNDRET_BOX_HEIGHT] = this.drawWindow_tmp[WNDRET_BOX_BOTTOM] - this.drawWindow_tmp[WNDRET_BOX_TOP] + 1;
			if (BitUtil.Check(flag, WNDFLAG_BOX))
			{
				this.apdat_.DrawBox(g, this.drawWindow_tmp[WNDRET_BOX_LEFT], this.drawWindow_tmp[WNDRET_BOX_TOP], this.drawWindow_tmp[WNDRET_BOX_RIGHT], this.drawWindow_tmp[WNDRET_BOX_BOTTOM]);
			}
			return this.drawWindow_tmp;
		}

		public static int GetBoxHeaderY(int boxTop)
		{
			// Header text sits 16 units above a box, and footer text 4 units below it.
			return boxTop - 16;
		}

		public static int GetBoxFooterY(int boxBottom)
		{
			return boxBottom + 4;
		}

		public static string LT(string text)
		{
			return Language.TranslateText(text, true);
		}

		public static string LT(string text, string arg)
		{
			return Replace(Language.TranslateText(text, true), arg);
		}

		public static string LT(string text, long arg)
		{
			return Replace(Language.TranslateText(text, true), JString.ValueOf(arg));
		}

		public static string LT(string text, params object[] args)
		{
			// The arguments are joined with tabs into one string for Replace: LT(t, 3, "a") passes
			// "3\ta".
			string arg = string.Empty;
			for (int i = 0; i < args.Length; i++)
			{
				if (i > 0)
				{
					arg += "\t";
				}
				arg += JString.ValueOf(args[i]);
			}
			return Replace(Language.TranslateText(text, true), arg);
		}

		public static TextFormat LF(string format)
		{
			return TextFormat.Create(format);
		}

		public static string YEN(string text, long value)
		{
			return YEN(text, value, true);
		}

		public static string YEN(long value, string text)
		{
			return YEN(text, value, true);
		}

		public static string YEN(long value)
		{
			return YEN("円", value, true);
		}

		public static string YEN(long value, bool comma)
		{
			return YEN("円", value, comma);
		}

		public static string YEN(long value, string text, bool comma)
		{
			return YEN(text, value, comma);
		}

		public static string YEN(string text, long value, bool comma)
		{
			// Picks the money format from the language, the dollar switch in sysSave_ slot 13 and
			// the unit text. Dollar amounts are the stored value divided by 100, or by 10 for the
			// 万 units.
			bool USD = AppData.GetInstance().sysSave_.ints[13] == 1;
			// Languages other than ja-JP and en-US show 円 and backslash amounts with a 币 suffix.
			if (Language.GetLanguageCode() != "ja-JP" && Language.GetLanguageCode() != "en-US")
			{
				if (text.Equals("円") || text.Equals("\\"))
				{
					if (USD)
					{
						return (comma ? Comma(value / 100) : "" + value / 100) + "币";
					}
					return (comma ? Comma(value) : "" + value) + "币";
				}
			}
			// The 万 units become thousands: with dollars, 123 gives "$12.3k", and outside Japanese
			// it gives "¥1,230k". Japanese falls through to "123万円".
			if (text.Equals("万円") || text.Equals("万"))
			{
				if (USD)
				{
					return "$" + (comma ? Comma(value / 10) : "" + value / 10) + "." + value % 10 + "k";
				}
				if (!Jp())
				{
					return "¥" + (comma ? Comma(value * 10) : "" + value * 10) + "k";
				}
			}
			else
			{
				// 円 amounts: with dollars, 12345 gives "$123", outside Japanese it gives
				// "¥12,345", and Japanese falls through to "12,345円".
				if (text.Equals("円"))
				{
					if (USD)
					{
						return "$" + (comma ? Comma(value / 100) : "" + value / 100);
					}
					if (!Jp())
					{
						return "¥" + (comma ? Comma(value) : "" + value);
					}
				}
				else
				{
					if (text.Equals("\\"))
					{
						if (USD)
						{
							return "$" + (comma ? Comma(value / 100) : "" + value / 100);
						}
						if (!Jp())
						{
							return "¥" + (comma ? Comma(value) : "" + value);
						}
						// Japanese keeps the backslash prefix.
						return "\\" + (comma ? Comma(value) : "" + value);
					}
				}
			}
			// Any other unit text is appended after the number, and under the dollar switch the
			// number is divided by 100.
			if (USD)
			{
				return (comma ? Comma(value / 100) : "" + value / 100) + text;
			}
			return (comma ? Comma(value) : "" + value) + text;
		}

		public static string UNI(string text, long value)
		{
			return UNI(text, value, true);
		}

		public static string UNI(string text, long value, bool comma)
		{
			// Japanese appends the unit. Other languages turn 万 units into thousands, so 5 gives
			// "50k", and drop any other unit text.
			if (Jp())
			{
				return JString.ValueOf((object)(comma ? Comma(value) : "" + value)) + text;
			}
			if (text.Contains("万"))
			{
				return (comma ? Comma(value * 10) : "" + value * 10) + "k";
			}
			return JString.ValueOf((object)(comma ? Comma(value) : "" + value));
		}
	}
}
