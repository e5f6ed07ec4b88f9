/*
 * Represents one cell of a deck map. A cell holds its own chip model and frame, an optional
 * building covering it, and a stack of layers beneath it whose top layer becomes the visible
 * ground. BuildEnd and DestructEnd lead to UpdateChange, which refreshes route costs, draw-order
 * neighbours, ground merging and exchange points for the cell and the cells around it, and marks
 * nearby buildings for influence recalculation. While the map is loading, that refresh is skipped.
 * The static apdat_ is shared by every chip and is fetched by the first chip built.
 */
namespace game
{
	using util = bririlin.unity.util;

	/** デッキの1マス */
	public class MapChip
	{
		// チェック用フラグ(ChipModelのフラグ)
		public const int FLAG_BUILDING = data.ChipModel.FLAG_BUILDING; // 施設
		public const int FLAG_WALL = data.ChipModel.FLAG_WALL; // 壁
		public const int FLAG_ENABLED_DESTRUCT = data.ChipModel.FLAG_DESTRUCT; // 撤去可能
		public const int FLAG_DANGER = data.ChipModel.FLAG_ROAD_CHECK; // 道につながっているか調べる
		// 表示フラグ(viewFlag_)
		public const int FLAG_ENABLED_ENTER = 1; // 床が表示されていて人が入れる

		public Map map_;
		public sbyte deck_; // デッキ番号
		public int xi_; // タイル座標
		public int yi_;
		public int drawX_; // 描画位置(デッキの高さを引いたもの)
		public int drawY_;
		public int depth_; // 描画の奥行き
		public int viewFlag_; // 描画フラグ
		public bool inserted_; // 描画リスト登録済み
		public short groundModel_; // 下に見える地面のモデル(-1:なし)
		public short groundFrame_;
		public int exchange_; // 交感ポイント
		public Building building_; // 上に建っている施設
		public MapChip[][] neighborChips_; // [0:先に描くチップ, 1:後に描くチップ]
		public int[][] neighborRouteCost_; // [0:通常, 1:強制][方向] 隣への移動コスト(-2:隣なし, -1:通れない)
		private data.ChipModel model_; // 自身のモデル
		private int frame_;
		private java.util.Vector underStack_; // 下に重なっている層 short[]{モデル, フレーム}、先頭が一番上

		/// <summary>
		/// Set once in Init, then shared by every MapChip for chip-model and geometry lookups.
		/// </summary>
		private static main.AppData apdat_;

		public MapChip(Map map)
		{
			this.Init(map, 0, 0, 0);
		}

		public MapChip(Map map, int deck, int xi, int yi)
		{
			this.Init(map, deck, xi, yi);
		}

		private void Init(Map map, int deck, int xi, int yi)
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			map_ = map;
			deck_ = (sbyte)deck;
			groundModel_ = -1;
			groundFrame_ = -1;
			underStack_ = new java.util.Vector();
			// Both draw-order lists start empty and non-null, so they can be read before
			// UpdateNeighborChips has run.
			neighborChips_ = new MapChip[][] { new MapChip[0], new MapChip[0] };
			// A 2×4 array: two rows (normal and forced), each indexed by direction in
			// UpdateNeighborRouteCost.
			neighborRouteCost_ = java.util.JTool.MakeArray<int[][]>(new int[]{2, 4});
			// With a null map, Reset is skipped and the draw position stays at (0, 0).
			if (map != null)
			{
				Reset(xi, yi);
			}
		}

		/** タイル座標を付け直す */
		public void Reset(int xi, int yi)
		{
			xi_ = xi;
			yi_ = yi;
			// Reset needs map_ to be set, because the draw position comes from the map for this
			// deck and tile.
			int[] pos = map_.GetMapChipPosition(deck_, xi, yi);
			drawX_ = pos[0];
			drawY_ = pos[1];
		}

		/** モデルの差し替え */
		public void SetModelId(int model, int frame)
		{
			// Only the chip's own model changes; a building on the chip keeps masking it in
			// GetModel(). An id outside chipModels_ throws.
			model_ = apdat_.chipModels_[model];
			frame_ = frame;
		}

		/** 施設があれば施設のモデル */
		public data.ChipModel GetModel()
		{
			return GetModel(true);
		}

		/** building:falseなら施設を無視して自身のモデル */
		public data.ChipModel GetModel(bool building)
		{
			// Because the building's model wins here, Check, IsEmptyChip, GetModelId and
			// GetModelType all describe the building whenever there is one.
			if (building && building_ != null)
			{
				return building_.model_;
			}
			return model_;
		}

