/*
 * Runs one decision step for a character and then plans gang routes for workers. Control reads the
 * clock and branches on group membership, type_ and state_. It mostly answers by queuing script
 * commands (moves, waits, state changes, bubbles) that play out on later steps, so most branches
 * stop while script_ is non-empty and each decision is taken once. GetHighPriorityChip scores
 * reachable buildings on the current deck by route cost and queue length and returns the cheapest.
 * WorkerAction queues walks to gangways, workshops or the boarding queue, and shares flag_,
 * visit_, home_ and excursion_ with Control.
 */
namespace game{

using bririlin.unity.util;
using bririlin.unity.m3d4.util3d;

using java.lang;
using java.util;

public partial class Human{

public void  Control(int index){
	
	// time is used as seconds of the day: hour = time/3600, so 25200 gives hour 7, and the sleep
	// checks below compare it against multiples of 3600 and wrap it modulo 24*3600.
	int time = apdat_.GetTime();
	
	int hour = time/3600;

	// A character in a group never runs its own logic; it leaves the group or copies the leader's
	// state, then returns.
	if (follow_ != null){
		if (follow_.type_ == 1){
			if (Check(FLAG_RETURN)){
				LeaveGroupMember();
			}
			else if (excursion_ != null && 7 <= hour){
				LeaveGroupMember();
			}
		}
		// follow_ is tested again so that a character that has just left the group falls through
		// to its own logic instead of returning.
		if (follow_ != null){
			if (follow_.type_ == 1 && state_ != follow_.state_){
				// The leader's states 4, 5 and 19 are not copied; the follower leaves the group
				// instead. For any other state, queued commands are cleared first so they cannot
				// override the copied state.
				if (follow_.state_ == 4 || follow_.state_ == 5 || follow_.state_ == 19){
					LeaveGroupMember();
				}
				else{
					ClearQueue();
					ChangeState(follow_.state_);
				}
			}
			return;
		}
	}
	
	if (state_ == 10){
		return;
	}
	
	if (type_ == 2){
		// The excursion starts only once every follower is in state 10; a single member in any
		// other state keeps ready false and the check repeats on the next call.
		if (characterIndex_ == 3 && state_ == 9 && followers_ != null && followers_.Size() > 0){
			bool ready = true;
			for (int i = 0;i < followers_.Size();i++){
				Human member = (Human)followers_.ElementAt(i);
				if (member.state_ != 10){
					ready = false;
				}
			}
			if (ready){
				MapChip mapchip = ((Building)map_.modelTable_[145].FirstElement()).mapchip_;
				ChangeState(0);
				AddCommandWait(20);
				AddCommandMove(apdat_.GetCellCenter(mapchip.xi_,mapchip.yi_),0);
				AddCommandState(1);
				AddCommandExcursionWait();
				AddCommandState(11);
				// ee and eg are local copies of the event index and gauge, advanced member by
				// member, so each member's gain is measured against the gauge as the previous
				// members will have left it.
				data.CountryData dat = apdat_.countryData_[apdat_.save_.ints[SCR_TENNIS_SINGLE]];
				int ee = dat.excursionNextEvent_,eg = dat.excursionGauge_;
				// Entries for type_ 0 members stay 0, and those members get no commands below.
				int[] weight = new int[followers_.Size()];
				for (int i = 0;i < followers_.Size();i++){
					Human member = (Human)followers_.ElementAt(i);
					if (member.type_ == 0){
						continue;
					}
					weight[i] = member.excursionParam_[2];
				}
				int choice = apdat_.RandomChoice(weight);
				for (int i = 0;i < followers_.Size();i++){
					Human member = (Human)followers_.ElementAt(i);
					if (member.type_ == 0){
						continue;
					}
					// The SCR_CHECK_IN wait separates consecutive members; index 0 gets none.
					if (i != 0){
						AddCommandWait(SCR_CHECK_IN);
					}
					bool attackFlag = false;
					if (choice == i || member.auraLevel_ > 0){
						attackFlag = true;
					}
					// Example: power 80 and sum 50 give power 40, adding 40/20 = 2 with remainder
					// 0. A remainder such as 7 adds one more point when Random(20) falls below 7.
					// An attacker's gain is then scaled by 150/100 with truncation (9 becomes 13),
					// and every gain is doubled.
					int ga = 7+main.AppData.Random(2);
					int power = member.excursionParam_[0];
					int sum = member.excursionParam_[2];
					power = power * sum / 100;
					ga += power/20;
					int goga = power % 20;
					if (main.AppData.Random(20) < goga){
						ga++;
					}
					if (attackFlag){
						ga = ga * 150 / 100;
					}
					
					ga *= 2;
					
					// ee of -1 means the event table is used up, and the gauge copy stops
					// changing.
					if (ee != -1){
						if (ee+1 < dat.excursionEventTable_.Length){
							data.ExcursionEventData nxt = apdat_.excursionEventData_[dat.excursionEventTable_[ee+1]];
							// The gain is capped to stay one below the next event's threshold, so
							// one member can pass at most one event. Example: occur_ 50, gauge max
							// 200 and eg 90 give opp = 100-90-1 = 9.
							int opp = nxt.occur_*dat.excursionGaugeMax_/100-eg-1;
							ga = main.AppData.ClampMax(ga,opp);
						}
						eg += ga;
						// When the current event's threshold is reached the index moves on, and it
						// becomes -1 after the last entry.
						if (apdat_.excursionEventData_[dat.excursionEventTable_[ee]].occur_*dat.excursionGaugeMax_/100 <= eg){
							ee++;
							if (ee >= dat.excursionEventTable_.Length){
								ee = -1;
							}
						}
					}
					
					AddCommandExcursion(apdat_.save_.ints[SCR_TENNIS_SINGLE],ga,i,attackFlag);
				}
				// A closing command with member index -1 and zero gain follows the per-member
				// commands.
				AddCommandExcursion(apdat_.save_.ints[SCR_TENNIS_SINGLE],0,-1,false);
				AddCommandWait(SCR_DANCE_SINGLE);
			}
		}
		return;
	}
	
	// Flag bit 8 is set once time reaches 25200 (hour 7) and is never cleared here.
	if (!BitUtil.Check(flag_,8)){
		int offset = 0;
		int wold = 25200 + offset;
		if (wold <= time){
			flag_ |= 8;
		}
	}
	// A returning character idle away from home heads home, unless it is visiting a building of
	// model id 57.
	if (Check(FLAG_RETURN) && state_ == 0 && visit_ != home_){
		
		if (visit_ == null || visit_.model_.id_ != 57){
			ClearQueue();
			ClearScript();
			ClearTarget();
			ReturnHome();
		}
	}
	// After hour 7, an idle excursion member away from its excursion building drops its plans.
	// With flag 260 it also forgets the excursion.
	if (excursion_ != null && 7 <= hour && state_ == 0 && visit_ != excursion_){
		if (Check(260)){
			excursion_ = null;
		}
		ClearQueue();
		ClearScript();
		ClearTarget();
	}
	if (state_ == 0 || state_ == 7){
		// MoveTarget runs only when no script is queued and a target is set; a true result ends
		// this step.
		if (script_.Size() == 0 && targetType_ != -1){
			if (MoveTarget()){
				return;
			}
		}
	}
	if (state_ == 3){
		if (visit_ == null){
			ReturnQueue(false);
			return;
		}
		visitTime_++;
		visitTotalTime_++;
	}
	// Everything below makes new plans, so any queued command defers it until the queue runs
	// empty.
	if (script_.Size() > 0){
		return;
	}
	if (type_ == 1){
		if (state_ == 12){
			if (frame_ >= SCR_POKER){
				Building gwLast = apdat_.maps_[1].GetGangway(137,1);
				ChangeState(0);
				
				// Without a home or the gangway, the character embarks directly; otherwise it
				// walks to the gangway and then steps off by (-SCR_CHECK_IN, -11) pixels.
				if (home_ == null || gwLast == null){
					AddCommandEmbark();
				}
				else{
					visit_ = gwLast;
					SetTarget(map_,visit_.mapchip_.deck_,visit_.mapchip_.xi_,visit_.mapchip_.yi_,0);	
					if (main.AppData.Random(2) == 0){
						AddCommandFukidashi(0,20,20);
					}
					AddCommandClearQueue();
					AddCommandMove((int)x_-SCR_CHECK_IN,(int)y_-11,0);
				}
			}
		}
		else if (state_ == 0 || state_ == 7){
			// If Action finds nothing to do, the character goes home.
			bool act = Action();
			if (!act){
				ReturnHome();
			}
		}
		else if (state_ == 4){ //on the bed
			if (visit_ != null && visit_ != home_){
				visit_ = home_;
			}
			if (home_ == null){
				ChangeState(19);
				return;
			}
			visitTime_++;
			visitTotalTime_++;
			int uTi = home_.model_.useTime_;
			// The stay is judged first when visitTime_ reaches the bed's useTime_, then every
			// SCR_DECK_CHANGE ticks after that.
			if (visitTime_ == uTi || (visitTime_ > uTi && visitTime_ % SCR_DECK_CHANGE == 0)){
				bool sleep = false;
				if (Check(FLAG_NEED_SLEEP)){
					
					// A bedtime after noon opens a window that wraps past midnight. Bedtime 79200
					// (22:00) allows sleep at 23:00 and 03:00 but not at 09:00; an earlier bedtime
					// allows sleep only until 10:00.
					if (bedtime_ > 12*3600){
						if (bedtime_ <= time || time < 8*3600){
							sleep = true;
						}
					}
					else{
						if (bedtime_ <= time && time < 10*3600){
							sleep = true;
						}
					}
					// Returning, or an excursion after hour 7, cancels the need to sleep for good,
					// not just for this check.
					if (Check(FLAG_RETURN) || (excursion_ != null && 7 <= hour)){
						flag_ = BitUtil.Off(flag_,FLAG_NEED_SLEEP);
						sleep = false;
					}
				}
				if (sleep){
					int[] locateBed = apdat_.GetIsometric(home_.mapchip_.xi_,home_.mapchip_.yi_);
					int[] nodes = home_.model_.nodes_[1];
					// Nonzero data_[0] first moves the sleeper to an offset taken from the bed's
					// node 1.
					if (home_.model_.data_[0] != 0){
						ChangeState(0);
						AddCommandMoveStep(locateBed[0]+nodes[2],locateBed[1]+nodes[3],0,true);
					}
					AddCommandState(4); //*** to owner
					AddCommandSetVisitNode(2);
					AddCommandWait(10);
					AddCommandSetVisitNode(1);
					AddCommandState(5); //*** from owner
					// Wake time is 2 hours after now plus a random extra, wrapped into one day:
					// time 82800 gives 90000 + r, which becomes 3600 + r.
					wakeupTime_ = (time + 7200+main.AppData.Random(3600))%(24*3600);
				}
				else{
					Action();
				}
			}
		}
		else if (state_ == 19){
			// With flag 128 and ticket type 3, visitTime_ is advanced here and the character
			// leaves once every SCR_AURA ticks.
			if (Check(128)){
				int ticketType = apdat_.save_.ints[SCR_POKER];
				if (ticketType == 3){
					if ((visitTime_ += 1) % SCR_AURA == 10){
						ReturnExit();
					}
				}
			}
			else if (map_.type_ == 1){
				ReturnExit();
			}
			else{
				
				visitTime_++;
				if (visitTime_ % SCR_AURA == 10){
					Building room = GetRoom();
					// A room is taken only when it is finished and shows no bubble; the character
					// is added to its humans_ and the building list is refreshed.
					if (room != null && room.IsConstructing() == false && room.fukidashiNo_ == -1){
						if (fukidashiNo_ == SCR_DRINK){
							fukidashiNo_ = -1;
						}
						home_ = room;
						room.humans_.AddElement(this);
						room.reserve_ = false;
						room.checkInFrame_ = 0;
						ReturnHome();
						room.map_.UpdateBuildingList(room);
					}
				}
				// Every 120 ticks, at offset 20, a homeless character shows the SCR_DRINK bubble,
				// which is cleared again once a room is found.
				if (visitTime_ % 120 == 20 && home_ == null){
					SetFukidashi(SCR_DRINK,SCR_DANCE_SINGLE);
				}
				if (home_ == null && visitTime_ % SCR_AURA == 10 && script_.Size() == 0){
					MapChip curr = map_.GetMapChip(deck_,(int)x_,(int)y_);
					// Unless it already stands on a model-type-1 chip, indoors or on the last
					// deck, the character wanders to a random chip on its deck. Outdoor chips
					// count only on the last deck.
					if (curr == null || ((!curr.CheckIndoor() && deck_ != map_.deck_.Length-1) || curr.GetModelType() != 1)){
					Deck d = map_.deck_[deck_];
					
					Vector list = new Vector();
					Vector listScript = new Vector();
					Vector listEvent = new Vector();
					Vector listSand = new Vector();
				
					int total = 0;
					for (int yi = 0;yi < d.mapchips_.Length;yi++){
						for (int xi = 0;xi < d.mapchips_[yi].Length;xi++){
							total++;
							MapChip mc = d.mapchips_[yi][xi];
							if (mc == null || ((!mc.CheckIndoor() && deck_ != map_.deck_.Length-1) || mc.IsEmptyChip())){
								continue;
							}
							if (mc.GetModelId() == SCR_SCRIPT_BIND){
								listScript.AddElement(mc);
							}
							else if (mc.GetModelType() == 1){
								list.AddElement(mc);
							}
							else if (mc.Check(65536)){
								listEvent.AddElement(mc);
							}
							else{
								listSand.AddElement(mc);
							}
							
						}
					}
					// The fallback order is model-type-1 chips, then SCR_SCRIPT_BIND chips, then
					// chips with flag 65536, then any other non-empty chip.
					if (list.Size() == 0){
						list = listScript;
					}
					if (list.Size() == 0){
						list = listEvent;
					}
					if (list.Size() == 0){
						list = listSand;
					}
					if (list.Size() > 0){
						MapChip chip = (MapChip)list.ElementAt(main.AppData.Random(list.Size()));
						AddCommandState(0);
						AddCommandMoveRoute(chip.GetCenter(),0,0);
					}
				}
				}
				// Every 200 ticks a homeless character steps to a neighbour ranked no worse than
				// its current chip (0 model type 1, 1 SCR_SCRIPT_BIND, 2 flag 65536, 3 other), so
				// it never drifts to a less preferred chip. A null current chip ends the whole
				// Control call.
				if (home_ == null && visitTime_ >= 200 && (visitTime_ % 200) == 0 && script_.Size() == 0){
					Vector locate = new Vector();
					MapChip curr = map_.GetMapChip(deck_,(int)x_,(int)y_);
					int pri0 = 0;
					if (curr == null){
						return;
					}
					if (curr.GetModelId() == SCR_SCRIPT_BIND){
						pri0 = 1;
					}
					else if (curr.GetModelType() == 1){
						pri0 = 0;
					}
					else if (curr.Check(65536) == true){
						pri0 = 2;
					}
					else{
						pri0 = 3;
					}
					for (int di = 0;di < main.AppData.DIRECT1.Length;di++){
						int xi = curr.xi_+main.AppData.DIRECT1[di][0];
						int yi = curr.yi_+main.AppData.DIRECT1[di][1];
						// Neighbours outside the deck's data range are skipped before indexing
						// mapchips_.
						if (map_.CheckDataRange(deck_,xi,yi) == false){
							continue;
						}
						MapChip mc = map_.deck_[deck_].mapchips_[yi][xi];
						if (mc == null){
							continue;
						}
						int pri1 = 0;
						if (mc.GetModelId() == SCR_SCRIPT_BIND){
							pri1 = 1;
						}
						else if (mc.GetModelType() == 1){
							pri1 = 0;
						}
						else if (mc.Check(65536) == true){
							pri1 = 2;
						}
						else{
							pri1 = 3;
						}
						if (pri0 >= pri1){
							locate.AddElement(mc);
						}
					}
					if (locate.Size() > 0){
						MapChip chip = (MapChip)locate.ElementAt(main.AppData.Random(locate.Size()));
						AddCommandState(0);
						AddCommandMoveRoute(chip.GetCenter(),0,0);
					}
				}
			}
		}
		else if (state_ == 5){ //before going out
			if (visit_ != null && visit_ != home_){
				visit_ = home_;
			}
			if (home_ == null){
				ChangeState(19);
				return;
			}
			visitTime_++;
			bool wakeup = false;
			// With no wrap (bedtime before wake time) waking needs only time >= wakeupTime_.
			// Otherwise time must lie between them: bedtime 79200 and wake 3600 wake at 3700 but
			// not at 80000.
			if (bedtime_ < wakeupTime_){
				if (wakeupTime_ <= time){
					wakeup = true;
				}
			}
			else{
				if (bedtime_ > time && wakeupTime_ <= time){
					wakeup = true;
				}
			}
			if (excursion_ != null && 7 <= hour){
				wakeup = true;
			}
			if (wakeup){
				int[] locate = apdat_.GetIsometric(home_.mapchip_.xi_,home_.mapchip_.yi_);
				int[] nodes = home_.model_.nodes_[0];
				
				AddCommandState(4); //*** to owner
				
				AddCommandSetVisitNode(2);
				AddCommandWait(20);
				
				// The reverse of the bedtime step: node 0 of the bed gives the exit offset when
				// data_[0] is nonzero.
				if (home_.model_.data_[0] != 0){
					AddCommandState(0);
					AddCommandMoveStep(locate[0]+nodes[2],locate[1]+nodes[3],0,false);
				}
				
				AddCommandSetVisitNode(0);
				AddCommandState(4); //*** to owner
				
				flag_ = BitUtil.Off(flag_,FLAG_NEED_SLEEP);
			}
		}
		else if (state_ == 3){
			if (visit_ == null){
				ReturnQueue(false);
				return;
			}
			if (type_ == 1){
				VisitAction();
			}
		}
		else if (state_ == 13){
			
			Map port = apdat_.maps_[0];
			int[] gg = port.gangWayLink_[1];
			int gy = apdat_.GetIsometricY(gg[1],gg[2])-port.GetDeckHeight(gg[0])+port.GetOffset()[1];
			int yes = (int)y_-map_.GetDeckHeight(deck_)+map_.GetOffset()[1];
			// Characters within 110 pixels of the port gangway's screen height are sent into the
			// gangway queue; the others wait for later steps.
			if (yes < gy+110){
				int[] locate = map_.GetCellLocation((int)x_,(int)y_);
				int offset1 = locate[1]-map_.portRect_[1];
				
				// Rows further from portRect_ wait longer: offset1 5 gives 30 + (5/4)*20 = 50 plus
				// Random(1).
				int time0 = offset1*6+main.AppData.Random(1);
				time0 += (offset1/4)*20;
				AddCommandWait(time0,false);
				// Values 0, 1 and 2 each pick a bubble; the other three values show none.
				int yoeh = main.AppData.Random(6);
				if (yoeh == 0){
				SetFukidashi(17,20,time0-10+main.AppData.Random(40));
				}
				if (yoeh == 1){
				SetFukidashi(18,20,time0-10+main.AppData.Random(40));
				}
				if (yoeh == 2){
				SetFukidashi(9,20,time0-10+main.AppData.Random(40));
				}
				
				Building ngw = map_.GetGangway(137,1);
				if (ngw != null){
					MapChip gw = ngw.mapchip_;
					int offset = SCR_CHECK_IN;
					// The sideways step is SCR_CHECK_IN, doubled on odd rows, then reduced by
					// SCR_CHECK_IN up to two times while the target chip's xi_ is 5 or more.
					offset += (offset1%2)*SCR_CHECK_IN;
					MapChip nox = map_.GetMapChip(deck_,(int)x_+offset,(int)y_+offset/2);
					if (nox.xi_ >= 5){
						offset -= SCR_CHECK_IN;
						nox = map_.GetMapChip(deck_,(int)x_+offset,(int)y_+offset/2);
						if (nox.xi_ >= 5){
							offset -= SCR_CHECK_IN;
						}
					}
					AddCommandState(0);
					AddCommandMove((int)x_+offset,(int)y_+offset/2,0);
					AddCommandSetQueue(5,gw.xi_+1,gw.yi_-1,0,-1);
				}
			}
		}
		else if (state_ == 17){ //hop on heli
			
			Human heli = null;
			{for (int i = 0;i < map_.humans_[2].Size();i++){
				Human human = (Human)map_.humans_[2].ElementAt(i);
				if (human.inviteInvest_ == this.inviteInvest_){
					heli = human;
				}
			}}
			// Boarding waits until the helicopter's own script is empty. Then both scripts are
			// filled: the passenger climbs in, and the helicopter waits, ascends a deck, moves
			// (-330, +165) pixels and removes itself.
			if (heli != null && heli.script_.Size() == 0){
				vehicle_ = heli;
				heli.followers_ = new Vector();
				heli.followers_.AddElement(this);
				dir_ = 1;
				AddCommandWait(10);
				AddCommandInviteFinish();
				AddCommandFlagOn(FLAG_FLY);
				AddCommandState(16);
				AddCommandClimbUp(deck_+1);
				AddCommandClearQueue();
				AddCommandFlagOn(FLAG_CLIMB_HELI);
				AddCommandWait(5);
				AddCommandHeadDir(1);
				AddCommandWait(SCR_DANCE_SINGLE);
				AddCommandFukidashi(SCR_ACTION,20);
				AddCommandWait(2000);
				
				heli.AddCommandWait(SCR_AURA,false);
				heli.AddCommandAscendDescent(heli.deck_+1);
				heli.AddCommandWait(5,false);
				heli.AddCommandState(0);
				heli.AddCommandWait(5,false);
				heli.AddCommandState(0);
				heli.AddCommandMove((int)heli.x_-33*10,(int)heli.y_+33*5,0);
				heli.AddCommandRemove();
			}
		}
	}
	else if (type_ == 0){ //normal passenger
		if (state_ == 6){
			return;
		}
		if (state_ == 12){
			// Once frame_ reaches SCR_REGI the passenger switches to state 6, which returns at
			// once on later steps.
			if (frame_ >= SCR_REGI){
				ChangeState(6);
				
			}
		}
		else if (state_ == 0 || state_ == 7){
			Action();
		}
		else if (state_ == 2){
			int model = workshop_.model_.id_;
			if (model == 143 && apdat_.save_.ints[SCR_POKER] == 3){
				int cnt = 0;
				bool isStandby = true;
				for (int i = 0;i < map_.humans_[1].Size();i++){
					Human human = (Human)map_.humans_[1].ElementAt(i);
					// The group counts as standing by only when no type-1 human has this workshop
					// as excursion_ and every visitor is in state 3; at least one such visitor is
					// required.
					if (human.excursion_ == workshop_){
						isStandby = false;
					}
					else if (human.visit_ == workshop_){
						if (human.state_ == 3){
							cnt++;
						}
						else{
							isStandby = false;
						}
					}
				}
				if (isStandby && cnt > 0){
					AddCommandFukidashi(19,20);
					AddCommandWait(SCR_ESTIMATION);
					AddCommandExcursionStart();
					// Event 223 runs only the first time, named after the current country.
					if (!apdat_.CheckAlreadyEvent(223)){
						apdat_.ExecEvent(223,apdat_.countryData_[apdat_.save_.ints[SCR_TENNIS_SINGLE]].name_,null);
					}
				}
				else{
					// Not ready yet: retry after 10 to 39 ticks, assuming Random(n) returns 0 to
					// n-1.
					AddCommandWait(10+main.AppData.Random(30));
				}
			}
		}
		else if (state_ == 8){
			int[] cellNum = map_.GetCellLocation((int)x_,(int)y_);
			MapChip mapchip = map_.deck_[deck_].mapchips_[cellNum[1]][cellNum[0]];
			MapChip start = ((Building)map_.modelTable_[147].FirstElement()).mapchip_;
			// At the queue head, the first helicopter in state 9 takes this character and its
			// followers, who set out after staggered waits of 15+i ticks.
			if (mapchip == start){
				Human heli = null;
				for (int i = 0;i < map_.humans_[2].Size();i++){
					Human hm = (Human)map_.humans_[2].ElementAt(i);
					if (hm.state_ == 9){
						heli = hm;
						break;
					}
				}
				if (heli != null){
					heli.followers_ = new Vector();
					heli.followers_.AddElement(this);
					vehicle_ = heli;
					
					AddCommandMove((int)x_+8,(int)y_-4,0);
					AddCommandRotate(3);
					AddCommandWait(1);
					AddCommandRotate(2);
					AddCommandWait(10);
					for (int i = 0;i < followers_.Size();i++){
						Human fllw = (Human)followers_.ElementAt(i);
						fllw.flag_ = BitUtil.Off(fllw.flag_,64);
						fllw.vehicle_ = heli;
						heli.followers_.AddElement(fllw);
						fllw.AddCommandWait(15+i);
						fllw.AddCommandState(0);
						fllw.AddCommandMove((int)heli.x_-4,(int)heli.y_-2,0);
						fllw.AddCommandState(10);
					}
					Human last = (Human)heli.followers_.LastElement();
					int tx = (int)(heli.x_-4-last.x_);
					int ty = (int)(heli.y_-2-last.y_);
					// The leader waits for the last boarder's walk: an offset of (-30, 40) is 50
					// pixels, so at speed 2 it waits 26 ticks plus one per follower.
					int moveTime = (int)(FastMath.Sqrt(tx*tx+ty*ty)/last.GetMoveSpeed())+1;
					AddCommandWait(moveTime+followers_.Size());
					AddCommandState(0);
					AddCommandMove((int)x_,(int)y_,0);
					AddCommandMove((int)heli.x_-4,(int)heli.y_-2,0);
					AddCommandState(10);
					AddCommandClearQueue();
				}
			}
			else{
				MapChip buf = mapchip;
				// Moving one row at a time toward the start chip while the next cell's queue is
				// empty finds how far this group can advance; a null cell or an occupied one stops
				// the walk.
				while (buf != start){
					if (apdat_.GetQueueNum(map_,deck_,(int)buf.xi_,buf.yi_+1,0) == 0){
						MapChip next = map_.deck_[deck_].mapchips_[buf.yi_+1][(int)buf.xi_];
						if (next == null){
							break;
						}
						buf = next;
					}
					else{
						break;
					}
				}
				if (buf != mapchip){
					int diff = buf.yi_-mapchip.yi_;
					queueModelId_ = buf.GetModelId();
					queueXi_ = buf.xi_;
					queueYi_ = buf.yi_;
					ChangeState(0);
					// Each advanced row is (-SCR_CHECK_IN, +11) pixels; followers get the same
					// offset so the group stays together.
					AddCommandMove((int)x_-diff*SCR_CHECK_IN,(int)y_+diff*11,0);
					AddCommandRotate(1);
					AddCommandState(8);
					
					for (int i = 0;i < followers_.Size();i++){
						Human f = (Human)followers_.ElementAt(i);
						f.AddCommandMove((int)f.x_-diff*SCR_CHECK_IN,(int)f.y_+diff*11,0);
						f.AddCommandRotate(1);
					}
				}
			}
		}
	}
}


public MapChip GetHighPriority(Building[] buildings,Map.RouteNode[][] nodeMap){
	// Element 1 of the returned array is the chosen chip; range defaults to false.
	return ((MapChip)GetHighPriorityChip(buildings,nodeMap,false)[1]);
}

public MapChip GetHighPriority(Building[] buildings,Map.RouteNode[][] nodeMap,bool range){
	return ((MapChip)GetHighPriorityChip(buildings,nodeMap,range)[1]);
}

public object[] GetHighPriorityChip(Building[] buildings,Map.RouteNode[][] nodeMap){
	return GetHighPriorityChip(buildings,nodeMap,false);
}

/// <summary>
/// Entries on other decks are set to null in the caller's array itself. The score is route cost/10
/// plus 4 per queued person, or, with range, half the cost plus a random term plus 2 per person:
/// cost 30 and queue 2 give 38 without range.
/// </summary>
public object[] GetHighPriorityChip(Building[] buildings,Map.RouteNode[][] nodeMap,bool range){
	for (int i = 0;i < buildings.Length;i++){
		if (buildings[i] != null && buildings[i].mapchip_.deck_ != deck_){
			buildings[i] = null;
		}
	}
	MapChip[] linkedBuilding = apdat_.AdjustLinkedBuildings(map_,buildings,nodeMap,false);
	int[] priorotyTable = new int[linkedBuilding.Length];
	int[] costList = new int[linkedBuilding.Length];
	int[] queueTable = new int[linkedBuilding.Length];
	for (int i = 0;i < priorotyTable.Length;i++){
		Map.RouteNode rn = apdat_.GetNearNeighborNode(map_,nodeMap,linkedBuilding[i].deck_,linkedBuilding[i].xi_,linkedBuilding[i].yi_,0);
		costList[i] = rn.cost_/10;
		queueTable[i] = GetQueueNum(linkedBuilding[i].xi_,linkedBuilding[i].yi_,type_);
		int ct = costList[i];
		if (range){
			priorotyTable[i] = ct/2 + main.AppData.Random(4)+queueTable[i]*2;
		}
		else{
			priorotyTable[i] = ct+queueTable[i]*4;
		}
	}
	MapChip highPriorityChip = null;
	int highPriority = int.MaxValue;
	int buildingNum = int.MaxValue;
	int queueNum = int.MaxValue;
	for (int i = 0;i < priorotyTable.Length;i++){
		// Only a strictly higher score is skipped, so on a tie the later candidate wins. With no
		// candidates the chip stays null and the score int.MaxValue.
		if (highPriority < priorotyTable[i]){
			continue;
		}
		highPriorityChip = linkedBuilding[i];
		highPriority = priorotyTable[i];
		buildingNum = costList[i];
		queueNum = queueTable[i];
	}
	// The array holds score, chip, route cost and queue length, in that order; the numbers are
	// wrapped as JInteger.
	return new object[]{
		new JInteger(highPriority),
		highPriorityChip,
		new JInteger(buildingNum),
		new JInteger(queueNum)
	};
}

public bool WorkerAction(){
	if (workType_ == 0){
		if (map_.type_ == 0){
			// With save value 4 the worker walks out through cells (13,row), (13,1) and (12,1)
			// with FLAG_CLIP on and is then removed.
			if (apdat_.save_.ints[SCR_POKER] == 4){
				int[] locate = map_.GetCellLocation((int)x_,(int)y_);
				int[] screen = apdat_.GetIsometric(13,locate[1]);
				AddCommandMove(screen[0]+SCR_CHECK_IN,screen[1]+11,0);
				screen = apdat_.GetIsometric(13,1);
				AddCommandMove(screen[0]+SCR_CHECK_IN,screen[1]+11,0);
				screen = apdat_.GetIsometric(12,1);
				AddCommandFlagOn(FLAG_CLIP);
				AddCommandMove(screen[0],screen[1],0);
				AddCommandRemove();
			}
			else{
			int[] ng = map_.gangWayLink_[1];
			MapChip mc = map_.GetMapChip(deck_,x_,y_);
			// The stop point is the cell left of gangway link 1. With save value 3 the worker
			// heads for gangway 123; otherwise it faces direction 1 and enters state 7, showing
			// bubble 0 only on entry.
			if (mc != null && mc.xi_ == ng[1]-1 && mc.yi_ == ng[2]){
				if (apdat_.save_.ints[SCR_POKER] == 3){
					Building gw = map_.GetGangway(123,1);
					if (gw != null){
						visit_ = gw;
						SetTarget(map_,gw.mapchip_.deck_,gw.mapchip_.xi_,gw.mapchip_.yi_,0);
					}
				}
				else{
					dir_ = 1;
					if (state_ != 7){
						ChangeState(7);
						SetFukidashi(0,20);
					}
				}
				
			}
			else{
				AddCommandMoveRoute(map_.deck_[deck_].mapchips_[ng[2]][ng[1]-1].GetCenter(),0,0);
			}
			}
		}
		else if (map_.type_ == 1){
			MapChip g = map_.GetGangwayChip(137,1);
			AddCommandMoveRoute(apdat_.GetCellCenter(g.xi_+1,g.yi_),0,0);
			AddCommandRotate(0);
			AddCommandState(6);
		}
	}
	else if (workType_ == 1){
		if (map_.type_ == 0){
			
			
			if (workshop_ == null){
				// A worker without a workshop sets flag bit 4 and is removed.
				flag_ |= 4;
				AddCommandRemove();
			}
			else{
				MapChip mc = workshop_.mapchip_;
				SetTarget(map_,mc.deck_,mc.xi_,mc.yi_,0);
			}
			
		}
		else if (map_.type_ == 1){
			MapChip gwTail = ((Building)map_.modelTable_[147].FirstElement()).mapchip_;
			// Starting at the first chip of model 147 and moving to yi_-1, the walk stops at the
			// first chip with someone queued, or before a null chip, to find the tail of the line.
			while (true){
				if (apdat_.GetQueueNum(map_,gwTail.deck_,gwTail.xi_,gwTail.yi_,0) != 0){
					break;
				}
				MapChip chip = map_.deck_[gwTail.deck_].mapchips_[gwTail.yi_-1][gwTail.xi_];
				if (chip == null){
					break;
				}
				gwTail = chip;
			}
			int[] cellNum = map_.GetCellLocation((int)x_,(int)y_);
			AddCommandMove(apdat_.GetCellCenter(cellNum[0]+2,cellNum[1]),0);
			AddCommandMove(apdat_.GetCellCenter(cellNum[0]+2,gwTail.yi_),0);
			AddCommandSetQueue(6,gwTail.xi_,gwTail.yi_,0,0);
			// These fields repeat the values given to AddCommandSetQueue, and the direction is
			// fixed at 3.
			queueType_ = 6;
			queueXi_ = gwTail.xi_;
			queueYi_ = gwTail.yi_;
			queueModelId_ = gwTail.GetModelId();
			queueDirection_ = 3;
			queueIndex_ = -1;
			queueBaseNode_ = -1;
			queueThisNode_ = -1;
			apdat_.CallBus();
			
		}
	}
	return true;
}


}
}
