/*
 * Draws numbers as rows of sprite digit frames, works out draw depth for sprites standing on map
 * chips, and runs a ship's arrival at and departure from a port. ArrivalPort writes the port into
 * the save slots. It then either reloads the port map from a compressed record or clears its
 * visitors on a repeat arrival, and builds gangway step tables for both maps. Unless the ship is
 * docking, it places or schedules the boarding customers whose counts ReserveEmbarkCustomer fills
 * in from fan and popularity weights. DecideExcursionMembers draws weighted passengers for an
 * excursion building. DeparturePort retimes the gangway rows, sets the outbound save slots and
 * sends excursion-bound passengers home.
 */
using System;
using java.lang;
using java.util;
using bririlin.common;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.io;

namespace main {
public partial class AppData
{
	/// <summary>
	/// Draws the bare number with no header or footer text; padding and anchor pass straight
	/// through.
	/// </summary>
	public void DrawNumImage (bririlin.unity.ui.Graphics g, int seb, long value, int x, int y, int padding, int anchor)
	{
		DrawNumImage(g, seb, string.Empty, value, string.Empty, x, y, padding, anchor);
	}

	public void DrawNumImage (bririlin.unity.ui.Graphics g, int seb, string header, long value, string footer, int x, int y)
	{
		DrawNumImage(g, seb, header, value, footer, x, y, 0, 1);
	}

	public void DrawNumImage (bririlin.unity.ui.Graphics g, int seb, string header, long value, string footer, int x, int y, int padding)
	{
		DrawNumImage(g, seb, header, value, footer, x, y, padding, 1);
	}

	/// <summary>
	/// Every glyph advances by the width in element 4 of frame 0, layer 0, so all digit frames are
	/// laid out at that one width. Header and footer characters use frame c - '0', just as the
	/// digits do.
	/// </summary>
	public void DrawNumImage (bririlin.unity.ui.Graphics g, int seb, string header, long value, string footer, int x, int y, int padding, int anchor)
	{
		int w = this.resCom_.seb[seb].GetSprite(0, 0)[4];
		long numCount = 1;
		long numBase = 1;
		long v = value;
		// Counts the digits and leaves numBase at the highest power of ten not above value. For
		// 4070 the loop runs three times, giving numCount 4 and numBase 1000; values 0 to 9 give
		// one digit.
		while (v / 10 > 0)
		{
			v /= 10;
			numBase *= 10;
			numCount++;
		}
		long allCount = numCount + StringEx.Length(header) + StringEx.Length(footer);
		// Padding goes only between glyphs, so one padding is taken off the total. Six glyphs of
		// width 8 with padding 2 give 6 * 10 - 2 = 58.
		allCount = allCount * (w + padding) - padding;
		// Flag 2 moves x left by half the width and flag 4 by the full width; with neither, x
		// stays the left edge.
		if (bririlin.unity.util.BitUtil.Check(anchor, 2))
		{
			x -= (int)(allCount / 2);
		}
		else if (bririlin.unity.util.BitUtil.Check(anchor, 4))
		{
			x -= (int)allCount;
		}
		for (int i = 0; i < StringEx.Length(header); i++)
		{
			char c = StringEx.CharAt(header, i);
			// A space draws nothing but still takes up one glyph slot.
			if (c != ' ')
			{
				this.resCom_.seb[seb].DrawFrame(g, x, y, this.resCom_.img, c - '0', -1);
			}
			x += w + padding;
		}
		v = value;
		// Digits are emitted most significant first: the frame is v / numBase, and the remainder
		// carries on. 4070 draws frames 4, 0, 7, 0.
		for (int i = 0; i < numCount; i++)
		{
			this.resCom_.seb[seb].DrawFrame(g, x, y, this.resCom_.img, (int)(v / numBase), -1);
			v %= numBase;
			numBase /= 10;
			x += w + padding;
		}
		for (int i = 0; i < StringEx.Length(footer); i++)
		{
			char c = StringEx.CharAt(footer, i);
			if (c != ' ')
			{
				this.resCom_.seb[seb].DrawFrame(g, x, y, this.resCom_.img, c - '0', -1);
			}
			x += w + padding;
		}
	}

	/// <summary>
	/// Anchor 17 sets none of the bits 2, 4, 32 or 64, so x and y are used as the top-left corner.
	/// </summary>
	public int DrawNumImage (bririlin.unity.ui.Graphics g, int seb, string value, int x, int y)
	{
		return this.DrawNumImage(g, seb, value, x, y, 0, 17);
	}

	public int DrawNumImage (bririlin.unity.ui.Graphics g, int seb, string value, int x, int y, int padding)
	{
		return this.DrawNumImage(g, seb, value, x, y, padding, 17);
	}

	/// <summary>
	/// Each character is drawn as frame c - '0' and spaces leave gaps. The returned width lets
	/// callers place whatever follows. Vertical anchoring uses the frame height in element 5: flag
	/// 32 centres and flag 64 aligns the bottom edge.
	/// </summary>
	public int DrawNumImage (bririlin.unity.ui.Graphics g, int seb, string value, int x, int y, int padding, int anchor)
	{
		int[] spr = this.resCom_.seb[seb].GetSprite(0, 0);
		int w = spr[4];
		int h = spr[5];
		// An empty string gives a width of minus padding and draws nothing.
		int allWidth = StringEx.Length(value) * (w + padding) - padding;
		if ((anchor & 2) != 0)
		{
			x -= allWidth / 2;
		}
		else if ((anchor & 4) != 0)
		{
			x -= allWidth;
		}
		if ((anchor & 32) != 0)
		{
			y -= h / 2;
		}
		else if ((anchor & 64) != 0)
		{
			y -= h;
		}
		for (int i = 0; i < StringEx.Length(value); i++)
		{
			char c = StringEx.CharAt(value, i);
			if (c != ' ')
			{
				this.resCom_.seb[seb].DrawFrame(g, x, y, this.resCom_.img, c - '0', -1);
			}
			x += w + padding;
		}
		return allWidth;
	}

