/*
 * Spawns, routes and removes Human objects on the maps, steps through and queries the cruise plan,
 * draws sprite-sheet dancers, gadgets and icons, builds the tiled sea images, and prepares exam
 * judges. Humans enter through CreateHuman, which puts each one in the application-wide list and
 * in two per-map lists; RemoveHuman takes it out of those lists and also unlinks it from focus,
 * groups, home and workshop. The schedule position is the counter save_.ints[0x30], which runs
 * over twice the cruisePlan_ length; MoveNextSchedule advances it and GetNextPort reads the plan
 * entry after it. DispatchJudgement resets the exam state through InitExamData, then sends a new
 * bus that carries the judge.
 */
namespace main
{
    using System;
    using data;
    using form;
    using game;
    using java.lang;
    using java.util;
    using bririlin.common.cfg;
    using bririlin.unity.m3d4.util3d;
    using bririlin.unity.ui;
    using bririlin.unity.util;

    public partial class AppData
    {
        /// <summary>
        /// Reuses the given bus, or creates one when bus is null, and sends it from the first
        /// building in model table 0x90 to the first in 0x92 on maps_[1]. The returned Human is the
        /// same object that was passed in, or the new one.
        /// </summary>
        public Human CallBus(Human bus)
        {
            Building startBuilding = (Building) this.maps_[1].modelTable_[0x90].FirstElement();
            Building building2 = (Building) this.maps_[1].modelTable_[0x91].FirstElement();
            Building destBuilding = (Building) this.maps_[1].modelTable_[0x92].FirstElement();
            // Recorded before bus is reassigned, so that a bus created here still counts as new
            // when the command to queue is chosen.
            bool hadBus = bus != null;
            int[] cellCenter = this.GetCellCenter(startBuilding.mapchip_.xi_, startBuilding.mapchip_.yi_);
            if (bus == null)
            {
                bus = this.CreateHuman(this.maps_[1], 2, 3);
            }
            // The deck comes from the start building's chip, so the bus starts on that building's
            // deck before it is placed at the cell centre.
            bus.deck_ = startBuilding.mapchip_.deck_;
            bus.SetPosition(cellCenter[0], cellCenter[1], 2);
            bus.ChangeState(0);
            cellCenter = this.GetCellCenter(destBuilding.mapchip_.xi_, destBuilding.mapchip_.yi_);
            bus.AddCommandMove(cellCenter[0], cellCenter[1], 0);
            // A bus that already existed gets a passenger-dump command with argument 10 after its
            // move. A new bus gets a state-change command to state 9 instead.
            if (hadBus)
            {
                bus.AddCommandDumpPassenger(10);
                return bus;
            }
            bus.AddCommandState(9);
            return bus;
        }

        /// <summary>
        /// Registers the new human in allHumans_, in map.allHumans_ and in map.humans_[type].
        /// RemoveHuman removes it from the same three lists, so both methods must change together
        /// if a list is added.
        /// </summary>
        public Human CreateHuman(Map map, int type, int charaIndex)
        {
            Human human = new Human(map, type, charaIndex);
            this.allHumans_.AddElement(human);
            map.allHumans_.AddElement(human);
            map.humans_[type].AddElement(human);
            return human;
        }

        /// <summary>
        /// Detaches the human from every structure that refers to it and then disposes it. Risky
        /// steps have their own try blocks, so a failure in one of them still lets the list
        /// removals and Dispose run. A failure anywhere else is caught by the outer block and
        /// logged only when Config.PRINT is set.
        /// </summary>
        public void RemoveHuman(Human human)
        {
            if (human != null)
            {
                try
                {
                    // If InviteInvestFinish throws, the field is forced to -1 so that the human no
                    // longer counts as being in an invite.
                    if (human.inviteInvest_ != -1)
                    {
                        try
                        {
                            human.InviteInvestFinish();
                        }
                        catch (Exception)
                        {
                            human.inviteInvest_ = -1;
                        }
                    }
                    // Clears the game form's references first, so that neither the camera focus
                    // nor the catch state keeps pointing at a disposed human.
                    if (this.frmGame_.focus_ == human)
                    {
                        this.frmGame_.focus_ = null;
                        this.frmGame_.trackingFocus_ = false;
                    }
                    if (this.frmGame_.catchHuman_ == human)
                    {
                        this.frmGame_.catchHuman_ = null;
                        this.frmGame_.ChangeState(0);
                    }
                    // Leaves the group it follows. If that call throws, the link is cut directly
                    // by setting follow_ to null.
                    if (human.follow_ != null)
                    {
                        try
                        {
                            human.LeaveGroupMember();
                        }
                        catch (Exception)
                        {
                            human.follow_ = null;
                        }
                    }
                    // Each follower is removed recursively with this same method, and then the
                    // list is emptied. A follower that throws is skipped, so the others are still
                    // processed.
                    if ((human.followers_ != null) && (human.followers_.Size() > 0))
                    {
                        for (int i = 0; i < human.followers_.Size(); i++)
                        {
                            try
                            {
                                this.RemoveHuman((Human) human.followers_.ElementAt(i));
                            }
                            catch (Exception)
                            {
                            }
                        }
                        human.followers_.RemoveAllElements();
                    }
                    if ((human.home_ != null) && (human.home_.humans_ != null))
                    {
                        human.home_.humans_.RemoveElement(human);
                    }
                    if ((human.workshop_ != null) && (human.workshop_.humans_ != null))
                    {
                        human.workshop_.humans_.RemoveElement(human);
                    }
                    // Undoes the three registrations made by CreateHuman. The per-map lists are
                    // touched only when the human still has a map.
                    this.allHumans_.RemoveElement(human);
                    if (human.map_ != null)
                    {
                        human.map_.allHumans_.RemoveElement(human);
                        human.map_.humans_[human.type_].RemoveElement(human);
                    }
                    human.Dispose();
                }
                catch (Exception exception)
                {
                    if (Config.PRINT)
                    {
                        Log.Info(exception);
                    }
                }
            }
        }

