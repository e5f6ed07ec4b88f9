/*
 * Sets up and renders the main game screen. Its fields hold the screen's state: the current mode,
 * the camera, building, catching and guide-room progress, and touch and pinch input. Init reads
 * starting values from the save data and prepares the map views and sea pattern through
 * InitOffscreen. It then creates the offscreen, which is given three callbacks: RenderGameScreen,
 * StaticRender and GameScreenLayout. ResetOffscreen raises the resetOffscreen_ flag, and only a
 * StaticRender pass that finishes clears it again. StaticRender briefly changes the static VIEW_W
 * and VIEW_H and puts them back before it returns.
 */
using bririlin.unity.graphics;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace form
{
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// Screen mode codes, held in state_. Init starts in mode 0, STATE_MAIN.
		/// </summary>
		public const int STATE_MAIN = 0;

		public const int STATE_BUILD = 1;

		public const int STATE_BUILD_ROAD = 2;

		public const int STATE_DESTRUCT = 3;

		public const int STATE_REPLACE = 4;

		public const int STATE_CATCH = 5;

		public const int STATE_DECK = 6;

		public const int STATE_GUIDE_ROOM = 7;

		public const int STATE_BUILD_STAIRWAY = 8;

		public const int STATE_MAP = 9;

		public const int BOTTOM_INFO_BAR = 22;

		public const int VIEW_X = 0;

		/// <summary>
		/// The 24 here matches the literal 24 in StaticRender, which removes it from the view
		/// height and adds it to the vertical draw origin.
		/// </summary>
		public const int VIEW_Y = 24;

		private const int CURSOR_HIDE_WAIT = 40;

		public const int SCR_EVENT = 0;

		public const int SCR_WAIT = 1;

		public const int SCR_SCENE = 2;

		public const int SCR_SPECIAL = 3;

		/// <summary>
		/// Ten pairs of numbers, as many as there are STATE_ constants. The new int[2] entry is a
		/// pair of zeros.
		/// </summary>
		private static readonly int[][] softLabels_ = new int[][]
		{
			new int[]
			{
				19,
				8
			},
			new int[]
			{
				19,
				3
			},
			new int[]
			{
				0,
				3
			},
			new int[]
			{
				19,
				3
			},
			new int[]
			{
				19,
				3
			},
			new int[2],
			new int[]
			{
				3,
				3
			},
			new int[]
			{
				19,
				0
			},
			new int[]
			{
				0,
				3
			},
			new int[]
			{
				0,
				3
			}
		};

		public const int PINCH_SACLE_PADDING = 40;

		private const int MINI_SIZE_W = 11;

		private const int MINI_SIZE_H = 6;

		private const int MINI_STEP_X = 6;

		private const int MINI_STEP_Y = 3;

		private const int MINI_MAP_X = 2;

		private const int MINI_MAP_Y = 2;

		private const int MINI_MAP_LX = 1;

		private const int MINI_MAP_LY = 2;

		private const int GUIDEROOM_INVITE = 0;

		private const int GUIDEROOM_JUDGE = 1;

		public const int DLGID_TESTLIMIT = 100;

		private const int BUILDINFO_OK = 0;

		private const int BUILDINFO_NG = 1;

		private const int BUILDINFO_YET = 2;

		private const int BUILDINFO_NG_UPPER_RACK_SPACE = 3;

		private const int BUILDINFO_NG_PICTURE = 4;

		private const int BUILDINFO_NG_OUTDOOR = 5;

		private const int BUILDINFO_NG_ROOF = 6;

		private const int BUILDINFO_EXIST = 7;

		private const int BUILDINFO_WALL = 8;

		private const int BUILDINFO_EQUAL_PLACE = 9;

		/// <summary>
		/// These are static and shared by every instance. StaticRender overwrites them while it
		/// draws and restores them in its finally block.
		/// </summary>
		public static int VIEW_W = 240;

		public static int VIEW_H = 216;

		private main.AppData apdat_;

		private Canvas canvas_;

		private FormManager formMan_;

		public int state_;

		private int buildNo_;

		private int[][] buildPerDeck_;

		private bool[][] buildPermissions_;

		private int[][] buildPerInfo_;

		private int constructBlinkWait_;

		private bool[][] buildAreaPermissions_;

		public int buildEffectX_;

		public int buildEffectY_;

		public int buildEffectWait_;

		private int buildTouchFrame_;

		private SubForm dialog_;

		private SubForm menu_;

		private int frame_;

		public int camX_;

		public int camY_;

		/// <summary>
		/// ResetOffscreen sets qCamX_ and qCamY_ to int.MaxValue.
		/// </summary>
		private int qCamX_;

		private int qCamY_;

		private int qViewH_;

		public int beforeDeckState_;

		public int loopCounter_;

		private int destructRoadModel_;

		private int buildRoadStartDeck_;

		private int buildRoadStartX_;

		private int buildRoadStartY_;

		private int replaceFromDeck_;

		private int replaceFromX_;

		private int replaceFromY_;

		private int cursorPressCnt_;

		private int cursorHideWait_;

		public game.Human focus_;

		public bool trackingFocus_;

		private int focusWait_;

		public game.Human catchHuman_;

		public game.MapChip catchMapChip_;

		private int catchFrame_;

		private int catchStartCursorX_;

		private int catchStartCursorY_;

		public java.util.Vector script_;

		public bool sceneMode_;

		public bool stop_;

		private static readonly string[] GUIDE_ROOM_TEXT = new string[]
		{
			"部屋を選んでください",
			"審査員が泊まる部屋を選びましょう"
		};

		private int errFunc_;

		private int errLine_;

		public int seasonFrame_;

		public data.InvestData inviteInvest_;

		public game.Human guideHuman_;

		public int result_;

		public int excursionResultFikidashiFrame_;

		public int stairwayBuildX_;

		public int stairwayBuildY_;

		public int stairwayBuildInfo_;

		public int stairwayBuildModel_;

		public int deckBaloonTime_;

		private bool offPortAnchor_;

		private bool offStartPort_;

		private int offPort_;

		private string offText_;

		private long drawTime_;

		private long updateTime_;

		public int scale_;

		public int pinchScaleValue_;

		private Offscreen offGameScreen_;

		/// <summary>
		/// Set by ResetOffscreen and cleared only at the end of a StaticRender pass that does not
		/// throw. If drawing throws, the finally block runs but the clearing line does not, so the
		/// flag stays true.
		/// </summary>
		private bool resetOffscreen_;

		public bool buildTrackX_;

		public bool buildTrachY_;

		public bool isBuildTrack_;

		public int buildDownX_;

		public int buildDownY_;

		public bool buildLock_;

		public int touchBuildDragFrame_;

		public bool touchSkip_;

		public bool autoSave_;

		private int mapModeOffsstX_;

		private int mapModeOffsstY_;

		private int mapModeDeck_;

		private int mapModeCursorX_;

		private int mapModeCursorY_;

		private int guideRoomType_;

		private string guideRoomText_;

		private int guideRoomWait_;

		private int drawMapChipCount_;

		internal bool touchDragCamera_;

		internal bool touchBuildDrag_;

		/// <summary>
		/// The index list uses vertices 0 to 5 to form four triangles, and the color array has six
		/// entries, so the 18 floats give three values per vertex.
		/// </summary>
		private float[] shipShadowVertices_ = new float[18];

		private int[] shipShadowColors_ = new int[6];

		private int[] shipShadowIndicies_ = new int[]
		{
			0,
			1,
			3,
			1,
			4,
			3,
			1,
			2,
			4,
			2,
			5,
			4
		};

		/// <summary>
		/// A fixed buffer of 1024 chip references that is reused from call to call.
		/// </summary>
		private game.MapChip[] drawMapChips_ = new game.MapChip[1024];

		internal bool debug_ = true;

		private bool show_ = true;

		/// <summary>
		/// Scratch arrays allocated once so their methods can reuse them instead of allocating on
		/// each call.
		/// </summary>
		private int[] getBuildRoadRect_tmp = new int[4];

		internal Vector3D touchCameraSpeed_ = new Vector3D();

		internal Vector3D touchCameraDecimal_ = new Vector3D();

		internal FastVector touchCameraPoint_ = new FastVector();

		private int[] getScaleRange_tmp = new int[2];

		private int[] getBuildRoadLastLocation_result = new int[3];

		public GameForm() : base(2)
		{
			// Singleton handles used by Init, InitOffscreen and StaticRender.
			this.apdat_ = main.AppData.GetInstance();
			this.canvas_ = Canvas.GetInstance();
			this.formMan_ = FormManager.GetInstance();
			SubForm subForm = new SubForm();
			SubForm subForm2 = new SubForm();
			RankForm rankForm = new RankForm();
			game.DelayEvent delayEvent = new game.DelayEvent();
			game.Human human = new game.Human(null);
			game.Map map = new game.Map(0);
			game.MapChip mapChip = new game.MapChip(null);
			panel.MainPanel mainPanel = new panel.MainPanel();
			game.Deck deck = new game.Deck(null, 0, 0, 0);
			game.Building building = new game.Building(null);
		}

		public override string ToString()
		{
			// Joins the mode with errFunc_ and errLine_. StaticRender sets errLine_ to 6, so the
			// string shows how far drawing got.
			return "GameForm:" + this.state_ + "," + this.errFunc_ + "," + this.errLine_;
		}

		public override bool Init()
		{
			// The base form is set up first, before this form's own state is reset.
			base.Init();
			this.canvas_.DecideKeyState();
			bool hardMode = this.apdat_.save_.ints[10] == 1;
			// Zoom is stored in percent, so 100 means unscaled.
			this.scale_ = 100;
			this.pinchScaleValue_ = 120;
			// Map views and the sea pattern are made ready here, before the offscreen that draws
			// them is created at the end of Init.
			this.InitOffscreen();
			this.menu_ = new SubForm(2, 5, 25);
			this.SetCursor(this.apdat_.save_.ints[4], this.apdat_.save_.ints[5]);
			this.ChangeState(0);
			this.script_ = new java.util.Vector();
			// int.MaxValue is used as the starting value of the season counter.
			this.seasonFrame_ = 2147483647;
			this.beforeDeckState_ = -1;
			// A stored 0 is replaced by 1, so this slot leaves Init non-zero.
			if (this.apdat_.save_.ints[18] == 0)
			{
				this.apdat_.save_.ints[18] = 1;
			}
			this.deckBaloonTime_ = -1;
			// InitOffscreen has already created the pattern if it was missing. This redraws
			// whichever pattern is now present.
			if (this.apdat_.imgSeaPattern_ != null)
			{
				this.apdat_.RedrawSeaImagePattern();
			}
			this.app_.SetOrientation(this.apdat_.sysSave_.ints[12]);
			// Re-applies the stored touch setting, reading it with a default of 0.
			this.SetTouchValue(393216, this.GetTouchValue(393216, 0));
			// StaticRender and RenderGameScreen do the drawing, and GameScreenLayout gives the
			// size and format of the target.
			this.offGameScreen_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(this.RenderGameScreen), new Offscreen.RenderMethod(this.StaticRender), new Offscreen.GetLayoutMethod(this.GameScreenLayout), 0);
			return true;
		}

		public void ResetOffscreen()
		{
			this.qCamX_ = (this.qCamY_ = 2147483647);
			this.offPort_ = -1;
			this.resetOffscreen_ = true;
		}

		public void InitOffscreen()
		{
			this.ResetOffscreen();
			for (int mi = 0; mi < this.apdat_.maps_.Length; mi++)
			{
				game.Map map = this.apdat_.maps_[mi];
				if (map != null && map.invalidViewInfo_)
				{
					map.UpdateViewMapChip();
					map.CreateBspList();
				}
			}
			if (this.apdat_.imgSeaPattern_ == null)
			{
				this.apdat_.CreateSeaImagePattern();
			}
		}

		public void GameScreenLayout(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
		{
			// The target is 100/60 of the game size plus one pixel. For example, a width of 240
			// gives 24000 / 60 + 1 = 401, and a height of 216 gives 361.
			width = this.view_.GetGameWidth() * 100 / 60 + 1;
			height = this.view_.GetGameHeight() * 100 / 60 + 1;
			format = Image.Format.ARGB32;
			filterMode = Image.Filter.Point;
			float ratio = this.view_.GetScaleRatio() * (float)this.scale_ / 100f;
			if ((int)ratio % 100 == 0)
			{
				filterMode = Image.Filter.Point;
			}
		}

		public bool StaticRender(Graphics g, Offscreen offscreen)
		{
			bool isnight = this.apdat_.CheckNightTime();
			bool hardFlag = this.apdat_.save_.ints[10] == 1;
			this.apdat_.ClearZSortObjects();
			GameForm.VIEW_W = this.view_.GetGameWidth();
			GameForm.VIEW_H = this.view_.GetGameHeight() - 24;
			// The scale may go up to 40 above GetScaleMax, the same amount as PINCH_SACLE_PADDING.
			// For example, with a maximum of 200 a scale of 250 is cut back to 240 before drawing.
			int clampedScale = main.AppData.Clamp(this.scale_, this.GetScaleMin(), this.GetScaleMax() + 40);
			if (clampedScale != this.scale_)
			{
				this.SetScale(clampedScale);
			}
			// These two locals keep the values set just above, the view size less the 24-pixel
			// bar. The finally block writes them back, so callers see those values after this
			// method returns.
			int vw = GameForm.VIEW_W;
			int vh = GameForm.VIEW_H;
			bool result;
			try
			{
				GameForm.VIEW_W = this.GetGameWidth();
				GameForm.VIEW_H = this.GetGameHeight();
				bool notScene = !this.sceneMode_;
				int viewH = GameForm.VIEW_H;
				this.errLine_ = 6;
				int oj = 0 - this.camX_;
				int oi = 24 - this.camY_;
				// Each map that is present draws into the mesh manager that has its own index. The
				// z-sort list is cleared for each map, so objects from one map are never drawn
				// with another's.
				for (int i = 0; i < this.apdat_.maps_.Length; i++)
				{
					game.Map map = this.apdat_.maps_[i];
					if (map != null)
					{
						g.SetCurrentMeshManager(i);
						this.apdat_.ClearZSortObjects();
						this.MakeZObjects(map, null);
						this.apdat_.DrawZSortObjects(g, 1, -1);
					}
				}
				result = true;
			}
			finally
			{
				GameForm.VIEW_W = vw;
				GameForm.VIEW_H = vh;
			}
			this.resetOffscreen_ = false;
			return result;
		}
	}
}
