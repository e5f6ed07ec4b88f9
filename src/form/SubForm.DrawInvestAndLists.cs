/*
 * Draws the window contents for one of several SubForm screens, chosen by type_. The screens are
 * an investment plan list, an arrival animation for an invited character, two item lists, an
 * investment plan detail page, a maintenance cost breakdown, two facility lists, two passenger
 * lists, an attraction ranking and a pairing dictionary page; any other type_ is passed on to
 * _draw2_3. Most list screens follow one pattern: DrawWindow returns a rect whose WNDRET_BOX_*
 * entries give the inner box edges, DrawScroll draws the scrollbar, and visible rows from
 * scrollValue_ onward get a highlight, a cursor and a touch area. The code reads state kept in
 * fields: list1_, list2_, ary1_, select_, scrollValue_, page_, value1_, value2_, chipModel_,
 * chara_ and invest_. Some branches also write state, such as counters in list2_ and the animation
 * counters frame_ and frame2_, so the result depends on this being called once per drawn frame.
 */
using System;
using bririlin.unity.ui;
using bririlin.unity.surface;
using java.lang;
using data;
using game;
using main;

namespace form
{
	
	public partial class SubForm : MyFormBase 
	{
		     /// <summary>
		     /// Picks one screen by type_ and draws it in full on g. Positions are worked out from
		     /// the rect returned by DrawWindow, so moving or resizing a window only needs its
		     /// DrawWindow arguments changed. Several branches change fields while drawing (list2_
		     /// counters, frame_, frame2_), so calling this more than once per frame speeds up
		     /// those counters.
		     /// </summary>
		     void _draw2_2(Graphics g)
        {
            // Investment plan list. list1_ holds indices into apdat_.investData_, six rows are
            // visible at a time, and each row shows a state-dependent figure on the right: a
            // progress percentage, a price, or a status word.
            if (type_ == 26)
            {
                int @flag = WNDFLAG_BOX;
                // The returned array is indexed with the WNDRET_BOX_* constants. Every x and y
                // below is taken from it, so the rows, bar and footer follow the window if its
                // size arguments change.
                int[] rect = DrawWindow(g, 218, 186, "投資計画の一覧", 8, 24, 21, 80, @flag);

                int x = rect[WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(rect[WNDRET_BOX_TOP]);

                // The scrollbar gets the total count and a page of 6 rows, matching the loop
                // below. The 131072 passed here is the same base that is ORed into each row's
                // touch id.
                DrawScroll(g, rect, list1_.Length, 6, 0, 131072);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("どの投資を実施しますか", 120, y, 2);
                // The header prompt was drawn at GetBoxHeaderY. Rows start 9 pixels below the box
                // top, 2 more than the other lists in this method.
                y = rect[WNDRET_BOX_TOP] + 7 + 2;

                // With no entries only this message is drawn. The row loop then breaks on its
                // first pass and the footer block below is skipped, because both depend on
                // list1_.Length.
                if (list1_.Length == 0)
                {
                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString("実行出来る投資がありません", 120, y, 2);
                }

                // Walks at most six entries from scrollValue_. The break stops the loop when fewer
                // remain; for example, with 8 entries and scrollValue_ 4 it draws entries 4 to 7
                // and stops at 8.
                for (int i = scrollValue_; i < scrollValue_ + 6; ++i)
                {
                    if (i >= list1_.Length)
                    {
                        break;
                    }

                    int index = list1_[i];

                    InvestData invest = apdat_.investData_[index];

                    if (select_ == i)
                    {
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        // The highlight spans from one pixel left of the icon to 10 pixels inside
                        // the box's right edge, and is 14 pixels tall so it covers one text line.
                        g.FillRect(x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14);
                    }
                    // The touch id is 131072 ORed with the absolute list index, not the visible
                    // slot. Since 131072 is a single bit, row 3 registers 131075, and any index
                    // below 131072 comes through intact in the low bits.
                    surface.GameView.AddTouch(g, 11, x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14, 131072 | i, TouchOption.Create(16));
                    
                    apdat_.DrawIcon(g, x, y - 3, invest.icon_);

                    // Plans flagged new_ get a marker drawn to the left of, and slightly
                    // overlapping, the icon.
                    if (invest.new_ == true)
                    {
                        apdat_.resCom_.DrawSeb(g, x - 6, y - 2, TYPE_COUNTRY_LIST);
                    }

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LF("10,,+1"), invest.name_, x + 20, y);

                    // State 2 shows the percentage done and a progress bar under the name. Integer
                    // division truncates: developTime_ 30 of developTimeMax_ 120 gives 25%, and
                    // 119 of 120 gives 99%. The code divides by developTimeMax_ here and below, so
                    // this state assumes that value is not zero.
                    if (invest.state_ == 2)
                    {
                        g.DrawString(LF("10,,+1"), LT("<0>%", invest.developTime_ * 100 / invest.developTimeMax_), rect[WNDRET_BOX_RIGHT] - 10, y, 4);

                        // The bar runs from the name's x to 10 pixels inside the right edge. A
                        // black 3-pixel strip is drawn first and a 1-pixel track inset by one
                        // pixel is laid over it.
                        int barw = rect[WNDRET_BOX_RIGHT] - 10 - (x + 20);

                        g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                        g.FillRect(x + 20, y + 13, barw, 3);
                        g.SetColor(Graphics.GetColorOfRGB(16, TYPE_OPEN_COUNTRY_SELECT, 16));
                        g.FillRect(x + 20 + 1, y + 13 + 1, barw - 2, 1);


                        // The green fill is proportional to progress across the inner track of
                        // barw - 2 pixels. For example, barw 150 gives 148 pixels, and 60 of 120
                        // fills 74. The > 0 test skips drawing when truncation gives zero width.
                        int barx = invest.developTime_ * (barw - 2) / invest.developTimeMax_;
                        if (barx > 0)
                        {
                            g.SetColor(Graphics.GetColorOfRGB(100, 255, 100));
                            g.FillRect(x + 20 + 1, y + 13 + 1, barx, 1);
                        }
                    }
                    else if (invest.state_ == 1)
                    {
                        // For type 3 plans, the price shown is the lowest cost over all countries
                        // whose state_ is 2, followed by a tilde in Japanese or a dash otherwise,
                        // to mark it as a starting price. Only id_ 0 and 1 pick a cost method; any
                        // other id_ gives comprice 0, which wins the minimum. If no country has
                        // state 2, price stays Int32.MaxValue.
                        if (invest.type_ == 3)   //契約
                        {
                            int price = Int32.MaxValue;
                            for (int j = 0; j < apdat_.countryData_.Length; ++j)
                            {
                                if (apdat_.countryData_[j].state_ != 2)
                                {
                                    continue;
                                }
                                int comprice = 0;
                                if (invest.id_ == 0)
                                {
                                    comprice = apdat_.countryData_[j].GetFinanceIndustryCost();
                                }
                                if (invest.id_ == 1)
                                {
                                    comprice = apdat_.countryData_[j].GetResortIndustryCost();
                                }
                                if (comprice < price)
                                {
                                    price = comprice;
                                }
                            }

                            // The value in save_.lngs[0] is compared with the price to choose dark
                            // or red text.
                            if (apdat_.save_.lngs[0] >= price)
                            {
                                g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                            }
                            else
                            {
                                g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                            }

                            g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                            g.DrawString(LF("10,,+1"), YEN(price) + (Jp() == true ? "〜" : "-"), rect[WNDRET_BOX_RIGHT] - 10, y, 4);
                        }
                        else
                        {
                            // Other plan types use the single figure from GetCost. The price turns
                            // red when save_.lngs[0] is below it; an equal amount stays dark.
                            int price = invest.GetCost();
                            if (apdat_.save_.lngs[0] >= price)
                            {
                                g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                            }
                            else
                            {
                                g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                            }
                            g.DrawString(LF("10,,+1"), YEN(price), rect[WNDRET_BOX_RIGHT] - 10, y, 4);
                        }
                    }
                    else if (invest.state_ == 3)
                    {
                        // A completed plan shows its status word in gray in place of a price.
                        g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
                        g.DrawString("完了", rect[WNDRET_BOX_RIGHT] - 10, y, 4);
                    }
                    else if (invest.state_ == 4)
                    {
                        // State 4 sets no colour of its own, so it draws in the dark colour set
                        // for the name above.
                        g.DrawString("実行中", rect[WNDRET_BOX_RIGHT] - 10, y, 4);
                    }

                    if (select_ == i)
                    {
                        // The selection cursor is drawn last so it sits on top of the row's icon
                        // and text.
                        apdat_.resCom_.seb[1].Draw(g, x - 10, y + 1, apdat_.resCom_.img);
                    }

                    // Rows here are 19 pixels apart, not the 16 used elsewhere, to leave room for
                    // the progress bar drawn 13 pixels under the text.
                    y += 19;

                    // For a visible plan flagged new_, the counter at list2_[id_] goes up once per
                    // draw. list2_ must therefore be at least as long as the largest plan id_ plus
                    // one.
                    if (invest.new_ == true)
                    {
                        ++list2_[invest.id_];
                    }
                }

                x = rect[WNDRET_BOX_LEFT] + 5;
                y = GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);

                // The footer is about the selected plan. The code reads list1_[select_] without a
                // range check, so select_ must be a valid index whenever the list is not empty.
                if (list1_.Length > 0)
                {
                    InvestData invest = apdat_.investData_[list1_[select_]];

                    // A completed plan shows only a completion note. Every other state shows the
                    // completed-plan tally on the right, plus a running label for states 2 and 4.
                    if (invest.state_ == 3)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                        g.DrawString("その投資計画は完了しました", 120, y, 2);
                    }
                    else
                    {
                        // A running type 3 plan also shows the name of the country found by
                        // GetIndustryCountry, but only in the Japanese layout, where that text
                        // fits next to the label.
                        if (invest.type_ == 3 && invest.state_ == 2)
                        {
                            g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                            g.DrawString("実行中", rect[WNDRET_BOX_LEFT] + 10, y);

                            if (Jp() == true)
                            {
                                g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                                g.DrawString(apdat_.GetIndustryCountry(invest).name_, rect[WNDRET_BOX_LEFT] + 10 + TYPE_INDUSTRY_SELECT, y);
                            }
                        }
                        else if (invest.state_ == 2 || invest.state_ == 4)
                        {
                            g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                            g.DrawString("実行中", rect[WNDRET_BOX_LEFT] + 10, y);
                        }

                        // Counts plans in state 3, starting from index 1, so entry 0 never adds to
                        // the tally. The result is shown as a fraction of a fixed 17.
                        int succeedCount = 0;
                        for (int i = 1; i < apdat_.investData_.Length; ++i)
                        {
                            if (apdat_.investData_[i].state_ == 3)
                            {
                                ++succeedCount;
                            }
                        }
                                  
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString2(LT("<0> / 17", succeedCount), rect[WNDRET_BOX_RIGHT], y, 4);
                    }
                }
            }
            else if (type_ == 23)
            {
                // The arrival screen draws only while this form is on top. Returning early also
                // skips the frame_ increment at the end, so the animation pauses while another
                // form covers it.
                if (!apdat_.IsTopForm(this))
                {
                    return;
                }
                // The arriving character is found through the plan in invest_, via its
                // inviteChara_ index into apdat_.characters_.
                Character chara = apdat_.characters_[invest_.inviteChara_];

                int flag = WNDFLAG_BOX;
                int[] rect = DrawWindow(g, 203, 154, invest_.name_, 8, 8, 8, 80, flag);

                int x = rect[WNDRET_BOX_LEFT] + 10;
                int y = rect[WNDRET_BOX_TOP] + 1;


                // page_ picks an entry of eventIds_, and that entry in turn picks which loaded
                // event resource supplies the scene's sprites.
                int resid = eventIds_[page_];
                ResourceManager resEvent = resEvents_[resid];

                // The scene area is fixed at x 31, 178 by 79 pixels, starting 4 pixels below the
                // box top. The sprite offsets below are relative to its centre (ax + aw / 2) and
                // its bottom (ay + ah).
                int ax = 31;
                int ay = y + 4;
                int aw = 178;
                int ah = 79;

                resEvent.seb[0].DrawFrame(g, ax, ay, resEvent.img, frame2_);
                // frame2_ advances once per draw and wraps at the sprite's frame count. With four
                // frames it runs 0, 1, 2, 3, 0, and so on.
                frame2_ = ((frame2_ + 1) % resEvent.seb[0].GetMaxFrame());

                // Clips one pixel inside the scene frame so that animated sprites cannot paint
                // over its border. The clip is cleared before the caption text is drawn.
                g.SetClip(ax + 1, ay + 1, aw - 1, ah - 1);

                // A single frame index is shared by sprites 4, 5 and 6 so that they animate in
                // step. It is taken from frame_, which only advances on lines reached after this
                // point.
                int anim = frame_ % resEvent.seb[4].GetMaxFrame();
                resEvent.DrawSeb(g, ax + aw / 2 - 67, ay + ah - 24, 4, anim);
                resEvent.DrawSeb(g, ax + aw / 2 + 9, ay + ah - TYPE_CRUISE_COUNTRY_SELECT, 5, anim);
                resEvent.DrawSeb(g, ax + aw / 2 + 25, ay + ah - TYPE_CRUISE_COUNTRY_SELECT, 6, anim);
                resEvent.DrawSeb(g, ax + aw / 2, ay + ah, 2, 0);
                resEvent.DrawSeb(g, ax, ay + ah, 1, 0);

                y = ay + ah - 1;

                // offset switches between 0 and 1 every four loopCounter_ ticks: ticks 0 to 3 give
                // 0 and ticks 4 to 7 give 1. This gives the column of sprites at x 170 a one-pixel
                // bob.
                int offset = (loopCounter_ / 4) % 2;
                for (int x1 = 0; x1 < TYPE_COUNTRY_LIST; x1 += 9)
                {
                    apdat_.resGame_.DrawSeb(g, 170, ay + TYPE_DICTIONARY + x1 + offset, 107);
                }

                apdat_.resCom_.DrawSeb(g, 170, ay + 30 + offset, 99, loopCounter_ % apdat_.resGame_.seb[99].GetMaxFrame());

                // The body animation frame is loopCounter_ divided by BODY_PARAMS[21][1], then
                // wrapped by the body sprite's frame count. A larger BODY_PARAMS value therefore
                // slows the animation.
                apdat_.DrawHuman(g, 100, y, 21, (loopCounter_ / AppData.BODY_PARAMS[21][1]) % apdat_.resBody_.seb[21].GetMaxFrame(), 1, chara);
                apdat_.DrawFukidashi(g, 100, y - 30, 0, loopCounter_);

                g.ClearClip();

                // The two caption lines are centred at x 120, 16 pixels apart, placed a fixed
                // distance above the box bottom.
                y = rect[WNDRET_BOX_BOTTOM] - TYPE_LODGING_GROUP_LIST;
                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString(LT("<0>さんが", chara.name_), 120, y, 2);
                g.DrawString("到着しました", 120, y + 16, 2);

                // Sprite 8 is drawn at the window's bottom-right corner. The AddTouch call that
                // follows registers id 2 with no rectangle, unlike the row touches in the lists.
                apdat_.resCom_.seb[8].Draw(g, rect[WNDRET_BOX_RIGHT] - 5, rect[WNDRET_BOX_BOTTOM] + 4, apdat_.resCom_.img);
                surface.GameView.AddTouch(2);
                ++frame_;
            }
            else if (type_ == 24)
            {
                int @flag = WNDFLAG_BOX;
                int[] rect = DrawWindow(g, 218, 186, "アイテム一覧", 8, 24, 21, 80, flag);

                int x = rect[WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(rect[WNDRET_BOX_TOP]);

                // A page size of 5 here matches the loop below. Changing one without the other
                // would let rows and scrollbar disagree.
                DrawScroll(g, rect, list1_.Length, 5, 0, 131072);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("所有", rect[WNDRET_BOX_RIGHT] - 10, y, 4);

                // Rows start 7 pixels below the box top. Only the column header was drawn at
                // GetBoxHeaderY.
                y = rect[WNDRET_BOX_TOP] + 7;

                for (int i = scrollValue_; i < scrollValue_ + 5; ++i)
                {
                    if (i >= list1_.Length)
                    {
                        break;
                    }

                    int index = list1_[i];

                    ItemData item = apdat_.itemData_[index];

                    if (select_ == i)
                    {
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        g.FillRect(x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14);
                    }
                    surface.GameView.AddTouch(g, 11, x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14, 131072 | i, TouchOption.Create(16));
                    
                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LF("10,,+1"), item.name_, x + 20, y);

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    // The stock count is right-aligned 3 pixels further left than in the
                    // per-facility item list.
                    g.DrawString(LF("10,,+1"), LT("<0>個", item.stock_), rect[WNDRET_BOX_RIGHT] - 10 - 3, y, 4);
                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    apdat_.DrawIcon(g, x, y - 3, item.icon_);

                    if (select_ == i)
                    {
                        apdat_.resCom_.seb[1].Draw(g, x - 10, y + 6, apdat_.resCom_.img);
                    }

                    y += 16;
                }

                // A separator is drawn 37 pixels above the box bottom. The selected item's
                // description is laid out 4 pixels under it, in a 32-pixel-high area.
                y = rect[WNDRET_BOX_BOTTOM] - 21 - 16;
                g.SetColor(Graphics.GetColorOfRGB(133, 207, 242));
                g.DrawLine(rect[WNDRET_BOX_LEFT] + 2, y, rect[WNDRET_BOX_RIGHT] - 3, y, 1);
                y += 4;

                ItemData item2 = null;
                // The range check leaves item2 null when the list is empty or select_ is out of
                // range, so no description is drawn rather than an index error being thrown.
                if (select_ < list1_.Length)
                {
                    int index = list1_[select_];
                    item2 = apdat_.itemData_[index];
                }
                if (item2 != null)
                {
                    TextLayout.Draw(g, item2.explain_, rect[WNDRET_BOX_LEFT] + 10, y, rect[WNDRET_BOX_RIGHT] - rect[WNDRET_BOX_LEFT] - 20, 32, Graphics.GetColorOfRGB(30, 30, 30), 4, 0);
                }

                x = rect[WNDRET_BOX_LEFT] + 5;
                y = GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("決定キーで使用します", 120, y, 2);
            }
            else if (type_ == 25)
            {
                int @flag = WNDFLAG_BOX;
                int[] rect = DrawWindow(g, 218, 186, "アイテムの一覧", 8, 24, 21, 80, @flag);

                int x = rect[WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(rect[WNDRET_BOX_TOP]);

                // Five rows per page again, matching the loop below.
                DrawScroll(g, rect, list1_.Length, 5, 0, 131072);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString(chipModel_.name_, x, y);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("所有", rect[WNDRET_BOX_RIGHT] - 10, y, 4);


                y = rect[WNDRET_BOX_TOP] + 7;

                for (int i = scrollValue_; i < scrollValue_ + 5; ++i)
                {
                    if (i >= list1_.Length)
                    {
                        break;
                    }

                    int index = list1_[i];

                    ItemData item = apdat_.itemData_[index];

                    if (select_ == i)
                    {
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        g.FillRect(x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14);
                    }
                    surface.GameView.AddTouch(g, 11, x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14, 131072 | i, TouchOption.Create(16));
                    
                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    // The colour is reset to dark on each row before the stock test, so one row's
                    // gray never carries into the next.
                    if (item.stock_ <= 0)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
                    }

                    g.DrawString(LF("10,,+1"), item.name_, x + 20, y);
                    // The stock count uses the colour chosen above, so it grays out together with
                    // the name.
                    g.DrawString(LF("10,,+1"), LT("<0>個", item.stock_), rect[WNDRET_BOX_RIGHT] - 10, y, 4);
                    apdat_.DrawIcon(g, x, y - 3, item.icon_);

                    if (select_ == i)
                    {
                        apdat_.resCom_.seb[1].Draw(g, x - 10, y + 6, apdat_.resCom_.img);
                    }

                    y += 16;
                }

                y = rect[WNDRET_BOX_BOTTOM] - 21 - 16;
                g.SetColor(Graphics.GetColorOfRGB(133, 207, 242));
                g.DrawLine(rect[WNDRET_BOX_LEFT] + 2, y, rect[WNDRET_BOX_RIGHT] - 3, y, 1);
                y += 4;

                ItemData item2 = null;
                if (select_ < list1_.Length)
                {
                    int index = list1_[select_];
                    item2 = apdat_.itemData_[index];
                }
                if (item2 != null)
                {
                    TextLayout.Draw(LF("10,,+1"), g, item2.explain_, rect[WNDRET_BOX_LEFT] + 10, y, rect[WNDRET_BOX_RIGHT] - rect[WNDRET_BOX_LEFT] - 20, 32, Graphics.GetColorOfRGB(30, 30, 30), 4, 0);

                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    // The use-count label and value sit one 16-pixel line below the start of the
                    // description. They are right-aligned at two x positions that share the same
                    // y.
                    g.DrawString("使用回数", rect[WNDRET_BOX_RIGHT] - 10 - TYPE_INDUSTRY_SELECT, y + 16, 4);

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    // The count comes from chipModel_.itemUseNum_, indexed by the item's id_
                    // rather than its list position, so that array must be at least as long as the
                    // largest item id_ plus one.
                    g.DrawString(LT("<0> 回", chipModel_.itemUseNum_[item2.id_]), rect[WNDRET_BOX_RIGHT] - 10, y + 16, 4);
                }

                x = rect[WNDRET_BOX_LEFT] + 5;
                y = GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("決定キーで使用します", 120, y, 2);
            }
            else if (type_ == 27)
            {
                int @flag = WNDFLAG_BOX;
                if (list1_.Length > 1)
                {
                    @flag |= WNDFLAG_LEFT_ARW | WNDFLAG_RIGHT_ARW;
                }

                // DrawWindow also gets page_ and the list length. The next line reads
                // list1_[page_], so page_ must stay below list1_.Length.
                int[] rect = DrawWindow(g, 218, 202, "投資計画書", 8, 8, 21, 80, @flag, page_, list1_.Length);
                InvestData invest = apdat_.investData_[list1_[page_]];


                int x = rect[WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(rect[WNDRET_BOX_TOP]);

                y = rect[WNDRET_BOX_TOP] + 7 + 6;

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                // The Japanese layout wraps the plan name in corner brackets; other languages show
                // it bare.
                g.DrawString((Jp() == true ? "『 " : String.Empty) + invest.name_ + (Jp() == true ? " 』" : String.Empty), 120, y, 2);

                // As in the plan list, a new plan gets a marker, and its list2_ counter goes up on
                // each draw of this page.
                if (invest.new_ == true)
                {
                    apdat_.resCom_.DrawSeb(g, x - 5, y + 2 - 10, TYPE_COUNTRY_LIST);
                    list2_[invest.id_]++;
                }

                y += 22;

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("概要", x, y);

                y += 16;
                TextLayout.Draw(g, invest.explain_, x, y, rect[WNDRET_BOX_RIGHT] - 10 - x, 48, Graphics.GetColorOfRGB(30, 30, 30), 4, 0);

                g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                // The client's name and figure are right-aligned below the summary. Non-Japanese
                // text is shifted down 2 pixels.
                g.DrawString(apdat_.characters_[invest.client_].name_, rect[WNDRET_BOX_RIGHT] - TYPE_GUIDEBOOK, y + TYPE_OPEN_COUNTRY_SELECT + 2 + (Jp() == true ? 0 : 2), 4);

                int sex = rect[WNDRET_BOX_RIGHT] - 10 - 20;
                int sey = y + TYPE_OPEN_COUNTRY_SELECT + 12 + 2 + (Jp() == true ? 0 : 2);

                // A client whose talk_ is not -1 is drawn with the resident sprite chosen by
                // talk_. Otherwise the figure is built by DrawHuman from the character record.
                if (apdat_.characters_[invest.client_].talk_ != -1)
                {
                    apdat_.DrawResident(g, sex, sey, 1, 0, apdat_.characters_[invest.client_].talk_);
                }
                else
                {
                    apdat_.DrawHuman(g, sex, sey, 0, 0, 1, apdat_.characters_[invest.client_]);
                }

                y = rect[WNDRET_BOX_BOTTOM] - TYPE_LODGING_GROUP_LIST - 4;

                // Types 0 and 3 show a duration and type 1 shows an arrival row. Any other type
                // leaves this row empty.
                if (invest.type_ == 0 || invest.type_ == 3)
                {
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString("期間", x, y);

                    String s = String.Empty;
                    // developTimeMax_ divided by 86400 gives the count this code treats as weeks,
                    // which is then split into 4-week months. For example, 9 gives "2 months and 1
                    // week", 8 gives "2 months", 3 gives "3 weeks", and 0 leaves s empty.
                    int weeks = invest.developTimeMax_ / 86400;
                    if (weeks / 4 > 0 && weeks % 4 > 0)
                    {
                        // Both numbers are passed to LT as one tab-separated string, filling the
                        // <0> and <1> slots in order; for 9 weeks the argument is "2\t1".
                        s = LT("約 <0>カ月 と <1>週間", "" + (weeks / 4) + "\t" + (weeks % 4));
                    }
                    else if (weeks / 4 > 0 && weeks % 4 == 0)
                    {
                        s = LT("約 <0>カ月", weeks / 4);
                    }
                    else if (weeks / 4 == 0 && weeks % 4 > 0)
                    {
                        s = LT("約 <0>週間", weeks % 4);
                    }
                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(s, rect[WNDRET_BOX_RIGHT] - 10, y, 4);

                }
                else if (invest.type_ == 1)
                {
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString("到着予定", x, y);

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LT("", 10), rect[WNDRET_BOX_RIGHT] - 10, y, 4);
                }

                y += 16;

                // While the plan is running (state 2 or 4), sprite 73 replaces the cost row. The y
                // step of one pixel lines that sprite up with the row.
                if (invest.state_ == 2 || invest.state_ == 4)
                {
                    ++y;
                    apdat_.resCom_.DrawSeb(g, 120, y + 2, 73);
                }
                else
                {
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString("費用", x, y);

                    if (invest.type_ == 3)
                    {
                        // Same lowest-price-over-countries rule as in the list view. Countries not
                        // in state 2 are skipped, and ids other than 0 and 1 give a price of 0.
                        int price = Int32.MaxValue;
                        for (int i = 0; i < apdat_.countryData_.Length; ++i)
                        {
                            if (apdat_.countryData_[i].state_ != 2)
                            {
                                continue;
                            }
                            int comprice = 0;
                            if (invest.id_ == 0)
                            {
                                comprice = apdat_.countryData_[i].GetFinanceIndustryCost();
                            }
                            if (invest.id_ == 1)
                            {
                                comprice = apdat_.countryData_[i].GetResortIndustryCost();
                            }
                            if (comprice < price)
                            {
                                price = comprice;
                            }
                        }

                        if (apdat_.save_.lngs[0] >= price)
                        {
                            g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        }
                        else
                        {
                            g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                        }

                        g.DrawString(YEN(price) + (Jp() == true ? "〜" : "-"), rect[WNDRET_BOX_RIGHT] - 10, y, 4);

                    }
                    else
                    {
                        int price = invest.GetCost();

                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        // The colour starts dark and turns red only when save_.lngs[0] is below
                        // the plan's cost.
                        if (apdat_.save_.lngs[0] < price)
                        {
                            g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                        }

                        g.DrawString(YEN(price), rect[WNDRET_BOX_RIGHT] - 10, y, 4);
                    }
                }

                y = rect[WNDRET_BOX_BOTTOM] - 21;
                x = rect[WNDRET_BOX_LEFT] + 5;
                // The footer y comes from GetBoxFooterY. The two lines above it set y and x first,
                // and only x is used afterward.
                y = GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);