        /// <summary>
        /// Advances the schedule counter save_.ints[0x30] modulo twice the plan length and skips
        /// plan slots that hold -1. An even counter value v refers to plan slot v/2. Example with
        /// plan {5,-1,7} and counter 1: it moves to 2, slot 1 is -1, so it steps to 3, the loop
        /// moves it to 4, slot 2 is 7, and it stops at 4. After that, every building in maps_[0]
        /// model table 0x40 has ChangeTree called, and save_.ints[0x35] is reset.
        /// </summary>
        public void MoveNextSchedule()
        {
            int length = this.cruisePlan_.Length * 2;
            while (true)
            {
                Property property;
                property = this.save_;
                property.ints[0x30] = (property.ints[0x30] + 1) % length;
                // Stops on any odd value, or on an even value whose plan slot is set. A skipped
                // slot therefore also skips the odd step that follows it.
                if (((this.save_.ints[0x30] % 2) != 0) || (this.cruisePlan_[this.save_.ints[0x30] / 2] != -1))
                {
                    break;
                }
                property = this.save_;
                property.ints[0x30] = (property.ints[0x30] + 1) % length;
            }
            for (int i = 0; i < this.maps_[0].modelTable_[0x40].Size(); i++)
            {
                Building building = (Building) this.maps_[0].modelTable_[0x40].ElementAt(i);
                building.ChangeTree();
            }
            this.save_.ints[0x35] = 0;
        }

        public void DrawDancer(Graphics g, int x, int y, int id, int sebNo, int frame)
        {
            this.DrawDancer(g, x, y, id, sebNo, frame, false);
        }

        /// <summary>
        /// Draws every sprite of the given frame from seb sebNo. Each sprite's source rectangle is
        /// offset to the id's cell on the dancer sheet.
        /// </summary>
        public void DrawDancer(Graphics g, int x, int y, int id, int sebNo, int frame, bool reverse)
        {
            // Ids run down columns of 8 cells, each 120 wide and 29 (0x1d) high. For example, id
            // 10 gives sheetX 120 and sheetY 58.
            int sheetX = (id / 8) * 120;
            int sheetY = (id % 8) * 0x1d;
            Seb seb = this.resGame_.seb[sebNo];
            int[][] sprites = seb.GetSprites(frame);
            int index = 0;
            while (true)
            {
                if (index >= sprites.Length)
                {
                    break;
                }
                int[] sprite = sprites[index];
                // Sprites with a negative image index are skipped. Entries 2 to 5 give the source
                // x, y, width and height, and entries 6 and 7 give the screen offset.
                if (sprite[1] >= 0)
                {
                    int drawX = x + sprite[6];
                    int sx = sheetX + sprite[2];
                    int sy = sheetY + sprite[3];
                    g.DrawImage(this.resGame_.img[sprite[1]], (float) drawX, (float) (y + sprite[7]), sx, sy, sprite[4], sprite[5]);
                }
                index++;
            }
        }

        /// <summary>
        /// Works like DrawDancer, but the image comes from the id parameter instead of sprite[1].
        /// sprite[1] only decides whether the sprite is skipped, and the source rectangle is used
        /// without any sheet offset.
        /// </summary>
        public void DrawGadget(Graphics g, int x, int y, int id, int sebNo, int frame)
        {
            Seb seb = this.resGadget_.seb[sebNo];
            int[][] sprites = seb.GetSprites(frame);
            int index = 0;
            while (true)
            {
                if (index >= sprites.Length)
                {
                    break;
                }
                int[] sprite = sprites[index];
                if (sprite[1] >= 0)
                {
                    int drawX = x + sprite[6];
                    g.DrawImage(this.resGadget_.img[id], (float) drawX, (float) (y + sprite[7]), sprite[2], sprite[3], sprite[4], sprite[5]);
                }
                index++;
            }
        }

