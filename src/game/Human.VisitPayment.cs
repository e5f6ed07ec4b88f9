/*
 * Handles what happens when a person visits a facility: the entrance charge, the satisfaction
 * score or, for a character with FLAG_TRUNK, an exam vote, plus the exchange and aura meter,
 * queued visual effects, group following, room choice and visit priority. PayVisitCharge and
 * PayVisitSatisfaction each log one visitor and action record, with -1 standing for the half they
 * do not carry. Votes, GetVisitPriority and the judge path share the exam state held in apdat_
 * (examScore_, examMaxScore_, examVoteCount_, examLog_, examSection_). Events started through
 * apdat_.ExecEvent are guarded by CheckAlreadyEvent so each one fires once.
 */
using System;
using bririlin.common.cfg;
using bririlin.unity.util;
using main;
using data;
using java.util;
using UnityEngine;
using Random = System.Random;


namespace game {
	public partial class Human {

		//------------------------------------
		// ファシリティの席に座る
		// ret: 採点額
		//------------------------------------
		public int PayVisitSatisfaction(Building facility, bool pair) {
			// A null facility returns 0 before anything is recorded.
			if (facility == null) {
				return 0;
			}

			Character character = GetCharacter();
			
			// A character with flag 32 gives no score and leaves no visitor or action record.
			if (character.Check(32)) {
				return 0;
			}
			
			//採点をプラス
			int satisfaction = GetVisitSatisfaction(facility);
			bool special = SpecialSatisfaction(facility);
			
			if (pair) {
				// A pair visit raises satisfaction by 20% with integer math (50 becomes 60) and
				// also feeds the exchange meter.
				satisfaction = (satisfaction * 120) / 100;
				AddExchangePoint(SCR_DECK_CHANGE);
			}
			// Characters without FLAG_TRUNK are scored normally; those with it take the judge
			// branch below, which votes instead of scoring.
			if (!character.Check(FLAG_TRUNK)) {
				//評価点
				int[] nList = new int[]{10, SCR_CHECK_IN, SCR_EAT, SCR_SLOT, SCR_TENNIS_SINGLE,
					SCR_VISIT, SCR_REGI, SCR_PAY_VISIT_SATISFACTION, SCR_EXCHANGE_CALL, SCR_CLIMB_UP,
					SCR_CHIMPAN_GOLF, SCR_SUNBATH_DRINK, 84, 89, 94, 99, 104, 109, 114, 119, 124,
					129, 134, 139, 144, 149
				};
				// The character's hope_ picks the threshold; any hope_ past the end of the table
				// uses its last entry, 149.
				int n = nList[AppData.ClampMax(character.hope_, nList.Length - 1)];
				
				// The score is the excess over the threshold, divided by a tenth of the threshold
				// (at least 1). With n = 10 and satisfaction 40: (40 - 10) / 1 = 30.
				int value = satisfaction;
				if (value < n) {
					value = 0;
				} else {
					value -= n;
					value /= AppData.ClampMin((n * 10) / 100, 1);
				}
				// Above 15 the excess is halved: 30 becomes 15 + 15 / 2 = 22.
				if (value > 15) {
					value = 15 + ((value - 15) / 2);
				}
				// Each further band of 5 from 20 upward halves again: 22 > 20 gives 21, then 21 is
				// not above 25, so the loop stops at 21.
				for (int p = 20; value > p; p += 5) {
					value = p + ((value - p) / 2);
				}
				if (value < 0) {
					value = 0;
				}
				// A special match multiplies by 1.5, then adds 1 plus AppData.Random(3).
				if (special) {
					value = (value * 150) / 100;
					value += 1 + AppData.Random(3);
				}
				
				//採点加算
				facility.AddVisitorRecord(this, -1, value);
				AddActionRecord(facility, -1, value);
				if (value > 0) {
					AddEstimation(value);
				}
				// Visiting any of these four models starts its event once, passing save string 0
				// and the character name separated by a tab.
				ChipModel model = facility.model_;
				if (model.id_ == SCR_START_NODE_QUEUE) {
					if (!apdat_.CheckAlreadyEvent(232)) {
						apdat_.ExecEvent(232, apdat_.save_.strs[0] + "\t" + character.name_);
					}
				}
				if (model.id_ == SCR_AURA) {
					if (!apdat_.CheckAlreadyEvent(233)) {
						apdat_.ExecEvent(233, apdat_.save_.strs[0] + "\t" + character.name_);
					}
				}
				if (model.id_ == 138) {
					if (!apdat_.CheckAlreadyEvent(234)) {
						apdat_.ExecEvent(234, apdat_.save_.strs[0] + "\t" + character.name_);
					}
				}
				if (model.id_ == 3) {
					if (!apdat_.CheckAlreadyEvent(235)) {
						apdat_.ExecEvent(235, apdat_.save_.strs[0] + "\t" + character.name_);
					}
				}
				return value;
			} else {
				//審査員
				int vote = Votes(facility, special);
				ChipModel model = facility.model_;
				if (model.examType_ != -1) {
					// For exam facilities a random roll picks a balloon: below 15 the first one,
					// below SCR_DECK_CHANGE the second, otherwise none. The pair used depends on
					// whether the facility's exam type matches the current exam section.
					int r = AppData.Random(100);
					if (model.examType_ == apdat_.examSection_) {
						if (r < 15) {
							SetFukidashi(SCR_DANCE_PAIR, 20);
						} else if (r < SCR_DECK_CHANGE) {
							SetFukidashi(SCR_TENNIS_SINGLE, 20);
						}
					} else {
						if (r < 15) {
							SetFukidashi(SCR_GOLF, 20);
						} else if (r < SCR_DECK_CHANGE) {
							SetFukidashi(SCR_DANCE_SINGLE, 20);
						}
					}
				}
				facility.AddVisitorRecord(this, -1, -1);
				AddActionRecord(facility, -1, -1);
				return -1;
			}
		}
		
		
		
