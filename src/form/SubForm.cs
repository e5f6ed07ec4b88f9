/*
 * Builds and draws the game's modal sub-screens (dialogs, character talk, events, news pages,
 * settings, clear points and a build catalogue) as one class whose type_ picks the behaviour.
 * Static factories create a form, set type_ and fill only the fields that type reads: parsed pages
 * for talk, event ids and texts for events, or a flushed text layout and page count for news.
 * _draw then branches on type_, reading those fields together with per-form counters (frame_,
 * page_, select_, scrollValue_) and the shared AppData. Every type _draw does not handle goes to
 * _draw_2. While drawing, a form also registers touch areas whose ids carry the button, row or
 * cell index ORed into a tag.
 */
using System;
using java.lang;
using java.util;
using game;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using main;
namespace form
{
	public partial class SubForm:MyFormBase
	{
		/// <summary>
		/// Screen kinds stored in type_ and tested by _draw. They run without gaps from 0 to 54,
		/// and TYPE_TALK is 0, so a form built by the parameterless constructor counts as a talk
		/// form until a factory sets type_.
		/// </summary>
		public const int TYPE_TALK = 0;
		public const int TYPE_DIALOG = 1;
		public const int TYPE_MAIN_MENU = 2;
		public const int TYPE_INFO_MENU = 3;
		public const int TYPE_SYSTEM_MENU = 4;
		public const int TYPE_EVENT = 5;
		public const int TYPE_CONFIG = 6;
		public const int TYPE_MANUAL = 7;
		public const int TYPE_SAVE = 8;
		public const int TYPE_NEWS = 9;
		public const int TYPE_WAIT = 10;
		public const int TYPE_CLEARPOINT = 11;
		public const int TYPE_ENDING = 12;
		public const int TYPE_NO_MYMENU = 13;
		public const int TYPE_SAVE_MENU = 14;
		public const int TYPE_BUILD = 15;
		public const int TYPE_BUILD_INFO = 16;
		public const int TYPE_NEW_BUILD = 17;
		public const int TYPE_HOTEL_INFO = 18;
		public const int TYPE_REPORT = 19;
		public const int TYPE_CUSTOMER = 20;
		public const int TYPE_PURCHASE = 21;
		public const int TYPE_USE_ITEM_EFFECT = 22;
		public const int TYPE_COME_INVITE_CUSTOMER = 23;
		public const int TYPE_ITEM = 24;
		public const int TYPE_USE_ITEM = 25;
		public const int TYPE_INVEST_LIST = 26;
		public const int TYPE_INVEST_INFO = 27;
		public const int TYPE_UPKEEP = 28;
		public const int TYPE_NEW_CUSTOMER = 29;
		public const int TYPE_FACILITY_GROUP_LIST = 30;
		public const int TYPE_FACILITY_LIST = 31;
		public const int TYPE_LODGING_GROUP_LIST = 32;
		public const int TYPE_LODGING_LIST = 33;
		public const int TYPE_MOOD_TOP10 = 34;
		public const int TYPE_DICTIONARY = 35;
		public const int TYPE_SORT_MENU = 36;
		public const int TYPE_CRUISE_PLAN = 37;
		public const int TYPE_CRUISE_PLAN_CHANGE = 38;
		public const int TYPE_PEOPLE = 39;
		public const int TYPE_SPSET_LIST = 40;
		public const int TYPE_DIPLOMATIC_RELATIONS = 41;
		public const int TYPE_INDUSTRY_SELECT = 42;
		public const int TYPE_INDUSTRY_RESULT = 43;
		public const int TYPE_EXCURSION_RESULT = 44;
		public const int TYPE_COUNTRY_LIST = 45;
		public const int TYPE_COUNTRY = 46;
		public const int TYPE_CRUISE_COUNTRY_SELECT = 47;
		public const int TYPE_OPEN_COUNTRY_SELECT = 48;
		public const int TYPE_SAVE_OR_PHOTO = 49;
		public const int TYPE_GUIDEBOOK = 50;
		public const int TYPE_START_COUNTRY_SELECT = 51;
		public const int TYPE_NEW_DANCE = 52;
		public const int TYPE_DISPATCH_SELECT = 53;
		public const int TYPE_THEATER_DICTIONARY = 54;
		public const int EVENT_EXPL_CRUISEPLAN_FROM = 229;
		public const int EVENT_EXPL_CRUISEPLAN_TO = 230;
		public const int EVENT_COMPLETE_TOUR = 231;
		
		/// <summary>
		/// Indices into MENU_STR, which has 32 entries, one for each value 0 to 31. For example,
		/// MENU_CONFIG (2) picks "設定変更" as the title of the settings window.
		/// </summary>
		private const int MENU_SYSTEM = 0;
		
		private const int MENU_SAVE = 1;
		
		private const int MENU_CONFIG = 2;
		
		private const int MENU_TUTORIAL = 3;
		
		private const int MENU_RANKING = 4;
		
		private const int MENU_EXIT = 5;
		
		private const int MENU_CONTINUE = 6;
		
		private const int MENU_NEWGAME = 7;
		
		private const int MENU_DELETE = 8;
		
		private const int MENU_BUILD = 9;
		
		private const int MENU_INFO = 10;
		
		private const int MENU_HOTEL_INFO = 11;
		
		private const int MENU_REPORT = 12;
		
		private const int MENU_CUSTOMER = 13;
		
		private const int MENU_PURCHASE = 14;
		
		private const int MENU_INVEST = 15;
		
		private const int MENU_ITEM = 16;
		
		private const int MENU_TITLE = 17;
		
		private const int MENU_GUIDEBOOK = 18;
		
		private const int MENU_FACILITY_LIST = 19;
		
		private const int MENU_CUSTOMER_LIST = 20;
		
		private const int MENU_DICTIONARY = 21;
		
		private const int MENU_SORT_POPULARITY = 22;
		
		private const int MENU_SORT_MOOD = 23;
		
		private const int MENU_SORT_CHARGE = 24;
		
		private const int MENU_SORT_VISITOR = 25;
		
		private const int MENU_SORT_PROFIT = 26;
		