        /// <summary>
        /// Returns the other array itself when one side is null, and null when both are. Otherwise
        /// it returns the bounding rectangle from the eight-value overload.
        /// </summary>
        public int[] CompositeRect(int[] rc1, int[] rc2)
        {
            if (rc1 == null)
            {
                return rc2;
            }
            if (rc2 == null)
            {
                return rc1;
            }
            return this.CompositeRect(rc1[0], rc1[1], rc1[2], rc1[3], rc2[0], rc2[1], rc2[2], rc2[3]);
        }

        /// <summary>
        /// Returns the smallest rectangle {x, y, w, h} that covers both inputs. The array returned
        /// is the shared compositeRect_ field, so the next call overwrites it and a caller that
        /// keeps the result must copy it. Example: (0,0,10,10) with (5,-3,10,4) gives x 0, y -3,
        /// right max(10,15)=15, bottom max(10,1)=10, so the result is (0,-3,15,13).
        /// </summary>
        public int[] CompositeRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
        {
            int x = x1;
            int y = y1;
            int right = x1 + w1;
            int bottom = y1 + h1;
            if (x2 < x)
            {
                x = x2;
            }
            if (y2 < y)
            {
                y = y2;
            }
            if ((x2 + w2) > right)
            {
                right = x2 + w2;
            }
            if ((y2 + h2) > bottom)
            {
                bottom = y2 + h2;
            }
            this.compositeRect_[0] = x;
            this.compositeRect_[1] = y;
            this.compositeRect_[2] = right - x;
            this.compositeRect_[3] = bottom - y;
            return this.compositeRect_;
        }

        public short[] CompositeRect(short[] rc1, short[] rc2)
        {
            if (rc1 == null)
            {
                return rc2;
            }
            if (rc2 == null)
            {
                return rc1;
            }
            return this.CompositeRect(rc1[0], rc1[1], rc1[2], rc1[3], rc2[0], rc2[1], rc2[2], rc2[3]);
        }

        /// <summary>
        /// Computes in int like the int overload and writes into the shared compositeRectShort_
        /// buffer. Results outside the short range wrap when they are cast back.
        /// </summary>
        public short[] CompositeRect(short x1, short y1, short w1, short h1, short x2, short y2, short w2, short h2)
        {
            int x = x1;
            int y = y1;
            int right = x1 + w1;
            int bottom = y1 + h1;
            if (x2 < x)
            {
                x = x2;
            }
            if (y2 < y)
            {
                y = y2;
            }
            if ((x2 + w2) > right)
            {
                right = x2 + w2;
            }
            if ((y2 + h2) > bottom)
            {
                bottom = y2 + h2;
            }
            this.compositeRectShort_[0] = (short) x;
            this.compositeRectShort_[1] = (short) y;
            this.compositeRectShort_[2] = (short) (right - x);
            this.compositeRectShort_[3] = (short) (bottom - y);
            return this.compositeRectShort_;
        }

        /// <summary>
        /// Icons below 100 are frames of the common seb set. Icons of 100 and above are gadget
        /// icons, with the gadget number icon % 100, so 105 draws gadget 5.
        /// </summary>
        public void DrawIcon(Graphics g, int x, int y, int icon)
        {
            if (icon < 100)
            {
                // Any language other than ja-JP or en-US uses seb 0x83. Those two languages choose
                // seb 15 or seb 0x81 from sysSave_.ints[13].
                if ((Language.GetLanguageCode() != "ja-JP") && (Language.GetLanguageCode() != "en-US"))
                {
                    this.resCom_.DrawSeb(g, (float) x, (float) y, 0x83, icon);
                }
                else
                {
                    this.resCom_.DrawSeb(g, x, y, (this.sysSave_.ints[13] == 0) ? 15 : 0x81, icon);
                }
            }
            else
            {
                this.DrawGadgetIcon(g, x, y, icon % 100);
            }
        }

        /// <summary>
        /// Draws icon frame 0x1b as the background, then draws the gadget's first frame clipped to
        /// the 12 by 12 area inside it.
        /// </summary>
        public void DrawGadgetIcon(Graphics g, int x, int y, int gadget)
        {
            if ((Language.GetLanguageCode() != "ja-JP") && (Language.GetLanguageCode() != "en-US"))
            {
                this.resCom_.DrawSeb(g, (float) x, (float) y, 0x83, 0x1b);
            }
            else
            {
                this.resCom_.DrawSeb(g, x, y, (this.sysSave_.ints[13] == 0) ? 15 : 0x81, 0x1b);
            }
            // The ClipRect must be matched by the PopClip below. Without it, the clip would stay
            // in force for later drawing.
            g.ClipRect(x + 2, y + 2, 12f, 12f, true);
            this.DrawGadget(g, x + 9, y + 12, gadget, 0, 0);
            g.PopClip();
        }

