/*
 * Advances the clock held in the save's int slots and reacts to every boundary the step crosses.
 * ProgressTime captures the old counters first, adds the step with carries, then compares old and
 * new values: hour changes, night/day switches, rollovers of ints[1] and ints[0], and fixed
 * thresholds crossed within the day. These comparisons reset reports, change humans, start
 * scripted events, move investments through their states and restock store items, all through the
 * shared apdat_ data. Small helpers pick a chip's resource set, and BuildMode overloads forward
 * defaults.
 */
using UnityEngine;

using bririlin.unity.ui;
using bririlin.unity.util;

using main;
using data;
using game;

using MyDelayEvent = game.DelayEvent;


namespace form
{
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// Moves game time forward by add units and runs every check tied to that step; the order
		/// of blocks matters because later ones read counters and flags that earlier ones change in
		/// this same call.
		/// </summary>
		public void ProgressTime(int add, int frameCount)
		{
			// All old counters are read before the increment below, since every later block
			// detects a change by comparing these copies with the updated save values.
			int oldMin = apdat_.save_.ints[3];
			int oldDay = apdat_.save_.ints[0];
			int oldMonth = apdat_.save_.ints[1];
			int oldYear = apdat_.save_.ints[2];
			MapChip[][] deckChips = apdat_.maps_[0].GetDeckMapChips();

			// Carries with fixed limits: ints[3] wraps at 86400 into ints[2], ints[2] wraps at 4
			// into ints[1], ints[1] wraps at 12 into ints[0]. Example: ints[3]=86000 with add=1000
			// gives 87000, so ints[3] becomes 600 and ints[2] goes up by one. The while loop
			// handles a step spanning several wraps.
			apdat_.save_.ints[3] += add;
			while (apdat_.save_.ints[3] >= 86400)
			{
				apdat_.save_.ints[2]++;
				apdat_.save_.ints[3] -= 86400;
				if (apdat_.save_.ints[2] >= 4)
				{
					apdat_.save_.ints[2] = 0;
					apdat_.save_.ints[1]++;
					if (apdat_.save_.ints[1] >= 12)
					{
						apdat_.save_.ints[1] = 0;
						apdat_.save_.ints[0]++;
					}
				}
			}

			// oldTime is built from the copied ints[2] and ints[3], newTime from the updated save;
			// hours are integer divisions, so 29400/3600 is 8.
			int oldTime = apdat_.GetTime(oldYear, oldMin);
			int newTime = apdat_.GetTime();
			int oldHour = oldTime / 3600;
			int newHour = newTime / 3600;
			// A new hour below the old one means the derived time wrapped during this step; that
			// wrap sets autoSave_.
			if (newHour < oldHour)
			{
				autoSave_ = true;
			}

			if (newHour < oldHour)
			{
				// On that same wrap, each human in humans_[1] of map 0 only gains one lodging day.
				for (int i = 0; i < apdat_.maps_[0].humans_[1].Size(); i++)
				{
					Human human = (Human)apdat_.maps_[0].humans_[1].ElementAt(i);
					human.lodgingDays_++;
				}
			}

			// Fires only when the step moves between night and day. Every human in humans_[1] on
			// each non-null map switches timezone, and seasonFrame_ restarts at 0.
			if (apdat_.CheckNightTime(apdat_.GetTime(oldYear, oldMin)) != apdat_.CheckNightTime(apdat_.GetTime(apdat_.save_.ints[2], apdat_.save_.ints[3])))
			{
				if (apdat_.IsTimeEffectEnable())
				{
					ResetOffscreen();
				}
				seasonFrame_ = 0;

				for (int mapNo = 0; mapNo < apdat_.maps_.Length; mapNo++) {
					if(apdat_.maps_[mapNo] == null) continue;
					java.util.Vector vector = apdat_.maps_[mapNo].humans_[1];
					for (int i = 0; i < vector.Size(); i++)
					{
						Human human = (Human)vector.ElementAt(i);
						human.ChangeTimezone();
					}
				}
				apdat_.RedrawSeaImagePattern();
			}

			// When ints[1] changed, each building returned by GetMapChips for this kind value on
			// map 0 changes its tree and is re-registered in its own map's building list.
			if (oldMonth != apdat_.save_.ints[1])
			{
				Map map = apdat_.maps_[0];
				Building[] buildings = map.GetMapChips(262144);
				for (int i = 0; i < buildings.Length; i++)
				{
					buildings[i].ChangeTree();
					buildings[i].map_.UpdateBuildingList(buildings[i]);
				}
			}

			if (oldMonth != apdat_.save_.ints[1])
			{
				// Monthly reset: every cell of recordReports_[0] is zeroed and the log entry for
				// the finished period is written with oldMonth.
				for (int i = 0; i < apdat_.recordReports_[0].Length; i++)
				{
					for (int j = 0; j < apdat_.recordReports_[0][i].Length; j++)
					{
						apdat_.recordReports_[0][i][j] = 0;
					}
				}
				apdat_.AddLodgingLog(-1, 3, oldMonth);
				apdat_.save_.ints[66]++;
				// ints[73] counts month changes while the BEACH flag is set; that flag is raised
				// by event 198 further down.
				if (BitUtil.Check(apdat_.save_.ints[6], (int)ExistFlag.BEACH))
				{
					apdat_.save_.ints[73]++;
				}
				// ints[77] counts down by one per month change and stops at zero.
				if (apdat_.save_.ints[77] > 0)
				{
					apdat_.save_.ints[77]--;
				}
				// ints[82] counts month changes while chip model 138 has state 1; the block at
				// threshold 57600 acts when it equals 12.
				if (apdat_.chipModels_[138].state_ == 1)
				{
					apdat_.save_.ints[82]++;
				}
			}
			// recordReports_[1] is cleared only when ints[0] changes, that is after twelve carries
			// of ints[1].
			if (oldDay != apdat_.save_.ints[0])
            {
				for (int i = 0; i < apdat_.recordReports_[1].Length; i++)
				{
					for (int j = 0; j < apdat_.recordReports_[1][i].Length; j++)
					{
						apdat_.recordReports_[1][i][j] = 0;
					}
				}
			}

			if (oldMonth != apdat_.save_.ints[1])
			{
				// Visitor records are removed using the new ints[1] value, after the carry.
				for (int i = 0; i < apdat_.maps_[0].buildings_.Size(); i++)
				{
					Building building = ((Building)apdat_.maps_[0].buildings_.ElementAt(i));
					building.RemoveVisitorRecord(apdat_.save_.ints[1]);
				}
			}

			// Runs once per change of the hour value, in either direction, including the wrap.
			if (oldHour != newHour)
			{
				// Builders are visited from the end so that, if RemoveHuman drops one from this
				// vector, the elements still to visit keep their indices. A builder stays only
				// while some human in humans_[1] on any map has the character index of its invited
				// investment.
				for (int i = apdat_.maps_[0].humans_[2].Size() - 1; i >= 0; i--)
				{
					Human builder = (Human)apdat_.maps_[0].humans_[2].ElementAt(i);
					if (builder.inviteInvest_ == -1) continue;
					int chara = apdat_.investData_[builder.inviteInvest_].inviteChara_;
					bool pres = false;
					for (int mapno = 0; mapno < apdat_.maps_.Length; mapno++) {
						if(apdat_.maps_[mapno] == null) continue;
						for (int j = 0; j < apdat_.maps_[mapno].humans_[1].Size(); j++)
						{
							Human human = (Human)apdat_.maps_[mapno].humans_[1].ElementAt(j);
							if (human.characterIndex_ == chara)
							{
								pres = true;
							}
						}
					}
					if (pres == false)
					{
						// Any exception from RemoveHuman is caught and ignored, so the remaining
						// builders are still checked.
						try {
							apdat_.RemoveHuman(builder);
						}
						catch (System.Exception)
						{
						}
					}
				}

				// For each finished building of model 143 with no humans, the search looks across
				// all maps for any human in humans_[0] with workType_ 1; if none exists, one is
				// created on map 0 and bound to the building as its worker.
				for (int i = 0; i < apdat_.maps_[0].modelTable_[143].Size(); i++)
				{
					Building building = ((Building)apdat_.maps_[0].modelTable_[143].ElementAt(i));
					if (building.IsConstructing())
					{
						continue;
					}
					if (building.humans_.Size() > 0)
					{
						continue;
					}
					bool exist = false;
					for (int mapno = 0; mapno < apdat_.maps_.Length; mapno++) {
						if(apdat_.maps_[mapno] == null) continue;
						
						java.util.Vector vector = apdat_.maps_[mapno].humans_[0];
						for (int j = 0; j < vector.Size(); j++)
						{
							Human human = (Human)vector.ElementAt(j);
							if (human.workType_ == 1)
							{
								exist = true;
							}
						}
					}
					if (!exist)
					{
						Map map = apdat_.maps_[0];
						MapChip mapchip = building.mapchip_;
						ChipModel model = building.model_;

						// The new human takes the building's deck, visits it from the model's
						// first node, takes the model's height and is added to the building's
						// human list so the Size() check above skips this building next hour.
						Human minopt = apdat_.CreateHuman(map, 0, 2);
						minopt.deck_ = mapchip.deck_;
						minopt.visit_ = building;
						minopt.SetVisitNode(model.nodeTable_[1][0][0]);
						minopt.h_ = model.height_;
						minopt.workType_ = 1;
						minopt.workshop_ = building;
						minopt.ChangeState(2);
						building.humans_.AddElement(minopt);
					}
				}
                // Type 1 investments in state 4 go back to state 1 once no human in humans_[1] on
                // any map carries their index in inviteInvest_. The break leaves only the inner
                // loop; the map loop still runs.
                for (int i = 0; i < apdat_.investData_.Length; i++)
                {
                    InvestData investData = apdat_.investData_[i];
                    if (investData.type_ == 1 && investData.state_ == 4)
                    {
                        bool pres = false;
						for (int mapno = 0; mapno < apdat_.maps_.Length; mapno++) {
							if(apdat_.maps_[mapno] == null) continue;
							
							java.util.Vector vector = apdat_.maps_[mapno].humans_[1];
							for (int j = 0; j < vector.Size(); j++)
							{
								Human human = (Human)vector.ElementAt(j);
								if (human.inviteInvest_ == i)
								{
									pres = true;
									break;
								}
							}
						}
                        if (!pres)
                        {
                            investData.ChangeState(1);
                        }
                    }
                }
            }

            // Map 1 is optional, so everything here is skipped while it is null.
            if (apdat_.maps_[1] != null) {
			
				// With ints[45] equal to 3, only the first state-11 human in humans_[2] is
				// examined; it moves to state 18 once its script is empty, and the break ends the
				// search whether or not it moved.
				if (apdat_.save_.ints[45] == 3)
				{
					for (int i = 0; i < apdat_.maps_[1].humans_[2].Size(); i++)
					{
						Human human = (Human)apdat_.maps_[1].humans_[2].ElementAt(i);
						if (human.state_ == 11)
						{
							if (human.script_.Size() == 0)
							{
								human.ChangeState(18);
							}
							break;
						}
					}
				}
				// This runs on every call while newHour is 14 or more, not only when hour 14 is
				// crossed. Each state-18 human waits 60 times its index before the bus call, so
				// the humans at index 0 and 2 wait 0 and 120.
				if (newHour >= 14)
				{
					for (int i = 0; i < apdat_.maps_[1].humans_[2].Size(); i++)
					{
						Human human = (Human)apdat_.maps_[1].humans_[2].ElementAt(i);
						if (human.state_ == 18)
						{
							human.AddCommandWait(i * 60);
							apdat_.CallBus(human);
						}
					}
				}
			}

			// The pattern oldTime < T && T <= newTime fires once, on the step that crosses T; a
			// step that wraps the time cannot match. 29400 is 600 past 8*3600, so it falls in hour
			// 8.
			int totTime = 29400;
			if (oldTime < totTime && totTime <= newTime && apdat_.save_.ints[42] != -1)
			{
				int season = apdat_.GetSeason(apdat_.save_.ints[1]);
				CountryData country = apdat_.countryData_[apdat_.save_.ints[42]];
				if (season == 3)
				{
					if (country.area_ == 0 || country.area_ == 3)
					{
						// With season 3, country area 0 or 3 and a one-in-three roll, a group of 3
						// plus Random(4) humans is spawned.
						if (AppData.Random(3) == 0)
						{
							Map map = apdat_.maps_[0];
							int way = 0;
							int max = 3 + AppData.Random(4);
							for (int i = 0; i < max; i++)
							{
								// Each human starts beyond the last column with random offsets of
								// up to 4 columns and 2 decks, four rows before row 0, then walks
								// rows 0 through GetHeightNum()+7 and removes itself.
								Human human = apdat_.CreateHuman(map, 3, 13);
								int iR = map.GetWidthNum() - 1;
								int jR = map.GetOpenDeck() + 1;
								iR += AppData.Random(5);
								jR += AppData.Random(3);
								int[] isoR = apdat_.GetIsometric(iR, -4);
								human.SetPosition(isoR[0] + BOTTOM_INFO_BAR, isoR[1] + MINI_SIZE_W, 3);
								human.deck_ = jR;
								human.flag_ = 512;
								human.dir_ = 2;
								human.ChangeState(0);
								human.AddCommandWait(way);
								for (int j = 0; j < map.GetHeightNum() + 8; j++)
								{
									isoR = apdat_.GetIsometric(iR, j);
									human.AddCommandMove(isoR[0] + BOTTOM_INFO_BAR, isoR[1] + MINI_SIZE_W, 0);
								}
								human.AddCommandRemove();
								// Start delays grow alternately: after even indices by 5 plus
								// Random(5), after odd ones by 10 plus Random(10), so the first
								// human leaves at once and the rest follow in short and long gaps.
								if (i % 2 == 0)
								{
									way += 5 + AppData.Random(5);
								}
								else
								{
									way += 10 + AppData.Random(10);
								}
							}
						}
					}
				}
			}

			if (oldTime < 33000 && 33000 <= newTime)
			{
				// Like the later threshold blocks, this compares oldMonth + 1 with the month
				// numbers 1 to 12.
				int month = oldMonth + 1;
				// This block tests event 199 before the block below can execute it, so on the call
				// that first runs event 199 the generator block stays skipped.
				if (apdat_.CheckAlreadyEvent(199))
				{
					if (month == 10 || month == 4)
					{
						for (int i = 0; i < 4; i++)
						{
							apdat_.JudgementGenerator(i);
						}
						apdat_.ExecEvent(200, null, null);
						SubForm subForm = new SubForm(53);
						Push(subForm);
					}
				}

				// Setup of judge slot CHARA_JUDGEMENTS + 1. Ages 0, 1 and 2 are tried in order,
				// three random genders each, up to nine tries in all.
				if (!apdat_.CheckAlreadyEvent(199) && month == 10)
				{
					apdat_.ExecEvent(199, null, null);

					int last = 1;
					Character judge = apdat_.characters_[AppData.CHARA_JUDGEMENTS + last];
					bool ok = false;
					for (int age = 0; age <= 2; age++)
					{
						for (int i = 0; i < 3; i++)
						{
							judge.gender_ = AppData.Random(2);
							judge.age_ = age;
							// Head candidates share the judge's age and gender, pass flag 1024 and
							// have a head_ not already listed, so each head_ value appears once.
							java.util.Vector head = new java.util.Vector();
							for (int charaNo = 0; charaNo < apdat_.characters_.Length; charaNo++)
							{
								Character chara = apdat_.characters_[charaNo];
								if (chara.age_ != judge.age_ || chara.gender_ != judge.gender_)
								{
									continue;
								}
								if (!chara.Check(1024))
								{
									continue;
								}
								bool flag = true;
								for (int j = 0; j < head.Size() && flag; j++)
								{
									int headGenerator = ((java.lang.JInteger)head.ElementAt(j)).IntValue();
									if (chara.head_ == apdat_.characters_[headGenerator].head_)
									{
										flag = false;
									}
								}
								if (flag)
								{
									head.AddElement(new java.lang.JInteger(charaNo));
								}
							}

							// Body candidates need only the same gender, flag 2048 and a hometown
							// country in state 2; duplicates are judged by body_[0] alone.
							java.util.Vector sibody = new java.util.Vector();
							for (int charaNo = 0; charaNo < apdat_.characters_.Length; charaNo++)
							{
								Character chara = apdat_.characters_[charaNo];
								if (chara.gender_ != judge.gender_)
								{
									continue;
								}
								if (!chara.Check(2048))
								{
									continue;
								}
								if (chara.hometown_ == -1 || apdat_.countryData_[chara.hometown_].state_ != 2)
								{
									continue;
								}
								bool flag = true;
								for (int j = 0; j < sibody.Size() && flag; j++)
								{
									int headGenerator = ((java.lang.JInteger)sibody.ElementAt(j)).IntValue();
									if (chara.body_[0] == apdat_.characters_[headGenerator].body_[0])
									{
										flag = false;
									}
								}
								if (flag)
								{
									sibody.AddElement(new java.lang.JInteger(charaNo));
								}
							}
							// If either list is empty the try is repeated with a new gender; when
							// all nine fail, the judge is dispatched with the last random gender
							// and age and its earlier appearance.
							if (head.Size() == 0 || sibody.Size() == 0)
							{
								continue;
							}
							int rand = -1;
							rand = AppData.Random(head.Size());
							rand = ((java.lang.JInteger)head.ElementAt(rand)).IntValue();
							// Head and sunglasses come from one random candidate; every body part
							// and the hometown come from a second, independent one.
							judge.head_ = apdat_.characters_[rand].head_;
							judge.sunglasses_ = apdat_.characters_[rand].sunglasses_;
							rand = AppData.Random(sibody.Size());
							rand = ((java.lang.JInteger)sibody.ElementAt(rand)).IntValue();
							for (int j = 0; j < judge.body_.Length; j++)
							{
								judge.body_[j] = apdat_.characters_[rand].body_[j];
							}
							judge.hometown_ = apdat_.characters_[rand].hometown_;

							if (judge.hometown_ < 0)
							{
								judge.hometown_ = 0;
							}

							ok = true;
							break;
						}
						if (ok)
						{
							break;
						}
					}
					apdat_.DispatchJudgement(judge);
				}
			}

			int molder = 18600;
			// Threshold 18600 fires only when ints[72] holds oldMonth; setting it to -1 makes
			// event 195 and sub-form 50 a one-time result for that value.
			if (oldTime < molder && molder <= newTime && apdat_.save_.ints[72] == oldMonth)
			{
				apdat_.save_.ints[72] = -1;
				apdat_.ExecEvent(195, null, null);
				SubForm subForm = new SubForm(50);
				Push(subForm);
			}		

			int ads = 55800;
			if (oldTime < ads && ads <= newTime)
			{
				int month = oldMonth + 1;
				if (!apdat_.CheckAlreadyEvent(178) && month == 6)
				{
					apdat_.ExecEvent(178, null, null);
				}
			}

			int armor = 51000;
			// Start-port bonus for the current country, granted once. pay is 100000 times the
			// count of countries already flagged, so with two flagged countries pay is 200000.
			if (apdat_.IsStartPort() && oldTime < armor && armor <= newTime)
			{
				CountryData country = apdat_.countryData_[apdat_.save_.ints[42]];
				if (!(country.startBonus_))
				{
					int pay = 0;
					for (int i = 0; i < apdat_.countryData_.Length; i++)
					{
						if (apdat_.countryData_[i].startBonus_)
						{
							pay++;
						}
					}
					pay *= 100000;
					int hoboggen = -1;
					// The first character with flag 512 from this country goes into ints[8] before
					// event 240 runs, or -1 when none matches.
					for (int i = 0; i < apdat_.characters_.Length; i++)
					{
						if (apdat_.characters_[i].Check(512) && apdat_.characters_[i].hometown_ == country.id_)
						{
							hoboggen = i;
							break;
						}
					}
					apdat_.save_.ints[8] = hoboggen;
					apdat_.ExecEvent(240, YEN(pay), new int[]{pay});
					// Setting the flag after the event makes the next country's bonus one step
					// higher.
					country.startBonus_ = true;
				}
			}

            int carpet = 43800;
            if (oldTime < carpet && carpet <= newTime)
            {
                int month = oldMonth + 1;
                if (!apdat_.CheckAlreadyEvent(118) && month == 8)
                {
                    // Event 118 also raises the STORE flag, which enables the monthly restock
                    // below.
                    apdat_.ExecEvent(118, null, null);
                    apdat_.save_.ints[6] |= (int)ExistFlag.STORE;
				}
				if (!apdat_.CheckAlreadyEvent(191) && month == 5)
				{
					apdat_.ExecEvent(191, null, null);
				}
				if (!apdat_.CheckAlreadyEvent(198) && month == 7)
				{
					apdat_.ExecEvent(198, null, null);
					apdat_.save_.ints[6] |= (int)ExistFlag.BEACH;
				}
				// Event 238 needs the FRESHAIR flag and runs at month 9, or at any month once
				// ints[0] is 1 or more.
				if (BitUtil.Check(apdat_.save_.ints[6], ((int)ExistFlag.FRESHAIR)) && !apdat_.CheckAlreadyEvent(238))
				{
					if (month == 9 || apdat_.save_.ints[0] >= 1)
					{
						apdat_.ExecEvent(238, null, null);
					}
				}
				// While ints[0] is 0, crossing this threshold in month 11 marks only the first
				// SHOP_SALE_CARPET entry whose model is not in state 1.
				if (apdat_.save_.ints[0] == 0 && month == 11)
				{
					for (int i = 0; i < AppData.SHOP_SALE_CARPET.Length; i++)
					{
						ChipModel model = apdat_.chipModels_[AppData.SHOP_SALE_CARPET[i][1]];
						if (model.state_ != 1)
						{
							apdat_.SetFindItem(AppData.SHOP_SALE_CARPET[i][0], true);
							break;
						}
					}
				}
            }

			int kido = 57600;
			if (oldTime < kido && kido <= newTime)
			{
                if (!apdat_.CheckAlreadyEvent(123) && oldMonth + 1 == 6)
                {
                    apdat_.ExecEvent(123, null, null);
				}
				// With ints[82] at 12, find ends as the last category-8 item whose data_[0][0] is
				// 1, and other counts category-8 items already set in sysSave_.bins[7]; event 243
				// and the mark happen only while other is at most 1.
				if (apdat_.save_.ints[82] == 12)
				{
					int other = 0;
					int find = -1;
					for (int i = 0; i < apdat_.itemData_.Length; i++)
					{
						if (apdat_.itemData_[i].category_ == 8)
						{
							if (apdat_.itemData_[i].data_[0][0] == 1)
							{
								find = i;
							}
							if (apdat_.sysSave_.bins[7][i] != 0)
							{
								other ++;
							}
						}
					}
					if (other <= 1)
					{
						apdat_.ExecEvent(243, null, null);
						apdat_.sysSave_.bins[7][find] = 1;
					}
				}
			}

            // When ints[1] is a multiple of 3 and the hour crosses 15, a search run starts:
            // ints[26] is the active flag and ints[27] counts successful searches.
            if (apdat_.save_.ints[1] % 3 == 0 && oldHour < 15 && 15 <= newHour)
            {
                apdat_.save_.ints[26] = 1;
                apdat_.save_.ints[27] = 0;
            }
            // Searches run only while no popup is queued. A search that finds nothing ends the
            // run; otherwise the run ends after three successful searches.
            if (apdat_.save_.ints[26] == 1 && apdat_.popupMessages_.Size() == 0)
            {
                int count = apdat_.UpdateFindInvest(true, true, 2);
                if (count == 0)
                {
                    apdat_.save_.ints[26] = 0;
                }
                else
                {
                    apdat_.save_.ints[27]++;
                    if (apdat_.save_.ints[27] >= 3)
                    {
                        apdat_.save_.ints[26] = 0;
                    }
                }
            }
            // ints[19] drops by one per call, not per unit of time. It may go below zero while
            // popups are queued; the next search then resets it to 65 if it found something, else
            // 25.
            apdat_.save_.ints[19]--;
            if (apdat_.save_.ints[19] <= 0 && apdat_.popupMessages_.Size() == 0)
            {
                int count = apdat_.UpdateFindInvest(true, true, 1);
                if (count > 0)
                {
                    apdat_.save_.ints[19] = 65;
                }
                else
                {
                    apdat_.save_.ints[19] = 25;
                }
            }

			for (int i = 0; i < apdat_.investData_.Length; i++)
			{
				InvestData investData = apdat_.investData_[i];
				if (investData.state_ != 3)
				{
					continue;
				}
				// A reAppearCountMax_ of -1 means no limit. Example: with a max of 2 and a count
				// of 2, the project stays in state 3 for good.
				if (investData.reAppearCountMax_ == -1 ||
				investData.reAppearCount_ < investData.reAppearCountMax_)
				{
					investData.reAppearTime_ += add;
					// The *4 and /4 cancel exactly, so the wait is reAppearInterval_ * VIEW_Y *
					// 3600 units; on reaching it the project returns to state 0, a popup script is
					// queued and the count rises.
					if (investData.reAppearTime_ >= investData.reAppearInterval_*VIEW_Y*60*60*4 / 4)
					{
						investData.state_ = 0;
		                apdat_.AddPopupScriptBuffer(new int[]{ 18, investData.id_ }, 0, null);
						investData.reAppearCount_++;
					}
				}
			}
            for (int i = 0; i < apdat_.investData_.Length; i++)
            {
                InvestData investData = apdat_.investData_[i];
                if (investData.state_ != 2)
                {
                    continue;
                }
                // developTime_ is clamped at developTimeMax_ so the >= test below is an equality
                // test.
                investData.developTime_ = AppData.ClampMax(investData.developTime_ + add, investData.developTimeMax_);
                if (investData.developTime_ >= investData.developTimeMax_)
                {
                    // Holding at developTimeMax_ - 1 defers completion; the next call adds again
                    // and rechecks. Type 1 is always held, so this loop never completes it; type 2
                    // is held only when the start port equals ints[42].
                    if (investData.type_ == 2)
                    {
                        if (apdat_.GetStartPort() == apdat_.save_.ints[42])
                        {
                            investData.developTime_ = investData.developTimeMax_ - 1;
                        }
                    }
                    else if (investData.type_ == 1)
					{
						investData.developTime_ = investData.developTimeMax_ - 1;
                    }
                    else
                    {
                        // Other types without a fixed finish time also wait while it is night or
                        // popups are queued.
                        if (investData.finishTime_ == -1)
                        {
                            if (apdat_.CheckNightTime() || apdat_.popupMessages_.Size() > 0)
                            {
                                investData.developTime_ = investData.developTimeMax_ - 1;
                            }
                        }
                    }
                    // Completion: state 3, a popup with the project name and, for type 3, the
                    // industry country's name passed to the finish script.
                    if (investData.developTime_ >= investData.developTimeMax_)
                    {
                        investData.state_ = 3;
                        apdat_.AddPopupMessage(0, LT("『<co=008000><0></co>』が完了", investData.name_));
                        string des = null;
                        if (investData.type_ == 3)
                        {
							des = apdat_.GetIndustryCountry(investData).name_;
                        }
                        if (investData.finishTime_ == -1)
                        {
                            // ints[8] takes the invited character, or the client when there is
                            // none, before the script runs or is queued. Projects with finishTime_
                            // -1 finish through a queued delay event, the rest run their script
                            // now.
                            apdat_.save_.ints[8] = investData.inviteChara_ != -1 ? investData.inviteChara_ : investData.client_;
                            MyDelayEvent dEvent = new MyDelayEvent(apdat_.GetDelayId(investData.finishScript_), 0, 50, -1, apdat_.save_.ints[8], des, null);
                            apdat_.delayEvents_.AddElement(dEvent);
                        }
                        else
                        {
                            apdat_.save_.ints[8] = investData.inviteChara_ != -1 ? investData.inviteChara_ : investData.client_;
                            apdat_.ExecuteScript(investData.finishScript_, true, des, null, 0);
                        }
                        // Restarting reAppearTime_ at 0 starts the wait counted by the loop above.
                        if (investData.reAppearCountMax_ == -1 || investData.reAppearCount_ < investData.reAppearCountMax_)
                        {
                            investData.reAppearTime_ = 0;
                        }
                    }
                }
            }

            if (oldMonth != apdat_.save_.ints[1])
            {
                // Monthly upkeep is charged only when positive.
                int upkeep = apdat_.GetTotalUpkeep();
                if(upkeep > 0)
                {
                    apdat_.SubMoney(upkeep);
                    apdat_.AddReport(1, 3, upkeep);
                    apdat_.AddPopupMessage(0, LT("維持費が <0> ひかれました", YEN(upkeep)));
                }
                //lastmonth calc.
                for (int i = 0; i < apdat_.chipModels_.Length; i++)
                {
					if (apdat_.chipModels_[i] == null) { continue; }
                    ChipModel cm = apdat_.chipModels_[i];
                    // Example: thisMonthProfit_ 5000, upkeep_ 300 and 4 placed on map 0 give
                    // lastMonthProfit_ 3800. Null model slots are skipped.
                    cm.lastMonthProfit_ = cm.thisMonthProfit_ - cm.upkeep_ * apdat_.maps_[0].modelTable_[i].Size();
                    cm.thisMonthProfit_ = 0;
                }
                for (int i = 0; i < apdat_.maps_[0].buildings_.Size(); i++)
                {
                    Building building = ((Building)apdat_.maps_[0].buildings_.ElementAt(i));
                    building.lastMonthProfit_ = building.thisMonthProfit_ - building.GetUpkeep();
                    building.thisMonthProfit_ = 0;
                }

                if (BitUtil.Check(apdat_.save_.ints[6], (int)ExistFlag.STORE))
                {
                    java.util.Vector getNew = new java.util.Vector();
                    java.util.Vector getNew2 = new java.util.Vector();
                    for (int i = 0; i < apdat_.itemData_.Length; i++)
                    {
                        ItemData itemData = apdat_.itemData_[i];
                        // Only items with flag 8, a nonzero state and nonzero purchaseData_[1] age
                        // by one month here.
                        if (!itemData.Check(8) || itemData.state_ == 0 || itemData.purchaseData_[1] == 0)
                        {
                            continue;
                        }
                        itemData.arrivalMonth_++;
                        // An item reaching arrivalData_[2] months with stock left loses that
                        // stock; all others go to the lists: flag 128 to getNew2, else getNew.
                        if (itemData.arrivalMonth_ == itemData.arrivalData_[2] && itemData.saleNum_ > 0)
                        {
                            itemData.saleNum_ = 0;
                        }
                        else
                        {
                            if (itemData.Check(128))
                            {
                                getNew2.AddElement(new java.lang.JInteger(i));
                            }
                            else
                            {
                                getNew.AddElement(new java.lang.JInteger(i));
                            }
                        }
                    }
                    for (int i = 0; i < getNew.Size(); i++)
                    {
                        ItemData itemData = apdat_.itemData_[((java.lang.JInteger)getNew.ElementAt(i)).IntValue()];
                        // An item restocks only when empty and arrivalMonth_ has passed
                        // arrivalData_[1]. Flag 64 gives the fixed amount arrivalData_[0].
                        int div = itemData.arrivalData_[0] + apdat_.save_.ints[34];
                        if (itemData.arrivalMonth_ > itemData.arrivalData_[1] && itemData.saleNum_ == 0)
                        {
                            if (itemData.Check(64))
                            {
                                itemData.saleNum_ = itemData.arrivalData_[0];
                            }
                            else
                            {
                                int newType = itemData.arrivalData_[3];
                                int randMax = 0;
                                // The chance is randMax out of DLGID_TESTLIMIT: type 0 uses the
                                // full bound, 1 uses 30, 2 uses 10, any other type gets 0 and
                                // never restocks here.
                                if (newType == 0)
                                {
                                    randMax = DLGID_TESTLIMIT;
                                }
                                else if (newType == 1)
                                {
                                    randMax = 30;
                                }
                                else if (newType == 2)
                                {
                                    randMax = 10;
                                }
                                if (AppData.Random(DLGID_TESTLIMIT) < randMax)
                                {
                                    int min = 1;
                                    // ints[34] widens the range. Example: arrivalData_[0]=3 and
                                    // ints[34]=2 give div 4 and min 2, so 2 + Random(4); with
                                    // ints[34]=0 it is 1 + Random(3).
                                    if (apdat_.save_.ints[34] == 2)
                                    {
                                        min++;
                                        div--;
                                    }
                                    int newItem = min + AppData.Random(div);
                                    itemData.saleNum_ = newItem;
                                }
                            }
							if (itemData.saleNum_ > 0)
							{
								itemData.arrivalMonth_ = 0;
							}
						}
                    }

                    // Fallback: category-2 items still empty after the rolls and past
                    // arrivalData_[1] months become candidates.
                    java.util.Vector cand = new java.util.Vector();
                    for (int i = 0; i < getNew.Size(); i++)
                    {
                        ItemData itemData = apdat_.itemData_[((java.lang.JInteger)getNew.ElementAt(i)).IntValue()];
                        if (itemData.saleNum_ > 0 || itemData.category_ != 2)
                        {
                            continue;
                        }
                        if (itemData.arrivalMonth_ >= itemData.arrivalData_[1] + 1)
                        {
                            cand.AddElement(getNew.ElementAt(i));
                        }
                    }
                    if (cand.Size() > 0)
                    {
                        int[] candAry = apdat_.IntegerVectorToIntAry(cand);
                        // The shuffle comes first and the bubble sort swaps only on a strict
                        // less-than, so candidates with equal arrivalMonth_ keep the random order;
                        // the sort puts the longest-waiting first, and the top two get 2 each.
                        for (int i = 0; i < candAry.Length; i++)
                        {
                            int swap = AppData.Random(candAry.Length);
                            if (i == swap) continue;
                            int temp = candAry[swap];
                            candAry[swap] = candAry[i];
                            candAry[i] = temp;
                        }
                        for (int i = 0; i < candAry.Length - 1; i++)
                        {
                            for (int j = candAry.Length - 1; j > i; j--)
                            {
                                if (apdat_.itemData_[candAry[j - 1]].arrivalMonth_ < apdat_.itemData_[candAry[j]].arrivalMonth_)
                                {
                                    int temp = candAry[j];
                                    candAry[j] = candAry[j - 1];
                                    candAry[j - 1] = temp;
                                }
                            }
                        }
                        for (int i = 0; i < 2 && i < candAry.Length; i++)
                        {
                            apdat_.itemData_[candAry[i]].saleNum_ = 2;
                            apdat_.itemData_[candAry[i]].arrivalMonth_ = 0;
                        }
                    }

                    java.util.Vector get2Value = null;
                    if(getNew2.Size() > 0){
                        // Rolls for flag-128 items repeat for up to DLGID_TESTLIMIT rounds.
                        // Results pile up in get2Value across rounds and stop once there are two
                        // or more, or the first has an amount of 2 or more.
                        for (int loop = 0; loop < DLGID_TESTLIMIT; loop++)
                        {
                            for (int i = 0; i < getNew2.Size(); i++)
                            {
                                ItemData itemData = apdat_.itemData_[((java.lang.JInteger)getNew2.ElementAt(i)).IntValue()];

                                int div = itemData.arrivalData_[0] + apdat_.save_.ints[34];
                                if (itemData.arrivalMonth_ > itemData.arrivalData_[1] && itemData.saleNum_ == 0)
                                {
                                    int newType = itemData.arrivalData_[3];
                                    int randMax = 0;
                                    if (newType == 0)
                                    {
                                        randMax = DLGID_TESTLIMIT;
                                    }
                                    else if (newType == 1)
                                    {
                                        randMax = 30;
                                    }
                                    else if (newType == 2)
                                    {
                                        randMax = 10;
                                    }
                                    if (AppData.Random(DLGID_TESTLIMIT) < randMax)
                                    {
                                        int min = 1;
                                        if (apdat_.save_.ints[34] == 2)
                                        {
                                            min++;
                                            div--;
                                        }
                                        int newItem = min + AppData.Random(div);
                                        if (get2Value == null)
                                        {
                                            get2Value = new java.util.Vector();
                                        }
                                        get2Value.AddElement(new int[] { itemData.id_, newItem });
                                    }
                                }
                            }
                            if (get2Value == null)
                            {
                                continue;
                            }
                            if (get2Value.Size() >= 2)
                            {
                                break;
                            }
                            if (((int[])get2Value.FirstElement())[1] >= 2)
                            {
                                break;
                            }
                        }
                    }
                    // The number kept is 2, or 3 from four results, or 4 from seven, never more
                    // than exist. Example: five results keep 3, so two random ones are dropped.
                    if (get2Value != null)
                    {
                        int max = 2;
                        if (get2Value.Size() >= 7){
                            max = 4;
                        }else if (get2Value.Size() >= 4){
                            max = 3;
                        }
                        max = AppData.ClampMax(max, get2Value.Size());
                        while (max < get2Value.Size())
                        {
                            int del = AppData.Random(get2Value.Size());
                            get2Value.RemoveElementAt(del);
                        }
                        for (int i = 0; i < get2Value.Size(); i++)
                        {
                            int[] temp = (int[])get2Value.ElementAt(i);
                            // Each kept entry's first value is used directly as its index into
                            // itemData_.
                            ItemData itemData = apdat_.itemData_[temp[0]];
                            itemData.saleNum_ = temp[1];
							if (itemData.saleNum_ > 0)
							{
								itemData.arrivalMonth_ = 0;
							}
                        }
                    }
                }
            }

			// LostwayCheck runs when ints[2] changed or raw ints[3] crossed 43200, without the
			// derived time.
			if ((oldYear != apdat_.save_.ints[2] || oldMin < 43200 && 43200 <= apdat_.save_.ints[3]))
			{
				LostwayCheck();
			}

			// ints[16] moves one step per call toward 40 at night and toward 0 by day, so a full
			// swing takes 40 calls.
			if (apdat_.CheckNightTime())
			{
				apdat_.save_.ints[16] = AppData.Clamp(apdat_.save_.ints[16] + 1, 0, 40);
			}
			else
			{
				apdat_.save_.ints[16] = AppData.Clamp(apdat_.save_.ints[16] - 1, 0, 40);
			}

			// The same night-state comparison as the earlier block is made again after all updates
			// above, and ResetOffscreen is called again when it differs.
			if (apdat_.CheckNightTime(apdat_.GetTime()) != apdat_.CheckNightTime(apdat_.GetTime(oldYear, oldMin)) && apdat_.IsTimeEffectEnable())
			{
				ResetOffscreen();
			}
		}

		public Seb GetChipSeb(ChipModel model)
		{
			// seb_ below 1000 indexes resChip_; 1000 or more indexes resHull_ by seb_ % 1000, so
			// 1005 and 2005 both give entry 5.
			Seb seb = null;
			if (model.seb_ < 1000)
			{
				seb = apdat_.resChip_.seb[model.seb_];
			}
			else
			{
				seb = apdat_.resHull_.seb[model.seb_%1000];
			}
			return seb;
		}

		public ResourceManager GetChipResource(ChipModel model)
		{
			// Uses the same 1000 split as GetChipSeb, so both helpers agree on the resource set
			// for a model.
			if (model.seb_ < 1000)
			{
				return apdat_.resChip_;
			}
			return apdat_.resHull_;
		}

		/// <summary>
		/// Forwards with init false and no map chip; the (MapChip) cast picks the overload whose
		/// third parameter is MapChip.
		/// </summary>
		public bool BuildMode(int no)
		{
			return BuildMode(no, false, (MapChip)null);
		}
		/// <summary>
		/// Same forwarding as above, with the caller's init flag and no map chip.
		/// </summary>
		public bool BuildMode(int no, bool init)
		{
			return BuildMode(no, init, (MapChip)null);
		}
	}
}
