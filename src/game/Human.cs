/*
 * Declares one part of the Human character class: the constants that name character types, flag
 * bits, states, directions, script codes and queue and target kinds, a few static tables, and the
 * per-character fields. The three-argument constructor hands off to _init. _init takes a unique ID
 * from the saved counter, resets the fields, runs ClearQueue, ClearTarget and ChangeState, then
 * calls _setup. _setup allocates a short position history and records the first position.
 * SetPosition and RecordPosition keep that history and average it into the rounded draw
 * coordinates drawX_ and drawY_.
 */
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.m3d4.util3d;
using java.util;

namespace game {
	// キャラクタークラス
	public partial class Human{
		// --------------------
		// 定数
		// キャラタイプ
		public const int TYPE_WORKER = 0;					// スタッフ
		public const int TYPE_CUSTOMER = 1;				// 関係者
		public const int TYPE_VEHICLE = 2;				// 車両
		public const int TYPE_SPECIAL = 3;				// 特殊
		/// <summary>
		/// TYPE_END equals the number of distinct type values (4), so it can size per-type tables
		/// or bound loops over 0..3; TYPE_PASSENGER shares the value 1 with TYPE_CUSTOMER.
		/// </summary>
		public const int TYPE_END = 4;
		public const int TYPE_PASSENGER = TYPE_CUSTOMER;
		// 基準時間
		public static readonly float ONESTEP_MOVE_FRAMES = FastMath.Sqrt(22f * 22f + 11f * 11f) / 2.23f;
		// フラグ
		public const int EXCHANGE_MAX = 2;				// アクセサリ最大個数
		/// <summary>
		/// Each flag is a separate bit, so several can be held in flag_ at once; set with flag_ |=
		/// FLAG_x, clear with flag_ &amp;= ~FLAG_x, and test with (flag_ &amp; FLAG_x) != 0.
		/// </summary>
		public const int FLAG_SWIMSUIT	= 0x0001;		// 水着に着替え済み
		public const int FLAG_ALREADY_ROOM	= 0x0002;	// 室内チェックイン済み
		public const int FLAG_EXIT		= 0x0004;		// ある階に接続したら消えるかどうか（出船用）
		public const int FLAG_NIGHTINTERST	= 0x0008;	// 今夜のディナーショーを見に行く
		public const int FLAG_RUN			= 0x0010;		// タスクのため走る
		public const int FLAG_KFAMILY		= 0x0020;		// 家族を呼んだ
		public const int FLAG_TRACE		= 0x0040;		// 追尾待ち（ペア作成）
		public const int FLAG_RETURN		= 0x0080;		// 追尾待ち時の追尾状況を記憶してあとで戻させる用
		public const int FLAG_TRUNK		= 0x0100;		// おぼん持ち
		public const int FLAG_FLY			= 0x0200;		// 浮遊移動
		public const int FLAG_CLIMB_HELI	= 0x0400;		// ヘリに乗った
		public const int FLAG_POKER 		= 0x0800;		// ポーカー出席している
		public const int FLAG_NEED_SLEEP	= 0x1000;		// 寝る必要がある（寝る前）
		public const int FLAG_CLIP	= 0x2000;		// 描画クリッピング用
		public const int FLAG_OVER_LODGING	= 0x4000;
		/// <summary>
		/// These aliases reuse existing bits, so FLAG_CHECKED_IN is the same bit as
		/// FLAG_ALREADY_ROOM (0x0002) and FLAG_REMOVE the same as FLAG_EXIT (0x0004); setting
		/// either name sets both.
		/// </summary>
		public const int FLAG_CHECKED_IN	= FLAG_ALREADY_ROOM;
		public const int FLAG_REMOVE		= FLAG_EXIT;
		// 追跡用インデックス
		public const int TRACE_MAP = 0;					// 現在地
		public const int TRACE_DECK = 1;
		public const int TRACE_X = 2;
		public const int TRACE_Y = 3;
		public const int TRACE_DIR = 4;					// 向き
		public const int TRACE_END = 5;
		public const int TRACEINTERVAL = 6;
		// 仕事タイプ
		public const int WORKTYPE_EMBARK = 0;				// 出船要員
		public const int WORKTYPE_EXCURSION = 1;			// 現地要員

		// お客さんタイプ
		public const int CUSTOMERTYPE_CLUISE = 0;			// クルージング客
		public const int CUSTOMERTYPE_TRAVELER = 1;		// 旅行者