		//------------------------------------
		// 審査員が投票する
		// ret: 得票数
		//------------------------------------
		public int Votes(Building visit, bool special) {
			ChipModel visitModel = visit.model_;
			// Non-exam models return 0 and leave the exam state untouched.
			if (visitModel.examType_ == -1) {
				return 0;
			}
			return Votes(visitModel.id_, visit.GetQuality(), visit.GetAffinityBonus(GetCharacter()));
		}
		
		//------------------------------------
		// 審査員が投票する
		// ret: 得票数
		//------------------------------------
		public int Votes(int modelId, int quality, int affinity) {
			ChipModel visitModel = apdat_.chipModels_[modelId];
			if (visitModel.examType_ == -1) {
				return 0;
			}
			// Earlier votes on the same model divide this one: the second vote is halved, the
			// third is cut to a third.
			int voteCount = apdat_.examVoteCount_[modelId];
			int type = visitModel.examType_;
			int vote = 0;
			// The base vote is quality times a per-type factor of 7, 4 or 2. Type 3 scales quality
			// times 10 by the country's resort_ value plus 100.
			switch (type) {
			case 0:
				vote = quality * 7;
				break;
			case 1:
				vote = quality * 4;
				break;
			case 2:
				vote = quality * 2;
				break;
			case 3:
				affinity = 100 + (affinity - 100) / 2;
				int resort = apdat_.countryData_[apdat_.save_.ints[SCR_TENNIS_SINGLE]].resort_;
				resort = 100 + resort;
				vote = (quality * 10 * resort) / 100;
				break;
			}
			// Affinity deviation from 100 is halved, so 140 becomes 120; type 3 has already halved
			// it once. Example for type 0, quality 10, affinity 140, aura active, one earlier
			// vote: 70 becomes 84, then 100, then 50.
			affinity = 100 + (affinity - 100) / 2;
			vote = (vote * affinity) / 100;
			if (auraLevel_ > 0) {
				vote = (vote * 120) / 100;
			}
			vote /= (voteCount + 1);
			vote = AppData.Clamp(vote, 1, 2000);
			// The vote is added to its type's running score, which is kept within 0 and that
			// type's maximum.
			apdat_.examScore_[type] = AppData.Clamp(apdat_.examScore_[type] + vote, 0, apdat_.examMaxScore_[type]);

			//直前の審査員が得た得点
			apdat_.examLog_[0].score_ = vote;
			if (visitModel.id_ == 143) {
				apdat_.examLog_[0].item_ = new int[] {apdat_.save_.ints[SCR_TENNIS_SINGLE]};
			} else if (apdat_.examSection_ == 0 && type == 0 && home_ != null) {
				MapChip[][] mapchips = map_.deck_[home_.mapchip_.deck_].mapchips_;
				bool found = false;
				if (map_.CheckDataRange(home_.mapchip_.deck_, home_.mapchip_.xi_ + 1, home_.mapchip_.yi_)) {
					MapChip mapchip = mapchips[home_.mapchip_.yi_][home_.mapchip_.xi_ + 1];
					if (mapchip != null && mapchip.GetModelId() == 115) {
						found = true;
					}
				}
				if (map_.CheckDataRange(home_.mapchips_[0][0].deck_, home_.mapchips_[0][0].xi_ - 1, home_.mapchips_[0][0].yi_)) {
					MapChip mapchip = mapchips[home_.mapchips_[0][0].yi_][home_.mapchips_[0][0].xi_ - 1];
					if (mapchip != null && mapchip.GetModelId() == 115) {
						found = true;
					}
				}
				if (found) {
					apdat_.examLog_[0].item_ = new int[1];
				} 
			}
			bool more = false;
			if (type == apdat_.examSection_ && apdat_.examLog_[1].score_ < apdat_.examLog_[0].score_) {
				apdat_.examLog_[1] = apdat_.examLog_[0];
				more = true;
			}
			if (apdat_.examLog_[2].GetPriority() < apdat_.examLog_[0].GetPriority()) {
				apdat_.examLog_[2] = apdat_.examLog_[0];
				more = true;
			}
			// After a promotion, [0] gets a fresh record. Otherwise it is reused and the next vote
			// overwrites its score.
			if (more) {
				apdat_.examLog_[0] = new ExamLogRecord();
			}
			// The count is raised only after the divide, so this vote used the earlier count. The
			// log line also prints that earlier count.
			apdat_.examVoteCount_[modelId]++;
			if (Config.PRINT) {
				bririlin.unity.util.Log.Info("[" + visitModel.name_ + "] " + vote + "pts/" + voteCount + "回");
			}
			return vote;
		}
		