                // The button is grayed when save_.lngs[0] is below GetCost or the plan is running.
                // This test uses GetCost even for type 3 plans, whose cost row shows the
                // per-country minimum instead.
                int price2 = invest.GetCost();

                g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                if (apdat_.save_.lngs[0] < price2 || invest.state_ == 2 || invest.state_ == 4)
                {
                    g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
                }

                // DrawCommand returns the button's rectangle as x, y, width and height. That
                // rectangle is registered as touch id 2, which is the same id the arrival screen
                // uses.
                int[] wrect = DrawCommand(g, "投資をする", 120, y, 2, true, 10, true);
                surface.GameView.AddTouch(g, 2, wrect[0], wrect[1], wrect[2], wrect[3]);
            }
            else if (type_ == 28)
            {
                int @flag = WNDFLAG_BOX;
                int[] rect = DrawWindow(g, 218, 186, "維持費の詳細", 8, 24, 21, 80, @flag);

                int x = rect[WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(rect[WNDRET_BOX_TOP]);

                // -1 is passed in place of 131072, and the rows below register no touch areas or
                // selection, so this list can only be scrolled.
                DrawScroll(g, rect, ary1_.Size(), 7, 0, -1);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("名前", rect[WNDRET_BOX_LEFT] + 10, y);
                g.DrawString("建築", rect[WNDRET_BOX_RIGHT] - 80, y, 4);
                g.DrawString("維持費", rect[WNDRET_BOX_RIGHT] - 10, y, 4);

                y = rect[WNDRET_BOX_TOP] + 7;

                // Seven slots are walked. Slots past the end use continue, so y stops advancing;
                // this is harmless because every later slot is past the end too.
                for (int i = 0; i < 7; ++i)
                {
                    int index = scrollValue_ + i;

                    if (index >= ary1_.Size())
                    {
                        continue;
                    }

                    int[] maintainCost = (int[])ary1_.ElementAt(index);

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LF("10,,+1"), apdat_.chipModels_[maintainCost[0]].name_, x, y);

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LF("10,,+1"), JString.ValueOf(maintainCost[1]), rect[WNDRET_BOX_RIGHT] - 86, y, 4);

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LF("10,,+1"), YEN(maintainCost[2]), rect[WNDRET_BOX_RIGHT] - 10, y, 4);

                    y += 16;
                }

                x = rect[WNDRET_BOX_LEFT] + 5;
                y = GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("合計", rect[WNDRET_BOX_LEFT] + 10, y);

                g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                g.DrawString(JString.ValueOf(value1_), rect[WNDRET_BOX_RIGHT] - 86, y, 4);

                g.DrawString(YEN(value2_), rect[WNDRET_BOX_RIGHT] - 10, y, 4);
            }
            else if (type_ == 30)
            {
                int flag = WNDFLAG_BOX;
                int[] rect = DrawWindow(g, 218, 186, "施設の一覧", 8, 24, 21, 80, @flag);

                int x = rect[WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(rect[WNDRET_BOX_TOP]);

                DrawScroll(g, rect, list1_.Length, 7, 0, 131072);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("名前", rect[WNDRET_BOX_LEFT] + 10, y);
                g.DrawString("建築", rect[WNDRET_BOX_RIGHT] - 90, y, 4);
                g.DrawString("先月利益", rect[WNDRET_BOX_RIGHT] - 10, y, 4);

                y = rect[WNDRET_BOX_TOP] + 7;

                for (int i = 0; i < 7; ++i)
                {
                    int index = scrollValue_ + i;

                    if (index >= list1_.Length)
                    {
                        continue;
                    }

                    ChipModel model = null;
                    if (list1_[index] != -1)
                    {
                        model = apdat_.chipModels_[list1_[index]];
                    }

                    if (select_ == index)
                    {
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        g.FillRect(x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14);
                    }
                    surface.GameView.AddTouch(g, 11, x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14, 131072 | index);

                    String name = "全て";
                    if (model != null)
                    {
                        name = model.name_;
                    }

                    if (model != null)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    }
                    else
                    {
                        g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    }
                    g.DrawString(LF("10,,+1"), name, x, y);


                    int count = 0;
                    int profit = 0;
                    // The aggregate row sums building counts from maps_[0].modelTable_ and
                    // lastMonthProfit_ over every non -1 entry. A model row reads just its own
                    // entry, keyed by model id_.
                    if (model == null)
                    {
                        for (int j = 0; j < list1_.Length; ++j)
                        {
                            int id = list1_[j];
                            if (id == -1)
                            {
                                continue;
                            }
                            count += apdat_.maps_[0].modelTable_[id].Size();
                            profit += apdat_.chipModels_[id].lastMonthProfit_;
                        }
                    }
                    else
                    {
                        count = apdat_.maps_[0].modelTable_[model.id_].Size();
                        profit = model.lastMonthProfit_;
                    }

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LF("10,,+1"), LT("<0>", count), rect[WNDRET_BOX_RIGHT] - 90, y, 4);

                    // Profit turns red only when negative, and zero stays dark. The same rule is
                    // used for the footer total.
                    if (profit < 0)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                    }
                    else
                    {
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    }

                    g.DrawString(LF("10,,+1"), YEN(profit), rect[WNDRET_BOX_RIGHT] - 10, y, 4);

                    if (select_ == index)
                    {
                        apdat_.resCom_.seb[1].Draw(g, x - 10, y + 6, apdat_.resCom_.img);
                    }

                    y += 16;
                }

                y = GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("合計", x, y);

                // The footer total skips models whose lastMonthProfit_ is -1, while the aggregate
                // row above adds every value, so the two sums can differ.
                int profitSum = 0;
                for (int i = 0; i < list1_.Length; ++i)
                {
                    if (list1_[i] == -1)
                    {
                        continue;
                    }
                    ChipModel model = apdat_.chipModels_[list1_[i]];

                    if (model.lastMonthProfit_ != -1)
                    {
                        profitSum += model.lastMonthProfit_;
                    }
                }

                g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                // The kind count is the list length minus one, to leave out the aggregate entry,
                // clamped so it is never below 0. For example, 5 entries including "all" show 4
                // kinds.
                g.DrawString(LT("<0>種類", AppData.ClampMin(list1_.Length - 1, 0)), x + 65, y, 4);

                if (profitSum < 0)
                {
                    g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                }
                else
                {
                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                }
                g.DrawString(YEN(profitSum), rect[WNDRET_BOX_RIGHT] - 10, y, 4);
            }
            else if (type_ == 31)
            {
                //施設一覧

                String libelName = String.Empty;
                if (chipModel_ != null)
                {
                    libelName = chipModel_.name_;
                }
                else
                {
                    libelName = "全ての施設";
                }

                int flag = WNDFLAG_BOX | WNDFLAG_LEFT_ARW | WNDFLAG_RIGHT_ARW;
                // The title joins the label and the word for list with no space in Japanese and
                // with one space otherwise. The page count passed is a fixed 2.
                int[] rect = DrawWindow(g, 218, 186, LT(libelName) + (Jp() == true ? String.Empty : " ") + LT("一覧"), 8, 24, 21, 80, @flag, page_, 2);

                int x = rect[WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(rect[WNDRET_BOX_TOP]);

                DrawScroll(g, rect, ary1_.Size(), 7, 0, 131072);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                if (page_ == 0)
                {
                    g.DrawString("名前", rect[WNDRET_BOX_LEFT] + 10, y);
                    g.DrawString("品質", rect[WNDRET_BOX_RIGHT] - 100 + 3, y, 4);
                    g.DrawString("魅力", rect[WNDRET_BOX_RIGHT] - 65 + 2, y, 4);
                    g.DrawString("料金", rect[WNDRET_BOX_RIGHT] - 10, y, 4);
                }
                else
                {
                    g.DrawString("名前", rect[WNDRET_BOX_LEFT] + 10, y);
                    g.DrawString("年間利用", rect[WNDRET_BOX_RIGHT] - 90, y, 4);
                    g.DrawString("先月利益", rect[WNDRET_BOX_RIGHT] - 10, y, 4);
                }

                y = rect[WNDRET_BOX_TOP] + 7;

                for (int i = 0; i < 7; ++i)
                {
                    int index = scrollValue_ + i;
                    if (index >= ary1_.Size())
                    {
                        continue;
                    }
                    Building overBuilding = (Building)ary1_.ElementAt(index);
                    String name = overBuilding.name_;

                    if (select_ == index)
                    {
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        g.FillRect(x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14);
                    }
                    surface.GameView.AddTouch(g, 11, x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14, 131072 | index);

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LF("10,,+1"), name, x, y);

                    if (page_ == 0)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString(LF("10,,+1"), JString.ValueOf(overBuilding.GetQuality()), rect[WNDRET_BOX_RIGHT] - 100, y, 4);

                        // An attraction of 0 is shown as "--". Any other value is drawn with
                        // number image set 74, right-aligned at the same column.
                        if (overBuilding.attraction_ == 0)
                        {
                            g.DrawString(LF("10,,+1"), "--", rect[WNDRET_BOX_RIGHT] - 65, y, 4);
                        }
                        else
                        {
                            apdat_.DrawNumImage(g, 74, String.Empty, overBuilding.attraction_, String.Empty, rect[WNDRET_BOX_RIGHT] - 65, y, 0, 4);
                        }
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString(LF("10,,+1"), YEN(overBuilding.GetCharge()), rect[WNDRET_BOX_RIGHT] - 10, y, 4);
                    }
                    else
                    {
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString(LF("10,,+1"), LT("<0>人", overBuilding.GetVisitorRecordNum()), rect[WNDRET_BOX_RIGHT] - 90, y, 4);

                        // Only a negative profit switches to red. Otherwise the dark colour set
                        // two lines up stays in effect.
                        if (overBuilding.lastMonthProfit_ < 0)
                        {
                            g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                        }

                        g.DrawString(LF("10,,+1"), YEN(overBuilding.lastMonthProfit_), rect[WNDRET_BOX_RIGHT] - 10, y, 4);
                    }

                    // The cursor is drawn only when this form is on top, so it disappears while a
                    // form opened over the list is showing.
                    if (select_ == index && apdat_.IsTopForm(this))
                    {
                        apdat_.resCom_.seb[1].Draw(g, x - 10, y + 6, apdat_.resCom_.img);
                    }

                    y += 16;
                }

                y = GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);
                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                // With a model chosen, the footer gives a prompt. Otherwise it shows the selected
                // building's model and address, reading ary1_ at select_ with no range check, so
                // select_ must be a valid index.
                if (chipModel_ != null)
                {
                    g.DrawString("決定キーでその施設へ移動します", 120, y, 2);
                }
                else
                {
                    Building overBuilding2 = (Building)ary1_.ElementAt(select_);
                    ChipModel model = overBuilding2.model_;

                    g.DrawString(model.name_, x, y);

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    // The floor shown counts from the map's open deck: deck_ 5 with GetOpenDeck 3
                    // shows 3F. The floor, xi_ and yi_ go to LT as one tab-separated string for
                    // the three slots.
                    g.DrawString(LT("住所(<0>F <1>,<2>)", (overBuilding2.mapchip_.deck_ - overBuilding2.map_.GetOpenDeck() + 1) + "\t" +  overBuilding2.mapchip_.xi_ + "\t" + overBuilding2.mapchip_.yi_), rect[WNDRET_BOX_RIGHT] - 10, y, 4);
                }

            }
            else if (type_ == TYPE_LODGING_GROUP_LIST)
            {
                int @flag = WNDFLAG_BOX;
                int[] rect = DrawWindow(g, 218, 186, "乗船客の一覧", 8, 24, 21, 80, @flag);
                int x = rect[WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(rect[WNDRET_BOX_TOP]);

                DrawScroll(g, rect, list1_.Length, 7, 0, 131072);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("名前", rect[WNDRET_BOX_LEFT] + 10 + 30, y);
                g.DrawString("ﾌｧﾝ", rect[WNDRET_BOX_RIGHT] - TYPE_GUIDEBOOK, y, 4);
                g.DrawString("人数", rect[WNDRET_BOX_RIGHT] - 10, y, 4);

                y = rect[WNDRET_BOX_TOP] + 7;

                for (int i = 0; i < 7; ++i)
                {
                    int index = scrollValue_ + i;
                    if (index >= list1_.Length)
                    {
                        continue;
                    }
                    Character chara = apdat_.characters_[list1_[index]];

                    if (select_ == index)
                    {
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        g.FillRect(x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14);
                    }
                    surface.GameView.AddTouch(g, 11, x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14, 131072 | index);

                    // A small figure of the character is drawn left of the name, which is why the
                    // name and its header start 30 pixels in.
                    apdat_.DrawHuman(g, x + 8, y + 12, 0, 0, 1, chara, 0);

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LF("10,,+1"), chara.name_, x + 30, y);
                    
                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LF("10,,+1"), LT("<0>人", list2_[index]), rect[WNDRET_BOX_RIGHT] - 10, y, 4);
                    // The fan count is drawn with number image set 29, in the column under the fan
                    // header.
                    apdat_.DrawNumImage(g, 29, String.Empty, chara.fan_, String.Empty, rect[WNDRET_BOX_RIGHT] - TYPE_GUIDEBOOK, y, 0, 4);

                    if (select_ == index)
                    {
                        apdat_.resCom_.seb[1].Draw(g, x - 10, y + 6, apdat_.resCom_.img);
                    }

                    y += 16;
                }

                y = GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("合計", x, y);

                
                // The total adds list2_ over the first list1_.Length entries, so list2_ must be at
                // least that long. The kind count beside it is the plain list length.
                int total = 0;
                for (int i = 0; i < list1_.Length; ++i)
                {
                    total += list2_[i];
                }

                g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(LT("<0>種類", list1_.Length), x + 65, y, 4);
                g.DrawString(LT("<0>", total), rect[WNDRET_BOX_RIGHT] - 10, y, 4);

            }
            else if (type_ == TYPE_LODGING_LIST)
            {
                int @flag = WNDFLAG_BOX;
                int[] rect = DrawWindow(g, 218, 186, chara_.name_ + (Jp() == true ? String.Empty : " ") + LT("一覧"), 8, 24, 21, 80, @flag);

                int x = rect[WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(rect[WNDRET_BOX_TOP]);

                DrawScroll(g, rect, ary1_.Size(), 7, 0, 131072);

                apdat_.DrawHuman(g, rect[WNDRET_BOX_LEFT] + 15, y + 14, 0, 0, 1, chara_);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("部屋", rect[WNDRET_BOX_LEFT] + 30, y);
                g.DrawString("客種", rect[WNDRET_BOX_RIGHT] - 75, y, 4);
                g.DrawString("所持金", rect[WNDRET_BOX_RIGHT] - 10, y, 4);

                y = rect[WNDRET_BOX_TOP] + 7;

                for (int i = 0; i < 7; ++i)
                {
                    int index = scrollValue_ + i;
                    if (index >= ary1_.Size())
                    {
                        continue;
                    }
                    Human human = (Human)ary1_.ElementAt(index);

                    if (select_ == index)
                    {
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        g.FillRect(x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14);
                    }
                    surface.GameView.AddTouch(g, 11, x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14, 131072 | index);

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    // A passenger with no home_ gets no room name. Otherwise the home's own name
                    // is used when isNameChange_ is set, and its model's name when it is not.
                    if (human.home_ != null)
                    { 
                        String name = human.home_.name_;
                        if (human.home_.isNameChange_ == false)
                        {
                            name = human.home_.model_.name_;
                        }
                        g.DrawString(LF("10,,+1"), name, x, y);
                    }

                    String youg = String.Empty;
                    // The guest kind is decided in order. It is special if the passenger came
                    // through an investment (inviteInvest_ not -1) or chara_ passes Check(256);
                    // otherwise customerType_ 0 gives a traveller, and any other value gives a
                    // moving guest.
                    if (human.inviteInvest_ != -1 || chara_.Check(256) == true)
                    {
                        youg = "特別客";
                    }
                    else if (human.customerType_ == 0)
                    {
                        youg = "旅行客";
                    }
                    else
                    {
                        youg = "移動客";
                    }

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LF("10,,+1"), youg, rect[WNDRET_BOX_RIGHT] - 75, y, 4);
                    g.DrawString(LF("10,,+1"), YEN(human.money_), rect[WNDRET_BOX_RIGHT] - 10, y, 4);

                    if (select_ == index)
                    {
                        apdat_.resCom_.seb[1].Draw(g, x - 10, y + 6, apdat_.resCom_.img);
                    }

                    y += 16;
                }

                y = GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);

                // The footer appears only for a valid selection. A passenger whose map type_ is 1
                // shows a not-on-board note in place of the follow prompt.
                if (select_ < ary1_.Size())
                {
                    Human human = (Human)ary1_.ElementAt(select_);

                    if (human.map_.type_ == 1)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                        g.DrawString("船内にいません", 120, y, 2);
                    }
                    else
                    {
                        g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                        g.DrawString("決定キーでその人を追跡します", 120, y, 2);
                    }
                }

            }
            else if (type_ == TYPE_MOOD_TOP10)
            {
                int @flag = WNDFLAG_BOX;
                int[] rect = DrawWindow(g, 218, 186, "魅力ﾗﾝｷﾝｸﾞ", 8, 24, 21, 80, @flag);

                int x = rect[WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(rect[WNDRET_BOX_TOP]);

                DrawScroll(g, rect, list1_.Length, 7, 0, 131072);

                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("魅力的な施設TOP10", 120, y, 2);


                y = rect[WNDRET_BOX_TOP] + 7;

                for (int i = 0; i < 7; ++i)
                {
                    int index = scrollValue_ + i;
                    if (index >= list1_.Length)
                    {
                        continue;
                    }
                    Building overBuilding = (Building)apdat_.maps_[0].buildings_.ElementAt(list1_[index]);

                    String name = overBuilding.name_;
                    // Buildings without a custom name are shown as the model name, a space, and
                    // then their own name.
                    if (overBuilding.isNameChange_ == false)
                    {
                        name = overBuilding.model_.name_ + " " + name;
                    }

                    if (select_ == index)
                    {
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        g.FillRect(x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14);
                    }
                    surface.GameView.AddTouch(g, 11, x - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - x + 1, 14, 131072 | index);

                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString(LF("10,,+1"), LT("<0>位", index + 1), x, y);

                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LF("10,,+1"), name, x + 24, y);
                    
                    // As in the building list, an attraction of 0 is shown as "--" and any other
                    // value as a set-74 number image.
                    if (overBuilding.attraction_ == 0)
                    {
                        g.DrawString(LF("10,,+1"), "--", rect[WNDRET_BOX_RIGHT] - 10, y, 4);
                    }
                    else
                    {
                        apdat_.DrawNumImage(g, 74, String.Empty, overBuilding.attraction_, String.Empty, rect[WNDRET_BOX_RIGHT] - 10, y, 0, 4);
                    }
                    

                    if (select_ == index)
                    {
                        apdat_.resCom_.seb[1].Draw(g, x - 10, y + 6, apdat_.resCom_.img);
                    }

                    y += 16;
                }

                y = GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);
                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("決定キーでその施設へ移動します", 120, y, 2);
            }
            else if (type_ == TYPE_DICTIONARY)
            {
                //相性辞典の画面です
                int @flag = WNDFLAG_BOX;
                if (list1_.Length > 1)
                {
                    @flag |= WNDFLAG_LEFT_ARW | WNDFLAG_RIGHT_ARW;
                }

                int[] rect = DrawWindow(g, 218, 154, "相性辞典 ", 8, 24, 21, 80, @flag, page_, list1_.Length);

                int x = rect[WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(rect[WNDRET_BOX_TOP]);

                BonusData bonusData = apdat_.bonusData_[list1_[page_]];

                String facilityName = bonusData.GetFacilityName();

                // The name is built as the main facility name followed by " と " and each
                // surrounding facility, adding "xN" when more than one is needed. For example,
                // surroundings B (1) and C (3) give "A と B と Cx3".
                for (int i = 0; i < bonusData.aroundFacility_.Length; ++i)
                {
                    facilityName += LT(" と ");
                    facilityName += apdat_.chipModels_[bonusData.aroundFacility_[i][0]].name_;
                    if (bonusData.aroundFacility_[i][1] > 1)
                    {
                        facilityName += ("x" + bonusData.aroundFacility_[i][1]);
                    } 
                }

                g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(facilityName, 120, y, 2);

                if (bonusData.new_ == true)
                {
                    apdat_.resCom_.DrawSeb(g, rect[WNDRET_BOX_LEFT] + 10, rect[WNDRET_BOX_TOP] + 5, TYPE_COUNTRY_LIST);
                }

                y = rect[WNDRET_BOX_TOP] + 7;

                // The row is split into 1 + aroundFacility_.Length equal columns. Column 0 is the
                // main facility and the remaining columns are the surrounding ones in order.
                int sepa = 1 + bonusData.aroundFacility_.Length;
                for (int i = 0; i < sepa; ++i)
                {
                    int[] rect3 = apdat_.GetEvenlyDivisionArea(rect[WNDRET_BOX_LEFT] + 10, rect[WNDRET_BOX_RIGHT] - 10, 10, i, sepa);

                    int index = -1;

                    // Column 0 shows facilities_[value1_], or the word for "or" when value1_ is
                    // -1. For later columns the index is replaced by the surrounding facility,
                    // whatever value1_ holds.
                    if (value1_ != -1)
                    {
                        index = bonusData.facilities_[value1_];
                    }

                    if (i > 0)
                    {
                        index = bonusData.aroundFacility_[i - 1][0];
                    }

                    // Each picture is clipped to its own 60-pixel-high column so that wide models
                    // cannot spill into the next column.
                    g.SetClip(rect3[0], y, rect3[1] - rect3[0], 60);

                    if (index == -1)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                        g.DrawString("または", rect3[0] + (rect3[1] - rect3[0]) / 2, y + 60 - 21, 2);
                    }
                    else
                    {
                        int cx = rect3[0] + (rect3[1] - rect3[0]) / 2;
                        int cy = y + 60;
                        apdat_.DrawChipModel(g, apdat_.chipModels_[index], cx - 22, cy - 21, false, true);

                        // A surrounding facility needed more than once gets its count drawn at the
                        // column's right edge with number image set TYPE_EXCURSION_RESULT.
                        if (i > 0 && bonusData.aroundFacility_[i - 1][1] > 1)
                        {
                            apdat_.DrawNumImage(g, TYPE_EXCURSION_RESULT, "<", bonusData.aroundFacility_[i - 1][1], String.Empty, rect3[1], cy - 10, 0, 4);
                        }
                    }

                    g.ClearClip();
                }

                y = rect[WNDRET_BOX_BOTTOM] - 20;

                // The effect range is wrapped in a colour tag that DrawString2 renders in the
                // header blue, followed by the plain explanation.
                String str = "<co=3c64c8>" + bonusData.GetEffectRange() + "</co> " + bonusData.explain_;

                g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                g.DrawString2(str, 120, y, 2);

                y = GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);

                // The combination counts as buildable if any main facility model has state_ 1 and
                // every surrounding one does too. The second loop stops at the first surrounding
                // model that fails, leaving f false, and does not run at all when no main model
                // passed.
                bool f = false;
                for (int i = 0; i < bonusData.facilities_.Length; ++i)
                {
                    if (apdat_.chipModels_[bonusData.facilities_[i]].state_ == 1)
                    {
                        f = true;
                    }
                }
                for (int i = 0; i < bonusData.aroundFacility_.Length && f == true; ++i)
                {
                    f = (apdat_.chipModels_[bonusData.aroundFacility_[i][0]].state_ == 1);
                }

                if (f == false)
                {
                    g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                    g.DrawString("まだ作れません", 120, y, 2);
                }
                else
                {
                    // sepa is reused to hold how many of this bonus exist on map 0. A count of
                    // zero or less shows a not-on-board note.
                    sepa = apdat_.maps_[0].GetBonusNum(list1_[page_]);
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    if (sepa <= 0)
                    {
                        g.DrawString("船内に存在していません", 120, y, 2);
                    }
                    else
                    {
                        g.DrawString(LT("<0>種類", sepa), 120, y, 2);
                    }
                }

                // Bumps list2_ at the bonus's id_ on each draw of this page, whether or not its
                // new_ flag is set.
                ++list2_[bonusData.id_];
            }
            else
            {
                // Any type_ not handled above is drawn by _draw2_3.
                _draw2_3(g);
            }
        }
	}
}