		// 行動履歴用インデックス
		public const int ACTREC_NAME = 0;					// アクション名
		public const int ACTREC_INTARY = 1;				// 整数配列
		public const int ACTREC_END = 2;
		public const int ACTRECINT_ID = 0;				// 客のID
		public const int ACTRECINT_MONEY = 1;				// 発生金額
		public const int ACTRECINT_SATISFACTION = 2;		// 満足度の増減
		public const int ACTRECINT_END = 3;

		// 内部状態
		public const int STATE_NORMAL = 0;				// 通常
		public const int STATE_HIDE = 1;					// 接続中
		public const int STATE_WORKSHOP = 2;				// 仕事中
		public const int STATE_VISIT = 3;					// 寄り道中
		public const int STATE_HOME = 4;					// 部屋にいるよ
		public const int STATE_SLEEP = 5;					// 寝てる
		public const int STATE_EMBARK_WAIT = 6;			// 出港待ち
		public const int STATE_GANGWAYOFF_WAIT = 7;		// 入港待ち
		public const int STATE_EXCURSION_WAIT = 8;		// 現地待ちの人たきりになった
		public const int STATE_VEHICLE_READY = 9;			// 車両がホームへの指示待ち
		public const int STATE_RIDE = 10;					// 乗り物に乗ったよ
		public const int STATE_EXCURSION_EXEC = 11;		// 現地移動でAIが上書きされてる
		public const int STATE_EMBARK = 12;				// 出港移動でAIが上書きされてる
		public const int STATE_SHIP_WAIT = 13;			// 船に戻ってる
		public const int STATE_SHIP_SEND_OFF = 14;		// 船側は送り出す用意が終わっている
		public const int STATE_HOVERING = 15;				// ホバリング中
		public const int STATE_CLIMB = 16;				// ロープクライム中（下りに切り分けていない）
		public const int STATE_HELI_WAIT = 17;			// ヘリ離陸待ち
		public const int STATE_BUS_RETURN_READY = 18;		// バスが帰宅する準備中
		public const int STATE_ROOM_SEARCH = 19;			// 部屋割り決定前
		/// <summary>
		/// The aliases below take earlier values, so state_ cannot tell them apart: STATE_GONE,
		/// STATE_ZEUS and STATE_NERGAL all equal STATE_HIDE (1), and STATE_LEAVING equals
		/// STATE_SLEEP (5).
		/// </summary>
		public const int STATE_DEFAULT = STATE_NORMAL;
		public const int STATE_STAY = STATE_HOME;
		public const int STATE_LEAVING = STATE_SLEEP;
		public const int STATE_DOWNLOADING = STATE_ROOM_SEARCH;
		public const int STATE_VEHICLE = STATE_RIDE;
		public const int STATE_GONE = STATE_HIDE;
		public const int STATE_ZEUS = STATE_HIDE;
		public const int STATE_NERGAL = STATE_HIDE;

		// 吹き出し高さ
		public const int FUKIDASHI_HEIGHT = 0x2;
		// 方向
		public const int DIR_UP		= 0;
		public const int DIR_RIGHT	= 1;
		public const int DIR_DOWN		= 2;
		public const int DIR_LEFT		= 3;
		/// <summary>
		/// The diagonal names map onto the same four values 0..3, which run clockwise UP, RIGHT,
		/// DOWN, LEFT; adding 1 modulo 4 turns one step right.
		/// </summary>
		public const int DIR_NW		= DIR_UP;
		public const int DIR_NE		= DIR_RIGHT;
		public const int DIR_SE		= DIR_DOWN;
		public const int DIR_SW		= DIR_LEFT;