		//------------------------------------
		// ファシリティに入場する（入場料支払い）
		// ret: 入場料
		//------------------------------------
		public int PayVisitCharge(Building facility) {
			return PayVisitCharge(facility, false);
		}
		
		//------------------------------------
		// ファシリティに入場する（入場料支払い）
		// ret: 入場料
		//------------------------------------
		public int PayVisitCharge(Building facility, bool pair) {
			if (facility == null) {
				return 0;
			}
			
			// The balance before paying is kept to detect a payment that empties the purse.
			int beforeMoney = money_;
			
			//支払い
			if (pair) {
				AddExchangePoint(SCR_DECK_CHANGE);
			}
			int charge = GetVisitCharge(facility, pair);

			// While enchant_ is 0, the next three charges get 150%, 130% and 110% (100 becomes
			// 150, 130, 110). After the third, enchant_ becomes -1. Only in this state is the
			// charge capped at the money held.
			if (enchant_ == 0) {
				if (enchantTime_ == 0) {
					charge = (charge * 150) / 100;
				} else if (enchantTime_ == 1) {
					charge = (charge * 130) / 100;
				} else if (enchantTime_ == 2) {
					charge = (charge * 110) / 100;
				}
				if (enchantTime_ == 2) {
					enchant_ = -1; 
				} else {
					enchantTime_++;
				}
				charge = AppData.ClampMax(charge, money_);
			}
			// The charge goes to AddMoney and is also taken from this person's money_. Zero or
			// negative charges skip both.
			if (charge > 0) {
				AddMoney(charge);
				money_ -= charge;
			}
			
			//入場記録 
			facility.AddVisitorRecord(this, charge, -1);
			AddActionRecord(facility, charge, -1);
			// A running total of all charges is kept in save int SCR_CLIMB_DOWN.
			apdat_.save_.ints[SCR_CLIMB_DOWN] += charge;
			// Event 126 fires once, when a payment takes money_ from positive to exactly zero.
			if (beforeMoney > 0 && money_ == 0 && !apdat_.CheckAlreadyEvent(126)) {
				apdat_.ExecEvent(126, apdat_.save_.strs[0] + "\t" + GetCharacter().name_);
			}
			return charge;
		}
		