        /// <summary>
        /// Logs a text grid of a route search, with one row per map row i and one column per x
        /// index j. Markers: ☆ is the start cell, ◎ is the target cell, ○ is any other cell of the
        /// target's building, a reached cell shows its cost divided by 10 padded to 4 characters,
        /// and any other cell shows ■.
        /// </summary>
        public static void PrintNodeMap(Map map, int deck, Map.RouteNode[][] nodeMap, int fromXi, int fromYi, int toXi, int toYi)
        {
            Building target = null;
            // A toXi of -1 means there is no target, so no ◎ or ○ markers appear.
            if (toXi != -1)
            {
                target = map.deck_[deck].mapchips_[toYi][toXi].GetBuilding();
            }
            Log.Info(string.Empty, null);
            Log.Info("nodeMap:" + fromXi + "," + fromYi + " -> " + toXi + "," + toYi, null);
            for (int i = 0; i < nodeMap.Length; i++)
            {
                string line = string.Empty;
                for (int j = 0; j < nodeMap[i].Length; j++)
                {
                    Map.RouteNode rd = nodeMap[i][j];
                    MapChip chip = map.deck_[deck].mapchips_[i][j];
                    if ((j == fromXi) && (i == fromYi))
                    {
                        line = line + "  ☆";
                        continue;
                    }
                    if ((j == toXi) && (i == toYi))
                    {
                        line = line + "  ◎";
                        continue;
                    }
                    if (((target != null) && (chip != null)) && (target == chip.GetBuilding()))
                    {
                        line = line + "  ○";
                        continue;
                    }
                    // A cost of 0x7fffffff (int.MaxValue) is treated as not reached, so such a
                    // cell prints ■ even when its flag check passes.
                    if ((rd.cost_ != 0x7fffffff) && BitUtil.Check(rd.flag_, 1))
                    {
                        line = line + StringUtil.FormatString(JString.ValueOf(rd.cost_ / 10), 4);
                        continue;
                    }
                    line = line + "  ■";
                }
                Log.Info(line, null);
            }
            Log.Info(string.Empty, null);
        }

        /// <summary>
        /// Scales FastMath.Sin(angle) by scale and rounds half away from zero. For example, a swing
        /// of -2.5 becomes -3 and 2.4 becomes 2.
        /// </summary>
        public int RotaryMotion(int angle, int scale)
        {
            float swing = FastMath.Sin(angle) * scale;
            if (swing == 0f)
            {
                return 0;
            }
            float x = FastMath.Abs(swing);
            int sign = (swing >= 0f) ? 1 : -1;
            return ((int) ((x + 0.5f) * sign));
        }

        /// <summary>
        /// Rounds half away from zero by adding 0.5 to the magnitude and truncating toward zero.
        /// For example, 1.5 gives 2, -1.5 gives -2 and -0.4 gives 0.
        /// </summary>
        public int RoundFloat(float value)
        {
            float x = FastMath.Abs(value);
            int sign = (value >= 0f) ? 1 : -1;
            return ((int) ((x + 0.5f) * sign));
        }

        /// <summary>
        /// Returns the port of the first plan slot after the current one that is not -1, wrapping
        /// to slot 0 at the end. Example: with counter 2 and plan {5,-1,7}, it starts at slot 2 and
        /// returns 7. With counter 4, slot 3 is past the end, so it wraps to slot 0 and returns 5.
        /// </summary>
        public int GetNextPort()
        {
            int planIndex = (this.save_.ints[0x30] / 2) + 1;
            if (planIndex >= this.cruisePlan_.Length)
            {
                planIndex = 0;
            }
            while (this.cruisePlan_[planIndex] == -1)
            {
                planIndex = (planIndex + 1) % this.cruisePlan_.Length;
            }
            return this.cruisePlan_[planIndex];
        }

        /// <summary>
        /// Returns the elapsed part of the voyage in thousandths, measured from the departure time
        /// in save_.ints[0x34].
        /// </summary>
        public int GetNextPortProgress()
        {
            int voyageLength = 0;
            int elapsed = 0;
            int time = this.save_.ints[0x34];
            // A departure below 0xe100 (57600) is moved forward by 0x15180 (86400) when the voyage
            // length is computed. For example, departure 3600 gives a length of 18128 + 86400 -
            // 90000 = 14528.
            if (time < 0xe100)
            {
                time += 0x15180;
            }
            // For a departure of 65536, the length is 0x46d0 (18128) plus 86400 - 65536, which is
            // 38992.
            voyageLength = 0x46d0 + (0x15180 - time);
            time = this.GetTime();
            // A current time that reads lower than the departure has wrapped, so 0x15180 is added
            // before the elapsed time is taken.
            if (time < this.save_.ints[0x34])
            {
                time += 0x15180;
            }
            elapsed = time - this.save_.ints[0x34];
            // Continuing the 65536 example at time 70000, elapsed is 4464 and the result is
            // 4464000 / 38992 = 114.
            return ((elapsed * 0x3e8) / voyageLength);
        }

        /// <summary>
        /// Sums the weights and draws an index in proportion to them. A null or empty array returns
        /// -1.
        /// </summary>
        public int RandomChoice(int[] ratio)
        {
            if ((ratio != null) && (ratio.Length != 0))
            {
                int total = 0;
                for (int j = 0; j < ratio.Length; j++)
                {
                    total += ratio[j];
                }
                return this.RandomChoice(ratio, total);
            }
            return -1;
        }