		// スクリプト用
		// 前半8bitがスクリプト、後半8bitがパラメータ
		public const int SCR_MOVE					= 0x00;		// 移動
		/// <summary>
		/// Every script code shown fits in 8 bits (the highest is 0x4f), which matches the header's
		/// split of a script word into a code byte and a parameter byte.
		/// </summary>
		public const int SCR_MOVE_STEP			= 0x01;		// その場で１マス移動する
		public const int SCR_MOVE_ROUTE			= 0x02;		// 目的地へのナビを検索して動く
		public const int SCR_MOVE_ACL				= 0x03;		// 目的地へのナビを検索して動く（アクセスレベルを使う）
		public const int SCR_ROTATE				= 0x04;		// その場で回転
		public const int SCR_STATE				= 0x05;		// 状態遷移
		public const int SCR_REMOVE				= 0x06;		// 自身を消去
		public const int SCR_WAIT					= 0x07;		// 待機
		public const int SCR_ANIMATION			= 0x08;		// アニメーション再生
		public const int SCR_FUKIDASHI			= 0x09;		// 吹き出し
		public const int SCR_PICK					= 0x0a;		// 取る
		public const int SCR_PUT					= 0x0b;		// 置く
		public const int SCR_QUEUE				= 0x0c;		// 場所を決めて並ぶ
		public const int SCR_RETURN				= 0x0d;		// ホームへ戻る
		public const int SCR_CHARA_STATE			= 0x0e;		// キャラクターステータス
		public const int SCR_EVENT				= 0x0f;		// イベント
		public const int SCR_FLAG					= 0x10;		// フラグチェック
		public const int SCR_FLAG_ON				= 0x11;		// オン
		public const int SCR_FLAG_OFF				= 0x12;		// オフ
		public const int SCR_RECEPTION			= 0x13;		// 受付対応
		public const int SCR_CLEAR_QUEUE			= 0x14;		// 並び情報をクリア
		public const int SCR_IDLE					= 0x15;		// 現在並んでるアイテムの準備完了待ち
		public const int SCR_CHECK_IN				= 0x16;		// チェックイン
		public const int SCR_CHECK_OUT			= 0x17;		// チェックアウト
		public const int SCR_SATISFACTION			= 0x18;		// 満足度計測
		public const int SCR_ESTIMATION			= 0x19;		// アンケート集計
		public const int SCR_SCRIPT_BIND			= 0x1a;		// スクリプト結合
		public const int SCR_ACTION				= 0x1b;		// 現在並んでるアイテムでアクション起動
		public const int SCR_SET_VISITTIME		= 0x1c;		// 集客場滞在時間を設定する
		public const int SCR_SET_LODGING_FRAME	= 0x1d;		// 室内滞在フレームを滞在日数に合わせて設定する
		public const int SCR_DECK_CHANGE			= 0x1e;		// 階移動して消える（宿泊人用は主に歩いてくるなどの状態でイベント発生時に用いる）
		public const int SCR_MAP_CHANGE			= 0x1f;		// マップ移動して消える（上陸した宿泊人が徒歩で何処かへ向かうのに使用する想定）
		public const int SCR_EXCURSION_START		= 0x20;		// 現地作業開始
		public const int SCR_DUMP_PASSENGER		= 0x21;		// 下船処理
		public const int SCR_EAT					= 0x22;		// 食事を並んで 待機
		public const int SCR_DRINK				= 0x23;		// ドリンクを並んで待機
		public const int SCR_VENDOR				= 0x24;		// 自販機から買う
		public const int SCR_READ					= 0x25;		// 本棚で本を見る
		public const int SCR_SLOT					= 0x26;		// スロットを並んで 待機
		public const int SCR_GOLF					= 0x27;		// ゴルフシミュレーター
		public const int SCR_DANCE_SINGLE			= 0x28;		// ダンス（１人用)
		public const int SCR_DANCE_PAIR			= 0x29;		// ダンス（２人用)
		public const int SCR_TENNIS_SINGLE		= 0x2a;		// テニス（１人用)
		public const int SCR_TENNIS_PAIR			= 0x2b;		// テニス（２人用)
		public const int SCR_SMOKE				= 0x2c;		// 喫煙所
		public const int SCR_POKER				= 0x2d;		// ポーカー
		public const int SCR_ROULETTE				= 0x2e;		// ルーレット
		public const int SCR_VISIT				= 0x2f;		// 寄り道行動コード読み込み
		public const int SCR_SET_VISIT_NODE		= 0x30;		// 寄り道の目的とする場所を変更する
		public const int SCR_ORDER				= 0x31;		// 注文物を並んで 待機
		public const int SCR_SET_NODE_ARG			= 0x32;		// 指定ノードに引数を追加する
		public const int SCR_GET_COMMODITY		= 0x33;		// 商品を受け取る
		public const int SCR_REGI					= 0x34;		// 会計をする
		public const int SCR_START_NODE_QUEUE		= 0x35;		// 寄り道ノードの順番待ち開始
		public const int SCR_NODE_QUEUE			= 0x36;		// 寄り道ノードの順番待ち
		public const int SCR_EMBARK				= 0x37;		// 出発地に向かう
		public const int SCR_PAY_VISIT_CHARGE		= 0x38;		// 支払い
		public const int SCR_PAY_VISIT_SATISFACTION = 0x39;	// 支払い
		public const int SCR_HEAD_DIR				= 0x3a;		// 頭の向きを変える
		public const int SCR_SET_QUEUE			= 0x3b;		// 並ぶ位置を指定して待つ
		public const int SCR_AURA					= 0x3c;		// オーラを発生させる
		public const int SCR_EXCHANGE_CHECK		= 0x3d;		// アクセサリー所持チェック
		public const int SCR_EXCHANGE_CALL		= 0x3e;		// アクセサリー所持チェック
		public const int SCR_EXCHANGE_CALL_RECV	= 0x3f;		// アクセサリー受領
		public const int SCR_EXCURSION_GAUGE		= 0x40;		// 現地モードゲージ表示
		/// <summary>
		/// SCR_EXCURSION is another name for SCR_EXCURSION_GAUGE (0x40), not a separate code.
		/// </summary>
		public const int SCR_EXCURSION			= SCR_EXCURSION_GAUGE;
		public const int SCR_COME_INVITE			= 0x41;		// 客同士の部屋で、行われている招待を受ける場所へ行く
		public const int SCR_INVITE_FINISH		= 0x42;		// 客同士の部屋で、行われている招待の完了を告げ、最初の位置へ戻る
		public const int SCR_ASCEND_DESCENT		= 0x43;		// 二階へ上がる・二階から降りる
		public const int SCR_ROPE					= 0x44;		// 目的地対岸へ向かってロープクライム開始
		public const int SCR_CLIMB_UP				= 0x45;		// ロープを登る
		public const int SCR_CLIMB_DOWN			= 0x46;		// ロープを滑り降りる・非表示にする
		public const int SCR_EXCURSION_WAIT		= 0x47;		// 目的地で上陸した人
		public const int SCR_EXCURSION_RESULT		= 0x48;		// 結果を待つ
		public const int SCR_IMPRESSION			= 0x49;		// 印象
		// キャラクター用（アタリ判定なし）
		public const int SCR_CHIMPAN_GOLF			= 0x4a;		// チンパンゴルフ用スクリプト
		public const int SCR_CHIMPAN_SIT_BANANA	= 0x4b;		// バナナをたかりに行く人
		public const int SCR_CHIMPAN_STAND_BANANA	= 0x4c;		// バナナをたかられに行く人
		public const int SCR_BRIRILIN_STAND_SLEEP	= 0x4d;		// かいら 寝
		public const int SCR_BRIRILIN_SIT_SLEEP		= 0x4e;		// かいら 起
		// ミュージカルシステム用（アタリ判定なし）
		public const int SCR_SUNBATH_DRINK		= 0x4f;		// ドリンク（リゾート甲板）
		// 部屋の並び情報
		public const int QUEUETYPE_HOME			= 0;		// 部屋
		public const int QUEUETYPE_PICK_PUT		= 1;		// 取る置く
		public const int QUEUETYPE_LOBBY_IN		= 2;		// ロビー入室
		public const int QUEUETYPE_LOBBY_OUT		= 3;		// ロビー退出
		public const int QUEUETYPE_VISIT			= 4;		// 寄り道
		public const int QUEUETYPE_EMBARK			= 5;		// 出港要員並び位置
		public const int QUEUETYPE_EXCURSION		= 6;		// 現地要員並び位置
		public const int QUEUETYPE_WORKSHOP		= 7;		// ワークショップ
		// ターゲットの種類
		public const int TARGETTYPE_MODEL			= 0;		// モデルを目的地にしている
		public const int TARGETTYPE_POINT			= 1;		// 座標を目的地にしている