		//------------------------------------
		// 評価点に加算
		//------------------------------------
		public void AddEstimation(int value) {
			Character character = GetCharacter();
			// Characters with flag 288 gain no estimation.
			if (character.Check(288)) {
				return;
			}
			// The added value, a frame counter starting at 1 and the pre-add estimation and
			// maximum are kept on this Human.
			addSatisfactionValue_ = value;
			addSatisfactionFrame_ = 1;
			estimation_ = character.estimation_;
			estimationMax_ = character.GetEstimationMax();
			character.estimation_ += value;
			// Reaching the maximum resets estimation to 0 with no carry: with max 100, 95 + 10
			// gives 0, not 5.
			if (character.estimation_ >= character.GetEstimationMax()) {
				character.estimation_ = 0;
			}
		}

		//------------------------------------
		// 財務余剰金増加エフェクトの登録
		//------------------------------------
		public void AddEffectSurplus(int map, int deckNo, int xi, int yi, int x, int y, int value) {
			AddEffect(0, new int[] {value});
		}
		
		//------------------------------------
		// 評価点増加エフェクトの登録
		//------------------------------------
		public void AddEffectEstimation(int map, int deckNo, int xi, int yi, int x, int y, int value) {
			AddEffect(1, new int[] {value});
		}
		
		//------------------------------------
		// 音符を出す
		//------------------------------------
		public void AddEffectNote(int value, float vx, float vy) {
			// Velocities are stored as integer thousandths, truncated.
			AddEffect(2, new int[] {value, (int)(vx * 1000), (int)(vy * 1000)});
		}

		//------------------------------------
		// 美をアップ
		//------------------------------------
		public void AddEffectBeauty(int ofsx, int ofsy) {
			AddEffect(3, new int[] {ofsx, ofsy});
		}

		/// <summary>
		/// Appends an int array to apdat_.effect_: type, map type, deck, cell x and y, pixel x and
		/// y, a 0, then the args. The anchor is 10 pixels above the head, 10 more while a balloon
		/// is showing or pending.
		/// </summary>
		private void AddEffect(int type, int[] args) {
			int x = headCenterX_;
			int y = headTopY_ - 10;
			if ((fukidashiNo_ != -1 && fukidashiDelay_ <= 0) || drawFukidashiNo_ != -1) {
				y -= 10;
			}
			int[] c = map_.GetCellLocation((int) x_, (int) y_);
			if (type == 2) {
				// Type 2 stores positions in thousandths to match the scaled velocities, and
				// repeats the start y at the end.
				apdat_.effect_.AddElement(new int[] {type, map_.type_, deck_, c[0], c[1], x * 1000, y * 1000, 0, args[0], args[1], args[2], y * 1000});
			} else 	if (type == 3) {	
				// Type 3 ignores the balloon shift and anchors 12 pixels below the head top, plus
				// the given offsets.
				y = headTopY_ + 12;
				apdat_.effect_.AddElement(new int[] {type, map_.type_, deck_, c[0], c[1], x + args[0], y + args[1], 0});
			} else {
				apdat_.effect_.AddElement(new int[] {type, map_.type_, deck_, c[0], c[1], x, y, 0, args[0]});
			}
		}
		
