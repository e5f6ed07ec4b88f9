/*
 * Runs a small integer script language against the game state held in AppData, tests condition
 * terms, maps scripts to numeric delay ids and back, and queues and draws short-lived visual
 * effects. ExecuteScript reads the first element of a script as an opcode, fills argument
 * placeholders from argi, then changes save_ counters or the item, chip, character and country
 * tables, or builds a SubForm and pushes it onto the FormManager stack. CheckTermScript measures
 * one quantity per term and tests it against an optional inclusive range. GetDelayId and
 * GetDelayScript encode a script's owner as a thousands block plus a row, so for rows under 1000
 * each undoes the other. The AddEffect methods append int arrays to effect_ whose first slot is
 * the effect type, and DrawEffect and DrawEffect2 read those same slot layouts back, so the two
 * sides must change together.
 */
using data;
using form;
using game;
using java;
using java.lang;
using java.util;
using bririlin.common.cfg;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using System;

namespace main {
	public partial class AppData {
		/// <summary>
		/// Executes one script line. scr[0] is the opcode and scr[1..] are its operands. Returns
		/// the form this call created or got from ExecEvent or DiplomaticRelations, or null when
		/// the opcode makes no form; an unknown opcode changes nothing and returns null.
		/// </summary>
		public form.SubForm ExecuteScript(int[] scr, bool popup, string args, int[] argi, int[][] script) {
			if (scr == null || scr.Length == 0) {
				return null;
			}
			form.SubForm subForm = null;
			int op = scr[0];
			// The work happens on a copy, so the caller's array keeps its placeholders and can run
			// again with other arguments.
			int[] resolved = new int[scr.Length];
			global::java.lang.JSystem.Arraycopy(scr, 0, resolved, 0, resolved.Length);
			for (int i = 1; i < resolved.Length; i++) {
				// Values from int.MinValue up to int.MinValue + 99 are placeholders for
				// argi[0..99]; for example -2147483646 gives argIndex 2, so the operand becomes
				// argi[2].
				if (resolved[i] <= -2147483549) {
					int argIndex = resolved[i] - -2147483648;
					// In debug builds these checks only show an error dialog; the lookup below
					// still runs afterwards.
					if (global::bririlin.common.cfg.Config.DEBUG) {
						if (argi == null) {
							Dialog dialog = new Dialog(0, "ｴﾗｰ");
							dialog.SetText("スクリプトの実行に失敗しました。整数引数への参照が null です。");
							dialog.Show();
						} else if (argi.Length <= argIndex) {
							Dialog dialog2 = new Dialog(0, "ｴﾗｰ");
							dialog2.SetText("スクリプトの実行に失敗しました。整数引数への参照番号が範囲外です。" + argIndex + "/" + argi.Length);
							dialog2.Show();
						}
					}
					resolved[i] = argi[argIndex];
				}
			}
			scr = resolved;
			switch (op) {
			// Operand 1 is a signed amount. A negative value records report kind 1 and subtracts
			// the magnitude, and a positive value records kind 0 and adds it; for example -500
			// gives AddReport(1, 6, 500) and SubMoney(500).
			case 0: {
				int dlgid = 6;
				if (2 < scr.Length && scr[2] == 1) {
					dlgid = 5;
				}
				if (scr[1] < 0) {
					AddReport(1, 6, -scr[1]);
				} else {
					AddReport(0, 6, scr[1]);
				}
				if (scr[1] < 0) {
					SubMoney(-scr[1]);
				} else {
					AddMoney(scr[1]);
				}
				break;
			}
			case 1:
				subForm = ExecEvent(scr[1], args, argi);
				break;
			case 2:
				// Operands from index 2 on are stringTable_ indices. Each entry gets the incoming
				// args substituted, and the results are joined with tabs to form the new args. For
				// example {2, t, 5, 9} talks with T[5] + "\t" + T[9]. Each Replace uses the
				// original args, because args is only overwritten after the loop.
				if (scr.Length > 2) {
					string joined = string.Empty;
					for (int j = 2; j < scr.Length; j++) {
						if (j != 2) {
							joined += "\t";
						}
						string entry = EventData.stringTable_[scr[j]];
						joined += StringUtil.Replace(entry, args);
					}
					args = joined;
				}
				subForm = SubForm.MakeTalkForm(scr[1], args);
				Push(subForm);
				break;
			case 3:
				// The notice dialog is pushed before the news form.
				Push(SubForm.MakeDialog(MyFormBase.LT("ｸﾙｰｽﾞｴｸｽﾌﾟﾚｽ最新号\nが発行されました")));
				subForm = SubForm.MakeNews(scr[1], args);
				Push(subForm);
				break;
			case 4:
				if (scr.Length > 2) {
					string joined = string.Empty;
					for (int j = 2; j < scr.Length; j++) {
						if (j != 2) {
							joined += "\t";
						}
						string entry = EventData.stringTable_[scr[j]];
						joined += StringUtil.Replace(entry, args);
					}
					args = joined;
				}
				// Builds args the same way as opcode 2, but the text comes from eventMsgs_[scr[1]]
				// instead of a talk id.
				subForm = SubForm.MakeEvent(eventMsgs_[scr[1]], args);
				Push(subForm);
				break;
			case 6: {
				// scr[2] is an optional count that defaults to 1.
				int count = 1;
				if (2 < scr.Length) {
					count = scr[2];
				}
				// For category 2 items the count goes to the chip model whose index is stored at
				// purchaseScript_[0][1], not to the item's stock.
				if (itemData_[scr[1]].category_ == 2) {
					haveChipModels_[itemData_[scr[1]].purchaseScript_[0][1]] += count;
				} else {
					if (itemData_[scr[1]].specialSettingFacility_ == 138) {
						if (itemData_[scr[1]].state_ == 0) {
							itemData_[scr[1]].ChangeState(1);
						}
						// This break leaves the whole switch, so these items get no stock and no
						// message; they are only switched out of state 0.
						break;
					}
					data.ItemData itemData = itemData_[scr[1]];
					itemData.stock_ = itemData.stock_ + count;
					if (itemData_[scr[1]].state_ == 0) {
						itemData_[scr[1]].ChangeState(1);
					}
				}
				// When scr[3] is 1, event 179 announces the item with name and count as
				// tab-separated args. Otherwise the popup appears only if the caller asked for
				// popups.
				if (3 < scr.Length && scr[3] == 1) {
					ExecEvent(179, itemData_[scr[1]].name_ + "\t" + JString.ValueOf(count), null);
				} else if (popup) {
					AddPopupMessage(2, MyFormBase.LT("『<co=000080><0></co>』を<1>個入手", itemData_[scr[1]].name_ + "\t" + count));
				}
				break;
			}
			case 8:
				// scr[3], when present, is the number of chips to add; otherwise one is added.
				if (3 < scr.Length) {
					haveChipModels_[scr[1]] += scr[3];
				} else {
					haveChipModels_[scr[1]]++;
				}
				// Mode 2 always pushes form 17 carrying arg1_ = 1 and the count in arg2_. With no
				// mode or mode 1, the form appears only on first acquisition (state 0). Any other
				// mode shows nothing.
				if (2 < scr.Length && scr[2] == 2) {
					data.ChipModel chipModel = chipModels_[scr[1]];
					subForm = new SubForm(17);
					subForm.chipModel_ = chipModel;
					subForm.arg1_ = 1;
					subForm.arg2_ = scr[3];
					Push(subForm);
				} else if (scr.Length <= 2 || scr[2] == 1) {
					if (chipModels_[scr[1]].state_ == 0) {
						data.ChipModel chipModel = chipModels_[scr[1]];
						subForm = new SubForm(17);
						subForm.chipModel_ = chipModel;
						Push(subForm);
					}
				}
				// The state is set only after the first-acquisition test above, so that test still
				// sees 0 on the first gain.
				chipModels_[scr[1]].ChangeState(1);
				// Event 190 runs once, for the first type 1 chip that reaches this point.
				if (!CheckAlreadyEvent(190) && chipModels_[scr[1]].type_ == 1) {
					ExecEvent(190, chipModels_[scr[1]].name_, null);
				}
				break;
			case 9:
				subForm = SubForm.MakeWait(scr[1]);
				Push(subForm);
				break;
			case 10:
				// scr[1] is a bit mask. Opcode 10 sets those bits in save_.ints[6], and opcode 11
				// clears them.
				save_.ints[6] |= scr[1];
				break;
			case 11:
				save_.ints[6] = BitUtil.Off(save_.ints[6], scr[1]);
				break;
			case 12: {
				bool flag = false;
				Vector newIds = new Vector();
				// flag ends up holding the Check(4096) result of the last listed character. Ids
				// still in state 0 are collected first and switched to state 1 in a second pass.
				for (int i = 1; i < scr.Length; i++) {
					flag = characters_[scr[i]].Check(4096);
					if (characters_[scr[i]].state_ == 0) {
						newIds.AddElement(new JInteger(scr[i]));
					}
				}
				for (int i = 0; i < newIds.Size(); i++) {
					int id = ((JInteger)newIds.ElementAt(i)).IntValue();
					characters_[id].ChangeState(1);
				}
				// Form 29 lists the newly added character ids.
				if (newIds.Size() > 0 && !flag) {
					subForm = new SubForm(29);
					subForm.list1_ = new int[newIds.Size()];
					for (int i = 0; i < subForm.list1_.Length; i++) {
						subForm.list1_[i] = ((JInteger)newIds.ElementAt(i)).IntValue();
					}
					// The script array is compared by reference with each type 1 investment's
					// successScript_. A match marks the form with arg1_ = 1.
					bool investSuccess = false;
					if (script != null) {
						for (int i = 0; i < investData_.Length && !investSuccess; i++) {
							if (investData_[i].type_ != 1) {
								continue;
							}
							if (investData_[i].successScript_ == script) {
								investSuccess = true;
							}
						}
					}
					if (investSuccess) {
						subForm.arg1_ = 1;
					}
					Push(subForm);
				}
				break;
			}
			case 15:
				// A saleNum_ of -1 is left as it is; otherwise scr[2] is added to it. The item is
				// then marked as found if it is still in state 0.
				if (2 < scr.Length && itemData_[scr[1]].saleNum_ != -1) {
					data.ItemData itemData = itemData_[scr[1]];
					itemData.saleNum_ = itemData.saleNum_ + scr[2];
				}
				if (itemData_[scr[1]].state_ == 0) {
					SetFindItem(scr[1], popup);
				}
				break;
			case 18:
				// scr[2] == 1 suppresses the popup even when the caller asked for one.
				SetFindInvest(scr[1], popup && !(2 < scr.Length && scr[2] == 1));
				break;
			case 23:
			case 24: {
				Vector targets = new Vector();
				for (int i = 0; i < characters_.Length; i++) {
					data.Character character = characters_[i];
					if (!character.CheckNormalCustomer()) {
						continue;
					}
					if (character.state_ == 0) {
						continue;
					}
					// The selector scr[1] works by range. Below 1000 it matches a character id.
					// From 1000 to 3999 it matches gender_ == scr[1] % 1000. From 4000 to 4999 it
					// matches GetMoney() == scr[1] % 1000. For example 2001 selects gender 1. Only
					// normal customers out of state 0 are considered.
					if (scr[1] < 1000) {
						if (character.id_ == scr[1] % 1000) {
							targets.AddElement(character);
						}
					} else if (scr[1] < 4000) {
						if (character.gender_ == scr[1] % 1000) {
							targets.AddElement(character);
						}
					} else if (scr[1] < 5000 && character.GetMoney() == scr[1] % 1000) {
						targets.AddElement(character);
					}
				}
				for (int i = 0; i < targets.Size(); i++) {
					data.Character character2 = (data.Character)targets.ElementAt(i);
					// Only opcode 23 changes the targets, raising fan_ by scr[2] and capping it at
					// 100; opcode 24 collects targets but applies nothing.
					if (op == 23) {
						character2.fan_ = ClampMax(character2.fan_ + scr[2], 100);
					}
				}
				break;
			}
			case 25:
				save_.ints[23] += scr[1];
				break;
			case 26:
				save_.ints[24] += scr[1];
				// Opcode 26 adds to save_.ints[24] and also resets save_.ints[25] to 0.
				save_.ints[25] = 0;
				break;
			case 27:
			case 28:
				// Each operand is appended to save_.strs[1] as "0&id" for opcode 27 or "1&id" for
				// opcode 28, with commas between entries. For example, an empty string and {27, 4,
				// 7} give "0&4,0&7".
				for (int i = 1; i < scr.Length; i++) {
					if (StringEx.Length(save_.strs[1]) > 0) {
						save_.strs[1] += ",";
					}
					if (op == 27) {
						save_.strs[1] = save_.strs[1] + "0&" + scr[i];
					} else {
						save_.strs[1] = save_.strs[1] + "1&" + scr[i];
					}
				}
				break;
			case 29: {
				data.ChipModel chipModel = chipModels_[scr[1]];
				// scr[2] selects extraCharge_ (0) or extraQuality_ (1), scr[3] is the signed
				// change, and the result is floored at 0. Other selectors change nothing.
				if (scr[2] == 0) {
					chipModel.extraCharge_ = ClampMin(chipModel.extraCharge_ + scr[3], 0);
				} else if (scr[2] == 1) {
					chipModel.extraQuality_ = ClampMin(chipModel.extraQuality_ + scr[3], 0);
				}
				break;
			}
			case 30:
				save_.ints[34] += scr[1];
				break;
			case 31:
				save_.ints[35] += scr[1];
				break;
			case 32:
				save_.ints[55] = scr[1];
				// save_.ints[74] is reset to 0 unless scr[2] supplies a new value.
				save_.ints[74] = 0;
				if (2 < scr.Length) {
					save_.ints[74] = scr[2];
				}
				break;
			case 33: {
				// The plan length comes from the incremented save_.ints[67]. Old entries are
				// copied over and the new slot stays -1, so cruisePlan_ must not be longer than
				// the new count.
				save_.ints[67]++;
				int[] newPlan = new int[save_.ints[67]];
				for (int j = 0; j < newPlan.Length; j++) {
					newPlan[j] = -1;
				}
				global::java.lang.JSystem.Arraycopy(cruisePlan_, 0, newPlan, 0, cruisePlan_.Length);
				cruisePlan_ = newPlan;
				break;
			}
			case 34: {
				int price = 10000;
				// The price is rounded down to a multiple of 100, so 10000 stays 10000. Its text
				// is appended tab-separated to scriptArgStrings_, while scriptArgInts_ is replaced
				// rather than extended.
				price = price / 100 * 100;
				if (StringEx.Length(scriptArgStrings_) > 0) {
					scriptArgStrings_ += "\t";
				}
				scriptArgStrings_ += MyFormBase.YEN(price);
				scriptArgInts_ = new int[1]
				{
					price
				};
				break;
			}
			case 35:
				subForm = DiplomaticRelations(countryData_[scr[1]]);
				break;
			case 36: {
				data.InvestData investData = investData_[scr[1]];
				subForm = new SubForm(43);
				subForm.invest_ = investData;
				Push(subForm);
				break;
			}
			case 37: {
				// Unlike opcodes 2 and 4, the string table indices start at operand 1, because the
				// talk text comes from the running script itself.
				if (scr.Length > 1) {
					string joined = string.Empty;
					for (int j = 1; j < scr.Length; j++) {
						if (j != 1) {
							joined += "\t";
						}
						string entry = EventData.stringTable_[scr[j]];
						joined += StringUtil.Replace(entry, args);
					}
					args = joined;
				}
				// The delay id of the calling script chooses the talk text by thousands block, and
				// delayId % 1000 is the row. For example 6004 uses
				// investData_[4].successTalkText_. A script with no delay id (-1) matches no
				// block.
				int delayId = GetDelayId(script);
				int row = delayId % 1000;
				string talk = null;
				if (3000 <= delayId && delayId < 4000) {
					talk = investData_[row].findTalkText_;
				}
				if (4000 <= delayId && delayId < 5000) {
					talk = investData_[row].investTalkText_;
				}
				if (5000 <= delayId && delayId < 6000) {
					talk = investData_[row].finishTalkText_;
				}
				if (6000 <= delayId && delayId < 7000) {
					talk = investData_[row].successTalkText_;
				}
				if (7000 <= delayId && delayId < 8000) {
					talk = investData_[row].failureTalkText_;
				}
				if (7000 <= delayId && delayId < 8000) {
					talk = investData_[row].failureTalkText_;
				}
				if (9000 <= delayId && delayId < 10000) {
					talk = excursionEventData_[row].eventTalkText_;
				}
				// If no text is found, no form is made; the miss is only logged when Config.PRINT
				// is set.
				if (talk == null) {
					if (Config.PRINT) {
						Log.Info("特殊会話の実行に失敗:" + delayId + " が見つからない", null);
					}
				} else {
					subForm = SubForm.MakeTalkForm(talk, args);
					Push(subForm);
				}
				break;
			}
			case 38:
				// scr[1] is a sub-command. 0 counts countries not in state 2 whose relation value
				// with the home country of character save_.ints[8] is below 10. If any exist, it
				// opens relations and runs event 217; otherwise it runs the first of events 218 to
				// 220 not yet seen.
				if (scr[1] == 0) {
					data.Character character3 = characters_[save_.ints[8]];
					int count = 0;
					for (int k = 0; k < countryData_.Length; k++) {
						data.CountryData countryData = countryData_[k];
						if (countryData.state_ == 2) {
							continue;
						}
						if (countryData_[character3.hometown_].diplomaticRelations_[k] >= 10) {
							continue;
						}
						count++;
					}
					if (count > 0) {
						DiplomaticRelations(countryData_[character3.hometown_]);
						ExecEvent(217, null, null);
					} else if (!CheckAlreadyEvent(218)) {
						ExecEvent(218, null, null);
					} else if (!CheckAlreadyEvent(219)) {
						ExecEvent(219, null, null);
					} else if (!CheckAlreadyEvent(220)) {
						ExecEvent(220, null, null);
					}
				} else if (scr[1] == 1) {
					// Sub-command 1 switches the last country in countryData_ to state 2 and shows
					// form 41 for that index.
					subForm = new SubForm(41);
					countryData_[countryData_.Length - 1].ChangeState(2);
					subForm.arg1_ = countryData_.Length - 1;
					subForm.arg2_ = 1;
					Push(subForm);
				} else if (scr[1] == 2) {
					save_.ints[6] |= 16;
				} else if (scr[1] == 3) {
					save_.ints[80]++;
				}
				break;
			}
			return subForm;
		}

