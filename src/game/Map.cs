/*
 * Holds a ship or port map as a stack of decks, each a grid of MapChip, along with the data the
 * game derives from it: building lists indexed by model and type, per-chip route costs, view
 * flags, draw order and screen buckets. A map is filled in one of two ways. Init reads the compact
 * layout, builds every chip and then calls Setup. Deserialize is followed by DeserializeFinal,
 * which also ends in Setup. Route searches share one queue and one node grid, and many getters
 * return reused arrays, so each result stays valid only until the next call of the same kind.
 */
using System;
using java.io;
using java.lang;
using java.util;
using bririlin.unity;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using main;

namespace game{
	public class Map{
		/**
		 * マップチップ間のステップ
		 */
		public const int STEP_X=22;

		/**
		 * マップチップ間のステップ
		 */
		public const int STEP_Y=11;
		
		/// <summary>
		/// Tile footprint in screen pixels, 44 by 21. UpdateViewRange rounds the view origin with
		/// SIZE_W, and GetBspRect uses both values as the smallest box a chip can occupy.
		/// </summary>
		public const int SIZE_W=STEP_X*2;
		public const int SIZE_H=STEP_Y*2-1;
		/// <summary>
		/// Selects the map kind. type_ also indexes apdat_.maps_ in UpdateOffset and is the largest
		/// term of the draw depth key built in UpdateDrawMapChips.
		/// </summary>
		public const int TYPE_SHIP=0;
		public const int TYPE_PORT=1;
		public const int TYPE_BOAT=TYPE_PORT;
		public const int DECK_HEIGHT=30;
		/// <summary>
		/// Column indexes into a gangWayLink_ row; GANGWAYLINK_END is the row length.
		/// </summary>
		public const int GANGWAYLINK_DECK=0;
		public const int GANGWAYLINK_X=1;
		public const int GANGWAYLINK_Y=2;
		public const int GANGWAYLINK_END=3;
		public const int GANGWAY_WIDTH=0;
		public const int PORTHEIGHT=4;
		public const int PORT_SHIP_SPACE=STEP_X*2;
		public const int BSP_WIDTH=STEP_X*2;
		public const int BSP_HEIGHT=36;
		public const int C3TYPE_DEFAULT=0;
		public const int C3TYPE_FORCE=1;
		public const int C3TYPE_TERRITORY=2;
		public const int C3TYPE_SKY=3;
		/// <summary>
		/// Cost of one tile step. The breadth-first searches store steps × 10, so a tile three
		/// steps away gets cost 30, and ConvertToCache divides by this value to store whole steps.
		/// </summary>
		public const int ONE_STEP_COST=10;
		public const int STAFF_ENTRY_X=13;
		public const int STAFF_ENTRY_Y=1;
		public static readonly int[][] MERGE_TABLE={
			new int[]{ 0,  4,  4,  4},
			new int[]{ 0,  9,  2,  5},
			new int[]{ 0,  6,  8, 10},
			new int[]{ 0,  1,  7,  3}};
		/// <summary>
		/// Half the pixel length of one diagonal tile step: sqrt(22×22 + 11×11) = sqrt(605) ≈ 24.6,
		/// halved to 12.3 and truncated to 12.
		/// </summary>
		public static readonly int NORMAL_ONE_STEP_TIME=(int)(FastMath.Sqrt(STEP_X*STEP_X+STEP_Y*STEP_Y)/2);
		/// <summary>
		/// Each row is {dx, dy, needs height}. UpdateViewMapChip adds dx and dy to a tile shifted
		/// diagonally onto a lower-index deck. Rows whose third value is 1 are used only when that
		/// chip's model has checkHeight_, and the result of row 0 alone decides whether the scan
		/// goes on to the next deck.
		/// </summary>
		private static readonly int[][] STAIRWELL_CHECK={ // 上階のstairwell看板をチェックする
			new int[]{0,0,0},
			new int[]{0,-1,0},
			new int[]{-1,0,0},
			new int[]{-1,-1,0},
			new int[]{1,1,1},
			new int[]{0,1,1},
			new int[]{1,0,1}};

		/// <summary>
		/// Each row is {dx, dy, view flag bit}. The four bits 32, 64, 128 and 256 add up to 480,
		/// the mask UpdateViewMapChip tests to see whether any handrail bit was set. GetBspRect
		/// maps the same bits to overlay frames.
		/// </summary>
		private static readonly int[][] HANDRAIL={ // 手すりの隣接チェック
			new int[]{0,-1,1<<5},
			new int[]{0,1,1<<7},
			new int[]{-1,0,1<<8},
			new int[]{1,0,1<<6},};

		private AppData apdat_;
		private Canvas canvas_;
		public Deck[] deck_=new Deck[0];
		public int type_;
		public bool update_=true;
		/// <summary>
		/// Screen rectangle (x, y, width, height) enclosing every deck, set by UpdateViewRange.
		/// CreateBspList sizes its grid from the width and height, and GetBspRect subtracts x and y
		/// to get bucket positions.
		/// </summary>
		public int viewX_, viewY_, viewW_, viewH_;
		/// <summary>
		/// modelTable_ is indexed by chip model id and modelTypeTable_ by model type (64 slots).
		/// Both are rebuilt by UpdateModelTable and appended to by Build outside loading.
		/// </summary>
		public Vector[] modelTable_;	// Vector<Building>[]
		public Vector[] modelTypeTable_;	// Vector<Building>[]
		public Vector buildings_;	// Vector<Building>
		public Vector updateBuildings_;	// Vector<Building>
		/// <summary>
		/// Reset to an empty list by Init, Setup and Deserialize.
		/// </summary>
		public Vector invalidBuildings_;
		/// <summary>
		/// While true, Build leaves modelTable_, modelTypeTable_, cache_ and route costs alone, and
		/// UpdateModelTable returns at once. The loading paths set it and clear it in finally
		/// blocks, so Setup can rebuild everything afterwards.
		/// </summary>
		public bool loading_;
		/// <summary>
		/// viewMapChips_ collects, per tile, the chips to draw during UpdateViewMapChip. At the end
		/// of that pass each list is copied into viewMapChipTable_ as an array and then emptied.
		/// </summary>
		public Vector[][] viewMapChips_;	// Vector<MapChip>[][]
		public MapChip[][][] viewMapChipTable_;
		/// <summary>
		/// Visible chips in back-to-front order, as produced by UpdateDrawMapChips. Only the first
		/// drawMapChipCount_ entries are current, and capacity is fixed at 2048.
		/// </summary>
		public MapChip[] drawMapChips_=new MapChip[1024*2];
		public int drawMapChipCount_;
		public int gangWayHeight_;
		/// <summary>
		/// Starts as 2 rows of 3 values; Deserialize replaces it with the row count read from the
		/// stream. Row 0 is read by GetClimbDownWall and UpdateOffset.
		/// </summary>
		public int[][] gangWayLink_=JTool.MakeArray<int[][]>(new int[]{2, GANGWAYLINK_END});	// [デスティネーションの番号 or ポートかシップか][デスティネーション番号 or [0:デッキ番号,1:x, 2:y]]
		public int[] offset_=new int[2];
		public int[][] gangway_; // [deck][0:x, 1:y, 2:表、0、裏は1、]
		public Vector allHumans_; //Vector<Human>
		/// <summary>
		/// Four lists; GetWorker searches index 0 for crew.
		/// </summary>
		public Vector[] humans_; //Vector<Human>［種別（0：creww、1：passenger）］
		public int[] portRect_;
		public bool invalidViewInfo_;
		public Vector[][] bspList_; // bspList_[Y][X]
		/// <summary>
		/// Circular queue shared by every route search. routeQueueIndex_ is the head and
		/// routeQueueSize_ the length, wrapping modulo 256. The breadth-first searches use it as a
		/// FIFO, while _getRouteMap keeps it sorted by hcost_.
		/// </summary>
		private RouteNode[] routeQueue_=new RouteNode[256];
		private int routeQueueIndex_;
		private int routeQueueSize_;
		/// <summary>
		/// Set to C3TYPE_FORCE only for the retry inside GetRouteMap, and restored to
		/// C3TYPE_DEFAULT in its finally block. _getRouteMap reads it to choose which row of
		/// neighborRouteCost_ applies.
		/// </summary>
		public int c3Type_;
		/// <summary>
		/// List of {JInteger flag, Building[]} pairs filled by GetMapChips. ClearCache empties it
		/// whenever the building tables change.
		/// </summary>
		public Vector cache_;
		/// <summary>
		/// Node grid reused by all searches on this map. It is reallocated only when the map size
		/// changes, so a returned route map is overwritten by the next search.
		/// </summary>
		private RouteNode[][] routeMap_;
		/// <summary>
		/// Scratch arrays returned by the matching getters. Callers receive the same array each
		/// time, so they must copy the values before the next call.
		/// </summary>
		private int[] getClimbUpWall_tmp=new int[4];
		private int[] getClimbDownWall_tmp=new int[4];
		private int[] getViewRange_tmp=new int[4];
		private int[] getRouteMap_tmp=new int[2];
		private MapChip[] updateDrawMapChips_stack=new MapChip[1024];
		private MapChip[] updateDrawMapChips_childGround=new MapChip[1024];
		private int[] getCellLocation_tmp=new int[2];
		private int[] getBspRect_tmp1=new int[4];
		private int[] getMapChipPosition_tmp=new int[2];
		public Vector deserializeHumans_;

		/// <summary>
		/// Only sets up shared singletons and empty human lists; deck_ stays empty until Init or
		/// Deserialize fills it.
		/// </summary>
		public Map(int type){
			apdat_=AppData.GetInstance();
			canvas_=Canvas.GetInstance();
			cache_=new Vector();
			type_=type;
			allHumans_=new Vector();
			humans_=new Vector[4];
			for(int ii=0;ii<humans_.Length;ii++){
				humans_[ii]=new Vector();
			}
		}

		/**
		 * マップをロードする
		 * @param source
		 */
		public void Init(byte[] source){
			LoadMap(source);
			allHumans_=new Vector();
			for(int ii=0;ii<humans_.Length;ii++){
				humans_[ii]=new Vector();
			}
			loading_=true;
			int deckNo;
			// loading_ stays true through both passes, so each Build only places chips and
			// buildings. The finally block clears it even if a Build throws, and Setup then
			// rebuilds the tables once.
			try {
				buildings_=new Vector();
				updateBuildings_=new Vector();
				invalidBuildings_=new Vector();
				// 全マップチップの1×1のデータを検索して構築する。下のフレームからチェックする。より上の1×1マップチップの建造物を上書きしたいため
				for(deckNo=0;deckNo<deck_.Length;deckNo++){
					MapChip[][] mapChips=deck_[deckNo].mapchips_;
					for(int yy=0;yy<mapChips.Length;yy++){
						for(int xx=0;xx<mapChips[yy].Length;xx++){
							MapChip mapChip=mapChips[yy][xx];
							if(mapChip==null) continue;
							data.ChipModel model=mapChip.GetModel(false);
							if(model.sizeWidth_==1 && model.sizeHeight_==1){
								// skipConstruction is true, so loaded buildings finish at once,
								// and the stored frame is kept instead of the model's default.
								Build(model.id_, (int)mapChip.deck_, xx, yy, true, mapChip.GetFrame());
							}
						}
					}
				}
				// 全マップチップの1×1以上のマップチップのデータを検索して構築する
				for(deckNo=0;deckNo<deck_.Length;deckNo++){
					MapChip[][] mapChips=deck_[deckNo].mapchips_;
					for(int yy=0;yy<mapChips.Length;yy++){
						for(int xx=0;xx<mapChips[yy].Length;xx++){
							MapChip mapChip=mapChips[yy][xx];
							if(mapChip==null) continue;
							data.ChipModel model=mapChip.GetModel(false);
							if(model==null) continue;
							if(model.sizeWidth_>1 || model.sizeHeight_>1){
								Build(model.id_, (int)mapChip.deck_, xx, yy, true, mapChip.GetFrame());
							}
						}
					}
				}
			} finally {
				loading_=false;
			}

			// Data rectangles and stairwells are refreshed per deck only after all chips exist;
			// Setup then derives the rest.
			for(int ii=0; ii < deck_.Length; ii++) {
				Deck deck = deck_[ii];
				deck.UpdateDataRect();
				deck.UpdateStairwell();
			}

			Setup();
		}

		/// <summary>
		/// マップ上の建築物が建っていない場合に歩行可能かどうかを予測するために隣接しているマップチップの情報も
		/// セットアップする。マップデータが作られた時や上の階を解放して新たな階層を作った時に呼ばれる。
		/// </summary>
		public void Setup(){
			invalidBuildings_=new Vector();

			// One list per tile, sized from deck 0; UpdateViewMapChip fills and drains them.
			viewMapChips_=JTool.MakeArray<Vector[][]>(new int[]{GetHeightNum(), GetWidthNum()});
			for(int yy=0;yy<viewMapChips_.Length;yy++){
				for(int xx=0;xx<viewMapChips_[yy].Length;xx++){
					viewMapChips_[yy][xx]=new Vector();
				}
			}

			// Order matters here. UpdateLinkBuildings reads GetMapChips, which is built from
			// modelTable_, so the table and the cache reset inside UpdateModelTable must come
			// first.
			UpdateNeighborRouteCost();
			UpdateNeighborChips();
			UpdateModelTable();
			UpdateLinkBuildings();
			UpdateViewRange();
			invalidViewInfo_=true;

			for(int deckNo=0;deckNo<deck_.Length;deckNo++){
				for(int yy=0;yy<deck_[deckNo].mapchips_.Length;yy++){
					for(int xx=0;xx<deck_[deckNo].mapchips_[yy].Length;xx++){
						MapChip mapChip=deck_[deckNo].mapchips_[yy][xx];
						if(mapChip==null){
							continue;
						}
						if(mapChip.groundModel_==27){
							// 船側の窓枠は、船内かどうかで見栄えが異なる
							if(deck_[mapChip.deck_].CheckShipIndoor(xx, yy)){
								mapChip.groundFrame_=1;
							}else{
								mapChip.groundFrame_=0;
							}
						}
						// Only ground models with flag 64 take part in merging; all other chips
						// keep their frame.
						if(mapChip.groundModel_==-1 || (apdat_.chipModels_[mapChip.groundModel_].Check(64))==false){
							continue;
						}
						// GetMergeFrame returns -1 when the model has no joint chip, which resets
						// the frame. Otherwise the ground switches to the joint model and takes
						// the frame chosen from its neighbours; for example, neighbours differing
						// in directions 0 and 2 give mask 5 and frame 4.
						int frame=GetMergeFrame(deckNo, xx, yy, mapChip.groundModel_);
						if(frame==-1){
							mapChip.groundFrame_=0;
						}else{
							mapChip.groundModel_=(short)apdat_.chipModels_[mapChip.groundModel_].jointMapChip_;
							mapChip.groundFrame_=(short)frame;
						}
					}
				}
			}
			for(int deckNo=0;deckNo<deck_.Length;deckNo++){
				for(int yy=0;yy<deck_[deckNo].mapchips_.Length;yy++){
					for(int xx=0;xx<deck_[deckNo].mapchips_[yy].Length;xx++){
						MapChip mapChip=deck_[deckNo].mapchips_[yy][xx];
						if(mapChip==null || mapChip.IsEmptyChip()){
							continue;
						}
						mapChip.UpdateExchange();
					}
				}
			}

			// Every building recomputes its influence, and both fukidashi numbers are set to -1.
			for(int ii=0;ii<buildings_.Size();ii++){
				Building building=(Building)buildings_.ElementAt(ii);
				building.UpdateAroundInfluence(true);
				building.drawFukidashiNo_ = building.fukidashiNo_ = -1;
			}
			updateBuildings_=new Vector();
			// updateBuildings_ is rebuilt from scratch with only the buildings whose
			// IsUpdatePossible is true. UpdateBuildingList keeps it in step afterwards.
			for(int ii=0;ii<buildings_.Size();ii++){
				Building building=(Building)buildings_.ElementAt(ii);
				if(building.IsUpdatePossible()){
					updateBuildings_.AddElement(building);
				}
			}
			if(type_==TYPE_PORT){
				UpdatePortRect();
			}
			apdat_.frmGame_.ResetOffscreen();
		}

