/*
 * Runs this human's command script. script_ holds int arrays, and the first slot of each picks the
 * command. Script() keeps running the head command until one needs more time. A finished command
 * removes itself and uses continue, so the next command runs in the same call. An unfinished
 * command keeps its counters in its own slots and breaks out, and it runs again on the next call.
 * The commands cover walking and turning, waiting in building queues and node queues, timed visits
 * that charge money and award satisfaction, group departures, deck and map changes, and game
 * events. Many commands also queue more work for this human or its followers through the
 * AddCommand helpers.
 */
using UnityEngine;
using main;
using data;
using bririlin.unity.util;
using bririlin.unity.math;
using bririlin.unity.ui;
using form;
using java.util;
using java.lang;
using System;

namespace game {
	public partial class Human {
		/// <summary>
		/// Returns false only when a 6 command is at the head, or an 8 command still has frames
		/// left. Every other way out returns true, including an empty queue, a command that is
		/// still in progress, and the early returns of commands 12 and 32.
		/// </summary>
		public bool Script() {
			// The chip grid is read once, for the deck this human is on when the call starts.
			// Commands 30, 67, 69 and 70 change deck_ later in the same call, but this grid is not
			// read again.
			MapChip[][] maps = map_.GetDeckMapChips (deck_);
			while (script_.Size () > 0) {
				// This is 1 only while a command is running. The finally block puts it back to -1
				// on every way out of a pass, including continue and return.
				insertScriptIndex_ = 1;
				
				try {
					int[] scr = GetFirstScript ();
					// Index 0 is the command code and the other slots are its arguments. Commands
					// that run over several calls keep their tick counters in these same slots.
					switch (scr [0]) {
					case 2:
						// Starts the move and finishes at once. Following commands run in the same
						// call while the move goes on.
						MoveStart (scr [1], scr [2], scr [3], false, scr [4]);
						script_.RemoveElementAt (0);
						continue;
					case 0:
						// Move returns true on arrival. Until then the command stays at the head
						// and this call stops.
						if (Move (scr [1], scr [2], scr [3])) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					case 1:
						// A value of 1 means clockwise. A value of -1 lets the current facing
						// decide: 1 or 3 picks clockwise, 0 or 2 picks counter-clockwise. Any
						// other value means counter-clockwise.
						bool clockwise = scr [4] == 1;
						if (scr [4] == -1) {
							clockwise = dir_ == 3 || dir_ == 1;
						}
						AddMoveCommand ((int)x_, (int)y_, scr [1], scr [2], scr [3], clockwise);
						script_.RemoveElementAt (0);
						continue;
					case 5:
						// When scr[2] is 1 the state goes through ChangeState. Any other value
						// only writes state_ and skips whatever ChangeState would do.
						if (scr [2] == 1) {
							ChangeState (scr [1]);
						} else {
							state_ = scr [1];
						}
						// The size check means RemoveElementAt(0) is never called on an empty
						// queue.
						if (script_.Size () > 0) {
							script_.RemoveElementAt (0);
						}
						continue;
					case 6:
						// Nothing is removed, so every later call also stops here and returns
						// false until something else clears the queue.
						return false;
					case 7:
						// Waits for a number of calls. For example, with scr[1]=3 the first two
						// calls leave 2 and 1 and stop. The third call reaches 0, removes the
						// command and goes on to the next one in the same call. When scr[2] is 1,
						// frame_ is set to 0 on each tick of the wait.
						if (scr [2] == 1) {
							frame_ = 0;
						}
						scr [1]--;
						if (scr [1] <= 0) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					case 4:
						// Turns to face scr[1]. If that is opposite the current facing (a
						// difference of 2), the human first turns to a side direction and waits
						// one tick. For example, going from 0 to 2: the first call sets dir_ to 1
						// and scr[2] to 1. The second call counts scr[2] down to 0. The third call
						// sees a difference of 1, sets dir_ to 2 and finishes.
						if (scr [2] > 0) {
							scr [2]--;
						} else if (JMath.Abs (dir_ - scr [1]) == 2) {
							if (dir_ == 0 || dir_ == 2) {
								dir_ = 1;
							} else {
								dir_ = 2;
							}
							scr [2] = 1;
						} else {
							dir_ = scr [1];
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					case 55:
						var character = GetCharacter ();
						// scr[1] cycles through 0 to 199. The work below runs only when the
						// counter leaves 5 after division by 20 (5, 25, …, 185), or on every call
						// once home_ is set.
						scr [1] = (scr [1] + 1) % 200;
						if (scr [1] % 20 == 5 || home_ != null) {
							Human worker = map_.GetWorker (0);
							if (worker != null) {
								// The human faces direction 2 while worker 0 is in state 12 or 6,
								// and direction 3 otherwise, including when there is no worker.
								if (worker.state_ == 12 ||
								    worker.state_ == 6) {
									dir_ = 2;
									// Event 175 runs only once, and only for customer type 1. Save
									// slot 8 is set to this character first, so the event can read
									// it.
									if (!apdat_.CheckAlreadyEvent (175) &&
									    customerType_ == 1) {
										apdat_.save_.ints [8] = characterIndex_;
										apdat_.ExecEvent (175, 
										                 apdat_.save_.strs [0] + "\t" + GetCharacter ().name_);
									}
								} else {
									dir_ = 3;
								}
							} else {
								dir_ = 3;
							}
							
							// The check-in steps below run only while worker 0 is in state 6.
							if (worker != null && 
							    worker.state_ == 6) {
								// Runs once per command, because scr[2] is set to 1 below. A
								// flagged character first counts the type-0 buildings on map 0
								// that are finished. If none are finished, event 214 runs and the
								// human leaves.
								if (character.Check (FLAG_TRUNK) && scr [2] == 0) {
									apdat_.save_.ints [8] = characterIndex_;
									Building[] factory = apdat_.maps_ [0].GetTypeMapChips (0);
									int factoryNum = 0;
									for (int i = 0; i < factory.Length; i++) {
										if (!factory [i].IsConstructing ()) {
											factoryNum ++;
										}
									}
									if (factoryNum == 0) {
										apdat_.ExecEvent (214, apdat_.characters_ [characterIndex_].name_);
										ReturnExit ();
										break;
									}
									// After the room-guide mode starts, the break leaves this
									// call. The room is assigned on a later call, through GetRoom
									// below.
									apdat_.ExecEvent (192);
									apdat_.frmGame_.GuideRoomMode (this);
									scr [2] = 1;
									break;
								}
								
								if (home_ == null) {
									Building room = GetRoom ();
									if (room == null) {
										// This branch only runs on ticks where the counter leaves
										// 5 after division by 20. So the speech bubble appears
										// only at scr[1]=45, and event 144 can only start at 105,
										// 125, … 185. Event 144 runs once in total.
										if (scr [1] / 20 == 2) {
											worker.SetFukidashi (15, 20);
										}
										if (scr [1] >= 100 && !apdat_.CheckAlreadyEvent (144)) {
											apdat_.ExecEvent (144);
										}
									} else if (!room.IsConstructing ()) {
										home_ = room;
									}
								}
								if (home_ != null) {
									character = GetCharacter ();
									// The stay counter is capped at 9999.
									character.lodgingCount_ = AppData.ClampMax (character.lodgingCount_ + 1, 9999);
									apdat_.save_.ints [SCR_IDLE] ++;
									apdat_.AddReport (0, 7, 1);
									// Clears this human's invite marker. It is cleared from home_
									// when home_ carries the marker, and otherwise from every
									// building on the map that carries it. Each changed building
									// gets UpdateBuildingList.
									if (inviteInvest_ != -1) {
										if (home_ != null && home_.inviteInvestId_ == inviteInvest_) {
											home_.inviteInvestId_ = -1;
											home_.map_.UpdateBuildingList (home_);
										} else {
											for (int i = 0; i < map_.buildings_.Size(); i++) {
												var b = (Building)map_.buildings_.ElementAt(i);
												if (b.inviteInvestId_ == inviteInvest_) {
													b.inviteInvestId_ = -1;
													b.map_.UpdateBuildingList (b);
												}
											}
										}
									}
									
									// Worker and guest both go to state 12 together.
									worker.ChangeState (12);
									ChangeState (12);
									// Everyone already linked to the room loses its home_, and
									// those in state 4 or 5 are sent home. The room list is then
									// emptied, so this human ends up as its only occupant, and the
									// reservation is lifted.
									for (int i = 0 ; i < home_.humans_.Size(); i ++) {
										Human lodging = (Human)home_.humans_.ElementAt(i);
										lodging.home_ = null;
										if (lodging.state_ == 4 || 
										    lodging.state_ == 5) {
											lodging.ReturnHome ();
										}
									}
									home_.humans_.RemoveAllElements();
									home_.humans_.AddElement (this);
									home_.reserve_ = false;
									
									if (inviteInvest_ == home_.inviteInvestId_) {
										home_.inviteInvestId_ = -1;
										home_.map_.UpdateBuildingList (home_);
									}
									apdat_.save_.ints [SCR_CLIMB_UP] ++;
									
									script_.RemoveElementAt(0);
									continue;
								}
							}
						}
						break;
					case 8:
						// Plays a frame sequence. frame_ follows the counter in scr[2], and scr[3]
						// counts the frames left. The early return false stops the whole queue
						// until the frames run out.
						overwriteSeb_ = scr[ 1 ];
						var rsc = GetResource ();
						scr [2] = frame_ = scr [2] + 1;
						scr [3]--;

						if (scr [3] <= 0) {
							script_.RemoveElementAt (0);
							continue;
						}
						return false;
					case 9:
						SetFukidashi (scr [1], scr [2], scr [3]);
						script_.RemoveElementAt (0);
						continue;
						
					case 73:
						// The bubble is shown only while that save slot is zero or below. The slot
						// is then set to SCR_AURA, so repeated 73 commands stay silent until the
						// slot drops back to zero or below.
						if (apdat_.save_.ints [SCR_CHIMPAN_STAND_BANANA] <= 0) {
							SetFukidashi (scr [1], scr [2], scr [3]);
							apdat_.save_.ints [SCR_CHIMPAN_STAND_BANANA] = SCR_AURA;
						}
						script_.RemoveElementAt (0);
						continue;
					case 11:
						// These command codes have no effect besides removing themselves.
						script_.RemoveElementAt (0);
						continue;
						
					case 10:
						script_.RemoveElementAt (0);
						continue;

					case 12:
						// Waits in a building queue. If the chip at the queue cell is gone, or now
						// holds a different model, the human leaves the queue and the call ends.
						MapChip mapchip = maps [queueYi_] [queueXi_];
						if (mapchip == null || mapchip.GetModelId () != queueModelId_) {
							ReturnQueue (false);
							return true;
						}
						
						data.ChipModel model = mapchip.GetModel ();

						// An index of -1 means the human has not joined yet. The human takes the
						// place after the last one for this cell.
						if (queueIndex_ == -1) {
							int index = GetLastQueueIndex (queueXi_, queueYi_, type_) + 1;
							queueIndex_ = index;
							
							// In a type-5 queue, a human with an invite marker or a flagged
							// character goes straight to index 0. Every waiting, non-seated human
							// on this deck and cell with index 0 or higher moves back one place.
							if (queueType_ == 5) {
								if (inviteInvest_ != -1 || GetCharacter ().Check (FLAG_TRUNK)) {
									queueIndex_ = 0;
									for (int i = 0; i < map_.humans_[ 1 ].Size(); i ++) {
										Human other = (Human)map_.humans_[ 1 ].ElementAt (i);
										if (other == this || 
										    other.queueType_ == -1 ||
											other.queueBaseNode_ != -1 || 
											other.deck_ != deck_) {
											continue;
										}
										if (other.queueXi_ == queueXi_ && 
										    other.queueYi_ == queueYi_ &&
											other.queueIndex_ >= queueIndex_) {
											other.queueIndex_ ++;
										}
									}
								}
							}
							
							if (model.id_ == SCR_INVITE_FINISH && followers_ != null && followers_.Size() > 0) {
								DissolveGroup ();
							}
							
							// At an SCR_INVITE_FINISH building, join becomes true if any human
							// queued for the same building or cell on this deck is already seated
							// at a node (queueBaseNode_ != -1).
							if (model.id_ == SCR_INVITE_FINISH) {
								Building building = maps [queueYi_] [queueXi_].GetBuilding ();
								bool join = false;
								for (int i = 0; i < map_.humans_[ 1 ].Size(); i ++) {
									var other = (Human)map_.humans_[ 1 ].ElementAt (i);
									if (other == this || 
									    other.queueType_ == -1 ||
										other.deck_ != deck_) {
										continue;
									}
									var otherBuilding = maps[ other.queueYi_ ][ other.queueXi_ ].GetBuilding();
									if ((building != null && building == otherBuilding) ||
									    (other.queueXi_ == queueXi_ && other.queueYi_ == queueYi_)) {
										if (other.queueBaseNode_ != -1) {
											join = true;
											break;
										}
									}
								}
								if (join) {
									int[] ci = map_.GetCellLocation ((int)x_, (int)y_);
									Map.RouteNode[][] route = null;
									MapChip order = null;
									int orderTime = int.MaxValue;
									// Looks for another SCR_INVITE_FINISH building on this deck
									// with an empty queue. Among these, it picks the reachable
									// chip with the lowest travel time (node cost divided by 10),
									// and skips the chip the human is already queued at. The route
									// map is built only once, when the first candidate needs it.
									for (int i = 0 ; i < map_.modelTable_ [SCR_INVITE_FINISH].Size(); i ++) {
										var other = (Building)map_.modelTable_ [SCR_INVITE_FINISH].ElementAt (i);
										MapChip otherMapChip = other.mapchip_; 
										if (otherMapChip.deck_ != deck_) {
											continue;
										}
										int queueIndex = apdat_.GetQueueNum (map_, (int)otherMapChip.deck_, 
											(int)otherMapChip.xi_, (int)otherMapChip.yi_, 1);
										if (queueIndex > 0) {
											continue;
										}
										if (route == null) {
											route = map_.GetRouteMapDFS (deck_, ci [0], ci [1], 8, null);
										}
										MapChip chip = apdat_.GetLowestMapChip (map_, route, 
											otherMapChip.deck_, otherMapChip.xi_, otherMapChip.yi_);
										if (chip == null) {
											continue;
										}
										if (chip == mapchip) {
											continue;
										}
										int time = 0;
										Map.RouteNode node = apdat_.GetNearNeighborNode (map_, route,
											chip.deck_, chip.xi_, chip.yi_, 0);
										if (node == null) {
											continue;
										}
										time = node.cost_ / 10;
										
										if (time < orderTime) {
											orderTime = time;
											order = chip;
										}
									}
									
									// When a free building is found, the human drops this queue
									// and its whole script and heads there instead.
									if (order != null) {
										ClearQueue ();
										ClearTarget ();
										ClearScript ();
										visit_ = order.GetBuilding ();
										SetTarget (map_, order.deck_, order.xi_, order.yi_, 0);
										return true;
									}
								}
							}
						}
						
						// Walks to the position for the current index. position[2] can override
						// the facing the human takes on arrival.
						int[] position = apdat_.GetOrderPosition (map_, deck_, queueXi_, queueYi_, queueDirection_, queueIndex_, this);
						bool end = Move (position [0], position [1], 0);
						if (end) {
							// By default the human faces opposite the queue direction, for example
							// direction 1 gives (1+2)%4 = 3.
							dir_ = (queueDirection_ + 2) % 4;
							if (position[ 2 ] != -1) {
								dir_ = position[ 2 ];
							}
							frame_ = 0;
							// scr[2] counts down between checks of the queue. For example, if
							// Random returns 7, scr[2] becomes 12 and the next check happens on
							// the twelfth call after that. A command with only two slots is first
							// grown by one zeroed slot and stored back, so it checks right away
							// this call and again on the next call.
							if (2 < scr.Length) {
								scr [2]--;
								if (scr [2] > 0) {
									break;
								}
								scr [2] = 5 + AppData.Random (20);
							} else {
								int[] expand = new int[ scr.Length + 1 ];
								JSystem.Arraycopy (scr, 0, expand, 0, scr.Length);
								scr = expand;
								script_.SetElementAt (scr, 0);
							}
							
							if (queueIndex_ <= 0) {
								Building building = maps [queueYi_] [queueXi_].GetBuilding ();
								Human join = null;
								// Marks every node that humans queued for the same building or
								// cell already occupy. join keeps the last such human found.
								bool[] groupNode = new bool[ model.nodeTable_[ 0 ].Length ];
								for (int i = 0; i < map_.humans_[ 1 ].Size(); i ++) {
									var other = (Human)map_.humans_[ 1 ].ElementAt (i);
									if (other == this || 
									    other.queueType_ == -1 ||
										other.deck_ != deck_ ||
										maps[ other.queueYi_ ][ other.queueXi_ ] == null) {
										continue;
									}
									var otherBuilding = maps[ other.queueYi_ ][ other.queueXi_ ].GetBuilding();
									if ((building != null && building == otherBuilding) ||
									    (other.queueXi_ == queueXi_ && other.queueYi_ == queueYi_)) {
										if (other.queueBaseNode_ != -1) {
											groupNode[ other.queueBaseNode_ ] = true;
											join = other;
										}
									}
								}
								// groupWaitNum is the number of free nodes. groupNum is the party
								// size, capped at the number of nodes. For example, 3 followers
								// and 2 nodes give 2.
								int groupWaitNum = 0;
								for (int i = 0; i < groupNode.Length; i++) {
									if (!groupNode [i]) {
										groupWaitNum ++;
									}
								}
								
								int groupNum = 1;
								if (followers_ != null) {
									groupNum = AppData.ClampMax (followers_.Size() + 1, groupNode.Length);
								}
								
								if (queueType_ == 5) {
									if (inviteInvest_ != -1 || GetCharacter ().Check (FLAG_TRUNK)) {
										if (join != null) {
											var worker = map_.GetWorker (0);
											// A human with an invite marker or a flagged character
											// at the front of a type-5 queue can displace a seated
											// plain guest, but only while worker 0 is in state 6.
											// The guest gets this human's queue fields, returns to
											// state 0 with a fresh queue command, and one node
											// counts as free.
											if (worker != null && worker.state_ == 6 &&
												join.home_ == null && join.inviteInvest_ == -1 &&
												!join.GetCharacter().Check (FLAG_TRUNK)) {
												join.queueType_ = queueType_;
												join.queueModelId_ = queueModelId_;
												join.queueXi_ = queueXi_;
												join.queueYi_ = queueYi_;
												join.queueDirection_ = queueDirection_;
												join.queueIndex_ = queueIndex_;
												join.queueBaseNode_ = queueBaseNode_;
												join.queueThisNode_ = queueThisNode_;
												join.ChangeState (0);
												join.ClearScript ();
												join.AddCommandQueue (-1);
												groupWaitNum = 1;
											}
										}
									}
								}
								
								// The human only moves on when enough nodes are free for the whole
								// party. If ArriveQueue fails, the command stays and the human
								// tries again at the next check.
								if (groupWaitNum >= groupNum) {
									if (ArriveQueue ()) {
										if (script_.Size () > 0) {
											script_.RemoveElementAt (0);
										}
										continue;
									}
								}
							} else {
								Building building = maps [queueYi_] [queueXi_].GetBuilding ();
								int queueIndex = -1;
								// Tries to step forward one place. The move is blocked if another
								// non-seated human's group covers the place just ahead. For
								// example, another human at index 2 with two followers covers 2 to
								// 4, so a human at index 4 cannot move to 3.
								queueIndex = queueIndex_ - 1;
								for (int i = 0; i < map_.humans_[ 1 ].Size(); i ++) {
									var other = (Human)map_.humans_[ 1 ].ElementAt (i);
									if (other == this || 
									    other.queueType_ == -1 ||
										other.queueBaseNode_ != -1 ||
										other.deck_ != deck_) {
										continue;
									}
									int otherGroup = 1;
									if (other.followers_ != null) {
										otherGroup += other.followers_.Size();
									}
									var otherBuilding = maps[ other.queueYi_ ][ other.queueXi_ ].GetBuilding();
									bool check = (building != null && building == otherBuilding) ||
										(other.queueXi_ == queueXi_ && other.queueYi_ == queueYi_);
 									if (check) {
										if (other.queueIndex_ <= queueIndex_ - 1 && 
										    queueIndex_ - 1 < other.queueIndex_ + otherGroup) {
											queueIndex = -1;
											break;
										}
									}
								}
								// On success, every human behind this one also moves up one place.
								if (queueIndex != -1) {
									for (int i = 0; i < map_.humans_[ 1 ].Size(); i ++) {
										var other = (Human)map_.humans_[ 1 ].ElementAt (i);
										if (other == this ||
											other.queueType_ == -1 ||
											other.queueBaseNode_ != -1 ||
											other.deck_ != deck_) {
											continue;
										}
										var otherBuilding = maps[ other.queueYi_ ][ other.queueXi_ ].GetBuilding();
										if ((building != null && building == otherBuilding) ||
										    (other.queueXi_ == queueXi_ && other.queueYi_ == queueYi_)) {
											if (other.queueIndex_ > queueIndex_) {
												other.queueIndex_ --;
											}
										}
									}
									queueIndex_ = queueIndex;
								} else {
									// Unless scr[1] is -1, it counts blocked checks (not calls),
									// and the human gives up on the queue when it reaches 0.
									if (scr[ 1 ] != -1) {
										if ((scr [1] -= 1) <= 0) {
											ReturnQueue (true);
										}
									}
								}
							}
						}
						break;
					case 13:
						// This command does not remove itself. The next pass works on whatever
						// ReturnHome or ReturnQueue leave at the head.
						if (type_ == 0) {
							ReturnHome ();
						} else if (type_ == 1) {
							if (home_ == null) {
								ReturnQueue (false);
							} else {
								ReturnHome ();
							}
						}
						continue;
					case 14:
						character = GetCharacter ();
						character.ChangeState (scr [1]);
						script_.RemoveElementAt (0);
						continue;
					case 15:
						// The event gets save string 0 and the character's name, separated by a
						// tab.
						apdat_.ExecEvent (scr [1], 
						                  apdat_.save_.strs [0] + "\t" + GetCharacter().name_);
						script_.RemoveElementAt (0);
						continue;
					case 16:
						flag_ = scr [1];
						script_.RemoveElementAt (0);
						continue;
					case 17:
						// 16 replaces the whole flag word, while 17 and 18 only switch one bit on
						// or off.
						flag_ = BitUtil.On (flag_, scr [1]);
						script_.RemoveElementAt (0);
						continue;
					case 18:
						flag_ = BitUtil.Off (flag_, scr [1]);
						script_.RemoveElementAt (0);
						continue;
					case 19:
						script_.RemoveElementAt (0);
						continue;
					case 20:
						ClearQueue ();
						script_.RemoveElementAt (0);
						continue;
					case 21:
						ClearQueue ();
						workshop_ = null;
						ChangeState (0);
						script_.RemoveElementAt (0);
						continue;
					case 22:
						script_.RemoveElementAt (0);
						continue;
					case 23:
						script_.RemoveElementAt (0);
						continue;
					case 24:
						AddEstimation (scr [1]);
						script_.RemoveElementAt (0);
						continue;
					case 25:
						script_.RemoveElementAt (0);
						continue;
					case 26:
						apdat_.save_.ints [8] = characterIndex_;
						// Sets save slot 8 to this character, then runs the command without its
						// code. For example, {26, a, b} runs {a, b}.
						int[] call = new int[scr.Length - 1 ];
						JSystem.Arraycopy (scr, 1, call, 0, call.Length );
						apdat_.ExecuteScript (call, false);
						script_.RemoveElementAt (0);
						continue;
					case 27:
						var success = Action ();
						if (!success) {
							ReturnHome (false);
						}
						// The head is checked again before removal. If Action or ReturnHome left a
						// different command at the head, that command is kept.
						if (script_.Size () > 0 && ((int[])script_.FirstElement()) [0] == 27) {
							script_.RemoveElementAt (0);
						}
						continue;
					case 28:
						visitTime_ = scr [1];
						visitTotalTime_ = scr [1];
						script_.RemoveElementAt (0);
						continue;
					case 29:
						script_.RemoveElementAt (0);
						continue;
					case 30:
						deck_ = scr [1];
						script_.RemoveElementAt (0);
						continue;
					case 31:
						// Only 0 and 1 choose a map. Any other value removes the command without
						// changing map.
						if (scr[ 1 ] == 0) {
							ChangeMap (apdat_.maps_ [0]);
						} else if (scr[ 1 ] == 1) {
							ChangeMap (apdat_.maps_ [1]);
						}
						script_.RemoveElementAt (0);
						continue;
					case 65:
						SubForm sub = new SubForm (SCR_CHECK_OUT);
						sub.invest_ = apdat_.investData_[ scr[ 2 ] ];
						sub.chara_ = apdat_.characters_[ scr[ 1 ] ];
						apdat_.Push (sub);
						script_.RemoveElementAt (0);
						continue;
					case 33:
						// Handles a group leaving map 1. scr is overwritten with the center of the
						// first model-147 building and used as a coordinate pair from here on. The
						// head is still removed at the end.
						Building invest = (Building)apdat_.maps_[ 1 ].modelTable_[ 145 ].FirstElement ();
						Building jikoset = (Building)apdat_.maps_[ 1 ].modelTable_[ 147 ].FirstElement ();
						Building gangway = apdat_.maps_[ 1 ].GetGangway (137, 0);
						
						scr = apdat_.GetCellCenter ((int)jikoset.mapchip_.xi_, (int)jikoset.mapchip_.yi_);
						
						int startTime = 0;
						
						// A follower with a flagged character and zero lodging days switches to
						// the first branch.
						bool hawk = false;
						for (int i = 0 ; i < followers_.Size(); i ++) {
							var human = ( Human )followers_.ElementAt( i );
							if (human.GetCharacter().Check (FLAG_TRUNK) && human.lodgingDays_ == 0) {
								hawk = true;
								break;
							}
						}
						
						// In the first branch, followers leave 10 ticks apart, starting at 20, and
						// queue one cell to the side of the gangway. For example, three followers
						// wait 20, 30 and 40, so the leader waits 70 before it walks to the
						// model-145 building and removes itself.
						if (hawk) {
							startTime = 20;
							var deck0 = map_.GetGangway (137, 1);
							if (deck0 != null) {
								for (int i = 0 ; i < followers_.Size(); i ++) {
									var follower = (Human)followers_.ElementAt (i);
									follower.deck_ = deck_;
									follower.SetPosition (x_ - 4, y_ - 2, 3);
									
									follower.ChangeState (1);
									follower.AddCommandWait (startTime);
									follower.AddCommandState (0);
									MapChip enterMapChip = deck0.mapchip_;
									follower.SetQueue (5, 
									                   enterMapChip.xi_ + 1, 
									                   enterMapChip.yi_ - 1, 0);
									startTime += 10;
								}
							}
							// The follower list is emptied even when no gangway was found.
							followers_.RemoveAllElements ();
							
							AddCommandWait (startTime + 20);
							AddCommandMove (apdat_.GetCellCenter ((int)invest.mapchip_.xi_, (int)invest.mapchip_.yi_), 0);
							AddCommandRemove (); 
						} else if (inviteInvest_ != -1) {
							// Invited followers fly down to the open deck, run the invite-arrival
							// command, and then queue at the gangway. This branch queues no move
							// or removal for the leader.
							var deck0 = map_.GetGangway (137, 1);
							if (deck0 != null) {
								for (int i = 0 ; i < followers_.Size(); i ++) {
									var follower = (Human)followers_.ElementAt (i);
									follower.deck_ = deck_;
									follower.SetPosition (x_, y_, 3);
									follower.ChangeState (1);
									follower.flag_ |= FLAG_FLY;
									
									follower.AddCommandWait (startTime);
									follower.AddCommandState ( 16 );
									MapChip enterMapChip = deck0.mapchip_;
									follower.AddCommandClimbDown (map_.GetOpenDeck ());
									follower.AddCommandState ( 0 );
									follower.AddCommandFlagOff (FLAG_FLY);
									follower.AddCommandWait ( 10 );
									follower.AddCommandComeInvite ( characterIndex_,  inviteInvest_ );
									follower.AddCommandWait ( 10 );
									follower.AddCommandSetQueue (5, 
									                             enterMapChip.xi_ + 1, 
									                             enterMapChip.yi_ - 1, 0, -1);
									follower.vehicle_ = null;
									
								}
							}
							inviteInvest_ = -1;
							followers_.RemoveAllElements ();
						} else if (characterIndex_ == 3) {
							Human behindCar0 = null;
							// In the character-3 branch, departures are staggered from
							// SCR_ESTIMATION in steps of 10.
							startTime = SCR_ESTIMATION;
							if (gangway != null) {
								
								for (int i = 0; i < followers_.Size(); i ++) {
									Human human = (Human)followers_.ElementAt (i);
									data.Character ch = human.GetCharacter ();
									
									if (ch.Check (FLAG_TRUNK)) {
										// Flagged followers cast their vote with the saved quality
										// and affinity values before they leave.
										human.Votes (143, human.excursionParam_[ 0 ], human.excursionParam_[ 2 ]);
									}
									
									human.SetPosition (x_ - 2, y_ - 1, 3);
									
									// A type-0 follower parks next to the drop point and waits
									// there. If there are several, only the last one is kept as
									// behindCar0.
									if (human.type_ == 0) {
										human.followers_.RemoveAllElements ();
										human.AddCommandState (0);
										human.AddCommandMove (scr[ 0 ], scr[ 1 ], 0);
										human.AddCommandMove (scr[ 0 ] + 8, scr[ 1 ] - 4, 0);
										human.AddCommandRotate (1);
										human.AddCommandWait (1);
										human.AddCommandRotate (2);
										behindCar0 = human;
									} else {
										// Other followers walk off one at a time. A speech bubble
										// shows the excursion result: bubble 8 when an event was
										// recorded, and SCR_IDLE when the first result slot is 1.
										// They then head for the gangway.
										human.follow_ = null;
										human.debug_ = 1;
										human.AddCommandWait (startTime);
										human.AddCommandState (0);
										human.AddCommandMove (scr[ 0 ], scr[ 1 ], 0);
										
										if (human.excursionResult_ != null) {
											if (human.excursionResult_[ 1 ] != -1) {
												human.AddCommandFukidashi (8, 20);
											} else {
												if (human.excursionResult_[ 0 ] == 1) {
													human.AddCommandFukidashi (SCR_IDLE, 20);
												}
											}
										}
										human.SetTarget (map_, gangway.mapchip_.deck_, gangway.mapchip_.xi_, gangway.mapchip_.yi_, 0);
										startTime += 10;
									}
									human.vehicle_ = null;
								}
								// The result command is queued only when no other vehicle in list
								// 2 still carries followers.
								bool noTarget0 = true;
								for (int i = 0 ; i < map_.humans_[ 2 ].Size(); i ++) {
									var vehicle = ( Human )map_.humans_[ 2 ].ElementAt( i );
									if (vehicle == this) {
										continue;
									}
									if (vehicle.followers_ != null && vehicle.followers_.Size() > 0) {
										noTarget0 = false;
									}
								}
								if (behindCar0 != null) {
									// The parked follower leaves 5 ticks before the leader's wait
									// ends.
									behindCar0.AddCommandWait (startTime - 5);
									if (noTarget0) {
										behindCar0.AddCommandExcursionResult ();
									}
									behindCar0.AddCommandState (0);
									behindCar0.AddCommandMove (scr[ 0 ], scr[ 1 ], 0);
									behindCar0.AddCommandRotate (3);
									behindCar0.SetTarget (map_, gangway.mapchip_.deck_, gangway.mapchip_.xi_, gangway.mapchip_.yi_, 0);
								}
								
								if (inviteInvest_ != -1) {
									AddCommandWait (startTime); 
									AddCommandComeInvite (characterIndex_, inviteInvest_);
									AddCommandWait (20);
								} else {
									AddCommandWait (startTime + 20); 
								}
							}
							// These steps run even when the gangway is missing: the invite is
							// cleared, the group is emptied, and the leader moves to the model-145
							// building and removes itself.
							inviteInvest_ = -1;
							followers_.RemoveAllElements ();
							AddCommandMove (apdat_.GetCellCenter ((int)invest.mapchip_.xi_, (int)invest.mapchip_.yi_), 0);
							AddCommandRemove (); 
						}
						script_.RemoveElementAt (0);
						continue;
					case 32:
						gangway = map_.GetGangway (123, 0);
						Vector followers = new Vector ();
						// Gathers every human in list 1 that is in state 3 and visiting this
						// workshop. If there are none, the trip is called off with a bubble and
						// state 2.
						for (int i = 0 ; i < map_.humans_[ 1 ].Size(); i ++) {
							Human human = (Human)map_.humans_[ 1 ].ElementAt (i);
							if (human.state_ == 3 && human.visit_ == workshop_) {
								followers.AddElement (human);
							}
						}
						
						if (followers.Size () == 0) {
							ClearTarget ();
							ClearQueue ();
							ClearScript ();
							SetFukidashi (20, 20);
							ChangeState (2);
							return true;
						} else {
							followers_ = followers;
							for (int i = 0 ; i < followers_.Size(); i ++) {
								Human follower = (Human)followers_.ElementAt (i);
								follower.follow_ = this;
								follower.followIndex_ = i;
								follower.flag_ |= 64;
								follower.visit_ = null;
								follower.ClearTarget ();
								follower.ClearQueue ();
								follower.ClearScript ();
								// Each follower copies quality, charge and affinity for the later
								// vote. These come from the workshop, or from chip model 143 when
								// there is no workshop.
								follower.excursionParam_ = new int[ 3 ];
								if (workshop_ != null) {
									follower.excursionParam_[ 0 ] = workshop_.GetQuality ();
									follower.excursionParam_[ 1 ] = workshop_.GetCharge ();
									follower.excursionParam_[ 2 ] = workshop_.GetAffinityBonus (follower.GetCharacter ());
								} else {
									model = apdat_.chipModels_ [ 143 ];
									follower.excursionParam_[ 0 ] = model.GetQuality ();
									follower.excursionParam_[ 1 ] = model.GetCharge ();
									follower.excursionParam_[ 2 ] = Building.GetAffinityBonus (
										follower.GetCharacter (), model.id_);
								}
								
								follower.ChangeState (0);
							}
						}
						
						// The trace buffer has six rows per follower plus one, each 5 wide. For
						// example, 2 followers give 13 rows.
						traceRecords_ = JTool.MakeArray<int[][]> (new int[] {
							followers_.Size() * 6 + 1, 5
						 });
						 traceRecordIndex_ = 0;
						 traceRecordNum_ = 0;
						 RecordTrace ();
						 
						 ChangeState (0);
						 SetTarget (map_, gangway.mapchip_.deck_, gangway.mapchip_.xi_, gangway.mapchip_.yi_, 0);
						 script_.RemoveElementAt (0);
						 continue;
					case 34:
						// Timed visit. scr[1] counts calls. The charge is paid when the count
						// equals scr[3], and satisfaction is awarded when it equals scr[4]. For
						// example, {34, 0, 30, 10, 25} pays on call 10, awards on call 25, and
						// finishes on call 31. The later timed commands use the same counter
						// rules.
						scr [1] += 1;
						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_);
						}
						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					case 35:
						scr [1] += 1;
						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_);
						}
						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					
					case 79:
						scr [1] += 1;
						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_);
						}
						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
									