		/// <summary>
		/// The node is stored even when there is no facility or the node is out of range. Only a
		/// valid node moves the person.
		/// </summary>
		public void SetVisitNode(int node) {
			visitNode_ = node;
			Building facility = visit_;
			if (facility == null) {
				facility = home_;
			}
			if (facility == null) {
				return;
			}
			ChipModel model = facility.model_;
			if (node < model.nodes_.Length) {
				int[] vec = model.nodes_[visitNode_];
				MapChip mapchip = facility.mapchip_;
				int[] v2 = apdat_.GetIsometric(mapchip.xi_, mapchip.yi_);
				deck_ = mapchip.deck_;
				// The position is the facility cell's isometric point plus the node's offsets
				// vec[2] and vec[3]; vec[4] is the third argument.
				SetPosition(v2[0] + vec[2], v2[1] + vec[3], vec[4]);
				return;
			}
		}
		
		public int GetExchangeDeciamlMax() {
			// Each full 350 decimal points adds one exchange level.
			return 350;
		}
		
		public void AddExchangePoint(int point) {
			int oldExchange = exchange_;
			int oldDeciaml = exchangeDeciaml_;
			exchangeDeciaml_ += point;
			
			int max = GetExchangeDeciamlMax();
			// Example: exchange_ 1 and decimal 300, plus 100, gives 400: one level, remainder 50.
			// That reaches level 2, which turns into 5 aura levels, with auraTime_ set to -1 and
			// both counters reset to 0.
			int add = exchangeDeciaml_ / max;
			if (add > 0) {//交感
				exchange_ += add;
				exchangeDeciaml_ %= max;
				
				//オーラ判定
				if (exchange_ > 2) {
					exchange_ = 2;
					exchangeDeciaml_ = max - 1;
				}
				if (exchange_ == 2) {
					auraLevel_ += 5;
					auraTime_ = -1;
					exchange_ = 0;
					exchangeDeciaml_ = 0;
				}
			}
			// When the level rose, sparkle and exchange effects play. Event 189 fires once if save
			// int 0 is positive or save int 1 is at least 5.
			if (oldExchange < exchange_) {//エフェクト 
				apdat_.AddEffectKirakira(this);
				apdat_.AddEffectExchange(this);
				if (!apdat_.CheckAlreadyEvent(189)) {
					if ((0 < apdat_.save_.ints[0]) || (6 <= apdat_.save_.ints[1] + 1)) {
						MapChip mapchip = map_.GetMapChip(deck_, x_, y_);
						MapChip mapchip2 = null;
						// Among neighbor cells at the DIRECT1 offsets that carry flag bit 18, the
						// one with the highest exchange_ is named in the event. The person's own
						// cell is the fallback.
						for (int n = 0; n < AppData.DIRECT1.Length; n++) {
							int xi = mapchip.xi_ + AppData.DIRECT1[n][0];
							int yi = mapchip.yi_ + AppData.DIRECT1[n][1];
							if (!mapchip.map_.CheckDataRange(mapchip.deck_, xi, yi)) {
								continue;
							}
							MapChip mapchipTarget = mapchip.map_.deck_[mapchip.deck_].mapchips_[yi][xi];
							if (mapchipTarget == null || !mapchipTarget.Check(1 << 18)) {
								continue;
							}
							if (mapchip2 == null || mapchip2.exchange_ < mapchipTarget.exchange_) {
								mapchip2 = mapchipTarget;
							}
						}
						if (mapchip2 == null) {
							mapchip2 = mapchip;
						}

						apdat_.ExecEvent(189, GetCharacter().name_ + "\t" + mapchip2.GetModel().name_);
					}
				}
			} else if (oldExchange == exchange_) {
				// At the same level, a sparkle shows when the fill percentage crosses a multiple
				// of SCR_ESTIMATION.
				int oldPercent = oldDeciaml * 100 / max;
				int nowPercent = exchangeDeciaml_ * 100 / max;
				if (oldPercent / SCR_ESTIMATION < nowPercent / SCR_ESTIMATION) {
					apdat_.AddEffectKirakira(this);
				}
			}
		}

