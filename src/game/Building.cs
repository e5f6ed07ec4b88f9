/*
 * Models one placed structure on a Map deck. Update runs once per tick: it counts down
 * construction, expires speech bubbles, sets animation frames and advances a per-building queue of
 * int[] tasks, some of which write per-node state into nodeArgs_. BuildEnd and DestructEnd tie the
 * building to its footprint chips, staff humans, side corridors and the stairwell chips on the
 * neighbouring deck, and undo those links. Serialize and Deserialize must see the same model so
 * that their optional blocks line up, and DeserializeFinal has to run later to resolve staff
 * indices. UpdateAroundInfluence recomputes bonuses, attraction and affinity in that order,
 * because the last two read the bonus list.
 */
namespace game
{
	using util = bririlin.unity.util;
	using ui = bririlin.unity.ui;

	/// <summary>
	/// Several static scratch arrays (getAroundRect_tmp, getAroundChips_tmp, getNodePosition_tmp,
	/// updateCombinations_tmp) are shared by every instance, so an array returned by one call is
	/// overwritten by the next call on any building and must be used or copied first.
	/// </summary>
	public class Building
	{
		/// <summary>
		/// Neighbourhood radius used by UpdateBonus, through GetAroundChips, and by
		/// UpdateAttraction, through GetAroundRect.
		/// </summary>
		public const int AROUND_RANGE = 2;
		/// <summary>
		/// Grid indexed [y][x]. Its origin sits STAIRWAY_STAIRWELL_OFSX and STAIRWAY_STAIRWELL_OFSY
		/// cells from mapchips_[0][0] on the deck above. Null cells are skipped. In every other
		/// cell, slot 0 is a model id for map_.Build (0 means clear only) and slot 1 is the extra
		/// argument passed to Build. The bare new int[2] cells are therefore {0, 0}.
		/// </summary>
		public static readonly int[][][] STAIRWAY_STAIRWELL = new int[][][] { new int[][] { null, new int[2], new int[2], new int[2], null }, new int[][] { new int[] { 1, 0 }, new int[2], new int[2], new int[2], new int[] { 1, 1 } }, new int[][] { new int[] { 6, 2 }, new int[2], new int[2], new int[2], new int[] { 6, 3 } }, new int[][] { null, new int[2], new int[2], new int[2], null }, new int[][] { null, new int[2], new int[2], new int[2], null } };
		/// <summary>
		/// Column indices of each visitor record row. Serialize writes the columns in the order
		/// chara, satisfaction, money, which differs from the index order.
		/// </summary>
		public const int VRECORD_CHARA = 0;
		public const int VRECORD_MONEY = 1;
		public const int VRECORD_SATISFACTION = 2;
		public const int VRECORD_END = 3;

		public const int RANK_C = 0;
		public const int RANK_B = 1;
		public const int RANK_A = 2;

		/// <summary>
		/// Passed as the last argument when BuildEnd builds model 115 to the right (DOWN) or to the
		/// left (UP) of a type-0 building. gangwayType_ is persisted only for type-4 models.
		/// </summary>
		public const int GANGWAYTYPE_DOWN = 0;
		public const int GANGWAYTYPE_UP = 1;
		/// <summary>
		/// In the shown code this is used as a duration: the bubble length in UpdateBonus, and the
		/// margin before useTime_ at which the model-138 show starts rewinding.
		/// </summary>
		public const int FUKIDASHI_HEIGHT = 30;

		/// <summary>
		/// Layout of a three-slot nodeArgs_ row written by the task handlers for models 16, 77, 56
		/// and 59: item id, full flag, and an erase countdown. The countdown loop at the end of
		/// Update decrements slot 2 and sets slot 0 to -1 when it reaches 0.
		/// </summary>
		public const int BAR_ARG_FOOD = 0;
		public const int BAR_ARG_FULL = 1;
		public const int BAR_ARG_ERASE = 2;
		public const int BAR_ARG_END = 3;

		public const int RESTRUNT_ARG_FOOD = 0;
		public const int RESTRUNT_ARG_FULL = 1;
		public const int RESTRUNT_ARG_ERASE = 2;
		public const int RESTRUNT_ARG_END = 3;

		public const int GOLF_ARG_Y = 0;
		public const int GOLF_ARG_Z = 1;
		public const int GOLF_ARG_VY = 2;
		public const int GOLF_ARG_VZ = 3;
		public const int GOLF_ARG_END = 4;

		public const int TENNIS_ARG_X = 0;
		public const int TENNIS_ARG_Y = 1;
		public const int TENNIS_ARG_Z = 2;
		public const int TENNIS_ARG_VX = 3;
		public const int TENNIS_ARG_VY = 4;
		public const int TENNIS_ARG_VZ = 5;
		public const int TENNIS_ARG_BASE = 6;
		public const int TENNIS_ARG_END = 7;

		public const int CIGA_ARG_ITEM = 0;
		public const int CIGA_ARG_FULL = 1;
		public const int CIGA_ARG_ERASE = 2;
		public const int CIGA_ARG_END = 3;

		public const int POKER_ARG_ITEM = 0;
		public const int POKER_ARG_FULL = 1;
		public const int POKER_ARG_ERASE = 2;
		public const int POKER_ARG_END = 3;

		public const int ROULETTE_ARG_ITEM = 0;
		public const int ROULETTE_ARG_FULL = 1;
		public const int ROULETTE_ARG_ERASE = 2;
		public const int ROULETTE_ARG_END = 3;

		/// <summary>
		/// Shared slots of every task int[]: elapsed ticks, end tick and node index. Slot 3 onward
		/// is per-model, such as the item id for models 77, 56, 59 and 16.
		/// </summary>
		public const int TASK_TIME = 0;
		public const int TASK_ENDTIME = 1;
		public const int TASK_NODE = 2;

		public const int BAR_TASK_FOOD = 3;

		public const int RESTRUNT_TASK_FOOD = 3;

		public const int CIGA_TASK_ITEM = 3;

		public const int ROULETTE_TASK_ROT = 3;
		public const int ROULETTE_TASK_FRAME = 4;

		public const int STAIRWAY_STAIRWELL_OFSX = -1;
		public const int STAIRWAY_STAIRWELL_OFSY = -1;
		public const int STAIRWELL_FLAME = 3;
		public const int SPEC_SIMPLE = -1;

		/// <summary>
		/// Column indices of each row returned by GetAroundBuildings.
		/// </summary>
		public const int AROUND_BUILDING = 0;
		public const int AROUND_DISTANCE = 1;
		public const int AROUND_END = 2;

		public Map map_;
		public string name_;
		public data.ChipModel model_; // モデル
		/// <summary>
		/// Also chooses the animation or stage image. SetFrame changes it and triggers a redraw
		/// only when the chip's view flag allows.
		/// </summary>
		public int frame_; // 現在フレーム(モデル差し替え用)
		/// <summary>
		/// Counts down by one per Update. GetBuildFrame divides by buildMaxWait_, so the maximum
		/// must be nonzero whenever buildWait_ &gt; 0.
		/// </summary>
		public int buildWait_; // 建設までのウエイト
		public int buildMaxWait_;
		public MapChip mapchip_; // 基本の地面
		/// <summary>
		/// The footprint as [row][column]. Init sets a 1x1 grid and Deserialize sets the full model
		/// size. mapchip_ is the last row's last cell (bottom-right), while mapchips_[0][0] is the
		/// top-left one.
		/// </summary>
		public MapChip[][] mapchips_;
		/// <summary>
		/// Created only for model 143 or type-0 models (SetModelId, DeserializeFinal). Other models
		/// leave it null, and Serialize writes a count of 0 for it.
		/// </summary>
		public java.util.Vector humans_; // 担当者
		/// <summary>
		/// Twelve vectors indexed by the month value in apdat_.save_.ints[1]. AddVisitorRecord
		/// inserts new rows at index 0, so each month lists the newest first.
		/// </summary>
		public java.util.Vector[] visitorRecord_; // 客記録
		public int lastVisitorId_; // 前回来た客ID
		public int lastVisitorMonth_; // 前回来た客の月
		public bool isNameChange_; // 名前変更済フラグ
		public int highestQuality_; // 質最高記録
		public int highestCharge_; // 料金最高記録
		public int inviteInvestId_;
		public bool reserve_;
		public int attraction_; // 魅力度
		public int extraCharge_; // 料金補正
		public int extraQuality_; // 質補正
		public int extraAttraction_; // 魅力補正
		public int lastMonthProfit_; // 先月設定分
		public int thisMonthProfit_; // 設定分1ヶ月分1位
		public bool tmp_;
		public bool tmp2_;
		public bool invalidAroundInfluence_; // 周辺条件の更新判定
		public int checkInFrame_; // チェックインフレーム
		/// <summary>
		/// Indexed by bonus id and holding 0 or 1. It is allocated only for flag-16384 models, and
		/// UpdateBonus returns at once while it is null.
		/// </summary>
		public sbyte[] bonusList_; // 適用している加算データ
		public int locationRank_; // 立地ランク
		public int gangwayType_; // タラップの移動方向
		/// <summary>
		/// Lazy caches built by UpdateLinkInfo and indexed [chip model id][k], with distances
		/// parallel to buildings. They stay stale until invalidLinkInfo_ is set again.
		/// </summary>
		private int[][] linkBuildingsDist_;
		private Building[][] linkBuildings_;
		private int[] linkStairwaysDist_;
		private Building[] linkStairways_;
		public bool invalidLinkInfo_;
		/// <summary>
		/// Two independent bubble slots. SetFukidashi with draw=false uses fukidashi*, and
		/// draw=true uses drawFukidashi*. Update only ticks and expires the first slot.
		/// </summary>
		public int fukidashiTime_;
		public int fukidashiTimeMax_;
		public int fukidashiNo_;
		public int drawFukidashiTime_;
		public int drawFukidashiTimeMax_;
		public int drawFukidashiNo_;
		/// <summary>
		/// One row per model node. A zero-length row means the node holds no state, and handlers
		/// replace whole rows instead of editing them in place.
		/// </summary>
		public int[][] nodeArgs_;
		/// <summary>
		/// FIFO of int[] tasks. Most handlers in Update touch only the first element each tick, and
		/// the queue may stay null until AddTask.
		/// </summary>
		public java.util.Vector task_;
		/// <summary>
		/// Sized to apdat_.affinityData_. The sums in UpdateAffinity leave out the last slot, and
		/// GetAffinityRank reads slot 8 + age as a percentage.
		/// </summary>
		public short[] affinities_; //建物の親近度
		/// <summary>
		/// Item index or -1. Model 138 gets it in BuildEnd, and DestructEnd returns the item's
		/// stock when it is not -1.
		/// </summary>
		public int specialSetting_;

		private static int[] updateCombinations_tmp;

		public Building(Map map)
		{
			// With a null map only the shared AppData cache is filled, and every instance field
			// keeps its default.
			this.Init(map, 0, 0, 0);
		}

		public Building(Map map, int deck, int xi, int yi)
		{
			this.Init(map, deck, xi, yi);
		}

		private static main.AppData apdat_;
		private static data.ChipModel[] chipModels_;

		private void Init(Map map, int deck, int xi, int yi)
		{
			// The AppData singleton and its chip models are cached in statics on first use and
			// shared by all buildings; GetAroundRect repeats this check.
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
				chipModels_ = apdat_.chipModels_;
			}

			if (map != null)
			{
				map_ = map;
				mapchip_ = map_.deck_[deck].mapchips_[yi][xi];
				mapchips_ = new MapChip[][] { new MapChip[] { mapchip_ } };
				name_ = string.Empty;
				lastVisitorId_ = -1;
				lastVisitorMonth_ = 0;
				// int.MaxValue marks the check-in animation as idle. Update advances the counter
				// only while it is below that value.
				checkInFrame_ = int.MaxValue;
				inviteInvestId_ = -1;
				locationRank_ = -1;
				extraCharge_ = 0;
				extraQuality_ = 0;
				extraAttraction_ = 0;
				gangwayType_ = -1;
				specialSetting_ = -1;
				// Forces the first GetLink* call to build the link caches through UpdateLinkInfo.
				invalidLinkInfo_ = true;
				// Rows are replaced in BuildEnd by one empty row per model node.
				nodeArgs_ = new int[0][];
			}
		}

		/** 建設フレームの取得 */
		public int GetBuildFrame()
		{
			// Maps progress to stages 0 to 2 through a percentage divided by 34. With max 90 and
			// wait 30: 60*100/90 = 66, and 66/34 = 1. When wait reaches 0: 100/34 = 2. The clamp
			// keeps any larger result at 2.
			int frame = (((buildMaxWait_ - buildWait_) * 100 / buildMaxWait_) / 34);
			if (frame > 2)
			{
				frame = 2;
			}
			return frame;
		}

