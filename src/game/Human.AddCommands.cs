/*
 * Manages a human's script queue and the state and movement logic that feeds it. Each command is
 * an int array whose element 0 is an SCR_ opcode. AddCommand either appends it to script_ or
 * inserts it at insertScriptIndex_. ChangeState, ReturnHome and ReturnExit rewire the home_,
 * visit_ and workshop_ links and queue follow-up commands. MoveStart turns a route through the
 * map's route nodes into smoothed Move or MoveStep commands, and Move computes the per-frame
 * velocity toward one point. Visible decides drawing from the deck shown, the map chip's view
 * flag, the current state and the building the human is in.
 */
using UnityEngine;
using data;
using main;
using java.lang;
using java.util;
using Random = java.util.JRandom;
using System;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.util;
using bririlin.unity.math;

namespace game
{
public partial class Human
{
	public bool Visible()
	{
		// The deck and view-flag checks apply only to humans without FLAG_FLY. The state checks
		// below apply to everyone.
		if (!Check(FLAG_FLY))
		{
            if (apdat_.save_.ints[SCR_READ] < deck_)      // 表示階層より高い位置にいるパッセンジャ
                return false;

            // Converts the pixel position to a cell. xy[0] is the column and xy[1] the row,
            // matching the [row][col] indexing of mapchips_.
            int[] xy = map_.GetCellLocation((int)x_, (int)y_);
            if (!map_.CheckDataRange(deck_, xy[0], xy[1]))
                return false;
            // Only decks strictly below the shown deck are tested against the chip's view flag. A
            // human on the shown deck skips this test.
            if (deck_ < apdat_.save_.ints[SCR_READ])
            {
                MapChip mc = map_.deck_[deck_].mapchips_[xy[1]][xy[0]];
                if (map_.type_ == 0)
                {
                    // Bit 0 of viewFlag_ must be set for a human on a lower deck to be drawn, and
                    // this test only runs when map type_ is 0. A missing chip does not hide the
                    // human.
                    if (mc != null && (mc.viewFlag_ & 1) == 0)
                        return false;
                }
            }
		}

		// A human inside a workshop, home or visited building is drawn only while that building's
		// model has STATUS_ALIVE. If the matching building reference is null, the human is treated
		// as visible.
		if (state_ == STATE_WORKSHOP || state_ == STATE_STAY || state_ == STATE_VISIT)
		{
			data.ChipModel mod = null;

			if (state_ == STATE_WORKSHOP && workshop_ != null)
				mod = workshop_.model_;
			if (state_ == STATE_STAY && home_ != null)
				mod = home_.model_;
			if (state_ == STATE_VISIT && visit_ != null)
				mod = visit_.model_;
			if (mod == null)
				return true;

			return mod.Check(ChipModel.STATUS_ALIVE);
		}

		// In a vehicle the human is hidden if there is no vehicle, or if the vehicle's character
		// id is ID_SCHAIR or ID_CRUTCH.
		if (state_ == STATE_VEHICLE)
		{
			if (vehicle_ == null)
				return false;
			data.Character c = vehicle_.GetCharacter();
			if (c.id_ == Character.ID_SCHAIR || c.id_ == Character.ID_CRUTCH)
				return false;
		}

		if (state_ == STATE_ZEUS)
			return false;
		if (state_ == STATE_NERGAL)
			return false;
		return true;
	}

	/// <summary>
	/// Every state change resets frame_ and headDir_. state_ is assigned only at the very end, so
	/// the helpers called on the way still see the old state.
	/// </summary>
	public void ChangeState(int state)
	{
		frame_ = 0;
		headDir_ = -1;

		// Visit timers are zeroed and both pay waits are set to -1 when entering any of these four
		// states.
		if (state == STATE_VISIT || state == STATE_STAY || state == STATE_LEAVING || state == STATE_DOWNLOADING)
		{
			visitTime_ = 0;
			visitTotalTime_ = 0;
			paySatisfactionWait_ = -1;
			payMoneyWait_ = -1;
		}

		if (state == STATE_STAY || state == STATE_LEAVING)
		{
            if (home_ == null)
            {
                // コミュニティに入って追い返されたなどの場合に、本当は客はいないのにホテルにステイしている状態になる。
                ClearScript();
                ClearTarget();
                ClearQueue();
                // The recursive call handles the DOWNLOADING reset and assigns state_ itself. The
                // return stops the requested STAY or LEAVING from overwriting it.
                ChangeState(STATE_DOWNLOADING);
                return;
            }
		}

		if (state == STATE_GONE)
		{
			// Entering STATE_GONE zeroes the shared save slot indexed by SCR_EXCHANGE_CHECK.
			apdat_.save_.ints[SCR_EXCHANGE_CHECK] = 0;
		}

		if (state == STATE_VISIT && visit_ != null)
		{
            // A dining building always ends up with at least one task, created as {0, 0} when the
            // list is empty. An existing first task is reset to {0, 0} in place once task[0]
            // reaches useTime_ minus SCR_DECK_CHANGE, unless the building is SPEC_SIMPLE.
            if (visit_.model_.id_ == ChipModel.ID_DINING)
            {
                if (visit_.GetTaskSize() == 0)
                    visit_.AddTask(new int[2]);
                else
                {
                    int[] task = (int[])visit_.task_.FirstElement();
                    ChipModel model = visit_.model_;
                    if (task[0] >= model.useTime_ - SCR_DECK_CHANGE && visit_.specialSetting_ != Building.SPEC_SIMPLE)
                        task[0] = task[1] = 0;
                }
            }

			// continuousVisit_ counts consecutive visits to buildings other than home. It is
			// cleared when the human enters STAY or LEAVING.
			if (visit_ != home_)
				continuousVisit_++;

			{
				// A table id of -1 means the model has no visit-wait slot, so nothing is set.
				// Otherwise the slot gets element 5 of the model's visit parameters.
				int n = apdat_.GetVisitModelTableId(visit_.model_.id_);
				if (n != -1)
				{
					int[] vparam = GetVisitParam(visit_.model_.id_);
					if (vparam != null)
					{
						visitWait_[n] = vparam[5];
					}
				}
			}
		}

		if (state == STATE_STAY || state == STATE_LEAVING)
		{
			lastVisitModel_ = -1;
			continuousVisit_ = 0;
		}

		if (state == STATE_LEAVING)
		{
			ClearScript();
		}

		// FLAG_CHECKED_IN makes this block run once per passenger, so later STAY transitions do
		// not charge again. FLAG_TRUNK is cleared on the human, while the branches below test it
		// on the character.
		if (state == STATE_STAY && type_ == TYPE_PASSENGER && !BitUtil.Check(flag_, FLAG_CHECKED_IN))
		{
			Building stayTmp_ = home_;
			flag_ |= FLAG_CHECKED_IN;
			flag_ = BitUtil.Off(flag_, FLAG_TRUNK);
			if (stayTmp_ != null)
			{
				data.Character c = GetCharacter();
				if (c.Check(FLAG_TRUNK))
					apdat_.examLog_[0].Init(stayTmp_, this, 0, (int[])null, -1, false);
				// The charge is paid immediately. The satisfaction payment is queued between two
				// 20-frame waits, so it happens later, when the script runs.
				int charge = PayVisitCharge(stayTmp_);
				AddCommandWait(20);
				AddCommandPayVisitSatisfaction();
				AddCommandWait(20);
				// Visitor and action records get -1 for characters with FLAG_TRUNK and 0 for all
				// others.
				if (c.Check(FLAG_TRUNK))
				{
					stayTmp_.AddVisitorRecord(this, charge, -1);
					AddActionRecord(stayTmp_, charge, -1);
				}
				else
				{
					stayTmp_.AddVisitorRecord(this, charge, 0);
					AddActionRecord(stayTmp_, charge, 0);
				}
				stayTmp_.model_.useNum_++;
			}
		}

		state_ = state;
	}