		/// <summary>
		/// Followers of the joining human are moved under this leader recursively, so groups stay
		/// one level deep. followIndex_ is set before that recursion.
		/// </summary>
		public void JoinGroupMember(Human human) {
			if (followers_ == null) {
				followers_ = new Vector();
			}
			followers_.AddElement(human);
			human.follow_ = this;
			human.followIndex_ = followers_.Size() - 1;
			human.flag_ |= 64;
			if (human.followers_ != null && human.followers_.Size() > 0) {
				for (int i = 0; i < human.followers_.Size(); i++) {
					Human follower = (Human)human.followers_.ElementAt(i);
					JoinGroupMember(follower);
				}
				human.followers_.RemoveAllElements();
				human.traceRecords_ = null;
			}
			// The trace buffer is created only once. It is sized from the follower count at that
			// moment: 6 rows per follower plus 1.
			if (traceRecords_ == null) {
				traceRecords_ = JTool.MakeArray<int[][]>(new int[] {6 * followers_.Size() + 1, 5});
				traceRecordIndex_ = 0;
				traceRecordNum_ = 0;
				RecordTrace();
			}
		}
		
		public void LeaveGroupMember() {
			LeaveGroupMember(true);
		}
		
		/// <summary>
		/// Leaving clears flag 64 and the person's queue, script, target and state. A leader left
		/// with no followers dissolves its group unless dissolve is false.
		/// </summary>
		public void LeaveGroupMember(bool dissolve) {
			if (follow_ == null) {
				return;
			}
			flag_ = BitUtil.Off(flag_, 64);
			follow_.followers_.RemoveElement(this);
			if (follow_.followers_.Size() == 0 && dissolve) {
				follow_.DissolveGroup();
			}
			follow_ = null;
			ClearQueue();
			ClearScript();
			ClearTarget();
			ChangeState(0);
		}
		
		public void DissolveGroup() {
			if (followers_ != null && followers_.Size() > 0) {
				// The list is swapped out before the loop. Each follower's LeaveGroupMember then
				// removes itself from the new empty list, not the one being iterated, and passes
				// false so it does not recurse into DissolveGroup.
				Vector followers = followers_;
				followers_ = new Vector();
				for (int i = 0; i < followers.Size(); i++) {
					Human follower = (Human)followers.ElementAt(i);
					follower.LeaveGroupMember(false);
				}
				followers.RemoveAllElements();
			}
			traceRecords_ = null;
		}

		public void Dispose() {
			// The person leaves its group first, while follow_ still points at the leader.
			if (follow_ != null) {
				LeaveGroupMember();
			}
			
			map_ = null;
			lastOnMapChip_ = null;
			home_ = null;
			workshop_ = null;
			visit_ = null;
			reserve_ = null;
			traceRecords_ = null;
			follow_ = null;
			vehicle_ = null;
			if (followers_ != null) {
				followers_.RemoveAllElements();
			}
			followers_ = null;
			if (actionRecord_ != null) {
				actionRecord_.RemoveAllElements();
			}
			actionRecord_ = null;
			if (script_ != null) {
				script_.RemoveAllElements();
			}
			script_ = null;
			positionList_ = null;
			targetModel_ = null;
			paintInfo_ = null;
			excursion_ = null;
		}
		
		public void ReelaseShipStart() {
		}

		/// <summary>
		/// Requires visit_. Node table entries from index 10 onward are pairs of direction and
		/// node.
		/// </summary>
		public Human VisitTalk() {
			ChipModel model = visit_.model_;
			int[] nodes = model.nodeTable_[0][queueBaseNode_];
			if (nodes.Length <= 10) {
				return null;
			}
			for (int i = 0; i < map_.humans_[1].Size(); i++) {
				Human other = (Human)map_.humans_[1].ElementAt(i);
				// Only other humans in list 1 that are queued at the same facility, in state 3,
				// are candidates.
				if (other.queueXi_ == -1 ||
					other.queueBaseNode_ == -1 ||
					other.visit_ != visit_ ||
					other.state_ != 3 ||
					other == (object)this) {
					continue;
				}
				// At these three models, pairs involving a Chimpan or Bririlin character are
				// skipped.
				if ((model.id_ == SCR_START_NODE_QUEUE ||
					model.id_ == SCR_EMBARK ||
					model.id_ == SCR_MAP_CHANGE) &&
					(GetCharacter().IsChimpan() ||
					other.GetCharacter().IsChimpan() ||
					GetCharacter().IsBririlin() ||
					other.GetCharacter().IsBririlin())) {
					continue;
				}
				int[] nodes2 = model.nodeTable_[0][other.queueBaseNode_];
				int node1 = -1;	
				for (int j = 10; j < nodes.Length; j += 2) {
					int direct = nodes[j];
					if (nodes2[0] == direct) {
						node1 = nodes[j + 1];
						break;
					}
				}
				int exchange = exchange_ + other.exchange_;
				// An exchange call is queued on both sides when a matching direction is found and
				// the pair's combined exchange level is at least 2. The first eligible other is
				// returned even if no call is made.
				if (node1 != -1 && exchange >= 2 && AppData.Random(1) == 0) {
					AddCommandExchangeCall(other.queueBaseNode_, node1);
					other.AddCommandExchangeCallRecv();
				}
				return other;
			}
			return null;
		}

