/*
 * Builds the per-frame draw list for one Human: each row of paintInfo_ is an int array where slot
 * 2 is a depth value, slot 3 picks a sequence in a seb table, slot 4 is the frame in it, slots 5
 * and 6 are the draw position, and paintNum_ tells the caller how many rows are valid. Row 0 is
 * the main body; extra rows are built by copying row 0 and then overriding a few slots. Character
 * id 13 is filled first and returns early. Otherwise a branch is picked in order: character 9,
 * state 16, or the general path, where the script id, state_ and visited node decide sequence and
 * frame. The map offset, head position and excursion rows are added last, after every row's depth
 * and position is set.
 */
using System;
using UnityEngine;
using bririlin.unity;
using JSystem = java.lang.JSystem;
using AppData = main.AppData;
using BririlinMath = bririlin.unity.math.BririlinMath;
using Log = bririlin.unity.util.Log;

namespace game {
	public partial class Human {
		/// <summary>
		/// Overwrites paintInfo_ rows from index 0 upward and sets paintNum_ to the count written;
		/// rows past paintNum_ keep stale data and must not be read. offsetX/offsetY are added into
		/// every position and also kept in paintCalcOffsetX_/Y_.
		/// </summary>
		public void UpdatePaintInfo(int offsetX, int offsetY) {
			// Counts filled rows. It starts at 1 because row 0 is always the body, and each
			// overlay increments it, so paintInfo_ must have as many rows as the largest branch
			// adds.
			int PAINT_INDEX = 1;
			data.Character character = GetCharacter();
			paintCalcOffsetX_ = offsetX;
			paintCalcOffsetY_ = offsetY;

			// This branch always writes exactly two rows and returns before the map offset loop
			// and the head position update, so its positions never get map_.GetOffset() added.
			if(character.id_ == 13){
				int[] info = paintInfo_[0];
				info[1] = -1;
				info[0] = 1;
				info[5] = drawX_ + offsetX;
				info[6] = drawY_ + offsetY - map_.GetDeckHeight(deck_);
				info[3] = SCR_ORDER;
				// The frame counter is wrapped into the length of sequence SCR_ORDER, so frame_
				// can grow without bound.
				info[4] = frame_ % apdat_.resBody_.seb[SCR_ORDER].GetMaxFrame();
				info[2] = int.MaxValue;

				int deck = 1;
				for(int i = map_.deck_.Length - 1; 0 < i; i--){
					MapChip mapChip = map_.GetMapChip(i, x_, y_);
					if(mapChip != null && !mapChip.IsEmptyChip() && mapChip.GetModelId() != 10){
						if(mapChip.CheckSpace() == false || mapChip.groundModel_ != -1){
							deck = mapChip.depth_;
							break;
						}
					}
				}
				deck += 1000000 * 50;
				{
					int deckHeight = 0;
					deck = 1000000 * 50;

					// The second row starts as a full copy of row 0 so slot 1 (-1) and any slot
					// not set here carry over. It is then placed at deck 0 height with sequence
					// 96, frame 0, and depth 50,000,000 + 1 = 50,000,001.
					JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[1], 0, paintInfo_[0].Length);
					info = paintInfo_[1];
					info[0] = 4;
					info[5] = drawX_ + offsetX;
					info[6] = drawY_ + offsetY - map_.GetDeckHeight(deckHeight);
					info[3] = 96;
					info[4] = 0;
					info[2] = deck + 1;
				}
					paintNum_ = 2;

				return;
			}

			int drawX = drawX_;
			int drawY = drawY_;
			// drawHeight is the body's top; slot 6 additionally subtracts h_, while the depth
			// lookups below use drawHeight without h_.
			int drawHeight = drawY - GetHeight();

			int[] paintInfo = paintInfo_[0];
			paintInfo[1] = -1;
			paintInfo[5] = drawX + offsetX;
			paintInfo[6] = drawHeight + offsetY - h_;

			// Slot 0 is 1 on maps of type 0 and 2 on any other type.
			if(map_.type_ == 0){
				paintInfo[0] = 1;
			} else {
				paintInfo[0] = 2;
			}

