/*
 * Holds one facility chip's fixed definition, parsed from a single tab-separated record, together
 * with its per-game state. Load reads the columns in a fixed order, attaches node positions from
 * NODE_DATA or a single default node, and groups those nodes by type into nodeTable_. NewGame must
 * run after Load and after AppData's item, bonus and resource tables exist: it resets the game
 * state and builds lookup tables from those shared tables. Serialize and Deserialize write and
 * read the save state in the same order, and a second block is present only when Check(FLAG_VISIT)
 * holds. The getters add the extra_ bonuses to the parsed base values.
 */
using System;

using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.util;

using java.io;

using main;

namespace data {

	// 施設チップのクラス
	// チップはルールやシミュレートでも参照されるデータ
	public class ChipModel : BaseData {

		// =============================================

		/** 「未発見」の状態 */
		public const int STATE_UNFINDED = 0;
		/** 「発見」の状態 */
		public const int STATE_FINDED = 1;

		/** 環境カテゴリ */
		public const int CATEGORY_ENVIRONMENT = 0;
		/** 施設カテゴリ */
		public const int CATEGORY_FACILITY = 1;
		/** お店カテゴリ */
		public const int CATEGORY_SHOP = 2;

		/** フラグ: プレイヤーが建てるか */
		public const int FLAG_INIT = 0x0001;
		/** フラグ: 建設不可か */
		public const int FLAG_LOWEST = 0x0002;
		/** フラグ: フロア拡張が必要か */
		public const int FLAG_EXPOSURE = 0x0004;
		/** フラグ: 解体が発生するか */
		public const int FLAG_DESTRUCT = 0x0008;
		/** フラグ: 選択可能か */
		public const int FLAG_SELECT = 0x0010;
		/** フラグ: 特定使用可能か */
		public const int FLAG_UNIQUE = 0x0020;
		/** フラグ: 合成可能か */
		public const int FLAG_MERGE = 0x0040;
		/** フラグ: 特定設定へ固定化可能か */
		public const int FLAG_CONTINUE = 0x0080;
		/** フラグ: 灯り設置した場合客数が増えるか */
		public const int FLAG_LIGHT = 0x0100;
		/** フラグ: 2F建設可能か */
		public const int FLAG_BUILDING = 0x0200;
		/** フラグ: 1F建設可能か */
		public const int FLAG_GROUND = 0x0400;
		/** フラグ: 解体時に残骸が発生する */
		public const int FLAG_DESTRUCT_DUST = 0x0800;
		/** フラグ: 照明 */
		public const int FLAG_LAMP = 0x1000;
		/** フラグ: 室内 */
		public const int FLAG_INDOOR = 0x2000;
		/** フラグ: 訪問客数ボーナスタイプ */
		public const int FLAG_VISIT = 0x4000;
		/** フラグ: 道路配置不可地形 */
		public const int FLAG_ROAD_CHECK = 0x8000;
		/** フラグ: 未発見時配置可能（船内限定） */
		public const int FLAG_BUILD_ENABLE = 0x10000;
		/** フラグ: 宿泊客数 */
		public const int FLAG_LODGING_CUSTOMER = 0x20000;
		/** フラグ: 数値参照: ４F、強制展開 */
		public const int FLAG_GARDEN = 0x40000;
		/** フラグ: 海壁 */
		public const int FLAG_SEA = 0x80000;
		/** フラグ: フロア展開に影響しない壁 */
		public const int FLAG_WALL = 0x100000;
		/** フラグ: フロア展開に影響するが影響しない壁 */
		public const int FLAG_FOCUS_WALL = 0x200000;
		/** フラグ: 階段吹き抜け */
		public const int FLAG_STAIRWELL = 0x400000;
		/** フラグ: 階段絶壁 */
		public const int FLAG_STAIRWAY = 0x800000;
		/** フラグ: 風 */
		public const int FLAG_WIND = 0x1000000;
		/** フラグ: 照明が２Fからの光を遮らない */
		public const int FLAG_LWINDOW_REMOVE = 0x2000000;
		/** フラグ: ２Fが１Fからの光を遮らない */
		public const int FLAG_UWINDOW_REMOVE = 0x4000000;
		/** フラグ: 施設模様を表示している間点滅しない */
		public const int FLAG_IMPORTANT = 0x8000000;

