using bririlin.unity.util;

namespace data
{
	using java.lang;

	/// <summary>
	/// イベントのコアデータクラス
	/// </summary>
	public class EventData : BaseData
	{
		/// <summary>
		/// システムイベントのタイプ
		/// </summary>
		public const int TYPE_SYSTEM = 0;

		/// <summary>
		/// 条件文：何もしない
		/// </summary>
		public const int TERM_NG = 0;

		/// <summary>
		/// 条件文：引数が指定の金額以上
		/// </summary>
		public const int TERM_MONEY = 1;

		/// <summary>
		/// 条件文：引数のイベントをクリアしている
		/// </summary>
		public const int TERM_EVENT = 2;

		/// <summary>
		/// 条件文：現在の年が引数に指定した値より上
		/// </summary>
		public const int TERM_YEAR = 3;

		/// <summary>
		/// 条件文：現在の月が引数に指定した値より上
		/// </summary>
		public const int TERM_MONTH = 4;

		/// <summary>
		/// 条件文：現在の週が引数に指定した値より上
		/// </summary>
		public const int TERM_WEEK = 5;

		/// <summary>
		/// 条件文：現在の時間が引数に指定した値より上
		/// </summary>
		public const int TERM_HOUR = 6;

		/// <summary>
		/// 条件文：アイテムで引数の id を持っているものを調査済み
		/// </summary>
		public const int TERM_FIND_ITEM = 7;

		/// <summary>
		/// 条件文：コイン収集関係の情報を持っている
		/// </summary>
		public const int TERM_FIND_CHIP = 8;

		/// <summary>
		/// Condition ids are matched against the first value of each script statement, so existing
		/// numbers must not be renumbered.
		/// </summary>
		public const int TERM_COVER_POWER = 9;

		/// <summary>
		/// 条件文：客の感想を調査済み
		/// </summary>
		public const int TERM_FIND_COMMENT = 10;

		/// <summary>
		/// //NEW 投資が完成している
		/// </summary>
		public const int TERM_FINISHED_INVEST = 11;

		/// <summary>
		/// //NEW 儲かり度ランク総合がn位以下
		/// </summary>
		public const int TERM_ALL_REPEATER_RANK_TOTAL = 12;

		/// <summary>
		/// //NEW 国別儲かり度ランク総合がn位以下
		/// </summary>
		public const int TERM_REPEATER_RANK_TOTAL = 13;

		/// <summary>
		/// //NEW ファン数が一定以上
		/// </summary>
		public const int TERM_FAN = 14;

		/// <summary>
		/// //NEW 先週のホテルクチコミが一定以下だった
		/// </summary>
		public const int TERM_HOTEL_SCORE = 15;

		/// <summary>
		/// //NEW クチコミ投稿一件あり
		/// </summary>
		public const int TERM_COMMENT_NUM = 16;

		/// <summary>
		/// //NEW ホテル「n」のランクが「b」以上
		/// </summary>
		public const int TERM_HOTEL_LEVEL = 17;

		/// <summary>
		/// //NEW 客数がx人以上
		/// </summary>
		public const int TERM_VISITOR_NUM = 18;

		/// <summary>
		/// //NEW 施設「n」の利用数がx回以上
		/// </summary>
		public const int TERM_FACILITY_USE_NUM = 19;

		/// <summary>
		/// //NEW xチケットのイベントが完了している
		/// </summary>
		public const int TERM_PLAN_FINISH = 20;

		/// <summary>
		/// //NEW 魅力値xが一定以上
		/// </summary>
		public const int TERM_CHARM = 21;

		/// <summary>
		/// //NEW 購入、入力実績がある
		/// </summary>
		public const int TERM_PURCHASE = 22;

		/// <summary>
		/// キャラクターを発見済み
		/// </summary>
		public const int TERM_FIND_CHARACTER = 23;

		/// <summary>
		/// ランキング順位
		/// </summary>
		public const int TERM_RANKING = 24;

		/// <summary>
		/// 接点の利用
		/// </summary>
		public const int TERM_CUSTOMER_SLOT = 25;

		/// <summary>
		/// リゾート効能エフェクトの個数
		/// </summary>
		public const int TERM_EFFICACY_LEVEL = 26;

		/// <summary>
		/// アイテム使用回数
		/// </summary>
		public const int TERM_ITEM_USE_NUM = 27;

		/// <summary>
		/// ガイドブックを所有済みか
		/// </summary>
		public const int TERM_FIND_GUIDEBOOK = 28;

		/// <summary>
		/// 接点「<language>ロハ</language>１０００回」の達成
		/// </summary>
		public const int TERM_ENTRY = 29;

		/// <summary>
		/// 「好感度」の値が指定した条件以内である
		/// </summary>
		public const int TERM_POPULARITY = 30;

		/// <summary>
		/// ホテルクチコミの全てが指定した値よりも高い
		/// </summary>
		public const int TERM_HOTEL_POPULARITY = 31;

		/// <summary>
		/// 訪問時料金のうち X> 〜 Y の比率の割合が N% 以上
		/// </summary>
		public const int TERM_VISIT_MONEY = 32;