		/// <summary>
		/// Returns {x, y, width, height} for a strip one tile high just past the indoor bottom
		/// edge, inset by one tile at each side. With indoorLeft_ 3 and indoorRight_ 10, the strip
		/// starts at x 4 and is 6 tiles wide. The highest deck index gets null, and the array is
		/// shared between calls.
		/// </summary>
		public int[] GetClimbUpWall(int deckNo) {
			Deck deck = deck_[deckNo];
			getClimbUpWall_tmp[0]=getClimbUpWall_tmp[1]=getClimbUpWall_tmp[2]=getClimbUpWall_tmp[3]=0;
			if(deckNo==deck_.Length-1){
				return null;
			}
			getClimbUpWall_tmp[0]=deck.indoorLeft_+1+0;
			getClimbUpWall_tmp[1]=deck.indoorBottom_+1+0;
			getClimbUpWall_tmp[2]=deck.indoorRight_-deck.indoorLeft_+1-2;
			getClimbUpWall_tmp[3]=1;
			return getClimbUpWall_tmp;
		}
		/// <summary>
		/// Picks one of three areas. Decks up to the open deck use the single tile at gangway link
		/// 0, and the highest deck uses its data rectangle inset like GetClimbUpWall. Any other
		/// deck copies the climb-up strip of the deck one index below; the values are copied, so
		/// the result does not share GetClimbUpWall's array.
		/// </summary>
		public int[] GetClimbDownWall(int deckNo) {
			Deck deck = deck_[deckNo];
			getClimbDownWall_tmp[0]=getClimbDownWall_tmp[1]=getClimbDownWall_tmp[2]=getClimbDownWall_tmp[3]=0;
			if(deckNo<=GetOpenDeck()){
				getClimbDownWall_tmp[0]=gangWayLink_[0][GANGWAYLINK_X];
				getClimbDownWall_tmp[1]=gangWayLink_[0][GANGWAYLINK_Y];
				getClimbDownWall_tmp[2]=1;
				getClimbDownWall_tmp[3]=1;
			}else if(deckNo==deck_.Length-1){
				getClimbDownWall_tmp[0]=deck.dataLeft_+1+0;
				getClimbDownWall_tmp[1]=deck.dataBottom_+1+0;
				getClimbDownWall_tmp[2]=deck.dataRight_-deck.dataLeft_+1-2;
				getClimbDownWall_tmp[3]=1;
			}else{
				int[] area=GetClimbUpWall(deckNo-1);
				getClimbDownWall_tmp[0]=area[0];
				getClimbDownWall_tmp[1]=area[1];
				getClimbDownWall_tmp[2]=area[2];
				getClimbDownWall_tmp[3]=1;
			}
			return getClimbDownWall_tmp;
		}

		/// <summary>
		/// Set only for port maps during Setup; the rectangle values are constants.
		/// </summary>
		public void UpdatePortRect(){
			portRect_=new int[4];
			portRect_[0]=2;
			portRect_[1]=STEP_Y;
			portRect_[2]=4;
			portRect_[3]=33;
		}

		/// <summary>
		/// Reads three bytes (deck count, width, height), then one block per deck, starting at the
		/// highest index and going down. A ship gets exactly that many decks, but a port always
		/// gets four. Port decks past the stored count are created empty at the stored size, so a
		/// port with one stored deck has decks 1 to 3 blank.
		/// </summary>
		public void LoadMap(byte[] source){
			loading_=true;
			ByteArrayInputStream stream=null;
			try{
				stream=new ByteArrayInputStream(source);
				int deckNum=StreamUtil.ReadByte(stream);
				int mapSizeX=(int)StreamUtil.ReadByte(stream);
				int mapSizeY=(int)StreamUtil.ReadByte(stream);
				
				if(type_==TYPE_SHIP){
					deck_=new Deck[deckNum];
				}else{
					deck_=new Deck[4];
				}
				for(int ii=0;ii<deckNum;ii++){
					deck_[ii]=new Deck(this, ii);
				}
				for(int ii=deckNum-1;ii>=0;ii--){
					deck_[ii].Load(stream, mapSizeX, mapSizeY);
				}
				for(int ii=deckNum;ii<deck_.Length;ii++){
					deck_[ii]=new Deck(this, ii, mapSizeX, mapSizeY);
				}
			}finally{
				// The finally block closes the stream and clears loading_ even when a deck fails
				// to load.
				if(stream!=null) stream.Close();
				stream=null;
				loading_=false;
			}
		}

		public void UpdateViewRange() {
			// 船が立つスペースに最大限立っても船が見切れない領域の計算
			int[] viewrange=GetViewRange(0, 0, GetWidthNum()-1, GetHeightNum()-1);
			// Copy the values out now, because the next GetViewRange call reuses the same array.
			viewX_=viewrange[0];
			viewY_=viewrange[1];
			viewW_=viewrange[2];
			viewH_=viewrange[3];
			// Adds the width and height difference measured against a fixed 15 × 41 tile area,
			// applying the height difference upward by moving the top.
			viewrange=GetViewRange(0, 0, 14, 40);
			int offsetX=viewrange[2]-viewW_;
			int offsetY=viewrange[3]-viewH_;
			viewW_+=offsetX;
			viewY_-=offsetY;
			viewH_+=offsetY;
			// Shifts the left edge left by SIZE_W minus the remainder and widens the view to
			// compensate. For viewX_ = -100 the remainder is 12 and the shift 32, so the edge
			// lands on -132, exactly three tiles of 44.
			int div=SIZE_W-JMath.Abs(viewX_)%SIZE_W;
			viewX_-=div;
			viewW_+=div;
		}

		/**
		 * 船が立つスペースに最大限立っても船が見切れない領域を計算する
		 * @param l
		 * @param t
		 * @param r
		 * @param b
		 */
		private int[] GetViewRange(int l, int t, int r, int b) {
			int left=int.MaxValue;
			int top=int.MaxValue;
			int right=int.MinValue;
			int bottom=int.MinValue;
			// Left uses the middle column on the bottom row, and right uses the right column on
			// the top row. Bottom is taken 2 rows up per open-deck step beyond one: 4 rows for a
			// ship, none for a port.
			left=apdat_.GetIsometricX((l+(r-l+1)/2),b);
			right=apdat_.GetIsometricX(r,t);
			top=apdat_.GetIsometricY(l,t);
			bottom=apdat_.GetIsometricY((l+(r-l+1)/2),b-(GetOpenDeck()-1)*2);
			// Top is raised by the full stack of decks above deck 0, 30 pixels each, and the other
			// edges get one tile of margin. The result is {left, top, width, height} in a shared
			// array.
			int deckHeight=DECK_HEIGHT*(deck_.Length-1);
			left-=SIZE_W;
			right+=STEP_X;
			top-=deckHeight;
			bottom+=STEP_Y;
			getViewRange_tmp[0]=left;
			getViewRange_tmp[1]=top;
			getViewRange_tmp[2]=right-getViewRange_tmp[0];
			getViewRange_tmp[3]=bottom-getViewRange_tmp[1];
			return getViewRange_tmp;
		}

		/**
		 * フロアのタテの列数を返す
		 * @return
		 */
		public int GetWidthNum() {
			// Width and height come from deck 0 only; the width is the length of its first row, or
			// 0 for an empty grid.
			MapChip[][] mapChips=GetDeckMapChips(0);
			if(mapChips.Length>0){
				return mapChips[0].Length;
			}
			return 0;
		}
		
		/**
		 * フロアのヨコの列数を返す
		 * @return
		 */
		public int GetHeightNum() {
			MapChip[][] mapChips=GetDeckMapChips(0);
			return mapChips.Length;
		}

		/// <summary>
		/// Writes the deck count as a byte, each deck, the building count as a short, each
		/// building, and the gangway link row count and values as bytes. Then come the gangway
		/// height as an int and gangway_ as an int row count (0 when null), with each row's length
		/// and values. Deserialize reads the same order.
		/// </summary>
		public void Serialize(OutputStream os) {
			// デッキの数
			StreamUtil.WriteByte(os, (sbyte)deck_.Length);
			for(int ii=0;ii<deck_.Length;ii++){
				deck_[ii].Serialize(os);
			}
			// 建築物リストを保存する
			StreamUtil.WriteShort(os, (short)buildings_.Size());
			for(int ii=0;ii<buildings_.Size();ii++){
				Building building=(Building)buildings_.ElementAt(ii);
				building.Serialize(os);
			}
			StreamUtil.WriteByte(os, (sbyte)gangWayLink_.Length);
			for(int ii=0;ii<gangWayLink_.Length;ii++){
				for(int jj=0;jj<gangWayLink_[ii].Length;jj++){
					StreamUtil.WriteByte(os, (sbyte)gangWayLink_[ii][jj]);
				}
			}

			StreamUtil.WriteInt(os, gangWayHeight_);
			if(gangway_==null){
				StreamUtil.WriteInt(os, 0);
			}else{
				StreamUtil.WriteInt(os, gangway_.Length);
				for(int ii=0;ii<gangway_.Length;ii++){
					StreamUtil.WriteInt(os, gangway_[ii].Length);
					for(int jj=0;jj<gangway_[ii].Length;jj++){
						StreamUtil.WriteInt(os, gangway_[ii][jj]);
					}
				}
			}
		}

		/// <summary>
		/// Mirrors Serialize, but both map types take the deck count from the stream, unlike
		/// LoadMap. Humans found while reading buildings are gathered in deserializeHumans_, which
		/// DeserializeFinal hands back to each building. DeserializeFinal must run next, since it
		/// calls Setup. A gangway_ written as null comes back as an empty array.
		/// </summary>
		public void Deserialize(InputStream stream) {
			try {
				loading_=true;
				int deckNum=StreamUtil.ReadByte(stream);
				deck_=new Deck[deckNum];
				for(int ii=0;ii<deck_.Length;ii++){
					deck_[ii]=new Deck(this, ii);
					deck_[ii].Deserialize(stream);
				}
				// 建築物リストを読み込む
				buildings_=new Vector();
				updateBuildings_=new Vector();
				invalidBuildings_=new Vector();

				deserializeHumans_=new Vector();
				int len=StreamUtil.ReadShort(stream);
				for (int ii=0; ii<len; ii++) {
					Building building=new Building(this);
					building.Deserialize(stream, deserializeHumans_);
					buildings_.AddElement(building);
				}
				len=StreamUtil.ReadByte(stream);
				gangWayLink_=JTool.MakeArray<int[][]>(new int[]{len, GANGWAYLINK_END});
				for(int ii=0;ii<gangWayLink_.Length;ii++){
					for(int jj=0;jj<gangWayLink_[ii].Length;jj++){
						gangWayLink_[ii][jj]=StreamUtil.ReadByte(stream);
					}
				}
				gangWayHeight_=StreamUtil.ReadInt(stream);
				len=StreamUtil.ReadInt(stream);
				gangway_=new int[len][];
				for(int ii=0;ii<gangway_.Length;ii++){
					len=StreamUtil.ReadInt(stream);
					gangway_[ii]=new int[len];
					for(int jj=0;jj<gangway_[ii].Length;jj++){
						gangway_[ii][jj]=StreamUtil.ReadInt(stream);
					}
				}
			}finally{
				loading_=false;
			}
		}

		/// <summary>
		/// Finishes decks, then buildings, then runs Setup to rebuild every derived table.
		/// </summary>
		public void DeserializeFinal() {
			for(int ii=0;ii<deck_.Length;ii++){
				deck_[ii].DeserializeFinal();
			}

			for(int ii=0;ii<buildings_.Size();ii++){
				Building building=(Building)buildings_.ElementAt(ii);
				building.DeserializeFinal(deserializeHumans_);
			}

			Setup();
		}
		
		/// <summary>
		/// modelTable_を更新する。
		/// </summary>
		public void UpdateModelTable() {
			// Skipped while loading, so the bulk Build passes don't rebuild the tables per chip;
			// Setup calls this again once loading_ is false.
			if(loading_){
				return;
			}
			if(modelTable_==null){
				// Sized once to the number of chip models and reused afterwards, with each list
				// emptied instead of reallocated.
				modelTable_=new Vector[apdat_.chipModels_.Length];
			}
			for(int ii=0;ii<modelTable_.Length;ii++){
				if(modelTable_[ii]==null){
					modelTable_[ii]=new Vector();
				}else{
					modelTable_[ii].RemoveAllElements();
				}
			}
			for(int ii=0;ii<buildings_.Size();ii++){
				Building building=(Building)buildings_.ElementAt(ii);
				int buildId=building.model_.id_;
				// Buildings with model id -1, or type -1 below, are left out of the matching
				// table.
				if(buildId!=-1){
					modelTable_[buildId].AddElement(building);
				}
			}
			if(modelTypeTable_==null){
				modelTypeTable_=new Vector[64];
			}
			for(int ii=0;ii<modelTypeTable_.Length;ii++){
				if(modelTypeTable_[ii]==null){
					modelTypeTable_[ii]=new Vector();
				}else{
					modelTypeTable_[ii].RemoveAllElements();
				}
			}
			for(int ii=0;ii<buildings_.Size();ii++){
				Building building=(Building)buildings_.ElementAt(ii);
				data.ChipModel model=building.model_;
				if(model.type_!=-1){
					modelTypeTable_[model.type_].AddElement(building);
				}
			}
			// GetMapChips answers are built from modelTable_, so the cache is dropped.
			ClearCache();
		}

		/// <summary>
		/// Uses the model's default frame and never ignores stairways.
		/// </summary>
		public MapChip Build(int buildId, int deck, int xi, int yi, bool skipConstruction){
			data.ChipModel model=null;
			int frame=0;
			if(buildId!=-1){
				model=apdat_.chipModels_[buildId];
				frame=model.frame_;
			}
			return Build(buildId, deck, xi, yi, skipConstruction, frame, false);
		}

		public MapChip Build(int buildId, int deck, int xi, int yi, bool skipConstruction, int frame){
			return Build(buildId, deck, xi, yi, skipConstruction, frame, false);
		}

