/*
 * Moves the cursor or camera each frame, draws the top and bottom status bars, and queues
 * depth-sorted sprites for the maps. MoveCursor turns direction keys, edge-of-screen touches
 * during a build drag, or leftover touch fling speed into a cursor or camera step; the cursor
 * lives in apdat_.save_.ints[4] and [5]. The two bar methods draw the date, clock, season icon,
 * money and port status through apdat_'s sprite helpers, the bottom bar inside a
 * BeginTempRender/EndTempRender pair. MakeZObjects walks each non-null map and hands its chips,
 * speech bubbles, human sprites and markers to apdat_.InsertGameObject with a depth key, after
 * testing them against the screen.
 */
using java.lang;
using bririlin.unity.graph;
using bririlin.unity.m3d4;
using bririlin.unity.math;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using data;
namespace form
{
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// Same as MoveCursor(true), so the direction keys are read.
		/// </summary>
		public bool MoveCursor()
		{
			return MoveCursor(true);
		}
		/// <summary>
		/// With key false only touch edge-drag and fling inertia can move anything. Returns true
		/// when the cursor cell changed, and also on every frame where fling inertia was applied.
		/// </summary>
		public bool MoveCursor(bool key)
		{
			int deltaCamX_ = 0;
			int deltaCamY_ = 0;
			int cursorAcceleration_;
			int cameraAcceleration_;
			// Step sizes grow the longer movement continues, since cursorPressCnt_ counts
			// consecutive moving frames. For example, on the 5th frame of a hold the cursor steps
			// 6 and a diagonal camera step is 8 across.
			if (cursorPressCnt_ <= 3)
			{
				cursorAcceleration_ = 3;
				cameraAcceleration_ = 4;
			}
			else
			{
				if (cursorPressCnt_ <= 20)
				{
					cursorAcceleration_ = 6;
					cameraAcceleration_ = 8;
				}
				else
				{
					cursorAcceleration_ = 12;
					cameraAcceleration_ = 10;
				}
			}
			bool checkStateU_ = key && canvas_.CheckKeyState(131072);
			bool checkStateD_ = key && canvas_.CheckKeyState(524288);
			bool checkStateL_ = key && canvas_.CheckKeyState(65536);
			bool checkStateR_ = key && canvas_.CheckKeyState(262144);
			bool buildDrag_ = false;
			// Touch edge scrolling is used only when no key is down, only in the cursor-driven
			// states listed, during a first touch, and only for a build drag rather than track
			// building.
			if (!checkStateU_ && !checkStateD_ && !checkStateL_ && !checkStateR_)
			{
				if (state_ == 6 || state_ == 1 || state_ == 2 || state_ == 3 || state_ == 7 || state_ == 4)
				{
					if (view_.CheckFirstTouch(17))
					{
						if (!isBuildTrack_)
						{
							if (touchBuildDrag_)
							{
								int px = view_.lastTouchX;
								int py = view_.lastTouchY;
								int mapW = VIEW_W;
								// The map area leaves out the bottom info bar. A touch within 48
								// px of the top, or within 24 px of the left, right or map-bottom
								// edge, counts as that direction, and a corner touch gives a
								// diagonal.
								int mapH = VIEW_H - GameForm.BOTTOM_INFO_BAR;
								if (py < 48)
								{
									checkStateU_ = true;
								}
								if (px > 0 + mapW - 24)
								{
									checkStateR_ = true;
								}
								if (py > VIEW_Y + mapH - 24)
								{
									checkStateD_ = true;
								}
								if (px < 24)
								{
									checkStateL_ = true;
								}
								// buildDrag_ sends the step to the clamped cursor-plus-camera
								// branch below instead of SetCursor.
								buildDrag_ = checkStateU_ || checkStateR_ || checkStateD_ || checkStateL_;
							}
						}
					}
				}
			}
			// Diagonal pairs are tested first and move Y half as far as X, so acceleration 8 gives
			// (8, -4) for right+up. With opposite keys held, the first matching pair wins, or else
			// the first of up, down, right, left.
			if (checkStateR_ && checkStateU_)
			{
				deltaCamX_ = cameraAcceleration_ / 1;
				deltaCamY_ = -cameraAcceleration_ / 2;
			}
			else
			{
				if (checkStateR_ && checkStateD_)
				{
					deltaCamX_ = cameraAcceleration_ / 1;
					deltaCamY_ = cameraAcceleration_ / 2;
				}
				else
				{
					if (checkStateL_ && checkStateU_)
					{
						deltaCamX_ = -cameraAcceleration_ / 1;
						deltaCamY_ = -cameraAcceleration_ / 2;
					}
					else
					{
						if (checkStateL_ && checkStateD_)
						{
							deltaCamX_ = -cameraAcceleration_ / 1;
							deltaCamY_ = cameraAcceleration_ / 2;
						}
						else
						{
							if (checkStateU_)
							{
								deltaCamY_ = -cursorAcceleration_;
							}
							else
							{
								if (checkStateD_)
								{
									deltaCamY_ = cursorAcceleration_;
								}
								else
								{
									if (checkStateR_)
									{
										deltaCamX_ = cursorAcceleration_;
									}
									else
									{
										if (checkStateL_)
										{
											deltaCamX_ = -cursorAcceleration_;
										}
									}
								}
							}
						}
					}
				}
			}
			// Kept so the end of the method can tell whether the cursor moved.
			int oldCursorX_ = apdat_.save_.ints[4];
			int oldCursorY_ = apdat_.save_.ints[5];
			if ((deltaCamX_ == 0) && (deltaCamY_ == 0))
			{
				cursorPressCnt_ = 0;
				// With no directional input, any touch fling continues. The speed is added to a
				// fractional accumulator, divided by 1.75 each frame and snapped to zero below
				// 0.5. Only the whole part moves, and the fraction is carried. For example, speed
				// X 7 gives steps of 7, then 4, then 2 with 0.29 carried.
				if (touchCameraSpeed_.GetX() != 0 || touchCameraSpeed_.GetZ() != 0)
				{
					touchCameraDecimal_.Add(touchCameraSpeed_);
					touchCameraSpeed_.Set(touchCameraSpeed_.GetX() / 1.75f, touchCameraSpeed_.GetY() / 1.75f, touchCameraSpeed_.GetZ() / 1.75f);
					if (JMath.Abs(touchCameraSpeed_.GetX()) < 0.5f)
					{
						touchCameraSpeed_.SetX(0);
					}
					if (JMath.Abs(touchCameraSpeed_.GetZ()) < 0.5f)
					{
						touchCameraSpeed_.SetZ(0);
					}
					deltaCamX_ = (int)touchCameraDecimal_.GetX();
					deltaCamY_ = (int)touchCameraDecimal_.GetZ();
					touchCameraDecimal_.Add(-deltaCamX_, 0, -deltaCamY_);
					// In the cursor states the fling moves the cursor; in other states it pans the
					// camera directly.
					if (state_ == 6 || state_ == 1 || state_ == 2 || state_ == 3 || state_ == 7 || state_ == 4)
					{
						SetCursor(apdat_.save_.ints[4] + deltaCamX_, apdat_.save_.ints[5] + deltaCamY_);
					}
					else
					{
						SetCameraPosition(camX_ + deltaCamX_, camY_ + deltaCamY_);
					}
					// The hide wait restarts at 40 once the fling stops. While it is still
					// gliding, states 0, 5, 7 and 9 hold the wait at 0.
					if (touchCameraSpeed_.GetX() == 0 && touchCameraSpeed_.GetZ() == 0)
					{
						cursorHideWait_ = 40;
					}
					else
					{
						if ((state_ == 0 || state_ == 5 || state_ == 7 || state_ == 9)
						)
						{
							cursorHideWait_ = 0;
						}
					}
					// Returns true even when the step rounded to zero, and skips the hide-wait
					// update at the end.
					return true;
				}
			}
			else
			{
				cursorPressCnt_++;
				// An edge drag moves the cursor and camera by the same delta. The cursor is
				// clamped inside the map view with a 6 px right/bottom margin, and the camera is
				// clamped so the game view stays within the map view.
				if (buildDrag_)
				{
					game.Map map_ = apdat_.maps_[0];
					int mapRight = map_.viewX_ + map_.viewW_;
					int mapBottom = map_.viewY_ + map_.viewH_;
					apdat_.save_.ints[4] = AppData.Clamp(apdat_.save_.ints[4] + deltaCamX_, map_.viewX_, mapRight - 6);
					apdat_.save_.ints[5] = AppData.Clamp(apdat_.save_.ints[5] + deltaCamY_, map_.viewY_, mapBottom - 6);
					camX_ = AppData.Clamp(camX_ + deltaCamX_, map_.viewX_, mapRight - GetGameWidth());
					// ClampMax runs last, so when the map view is shorter than the game height the
					// camera ends above viewY_.
					camY_ = AppData.ClampMin(camY_ + deltaCamY_, map_.viewY_);
					camY_ = AppData.ClampMax(camY_, mapBottom - GetGameHeight());
				}
				else
				{
					SetCursor(apdat_.save_.ints[4] + deltaCamX_, apdat_.save_.ints[5] + deltaCamY_);
				}
				// Key or edge movement cancels any fling.
				touchCameraSpeed_.Set(0, 0, 0);
			}
			// Movement refills the hide wait to 40; otherwise it counts down by one per call and
			// stops at zero.
			bool updated_ = (oldCursorX_ != apdat_.save_.ints[4]) || !(oldCursorY_ == apdat_.save_.ints[5]);
			if (updated_)
			{
				cursorHideWait_ = 40;
			}
			else
			{
				cursorHideWait_ = AppData.ClampMin(cursorHideWait_ - 1, 0);
			}
			return updated_;
		}
		/// <summary>
		/// Draws the top bar into g: a stretched background, two 1-based counters, the hour with an
		/// am/pm frame, a season or night icon (possibly mid-scroll), and the money.
		/// </summary>
		public void UpdateOffscreenTopBar(Graphics g)
		{
			Font font_ = g.GetFont();
			// In this sprite rect, [1] is the image index, [4] the width and [5] the height, as
			// used below.
			Image img_ = apdat_.resCom_.img[apdat_.resCom_.seb[5].GetSprite(0, 0)[1]];
			int[] rec_ = apdat_.resCom_.seb[5].GetSprite(0, 0);
			// The background has three parts: a 26 px left cap, the middle from sprite x 26 to
			// width-2 repeated across, and a 2 px right cap at the right edge. Each tile is at
			// least 1 px wide and is cut to the remaining width.
			g.DrawImage(img_, 0, 0, 0, 0, 26, rec_[5]);
			int p = 26;
			while (p < view_.GetGameWidth())
			{
				int w = AppData.Clamp(rec_[4] - 2 - 26, 1, view_.GetGameWidth() - p);
				g.DrawImage(img_, p, 0, 26, 0, w, rec_[5]);
				p += w;
			}
			g.DrawImage(img_, view_.GetGameWidth() - 2, 0, rec_[4] - 2, 0, 2, rec_[5]);
			int bx_ = 0;
			// Outside Jp(), once ints[0]+1 reaches DLGID_TESTLIMIT, the later items shift right by
			// 10 px.
			if (!Jp() && DLGID_TESTLIMIT <= apdat_.save_.ints[0] + 1)
			{
				bx_ = 10;
			}
			// Positions depend on IsJapaneseStyleCalendar. The first counter shows ints[0]+1 and
			// the second shows ints[1]+1.
			if (Language.IsJapaneseStyleCalendar())
			{
				apdat_.resCom_.seb[25].DrawFrame(g, 49, 7, apdat_.resCom_.img, 0, -1);
				apdat_.DrawNumImage(g, VIEW_Y, "", apdat_.save_.ints[0] + 1, "", 46, 7, 0, 4);
			}
			else
			{
				apdat_.resCom_.seb[25].DrawFrame(g, 28, 7, apdat_.resCom_.img, 0, -1);
				apdat_.DrawNumImage(g, VIEW_Y, JString.ValueOf(apdat_.save_.ints[0] + 1), bx_ + 60, 7, 0, 4);
			}
			if (Language.IsJapaneseStyleCalendar())
			{
				apdat_.resCom_.seb[25].DrawFrame(g, 83, 7, apdat_.resCom_.img, 1, -1);
				apdat_.DrawNumImage(g, VIEW_Y, "", apdat_.save_.ints[1] + 1, "", 80, 7, 0, 4);
			}
			else
			{
				apdat_.resCom_.seb[25].DrawFrame(g, bx_ + 66, 7, apdat_.resCom_.img, 1, -1);
				apdat_.DrawNumImage(g, VIEW_Y, JString.ValueOf(apdat_.save_.ints[1] + 1), bx_ + 98, 7, 0, 4);
			}
			// GetTime is split as seconds: hours are time/3600, and the am frame is used before
			// 12*3600. The shown hour is hour%12, so 13:xx draws the pm frame and "1", and 12:xx
			// draws pm and "0". Minutes are always drawn as "00".
			int time_ = apdat_.GetTime();
			int hour_ = time_ / (60 * 60);
			int ampm_ = 1;
			if (time_ < 12 * 3600)
			{
				ampm_ = 0;
			}
			apdat_.resCom_.seb[27].DrawFrame(g, bx_ + DLGID_TESTLIMIT, 3, apdat_.resCom_.img, ampm_, -1);
			int tt_ = hour_ % 12;
			apdat_.DrawNumImage(g, 29, "", tt_, "", bx_ + 115, 12, 0, 4);
			apdat_.DrawNumImage(g, 29, "00", bx_ + 119, 12);
			apdat_.resCom_.seb[29].DrawFrame(g, bx_ + 115, 12, apdat_.resCom_.img, 10, -1);
			// seasonFrame_ == int.MaxValue means no transition is running, so a static icon is
			// drawn, with the night frame 4 replacing the season.
			if (seasonFrame_ == int.MaxValue)
			{
				int season_ = apdat_.GetSeason(apdat_.save_.ints[1]);
				if (apdat_.CheckNightTime())
				{
					season_ = 4;
				}
				apdat_.resCom_.seb[37].DrawFrame(g, 1, 0, apdat_.resCom_.img, season_, -1);
			}
			else
			{
				// During a transition, two icons are drawn in a 24x21 clip: slot 1 at scrollY_ and
				// slot 0 VIEW_Y above it. At night slot 0 is the night frame; by day it is the
				// season. scrollY_ is eased from seasonFrame_, and after 15 frames the transition
				// ends.
				bool night_ = apdat_.CheckNightTime();
				int[] season2_ = new int[2];
				if (night_)
				{
					season2_[0] = 4;
					season2_[1] = apdat_.GetSeason(apdat_.save_.ints[1]);
				}
				else
				{
					season2_[0] = apdat_.GetSeason(apdat_.save_.ints[1]);
					season2_[1] = 4;
				}
				g.SetClip(1, 1, 24, 21);
				seasonFrame_++;
				int scrollY_ = Graph.Easing(0, VIEW_Y, 15, seasonFrame_, 50);
				apdat_.resCom_.seb[37].DrawFrame(g, 1, scrollY_ - VIEW_Y, apdat_.resCom_.img, season2_[0], -1);
				apdat_.resCom_.seb[37].DrawFrame(g, 1, scrollY_, apdat_.resCom_.img, season2_[1], -1);
				if (seasonFrame_ >= 15)
				{
					seasonFrame_ = int.MaxValue;
				}
				g.ClearClip();
			}
			// Money in lngs[0] is drawn red when negative, YEN-formatted and right-aligned 8 px
			// from the edge.
			if (apdat_.save_.lngs[0] >= 0)
			{
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			}
			else
			{
				g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
			}
			string str_ = YEN(apdat_.save_.lngs[0]);
			g.DrawString(str_, view_.GetGameWidth() - 8 - font_.StringWidthF(str_), 6);
		}
		/// <summary>
		/// Draws the bottom info bar through a temporary render target. ints[45] picks the port
		/// phase and ints[42] holds the port.
		/// </summary>
		public void UpdateOffscreenBottomBar(Graphics g)
		{
			int soft_ = view_.GetSideSoftWidth();
			// The bar is at least 240 design units plus both side soft widths. scale_ maps the
			// 240-unit layout onto the width between the borders; for example, width 480 and
			// border 0 give scale 2.
			int totalWidth_ = AppData.ClampMin(view_.GetGameWidth(), 240 + view_.GetSideSoftWidth() * 2);
			g = apdat_.BeginTempRender(g);
			int form_ = apdat_.save_.ints[45];
			bool showMessage_ = false;
			// The message layout is used for any nonzero form_, except form_ 1 once ints[43]
			// reaches DLGID_TESTLIMIT.
			if (form_ != 0)
			{
				if (form_ != 1 || apdat_.save_.ints[43] < DLGID_TESTLIMIT)
				{
					showMessage_ = true;
				}
			}
			int port_ = apdat_.save_.ints[42];
			// form_ 0 shows the upcoming port instead of the stored one.
			if (form_ == 0)
			{
				port_ = apdat_.GetNextPort();
			}
			bool showStart_ = port_ == apdat_.GetStartPort();
			string text_ = null;
			if (showMessage_)
			{
				if (form_ == 1)
				{
					text_ = "入港中";
				}
				// form_ 3 counts humans in list 1 of maps_[1] with queue type 5 and an assigned
				// queue index. The count stays 0 if the gangway lookup returns null.
				if (form_ == 3)
				{
					int waitnum_ = 0;
					game.Building line_ = apdat_.maps_[1].GetGangway(137, 1);
					if (line_ != null)
					{
						game.MapChip mapchip_ = line_.mapchip_;
						java.util.Vector chars_ = apdat_.maps_[1].humans_[1];
						waitnum_ = 0;
						for (int i = 0; i < chars_.Size(); i++)
						{
							game.Human h = (game.Human)chars_.ElementAt(i);
							if (h.queueType_ == 5 && h.queueIndex_ != -1)
							{
								waitnum_++;
							}
						}
						// Events 236 and 239 fire once each (CheckAlreadyEvent) at 8 and 16
						// waiting under their save conditions, so drawing this bar can start
						// events.
						if (waitnum_ >= 8 && BitUtil.Check(apdat_.save_.ints[6], 4) && !apdat_.CheckAlreadyEvent(236))
						{
							apdat_.ExecEvent(236, null, null);
						}
						if (waitnum_ >= 16 && apdat_.save_.ints[80] == 1 && !apdat_.CheckAlreadyEvent(239))
						{
							apdat_.ExecEvent(239, null, null);
						}
					}
					if (waitnum_ == 0)
					{
						text_ = "乗船の受付中";
					}
					else
					{
						// A nonzero count is formatted to 2 characters into the <0> slot.
						text_ = LT("乗船 <0>人待ち", StringUtil.FormatString(JString.ValueOf(waitnum_), 2));
					}
				}
				// Any other nonzero form_ leaves text_ null, and the port name is shown instead of
				// a text.
				if (form_ == 5 || form_ == 6)
				{
					text_ = "出港中";
				}
			}
			int border_ = soft_;
			float scale_ = (totalWidth_ - border_ * 2) / 240f;
			g.SetColor(Graphics.GetColorOfRGB(0, 4, 43));
			// After the outline, the background strip starts 37 units in for the message layout or
			// 117 units otherwise. The left panel is clipped to 36 or 116 units and uses frame 1
			// at night.
			g.DrawRect(border_, view_.GetGameHeight() - GameForm.BOTTOM_INFO_BAR, totalWidth_ - border_ * 2 - 1, 21);
			if (showMessage_)
			{
				apdat_.DrawSebScale(g, border_ + (int)(37 * scale_), view_.GetGameHeight() - GameForm.BOTTOM_INFO_BAR, apdat_.resGame_.seb[125], showStart_ ? 0 : 1, totalWidth_ - border_ * 2 - (int)(37 * scale_), -1);
			}
			else
			{
				apdat_.DrawSebScale(g, border_ + (int)(117 * scale_), view_.GetGameHeight() - GameForm.BOTTOM_INFO_BAR, apdat_.resGame_.seb[126], showStart_ ? 0 : 1, totalWidth_ - border_ * 2 - (int)(117 * scale_), -1);
			}
			float x_ = border_ + 1;
			float y_ = view_.GetGameHeight() - GameForm.BOTTOM_INFO_BAR + 1;
			float w_ = 116 * scale_;
			float h_ = 20;
			if (showMessage_)
			{
				w_ = 36 * scale_;
			}
			g.SetClip(x_, y_, w_, h_);
			int frame_ = 0;
			if (apdat_.CheckNightTime())
			{
				frame_ = 1;
			}
			apdat_.DrawSebScale(g, (int)x_, (int)y_, apdat_.resGame_.seb[103], frame_, (int)w_, -1);
			g.ClearClip();
			if (showMessage_)
			{
				float px_ = x_ + w_ + 1;
				float py_ = view_.GetGameHeight() - GameForm.BOTTOM_INFO_BAR;
				if (text_ == null)
				{
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					if (showStart_)
					{
						apdat_.resGame_.DrawSeb(g, px_ + 4 * scale_, py_ + 5, 128, 0);
					}
					else
					{
						apdat_.resGame_.DrawSeb(g, px_ + 4 * scale_, py_ + 5, 128, 1);
					}
					px_ += 36 * scale_;
					if (port_ != -1)
					{
						g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
						g.DrawStringBold(LF("10,,+1"), apdat_.countryData_[port_].name_, px_ + 25 * scale_, py_ + 6, Graphics.GetColorOfRGB(60, 100, 200), 2);
					}
				}
				else
				{
					px_ += 36 * scale_;
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawStringBold(LF("10,,+1"), text_, px_ + 11 * scale_, py_ + 6, Graphics.GetColorOfRGB(200, 200, 200), 2);
				}
				// At the start port the cruise plan is drawn: num_ counts the entries that are not
				// -1, and their island icons follow in order with an arrow between them. With
				// three or more entries a compact arrow frame is used and the extra 4 and 2 unit
				// gaps are dropped.
				if (showStart_)
				{
					int num_ = 0;
					for (int i = 0; i < apdat_.cruisePlan_.Length; i++)
					{
						if (apdat_.cruisePlan_[i] != -1)
						{
							num_++;
						}
					}
					float pxx_ = px_ + 64 * scale_;
					for (int i = 0; i < apdat_.cruisePlan_.Length; i++)
					{
						if (apdat_.cruisePlan_[i] == -1)
						{
							continue;
						}
						if (i != 0)
						{
							apdat_.resGame_.DrawSeb(g, pxx_, py_ + 8, 131, num_ >= 3 ? 1 : 0);
							pxx_ += 11 * scale_;
							if (num_ < 3)
							{
								pxx_ += 4 * scale_;
							}
						}
						apdat_.resCom_.DrawSeb(g, pxx_, py_ + 2, 101, apdat_.countryData_[apdat_.cruisePlan_[i]].island_);
						pxx_ += 26 * scale_;
						if (num_ < 3)
						{
							pxx_ += 2 * scale_;
						}
					}
				}
				else
				{
					// Away from the start port, sprite 130 is drawn at 170 units, scaled to its
					// own sprite width.
					data.CountryData data_ = port_ != -1 ? apdat_.countryData_[port_] : null;
					float x2_ = border_ + 170 * scale_;
					float y2_ = py_ + 15;
					float w2_ = apdat_.resGame_.seb[130].GetSprite(0, 0)[4] * scale_;
					apdat_.DrawSebScale(g, (int)(x2_ - 3 * scale_), (int)y2_ - 2, apdat_.resGame_.seb[130], 0, (int)w2_, -1);
				}
			}
			else
			{
				// The non-message layout shows the port marker, sprite 129, and, when port_ is not
				// -1, the port name and its island icon at the right end.
				float px_ = x_ + w_ + 1 * scale_;
				float py_ = view_.GetGameHeight() - GameForm.BOTTOM_INFO_BAR;
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				if (port_ == apdat_.GetStartPort())
				{
					apdat_.resGame_.DrawSeb(g, px_ + 4 * scale_, py_ + 6, 128, 0);
				}
				else
				{
					apdat_.resGame_.DrawSeb(g, px_ + 4 * scale_, py_ + 6, 128, 1);
				}
				apdat_.resGame_.DrawSeb(g, px_, py_ + 1, 129, 0);
				px_ += 36 * scale_;
				if (port_ != -1)
				{
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					g.DrawStringBold(LF("10,-7,+1"), apdat_.countryData_[port_].name_, px_ + 33 * scale_, py_ + 6, Graphics.GetColorOfRGB(60, 100, 200), 2);
					apdat_.resCom_.DrawSeb(g, totalWidth_ - border_ - 26 * scale_ - 2 * scale_, py_ + 2, 101, apdat_.countryData_[port_].island_);
				}
			}
			// Closes the temporary render started at the top of the method.
			g = apdat_.EndTempRender(g, 30);
		}
		public int[][] UpdateOffscreen()
		{
			return null;
		}
		/// <summary>
		/// Builds z-objects for every non-null map in array order, passing the same frontClips to
		/// each.
		/// </summary>
		public void MakeZObjects(int[] frontClips)
		{
			for (int i = 0; i < apdat_.maps_.Length; i++)
			{
				game.Map map = apdat_.maps_[i];
				if (map != null)
				{
					MakeZObjects(map, frontClips);
				}
			}
		}
		public void MakeZObjects(game.Map map, int[] frontClips)
		{
			// The static VIEW_W/VIEW_H read by the screen tests below are set to the current game
			// size for this call, and the finally block restores them even if an exception is
			// thrown.
			int VIEW_W = GameForm.VIEW_W;
			int VIEW_H = GameForm.VIEW_H;
			try
			{
				GameForm.VIEW_W = GetGameWidth();
				GameForm.VIEW_H = GetGameHeight();
				bool nightEffect_ = apdat_.CheckNightTime() && apdat_.IsTimeEffectEnable();
				bool gridline_ = apdat_.save_.ints[10] == 1;
				// camX/camY convert map draw positions to screen positions; for example, camX_ 100
				// puts map x 150 at screen x 50.
				int camX = 0 - camX_;
				int camY = VIEW_Y - camY_;
				bool fukidashi_ = !sceneMode_;
				// Map chips are queued first, then building bubbles, human sprites, human bubbles
				// and markers.
				MakeZMapChips(map, frontClips);
				if (fukidashi_)
				{
					// A timed bubble advances one tick per call. At its maximum it is cleared and
					// the building is passed to UpdateBuildingList.
					for (int i = 0; i < map.updateBuildings_.Size(); i++)
					{
						game.Building building_ = (game.Building)map.updateBuildings_.ElementAt(i);
						game.MapChip mc = building_.mapchip_;
						if (building_.drawFukidashiNo_ != -1)
						{
							building_.drawFukidashiTime_++;
							if (building_.drawFukidashiTime_ >= building_.drawFukidashiTimeMax_)
							{
								building_.drawFukidashiNo_ = -1;
								map.UpdateBuildingList(building_);
							}
						}
						// Skips buildings with no bubble, or whose chip has neither viewFlag_ bit
						// 2 nor bit 4.
						if ((building_.drawFukidashiNo_ == -1 && building_.fukidashiNo_ == -1) || (mc.viewFlag_ & 6) == 0)
						{
							continue;
						}
						int x_ = mc.drawX_ + camX;
						int y_ = mc.drawY_ + camY;
						data.ChipModel model_ = building_.model_;
						// The bubble sits 30 px plus the building height above the chip, or a
						// fixed 15 px when the model has flag 2.
						int vy = -30 - building_.GetHeight();
						if (model_.Check(2))
						{
							vy = -15;
						}
						int gx_ = model_.sizeWidth_;
						int gy_ = model_.sizeHeight_;
						// Moves the anchor for the footprint: each extra width cell shifts left,
						// each extra height cell shifts right, and both raise it by half of
						// MINI_SIZE_W. A 1x1 building does not shift.
						x_ += -(gx_ - 1) * GameForm.BOTTOM_INFO_BAR / 2 + (gy_ - 1) * GameForm.BOTTOM_INFO_BAR / 2;
						y_ += -(gx_ - 1) * GameForm.MINI_SIZE_W / 2 - (gy_ - 1) * GameForm.MINI_SIZE_W / 2;
						if (building_.drawFukidashiNo_ != -1)
						{
							int[] rec2_ = apdat_.GetBRectSeb(apdat_.resGame_.seb[4], x_ + GameForm.BOTTOM_INFO_BAR, y_ + 21 + vy, building_.drawFukidashiNo_);
							if (BririlinMath.CheckHitRect(0, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H, rec2_[0], rec2_[1], rec2_[2], rec2_[3]))
							{
								// Depth is type*1e9 + deck*5e7 plus 5e7 − DLGID_TESTLIMIT, i.e.
								// DLGID_TESTLIMIT below the next deck's band; type 1, deck 2 gives
								// 1,150,000,000 − DLGID_TESTLIMIT. The bubble is queued only if
								// its rect hits the screen.
								apdat_.InsertGameObject(0, 0, 0, mc.map_.type_ * 1000000000 + mc.deck_ * 50000000 + 50000000 - DLGID_TESTLIMIT, 4, building_.drawFukidashiNo_, x_ + GameForm.BOTTOM_INFO_BAR, y_ + 21 + vy, 0, building_.drawFukidashiTime_);
							}
						}
						else
						{
							// A persistent bubble is drawn only in state_ 0 and only when no timed
							// bubble is showing.
							if (state_ == 0 && building_.fukidashiNo_ != -1)
							{
								int[] rec_ = apdat_.GetBRectSeb(apdat_.resGame_.seb[4], x_ + GameForm.BOTTOM_INFO_BAR, y_ + 21 + vy, building_.fukidashiNo_);
								if (BririlinMath.CheckHitRect(0, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H, rec_[0], rec_[1], rec_[2], rec_[3]))
								{
									apdat_.InsertGameObject(0, 0, 0, mc.map_.type_ * 1000000000 + mc.deck_ * 50000000 + 50000000 - DLGID_TESTLIMIT, 4, building_.fukidashiNo_, x_ + GameForm.BOTTOM_INFO_BAR, y_ + 21 + vy, 0, building_.fukidashiTime_);
								}
							}
						}
					}
				}
				errLine_ = 13;
				for (int i = 0; i < map.allHumans_.Size(); i++)
				{
					game.Human human_ = (game.Human)map.allHumans_.ElementAt(i);
					if (!human_.draw_)
					{
						continue;
					}
					int[] loc_ = map.GetCellLocation((int)human_.x_, (int)human_.y_);
					game.MapChip mapChip_ = map.GetMapChip(human_.deck_, human_.x_, human_.y_);
					int modelId_ = -1;
					if (mapChip_ != null)
					{
						modelId_ = mapChip_.GetModelId();
					}
					int[] rec_ = null;
					if (human_.Visible())
					{
						// Humans standing on a model-129 chip are not drawn, but their bubbles are
						// still handled below.
						if (mapChip_ == null || modelId_ != 129)
						{
							// Characters 9 and 13 test each paint part against the screen
							// separately. Parts come from resVehicle_ or resBody_, or from
							// resGame_/resCom_ when part[0] is 4 or 5. A part order of -1 is
							// replaced by i and stays stored in paintInfo_.
							if (human_.characterIndex_ == 9)
							{
								int frame_ = 0;
								if (nightEffect_)
								{
									frame_ = 1;
								}
								for (int j = 0; j < human_.paintNum_; j++)
								{
									int[] info_ = human_.paintInfo_[j];
									if (info_[1] == -1)
									{
										info_[1] = i;
									}
									ResourceManager resMan_ = apdat_.resVehicle_;
									if (info_[0] == 4)
									{
										resMan_ = apdat_.resGame_;
									}
									else
									{
										if (info_[0] == 5)
										{
											resMan_ = apdat_.resCom_;
										}
									}
									rec_ = apdat_.GetBRectSeb(resMan_.seb[info_[3]], info_[5], info_[6], 0);
									if (0 <= rec_[0] + rec_[2] && GameForm.VIEW_Y <= rec_[1] + rec_[3] && 0 + GameForm.VIEW_W >= rec_[0] && GameForm.VIEW_Y + GameForm.VIEW_H >= rec_[1])
									{
										apdat_.InsertGameObject(0, info_[0], info_[1], info_[2], info_[3], info_[4], info_[5], info_[6], frame_, info_[8]);
									}
								}
								// The rope is drawn as sprite 107 every 9 px below the anchor, for
								// j from 9 while below rope_; rope_ 30 gives segments at 9, 18 and
								// 27. Script 67 shifts the anchor up or down by fs_[2] depending
								// on the deck versus fs_[1]. Depth comes from the open-deck chip
								// plus 13333, or from the band base when there is no chip.
								if (human_.rope_ > 0)
								{
									int[] info_ = human_.paintInfo_[0];
									int x_ = human_.drawX_ + camX + 4;
									int y_ = human_.drawY_ - human_.GetHeight() + camY;
									int[] fs_ = human_.GetFirstScript();
									if (fs_ != null && fs_[0] == 67)
									{
										if (human_.deck_ < fs_[1])
										{
											y_ -= fs_[2];
										}
										else
										{
											y_ += fs_[2];
										}
									}
									int[] off_ = human_.map_.GetOffset();
									x_ += off_[0];
									y_ += off_[1];
									for (int j = 9; j < human_.rope_; j += 9)
									{
										rec_ = apdat_.GetBRectSeb(apdat_.resGame_.seb[107], x_, y_ + j, 0);
										if (0 <= rec_[0] + rec_[2] && GameForm.VIEW_Y <= rec_[1] + rec_[3] && 0 + GameForm.VIEW_W >= rec_[0] && GameForm.VIEW_Y + GameForm.VIEW_H >= rec_[1])
										{
											game.MapChip mapUnder_ = human_.map_.GetMapChip(human_.map_.GetOpenDeck(), human_.x_, human_.y_);
											int depth_ = 1000000000 * human_.map_.type_ + 50000000 * human_.map_.GetOpenDeck();
											if (mapUnder_ != null)
											{
												depth_ = mapUnder_.depth_ + 13333;
											}
											apdat_.InsertGameObject(0, 4, info_[1], depth_, 107, 0, x_, y_ + j, frame_);
										}
									}
								}
							}
							else
							{
								if (human_.characterIndex_ == 13)
								{
									int frame_ = 0;
									if (nightEffect_)
									{
										frame_ = 1;
									}
									for (int j = 0; j < human_.paintNum_; j++)
									{
										int[] info_ = human_.paintInfo_[j];
										if (info_[1] == -1)
										{
											info_[1] = i;
										}
										ResourceManager resMan_ = apdat_.resBody_;
										if (info_[0] == 4)
										{
											resMan_ = apdat_.resGame_;
										}
										else
										{
											if (info_[0] == 5)
											{
												resMan_ = apdat_.resCom_;
											}
										}
										rec_ = apdat_.GetBRectSeb(resMan_.seb[info_[3]], info_[5], info_[6], 0);
										if (0 <= rec_[0] + rec_[2] && GameForm.VIEW_Y <= rec_[1] + rec_[3] && 0 + GameForm.VIEW_W >= rec_[0] && GameForm.VIEW_Y + GameForm.VIEW_H >= rec_[1])
										{
											apdat_.InsertGameObject(0, info_[0], info_[1], info_[2], info_[3], info_[4], info_[5], info_[6], frame_, info_[8]);
										}
									}
								}
								else
								{
									// Other humans are tested once by their bounding rect, and
									// then all their parts are queued.
									rec_ = human_.GetBoundingRect();
									if (0 <= rec_[0] + rec_[2] && GameForm.VIEW_Y <= rec_[1] + rec_[3] && 0 + GameForm.VIEW_W >= rec_[0] && GameForm.VIEW_Y + GameForm.VIEW_H >= rec_[1])
									{
										int mapType_ = 0;
										int frame_ = 0;
										if (nightEffect_)
										{
											// At night, frame 1 is used when the human is off any
											// chip, or on a chip with viewFlag_ 512 that is not
											// Check(8192). State 5 forces frame 1 whenever time
											// effects are enabled, even by day.
											if (mapChip_ == null || ((mapChip_.viewFlag_ & 512) != 0 && !mapChip_.Check(8192)))
											{
												frame_ = 1;
											}
										}
										if (apdat_.IsTimeEffectEnable() && human_.state_ == 5)
										{
											frame_ = 1;
										}
										for (int j = 0; j < human_.paintNum_; j++)
										{
											int[] info_ = human_.paintInfo_[j];
											if (info_[1] == -1)
											{
												info_[1] = i;
											}
											apdat_.InsertGameObject(mapType_, info_[0], info_[1], info_[2], info_[3], info_[4], info_[5], info_[6], frame_);
										}
									}
								}
							}
						}
					}
					mapChip_ = map.GetMapChip(human_.deck_, human_.x_, human_.y_);
					if (!sceneMode_)
					{
						// Bubbles and markers are drawn only outside sceneMode_, for humans with
						// flag 512 or standing on a chip with viewFlag_ 1024.
						if (human_.Check(512) || (mapChip_ != null && (mapChip_.viewFlag_ & 1024) != 0))
						{
							// When the order marker shows, the bubble is lifted 5 px to leave room
							// for it.
							bool showOrder_ = (human_.addSatisfactionFrame_ > 0 || focus_ == human_) && (!human_.GetCharacter().Check(288));
							if (human_.drawFukidashiNo_ != -1)
							{
								int x_ = human_.headCenterX_ + camX;
								int y_ = human_.headTopY_ + camY - 2;
								if (showOrder_)
								{
									y_ -= 5;
								}
								// A timed bubble counts up on every call even when off screen, and
								// ends at its maximum. Its depth, paintInfo_[0][2]+5e7, is one
								// deck band above the human's first part.
								int fukiY_ = apdat_.GetFukidashiY(y_, human_.drawFukidashiNo_, human_.drawFukidashiTime_);
								rec_ = apdat_.GetBRectSeb(apdat_.resGame_.seb[4], x_, fukiY_, human_.drawFukidashiNo_);
								if (BririlinMath.CheckHitRect(0, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H, rec_[0], rec_[1], rec_[2], rec_[3]))
								{
									apdat_.InsertGameObject(0, 0, human_.order_, human_.paintInfo_[0][2] + 50000000, 4, human_.drawFukidashiNo_, x_, y_, 0, human_.drawFukidashiTime_);
								}
								human_.drawFukidashiTime_++;
								if (human_.drawFukidashiTime_ >= human_.drawFukidashiTimeMax_)
								{
									human_.drawFukidashiNo_ = -1;
								}
							}
							else
							{
								// A persistent bubble also needs fukidashiDelay_ at or below 0 and
								// state_ 0.
								if (human_.fukidashiNo_ != -1 && human_.fukidashiDelay_ <= 0 && state_ == 0 && fukidashi_)
								{
									int x_ = human_.headCenterX_ + camX;
									int y_ = human_.headTopY_ + camY - 2;
									if (showOrder_)
									{
										y_ -= 5;
									}
									int fukiY_ = apdat_.GetFukidashiY(y_, human_.fukidashiNo_, human_.fukidashiTime_);
									rec_ = apdat_.GetBRectSeb(apdat_.resGame_.seb[4], x_, fukiY_, human_.fukidashiNo_);
									if (BririlinMath.CheckHitRect(0, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H, rec_[0], rec_[1], rec_[2], rec_[3]))
									{
										apdat_.InsertGameObject(0, 0, human_.order_, human_.paintInfo_[0][2] + 50000000, 4, human_.fukidashiNo_, x_, y_, 0, human_.fukidashiTime_);
									}
								}
							}
							if (showOrder_)
							{
								int x_ = human_.headCenterX_ + camX;
								int y_ = human_.headTopY_ + camY - 1 - 2;
								rec_ = apdat_.GetBRectSeb(apdat_.resCom_.seb[94], x_, y_, 0);
								// The marker's screen test is widened by 10 px on each side, and
								// its id is map.type_*1000+i.
								if (BririlinMath.CheckHitRect(0, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H, rec_[0] - 10, rec_[1], rec_[2] + 10 + 10, rec_[3]))
								{
									apdat_.InsertGameObject(0, 6, map.type_ * 1000 + i, human_.paintInfo_[0][2] + 50000000, 0, 0, x_, y_);
								}
							}
						}
					}
					// Type-0 humans in state 12 or 6 add sprites 85 and 87 near their cell. These
					// are tested against frontClips and skipped when it is null.
					if (human_.type_ == 0)
					{
						if (human_.state_ == 12 || human_.state_ == 6)
						{
							int[] loc2_ = human_.map_.GetCellLocation((int)human_.x_, (int)human_.y_);
							int[] offset_ = human_.map_.GetOffset();
							int frame2_ = 0;
							if (apdat_.save_.ints[68] == 1 && apdat_.CheckNightTime())
							{
								frame2_ = 1;
							}
							int[] pos_ = human_.map_.GetMapChipPosition(human_.deck_, loc2_[0], loc2_[1]);
							pos_[0] = pos_[0] + GameForm.BOTTOM_INFO_BAR + 8;
							pos_[1] = pos_[1] + GameForm.MINI_SIZE_W - 4;
							int mx_ = pos_[0] + offset_[0] + camX;
							int my_ = pos_[1] + offset_[1] + camY;
							rec_ = apdat_.GetBRectSeb(apdat_.resGame_.seb[85], mx_, my_, 0);
							if (frontClips != null && frontClips[0] <= rec_[0] + rec_[2] && frontClips[1] <= rec_[1] + rec_[3] && frontClips[0] + frontClips[2] >= rec_[0] && frontClips[1] + frontClips[3] >= rec_[1])
							{
								apdat_.InsertGameObject(0, 4, 0, mapChip_.GetDepth(pos_[1]), 85, 0, mx_, my_, frame2_);
							}
							pos_ = human_.map_.GetMapChipPosition(human_.deck_, loc2_[0], loc2_[1]);
							pos_[0] = pos_[0] + GameForm.BOTTOM_INFO_BAR + 36 + 2;
							pos_[1] = pos_[1] + GameForm.MINI_SIZE_W - 23 + 1;
							game.MapChip sakumae_ = human_.map_.GetMapChip(human_.deck_, pos_[0], pos_[1]);
							if (sakumae_ != null)
							{
								mx_ = pos_[0] + offset_[0] + camX;
								my_ = pos_[1] + offset_[1] + camY;
								// Sprite 87 uses frame 0 only in state 6, or in state 12 from
								// frame 40 on, when every building in maps_[0].modelTypeTable_[0]
								// holds at least one human (an empty list counts as all);
								// otherwise it uses frame 1.
								bool flag_ = false;
								if (human_.state_ == 6 || (human_.state_ == 12 && human_.frame_ >= 40))
								{
									flag_ = true;
									java.util.Vector empties_ = apdat_.maps_[0].modelTypeTable_[0];
									for (int j = 0; j < empties_.Size(); j++)
									{
										game.Building room_ = (game.Building)empties_.ElementAt(j);
										if (room_.humans_.Size() == 0)
										{
											flag_ = false;
											break;
										}
									}
								}
								rec_ = apdat_.GetBRectSeb(apdat_.resGame_.seb[87], mx_, my_, 0);
								if (frontClips != null && frontClips[0] <= rec_[0] + rec_[2] && frontClips[1] <= rec_[1] + rec_[3] && frontClips[0] + frontClips[2] >= rec_[0] && frontClips[1] + frontClips[3] >= rec_[1])
								{
									apdat_.InsertGameObject(0, 4, 0, sakumae_.GetDepth(pos_[1]), 87, flag_ ? 0 : 1, mx_, my_, frame2_);
								}
							}
						}
					}
				}
			}
			finally
			{
				// Restores the saved static view size.
				GameForm.VIEW_W = VIEW_W;
				GameForm.VIEW_H = VIEW_H;
			}
		}
	}
}