		/// <summary>
		/// 訪問者満足度ランクのうち X> 〜 Y の比率の割合が N% 以上
		/// </summary>
		public const int TERM_VISIT_SATISFACTION = 33;

		/// <summary>
		/// 現在所有しているコインチップの枚数が指定数以上
		/// </summary>
		public const int TERM_CHIP_NUM = 34;

		/// <summary>
		/// 確率（5段階。低め:20%,ふつう:40%,高め:60% 使用頻度が予測できなくなる）
		/// </summary>
		public const int TERM_PROBABILITY = 35;

		/// <summary>
		/// 推定利益額（X with 業種ID）が指定した値以上
		/// </summary>
		public const int TERM_ESTIMATION = 36;

		/// <summary>
		/// 建造中の船舶が無い
		/// </summary>
		public const int TERM_SHIPBUILDING = 37;

		/// <summary>
		/// 国を発見済み
		/// </summary>
		public const int TERM_FIND_COUNTRY = 38;

		/// <summary>
		/// 国別ファン数を参照
		/// </summary>
		public const int TERM_COUNTRY_FAN = 39;

		/// <summary>
		/// 地域別ファン数を参照
		/// </summary>
		public const int TERM_AREA_FAN = 40;

		/// <summary>
		/// 総ファン数を参照
		/// </summary>
		public const int TERM_TOTAL_FAN = 41;

		/// <summary>
		/// 到着済み国数を参照
		/// </summary>
		public const int TERM_TOTAL_COUNTRIES = 42;

		/// <summary>
		/// 特殊な判定
		/// </summary>
		public const int TERM_SPECIAL = 43;

		/// <summary>
		/// 処理文：お金の増減
		/// </summary>
		public const int SCR_MONEY = 0;

		/// <summary>
		/// 処理文：イベント発生
		/// </summary>
		public const int SCR_EVENT = 1;

		/// <summary>
		/// 処理文：会話
		/// </summary>
		public const int SCR_TALK = 2;

		/// <summary>
		/// 処理文：ニュース追加
		/// </summary>
		public const int SCR_NEWS = 3;

		/// <summary>
		/// 処理文：イベントメッセージの表示
		/// </summary>
		public const int SCR_EVTMSG = 4;

		/// <summary>
		/// 処理文：イベントの保留
		/// </summary>
		public const int SCR_DELAY = 5;

		/// <summary>
		/// 処理文：アイテムの取得
		/// </summary>
		public const int SCR_ITEM = 6;

		/// <summary>
		/// 処理文：アイテムの追加調査
		/// </summary>
		public const int SCR_RESEARCH_ITEM = 7;

		/// <summary>
		/// 処理文：コイン＆チップの取得
		/// </summary>
		public const int SCR_FIND_CHIP = 8;

		/// <summary>
		/// 処理文：処理の待機
		/// </summary>
		public const int SCR_WAIT = 9;

		/// <summary>
		/// 処理文：フラグのセット
		/// </summary>
		public const int SCR_FLAG_ON = 10;

		/// <summary>
		/// 処理文：フラグのクリア
		/// </summary>
		public const int SCR_FLAG_OFF = 11;

		/// <summary>
		/// 処理文：客の出現
		/// </summary>
		public const int SCR_CUSTOEMR = 12;

		/// <summary>
		/// 処理文：プラン出現
		/// </summary>
		public const int SCR_PLAN = 13;

		/// <summary>
		/// 処理文：魅力値ＵＰ
		/// </summary>
		public const int SCR_CHARM = 14;

		/// <summary>
		/// 処理文：ツアー主催者名簿販売開始
		/// </summary>
		public const int SCR_SALE = 15;

		/// <summary>
		/// 処理文：ツアー主催者名簿購入可能
		/// </summary>
		public const int SCR_PURCHASE_LOT = 16;

		/// <summary>
		/// 処理文：ホテルガイドランクアップ
		/// </summary>
		public const int SCR_HOTELGUIDE_LEVELUP = 17;

		/// <summary>
		/// 処理文：投資計画の発見
		/// </summary>
		public const int SCR_INVEST = 18;

		/// <summary>
		/// 処理文：リゾート効能の発見
		/// </summary>
		public const int SCR_FIND_EFFICACY = 19;

		/// <summary>
		/// 処理文：リゾート効能レベルの変更
		/// </summary>
		public const int SCR_EFFICACY_LEVEL = 20;

		/// <summary>
		/// 処理文：ガイドブックの発見
		/// </summary>
		public const int SCR_FIND_GUIDEBOOK = 21;

		/// <summary>
		/// 処理文：ロハの促進
		/// </summary>
		public const int SCR_ENTRY = 22;

		/// <summary>
		/// 処理文：好感度の変更
		/// </summary>
		public const int SCR_POPULARITY = 23;

		/// <summary>
		/// 処理文：客単価の変更
		/// </summary>
		public const int SCR_CUSTOMER_MONEY = 24;

		/// <summary>
		/// 処理文：一日の宿泊客数
		/// </summary>
		public const int SCR_LODGING_MAX = 25;

		/// <summary>
		/// 処理文：１日に日帰り客を呼ぶ数
		/// </summary>
		public const int SCR_SAMEDAY_MAX = 26;