		/**
		 * マップチップのモデル番号を変更する
		 * @param  buildId	マップチップのモデル番号
		 * @param  x	tile x
		 * @param  y	tile y
		 */
		public MapChip Build(int buildId, int deck, int xi, int yi, bool skipConstruction, int frame, bool ignoreStairway){
			// Creates an empty chip (model 0, frame 0) where none exists, so a build on a blank
			// tile always has a chip to work with.
			MapChip[][] mapchips=GetDeckMapChips(deck);
			if(mapchips[yi][xi]==null){
				mapchips[yi][xi]=new MapChip(this, deck, xi, yi);
				mapchips[yi][xi].SetModelId(0, 0);
			}
			data.ChipModel model=apdat_.chipModels_[buildId];
			if(buildId==27){
				// 船側の窓枠は、船内かどうかで見栄えが異なる
				if(deck_[deck].CheckShipIndoor(xi, yi)){
					frame=1;
				}else{
					frame=0;
				}
			}
			// Model 142 takes frame 1 instead of the requested frame when a model 108 chip
			// directly above shows one of two specific frames.
			if(buildId==142 && 0<=yi-1){
				MapChip upperChip=deck_[deck].mapchips_[yi-1][xi];
				if(upperChip!=null && upperChip.GetModelId()==108){
					if((upperChip.GetFrame()==Map.ONE_STEP_COST || upperChip.GetFrame()==Map.STEP_Y)){
						frame=1;
					}
				}
			}
			MapChip mapChip=mapchips[yi][xi];
			// Flag 512 on the model selects the building path; otherwise only the chip's own
			// ground model changes.
			if((model.Check(512))){
				// 建築物
				Building building=new Building(this, (int)mapChip.deck_, (int)mapChip.xi_, (int)mapChip.yi_);
				building.SetModelId(model.id_, frame);
				building.buildWait_=building.buildMaxWait_=model.buildWait_;
				buildings_.AddElement(building);
				UpdateBuildingList(building);

				// The footprint ends at (xi, yi), spanning x from xi-(width-1) to xi and y from
				// yi-(height-1) to yi. A 2 × 3 model at (10, 5) therefore covers columns 9 to 10
				// and rows 3 to 5. Any building already on one of those chips is destructed first.
				MapChip[][] buildingChips=JTool.MakeArray<MapChip[][]>(new int[]{model.sizeHeight_, model.sizeWidth_});
				for(int yy=0;yy<buildingChips.Length;yy++){
					for(int xx=0;xx<buildingChips[yy].Length;xx++){
						int cx=xi-(model.sizeWidth_-1)+xx;
						int cy=yi-(model.sizeHeight_-1)+yy;
						if(mapchips[cy][cx]==null){
							mapchips[cy][cx]=new MapChip(this, deck, cx, cy);
							mapchips[cy][cx].SetModelId(0, 0);
						}else if(mapchips[cy][cx].GetBuilding()!=null){
							Destruct(mapchips[cy][cx]);
						}
						MapChip buildingChip=mapchips[cy][cx];
						buildingChips[yy][xx]=buildingChip;
						buildingChip.SetBuilding(building);
					}
				}
				building.mapchips_=buildingChips;
				// With skipConstruction the wait is forced to 0, so BuildEnd runs now. Otherwise
				// linked buildings on this deck are marked stale and, outside loading, route costs
				// around the footprint are refreshed.
				if(skipConstruction){
					building.buildWait_=0;
				}
				if(building.buildWait_==0){
					building.BuildEnd(skipConstruction, ignoreStairway);
				}else{
					Building[] links=deck_[(int)building.mapchip_.deck_].GetMapChips(8388608);
					for(int ii=0;ii<links.Length;ii++){
						links[ii].invalidLinkInfo_=true;
					}

					if(!loading_){
						MapChip wallMapChip = building.mapchips_[0][0];
						UpdateNeighborRouteCost((int)wallMapChip.deck_, (int)wallMapChip.xi_, (int)wallMapChip.yi_,
							model.sizeWidth_, model.sizeHeight_);
					}
				}
				// Outside loading, Setup will not run, so the new building is added to the lookup
				// tables directly and the flag cache is dropped.
				if(!loading_){
					modelTable_[model.id_].AddElement(building);
					if(model.type_!=-1){
						modelTypeTable_[model.type_].AddElement(building);
					}
					ClearCache();
				}
			}else{
				// 地面
				mapChip.SetModelId(model.id_, frame);
				mapChip.BuildEnd(true);
			}
			// xx0, yy0 is the top-left chip of the footprint, used to reach the column to its left
			// and the row above it.
			int xx0=mapChip.xi_-(model.sizeWidth_-1);
			int yy0=mapChip.yi_-(model.sizeHeight_-1);
			// For flag 33554432, every model 108 background chip in the column left of the
			// footprint saves its current look in the under stack and switches to frame 4. Flag
			// 67108864 does the same for the row above. Destruct reverses both.
			if((model.Check(33554432))){
				for(int yy=0;yy<model.sizeHeight_;yy++){
					MapChip ui=mapchips[yy0+yy][xx0-1];
					if(ui!=null && ui.GetModelId()==108){
						if(ui.CheckBackground()){
							ui.InsertUnderStack(ui.GetModelId(), ui.GetFrame(), 0);
							ui.SetFrame(4);
						}
					}
				}
			}
			if((model.Check(67108864))){
				for(int xx=0;xx<model.sizeWidth_;xx++){
					MapChip ui=mapchips[yy0-1][xx0+xx];
					if(ui!=null && ui.GetModelId()==108){
						if(ui.CheckBackground()){
							ui.InsertUnderStack(ui.GetModelId(), ui.GetFrame(), 0);
							ui.SetFrame(Map.ONE_STEP_COST);
						}
					}
				}
			}
			// Model 142 changes the frame of a model 108 neighbour: the chip to the left when
			// built with frame 0, otherwise the chip above. Destruct sets different frames there.
			if(model.id_==142){
				if(frame==0){
					MapChip upperChip=mapchips[yy0][xx0-1];
					if(upperChip!=null && upperChip.GetModelId()==108){
						upperChip.SetFrame(36);
					}
				}else{
					MapChip upperChip=mapchips[yy0-1][xx0];
					if(upperChip!=null && upperChip.GetModelId()==108){
						upperChip.SetFrame(37);
					}
				}
			}
			// Neighbours are told about chips still under construction, so their frames redraw
			// correctly.
			if(!loading_ && mapChip.IsConstructing()){
				// 構築中に周囲のmapchipが置き換わった時に、構築中物品の枠を正しく描画する。
				mapChip.ChangeNeighborChips();
			}
			// Any build marks the view data stale.
			invalidViewInfo_=true;
			return mapchips[yi][xi];
		}
		
		/// <summary>
		/// マージ方向の算出
		/// </summary>
		/// <returns>The merge frame.</returns>
		public int GetMergeFrame(int deck, int xi, int yi, int modelId){
			MapChip[][] mapChips=GetDeckMapChips(deck);
			MapChip target=mapChips[yi][xi];
			// A missing target chip gives frame 0 rather than -1.
			if(target==null){
				return 0;
			}
			ChipModel model=apdat_.chipModels_[modelId];
			// Bit ii is set for each direction whose neighbour matches the joint chip neither as
			// its model nor, for a space chip, as its ground. Out-of-range or missing neighbours
			// also set the bit. The frame is the mask minus one, so mask 6 gives frame 5.
			int frame=0;
			if(model.jointMapChip_==-1){
				return -1;
			}
			for(int ii=0;ii<AppData.DIRECT1.Length;ii++){
				int cx=xi+AppData.DIRECT1[ii][0];
				int cy=yi+AppData.DIRECT1[ii][1];
				int targetId=model.jointMapChip_;
				int t1=-1;
				int t2=-1;
				if(CheckDataRange(deck, cx, cy)){
					MapChip check=mapChips[cy][cx];
					if(check!=null){
						t1=check.GetModel().jointMapChip_;
					}
					if(check!=null && check.CheckSpace() && check.groundModel_!=-1 ) {
						t2=apdat_.chipModels_[check.groundModel_].jointMapChip_;
					}
				}
				if(targetId!=t1 && targetId!=t2){
					frame|=1<<(ii);
				}
			}
			// When all neighbours match, the last frame of the joint model's sprite set is used.
			// Sprite ids of 1000 and above come from resHull_, indexed by id % 1000.
			if(frame==0 ){
				int modelId2=apdat_.chipModels_[model.jointMapChip_].seb_;
				ResourceManager resource=apdat_.resChip_;
				if(modelId2>=1000){
					resource=apdat_.resHull_;
				}
				return resource.seb[modelId2%1000].GetMaxFrame()-1;
			}else{
				return frame-1;
			}
		}

		/// <summary>
		/// マップチップの構築物を撤去する
		/// </summary>
		/// <param name="chip">マップチップ</param>
		public void Destruct(MapChip chip){
			Destruct(chip, false);
		}
		public void Destruct(MapChip chip, bool notEmpty){
			if(chip==null){
				return;
			}
			Building building=chip.GetBuilding();
			data.ChipModel model=chip.GetModel();
			MapChip[][] mapchips=GetDeckMapChips(chip.deck_);
			// Model 117 never refills emptied tiles.
			if(model.id_==117){
				notEmpty=false;
			}
			// Size and parent position are read before DestructEnd, which may clear the chip.
			int sx=model.sizeWidth_;
			int sy=model.sizeHeight_;
			int cx=chip.GetParent().xi_;
			int cy=chip.GetParent().yi_;
			int deck=chip.deck_;
			// For a building, the anchor chip (its mapchip_) is the reference for the neighbour
			// cleanup below.
			if(building!=null){
				chip=building.mapchip_;
			}
			int xx0=chip.xi_-(model.sizeWidth_-1);
			int yy0=chip.yi_-(model.sizeHeight_-1);
			// Undoes the neighbour changes Build made for flags 33554432 and 67108864 and for
			// model 142.
			if((model.Check(33554432))){
				for(int yy=0;yy<model.sizeHeight_;yy++){
					MapChip ui=mapchips[yy0+yy][xx0-1];
					if(ui!=null && ui.GetModelId()==108){
						if(ui.CheckBackground()){
							ui.DestructEnd(false);
						}
					}
				}
			}
			if((model.Check(67108864))){
				for(int xx=0;xx<model.sizeWidth_;xx++){
					MapChip ui=mapchips[yy0-1][xx0+xx];
					if(ui!=null && ui.GetModelId()==108){
						if(ui.CheckBackground()){
							ui.DestructEnd(false);
						}
					}
				}
			}
			if(model.id_==142 && model.id_==142 ){
				if(chip.GetFrame()==0){
					MapChip upperChip=mapchips[yy0][xx0-1];
					if(upperChip!=null && upperChip.GetModelId()==108){
						upperChip.SetFrame(7);
					}
				}else{
					MapChip upperChip=mapchips[yy0-1][xx0];
					if(upperChip!=null && upperChip.GetModelId()==108){
						upperChip.SetFrame(Map.STEP_Y);
					}
				}
			}
			if(building!=null){
				building.DestructEnd();
			}else{
				chip.DestructEnd();
			}
			// With notEmpty, each tile of the width × height area ending at the parent position
			// that is now empty gets ground model 26.
			if(notEmpty){
				for(int yy=0;yy<sx;yy++){
					for(int xx=0;xx<sy;xx++){
						int cx2=cx-yy;
						int cy2=cy-xx;
						if(mapchips[cy2][cx2].IsEmptyChip()){
							Build(26, deck, cx2, cy2, true);
						}
					}
				}
			}
			// Outside loading, link buildings and view data are invalidated and the offscreen
			// buffer is reset.
			if(!loading_){
				this.ChangeMapChip();
			}
		}

		/**
		 * スタートからゴールして、各マップチップがスタートからどこに移動すると距離が近くなるかを計算する
		 * @param deck	デッキ番号
		 * @param xi	スタート位置のタイル座標x
		 * @param yi	スタート位置のタイル座標y
		 */
		public RouteNode[][] GetRouteMapDFS2(int deck, int xi, int yi){
			return GetRouteMapDFS2(deck, xi, yi, int.MaxValue, null);
		}

		/**
		 * スタートからゴールして、各マップチップがスタートからどこに移動すると距離が近くなるかを計算する
		 * @param deckNo	デッキ番号
		 * @param xi	スタート位置のタイル座標x
		 * @param yi	スタート位置のタイル座標y
		 * @param max	探索する歩数の上限
		 * @param nodeMap	RouteNodeの2次元配列
		 */
		public RouteNode[][] GetRouteMapDFS2(int deckNo, int xi, int yi, int max, RouteNode[][] nodeMap) {
			MapChip[][] mapchips=GetDeckMapChips(deckNo);
			int w=GetWidthNum();
			int h=GetHeightNum();
			if(nodeMap==null) {
				if(routeMap_==null || routeMap_.Length!=h || routeMap_[0].Length!=w){
					routeMap_=JTool.MakeArray<RouteNode[][]>(new int[]{h, w});
				}
				nodeMap=routeMap_;
			}
			if(nodeMap[0][0]==null){
				for(int ii=0;ii<h;ii++){
					for(int jj=0;jj<w;jj++){
						nodeMap[ii][jj]=new RouteNode(jj, ii);
					}
				}
			}
			// Every node is reset because the grid is reused; only fromX_, cost_ and flag_ are
			// cleared.
			for(int ii=0;ii<h;ii++){ //初期化
				for(int jj=0;jj<w;jj++){
					nodeMap[ii][jj].fromX_=-1;
					nodeMap[ii][jj].cost_=int.MaxValue;
					nodeMap[ii][jj].flag_=0;
				}
			}
			nodeMap[yi][xi].cost_=0;
			nodeMap[yi][xi].flag_|=RouteNode.FLAG_FIX;
			int cost=1;
			routeQueueIndex_=0;
			routeQueue_[routeQueueIndex_]=nodeMap[yi][xi];
			routeQueueSize_=1;
			MapChip mapChip0=mapchips[yi][xi];
			Building build0=mapChip0.GetBuilding();
			// Breadth-first by layers: each pass of the outer loop handles exactly the nodes
			// queued in the previous pass, so a node's cost is its step count × 10. Nodes get
			// FLAG_FIX when first reached and are never relaxed again.
			while(routeQueueSize_>0){
				int siz=routeQueueSize_;
				for(int ii=0;ii<siz;ii++){
					RouteNode nu=routeQueue_[routeQueueIndex_];
					routeQueueIndex_=(routeQueueIndex_+1)%routeQueue_.Length;
					routeQueueSize_--;
					MapChip mapChip=mapchips[nu.y_][nu.x_];
					if(mapChip==null){
						continue;
					}
					for(int ll=0;ll<AppData.DIRECT1.Length;ll++){ // ４方位（ルート確認）
						// A value of -2 in the chip's own outward cost blocks the direction before
						// the destination is read.
						if(mapChip.neighborRouteCost_[0][ll]==-2){
							continue;
						}
						int x=nu.x_+AppData.DIRECT1[ll][0];
						int y=nu.y_+AppData.DIRECT1[ll][1];
						int moveCost;
						// Leaving the start chip, or any chip of the start chip's building, uses
						// the chip's own outward cost. Every other step uses the cost the
						// destination chip records for the opposite direction, (ll+2)%4.
						if(mapChip==mapChip0 || (build0!=null && build0==mapChip.building_)){
							moveCost=mapChip.neighborRouteCost_[0][ll];
						}else{
							moveCost=mapchips[y][x].neighborRouteCost_[0][(ll+2)%4];
						}
						if(moveCost<0){ // その経路が通達不能なら
							continue;
						}
						RouteNode target=nodeMap[y][x];
						if((target.flag_&RouteNode.FLAG_FIX)!=0){
							continue; // 最小コストが確定しているならスキップ
						}
						if(moveCost!=-1){
							target.fromX_=(sbyte)nu.x_;
							target.fromY_=(sbyte)nu.y_;
							target.cost_=cost*ONE_STEP_COST;
							target.flag_|=RouteNode.FLAG_FIX;
							routeQueue_[(routeQueueIndex_+routeQueueSize_)%routeQueue_.Length]=target;
							routeQueueSize_++;
						}else{
							target.flag_|=RouteNode.FLAG_FIX;
						}
					}
				}
				cost++;
				// max counts layers. With max 3 the loop stops after assigning costs 10 and 20, so
				// nodes two steps away are the farthest reached.
				if(cost>=max){
					break;
				}
			}
			// Without a caller-supplied grid this is routeMap_, which the next search overwrites.
			return nodeMap;
		}
		/**
		 * スタートからゴールして、各マップチップがスタートからどこに移動すると距離が近くなるかを計算する
		 * @param deck	デッキ番号
		 * @param xi	スタート位置のタイル座標x
		 * @param yi	スタート位置のタイル座標y
		 */
		public RouteNode[][] GetRouteMapDFS(int deck, int xi, int yi){
			return GetRouteMapDFS(deck, xi, yi, int.MaxValue, null);
		}

