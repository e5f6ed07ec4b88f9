/*
 * Queues the sprites that draw map chips. It first gathers the chips to draw into the shared
 * drawMapChips_ array and drawMapChipCount_. With a clip rectangle it takes them from the map's
 * bucket grid around the camera; with none it copies the map's own list. For every gathered chip
 * it converts chip coordinates to screen coordinates and asks GetZListBits which draw lists the
 * sprite's rectangle belongs to. Non-zero results go to InsertGameObject, InsertGameObjectLayer or
 * DrawLayout, for ground, scaffolding, empty-chip pieces, the model body and per-model overlays.
 * Many overlay frames come from the first task row of the chip's building.
 */
using System;
using java.util;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.graph;
using main;
using data;
using game;

namespace form
{

	public partial class GameForm : MyFormBase
	{
        /// <summary>
        /// When frontClips is not null it is read as a rectangle: element 0 and 1 are x and y, and
        /// 2 and 3 are width and height, as the overlap test at the end shows. A null value selects
        /// the map's precomputed chip list and zero draw offsets. GetZListBits receives the same
        /// value in both modes.
        /// </summary>
        public void MakeZMapChips(Map map, int[] frontClips) {
            // night only feeds the bit-512 test. The later night checks call CheckNightTime
            // directly and do not look at the time-effect setting.
            bool night = apdat_.CheckNightTime() && apdat_.IsTimeEffectEnable();
            // publicInDisp (save slot 10 equal to 1) changes several cases below: the depth rule
            // for model 121, the frame and skip rules for flag-524288 models, the model 1 overlay
            // and the ground-126 pass.
            bool publicInDisp = apdat_.save_.ints[10] == 1;

            int[] mapOffset = map.GetOffset();
            if (frontClips != null) {
                // camLocalX and camLocalY put the camera in the same space as the bucket indices.
                // For example camX_ 300 with viewX_ 100 and offset 50 gives 150, which is bucket
                // column 150 / 44 = 3.
                int camLocalX = this.camX_ - map.viewX_ - mapOffset[0];
                int camLocalY = this.camY_ - map.viewY_ - mapOffset[1];
                // Buckets are 44 pixels wide (5*2*4+4) and 36 pixels tall. For example, camLocalX = 100
                // gives column 2. Clamping keeps the start and end indices inside bspList_ even
                // when the camera is past the map edge.
                int startX = AppData.Clamp(camLocalX / (5 * 2 * 4 + 4), 0, map.bspList_[0].Length - 1);
                int startY = AppData.Clamp(camLocalY / 36, 0, map.bspList_.Length - 1);
                // The end indices cover the view width and height, and the loops include them, so
                // a partly visible bucket at the far edge is still scanned.
                int endX = AppData.Clamp((camLocalX + VIEW_W) / (5 * 2 * 4 + 4), 0, map.bspList_[0].Length - 1);
                int endY = AppData.Clamp((camLocalY + VIEW_H) / 36, 0, map.bspList_.Length - 1);
                // Only the bucket path resets the count. The copy path below overwrites it with
                // the map's own count.
                this.drawMapChipCount_ = 0;
                for (int i = startY; i <= endY; i++) {
                    for (int j = startX; j <= endX; j++) {
                        Vector bucket = map.bspList_[i][j];
                        for (int k = 0; k < bucket.Size(); k++) {
                            MapChip mapchip = (MapChip)bucket.ElementAt(k);
                            // A chip listed in several buckets is added once, because inserted_
                            // marks it for the rest of the gather. Null entries are skipped.
                            if (mapchip != null && !mapchip.inserted_) {
                                this.drawMapChips_[this.drawMapChipCount_] = mapchip;
                                this.drawMapChipCount_ += 1;
                                mapchip.inserted_ = true;
                            }
                        }
                    }
                }
                // inserted_ is cleared right after gathering. Without this step, the next call
                // would treat these chips as already added and drop them.
                for (int i = 0; i < this.drawMapChipCount_; i++) {
                    this.drawMapChips_[i].inserted_ = false;
                }
            } else {
                // The array only grows. Later calls with fewer chips reuse the larger buffer and
                // read just drawMapChipCount_ entries.
                if (map.drawMapChipCount_ > this.drawMapChips_.Length) {
                    this.drawMapChips_ = new MapChip[map.drawMapChipCount_];
                }
                this.drawMapChipCount_ = map.drawMapChipCount_;
                Array.Copy(map.drawMapChips_, this.drawMapChips_, this.drawMapChipCount_);
            }
            // The screen offsets shift chip draw positions by the camera and the map offset, with
            // VIEW_Y added vertically. camX_ 300 and mapOffset[0] 50 give drawXOffset -250, so a
            // chip with drawX_ 260 lands at x 10.
            int drawXOffset = 0 - this.camX_ + mapOffset[0];
            int drawYOffset = GameForm.VIEW_Y - this.camY_ + mapOffset[1];
            // Without a clip rectangle, chips are queued at their raw drawX_ and drawY_.
            if (frontClips == null) {
                drawXOffset = (drawYOffset = 0);
            }
            MapChip[] mapChips = this.drawMapChips_;
            int drawMapChipCount = this.drawMapChipCount_;
            for (int l = 0; l < drawMapChipCount; l++) {
                MapChip mapChip = mapChips[l];
                int px = mapChip.drawX_ + drawXOffset;
                int py = mapChip.drawY_ + drawYOffset;
                int offsetNormalMode = 0;
                // View flag bit 512 marks chips that have a night variant. offsetNormalMode = 1
                // selects that variant only while night time and time effects are both on.
                if (night && (mapChip.viewFlag_ & 512) != 0) {
                    offsetNormalMode = 1;
                }
                // Ground pass: bit 16 of viewFlag_ asks for the ground sprite under a chip that is
                // not being built. Its depth is the deck base depth, map type times 1000000000
                // plus deck times 50000000, minus DLGID_TESTLIMIT. For map type 1 and deck 2 that
                // is 1100000000 minus DLGID_TESTLIMIT, so ground sorts just below the collapsed
                // body depth used further down.
                if (!mapChip.IsConstructing() && (mapChip.viewFlag_ & 16) != 0) {
                    int[] groundRect = apdat_.GetBRectSeb(GetChipSeb(apdat_.chipModels_[(int)mapChip.groundModel_]), px, py, (int)mapChip.groundFrame_);
                    int groundListBits = GetZListBits(frontClips, 4, groundRect);
                    if (groundListBits != 0) {
                        InsertGameObject(groundListBits, 10, (int)mapChip.groundModel_ * 10000 + mapChip.yi_ * DLGID_TESTLIMIT + mapChip.xi_, mapChip.map_.type_* 1000000000 + (int)mapChip.deck_* 50000000 - DLGID_TESTLIMIT, apdat_.chipModels_[(int)mapChip.groundModel_].seb_, (int)mapChip.groundFrame_, px, py, offsetNormalMode);
                    }
                    // If neither bit 2 nor bit 4 (mask 6) is set, the chip only needed its ground,
                    // so the rest of its handling is skipped. Chips that are being built never
                    // reach this test.
                    if ((mapChip.viewFlag_ & 6) == 0) {
                        continue;
                    }
                }
                // Chips for which CheckChild is true stop here after the ground pass. They keep
                // their ground but get none of the sprites below.
                if (mapChip.CheckChild()) {
                    continue;
                }
                ChipModel chipModel = mapChip.GetModel();
                Building building = mapChip.GetBuilding();
                int xi = mapChip.xi_;
                int yi = mapChip.yi_;
                // While a chip is being built, the sprite set of chip model 8 is drawn on every
                // cell of the model's footprint with the chip's build frame. Bit 4 of a local copy
                // of the view flags is swapped for bit 2 before the visibility test, the same
                // substitution used for viewListBits further down.
                if (mapChip.IsConstructing()) {
                    int buildFrame = mapChip.GetBuildFrame();
                    int viewFlag = mapChip.viewFlag_;
                    if (BitUtil.Check(viewFlag, 4)) {
                        viewFlag = BitUtil.Off(viewFlag, 4) | 2;
                    }
                    for (int m = 0; m < chipModel.sizeHeight_; m++) {
                        for (int n = 0; n < chipModel.sizeWidth_; n++) {
                            // The chip at xi_, yi_ is the bottom-right cell of the footprint: rows
                            // run from yi_ - (height - 1) to yi_, and columns run the same way. A
                            // model 2 wide and 3 tall at xi_ 10, yi_ 5 covers rows 3 to 5 and
                            // columns 9 to 10, six cells in all.
                            MapChip chip = mapChip.map_.deck_[(int)mapChip.deck_].mapchips_[mapChip.yi_ - (chipModel.sizeHeight_ - 1) + m][mapChip.xi_ - (chipModel.sizeWidth_ - 1) + n];
                            // px and py are overwritten per cell, so each scaffold piece sits on
                            // its own cell's draw position.
                            px = chip.drawX_ + drawXOffset;
                            py = chip.drawY_ + drawYOffset;
                            int[] scaffoldRect = apdat_.GetBRectSeb(apdat_.resChip_.seb[apdat_.chipModels_[8].seb_], px, py, buildFrame);
                            int scaffoldListBits = GetZListBits(frontClips, viewFlag, scaffoldRect);
                            if (scaffoldListBits != 0) {
                                // footprintDepth is 20000 * height * width. For a 2x2 model it is 80000, so
                                // each footprint row adds 40000 to the depth. Later rows therefore
                                // sort in front of earlier ones.
                                int footprintDepth = 40000 * chipModel.sizeHeight_ * chipModel.sizeWidth_ / 2;
                                int cellDepth = mapChip.depth_ + m * (footprintDepth / chipModel.sizeWidth_) + n * (footprintDepth % chipModel.sizeWidth_) / chipModel.sizeWidth_;
                                InsertGameObject(scaffoldListBits, 3, chipModel.id_ * 10000 + yi * DLGID_TESTLIMIT + xi, cellDepth, apdat_.chipModels_[8].seb_, buildFrame, px, py, offsetNormalMode);
                            }
                        }
                    }
                } else if (mapChip.IsEmptyChip()) {
                    // Empty chips draw up to four pieces from game sprite set 49. Each row holds a
                    // view flag to test and a depth step. Piece i uses frame i, and a step of 1
                    // adds DLGID_TESTLIMIT to the chip depth. With viewFlag_ 32 | 64, frames 1 and
                    // 3 are queued, and frame 3 gets the added DLGID_TESTLIMIT.
                    int[][] flagSteps = new int[][]{new int[]
					{
						256,
						0
					}, new int[]
					{
						32,
						0
					}, new int[]
					{
						128,
						1
					}, new int[]
					{
						64,
						1
					}};
                    for (int i = 0; i < flagSteps.Length; i++) {
                        if ((mapChip.viewFlag_ & (ushort)flagSteps[i][0]) != 0) {
                            int[] pieceRect = apdat_.GetBRectSeb(apdat_.resGame_.seb[49], px, py, i);
                            int pieceListBits = GetZListBits(frontClips, 4, pieceRect);
                            if (pieceListBits != 0) {
                                // Empty-chip pieces are keyed by cell only, with 4 as the second
                                // argument.
                                InsertGameObject(pieceListBits, 4, yi * DLGID_TESTLIMIT + xi, mapChip.depth_ + flagSteps[i][1] * DLGID_TESTLIMIT, 49, i, px, py, offsetNormalMode);
                            }
                        }
                    }
                } else if (chipModel != null) {
                    // Models with flag 8192, and model 61 once its frame is 1 or more, clear bit
                    // 0, so the normal variant is drawn even at night.
                    if (chipModel.Check(8192) || (chipModel.id_ == 61 && mapChip.GetFrame() >= 1)) {
                        offsetNormalMode = BitUtil.Off(offsetNormalMode, 1);
                    }
                    // A type-0 model whose building's first human has state 5 turns bit 0 on
                    // whenever time effects are enabled, even in daytime. building is read here
                    // without a null check, so type-0 chips need a building.
                    if (chipModel.type_ == 0 && apdat_.IsTimeEffectEnable() && building.humans_.Size() > 0 && ((Human)building.humans_.FirstElement()).state_ == 5) {
                        offsetNormalMode |= 1;
                    }
                    Seb chipSeb = null;
                    int[] rect = null;
                    chipSeb = GetChipSeb(chipModel);
                    int depth = mapChip.depth_;
                    // Chips with flag 2 draw their body at the deck base depth instead of depth_,
                    // which is DLGID_TESTLIMIT above the ground pass depth. Models 123 and 124 are
                    // always excluded, and model 121 is excluded only while publicInDisp is off.
                    // For map type 0 and deck 1 the collapsed depth is 50000000.
                    if (mapChip.Check(2) && ((chipModel.id_ != 121 || publicInDisp) && chipModel.id_ != 124 && chipModel.id_ != 123)) {
                        depth = mapChip.map_.type_ * 1000000000 + (int)mapChip.deck_ * 50000000;
                    }
                    int frameNo = mapChip.GetFrame();
                    // A background frame on a cell that the deck's CheckShipIndoor2 reports resets
                    // the mode to 0, which overrides both earlier adjustments.
                    if (chipModel.CheckBackground(frameNo) && mapChip.map_.deck_[(int)mapChip.deck_].CheckShipIndoor2(mapChip.xi_, mapChip.yi_)) {
                        offsetNormalMode = 0;
                    }
                    // rect is the screen rectangle of the body for the resolved frame. Both
                    // list-bit masks and the model 1 overlay test use it, and the ground-126 pass
                    // at the end overwrites it.
                    rect = apdat_.GetBRectSeb(chipSeb, px, py, frameNo);
                    int bodyListBits = 0;
                    // Type-0 models draw their body through list bit 2, and all other models
                    // through list bit 4. viewListBits uses the chip's own view flags with bit 4
                    // replaced by 2, and it feeds the overlays queued later.
                    if (chipModel.type_ == 0) {
                        bodyListBits = GetZListBits(frontClips, 2, rect);
                    } else {
                        bodyListBits = GetZListBits(frontClips, 4, rect);
                    }
                    int viewListBits = GetZListBits(frontClips, BitUtil.Off(mapChip.viewFlag_, 4) | 2, rect);
                    // The body is queued when either mask is non-zero, but each branch passes only
                    // one of the two masks to its insert, so a branch can pass a zero mask. The
                    // overlay blocks after this one run whether or not the body was visible.
                    bool bodyVisible = bodyListBits != 0 || viewListBits != 0;
                    if (bodyVisible) {
                        if (chipModel.type_ == 0) {
                            // A type-0 model with data_[0] equal to 0 is a single object.
                            // Otherwise the body is split into layer 0 at depth and layer 1 at
                            // depth plus DLGID_TESTLIMIT. The second layer is left out when the
                            // chip sizeWidth_ columns to the left holds model 115.
                            if (chipModel.data_[0] == 0) {
                                InsertGameObject(bodyListBits, 3, chipModel.id_ * 10000 + yi * DLGID_TESTLIMIT + xi, depth, chipModel.seb_, frameNo, px, py, offsetNormalMode);
                            } else {
                                InsertGameObjectLayer(bodyListBits, 3, chipModel.id_ * 10000 + yi * DLGID_TESTLIMIT + xi, depth, chipModel.seb_, frameNo, px, py, offsetNormalMode, 0);
                                if (mapChip.map_.deck_[(int)mapChip.deck_].mapchips_[mapChip.yi_][mapChip.xi_ - chipModel.sizeWidth_].GetModelId() != 115) {
                                    InsertGameObjectLayer(bodyListBits, 3, chipModel.id_ * 10000 + yi * DLGID_TESTLIMIT + xi, depth + DLGID_TESTLIMIT, chipModel.seb_, frameNo, px, py, offsetNormalMode, 1);
                                }
                            }
                        } else {
                            // Model 136 shows frame 1 while its building has any queued task,
                            // whatever GetFrame returned.
                            if (chipModel.id_ == 136 && building.GetTaskSize() > 0) {
                                frameNo = 1;
                            }
                            // Models with flag 524288 are queued with viewListBits and MINI_SIZE_W
                            // as the second argument. When publicInDisp is off, model 160 swaps
                            // frame 2 for 8, and model DLGID_TESTLIMIT is not drawn.
                            if (chipModel.Check(524288)) {
                                if (!publicInDisp) {
                                    if (frameNo == 2 && chipModel.id_ == 160) {
                                        frameNo = 8;
                                    }
                                    if (chipModel.id_ == DLGID_TESTLIMIT) {
                                        // This continue ends the whole chip, so none of the
                                        // overlay blocks below run for it.
                                        continue;
                                    }
                                }
                                InsertGameObject(viewListBits, MINI_SIZE_W, chipModel.id_ * 10000 + yi * DLGID_TESTLIMIT + xi, depth, chipModel.seb_, frameNo, px, py, offsetNormalMode);
                            } else {
                                // At night, with save slot 68 set to 1, model 108 remaps frames to
                                // values from 29 to 41. The tests are separate ifs rather than
                                // else-if, so a value produced by one remap is compared again by
                                // every later test. Frames 26, 27, 28, 23, 33, BOTTOM_INFO_BAR and
                                // VIEW_Y also queue an extra layer-1 object with the unmapped
                                // frame before switching. For example, frame 33 queues layer 1
                                // with frame 33 and then continues with 40.
                                if (chipModel.id_ == 108 && apdat_.CheckNightTime() && apdat_.save_.ints[68] == 1) {
                                    int sourceFrame = frameNo;
                                    if (frameNo == 7) {
                                        frameNo = 29;
                                    }
                                    if (frameNo == MINI_SIZE_W) {
                                        frameNo = 30;
                                    }
                                    if (frameNo == 1) {
                                        frameNo = 38;
                                    }
                                    if (frameNo == 26) {
                                        InsertGameObjectLayer(bodyListBits, 3, chipModel.id_ * 10000 + yi * DLGID_TESTLIMIT + xi, depth, chipModel.seb_, frameNo, px, py, offsetNormalMode, 1);
                                        frameNo = 38;
                                    }
                                    if (frameNo == 2) {
                                        frameNo = 39;
                                    }
                                    if (frameNo == 3) {
                                        frameNo = 39;
                                    }
                                    if (frameNo == BOTTOM_INFO_BAR) {
                                        InsertGameObjectLayer(bodyListBits, 3, chipModel.id_ * 10000 + yi * DLGID_TESTLIMIT + xi, depth, chipModel.seb_, frameNo, px, py, offsetNormalMode, 1);
                                        frameNo = 39;
                                    }
                                    if (frameNo == 27 || frameNo == 28) {
                                        InsertGameObjectLayer(bodyListBits, 3, chipModel.id_ * 10000 + yi * DLGID_TESTLIMIT + xi, depth, chipModel.seb_, frameNo, px, py, offsetNormalMode, 1);
                                        frameNo = 39;
                                    }
                                    if (frameNo == 32) {
                                        frameNo = 40;
                                    }
                                    if (frameNo == 33) {
                                        InsertGameObjectLayer(bodyListBits, 3, chipModel.id_ * 10000 + yi * DLGID_TESTLIMIT + xi, depth, chipModel.seb_, frameNo, px, py, offsetNormalMode, 1);
                                        frameNo = 40;
                                    }
                                    if (frameNo == 9) {
                                        frameNo = 41;
                                    }
                                    if (frameNo == 23) {
                                        InsertGameObjectLayer(bodyListBits, 3, chipModel.id_ * 10000 + yi * DLGID_TESTLIMIT + xi, depth, chipModel.seb_, frameNo, px, py, offsetNormalMode, 1);
                                        frameNo = 41;
                                    }
                                    if (frameNo == VIEW_Y) {
                                        InsertGameObjectLayer(bodyListBits, 3, chipModel.id_ * 10000 + yi * DLGID_TESTLIMIT + xi, depth, chipModel.seb_, frameNo, px, py, offsetNormalMode, 1);
                                        frameNo = 41;
                                    }
                                    // Any remap clears offsetNormalMode, so remapped frames are
                                    // drawn without the bit-0 variant. An unmapped frame keeps the
                                    // mode chosen earlier.
                                    if (sourceFrame != frameNo) {
                                        offsetNormalMode = 0;
                                    }
                                }
                                // Model 108 at frame 23 adds a layer-1 copy that sorts
                                // DLGID_TESTLIMIT above the chip one row up and one column right,
                                // but only when that neighbour is deeper than this chip. At night
                                // with slot 68 set, frame 23 has already become 41, so this copy
                                // is not added then.
                                if (chipModel.id_ == 108 && frameNo == 23) {
                                    MapChip upperRight = mapChip.map_.deck_[(int)mapChip.deck_].mapchips_[mapChip.yi_ - 1][mapChip.xi_ + 1];
                                    if (mapChip.depth_ < upperRight.depth_) {
                                        InsertGameObjectLayer(bodyListBits, 3, chipModel.id_ * 10000 + yi * DLGID_TESTLIMIT + xi, upperRight.depth_ + DLGID_TESTLIMIT, chipModel.seb_, frameNo, px, py, offsetNormalMode, 1);
                                    }
                                }
                                // The plain body uses viewListBits for outdoor chips of models
                                // with flag 16777216 and for models 45 and 61. Every other model
                                // uses bodyListBits.
                                bool useViewList = ((chipModel.flag_ & 16777216) != 0 && mapChip.CheckOutdoor()) || chipModel.id_ == 45 || chipModel.id_ == 61;
                                InsertGameObject((useViewList ? viewListBits : bodyListBits), 3, chipModel.id_ * 10000 + yi * DLGID_TESTLIMIT + xi, depth, chipModel.seb_, frameNo, px, py, offsetNormalMode);
                            }
                        }
                    }
                    // Overlays use the chip's own depth_, so the collapsed base depth from the
                    // flag-2 case only affects the body. The ground-126 pass at the end adds to
                    // this reset value.
                    depth = mapChip.depth_;
                    int[] task = null;
                    int timer = 0;
                    // The first task supplies the animation timer (element 0), a duration (element
                    // 1) and a direction (element 2). A negative timer counts as having no task,
                    // but timer keeps that negative value.
                    if (building != null && building.task_ != null && building.GetTaskSize() > 0) {
                        task = (int[])building.task_.FirstElement();
                        timer = task[0];
                        if (timer < 0) {
                            task = null;
                        }
                    }
                    // The blocks from here add overlays selected by model id. Parts drawn with the
                    // body test bodyListBits, and parts that follow the view flags test
                    // viewListBits. Many of these blocks read building without a null check.
                    if (chipModel.id_ == 116 && bodyListBits != 0) {
                        this.DrawLayout(mapChip, bodyListBits, px, py, 48, 0, offsetNormalMode);
                    }
                    // Model 117 queues both frames of game sprite set 123 and both frames of
                    // layout 124. The second of each pair is 25000000 deeper than the chip.
                    if (chipModel.id_ == 117 && bodyListBits != 0) {
                        InsertGameObject(bodyListBits, 4, yi * DLGID_TESTLIMIT + xi, mapChip.depth_, 123, 0, px, py, offsetNormalMode);
                        InsertGameObject(bodyListBits, 4, yi * DLGID_TESTLIMIT + xi, mapChip.depth_ + 25000000, 123, 1, px, py, offsetNormalMode);
                        this.DrawLayout(mapChip, bodyListBits, px, py, 124, 0, offsetNormalMode);
                        this.DrawLayout(mapChip, bodyListBits, px, py, 124, 1, offsetNormalMode, 25000000);
                    }
                    // Model 1 on an even frame adds layout 48 on the chip to its right when
                    // publicInDisp is on or the chip's deck equals save slot 37. The overlay is
                    // drawn as the right-hand chip, at that chip's draw position.
                    if (chipModel.id_ == 1 && mapChip.GetFrame() % 2 == 0 && (publicInDisp || (int)mapChip.deck_ == apdat_.save_.ints[37])) {
                        int overlayListBits = GetZListBits(frontClips, 4, rect);
                        if (overlayListBits != 0) {
                            MapChip rightChip = mapChip.map_.deck_[(int)mapChip.deck_].mapchips_[mapChip.yi_][mapChip.xi_ + 1];
                            int rightX = rightChip.drawX_ + drawXOffset;
                            int rightY = rightChip.drawY_ + drawYOffset;
                            // The chip one deck lower, at the same right-hand cell, picks the
                            // frame: 2 when it holds model 117, otherwise 1. deck_ - 1 is indexed
                            // directly, so this path needs the chip to be on deck 1 or higher.
                            MapChip belowChip = mapChip.map_.deck_[mapChip.deck_ - 1].mapchips_[mapChip.yi_][mapChip.xi_ + 1];
                            if (belowChip.GetModelId() == 117) {
                                this.DrawLayout(rightChip, overlayListBits, rightX, rightY, 48, 2, offsetNormalMode);
                            } else {
                                this.DrawLayout(rightChip, overlayListBits, rightX, rightY, 48, 1, offsetNormalMode);
                            }
                        }
                    }
                    // Model 110 scans every human on the map to find one on the same deck whose
                    // cell, as reported by GetCellLocation, equals xi_, yi_. The scan stops at the
                    // first match.
                    if (chipModel.id_ == 110 && viewListBits != 0) {
                        bool occupied = false;
                        for (int humanIndex = 0; humanIndex < mapChip.map_.allHumans_.Size(); humanIndex++) {
                            Human human = (Human)mapChip.map_.allHumans_.ElementAt(humanIndex);
                            if (human.deck_ == mapChip.deck_) {
                                int[] cellLocation = mapChip.map_.GetCellLocation((int)human.x_, (int)human.y_);
                                if (mapChip.xi_ == cellLocation[0] && mapChip.yi_ == cellLocation[1]) {
                                    occupied = true;
                                    break;
                                }
                            }
                        }
                        // Sprite set 50 is used by default, and MINI_SIZE_W when the chip frame is
                        // 1. At night with slot 68 set, frames shift by 4 and the mode is cleared.
                        int spno = 50;
                        if (mapChip.GetFrame() == 1) {
                            spno = MINI_SIZE_W;
                        }
                        int nightShift = 0;
                        if (apdat_.CheckNightTime() && apdat_.save_.ints[68] == 1) {
                            nightShift = 4;
                            offsetNormalMode = 0;
                        }
                        // An occupied chip queues frames shift+1 and shift+2, plus shift+3 when
                        // its deck is below save slot 37. An empty chip queues only frame shift.
                        // At night, an occupied chip on a lower deck draws frames 5, 6 and 7. Each
                        // depth comes from GetSebDepth with the matching index.
                        if (occupied) {
                            InsertGameObject(viewListBits, 4, yi * DLGID_TESTLIMIT + xi, apdat_.GetSebDepth(mapChip, apdat_.resGame_.seb[spno], 1, 0), spno, nightShift + 1, px, py, offsetNormalMode);
                            InsertGameObject(viewListBits, 4, yi * DLGID_TESTLIMIT + xi, apdat_.GetSebDepth(mapChip, apdat_.resGame_.seb[spno], 2, 0), spno, nightShift + 2, px, py, offsetNormalMode);
                            if ((int)mapChip.deck_ < apdat_.save_.ints[37]) {
                                InsertGameObject(viewListBits, 4, yi * DLGID_TESTLIMIT + xi, apdat_.GetSebDepth(mapChip, apdat_.resGame_.seb[spno], 3, 0), spno, nightShift + 3, px, py, offsetNormalMode);
                            }
                        } else {
                            InsertGameObject(viewListBits, 4, yi * DLGID_TESTLIMIT + xi, apdat_.GetSebDepth(mapChip, apdat_.resGame_.seb[spno], 0, 0), spno, nightShift, px, py, offsetNormalMode);
                        }
                    }
                    // Model 115 at frame 0, on a deck below save slot 37, adds two pieces from
                    // sprite set 51. The second piece is shifted BOTTOM_INFO_BAR right and
                    // MINI_SIZE_W up, with -11 as an extra GetSebDepth argument. Both pieces sit
                    // 40000 below their computed depth. At night with slot 68 set they use frame 2
                    // and the mode is cleared.
                    if (chipModel.id_ == 115 && bodyListBits != 0 && mapChip.GetFrame() == 0 && (int)mapChip.deck_ < apdat_.save_.ints[37]) {
                        int x = px + 4;
                        int y = py + 2;
                        int nightShift = 0;
                        if (apdat_.CheckNightTime() && apdat_.save_.ints[68] == 1) {
                            nightShift = 2;
                            offsetNormalMode = 0;
                        }
                        InsertGameObject(bodyListBits, 4, yi * DLGID_TESTLIMIT + xi, apdat_.GetSebDepth(mapChip, apdat_.resGame_.seb[51], 0, 0) - 40000, 51, nightShift, x, y, offsetNormalMode);
                        InsertGameObject(bodyListBits, 4, yi * DLGID_TESTLIMIT + xi, apdat_.GetSebDepth(mapChip, apdat_.resGame_.seb[51], 0, 0, -11) - 40000, 51, nightShift, x + BOTTOM_INFO_BAR, y - MINI_SIZE_W, offsetNormalMode);
                    }
                    // Model 77 draws layout 54 with the body. With the view flags it then draws a
                    // quality layout, a worker, an optional setting layout and node items.
                    if (chipModel.id_ == 77) {
                        if (bodyListBits != 0) {
                            this.DrawLayout(mapChip, bodyListBits, px, py, 54, 0, offsetNormalMode);
                        }
                        if (viewListBits != 0) {
                            int quality = building.GetQuality();
                            // Quality picks layout 90, 91 or 92 in steps of 80, clamped. For
                            // example, quality 170 gives 170 / 80 = 2, so layout 92. Quality 500
                            // also gives 92, and any value below 80 gives 90.
                            this.DrawLayout(mapChip, viewListBits, px, py, 90 + AppData.Clamp(quality / 80, 0, 2), 0, offsetNormalMode);
                            int X = px;
                            int Y = py;
                            if (task != null) {
                                int workerFrame = 3;
                                // Until 8 ticks before the task ends, workerFrame toggles between frames
                                // 1 and 2 every 2 ticks. For example, timer 6 gives 1 + 3%2 = 2.
                                // In the last 8 ticks it stays at 3.
                                if (timer < task[1] - 8) {
                                    workerFrame = 1 + timer / 2 % 2;
                                }
                                // task[2] sets where the worker stands. A value of 0 moves it 6
                                // right and 3 up, 1 moves it 4 left and 2 down, and any other
                                // value leaves it at the chip position.
                                if (task[2] == 0) {
                                    X = px + 6;
                                    Y = py - 3;
                                } else if (task[2] == 1) {
                                    X = px - 4;
                                    Y = py + 2;
                                }
                                this.DrawLayout(mapChip, viewListBits, X, Y, 29, workerFrame, offsetNormalMode);
                            } else {
                                this.DrawLayout(mapChip, viewListBits, X, Y, 29, 0, offsetNormalMode);
                            }
                            // specialSetting_ of -1 means no setting. Otherwise it indexes
                            // itemData_, and the item's data_[0][0] is added to 90 to pick the
                            // layout.
                            if (building.specialSetting_ != -1) {
                                ItemData itemData = apdat_.itemData_[building.specialSetting_];
                                this.DrawLayout(mapChip, viewListBits, px, py, 90 + itemData.data_[0][0], 0, offsetNormalMode);
                            }
                            // Node items are drawn one per entry of nodeTable_[0], skipping
                            // entries with an empty argument array or item id -1. The item's
                            // data_[0][0] goes in the third argument, with 15 as the second and
                            // sprite set 0. The frame is 0 when the node's second argument is 1
                            // and 1 otherwise.
                            for (int nodeIndex = 0; nodeIndex < chipModel.nodeTable_[0].Length; nodeIndex++) {
                                if (building.nodeArgs_[nodeIndex].Length != 0) {
                                    int itemId = building.nodeArgs_[nodeIndex][0];
                                    int arg1 = building.nodeArgs_[nodeIndex][1];
                                    if (itemId != -1) {
                                        ItemData nodeItem = apdat_.itemData_[itemId];
                                        X = px + chipModel.nodeTable_[0][nodeIndex][2] - 7;
                                        Y = py + chipModel.nodeTable_[0][nodeIndex][3] - 9;
                                        // Subtracting drawYOffset turns the screen y back into
                                        // unshifted chip-space y. The depth lookup therefore does
                                        // not depend on the camera position.
                                        InsertGameObject(viewListBits, 15, nodeItem.data_[0][0], mapChip.GetDepth(mapChip.ScreenToLocalY(Y - drawYOffset)), 0, (arg1 == 1) ? 0 : 1, X, Y, offsetNormalMode);
                                    }
                                }
                            }
                        }
                    }
                    // Model 56 follows model 77's pattern with layouts 116 and 117. The worker
                    // frame is 1 only while task[0] is 5 to 14, and 0 otherwise.
                    if (chipModel.id_ == 56) {
                        if (bodyListBits != 0) {
                            this.DrawLayout(mapChip, bodyListBits, px, py, 116, 0, offsetNormalMode);
                        }
                        if (viewListBits != 0) {
                            int X = px;
                            int Y = py;
                            if (task != null) {
                                int frame;
                                if (task[0] < 5) {
                                    frame = 0;
                                } else if (task[0] < 15) {
                                    frame = 1;
                                } else if (task[0] < 20) {
                                    frame = 0;
                                } else {
                                    frame = 0;
                                }
                                // Direction 0 moves the worker 10 left and 5 up, direction 1 moves
                                // it 4 right and 2 down, and any other value leaves it in place.
                                if (task[2] == 0) {
                                    X = px - 10;
                                    Y = py - 5;
                                } else if (task[2] == 1) {
                                    X = px + 4;
                                    Y = py + 2;
                                }
                                this.DrawLayout(mapChip, viewListBits, X, Y, 117, frame, offsetNormalMode);
                            } else {
                                this.DrawLayout(mapChip, viewListBits, X, Y, 117, 0, offsetNormalMode);
                            }
                            // When Jp() is true, each node gets a backing sprite from set 118
                            // sorted one local row up, and the item itself only when its second
                            // argument is 1. Positions are 2 right and 1 down from those in the
                            // other branch. In the other branch the item is always drawn, with
                            // frame 0 or 1 set by that argument.
                            if (GameForm.Jp()) {
                                for (int nodeIndex = 0; nodeIndex < chipModel.nodeTable_[0].Length; nodeIndex++) {
                                    if (building.nodeArgs_[nodeIndex].Length != 0) {
                                        int itemId = building.nodeArgs_[nodeIndex][0];
                                        int arg1 = building.nodeArgs_[nodeIndex][1];
                                        if (itemId != -1) {
                                            ItemData nodeItem = apdat_.itemData_[itemId];
                                            X = px + chipModel.nodeTable_[0][nodeIndex][2] + 10 + 2;
                                            Y = py + chipModel.nodeTable_[0][nodeIndex][3] - 5 + 1;
                                            InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(Y - drawYOffset) - 1), 118, 0, X, Y - 4, offsetNormalMode);
                                            if (arg1 == 1) {
                                                InsertGameObject(viewListBits, 15, nodeItem.data_[0][0], mapChip.GetDepth(mapChip.ScreenToLocalY(Y - drawYOffset)), 0, 0, X, Y - 4, offsetNormalMode);
                                            }
                                        }
                                    }
                                }
                            } else {
                                for (int nodeIndex = 0; nodeIndex < chipModel.nodeTable_[0].Length; nodeIndex++) {
                                    if (building.nodeArgs_[nodeIndex].Length != 0) {
                                        int itemId = building.nodeArgs_[nodeIndex][0];
                                        int arg1 = building.nodeArgs_[nodeIndex][1];
                                        if (itemId != -1) {
                                            ItemData nodeItem = apdat_.itemData_[itemId];
                                            X = px + chipModel.nodeTable_[0][nodeIndex][2] + 10;
                                            Y = py + chipModel.nodeTable_[0][nodeIndex][3] - 5;
                                            InsertGameObject(viewListBits, 15, nodeItem.data_[0][0], mapChip.GetDepth(mapChip.ScreenToLocalY(Y - drawYOffset)), 0, (arg1 == 1) ? 0 : 1, X + 1, Y - 4, offsetNormalMode);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // For model 53, node argument 0 is a lift and argument 1 a slide, both divided
                    // by 1000 into pixels. Sliding moves the pieces 2 right and 1 up per 1000, so
                    // slide 5000 moves them 10 right and 5 up. Frame 1 of set 115 is drawn at the
                    // slid position, and frame 0 is drawn lift / 1000 higher.
                    if (chipModel.id_ == 53 && viewListBits != 0) {
                        for (int nodeIndex = 0; nodeIndex < chipModel.nodeTable_[0].Length; nodeIndex++) {
                            if (building.nodeArgs_[nodeIndex].Length != 0) {
                                int[] nodeArgs = building.nodeArgs_[nodeIndex];
                                int lift = nodeArgs[0];
                                int slide = nodeArgs[1];
                                int x = px + chipModel.nodeTable_[0][nodeIndex][2];
                                int y = py + chipModel.nodeTable_[0][nodeIndex][3];
                                x += 8;
                                y += 0;
                                x += slide * 2 / 1000;
                                y -= slide * 1 / 1000;
                                InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset - 2)), 115, 1, x, y, offsetNormalMode);
                                y -= lift / 1000;
                                InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 115, 0, x, y, offsetNormalMode);
                            }
                        }
                    }
                    // Model 31 reads node arguments 0, 1, 2 and 6. Argument 6, not nodeIndex,
                    // chooses the nodeTable_ entry used as the anchor, and when it is 1, arguments
                    // 0 and 2 change sign. With argument 0 at 3000 and argument 2 at 1000, the
                    // piece moves 6 - 2 = 4 right and 3 + 1 = 4 up. The lift then raises frame 0
                    // as for model 53.
                    if (chipModel.id_ == 31 && viewListBits != 0) {
                        for (int nodeIndex = 0; nodeIndex < chipModel.nodeTable_[0].Length; nodeIndex++) {
                            if (building.nodeArgs_[nodeIndex].Length != 0) {
                                int[] nodeArgs = building.nodeArgs_[nodeIndex];
                                int num41 = nodeArgs[0];
                                int lift = nodeArgs[1];
                                int num43 = nodeArgs[2];
                                int num44 = nodeArgs[6];
                                if (num44 == 1) {
                                    num41 *= -1;
                                    num43 *= -1;
                                }
                                int x = px + chipModel.nodeTable_[0][num44][2];
                                int y = py + chipModel.nodeTable_[0][num44][3];
                                x = x + num41 * 2 / 1000 - num43 * 2 / 1000;
                                y = y - num41 * 1 / 1000 - num43 * 1 / 1000;
                                InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset - 2)), 115, 1, x, y, offsetNormalMode);
                                y -= lift / 1000;
                                InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 115, 0, x, y, offsetNormalMode);
                            }
                        }
                    }
                    // Model 16 draws layout 53, then sprite 88 with a stage frame 12 right and 8
                    // up from the chip, with the task's item beside it, and finally the node
                    // items. task[3] indexes itemData_. Category 4 items follow a different
                    // timeline from all other categories.
                    if (chipModel.id_ == 16 && viewListBits != 0) {
                        this.DrawLayout(mapChip, viewListBits, px, py, 53, 0, offsetNormalMode);
                        int x = px + 12;
                        int y = py - 8;
                        if (task != null) {
                            int stage = 0;
                            ItemData taskItem = apdat_.itemData_[task[3]];
                            // Category 4 timeline: a timer under 5 is stage 0, under 15 stage 1
                            // and under 19 stage 2. After that it is stage 3, where no item is
                            // drawn.
                            if (taskItem.category_ == 4) {
                                if (timer < 5) {
                                    stage = 0;
                                } else if (timer < 15) {
                                    stage = 1;
                                } else if (timer < 19) {
                                    stage = 2;
                                } else {
                                    stage = 3;
                                }
                                if (task[2] == 0) {
                                    x += 2;
                                    y += -1;
                                } else if (task[2] == 1) {
                                    x += -8;
                                    y += 5;
                                }
                                // Stage 0 shows the item only from timer 2, so timers 0 and 1 add
                                // nothing.
                                if (stage == 0 && 2 <= timer) {
                                    InsertGameObject(viewListBits, 15, taskItem.data_[0][0], mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)) + DLGID_TESTLIMIT, 0, 0, x - 9 + 1, y - 9, offsetNormalMode);
                                }
                                if (stage == 1) {
                                    InsertGameObject(viewListBits, 15, taskItem.data_[0][0], mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)) + DLGID_TESTLIMIT, 0, 0, x - 9 + 1, y - 10, offsetNormalMode);
                                }
                                // Stage 2 slides the item in steps at timer 16, 17, and 18 or
                                // more, moving 2 right and 1 down per step. Timer 17 gives step 2,
                                // so slideX is x + 4 + MINI_SIZE_W and slideY is y + 2 - 6.
                                if (stage == 2) {
                                    int step = 0;
                                    if (timer == 16) {
                                        step = 1;
                                    }
                                    if (timer == 17) {
                                        step = 2;
                                    }
                                    if (timer >= 18) {
                                        step = 3;
                                    }
                                    int slideX = x + 2 * step + MINI_SIZE_W;
                                    int slideY = y + 1 * step - 6;
                                    int itemDepth = mapChip.GetDepth(mapChip.ScreenToLocalY(slideY - drawYOffset));
                                    // Direction 0 adds 16003 to the item depth and other
                                    // directions add 12002. The item goes DLGID_TESTLIMIT above
                                    // its backing sprite 89.
                                    if (task[2] == 0) {
                                        itemDepth += 16003;
                                    } else {
                                        itemDepth += 12002;
                                    }
                                    InsertGameObject(viewListBits, 4, 0, itemDepth, 89, 0, slideX, slideY, offsetNormalMode);
                                    InsertGameObject(viewListBits, 15, taskItem.data_[0][0], itemDepth + DLGID_TESTLIMIT, 0, 0, slideX + 1, slideY, offsetNormalMode);
                                }
                            } else {
                                // Other categories: under 5 is stage 0, under 10 stage 1, under 13
                                // stage 3, under 15 stage 4, under BOTTOM_INFO_BAR stage 5, and
                                // stage 3 after that. Stage 2 is never chosen on this path. The
                                // item frame comes from data_[0][1] instead of data_[0][0].
                                if (timer < 5) {
                                    stage = 0;
                                } else if (timer < 10) {
                                    stage = 1;
                                } else if (timer < 13) {
                                    stage = 3;
                                } else if (timer < 15) {
                                    stage = 4;
                                } else if (timer < BOTTOM_INFO_BAR) {
                                    stage = 5;
                                } else {
                                    stage = 3;
                                }
                                y += 2;
                                if (task[2] == 0) {
                                    x += 6;
                                    y += -3;
                                } else if (task[2] == 1) {
                                    x += -5;
                                    y += 6;
                                }
                                // Every item piece on this path shares one depth: 500 plus
                                // DLGID_TESTLIMIT above the depth at the shifted y.
                                int itemDepth = mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)) + 500 + DLGID_TESTLIMIT;
                                if (stage == 0 && 2 <= timer) {
                                    InsertGameObject(viewListBits, 15, taskItem.data_[0][1], itemDepth, 0, 0, x - 9 + 1, y - 9, offsetNormalMode);
                                }
                                if (stage == 1) {
                                    InsertGameObject(viewListBits, 15, taskItem.data_[0][1], itemDepth, 0, 0, x - 9 + 1, y - 10, offsetNormalMode);
                                }
                                if (stage == 3) {
                                    InsertGameObject(viewListBits, 15, taskItem.data_[0][1], itemDepth, 0, 1, x + 8, y - 8, offsetNormalMode);
                                }
                                if (stage == 4) {
                                    InsertGameObject(viewListBits, 15, taskItem.data_[0][1], itemDepth, 0, 2, x + 8, y - 9, offsetNormalMode);
                                }
                                if (stage == 5) {
                                    InsertGameObject(viewListBits, 15, taskItem.data_[0][1], itemDepth, 0, 2, x + 8, y - 10, offsetNormalMode);
                                }
                            }
                            // Sprite 88 uses the stage itself as its frame, so stages 3 to 5
                            // select frames 3 to 5.
                            InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 88, stage, x, y, offsetNormalMode);
                        } else {
                            InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 88, 0, x, y, offsetNormalMode);
                        }
                        for (int nodeIndex = 0; nodeIndex < chipModel.nodeTable_[0].Length; nodeIndex++) {
                            if (building.nodeArgs_[nodeIndex].Length != 0) {
                                int itemId = building.nodeArgs_[nodeIndex][0];
                                int arg1 = building.nodeArgs_[nodeIndex][1];
                                if (itemId != -1) {
                                    ItemData nodeItem = apdat_.itemData_[itemId];
                                    x = px + chipModel.nodeTable_[0][nodeIndex][2] + chipModel.nodeTable_[0][nodeIndex][5];
                                    y = py + chipModel.nodeTable_[0][nodeIndex][3] + chipModel.nodeTable_[0][nodeIndex][6];
                                    int spdepth = 0;
                                    if (chipModel.id_ == 16) {
                                        // Each row holds an x shift, a y shift and a depth weight.
                                        // nodeIndex selects the row, but category 5 items use row
                                        // 2 + nodeIndex, so those need nodeIndex below 2. The
                                        // weight times 40000 / 4999 gives the depth bias: with
                                        // integer division, 2000 gives 16003 and 1000 gives 8001.
                                        int[][] nodeOffsets = new int[][]{new int[]{-10, -1, 2000}, new int[]
										{
											10,
											-1 - 9,
											1000
										}, new int[]{-10, -1, 2000}, new int[]
										{
											10,
											-8,
											1000
										}};
                                        int[] nodeOffset = nodeOffsets[nodeIndex];
                                        if (nodeItem.category_ == 5) {
                                            nodeOffset = nodeOffsets[2 + nodeIndex];
                                        }
                                        x += nodeOffset[0];
                                        y += nodeOffset[1];
                                        spdepth = mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)) + nodeOffset[2] * 40000 / 4999;
                                    } else if (chipModel.id_ == 77) {
                                        spdepth = mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset));
                                    }
                                    // Category 4 node items sit on a sprite 89 backing one
                                    // DLGID_TESTLIMIT deeper than the item.
                                    if (nodeItem.category_ == 4) {
                                        InsertGameObject(viewListBits, 4, 0, spdepth - DLGID_TESTLIMIT, 89, 0, x, y, offsetNormalMode);
                                    }
                                    InsertGameObject(viewListBits, 15, nodeItem.data_[0][0], spdepth, 0, (arg1 == 1) ? 0 : 1, x + 1, y, offsetNormalMode);
                                }
                            }
                        }
                    }
                    // Model 4 draws layout 82 with the body and animates sprite 83, 17 right and
                    // 16 up from the chip.
                    if (chipModel.id_ == 4) {
                        if (bodyListBits != 0) {
                            this.DrawLayout(mapChip, bodyListBits, px, py, 82, 0, offsetNormalMode);
                        }
                        if (viewListBits != 0) {
                            // The task is reloaded here without the negative-timer check, so a row
                            // set aside earlier is used again. A negative timer still falls into
                            // the first branch below.
                            if (building.GetTaskSize() > 0) {
                                task = (int[])building.task_.FirstElement();
                                timer = task[0];
                            }
                            int x = px + 17;
                            int y = py - 16;
                            // Timeline: frame 0 before 2, frame 3 from 2 to 9, frame 0 from 10 to
                            // 14, and frames 1 and 2 alternating every 3 ticks from 15 to 29. Then
                            // frame 0 from 30 to 34, frame 3 plus sprite 84 (7 right, 4 up, 500
                            // deeper) from 35 to 41, frame 0 from 42 to 46, and frame 4 after
                            // that. Timer 21 gives 1 + 7 % 2 = 2.
                            if (task == null || timer < 2) {
                                InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 83, 0, x, y, offsetNormalMode);
                            } else if (timer < 10) {
                                InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 83, 3, x, y, offsetNormalMode);
                            } else if (timer < 15) {
                                InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 83, 0, x, y, offsetNormalMode);
                            } else if (timer < 30) {
                                InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 83, 1 + timer / 3 % 2, x, y, offsetNormalMode);
                            } else if (timer < 35) {
                                InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 83, 0, x, y, offsetNormalMode);
                            } else if (timer < 42) {
                                int baseDepth = mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset));
                                InsertGameObject(viewListBits, 4, 0, baseDepth, 83, 3, x, y, offsetNormalMode);
                                InsertGameObject(viewListBits, 4, 0, baseDepth + 500, 84, 0, x + 7, y - 4, offsetNormalMode);
                            } else if (timer < 47) {
                                InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 83, 0, x, y, offsetNormalMode);
                            } else {
                                InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 83, 4, x, y, offsetNormalMode);
                            }
                        }
                    }
                    // Model 133 uses layout 52 frame 0 when there is no task. Otherwise it
                    // alternates frames 1 and 2 every 6 ticks: timer 12 gives 1 + 2 % 2 = 1, and
                    // timer 18 gives 2.
                    if (chipModel.id_ == 133 && viewListBits != 0) {
                        int frame = 0;
                        if (building.GetTaskSize() > 0) {
                            task = (int[])building.task_.FirstElement();
                            timer = task[0];
                            frame = 1 + timer / 6 % 2;
                        }
                        this.DrawLayout(mapChip, viewListBits, px, py, 52, frame, offsetNormalMode);
                    }
                    // Model 58 draws layouts 108 and 109. The layout-109 frame is 0 before timer
                    // 10, 1 at 10 and 11, 2 until 19, 3 until VIEW_Y, and 0 after that.
                    if (chipModel.id_ == 58 && viewListBits != 0) {
                        int frame = 0;
                        int num56 = 0;
                        if (task != null) {
                            if (timer < 10) {
                                num56 = 0;
                            } else if (timer < 12) {
                                num56 = 1;
                            } else if (timer < 20) {
                                num56 = 2;
                            } else if (timer < VIEW_Y) {
                                num56 = 3;
                            } else {
                                num56 = 0;
                            }
                            // The layout-108 frame follows the end time in task[1]. With an end of
                            // 60: timers 10 to 38 alternate every 3 ticks starting at 1, 39 to 41
                            // show 0, and 42 to 50 alternate every 2 ticks starting at 1. Timers
                            // 51 to 59 show 1, and 60 or more fall back to 0.
                            if (10 <= timer) {
                                int endTime = task[1];
                                if (timer < endTime - 21) {
                                    frame = ((timer - 10) / 3 + 1) % 2;
                                } else if (timer < endTime - 18) {
                                    frame = 0;
                                } else if (timer < endTime - 9) {
                                    frame = ((timer - (endTime - 18)) / 2 + 1) % 2;
                                } else if (timer < endTime) {
                                    frame = 1;
                                }
                            }
                        }
                        this.DrawLayout(mapChip, viewListBits, px, py, 108, frame, offsetNormalMode);
                        this.DrawLayout(mapChip, viewListBits, px, py, 109, num56, offsetNormalMode);
                    }
                    // Model 59 draws layout 111 with the body. Layout 112 uses frame 1 under 5, 2
                    // under 10, 1 under 15 and 0 after that, or 0 with no task. Each filled node
                    // adds sprite 119 at a fixed shift from its table position, sorted one local
                    // row up.
                    if (chipModel.id_ == 59) {
                        if (bodyListBits != 0) {
                            this.DrawLayout(mapChip, bodyListBits, px, py, 111, 0, offsetNormalMode);
                        }
                        if (viewListBits != 0) {
                            int x = px;
                            int y = py;
                            if (task != null) {
                                int frame;
                                if (task[0] < 5) {
                                    frame = 1;
                                } else if (task[0] < 10) {
                                    frame = 2;
                                } else if (task[0] < 15) {
                                    frame = 1;
                                } else {
                                    frame = 0;
                                }
                                this.DrawLayout(mapChip, viewListBits, px, py, 112, frame, offsetNormalMode);
                            } else {
                                this.DrawLayout(mapChip, viewListBits, px, py, 112, 0, offsetNormalMode);
                            }
                            for (int nodeIndex = 0; nodeIndex < chipModel.nodeTable_[0].Length; nodeIndex++) {
                                if (building.nodeArgs_[nodeIndex].Length != 0) {
                                    int itemId = building.nodeArgs_[nodeIndex][0];
                                    if (itemId != -1) {
                                        x = px + chipModel.nodeTable_[0][nodeIndex][2] + 14 - 4;
                                        y = py + chipModel.nodeTable_[0][nodeIndex][3] - 7 - 2;
                                        InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset) - 1), 119, 0, x, y - 4, offsetNormalMode);
                                    }
                                }
                            }
                        }
                    }
                    // Model 60 draws layout 114 with a frame that steps from 1 to 10 as task[0]
                    // passes its thresholds. It also draws layout 113 and, from timer 34, a
                    // sweeping sprite 121. With no task, both layouts use frame 0.
                    if (chipModel.id_ == 60 && viewListBits != 0) {
                        int x = px;
                        int y = py;
                        if (task != null) {
                            int frame;
                            if (task[0] < 10) {
                                frame = 1;
                            } else if (task[0] < 20) {
                                frame = 2;
                            } else if (task[0] < BOTTOM_INFO_BAR) {
                                frame = 3;
                            } else if (task[0] < VIEW_Y) {
                                frame = 4;
                            } else if (task[0] < 26) {
                                frame = 5;
                            } else if (task[0] < 28) {
                                frame = 6;
                            } else if (task[0] < 30) {
                                frame = 7;
                            } else if (task[0] < 32) {
                                frame = 8;
                            } else if (task[0] < 34) {
                                frame = 9;
                            } else {
                                frame = 10;
                            }
                            this.DrawLayout(mapChip, viewListBits, px, py, 114, frame, offsetNormalMode);
                            if (34 <= task[0]) {
                                // task[3] is the sweep angle passed to FastMath. The sprite moves
                                // on an ellipse with radii 8 and 3 around a point 9 right and 5 up
                                // from the chip. Where the sine is 1 and the cosine is 0, it sits
                                // at px + 17, py - 5.
                                float sin = FastMath.Sin(task[3]);
                                float cos = FastMath.Cos(task[3]);
                                int sweepX = px + 9 + apdat_.RoundFloat(sin * 8f);
                                int sweepY = py - 5 - apdat_.RoundFloat(cos * 3f);
                                InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(sweepY - drawYOffset)), 121, 0, sweepX, sweepY - 4, offsetNormalMode);
                            }
                            frame = 0;
                            // From timer 10, layout 113 alternates frames 1 and 2 as the parity of
                            // task[4] / DLGID_TESTLIMIT changes.
                            if (10 <= task[0]) {
                                frame = 1 + task[4] / DLGID_TESTLIMIT % 2;
                            }
                            this.DrawLayout(mapChip, viewListBits, px, py, 113, frame, offsetNormalMode);
                        } else {
                            this.DrawLayout(mapChip, viewListBits, px, py, 113, 0, offsetNormalMode);
                            this.DrawLayout(mapChip, viewListBits, px, py, 114, 0, offsetNormalMode);
                        }
                        // Node sprites 120 appear only when the node's second argument is not 0.
                        for (int nodeIndex = 0; nodeIndex < chipModel.nodeTable_[0].Length; nodeIndex++) {
                            if (building.nodeArgs_[nodeIndex].Length != 0) {
                                int itemId = building.nodeArgs_[nodeIndex][0];
                                int arg1 = building.nodeArgs_[nodeIndex][1];
                                if (itemId != -1 && arg1 != 0) {
                                    x = px + chipModel.nodeTable_[0][nodeIndex][2] - 16 + 8 - 3;
                                    y = py + chipModel.nodeTable_[0][nodeIndex][3] - 8 - 3;
                                    InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset) - 1), 120, 0, x, y - 4, offsetNormalMode);
                                }
                            }
                        }
                    }
                    if (chipModel.id_ == 136 && bodyListBits != 0) {
                        this.DrawLayout(mapChip, bodyListBits, px, py, 63, 0, offsetNormalMode);
                    }
                    if (chipModel.id_ == 54 && bodyListBits != 0) {
                        this.DrawLayout(mapChip, bodyListBits, px, py, 18, 0, offsetNormalMode);
                    }
                    // Model 3 draws layout 79 with the body and sprite 80 with the view flags. The
                    // sprite sits 20 right and 10 down when there is no task or the timer is
                    // before 5.
                    if (chipModel.id_ == 3) {
                        if (bodyListBits != 0) {
                            this.DrawLayout(mapChip, bodyListBits, px, py, 79, 0, offsetNormalMode);
                        }
                        if (viewListBits != 0) {
                            int x = px;
                            int y = py;
                            if (building.GetTaskSize() > 0) {
                                task = (int[])building.task_.FirstElement();
                                timer = task[0];
                            }
                            if (task == null || timer < 5) {
                                x += 20;
                                y += 10;
                                InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 80, 0, x, y, offsetNormalMode);
                            } else {
                                // After timer 5 the animation repeats every 40 ticks in 8 steps of
                                // 5. Steps 0 to 3 alternate frames 1 and 2 at 10 right, 1 up.
                                // Steps 4 to 7 alternate frames 3 and 4 at 6 right, 8 down. Timer
                                // 27 gives (27 - 5) / 5 % 8 = 4, so frame 3.
                                timer = (timer - 5) / 5 % 8;
                                if (timer < 4) {
                                    x += 10;
                                    y += -1;
                                    InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 80, 1 + timer % 2, x, y, offsetNormalMode);
                                } else {
                                    x += 6;
                                    y += 8;
                                    InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 80, 3 + timer % 2, x, y, offsetNormalMode);
                                }
                            }
                        }
                    }
                    // Model 65 shows layout 20 with a frame from the building's node-0 human. The
                    // frame is 1 when that human's state is 3, or 2 and 3 for character indexes 14
                    // and 15, and 0 otherwise.
                    if (chipModel.id_ == 65 && viewListBits != 0) {
                        Human nodeHuman = apdat_.GetNodeHuman(building, 0);
                        int humanFrame = 0;
                        if (nodeHuman != null && nodeHuman.state_ == 3) {
                            humanFrame = 1;
                            if (nodeHuman.characterIndex_ == 14) {
                                humanFrame = 2;
                            }
                            if (nodeHuman.characterIndex_ == 15) {
                                humanFrame = 3;
                            }
                        }
                        this.DrawLayout(mapChip, viewListBits, px, py, 20, humanFrame, offsetNormalMode);
                        int x = px;
                        int y = py;
                        if (building.GetTaskSize() > 0) {
                            task = (int[])building.task_.FirstElement();
                            timer = task[0];
                        }
                        int frame = 0;
                        // After timer 5, sprite 21 moves through three positions in 6-tick steps.
                        // Steps 0 to 3 sit 48 right with frames 1 and 2, steps 4 to 7 sit 21 right
                        // and 3 down with frames 3 and 4, and steps 8 to 11 sit 20 right and 13
                        // down with frames 5 and 6. Later steps return to 48 right with frame 0.
                        // Timer 35 gives step 5, frame 4.
                        if (task == null || timer < 5) {
                            x += 48;
                            y = y;
                        } else {
                            timer -= 5;
                            timer /= 6;
                            if (timer < 4) {
                                x += 48;
                                y = y;
                                frame = 1 + timer % 2;
                            } else if (timer < 8) {
                                x += 21;
                                y += 3;
                                frame = 3 + timer % 2;
                            } else if (timer < 12) {
                                x += 20;
                                y += 13;
                                frame = 5 + timer % 2;
                            } else {
                                x += 48;
                                y = y;
                            }
                        }
                        InsertGameObject(viewListBits, 4, 0, mapChip.GetDepth(mapChip.ScreenToLocalY(y - drawYOffset)), 21, frame, x, y, offsetNormalMode);
                    }
                    // Type-0 models add layout 55 + data_[0] as layer 1, bed sprites, a trunk, a
                    // check-in mark and an invite icon. data_[0] indexes BEDS and TRUNK_POS and
                    // picks sprite set 59 + data_[0], so both tables must have an entry for it.
                    if (chipModel.type_ == 0 && viewListBits != 0) {
                        this.DrawLayout(mapChip, viewListBits, px, py, 55 + chipModel.data_[0], 0, offsetNormalMode, 1);
                        int[][] bed = ChipModel.BEDS[chipModel.data_[0]];
                        int bedSet = 59 + chipModel.data_[0];
                        // Every bed shares one frame taken from the first human. While that human
                        // has state 5 the frame alternates between 1 and 2 every 16 ticks of
                        // visitTime_, and otherwise it is 0. frameNo is reused for this, and beds
                        // sit 1100 deeper than the chip.
                        for (int bedIndex = 0; bedIndex < bed.Length; bedIndex++) {
                            frameNo = 0;
                            if (building.humans_.Size() > 0) {
                                Human guest = (Human)building.humans_.FirstElement();
                                if (guest.state_ == 5) {
                                    frameNo = 1 + guest.visitTime_ / 16 % 2;
                                }
                            }
                            InsertGameObjectLayer(viewListBits, 4, yi * DLGID_TESTLIMIT + xi, mapChip.depth_ + 1100, bedSet, frameNo, px + bed[bedIndex][0], py + bed[bedIndex][1], offsetNormalMode, 1);
                        }
                        // The trunk shows when any guest lacks flag 256, and stays hidden when
                        // there are no guests. Its depth is DLGID_TESTLIMIT below the GetSebDepth
                        // value for the trunk's y offset.
                        bool showTrunk = false;
                        Vector guests = building.humans_;
                        for (int j = 0; j < guests.Size(); j++) {
                            Human human = (Human)guests.ElementAt(j);
                            if (!human.Check(256)) {
                                showTrunk = true;
                            }
                        }
                        if (showTrunk) {
                            int[] trunkPos = Human.TRUNK_POS[chipModel.data_[0]];
                            InsertGameObjectLayer(viewListBits, 4, yi * DLGID_TESTLIMIT + xi, apdat_.GetSebDepth(mapChip, apdat_.resGame_.seb[71], 0, 0, trunkPos[1]) - DLGID_TESTLIMIT, 71, 0, px + trunkPos[0], py + trunkPos[1], offsetNormalMode, 1);
                        }
                        // In scene mode, continue ends this chip here. That also skips every model
                        // block after this one, not only the mark and the icon.
                        if (this.sceneMode_) {
                            continue;
                        }
                        // checkInFrame_ of int.MaxValue means no mark. Models 2, 28 and 46 shift
                        // the mark from its default position, MINI_SIZE_W above the chip.
                        if (building.checkInFrame_ < int.MaxValue) {
                            int markX = px;
                            int markY = py - MINI_SIZE_W;
                            if (chipModel.id_ == 2) {
                                markX += BOTTOM_INFO_BAR;
                                markY += MINI_SIZE_W;
                            }
                            if (chipModel.id_ == 28) {
                                markX += 33;
                                markY += 5;
                            }
                            if (chipModel.id_ == 46) {
                                markX += BOTTOM_INFO_BAR;
                                markY = markY;
                            }
                            int checkInFrame = building.checkInFrame_;
                            // Graph.Easing derives the mark's y from markY and markY - 15, using
                            // checkInFrame and the frame count of set 40. checkInFrame also serves
                            // as the sprite frame. This insert and the invite icon pass no
                            // offsetNormalMode.
                            markY = Graph.Easing(markY, markY - 15, apdat_.resGame_.seb[40].GetMaxFrame() - 10, checkInFrame, 50);
                            InsertGameObject(viewListBits, 4, yi * DLGID_TESTLIMIT + xi, mapChip.depth_ + 40000, 40, checkInFrame, markX, markY);
                        }
                        // An invite id other than -1 shows sprite 86 at a depth value 1000 below
                        // the check-in mark's. The icon is raised 1 pixel while loopCounter_ % 30
                        // is below VIEW_Y, so it bobs on a 30-tick cycle.
                        if (building.inviteInvestId_ != -1) {
                            int iconY = py - 25;
                            if (this.loopCounter_ % 30 < VIEW_Y) {
                                iconY--;
                            }
                            InsertGameObject(viewListBits, 5, yi * DLGID_TESTLIMIT + xi, mapChip.depth_ + 40000 - 1000, 86, 0, px + BOTTOM_INFO_BAR, iconY);
                        }
                    }
                    if (chipModel.id_ == 143 && bodyListBits != 0) {
                        this.DrawLayout(mapChip, bodyListBits, px, py, 64, 0, offsetNormalMode);
                    }
                    // In daytime, model 45 adds sprite 97 DLGID_TESTLIMIT above the chip depth, on
                    // cells the deck does not report as indoor.
                    if (chipModel.id_ == 45 && bodyListBits != 0 && !mapChip.map_.deck_[(int)mapChip.deck_].CheckShipIndoor(mapChip.xi_, mapChip.yi_) && !apdat_.CheckNightTime()) {
                        InsertGameObject(bodyListBits, 4, 0, mapChip.depth_ + DLGID_TESTLIMIT, 97, 0, px, py, offsetNormalMode);
                    }
                    if (chipModel.id_ == 137 && mapChip.GetFrame() > 0 && bodyListBits != 0) {
                        this.DrawLayout(mapChip, bodyListBits, px, py, 12, 0, offsetNormalMode);
                    }
                    // Model 138 draws layout 74 with the body. With the view flags it builds a
                    // stage from layout 76, two pieces of sprite 75 and dancers. specialSetting_
                    // selects the show item, whose data_[0][0] picks a THEATER_DANCERS_PARAM
                    // table.
                    if (chipModel.id_ == 138) {
                        int specialSetting = building.specialSetting_;
                        if (bodyListBits != 0) {
                            this.DrawLayout(mapChip, bodyListBits, px, py, 74, 0, offsetNormalMode);
                        }
                        if (viewListBits != 0) {
                            int[][] dancerParams = null;
                            ItemData showItem = null;
                            if (specialSetting != -1) {
                                showItem = apdat_.itemData_[specialSetting];
                                dancerParams = ChipModel.THEATER_DANCERS_PARAM[showItem.data_[0][0]];
                            }
                            // originX and originY are the origin the dancer offsets are added to.
                            int originX = px + BOTTOM_INFO_BAR - 4 - GameForm.VIEW_Y;
                            int originY = py + MINI_SIZE_W - 42 + 2 + 8;
                            int dancerSet = 72;
                            int dancerFrame = 0;
                            // With no task or no show, the two sprite-75 pieces sit together at
                            // the chip position. Both pieces use 14 as the second argument and px
                            // as the third, at a depth 8001 above the chip.
                            if (task == null || showItem == null) {
                                this.DrawLayout(mapChip, viewListBits, px, py, 76, 0, offsetNormalMode);
                                InsertGameObject(viewListBits, 14, px, mapChip.depth_ + 8001, 75, 0, px, py, offsetNormalMode);
                                InsertGameObject(viewListBits, 14, px, mapChip.depth_ + 8001, 75, 1, px, py, offsetNormalMode);
                            } else if (task[0] < 20) {
                                this.DrawLayout(mapChip, viewListBits, px, py, 76, 0, offsetNormalMode);
                                dancerSet = 73;
                                dancerFrame = 1;
                                int gap = 0;
                                if (5 < task[0]) {
                                    gap = (task[0] - 5) * 3;
                                }
                                InsertGameObject(viewListBits, 14, px, mapChip.depth_ + 8001, 75, 0, px - gap * 2, py - gap, offsetNormalMode);
                                InsertGameObject(viewListBits, 14, px, mapChip.depth_ + 8001, 75, 1, px + gap * 2, py + gap, offsetNormalMode);
                            } else if (task[0] > chipModel.useTime_ - 30) {
                                if (task[0] > chipModel.useTime_ - 10) {
                                    this.DrawLayout(mapChip, viewListBits, px, py, 76, 0, offsetNormalMode);
                                } else {
                                    this.DrawLayout(mapChip, viewListBits, px, py, 76, 1, offsetNormalMode);
                                }
                                dancerSet = 73;
                                dancerFrame = 1;
                                int gap = 18;
                                if (task[0] > chipModel.useTime_ - 20) {
                                    gap = AppData.ClampMin(18 - (task[0] - (chipModel.useTime_ - 20)) * 3, 0);
                                }
                                InsertGameObject(viewListBits, 14, px, mapChip.depth_ + 8001, 75, 0, px - gap * 2, py - gap, offsetNormalMode);
                                InsertGameObject(viewListBits, 14, px, mapChip.depth_ + 8001, 75, 1, px + gap * 2, py + gap, offsetNormalMode);
                            } else {
                                this.DrawLayout(mapChip, viewListBits, px, py, 76, 1, offsetNormalMode);
                                dancerSet = 73;
                                if (dancerParams != null && task[0] >= 25) {
                                    // The dancer frame advances once every dancerParams[0][0] ticks
                                    // from timer 25 and wraps at set 73's frame count. Row 0 of
                                    // the parameters is a header, so the dancers start at row 1.
                                    dancerFrame = (task[0] - 25) / dancerParams[0][0] % apdat_.resGame_.seb[dancerSet].GetMaxFrame();
                                }
                            }
                            // Dancers come from rows 1 onward. Each dancer adds its x and y to the
                            // origin, passes its third value as the key with 13 as the second
                            // argument, and sorts row times DLGID_TESTLIMIT above the chip. They
                            // are drawn in every phase once a show item is set, with set 72 frame
                            // 0 when no task runs.
                            if (dancerParams != null) {
                                for (int row = 1; row < dancerParams.Length; row++) {
                                    int[] dancer = dancerParams[row];
                                    InsertGameObject(viewListBits, 13, dancer[2], mapChip.depth_ + row * DLGID_TESTLIMIT, dancerSet, dancerFrame, originX + dancer[0], originY + dancer[1], offsetNormalMode);
                                }
                            }
                        }
                    }
                    if (chipModel.id_ == 30 && bodyListBits != 0) {
                        this.DrawLayout(mapChip, bodyListBits, px, py, 94, 0, offsetNormalMode);
                    }
                    // Model 128 queues an object with 12 as the second argument, sprite set 0 and
                    // save slot 41 as the frame. Its position comes from elements 6 and 7 of the
                    // chip sprite's first entry, shifted 7 further left.
                    if (chipModel.id_ == 128 && bodyListBits != 0) {
                        InsertGameObject(bodyListBits, 12, yi * DLGID_TESTLIMIT + xi, apdat_.GetSebDepth(mapChip, chipSeb, 0, 0), 0, apdat_.save_.ints[41], px + chipSeb.GetSprite(0, 0)[6] - 7, py + chipSeb.GetSprite(0, 0)[7], offsetNormalMode);
                    }
                    // A chip on ground model 126 gets an extra ground frame when publicInDisp is
                    // on and save slot 40 is not -1. The frame gains 7 whenever slot 40 /
                    // DLGID_TESTLIMIT is odd. The object is inserted through apdat_ directly, with
                    // list 0 and key -1, 400000 above the chip's own depth.
                    if (mapChip.groundModel_ == 126 && publicInDisp && apdat_.save_.ints[40] != -1) {
                        int groundFrame = (int)mapChip.groundFrame_ + apdat_.save_.ints[40] / DLGID_TESTLIMIT % 2 * 7;
                        rect = apdat_.GetBRectSeb(this.GetChipSeb(apdat_.chipModels_[(int)mapChip.groundModel_]), px, py, groundFrame);
                        // The overlap test against the clip rectangle counts touching edges as
                        // overlapping. Clip 0, 0, 320, 240 and rect 300, 10, 40, 20 overlap,
                        // because 0 ≤ 340, 0 ≤ 30, 320 ≥ 300 and 240 ≥ 10. Without a clip
                        // rectangle, this piece is never drawn.
                        if (frontClips != null && frontClips[0] <= rect[0] + rect[2] && frontClips[1] <= rect[1] + rect[3] && frontClips[0] + frontClips[2] >= rect[0] && frontClips[1] + frontClips[3] >= rect[1]) {
                            apdat_.InsertGameObject(0, 3, -1, depth + 400000, apdat_.chipModels_[(int)mapChip.groundModel_].seb_, groundFrame, px, py, offsetNormalMode);
                        }
                    }
                }
            }
        }
	}
}
