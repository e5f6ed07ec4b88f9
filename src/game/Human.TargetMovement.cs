/*
 * Holds the parts of Human that handle money and order records, queue lookups, the chance of a
 * special satisfaction reaction, invest-invite results, the floor height under the person, moving
 * between maps, and walking to a target. A target is stored by SetTarget, checked by CheckTarget
 * and acted on by MoveTarget. MoveTarget picks a goal chip: first on the same deck, then through
 * linked stairways, then through an atrium, a spiral stair or a climbable wall. It then queues
 * movement commands. MoveTarget also sets atriumFromDeck_ and atriumToDeck_, which GetHeight reads
 * later to decide how to slope the floor. Visit satisfaction and charge are percent-scaled integer
 * calculations with random terms.
 */
using System;
using UnityEngine;
using java.util;
using bririlin.common.cfg;
using bririlin.unity.util;
using data;
using main;

namespace game {
	/// <summary>
	/// 人クラス
	/// </summary>
	public partial class Human {

		/// <summary>
		/// Starts from paintInfo_[0][6], subtracts paintCalcOffsetY_, then subtracts the head
		/// height that apdat_.bodyHeadHeight_ gives for paintInfo_[0][3], then subtracts the
		/// character's height_.
		/// </summary>
		public int GetHeadTop2() { // 目の上の位置が頭のてっぺん
			return paintInfo_[0][6] - paintCalcOffsetY_ - apdat_.bodyHeadHeight_[paintInfo_[0][3]] - GetCharacter().height_;
		}










		/// <summary>
		/// 所持金加算
		/// </summary>
		/// <param name="money"></param>
		public void AddMoney(int money) {
			// 一人当りいくら使ったか。航路レポート用
			apdat_.AddReport(0, 1, money);

			// The shared money total changes first; the rest of the method only places the
			// floating amount effect above this person.
			apdat_.AddMoney(money);

			// The effect sits 6 above headTopY_; when fukidashiNo_ is set with fukidashiDelay_ run
			// out, or drawFukidashiNo_ is set, it moves 10 further (20 >> 1), so headTopY_ 100
			// gives 94 or 84.
			int offsetY = headTopY_ - 6;
			if ((fukidashiNo_ != -1 && fukidashiDelay_ <= 0) || drawFukidashiNo_ != -1) {
				offsetY -= 20 >> 1;
			}
			// The effect is keyed by the map type, the deck and the cell under the person's
			// current pixel position, plus the head centre X.
			int[] cel = map_.GetCellLocation((int)x_, (int)y_);
			apdat_.AddEffectSurplus(map_.type_, deck_, cel[0], cel[1], headCenterX_, offsetY, money);
		}

		/// <summary>
		/// 性別
		/// </summary>
		/// <returns></returns>
		public int GetGender() {
			// Reads the gender straight from the Character returned by GetCharacter; no per-human
			// value is involved.
			Character c = GetCharacter();
			int t = c.gender_;

			return t;
		}




		/// <summary>
		/// ご注文の聞き取り
		/// </summary>
		/// <param name="building"></param>
		public void AddActionRecord(Building building, int money, int satisfaction) {
			// 同じ施設の場合はカウントアップするのを表示する事にした
			object[] ob = null;
			// Records are merged by model id, so two buildings of the same model count as the same
			// order even if their names differ.
			int id = building.model_.id_;
			string text = building.name_;
			// The building's own name is shown only when it has been renamed; otherwise the model
			// name is used.
			if (!building.isNameChange_) {
				text = building.model_.name_;
			}

			// 最新の注文のみ同じ注文かチェック
			if (actionRecord_.Size() > 0) {
				// Only the newest record is compared, so visits A, A merge into one entry, while
				// A, B, A give three entries.
				object[] lastOb = (object[])actionRecord_.LastElement();
				int[] lastInfo = (int[])lastOb[1];
				if (lastInfo[0] == id) {
					ob = lastOb;
				}
			}
			// A new record starts with a null info slot, which the branch below fills.
			if (ob == null) {
				ob = new object[2];
				actionRecord_.AddElement(ob);
			}
			// The text is rewritten even on a merge, so a later rename shows up on the existing
			// entry.
			ob[0] = text;
			int[] info = null;
			// Fresh info takes this visit's money and satisfaction as is; the branch below only
			// raises them.
			if (ob[1] == null) {
				info = new int[3];
				info[1] = money; // お金の最大値だけを更新するので1からスタートする。
				info[2] = satisfaction;
				ob[1] = info;
			} else {
				info = (int[])ob[1];
			}
			info[0] = id;
			// On a merge each field keeps its own maximum: a stored 300 money and 40 satisfaction
			// with a new 200 and 60 become 300 and 60.
			if (money > info[1]) {
				info[1] = money;
			}
			if (satisfaction > info[2]) {
				info[2] = satisfaction;
			}
		}

		/// <summary>
		/// 所定の位置でのキューイングの人数
		/// </summary>
		/// <param name="xi"></param>
		/// <param name="yi"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public int GetLastQueueIndex(int xi, int yi, int type) {
			// The shared AppData does the counting; this person passes itself along with its map
			// and deck.
			int n = apdat_.GetLastQueueIndex(map_, deck_, xi, yi, type, this);
			return n;
		}

		/// <summary>
		/// 同場所キュー人数
		/// </summary>
		/// <param name="xi"></param>
		/// <param name="yi"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public int GetQueueNum(int xi, int yi, int type) {
			MapChip[][] mapchips = map_.GetDeckMapChips(deck_);