		/** タイプ: 客室 */
		public const int TYPE_GUEST_ROOM = 0;
		/** タイプ: じゅうたん */
		public const int TYPE_CARPET = 1;
		/** タイプ: 絵 */
		public const int TYPE_PICTURE = 2;
		/** タイプ: レストラン */
		public const int TYPE_DINING = 3;
		/** タイプ: 渡り廊下 */
		public const int TYPE_GANGWAY = 4;
		/** タイプ: 渡り廊下・接続数（渡り廊下に該当する特殊設定を設定したチップ全てを扉として扱う） */
		public const int TYPE_GANGWAY_LINK = 5;
		/** タイプ: ゲート */
		public const int TYPE_GATE = 5;
		/** タイプ: 壁 */
		public const int TYPE_WALL = 6;
		/** タイプ: ドリンク */
		public const int TYPE_DRINK = 7;
		/** タイプ: 宴会場 */
		public const int TYPE_BANQUET_HALL = 8;
		/** タイプ: 玄関 */
		public const int TYPE_ENTRANCE = 9;
		/** タイプ: 大浴場 */
		public const int TYPE_BATHHOUSE = 10;
		/** タイプ: トイレ */
		public const int TYPE_REST_ROOM = 11;
		/** タイプ: マッサージ用の椅子 */
		public const int TYPE_MASSAGE_CHAIR = 12;
		/** タイプ: 屋台のカウンター */
		public const int TYPE_OUT_COUNTER = 13;
		/** タイプ: ショップ */
		public const int TYPE_SHOP = 14;
		/** タイプ: 湯船 */
		public const int TYPE_BATHTUB = 15;
		/** タイプ: 階段（温泉の移動に使用する） */
		public const int TYPE_STAIRWAY = 16;
		/** タイプ: 龍亀の間の舳先の甲板（移動できないが出現場所として使用できる） */
		public const int TYPE_BOW_DECK = 17;
		/** タイプ: エレベーター */
		public const int TYPE_ELEVETOR = 18;
		/// <summary>
		/// These aliases reuse the values of other constants, so both names compare equal; for
		/// example, TYPE_STAIR is 16, the same as TYPE_STAIRWAY.
		/// </summary>
		public const int TYPE_STAIR = TYPE_STAIRWAY;
		public const int TYPE_GROUND = TYPE_CARPET;
		public const int TYPE_WALLPAPER = TYPE_PICTURE;
		public const int MASK_FLAG_WALLPAPER = FLAG_CONTINUE;
		public const int STATE_NEW = STATE_UNFINDED;
		public const int STATUS_ALIVE = FLAG_EXPOSURE;
		/// <summary>
		/// ID_DINING's value of 138 is also one of the chip ID keys in NODE_DATA.
		/// </summary>
		public const int ID_GANGWAY_IN = 137;
		public const int ID_DINING = 138;

		/** データID: 番台の性別 */
		public const int DATA_BATH_GENDER = 0;
		/** データID: 番台の最大客数 */
		public const int DATA_BATH_CAPACITY = 1;
		/** データID: 大浴場の性別 */
		public const int DATA_BATHHOUSE_GENDER = 0;
		/** データID: ATMの比率 */
		public const int DATA_ATM_RATIO = 0;
		/** データID: 客室のランク */
		public const int DATA_ROOM_RANK = 0;
		/** データID: 渡り廊下の特殊設定の種類 */
		public const int DATA_GANGWAY_LINKTYPE = 0;

