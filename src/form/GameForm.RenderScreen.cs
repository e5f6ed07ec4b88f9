/*
 * Draws one frame of the game view, runs a queue of scripted commands, and drives the per-frame
 * update and cursor placement. RenderGameScreen first flags which humans are on screen and sets
 * each map's static offscreen transform. It then fills the z-sort list with map objects,
 * highlights and cursor markers, tiles the sea, and draws the list in several masked passes,
 * changing the mesh depth layer between overlay groups. The AddCommand methods append int arrays
 * to script_, with the command type in element 0, and Script consumes them from the front. Update
 * runs _update one or more times, rebuilds stale map view data, autosaves and advances
 * loopCounter_, which RenderGameScreen uses to animate the cursor.
 */
namespace form
{
    using java.lang;
    using java.util;
    using bririlin.common.cfg;
    using bririlin.unity.form;
    using bririlin.unity.graphics;
    using bririlin.unity.graph;
    using bririlin.unity.math;
    using bririlin.unity.ui;
    using bririlin.unity.util;
    using main;
    using data;
    using game;
    

    public partial class GameForm : MyFormBase
    {
        /// <summary>
        /// ゲーム画面の描画処理。
        /// </summary>
        /// <returns>描画を行った場合は true。</returns>
        /// <param name='g'>グラフィック</param>
        /// <param name='offscreen'>オフスクリーン描画</param>
        public bool RenderGameScreen(Graphics g, Offscreen offscreen)
        {
            // When the offscreen already has content and another form is on top, nothing is drawn
            // and the caller gets false. With an empty offscreen the frame is drawn even when this
            // form is covered.
            if (!offscreen.IsEmpty && !apdat_.IsTopForm(this))
            {
                return false;
            }
            g.GLClear(false, true, false, Graphics.GetColorOfRGB(0, 0, 0, 0));
            // These view sizes come from view_ and exclude the VIEW_Y band at the top. They are
            // the values that remain after the call, because the finally block restores them.
            VIEW_W = view_.GetGameWidth();
            VIEW_H = view_.GetGameHeight() - VIEW_Y;
            // The scale is bounded to the range from GetScaleMin() to GetScaleMax() + 40, and
            // SetScale is called only when bounding changed it. For example, with a minimum of 50,
            // a maximum of 200 and scale_ at 300, s becomes 240.
            int s = AppData.Clamp(scale_, GetScaleMin(), GetScaleMax() + 40);
            if (s != scale_)
            {
                SetScale(s);
            }
            // These are saved so that the finally block can undo the temporary game-size values
            // assigned just below, even if drawing throws.
            int oldw = VIEW_W;
            int oldh = VIEW_H;
            try
            {
                VIEW_W = GetGameWidth();
                VIEW_H = GetGameHeight();
                bool nighttime = apdat_.CheckNightTime();
                bool editmode = apdat_.save_.ints[10] == 1;
                bool editmode2 = !sceneMode_;
                // herow keeps the game height for use as the clip height before the z-sort passes.
                int herow = VIEW_H;
                // The deck count of map 0 becomes the first mesh depth layer used after the map
                // passes. It is incremented once more for the later overlays.
                int Deckof = apdat_.maps_[0].deck_.Length;

                errLine_ = 6;
                // World coordinates become screen coordinates by adding these values. For example,
                // camX_ 100, camY_ 30 and VIEW_Y 20 give (-100, -10). The underscored pair holds
                // the same values and is used for humans and stairway tiles.
                int camera_x = (0 - camX_);
                int camera_y = (VIEW_Y - camY_);
                int camera_x_ = (0 - camX_);
                int camera_y_ = (VIEW_Y - camY_);
                // This first pass clears draw_ and recomputes the head anchors of every human,
                // visible or not. The focus marker drawn later reads headTopY_.
                for (int mi = 0; mi < apdat_.maps_.Length; mi++)
                {
                    Map map = apdat_.maps_[mi];
                    if (map == null)
                    {
                        continue;
                    }
                    int[] offset = map.GetOffset();
                    try
                    {
                        for (int hi = 0; hi < map.allHumans_.Size(); hi++)
                        {
                            Human hu = (Human)map.allHumans_.ElementAt(hi);
                            hu.draw_ = false;
                            hu.headCenterX_ = hu.drawX_ + offset[0];
                            // The head top is drawY_ minus the human height and the character
                            // height, shifted by the map offset.
                            hu.headTopY_ = (hu.drawY_ - hu.GetHeight())
                                    - hu.GetCharacter().height_ + offset[1];
                            if (!hu.Visible())
                            {
                                continue;
                            }
                            // Each human gets an 80 by 85 box that starts 40 px left of its x and
                            // 80 px above its lifted y. It is drawn when that box overlaps the
                            // game area, or always when Check(512) holds. For example, hux -90
                            // gives a right edge of -10, so the human is culled.
                            int hux = (int)hu.x_ + camera_x_ + offset[0] - 40;
                            int huy = (int)hu.y_ + camera_y_ + offset[1]
                                    - hu.GetHeight() - 80;
                            int hx = 80;
                            int hy = 80 + 5;
                            if (hu.Check(512) || (0 <= hux + hx)
                                    && (VIEW_Y <= huy + hy)
                                    && (0 + GetGameWidth() >= hux)
                                    && (VIEW_Y + GetGameHeight() >= huy))
                            {
                                hu.draw_ = true;
                                hu.UpdatePaintInfo(camera_x_, camera_y_);
                            }
                        }
                    }
                    catch (System.Exception ex) {
                        if (Config.PRINT)
                        {
                            bririlin.unity.util.Log.Info(ex);
                        }
                    }
                }
                // This second pass gives each map index its own static-layer transform: the camera
                // translation plus that map's offset.
                for (int mi = 0; mi < apdat_.maps_.Length; mi++)
                {
                    Map map = apdat_.maps_[mi];
                    if (map == null)
                    {
                        continue;
                    }
                    int[] offset = map.GetOffset();
                    offscreen.SetMultiStaticsTransform(mi, camera_x + offset[0], camera_y + offset[1],

                      0, 1, 1);
                }
                // Static geometry is re-rendered only when resetOffscreen_ is set. Otherwise only
                // the transforms set above change.
                if (resetOffscreen_)
                {
                    offscreen.RenderStatics();
                }
                // The z-sort list is emptied before MakeZObjects refills it for the visible
                // rectangle. The highlights and cursors inserted below join the same list and are
                // drawn by the later DrawZSortObjects calls.
                apdat_.ClearZSortObjects();
                MapChip cursorchip = GetCursorChip();
                MakeZObjects(new int[] {
                    0, VIEW_Y, VIEW_W, VIEW_H
                });

                errLine_ = 7;
                errLine_ = 8;
                // The pattern index is ints[38] / 100, folded so that 3 maps to 1 and 4 maps to 0.
                // For example, 350 gives 3, which becomes 1. It is forced to 0 when ints[10] is 0.
                int seaidx = apdat_.save_.ints[38] / 100;
                if (seaidx >= 3)
                {
                    seaidx = 4 - seaidx;
                }
                if (apdat_.save_.ints[10] == 0)
                {
                    seaidx = 0;
                }
                int daytype = apdat_.save_.ints[39];
                int seapos = apdat_.save_.ints[44] + apdat_.save_.ints[56];
                Image seaImg = apdat_.imgSeaPattern_[seaidx];
                // The horizontal phase works out to (20000 + daytype + seapos - camX_) mod 44. The
                // added 40000 keeps the dividend positive for moderate camera values. For example,
                // daytype 0, seapos 10 and camX_ 100 give 19910 % 44 = 22, so tiling starts at x
                // -22.
                int seapos_ = ((40000 +
                        (daytype * 2 + seapos * 2 - camX_ * 2)) / 2)
                        % 44;
                // The vertical phase adds camY_ where the horizontal one subtracts camX_. It also
                // uses daytype minus seapos, not their sum, and wraps at 22.
                int seapos_y = ((40000 + daytype - seapos +
                        camY_ * 2) / 2) % 22;
                int seapx = -44 + seapos_;
                int seapy = VIEW_Y - seapos_y;

                int seaky = seapy;
                // Tiles are stepped by the image size until they pass the game area by 80 px.
                // GetContainRect clips each tile to the view rectangle widened by 80. point[0..1]
                // is the destination, point minus the tile origin is the source offset, and
                // point[2..3] is the size. Fully clipped tiles are skipped.
                while (seaky < VIEW_Y + GetGameHeight() + 80)
                {
                    for (int seakx = seapx; seakx < 0 + GetGameWidth() + 80; seakx
                            += seaImg.GetWidth())
                    {
                        int[] point = apdat_.GetContainRect(0, VIEW_Y, VIEW_W
                                + 80, VIEW_H + 80, seakx, seaky, seaImg
                                .GetWidth(), seaImg.GetHeight());
                        if (point[2] <= 0 || point[3] <= 0)
                        {
                            continue;
                        }
                        g.DrawImage(seaImg, point[0], point[1], point[0]
                                - seakx, point[1] - seaky, point[2],
                                point[3]);
                    }
                    seaky += seaImg.GetHeight();
                }

                errLine_ = 14;
                errLine_ = 15;

                // The cursor's visibility depends on state_. States 0 and 5 hide it unless the
                // chip passes Check(16), and states 6 and 8 hide it. States 1 and 4 advance
                // constructBlinkWait_ through 0 to 19, and that counter alternates the cursor
                // marker (10 and above) with the model preview (below 10).
                bool curVisible = cursorchip != null;
                if (curVisible)
                {
                    if (state_ == 0 || state_ == 5)
                    {
                        if (!cursorchip.Check(16))
                        {
                            curVisible = false;
                        }
                    }
                    else if (state_ == 6)
                    {
                        curVisible = false;
                    }
                    else if (state_ == 1)
                    {
                        constructBlinkWait_ = (constructBlinkWait_ + 1)
                                % 20;
                    }
                    else if (state_ == 4)
                    {
                        constructBlinkWait_ = (constructBlinkWait_ + 1)
                                % 20;
                    }
                    else if (state_ == 8)
                    {
                        curVisible = false;
                    }
                }

                errLine_ = 16;
                bool buildablehighlight = apdat_.save_.ints[12] == 1;
                buildablehighlight = true;
                if (state_ == 1 && apdat_.chipModels_[buildNo_].type_ == 5)
                {
                    buildablehighlight = true;
                }
                if (buildablehighlight)
                {
                  // Highlights are drawn in states 1 and 4, and in states 2 and 3 only before a
                  // road start has been chosen, that is, while buildRoadStartX_ is -1.
                  if (state_ == 1 || state_ == 4 || (state_ == 2 && buildRoadStartX_ ==
                    -1) ||
                    (state_ == 3 && buildRoadStartX_ == -1))
                    {
                        // The outer index, named deckno, serves as the row into mapchips_, and
                        // buildPerDeck_ supplies the deck that owns each permitted cell. This
                        // matches the buildPerDeck_[yi][xi] lookup used for the pointer icon.
                        for (int deckno = 0; deckno < buildAreaPermissions_.Length; deckno++)
                        {
                            for (int i = 0; i < buildAreaPermissions_[deckno].Length; i++)
                            {
                                if (!buildAreaPermissions_[deckno][i])
                                {
                                    continue;
                                }
                                MapChip mapchip = apdat_.maps_[0].deck_[buildPerDeck_[deckno][i]
                                        ].mapchips_[deckno][i];
                                if (mapchip == null)
                                {
                                    continue;
                                }
                                int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[1], mapchip.drawX_
                                        + camera_x, mapchip.drawY_ + camera_y, 0);
                                // A highlight is queued only if seb 1's bounding rectangle
                                // overlaps the view. It sits 100 above the parent deck depth and
                                // is keyed by deckno * 100 + i.
                                if ((0 <= rect[0] + rect[2])
                                        && (VIEW_Y <= rect[1] + rect[3])
                                        && (0 + VIEW_W >= rect[0])
                                        && (VIEW_Y + VIEW_H >= rect[1]))
                                {
                                    int decoSeb = 1;
                                    int decoFrame = 0;
                                    if (state_ == 1
                                            && buildNo_ == 116)
                                    {
                                        decoSeb = 1;
                                        decoFrame = 4;
                                    }
                                    apdat_.InsertGameObject(0,
                                      4, deckno * 100
                                         + i, mapchip.GetParent().depth_ + 100, decoSeb,
                                      decoFrame, mapchip.drawX_ + camera_x,
                                        mapchip.drawY_ + camera_y);
                                }
                            }
                        }
                    }
                }
                if (state_ == 1 || (state_ == 4 && buildNo_
                  != -1))
                    {
                    // The ring preview appears for models passing Check(262144). GetAroundRect
                    // supplies the width in area[2] and the height in area[3], and the area is
                    // centred on the cursor.
                    if (apdat_.chipModels_[buildNo_].Check(262144) && cursorchip
                      != null)
                        {
                        int r = 2;
                        Deck curdeck = apdat_.maps_[0].deck_[cursorchip.deck_
                            ];
                        int[] area = Building.GetAroundRect(apdat_.maps_[0], 
                          apdat_.chipModels_[buildNo_], cursorchip.deck_, cursorchip.
                          xi_, 
                          cursorchip.yi_, 2);
                        {
                            int yi;
                            for (yi = 0; yi < area[3]; yi++)
                            {
                                int xi;
                                for (xi = 0; xi < area[2]; xi++)
                                {
                                    // With r at 2, cells where 1 < yi < h - 2 and 1 < xi < w - 2
                                    // are skipped, leaving a two-cell border. For example, with h
                                    // 7, rows 0, 1, 5 and 6 are drawn.
                                    if (r / 2 < yi && yi < area[3] - r
                                        && r / 2 < xi && xi < area[2] - r)
                                    {
                                        continue;
                                    }
                                    // Grid positions are centred on the cursor. For example, with
                                    // width 7, xi 0 maps to the cursor column minus 3.
                                    int wx = cursorchip.xi_ + (xi - area[2] / 2);
                                    int wy = cursorchip.yi_ + (yi - area[3] / 2);
                                    // Cells outside the deck's lot are skipped: columns from
                                    // lotLeft_ to lotRight_ - 1 and rows from lotTop_ to
                                    // lotBottom_ - 1 are kept. This clips the ring to the lot.
                                    if (wy < curdeck.lotTop_ || curdeck.lotBottom_ - 1 < wy
                                        || wx < curdeck.lotLeft_
                                        || curdeck.lotRight_ - 1 < wx)
                                    {
                                        continue;
                                    }
                                    MapChip mapchip = curdeck.mapchips_[wy][wx];
                                    if ((mapchip == null) || mapchip.IsEmptyChip())
                                    {
                                        continue;
                                    }
                                    // The effect power depends on the cell's place in the area and
                                    // is used as the seb 43 frame number.
                                    int power = Building.GetAttractionEffectPower(xi, 
                                      yi, 
                                      area[2], area[3]);
                                    int d = mapchip.depth_ + 100;
                                    apdat_.InsertGameObject(0, 4
                                        , mapchip.yi_ * 100 + mapchip.xi_, d, 43, power, mapchip.drawX_ + camera_x, 
                                        mapchip.drawY_ + camera_y);
                                }
                            }
                        }
                    }
                    }

                errLine_ = 17;
                if (curVisible)
                {
                    // The marker is drawn while the hide wait is positive outside scene mode, or
                    // at any time in states 1 to 4. In state 1 it appears only in the upper half
                    // of the blink cycle.
                    if ((cursorHideWait_ > 0 && editmode2)
                            || ((state_ == 3 || state_ == 1 || state_ == 2 || state_ == 4)))
                    {
                        if (cursorchip != null)
                        {
                            if (state_ != 1 || (constructBlinkWait_ >= 10
                              ))
                            {
                                int sebCursor = 122;
                                if (state_ == 3)
                                {
                                    sebCursor = 2;
                                }
                                if (cursorchip != null)
                                {
                                    // The depth is relative to the parent deck. It is raised by
                                    // 39998 over a chip under construction, lowered by 100 on a
                                    // space chip, and otherwise raised by 100.
                                    int d = cursorchip.GetParent().depth_;
                                    if (cursorchip.IsConstructing())
                                    {
                                        d += 40000 - 2;
                                    }
                                    else if (cursorchip.CheckSpace())
                                    {
                                        d -= 100;
                                    }
                                    else
                                    {
                                        d += 100;
                                    }
                                    int f = 0;
                                    if (sebCursor == 122)
                                    {
                                        // The frame advances once every four Update calls and
                                        // wraps at the sprite's frame count. For example,
                                        // loopCounter_ 37 with 6 frames gives 9 % 6 = 3.
                                        f = (loopCounter_ / 4)
                                                % apdat_.resGame_.seb[122].GetMaxFrame();
                                    }
                                    apdat_.InsertGameObject(0,
                                      4, cursorchip.yi_
                                                * 100 + cursorchip.xi_, d
                                                ,
                                      sebCursor, f, cursorchip.drawX_
                                                + camera_x, cursorchip.drawY_
                                                + camera_y);
                                    // The extra marker goes at parent depth plus 39999, one above
                                    // the construction depth used for the cursor, and 5 px higher.
                                    if (state_ == 4 && buildNo_ == -1)
                                    {
                                        apdat_.InsertGameObject(0,
                                          4, cursorchip.yi_
                                                * 100 + cursorchip.xi_, cursorchip
                                                .GetParent().depth_ + 40000 - 1,
                                          132, 1, cursorchip.drawX_
                                                + camera_x, cursorchip.drawY_
                                                + camera_y - 5);
                                    }
                                }
                            }
                        }
                    }
                }
                MapChip hotspot = GetCursorChip();
                if (state_ == 1
                        || state_ == 2 || ((state_ == 4 && replaceFromDeck_
                        != -1) || (state_ == 3 && buildRoadStartX_ != -1)))
                    {
                    // hl cycles 0 to 19 with buildTouchFrame_, offset by 14. The sprite scales to
                    // 1.1 + 0.02 * hl while its alpha eases from 128 toward 0. For example,
                    // buildTouchFrame_ 0 gives hl 14 and a scale of 1.38.
                    int hl = (buildTouchFrame_ + 14) % 20;
                    int gsprite = 0;
                    int gcel = 0;
                    if (state_ == 3)
                    {
                        gsprite = 2;
                        gcel = 1;
                    }
                    int[] cur_rect = apdat_.resGame_.seb[gsprite].GetSprite(
                      gcel, 0);
                    float scale = 1.1f + hl * 0.02f;
                    int alpha = Graph.Easing(128, 0, 20, hl, 0);
                    int w = (int)(cur_rect[4] * scale);
                    int h = (int)(cur_rect[5] * scale);
                    hotspot = GetCursorChip();
                    // In road states with a start chosen, the pulse follows the last road chip
                    // instead of the cursor chip.
                    if (state_ == 2
                            || state_ == 3 && buildRoadStartX_ != -1)
                    {
                        hotspot = GetBuildRoadLast();
                    }
                    if (hotspot != null)
                    {
                        g.SetRenderMode(1,
                          alpha);
                        int[] m = hotspot.map_.GetOffset();
                        // Subtracting half the size growth keeps the enlarged sprite centred on
                        // the original one. Unlike the queued markers, this sprite is drawn
                        // immediately, and the chip's own map offset is added.
                        apdat_.DrawSebScale(g, hotspot.drawX_ + camera_x
                                + (cur_rect[4] - w) / 2 + m[0],
                                hotspot.drawY_ + camera_y
                                        + (cur_rect[5] - h) / 2
                                        + m[1],
                                apdat_.resGame_.seb[gsprite], gcel, w,
                                h);
                        g.SetRenderMode();
                    }

                }
                errLine_ = 19;
                // Both the Graphics clip and the Seb clip are limited to the game area below
                // VIEW_Y. They are cleared again after the pointer icon.
                g.SetClip(0, VIEW_Y, VIEW_W, herow);
                Seb.SetClip(0, VIEW_Y, VIEW_W, herow);
                // The list is drawn in masked passes. The first uses 0x800, then the polygon is
                // drawn, then all bits except 0xA40, then mask 2 in blend mode 1 with 96 and 159,
                // and finally the render mode is reset.
                apdat_.DrawZSortObjects(g, 0, 0x800);
                {
                    Map map = apdat_.maps_[0];
                    Deck d0 = map.deck_[0];
                    int opendeckno = map.GetOpenDeck();
                    // Three grid anchors are derived from the map size and the open deck. For
                    // example, width 9, height 20 and open deck 2 give a middle point (5, 15), a
                    // first side point (8, 9) and a second side point (8, 1).
                    int alix = (map.GetWidthNum() + 1) / 2;
                    int aliy = map.GetHeightNum() - 1 - opendeckno * 2;
                    int deco1x = map.GetWidthNum() - 1;
                    int deco1y = aliy - ((map.GetWidthNum() + 1) / 2 - 3) * 2 - 2;
                    int deco2x = map.GetWidthNum() - 1;
                    int deco2y = 1;
                    int southa_x;
                    int southa_y;
                    int deco1_x;
                    int deco1_y;
                    int deco2_x;
                    int deco2_y;
                    int[] rect = apdat_.GetIsometric(alix, aliy);
                    southa_x = rect[0];
                    southa_y = rect[1];
                    rect = apdat_.GetIsometric(deco1x, deco1y);
                    deco1_x = rect[0];
                    deco1_y = rect[1];
                    rect = apdat_.GetIsometric(deco2x, deco2y);
                    deco2_x = rect[0] + 6;
                    deco2_y = rect[1] - 3;
                    int[] cam = map.GetOffset();
                    g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                    g.SetColor(Graphics.GetColorOfRGB(37, 24, 143));
                    int ox = southa_x + 2 + camera_x;
                    int oy = southa_y + 11 + camera_y - 9;
                    int fx = deco1_x + 22 + camera_x;
                    int fy = deco1_y + camera_y - 1;
                    int gx = deco2_x + 21 + camera_x;
                    int gy = deco2_y + camera_y - 1;
                    // The shared buffers are overwritten every frame with three floats per vertex,
                    // of which only x and y are set. The top three points run through the anchors
                    // and the bottom three sit 15 px lower. The colours go from alpha 220 to 0, so
                    // the band fades downward.
                    float[] vertices = shipShadowVertices_;
                    vertices[0] = ox + cam[0];
                    vertices[1] = oy + cam[1];
                    vertices[3] = fx + cam[0];
                    vertices[4] = fy + cam[1];
                    vertices[6] = gx + cam[0] + 1;
                    vertices[7] = gy + cam[1];
                    vertices[9] = ox + cam[0];
                    vertices[10] = oy + cam[1] + 15;
                    vertices[12] = fx + cam[0];
                    vertices[13] = fy + cam[1] + 15;
                    vertices[15] = gx + cam[0] + 1;
                    vertices[16] = gy + cam[1] + 15;
                    int[] colors = shipShadowColors_;
                    colors[0] = Graphics.GetColorOfRGB(37, 24, 143, 220);
                    colors[1] = Graphics.GetColorOfRGB(37, 24, 143, 220);
                    colors[2] = Graphics.GetColorOfRGB(37, 24, 143, 220);
                    colors[3] = Graphics.GetColorOfRGB(37, 24, 143, 0);
                    colors[4] = Graphics.GetColorOfRGB(37, 24, 143, 0);
                    colors[5] = Graphics.GetColorOfRGB(37, 24, 143, 0);
                    g.GetMeshManager().SetDepthFront();
                    g.DrawPolygons(null, vertices, null, colors, shipShadowIndicies_, null);
                    apdat_.DrawZSortObjects(g, 0, BitUtil.Off(-1, 0xA40));
                    g.SetRenderMode(1, 96, 159);
                    apdat_.DrawZSortObjects(g, 0, 2);
                    g.SetRenderMode(0, 255, 0);
                } 
                // After the map passes, the mesh depth layer and DrawZSortObjectsDepthLayer_ move
                // to the deck count. The stairway tiles, build preview and the 577 pass then share
                // that layer.
                g.GetMeshManager().SetDepthLayer(Deckof);
                apdat_.DrawZSortObjectsDepthLayer_ = Deckof;
                errLine_ = 20;
                if (state_ == 8)
                {
                    ChipModel cmbuild = apdat_.chipModels_[stairwayBuildModel_];
                    // The footprint origin sits one cell before the model's size. For example,
                    // stairwayBuildX_ 10 with sizeWidth_ 3 gives bx = 10 - 2 - 1 = 7.
                    int bx = stairwayBuildX_ - (cmbuild.sizeWidth_ - 1) + -1;
                    int by = stairwayBuildY_ - (cmbuild.sizeHeight_ - 1) + -1;
                    {
                        Map map = apdat_.maps_[0];
                        Deck deck = map.deck_[apdat_.save_.ints[37]];
                        int[] om = map.GetOffset();
                        int i0;
                        int[][][] parts = Building.STAIRWAY_STAIRWELL;
                        {
                            int k0;
                            for (i0 = 0; i0 < parts.Length; i0++)
                            {
                                for (k0 = 0; k0 < parts.Length; k0++)
                                {
                                    int xx = bx + k0;
                                    int yy = by + i0;
                                    if (parts[i0][k0] == null)
                                    {
                                        continue;
                                    }
                                    // Each part's isometric position is lifted by the deck height
                                    // and then shifted by the map offset and the camera.
                                    int[] rect = apdat_.GetIsometric(xx, yy);
                                    rect[1] -= map.GetDeckHeight(deck.deckNo_);
                                    rect[0] += om[0] + camera_x_;
                                    rect[1] += om[1] + camera_y_;
                                    int ng = GetStairwayNg(deck.deckNo_, xx, yy, parts
                                      [i0][k0]);
                                    // Frame 1 of seb 2 is used when stairwayBuildInfo_ is nonzero
                                    // and GetStairwayNg reports nonzero. Otherwise the default
                                    // frame is drawn.
                                    if (stairwayBuildInfo_ != 0 && ng != 0)
                                    {
                                        apdat_.resGame_.DrawSeb(g, rect[0], rect[1],
                                          2, 1);
                                    }
                                    else
                                    {
                                        apdat_.resGame_.DrawSeb(g, rect[0], rect[1],
                                          2);
                                    }
                                }
                            }
                        }
                    }
                }
                if (curVisible)
                {
                    if (state_ == 1 || (state_ == 4
                            && buildNo_ != -1))
                    {
                        // The model preview shows in the lower half of the blink cycle,
                        // alternating with the cursor marker drawn earlier.
                        if (constructBlinkWait_ < 10 && cursorchip
                          != null)
                        {
                            int ox = cursorchip.xi_;
                            int oy = cursorchip.yi_;
                            ChipModel cm = apdat_.chipModels_[buildNo_];
                            // Model 116 previews as model 117 on an empty chip.
                            if (cm.id_ == 116 && cursorchip.IsEmptyChip
                            ())
                            {
                                cm = apdat_.chipModels_[117];
                            }
                            // A negative frame_ is raised to 0.
                            int frame = AppData.ClampMin(cm.frame_, 0);
                            // For model 142, the preview copies the frame of an existing 142 chip.
                            // Otherwise it shows frame 1 when the chip one row up is model 108 at
                            // frame 10 or 11. The row check prevents reading row -1.
                            if (cm.id_ == 142)
                            {
                                if (cursorchip.GetModelId() == 142)
                                {
                                    frame = cursorchip.GetFrame();
                                }
                                else if (0 <= oy - 1)
                                {
                                    MapChip perchip = cursorchip.map_.deck_[cursorchip.deck_
                                            ].mapchips_[cursorchip.yi_ - 1][cursorchip
                                            .xi_];
                                    if (perchip != null)
                                    {
                                        if (perchip.GetModelId() == 108)
                                        {
                                            if (perchip.GetFrame() == 10 || perchip
                                                    .GetFrame() == 11)
                                            {
                                                frame = 1;
                                            }
                                        }
                                    }
                                }
                            }
                            apdat_.DrawChipModel(g, cm, cursorchip.drawX_
                                    + camera_x, cursorchip.drawY_
                                    + camera_y, false, frame, false);
                        }
                    }
                }
                errLine_ = 21;
                errLine_ = 22;
                apdat_.DrawZSortObjects(g, 0, 577);
                // Later overlays go on the next depth layer.
                Deckof++;
                g.GetMeshManager().SetDepthLayer(Deckof);
                apdat_.DrawZSortObjectsDepthLayer_ = Deckof;
                errLine_ = 23;
                if (state_ == 1)
                {
                    ChipModel cm = apdat_.chipModels_[buildNo_];
                    if (cursorchip != null)
                    {
                        // For models passing Check(32), the owned count from haveChipModels_ is
                        // drawn 55 px right of and 14 px above the cursor chip.
                        if (cm.Check(32))
                        {
                            apdat_.DrawNumImage(g, 71, ":", (long
                              )
                                    apdat_.haveChipModels_[cm.id_], string.Empty,
                              cursorchip
                                            .drawX_ + 44 + 11 + camera_x,
                              cursorchip.drawY_ - 14 + camera_y, 2, 4);
                        }
                    }
                }
                errLine_ = 24;
                errLine_ = 26;
                // The loop runs backwards so that RemoveElementAt does not skip entries. Each
                // entry is {x, y, frame}. A negative frame delays the first draw, so -3 waits
                // three frames.
                for (int di = apdat_.destructSmokes_.Size() - 1; 0 <= di; di--)
                {
                    int[] ds = (int[])apdat_.destructSmokes_.ElementAt(di);
                    if (ds[2] >= 0)
                    {
                        int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[5], 
                          ds[0] + camera_x, ds[1] + camera_y, ds[2]);
                        if (BririlinMath.CheckHitRect(0, VIEW_Y, VIEW_W, VIEW_H, rect[
                          0], 
                          rect[1], rect[2], rect[3]))
                        {
                            apdat_.resGame_.seb[5].DrawFrame(
                              g, ds[0] + camera_x, ds[1] + camera_y, apdat_.resGame_.img
                              , 
                              ds[2], -1);
                        }
                    }
                    // The frame advances on every render, even off screen, and the entry is
                    // removed once it reaches seb 5's frame count.
                    ds[2]++;
                    if (ds[2] >= apdat_.resGame_.seb[5]
                      
                      .GetMaxFrame())
                    {
                        apdat_.destructSmokes_.RemoveElementAt(di);
                    }
                }