	/// <summary>
	/// Empties the queue. If insert mode is active (index not -1), it resets the insert point to 0
	/// so the next inserts start at the head of the now-empty queue. Append mode stays as it is.
	/// </summary>
	public void ClearScript()
	{
		script_.RemoveAllElements();
		if (insertScriptIndex_ != -1)
			insertScriptIndex_ = 0;
	}

	public void AddCommandMove(int x, int y, int rapid)
	{
		AddCommand(new int[] {SCR_MOVE, x, y, rapid});
	}

	public void AddCommandMove(int[] pos, int rapid)
	{
		AddCommand(new int[] {SCR_MOVE, pos[0], pos[1], rapid});
	}

	public void AddCommandMoveStep(int x, int y, int rapid, bool side)
	{
		// side is stored as 1 or 0. The overload below writes -1 instead, a value neither true nor
		// false produces, so the reader can tell that no side was given.
		AddCommand(new int[] {SCR_MOVE_STEP, x, y, rapid, side ? 1 : 0});
	}

	public void AddCommandMoveStep(int x, int y, int rapid)
	{
		AddCommand(new int[] {SCR_MOVE_STEP, x, y, rapid, -1});
	}

	public void AddCommandMoveRoute(int x, int y, int rapid, int offset)
	{
		AddCommand(new int[] {SCR_MOVE_ROUTE, x, y, rapid, offset});
	}

	public void AddCommandMoveRoute(int[] pos, int rapid, int offset)
	{
		AddCommand(new int[] {SCR_MOVE_ROUTE, pos[0], pos[1], rapid, offset});
	}

	public void AddCommandState(int state)
	{
		// This overload always sets the init slot to 1.
		AddCommand(new int[] {SCR_STATE, state, 1});
	}

	public void AddCommandState(int state, bool init)
	{
		AddCommand(new int[] {SCR_STATE, state, init ? 1 : 0});
	}

	public void AddCommandRemove()
	{
		AddCommand(new int[] {SCR_REMOVE});
	}

	public void AddCommandWait(int wait, bool stopAnimation)
	{
		AddCommand(new int[] {SCR_WAIT, wait, stopAnimation ? 1 : 0});
	}

	public void AddCommandWait(int wait)
	{
		// This overload always stops the animation during the wait.
		AddCommandWait(wait, true);
	}

	public void AddCommandRotate(int dir)
	{
		AddCommand(new int[] {SCR_ROTATE, dir, 0});
	}

	public void AddCommandAnimation(int seb, int frame, int count)
	{
		AddCommand(new int[] {SCR_ANIMATION, seb, frame, count});
	}

	public void AddCommandFukidashi(int fukidashiNo, int time)
	{
		AddCommand(new int[] {SCR_FUKIDASHI, fukidashiNo, time, 0});
	}

	public void AddCommandFukidashi(int fukidashiNo, int time, int delay)
	{
		AddCommand(new int[] {SCR_FUKIDASHI, fukidashiNo, time, delay});
	}

	public void AddCommandImpression(int fukidashiNo, int time, int delay)
	{
		AddCommand(new int[] {SCR_IMPRESSION, fukidashiNo, time, delay});
	}

	public void AddCommandPick()
	{
		AddCommand(new int[] {SCR_PICK});
	}

	public void AddCommandPut()
	{
		AddCommand(new int[] {SCR_PUT});
	}