		/*
		 * ノードデータ
		 * 先頭はチップID、以降は各ノードのパラメータ（ノードIDを除く）
		 */
		static readonly int[][][] NODE_DATA = new int[][][] {
					new int[][] {
						new int[]{16},
						new int[]{0, 41, -7, 2, 0, -4, 0, 11, -1, 1, 2},
						new int[]{0, 11, 8, 0, 0, -4, 0, 9, -1, 0, 0}},
					new int[][] {
						new int[]{2},
						new int[]{0, 21, 12, 1, 0, -5, 1, 10, -1},
						new int[]{1, 20, 10, 2, 0, -4, 1, 66, -1},
						new int[]{2, 20, 10, 2, 0, -4, 1, 11, -1}},
					new int[][] {
						new int[]{28},
						new int[]{0, 18, 9, 1, 0, -4, 0, 10, -1},
						new int[]{1, 41, -1, 2, 0, -4, 0, 66, -1},
						new int[]{2, 41, -1, 2, 0, -4, 0, 11, -1}},
					new int[][] {
						new int[]{46},
						new int[]{0, 50, 1, 2, 0, -4, 0, 11, -1},
						new int[]{1, 20, -12, 2, 0, -4, 0, 66, -1},
						new int[]{2, 20, -12, 2, 0, -4, 0, 11, -1}},
					new int[][] {
						new int[]{133},
						new int[]{0, 6, 6, 0, 0, 0, 0, 1, -1},
						new int[]{0, 38, 6, 3, 0, 0, 0, 4, -1}},
					new int[][] {
						new int[]{136},
						new int[]{0, 23, 14, 3, 0, -4, -1, 12, -1}},
					new int[][] {
						new int[]{138},
						new int[]{0, -23, -8, 0, 0, -2, 0, 9, -1, 1, 1},
						new int[]{0, -5, 1, 0, 0, -2, 0, 9, -1, 0, 3, 2, 1},
						new int[]{0, 13, 10, 0, 0, -2, 0, 9, -1, 1, 3}},
					new int[][] {
						new int[]{3},
						new int[]{0, 0, -1, 3, 0, -2, 1, 34, -1}},
					new int[][] {
						new int[]{77},
						new int[]{0, 31, -8, 3, 0, -4, 0, 12, -1, 1, 2},
						new int[]{0, 18, -2, 3, 0, -4, 0, 12, -1, 0, 0}},
					new int[][] {
						new int[]{131},
						new int[]{0, 26, -1, 2, 0, 0, 0, 52, -1, 1, 2},
						new int[]{0, 14, 7, 2, 0, 0, 0, 52, -1, 0, 0}},
					new int[][] {
						new int[]{134},
						new int[]{0, 18, 12, 2, 0, -2, 0, 25, -1}},
					new int[][] {
						new int[]{132},
						new int[]{0, 18, 11, 0, 0, 0, 0, 17, -1},
						new int[]{0, 4, 0, 0, 0, 0, 0, 17, -1}},
					new int[][] {
						new int[]{76},
						new int[]{0, 22, 11, 3, 0, 0, 0, 4, -1}},
					new int[][] {
						new int[]{143},
						new int[]{0, 25, 1, 0, 0, -2, 0, 9, -1},
						new int[]{0, 35, 6, 0, 0, -2, 0, 9, -1},
						new int[]{0, 12, 8, 0, 0, -2, 0, 9, -1},
						new int[]{0, 22, 13, 0, 0, -2, 0, 9, -1},
						new int[]{1, 55, -2, 2, 0, 0, 0, 3, -1}},
					new int[][] {
						new int[]{4},
						new int[]{0, 3, -3, 3, 0, 0, 0, 4, -1},
						new int[]{0, 43, -4, 0, 0, 0, 0, 1, -1},
						new int[]{0, 24, 9, 0, 0, 0, 0, 1, -1},
						new int[]{1, 32, -10, 3, 0, 0, 0, 4, 1}},
					new int[][] {
						new int[]{30},
						new int[]{0, 20, -3, 1, 0, -2, 0, 10, -1, 1, 2},
						new int[]{0, 8, 3, 1, 0, -2, 0, 10, -1, 0, 0}},
					new int[][] {
						new int[]{129},
						new int[]{0, 22, 11, 2, 0, 0, 0, 3, -1}},
					new int[][] {
						new int[]{55},
						new int[]{0, 43, 2, 3, 0, -1, 0, 4, -1, 1, 2},
						new int[]{0, 24, 11, 3, 0, -1, 0, 4, -1, 0, 0}},
					new int[][] {
						new int[]{54},
						new int[]{0, 5, 2, 0, 0, -4, 100, 56, -1, 1, 1},
						new int[]{0, 19, 9, 0, 0, -4, 100, 56, -1, 0, 3}},
					new int[][] {
						new int[]{58},
						new int[]{0, 23, 12, 0, 0, -4, 0, 9, -1}},
					new int[][] {
						new int[]{59},
						new int[]{0, -4, 5, 0, 0, -4, 0, 9, -1, 1, 1},
						new int[]{0, 8, 11, 0, 0, -4, 0, 9, -1, 0, 3}},
					new int[][] {
						new int[]{60},
						new int[]{0, 46, -2, 3, 0, -4, 0, 12, -1, 1, 2},
						new int[]{0, 34, 4, 3, 0, -4, 0, 12, -1, 0, 0}},
					new int[][] {
						new int[]{53},
						new int[]{0, 0, -6, 1, 0, 0, 0, 2, -1, 1, 1},
						new int[]{0, 22, 5, 1, 0, 0, 0, 2, -1, 0, 0}},
					new int[][] {
						new int[]{65},
						new int[]{0, 31, 8, 2, 0, -4, 0, 66, -1}},
					new int[][] {
						new int[]{31},
						new int[]{0, 37, 1, 3, 0, 0, 0, 4, -1},
						new int[]{0, -20, -13, 1, 0, 0, 0, 2, -1}},
					new int[][] {
						new int[]{56},
						new int[]{0, -7, 3, 0, 0, -4, 0, 9, -1, 1, 1},
						new int[]{0, 7, 10, 0, 0, -4, 0, 9, -1, 0, 3}},
					new int[][] {
						new int[]{66},
						new int[]{0, 26, 11, 3, 0, 0, 0, 4, -1}}};
		/** 劇場わだちで出現するダンサーのパラメータ */
		public static readonly int[][][] THEATER_DANCERS_PARAM = new int[][][] {
				new int[][] {
					new int[]{5},
					new int[]{0, 0, 0},
					new int[]{22, 11, 0},
					new int[]{44, 22, 0}},
				new int[][] {
					new int[]{5},
					new int[]{0, 0, 1},
					new int[]{22, 11, 1},
					new int[]{44, 22, 1}},
				new int[][] {
					new int[]{5},
					new int[]{-6, -3, 3},
					new int[]{11, 6, 2},
					new int[]{28, 15, 3},
					new int[]{45, 24, 2}},
				new int[][] {
					new int[]{5},
					new int[]{0, 0, 4},
					new int[]{22, 11, 6},
					new int[]{44, 22, 5}},
				new int[][] {
					new int[]{5},
					new int[]{0, 0, 7},
					new int[]{22, 11, 8},
					new int[]{44, 22, 9}},
				new int[][] {
					new int[]{5},
					new int[]{0, 0, 10},
					new int[]{22, 11, 10},
					new int[]{44, 22, 10}},
				new int[][] {
					new int[]{5},
					new int[]{10, -5, 11},
					new int[]{32, 6, 14},
					new int[]{54, 17, 15},
					new int[]{7, 8, 12},
					new int[]{29, 19, 13}}};

		/** 初期パラメータ: 寝具に対するオフセット */
		public static readonly int[][][] BEDS = new int[][][] {
									new int[][] {
										new int[]{7, -7}},
									new int[][] {
										new int[]{28, -18}},
									new int[][] {
										new int[]{3, -27}}};

		/** 愛度１単位 */
		public const int AFFINITY_UNIT = 5;
		/** 愛度最大 */
		public const int AFFINITY_MAX = 50;

		/** ノードID */
		public const int NODE_ID = 0;
		/** ノードタイプ */
		public const int NODE_TYPE = 1;
		/** ノード座標X */
		public const int NODE_X = 2;
		/** ノード座標Y */
		public const int NODE_Y = 3;
		/** ノード方向 */
		public const int NODE_DIR = 4;
		/** ノードX座標オフセット */
		public const int NODE_OFSX = 5;
		/** ノードY座標オフセット */
		public const int NODE_OFSY = 6;
		/** ノードオフセットのサンプル方向 */
		public const int NODE_OFSD = 7;
		/** ノード設置動作時間 */
		public const int NODE_SEB = 8;
		/** ノードキュー用方向 */
		public const int NODE_QUEUE_DIR = 9;
		/** ノードのトーク用設置座標 */
		public const int NODE_ARG_TALK_NODE = 10;
		/** ノードのトーク用向き */
		public const int NODE_ARG_TALK_DIR = 11;