		public int GetModelId()
		{
			return GetModel().id_;
		}

		public int GetModelType()
		{
			return GetModel().type_;
		}

		public int GetFrame()
		{
			if (building_ != null)
			{
				return building_.frame_;
			}
			return frame_;
		}

		public void SetFrame(int frame)
		{
			// With a building present, the frame goes to the building and the chip's own frame_
			// stays unchanged.
			if (building_ != null)
			{
				building_.SetFrame(frame);
			}
			else
			{
				frame_ = frame;
			}
		}

		/** フラグチェック */
		public bool Check(int flag)
		{
			return GetModel().Check(flag);
		}

		/** 表示フラグチェック */
		public bool CheckView(int bit)
		{
			return (viewFlag_ & bit) != 0;
		}

		public bool IsEmptyChip()
		{
			return GetModel().IsEmptyChip();
		}

		/** 下の地面が見えるフレームか */
		public bool CheckSpace()
		{
			return GetModel().CheckSpace(GetFrame());
		}

		/** 背景として描くフレームか */
		public bool CheckBackground()
		{
			return GetModel().CheckBackground(GetFrame());
		}

		/** 屋内(目抜き通りの中)か */
		public bool CheckIndoor()
		{
			return map_.deck_[deck_].CheckShipIndoor(xi_, yi_);
		}

		/** 屋外(船の中で目抜き通りの外、港は全て)か */
		public bool CheckOutdoor()
		{
			return !CheckIndoor() && (map_.type_ != Map.TYPE_SHIP || map_.deck_[deck_].CheckShipInside(xi_, yi_));
		}

		/*****************************************************************************/
		// 下の層

		/** 一番下に積む */
		public void AddUnderStack(int model, int frame)
		{
			// Appending at the bottom changes the ground only when the stack was empty, since
			// UpdateGround reads index 0.
			underStack_.AddElement(new short[]{(short)model, (short)frame});
			UpdateGround();
		}

		/** 今のモデルを指定位置に積む */
		public void InsertUnderStack(int index)
		{
			InsertUnderStack(GetModelId(), GetFrame(), index);
		}

		/** 指定位置に積む(0が一番上) */
		public void InsertUnderStack(int model, int frame, int index)
		{
			underStack_.InsertElementAt(new short[]{(short)model, (short)frame}, index);
			UpdateGround();
		}

		public void ClearUnderStack()
		{
			underStack_.RemoveAllElements();
			UpdateGround();
		}

		/** 層の取得(書き換えたらUpdateGroundを呼ぶ) */
		public short[] GetUnderStack(int index)
		{
			return (short[])underStack_.ElementAt(index);
		}

		public int GetUnderStackSize()
		{
			return underStack_.Size();
		}

		/** 一番上の層が同じモデルか */
		public bool CheckEqualUnderStack(int model)
		{
			return underStack_.Size() > 0 && GetUnderStack(0)[0] == model;
		}

		/** 一番上の層を地面にする */
		public void UpdateGround()
		{
			// The ground goes back to "none" first, so an empty stack leaves both values at -1.
			groundModel_ = -1;
			groundFrame_ = -1;
			if (underStack_.Size() > 0)
			{
				groundModel_ = GetUnderStack(0)[0];
				groundFrame_ = GetUnderStack(0)[1];
			}
		}

		/** 地面を隣とつなげる */
		private void MergeGround()
		{
			// Starting from UpdateGround means every merge begins from the stored top layer, not
			// from a joint model set by an earlier merge.
			UpdateGround();
			if (groundModel_ == -1 || !apdat_.chipModels_[groundModel_].Check(data.ChipModel.FLAG_MERGE))
			{
				return;
			}
			// With no matching frame, the original ground model is kept at frame 0; otherwise the
			// ground switches to the model's jointMapChip_ at the returned frame.
			int frame = map_.GetMergeFrame(deck_, xi_, yi_, groundModel_);
			if (frame == -1)
			{
				groundFrame_ = 0;
			}
			else
			{
				groundModel_ = (short)apdat_.chipModels_[groundModel_].jointMapChip_;
				groundFrame_ = (short)frame;
			}
		}