		/// <summary>
		/// 処理文：一日に迎えられるお客様最大数
		/// </summary>
		public const int SCR_INCREASE_LODGING = 27;

		/// <summary>
		/// 処理文：予約できる限界値
		/// </summary>
		public const int SCR_RESERVE_LODGING = 28;

		/// <summary>
		/// 処理文：建築力UP
		/// </summary>
		public const int SCR_BUILD_POWER_UP = 29;

		/// <summary>
		/// 処理文：一日で到着できる量のUP
		/// </summary>
		public const int SCR_ARRIVAL_MAX = 30;

		/// <summary>
		/// 処理文：1日当りの移動距離
		/// </summary>
		public const int SCR_ARRIVAL_SPEED = 31;

		/// <summary>
		/// 処理文：アトラクション開発ガイドの発見
		/// </summary>
		public const int SCR_SHIPBUILDING = 32;

		/// <summary>
		/// 処理文：探検ルート
		/// </summary>
		public const int SCR_EXPAND_ROUTE = 33;

		/// <summary>
		/// 処理文：ヒントの発見
		/// </summary>
		public const int SCR_EXCURSION_TIP = 34;

		/// <summary>
		/// 処理文：国交状況の変更
		/// </summary>
		public const int SCR_DIPLOMATIC_RELATIONS = 35;

		/// <summary>
		/// 処理文：産業
		/// </summary>
		public const int SCR_INDUSTRY = 36;

		/// <summary>
		/// 処理文：特殊な会話
		/// </summary>
		public const int SCR_SPECIAL_TALK = 37;

		/// <summary>
		/// 処理文：特殊な処理
		/// </summary>
		public const int SCR_SPECIAL = 38;

		/// <summary>
		/// イベントの名前。
		/// </summary>
		public string name_;

		/// <summary>
		/// イベントのタイプ
		/// </summary>
		public int type_;

		/// <summary>
		/// 実行条件のスクリプトデータ
		/// </summary>
		public int[][] termsScript_;

		/// <summary>
		/// 実行処理のスクリプトデータ
		/// </summary>
		public int[][] execsScript_;

		/// <summary>
		/// スクリプト番号とスクリプト名の対応表
		/// </summary>
		public static string[] stringTable_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public EventData()
		{
		}

		/// <summary>
		///バイナリファイルからのコンストラクタ
		/// </summary>
		/// <param name="src"></param>
		public EventData(string src)
		{
			Load(src);
		}

		/// <summary>
		/// バイナリファイルからのロード
		/// </summary>
		/// <param name="src"></param>
		public void Load(string src)
		{
			int at = 0;

			string[] ss = StringUtil.Split(src, "\t");

			id_ = JInteger.ParseInt(ss[at++]);
			name_ = ss[at++];
			type_ = JInteger.ParseInt(ss[at++]);
			termsScript_ = ReadScript(ss[at++]);
			execsScript_ = ReadScript(ss[at++]);
		}

		/// <summary>
		/// スクリプト読み取りメソッド（static）
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		public static int[][] ReadScript(string source)
		{
			// Null or empty input gives an empty script, so callers can loop over the result
			// without a null check.
			if (source == null || StringEx.Length(source) == 0) return new int[0][];

			// "&" separates statements and "," separates a statement's opcode and arguments. For
			// example, "1,500&3,2" becomes {{1,500},{3,2}}.
			string[] outerLine = StringUtil.Split(source, "&");

			int[][] scrap = new int[outerLine.Length][];

			for (int i = 0; i < outerLine.Length; i++)
			{
				string[] innerLine = StringUtil.Split(outerLine[i], ",");

				scrap[i] = new int[innerLine.Length];

				for (int j = 0; j < innerLine.Length; j++)
				{
					// Any non-numeric token, including the one produced by a stray trailing
					// separator, makes parsing throw.
					scrap[i][j] = JInteger.ParseInt(innerLine[j]);
				}
			}

			return scrap;
		}

		/// <summary>
		/// スクリプトチェックメソッド（static）
		/// </summary>
		/// <param name="script"></param>
		/// <param name="scrId"></param>
		/// <returns></returns>
		public static bool CheckScript(int[][] script, int scrId)
		{
			// Only the opcode (element 0) of each statement is compared; arguments are ignored. An
			// empty statement row would throw here.
			for (int i = 0; i < script.Length; i++)
			{
				if (script[i][0] == scrId)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// events から id に対応したイベントを検索し、場所を返し
		/// ます。見つからない場合は -1 を返します。
		/// </summary>
		/// <param name="events"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public static int Search(EventData[] events, int id)
		{
			// Linear search by id rather than by array index, since an event's id need not equal
			// its position.
			for (int i = 0; i < events.Length; i++)
			{
				if (events[i].id_ == id)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// スクリプト名データ読み込み
		/// </summary>
		/// <param name="src"></param>
		public static void LoadStringTable(string src)
		{
			// Lines are split only on "\n", so a file with CRLF line endings leaves a trailing
			// "\r" on each name.
			stringTable_ = StringUtil.Split(src, "\n");
		}
	}
}