		// 現地作業のタイプ
		public const int EXCUR_HAPPY = 0;					// 喜屋武
		public const int EXCUR_EVENT = 1;					// 豊崎
		public const int EXCUR_COUNTRY = 2;				// 伊良部
		public const int EXCUR_WAIT = 3;					// 待機
		public const int EXCUR_END = 4;

		// 基礎速度
		public const float BASE_SPEED = 2.23f;			// お客さんの基礎移動速度（m/s)
		public const float DEFAULT_SPEED = 2.23f;			// スタッフの基礎移動速度（m/s）

		public const int SATISFACTION_RANK_MAX = 5;

		/// <summary>
		/// EXCURPARAM_ values index an excursion parameter array whose length is EXCURPARAM_END
		/// (3).
		/// </summary>
		public const int EXCURPARAM_QUALITY = 0;
		public const int EXCURPARAM_CHARGE = 1;
		public const int EXCURPARAM_AFFINITY = 2;
		public const int EXCURPARAM_END = 3;

		// ATM
		public const int ATM_MIN = 5000;
		public const int ATM_RATE = 20;	// 100を20倍した額＝2000

		// エンチャント回復タイプ
		public const int ENCHANT_MONEY = 0;
		public const int ENCHANT_SPEEDUP = 1;

		// 節目演出
		public const int VISITP_FACILITY = 0;
		public const int VISITP_MORNING = 1;
		public const int VISITP_NIGHT = 2;
		public const int VISITP_COUNT = 3;
		public const int VISITP_GROUP = 4;
		public const int VISITP_WAIT = 5;
		/// <summary>
		/// Each row holds six ints in the order given by the header comment: model id, norm,
		/// satMax, cost, starHonor, visitTime. For example, the first row gives model 136 a
		/// visitTime of 180.
		/// </summary>
		static readonly int[][] VISIT_PARAM = new int[][] {
			// mdlId,norm,satMax,cost, starHonor, visitTime	// name
			new int[] { 136, 90, 100, 16, 0, 180},				// エバベーカリー
			new int[] { 134, 100, 20, 20, 0, 180},				// 花の舟
			new int[] { 129, 100, 100, 18, 0, 270},				// 喜屋武ホール月/夜
			new int[] { 76, 100, 100, 14, 0, 240},				// ヒルズ緑地
			new int[] { 16, 100, 100, 1, 150, 540},				// よろず屋　普通20F
			new int[] { 77, 30, 100, 1, 150, 540},				// てんぷら　絶双83F
			new int[] { 56, 70, 100, 2, 150, 450},				// 宮古居酒屋　やまと
			new int[] { 4, 100, 100, 1, 10, 450},				// レストラン　イタリア　４
			new int[] { 133, 40, 100, 1, 300, 630},				// トロピカルバー
			new int[] { 138, 20, 100, 1, 150, 630},				// 竜宮テラス３５
			new int[] { 3, 100, 100, 1, 0, 540},				// 大人百貨店
			new int[] { 65, 100, 100, 2, 0, 540},				// ベイブリオン
			new int[] { 131, 100, 100, 2, 100, 450},			// スパークリオン
			new int[] { 132, 100, 50, 1, 100, 540},				// タラソテラピーサロン
			new int[] { 30, 90, 100, 2, 50, 360},				// 喫茶レストランげんしょうてい
			new int[] { 55, 100, 70, 1, 100, 540},				// マッサージ　SPA
			new int[] { 53, 100, 50, 1, 200, 450},				// チケット売り場　ラグーン甲板レベル①・２
			new int[] { 31, 100, 40, 1, 300, 540},				// スポーツサロン　コーブ２階２④
			new int[] { 54, 80, 100, 2, 200, 360},				// ショップ　港　24
			new int[] { 58, 40, 100, 2, 100, 360},				// デバ地下　フジ　、ヨーカド　リゾ７９，７７和
			new int[] { 59, 30, 100, 1, 150, 540},				// ブティック　マチネ平和　リゾ７５
			new int[] { 60, 20, 100, 1, 150, 540},				// ブティック　ルール東良平和リゾ７２
		};

