/*
 * Runs one update step of a SubForm, choosing its behavior by type_ so that one class serves many
 * menus, lists, confirmations and result animations. Each case reads keys from canvas_ and soft
 * labels from apdat_ and moves the shared cursor state (select_, page_, scrollValue_, frame_). It
 * then either keeps the form by returning true or returns the result of Push or Pop. A parent that
 * needs an answer from a child keeps the child in dialog_; on a later update it reads the child's
 * result_, value3_ or dialogId_ and clears dialog_. Money, events, scripts, save slots and item,
 * investment and country data all change through apdat_.
 */
namespace form {
using System;
using java.lang;
using java.util;
using data;
using main;
using UnityEngine;
using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.unity.graph;
using game;
using bririlin.unity;

public partial class SubForm : MyFormBase {


//----------
	// SubForm
	private bool Update2() {

		// Each case is one screen type. Cases that reach break end at the final return true, so
		// the form stays open for another update.
		switch (type_) {
		case 18:
			// Only the select_ 1 entry stores its child in dialog_. That child sets result_ 1
			// after a guest is caught, so this menu pops as well and the whole chain closes in one
			// step.
			if (dialog_ != null) {
				if (dialog_.result_ == 1) {
					return Pop();
				}
				dialog_ = null;
			}
			// Counter that wraps every 20 updates: 19 becomes 0.
			frame_ = (frame_ + 1) % 20;
			int prevMenuPage = page_;
			if (canvas_.CheckKeyRepeat(65536)) {
				// Adding 2 before the modulo keeps the value non-negative, so page 0 goes to (0 -
				// 1 + 2) % 2 = 1 instead of -1.
				page_ = (page_ - 1 + 2) % 2;
			} else if (canvas_.CheckKeyRepeat(262144)) {
				page_ = (page_ + 1 + 2) % 2;
			}
			// A page change sends the cursor and scroll back to the top, so an index from the
			// other page is never reused.
			if (prevMenuPage != page_) {
				select_ = 0;
				scrollValue_ = 0;
			}
			if (page_ == 0) {
				if (canvas_.CheckKeyRepeat(131072)) {
					// Wraps over the three page-0 entries: from 0 this gives (0 - 1 + 3) % 3 = 2.
					select_ = (select_ - 1 + 3) % 3;
				}
				if (canvas_.CheckKeyRepeat(524288)) {
					select_ = (select_ + 1) % 3;
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					if (select_ == 0) {
						return Push(new SubForm(TYPE_MOOD_TOP10));
					}
					if (select_ == 1) {
						dialog_ = new SubForm(TYPE_LODGING_GROUP_LIST);
						return Push(dialog_);
					}
					if (select_ == 2) {
						return Push(new SubForm(28));
					}
				}
			} else if (page_ == 1) {
				// Page 1 has no three-entry cursor; its keys go to ScrollControl instead.
				ScrollControl(2, 1);
			}
			if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			break;
		case 20:
			// The pages can only change while human_ is set. Entering page 1 resets the cursor,
			// but going back to page 0 does not.
			int prevRecordPage = page_;
			if (human_ != null) {
				if (canvas_.CheckKeyRepeat(65536)) {
					page_ = (page_ - 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat(262144)) {
					page_ = (page_ + 1) % 2;
				}
			}
			if (prevRecordPage != page_ && page_ == 1) {
				select_ = 0;
				scrollValue_ = 0;
			}
			if (page_ == 1) {
				// One row more than the action records. The scroll limit keeps seven rows in view:
				// 10 records give 11 rows and a largest scrollValue_ of 4.
				int recordCount = human_.actionRecord_.Size() + 1;
				if (canvas_.CheckKeyRepeat(131072)) {
					scrollValue_ = AppData.Clamp(scrollValue_ - 1, 0, recordCount - 7);
				} else if (canvas_.CheckKeyRepeat(524288)) {
					scrollValue_ = AppData.Clamp(scrollValue_ + 1, 0, recordCount - 7);
				}
			}
			if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				return Pop();
			}
			break;
		case 21:
			// While the child in dialog_ reports result_ 0, this update stops here. Any other
			// result clears it and input resumes.
			if (dialog_ != null) {
				if (dialog_.result_ == 0) {
					return true;
				}
				dialog_ = null;
			}
			frame_ = (frame_ + 1) % 20;
			// ScrollControl is skipped for an empty list.
			if (ary1_.Size() > 0) {
				ScrollControl(ary1_.Size(), 5);
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				if (ary1_.Size() > 0) {
					// ary1_ holds boxed item ids, and select_ indexes it.
					ItemData shopItem = apdat_.itemData_[((JInteger)ary1_.ElementAt(select_)).IntValue()];
					int price = shopItem.GetPurchaseCost();
					// save_.lngs[0] is the balance that SubMoney reduces. A price equal to it is
					// still allowed.
					if (apdat_.save_.lngs[0] < price) {
						return Push(MakeDialog("お金が足りません"));
					}
					apdat_.SubMoney(price);
					apdat_.AddReport(1, 0, price);
					// saleNum_ counts the sales left and is only lowered while positive. At 0,
					// even if it was 0 before, every ary1_ entry with this id is removed. A
					// negative value keeps the item listed.
					shopItem.buyNum_++;
					if (shopItem.saleNum_ > 0) {
						shopItem.saleNum_--;
					}
					// Flag 16 decides whether buying also adds one to stock_.
					if (shopItem.Check(16)) {
						shopItem.stock_++;
					}
					if (shopItem.purchaseData_[2] > 0) {
						shopItem.RaisePrice();
					}
					if (shopItem.saleNum_ == 0) {
						// The loop runs backward so that removing an element does not shift
						// indices still to be visited. It also drops duplicate entries of the same
						// id.
						for (int i = ary1_.Size() - 1; i >= 0; --i) {
							int itemId = ((JInteger)ary1_.ElementAt(i)).IntValue();
							if (itemId == shopItem.id_) {
								ary1_.RemoveElementAt(i);
							}
						}
					}
					// The form returned by the purchase script is kept; a non-null one holds back
					// events 216 and 137 below.
					SubForm scriptForm = apdat_.ExecuteScript(shopItem.purchaseScript_, true, null, null, 0);
					if (ary1_.Size() != 0) {
						// Moves the cursor back inside the shorter list: select_ 4 with 4 entries
						// left becomes 3.
						select_ = AppData.ClampMax(select_, ary1_.Size() - 1);
						ScrollUpdate(ary1_.Size(), 5);
						// Counts purchases across every item, not just this shop list.
						int totalBought = 0;
						for (int i = 0; i < apdat_.itemData_.Length; ++i) {
							if (apdat_.itemData_[i].buyNum_ > 0) {
								totalBought += apdat_.itemData_[i].buyNum_;
							}
						}
						// Only one event fires per purchase. At 55 or more bought and 215 not yet
						// seen, 215 fires even if a script form exists. 216 needs 215 already
						// seen, 150 or more bought and no script form. Otherwise 137 fires only
						// without a script form.
						if (!apdat_.CheckAlreadyEvent(215) && totalBought >= 55) {
							apdat_.ExecEvent(215, null, null);
						} else if (apdat_.CheckAlreadyEvent(215) && !apdat_.CheckAlreadyEvent(216) && totalBought >= 150) {
							if (scriptForm == null) {
								apdat_.ExecEvent(216, null, null);
							}
						} else if (scriptForm == null) {
							apdat_.ExecEvent(137, null, null);
						}
					} else {
						// The list is sold out. Event 120 fires, the new_ flag is cleared on every
						// item marked in list2_ (indexed by item id) and the form closes.
						apdat_.ExecEvent(120, null, null);
						for (int i = 0; i < list2_.Length; ++i) {
							if (list2_[i] > 0) {
								apdat_.itemData_[i].new_ = false;
							}
						}
						return Pop();
					}
				}
			} else if (apdat_.IsPushSoftLabel(3)) {
				// Closing by hand fires event 120 only the first time, while a sold-out close
				// fires it on every occasion.
				if (!apdat_.CheckAlreadyEvent(120)) {
					apdat_.ExecEvent(120, null, null);
				}
				for (int i = 0; i < list2_.Length; ++i) {
					if (list2_[i] > 0) {
						apdat_.itemData_[i].new_ = false;
					}
				}
				return Pop();
			}
			break;
		case 26:
			frame_ = (frame_ + 1) % 20;
			ScrollControl(list1_.Length, 6);
			if (canvas_.CheckKeyPulse(1048576)) {
				if (list1_.Length > 0) {
					// Counts listed investments in state 2 or 4. A state-1 entry can be opened
					// only while fewer than three of these exist.
					int activeInvestCount = 0;
					for (int i = 0; i < list1_.Length; ++i) {
						InvestData investEntry = apdat_.investData_[list1_[i]];
						if (investEntry.state_ == 2 || investEntry.state_ == 4) {
							++activeInvestCount;
						}
					}
					InvestData selectedInvest = apdat_.investData_[list1_[select_]];
					if (selectedInvest.state_ == 1) {
						if (activeInvestCount >= 3) {
							return Push(MakeDialog("すでに三つ投資しています"));
						}
						// The detail form gets the chosen investment and shares this form's list2_
						// array.
						dialog_ = new SubForm(27);
						dialog_.invest_ = apdat_.investData_[list1_[select_]];
						dialog_.list2_ = list2_;
						return Push(dialog_);
					}
					// A state-2 investment of type 3 runs event 180 with the name of the country
					// returned by GetIndustryCountry.
					if (selectedInvest.state_ == 2 && selectedInvest.type_ == 3) {
						apdat_.ExecEvent(180, apdat_.GetIndustryCountry(selectedInvest).name_, null);
						return true;
					}
				}
			} else if (apdat_.IsPushSoftLabel(3)) {
				// list2_ is indexed by investment id here; marked entries lose their new_ flag on
				// close.
				for (int i = 0; i < list2_.Length; ++i) {
					if (list2_[i] > 0) {
						apdat_.investData_[i].new_ = false;
					}
				}
				return Pop();
			}
			break;
		case 22:
			// frame_ grows without wrapping here; it times the phases below.
			++frame_;
			bool effectFinished = false;
			// Page 0 is the first reveal. An all-zero list1_ plays sound 11 and a non-zero one
			// plays sound 10, at the frame equal to TYPE_SPSET_LIST.
			if (page_ == 0) {
				bool allZero = true;
				for (int i = 0; i < list1_.Length; ++i) {
					if (list1_[i] != 0) {
						allZero = false;
					}
				}
				if (frame_ == TYPE_SPSET_LIST) {
					if (!allZero) {
						apdat_.PlaySe(10);
					} else {
						apdat_.PlaySe(11);
					}
				}
				// With all zeros, frame 55 is enough: the form moves to page 1 if effects are
				// queued, or else waits for the confirm key. Otherwise frame 103 and the confirm
				// key are both needed.
				if (allZero) {
					if (frame_ >= 55) {
						if (ary1_.Size() > 0) {
							frame_ = 0;
							page_ = 1;
						} else if (canvas_.CheckKeyPulse(1048576)) {
							effectFinished = true;
						}
					}
				} else if (frame_ >= 103 && canvas_.CheckKeyPulse(1048576)) {
					if (ary1_.Size() == 0) {
						effectFinished = true;
					} else {
						frame_ = 0;
						page_ = 1;
					}
				}
			} else if (frame_ >= 60 && canvas_.CheckKeyPulse(1048576)) {
				// ary1_ is consumed in pairs: a boxed effect type and then an int[][] of effect
				// rows.
				int effectType = ((JInteger)ary1_.ElementAt(0)).IntValue();
				int[][] effects = (int[][])ary1_.ElementAt(1);
				// Type 3 rows are [affinity index, delta]. Each delta is added to the model's
				// affinities_, then every building of this model on map 0 recomputes its affinity.
				if (effectType == 3) {
					for (int i = 0; i < effects.Length; ++i) {
						chipModel_.affinities_[effects[i][0]] += (short)effects[i][1];
					}
					for (int i = 0; i < apdat_.maps_[0].modelTable_[chipModel_.id_].Size(); ++i) {
						Building placed = (Building)apdat_.maps_[0].modelTable_[chipModel_.id_].ElementAt(i);
						placed.UpdateAffinity(false);
					}
				} else if (effectType == 6) {
					// Type 6 uses only the first row's delta and floors the sum at 0, so 5 + (-8)
					// gives 0. Every placed building then recomputes its attraction.
					chipModel_.extraAttraction_ = AppData.ClampMin(chipModel_.extraAttraction_ + effects[0][1], 0);
					for (int i = 0; i < apdat_.maps_[0].modelTable_[chipModel_.id_].Size(); ++i) {
						Building placed = (Building)apdat_.maps_[0].modelTable_[chipModel_.id_].ElementAt(i);
						placed.UpdateAttraction(false);
					}
				}
				// Both elements of the pair are removed together. The form pops after the last
				// pair, or else restarts the 60-frame wait for the next one.
				ary1_.RemoveElementAt(0);
				ary1_.RemoveElementAt(0);
				if (ary1_.Size() == 0) {
					return Pop();
				}
				frame_ = 0;
			}
			if (effectFinished) {
				return Pop();
			}
			break;
		case 23:
			// Advances the resource animation at seb[8] on every update until the confirm key
			// closes the form.
			apdat_.resCom_.seb[8].Frame();
			if (canvas_.CheckKeyPulse(1048576)) {
				return Pop();
			}
			break;
		case 25:
			frame_ = (frame_ + 1) % 20;
			ScrollControl(list1_.Length, 5);
			if (canvas_.CheckKeyPulse(1048576)) {
				// list1_ holds item ids.
				ItemData useItem = apdat_.itemData_[list1_[select_]];
				// Items with stock_ of 0 or less cannot be used.
				if (useItem.stock_ <= 0) {
					return Push(MakeDialog("そのｱｲﾃﾑは持っていません"));
				}
				// The effect form gets the item, the map chip and the chip model. The stock is
				// lowered, floored at 0, before that form runs.
				dialog_ = new SubForm(22);
				dialog_.item_ = useItem;
				dialog_.mapchip_ = mapchip_;
				dialog_.chipModel_ = chipModel_;
				useItem.stock_ = AppData.ClampMin(useItem.stock_ - 1, 0);
				return Push(dialog_);
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			break;
		case 27:
			if (dialog_ != null) {
				// page_ indexes list1_ here, so the dialog answer applies to the investment shown.
				InvestData pendingInvest = apdat_.investData_[list1_[page_]];
				// dialogId_ marks the dialog's stage. 0 is a plain yes/no that starts the
				// investment on yes. 1 is a yes/no for an investment with an invited character: on
				// yes it is relabeled 2, the game form moves to the top and gets the command {0,
				// investment id}, and the form stays. A dialog found at stage 2 on a later update
				// closes this form.
				if (dialog_.dialogId_ == 2) {
					dialog_ = null;
					return Pop();
				}
				if (dialog_.dialogId_ == 1 && dialog_.result_ == 0) {
					dialog_.dialogId_ = 2;
					formMan_.MoveToTop(apdat_.frmGame_);
					apdat_.frmGame_.AddCommandSpecial(new int[] {
						0,
						pendingInvest.id_
					});
					return true;
				}
				if (dialog_.dialogId_ == 0 && dialog_.result_ == 0) {
					dialog_ = null;
					apdat_.StartInvest(pendingInvest);
					return Pop();
				}
			}
			if (canvas_.CheckKeyRepeat(65536)) {
				// Wraps through the listed investments: with 3 entries, page 0 goes back to 2.
				page_ = (page_ - 1 + list1_.Length) % list1_.Length;
			}
			if (canvas_.CheckKeyRepeat(262144)) {
				page_ = (page_ + 1) % list1_.Length;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				InvestData chosenInvest = apdat_.investData_[list1_[page_]];
				// Type 3 investments choose a country first, so the industry selection form gets
				// the investment in invest_.
				if (chosenInvest.type_ == 3) {
					SubForm industryForm = new SubForm(TYPE_INDUSTRY_SELECT);
					industryForm.invest_ = chosenInvest;
					Push(industryForm);
					return Pop();
				}
				int cost = chosenInvest.GetCost();
				// An investment already in state 2 or 4 is refused before any money check. A cost
				// equal to the balance is accepted.
				if (chosenInvest.state_ == 2 || chosenInvest.state_ == 4) {
					return Push(MakeDialog("すでに投資を行いました"));
				}
				if (cost > apdat_.save_.lngs[0]) {
					return Push(MakeDialog("お金が足りません"));
				}
				// LT fills <0> and <1> with the tab-separated arguments: the plan name and the
				// cost formatted by YEN.
				dialog_ = MakeDialog(LT("『<0>』計画へ\n<1>を投資します", chosenInvest.name_ + "\t" + YEN(cost)), BUTTONSTR_HAI_IIE);
				// An inviteChara_ of -1 means no invited character, so the direct stage-0
				// confirmation is used.
				if (chosenInvest.inviteChara_ == -1) {
					dialog_.dialogId_ = 0;
				} else {
					dialog_.dialogId_ = 1;
				}
				return Push(dialog_);
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			break;
		case 28:
			frame_ = (frame_ + 1) % 20;
			if (canvas_.CheckKeyRepeat(131072)) {
				// Scroll-only view. The limit keeps seven of the ary1_ rows visible.
				scrollValue_ = AppData.Clamp(scrollValue_ - 1, 0, ary1_.Size() - 7);
			} else if (canvas_.CheckKeyRepeat(524288)) {
				scrollValue_ = AppData.Clamp(scrollValue_ + 1, 0, ary1_.Size() - 7);
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			break;
		case 30:
			// The building list child sets result_ 1 after a building is caught, and this list
			// then closes too.
			if (dialog_ != null) {
				if (dialog_.result_ == 1) {
					return Pop();
				}
				dialog_ = null;
			}
			frame_ = (frame_ + 1) % 20;
			ScrollControl(list1_.Length, 7);
			if (canvas_.CheckKeyPulse(1048576)) {
				if (list1_.Length > 0) {
					dialog_ = new SubForm(31);
					dialog_.chipModel_ = null;
					// An entry of -1 opens the building list with a null chipModel_; any other
					// entry indexes chipModels_.
					if (list1_[select_] != -1) {
						dialog_.chipModel_ = apdat_.chipModels_[list1_[select_]];
					}
					return Push(dialog_);
				}
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			break;
		case 31:
			frame_ = (frame_ + 1) % 20;
			ScrollControl(ary1_.Size(), 7);
			if (canvas_.CheckKeyRepeat(65536)) {
				page_ = (page_ - 1 + 2) % 2;
			}
			if (canvas_.CheckKeyRepeat(262144)) {
				page_ = (page_ + 1 + 2) % 2;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				Building selectedBuilding = (Building)ary1_.ElementAt(select_);
				// The building's map chip is found on map 0 through its deck, row yi_ and column
				// xi_. result_ 1 then tells the parent list to close as well.
				apdat_.frmGame_.StartCatch(apdat_.maps_[0].GetDeckMapChips((int)selectedBuilding.mapchip_.deck_)[(int)selectedBuilding.mapchip_.yi_][(int)selectedBuilding.mapchip_.xi_]);
				result_ = 1;
				return Pop();
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			} else if (apdat_.IsPushSoftLabel(12)) {
				// The sort menu gets this same Vector in ary1_, so the sort reorders this list
				// directly.
				SubForm sortForm = new SubForm(TYPE_SORT_MENU);
				sortForm.ary1_ = ary1_;
				return Push(sortForm);
			}
			break;
		case TYPE_LODGING_GROUP_LIST:
			// result_ 1 from the lodging list means a guest was caught. It is passed up so the
			// menu above also closes.
			if (dialog_ != null) {
				if (dialog_.result_ == 1) {
					result_ = 1;
					return Pop();
				}
				dialog_ = null;
			}
			frame_ = (frame_ + 1) % 20;
			ScrollControl(list1_.Length, 7);
			if (canvas_.CheckKeyPulse(1048576)) {
				if (list1_.Length > 0) {
					// list1_ holds character indices; the chosen character goes to the lodging
					// list in chara_.
					dialog_ = new SubForm(TYPE_LODGING_LIST);
					dialog_.chara_ = apdat_.characters_[list1_[select_]];
					return Push(dialog_);
				}
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			break;
		case TYPE_LODGING_LIST:
			frame_ = (frame_ + 1) % 20;
			ScrollControl(ary1_.Size(), 7);
			if (canvas_.CheckKeyPulse(1048576)) {
				Human guest = (Human)ary1_.ElementAt(select_);
				// A guest can be caught only when its map_ has type_ 0; otherwise the confirm key
				// does nothing.
				if (guest.map_.type_ == 0) {
					apdat_.frmGame_.StartCatch(guest);
					result_ = 1;
					return Pop();
				}
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			break;
		case TYPE_MOOD_TOP10:
			frame_ = (frame_ + 1) % 20;
			ScrollControl(list1_.Length, 7);
			if (canvas_.CheckKeyPulse(1048576)) {
				// list1_ holds indices into map 0's buildings_; the bound check ignores a cursor
				// past the end.
				if (select_ < list1_.Length) {
					Building topBuilding = (Building)apdat_.maps_[0].buildings_.ElementAt(list1_[select_]);
					apdat_.frmGame_.StartCatch(apdat_.maps_[0].GetDeckMapChips((int)topBuilding.mapchip_.deck_)[(int)topBuilding.mapchip_.yi_][(int)topBuilding.mapchip_.xi_]);
					FormManager.GetInstance().ChangeCurrentForm(apdat_.frmGame_, false);
					return Pop();
				}
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			break;
		case TYPE_DICTIONARY:
			// A page change restarts the facility cycle at facility 0 and frame 0.
			int prevDictionaryPage = page_;
			if (canvas_.CheckKeyRepeat(65536)) {
				page_ = (page_ - 1 + list1_.Length) % list1_.Length;
			}
			if (canvas_.CheckKeyRepeat(262144)) {
				page_ = (page_ + 1 + list1_.Length) % list1_.Length;
			}
			if (prevDictionaryPage != page_) {
				value1_ = value2_;
				value1_ = 0;
				frame_ = value1_ * 30;
			}
			// With several facilities, frame_ loops over 30 frames per facility. Facility frame_ /
			// 30 is shown for the first 20 frames of its slot and -1 for the last 10. With 3
			// facilities, frame 65 gives 65 % 30 = 5, so value1_ is 2; frame 52 gives 22, so
			// value1_ is -1.
			if (apdat_.bonusData_[list1_[page_]].facilities_.Length > 1) {
				int number = apdat_.bonusData_[list1_[page_]].facilities_.Length;
				frame_ = (frame_ + 1) % (number * 30);
				if (frame_ % 30 < 20) {
					value1_ = frame_ / 30;
				} else {
					value1_ = -1;
				}
			}
			if (apdat_.IsPushSoftLabel(3)) {
				// Bonus entries marked in list2_ lose their new_ flag when the form closes.
				for (int i = 0; i < list2_.Length; ++i) {
					if (list2_[i] > 0) {
						apdat_.bonusData_[i].new_ = false;
					}
				}
				return Pop();
			}
			break;
		case TYPE_SORT_MENU:
			// FrameMenu returns null until an entry is chosen. Menu ids 22 to 26 pick sort keys 0
			// to 4, and any other id keeps key 0.
			int[] menuResult = FrameMenu();
			if (menuResult != null) {
				int menuId = menuResult[0];
				int sortKey = 0;
				if (menuId == 22) {
					sortKey = 0;
				} else if (menuId == 23) {
					sortKey = 1;
				} else if (menuId == 24) {
					sortKey = 2;
				} else if (menuId == 25) {
					sortKey = 3;
				} else if (menuId == 26) {
					sortKey = 4;
				}
				// Bubble sort from the end of the list. Direction 0 in list2_ swaps when the upper
				// value is smaller, giving descending order; direction 1 gives ascending order.
				// Equal values are not swapped, so their order is kept.
				for (int i = 0; i < ary1_.Size() - 1; ++i) {
					for (int j = ary1_.Size() - 1; j > i; --j) {
						Building upper = (Building)ary1_.ElementAt(j - 1);
						Building lower = (Building)ary1_.ElementAt(j);
						int upperValue = 0;
						int lowerValue = 0;
						if (sortKey == 0) {
							upperValue = upper.GetQuality();
							lowerValue = lower.GetQuality();
						} else if (sortKey == 1) {
							upperValue = upper.attraction_;
							lowerValue = lower.attraction_;
						} else if (sortKey == 2) {
							upperValue = upper.GetCharge();
							lowerValue = lower.GetCharge();
						} else if (sortKey == 3) {
							upperValue = upper.GetVisitorRecordNum();
							lowerValue = lower.GetVisitorRecordNum();
						} else if (sortKey == 4) {
							upperValue = upper.lastMonthProfit_;
							lowerValue = lower.lastMonthProfit_;
						}
						if ((list2_[sortKey] == 0 && upperValue < lowerValue) || (list2_[sortKey] == 1 && upperValue > lowerValue)) {
							object entry = ary1_.ElementAt(j - 1);
							ary1_.SetElementAt(ary1_.ElementAt(j), j - 1);
							ary1_.SetElementAt(entry, j);
							// selectList_, when present, is swapped together with the list so each
							// selection mark stays with its building.
							if (selectList_ != null) {
								bool selected = selectList_[j - 1];
								selectList_[j - 1] = selectList_[j];
								selectList_[j] = selected;
							}
						}
					}
				}
				// Flips the direction of the key just used and resets all other keys to 0. Key 1
				// at 0 sorts descending and is then set to 1, so pressing it again sorts
				// ascending.
				for (int i = 0; i < list2_.Length; ++i) {
					if (i == sortKey) {
						list2_[i] = (list2_[sortKey] + 1) % 2;
					} else {
						list2_[i] = 0;
					}
				}
				// Redraws the whole form stack so the list below shows the new order.
				formMan_.DrawAllForms();
			}
			break;
		case TYPE_CRUISE_PLAN:
			if (canvas_.CheckKeyPulse(1048576)) {
				Vector planCountries = new Vector();
				// Entries of -1 are empty plan slots and are left out of the country pages.
				for (int i = 0; i < apdat_.cruisePlan_.Length; ++i) {
					if (apdat_.cruisePlan_[i] != -1) {
						planCountries.AddElement(new JInteger(apdat_.cruisePlan_[i]));
					}
				}
				SubForm planCountryForm = new SubForm(TYPE_COUNTRY);
				planCountryForm.list1_ = apdat_.IntegerVectorToIntAry(planCountries);
				return Push(planCountryForm);
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			break;
		case TYPE_CRUISE_PLAN_CHANGE:
			if (dialog_ != null) {
				// dialog_ is either the yes/no dialog, whose type_ is 1, or the country selection
				// form. On yes, the save slot indexed by TYPE_OPEN_COUNTRY_SELECT is set to twice
				// the plan length minus one (7 for four slots), event 221 fires and the form
				// closes.
				if (dialog_.type_ == 1) {
					if (dialog_.result_ == 0) {
						apdat_.save_.ints[TYPE_OPEN_COUNTRY_SELECT] = apdat_.cruisePlan_.Length * 2 - 1;
						apdat_.ExecEvent(221, null, null);
						return Pop();
					}
				} else if (dialog_.result_ != -99) {
					int newCountry = dialog_.result_;
					int oldCountry = apdat_.cruisePlan_[select_];
					apdat_.cruisePlan_[select_] = newCountry;
					// A country already used in another slot is swapped out: plan [2,5,-1] with
					// slot 0 set to 5 becomes [5,2,-1]. Choosing -1 only clears the slot.
					if (newCountry != -1) {
						for (int i = 0; i < apdat_.cruisePlan_.Length; ++i) {
							if (i != select_ && apdat_.cruisePlan_[i] == newCountry) {
								apdat_.cruisePlan_[i] = oldCountry;
							}
						}
					}
				}
				dialog_ = null;
			}
			if (canvas_.CheckKeyRepeat(262144)) {
				select_ = (select_ + 1) % apdat_.cruisePlan_.Length;
			}
			if (canvas_.CheckKeyRepeat(65536)) {
				select_ = (select_ - 1 + apdat_.cruisePlan_.Length) % apdat_.cruisePlan_.Length;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				// Slot 0 is the starting point and gets its own explanation event; later slots
				// share the other one. Each plays only the first time here.
				if (select_ == 0) {
					if (!apdat_.CheckAlreadyEvent(EVENT_EXPL_CRUISEPLAN_FROM)) {
						apdat_.ExecEvent(EVENT_EXPL_CRUISEPLAN_FROM, null, null);
					}
				} else if (!apdat_.CheckAlreadyEvent(EVENT_EXPL_CRUISEPLAN_TO)) {
					apdat_.ExecEvent(EVENT_EXPL_CRUISEPLAN_TO, null, null);
				}
				dialog_ = new SubForm(TYPE_CRUISE_COUNTRY_SELECT);
				Vector choices = new Vector();
				// -1, which clears the slot, is offered first, and only when the slot is set. Then
				// come all countries in state 2, with the cursor on the current one: a slot
				// holding 4, with open countries 1, 4 and 7, gives [-1,1,4,7] and select_ 2.
				if (apdat_.cruisePlan_[select_] != -1) {
					choices.AddElement(new JInteger(-1));
				}
				for (int i = 0; i < apdat_.countryData_.Length; ++i) {
					if (apdat_.countryData_[i].state_ == 2) {
						if (apdat_.cruisePlan_[select_] == i) {
							dialog_.select_ = choices.Size();
						}
						choices.AddElement(new JInteger(i));
					}
				}
				dialog_.list1_ = apdat_.IntegerVectorToIntAry(choices);
				// value1_ passes the slot number to the selection form.
				dialog_.value1_ = select_;
				return Push(dialog_);
			}
			if (apdat_.IsPushSoftLabel(9)) {
				// Confirmation needs a starting country in slot 0 and at least one destination in
				// a later slot.
				if (apdat_.cruisePlan_[0] == -1) {
					return Push(MakeDialog("ｽﾀｰﾄ地点が設定されていません"));
				}
				bool noDestination = true;
				for (int i = 1; i < apdat_.cruisePlan_.Length; ++i) {
					if (apdat_.cruisePlan_[i] != -1) {
						noDestination = false;
					}
				}
				if (noDestination) {
					return Push(MakeDialog("観光先は最低１つ必要です"));
				}
				dialog_ = MakeDialog("このクルーズプランで\nよろしいですか？", BUTTONSTR_HAI_IIE);
				return Push(dialog_);
			}
			if (apdat_.IsPushSoftLabel(13)) {
				// Soft label 13 clears the current slot; soft label 20 replays its explanation
				// even if already seen.
				apdat_.cruisePlan_[select_] = -1;
			} else if (apdat_.IsPushSoftLabel(20)) {
				if (select_ == 0) {
					apdat_.ExecEvent(EVENT_EXPL_CRUISEPLAN_FROM, null, null);
				} else {
					apdat_.ExecEvent(EVENT_EXPL_CRUISEPLAN_TO, null, null);
				}
			}
			break;
		case TYPE_COUNTRY:
		case TYPE_OPEN_COUNTRY_SELECT:
		case TYPE_START_COUNTRY_SELECT:
			if (canvas_.CheckKeyRepeat(262144)) {
				page_ = (page_ + 1) % list1_.Length;
			}
			if (canvas_.CheckKeyRepeat(65536)) {
				page_ = (page_ - 1 + list1_.Length) % list1_.Length;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				CountryData pageCountry = apdat_.countryData_[list1_[page_]];
				// Opening a country changes it to state 2 before its diplomatic relations form is
				// shown.
				if (type_ == TYPE_OPEN_COUNTRY_SELECT) {
					SubForm relationsForm = new SubForm(TYPE_DIPLOMATIC_RELATIONS);
					apdat_.countryData_[list1_[page_]].ChangeState(2);
					relationsForm.arg1_ = list1_[page_];
					Push(relationsForm);
					return Pop();
				}
				if (type_ == TYPE_START_COUNTRY_SELECT) {
					// result_ is the chosen country index. A missing save is first created from
					// the AppData defaults.
					result_ = list1_[page_];
					if (apdat_.save_ == null) {
						apdat_.save_ = new Property(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
					}
					int hostChara = -1;
					// The host is the first character with flag 512 whose hometown_ is the chosen
					// country. Its index is kept in save slot 8 and named in event 197.
					for (int i = 0; i < apdat_.characters_.Length; ++i) {
						if (apdat_.characters_[i].Check(512) && apdat_.characters_[i].hometown_ == pageCountry.id_) {
							hostChara = i;
							break;
						}
					}
					apdat_.save_.ints[8] = hostChara;
					apdat_.ExecEvent(197, apdat_.countryData_[result_].name_ + "\t" + apdat_.characters_[hostChara].name_, null);
					return Pop();
				}
				Vector residents = new Vector();
				// Residents with state_ 0 are left out. The people form opens only when at least
				// one remains.
				for (int i = 0; i < pageCountry.people_.Length; ++i) {
					data.Character person = apdat_.characters_[pageCountry.people_[i]];
					if (person.state_ == 0) {
						continue;
					}
					residents.AddElement(new JInteger(pageCountry.people_[i]));
				}
				if (residents.Size() > 0) {
					SubForm peopleForm = new SubForm(TYPE_PEOPLE);
					peopleForm.list1_ = apdat_.IntegerVectorToIntAry(residents);
					return Push(peopleForm);
				}
			} else if (apdat_.IsPushSoftLabel(3)) {
				// value3_ records the country last shown, so a cruise country list can move its
				// cursor there.
				value3_ = list1_[page_];
				return Pop();
			}
			break;
		case TYPE_COUNTRY_LIST:
		case TYPE_INDUSTRY_SELECT:
		case TYPE_CRUISE_COUNTRY_SELECT:
			if (dialog_ != null) {
				// A yes from the industry confirmation spends the cost. Investment id 0 uses the
				// finance cost and save slot 59; other ids use the resort cost and slot 60. The
				// country's industryCount_ then goes up and the investment starts.
				if (type_ == TYPE_INDUSTRY_SELECT && dialog_.result_ == 0) {
					dialog_ = null;
					CountryData investCountry = apdat_.countryData_[list1_[select_]];
					int industryCost = 0;
					if (invest_.id_ == 0) {
						industryCost = investCountry.GetFinanceIndustryCost();
					} else {
						industryCost = investCountry.GetResortIndustryCost();
					}
					apdat_.SubMoney(industryCost);
					apdat_.AddReport(1, 4, industryCost);
					if (invest_.id_ == 0) {
						apdat_.save_.ints[59] = investCountry.id_;
					} else {
						apdat_.save_.ints[60] = investCountry.id_;
					}
					investCountry.industryCount_++;
					apdat_.StartInvest(invest_);
					return Pop();
				}
				if (type_ == TYPE_CRUISE_COUNTRY_SELECT) {
					// Moves the cursor to the country the country view was last showing, then lets
					// ScrollUpdate bring it into view.
					int returnedCountry = dialog_.value3_;
					for (int i = 0; i < list1_.Length; ++i) {
						if (returnedCountry == list1_[i]) {
							select_ = i;
							break;
						}
					}
					ScrollUpdate(list1_.Length, 6);
				}
				dialog_ = null;
			}
			ScrollControl(list1_.Length, 6);
			// The industry selection has three pages and the other list types have two.
			int pageCount = 2;
			if (type_ == TYPE_INDUSTRY_SELECT) {
				pageCount = 3;
			}
			if (type_ == TYPE_CRUISE_COUNTRY_SELECT) {
				pageCount = 2;
			}
			if (canvas_.CheckKeyRepeat(65536)) {
				page_ = (page_ - 1 + pageCount) % pageCount;
			}
			if (canvas_.CheckKeyRepeat(262144)) {
				page_ = (page_ + 1 + pageCount) % pageCount;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				if (type_ == TYPE_COUNTRY_LIST) {
					// Opens the country pages over the same list, starting at the selected
					// country.
					SubForm countryDetailForm = new SubForm(TYPE_COUNTRY);
					countryDetailForm.list1_ = list1_;
					countryDetailForm.page_ = select_;
					Push(countryDetailForm);
					return Pop();
				}
				if (type_ == TYPE_INDUSTRY_SELECT) {
					CountryData costCountry = apdat_.countryData_[list1_[select_]];
					int investCost = 0;
					string message = null;
					if (invest_.id_ == 0) {
						investCost = costCountry.GetFinanceIndustryCost();
						message = LT("<0>の産業へ\n<1>を投資します", costCountry.name_ + "\t" + YEN(investCost));
					} else {
						investCost = costCountry.GetResortIndustryCost();
						message = LT("<0>の観光へ\n<1>を投資します", costCountry.name_ + "\t" + YEN(investCost));
					}
					// The money check runs only when the cost is positive; a cost of 0 or less
					// goes straight to the confirmation.
					if (0 < investCost && investCost > apdat_.save_.lngs[0]) {
						return Push(MakeDialog("お金が足りません"));
					}
					dialog_ = MakeDialog(message, BUTTONSTR_HAI_IIE);
					return Push(dialog_);
				}
				if (type_ == TYPE_CRUISE_COUNTRY_SELECT) {
					result_ = list1_[select_];
					return Pop();
				}
			} else {
				if (apdat_.IsPushSoftLabel(3)) {
					if (type_ == TYPE_CRUISE_COUNTRY_SELECT) {
						// -99 tells the cruise plan form that nothing was chosen.
						result_ = -99;
					}
					return Pop();
				}
				if (apdat_.IsPushSoftLabel(6)) {
					// Soft label 6 shows every country in state 2, starting on the page of the
					// selected country. It is kept in dialog_ so its value3_ is read when it
					// returns.
					dialog_ = new SubForm(TYPE_COUNTRY);
					Vector openCountries = new Vector();
					for (int i = 0; i < apdat_.countryData_.Length; ++i) {
						CountryData openCountry = apdat_.countryData_[i];
						if (openCountry.state_ == 2) {
							if (list1_[select_] == i) {
								dialog_.page_ = openCountries.Size();
							}
							openCountries.AddElement(new JInteger(i));
						}
					}
					dialog_.list1_ = apdat_.IntegerVectorToIntAry(openCountries);
					return Push(dialog_);
				}
			}
			break;
		case TYPE_PEOPLE:
			if (canvas_.CheckKeyRepeat(131072)) {
				// The scroll limit keeps four rows of people visible.
				scrollValue_ = AppData.Clamp(scrollValue_ - 1, 0, list1_.Length - 4);
			} else if (canvas_.CheckKeyRepeat(524288)) {
				scrollValue_ = AppData.Clamp(scrollValue_ + 1, 0, list1_.Length - 4);
			}
			if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			break;
		case TYPE_INDUSTRY_RESULT:
			bool resultClosed = false;
			frame_++;
			// value2_ is the phase. Phase 0 waits until frame_ passes the value of
			// TYPE_INDUSTRY_SELECT. Phase 1 plays sound 10 for a gain or 11 otherwise at frame 23
			// and ends at frame 25. Phase 2 can close after 13 frames for no change, or 61 frames
			// otherwise.
			if (value2_ == 0 && frame_ > TYPE_INDUSTRY_SELECT) {
				value2_ = 1;
				frame_ = 0;
			} else if (value2_ == 1 && frame_ == 23) {
				if (value1_ > 0) {
					apdat_.PlaySe(10);
				} else {
					apdat_.PlaySe(11);
				}
			} else if (value2_ == 1 && frame_ >= 25) {
				value2_ = 2;
				frame_ = 0;
			} else if (value2_ == 2) {
				if (value1_ == 0 && frame_ >= 13 && canvas_.CheckKeyPulse(1048576)) {
					resultClosed = true;
				}
				if (value1_ != 0 && frame_ >= 61 && canvas_.CheckKeyPulse(1048576)) {
					resultClosed = true;
				}
			}
			if (resultClosed) {
				// value1_ is added to finance_ for investment id 0 and to resort_ otherwise. Until
				// then each update returns true without reaching break.
				CountryData industryCountry = apdat_.GetIndustryCountry(invest_);
				if (invest_.id_ == 0) {
					industryCountry.finance_ += value1_;
				} else {
					industryCountry.resort_ += value1_;
				}
				return Pop();
			} else {
				return true;
			}
		case TYPE_EXCURSION_RESULT:
			int span = 178;
			frame_++;
			// Members move only while no event is on screen: each list1_ position drops by 2 per
			// update.
			if (list2_ == null) {
				for (int i = 0; i < list1_.Length; ++i) {
					int before = list1_[i];
					list1_[i] -= 2;
					// chargePoint is 178 / 2 + 20 = 109. A member is charged in the update its
					// position crosses 109: from 110 to 108, for example.
					int chargePoint = span / 2 + 20;
					if (list1_[i] <= chargePoint && chargePoint < before) {
						Human visitor = (Human)ary1_.ElementAt(i);
						int charge = visitor.GetVisitCharge(apdat_.chipModels_[143], visitor.excursionParam_[1], visitor.excursionParam_[2]);
						// The charge is floored at the initial charge of chip model 143 and logged
						// on the first model-143 building on map 0, if one exists. The member's
						// money is floored at 0.
						charge = AppData.ClampMin(charge, apdat_.chipModels_[143].GetInitialCharge());
						if (apdat_.maps_[0].modelTable_[143].Size() > 0) {
							Building office = (Building)apdat_.maps_[0].modelTable_[143].FirstElement();
							office.AddVisitorRecord(visitor, charge, -1);
						}
						visitor.money_ = AppData.ClampMin(visitor.money_ - charge, 0);
						// A popup record: index 5 holds the height chargePoint + 10, index 6 holds
						// -25, index 7 counts the frames it is shown and index 8 holds the amount.
						ary2_.AddElement(new int[] {
							0,
							0,
							0,
							0,
							0,
							chargePoint + 10,
							-25,
							0,
							charge
						});
						value1_ += charge;
						// A result with no event (-1 in slot 1) is cleared here, so nothing stops
						// the member at the event point.
						if (visitor.excursionResult_[1] == -1) {
							visitor.excursionResult_ = null;
						}
					}
					// eventPoint is 104, after the charge point. A pending event stores {member
					// index, 0} in list2_, which stops the movement until it is handled.
					int eventPoint = span / 2 + 15;
					if (list1_[i] <= eventPoint && eventPoint < before) {
						Human member = (Human)ary1_.ElementAt(i);
						if (member.excursionResult_ != null && member.excursionResult_[1] != -1) {
							list2_ = new int[] {
								i,
								0
							};
						}
					}
				}
			} else {
				// list2_[1] counts the frames the event has been shown: a sound plays at 19, the
				// confirm key works from 30 and the event closes by itself at 1200.
				if (list2_[1] == 19) {
					apdat_.PlaySe(13);
				}
				list2_[1]++;
				if ((list2_[1] >= 30 && canvas_.CheckKeyPulse(1048576)) || list2_[1] >= 1200) {
					Human eventHuman = (Human)ary1_.ElementAt(list2_[0]);
					data.Character eventChara = eventHuman.GetCharacter();
					ExcursionEventData excursionEvent = apdat_.excursionEventData_[eventHuman.excursionResult_[1]];
					// The event is tallied by type in list3_ and kept in ary3_. The member's
					// character id goes to save slot 8 before the script runs, and the script gets
					// tab-separated names.
					list3_[excursionEvent.type_]++;
					ary3_.AddElement(excursionEvent);
					apdat_.save_.ints[8] = eventChara.id_;
					apdat_.ExecuteScript(excursionEvent.execsScript_, false, apdat_.save_.strs[0] + "\t" + apdat_.countryData_[apdat_.save_.ints[TYPE_INDUSTRY_SELECT]].name_ + "\t" + eventChara.name_, null, 0);
					eventHuman.excursionResult_ = null;
					list2_ = null;
				}
			}
			int endPoint = span / 2 - TYPE_SPSET_LIST;
			// Once the last position reaches endPoint, the trip is over: value2_ becomes 1 and all
			// popups are removed.
			if (list1_[list1_.Length - 1] <= endPoint) {
				value2_ = 1;
				ary2_.RemoveAllElements();
			}
			// Backward loop so removals are safe. Each popup ages by one update and is removed at
			// 18.
			for (int i = ary2_.Size() - 1; i >= 0; --i) {
				int[] popup = (int[])ary2_.ElementAt(i);
				if (++popup[7] >= 18) {
					ary2_.RemoveElementAt(i);
				}
			}
			if (value2_ == 1 && canvas_.CheckKeyPulse(1048576)) {
				for (int i = 0; i < ary1_.Size(); ++i) {
					Human returning = (Human)ary1_.ElementAt(i);
					returning.excursionResult_ = null;
					returning.excursionParam_ = null;
					// Event 126 fires once for a type-1 member left with 0 money.
					if (returning.type_ == 1 && returning.money_ == 0 && !apdat_.CheckAlreadyEvent(126)) {
						apdat_.ExecEvent(126, apdat_.save_.strs[0] + "\t" + returning.GetCharacter().name_, null);
					}
				}
				// The sum of charges goes to the balance in one step after the trip.
				apdat_.AddMoney(value1_);
				apdat_.DepartureSignal();
				for (int i = 0; i < apdat_.maps_.Length; ++i) {
					game.Map map = apdat_.maps_[i];
					if (map == null) {
						continue;
					}
					for (int j = 0; j < map.humans_[1].Size(); ++j) {
						Human lodger = (Human)map.humans_[1].ElementAt(j);
						data.Character lodgerChara = lodger.GetCharacter();
						// Lodgers on type-1 maps with flag 256 and at least one lodging day, while
						// examSection_ is 3, get event 194. Save slot 72 is set to one more than
						// slot 1 and the lodger leaves.
						if (lodgerChara.Check(256) && apdat_.examSection_ == 3 && lodger.lodgingDays_ >= 1 && map.type_ == 1) {
							apdat_.save_.ints[8] = lodgerChara.id_;
							apdat_.ExecEvent(194, null, null);
							apdat_.save_.ints[72] = apdat_.save_.ints[1] + 1;
							lodger.ReturnExit();
						}
					}
				}
				// The tour country comes from the save slot indexed by TYPE_INDUSTRY_SELECT.
				CountryData tourCountry = apdat_.countryData_[apdat_.save_.ints[TYPE_INDUSTRY_SELECT]];
				if (!apdat_.CheckAlreadyEvent(EVENT_COMPLETE_TOUR) && tourCountry.excursionGauge_ >= tourCountry.excursionGaugeMax_) {
					apdat_.ExecEvent(EVENT_COMPLETE_TOUR, tourCountry.name_, null);
				}
				// On the first trip only, event 224 is followed by 225 or 226. 225 names the first
				// excursion event's investment (type 1) or item; 226 is used when no event
				// occurred. The gauge is shown as a percent: 30 of 120 gives 25.
				if (!apdat_.CheckAlreadyEvent(224)) {
					apdat_.ExecEvent(224, YEN(value1_), null);
					if (ary3_.Size() > 0) {
						ExcursionEventData firstEvent = (ExcursionEventData)ary3_.FirstElement();
						if (firstEvent.type_ == 1) {
							apdat_.ExecEvent(225, YEN(value1_) + "\t" + tourCountry.name_ + "\t" + tourCountry.excursionGauge_ * 100 / tourCountry.excursionGaugeMax_ + "\t" + LT("投資書") + "\t" + apdat_.investData_[firstEvent.item_].name_, null);
						} else {
							apdat_.ExecEvent(225, YEN(value1_) + "\t" + tourCountry.name_ + "\t" + tourCountry.excursionGauge_ * 100 / tourCountry.excursionGaugeMax_ + "\t" + LT("ｱｲﾃﾑ") + "\t" + apdat_.itemData_[firstEvent.item_].name_, null);
						}
					} else {
						apdat_.ExecEvent(226, YEN(value1_) + "\t" + tourCountry.name_ + "\t" + tourCountry.excursionGauge_ * 100 / tourCountry.excursionGaugeMax_, null);
					}
				}
				if (!apdat_.CheckAlreadyEvent(227)) {
					apdat_.ExecEvent(227, null, null);
				}
				return Pop();
			} else {
				return true;
			}
		case TYPE_SAVE_OR_PHOTO:
			if (canvas_.CheckKeyRepeat(65536)) {
				select_ = (select_ - 1 + 2) % 2;
			}
			if (canvas_.CheckKeyRepeat(262144)) {
				select_ = (select_ + 1) % 2;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				if (select_ == 0) {
					// Choice 0 opens form 8 in place of this one; soft label 7 does the same.
					Push(new SubForm(8));
					return Pop();
				}
				bririlin.unity.ui.Image image = null;
				bririlin.unity.ui.Graphics graphic = null;
				Texture2D texture2D = null;
				try {
					GameForm frmGame = apdat_.frmGame_;
					bool prevSceneMode = frmGame.sceneMode_;
					// Draws the game form into an offscreen image of the game size, with
					// sceneMode_ set to true for the draw and put back afterward.
					image = bririlin.unity.ui.Image.CreateImage(view_.GetGameWidth(), view_.GetGameHeight(), bririlin.unity.ui.Image.Format.RGB24, bririlin.unity.ui.Image.Filter.Default);
					graphic = image.GetGraphics();
					frmGame.sceneMode_ = true;
					frmGame.Draw(graphic);
					frmGame.sceneMode_ = prevSceneMode;
					// Each resource is disposed and set to null on the normal path, so the finally
					// block disposes only what an exception left open.
					graphic.Dispose(false);
					graphic = null;
					texture2D = (Texture2D)(object)image.GetImage();
					image.Dispose();
					image = null;
					Push("画面を保存しました。");
				} catch (System.Exception ex) {
					Push(MakeDialog("撮影に失敗しました"));
					Log.Info(ex);
					return Pop();
				} finally {
					if (graphic != null) {
						graphic.Dispose(false);
					}
					graphic = null;
					if (image != null) {
						image.Dispose();
					}
					image = null;
				}
			} else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			} else if (apdat_.IsPushSoftLabel(7)) {
				Push(new SubForm(8));
				return Pop();
			}
			break;
		case TYPE_GUIDEBOOK:
			// Page 0 counts up the category scores one at a time. A negative list2_ value is a
			// delay that counts up to 0. At 0 the score rises by TYPE_CRUISE_PLAN_CHANGE per
			// update, capped at the exam score, and state 1 is set when it is reached. A positive
			// value counts to 10 and then moves to the next category.
			if (page_ == 0) {
				if (4 <= select_) {
					if (canvas_.CheckKeyPulse(1048576)) {
						page_++;
						frame_ = 0;
						frame2_ = 0;
					}
				} else if (list2_[select_] < 0) {
					list2_[select_]++;
				} else if (list2_[select_] == 0) {
					int step = TYPE_CRUISE_PLAN_CHANGE;
					list1_[select_] = AppData.ClampMax(list1_[select_] + step, apdat_.examScore_[select_]);
					if (list1_[select_] == apdat_.examScore_[select_]) {
						list2_[select_] = 1;
					}
				} else if (list2_[select_] > 0) {
					list2_[select_]++;
					if (list2_[select_] >= 10) {
						select_++;
						frame_ = 0;
						// A following category whose maximum score is 0 is skipped once.
						if (select_ < 4 && apdat_.examMaxScore_[select_] == 0) {
							select_++;
						}
					}
				}
				// The confirm key shows every final score at once and moves the cursor past the
				// last category, so the next confirm goes to page 1.
				if (canvas_.CheckKeyPulse(1048576)) {
					for (int i = 0; i < apdat_.examScore_.Length; ++i) {
						list1_[i] = apdat_.examScore_[i];
						list2_[i] = 10;
						select_ = list1_.Length;
						frame_ = 0;
					}
				}
			} else if (page_ == 1) {
				int last = list1_.Length - 1;
				if (list2_[last] < 0) {
					list2_[last]++;
					if (list2_[last] == 0) {
						frame_ = 0;
						frame3_ = 0;
					}
				} else if (list2_[last] == 0) {
					// Bigger totals count up for longer: under 100 take 5 frames, under 500 take
					// 20, under 1000 take TYPE_SPSET_LIST and the rest take 60.
					int duration = 60;
					if (value1_ < 100) {
						duration = 5;
					} else if (value1_ < 500) {
						duration = 20;
					} else if (value1_ < 1000) {
						duration = TYPE_SPSET_LIST;
					}
					list1_[last] = Graph.Easing(0, value1_, duration, frame_, 60);
					// After the easing ends, frame3_ holds for three more updates before the exact
					// total is set and state 1 starts.
					if (frame_ >= duration || list1_[last] == value1_) {
						frame3_++;
						if (frame3_ > 3) {
							list1_[last] = value1_;
							list2_[last] = 1;
							frame_ = 0;
							frame3_ = 0;
						}
					} else {
						frame_++;
					}
				} else if (list2_[last] == 1) {
					// State 1 lasts 10 updates, then state 2 waits for the confirm key to open
					// page 2.
					frame_++;
					if (frame_ > 10) {
						list2_[last] = 2;
					}
				} else if (list2_[last] == 2) {
					frame_++;
					if (canvas_.CheckKeyPulse(1048576)) {
						page_++;
					}
				}
				// The confirm key skips the count and jumps to state 2 with the final total.
				if (list2_[last] < 10 && canvas_.CheckKeyPulse(1048576)) {
					list1_[last] = value1_;
					list2_[last] = 2;
				}
			} else {
				bool guideClosed = false;
				if (canvas_.CheckKeyRepeat(65536)) {
					// list3_[0] is the current page among list3_[1] pages. The confirm key past
					// the last page, 2 of 3 for example, closes the guide.
					list3_[0] = (list3_[0] - 1 + list3_[1]) % list3_[1];
				}
				if (canvas_.CheckKeyRepeat(262144)) {
					list3_[0] = (list3_[0] + 1 + list3_[1]) % list3_[1];
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					list3_[0]++;
					if (list3_[0] >= list3_[1]) {
						guideClosed = true;
					}
				}
				if (guideClosed) {
					// The prize is the bonus plus the fixed prize for rank value3_, paid through
					// event 116.
					int prize = apdat_.GetPrizeBonus() + AppData.EXAM_RANK_PRIZE[value3_];
					apdat_.ExecEvent(116, YEN(prize), new int[] {
						prize
					});
					int oldRank = apdat_.greatestExamRank_[apdat_.examSection_];
					int newRank = value3_;
					// Rewards apply only when the rank improves. The loops cover the ranks above
					// oldRank up to newRank inclusive.
					if (oldRank < newRank) {
						// Column 0 of EXAM_RANK_PARAM is the star count, used below for the star
						// text and the new total.
						int oldStars = AppData.EXAM_RANK_PARAM[oldRank][0];
						int newStars = AppData.EXAM_RANK_PARAM[newRank][0];
						bool hasBonus = false;
						for (int i = oldRank + 1; i <= newRank; ++i) {
							if (apdat_.rankData_[apdat_.examSection_].bonus_[i].Length > 0) {
								hasBonus = true;
								break;
							}
						}
						// Reaching the last rank runs the section's final script in place of the
						// star events. Event 211 follows 210 only when a rank in the gained range
						// has bonus items.
						if (newRank == AppData.EXAM_RANK_PARAM.Length - 1) {
							apdat_.ExecuteScript(apdat_.rankData_[apdat_.examSection_].finalScript_, true, apdat_.rankData_[apdat_.examSection_].name_, null, 0);
						} else if (oldStars < newStars) {
							int stars = AppData.EXAM_RANK_PARAM[newRank][0];
							string starText = string.Empty;
							if (stars == 1) {
								starText = "一つ星";
							} else if (stars == 2) {
								starText = "二つ星";
							} else if (stars == 3) {
								starText = "三つ星";
							} else if (stars == 4) {
								starText = "四つ星";
							} else if (stars == 5) {
								starText = "五つ星";
							}
							starText = apdat_.rankData_[apdat_.examSection_].name_ + "\t" + LT(starText) + "\t" + (apdat_.GetTotalStar() + newStars - oldStars);
							apdat_.ExecEvent(210, starText, null);
							if (hasBonus) {
								apdat_.ExecEvent(211, starText, null);
							}
						}
						// Save slot 72 is reset to -1 whenever the rank improves.
						apdat_.save_.ints[72] = -1;
						for (int i = oldRank + 1; i <= newRank; ++i) {
							for (int j = 0; j < apdat_.rankData_[apdat_.examSection_].bonus_[i].Length; ++j) {
								int[] bonus = apdat_.rankData_[apdat_.examSection_].bonus_[i][j];
								apdat_.AddPopupScriptBuffer(new int[] {
									6,
									bonus[0],
									bonus[1]
								}, 0, LT("副賞『<co=000080><0></co>』<1>個獲得", apdat_.itemData_[bonus[0]].name_ + "\t" + bonus[1]));
							}
						}
						// The best rank and best score are recorded only inside the improvement
						// branch.
						if (apdat_.greatestExamRank_[apdat_.examSection_] < value3_) {
							apdat_.greatestExamRank_[apdat_.examSection_] = value3_;
						}
						if (apdat_.greatestExamScore_[apdat_.examSection_] < value1_) {
							apdat_.greatestExamScore_[apdat_.examSection_] = value1_;
						}
					}
					// The section count and the latest scores are updated on every close, whether
					// or not the rank improved.
					apdat_.sectionCount_[apdat_.examSection_]++;
					for (int i = 0; i < apdat_.sectionLatestExam_[apdat_.examSection_].Length; ++i) {
						apdat_.sectionLatestExam_[apdat_.examSection_][i] = apdat_.examScore_[i];
					}
					return Pop();
				}
			}
			break;
		case TYPE_DISPATCH_SELECT:
			if (canvas_.CheckKeyRepeat(65536)) {
				select_ = (select_ - 1 + list1_.Length) % list1_.Length;
			}
			if (canvas_.CheckKeyRepeat(262144)) {
				select_ = (select_ + 1) % list1_.Length;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				// The chosen character is passed to DispatchJudgement and named in event 201.
				apdat_.DispatchJudgement(apdat_.characters_[list1_[select_]]);
				apdat_.ExecEvent(201, apdat_.characters_[list1_[select_]].name_, null);
				return Pop();
			} else if (apdat_.IsPushSoftLabel(15)) {
				// The hint script comes from rankData_ at the character index minus
				// CHARA_JUDGEMENTS.
				int rankIndex = list1_[select_] - AppData.CHARA_JUDGEMENTS;
				apdat_.ExecuteScript(apdat_.rankData_[rankIndex].hintScript_, false, null, null, 0);
			}
			break;
		case TYPE_THEATER_DICTIONARY:
			if (canvas_.CheckKeyRepeat(65536)) {
				page_ = (page_ - 1 + list1_.Length) % list1_.Length;
			}
			if (canvas_.CheckKeyRepeat(262144)) {
				page_ = (page_ + 1) % list1_.Length;
			}
			if (apdat_.IsPushSoftLabel(3)) {
				// On close, entries marked in list2_ whose sysSave_ bins[7] value is 1 are set to
				// 2.
				for (int i = 0; i < list2_.Length; ++i) {
					if (list2_[i] > 0 && apdat_.sysSave_.bins[7][i] == 1) {
						apdat_.sysSave_.bins[7][i] = 2;
					}
				}
				return Pop();
			}
			break;
		}
		// Returning true keeps the form on the stack for the next update.
		return true;
	}
  }
}