		/** 周りの地面をつなげ直す */
		public void MergeAround()
		{
			// Only the neighbours are re-merged, not this chip; UpdateChange calls MergeGround for
			// the chip itself first.
			for (int i = 0; i < main.AppData.DIRECT1.Length; i++)
			{
				MapChip neighbor = GetNeighbor(i);
				if (neighbor != null)
				{
					neighbor.MergeGround();
				}
			}
		}

		/*****************************************************************************/
		// 施設

		public Building GetBuilding()
		{
			return building_;
		}

		public void SetBuilding(Building building)
		{
			building_ = building;
		}

		/** 施設の基準チップ(右下)、施設がなければ自身 */
		public MapChip GetParent()
		{
			if (building_ != null)
			{
				return building_.mapchip_;
			}
			return this;
		}

		/** 施設の基準チップ以外の部分か */
		public bool CheckChild()
		{
			return building_ != null && building_.mapchip_ != this;
		}

		/** 建設中かどうか */
		public bool IsConstructing()
		{
			return building_ != null && building_.IsConstructing();
		}

		/** 建設フレームの取得 */
		public int GetBuildFrame()
		{
			// Needs a building; on a chip without one, building_ is null and the call throws.
			return building_.GetBuildFrame();
		}

		public int GetDestructCost()
		{
			if (building_ != null)
			{
				return building_.GetDestructCost();
			}
			return GetModel().removal_;
		}

		public string GetModelAndBuildingName()
		{
			if (building_ != null)
			{
				return building_.GetName();
			}
			return GetModel().name_;
		}

		/** 建設完了 */
		public void BuildEnd(bool skip)
		{
			UpdateChange();
		}

		/** 撤去完了 */
		public void DestructEnd()
		{
			DestructEnd(true);
		}

		/** 撤去完了 update:周りも更新する */
		public void DestructEnd(bool update)
		{
			// 一番上の層を戻す。何もなければ空き地
			building_ = null;
			// The top layer becomes the chip's own model again. With an empty stack the chip turns
			// into model 0 frame 0, the id CM names EMPTY.
			if (underStack_.Size() > 0)
			{
				short[] under = GetUnderStack(0);
				underStack_.RemoveElementAt(0);
				SetModelId(under[0], under[1]);
			}
			else
			{
				SetModelId(0, 0);
			}
			UpdateGround();
			// Passing false lets a caller change several chips and run the neighbour refresh
			// itself.
			if (update)
			{
				UpdateChange();
			}
		}

		/** 置き換わった後の周りの更新 */
		private void UpdateChange()
		{
			if (map_.loading_)
			{ // ロード後にSetupでまとめて行う
				return;
			}
			map_.UpdateNeighborRouteCost(deck_, xi_, yi_, 1, 1);
			// The draw-order rebuild depends on the map's update_ flag; route costs, ground and
			// exchange are refreshed either way.
			if (map_.update_)
			{
				ChangeNeighborChips();
			}
			MergeGround();
			MergeAround();
			UpdateExchange();
			// Neighbours get their exchange recomputed too, because a carpet's points include
			// adjacent garden chips, so this chip's change can alter theirs.
			for (int i = 0; i < main.AppData.DIRECT1.Length; i++)
			{
				MapChip neighbor = GetNeighbor(i);
				if (neighbor != null)
				{
					neighbor.UpdateExchange();
				}
			}
			UpdateAroundInfluence();
		}

		/** 周辺の施設の親近度、魅力度、加算を更新対象にする */
		public void UpdateAroundInfluence()
		{
			if (map_.loading_)
			{
				return;
			}
			// Every building on the map is checked on each call, so the cost grows with the number
			// of buildings.
			for (int i = 0; i < map_.buildings_.Size(); i++)
			{
				Building building = (Building)map_.buildings_.ElementAt(i);
				if (building.mapchip_.deck_ != deck_)
				{
					continue;
				}
				int[] rect = Building.GetAroundRect(map_, building.model_, deck_, building.mapchip_.xi_, building.mapchip_.yi_, Building.AROUND_RANGE);
				// The rect is {x, y, w, h} with half-open bounds: {3, 4, 5, 2} covers x 3–7 and y
				// 4–5.
				if (rect[0] <= xi_ && xi_ < rect[0] + rect[2] && rect[1] <= yi_ && yi_ < rect[1] + rect[3])
				{
					// The flag keeps a building from being added to invalidBuildings_ twice while
					// it is still waiting.
					if (!building.invalidAroundInfluence_)
					{
						map_.invalidBuildings_.AddElement(building);
					}
					building.invalidAroundInfluence_ = true;
				}
			}
		}