		// 静的変数
		public static int[][] TIME = JTool.MakeArray<int[][]>(100, 2);
		/// <summary>
		/// Rows are picked by position: row 0 is labelled ship, row 1 car, row 2 helicopter, and
		/// each row is a base X and Y offset pair.
		/// </summary>
		public static readonly int[][] TRUNK_POS = new int[][] {
			// baseX, baseY
			new int[] { 19, 14},				// 船
			new int[] { 40, 3 },				// 車
			new int[] { 15, -6},				// ヘリ
		};

		/// <summary>
		/// These are static, so all Human instances share them, and every constructor reassigns
		/// them to the current singleton instances.
		/// </summary>
		private static main.AppData apdat_;			// アプリケーションデータクラスのインスタンスを入れる
		private static Canvas canvas_;			// キャンバスクラスのインスタンスを入れる

		// --------------------
		// 変数
		public Map map_;						// ひとりひとりが現在いる場所
		/// <summary>
		/// _init fills this from the saved ID counter.
		/// </summary>
		public int id_;							// 実行時に一時的に割り当てられるID
		public int characterIndex_;				// キャラクター別パラメータ
		public int type_;						// キャラクタータイプ enum TYPE_HUMAN 参照
		/// <summary>
		/// Logical position in map units; drawing does not read these directly but uses
		/// drawX_/drawY_, which RecordPosition derives from them.
		/// </summary>
		public float x_, y_;					// マップ上の位置（単位：m）
		public int h_;							// 題意の数値（今の所は使いどころナシ）
		public int deck_;						// デッキ
		public float vx_, vy_;					// 移動ベクトル
		public int dir_;						// キャラの向き
		public int frame_;						// 汎用フレームカウント
		/// <summary>
		/// Bit set made of the FLAG_ constants above.
		/// </summary>
		public int flag_;						// フラグ
		public int money_;						// 所持金
		public int order_;						// 注文結果（ステート遷移前後に使う一時置き場のため、同期などは想定しない）
		public int headDir_;					// 首の向き（注文カウンター前等に使用する）
		public int auraLevel_;					// オーラ虹現在発光している色の数
		public int auraTime_;					// オーラ虹表示が終わるまでの待機時間
		public int exchange_;					// アクセサリー中身
		public int exchangeDeciaml_;			// 交換所得用小数点以下
		public int satisfaction_;				// 満足度
		public int continuousVisit_;			// 連続視認時間（どのくらいの時間ずっと視認してもらっているか）
		public int rope_;						// ロープ数
		public int atriumFromDeck_;				// アトリウムエレベーター
		public int atriumToDeck_;