	public void AddCommandQueue(int time)
	{
		AddCommand(new int[] {SCR_QUEUE, time, 0});
	}

	public void AddCommandReturn()
	{
		AddCommand(new int[] {SCR_RETURN});
	}

	public void AddCommandCharaState(int state)
	{
		AddCommand(new int[] {SCR_CHARA_STATE, state});
	}

	public void AddCommandEvent(int evtId)
	{
		AddCommand(new int[] {SCR_EVENT, evtId});
	}

	public void AddCommandFlag(int flag)
	{
		AddCommand(new int[] {SCR_FLAG, flag});
	}

	public void AddCommandFlagOn(int bits)
	{
		AddCommand(new int[] {SCR_FLAG_ON, bits});
	}

	public void AddCommandFlagOff(int bits)
	{
		AddCommand(new int[] {SCR_FLAG_OFF, bits});
	}

	public void AddCommandReception()
	{
		AddCommand(new int[] {SCR_RECEPTION});
	}

	public void AddCommandClearQueue()
	{
		AddCommand(new int[] {SCR_CLEAR_QUEUE});
	}

	public void AddCommandIdle()
	{
		AddCommand(new int[] {SCR_IDLE});
	}

	public void AddCommandCheckIn(Building room)
	{
		// Script entries hold only ints, so the room is stored as its chip's cell coordinates
		// rather than as a Building reference.
		AddCommand(new int[] {SCR_CHECK_IN, room.mapchip_.xi_, room.mapchip_.yi_});
	}

	public void AddCommandCheckOut()
	{
		AddCommand(new int[] {SCR_CHECK_OUT});
	}

	public void AddCommandSatisfaction(int value)
	{
		AddCommand(new int[] {SCR_SATISFACTION, value});
	}

	/// <summary>
	/// The entry is the opcode followed by a copy of script, one element longer. For example {5, 6}
	/// becomes {SCR_SCRIPT_BIND, 5, 6}. Because it is a copy, later changes to the caller's array
	/// do not reach the queue.
	/// </summary>
	public void AddCommandScriptBind(int[] script)
	{
		int[] array = new int[script.Length + 1];
		array[0] = SCR_SCRIPT_BIND;
        JSystem.Arraycopy(script, 0, array, 1, script.Length);
		AddCommand(array);
	}

	public void AddCommandAction()
	{
		AddCommand(new int[] {SCR_ACTION});
	}

	public void AddCommandSetVisitTime(int time)
	{
		AddCommand(new int[] {SCR_SET_VISITTIME, time});
	}

	public void AddCommandSetLodgingEffectFrame(int frame)
	{
		AddCommand(new int[] {SCR_SET_LODGING_FRAME, frame});
	}

	public void AddCommandDeckChange(int deck)
	{
		AddCommand(new int[] {SCR_DECK_CHANGE, deck});
	}

	public void AddCommandMapChange(Map map)
	{
		// Only the map's type_ is stored, not the Map reference.
		AddCommand(new int[] {SCR_MAP_CHANGE, map.type_});
	}

	public void AddCommandPayVisitCharge()
	{
		AddCommand(new int[] {SCR_PAY_VISIT_CHARGE});
	}

	public void AddCommandPayVisitSatisfaction()
	{
		AddCommand(new int[] {SCR_PAY_VISIT_SATISFACTION});
	}

	public void AddCommandPayVisitSatisfaction(int excursionWorkerId)
	{
		AddCommand(new int[] {SCR_PAY_VISIT_SATISFACTION, excursionWorkerId});
	}

	public void AddCommandExcursionStart()
	{
		AddCommand(new int[] {SCR_EXCURSION_START});
	}

	public void AddCommandDumpPassenger(int interval)
	{
		AddCommand(new int[] {SCR_DUMP_PASSENGER, 0, interval});
	}

	/// <summary>
	/// Activity entries share one layout: opcode, a slot that starts at 0, three per-activity
	/// numbers, and an optional item. For eating, pay changes all three numbers; without pay,
	/// elements 3 and 4 stay -1.
	/// </summary>
	public void AddCommandEat(int food, bool pay)
	{
		int n4 = SCR_IMPRESSION;
		int me1 = -1;
		int me2 = -1;
		if (pay) {
			n4 = 93;
			me1 = SCR_EXCHANGE_CALL_RECV;
			me2 = SCR_CHECK_OUT;
		}
		AddCommand(new int[] { SCR_EAT, 0, n4, me1, me2, food });
	}

	public void AddCommandDrink(int drink, bool pay)
	{
		// Here pay changes element 2 and fills elements 3 and 4, which are -1 without pay.
		int n4 = SCR_SET_NODE_ARG;
		int me1 = -1;
		int me2 = -1;
		if (pay) {
			n4 = SCR_COME_INVITE;
			me1 = SCR_DANCE_SINGLE;
			me2 = 20;
		}
		AddCommand(new int[] { SCR_DRINK, 0, n4, me1, me2, drink });
	}

	/// <summary>
	/// Uses the unpaid drink's element 2 together with the paid drink's elements 3 and 4, and has
	/// no pay flag.
	/// </summary>
	public void AddCommandVendor(int drink)
	{
		int n4 = SCR_SET_NODE_ARG;
		int me1 = SCR_DANCE_SINGLE;
		int me2 = 20;
		AddCommand(new int[] {SCR_VENDOR, 0, n4, me1, me2, drink});
	}

	public void AddCommandRead(int book, bool pay)
	{
		int n4 = SCR_AURA;
		int me1 = -1;
		int me2 = -1;
		// For reading, pay changes only elements 3 and 4. Element 2 stays SCR_AURA either way.
		if (pay) {
			me1 = SCR_SET_NODE_ARG;
			me2 = SCR_DECK_CHANGE;
		}
		AddCommand(new int[] { SCR_READ, 0, n4, me1, me2, book });
	}