		/**
		 * スタートからゴールして、各マップチップがスタートからどこに移動すると距離が近くなるかを計算する
		 * @param deckNo	デッキ番号
		 * @param xi	スタート位置のタイル座標x
		 * @param yi	スタート位置のタイル座標y
		 * @param max	探索する歩数の上限
		 * @param nodeMap	RouteNodeの2次元配列
		 */
		public RouteNode[][] GetRouteMapDFS(int deckNo, int xi, int yi, int max, RouteNode[][] nodeMap) {
			MapChip[][] mapchips=GetDeckMapChips(deckNo);
			int w=GetWidthNum();
			int h=GetHeightNum();
			if(nodeMap==null) {
				if(routeMap_==null || routeMap_.Length!=h || routeMap_[0].Length!=w){
					routeMap_=JTool.MakeArray<RouteNode[][]>(new int[]{h, w});
				}
				nodeMap=routeMap_;
			}
			if(nodeMap[0][0]==null){
				for(int ii=0;ii<h;ii++){
					for(int jj=0;jj<w;jj++){
						nodeMap[ii][jj]=new RouteNode(jj, ii);
					}
				}
			}
			for(int ii=0;ii<h;ii++){ //初期化
				for(int jj=0;jj<w;jj++){
					nodeMap[ii][jj].fromX_=-1;
					nodeMap[ii][jj].cost_=int.MaxValue;
					nodeMap[ii][jj].flag_=0;
				}
			}
			nodeMap[yi][xi].cost_=0;
			nodeMap[yi][xi].flag_|=RouteNode.FLAG_FIX;
			int cost=1;
			routeQueueIndex_=0;
			routeQueue_[routeQueueIndex_]=nodeMap[yi][xi];
			routeQueueSize_=1;
			// The same layered search as GetRouteMapDFS2, but every step uses the current chip's
			// own outward cost, with no special case for the start building.
			while(routeQueueSize_>0){
				int siz=routeQueueSize_;
				for(int ii=0;ii<siz;ii++){
					RouteNode nu=routeQueue_[routeQueueIndex_];
					routeQueueIndex_=(routeQueueIndex_+1)%routeQueue_.Length;
					routeQueueSize_--;
					for(int ll=0;ll<AppData.DIRECT1.Length;ll++){ // ４方位（ルート確認）
						if(mapchips[nu.y_][nu.x_]==null){
							continue;
						}
						var moveCost=mapchips[nu.y_][nu.x_].neighborRouteCost_[0][ll];
						if(moveCost<0){ // その経路が通達不能なら
							continue;
						}
						int x=nu.x_+AppData.DIRECT1[ll][0];
						int y=nu.y_+AppData.DIRECT1[ll][1];
						RouteNode target=nodeMap[y][x];
						if((target.flag_&RouteNode.FLAG_FIX)!=0){
							continue; // 最小コストが確定しているならスキップ
						}
						if(moveCost!=-1){
							target.fromX_=(sbyte)nu.x_;
							target.fromY_=(sbyte)nu.y_;
							target.cost_=cost*ONE_STEP_COST;
							target.flag_|=RouteNode.FLAG_FIX;
							routeQueue_[(routeQueueIndex_+routeQueueSize_)%routeQueue_.Length]=target;
							routeQueueSize_++;
						}else{
							target.flag_|=RouteNode.FLAG_FIX;
						}
					}
				}
				cost++;
				if(cost>=max){
					break;
				}
			}
			return nodeMap;
		}

		/**
		 * aStar方式でルートを生成する
		 * @param deck	デッキ番号
		 * @param xi	スタート位置のタイル座標x
		 * @param yi	スタート位置のタイル座標y
		 */
		public RouteNode[][] GetRouteMap(int deck, int xi, int yi){
			return GetRouteMap(deck, xi, yi, -1, -1, -1, false);
		}

		/**
		 * aStar方式でルートを生成する
		 * @param deck	デッキ番号
		 * @param xi	スタート位置のタイル座標x
		 * @param yi	スタート位置のタイル座標y
		 * @param priorityDir	最初の一歩で優先する方向
		 */
		public RouteNode[][] GetRouteMap(int deck, int xi, int yi, int priorityDir){
			return GetRouteMap(deck, xi, yi, -1, -1, priorityDir, false);
		}

		/**
		 * aStar方式でルートを生成する
		 * @param deck	デッキ番号
		 * @param xi1	スタート位置のタイル座標x
		 * @param yi1	スタート位置のタイル座標y
		 * @param xi2	ゴール位置のタイル座標x
		 * @param yi2	ゴール位置のタイル座標y
		 */
		public RouteNode[][] GetRouteMap(int deck, int xi1, int yi1, int xi2, int yi2){
			return GetRouteMap(deck, xi1, yi1, xi2, yi2, -1, false);
		}

		/**
		 * aStar方式でルートを生成する
		 * @param deck	デッキ番号
		 * @param xi1	スタート位置のタイル座標x
		 * @param yi1	スタート位置のタイル座標y
		 * @param xi2	ゴール位置のタイル座標x
		 * @param yi2	ゴール位置のタイル座標y
		 * @param force	よけ可能なので、ブロックされていてもルート生成する
		 */
		public RouteNode[][] GetRouteMap(int deck, int xi1, int yi1, int xi2, int yi2, bool force){
			return GetRouteMap(deck, xi1, yi1, xi2, yi2, -1, force);
		}
		/**
		 * aStar方式でルートを生成する
		 * @param deck	デッキ番号
		 * @param xi1	スタート位置のタイル座標x
		 * @param yi1	スタート位置のタイル座標y
		 * @param xi2	ゴール位置のタイル座標x
		 * @param yi2	ゴール位置のタイル座標y
		 * @param priorityDir	最初の一歩で優先する方向
		 */
		public RouteNode[][] GetRouteMap(int deck, int xi1, int yi1, int xi2, int yi2, int priorityDir){
			return GetRouteMap(deck, xi1, yi1, xi2, yi2, priorityDir, false);
		}
		/**
		 * aStar方式でルートを生成する
		 * @param deck	デッキ番号
		 * @param xi1	スタート位置のタイル座標x
		 * @param yi1	スタート位置のタイル座標y
		 * @param xi2	ゴール位置のタイル座標x
		 * @param yi2	ゴール位置のタイル座標y
		 * @param priorityDir	最初の一歩で優先する方向
		 * @param force	よけ可能なので、ブロックされていてもルート生成する
		 */
		public RouteNode[][] GetRouteMap(int deck, int xi1, int yi1, int xi2, int yi2, int priorityDir, bool force){
			return GetRouteMap(deck, xi1, yi1, xi2, yi2, priorityDir, force, null);
		}
		public RouteNode[][] GetRouteMap(int deck, int xi1, int yi1, int xi2, int yi2, int priorityDir, bool force, int[] goal){
			// Without a caller array, the goal is written to a shared scratch array.
			if(goal==null){
				goal=getRouteMap_tmp;
			}
			try{
				// ゴールに到達できなかった場合は、ブロックされているマスを許して再探索する。
				RouteNode[][] ret=_getRouteMap(deck, xi1, yi1, xi2, yi2, priorityDir, goal);
				// The forced retry runs only when a goal was given and the first search did not
				// reach it. The retry lets through moves blocked in row 0 of neighborRouteCost_.
				if(force && xi2!=-1 && yi2!=-1 && goal[0]==-1){
					c3Type_=C3TYPE_FORCE;
					ret=_getRouteMap(deck, xi1, yi1, xi2, yi2, priorityDir, goal);
				}
				return ret;
			}finally{
				c3Type_=C3TYPE_DEFAULT;
			}
		}
		private RouteNode[][] _getRouteMap(int deck, int xi1, int yi1, int xi2, int yi2, int priorityDir, int[] goal) {
			MapChip[][] mapchips=GetDeckMapChips(deck);
			int w=GetWidthNum();
			int h=GetHeightNum();
			if(routeMap_==null || routeMap_.Length!=h || routeMap_[0].Length!=w){
				routeMap_=JTool.MakeArray<RouteNode[][]>(new int[]{h, w});
			}
			if(routeMap_[0][0]==null){
				for (int ii=0;ii<h;ii++){
					for (int jj=0;jj<w;jj++){
						routeMap_[ii][jj]=new RouteNode(jj, ii);
					}
				}
			}
			for (int ii=0;ii<h;ii++){ //初期化
				for (int jj=0;jj<w;jj++){
					RouteNode nu=routeMap_[ii][jj];
					nu.fromX_=-1;
					nu.cost_=nu.hcost_=int.MaxValue;
					nu.flag_=0;
				}
			}
			// min ends up as the smallest entry cost among the goal border tiles, or 0 when none
			// qualify. It is subtracted later when scoring goal tiles.
			int min=int.MaxValue;
			int goalX=0;
			int goalY=0;
			int goalW=1; // サイズ1なら1マスが対象になる
			int goalH=1;
			// The goal area is the parent chip's footprint padded by one tile on each side, with
			// the corners excluded. For a 1 × 1 parent at (5, 5) the box is 4..6 by 4..6. The
			// centre is always a goal, but each of the four edge tiles is a goal only if the
			// adjacent footprint tile has a non-negative cost toward it.
			if(xi2!=-1){
				MapChip goal2=deck_[deck].mapchips_[yi2][xi2];
				if(goal2!=null){
					goal2=goal2.GetParent();
					routeMap_[yi2][xi2].flag_|=RouteNode.FLAG_GOAL;
					goalW=3;
					goalH=3;
					if(goal2!=null) {
						data.ChipModel model=goal2.GetModel();
						goalW=model.sizeWidth_+2;
						goalH=model.sizeHeight_+2;
					}
					goalX=goal2.xi_-(goalW-2);
					goalY=goal2.yi_-(goalH-2);
					for (int ii=0;ii<goalH;ii++){
						for (int jj=0;jj<goalW;jj++){
							if( (ii==0 || ii==goalH-1) && (jj==0 || jj==goalW-1)){
								continue;
							}
							int cx=goalX+jj;
							int cy=goalY+ii;
							if(cy<0 || routeMap_.Length<=cy || cx<0 || routeMap_[cy].Length<=cx){
								continue;
							}
							if(1<=ii && ii<=goalH-2 && 1<=jj && jj<=goalW-2) {
								routeMap_[cy][cx].flag_|=RouteNode.FLAG_GOAL;
							}else{
								int flag=0;
								if(c3Type_==C3TYPE_FORCE){
									flag=1;
								}
								int dir=-1;
								// dir is the side of the box the tile lies on; the neighbour read
								// is one step back toward the footprint.
								if(jj==0) {
									dir=3;
								}else if(jj==goalW-1) {
									dir=1;
								}else if(ii==0) {
									dir=0;
								}else {
									dir=2;
								}
								MapChip neighbor=mapchips[cy+AppData.DIRECT1[(dir+2)%4][1]][cx+AppData.DIRECT1[(dir+2)%4][0]];
								int cost=-1;
								if(neighbor!=null){
									cost=neighbor.neighborRouteCost_[flag][dir];
								}
								if(cost>=0 && neighbor!=null){
									routeMap_[cy][cx].flag_|=RouteNode.FLAG_GOAL;
									// A side that is open in the normal cost row counts as cost 0.
									if(neighbor.neighborRouteCost_[0][dir]>=0){
										cost=0;
									}
									if(cost<min) {
										min=cost;
									}
								}
							}
						}
					}
					if(min==int.MaxValue){
						min=0;
					}
				}
			}
			routeMap_[yi1][xi1].cost_=0;
			routeMap_[yi1][xi1].hcost_=0;
			
			routeQueueIndex_=0;
			routeQueue_[routeQueueIndex_]=routeMap_[yi1][xi1];
			routeQueueSize_=1;
			
			bool firstHit=false;
			
			int nearHcost=int.MaxValue;
			RouteNode nearGoal=null;
			// If the start is already a goal, it becomes the first candidate, scored the same way
			// as the goal checks in the loop below.
			if((routeMap_[yi1][xi1].flag_&RouteNode.FLAG_GOAL)!=0) {
				RouteNode target=routeMap_[yi1][xi1];
				int goalDirCost=0;
				if(target.x_==goalX || target.x_==goalX+goalW-1 || target.y_==goalY || target.y_==goalY+goalH-1) {
					int goalDir=0;
					if(target.x_==goalX) {
						goalDir=1;
					}else if(target.y_==goalY) {
						goalDir=2;
					}else if(target.x_==goalX+goalW-1) {
						goalDir=3;
					}
					int mode=0;
					if(c3Type_==C3TYPE_FORCE){
						mode=1;
					}
					MapChip neighbor=mapchips[target.y_+AppData.DIRECT1[goalDir][1]][target.x_+AppData.DIRECT1[goalDir][0]];
					if(neighbor!=null && neighbor.neighborRouteCost_[0][(goalDir+2)%4]<0){
						goalDirCost=neighbor.neighborRouteCost_[mode][(goalDir+2)%4]-min;
					}
				}
				nearHcost=goalDirCost+target.cost_;
				nearGoal=target;
			}

			// Best-first loop: the queue is kept sorted by hcost_, so the head is the node with
			// the lowest estimate.
			while(routeQueueSize_>0){
				RouteNode target=routeQueue_[routeQueueIndex_];
				routeQueueIndex_=(routeQueueIndex_+1)%routeQueue_.Length;
				routeQueueSize_--;
				target.flag_&=~RouteNode.FLAG_QUEUE;
				target.flag_|=RouteNode.FLAG_FIX;
				if(target.cost_==int.MaxValue) { // 移動不可能のマスに到達したら打ち切り
					break;
				}
				if((target.flag_&RouteNode.FLAG_GOAL)!=0) {
					firstHit=true;
				}
				// Once any goal has been popped, the search ends as soon as the popped node's cost
				// is no lower than the best goal score so far.
				if(nearHcost<=target.cost_ && firstHit){ // もうこれ以上短い距離が見つからないなら打ち切り
					break;
				}
				for(int ii=0;ii<AppData.DIRECT3.Length;ii++){ // 周りのチップ
					MapChip mapChip=mapchips[target.y_][target.x_];
					if(mapChip==null){
						continue;
					}
					int cost=mapChip.neighborRouteCost_[0][AppData.DIRECT3_DIR[ii]];
					// In default mode a move must be open in both cost rows. In force mode only
					// row 1 counts, and its value becomes the step cost.
					if(cost<0 && c3Type_==C3TYPE_DEFAULT){
						continue;
					}
					cost=mapChip.neighborRouteCost_[1][AppData.DIRECT3_DIR[ii]];
					if(cost<0){
						continue;
					}
					int x=target.x_+AppData.DIRECT3[ii][0];
					int y=target.y_+AppData.DIRECT3[ii][1];
					// A turn adds 1 to the step cost. On the first step, the same penalty applies
					// to any direction other than priorityDir.
					if(target.fromX_!=-1){ // 来た方向から曲がると移動コストが加算される
						if ((x-target.x_)!=(target.x_-target.fromX_) || (y-target.y_)!=(target.y_-target.fromY_)) {
							cost++;
						}
					}else if(priorityDir!=-1 && AppData.DIRECT3_DIR[ii]!=priorityDir) { // 最初の一歩が優先方向でないと移動コストが加算される
						cost++;
					}
					int hcost=target.cost_+cost;
					int temp=0;
					if (xi2!=-1){ // ゴールが分かっているなら、残りの歩数のコストを加算してヒューリスティックスコストとする
						int dx=x-xi2;
						if(dx<0){dx=-dx;}
						int dy=y-yi2;
						if(dy<0){dy=-dy;}
						// Heuristic: Manhattan distance to the goal tile × 30, so 2 tiles across
						// and 1 down gives 90. hcost_ holds the cost plus this estimate.
						temp=(dx+dy)*ONE_STEP_COST*3;
					}
					RouteNode target2=routeMap_[y][x];

					// Equal estimates also replace the parent, so paths found later win ties.
					if (hcost+temp<=target2.hcost_) { // 移動可能
						target2.fromX_=target.x_;
						target2.fromY_=target.y_;
						
						target2.cost_=hcost;
						target2.hcost_=hcost+temp;
						// A goal tile on the box edge adds a penalty when its neighbour on that
						// edge is closed in row 0. The penalty is that neighbour's cost in the
						// active row minus min. The lowest scoring goal becomes nearGoal.
						if((target2.flag_ & RouteNode.FLAG_GOAL)!=0) { // ゴール方向から遠ざかってるとコストが発生する
							int nearGoalDirCost=0;
							if(target2.x_==goalX || target2.x_==goalX+goalW-1 || target2.y_==goalY || target2.y_==goalY+goalH-1) {
								int goalDir=0;
								if(target2.x_==goalX) {
									goalDir=1;
								}else if(target2.y_==goalY) {
									goalDir=2;
								}else if(target2.x_==goalX+goalW-1) {
									goalDir=3;
								}
								int mode=0;
								if(c3Type_==C3TYPE_FORCE){
									mode=1;
								}
								MapChip neighbor=mapchips[target2.y_+AppData.DIRECT1[goalDir][1]][target2.x_+AppData.DIRECT1[goalDir][0]];
								if(neighbor!=null && neighbor.neighborRouteCost_[0][(goalDir+2)%4]<0){
									nearGoalDirCost=neighbor.neighborRouteCost_[mode][(goalDir+2)%4]-min;
								}
							}

							nearGoalDirCost+=target2.cost_;
							if(nearGoalDirCost<nearHcost) {
								nearHcost=nearGoalDirCost;
								nearGoal=target2;
							}
						}
						
						if((target2.flag_&RouteNode.FLAG_QUEUE)==0) {
							//routeQueueIndex_~routeQueueIndex_+routeQueueSize_の間にhcost_順で挿入する
							int firstNotOkIndex=routeQueueSize_-1;
							for(;0<=firstNotOkIndex;firstNotOkIndex--) {
								RouteNode dtr=routeQueue_[(routeQueueIndex_+firstNotOkIndex)%routeQueue_.Length];
								if(target2.hcost_ >= dtr.hcost_) {
									break;
								}
								routeQueue_[(routeQueueIndex_+firstNotOkIndex+1)%routeQueue_.Length]=dtr;
							}
							routeQueue_[(routeQueueIndex_+firstNotOkIndex+1)%routeQueue_.Length]=target2;
							routeQueueSize_++;
							target2.flag_|=RouteNode.FLAG_QUEUE;
						}else{
							//既にキューにあるノードを、hcost_順の位置に並べ直す
							int firstOkIndex=0;
							for(;firstOkIndex<routeQueueSize_;firstOkIndex++){ // 挿入可能な位置をインデックスを検索
								RouteNode dtr=routeQueue_[(routeQueueIndex_+firstOkIndex)%routeQueue_.Length];
								if(target2.hcost_ <= dtr.hcost_) {
									break;
								}
							}
							int lastOkIndex=firstOkIndex;
							for(;lastOkIndex<routeQueueSize_;lastOkIndex++){ // 現在のマスを検索
								RouteNode dtr=routeQueue_[(routeQueueIndex_+lastOkIndex)%routeQueue_.Length];
								if(target2==dtr){
									break;
								}
							}
							for(int dIndex=lastOkIndex-1;firstOkIndex<=dIndex;dIndex--) {
								routeQueue_[(routeQueueIndex_+dIndex+1)%routeQueue_.Length]=routeQueue_[(routeQueueIndex_+dIndex)%routeQueue_.Length];
							}
							routeQueue_[(routeQueueIndex_+firstOkIndex)%routeQueue_.Length]=target2;
						}
					}
				}
			}

			// goal receives the chosen goal tile, or -1, -1 when no goal was reached. That tile is
			// also marked FLAG_LAST_GOAL in the returned grid.
			goal[0]=goal[1]=-1;
			if(nearGoal!=null) {
				nearGoal.flag_|=RouteNode.FLAG_LAST_GOAL;
				goal[0]=nearGoal.x_;
				goal[1]=nearGoal.y_;
			}
			return routeMap_;
		}
		