		/// <summary>
		/// Combines every term with AND and stops at the first failure. An empty array passes.
		/// </summary>
		public bool CheckTermScript(int[][] terms) {
			bool result = true;
			for (int i = 0; i < terms.Length; i++) {
				result = CheckTermScript(terms[i]);
				if (!result) {
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Term layout: terms[0] == 1 negates the result, terms[1] picks the quantity, the next
		/// elements are operands the case reads through at, and whatever remains is an inclusive
		/// minimum and an optional maximum for value.
		/// </summary>
		public bool CheckTermScript(int[] terms) {
			long value = 0L;
			// at is a cursor that starts after the two header slots and moves past each operand a
			// case reads, so it marks where the range bounds begin.
			int at = 2;
			bool result = true;
			switch (terms[1]) {
			case 0:
				result = false;
				break;
			case 1:
				value = save_.lngs[0];
				break;
			case 2:
				result = CheckAlreadyEvent(terms[at++]);
				break;
			case 3:
				value = save_.ints[0] + 1;
				break;
			case 4:
				value = save_.ints[1] + 1;
				break;
			case 5:
				value = save_.ints[2] + 1;
				break;
			case 6:
				// For example save_.ints[3] = 7200 gives value 3.
				value = save_.ints[3] / 3600 + 1;
				break;
			case 7:
				result = itemData_[terms[at++]].state_ == 1;
				break;
			case 8:
				result = chipModels_[terms[at++]].state_ == 1;
				break;
			case 9:
				value = 12L;
				break;
			case 10:
				break;
			case 11:
				result = investData_[terms[at++]].state_ == 3;
				break;
			case 12:
				// Sums fan_ over every character, whatever its state.
				for (int i = 0; i < characters_.Length; i++) {
					data.Character character = characters_[i];
					value += character.fan_;
				}
				break;
			case 13: {
				data.Character character = characters_[terms[at++]];
				value += character.fan_;
				break;
			}
			case 14: {
				data.Character character2 = characters_[terms[at++]];
				value += character2.fan_;
				break;
			}
			case 15:
				value = 0L;
				break;
			case 16:
				break;
			case 18: {
				data.Character character3 = characters_[terms[at++]];
				value = character3.lodgingCount_;
				break;
			}
			case 19:
				value = chipModels_[terms[at++]].useNum_;
				break;
			case 22: {
				int buyNum_ = itemData_[terms[at++]].buyNum_;
				// With bounds present, buyNum_ is tested against them; without bounds, the term
				// passes once the item has been bought at least once.
				if (at < terms.Length) {
					value = buyNum_;
				} else {
					result = buyNum_ > 0;
				}
				break;
			}
			case 23:
				result = characters_[terms[at++]].state_ == 1;
				break;
			case 25:
				break;
			case 26:
				break;
			case 27:
				value = scriptArgMapChip_.GetModel().itemUseNum_[terms[at++]];
				break;
			case 30: {
				int id = terms[at++];
				// Ids below 1000 name a single character, which counts only in state 1. Larger ids
				// sum fans of normal customers out of state 0 whose gender is id % 1000, and only
				// while id is below 4000; ids of 4000 and above give 0.
				if (id < 1000) {
					data.Character character4 = characters_[id];
					if (character4.state_ == 1) {
						value = character4.fan_;
					}
				} else {
					int gender = id % 1000;
					for (int j = 0; j < characters_.Length; j++) {
						data.Character character4 = characters_[j];
						if (!character4.CheckNormalCustomer() || character4.state_ == 0) {
							continue;
						}
						if (id < 4000 && character4.gender_ == gender) {
							value += character4.fan_;
						}
					}
				}
				break;
			}
			case 31:
				value = GetShipPopularity();
				break;
			case 32:
				if (global::bririlin.common.cfg.Config.DEBUG) {
					Log.Info("この機能は使えないよ", null);
				}
				// Returning here skips the negation step, so an unavailable value fails even a
				// negated term.
				if (scriptArgVisitMoney_ == -1) {
					return false;
				}
				value = scriptArgVisitMoney_;
				break;
			case 33:
				// As with opcode 32, an unavailable value returns false before negation.
				if (scriptArgVisitSatisfaction_ == -1) {
					return false;
				}
				value = scriptArgVisitSatisfaction_;
				break;
			case 34:
				value = maps_[0].modelTable_[terms[at++]].Size();
				break;
			case 35:
				// The operand is the chance in percent; the term passes when Random(100) falls
				// below it.
				result = Random(100) < terms[at++];
				break;
			case 36:
				value = scriptArgEstimation_;
				break;
			case 37:
				value = save_.ints[54];
				break;
			case 38:
				result = countryData_[terms[at++]].state_ == 2;
				break;
			case 39:
				value = countryData_[terms[at++]].GetFans();
				break;
			case 40: {
				AreaData areaData = areaData_[terms[at++]];
				// Sums fan_ of state 1 people from countries in this area that are in state 2.
				for (int i = 0; i < countryData_.Length; i++) {
					CountryData countryData = countryData_[i];
					if (countryData.area_ == areaData.id_ && countryData.state_ == 2) {
						for (int k = 0; k < countryData.people_.Length; k++) {
							data.Character character5 = characters_[countryData.people_[k]];
							if (character5.state_ == 1) {
								value += character5.fan_;
							}
						}
					}
				}
				break;
			}
			case 41:
				for (int i = 0; i < characters_.Length; i++) {
					data.Character character6 = characters_[i];
					if (character6.state_ == 1) {
						value += character6.fan_;
					}
				}
				break;
			case 42:
				for (int i = 0; i < countryData_.Length; i++) {
					if (countryData_[i].state_ == 2) {
						value++;
					}
				}
				break;
			case 43:
				// The operand isn't consumed, so it also serves as the lower bound below, which is
				// compared against value 0. For example {0, 43, 0} passes only when every
				// greatestExamRank_ entry is at the last EXAM_RANK_PARAM index.
				if (terms[at] == 0) {
					result = true;
					for (int i = 0; i < greatestExamRank_.Length; i++) {
						if (greatestExamRank_[i] < EXAM_RANK_PARAM.Length - 1) {
							result = false;
						}
					}
				}
				break;
			}
			// The range applies only if the case succeeded and bounds remain. For example {0, 3,
			// 5, 10} passes when save_.ints[0] + 1 lies between 5 and 10 inclusive. For boolean
			// kinds, any trailing bounds are compared with value, which stays 0.
			if (result && at < terms.Length) {
				result = (terms[at] <= value && (terms.Length <= at + 1 || !(value > terms[at + 1])));
			}
			// Negation comes after the range test, so {1, 3, 5} passes when the value is below 5.
			if (terms[0] == 1) {
				result = !result;
			}
			if (!result) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Finds which table owns the script by reference equality, not by contents. The owner's
		/// kind becomes a thousands block and its row is added; for example
		/// investData_[4].successScript_ gives 6004. Tables are searched in the order shown and the
		/// first match wins. Returns -1 when nothing matches.
		/// </summary>
		public int GetDelayId(int[][] script) {
			for (int i = 0; i < eventData_.Length; i++) {
				if (eventData_[i] != null && script == eventData_[i].execsScript_) {
					return 0 + i;
				}
			}
			for (int i = 0; i < itemData_.Length; i++) {
				if (itemData_[i] == null) {
					continue;
				}
				if (script == itemData_[i].execsScript_) {
					return 1000 + i;
				}
				if (script == itemData_[i].purchaseScript_) {
					return 2000 + i;
				}
			}
			for (int i = 0; i < investData_.Length; i++) {
				if (investData_[i] == null) {
					continue;
				}
				if (script == investData_[i].findScript_) {
					return 3000 + i;
				}
				if (script == investData_[i].investScript_) {
					return 4000 + i;
				}
				if (script == investData_[i].finishScript_) {
					return 5000 + i;
				}
				if (script == investData_[i].successScript_) {
					return 6000 + i;
				}
				if (script == investData_[i].failureScript_) {
					return 7000 + i;
				}
			}
			for (int i = 0; i < characters_.Length; i++) {
				if (script == characters_[i].specialExecScript_) {
					return 8000 + i;
				}
			}
			for (int i = 0; i < excursionEventData_.Length; i++) {
				if (script == excursionEventData_[i].execsScript_) {
					return 9000 + i;
				}
			}
			for (int i = 0; i < countryData_.Length; i++) {
				if (script == countryData_[i].portInEvent_) {
					return 10000 + i;
				}
			}
			for (int i = 0; i < rankData_.Length; i++) {
				if (script == rankData_[i].finalScript_) {
					return 11000 + i;
				}
			}
			for (int i = 0; i < bonusData_.Length; i++) {
				if (script == bonusData_[i].eventExec_) {
					return 12000 + i;
				}
			}
			if (global::bririlin.common.cfg.Config.PRINT) {
				Log.Info("getDelayId:-1", null);
			}
			return -1;
		}

		/// <summary>
		/// Reverses GetDelayId: the block picks the table and field, and delayId % 1000 picks the
		/// row. For example 6004 returns investData_[4].successScript_. Ids of 13000 and above
		/// return null.
		/// </summary>
		public int[][] GetDelayScript(int delayId) {
			int index = delayId % 1000;
			if (delayId < 1000) {
				return eventData_[index].execsScript_;
			}
			if (delayId < 2000) {
				return itemData_[index].execsScript_;
			}
			if (delayId < 3000) {
				return itemData_[index].purchaseScript_;
			}
			if (delayId < 4000) {
				return investData_[index].findScript_;
			}
			if (delayId < 5000) {
				return investData_[index].investScript_;
			}
			if (delayId < 6000) {
				return investData_[index].finishScript_;
			}
			if (delayId < 7000) {
				return investData_[index].successScript_;
			}
			if (delayId < 8000) {
				return investData_[index].failureScript_;
			}
			if (delayId < 9000) {
				return characters_[index].specialExecScript_;
			}
			if (delayId < 10000) {
				return excursionEventData_[index].execsScript_;
			}
			if (delayId < 11000) {
				return countryData_[index].portInEvent_;
			}
			if (delayId < 12000) {
				return rankData_[index].finalScript_;
			}
			if (delayId < 13000) {
				return bonusData_[index].eventExec_;
			}
			return null;
		}

		public bool Push(bririlin.unity.form.FormBase form) {
			global::form.FormManager instance = global::form.FormManager.GetInstance();
			// The new form is pushed above whatever form is currently shown, and the FormManager's
			// result is passed through.
			return instance.Push(instance.GetCurrentForm(), form);
		}

		public void AddEffectSurplus(int map, int deckNo, int xi, int yi, int x, int y, int value) {
			// Layout: type, map, deck, xi, yi, pixel x, pixel y, animation step, value. The step
			// starts at 0 and DrawEffect feeds it into its easing.
			effect_.AddElement(new int[9]
			{
				0,
				map,
				deckNo,
				xi,
				yi,
				x,
				y,
				0,
				value
			});
		}

		public void AddEffectEstimation(int map, int deckNo, int xi, int yi, int x, int y, int value) {
			effect_.AddElement(new int[9]
			{
				1,
				map,
				deckNo,
				xi,
				yi,
				x,
				y,
				0,
				value
			});
		}

		public void AddEffectNote(int map, int deckNo, int xi, int yi, int x, int y, int value, float vx, float vy) {
			// Position is stored times 1000 and velocity as vx and vy times 1000, so sub-pixel
			// movement survives in ints; slot 11 keeps the starting y, also scaled. DrawEffect
			// divides slots 5 and 6 by 1000.
			effect_.AddElement(new int[12]
			{
				2,
				map,
				deckNo,
				xi,
				yi,
				x * 1000,
				y * 1000,
				0,
				value,
				(int)(vx * 1000f),
				(int)(vy * 1000f),
				y * 1000
			});
		}

		public void AddEffectBeauty(int map, int deckNo, int xi, int yi, int x, int y) {
			effect_.AddElement(new int[8]
			{
				3,
				map,
				deckNo,
				xi,
				yi,
				x,
				y,
				0
			});
		}

		public void AddEffectKirakira(Human human) {
			// Human-bound effects store only the human's id and a step. DrawEffect looks the human
			// up in maps_[0] on each draw and skips the effect when the human is missing or
			// hidden.
			effect_.AddElement(new int[3]
			{
				4,
				human.id_,
				0
			});
		}

		public void AddEffectExchange(Human human) {
			effect_.AddElement(new int[3]
			{
				5,
				human.id_,
				0
			});
		}

		public void AddEffectLevelUp(Human human) {
			effect_.AddElement(new int[3]
			{
				6,
				human.id_,
				0
			});
		}

		public void AddEffectExcursion(int v) {
			// Type 7 is skipped by DrawEffect and drawn only by DrawEffect2, as a screen-fixed
			// number.
			effect_.AddElement(new int[3]
			{
				7,
				v,
				0
			});
		}

		public void DrawEffect(bririlin.unity.ui.Graphics g, int camX, int camY) {
			// Converts world coordinates to screen coordinates by subtracting the camera. An
			// effect is drawn only when bit 1024 of the relevant map chip's viewFlag_ is set.
			for (int i = 0; i < effect_.Size(); i++) {
				int[] array = (int[])effect_.ElementAt(i);
				int type = array[0];
				if (type == 4) {
					Human human = SearchHumanId(maps_[0], array[1]);
					if (human == null || !human.Visible()) {
						continue;
					}
					MapChip mapChip = human.map_.GetMapChip(human.deck_, human.x_, human.y_);
					if ((mapChip.viewFlag_ & 1024) == 0) {
						continue;
					}
					int posx = human.drawX_ - camX;
					int posy = human.drawY_ - human.map_.GetDeckHeight(human.deck_) - camY - 4;
					resCom_.DrawSeb(g, posx, posy, 91, array[2]);
				} else if (type == 5) {
					Human human4 = SearchHumanId(maps_[0], array[1]);
					if (human4 == null || !human4.Visible()) {
						continue;
					}
					MapChip mapChip2 = human4.map_.GetMapChip(human4.deck_, human4.x_, human4.y_);
					if ((mapChip2.viewFlag_ & 1024) == 0) {
						continue;
					}
					int posx2 = human4.drawX_ - camX - 5;
					// Graph.Easing turns the step into a vertical lift, so the icon rises over
					// time.
					int posy2 = human4.drawY_ - human4.map_.GetDeckHeight(human4.deck_) - global::bririlin.unity.graph.Graph.Easing(2, 10, 4, array[2], 100) - 18 - camY - 5;
					resCom_.DrawSeb(g, posx2, posy2, 92, 1);
				} else if (type == 6) {
					Human human7 = SearchHumanId(maps_[0], array[1]);
					if (human7 == null || !human7.Visible()) {
						continue;
					}
					MapChip mapChip3 = human7.map_.GetMapChip(human7.deck_, human7.x_, human7.y_);
					if ((mapChip3.viewFlag_ & 1024) == 0) {
						continue;
					}
					int posx3 = human7.drawX_ - camX + 2;
					// The offset follows a parabola in the step: 0 at step 0, -10 at step 10 and 0
					// again at step 20, so the icon rises 10 pixels and falls back.
					int posy3 = human7.drawY_ - 22 - human7.map_.GetDeckHeight(human7.deck_) + ((array[2] - 10) * (array[2] - 10) - 100) / 10 - 10 - camY;
					resCom_.DrawSeb(g, posx3, posy3, 47, 0);
				} else {
					if (type == 7) {
						continue;
					}
					game.Map mapScene = maps_[array[1]];
					if (mapScene == null) {
						continue;
					}
					// mapchips_ is indexed as [yi][xi]. A child chip is replaced by its building's
					// chip before the visibility test.
					MapChip mapChip4 = mapScene.deck_[array[2]].mapchips_[array[4]][array[3]];
					if (mapChip4 == null) {
						continue;
					}
					if (mapChip4.CheckChild()) {
						mapChip4 = mapChip4.GetBuilding().mapchip_;
					}
					if ((mapChip4.viewFlag_ & 1024) == 0) {
						continue;
					}
					if (type == 0) {
						int amount = array[8];
						// When sysSave_.ints[13] is 1, the amount is shown divided by 100.
						if (sysSave_.ints[13] == 1) {
							amount /= 100;
						}
						int suffix = -1;
						if (amount > 0) {
							int divisor = 100;
							// suffix counts trailing zeros beyond the last two, up to seven
							// positions; cutLength drops those digits plus their commas, and the
							// suffix's frame replaces them, e.g. 5000 gives suffix 1, drops "000" with
							// one comma.
							for (int j = 0; j < 7; j++) {
								if (amount % divisor == 0) {
									suffix = j;
								} else {
									break;
								}
								divisor *= 10;
							}
						}
						int cutLength = 0;
						if (suffix != -1) {
							cutLength = suffix + 2 + (suffix + 2) / 3;
						}
						// The width is the 9-pixel currency mark plus 8 pixels per digit of the
						// full amount, before any digits are cut, and it centres the label on x;
						// for example 5000 gives 41.
						int width = 9;
						width += StringEx.Length(JString.ValueOf(amount)) * 8;
						int px = array[5] - width / 2 - camX;
						int py = array[6] - global::bririlin.unity.graph.Graph.Easing(2, 10, 4, array[7], 100) - 2 - camY;
						// Outside ja-JP and en-US, the currency frame 13 is drawn after the digits
						// and the text starts 9 pixels further left. Otherwise frame 11 or 12 is
						// drawn before them.
						if (Language.GetLanguageCode() != "ja-JP" && Language.GetLanguageCode() != "en-US") {
							px -= 9;
						}
						string text = CommaSeparate(amount);
						text = StringEx.SubstringJ(text, 0, StringEx.Length(text) - cutLength);
						if (Language.GetLanguageCode() != "ja-JP" && Language.GetLanguageCode() != "en-US") {
							resCom_.seb[59].DrawFrame(g, px + width + 1, py, resCom_.img, 13, -1);
						} else if (sysSave_.ints[13] == 0) {
							resCom_.seb[59].DrawFrame(g, px, py, resCom_.img, 11, -1);
						} else {
							resCom_.seb[59].DrawFrame(g, px, py, resCom_.img, 12, -1);
						}
						px += 9;
						bool flag = false;
						// Digits map to frames by c - 48, so '0' is frame 0. A comma takes no
						// advance; it sets a flag, and the next digit draws comma frame 10 two
						// pixels to its left.
						for (int j = 0; j < StringEx.Length(text); j++) {
							char c = StringEx.CharAt(text, j);
							if (c == ',') {
								flag = true;
								continue;
							}
							resCom_.seb[59].DrawFrame(g, px, py, resCom_.img, c - 48, -1);
							if (flag) {
								resCom_.seb[59].DrawFrame(g, px - 2, py, resCom_.img, 10, -1);
								flag = false;
							}
							px += 8;
						}
						if (suffix != -1) {
							resCom_.seb[60].DrawFrame(g, px, py, resCom_.img, suffix, -1);
						}
					} else if (type == 1) {
						int px = array[5] - camX;
						int py = array[6] - global::bririlin.unity.graph.Graph.Easing(2, 10, 4, array[7], 100) - 2 - camY;
						resCom_.DrawSeb(g, px - 4 - 1, py + 6, 30, 0);
						DrawNumImage(g, 11, array[8], px + 2, py);
					} else if (type == 2) {
						int posx4 = array[5] / 1000 - camX;
						int posy4 = array[6] / 1000 - camY;
						resGame_.DrawSeb(g, posx4, posy4, 78, array[8]);
					} else if (type == 3) {
						int posx5 = array[5] - camX;
						int posy5 = array[6] - camY;
						// The frame index is the step halved, so the animation changes frame every
						// two steps.
						resGame_.DrawSeb(g, posx5, posy5, 81, array[7] / 2);
					}
				}
			}
		}

		/// <summary>
		/// Draws without a camera offset, in the bottom-right corner of the game view. Only type 7
		/// effects with a non-negative step are drawn, eased upward by that step.
		/// </summary>
		public void DrawEffect2(bririlin.unity.ui.Graphics g) {
			for (int i = 0; i < effect_.Size(); i++) {
				int[] array = (int[])effect_.ElementAt(i);
				int type = array[0];
				if (type == 7 && array[2] >= 0) {
					surface.GameView instance = surface.GameView.GetInstance();
					int px = instance.GetGameWidth() - 6;
					int py = instance.GetGameHeight() - 4 - global::bririlin.unity.graph.Graph.Easing(0, 6, 4, array[2], 100) - 2;
					DrawNumImage(g, 11, JString.ValueOf(array[1]), px, py, 0, 68);
				}
			}
		}
	}
}