	public void AddCommandSlot()
	{
		// The slot entry has no item element, so it is five ints long.
		int n3 = 85;
		int me1 = SCR_COME_INVITE;
		int me2 = 32;
		AddCommand(new int[] {SCR_SLOT, 0, n3, me1, me2});
	}

	public void AddCommandGolf(bool pay)
	{
		int n3 = 100;
		int me1 = -1;
		int me2 = -1;
		// Golf without pay leaves elements 3 and 4 at -1.
		if (pay) {
			me1 = 90;
			me2 = SCR_CLIMB_DOWN;
		}
		AddCommand(new int[] { SCR_GOLF, 0, n3, me1, me2 });
	}

	/// <summary>
	/// This builder and the ones down to AddCommandSunbathDrink take no pay flag and always write
	/// the same three numbers into elements 2 to 4.
	/// </summary>
	public void AddCommandDanceSingle()
	{
		int n3 = 100;
		int me1 = -1;
		int me2 = -1;
			me1 = 90;
			me2 = SCR_CLIMB_DOWN;
		AddCommand(new int[] { SCR_DANCE_SINGLE, 0, n3, me1, me2 });
	}

	public void AddCommandDancePair()
	{
		int n3 = 100;
		int me1 = -1;
		int me2 = -1;
			me1 = SCR_CLIMB_DOWN;
			me2 = SCR_DANCE_SINGLE;
		AddCommand(new int[] { SCR_DANCE_PAIR, 0, n3, me1, me2 });
	}

	public void AddCommandTennisSingle()
	{
		int n3 = 100;
		int me1 = -1;
		int me2 = -1;
			me1 = 90;
			me2 = SCR_CLIMB_DOWN;
		AddCommand(new int[] { SCR_TENNIS_SINGLE, 0, n3, me1, me2 });
	}

	public void AddCommandTennisPair()
	{
		int n3 = 100;
		int me1 = -1;
		int me2 = -1;
			me1 = 90;
			me2 = SCR_CLIMB_DOWN;
		AddCommand(new int[] { SCR_TENNIS_PAIR, 0, n3, me1, me2 });
	}

	public void AddCommandSmoke(int item)
	{
		int n3 = 80;
		int me1 = -1;
		int me2 = -1;
			me1 = SCR_CLIMB_DOWN;
			me2 = SCR_DANCE_SINGLE;
		AddCommand(new int[] { SCR_SMOKE, 0, n3, me1, me2, item });
	}

	public void AddCommandPoker(int item, bool pay)
	{
		int n3 = SCR_ESTIMATION;
		int me1 = -1;
		int me2 = -1;
		// For poker, pay changes element 2 as well as filling elements 3 and 4.
		if (pay) {
			n3 = SCR_DRINK;
			me1 = SCR_ESTIMATION;
			me2 = 1;
		}
		AddCommand(new int[] { SCR_POKER, 0, n3, me1, me2, item });
	}

	public void AddCommandRoulette()
	{
		int me0 = -1;
		int me1 = -1;
		int me2 = -1;
		// All three per-activity numbers of the roulette entry are -1.
		AddCommand(new int[] { SCR_ROULETTE, 0, me0, me1, me2 });
	}

	public void AddCommandChimpanGolf()
	{
		int n3 = 140;
		int me1 = -1;
		int me2 = -1;
		me1 = 120;
		me2 = 90;
		AddCommand(new int[] { SCR_CHIMPAN_GOLF, 0, n3, me1, me2 });
	}

	public void AddCommandChimpanSitBanana()
	{
		int n3 = 80;
		int me1 = -1;
		int me2 = -1;
		me1 = SCR_AURA;
		me2 = SCR_DECK_CHANGE;
		AddCommand(new int[] { SCR_CHIMPAN_SIT_BANANA, 0, n3, me1, me2 });
	}

	public void AddCommandChimpanStandBanana()
	{
		int n3 = 80;
		int me1 = -1;
		int me2 = -1;
		me1 = SCR_AURA;
		me2 = SCR_DECK_CHANGE;
		AddCommand(new int[] { SCR_CHIMPAN_STAND_BANANA, 0, n3, me1, me2 });
	}

	public void AddCommandBririlinSitSleep()
    {
		int n3 = 82;
		int me1 = -1;
		int me2 = -1;
		me1 = SCR_AURA;
		me2 = SCR_DECK_CHANGE;
		AddCommand(new int[] { SCR_BRIRILIN_SIT_SLEEP, 0, n3, me1, me2 });   
    }

	public void AddCommandBririlinStandSleep()
    {
		int n3 = 82;
		int me1 = -1;
		int me2 = -1;
		me1 = SCR_AURA;
		me2 = SCR_DECK_CHANGE;
		AddCommand(new int[] { SCR_BRIRILIN_STAND_SLEEP, 0, n3, me1, me2 });   
    }

	public void AddCommandSunbathDrink(int drink)
    {
        int n3 = 80;
        int me1 = SCR_AURA;
        int me2 = SCR_DECK_CHANGE;
        AddCommand(new int[] { SCR_SUNBATH_DRINK, 0, n3, me1, me2, drink });
    }

	public void AddCommandSetVisitNode(int node)
	{
		AddCommand(new int[] {SCR_SET_VISIT_NODE, node});
	}

	/// <summary>
	/// The frame length is read from the current visit_ model's useTime_ when the command is
	/// queued, or set to -1 when there is no visit building. Changing visit_ later does not change
	/// the entry.
	/// </summary>
	public void AddCommandVisit(int chargeFrame, int estimationFrame)
	{
		int frameLength = -1;
		if (visit_ != null)
			frameLength = visit_.model_.useTime_;
		AddCommandVisit(chargeFrame, estimationFrame, frameLength);
	}