	/// <summary>
	/// The depth key is the chip's isometric y plus the sprite's element 7, handed to the chip's
	/// GetDepth. A null chip returns 0.
	/// </summary>
	public int GetSebDepth (game.MapChip mc, bririlin.unity.ui.Seb seb, int frame, int layer)
	{
		if (mc == null)
		{
			return 0;
		}
		int y = this.GetIsometricY(mc.xi_, mc.yi_) + seb.GetSprite(frame, layer)[7];
		return mc.GetDepth(y);
	}

	public int GetSebDepth (game.MapChip mc, bririlin.unity.ui.Seb seb, int frame, int layer, int offset)
	{
		if (mc == null)
		{
			return 0;
		}
		// Same as the four-argument overload, with an extra y offset added before the depth
		// lookup.
		int y = this.GetIsometricY(mc.xi_, mc.yi_) + seb.GetSprite(frame, layer)[7] + offset;
		return mc.GetDepth(y);
	}

	public void ArrivalPort (int id, bool dock)
	{
		long t0 = java.lang.JSystem.CurrentTimeMillis();
		// An id of -1 only stores -1 and skips all setup, so the next real port can't match it and
		// counts as a new arrival.
		if (id == -1)
		{
			this.save_.ints[42] = id;
			return;
		}
		data.CountryData cd = this.countryData_[id];
		// Slot 42 is read before it is overwritten. Comparing it with id separates a repeat
		// arrival at the same port, which keeps map 1, from a new port, which rebuilds it.
		int lastVisitPortId = this.save_.ints[42];
		this.save_.ints[42] = id;
		for (int m = 0; m < this.maps_[0].modelTable_[64].Size(); m++)
		{
			game.Building b = (game.Building)this.maps_[0].modelTable_[64].ElementAt(m);
			b.ChangeTree();
		}
		// On a repeat arrival the visitors in map 1's humans_[1] are copied into an array first,
		// so the removal loop doesn't rely on that list staying the same while RemoveHuman runs.
		if (lastVisitPortId == id)
		{
			game.Human[] visitors = new game.Human[this.maps_[1].humans_[1].Size()];
			for (int m = 0; m < this.maps_[1].humans_[1].Size(); m++)
			{
				visitors[m] = (game.Human)this.maps_[1].humans_[1].ElementAt(m);
			}
			for (int m = 0; m < visitors.Length; m++)
			{
				this.RemoveHuman(visitors[m]);
			}
		}
		else
		{
			// The port map comes from record 9 of store 1, read through JarInflater under the
			// country's map file name. The finally block closes the inflater and the store whether
			// or not Init succeeds.
			this.countryData_[id].portInCount_++;
			bririlin.unity.io.RecordStore rs = null;
			bririlin.unity.util.JarInflater inflater = null;
			try
			{
				rs = bririlin.unity.io.RecordStore.OpenRecordStore(1);
				inflater = new bririlin.unity.util.JarInflater(rs.ReadRecord(9));
				this.maps_[1] = new game.Map(1);
				this.maps_[1].Init(inflater.GetData(cd.GetMapFile()));
			}
			finally
			{
				if (inflater != null)
				{
					inflater.Close();
				}
				inflater = null;
				if (rs != null)
				{
					rs.CloseRecordStore();
				}
				rs = null;
			}
			// Starts the arrival sequence: slot 43 gets the port-in length (880) and slot 45 gets
			// 1. Clearing slot 65 lets DepartureSignal show its popup again at this port.
			this.save_.ints[43] = this.GetPortInLength();
			this.save_.ints[44] = 44;
			this.save_.ints[45] = 1;
			this.save_.ints[46] = 0;
			this.save_.ints[65] = 0;
		}
		// The first gangway link of the port map gives deck, x and y of the shore end; the ship
		// end is the first building in model table 15. Their deck difference becomes the gangway
		// height on both maps.
		game.Map map1 = this.maps_[1];
		int[] link = map1.gangWayLink_[0];
		game.MapChip startChip = map1.deck_[link[0]].mapchips_[link[2]][link[1]];
		game.Building bld = (game.Building)this.maps_[0].modelTable_[15].FirstElement();
		game.MapChip gangEnd = bld.mapchip_;
		this.maps_[0].gangWayHeight_ = map1.gangWayHeight_ = gangEnd.deck_ - startChip.deck_;
		int gangway_h = this.maps_[0].gangWayHeight_;
		// Ship-side rows, one per gangway link, shaped {0, deck, x, y, 123, 0, 0, link index}.
		// When docking, only link 0 is kept.
		Vector gangway0 = new Vector();
		for (int m = 0; m < this.maps_[0].gangWayLink_.Length; m++)
		{
			if (dock && m != 0)
			{
				continue;
			}
			link = this.maps_[0].gangWayLink_[m];
			gangway0.AddElement(new int[]{0, link[0], link[1], link[2], 123, 0, 0, m});
		}
		this.maps_[0].gangway_ = new int[gangway0.Size()][];
		for (int m = 0; m < this.maps_[0].gangway_.Length; m++)
		{
			this.maps_[0].gangway_[m] = (int[])gangway0.ElementAt(m);
		}
		// Port-side rows per link. Two rows of 124 and 125 are added for each deck level between
		// the ends, and the step delay dp starts at 8. Example: start y 20, height 3 (decks 5 to
		// 2) gives my 27, then 26, 24, 22 for dp 8, 9, 10, and the last row lands at y 20 with dp
		// 11.
		gangway0 = new Vector();
		for (int m = 0; m < this.maps_[0].gangWayLink_.Length; m++)
		{
			if (dock && m != 0)
			{
				continue;
			}
			int mx = startChip.xi_;
			int my = startChip.yi_ + gangway_h * 2 + 1;
			// Other links are moved along y by their y distance from link 0.
			my -= this.maps_[0].gangWayLink_[0][2] - this.maps_[0].gangWayLink_[m][2];
			gangway0.AddElement(new int[]{0, gangEnd.deck_, mx, my, 123, 0, 0, m});
			gangway0.AddElement(new int[]{0, gangEnd.deck_, mx, my + 1, 125, 0, 0});
			gangway0.AddElement(new int[]{0, gangEnd.deck_, mx + 1, my, 125, 1, 0});
			my--;
			int dp = 8;
			for (int j = gangEnd.deck_; j >= startChip.deck_ + 1; j--)
			{
				gangway0.AddElement(new int[]{dp, j, mx, my, 124, 0, dp});
				gangway0.AddElement(new int[]{dp, j, mx + 1, my, 125, 2, dp});
				my -= 2;
				dp++;
			}
			gangway0.AddElement(new int[]{dp, startChip.deck_, mx, my, 137, 1, dp, m});
			// If link 0's shore chip already holds model 137, its building is reused instead of
			// building a second 137 chip.
			if (m == 0 && startChip.GetModelId() == 137)
			{
				startChip.GetBuilding().gangwayType_ = m;
				continue;
			}
			game.MapChip gw = map1.Build(137, startChip.deck_, mx, my, true, 0);
			gw.GetBuilding().gangwayType_ = m;
		}
		map1.gangway_ = new int[gangway0.Size()][];
		for (int m = 0; m < map1.gangway_.Length; m++)
		{
			map1.gangway_[m] = (int[])gangway0.ElementAt(m);
		}
		// The task list is reset on every arrival; dock arrivals leave it empty and place neither
		// customers nor the ship owner.
		this.customerTask_ = new Vector();
		if (!dock)
		{
			// Customer type 0 marks boarding at the start port, 1 at any other port.
			int customerType = 0;
			if (this.GetStartPort() != id)
			{
				customerType = 1;
			}
			Vector cs = new Vector();
			// ReserveEmbarkCustomer sets each character's reserve_ and returns the sum; cs gathers
			// every character with something reserved.
			int reserveNum = this.ReserveEmbarkCustomer();
			for (int i = 0; i < this.characters_.Length; i++)
			{
				if (this.characters_[i].reserve_ > 0)
				{
					cs.AddElement(this.characters_[i]);
				}
			}
			if (cs.Size() > 0)
			{
				game.Building gway = map1.GetGangway(137, 1);
				if (gway != null)
				{
					game.MapChip gwCm = gway.mapchip_;
					// Immediate placement is 40 plus AppData.Random(20) percent of the reserved
					// total; with reserveNum 20 and a roll of 10 that is 20 * 50 / 100 = 10. The
					// first arrival (slot 58 zero) and repeat arrivals use a third instead.
					int placeCount = reserveNum * (40 + AppData.Random(20)) / 100;
					if (this.save_.ints[58] == 0 || lastVisitPortId == id)
					{
						placeCount = reserveNum / 3;
					}
					if (placeCount < 5)
					{
						placeCount = AppData.ClampMax(5, reserveNum);
					}
					if (placeCount > 0)
					{
						// sy becomes the row just above the topmost 137 gangway, or above the port
						// rect's bottom edge if that is higher.
						int si = map1.portRect_[0];
						int sj = map1.portRect_[1];
						int sy = map1.portRect_[3];
						for (int i = 0; i < map1.modelTable_[137].Size(); i++)
						{
							game.Building gw = (game.Building)map1.modelTable_[137].ElementAt(i);
							if (gw.mapchips_[0][0].yi_ < sy)
							{
								sy = gw.mapchips_[0][0].yi_;
							}
						}
						sy--;
						bool[][] usesCustomerWalk = null;
						int ox = map1.portRect_[0];
						int oy = map1.portRect_[1];
						// First and repeat arrivals use a grid that starts 2 columns into the port
						// rect and 10 rows above the gangway chip. Other arrivals use the port
						// rect from its top-left corner down to sy.
						if (lastVisitPortId == id || this.save_.ints[58] == 0)
						{
							int wx = map1.portRect_[0] + 2;
							int wy = gwCm.yi_ - 10;
							int wx2 = map1.portRect_[2] - wx + 1;
							int wy2 = map1.portRect_[3] - wy + 1;
							ox = wx;
							oy = wy;
							usesCustomerWalk = java.util.JTool.MakeArray<bool[][]>(new int[]{wy2, wx2});
						}
						else
						{
							int wx = map1.portRect_[2] - si + 1;
							int wy = sy - sj + 1;
							usesCustomerWalk = java.util.JTool.MakeArray<bool[][]>(new int[]{wy, wx});
						}
						// Chips with model RESGAME_SEB_TOUCH_ARROW, 159 or 101 on the open deck
						// are marked as taken. The free cells are then counted, and placeCount is
						// capped at that number.
						game.Deck upperDeck = map1.deck_[map1.GetOpenDeck()];
						for (int y = 0; y < usesCustomerWalk.Length; y++)
						{
							for (int x = 0; x < usesCustomerWalk[y].Length; x++)
							{
								int xi = ox + x;
								int yi = oy + y;
								game.MapChip mc = upperDeck.mapchips_[yi][xi];
								if (mc.GetModelId() == RESGAME_SEB_TOUCH_ARROW || mc.GetModelId() == 159 || mc.GetModelId() == 101)
								{
									usesCustomerWalk[y][x] = true;
								}
							}
						}
						int walkCount = 0;
						for (int y = 0; y < usesCustomerWalk.Length; y++)
						{
							for (int x = 0; x < usesCustomerWalk[y].Length; x++)
							{
								if (!usesCustomerWalk[y][x])
								{
									walkCount++;
								}
							}
						}
						placeCount = AppData.ClampMax(placeCount, walkCount);
						// Each pass draws one character at random. A character with several
						// reserves stays in cs until its reserve_ reaches 0.
						while (placeCount > 0)
						{
							int index = AppData.Random(cs.Size());
							data.Character c = (data.Character)cs.ElementAt(index);
							game.MapChip wpt = null;
							if (lastVisitPortId == id || this.save_.ints[58] == 0)
							{
								int wx = map1.portRect_[0] + 2;
								int wy = gwCm.yi_ - 10;
								// Retries random cells until a free one turns up; the cap by
								// free-cell count keeps one available on every pass.
								while (true)
								{
									int k = AppData.Random(usesCustomerWalk[0].Length);
									int j = AppData.Random(usesCustomerWalk.Length);
									if (usesCustomerWalk[j][k])
									{
										continue;
									}
									wpt = map1.deck_[gwCm.deck_].mapchips_[wy + j][wx + k];
									usesCustomerWalk[j][k] = true;
									break;
								}
							}
							else
							{
								// Up to 100 tries near the moving cursor (si, sj), clamped into
								// the port rect. If every try hits a taken cell, wpt stays null
								// and placement stops.
								for (int i = 0; i < 100; i++)
								{
									int wi = AppData.Clamp(si + AppData.Random(4) - 2, map1.portRect_[0], map1.portRect_[2]);
									int wj = AppData.Clamp(sj + AppData.Random(3) - 1, map1.portRect_[1], sy);
									int x = wi - map1.portRect_[0];
									int y = wj - map1.portRect_[1];
									if (usesCustomerWalk[y][x])
									{
										continue;
									}
									wpt = map1.deck_[gwCm.deck_].mapchips_[wj][wi];
									usesCustomerWalk[y][x] = true;
									break;
								}
							}
							if (wpt == null)
							{
								placeCount = 0;
								break;
							}
							game.Human h = this.CreateHuman(map1, 1, c.id_);
							h.customerType_ = customerType;
							h.SetPosition(wpt.GetCenter()[0], wpt.GetCenter()[1], 2);
							h.deck_ = wpt.deck_;
							// Every customer placed here gets FLAG_EXPL_BUILD.
							h.flag_ = h.flag_ | FLAG_EXPL_BUILD;
							// First and repeat arrivals queue toward the cell beside the gangway.
							// Other arrivals face direction 3 in state 13, and the cursor moves
							// down one row, wrapping to the next column after sy.
							if (this.save_.ints[58] == 0 || lastVisitPortId == id)
							{
								h.ChangeState(0);
								h.SetQueue(5, gwCm.xi_ + 1, gwCm.yi_ - 1, 0);
							}
							else
							{
								h.dir_ = 3;
								h.ChangeState(13);
								if (lastVisitPortId != id)
								{
									sj++;
									if (sj > sy)
									{
										si++;
										sj = map1.portRect_[1];
									}
								}
							}
							placeCount--;
							c.reserve_--;
							if (c.reserve_ <= 0)
							{
								cs.RemoveElementAt(index);
							}
						}
					}
				}
			}
			int customerTaskTime = 0;
			int customerTaskCount = 0;
			// Reserves that weren't placed become timed tasks {id, type, time, 0, 0} with times 0,
			// 10, 20 and so on, so the third entry gets 20.
			while (cs.Size() > 0)
			{
				int index = AppData.Random(cs.Size());
				data.Character c = (data.Character)cs.ElementAt(index);
				int time = customerTaskCount;
				time = time + customerTaskTime * 10;
				this.customerTask_.AddElement(new int[]{c.id_, customerType, time, 0, 0});
				c.reserve_--;
				if (c.reserve_ <= 0)
				{
					cs.RemoveElementAt(index);
				}
				customerTaskTime++;
			}
			// Bubble sort by time in ascending order; only strict greater-than swaps, so entries
			// with equal times keep their order.
			for (int i = 0; i < this.customerTask_.Size() - 1; i++)
			{
				for (int j = this.customerTask_.Size() - 1; j > i; j--)
				{
					int[] beforeData = (int[])this.customerTask_.ElementAt(j - 1);
					int[] afterData = (int[])this.customerTask_.ElementAt(j);
					if (beforeData[2] > afterData[2])
					{
						this.customerTask_.SetElementAt(beforeData, j);
						this.customerTask_.SetElementAt(afterData, j - 1);
					}
				}
			}
			// The ship owner appears on the ship map. On a repeat arrival it stands beside gangway
			// link 1. At a new port it starts at isometric (12, 1) with flag 8192, walks to (13,
			// 1), and then has the flag cleared.
			game.Human shipOwner = this.CreateHuman(this.maps_[0], 0, 1);
			shipOwner.workType_ = 0;
			game.Map omap = this.maps_[0];
			if (lastVisitPortId == id)
			{
				link = omap.gangWayLink_[1];
				int[] i = this.GetIsometric(link[1] - 1, link[2]);
				shipOwner.SetPosition(i[0] + 22, i[1] + 11, 1);
				shipOwner.deck_ = omap.GetOpenDeck();
				shipOwner.ChangeState(0);
			}
			else
			{
				int[] i = this.GetIsometric(12, 1);
				shipOwner.deck_ = omap.GetOpenDeck();
				shipOwner.flag_ |= 8192;
				shipOwner.SetPosition(i[0] + 22, i[1] + 11, 1);
				shipOwner.ChangeState(0);
				i = this.GetIsometric(13, 1);
				shipOwner.AddCommandMove(i[0] + 22, i[1] + 11, 0);
				shipOwner.AddCommandFlagOff(8192);
			}
		}
		if (lastVisitPortId != id)
		{
			int[] staff = null;
			// Area 3 adds character 10 to the staff pool.
			if (this.countryData_[id].area_ == 3)
			{
				staff = new int[]{4, 5, 6, 7, 10};
			}
			else
			{
				staff = new int[]{4, 5, 6, 7};
			}
			java.util.Vector bs = map1.modelTable_[24];
			// Each building in port model table 24 gets a random staff member with a 50% chance,
			// shifted by +6, -3 for characters 4 to 7.
			for (int j = 0; j < bs.Size(); j++)
			{
				if (AppData.Random(2) == 0)
				{
					continue;
				}
				data.Character c = this.characters_[staff[AppData.Random(staff.Length)]];
				game.Human h = this.CreateHuman(map1, 2, c.id_);
				game.MapChip b = ((game.Building)bs.ElementAt(j)).mapchip_;
				int[] m = b.GetCenter();
				if (c.id_ == 4 || c.id_ == 5)
				{
					m[0] = m[0] + 6;
					m[1] = m[1] - 3;
				}
				if (c.id_ == 6 || c.id_ == 7)
				{
					m[0] = m[0] + 6;
					m[1] = m[1] - 3;
				}
				h.SetPosition(m[0], m[1], 2);
				h.deck_ = b.deck_;
				h.ChangeState(0);
			}
			// At the start port, ship buildings of type 0 with an invite-invest id get reserve_
			// set; DeparturePort clears reserve_ on all of them.
			if (this.GetStartPort() == id)
			{
				game.Map map0 = this.maps_[0];
				game.Building[] builds = map0.GetTypeMapChips(0);
				for (int i = 0; i < builds.Length; i++)
				{
					if (builds[i].inviteInvestId_ != -1)
					{
						builds[i].reserve_ = true;
					}
				}
			}
		}
		map1.UpdateOffset();
		// Slot 58 counts arrivals at new ports, and a value of 0 is what selects the first-arrival
		// layout above.
		if (lastVisitPortId != id)
		{
			this.save_.ints[58]++;
			this.save_.ints[69] = 0;
		}
		if (bririlin.common.cfg.Config.PRINT)
		{
			bririlin.unity.util.Log.Info("arrivalPort:" + (java.lang.JSystem.CurrentTimeMillis() - t0), null);
		}
	}