		/// <summary>
		/// Runs once per tick. It returns true only on the tick in which construction finishes.
		/// Each section calls map_.UpdateBuildingList when visible state changes, and
		/// IsUpdatePossible lists the same conditions that keep this method needed.
		/// </summary>
		public bool Update()
		{
			bool updateMap = false;
			{ // 建築
				if (buildWait_ > 0)
				{
					// The stage is taken before the decrement, so the offscreen image is rebuilt
					// only when the 0 to 2 stage actually changes, not on every tick.
					int befFrame = GetBuildFrame();
					buildWait_--;
					if (buildWait_ == 0)
					{
						this.BuildEnd();
						updateMap = true;
						// Flag-262144 models finish without the completion bubble.
						if( !Check(262144) )
						{
							SetFukidashi( 1, 20, true ); // 建設完了
						}
					}
					else if (befFrame != GetBuildFrame())
					{
						apdat_.frmGame_.ResetOffscreen();
					}

					map_.UpdateBuildingList(this);
				}
			}
			{ // ふきだし
				if (fukidashiNo_ != -1)
				{
					// The comparison runs before the increment, so a bubble set with time 20 stays
					// through 21 ticks: it compares 0 through 19 as false and is cleared when 20
					// >= 20.
					if (fukidashiTime_++ >= fukidashiTimeMax_)
					{
						fukidashiNo_ = -1;
						map_.UpdateBuildingList(this);
					}
				}
			}
			{
				if (model_.type_ == 0)
				{
					if (checkInFrame_ < int.MaxValue)
					{
						checkInFrame_++;
						// The counter ends at sprite 40's frame count and then returns to the idle
						// value.
						if (checkInFrame_ >= apdat_.resGame_.seb[40].GetMaxFrame())
						{
							checkInFrame_ = int.MaxValue;
							map_.UpdateBuildingList(this);
						}
					}
				}
			}
			if (inviteInvestId_ != -1)
			{
				data.InvestData investData = apdat_.investData_[inviteInvestId_];
				// States 0, 1 and 3 end the invitation link. Any other state keeps it and keeps
				// the building updating.
				if (investData.state_ == 3 || investData.state_ == 1 || investData.state_ == 0)
				{
					inviteInvestId_ = -1;
					map_.UpdateBuildingList(this);
				}
			}
			
			// Flag-16777216 models cycle frames only on outdoor chips and are pinned to frame 0
			// indoors. Example: loopCounter_ 50 and a 4-frame sprite gives 50/8 = 6 and 6 % 4 = 2.
			if( (model_.flag_ & 16777216) != 0)
			{
				int targetFrame = 0;
				if (mapchip_.CheckOutdoor())
				{
					targetFrame = (apdat_.frmGame_.loopCounter_ / 8) % apdat_.resChip_.seb[model_.seb_ % 100].GetMaxFrame();
				}
				if (frame_ != targetFrame)
				{
					SetFrame(targetFrame);
				}
			}
			
			{ // 街灯点滅
				if (model_.id_ == 45)
				{
					// Model 45 cycles the same way as the block above, but whether the chip is
					// outdoors does not matter.
					int targetFrame = (apdat_.frmGame_.loopCounter_ / 8) % apdat_.resChip_.seb[model_.seb_ % 100].GetMaxFrame();
					if (frame_ != targetFrame)
					{
						SetFrame(targetFrame);
					}
				}
			}
			
			{ // 工場発煙
				if (model_.id_ == 61)
				{
					if (frame_ != 0)
					{ // 生産している
						// Frame 0 means idle, and it is left alone. Any other frame alternates
						// between 1 and 2 every 8 loop ticks.
						int targetFrame = 1 + ((apdat_.frmGame_.loopCounter_ / 8) % 2);
						if (frame_ != targetFrame)
						{
							SetFrame(targetFrame);
						}
					}
				}
			}
			
			if (task_ != null && task_.Size() > 0)
			{
				// The head task is read here. Model 31 rebinds the variable inside its loop so it
				// can process every queued task.
				int[] task = (int[]) task_.FirstElement();
				
				if (model_.id_ == 138)
				{ // ダンス劇場
					task[0]++;
					task[1]++;
					
					int[][] beauty = null;
					int item = specialSetting_;
					// task[0] is the elapsed time and task[1] the ticks since a watcher last zeroed
					// it (Human.Visit, while the watcher has over 36 ticks left). Near the end the
					// timer is wound back by the dancer count times the sprite length, so the show
					// repeats while someone watches. Once task[1] reaches 2, the rewind stops.
					if( task[0] >= model_.useTime_ - FUKIDASHI_HEIGHT  && item != -1 && task[1] < 2)
					{
						data.ItemData itemData = apdat_.itemData_[item];
						beauty = data.ChipModel.THEATER_DANCERS_PARAM[itemData.data_[0][0]];
						task[0] = task[0] - (beauty[0][0] * apdat_.resGame_.seb[73].GetMaxFrame());
					}
					
					// Finishing clears the whole queue, not just the head task.
					if (model_.useTime_ < task[0])
					{ // 終了
						task_.RemoveAllElements();
					}
				}
				else if (model_.id_ == 3)
				{ // ゴルフ
					task[0]++;
					// Models 3 and 65 share this logic. When the end tick passes, the human at
					// node task[2] receives AddEffectBeauty(0, -6), and the node row becomes a
					// single 0. A missing human skips both steps, but the task is still dropped.
					if (task[0] > task[1])
					{
						int beautyNode = task[2];
						Human beautyHuman = apdat_.GetNodeHuman(this, beautyNode);
						if (beautyHuman != null)
						{
							beautyHuman.AddEffectBeauty(0, -6);
							nodeArgs_[beautyNode] = new int[1];
						}
						task_.RemoveElementAt(0);
					}
				}
				else if (model_.id_ == 65)
				{ // テニス
					task[0]++;
					if (task[0] > task[1])
					{
						int beautyNode = task[2];
						Human beautyHuman = apdat_.GetNodeHuman(this, beautyNode);
						if (beautyHuman != null)
						{
							beautyHuman.AddEffectBeauty(0, -6);
							nodeArgs_[beautyNode] = new int[1];
						}
						task_.RemoveElementAt(0);
					}
				}
				else if (model_.id_ == 77)
				{ // タバコ
					task[0]++;
					// Uses an exact equality, so the row {item, 1, -1} is written once, 8 ticks
					// before the end, and only when a human stands on the node. The -1 erase value
					// keeps the countdown loop below from touching it.
					if (task[0] == task[1] - 8)
					{
						int itemNode = task[2];
						Human itemHuman = apdat_.GetNodeHuman(this, itemNode);
						if (itemHuman != null)
						{
							nodeArgs_[itemNode] = new int[3];
							nodeArgs_[itemNode][CIGA_ARG_ITEM] = task[3];
							nodeArgs_[itemNode][CIGA_ARG_FULL] = 1;
							nodeArgs_[itemNode][CIGA_ARG_ERASE] = -1;
						}
					}
					if (task[0] > task[1])
					{
						task_.RemoveElementAt(0);
					}
				}
				else if (model_.id_ == 56)
				{ // ポーカー
					task[0]++;
					// Models 56 and 59 both write their item row on elapsed tick 5, whatever the
					// end tick is.
					if (task[0] == 5)
					{
						int itemNode = task[2];
						Human itemHuman = apdat_.GetNodeHuman(this, itemNode);
						if (itemHuman != null)
						{
							nodeArgs_[itemNode] = new int[3];
							nodeArgs_[itemNode][POKER_ARG_ITEM] = task[3];
							nodeArgs_[itemNode][POKER_ARG_FULL] = 1;
							nodeArgs_[itemNode][POKER_ARG_ERASE] = -1;
						}
					}
					if (task[0] > task[1])
					{
						task_.RemoveElementAt(0);
					}
				}
				else if (model_.id_ == 59)
				{ // ルーレット
					task[0]++;
					if (task[0] == 5)
					{
						int itemNode = task[2];
						Human itemHuman = apdat_.GetNodeHuman(this, itemNode);
						if (itemHuman != null)
						{
							nodeArgs_[itemNode] = new int[3];
							nodeArgs_[itemNode][ROULETTE_ARG_ITEM] = task[3];
							nodeArgs_[itemNode][ROULETTE_ARG_FULL] = 1;
							nodeArgs_[itemNode][ROULETTE_ARG_ERASE] = -1;
						}
					}
					if (task[0] > task[1])
					{
						task_.RemoveElementAt(0);
					}
				}
				else if (model_.id_ == 16)
				{ // B飯
					task[0]++;
					data.ItemData itemData = apdat_.itemData_[task[3]];
					// Category-4 items appear 6 ticks before the end, and only when a human is
					// present. Category-5 items appear on tick 1 with full = 0 and switch to full
					// = 1 on tick 20, with no human check. If task[1] < 20 the task ends first and
					// the switch never happens.
					if (itemData.category_ == 4)
					{
						if (task[0] == task[1] - 6)
						{
							int itemNode = task[2];
							Human itemHuman = apdat_.GetNodeHuman(this, itemNode);
							if (itemHuman != null)
							{
								nodeArgs_[itemNode] = new int[3];
								nodeArgs_[itemNode][BAR_ARG_FOOD] = task[3];
								nodeArgs_[itemNode][BAR_ARG_FULL] = 1;
								nodeArgs_[itemNode][BAR_ARG_ERASE] = -1;
							}
						}
					}
					else if (itemData.category_ == 5)
					{
						if (task[0] == 1)
						{
							int itemNode = task[2];
							nodeArgs_[itemNode] = new int[3];
							nodeArgs_[itemNode][BAR_ARG_FOOD] = task[3];
							nodeArgs_[itemNode][BAR_ARG_FULL] = 0;
							nodeArgs_[itemNode][BAR_ARG_ERASE] = -1;
						}
						if (task[0] == 20)
						{
							int itemNode = task[2];
							nodeArgs_[itemNode][BAR_ARG_FULL] = 1;					
						}
					}
					if (task[0] > task[1])
					{
						task_.RemoveElementAt(0);
					}
				}
				else if (model_.id_ == 4)
				{ // 食堂
					// The increment is inside the condition. A task with end tick 10 is removed on
					// the 11th Update.
					if ((task[0] += 1) > task[1])
					{
						task_.RemoveElementAt(0);
					}
				}
				else if (model_.id_ == 53)
				{ // 展望台
					// A task whose node row is missing or empty is dropped without moving
					// anything.
					if (nodeArgs_.Length <= task[2] || nodeArgs_[task[2]].Length == 0)
					{ // 存在しない
						task_.RemoveElementAt(0);
					}
					else
					{
						// The row holds four values. On the first tick args[2] = 2000 and args[3]
						// = 4000; each tick adds args[2] to args[0] and args[3] to args[1]. After
						// five ticks args[1] is 20000. On the sixth it would be 24000, so it is
						// capped at 22000 and args[3] turns to -500. From then on args[2] loses
						// 500 per tick, so args[0] rises and then falls.
						int[] args = nodeArgs_[task[2]];
						if (task[0] == 0)
						{
							args[2] = 2000; // yVelocity
							args[3] = 4000; // yAcceleration
						}
						task[0]++;
						args[0] = args[0] + args[2]; // x
						args[1] = args[1] + args[3]; // y
						if (args[1] > 22000)
						{
							args[1] = 22000;
							args[3] = -500;
						}
						if (args[3] < 0)
						{
							args[2] -= 500;
						}
						// On reaching 0 the value rebounds with 35% of |args[2]|, so a speed of
						// -3000 becomes 1050, and args[3] keeps 80% of itself. After 61 ticks the
						// row is emptied and the task removed.
						if (args[0] <= 0)
						{ // 地面
							args[0] = 0;
							args[2] = (System.Math.Abs(args[2]) * 35 / 100);
							args[3] = (args[3] * 80 / 100);
						}
						if (task[0] > 60)
						{ // 終了
							nodeArgs_[task[2]] = new int[0];
							task_.RemoveElementAt(0);
						}
					}
				}
				else if (model_.id_ == 133)
				{ // ヘリ
					if ((task[0] += 1) > task[1])
					{
						task_.RemoveElementAt(0);
					}
				}
				else if (model_.id_ == 31)
				{ // パラシュート
					// Walks backwards so that RemoveElementAt(i) does not shift an unvisited task
					// into the current index. Every queued task advances on the same tick.
					for (int i = task_.Size() - 1; 0 <= i; i--)
					{
						task = (int[]) task_.ElementAt(i);
						if (nodeArgs_.Length <= task[2] || nodeArgs_[task[2]].Length == 0)
						{ // 存在しない
							task_.RemoveElementAt(i);
						}
						else
						{
							// args[0..2] are positions and args[3..5] the matching per-tick steps.
							// While args[1] > 0 its step loses 250 each tick. At or below 0 the
							// position is mirrored to half, so -300 becomes 150. A vertical speed
							// of 500 or less stops, while a larger one keeps 80%, and the other
							// two steps are halved.
							int[] args = nodeArgs_[task[2]];
							task[0]++;
							args[0]+= args[3];
							args[1]+= args[4];
							args[2]+= args[5];
							if (args[1] <= 0)
							{ // 地面
								args[1] = -args[1] / 2;

								int yVelocity = System.Math.Abs(args[4]);
								if( yVelocity <= 500 )
								{
									args[4] = 0;
								}
								else
								{
									args[4] = (yVelocity * 80 / 100);
								}

								args[3] = (args[3] * 50 / 100);
								args[5] = (args[5] * 50 / 100);
							}
							else
							{
								args[4] -= 250;
							}
							// args[2] is capped at 28000, where its step reverses at 75% and
							// args[3] is halved again.
							if (args[2] > 8000 * 35 / 10)
							{
								args[2] = 8000 * 35 / 10;
								args[5] = (-args[5] * 75 / 100);
								args[3] = (args[3] * 50 / 100);
							}
							if (task[0] > task[1])
							{ // 終了
								nodeArgs_[task[2]] = new int[0];
								task_.RemoveElementAt(i);
							}
						}
					}
				}
				else if(model_.id_ == 60)
				{ // 観覧車
					// Between tick 34 and 20 ticks before the end, Graph.Easing supplies a speed
					// that turns task[3] as an angle modulo 360. That speed is then stepped to 50,
					// 34 or 25 (values under 10 stay as they are) and added to task[4]. Ticks 10
					// to 33 add a flat 50 to task[4].
					if( 34 <= task[0] && task[0] < task[1] - 20 )
					{
						int val = (task[0] - 34);
						int range = (task[1] - 34);
						int velocity = bririlin.unity.graph.Graph.Easing(40, 10, range - 10, val, 0);
						task[3] = (task[3] + velocity) % 360;

						if( velocity >= 25 ) velocity = 50;
						else if( velocity >= 15 ) velocity = 34;
						else if( velocity >= 10 ) velocity = 25;

						task[4] += velocity;
					}
					if (10 <= task[0] && task[0] < 34 )
					{
						task[4] += 50;
					}
					// Ten ticks before the end, each node with a non-empty row whose slot 1 is
					// nonzero is charged once through PayVisitCharge, and slot 1 is zeroed so it
					// cannot be charged again. The loop runs over nodeTable_[0], so nodeArgs_ must
					// have at least that many rows, and each such node must still hold a human.
					if( task[0] == task[1] - 10)
					{ // 一発お金払っていけ
						for( int i = 0 ; i < model_.nodeTable_[0].Length; i++ )
						{
							if( nodeArgs_[i] == null || nodeArgs_[i].Length == 0 || nodeArgs_[i][1] == 0 ) continue;
							nodeArgs_[i][1] = 0;
							Human human = apdat_.GetNodeHuman(this, i);
							human.PayVisitCharge(this);
						}
					}
					// On the last tick every occupied node whose slot 0 is not -1 is marked -1,
					// and the human's leading script with code 46 is dropped if it is at the
					// front.
					if( (task[0] += 1) > task[1] )
					{ // 降りてけ
						for( int i = 0 ; i < model_.nodeTable_[0].Length; i++ )
						{
							if( nodeArgs_[i] == null || nodeArgs_[i].Length == 0 || nodeArgs_[i][0] == -1 ) continue;
							nodeArgs_[i][0] = -1;
							Human human = apdat_.GetNodeHuman(this, i);
							int[] script = human.GetFirstScript();
							if( script != null && script[0] == 46 )
							{
								human.script_.RemoveElementAt(0);
							}
						}
						task_.RemoveElementAt(0);
					}
				}
				else
				{
					if ((task[0] += 1) > task[1])
					{ // 終了
						task_.RemoveElementAt(0);
					}
				}
				
				// An empty queue lets the map re-evaluate this building, for instance whether it
				// still needs per-tick updates.
				if (task_.Size() == 0) {
					map_.UpdateBuildingList(this);
				}
			}
			
			// 1フレームずつ減算する
			if (model_.id_ == 77 || model_.id_ == 16 || model_.id_ == 59 || model_.id_ == 56)
			{
				// For models 77, 16, 59 and 56, any row whose slot 2 is not -1 counts down, and
				// slot 0 becomes -1 (no item) once it reaches 0. Non-empty rows for these models
				// must be at least three long, as the handlers above write them.
				for (int i = 0; i < nodeArgs_.Length; i++)
				{
					if (nodeArgs_[i].Length == 0 || nodeArgs_[i][2] == -1) continue;
					nodeArgs_[i][2] -= 1;
					if (nodeArgs_[i][2] <= 0)
					{
						nodeArgs_[i][0] = -1;
					}
				}
			}
			
			return updateMap;
		}

