/*
 * Runs the startup screen: Init sets input timing, builds the record store and a default system
 * save when none loads, loads the boot graphics and starts a worker thread on Run. Run moves the
 * form from boot, through optional server registration, to loading, then finish, and jumps to the
 * error state on any caught failure. The worker and the per-frame Update and Draw share state_,
 * frame_, loadCnt_, loadMax_, bowWait_, regist_ and error_. Update reacts to the error, version-up
 * and finish states on the frame side. Load unpacks the data archive and resource records into
 * AppData, counting progress for the bar drawn by LoadBox.
 */
using System;
using System.Threading;
using System.Linq;
using Debug = UnityEngine.Debug;
using System.Text;
namespace form
{
	/// <summary>
	/// Implements JRunnable so that Init can hand the form itself to a JThread, which then calls
	/// Run while Update and Draw keep being called per frame.
	/// </summary>
	public class BootForm : MyFormBase, java.lang.JRunnable {

		//	Log
		internal bool debug_ = true;
		
		/// <summary>
		/// frame_ wraps at WAIT*4 = 16, and Draw appends one dot for every WAIT frames past the
		/// first WAIT. For example, with frame_ = 9 the loop adds dots at cnt 4 and 8 and stops at
		/// 12, giving two dots and at most three.
		/// </summary>
		const int WAIT = 4;
		
		/// <summary>
		/// Indexes into resLoad_.seb. Entry 0 is the background, animated by Update and LoadBox.
		/// Entry 1 is the overlay, which is held on frame 2 while bowWait_ is positive.
		/// </summary>
		const int RESLOAD_SEB_LOAD = 0;
		const int RESLOAD_SEB_DOLPHIN = 1;

		/// <summary>
		/// Run moves BOOT to REGIST or LOAD, then LOAD to FINISH, and any caught failure jumps to
		/// ERROR. Only Update sets VERSIONUP.
		/// </summary>
		const int STATE_BOOT = 0;
		const int STATE_LOAD = 1;
		const int STATE_REGIST = 2;
		const int STATE_ERROR = 3;
		const int STATE_FINISH = 4;
		const int STATE_VERSIONUP = 5;
		
		/// <summary>
		/// One {left, right} pair per state value, read by ChangeState as indexes into
		/// main.AppData.softLabels_. It needs a row for every state constant, 0 to 5.
		/// </summary>
		static readonly int[][] softLabels_ = {  new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0} };
		
		main.AppData apdat_ = null;
		bririlin.unity.ui.Canvas canvas_ = null;
		FormManager formMan_ = null;
		int frame_;
		int loop_;
		/// <summary>
		/// Countdown in 50 ms ticks, run by Run after loading. While it is positive, Draw stops
		/// adding dots and LoadBox shows the fixed overlay frame.
		/// </summary>
		int bowWait_;
		/// <summary>
		/// Progress is written by the worker thread and read by Draw. LoadBox draws the bar only
		/// when the maximum is above zero.
		/// </summary>
		int loadMax_;
		int loadCnt_;

		/// <summary>
		/// Raw reply from CgiRegist, or null when registration did not run. Both Run and Update
		/// parse its second line as a version number.
		/// </summary>
		byte[] regist_;
		/// <summary>
		/// Set on the first error pass that pushes a dialog. The next Update sees it and tears down
		/// all forms.
		/// </summary>
		SubForm dialog_;
		
		string error_ = null;
		
		/// <summary>
		/// Cleared in Run's outer finally, so it is null once the worker has left Run by any path.
		/// </summary>
		java.lang.JThread th_;
		Exception e_;
		
		//	ブート用リソース
		bririlin.unity.ui.ResourceManager resLoad_ = null;

		//	状態
		int state_;
		/// <summary>
		/// Makes the call in Update's foreign branch happen once per form instance.
		/// </summary>
		bool isSend;

		public BootForm() : base(0) {
		}
	
		public override string ToString() {
			return "BootForm:" + state_;
		}

	    /// <summary>
	    /// The order matters: system data and the record store must exist first, and resLoad_ and
	    /// STATE_BOOT must be in place before th_ starts. Run tests state_ on entry, and Update and
	    /// Draw use resLoad_ at once.
	    /// </summary>
	    public override bool Init() {
	    	base.Init();

			apdat_ = main.AppData.GetInstance();

			canvas_ = bririlin.unity.ui.Canvas.GetInstance();
	    	formMan_ = FormManager.GetInstance();

	    	canvas_.DecideKeyState();
			
			// When LoadSystem reports false, InitApp creates the record store and writes a fresh
			// default system save.
			if (!apdat_.LoadSystem()) {
				InitApp();
			}

			//	デフォルトのキー設定
			canvas_.SetKeyRepeatInterval(10);
			canvas_.SetKeyDoubleInterval(4);

			resLoad_ = new bririlin.unity.ui.ResourceManager(
				null
				
				,null
				,null
				,null
				,null
				,null
				,null
			);
			
			// Boot-screen graphics come from the storage file load.dat, separate from the game
			// resources that Load reads later.
			resLoad_.Load(bririlin.unity.io.Storage.Read(3, false, "load.dat"), 3);
			
			bririlin.unity.ui.Graphics.SetAutoTextLayout(true);

			loop_ = 0;
			bowWait_ = 0;
		
			ChangeState(STATE_BOOT);
			
			error_ = null;
			regist_ = null;

			// Run now executes on this thread, racing with Update and Draw over the shared fields.
			th_ = new java.lang.JThread(this);
			th_.Start();
			
			return true;
	    }