	/// <summary>
	/// Among the ship's humans_[1], a character flagged FLAG_EXPL_BUILD during exam section 3
	/// becomes the captain. The captain always joins and takes one seat. Other humans qualify only
	/// as type 0 customers with a home, enough money for the initial charge, no invite or
	/// excursion, and without flags 800 or 260.
	/// </summary>
	public void DecideExcursionMembers (game.Building building)
	{
		data.ChipModel model = building.model_;
		game.Map omap = this.maps_[0];
		java.util.Vector people = omap.humans_[1];
		int ticketPrice = building.GetCharge();
		game.Human captain = null;
		Vector visitable_humans = new Vector();
		for (int i = 0; i < people.Size(); i++)
		{
			game.Human h = (game.Human)people.ElementAt(i);
			data.Character c = h.GetCharacter();
			if (c.Check(FLAG_EXPL_BUILD) && this.examSection_ == 3)
			{
				captain = h;
				continue;
			}
			if (h.customerType_ != 0)
			{
				continue;
			}
			else if (h.inviteInvest_ != -1 || c.Check(800))
			{
				continue;
			}
			else if (h.money_ < model.GetInitialCharge())
			{
				continue;
			}
			else if (h.home_ == null)
			{
				continue;
			}
			else if (h.excursion_ != null)
			{
				continue;
			}
			else if (h.Check(260))
			{
				continue;
			}
			else
			{
				game.Building h_home = h.home_;
				int diffx = h_home.mapchip_.xi_ - building.mapchip_.xi_;
				int diffy = h_home.mapchip_.yi_ - building.mapchip_.yi_;
				// Score is the squared tile distance plus 144 per deck of difference, scaled by
				// 300 minus money as a percent of the price (clamped 0 to 200). Distance 25 and
				// one deck give 169; money equal to the price gives 200%, so 338.
				int dist = diffx * diffx + diffy * diffy;
				int diff_deck = java.lang.JMath.Abs(building.mapchip_.deck_ - h_home.mapchip_.deck_);
				int[] hmd = new int[2];
				hmd[0] = i;
				hmd[1] = dist + diff_deck * 12 * 12;
				int random_pt = 300 - AppData.Clamp(h.money_ * 100 / ticketPrice, 0, 200);
				hmd[1] = hmd[1] * random_pt / 100;
				// The score is floored at 1, so every candidate keeps a nonzero weight and the
				// random draw below has a positive range.
				if (hmd[1] <= 0)
				{
					hmd[1] = 1;
				}
				visitable_humans.AddElement(hmd);
			}
		}
		// Sorted by ascending score, then cut to the 10 lowest.
		for (int i = 0; i < visitable_humans.Size() - 1; i++)
		{
			for (int j = visitable_humans.Size() - 1; j > i; j--)
			{
				int[] oldArray = (int[])visitable_humans.ElementAt(j - 1);
				int[] newArray = (int[])visitable_humans.ElementAt(j);
				if (oldArray[1] > newArray[1])
				{
					visitable_humans.SetElementAt(newArray, j - 1);
					visitable_humans.SetElementAt(oldArray, j);
				}
			}
		}
		while (visitable_humans.Size() > 10)
		{
			visitable_humans.RemoveElementAt(visitable_humans.Size() - 1);
		}
		int capacity = model.capacity_;
		if (captain != null)
		{
			captain.excursion_ = building;
			capacity--;
		}
		// Each seat is filled by a draw weighted by score; scores of 338 and 169 are picked 2:1. A
		// picked human is removed, so nobody is chosen twice, and the loop ends at capacity or
		// when no candidates remain.
		for (int i = 0; i < capacity && visitable_humans.Size() > 0; i++)
		{
			int rand_max = 0;
			for (int j = 0; j < visitable_humans.Size(); j++)
			{
				int[] visitData = (int[])visitable_humans.ElementAt(j);
				rand_max += visitData[1];
			}
			int rand = AppData.Random(rand_max);
			rand_max = 0;
			for (int j = 0; j < visitable_humans.Size(); j++)
			{
				int[] visitData = (int[])visitable_humans.ElementAt(j);
				rand_max += visitData[1];
				if (rand < rand_max)
				{
					rand = j;
					break;
				}
			}
			int[] now = (int[])visitable_humans.ElementAt(rand);
			game.Human excursionHuman = (game.Human)people.ElementAt(now[0]);
			excursionHuman.excursion_ = building;
			visitable_humans.RemoveElementAt(rand);
		}
	}