		public void SetModelId(int id)
		{
			// Keeps the current frame, so only a change of model triggers the work below.
			SetModelId(id, frame_);
		}

		/** モデルIDの差し替え */
		public void SetModelId(int id, int frame)
		{
			data.ChipModel chipModel;
			// Id -1 means no model. The early return makes repeated calls with the same model and
			// frame free, and it also avoids bumping buildCount_ twice.
			if (id == -1) {
				chipModel = null;
			}
			else {
				chipModel = apdat_.chipModels_[id];
			}
			
			if (chipModel == model_ && frame == frame_)
			{ // 同じモデル 何もしない
				return;
			}
			
			model_ = chipModel;
			frame_ = frame;
			
			// ふきだし
			fukidashiNo_ = -1;
			drawFukidashiNo_ = -1;


			// Replacing the model allocates new visitor records, affinity and bonus arrays for
			// flag-16384 models, which drops any data the previous model held.
			if (Check(16384))
			{ // 客記録
				visitorRecord_ = new java.util.Vector[12];
				for (int i = 0; i < visitorRecord_.Length; i++)
				{
					visitorRecord_[i] = new java.util.Vector();
				}

				affinities_ = new short[apdat_.affinityData_.Length];
				bonusList_ = new sbyte[apdat_.bonusData_.Length];
			}
			if (model_.id_ == 143 || model_.type_ == 0)
			{ // 工房(担当者)
				humans_ = new java.util.Vector();
			}

			// From here chipModel is the rotation-converted model: buildCount_ and the naming use
			// it, while model_ keeps the unconverted one.
			chipModel = apdat_.ConvertRotateModel(chipModel);
			
			// Only maps of type 0 count builds and name buildings. On any other map the name is
			// empty.
			if (map_.type_ == 0)
			{
				if (chipModel.parentMapChip_ == -1)
				{ // 自分が実体であれば建築数をカウントアップ
					chipModel.buildCount_++;
				}
				if (Check(16384))
				{ // 命名
					if (util.Language.Japanese())
					{
						// Example: a third build, with buildCount_ 3 after the increment, gets
						// header + "3" + footer. In other languages it gets "# 3".
						name_ = chipModel.namingHeader_ + chipModel.buildCount_ + chipModel.namingFooter_;
					}
					else
					{
						name_ = "# " + chipModel.buildCount_;
					}
				}
			}
			else
			{
				name_ = string.Empty;
			}

			map_.UpdateBuildingList(this);
			// Redrawing is skipped while the map loads or is not updating.
			if (!map_.loading_ && map_.update_)
			{
				apdat_.frmGame_.ResetOffscreen();
			}
		}

		/** フレームの差し替え */
		public void SetFrame(int frame)
		{
			// A redraw is requested only when the frame really changes and the chip's view flag
			// bit 4 is set. The field is assigned either way.
			if (this.frame_ != frame && (mapchip_.viewFlag_ & 4) != 0)
			{
				apdat_.frmGame_.ResetOffscreen();
			}
			this.frame_ = frame;
		}


		/** 建設完了 */
		public void BuildEnd()
		{
			BuildEnd(false, false);
		}

		/** 建設完了 */
		public void BuildEnd(bool skip)
		{
			BuildEnd(skip, false);
		}

		/** 建設完了 */
		public void BuildEnd(bool skip, bool ignoreStairway)
		{
			// Finishes construction. Even with a null model, buildWait_ is zeroed. The steps are:
			// tree frame, workshop staff, check-in reset, empty link arrays, footprint chips, node
			// rows, side corridors, stairwell rework on the next deck, the model-138 item, and
			// marking the influence as stale. skip is passed to each footprint chip's BuildEnd.
			MapChip[][] mapchipsTable = map_.GetDeckMapChips(mapchip_.deck_);

			// 普通な奴
			data.ChipModel model = model_;
			buildWait_ = 0;
			if (model == null)
			{
				return;
			}
			
			ChangeTree();
			
			if (model.id_ == 143)
			{ // 工房
				// Counts staff humans (workType_ 1) on every loaded map, and also collects those
				// with no workshop.
				int createMaxCount = 0;
				int workshopHumanMaxCount = 0;
				java.util.Vector emptyHumans = new java.util.Vector();
				if (!map_.loading_)
				{
					createMaxCount = map_.modelTable_[model.id_].Size() + apdat_.haveChipModels_[model.id_];
					for (int i = 0; i < apdat_.maps_.Length; i++)
					{
						if (apdat_.maps_[i] == null) continue;
						for (int j = 0; j < apdat_.maps_[i].humans_[0].Size(); j++)
						{
							Human h = (Human) apdat_.maps_[i].humans_[0].ElementAt(j);
							if( h.workType_ != 1 ) continue;

							bool existsExit = true;
							// A staff member with any queued script of code 6 is left out of both
							// the count and the free list.
							for (int k = 0; k < h.script_.Size(); k++)
							{
								int[] script = (int[]) h.script_.ElementAt(k);
								if (script[0] == 6) existsExit = false;
							}
							if (!existsExit) continue;

							if (h.workshop_ == null)
							{ // 工房に付いていない担当者
								emptyHumans.AddElement(h);
							}
							workshopHumanMaxCount++;
						} 
					}
				}

				// A new staff member is created when the count falls short of the number of
				// model-143 buildings placed plus those held, or when nobody is free. Otherwise
				// the first free one is reused. While the map is loading both counts stay 0 and
				// the list stays empty, so a new human is always created.
				if (workshopHumanMaxCount < createMaxCount || emptyHumans.Size() == 0)
				{
					Human newWh = (Human) apdat_.CreateHuman(map_, 0, 2);
					newWh.deck_ = mapchip_.deck_;
					newWh.visit_ = this;
					newWh.SetVisitNode(model.nodeTable_[1][0][0]);
					newWh.h_ = model.height_;
					newWh.workType_ = 1;
					newWh.workshop_ = this;
					newWh.ChangeState(2);

					humans_.AddElement(newWh);
				}
				else
				{
					Human newWh = (Human) emptyHumans.FirstElement();
					newWh.workshop_ = this;
					humans_.AddElement(newWh);
				}
			}
	
			if (model.type_ == 0)
			{ // ホールチェックインフレーム
				checkInFrame_ = int.MaxValue;
			}
			
			// 親近度
			if (model.Check(8388608))
			{
				// Flag-8388608 models start with one empty row per chip model. invalidLinkInfo_
				// still governs when UpdateLinkInfo refills them.
				linkBuildings_ = (Building[][]) java.util.JTool.MakeArray<Building[][]>(new int[]{apdat_.chipModels_.Length, 0});
				linkBuildingsDist_ = (int[][]) java.util.JTool.MakeArray<int[][]>(new int[]{apdat_.chipModels_.Length, 0});
				linkStairways_ = new Building[0];
				linkStairwaysDist_ = new int[0];
			}

			// リンク配置
			for (int yi = 0; yi < model.sizeHeight_; yi++)
			{
				for (int xi = 0; xi < model.sizeWidth_; xi++)
				{
					int currentXi = mapchip_.xi_ - xi;
					int currentYi = mapchip_.yi_ - yi;
					if (mapchipsTable[currentYi][currentXi] == null)
					{ 
						map_.Build(0, (int) mapchip_.deck_, currentXi, currentYi, true);
					}
					else
					{
						mapchipsTable[currentYi][currentXi].BuildEnd(skip);
					}
				}
			}

			// Rebuilds nodeArgs_ with one empty row per model node, which discards any node state
			// held before.
			nodeArgs_ = (int[][]) java.util.JTool.MakeArray<int[][]>(new int[]{model.nodes_.Length, 0});
			
			// Applies to type-0 models at least two rows tall on decks past the open deck. A
			// corridor (model 115) is placed in the column right of the anchor, or the column left
			// of the footprint, when both of that column's rows at yi and yi - 1 carry flag
			// 1048576. The indices must stay in range.
			if ((mapchip_.deck_ > map_.GetOpenDeck()) && (model.type_ == 0) && (model.sizeHeight_ >= 2))
			{ // 東京のマンション用側廊下配置
				if (mapchipsTable[mapchip_.yi_][mapchip_.xi_ + 1].Check(1048576) && mapchipsTable[mapchip_.yi_ - 1][mapchip_.xi_ + 1].Check(1048576))
				{ // 廊下配置
					map_.Build(115, mapchip_.deck_, mapchip_.xi_ + 1, mapchip_.yi_, true, GANGWAYTYPE_DOWN);
				}
				if (mapchipsTable[mapchip_.yi_][mapchip_.xi_ - model.sizeWidth_].Check(1048576) && mapchipsTable[mapchip_.yi_ - 1][mapchip_.xi_ - model.sizeWidth_].Check(1048576))
				{ // 廊下配置
					map_.Build(115, mapchip_.deck_, mapchip_.xi_ - model.sizeWidth_, mapchip_.yi_, true, GANGWAYTYPE_UP);
				}
			}

			
			if (! map_.loading_)
			{
				if (model.id_ == 116 || model.id_ == 117)
				{
					if (!ignoreStairway)
					{
						// Uses the deck at index deck_ + 1. Cells already holding model 117 are
						// kept, and a model-116 cell is remembered instead of cleared.
						Deck downDeck = map_.deck_[mapchip_.deck_ + 1];
						Building downStairway = null;
						int[][][] table = STAIRWAY_STAIRWELL;
						for( int y = 0 ; y < table.Length ; y++ )
						{
							for( int x = 0 ; x < table[y].Length ; x++ )
							{
								int rebuildXi = mapchips_[0][0].xi_ + STAIRWAY_STAIRWELL_OFSX + x;
								int rebuildYi = mapchips_[0][0].yi_ + STAIRWAY_STAIRWELL_OFSY + y;
								int[] param = table[y][x];
								if( param == null ) continue; // 突き抜け
		
								MapChip downMapchip = downDeck.mapchips_[rebuildYi][rebuildXi];
								
								if (downMapchip.GetModelId() == 117)
								{
									continue;
								}

								if (downMapchip.GetModelId() == 116)
								{
									downStairway = downMapchip.GetBuilding();
									continue;
								}
								
								// For each other non-null table cell: a smoke effect appears
								// unless the chip has flag 2048 or is empty; the cell's
								// under-stack is cleared; a flag-32 model is added back to
								// haveChipModels_; the chip is destructed; param[0] is built if
								// nonzero; and under-stack 26 is pushed.
								if (! downDeck.mapchips_[rebuildYi][rebuildXi].Check(2048) && ! downDeck.mapchips_[rebuildYi][rebuildXi].IsEmptyChip())
								{
									apdat_.destructSmokes_.AddElement(new int[]{downDeck.mapchips_[rebuildYi][rebuildXi].drawX_, downDeck.mapchips_[rebuildYi][rebuildXi].drawY_, 0});
								}
								
								downDeck.mapchips_[rebuildYi][rebuildXi].ClearUnderStack();
								if (downMapchip.Check(32))
								{
									apdat_.haveChipModels_[downMapchip.GetModelId()]++;
								}
								map_.Destruct(downDeck.mapchips_[rebuildYi][rebuildXi]);
								
								if( param[0] != 0 )
								{
									map_.Build(param[0], downDeck.deckNo_, rebuildXi, rebuildYi, true, param[1]);
								}
								downDeck.mapchips_[rebuildYi][rebuildXi].AddUnderStack(26, 0);
							}
						}

						// A remembered 116 is torn down with ignoreStairway = true, so its own
						// stairwell logic does not run again. A 117 is built one row up, and the
						// 116's old row is cleared across model 116's width, each cell getting
						// under-stack 26.
						if( downStairway != null )
						{
							int gxi = downStairway.mapchip_.xi_;
							int gyi = downStairway.mapchip_.yi_;
							downStairway.DestructEnd(true);
							map_.Build(117, downDeck.deckNo_, gxi, gyi - 1, true, 0, true);
							
							for (int xi = 0; xi < apdat_.chipModels_[116].sizeWidth_; xi++)
							{
								downDeck.mapchips_[gyi][gxi - xi].ClearUnderStack();
								map_.Destruct(downDeck.mapchips_[gyi][gxi - xi]);
								downDeck.mapchips_[gyi][gxi - xi].AddUnderStack(26, 0);
							}
						}
					}
				}
			}
			
			if (model.id_ == 138)
			{ // ダンス劇場
				specialSetting_ = apdat_.GetDanceItem(0);
			}

			if (! map_.loading_)
			{
				// The flag keeps the building from being queued twice in invalidBuildings_.
				// UpdateAroundInfluence clears it.
				if (!invalidAroundInfluence_)
				{
					map_.invalidBuildings_.AddElement(this);
				}
				invalidAroundInfluence_ = true;
			}
			if (! map_.loading_ && map_.update_)
			{ // 地面チップも更新
				map_.ChangeMapChip();
			}
			map_.UpdateBuildingList(this);
		}
		
		/** 撤去完了 */
		public void DestructEnd()
		{
			DestructEnd(false);
		}
		