		/** ソート用インデックス */
		public int sort_;
		/** 表示名 */
		public string name_;
		/** タグ */
		public string tag_;
		/** 名称変更の種類 */
		public int type_;
		/** カテゴリ */
		public int category_;
		/** 設置時動作時間 */
		public int seb_;
		/** 画像フレーム */
		public int frame_;
		/** 行列の種類 */
		public int queueType_;
		/** 診察の種類 */
		public int examType_;
		/** 名称 */
		public string namingHeader_;
		/** 名称:番号の種類 */
		public int namingNumType_;
		/** 名称 */
		public string namingFooter_;
		/** 広さ計算用幅 */
		public int sizeWidth_;
		/** 広さ計算用高さ */
		public int sizeHeight_;
		/** 移動禁止データのフレーム対応表 */
		public int[][] moveMapFrames_;
		/** 移動禁止データの本体 */
		public int[][][] moveMapCells_;
		/** 配置深度 */
		public int depth_;
		/** 中身が出現する位置が重なり合わない順序 */
		public int[] solidLayers_;
		/** 配置位置の高さ */
		public int height_;
		/** 利用時間 */
		public int useTime_;
		/** アニメーション間隔 */
		public int animationInterval_;
		/** 配置し始めの所有数（未発見の場合発見状態になる） */
		public int haveNum_;
		/** 説明文 */
		public string explain_;
		/** 表示名横幅 */
		public int cost1_;
		/** 必要建設資材、建設費等、必要空き容量 */
		public int cost2_;
		/** 販売値段 */
		public int price_;
		/** 管理費 */
		public int upkeep_;
		/** 撤去金額 */
		public int removal_;
		/** 建設完了までにかかる日数 */
		public int buildWait_;
		/** 料金（ユニット用の料金であり、実際に支払う料金を示しているわけではない） */
		int charge_;
		/** 料金・最大 */
		public int chargeMax_;
		/** 料金の最初の加算値 */
		int firstExtraCharge_;
		/** 雰囲気 */
		int quality_;
		/** 魅力・屋内 */
		int attractionIndoor_;
		/** 魅力・屋外 */
		int attractionOutdoor_;
		/** 元気・屋内 */
		int energyIndoor_;
		/** 元気・屋外 */
		int energyOutdoor_;
		/** 収益アップ回数 */
		public int climax_;
		/** 初期好感度 */
		public int[] firstAffinities_;
		/** 専用設定名 */
		public string specialSettingName_;
		/** 建設費用、客数等特殊データ */
		public int[] data_;
		/** 背景状態で表示するフレーム */
		int[] backgroundFrames_;
		/** 背景状態で表示しないフレーム */
		int[] spaceFrames_;
		/** 建設可能地点 */
		public int[] buildGrounds_;
		/** 結合先の施設 */
		public int jointMapChip_;
		/** 親施設 */
		public int parentMapChip_;
		/** 撤去時の追加処理 */
		public int[][] removalTermScript_;

		/** 追加料金 */
		public int extraCharge_;
		/** 追加雰囲気 */
		public int extraQuality_;
		/** 追加魅力 */
		public int extraAttraction_;

		/** 建設経過日数 */
		public int buildCount_;
		/** 利用数 */
		public int useNum_;
		/** アイテムの効力の発生数 [アイテムID] */
		public sbyte[] itemUseNum_;

		/** 不思議玉で不思議な効力のあるアイテムの種類数 [効力の種類] */
		public int[] efficacies_;

		/** 先月収益 */
		public int lastMonthProfit_;
		/** 今月収益 */
		public int thisMonthProfit_;
		/** 新規に発見されたときtrueになる */
		public bool new_;

		/** 状態 */
		public int state_;

		/** 好感度 */
		public short[] affinities_;

		/// <summary>
		/// Built by NewGame from spaceFrames_ and indexed by animation frame; an entry is true only
		/// for the listed frames. The array stays null until NewGame finds a Seb, and CheckSpace
		/// handles that case.
		/// </summary>
		public bool[] spaceTable_;

		/// <summary>
		/// Built by NewGame from backgroundFrames_ in the same way as spaceTable_. CheckBackground
		/// indexes it directly, so NewGame must have run and the frame must be in range.
		/// </summary>
		public bool[] backgroundTable_;

		/// <summary>
		/// Holds one move grid per animation frame. Frames that moveMapFrames_ does not list share
		/// the last grid in moveMapCells_.
		/// </summary>
		public int[][][] moveMapTable_;

		/** 特定の高さに配置しているかをチェックする */
		public bool checkHeight_;

		/** チップが専用設定になっているときに配置するアイテムの状態配列 */
		public int[] specialSettingItems_;

		// ノード

		/** ノード */
		public int[][] nodes_;
		/** ノードテーブル・最も若いリストが先頭に来るタイプ */
		public int[][][] nodeTable_;
		/** 最大登場数 */
		public int capacity_;

		/** 交差データが参照する配置できるアイテムの種類 [アイテムID, ...] */
		public int[] registEnableItems_;

		/** 立地ごとのボーナス・関連データ */
		public int[] locationTable_;
		/** 立地ごとのボーナス・加点内容・常時加算対象 */
		public int[] locationScore_;
		/** 立地ごとのボーナス・最高点・設定することを考慮した値 */
		public int locationMaxTotalScore_;


		/// <summary>
		/// The definition is parsed at once. The per-game fields stay at their defaults until
		/// NewGame runs.
		/// </summary>
		public ChipModel(int no, string src) {
			Load(no, src);
		}