	public void AddCommandVisit(int chargeFrame, int estimationFrame, int frameLength)
	{
		AddCommand(new int[] {SCR_VISIT, 0, frameLength, chargeFrame, estimationFrame});
	}

	public void AddCommandOrder(int item)
	{
		AddCommand(new int[] {SCR_ORDER, item});
	}

	public void AddCommandSetVisitNodeArg(int nodeIndex, int argIndex, int value)
	{
		AddCommand(new int[] {SCR_SET_NODE_ARG, nodeIndex, argIndex, value});
	}

	public void AddCommandGetCommodity(int item)
	{
		// The item goes in element 3, after a fixed SCR_SET_NODE_ARG value in element 2.
		AddCommand(new int[] {SCR_GET_COMMODITY, 0, SCR_SET_NODE_ARG, item});
	}

	public void AddCommandRegi(int item)
	{
		AddCommand(new int[] {SCR_REGI, 0, SCR_VISIT});
	}

	public void AddCommandStartNodeQueue(int node)
	{
		AddCommand(new int[] {SCR_START_NODE_QUEUE, node});
	}

	public void AddCommandNodeQueue(int node)
	{
		AddCommand(new int[] {SCR_NODE_QUEUE, node});
	}

	public void AddCommandEmbark()
	{
		AddCommand(new int[] {SCR_EMBARK, 0, 0});
	}
	
	public void AddCommandHeadDir(int dir)
	{
		AddCommand(new int[] {SCR_HEAD_DIR, dir});
	}

	/// <summary>
	/// The shorter overload writes -1 for both start coordinates.
	/// </summary>
	public void AddCommandSetQueue(int type, int xi, int yi, int offset, int waitTime)
	{
		AddCommand(new int[] {SCR_SET_QUEUE, type, xi, yi, offset, waitTime, -1, -1});
	}

	public void AddCommandSetQueue(int type, int xi, int yi, int offset, int waitTime, int startXi, int startYi)
	{
		AddCommand(new int[] {SCR_SET_QUEUE, type, xi, yi, offset, waitTime, startXi, startYi});
	}

	public void AddCommandAura(int level, int time)
	{
		AddCommand(new int[] {SCR_AURA, level, time});
	}

	public void AddCommandExchangeCheck()
	{
		AddCommand(new int[] {SCR_EXCHANGE_CHECK});
	}

	public void AddCommandExchangeCall(int toNode, int toDir)
	{
		// The slot after the target node and direction starts at 0.
		AddCommand(new int[] {SCR_EXCHANGE_CALL, toNode, toDir, 0});
	}

	public void AddCommandExchangeCallRecv()
	{
		AddCommand(new int[] {SCR_EXCHANGE_CALL_RECV});
	}

	public void AddCommandExcursion(int port, int point, int rideIndex, bool happy)
	{
		// happy is stored as 1 or 0 in the last element.
		AddCommand(new int[] {SCR_EXCURSION, port, point, rideIndex, happy ? 1 : 0});
	}
	
	public void AddCommandComeInvite(int vehicle, int inviteInvest)
	{
		AddCommand(new int[] {SCR_COME_INVITE, vehicle, inviteInvest});
	}
	
	public void AddCommandInviteFinish()
	{
		AddCommand(new int[] {SCR_INVITE_FINISH});
	}

	public void AddCommandAscendDescent(int deck)
	{
		AddCommand(new int[] {SCR_ASCEND_DESCENT, deck, 0});
	}

	public void AddCommandRope(int length, int speed)
	{
		AddCommand(new int[] {SCR_ROPE, length, speed});
	}

	public void AddCommandClimbUp(int deck)
	{
		AddCommand(new int[] {SCR_CLIMB_UP, deck, 0, 0});
	}

	public void AddCommandClimbDown(int deck)
	{
		AddCommand(new int[] {SCR_CLIMB_DOWN, deck, 0, 0});
	}

	public void AddCommandExcursionWait()
	{
		AddCommand(new int[] {SCR_EXCURSION_WAIT});
	}

	public void AddCommandExcursionResult()
	{
		AddCommand(new int[] {SCR_EXCURSION_RESULT});
	}

	/// <summary>
	/// With insertScriptIndex_ at -1, entries are appended. Otherwise each entry is inserted at the
	/// index, which then advances so consecutive inserts keep their call order. Example: queue [A,
	/// B] with index 0, adding X then Y gives [X, Y, A, B] with index 2.
	/// </summary>
	public void AddCommand(int[] script)
	{
		if (insertScriptIndex_ == -1)
		{
			script_.AddElement(script);
		}
		else
		{
			script_.InsertElementAt(script, insertScriptIndex_);
			insertScriptIndex_ ++;
		}
	}

	/// <summary>
	/// Sets the velocity for one frame toward (x, y) and returns true once the human is there. This
	/// method does not advance x_ or y_ except in the teleport case.
	/// </summary>
	public bool Move(float x, float y, float rapid)
	{
		// A speed from 0 up to but not including 0.1 means the human's own move speed.
		if (0 <= rapid && rapid < 0.1f)
			rapid = GetMoveSpeed();

		float dx = x - x_;
		float dy = y - y_;

		// A negative speed teleports the human: it sets the position, restarts the position list
		// and records the new point.
		if (rapid < 0)
		{
			x_ = x;
			y_ = y;
			positionListNum_ = 0;
			RecordPosition();
			return true;
		}

		// Anything closer than 0.5 pixels counts as arrived. vx_ and vy_ are left as they were,
		// not cleared.
		float dd = dx * dx + dy * dy;
		if (dd < 0.5f * 0.5f)
			return true;

		float distance = FastMath.Sqrt(dd);
		// The speed is clamped to the remaining distance so one step cannot overshoot. Example:
		// dx=3, dy=4 and rapid 2 give distance 5 and velocity (1.2, 1.6); rapid 10 is cut to 5,
		// giving (3, 4).
		if (distance < rapid && FastMath.FloatToInnerInt(dd) >= 0)
			rapid = distance;

		vx_ = dx * rapid / distance;
		vy_ = dy * rapid / distance;

		return false;
	}