		public int addSatisfactionValue_;		// 満足度で演出上変動する分（アクションによる）　３の場合の演出は４秒ごとにひとつずつ点灯させていくイメージ
		public int addSatisfactionFrame_;		// ４秒周期カウンター
		public int estimation_;					// アンケートの結果
		public int estimationMax_;

		/// <summary>
		/// Rounded average of the last few recorded positions, recomputed on every RecordPosition
		/// call, so the sprite can lag the logical position by a few records.
		/// </summary>
		public int drawX_, drawY_;				// 描画座標
		public int[] lastOnMapChip_;			// 直近の踏んだ衝突より
		public Building home_;					// 所属する部屋
		public Building workshop_;				// 所属するワークショップ
		public Building visit_;					// 寄り道のターゲット
		public Building reserve_;				// 予約室（チェックインまでの情報）
		public int lodgingDaysMax_;				// 最大宿泊日数
		public int lodgingDays_;				// とりあえず放置ゲームをする日数に置いておく（宿泊人が外プレイしたら増やしてく）
		public int wakeupTime_;					// お客さんが起きる時間帯（0b111111）
		public int bedtime_;					// お客さんが寝る時間帯（0b111111）
		public int inviteInvest_;				// 客同士で部屋を行き来する行動で、リターンの小さい方	判定は 1 = 自分の方が大きい
		public int lastVisitModel_;				// 最後に行った寄り道
		public int visitNode_;					// 寄り道中の誰か(※主に特殊ラインから作るロジック)

		public bool draw_;						// 強制非表示用
		public int visitTotalTime_;				// 現地滞在時間
		public int visitTime_;					// 複数の場所を並行して移動するときに使うため局所化できない
		public int[][] paintInfo_ = JTool.MakeArray<int[][]>(3, 9);	// かぶせた人間
		public int traceRecordIndex_;			// 追尾用
		public int traceRecordNum_;
		public int[][] traceRecords_;
		public Human follow_;					// 追跡対象（ペア用追尾）
		public int followIndex_;
		public java.util.Vector followers_;
		public Human vehicle_;					// 車（移動手段）
		public int[] visitWait_;				// 寄り道で次以降所望に変わる時間
		public int workType_;					// お客さん行動パターン
		public int customerType_;				// お客さんタイプ
		public java.util.Vector actionRecord_;			// 取った行動の記録
		/// <summary>
		/// Holds one of the STATE_ values; _init sets it through ChangeState(STATE_NORMAL).
		/// </summary>
		public int state_;						// 現在実行しているスクリプト種

