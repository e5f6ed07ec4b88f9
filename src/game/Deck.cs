/*
 * Keeps one deck of a map as a grid of MapChip rows (outer index is the row, inner index the
 * column), plus several rectangles over that grid: the lot, the used-data range, the indoor area,
 * a per-row inside span and the expandPoint_ row. Load fills the grid from a compact level stream
 * and then calls InitialSetup, which derives the rectangles, the span table and expandPoint_.
 * Serialize and Deserialize write and read the grid, the rectangles and the table in one fixed
 * order, and DeserializeFinal then runs a second pass over the chips Deserialize created. Expand
 * grows the grid by whole rows and moves chips, humans and gangway links below the insertion row.
 */
using UnityEngine;

using main;
using data;

using bririlin.unity.util;
using java.util;
using java.lang;
using java.io;

namespace game {
	// マップデータの各デッキ格納他用
	public class Deck {
	
		/// <summary>
		/// Shared by all decks and fetched from AppData on the first Init.
		/// </summary>
		private static AppData apdat_;
	
		public Map map_;

		public int deckNo_;			// このエリアのデッキ番号
		public MapChip[][] mapchips_;	// 幅、高さ
	
		public int lotLeft_;			// 区画左上
		public int lotTop_;
		public int lotRight_;			// 区画右下
		public int lotBottom_;
	
		public int dataLeft_;			// データ範囲左上
		public int dataTop_;
		public int dataRight_;			// データ範囲右下
		public int dataBottom_;
	
		public int indoorLeft_;		// 目抜き通り左上
		public int indoorTop_;
		public int indoorRight_;		// 目抜き通り右下
		public int indoorBottom_;
	
		public int[][] shipInsideTable_;	// 船内テーブル
	
		public int expandPoint_;		// 拡張点
	
		public Deck(Map map, int deckNo) {
			Init(map, deckNo, 0, 0);
		}
	
		public Deck(Map map, int deckNo ,int width, int height) {
			Init(map, deckNo, width, height);
		}
	