		private const int MENU_CRUISE = 27;
		
		private const int MENU_COUNTRY = 28;
		
		private const int MENU_CLUB = 29;
		
		private const int MENU_MAP = 30;
		
		private const int MENU_THEATER = 31;
		
		/// <summary>
		/// Two labels joined by a tab. InitDialog splits on the tab, so a dialog given this string
		/// gets two buttons, index 0 and index 1.
		/// </summary>
		public const System.String BUTTONSTR_HAI_IIE = "はい\tいいえ";
		
		public const int TITLE_HEIGHT = 16;
		
		private const int DICTIONARY_SPEED = 30;
		
		private const int SHOW_UPKEEP_H = 7;
		
		private const int SHOW_TRADE_H = 5;
		
		private const int SHOW_INVEST_H = 6;
		
		private const int SHOW_BUILD_RECORD_H = 6;
		
		private const int SHOW_CUSTOMER_TARGET_H = 5;
		
		private const int SHOW_BUILD_ITEM_H = 7;
		
		private const int SHOW_ITEM_H = 5;
		
		private const int SHOW_ACTREC_H = 7;
		
		private const int SHOW_FACILITY_H = 7;
		
		private const int SHOW_LODGING_H = 7;
		
		private const int SHOW_MOOD10_H = 7;
		
		private const int SHOW_COMBINATION_H = 7;
		
		private const int SHOW_LOG_H = 7;
		
		private const int SHOW_PEOPLE_H = 4;
		
		private const int SHOW_BUILD_DEAL_H = 7;
		
		private const int SHOW_SPSET_LIST_H = 6;
		
		private const int SHOW_PORT_LIST_W = 3;
		
		private const int SHOW_LOCATION_H = 7;
		
		private const int SHOW_COUNTRY_LIST = 6;
		/// <summary>
		/// Event kinds used as the id in each "id&amp;text" page of MakeEvent. The id indexes
		/// resEvents_ and eventAnim_, and eventAnim_ is allocated with EVENT_END (4) slots, so ids
		/// must lie in 0 to 3.
		/// </summary>
		public const int EVENT_HAPPY = 0;
		
		public const int EVENT_UNHAPPY = 1;
		
		public const int EVENT_SPECIAL = 2;
		
		public const int EVENT_SHIP = 3;
		
		public const int EVENT_END = 4;
		
		/// <summary>
		/// Sprite indices into the seb array of an event's resource. The sets overlap (the BG
		/// entries are both 0), and which set applies depends on the event id tested in _draw.
		/// </summary>
		private const int RESHAPPY_SEB_BG = 0;
		
		private const int RESHAPPY_SEB_CHARA = 1;
		
		private const int RESSPECIAL_SEB_BOX = 1;
		
		private const int RESSPECIAL_SEB_MINIHAPPY = 2;
		
		private const int RESSHIP_SEB_BG = 0;
		
		private const int RESSHIP_SEB_PORT = 1;
		
		private const int RESSHIP_SEB_SHIP = 2;
		
		private const int RESSHIP_SEB_WAVE = 3;
		
		private const int RESSHIP_SEB_SHIP_CHARA0 = 4;
		
		private const int RESSHIP_SEB_SHIP_CHARA1 = 5;
		
		private const int RESSHIP_SEB_SHIP_CHARA2 = 6;
		
		private const int RESSHIP_SEB_SHIP_THROW = 7;
		
		/// <summary>
		/// Text lines per news page. _draw scrolls by this many 18-pixel lines per page, and
		/// MakeNews divides by the same 6 when counting pages.
		/// </summary>
		private const int NEWS_LINES = 6;
		
		/// <summary>
		/// Row indices of the clear-point screen, shared by POINT_ADD, POINT_MUL, POINT_STR,
		/// POINT_LINES, edItems_ and edEffectPoints_. All of these have POINT_END (11) entries. The
		/// two TOTAL rows are drawn as right-aligned totals under a rule.
		/// </summary>
		private const int POINT_MONEY = 0;
		
		private const int POINT_COMBINATION = 1;
		
		private const int POINT_INVESTS = 2;
		
		private const int POINT_CUSTOMERTYPE = 3;
		
		private const int POINT_CUSTOMERS = 4;
		
		private const int POINT_TOTAL1 = 5;
		
		private const int POINT_POPULARITY = 6;
		
		private const int POINT_EXAM = 7;
		
		private const int POINT_COUNTRY = 8;
		
		private const int POINT_MOOD = 9;
		
		private const int POINT_TOTAL2 = 10;
		
		private const int POINT_END = 11;
		
		/// <summary>
		/// Build catalogue tabs. BCATEGORY_END (3) is both the tab count, matching BCATEGORY_STR,
		/// and the size of buildList_'s first dimension.
		/// </summary>
		private const int BCATEGORY_ENVIRONMENT = 0;
		
		private const int BCATEGORY_WORKSHOP = 1;
		
		private const int BCATEGORY_SIGHTSEEING = 2;
		
		private const int BCATEGORY_END = 3;
		
		public const int BUILDINFOPAGE_DEFAULT = 0;
		
		public const int BUILDINFOPAGE_DEAL = 1;
		
		public const int BUILDINFOPAGE_SPECIAL = 2;
		
		public const int BUILDINFOPAGE_AFFINITY = 3;
		
		public const int BUILDINFOPAGE_RECORD = 4;
		
		public const int BUILDINFOPAGE_ITEM = 5;
		
		public const int BUILDINFOPAGE_MOOD = 6;
		
		public const int BUILDINFOPAGE_END = 7;
		
		public const int BUILDUPMODE_SELECT = 0;
		
		public const int BUILDUPMODE_POWERUP = 1;
		
		public const int HOTELINFOPAGE_MAIN = 0;
		
		public const int HOTELINFOPAGE_REPORT = 1;
		
		public const int HOTELINFOPAGE_END = 2;
		
		private AppData apdat_;
		
		private Canvas canvas_;
		
		private FormManager formMan_;
		
		/// <summary>
		/// Chooses the branch in _draw. It is set by a constructor or by the factory after
		/// construction.
		/// </summary>
		public int type_;
		