		/** 撤去完了 */
		public void DestructEnd(bool ignoreStairway)
		{
			// Tears the building down in this order: type-0 residents and staff, corridors,
			// visitor links, workshop staff, stairwell restoration, item stock, footprint chips,
			// map lists, and finally Dispose. After this call the object no longer holds a map or
			// model.
			MapChip[][] mapchipsTable = map_.GetDeckMapChips(mapchip_.deck_);

			data.ChipModel model = model_;
			if (model.type_ == 0)
			{ // ホテルの人や横廊下などは隣の建物に出力があるので処理する必要がある
				// Staff are detached from this home. On type-0 maps they are sent home, and those
				// in state 5 first show bubble 37.
				for (int i = 0; i < humans_.Size(); i++)
				{ // 従業員がどこかしらにいるかもしれない
					Human h = (Human) humans_.ElementAt(i);
					h.home_ = null;
					if( h.map_.type_ == 0 )
					{
						if( h.state_ == 5 )
						{
							h.SetFukidashi(37, 20, true);
						}
						h.ReturnHome();
					}
				}
					
				humans_.RemoveAllElements();
				
				// Humans living here, on type-0 maps, are sent home, and any reservation pointing
				// here is cleared.
				for (int i = 0; i < map_.allHumans_.Size(); i++)
				{
					Human h = (Human) map_.allHumans_.ElementAt(i);
					if (h.home_ == this)
					{
						h.home_ = null;
						if( h.map_.type_ == 0 )
						{
							h.ReturnHome();
						}
					}
					if (h.reserve_ == this)
					{
						h.reserve_ = null;
					}
				}

				// Removes a corridor only where both rows of that column hold model 115, the same
				// positions BuildEnd fills.
				if (mapchipsTable[mapchip_.yi_][mapchip_.xi_ + 1].GetModelId() == 115 && mapchipsTable[mapchip_.yi_ - 1][mapchip_.xi_ + 1].GetModelId() == 115)
				{ // 廊下撤去
					map_.Destruct(mapchipsTable[mapchip_.yi_][mapchip_.xi_ + 1]);
				}
				if (mapchipsTable[mapchip_.yi_][mapchip_.xi_ - model.sizeWidth_].GetModelId() == 115 && mapchipsTable[mapchip_.yi_ - 1][mapchip_.xi_ - model.sizeWidth_].GetModelId() == 115)
				{ // 廊下撤去
					map_.Destruct(mapchipsTable[mapchip_.yi_][mapchip_.xi_ - model.sizeWidth_]);
				}
			}
			
			for (int i = 0; i < map_.allHumans_.Size(); i++)
			{
				Human h = (Human) map_.allHumans_.ElementAt(i);
				// Humans of type 0 keep their visit_ and excursion_ references.
				if( h.type_ == 0 ) continue;
				if (h.visit_ == this)
				{
					h.visit_ = null;
					if( h.map_.type_ == 0 )
					{
						h.ReturnHome();
					}
				}
				if (h.excursion_ == this)
				{
					h.excursion_ = null;
				}
			}
				
			// Workshop staff off map type 1 and without followers are removed from the app
			// entirely; the continue skips unlinking them. The rest only lose workshop_, home_ and
			// visit_ where these point here.
			if (model.id_ == 143)
			{
				for (int i = 0; i < humans_.Size(); i++)
				{
					Human workshopHuman = (Human) humans_.ElementAt(i);
					if( workshopHuman.map_.type_ != 1 )
					{
						if( workshopHuman.followers_ == null || workshopHuman.followers_.Size() == 0 )
						{ // スカウトしないとまたねされないっぽいので消した
							apdat_.RemoveHuman(workshopHuman);
							continue;
						}
					}
					
					workshopHuman.workshop_ = null;
					
					if (workshopHuman.home_ == this)
					{
						workshopHuman.home_ = null;
					}
					if (workshopHuman.visit_ == this)
					{
						workshopHuman.visit_ = null;
					}
				}
			}
			
			if (humans_ != null)
			{
				humans_.RemoveAllElements();
			}

			if (!map_.loading_)
			{
				if (model.id_ == 116 || model.id_ == 117)
				{ // 階段なら上段の地面を復活させる
					if (!ignoreStairway)
					{
						Deck upDeck = map_.deck_[mapchip_.deck_ + 1];
						// Collects the other buildings that GetTypeMapChips(16) returns on this
						// deck. A stairwell cell that any of their tables also covers is left
						// untouched, so a shared opening stays open.
						java.util.Vector downStairways = new java.util.Vector();
						Building[] stairways = map_.GetTypeMapChips(16);
						for( int i = 0 ; i < stairways.Length ; i++ )
						{
							if( stairways[i] == this ) continue;
							int deck = stairways[i].mapchip_.deck_;
							if( deck == mapchip_.deck_ )
							{
								downStairways.AddElement(stairways[i]);
							}
						}
						Building downStairway = null;
						int[][][] table = STAIRWAY_STAIRWELL;
						for( int y = 0 ; y < table.Length ; y++ )
						{
							for( int x = 0 ; x < table[y].Length ; x++ )
							{
								int rebuildXi = mapchips_[0][0].xi_ + STAIRWAY_STAIRWELL_OFSX + x;
								int rebuildYi = mapchips_[0][0].yi_ + STAIRWAY_STAIRWELL_OFSY + y;
								int[] param = table[y][x];
								if( param == null ) continue; // 突き抜け
								bool revive = true;
								for( int s = 0 ; s < downStairways.Size() && revive ; s++ )
								{
									Building downS = (Building) downStairways.ElementAt(s);
									for( int ly = 0 ; ly < table.Length && revive ; ly++ )
									{
										for( int lx = 0 ; lx < table[ly].Length && revive ; lx++ )
										{
											if( table[ly][lx] == null ) continue;
											int lrebuildXi = downS.mapchips_[0][0].xi_ + STAIRWAY_STAIRWELL_OFSX + lx;
											int lrebuildYi = downS.mapchips_[0][0].yi_ + STAIRWAY_STAIRWELL_OFSY + ly;
											if( lrebuildXi == rebuildXi && lrebuildYi == rebuildYi )
											{ // 12m系の3つが向かい合ってるいた場合置き換えるのは無しで
												revive = false;
											}
										}
									}
								}
								if( ! revive ) continue;
								
								// A 117 in a cell is remembered. Any other cell is cleared and
								// rebuilt as model 26, with param[1] as the extra argument.
								MapChip upMapchip = upDeck.mapchips_[rebuildYi][rebuildXi];
								if (upMapchip.GetModelId() == 117)
								{
									downStairway = upMapchip.GetBuilding();
								}
								else
								{
									upMapchip.ClearUnderStack();
									map_.Destruct(upMapchip);
						
									map_.Build(26, upDeck.deckNo_, rebuildXi, rebuildYi, true, param[1]);
								}
							}
						}
						
						// Mirrors BuildEnd: the remembered 117 is torn down with ignoreStairway =
						// true, and a 116 is built one row down.
						if( downStairway != null )
						{
							int gxi = downStairway.mapchip_.xi_;
							int gyi = downStairway.mapchip_.yi_;
							downStairway.DestructEnd(true);
							map_.Build(116, upDeck.deckNo_, gxi, gyi + 1, true, 0, true);
						}
					}
				}
			}

			if (specialSetting_ != -1)
			{
				apdat_.itemData_[specialSetting_].stock_++;
			}

			for (int yi = 0; yi < mapchips_.Length; yi++)
			{
				for (int xi = 0; xi < mapchips_[yi].Length; xi++)
				{
					// Model 117 chips are given under-stack 26 again after destruction, so the
					// ground stays in place.
					if (model.id_ == 117)
					{ // 2.5階地面の解体
						mapchips_[yi][xi].ClearUnderStack();
						mapchips_[yi][xi].DestructEnd();
						mapchips_[yi][xi].AddUnderStack(26, 0);
					}
					else
					{
						mapchips_[yi][xi].DestructEnd();
					}
				}
			}
			
			for (int j = 0; j < mapchips_.Length; j++)
			{
				for (int k = 0; k < mapchips_[j].Length; k++)
				{
					mapchips_[j][k] = null;
				}
			}
			mapchips_ = null;
			mapchip_ = null;
			
			map_.buildings_.RemoveElement(this);
			map_.updateBuildings_.RemoveElement(this);
			// model_ is still valid here because Dispose runs last. The map's model lookup tables
			// are left unchanged during loading.
			if (!map_.loading_)
			{
				map_.modelTable_[model_.id_].RemoveElement(this);
				if (model_.type_ != -1)
				{
					map_.modelTypeTable_[model_.type_].RemoveElement(this);
				}
				
				map_.ClearCache();
			}
			
			if (! map_.loading_ && map_.update_)
			{ // 地面チップも更新
				map_.ChangeMapChip();
			}
			this.Dispose();
		}
		
		public int GetUpkeep()
		{
			return model_.upkeep_;
		}
		
		public int GetDestructCost()
		{
			return model_.removal_;
		}
		
		/** フラグチェック */
		public bool Check(int flag)
		{
			// Needs a non-null model_, so it cannot be used after Dispose or on a building that
			// has no model.
			return (model_.flag_ & flag) != 0;
		}
		
		/** 建設中かどうか */
		public bool IsConstructing()
		{
			return buildWait_ > 0;
		}
		
		/** ストリーム化 */
		public void Serialize(java.io.OutputStream os)
		{
			// Conditional blocks depend on model flags and type, so Deserialize must restore the
			// same model before it reads them. Values are narrowed: frame_ and the rank to a
			// signed byte, and counters and coordinates to short, so only values within those
			// ranges round-trip.
			int mId = -1;
			if (model_ != null) mId = model_.id_;
			util.StreamUtil.WriteShort(os, (short)mId);
			util.StreamUtil.WriteByte(os, (sbyte)frame_);
			util.StreamUtil.WriteString(os, name_);
			util.StreamUtil.WriteShort(os, (short)buildWait_);
			util.StreamUtil.WriteShort(os, (short)buildMaxWait_);
			// The position saved is the top-left chip, and Deserialize rebuilds the footprint from
			// it.
			util.StreamUtil.WriteShort(os, (short)mapchips_[0][0].deck_);
			util.StreamUtil.WriteShort(os, (short)mapchips_[0][0].xi_);
			util.StreamUtil.WriteShort(os, (short)mapchips_[0][0].yi_);
			if (model_.Check(16384) && model_.Check(65536))
			{ // 像保存の時は死んでも死ねない
				util.StreamUtil.WriteInt(os, lastVisitorId_);
				util.StreamUtil.WriteByte(os, (sbyte)lastVisitorMonth_);
				util.StreamUtil.WriteBoolean(os, isNameChange_);
				util.StreamUtil.WriteByte(os, (sbyte)highestQuality_);
				util.StreamUtil.WriteInt(os, highestCharge_);
				util.StreamUtil.WriteShort(os, (short)extraCharge_);
				util.StreamUtil.WriteShort(os, (short)extraQuality_);
				util.StreamUtil.WriteShort(os, (short)extraAttraction_);
			}
			util.StreamUtil.WriteByte(os, (sbyte)locationRank_);
			
			if (model_.type_ == 0)
			{ // ちゃんすプレート親方
				util.StreamUtil.WriteByte(os, (sbyte)inviteInvestId_);
				util.StreamUtil.WriteBoolean(os, reserve_);
			}
			
			// Staff are stored as indices into apdat_.allHumans_. IndexOf yields -1 for a human
			// not in that list, and DeserializeFinal skips -1.
			util.StreamUtil.WriteByte(os, (sbyte)(humans_ == null ? 0 : humans_.Size()));
			if (humans_ != null)
			{
				for (int i = 0; i < humans_.Size(); i++)
				{
					util.StreamUtil.WriteShort(os, (short)apdat_.allHumans_.IndexOf(humans_.ElementAt(i)));
				}
			}
			
			if (model_.Check(16384))
			{ // 建物記録
				for (int i = 0; i < visitorRecord_.Length; i++)
				{
					util.StreamUtil.WriteByte(os, (sbyte)visitorRecord_[i].Size());
					for (int j = 0; j < visitorRecord_[i].Size(); j++)
					{
						int[] recordTable = (int[]) visitorRecord_[i].ElementAt(j);
						util.StreamUtil.WriteByte(os, (sbyte)recordTable[VRECORD_CHARA]);
						util.StreamUtil.WriteByte(os, (sbyte)recordTable[VRECORD_SATISFACTION]);
						util.StreamUtil.WriteInt(os, recordTable[VRECORD_MONEY]);
					}
				}
				util.StreamUtil.WriteInt(os, lastMonthProfit_);
				util.StreamUtil.WriteInt(os, thisMonthProfit_);
				
				// The row count and row lengths are written as signed bytes, and each value as a
				// short.
				util.StreamUtil.WriteByte(os, (sbyte)nodeArgs_.Length);
				for (int i = 0; i < nodeArgs_.Length; i++)
				{
					util.StreamUtil.WriteByte(os, (sbyte)nodeArgs_[i].Length);
					for (int j = 0; j < nodeArgs_[i].Length; j++)
					{
						util.StreamUtil.WriteShort(os, (short)nodeArgs_[i][j]);
					}
				}
			}

			if (model_.type_ == 4)
			{ // 道路タイプ
				util.StreamUtil.WriteInt(os, gangwayType_);
			}

			if (model_.specialSettingItems_.Length > 0)
			{ // シアター選曲
				util.StreamUtil.WriteInt(os, specialSetting_);
			}

			// A missing queue is written as count 0, and Deserialize then leaves task_ null.
			if (task_ == null)
			{ // ダミータスク
				util.StreamUtil.WriteInt(os, 0);
			}
			else
			{ // 任意タスク
				util.StreamUtil.WriteInt(os, task_.Size());
				for (int i = 0; i < task_.Size(); i++)
				{
					int[] task = (int[]) task_.ElementAt(i);
					util.StreamUtil.WriteInt(os, task.Length);
					for (int j = 0; j < task.Length; j++)
					{
						util.StreamUtil.WriteInt(os, task[j]);
					}
				}
			}
		}
		
