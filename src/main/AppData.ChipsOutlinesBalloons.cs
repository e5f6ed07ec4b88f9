/*
 * Collects helpers of the partial AppData class: recording an investment in the save data and
 * running its script and first-time event, ordering map chips or building cells by route cost so
 * the nearest reachable come first, drawing outlined sprites and images, and drawing meters,
 * command labels and speech balloons, plus small time, search and sort utilities. Past their
 * empty-input checks, the three chip-ordering methods each price every chip, use int.MaxValue for
 * unreachable or skipped ones, and hand the result to AdjustMapChip, which drops those and sorts
 * the rest. The sprite outline methods share imgOutline1_ and imgOutline2_ with their Graphics and
 * grow them only when a larger area is needed, so each call reuses and overwrites the same
 * buffers. DrawCommand and GetEvenlyDivisionArea return shared arrays that the next call
 * overwrites.
 */
namespace main {
	using System;
	using bririlin.unity.form;
	using bririlin.unity.graph;
	using bririlin.unity.ui;
	using bririlin.unity.util;
	using java.lang;
	using java.util;
	using data;
	using game;
	
	public partial class AppData {

		/*
		├ セーブデータに投資を加える
		│
		└ 人物＆お店情報プッシュ
		*/
		public void SetFindInvest(int invest, bool popup) {
			// The script and the popup run only while the investment is still in state 0; the
			// ChangeState(1) below then moves it on, so a repeat call skips both.
			if (investData_[invest].state_ == 0) {
				if (investData_[invest].findScript_.Length > 0) {
					// Written before ExecuteScript runs: the invited character when inviteChara_
					// is not -1, otherwise the client.
					save_.ints[8] = investData_[invest].inviteChara_ != -1 ?
						investData_[invest].inviteChara_ : investData_[invest].client_;
					ExecuteScript(investData_[invest].findScript_, true, null, null, 0);
				}
				
				if (popup) {
					AddPopupMessage (0, form.MyFormBase.LT(
						"投資『<co=008000><0></co>』が追加",
						investData_[invest].name_
					));
				}
			}
			
			// Runs on every call, whether or not the investment was already found.
			investData_[invest].ChangeState(1);
			
			// The 4 flag in save_.ints[6] records that the investment event has fired; investments
			// 0 and 1 never trigger it, so the first call for any other investment fires it once
			// and sets the flag.
			if (!BitUtil.Check(save_.ints[6], 4)) {
				if (invest != 0 && invest != 1) {
					ExecEvent(AppData.EVENT_INVEST, null, null);
					save_.ints[6] |= 4;
				}
			}

			// Tested again after the block above, so the invited character is unlocked in the same
			// call that sets the flag; while the flag is clear, invited characters stay in state
			// 0.
			if (BitUtil.Check(save_.ints[6], 4)) {
				int chara = investData_[invest].inviteChara_;
				if (chara != -1 && characters_[chara].state_ == 0) {
					characters_[chara].ChangeState(1);
				}
			}
		}

		public int FrameToMilliSecond(int frame) {
			// Converts at 20 frames per second: 30 frames gives 1000 * 30 / 20 = 1500 ms.
			// Multiplying first keeps precision, but frame must stay below about 2147483 or the
			// product overflows int.
			return 1000 * frame / 20;
		}

		/// <summary>
		/// Copies the Vector into a typed array in its order; each element is cast, so an element
		/// of another type throws InvalidCastException.
		/// </summary>
		public MapChip[] MapChipVectorToArray(Vector vector) {
			MapChip[] chips = new MapChip[vector.Size()];
			for (int i = 0; i < chips.Length; i++) {
				chips[i] = (MapChip)vector.ElementAt(i);
			}
			return chips;
		}

		public Building[] BuildingVectorToArray(Vector vector) {
			Building[] buildings = new Building[vector.Size()];
			for (int i = 0; i < buildings.Length; i++) {
				buildings[i] = (Building)vector.ElementAt(i);
			}
			return buildings;
		}

		public MapChip[] AdjustMapChip(MapChip[] mcs, int[] costs) {
			// costs runs parallel to mcs; only entries below int.MaxValue survive, and this first
			// pass counts them to size the result.
			int count = 0;
			for (int i = 0; i < costs.Length; i++) {
				if (costs[i] < int.MaxValue) {
					count++;
				}
			}
			MapChip[] chips = new MapChip[count];
			int[] chipCosts = new int[count];
			int slot = 0;
			for (int j = 0; j < mcs.Length; j++) {
				if (costs[j] == int.MaxValue) {
					continue;
				}
				chips[slot] = mcs[j];
				chipCosts[slot] = costs[j];
				slot++;
			}
			// Bubble sort that moves chips and costs together, swapping only on a strictly smaller
			// cost, so the output is ascending and equal costs keep their input order. Costs [5,
			// MAX, 2, 5] keep chips 0, 2, 3 with [5, 2, 5] and return them as chips 2, 0, 3.
			for (int k = 0; k < chips.Length - 1; k++) {
				for (int l = chips.Length - 1; l > k; l--) {
					if (chipCosts[l] < chipCosts[l - 1]) {
						MapChip mapChip = chips[l];
						chips[l] = chips[l - 1];
						chips[l - 1] = mapChip;
						int cost = chipCosts[l];
						chipCosts[l] = chipCosts[l - 1];
						chipCosts[l - 1] = cost;
					}
				}
			}
			return chips;
		}