		private int scrollMaximum_;
		
		private int scrollValue_;
		
		/// <summary>
		/// Every constructor sets this to true, and _draw draws nothing while it stays true.
		/// </summary>
		public bool untilActiveHide_;
		
		/// <summary>
		/// Highlighted index. It means different things per type: the button in a dialog, the
		/// CONFIG_ row in settings, the absolute cell in the build list (scrolled rows included),
		/// and the row still counting up on the clear-point screen.
		/// </summary>
		private int select_;
		
		private int x_;
		
		private int y_;
		
		public int dialogId_ = - 1;
		
		public int result_ = - 1;
		
		private int loopCounter_;
		
		/// <summary>
		/// Per-form frame counter. The event screen uses it to reveal text and show the continue
		/// arrow at 17, and the build screen counts it up to 3.
		/// </summary>
		private int frame_;
		
		private int frame2_;
		
		private int frame3_;
		
		private TextLayout textLay_;
		
		private int[][] menus_;
		
		private System.String[] selectButtons_;
		
		public int value1_;
		
		public int value2_;
		
		public int value3_;
		
		public int mode_;
		
		/// <summary>
		/// text_ holds a dialog's or news form's full text. textAry_ holds the talk pages, and
		/// textIdx_ is the page now in textLay_.
		/// </summary>
		private System.String text_;
		
		private System.String[] textAry_;
		
		private int textIdx_;
		
		/// <summary>
		/// pagesNum_ is the news page count from MakeNews. page_ selects the news scroll offset,
		/// the event page, the manual page or the clear-point page.
		/// </summary>
		private int pagesNum_;
		
		public int page_;
		
		public int humanCharaIndex_;
		
		private SubForm dialog_;
		
		private System.String talkArg_;
		
		/// <summary>
		/// Message index parsed from the second field of a talk message. It is -1 when talk text is
		/// given directly.
		/// </summary>
		private int nextIndex_;
		
		public int humanIndex_;
		
		public Human human_;
		
		public MapChip mapchip_;
		
		public ItemData item_;
		
		public Character chara_;
		
		public ChipModel chipModel_;
		
		public InvestData invest_;
		
		public int buildFrame_;
		
		public int workerFrame_;
		
		private bool link_;
		
		public int[] list1_;
		
		public int[] list2_;
		
		public int[] list3_;
		
		public int[][] qlist1_;
		
		public Vector ary1_;
		
		public Vector ary2_;
		
		public Vector ary3_;
		
		public bool[] selectList_;
		
		public DelayEvent delayEvent_;
		
		/// <summary>
		/// Parallel arrays, one entry per event page, filled by MakeEvent and indexed by page_.
		/// </summary>
		private int[] eventIds_;
		
		/// <summary>
		/// One animation counter per event kind, advanced once per drawn frame of that kind.
		/// </summary>
		private int[] eventAnim_;
		
		private System.String[] eventTexts_;
		
		private int jingle_;
		
		/// <summary>
		/// Event resources indexed by event id, as read in _draw.
		/// </summary>
		private ResourceManager[] resEvents_;
		
		/// <summary>
		/// For TYPE_SAVE, the continue arrow and its touch appear only while this is 2.
		/// </summary>
		private int saveState_;
		
		/// <summary>
		/// Clear-point labels and point values, one entry per POINT_ row.
		/// </summary>
		private System.String[] edItems_;
		
		private long[] edPoints_;
		
		private long[] edEffectPoints_;
		
		/// <summary>
		/// buildCategory_ picks the tab. buildList_[tab][i] is a catalogue entry whose element 0 is
		/// -1 for removal, -2 for replacement, or otherwise an entry whose element 1 indexes
		/// apdat_.chipModels_.
		/// </summary>
		private int buildCategory_;
		
		private int[][][] buildList_;
		
		public int[] buildInfoPages_;
		
		public int arg1_;
		
		public int arg2_;
		
		public int wait_;
		
		private bool inputMode_;
		
		private int inputFig_;
		
		public int buildupMode_;
		
		public int buildupValue_;
		
		private bool makeChartResource_;
		
		public long touchInvalidTime_;
		
		/// <summary>
		/// 55 rows of three numbers, the same count as the TYPE_ values 0 to 54.
		/// </summary>
		private static readonly int[][] configData_ = new int[][]{new int[]{ 0, 0, 13}, new int[]{ 0, 3, 13}, new int[]{ 7, 3, 3}, new int[]{ 0, 3, 3}, new int[]{ 10, 3, 3}, new int[]{ 0, 0, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 0, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 0, 13}, new int[]{ 0, 3, 0}, new int[3], new int[]{ 0, 0, 13}, new int[]{ 0, 3, 0}, new int[]{ 0, 3, 0}, new int[]{ 0, 3, 13}, new int[]{ 0, 0, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 0, 13}, new int[]{ 0, 0, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 0, 13}, new int[]{ 0, 3, 13}, new int[]{ 12, 3, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 3, 13}, new int[]{ 3, 3, 0}, new int[]{ 0, 3, 13}, new int[]{ 20, 9, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 0, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 0, 13}, new int[]{ 0, 0, 26}, new int[]{ 0, 3, 13}, new int[]{ 0, 3, 13}, new int[]{ 6, 3, 13}, new int[]{ 0, 0, 13}, new int[]{ 7, 3, - 65}, new int[]{ 0, 0, 13}, new int[]{ 0, 3, 13}, new int[]{ 0, 0, 13}, new int[]{ 15, 0, 13}, new int[]{ 0, 3, 13}};
		
		/// <summary>
		/// Window titles and labels, indexed by the MENU_ constants.
		/// </summary>
		private static readonly System.String[] MENU_STR = new System.String[]{"ｼｽﾃﾑ", "セーブ", "設定変更", "遊び方", "ハイスコア", "ｹﾞｰﾑ終了", "続きから", "最初から", "削除する", "建築", "情報", "客船情報", "収支報告", "客層", "購入", "投資", "ｱｲﾃﾑ", "ﾀｲﾄﾙへ", "ｶﾞｲﾄﾞﾌﾞｯｸ", "施設一覧", "乗船一覧", "相性辞典", "品質", "魅力", "料金", "利用", "利益", "ｸﾙｰｽﾞﾌﾟﾗﾝ", "外国", "顧客情報", "船内地図", "ｼｱﾀｰ辞典"};
		