		/** ストリーム化 */
		public void Deserialize(java.io.InputStream stream, java.util.Vector buf)
		{
			// SetModelId runs first, so Check works and visitorRecord_ exists before the
			// conditional blocks are read. map_ must already be set. The read order mirrors
			// Serialize field for field.
			int id = util.StreamUtil.ReadShort(stream);
			frame_ = util.StreamUtil.ReadByte(stream);
			SetModelId(id, frame_);
			
			name_ = util.StreamUtil.ReadString(stream);
			if (! Check(16384))
			{
				name_ = string.Empty;
			}
			buildWait_ = util.StreamUtil.ReadShort(stream);
			buildMaxWait_ = util.StreamUtil.ReadShort(stream);
			int deck = util.StreamUtil.ReadShort(stream);
			int xi = util.StreamUtil.ReadShort(stream);
			int yi = util.StreamUtil.ReadShort(stream);
			// Rebuilds the footprint from the saved top-left cell, rows downward and columns
			// rightward. Each chip is pointed at this building, and the anchor is taken as the
			// bottom-right cell.
			mapchips_ = (MapChip[][]) java.util.JTool.MakeArray<MapChip[][]>(new int[]{model_.sizeHeight_, model_.sizeWidth_});
			for (int i = 0; i < model_.sizeHeight_; i++)
			{
				for (int j = 0; j < model_.sizeWidth_; j++)
				{
					mapchips_[i][j] = map_.deck_[deck].mapchips_[yi + i][xi + j];
					mapchips_[i][j].building_ = this;
				}
			}
			mapchip_ = mapchips_[mapchips_.Length - 1][mapchips_[0].Length - 1];
			
			// The extras are reset first, so models without the optional block end up with zeros,
			// not stale values.
			isNameChange_ = false;
			extraCharge_ = 0;
			extraQuality_ = 0;
			extraAttraction_ = 0;
			if (model_.Check(16384) && model_.Check(65536))
			{ // バージョンアップ時は像保存してたら拾う
				lastVisitorId_ = util.StreamUtil.ReadInt(stream);
				lastVisitorMonth_ = util.StreamUtil.ReadByte(stream);
				isNameChange_ = util.StreamUtil.ReadBoolean(stream);
				highestQuality_ = util.StreamUtil.ReadByte(stream);
				highestCharge_ = util.StreamUtil.ReadInt(stream);
				extraCharge_ = util.StreamUtil.ReadShort(stream);
				extraQuality_ = util.StreamUtil.ReadShort(stream);
				extraAttraction_ = util.StreamUtil.ReadShort(stream);
			}
			locationRank_ = util.StreamUtil.ReadByte(stream);
			
			inviteInvestId_ = -1;
			if (model_.type_ == 0)
			{
				inviteInvestId_ = util.StreamUtil.ReadByte(stream);
				reserve_ = util.StreamUtil.ReadBoolean(stream);
			}
			
			int[] workshopHIndex = new int[util.StreamUtil.ReadByte(stream)];
			for (int i = 0; i < workshopHIndex.Length; i++)
			{
				workshopHIndex[i] = util.StreamUtil.ReadShort(stream);
			}
			// Staff indices are parked in buf because the humans may not be loaded yet. Each
			// building appends one entry, and DeserializeFinal takes the first one, so both passes
			// must visit the buildings in the same order.
			buf.AddElement(workshopHIndex);

			if (model_.Check(16384))
			{ // 建物記録
				for (int i = 0; i < visitorRecord_.Length; i++)
				{
					visitorRecord_[i] = new java.util.Vector();
					int recordSize = util.StreamUtil.ReadByte(stream);
					for (int j = 0; j < recordSize; j++)
					{
						int[] recordTable = new int[VRECORD_END];
						recordTable[VRECORD_CHARA] = util.StreamUtil.ReadByte(stream);
						recordTable[VRECORD_SATISFACTION] = util.StreamUtil.ReadByte(stream);
						recordTable[VRECORD_MONEY] = util.StreamUtil.ReadInt(stream);
						visitorRecord_[i].AddElement(recordTable);
					}
				}
				lastMonthProfit_ = util.StreamUtil.ReadInt(stream);
				thisMonthProfit_ = util.StreamUtil.ReadInt(stream);
				
				nodeArgs_ = new int[util.StreamUtil.ReadByte(stream)][];
				for (int i = 0; i < nodeArgs_.Length; i++)
				{
					int length = util.StreamUtil.ReadByte(stream);
					nodeArgs_[i] = new int[length];
					for (int j = 0; j < nodeArgs_[i].Length; j++)
					{
						nodeArgs_[i][j] = util.StreamUtil.ReadShort(stream);
					}
				}
			}

			if (model_.type_ == 4)
			{ // 道路タイプ
				gangwayType_ = util.StreamUtil.ReadInt(stream);
			}

			if (model_.specialSettingItems_.Length > 0)
			{ // シアター選曲
				specialSetting_ = util.StreamUtil.ReadInt(stream);
			}

			{ // タスクマネージャ
				task_ = null;
				int size = util.StreamUtil.ReadInt(stream);
				if (size > 0)
				{
					task_ = new java.util.Vector();
					for (int i = 0; i < size; i++)
					{
						int length = util.StreamUtil.ReadInt(stream);
						int[] task = new int[length];
						for (int j = 0; j < task.Length; j++)
						{
							task[j] = util.StreamUtil.ReadInt(stream);
						}
						task_.AddElement(task);
					}
				}
			}
			
			// The ground of each footprint chip is refreshed only after all fields are read.
			for (int i = 0; i < mapchips_.Length; i++)
			{
				for (int j = 0; j < mapchips_[i].Length; j++)
				{
					mapchips_[i][j].UpdateGround();
				}
			}
		}
		
		/** ストリーム化 */
		public void DeserializeFinal(java.util.Vector buf)
		{
			// Consumes this building's entry from buf even for models without staff, so later
			// buildings still read their own entry.
			int[] workshopHIndex = (int[]) buf.FirstElement();
			if (model_.id_ == 143 || model_.type_ == 0)
			{ // 工房
				humans_ = new java.util.Vector();
				for (int i = 0; i < workshopHIndex.Length; i++)
				{
					int index = workshopHIndex[i];
					if (index != -1)
					{
						Human workshopH = (Human) apdat_.allHumans_.ElementAt(index);
						humans_.AddElement(workshopH);
					}
				}
			}

			buf.RemoveElementAt(0);
		}
		
		/** リソースの取得 */
		public ui.ResourceManager GetResource()
		{
			data.ChipModel target = model_;
			ui.ResourceManager res = apdat_.resChip_;
			// Models whose sprite number is 1000 or more are drawn from resHull_ instead of
			// resChip_.
			if( target.seb_ >= 1000 )
			{ // 船舶系は巨大画像に潜らせてちょんまげ
				res = apdat_.resHull_;
			}
			return res;
		}
		
		/** 使えるかチェック */
		public bool CheckEnable()
		{
			return ! IsConstructing();
		}
		
		/** 半径searchRange分の矩形情報 */
		private int[] GetAroundRect(int range)
		{
			return GetAroundRect(map_, model_, mapchip_.deck_, mapchip_.xi_, mapchip_.yi_, range);
		}
		
		private static int[] getAroundRect_tmp = new int[4];
		
		/** 半径searchRange分の矩形情報 */
		public static int[] GetAroundRect(Map map, data.ChipModel model, int deck, int x, int y, int range)
		{
			// Returns the shared array {left, top, width, height}. The model footprint ending at
			// (x, y) grows by one cell on each side when left != -1, and then by range - 1 more.
			// Example: a 2x2 model at (10,5) with range 2 gives 9,4 then 8,3 with a 4x4 size, then
			// [7, 2, 6, 6].
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
				chipModels_ = apdat_.chipModels_;
			}
			
