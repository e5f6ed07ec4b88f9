/*
 * Draws the game screen's overlay layers on top of the map, and changes the form's interaction
 * state. _draw_2 runs in a fixed order: drag-direction arrows clipped to the map view, then a
 * bottom info bar whose content depends on state_ (bus and excursion gauge, floor picker, build,
 * road or relocation prices), then popups, effects, the centred floor list, the floor balloon and
 * full-screen black fades. Each layer reads save_ counters and per-form timers, and several timers
 * advance only while their layer is drawn. ChangeState compares the old state_ with the new one
 * before storing it, and refreshes the soft-key labels through SetStateSoftLabel.
 */
namespace form
{
    using bririlin.unity.ui;
    using bririlin.unity.util;
    using bririlin.unity.graph;
    using java.lang;
    using bririlin.unity;
    
    using game;
    using main;
    using data;
    using surface;

    public partial class GameForm : MyFormBase
    {
        /// <summary>
        /// Per-frame overlay pass; it must run after the map is drawn, because everything here
        /// paints over it, and it advances touchBuildDragFrame_, excursionResultFikidashiFrame_ and
        /// deckBaloonTime_ as side effects.
        /// </summary>
        private void _draw_2(Graphics g)
        {
            // In scene mode this stays false, which suppresses both the popup layer and
            // DrawEffect2 further down.
            bool showInterruptButton = !sceneMode_;

            // Keeps the drag arrows and edge bars inside the map viewport; the clip is cleared
            // again before the bottom bar is drawn.
            g.SetClip(0, VIEW_Y, VIEW_W, VIEW_H);

            // Drag hints appear only in states 1, 2, 3, 4 and 7, and only while the first-touch
            // check passes and no track is being built.
            if (
                state_ == 1 ||
                state_ == 4 ||
                state_ == 2 ||
                state_ == 3 ||
                state_ == 7
            )
            {
                //拖动指示箭头
                if (view_.CheckFirstTouch(17) && !isBuildTrack_)
                {
                    // Only while a build drag is active; touchBuildDragFrame_ counts frames of
                    // that drag and is reset to 0 by ChangeState(8).
                    if (touchBuildDrag_)
                    {
                        ++touchBuildDragFrame_;
                        int da = 255;

                        // The arrows stay fully opaque for the first 20 frames; from frame 21
                        // Graph.Easing is given start 255, end 0, span 20 and the frames past 20,
                        // so the hint fades and stops drawing once da reaches 0.
                        if (touchBuildDragFrame_ > 20)
                        {
                            da = Graph.Easing(255, 0, 20, touchBuildDragFrame_ - 20, 0);
                        }

                        if (da > 0)
                        {
                            // The four arrows are centred on the chip under the cursor; with no
                            // chip there, nothing is drawn but the edge bars below still are.
                            MapChip mapChip = GetCursorChip();

                            if (mapChip != null)
                            {
                                // The faded alpha applies only to the four arrows; SetRenderMode()
                                // with no arguments restores the default mode before the edge
                                // bars.
                                g.SetRenderMode(1, da);
                                // Converts the chip's map position to screen space: offset to the
                                // chip centre, subtract the camera, then scale by the percentage.
                                // Example: drawX_ 122, camX_ 100, scale_ 200 gives (144 - 100) *
                                // 200 / 100 = 88. Multiplying before dividing keeps integer
                                // precision.
                                int x = 0 + ((mapChip.drawX_ + 22) - (camX_)) * scale_ / 100;
                                int y = VIEW_Y + ((mapChip.drawY_ + 11) - (camY_)) * scale_ / 100;
                                //下
                                apdat_.resGame_.DrawSeb(g, x + 60, y - 30, 135, 0);
                                //右
                                apdat_.resGame_.DrawSeb(g, x + 60, y + 30, 135, 1);
                                //左
                                apdat_.resGame_.DrawSeb(g, x - 60, y + 30, 135, 2);
                                //上
                                apdat_.resGame_.DrawSeb(g, x - 60 - 2, y - 30 - 7, 135, 3);
                                g.SetRenderMode();
                            }
                        }

                        // The last touch point decides which screen edges get a highlight bar, so
                        // the user sees where the drag would scroll.
                        int pointX = view_.lastTouchX;
                        int pointY = view_.lastTouchY;
                        int viewWidth = VIEW_W;
                        // The usable height excludes the bottom info bar, so the bottom edge bar
                        // sits directly above that bar.
                        int viewHeight = VIEW_H - BOTTOM_INFO_BAR;

                        //上
                        if (pointY < VIEW_Y + 24)
                        {
                            // The top bar triggers within 24 px of VIEW_Y, while the right, bottom
                            // and left tests below use VIEW_Y itself as the margin; several bars
                            // can show at once in a corner.
                            apdat_.DrawSebScale(g, 0, VIEW_Y, apdat_.resGame_.seb[133], 0, viewWidth, -1);
                            apdat_.resGame_.DrawSeb(g, 0 + viewWidth / 2, VIEW_Y, 134, 0);
                        }
                        //右
                        if (pointX > 0 + viewWidth - VIEW_Y)
                        {
                            apdat_.DrawSebScale(g, 0 + viewWidth, VIEW_Y, apdat_.resGame_.seb[133], 1, -1, viewHeight);
                            apdat_.resGame_.DrawSeb(g, 0 + viewWidth, VIEW_Y + viewHeight / 2, 134, 1);
                        }
                        //下
                        if (pointY > VIEW_Y + viewHeight - VIEW_Y)
                        {
                            apdat_.DrawSebScale(g, 0, VIEW_Y + viewHeight, apdat_.resGame_.seb[133], 2, viewWidth, -1);
                            apdat_.resGame_.DrawSeb(g, 0 + viewWidth / 2, VIEW_Y + viewHeight, 134, 2);
                        }
                        //左
                        if (pointX < VIEW_Y)
                        {
                            apdat_.DrawSebScale(g, 0, VIEW_Y, apdat_.resGame_.seb[133], 3, -1, viewHeight);
                            apdat_.resGame_.DrawSeb(g, 0, VIEW_Y + viewHeight / 2, 134, 3);
                        }
                    }
                }
            }

            // Removes the map clip so that the bottom bar, which lies outside the view rectangle,
            // can be drawn.
            g.ClearClip();

            // errLine_ is set to a marker value at fixed points of this method (33 to 36) as
            // drawing proceeds.
            errLine_ = 33;

            // Side soft-key width on each edge; the bottom bar spans the game width minus both
            // sides.
            int width = view_.GetSideSoftWidth();
            // Ensures at least 240 px of usable width between the side areas, so rate below never
            // falls under 1 on a wide enough screen.
            int width2 = AppData.ClampMin(view_.GetGameWidth(), 240 + width * 2);
            // Horizontal scale from the 240 px design width. Example: side width 0 and width2 480
            // give rate 2, so every horizontal offset below, written for 240 px, is doubled.
            float rate = ((width2 - width * 2)) / 240f;

            // All bottom-bar drawing goes to the graphics returned here until EndTempRender(g, 40)
            // composes it back.
            g = apdat_.BeginTempRender(g);

            // States 0 and 5 show the bus panel, and only while the form is active.
            if (state_ == 0 || state_ == 5)
            {
                if (Active())
                {
                    // The value of save_.ints[45] chooses how the port icon moves below. The
                    // narrow layout is used for any non-zero type, except type 1 once
                    // save_.ints[43] reaches 100.
                    int type = apdat_.save_.ints[45];
                    bool showBus = false;

                    if (type != 0)
                    {
                        if (type != 1 || apdat_.save_.ints[43] < 100)
                        {
                            showBus = true;
                        }
                    }

                    // The port comes from save_.ints[42] unless the type is 0, where it is looked
                    // up through GetNextPort.
                    int nextPort = apdat_.save_.ints[42];

                    if (type == 0)
                    {
                        nextPort = apdat_.GetNextPort();
                    }

                    // When the next port is the start port, the excursion gauge and follower row
                    // further down are skipped entirely.
                    bool showPortIcon = nextPort == apdat_.GetStartPort();
                    float busX = width + 1 * rate;
                    float busY = VIEW_Y + VIEW_H - BOTTOM_INFO_BAR + 1;
                    float busWidth = 116 * rate;
                    float busHeight = 20;

                    // With showBus the clip area shrinks from 116 to 36 design pixels, which also
                    // shortens iconMoveRange.
                    if (showBus)
                    {
                        busWidth = 36 * rate;
                    }

                    // The port icon and the bobbing vehicle below are both clipped to this strip,
                    // so they slide in and out at its edges.
                    g.SetClip(busX, busY, busWidth, busHeight);

                    float iconImageWidth = 20 * rate;
                    float iconPointX = busX + (iconImageWidth * rate);
                    // The travel distance runs from the strip width minus the icon width plus 15
                    // design pixels; each branch below eases within it from the progress values.
                    float iconMoveRange = busWidth - iconImageWidth + 15 * rate;
                    float iconY = busY + busHeight + 4;
                    int iconIndex = -1;

                    // Type 0 eases by GetNextPortProgress against a span of 1000, type 6 moves the
                    // icon left by the outbound length ratio, type 1 moves it right by the inbound
                    // length ratio, and any other type leaves it at its base position. The Abs
                    // calls make negative counters work the same as positive ones.
                    if (type == 0)
                    {
                        int actualLength = apdat_.GetNextPortProgress();
                        iconPointX += Graph.Easing(iconMoveRange, 30f, 1000f, (float)actualLength, 0f) * rate;
                        iconIndex = nextPort;
                    }
                    else if (type == 6)
                    {
                        int nowLength = JMath.Abs(apdat_.save_.ints[43]);
                        int maxLength = JMath.Abs(apdat_.GetPortOutLength());
                        iconPointX -= Graph.Easing(0f, iconImageWidth + 15, (float)maxLength, (float)nowLength, 0f) * rate;
                        iconIndex = apdat_.save_.ints[42];
                    }
                    else if (type == 1)
                    {
                        int nowLength = JMath.Abs(apdat_.save_.ints[43]);
                        int maxLength = JMath.Abs(apdat_.GetPortInLength());
                        iconPointX += Graph.Easing(0, 30, maxLength, nowLength, 0) * rate;
                        iconIndex = apdat_.save_.ints[42];
                    }
                    else
                    {
                        iconIndex = apdat_.save_.ints[42];
                    }

                    // A port index of -1 means no icon; otherwise the frame is the island_ value
                    // of that port's country entry.
                    if (iconIndex != -1)
                    {
                        apdat_.resGame_.DrawSeb(g, iconPointX, iconY, 102, apdat_.countryData_[iconIndex].island_);
                    }

                    // Frame index from the number of real decks minus 2. Example: 5 decks with 1
                    // dummy give frame 2; the state 6 menu uses the same value.
                    int colorIndex2 = apdat_.maps_[0].deck_.Length - apdat_.maps_[0].GetDummyDeckNum() - 2;
                    // The bob offset comes from RotaryMotion of the loop counter; positive values
                    // are halved so one direction moves half as far. Example: 6 becomes 3, while
                    // -6 stays -6.
                    int rotaryMotion = apdat_.RotaryMotion(loopCounter_ * 8, 2);

                    if (rotaryMotion > 0)
                    {
                        rotaryMotion /= 2;
                    }

                    // When save_.ints[56], [44] and [43] are all 0 the vehicle is drawn still.
                    if (apdat_.save_.ints[56] == 0 && apdat_.save_.ints[44] == 0 && apdat_.save_.ints[43] == 0)
                    {
                        rotaryMotion = 0;
                    }

                    apdat_.resGame_.DrawSeb(g, busX + 20 * rate, busY + busHeight + 6 + rotaryMotion, 104, colorIndex2);

                    g.ClearClip();

                    if (showBus)
                    {
                        float stockInfoX = busX + busWidth + 1 * rate;
                        float stockInfoY = VIEW_Y + VIEW_H - BOTTOM_INFO_BAR;

                        stockInfoX += 36 * rate;

                        // The gauge is only drawn when the next port is not the start port;
                        // countryData_ is indexed by nextPort, so that index must be valid here.
                        if (!showPortIcon)
                        {
                            CountryData countryData = apdat_.countryData_[nextPort];
                            float gaugeX = width + 170 * rate;
                            float gaugeY = stockInfoY + 15;
                            // The gauge width is element 4 of frame 1 of sprite set 130, scaled by
                            // rate; gaugeHeight is fixed at 4.
                            float gaugeWidth = apdat_.resGame_.seb[130].GetSprite(1, 0)[4] * rate;
                            float gaugeHeight = 4;

                            // The clip starts 1 px left of the gauge, so the fill drawn from
                            // gaugeX - rate is trimmed to the gauge area.
                            g.SetClip(gaugeX - 1, gaugeY, gaugeWidth + 1, gaugeHeight);
                            // Fill length is excursionGauge_ over excursionGaugeMax_ times the
                            // width, rounded by adding 0.5 before the int cast. Example: 50 of 100
                            // with width 40 and rate 1 gives 50 * 41 / 100 + 0.5 = 21. A zero
                            // maximum would divide by zero.
                            apdat_.DrawSebScale(g, (int)(gaugeX - 1 * rate), (int)gaugeY, apdat_.resGame_.seb[130], 1, (int)(countryData.excursionGauge_ * (gaugeWidth + 1 * rate) / countryData.excursionGaugeMax_ + 0.5f), -1);

                            //イベントの位置
                            for (int i = 0; i < countryData.excursionEventTable_.Length; ++i)
                            {
                                ExcursionEventData eventData = apdat_.excursionEventData_[countryData.excursionEventTable_[i]];
                                // Each event marker is placed at occur_ percent of the gauge,
                                // shifted 1 px left and clamped to the gauge. Example: occur_ 50
                                // on width 40 puts it 19 px in.
                                float iconX = gaugeX + AppData.Clamp((eventData.occur_ * gaugeWidth / 100f - 1), -1f, gaugeWidth);
                                g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));

                                // Markers are white by default and turn gold when no next event is
                                // set (-1) or when they come before excursionNextEvent_ in the
                                // table.
                                if (countryData.excursionNextEvent_ == -1 || i < countryData.excursionNextEvent_)
                                {
                                    g.SetColor(Graphics.GetColorOfRGB(255, 205, 79));
                                }

                                g.FillRect(iconX, gaugeY, 1, gaugeHeight);
                            }

                            g.ClearClip();

                            // The gauge-side icon uses frame 1 when GetExecTourBus returns a
                            // captain and frame 0 when it returns null.
                            Human captain = apdat_.GetExecTourBus();

                            if (captain != null)
                            {
                                apdat_.resGame_.DrawSeb(g, gaugeX - 29 * rate, busY + 19, 127, 1);
                                
                                // Index 0 of followers_ is skipped, and followers past the count
                                // in save_.ints[61] are skipped by the continue, so only entries 1
                                // to that count are drawn.
                                for (int i = 1; i < captain.followers_.Size(); ++i)
                                {
                                    Human follower = (Human)captain.followers_.ElementAt(i);
                                    
                                    if (i > apdat_.save_.ints[61])
                                    {
                                        continue;
                                    }

                                    // The result frame is 2 when excursionResult_[1] is set (not
                                    // -1), else 1 when excursionResult_[0] is 1, else 0; a null
                                    // array leaves it 0.
                                    int excursionResult = 0;

                                    if (follower.excursionResult_ != null)
                                    {
                                        if (follower.excursionResult_[1] != -1)
                                        {
                                            excursionResult = 2;
                                        }
                                        else if (follower.excursionResult_[0] == 1)
                                        {
                                            excursionResult = 1;
                                        }
                                    }

                                    // Followers are laid out 14 design pixels apart, starting 3 px
                                    // right of the gauge, just above it.
                                    float drawX = gaugeX + (3 + (i - 1) * 14) * rate;
                                    float drawY = gaugeY - 1;
                                    apdat_.DrawHuman(g, (int)drawX, (int)drawY, 65, excursionResult, 1, follower.GetCharacter());

                                    // Only the follower whose index equals save_.ints[61] gets a
                                    // speech bubble, so the newest result is the one that is
                                    // announced.
                                    if (excursionResult != 0 && i == apdat_.save_.ints[61])
                                    {
                                        // Result 1 shows its bubble for 16 frames and result 2 for
                                        // 30; the second one bobs by 1 px every 6 frames through
                                        // frame / 6 % 2.
                                        if (excursionResult == 1 && excursionResultFikidashiFrame_ < 16)
                                        {
                                            apdat_.resGame_.DrawSeb(g, drawX + 2 * rate, drawY - 15, 110, 3);
                                        }

                                        if (excursionResult == 2 && excursionResultFikidashiFrame_ < 30)
                                        {
                                            apdat_.resCom_.DrawSeb(g, drawX + 2 * rate, drawY - 15 - (excursionResultFikidashiFrame_ / 6 % 2), 97);
                                        }
                                    }
                                }
                                
                                // This counter advances every frame while a captain exists and is
                                // not reset in this method, so the bubbles show only in the first
                                // frames after it is set back to 0.
                                excursionResultFikidashiFrame_++;
                            }
                            else
                            {
                                apdat_.resGame_.DrawSeb(g, gaugeX - 29 * rate, busY + 19, 127, 0);
                            }
                        }
                    }
                }
            }
            else if (state_ == 6)
            {
                //選択肢背景
                apdat_.DrawSebScale(g, width, VIEW_Y + VIEW_H - BOTTOM_INFO_BAR, apdat_.resGame_.seb[65], 0, width2 - width * 2, -1);

                float menuX = width + 10 * rate;
                float menuY = VIEW_Y + VIEW_H - 1;

                // Same value as colorIndex2 above; it shifts the menu down 2 px per extra deck and
                // picks the sprite set 98 + drawType.
                int drawType = apdat_.maps_[0].deck_.Length - apdat_.maps_[0].GetDummyDeckNum() - 2;
                menuY += 1 + drawType * 2;

                int spriteTypeDeck = 98 + drawType;

                // Draws an outline box for every real deck frame; the boxes are 5 design pixels
                // wider on each side than the sprite rectangle from elements 4 to 7.
                for (int i = 0; i < apdat_.maps_[0].deck_.Length - apdat_.maps_[0].GetDummyDeckNum(); ++i)
                {
                    int[] sprite = apdat_.resGame_.seb[spriteTypeDeck].GetSprite(i, 0);
                    g.SetColor(Graphics.GetColorOfRGB(150, 180, 208));
                    g.DrawRect(menuX + (sprite[6] - 5) * rate, menuY + sprite[7], (sprite[4] + 10) * rate, sprite[5]);
                }

                g.SetClip(0, VIEW_Y + VIEW_H - 20, 240 * rate, 18);
                // The highlighted frame is the current floor, save_.ints[37], minus the dummy deck
                // count; clipping to the bottom 18 px keeps it in the bar.
                apdat_.resGame_.DrawSeb(g, menuX, menuY, spriteTypeDeck, apdat_.save_.ints[37] - apdat_.maps_[0].GetDummyDeckNum());
                g.ClearClip();

                int[] modelSprite = apdat_.resGame_.seb[spriteTypeDeck].GetSprite(apdat_.save_.ints[37] - apdat_.maps_[0].GetDummyDeckNum(), 0);
                // A translucent blue fill covers the selected box, inset by 1 px so the outline
                // stays visible; mode 0 with 255 restores normal drawing.
                g.SetRenderMode(1, 128, 128);
                g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
                g.FillRect(menuX + (modelSprite[6] - 5 + 1) * rate, menuY + modelSprite[7] + 1, (modelSprite[4] + 10 - 1) * rate, modelSprite[5] - 1);

                g.SetRenderMode(0, 255, 0);

                apdat_.resCom_.DrawSeb(g, menuX + (modelSprite[4] + 10) * rate, menuY + modelSprite[7] + modelSprite[5] / 2 - 1, 22, 0);

                string message = string.Empty;

                // Floor numbers shown to the player are 1-based. Example: save_.ints[37] 3 with
                // one dummy deck shows 3.
                message = JString.ValueOf(apdat_.save_.ints[37] - apdat_.maps_[0].GetDummyDeckNum() + 1);

                g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                // The label is kept at least 14 px above the bottom of the game area whatever
                // menuY works out to.
                g.DrawString(StringUtil.Replace(LT("<0>階"), message), 94 * rate, AppData.ClampMax(menuY - 15, view_.GetGameHeight() - 14), 4);
            }
            else if (state_ == 1 || state_ == 8)
            {
                // States 1 and 8 share this bar; chipModels_ must contain buildNo_.
                ChipModel chipModel = apdat_.chipModels_[buildNo_];
                string message = chipModel.name_;
                int price = chipModel.price_;

                //選択肢背景
                apdat_.DrawSebScale(g, width, VIEW_Y + VIEW_H - BOTTOM_INFO_BAR, apdat_.resCom_.seb[39], 0, width2 - width * 2, -1);

                // While the build effect is still waiting, only the item name is shown and no
                // price or reason.
                if (buildEffectWait_ > 0)
                {
                    string messageBody = LT("", message);
                    g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                    g.DrawString(messageBody, width + 8, VIEW_Y + VIEW_H - 17 + 1);
                }
                else
                {
                    int buildImpossibleReason = -1;
                    int price2 = -1;

                    // In state 8 the build state comes from stairwayBuildInfo_: 0 shows the
                    // confirm prompt and the price, and any other value is shown as the reason.
                    if (state_ == 8)
                    {
                        if (stairwayBuildInfo_ == 0)
                        {
                            g.SetColor(Graphics.GetColorOfRGB(0, 255, 255));
                            g.DrawString("決定キーで建築します", width + 8, VIEW_Y + VIEW_H - 17 + 1);

                            price2 = price;
                        }
                        else
                        {
                            buildImpossibleReason = stairwayBuildInfo_;
                        }
                    }
                    else
                    {
                        MapChip mapChip = GetCursorChip();

                        if (mapChip != null)
                        {
                            // A cell is buildable only when the chip's deck matches buildPerDeck_
                            // for that cell and buildPermissions_ allows it; otherwise
                            // buildPerInfo_ for the cell is the reason code.
                            if (mapChip.deck_ == buildPerDeck_[mapChip.yi_][mapChip.xi_] && buildPermissions_[mapChip.yi_][mapChip.xi_])
                            {
                                g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                                // The floor is counted from the open deck and is 1-based; the
                                // floor and the x and y indices are joined with tabs and passed as
                                // the argument string for the address text.
                                g.DrawString(LT("住所(<0>F <1>,<2>)", (mapChip.deck_ - mapChip.map_.GetOpenDeck()) + 1 + "\t" + mapChip.xi_ + "\t" + mapChip.yi_), width + 8, VIEW_Y + VIEW_H - 17 + 1);

                                price2 = price;
                            }
                            else
                            {
                                buildImpossibleReason = buildPerInfo_[mapChip.yi_][mapChip.xi_];
                            }
                        }
                        else
                        {
                            // Reason code 1 is used when the cursor is over no chip.
                            buildImpossibleReason = 1;
                        }
                    }

                    // Price and reason are exclusive: exactly one of them is set when this point
                    // is reached.
                    if (price2 != -1)
                    {
                        string drawMessage = YEN(price2);

                        // Red when the price is above the money in save_.lngs[0], cyan when
                        // affordable; the same rule is used by the other price displays below.
                        if (price2 > apdat_.save_.lngs[0])
                        {
                            g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                        }
                        else
                        {
                            g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                        }

                        g.DrawString(drawMessage, width2 - width - 8, VIEW_Y + VIEW_H - 17 + 1, 4);
                    }

                    if (buildImpossibleReason != -1)
                    {
                        string buildImpossibleMessage = GetBuildImpossibleExplain(buildImpossibleReason);
                        g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                        g.DrawString(buildImpossibleMessage, width + 8, VIEW_Y + VIEW_H - 17 + 1);
                    }
                }
            }

