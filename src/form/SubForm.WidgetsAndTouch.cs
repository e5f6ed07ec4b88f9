/*
 * Adds list, menu and gauge drawing and touch handling to a form that keeps its selected row in
 * select_ and its first visible row in scrollValue_. Key handlers (ScrollControl, FrameMenu) move
 * select_, and ScrollUpdate then shifts scrollValue_ so the selection stays in view. The drawing
 * routines read both fields to place rows and register touch areas. Touch components later read
 * and write the same fields through GetTouchValue and SetTouchValue, matched on the upper 16 bits
 * of the touch type. FrameMenu needs menus_ filled through AddMenu first, and it steps frame_ up
 * to 3, which DrawMenu uses to grow the panel in thirds.
 */
using System;
using java.lang;
using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.unity.form;

namespace form 
{
	public partial class SubForm :MyFormBase
	{
		/// <summary>
		/// Moves select_ with wraparound on one of two repeat keys. A count of zero or less returns
		/// before the modulo, which would otherwise divide by zero.
		/// </summary>
		private void  ScrollControl(int  count, int  showMax) 
		{	
			if(count <= 0) 
			{
				return;
			}
			if(canvas_.CheckKeyRepeat(131072)) 
			{
				// Adding count before the modulo keeps the result non-negative, so with 5 rows going
				// up from 0 gives (0-1+5)%5 = 4.
				select_ = (select_ - 1 + count) % count;
			} 
			else if(canvas_.CheckKeyRepeat(524288)) 
			{
				// Going down from the last row wraps to the first: with 5 rows, (4+1)%5 = 0.
				select_ = (select_ + 1) % count;
			}
			// Runs even when no key was pressed, so a select_ changed by touch is also brought
			// into view.
			ScrollUpdate(count, showMax);
		}
		public void  ScrollUpdate(int  num, int  showMax) 
		{
			ScrollUpdate(num, showMax, select_);
		}
		/// <summary>
		/// Keeps value inside the window [scrollValue_, scrollValue_+showMax). Example: with
		/// showMax 4, scrollValue_ 0 and value 6, scrollValue_ becomes 6-3 = 3, which shows rows 3
		/// to 6.
		/// </summary>
		public void  ScrollUpdate(int  num, int  showMax, int  value) 
		{
			if(num <= 0) 
			{
				return;
			}
			if(value >= scrollValue_ + showMax) 
			{
				scrollValue_ = value - (showMax - 1);
			}
			// A selection above the window becomes the first visible row.
			if(value < scrollValue_) 
			{
				scrollValue_ = value;
			}
			// Pulls the window back so it does not end past the last row. With num 5, showMax 4
			// and scrollValue_ 3, it steps to 2 and then to 1, since 5 < 5 fails. When num is
			// below showMax, the window goes to 0.
			while(scrollValue_ > 0 && num < scrollValue_ + showMax) 
			{
				scrollValue_--;
			}
		}
		/// <summary>
		/// Registers a touch strip 3 pixels wide just right of the window box, as tall as the box
		/// minus 2 plus expand. The option carries count, showMax and the touch type that the strip
		/// reports, while 262144 ties it to scrollValue_ in GetTouchValue.
		/// </summary>
		private void  DrawScroll(bririlin.unity.ui.Graphics  g, int[]  wnd, int  count, int  showMax, int  expand = 0, int  selectValueType = 131072) 
		{
			surface.GameView.AddTouch(g, 12, wnd[MyFormBase.WNDRET_BOX_RIGHT] + 2, wnd[MyFormBase.WNDRET_BOX_TOP] + 1, 3, wnd[MyFormBase.WNDRET_BOX_BOTTOM] - wnd[MyFormBase.WNDRET_BOX_TOP] - 2 + expand, 262144, bririlin.unity.surface.TouchOption.Create(new int[] { count, showMax, selectValueType }));
		}
		/// <summary>
		/// The bar spans the box with a 3-pixel inset on each side.
		/// </summary>
		private void  DrawHorizontalScroll(bririlin.unity.ui.Graphics  g, int[]  wnd, int  y, int  count, int  showMax) 
		{
			// The maximum passed is count - 1, the last row index, and not the row count.
			apdat_.DrawHorizontallScroll(g, wnd[MyFormBase.WNDRET_BOX_LEFT] + 3, y, wnd[MyFormBase.WNDRET_BOX_RIGHT] - 3 - (wnd[MyFormBase.WNDRET_BOX_LEFT] + 3), 3, scrollValue_, count - 1, showMax);
		}
		/// <summary>
		/// Appends a {menuId, state} pair by copying into an array one longer. A null menus_ starts
		/// as empty, and the call order sets the row order that select_ indexes.
		/// </summary>
		private void  AddMenu(int  menuId, int  state)
		{
			if(menus_ == null) 
			{
				menus_ = new int[0][];
			}
			int[][]  out_t = new int[menus_.Length + 1][];
			if(menus_.Length > 0) 
			{
				JSystem.Arraycopy(menus_, 0, out_t, 0, menus_.Length);
			}
			out_t[out_t.Length - 1] = new int[] { menuId, state };
			menus_ = out_t;
		}
		private void  DrawMenu(bririlin.unity.ui.Graphics  g, int  type) 
		{
			DrawMenu(g, type, true);
		}
		/// <summary>
		/// Each row is 25 high, plus 3 for the border, and type 0..2 picks the width. If the panel
		/// would cross the right or bottom game edge, bx or by shifts it back relative to the
		/// graphics origin. Example: origin X 200, width 82, game width 240 gives bx = 240-82-200 =
		/// -42.
		/// </summary>
		private void  DrawMenu(bririlin.unity.ui.Graphics  g, int  type, bool  cursor) 
		{
			int  menuHeight = 25;
			int  height = menuHeight * menus_.Length + 3;
			int[]  width = new int[] { 82, 75, 42 };
			int  menuWidth = width[type];
			int  bx = 0;
			int  by = 0;
			if(g.GetOriginX() + menuWidth > view_.GetGameWidth()) 
			{
				bx = view_.GetGameWidth() - menuWidth - g.GetOriginX();
			}
			if(g.GetOriginY() + height > view_.GetGameHeight()) 
			{
				by = view_.GetGameHeight() - height - g.GetOriginY();
			}
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 12, 95));
			// frame_ runs 0..3, so the outlines grow in thirds and reach full size at 3.
			g.DrawRect(bx, by, menuWidth * frame_ / 3, height * frame_ / 3);
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(139, 191, 243));
			g.DrawRect(bx, by, (menuWidth - 1) * frame_ / 3, (height - 1) * frame_ / 3);
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(100, 152, 210));
			g.DrawRect(bx, by, (menuWidth - 1) * frame_ / 3, 0.0f);
			for(int  i = 0;i < menus_.Length;i++) 
			{
				int[]  menu = menus_[i];
				int  scale = 1000 * frame_ / 3;
				// The sprite frames come in pairs per type: type*2 for a plain row and +1 for the
				// selected row.
				int  index = type * 2;
				if(i == select_) 
				{
					index++;
				}
				apdat_.DrawSeb(g, bx + 1, by + 1 + menuHeight * i, apdat_.resCom_.seb[26], apdat_.resCom_.img, index, scale, scale);
				int  subX = bx + 10;
				if(type == 0) 
				{
					subX += 10;
				}
				int  subY = by + 5 + menuHeight * i;
				int  textX = 0;
				int  textY = subY + 3;
				// Type 2 forms draw an icon per menu id and anchored text, and register touch id
				// 8. Other forms register id 9. Both register value 131072|i, which SetTouchValue
				// maps to select_ after masking.
				if(type_ == 2) 
				{
					// Ids not listed keep icon 0, the same as id 9.
					int  iconIndex = 0;
					int  icon = menu[0];
					if(icon == 9) 
					{
						iconIndex = 0;
					}
					if(icon == 27) 
					{
						iconIndex = 1;
					}
					if(icon == 14) 
					{
						iconIndex = 2;
					}
					if(icon == 28) 
					{
						iconIndex = 3;
					}
					if(icon == 15) 
					{
						iconIndex = 4;
					}
					if(icon == 10) 
					{
						iconIndex = 5;
					}
					if(icon == 0) 
					{
						iconIndex = 6;
					}
					// Language codes other than the two listed use sprite set 131. Those two
					// choose set 15 or 129 by sysSave_.ints[13].
					if(Language.GetLanguageCode() != "ja-JP" && Language.GetLanguageCode() != "en-US") 
					{
						apdat_.DrawSebScale(g, subX - 16, subY - (i == select_ ? 1 : 0), apdat_.resCom_.seb[131], iconIndex, 19, 19);
					} 
					else 
					{
						apdat_.DrawSebScale(g, subX - 16, subY - (i == select_ ? 1 : 0), apdat_.resCom_.seb[apdat_.sysSave_.ints[13] == 0 ? 15 : 129], iconIndex, 19, 19);
					}
					textX = bx + menuWidth / 2 + 9;
					surface.GameView.AddTouch(g, 8, bx, by + menuHeight * i, menuWidth, menuHeight, 131072 | i);
				} 
				else 
				{
					if(type_ == 14) 
					{
						textX = subX - 4;
					} 
					else if(type_ == 36) 
					{
						textX = subX - 6;
					} 
					else 
					{
						textX = subX;
					}
					surface.GameView.AddTouch(g, 9, bx, by + menuHeight * i, menuWidth, menuHeight, 131072 | i);
				}
				// The selected row's text is raised 1 pixel, like its icon.
				if(i == select_) 
				{
					textY--;
				}
				// State 0 draws in the blue shade and any other state in black.
				if(menu[1] == 0) 
				{
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(56, 140, 207));
				} 
				else 
				{
					g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
				}
				if(type_ == 2) 
				{
					g.DrawString(LF("11,,+0.5"), MENU_STR[menu[0]], textX, textY, 2);
				} 
				else 
				{
					g.DrawString(LF("11,,+0.5"), MENU_STR[menu[0]], textX, textY);
				}
				// Each loop below stops as soon as newFlag turns true, so one flagged entry marks
				// the row. Entries are overwritten only while the flag is still false.
				int  selectType = menu[0];
				bool  newFlag = false;
				if(selectType == 9) 
				{
					for(int  n = 0;n < apdat_.chipModels_.Length && !newFlag;n++) 
					{
						if(apdat_.chipModels_[n] != null) 
						{
							newFlag = apdat_.chipModels_[n].new_;
						}
					}
				}
				if(selectType == 13) 
				{
					for(int  j = 0;j < apdat_.characters_.Length && !newFlag;j++) 
					{
						if(apdat_.characters_[j] != null && apdat_.characters_[j].CheckNormalCustomer()) 
						{
							newFlag = apdat_.characters_[j].new_;
						}
					}
				}
				if(selectType == 14) 
				{
					for(int  k = 0;k < apdat_.itemData_.Length && !newFlag;k++) 
					{
						if(apdat_.itemData_[k] != null) 
						{
							newFlag = apdat_.itemData_[k].new_ && apdat_.itemData_[k].saleNum_ > 0;
						}
					}
				}
				if(selectType == 15) 
				{
					for(int  m = 0;m < apdat_.investData_.Length && !newFlag;m++) 
					{
						if(apdat_.investData_[m] != null) 
						{
							newFlag = apdat_.investData_[m].new_;
						}
					}
				}
				if(selectType == 10 || selectType == 21) 
				{
					for(int  i1 = 0;i1 < apdat_.bonusData_.Length && !newFlag;i1++) 
					{
						if(apdat_.bonusData_[i1] != null && apdat_.bonusData_[i1].type_ == 1) 
						{
							newFlag = apdat_.bonusData_[i1].new_;
						}
					}
				}
				// Only while chipModels_[138] has state 1, ids 10 and 31 are also flagged when any
				// category 8 item has a 1 at its own index in sysSave_.bins[7].
				if(apdat_.chipModels_[138].state_ == 1) 
				{
					if(selectType == 10 || selectType == 31) 
					{
						for(int  itemIndex = 0;itemIndex < apdat_.itemData_.Length && !newFlag;itemIndex++) 
						{
							if(apdat_.itemData_[itemIndex] == null || apdat_.itemData_[itemIndex].category_ != 8) 
							{
								
							}
							else 
							{
								newFlag = apdat_.sysSave_.bins[7][itemIndex] == 1;
							}
						}
					}
				}
				if(newFlag) 
				{
					apdat_.resCom_.DrawSeb(g, subX - 18, subY - 1, 45);
				}
				// The cursor is drawn only when cursor is set and this form is on top. Panels with
				// bx < 120 place it right of the panel, and others place it at the left with
				// sprite 1.
				if(i == select_ && cursor && apdat_.IsTopForm(this)) 
				{
					int  extraX = 0;
					if(type == 2) 
					{
						extraX = 3;
					}
					if(bx < 120) 
					{
						apdat_.resCom_.seb[0].Draw(g, bx + 1 + menuWidth + 1 + extraX, by + 5 + menuHeight * i + 8, apdat_.resCom_.img, -1);
					} 
					else 
					{
						apdat_.resCom_.seb[1].Draw(g, bx - 2, by + 5 + menuHeight * i + 8, apdat_.resCom_.img, -1);
					}
				}
			}
		}
		private int[]  FrameMenu() 
		{
			return FrameMenu(-1);
		}
		/// <summary>
		/// Called once per frame while the menu is open. It returns the chosen {menuId, state} pair
		/// on confirm, and null otherwise. On cancel it stores backResult in result_ and pops the
		/// form. menus_ must hold at least one entry, because the modulo divides by its length.
		/// </summary>
		private int[]  FrameMenu(int  backResult) 
		{
			frame_++;
			if(frame_ > 3) 
			{
				frame_ = 3;
			}
			formMan_.DrawAllForms();
			if(canvas_.CheckKeyRepeat(131072)) 
			{
				// With 3 items, going up from 0 gives (0+3-1)%3 = 2.
				select_ = (select_ + menus_.Length - 1) % menus_.Length;
			}
			if(canvas_.CheckKeyRepeat(524288)) 
			{
				select_ = (select_ + 1) % menus_.Length;
			}
			// Forms of type 2, 3 and 4 also accept a second confirm key and a second cancel key.
			if(canvas_.CheckKeyPulse(1048576) || ((type_ == 2 || type_ == 4 || type_ == 3) && canvas_.CheckKeyPulse(262144))) 
			{
				// The panel is forced to full size and redrawn before the choice is returned.
				frame_ = 3;
				formMan_.DrawAllForms();
				return menus_[select_];
			}
			else if(apdat_.IsPushSoftLabel(3) || ((type_ == 2 || type_ == 4 || type_ == 3) && canvas_.CheckKeyPulse(65536))) 
			{
				result_ = backResult;
				Pop();
			} 
			return null;
		}
		/// <summary>
		/// Maps index through eventIds_ to a resource slot. Only when that slot is empty, it
		/// disposes and clears every slot, so at most one event set stays loaded, then loads the
		/// files for slot i. It also resets frame_ and eventAnim_. A repeat call for the loaded
		/// slot does nothing.
		/// </summary>
		private void  SetEvent(int  index) 
		{
			int  i = eventIds_[index];
			if(resEvents_[i] == null) 
			{
				for(int  j = 0;j < resEvents_.Length;j++) 
				{
					if(resEvents_[j] != null) 
					{
						resEvents_[j].Dispose();
					}
					resEvents_[j] = null;
				}
				resEvents_[i] = new ResourceManager("img" + i + ".inf", "seb" + i + ".inf", null, null, null, null, null);
				resEvents_[i].Load(bririlin.unity.io.RecordStore.ReadRecord(1, 3), 3);
				frame_ = 0;
				if(eventAnim_ != null) 
				{
					for(int  k = 0;k < eventAnim_.Length;k++) 
					{
						eventAnim_[k] = 0;
					}
				}
				// For the listed form types, slot 1 sets jingle_ 6 and slots 0, 2 and 3 set 5.
				// Other slots leave jingle_ unchanged.
				if(type_ == 17 || type_ == 29 || type_ == 41 || type_ == TYPE_NEW_DANCE || type_ == 5) 
				{
					if(i == 0) 
					{
						jingle_ = 5;
					}
					if(i == 1) 
					{
						jingle_ = 6;
					}
					if(i == 2) 
					{
						jingle_ = 5;
					}
					if(i == 3) 
					{
						jingle_ = 5;
					}
				}
			}
		}

		/// <summary>
		/// The field is 6 pixels per digit plus 2, so fig 3 gives w = 20. When active outside input
		/// mode, a bar 22 wide sits behind the whole field. In input mode only the digit cell
		/// inputFig_ places from the right is filled, and four frames of sprite 22 are drawn around
		/// the field and that digit, but only when this form is on top.
		/// </summary>
		public void  DrawInputValue(bririlin.unity.ui.Graphics  g, int  right, int  top, int  value, bool  inputMode, bool  active, int  color, int  fig) 
		{
			g.SetColor(main.AppData.COLOR_SELECT_BG);
			int  w = 6 * fig + 2;
			if(active) 
			{
				if(!inputMode) 
				{
					g.FillRect(right - w - 1, top - 1, w + 2, 14.0f);
				} 
				else 
				{
					g.SetColor(main.AppData.COLOR_SELECT_BG);
					g.FillRect(right - 6 - inputFig_ * 6 - 1, top, 6.0f, 12.0f);
					if(apdat_.IsTopForm(this)) 
					{
						apdat_.resCom_.seb[22].DrawFrame(g, right - (w + 10) + 5, top + 4 - 1, apdat_.resCom_.img, 0, -1);
						apdat_.resCom_.seb[22].DrawFrame(g, right + 1, top + 4 - 1, apdat_.resCom_.img, 1, -1);
						apdat_.resCom_.seb[22].DrawFrame(g, right - 7 - inputFig_ * 6, top - 4 - 1, apdat_.resCom_.img, 2, -1);
						apdat_.resCom_.seb[22].DrawFrame(g, right - 7 - inputFig_ * 6, top + 12 + 3 - 1, apdat_.resCom_.img, 3, -1);
					}
				}
			}
			g.SetColor(color);
			g.DrawString(JString.ValueOf(value), right, top, 4);
		}
		public bool  IsMenu() 
		{
			return type_ == 2 || type_ == 4 || type_ == 14 || type_ == 3 || type_ == 36;
		}
		/// <summary>
		/// A header sits 16 pixels above the box top and a footer 4 pixels below its bottom.
		/// </summary>
		public static int  GetBoxHeaderY(int  boxTop) 
		{
			return boxTop - 16;
		}
		public static int  GetBoxFooterY(int  boxBottom) 
		{
			return boxBottom + 4;
		}
		public int[]  DrawCommand(bririlin.unity.ui.Graphics  g, string  str, int  x, int  y, bool  active, bool  cursor) 
		{
			return DrawCommand(g, str, x, y, 0, active, 1, cursor);
		}
		public int[]  DrawCommand(bririlin.unity.ui.Graphics  g, string  str, int  x, int  y, int  anchor, bool  active, bool  cursor) 
		{
			return DrawCommand(g, str, x, y, anchor, active, 1, cursor);
		}
		/// <summary>
		/// Forwards to apdat_.DrawCommand with this form and loopCounter_. The shorter overloads
		/// default the anchor to 0 and the margin to 1.
		/// </summary>
		public int[]  DrawCommand(bririlin.unity.ui.Graphics  g, string  str, int  x, int  y, int  anchor, bool  active, int  margin, bool  cursor) 
		{
			return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
		}
		public int[]  DrawCommand(bririlin.unity.ui.Graphics  g, string  str, int  x, int  y, int  w, int  anchor, bool  active, bool  cursor) 
		{
			return apdat_.DrawCommand(g, str, x, y, w, anchor, active, cursor, this, loopCounter_);
		}
		private void  DrawMeter(bririlin.unity.ui.Graphics  g, int  x, int  y, int  value, int  max) 
		{
			DrawMeter(g, x, y, value, max, 40, false);
		}
		private void  DrawMeter(bririlin.unity.ui.Graphics  g, int  x, int  y, int  value, int  max, int  scaleNum) 
		{
			DrawMeter(g, x, y, value, max, scaleNum, false);
		}
		/// <summary>
		/// Draws scaleNum ticks 2 pixels apart, each worth bar = max/scaleNum, so max must be at
		/// least scaleNum or bar is 0. Each tick fills count*4/bar pixels from the bottom, capped
		/// at 4. Example: max 100 and scaleNum 40 give bar 2, and value 5 fills ticks of 4, 4 and 2
		/// pixels. With rev set, the ticks start at the right end and step left.
		/// </summary>
		private void  DrawMeter(bririlin.unity.ui.Graphics  g, int  x, int  y, int  value, int  max, int  scaleNum, bool  rev) 
		{
			value = main.AppData.Clamp(value, 0, max);
			// The shift by 28 is added back in every rectangle below, so drawing starts at the
			// given x.
			x -= 28;
			y -= 2;
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
			g.FillRect(x + 28, y + 2, scaleNum * 2 + 3, 8.0f);
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(64, 64, 64));
			g.FillRect(x + 29, y + 3, scaleNum * 2 + 1, 6.0f);
			int  bar = max / scaleNum;
			int  count = value;
			int  pos = x + 30;
			if(rev) 
			{
				pos += (scaleNum - 1) * 2;
			}
			for(int  index = 0;index < scaleNum;index++) 
			{
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(32, 32, 32));
				g.FillRect(pos, y + 4, 1.0f, 4.0f);
				int  temp = main.AppData.ClampMax(count * 4 / bar, 4);
				if(temp > 0) 
				{
					g.SetColor(main.AppData.COLOR_COMMAND_BG);
					g.FillRect(pos, y + 4 + 4 - temp, 1.0f, temp);
				}
				count -= bar;
				if(rev) 
				{
					pos -= 2;
				} 
				else 
				{
					pos += 2;
				}
			}
		}
		public override bool  CheckMainWindow() 
		{
			return false;
		}
		/// <summary>
		/// Masking off the low 16 bits lets a value such as 131072|i match its type.
		/// </summary>
		public override int  GetTouchValue(int  type, int  index) 
		{
			type = (int)(type & 4294901760L);
			switch(type) 
			{
			case 131072:
				return select_;
			case 262144:
				return scrollValue_;
			case 327680:
				return buildCategory_;
			}
			return base.GetTouchValue(type, index);
		}
		public override void  SetTouchValue(int  type, int  value) 
		{
			type = (int)(type & 4294901760L);
			switch(type) 
			{
			case 131072:
				select_ = value;
				break;
			case 262144:
				scrollValue_ = value;
				break;
			case 327680:
				buildCategory_ = value;
				break;
			case 917504:
				main.Main.QRCode = true;
				GameDefines.canclickbutton = true;
				// A non-zero orientation is saved in nowScreen before switching to 0.
				if (app_.GetOrientation() != 0)
				{
					GameDefines.nowScreen = app_.GetOrientation();
					app_.SetOrientation(0);
				}
				break;
			case 983040:
				// The click report runs on its own thread so the network call does not block the
				// game while the browser opens.
				// isclick is 0 on the first click ever and 1 after that, because the key is stored
				// on the first click.
				clickState_ = 0;
				if (UnityEngine.PlayerPrefs.HasKey("isclick"))
				{
					clickState_ = 1;
				}
				else
				{
					UnityEngine.PlayerPrefs.SetInt("isclick", 1);
				}
				JThread t = new JThread(new System.Threading.ThreadStart(this.OnClick));
				t.Start();
				UnityEngine.Application.OpenURL(GameDefines.ButtonsURL_SeltSite);
				break;	
			default:
				base.SetTouchValue(type, value);
				break;
			}
		}
		/// <summary>
		/// Set on the touch path before the worker thread starts, and read once by OnClick.
		/// </summary>
		private int clickState_;
		/// <summary>
		/// Builds a query from the channel, game id, player id, fixed button 0 and click state,
		/// appends it to the configured base URL and sends it. Any exception is logged as a warning
		/// and swallowed, so the thread ends quietly.
		/// </summary>
		private void OnClick()
		{
			try
			{
				int isClick = clickState_;
				
				string channelId = "&channel=" + ThirdPartyPlatform.ChannelId;
				string pId = "&pid=" + GameDefines.GAME_ID;
				string roleId = "&roleid=" + Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID;
				string buttonId = "&buttonid=" + 0;
				string isClickUrl = "&isclick=" + isClick;
				
				bririlin.unity.io.Http.Connect(cfg.MyConfig.URL_SITECLICK + pId + channelId + roleId + buttonId + isClickUrl, null, false);
			}
			catch(Exception ex)
			{
				UnityEngine.Debug.LogWarning(ex);
			}
		}
		/// <summary>
		/// Only type 15 forms handle events here, and all other types return true. A tab touch (id
		/// 3 with the category type) of event type 1 or 2 yields the distance to the touched
		/// category. Id 18 on event type 5 only adds an effect, moving left for value 16 and right
		/// otherwise.
		/// </summary>
		public override bool  OnTouchEvent(bririlin.unity.surface.TouchEvent  e) 
		{
			bririlin.unity.surface.TouchComponent  source = e.component;
			if(type_ == 15) 
			{
				bool  ret = true;
				int  diff = 0;
				switch(source.id) 
				{
				case 3:
					if((source.value & 4294901760) != 327680) 
					{
						break;
					}
					if(e.type == 1 || e.type == 2) 
					{
						diff = (source.value & 65535) - buildCategory_;
					}
					ret = false;
					break;
				case 18:
					if(e.type == 5) 
					{
						surface.TouchEffect  effect = view_.AddEffect(0, source.paintX, source.paintY, source.value == 16 ? 2 : 3, source);
						if(source.value == 16) 
						{
							effect.vx_ = -10;
						} 
						else 
						{
							effect.vx_ = 10;
						}
						ret = false;
					}
					break;
				}
				if(diff != 0) 
				{
					int  valueBef = buildCategory_;
					// Wraps over three categories: from 0 with diff -1, (0-1+3)%3 = 2.
					// scrollMaximum_ counts two entries per row, so 5 entries give (5+1)/2-1 = 2.
					buildCategory_ = (buildCategory_ + diff + 3) % 3;
					scrollMaximum_ = (buildList_[buildCategory_].Length + 1) / 2 - 1;
					scrollValue_ = 0;
					select_ = 0;
					if(valueBef != buildCategory_) 
					{
						// Runs only when the category really changed. The left label is label 15
						// if the new first entry is not -1 and its chip passes Check(16), and the
						// configured label otherwise.
						if(select_ < buildList_[buildCategory_].Length && buildList_[buildCategory_][select_][0] != -1 && apdat_.chipModels_[buildList_[buildCategory_][select_][1]].Check(16)) 
						{
							SetSoftLabel(main.AppData.softLabels_[15], main.AppData.softLabels_[configData_[type_][1]], null, null);
						} 
						else 
						{
							SetSoftLabel(main.AppData.softLabels_[configData_[type_][0]], main.AppData.softLabels_[configData_[type_][1]], null, null);
						}
					}
					// The highlight effect goes on the new category's tab only if that tab is
					// registered.
					bririlin.unity.surface.TouchComponent  component = view_.GetComponent(3, 327680 | buildCategory_);
					if(component != null) 
					{
						view_.AddEffect(1, component.paintX, component.paintY, -1, component);
					}
				}
				return ret;
			}
			return true;
		}
		public override int  GetHashCode() 
		{
			return base.GetHashCode();
		}
	}
}
