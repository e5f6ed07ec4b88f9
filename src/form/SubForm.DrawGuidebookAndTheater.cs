/*
 * Draws the windows of a sub-form in four modes, chosen by type_: a save-or-photo choice, a
 * guidebook of exam results over three pages, a judge-selection screen and a theater dictionary.
 * Each mode draws one window with DrawWindow, lays out content from the box edges in the array it
 * returns, and registers touch areas with GameView.AddTouch. Drawing also changes form state:
 * frame2_, list2_ counters, textLay_ and list3_ are updated here, so input code that reads them
 * sees the effect of the last draw. Finish releases event and chart resources and then runs any
 * pending delayed script.
 */
namespace form {
    using game;
    using bririlin.unity.ui;
    using main;
    using surface;
    using System;
    using data;
    using bririlin.unity.graph;
    using bririlin.unity.surface;
    using bririlin.unity.util;

    public partial class SubForm : MyFormBase {
 
        /// <summary>
        /// Picks one branch from type_ and, for the guidebook, from page_. Positions come from the
        /// window array indexed by the WNDRET_* constants. Shared fields carry the per-mode data:
        /// list1_ holds scores, candidate indexes or item indexes depending on the mode, and
        /// select_ is the cursor.
        /// </summary>
        private void _draw3_2(Graphics g) {
            if (this.type_ == TYPE_SAVE_OR_PHOTO) {
                string str = "決定ｷｰでｹﾞｰﾑを保存します";
                // Only a select_ of 1 switches the hint to the photo text; any other value keeps
                // the save text.
                if (this.select_ == 1) {
                    str = "決定ｷｰで画面を撮影します";
                }
                int[] window = DrawWindow(g, 0xda, TYPE_CRUISE_PLAN_CHANGE, str, 8, 0x18, 0x15, 80, 0);
                // Both commands sit 0x11 (17) pixels above the window's bottom edge, side by side
                // at x 70 and 170.
                int commandY = window[MyFormBase.WNDRET_BOTTOM] - 0x11;
                g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                int[] command = DrawCommand(g, "ゲームセーブ", 70, commandY, 2, this.select_ == 0, 6, this.select_ == 0);
                // Touch codes are 0x20000 plus the command index: 0x20000 for save and 0x20001 for
                // photo. The judge selection below uses the same 0x20000 | i pattern.
                GameView.AddTouch(g, 2, command[0], command[1], command[2], command[3], 0x20000);
                command = DrawCommand(g, "画面を撮影", 170, commandY, 2, this.select_ == 1, 12, this.select_ == 1);
                GameView.AddTouch(g, 2, command[0], command[1], command[2], command[3], 0x20001);
            } else {
                if (this.type_ == TYPE_GUIDEBOOK) {
                    // The stored month in save_.ints[1] is zero-based, so a stored 0 shows as 1.
                    string title = MyFormBase.LT("ｸﾙｰｽﾞﾗﾝｷﾝｸﾞ <0>月号", (long) (this.apdat_.save_.ints[1] + 1));
                    // Page 0 draws its own box for each score row further down, so only pages 1
                    // and 2 ask DrawWindow for the box.
                    int flags = MyFormBase.WNDFLAG_BOX;
                    if (this.page_ == 0) {
                        flags = 0;
                    }
                    // list3_ is built later in this same call when page 2 first draws, so it is
                    // null on that first frame and no arrows or page count show yet. With list3_ =
                    // {0, 3} the title gets " 1/3" and both arrows.
                    if ((this.page_ == 2) && ((this.list3_ != null) && (this.list3_[1] > 1))) {
                        flags |= MyFormBase.WNDFLAG_LEFT_ARW | MyFormBase.WNDFLAG_RIGHT_ARW;
                        title = title + " " + (this.list3_[0] + 1) + "/" + this.list3_[1];
                    }
                    int[] window = DrawWindow(g, 0xcd, 0xae, title, 8, 0x18, 8, 80, flags);
                    int x = window[MyFormBase.WNDRET_BOX_LEFT] + 10;
                    int y = GetBoxHeaderY(window[MyFormBase.WNDRET_BOX_TOP]);
                    y += 2;
                    this.apdat_.DrawHuman(g, x + 10, y + 13, 0, 0, 1, this.apdat_.characters_[this.apdat_.examChara_]);
                    this.apdat_.resCom_.DrawSeb(g, (float) (x + 20), (float) (y - 4), 0x75);
                    g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                    if (this.page_ == 0) {
                        g.DrawString("私が採点しました。", (float) (x + 0x28), (float) y);
                    } else if (this.page_ == 1) {
                        g.DrawString("今回の総合結果です。", (float) (x + 0x28), (float) y);
                    } else {
                        g.DrawString("個人的な感想です。", (float) (x + 0x28), (float) y);
                    }
                    // Content on all pages starts 11 pixels below the box top; page 2 uses this y
                    // as the top of its text.
                    y = window[MyFormBase.WNDRET_BOX_TOP] + 11;
                    if (this.page_ == 0) {
                        // Four score rows, each 30 pixels apart but 0x20 (32) pixels tall, so
                        // neighbouring boxes overlap by 2 pixels.
                        for (int row = 0; row < 4; row++) {
                            int rowY = window[MyFormBase.WNDRET_BOX_TOP] + (30 * row);
                            this.apdat_.DrawBox(g, window[MyFormBase.WNDRET_BOX_LEFT], rowY, window[MyFormBase.WNDRET_BOX_RIGHT], rowY + 0x20);
                            this.apdat_.resCom_.DrawSeb(g, (float) (window[MyFormBase.WNDRET_BOX_LEFT] + 7), (float) (rowY + 3), 0x71, row);
                            g.SetColor(Graphics.GetColorOfRGB(0x85, 0xcf, 0xf2));
                            g.DrawLine((float) (window[MyFormBase.WNDRET_BOX_LEFT] + 0x28), (float) (rowY + 2), (float) (window[MyFormBase.WNDRET_BOX_LEFT] + 0x28), (float) (rowY + 29), 1f);
                            // A row whose max score is 0 skips the bar and cursor and shows the
                            // not-judged text instead.
                            if (this.apdat_.examMaxScore_[row] > 0) {
                                int barX = window[MyFormBase.WNDRET_BOX_LEFT] + 0x2d;
                                int barY = rowY + 4;
                                // The max score is scaled into a bar of up to 0x81 (129) pixels
                                // against 0x5dc (1500), with integer truncation: a max of 500
                                // gives 64500 / 1500 = 43 pixels.
                                int barWidth = (this.apdat_.examMaxScore_[row] * 0x81) / 0x5dc;
                                // The empty bar is built from three frames of seb 0x77: frame 0 at
                                // barX, frame 1 stretched to barWidth starting 2 pixels in, and
                                // frame 2 placed right after it.
                                this.apdat_.resCom_.DrawSeb(g, (float) barX, (float) barY, 0x77, 0);
                                int[] sprite = this.apdat_.resCom_.seb[0x77].GetSprite(1, 0);
                                g.DrawImage(this.apdat_.resCom_.img[sprite[1]], (float) ((barX + sprite[6]) + 2), (float) (barY + sprite[7]), sprite[2], sprite[3], barWidth, sprite[5]);
                                this.apdat_.resCom_.DrawSeb(g, (float) (barX + 2 + barWidth), (float) barY, 0x77, 2);
                                // A score of -1 means the score is not known yet: the fill is
                                // skipped here and the score text below is left empty.
                                if (this.list1_[row] != -1) {
                                    // The fill is score / max of the bar just drawn, multiplied
                                    // first to keep precision: a score of 250 out of 500 on a
                                    // 43-pixel bar gives 10750 / 500 = 21 pixels. The divisor is
                                    // never zero because of the check above.
                                    barWidth = (this.list1_[row] * barWidth) / this.apdat_.examMaxScore_[row];
                                    if (barWidth > 0) {
                                        sprite = this.apdat_.resCom_.seb[0x76].GetSprite(row, 0);
                                        g.DrawImage(this.apdat_.resCom_.img[sprite[1]], (float) (barX + sprite[6]), (float) (barY + sprite[7]), sprite[2], sprite[3], barWidth, sprite[5]);
                                    }
                                }
                                // The cursor appears only on the row equal to select_. A select_
                                // of 4 or more puts it past every row, which the prompt check
                                // further down treats as the end of page 0.
                                if (row == this.select_) {
                                    int step = this.list2_[row] + 1;
                                    this.apdat_.resCom_.DrawSeb(g, (float) ((barX - 5) + bririlin.unity.graph.Graph.Easing(-2, 0, 1, step, 0)), (float) (barY + 3), 0x16, 1);
                                }
                            }
                            int textY = rowY + 0x11;
                            if (this.apdat_.examMaxScore_[row] == 0) {
                                g.SetColor(Graphics.GetColorOfRGB(0x80, 0x80, 0x80));
                                g.DrawString(LF("10,,+1"), "審査の対象外でした", (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float) textY, 4);
                            } else {
                                int scoreX = window[MyFormBase.WNDRET_BOX_LEFT] + 0x2d;
                                // A rise or fall arrow needs an earlier exam in this section
                                // (sectionCount_ above 0) and a nonzero list2_ counter for the
                                // row. The arrow's vertical offset eases on list2_[row] - 1.
                                if ((this.apdat_.sectionCount_[this.apdat_.examSection_] > 0) && (this.list2_[row] > 0)) {
                                    if (this.list1_[row] > this.apdat_.sectionLatestExam_[this.apdat_.examSection_][row]) {
                                        // Frame 0 marks a score above the latest exam and frame 1
                                        // a score below it; an equal score draws no arrow.
                                        this.apdat_.resCom_.DrawSeb(g, (float) ((scoreX + 2) + 10), (float) ((textY + 7) + bririlin.unity.graph.Graph.Easing(3, 0, 5, this.list2_[row] - 1, 50)), 0x7c, 0);
                                    } else if (this.list1_[row] < this.apdat_.sectionLatestExam_[this.apdat_.examSection_][row]) {
                                        this.apdat_.resCom_.DrawSeb(g, (float) ((scoreX + 2) + 10), (float) ((textY + 7) + bririlin.unity.graph.Graph.Easing(-3, 0, 5, this.list2_[row] - 1, 50)), 0x7c, 1);
                                    }
                                }
                                g.SetColor(Graphics.GetColorOfRGB(0x1e, 0x1e, 30));
                                g.DrawString(LF("10,+6,+1"), (this.list1_[row] == -1) ? string.Empty : MyFormBase.LT("<0>点", (long) this.list1_[row]), (float) (scoreX + 60), (float) textY, 4);
                                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                                g.DrawString(LF("10,,+1"), "前回", (float) ((window[MyFormBase.WNDRET_BOX_RIGHT] - 10) - 0x2a), (float) textY, 4);
                                g.SetColor(Graphics.GetColorOfRGB(60, 60, 60));
                                // The previous score reads from sectionLatestExam_ only when the
                                // section has an earlier exam; otherwise a dash placeholder is
                                // shown.
                                g.DrawString(LF("10,,+1"), (this.apdat_.sectionCount_[this.apdat_.examSection_] > 0) ? MyFormBase.LT("<0>点", (long) this.apdat_.sectionLatestExam_[this.apdat_.examSection_][row]) : MyFormBase.LT(" - 点"), (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float) textY, 4);
                            }
                        }
                    } else if (this.page_ == 1) {
                        // The last entries of list1_ and list2_ hold the total score and its
                        // reveal state. A list2_ value of 1 or more shows the stars, and 2 also
                        // shows the continue prompt.
                        int last = this.list1_.Length - 1;
                        y -= 2;
                        this.apdat_.resCom_.DrawSeb(g, 120f, (float) (y + 0x10), 0x73);
                        g.SetColor(Graphics.GetColorOfRGB(0xff, 0xff, 0xff));
                        g.DrawStringBold(this.apdat_.save_.strs[0], 120f, (float) y, Graphics.GetColorOfRGB(60, 200, 100), 2);
                        // (frame2_ / 10) % 2 flips every 10 draws, alternating frames 0 and 1 on
                        // the left and 2 and 3 on the right. frame2_ only advances while this page
                        // is drawn.
                        this.apdat_.resCom_.DrawSeb(g, (float) (window[MyFormBase.WNDRET_BOX_LEFT] + 20), (float) (y + 4), 0x7b, 0 + ((this.frame2_ / 10) % 2));
                        this.apdat_.resCom_.DrawSeb(g, (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 20), (float) (y + 4), 0x7b, 2 + ((this.frame2_ / 10) % 2));
                        y += 20;
                        this.apdat_.resCom_.DrawSeb(g, 80f, (float) y, 0x70, this.apdat_.examSection_);
                        y += 0x16;
                        this.apdat_.resCom_.DrawSeb(g, 120f, (float) (y - 6), 0x72);
                        g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                        g.DrawString("合計", 95f, (float) y, 4);
                        // A negative total leaves the number out while still drawing the label and
                        // unit.
                        if (this.list1_[last] >= 0) {
                            this.apdat_.DrawNumImage(g, 0x52, (long) this.list1_[last], 140, y - 2, 0, 4);
                        }
                        g.SetColor(Graphics.GetColorOfRGB(0x1e, 0x1e, 30));
                        g.DrawString("点", 146f, (float) y);
                        // The seb 0x3e effect plays once during reveal state 1, stopping when
                        // frame_ + 1 reaches its last frame.
                        if ((this.list2_[last] == 1) && ((this.frame_ + 1) < this.apdat_.resCom_.seb[0x3e].GetMaxFrame())) {
                            this.apdat_.resCom_.DrawSeb(g, 124f, (float) (y + 3), 0x3e, this.frame_ + 1);
                        }
                        y += 20;
                        // Five empty star outlines are drawn first at 20-pixel spacing from x 72,
                        // and the earned stars are drawn over them.
                        for (int i = 0; i < 5; i++) {
                            int starX = 70 + ((i * 20) + 2);
                            this.apdat_.resCom_.DrawSeb(g, (float) starX, (float) y, 0x74, 0);
                        }
                        if (this.list2_[last] >= 1) {
                            // EXAM_RANK_PARAM entries give the full-star count in [0] and a
                            // half-star flag in [1]. rank is this exam's result (value3_) and best
                            // is the section's best rank before this exam.
                            int[] rank = AppData.EXAM_RANK_PARAM[this.value3_];
                            int[] best = AppData.EXAM_RANK_PARAM[this.apdat_.greatestExamRank_[this.apdat_.examSection_]];
                            for (int star = 0; star < 6; star++) {
                                // Star s appears once frame_ reaches s, so stars come in one per
                                // frame. age counts frames since a star appeared: it is drawn 2
                                // pixels up at age 0 and 1 pixel down at age 2. For example, at
                                // frame_ 3 star 1 has age 2 and sits at y + 1.
                                if (star <= this.frame_) {
                                    int starX = 70 + ((star * 20) + 2);
                                    int starY = y;
                                    int age = this.frame_ - star;
                                    if (age == 0) {
                                        starY -= 2;
                                    } else if (age == 2) {
                                        starY++;
                                    }
                                    if (star < rank[0]) {
                                        this.apdat_.resCom_.DrawSeb(g, (float) starX, (float) starY, 0x74, 1);
                                        if (age >= 3) {
                                            int[] sprite = this.apdat_.resCom_.seb[0x74].GetSprite(1, 0);
                                            // The shine is a 2-pixel strip that sweeps across the
                                            // star as frame_ % 40 runs. Its start goes from -15 up
                                            // to 63 and its end is clamped into the sprite's width
                                            // value [4]. At frame_ 10 the start is 5 and the end
                                            // 7, a 2-pixel strip. At frame_ 5 the start is -5 and
                                            // the end -3, clamped to 0, so the width is 0 and
                                            // nothing is drawn.
                                            int shineStart = -15 + ((this.frame_ % 40) * 2);
                                            int shineEnd = AppData.Clamp(shineStart + 2, 0, sprite[4] - 1);
                                            if (shineStart < 0) {
                                                shineStart = 0;
                                            }
                                            int shineWidth = shineEnd - shineStart;
                                            if (shineWidth > 0) {
                                                // The strip uses render mode 1, and mode 0 is set
                                                // back right after so later draws are unaffected.
                                                g.SetRenderMode(1, 0xff, 0xff);
                                                g.DrawImage(this.apdat_.resCom_.img[sprite[1]], (float) ((starX + sprite[6]) + shineStart), (float) (y + sprite[7]), sprite[2] + shineStart, sprite[3], shineWidth, sprite[5]);
                                                g.SetRenderMode(0, 0xff, 0);
                                            }
                                            // The blinking mark goes on full stars whose index is
                                            // at or beyond the previous best count, so only newly
                                            // gained stars blink. It shows in every other 10-frame
                                            // span and only when the section has an earlier exam.
                                            if ((best[0] <= star) && (((this.frame_ / 10) % 2) == 0) && (this.apdat_.sectionCount_[this.apdat_.examSection_] > 0)) {
                                                this.apdat_.resCom_.DrawSeb(g, (float) (starX - 1), (float) (y - 8), 0x2d);
                                            }
                                        }
                                    }
                                    // The half star takes the slot right after the full stars; the
                                    // loop runs to 6 so a fifth full star can still be followed by
                                    // a half star.
                                    if ((star == rank[0]) && (rank[1] == 1)) {
                                        this.apdat_.resCom_.DrawSeb(g, (float) starX, (float) starY, 110, 0);
                                        if (age >= 3) {
                                            int[] sprite = this.apdat_.resCom_.seb[110].GetSprite(0, 0);
                                            int shineStart = -15 + ((this.frame_ % 40) * 2);
                                            int shineEnd = AppData.Clamp(shineStart + 2, 0, sprite[4] - 1);
                                            if (shineStart < 0) {
                                                shineStart = 0;
                                            }
                                            int shineWidth = shineEnd - shineStart;
                                            if (shineWidth > 0) {
                                                g.SetRenderMode(1, 0xff, 0xff);
                                                g.DrawImage(this.apdat_.resCom_.img[sprite[1]], (float) ((starX + sprite[6]) + shineStart), (float) (y + sprite[7]), sprite[2] + shineStart, sprite[3], shineWidth, sprite[5]);
                                                g.SetRenderMode(0, 0xff, 0);
                                            }
                                            // The half star blinks when this rank beats the best:
                                            // fewer best full stars, or the same count with no
                                            // best half star.
                                            if ((best[0] < rank[0]) || ((best[0] == rank[0]) && (best[1] == 0))) {
                                                if ((((this.frame_ / 10) % 2) == 0) && (this.apdat_.sectionCount_[this.apdat_.examSection_] > 0)) {
                                                    this.apdat_.resCom_.DrawSeb(g, (float) (starX - 1), (float) (y - 8), 0x2d);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            y += 20;
                            g.SetColor(Graphics.GetColorOfRGB(0x1e, 0x1e, 30));
                            g.DrawString(LF("10,,+1"), AppData.EXAM_RANK_TEXT[this.value3_], 120f, (float) y, 2);
                        }
                        // The badge stays on frame 0 until the stars are revealed, then cycles
                        // through seb 0x7a starting 15 frames ahead. The figure at the lower left
                        // uses the same frame.
                        int badgeFrame = 0;
                        if (this.list2_[last] >= 1) {
                            badgeFrame = (15 + this.frame_) % this.apdat_.resCom_.seb[0x7a].GetMaxFrame();
                        }
                        this.apdat_.resCom_.DrawSeb(g, (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 0x10), (float) (window[MyFormBase.WNDRET_BOX_BOTTOM] - 10), 0x7a, badgeFrame);
                        this.apdat_.resCom_.DrawSeb(g, (float) (window[MyFormBase.WNDRET_BOX_LEFT] + 2), (float) (window[MyFormBase.WNDRET_BOX_BOTTOM] - 2), 0x6f);
                        this.apdat_.resCom_.DrawSeb(g, (float) (window[MyFormBase.WNDRET_BOX_LEFT] + 20), (float) (window[MyFormBase.WNDRET_BOX_BOTTOM] - 10), 120, badgeFrame);
                        this.frame2_++;
                    }
                    if (this.page_ == 2) {
                        // The text layout is built once, and list3_ is created with it; both stay
                        // until cleared elsewhere, so later draws only scroll.
                        if (this.textLay_ == null) {
                            this.textLay_ = new TextLayout(false, true);
                            // The height is rounded down to whole 0x12 (18) pixel lines. A gap of
                            // 100 pixels gives (106 / 18) * 18 - 2 = 88.
                            int height = ((((window[MyFormBase.WNDRET_BOX_BOTTOM] - y) + 6) / 0x12) * 0x12) - 2;
                            this.textLay_.SetSize((window[MyFormBase.WNDRET_BOX_RIGHT] - window[MyFormBase.WNDRET_BOX_LEFT]) - 20, height);
                            this.textLay_.SetColor(Graphics.GetColorOfRGB(7, 7, 7));
                            this.textLay_.SetLineSpace(6);
                            string strText = string.Empty;
                            // If CreateJudgeReport throws, a debug build shows a short error text.
                            // Otherwise a fixed comment is shown, followed by the examiner's name
                            // in colour 3c64c8, passed through FormatString with 0x1c.
                            try {
                                strText = this.apdat_.CreateJudgeReport();
                            } catch (Exception) {
                                if (bririlin.common.cfg.Config.DEBUG) {
                                    strText = "\x3000エラー";
                                } else {
                                    strText = MyFormBase.LT("\x3000実に興味深い経験が出来ました。\n\x3000また次回来れたら良いなと思います。") + "\n<co=3c64c8>" + StringUtil.FormatString(this.apdat_.characters_[this.apdat_.examChara_].name_, 0x1c) + "</co>";
                                }
                            }
                            this.textLay_.SetText(strText);
                            this.textLay_.Flush();
                            this.list3_ = new int[2];
                            this.list3_[0] = 0;
                            // The page count is lines = (height + 6) / 18, rounded up to groups of
                            // 6. A height of 100 gives 5 lines and (5 + 5) / 6 = 1 page; a height
                            // of 214 gives 12 lines and 17 / 6 = 2 pages.
                            this.list3_[1] = (((this.textLay_.GetHeight() + 6) / 0x12) + 5) / 6;
                        }
                        // Each page scrolls by 0x6c (108) pixels, which is exactly 6 lines of 18,
                        // matching the page count above.
                        this.textLay_.Draw(g, (float) (window[MyFormBase.WNDRET_BOX_LEFT] + 10), (float) y, 0x6c * this.list3_[0]);
                    }
                    // The continue prompt shows when page 0's cursor is past the four rows, when
                    // page 1's total has reached state 2, or always on page 2. Frame() advances
                    // its animation once per draw.
                    if (((this.page_ == 0) && (4 <= this.select_)) || (((this.page_ == 1) && (this.list2_[this.list2_.Length - 1] == 2)) || (this.page_ == 2))) {
                        this.apdat_.resCom_.seb[8].Frame();
                        this.apdat_.resCom_.seb[8].Draw(g, (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float) (window[MyFormBase.WNDRET_BOX_BOTTOM] + 2), this.apdat_.resCom_.img, -1);
                    }
                    // One touch area with code 0 covers everything from the box top to the game's
                    // full width and height, so a tap anywhere there counts.
                    GameView.AddTouch(g, 3, 0, window[MyFormBase.WNDRET_BOX_TOP], this.view_.GetGameWidth(), this.view_.GetGameHeight(), 0, TouchOption.Create(2));
                } else if (this.type_ == TYPE_DISPATCH_SELECT) {
                    int flags = MyFormBase.WNDFLAG_BOX;
                    int[] window = DrawWindow(g, 0xda, 0xba, "審査員の選択", 8, 0x18, 0x15, 80, flags);
                    int textX = window[MyFormBase.WNDRET_BOX_LEFT] + 10;
                    int y = GetBoxHeaderY(window[MyFormBase.WNDRET_BOX_TOP]);
                    this.apdat_.DrawHuman(g, 40, y + 14, 0, 0, 1, this.apdat_.characters_[0x10]);
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString("誰を派遣しますか？", 120f, (float) y, 2);
                    y = window[MyFormBase.WNDRET_BOX_TOP] + 7;
                    // The clip hides the part of the event graphic, drawn 20 pixels above the box
                    // top, that would show above the divider line at box top + 8.
                    g.SetClip(0f, (float) (window[MyFormBase.WNDRET_BOX_TOP] + 8), 240f, 240f);
                    this.resEvents_[0].DrawSeb(g, (float) (window[MyFormBase.WNDRET_BOX_LEFT] + 12), (float) (window[MyFormBase.WNDRET_BOX_TOP] - 20), 0, 0);
                    g.ClearClip();
                    g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                    g.DrawLine((float) (window[MyFormBase.WNDRET_BOX_LEFT] + 12), (float) (window[MyFormBase.WNDRET_BOX_TOP] + 8), (float) ((window[MyFormBase.WNDRET_BOX_LEFT] + 12) + 0xb1), (float) (window[MyFormBase.WNDRET_BOX_TOP] + 8), 1f);
                    y += 20;
                    for (int i = 0; i < this.list1_.Length; i++) {
                        // Candidates get equal slices of the box width, inset 20 pixels on each
                        // side, and each one is centred in its slice.
                        int[] area = this.apdat_.GetEvenlyDivisionArea(window[MyFormBase.WNDRET_BOX_LEFT] + 20, window[MyFormBase.WNDRET_BOX_RIGHT] - 20, 0, i, this.list1_.Length);
                        Character candidate = this.apdat_.characters_[this.list1_[i]];
                        int motion = 3;
                        int motionFrame = 0;
                        // Only the selected candidate plays motion 0x17. Its frame advances once
                        // every BODY_PARAMS[motion][1] loop ticks and wraps at the motion's frame
                        // count.
                        if (this.select_ == i) {
                            motion = 0x17;
                            motionFrame = (this.loopCounter_ / AppData.BODY_PARAMS[motion][1]) % this.apdat_.resBody_.seb[motion].GetMaxFrame();
                        }
                        int centerX = area[0] + ((area[1] - area[0]) / 2);
                        int footY = y + 30;
                        this.apdat_.DrawHuman(g, centerX, footY, motion, motionFrame, 1, candidate);
                        // The touch box is 60 by 110 pixels around the figure's feet, with code
                        // 0x20000 | i giving the candidate index.
                        GameView.AddTouch(g, 0x16, centerX - 30, footY - 80, 60, 110, 0x20000 | i);
                        if (this.select_ == i) {
                            // The selection marker bobs between 0 and 3 pixels, changing every 5
                            // ticks of a 20-tick cycle.
                            this.apdat_.resCom_.DrawSeb(g, (float) centerX, (float) ((footY - 40) + ((this.loopCounter_ % 20) / 5)), 0x53, 3);
                        }
                    }
                    // select_ must be a valid index into list1_, because the details below read
                    // that candidate's data.
                    Character selected = this.apdat_.characters_[this.list1_[this.select_]];
                    // judge is the candidate's offset from CHARA_JUDGEMENTS. It indexes the best
                    // rank, exam count and best score arrays, and picks seb 0x70 frame 4 + judge.
                    int judge = selected.id_ - AppData.CHARA_JUDGEMENTS;
                    y += 0x26;
                    g.SetColor(Graphics.GetColorOfRGB(0x85, 0xcf, 0xf2));
                    g.DrawLine((float) (window[MyFormBase.WNDRET_BOX_LEFT] + 2), (float) y, (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 3), (float) y, 1f);
                    y += 6;
                    // The section image shifts 5 pixels left when the language is not Japanese.
                    this.apdat_.resCom_.DrawSeb(g, (float) (textX + 0x56 + (MyFormBase.Jp() ? 0 : -5)), (float) y, 0x70, 4 + judge);
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString(LF("10,-15,+1"), "出身", 135f, (float) y);
                    g.SetColor(Graphics.GetColorOfRGB(0x1e, 0x1e, 30));
                    g.DrawString(LF("10,,+1"), this.apdat_.countryData_[selected.hometown_].name_, (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float) y, 4);
                    y += 20;
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString(LF("10,+5,+2"), "最高評価", (float) textX, (float) y);
                    int starLeft = textX + 0x55;
                    int starY = y - 4;
                    for (int i = 0; i < 5; i++) {
                        int starX = starLeft + ((i * 0x12) + 2);
                        this.apdat_.resCom_.DrawSeb(g, (float) starX, (float) starY, 0x74, 0);
                    }
                    int[] rank = AppData.EXAM_RANK_PARAM[this.apdat_.greatestExamRank_[judge]];
                    int starCount = rank[0];
                    int halfStar = rank[1];
                    // The star logic matches the results page but without the appear animation:
                    // stars are 0x12 apart and the shine follows loopCounter_, so it repeats every
                    // 40 ticks.
                    for (int star = 0; star < 6; star++) {
                        int starX = starLeft + ((star * 0x12) + 2);
                        if (star < starCount) {
                            this.apdat_.resCom_.DrawSeb(g, (float) starX, (float) starY, 0x74, 1);
                            int[] sprite = this.apdat_.resCom_.seb[0x74].GetSprite(1, 0);
                            int shineStart = -15 + ((this.loopCounter_ % 40) * 2);
                            int shineEnd = AppData.Clamp(shineStart + 2, 0, sprite[4] - 1);
                            if (shineStart < 0) {
                                shineStart = 0;
                            }
                            int shineWidth = shineEnd - shineStart;
                            if (shineWidth > 0) {
                                g.SetRenderMode(1, 0xff, 0xff);
                                g.DrawImage(this.apdat_.resCom_.img[sprite[1]], (float) ((starX + sprite[6]) + shineStart), (float) (starY + sprite[7]), sprite[2] + shineStart, sprite[3], shineWidth, sprite[5]);
                                g.SetRenderMode(0, 0xff, 0);
                            }
                        }
                        if ((star == starCount) && (halfStar == 1)) {
                            // With five full stars the half star takes a sixth slot, nudged 2
                            // pixels left and 1 pixel down.
                            if (starCount == 5) {
                                starX -= 2;
                                starY++;
                            }
                            this.apdat_.resCom_.DrawSeb(g, (float) starX, (float) starY, 110, 0);
                            int[] sprite = this.apdat_.resCom_.seb[110].GetSprite(0, 0);
                            int shineStart = -15 + ((this.loopCounter_ % 40) * 2);
                            int shineEnd = AppData.Clamp(shineStart + 2, 0, sprite[4] - 1);
                            if (shineStart < 0) {
                                shineStart = 0;
                            }
                            int shineWidth = shineEnd - shineStart;
                            if (shineWidth > 0) {
                                g.SetRenderMode(1, 0xff, 0xff);
                                g.DrawImage(this.apdat_.resCom_.img[sprite[1]], (float) ((starX + sprite[6]) + shineStart), (float) (starY + sprite[7]), sprite[2] + shineStart, sprite[3], shineWidth, sprite[5]);
                                g.SetRenderMode(0, 0xff, 0);
                            }
                        }
                    }
                    y += 0x10;
                    g.SetColor(Graphics.GetColorOfRGB(0x1e, 0x1e, 30));
                    // A judge with no exams shows the not-judged text; otherwise the best score is
                    // shown against the figure from LT.
                    if (this.apdat_.sectionCount_[judge] == 0) {
                        g.DrawString("未審査", (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float) y, 4);
                    } else {
                        g.DrawString(string.Concat(new object[] { this.apdat_.greatestExamScore_[judge], " / ", MyFormBase.LT("", 2000L) }), (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float) y, 4);
                    }
                    y = GetBoxFooterY(window[MyFormBase.WNDRET_BOX_BOTTOM]);
                    g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                    int[] command = DrawCommand(g, "審査を始める", 120, y, 2, true, 10, true);
                    GameView.AddTouch(g, 2, command[0], command[1], command[2], command[3]);
                } else if (this.type_ == TYPE_THEATER_DICTIONARY) {
                    int flags = MyFormBase.WNDFLAG_BOX;
                    // Each dictionary entry is one page: page_ indexes list1_, which holds item
                    // indexes, and arrows appear only when there is more than one entry.
                    if (this.list1_.Length > 1) {
                        flags |= MyFormBase.WNDFLAG_LEFT_ARW | MyFormBase.WNDFLAG_RIGHT_ARW;
                    }
                    int[] window = DrawWindow(g, 0xda, 0x9e, "シアター辞典", 8, 0x18, 0x15, 80, flags, this.page_, this.list1_.Length);
                    int y = GetBoxHeaderY(window[MyFormBase.WNDRET_BOX_TOP]);
                    ItemData data = this.apdat_.itemData_[this.list1_[this.page_]];
                    // An entry counts as found when its save flag in sysSave_.bins[7] is nonzero.
                    // A value of exactly 1 also draws the mark at the box's top left.
                    bool found = this.apdat_.sysSave_.bins[7][data.id_] != 0;
                    BonusData bonusData = null;
                    // When no theater bonus matches the entry's first dancer, bonusData stays null
                    // and the entry is described as set from the start.
                    int index = this.apdat_.GetTheaterBonusFromDancerId(data.data_[0][0]);
                    if (index != -1) {
                        bonusData = this.apdat_.bonusData_[index];
                    }
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString(MyFormBase.LT("演目") + (this.page_ + 1), (float) (window[MyFormBase.WNDRET_BOX_LEFT] + 5), (float) y);
                    string str = data.name_;
                    if (!found) {
                        str = "--------";
                    }
                    g.SetColor(Graphics.GetColorOfRGB(0x1e, 0x1e, 30));
                    g.DrawString(str, 130f, (float) y, 2);
                    if (this.apdat_.sysSave_.bins[7][data.id_] == 1) {
                        this.apdat_.resCom_.DrawSeb(g, (float) (window[MyFormBase.WNDRET_BOX_LEFT] + 10), (float) (window[MyFormBase.WNDRET_BOX_TOP] + 5), 0x2d);
                    }
                    y = window[MyFormBase.WNDRET_BOX_TOP] + 7;
                    g.SetClip((float) (window[MyFormBase.WNDRET_BOX_LEFT] + 10), 0f, 87f, 240f);
                    if (!found) {
                        // An unfound entry draws the theater with -1 as the id instead of the
                        // entry's id; it is clipped to an 87-pixel column on the left.
                        this.apdat_.DrawTheater(g, 0x38, y + 58, true, 0, true, -1, this.loopCounter_);
                    } else {
                        this.apdat_.DrawTheater(g, 0x38, y + 58, true, 0, true, data.id_, this.loopCounter_);
                    }
                    g.ClearClip();
                    y += 2;
                    if (!found) {
                        y += 24;
                        g.SetColor(Graphics.GetColorOfRGB(0x1e, 0x1e, 30));
                        g.DrawString("この演目は", (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 0x37), (float) y, 2);
                        y += 0x10;
                        g.DrawString("未発見です", (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 0x37), (float) y, 2);
                    } else if (bonusData == null) {
                        y += 24;
                        g.SetColor(Graphics.GetColorOfRGB(0x1e, 0x1e, 30));
                        g.DrawString("最初から設定", (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 0x37), (float) y, 2);
                        y += 0x10;
                        g.DrawString("されています", (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 0x37), (float) y, 2);
                    } else {
                        g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                        g.DrawString("シアターの周囲に", (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float) y, 4);
                        y += 0x12;
                        g.SetColor(Graphics.GetColorOfRGB(0x1e, 0x1e, 30));
                        for (int i = 0; i < bonusData.aroundFacility_.Length; i++) {
                            // Counts above 1 are written beside the facility name; a count of 1
                            // shows the name only. Each facility takes a 0x10 (16) pixel line.
                            if (bonusData.aroundFacility_[i][1] > 1) {
                                g.DrawString(MyFormBase.LT("<0>個", (long) bonusData.aroundFacility_[i][1]), (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float) (y + (i * 0x10)), 4);
                            }
                            g.DrawString(this.apdat_.chipModels_[bonusData.aroundFacility_[i][0]].name_, (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 0x41), (float) (y + (i * 0x10)), 2);
                        }
                        y += 50;
                        g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                        g.DrawString("があると発見", (float) (window[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float) y, 4);
                    }
                    y = GetBoxFooterY(window[MyFormBase.WNDRET_BOX_BOTTOM]);
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString("発見したシアターの演目と条件", 120f, (float) y, 2);
                    // This counter is indexed by the item's id rather than by page and grows by
                    // one on every draw while the entry is shown.
                    this.list2_[data.id_]++;
                }
            }
        }
 
        /// <summary>
        /// Calls the base Finish first. It then disposes event resources from last to first and
        /// nulls each slot and the array. The chart resource is released only when p904_ is set and
        /// this form created it. Last, if a delayed event is pending, its rideChara_ is written to
        /// save_.ints[8] before its script runs with the stored arguments and line.
        /// </summary>
        public override bool Finish() {
            base.Finish();
            if (this.resEvents_ != null) {
                for (int i = this.resEvents_.Length - 1; i >= 0; i--) {
                    if (this.resEvents_[i] != null) {
                        this.resEvents_[i].Dispose();
                    }
                    this.resEvents_[i] = null;
                }
                this.resEvents_ = null;
            }
            if (AppData.p904_ && (this.makeChartResource_ && (this.apdat_.resChart_ != null))) {
                this.apdat_.resChart_.Dispose();
                this.apdat_.resChart_ = null;
            }
            if (this.delayEvent_ != null) {
                this.apdat_.save_.ints[8] = this.delayEvent_.rideChara_;
                this.apdat_.ExecuteScript(this.apdat_.GetDelayScript(this.delayEvent_.delayId_), true, this.delayEvent_.args_, this.delayEvent_.argi_, this.delayEvent_.line_);
            }
            return true;
        }
 
        /// <summary>
        /// Adds nothing to the base Resume and always reports success.
        /// </summary>
        public override bool Resume() {
            base.Resume();
            return true;
        }
    }
}