		/// <summary>
		/// A building whose inviteInvestId_ matches this person's invitation is returned at once.
		/// Otherwise a random empty home is chosen, then the first constructing home with no
		/// invitation, then null.
		/// </summary>
		public Building GetRoom() {
			Vector homes = apdat_.maps_[0].modelTypeTable_[0];
			Vector emptyHomes = new Vector();
			Vector constructingHomes = new Vector();
			for (int i = 0; i < homes.Size(); i++) {
				Building building = (Building)homes.ElementAt(i);
				if (building.IsConstructing() && building.inviteInvestId_ == -1) {
					constructingHomes.AddElement(building);
				} else if (building.humans_.Size() == 0) {
					emptyHomes.AddElement(building);
				}
				if (inviteInvest_ != -1 && inviteInvest_ == building.inviteInvestId_) {
					return building;
				}
			}
			if (emptyHomes.Size() == 0) {
				if (constructingHomes.Size() > 0) {
					return (Building)constructingHomes.FirstElement();
				}
			} else {
				int n = AppData.Random(emptyHomes.Size());
				Building ret =(Building)emptyHomes.ElementAt(n);
				return ret;
			}
			return null;
		}

		/// <summary>
		/// Returns -1 when the model cannot be visited, 0 when the random roll rejects it, and
		/// otherwise a priority.
		/// </summary>
		public int GetVisitPriority(ChipModel model) {
			int priority = -1;
			if (model == null || !model.Check(16384)) {
				return priority;
			}
			if (model.id_ == lastVisitModel_) {
				return priority;
			}
			if (model.id_ == 143) {
				return priority;
			}
			Character character = GetCharacter();
			int[] vparam = GetVisitParam(model.id_);
			if (vparam == null) {
				return -1;
			}
			int tableId = apdat_.GetVisitModelTableId(model.id_); 
			bool follower = (followers_ != null && followers_.Size() > 0); 
			// A leader with followers ignores the visit wait. Followers also scale the base
			// parameter by the percentage in column 4, at least 1.
			if (!follower && visitWait_[tableId] > 0) {
				return -1;
			}
			int param = 0;
			bool night = apdat_.CheckNightTime();
			if (night) {
				param = vparam[2];
			} else {
				param = vparam[1];
			}
			
			if (follower) {
				param = AppData.ClampMin((param * vparam[4]) / 100, 1);
			}
			
			//審査中
			if (character.Check(FLAG_TRUNK) && model.examType_ != -1) {
				int i = model.examType_;
				if (apdat_.examMaxScore_[i] > 0) {
					int value = 500 - ((apdat_.examScore_[i] * 500) / apdat_.examMaxScore_[i]);
					param = (param * value) / 100;
				}
				if (apdat_.examScore_[i] == 0 || apdat_.examSection_ == i) {
					param *= 5;
				}
				param = (param * (apdat_.examMaxScore_[i] - apdat_.examScore_[i])) / 10;
				param /= (apdat_.examVoteCount_[model.id_] + 1);
			}
			
			//住人の好みボーナス
			int special = GetSpecialBonus(model.id_);
			// The hometown bonus deviation is doubled: 140 becomes 180, 50 becomes 0.
			if (special != 100) {
				special = 100 + ((special - 100) * 2);
			}
			param = (param * special) / 100;
			
			//訪問困難
			int decrease = 0;
			if (visitWait_[tableId] < 0) {
				decrease = -visitWait_[tableId] / SCR_AURA;
			}
			int prior1 = 0;
			int prior2 = 0;
			int prior3 = SCR_SET_NODE_ARG;
			// Low parameters pass only when param / 2 beats AppData.Random(100).
			if (param <= SCR_SET_NODE_ARG && param / 2 <= AppData.Random(100)) {
				return 0;
			}
			
			// The result is a fixed SCR_SET_NODE_ARG percent of the parameter plus a random share
			// of the rest.
			prior1 = param * prior3 / 100;
			prior2 = param - prior1;
			if (prior2 > 0) {
				prior1 += AppData.Random(prior2);
			}
			return prior1;
		}