		/// <summary>
		/// Per-row numbers for the clear-point screen, indexed by POINT_ row like POINT_MUL.
		/// </summary>
		private static readonly int[] POINT_ADD = new int[]{400, 400, 400, 400, 400, 1000000, 400, 400, 400, 400, 1000000};
		
		private static readonly int[] POINT_MUL = new int[]{1, 800, 300, 350, 10, 1, 100, 3, 3500, 90, 1};
		
		/// <summary>
		/// Clear-point row labels, where &lt;0&gt; marks the place of the value.
		/// </summary>
		private static readonly System.String[] POINT_STR = new System.String[]{"最終資金  <0>", "相性辞典  <0>個", "投資      <0>種", "客層      <0>種", "来客      <0>人", "小計 <0>P", "ファン数  <0>pt", "審査合計  <0>点", "開いた国  <0>個", "最高魅力  <0>  ", "合計 <0>P !!"};
		
		/// <summary>
		/// Exclusive end row of each clear-point page. Page 0 shows rows 0 to 5, and page 1 shows
		/// rows 6 to 10, starting from the previous page's end.
		/// </summary>
		private static readonly int[] POINT_PAGE = new int[]{6, 11};

		/// <summary>
		/// Height of each clear-point row in 16-pixel lines. A row taller than one line draws its
		/// points one line lower, so POINT_POPULARITY (6 lines) pushes row 7 down by 96 pixels.
		/// </summary>
		private static readonly int[] POINT_LINES = new int[]{2, 1, 1, 1, 1, 1, 6, 1, 1, 2, 1};

		/// <summary>
		/// Indices of the settings rows. The five CONFIG_ arrays below each have seven entries in
		/// this order.
		/// </summary>
		internal static readonly int CONFIG_QUALITY = 0;
		internal static readonly int CONFIG_TIMEZONE = 1;
		internal static readonly int CONFIG_SPEED = 2;
		internal static readonly int CONFIG_BGM = 3;
		internal static readonly int CONFIG_SE = 4;
		internal static readonly int CONFIG_CURRENCY = 5;
		internal static readonly int CONFIG_ORIENTATION = 6;
		
		internal static readonly System.String[] CONFIG_NAMES = new System.String[]{"画面", "時間演出", "ｽﾋﾟｰﾄﾞ", "BGM", "効果音", "通貨単位", "画面回転"};
		
		/// <summary>
		/// Display names per value. BGM and SE have empty arrays, so _draw shows a meter and the
		/// number instead of a name.
		/// </summary>
		internal static readonly System.String[][] CONFIG_VALUE_NAMES = new System.String[][]{new System.String[]{"描画優先", "速度優先"}, new System.String[]{"有効", "無効"}, new System.String[]{"高速", "普通"}, new System.String[0], new System.String[0], new System.String[]{"円", "ドル"}, new System.String[]{"自動", "固定"}};
		
		/// <summary>
		/// Key per row passed to GetTouchValue to read the current setting.
		/// </summary>
		internal static readonly int[] CONFIG_VALUES = new int[]{393216, 786432, 458752, 524288, 589824, 655360, 720896};
		
		/// <summary>
		/// Rows whose stored value is flipped for display by (value + 1) % 2, so a stored 0 shows
		/// the second name and a stored 1 the first.
		/// </summary>
		internal static readonly bool[] CONFIG_VALUE_REVERSE = new bool[]{true, true, true, false, false, false, false};
		
		/// <summary>
		/// Number of values per row. The meter's maximum is this minus 1, so BGM and SE run from 0
		/// to 5.
		/// </summary>
		internal static readonly int[] CONFIG_VALUE_MAX = new int[]{2, 2, 2, 6, 6, 2, 2};
		
		public SubForm():base(4)
		{
			untilActiveHide_ = true;
		}
		
		public SubForm(int type):base(4)
		{
			this.type_ = type;
			select_ = 0;
			untilActiveHide_ = true;
		}
		
		public SubForm(int type, int x, int y):base(4)
		{
			this.type_ = type;
			x_ = x;
			y_ = y;
			select_ = 0;
			untilActiveHide_ = true;
		}
		
		public override System.String ToString()
		{
			return "SubForm:" + type_;
		}
		
		/// <summary>
		/// Resets position and selection, so a default selection must be set after this call, as
		/// the three-argument MakeDialog does. An empty button string becomes a single "了解" button.
		/// Otherwise each tab-separated label becomes one button.
		/// </summary>
		public void  InitDialog(System.String text, System.String buttons)
		{
			x_ = 0;
			y_ = 0;
			select_ = 0;
			this.text_ = text;
			if (StringEx.Length(buttons) == 0)
			{
				buttons = "了解";
			}
			this.selectButtons_ = StringUtil.Split(buttons, "\t");
		}
		
		public static SubForm MakeDialog(System.String text, System.String buttons)
		{
			SubForm form = new SubForm();
			form.type_ = TYPE_DIALOG;
			form.InitDialog(text, buttons);
			return form;
		}
		
		/// <summary>
		/// The empty button string gives a single-button dialog.
		/// </summary>
		public static SubForm MakeDialog(System.String text)
		{
			SubForm form = MakeDialog(text, "");
			return form;
		}
		
		public static SubForm MakeDialog(System.String text, System.String buttons, int defaultSelect)
		{
			SubForm form = MakeDialog(text, buttons);
			form.select_ = defaultSelect;
			return form;
		}
		
		/// <summary>
		/// A two-button yes/no dialog. It is drawn by the same dialog branch in _draw, but it
		/// carries its own type.
		/// </summary>
		public static SubForm MakeNoMymenu(System.String text)
		{
			SubForm form = MakeDialog(text, BUTTONSTR_HAI_IIE);
			form.type_ = TYPE_NO_MYMENU;
			return form;
		}
		