                errLine_ = 27;
                errLine_ = 29;
                // This reads as state 2, or state 3 with a road start chosen.
                if (state_ == 2 || state_ == 3 && buildRoadStartX_
                  != -1)
                {
                    // The bounds are {x, y, width, height} in cells. Each cell gets frame 5 of seb
                    // 43, lifted by the height of the start deck and culled against the view.
                    int[] bounds = GetBuildRoadRect();
                    if (bounds != null)
                    {
                        int yadd = apdat_.maps_[0].GetDeckHeight(buildRoadStartDeck_);
                        int curx = camera_x;
                        int cury = camera_y - yadd;
                        int xi;
                        int yi;
                        int[] size;
                        yi = 0;
                        while (yi < bounds[3])
                        {
                            xi = 0;
                            while (xi < bounds[2])
                            {
                                size = apdat_.GetIsometric(bounds[0] + xi, bounds[1]
                                  + yi);
                                int dx = size[0] + apdat_.maps_[0].offset_[0] + curx;
                                int dy = size[1] + apdat_.maps_[0].offset_[1] + cury;
                                int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[43],
                                  dx, 
                                    dy, 5);
                                if (BririlinMath.CheckHitRect(0, VIEW_Y, VIEW_W, VIEW_H, rect
                                  [0], rect
                                        [1], rect[2], rect[3]))
                                {
                                    apdat_.resGame_.seb[43].DrawFrame(g, dx, dy, apdat_
                                      .resGame_.img, 5, -1);
                                }
                                xi++;
                            }
                            yi++;
                        }
                    }

                }
                errLine_ = 30;
                // Effects are drawn only outside scene mode, and the camera is passed negated.
                if (editmode2)
                {
                    apdat_.DrawEffect(g, -camera_x, -camera_y);
                }