		/// <summary>
		/// Each chip's cost is the cost_ of the route node GetNearNeighborNode finds beside its
		/// cell; null chips, chips under construction when includeConstruction is false, and chips
		/// with no such node get int.MaxValue and are dropped. Null or empty input is returned as
		/// it is.
		/// </summary>
		public MapChip[] AdjustLinkedMapChip(Map map, MapChip[] mcs, Map.RouteNode[][] nodeMap, bool includeConstruction) {
			if (mcs == null || mcs.Length == 0) {
				return mcs;
			}
			int[] costs = new int[mcs.Length];
			for (int i = 0; i < mcs.Length; i++) {
				costs[i] = int.MaxValue;
				if (mcs[i] == null || (mcs[i].IsConstructing() && !includeConstruction)) {
					continue;
				}
				MapChip mapChip = mcs[i];
				Map.RouteNode nearNeighborNode = GetNearNeighborNode(map, nodeMap, mapChip.deck_, mapChip.xi_, mapChip.yi_, 0);
				if (nearNeighborNode != null) {
					costs[i] = nearNeighborNode.cost_;
				}
			}
			return AdjustMapChip(mcs, costs);
		}

		/// <summary>
		/// Expands each building into its footprint cells, prices every cell like
		/// AdjustLinkedMapChip, and returns distinct chips nearest first; null or empty input gives
		/// an empty array rather than null.
		/// </summary>
		public MapChip[] AdjustLinkedBuildings(Map map, Building[] buildings, Map.RouteNode[][] nodeMap, bool includeConstruction) {
			if (buildings == null || buildings.Length == 0) {
				return new MapChip[0];
			}
			int cellCount = 0;
			for (int i = 0; i < buildings.Length; i++) {
				if (buildings[i] == null) {
					continue;
				}
				ChipModel model = buildings[i].model_;
				cellCount += model.sizeWidth_ * model.sizeHeight_;
			}
			// Sized for every footprint cell of every non-null building, so slot never passes the
			// end.
			int[] costs = new int[cellCount];
			MapChip[] chips = new MapChip[cellCount];
			int slot = 0;
			for (int j = 0; j < buildings.Length; j++) {
				if (buildings[j] == null) {
					continue;
				}
				Building building = buildings[j];
				ChipModel model = building.model_;
				// Footprint cells are read from the anchor mapchip_ toward lower indices, row yi_
				// - k and column xi_ - l, so the anchor is the cell with the largest row and
				// column; a 2 x 2 building anchored at (5, 7) covers columns 4 to 5 and rows 6 to
				// 7.
				MapChip[][] deckMapChips = map.GetDeckMapChips(building.mapchip_.deck_);
				// A skipped building still advances slot for each cell, leaving a null chip priced
				// int.MaxValue that AdjustMapChip removes.
				bool skipped = building.IsConstructing() && !includeConstruction;
				for (int k = 0; k < model.sizeHeight_; k++) {
					for (int l = 0; l < model.sizeWidth_; l++) {
						MapChip mapChip = deckMapChips[building.mapchip_.yi_ - k][building.mapchip_.xi_ - l];
						costs[slot] = int.MaxValue;
						if (!skipped) {
							chips[slot] = mapChip;
							if (mapChip != null) {
								Map.RouteNode nearNeighborNode = GetNearNeighborNode(map, nodeMap, mapChip.deck_, mapChip.xi_, mapChip.yi_, 0);
								if (nearNeighborNode != null) {
									costs[slot] = nearNeighborNode.cost_;
								}
							}
						}
						slot++;
					}
				}
			}
			// Cells can refer to the same MapChip object; after its first priced occurrence every
			// later one is set to int.MaxValue, so each chip is returned once. Chips are compared
			// by reference.
			for (int m = 0; m < chips.Length; m++) {
				if (costs[m] == int.MaxValue) {
					continue;
				}
				for (int n = m + 1; n < chips.Length; n++) {
					if (chips[m] == chips[n]) {
						costs[n] = int.MaxValue;
					}
				}
			}
			return AdjustMapChip(chips, costs);
		}

		public MapChip[] AdjustPreferenceChips(Map map, MapChip[] chips, Human human, bool includeConstruction) {
			// Builds a route map from the human's current cell on its deck and ranks the chips
			// through the overload below.
			int[] cellLocation = map.GetCellLocation((int)human.x_, (int)human.y_);
			Map.RouteNode[][] routeMap = map.GetRouteMap(human.deck_, cellLocation[0], cellLocation[1]);
			return AdjustPreferenceChips(map, chips, routeMap, human.type_, includeConstruction);
		}