	public int ReserveEmbarkCustomer ()
	{
		// Clears every reserve_ first, then fills them for the country stored in slot 42. The
		// return value is the sum of all reserves.
		data.CountryData cd = this.countryData_[this.save_.ints[42]];
		for (int i = 0; i < this.characters_.Length; i++)
		{
			this.characters_[i].reserve_ = 0;
		}
		game.Map omap = this.maps_[0];
		int total_room = 0;
		int[] room_num = new int[data.Character.ROOM_RANK.Length];
		for (int i = 0; i < room_num.Length; i++)
		{
			room_num[i] = omap.modelTable_[data.Character.ROOM_RANK[i]].Size();
			total_room += room_num[i];
		}
		if (this.GetStartPort() == this.save_.ints[42])
		{
			// Start port with save slots 0 and 1 still at their defaults: at most two characters
			// flagged 1 with state 1, one each.
			if (this.save_.ints[0] == defSaveI_[0] && this.save_.ints[1] == defSaveI_[1])
			{
				int totalReserve = 2;
				for (int i = 0; i < cd.people_.Length; i++)
				{
					data.Character c = this.characters_[cd.people_[i]];
					if (c.Check(1) && c.state_ == 1)
					{
						c.reserve_ = AppData.ClampMax(1, totalReserve);
						totalReserve -= c.reserve_;
						if (totalReserve <= 0)
						{
							break;
						}
					}
				}
			}
			else
			{
				int population = this.GetShipPopularity();
				int decidePopulation = this.GetShipPopularity() * 100;
				int decideTotalMax = 400;
				int decidePt = 0;
				int decideNum = 3;
				// Popularity times 100 is used up in bands of 400, 470, 540 and so on, one
				// passenger per full band on top of a base of 3. The remainder becomes a percent
				// chance of one more. Popularity 9 gives 900 minus 400 minus 470, which is 5
				// passengers plus a 30 * 100 / 540 = 5% chance of a sixth.
				while (decidePopulation > 0)
				{
					if (decidePopulation < decideTotalMax)
					{
						decidePt = decidePopulation * 100 / decideTotalMax;
						break;
					}
					else
					{
						decidePopulation -= decideTotalMax;
						decideTotalMax += 70;
						decideNum++;
					}
				}
				if (AppData.Random(100) < decidePt)
				{
					decideNum++;
				}
				int addRes = 0;
				int cpCount = 0;
				// Cruise plan entries after index 0 add resort_ - 10, floored at 0. With two or
				// more ports the sum is cut to 75%. Each full 10 adds a passenger, and the
				// remainder is a chance out of 10: 25 gives +2 plus a 50% chance of one more.
				for (int i = 1; i < this.cruisePlan_.Length; i++)
				{
					int portId = this.cruisePlan_[i];
					if (portId == -1)
					{
						continue;
					}
					addRes += AppData.ClampMin(this.countryData_[this.cruisePlan_[i]].resort_ - 10, 0);
					cpCount++;
				}
				if (cpCount >= 2)
				{
					addRes = addRes * 150 / 200;
				}
				decideNum += addRes / 10;
				if (addRes > 0 && AppData.Random(10) < addRes % 10)
				{
					decideNum++;
				}
				if (bririlin.common.cfg.Config.PRINT)
				{
					bririlin.unity.util.Log.Info("[クルーズ客] " + cd.name_ + ": " + decideNum + "人 (人気=" + population + ")", null);
				}
				java.util.Vector usableid = new java.util.Vector();
				for (int i = 0; i < cd.people_.Length; i++)
				{
					data.Character c = this.characters_[cd.people_[i]];
					if (c.state_ == 1 && !c.Check(4096))
					{
						usableid.AddElement(new java.lang.JInteger(c.id_));
					}
				}
				int[] ids = this.IntegerVectorToIntAry(usableid);
				int[] p = new int[ids.Length];
				int p_total = 0;
				for (int i = 0; i < ids.Length; i++)
				{
					p[i] = this.characters_[ids[i]].fan_ + 1;
					p_total += p[i];
				}
				if (ids.Length == 0)
				{
					return 0;
				}
				// Draws are weighted by fan_ + 1. Each pick halves the weight, with a floor of 1,
				// so fan 9 goes 10, 5, 2, 1. A character with flag 16 drops to weight 0 and is
				// picked at most once. p_total drops by the same amount.
				for (int i = 0; i < decideNum; i++)
				{
					int rand = this.RandomChoice(p, p_total);
					this.characters_[ids[rand]].reserve_++;
					int tmp = p[rand];
					p[rand] = AppData.ClampMin(p[rand] / 2, 1);
					if (this.characters_[ids[rand]].Check(16))
					{
						p[rand] = 0;
					}
					p_total -= tmp - p[rand];
				}
				// Leaves only characters that were never picked and lack flag 16. The loop then
				// moves single reserves from characters holding 2 or more onto them, which spreads
				// the same total over more characters.
				for (int i = usableid.Size() - 1; i >= 0; i--)
				{
					data.Character c = this.characters_[((java.lang.JInteger)usableid.ElementAt(i)).IntValue()];
					if (c.reserve_ > 0 || c.Check(16))
					{
						usableid.RemoveElementAt(i);
					}
				}
				while (usableid.Size() > 0)
				{
					java.util.Vector notOneCharacters = new java.util.Vector();
					for (int i = 0; i < ids.Length; i++)
					{
						if (this.characters_[ids[i]].reserve_ > 1)
						{
							notOneCharacters.AddElement(this.characters_[ids[i]]);
						}
					}
					if (notOneCharacters.Size() == 0)
					{
						break;
					}
					int index = AppData.Random(notOneCharacters.Size());
					data.Character c = (data.Character)notOneCharacters.ElementAt(index);
					c.reserve_--;
					index = AppData.Random(usableid.Size());
					c = this.characters_[((java.lang.JInteger)usableid.ElementAt(index)).IntValue()];
					c.reserve_++;
					usableid.RemoveElementAt(index);
				}
				for (int i = 0; i < this.characters_.Length; i++)
				{
					data.Character c = this.characters_[i];
					// Characters flagged 4096 and 1 whose hometown is this country and who aren't
					// already aboard get exactly one reserve: 30%, 60% or 90% by fan under 10,
					// under 40, or higher.
					if (c.state_ == 1 && c.Check(4096) && c.Check(1) && c.hometown_ == cd.id_)
					{
						game.Human h = this.SearchHuman(c.id_, this.maps_[0].humans_[1]);
						if (h != null)
						{
							continue;
						}
						int pt = 20;
						if (c.fan_ < 10)
						{
							pt = 30;
						}
						else if (c.fan_ < 40)
						{
							pt = 60;
						}
						else
						{
							pt = 90;
						}
						if (AppData.Random(100) < pt)
						{
							c.reserve_ = 1;
						}
					}
				}
			}
		}
		else
		{
			// Other ports: base 1, plus 1 when the country's popularity is above 0, plus one per
			// full 400 points. The remainder is a percent chance. Popularity 5 gives 500: 3
			// passengers plus a 25% chance of a fourth.
			int totalPt = 1;
			int attendancePoint = this.GetShipPopularity(cd.id_) * 100;
			if (attendancePoint > 0)
			{
				totalPt++;
			}
			int totalMax = 400;
			int point = 0;
			int passengerCount = totalPt;
			while (attendancePoint > 0)
			{
				if (attendancePoint < totalMax)
				{
					point = attendancePoint * 100 / totalMax;
					break;
				}
				else
				{
					attendancePoint -= totalMax;
					passengerCount++;
				}
			}
			if (AppData.Random(100) < point)
			{
				passengerCount++;
			}
			if (bririlin.common.cfg.Config.PRINT)
			{
				bririlin.unity.util.Log.Info("[旅客] " + cd.name_ + ": " + passengerCount + "人 (人気=" + this.GetShipPopularity(cd.id_) + ")", null);
			}
			Vector usableid = new Vector();
			for (int i = 0; i < cd.people_.Length; i++)
			{
				data.Character c = this.characters_[cd.people_[i]];
				if (c.state_ == 1 && !c.Check(4096))
				{
					usableid.AddElement(new java.lang.JInteger(c.id_));
				}
			}
			int[] ids = this.IntegerVectorToIntAry(usableid);
			int[] p = new int[ids.Length];
			int p_total = 0;
			for (int i = 0; i < ids.Length; i++)
			{
				p[i] = this.characters_[ids[i]].fan_ + 1;
				p_total += p[i];
			}
			if (ids.Length == 0)
			{
				// With no eligible characters this returns 0 before the hometown pass runs.
				return 0;
			}
			for (int i = 0; i < passengerCount; i++)
			{
				int rand = this.RandomChoice(p, p_total);
				this.characters_[ids[rand]].reserve_++;
				int tmp = p[rand];
				// The same halving weights as above, with no special case for flag 16.
				p[rand] = AppData.ClampMin(p[rand] / 2, 1);
				p_total -= tmp - p[rand];
			}
			for (int i = 0; i < this.characters_.Length; i++)
			{
				data.Character c = this.characters_[i];
				if (c.state_ == 1 && c.Check(4096) && c.Check(1) && c.hometown_ == cd.id_)
				{
					game.Human h = this.SearchHuman(c.id_, this.maps_[0].humans_[1]);
					if (h != null)
					{
						continue;
					}
					// Hometown chances here are 20%, 30% and 40%.
					int pt = 0;
					if (c.fan_ < 10)
					{
						pt = 20;
					}
					else if (c.fan_ < 40)
					{
						pt = 30;
					}
					else
					{
						pt = 40;
					}
					if (AppData.Random(100) < pt)
					{
						c.reserve_ = 1;
					}
				}
			}
		}
		int totalReserve_2 = 0;
		for (int i = 0; i < this.characters_.Length; i++)
		{
			totalReserve_2 += this.characters_[i].reserve_;
		}
		return totalReserve_2;
	}