        /// <summary>
        /// Draws a roll from AppData.Random(ratioTotal) and returns the first index whose running
        /// sum is above the roll. Example: with weights {3,1,6} and a roll of 5, the running sums
        /// are 3, 4 and 10, so the result is 2. It returns -1 for a zero total, for empty input, or
        /// when the roll is not below the actual sum of the weights.
        /// </summary>
        public int RandomChoice(int[] ratio, int ratioTotal)
        {
            if (((ratio != null) && (ratio.Length != 0)) && (ratioTotal != 0))
            {
                int roll = AppData.Random(ratioTotal);
                int sum = 0;
                for (int j = 0; j < ratio.Length; j++)
                {
                    sum += ratio[j];
                    if (roll < sum)
                    {
                        return j;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Counts the countries whose state_ is 2. GetOpenedCountries below uses the same test.
        /// </summary>
        public int GetTotalFindCountry()
        {
            int count = 0;
            foreach (CountryData country in this.countryData_)
            {
                if (country.state_ == 2)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Counts only the characters that pass Check(1) and whose state_ is 2.
        /// </summary>
        public int GetTotalFindCUstomer()
        {
            int count = 0;
            foreach (Character character in this.characters_)
            {
                if (character.Check(1) && (character.state_ == 2))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// The rank indexes the full-width letters F to S, so valid ranks are 0 to 6 and any other
        /// value throws on the array index. The letter is drawn in yellow, with the darker colour
        /// passed as the bold-text colour, over icon frame 0x1b.
        /// </summary>
        public void DrawRankIcon(Graphics g, int x, int y, int rank)
        {
            string[] letters = new string[] { "Ｆ", "Ｅ", "Ｄ", "Ｃ", "Ｂ", "Ａ", "Ｓ" };
            this.DrawIcon(g, x, y, 0x1b);
            g.SetColor(Graphics.GetColorOfRGB(0xff, 0xff, 0));
            g.DrawStringBold(letters[rank], (float) (x + 2), ((float) (y + 2)) + 1f, Graphics.GetColorOfRGB(0x80, 0x80, 0x20));
        }

        /// <summary>
        /// Looks up the reverse table and returns -1 for any modelId outside its bounds.
        /// </summary>
        public int GetVisitModelTableId(int modelId)
        {
            return ((((modelId < 0) || (this.visitModelReverseTable_.Length <= modelId)) ? -1 : this.visitModelReverseTable_[modelId]));
        }

        /// <summary>
        /// An invest id of 0 maps to the country at save_.ints[0x3b] and an id of 1 to the country
        /// at save_.ints[0x3c]. Every other id returns null.
        /// </summary>
        public CountryData GetIndustryCountry(InvestData invest)
        {
            return ((invest.id_ == 0) ? this.countryData_[this.save_.ints[0x3b]] : ((invest.id_ == 1) ? this.countryData_[this.save_.ints[0x3c]] : null));
        }

        public int GetOpenedCountries()
        {
            int count = 0;
            foreach (CountryData country in this.countryData_)
            {
                if (country.state_ == 2)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the first type-2 human on maps_[1] that is in state 11, or null if there is
        /// none.
        /// </summary>
        public Human GetExecTourBus()
        {
            Vector vehicles = this.maps_[1].humans_[2];
            for (int i = 0; i < vehicles.Size(); i++)
            {
                Human human = (Human) vehicles.ElementAt(i);
                if (human.state_ == 11)
                {
                    return human;
                }
            }
            return null;
        }

        public int GetStartPort()
        {
            return this.cruisePlan_[0];
        }

        /// <summary>
        /// True when the port in save_.ints[0x2a] is the first entry of the cruise plan.
        /// </summary>
        public bool IsStartPort()
        {
            return ((this.cruisePlan_[0] == this.save_.ints[0x2a]) ? true : false);
        }

        /// <summary>
        /// Makes sure up to two countries are in state 1 and then pushes a SubForm of type 0x30
        /// listing them. Countries already in state 1 are listed first and are not limited to two.
        /// </summary>
        public SubForm DiplomaticRelations(CountryData country)
        {
            Vector offered = new Vector();
            for (int c = 0; c < this.countryData_.Length; c++)
            {
                if (this.countryData_[c].state_ == 1)
                {
                    offered.AddElement(new JInteger(c));
                }
            }
            // Relation levels 1 to 9 are tried in order, and a level is searched only while fewer
            // than two countries are listed. Within a level, state-0 countries are picked at
            // random, moved to state 1 and added. Example: with none listed and three candidates
            // at level 1, two of them are picked and level 2 is never searched.
            for (int i = 1; (i < 10) && (offered.Size() < 2); i++)
            {
                Vector candidates = new Vector();
                for (int f = 0; f < country.diplomaticRelations_.Length; f++)
                {
                    if ((country.diplomaticRelations_[f] == i) && (this.countryData_[f].state_ == 0))
                    {
                        candidates.AddElement(new JInteger(f));
                    }
                }
                while ((candidates.Size() > 0) && (offered.Size() < 2))
                {
                    int index = AppData.Random(candidates.Size());
                    int picked = ((JInteger) candidates.ElementAt(index)).IntValue();
                    this.countryData_[picked].ChangeState(1);
                    offered.AddElement(new JInteger(picked));
                    candidates.RemoveElementAt(index);
                }
            }
            SubForm form = new SubForm(0x30);
            form.list1_ = this.IntegerVectorToIntAry(offered);
            this.Push(form);
            return form;
        }

        /// <summary>
        /// True only when save_.ints[0x44] is exactly 1. RedrawSeaImagePattern and GetSeaColor use
        /// the same test.
        /// </summary>
        public bool IsTimeEffectEnable()
        {
            return ((this.save_.ints[0x44] == 1) ? true : false);
        }

        /// <summary>
        /// Allocates three 176 by 154 (0xb0 by 0x9a) RGB images on every call, replacing the
        /// previous ones, and then fills them through RedrawSeaImagePattern.
        /// </summary>
        public void CreateSeaImagePattern()
        {
            int i;
            if (this.imgSeaPattern_ == null)
            {
                this.imgSeaPattern_ = new Image[3];
            }
            for (i = 0; i < this.imgSeaPattern_.Length; i++)
            {
                this.imgSeaPattern_[i] = Image.CreateImage(0xb0, 0x9a, Image.Format.RGB24, Image.Filter.Default);
            }
            this.RedrawSeaImagePattern();
        }

        /// <summary>
        /// Tiles the sea chip sprite into each pattern image. Nothing is drawn until
        /// CreateSeaImagePattern has allocated the images.
        /// </summary>
        public void RedrawSeaImagePattern()
        {
            if ((this.imgSeaPattern_ != null) && (this.imgSeaPattern_[0] != null))
            {
                int frame = 0;
                // Frame 1 of the chip seb is used only when the time effect is on and
                // CheckNightTime is true. Otherwise frame 0 is used.
                if ((this.save_.ints[0x44] == 1) && this.CheckNightTime())
                {
                    frame = 1;
                }
                // Linear filtering is switched off while the pixels are built. The finally block
                // puts back the setting it had, even if something throws.
                bool linearFilter = canvas_.IsLinearFilterEnable();
                canvas_.SetLinearFilterEnable(false);
                try
                {
                    int width = this.imgSeaPattern_[0].GetWidth();
                    int height = this.imgSeaPattern_[0].GetHeight();
                    // This one buffer is shared by all three images and is never cleared. Because
                    // transparent pixels are not written, each image starts from the pixels left
                    // by the previous one.
                    UnityEngine.Color[] c = new UnityEngine.Color[width * height];
                    for (int i = 0; i < this.imgSeaPattern_.Length; i++)
                    {
                        Image image = this.imgSeaPattern_[i];
                        int startX = 0;
                        // Rows start at y -10 and step by 11. Columns step by 44 (0x2c), and the
                        // row start alternates between 0 and -22 (see the last statement of the
                        // row loop), which offsets every other row by half a tile.
                        for (int j = -10; j < image.GetHeight(); j += 11)
                        {
                            for (int k = startX; k < image.GetWidth(); k += 0x2c)
                            {
                                Seb seb = this.resChip_.seb[this.chipModels_[5].seb_];
                                int[][] sprites = seb.GetSprites(frame);
                                int index = 0;
                                while (true)
                                {
                                    if (index >= sprites.Length)
                                    {
                                        break;
                                    }
                                    int[] sprite = sprites[index];
                                    Image canvas = this.resChip_.img[sprite[1]];
                                    int destOffsetX = k + sprite[6];
                                    int destOffsetY = j + sprite[7];
                                    // Image i takes its source from i sprite widths to the right,
                                    // so the three images come from three side-by-side cells of
                                    // the chip sheet.
                                    int sourceX = sprite[2] + (i * sprite[4]);
                                    int sourceY = sprite[3];
                                    int w = sprite[4];
                                    int h = sprite[5];
                                    // Clips the copy rectangle to the image on all four sides.
                                    // Example: destOffsetX -22 with w 44 becomes w 22, sourceX
                                    // increases by 22 and destOffsetX becomes 0.
                                    if ((destOffsetX + w) > image.GetWidth())
                                    {
                                        w = image.GetWidth() - destOffsetX;
                                    }
                                    if (destOffsetX < 0)
                                    {
                                        w += destOffsetX;
                                        sourceX -= destOffsetX;
                                        destOffsetX = 0;
                                    }
                                    if ((destOffsetY + h) > image.GetHeight())
                                    {
                                        h = image.GetHeight() - destOffsetY;
                                    }
                                    if (destOffsetY < 0)
                                    {
                                        h += destOffsetY;
                                        sourceY -= destOffsetY;
                                        destOffsetY = 0;
                                    }
                                    for (int m = 0; m < h; m++)
                                    {
                                        for (int n = 0; n < w; n++)
                                        {
                                            UnityEngine.Color color = canvas.GetPixel(sourceX + n, sourceY + m);
                                            // Pixels with zero alpha are skipped, so parts of the
                                            // tiles that overlap keep what is already in the
                                            // buffer.
                                            if (color.a > 0f)
                                            {
                                                c[((destOffsetY + m) * width) + (destOffsetX + n)] = color;
                                            }
                                        }
                                    }
                                    index++;
                                }
                            }
                            startX = (startX != 0) ? 0 : -22;
                        }
                        image.SetPixels(0, 0, width, height, c, 0);
                    }
                }
                finally
                {
                    canvas_.SetLinearFilterEnable(linearFilter);
                }
            }
        }

        /// <summary>
        /// Returns RGB (14,57,80) when it is night and the time effect is enabled, and RGB
        /// (59,210,253) otherwise.
        /// </summary>
        public int GetSeaColor()
        {
            bool night = this.CheckNightTime() && this.IsTimeEffectEnable();
            return (night ? Graphics.GetColorOfRGB(14, 0x39, 80) : Graphics.GetColorOfRGB(0x3b, 210, 0xfd));
        }

        /// <summary>
        /// Maps a frame number to a direction value from 0 to 3: frames 0 to 3 and 22 give 3,
        /// frames 8, 9, 23 and 24 give 0, frames 4 to 7 give 1, and frames 10 and 11 give 2. Any
        /// other frame returns -1.
        /// </summary>
        public int GetWallDirect(int frame)
        {
            if ((((frame == 0) || (frame == 1)) || ((frame == 2) || (frame == 3))) || (frame == 0x16))
            {
                return 3;
            }
            if ((((frame == 8) || (frame == 9)) || (frame == 0x17)) || (frame == 0x18))
            {
                return 0;
            }
            if (((frame == 4) || (frame == 5)) || ((frame == 6) || (frame == 7)))
            {
                return 1;
            }
            if ((frame == 10) || (frame == 11))
            {
                return 2;
            }
            return -1;
        }

        /// <summary>
        /// Returns the index of the first item whose specialSettingFacility_ is 0x8a and whose
        /// data_[0][0] equals dance, or -1 if there is none.
        /// </summary>
        public int GetDanceItem(int dance)
        {
            for (int i = 0; i < this.itemData_.Length; i++)
            {
                if ((this.itemData_[i].specialSettingFacility_ == 0x8a) && (this.itemData_[i].data_[0][0] == dance))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Must run before an exam is scored. It resets the scores, vote counts and log entries,
        /// and loads the maximum scores from the EXAM_SCORE_MAX row for this section. examMaxScore_
        /// and that row are indexed up to examScore_.Length, so both need at least that many
        /// entries.
        /// </summary>
        public void InitExamData(Character chara, int section)
        {
            this.examChara_ = chara.id_;
            this.examSection_ = section;
            for (int i = 0; i < this.examScore_.Length; i++)
            {
                this.examScore_[i] = 0;
                this.examMaxScore_[i] = EXAM_SCORE_MAX[this.examSection_][i];
            }
            for (int j = 0; j < this.examVoteCount_.Length; j++)
            {
                this.examVoteCount_[j] = 0;
            }
            for (int k = 0; k < this.examLog_.Length; k++)
            {
                this.examLog_[k] = new ExamLogRecord();
            }
        }

        /// <summary>
        /// The section is the character id minus CHARA_JUDGEMENTS. The exam state is reset before
        /// the bus and the judge are created.
        /// </summary>
        public void DispatchJudgement(Character chara)
        {
            this.InitExamData(chara, chara.id_ - CHARA_JUDGEMENTS);
            Map map = this.maps_[1];
            // Unlike CallBus, this always creates a new bus, with character index 8. It stops 5
            // cells below the destination building's cell and then dumps its passengers.
            Human bus = this.CreateHuman(map, 2, 8);
            Building startBuilding = (Building) map.modelTable_[0x90].FirstElement();
            Building destBuilding = (Building) map.modelTable_[0x92].FirstElement();
            int[] cellCenter = this.GetCellCenter(startBuilding.mapchip_.xi_, startBuilding.mapchip_.yi_);
            bus.deck_ = startBuilding.mapchip_.deck_;
            bus.SetPosition(cellCenter[0], cellCenter[1], 2);
            bus.ChangeState(0);
            cellCenter = this.GetCellCenter(destBuilding.mapchip_.xi_, destBuilding.mapchip_.yi_ + 5);
            bus.AddCommandMove(cellCenter[0], cellCenter[1], 0);
            bus.AddCommandDumpPassenger(10);
            // The judge is a type-1 human riding the bus as its vehicle, on the same deck, with
            // flag 0x100 set and in state 10.
            Human judge = this.CreateHuman(map, 1, chara.id_);
            judge.customerType_ = 0;
            judge.vehicle_ = bus;
            judge.deck_ = bus.deck_;
            judge.flag_ |= 0x100;
            judge.ChangeState(10);
            // Replaces the bus's follower list with one that holds only the judge.
            bus.followers_ = new Vector();
            bus.followers_.AddElement(judge);
            this.AddPopupMessage(0, MyFormBase.LT("<co=000080><0></co>さんが向かっています", chara.name_));
        }

        /// <summary>
        /// Gives the judge for the section a random gender and age, then copies the head from one
        /// character and the body from another. Each distinct head_ or body_[0] value is kept only
        /// once in the donor lists, so each look is equally likely however many characters share
        /// it. When no donor of either kind fits, it rolls the gender and age again.
        /// </summary>
        public void JudgementGenerator(int section)
        {
            Character judge = this.characters_[CHARA_JUDGEMENTS + section];
            int headDonorCount = 0;
            int bodyDonorCount = 0;
            for (int j = 0; j < this.characters_.Length; j++)
            {
                Character other = this.characters_[j];
                if (other.Check(0x400))
                {
                    headDonorCount++;
                }
                if (other.Check(0x800))
                {
                    bodyDonorCount++;
                }
            }
            while (true)
            {
                judge.gender_ = AppData.Random(2);
                judge.age_ = AppData.Random(3);
                Vector headDonors = new Vector();
                for (int index = 0; index < this.characters_.Length; index++)
                {
                    Character headDonor = this.characters_[index];
                    if ((headDonor.age_ != judge.age_) || (headDonor.gender_ != judge.gender_))
                    {
                        continue;
                    }
                    if (!headDonor.Check(0x400))
                    {
                        continue;
                    }
                    bool isNewHead = true;
                    for (int i = 0; (i < headDonors.Size()) && isNewHead; i++)
                    {
                        int keptIndex = ((JInteger) headDonors.ElementAt(i)).IntValue();
                        int keptHead = this.characters_[keptIndex].head_;
                        if (headDonor.head_ == keptHead)
                        {
                            isNewHead = false;
                        }
                    }
                    if (isNewHead)
                    {
                        headDonors.AddElement(new JInteger(index));
                    }
                }
                Vector bodyDonors = new Vector();
                for (int charaIndex = 0; charaIndex < this.characters_.Length; charaIndex++)
                {
                    Character bodyDonor = this.characters_[charaIndex];
                    if (bodyDonor.gender_ != judge.gender_)
                    {
                        continue;
                    }
                    if (!bodyDonor.Check(0x800))
                    {
                        continue;
                    }
                    // Body donors must have a hometown set, and the country of that hometown must
                    // be in state 2.
                    if ((bodyDonor.hometown_ == -1) || (this.countryData_[bodyDonor.hometown_].state_ != 2))
                    {
                        continue;
                    }
                    // In section 3, donors from the port in cruisePlan_[1] are excluded.
                    if ((section == 3) && (bodyDonor.hometown_ == this.cruisePlan_[1]))
                    {
                        continue;
                    }
                    bool isNewBody = true;
                    for (int k = 0; (k < bodyDonors.Size()) && isNewBody; k++)
                    {
                        int keptIndex = ((JInteger) bodyDonors.ElementAt(k)).IntValue();
                        int keptBody = this.characters_[keptIndex].body_[0];
                        if (bodyDonor.body_[0] == keptBody)
                        {
                            isNewBody = false;
                        }
                    }
                    if (isNewBody)
                    {
                        bodyDonors.AddElement(new JInteger(charaIndex));
                    }
                }
                if ((headDonors.Size() == 0) || (bodyDonors.Size() == 0))
                {
                    continue;
                }
                int pick = -1;
                pick = AppData.Random(headDonors.Size());
                pick = ((JInteger) headDonors.ElementAt(pick)).IntValue();
                // The sunglasses come from the same donor as the head.
                judge.head_ = this.characters_[pick].head_;
                judge.sunglasses_ = this.characters_[pick].sunglasses_;
                pick = AppData.Random(bodyDonors.Size());
                pick = ((JInteger) bodyDonors.ElementAt(pick)).IntValue();
                // The judge takes the whole body_ array and the hometown from one body donor. The
                // hometown is clamped to 0 or higher.
                for (int m = 0; m < judge.body_.Length; m++)
                {
                    judge.body_[m] = this.characters_[pick].body_[m];
                }
                judge.hometown_ = this.characters_[pick].hometown_;
                if (judge.hometown_ < 0)
                {
                    judge.hometown_ = 0;
                }
                break;
            }
        }

        /// <summary>
        /// Sums column 0 of the EXAM_RANK_PARAM row for each best exam rank.
        /// </summary>
        public int GetTotalStar()
        {
            int total = 0;
            for (int i = 0; i < this.greatestExamRank_.Length; i++)
            {
                int[] rankParam = EXAM_RANK_PARAM[this.greatestExamRank_[i]];
                total += rankParam[0];
            }
            return total;
        }

        /// <summary>
        /// Ten thousand per star, so 7 stars give 70000.
        /// </summary>
        public int GetPrizeBonus()
        {
            return (this.GetTotalStar() * 0x2710);
        }
    }
}