	    /// <summary>
	    /// Runs once per frame on the form side. It steps the boot animation, toggles the debug
	    /// display on one key, and acts on states that the worker writes.
	    /// </summary>
	    public override bool Update() {
	    	base.Update();
			if (resLoad_ != null) {
				resLoad_.seb[RESLOAD_SEB_LOAD].Frame();
			}
			
			if (canvas_.CheckKeyPulse(2)) {
				bririlin.common.cfg.Config.SHOW_DEBUG = !bririlin.common.cfg.Config.SHOW_DEBUG;
			}
			
			// Resets to 0 in ChangeState, so the dot animation restarts with each state change.
			frame_ = (frame_ + 1) % (WAIT * 4);

			// When resCom_ exists, the error path takes two calls: first it pushes a dialog with
			// error_, then it removes all forms. When resCom_ is null, it shows a plain dialog
			// with error_ at once and then removes all forms.
			if (state_ == STATE_ERROR) {
				if (dialog_ != null) {
					return formMan_.RemoveAllForms();
				}

				if (apdat_.resCom_ != null) {
					dialog_ = SubForm.MakeDialog(error_);
					return formMan_.Push(dialog_);
				}
				
				//	登録エラー
				if (bririlin.unity.io.Http.GetErrorCode() == -1) {
					bririlin.unity.ui.Dialog dlg = new bririlin.unity.ui.Dialog(0, "ｴﾗｰ");
					dlg.SetText(error_);
				    dlg.Show();
				} else {
					bririlin.unity.ui.Dialog dlg = new bririlin.unity.ui.Dialog(0, "ｴﾗｰ");
					dlg.SetText(error_);
				    dlg.Show();
				}
				
				return formMan_.RemoveAllForms();
			}
			
			// Hands off to the version-up URL and closes every form. This is reached on the Update
			// after FINISH chose this state.
			if (state_ == STATE_VERSIONUP) {
				bririlin.unity.ui.Canvas.VersionUp(main.AppData.VERSIONUP_URL);
				return formMan_.RemoveAllForms();
			}
	
			if (state_ == STATE_FINISH) {
				//	ダウンロードでない時
				if (regist_ == null) {
					formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
				}
				else {
					string[] lines = bririlin.unity.util.StringUtil.Split(java.lang.JString.New(regist_), "\n");
					//	バージョン情報が違っている場合
					if (java.lang.JInteger.ParseInt(lines[1]) > main.AppData.APPLI_VERSION) {
						apdat_.sysSave_.ints[5] = 1;
						apdat_.SaveSystem();

						formMan_.Push(SubForm.MakeDialog("ｱﾌﾟﾘのﾊﾞｰｼﾞｮﾝｱｯﾌﾟを行います"));
						ChangeState(STATE_VERSIONUP);
					}
					else {
						formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
					}
				}
			}
			
			// Blocks the caller for 50 ms on every Update, throttling this form's frame rate.
			java.lang.JThread.Sleep(50);
			
			if (GameDefines.IsForeign == 1) {
				if (!isSend) {
					TalkingDataGA.DoCallAD(string.Empty);
					isSend = true;
				}
			}
			return true;
	    }
	    /// <summary>
	    /// Fills the whole game view, then centres a 240 by 240 drawing origin. For example, a 480
	    /// by 800 view gives an origin of (120, 280). All LoadBox coordinates are relative to it.
	    /// </summary>
	    public void SmartBeginPaint(bririlin.unity.ui.Graphics g) {
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0x33, 0x00, 0xff));
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			g.SetOrigin((view_.GetGameWidth() - 240) / 2, (view_.GetGameHeight() - 240) / 2);
	    }

	    /// <summary>
	    /// BOOT draws only the fill. LOAD shows text and progress. REGIST shows text with no bar,
	    /// since num 0 skips it. The origin is reset to 0,0 afterwards so that later drawing is not
	    /// shifted.
	    /// </summary>
	    public override void Draw(bririlin.unity.ui.Graphics g) {
	    	base.Draw(g);

			SmartBeginPaint(g);

			if (state_ == STATE_BOOT) {
			}
			else if (state_ == STATE_LOAD) {
				string str = LT("ｱﾌﾟﾘ起動中");
				// The bowWait_ check ends the loop at once during the closing wait, so the text
				// stops animating.
				for (int cnt = WAIT; cnt < frame_ && bowWait_ == 0; cnt += WAIT) {	str += ".";}
				LoadBox(g, str, loadCnt_, loadMax_);
			}
			else if (state_ == STATE_REGIST) {
				string str = LT("認証中");
				for (int cnt = WAIT; cnt < frame_ && bowWait_ == 0; cnt += WAIT) {	str += ".";}
				LoadBox(g, str, 0, 0);
			}

			g.SetOrigin(0, 0);
	    }

	    public override bool Resume() {
	    	base.Resume();
	    	return true;
	    }

		/// <summary>
		/// Releases the boot resource manager. Nulling it makes Update skip the background
		/// animation.
		/// </summary>
		public override bool Finish() {
			base.Finish();
			
			if (resLoad_ != null) {	resLoad_.Dispose();	}
			resLoad_ = null;
			
			return true;
		}

		/// <summary>
		/// The bar is cnt*70/num pixels wide at x 58 and spans rows 129 to 132, with five colour
		/// bands layered over each other. For example, cnt 15 of num 30 gives 35 pixels. The status
		/// text is drawn twice, at y 110 and then one pixel higher, for a shadow.
		/// </summary>
		public void LoadBox(bririlin.unity.ui.Graphics g, string str, int cnt, int num) {
			g.SetSharpnessEnable(true, 1, 48, 48);	// 拡大をdot感を強調して実行する
			
			//	背景表示
			loop_ = (loop_ + 1) % int.MaxValue;
			// loop_ advances once per call, so (loop_/8)%2 flips between frames 0 and 1 every
			// eight draws.
			resLoad_.DrawSeb(g, 0, 0, RESLOAD_SEB_LOAD, (loop_ / 8) % 2);
			
			//	現在読み込み状況
			if (num > 0) {
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB( 0, 102, 102));
				g.FillRect(56+2, 128+2, cnt * 70 / num, 4);
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB( 0, 212, 142));
				g.FillRect(56+2, 128+2 - 1, cnt * 70 / num, 1);
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB( 0, 233, 154));
				g.FillRect(56+2, 128+2, cnt * 70 / num, 1);
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB( 0, 249, 170));
				g.FillRect(56+2, 128+2 + 1, cnt * 70 / num, 1);
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(20, 255, 204));
				g.FillRect(56+2, 128+2+ 2, cnt * 70 / num, 1);
			}
			
			// 状態表示
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(154, 211, 223));
			g.DrawString(str, 56+2, 110);
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB( 17,  36, 115));
			g.DrawString(str, 56+2, 110-1);

			if (bowWait_ > 0) {
				resLoad_.DrawSeb(g, 0, 0, RESLOAD_SEB_DOLPHIN, 2);
			}
			else {
				resLoad_.DrawSeb(g, 0, 0, RESLOAD_SEB_DOLPHIN, (loop_ / 8) % 2);
			}
			//	戻す
			g.SetSharpnessEnable(false);
		}
		/// <summary>
		/// The state must be 0 to 5 because it indexes softLabels_. The soft labels are set before
		/// state_ changes, and frame_ is cleared so that the dot count restarts.
		/// </summary>
		void ChangeState(int state) {
			int idx = softLabels_[state][0];
			int idxL = softLabels_[state][1];

			SetSoftLabel(main.AppData.softLabels_[idx], main.AppData.softLabels_[idxL], null, null);
			state_ = state;
			frame_ = 0;
		}
		
		/// <summary>
		/// Creates record store 0 with one 2048-byte record and four 102400-byte records, and
		/// closes it even when a step throws. It then writes the default system save. Debug builds
		/// also copy save.bin into record 1 and pull fields from it, and any failure there is
		/// swallowed.
		/// </summary>
		void InitApp() {
			bririlin.unity.io.RecordStore.CreateRecordStore();
			Assets.Scripts.data.MonkeyForBanhao.IsCreateRecordStoreOK = true;
			
			bririlin.unity.io.RecordStore rs = null;
			try {
				rs = bririlin.unity.io.RecordStore.OpenRecordStore(0);
				rs.AddRecord(2048);
				int size = 102400;
				// The log prints whole kilobytes plus the remainder in hundredths. For example,
				// 102400 gives 100 and (0*100/1024) = 0, printed as 100.0kb.
				if (bririlin.common.cfg.Config.PRINT) {	bririlin.unity.util.Log.Info("セーブデータ領域:" + size + "byte (" + (size / 1024) + "." + ((size % 1024) * 100 / 1024) + "kb)");	}
				rs.AddRecord(size);
				rs.AddRecord(size);
				rs.AddRecord(size);
				rs.AddRecord(size);
			}
			finally {
				if (rs != null) {												rs.CloseRecordStore();															}
				rs = null;
			}
			
			apdat_.InitSystemSaveData();
			apdat_.SaveSystem();
			
			if (bririlin.common.cfg.Config.DEBUG) {
				byte[] dt = null;
				try {
					dt = bririlin.unity.io.Storage.Read(3, false, "save.bin");

					bririlin.unity.io.RecordStore.WriteRecord(0, 1, dt);
					bririlin.unity.util.Property prop = new bririlin.unity.util.Property(
						main.AppData.defSaveP_,
						main.AppData.defSaveI_,
						main.AppData.defSaveL_,
						main.AppData.defSaveS_,
						main.AppData.defSaveB_
					);
					prop.Load(dt);

					// Packs three parts as a*10000 + b*100 + c. For example, 1, 2 and 3 give
					// 10203, and the digits stay separate only while b and c are below 100.
					apdat_.sysSave_.ints[6] = prop.ints[0] * 100 * 100 + prop.ints[1] * 100 + prop.ints[2];
					apdat_.sysSave_.strs[4] = java.lang.JString.ValueOf(prop.lngs[0]);
					apdat_.sysSave_.strs[2] = prop.strs[0];
					
					apdat_.SaveSystem();

				} catch (Exception) {
				
				}
			}
		}
		
	    /// <summary>
	    /// The outer finally clears th_ on every exit. The error branches return from inside the
	    /// try, so only a run that reaches the end starts the site-info thread below.
	    /// </summary>
	    public void Run() {
			loadMax_ = 0;
			loadCnt_ = 0;

			try {
			if (state_ == STATE_BOOT) {
				SubForm stSub = new SubForm();
				SubForm stSub2 = new SubForm();
				
				RankForm stRank1 = new RankForm();
				
				game.DelayEvent stEvent1 = new game.DelayEvent();
				game.Human stHuman1 = new game.Human((game.Map)null);
				game.Map stMap1 = new game.Map(0);
				game.MapChip stMapChip1 = new game.MapChip((game.Map)null);
				
				panel.MainPanel stMain1 = new panel.MainPanel();
				
				bririlin.unity.ui.TextLayout stText1 = new bririlin.unity.ui.TextLayout();
				
				game.DelayEvent stEvent2 = new game.DelayEvent();
				
				game.Deck stDeck1 = new game.Deck((game.Map)null, 0, 0, 0);
				game.Building stBuilding1 = new game.Building((game.Map)null);
				
				try {
					// Raises the stored version to APPLI_VERSION and never lowers it.
					if (apdat_.sysSave_.ints[0] < main.AppData.APPLI_VERSION) {
						apdat_.sysSave_.ints[0] = main.AppData.APPLI_VERSION;
						apdat_.SaveSystem();
					}

					//	登録リトライ回数を減らしておく
					apdat_.sysSave_.ints[5] --;
					apdat_.SaveSystem();
					if (apdat_.sysSave_.ints[5] <= 0 && bririlin.common.cfg.Config.REGIST_ENABLE) {
						ChangeState(STATE_REGIST);
					} else {
						ChangeState(STATE_LOAD);
					}
				} catch (Exception e) {
					if (bririlin.common.cfg.Config.PRINT) {	bririlin.unity.util.Log.Info(e);	}
					e_ = e;
					error_ = "読み込みに失敗しました。";
					ChangeState(STATE_ERROR);
					return;
				}
			}
			if (state_ == STATE_REGIST) {
				try {
					// On failure, error_ takes the HTTP error text, which Update later shows.
					regist_ = apdat_.CgiRegist("-1", "0");

					apdat_.sysSave_.ints[5] = 30;
					apdat_.SaveSystem();

					ChangeState(STATE_LOAD);
				} catch (Exception e) {
					if (bririlin.common.cfg.Config.PRINT) {	bririlin.unity.util.Log.Info(e);	}
					e_ = e;
					error_ = apdat_.GetHttpErrorText();
					ChangeState(STATE_ERROR);
					return;
				}
			}
			// System data is saved after Load, keeping the save bins that Load may have just
			// sized.
			if (state_ == STATE_LOAD) {
				try {
					Load();
					apdat_.SaveSystem();
				} catch (Exception e) {
					if (bririlin.common.cfg.Config.PRINT) {	bririlin.unity.util.Log.Info(e);	}
					e_ = e;
					bririlin.unity.util.Log.Info("" + e_);
					error_ = "読み込みに失敗しました。";
					ChangeState(STATE_ERROR);
					return;
				}
			}

			// Sets a pause of 5 ticks of 50 ms, about 250 ms, before FINISH. The pause is dropped
			// when the server reports a newer version or when parsing regist_ throws.
			try {
				bowWait_ = 5;
				if (regist_ != null) {
					string[] lines = bririlin.unity.util.StringUtil.Split(java.lang.JString.New(regist_), "\n");
					//	バージョン情報が違っている場合
					if (java.lang.JInteger.ParseInt(lines[1]) > main.AppData.APPLI_VERSION) {
						bowWait_ = 0;
					}
				}
			} catch (Exception) {
				bowWait_ = 0;
			}

			while (bowWait_ > 0) {
				try {	java.lang.JThread.Sleep(50);	} catch (ThreadAbortException) {}
				bowWait_ --;
				
				// A pulse on this key bit cuts the closing wait short.
				if (canvas_.CheckKeyPulse(1048576)) {	bowWait_ = 0;	}
			}
			// Update picks up FINISH on its next call and chooses the title form or the version-up
			// flow.
			ChangeState(STATE_FINISH);
		} finally {
			th_ = null;
		}
			
			// Site info is fetched on its own thread, so a slow reply does not delay the move to
			// the title form.
			java.lang.JThread st = new java.lang.JThread(new ThreadStart(getSelfSite));
			st.Start();
		}
		
		/**
		 * 每次启动游戏时，连接网站customer端，确定游戏发布平台，以及各个跳转页链接
		 */
		public void getSelfSite()
		{
			// The URL carries GAME_ID and the channel id. A reply containing '@' is split into
			// records, each passed to getInfo. Otherwise, a reply containing '~' is treated as one
			// record. A null reply changes nothing, and any exception is only logged as a warning.
			int result= GameDefines.GAME_ID;
			try
			{
				string quQuery="&channel="+ThirdPartyPlatform.ChannelId;
				byte[] response =  bririlin.unity.io.Http.Connect(cfg.MyConfig.URL_GETSELFSITE + "pid="+result+quQuery, null, false);
				if (response == null) return;
				string srt=System.Text.Encoding.UTF8.GetString(response);
				if(srt.Contains('@'))
				{
					string[] strarr=srt.Split('@');
					foreach(string info in strarr)
					{
						getInfo(info);
					}
				}
				else if(srt.Contains('~'))
				{
					getInfo(srt);
				}
			}
			catch(Exception e)
			{
				Debug.LogWarning(new object[]{e});
			}
		}
		
		/// <summary>
		/// Stores the '~' fields in GameDefines.siteArr, so with several records the last one
		/// handled wins. Field 0 must parse as an int, and if it does not, the exception stops the
		/// remaining records. A field 1 of "1" copies field 2 into ButtonsURL_SeltSite.
		/// </summary>
		private void getInfo(string info)
		{
			GameDefines.siteArr=info.Split('~');
			int result= Convert.ToInt32(GameDefines.siteArr[0]);
			
			if(GameDefines.siteArr[1]=="1")
			{
				GameDefines.ButtonsURL_SeltSite=GameDefines.siteArr[2];
			}
		}
		
	    /// <summary>
	    /// Download resumes from ints[2], the count of finished files. Store 1 is trimmed to
	    /// dateFileHead_[ints[2]] records, dropping any partly written file. Each remaining file is
	    /// fetched and appended, then ints[2] is advanced and saved, so an interruption restarts at
	    /// the next file.
	    /// </summary>
	    public void Download() {
			string[] files = main.AppData.strDatFileName_;

			bririlin.unity.io.RecordStore datRs = bririlin.unity.io.RecordStore.OpenRecordStore(1);
			int remove = main.AppData.dateFileHead_[apdat_.sysSave_.ints[2]];
			// The number of records to drop is the current count minus the head. When that is zero
			// or negative, the loop does not run.
			for (int cnt = datRs.GetNumRecords() - remove, i = 0; i < cnt; i ++) {
				datRs.RemoveLastRecord();
			}

			// Progress counts two steps per file plus one per record, with 17 extra steps in the
			// maximum.
			loadMax_ = files.Length * 2 + 1 + 16;
			loadCnt_ = apdat_.sysSave_.ints[2] * 2 + datRs.GetNumRecords();

			for (int i = apdat_.sysSave_.ints[2]; i < files.Length; i ++) {
				byte[][] dt = apdat_.PhpDlFile(null, files[i]);
				loadCnt_ ++;
				for (int j = 0; j < dt.Length; j ++) {
					datRs.AddRecord(dt[j]);
					loadCnt_ ++;
				}
				loadCnt_ ++;
				apdat_.sysSave_.ints[2] ++;
				apdat_.SaveSystem();
			}
			datRs.CloseRecordStore();

			// Bit 1 of ints[1] is set and saved only after every file is stored.
			apdat_.sysSave_.ints[1] = bririlin.unity.util.BitUtil.On(apdat_.sysSave_.ints[1], 1);
			apdat_.SaveSystem();
			java.lang.JThread.Sleep(100);
			
			if (bririlin.common.cfg.Config.PRINT) {	bririlin.unity.util.Log.Info("ダウンロード=" + loadCnt_ + "/" + loadMax_);	}
	    }

		/// <summary>
		/// Record 0 of store 1 is an archive whose text files fill the AppData tables. Resource
		/// managers are then rebuilt from fixed records of store 1, and the save bins are sized to
		/// the loaded tables. Archive errors log the progress count and rethrow, which Run turns
		/// into STATE_ERROR.
		/// </summary>
		public void Load() {
			loadMax_ = 15 * 2;
			loadCnt_ = 0;

			if (apdat_.resCom_ != null) {	apdat_.resCom_.Dispose();															}

			bririlin.unity.io.RecordStore datRs = bririlin.unity.io.RecordStore.OpenRecordStore(1);

			byte[] buf;
			buf = datRs.ReadRecord(0);
			datRs.CloseRecordStore();
			
			loadCnt_ ++;

			String[] rawTexts;

			bririlin.unity.util.JarInflater jar = null;

			try {
				jar = new bririlin.unity.util.JarInflater(buf);

				string[] works;
				java.io.InputStream ips = null;
				
				works = new string[3];
				works[0] = "manual.txt";
				works[1] = "talk.txt";
				works[2] = "news.txt";
				for (int i = 0; i < works.Length; i ++) {
					try {
						ips = jar.GetInputStream(works[i]);
						byte[] dt = bririlin.unity.util.StreamUtil.Read(ips);
						
						// The manual and talk files are split on '|'. Each news entry is split on
						// tabs into type, title and text, so every entry needs at least three
						// fields.
						switch(i) {
							case 0:
								apdat_.manualTexts_ = bririlin.unity.util.StringUtil.Split(java.lang.JString.New(dt), "|");
								break;
							case 1:
								main.AppData.talks_ = bririlin.unity.util.StringUtil.Split(java.lang.JString.New(dt), "|");
								break;
							case 2:
								String[] strs_ = bririlin.unity.util.StringUtil.Split(java.lang.JString.New(dt), "|");
								apdat_.newsTypes_  = new int   [strs_.Length];
								apdat_.newsTitles_ = new string[strs_.Length];
								apdat_.newsTexts_  = new string[strs_.Length];
								for (int j = 0; j < strs_.Length; j++) {
									String[] data_ = bririlin.unity.util.StringUtil.Split(strs_[j], "\t");
									apdat_.newsTypes_ [j] = java.lang.JInteger.ParseInt(data_[0]);
									apdat_.newsTitles_[j] = data_[1];
									apdat_.newsTexts_ [j] = data_[2];
								}
								
								break;
						}
					} finally {
						if (ips != null) { ips.Close(); }
						ips = null;
					}
					
					loadCnt_ ++;
				}

				// updateEventData_ is built from the array before AdjustDataList replaces
				// eventData_, so its entries keep their raw order.
				java.util.Vector dataEventData = new java.util.Vector();
				rawTexts = bririlin.unity.util.StringUtil.LoadStringArray(jar, "events.txt");
				apdat_.eventData_ = new data.EventData[rawTexts.Length];
				for (int j = 0; j < rawTexts.Length; j ++) {
					apdat_.eventData_[j] = new data.EventData(rawTexts[j]);
					if (apdat_.eventData_[j].termsScript_.Length == 0 || apdat_.eventData_[0].termsScript_.Length == 0 || apdat_.eventData_[0].termsScript_[0][0] != 0) {
						dataEventData.AddElement(apdat_.eventData_[j]);
					}
				}
				apdat_.eventData_ = (data.EventData[]) apdat_.AdjustDataList(apdat_.eventData_, 3);
				apdat_.updateEventData_ = new data.EventData[dataEventData.Size()];
				for (int j = 0; j < apdat_.updateEventData_.Length; j ++) {
					apdat_.updateEventData_[j] = (data.EventData) dataEventData.ElementAt(j);
				}
				loadCnt_ ++;
				
				try {
					ips = jar.GetInputStream("evtmsgs.txt");
					byte[] dt = bririlin.unity.util.StreamUtil.Read(ips);
					apdat_.eventMsgs_ = bririlin.unity.util.StringUtil.Split(java.lang.JString.New(dt), "|");					
				} finally {
					if (ips != null) { ips.Close(); }
					ips = null;
				}
				loadCnt_ ++;
				
				try {
					ips = jar.GetInputStream("strtbl.txt");
					byte[] dt = bririlin.unity.util.StreamUtil.Read(ips);
					data.EventData.LoadStringTable(java.lang.JString.New(dt));
				} finally {
					if (ips != null) { ips.Close(); }
					ips = null;
				}
				loadCnt_ ++;
				
				rawTexts = bririlin.unity.util.StringUtil.LoadStringArray(jar, "charas.txt");
				apdat_.characterSource_ = rawTexts;
				apdat_.characters_ = new data.Character[rawTexts.Length];
				for (int i = 0; i < rawTexts.Length; i ++) {
					apdat_.characters_[i] = new data.Character(i, rawTexts[i]);
				}
				apdat_.characters_ = (data.Character[])apdat_.AdjustDataList(apdat_.characters_, 1);
				for (int i = 0; i < apdat_.characters_.Length; i ++) {
					// Takes the first adjusted character whose Check(256) holds. If none does,
					// CHARA_JUDGEMENTS keeps its previous value.
					if (apdat_.characters_[i].Check(256)) {	main.AppData.CHARA_JUDGEMENTS = i;	break;	}
				}
				loadCnt_ ++;
				
				rawTexts = bririlin.unity.util.StringUtil.LoadStringArray(jar, "chips.txt");
				apdat_.chipModels_ = new data.ChipModel[rawTexts.Length];
				for (int i = 0; i < rawTexts.Length; i ++) {
					apdat_.chipModels_[i] = new data.ChipModel(i, rawTexts[i]);
				}
				apdat_.chipModels_ = (data.ChipModel[])apdat_.AdjustDataList(apdat_.chipModels_, 2);

				// visitModelTable_ lists the chip model indexes that pass Check(16384), and the
				// reverse table maps each model to its position there, or -1. For example, a table
				// of [2, 5] gives reverse[2] = 0, reverse[5] = 1, and -1 everywhere else.
				java.util.Vector dataChipModel = new java.util.Vector();
				for (int i = 0; i < apdat_.chipModels_.Length; i ++) {
					//	チャート表示用
					if (apdat_.chipModels_[i] != null && apdat_.chipModels_[i].Check(16384)) {	dataChipModel.AddElement(new java.lang.JInteger(i));	}
				}
				apdat_.visitModelTable_ = apdat_.IntegerVectorToIntAry(dataChipModel);
				
				apdat_.visitModelReverseTable_ = new int[apdat_.chipModels_.Length];
				for (int i = 0; i < apdat_.visitModelReverseTable_.Length; i ++) {
					apdat_.visitModelReverseTable_[i] = -1;
				}
				for (int i = 0; i < apdat_.visitModelTable_.Length; i ++) {
					apdat_.visitModelReverseTable_[apdat_.visitModelTable_[i]] = i;
				}
				loadCnt_ ++;
				
				rawTexts = bririlin.unity.util.StringUtil.LoadStringArray(jar, "countries.txt");
				apdat_.countryData_ = new data.CountryData[rawTexts.Length];
				for (int i = 0; i < apdat_.countryData_.Length; i ++) {
					apdat_.countryData_[i] = new data.CountryData(rawTexts[i]);
				}
				apdat_.countryData_ = (data.CountryData[])apdat_.AdjustDataList(apdat_.countryData_, 5);
				loadCnt_ ++;
				
				rawTexts = bririlin.unity.util.StringUtil.LoadStringArray(jar, "areas.txt");
				apdat_.areaData_ = new data.AreaData[rawTexts.Length];
				for (int i = 0; i < apdat_.areaData_.Length; i ++) {
					apdat_.areaData_[i] = new data.AreaData(rawTexts[i]);
				}
				apdat_.areaData_ = (data.AreaData[])apdat_.AdjustDataList(apdat_.areaData_, 6);
				loadCnt_ ++;
				
				rawTexts = bririlin.unity.util.StringUtil.LoadStringArray(jar, "items.txt");
				apdat_.itemData_ = new data.ItemData[rawTexts.Length];
				for (int i = 0; i < rawTexts.Length; i ++) {
					apdat_.itemData_[i] = new data.ItemData(i, rawTexts[i]);
				}
				apdat_.itemData_ = (data.ItemData[])apdat_.AdjustDataList(apdat_.itemData_, 4);
				loadCnt_ ++;
				
				rawTexts = bririlin.unity.util.StringUtil.LoadStringArray(jar, "excursionEvents.txt");
				apdat_.excursionEventData_ = new data.ExcursionEventData[rawTexts.Length];
				for (int i = 0; i < apdat_.excursionEventData_.Length; i ++) {
					apdat_.excursionEventData_[i] = new data.ExcursionEventData(i, rawTexts[i]);
				}
				loadCnt_ ++;
				
				rawTexts = bririlin.unity.util.StringUtil.LoadStringArray(jar, "category.txt");
				apdat_.categoryData_ = new data.CategoryData[rawTexts.Length];
				for (int i = 0; i < apdat_.categoryData_.Length; i ++) {
					apdat_.categoryData_[i] = new data.CategoryData(i, rawTexts[i]);
				}
				apdat_.categoryData_ = (data.CategoryData[])apdat_.AdjustDataList(apdat_.categoryData_, 0);
				loadCnt_ ++;
				
				rawTexts = bririlin.unity.util.StringUtil.LoadStringArray(jar, "invests.txt");
				apdat_.investData_ = new data.InvestData[rawTexts.Length];
				for (int i = 0; i < apdat_.investData_.Length; i ++) {
					apdat_.investData_[i] = new data.InvestData(i, rawTexts[i]);
				}
				loadCnt_ ++;
				rawTexts = bririlin.unity.util.StringUtil.LoadStringArray(jar, "affinities.txt");
				apdat_.affinityData_ = new data.AffinityData[rawTexts.Length];
				for (int i = 0; i < apdat_.affinityData_.Length; i ++) {
					apdat_.affinityData_[i] = new data.AffinityData(i, rawTexts[i]);
				}
				loadCnt_ ++;
				rawTexts = bririlin.unity.util.StringUtil.LoadStringArray(jar, "bonus.txt");
				apdat_.bonusData_ = new data.BonusData[rawTexts.Length];
				for (int i = 0; i < apdat_.bonusData_.Length; i ++) {
					apdat_.bonusData_[i] = new data.BonusData(i, rawTexts[i]);
				}
				loadCnt_ ++;
				rawTexts = bririlin.unity.util.StringUtil.LoadStringArray(jar, "ranking.txt");
				apdat_.rankData_ = new data.RankingData[rawTexts.Length];
				for (int i = 0; i < apdat_.rankData_.Length; i ++) {
					apdat_.rankData_[i] = new data.RankingData(i, rawTexts[i]);
				}
			} catch (Exception e) {
				if (bririlin.common.cfg.Config.PRINT) {	bririlin.unity.util.Log.Info("読み込み=" + loadCnt_);	}
				throw e;
			} finally {
				if (jar != null) { jar.Close(); }
				jar = null;
			}

			// Each manager is disposed before it is replaced, so a repeated Load frees the old
			// one. The chip manager takes two records into the same instance, each counted
			// separately.
			if (apdat_.resCom_ != null) {	apdat_.resCom_.Dispose();	}
			apdat_.resCom_ = new bririlin.unity.ui.ResourceManager(
				null
				,null,null,null,null,null,null
			);
			apdat_.resCom_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 1), 3);
			loadCnt_ ++;

			if (apdat_.resGame_ != null) {	apdat_.resGame_.Dispose();	}
			apdat_.resGame_ = new bririlin.unity.ui.ResourceManager(
				null
				,null,null,null,null,null,null
			);
			apdat_.resGame_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 8), 3);
			loadCnt_ ++;

			if (apdat_.resChip_ != null) {	apdat_.resChip_.Dispose();	}
			apdat_.resChip_ = new bririlin.unity.ui.ResourceManager(
				null
				,null,null,null,null,null,null
			);
			apdat_.resChip_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 6), 3);
			loadCnt_ ++;
			apdat_.resChip_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 16), 3);
			loadCnt_ ++;

			if (apdat_.resHull_ != null) {	apdat_.resHull_.Dispose();	}
			apdat_.resHull_ = new bririlin.unity.ui.ResourceManager(
				null
				,null,null,null,null,null
				,null
			);
			apdat_.resHull_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 7), 3);
			loadCnt_ ++;

			if (apdat_.resBody_ != null) {	apdat_.resBody_.Dispose();	}
			apdat_.resBody_ = new bririlin.unity.ui.ResourceManager(
				null
				,null,null,null,null,null,null
			);
			apdat_.resBody_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 10), 3);
			// For each body sprite set, the sprites of frame 0 are scanned. Each entry with field
			// 1 equal to 0 stores the negated field 7, so the last match wins, and a set with no
			// match stays 0.
			apdat_.bodyHeadHeight_ = new int[apdat_.resBody_.seb.Length];
			for (int i = 0; i < apdat_.bodyHeadHeight_.Length; i ++) {
				int[][] info = apdat_.resBody_.seb[i].GetSprites(0);
				for (int j = 0; j < info.Length; j ++) {
					if (info[j][1] != 0) {	continue;	}
					
					apdat_.bodyHeadHeight_[i] = -info[j][7];
				}
			}
			loadCnt_ ++;

			if (apdat_.resHead_ != null) {	apdat_.resHead_.Dispose();	}
			apdat_.resHead_ = new bririlin.unity.ui.ResourceManager(
				null
				,null,null,null,null,null,null
			);
			apdat_.resHead_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 11), 3);
			loadCnt_ ++;

			if (apdat_.resResident_ != null) {	apdat_.resResident_.Dispose();	}
			apdat_.resResident_ = new bririlin.unity.ui.ResourceManager(
				null
				,null,null,null,null,null,null
			);
			apdat_.resResident_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 5), 3);
			loadCnt_ ++;

			if (apdat_.resEmblem_ != null) {	apdat_.resEmblem_.Dispose();	}
			apdat_.resEmblem_ = new bririlin.unity.ui.ResourceManager(
				null
				,null,null,null,null,null,null
			);
			apdat_.resEmblem_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 12), 3);
			loadCnt_ ++;

			if (apdat_.resVehicle_ != null) {	apdat_.resVehicle_.Dispose();	}
			apdat_.resVehicle_ = new bririlin.unity.ui.ResourceManager(
				null
				,null,null,null,null,null,null
			);
		    apdat_.resVehicle_.Load(bririlin.unity.io.Storage.Read(3, false, "vehicle2.dat"), 3);
			loadCnt_ ++;

			// The chart resources load only when p904_ is false, but the step is counted either
			// way so that the progress total stays fixed.
			if (!main.AppData.p904_) {
				if (apdat_.resChart_ != null) {	apdat_.resChart_.Dispose();	}
				apdat_.resChart_ = new bririlin.unity.ui.ResourceManager(
					null
					,null,null,null,null,null,null
				);
				apdat_.resChart_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 14), 3);
			}
			loadCnt_ ++;

			if (apdat_.resGadget_ != null) {	apdat_.resGadget_.Dispose();	}
			apdat_.resGadget_ = new bririlin.unity.ui.ResourceManager(
				null
				,null,null,null,null,null,null
			);
			apdat_.resGadget_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 15), 3);
			loadCnt_ ++;

			if (apdat_.resSound_ != null) {	apdat_.resSound_.Dispose();	}
			apdat_.resSound_ = null;
			apdat_.resSound_ = new bririlin.unity.ui.ResourceManager(
				null
				,null,null,null,null,null,null
			);
			apdat_.resSound_.Load(main.AppData.RSFILENAMESS[1][4], 3);
			// Each BGM entry gets sound type 0 and loops unless its index is 0. Each SE entry gets
			// type 1.
			for (int i = 0; i < main.AppData.BGM.Length; i ++) {
				if (main.AppData.BGM[i] != 0) {
					apdat_.resSound_.sound[main.AppData.BGM[i]].SetLoop(-1);
				}
				apdat_.resSound_.sound[main.AppData.BGM[i]].SetSoundType(0);
			}
			for (int i = 0; i < main.AppData.SE.Length; i ++) {
				apdat_.resSound_.sound[main.AppData.SE[i]].SetSoundType(1);
			}
			loadCnt_ ++;
			
			// Empty save bins are sized to the matching table lengths. The country bin starts with
			// its first entry set to 1.
			if (apdat_.sysSave_.bins[0].Length == 0) {	apdat_.sysSave_.bins[0] = new byte[apdat_.characters_.Length];	}
			if (apdat_.sysSave_.bins[3].Length == 0) {		apdat_.sysSave_.bins[3] = new byte[apdat_.countryData_.Length]; apdat_.sysSave_.bins[3][0] = 1;	}
			if (apdat_.sysSave_.bins[4].Length == 0) {	apdat_.sysSave_.bins[4] = new byte[apdat_.chipModels_.Length];	}
			if (apdat_.sysSave_.bins[7].Length == 0) 		{	apdat_.sysSave_.bins[7] = new byte[apdat_.itemData_.Length];	}
			
			// Reads one long per country from bins[6], so the stored data must hold at least that
			// many.
			apdat_.clearPoints_ = new long[apdat_.countryData_.Length];
			if (apdat_.sysSave_.bins[6].Length > 0) {
				java.io.ByteArrayInputStream st = null;
				try {
					st = new java.io.ByteArrayInputStream(apdat_.sysSave_.bins[6]);
					
					for (int i = 0; i < apdat_.clearPoints_.Length; i ++) {
						apdat_.clearPoints_[i] = bririlin.unity.util.StreamUtil.ReadLong(st);
					}
				} finally {
					if (st != null) { st.Close(); }
					st = null;
				}
			}
			
			// The bonus bin holds a leading count byte and then serialized entries, capped at the
			// table length. An empty bin instead resets every bonus with NewGame.
			if (apdat_.sysSave_.bins[1].Length == 0) {
				for (int i = 0; i < apdat_.bonusData_.Length; i ++) {
					apdat_.bonusData_[i].NewGame();
				}
			}
			else {
				java.io.ByteArrayInputStream st = new java.io.ByteArrayInputStream(apdat_.sysSave_.bins[1]);
				int idx = bririlin.unity.util.StreamUtil.ReadByte(st);
				for (int i = 0; i < idx && i < apdat_.bonusData_.Length; i ++) {
					apdat_.bonusData_[i].Deserialize(st);
				}
				st.Close();
			}
			
			if (bririlin.common.cfg.Config.PRINT) {	bririlin.unity.util.Log.Info("読み込み=" + loadCnt_ + "/" + loadMax_);	}
	    }

	    /// <summary>
	    /// The second reply line is a comma list, and empty fields become 0. For example, ",5,"
	    /// becomes "0,5," and then "0,5,0", and "1,,2" becomes "1,0,2". Field 0 fills lngs[0] and
	    /// lngs[1], and field 1 fills lngs[2] and lngs[3]. Nonzero values also set the label
	    /// string, and all of it is saved.
	    /// </summary>
	    public void UpdateScoreFromNetwork() {
			byte[] dt = apdat_.CgiGetScore("0,1");
			string works = bririlin.unity.util.StringUtil.Split(java.lang.JString.New(dt), "\n")[1];
			if (works.StartsWith(",")) { works = "0" + works;	}
			if (works.EndsWith(",")) { works += '0';	}
			
			if (works.IndexOf(",,") != -1) {
				works = bririlin.unity.util.StringUtil.Replace(works, ",,", ",0,");
			}
			string[] score = bririlin.unity.util.StringUtil.Split(works, ",");
			
	    	for (int i = 0; i < score.Length; i ++) {
	    		if (java.lang.StringEx.Length(score[i]) == 0 || java.lang.JLong.ParseLong(score[i]) == 0) {
	    			if (i == 0) {
	    				apdat_.sysSave_.lngs[0] = 0;
	    				apdat_.sysSave_.lngs[1] = 0;
					}
					else if (i == 1) {
	    				apdat_.sysSave_.lngs[2] = 0;
						apdat_.sysSave_.lngs[3] = 0;
					}
	    		}
	    		else {
	    			long client = java.lang.JLong.ParseLong(score[i]);
					if (i == 0) {
						apdat_.sysSave_.lngs[0] = client;
						apdat_.sysSave_.lngs[1] = client;
						apdat_.sysSave_.strs[0] = "[以前のスコア]";
					}
					else if (i == 1) {
						apdat_.sysSave_.lngs[2] = client;
						apdat_.sysSave_.lngs[3] = client;
						apdat_.sysSave_.strs[1] = "[以前のスコア]";
					}
	 			}
	    	}
			apdat_.SaveSystem();
	    }
	
		/// <summary>
		/// Defers to the base hash code.
		/// </summary>
		public override int GetHashCode() {
	    	return base.GetHashCode();
	    }

	}
}