		private void Init(Map map, int deckNo ,int width, int height) {
			if (Deck.apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
			map_ = map;
			deckNo_ = deckNo;
			// The grid is height rows of width columns, and lot starts as the whole grid, e.g.
			// width 10, height 6 gives lot 0,0 to 9,5.
			this.mapchips_ = JTool.MakeArray<MapChip[][]>(new int[]{height,width});
			lotLeft_ = 0;
			lotTop_ = 0;
			lotRight_ = width-1;
			lotBottom_ = height-1;
		}
	
		/// <summary>
		/// The stream holds, for each cell in row-major order, a layer count byte, and then for
		/// each layer a short type followed by a frame byte unless the type is -1, which reads as
		/// type 0 with frame 0. The first layer becomes the chip's model and later layers go onto
		/// its under stack. For example, count 2, type 5, frame 3, type -1 gives model (5,3) with
		/// under stack (0,0).
		/// </summary>
		public void Load(java.io.InputStream stream, int width, int height) {
			mapchips_ = JTool.MakeArray<MapChip[][]>(new int[]{height,width});
			for (int i = 0; i < mapchips_.Length; i++) {
				for (int j = 0; j < mapchips_[i].Length; j++) {
					int size = StreamUtil.ReadByte(stream);
					// A count of 0 leaves the cell null, and every later check treats null as
					// empty.
					if (size == 0) {
						continue;
					}
					mapchips_[i][j] = new MapChip(map_, deckNo_, j, i);
					mapchips_[i][j].SetModelId(0, 0);
					for (int k = 0; k < size; k++) {
						int type = StreamUtil.ReadShort(stream);
						int frame = 0;
						if (type == -1)
							type = 0;
						else
							frame = StreamUtil.ReadByte(stream);
						if (k == 0) {
							mapchips_[i][j].SetModelId(type, frame);
							// 構内マップの場合
							if (apdat_.chipModels_[type].type_ == 5) {
								// ターミナル通路
								int[] linkPos = this.map_.gangWayLink_[apdat_.chipModels_[type].data_[0]];
								linkPos[0] = mapchips_[i][j].deck_;
								linkPos[1] = j;
								linkPos[2] = i;
							}
							// Chip type 137 always fills gangway link entry 0.
							if (type == 137) {
								// 東館ターミナル
								int[] linkPos = this.map_.gangWayLink_[0];
								linkPos[0] = mapchips_[i][j].deck_;
								linkPos[1] = j;
								linkPos[2] = i;
							}
						} else {
							mapchips_[i][j].AddUnderStack(type, frame);
						}
					}
				}
			}
			InitialSetup();
		}
	
		public void InitialSetup() {
			// ロットの初期値は機内なので全体
			lotLeft_ = 0;
			lotTop_ = 0;
			lotRight_ = mapchips_[0].Length-1;
			lotBottom_ = mapchips_.Length-1;
			// 目抜き通りの初期値はなし
			indoorLeft_ = indoorTop_ = 0;
			indoorRight_ = indoorBottom_ = -1;
	
			if (map_.type_ == 0) {
				// For each row, column 0 of the table is the first non-empty column and column 1
				// the last. A row with only column 3 filled gives [3,3]. An all-empty row gives
				// [width, width-1], an empty span, so CheckShipInside returns false there.
				shipInsideTable_ = JTool.MakeArray<int[][]>(new int[]{mapchips_.Length,2});
				for (int i =0; i < shipInsideTable_.Length; i++) {
					int j;
					for (j = 0; j < mapchips_[i].Length; j++) {
						if (mapchips_[i][j] != null && !mapchips_[i][j].IsEmptyChip())
							break;
					}
					int k;
					for (k = mapchips_[i].Length-1; k > j; k--) {
						if (mapchips_[i][k] != null && !mapchips_[i][k].IsEmptyChip())
							break;
					}
					shipInsideTable_[i][0] = j;
					shipInsideTable_[i][1] = k;
				}
				// 区画と目抜き通りの指定を決める
				if (deckNo_ >= map_.GetOpenDeck()) {
					// 機内ではない場合、廊下があることを検索する
					for (indoorTop_ = 0; indoorTop_ < mapchips_.Length-1; indoorTop_++) {
						for (int i = 0; i < mapchips_[indoorTop_].Length; i++) {
							MapChip chip = mapchips_[indoorTop_][i];
							if (chip == null)
								continue;
							int id = chip.GetModelId();
							if (id == 108 || id == 110 || id == 111) {	// 喫茶/ティーラウンジ/清掃員詰め所
								indoorTop_++;
								goto out0;
							}
						}
					}
					out0:
					for (indoorBottom_ = mapchips_.Length-1; indoorBottom_ >= 1; indoorBottom_--) {
						for (int i = 0; i < mapchips_[indoorBottom_].Length; i++) {
							MapChip chip = mapchips_[indoorBottom_][i];
							if (chip == null)
								continue;
							int id = chip.GetModelId();
							if (id == 108 || id == 110 || id == 111) {	// 喫茶/ティーラウンジ/清掃員詰め所
								indoorBottom_--;
								goto out1;
							}
						}
					}
					out1:
					for (indoorLeft_ = 0; indoorLeft_ < mapchips_[0].Length-1; indoorLeft_++) {
						for (int i = 0; i < mapchips_.Length; i++) {
							MapChip chip = mapchips_[i][indoorLeft_];
							if (chip == null)
								continue;
							int id = chip.GetModelId();
							if (id == 108 || id == 110 || id == 111) {	// 喫茶/ティーラウンジ/清掃員詰め所
								indoorLeft_++;
								goto out2;
							}
						}
					}
					out2:
					for (indoorRight_ = mapchips_[0].Length-1; indoorRight_ >= 1; indoorRight_--) {
						for (int i = 0; i < mapchips_.Length; i++) {
							MapChip chip = mapchips_[i][indoorRight_];
							if (chip == null)
								continue;
							int id = chip.GetModelId();
							if (id == 108 || id == 110 || id == 111) {	// 喫茶/ティーラウンジ/清掃員詰め所
								indoorRight_--;
								goto out3;
							}
						}
					}
					out3: ;
				}
			}
			// Runs last because UpdateExpandPoint does not depend on the lot or indoor values and
			// only reads the grid.
			UpdateExpandPoint();
		}
	
		// 使われているチップ矩形を設定する
		public void UpdateDataRect() {
			int i = 0;
			for (i = 0; i < mapchips_.Length-1; i++) {
				for (int j = 0; j < mapchips_[i].Length; j++) {
					if (mapchips_[i][j] != null && !mapchips_[i][j].IsEmptyChip()) {
						goto out_top;
					}
				}
			}
			out_top: ;
			int bottom;
			for (bottom = mapchips_.Length-1; bottom >= i+1; bottom--) {
				for (int j = 0; j < mapchips_[bottom].Length; j++) {
					if (mapchips_[bottom][j] != null && !mapchips_[bottom][j].IsEmptyChip()) {
						goto out_bottom;
					}
				}
			}
			out_bottom: ;
			int left;
			for (left = 0; left < mapchips_[i].Length-1; left++) {
				for (int j = i; j <= bottom; j++) {
					if (mapchips_[j][left] != null && !mapchips_[j][left].IsEmptyChip()) {
						goto out_left;
					}
				}
			}
			out_left: ;
			int right;
			for (right = mapchips_[i].Length-1; right >= left+1; right--) {
				for (int j = i; j <= bottom; j++) {
					if (mapchips_[j][right] != null && !mapchips_[j][right].IsEmptyChip()) {
						goto out_right;
					}
				}
			}
			out_right: ;
			dataLeft_ = left;
			dataTop_ = i;
			dataRight_ = right;
			dataBottom_ = bottom;
		}

		public void UpdateStairwell() {
		}

		public void Serialize(OutputStream os) {
			// Builds a bitmask with one bit per cell in row-major order, where the cell at count
			// goes in byte count/8, bit count%8. A 5-wide, 3-high deck has 15 cells and needs 2
			// bytes, and row 1, column 2 is count 7, byte 0, bit 7.
			byte[] bits = new byte[(mapchips_.Length * mapchips_[0].Length + 7) / 8];
			int count = 0;
			for (int i = 0; i < mapchips_.Length; i++)
				for (int j = 0; j < mapchips_[i].Length; j++, count++)
					if (mapchips_[i][j] != null)
						bits[count/8] |= (byte)(1 << (count%8));
			// Width and height are written as single signed bytes, in that order, and Deserialize
			// reads them back the same way.
			StreamUtil.WriteByte(os, (sbyte)mapchips_[0].Length);
			StreamUtil.WriteByte(os, (sbyte)mapchips_.Length);
			StreamUtil.Write(os, bits, true);
			// Chip payloads follow in the same row-major order as the bitmask, so the reader can
			// match each payload to its set bit.
			for (int i = 0; i < mapchips_.Length; i++) {
				for (int j = 0; j < mapchips_[i].Length; j++) {
					if (mapchips_[i][j] != null)
						mapchips_[i][j].Serialize(os);
				}
			}
			StreamUtil.WriteInt(os, lotLeft_);
			StreamUtil.WriteInt(os, lotTop_);
			StreamUtil.WriteInt(os, lotRight_);
			StreamUtil.WriteInt(os, lotBottom_);
			StreamUtil.WriteInt(os, dataLeft_);
			StreamUtil.WriteInt(os, dataTop_);
			StreamUtil.WriteInt(os, dataRight_);
			StreamUtil.WriteInt(os, dataBottom_);
			StreamUtil.WriteInt(os, indoorLeft_);
			StreamUtil.WriteInt(os, indoorTop_);
			StreamUtil.WriteInt(os, indoorRight_);
			StreamUtil.WriteInt(os, indoorBottom_);
			// The inside table and expandPoint_ are written only for map type 0, and Deserialize
			// reads them under the same condition, so the map type must match between saving and
			// loading.
			if (map_.type_ == 0) {
				StreamUtil.WriteByte(os, (sbyte)shipInsideTable_.Length);
				for (int i =0; i < shipInsideTable_.Length; i++) {
					StreamUtil.WriteByte(os, (sbyte)shipInsideTable_[i][0]);
					StreamUtil.WriteByte(os, (sbyte)shipInsideTable_[i][1]);
				}
				StreamUtil.WriteInt(os, expandPoint_);
			}
		}
	
		public void Deserialize(InputStream stream) {
			sbyte width = StreamUtil.ReadByte(stream);
			sbyte height = StreamUtil.ReadByte(stream);
			mapchips_ = JTool.MakeArray<MapChip[][]>(new int[]{height,width});
			byte[] bits = StreamUtil.Read(stream, true);
			int count = 0;
			for (int i = 0; i < mapchips_.Length; i++) {
				for (int j = 0; j < mapchips_[i].Length; j++, count++) {
					// Only cells whose bit is set get a new MapChip, and each one reads its own
					// payload next. Cleared bits leave the cell null.
					if ((bits[count/8] & (1 << (count%8))) != 0) {
						mapchips_[i][j] = new MapChip(map_, deckNo_, j, i);
						mapchips_[i][j].Deserialize(stream);
					}
				}
			}
			lotLeft_ = StreamUtil.ReadInt(stream);
			lotTop_ = StreamUtil.ReadInt(stream);
			lotRight_ = StreamUtil.ReadInt(stream);
			lotBottom_ = StreamUtil.ReadInt(stream);
			dataLeft_ = StreamUtil.ReadInt(stream);
			dataTop_ = StreamUtil.ReadInt(stream);
			dataRight_ = StreamUtil.ReadInt(stream);
			dataBottom_ = StreamUtil.ReadInt(stream);
			indoorLeft_ = StreamUtil.ReadInt(stream);
			indoorTop_ = StreamUtil.ReadInt(stream);
			indoorRight_ = StreamUtil.ReadInt(stream);
			indoorBottom_ = StreamUtil.ReadInt(stream);
			if (map_.type_ == 0) {
				int size = StreamUtil.ReadByte(stream);
				shipInsideTable_ = JTool.MakeArray<int[][]>(new int[]{size,2});
				for (int i =0; i < shipInsideTable_.Length; i++) {
					// Table entries come back from signed bytes, matching how Serialize wrote
					// them.
					shipInsideTable_[i][0] = StreamUtil.ReadByte(stream);
					shipInsideTable_[i][1] = StreamUtil.ReadByte(stream);
				}
				expandPoint_ = StreamUtil.ReadInt(stream);
			}
		}
	
		/// <summary>
		/// Lets each chip finish restoring after all chips of the deck exist.
		/// </summary>
		public void DeserializeFinal() {
			for (int i = 0; i < mapchips_.Length; i++) {
				for (int j = 0; j < mapchips_[i].Length; j++) {
					if (mapchips_[i][j] != null) {
						mapchips_[i][j].DeserializeFinal();
					}
				}
			}
		}
	
		// 機内にいるかどうかチェック
		public bool CheckShipInside(int xi, int yi) {
			if (map_.type_ != 0)
				return false;
			// Both ends of the row's span count as inside.
			if (shipInsideTable_[yi][0] <= xi && xi <= shipInsideTable_[yi][1])
				return true;
			return false;
		}
	
		// 目抜き通り内にいるかどうかチェック
		public bool CheckShipIndoor(int xi, int yi) {
			if (indoorRight_ == -1)
				return false;
			if (indoorLeft_ <= xi && xi <= indoorRight_ && indoorTop_ <= yi && yi <= indoorBottom_)
				return true;
			return false;
		}
	
		// 目抜き通りのまわりにいるかどうか０．５コマ分の幅
		public bool CheckShipIndoor2(int xi, int yi) {
			if (indoorRight_ == -1)
				return false;
			// Unlike CheckShipIndoor, the area reaches one cell further to the left and to the
			// top, but not to the right or the bottom.
			if (indoorLeft_-1 <= xi && xi <= indoorRight_ && indoorTop_-1 <= yi && yi <= indoorBottom_)
				return true;
			return false;
		}
	
		// 機内、または機外のビルを取得する
		public Building[] GetMapChips(int flag) {
			Building[] bs = (Building[])map_.GetMapChips(flag);
			
			java.util.Vector vec = new java.util.Vector();
			for (int i = 0; i < bs.Length; i++) {
				if (bs[i].mapchip_.deck_ == deckNo_) {
					vec.AddElement(bs[i]);
				}
			}
			Building[] result = apdat_.BuildingVectorToArray(vec);
			return result;
		}

		/// <summary>
		/// Sets the row where Expand inserts new rows, for map type 0 only. The last deck uses the
		/// first row, scanned row by row, that holds model 19 with frame 8. Other decks at or after
		/// the open deck use the first row with model 110 and frame 0. Decks before the open deck
		/// always use 4. If a scan finds nothing, expandPoint_ keeps its earlier value.
		/// </summary>
		public void UpdateExpandPoint() {
			if (map_.type_ != 0)
				return;
			if (deckNo_ == map_.deck_.Length-1) {
				// 展望室はここを編集しないとダメ
				for (int i = 0; i < mapchips_.Length; i++) {
					for (int j = 0; j < mapchips_[i].Length; j++) {
						MapChip mc = mapchips_[i][j];
						if (mc != null && mc.GetModelId() == 19 && mc.GetFrame() == 8) { // 「展望室」
							expandPoint_ = i;
							goto out0;
						}
					}
				}
			out0:;
			} else if (deckNo_ >= map_.GetOpenDeck()) {
				// 機内でない場合
				for (int i = 0; i < mapchips_.Length; i++) {
					for (int j = 0; j < mapchips_[i].Length; j++) {
						MapChip mc = mapchips_[i][j];
						if (mc != null && mc.GetModelId() == 110 && mc.GetFrame() == 0) { // ティーラウンジ
							expandPoint_ = i;
							goto out1;
						}
					}
				}
			out1:;
			} else {
				// 機内の場合
				expandPoint_ = 4;
			}
		}

		/// <summary>
		/// Adds size rows and keeps the width. With insert false, the old rows are kept at the top.
		/// With insert true, rows are inserted at expandPoint_, and everything from that row down
		/// moves down by size. map_.loading_ stays true for the whole operation.
		/// </summary>
		public void Expand(int size, bool insert) {
			map_.loading_ = true;
			UpdateExpandPoint();
			int width = mapchips_[0].Length;		// 幅は変わらない
			int height = mapchips_.Length;
			MapChip[][] old = mapchips_;
			int[][] oldInside = shipInsideTable_;
			mapchips_ = JTool.MakeArray<MapChip[][]>(new int[]{height+size,width});
			shipInsideTable_ = JTool.MakeArray<int[][]>(new int[]{height+size,2});
			if (!insert) {
				// 最下部に追加
				for (int i = 0; i < height; i++) {
					mapchips_[i] = old[i];
					shipInsideTable_[i] = oldInside[i];
				}
			} else {
				// 途中部分に追加
				bool open = map_.GetOpenDeck() == deckNo_;
				// The lot, data and indoor bottoms move down with the rows, but their tops stay
				// put.
				lotBottom_ += size;
				dataBottom_ += size;
				indoorBottom_ += size;
				// Humans on this deck standing on or below the insertion row move by -22*size in x
				// and +11*size in y. For example, size 2 shifts them by -44 and +22.
				for (int i =0; i < map_.allHumans_.Size();i++) {
					Human human = (Human)map_.allHumans_.ElementAt(i);
					if (human.deck_ == deckNo_ && expandPoint_ <= map_.GetCellLocation((int)human.x_, (int)human.y_)[1]) {
						human.SetPosition(human.x_-size*22, human.y_+size*11, human.dir_);
					}
				}
				// 前半
				for (int i = 0; i < expandPoint_; i++) {
					for (int j = 0; j < width; j++) {
						mapchips_[i][j] = old[i][j];
					}
					shipInsideTable_[i][0] = oldInside[i][0];
					shipInsideTable_[i][1] = oldInside[i][1];
				}
				// 後半
				for (int i = expandPoint_; i < height; i++) {
					int to = i + size;
					for (int j = 0; j < width; j++) {
						mapchips_[to][j] = old[i][j];
						if (mapchips_[to][j] != null)
							mapchips_[to][j].Reset(j, to);
					}
					shipInsideTable_[to][0] = oldInside[i][0];
					shipInsideTable_[to][1] = oldInside[i][1];
				}
				// 追加部分
				for (int i = 0; i < size; i++) {
					// コピーチップ
					int srcYi = AppData.ClampMin(expandPoint_-1, 0);
					int yi = expandPoint_+ i;
					for (int j = 0; j < width; j++) {
						MapChip src = old[srcYi][j];
						if (src == null)
							continue;
						int chip_id = src.GetModelId();
						// On the open deck, chip 109 in columns 0 and 1 is copied only into the
						// last inserted row.
						if (open && j <= 1 && i < size-1 && chip_id == 109) // 機長室
							continue;
						MapChip current = null;
						int chip_frame = src.GetFrame();
						if (src.GetModelId() == 108) { // ラウンジ
							if (chip_frame == 36 || chip_frame == 4) // 左/下だったら
								chip_frame = 7; // 下にして
							// 最上部は変更しない
						}

						// When pass is true, the top model is built at the new cell and later
						// under-stack layers are added onto that cell. Otherwise the first layer
						// builds the cell. A first under layer whose model has flag 1048576 always
						// builds a new chip. pass becomes true after each layer, so later layers
						// stack onto what was built.
						bool pass = (chip_id == 109 || chip_id == 108 || chip_id == 111 || chip_id == 110 || src.Check(1024)
							|| src.GetModel().type_ == 1); 
						if (pass)
							current = map_.Build(src.GetModelId(), deckNo_, j, yi, true, chip_frame);
						for (int k = 0; k < src.GetUnderStackSize(); k++) {
							short[] under = src.GetUnderStack(k);
							if (k == 0 && apdat_.chipModels_[under[0]].Check(1048576)) {
								current = map_.Build(under[0], deckNo_, j, yi, true, under[1]);
							} else {
								if (pass) {
									if (open && j <= 1 && i < size-1) // 機長室
										break;
									mapchips_[yi][j].AddUnderStack(under[0], under[1]);
								} else {
									current = map_.Build(under[0], deckNo_, j, yi, true, under[1]);
								}
							}
							pass = true;
						}
					}
					shipInsideTable_[yi][0] = oldInside[srcYi][0];
					shipInsideTable_[yi][1] = oldInside[srcYi][1];
					// On the open deck, every inserted row but the last takes its span from the
					// row two above the insertion point.
					if (open && i < size-1) {
						shipInsideTable_[yi][0] = oldInside[srcYi-1][0];
						shipInsideTable_[yi][1] = oldInside[srcYi-1][1];
					}
				}
				if (deckNo_ == map_.GetOpenDeck()) {
					// ターミナル連結を後ろに送る
					for (int i = mapchips_.Length-1; i >= 0; i--) {
						MapChip mc = mapchips_[i][mapchips_[i].Length-1];
						if (mc == null)
							continue;
						if (mc.GetModel().type_ != 5)
							continue;
						if (expandPoint_ <= i)
							continue;
						MapChip mc2 = mapchips_[i+size][mapchips_[i].Length-1];
						mapchips_[i+size][mapchips_[i].Length-1] = mc;
						mc.Reset(mapchips_[i].Length-1, i+size);
						mapchips_[i][mapchips_[i].Length-1] = mc2;
						if (mc2 != null)
							mc2.Reset(mapchips_[i].Length-1, i);
					}
					// Every gangway link row moves down by size, matching the chips that were
					// moved.
					for (int i = 0; i < map_.gangWayLink_.Length; i++)
						map_.gangWayLink_[i][2] += size;
				}
			}
			map_.loading_ = false;
		}

		/// <summary>
		/// Disposes each chip, then drops the row arrays and the table so the deck holds no
		/// references afterwards.
		/// </summary>
		public void Dispose() {
			if (mapchips_ != null) {
				for (int i = 0; i < mapchips_.Length; i++) {
					for (int j = 0; j < mapchips_[i].Length; j++) {
						if (mapchips_[i][j] != null) {
							mapchips_[i][j].Dispose();
						}
					}
					mapchips_[i] = null;
				}
			}
			mapchips_ = null;
			if (shipInsideTable_ != null) {
				for (int i =0; i < shipInsideTable_.Length; i++) {
					shipInsideTable_[i] = null;
				}
			}
			shipInsideTable_ = null;
		}
	}
}
