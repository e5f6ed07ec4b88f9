/*
 * Runs the title screen: Init loads title sprites, applies saved sound volumes, rebuilds the
 * character list and queues a shuffled set of walkers; Update advances the animation counters and
 * reads keys; Draw paints the layered scene and then either the menu or the save-slot window.
 * state_ picks between the menu (0) and the slot chooser (1). Dialogs are pushed and kept in
 * dialog_, and a later Update reads their result_ and clears the field. Starting or continuing a
 * game ends in ChangeCurrentForm with apdat_.frmGame_, and Finish disposes resTitle_.
 */
using System;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.graph;
using bririlin.unity.io;
using bririlin.unity.surface;
using bririlin.common.cfg;
using bririlin.unity.form;
using panel;
using main;
using data;
using java.lang;
using java.util;

namespace form
//====================================================================
// form.TitleForm
//====================================================================
{
	public class TitleForm : MyFormBase
	{
		#region Constants

		/// <summary>
		/// Indices into resTitle_.seb used by Draw; the wave entry is drawn with frames 0 to 3 as
		/// separate layers at different depths.
		/// </summary>
		private const int RESTITLE_SEB_BG = 0;
		private const int RESTITLE_SEB_TITLE = 1;
		private const int RESTITLE_SEB_CURSOR = 2;
		private const int RESTITLE_SEB_MENU = 3;
		private const int RESTITLE_SEB_SHIP = 4;
		private const int RESTITLE_SEB_ISLAND = 5;
		private const int RESTITLE_SEB_TARAP = 6;
		private const int RESTITLE_SEB_SHIPWAVE = 7;
		private const int RESTITLE_SEB_WAVE = 8;
		private const int RESTITLE_SEB_WHALE = 9;
		private const int RESTITLE_SEB_DOLPHIN = 10;

		/// <summary>
		/// Values of state_; each value is also a row index into softLabels_, so a new state needs
		/// a matching row there.
		/// </summary>
		private const int STATE_MENU = 0;
		private const int STATE_SAVESLOT = 1;

		private const int MENU_START = 0;
		private const int MENU_RANKING = 1;
		private const int MENU_END = 2;

		/// <summary>
		/// Slot positions inside each int[] kept in humans_: character index, x offset, y offset
		/// and a frame counter that starts negative to delay the walker.
		/// </summary>
		private const int HUMAN_CHARA = 0;
		private const int HUMAN_X = 1;
		private const int HUMAN_Y = 2;
		private const int HUMAN_FRAME = 3;

		/// <summary>
		/// One row per state, giving the two AppData.softLabels_ indices that ChangeState sets;
		/// Update tests the same numbers with IsPushSoftLabel (10 and 2 in the menu, 3 in the slot
		/// state).
		/// </summary>
		private static readonly int[][] softLabels_ =
		{
 		new int[]{ 10, 2 }, // 0
 		new int[]{ 0, 3 }, // 1
		};


		/// <summary>
		/// Menu texts drawn by Draw; the second entry matches Update's selMenu_ == 1 branch, which
		/// opens a store page in the trial build and pushes RankForm otherwise.
		/// </summary>
		private static readonly String[] title = new String[] { "スタート", Config.TRIAL_VERSION?"正式版へ":"ハイスコア" };
		#endregion

		#region Variables

		private main.AppData apdat_ = null;
		private Canvas canvas_ = null;
		private FormManager formMan_ = null;
		private ResourceManager resTitle_ = null;


		private int state_ = 0;


		/// <summary>
		/// Menu cursor, kept in 0..1 by modulo arithmetic in Update and also written by touch
		/// through SetTouchValue.
		/// </summary>
		private int selMenu_ = 0;

		/// <summary>
		/// Last dialog pushed from this form; value1_ or type_ tells Update which dialog it was
		/// when its result_ is read back.
		/// </summary>
		SubForm dialog_;
		private int titleY_ = 0;
		private int titleFrame_ = 0;

		/// <summary>
		/// Ship x offset, starting at 400 and decreasing to 0; reaching 0 starts the docking scene
		/// (gangway parts, walkers, speech bubble).
		/// </summary>
		private int shipX_ = 0;
		/// <summary>
		/// Counted up in Draw, not Update, so the bubble lasts 39 draws after docking.
		/// </summary>
		private int fukidashiTime_ = 0;
		/// <summary>
		/// Set in Init and cleared by Draw once the ship has docked and the wake animation is about
		/// to restart.
		/// </summary>
		private Boolean shipWave_ = false;

		/// <summary>
		/// Counts Updates since docking; Draw uses the thresholds 10, 20 and 25, and walkers move
		/// only after 25.
		/// </summary>
		private int tarapFrame_ = 0;

		/// <summary>
		/// 0 selects the suspended-data entry (sysSave_.ints[8 + slot]), 1 the save-data entry
		/// (ints[6 + slot]); -1 in either means empty.
		/// </summary>
		private int selectSaveType_ = 0;
		private int selectSave_ = 0;
		private int currentSave_ = 0;

		/// <summary>
		/// 船の名前
		/// </summary>
		public String newGameName_ = null;
		public int newGameFrame1_ = 0, newGameFrame2_ = 0;

		/// <summary>
		/// Wraps to 0 instead of overflowing; it times the dancers, whale, dolphin and blinking
		/// sprites.
		/// </summary>
		internal int frame_ = 0;

		/// <summary>
		/// Set once BGM 1 has taken over from the intro track, so the switch happens only once.
		/// </summary>
		private Boolean playLoopBgm_ = false;

		/// <summary>
		/// Entries are int[4] as described by the HUMAN_ constants; Update removes them once they
		/// walk off.
		/// </summary>
		public Vector humans_ = new Vector();
		#endregion

		#region Constructor
		public TitleForm()
			: base(1)
		{

		}

		#endregion

		#region Methods

		public override String ToString()
		{
			return "TitleForm:" + state_;
		}

		//------------------------------------------------------------------

		public override Boolean Init()
		{
			base.Init();
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();

			// Title sprite data is read from the record store; Draw depends on its seb layout
			// matching the RESTITLE_SEB_ indices.
			canvas_.SetBackground(Graphics.GetColorOfRGB(255, 255, 255));

			canvas_.DecideKeyState();
			resTitle_ = new ResourceManager(null, null, null, null, null, null, null);
			resTitle_.Load(RecordStore.ReadRecord(1, 2), 3);

			// Default ship name offered by the name panel in NewGame; it is replaced by the name
			// the player enters.
			newGameName_ = LT("ゆうらん丸") + (char)0x08;

			// Sets the menu soft labels before any Update runs.
			ChangeState(0);
			titleY_ = -120;

			shipX_ = 400;
			shipWave_ = true;

			// The slot screen opens on the save-data row; Update moves the cursor off the
			// suspended row whenever that entry is empty.
			selectSaveType_ = 1;
			selMenu_ = 0;
			selectSave_ = apdat_.sysSave_.ints[10];

			currentSave_ = apdat_.sysSave_.ints[10];

			SoundPlayer snd = SoundPlayer.GetInstance();
			// Each stored volume step is scaled by 51, so step 5 gives 255, and step 0 also mutes
			// that channel.
			snd.SetVolume(0, apdat_.sysSave_.ints[3] * 51);
			snd.SetMute(0, apdat_.sysSave_.ints[3] == 0);
			snd.SetVolume(1, apdat_.sysSave_.ints[4] * 51);
			snd.SetMute(1, apdat_.sysSave_.ints[4] == 0);

			playLoopBgm_ = false;
			// Intro track; Update switches to BGM 1 when sound 0 reports state 3.
			apdat_.PlayBgm(0);
			titleFrame_ = 0;

			//キャラクターデータ初期化
			apdat_.characters_ = new Character[apdat_.characterSource_.Length];
			for (int i = 0; i < apdat_.characterSource_.Length; i++)
			{
				apdat_.characters_[i] = new Character(i, apdat_.characterSource_[i]);
			}
			apdat_.characters_ = (Character[])apdat_.AdjustDataList(apdat_.characters_, 1);


			// Collects indices with a positive bins[0] value whose character passes Check(1) and
			// fails Check(16); it assumes characters_ has an entry for every index of bins[0].
			Vector buf = new Vector();
			for (int i = 0; i < apdat_.sysSave_.bins[0].Length; i++)
			{
				if (apdat_.sysSave_.bins[0][i] <= 0) continue;

				//データチェックで落とす
				var c = apdat_.characters_[i];
				if (c.Check(1) && !c.Check(16))
					buf.AddElement(new JInteger(i));
			}
			humans_ = new Vector();
			// Entries are drawn at random from buf, and the i-th one drawn gets a start counter of
			// -i * 40, so walkers set off 40 frames apart.
			for (int i = 0; i < buf.Size(); i++)
			{
				var n1 = AppData.Random(buf.Size());
				var n = ((JInteger)buf.ElementAt(n1)).IntValue();
				humans_.AddElement(new int[] { n, 0, 0, -i * 40 });
				buf.RemoveElementAt(n1);
			}

            var app = IApplication.GetCurrentApp();
            // Linear filtering is switched off only when both screen sides exceed 480 pixels.
            canvas_.SetLinearFilterEnable(!(app.GetWidth() > 480 && app.GetHeight() > 480));
            #region AD for sidemenu
            if (Config.TRIAL_VERSION && GameDefines.ADMOB_ENABLE)
            {
                var or = app_.GetOrientation();
                // In landscape a quarter turn is added before storing, e.g. orientation 3 becomes
                // (3 + 1) % 4 = 0.
                if (app_.GetWidth() > app_.GetHeight())
                    or = (or + 1) % 4;//横向きは90度回転値を足しこむ
                apdat_.sysSave_.ints[12] = or;
            }
            #endregion
            return true;
		}



		//------------------------------------------------------------------

		public override Boolean Update()
		{
			base.Update();

			if (!playLoopBgm_ && apdat_.resSound_.sound[0].GetState() == 3)
			{
				apdat_.PlayBgm(1);
				playLoopBgm_ = true;
			}

			// Clamped one below int.MaxValue so the + 1 cannot overflow; Draw's timings (easing,
			// the 180-frame threshold) rely on it only growing.
			titleFrame_ = AppData.ClampMax(titleFrame_ + 1, int.MaxValue - 1);

			// At int.MaxValue - 1 the sum becomes int.MaxValue and the modulo yields 0, so the
			// counter restarts without overflow.
			frame_ = (frame_ + 1) % int.MaxValue;

			if (titleY_ < 75)
			{
				// Moves a fifth of the remaining distance each frame: -120 to -81 to -50 and so
				// on; integer division stops once fewer than 5 remain, e.g. 71 stays at 71.
				titleY_ += (75 - titleY_) / 5;
			}

			// Ship speed is 2 px per Update at 40 and above, 1 px below 40, and alternates 0 and 1
			// by frame parity below 10, so it slows before docking; ClampMin stops it at 0.
			int sp = 0;
			if (shipX_ < 10)
			{
				sp = titleFrame_ % 2;
			}
			else if (shipX_ < 40)
			{
				sp = 1;
			}
			else
			{
				sp = 2;
			}
			shipX_ = AppData.ClampMin(shipX_ - sp, 0);
			if (shipX_ == 0)
			{
				if (tarapFrame_ > 25)
				{
					// Walks backward so RemoveElementAt does not skip the next entry. Counters
					// below 0 wait, counters 50 to 69 pause in place (Draw shows other animations
					// then), and otherwise the walker moves left 1 px.
					for (int i = humans_.Size() - 1; i >= 0; i--)
					{
						int[] h = (int[])humans_.ElementAt(i);
						h[3]++;

						if (h[3] < 0) continue;
						if (50 <= h[3] && h[3] < 70) continue;
						h[1] -= 1;
						// Between x offsets -42 and -7 the y offset grows by 3 on every sixth
						// counter value.
						if (-42 <= h[1] && h[1] <= -7 && h[3] % 6 == 0) h[2] += 3;

						if (h[1] < -160)
						{
							humans_.RemoveElementAt(i);
						}
					}
				}
				tarapFrame_++;
			}


			if (state_ == 0)
			{
				apdat_.resCom_.seb[0].Frame();
				if (canvas_.CheckKeyRepeat(131072))
				{
					// Adding 2 before the modulo keeps the result non-negative: 0 becomes 1 and 1
					// becomes 0.
					selMenu_ = (selMenu_ - 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					selMenu_ = (selMenu_ + 1 + 2) % 2;
				}
				if (dialog_ != null)
				{
					// value1_ 0 marks the quit dialog; result 0, the first button, closes every
					// form.
					if(dialog_.value1_ == 0 && dialog_.result_ == 0) {
					dialog_ = null;
					return formMan_.RemoveAllForms();
					}
					if (dialog_.value1_ == 1 && dialog_.result_ == 0)
					{
						dialog_ = null;
						Canvas.OpenBrowser(main.AppData.SITE_URL);
					}
					// Any other result just drops the dialog.
					dialog_ = null;
				}
				if (apdat_.IsPushSoftLabel(2))
				{
					// When the SDK quit call is needed it replaces the confirmation dialog.
					if (GameDefines.B_NeedCallSDKQuit)
					{
						TalkingDataGA.DoSDKCallQuit();
						return true;
					}
					dialog_ = SubForm.MakeDialog("ゲームを終了します", "はい\tいいえ");
					dialog_.value1_ = 0;
					return formMan_.Push(dialog_);
				}
                if (apdat_.IsPushSoftLabel(10))
				{
					Canvas.OpenBrowser(GameDefines.URL_SITE);
					return true;
				}

				if (canvas_.CheckKeyPulse(1048576))
				{
					// Entry 0 opens the slot chooser; entry 1 opens the store page (trial) or the
					// ranking form.
					if (selMenu_ == 0)
					{
						ChangeState(1);
					}
					else if (selMenu_ == 1)
					{
						if (Config.TRIAL_VERSION)
						{
							String prefix = IApplication.GetCurrentApp().GetPackageName();
							// The last character of the package name is removed before it becomes
							// the store id.
							prefix = StringEx.SubstringJ(prefix, 0, StringEx.Length(prefix) - 1);
							Canvas.OpenBrowser("market://details?id=" + prefix);
						}
						else
						{
							return Push(new RankForm());
						}
					}
				}
			}



			else if (state_ == 1)
			{
				apdat_.resCom_.seb[0].Frame();

				// One key pair switches between the two slots and the other pair, the same codes
				// as the menu, switches between the suspended and save rows.
				if (canvas_.CheckKeyRepeat(65536))
				{
					selectSave_ = (selectSave_ - 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat(262144))
				{
					selectSave_ = (selectSave_ + 1 + 2) % 2;
				}

				if (canvas_.CheckKeyRepeat(131072))
				{
					selectSaveType_ = (selectSaveType_ - 1 + 2) % 2;


				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					selectSaveType_ = (selectSaveType_ + 1 + 2) % 2;

				}

				// An empty suspended entry cannot stay selected, so the cursor is pushed to the
				// save row.
				if (selectSaveType_ == 0 && apdat_.sysSave_.ints[8 + selectSave_] == -1)
					selectSaveType_ = 1;

				if (dialog_ != null)
				{
					// Type 51 is the country chooser; any result other than -1 is the country
					// passed to NewGame.
					if (dialog_.type_ == 51)
					{
						if (dialog_.result_ != -1){
							NewGame(dialog_.result_);
						}
					}else{
						// Results of the slot dialog: 0 continues, 1 starts a new game, 2 deletes
						// the selected entry.
						if (dialog_.result_ == 0)
						{
							ContinueGame();
						}
						else if (dialog_.result_ == 1)
						{
							// Counts countries flagged 1 in bins[3]; with bins[3] = {1, 0, 0} the
							// count is 1 and the chooser is skipped with country 0.
							int countrycount = 0;// 使用可能な国の数を調べる
							for (int i = 0; i < apdat_.sysSave_.bins[3].Length; i++)
							{
								if (apdat_.sysSave_.bins[3][i] == 1)
								{
									countrycount++;
								}
							}

							if (countrycount <= 1)
							{
								NewGame(0);
							}
							else
							{
								dialog_ = new SubForm(51);
								return	Push(dialog_);
							}
						}
						else if (dialog_.result_ == 2)
						{
							// Marks the selected entry empty; a failed SaveSystem is ignored, so
							// the change may exist only in memory.
							apdat_.sysSave_.ints[(selectSaveType_ == 0 ? 8 : 6) + selectSave_] = -1;
							try
							{
								apdat_.SaveSystem();
							}
							catch (Exception)
							{
							}
						}
					}
					dialog_ = null;
					// Returning after handling a dialog keeps this Update from also processing
					// keys.
					return false;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (apdat_.sysSave_.ints[(selectSaveType_ == 0 ? 8 : 6) + selectSave_] != -1)
					{

						// Suspended data resumes directly, and save data opens the dialog whose
						// results are handled above.
						if (selectSaveType_ == 0)
						{
							ContinueGame();
							return true;
						}
						else
						{
							// The dialog's y follows the row: 105 plus 47 per row, the same 41 + 6
							// step Draw uses between rows.
							dialog_ = new SubForm(14, 136, 105 + selectSaveType_ * (41 + 6));
							dialog_.value1_ = selectSave_;
							return Push(dialog_);
						}
					}
					else
					{
						int countrycount = 0;// 使用可能な国の数を調べる
						for (int i = 0; i < apdat_.sysSave_.bins[3].Length; i++)
						{
							if (apdat_.sysSave_.bins[3][i] == 1)
							{
								countrycount++;
							}
						}

						if (countrycount <= 1)
						{
							NewGame(0);
						}
						else
						{
							dialog_ = new SubForm(51);
							return	Push(dialog_);
						}
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					// Soft label 3 goes back to the menu, and the slot choice is kept.
					ChangeState(0);
				}
			}

			return true;
		}
		/// <summary>
		/// Loads the selected slot (true means suspended data) and switches to the game form; on
		/// failure save_ is reset and an error dialog is shown. Soft labels are cleared before
		/// loading.
		/// </summary>
		void ContinueGame(){
			if (apdat_.sysSave_.ints[(selectSaveType_ == 0 ? 8 : 6) + selectSave_] != -1)
			{
				try
				{
					
					canvas_.SetSoftLabel(string.Empty, string.Empty, null, null);
					canvas_.UpdateSoftLabel();
					apdat_.LoadGame(selectSave_, selectSaveType_ == 0);
					formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
				}
				catch (Exception e1)
				{
					apdat_.save_ = null;
					if (Config.PRINT)
					{
						Log.Info(e1);
					}
					formMan_.Push(SubForm.MakeDialog("ロードに失敗しました"));
				}
			}
			else {
				formMan_.Push(SubForm.MakeDialog("セーブデータがありません"));
			}		
		}
		/// <summary>
		/// Shows the name panel and returns at once; the game starts later in the callback. A null
		/// name cancels, and a banned name shows a message without starting.
		/// </summary>
		void NewGame(int country){
			var mp = new MainPanel("クルーズ船の名前", newGameName_);
			mp.Show(canvas_ , (name)=>
			{
                try
                {
					if(name == null) return;
					var hj = StreamingData.GetInstance();
					if(hj.CheckIfHaveBanWord(name)) {
						Push("不可使用禁用词，请重试");//not allowed to use banned words
						return;
					}
					newGameName_ = name;
					apdat_.characters_ = new Character[apdat_.characterSource_.Length];
					for (int i = 0; i < apdat_.characterSource_.Length; i++)
					{
						apdat_.characters_[i] = new Character(i, apdat_.characterSource_[i]);
					}
					apdat_.characters_ = (Character[])apdat_.AdjustDataList(apdat_.characters_, 1);
            		apdat_.NewGame(selectSave_,newGameName_,country);
				}
                catch (Exception e1)
                {
                    apdat_.save_ = null;
                    if (Config.PRINT)
                    {
                        Log.Info(e1);
                    }
                    apdat_.save_ = null;
                    Push(SubForm.MakeDialog("ゲーム開始に失敗しました"));
					return;
                }
                // Reached only when no exception occurred, because the catch block returns.
                formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
			});
		}

		//------------------------------------------------------------------
		public void SmartBeginPaint(Graphics g)
		{
			g.SetColor(0, 0, 0);
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
		}
		public override void Draw(Graphics g)
		{
			base.Draw(g);

			int height = view_.GetGameHeight();

			apdat_.resCom_.seb[1].Frame();
			// Each sprite array holds the image index at [1] and the source rectangle at [2..5].
			// The bottom strip is stretched to full width.
			short[] body = resTitle_.seb[RESTITLE_SEB_BG].GetBoundingRect(0);
			short[] header = resTitle_.seb[RESTITLE_SEB_BG].GetBoundingRect(1);
			int[] rect = resTitle_.seb[RESTITLE_SEB_BG].GetSprite(1, 0);
			g.DrawScaledImage(resTitle_.img[rect[1]], 0, view_.GetGameHeight() - header[3], view_.GetGameWidth(), rect[5], rect[2], rect[3], rect[4], rect[5]);
			rect = resTitle_.seb[RESTITLE_SEB_BG].GetSprite(0, 0);
			// If the space above the strip is no taller than the body, the body ends at the strip
			// and may start above the screen (e.g. height 320, strip 80, body 260 gives y = -20);
			// otherwise it is stretched to the full height.
			if (view_.GetGameHeight() - header[3] <= body[3])
			{
				g.DrawScaledImage(resTitle_.img[rect[1]], 0, view_.GetGameHeight() - header[3] - body[3], view_.GetGameWidth(), rect[5], rect[2], rect[3], rect[4], rect[5]);
			}
			else
			{
				g.DrawScaledImage(resTitle_.img[rect[1]], 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), rect[2], rect[3], rect[4], rect[5]);
			}

			// Centres a 240-wide layout; every x below is in that 240-pixel space.
			g.SetOrigin((view_.GetGameWidth() - 240) / 2, 0);
			resTitle_.DrawSeb(g, 120, Graph.Easing(240, 10, 70, titleFrame_, 50) - (Jp() ? 0 : 10), RESTITLE_SEB_TITLE);

			// Scenery follows the ship only within dx, which falls from 280 by 1.55 per frame: at
			// frame 100 dx is 125, so shipX_ 300 gives bgx -125; from about frame 181 on, bgx is
			// 0.
			int bgx = -shipX_;
			int dx = AppData.ClampMin(280 - titleFrame_ * 155 / 100, 0);
			if (bgx < -dx) bgx = -dx;

			int y;
			y = height - 1 + apdat_.RotaryMotion(titleFrame_ * 4, 2);
			int scroll;
			// Back wave layers scroll slower (divided by 4, then 3, then 2) than the front ones;
			// the modulo wraps the offset every 240 px.
			scroll = (bgx + titleFrame_) / 4 % 240;
			resTitle_.DrawSeb(g, scroll, y, RESTITLE_SEB_WAVE, 3);

			int shipY = height + apdat_.RotaryMotion(titleFrame_ * 6, 3);
			// Once docking has started the ship stops bobbing.
			if (tarapFrame_ > 0) shipY = height - 4;
			resTitle_.DrawSeb(g, shipX_ + bgx, shipY, RESTITLE_SEB_SHIP);
			if (shipWave_)
			{
				int shipAnimMax = resTitle_.seb[RESTITLE_SEB_SHIPWAVE].GetMaxFrame();
				// Clears the wake only after docking, at the frame where the wake animation wraps
				// back to frame 0, so its cycle completes.
				if (shipX_ == 0 && (titleFrame_ / 5) != ((titleFrame_ + 1) / 5) && (((titleFrame_ + 1) / 5) % shipAnimMax) == 0)
				{
					shipWave_ = false;
				}
				if (shipWave_)
				{
                    resTitle_.DrawSeb(g, shipX_ + bgx, height - 4, RESTITLE_SEB_SHIPWAVE, titleFrame_ / 5 % shipAnimMax);
				}
			}
			y = height + apdat_.RotaryMotion(titleFrame_ * 6, 2);
            scroll = (bgx + titleFrame_) / 3 % 240;
            resTitle_.DrawSeb(g, scroll, y, RESTITLE_SEB_WAVE, 2);
            y = height + 4 + apdat_.RotaryMotion(titleFrame_ * 7, 3);
            scroll = (bgx + titleFrame_) / 2 % 240;
            resTitle_.DrawSeb(g, scroll, y, RESTITLE_SEB_WAVE, 1);

			resTitle_.DrawSeb(g, bgx, height, RESTITLE_SEB_ISLAND);


			if (shipX_ == 0)
			{
				// Gangway part 0 is drawn before the walkers and part 1 after them, so walkers
				// appear between the two.
				if (tarapFrame_ > 10) resTitle_.DrawSeb(g, 0, shipY, RESTITLE_SEB_TARAP, 0);
				if (tarapFrame_ > 25)
				{
					for (int i = humans_.Size() - 1; i >= 0; i--)
					{
						int[] h = (int[])humans_.ElementAt(i);

						if (h[3] < 0) continue;

						// Animation 7 is the default; 3 is used at counters 50-51 and 68-69, and
						// 23 at 52-67.
						var animMode = 7;
						int frame = h[3];
						if (50 <= h[3] && h[3] < 52) animMode = 3;
						if (52 <= h[3] && h[3] < 68) { animMode = 23; frame -= 52; }
						if (68 <= h[3] && h[3] < 70) animMode = 3;
						frame = h[3] / AppData.BODY_PARAMS[animMode][1] % apdat_.resBody_.seb[animMode].GetMaxFrame();

						// Walkers are placed from x 137 and 28 above the ship line, plus their own
						// offsets.
						int x = 209-72;
						y = shipY - 28;
						apdat_.DrawHuman(g, x + h[1], y + h[2], animMode, frame, 1, apdat_.characters_[h[0]]);

					}
				}
				if (tarapFrame_ > 20) resTitle_.DrawSeb(g, 0, shipY, RESTITLE_SEB_TARAP, 1);
			}


			//踊ってる女の子
			g.SetFlipMode(1);
			apdat_.DrawDancer(g, 39 + bgx, height - 18 + 4, 0, 73, frame_ / 5 % apdat_.resGame_.seb[73].GetMaxFrame());
			apdat_.DrawDancer(g, 23 + bgx, height - 15 + 2, 0, 73, frame_ / 5 % apdat_.resGame_.seb[73].GetMaxFrame());
			apdat_.DrawDancer(g, 8 + bgx, height - 13 + 2, 0, 73, frame_ / 5 % apdat_.resGame_.seb[73].GetMaxFrame());
			g.SetFlipMode(0);

			y = apdat_.RotaryMotion(titleFrame_ * 6, 10);
			// Negative offsets are halved, so the rise above the base line is half the dip below
			// it.
			if (y < 0) y = y / 2;
			// The whale moves 1.5 px per frame across a 400-frame cycle and switches sprite every
			// 30 frames; the dolphin moves 2 px over 300 frames and switches every 18.
			resTitle_.DrawSeb(g, bgx + 500 - (int)(frame_ % 400 * 1.5f), height + 8 + y, RESTITLE_SEB_WHALE, 0 + ((15 + frame_) / 30) % 2);
			y = apdat_.RotaryMotion(titleFrame_ * 10, 6);
			if (y < 0) y = y / 2;
			resTitle_.DrawSeb(g, bgx + 500 - ((frame_ % 300) * 2), height + 8 + y, RESTITLE_SEB_DOLPHIN, 0 + ((9 + frame_) / 18) % 2);
			y = height + 16 + apdat_.RotaryMotion((int)((titleFrame_ - 44) * 8.35f), 8);
			scroll = (bgx + titleFrame_) % 240;
			resTitle_.DrawSeb(g, scroll, y, RESTITLE_SEB_WAVE, 0);
			y = height + 30 + apdat_.RotaryMotion((int)((titleFrame_ - 35) * 8.35f), 8);
			scroll = (bgx + titleFrame_ + 18) % 240;
			resTitle_.DrawSeb(g, scroll, y, RESTITLE_SEB_WAVE, 0);

			if (titleFrame_ > 180)
			{
				int n = titleFrame_ - 180;
				// Starting at frame 180 both sprites slide 60 px inward over 60 frames: the left
				// one from -60 and the right one from +60, each reaching its offset of 0.
				apdat_.resCom_.DrawSeb(g, 20 + bgx + AppData.ClampMax(n - 60, 0), 15, 123, 0 + (frame_ / 10) % 2);
				apdat_.resCom_.DrawSeb(g, 210 + bgx + AppData.ClampMin(60 - n, 0), 15, 123, 2 + (frame_ / 10) % 2);
			}

			if (shipX_ == 0)
			{
				// The increment sits inside the condition, so it happens only after docking.
				if ((fukidashiTime_ += 1) < 40)
				{
					apdat_.DrawFukidashi(g, 39 + bgx, height - 12 - 26, 22, 20);
				}
			}

			
			if (state_ == 0)
			{
				if (state_ == 0)
				{
					// Menu rows start 68 above the bottom and are 23 apart, and each row registers
					// a touch area with its index.
					int yy = view_.GetGameHeight() - 68;
					int yi = 23;
					int bgw = 165;
					for (int i = 0; i < title.Length; i++)
					{
						resTitle_.DrawSeb(g, bgw + 0, yy + yi * i + 5 + 9, RESTITLE_SEB_MENU, i == selMenu_ ? 1 : 0);
						g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
						g.DrawString(title[i], bgw + 37, yy + yi * i + 5 + 9 + 5, 2);

						if (state_ == 0 && i == selMenu_)
						{
							resTitle_.DrawSeb(g, bgw - 16, yy + yi * i + 5 + 9, RESTITLE_SEB_CURSOR);
						}
						surface.GameView.AddTouch(g, 0, 137, yy + yi * i + 5 + 9, 100, yi, i);
					}

				}

				if (Config.DEBUG && Config.SHOW_DEBUG && !Config.PTW && !formMan_.IsPause())
				{
					g.PushOrigin(0, 0, false);
					g.SetColor(Graphics.GetColorOfRGB(0xff, 0, 0));
					// The version prints as hundreds and a zero-padded remainder, e.g. 105 shows
					// "ver [1.05]".
					g.DrawString("ver [" + main.AppData.APPLI_VERSION / 100 + "." + StringUtil.FormatString("" + main.AppData.APPLI_VERSION % 100, 2, '0') + "]" , 2, 2);
					g.DrawString("DEBUG MODE", view_.GetGameWidth() - 2, 2, 4);
					g.PopOrigin();
				}
			}
			if (state_ == 1)
			{
				// The window is centred on a 240-high area, and the title shows the slot as 1 or
				// 2.
				y = (view_.GetGameHeight() - 240) / 2;
				apdat_.DrawWindow(g, 198, 20 + 126, y , "セーブスロット " + (selectSave_ + 1) + "/2");
				if (Active())
				{
					// Arrow touch areas shift by frame_ % 20 / 5, i.e. 0 to 3 px.
					surface.GameView.AddTouch(g, 1, 31 + 3 - frame_ % 20 / 5, y + 7 + 47, apdat_.resCom_.seb[9], 3, 16);
					surface.GameView.AddTouch(g, 1, 203 + frame_ % 20 / 5, y + 7 + 47, apdat_.resCom_.seb[9], 1, 18);
				}
				y = y + 74 + 6;

				g.SetColor(60, 100, 200);
				apdat_.DrawResident(g, 192, y + 14, 0, 0, apdat_.characters_[0].talk_);
				if (selectSaveType_ == 0)
				{
					g.DrawString("中断データから再開", 120, y - 11, 2);
				}
				else
				{
					g.DrawString("セーブデータを読込", 120, y - 11, 2);
				}
				int iiix = 29, w = 181;
				y = y + 4;
				// Row 0 shows suspended data and row 1 save data for the current slot; an empty
				// suspended row is dimmed with a half-alpha black fill.
				for (int i = 0; i < 2; i++)
				{
					apdat_.DrawBox(g, iiix, y, iiix + w, y + 41);
					int ss = apdat_.sysSave_.ints[(i == 0 ? 8 : 6) + selectSave_];
					if (ss == -1 && i == 0)
					{
						apdat_.resCom_.DrawSeb(g, iiix + 10, y + 15, 128, 1);

						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString("中断データなし", 7 + iiix + w / 2, y + 15, 2);

						g.SetRenderMode(1, 128);
						g.SetColor(0, 0, 0);
						g.FillRect(iiix, y, w, 41);
						g.SetRenderMode();

						if (selectSaveType_ == i && apdat_.IsTopForm(this))
						{
							apdat_.resCom_.seb[0].Draw(g, 7 + iiix + w - 40, y + 21, apdat_.resCom_.img, -1);
						}
					}
					else if (ss == -1 && i == 1)
					{
						if (selectSaveType_ == i)
						{
							g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
							g.FillRect(7 + iiix + w / 2 - 36 - 5, y + 15 - 1, 82, 14);
						}
						surface.GameView.AddTouch(g, 3, 0, y - 5, 240, 41 + 10, 0x20000 | i);
						apdat_.resCom_.DrawSeb(g, iiix + 10, y + 15, 128, 0);

						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString("空きスロット", 7 + iiix + w / 2, y + 15, 2);

						if (selectSaveType_ == i && apdat_.IsTopForm(this))
						{
							apdat_.resCom_.seb[0].Draw(g, 7 + iiix + w - 40, y + 21, apdat_.resCom_.img, -1);
						}
					}
					else
					{
						if (selectSaveType_ == i)
						{
							g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
							g.FillRect(7 + iiix + 90 - 42 - 5, y + 7 - 1, 94, 14);
						}
						surface.GameView.AddTouch(g, 3, 0, y - 5, 240, 41 + 10, 0x20000 | i);
						apdat_.resCom_.DrawSeb(g, iiix + 10, y + 6, 128, i == 0 ? 1 : 0);

						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(apdat_.sysSave_.strs[(i == 0 ? 6 : 2) + selectSave_], 7 + iiix + 90, y + 7, 2);
						// The value packs year * 10000 + month * 100 + week and is shown
						// one-based: 20307 gives 3年4月8週.
						int yr = ss / 10000;
						int mt = ss % 10000/100;
						int wk = ss % 100;
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(LF("10,,+2"), MyFormBase.LT("<0>年<1>月<2>週", StringUtil.FormatString(""+(yr+1), 2, ' ') + "\t" + StringUtil.FormatString(""+(mt+1), 2, ' ',false) + "\t" + ""+(wk+1)), 7 + iiix + 70 - 72, y + 24);
						// Money comes from strs[8 + slot] or strs[4 + slot], and the name from
						// strs[6 + slot] or strs[2 + slot].
						g.DrawString(YEN("円", JLong.ParseLong(apdat_.sysSave_.strs[(i == 0 ? 8 : 4) + selectSave_])), iiix + 172, y + 24, 4);

						if (selectSaveType_ == i && apdat_.IsTopForm(this))
						{
							apdat_.resCom_.seb[0].Draw(g, 7 + iiix + 145, y + 12, apdat_.resCom_.img, -1);
						}
					}
					y += 47;
				}

				y -= 2;
				g.SetColor(Graphics.GetColorOfRGB(125, 158, 116));
				g.DrawString("データを選択してください", 120, y, 2);
			}


			if (Config.TRIAL_VERSION)
			{
                // The origin is reset so the label sits at the real screen corner, not in the
                // centred layout.
                g.PushOrigin(0, 0, false);
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawStringBold("Lite版", 235, 5, Graphics.GetColorOfRGB(0, 0, 0), 4);
                g.PopOrigin();
			}
			if (!GameDefines.NoLanguageFrom)
			{
				// The language button's callback returns to the boot form.
				LanguageForm.DrawButton(g, () =>
				{
					formMan_.ChangeCurrentForm(apdat_.frmBoot_, false);
				},20);
			}



		}


		//------------------------------------------------------------------

		public override Boolean Resume()
		{
			base.Resume();


			return true;
		}


		//------------------------------------------------------------------

		public override Boolean Finish()
		{
			base.Finish();


			// Title sprites are released here; Draw must not run after Finish.
			if (resTitle_ != null) resTitle_.Dispose();
			resTitle_ = null;
			return true;
		}

		//------------------------------------------------------------------
		private void ChangeState(int state)
		{
			// Soft labels are set before state_ changes, and the state must have a row in
			// softLabels_.
			int[] sl = softLabels_[state];
			if (sl != null)
			{
				SetSoftLabel(AppData.softLabels_[sl[0]], AppData.softLabels_[sl[1]], null, null);
			}
			state_ = state;
		}


		public override int GetTouchValue(int type, int index)
		{
			// The high 16 bits pick the touch kind (0x30000 menu, 0x20000 slot row, as Draw
			// registers 0x20000 | i); the low bits are dropped.
			type = (int)(type & 0xffff0000);
			switch (type)
			{
				case 0x30000:
					return selMenu_;
				case 0x20000:
					return selectSaveType_;
				default:
					return base.GetTouchValue(type, index);
			}
		}

		public override void SetTouchValue(int type, int value)
		{
			type = type & unchecked((int)0xffff0000);
			switch (type)
			{
				case 0x30000:
					selMenu_ = value;
					break;
				case 0x20000:
					selectSaveType_ = value;
					break;
				default:
					base.SetTouchValue(type, value);
					break;
			}
		}


		//------------------------------------------------------------------
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override Boolean OnTouchEvent(TouchEvent e)
		{
			// LanguageForm handles the touch first, and when it returns false the event is not
			// handled further.
			if (!LanguageForm.OnTouchEvent(e)) return false;


			return true;
		}

         #endregion
	}
}