		public int fukidashiTime_, fukidashiTimeMax_, fukidashiNo_, fukidashiDelay_;	// 吹き出し関連
		public int drawFukidashiTime_, drawFukidashiTimeMax_, drawFukidashiNo_;			// 吹き出し関連（ロジックが外に公開している状態と現在描画している状態にラグを持たせて演出を入れる用）
		public java.util.Vector script_;					// 現在実行中のスクリプト
#pragma warning disable 0219,0414
		/// <summary>
		/// The two constructors start this and insertScriptIndex_ at -1.
		/// </summary>
		private int overwriteSeb_;				// スクリプト上書き用シーケンス番号
		private int insertScriptIndex_;			// スクリプト挿入位置
		/// <summary>
		/// Ring buffer of recent (x, y) pairs: positionIndex_ is the next slot to write, and
		/// positionListNum_ counts the filled slots, capped at the buffer length.
		/// </summary>
		private int positionIndex_;				// 直前数フレームの位置記録
		private int positionListNum_;
		private float[][] positionList_;
		public int queueModelId_;				// 並んだアイテムのモデルID
		public int queueType_;				// 並びタイプ
		public int queueXi_, queueYi_;			// 並んだ位置
		public int queueDirection_;				// 並んだ向き
		public int queueIndex_;					// 並んだアイテムの通し番号
		public int queueBaseNode_;			// 並び
		public int queueThisNode_;			// 行動する事指向する商品棚
		public int targetType_;					// 目的地のタイプ
		public int targetMap_;					// 目的地のマップ
		public int targetDeck_;					// 目的地
		public int targetX_, targetY_;			// 目的地座標（真ん中下にある距離計測点）
		public data.ChipModel targetModel_;		// 取る物
		public int debug_ = -1;					// デバッグポイント
		public int[] excursionResult_;			// 現地作業結果
		public int paintNum_;					// paintInfo上書き数（誰かが被せている事を示す目安）
		public int paintCalcOffsetX_;			// おぶう：おぶわれるどちらかが方向計算したオフセットを記録しておく
		public int paintCalcOffsetY_;
		public int headCenterX_;				// 背負われる側の頭の中心
		public int headTopY_;					// 背負われる側の頭の頂点

		public Building excursion_;				// 現地作業先
		public int[] excursionParam_;			// 異色、起、承、転、結
		public int paySatisfactionWait_;		// 支払い時の満足度増減値
		public int payMoneyWait_;				// 支払い時のお金
		public int clothingWait_;				// 着替え可能フレーム
		public int enchant_;					// エンチャント回復タイプ
		public int enchantTime_;				// エンチャント回復時間

		private static int[] action_priority;

		// デシリアライズ用
		int deserializeWorkshopMap_;
		int deserializeWorkshop_;
		int deserializeHomeMap_;
		int deserializeHome_;
		int deserializeVisitMap_;
		int deserializeVisit_;
		int deserializeReserveMap_;
		int deserializeReserve_;
		int deserializeExcursion_;
		int deserializeVehicle_;
		int deserializeFollow_;
		int[] deserializeFollowers_;

		private int[] moveStart_tmp = new int[2];

		// --------------------
		// 可視化処理

		public Human(Map map){
			// This constructor sets only the map and the -1 defaults. It does not call _init, so
			// id_, script_, actionRecord_, visitWait_ and positionList_ keep their default values
			// (zero or null) here.
			apdat_ = main.AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			map_ = map;
			overwriteSeb_ = -1;
			fukidashiNo_ = -1;
			drawFukidashiNo_ = -1;
			insertScriptIndex_ = -1;
			enchant_ = -1;
		}