			// An ascend/descent script shifts both the drawn y and deckHeight by script[2].
			// Example: deck_ 2, script[1] 3, script[2] 20 gives y 20 pixels higher and deckHeight
			// + 20; at or above the target deck the signs flip.
			if(character.id_ == 9){
				int deckHeight = map_.GetDeckHeight(deck_);
				int[] script = GetFirstScript();
				if(script != null && script[0] == SCR_ASCEND_DESCENT){
					if(deck_ < script[1]){
						deckHeight += script[2];
						paintInfo[6] -= script[2];
					} else {
						deckHeight -= script[2];
						paintInfo[6] += script[2];
					}
				}
				// Sequence 10 or 11 is looked up in resVehicle_, not resBody_, and its frame is
				// wrapped here because this branch never reaches the wrap inside the try block.
				paintInfo[2] = int.MaxValue - 1;
				if(state_ == 0){
					paintInfo[3] = 10;
				} else {
					paintInfo[3] = 11;
				}
				paintInfo[4] = frame_ % apdat_.resVehicle_.seb[paintInfo[3]].GetMaxFrame();

				// When a chip exists on the open deck, an extra row is drawn there one depth step
				// below the body. Slot 8 is 255 minus the height gap, clamped to 0..255:
				// deckHeight 120 and open deck 40 give 175, and a gap of 300 gives 0.
				int deckOpen = map_.GetOpenDeck();
				MapChip mapChipOpen = map_.GetMapChip(deckOpen, x_, y_);
				if(mapChipOpen != null){
					JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[PAINT_INDEX], 0, paintInfo_[0].Length);
					paintInfo_[PAINT_INDEX][1] = 0;
					paintInfo_[PAINT_INDEX][0] = 16;
					paintInfo_[PAINT_INDEX][5] = drawX + offsetX;
					paintInfo_[PAINT_INDEX][6] = drawY - map_.GetDeckHeight(deckOpen) + offsetY - h_;
					paintInfo_[PAINT_INDEX][2] -= 1;
					paintInfo_[PAINT_INDEX][4] = 0;
					paintInfo_[PAINT_INDEX][3] = 12;
					paintInfo_[PAINT_INDEX][8] = AppData.Clamp(255 - (deckHeight - map_.GetDeckHeight(deckOpen)) * 1, 0, 255);
					PAINT_INDEX++;
				}
			} else if(state_ == 16){
				// Default depth is 1,000,000,000 per map type plus 50,000,000 per deck: type 1,
				// deck 2 gives 1,100,000,000. It is replaced by the chip's own depth when a chip
				// exists.
				int[] script = GetFirstScript();
				MapChip mapChip = map_.GetMapChip(deck_, x_, y_);
				int depth = 1000000000 * map_.type_ + 1000000 * 50 * deck_;
				if(mapChip != null){
					depth = mapChip.GetDepth(drawHeight + map_.GetDeckHeight(deck_));
				}
				// While FLAG_CLIMB_HELI is set, the body copies the vehicle's ascend/descent
				// shift, so it moves with the vehicle rather than with its own deck.
				if(Check(FLAG_CLIMB_HELI) && vehicle_ != null){
					int[] script1 = vehicle_.GetFirstScript();
					if(script1 != null && script1[0] == SCR_ASCEND_DESCENT){
						if(vehicle_.deck_ < script1[1]){
							paintInfo[6] -= script1[2];
						} else {
							paintInfo[6] += script1[2];
						}
					}
				}
				// Without a climb script the per-deck formula is used even if a chip was found,
				// and the head sequence shows frame 0.
				if(script == null || (script[0] != SCR_CLIMB_UP && script[0] != SCR_CLIMB_DOWN)){
					paintInfo[2] = 1000000000 * map_.type_ + 50000000 * deck_;
					paintInfo[3] = SCR_HEAD_DIR;
					paintInfo[4] = 0;
				} else {
					bool up = script[0] == SCR_CLIMB_UP;
					if(up){
						paintInfo[6] -= script[2];
					} else {
						paintInfo[6] += script[2];
					}
					// When not flying, climbing up below the top deck draws just over the chip one
					// deck above (its depth_ + 1). Climbing down, or climbing up on the top deck,
					// raises depth by one full 50,000,000 deck step.
					if(Check(FLAG_FLY) == false){
						if(script[0] == SCR_CLIMB_UP && deck_ + 1 < map_.deck_.Length){
							MapChip up1 = map_.GetMapChip(deck_ + 1, x_, y_);
							if(up1 != null){
								depth = up1.depth_ + 1;
							}
						} else {
							depth += 1000000 * 50;
						}
					}
					paintInfo[2] = depth;
					paintInfo[3] = SCR_HEAD_DIR;
					if(up){
						// Climbing up animates from script[3] divided by the sequence's ticks per
						// frame (BODY_PARAMS[..][1]), then wraps into its frame count.
						paintInfo[4] = script[3] / AppData.BODY_PARAMS[SCR_HEAD_DIR][1] % apdat_.resBody_.seb[SCR_HEAD_DIR].GetMaxFrame();
					} else {
						paintInfo[4] = 0;
					}
				}
			} else {
				MapChip mapChip = map_.GetMapChip(deck_, x_, y_);
				// With no chip under the Human nothing is drawn: paintNum_ becomes 0 and the
				// method returns before the head position or excursion rows are touched.
				if(mapChip == null){
					paintNum_ = 0;
					return;
				}
				paintInfo[2] = mapChip.GetDepth(drawHeight + map_.GetDeckHeight(deck_));

				// Sequences 5 to 8 are the walking set, one per dir_. The trunk and shiver code
				// below relies on this 5 + dir_ layout.
				paintInfo[3] = 5 + dir_;
				paintInfo[4] = frame_;

				// On a finished model-117 chip, depth is raised by half a deck step (25,000,000)
				// unless the Human is on the destination deck of an atrium move. Example: from
				// deck 1 to deck 3, deck_ 3 gets no raise and deck_ 1 does.
				if(mapChip.GetModelId() == 117 && mapChip.IsConstructing() == false){
					if((atriumFromDeck_ < atriumToDeck_ && atriumToDeck_ == deck_)
					   || (atriumFromDeck_ > atriumToDeck_ && atriumFromDeck_ == deck_)){
					} else {
						paintInfo[2] += 1000000 * 25;
					}
				}
				// For type_ 2 the body uses the character's head_ sequence from resVehicle_,
				// advancing one frame per 10 ticks. A second row one depth below the body is
				// added, with frame 0 and a sequence chosen by character id. Ids other than 3 to 8
				// keep head_. This path skips the try block, so none of the wraps or overlays
				// below it apply.
				if(type_ == 2){
					paintInfo[3] = character.head_;
					paintInfo[4] = frame_ / 10 % apdat_.resVehicle_.seb[paintInfo[3]].GetMaxFrame();
					paintInfo[2] += 100;

					JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[PAINT_INDEX], 0, paintInfo_[0].Length);
					paintInfo_[PAINT_INDEX][2] = paintInfo[2] - 1;
					paintInfo_[PAINT_INDEX][4] = 0;
					if(character.id_ == 3){
						paintInfo_[PAINT_INDEX][3] = 1;
					}
					if(character.id_ == 4 || character.id_ == 5){
						paintInfo_[PAINT_INDEX][3] = 4;
					}
					if(character.id_ == 6 || character.id_ == 7){
						paintInfo_[PAINT_INDEX][3] = 7;
					}
					if(character.id_ == 8){
						paintInfo_[PAINT_INDEX][3] = 9;
					}
					PAINT_INDEX++;
				}
				else {
					// Any exception from here on is logged and the rest of the block is skipped,
					// including the frame wrap and the trunk overlay. Rows counted so far stay in
					// paintNum_.
					try {
						// A set overwriteSeb_ forces the sequence and bypasses every script and
						// state rule. The frame stays frame_ and is wrapped later.
						if(overwriteSeb_ != -1){
							paintInfo[3] = overwriteSeb_;
						}
						else {
							// node is the visited model's node for visitNode_, or null when there
							// is no visit_ or the index is past the node array. Nearly every case
							// below adds node[5] and node[6] to the position and node[7] to the
							// depth.
							int[] node = null;
							if(visit_ != null){
								data.ChipModel chipModel = visit_.model_;
								if(visitNode_ < chipModel.nodes_.Length){
									node = chipModel.nodes_[visitNode_];
								}
							}

							// With no script, scriptId is -1 and the default case runs.
							// scriptFrame is script[1] only when the script has more than one
							// element, otherwise 0.
							int[] script = GetFirstScript();
							int scriptId = -1;
							int scriptFrame = 0;
							if(script != null){
								scriptId = script[0];
								if(1 < script.Length){
									scriptFrame = script[1];
								}
							}

							int index;
							int idx;
							switch(scriptId){
							// Frame 1 before tick 10, frame 2 before 14, then it alternates 4 and
							// 5 every 5 ticks: tick 19 gives 5 and tick 24 gives 4. order_ is
							// taken from script[5].
							case 34:
								paintInfo[3] = 13 + dir_;
								if(scriptFrame < 10){
									paintInfo[4] = 1;
								} else if(scriptFrame < 14){
									paintInfo[4] = 2;
								} else {
									paintInfo[4] = 4 + (scriptFrame - 14) / 5 % 2;
								}

								order_ = script[5];
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 35:
								// Named constants such as SCR_DANCE_SINGLE serve here only as tick
								// thresholds, so their values also set the timing.
								paintInfo[3] = SCR_DRINK + dir_;
								if(scriptFrame < 15){
									paintInfo[4] = 0;
								} else if(scriptFrame < SCR_DANCE_SINGLE){
									paintInfo[4] = 1;
								} else {
									paintInfo[4] = 2;
								}

								order_ = script[5];
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 79:
								paintInfo[3] = SCR_CHIMPAN_STAND_BANANA;
								if(scriptFrame < 10){
									paintInfo[4] = 0;
								} else if(scriptFrame < SCR_ESTIMATION){
									paintInfo[4] = 2;
								} else if(scriptFrame < SCR_POKER){
									paintInfo[4] = 3;
								} else if(scriptFrame < SCR_AURA){
									paintInfo[4] = 4;
								} else if(scriptFrame < SCR_CHIMPAN_SIT_BANANA){
									paintInfo[4] = 5;
								} else {
									paintInfo[4] = 0;
								}

								order_ = script[5];
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}

								// The sunglasses row is drawn one depth above the body. Its frame
								// is the character's sunglasses_ value, not an animation frame.
								if(character.sunglasses_ != -1){
									JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[PAINT_INDEX], 0, paintInfo_[0].Length);
									paintInfo_[PAINT_INDEX][0] = 4;
									paintInfo_[PAINT_INDEX][2] = paintInfo[2] + 1;
									paintInfo_[PAINT_INDEX][3] = SCR_BRIRILIN_STAND_SLEEP;
									paintInfo_[PAINT_INDEX][4] = character.sunglasses_;
									PAINT_INDEX++;
								}
								break;
							case 44:
								paintInfo[3] = SCR_ASCEND_DESCENT;
								index = 0;
								// Each test adds to index, so the thresholds add up to 18, 36, 40,
								// 42, 44, 46, 48 and 50, then 60. Example: scriptFrame 41 falls
								// under 42 and shows frame 5. From tick 60 on it shows frame 2.
								if(scriptFrame < (index += 18)){
									paintInfo[4] = 2;
								} else if(scriptFrame < (index += 18)){
									paintInfo[4] = 3;
								} else if(scriptFrame < (index += 4)){
									paintInfo[4] = 4;
								} else if(scriptFrame < (index += 2)){
									paintInfo[4] = 5;
								} else if(scriptFrame < (index += 2)){
									paintInfo[4] = 6;
								} else if(scriptFrame < (index += 2)){
									paintInfo[4] = 7;
								} else if(scriptFrame < (index += 2)){
									paintInfo[4] = 8;
								} else if(scriptFrame < (index += 2)){
									paintInfo[4] = 9;
								} else if(scriptFrame < (index += 10)){
									paintInfo[4] = 3;
								} else {
									paintInfo[4] = 2;
								}

								order_ = script[5];
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 45:
								// Unlike most cases, this one leaves order_ unchanged.
								paintInfo[3] = SCR_ROPE;
								index = 0;
								if(scriptFrame < (index += 5)){
									paintInfo[4] = 1;
								} else if(scriptFrame < (index += SCR_DECK_CHANGE)){
									paintInfo[4] = 2;
								} else if(scriptFrame < (index += 5)){
									paintInfo[4] = 1;
								} else {
									paintInfo[4] = 0;
								}

								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 46:
								paintInfo[3] = SCR_CLIMB_UP;
								{
									int scrDeck = script[1];
									index = 0;
									if(scriptFrame < (index += 1)){
										paintInfo[4] = 0;
									} else if(scriptFrame < (index += 4)){
										paintInfo[4] = 1;
									} else if(scriptFrame < (index += 5)){
										paintInfo[4] = 2;
									} else {
										paintInfo[4] = 0;
									}

									if(node != null){
										paintInfo[5] += node[5];
										paintInfo[6] += node[6];
										paintInfo[2] += node[7];
									}
									break;
								}
							case 36:
								// The thresholds hold only while the constants keep ascending
								// above 20; past the last one the frame drops back to 0.
								paintInfo[3] = SCR_DANCE_SINGLE;
								if(scriptFrame < 5){
									paintInfo[4] = 0;
								} else if(scriptFrame < 10){
									paintInfo[4] = 1;
								} else if(scriptFrame < 20){
									paintInfo[4] = 2;
								} else if(scriptFrame < SCR_DANCE_SINGLE){
									paintInfo[4] = 3;
								} else if(scriptFrame < SCR_SET_NODE_ARG){
									paintInfo[4] = 4;
								} else {
									paintInfo[4] = 0;
								}

								order_ = script[5];
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 37:
								// Only the sequence changes; the frame is still frame_ and is
								// wrapped at the end of the try block.
								paintInfo[3] = SCR_POKER;
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 38:
								paintInfo[3] = SCR_EXCHANGE_CHECK + dir_;
								if(scriptFrame < 6){
									paintInfo[4] = 0;
								} else if(scriptFrame < 10){
									paintInfo[4] = 2;
								} else if(scriptFrame < 12){
									paintInfo[4] = 1;
								} else if(scriptFrame < 20){
									paintInfo[4] = 2;
								} else {
									paintInfo[4] = 0;
								}
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 39:
								// Ticks map to frames 0, 1, 0, 2, 3, 4, then three single-tick
								// frames 5 to 7, and frame 8 from then on.
								paintInfo[3] = SCR_PAY_VISIT_SATISFACTION;
								index = 0;
								if(scriptFrame < (index += 10)){
									paintInfo[4] = 0;
								} else if(scriptFrame < (index += 10)){
									paintInfo[4] = 1;
								} else if(scriptFrame < (index += 15)){
									paintInfo[4] = 0;
								} else if(scriptFrame < (index += 5)){
									paintInfo[4] = 2;
								} else if(scriptFrame < (index += 5)){
									paintInfo[4] = 3;
								} else if(scriptFrame < (index += SCR_ESTIMATION)){
									paintInfo[4] = 4;
								} else if(scriptFrame < (index += 1)){
									paintInfo[4] = 5;
								} else if(scriptFrame < (index += 1)){
									paintInfo[4] = 6;
								} else if(scriptFrame < (index += 1)){
									paintInfo[4] = 7;
								} else {
									paintInfo[4] = 8;
								}
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 74:
								paintInfo[3] = SCR_EXCURSION_WAIT;
								index = 0;
								if(scriptFrame < (index += 10)){
									paintInfo[4] = 0;
								} else if(scriptFrame < (index += 10)){
									paintInfo[4] = 1;
								} else if(scriptFrame < (index += 15)){
									paintInfo[4] = 0;
								} else if(scriptFrame < (index += 5)){
									paintInfo[4] = 2;
								} else if(scriptFrame < (index += 5)){
									paintInfo[4] = 3;
								} else if(scriptFrame < (index += SCR_ESTIMATION)){
									paintInfo[4] = 4;
								} else if(scriptFrame < (index += 1)){
									paintInfo[4] = 5;
								} else if(scriptFrame < (index += 10)){
									paintInfo[4] = 6;
								} else {
									// After frame 6's window the sequence switches to
									// SCR_IMPRESSION. index keeps growing from the earlier
									// windows, so this phase is timed from the end of the first
									// phase.
									paintInfo[3] = SCR_IMPRESSION;
									if(scriptFrame < (index += 5)){
										paintInfo[4] = 0;
									} else if(scriptFrame < (index += 5)){
										paintInfo[4] = 1;
									} else {
										paintInfo[4] = 2 + (scriptFrame - index) / 4 % 2;
									}
								}
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 75:
								paintInfo[3] = SCR_EXCURSION_RESULT;
								index = 0;
								if(scriptFrame < (index += 5)){
									paintInfo[4] = 0;
								} else if(scriptFrame < (index += 5)){
									paintInfo[4] = 1;
								} else {
									// After tick 10 the frame alternates 2 and 3 every 4 ticks:
									// tick 14 gives 3 and tick 18 gives 2. This case also lifts
									// the node offset by 3 pixels.
									paintInfo[4] = 2 + (scriptFrame - index) / 4 % 2;
								}
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6] - 3;
									paintInfo[2] += node[7];
								}
								break;
							case 76:
								paintInfo[3] = SCR_IMPRESSION;
								index = 0;
								if(scriptFrame < (index += 5)){
									paintInfo[4] = 0;
								} else if(scriptFrame < (index += 5)){
									paintInfo[4] = 1;
								} else {
									paintInfo[4] = 2 + (scriptFrame - index) / 4 % 2;
								}
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 78:
								paintInfo[3] = SCR_CHIMPAN_SIT_BANANA;
								if(scriptFrame < 10){
									paintInfo[4] = 0;
								} else if(script[2] - 10 <= scriptFrame){
									paintInfo[4] = 3;
								} else {
									paintInfo[4] = 1 + (scriptFrame - 10) / 8 % 2;
								}

								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6] - 3;
									paintInfo[2] += node[7];
								}
								break;
							case 77:
								paintInfo[3] = SCR_CHIMPAN_GOLF;
								if(scriptFrame < 10){
									paintInfo[4] = 0;
								} else if(script[2] - 10 <= scriptFrame){
									paintInfo[4] = 3;
								} else {
									paintInfo[4] = 1 + (scriptFrame - 10) / 8 % 2;
								}

								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 40:
								paintInfo[3] = 5 + dir_;
								// index is the frame_ value stored in slot 4 above, not the script
								// tick. Each window turns the body to another direction for two
								// ticks at a time: idx 3 with dir_ 3 gives 5 + (3 + 2) % 4 = 6.
								// Past idx 6 the sequence stays 5 + dir_, and frame 0 is held for
								// the whole window.
								index = paintInfo[4];
								if(SCR_DECK_CHANGE <= index && index < SCR_VENDOR){
									// 震える演出
									idx = index - SCR_DECK_CHANGE;
									if(idx < 2){
										paintInfo[3] = 5 + (dir_ + 1) % 4;
									} else if(idx < 4){
										paintInfo[3] = 5 + (dir_ + 2) % 4;
									} else if(idx < 6){
										paintInfo[3] = 5 + (dir_ + 3) % 4;
									}
									paintInfo[4] = 0;
								}
								if(SCR_INVITE_FINISH <= index && index < SCR_EXCURSION_RESULT){
									// 震える演出
									idx = index - SCR_INVITE_FINISH;
									if(idx < 2){
										paintInfo[3] = 5 + (dir_ + 3) % 4;
									} else if(idx < 4){
										paintInfo[3] = 5 + (dir_ + 2) % 4;
									} else if(idx < 6){
										paintInfo[3] = 5 + (dir_ + 1) % 4;
									}
									paintInfo[4] = 0;
								}
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 41:
								paintInfo[3] = 5 + dir_;
								// Before script tick 20 nothing changes. After it, the residue of
								// idx modulo SCR_AURA decides: the listed residues keep the
								// walking sequence, and every other residue shows SCR_IDLE + dir_,
								// frame 1.
								idx = script[1] - 20;
								int high = idx % SCR_AURA;
								if(idx < 0){
								} else if(high == 0
								          || high == 1
								          || high == 2
								          || high == SCR_POKER
								          || high == SCR_ROULETTE
								          || high == SCR_VISIT){
								} else if(high == 15
								          || high == 16
								          || high == 17
								          || high == SCR_DECK_CHANGE
								          || high == SCR_MAP_CHANGE
								          || high == 32){
								} else {
									paintInfo[3] = SCR_IDLE + dir_;
									paintInfo[4] = 1;
								}
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 42:
								if(dir_ == 1 || dir_ == 0){
									paintInfo[3] = SCR_ROULETTE;
								} else {
									paintInfo[3] = SCR_VISIT;
								}
								idx = 5;
								// Directions 0 and 1 use SCR_ROULETTE and the others SCR_VISIT.
								// From tick 5 the cycle repeats every SCR_DECK_CHANGE ticks:
								// frames 0 to 3 for two ticks each, frame 4 for five, then 0.
								// Example: ak 5 shows frame 2.
								int ak = script[1] - idx;
								paintInfo[4] = 0;
								if(ak >= 0){
									ak %= SCR_DECK_CHANGE;
									index = 0;
									if(ak < (index += 2)){
										paintInfo[4] = 0;
									} else if(ak < (index += 2)){
										paintInfo[4] = 1;
									} else if(ak < (index += 2)){
										paintInfo[4] = 2;
									} else if(ak < (index += 2)){
										paintInfo[4] = 3;
									} else if(ak < (index += 5)){
										paintInfo[4] = 4;
									} else {
										paintInfo[4] = 0;
									}
								}
								
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 43:
								if(dir_ == 1 || dir_ == 0){
									paintInfo[3] = SCR_ROULETTE;
								} else {
									paintInfo[3] = SCR_VISIT;
								}
								idx = 8;
								// Same cycle as above but from tick 8, started 12 ticks later when
								// queueBaseNode_ is 1, and repeating every SCR_SATISFACTION ticks.
								ak = scriptFrame - idx;
								if(queueBaseNode_ == 1){
									ak -= 12;
								}
								paintInfo[4] = 0;
								if(ak >= 0){
									ak %= SCR_SATISFACTION;
									index = 0;
									if(ak < (index += 2)){
										paintInfo[4] = 0;
									} else if(ak < (index += 2)){
										paintInfo[4] = 1;
									} else if(ak < (index += 2)){
										paintInfo[4] = 2;
									} else if(ak < (index += 2)){
										paintInfo[4] = 3;
									} else if(ak < (index += 5)){
										paintInfo[4] = 4;
									} else {
										paintInfo[4] = 0;
									}
								}
								
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 51:
								// Frame 1 of SCR_DANCE_PAIR + dir_ is shown only inside the tick
								// window; outside it the body falls back to 1 + dir_, frame 0.
								if(15 <= scriptFrame && scriptFrame < SCR_ESTIMATION){
									paintInfo[3] = SCR_DANCE_PAIR + dir_;
									paintInfo[4] = 1;
								} else {
									paintInfo[3] = 1 + dir_;
									paintInfo[4] = 0;
								}
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							case 52:
								if(1 <= scriptFrame && scriptFrame < 8){
									paintInfo[3] = SCR_DANCE_PAIR + dir_;
									paintInfo[4] = 1;
								} else if(SCR_DRINK <= scriptFrame && scriptFrame < SCR_POKER){
									paintInfo[3] = SCR_DANCE_PAIR + dir_;
									paintInfo[4] = 1;
								} else {
									// Outside the two windows the walking sequence is kept, with
									// frame 0.
									paintInfo[4] = 0;
								}
								if(node != null){
									paintInfo[5] += node[5];
									paintInfo[6] += node[6];
									paintInfo[2] += node[7];
								}
								break;
							default:
								// The default case is chosen by state_. Animated sequences advance
								// one frame every BODY_PARAMS[seq][1] ticks of frame_.
								if(state_ == 17 && script_.Size() == 0){
									paintInfo[3] = SCR_CHECK_IN;
									paintInfo[4] = frame_ / AppData.BODY_PARAMS[SCR_CHECK_IN][1] % apdat_.resBody_.seb[SCR_CHECK_IN].GetMaxFrame();
								} else if(state_ == 13){
									paintInfo[3] = SCR_SATISFACTION;
									paintInfo[4] = frame_ / AppData.BODY_PARAMS[SCR_SATISFACTION][1] % apdat_.resBody_.seb[SCR_SATISFACTION].GetMaxFrame();
								} else if(state_ == 14){
									paintInfo[4] = 0;
									// In state 14 the body holds frame 0 of its current sequence
									// unless the saved value at ints[SCR_POKER] is 5, 6 or 7.
									int c = apdat_.save_.ints[SCR_POKER];
									if(c == 7 || c == 5 || c == 6) {
										paintInfo[3] = SCR_SATISFACTION;
										paintInfo[4] = frame_ / AppData.BODY_PARAMS[SCR_SATISFACTION][1] % apdat_.resBody_.seb[SCR_SATISFACTION].GetMaxFrame();
									}
								} else if(state_ == 12){
									paintInfo[4] = 0;
									if(type_ == 1){
										if(0 <= frame_ && frame_ < 10){
											paintInfo[3] = SCR_TENNIS_PAIR;
											paintInfo[4] = 1;
										}
										if(SCR_DECK_CHANGE <= frame_ && frame_ < SCR_DANCE_SINGLE){
											paintInfo[3] = SCR_TENNIS_PAIR;
											paintInfo[4] = 1;
										}
									} else {
										if(5 <= frame_ && frame_ < 15){
											paintInfo[3] = SCR_DANCE_PAIR;
											paintInfo[4] = 2;
										}
										if(SCR_ESTIMATION <= frame_ && frame_ < SCR_DRINK){
											paintInfo[3] = SCR_DANCE_PAIR;
											paintInfo[4] = 2;
										}
										if(SCR_TENNIS_PAIR <= frame_){
											paintInfo[3] = SCR_NODE_QUEUE;
											paintInfo[4] = 0;
										}
										// Two extra rows with sequence 86 are placed 6 right and
										// 12 up, one depth below the body, during two frame_
										// windows. Example: frame_ 5 gives frame 1 at +7, -13,
										// because frame_ under 7 nudges it one more pixel.
										if(0 < frame_ && frame_ < 15){
											JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[PAINT_INDEX], 0, paintInfo_[0].Length);
											paintInfo_[PAINT_INDEX][0] = 4;
											paintInfo_[PAINT_INDEX][5] = paintInfo_[PAINT_INDEX][5] + 6;
											paintInfo_[PAINT_INDEX][6] = paintInfo_[PAINT_INDEX][6] - 12;
											paintInfo_[PAINT_INDEX][2] = paintInfo[2] - 1;
											paintInfo_[PAINT_INDEX][3] = 86;
											paintInfo_[PAINT_INDEX][4] = 1;

											if(frame_ < 7){
												paintInfo_[PAINT_INDEX][5] += 1;
												paintInfo_[PAINT_INDEX][6] -= 1;
											}
											PAINT_INDEX++;
										}
										if(SCR_ESTIMATION < frame_ && frame_ < SCR_DANCE_SINGLE){
											JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[PAINT_INDEX], 0, paintInfo_[0].Length);
											paintInfo_[PAINT_INDEX][0] = 4;
											paintInfo_[PAINT_INDEX][5] = paintInfo_[PAINT_INDEX][5] + 6;
											paintInfo_[PAINT_INDEX][6] = paintInfo_[PAINT_INDEX][6] - 12;
											paintInfo_[PAINT_INDEX][2] = paintInfo[2] - 1;
											paintInfo_[PAINT_INDEX][3] = 86;
											paintInfo_[PAINT_INDEX][4] = 0;

											if(32 <= frame_){
												paintInfo_[PAINT_INDEX][5] += 1;
												paintInfo_[PAINT_INDEX][6] -= 1;
											}
											PAINT_INDEX++;
										}
									}
								} else if(state_ == 4){
									if(home_ != null){
										data.ChipModel chipModel = home_.model_;
										// A BODY_PARAMS[v][2] other than -1 turns the node's
										// sequence into a base plus dir_. The position and depth
										// come from the home model's first node table entry.
										node = chipModel.nodeTable_[0][0];
										int v = node[8];
										if(AppData.BODY_PARAMS[v][2] != -1){
											v = AppData.BODY_PARAMS[v][2] + dir_;
										}
										paintInfo[3] = v;
										paintInfo[5] += node[5];
										paintInfo[6] += node[6];
										paintInfo[2] += node[7];
										paintInfo[4] = 0;
									}
								} else if((state_ == 3 || scriptId == SCR_VISIT) && visit_ != null){
									data.ChipModel chipModel = visit_.model_;
									// The visit time is visitTime_, or the script tick when the
									// script is SCR_VISIT. The frame is that time divided by the
									// sequence's ticks per frame, and the final wrap turns it into
									// a loop.
									int time = visitTime_;
									if(scriptId == SCR_VISIT){
										time = scriptFrame;
									}

									if(node != null){
										int nodeBodyParam = node[8];
										if(AppData.BODY_PARAMS[nodeBodyParam][2] != -1){
											nodeBodyParam = AppData.BODY_PARAMS[nodeBodyParam][2] + dir_;
										}

										// Model-specific sequence overrides come after the
										// direction mapping, so an override ignores dir_.
										if(chipModel.id_ == 136 && 8 <= time){
											nodeBodyParam = SCR_GOLF;
										}
										if(chipModel.id_ == SCR_INVITE_FINISH && 5 <= time && time < chipModel.useTime_ - 10){
											nodeBodyParam = SCR_CLIMB_DOWN;
										}
										if(chipModel.id_ == SCR_EMBARK && !character.IsChimpan() && !character.IsBririlin()){
											nodeBodyParam = SCR_EMBARK;
										}

										paintInfo[3] = nodeBodyParam;
										paintInfo[5] += node[5];
										paintInfo[6] += node[6];
										paintInfo[2] += node[7];
										paintInfo[4] = time / AppData.BODY_PARAMS[nodeBodyParam][1];

										if(chipModel.id_ == SCR_SET_QUEUE && Check(FLAG_POKER)){
											paintInfo[3] = SCR_ROPE;
											paintInfo[4] = 2;
										}
										// On model 138 the override is on for 6 ticks and off for
										// 6 ticks (time / 6 % 2 == 0) while time is in range.
										if(chipModel.id_ == 138 && SCR_TENNIS_PAIR <= time && time < 180 && time / 6 % 2 == 0){
											paintInfo[3] = SCR_EXCHANGE_CHECK;
											paintInfo[4] = 2;
										}
									}

									// The sunglasses row is tested against the final sequence, so
									// it also follows the node and model overrides above.
									if(paintInfo[3] == SCR_ESTIMATION && character.sunglasses_ != -1){
										JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[PAINT_INDEX], 0, paintInfo_[0].Length);
										paintInfo_[PAINT_INDEX][0] = 4;
										paintInfo_[PAINT_INDEX][2] = paintInfo[2] + 1;
										paintInfo_[PAINT_INDEX][3] = SCR_BRIRILIN_STAND_SLEEP;
										paintInfo_[PAINT_INDEX][4] = character.sunglasses_;
										PAINT_INDEX++;
									}
								} else if(state_ == 5){
									int time = visitTime_;
									if(scriptId == SCR_VISIT){
										time = scriptFrame;
									}
									if(node != null){
										int nodeBodyParam = node[8];
										if(AppData.BODY_PARAMS[nodeBodyParam][2] != -1){
											nodeBodyParam = AppData.BODY_PARAMS[nodeBodyParam][2] + dir_;
										}

										paintInfo[3] = nodeBodyParam;
										paintInfo[5] += node[5];
										paintInfo[6] += node[6];
										paintInfo[2] += node[7];
										paintInfo[4] = time / AppData.BODY_PARAMS[nodeBodyParam][1];
									}
								} else if(state_ == 19){
									// Once visitTime_ reaches the threshold, directions 0 and 1
									// show sequence 10 and the others 11, both at frame 0.
									if(visitTime_ >= SCR_DANCE_SINGLE){
										paintInfo[3] = 11;
										if(dir_ == 0 || dir_ == 1){
											paintInfo[3] = 10;
										}
										paintInfo[4] = 0;
									}
								} else if(state_ == 7){
									paintInfo[3] = SCR_CHECK_IN;
									paintInfo[4] = frame_ / AppData.BODY_PARAMS[paintInfo[3]][1];
								} else if(state_ == 0 && mapChip != null && !mapChip.IsConstructing()){
									int modelId = mapChip.GetModelId();
									// Positions are compared in top-view space. The Human's point
									// must fall inside a rectangle derived from the chip's
									// footprint (size width and height) before the standing
									// sequence 17 + dir_ is used.
									if(modelId == 132){
										data.ChipModel chipModel = mapChip.GetModel();
										int[] point = apdat_.TransormTopView((int)x_, (int)y_);
										int rnX_ = point[0];
										int rnY_ = point[1];

										point = apdat_.GetIsometric(mapChip.xi_, mapChip.yi_);
										point = apdat_.TransormTopView(point[0] + SCR_CHECK_IN, point[1] + SCR_IDLE);

										int width = SCR_SMOKE * chipModel.sizeWidth_;
										int height = SCR_IDLE * chipModel.sizeHeight_;
										if(BririlinMath.CheckHitPointRect(rnX_, rnY_, point[0] - width + 15, point[1] - height + 4, width - SCR_DECK_CHANGE, height - 12)){
											paintInfo[3] = 17 + dir_;
											paintInfo[4] = frame_ / AppData.BODY_PARAMS[paintInfo[3]][1];
										}
									} else if(modelId == 131){
										int[] data = apdat_.GetIsometric(mapChip.xi_, mapChip.yi_);
										int xnx = data[0] + SCR_CHECK_IN - (int)x_;
										int eny = data[1] - 1 - (int)y_;
										// The x distance is rescaled before an ellipse test with
										// radius 12 (144 = 12 × 12). Example: a scaled xnx of 5
										// and eny of 10 give 125, which is inside.
										xnx = xnx * SCR_IDLE / SCR_VISIT;
										
										if(xnx * xnx + eny * eny < 144){
											paintInfo[3] = 17 + dir_;
											paintInfo[4] = frame_ / AppData.BODY_PARAMS[paintInfo[3]][1];
										}
									}
								}
								break;
							}
						}
						
						// Every path through the try block ends here. The frame is wrapped into
						// the chosen sequence's frame count in resBody_: frame 9 in a 4-frame
						// sequence becomes 1.
						paintInfo[4] = paintInfo[4] % apdat_.resBody_.seb[paintInfo[3]].GetMaxFrame();

						// Only sequence 3 passes this test; it gets a duplicate row two depth
						// steps above the body.
						if(3 <= paintInfo[3] && paintInfo[3] <= 3){
							JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[PAINT_INDEX], 0, paintInfo_[0].Length);
							paintInfo_[PAINT_INDEX][2] = paintInfo[2] + 2;
							paintInfo_[PAINT_INDEX][3] = 3 + (paintInfo[3] - 3);
							PAINT_INDEX++;
						}

						// Walking sequences 5 to 8 and 1 to 4 map to trunk body 0 to 3. Bodies 2
						// and 3 draw the trunk two steps above the body and the others two steps
						// below. The trunk row also copies the body's frame.
						if(Check(FLAG_TRUNK)){
							int trunkBody = -1;
							if(5 <= paintInfo[3] && paintInfo[3] <= 8){
								trunkBody = paintInfo[3] - 5;
							}
							if(1 <= paintInfo[3] && paintInfo[3] <= 4){
								trunkBody = paintInfo[3] - 1;
							}

							if(trunkBody != -1){
								JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[PAINT_INDEX], 0, paintInfo_[0].Length);
								paintInfo_[PAINT_INDEX][0] = 4;
								if(trunkBody == 2 || trunkBody == 3){
									paintInfo_[PAINT_INDEX][2] = paintInfo[2] + 2;
								} else {
									paintInfo_[PAINT_INDEX][2] = paintInfo[2] - 2;
								}
								paintInfo_[PAINT_INDEX][3] = SCR_ASCEND_DESCENT + trunkBody;
								PAINT_INDEX++;
							}
						}

						// The shift happens after the wrap and after the overlays were copied, so
						// overlay rows keep the unshifted sequence and the frame was wrapped
						// against the old one.
						if(character.id_ == 2 && followers_ != null && followers_.Size() > 0){
							paintInfo[3] += SCR_ESTIMATION;
						}
					} catch(Exception) {
						// The log line records the character name, state_ and the first script id,
						// or -1 when there is no script.
						Log.Info(GetCharacter().name_ + ":" + state_ + ","
						         + (GetFirstScript() != null ? GetFirstScript()[0] : -1), null);
					}
				}
			}
			
			// Applied to every row counted so far, so rows from the character-9, state-16 and
			// general paths all get the map offset exactly once.
			int[] offset = map_.GetOffset();
			for(int i = 0; i < PAINT_INDEX; i++){
				paintInfo_[i][5] += offset[0];
				paintInfo_[i][6] += offset[1];
			}
			if(type_ != 2) {
				// Uses the first sprite of row 0's frame whose kind is 0 or 1. The head point
				// subtracts the caller offset but keeps the map offset, and headTopY_ is raised by
				// 6 plus the character's height_. If no sprite matches, the previous head values
				// stay.
				foreach(int[] sprite in apdat_.resBody_.seb[paintInfo[3]].GetSprites(paintInfo[4])) {
					if(sprite[1] == 0 || sprite[1] == 1) {
						headCenterX_ = paintInfo[5] - offsetX + sprite[6] + sprite[4] / 2;
						headTopY_ = paintInfo[6] - offsetY + sprite[7] + sprite[5] / 2 - 6 - GetCharacter().height_;
						break;
					}
				}
			}
			if(excursionResult_ != null && excursionResult_[1] != -1){
				// The two excursion rows are placed at the head point, with offsetX/Y added back;
				// they get no second map offset because the head point already holds it. The first
				// shows sequence 105 with frame dir_ at depth + 1.
				JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[PAINT_INDEX], 0, paintInfo_[0].Length);
				paintInfo_[PAINT_INDEX][0] = 4;
				paintInfo_[PAINT_INDEX][2] = paintInfo[2] + 1;
				paintInfo_[PAINT_INDEX][3] = 105;
				paintInfo_[PAINT_INDEX][4] = dir_;
				paintInfo_[PAINT_INDEX][5] = headCenterX_ + offsetX;
				paintInfo_[PAINT_INDEX][6] = headTopY_ + offsetY + 3;
				PAINT_INDEX += 1;

				// The second row copies the first and sits one depth higher. Its frame follows the
				// game loop counter in resGame_, not frame_.
				JSystem.Arraycopy(paintInfo_[PAINT_INDEX - 1], 0, paintInfo_[PAINT_INDEX], 0, paintInfo_[PAINT_INDEX].Length);
				paintInfo_[PAINT_INDEX][2] += 1;
				paintInfo_[PAINT_INDEX][3] = 106;
				paintInfo_[PAINT_INDEX][4] = apdat_.frmGame_.loopCounter_ % apdat_.resGame_.seb[106].GetMaxFrame();
				PAINT_INDEX += 1;
			}
			// paintNum_ is published last, so a reader sees only rows that were fully written in
			// this call.
			paintNum_ = PAINT_INDEX;
		}
	}
}
