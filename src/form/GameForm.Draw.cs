/*
 * Renders one frame of the game form. Draw sets the error-trace markers, sizes the view, clamps
 * the zoom, times `_draw` and then adds optional FPS and memory readouts. `_draw` has two paths.
 * State 9 paints a per-deck map with a gradient background and a legend, then returns early. Every
 * other state refreshes map offsets, clears the z-sort list, registers touch regions, blits the
 * offscreen game image and bars, and hands off to `_draw_2`. The z-list helpers build a two-bit
 * mask, and the Insert methods use that mask to pick the lists an object goes into.
 */
using System;

using main;
using bririlin.unity.graphics;
using bririlin.unity.surface;
using bririlin.unity.ui;

namespace form {    
    public partial class GameForm : MyFormBase {
        /// <summary>
        /// Builds the list mask: value 1 selects list 0 and value 2 selects list 1. The flag-4
        /// branch runs only when flag 2 is absent, so this method never returns 3.
        /// </summary>
        public int GetZListBits(int[] frontClips, int viewFlag, int[] rect) {
            int zlistBits = 0;
            if (bririlin.unity.util.BitUtil.Check(viewFlag, 2)) {
                if (frontClips != null) {
                    // Both arrays are x, y, width, height, and touching edges count as overlap.
                    // For example, clip {0,0,10,10} and rect {10,5,4,4} give 0<=14, 0<=9, 10>=10
                    // and 10>=5, so the result is 1.
                    if ((frontClips[0] <= rect[0] + rect[2]) && (frontClips[1] <= rect[1] + rect[3]) &&
                        (frontClips[0] + frontClips[2] >= rect[0]) && (frontClips[1] + frontClips[3] >= rect[1])) {
                            zlistBits = 1;
                    }
                }
            } else if (bririlin.unity.util.BitUtil.Check(viewFlag, 4)) {
                // The back list is chosen only when no front clip is supplied.
                if (frontClips == null) {
                    zlistBits |= 2;
                }
            }
            return zlistBits;
        }
        /// <summary>
        /// This is the front half of GetZListBits without the back branch. ORing its result with
        /// GetZListBitsBack can yield 3, which GetZListBits never returns.
        /// </summary>
        public int GetZListBitsFront(int[] frontClips, int viewFlag, int[] rect) {
            int zlistBits = 0;
            if (bririlin.unity.util.BitUtil.Check(viewFlag, 2)) {
                if (frontClips != null) {
                    if ((frontClips[0] <= rect[0] + rect[2]) && (frontClips[1] <= rect[1] + rect[3]) &&
                        (frontClips[0] + frontClips[2] >= rect[0]) && (frontClips[1] + frontClips[3] >= rect[1])) {
                            zlistBits = 1;
                    }
                }
            }
            return zlistBits;
        }
        /// <summary>
        /// Returns 2 whenever flag 4 is present, whatever the clips are.
        /// </summary>
        public int GetZListBitsBack(int viewFlag, int[] rect) {
            int zlistBits = 0;
            if (bririlin.unity.util.BitUtil.Check(viewFlag, 4)) {
                zlistBits |= 2;
            }
            return zlistBits;
        }
        /// <summary>
        /// Same as the flag overload, with flag 0.
        /// </summary>
        public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int layer) {
            InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, 0, layer);
        }
        public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer) {
            // Bit (1 << i) selects list i, so mask 3 inserts the same object into both lists and
            // mask 0 inserts nothing.
            for (int i = 0; i < 2; i++) {
                if (bririlin.unity.util.BitUtil.Check(zlistBits, (1 << i))) {
                    apdat_.InsertGameObject(i, type, id, depth, seb, frame, x, y, flag, layer);
                }
            }
        }
        /// <summary>
        /// Same as the flag overload, with flag 0.
        /// </summary>
        public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y) {
            InsertGameObject(zlistBits, type, id, depth, seb, frame, x, y, 0);
        }
        public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag) {
            for (int i = 0; i < 2; i++) {
                if (bririlin.unity.util.BitUtil.Check(zlistBits, (1 << i))) {
                    // Passes layer -1, where the Layer variants pass an explicit layer.
                    apdat_.InsertGameObject(i, type, id, depth, seb, frame, x, y, flag, -1);
                }
            }
        }

        public override void Draw(Graphics g) {
            base.Draw(g);
            
            // `_draw` advances errLine_ as a progress marker, and the catch block logs it in debug
            // builds. errFunc_ is reset to -1 only when the draw finishes, because the exception
            // is rethrown.
            errFunc_ = 2;
            errLine_ = 0;
            
            VIEW_W = view_.GetGameWidth();
            // The view height excludes the top strip of height VIEW_Y.
            VIEW_H = view_.GetGameHeight() - VIEW_Y;
            
            // Keeps scale_ within [min, max + 40] and calls SetScale only on a change. For
            // example, with min 50, max 200 and scale_ 260, the scale becomes 240.
            int vscale = AppData.Clamp(scale_, GetScaleMin(), GetScaleMax() + 40);
            if (vscale != scale_) {
                SetScale(vscale);
            }
            
            // drawTime_ covers only `_draw`, not the debug overlays drawn below.
            long drawTimeStart = java.lang.JSystem.CurrentTimeMillis();
            try {
                _draw(g);
            } catch (Exception e) {
                if (bririlin.common.cfg.Config.DEBUG){
                    bririlin.unity.util.Log.Info("errLine=" + errLine_, (Exception)null);
                }
                throw e;
            }
            drawTime_ = java.lang.JSystem.CurrentTimeMillis() - drawTimeStart;

            VIEW_H = view_.GetGameHeight() - VIEW_Y;
            
            if (bririlin.common.cfg.Config.SHOW_FPS) {
                // The FPS figure also requires SHOW_DEBUG and is hidden while paused.
                if (bririlin.common.cfg.Config.SHOW_DEBUG && !formMan_.IsPause()) {
                    int dic = bririlin.common.cfg.Config.drawImageCount_;
                    apdat_.DrawNumImage(g, 31, string.Empty, (long)formMan_.GetFps(), string.Empty, 20, 40, 0, 4);
                }
            }

            if (bririlin.common.cfg.Config.SHOW_MEM) {
                if (bririlin.common.cfg.Config.SHOW_DEBUG) {
                    g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
                    // Shows free runtime memory in kilobytes (bytes / 1024).
                    apdat_.DrawNumImage(g, 23, string.Empty, (long)(int)(java.lang.JRuntime.GetRuntime().FreeMemory() / 1024L), string.Empty, 60, 30, 0, 4);
                }
            }

            errFunc_ = -1;
        }
        public void _draw(Graphics g) {
            bool opt_open_deck = apdat_.save_.ints[10] == 1;

            // State 9 is the map view. It returns at the end of its block without calling
            // `_draw_2`.
            if (state_ == 9) {
                UpdateOffscreenTopBar(g);
                UpdateOffscreenBottomBar(g);

                game.Map cmap = apdat_.maps_[0];

                int viewWidth = view_.GetGameWidth();
                // Reserves the 40-pixel legend strip (sh below) at the bottom.
                int viewHeight = view_.GetGameHeight() - VIEW_Y - 40;

                // ビューの背景
                g.SetColor(Graphics.GetColorOfRGB(14, 26, 76));
                g.FillRect(0, VIEW_Y, viewWidth, view_.GetGameHeight() - VIEW_Y);

                g.SetColor(Graphics.GetColorOfRGB(14, 26, 76));
                g.FillRect(8, VIEW_Y + 8, viewWidth - 16, viewHeight - 16);

                // This inner rectangle is the gradient area and, later, the clip for the map
                // tiles.
                int clx = 10;
                int cly = (VIEW_Y + 8) + 2;
                int clWidth = viewWidth - 20;
                int clHeight = viewHeight - 20;

                int[] bgcolor1 = new int[] { 76, 57, 237 };
                int[] bgcolor2 = new int[] { 49, 173, 237 };
                // Draws 2-pixel bands, one per two rows. Each channel moves from bgcolor1 toward
                // bgcolor2 over 79 steps with integer division. For example, red at bgi 40 is 76 +
                // (-27 * 40) / 79 = 76 - 13 = 63.
                for (int bgi = 0; bgi < clHeight / 2; bgi++) {
                    g.SetColor(Graphics.GetColorOfRGB(bgcolor1[0] + (bgcolor2[0] - bgcolor1[0]) * bgi / 79, bgcolor1[1] + (bgcolor2[1] - bgcolor1[1]) * bgi / 79, bgcolor1[2] + (bgcolor2[2] - bgcolor1[2]) * bgi / 79));
                    g.FillRect(clx, cly + bgi * 2, clWidth, 2);
                }

                // 凡例
                int sx = view_.GetSideSoftWidth();
                int sy = view_.GetGameHeight() - 40;
                int sw = view_.GetGameWidth() - view_.GetSideSoftWidth() * 2;
                int sh = 40;
                int gamekay = view_.GetGameHeight();

                // Scales a 240-wide legend layout to the strip width. For example, sw 480 gives
                // asw 2.
                float asw = sw / (float)240;

                // Legend drawing goes to the graphics returned here until EndTempRender returns
                // the one used for the map.
                g = apdat_.BeginTempRender(g);

                apdat_.DrawSebScale(g, sx, sy + sh, apdat_.resCom_.seb[127], 0, sw, -1);
                int[] cols = new int[] { Graphics.GetColorOfRGB(254, 193, 121), Graphics.GetColorOfRGB(255, 255, 51), Graphics.GetColorOfRGB(0, 255, 255), Graphics.GetColorOfRGB(0, 255, 0), Graphics.GetColorOfRGB(255, 153, 255), Graphics.GetColorOfRGB(255, 102, 0) };
                // Six swatches in 3 columns, 52 units apart, and 2 rows, 16 pixels apart. Each is
                // a black 9-pixel square with a 7-pixel coloured square inset by 1.
                for (int i = 0; i < 6; i++) {
                    g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                    g.FillRect(sx + (47 + 52 * (i % 3)) * asw, gamekay - 60 + 27 + 16 * (i / 3), 9 * asw, 9);
                    g.SetColor(cols[i]);
                    g.FillRect(sx + (47 + 52 * (i % 3)) * asw + 1, gamekay - 60 + 27 + 16 * (i / 3) + 1, 7 * asw, 7);
                }
                g.SetColor(Graphics.GetColorOfRGB(250, 250, 250));
                // Labels sit beside the swatch columns at 60, 112 and 164 units, in two rows 16
                // pixels apart.
                g.DrawString(LF("10,,+1"), "通路", sx + 60 * asw, gamekay - 7 - 16 - 12);
                g.DrawString(LF("10,,+1"), "ｵﾌﾞｼﾞｪ", sx + 60 * asw, gamekay - 7 - 12);
                g.DrawString(LF("10,,+1"), "施設", sx + 112 * asw, gamekay - 7 - 16 - 12);
                g.DrawString(LF("10,,+1"), "お店", sx + 112 * asw, gamekay - 7 - 12);
                g.DrawString(LF("10,,+1"), "船室 ", sx + 164 * asw, gamekay - 7 - 16 - 12);
                g.DrawString(LF("10,,+1"), "階段", sx + 164 * asw, gamekay - 7 - 12);

                // The deck index is counted from the first open deck and shown 1-based against the
                // number of open decks.
                int deckNo = mapModeDeck_ - cmap.GetOpenDeck();
                int maxDeck = cmap.deck_.Length - cmap.GetOpenDeck();
                g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));

                g.DrawString(string.Empty + (deckNo + 1) + "/"
                    + bririlin.unity.util.StringUtil.Replace(LT("<0>階"), maxDeck.ToString()),
                    sx + 10 * asw, gamekay - VIEW_Y);
                apdat_.resCom_.DrawSeb(g, sx + 18 * asw, gamekay - VIEW_Y - 8, 9, 0);
                apdat_.resCom_.DrawSeb(g, sx + 18 * asw, gamekay - VIEW_Y + 15, 9, 2);
                // Touch ids 17 and 19 cover 120x60 areas around the two arrow sprites drawn just
                // above.
                surface.GameView.AddTouch(g, 5, sx + (int)(18 * asw) - 60, gamekay - VIEW_Y - 8 - 40, 120, 60, 17);
                surface.GameView.AddTouch(g, 5, sx + (int)(18 * asw) - 60, gamekay - VIEW_Y + 15 - 20, 120, 60, 19);
                // The animation frame is loopCounter_ divided by the body's frame period, wrapped
                // by that sprite's frame count.
                apdat_.DrawHuman(g, sx + (int)(205 * asw), gamekay - 5, 32, (loopCounter_ / AppData.BODY_PARAMS[32][1]) % apdat_.resBody_.seb[32].GetMaxFrame(), 0, apdat_.characters_[2]);
                apdat_.DrawHuman(g, sx + (int)(225 * asw), gamekay - 5, 7, (loopCounter_ / AppData.BODY_PARAMS[7][1]) % apdat_.resBody_.seb[7].GetMaxFrame(), 0, apdat_.characters_[1]);

                g = apdat_.EndTempRender(g, 40);

                g.SetClip(clx, cly, clWidth, clHeight);
                // Scales a 240x176 layout, used here to convert the stored map offsets to pixels.
                float asx = viewWidth / (float)240;
                float asy = (viewHeight) / (float)176;

                // Each value is the second SetRenderMode argument, indexed by distance from the
                // selected deck. idi must stay below 6, the length of this array.
                int[] zc = new int[] { 255, 200, 160, 120, 80, 40 };
                g.BeginGLRender(true);
                int dindex = cmap.GetOpenDeck();
                // Decks are drawn from the first open deck up to the selected one, so the selected
                // deck is drawn last.
                for (int di = dindex; di <= mapModeDeck_; di++) {		// 開いているデッキよりあとは描画しない
                    game.MapChip[][] cchips = cmap.deck_[di].mapchips_;

                    int idi = mapModeDeck_ - di;

                    g.SetRenderMode(0, zc[idi], 0);
                    // Skips a two-cell border on every side. Column Length-2 is drawn only for
                    // chip id 110, as checked below.
                    for (int cy = 2; cy < cchips.Length - 2; cy++) {
                        for (int cx = 2; cx < cchips[cy].Length - 1; cx++) {

                            int rdx = apdat_.GetIsometricX(cx, cy, 6) + (int)(mapModeOffsstX_ * asx);
                            // Each deck above the first open one is shifted 7 pixels up.
                            int rdy = apdat_.GetIsometricY(cx, cy, 3) + (int)(mapModeOffsstY_ * asy) + (dindex - di) * 7;
                            int rdframe = 0;
                            int color = 4;

                            game.MapChip cchip = cchips[cy][cx];
                            if (cchip == null) {
                                continue;
                            }
                            data.ChipModel cmodel = cchip.GetModel();
                            if (cx == cchips[cy].Length - 2 && cmodel.id_ != 110) {
                                continue;
                            }

                            // Chips are mapped to a sprite frame (color). A `continue` leaves the
                            // chip undrawn, and chips that match no case keep frame 4.
                            if ((cmodel.type_ == 1 && cmodel.id_ != 26) ||
                                (cmodel.id_ == MINI_SIZE_W) || (cmodel.id_ == 110) || (cmodel.id_ == 1) || (cmodel.id_ == 6) || (cmodel.id_ == 57)) {
                                color = 0;
                            } else if (cmodel.id_ == 108) {
                                // Only wall directions 3 and 0 are drawn, as frames 2 and 3.
                                switch (apdat_.GetWallDirect(cchip.GetFrame())) {
                                    case 3:
                                        color = 2;
                                        break;
                                    case 0:
                                        color = 3;
                                        break;
                                    default:
                                        continue;
                                }
                            } else if (cmodel.id_ == 109 || cmodel.id_ == 7) {
                                continue;
                            } else {
                                // The order gives precedence: flag 262144 beats model type, which
                                // beats category.
                                if (cchip.Check(262144)) {
                                    color = 7;
                                } else if (cchip.GetModelType() == 0) {
                                    color = 6;
                                } else if (cchip.GetModelType() == 16) {
                                    color = 9;
                                } else if (cmodel.category_ == 1) {
                                    color = 5;
                                } else if (cmodel.category_ == 2) {
                                    color = 8;
                                } else if (cchip.IsEmptyChip()) {
                                    continue;
                                }
                            }
                            apdat_.resCom_.DrawSeb(g, rdx, rdy, 109, color);
                        }
                    }
                }
                // Restores the render mode and clears the clip so the text below and later frames
                // are not faded or clipped.
                g.EndGLRender(false);
                g.SetRenderMode(0, 255, 0);
                g.ClearClip();

                // Draws a 1-pixel offset shadow first, then the same string in white on top.
                g.SetColor(Graphics.GetColorOfRGB(64, 128, 128));
                g.DrawString(apdat_.save_.strs[0], clx + clWidth - 5 + 1, cly + clHeight - 4 + 1,
                    68);
                g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                g.DrawString(apdat_.save_.strs[0], clx + clWidth - 5, cly + clHeight - 4,
                    68);
                return;
            } else {
                // Every other state refreshes the offsets of each non-null map before drawing.
                for (int i = 0; i < apdat_.maps_.Length; i++) {
                    game.Map cmap = apdat_.maps_[i];
                    if (cmap != null) {
                        cmap.UpdateOffset();
                    }
                }
            }

            // The z-sort list is rebuilt each frame, so earlier inserts do not carry over.
            apdat_.ClearZSortObjects();

            bool fOSD = !sceneMode_;
            errLine_ = 3;

            int TESTLIMIT = view_.GetGameWidth() * DLGID_TESTLIMIT / 60 + 1;
            int TIMEOV = view_.GetGameHeight() * DLGID_TESTLIMIT / 60 + 1;

            // Every state from 0 to 8 takes this branch.
            if (state_ == 0 || state_ == 6
                || state_ == 1 || state_ == 3 || state_ == 2
                || state_ == 5 || state_ == 7 || state_ == 8
                || state_ == 4) {
                // While CheckFirstTouch(17) holds, region 17 spans -1000 to 1000 instead of just
                // the view rectangle.
                if (view_.CheckFirstTouch(17)) {
                    surface.GameView.AddTouch(g, 17, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
                } else {
                    surface.GameView.AddTouch(g, 17, 0, VIEW_Y, VIEW_W, VIEW_H, 0, TouchOption.Drag(1, 1));
                }

                if (state_ == 0) {
                    surface.GameView.AddTouch(g, 4, 0, -200, VIEW_W, 234, BOTTOM_INFO_BAR, TouchOption.Create(32));
                }
                errLine_ = 4;
                // Scales the whole offscreen game image into the view rectangle below the top
                // strip.
                g.DrawScaledImage(offGameScreen_.Image, 0, VIEW_Y, VIEW_W, VIEW_H, 0, VIEW_Y, GetGameWidth(), GetGameHeight());
                // ビュー以外の部品を生成
                UpdateOffscreenTopBar(g);
                
            }
            if (Active()) {
                int SIDE = view_.GetSideSoftWidth();
                // ビュー以外の部品を生成
                UpdateOffscreenBottomBar(g);
            }
            // The rest of the frame is drawn by `_draw_2`.
            _draw_2(g);
        }
    }
}