		public MapChip[] AdjustPreferenceChips(Map map, MapChip[] mcs, Map.RouteNode[][] nodeMap, int type, bool includeConstruction) {
			if (mcs == null || mcs.Length == 0) {
				return mcs;
			}
			int[] costs = new int[mcs.Length];
			global::data.ChipModel model = mcs[0].GetModel();
			for (int i = 0; i < mcs.Length; i++) {
				costs[i] = int.MaxValue;
				if (mcs[i] == null || (mcs[i].IsConstructing() && !includeConstruction)) {
					continue;
				}
				MapChip mapChip = mcs[i];
				Map.RouteNode nearNeighborNode = GetNearNeighborNode(map, nodeMap, mapChip.deck_, mapChip.xi_, mapChip.yi_, 0);
				if (nearNeighborNode == null) {
					continue;
				}
				// Multiplies before dividing by 10 so small node costs are not truncated to zero.
				int walkCost = nearNeighborNode.cost_ * global::game.Map.NORMAL_ONE_STEP_TIME / 10;
				int queueNum = GetQueueNum(map, mapChip.deck_, mapChip.xi_, mapChip.yi_, -1);
				// Adds 20 per queued person to the walking cost: a chip with walk cost 60 and 3 in
				// its queue costs 120, so it ranks behind a chip with walk cost 100 and an empty
				// queue.
				costs[i] = walkCost + queueNum * 20;
			}
			return AdjustMapChip(mcs, costs);
		}

		public int GetTotalUpkeep() {
			int total = 0;
			// Only buildings on maps_[0] are summed.
			for (int i = 0; i < maps_[0].buildings_.Size(); i++) {
				Building building = (Building)maps_[0].buildings_.ElementAt(i);
				ChipModel model = building.model_;
				total += model.upkeep_;
			}
			return total;
		}

		/// <summary>
		/// Draws several Seb frames as one group, each shifted by its offset, and surrounds them
		/// with an outline lineWidth pixels thick in color. seb, images, frame and offset are
		/// parallel arrays, and seb must hold at least one element because its first bounding box
		/// seeds the union.
		/// </summary>
		public void DrawOutline(Graphics g, int x, int y, Seb[] seb, Image[][] images, int[] frame, int[][] offset, int lineWidth, int color) {
			int[] bounds = new int[4];
			JSystem.Arraycopy(seb[0].GetBoundingRect(), 0, bounds, 0, bounds.Length);
			bounds[0] += offset[0][0];
			bounds[1] += offset[0][1];
			bounds[2] += offset[0][0];
			bounds[3] += offset[0][1];
			for (int i = 1; i < seb.Length; i++) {
				int[] boundingRect = seb[i].GetBoundingRect();
				int left = boundingRect[0] + offset[i][0];
				int top = boundingRect[1] + offset[i][1];
				int right = boundingRect[2] + offset[i][0];
				int bottom = boundingRect[3] + offset[i][1];
				if (left < bounds[0]) {
					bounds[0] = left;
				}
				if (top < bounds[1]) {
					bounds[1] = top;
				}
				if (right > bounds[2]) {
					bounds[2] = right;
				}
				if (bottom > bounds[3]) {
					bounds[3] = bottom;
				}
			}
			// lineWidth of padding on each side leaves room for the shifted copies drawn next.
			int width = bounds[2] - bounds[0] + lineWidth * 2;
			int height = bounds[3] - bounds[1] + lineWidth * 2;
			// Both buffers are recreated together when either dimension is too small; they are
			// never shrunk, so later calls draw into only the width x height corner of a larger
			// buffer.
			if (imgOutline1_ != null && (imgOutline1_.GetWidth() < width || imgOutline1_.GetHeight() < height)) {
				graOutline1_.Dispose(false);
				graOutline1_ = null;
				imgOutline1_.Dispose();
				imgOutline1_ = null;
				graOutline2_.Dispose(false);
				graOutline2_ = null;
				imgOutline2_.Dispose();
				imgOutline2_ = null;
			}
			if (imgOutline1_ == null) {
				imgOutline1_ = Image.CreateImage(width, height, Image.Format.RGB24, Image.Filter.Default);
				graOutline1_ = imgOutline1_.GetGraphics();
				imgOutline2_ = Image.CreateImage(width, height, Image.Format.RGB24, Image.Filter.Default);
				graOutline2_ = imgOutline2_.GetGraphics();
			}
			// Buffer 1 is cleared to white, then every sprite is drawn eight times, shifted by 0,
			// lineWidth or 2 * lineWidth on each axis, skipping the centre shift where k and l are
			// both 1.
			graOutline1_.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			graOutline1_.FillRect(0f, 0f, imgOutline1_.GetWidth(), imgOutline1_.GetHeight());
			graOutline1_.SetRenderMode(0, 0, 0);
			for (int j = 0; j < seb.Length; j++) {
				for (int k = 0; k < 3; k++) {
					for (int l = 0; l < 3; l++) {
						if (k != 1 || l != 1) {
							seb[j].DrawFrame(graOutline1_, l * lineWidth - bounds[0] + offset[j][0], k * lineWidth - bounds[1] + offset[j][1], images[j], frame[j], -1);
						}
					}
				}
			}
			graOutline1_.SetRenderMode(0, 255, 0);
			// Buffer 2 is filled with color, buffer 1 is composited onto it with render mode 2,
			// and the sprites are drawn once more at the centre shift of lineWidth.
			graOutline2_.SetColor(color);
			graOutline2_.FillRect(0f, 0f, imgOutline2_.GetWidth(), imgOutline2_.GetHeight());
			graOutline2_.SetRenderMode(2, 255, 255);
			graOutline2_.DrawImage(imgOutline1_, 0f, 0f, 0, 0, width, height);
			graOutline2_.SetRenderMode(0, 0, 0);
			for (int m = 0; m < seb.Length; m++) {
				seb[m].DrawFrame(graOutline2_, lineWidth - bounds[0] + offset[m][0], lineWidth - bounds[1] + offset[m][1], images[m], frame[m], -1);
			}
			graOutline2_.SetRenderMode(0, 255, 0);
			// Black becomes the transparent colour before the blit; subtracting lineWidth puts the
			// centre copy back at x, y plus the box origin.
			imgOutline2_.SetTransparentColor(Graphics.GetColorOfRGB(0, 0, 0));
			imgOutline2_.SetTransparentEnabled(true);
			g.DrawImage(imgOutline2_, (float)(x + bounds[0] - lineWidth), (float)(y + bounds[1] - lineWidth), 0, 0, width, height);
		}