		public static SubForm MakeWait(int wait)
		{
			SubForm form = new SubForm(TYPE_WAIT);
			form.wait_ = wait;
			return form;
		}
		
		public static SubForm MakeTalkForm(int msgId, System.String arg)
		{
			return MakeTalkForm(AppData.talks_[msgId], arg);
		}
		
		/// <summary>
		/// The message is tab-separated: field 0 is the character index, field 1 the next message
		/// index, and every later field is one page. It needs at least one page field, since page 0
		/// is laid out at once. A character of -1 falls back to save_.ints[8], and if that is also
		/// -1, to character 0. For example, "-1\t5\tA\tB" uses the saved character, has next index
		/// 5 and has two pages.
		/// </summary>
		public static SubForm MakeTalkForm(System.String text, System.String arg)
		{
			AppData apdat = AppData.GetInstance();
			if (arg != null)
				text = StringUtil.Replace(text, arg);
			System.String[] texts = StringUtil.Split(text, "\t");
			int characterIndex = JInteger.ParseInt(texts[0]);
			// Two checks in sequence, so the saved value itself may also be -1.
			if (characterIndex == - 1)
			{
				characterIndex = apdat.save_.ints[8];
			}
			if (characterIndex == - 1)
			{
				characterIndex = 0;
			}
			Character chara = apdat.characters_[characterIndex];
			SubForm form = new SubForm();
			form.talkArg_ = arg;
			form.type_ = TYPE_TALK;
			form.x_ = 0;
			form.y_ = 0;
			form.select_ = 0;
			form.humanCharaIndex_ = characterIndex;
			form.nextIndex_ = JInteger.ParseInt(texts[1]);
			form.textAry_ = new System.String[texts.Length - 2];
			// Skips the two header fields, so textAry_ holds only the pages.
			JSystem.Arraycopy(texts, 2, form.textAry_, 0, texts.Length - 2);
			form.textIdx_ = 0;
			form.textLay_ = new TextLayout();
			form.textLay_.SetSize(172, 60);
			form.textLay_.SetSpeed(3000);
			form.textLay_.SetColor(Graphics.GetColorOfRGB(7, 7, 7));
			form.textLay_.SetLineSpace(4);
			form.textLay_.SetText(form.textAry_[form.textIdx_]);
			return form;
		}
		
		public static SubForm MakeTalkForm(int characterIndex, System.String text, System.String arg)
		{
			if (arg != null)
				text = StringUtil.Replace(text, arg);
			SubForm form = new SubForm();
			form.talkArg_ = arg;
			form.type_ = TYPE_TALK;
			form.x_ = 0;
			form.y_ = 0;
			form.select_ = 0;
			form.humanCharaIndex_ = characterIndex;
			// This overload has no header fields, so there is no following message (-1) and every
			// tab-separated field is a page. As in the id-based overload, only page 0 is laid out
			// now.
			form.nextIndex_ = - 1;
			form.textAry_ = StringUtil.Split(text, "\t");
			form.textIdx_ = 0;
			form.textLay_ = new TextLayout();
			form.textLay_.SetSize(172, 60);
			form.textLay_.SetSpeed(3000);
			form.textLay_.SetColor(Graphics.GetColorOfRGB(7, 7, 7));
			form.textLay_.SetLineSpace(4);
			form.textLay_.SetText(form.textAry_[form.textIdx_]);
			return form;
		}
		
		public static SubForm MakeEvent(System.String var_event, System.String arg)
		{
			// Placeholders are replaced before splitting. Each tab-separated part is one page of
			// the form "id&text", so "0&A\t3&B" gives eventIds_ {0, 3} and two pages.
			var_event = StringUtil.Replace(var_event, arg);
			System.String[] parameters = StringUtil.Split(var_event, "\t");
			SubForm form = new SubForm();
			form.eventIds_ = new int[parameters.Length];
			form.eventTexts_ = new System.String[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				System.String[] ar_var_event = StringUtil.Split(parameters[i], "&", false, false, false);
				form.eventIds_[i] = JInteger.ParseInt(ar_var_event[0]);
				form.eventTexts_[i] = ar_var_event[1];
			}
			form.type_ = TYPE_EVENT;
			form.x_ = 0;
			form.y_ = 0;
			form.select_ = 0;
			// One counter per event kind, so two pages with the same id continue the same
			// animation.
			form.eventAnim_ = new int[4];
			return form;
		}
		
		public static SubForm MakeNews(int id, System.String arg)
		{
			AppData apdat = AppData.GetInstance();
			// Takes the text from apdat.newsTexts_ by id. The rest matches the text overload
			// below.
			System.String text = StringUtil.Replace(apdat.newsTexts_[id], arg);
			SubForm form = new SubForm();
			form.type_ = TYPE_NEWS;
			form.x_ = 0;
			form.y_ = 0;
			form.select_ = 0;
			form.text_ = text;
			form.textLay_ = new TextLayout(false, true);
			form.textLay_.SetSize(146, 106);
			form.textLay_.SetColor(Graphics.GetColorOfRGB(37, 35, 54));
			form.textLay_.SetLineSpace(6);
			form.textLay_.SetText(text);
			// Flushed before GetHeight, which the page count is taken from.
			form.textLay_.Flush();
			form.page_ = 0;
			// Counts lines by treating each as 12 pixels plus the 6 of line spacing, with the 6
			// added back for the last line, then rounds up to pages of 6 lines. For example, a
			// height of 210 gives 216 / 18 = 12 lines and (12 + 5) / 6 = 2 pages, while 102 gives
			// 6 lines and 1 page.
			form.pagesNum_ = ((form.textLay_.GetHeight() + 6) / (6 + 12) + (6 - 1)) / 6;
			return form;
		}
		