		// スクリプトマネージャのリソース読み込み時に実行される
		public void Load(int no, string src) {
			// sort_ is the caller's position number, not a parsed column.
			sort_ = no;
			int index = 0;
			// Every column is taken in a fixed order through index++, so the data file's column
			// order must match these lines exactly. A record with too few columns fails with an
			// index error.
			string[] dat = StringUtil.Split(src, "\t");

			// id_ and flag_ are fields inherited from BaseData.
			id_ = java.lang.JInteger.ParseInt(dat[index++]);
			name_ = dat[index++];
			tag_ = dat[index++];
			type_ = java.lang.JInteger.ParseInt(dat[index++]);
			category_ = java.lang.JInteger.ParseInt(dat[index++]);
			seb_ = java.lang.JInteger.ParseInt(dat[index++]);
			frame_ = java.lang.JInteger.ParseInt(dat[index++]);
			queueType_ = java.lang.JInteger.ParseInt(dat[index++]);
			examType_ = java.lang.JInteger.ParseInt(dat[index++]);
			namingHeader_ = dat[index++];
			namingNumType_ = java.lang.JInteger.ParseInt(dat[index++]);
			namingFooter_ = dat[index++];
			sizeWidth_ = java.lang.JInteger.ParseInt(dat[index++]);
			sizeHeight_ = java.lang.JInteger.ParseInt(dat[index++]);
			// Row i lists the frames that use grid moveMapCells_[i], as NewGame maps them.
			moveMapFrames_ = AppData.GetInt2Array(dat[index++]);
			string moveMap = dat[index++];
			// An empty column gives zero grids. Otherwise each '@'-separated part becomes one 2D
			// grid.
			if (java.lang.StringEx.Length(moveMap) == 0) {
				moveMapCells_ = new int[][][]{};
			} else {
				string[] m = StringUtil.Split(moveMap, "@");
				moveMapCells_ = new int[m.Length][][];
				for (int i=0; i<moveMapCells_.Length; i++) {
					moveMapCells_[i] = AppData.GetInt2Array(m[i]);
				}
			}
			// For this id, the first parsed grid is replaced by a fixed 5x5 grid, so its record
			// must contain at least one grid.
			if (id_ == 116) {
				// 海フレームで舟の端にかかる場合の処理
				moveMapCells_[0] = new int[][]{new int[5],
														new int[]{0, 2, 2, 2, 0},
														new int[]{0, 2, 2, 2, 0},
														new int[]{1, 1, 1, 1, 1},
														new int[]{0, 1, 1, 1, 0}};
			}
			depth_ = java.lang.JInteger.ParseInt(dat[index++]);
			solidLayers_ = AppData.GetIntArray(dat[index++]);
			height_ = java.lang.JInteger.ParseInt(dat[index++]);
			useTime_ = java.lang.JInteger.ParseInt(dat[index++]);
			animationInterval_ = java.lang.JInteger.ParseInt(dat[index++]);
			haveNum_ = java.lang.JInteger.ParseInt(dat[index++]);
			explain_ = dat[index++];
			// Both costs are stored as one more than the column value; a column value of 0 becomes
			// 1.
			cost1_ = java.lang.JInteger.ParseInt(dat[index++]) + 1;
			cost2_ = java.lang.JInteger.ParseInt(dat[index++]) + 1;
			price_ = java.lang.JInteger.ParseInt(dat[index++]);
			upkeep_ = java.lang.JInteger.ParseInt(dat[index++]);
			removal_ = java.lang.JInteger.ParseInt(dat[index++]);
			buildWait_ = java.lang.JInteger.ParseInt(dat[index++]);
			charge_ = java.lang.JInteger.ParseInt(dat[index++]);
			chargeMax_ = java.lang.JInteger.ParseInt(dat[index++]);
			firstExtraCharge_ = java.lang.JInteger.ParseInt(dat[index++]);
			quality_ = java.lang.JInteger.ParseInt(dat[index++]);
			attractionIndoor_ = java.lang.JInteger.ParseInt(dat[index++]);
			attractionOutdoor_ = java.lang.JInteger.ParseInt(dat[index++]);
			energyIndoor_ = java.lang.JInteger.ParseInt(dat[index++]);
			energyOutdoor_ = java.lang.JInteger.ParseInt(dat[index++]);
			climax_ = java.lang.JInteger.ParseInt(dat[index++]);
			firstAffinities_ = AppData.GetIntArray(dat[index++]);
			specialSettingName_ = dat[index++];
			data_ = AppData.GetIntArray(dat[index++]);
			backgroundFrames_ = AppData.GetIntArray(dat[index++]);
			spaceFrames_ = AppData.GetIntArray(dat[index++]);
			buildGrounds_ = AppData.GetIntArray(dat[index++]);
			jointMapChip_ = java.lang.JInteger.ParseInt(dat[index++]);
			parentMapChip_ = java.lang.JInteger.ParseInt(dat[index++]);
			removalTermScript_ = EventData.ReadScript(dat[index++]);
			// flag_ is the last column, so any column added before it shifts every later read.
			flag_ = java.lang.JInteger.ParseInt(dat[index++]);

			// cost2_ is scaled by the footprint area. A column value of 9 on a 2x3 chip gives
			// (9+1)*6 = 60.
			cost2_ *= sizeWidth_ * sizeHeight_;

			// Adds the remainder minus one to the use time. With useTime 10 and interval 4, 10%4 =
			// 2, so the result is 10+2-1 = 11; with useTime 8 it is 8+0-1 = 7. This runs before
			// the clamp below, so a zero or negative interval leaves useTime_ unchanged.
			if (useTime_ > 1 && animationInterval_ > 0) {
				useTime_ += useTime_%animationInterval_ - 1;
			}
			// Brings the interval to at least 1 only after the use-time adjustment has already
			// used the raw value.
			if (animationInterval_ <= 0) {
				animationInterval_ = 1;
			}
			if (frame_ < 0) {
				// たまに用意しなくても良いケースを作っておきたくなるのでエラーにはしない感じに
				frame_ = 0;
			}

			// The first row of a NODE_DATA entry holds the chip ID. Each following row becomes a
			// node with its index prepended as NODE_ID, so column k of the row lands at index k+1.
			// For chip 133, the row {0,38,6,3,...} becomes {1,0,38,6,3,...}: NODE_TYPE 0, NODE_X
			// 38, NODE_Y 6, NODE_DIR 3. Only the first entry that matches is used.
			for (int i=0; i<NODE_DATA.Length; i++) {
				if (id_ == NODE_DATA[i][0][0]) {
					nodes_ = new int[NODE_DATA[i].Length-1][];
					for (int j=0; j<nodes_.Length; j++) {
						int[] node = NODE_DATA[i][j+1];
						nodes_[j] = new int[node.Length+1];
						nodes_[j][NODE_ID] = j;
						java.lang.JSystem.Arraycopy(node, 0, nodes_[j], 1, node.Length);
					}
					break;
				}
			}
			// A chip with no entry gets one default node of length 10: type 0 at (22,11), facing
			// direction 2, with every other parameter 0.
			if (nodes_ == null) {
				nodes_ = new int[1][];
				nodes_[0] = new int[10];
				nodes_[0][NODE_ID] = 0;
				nodes_[0][NODE_X] = 22;
				nodes_[0][NODE_Y] = 11;
				nodes_[0][NODE_DIR] = 2;
			}

			// The largest node type sets the number of buckets. Node types must be non-negative,
			// because they are used directly as indices.
			int max = 0;
			for (int i=0; i<nodes_.Length; i++) {
				if (max < nodes_[i][NODE_TYPE]) {
					max = nodes_[i][NODE_TYPE];
				}
			}
			// Nodes are bucketed by type, keeping their NODE_DATA order. Types with no nodes get
			// empty arrays. Chip 143 has four type-0 nodes and one type-1 node, so nodeTable_[0]
			// has length 4 and nodeTable_[1] has length 1.
			java.util.Vector[] tmps = new java.util.Vector[max+1];
			for (int i=0; i<tmps.Length; i++) {
				tmps[i] = new java.util.Vector();
			}
			for (int i=0; i<nodes_.Length; i++) {
				tmps[nodes_[i][NODE_TYPE]].AddElement(nodes_[i]);
			}
			nodeTable_ = new int[tmps.Length][][];
			for (int i=0; i<nodeTable_.Length; i++) {
				nodeTable_[i] = new int[tmps[i].Size()][];
				for (int j=0; j<nodeTable_[i].Length; j++) {
					nodeTable_[i][j] = (int[])tmps[i].ElementAt(j);
				}
			}
			// capacity_ counts only the type-0 nodes. It is 0 if a chip has none.
			capacity_ = nodeTable_[0].Length;
		}