					case 36:
					case 37:
						// 36 and 37 also set order_ from scr[5].
						order_ = scr [5];
						scr [1] += 1;
						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_);
						}
						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
						
					case 38:
						// On the first tick, the building's task list is replaced by a single task
						// {0, scr[2] - 13, 0}.
						if (scr [1] == 0 && visit_ != null) {
							if (visit_.task_ != null) {
								visit_.task_.RemoveAllElements ();
							}
							visit_.AddTask (new int[] { 
								0, scr [2] - 13, 0
							});
						}
						scr [1] += 1;
						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_);
						}
						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					case 39:
						if (scr [1] == 0 && visit_ != null) {
							// The first tick resets this node's arguments to four zeros. When the
							// counter equals SCR_CLIMB_DOWN, the tasks for this node (matched by
							// slot 2) are replaced by {0, 100, node}.
							visit_.nodeArgs_ [queueBaseNode_] = new int[4];
						}
						
						scr [1]++;
						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_);
						}
						if (scr [1] == SCR_CLIMB_DOWN && visit_ != null) {
							for (int i = visit_.GetTaskSize () - 1 ; i >= 0; i --) {
								int[] task = (int[])visit_.task_.ElementAt (i);
								if (task[ 2 ] == queueBaseNode_) {
									visit_.task_.RemoveElementAt (i);
								}
							}
							visit_.AddTask (new int[] {
								0, 100, queueBaseNode_
							});
						}
						
						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
						
					case 74:
						scr [1] += 1;
						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_);
						}
						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
						
					case 75:
						scr [1] += 1;
						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_);
						}
						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
						
					case 76:
					case 78:
					case 77:
						scr [1] += 1;
						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_);
						}
						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					
					case 40:
						// On the first tick, the first task's end (slot 1) is set to scr[2] past
						// its current value (slot 0). If there is no task, a new one is added for
						// this node.
						if (scr [1] == 0 && visit_ != null) {
							if (visit_.GetTaskSize () > 0) {
								var task = (int[])visit_.task_.FirstElement();
								task[ 1 ] = task[ 0 ] + scr [2];
							} else {
								visit_.AddTask (new int[] { 
									0, scr [2], queueBaseNode_
								});
							}
						}
						scr [1]++;
						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_);
						}

						// The human shifts one unit left on multiples of 12 and back on 6 past
						// them, so x_ wobbles every 6 ticks.
						if (scr [1] % 12 == 0) {
							x_ -= 1;
						}
						if (scr [1] % 12 == 6) {
							x_ += 1;
						}
						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					case 41:
						// Same task setup as 40, but charge and satisfaction are paid with the
						// extra true argument.
						if (scr [1] == 0 && visit_ != null) {
							if (visit_.GetTaskSize () > 0) {
								var task = (int[])visit_.task_.FirstElement();
								task[ 1 ] = task[ 0 ] + scr [2];
							} else {
								visit_.AddTask (new int[] { 
									0, scr [2], queueBaseNode_
								});
							}
						}
						scr [1]++;
						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_, true);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_, true);
						}

						MapChip visitMapChip = visit_.mapchip_;
						int[] center = visitMapChip.GetCenter ();
                        // For the first 20 ticks, the human walks to a seat offset from the
                        // building center, picked by node 0 or 1. On arrival it faces direction 1
                        // or 3.
                        if (scr[1] < 20) {
                            bool wasMove = false;
                            if (queueBaseNode_ == 0) {
                                wasMove = Move(center[0] - 8, center[1] - 4 - 2, 1);
                                if (wasMove)
                                {
                                    dir_ = 1;
                                }
                            }
                            if (queueBaseNode_ == 1) {
                                wasMove = Move(center[0] + 3, center[1] + 1 - 5, 1);
                                if (wasMove)
                                {
                                    dir_ = 3;
                                }
                            }
                            if (vx_ != 0 || vy_ != 0) {
                                if (vx_ != 0 || vy_ != 0)
                                {
                                    // The velocity is projected onto the isometric axes, and the
                                    // larger component gives the facing. For example, vx=2, vy=0
                                    // gives x=2, y=-1, so dir_ is 1. vx=-2, vy=1 gives x=0, y=2,
                                    // so dir_ is 2. Equal components leave the facing unchanged.
                                    float x = vx_ + vy_ * 22.0f / 11.0f;
                                    float y = vy_ - vx_ * 11.0f / 22.0f;
                                    
                                    float absX = x >= 0 ? x : -x;
                                    float absY = y >= 0 ? y : -y;
                                    
                                    if (absX > absY)
                                    {
                                        if (x < 0)
                                        {
                                            dir_ = 3;
                                        }
                                        else
                                        {
                                            dir_ = 1;
                                        }
                                    }
                                    else if (absX < absY)
                                    {
                                        if (y < 0)
                                        {
                                            dir_ = 0;
                                        }
                                        else
                                        {
                                            dir_ = 2;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                frame_ = 0;
                            }
                        }
						else
						{
							// After tick 20, the ticks cycle with period SCR_AURA. Six remainders
							// step the human forward with frame 3, six others step it back with
							// frame 9, and the rest reset the frame.
							int work = scr [1] - 20;
							int rem = work % SCR_AURA;
							if (rem == 0 || rem == 1 || rem == 2 || rem == SCR_POKER || rem == SCR_ROULETTE || rem == SCR_VISIT) {
                                x_ += 2;
                                y_ += 1;
                                frame_ = 3;
                            }
							else if (rem == 15 || rem == 16 || rem == 17 || rem == SCR_DECK_CHANGE || rem == SCR_MAP_CHANGE || rem == 32) {
                                x_ -= 2;
                                y_ -= 1;
                                frame_ = 9;
                            }
                            else
                            {
                                frame_ = 0;
                            }
                        }

						
						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					case 42:
						scr[ 1 ] ++;
						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_);
						}
						// Starting at tick 5, the node arguments are rewritten on each tick where
						// (scr[1]-5) % SCR_DECK_CHANGE is 5, so first at scr[1]=10. This node's
						// tasks are then replaced by {0, SCR_AURA, node}.
						int abs = 5;
						int add = scr [1] - abs;
						if (add >= 0) {
							add = add % SCR_DECK_CHANGE;
							if (add == 5 && visit_ != null) {
								visit_.nodeArgs_[ queueBaseNode_ ] = new int[ 7 ];
								int[] n = visit_.nodeArgs_[ queueBaseNode_ ];
								n [ 0 ] = 2000;
								n [ 1 ] = 12000;
								n [ 2 ] = 2000;
								n [ 3 ] = -500;
								n [ 4 ] = -1000;
								n [ 5 ] = 2000;
								n [ 6 ] = queueBaseNode_;
								
								for (int i = visit_.GetTaskSize() - 1 ; i >= 0; i --) {
									var task = ( int[] )visit_.task_.ElementAt( i );
									if (task[ 2 ] == queueBaseNode_) {
										visit_.task_.RemoveElementAt (i);
									}
								}
								visit_.AddTask (new int[] { 
									0, SCR_AURA, queueBaseNode_
								});
							}
						}

						if (scr [1] > scr [ 2 ]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					case 43:
						scr [1]++;

						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_, true);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_, true);
						}
						
						// The offset is 8, and node 1 starts 12 ticks later: its first trigger is
						// at scr[1]=26, when add equals 6. Node 0 also triggers at scr[1]=13.
						// Every trigger writes node 0's arguments and tasks, whichever node this
						// human is at.
						abs = 8;
						add = scr [1] - abs;
						if (queueBaseNode_ == 1) {
							add -= 12;
						}
						if (add >= 0) {
							add = add % SCR_SATISFACTION;
							if (visit_ != null) {
								if (add == 6 || (queueBaseNode_ == 0 && scr[1] == abs + 5)) {
									// The argument array is only replaced for node 0, and only
									// when its length is not 7.
									if (queueBaseNode_ == 0 && visit_.nodeArgs_[ 0 ].Length != 7) {
										visit_.nodeArgs_[ 0 ] = new int[ 7 ];
									}
									int[] n = visit_.nodeArgs_[ 0 ];
									n [ 0 ] = 2000;
									n [ 1 ] = 12000;
									n [ 2 ] = 2000;
									n [ 3 ] = -1000;
									n [ 4 ] = -1000;
									n [ 5 ] = 2000;
									n [ 6 ] = queueBaseNode_;
									
									for (int i = visit_.GetTaskSize() - 1 ; i >= 0; i --) {
										var task = ( int[] )visit_.task_.ElementAt( i );
										if (task[ 2 ] == 0) {
											visit_.task_.RemoveElementAt (i);
										}
									}
									visit_.AddTask (new int[] { 
										0, SCR_AURA, 0
									});
								}
							}
						}

						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
						
					case 44:
						scr [1] += 1;
						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_);
						}
						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
						
					case 45:
						scr [1]++;

						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_);
						}
						// At tick 5, the first argument of this node becomes -1. When the tick
						// equals SCR_DRINK, the first two arguments are reset to 0.
						if (visit_ != null) {
							if (scr [1] == 5) {
								visit_.nodeArgs_ [queueBaseNode_] [0] = -1;
							} else if (scr [1] == SCR_DRINK) {
								visit_.nodeArgs_ [queueBaseNode_] [0] = 0;
								visit_.nodeArgs_ [queueBaseNode_] [1] = 0;
							}
						}

						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					case 46:
						// On the first tick, if the first task has less than SCR_AURA left (slot 1
						// minus slot 0), the command waits without counting. Otherwise the
						// satisfaction tick is set from the time left.
						if (scr [1] == 0) {
							int[] task = null;
							if (visit_.task_ != null && visit_.GetTaskSize () > 0) {
								task = (int[])visit_.task_.FirstElement ();
							}
							
							if (task != null && task [0] >= task [1] - SCR_AURA) {
								break;
							}
							
							int time = 150;
							if (task != null) {
								time = task[ 1 ] - task[ 0 ];
							}
							// The satisfaction tick is SCR_DANCE_SINGLE percent of the time left,
							// capped at the time left minus SCR_SET_NODE_ARG. With no task, the
							// time left is 150.
							time = AppData.ClampMax (time * SCR_DANCE_SINGLE / 100, time - SCR_SET_NODE_ARG);
							scr [4] = time;
						}

						scr [1]++;

						if (scr [1] == scr [3]) {
							PayVisitCharge (visit_);
						}
						if (scr [1] == scr [4]) {
							PayVisitSatisfaction (visit_);
						}
						if (visit_ != null) {
							// At tick 5, the node arguments become {0, 1, -1}. At tick 10, a task
							// of 150 plus a random value below 10 is added, but only if the
							// building has no task.
							if (scr [1] == 5) {
								visit_.nodeArgs_ [queueBaseNode_] = new int[ 3 ];
								visit_.nodeArgs_ [queueBaseNode_] [0] = 0;
								visit_.nodeArgs_ [queueBaseNode_] [1] = 1;
								visit_.nodeArgs_ [queueBaseNode_] [2] = -1;
							}
							if (scr [1] == 10) {
								if (visit_.GetTaskSize () == 0) {
									visit_.AddTask (new int[] { 
										0,
										150 +  AppData.Random (10), 0, 0,
										0 
									});
								}
							}
						}
						// This command has no completion check of its own and stays at the head.
						break;
					case 47:
						// Visit reports when the visit is over. Until then the command is resumed
						// on each call.
						bool endVisit = Visit (scr);
						if (endVisit) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					case 48:
						SetVisitNode (scr [1]);
						script_.RemoveElementAt (0);
						continue;
					case 49:
						if (visit_ != null) {
							model = visit_.model_;
							
							// The item's category and the building's model choose the task length.
							// The task is tagged with this node and the item id.
							ItemData itemData = apdat_.itemData_ [scr [1]];
							if (model.id_ == SCR_BRIRILIN_STAND_SLEEP) {
								if (itemData.category_ == 4) {
									visit_.AddTask (new int[] { 0, 8, queueBaseNode_, itemData.id_ });
								}
								if (itemData.category_ == 5) {
									visit_.AddTask (new int[] { 0, SCR_SCRIPT_BIND, queueBaseNode_, itemData.id_ });
								}
							}
							if (model.id_ == 16) {
								if (itemData.category_ == 4) {
									visit_.AddTask (new int[] { 0, SCR_ESTIMATION, queueBaseNode_, itemData.id_ });
								}
								if (itemData.category_ == 5) {
									visit_.AddTask (new int[] { 0, SCR_ESTIMATION, queueBaseNode_, itemData.id_ });
								}
							}
							if (model.id_ == SCR_PAY_VISIT_CHARGE) {
								if (itemData.category_ == 7) {
									visit_.AddTask (new int[] { 0, 20, queueBaseNode_, itemData.id_ });
								}
							}
							// Model SCR_SET_QUEUE starts its task at -5, and it is the only model
							// that leaves order_ unchanged.
							if (model.id_ == SCR_SET_QUEUE) {
								visit_.AddTask (new int[] { -5, 15, queueBaseNode_, 0 });
							}
							
							if (model.id_ != SCR_SET_QUEUE) {
								order_ = itemData.id_;
							}
						}
						
						script_.RemoveElementAt (0);
						continue;
					case 50:
						if (visit_ != null) {
							// Writes one node argument: node scr[1], slot scr[2], value scr[3].
							visit_.nodeArgs_ [scr [1]] [scr [2]] = scr [3];
						}
						script_.RemoveElementAt (0);
						continue;
					case 51:
						// Satisfaction is awarded on the second call, when scr[1] is 1. For
						// example, with scr[2]=3 the command finishes on the fourth call, and then
						// sets order_ to scr[3].
						if (scr [1] == 1) {
							PayVisitSatisfaction (visit_);
						}
						if (++scr [1] > scr [2]) {
							order_ = scr [3];
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					case 52:
						// On the first tick, the command waits while the building has any task.
						// Otherwise it adds one task, and the charge is paid when the tick equals
						// SCR_VENDOR.
						if (scr [1] == 0 && visit_ != null) {
							if (visit_.GetTaskSize () > 0) {
								break;
							}
							visit_.AddTask (new int[] { 0, SCR_NODE_QUEUE });
						}
						scr [1]++;
						if (scr [1] == SCR_VENDOR) {
							PayVisitCharge (visit_);
						}
						if (scr [1] > scr [2]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					case 53:
						if (visit_ == null) {
							ReturnQueue (false);
							return true;
						}
						// Joins the queue of one node of the visited building. The human takes the
						// place after the last one, walks to that place, and then the 54 command
						// keeps it in line.
						queueThisNode_ = scr [1];
						queueIndex_ = apdat_.GetLastQueueIndexNode (visit_, queueThisNode_, this) + 1;
						

						int[] positionStart = apdat_.GetOrderNodePosition (visit_, queueThisNode_, queueIndex_, this);
						AddCommandMoveRoute (positionStart, 0, 0);
						AddCommandNodeQueue (queueThisNode_);
						script_.RemoveElementAt (0);
						continue;
					case 54:
						if (visit_ == null) {
							ReturnQueue (false);
							return true;
						}
						model = visit_.model_;
						
						var nodeScript = model.nodes_ [queueThisNode_];
						
						// Keeps the human at its place in the node queue. On arrival it faces
						// opposite nodeScript[9], so for example 0 gives 2.
						position = apdat_.GetOrderNodePosition (visit_, queueThisNode_, queueIndex_, this);
						end = Move (position [0], position [1], 0);
						if (end) {
							dir_ = (nodeScript[ 9 ] + 2) % 4;
							frame_ = 0;
							
							int queueLimit = 1;

							// The human at index 0 takes the node's facing from nodeScript[4] and
							// finishes.
							if (queueIndex_ < queueLimit) {
								dir_ = nodeScript [4];
								if (script_.Size () > 0) {
									script_.RemoveElementAt (0);
								}
								continue;
							}
							
							int queueIndex = -1;
							queueIndex = queueIndex_ - 1;
							for (int i = 0; i < map_.humans_[ 1 ].Size(); i ++) {
								var other = (Human)map_.humans_[ 1 ].ElementAt (i);
								if (other == this || other.visit_ != visit_ ||
									other.queueThisNode_ != queueThisNode_) {
									continue;
								}
								var otherBuilding = maps[ other.queueYi_ ][ other.queueXi_ ].GetBuilding();
								
								// The human steps forward only when no other visitor of the same
								// node holds the place just ahead. Everyone behind then moves up
								// one place as well.
								bool check = other.queueIndex_ == queueIndex_ - 1;
								if (check) {
									queueIndex = -1;
									break;
								}
							}
							
							if (queueIndex != -1) {
								for (int i = 0; i < map_.humans_[ 1 ].Size(); i ++) {
									var other = (Human)map_.humans_[ 1 ].ElementAt (i);
									if (other == this || other.visit_ != visit_ || 
									    other.queueThisNode_ != queueThisNode_) {
										continue;
									}
									if (other.queueIndex_ > queueIndex_) {
										other.queueIndex_ --;
									}
								}
								queueIndex_ = queueIndex;
							}
						}
						break;
					case 56:
						Building pay = visit_;
						// The charge goes to home_ while the human is in state 4, and to visit_
						// otherwise. Both the building and the human record it, with -1 for
						// satisfaction.
						if (state_ == 4) {
							pay = home_;
						} else {
							pay = visit_;
						}
						if (pay != null) {
							int charge = PayVisitCharge (pay);
							pay.AddVisitorRecord (this, charge, -1);
							AddActionRecord (pay, charge, -1);
						}
						script_.RemoveElementAt (0);
						continue;
					case 57:
						pay = null;
						
						// With an extra slot, satisfaction goes to the workshop of the human whose
						// id is in scr[1]. Without it, the same rule as 56 picks the building.
						if (1 < scr.Length) {
							int index = scr [1];
							
							Human human = apdat_.SearchHumanId (map_, index);
							if (human != null) {
								pay = human.workshop_;
							}
						} else {
							if (state_ == 4) {
								pay = home_;
							} else {
								pay = visit_;
							}
						}
						if (pay != null) {
							int satisfaction = PayVisitSatisfaction (pay);
							// The first positive satisfaction raises event 140, which reads the
							// name from the paid building's model.
							if (!apdat_.CheckAlreadyEvent (140) && satisfaction > 0) {
								apdat_.ExecEvent (140, 
								                  pay.model_.name_ + "\t" + satisfaction);
							}
							pay.AddVisitorRecord (this, -1, satisfaction);
							AddActionRecord (pay, -1, satisfaction);
						}
						
						script_.RemoveElementAt (0);
						continue;
					case 58:
						headDir_ = scr [1];
						script_.RemoveElementAt (0);
						continue;
					case 59:
						// A seventh slot of -1 selects the five-argument SetQueue. Otherwise both
						// extra slots are passed on.
						if (scr [6] == -1) {
							SetQueue (scr [1], scr [2], scr [3], scr [4], scr [5]);
						} else {
							SetQueue (scr [1], scr [2], scr [3], scr [4], scr [5], scr [6], scr [7]);
						}
						script_.RemoveElementAt (0);
						continue;
					case 60:
						auraLevel_ = scr [1];
						auraTime_ = scr [2];
						script_.RemoveElementAt (0);
						continue;
					case 61:
						// Pairs with the first other human who is queued at a node of the same
						// building and in state 3. Both gain 5 aura with auraTime_ -1, form a
						// group, and show the exchange effect. No further pairs are made.
						if (visit_ != null) {
							for (int i = 0 ; i < map_.humans_[ 1 ].Size(); i ++) {
								var other = (Human)map_.humans_[ 1 ].ElementAt (i);
								if (other.queueXi_ == -1 ||
									other.queueBaseNode_ == -1 || 
									other.visit_ != visit_ || 
								    other.state_ != 3 || 
								    other == this) {
									continue;
								}

								auraLevel_ += 5;
								auraTime_ = -1;
								other.auraLevel_ += 5;
								other.auraTime_ = -1;
								JoinGroupMember (other);
								apdat_.AddEffectExchange (this);
								apdat_.AddEffectExchange (other);
								break;
							}
						}

						script_.RemoveElementAt (0);
						continue;
					case 62:
						// scr[3] counts ticks. At tick 5 the human turns its head, and if the
						// partner at node scr[1] is not in state 3, the counter jumps to 100.
						scr [3]++;
						if (scr [3] == 5) {
							headDir_ = scr [2];
						}
						
						if (scr [3] == 5) {
							Human other = apdat_.GetNodeHuman (visit_, scr [1]);
							if (other != null && other.state_ == 3) {
								SetFukidashi (SCR_CHECK_OUT, 20);
							} else {
								scr [3] = 100;
							}
						}
						// When the tick equals SCR_DECK_CHANGE, the partner turns to face this
						// human and both gain aura and join a group. This human's exchange_ drops
						// by one, but not below 0, unless it is already 0.
						if (scr [3] == SCR_DECK_CHANGE) {
							Human other = apdat_.GetNodeHuman (visit_, scr [1]);
							if (other != null && other.state_ == 3) {
								other.headDir_ = (scr [2] + 2) % 4;
								other.SetFukidashi (SCR_ESTIMATION, 20);
								auraLevel_ += 5;
								auraTime_ = -1;
								other.auraLevel_ += 5;
								other.auraTime_ = -1;
								JoinGroupMember (other);
								apdat_.AddEffectExchange (this);
								apdat_.AddEffectExchange (other);
								
								if (exchange_ == 0) {
									exchangeDeciaml_ = 0;
								} else {
									exchange_ = AppData.ClampMin ( exchange_ - 1, 0);
								}
								if (other.exchangeDeciaml_ == 0) {
									other.exchangeDeciaml_ = 0;
								} else {
									other.exchange_ = AppData.ClampMin (other.exchange_ - 1, 0);
								}
							} else {
								scr [3] = 100;
							}
						}
						
						// Once the counter reaches SCR_SET_NODE_ARG, both head directions are
						// released and the partner's pending SCR_EXCHANGE_CALL_RECV command is
						// removed. Then this command ends.
						if (scr [3] >= SCR_SET_NODE_ARG) {
							Human other = apdat_.GetNodeHuman (visit_, scr [1]);
							if (other != null) {
								other.headDir_ = -1;
								int index = other.SearchScript (SCR_EXCHANGE_CALL_RECV);
								if (index != -1) {
									other.script_.RemoveElementAt (index);
								}
							}
							
							headDir_ = -1;

							script_.RemoveElementAt (0);
							continue;
						}
						break;
					case 63:
						// A 63 command does nothing and stays at the head, so each call stops
						// here.
						break;
					case 64:
						// Waits while the save slot SCR_EXCHANGE_CALL is above 0.
						if (apdat_.save_.ints [SCR_EXCHANGE_CALL] > 0) {
							break;
						}
						
						if (scr [3] != -1) {
							// With a follower index in scr[3], the command stores the excursion
							// values in the save slots. It then gives that follower a fresh
							// result: country id, event -1, and zeros.
							apdat_.save_.ints [SCR_EXCHANGE_CALL] = scr [2] * 100;
							apdat_.save_.ints [SCR_EXCHANGE_CALL_RECV] = 0;
							apdat_.save_.ints [64] = 0;
							apdat_.save_.ints [SCR_EXCHANGE_CHECK] = scr [3];
							
							apdat_.AddEffectExcursion (scr [2]);
							data.CountryData country = apdat_.countryData_ [apdat_.save_.ints [SCR_TENNIS_SINGLE]];
							
							Human human = (Human)followers_.ElementAt (scr [3]);
							human.excursionResult_ = new int[ 4 ];
							human.excursionResult_[ 2 ] = country.id_;
							human.excursionResult_[ 0 ] = 0;
							human.excursionResult_[ 1 ] = -1;
							human.excursionResult_[ 3 ] = 0;

							if (country.excursionNextEvent_ != -1) {
								data.ExcursionEventData excursionEventData =
									apdat_.excursionEventData_ [country.excursionEventTable_ [country.excursionNextEvent_]];
								// An event is recorded when the gauge plus scr[2] reaches occur
								// percent of the gauge maximum. For example, occur 50 and a
								// maximum of 200 give a threshold of 100, so a gauge of 90 plus 15
								// triggers it, and the leader waits 16 more ticks.
								if (excursionEventData.occur_ * country.excursionGaugeMax_ / 100 <=
									country.excursionGauge_ + scr [2]) {
									human.excursionResult_ [1] = excursionEventData.id_;
									human.excursionResult_[ 3 ] = SCR_DANCE_SINGLE;
									AddCommandWait (16);
								}
							}
							// The value in scr[4] is stored as the result only when no event was
							// recorded and scr[4] is positive.
							if (human.excursionResult_ [1] == -1 && scr [4] > 0) {
								human.excursionResult_ [0] = scr [4];
							}
							
							apdat_.frmGame_.excursionResultFikidashiFrame_ = 0;
						}
						script_.RemoveElementAt (0);
						continue;
					case 71:
						// Waits while any human in list 2 is in state 11.
						bool endWaitCall = true;
						for (int i = 0 ; i < map_.humans_[ 2 ].Size(); i ++) {
							Human other = (Human)map_.humans_[ 2 ].ElementAt (i);
							if (other.state_ == 11) {
								endWaitCall = false;
							}
						}
						if (!endWaitCall) {
							break;
						}
						
						script_.RemoveElementAt (0);
						continue;
					case 66:
						InviteInvestFinish ();
						
						script_.RemoveElementAt (0);
						continue;
					case 67:
						// The progress counter grows by 2 per call. Each time it reaches
						// SCR_DECK_CHANGE, it resets and the human moves one deck toward scr[1],
						// carrying along followers flagged FLAG_CLIMB_HELI. The command ends on
						// the target deck.
						scr [2] += 2;
						
						if (scr [2] >= SCR_DECK_CHANGE) {
							int way = scr[ 1 ] - deck_;
							if (way > 0) {
								way = 1;
							} else {
								way = -1;
							}
							scr [2] = 0;
							deck_ += way;
							
							if (followers_ != null) {
								for (int i = 0; i < followers_.Size(); i ++) {
									var follower = ( Human )followers_.ElementAt( i );
									if (follower.Check (FLAG_CLIMB_HELI)) {
										follower.deck_ += way;
									}
								}
							}
							if (deck_ == scr [1]) {
								script_.RemoveElementAt (0);
								continue;
							}
						}
						break;
					case 68:
						// Moves rope_ by scr[2] toward scr[1] without passing it. For example,
						// starting at 3 with target 10 and step 4, it goes to 7 and then 10, and
						// the command ends.
						if (rope_ < scr [1]) {
							rope_ = AppData.ClampMax (rope_ + scr[ 2 ], scr[ 1 ]);
						} else {
							rope_ = AppData.ClampMin (rope_ - scr[ 2 ], scr[ 1 ]);
						}
						if (rope_ == scr [1]) {
							script_.RemoveElementAt (0);
							continue;
						}
						break;
					case 70:
						// On the first call only (scr[3] is 0), each follower is told to walk to
						// this human, climb down to deck scr[1] and rejoin with flag 64 on.
						if (scr [3] == 0 && followers_ != null && followers_.Size() > 0) {
							for (int i = 0; i < followers_.Size(); i ++) {
								var human = ( Human )followers_.ElementAt( i );
								human.flag_ = BitUtil.Off (human.flag_, 64);
								human.AddCommandMoveRoute ((int)x_, (int)y_, 0, 0);
								human.AddCommandState (16);
								human.AddCommandClimbDown (scr [1]);
								human.AddCommandState (0);
								human.AddCommandFlagOn (64);
							}
						}
						dir_ = 0;
						
						// The speed in scr[3] grows by SCR_ESTIMATION each call and is added in
						// hundredths to the progress in scr[2]. The descent therefore speeds up,
						// and leftover progress carries into the next deck.
						scr [2] += scr [3] / 100;
						scr [3] += SCR_ESTIMATION;
						if (scr [2] > SCR_DECK_CHANGE) {
							scr [2] = scr [2] % SCR_DECK_CHANGE;
							if (deck_ < scr [1]) {
								deck_ ++;
							} else {
								deck_ --;
							}
							if (deck_ == scr [1]) {
								script_.RemoveElementAt (0);
								continue;
							}
						}
						break;
					case 69:
						// As in 70, each follower gets climb-up commands on the first call.
						if (scr [3] == 0 && followers_ != null && followers_.Size() > 0) {
							for (int i = 0; i < followers_.Size(); i ++) {
								var human = ( Human )followers_.ElementAt( i );
								human.AddCommandFlagOff (64);
								human.AddCommandMoveRoute ((int)x_, (int)y_, 0, 0);
								human.AddCommandState (16);
								human.AddCommandClimbUp (scr [1]);
								human.AddCommandState (0);
								human.AddCommandFlagOn (64);
							}
						}
						dir_ = 0;
						// Progress grows by 2 on three calls and then pauses for three. scr[3]
						// values 1 and 2 add, 3 to 5 do not, and 6 to 8 add.
						scr [3] ++;
						if (scr [3] / 3 % 2 == 0) {
							scr [2] += 2;
						}
						
						if (scr [2] > SCR_DECK_CHANGE) {
							scr [2] = scr [2] % SCR_DECK_CHANGE;
							if (deck_ < scr [1]) {
								deck_ ++;
							} else {
								deck_ --;
							}
							if (deck_ == scr [1]) {
								script_.RemoveElementAt (0);
								continue;
							}
						}
						break;
					case 72:
						// Opens the SCR_SMOKE sub-form and finishes at once.
						apdat_.Push (new SubForm (SCR_SMOKE));
						script_.RemoveElementAt (0);
						continue;
					}
					// Reached after any case that breaks, and for any unknown command code. The
					// loop ends, the command stays at the head, and the method returns true.
					break;
				} finally {
					insertScriptIndex_ = -1;
				}
			}
			return true;
		}
	}
}