		public static SubForm MakeNews(System.String text, System.String arg)
		{
			text = StringUtil.Replace(text, arg);
			SubForm form = new SubForm();
			form.type_ = TYPE_NEWS;
			form.x_ = 0;
			form.y_ = 0;
			form.select_ = 0;
			form.text_ = text;
			form.textLay_ = new TextLayout(false, true);
			form.textLay_.SetSize(146, 106);
			form.textLay_.SetColor(Graphics.GetColorOfRGB(37, 35, 54));
			form.textLay_.SetLineSpace(6);
			form.textLay_.SetText(text);
			form.textLay_.Flush();
			form.page_ = 0;
			// Same page count as the id overload.
			form.pagesNum_ = ((form.textLay_.GetHeight() + 6) / (6 + 12) + (6 - 1)) / 6;
			return form;
		}
		
		/// <summary>
		/// Tab labels of the build catalogue, indexed by BCATEGORY_.
		/// </summary>
		private static readonly System.String[] BCATEGORY_STR = new System.String[]{"環境", "工房", "観光"};
		
		/// <summary>
		/// Head of the draw chain: draws types 0 to 15 (and the menus), then hands the rest to
		/// _draw_2. A form is hidden until its first Update.
		/// </summary>
		private void _draw(Graphics g)
		{
			if (untilActiveHide_)
			{
				return;
			}
			// Menus share one drawer: variant 0 for the main menu, 2 for the sort menu and 1 for
			// every other menu type.
			if (IsMenu())
			{
				//メニュー
				DrawMenu(g, type_ == TYPE_MAIN_MENU ? 0 : (type_ == TYPE_SORT_MENU ? 2 : 1));
			}
			else if (type_ == TYPE_TALK)
			{
				//会話
				Character chara = apdat_.characters_[humanCharaIndex_];
				// Works out to 132, so the text box spans 154 to 222 and the character is drawn at
				// its lower left.
				int top = 120 - 96 / 2 + 60;
				apdat_.DrawWindow(g, 218, 96, 60, chara.name_);
				apdat_.DrawBox(g, 19, top + 22, 221, top + 90);
				apdat_.DrawHuman(g, 32, top + 82, 0, 0, 1, chara);
				textLay_.Draw(g, 45, top + 26);
				// The continue arrow appears only once the layout has shown all of its text.
				if (textLay_.IsEnd())
				{
					apdat_.resCom_.seb[8].Draw(g, 216, top + 86, apdat_.resCom_.img, -1);
				}
				surface.GameView.AddTouch(2);
			}
			else if (type_ == TYPE_DIALOG || type_ == TYPE_NO_MYMENU || type_ == TYPE_SAVE)
			{
				//ダイアログ
				int lines = StringUtil.Split(text_, "\n").Length;
				if (type_ == TYPE_SAVE)
				{
					lines = 3;
				}
				int h = lines * 16 + 12;
				if (type_ != TYPE_SAVE)
				{
					h += 24;
				}
				int top = 120 - h / 2;
				apdat_.DrawBox(g, 16, top, 224, top + h);
				TextLayout.Draw(g, text_, 24, top + 8, 192, lines * 16 - 4, Graphics.GetColorOfRGB(30, 30, 30), 4, 2);
				if (type_ == TYPE_SAVE)
				{
					if (saveState_ == 2)
					{
						apdat_.resCom_.seb[8].Draw(g, 224 - 5, top + h - 5, apdat_.resCom_.img, -1);
						surface.GameView.AddTouch(2);
					}
				}
				else
				{
					int y = top + h - 20;
					for (int i = 0; i < selectButtons_.Length; i++)
					{
						// Centres n buttons evenly across 200 pixels starting at x = 20. One
						// button sits at 120, and two sit at 70 and 170. The touch id carries the
						// button index i.
						int x = 20 + 200 * (2 * i + 1) / (2 * selectButtons_.Length);
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
						int[] command = DrawCommand(g, selectButtons_[i], x, y, 2, select_ == i, 6, select_ == i);
						surface.GameView.AddTouch(g, 2, command[0], command[1], command[2], command[3], 0x20000 | i);
					}
				}
			}
			else if (type_ == TYPE_EVENT)
			{
				//イベント
				if (!apdat_.IsTopForm(this))
				{
					// Returning here also skips the frame_ and eventAnim_ increments, so the text
					// reveal and animation pause while another form covers this one.
					return;
				}
				int id = eventIds_[page_];
				ResourceManager res = resEvents_[id];
				int wy = 56;
				apdat_.DrawWindow(g, 200, 170, 0, "イベント");
				apdat_.DrawBox(g, 26, 113, 212, 199);
				// Post-increment: this frame uses the old count, and each sprite takes it modulo
				// its own frame count.
				int anim = eventAnim_[id]++;
				if (id == EVENT_SHIP)
				{
					int ax = 30;
					int ay = wy + 2;
					int aw = 178;
					int ah = 79;
					res.seb[RESSHIP_SEB_BG].DrawFrame(g, 29, ay, res.img, anim % res.seb[RESSHIP_SEB_BG].GetMaxFrame(), -1);
					// The ship characters are clipped to the 178x79 scene. They share one frame
					// index, so all three animate in step. The ship and port are drawn after them
					// and so overlap them.
					g.SetClip(ax, ay, aw, ah);
					int idx = anim % res.seb[RESSHIP_SEB_SHIP_CHARA0].GetMaxFrame();
					res.DrawSeb(g, ax + aw / 2 - 67, ay + ah - 24, RESSHIP_SEB_SHIP_CHARA0, idx);
					res.DrawSeb(g, ax + aw / 2 + 9, ay + ah - 13, RESSHIP_SEB_SHIP_CHARA1, idx);
					res.DrawSeb(g, ax + aw / 2 + 25, ay + ah - 13, RESSHIP_SEB_SHIP_CHARA2, idx);
					res.DrawSeb(g, ax + aw / 2, ay + ah, RESSHIP_SEB_SHIP);
					res.DrawSeb(g, ax, ay + ah, RESSHIP_SEB_PORT);
					g.ClearClip();
				}
				else
				{
					res.seb[RESHAPPY_SEB_BG].DrawFrame(g, 29, wy + 2, res.img, 0, -1);
					if (id == EVENT_SPECIAL)
					{
						res.seb[RESSPECIAL_SEB_MINIHAPPY].DrawFrame(g, 29, wy + 2, res.img, anim % res.seb[RESSPECIAL_SEB_MINIHAPPY].GetMaxFrame(), -1);
						res.DrawSeb(g, 120, wy + 40, RESSPECIAL_SEB_BOX);
					}
					else
					{
						res.DrawSeb(g, 120, wy + 2 + 79, RESHAPPY_SEB_CHARA, anim % res.seb[RESHAPPY_SEB_CHARA].GetMaxFrame());
					}
				}
				frame_++;
				// The text is revealed by a clip that grows 3 pixels per frame (capped at 255).
				// The 44-pixel text area is fully shown by frame 15, and the arrow and touch
				// appear from frame 17.
				g.SetClip(28, wy + 90, 182, AppData.ClampMax(frame_ * 3, 255));
				TextLayout.Draw(g, eventTexts_[page_], 28, wy + 90, 182, 44, Graphics.GetColorOfRGB(30, 30, 30), 4, 14);
				g.ClearClip();
				if (frame_ >= 17)
				{
					apdat_.resCom_.seb[8].Draw(g, 203, wy + 145, apdat_.resCom_.img, -1);
					surface.GameView.AddTouch(2);
				}
			}
			else if (type_ == TYPE_CONFIG)
			{
				//設定変更
				int[] wnd = DrawWindow(g, 218, 232, MENU_STR[MENU_CONFIG], 8, 8, 21, WNDFLAG_BOX);
				int x = wnd[WNDRET_BOX_LEFT] + 10;
				int right = wnd[WNDRET_BOX_RIGHT] - 10;
				int vx = right - 40;
				int y = wnd[WNDRET_BOX_TOP] + 7;
				for (int i = 0; i < CONFIG_NAMES.Length; i++)
				{
					// Update skips the currency row outside ja-JP and en-US, so it is not shown.
					if (i == CONFIG_CURRENCY && Language.GetLanguageCode() != "ja-JP" && Language.GetLanguageCode() != "en-US")
					{
						continue;
					}
					// Reads the stored value with the row's key, then maps it to a display index
					// for the name table or the meter.
					int value = GetTouchValue(CONFIG_VALUES[i], 0);
					if (CONFIG_VALUE_REVERSE[i])
					{
						value = (value + 1) % 2;
					}
					if (i == CONFIG_ORIENTATION)
					{
						// For orientation, only -1 maps to the first name, and any other value to
						// the second.
						value = value == -1 ? 0 : 1;
					}
					// While sysSave_.ints[11] is 0, the speed row is greyed out and gets no
					// arrows.
					bool locked = i == CONFIG_SPEED && apdat_.sysSave_.ints[11] == 0;
					if (select_ == i)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect(x - 1, y - 1, right - x + 2, 14);
						apdat_.resCom_.seb[1].Draw(g, x - 10, y + 6, apdat_.resCom_.img, -1);
					}
					// Every visible row is touchable, and the touch id carries the row index i.
					surface.GameView.AddTouch(g, 3, x - 1, y - 1, right - x + 2, 14, 0x20000 | i);
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(CONFIG_NAMES[i], x, y);
					g.SetColor(locked ? Graphics.GetColorOfRGB(128, 128, 128) : Graphics.GetColorOfRGB(30, 30, 30));
					if (CONFIG_VALUE_NAMES[i].Length > 0)
					{
						g.DrawString(CONFIG_VALUE_NAMES[i][value], vx, y, 2);
					}
					else
					{
						// The meter's value and maximum both use CONFIG_VALUE_MAX - 1, and the
						// number is drawn beside it.
						DrawMeter(g, vx - 20, y + 2, value, CONFIG_VALUE_MAX[i] - 1, CONFIG_VALUE_MAX[i] - 1);
						g.DrawString("" + value, vx + 12, y, 2);
					}
					// The arrows click LEFT and RIGHT, which Update turns into the value change.
					if (select_ == i && !locked && apdat_.IsTopForm(this))
					{
						surface.GameView.AddTouch(g, 1, vx - 36, y + 6, apdat_.resCom_.seb[9], 3, 16);
						surface.GameView.AddTouch(g, 1, vx + 33, y + 6, apdat_.resCom_.seb[9], 1, 18);
					}
					y += 26;
				}
			}
			else if (type_ == TYPE_MANUAL)
			{
				//遊び方
				int[] wnd = DrawWindow(g, 218, 186, MENU_STR[MENU_TUTORIAL], 8, 8, 21, WNDFLAG_BOX, page_, apdat_.manualTexts_.Length);
				textLay_.Draw(g, wnd[WNDRET_BOX_LEFT] + 8, wnd[WNDRET_BOX_TOP] + 7);
			}
			else if (type_ == TYPE_NEWS)
			{
				//ニュース
				int[] wnd = DrawWindow(g, 178, 168, "ニュース", 8, 8, 24, WNDFLAG_BOX, page_, pagesNum_);
				// Each page scrolls the layout by NEWS_LINES lines of 18 pixels, as MakeNews counts
				// them.
				textLay_.Draw(g, wnd[WNDRET_BOX_LEFT] + 8, wnd[WNDRET_BOX_TOP] + 7, NEWS_LINES * (6 + 12) * page_);
				apdat_.resCom_.seb[8].Draw(g, wnd[WNDRET_BOX_RIGHT] - 5, wnd[WNDRET_BOTTOM] - 5, apdat_.resCom_.img, -1);
				surface.GameView.AddTouch(2);
			}
			else if (type_ == TYPE_CLEARPOINT)
			{
				//クリアポイント
				int page = AppData.ClampMax(page_, POINT_PAGE.Length - 1);
				int[] wnd = DrawWindow(g, 218, 228, LT("クリアポイント") + " " + (page + 1) + "/" + POINT_PAGE.Length, 8, 8, 21, WNDFLAG_BOX);
				int x = wnd[WNDRET_BOX_LEFT] + 10;
				int right = wnd[WNDRET_BOX_RIGHT] - 10;
				int y = wnd[WNDRET_BOX_TOP] + 5;
				// Rows appear one by one: select_ is the row still counting up.
				for (int i = page == 0 ? 0 : POINT_PAGE[page - 1]; i < POINT_PAGE[page] && i <= select_; i++)
				{
					// Rows taller than one line draw their points one line below the label.
					int py = y + (POINT_LINES[i] > 1 ? 16 : 0);
					if (i == POINT_TOTAL1 || i == POINT_TOTAL2)
					{
						g.SetColor(Graphics.GetColorOfRGB(133, 207, 242));
						g.DrawLine(wnd[WNDRET_BOX_LEFT] + 2, y - 3, wnd[WNDRET_BOX_RIGHT] - 3, y - 3, 1);
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(edItems_[i], right, y, 4);
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(edItems_[i], x, y);
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(UNI("P", edEffectPoints_[i]), right, py, 4);
					}
					y += POINT_LINES[i] * 16;
				}
				// The arrow appears only after select_ has passed the last row of this page.
				if (select_ >= POINT_PAGE[page])
				{
					apdat_.resCom_.seb[8].Draw(g, wnd[WNDRET_BOX_RIGHT] - 5, wnd[WNDRET_BOTTOM] - 5, apdat_.resCom_.img, -1);
				}
				surface.GameView.AddTouch(2);
			}
			else if (type_ == TYPE_BUILD)
			{
				//建築
				// The catalogue grows in over three frames; Update waits for frame_ 3.
				if (frame_ < 3)
				{
					frame_++;
				}
				int[] wnd = DrawWindow(g, 218, 202, MENU_STR[MENU_BUILD], 8, 24, 21, WNDFLAG_BOX);
				int y = GetBoxHeaderY(wnd[WNDRET_BOX_TOP]);
				// The three tabs share the box width minus 20 pixels of margin.
				int tabW = (wnd[WNDRET_BOX_WIDTH] - 20) / BCATEGORY_END;
				for (int c = 0; c < BCATEGORY_END; c++)
				{
					int tx = wnd[WNDRET_BOX_LEFT] + 10 + tabW * c;
					if (c == buildCategory_)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect(tx, y - 1, tabW - 2, 14);
					}
					// Tab touches use their own tag, so tab index c is not confused with catalogue
					// cell indices.
					surface.GameView.AddTouch(g, 3, tx, y - 1, tabW - 2, 14, 327680 | c);
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(BCATEGORY_STR[c], tx + tabW / 2 - 1, y, 2);
				}
				// Category arrows on the title bar, answered by OnTouchEvent (id 18).
				if (apdat_.IsTopForm(this))
				{
					surface.GameView.AddTouch(g, 18, 120 - 80 - 6, 7 + (240 - 202) / 2, apdat_.resCom_.seb[9], 3, 16);
					surface.GameView.AddTouch(g, 18, 120 + 80 + 3, 7 + (240 - 202) / 2, apdat_.resCom_.seb[9], 1, 18);
				}
				int[][] list = buildList_[buildCategory_];
				// The grid has 2 columns and 3 rows. scrollValue_ counts rows, so with
				// scrollValue_ = 1 the cells show items 2 to 7. Cells past the list end are still
				// highlighted and touchable but left empty.
				int cw = (wnd[WNDRET_BOX_WIDTH] - 12) / 2;
				int ch = (wnd[WNDRET_BOX_HEIGHT] - 8) / 3;
				for (int r = 0; r < 3; r++)
				{
					for (int c = 0; c < 2; c++)
					{
						int i = (scrollValue_ + r) * 2 + c;
						int cx = wnd[WNDRET_BOX_LEFT] + 4 + c * (cw + 4);
						int cy = wnd[WNDRET_BOX_TOP] + 4 + r * ch;
						if (i == select_)
						{
							g.SetColor(AppData.COLOR_SELECT_BG);
							g.FillRect(cx, cy, cw, ch - 2);
						}
						surface.GameView.AddTouch(g, 3, cx, cy, cw, ch - 2, 0x20000 | i);
						if (i < list.Length)
						{
							int[] data = list[i];
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							if (data[0] == -1)
							{
								g.DrawString("撤去", cx + cw / 2, cy + 14, 2);
							}
							else if (data[0] == -2)
							{
								g.DrawString("取り替え", cx + cw / 2, cy + 14, 2);
							}
							else
							{
								ChipModel model = apdat_.chipModels_[data[1]];
								g.SetClip(cx, cy, cw, ch - 2);
								// The model is clipped to its cell, and a negative model frame is
								// drawn as frame 0.
								apdat_.DrawChipModel(g, model, cx + 24, cy + ch - 12, false, AppData.ClampMin(model.frame_, 0), true);
								g.ClearClip();
								if (model.new_)
								{
									apdat_.resCom_.DrawSeb(g, cx + 2, cy + 2, 108);
								}
								g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
								g.DrawString(LF("10,,+1"), model.name_, cx + cw - 2, cy + 2, 4);
								// A price above the funds in save_.lngs[0] is drawn in red. A
								// price of 0 never is.
								if (model.price_ > 0 && model.price_ > apdat_.save_.lngs[0])
								{
									g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
								}
								g.DrawString(LF("10,,+1"), YEN(model.price_), cx + cw - 2, cy + 16, 4);
								// Models passing this check also show how many are owned, read
								// from haveChipModels_ by model id.
								if (model.Check(TYPE_LODGING_GROUP_LIST))
								{
									g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
									g.DrawString(LF("10,,+1"), LT("<0>個", apdat_.haveChipModels_[model.id_]), cx + cw - 2, cy + 30, 4);
								}
							}
						}
						if (i == select_ && apdat_.IsTopForm(this))
						{
							apdat_.resCom_.seb[1].Draw(g, cx - 1, cy + ch / 2, apdat_.resCom_.img, -1);
						}
					}
				}
				// The footer shows the current funds under the grid.
				y = GetBoxFooterY(wnd[WNDRET_BOX_BOTTOM]);
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString("資金", wnd[WNDRET_BOX_LEFT] + 10, y);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(YEN(apdat_.save_.lngs[0]), wnd[WNDRET_BOX_RIGHT] - 10, y, 4);
			}
			else
			{
				_draw_2(g);
			}
		}
	}
}