		/// <summary>
		/// Resets the per-game values and rebuilds the tables that depend on AppData's item, bonus
		/// and resource data, all of which must already be loaded.
		/// </summary>
		public void NewGame() {
			// The extra charge starts at the parsed first value, so GetCharge first returns
			// charge_ + firstExtraCharge_.
			extraCharge_ = firstExtraCharge_;
			extraQuality_ = 0;
			extraAttraction_ = 0;

			buildCount_ = 0;
			lastMonthProfit_ = 0;
			thisMonthProfit_ = 0;
			new_ = false;
			state_ = STATE_UNFINDED;
			// A chip starts found when FLAG_INIT is set or it begins with owned copies. new_ stays
			// false, so such a chip is not marked as newly found.
			if (Check(FLAG_INIT) || haveNum_ > 0) {
				state_ = STATE_FINDED;
			}

			AppData gd = AppData.GetInstance();

			// One counter per item ID, sized to the current item table.
			itemUseNum_ = new sbyte[gd.itemData_.Length];

			// 専用設定対応表を作成する
			java.util.Vector tmps = new java.util.Vector();
			// Collects the indices of the items whose specialSettingFacility_ equals this chip's
			// id.
			for (int i=0; i<gd.itemData_.Length; i++) {
				if (gd.itemData_[i].specialSettingFacility_ == id_) {
					tmps.AddElement(new java.lang.JInteger(i));
				}
			}
			specialSettingItems_ = gd.IntegerVectorToIntAry(tmps);

			// 配置可能な種類を記録する
			tmps = new java.util.Vector();
			// Keeps an item only when SearchFacility finds this chip and the matching
			// relationRegist_ entry is nonzero.
			for (int i=0; i<gd.itemData_.Length; i++) {
				ItemData ds = gd.itemData_[i];
				int seachRet = ds.SearchFacility(id_);
				if (seachRet == -1 || ds.relationRegist_[seachRet] == 0) {
					continue;
				}
				tmps.AddElement(new java.lang.JInteger(i));
			}
			registEnableItems_ = gd.IntegerVectorToIntAry(tmps);

			// The first 8 entries are scaled by AFFINITY_UNIT and later entries are copied as they
			// are. Any negative result becomes 100. A value of 3 gives 15, and -1 gives -5, which
			// becomes 100.
			affinities_ = new short[firstAffinities_.Length];
			for (int i=0; i<affinities_.Length; i++) {
				if (i >= 8) {
					affinities_[i] = (short)firstAffinities_[i];
				} else {
					affinities_[i] = (short)(firstAffinities_[i] * AFFINITY_UNIT);
				}
				if (affinities_[i] < 0) {
					affinities_[i] = 100;
				}
			}

			// A seb_ below 1000 selects the chip resources. Otherwise the hull resources are used
			// with seb_%1000, so 1003 reads resHull_.seb[3]. GetResource and GetSeb use the same
			// split.
			Seb seb = null;
			if (seb_ < 1000) {
				seb = gd.resChip_.seb[seb_];
			} else {
				seb = gd.resHull_.seb[seb_%1000];
			}
			// When no Seb is found, the three frame tables and checkHeight_ are not assigned and
			// keep their earlier values.
			if (seb != null) {
				spaceTable_ = new bool[seb.GetMaxFrame()];
				// Each listed frame must be below GetMaxFrame(). The log reports a bad frame only
				// when Config.PRINT is set, and the store on the next line runs in every case.
				for (int i=0; i<spaceFrames_.Length; i++) {
					if (bririlin.common.cfg.Config.PRINT) {
						if (spaceTable_.Length <= spaceFrames_[i]) {
							Log.Info(name_ + "の隙間が範囲外:" +spaceFrames_[i]+"/"+spaceTable_.Length);
						}
					}
					spaceTable_[spaceFrames_[i]] = true;
				}

				backgroundTable_ = new bool[seb.GetMaxFrame()];
				for (int i=0; i<backgroundFrames_.Length; i++) {
					if (bririlin.common.cfg.Config.PRINT) {
						if (backgroundTable_.Length <= backgroundFrames_[i]) {
							Log.Info(name_ + "の背景が範囲外:" +backgroundFrames_[i]+"/"+backgroundTable_.Length);
						}
					}
					backgroundTable_[backgroundFrames_[i]] = true;
				}

				// Every frame first gets the last grid, then the frames listed in moveMapFrames_
				// are overwritten. With two grids and moveMapFrames_ {{0,1}}, frames 0 and 1 use
				// grid 0 and all others use grid 1. At least one grid must exist whenever
				// GetMaxFrame() is above 0.
				moveMapTable_ = new int[seb.GetMaxFrame()][][];
				for (int i=0; i<moveMapTable_.Length; i++) {
					moveMapTable_[i] = moveMapCells_[moveMapCells_.Length-1];
				}
				for (int i=0; i<moveMapFrames_.Length; i++) {
					for (int j=0; j<moveMapFrames_[i].Length; j++) {
						moveMapTable_[moveMapFrames_[i][j]] = moveMapCells_[i];
					}
				}
				// true when the second value of the Seb's bounding rect is negative.
				checkHeight_ = seb.GetBoundingRect()[1] < 0;
			}

			// Collects the bonus entries of type_ 0 whose facilities_ list contains this chip's
			// id.
			tmps = new java.util.Vector();
			for (int i=0; i<gd.bonusData_.Length; i++) {
				BonusData bd = gd.bonusData_[i];
				if (bd.type_ != 0) {
					continue;
				}
				if (AppData.SearchInteger(bd.facilities_, id_) != -1) {
					tmps.AddElement(new java.lang.JInteger(i));
				}
			}
			locationTable_ = gd.IntegerVectorToIntAry(tmps);
			locationScore_ = new int[locationTable_.Length];
			locationMaxTotalScore_ = 0;
			int locationGroupMax = -1;
			// Scores of ungrouped bonuses all add to the maximum total. For each group, only its
			// highest score counts; a group whose scores are all at or below 0 adds 0. Ungrouped
			// scores 3 and 2 plus a group holding 4 and 6 give 3+2+6 = 11.
			for (int i=0; i<locationTable_.Length; i++) {
				BonusData bd = gd.bonusData_[locationTable_[i]];
				locationScore_[i] = bd.speck_[2];
				if (bd.locationGroup_ == -1) {
					locationMaxTotalScore_ += locationScore_[i];
				} else {
					if (locationGroupMax < bd.locationGroup_) {
						locationGroupMax = bd.locationGroup_;
					}
				}
			}
			for (int j=0; j<=locationGroupMax; j++) {
				int maxVal = 0;
				for (int i=0; i<locationTable_.Length; i++) {
					BonusData bd = gd.bonusData_[locationTable_[i]];
					if (bd.locationGroup_ != j) {
						continue;
					}
					if (maxVal < locationScore_[i]) {
						maxVal = locationScore_[i];
					}
				}
				locationMaxTotalScore_ += maxVal;
			}
		}

