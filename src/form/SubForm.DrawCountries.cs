/*
 * Draws one of several SubForm screens, choosing the layout from type_. The screens are a
 * one-country detail page (also used to pick a country to be introduced to or a starting point), a
 * paged and scrolled country list, a resident list, an animated investment result and an animated
 * excursion result. Every branch reads shared form state (page_, list1_, scrollValue_, select_,
 * frame_, value1_ to value3_) and app data in apdat_. Branches register tap areas through
 * GameView.AddTouch, and any type not matched here is passed on to _draw3_2.
 */
using bririlin.unity.ui;
using bririlin.unity.graph;
using bririlin.unity.util;
using main;
using game;
using data;
using surface;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		/// <summary>
		/// Positions inside each window come from the int array returned by DrawWindow, read
		/// through the WNDRET_ indices, so moving or resizing the window moves everything drawn
		/// inside it.
		/// </summary>
		private void _draw3(Graphics g)
		{
			// These three types share one detail layout; only the title, the extra rows and the
			// footer command differ between them.
			if (type_ == TYPE_COUNTRY || type_ == TYPE_OPEN_COUNTRY_SELECT || type_ == TYPE_START_COUNTRY_SELECT)
			{
				// 国の情報.
				string title = "国の情報";
				if (type_ == TYPE_OPEN_COUNTRY_SELECT)
				{
					title = "紹介して貰う国の選択";
				}
				
				if (type_ == TYPE_START_COUNTRY_SELECT)
				{
					title = "スタート地点の選択";
				}
				
				// page_ and list1_.Length go to DrawWindow, so this view pages through list1_ one
				// country per page, and page_ must be a valid index into list1_.
				int[] ret = DrawWindow(g, 218, 186, title, 8, 24, 21, 80, WNDFLAG_BOX, page_, list1_.Length);

				// Here list1_ holds indexes into apdat_.countryData_, not the countries
				// themselves.
				CountryData country = apdat_.countryData_[list1_[page_]];

				int seniL = ret[WNDRET_BOX_LEFT] + 2;
				int seniR = ret[WNDRET_BOX_RIGHT] - 3;

				// タイトル.
				int wy = ret[WNDRET_BOX_LEFT] + 10;
				int y = GetBoxHeaderY(ret[WNDRET_BOX_TOP]);
				
				// country.island_ selects the frame of sprite 101 shown beside the name; the
				// illustration below reuses island_ for its island layer.
				apdat_.resCom_.DrawSeb(g, wy, y - 4, 101, country.island_);
				
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(country.name_, 120, y, 2);

				// 都市イラスト.
				int sx = ret[WNDRET_BOX_LEFT] + 10;
				int sy = ret[WNDRET_BOX_TOP] + 10;
				int sw = 60;
				int sh = 60;
				
				// The clip keeps the animated illustration pieces inside the 60x60 frame; it is
				// cleared before the border is drawn so the border is not cut off.
				g.SetClip(sx, sy, sw, sh);
				
				int bx = 0;
				int by = 0;
				
				// CHA全体.
				bx = -(loopCounter_ / 2 % 120);
				apdat_.resChart_.DrawSeb(g, sx, sy, 1);
				
				bx = 10;
				by = 8;
				apdat_.resChart_.DrawSeb(g, sx + bx, sy + by, 6);
				
				bx = 58;
				by = 1;
				apdat_.resChart_.DrawSeb(g, sx + bx, sy + by, 6, 1);
				
				by = apdat_.RotaryMotion(loopCounter_ * 12 % 360, 2);
				// The angle advances 12 degrees per loopCounter_ step, so this bobbing layer
				// repeats every 30 steps (360 / 12).
				apdat_.resChart_.DrawSeb(g, sx + sw / 2, sy + sh - 6 + by - 3, 4, country.island_);
				
				// loopCounter_ % 11 runs 0 to 10, so this strip slides right from sx - 11 and
				// jumps back every 11 steps; the strip below uses the negated value and slides
				// left instead.
				bx = loopCounter_ % 11;
				by = -1;
				apdat_.resChart_.DrawSeb(g, sx - 11 + bx, sy + by + sh, 2);
				
				bx = -(loopCounter_ % 11);
				by = -1;
				apdat_.resChart_.DrawSeb(g, sx + bx, sy + by + sh + 7, 2, 1);
				
				g.ClearClip();
				
				g.SetColor(Graphics.GetColorOfRGB(153, 217, 249));
				// Two one-pixel rectangles in slightly different blues form the frame, the outer
				// one 2 px and the inner one 1 px outside the clip area.
				g.DrawRect(sx - 2, sy - 2, sw + 4 - 1, sh + 4 - 1);
				
				g.SetColor(Graphics.GetColorOfRGB(133, 207, 242));
				g.DrawRect(sx - 1, sy - 1, sw + 2 - 1, sh + 2 - 1);
				
				// Frames 12 to 15 of sprite 3 are the four corner pieces, placed clockwise from
				// top-left at the outer frame's corners.
				apdat_.resCom_.DrawSeb(g, sx - 2, 		sy - 2, 			3, 12);
				apdat_.resCom_.DrawSeb(g, sx + 2 + sw, 	sy - 2, 			3, 13);
				apdat_.resCom_.DrawSeb(g, sx + 2 + sw, 	sy + 2 + sh, 		3, 14);
				apdat_.resCom_.DrawSeb(g, sx - 2, 		sy + 2 + sh, 		3, 15);

				// 海域.
				y = sy;
				
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString("海域", sx + sw + 10, y);
				
				// The area icon sits 26 px in from the box's right edge, and the area name is
				// drawn with the right-side flag 4 just 5 px left of that icon.
				apdat_.DrawIcon(g, ret[WNDRET_BOX_RIGHT] - 10 - 16, y - 2, apdat_.areaData_[country.area_].icon_);
				
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(apdat_.areaData_[country.area_].name_, ret[WNDRET_BOX_RIGHT] - 10 - 16 - 5, y, 4);

				y += 16;
				
				// 平均所得.
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString("平均所得", sx + sw + 10, y);
				
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(YEN((long)country.finance_), ret[WNDRET_BOX_RIGHT] - 10, y, 4);

				y += 16;
				
				// 集客力.
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString("集客力", sx + sw + 10, y);
				
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(Comma(country.resort_), ret[WNDRET_BOX_RIGHT] - 10, y, 4);
				
				y += 16;
				
				// クリアポイント.
				if (type_ == TYPE_START_COUNTRY_SELECT)
				{
					// Only the start-point selection shows the clear-points row, and it gets 2 px
					// of extra spacing above it.
					y += 2;

					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("ｸﾘｱﾎﾟｲﾝﾄ", sx + sw + 10, y);
					
					// clearPoints_ is indexed by country.id_, not by list position; a zero value
					// is shown in red as uncleared instead of as a number.
					if (apdat_.clearPoints_[country.id_] == 0)
					{
						g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
						g.DrawString("未ｸﾘｱ", ret[WNDRET_BOX_RIGHT] - 10, y, 4);
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(AppData.CommaSeparate(apdat_.clearPoints_[country.id_]), ret[WNDRET_BOX_RIGHT] - 10, y, 4);
					}				
				}

				// 観光開拓率.
				if (type_ == TYPE_COUNTRY)
				{	
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("観光開拓率", sx + sw + 10, y);
					
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					// Multiplying before dividing keeps integer precision, and the result
					// truncates: a gauge of 37 with a maximum of 120 gives 3700 / 120 = 30%.
					g.DrawString(country.excursionGauge_ * 100 / country.excursionGaugeMax_ + "%", ret[WNDRET_BOX_RIGHT] - 10, y, 4);
			
					// 住民一覧.
					y = ret[WNDRET_BOX_BOTTOM] - TYPE_INDUSTRY_SELECT;
					// Each resident slot is 26 px wide (spx advances by 26 at the loop end),
					// starting 12 px inside the box.
					int spx = ret[WNDRET_BOX_LEFT] + 10 + 2;
		
					for (int i = 0; i < country.people_.Length; i++)
					{
						Character character = apdat_.characters_[country.people_[i]];
						
						int sph = 24;
						int spy = y + 20;
						
						// A resident with state_ 1 or flag 64 is drawn as an animated figure;
						// everyone else gets the placeholder sprite 125.
						if (character.state_ == 1 || character.Check(64))
						{
							// The body animation depends on fan_: 80 or more uses set 22, 10 to 79
							// uses set 2, and below 10 keeps set 10. The frame is loopCounter_
							// divided by BODY_PARAMS[param][1], wrapped by that set's frame count.
							int param = 10;
							
							if (character.fan_ >= 80)
							{
								param = 22;
							}
							else if (character.fan_ >= 10)
							{
								param = 2;
							}
				
							apdat_.DrawHuman(g, spx + 11, spy, param, loopCounter_ / AppData.BODY_PARAMS[param][1] % apdat_.resBody_.seb[param].GetMaxFrame(), 1, character, 0);
						}
						else
						{
							apdat_.resCom_.DrawSeb(g, spx + 11, spy, 125);
						}
						
						spy += 4;
						sph = 12;
						
						// A 23 px wide rounded label is drawn 4 px below the figure to hold the
						// fan count.
						apdat_.DrawFillArcRect(g, spx, spy - 1, 23, sph + 2, 1, 255, 255, 255, 77, 62, 56);
						
						// The fan number appears only for state_ 1; a fan_ of 100 or more is drawn
						// as 100 with a different offset and flag than smaller values.
						if (character.state_ == 1)
						{
							if (character.fan_ >= 100)
							{
								apdat_.DrawNumImage(g, 71, 100, spx + 23 - 1, spy + 1, 0, 4);
							}
							else
							{
								apdat_.DrawNumImage(g, 71, character.fan_, spx + 23 - 3, spy + 1, 1, 4);
							}
						}
						
						spx += 26;
					}
				}
				else
				{			
					// 説明.
					y = ret[WNDRET_BOX_BOTTOM] - TYPE_SPSET_LIST;

					TextLayout.Draw(g, country.explain_, ret[WNDRET_BOX_LEFT] 
										+ 10, y, ret[WNDRET_BOX_RIGHT] 
										- ret[WNDRET_BOX_LEFT] - 20, 32, 
										Graphics.GetColorOfRGB(60, 100, 200), 4, 
										0);
				}

				// コマンド.
				y = GetBoxFooterY(ret[WNDRET_BOX_BOTTOM]);
				
				if (type_ == TYPE_OPEN_COUNTRY_SELECT)
				{
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					// The first four entries of the array DrawCommand returns become the tap
					// rectangle registered under id 2.
					int[] button = DrawCommand(g, "この国を紹介して貰う", 120, y, 2, true, 10, true);
					GameView.AddTouch(g, 2, button[0], button[1], button[2], button[3]);
				}
				else if (type_ == TYPE_START_COUNTRY_SELECT)
				{
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					int[] button = DrawCommand(g, "この国から始める", 120, y, 2, true, 10, true);
					GameView.AddTouch(g, 2, button[0], button[1], button[2], button[3]);
				}
				else
				{
					// The residents button is enabled only when the country has people; otherwise
					// it is grey and drawn disabled, but the tap area is still registered.
					bool bEnable = country.people_.Length > 0;
						
					if (bEnable)
					{
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
					}

					int[] button = DrawCommand(g, "住民の詳細", 120, y, 2, bEnable
										, 10, bEnable);

					GameView.AddTouch(g, 2, button[0], button[1], button[2], button[3]);
				}		
			}
			else if (type_ == TYPE_COUNTRY_LIST || type_ == TYPE_INDUSTRY_SELECT || type_ == TYPE_CRUISE_COUNTRY_SELECT)
			{
				// 国の一覧.
				int price = -1;
				// price, resort, resortFan, finance and finanserFan hold the page number that
				// shows that column pair, or -1 when this type does not offer it; count is the
				// number of pages. For example, the country list shows finance on page 0 and fan
				// counts on page 1, so count is 2.
				int resort = -1;
				int resortFan = -1;
				int finance = -1;
				int finanserFan = -1;
				int count = 0;
				
				string title = string.Empty;
				
				if (type_ == TYPE_COUNTRY_LIST)
				{
					title = "外国の一覧";
					
					finance = 0;
					finanserFan = 1;
					count = 2;
				}
				else if (type_ == TYPE_INDUSTRY_SELECT)
				{
					title = "投資する国の選択";

					price = 0;
					finance = 1;
					finanserFan = 2;
					count = 3;
				}
				else if (type_ == TYPE_CRUISE_COUNTRY_SELECT)
				{
					title = "変更する国の選択";

					// When value1_ is 0, cruise selection puts the fan-count page first and the
					// finance page second; otherwise the order matches the country list.
					if (value1_ == 0)
					{
						finanserFan = 0;
						finance = 1;
						count = 2;
					}
					else
					{
						finance = 0;
						finanserFan = 1;
						count = 2;
					}
				}
				
				// count goes to DrawWindow in place of the list length, so page_ here switches
				// between column pages while scrolling moves between countries.
				int[] ret = DrawWindow(g, 205, 187, title, 8, 24, 21, 80, WNDFLAG_BOX, page_, count);
				
				int x = ret[WNDRET_BOX_LEFT] + 10;
				int y = GetBoxHeaderY(ret[WNDRET_BOX_TOP]);

				// Six rows are visible at a time, matching the six iterations of the row loop
				// below.
				DrawScroll(g, ret, list1_.Length, 6, 0, 131072);

				if (type_ != TYPE_INDUSTRY_SELECT)
				{
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("計", x, y);

					int codeChange = 0;
					
					// With en-US the count label moves 12 px left.
					if (Language.GetLanguageCode() == "en-US")
					{
						codeChange = -12;
					}
					
					// LT puts list1_.Length into the <0> slot of the template.
					g.DrawString2(LT("<co=1e1e1e><0></co>ヶ国", (long)list1_.Length), x + TYPE_GUIDEBOOK - TYPE_SORT_MENU + codeChange, y);
				}

				// 所得.
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				
				// page_ picks the header labels; a field left at -1 never equals a real page, so
				// only the pairs this type configured can appear.
				if (page_ == price)
				{
					g.DrawString("費用", ret[WNDRET_BOX_RIGHT] - 10, y, 4);
				}
				else if (page_ == resort)
				{
					g.DrawString("集客力", ret[WNDRET_BOX_RIGHT] - 66, y, 4);
					g.DrawString("平均所得", ret[WNDRET_BOX_RIGHT] - 10, y, 4);
				}
				else if (page_ == resortFan)
				{
					g.DrawString("ﾌｧﾝ数", ret[WNDRET_BOX_RIGHT] - 66, y, 4);
					g.DrawString("観光率", ret[WNDRET_BOX_RIGHT] - 10, y, 4);
				}
				else if (page_ == finance)
				{
					g.DrawString("集客力", ret[WNDRET_BOX_RIGHT] - 66, y, 4);
					g.DrawString("観光率", ret[WNDRET_BOX_RIGHT] - 10, y, 4);
				}
				else if (page_ == finanserFan)
				{
					g.DrawString("ﾌｧﾝ数", ret[WNDRET_BOX_RIGHT] - 66, y, 4);
					g.DrawString("平均所得", ret[WNDRET_BOX_RIGHT] - 10, y, 4);
				}

				if (type_ == TYPE_INDUSTRY_SELECT)
				{
					string type = string.Empty;

					// invest_.id_ 0 labels the column as industry and 1 as tourism; any other id
					// leaves the label empty.
					if (invest_.id_ == 0)
					{
						type = "産業";
					}
					else if (invest_.id_ == 1)
					{
						type = "観光";
					}

					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(type, x, y);
				}

				// 各国.
				y = ret[WNDRET_BOX_TOP] + 7;

				// Rows start at scrollValue_, draw at most six entries, stop at the end of list1_,
				// and step 20 px down each time.
				for (int i = scrollValue_; i < scrollValue_ + 6; i++)
				{
					if (i >= list1_.Length)
					{
						break;
					}
					
					int index = list1_[i];
					CountryData country = null;
					
					// A -1 entry in list1_ is a row with no country; it is drawn as the option to
					// clear the setting instead of as country data.
					if (index != -1)
					{
						country = apdat_.countryData_[index];
					}
					
					// 背景.
					if (index != -1 && type_ == TYPE_CRUISE_COUNTRY_SELECT)
					{
						// In cruise selection, a country already in cruisePlan_ gets a tinted
						// band, cyan for the plan's first entry and green for the others. The
						// selection highlight below is painted afterwards, so it covers the band
						// on the selected row.
						bool bSelect = AppData.SearchInteger(apdat_.cruisePlan_, index) != -1;
						
						if (bSelect)
						{
							if (index == apdat_.cruisePlan_[0])
							{
								g.SetColor(Graphics.GetColorOfRGB(200, 255, 255));
							}
							else
							{
								g.SetColor(Graphics.GetColorOfRGB(200, 255, 200));
							}
					
							g.FillRect(x - 4, y - 3, ret[WNDRET_BOX_RIGHT] - 10 - (x - 4) + 1, 18);
						}
					}

					if (select_ == i)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
		
						g.FillRect(x - 4, y - 3, ret[WNDRET_BOX_RIGHT] - 10 - (x - 4) + 1, 18);
					}
					
					// Tap id 11 carries the row index in its low bits with bit 17 set, so the
					// index has to stay below 1 << 17 to be recovered.
					GameView.AddTouch(g, 11, x - 4, y - 3, ret[WNDRET_BOX_RIGHT] - 10 - (x - 4) + 1, 18, (1 << 17) | i);

					if (country == null)
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(LF("10,,+1"), "[設定を解除する]", x + 8, y);
					}
					else
					{
						apdat_.resCom_.DrawSeb(g, x - 4, y - 3, 101, country.island_);
						
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(LF("10,,+1"), country.name_, x + 28, y);
	
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						
						if (page_ == price)
						{
							int cost = 0;

							if (invest_.id_ == 0)
							{
								cost = country.GetFinanceIndustryCost();
							}
							else if (invest_.id_ == 1)
							{
								cost = country.GetResortIndustryCost();
							}
							
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
		
							// A cost is shown in red only when it is positive and above
							// save_.lngs[0]; a zero cost is never red.
							if (0 < cost && apdat_.save_.lngs[0] < cost)
							{
								g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
							}
							
							g.DrawString(LF("10,,+1"), YEN((long)cost), ret[WNDRET_BOX_RIGHT] - 10, y, 4);
						}
						else if (page_ == resort)
						{
							g.DrawString(LF("10,,+1"), country.resort_ + string.Empty, ret[WNDRET_BOX_RIGHT] - 70, y, 4);
							g.DrawString(LF("10,,+1"), YEN((long)country.finance_), ret[WNDRET_BOX_RIGHT] - 10, y, 4);
						}
						else if (page_ == resortFan)
						{
							g.DrawString(LF("10,,+1"), "" + country.GetFans(), ret[WNDRET_BOX_RIGHT] - 70, y, 4);
							g.DrawString(LF("10,,+1"), country.excursionGauge_ * 100 / country.excursionGaugeMax_ + "%", ret[WNDRET_BOX_RIGHT] - 10, y, 4);
						}
						else if (page_ == finance)
						{
							g.DrawString(LF("10,,+1"), "" + country.resort_, ret[WNDRET_BOX_RIGHT] - 70, y, 4);
							g.DrawString(LF("10,,+1"), country.excursionGauge_ * 100 / country.excursionGaugeMax_ + "%", ret[WNDRET_BOX_RIGHT] - 10, y, 4);
						}
						else if (page_ == finanserFan)
						{
							g.DrawString(LF("10,,+1"), "" + country.GetFans(), ret[WNDRET_BOX_RIGHT] - 70, y, 4);
							g.DrawString(LF("10,,+1"), YEN((long)country.finance_), ret[WNDRET_BOX_RIGHT] - 10, y, 4);
						}
					}
					
					// 選択中の国.
					if (select_ == i)
					{
						// The selection cursor is drawn after the row text, 10 px left of the row
						// start.
						apdat_.resCom_.seb[1].Draw(g, x - 10, y + 3, apdat_.resCom_.img, -1);
					}

					y += 20;
				}

				// コマンド.
				x = ret[WNDRET_BOX_LEFT] + 5;
				y = GetBoxFooterY(ret[WNDRET_BOX_BOTTOM]);
				
				// Each list type shows its own hint line in the footer; industry selection words
				// it by invest_.id_.
				if (type_ == TYPE_COUNTRY_LIST)
				{
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("決定キーで詳細を確認します", 120, y, 2);
				}
				else if (type_ == TYPE_INDUSTRY_SELECT)
				{
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));

					if (invest_.id_ == 0)
					{
						g.DrawString("決定キーで産業へ投資します", 120, y, 2);
					}
					else if (invest_.id_ == 1)
					{
						g.DrawString("決定キーで観光へ投資します", 120, y, 2);
					}
				}
				else if (type_ == TYPE_CRUISE_COUNTRY_SELECT)
				{					
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));

					g.DrawString("決定キーで変更します", 120, y, 2);
				}
			}
			else if (type_ == TYPE_PEOPLE)
			{
				// 住民の一覧.
				int[] ret = DrawWindow(g, 218, 186, "住民の一覧", 8, 8, 8, 80, WNDFLAG_BOX);

				// The resident list has no pages: DrawWindow gets no page arguments, and
				// scrollValue_ alone picks which residents are shown.
				int x = ret[WNDRET_BOX_LEFT] + 10;
				int y = GetBoxHeaderY(ret[WNDRET_BOX_TOP]);

				int seniL = ret[WNDRET_BOX_LEFT] + 2;
				int seniR = ret[WNDRET_BOX_RIGHT] - 3;

				// Four residents fit per screen, matching the fixed four iterations below.
				DrawScroll(g, ret, list1_.Length, 4, 0, -1);

				// 国.
				y = ret[WNDRET_BOX_TOP] + 7;
				
				// Empty slots after the end of list1_ are skipped with continue, which also skips
				// their separator, so y stops advancing once the list runs out.
				for (int i = 0; i < 4; i++)
				{
					int j = scrollValue_ + i;
					
					if (j >= list1_.Length)
					{
						continue;
					}

					Character character = apdat_.characters_[list1_[j]];

					// Integer division runs first, so the frame index steps by 3 every 5 ticks:
					// loopCounter_ 12 gives 12 / 5 * 3 = 6 before wrapping by the frame count.
					apdat_.DrawHuman(g, x + 10, y + 24, 7, loopCounter_ / 5 * 3 % apdat_.resBody_.seb[7].GetMaxFrame(), 1, character);
					
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(LF("10,,+1"), character.name_, x + 30, y);
					
					g.DrawString(LF("10,,+1"), YEN((long)character.GetMoney()), ret[WNDRET_BOX_RIGHT] - 10, y, 4);
					
					y += 16;
					
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(LF("10,,+1"), "ファン数", x + 30, y);

					int pw = ret[WNDRET_BOX_RIGHT] - 10 - 24;

					// The bar background is 60 px wide and ends at pw, where its end cap (frame 1
					// of sprite 66) is drawn.
					apdat_.DrawSeb(g, pw - 60, y, apdat_.resCom_.seb[66], apdat_.resCom_.img, 0, 1000, 1000, 60);
					apdat_.resCom_.DrawSeb(g, pw, y, 66, 1);

					if (character != null)
					{
						// The fill scales fan_ so that 98 or more gives the full width
						// TYPE_THEATER_DICTIONARY; with fan_ 49 the fill is half of it, and values
						// below zero leave no fill because w > 0 is required.
						int w = AppData.ClampMax(character.fan_ * TYPE_THEATER_DICTIONARY / 98, TYPE_THEATER_DICTIONARY);
					
						if (w > 0)
						{
							apdat_.DrawSeb(g, pw - 60 + 3, y + 3, apdat_.resCom_.seb[67], apdat_.resCom_.img, 0, 1000, 1000, w);
						}
					}

					apdat_.DrawNumImage(g, 71, character.fan_, ret[WNDRET_BOX_RIGHT] - 10, y + 1, 0, 4);
					
					y += 16;
					
					// 区切り.
					if (i < 3)
					{
						g.SetColor(Graphics.GetColorOfRGB(133, 207, 242));
						
						g.DrawLine(seniL, y, seniR, y, 1);
						
						y += 6;
					}
				}
			}
			else if (type_ == TYPE_INDUSTRY_RESULT)
			{
				// The result animation is drawn only while this form is the top form; otherwise
				// nothing is drawn.
				if (!apdat_.IsTopForm(this))
				{
					return;		
				}
				
				CountryData country = apdat_.GetIndustryCountry(invest_);

				int flags = WNDFLAG_BOX;

				int[] ret = DrawWindow(g, 205, 174, invest_.name_, 8, 24, 21, 80, flags);
				
				int x = ret[WNDRET_BOX_LEFT] + 10;
				int y = GetBoxHeaderY(ret[WNDRET_BOX_TOP]);
				
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(country.name_, 120, y, 2);

				// page_ selects which event resource from resEvents_ supplies the scene sprites.
				int eventId = eventIds_[page_];
				ResourceManager res = resEvents_[eventId];

				int rx = 31;
				int ry = ret[WNDRET_BOX_TOP] + 1 + 4;
				int rw = 178;
				int rh = 79;
				
				res.seb[0].DrawFrame(g, rx, ry , res.img, 0);
				
				// The scene is clipped 1 px inside the frame sprite drawn just above, so moving
				// layers stay inside its border.
				g.SetClip(rx + 1, ry + 1, rw - 1, rh - 1);
	
				// アニメ用の座標を変更.
				int dy1 = ry; 					
				int dy2 = ry;
				
				// value2_ sets the phase. In phase 0 the scene sits lower; in phase 1 both offsets
				// ease back to zero, driven by frame_ - 10; in phase 2 the scene stays at rest.
				if (value2_ == 0)
				{
					dy1 = ry + 18;
					dy2 = ry + TYPE_SORT_MENU;
				}
				else if (value2_ == 1)
				{
					dy1 = ry + Graph.Easing(18, 0, 5, frame_ - 10, TYPE_GUIDEBOOK);
					dy2 = ry + Graph.Easing(TYPE_SORT_MENU, 0, 5, frame_ - 10, TYPE_GUIDEBOOK);
				}
				
				int x2 = rx + rw / 2 + 9;
				int y2 = dy1 + rh - TYPE_CRUISE_COUNTRY_SELECT;

				int idx = frame_ % res.seb[4].GetMaxFrame();
				
				if (value2_ == 0)
				{
					res.DrawSeb(g, rx + rw / 2 - 67, dy1 + rh - 24, 4);
				
					res.DrawSeb(g, rx + rw / 2 + 25, dy1 + rh - TYPE_CRUISE_COUNTRY_SELECT, 6);
		
					// In phase 0 a speech balloon with value3_ shows from frame 20 to
					// TYPE_SPSET_LIST. Sprite 5 is drawn until frame 20, after which sprite 7
					// plays and stays on its last frame.
					if (20 <= frame_ && frame_ <= TYPE_SPSET_LIST)
					{
						apdat_.DrawFukidashi(g, x2, y2 - 30, value3_, frame_ - 20);
					}
					
					if (frame_ < 20)
					{
						res.DrawSeb(g, x2, y2, 5);
					}
					else
					{
						idx = AppData.ClampMax(frame_ - 20, res.seb[7].GetMaxFrame() - 1);
						
						res.DrawSeb(g, x2, y2, 7, idx);
					}
					
					// From frame 22 an icon rises above the figure, its height eased over frame_ -
					// 22.
					if (22 <= frame_)
					{
						idx = frame_ - 22;
						apdat_.DrawIcon(g, x2 - 8, y2 - 20 - Graph.Easing(0, TYPE_GUIDEBOOK, 20, idx, 100) - 8, TYPE_LODGING_GROUP_LIST);
					}
				}
				else if (value2_ == 1)
				{
					res.DrawSeb(g, rx + rw / 2 - 67, dy1 + rh - 24, 4);
				
					res.DrawSeb(g, x2, y2, 5);
				
					res.DrawSeb(g, rx + rw / 2 + 25, dy1 + rh - TYPE_CRUISE_COUNTRY_SELECT, 6);
				}
				else if (value2_ == 2)
				{
					idx = 0;
					
					// In phase 2 the scene layers animate only when value1_ is positive; otherwise
					// they stay on frame 0.
					if (value2_ == 2 && 0 < value1_)
					{
						idx = frame_ % res.seb[4].GetMaxFrame();
					}
					
					res.DrawSeb(g, rx + rw / 2 - 67, dy1 + rh - 24, 4, idx);
				
					res.DrawSeb(g, x2, y2, 5, idx);
				
					res.DrawSeb(g, rx + rw / 2 + 25, dy1 + rh - TYPE_CRUISE_COUNTRY_SELECT, 6, idx);
				}
				
				res.DrawSeb(g, rx + rw / 2, dy1 + rh, 2);
				res.DrawSeb(g, rx, dy2 + rh, 1);
		
				Character character1 = null;
				Character character2 = null;
				
				// Only residents with flag 64 count: the first one becomes character1, and
				// character2 ends up as the last later match, overwritten by each one after the
				// first.
				for (int i = 0; i < country.people_.Length; i++)
				{
					int index = country.people_[i];
					Character character = apdat_.characters_[index];
					
					if (character.Check(64))
					{
						if (character1 == null)
						{
							character1 = character;
						}
						else
						{
							character2 = character;
						}
					}
				}
	
				// The body animation sets for the two crowd groups change in phase 2: 9 and 12
				// when value1_ is zero or less, 21 and 24 when it is positive.
				int idx1 = 1;
				int idx2 = 4;
				
				if (value2_ == 2)
				{
					if (value1_ <= 0)
					{
						idx1 = 9;
						idx2 = 12;
					}
					else
					{
						idx1 = 21;
						idx2 = 24;
					}
				}

				// The crowd is drawn only when a flagged resident was found; its six figures
				// alternate between the two chosen residents.
				if (character1 != null)
				{
					idx = frame_ / AppData.BODY_PARAMS[idx1][1] % apdat_.resBody_.seb[idx1].GetMaxFrame();
					
					apdat_.DrawHuman(g, rx + 10, dy2 + rh - 1, idx1, idx, 1, character1);
					apdat_.DrawHuman(g, rx + 24, dy2 + rh - 1, idx1, idx, 1, character2);
					apdat_.DrawHuman(g, rx + TYPE_EXCURSION_RESULT, dy2 + rh + 5, idx1, idx, 1, character2);
				
					apdat_.DrawHuman(g, rx + rw - 16, dy2 + rh - 1, idx2, idx, 1, character1);
					apdat_.DrawHuman(g, rx + rw - 60, dy2 + rh, idx2, idx, 1, character2);
					apdat_.DrawHuman(g, rx + rw - TYPE_COUNTRY, dy2 + rh + 4, idx2, idx, 1, character1);
					
					if (value2_ == 2)
					{
						if (0 < value1_)
						{
							// Balloon 30 follows a gain and balloon 31 any other outcome.
							apdat_.DrawFukidashi(g, rx + rw - TYPE_SPSET_LIST, dy2 + rh - 1 - 25, 30, 0);
						}
						else
						{
							apdat_.DrawFukidashi(g, rx + rw - TYPE_SPSET_LIST, dy2 + rh - 1 - 25, 31, 0);
						}
					}
				}
	
				// サイコロ.
				if (value2_ == 1)
				{
					// In phase 1 sprite 105 from resGame_ eases downward with frame_, the fall
					// shown before the result.
					apdat_.resGame_.DrawSeb(g, x2, ry + Graph.Easing(-20, 80, 25, frame_, -100), 105, 0);
				}

				// The outcome sprite is 63 for no change and 62 otherwise; its frame follows
				// frame_ but is clamped to the last frame so it holds at the end.
				if (value2_ == 2 && 0 <= frame_)
				{
					if (value1_ == 0)
					{
						apdat_.resCom_.DrawSeb(g, x2, y + 76 - 4 + 12, 63, AppData.ClampMax(frame_, apdat_.resCom_.seb[63].GetMaxFrame() - 1));
					}
					else
					{
						apdat_.resCom_.DrawSeb(g, x2, y + 76 + 10, 62, AppData.ClampMax(frame_, apdat_.resCom_.seb[62].GetMaxFrame() - 1));
					}
				}
				
				y = ry + rh - 1;
				
				// クリッピング解除
				g.ClearClip();
				
				// 所得.
				y = ret[WNDRET_BOX_BOTTOM] - 18;

				string revenue = string.Empty;
				int income = 0;
				string incomeText = null;
				
				// An industry investment reports finance_ formatted as yen; a tourism investment
				// reports resort_ as a plain number.
				if (invest_.id_ == 0)
				{
					income = country.finance_;
					revenue = YEN((long)country.finance_);
					incomeText = "平均所得";
				}
				else if (invest_.id_ == 1)
				{
					income = country.resort_;
					revenue = country.resort_ + string.Empty;
					incomeText = "集客力";
				}

				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(LF(",+10"), incomeText, ret[WNDRET_BOX_LEFT] + 10 + 24, y, 2);

				// The value column ends 20 px further right for industry (160 against 140) to fit
				// the yen formatting.
				int cw = 140;
				
				if (invest_.id_ == 0)
				{
					cw = 160;
				}
				
				// The change animation runs in phase 2 from frame 1 when value1_ is non-zero.
				// Before TYPE_SPSET_LIST the "+value" text blinks, showing when idx % 14 is 6 or
				// more (8 of every 14 frames); it stays empty when value1_ is negative.
				if (value2_ == 2 && 1 <= frame_ && value1_ != 0)
				{
					idx = frame_ - 1;

					string val = string.Empty;
					
					if (0 < value1_)
					{
						val = "+" + (invest_.id_ == 0 ? YEN((long)value1_, string.Empty, false) : value1_ + string.Empty);
					}
					
					if (idx < TYPE_SPSET_LIST && (idx % 14) >= 6)
					{
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
						g.DrawString(val, cw + 10, y);
					}
					
					if (idx < TYPE_SPSET_LIST)
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(revenue, cw, y, 4);
					}
					else
					{
						// After the blink, a rolling counter plays inside a 12 px tall clip. The
						// old value rises by idx px while the new total starts 14 px below and
						// settles on the baseline; at idx 5 the old value is at y - 5 and the new
						// at y + 9.
						idx -= TYPE_SPSET_LIST;

						g.SetClip(0f, y, view_.GetGameWidth(), 12f);

						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(revenue, cw, y - idx, 4);

						string inc = string.Empty;

						if (invest_.id_ == 0)
						{
							inc = YEN((long)(income + value1_));
						}
						else
						{
							inc = (income + value1_) + string.Empty;
						}
						
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(inc, cw, y + (14 - idx > 0 ? 14 - idx : 0), 4);
						
						g.ClearClip();
					}
				}
				else
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(revenue, cw, y, 4);
				}

				// 結果.
				y = GetBoxFooterY(ret[WNDRET_BOX_BOTTOM]);

				// The footer waits for the animation: a no-effect message from frame 8, and after
				// a change the message from frame 55 and the prompt sprite from frame 61.
				if (value2_ == 2)
				{
					if (value1_ == 0)
					{
						if (frame_ >= 8)				
						{
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							g.DrawString("効果がありませんでした…", 120, y, 2);
					
							// Frame() is called on sprite 8 on each draw, just before it is drawn,
							// to step its animation.
							apdat_.resCom_.seb[8].Frame();
							apdat_.resCom_.seb[8].Draw(g, ret[WNDRET_BOX_RIGHT] - 5, ret[WNDRET_BOTTOM] - 5, apdat_.resCom_.img);
						}
					}
					else
					{
						if (frame_ >= 55)
						{
							string tempInvest = string.Empty;
							
							if (invest_.id_ == 0)
							{
								tempInvest = "所得平均がアップしました!!";
							}
							else if (invest_.id_ == 1)
							{
								tempInvest = "観光希望者が増えています!!";
							}
							
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							g.DrawString(tempInvest, 120, y, 2);
						}

						if (frame_ >= 61)
						{
							apdat_.resCom_.seb[8].Frame();
							apdat_.resCom_.seb[8].Draw(g, ret[WNDRET_BOX_RIGHT] - 5, ret[WNDRET_BOTTOM] - 5, apdat_.resCom_.img);
						}
					}
				}

				GameView.AddTouch(2);
			}
			else if (type_ == TYPE_EXCURSION_RESULT)
			{
				// Like the investment result, this screen draws nothing unless the form is on top.
				if (!apdat_.IsTopForm(this))
				{
					return;
				}
				
				apdat_.DrawWindow(g, 200, 170, 0, "観光結果");

				int common_window_left = 26;
				int common_window_right = 212;
				apdat_.DrawBox(g, common_window_left, TYPE_THEATER_DICTIONARY, common_window_right, 199);

				int wx = 26;
				int ww = 212;
				
				int eventId = eventIds_[page_];
				int wy = 100 - 44;
				
				
				// ブーケ.
				resEvents_[eventId].seb[0].DrawFrame(g, 29, wy + 2, resEvents_[eventId].img, frame2_);
				
				frame2_ = (frame2_ + 1) % resEvents_[eventId].seb[0].GetMaxFrame();
				
				// 風景.
				ResourceManager res = resEvents_[eventId];
				int x = 30;
				int y = wy + 2;
				int w = 178;
				int h = 79;
				
				g.SetClip(x, y, w, h);
				int idx = frame_ % res.seb[4].GetMaxFrame();
				
				res.DrawSeb(g, x + w / 2 - 67, y + h - 24, 4, idx);
				
				res.DrawSeb(g, x + w / 2 + 9, y + h - TYPE_CRUISE_COUNTRY_SELECT, 5, idx);
				
				res.DrawSeb(g, x + w / 2 + 25, y + h - TYPE_CRUISE_COUNTRY_SELECT, 6, idx);
					
				res.DrawSeb(g, x + w / 2, y + h, 2);
				res.DrawSeb(g, x, y + h, 1);
				
				// ary1_ holds the returning Human entries, and here list1_[i] is the horizontal
				// offset of the i-th one inside the scene. When list2_ is set, list2_[0] is the
				// index of the highlighted human and list2_[1] is its step counter.
				for (int i = 0; i < ary1_.Size(); i++)
				{
					Human human = (Human)ary1_.ElementAt(i);
					
					idx = frame_ % apdat_.resBody_.seb[7].GetMaxFrame();
					
					if (list2_ != null && list2_[0] == i)
					{
						idx = 0;
					}
					
					int px = x + list1_[i];
					int py = y + h - 1;
					// The marker position is kept in these variables as named: sy carries the
					// horizontal coordinate and sx the vertical one, 21 px above the feet.
					int sy = px;
					
					int sx = py - 21;
					
					// The marker bobs 1 px on walk frames 3 to 5 and 9 to 11 (idx / 3 equal to 1
					// or 3).
					if (idx / 3 == 1 || idx / 3 == 3)  
					{
						sx += 1;
					}

					if (list2_ == null || list2_[0] != i)
					{
						apdat_.DrawHuman(g, px, py, 7, idx, 1, human.GetCharacter());
					}
					else
					{
						int c = list2_[1];
						int param = 7;
						int sort = 0;
						
						// The highlighted human's pose follows the counter c: below 5 it keeps the
						// walk set on frame 0, from 5 to 14 it uses set 23, and from 15 on the set
						// named TYPE_INDUSTRY_RESULT, both on frame 1.
						if (c < (sort += 5))
						{
	
						}
						else if (c < (sort += 10))
						{
							param = 23;
							idx = 1;
						}
						else
						{
							param = TYPE_INDUSTRY_RESULT;
							idx = 1;
						}
						
						apdat_.DrawHuman(g, px, py, param, idx, 1, human.GetCharacter());
					}
					
					// A marker appears only for humans whose excursionResult_[1] is not -1; that
					// value also indexes excursionEventData_.
					if (human.excursionResult_ != null && human.excursionResult_[1] != -1)
					{
						if (list2_ == null || list2_[0] != i)
						{
							apdat_.resCom_.DrawSeb(g, sy, sx, 102, 0);
						}
						else
						{
							ExcursionEventData date = apdat_.excursionEventData_[human.excursionResult_[1]];
							
							int c = list2_[1];
							int t2 = 0;
							int sort = 0;
							
							// From c 15 the marker shifts 8 px left and 13 px down. From c 20
							// (sort reaches 20) it switches to frame 1 and the event icon rises up
							// to 30 px, clipped so it shows only above the marker.
							if (c < (sort += 5))
							{
								
							}
							else if (c < (sort += 10))
							{
								
							}
							else
							{
								sy -= 8;
								sx += 13;
							}
							
							sort += 5;
							
							if (c >= sort)
							{
								t2 = 1;
							}
							
							apdat_.resCom_.DrawSeb(g, sy, sx, 102, t2);
							
							if (c >= sort)
							{
								int sort2 = sx - 7;
								int sx2 = Graph.Easing(0, -30, 5, c - sort, 90);
								g.ClipRect(0, 0, 240, sort2, true);
								apdat_.DrawIcon(g, sy - 8, sort2 + sx2, date.icon_);
								g.PopClip();
							}
						}
					
						apdat_.resGame_.DrawSeb(g, sy, sx, 106, frame_ % apdat_.resGame_.seb[106].GetMaxFrame());
					}
				}
				
				for (int i = 0; i < ary2_.Size(); i++)
				{
					int[] resultTip = (int[])ary2_.ElementAt(i);
					// resultTip[8] is the tip amount; when sysSave_.ints[13] is 1 it is divided by
					// 100 before display.
					int sum = resultTip[8];
					
					if (apdat_.sysSave_.ints[13] == 1)
					{
						sum /= 100;
					}

					int flag_comma_length = -1;
					
					// flag_comma_length counts extra trailing zeros past the first two, up to 6,
					// and comma_length is how many characters to cut from the comma form. For
					// 35000: divisible by 100 and 1000 but not 10000, so flag 1 and cut 1 + 2 + 3
					// / 3 = 4, turning "35,000" into "35" followed by frame 1 of sprite 60.
					if (0 < sum)
					{
						int b = 100;
						
						for (int j = 0; j < 7; j++)
						{
							if (sum % b == 0)
							{
								flag_comma_length = j;
							}
							else
							{
								break;
							}
							
							b *= 10;
						}
					}
					
					int comma_length = 0;
					
					if (flag_comma_length != -1)
					{
						comma_length = flag_comma_length + 2 + (flag_comma_length + 2) / 3;
					}

					int jposWidth = 9;
					
					// The width is 9 px for the currency mark plus 8 px per digit of the
					// unformatted amount, so resultTip[5] marks the right end of the tip.
					jposWidth += java.lang.StringEx.Length("" + sum) * 8;

					int tipX = x + resultTip[5] - jposWidth;

					// The tip rises with resultTip[7] along an easing curve, then climbs 2 px more
					// per step after step 20.
					int tipY = y + h - 1 + resultTip[6] - Graph.Easing(2, 30, 4, resultTip[7], 100) - 2;
					
					if (resultTip[7] > 20)
					{
						tipY -= (resultTip[7] - 20) * 2;
					}

					// For languages other than ja-JP and en-US, the tip moves 9 px left and the
					// currency mark (frame 13) is drawn after the digits instead of frame 11 or 12
					// before them.
					if (Language.GetLanguageCode() != "ja-JP" && Language.GetLanguageCode() != "en-US")
					{
						tipX -= 9;
					}

					string value = AppData.CommaSeparate(sum);

					value = java.lang.StringEx.SubstringJ(value, 0, java.lang.StringEx.Length(value) - comma_length);

					if (Language.GetLanguageCode() != "ja-JP" && Language.GetLanguageCode() != "en-US")
					{
						apdat_.resCom_.seb[59].DrawFrame(g, tipX + jposWidth + 1, tipY, apdat_.resCom_.img, 13);
					}
					else
					{
						apdat_.resCom_.seb[59].DrawFrame(g, tipX, tipY, apdat_.resCom_.img, apdat_.sysSave_.ints[13] == 0 ? 11 : 12);
					}

					tipX += 9;
					
					bool flag_comma = false;
					
					// Each digit is drawn as a frame of sprite 59, found by subtracting
					// TYPE_OPEN_COUNTRY_SELECT from the character. A comma takes no width: it sets
					// a flag, and frame 10 is drawn 2 px left of the next digit.
					for (int g_index = 0; g_index < java.lang.StringEx.Length(value); g_index++)
					{
						char ch = java.lang.StringEx.CharAt(value, g_index);

						if (ch == ',')
						{
							flag_comma = true;

							continue;
						}

						apdat_.resCom_.seb[59].DrawFrame(g, tipX, tipY, apdat_.resCom_.img, ch - TYPE_OPEN_COUNTRY_SELECT);

						if (flag_comma)
						{
							apdat_.resCom_.seb[59].DrawFrame(g, tipX - 2, tipY, apdat_.resCom_.img, 10);
							
							flag_comma = false;
						}
						
						tipX += 8;
					}
					
					if (flag_comma_length != -1)
					{
						apdat_.resCom_.seb[60].DrawFrame(g, tipX, tipY, apdat_.resCom_.img, flag_comma_length);
					}
				}

				g.ClearClip();
				
				// 情報エリア.
				y = wy + 96;
				
				// Once the highlighted human's counter reaches 30, the info area shows that
				// human's gift. type_ 1 names an investment and type_ 0 an item, with the giver
				// drawn at the right.
				if (list2_ != null && list2_[1] >= 30)
				{
					Human human = (Human)ary1_.ElementAt(list2_[0]);
					
					ExcursionEventData date = apdat_.excursionEventData_[human.excursionResult_[1]];
					
					Character character = human.GetCharacter();
					
					int wy2 = 140;
					int h2 = TYPE_SPSET_LIST;
					
					apdat_.DrawBox(g, TYPE_SORT_MENU, wy2, 203, wy2 + h2, 8);
					
					apdat_.resCom_.seb[7].Draw(g, 3 + 163, wy2 + h2 - 2, apdat_.resCom_.img);
					
					y = wy2 + 7;
					
					if (date.type_ == 1)
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString2(LT("投資『<co=008000><0></co>』を", apdat_.investData_[date.item_].name_), 120, y, 2);
				
						y += 16;
				
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString("住民から貰いました。", 120, y, 2);
					}
					
					if (date.type_ == 0)
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString2(LT("ｱｲﾃﾑ『<co=008000><0></co>』を", apdat_.itemData_[date.item_].name_), 120, y, 2);
						
						y += 16;
						
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString("住民から貰いました。", 120, y, 2);
					}

					// A talk_ of -1 draws the plain figure; any other value picks a resident
					// portrait animated by loopCounter_.
					if (character.talk_ == -1)
					{
						apdat_.DrawHuman(g, 186, wy2 + h2 + 15, 0, 1, 1, character);
					}
					else
					{
						apdat_.DrawResident(g, 186, wy2 + h2 + 15, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), character.talk_);
					}

					apdat_.resCom_.seb[8].Frame();
					apdat_.resCom_.seb[8].Draw(g, 191, wy2 + h2 - 7, apdat_.resCom_.img);
				}
				else if (value2_ == 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString("観光客が帰って来ました", 120, y, 2);
					
					y += 20;
					
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("チップ合計", 50, y);

					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString2(YEN((long)value1_), 190, y, 4);
				}
				else if (value2_ == 1)
				{
					y -= 7;
					
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString("今回の観光結果", 120, y, 2);
					
					y += 20;
					
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("アイテム", wx + 10, y);

					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					// list3_[0] is shown as the item count and list3_[1] as the
					// investment-document count.
					g.DrawString(LT("<0>個", (long)list3_[0]), 115, y, 4);
					
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("投資書", 125, y);

					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(LT("<0>枚", (long)list3_[1]), ww - 10, y, 4);
					
					y += 16;
					
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("チップ合計", wx + 10, y);
					
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString2(YEN((long)value1_), ww - 10, y, 4);
					
					apdat_.resCom_.seb[8].Frame();
					apdat_.resCom_.seb[8].Draw(g, 3 + 180 + 20, wy + 145, apdat_.resCom_.img);
				}

				GameView.AddTouch(2);
			}
			else
			{
				// Every other type_ is drawn by _draw3_2.
				_draw3_2(g);
			}
		}
	}
}