            //道路の工事開始の下メニュー
            if (state_ == 3)
            {
                int price = -1;

                //選択肢背景
                apdat_.DrawSebScale(g, width, VIEW_Y + VIEW_H - BOTTOM_INFO_BAR, apdat_.resCom_.seb[39], 0, width2 - width * 2, -1);

                MapChip mapChip = GetCursorChip();

                if (buildRoadStartX_ == -1)
                {
                    string itemName = null;

                    // The name and cost are shown only for a chip with a model, on the deck that
                    // buildPerDeck_ allows, with building permission set.
                    if (
                        mapChip != null &&
                        mapChip.GetModel() != null &&
                        buildPerDeck_[mapChip.yi_][mapChip.xi_] == mapChip.deck_ &&
                        buildPermissions_[mapChip.yi_][mapChip.xi_]
                    )
                    {
                        ChipModel chipModel = mapChip.GetModel();
                        itemName = chipModel.name_;
                        price = chipModel.removal_;
                    }

                    if (itemName != null)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                        g.DrawString(LT("", itemName), width + 8, VIEW_Y + VIEW_H - 17 + 1);
                    }
                }
                else
                {
                    g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                    g.DrawString("どこまで撤去しますか？", width + 8, VIEW_Y + VIEW_H - 17 + 1);

                    price = GetDestructRoadPrice(destructRoadModel_);
                }

