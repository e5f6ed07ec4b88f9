using bririlin.unity.util;

namespace data
{
	using main;
	using java.io;
	using java.lang;
	using java.util;

	/// <summary>
	/// 国ごとの情報
	/// </summary>
	public class CountryData : BaseData
	{
		/// <summary>
		/// サーバからのフラグ（Country）：フォーカス対象で強制的に表示
		/// </summary>
		public const int FLAG_INIT = 1;

		/// <summary>
		/// 国の情報が未発見
		/// </summary>
		public const int STATE_UNFINDED = 0;

		/// <summary>
		/// 国の情報は発見済みだがまだ到着はしていない
		/// </summary>
		public const int STATE_FINDED = 1;

		/// <summary>
		/// 到着済み
		/// </summary>
		public const int STATE_OPENED = 2;

		/// <summary>
		/// ゼブン
		/// </summary>
		public const int ID_ZABUN = 0;

		/// <summary>
		/// カンチュウ
		/// </summary>
		public const int ID_KANCHU = 1;

		/// <summary>
		/// ナンゴク
		/// </summary>
		public const int ID_NANGOKU = 2;

		/// <summary>
		/// ウィールズ
		/// </summary>
		public const int ID_WHEELS = 3;

		/// <summary>
		/// デストロイト
		/// </summary>
		public const int ID_DESTROYT = 4;

		/// <summary>
		/// ラガール
		/// </summary>
		public const int ID_LAGAR = 5;

		/// <summary>
		/// マロン
		/// </summary>
		public const int ID_MARON = 6;

		/// <summary>
		/// ペレスト
		/// </summary>
		public const int ID_PELEST = 7;

		/// <summary>
		/// スノーランド
		/// </summary>
		public const int ID_SNOWLAND = 8;

		/// <summary>
		/// ゴーザ
		/// </summary>
		public const int ID_GOZA = 9;

		/// <summary>
		/// ポンチョ
		/// </summary>
		public const int ID_PONCYO = 10;

		/// <summary>
		/// カイロ
		/// </summary>
		public const int ID_BRIRILIN = 11;

		/// <summary>
		/// 国名
		/// </summary>
		public string name_;

		/// <summary>
		/// 地域区分
		/// </summary>
		public int area_;

		/// <summary>
		/// 港マップ番号
		/// </summary>
		public int map_;

		/// <summary>
		/// アイコン
		/// </summary>
		public int icon_;

		/// <summary>
		/// 島アイコン
		/// </summary>
		public int island_;

		/// <summary>
		/// 初期資金力
		/// </summary>
		public int firstFinance_;

		/// <summary>
		/// 資金力の上限
		/// </summary>
		public int financeMax_;

		/// <summary>
		/// 資金成長率
		/// </summary>
		public int financeGrowthRate_;

		/// <summary>
		/// 初期リゾート力
		/// </summary>
		public int firstResort_;

		/// <summary>
		/// リゾート力の上限
		/// </summary>
		public int resortMax_;

		/// <summary>
		/// リゾート成長率
		/// </summary>
		public int resortGrowthRate_;

		/// <summary>
		/// 国交状況(+−どちらでも最大１ループだけたどってゼロになる黄金比のような値)
		/// </summary>
		public int[] diplomaticRelations_;

		/// <summary>
		/// 入港イベントスクリプト
		/// </summary>
		public int[][] portInEvent_;

		/// <summary>
		/// 国の説明文
		/// </summary>
		public string explain_;

		/// <summary>
		/// 資金力
		/// </summary>
		public int finance_;

		/// <summary>
		/// リゾート力
		/// </summary>
		public int resort_;

		/// <summary>
		/// 産業数
		/// </summary>
		public int industryCount_;

		/// <summary>
		/// 入港回数
		/// </summary>
		public int portInCount_;

		/// <summary>
		/// その国に初めて到着したイベントをすませたかどうか
		/// </summary>
		public bool finishedPortInEvent_;

		/// <summary>
		/// 国王の機嫌イベント発生済みかどうか
		/// </summary>
		public bool kingSatisfaction_;

		/// <summary>
		/// 初期投資イベントが発生済みかどうか
		/// </summary>
		public bool startBonus_;

		/// <summary>
		/// 状態:海図にまだ現れられない/発見された/今期到着する
		/// </summary>
		public int state_;

		/// <summary>
		/// 出現したフラグ状態（日付が変われば false になる）
		/// </summary>
		public bool new_;

		/// <summary>
		/// キャラクター一覧
		/// </summary>
		public int[] people_;

		/// <summary>
		/// エクスカーションゲージの現在値
		/// </summary>
		public int excursionGauge_;

		/// <summary>
		/// エクスカーションゲージの最大値
		/// </summary>
		public int excursionGaugeMax_;

		/// <summary>
		/// エクスカーションイベント発生テーブル
		/// </summary>
		public int[] excursionEventTable_;

		/// <summary>
		/// 次回エクスカーションイベント発生テーブルのインデックス
		/// </summary>
		public int excursionNextEvent_;