		/// <summary>
		/// Reads in exactly the order Serialize writes. The FLAG_VISIT block is read only when the
		/// flag is set, so the flag must match the one in force when the save was made. Values that
		/// are not stored keep whatever NewGame set.
		/// </summary>
		public void Deserialize(InputStream stream) {
			buildCount_ = StreamUtil.ReadInt(stream);
			useNum_ = StreamUtil.ReadInt(stream);
			state_ = StreamUtil.ReadInt(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			if (Check(ChipModel.FLAG_VISIT)) {
				lastMonthProfit_ = StreamUtil.ReadInt(stream);
				thisMonthProfit_ = StreamUtil.ReadInt(stream);
				extraCharge_ = StreamUtil.ReadInt(stream);
				// A stored 0 with a firstExtraCharge_ of 10 is raised to 10.
				if (id_ == 143
				&& extraCharge_ < firstExtraCharge_) {
					// 最初の加算値を下限として扱う
					extraCharge_ = firstExtraCharge_;
				}
				extraQuality_ = StreamUtil.ReadInt(stream);
				extraAttraction_ = StreamUtil.ReadInt(stream);

				// The entry count comes from firstAffinities_.Length, not from the stream, so that
				// length must match the one used when saving.
				affinities_ = new short[firstAffinities_.Length];
				for (int i=0; i<affinities_.Length; i++) {
					affinities_[i] = StreamUtil.ReadShort(stream);
				}

				AppData gd = AppData.GetInstance();

				itemUseNum_ = new sbyte[gd.itemData_.Length];
				// The stored count is one byte; it lets saves from a larger or smaller item table
				// still load.
				int consumeItemLength = StreamUtil.ReadByte(stream);
				for (int i=0; i<consumeItemLength; i++) {
					// Only as many entries as the current item table holds are kept, and extra
					// stored entries are read and discarded. Any remaining entries stay at 0.
					if (i < itemUseNum_.Length) {
						itemUseNum_[i] = StreamUtil.ReadByte(stream);
					} else {
						StreamUtil.ReadByte(stream);
					}
				}
			}
		}

		/// <summary>
		/// Writes the four common values first. The FLAG_VISIT block follows in the order
		/// Deserialize reads it.
		/// </summary>
		public void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, buildCount_);
			StreamUtil.WriteInt(os, useNum_);
			StreamUtil.WriteInt(os, state_);
			StreamUtil.WriteBoolean(os, new_);
			if (Check(ChipModel.FLAG_VISIT)) {
				StreamUtil.WriteInt(os, lastMonthProfit_);
				StreamUtil.WriteInt(os, thisMonthProfit_);
				StreamUtil.WriteInt(os, extraCharge_);
				StreamUtil.WriteInt(os, extraQuality_);
				StreamUtil.WriteInt(os, extraAttraction_);

				for (int i=0; i<affinities_.Length; i++) {
					StreamUtil.WriteShort(os, affinities_[i]);
				}
				// The count comes before the entries so that Deserialize knows how many bytes to
				// read or skip.
				StreamUtil.WriteByte(os, (sbyte)itemUseNum_.Length);
				for (int i=0; i<itemUseNum_.Length; i++) {
					StreamUtil.WriteByte(os, itemUseNum_[i]);
				}
			}
		}