		/** 交感ポイントの更新(道は隣の庭の分も加える) */
		public void UpdateExchange()
		{
			// Points come from the model's energy, indoor or outdoor. A carpet also adds each
			// garden neighbour's energy, judged by that neighbour's own indoor state; for example,
			// a carpet worth 2 next to two gardens worth 3 totals 8.
			exchange_ = GetModel().GetEnergy(CheckIndoor());
			if (GetModelType() != data.ChipModel.TYPE_CARPET)
			{
				return;
			}
			for (int i = 0; i < main.AppData.DIRECT1.Length; i++)
			{
				MapChip neighbor = GetNeighbor(i);
				if (neighbor != null && neighbor.Check(data.ChipModel.FLAG_GARDEN))
				{
					exchange_ += neighbor.GetModel().GetEnergy(neighbor.CheckIndoor());
				}
			}
		}

		/*****************************************************************************/
		// 位置と奥行き

		/** マスの中心 */
		public int[] GetCenter()
		{
			return apdat_.GetCellCenter(xi_, yi_);
		}

		/** y(デッキの高さを含まない座標)に立つものの奥行き。チップの範囲を40000の幅に割り振る */
		public int GetDepth(int y)
		{
			data.ChipModel model = GetModel();
			// The chip is the bottom-right anchor, so the top is the isometric y of the model's
			// top-left cell, and the height spans w + h steps. For a 1×1 model the height is
			// 2·STEP_Y; a y of one STEP_Y below the top gives depth_ + 20000. The clamp keeps
			// points outside the chip inside its 0–39999 slot.
			int top = apdat_.GetIsometricY(xi_ - (model.sizeWidth_ - 1), yi_ - (model.sizeHeight_ - 1));
			int height = Map.STEP_Y * (model.sizeWidth_ + model.sizeHeight_);
			return depth_ + main.AppData.Clamp((y - top) * 40000 / height, 0, 40000 - 1);
		}

		/** 描画位置のyをGetDepthの座標にする */
		public int ScreenToLocalY(int y)
		{
			// This undoes the deck-height shift applied to drawX_/drawY_, bringing a screen y back
			// to the coordinate GetDepth expects.
			return y + map_.GetDeckHeight(deck_);
		}

		/** 同じデッキのチップ(範囲外やなければnull) */
		private MapChip GetChip(int x, int y)
		{
			if (!map_.CheckDataRange(deck_, x, y))
			{
				return null;
			}
			// Rows come first in mapchips_, so y indexes before x.
			return map_.deck_[deck_].mapchips_[y][x];
		}

		/** 隣のチップ */
		private MapChip GetNeighbor(int dir)
		{
			return GetChip(xi_ + main.AppData.DIRECT1[dir][0], yi_ + main.AppData.DIRECT1[dir][1]);
		}

		/** 描画順の前後関係を作る。施設は基準チップがまとめて持ち、部分チップは持たない */
		public void UpdateNeighborChips()
		{
			java.util.Vector back = new java.util.Vector();
			java.util.Vector front = new java.util.Vector();
			// For a 2×2 building anchored at (5, 5), x0 = y0 = 4. The back list gets (4,3), (5,3),
			// (3,4), (3,5) and the front list gets (4,6), (5,6), (6,4), (6,5). A chip that is part
			// of a building keeps both lists empty.
			if (!CheckChild())
			{
				int w = 1;
				int h = 1;
				if (building_ != null)
				{
					w = building_.model_.sizeWidth_;
					h = building_.model_.sizeHeight_;
				}
				int x0 = xi_ - (w - 1);
				int y0 = yi_ - (h - 1);
				// 左と上の隣は奥、右と下の隣は手前
				for (int x = x0; x <= xi_; x++)
				{
					AddNeighborChip(back, x, y0 - 1);
					AddNeighborChip(front, x, yi_ + 1);
				}
				for (int y = y0; y <= yi_; y++)
				{
					AddNeighborChip(back, x0 - 1, y);
					AddNeighborChip(front, xi_ + 1, y);
				}
			}
			neighborChips_ = new MapChip[][] { new MapChip[back.Size()], new MapChip[front.Size()] };
			for (int i = 0; i < back.Size(); i++)
			{
				neighborChips_[0][i] = (MapChip)back.ElementAt(i);
			}
			for (int i = 0; i < front.Size(); i++)
			{
				neighborChips_[1][i] = (MapChip)front.ElementAt(i);
			}
		}