		public void DrawOutline(Graphics g, int x, int y, Seb seb, Image[] images, int frame, int lineWidth, int color) {
			// Single-sprite form of the group outline above, using the sprite's own bounding
			// rectangle without offsets; it shares and may grow the same cached buffers.
			int[] boundingRect = seb.GetBoundingRect();
			int width = boundingRect[2] - boundingRect[0] + lineWidth * 2;
			int height = boundingRect[3] - boundingRect[1] + lineWidth * 2;
			if (imgOutline1_ != null && (imgOutline1_.GetWidth() < width || imgOutline1_.GetHeight() < height)) {
				graOutline1_.Dispose(false);
				graOutline1_ = null;
				imgOutline1_.Dispose();
				imgOutline1_ = null;
				graOutline2_.Dispose(false);
				graOutline2_ = null;
				imgOutline2_.Dispose();
				imgOutline2_ = null;
			}
			if (imgOutline1_ == null) {
				imgOutline1_ = Image.CreateImage(width, height, Image.Format.RGB24, Image.Filter.Default);
				graOutline1_ = imgOutline1_.GetGraphics();
				imgOutline2_ = Image.CreateImage(width, height, Image.Format.RGB24, Image.Filter.Default);
				graOutline2_ = imgOutline2_.GetGraphics();
			}
			graOutline1_.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			graOutline1_.FillRect(0f, 0f, imgOutline1_.GetWidth(), imgOutline1_.GetHeight());
			graOutline1_.SetRenderMode(0, 0, 0);
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) {
					if (i != 1 || j != 1) {
						seb.DrawFrame(graOutline1_, j * lineWidth - boundingRect[0], i * lineWidth - boundingRect[1], images, frame, -1);
					}
				}
			}
			graOutline1_.SetRenderMode(0, 255, 0);
			graOutline2_.SetColor(color);
			graOutline2_.FillRect(0f, 0f, imgOutline2_.GetWidth(), imgOutline2_.GetHeight());
			graOutline2_.SetRenderMode(2, 255, 255);
			graOutline2_.DrawImage(imgOutline1_, 0f, 0f, 0, 0, width, height);
			graOutline2_.SetRenderMode(0, 0, 0);
			seb.DrawFrame(graOutline2_, lineWidth - boundingRect[0], lineWidth - boundingRect[1], images, frame, -1);
			graOutline2_.SetRenderMode(0, 255, 0);
			imgOutline2_.SetTransparentColor(Graphics.GetColorOfRGB(0, 0, 0));
			imgOutline2_.SetTransparentEnabled(true);
			g.DrawImage(imgOutline2_, (float)(x + boundingRect[0] - lineWidth), (float)(y + boundingRect[1] - lineWidth), 0, 0, width, height);
		}

		public void DrawOutline(Graphics g, int x, int y, Image img, int u, int v, int w, int h, int lineWidth, int color) {
			// Outlines the region u, v, w, h of img rather than a sprite; it allocates two images
			// of (w + 2 * lineWidth) x (h + 2 * lineWidth) on every call and disposes them at the
			// end, leaving the cached buffers alone.
			Image maskImage = Image.CreateImage(w + lineWidth * 2, h + lineWidth * 2, Image.Format.RGB24, Image.Filter.Default);
			Graphics maskGraphics = maskImage.GetGraphics();
			Image outlineImage = Image.CreateImage(maskImage.GetWidth(), maskImage.GetHeight(), Image.Format.RGB24, Image.Filter.Default);
			Graphics outlineGraphics = outlineImage.GetGraphics();
			maskGraphics.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			maskGraphics.FillRect(0f, 0f, maskImage.GetWidth(), maskImage.GetHeight());
			maskGraphics.SetRenderMode(0, 0, 0);
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) {
					if (i != 1 || j != 1) {
						maskGraphics.DrawImage(img, (float)(j * lineWidth), (float)(i * lineWidth), u, v, w, h);
					}
				}
			}
			maskGraphics.SetRenderMode(0, 255, 0);
			outlineGraphics.SetColor(color);
			outlineGraphics.FillRect(0f, 0f, outlineImage.GetWidth(), outlineImage.GetHeight());
			outlineGraphics.SetRenderMode(2, 255, 255);
			outlineGraphics.DrawImage(maskImage, 0f, 0f);
			outlineGraphics.SetRenderMode(0, 0, 0);
			outlineGraphics.DrawImage(img, (float)lineWidth, (float)lineWidth, u, v, w, h);
			outlineGraphics.SetRenderMode(0, 255, 0);
			outlineImage.SetTransparentColor(Graphics.GetColorOfRGB(0, 0, 0));
			outlineImage.SetTransparentEnabled(true);
			g.DrawImage(outlineImage, (float)(x - lineWidth), (float)(y - lineWidth));
			maskGraphics.Dispose(false);
			maskImage.Dispose();
			outlineGraphics.Dispose(false);
			outlineImage.Dispose();
		}

		/// <summary>
		/// Turns a list into an array indexed by id_, sized to the largest id plus one; ids with no
		/// entry stay null. The id argument picks the element type and must be 0 to 6, or table
		/// stays null and the fill throws.
		/// </summary>
		public BaseData[] AdjustDataList(BaseData[] list, int id) {
			// The largest id_ sets the size; ids [3, 1] give a 4-slot table with slots 0 and 2
			// null, and an empty list gives a single null slot.
			int size = 0;
			for (int i = 0; i < list.Length; i++) {
				if (size < list[i].id_) {
					size = list[i].id_;
				}
			}
			size++;
			BaseData[] table = null;
			if (id == 0) {
				table = new CategoryData[size];
			}
			if (id == 1) {
				table = new Character[size];
			}
			if (id == 2) {
				table = new ChipModel[size];
			}
			if (id == 3) {
				table = new EventData[size];
			}
			if (id == 4) {
				table = new ItemData[size];
			}
			if (id == 5) {
				table = new CountryData[size];
			}
			if (id == 6) {
				table = new AreaData[size];
			}
			for (int j = 0; j < list.Length; j++) {
				// A later element with a duplicate id_ overwrites the earlier one; an element
				// whose type differs from the array chosen by id throws
				// ArrayTypeMismatchException, since C# arrays are covariant.
				table[list[j].id_] = list[j];
			}
			return table;
		}

		/// <summary>
		/// Half-open window from start up to but excluding end; when start &gt; end it wraps, so
		/// with start 20 and end 4 the times 22 and 2 are inside and 4 is not. Equal start and end
		/// give an empty window.
		/// </summary>
		public static bool CheckTimeZone(int time, int start, int end) {
			if (start > end) {
				return start <= time || time < end;
			}
			return start <= time && time < end;
		}

		public void ResourceReDownload() {
		}

		public void DrawMeter(Graphics g, int x, int y, int value, int max, int scaleNum, bool reverse, int anchor) {
			DrawMeter(g, x, y, value, max, scaleNum, reverse, anchor, 12);
		}

		/// <summary>
		/// Draws scaleNum one-pixel columns two pixels apart, each standing for max / scaleNum of
		/// value. With max 100, scaleNum 5, value 50 and height 12, perScale is 20 and barHeight 4,
		/// so the columns fill 4, 4, 2, 0, 0 as remaining goes 50, 30, 10, -10, -30.
		/// </summary>
		public void DrawMeter(Graphics g, int x, int y, int value, int max, int scaleNum, bool reverse, int anchor, int height) {
			// Zero or negative max draws nothing; max must be at least scaleNum, or perScale is 0
			// and the division below throws.
			if (max <= 0) {
				return;
			}
			y -= 2;
			// Anchor flag 4 right-aligns and flag 2 centres the total width scaleNum * 2 + 3 on x.
			if ((anchor & 4) != 0) {
				x -= scaleNum * 2 + 3;
			}
			else if ((anchor & 2) != 0) {
				x -= (scaleNum * 2 + 3) / 2;
			}
			g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			g.FillRect(x, y + 2, scaleNum * 2 + 3, height - 4);
			if (height > 8) {
				g.SetColor(Graphics.GetColorOfRGB(64, 64, 64));
				g.FillRect(x + 1, y + 3, scaleNum * 2 + 1, height - 6);
			}
			else {
				// Heights of 8 or less skip the inner panel and instead shift up one and grow by
				// 2, so a height of 8 still gets a barHeight of 2.
				y--;
				height += 2;
			}
			int first = 0;
			int end = scaleNum;
			int step = 1;
			// reverse walks the columns from last to first, so value fills from the right.
			if (reverse) {
				first = scaleNum - 1;
				end = -1;
				step = -1;
			}
			int perScale = max / scaleNum;
			int remaining = value;
			for (int i = first; i != end; i += step) {
				int barHeight = height - 8;
				g.SetColor(Graphics.GetColorOfRGB(32, 32, 32));
				g.FillRect(x + 2 + i * 2, y + 4, 1f, barHeight);
				int fill = ClampMax(remaining * barHeight / perScale, barHeight);
				if (fill > 0) {
					g.SetColor(Graphics.GetColorOfRGB(64, 255, 128));
					g.FillRect(x + 2 + i * 2, y + 4 + barHeight - fill, 1f, fill);
				}
				remaining -= perScale;
			}
		}

		public int GetAllStock(int itemId) {
			return 0;
		}

		public int[] GetAllStock() {
			// The array is created once at itemData_.Length and the same zero-initialised instance
			// is returned every time; nothing here fills it.
			if (getAllStock_tmp == null) {
				getAllStock_tmp = new int[itemData_.Length];
			}
			return getAllStock_tmp;
		}

		public int GetStockTotal(int[] stock) {
			if (stock == null) {
				return 0;
			}
			int total = 0;
			for (int i = 0; i < stock.Length; i++) {
				total += stock[i];
			}
			return total;
		}

		/// <summary>
		/// Linear search returning the first matching index, or -1 for no match or a null array.
		/// </summary>
		public static int SearchInteger(int[] array, int key) {
			if (array == null) {
				return -1;
			}
			for (int i = 0; i < array.Length; i++) {
				if (array[i] == key) {
					return i;
				}
			}
			return -1;
		}

		public Human SearchHuman(int chara, Map map) {
			return SearchHuman(chara, map.allHumans_);
		}

		public Human SearchHuman(int chara, Vector humans) {
			int index = SearchHumanIndex(chara, humans);
			if (index == -1) {
				return null;
			}
			return (Human)humans.ElementAt(index);
		}

		public int SearchHumanIndex(int chara, Map map) {
			return SearchHumanIndex(chara, map.allHumans_);
		}

		/// <summary>
		/// Matches on characterIndex_ and returns the first match in Vector order, or -1.
		/// </summary>
		public int SearchHumanIndex(int chara, Vector humans) {
			for (int i = 0; i < humans.Size(); i++) {
				Human human = (Human)humans.ElementAt(i);
				if (human.characterIndex_ == chara) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the hit box x, y, width, height in the shared drawCommand_tmp, which the next
		/// call overwrites. The box uses margin alone, while the background fill adds 4 more pixels
		/// each side and 2 above and below.
		/// </summary>
		public int[] DrawCommand(Graphics g, string str, float x, float y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame) {
			Font font = g.GetFont(null);
			float width = font.StringWidthF(str);
			float height = font.GetHeight();
			float[] anchorPositionF = Graphics.GetAnchorPositionF(x, y, width, height, anchor);
			// The caller's colour is saved and restored around the background fill so the text
			// keeps it.
			int color = g.GetColor();
			if (active) {
				g.SetColor(COLOR_COMMAND_BG);
				g.FillRect(anchorPositionF[0] - margin - 4, anchorPositionF[1] - 1 - 1, width + margin * 2 + 8, height + 2 + 2);
			}
			g.SetColor(color);
			g.DrawString(str, anchorPositionF[0], anchorPositionF[1]);
			if (cursor && IsTopForm(form)) {
				// frame modulo the sprite's frame count loops the cursor animation.
				resCom_.DrawSeb(g, anchorPositionF[0] + width + margin + 7, anchorPositionF[1] + 6, 0, frame % resCom_.seb[0].GetMaxFrame());
			}
			drawCommand_tmp[0] = (int)(anchorPositionF[0] - margin);
			drawCommand_tmp[1] = (int)(anchorPositionF[1] - 1);
			drawCommand_tmp[2] = (int)width + margin * 2;
			drawCommand_tmp[3] = (int)height + 2;
			return drawCommand_tmp;
		}

		/// <summary>
		/// Fixed-width form: anchor places the text inside the box (2 centres, 4 right-aligns, 32
		/// centres vertically, 64 bottom-aligns), while the background, cursor and returned box
		/// stay at x, y with width w.
		/// </summary>
		public int[] DrawCommand(Graphics g, string str, float x, float y, float w, int anchor, bool active, bool cursor, FormBase form, int frame) {
			Font font = g.GetFont(null);
			int height = font.GetHeight();
			float textX = x;
			float textY = y;
			if ((anchor & 2) != 0) {
				textX += w / 2;
			}
			else if ((anchor & 4) != 0) {
				textX += w;
			}
			if ((anchor & 32) != 0) {
				textY += height / 2;
			}
			else if ((anchor & 64) != 0) {
				textY += height;
			}
			int color = g.GetColor();
			if (active) {
				g.SetColor(COLOR_COMMAND_BG);
				g.FillRect(x, y - 1 - 1, w, height + 2 + 2);
			}
			g.SetColor(color);
			g.DrawString(str, textX, textY, anchor);
			if (cursor && IsTopForm(form)) {
				resCom_.DrawSeb(g, x + w + 7, y + 6, 0, frame % resCom_.seb[0].GetMaxFrame());
			}
			drawCommand_tmp[0] = (int)x;
			drawCommand_tmp[1] = (int)(y - 1);
			drawCommand_tmp[2] = (int)w;
			drawCommand_tmp[3] = height + 2;
			return drawCommand_tmp;
		}

		/// <summary>
		/// Counts countries in state 2: 0 to 3 gives 2, 4 to 10 gives 3, and 11 or more gives 4.
		/// </summary>
		public int GetMainBGM() {
			int openedCount = 0;
			for (int i = 0; i < countryData_.Length; i++) {
				if (countryData_[i].state_ == 2) {
					openedCount++;
				}
			}
			int result = 2;
			if (openedCount >= 4) {
				result = 3;
			}
			if (openedCount >= 11) {
				result = 4;
			}
			return result;
		}

		public void AddReport(int type, int index, int add) {
			// Adds to the same type and index counter in every report set of recordReports_.
			for (int i = 0; i < recordReports_.Length; i++) {
				recordReports_[i][type][index] += add;
			}
		}

		public static void Gc() {
		}

		/// <summary>
		/// In-place ascending bubble sort; empty and one-element arrays are left as they are.
		/// </summary>
		public static void Sort(int[] list) {
			for (int i = 0; i < list.Length - 1; i++) {
				for (int j = list.Length - 1; j > i; j--) {
					if (list[j - 1] > list[j]) {
						int temp = list[j];
						list[j] = list[j - 1];
						list[j - 1] = temp;
					}
				}
			}
		}
		
		public int GetTime() {
			return GetTime(save_.ints[2], save_.ints[3]);
		}

		public int GetTime(int week, int time) {
			int total = 0;
			// week % 4 makes the value repeat every four weeks: week 5 with time 8000 gives 1 *
			// 21600 + 8000 / 4 = 23600.
			total += week % 4 * 21600;
			return total + time / 4;
		}

		public bool CheckNightTime() {
			return CheckNightTime(GetTime());
		}

		public bool CheckNightTime(int time) {
			// Night is any hour below 5 or from 21 on; 23600 gives hour 6, which is not night.
			int hour = time / 3600;
			return hour < 5 || 21 <= hour;
		}

		/// <summary>
		/// Winding-number test over the closed polygon: each edge from one vertex to the next,
		/// including last back to first, that crosses the point's y and lies at or beyond its x
		/// adds plus or minus one, and a non-zero total means inside.
		/// </summary>
		internal bool CheckPointInPolygon(int x, int y, int[][] aPoint) {
			int winding = 0;
			int[] prev = aPoint[0];
			bool prevRight = x <= prev[0];
			bool prevBelow = y <= prev[1];
			for (int i = 1; i < aPoint.Length + 1; i++) {
				int[] cur = aPoint[i % aPoint.Length];
				bool curRight = x <= cur[0];
				bool curBelow = y <= cur[1];
				if (prevBelow != curBelow) {
					if (prevRight == curRight) {
						if (prevRight) {
							winding += ((!prevBelow) ? 1 : (-1));
						}
					}
					else if (x <= prev[0] + (cur[0] - prev[0]) * (y - prev[1]) / (cur[1] - prev[1])) {
						winding += ((!prevBelow) ? 1 : (-1));
					}
				}
				prev = cur;
				prevRight = curRight;
				prevBelow = curBelow;
			}
			return 0 != winding;
		}

		public void DrawFukidashiWindow(Graphics g, int x, int y, int width) {
			int boxWidth = width;
			// Width is made even and padded by 4: 37 becomes 37 + 1 + 4 = 42. Frames 0 and 1 of
			// seb 8 go at the two edges and frame 3 at x.
			boxWidth += boxWidth % 2 + 4;
			resGame_.DrawSeb(g, x - boxWidth / 2, y, 8, 0);
			resGame_.DrawSeb(g, x + boxWidth / 2, y, 8, 1);
			int[] sprite = resGame_.seb[8].GetSprite(2, 0);
			// Tiles step by sprite[4], the middle piece's width; the last tile is clipped so the
			// strip ends exactly at boxWidth.
			for (int i = 0; i < boxWidth; i += sprite[4]) {
				int tileWidth = sprite[4];
				if (i + tileWidth > boxWidth) {
					tileWidth = boxWidth - i;
				}
				g.DrawImage(resGame_.img[sprite[1]], x - boxWidth / 2 + i + sprite[6], y + sprite[7], sprite[2], sprite[3], tileWidth, sprite[5]);
			}
			resGame_.DrawSeb(g, x, y, 8, 3);
		}

		public int GetFukidashiY(int y, int fukidashiId, int time) {
			if (fukidashiId >= FUKIDASHITEXT.Length) {
				return y;
			}
			// FUKIDASHIPARAM[id][0] picks the motion: 1 bobs one pixel every 4 ticks for the first
			// 16 ticks, 4 bobs that way forever, 2 and 3 move up or down by Graph.Easing, and
			// others stay at y. Mode 4 at time 6 gives 6 / 4 % 2 = 1, one pixel up.
			int mode = FUKIDASHIPARAM[fukidashiId][0];
			int result = y;
			if (mode == 1) {
				if (time < 16) {
					result = y - time / 4 % 2;
				}
			}
			else if (mode == 2) {
				result = y - Graph.Easing(0, 3, 3, time, 0);
			}
			else if (mode == 3) {
				result = y + Graph.Easing(0, 3, 3, time, 0);
			}
			else if (mode == 4) {
				result = y - time / 4 % 2;
			}
			return result;
		}

		public void DrawFukidashi(Graphics g, int x, int y, int fukidashiId, int time) {
			if (fukidashiId >= FUKIDASHITEXT.Length) {
				return;
			}
			// Builds a Balloon from the translated, trimmed text, switches its text colour when
			// FUKIDASHIPARAM[id][1] is 1, and attaches an icon for ids 10 to 13 from seb 130 and
			// for 32 to 34 from seb 108.
			string text = Language.LT(FUKIDASHITEXT[fukidashiId], string.Empty).Trim();
			Balloon balloon = new Balloon(text, -15972869);
			if (FUKIDASHIPARAM[fukidashiId][1] == 1) {
				balloon.TextColor = -51144;
			}
			if (fukidashiId == 12 || fukidashiId == 10) {
				balloon.SetSpace(null, 0, resCom_.seb[130], 0, 0, 0, null);
			}
			if (fukidashiId == 13 || fukidashiId == 11) {
				balloon.SetSpace(null, 0, resCom_.seb[130], 1, 0, 0, null);
			}
			if (32 <= fukidashiId && fukidashiId <= 34) {
				balloon.SetSpace(null, 0, resCom_.seb[108], fukidashiId - 32, 0, 0, null);
			}
			balloon.Draw(g, x, y);
			Font font = g.GetFont(null);
			// The size read here is restored after the temporary size 9, so the caller's font
			// comes back as it was.
			int size = font.GetSize();
			font.SetSize(9, true);
			g.SetFont(font);
			if (fukidashiId == 12) {
				// A quarter of text plus icon width, scaled by 1.25 from 16 up, by 1.15 at 13 to
				// 15, by 0.75 below 12, and left as is at exactly 12; a total of 60 gives 15, then
				// 17 after truncating 17.25.
				int iconOffset = (font.StringWidth2(text) + resCom_.seb[130].GetBoundingRect(0)[2]) / 4;
				if (iconOffset >= 16) {
					iconOffset = (int)(iconOffset + iconOffset * 0.25);
				}
				else if (iconOffset > 12) {
					iconOffset = (int)(iconOffset + iconOffset * 0.15);
				}
				else if (iconOffset < 12) {
					iconOffset = (int)(iconOffset - iconOffset * 0.25);
				}
				// At time 10 neither sprite is drawn; before it frame 6 of seb 76 moves by
				// Graph.Easing, and from 11 seb 85 plays with its frame capped at its last one.
				if (time < 10) {
					resCom_.DrawSeb(g, x + iconOffset, y - 17 - Graph.Easing(0, 20, 8, time, 100), 76, 6);
				}
				else if (time >= 11) {
					resCom_.DrawSeb(g, x + 3 + 6, y - 17 - 20 + 6, 85, ClampMax(time - 11, resCom_.seb[85].GetMaxFrame() - 1));
				}
			}
			font.SetSize(size, true);
			g.SetFont(font);
		}

		public void OldDrawFukidashi(Graphics g, int x, int y, int fukidashiId, int time) {
			if (fukidashiId >= FUKIDASHITEXT.Length) {
				return;
			}
			int mode = FUKIDASHIPARAM[fukidashiId][0];
			// The sprite, frame fukidashiId of seb 4, is drawn at the moving y, while the id 12
			// icon below stays anchored to the unmoved y.
			int drawY = GetFukidashiY(y, fukidashiId, time);
			string text = null;
			if (text == null) {
				resGame_.DrawSeb(g, x, drawY, 4, fukidashiId);
			}
			else {
				Font font = g.GetFont(null);
				int textWidth = font.StringWidth(text);
				DrawFukidashiWindow(g, x, drawY, textWidth);
				g.SetColor(Graphics.GetColorOfRGB(208, 214, 192));
				g.DrawString(FUKIDASHITEXT[fukidashiId], x, drawY - 15 + 1, 2);
				if (FUKIDASHIPARAM[fukidashiId][1] == 1) {
					g.SetColor(Graphics.GetColorOfRGB(225, 55, 75));
				}
				else {
					g.SetColor(Graphics.GetColorOfRGB(34, 78, 87));
				}
				g.DrawString(FUKIDASHITEXT[fukidashiId], x, drawY - 15, 2);
				if (fukidashiId == 12 || fukidashiId == 10) {
					resGame_.DrawSeb(g, x + textWidth / 2 - 9, drawY - 15 - 1, 9, 0);
				}
				if (fukidashiId == 13 || fukidashiId == 11) {
					resGame_.DrawSeb(g, x + textWidth / 2 - 9, drawY - 15 - 1, 9, 1);
				}
				if (32 <= fukidashiId && fukidashiId <= 34) {
					resCom_.DrawSeb(g, x + textWidth / 2 - 9, drawY - 15, 108, fukidashiId - 32);
				}
			}
			if (fukidashiId == 12) {
				if (time < 10) {
					resCom_.DrawSeb(g, x + 7, y - 17 - Graph.Easing(0, 20, 8, time, 100), 76, 6);
				}
				else if (time >= 11) {
					resCom_.DrawSeb(g, x + 7 + 6, y - 17 - 20 + 6, 85, ClampMax(time - 11, resCom_.seb[85].GetMaxFrame() - 1));
				}
			}
		}

		public bool CheckFukidashiPriority(int src, int dest) {
			// Ties count as true, so src passes whenever it ranks at least as high as dest.
			return GetFukidashiPriority(src) >= GetFukidashiPriority(dest);
		}

		public int GetFukidashiPriority(int fukidashi) {
			// -1 ranks lowest, ids 10 and 11 rank 1, id 1 ranks 2, ids 12 and 13 rank 3, ids 32 to
			// 34 rank 4, and every other id ranks 0.
			if (fukidashi == -1) {
				return -1;
			}
			if (fukidashi == 10 | fukidashi == 11) {
				return 1;
			}
			if (fukidashi == 1) {
				return 2;
			}
			if (fukidashi == 12 || fukidashi == 13) {
				return 3;
			}
			if (32 <= fukidashi && fukidashi <= 34) {
				return 4;
			}
			return 0;
		}
		
		public int[] GetEvenlyDivisionArea(int left, int right, int padding, int index, int max) {
			// Splits left to right into max parts with padding gaps and returns the start and end
			// of part index in a shared array. With 0, 100, padding 4 and max 3, each part is (100
			// - 8) / 3 = 30 and index 1 gives 34 to 64; rounding leaves 2 pixels at the right.
			int partWidth = (right - left - padding * (max - 1)) / max;
			getEvenlyDivisionArea_tmp_[0] = left + index * (partWidth + padding);
			getEvenlyDivisionArea_tmp_[1] = left + index * (partWidth + padding) + partWidth;
			return getEvenlyDivisionArea_tmp_;
		}
	}
}