	/// <summary>
	/// Maps a pixel offset to one of four diagonal directions. It skews dx and dy by the ratio
	/// SCR_CHECK_IN/11 and its inverse, multiplying before dividing, then picks the larger skewed
	/// component.
	/// </summary>
	public int GetDirect(int x1, int y1, int x2, int y2)
	{
		int dx = x2 - x1;
		int dy = y2 - y1;
		int tmpx = dx + dy * SCR_CHECK_IN / 11;
		int tmpy = dy - dx * 11 / SCR_CHECK_IN;
		float tmpx2 = tmpx >= 0 ? tmpx : -tmpx;
		float tmpy2 = tmpy >= 0 ? tmpy : -tmpy;

		if (tmpx2 > tmpy2)
		{
			if (tmpx < 0)
				return DIR_SW;
			else
				return DIR_NE;
		}
		else if (tmpx2 < tmpy2)
		{
			if (tmpy < 0)
				return DIR_NW;
			else
				return DIR_SE;
		}
		// When both skewed components are equal in size, for example a zero offset, the result is
		// 0 rather than a direction.
		return 0;
	}

	/// <summary>
	/// Walks through the cross point that GetCrossPoint returns for the chosen side. The first leg
	/// is skipped when the cross point is the start, and the second when it is already the end, so
	/// zero to two commands are queued.
	/// </summary>
	public void AddMoveCommand(int x1, int y1, int x2, int y2, int rapid, bool side)
	{
		int[] pt = apdat_.GetCrossPoint(x1, y1, x2, y2, side);
		if (pt[0] != x1 || pt[1] != y1)
			AddCommandMove(pt[0], pt[1], rapid);
		if (pt[0] != x2 || pt[1] != y2)
			AddCommandMove(x2, y2, rapid);
	}

	/// <summary>
	/// Peeks at the head of the queue without removing it, and returns null when the queue is
	/// empty.
	/// </summary>
	public int[] GetFirstScript()
	{
		if (script_.Size() == 0)
			return null;
		return (int[])script_.FirstElement();
	}

	/// <summary>
	/// Returns the index of the first entry with the given opcode, or -1 if there is none.
	/// </summary>
	public int SearchScript(int id)
	{
		for (int i = 0; i < script_.Size(); i ++)
		{
			if (((int[])script_.ElementAt(i))[0] == id)
				return i;
		}
		return -1;
	}

	public int[] MoveStart(
		int x, int y, int rapid, bool justStop, int offset)
	{
		return MoveStart(x, y, rapid, justStop, offset, null);
	}