		/// <summary>
		/// new_ is set only when the state moves into STATE_FINDED from another state. Setting
		/// STATE_FINDED again does not flag the chip again, and this method never clears new_.
		/// </summary>
		public void ChangeState(int state) {
			if (state_ != STATE_FINDED && state == STATE_FINDED) {
				new_ = true;
			}
			state_ = state;
		}

		/// <summary>横の長さを取得する</summary>
		public int GetWidthNum() {
			return sizeWidth_;
		}

		/// <summary>高さの長さを取得する</summary>
		public int GetHeightNum() {
			return sizeHeight_;
		}

		/// <summary>
		/// Chip id 0 marks the empty chip.
		/// </summary>
		public bool IsEmptyChip() {
			return id_ == 0;
		}

		/// <summary>
		/// Unlike CheckSpace, there is no null or range guard here.
		/// </summary>
		public bool CheckBackground(int frame) {
			return backgroundTable_[frame];
		}

		/// <summary>
		/// The %1000 leaves a seb_ below 1000 unchanged when it is non-negative, so 42 reads
		/// resChip_.seb[42] and 1042 reads resHull_.seb[42].
		/// </summary>
		public Seb GetSeb() {
			return GetResource().seb[seb_%1000];
		}


		public ResourceManager GetResource() {
			AppData gd = AppData.GetInstance();
			if (seb_ < 1000) {
				return gd.resChip_;
			} else {
				return gd.resHull_;
			}
		}

		/// <summary>
		/// Returns false before NewGame has built the table, or for a frame outside it.
		/// </summary>
		public bool CheckSpace(int frame) {
			if (spaceTable_ == null) {
				return false;
			}
			if (frame < 0 || spaceTable_.Length <= frame) {
				return false;
			}
			return spaceTable_[frame];
		}

		/**
		 * 代金の取得
		 */
		public int GetCharge() {
			// Base charge plus the current extra charge; 30 and 5 give 35.
			return GetInitialCharge() + extraCharge_;
		}
		/**
		 * 代金の初期値を取得する
		 */
		public int GetInitialCharge() {
			return charge_;
		}
		/**
		 * 雰囲気の取得
		 */
		public int GetQuality() {
			return GetInitialQuality() + extraQuality_;
		}
		/**
		 * 雰囲気の初期値を取得する
		 */
		public int GetInitialQuality() {
			return quality_;
		}
		/**
		 * 魅力の取得
		 */
		public int GetAttraction(bool indoor) {
			// The same extraAttraction_ is added for both indoor and outdoor.
			return GetInitialAttraction(indoor) + extraAttraction_;
		}
		/**
		 * 魅力の初期値を取得する
		 */
		public int GetInitialAttraction(bool indoor) {
			if (indoor) {
				return attractionIndoor_;
			} else {
				return attractionOutdoor_;
			}
		}
		/**
		 * 元気の取得
		 */
		public int GetEnergy(bool indoor) {
			// There is no extra term for energy, so this always equals the initial value.
			return GetInitialEnergy(indoor);
		}
		/**
		 * 元気の初期値を取得する
		 */
		public int GetInitialEnergy(bool indoor) {
			if (indoor) {
				return energyIndoor_;
			} else {
				return energyOutdoor_;
			}
		}
	}
}