		/// <summary>
		/// Full construction path: store the singletons, then _init does the ID allocation and
		/// field reset.
		/// </summary>
		public Human(Map map,int type,int charaIndex){
			apdat_ = main.AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			_init(map,type,charaIndex);
		}
		// 初期化
		void _init(Map map,int type,int charaIndex){
			// The character takes the current counter value, and the loop then advances the
			// counter to the next value no live human uses. Example: counter 7, with humans 8 and
			// 9 present, gives id_ = 7; the loop tries 8 (taken), then 9 (taken), then 10 (free),
			// and leaves 10 saved for the next call.
			id_ = apdat_.save_.ints[14];
			// 既存のキャラと重ならない次のIDを探す
			while (true) {
				// The modulo wraps the counter at int.MaxValue: when the counter is int.MaxValue -
				// 1, the next value is int.MaxValue % int.MaxValue = 0, so it never goes negative.
				apdat_.save_.ints[14] = (apdat_.save_.ints[14] + 1) % int.MaxValue;
				bool unique = true;
				for (int i=0;i<apdat_.allHumans_.Size() && unique;i++) {
					Human other = (Human)apdat_.allHumans_.ElementAt(i);
					if (other.id_ == apdat_.save_.ints[14]) unique = false;
				}
				if (unique) break;
			}
			// Per-character data chosen by charaIndex; here it only supplies the starting money_.
			data.Character cdt = apdat_.characters_[charaIndex];
			map_ = map;
			characterIndex_ = charaIndex;
			fukidashiNo_ = -1;
			drawFukidashiNo_ = -1;
			type_ = type;
			overwriteSeb_ = -1;
			dir_ = DIR_DOWN;
			script_ = new java.util.Vector();
			insertScriptIndex_ = -1;
			lodgingDaysMax_ = 0;
			lodgingDays_ = 0;
			inviteInvest_ = -1;
			lastVisitModel_ = -1;
			order_ = -1;
			headDir_ = -1;
			auraLevel_ = 0;
			auraTime_ = -1;
			exchange_ = 0;
			exchangeDeciaml_ = 0;
			satisfaction_ = 0;
			money_ = cdt.GetMoney();
			rope_ = 0;
			enchant_ = -1;
			// These three calls run before actionRecord_, visitWait_ and positionList_ are
			// allocated below, so they run while those fields are still unset.
			ClearQueue();
			ClearTarget();
			ChangeState(STATE_NORMAL);
			actionRecord_ = new java.util.Vector();
			// One wait slot per entry of the visit model table, so visitWait_ can be indexed in
			// parallel with that table.
			visitWait_ = new int[apdat_.visitModelTable_.Length];
			// _setup runs last and records the current x_, y_. For a new character these are still
			// 0, so drawX_/drawY_ start at 0 until SetPosition is called.
			_setup();
		}

		// 位置設定
		public void SetPosition(float x, float y, int dir) {
			// Resetting the index and count throws away the old history, so the average restarts
			// from the new position alone. A teleport then draws at the target at once, not
			// smoothed from the previous place.
			x_ = x;
			y_ = y;
			dir_ = dir;
			positionIndex_ = 0;
			positionListNum_ = 0;
			RecordPosition();
		}

		// 位置セットアップ
		void _setup(){
			// Both branches allocate four (x, y) slots, so vehicles and other characters average
			// over the same four most recent records.
			if ( type_ == TYPE_VEHICLE) {
				positionList_ = JTool.MakeArray<float[][]>(4, 2);
			} else {
				positionList_ = JTool.MakeArray<float[][]>(4, 2);
			}
			positionIndex_ = 0;
			positionListNum_ = 0;
			RecordPosition();
		}

		// 便宜上現在位置の記録用
		public void RecordPosition() {
			// Write the newest sample, then advance the ring. (positionIndex_ + Length - i - 1) %
			// Length walks backwards from the newest entry over the filled slots. Example: stored
			// x values 10, 11, 12, 13 average to 11.5.
			positionList_[positionIndex_][0] = x_;positionList_[positionIndex_][1] = y_;positionListNum_++;
			if (positionListNum_ > positionList_.Length) positionListNum_ = positionList_.Length;
			positionIndex_ = (positionIndex_ + 1) % positionList_.Length;
			float x = 0f, y = 0f;
			for (int i=0;i<positionListNum_;i++) {
				x += positionList_[(positionIndex_ + positionList_.Length - i - 1) % positionList_.Length][0];
				y += positionList_[(positionIndex_ + positionList_.Length - i - 1) % positionList_.Length][1];
			}
			if (positionListNum_ > 0) {
				x /= positionListNum_;
				y /= positionListNum_;
			}
			// hack:裏側のマップ端ワープでカウンターが飛んだ時はワープ現象で対応しとく
			float MAX = 6;
			if (type_ == TYPE_VEHICLE) MAX = 100;
			float dx = x - x_;
			if (dx < -MAX || dx > MAX) x = x_;
			float dy = y - y_;
			if (dy < -MAX/2 || dy > MAX/2) y = y_;
			// hack : 正値・負値で丸め方向が変わる対応
			dx = x - (int)x;
			if (dx >= 0.5f) x++;
			if (dx <= -0.5f) x--;
			dy = y - (int)y;
			if (dy >= 0.5f) y++;
			if (dy <= -0.5f) y--;
			drawX_ = (int)x;
			drawY_ = (int)y;
		}

		/// <summary>
		/// Two-argument shorthand that forwards to the three-argument overload with 0 as the last
		/// argument.
		/// </summary>
		public void AddCommandMove(int x, int y)
		{
			AddCommandMove(x, y, 0);
		}
	}
}