	/// <summary>
	/// Plans a route from the current position to pixel (x, y) on the human's deck, smooths it and
	/// queues one move command per remaining point.
	/// </summary>
	public int[] MoveStart(
		int x, int y, int rapid, bool justStop, int offset, Map.RouteNode[][] nodeMap)
	{
		Map map = map_;
		Vector routeLine = new Vector();

		int[] logical = map_.GetCellLocation((int)x_, (int)y_);
		// Both the start and end cells are clamped to the map, so targets off the map route to the
		// nearest edge cell.
		int startX = AppData.Clamp(logical[0], 0, map.GetWidthNum() - 1);
		int startY = AppData.Clamp(logical[1], 0, map.GetHeightNum() - 1);

		logical = map_.GetCellLocation(x, y);
		int endX = AppData.Clamp(logical[0], 0, map.GetWidthNum() - 1);
		int endY = AppData.Clamp(logical[1], 0, map.GetHeightNum() - 1);

		// Callers may pass a prebuilt node map. Otherwise one is computed for the current deck and
		// facing dir_.
		if (nodeMap == null)
			nodeMap = map_.GetRouteMap(deck_, startX, startY, endX, endY, dir_, true);

		Map.RouteNode node = nodeMap[endY][endX];
		// Bit 0 of a node's flag_ marks it as reached by the search. If the end cell was not
		// reached, the nearest reached neighbour stands in, and the end cell is appended after the
		// route at the end.
		bool nodeNull = (node.flag_ & 1) == 0;
		if (nodeNull)
			node = apdat_.GetNearNeighborNode(map_, nodeMap, deck_, endX, endY, -1);
		if (node != null)
		{
			// Offset
			int tmpx = endX - node.x_;
			// Shifts the pixel target by offset times the cell difference between the end cell and
			// the chosen node, with x moving twice as far as y per unit. Example: tmpx=1, tmpy=0,
			// offset 3 gives x += 6, y += 3.
			int tmpy = endY - node.y_;
			x += (tmpx - tmpy) * 2 * offset;
			y += (tmpx + tmpy) * 1 * offset;
		}

		// If no neighbour is found, the search falls back to the node of the lowest map chip near
		// the end cell, or to that chip's nearest reached neighbour.
		if (node == null)
		{
			MapChip mc = apdat_.GetLowestMapChip(map_, nodeMap, deck_, endX, endY);
			if (mc != null)
			{
				node = nodeMap[(int)mc.yi_][(int)mc.xi_];
				if ((node.flag_ & 1) == 0)
					node = apdat_.GetNearNeighborNode(map_, nodeMap, mc.deck_, mc.xi_, mc.yi_, -1);
			}
		}

		// Follows the fromX_ and fromY_ links back to the start node, marked by -1. Inserting at
		// index 0 leaves routeLine in start-to-end order.
		while (node != null)
		{
			routeLine.InsertElementAt(node, 0);
			if (node.fromX_ == -1)
				break;
			node = nodeMap[(int)node.fromY_][(int)node.fromX_];
		}
		if (nodeNull)
			routeLine.AddElement(nodeMap[endY][endX]);

		Vector positionList = new Vector();
		for (int i = 0; i < routeLine.Size(); i ++)
		{
			node = (Map.RouteNode)routeLine.ElementAt(i);
			// Each node becomes its cell centre, copied so that Smooth's in-place edits do not
			// touch the returned array. The first and last points are replaced by the exact
			// current and target pixels.
			int[] position = apdat_.GetCellCenter((int)node.x_, (int)node.y_);
			int[] point = new int[2];
            JSystem.Arraycopy(position, 0, point, 0, 2);
			if (i == 0)
			{
				point[0] = (int)x_;
				point[1] = (int)y_;
			}
			if (i == routeLine.Size() - 1)
			{
				point[0] = x;
				point[1] = y;
			}
			positionList.AddElement(point);
		}
		
		Smooth(positionList);

		int bx = (int)x_;
		int by = (int)y_;
		// Removes a point when DotProduct over the previous, current and next points is negative
		// and the point lies in the same cell as the previous one. The same index is then
		// rechecked without advancing bx and by.
		for (int i = 0; i < positionList.Size(); i ++)
		{
			int[] point = (int[])positionList.ElementAt(i);
			if (i + 1 < positionList.Size())
			{
				int[] nextPoint = (int[])positionList.ElementAt(i + 1);
				int dot = BririlinMath.DotProduct(bx, by, point[0], point[1], nextPoint[0], nextPoint[1]);
				if (dot < 0)
				{
					int[] logPos = map_.GetCellLocation(bx, by);
					int bxL = logPos[0];
					int byL = logPos[1];
					logPos = map_.GetCellLocation(point[0], point[1]);
					if (bxL == logPos[0] && byL == logPos[1])
					{
						positionList.RemoveElementAt(i);
						i --;
						continue;
					}
				}
			}
			bx = point[0];
			by = point[1];
		}

		// Drops a first point that equals the current position, so no zero-length move is queued.
		if (positionList.Size() > 0)
		{
			int[] ipt = (int[])positionList.FirstElement();
			if (ipt[0] == (int)x_ && ipt[1] == (int)y_)
				positionList.RemoveElementAt(0);
		}

		bx = (int)x_;
		by = (int)y_;
		for (int i = 0; i < positionList.Size(); i ++)
		{
			int[] point = (int[])positionList.ElementAt(i);
			int dx = point[0] - bx;
			int dy = point[1] - by;
			// diff measures how far a segment is from a 2:1 slope. Example: dx=20, dy=10 gives
			// diff 0 and a plain move; dx=20, dy=0 gives diff 10 and a MoveStep. dx/2 truncates
			// toward zero.
			int diff = JMath.Abs(Math.Abs(dx / 2) - Math.Abs(dy));
			if (diff <= 4)
			{
				AddCommandMove(point[0], point[1], rapid);
			}
			else
			{
				AddCommandMoveStep(point[0], point[1], rapid);
			}
			bx = point[0];
			by = point[1];
		}

		return moveStart_tmp;
	}

	public data.Character GetCharacter()
	{
		// Returns null when no character index is assigned.
		if (characterIndex_ == -1)
			return null;
		return apdat_.characters_[characterIndex_];
	}

	public void ReturnHome()
	{
		ReturnHome(true);
	}
	
	/// <summary>
	/// Returns without doing anything when state_ is 17. Otherwise it drops the visit and queue
	/// links, optionally clears the script and leaves the workshop's humans list.
	/// </summary>
	public void ReturnHome(bool clearScript)
	{
		if (state_ == 17)
			return;
			
		visit_ = null;
		ClearTarget();
		ClearQueue();

		if (clearScript)
			ClearScript();
		if (workshop_ != null)
		{
			workshop_.humans_.RemoveElement(this);
			workshop_ = null;
		}

		// On a boat map the human always exits instead, and the script is cleared even when
		// clearScript is false.
		if (map_.type_ == Map.TYPE_BOAT)
		{
			ClearScript();
			ReturnExit();
			return;
		}

		if (home_ == null)
		{
			ClearScript();
			if (map_.type_ == Map.TYPE_BOAT)
				ReturnExit();
			else
				ChangeState(STATE_DOWNLOADING);
			return;
		}

		// With a home, the human goes back to the default state, treats home as the visit target
		// and heads to its cell.
		ChangeState(STATE_DEFAULT);
		visit_ = home_;
		SetTarget(map_, visit_.mapchip_.deck_, visit_.mapchip_.xi_, visit_.mapchip_.yi_, 0);
	}

	public void ReturnExit()
	{
		ReturnExit(true);
	}