		private void AddNeighborChip(java.util.Vector list, int x, int y)
		{
			MapChip chip = GetChip(x, y);
			if (chip == null)
			{
				return;
			}
			// Neighbours are reduced to their anchor chip, so a multi-cell building appears once,
			// thanks to the Contains check, and cells of this chip's own building are left out.
			chip = chip.GetParent();
			if (chip != this && !list.Contains(chip))
			{
				list.AddElement(chip);
			}
		}

		/** 施設の範囲とその周り1マスの描画順を作り直す */
		public void ChangeNeighborChips()
		{
			MapChip parent = GetParent();
			int w = 1;
			int h = 1;
			if (building_ != null)
			{
				w = building_.model_.sizeWidth_;
				h = building_.model_.sizeHeight_;
			}
			// This covers the footprint plus a one-cell border: a 1×1 chip at (5, 5) rebuilds x
			// 4–6, y 4–6. Each chip's anchor is rebuilt as well, so a building may be rebuilt more
			// than once.
			for (int y = parent.yi_ - h; y <= parent.yi_ + 1; y++)
			{
				for (int x = parent.xi_ - w; x <= parent.xi_ + 1; x++)
				{
					MapChip chip = GetChip(x, y);
					if (chip == null)
					{
						continue;
					}
					chip.UpdateNeighborChips();
					chip.GetParent().UpdateNeighborChips();
				}
			}
		}

		/** 隣への移動コストを作る。施設からは歩ける隣へ出られるが、施設へは入れない */
		public void UpdateNeighborRouteCost()
		{
			for (int i = 0; i < main.AppData.DIRECT1.Length; i++)
			{
				// Both rows get the same value here. A chip with a building can step out to a
				// walkable neighbour, but no chip can step onto a building, because CheckWalk is
				// false for building chips.
				int cost = -2;
				MapChip neighbor = GetNeighbor(i);
				if (neighbor != null)
				{
					cost = -1;
					if (neighbor.CheckWalk() && (building_ != null || CheckWalk()))
					{
						cost = Map.ONE_STEP_COST;
					}
				}
				neighborRouteCost_[0][i] = cost;
				neighborRouteCost_[1][i] = cost;
			}
		}

		/** 歩ける床か(空き地、施設、壁以外) */
		private bool CheckWalk()
		{
			return building_ == null && !IsEmptyChip() && !Check(FLAG_WALL);
		}

		/*****************************************************************************/

		/** ストリーム化(施設とのつながりはBuilding.Deserializeが戻す) */
		public void Serialize(java.io.OutputStream os)
		{
			// The layout is a short model id, a byte frame, a byte layer count, then a short and a
			// byte for each layer, so a chip with two layers takes 4 + 2×3 = 10 bytes. The own
			// model_ is written, not the building's.
			util.StreamUtil.WriteShort(os, (short)model_.id_);
			util.StreamUtil.WriteByte(os, (sbyte)frame_);
			util.StreamUtil.WriteByte(os, (sbyte)underStack_.Size());
			for (int i = 0; i < underStack_.Size(); i++)
			{
				util.StreamUtil.WriteShort(os, GetUnderStack(i)[0]);
				util.StreamUtil.WriteByte(os, (sbyte)GetUnderStack(i)[1]);
			}
		}

		public void Deserialize(java.io.InputStream stream)
		{
			int model = util.StreamUtil.ReadShort(stream);
			int frame = util.StreamUtil.ReadByte(stream);
			// Reads follow the order Serialize writes. Layers are appended top first, which
			// restores the saved stack order, and the ground is refreshed on each append.
			SetModelId(model, frame);
			int size = util.StreamUtil.ReadByte(stream);
			for (int i = 0; i < size; i++)
			{
				model = util.StreamUtil.ReadShort(stream);
				frame = util.StreamUtil.ReadByte(stream);
				AddUnderStack(model, frame);
			}
		}

		/** 全チップ読み込み後。描画順、移動コスト、地面のつながりはMap.Setupで作り直す */
		public void DeserializeFinal()
		{
		}

		/** 破棄する */
		public void Dispose()
		{
			// Once disposed, any method that touches map_, underStack_ or model_ throws
			// NullReferenceException.
			map_ = null;
			building_ = null;
			model_ = null;
			underStack_ = null;
			neighborChips_ = null;
			neighborRouteCost_ = null;
		}
	}
}