			// The count comes from AppData for this map, deck, cell and type, with this person
			// passed in.
			int c = apdat_.GetQueueNum(map_, deck_, xi, yi, type, this);
			return c;
		}

		/// <summary>
		/// 特別な満足度計算
		/// </summary>
		/// <param name="building"></param>
		public bool SpecialSatisfaction(Building building) {
			Character ch = GetCharacter();
			ChipModel model = building.model_;

			// Model 143 never gives the special reaction.
			if (model.id_ == 143) {
				return false;
			}

			// 船外は特別な満足度探索をしない
			if (ch.Check(FLAG_TRUNK)) {
				return false;
			}

			// The affinity rank picks the chance from prob; ranks past the end are clamped to the
			// last entry, 34.
			int rank = building.GetAffinityRank(ch);

			// Percent chances by affinity rank; rank 0 is 0, so it can only succeed through
			// auraLevel_.
			int[] prob = {
				0,
				4,
				14,
				17,
				20,
				22,
				24,
				26,
				28,
				29,
				30,
				31,
				32,
				33,
				34,
			};

			// Each human in maps_[0].humans_[1] cuts the chance by 10 percent of itself, using
			// integer math: base 20 with 3 such humans gives 20 - 20*30/100 = 14, and 10 or more
			// humans bring it to 0.
			if (prob[Math.Min(rank, prob.Length - 1)] > 0) {
				int sh = apdat_.maps_[0].humans_[1].Size();
				prob[Math.Min(rank, prob.Length - 1)] = Math.Max(prob[Math.Min(rank, prob.Length - 1)] - prob[Math.Min(rank, prob.Length - 1)] * (sh * 10) / 100, 0);
			}




			// A positive auraLevel_ sets the chance to 100, overriding both rank and the crowd
			// reduction.
			if (auraLevel_ > 0) {
				prob[Math.Min(rank, prob.Length - 1)] = 100;
			}


			// One roll decides the reaction; success makes this method return true.
			bool flag = AppData.Random(100) < prob[Math.Min(rank, prob.Length - 1)];





			if (flag) {

				// The bubble number depends on the model id, and every call passes 20 as the
				// second argument; ids not listed fall back to 3.
				if (model.id_ == SCR_CHIMPAN_STAND_BANANA) {
					SetFukidashi(2, 20);
				} else if (model.id_ == 129) {
					SetFukidashi(46, 20);
				} else if (model.id_ == 134) {
					SetFukidashi(47, 20);
				} else if (model.id_ == 136) {
					SetFukidashi(53, 20);
				} else if (model.id_ == 58) {
					SetFukidashi(48, 20);
				} else if (model.id_ == 131) {
					SetFukidashi(49, 20);
				} else if (model.id_ == 132) {
					SetFukidashi(3, 20);
				} else if (model.id_ == 133) {
					SetFukidashi(3, 20);
				} else if (model.id_ == 16) {
					SetFukidashi(2, 20);
				} else if (model.id_ == 77) {
					SetFukidashi(2, 20);
				} else if (model.id_ == 56) {
					SetFukidashi(2, 20);
				} else if (model.id_ == 138) {
					SetFukidashi(50, 20);
				} else if (model.id_ == 3) {
					SetFukidashi(51, 20);
				} else if (model.id_ == 65) {
					SetFukidashi(49, 20);
				} else if (model.id_ == 55) {
					SetFukidashi(3, 20);
				} else if (model.id_ == 31) {
					SetFukidashi(3, 20);
				} else if (model.id_ == 53) {
					SetFukidashi(52, 20);
				} else if (model.id_ == 30) {
					SetFukidashi(53, 20);
				} else if (model.id_ == 54) {
					SetFukidashi(3, 20);
				} else if (model.id_ == 59) {
					SetFukidashi(48, 20);
				} else if (model.id_ == 60) {
					SetFukidashi(48, 20);
				} else if (model.id_ == 4) {
					SetFukidashi(7, 20);
				} else {
					SetFukidashi(3, 20);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// 招待した事を思い出す。
		/// 船から降りる事に出資してくれる事になったので現象値に反映させる。
		/// </summary>
		public void InviteInvestFinish() {
			// 招待されていない、または乗務員
			if (inviteInvest_ == -1 || type_ == 2) {
				return;
			}

			Character ch = GetCharacter();

			// 施設の出資者招待設定を外す
			for (int a = 0; a < map_.buildings_.Size(); a++) {
				Building building = (Building)map_.buildings_.ElementAt(a);
				if (building.inviteInvestId_ == inviteInvest_) {
					building.inviteInvestId_ = -1;
					building.map_.UpdateBuildingList(building);
				}
			}
			// The invest record is looked up by inviteInvest_ before that field is reset at the
			// end.
			InvestData data = apdat_.investData_[inviteInvest_];

			// Save slot 8 and scriptArgCountry_ are set before either script runs.
			apdat_.save_.ints[8] = ch.id_;
			apdat_.scriptArgCountry_ = ch.hometown_;

			// Success needs satisfaction_ to reach the character's maximum. A FLAG_FLY character
			// also sets kingSatisfaction_ on its hometown. The invest record moves to state 3 on
			// success and state 1 on failure.
			if (satisfaction_ >= ch.GetSatisfactionMax()) {
				if (ch.Check(FLAG_FLY)) {
					apdat_.countryData_[ch.hometown_].kingSatisfaction_ = true;
				}
				apdat_.ExecuteScript(data.successScript_, true, null, null, 0);
				data.ChangeState(3);
			} else {
				apdat_.ExecuteScript(data.failureScript_, true, null, null, 0);
				data.ChangeState(1);

				// Event 208 runs at most once, only after a failure by a FLAG_FLY character whose
				// hope_ is below 4.
				if (ch.Check(FLAG_FLY) && ch.hope_ < 4 && !apdat_.CheckAlreadyEvent(208)) {
					apdat_.ExecEvent(208, null, null);
				}
			}
			// Clearing the invite makes any later call return at the first check.
			inviteInvest_ = -1;
		}






		/// <summary>
		/// Tests a single bit of this person's flag_ through BitUtil.
		/// </summary>
		public bool Check(int bit) {
			return BitUtil.Check(flag_, bit);
		}

		/// <summary>
		/// 床の高さ
		/// </summary>
		/// <returns></returns>
		public int GetHeight() {
			// The deck's base height is returned unchanged when no chip lies under the person.
			int height = map_.GetDeckHeight(deck_);
			int[] cel = map_.GetCellLocation((int)x_, (int)y_);
			MapChip mapchip = map_.GetMapChip(deck_, x_, y_, false);
			if (mapchip == null) {
				return height;
			}
			int id = mapchip.GetModelId();
			if (mapchip == null) {
				return height;
			}
			bool craneMode = false;
			// On an empty chip (id 0) above model 116, 117 or 124 on the deck below, the lower
			// chip is used 30 lower, and craneMode keeps the atrium descent branch from applying.
			if (id == 0) {
				MapChip underChip = map_.GetMapChip(deck_ - 1, x_, y_, false);
				int under = underChip != null ? underChip.GetModelId() : 0;
				if (under == 116 || under == 117 || under == 124) {
					mapchip = underChip;
					height -= 30;
					craneMode = true;
				}
			}
			id = mapchip.GetModelId();
			// A chip under construction adds nothing, not even its model height.
			if (!mapchip.IsConstructing()) {
				if (id == 116) {
					Building building = mapchip.GetBuilding();
					// chipx and chipy are this chip's cell offset from the building's first chip,
					// and they select which slope part the person stands on.
					int chipx = mapchip.xi_ - building.mapchips_[0][0].xi_;
					int chipy = mapchip.yi_ - building.mapchips_[0][0].yi_;
					// x and y are the chip's top-view position, and nx and ny are the person's
					// top-view position; the slopes below use their difference across a 44-pixel
					// span.
					cel = apdat_.GetIsometric(mapchip.xi_, mapchip.yi_);
					cel = apdat_.TransormTopView(cel[0], cel[1]);
					int x = cel[0];
					int y = cel[1];
					cel = apdat_.TransormTopView((int)x_, (int)y_);
					int nx = cel[0];
					int ny = cel[1];

					// 青チップ
					if (chipx == 1 && chipy == 0) {
						height += 15;
					} else if (chipx == 1 && chipy == 1) { // 緑チップ
						int nn = (((y - ny) + 11) * 15) / 21;
						height += nn;
					} else if (chipx == 0 && chipy == 0) { // ピンクチップ
						int nn = 44 - (nx - x - 22);
						height += 15 + nn * 15 / 44;
					} else if (chipx == 2 && chipy == 0) { // 青
						int nn = nx - x - 22;
						height += 15 + nn * 15 / 44;
					}
				} else if (id == 117) { // 吹き抜け
					// The descending shape applies only during an atrium walk set by MoveTarget.
					// That means going up while on the destination deck, or going down while still
					// on the starting deck. There the end parts run from -15 to 0.
					if (!craneMode && ((atriumFromDeck_ < atriumToDeck_ && atriumToDeck_ == deck_) || (atriumFromDeck_ > atriumToDeck_ && atriumFromDeck_ == deck_))) {
						Building building = mapchip.GetBuilding();
						int chipx = mapchip.xi_ - building.mapchips_[0][0].xi_;
						int chipy = mapchip.yi_ - building.mapchips_[0][0].yi_;
						cel = apdat_.GetIsometric(mapchip.xi_, mapchip.yi_);
						cel = apdat_.TransormTopView(cel[0], cel[1]);
						int x = cel[0];
						cel = apdat_.TransormTopView((int)x_, (int)y_);
						int nx = cel[0];

						if (chipx == 0 && chipy == 0) { // ピンク
							int nn = 44 - (nx - x - 22);
							height += nn * 15 / 44 - 15;
						} else if (chipx == 2 && chipy == 0) { // 青
							int nn = nx - x - 22;
							height += nn * 15 / 44 - 15;
						}
					} else {
						// Any other time, the middle parts (chipx 1, chipy 0 or 1) are a flat +15.
						// The side parts slope between 0 and 15 on row 1, or between 15 and 30 on
						// row 0.
						Building build = mapchip.GetBuilding();
						int ch_x = mapchip.xi_ - build.mapchips_[0][0].xi_;
						int ch_y = mapchip.yi_ - build.mapchips_[0][0].yi_;
						cel = apdat_.GetIsometric(mapchip.xi_, mapchip.yi_);
						cel = apdat_.TransormTopView(cel[0], cel[1]);
						int x0 = cel[0];
						int y0 = cel[1];
						cel = apdat_.TransormTopView((int)x_, (int)y_);
						int nx0 = cel[0];
						int ny0 = cel[1];
						if (ch_x == 1 && (ch_y == 0 || ch_y == 1)) { // 茶色
							height += 15;
						} else if (ch_x == 0 && ch_y == 1) { // 水色
							int nn = nx0 - x0 - 22;
							height += nn * 15 / 44;
						} else if (ch_x == 2 && ch_y == 1) { // 黄色
							int nn = 44 - (nx0 - x0 - 22);
							height += nn * 15 / 44;
						} else if (ch_x == 0 && ch_y == 0) { // ピンク
							int nn = 44 - (nx0 - x0 - 22);
							height += 15 + nn * 15 / 44;
						} else if (ch_x == 2 && ch_y == 0) { // 青
							int nn = nx0 - x0 - 22;
							height += 15 + nn * 15 / 44;
						}
					}
				} else if (id == 124) {
					Building building = mapchip.GetBuilding();
					if (building != null) {
						// For model 124 the height drops by (x - y + 9)*30/42 - 2, using the
						// top-view Y of the building and of the person: a difference of 33 lowers
						// it by 28.
						cel = apdat_.GetIsometric(building.mapchip_.xi_, building.mapchip_.yi_);
						int x = apdat_.TransormTopViewY(cel[0], cel[1]);
						int y = apdat_.TransormTopViewY((int)x_, (int)y_);
						int nn = (x - y + 9) * 30 / 42 - 2;
						height -= nn;
					}
				}
				// The chip model's own height_ is added after any slope for every chip that is not
				// under construction.
				ChipModel model = mapchip.GetModel();
				height += model.height_;
			}
			return height;
		}

		/// <summary>
		/// マップの移動。エレベータをタップした
		/// </summary>
		/// <param name="map"></param>
		public void ChangeMap(Map map) {
			// The old map's offset is added and the new one subtracted, which turns map-local
			// coordinates across: old offset 100, new offset 300 and x_ 50 give 150, then -150.
			int[] p = map_.GetOffset();
			// The person leaves both the all-humans list and its type list of the old map before
			// joining both lists on the new one.
			map_.allHumans_.RemoveElement(this);
			map_.humans_[type_].RemoveElement(this);
			map_ = map;
			map_.allHumans_.AddElement(this);
			map_.humans_[type_].AddElement(this);
			x_ += p[0];
			y_ += p[1];
			p = map_.GetOffset();
			x_ -= p[0];
			y_ -= p[1];
			// The position history restarts so it never mixes points from two maps.
			positionListNum_ = 0;
			RecordPosition();
		}

		/// <summary>
		/// 目標クリア
		/// </summary>
		public void ClearTarget() {
			// -1 marks "no target"; CheckTarget and MoveTarget both test for it.
			targetType_ = -1;
		}

		/// <summary>
		/// 目標設定
		/// </summary>
		public void SetTarget(Map map, int deck, int x, int y, int type) {
			// Chips are indexed [y][x]. A null chip leaves any earlier target in place and only
			// logs when Config.PRINT is set.
			MapChip mapchip = map.deck_[deck].mapchips_[y][x];
			if (mapchip == null) {
				if (Config.PRINT) {
					Log.Info("[setTarget] nullチップを目標にしました。" + map.type_ + "," + deck + ":" + x + "," + y);
				}
				return;
			}
			targetType_ = type;
			targetMap_ = map.type_;
			targetDeck_ = deck;
			targetX_ = x;
			targetY_ = y;
			// The model is stored so that CheckTarget can drop a type 0 target once its chip is
			// replaced by another model.
			targetModel_ = mapchip.GetModel();
		}

		/// <summary>
		/// 目標チェック
		/// </summary>
		public bool CheckTarget() {
			if (targetType_ == -1) {
				return false;
			}
			// A target on map 1 is dropped when that map does not exist, or when save int 45 is
			// not 3 for a person whose type_ is not 0.
			if (targetMap_ == 1) {
				if (apdat_.maps_[1] == null || (type_ != 0 && apdat_.save_.ints[45] != 3)) {
					ClearTarget();
				}
			}
			if (targetType_ != -1) {
				Map map = targetMap_ == 0 ? apdat_.maps_[0] : apdat_.maps_[1];
				MapChip mapchip = map.deck_[targetDeck_].mapchips_[targetY_][targetX_];
				// The target chip is read again on every check, so a removed chip, or a changed
				// model for type 0, clears the target.
				if (mapchip == null) {
					ClearTarget();
				} else if (targetType_ == 0 && mapchip.GetModel() != targetModel_) {
					ClearTarget();
				}
			}

			return (targetType_ == -1) == false;
		}

		/// <summary>
		/// 目標に移動する
		/// </summary>
		/// <returns></returns>
		public bool MoveTarget() {
			// Returns false without queuing anything when no valid target remains; every path that
			// returns true has queued commands or a queue mode.
			if (!CheckTarget()) {
				return false;
			}
			// 目標チップ
			MapChipNode goal = null;
			// マップ
			Map map = targetMap_ == 0 ? apdat_.maps_[0] : apdat_.maps_[1];
			int[] cel = map_.GetCellLocation((int)x_, (int)y_);
			MapChip now = map.deck_[deck_].mapchips_[cel[1]][cel[0]];
			MapChip target = map.deck_[targetDeck_].mapchips_[targetY_][targetX_];
			// The current chip is looked up on the target map using this person's deck and cell; a
			// null on either end drops the target.
			if (now == null || target == null) {
				ClearTarget();
				return false;
			}
			// 同一デッキ移動
			if (target.deck_ == deck_) {
				// On the same deck, the target may be swapped for the lowest chip AppData finds.
				// The goal is set only if a neighbouring route node is reachable from the current
				// cell.
				Map.RouteNode[][] routeMap = map_.GetRouteMapDFS(deck_, now.xi_, now.yi_);
				MapChip lowTarget = apdat_.GetLowestMapChip(map_, routeMap, target.deck_, target.xi_, target.yi_);
				if (lowTarget != null) {
					target = lowTarget;
				}
				Map.RouteNode route = apdat_.GetNearNeighborNode(map, routeMap, target.deck_, target.xi_, target.yi_, 0);
				if (route != null) {
					goal = new MapChipNode(target, 0, 0);
				}
			}

			// 階段経由
			if (goal == null) {
				// Each linked stairway costs its node cost plus 20 per person queued at its
				// building. Costs 30 with no queue and 10 with one person queued tie at 30, and a
				// random one of the tied stairways is chosen.
				Vector stairways = map_.GetLinkStairways(now, target);
				if (stairways.Size() > 0) {
					int[] costs = new int[stairways.Size()];
					for (int i = 0; i < stairways.Size(); i++) {
						MapChipNode node = (MapChipNode)stairways.ElementAt(i);
						Building building = node.mapchip_.GetBuilding();
						costs[i] = node.cost_;
						// 並びを考慮
						costs[i] += apdat_.GetQueueNum(map, (int)building.mapchip_.deck_, (int)building.mapchip_.xi_, (int)building.mapchip_.yi_, 1) * 10 * 2;
					}
					int min = int.MaxValue;
					for (int i = 0; i < costs.Length; i++) {
						if (costs[i] < min) {
							min = costs[i];
						}
					}
					Vector cand = new Vector();
					for (int i = 0; i < costs.Length; i++) {
						if (costs[i] <= min) {
							cand.AddElement(stairways.ElementAt(i));
						}
					}
					if (stairways.Size() > 0) {
						goal = (MapChipNode)cand.ElementAt(AppData.Random(cand.Size()));
					}
				}
			}

			// --
			bool climbUpFlag = false;
			bool climbDownFlag = false;
			// This fallback runs only for a target chip that passes Check(134217728); when the
			// goal is still null afterwards, the target is dropped.
			if (goal == null) { // 同一デッキ不可能、１ステップ階段以上不可能
				if (target.Check(134217728)) {
					if (target.deck_ == deck_) {
						goal = new MapChipNode(target, 0, 0);
					} else if (deck_ < target.deck_) { // 下から上へ
						// 直近の吹き抜け
						int[] models = new int[]{116, 117};
						// Takes the first finished model 116 building on the current deck, then
						// model 117 if there is none.
						for (int i = 0; i < models.Length && goal == null; i++) {
							Vector builds = map.modelTable_[models[i]];
							for (int j = 0; j < builds.Size() && goal == null; j++) {
								Building build = (Building)builds.ElementAt(j);
								if (build.IsConstructing() == false && build.mapchip_.deck_ == deck_) {
									goal = new MapChipNode(build.mapchip_, 0, 0); // ここから吹き抜け移動
								}
							}
						}
						// 吹き抜けが無い場合
						if (goal == null) {
							// Picks a random column, wall[0] plus AppData.Random(wall[2]), on row
							// wall[1] and redraws while that chip is model 110.
							int[] wall = map_.GetClimbUpWall(deck_);
							if (wall != null) {
								int wx = 0;
								int wy = 0;
								while (true) {
									wx = wall[0] + AppData.Random(wall[2]);
									wy = wall[1];
									if (map_.deck_[deck_].mapchips_[wy][wx].GetModelId() == 110) {
										continue;
									}
									goal = new MapChipNode(map_.deck_[deck_].mapchips_[wy][wx], 0, 0);
									climbUpFlag = true;
									break;
								}
							}
						}
					} else if (target.deck_ < deck_) { // 上から下へ
						// 直近の螺旋階段
						Vector builds = map.modelTable_[1];
						for (int j = 0; j < builds.Size() && goal == null; j++) {
							Building build = (Building)builds.ElementAt(j);
							if (build.IsConstructing() == false && build.mapchip_.deck_ == deck_) {
								goal = new MapChipNode(build.mapchip_, 0, 0);
								// ここから螺旋階段移動
							}
						}
						// 螺旋階段が無い場合
						if (goal == null) {
							// Going down, the cell is tested on the deck below (it must exist and
							// not be model 110), but the goal is that cell on the current deck.
							int[] wall = map_.GetClimbDownWall(deck_);
							if (wall != null) {
								int wx = 0;
								int wy = 0;
								while (true) {
									wx = wall[0] + AppData.Random(wall[2]);
									wy = wall[1];
									MapChip mm = map_.deck_[deck_ - 1].mapchips_[wy][wx];
									if (mm == null || mm.GetModelId() == 110) {
										continue;
									}
									goal = new MapChipNode(map_.deck_[deck_].mapchips_[wy][wx], 0, 0);
									climbDownFlag = true;
									break;
								}
							}
						}
					}
				}
				if (goal == null) {
					ClearTarget();
					return false;
				}
			}
			// 移動可能
			ChipModel mod = goal.mapchip_.GetModel();
			// Climbing up: walk to the wall cell, switch to state 16, climb to deck_ + 1, return
			// to state 0, step in by (+11,-5) and then (+22,-11), and finish with an action.
			if (climbUpFlag) {
				ChangeState(0);
				cel = goal.mapchip_.GetCenter();
				AddCommandMoveRoute(cel[0], cel[1], 0, 0);
				AddCommandState(16);
				AddCommandClimbUp(deck_ + 1);
				AddCommandState(0);
				AddCommandMove(cel[0] + 11, cel[1] - 5, -1);
				AddCommandMove(cel[0] + 22, cel[1] - 11, 0);
				AddCommandAction();
			} else if (climbDownFlag) {
				ChangeState(0);
				cel = goal.mapchip_.GetCenter();
				AddCommandMoveRoute(cel[0], cel[1], 0, 0);
				AddCommandState(16);
				AddCommandClimbDown(deck_ - 1);
				AddCommandState(0);
				AddCommandAction();
			} else if (mod.id_ == 116) {
				MapChip[][] m = goal.mapchip_.GetBuilding().mapchips_;
				ChangeState(0);
				// These atrium deck fields make GetHeight slope the floor during this walk. The
				// walk enters at m[2][1], crosses to m[0][1], takes the side chosen by goal.arg_,
				// changes deck, and steps one cell further out.
				atriumFromDeck_ = deck_;
				atriumToDeck_ = deck_ + 1;
				AddCommandMoveRoute(apdat_.GetCellCenter(m[2][1].xi_, m[2][1].yi_), 0, 0);
				AddCommandMove(apdat_.GetCellCenter(m[0][1].xi_, m[0][1].yi_), 0);
				if (goal.arg_ == 0) {
					AddCommandMove(apdat_.GetCellCenter(m[0][0].xi_, m[0][0].yi_), 0);
				} else {
					AddCommandMove(apdat_.GetCellCenter(m[0][2].xi_, m[0][2].yi_), 0);
				}
				AddCommandDeckChange(deck_ + 1);
				// もっと裏へ行きたがるのでX位置を補正
				if (goal.arg_ == 0) {
					AddCommandMove(apdat_.GetCellCenter(m[0][0].xi_ - 1, m[0][0].yi_), 0);
				} else {
					AddCommandMove(apdat_.GetCellCenter(m[0][2].xi_ + 1, m[0][2].yi_), 0);
				}
				AddCommandAction();
			} else if (mod.id_ == 117) {
				MapChip[][] m = goal.mapchip_.GetBuilding().mapchips_;
				ChangeState(0);
				atriumFromDeck_ = deck_;
				atriumToDeck_ = deck_ + 1;
				// Same as the model 116 walk, except that entry is through m[1][1].
				AddCommandMoveRoute(apdat_.GetCellCenter(m[1][1].xi_, m[1][1].yi_), 0, 0);
				AddCommandMove(apdat_.GetCellCenter(m[0][1].xi_, m[0][1].yi_), 0);
				if (goal.arg_ == 0) {
					AddCommandMove(apdat_.GetCellCenter(m[0][0].xi_, m[0][0].yi_), 0);
				} else {
					AddCommandMove(apdat_.GetCellCenter(m[0][2].xi_, m[0][2].yi_), 0);
				}
				AddCommandDeckChange(deck_ + 1);
				// もっと裏へ行きたがるのでX位置を補正
				if (goal.arg_ == 0) {
					AddCommandMove(apdat_.GetCellCenter(m[0][0].xi_ - 1, m[0][0].yi_), 0);
				} else {
					AddCommandMove(apdat_.GetCellCenter(m[0][2].xi_ + 1, m[0][2].yi_), 0);
				}
				AddCommandAction();
			} else if (mod.id_ == 1) { // 螺旋階段だった
				// An even frame steps to the cell at +1 and an odd frame to -1; the building met
				// on the deck below at that cell decides the exit path, with a random side for
				// model 117.
				int side = goal.mapchip_.GetFrame() % 2 == 0 ? 1 : -1;
				ChangeState(0);
				atriumFromDeck_ = deck_;
				atriumToDeck_ = deck_ - 1;
				AddCommandMoveRoute(apdat_.GetCellCenter(goal.mapchip_.xi_, goal.mapchip_.yi_), 0, 0);
				cel = apdat_.GetCellCenter(goal.mapchip_.xi_ + side, goal.mapchip_.yi_);
				AddCommandMove(cel[0] + 4 * side, cel[1] + 2 * side, 0);
				AddCommandDeckChange(deck_ - 1);
				Building build = map_.deck_[deck_ - 1].mapchips_[goal.mapchip_.yi_][goal.mapchip_.xi_ + side].GetBuilding();
				MapChip[][] m = build.mapchips_;
				AddCommandMove(apdat_.GetCellCenter(m[0][1].xi_, m[0][1].yi_), 0);
				if (build.model_.id_ == 116) {
					AddCommandMove(apdat_.GetCellCenter(m[2][1].xi_, m[2][1].yi_), 0);
				} else if (build.model_.id_ == 117) {
					AddCommandMove(apdat_.GetCellCenter(m[1][1].xi_, m[1][1].yi_), 0);
					if (AppData.Random(2) == 0) {
						AddCommandMove(apdat_.GetCellCenter(m[1][0].xi_ - 1, m[1][0].yi_), 0);
					} else {
						AddCommandMove(apdat_.GetCellCenter(m[1][2].xi_ + 1, m[1][2].yi_), 0);
					}
				}
				AddCommandAction();
			} else if (mod.id_ == 123) {
				ChangeState(0);
				int x = goal.mapchip_.xi_;
				int y = goal.mapchip_.yi_;
				// For model 123 the person first walks to the cell left of the chip.
				AddCommandMoveRoute(apdat_.GetCellCenter(x - 1, y), 0, 0);
				if (Check(FLAG_RETURN)) { // 帰宅する
					// The chance of an impression falls as save int 75 rises: below 4 it is 1 in
					// 2, from 4 to 7 it is 1 in 3, and 16 or more gives 1 in 6. Each of the six
					// picks sets an index.
					int p = apdat_.save_.ints[75];
					int r = 0;
					if (p < 4) {
						r = 2;
					} else if (p < 8) {
						r = 3;
					} else if (p < 12) {
						r = 4;
					} else if (p < 16) {
						r = 5;
					} else {
						r = 6;
					}
					if (r > 0 && AppData.Random(r) == 0) {
						int index = -1;
						switch (AppData.Random(6)) {
						case 0:
							index = 5;
							break;
						case 1:
							index = 44;
							break;
						case 2:
							index = 30;
							break;
						case 3:
							index = 21;
							break;
						case 4:
							index = 26;
							break;
						case 5:
							index = 28;
							break;
						}
						AddCommandImpression(index, 20, AppData.Random(20));
					}
				}
				AddCommandMove(apdat_.GetCellCenter(x, y), 0);
				AddCommandMapChange(apdat_.maps_[1]);
				Building build = apdat_.maps_[1].GetGangway(123, goal.mapchip_.GetBuilding().gangwayType_);
				x = build.mapchip_.xi_;
				y = build.mapchip_.yi_;
				// deck_ is read now, while queuing, so the deck changes count down from the
				// current deck: with deck_ 3 and a gangway height of 2 they are 2 and 1. Each step
				// climbs two cells, and the last step is offset (+8,-4) instead of (+10,-5).
				int l = map_.GetGangwayHeight();
				for (int i = 0; i < l; i++) {
					y--;
					AddCommandMove(apdat_.GetCellCenter(x, y), 0);
					y--;
					cel = apdat_.GetCellCenter(x, y);
					if (i == l - 1) { // 渡る時の微調整
						AddCommandMove(cel[0] + 8, cel[1] - 4, 0);
					} else {
						AddCommandMove(cel[0] + 10, cel[1] - 5, 0);
					}
					AddCommandDeckChange(deck_ - i - 1);
				}
				AddCommandMove(apdat_.GetCellCenter(x, y - 2), 0);
				AddCommandMove(apdat_.GetCellCenter(x + 1, y - 2), 0);
			} else if (mod.id_ == 137) {
				ChangeState(0);
				int x = goal.mapchip_.xi_;
				int y = goal.mapchip_.yi_;
				AddCommandMoveRoute(apdat_.GetCellCenter(x, y), 0, 0);
				Building build = goal.mapchip_.GetBuilding();
				x = build.mapchip_.xi_;
				y = build.mapchip_.yi_;
				// The walk goes to the building's origin cell first when the goal chip is not that
				// cell, then runs down the gangway two cells per step before switching to
				// maps_[0].
				if (x != goal.mapchip_.xi_ || y != goal.mapchip_.yi_) {
					AddCommandMoveRoute(apdat_.GetCellCenter(x, y), 0, 0);
				}
				int l = map_.GetGangwayHeight();
				for (int i = 0; i < l; i++) {
					y++;
					cel = apdat_.GetCellCenter(x, y);
					if (i == 0) { // 渡る時の微調整
						AddCommandMove(cel[0] + 8, cel[1] - 4, 0);
					} else {
						AddCommandMove(cel[0] + 10, cel[1] - 5, 0);
					}
					AddCommandDeckChange(deck_ + i + 1);
					y++;
					cel = apdat_.GetCellCenter(x, y);
					AddCommandMove(cel[0], cel[1], 0);
				}
				AddCommandMove(apdat_.GetCellCenter(x, y + 1), 0);
				AddCommandMapChange(apdat_.maps_[0]);
			} else {
				ChangeState(0);
				// 自分が勤務する事務所の時
				if (workshop_ != null && goal.mapchip_.GetBuilding() == workshop_) {
					SetQueue(7, goal.mapchip_.xi_, goal.mapchip_.yi_, 0, -1);
				} else if (goal.mapchip_.GetModel().type_ == 0) {
					// 施設に用事は待ち列モード
					SetQueue(0, goal.mapchip_.xi_, goal.mapchip_.yi_, 0, -1);
				} else {
					// 通行目的に用事は交差モード
					SetQueue(4, goal.mapchip_.xi_, goal.mapchip_.yi_, 0, -1);
				}
			}
			return true;
		}



		/// <summary>
		/// 人の足跡を記録する
		/// </summary>
		internal void RecordTrace() {
			// Tracing is off when no buffer exists; otherwise traceRecords_ works as a ring of
			// fixed-size entries.
			if (traceRecords_ == null || traceRecords_.Length == 0) {
				return;
			}
			int[] data = traceRecords_[traceRecordIndex_];
			data[0] = map_.type_;
			data[1] = deck_;
			data[2] = (int)x_;
			data[3] = (int)y_;
			data[4] = dir_;
			// The index wraps, so with 5 slots index 4 goes back to 0 and overwrites the oldest
			// entry; traceRecordNum_ stops at the slot count.
			traceRecordIndex_ = (traceRecordIndex_ + 1) % traceRecords_.Length;
			if (traceRecordNum_ < traceRecords_.Length) {
				traceRecordNum_++;
			}
		}

		/// <summary>
		/// 人の足跡記録をクリア
		/// </summary>
		public void ClearTrace() {
			// Only the counters reset; old entries stay in the array and are overwritten by later
			// records.
			traceRecordIndex_ = 0;
			traceRecordNum_ = 0;
		}

		/// <summary>
		/// 満足度　施設
		/// </summary>
		public int GetVisitSatisfaction(Building building) {
			// Uses the two-argument form with satiated set to true.
			return GetVisitSatisfaction(building, true);
		}

		/// <summary>
		/// 満足度　宿泊
		/// </summary>
		public int GetVisitSatisfaction(Building building, bool satiated) {
			if (building == null) {
				return 0;
			}
			Character ch = GetCharacter();

			ChipModel b = building.model_;
			// Quality is scaled by the affinity bonus percent, then by the special bonus percent:
			// 200, 110 and 100 give 220.
			int facSatis = building.GetQuality();
			int affSatis = building.GetAffinityBonus(GetCharacter());
			int spSatis = GetSpecialBonus(b.id_);
			facSatis = facSatis * affSatis / 100;
			facSatis = facSatis * spSatis / 100;

			int index = building.GetAffinityRank(ch);
			int[] rate = new int[]{
				70,
				75,
				80,
				85,
				90,
				92,
				94,
				96,
				98,
				99,
				100,
			};
			// The rate depends on rank (70 at rank 0, capped at 100 from rank 10) plus Random(20).
			// With 220, rank 0 and a roll of 10 the result is 220*80/100 = 176.
			facSatis = facSatis * (rate[Math.Min(index, rate.Length - 1)] + AppData.Random(20)) / 100;
			// A model with positive initial quality never yields 0 satisfaction; truncation to 0
			// is raised to 1.
			if (b.GetInitialQuality() > 0 && facSatis == 0) {
				facSatis = 1;
			}

			return facSatis;
		}

		/// <summary>
		/// 施設の入場料
		/// </summary>
		/// <param name="building"></param>
		/// <returns></returns>
		public int GetVisitCharge(Building building) {
			return GetVisitCharge(building, false);
		}

		/// <summary>
		/// 施設の入場料
		/// </summary>
		/// <param name="building"></param>
		/// <param name="pair"></param>
		/// <returns></returns>
		public int GetVisitCharge(Building building, bool pair) {
			if (building == null) {
				return 0;
			}
			// The building supplies its current charge and this character's affinity bonus.
			return GetVisitCharge(building.model_, building.GetCharge(), building.GetAffinityBonus(GetCharacter()), pair);
		}

		/// <summary>
		/// 引数があった施設を使う場合の料金を求める。
		/// </summary>
		/// <param name="model"></param>
		/// <param name="totalCharge"></param>
		/// <param name="affinityBonus"></param>
		/// <returns></returns>
		public int GetVisitCharge(ChipModel model, int totalCharge, int affinityBonus) {
			return GetVisitCharge(model, totalCharge, affinityBonus, false);
		}

		/// <summary>
		/// 引数があった施設を使う場合の料金を求める。
		/// </summary>
		/// <param name="model"></param>
		/// <param name="totalCharge"></param>
		/// <param name="affinityBonus"></param>
		/// <param name="pair"></param>
		public int GetVisitCharge(ChipModel model, int totalCharge, int affinityBonus, bool pair) {
			Character ch = GetCharacter();
			int charge = totalCharge;
			int bonus = affinityBonus;
			// Each step uses integer percent math, so fractions are dropped at every stage.
			charge = charge * bonus / 100;

			// These three models have a 1 in 4 chance of a 50 percent surcharge.
			if (model.id_ == SCR_HEAD_DIR || model.id_ == SCR_SET_QUEUE || model.id_ == SCR_AURA) {
				if (AppData.Random(4) == 0) {
					charge = charge * 150 / 100;
				}
			}

			// The aura and pair surcharges compound: 1000 becomes 1200, then 1440.
			if (auraLevel_ > 0) {
				charge = charge * 120 / 100;
			}
			if (pair) {
				charge = charge * 120 / 100;
			}
			// 所持金に対しての割合を求め、段階的に基本料金を下げる
			int per = charge * 100 / ch.GetMoney();

			if (per > SCR_DANCE_SINGLE) {
				per = SCR_DANCE_SINGLE + (per - SCR_DANCE_SINGLE) / 2;
			}
			if (per > 80) {
				per = 80 + (per - 80) / 2;
			}

			// Rebuilt from the adjusted percent, then rounded down to a multiple of 100.
			charge = ch.GetMoney() * per / 100;

			// 100単位で切り捨て
			charge = (charge / 100) * 100;

			// The model's base charge is the floor, but the cap on the next line is applied last.
			// If money_ is 0 or negative the charge is 0, even when the base charge is higher.
			charge = AppData.ClampMin(charge, model.GetCharge());

			// 自分の所持金以上の料金にはしない
			charge = AppData.ClampMax(charge, AppData.ClampMin(money_, 0));
			return charge;
		}

		/// <summary>
		/// 満足度　食事
		/// </summary>
		public int PayVisitSatisfaction(Building facility) {
			// Uses the two-argument form with the flag set to false.
			return PayVisitSatisfaction(facility, false);
		}
	}
}