                // A price of 0 or -1 shows no amount.
                if (price > 0)
                {
                    string drawMessage = YEN(price);

                    if (price > apdat_.save_.lngs[0])
                    {
                        g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                    }
                    else
                    {
                        g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                    }

                    g.DrawString(drawMessage, width2 - width - 8, VIEW_Y + VIEW_H - 17 + 1, 4);
                }
            }

            // State 2: the road price is computed once at the top but shown only after a start
            // point is chosen.
            if (state_ == 2)
            {
                string message = apdat_.chipModels_[buildNo_].name_;
                int price = GetBuildRoadPrice(buildNo_);

                //選択肢背景
                apdat_.DrawSebScale(g, width, VIEW_Y + VIEW_H - BOTTOM_INFO_BAR, apdat_.resCom_.seb[39], 0, width2 - width * 2, -1);

                if (buildRoadStartX_ == -1)
                {
                    g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                    g.DrawString(LT("", message), width + 8, VIEW_Y + VIEW_H - 17 + 1);
                }
                else
                {
                    g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                    g.DrawString("どこまで敷きますか？", width + 8, VIEW_Y + VIEW_H - 17 + 1);

                    if (price != -1)
                    {
                        string drawMessage = YEN(price);

                        if (price > apdat_.save_.lngs[0])
                        {
                            g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                        }
                        else
                        {
                            g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                        }

                        g.DrawString(drawMessage, width2 - width - 8, VIEW_Y + VIEW_H - 17 + 1, 4);
                    }
                }
            }

            //替え地の選択状態の下メニュー
            if (state_ == 4)
            {
                int price = -1;
                int price2 = 20000;

                //選択肢背景
                apdat_.DrawSebScale(g, width, VIEW_Y + VIEW_H - BOTTOM_INFO_BAR, apdat_.resCom_.seb[39], 0, width2 - width * 2, -1);

                MapChip mapChip = GetCursorChip();

                if (replaceFromDeck_ == -1)
                {
                    string itemName = null;

                    // Unlike the build and road checks, this one tests only buildPermissions_, not
                    // the deck in buildPerDeck_.
                    if (mapChip != null && mapChip.GetModel() != null && buildPermissions_[mapChip.yi_][mapChip.xi_])
                    {
                        ChipModel chipModel = mapChip.GetModel();
                        itemName = chipModel.name_;
                    }

                    if (itemName != null)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                        g.DrawString(LT("", itemName), width + 8, VIEW_Y + VIEW_H - 17 + 1);
                        price = price2;
                    }
                    else if (mapChip != null && mapChip.GetModelType() == 16)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                        g.DrawString("階段は配置替え出来ません", width + 8, VIEW_Y + VIEW_H - 17 + 1);
                    }
                }
                else
                {
                    g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                    g.DrawString("どこに配置しますか？", width + 8, VIEW_Y + VIEW_H - 17 + 1);

                    price = 20000;
                }

                if (price > 0)
                {
                    string drawMessage = YEN(price);

                    if (price > apdat_.save_.lngs[0])
                    {
                        g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                    }
                    else
                    {
                        g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                    }

                    g.DrawString(drawMessage, width2 - width - 8, VIEW_Y + VIEW_H - 17 + 1, 4);
                }
            }
            // Composes the bottom-bar layer back onto the screen graphics.
            g = apdat_.EndTempRender(g, 40);

            errLine_ = 34;

            errLine_ = 35;

            //popup
            if (apdat_.IsTopForm(this) && showInterruptButton)
            {
                // The popup area ends at the bottom of the view, raised by BOTTOM_INFO_BAR in
                // every state that draws a bottom bar, so popups never cover it.
                int i2 = VIEW_Y + VIEW_H;
                g = apdat_.BeginTempRender(g);

                if (
                    state_ == 1 ||
                    state_ == 2 ||
                    state_ == 3 ||
                    state_ == 6 ||
                    state_ == 8 ||
                    state_ == 4
                )
                {
                    i2 -= BOTTOM_INFO_BAR;
                }
                else if (state_ == 0)
                {
                    i2 -= BOTTOM_INFO_BAR;
                }

                g.SetClip(
                    0,
                    VIEW_Y,
                    VIEW_W,
                    (i2) - VIEW_Y
                );

                // Called twice over the same area, the second time with the extra flag set to
                // true.
                apdat_.DrawPopupMessage(g, i2);
                apdat_.DrawPopupMessage(g, i2, true);

                g.ClearClip();

                apdat_.EndTempRender(g, 0);
            }

            if (showInterruptButton)
            {
                apdat_.DrawEffect2(g);
            }

            // State 6 also shows a vertical floor list centred in the view and lifted by the bar
            // height. Example: 3 decks give 75 px of rows, drawn from the top floor down.
            if (state_ == 6)
            {
                int deckNum = apdat_.maps_[0].deck_.Length - apdat_.maps_[0].GetDummyDeckNum();
               
                int itemHeight = 25;
                
                int height = itemHeight * deckNum;
                int width4 = 60;
                int x = 0 + VIEW_W / 2 - width4 / 2;
                int y = VIEW_Y + VIEW_H / 2 - height / 2 - BOTTOM_INFO_BAR;
                int openDeck = apdat_.maps_[0].GetOpenDeck();
                
                for (int i = 0; i < deckNum; ++i)
                {
                    // Rows run from the highest deck at the top to openDeck at the bottom; the
                    // current floor in save_.ints[37] gets the selection colour.
                    int model = openDeck + deckNum - i - 1;
                    g.SetRenderMode(1, 128, 128);
                    g.SetColor(0, 0, 0);
                    g.DrawRect2(x - 1, y - 1, width4 + 2, itemHeight + 2);
                    
                    if (model == apdat_.save_.ints[37])
                    {
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        g.FillRect(x, y, width4, itemHeight);
                    }
                    else
                    {
                        g.SetColor(255, 255, 255);
                        g.FillRect(x, y, width4, itemHeight);
                    }
                    
                    // The touch id packs 26 into the bits from 15 up and the deck number into the
                    // low bits, so deck numbers must stay under 32768.
                    GameView.AddTouch(g, 3, x, y, width4, itemHeight, (26 << 15) | model);
                    apdat_.DrawNumImage(g, 90, string.Empty, (model - openDeck + 1), ":", x + width4 / 2 - 10, y + itemHeight / 2 - 6);
                    g.SetRenderMode();
                    // Rows are spaced one pixel more than their height so the outlines of adjacent
                    // rows don't overlap.
                    y += itemHeight + 1;
                }
            }

            //楼梯小贴士
            if (deckBaloonTime_ != -1)
            {
                int addx;
                int damp = 5;

                addx = Graph.Easing(40, 0, damp, deckBaloonTime_, 100);
                
                if (deckBaloonTime_ >= 40)
                {
                    addx = Graph.Easing(0, 40, damp, deckBaloonTime_ - 40, -100);
                }
                
                // Drawing is clipped to the view band for the balloon and then popped, so the clip
                // in force before it is restored.
                g.ClipRect(0, VIEW_Y, view_.GetGameWidth(), VIEW_H, true);
                apdat_.resGame_.DrawSeb(g, view_.GetGameWidth() - 39 + addx, 26, 66);
                apdat_.DrawNumImage(g, 90, string.Empty, apdat_.save_.ints[37] - apdat_.maps_[0].GetDummyDeckNum() + 1, ":", view_.GetGameWidth() - 9 + addx, 32, 2, 4);
                g.PopClip();
                deckBaloonTime_++;
                
                if (deckBaloonTime_ >= 45)
                {
                    deckBaloonTime_ = -1;
                }
            }
            
            errLine_ = 36;

            // Type 7 eases a black cover from 0 toward 255 starting 30 counts into save_.ints[57];
            // type 8 eases it from 255 toward 0 from count 0. Nothing is drawn once the value is
            // 0.
            if (apdat_.save_.ints[45] == 7)
            {
                int a = Graph.Easing(0, 255, 20, apdat_.save_.ints[57] - 30, 0);
                
                if (a > 0)
                {
                    g.SetRenderMode(1, a, 255 - a);
                    g.SetColor(0, 0, 0);
                    g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                    g.SetRenderMode(0, 255, 0);
                }
            }
            
            if (apdat_.save_.ints[45] == 8)
            {
                int a = Graph.Easing(255, 0, 20, apdat_.save_.ints[57], 0);
                
                if (a > 0)
                {
                    g.SetRenderMode(1, a, 255 - a);
                    g.SetColor(0, 0, 0);
                    g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                    g.SetRenderMode(0, 255, 0);
                }
            }
        }

        /// <summary>
        /// Always reports success after the base resume.
        /// </summary>
        public override bool Resume()
        {
            base.Resume();
            return true;
        }
        
        /// <summary>
        /// Restores the screen orientation after the base finish, then reports success.
        /// </summary>
        public override bool Finish()
        {
            base.Finish();
            app_.ResetOrientation();
            return true;
        }

        /// <summary>
        /// Order matters: the entry actions for the new state run first, then the leaving action
        /// reads the old state_, and only the final line stores the new state.
        /// </summary>
        public void ChangeState(int state)
        {
            if (state == 9)
            {
                // Entering state 9 saves the current floor and cursor, then computes a map offset
                // that centres the open deck horizontally on x 120 and places its south edge at y
                // 180.
                mapModeDeck_ = apdat_.save_.ints[37];
                mapModeCursorX_ = apdat_.save_.ints[4];
                mapModeCursorY_ = apdat_.save_.ints[5];
                Deck deck = apdat_.maps_[0].deck_[apdat_.maps_[0].GetOpenDeck()];
                int[] station1 = { 2, deck.mapchips_.Length - 2 - 1 };
                int[] station2 = { 2, 2 };
                int[] station3 = { deck.mapchips_[0].Length - 1 - 1, 2 };
                // station4 refers to the same array as station1, so the midpoint change on the
                // next line applies to both the west and the south reference points.
                int[] station4 = station1;
                station1[0] += (station3[0] - station1[0]) / 2;
                int locateWest = apdat_.GetIsometricX(station1[0], station1[1], 6);
                int locateEast = apdat_.GetIsometricX(station3[0], station3[1], 6) + MINI_SIZE_W;
                int locateNorth = apdat_.GetIsometricY(station2[0], station2[1], 3);
                int locateSouth = apdat_.GetIsometricY(station4[0], station4[1], 3) + 6;
                // West plus this offset lands at 120 minus half the span, so the middle of the
                // span is at 120; likewise south plus the Y offset comes out to exactly 180.
                mapModeOffsstX_ = 120 - (locateEast - locateWest) / 2 - locateWest;
                mapModeOffsstY_ = 180 - (locateSouth - locateNorth) - locateNorth;
            }

            if (state == 8)
            {
                // Entering state 8 clears all camera and build drag tracking, so no drag carries
                // over into the new mode.
                touchCameraPoint_.RemoveAllElements();
                touchCameraSpeed_.Set(0, 0, 0);
                touchDragCamera_ = false;
                touchBuildDrag_ = false;
                isBuildTrack_ = false;
                buildLock_ = false;
                touchBuildDragFrame_ = 0;
            }

            if (state == 6)
            {
                // Entering state 6 remembers the previous state and drops focus and any held human
                // or chip, then replaces the text in popup layer 100 with the floor-change hint.
                beforeDeckState_ = state_;
                focus_ = null;
                trackingFocus_ = false;
                catchHuman_ = null;
                catchMapChip_ = null;

                //最上部のテキストレイヤーを閉じる
                apdat_.RemovePopupMessages(100);
                apdat_.AddPopupMessage(0, "上下ｷｰで階層変更\u3000\u3000左右ｷｰで戻る", 100, 10, 1728000, 0);
            }

            // Leaving state 6 for any state removes that hint; entering it from state 6 removes
            // the hint just added.
            if (state_ == 6)
            {
                apdat_.RemovePopupMessages(100);
            }

            // Labels are set from the new state passed in, so this can run before state_ is
            // updated; frame_ restarts at 0 for every state change.
            SetStateSoftLabel(state);
            frame_ = 0;
            isBuildTrack_ = false;
            dialog_ = null;
            state_ = state;
        }

        /// <summary>
        /// Looks up the pair of soft-key label ids for the state; a null entry leaves the current
        /// labels as they are.
        /// </summary>
        public void SetStateSoftLabel(int state)
        {
            int[] softLabel = softLabels_[state];
            
            if (softLabel != null)
            {
                int soft0 = softLabel[0];
                int soft1 = softLabel[1];
                
                // State 7 replaces the second label: id 3 when inviteInvest_ is set, otherwise id
                // 21 when the best exam rank for the current section is 10 or more.
                if (state == 7)
                {
                    if (inviteInvest_ != null)
                    {
                        soft1 = 3;
                    }
                    else if (apdat_.greatestExamRank_[apdat_.examSection_] >= 10)
                    {
                        soft1 = 21;
                    }
                }

                SetSoftLabel(AppData.softLabels_[soft0], AppData.softLabels_[soft1], null, null);
            }
        }
    }
}