			MapChip[][] mapchipsTable = map.GetDeckMapChips(deck);
			int width = model.sizeWidth_;
			int height = model.sizeHeight_;
			int left = x - (width - 1);
			int right = y - (height - 1);
			if (left != -1)
			{
				left--;
				right--;
				width += 2;
				height += 2;
			}
			range--;
			getAroundRect_tmp[0] = left - range;
			getAroundRect_tmp[1] = right - range;
			getAroundRect_tmp[2] = width + range * 2;
			getAroundRect_tmp[3] = height + range * 2;
			return getAroundRect_tmp;
		}

		/*****************************************************************************/
		
		/** 客をカウントする */
		public void AddVisitorRecord(Human human, int money, int satisfaction)
		{
			// Only flag-16384 buildings keep records. A repeat visit by the same human raises the
			// money and satisfaction of the head row in the month of the last visit. Any other
			// visit inserts a new row at the head of the current month. Example: one human paying
			// 300 and then 500 leaves a single row with 500, while profit still grows by 800.
			if (!model_.Check(16384) || visitorRecord_ == null)
			{ // 建設できないものは履歴が残らないのだ
				return;
			}
			
			int[] addTable = null;
			// The month value indexes visitorRecord_, so it must lie between 0 and 11.
			int month = apdat_.save_.ints[1];
			if (lastVisitorId_ == -1 || lastVisitorId_ != human.id_ || visitorRecord_[lastVisitorMonth_].Size() == 0)
			{ // 連続利用でなければ記録列にぶち込んでいき先頭も更新する
				addTable = new int[]{human.characterIndex_, money, satisfaction};
				visitorRecord_[month].InsertElementAt(addTable, 0);
			}
			else
			{ // 前利用者と同じなら先頭にスコアだけ状態変更
				addTable = (int[]) visitorRecord_[lastVisitorMonth_].FirstElement();
				if (addTable[VRECORD_MONEY] < money)
				{
					addTable[VRECORD_MONEY] = money;
				}
				if (addTable[VRECORD_SATISFACTION] < satisfaction)
				{
					addTable[VRECORD_SATISFACTION] = satisfaction;
				}
			}
			lastVisitorId_ = human.id_;
			lastVisitorMonth_ = month;

			if (highestCharge_ < money)
			{
				highestCharge_ = money;
			}
			if (highestQuality_ < satisfaction)
			{
				highestQuality_ = satisfaction;
			}
			// A money value of -1 updates the record and the highest values but adds no profit.
			if (money != -1)
			{
				model_.thisMonthProfit_ += money;
				thisMonthProfit_ += money;
			}
		}

		public void RemoveVisitorRecord(int month)
		{
			if (visitorRecord_ != null)
			{
				// The month must lie between 0 and 11. Buildings without records ignore the call.
				visitorRecord_[month].RemoveAllElements();
			}
		}

		public void ClearVisitorRecord()
		{
			if (visitorRecord_ == null)
			{
				return;
			}
			for (int i = 0; i < visitorRecord_.Length; i++)
			{
				visitorRecord_[i].RemoveAllElements();
			}
		}

		/** ふきだしを表示 */
		public void SetFukidashi(int id, int time)
		{
			SetFukidashi(id, time, false);
		}

		/// <summary>
		/// An expired slot is cleared first, so CheckFukidashiPriority compares the new id against
		/// -1 and not against a stale bubble. A bubble that loses the priority check is dropped,
		/// while the building list is still refreshed.
		/// </summary>
		public void SetFukidashi(int id, int time, bool draw)
		{
			if (drawFukidashiTime_ >= drawFukidashiTimeMax_)
			{
				drawFukidashiNo_ = -1;
			}
			if (fukidashiTime_ >= fukidashiTimeMax_)
			{
				fukidashiNo_ = -1;
			}

			if (draw)
			{
				if (apdat_.CheckFukidashiPriority(id, drawFukidashiNo_))
				{ // 現在のふきだしより優先度が高いので描画対象にする
					drawFukidashiNo_ = id;
					drawFukidashiTimeMax_ = time;
					drawFukidashiTime_ = 0;
				}
			}
			else
			{
				if (apdat_.CheckFukidashiPriority(id, fukidashiNo_))
				{ // 現在のふきだしより優先度が高いので描画対象にする
					fukidashiNo_ = id;
					fukidashiTimeMax_ = time;
					fukidashiTime_ = 0;
				}
			}	
			map_.UpdateBuildingList(this);
		}

		/*****************************************************************************/

		public int[][] GetAroundBuildings(int distance, bool excludeOwn)
		{

            // The route map comes from a depth-first search limited to distance. Candidates are
            // every building, optionally excluding this one, of a model in interestsFacilitys_,
            // and AdjustLinkedBuildings keeps the chips the route reaches.
            Map.RouteNode[][] routeMap = map_.GetRouteMapDFS( mapchip_.deck_, mapchip_.xi_, mapchip_.yi_, distance, null );

			java.util.Vector facList = new java.util.Vector();
			for( int i = 0 ; i < data.Character.interestsFacilitys_.Length ; i++ )
			{
				data.ChipModel fModel = (data.ChipModel) apdat_.chipModels_[data.Character.interestsFacilitys_[i]];
				for( int j = 0; j < map_.modelTable_[fModel.id_].Size() ; j++ )
				{
					object building = map_.modelTable_[fModel.id_].ElementAt(j);
					if( ! excludeOwn || this != building )
					{
						facList.AddElement(building);
					}
				}
			}
			
			MapChip[] arounds = apdat_.AdjustLinkedBuildings( map_, apdat_.BuildingVectorToArray(facList), routeMap, false );
			
			// 複数チップの建物が重複しないよう建物単位のリストを作っておく。
			java.util.Vector facIdList = new java.util.Vector();
			java.util.Vector facCostList = new java.util.Vector();
			for( int i = 0 ; i < arounds.Length ; i++ )
			{
				MapChip m = arounds[i];
				
				Building building = m.GetBuilding();
				
				bool add = true;
				// A building covering several chips is kept once, with the cost of its first
				// listed chip. The cost is divided by 10, so a node cost of 45 becomes distance 4.
				for( int j = facIdList.Size() - 1 ; 0 <= j && add ; j-- )
				{
					if( facIdList.ElementAt(j) == (object) building )
					{
						add = false;
					}
				}
				if( add )
				{
					facIdList.AddElement(building);

					Map.RouteNode near = apdat_.GetNearNeighborNode( map_, routeMap, m.deck_, m.xi_, m.yi_, 0 );

					facCostList.AddElement(new java.lang.JInteger(near.cost_ / 10 ));
				}
			}
			
			int[][] res = (int[][]) java.util.JTool.MakeArray<int[][]>(new int[]{facIdList.Size(), 2});
			for( int i = 0 ; i < res.Length ; i++ )
			{
				// The first column is the index in map_.buildings_, which identifies the building
				// only while that list is unchanged.
				res[i][AROUND_BUILDING] = map_.buildings_.IndexOf(facIdList.ElementAt(i));
				res[i][AROUND_DISTANCE] = ((java.lang.JInteger) facCostList.ElementAt(i)).IntValue();
			}
			return res;
		}

		/** 配置済み加算の更新 */
		public void UpdateBonus(bool show)
		{
			// Rebuilds bonusList_ from scratch. It applies location bonuses filtered by deck and
			// placement, keeps one bonus per location group, and derives locationRank_ with a
			// possible bubble and event. Then it applies combination bonuses that depend on nearby
			// chip counts, and moves newly met bonuses from state 0 to 1. A building still under
			// construction ends with an all-zero list.
			data.ChipModel chip = model_;
			
			if (bonusList_ == null)
			{
				return;
			}
			if (bonusList_ == null)
			{
				bonusList_ = new sbyte[apdat_.bonusData_.Length];
			}

			for (int i = 0; i < bonusList_.Length; i++)
			{ // 初期化
				bonusList_[i] = 0;
			}
			
			if (IsConstructing())
			{ // 建設中は加算対象を出さない
				return;
			}
			
			MapChip[][] mapchips = map_.GetDeckMapChips(mapchip_.deck_);
			// The deck number is counted from 1 relative to the open deck. With open deck 2 a
			// building on deck 3 gets 2, which must appear in the bonus's deck list when that list
			// is not empty.
			int accessDeck = mapchip_.deck_ - map_.GetOpenDeck() + 1;
			for (int i = 0; i < chip.locationTable_.Length; i++)
			{
				data.BonusData bonus = apdat_.bonusData_[chip.locationTable_[i]];
				
				if (bonus.deck_.Length > 0 && main.AppData.SearchInteger(bonus.deck_, (int) accessDeck) == -1)
				{
					continue;
				}
				
				bool flag = true;
				for (int j = 0; j < bonus.place_.Length && flag; j++)
				{ // 建物設置場所が関係しているか
					// Every place code must pass. -1 is ignored; 0 fails outdoors; 1 fails
					// indoors; 2 passes only on the last deck; 3 passes only below the last deck.
					// Code 4 needs a type-0 model with a model-115 chip right of the anchor or
					// left of the top-left cell. Code 5 needs 108, 109 or 110 beside the
					// footprint, 108 or 109 with no ground model above the top-left cell, or 109
					// below the anchor.
					int place = bonus.place_[j];
					if (place == -1)
					{
						continue;
					}
					else if (place == 0)
					{
						if (mapchip_.CheckOutdoor())
						{
							flag = false;
						}
					}
					else if (place == 1)
					{
						if (mapchip_.CheckIndoor())
						{
							flag = false;
						}
					}
					else if (place == 2)
					{
						if (mapchip_.deck_ < map_.deck_.Length - 1)
						{
							flag = false;
						}
					}
					else if (place == 3)
					{
						if (mapchip_.deck_ >= map_.deck_.Length - 1)
						{
							flag = false;
						}
					}
					else if (place == 4)
					{ // 道路との接触
						flag = false;
						if (chip.type_ == 0)
						{
							if (map_.CheckDataRange(mapchip_.deck_, mapchip_.xi_ + 1, mapchip_.yi_))
							{
								MapChip link = mapchips[mapchip_.yi_][mapchip_.xi_ + 1];
								if (link != null && link.GetModelId() == 115)
								{
									flag = true;
								}
							}
							if (map_.CheckDataRange(mapchips_[0][0].deck_, mapchips_[0][0].xi_ - 1, mapchips_[0][0].yi_))
							{
								MapChip link = mapchips[mapchips_[0][0].yi_][mapchips_[0][0].xi_ - 1];
								if (link != null && link.GetModelId() == 115)
								{
									flag = true;
								}
							}
						}
					}
					else if (place == 5)
					{ // 近隣
						flag = false;
						if (map_.CheckDataRange(mapchip_.deck_, mapchip_.xi_ + 1, mapchip_.yi_))
						{
							MapChip link = mapchips[mapchip_.yi_][mapchip_.xi_ + 1];
							if (link != null)
							{
								if (link.GetModelId() == 108 || link.GetModelId() == 110 || link.GetModelId() == 109)
								{
									flag = true;
								}
							}
						}
						if (map_.CheckDataRange(mapchips_[0][0].deck_, mapchips_[0][0].xi_ - 1, mapchips_[0][0].yi_))
						{
							MapChip link = mapchips[mapchips_[0][0].yi_][mapchips_[0][0].xi_ - 1];
							if (link != null)
							{
								if (link.GetModelId() == 108 || link.GetModelId() == 110 || link.GetModelId() == 109)
								{
									flag = true;
								}
							}
						}
						if (map_.CheckDataRange(mapchips_[0][0].deck_, mapchips_[0][0].xi_, mapchips_[0][0].yi_ - 1))
						{
							MapChip link = mapchips[mapchips_[0][0].yi_ - 1][mapchips_[0][0].xi_];
							if (link != null)
							{
								if (link.GetModelId() == 108 || link.GetModelId() == 109)
								{
									if (link.groundModel_ == -1)
									{
										flag = true;
									}
								}
							}
						}
						if (map_.CheckDataRange(mapchip_.deck_, mapchip_.xi_, mapchip_.yi_ + 1))
						{
							MapChip link = mapchips[mapchip_.yi_ + 1][mapchip_.xi_];
							if (link != null && link.GetModelId() == 109)
							{
								flag = true;
							}
						}
					}
				}
				
				if (! flag)
				{
					continue;
				}
				bonusList_[bonus.id_] = 1;
			}
			
			// Walks from the highest index down. An active bonus with a location group zeroes
			// every lower-index bonus of the same group. If bonuses 3 and 7 share a group and are
			// both active, only 7 survives.
			for (int i = bonusList_.Length - 1; i >= 0; i--)
			{ // 加算の加算(落とし穴)は消す
				if (bonusList_[i] == 0) continue;
				data.BonusData bd = apdat_.bonusData_[i];
				if (bd.locationGroup_ == -1) continue;
				for (int j = i-1; j >= 0; j--)
				{
					if (bonusList_[i] == 1 && apdat_.bonusData_[j].locationGroup_ == bd.locationGroup_)
					{
						bonusList_[j] = 0;
					}
				}
			}
			
			int befRank = locationRank_;
			int renge = 0;
			// Sums the scores of the active location bonuses, and the rank is sum*2 /
			// locationMaxTotalScore_. With a maximum of 10, sums of 4, 6 and 10 give ranks 0, 1
			// and 2. A sum of 0 leaves -1.
			for (int i = 0; i < chip.locationTable_.Length; i++)
			{
				int attp = chip.locationTable_[i];
				if (bonusList_[attp] == 0)
				{
					continue;
				}
				renge += chip.locationScore_[i];
			}
			
			locationRank_ = -1;
			if (renge > 0)
			{
				locationRank_ = renge * 2 / chip.locationMaxTotalScore_;
			}
			if (locationRank_ != -1 && befRank != locationRank_ && show)
			{ // 新規配置したらSEなってほしいから返るパターンもふきだし出す
				// Shows bubble 32 + rank whenever the rank changes and show is set, including a
				// change back to an earlier rank.
				SetFukidashi(32 + locationRank_, FUKIDASHI_HEIGHT, true);

				// Event 187 fires at most once: when save_.ints[66] is positive, on the first
				// active type-0 bonus with a positive third value.
				if (apdat_.save_.ints[66] > 0 && !apdat_.CheckAlreadyEvent(187))
				{
					for (int i = 0; i < bonusList_.Length; i++ )
					{
						if( apdat_.bonusData_[i].type_ == 0 && bonusList_[i] == 1 && apdat_.bonusData_[i].speck_[2] > 0 )
						{
							apdat_.ExecEvent(187, apdat_.save_.strs[0] + "\t" + chip.name_ + "\t" + form.MyFormBase.LT("<0>施設", apdat_.bonusData_[i].name_), null);
							break;
						}
					}
				}
			}
			
			
			// Counts per chip model id in a two-cell ring around the footprint. The array is the
			// shared scratch array from GetAroundChips.
			int[] recordAttp = GetAroundChips(AROUND_RANGE);
			
			// 最大投影数を確保
			if (updateCombinations_tmp == null)
			{
				updateCombinations_tmp = new int[apdat_.chipModels_.Length];
			}
			
			// 施設組み合わせリスト(投影リスト)
			for (int i = 0; i < recordAttp.Length; i++)
			{
				updateCombinations_tmp[i] = 0;
			}
			
			// Combination bonuses skip type 0, which is handled above. Type 2 counts only when its
			// state is not 1 and its event term script passes. The building's own model must be in
			// facilities_, unless flag 1 is set and the model appears among aroundFacility_. In
			// that case its own entries are checked against facilities_[0].
			for (int i = 0; i < apdat_.bonusData_.Length; i++)
			{
				data.BonusData bd = apdat_.bonusData_[i];
				if (bd.type_ == 0)
				{
					continue;
				}
				if (bd.type_ == 2 && (bd.state_ == 1 || !apdat_.CheckTermScript(bd.eventTerm_)))
				{ // イベント加算は期間通り
					continue;
				}

				bool excludeCenter = false;
				if (main.AppData.SearchInteger(bd.facilities_, chip.id_) == -1)
				{ // メイン施設のフィルタリング
					if (bd.Check(1))
					{
						for (int j = 0; j < bd.aroundFacility_.Length; j++)
						{ // 中央配置でセンターの場所に自分が来ると補正かかるっぽい
							if (bd.aroundFacility_[j][0] == chip.id_)
							{
								excludeCenter = true;
							}
						}
					}
					if (! excludeCenter)
					{ // センター指定に自分がなかったら配置IDリストに自分がなかったら抜ける
						continue;
					}
				}
				
				// First pass: every required neighbour model must appear at least once.
				bool flag = true;
				for (int j = 0; j < bd.aroundFacility_.Length; j++)
				{ // 周辺施設の存在フィルタリング
					int arrayIndex = bd.aroundFacility_[j][0];
					if (arrayIndex == chip.id_ && excludeCenter)
					{ // 自分で自分を判定しようとしたときは、0番目に置いとく
						arrayIndex = bd.facilities_[0];
					}
					if (recordAttp[arrayIndex] == 0)
					{ // ないなら場所として使われない
						flag = false;
					}
				}
				if (! flag)
				{
					continue;
				}
				
				flag = true;
				// Second pass: each {model, count} entry uses up counts from a copy. Two entries
				// of {5,1} with a single model-5 chip nearby pass the first entry, leaving 0, and
				// fail the second.
				System.Array.Copy(recordAttp, 0, updateCombinations_tmp, 0, recordAttp.Length);
				for (int j = 0; j < bd.aroundFacility_.Length; j++)
				{ // 周辺施設の位置記録との比較
					int arrayIndex = bd.aroundFacility_[j][0];
					if (arrayIndex == chip.id_ && excludeCenter)
					{
						arrayIndex = bd.facilities_[0];
					}
					if (updateCombinations_tmp[arrayIndex] < bd.aroundFacility_[j][1])
					{ // ないなら場所として使われない
						flag = false;
					}
					updateCombinations_tmp[arrayIndex] -= bd.aroundFacility_[j][1];
				}
				if (flag)
				{
					bonusList_[i] = 1;
				}
			}
			
			// Every bonus that is now active and still in state 0 changes to state 1.
			for (int j = 0; j < bonusList_.Length; j++)
			{
				if (bonusList_[j] > 0 && apdat_.bonusData_[j].state_ == 0)
				{
					apdat_.bonusData_[j].ChangeState(1);
				}
			}
		}
		
		/** 高さ取得 */
		public int GetHeight()
		{
			if (IsConstructing())
			{
				return 0;
			}
			return model_.height_;
		}
		
		private static int[] getAroundChips_tmp;

		/** 周辺チップ位置配列の取得 */
		public int[] GetAroundChips()
		{
			return GetAroundChips(1, false);
		}
		
		/** 周辺チップ位置配列の取得 */
		public int[] GetAroundChips(int range)
		{
			return GetAroundChips(range, false);
		}
		
		private static bool[][] getAroundChips_check;
		/** 周辺チップ位置配列の取得 */
		public int[] GetAroundChips(int range, bool excludeDouble)
		{
			// Counts, per chip model id, a ring of cells around the footprint into the shared
			// array. A chip counts its own model, its building's model if that differs, and its
			// ground model when it is a space chip. excludeDouble counts each building only once.
			MapChip[][] mapchipsTable = map_.GetDeckMapChips(mapchip_.deck_);
			if (getAroundChips_tmp == null)
			{
				getAroundChips_tmp = new int[apdat_.chipModels_.Length];
			}
			
			for (int i = 0; i < getAroundChips_tmp.Length; i++)
			{
				getAroundChips_tmp[i] = 0;
			}
			
			if (getAroundChips_check == null)
			{
				// The visited grid is fixed at 100x100, so the deck's chip table must fit in it.
				// Only the cells of the deck table are reset.
				getAroundChips_check = (bool[][]) java.util.JTool.MakeArray<bool[][]>(new int[]{100, 100});
			}
			
			for (int i = 0; i < mapchipsTable.Length; i++)
			{
				for (int j = 0; j < mapchipsTable[i].Length; j++)
				{
					getAroundChips_check[i][j] = false;
				}
			}
			
			int[] aroundRect = this.GetAroundRect(range);
			java.util.Vector buildDouble = null;
			if (excludeDouble)
			{
				buildDouble = new java.util.Vector();
			}
			for (int i = 0; i < aroundRect[3]; i++)
			{
				for (int j = 0; j < aroundRect[2]; j++)
				{
					// Skips the interior. With range 2 on a 2x2 model the rectangle is 6x6; rows
					// and columns 0, 1, 4 and 5 are scanned, 32 cells, and the skipped 2x2 centre
					// is the building itself. With range 1 the 4x4 rectangle leaves a one-cell
					// ring.
					if (range / 2 < i && i < aroundRect[3] - range && range / 2 < j && j < aroundRect[2] - range)
					{
						continue;
					}
					int xi = aroundRect[0] + j;
					int yi = aroundRect[1] + i;
					if (! map_.CheckLot(mapchip_.deck_, xi, yi))
					{
						continue;
					}
					
					// Chips still under construction add nothing to the counts.
					if (mapchipsTable[yi][xi] == null || mapchipsTable[yi][xi].IsConstructing())
					{
						continue;
					}
					if (getAroundChips_check[yi][xi])
					{
						continue;
					}
					getAroundChips_check[yi][xi] = true;
					
					MapChip mapchip = mapchipsTable[yi][xi];
					data.ChipModel model = mapchip.GetModel();
					if (model != null)
					{
						bool flag = true;
						Building building = mapchip.GetBuilding();
						if (excludeDouble && building != null)
						{
							if (buildDouble.IndexOf(building) != -1)
							{
								flag = false;
							}
							else
							{
								buildDouble.AddElement(building);
							}
						}
						if (flag)
						{
							getAroundChips_tmp[model.id_]++;
						}
					}
					
					Building building2 = mapchip.GetBuilding();
					if (building2 != null && building2.model_ != model)
					{
						bool toCount = true;
						if (excludeDouble)
						{
							if (buildDouble.IndexOf(building2) != -1)
							{
								toCount = false;
							}
							else
							{
								buildDouble.AddElement(building2);
							}
						}
						if (toCount)
						{
							getAroundChips_tmp[building2.model_.id_]++;
						}
					}
					
					if (mapchip.CheckSpace() && mapchip.groundModel_ != -1)
					{
						getAroundChips_tmp[mapchip.groundModel_]++;
					}
				}
			}
			return getAroundChips_tmp;
		}
		
		/** 記録数を返すよ */
		public int GetVisitorRecordNum()
		{
			int count = 0;
			
			if (visitorRecord_ != null)
			{
				for (int i = 0; i < visitorRecord_.Length; i++)
				{
					if (visitorRecord_[i] != null)
					{
						count += visitorRecord_[i].Size();
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Builds the link caches from a full route map rooted at the anchor. For each reachable
		/// cell that is a building's anchor chip, it keeps the lowest cost/10 per building, grouped
		/// by model id. A separate list then gathers the linked buildings to use for deck changes.
		/// </summary>
		private void UpdateLinkInfo()
		{
			
			// チップモデルの種別 : { 建物 : 距離 }
			java.util.Vector[] facHash = new java.util.Vector[apdat_.chipModels_.Length];

			int deck = mapchip_.deck_;
			MapChip[][] mapchipsTable = map_.deck_[mapchip_.deck_].mapchips_;
			Map.RouteNode[][] routeMap = map_.GetRouteMapDFS(mapchip_.deck_, mapchip_.xi_, mapchip_.yi_);
			for(int yi = 0 ; yi < routeMap.Length ; yi++ )
			{
				for( int xi = 0 ; xi < routeMap[yi].Length ; xi++ )
				{
					Map.RouteNode near = apdat_.GetNearNeighborNode( map_, routeMap, deck, xi, yi, 0 );
					if( near == null || mapchipsTable[yi][xi] == null ) continue;

					Building building = mapchipsTable[yi][xi].GetBuilding();
					
					// Only the anchor chip is accepted, so a multi-chip building is measured at
					// one cell.
					if(building == null || building.mapchip_ != mapchipsTable[yi][xi] ) continue; // 建物本体のみ
					
					int challenge = building.model_.id_;

					if( facHash[challenge] == null )
					{
						facHash[challenge] = new java.util.Vector();
					}

					int cost = near.cost_ / 10;

					bool registed = false;
					java.util.Vector list = facHash[challenge];
					for( int i = 0 ; i < list.Size() ; i++ )
					{
						object[] param = (object[]) list.ElementAt(i);
						if( param[0] == building )
						{ // 登録済み
							registed = true;
							int dist = ((java.lang.JInteger) param[1]).IntValue();
							if( cost < dist )
							{
								param[1] = new java.lang.JInteger(cost);
							}
							break;
						}
					}
					
					if( ! registed )
					{ // 多重登録防止
						facHash[challenge].AddElement(new object[]{building, new java.lang.JInteger(cost)});
					}
				}
			}
			
			// 配列変換
			linkBuildings_ = (Building[][]) java.util.JTool.MakeArray<Building[][]>(new int[]{facHash.Length, 0});
			linkBuildingsDist_ = (int[][]) java.util.JTool.MakeArray<int[][]>(new int[]{facHash.Length, 0});
			for( int i = 0 ; i < facHash.Length ; i++ )
			{
				if( facHash[i] == null ) continue;
				
				java.util.Vector list = facHash[i];
				
				linkBuildings_[i] = new Building[list.Size()];
				linkBuildingsDist_[i] = new int[list.Size()];
				
				for( int j = 0 ; j < list.Size() ; j++ )
				{
					object[] param = (object[]) list.ElementAt(j);
					linkBuildings_[i][j] = (Building) param[0];
					linkBuildingsDist_[i][j] = ((java.lang.JInteger) param[1]).IntValue();
				}
			}
			
			// 上下段
			java.util.Vector linkStairwayHash = new java.util.Vector();
			// Every linked building whose model carries flag 8388608 becomes a stairway candidate
			// at its route distance.
			for( int i = 0 ; i < linkBuildings_.Length ; i++ )
			{
				if( linkBuildings_[i] == null || apdat_.chipModels_[i] == null || ! apdat_.chipModels_[i].Check(8388608) ) continue;
				for( int j = 0 ; j < linkBuildings_[i].Length ; j++ )
				{
					if( linkBuildings_[i][j] != null )
					{
						linkStairwayHash.AddElement(new object[]{linkBuildings_[i][j],new java.lang.JInteger(linkBuildingsDist_[i][j])});
					}
				}
			}
			
			// 上下の階段
			data.ChipModel md = model_;
			int stairwayId = md.id_;
			int baseXi = mapchips_[0][0].xi_;
			int baseYi = mapchips_[0][0].yi_;
			int width = mapchips_[0].Length;
			int height = mapchips_.Length;
			// Models 116 and 117 also link, at distance 0, to the buildings on deck_ + 1 just left
			// of the top-left cell and just right of the footprint. Model 1 links to a 116 or 117
			// one cell left or right on deck_ - 1.
			if (stairwayId == 116 || stairwayId == 117)
			{
				MapChip[][] upMapchipsTable = map_.deck_[mapchip_.deck_ + 1].mapchips_;
				Building upStairway = upMapchipsTable[baseYi][baseXi - 1].GetBuilding();
				if( upStairway != null )
				{
					linkStairwayHash.AddElement(new object[]{upStairway,new java.lang.JInteger(0)});
				}
				upStairway = upMapchipsTable[baseYi][baseXi + width].GetBuilding();
				if( upStairway != null )
				{
					linkStairwayHash.AddElement(new object[]{upStairway,new java.lang.JInteger(0)});
				}
			}
			if (stairwayId == 1)
			{
				MapChip[][] downMapchipsTable = map_.deck_[mapchip_.deck_ - 1].mapchips_;
				int[] xis = {-1, 1};
				for( int i = 0 ; i < xis.Length ; i++ )
				{
					Building downStairway = downMapchipsTable[baseYi][baseXi + xis[i]].GetBuilding();
					if( downStairway == null ) continue;
					if( downStairway.model_.id_ == 116 )
					{
						linkStairwayHash.AddElement(new object[]{downStairway,new java.lang.JInteger(0)});
					}
					else if( downStairway.model_.id_ == 117 )
					{
						linkStairwayHash.AddElement(new object[]{downStairway,new java.lang.JInteger(0)});
					}
				}
			}
			
			// 配列変換
			linkStairways_ = new Building[linkStairwayHash.Size()];
			linkStairwaysDist_ = new int[linkStairwayHash.Size()];
			for( int i = 0 ; i < linkStairways_.Length ; i++ )
			{
				object[] param = (object[]) linkStairwayHash.ElementAt(i);
				linkStairways_[i] = (Building) param[0];
				linkStairwaysDist_[i] = ((java.lang.JInteger) param[1]).IntValue();
			}
			
			
			// The caches stay as built until invalidLinkInfo_ is set to true again.
			invalidLinkInfo_ = false;
		}
		
		private bool CheckLinkInfo()
		{
			// Rebuilds only when the caches are marked stale and construction has finished, and
			// returns true only when it did rebuild. Before that the fields keep their previous
			// values, which can be null.
			if (! invalidLinkInfo_)
			{
				return false;
			}
			if (IsConstructing())
			{
				return false;
			}

			UpdateLinkInfo();
			return true;
		}
		
		public bool CheckUpStairway2()
		{
			return model_.id_ == 116 || model_.id_ == 117;
		}
		
		public bool CheckDownStairway2()
		{
			return model_.id_ == 1;
		}
		
		public int[][] GetLinkBuildingsDist()
		{
			// The returned arrays are the cached fields themselves, so callers share them with
			// every other caller.
			CheckLinkInfo();
			return linkBuildingsDist_;
		}

		public Building[][] GetLinkBuildings()
		{
			CheckLinkInfo();
			return linkBuildings_;
		}
		
		public int[] GetLinkStairwaysDist()
		{
			CheckLinkInfo();
			return linkStairwaysDist_;
		}

		public Building[] GetLinkStairways()
		{
			CheckLinkInfo();
			return linkStairways_;
		}

		/** ノード位置の取得 */
		private static int[] getNodePosition_tmp = new int[2];
		public int[] GetNodePosition(int index)
		{
			// Adds node offsets [2] and [3] to the isometric position of the anchor. The result is
			// a shared static array, overwritten by the next call.
			data.ChipModel model = model_;
			int[] nodeParam = model.nodes_[index];
			int[] isoParam = apdat_.GetIsometric(mapchip_.xi_, mapchip_.yi_);
			getNodePosition_tmp[0] = isoParam[0] + nodeParam[2];
			getNodePosition_tmp[1] = isoParam[1] + nodeParam[3];
			return getNodePosition_tmp;
		}
		
		/** x,yを起点としたw,h矩形の影響値取得 */
		public static int GetAttractionEffectPower(int x, int y, int w, int h)
		{
			// Weighs a cell by its place in the ring. On the outer ring, corners give 4, the cells
			// next to corners give 3 and the rest give 2. On the second ring, corners give 1 and
			// the rest give 0. In a 6x6 ring, (0,0) is 4, (1,0) is 3, (2,0) is 2, (1,1) is 1 and
			// (2,1) is 0.
			if (y == 0 || y == h - 1)
			{
				if (x == 0 || x == w - 1)
				{
					return 4;
				}
				else if (x == 1 || x == w - 2)
				{
					return 3;
				}
				else
				{
					return 2;
				}
			}
			else if (x == 0 || x == w - 1)
			{
				if (y == 1 || y == h - 2)
				{
					return 3;
				}
				else
				{
					return 2;
				}
			}
			else if (y == 1 || y == h - 2)
			{
				if (x == 1 || x == w - 2)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
			else if (x == 1 || x == w - 2)
			{
				return 0;
			}
				return 0;
		}

		/// <summary>
		/// Returns the new attraction and keeps the previous one only to choose a bubble. A
		/// building under construction gets 0. Flag-16384 buildings add the model base, the extra
		/// amount, the item charm, weighted neighbours and ground, and their bonuses. Any other
		/// building adds only the base and the extra amount.
		/// </summary>
		public int UpdateAttraction(bool show)
		{
			int location = attraction_;
			attraction_ = 0;
			
			if (IsConstructing())
			{
				return attraction_;
			}
			
			MapChip[][] mapchipsTable = map_.GetDeckMapChips(mapchip_.deck_);
			data.ChipModel chip = model_;

			if( Check(16384) )
			{
				int[] rect = this.GetAroundRect(AROUND_RANGE);
			
				attraction_ += chip.GetAttraction(mapchip_.CheckIndoor());
				attraction_ += extraAttraction_;

				if( specialSetting_ != -1 )
				{
					attraction_ += apdat_.itemData_[specialSetting_].specialSettingCharm_;
				}

				for (int i = 0; i < rect[3]; i++)
				{
					for (int j = 0; j < rect[2]; j++)
					{
						// Skips the same interior as GetAroundChips with range 2, leaving a
						// two-cell ring.
						if (1 < i && i < rect[3] - 2 && 1 < j && j < rect[2] - 2)
						{
							continue;
						}
						
						int xi = rect[0] + j;
						int yi = rect[1] + i;
						if (! map_.CheckLot(mapchip_.deck_, xi, yi))
						{
							continue;
						}
						
						if (mapchipsTable[yi][xi] == null || mapchipsTable[yi][xi].IsConstructing())
						{
							continue;
						}
						
						MapChip tmpMapchip = mapchipsTable[yi][xi];
						data.ChipModel tmpModel = tmpMapchip.GetModel();
						if (tmpModel != null)
						{
							if (tmpModel.Check(262144) || tmpModel.type_ == 1)
							{
								int location2 = tmpModel.GetAttraction(mapchipsTable[yi][xi].CheckIndoor());
								// Weights 0 to 4 divide by 1, 2, 4, 8 and 10. A neighbour worth 20
								// adds 20 in the inner ring but only 2 at an outer corner. Only
								// flag-262144 or type-1 neighbours count.
								int range = GetAttractionEffectPower(j, i, rect[2], rect[3]);
								if (range == 0)
								{
									location2 /= 1;
								}
								else if (range == 1)
								{
									location2 /= 2;
								}
								else if (range == 2)
								{
									location2 /= 4;
								}
								else if (range == 3)
								{
									location2 /= 8;
								}
								else if (range == 4)
								{
									location2 /= 10;
								}
								attraction_ += location2;
							}
						}
						
						if (tmpMapchip.CheckSpace() && tmpMapchip.groundModel_ != -1)
						{
							int location3 = apdat_.chipModels_[tmpMapchip.groundModel_].GetAttraction(tmpMapchip.CheckIndoor());
							int range2 = GetAttractionEffectPower(j, i, rect[2], rect[3]);
							if (range2 == 0)
							{
								location3 /= 1;
							}
							else if (range2 == 1)
							{
								location3 /= 2;
							}
							else if (range2 == 2)
							{
								location3 /= 4;
							}
							else if (range2 == 3)
							{
								location3 /= 8;
							}
							else if (range2 == 4)
							{
								location3 /= 10;
							}
							attraction_ += location3;
						}
					}
				}
				
				for (int i = 0; i < bonusList_.Length; i++)
				{
					if (bonusList_[i] == 0)
					{
						continue;
					}
					data.BonusData bonus = (data.BonusData) apdat_.bonusData_[i];
					attraction_ += bonus.speck_[2];
				}

				// Event 188 fires once, the first time any building reaches 20.
				if (!apdat_.CheckAlreadyEvent(188) && attraction_ >= 20)
				{
					apdat_.ExecEvent(188, GetName(), null);
				}
			}
			else
			{
				attraction_ += chip.GetAttraction(mapchip_.CheckIndoor());
				attraction_ += extraAttraction_;
			}

			// No bubble on the first calculation, because the previous value is still 0.
			if (show && location > 0)
			{
				if (location < attraction_)
				{ // 魅力度アップ!!
					SetFukidashi(10, 20, true);
				}
				else if (location > attraction_)
				{ // 魅力度ダウン!!
					SetFukidashi(11, 20, true);
				}
			}

			// The comparison is <=, so a tie replaces the stored record name. A renamed building
			// stores name_ alone; otherwise the model name and name_ are joined with a space.
			if (Check(16384) && Check(65536) && apdat_.save_.ints[33] <= attraction_)
			{ // 歴代最高魅力度
				apdat_.save_.ints[33] = attraction_;
				if( isNameChange_ )
				{
					apdat_.save_.strs[5] = name_;
				}
				else
				{
					apdat_.save_.strs[5] = model_.name_ + " " + name_;
				}
			}

			return attraction_;
		}
		
		/** 親近度の更新 */
		public void UpdateAffinity(bool show)
		{
			// Only flag-16384 buildings have affinities. The previous sum leaves out the last
			// slot, and a building under construction is left all zero.
			if (!Check(16384))
			{ // 一時的な施設は親近度を持たない
				return;
			}
			
			int location = 0;
			for (int i = 0; i < affinities_.Length - 1; i++)
			{
				location += affinities_[i];
			}
			for (int i = 0; i < affinities_.Length; i++)
			{
				affinities_[i] = 0;
			}
			if (IsConstructing())
			{
				return;
			}
			
			data.ChipModel chip = model_;
			
			// 初期値
			for (int i = 0; i < affinities_.Length; i++)
			{
				affinities_[i] = chip.affinities_[i];
			}
			
			// bonusから加算
			for (int i = 0; i < bonusList_.Length; i++)
			{
				if (bonusList_[i] == 0)
				{
					continue;
				}
				data.BonusData bonus = (data.BonusData) apdat_.bonusData_[i];
				for (int j = 0; j < bonus.affinity_.Length; j++)
				{ // 加算効果は50まで
					// Bonuses add up, and each slot is capped at 50 after every addition.
					affinities_[j] = (short) main.AppData.ClampMax(affinities_[j] + bonus.affinity_[j], 50);
				}
			}

			if (model_.id_ == 138 && specialSetting_ != -1 && apdat_.itemData_[specialSetting_].data_[0][0] == 1)
			{ // ダンス劇場の選曲効果
				affinities_[0] = (short)main.AppData.ClampMax(affinities_[0] + 20, 50);
				affinities_[2] = (short)main.AppData.ClampMax(affinities_[2] + 20, 50);
				affinities_[4] = (short)main.AppData.ClampMax(affinities_[4] + 20, 50);
				affinities_[6] = (short)main.AppData.ClampMax(affinities_[6] + 20, 50);
			}

			// Each slot except the last is raised back to the model's base value. A base of 30
			// with a -15 bonus ends at 30, and a base of 60 that the cap cut to 50 returns to 60.
			for (int i = 0; i < affinities_.Length - 1; i++)
			{
				affinities_[i] = (short)main.AppData.ClampMin((int) affinities_[i], (int) chip.affinities_[i]);
			}

			// 親近度増減通知
			int newLocation = 0;
			for (int i = 0; i < affinities_.Length - 1; i++)
			{
				newLocation += affinities_[i];
			}
			// Bubble 12 or 13 appears only when the sum changes and the old sum was positive.
			if (show && location > 0)
			{
				if (location < newLocation)
				{ // 親近度アップ!!
					SetFukidashi(12, 20, true);
				}
				else if (location > newLocation)
				{ // 親近度ダウン!!
					SetFukidashi(13, 20, true);
				}
			}
		}
		
		/** 親近度、魅力度、加算 一斉更新 */
		public void UpdateAroundInfluence(bool show)
		{
			// The flag is cleared before the null check, so a disposed building drops out quietly.
			// Bonus runs first because attraction and affinity read bonusList_. Buildings no
			// longer in map_.buildings_ are only removed from the invalid queue.
			invalidAroundInfluence_ = false;
			if (map_ == null)
			{ // 破棄済み
				return;
			}
			
			map_.invalidBuildings_.RemoveElement(this);
			if (map_.buildings_.IndexOf(this) != -1)
			{
				UpdateBonus(show);
				UpdateAttraction(show);
				UpdateAffinity(show);
			}
		}
		
		/** 破棄する */
		public void Dispose()
		{
			// Only drops references. Any later call that reads map_ or model_ would fail, and only
			// UpdateAroundInfluence checks for it.
			map_ = null;
			name_ = null;
			model_ = null;
			mapchip_ = null;
			if (mapchips_ != null)
			{
				for (int i = 0; i < mapchips_.Length; i++)
				{
					for (int j = 0; j < mapchips_[i].Length; j++)
					{
						mapchips_[i][j] = null;
					}
					mapchips_[i] = null;
				}
				mapchips_ = null;
			}
			if (humans_ != null)
			{
				humans_.RemoveAllElements();
			}
			humans_ = null;
			if (visitorRecord_ != null)
			{
				for (int i = 0; i < visitorRecord_.Length; i++)
				{
					if (visitorRecord_[i] != null)
					{
						visitorRecord_[i].RemoveAllElements();
					}
					visitorRecord_[i] = null;
				}
				visitorRecord_ = null;
			}
			bonusList_ = null;
			linkBuildingsDist_ = null;
			if (linkBuildings_ != null)
			{
				for (int i = 0; i < linkBuildings_.Length; i++)
				{
					for (int j = 0; j < linkBuildings_[i].Length; j++)
					{
						linkBuildings_[i][j] = null;
					}
					linkBuildings_[i] = null;
				}
				linkBuildings_ = null;
			}
			linkStairwaysDist_ = null;
			if (linkStairways_ != null)
			{
				for (int i = 0; i < linkStairways_.Length; i++)
				{
					linkStairways_[i] = null;
				}
				linkStairways_ = null;
			}
			if (nodeArgs_ != null)
			{
				for (int i = 0; i < nodeArgs_.Length; i++)
				{
					nodeArgs_[i] = null;
				}
				nodeArgs_ = null;
			}
			if (task_ != null)
			{
				task_.RemoveAllElements();
			}
			task_ = null;
			affinities_ = null;
		}
		
		/** 料金取得 */
		public int GetCharge()
		{
			data.ChipModel model = model_;
			// The initial charge plus every adjustment from GetChargeBonus.
			return model.GetInitialCharge() + GetChargeBonus();
		}

		/** 料金ボーナスの取得 */
		public int GetChargeBonus()
		{
			data.ChipModel model = model_;
			// Adds the building and model extras, the attraction-based charge and, when an item is
			// set, its price.
			int extra = ((extraCharge_ + model.extraCharge_) + GetAttractCharge());
			if (specialSetting_ != -1)
			{
				extra += apdat_.itemData_[specialSetting_].specialSettingPrice_;
			}
			return extra;
		}
		
		public int GetAttractCharge()
		{
			data.ChipModel model = model_;
			// Takes attraction*20 as a target and pulls it halfway down toward base, base*1.25 and
			// base*1.5 in turn whenever it is higher, then floors it to hundreds. With base 1000
			// and attraction 100: 2000 becomes 1500, then 1375, then stays, giving 1300.
			// Attraction 30 keeps 600.
			int goldenCharge = attraction_ * 20;
			int charge = model.GetCharge();
			int newCharge = model.GetCharge();
			if (newCharge < goldenCharge)
			{
				goldenCharge = newCharge + (goldenCharge - newCharge) / 2;
			}
			newCharge += charge / 4;
			if (newCharge < goldenCharge)
			{
				goldenCharge = newCharge + (goldenCharge - newCharge) / 2;
			}
			newCharge += charge / 4;
			if (newCharge < goldenCharge)
			{
				goldenCharge = newCharge + (goldenCharge - newCharge) / 2;
			}
			goldenCharge = goldenCharge / 100 * 100;
			return goldenCharge;
		}
		
		/** 質取得 */
		public int GetQuality()
		{
			data.ChipModel model = model_;
			return model.GetInitialQuality() + GetQualityBonus();
		}
		
		/** 質ボーナスの取得 */
		public int GetQualityBonus()
		{
			data.ChipModel model = model_;
			// The same pattern as GetChargeBonus, with quality values and without the rounding.
			int extra = (extraQuality_ + model.extraQuality_) + GetAttractQuality();
			if (specialSetting_ != -1)
			{
				extra += apdat_.itemData_[specialSetting_].specialSettingQuality_;
			}

			return extra;
		}
		
		/** 質魅力バランス額算出 */
		public int GetAttractQuality()
		{
			data.ChipModel model = model_;
			// Applies the same halfway pulls to the raw attraction, without rounding. With base
			// quality 40 and attraction 100: 100 becomes 70, then 60, and 60 is not above 60, so
			// the result is 60.
			int beginAttract = attraction_;
			int beginQuality = model.GetQuality();
			int newQuality = beginQuality;
			if (newQuality < beginAttract)
			{
				beginAttract = newQuality + (beginAttract - newQuality) / 2;
			}
			newQuality += beginQuality / 4;
			if (newQuality < beginAttract)
			{
				beginAttract = newQuality + (beginAttract - newQuality) / 2;
			}
			newQuality += beginQuality / 4;
			if (newQuality < beginAttract)
			{
				beginAttract = newQuality + (beginAttract - newQuality) / 2;
			}
			return beginAttract;
		}

		/** 親近度ボーナスの取得 */
		private static readonly int[] AFFINITY_BONUS_RATIO = {0, 50, 100, 103, 106, 109, 112, 115, 118, 121, 124, 127, 130, 133, 136};
		
		/** キャラクターの親近度加算ランク取得 */
		public int GetAffinityBonus(data.Character chara)
		{
			int rank = GetAffinityRank(chara);
			// Picks a percentage from AFFINITY_BONUS_RATIO, with the rank capped at the last entry
			// (136). A flag-512 character doubles the distance from 100, with a floor of 1: 112
			// becomes 124 and 50 becomes 1.
			int ratio = AFFINITY_BONUS_RATIO[main.AppData.ClampMax(rank, AFFINITY_BONUS_RATIO.Length - 1)];
			
			if (chara.Check(512) && ratio > 0)
			{ // 煙が拡散される方なので距離が離れていても受動しやすい
				ratio = main.AppData.ClampMin(ratio + (ratio - 100), 1);
			}
			
			return ratio;
		}
		
		/** 特定モデルとキャラクター間の親近度加算ランク取得 */
		public static int GetAffinityBonus(data.Character chara, int modelId)
		{
			// Same as the instance version, but the rank comes from the model's base affinities,
			// not this building's updated ones.
			int rank = GetAffinityRank(chara, modelId);
			int ratio = AFFINITY_BONUS_RATIO[main.AppData.ClampMax(rank, AFFINITY_BONUS_RATIO.Length - 1)];
			
			if (chara.Check(512) && ratio > 0)
			{ // 煙が拡散される方なので距離が離れていても受動しやすい
				ratio = main.AppData.ClampMin(ratio + (ratio - 100), 1);
			}
			
			return ratio;
		}

		/** 親近度ランクの取得 */
		public int GetAffinityRank(data.Character chara)
		{
			// The hometown and gender slot, capped at 50, is scaled by the age slot (8 + age) as a
			// percentage and divided by 5. A slot of 40 with an age slot of 80 gives 32, so rank 6
			// and a ratio of 112.
			int hometown = data.AffinityData.GetAffinity(chara.hometown_, chara.gender_);
			int linkAff = main.AppData.ClampMax(affinities_[hometown], 50);
			linkAff = linkAff * affinities_[8 + chara.age_] / 100; // 年齢別減算
			return linkAff / 5;
		}

		/** 親近度ランクの取得 */
		public static int GetAffinityRank(data.Character chara, int modelId)
		{
			data.ChipModel model = apdat_.chipModels_[modelId];
			int hometown = data.AffinityData.GetAffinity(chara.hometown_, chara.gender_);
			int linkAff = main.AppData.ClampMax(model.affinities_[hometown], 50);
			linkAff = linkAff * model.affinities_[8 + chara.age_] / 100; // 年齢別減算
			return linkAff / 5;
		}

		public void ChangeTree()
		{
			// Picks a frame by model id. Model 63 follows the season. Models 62 and 61 use frame 1
			// only at month values 6 and 11. Model 64 uses frame 1 when the current country, or
			// else the next port, is area 3 or id 2. A frame change marks the around influence as
			// stale.
			data.ChipModel chip = model_;
			int newFrame = frame_;
			int month = apdat_.save_.ints[1];
			
			if (chip.id_ == 63)
			{ // 並木の木
				newFrame = apdat_.GetSeason(apdat_.save_.ints[1]);
			}
			if (chip.id_ == 62)
			{ // 桜の木
				if (month == 6)
				{ // 6月は花びら浮遊状態
					newFrame = 1;
				}
				else
				{ // それい以外は等倍立ち木状態
					newFrame = 0;
				}
			}
			
			if (chip.id_ == 61)
			{
				if (month == 11)
				{ // 11月
					newFrame = 1;
				}
				else
				{ // それい以外は等倍立ち木状態
					newFrame = 0;
				}
				// When model 61 is already on a nonzero frame, that frame is kept, so the 1/2
				// alternation in Update is not reset.
				if( frame_ != 0 && newFrame != 0 ) newFrame = frame_; // 11月は現在のフレームを引き継がせる
			}

			if (chip.id_ == 64)
			{ // ヤシの木
				data.CountryData country = null;
				if (apdat_.save_.ints[42] != -1) {
					country = apdat_.countryData_[apdat_.save_.ints[42]];
				}
				else
				{
					int port = apdat_.GetNextPort();
					if (port != -1)
					{
						country = apdat_.countryData_[port];
					}
				}

				if( country != null && (country.area_ == 3 || country.id_ == 2) )
				{
					newFrame = 1;
				}
				else
				{ // それい以外は等倍立ち木状態
					newFrame = 0;
				}
			}
			
			if (newFrame != frame_)
			{
				SetFrame(newFrame);

				if (!map_.loading_)
				{
					if (!invalidAroundInfluence_)
					{
						map_.invalidBuildings_.AddElement(this);
					}
					invalidAroundInfluence_ = true;
				}
			}
		}
		
		/** 名前を取得する */
		public string GetName()
		{
			string res = name_;
			// name_ is shown only after a rename; otherwise the model name is used.
			if (!isNameChange_)
			{
				res = model_.name_;
			}
			return res;
		}
		
		/** 更新が必要かどうか */
		public bool IsUpdatePossible()
		{
			// Returns true while any Update section still has work: construction, a bubble in
			// either slot, an invitation, check-in, outdoor animation, models 45 and 61, or queued
			// tasks. Models 77, 16, 59 and 56 always stay updating, so their countdown loop keeps
			// running.
			if (buildWait_ > 0)
			{
				return true;
			}

			if (fukidashiNo_ != -1 || drawFukidashiNo_ != -1)
			{
				return true;
			}
			
			if (mapchip_ == null || model_ == null)
			{ // NULLは滞留不要
				return false;
			}

			if (inviteInvestId_ != -1)
			{
				return true;
			}

			if (model_.type_ == 0 && checkInFrame_ < int.MaxValue)
			{
				return true;
			}
			
			if( (model_.flag_ & 16777216) != 0 && mapchip_.CheckOutdoor() )
			{
				return true;
			}
			
			if (model_.id_ == 45)
			{ // 街灯
				return true;
			}
			
			if (model_.id_ == 61)
			{
				if (frame_ != 0) // 工場
				{
					return true;
				}
			}
			
			if (mapchip_ != null && task_ != null && task_.Size() > 0)
			{
				return true;
			}
			
			// 終わり待ち
			if( model_.id_ == 77 || model_.id_ == 16 || model_.id_ == 59 || model_.id_ == 56 )
			{
				return true;
			}
  
			return false;
		}
		
		public void AddTask(int[] task)
		{
			// Tasks follow the TASK_* slot layout. Notifying the map lets a building that had
			// nothing to update start receiving Update calls again.
			if( task_ == null )
			{
				task_ = new java.util.Vector();
			}
			task_.AddElement(task);
			map_.UpdateBuildingList(this);
		}
		
		public int GetTaskSize()
		{
			if( task_ == null )
			{
				return 0;
			}
			return task_.Size();
		}
	}
}