		/**
		 * 分かりやすく使い回しできる検索系の結果をキャッシュする機能
		 * @param flag
		 */
		public Building[] GetMapChips(int flag) {
			for(int ii=0;ii<cache_.Size();ii++){
				object[] arr=(object[])cache_.ElementAt(ii);
				if(((JInteger)arr[0]).IntValue()==flag) {
					return (Building[])arr[1];
				}
			}
			Vector temp=new Vector();
			for(int ii=0;ii<apdat_.chipModels_.Length;ii++){
				if(apdat_.chipModels_[ii]==null){
					continue;
				}
				if(apdat_.chipModels_[ii].Check(flag) == false) {
					continue;
				}
				for(int jj=0;jj<modelTable_[ii].Size();jj++){
					temp.AddElement(modelTable_[ii].ElementAt(jj));
				}
			}
			Building[] ret=apdat_.BuildingVectorToArray(temp);
			cache_.AddElement(new object[]{new JInteger(flag), ret});
			return ret;
		}

		/// <summary>
		/// Returns a new array on every call, unlike GetMapChips.
		/// </summary>
		public Building[] GetTypeMapChips(int type) {
			return apdat_.BuildingVectorToArray(modelTypeTable_[type]);
		}

		/// <summary>
		/// True only for an existing deck and a tile within its lot rectangle, edges included.
		/// </summary>
		public bool CheckLot(int deckNo, int xi, int yi) {
			if(deckNo<0 || deck_.Length <= deckNo){
				return false;
			}
			Deck deck=deck_[deckNo];
			return (deck.lotTop_<=yi && yi<=deck.lotBottom_ && deck.lotLeft_<=xi && xi<=deck.lotRight_);
		}

		/// <summary>
		/// False for a deck index outside deck_; otherwise a bounds check on that deck's grid.
		/// </summary>
		public bool CheckDataRange(int deck, int xi, int yi) {
			MapChip[][]	mapChips=GetDeckMapChips(deck);
			if(mapChips==null){
				return false;
			}
			return (0<=yi && yi<mapChips.Length && 0<=xi && xi<mapChips[yi].Length);
		}
		
		public void ClearCache(){
			cache_.RemoveAllElements();
		}

		/// <summary>
		/// 座標が指すマップチップを返します。
		/// </summary>
		/// <returns>The map chip.</returns>
		/// <param name="deck">デッキ</param>
		/// <param name="x">Ｘ座標</param>
		/// <param name="y">Ｙ座標</param>
		public MapChip GetMapChip(int deck, float x, float y) {
			// Any tile of a multi-tile building yields its parent chip; points off the grid give
			// null.
			int[] cells=GetCellLocation((int)x, (int)y);
			if(CheckDataRange(deck, cells[0], cells[1])){
				MapChip mapChip=deck_[deck].mapchips_[cells[1]][cells[0]];
				if(mapChip==null){
					return null;
				}
				return mapChip.GetParent();
			}
			return null;
		}
		/// <summary>
		/// 座標が指すマップチップを返します。
		/// </summary>
		/// <returns>The map chip.</returns>
		/// <param name="deck">デッキ</param>
		/// <param name="x">Ｘ座標</param>
		/// <param name="y">Ｙ座標</param>
		/// <param name="parent">親を返す</param>
		public MapChip GetMapChip(int deck, float x, float y, bool parent) {
			int[] cells=GetCellLocation((int)x, (int)y);
			if(CheckDataRange(deck, cells[0], cells[1])){
				MapChip mapChip=deck_[deck].mapchips_[cells[1]][cells[0]];
				if(mapChip==null){
					return null;
				}
				if(parent){
					return mapChip.GetParent();
				}else{
					return mapChip;
				}
			}
			return null;
		}
		/// <summary>
		/// 座標が指すマップチップの建造物を返す。
		/// </summary>
		/// <returns>
		/// 建造物。ない時はnull
		/// </returns>
		/// <param name='deck'>デッキ</param>
		/// <param name='x'>Ｘ座標</param>
		/// <param name='y'>Ｙ座標</param>
		public Building GetBuilding(int deck, float x, float y){
			MapChip mapChip=GetMapChip(deck, x, y);
			if(mapChip!=null) {
				return mapChip.GetBuilding();
			}
			return null;
		}

		public int GetStructVisitorNum(int deck, int xi, int yi){
			return GetStructVisitorNum(deck, xi, yi, null);
		}
		/// <summary>
		/// Always 0 here.
		/// </summary>
		public int GetStructVisitorNum(int deck, int xi, int yi, Human exclude){
			return 0;
		}
		public int GetBathVisitorNum(int deck, int xi, int yi, Human exclude){
			return 0;
		}

		/// <summary>
		/// 指定したデッキの高さを計算して返す
		/// </summary>
		/// <returns>高さ</returns>
		public int GetDeckHeight(int deck) {
			// Deck n is drawn 30 × n pixels higher; GetMapChipPosition subtracts this from the
			// isometric y.
			return DECK_HEIGHT*deck;
		}

		/**
		 * 基準のデッキのMapChipを返す
		 * @return
		 */
		public MapChip[][] GetDeckMapChips(){
			// save_.ints[37] holds the deck the view treats as current, called deckNo2 in
			// UpdateViewMapChip.
			return GetDeckMapChips(apdat_.save_.ints[37]);
		}

		/// <summary>
		/// 指定したデッキのMapChipが格納された配列を返す
		/// </summary>
		public MapChip[][] GetDeckMapChips(int deck){
			// Returns null for an index outside deck_.
			if(deck<0 || deck_.Length<=deck){
				return null;
			}
			return deck_[deck].mapchips_;
		}