		/// <summary>
		/// バイナリファイルからのコンストラクタ
		/// </summary>
		/// <param name="src"></param>
		public CountryData(string src)
		{
			Load(src);
		}

		/// <summary>
		/// バイナリファイルからのロード
		/// </summary>
		/// <param name="src"></param>
		public void Load(string src)
		{
			// Fields are consumed strictly in column order, so inserting or reordering a column in
			// the data file shifts every later field; a row with too few columns throws on the
			// missing index.
			int at = 0;

			string[] ss = StringUtil.Split(src, "\t");

			// Unlike the investment and excursion tables, the country id comes from the row itself
			// rather than from the row's position.
			id_ = JInteger.ParseInt(ss[at++]);
			name_ = ss[at++];
			area_ = JInteger.ParseInt(ss[at++]);
			map_ = JInteger.ParseInt(ss[at++]);
			icon_ = JInteger.ParseInt(ss[at++]);
			island_ = JInteger.ParseInt(ss[at++]);
			firstFinance_ = JInteger.ParseInt(ss[at++]);
			financeMax_ = JInteger.ParseInt(ss[at++]);
			financeGrowthRate_ = JInteger.ParseInt(ss[at++]);
			firstResort_ = JInteger.ParseInt(ss[at++]);
			resortMax_ = JInteger.ParseInt(ss[at++]);
			resortGrowthRate_ = JInteger.ParseInt(ss[at++]);
			diplomaticRelations_ = AppData.GetIntArray(ss[at++]);
			// Script columns use the same "&" and "," encoding as event data; an empty column
			// yields an empty script rather than null.
			portInEvent_ = EventData.ReadScript(ss[at++]);
			explain_ = ss[at++];
			flag_ = JInteger.ParseInt(ss[at++]);
		}

		/// <summary>
		/// ニューゲーム用処理
		/// </summary>
		public void NewGame()
		{
			AppData apdat = AppData.GetInstance();

			// Running values start from the loaded initial values, so NewGame must run after Load
			// and again for every new game.
			finance_ = firstFinance_;
			resort_ = firstResort_;
			new_ = false;
			portInCount_ = 0;
			finishedPortInEvent_ = false;
			industryCount_ = 0;
			excursionGauge_ = 0;
			excursionGaugeMax_ = 0;
			startBonus_ = false;
			kingSatisfaction_ = false;

			// Going through ChangeState rather than assigning state_ keeps any state side effects
			// in one place; for the unfound state nothing else is touched.
			ChangeState(STATE_UNFINDED);

			// キャラクター一覧取得
			Vector vector = new Vector();
			// Reads the character table, so characters must already be loaded when this runs; only
			// characters from this hometown passing Check(1) are listed.
			for (int i = 0; i < apdat.characters_.Length; i++)
			{
				if (apdat.characters_[i].hometown_ == id_ && apdat.characters_[i].Check(1))
				{
					vector.AddElement(new JInteger(i));
				}
			}
			// people_ holds indexes into the character table, not character ids, which GetFans
			// relies on.
			people_ = apdat.IntegerVectorToIntAry(vector);

			// エクスカーションイベント発生テーブル作成
			vector = new Vector();
			// Table entries are indexes into excursionEventData_, so that array must not be
			// reordered after a game starts.
			for (int i = 0; i < apdat.excursionEventData_.Length; i++)
			{
				ExcursionEventData eed = apdat.excursionEventData_[i];
				if (eed.country_ == id_)
				{
					vector.AddElement(new JInteger(i));
				}
			}
			excursionEventTable_ = apdat.IntegerVectorToIntAry(vector);
			excursionNextEvent_ = 0;

			// 発生時間順にソート
			for (int i = 0; i < excursionEventTable_.Length - 1; i++)
			{
				for (int j = excursionEventTable_.Length - 1; j > i; j--)
				{
					if (apdat.excursionEventData_[excursionEventTable_[j - 1]].occur_ > apdat.excursionEventData_[excursionEventTable_[j]].occur_)
					{
						int swap = excursionEventTable_[j];
						excursionEventTable_[j] = excursionEventTable_[j - 1];
						excursionEventTable_[j - 1] = swap;
					}
				}
			}
		}

		/// <summary>
		/// 状態の復帰
		/// </summary>
		/// <param name="stream"></param>
		public void Deserialize(InputStream stream)
		{
			// Fields must be read in exactly the order and width Serialize writes them; adding or
			// reordering a field breaks existing saves.
			finance_ = StreamUtil.ReadInt(stream);
			resort_ = StreamUtil.ReadInt(stream);
			portInCount_ = StreamUtil.ReadInt(stream);
			industryCount_ = StreamUtil.ReadInt(stream);
			// state_ is saved as a single signed byte, so it must stay within the byte range.
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			finishedPortInEvent_ = StreamUtil.ReadBoolean(stream);
			excursionGauge_ = StreamUtil.ReadInt(stream);
			excursionGaugeMax_ = StreamUtil.ReadInt(stream);
			excursionNextEvent_ = StreamUtil.ReadInt(stream);
			kingSatisfaction_ = StreamUtil.ReadBoolean(stream);
			startBonus_ = StreamUtil.ReadBoolean(stream);
		}

