/*
 * Picks a human's next destination and starts the walk there, plus helpers for drawing bounds and
 * resource choice. Action runs a chain of early exits: a pending target, worker type, the return
 * and trunk flags, a queued excursion, or no home. Otherwise it scores each placed building of
 * each visitable chip model, where a lower point is better. It sorts the candidates ascending and
 * draws one at random, weighted toward the best few. When nothing qualifies and money is low, it
 * scores ATM buildings on map 0 and takes the lowest; the chosen building becomes visit_ and the
 * MoveTarget goal.
 */
namespace game
{

public partial class Human
{
	/// <summary>
	/// Returns true when a walk was started, the worker routine succeeded, or the return exit
	/// fired; false means no new action this call.
	/// </summary>
	public bool Action()
	{
		// In states 0 and 7 an already set target wins: queue and script are dropped so MoveTarget
		// resumes that walk.
		if (state_ == 0 || state_ == 7) {
			if (targetType_ != -1) {
				ClearQueue();
				ClearScript();
				return MoveTarget();
			}
		}
		data.Character ch = GetCharacter();

		if (type_ == 0) {
			return WorkerAction();
		}
		if (Check(FLAG_RETURN)) {
			// With FLAG_RETURN set, only state 4 with a saved value of 3 acts: it marks FLAG_TRUNK
			// and exits; every other case chooses nothing.
			int poker = apdat_.save_.ints[SCR_POKER];

			if (state_ == 4) {
				if (poker == 3) {
					flag_ |= FLAG_TRUNK;
					ReturnExit();
					return true;
				}
				return false;
			}

			return false;
		}
		if (Check(FLAG_TRUNK)) {
			return false;
		}
		// An excursion overrides scoring: the human leaves or dissolves its group first, and
		// visit_ is reset if the walk cannot start.
		if (excursion_ != null) {
			ClearQueue();
			ClearScript();
			visit_ = excursion_;
			excursion_ = null;
			if (follow_ != null) {
				LeaveGroupMember();
			}
			if (followers_ != null && followers_.Size() > 0) {
				DissolveGroup();
			}
			SetTarget(map_, visit_.mapchip_.deck_, visit_.mapchip_.xi_, visit_.mapchip_.yi_, 0);
			bool ret = MoveTarget();
			if (ret) {
				return true;
			}
			visit_ = null;

			return false;
		}
		if (home_ == null) {
			return false;
		}
		// Allocated once and refilled each call, one slot per chip model; -1 marks a model that is
		// never a candidate.
		if (action_priority == null) {
			action_priority = new int[apdat_.chipModels_.Length];
		}
		int[] pri = action_priority;	// 行動優先度
		for (int i = 0; i < pri.Length; i++) {
			pri[i] = GetVisitPriority(apdat_.chipModels_[i]);
		}

		// sel rises with continuousVisit_, and a group leader resets it to 0. For example, sel 20
		// drops priority 9, keeps 15 half the time and always keeps 25; 100 or more stops
		// choosing.
		int sel = 0;
		if (continuousVisit_ == 0) {
			sel = 0;
		} else if (continuousVisit_ == 1) {
			sel = 20;
		} else if (continuousVisit_ == 2) {
			sel = SCR_DANCE_SINGLE;
		} else if (continuousVisit_ == 3) {
			sel = 90;
		} else {
			sel = 100;
		}
		if (followers_ != null && followers_.Size() > 0) {
			sel = 0;
		}
		if (sel >= 100) {
			return false;
		}
		// Used only in the ATM fallback, as the point ceiling when sel is nonzero.
		int cpri = 100 - sel;	// 連続訪問抑止範囲

		java.util.Vector v = new java.util.Vector();
		int[] loc = map_.GetCellLocation((int)x_, (int)y_);
		int px = loc[0];
		int py = loc[1];

		// 夜間かどうか
		bool night = apdat_.CheckNightTime();

		// ルートマップ取得
		Map.RouteNode[][] r = map_.GetRouteMapDFS(deck_, px, py);

		for (int j = 0; j < pri.Length; j++) {
			if (pri[j] == -1) {
				// 行動対象でない
				continue;
			}
			// CHIP
			data.ChipModel chip = apdat_.chipModels_[j];
			if (map_.modelTable_[chip.id_].Size() == 0) {
				// シーン上にない
				continue;
			}
			if (money_ <= chip.GetInitialCharge()) {
				// 持ち金が足りない
				continue;
			}
			if (chip.type_ == 0) {
				// ホームは除外
				continue;
			}
			if (pri[j] < sel/2) {
				// 他の行動優先度が高いのでスルー
				continue;
			}
			if (pri[j] < sel) {
				// 優先度が低い場合は確率的にスルー
				if (main.AppData.Random(2) == 0) {
					continue;
				}
			}
			Building[] buildings = apdat_.BuildingVectorToArray(map_.modelTable_[chip.id_]);
			for (int i = 0; i < buildings.Length; i++) {
				MapChip mc = buildings[i].mapchip_;

				// 最も近いルートを探索
				if (mc.deck_ == deck_) {
					mc = apdat_.GetLowestMapChip(map_, r, mc.deck_, mc.xi_, mc.yi_);
				}
				if (mc == null) {
					mc = buildings[i].mapchip_;
				}

				// 優先度
				int p = pri[j];
				// Halving p raises the point, since the point starts at 200 - p.
				if (night && !mc.Check(FLAG_CLIP) && mc.CheckOutdoor()) { 
					p /= 2;
				}
				// 各配置に対する優先度算出
				int point = 0;
				int i1 = java.lang.JMath.Abs(mc.deck_ - deck_);	// 別デッキに配置された行動候補へは移行しにくくする
				int i2 = 0;
				int i3 = apdat_.GetQueueNum(map_, mc.deck_, mc.xi_, mc.yi_, 1);
				if (mc.deck_ == deck_) {
					// 同じデッキの場合は移行ポイントを算出
					Map.RouteNode nn = apdat_.GetNearNeighborNode(map_, r, mc.deck_, mc.xi_, mc.yi_, 0);   
					if (nn == null) {
						// 該当行動への経路がない
						i1 = 1;
						continue;
					}
					i2 = nn.cost_ / 10;
				}
				// 行動実行にあたって待機数の多少を考慮
				i3 = main.AppData.ClampMin(i3 - chip.capacity_, 0);

				// i1 (deck distance, capped at 2) and i2 (route cost tenths) each add at most
				// SCR_SET_NODE_ARG; i3 adds half of it when anyone waits beyond capacity.
				point = 200 - p;
				i1 = main.AppData.ClampMax(i1, 2) * SCR_SET_NODE_ARG / 2;
				i2 = main.AppData.ClampMax(i2, SCR_DECK_CHANGE) * SCR_SET_NODE_ARG / SCR_DECK_CHANGE;
				i3 = main.AppData.ClampMax(i3, 1) * SCR_SET_NODE_ARG / 2;
				point += i1 + i2 + i3;

				// 店舗への好感度ボーナス
				int bonus = buildings[i].GetAffinityBonus(GetCharacter());

				// 魅力補正
				int atrac = buildings[i].attraction_; 
				// Factors run from x2 down: bonus 0 doubles, 100 keeps and 200 zeroes the point;
				// attraction 0 doubles and 100 or more keeps it. Point 150, bonus 50, attraction
				// 30 gives 225, then 382.
				point = point * main.AppData.Clamp(200 - bonus, 0, 200) / 100;
				point = point * main.AppData.Clamp(200 - atrac, 100, 200) / 100;
				point = main.AppData.ClampMin(point, 0);
				object[] os = { new java.lang.JInteger(point), mc };
				v.AddElement(os);
			}
		}
		bool atm = false;
		// 所持金ATMへ配置
		if (v.Size() == 0 && money_ < ATM_MIN) {
			Map mp = apdat_.maps_[0];
			data.ChipModel chip = apdat_.chipModels_[SCR_INVITE_FINISH];
			for (int i = 0; i < mp.modelTable_[SCR_INVITE_FINISH].Size(); i++) {
				Building building = (Building)mp.modelTable_[SCR_INVITE_FINISH].ElementAt(i);
				MapChip mc = building.mapchip_;

				// 最も近いルートを探索
				mc = apdat_.GetLowestMapChip(map_, r, mc.deck_, mc.xi_, mc.yi_);
				if (mc == null) {
					mc = building.mapchip_;
				}
				int point = 0;
				int i1 = java.lang.JMath.Abs(mc.deck_ - deck_);	// 別デッキに配置された行動候補へは移行しにくくする
				int i2 = 0;
				int i3 = apdat_.GetQueueNum(map_, mc.deck_, mc.xi_, mc.yi_, 1);
				if (mc.deck_ == deck_) {
					// 同じデッキの場合は移行ポイントを算出
					Map.RouteNode nn = apdat_.GetNearNeighborNode(map_, r, mc.deck_, mc.xi_, mc.yi_, 0);
					if (nn == null) {
						// 該当行動への経路がない
						i1 = 1;
						continue;
					}
					i2 = nn.cost_ / 10;
				}
				// 行動実行にあたって待機数の多少を考慮
				i3 = main.AppData.ClampMin(i3, 0);

				i1 = main.AppData.ClampMax(i1, 2) * SCR_DECK_CHANGE / 2;
				i2 = main.AppData.ClampMax(i2, SCR_DECK_CHANGE) * SCR_DECK_CHANGE / SCR_DECK_CHANGE;
				int i3t = i3 * 1000;
				point = i1 + i2 + i3t;
				if (sel == 0 || point <= cpri) {
					object[] os = { new java.lang.JInteger(point), mc };
					v.AddElement(os);
				}
			}
			// SetFukidashi shows a balloon, which is cleared again below once a walk starts.
			if (v.Size() == 0 &&
				state_ == 4 &&
				visitTime_ % 180 < SCR_DECK_CHANGE &&
				apdat_.chipModels_[SCR_INVITE_FINISH].state_ == 1) { 
				// 副作用有り
				SetFukidashi(SCR_POKER, SCR_DANCE_SINGLE);
			}
			atm = true;
		}
		int plow = int.MaxValue;
		MapChip lowm = null;
		if (v.Size() > 0) {
			// バブルソート
			for (int i = 0; i < v.Size()-1; i++) {
				for (int j = v.Size()-1; j > i; j--) {
					if (((java.lang.JInteger)((object[])v.ElementAt(j-1))[0]).IntValue() > ((java.lang.JInteger)((object[])v.ElementAt(j))[0]).IntValue()) {
						object o = v.ElementAt(j);
						v.SetElementAt(v.ElementAt(j-1), j);
						v.SetElementAt(o, j-1);
					}
				}
			}
			if (atm) {
				// 施設選択状態処理（固定ルーチン）
				lowm = (MapChip)((object[])v.ElementAt(0))[1];
			} else {
				// 確率的に行動対象を変動させる
				int gc = v.Size() * SCR_DECK_CHANGE / 100;
				if (gc <= 3) {
					gc = main.AppData.ClampMax(3, v.Size());
				}
				int max = 0;
				int[] bw = new int[gc];
				for (int i = 0; i < gc; i++) {
					int point = ((java.lang.JInteger)((object[])v.ElementAt(i))[0]).IntValue();
					// Points of 100 and above weigh 1, and point 0 weighs 101. Points 20, 50, 120
					// give weights 81, 51, 1: a draw below 81 picks the first.
					bw[i] = 101 - main.AppData.Clamp(point, 0, 100);
					max += bw[i];
				}
				int s = main.AppData.Random(max);
				max = 0;
				for (int i = 0; i < gc; i++) {
					max += bw[i];
					if (s < max) {
						lowm = (MapChip)((object[])v.ElementAt(i))[1];
						break;
					}
				}
			}
		}
		if (lowm != null) {
			ClearQueue();
			ClearScript();
			// The target is the building's own chip, not the nearest chip that ranked it.
			visit_ = lowm.GetBuilding();
			SetTarget(map_, visit_.mapchip_.deck_, visit_.mapchip_.xi_, visit_.mapchip_.yi_, 0);
			if (MoveTarget()) {
				ChangeState(0);
				if (fukidashiNo_ == SCR_POKER) {
					fukidashiNo_ = -1;
				}
				return true;
			}
			return false;
		}
		return false;
	}
	public int[] GetBoundingRect()
	{
		global::bririlin.unity.ui.ResourceManager rm = GetResource();
		// Slot 3 of the first paint entry selects the sprite set; slots 5, 6 and 4 are passed on
		// with it.
		int[] rect = apdat_.GetBRectSeb(rm.seb[paintInfo_[0][3]], paintInfo_[0][5], paintInfo_[0][6], paintInfo_[0][4]);
		return rect;
	}
	public global::bririlin.unity.ui.ResourceManager GetResource()
	{
		// Type 2 draws from vehicle resources, every other type from body resources.
		if (type_ == 2) {
			return apdat_.resVehicle_;
		}
		return apdat_.resBody_;
	}
}

}