                errLine_ = 31;
                if (apdat_.IsTopForm(this) && !trackingFocus_ && editmode2
                        && focus_ != null)
                {
                    // The focus marker uses the x that UpdatePaintInfo stored in paintInfo_[0][5]
                    // and the headTopY_ from the first pass.
                    apdat_.resCom_.DrawSeb(g, focus_.paintInfo_[0][5] - 17,
                            focus_.headTopY_ + camera_y + 8, 1, 0);
                }
                if (apdat_.IsTopForm(this) && cursorHideWait_ > 0
                        && !trackingFocus_ && editmode2 && state_ != 6
                        )
                    {
                    // idx picks the pointer frame. It becomes 1 in states 1, 3 and 4 when there is
                    // no cursor chip, when the chip's deck differs from buildPerDeck_, or when the
                    // cell is not permitted. In state 1, a positive buildEffectWait_ resets it to
                    // 0.
                    int idx = 0;
                    if (state_ == 1 || state_ == 3 || state_ == 4)
                    {
                        if ((cursorchip == null) || (buildPerDeck_[cursorchip.yi_][
                          cursorchip.xi_] !=
                            cursorchip.deck_) || (!buildPermissions_[cursorchip.yi_]
                            [cursorchip.xi_]))
                        {
                            idx = 1;
                        }
                    }
                    if (state_ == 1 && buildEffectWait_ > 0)
                    {
                        idx = 0;
                    }
                    // In state 7, idx becomes 1 when there is no chip, when the model type is
                    // nonzero, or when the building already has an inviteInvestId_.
                    if (state_ == 7)
                    {
                        Map map = apdat_.maps_[0];
                        if (cursorchip == null)
                        {
                            idx = 1;
                        }
                        else
                        {
                            ChipModel cm = cursorchip.GetModel();
                            Building b = cursorchip.GetBuilding();
                            if (cm.type_ != 0)
                            {
                                idx = 1;
                            }
                            else if (b.inviteInvestId_ != -1)
                            {
                                idx = 1;
                            }
                        }
                    }
                    if (state_ != 8)
                    {
                        // The pointer is placed at the cursor coordinates stored in save ints 4
                        // and 5, which SetCursor maintains.
                        apdat_.resCom_.DrawSeb(g, apdat_.save_.ints[4] + camera_x,
                                apdat_.save_.ints[5] + camera_y, 35, idx);
                    }

                }
                errLine_ = 32;
                Seb.ClearClip();
                g.ClearClip();
            }
            finally
            {
                // The restore runs even after an exception. Resetting the depth layer to -1 stops
                // later DrawZSortObjects calls from being layered.
                VIEW_W = oldw;
                VIEW_H = oldh;
                apdat_.DrawZSortObjectsDepthLayer_ = -1;
            }
            return true;
        }

        /// <returns>The first script.</returns>
        public int[] GetFirstScript()
        {
            // This returns null for an empty queue. Script calls it only while the queue is
            // non-empty.
            if (script_.Size() == 0)
            {
                return null;
            }
            return (int[])script_.FirstElement();
        }

        /// <summary>
        /// 設定されているシナリオをクリアします。
        /// </summary>
        public void ClearScript()
        {
            // Clears every pending command, including any blocking command not yet run.
            script_.RemoveAllElements();
        }

        /// <summary>
        /// 待機要求を書き込む。
        /// </summary>
        /// <param name='wait'>待機フレーム</param>
        public void AddCommandWait(int wait)
        {
            // The command is stored as {1, frames}.
            script_.AddElement(new int[] {
                1, wait
            });
        }

        /// <summary>
        /// イベント指定要求を書き込む。
        /// </summary>
        /// <param name='evtId'>イベントＩＤ</param>
        public void AddCommandEvent(int evtId)
        {
            // The command is stored as {0, event ID}.
            script_.AddElement(new int[] {
                0, evtId
            });
        }

        /// <summary>
        /// シーンモードの切り替え要求を書き込む。
        /// </summary>
        /// <param name='on'>１の時シーンモード。</param>
        public void AddCommandScene(int on)
        {
            // The command is stored as {2, on}. Script enables scene mode only when on is 1 and
            // disables it for any other value.
            script_.AddElement(new int[] {
                2, on
            });
        }

        /// <summary>
        /// 特殊命令。
        /// </summary>
        public void AddCommandSpecial(int[] arg)
        {
            // A null argument is treated as empty. The stored command is 3 followed by the
            // arguments, so {0, 5} becomes {3, 0, 5}.
            if (arg == null)
            {
                arg = new int[] {
                    
                };
            }
            int[] args = new int[arg.Length + 1];
            args[0] = 3;
            if (arg.Length > 0)
            {
                JSystem.Arraycopy(arg, 0, args, 1, arg.Length);
            }
            script_.AddElement(args);
        }

        /// <summary>
        /// 指定のシナリオを実行する。
        /// </summary>
        public void Script()
        {
            // Scene commands are applied and the loop continues. A wait, event or special command
            // is removed and ends the call, so at most one of them runs per call. An unrecognized
            // type leaves the queue as it is.
            while (script_.Size() > 0)
            {
                int[] s = GetFirstScript();
                int type = s[0];
                if (type == 1)
                {
                    // Pushes a wait subform for s[1] frames.
                    Push(SubForm.MakeWait(s[1]));
                    script_.RemoveElementAt(0);
                    break;
                }
                else if (type == 0)
                {
                    // Runs the event with save string 0.
                    apdat_.ExecEvent(s[1], apdat_.save_.strs[0], null);
                    script_.RemoveElementAt(0);
                    break;
                }
                else if (type == 2)
                {
                    sceneMode_ = s[1] == 1;
                    script_.RemoveElementAt(0);
                }
                else if (type == 3)
                {
                    // Subcommand 0 enters guide room mode with investData_[s[2]]. Other
                    // subcommands are removed with no effect.
                    if (s[1] == 0)
                    {
                        // ガイドルーム操作モード
                        GuideRoomMode(apdat_.investData_[s[2]]);
                    }
                    script_.RemoveElementAt(0);
                    break;
                }
                else
                {
                    break;
                }
            }
        }

        public override bool Update()
        {
            base.Update();
            // The test-limit dialog clears every form and opens a store page for the package name
            // minus its last character. For example, "abcd" becomes "abc".
            if (dialog_ != null && dialog_.dialogId_ == DLGID_TESTLIMIT)
            {
                formMan_.RemoveAllForms();
                string fullname = IApplication.GetCurrentApp().GetPackageName();
                fullname = StringEx.SubstringJ(fullname, 0, StringEx.Length(fullname) - 1);
                Canvas.OpenBrowser("market://details?id=" + fullname);
                return true;
            }
            if (Config.DEBUG && canvas_.CheckKeyPulse(1))
            {
                return formMan_.Push(new DebugForm());
            }
            // Key 4 toggles save int MINI_SIZE_W between 0 and 1, but only while the system save
            // holds 1 at that index.
            if (canvas_.CheckKeyPulse(4) && apdat_.sysSave_.ints
                    [MINI_SIZE_W] == 1)
            {
                apdat_.save_.ints[MINI_SIZE_W] = (apdat_.save_.ints[MINI_SIZE_W] + 1) % 2;
            }
            // One update runs per call. It becomes two when the size flag is set, but only in
            // states 0 and 6. DEBUG_FAST with key 16 gives 40, and a pending touch skip forces 1.
            int count = 1;
            if (apdat_.save_.ints[MINI_SIZE_W] == 1)
            {
                count = 2;
            }
            if (state_ != 0 && state_ != 6)
            {
                count = 1;
            }
            if (Config.DEBUG_FAST && canvas_.CheckKeyState(16)
                    )
                {
                count = 40;
            }
            // errFunc_ and errLine_ record progress through the frame. errFunc_ returns to -1 when
            // the update finishes.
            errFunc_ = 1;
            errLine_ = 0;
            bool touchskip = touchSkip_;
            // The touch skip is consumed here, so it affects only this call.
            touchSkip_ = false;
            if (touchskip)
            {
                count = 1;
            }
            // Soft label 8 pushes the menu, label 7 pushes SubForm(8), and label 19 switches to
            // state 6 and continues the frame.
            if (apdat_.IsPushSoftLabel(8))
            {
                return Push(menu_);
            }
            if (apdat_.IsPushSoftLabel(7))
            {
                return Push(new SubForm(8));
            }
            if (apdat_.IsPushSoftLabel(19))
            {
                ChangeState(6);
            }
            if (state_ == 9)
            {
                int opendeck = apdat_.maps_[0].GetOpenDeck();
                // The keys cycle mapModeDeck_ from the open deck to the last deck and wrap both
                // ways. For example, with 4 decks and open deck 1, moving up from 3 gives 1 and
                // moving down from 1 gives 3.
                if (canvas_.CheckKeyRepeat(131072))
                {
                    mapModeDeck_++;
                }
                if (canvas_.CheckKeyRepeat(524288))
                {
                    mapModeDeck_--;
                }
                if (mapModeDeck_ < opendeck)
                {
                    mapModeDeck_ = apdat_.maps_[0].deck_.Length - 1;
                }
                if (mapModeDeck_ >= apdat_.maps_[0].deck_.Length)
                {
                    mapModeDeck_ = opendeck;
                }
                // State 9 skips the game update unless soft label 3 returns to state 0, after
                // which the frame continues.
                if (apdat_.IsPushSoftLabel(3))
                {
                    ChangeState(0);
                }
                else
                {
                    return true;
                }
            }
            // Event 222 runs once, when model 143 reaches state 1 and the event has not already
            // run.
            if (!apdat_.CheckAlreadyEvent(222) && apdat_.chipModels_[143
              
              ].state_ == 1)
            {
                apdat_.ExecEvent(222, null, null);
            }
            int beforex = apdat_.save_.ints[4];
            int beforey = apdat_.save_.ints[5];
            long timer = JSystem.CurrentTimeMillis();
            // Each pass gets its index. The loop stops early if a pass leaves another form on top.
            for (int ci = 0; ci < count; ci++)
            {
                if (!apdat_.IsTopForm(this))
                {
                    break;
                }
                _update(ci);
            }
            // The sea patterns are created lazily because RenderGameScreen indexes imgSeaPattern_.
            if (apdat_.imgSeaPattern_ == null)
            {
                apdat_.CreateSeaImagePattern();
            }


            for (int mi = 0; mi < apdat_.maps_.Length; mi++)
            {
                Map map = apdat_.maps_[mi];
                // Maps flagged invalidViewInfo_ rebuild their view chips and BSP list after the
                // updates.
                if (map != null && map.invalidViewInfo_)
                {
                    map.UpdateViewMapChip();
                    map.CreateBspList();
                }
            }
            // The autosave request is consumed after one save.
            if (autoSave_)
            {
                apdat_.SaveGame(true);
                autoSave_ = false;
            }
            // updateTime_ holds the milliseconds spent from the update loop through the autosave.
            updateTime_ = JSystem.CurrentTimeMillis() - timer;
            errFunc_ = -1;
            // The counter wraps to 0 instead of overflowing: int.MaxValue - 1 plus 1 taken mod
            // int.MaxValue gives 0.
            loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
            return true;
        }

        /// <summary>
        /// カーソルを指定位置に設定し、その位置が中心になるようカメラを移動する。
        /// </summary>
        public void SetCursor(int x, int y)
        {
            // The cursor is bounded to the map view, keeping 6 px from the right and bottom edges
            // and BOTTOM_INFO_BAR from the bottom. The camera is centred on it and bounded. For
            // example, with a view width of 1000, a game width of 400 and x 900, the cursor stays
            // at 900 and camX_ goes from 700 to 600.
            Map map = apdat_.maps_[0];
            int r = map.viewX_ + map.viewW_;
            int b = map.viewY_ + map.viewH_;
            apdat_.save_.ints[4] = AppData.Clamp(x, map.viewX_, r - 6);
            apdat_.save_.ints[5] = AppData.Clamp(y, map.viewY_, b - 6 -
              BOTTOM_INFO_BAR);
            camX_ = AppData.Clamp(apdat_.save_.ints[4] - GetGameWidth() /
                    2, map.viewX_, r - GetGameWidth());
            // The lower bound is applied first, so when the map view is shorter than the game
            // height, the upper bound decides camY_.
            camY_ = AppData.ClampMin(apdat_.save_.ints[5] - GetGameHeight()
                        / 2,
                    map.viewY_);
            camY_ = AppData.ClampMax(camY_, b - GetGameHeight());
        }
    }
}