		public void ChangeTimezone() {
			bool night = apdat_.CheckNightTime();
			if (night) {
				flag_ |= FLAG_NEED_SLEEP;
				// Bedtime is a minute of the day times 60: 23:00 plus up to 119 random minutes,
				// wrapped past midnight. A roll of 90 gives 1470 % 1440 = 30 minutes, so 1800.
				bedtime_ = ((23 * 60 + AppData.Random(120)) % (24 * 60)) * 60;
			}
		}
		
		
		/// <summary>
		/// Linear search of VISIT_PARAM by column 0. Columns 1 and 2 are read as the day and night
		/// values, and column 4 as the follower percentage.
		/// </summary>
		private int[] GetVisitParam(int modelId) {
			for (int i = 0; i < VISIT_PARAM.Length; i++) {
				if (VISIT_PARAM[i][0] == modelId) {
					return VISIT_PARAM[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// True only when the cell under the current position holds one of these four model ids.
		/// </summary>
		public bool CheckOnGangway() {
			MapChip mapchipCellOn = map_.GetMapChip(deck_, x_, y_);
			if (mapchipCellOn == null) {
				return false;
			}
			int onModelId = mapchipCellOn.GetModelId();
			if (onModelId ==  123 || onModelId ==  124 || onModelId ==  137 || onModelId ==  125) {
				return true;
			}
			return false;
		}	
		
		//------------------------------------
		// 出身地ボーナスジャンルID
		//------------------------------------
		public int GetSpecialBonus(int modelId) {
			Character character = GetCharacter();
			if (!character.Check(4608)) {
				return 100;
			}
			int v = character.hometown_;
			switch (v) {
			case 0:
				if (modelId == 131) {
					return 140;
				}
				if (modelId == 129) {
					return 140;
				}
				break;
			case 1:
				if (modelId == 133) {
					return 120;
				}
				break;
			case 2:
				if (modelId == 136) {
					return 140;
				}
				if (modelId == SCR_NODE_QUEUE) {
					return 140;
				}
				if (modelId == SCR_AURA) {
					return 120;
				}
				break;
			case 3:
				if (modelId == 133) {
					return 140;
				}
				if (modelId == 3) {
					return 140;
				}
				break;
			case 4:
				if (modelId == 134) {
					return 140;
				}
				break;
			case 5:
				break;
			case 6:
				if (modelId == 16) {
					return 140;
				}
				if (modelId == SCR_BRIRILIN_STAND_SLEEP) {
					return 140;
				}
				break;
			case 7:
				if (modelId == SCR_EMBARK) {
					return 140;
				}
				if (modelId == SCR_MAP_CHANGE) {
					return 140;
				}
				if (modelId == 132) {
					return 140;
				}
				break;
			case 8:
				if (modelId == 131) {
					return 50;
				}
				break;
			case 9:
				if (modelId == 16) {
					return 120;
				}
				if (modelId == 59) {
					return 120;
				}
				break;
			case 10:
				if (modelId == 133) {
					return 120;
				}
				if (modelId == 131) {
					return 60;
				}
				if (modelId == 132) {
					return 80;
				}
				break;
			case 11:
				break;
			}
			
			return 100;
		}
	}
}