		/**
		 * 見えているとは、底面が描画されているという意味で実際に見えているかどうかではない。
		 * 各DeckのMapChipに対し、画面に描画する必要があるかどうか(viewFlag_)を判定する。
		 */
		public void UpdateViewMapChip() {
			// Flags start at 0 on every deck, because the per-deck passes only classify chips
			// whose flags are still 0.
			for(int deckNo=0;deckNo<deck_.Length;deckNo++){
				Deck deck=deck_[deckNo];
				for(int yy=0;yy<deck.mapchips_.Length;yy++){
					for(int xx=0;xx<deck.mapchips_[yy].Length;xx++){
						if(deck.mapchips_[yy][xx]!=null){
							deck.mapchips_[yy][xx].viewFlag_=0; // 描画フラグを初期化する
						}
					}
				}
			}
			long t=0;
			t=JSystem.CurrentTimeMillis();
			int mode=apdat_.save_.ints[45];
			// Decks are handled from the highest index down. The full pass may already set flags
			// on lower-index decks, and those chips then keep them.
			for(int deckNo=deck_.Length-1;deckNo>=0;deckNo--){
				// Ships, and view modes 3 and 4, use the full pass with decks, stairwells and
				// handrails; other port views use the simpler UpdateViewMapChip2.
				if(type_==Map.TYPE_SHIP || mode==3 || mode==4){
					UpdateViewMapChip(deckNo);
				}else{
					UpdateViewMapChip2(deckNo);
				}
			}
			// Elapsed milliseconds of the three stages go to apdat_.time_[0], [1] and [2].
			apdat_.time_[0]=(int)(JSystem.CurrentTimeMillis()-t);
			
			t=JSystem.CurrentTimeMillis();
			viewMapChipTable_=JTool.MakeArray<MapChip[][][]>(new int[]{viewMapChips_.Length, viewMapChips_[0].Length});
			for(int ii=0;ii<viewMapChips_.Length;ii++){
				for(int jj=0;jj<viewMapChips_[ii].Length;jj++){
					Vector vec=viewMapChips_[ii][jj];
					// Walks each list backwards, so removals don't shift entries not yet visited.
					// Chips with none of the bits in 502 (2, 4, 16, 32, 64, 128, 256) are dropped,
					// and inserted_ is cleared for the next pass.
					for(int kk=vec.Size()-1;kk>=0;kk--){
						MapChip mc=(MapChip)vec.ElementAt(kk);
						if((mc.viewFlag_&502)==0){
							vec.RemoveElementAt(kk);
						}
						if((mc.viewFlag_ & 1)!=0){
							// For models 116 and 117 with bit 1, the chip at row 0, column 2 of
							// the building also gets bit 1.
							if(mc.GetModelId()==116 || mc.GetModelId()==117){
								mc.GetBuilding().mapchips_[0][2].viewFlag_|=1;
							}
						}
						mc.inserted_=false; // 挿入フラグを初期化する
					}
					viewMapChipTable_[ii][jj]=new MapChip[vec.Size()];
					for(int kk=0;kk<viewMapChipTable_[ii][jj].Length;kk++){
						viewMapChipTable_[ii][jj][kk]=(MapChip)vec.ElementAt(kk);
					}
					viewMapChips_[ii][jj].RemoveAllElements();
				}
			}
			apdat_.time_[1]=(int)(JSystem.CurrentTimeMillis()-t);
			
			t=JSystem.CurrentTimeMillis();
			UpdateDrawMapChips();
			apdat_.time_[2]=(int)(JSystem.CurrentTimeMillis()-t);
			if(type_==TYPE_SHIP){
				// On a ship, tile (12, 1) of the open deck always gets bit 1.
				deck_[GetOpenDeck()].mapchips_[1][12].viewFlag_|=1;
			}
			invalidViewInfo_=false;
		}
		private void UpdateViewMapChip(int deckNo) {
			// canSeeDeck2 (save_.ints[10] == 1) decides whether chips on lower-index decks seen
			// through stairwells get full flags or only bit 4.
			bool canSeeDeck2=apdat_.save_.ints[10]==1;
			int deckNo2=apdat_.save_.ints[37];
			Deck deck=deck_[deckNo];
			MapChip[][] mapchips=deck.mapchips_;
			int open=GetOpenDeck();
			for(int yy=0;yy<mapchips.Length;yy++){
				for(int xx=0;xx<mapchips[yy].Length;xx++){
					MapChip mapChip=mapchips[yy][xx];
					if(mapChip==null) {
						continue;
					}
					bool foundationUnder=false; // 基礎の判定

					// Chips already flagged by a higher-index deck's stairwell scan skip
					// classification. Otherwise the bits depend on the map type and on this deck's
					// position relative to the current deck (deckNo2) and the open deck.
					if(mapChip.viewFlag_==0){
						bool back=mapChip.CheckBackground();
						if(type_==TYPE_PORT){
							if(mapChip.Check(2) || back){
								mapChip.viewFlag_|=5;
							}else{
								mapChip.viewFlag_|=3;
							}
						}else if(deckNo2<deckNo){ // 見ているデッキより上のフロア
							if(back){
								mapChip.viewFlag_|=4;
							}
						}else if(deckNo2==deckNo){ // 見ているデッキ
							if(back){
								mapChip.viewFlag_|=4;
							}
							if((mapChip.Check(1048576)) && (!mapChip.Check(2097152))){
								foundationUnder=true;
							}else if(mapChip.Check(2)){
								if(mapChip.GetModelId()==1 && mapChip.GetFrame()%2==0){
									mapChip.viewFlag_|=3;
								}else{
									mapChip.viewFlag_|=5;
								}
							}else{
								mapChip.viewFlag_|=3;
							}
						}else if(deckNo<open){
							if(!back){
								mapChip.viewFlag_|=4;
							}
						}else if(mapChip.Check(1048576)){
							if(!back){
								if(mapChip.GetModelId()==115 && mapChip.GetFrame()==0 && canSeeDeck2){
									mapChip.viewFlag_|=3;
								}else{
									mapChip.viewFlag_|=5;
								}
							}else{
								foundationUnder=true;
							}
						}else if(viewMapChips_[yy][xx].Size()==0 && open<=deckNo){
							if(mapChip.Check(2) || back || mapChip.IsEmptyChip()){
								mapChip.viewFlag_|=5;
							}else{
								mapChip.viewFlag_|=3;
							}
						}
					}
					// foundationUnder lets an unflagged chip through this block. A non-child chip
					// carrying bit 4 has bit 2 switched off, and child chips lose bits 2 and 4
					// after insertion.
					if(mapChip.viewFlag_!=0 || foundationUnder){
						if(!mapChip.IsEmptyChip()){
							if(!mapChip.CheckChild() && (mapChip.viewFlag_&4)!=0) {
								mapChip.viewFlag_=BitUtil.Off(mapChip.viewFlag_, (short)2);
							}
							// Bit 16 marks a ground layer to draw under a space chip, except
							// ground model 126, and model 142 on decks above the current one.
							if(mapChip.CheckSpace() && mapChip.groundModel_!=-1 && mapChip.groundModel_!=126){
								if(!(mapChip.GetModelId()==142 && deckNo2<deckNo)){
									mapChip.viewFlag_|=16;
								}
							}

							// Visible chips on the current deck also get bit 1024.
							if(deckNo2==deckNo && (mapChip.viewFlag_&1)!=0){
								mapChip.viewFlag_|=1024;
							}
							
							if(mapChip.viewFlag_!=0 && (!mapChip.inserted_)){
								AddViewMapChip(mapChip, xx, yy);
							}
							if(mapChip.CheckChild()){
								mapChip.viewFlag_=BitUtil.Off(mapChip.viewFlag_, (short)6);
							}
						}
					}
					if(type_==TYPE_PORT){ // 手すりは船にだけ必要
						continue;
					}
					if(mapChip.viewFlag_==0){ // 何も描画しないなら手すり関係なし
						continue;
					}
					// Handrails are checked only on ship chips that are visible, carry flag
					// 4194304 and lie inside the hull. The chip's deck must also lie between the
					// open deck and the current deck, and deck 0 is excluded.
					if(!mapChip.Check(4194304)){
						continue;
					}
					if(!deck.CheckShipInside(xx, yy)){ // ハル内でないなら関係なし
						continue;
					}
					if(deckNo==0 || deckNo2<deckNo){
						continue;
					}
					if(deckNo<open){
						continue;
					}
					if(mapChip.Check(4194304)){
						// Each neighbour lacking flag 4194304 adds that direction's handrail bit.
						// Model 117 neighbours never do. Model 1 neighbours, or model 6 next to a
						// model 117 chip, add the left or right bit only when their frame parity
						// allows it.
						for(int ii=0;ii<HANDRAIL.Length;ii++){
							int xi=mapChip.xi_+HANDRAIL[ii][0];
							int yi=mapChip.yi_+HANDRAIL[ii][1];
							if(!CheckDataRange(deckNo, xi, yi)){
								continue;
							}
							MapChip neighbor=mapchips[yi][xi];
							if(neighbor==null || neighbor.Check(4194304)){
								continue;
							}
							int neighborModelId=neighbor.GetModelId();
							if(neighborModelId==117){
								continue;
							}
							if(neighborModelId==1 || (mapChip.GetModelId()==117 && neighborModelId==6)){
								if(ii==3 && neighbor.GetFrame()%2==1){
									continue;
								}
								if(ii==2 && neighbor.GetFrame()%2==0){
									continue;
								}
							}
							mapChip.viewFlag_|=(short)HANDRAIL[ii][2];
						}
						if((mapChip.viewFlag_&480)!=0 && (!mapChip.inserted_)){
							AddViewMapChip(mapChip, xx, yy);
						}
					}
					// Only the first chip listed for this tile starts the scan into lower-index
					// decks. Each deck further down shifts the probe diagonally by (29 × n) / 21
					// tiles: 1 for the next deck, 2 for two decks down, 4 for three.
					if(viewMapChips_[yy][xx].Size()==0 || viewMapChips_[yy][xx].FirstElement()==mapChip){
						// 上位のデッキのマップチップを調べて、描画対象にする
						int upperSteps=0;
						for(int yy2=deckNo-1;0<=yy2;yy2--){
							upperSteps+=29;
							bool findWallBack=false;
							MapChip[][]	mapChips2=deck_[yy2].mapchips_;
							for(int ii=0;ii<STAIRWELL_CHECK.Length;ii++){
								int xx2=mapChip.xi_-upperSteps/SIZE_H+STAIRWELL_CHECK[ii][0];
								int yy3=mapChip.yi_-upperSteps/SIZE_H+STAIRWELL_CHECK[ii][1];
								if(xx2<0 || yy3<0 || mapChips2.Length<=yy3 || mapChips2[yy3].Length<=xx2 || mapChips2[yy3][xx2]==null || mapChips2[yy3][xx2].viewFlag_!=0){
									continue;
								}
								if(!mapChips2[yy3][xx2].GetModel().checkHeight_ && STAIRWELL_CHECK[ii][2]==1){
									continue;
								}
								Building building=mapChips2[yy3][xx2].GetBuilding();
								if(canSeeDeck2){
									if(building!=null){
										mapChips2[yy3][xx2].viewFlag_|=1;
										if(deckNo2==mapChips2[yy3][xx2].deck_){
											mapChips2[yy3][xx2].viewFlag_ |= 1024;
										}
										MapChip mapChip2=building.mapchip_;
										mapChips2[mapChip2.yi_][mapChip2.xi_].viewFlag_|=5;
										if(deckNo2==mapChips2[mapChip2.yi_][mapChip2.xi_].deck_){
											mapChips2[mapChip2.yi_][mapChip2.xi_].viewFlag_ |= 1024;
										}
										if(!mapChips2[mapChip2.yi_][mapChip2.xi_].inserted_){
											AddViewMapChip(mapChips2[mapChip2.yi_][mapChip2.xi_], mapChip2.xi_, mapChip2.yi_);
										}
									}else{
										// 地面そのものの場合
										mapChips2[yy3][xx2].viewFlag_|=5;
										if(!mapChips2[yy3][xx2].IsEmptyChip() && !mapChips2[yy3][xx2].inserted_){
											AddViewMapChip(mapChips2[yy3][xx2], xx2, yy3);
										}
									}
								}else{
									if(building!=null){
										MapChip mapChip2=building.mapchip_;
										mapChips2[mapChip2.yi_][mapChip2.xi_].viewFlag_|=4;
										if(!mapChips2[mapChip2.yi_][mapChip2.xi_].inserted_){
											AddViewMapChip(mapChips2[mapChip2.yi_][mapChip2.xi_], mapChip2.xi_, mapChip2.yi_);
										}
									}else{
										mapChips2[yy3][xx2].viewFlag_|=4;
										if(!mapChips2[yy3][xx2].IsEmptyChip() && !mapChips2[yy3][xx2].inserted_){
											AddViewMapChip(mapChips2[yy3][xx2], xx2, yy3);
										}
									}
								}
								if(ii==0){
									findWallBack=mapChips2[yy3][xx2].Check(4194304);
								}
							}
							if(!findWallBack){ // 見つからなかったら、上位マスをチェックせず終了
								break;
							}
						}
					}
				}
			}
			// Empty chips keep their flags only if a handrail bit was set.
			for(int yy=0;yy<mapchips.Length;yy++){
				for(int xx=0;xx<mapchips[yy].Length;xx++){
					MapChip mapChip=mapchips[yy][xx];
					if(mapChip==null || !mapChip.IsEmptyChip() || (mapChip.viewFlag_&480)!=0){
						continue;
					}
					mapChip.viewFlag_=0;
				}
			}
		}
		/// <summary>
		/// inserted_ stops a chip from being listed twice in one pass. Chips outside the ship's
		/// indoor area also get bits 512 and 1024.
		/// </summary>
		private void AddViewMapChip(MapChip mc, int xi, int yi) {
			if(mc==null){
				return;
			}
			viewMapChips_[yi][xi].AddElement(mc);
			mc.inserted_=true;
			if(!mc.map_.deck_[mc.deck_].CheckShipIndoor(mc.xi_, mc.yi_)){
				mc.viewFlag_|=1536;
			}
		}
		/// <summary>
		/// Lists every non-empty chip of the deck, except child chips without a ground bit on a
		/// ship map. It then sets bits 1 and 1024 on every non-empty chip.
		/// </summary>
		private void UpdateViewMapChip2(int deckNo) {
			Deck deck=deck_[deckNo];
			MapChip[][] mapChips=deck.mapchips_;
			for(int yy=0;yy<mapChips.Length;yy++){
				for(int xx=0;xx<mapChips[yy].Length;xx++){
					MapChip mapChip=mapChips[yy][xx];
					if(mapChip == null || mapChip.IsEmptyChip()){
						continue;
					}
					if(mapChip.CheckSpace() && mapChip.groundModel_!=-1 && mapChip.groundModel_!=126){
						mapChip.viewFlag_|=16;
					}
					if(type_==TYPE_PORT){
						mapChip.viewFlag_|=512;
					}
					if(!mapChip.CheckChild()){
						mapChip.viewFlag_|=2;
					}
					if(mapChip.viewFlag_!=0){
						AddViewMapChip(mapChip, xx, yy);
					}
					mapChip.viewFlag_|=1025;
				}
			}
		}
		/**
		 * レイヤー構造ダミーで埋めたデッキの数を返します。
		 * @return
		 */
		public int GetDummyDeckNum() {
			// Ships count 3 such decks and ports 1; GetOpenDeck returns the same value.
			if(type_==TYPE_SHIP){
				return 3;
			}else{
				return 1;
			}
		}

		public int GetOpenDeck() {
			return GetDummyDeckNum();
		}

		/**
		 * gangway_を通って行くマップに伸びるデッキの高さを返す
		 */
		public int GetGangwayHeight() {
			return gangWayHeight_;
		}