		/// <summary>
		/// 状態のセーブ
		/// </summary>
		/// <param name="os"></param>
		public void Serialize(OutputStream os)
		{
			// The write order here is the save format and has to mirror Deserialize field for
			// field.
			StreamUtil.WriteInt(os, finance_);
			StreamUtil.WriteInt(os, resort_);
			StreamUtil.WriteInt(os, portInCount_);
			StreamUtil.WriteInt(os, industryCount_);
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteBoolean(os, finishedPortInEvent_);
			StreamUtil.WriteInt(os, excursionGauge_);
			StreamUtil.WriteInt(os, excursionGaugeMax_);
			StreamUtil.WriteInt(os, excursionNextEvent_);
			StreamUtil.WriteBoolean(os, kingSatisfaction_);
			StreamUtil.WriteBoolean(os, startBonus_);
		}

		/// <summary>
		/// 状態の設定
		/// </summary>
		/// <param name="state"></param>
		public void ChangeState(int state)
		{
			ChangeState(state, false);
		}

		/// <summary>
		/// 状態の設定
		/// </summary>
		/// <param name="state"></param>
		/// <param name="mainPeopleOnly"></param>
		public void ChangeState(int state, bool mainPeopleOnly)
		{
			// Arrival triggers character appearance and sets the gauge cap; the other states store
			// the value and nothing more.
			state_ = state;
			if (state_ == STATE_OPENED)
			{
				AppData apdat = AppData.GetInstance();

				// 到着済みにした
				AppearMainPeople();
				if (!mainPeopleOnly)
				{
					AppearSubPeople();
				}

				// 到着済み国数に応じてエクスカーションゲージの最大値を設定
				int rank = apdat.GetOpenedCountries() - 1;
				excursionGaugeMax_ = 300 + rank * 30;
				// This country ignores the rank formula and always gets a cap of 1000.
				if (id_ == ID_BRIRILIN)
				{
					excursionGaugeMax_ = 1000;
				}
			}
		}

		/// <summary>
		/// 国の出現処理：メインキャラ
		/// </summary>
		public void AppearMainPeople()
		{
			AppData apdat = AppData.GetInstance();
			for (int i = 0; i < apdat.characters_.Length; i++)
			{
				Character c = apdat.characters_[i];
				if (c.hometown_ == id_ && c.Check(64))
				{
					c.ChangeState(1);
				}
			}
		}

		/// <summary>
		/// 国の出現処理：登場キャラ
		/// </summary>
		public void AppearSubPeople()
		{
			AppData apdat = AppData.GetInstance();
			for (int i = 0; i < apdat.characters_.Length; i++)
			{
				Character c = apdat.characters_[i];
				if (c.hometown_ == id_ && c.Check(128))
				{
					c.ChangeState(1);
				}
			}
		}

		/// <summary>
		/// 国の港マップ情報
		/// </summary>
		/// <returns></returns>
		public string GetMapFile()
		{
			return "port" + StringUtil.FormatString(JString.ValueOf(map_), 2, '0') + ".mab";
		}

		/// <summary>
		/// 国の「資金力」投資産業のコスト取得
		/// </summary>
		/// <returns></returns>
		public int GetFinanceIndustryCost()
		{
			AppData apdat = AppData.GetInstance();

			// Only the first two investment entries feed this cost, so the investment table needs
			// at least two rows.
			int c1 = apdat.investData_[0].executeCount_
			+ apdat.investData_[1].executeCount_;

			// Grows quadratically with industries; with c1 = 2 and industryCount_ = 3, cost is
			// 10000 + 6000 + 90000 = 106000.
			int cost = 10000 + c1 * 3000 + industryCount_ * industryCount_ * 10000;

			return cost;
		}

		/// <summary>
		/// 国の「リゾート力」投資産業のコスト取得
		/// </summary>
		/// <returns></returns>
		public int GetResortIndustryCost()
		{
			AppData apdat = AppData.GetInstance();

			int c1 = apdat.investData_[0].executeCount_
			+ apdat.investData_[1].executeCount_;

			int cost = 10000 + c1 * 3000 + industryCount_ * industryCount_ * 10000;

			// Same formula as the finance cost, but truncated down to a multiple of 100; the two
			// only differ if the values are ever not multiples of 100.
			return cost / 100 * 100;
		}

		/// <summary>
		/// 国で現在待ち合わせ中のキャラクター総ファン数取得
		/// </summary>
		/// <returns></returns>
		public int GetFans()
		{
			AppData apdat = AppData.GetInstance();
			int fans = 0;
			// people_ is only built in NewGame, so calling this before NewGame fails on a null
			// array.
			for (int i = 0; i < people_.Length; i++)
			{
				Character c = apdat.characters_[people_[i]];
				// Only characters in state 1 count toward the total.
				if (c.state_ == 1) fans += c.fan_;
			}
			return fans;
		}
	}
}