	/// <summary>
	/// Sums fan_ over non-null characters flagged 1 whose state isn't 0.
	/// </summary>
	public int GetTotalPopurality ()
	{
		int t = 0;
		for (int i = 0; i < this.characters_.Length; i++)
		{
			if (this.characters_[i] == null || !this.characters_[i].Check(1) || this.characters_[i].state_ == 0)
			{
				continue;
			}
			t += this.characters_[i].fan_;
		}
		return t;
	}

	/// <summary>
	/// Each point of fan costs more than the last: 4, 14, 24 and so on, taken while the cost stays
	/// under what remains. Fan 20 buys 4 and then 14 for 2 points.
	/// </summary>
	public int GetShipPopularity ()
	{
		int t = 0;
		for (int i = 0; i < this.characters_.Length; i++)
		{
			if (this.characters_[i] == null || !this.characters_[i].CheckNormalCustomer() || this.characters_[i].state_ == 0)
			{
				continue;
			}
			int r = this.characters_[i].fan_;
			int j = 4;
			while (j < r)
			{
				r -= j;
				j += 10;
				t++;
			}
		}
		return t;
	}

	/// <summary>
	/// Costs start at 0 and rise by 3, so any fan above 0 earns a free first point. Fan 10 pays 0,
	/// 3 and 6 for 3 points; fan 0 gives 0.
	/// </summary>
	public int GetShipPopularity (int countryId)
	{
		int t = 0;
		data.CountryData cd = this.countryData_[countryId];
		for (int i = 0; i < cd.people_.Length; i++)
		{
			data.Character c = this.characters_[cd.people_[i]];
			if (!c.CheckNormalCustomer() || c.state_ == 0)
			{
				continue;
			}
			int r = c.fan_;
			int j = 0;
			while (j < r)
			{
				r -= j;
				j += 3;
				t++;
			}
		}
		return t;
	}