		/**
		 * 各mapchipが隣接するmapchipをキャッシュする
		 */
		public void UpdateNeighborChips() {
			for(int di=0; di<deck_.Length; di++){
				MapChip[][]	gamemap=deck_[di].mapchips_;
				for(int yy=0;yy<gamemap.Length;yy++){
					for(int xx=0;xx<gamemap[yy].Length;xx++){
						if(gamemap[yy][xx]!=null) {
							gamemap[yy][xx].UpdateNeighborChips();
						}
					}
				}
			}
		}
		public void UpdateNeighborChips(int deck) {
			MapChip[][]	gamemap=deck_[deck].mapchips_;
			for(int yy=0;yy<gamemap.Length;yy++){
				for(int xx=0;xx<gamemap[yy].Length;xx++){
					if(gamemap[yy][xx]!=null) {
						gamemap[yy][xx].UpdateNeighborChips();
					}
				}
			}
		}
		public void UpdateNeighborRouteCost() {
			for(int di=0; di<deck_.Length; di++){
				MapChip[][]	gamemap=deck_[di].mapchips_;
				for(int yy=0;yy<gamemap.Length;yy++){
					for(int xx=0;xx<gamemap[yy].Length;xx++){
						if(gamemap[yy][xx]!=null) {
							gamemap[yy][xx].UpdateNeighborRouteCost();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Resets the count once, then appends each deck in index order.
		/// </summary>
		public void UpdateDrawMapChips() {
			drawMapChipCount_=0;
			for(int di=0; di < deck_.Length; di++){
				UpdateDrawMapChips(di);
			}
		}

		public void UpdateDrawMapChips(int deckNo) {
			MapChip[][]	gamemap=deck_[deckNo].mapchips_;
			int begin=0;
			int end=0;
			int beginChildGround=0;
			for(int yy=0;yy<gamemap.Length;yy++){
				for(int xx=0;xx<gamemap[yy].Length;xx++){
					MapChip mapChip=gamemap[yy][xx];
					if(mapChip==null) {
						continue;
					}
					// Child chips are left out of the ordering; those with a ground bit are
					// collected and appended after it.
					if(mapChip.CheckChild()){
						if((mapChip.viewFlag_&16)!=0) {
							updateDrawMapChips_childGround[beginChildGround]=mapChip;
							beginChildGround++;
						}
						continue;
					}
					// depth_ first serves as a counter of the neighborChips_[0] entries still to
					// be placed; chips with none start the queue.
					mapChip.depth_=mapChip.neighborChips_[0].Length;
					if(mapChip.depth_==0){
						updateDrawMapChips_stack[end]=mapChip;
						end=(end+1)%updateDrawMapChips_stack.Length;
					}
				}
			}
			// Topological order: each popped chip gets its final depth_ key, type × 1,000,000,000
			// + deck × 50,000,000 + order × 40,000. For example, the third chip on port deck 2
			// gets 1,100,120,000. The chip then lowers the counters of its neighborChips_[1],
			// queueing those that reach 0. Only chips with a bit of 502 are appended for drawing.
			int drawOrder=1;
			// 奥のマップチップから順に取り出し、処理済みになったら隣接チップの奥行きを-1して、0ならそのマップチップを積む
			while(begin!=end){
				MapChip mapChip=updateDrawMapChips_stack[begin];
				begin=(begin+1)%updateDrawMapChips_stack.Length;
				mapChip.depth_=type_*1000000000+deckNo*50000000+drawOrder*40000;
				if((mapChip.viewFlag_&502)!=0){
					drawMapChips_[drawMapChipCount_]=mapChip;
					drawMapChipCount_++;
				}
				for(int ii=0;ii<mapChip.neighborChips_[1].Length;ii++){
					MapChip neighbor=mapChip.neighborChips_[1][ii];
					if(neighbor==null) {
						continue;
					}
					neighbor.depth_--;
					if(neighbor.depth_<=0){
						updateDrawMapChips_stack[end]=neighbor;
						end=(end+1)%updateDrawMapChips_stack.Length;
					}
				}
				drawOrder++;
			}
			// 建造物の上側にある地面の描画要求をdrawMapChips_に加える
			for(int ii=0;ii<beginChildGround;ii++){
				MapChip mapChip=updateDrawMapChips_childGround[ii];
				Building building=mapChip.GetBuilding();
				drawMapChips_[drawMapChipCount_]=mapChip;
				drawMapChipCount_++;
				// The ground takes its building anchor's depth, so it sorts together with its
				// building.
				mapChip.depth_=building.mapchip_.depth_;
			}
		}

		/**
		 *  リンクを意識する必要がある建物の形を変える情報を最新化する。
		 */
		public void UpdateLinkBuildings() {
			// Marks every building with flag 8388608 so its link information is rebuilt.
			Building[] buildings=GetMapChips(8388608);
			for(int ii=0;ii<buildings.Length;ii++){
				buildings[ii].invalidLinkInfo_=true;
			}
		}

		/// <summary>
		/// Called after map edits: link info, view data and the offscreen buffer are all
		/// invalidated.
		/// </summary>
		public void ChangeMapChip() {
			UpdateLinkBuildings();
			invalidViewInfo_=true;
			apdat_.frmGame_.ResetOffscreen();
		}
		
		/// <summary>
		/// 描画オフセットを返します。
		/// </summary>
		/// <returns>The offset.</returns>
		public int[] GetOffset() {
			return offset_;
		}

		/// <summary>
		/// 描画オフセットを更新します。
		/// </summary>
		public void UpdateOffset() {
			// Ships scroll horizontally by save_.ints[56]. Ports derive both offsets from the ship
			// map's width and gangway links, plus save_.ints[43] and [44]. portHeightDifference is
			// the port link row minus (ship link row − ship gangway height) plus 3, and each unit
			// moves the port 22 px across and 11 px up.
			if(type_==TYPE_SHIP){
				offset_[0]=-apdat_.save_.ints[56];
				offset_[1]=0;
			}else{
				int[] gangWayLinks=apdat_.maps_[TYPE_PORT].gangWayLink_[0];
				int portHeightDifference=gangWayLinks[GANGWAYLINK_Y]-(apdat_.maps_[TYPE_SHIP].gangWayLink_[0][GANGWAYLINK_Y]-apdat_.maps_[TYPE_SHIP].GetGangwayHeight())+2+1;
				offset_[0]=apdat_.maps_[TYPE_SHIP].GetWidthNum()*STEP_X-STEP_X-apdat_.save_.ints[43]+portHeightDifference*STEP_X-STEP_X+apdat_.save_.ints[44];
				offset_[1]=apdat_.maps_[TYPE_SHIP].GetWidthNum()*STEP_Y-STEP_Y+apdat_.save_.ints[43]/2-portHeightDifference*STEP_Y-STEP_Y+apdat_.save_.ints[44]/2;
			}
		}

		/// <summary>
		/// 画面位置からタイル座標を返す。
		/// </summary>
		/// <returns>タイル座標（配列0がＸ座標。配列1がＹ座標。）</returns>
		/// <param name="x">Ｘ座標</param>
		/// <param name="y">Ｙ座標</param>
		public int[] GetCellLocation(int x, int y) {
			getCellLocation_tmp[0]=x+y*STEP_X/STEP_Y-STEP_X+100*STEP_X;
			getCellLocation_tmp[1]=y-x*STEP_Y/STEP_X+STEP_Y+100*STEP_Y;
			getCellLocation_tmp[0]=(getCellLocation_tmp[0]/STEP_X-100)/2;
			getCellLocation_tmp[1]=(getCellLocation_tmp[1]/STEP_Y-100)/2;
			return getCellLocation_tmp;
		}
		
		/// <summary>
		/// 指定職種の乗組員を返す
		/// </summary>
		/// <returns>乗組員。いない場合はnull</returns>
		/// <param name="workType">職種</param>
		public Human GetWorker(int workType) {
			// Only the first list is searched, and only humans with type_ 0.
			for(int ii=0;ii<humans_[0].Size();ii++){
				Human human=(Human)humans_[0].ElementAt(ii);
				if(human.type_==0 && human.workType_==workType){
					return human;
				}
			}
			return null;
		}

		/// <summary>
		/// Refreshes the footprint plus a one-tile ring, minus its corners and clipped to the grid.
		/// A 2 × 1 footprint at (4, 6) touches x 3 to 6 and y 5 to 7: 12 tiles less 4 corners, so 8
		/// chips.
		/// </summary>
		public void UpdateNeighborRouteCost(int deck, int x, int y, int w, int h) {
			x--;
			y--;
			w+=2;
			h+=2;
			MapChip[][] mapChips=deck_[deck].mapchips_;
			for(int yy=y;yy<y+h;yy++){
				for(int xx=x;xx<x+w;xx++){
					if(yy<0 || mapChips.Length<=yy || xx<0 || mapChips[yy].Length<=xx){
						continue;
					}
					if( (yy==y || yy==y+h-1) && (xx==x || xx==x+w-1)){
						continue;
					}
					if(mapChips[yy][xx]!=null){
						mapChips[yy][xx].UpdateNeighborRouteCost();
					}
				}
			}
		}
		
		/// <summary>
		/// ルートマップの移動方向、コストをキャッシュに変換する。容量を小さくするためにSByte配列化も行う
		/// </summary>
		/// <returns>キャッシュ</returns>
		/// <param name="routeMap">ルートマップ</param>
		public sbyte[] ConvertToCache(RouteNode[][] routeMap) {
			sbyte[] cache=new sbyte[routeMap.Length*routeMap[0].Length*2];
			int index=0;
			for(int yy=0;yy<routeMap.Length;yy++){
				for(int xx=0;xx<routeMap[yy].Length;xx++){
					RouteNode node=routeMap[yy][xx];
					// Direction code: 0 for a parent above, 2 below, 3 left, 1 right, -1 none,
					// checked in that order.
					sbyte x=-1;
					if(node.fromY_==yy-1) { // 上方向
						x=0;
					}else if(node.fromY_==yy+1) { //  下方向
						x=2;
					}else if(node.fromX_==xx-1) { //  左方向
						x=3;
					}else if(node.fromX_==xx+1) { //  右方向
						x=1;
					}
					// Cost in whole steps, capped at 127, with -128 for unreached nodes; 250
					// becomes 25 and 2000 becomes 127.
					sbyte y=-128;
					if(node.cost_<int.MaxValue){
						y=(sbyte)AppData.ClampMax(node.cost_/ONE_STEP_COST, 0x7f);
					}
					cache[index++]=x;
					cache[index++]=y;
				}
			}
			return cache;
		}
		/// <summary>
		/// キャッシュからルートマップを作る。
		/// </summary>
		/// <param name="cache">キャッシュ</param>
		public void ConvertFromCache(sbyte[] cache) {
			// Writes into routeMap_, which must already exist at the size the cache was made from.
			// Costs come back as steps × 10, so any remainder dropped in ConvertToCache stays
			// lost. Every node gets FLAG_QUEUE.
			int index=0;
			for(int yy=0;yy<routeMap_.Length;yy++){
				for(int xx=0;xx<routeMap_[yy].Length;xx++){
					RouteNode node=routeMap_[yy][xx];
					sbyte x=cache[index++];
					sbyte y=cache[index++];
					node.cost_=int.MaxValue;
					if(y!=-128){
						node.cost_=y*ONE_STEP_COST;
					}
					node.fromX_=(sbyte)xx;
					node.fromY_=(sbyte)yy;
					node.flag_=RouteNode.FLAG_QUEUE;
					if(x==0) { // 上方向
						node.fromY_--;
					}else if(x==1) { //  右方向
						node.fromX_++;
					}else if(x==2) { //  下方向
						node.fromY_++;
					}else if(x==3) { //  左方向
						node.fromX_--;
					}else {
						node.fromY_=node.fromX_=-1;
					}
				}
			}
		}

		/// <summary>
		/// Removes this map's humans from the app-wide list as well, then disposes the decks
		/// (leaving null slots) and the buildings.
		/// </summary>
		public void Dispose() {
			for(int ii=0;ii<allHumans_.Size();ii++){
				Human human=(Human)allHumans_.ElementAt(ii);
				human.Dispose();
				apdat_.allHumans_.RemoveElement(allHumans_.ElementAt(ii));
			}
			allHumans_.RemoveAllElements();
			for(int ii=0;ii<humans_.Length;ii++){
				humans_[ii].RemoveAllElements();
			}
			for(int ii=0;ii<deck_.Length;ii++){
				deck_[ii].Dispose();
				deck_[ii]=null;
			}
			for(int ii=0;ii<buildings_.Size();ii++){
				Building building=(Building)buildings_.ElementAt(ii);
				building.Dispose();
			}
			buildings_.RemoveAllElements();
			updateBuildings_.RemoveAllElements();
		}

		/// <summary>
		/// One cell of a route grid. cost_ is the cost from the start, hcost_ is that cost plus the
		/// heuristic (only _getRouteMap sets it), and fromX_/fromY_ is the previous cell or -1.
		/// Coordinates are sbyte, so they must stay within 0 to 127.
		/// </summary>
		public class RouteNode{
			/// <summary>
			/// Bit flags: FIX means settled, QUEUE in the search queue, GOAL inside the goal area,
			/// LAST_GOAL the chosen goal.
			/// </summary>
			public const sbyte FLAG_FIX=1;
			public const sbyte FLAG_QUEUE=2;
			public const sbyte FLAG_GOAL=4;
			public const sbyte FLAG_LAST_GOAL=8;
			public const sbyte FLAG_NEIGHBOR=16;
			public int cost_;
			public int hcost_;
			public sbyte x_;
			public sbyte y_;
			public sbyte fromX_;
			public sbyte fromY_;
			public sbyte flag_;

			public RouteNode(int x, int y){
				cost_=int.MaxValue;
				hcost_=int.MaxValue;
				x_=(sbyte)x;
				y_=(sbyte)y;
				fromX_=-1;
				fromY_=-1;
				flag_=0;
			}
		}

		/// <summary>
		/// Returns the first building of the model whose gangwayType_ matches, or null;
		/// GetGangwayChip returns that building's anchor chip instead.
		/// </summary>
		public Building GetGangway(int modelId, int gangwayType){
			for(int ii=0;ii<modelTable_[modelId].Size();ii++){
				Building building=(Building)modelTable_[modelId].ElementAt(ii);
				if(building.gangwayType_==gangwayType){
					return building;
				}
			}
			return null;
		}

		public MapChip GetGangwayChip(int modelId, int gangwayType){
			for(int ii=0;ii<modelTable_[modelId].Size();ii++){
				Building building=(Building)modelTable_[modelId].ElementAt(ii);
				if(building.gangwayType_==gangwayType){
					return building.mapchip_;
				}
			}
			return null;
		}

		public void InvalidateLinkBuildings() {
			for(int ii=0;ii<deck_.Length;ii++){
				InvalidateLinkBuildings(ii);
			}
		}
		public void InvalidateLinkBuildings(int deck){
			Building[] links=deck_[deck].GetMapChips(8388608);
			for(int ii=0;ii<links.Length;ii++){
				links[ii].invalidLinkInfo_=true;
			}
		}

		/// <summary>
		/// Buckets are 44 × 36 pixels over the view rectangle, rounded up, so a view 500 pixels
		/// wide gives (500 + 43) / 44 = 12 columns. This reads viewW_, viewH_ and drawMapChips_, so
		/// it needs UpdateViewRange and UpdateDrawMapChips to have run.
		/// </summary>
		public void CreateBspList() {
			int length=(viewW_ + BSP_WIDTH - 1) / BSP_WIDTH;
			int height=(viewH_ + BSP_HEIGHT - 1) / BSP_HEIGHT;
			bspList_=JTool.MakeArray<Vector[][]>(new int[]{height, length});
			for(int yy=0;yy<bspList_.Length;yy++){
				for(int xx=0;xx<bspList_[yy].Length;xx++){
					bspList_[yy][xx]=new Vector();
				}
			}
			for(int ii=0;ii<drawMapChipCount_;ii++){
				RegistBsp(drawMapChips_[ii]);
			}
		}

		/// <summary>
		/// Adds the chip to every bucket its screen box touches. UnregistBsp removes it using a box
		/// recomputed the same way, so the chip's flags and position decide which buckets are
		/// cleared.
		/// </summary>
		public void RegistBsp(MapChip mc) {
			int[] rect=GetBspRect(mc);
			if(rect==null){
				return;
			}
			
			for(int xx=0;xx<rect[2];xx++){
				for(int yy=0;yy<rect[3];yy++){
					bspList_[rect[1]+yy][rect[0]+xx].AddElement(mc);
				}
			}
		}

		public void UnregistBsp(MapChip mc) {
			int[] rect=GetBspRect(mc);
			if(rect==null){
				return;
			}
			for(int xx=0;xx<rect[2];xx++){
				for(int yy=0;yy<rect[3];yy++){
					bspList_[rect[1]+yy][rect[0]+xx].RemoveElement(mc);
				}
			}
		}

		/// <summary>
		/// Builds the chip's screen box from its ground, model and overlay rectangles, then
		/// converts it to bucket indices.
		/// </summary>
		private int[] GetBspRect(MapChip mc) {
			if(mc==null){
				return null;
			}
			data.ChipModel model=mc.GetModel();
			bool isConstruction=mc.IsConstructing();
			short[] firstRect=null;
			// The ground rectangle counts only when bit 16 is set and the chip is not under
			// construction.
			if(!isConstruction && (mc.viewFlag_&16)!=0){
				firstRect=apdat_.chipModels_[mc.groundModel_].GetSeb().GetBoundingRect(mc.groundFrame_);
			}
			if( !mc.CheckChild() ) {
				if(isConstruction){
					firstRect=apdat_.CompositeRect(firstRect, (model.GetSeb().GetBoundingRect(mc.GetFrame())));
				}else {
					if( (mc.viewFlag_&6)!=0 ){
						firstRect=apdat_.CompositeRect(firstRect, model.GetSeb().GetBoundingRect(mc.GetFrame()));
					}
					// Empty chips add one frame of sprite set 49 for each handrail bit: 256 gives
					// frame 0, 32 frame 1, 128 frame 2 and 64 frame 3.
					if(mc.IsEmptyChip()){
						int[][] gangways={
							new int[]{ 256, 0 },
							new int[]{ 32, 0 },
							new int[]{ 128, 1 },
							new int[]{ 64, 1 }};
						for(int ii=0; ii<gangways.Length; ii++) {
							if((mc.viewFlag_&gangways[ii][0])!=0) {
								firstRect=apdat_.CompositeRect(firstRect, apdat_.resGame_.seb[49].GetBoundingRect(ii));
							}
						}
					}
				}
			}
			if(firstRect==null){
				return null;
			}
			int small_x=firstRect[0];
			int small_y=firstRect[1];
			int big_x=firstRect[0]+firstRect[2];
			int big_y=firstRect[1]+firstRect[3];
			// The box is stretched to include the chip origin and at least BSP_WIDTH by SIZE_H.
			// For the local box (-10, -30, 60, 40), the bottom grows from 10 to 21, giving width
			// 60 and height 51. Shifted to (90, 20) from the view origin, it covers columns 2 to 3
			// and rows 0 to 1.
			if(0<small_x){
				small_x=0;
			}
			if(0<small_y){
				small_y=0;
			}
			if(big_x<BSP_WIDTH){
				big_x=BSP_WIDTH;
			}
			if(big_y<SIZE_H){
				big_y=SIZE_H;
			}
			int x=small_x;
			int y=small_y;
			int w=big_x-small_x;
			int h=big_y-small_y;
			
			x+=mc.drawX_;
			y+=mc.drawY_;
			x-=viewX_;
			y-=viewY_;
			// Indices are clamped to the grid and the span is at least one bucket, so off-screen
			// chips still land in an edge bucket.
			small_x=AppData.Clamp(x/BSP_WIDTH, 0, bspList_[0].Length-1);
			small_y=AppData.Clamp(y/BSP_HEIGHT, 0, bspList_.Length-1);
			big_x=AppData.Clamp((x+w-1)/BSP_WIDTH, 0, bspList_[0].Length-1);
			big_y=AppData.Clamp((y+h-1)/BSP_HEIGHT, 0, bspList_.Length-1);
			getBspRect_tmp1[0]=small_x;
			getBspRect_tmp1[1]=small_y;
			getBspRect_tmp1[2]=AppData.ClampMin(big_x-small_x+1, 1);
			getBspRect_tmp1[3]=AppData.ClampMin(big_y-small_y+1, 1);
			return getBspRect_tmp1;
		}

		/// <summary>
		/// Isometric position with the deck's height subtracted; returns a shared array.
		/// </summary>
		public int[] GetMapChipPosition(int deck, int xi, int yi){
			int[] pos=apdat_.GetIsometric(xi, yi);
			getMapChipPosition_tmp[0]=pos[0];
			getMapChipPosition_tmp[1]=pos[1]-GetDeckHeight(deck);
			return getMapChipPosition_tmp;
		}

		/// <summary>
		/// Adds one deck below the top deck. Expand(2, …) runs on every deck, and type 16 buildings
		/// on the deck under the top are removed and remembered. The top deck moves up one index,
		/// with its chips drawn 30 pixels higher and its humans repositioned, and a new blank deck
		/// takes its old index.
		/// </summary>
		public void ExtendDeck() {
			for(int ii=0;ii<deck_.Length;ii++){
				deck_[ii].Expand(2, ii<deck_.Length-1);
			}
			Vector saveCharacter=new Vector();
			Building[] anis=GetTypeMapChips(16);
			for(int ii=0; ii<anis.Length; ii++){
				// deck_.Length-2 is the deck just below the top. Its characters are rebuilt on
				// deck_.Length-3 after the array grows, which is the same index.
				if(anis[ii].mapchip_.deck_==deck_.Length-2){
					MapChip mapChip=anis[ii].mapchip_;
					saveCharacter.AddElement(new int[]{mapChip.GetModelId(), mapChip.xi_, mapChip.yi_});
					anis[ii].DestructEnd();
				}
			}
			Deck[] tempDeck=new Deck[deck_.Length+1];
			// Decks up to the old second-highest keep their index; the old top deck moves to the
			// new last slot.
			JSystem.Arraycopy(deck_, 0, tempDeck, 0, deck_.Length-1);
			tempDeck[tempDeck.Length-1]=deck_[deck_.Length-1];
			Deck newDeck=tempDeck[tempDeck.Length-1];
			newDeck.deckNo_=tempDeck.Length-1;
			for(int yy=0;yy<newDeck.mapchips_.Length;yy++) {
				for(int xx=0; xx<newDeck.mapchips_[yy].Length;xx++) {
					MapChip mapChip=newDeck.mapchips_[yy][xx];
					if(mapChip==null) {
						continue;
					}
					mapChip.deck_=(sbyte)newDeck.deckNo_;
					mapChip.drawY_-=Map.DECK_HEIGHT;
				}
			}
			for(int ii=0;ii<allHumans_.Size();ii++){
				Human staff=(Human)allHumans_.ElementAt(ii);
				if(staff.deck_==deck_.Length-1){
					staff.deck_=newDeck.deckNo_;
					staff.SetPosition(staff.x_, staff.y_, staff.dir_);
				}
			}
			deck_=tempDeck;
			Deck newDeck2=deck_[deck_.Length-2]=new Deck(this, deck_.Length-2, GetWidthNum(), GetHeightNum());
			int outerLeft=-1;
			int outerRight=-1;
			int outerTop=-1;
			int outerBottom=-1;
			// Rows of the top deck's shipInsideTable_ with a positive span set the hull box.
			// outerTop is the first such row and outerBottom the last, while outerLeft and
			// outerRight come from the first such row only.
			for(int ii=0; ii<newDeck.shipInsideTable_.Length; ii++) {
				int[] innerRightLeft=newDeck.shipInsideTable_[ii];
				if(innerRightLeft[1]-innerRightLeft[0]<=0) {
					continue;
				}
				if(outerTop==-1){
					outerTop=ii;
				}
				if(outerLeft==-1){
					outerLeft=innerRightLeft[0];
				}
				if(outerRight==-1){
					outerRight=innerRightLeft[1];
				}
				outerBottom=ii;
			}
			// Model 26 fills the box starting one row below the first hull row. Two rows of model
			// 27 over model 26 follow below it, then edge pieces of models 108, 109 and 110 with
			// fixed frames.
			outerTop++;
			for(int ii=outerTop;ii<=outerBottom;ii++){
				for(int jj=outerLeft;jj<=outerRight;jj++){
					Build(26, newDeck2.deckNo_, jj, ii, true, 0);
				}
			}
			for(int xx=outerLeft;xx<=outerRight;xx++){
				MapChip mapChipTop=null;
				mapChipTop=Build(27, newDeck2.deckNo_, xx, outerBottom+1, true, 0);
				mapChipTop.AddUnderStack(26, 0);
				mapChipTop=Build(27, newDeck2.deckNo_, xx, outerBottom+2, true, 0);
				mapChipTop.AddUnderStack(26, 0);
			}
			for(int xx=outerLeft;xx<=outerRight;xx++){
				Build(108, newDeck2.deckNo_, xx, outerTop-1, true, 11);
				newDeck2.mapchips_[outerBottom+1][xx].InsertUnderStack(0);
				if(xx==outerLeft+2 || xx==outerRight-2){
					Build(110, newDeck2.deckNo_, xx, outerBottom+1, true, 0);
				}else if(xx==outerLeft){
					Build(108, newDeck2.deckNo_, xx, outerBottom+1, true, 16+8);
				}else if(xx==outerRight){
					Build(108, newDeck2.deckNo_, xx, outerBottom+1, true, 16+7);
				}else{
					Build(108, newDeck2.deckNo_, xx, outerBottom+1, true, 0+9);
				}
			}
			for(int yy=outerTop;yy<=outerBottom;yy++){
				Build(108, newDeck2.deckNo_, outerLeft-1, yy, true, 0+7);
				if(yy==outerTop){
					Build(108, newDeck2.deckNo_, outerRight+1, yy, true, 16+11);
				}else{
					Build(108, newDeck2.deckNo_, outerRight+1, yy, true, 0+2);
				}
			}
			for(int yy=outerBottom+1;yy<outerBottom+1+2;yy++){
				Build(109, newDeck2.deckNo_, outerLeft-1, yy, true, 1);
				Build(109, newDeck2.deckNo_, outerRight+1, yy, true, 0);
			}
			for(int xx=outerLeft;xx<=outerRight;xx++){
				int oll=2;
				if(xx==outerLeft){
					oll=12;
				}
				if(xx==outerRight){
					oll=11;
				}
				Build(109, newDeck2.deckNo_, xx, outerBottom+1+2, true, oll);
			}
			for(int ii=0;ii<saveCharacter.Size();ii++){
				int[] data2=(int[])saveCharacter.ElementAt(ii);
				Build(data2[0], deck_.Length-3, data2[1], data2[2], true);
			}
			// destructSmokes_ is emptied before the new deck's InitialSetup.
			apdat_.destructSmokes_.RemoveAllElements();
			newDeck2.InitialSetup();
		}

		/// <summary>
		/// Finds stairways to take from start toward target. tmp_ marks stairways near start and
		/// those on the search path; tmp2_ marks those near target. Both flags are cleared on every
		/// stairway of start's map before and after the search. Each result is a MapChipNode of the
		/// stairway anchor, its route cost from start, and a side value.
		/// </summary>
		public Vector GetLinkStairways(MapChip start, MapChip target){
			Vector stairways=new Vector();
			if(start == null || target==null){
				return stairways;
			}
			Vector startNear=GetLinkStairways(start);
			if(startNear.Size()==0){
				return stairways;
			}
			Vector goalNear=GetLinkStairways(target);
			if(goalNear.Size()==0){
				return stairways;
			}
			Building[] step=start.map_.GetMapChips(8388608);
			for(int ii=0;ii<step.Length;ii++){
				step[ii].tmp_=step[ii].tmp2_=false;
			}
			for(int ii=0;ii<startNear.Size();ii++){
				object[] startDist=(object[])startNear.ElementAt(ii);
				Building building=(Building)startDist[0];
				building.tmp_=true;
			}
			for(int ii=0;ii<goalNear.Size();ii++){
				object[] goalDist=(object[])goalNear.ElementAt(ii);
				Building building=(Building)goalDist[0];
				building.tmp2_=true;
			}
			for(int ii=0;ii<startNear.Size();ii++){
				object[] startDist=(object[])startNear.ElementAt(ii);
				Building building=(Building)startDist[0];
				int index=0;
				while(true){
					index=SearchLinkStairways(building, true, index);
					if(index==-1){
						break;
					}
					// For models 116 and 117, the search may succeed through several links. A link
					// whose chip is one column left of the building gives side 0, and one three
					// columns right gives side 1; others add nothing, and the search resumes after
					// that index.
					if(building.model_.id_==116 || building.model_.id_==117){
						MapChip mapChip=building.GetLinkStairways()[index].mapchip_;
						int dir=mapChip.xi_-building.mapchips_[0][0].xi_;
						if(dir==-1){
							stairways.AddElement(new MapChipNode(building.mapchip_, ((JInteger)startDist[1]).IntValue(), 0));
						}else if(dir==3){
							stairways.AddElement(new MapChipNode(building.mapchip_, ((JInteger)startDist[1]).IntValue(), 1));
						}
						index++;
					}else{
						stairways.AddElement(new MapChipNode(building.mapchip_, ((JInteger)startDist[1]).IntValue(), 0));
						break;
					}
				}
			}
			for(int ii=0;ii<step.Length;ii++){
				step[ii].tmp_=step[ii].tmp2_=false;
			}
			return stairways;
		}

		/// <summary>
		/// Depth-first search through linked stairways. It returns the index, in stairway's link
		/// list, of the first link that reaches a stairway near the goal, or -1. Levels alternate
		/// upDownOnly, so a same-deck link is refused on every other hop. tmp_ is set on links
		/// being explored and cleared on the way back, so only the current path counts as visited.
		/// </summary>
		private int SearchLinkStairways(Building stairway, bool upDownOnly, int start) {
			Building[] around=stairway.GetLinkStairways();
			for (int ii=start;ii<around.Length;ii++) {
				if(around[ii].tmp2_) { // ゴールの周りならreturn
					return ii;
				}
			}
			Vector neighbor=new Vector();
			for (int ii=start;ii<around.Length;ii++) {
				if(around[ii].IsConstructing()){
					continue;
				}
				if(around[ii].tmp_) { // 訪れたことがあり
					continue;
				}
				if(upDownOnly && around[ii].mapchip_.deck_ == stairway.mapchip_.deck_) {
					continue;
				}
				around[ii].tmp_=true;
				neighbor.AddElement(new JInteger(ii));
			}
			int result=-1;
			int[] neighborInt=apdat_.IntegerVectorToIntAry(neighbor);
			for(int ii=0;ii<neighborInt.Length && result==-1;ii++){
				int dir=neighborInt[ii];
				int index=SearchLinkStairways(around[dir], !upDownOnly, 0);
				if(index!=-1){
					result=dir;
				}
			}
			for(int ii=0;ii<neighborInt.Length;ii++){
				int dir=neighborInt[ii];
				around[dir].tmp_=false;
			}
			return result;
		}
		
		/// <summary>
		/// Returns {building, cost} pairs for the stairways on target's deck that target can reach.
		/// An ordinary target runs GetRouteMapDFS2 from itself and takes, per stairway, the
		/// cheapest reachable tile. A stairway target reads the link tables of the other stairways
		/// and converts link distance to cost × 10.
		/// </summary>
		public Vector GetLinkStairways(MapChip target) {
			if(target==null){
				return new Vector();
			}
			Map map=target.map_;
			Deck deck=map.deck_[target.deck_];
			Building targetStairway=target.GetBuilding();
			Building[] step=deck.GetMapChips(8388608);
			Vector stairways=new Vector();
			if(targetStairway==null || (!target.Check(8388608))){ //梯子でない時
				// This search reuses and overwrites the routeMap_ of target's map.
				Map.RouteNode[][] routeMap=map.GetRouteMapDFS2(target.deck_, target.xi_, target.yi_);
				for(int ii=0;ii<step.Length;ii++){
					if(step[ii].IsConstructing()){
						continue;
					}
					int min=int.MaxValue;
					MapChip min2=null;
					for (int y2=0; y2<step[ii].mapchips_.Length;y2++){
						for (int x2=0; x2<step[ii].mapchips_[y2].Length; x2++){
							MapChip target2=step[ii].mapchips_[y2][x2];
							target2=apdat_.GetLowestMapChip(target2.map_, routeMap, target2.deck_, target2.xi_, target2.yi_);
							if(target2==null) {
								continue;
							}
							Map.RouteNode match=apdat_.GetNearNeighborNode(map, routeMap, target2.deck_, target2.xi_, target2.yi_, 0);
							if(match==null) {
								continue;
							}
							if(match.cost_<min) {
								min=match.cost_;
								min2=target2;
							}
						}
					}
					if(min2!=null) {
						stairways.AddElement(new object[]{min2.GetBuilding(), new JInteger(min)});
					}
				}
			}else{ // 梯子の時
				int model=target.GetModelId();
				for(int ii=0;ii<step.Length;ii++){
					if(step[ii].IsConstructing()){
						continue;
					}
					Building[][] links=step[ii].GetLinkBuildings();
					int index=-1;
					for(int jj=0;jj<links[model].Length;jj++){
						if(links[model][jj]==targetStairway){
							index=jj;
							break;
						}
					}
					if(index!=-1){
						stairways.AddElement(new object[]{step[ii], new JInteger(step[ii].GetLinkBuildingsDist()[model][index]*ONE_STEP_COST)});
					}
				}
			}
			return stairways;
		}
		
		public int GetBonusNum() {
			return GetBonusNum(-1);
		}
		/// <summary>
		/// Counts, for each building, bonus entries set to 1 whose bonusData_ has type 1 and lists
		/// the building's model among its facilities. A value of -1 counts every bonus index; any
		/// other value counts only that index.
		/// </summary>
		public int GetBonusNum(int bonus) {
			int result=0;
			for(int ii=0;ii<buildings_.Size();ii++){
				Building building=(Building)buildings_.ElementAt(ii);
				// ボーナスリストがある時
				if(building.bonusList_!=null){
					for(int jj=0;jj<building.bonusList_.Length;jj++){
						if(apdat_.bonusData_[jj].type_!=1){
							continue;
						}
						if(jj==bonus || bonus==-1){
							if(building.bonusList_[jj]==1 && AppData.SearchInteger(apdat_.bonusData_[jj].facilities_, building.model_.id_)!=-1){
								result++;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Keeps updateBuildings_ in step with IsUpdatePossible without adding duplicates.
		/// </summary>
		public void UpdateBuildingList(Building b) {
			int updatePointer=updateBuildings_.IndexOf(b);
			if(updatePointer==-1){
				if(b.IsUpdatePossible()){
					updateBuildings_.AddElement(b);
				}
			}else if(!b.IsUpdatePossible()){
				updateBuildings_.RemoveElementAt(updatePointer);
			}
		}
	}
}
