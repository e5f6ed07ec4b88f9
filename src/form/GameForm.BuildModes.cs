/*
 * Sets up and evaluates the game form's map editing modes (placing a chip model, removing one,
 * moving one) along with the catch, guide-room and deck-switch states. BuildMode, DestructMode and
 * ReplaceMode size the shared per-cell grids buildPermissions_, buildPerInfo_, buildPerDeck_ and
 * buildAreaPermissions_ to the first map's height by width, indexed [y][x]. They fill those grids
 * from each cell's topmost non-empty deck and switch state through ChangeState. Every placement
 * check funnels into the six-argument GetBuildPossible, whose numeric reason
 * GetBuildImpossibleExplain turns into a message. The road helpers read the drag rectangle between
 * a stored start cell and the cursor to total build or removal prices.
 */
using main;
using data;
using game;
using java.util;
using bririlin.unity;
using bririlin.unity.util;
using Beltelio;
using bririlin.unity.surface;

namespace form {
public partial class GameForm : MyFormBase
{
    public override int GetTouchValue(int type, int index)
    {
        return base.GetTouchValue(type, index);
    }

    public override void SetTouchValue(int type, int value)
    {
        base.SetTouchValue(type, value);
    }

    /// <summary>
    /// Touches on the camera component are passed to OnTouchCamera and yield false. Every other
    /// component yields true, with no further handling here.
    /// </summary>
    public override bool OnTouchEvent(TouchEvent e)
    {
        // カメラの取得
        if (e.component.id == DS.COMP_TOUCH_CAMERA)
        {
            OnTouchCamera(e.type, e.component.value, e);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Enters placement mode for chipModels_[no]. replace is the chip being moved when called from
    /// ReplaceMode, so that its own footprint does not block itself. init only decides whether the
    /// stairs warning pops up. Always returns true.
    /// </summary>
    public bool BuildMode(int no, bool init, MapChip replace)
    {
        ChipModel model = apdat_.chipModels_[no];
        if (model.id_ == CM.S_STAIRS && init)
        {
            apdat_.AddPopupMessage(0, "階段と重なる施設は<co=c80000>撤去</co>されます", DLGID_TESTLIMIT, PopupMessage.DEFAULT_MAX_FRAME, 88, 0);
        }
        buildNo_ = no;
        // A start of -1 means no road drag is in progress; GetBuildRoadRect returns null while
        // buildRoadStartY_ is -1.
        buildRoadStartX_ = buildRoadStartY_ = -1;

        // Wallpaper-flagged models enter state 2 and all other models enter state 1.
        if (BitUtil.Check(model.flag_, ChipModel.MASK_FLAG_WALLPAPER))
        {
            ChangeState(2);
        }
        else {
            ChangeState(1);
        }

        Map map = apdat_.maps_[0];
        int wn = map.GetWidthNum();
        int hn = map.GetHeightNum();
        // Each grid is reallocated only when it is missing or the map size changed; otherwise it
        // is reused and fully overwritten below.
        if (buildPermissions_ == null || buildPermissions_.Length != hn || buildPermissions_[0].Length != wn) {
            buildPermissions_ = JTool.MakeArray<bool[][]>(new int[] { hn, wn });
        }
        if (buildPerInfo_ == null || buildPerInfo_.Length != hn || buildPerInfo_[0].Length != wn) {
            buildPerInfo_ = JTool.MakeArray<int[][]>(new int[] { hn, wn });
        }
        if (buildPerDeck_ == null || buildPerDeck_.Length != hn || buildPerDeck_[0].Length != wn) {
            buildPerDeck_ = JTool.MakeArray<int[][]>(new int[] { hn, wn });
        }

        int openDeck = map.GetOpenDeck();
        // For each cell, the search runs from the current deck down to the open deck and stops at
        // the first chip that is non-null and not EMPTY. If none is found, the cell keeps the
        // current deck. Example: with current deck 3, open deck 1, deck 3 empty and a chip on deck
        // 2, buildPerDeck_ becomes 2.
        for (int j = 0; j < buildPermissions_.Length; j++) {
            for (int i = 0; i < buildPermissions_[j].Length; i++) {
                buildPerDeck_[j][i] = apdat_.save_.ints[SP.D_CUR];
                for (int deck = apdat_.save_.ints[SP.D_CUR]; deck >= openDeck; --deck)
                {
                    MapChip chip = map.deck_[deck].mapchips_[j][i];
                    if (chip == null || chip.GetModelId() == CM.EMPTY) continue;
                    buildPerDeck_[j][i] = deck;
                    break;
                }
                // buildPerInfo_ keeps the reason code so it can be explained later;
                // buildPermissions_ is true only for code 0.
                buildPerInfo_[j][i] = GetBuildPossible(buildNo_, buildPerDeck_[j][i], i, j, replace);
                buildPermissions_[j][i] = (buildPerInfo_[j][i] == 0);
            }
        }

        if (buildAreaPermissions_ == null || buildAreaPermissions_.Length != hn || buildAreaPermissions_[0].Length != wn) {
            buildAreaPermissions_ = JTool.MakeArray<bool[][]>(new int[] { hn, wn });
        }
        // For stairs, a cell is in the area when it lies inside the footprint of any permitted
        // anchor, because footprints extend left and up from the anchor. Example: a model 2 wide
        // and 3 high with a permitted anchor at (5,7) marks x 4..5 and y 5..7.
        if (model.id_ == CM.S_STAIRS) {
            // Cleared first because the following loop only ever writes true.
            for (int j = 0; j < buildAreaPermissions_.Length; j++) {
                for (int i = 0; i < buildAreaPermissions_[j].Length; i++) {
                    buildAreaPermissions_[j][i] = false;
                }
            }
            for (int j = 0; j < buildPermissions_.Length; j++) {
                for (int i = 0; i < buildPermissions_[j].Length; i++)
                {
                    if (!buildPermissions_[j][i]) continue;
                    for (int y = 0; y < model.sizeHeight_; y++)
                    {
                        for (int x = 0; x < model.sizeWidth_; x++)
                        {
                            buildAreaPermissions_[j - y][i - x] = true;
                        }
                    }
                }
            }
        }
        else {
            // Other models test each cell on its own as a 1x1 footprint (once = true) at that
            // cell's resolved deck.
            for (int j = 0; j < buildAreaPermissions_.Length; j++) {
                for (int i = 0; i < buildAreaPermissions_[j].Length; i++) {
                    buildAreaPermissions_[j][i] = (GetBuildPossible(buildNo_, buildPerDeck_[j][i], i, j, replace, true) == 0);
                }
            }
        }
        // Resets the blink and touch counters and drops any focus or caught human, so nothing is
        // tracked while editing.
        constructBlinkWait_ = 0;
        buildTouchFrame_ = 0;

        focus_ = null;
        trackingFocus_ = false;
        catchHuman_ = null;
        isBuildTrack_ = false;
        return true;
    }

    /// <summary>
    /// Enters removal mode (state 3). A cell is permitted only when its topmost non-empty chip,
    /// from the current deck down to the open deck, has FLAG_ENABLED_DESTRUCT and its model's
    /// removal term script, if any, passes CheckTermScript. The area grid is a straight copy of the
    /// cell grid.
    /// </summary>
    public bool DestructMode()
    {
        Map map = apdat_.maps_[0];

        ChangeState(3);
        buildRoadStartX_ = buildRoadStartY_ = -1;
        int wn = map.GetWidthNum();
        int hn = map.GetHeightNum();
        if (buildPermissions_ == null || buildPermissions_.Length != hn || buildPermissions_[0].Length != wn) {
            buildPermissions_ = JTool.MakeArray<bool[][]>(new int[] { hn, wn });
        }
        if (buildPerInfo_ == null || buildPerInfo_.Length != hn || buildPerInfo_[0].Length != wn) {
            buildPerInfo_ = JTool.MakeArray<int[][]>(new int[] { hn, wn });
        }
        if (buildPerDeck_ == null || buildPerDeck_.Length != hn || buildPerDeck_[0].Length != wn) {
            buildPerDeck_ = JTool.MakeArray<int[][]>(new int[] { hn, wn });
        }

        int openDeck = map.GetOpenDeck();
        for (int j = 0; j < buildPermissions_.Length; j++) {
            for (int i = 0; i < buildPermissions_[j].Length; i++) {
                // Starts as false so a cell with no chip on any searched deck stays unremovable.
                buildPermissions_[j][i] = false;
                buildPerDeck_[j][i] = apdat_.save_.ints[SP.D_CUR];
                for (int deck = apdat_.save_.ints[SP.D_CUR]; deck >= openDeck; --deck) {
                    MapChip chip = map.deck_[deck].mapchips_[j][i];
                    if (chip == null || chip.GetModelId() == CM.EMPTY) continue;
                    buildPerDeck_[j][i] = deck;
                    buildPermissions_[j][i] = chip.Check(MapChip.FLAG_ENABLED_DESTRUCT);
                    if (buildPermissions_[j][i] && chip.GetModel().removalTermScript_.Length > 0)
                    {
                        buildPermissions_[j][i] = apdat_.CheckTermScript(chip.GetModel().removalTermScript_);
                    }
                    break;
                }
            }
        }

        if (buildAreaPermissions_ == null || buildAreaPermissions_.Length != hn || buildAreaPermissions_[0].Length != wn) {
            buildAreaPermissions_ = JTool.MakeArray<bool[][]>(new int[] { hn, wn });
        }
        for (int j = 0; j < buildAreaPermissions_.Length; j++) {
            for (int i = 0; i < buildAreaPermissions_[j].Length; i++) {
                buildAreaPermissions_[j][i] = buildPermissions_[j][i];
            }
        }

        focus_ = null;
        trackingFocus_ = false;
        catchHuman_ = null;
        isBuildTrack_ = false;
        return true;
    }

    /// <summary>
    /// With a null from, this selects the building to pick up. A cell is permitted when its topmost
    /// chip has FLAG_BUILDING and is neither stair nor ground type, and -1 in the replace fields
    /// and buildNo_ marks that no source is chosen yet. With a chip, the same model is re-placed
    /// through BuildMode with that chip as replace. Always returns true.
    /// </summary>
    public bool ReplaceMode(MapChip from)
    {
        Map map = apdat_.maps_[0];
        int wn = map.GetWidthNum();
        int hn = map.GetHeightNum();
        if (buildPermissions_ == null || buildPermissions_.Length != hn || buildPermissions_[0].Length != wn) {
            buildPermissions_ = JTool.MakeArray<bool[][]>(new int[] { hn, wn });
        }
        if (buildPerInfo_ == null || buildPerInfo_.Length != hn || buildPerInfo_[0].Length != wn) {
            buildPerInfo_ = JTool.MakeArray<int[][]>(new int[] { hn, wn });
        }
        if (buildPerDeck_ == null || buildPerDeck_.Length != hn || buildPerDeck_[0].Length != wn) {
            buildPerDeck_ = JTool.MakeArray<int[][]>(new int[] { hn, wn });
        }

        if (from == null) {
            int openDeck = map.GetOpenDeck();
            for (int j = 0; j < buildPermissions_.Length; j++) {
                for (int i = 0; i < buildPermissions_[j].Length; i++) {
                    buildPermissions_[j][i] = false;
                    buildPerDeck_[j][i] = apdat_.save_.ints[SP.D_CUR];
                    for (int deck = apdat_.save_.ints[SP.D_CUR]; deck >= openDeck; --deck)
                    {
                        MapChip chip = map.deck_[deck].mapchips_[j][i];
                        if (chip == null || chip.GetModelId() == CM.EMPTY) continue;
                        buildPerDeck_[j][i] = deck;
                        buildPermissions_[j][i] = false;
                        // Stairs and ground-type chips are excluded even when they carry
                        // FLAG_BUILDING.
                        if (chip.Check(MapChip.FLAG_BUILDING) && chip.GetModelType() != ChipModel.TYPE_STAIR && chip.GetModelType() != ChipModel.TYPE_GROUND)
                        {
                            buildPermissions_[j][i] = true;
                        }
                        
                        break;
                    }
                }
            }
            if (buildAreaPermissions_ == null || buildAreaPermissions_.Length != hn || buildAreaPermissions_[0].Length != wn) {
                buildAreaPermissions_ = JTool.MakeArray<bool[][]>(new int[] { hn, wn });
            }
            for (int j = 0; j < buildAreaPermissions_.Length; j++) {
                for (int i = 0; i < buildAreaPermissions_[j].Length; i++) {
                    buildAreaPermissions_[j][i] = buildPermissions_[j][i];
                }
            }
            replaceFromDeck_ = -1;
            replaceFromX_ = -1;
            replaceFromY_ = -1;
            buildNo_ = -1;
        }
        else {
            // The chip is swapped for its parent, and it is the parent's deck and cell that are
            // stored as the move source.
            from = from.GetParent();
            replaceFromDeck_ = from.deck_;
            replaceFromX_ = from.xi_;
            replaceFromY_ = from.yi_;
            buildNo_ = from.GetModelId();
            // init is false so the stairs warning is not shown again when moving stairs.
            BuildMode(buildNo_, false, from);
        }

        // Runs after BuildMode so that state 4 replaces the state 1 or 2 that BuildMode set.
        ChangeState(4);

        buildTouchFrame_ = 0;

        focus_ = null;
        trackingFocus_ = false;
        catchHuman_ = null;
        isBuildTrack_ = false;
        return true;
    }

    /// <summary>
    /// The shorter overloads fill in replace = null and once = false. IsBuildPossible is true only
    /// when the reason code is 0.
    /// </summary>
    public bool IsBuildPossible(int id, int deck, int xi, int yi)
    {
        return IsBuildPossible(id, deck, xi, yi, null);
    }

    public bool IsBuildPossible(int id, int deck, int xi, int yi, MapChip replace)
    {
        return GetBuildPossible(id, deck, xi, yi, replace) == 0;
    }

    public int GetBuildPossible(int id, int deck, int xi, int yi)
    {
        return GetBuildPossible(id, deck, xi, yi, null);
    }

    public int GetBuildPossible(int id, int deck, int xi, int yi, bool once)
    {
        return GetBuildPossible(id, deck, xi, yi, null, once);
    }

    public int GetBuildPossible(int id, int deck, int xi, int yi, MapChip replace)
    {
        return GetBuildPossible(id, deck, xi, yi, replace, false);
    }

    /**
	 * 建築可能かどうか
	 * 
	 * 戻り値 0:建築OK 1:普通にNG
	 * 2:まだ建てられない
	 * 3:上の階に空間が無い
	 * 4:壁を隣接させてない
	 * 5:屋上のため不可
	 * 6:屋外のため不可
	 * 7:施設と重なっているので置けません
	 * 8:壁と重なっているので置けません
	 * 
	 */
    public int GetBuildPossible(int id, int deck, int xi, int yi, MapChip replace, bool once)
    {
        // (xi, yi) is the bottom-right anchor: the footprint covers x from xi - width + 1 to xi
        // and y from yi - height + 1 to yi on the given deck. The result is the reason code listed
        // above, and code 3 arrives from GetStairwayNg.
        Map map = apdat_.maps_[0];
        MapChip[][] chips = map.GetDeckMapChips(deck);

        //まだ建てられないやつ
        if (apdat_.chipModels_[CM.S_STAIRS].state_ == ChipModel.STATE_NEW && deck > map.GetOpenDeck()) {
            return 2;
        }

        ChipModel model = apdat_.chipModels_[id];
        // Stairs placed on an empty chip are checked as the S_STAIR model instead. That model uses
        // its own width but the S_STAIRS height.
        if (model.id_ == CM.S_STAIRS && chips[yi][xi] != null) {
            if (chips[yi][xi].IsEmptyChip()) {
                model = apdat_.chipModels_[CM.S_STAIR];
            }
        }
        int rectHeight = model.sizeHeight_;
        int rectWidth = model.sizeWidth_;
        if (model.id_ == CM.S_STAIR) {
            rectHeight = apdat_.chipModels_[CM.S_STAIRS].sizeHeight_;
        }
        // once shrinks the footprint to the anchor cell alone, as used by BuildMode's per-cell
        // area pass.
        if (once) {
            rectWidth = rectHeight = 1;
        }

        //階段は横を必要とする
        if (model.id_ == CM.S_STAIR) {
            // S_STAIR needs a stairwell chip at frame STAIRWELL_FLAME directly to the right of the
            // anchor; a missing or out-of-range neighbour gives 1.
            if (!map.CheckDataRange(deck, xi + 1, yi)) return 1;
            MapChip mc = map.deck_[deck].mapchips_[yi][xi + 1];
            if (mc == null || mc.GetModelId() != CM.OBJ_STAIRWELL || mc.GetFrame() != Building.STAIRWELL_FLAME) {
                return 1;
            }
        }


        // Walks the footprint from the anchor up and to the left. The first failing cell decides
        // the result. A qualifying ground-type cell returns 0 at once, which skips the rest of the
        // footprint and the stairs checks.
        for (int j = 0; j < rectHeight; j++) {
            for (int i = 0; i < rectWidth; i++) {
                int x = xi - i;
                int y = yi - j;
                if (!apdat_.maps_[0].CheckLot(deck, x, y)) {
                    return 1;
                }
                // 置き換え元はスルー
                if (replace != null && deck == replace.deck_) {
                    ChipModel replaceModel = replace.GetModel();
                    if (replace.xi_ - (replaceModel.sizeWidth_ - 1) <= x && x <= replace.xi_
                        && replace.yi_ - (replaceModel.sizeHeight_ - 1) <= y && y <= replace.yi_) {
                        continue;
                    }
                }
                MapChip mapChip = chips[y][x];
                if (mapChip == null) {
                    return 1;
                }
                ChipModel tm = mapChip.GetModel();
                int mi = tm.id_;
                // Every cell under S_STAIR must be an empty chip.
                if (model.id_ == CM.S_STAIR) {
                    if (!tm.IsEmptyChip()) return 1;
                }
                else {
                    if (model.id_ == 0 && !mapChip.IsEmptyChip()) {
                        return 1;
                    }
                    // The same model already on the cell gives 7.
                    if (mi == model.id_) {
                        return 7;
                    }
                    //道系
                    if (model.type_ == ChipModel.TYPE_GROUND && mapChip.CheckSpace() && mapChip.groundModel_ != model.id_) {
                        if (model.buildGrounds_.Length == 0) {
                            if ( mapChip.groundModel_ != -1 && apdat_.chipModels_[mapChip.groundModel_].type_ == ChipModel.TYPE_GROUND ) {
                                return 0;
                            }
                        }
                        else if (AppData.SearchInteger(model.buildGrounds_, mapChip.groundModel_) != -1) {
                            return 0;
                        }
                    }
                    //壁紙
                    if (model.type_ == ChipModel.TYPE_WALLPAPER) {
                        // Row 0 and column 0 are refused because the left and upper neighbours are
                        // read next. A wall counts only when it is S_WALL with one of the frame
                        // numbers listed, on the left or above.
                        if (x <= 0) return 1;
                        if (y <= 0) return 1;
                        MapChip leftChip = chips[y][x - 1];
                        MapChip ueChip = chips[y - 1][x];
                        bool wall = false;
                        if (leftChip != null && leftChip.GetModelId() == CM.S_WALL) {
                            int fi = leftChip.GetFrame();
                            if (fi == 4 || fi == 5 || fi == 6 || fi == 7 || fi == 29 || fi == 30) {
                                wall = true;
                            }
                        }
                        if (ueChip != null && ueChip.GetModelId() == CM.S_WALL) {
                            int fi = ueChip.GetFrame();
                            if (fi == 10 || fi == 11) {
                                wall = true;
                            }
                        }
                        if (!wall) {
                            return 4;
                        }
                    }
                    //消せる施設かどうか
                    if (tm.removalTermScript_.Length > 0 && !apdat_.CheckTermScript(tm.removalTermScript_)) {
                        return 1;
                    }
                    // Stairs may cover ground chips, or destructible chips that are not stairs.
                    if (model.id_ == CM.S_STAIRS) {
                        if (tm.type_ != ChipModel.TYPE_GROUND && (!tm.Check(MapChip.FLAG_ENABLED_DESTRUCT) || tm.type_ == ChipModel.TYPE_STAIR)) {
                            return 1;
                        }

                    }
                    else if (model.buildGrounds_.Length == 0) {
                        if (apdat_.chipModels_[mi].type_ != ChipModel.TYPE_GROUND) {
                            if (tm.Check(MapChip.FLAG_WALL)) {
                                return 8;
                            }
                            // 施設重複
                            if (tm.Check(MapChip.FLAG_BUILDING)) {
                                return 7;
                            }
                            return 1;
                        }
                    }
                    else if (AppData.SearchInteger(model.buildGrounds_, mi) == -1) {
                        //建築可能なものしか上に乗せられない
                        return 1;
                    }
                }
            }
        }

        //建築OKかどうか
        if (model.id_ == CM.S_STAIRS || model.id_ == CM.S_STAIR) {
            // Stairs need the deck above, so the top deck gives 6. An outdoor anchor chip gives 5.
            if (deck == map.deck_.Length - 1) {
                return 6;
            }
            if (chips[yi][xi] != null && chips[yi][xi].CheckOutdoor()) {
                return 5;
            }
            // baseX and baseY sit one cell left of and above the footprint's top-left corner. The
            // STAIRWAY_STAIRWELL pattern is laid over the deck above starting from that point.
            int baseX = xi - (model.sizeWidth_ - 1) - 1;
            int baseY = yi - (model.sizeHeight_ - 1) - 1;
            Deck ue = map.deck_[deck + 1];
            int cx = xi - (model.sizeWidth_ - 1);
            int cy = yi - (model.sizeHeight_ - 1);
            // If the deck above already holds S_STAIRS whose building's first chip sits exactly at
            // the footprint's top-left corner, the stairs line up and are accepted at once.
            if (map.CheckDataRange(ue.deckNo_, cx, cy)) {
                MapChip chip = ue.mapchips_[cy][cx];
                if (chip != null && chip.GetModelId() == CM.S_STAIRS) {
                    Building building = chip.GetBuilding();
                    if (cx == building.mapchips_[0][0].xi_ && cy == building.mapchips_[0][0].yi_) {
                        return 0;
                    }
                }
            }

            int[][][] stair = Building.STAIRWAY_STAIRWELL;

            // Each non-null pattern entry is checked on the deck above, and the first non-zero
            // code is returned.
            for (int tj = 0; tj < stair.Length; tj++) {
                for (int ti = 0; ti < stair.Length; ti++) {
                    int tx = baseX + ti;
                    int ty = baseY + tj;
                    if (stair[tj][ti] == null) {
                        continue;
                    }
                    int ng = GetStairwayNg(ue.deckNo_, tx, ty, stair[tj][ti]);
                    if (ng != 0) {
                        return ng;
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Checks one cell on the deck above for stair clearance. A cell that is out of range or null
    /// gives 3, and model id 26 is accepted outright. Stairs, or chips lacking
    /// FLAG_ENABLED_DESTRUCT, give 3; anything else gives 0.
    /// </summary>
    public int GetStairwayNg(int deck, int x, int y, int[] src)
    {
        Map map = apdat_.maps_[0];
        if (!map.CheckDataRange(deck, x, y)) {
            return 3;
        }
        int type = src[0];
        MapChip chip = map.deck_[deck].mapchips_[y][x];
        if (chip == null) return 3;
        int modelId = chip.GetModelId();
        if (modelId == 26) {
            return 0;
        }
        else if (modelId == CM.S_STAIRS || modelId == CM.S_STAIR) {
            return 3;
        }
        else if (!chip.Check(MapChip.FLAG_ENABLED_DESTRUCT)) {
            return 3;
        }
        return 0;
    }

    /// <summary>
    /// Turns a reason code into popup text. Code 0 and any unlisted code give an empty string.
    /// </summary>
    public string GetBuildImpossibleExplain(int info)
    {
        if (info == 1) {
            return "そこには建てられません";
        }
        else if (info == 2) {
            return "そこにはまだ建てられません";
        }
        else if (info == 3) {
            return "上の階の空間が足りません";
        }
        else if (info == 4) {
            return "飾るには壁が必要です";
        }
        else if (info == 5) {
            return "屋上には作れません";
        }
        else if (info == 6) {
            return "屋外には作れません";
        }
        else if (info == 7) {
            return "施設と重なっています";
        }
        else if (info == 8) {
            return "壁と重なっています";
        }
        else if (info == 9) {
            return "同じ場所に配置替えは出来ません";
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns x, y, width and height of the rectangle spanning the drag start cell and the cursor
    /// cell on buildRoadStartDeck_. The cursor is offset by the deck height before GetCellLocation,
    /// as in GetChip, then clamped to the grid. Example: start (2,5) and cursor cell (6,3) give
    /// {2,3,5,3}. The shared getBuildRoadRect_tmp array is overwritten on each call.
    /// </summary>
    private int[] GetBuildRoadRect()
    {
        if (buildRoadStartY_ == -1) {
            return null;
        }
        MapChip[][] chips = apdat_.maps_[0].GetDeckMapChips(buildRoadStartDeck_);
        // 開始位置
        int x1 = buildRoadStartX_;
        int y1 = buildRoadStartY_;
        // 終了位置
        int coffx = apdat_.save_.ints[SP.CX];
        int coffy = apdat_.save_.ints[SP.CY] + apdat_.maps_[0].GetDeckHeight(buildRoadStartDeck_);
        int[] cell = apdat_.maps_[0].GetCellLocation(coffx, coffy);
        int x2 = AppData.Clamp(cell[0], 0, chips[0].Length - 1);
        int y2 = AppData.Clamp(cell[1], 0, chips.Length - 1);
        // 蓋をしてそうな四角
        int x3 = x1 < x2 ? x1 : x2;
        int y3 = y1 < y2 ? y1 : y2;
        int x4 = x1 < x2 ? x2 : x1;
        int y4 = y1 < y2 ? y2 : y1;
        getBuildRoadRect_tmp[0] = x3;
        getBuildRoadRect_tmp[1] = y3;
        getBuildRoadRect_tmp[2] = (x4 - x3) + 1;
        getBuildRoadRect_tmp[3] = (y4 - y3) + 1;
        return getBuildRoadRect_tmp;
    }

    /// <summary>
    /// Sums the model's price over every cell in the drag rectangle where a full footprint anchored
    /// at that cell passes the checks. Gives 0 when no drag is active.
    /// </summary>
    public int GetBuildRoadPrice(int modelNo)
    {
        int price = 0;
        int[] rect = GetBuildRoadRect();
        if (rect != null) {
            for (int j = 0; j < rect[3]; j++) {
                for (int i = 0; i < rect[2]; i++) {
                    int x = rect[0] + i;
                    int y = rect[1] + j;
                    if (IsBuildPossible(apdat_.chipModels_[modelNo].id_, buildRoadStartDeck_, x, y)) {
                        price += apdat_.chipModels_[modelNo].price_;
                    }
                }
            }
        }
        return price;
    }

    /// <summary>
    /// Sums GetDestructCost for chips in the drag rectangle whose model id equals modelNo, on the
    /// drag start deck. Clamping in GetBuildRoadRect keeps the indexes inside the grid.
    /// </summary>
    public int GetDestructRoadPrice(int modelNo)
    {
        MapChip[][] chips = apdat_.maps_[0].GetDeckMapChips(buildRoadStartDeck_);
        int price = 0;
        int[] rect = GetBuildRoadRect();
        if (rect != null) {
            for (int j = 0; j < rect[3]; j++) {
                for (int i = 0; i < rect[2]; i++) {
                    int x = rect[0] + i;
                    int y = rect[1] + j;
                    MapChip mc = chips[y][x];
                    if (mc != null && mc.GetModelId() == modelNo) {
                        price += mc.GetDestructCost();
                    }
                }
            }
        }
        return price;
    }

    private int[] GetSelectMapChip(int x, int y)
    {
        return null;
    }

    public void BuildBefore()
    {
    }

    /// <summary>
    /// Clears the placed model's new_ mark. This is skipped in destruct mode and while buildNo_ is
    /// -1, as it is when choosing a move source.
    /// </summary>
    public void BuildAfter()
    {
        if (state_ != GameLooper.EDIT_DESTRUCT_MODE && buildNo_ != -1 && apdat_.chipModels_[buildNo_].new_) {
            apdat_.chipModels_[buildNo_].new_ = false;
        }
    }

    /// <summary>
    /// Catching a human makes it the focus and turns on camera tracking. The cursor position at the
    /// start is kept for later comparison.
    /// </summary>
    public void StartCatch(Human human)
    {
        focus_ = human;
        catchHuman_ = human;
        catchMapChip_ = null;
        catchFrame_ = 0;
        catchStartCursorX_ = apdat_.save_.ints[SP.CX];
        catchStartCursorY_ = apdat_.save_.ints[SP.CY];

        ChangeState(5);
        trackingFocus_ = true;
    }

    /// <summary>
    /// Switches to the chip's deck first, so the caught chip is on the deck being shown. No camera
    /// tracking is used for chips.
    /// </summary>
    public void StartCatch(MapChip mc)
    {
        if (mc == null) return;
        if (apdat_.save_.ints[SP.D_CUR] != mc.deck_) {
            ChangeDeck(mc.deck_);
        }
        focus_ = null;
        catchHuman_ = null;
        catchMapChip_ = mc;
        catchFrame_ = 0;
        catchStartCursorX_ = apdat_.save_.ints[SP.CX];
        catchStartCursorY_ = apdat_.save_.ints[SP.CY];
        ChangeState(5);
        trackingFocus_ = false;
    }

    /// <summary>
    /// Same setup as StartCatch for a chip, but without entering state 5; isBuildTrack_ is set
    /// instead.
    /// </summary>
    public void StartCatch2(MapChip mc)
    {
        if (mc == null) return;
        if (apdat_.save_.ints[SP.D_CUR] != mc.deck_) {
            ChangeDeck(mc.deck_);
        }
        focus_ = null;
        catchHuman_ = null;
        catchMapChip_ = mc;
        catchFrame_ = 0;
        catchStartCursorX_ = apdat_.save_.ints[SP.CX];
        catchStartCursorY_ = apdat_.save_.ints[SP.CY];
        trackingFocus_ = false;
        isBuildTrack_ = true;
    }

    public void DrawLayout(MapChip mc, int zlist, int x, int y, int seb, int frame)
    {
        DrawLayout(mc, zlist, x, y, seb, frame, 0, 0);
    }

    public void DrawLayout(MapChip mc, int zlist, int x, int y, int seb, int frame, int flag)
    {
        DrawLayout(mc, zlist, x, y, seb, frame, flag, 0);
    }

    /// <summary>
    /// Queues only the sprite entries whose command is SEB_CMD_WALLPAPER, stepping through the
    /// sprite list two entries at a time and passing i + 1 as the entry index. A null chip or zlist
    /// 0 draws nothing.
    /// </summary>
    public void DrawLayout(MapChip mc, int zlist, int x, int y, int seb, int frame, int flag, int depthOffset)
    {
        if (mc == null || zlist == 0) return;
        int[][] sprites = apdat_.resGame_.seb[seb].GetSprites(frame);
        for (int i = 0; i < sprites.Length; i += 2) {
            if (sprites[i][1] != SebUtil.SEB_CMD_WALLPAPER) continue;

            // Order key built from map type, deck, row and column. Example: type 0, deck 2, yi 5,
            // xi 7 gives 20507. Keys stay distinct only while xi and yi are below 100 and the deck
            // is below 10.
            int z = mc.map_.type_ * 100000 + mc.deck_ * 10000 + mc.yi_ * 100 + mc.xi_;
            InsertGameObjectLayer(zlist, GameObject.AGR_MAPCHIP_LAYOUT, z, apdat_.GetSebDepth(mc, apdat_.resGame_.seb[seb], frame, i) + depthOffset, seb, frame, x, y, flag, i + 1);
        }
    }

    public void GuideRoomMode(data.InvestData invest)
    {
        GuideRoomMode(invest, false);
    }

    /// <summary>
    /// Guide room for an invest's invited character uses text type 0 and a 40-frame wait. Unless
    /// skip is set, event 161 runs with the player name and character name joined by a tab. The
    /// popup then shows and the state switches.
    /// </summary>
    public void GuideRoomMode(data.InvestData invest, bool skip)
    {
        guideHuman_ = null;
        inviteInvest_ = invest;

        focus_ = null;
        catchHuman_ = null;
        trackingFocus_ = false;

        guideRoomType_ = 0;
        guideRoomText_ = GUIDE_ROOM_TEXT[guideRoomType_];
        guideRoomWait_ = 40;

        Character character = apdat_.characters_[invest.inviteChara_];
        if (!skip) {
            apdat_.ExecEvent(161, apdat_.save_.strs[SP.M_NAME] + "\t" + character.name_, null);
        }
        apdat_.AddPopupMessage(0, guideRoomText_, DLGID_TESTLIMIT, PopupMessage.DEFAULT_MAX_FRAME, PopupMessage.CONSTANT_FRAME, 0);
        ChangeState(GameLooper.GUIDE_ROOM_MODE);
    }

    public void GuideRoomMode(Human humant)
    {
        GuideRoomMode(humant, false);
    }

    /// <summary>
    /// Same flow as the invest version, but for an existing human, with text type 1 and no invest
    /// kept.
    /// </summary>
    public void GuideRoomMode(Human human, bool skip)
    {
        Character character = human.GetCharacter();
        guideHuman_ = human;
        inviteInvest_ = null;

        focus_ = null;
        catchHuman_ = null;
        trackingFocus_ = false;

        guideRoomType_ = 1;
        guideRoomText_ = GUIDE_ROOM_TEXT[guideRoomType_];
        guideRoomWait_ = 40;
        if (!skip) {
            apdat_.ExecEvent(161, apdat_.save_.strs[SP.M_NAME] + "\t" + character.name_, null);
        }
        apdat_.AddPopupMessage(0, guideRoomText_, DLGID_TESTLIMIT, PopupMessage.DEFAULT_MAX_FRAME, PopupMessage.CONSTANT_FRAME, 0);
        ChangeState(GameLooper.GUIDE_ROOM_MODE);
    }

    /// <summary>
    /// Sets the current deck and restarts the deck balloon timer. -1 becomes 0, a value of 45 or
    /// more becomes 45 minus itself (50 gives -5), below 5 becomes 0, and anything else becomes 5.
    /// The map's view info is then invalidated and the offscreen reset.
    /// </summary>
    public void ChangeDeck(int deck)
    {
        apdat_.save_.ints[SP.D_CUR] = deck;
        if (deckBaloonTime_ == -1) {
            deckBaloonTime_ = 0;
        }
        else if (deckBaloonTime_ >= 45) {
            deckBaloonTime_ = 45 - deckBaloonTime_;
        }
        else if (deckBaloonTime_ < 5) {
            deckBaloonTime_ = 0;
        }
        else {
            deckBaloonTime_ = 5;
        }
        apdat_.maps_[0].invalidViewInfo_ = true;
        ResetOffscreen();
    }

    private MapChip GetCursorChip()
    {
        return GetChip(apdat_.save_.ints[SP.CX], apdat_.save_.ints[SP.CY]);
    }

    /// <summary>
    /// Finds the chip under a screen position, searching from the current deck down to the open
    /// deck and shifting y by each deck's height. Indoor chips on lower decks are skipped, so they
    /// do not show through. Returns null when nothing is found.
    /// </summary>
    private MapChip GetChip(int x, int y)
    {
        Map map = apdat_.maps_[0];
        for (int deck = apdat_.save_.ints[SP.D_CUR]; deck >= map.GetOpenDeck(); --deck)
        {
            int cx = x;
            int cy = y + map.GetDeckHeight(deck);
            int[] cell = map.GetCellLocation(cx, cy);
            if (!map.CheckDataRange(deck, cell[0], cell[1])) continue;
            MapChip chip = map.deck_[deck].mapchips_[cell[1]][cell[0]];
            if (chip == null || chip.GetModelId() == CM.EMPTY) continue;
            if (deck < apdat_.save_.ints[SP.D_CUR] && chip.CheckIndoor()) continue;
            return chip;
        }
        return null;
    }

    /// <summary>
    /// Flags dangerous buildings that are finished and enterable but have no route out. Only the
    /// border chips of each building are examined. Any neighbour route cost of 0 or more means the
    /// building is connected.
    /// </summary>
    public void LostwayCheck()
    {
        Map map = apdat_.maps_[0];
        Building[] buildingList = map.GetMapChips(MapChip.FLAG_DANGER);
        for (int i = 0; i < buildingList.Length; i++) {
            Building building = buildingList[i];
            if (building.IsConstructing()) continue;
            if (!building.mapchip_.CheckView(MapChip.FLAG_ENABLED_ENTER)) continue;
            bool anyNeighbourNoneVoid = false;
            for (int j = 0; j < building.mapchips_.Length && !anyNeighbourNoneVoid; j++) {
                for (int k = 0; k < building.mapchips_[j].Length && !anyNeighbourNoneVoid; k++) {
                    // 中身は無視
                    if (0 < j && j < building.mapchips_.Length - 1 && 0 < k && k < building.mapchips_[j].Length - 1) continue;
                    MapChip mapChip = building.mapchips_[j][k];
                    if (mapChip == null) continue;
                    for (int u = 0; u < mapChip.neighborRouteCost_[0].Length; u++) {
                        int n = mapChip.neighborRouteCost_[0][u];
                        if (n >= 0) {
                            anyNeighbourNoneVoid = true;
                            break;
                        }
                    }
                }
            }
            if (!anyNeighbourNoneVoid) {
                // ここに建物に対する処置
                buildingList[i].fukidashiNo_ = 6;
                buildingList[i].fukidashiTimeMax_ = 40;
                buildingList[i].fukidashiTime_ = 0;
                // 更新
                buildingList[i].map_.UpdateBuildingList(buildingList[i]);
            }
        }
    }
}
}