	public void DeparturePort ()
	{
		this.DeparturePort(false);
	}

	/// <summary>
	/// Finds the largest step delay (element 6) over both maps' gangway rows.
	/// </summary>
	public void DeparturePort (bool dock)
	{
		int maxDelay = 0;
		for (int i = 0; i < this.maps_.Length; i++)
		{
			for (int j = 0; j < this.maps_[i].gangway_.Length; j++)
			{
				this.maps_[i].gangway_[j][0] = this.maps_[i].gangway_[j][this.maps_[i].gangway_[j].Length - 1];
				if (maxDelay < this.maps_[i].gangway_[j][6])
				{
					maxDelay = this.maps_[i].gangway_[j][6];
				}
			}
		}
		// Each row's start is set to maxDelay minus its own delay, which reverses the arrival
		// order. With a maximum of 11, a row with delay 8 waits 3.
		for (int i = 0; i < this.maps_.Length; i++)
		{
			for (int j = 0; j < this.maps_[i].gangway_.Length; j++)
			{
				this.maps_[i].gangway_[j][0] = maxDelay - this.maps_[i].gangway_[j][6];
			}
		}
		game.Map omap = this.maps_[0];
		game.Building[] builds = omap.GetTypeMapChips(0);
		for (int i = 0; i < builds.Length; i++)
		{
			builds[i].reserve_ = false;
		}
		this.save_.ints[46] = 0;
		// Slot 45 moves to 4 (arrival used 1). Docking puts 80 in slot 46 and skips the departure
		// popup and the gangway worker.
		this.save_.ints[45] = 4;
		if (dock)
		{
			this.save_.ints[46] = 80;
		}
		else
		{
			this.DepartureSignal();
			game.MapChip gw = this.maps_[1].GetGangwayChip(137, 1);
			if (gw != null)
			{
				// The port map's worker 0 is sent to the 137 gangway chip.
				game.Human h = this.maps_[1].GetWorker(0);
				if (h != null)
				{
					h.visit_ = null;
					h.ChangeState(0);
					h.SetTarget(gw.map_, gw.deck_, gw.xi_, gw.yi_, 0);
				}
			}
		}
		for (int i = 0; i < this.maps_[0].allHumans_.Size(); i++)
		{
			game.Human h = (game.Human)this.maps_[0].allHumans_.ElementAt(i);
			// Leaders of type 0 and work type 1 with followers lose their group, queue, script and
			// target, and show speech bubble 38 for 20.
			if (h.type_ == 0 && h.workType_ == 1 && h.followers_ != null && h.followers_.Size() > 0)
			{
				h.DissolveGroup();
				h.ClearQueue();
				h.ClearScript();
				h.ClearTarget();
				h.SetFukidashi(38, 20);
			}
			// Type 1 passengers lose any planned excursion. Those visiting, targeting or queued
			// for CHIP_EXCURSION are sent home.
			if (h.type_ == 1)
			{
				if (h.excursion_ != null)
				{
					h.excursion_ = null;
				}
				if (h.visit_ != null && h.visit_.model_.id_ == CHIP_EXCURSION)
				{
					h.ReturnHome();
				}
				else if (h.targetType_ != -1 && h.targetModel_ != null && h.targetModel_.id_ == CHIP_EXCURSION)
				{
					h.ReturnHome();
				}
				else if (h.queueType_ != -1 && h.queueModelId_ == CHIP_EXCURSION)
				{
					h.ReturnHome();
				}
			}
		}
		this.frmGame_.ResetOffscreen();
	}

	public void DepartureSignal ()
	{
		// Slot 65 lets the popup for the next port appear once per stay; ArrivalPort clears it at
		// each new port.
		if (this.save_.ints[65] == 1)
		{
			return;
		}
		int id = this.GetNextPort();
		data.CountryData cd = this.countryData_[id];
		this.AddPopupMessage(0, form.MyFormBase.LT("<co=000080><0></co>へ向けて出港します", cd.name_));
		this.save_.ints[65] = 1;
	}

	public int GetPortInLength ()
	{
		// Fixed arrival length, stored in slot 43 by ArrivalPort.
		return 880;
	}

	public int GetPortOutLength ()
	{
		return 770;
	}

	public game.Human CallBus ()
	{
		// Calls the other overload with null.
		return this.CallBus(null);
	}

}
}