	/// <summary>
	/// Returns without doing anything when state_ is 17. Otherwise it cuts the home and visit
	/// links, clears FLAG_OVER_LODGING and the aura level, and queues a return to the default state
	/// before the route out.
	/// </summary>
	public void ReturnExit(bool clearScript)
	{
		if (state_ == 17)
			return;
			
		if (clearScript)
			ClearScript();
		if (home_ != null)
			home_.humans_.RemoveElement(this);
		ClearTarget();
		ClearQueue();
		home_ = null;
		visit_ = null;
		flag_ = BitUtil.Off(flag_, FLAG_OVER_LODGING);
		auraLevel_ = 0;

		AddCommandState(STATE_DEFAULT);
		if (map_.type_ == Map.TYPE_BOAT)
		{
			// On a boat the exit is a random building from model table 139. The human routes to
			// its centre and is then removed.
			int entries = main.AppData.Random(map_.modelTable_[139].Size());
			Building entry = (Building)map_.modelTable_[139].ElementAt(entries);
			AddCommandMoveRoute(entry.mapchip_.GetCenter(), 0, 0);
			AddCommandRemove();
		}
		else	// TYPE_HOTEL
		{
			if (inviteInvest_ != -1)	// Communityに入って帰るところ
			{
				Building receptionDoor = (Building)map_.modelTable_[SCR_PAY_VISIT_SATISFACTION].FirstElement();
				SetTarget(map_, receptionDoor.mapchip_.deck_, receptionDoor.mapchip_.xi_, receptionDoor.mapchip_.yi_, 0);
			}
			else
			{
				MapChip gangway = map_.GetGangwayChip(ChipModel.ID_GANGWAY_IN, 0);
				// Without a gangway chip the human is queued for removal on the spot instead of
				// being given a target.
				if (gangway == null)
					AddCommandRemove();
				else
					SetTarget(map_, gangway.deck_, gangway.xi_, gangway.yi_, 0);
			}

			data.Character c = GetCharacter();
			// The FLAG_REMOVE check together with the flag set below makes this block run only on
			// the first exit. It stores the character index in save slot 8 and fires event 194, or
			// 202 or 203 in the community exam section depending on whether lodgingDays_ is at
			// least 2.
			if (c.Check(FLAG_TRUNK) && !Check(FLAG_REMOVE))
			{
				apdat_.save_.ints[8] = characterIndex_;
				int flagEvent = 194;
				if (apdat_.examSection_ == AppData.EXAM_SECTION_COMMUNITY)
				{
					if (lodgingDays_ >= 2)
						flagEvent = 203;
					else
						flagEvent = 202;
				}
				apdat_.ExecEvent(flagEvent, null, null);
				// Save slot SCR_EXCURSION_RESULT is set to save slot 1 plus 1.
				apdat_.save_.ints[SCR_EXCURSION_RESULT] = apdat_.save_.ints[1] + 1;
			}
		}

		flag_ |= FLAG_REMOVE;

		// A follower leaves its group, and a leader with followers dissolves the group.
		if (follow_ != null)
			LeaveGroupMember();
		if (followers_ != null && followers_.Size() > 0)
			DissolveGroup();
	}

	/// <summary>
	/// Simplifies a point list in place through four passes: rounding corners, removing duplicates,
	/// merging equal steps and dropping near points.
	/// </summary>
	public void Smooth(Vector lines)
	{
		// Steps by 2, so only the odd-indexed points 1, 3, 5 and so on are treated as corners.
		// Each corner takes the first cross point of its neighbours if that point lies in the
		// corner's cell, and the second otherwise.
		for (int i = 0; i + 2 < lines.Size(); i += 2)
		{
			int[] point = (int[])lines.ElementAt(i);
			int[] corner = (int[])lines.ElementAt(i + 1);
			int[] nextPoint = (int[])lines.ElementAt(i + 2);
			int[][] pt = apdat_.GetCrossPoint(point[0], point[1], nextPoint[0], nextPoint[1]);
			int[] center = map_.GetCellLocation(corner[0], corner[1]);
			int cx = center[0];
			int cy = center[1];
			center = map_.GetCellLocation(pt[0][0], pt[0][1]);
			if (cx == center[0] && cy == center[1])
			{
				corner[0] = pt[0][0];
				corner[1] = pt[0][1];
			}
			else
			{
				corner[0] = pt[1][0];
				corner[1] = pt[1][1];
			}
		}

		// Removes consecutive duplicate points. The index steps back so the same position is
		// compared again.
		for (int i = 0; i < lines.Size() - 1; i ++)
		{
			int[] point = (int[])lines.ElementAt(i);
			int[] nextPoint = (int[])lines.ElementAt(i + 1);
			if (point[0] == nextPoint[0] && point[1] == nextPoint[1])
			{
				lines.RemoveElementAt(i);
				i --;
			}
		}

		int[] point1 = null;
		int[] point2 = null;
		for (int i = 0; i < lines.Size(); i ++)
		{
			int[] point3 = (int[])lines.ElementAt(i);
			if (point1 == null)
				point1 = point3;
			else if (point2 == null)
				point2 = point3;
			else
			{
				// Removes the middle point when both steps are exactly equal. Example: (0,0),
				// (10,5), (20,10) drops (10,5), and point1 stays put so longer runs collapse to
				// their ends.
				if (point2[0] - point1[0] == point3[0] - point2[0] &&
					point2[1] - point1[1] == point3[1] - point2[1])
				{
					lines.RemoveElementAt(i - 1);
					i --;
				}
				else
				{
					point1 = point2;
				}
				point2 = point3;
			}
		}

		for (int i = 0; i < lines.Size() - 1; i ++)
		{
			point1 = (int[])lines.ElementAt(i);
			point2 = (int[])lines.ElementAt(i + 1);
			int dx = point2[0] - point1[0];
			int dy = point2[1] - point1[1];
			// Removes the later point of any pair within squared distance 2. When the last two
			// points are that close, the last one is dropped.
			if (dx * dx + dy * dy <= 2)
			{
				lines.RemoveElementAt(i + 1);
				i --;
			}
		}
	}
}

} // namespace game
