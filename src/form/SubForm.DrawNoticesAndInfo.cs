/*
 * Draws one call's worth of a SubForm window, chosen by type_. Types 17, TYPE_DIPLOMATIC_RELATIONS
 * and TYPE_NEW_DANCE share an announcement layout whose message is revealed over several calls.
 * Type 29 is a new-customer announcement. Types 18 and 20 are two-page information windows, and
 * type 21 is a scrolling item purchase list. Any other type is passed to _draw2_2. The method
 * keeps animation state in frame_, frame2_ and loopCounter_, reads paging and selection from
 * page_, select_ and scrollValue_, and registers touch areas through GameView.AddTouch, so the
 * state it leaves after each call shapes the next one.
 */
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;

using data;

using game;

using java.lang;
using java.util;

using main;

using surface;


namespace form
{
	public partial class SubForm : MyFormBase
	{
		/// <summary>
		/// Each branch advances its own counters (frame_, frame2_, list2_) on every call, so
		/// animation speed and reveal timing depend on how often this runs.
		/// </summary>
		private void _draw2(Graphics g)
		{
			// The three announcement types share one window and picture area. The type checks
			// further down only change the title, the picture and the message.
			if (this.type_ == 17 || (this.type_ == SubForm.TYPE_DIPLOMATIC_RELATIONS || this.type_ == SubForm.TYPE_NEW_DANCE))
			{
				// Returning here skips the frame_ increment, so the text reveal pauses while
				// another form sits above this one.
				if (!this.apdat_.IsTopForm(this))
				{
					return;
				}
				string title = string.Empty;
				if (this.type_ == 17)
				{
					// arg1_ 0 picks the "can now be built" wording and any other value the
					// "received" wording. The message below makes the same split.
					if (this.arg1_ == 0)
					{
						title = "新しい施設";
					}
					else
					{
						title = "施設の入手";
					}
				}
				if (this.type_ == SubForm.TYPE_DIPLOMATIC_RELATIONS)
				{
					title = "新しい国の紹介";
					// arg2_ 1 switches to the route-opened title. The message below makes the same
					// test.
					if (this.arg2_ == 1)
					{
						title = "航路が開通";
					}
				}
				if (this.type_ == SubForm.TYPE_NEW_DANCE)
				{
					title = "新しい演目";
				}
				this.apdat_.DrawWindow(g, 200, 170, 0, title);
				this.apdat_.DrawBox(g, 26, 113, 212, 199);
				// page_ must be a valid index into eventIds_, and the id it yields must be a valid
				// index into resEvents_.
				int eventId = this.eventIds_[this.page_];
				int wy = 56;
				// Layer 0 is always drawn with frame 0, while layer 2 below animates through
				// frame2_.
				this.resEvents_[eventId].seb[0].DrawFrame(g, 29f, (float)(wy + 2), this.resEvents_[eventId].img, 0, -1);
				if (this.type_ == 17 || (this.type_ == SubForm.TYPE_DIPLOMATIC_RELATIONS || this.type_ == SubForm.TYPE_NEW_DANCE))
				{
					this.resEvents_[eventId].seb[2].DrawFrame(g, 29f, (float)(wy + 2), this.resEvents_[eventId].img, this.frame2_, -1);
					// frame2_ wraps at the layer's frame count. With 8 frames it runs 0 to 7 and
					// then back to 0. Type 29 cycles the same field against its own layer.
					this.frame2_ = (this.frame2_ + 1) % this.resEvents_[eventId].seb[2].GetMaxFrame();
				}
				this.frame_++;
				// The visible height of the message grows by 3 pixels per call and stops at 255.
				// After 10 calls 30 pixels show, and the 44-pixel text box is fully visible from
				// call 15 onward.
				int revealHeight = this.frame_ * 3;
				if (revealHeight >= 255)
				{
					revealHeight = 255;
				}
				if (this.type_ == 17)
				{
					this.resEvents_[eventId].DrawSeb(g, 120f, (float)(wy + 40), 1);
					// With wy 56, the clip is a 72 by 64 window at (84, 86). The chip picture is
					// cut to it.
					g.SetClip(84f, (float)(wy + 40 - 10), 72f, 64f);
					int chipX = 98;
					int chipY = wy + 70 - 21;
					// The chip is placed by its footprint area. Base y is 56+70-21 = 105. A 3x3
					// footprint (area 9) moves to 126, and areas 6 to 8 move to 116, so a 2x3
					// model sits at 116.
					if (this.chipModel_.sizeWidth_ * this.chipModel_.sizeHeight_ == 9)
					{
						chipY += 21;
					}
					else if (this.chipModel_.sizeWidth_ * this.chipModel_.sizeHeight_ >= 6)
					{
						chipY += 11;
					}
					// A footprint that is not square shifts 11 pixels toward its longer side: left
					// when it is deeper than wide, right when it is wider than deep.
					if (this.chipModel_.sizeWidth_ != this.chipModel_.sizeHeight_)
					{
						if (this.chipModel_.sizeWidth_ < this.chipModel_.sizeHeight_)
						{
							chipX -= 11;
						}
						else
						{
							chipX += 11;
						}
					}
					// Model id 142 alone is raised a further 11 pixels.
					if (this.chipModel_.id_ == 142)
					{
						chipY -= 11;
					}
					this.apdat_.DrawChipModel(g, this.chipModel_, chipX, chipY, false, AppData.ClampMin(this.chipModel_.frame_, 0), true);
					g.ClearClip();
				}
				else if (this.type_ == SubForm.TYPE_DIPLOMATIC_RELATIONS)
				{
					this.resEvents_[eventId].DrawSeb(g, 120f, (float)(wy + 40), 1);
					int clipX = 84;
					int clipY = wy + 40 - 10;
					int clipW = 72;
					int clipH = 64;
					g.SetClip(clipX, clipY, clipW, clipH);
					int offsetY = 0;
					int offsetX = 0;
					offsetX = -(this.loopCounter_ / 2 % 120);
					// The scene is built from resChart_ layers at fixed offsets from the clip
					// origin. Each later draw lands on top of the earlier ones.
					this.apdat_.resChart_.DrawSeb(g, (float)clipX, (float)clipY, 1, 0);
					this.apdat_.resChart_.DrawSeb(g, (float)(clipX + 36), (float)(clipY + 8), 6, 0);
					this.apdat_.resChart_.DrawSeb(g, (float)(clipX + 120), (float)(clipY + 4), 6, 1);
					this.apdat_.resChart_.DrawSeb(g, (float)(clipX + 170), (float)(clipY + 10), 6, 2);
					// The angle passed to RotaryMotion advances 12 per loop tick and repeats every
					// 30 ticks, so the island bob loops every 30 ticks. The island frame comes
					// from the country's island_ field.
					offsetY = this.apdat_.RotaryMotion(this.loopCounter_ * 12 % 360, 2);
					this.apdat_.resChart_.DrawSeb(g, 120f, (float)(clipY + clipH - 6 + offsetY), 4, this.apdat_.countryData_[this.arg1_].island_);
					// Two strips of layer 2 move in opposite directions. The first is offset by 0
					// to 10 and the second by 0 to -10, and both repeat every 11 ticks.
					offsetX = this.loopCounter_ % 11;
					offsetY = -1;
					this.apdat_.resChart_.DrawSeb(g, (float)(clipX - 11 + offsetX), (float)(clipY + offsetY + clipH), 2, 0);
					offsetX = -(this.loopCounter_ % 11);
					offsetY = -1;
					this.apdat_.resChart_.DrawSeb(g, (float)(clipX + offsetX), (float)(clipY + offsetY + clipH + 7), 2, 1);
					g.ClearClip();
				}
				else if (this.type_ == SubForm.TYPE_NEW_DANCE)
				{
					this.resEvents_[eventId].DrawSeb(g, 120f, (float)(wy + 40), 1);
					g.SetClip(84f, (float)(wy + 40 - 10), 72f, 64f);
					this.apdat_.DrawTheater(g, 108, wy + 70 - 21 + 15, false, 0, true, this.item_.id_, this.loopCounter_);
					g.ClearClip();
				}
				// The clip height is revealHeight, so the message appears from the top down as
				// frame_ grows.
				g.SetClip(28f, (float)(wy + 90), 182f, (float)revealHeight);
				string message = null;
				if (this.type_ == 17)
				{
					if (this.arg1_ == 0)
					{
						// Check(128) on the chip model decides whether a leading word is
						// prepended. LT fills the <0> placeholder from the object array, and
						// <co=...> colours it.
						message = ((!this.chipModel_.Check(128)) ? MyFormBase.LT("新たに") : string.Empty) + MyFormBase.LT("<co=3c64c8><0></co>が\n建築出来るようになりました!!", new object[]
						{
							this.chipModel_.name_
						});
					}
					else
					{
						message = MyFormBase.LT("<co=3c64c8><0></co>を\n貰いました!!", new object[]
						{
							this.chipModel_.name_
						});
					}
				}
				if (this.type_ == SubForm.TYPE_DIPLOMATIC_RELATIONS)
				{
					if (this.arg2_ == 1)
					{
						message = MyFormBase.LT("新しい島\n<co=3c64c8><0></co>への\n航路が開通しました!!", new object[]
						{
							this.apdat_.countryData_[this.arg1_].name_
						});
					}
					else
					{
						message = MyFormBase.LT("新しい国\n<co=3c64c8><0></co>を\n紹介してもらいました!!", new object[]
						{
							this.apdat_.countryData_[this.arg1_].name_
						});
					}
				}
				if (this.type_ == SubForm.TYPE_NEW_DANCE)
				{
					message = MyFormBase.LT("新たに<co=3c64c8><0></co>が\nｼｱﾀｰに設定出来るように\nなりました!!", new object[]
					{
						this.item_.name_
					});
				}
				TextLayout.Draw(g, message, 28f, (float)(wy + 90), 182f, 44f, Graphics.GetColorOfRGB(30, 30, 30), 4, 14);
				g.ClearClip();
				// The confirm arrow and the touch area appear only from call 17 onward. By then
				// revealHeight is 51, past the 44-pixel text box, so the message is fully shown
				// before it can be dismissed.
				if (this.frame_ >= 17)
				{
					this.apdat_.resCom_.seb[8].Draw(g, 203f, (float)(wy + 145), this.apdat_.resCom_.img, -1);
					GameView.AddTouch(2);
				}
			}
			else if (this.type_ == 29)
			{
				if (!this.apdat_.IsTopForm(this))
				{
					return;
				}
				// list1_ holds character indices and must not be empty. Only the first character
				// is pictured, even when several are listed.
				Character character = this.apdat_.characters_[this.list1_[0]];
				// DrawWindow returns the box edges in an array indexed by the WNDRET_ constants.
				// Every position below is measured from it.
				int[] wnd = this.DrawWindow(g, 203, 154, "新しいお客様", 8, 8, 8, 80, MyFormBase.WNDFLAG_BOX);
				int x = wnd[MyFormBase.WNDRET_BOX_LEFT] + 10;
				int y = wnd[MyFormBase.WNDRET_BOX_TOP] + 1;
				int eventId = this.eventIds_[this.page_];
				ResourceManager res = this.resEvents_[eventId];
				int picX = 31;
				int picY = y + 4;
				int picW = 178;
				int picH = 79;
				res.seb[0].DrawFrame(g, (float)picX, (float)picY, res.img, this.frame2_, -1);
				this.frame2_ = (this.frame2_ + 1) % res.seb[0].GetMaxFrame();
				// The clip is inset 1 pixel inside the 178 by 79 picture, so the frame border
				// drawn above stays visible.
				g.SetClip(picX + 1, picY + 1, picW - 1, picH - 1);
				// Layers 4, 5 and 6 share one frame index, taken from frame_ and wrapped at layer
				// 4's frame count.
				int animFrame = this.frame_ % res.seb[4].GetMaxFrame();
				res.DrawSeb(g, (float)(picX + picW / 2 - 67), (float)(picY + picH - 24), 4, animFrame);
				res.DrawSeb(g, (float)(picX + picW / 2 + 9), (float)(picY + picH - 13), 5, animFrame);
				res.DrawSeb(g, (float)(picX + picW / 2 + 25), (float)(picY + picH - 13), 6, animFrame);
				res.DrawSeb(g, (float)(picX + picW / 2), (float)(picY + picH), 2, 0);
				res.DrawSeb(g, (float)picX, (float)(picY + picH), 1, 0);
				y = picY + picH - 1;
				// Each body frame lasts BODY_PARAMS[22][1] loop ticks, and the index wraps at the
				// frame count of body layer 22.
				this.apdat_.DrawHuman(g, 100, y, 22, this.loopCounter_ / main.AppData.BODY_PARAMS[22][1] % this.apdat_.resBody_.seb[22].GetMaxFrame(), 1, character);
				this.apdat_.DrawFukidashi(g, 100, y - 30, 0, this.loopCounter_);
				g.ClearClip();
				y = wnd[MyFormBase.WNDRET_BOX_BOTTOM] - 14;
				string message = string.Empty;
				// With exactly one new customer the message names them. Otherwise it gives the
				// count.
				if (this.list1_.Length == 1)
				{
					message = MyFormBase.LT("新たに<co=3c64c8><0></co>さんが\nお客様になりました!!", new object[]
					{
						this.apdat_.characters_[this.list1_[0]].name_
					});
				}
				else
				{
					message = MyFormBase.LT("新たに <0>人のお客様が\n客層に追加されました!!", new object[]
					{
						(long)this.list1_.Length
					});
				}
				TextLayout.Draw(g, message, 28f, (float)y, 182f, 28f, Graphics.GetColorOfRGB(30, 30, 30), 4, 14);
				// Unlike the shared announcement layout, this window shows its confirm arrow and
				// touch area from the first call, and frame_ is advanced only afterwards.
				this.apdat_.resCom_.seb[8].Draw(g, (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 5), (float)(wnd[MyFormBase.WNDRET_BOX_BOTTOM] + 4), this.apdat_.resCom_.img, -1);
				GameView.AddTouch(2);
				this.frame_++;
			}
			else if (this.type_ == 18)
			{
				// The arrow flags, together with page_ and the page count 2 passed to DrawWindow,
				// make this a two-page window.
				int flags = MyFormBase.WNDFLAG_BOX | MyFormBase.WNDFLAG_LEFT_ARW | MyFormBase.WNDFLAG_RIGHT_ARW;
				int[] wnd = this.DrawWindow(g, 218, 202, "客船情報 ", 8, 24, 21, 80, flags, this.page_, 2);
				int x = wnd[MyFormBase.WNDRET_BOX_LEFT] + 10;
				int y = GetBoxHeaderY(wnd[MyFormBase.WNDRET_BOX_TOP]);
				if (this.page_ == 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(this.apdat_.save_.strs[0], 120f, (float)y, 2);
					y = wnd[MyFormBase.WNDRET_BOX_TOP] + 7 + 2;
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("最高魅力", (float)x, (float)y);
					int selX = 90;
					int selW = 122;
					// Outside Japanese, the highlight moves 10 pixels right and narrows by 10. Its
					// right edge stays at 212 either way.
					if (!MyFormBase.Jp())
					{
						selX += 10;
						selW -= 10;
					}
					if (this.select_ == 0)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)selX, (float)(y - 1), (float)selW, 14f);
					}
					// Touch ids 131072, 131073 and 131074 match select_ values 0, 1 and 2 for the
					// three selectable rows.
					GameView.AddTouch(g, 3, selX, y - 1, selW, 14, 131072);
					// Only buildings on maps_[0] with both flag bits 65536 and 16384 set take
					// part. If none qualifies, or none has a positive attraction_, the value stays
					// 0 and "--" is drawn instead.
					int bestAttraction = 0;
					for (int i = 0; i < this.apdat_.maps_[0].buildings_.Size(); i++)
					{
						Building building = (Building)this.apdat_.maps_[0].buildings_.ElementAt(i);
						if (building.Check(65536))
						{
							if (building.Check(16384))
							{
								if (bestAttraction < building.attraction_)
								{
									bestAttraction = building.attraction_;
								}
							}
						}
					}
					if (bestAttraction == 0)
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString("--", 150f, (float)y, 2);
					}
					else
					{
						this.apdat_.DrawNumImage(g, 74, string.Empty, (long)bestAttraction, string.Empty, 150, y, 0, 2);
					}
					if (this.select_ == 0)
					{
						this.apdat_.resCom_.seb[0].Draw(g, 220f, (float)(y + 6), this.apdat_.resCom_.img, -1);
					}
					y += 16;
					int passengers = 0;
					// Counts humans on maps_[0] whose type_ is 1 and whose home_ is set.
					for (int j = 0; j < this.apdat_.maps_[0].allHumans_.Size(); j++)
					{
						Human human = (Human)this.apdat_.maps_[0].allHumans_.ElementAt(j);
						if (human.type_ == 1 && human.home_ != null)
						{
							passengers++;
						}
					}
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("乗船客", (float)x, (float)y);
					if (this.select_ == 1)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)selX, (float)(y - 1), (float)selW, 14f);
					}
					GameView.AddTouch(g, 3, selX, y - 1, selW, 14, 131073);
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LT("<0>", new object[]
					{
						(long)passengers
					}), 150f, (float)y, 2);
					if (this.select_ == 1)
					{
						this.apdat_.resCom_.seb[0].Draw(g, 220f, (float)(y + 6), this.apdat_.resCom_.img, -1);
					}
					y += 16;
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("維持費", (float)x, (float)y);
					if (this.select_ == 2)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)selX, (float)(y - 1), (float)selW, 14f);
					}
					GameView.AddTouch(g, 3, selX, y - 1, selW, 14, 131074);
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LT("<0>/月", new object[]
					{
						MyFormBase.YEN((long)this.apdat_.GetTotalUpkeep())
					}), 150f, (float)y, 2);
					if (this.select_ == 2)
					{
						this.apdat_.resCom_.seb[0].Draw(g, 220f, (float)(y + 6), this.apdat_.resCom_.img, -1);
					}
					y += 16;
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("来客", (float)x, (float)y);
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LT("<0>人", new object[]
					{
						JString.ValueOf(this.apdat_.save_.ints[21])
					}), 115f, (float)y, 4);
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("適用相性", 125f, (float)y);
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LT("<0>個", new object[]
					{
						(long)this.apdat_.maps_[0].GetBonusNum()
					}), (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float)y, 4);
					y += 16;
					y += 2;
					// There is one row per exam rank, four in all. Each row first draws five empty
					// star frames, then overlays the earned ones.
					for (int k = 0; k < 4; k++)
					{
						this.apdat_.resCom_.DrawSeb(g, (float)(x + 80 - 2), (float)y, 112, 4 + k);
						int starsX = x + 85;
						int starsY = y - 1;
						for (int l = 0; l < 5; l++)
						{
							int starX = starsX + l * 18 + 2;
							this.apdat_.resCom_.DrawSeb(g, (float)starX, (float)starsY, 116, 0);
						}
						// Element 0 of the rank entry is the number of full stars and element 1 is
						// a half-star flag.
						int[] rankParam = AppData.EXAM_RANK_PARAM[this.apdat_.greatestExamRank_[k]];
						int stars = rankParam[0];
						int halfStar = rankParam[1];
						// The loop runs to 6 so that a half star can follow five full stars at
						// position 5. In that case it is moved 2 pixels left and 1 pixel down.
						for (int m = 0; m < 6; m++)
						{
							int starX = starsX + m * 18 + 2;
							if (m < stars)
							{
								this.apdat_.resCom_.DrawSeb(g, (float)starX, (float)starsY, 116, 1);
								int[] sprite = this.apdat_.resCom_.seb[116].GetSprite(1, 0);
								// A 2-pixel strip sweeps across the star. shineLeft runs from -15
								// to 13 in steps of 2 over 15 ticks and is clamped to the sprite
								// width from sprite[4]. At tick 10 it spans 5 to 7. At tick 0 its
								// width is 0, so nothing is drawn.
								int shineLeft = -15 + this.loopCounter_ % 15 * 2;
								int shineRight = AppData.Clamp(shineLeft + 2, 0, sprite[4] - 1);
								if (shineLeft < 0)
								{
									shineLeft = 0;
								}
								int shineWidth = shineRight - shineLeft;
								if (shineWidth > 0)
								{
									// Render mode 1 is used only for the strip and mode 0 is
									// restored right after, so later drawing is unaffected.
									g.SetRenderMode(1, 255, 255);
									g.DrawImage(this.apdat_.resCom_.img[sprite[1]], (float)(starX + sprite[6] + shineLeft), (float)(starsY + sprite[7]), sprite[2] + shineLeft, sprite[3], shineWidth, sprite[5]);
									g.SetRenderMode(0, 255, 0);
								}
							}
							if (m == stars)
							{
								if (halfStar == 1)
								{
									if (stars == 5)
									{
										starX -= 2;
										starsY++;
									}
									this.apdat_.resCom_.DrawSeb(g, (float)starX, (float)starsY, 110, 0);
									int[] sprite = this.apdat_.resCom_.seb[110].GetSprite(0, 0);
									int shineLeft = -15 + this.loopCounter_ % 15 * 2;
									int shineRight = AppData.Clamp(shineLeft + 2, 0, sprite[4] - 1);
									if (shineLeft < 0)
									{
										shineLeft = 0;
									}
									int shineWidth = shineRight - shineLeft;
									if (shineWidth > 0)
									{
										g.SetRenderMode(1, 255, 255);
										g.DrawImage(this.apdat_.resCom_.img[sprite[1]], (float)(starX + sprite[6] + shineLeft), (float)(starsY + sprite[7]), sprite[2] + shineLeft, sprite[3], shineWidth, sprite[5]);
										g.SetRenderMode(0, 255, 0);
									}
								}
							}
						}
						y += 16;
					}
					y = GetBoxFooterY(wnd[MyFormBase.WNDRET_BOX_BOTTOM]);
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					string hint = string.Empty;
					// The hint follows select_. Any value outside 0 to 2 leaves it empty.
					if (this.select_ == 0)
					{
						hint = "船内で最も魅力的な施設です";
					}
					if (this.select_ == 1)
					{
						hint = "現在乗船している人数です";
					}
					if (this.select_ == 2)
					{
						hint = "毎月引かれる維持費の合計です";
					}
					g.DrawString(hint, 120f, (float)y, 2);
				}
				else if (this.page_ == 1)
				{
					x -= 10;
					// select_ indexes periodNames here, so on this page it must be 0 or 1.
					string[] periodNames = new string[]
					{
						"年間収支",
						"月間収支"
					};
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(periodNames[this.select_], (float)(x + 10), (float)y);
					g.DrawString("収入", (float)(x + 88), (float)y);
					g.DrawString("支出", (float)(x + 166), (float)y);
					this.DrawScroll(g, wnd, 2, 1, 0, 131072);
					x = wnd[MyFormBase.WNDRET_BOX_LEFT] + 10;
					y = wnd[MyFormBase.WNDRET_BOX_TOP];
					long totalIncome = 0L;
					long totalExpense = 0L;
					// (select_+1)%2 swaps the index, so select_ 0 reads report 1 and select_ 1
					// reads report 0. In each report, row 0 holds income and row 1 holds expense.
					long[][] recordReport = this.apdat_.recordReports_[(this.select_ + 1) % 2];
					// Rows 0 to 6 come from the report. Row 7 shows the running totals instead of
					// reading entry 7, which appears below as the visitor count.
					for (int n = 0; n <= 7; n++)
					{
						int rowY = y + 9 + n * 16;
						string label = string.Empty;
						long income = 0L;
						long expense = 0L;
						if (n == 7)
						{
							label = "合計";
							income = totalIncome;
							expense = totalExpense;
						}
						else
						{
							label = AppData.REPORTTEXT[n];
							income = recordReport[0][n];
							expense = recordReport[1][n];
							totalIncome += income;
							totalExpense += expense;
						}
						int indent = 0;
						if (!MyFormBase.Jp())
						{
							indent = 20;
						}
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(MyFormBase.LF("10,,+1"), label, (float)(x + 64 + indent), (float)rowY, 4);
						int[] evenlyDivisionArea = this.apdat_.GetEvenlyDivisionArea(x + 69 + indent, wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10, 5, 0, 2);
						// REPORTFLAGS bit 1 controls whether a row shows income and bit 2 whether
						// it shows expense. This also applies to the total row.
						if (BitUtil.Check(AppData.REPORTFLAGS[n], 1))
						{
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 200));
							g.DrawString(MyFormBase.LF("10,,+1"), MyFormBase.YEN("\\", income), (float)evenlyDivisionArea[1], (float)rowY, 4);
						}
						evenlyDivisionArea = this.apdat_.GetEvenlyDivisionArea(x + 148, wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10, 5, 1, 2);
						if (BitUtil.Check(AppData.REPORTFLAGS[n], 2))
						{
							g.SetColor(Graphics.GetColorOfRGB(200, 30, 30));
							g.DrawString(MyFormBase.LF("10,,+1"), MyFormBase.YEN("\\", expense), (float)evenlyDivisionArea[1], (float)rowY, 4);
						}
						g.SetColor(Graphics.GetColorOfRGB(240, 240, 255));
						g.DrawLine((float)(x + 24), (float)(rowY + 12), (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 6), (float)(rowY + 12), 1f);
					}
					y = GetBoxFooterY(wnd[MyFormBase.WNDRET_BOX_BOTTOM]);
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString("来客", (float)(x + 100), (float)y);
					g.DrawString("人", (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float)y, 4);
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 200));
					g.DrawString(JString.ValueOf(recordReport[0][7]), (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10 - 14), (float)y, 4);
				}
			}
			else if (this.type_ == 20)
			{
				int flags = MyFormBase.WNDFLAG_BOX;
				// Paging is offered only when human_ is set. Page 1 reads human_.actionRecord_
				// directly and needs it.
				if (this.human_ != null)
				{
					flags |= (MyFormBase.WNDFLAG_LEFT_ARW | MyFormBase.WNDFLAG_RIGHT_ARW);
				}
				int[] wnd = this.DrawWindow(g, 218, 186, "乗船客の情報", 8, 24, 21, 80, flags, this.page_, 2);
				this.apdat_.DrawBox(g, wnd[MyFormBase.WNDRET_BOX_LEFT], wnd[MyFormBase.WNDRET_BOX_TOP], wnd[MyFormBase.WNDRET_BOX_RIGHT], wnd[MyFormBase.WNDRET_BOX_BOTTOM]);
				Character character = this.chara_;
				int x = wnd[MyFormBase.WNDRET_BOX_LEFT] + 10;
				int y = GetBoxHeaderY(wnd[MyFormBase.WNDRET_BOX_TOP]);
				if (this.page_ == 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(character.name_, 115f, (float)y, 2);
					string kind = string.Empty;
					// Three labels are possible. The first applies when the live human has an
					// inviteInvest_ or the character has bit 256. The second applies when there is
					// no human or its customerType_ is 0. Otherwise the third applies.
					if ((this.human_ != null && this.human_.inviteInvest_ != -1) || character.Check(256))
					{
						kind = "特別客";
					}
					else if (this.human_ == null || this.human_.customerType_ == 0)
					{
						kind = "旅行客";
					}
					else
					{
						kind = "移動客";
					}
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(kind, (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float)y, 4);
					this.apdat_.resCom_.DrawSeb(g, (float)x, (float)(y - 4), 101, this.apdat_.countryData_[character.hometown_].island_);
					y = wnd[MyFormBase.WNDRET_BOX_TOP] + 7 + 4;
					int humanX = x + 30;
					// The frame advances 3 every 5 loop ticks and wraps at body layer 7's frame
					// count.
					this.apdat_.DrawHuman(g, humanX, y + 29, 7, this.loopCounter_ / 5 * 3 % this.apdat_.resBody_.seb[7].GetMaxFrame(), 1, character);
					humanX += 30;
					y += 2;
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(MyFormBase.LF("10,,+1"), "出身地", 100f, (float)y);
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LF("10,,+1"), this.apdat_.countryData_[character.hometown_].name_, (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float)y, 4);
					y += 16;
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(MyFormBase.LF("10,-12,+1"), "海域", 112f, (float)y);
					AreaData areaData = this.apdat_.areaData_[this.apdat_.countryData_[character.hometown_].area_];
					this.apdat_.DrawIcon(g, wnd[MyFormBase.WNDRET_BOX_RIGHT] - 5 - 16, y - 2, areaData.icon_);
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LF("10,,+1"), areaData.name_, (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 5 - 16 - 5), (float)y, 4);
					y += 18;
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(MyFormBase.LF("10,,+1"), "所持金", 100f, (float)y);
					// A live human's money_ takes precedence over the character's stored amount.
					int money = character.GetMoney();
					if (this.human_ != null)
					{
						money = this.human_.money_;
					}
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LF("10,,+1"), MyFormBase.YEN((long)money), (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 5), (float)y, 4);
					y += 24;
					// Fans and expectation are hidden for characters with bit 256. The same bit
					// switches the bottom line to the animated dots.
					if (!character.Check(256))
					{
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(MyFormBase.LF("10,,+1"), "ﾌｧﾝ数", (float)x, (float)y);
						this.apdat_.DrawNumImage(g, 71, string.Empty, (long)character.fan_, string.Empty, 95, y + 1, 0, 4);
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(MyFormBase.LF("10,,+1"), "期待感", 100f, (float)y);
						// With bit 512 the thresholds are 1, 3, 6 and 9. Without it they are 3, 6,
						// 10 and 15. Each reached threshold adds one star to a minimum of 1. For
						// example, hope_ 7 gives 4 stars with the bit and 3 without.
						int hopeStars = 1;
						if (character.Check(512))
						{
							if (character.hope_ >= 9)
							{
								hopeStars = 5;
							}
							else if (character.hope_ >= 6)
							{
								hopeStars = 4;
							}
							else if (character.hope_ >= 3)
							{
								hopeStars = 3;
							}
							else if (character.hope_ >= 1)
							{
								hopeStars = 2;
							}
						}
						else if (character.hope_ >= 15)
						{
							hopeStars = 5;
						}
						else if (character.hope_ >= 10)
						{
							hopeStars = 4;
						}
						else if (character.hope_ >= 6)
						{
							hopeStars = 3;
						}
						else if (character.hope_ >= 3)
						{
							hopeStars = 2;
						}
						for (int star = 0; star < 5; star++)
						{
							int starFrame = 0;
							if (star < hopeStars)
							{
								starFrame = 1;
							}
							// The stars are right-aligned. Star 0 sits 75 pixels left of the box
							// edge and star 4 sits 23 pixels left of it.
							this.apdat_.resCom_.DrawSeb(g, (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10 - (5 - star) * 13), (float)(y - 1), 104, starFrame);
						}
					}
					y += 18;
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(MyFormBase.LF("10,,+1"), "ﾃﾝｼｮﾝ", 100f, (float)y);
					int num51 = 13;
					int barWidth = 50;
					int drawX = wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10 - barWidth;
					g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
					g.FillRect((float)drawX, (float)(y + 9), (float)(barWidth - 1), 3f);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.FillRect((float)(drawX + 1), (float)(y + 9 + 1), (float)(barWidth - 3), 1f);
					// The bar fills 47 pixels at most. For example, 30 of a maximum of 60 gives
					// 30*47/60 = 23. With no human the bar stays empty.
					int fillWidth = this.human_ == null ? 0 : this.human_.exchangeDeciaml_ * (barWidth - 3) / this.human_.GetExchangeDeciamlMax();
					if (fillWidth > 0)
					{
						g.SetColor(Graphics.GetColorOfRGB(0, 255, 0));
						g.FillRect((float)(drawX + 1), (float)(y + 9 + 1), (float)fillWidth, 1f);
					}
					// The two icons are spaced num51 (13) pixels apart. An icon is lit when its
					// slot is below exchange_.
					drawX = wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10 - (num51 * 2 - 1);
					for (int slot = 0; slot < 2; slot++)
					{
						int iconFrame = 0;
						if (this.human_ != null && slot < this.human_.exchange_)
						{
							iconFrame = 1;
						}
						this.apdat_.resCom_.DrawSeb(g, (float)drawX, (float)(y - 1), 92, iconFrame);
						drawX += num51;
					}
					y = wnd[MyFormBase.WNDRET_BOX_BOTTOM] - 12 - 8;
					if (character.Check(256))
					{
						string label = MyFormBase.LT("審査中");
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(MyFormBase.LF("10,,+1"), label, (float)x, (float)y);
						int dotsX = x + 55;
						int dotWidth = 12;
						// The animated dots fill the space after the label. The number shown
						// cycles from 0 to dotSteps-1, changing every 2 ticks. Outside Japanese,
						// the label and the dot are measured with a size-10 font.
						int dotsSpace = wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10 - dotWidth - dotsX + 11;
						if (!MyFormBase.Jp())
						{
							Font font = new Font(g.GetFont(null));
							font.SetSize(10, true);
							dotsX += font.StringWidth(label);
							dotWidth = font.StringWidth("・");
							dotsSpace = wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10 - dotWidth - dotsX + 11;
						}
						int dotSteps = dotsSpace / dotWidth + 1;
						for (int dot = 0; dot < this.loopCounter_ / 2 % dotSteps; dot++)
						{
							g.DrawString(MyFormBase.LF("10,,+1"), "・", (float)(dotsX + dot * dotWidth), (float)y);
						}
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(MyFormBase.LF("10,,+1"), "評価", (float)x, (float)y);
						drawX = x + 30;
						// num51 is reused as the gauge width, running from x+30 to 50 pixels left
						// of the box edge.
						num51 = wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10 - 40 - drawX;
						// The gauge maximum is the satisfaction maximum when bit 16 is set, and
						// the estimation maximum otherwise. estimation_ is what gets measured
						// either way.
						int gaugeMax = character.GetEstimationMax();
						if (character.Check(16))
						{
							gaugeMax = character.GetSatisfactionMax();
						}
						this.apdat_.DrawSeb(g, drawX, y, this.apdat_.resCom_.seb[66], this.apdat_.resCom_.img, 0, 1000, 1000, num51, -1);
						this.apdat_.resCom_.DrawSeb(g, (float)(drawX + num51), (float)y, 66, 1);
						if (character != null)
						{
							// The fill is estimation_*(width-6)/(gaugeMax-1), capped at width-6,
							// so gaugeMax must be above 1. For example, a width of 100, a maximum
							// of 11 and estimation 5 give 5*94/10 = 47.
							fillWidth = AppData.ClampMax(character.estimation_ * (num51 - 6) / (gaugeMax - 1), num51 - 6);
							if (fillWidth > 0)
							{
								this.apdat_.DrawSeb(g, drawX + 3, y + 3, this.apdat_.resCom_.seb[67], this.apdat_.resCom_.img, 0, 1000, 1000, fillWidth, -1);
							}
						}
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(MyFormBase.LF("10,,+1"), character.estimation_ + "/" + gaugeMax, (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float)y, 4);
					}
					y += 16;
					y = GetBoxFooterY(wnd[MyFormBase.WNDRET_BOX_BOTTOM]);
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("乗船客の情報です", 120f, (float)y, 2);
				}
				else if (this.page_ == 1)
				{
					// Each record is an object array. Element 0 is the facility name. Element 1 is
					// an int array whose slots 1 and 2 hold the fee and the satisfaction, with -1
					// meaning none. rows adds one for the total line.
					Vector records = this.human_.actionRecord_;
					int rows = records.Size() + 1;
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("施設", (float)x, (float)y);
					g.DrawString("料金", (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float)y, 4);
					g.DrawString("満足", (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 80), (float)y, 4);
					this.DrawScroll(g, wnd, rows, 7, 0, -1);
					y = wnd[MyFormBase.WNDRET_BOX_TOP] + 7;
					// At most 7 rows are drawn, starting at scrollValue_. The total row appears
					// only when it is scrolled into view.
					for (int row = this.scrollValue_; row < this.scrollValue_ + 7; row++)
					{
						if (row >= rows)
						{
							break;
						}
						if (row == records.Size())
						{
							g.SetColor(Graphics.GetColorOfRGB(133, 207, 242));
							g.DrawLine((float)(wnd[MyFormBase.WNDRET_BOX_LEFT] + 2), (float)y, (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 3), (float)y, 1f);
							y += 4;
							g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
							g.DrawString(MyFormBase.LF("10,,+1"), "合計", (float)x, (float)y);
							// The totals cover every record, not only the visible ones. Entries of
							// -1 are skipped.
							int totalFee = 0;
							int totalSatisfaction = 0;
							for (int i = 0; i < records.Size(); i++)
							{
								object[] record = (object[])records.ElementAt(i);
								int[] values = (int[])record[1];
								if (values[1] != -1)
								{
									totalFee += values[1];
								}
								if (values[2] != -1)
								{
									totalSatisfaction += values[2];
								}
							}
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							g.DrawString(MyFormBase.LF("10,,+1"), MyFormBase.YEN((long)totalFee), (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float)y, 4);
							g.DrawString(MyFormBase.LF("10,,+1"), MyFormBase.LT("<0>", new object[]
							{
								(long)totalSatisfaction
							}), (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 80), (float)y, 4);
						}
						else
						{
							object[] record = (object[])records.ElementAt(row);
							int[] values = (int[])record[1];
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							g.DrawString(MyFormBase.LF("10,,+1"), (string)record[0], (float)x, (float)y);
							g.DrawString(MyFormBase.LF("10,,+1"), (values[1] != -1) ? MyFormBase.YEN((long)values[1]) : string.Empty, (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float)y, 4);
							g.DrawString(MyFormBase.LF("10,,+1"), (values[2] != -1) ? MyFormBase.LT("<0>P", new object[]
							{
								(long)values[2]
							}) : string.Empty, (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 80), (float)y, 4);
						}
						y += 16;
					}
					y = GetBoxFooterY(wnd[MyFormBase.WNDRET_BOX_BOTTOM]);
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("利用した施設の履歴です", 120f, (float)y, 2);
				}
			}
			else if (this.type_ == 21)
			{
				int[] wnd = this.DrawWindow(g, 218, 186, "アイテムの購入", 8, 24, 21, 80, MyFormBase.WNDFLAG_BOX);
				int x = wnd[MyFormBase.WNDRET_BOX_LEFT] + 10;
				int y = GetBoxHeaderY(wnd[MyFormBase.WNDRET_BOX_TOP]);
				this.DrawScroll(g, wnd, this.ary1_.Size(), 5, 0, 131072);
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString("価格", (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float)y, 4);
				g.DrawString("在庫", (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 80 + 9), (float)y, 4);
				g.DrawString("合計", (float)x, (float)y);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(MyFormBase.LT("<0>種類", new object[]
				{
					(long)this.ary1_.Size()
				}), (float)(x + 65), (float)y, 4);
				y = wnd[MyFormBase.WNDRET_BOX_TOP] + 7;
				for (int row = this.scrollValue_; row < this.scrollValue_ + 5; row++)
				{
					if (row >= this.ary1_.Size())
					{
						break;
					}
					// ary1_ holds item ids boxed as JInteger.
					int itemId = ((JInteger)this.ary1_.ElementAt(row)).IntValue();
					ItemData itemData = this.apdat_.itemData_[itemId];
					if (this.select_ == row)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect((float)(x - 1), (float)(y - 1), (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10 - x + 1), 14f);
					}
					// The row index sits in the low bits of the touch id, above 131072.
					GameView.AddTouch(g, 11, x - 1, y - 1, wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10 - x + 2, 14, 131072 | row, TouchOption.Create(16));
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LF("10,,+1"), itemData.name_, (float)(x + 20), (float)y);
					int purchaseCost = itemData.GetPurchaseCost();
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					// The price turns red when save_.lngs[0], the balance that AddMoney and
					// SubMoney change, is below the cost.
					if (this.apdat_.save_.lngs[0] < (long)purchaseCost)
					{
						g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
					}
					g.DrawString(MyFormBase.LF("10,,+1"), MyFormBase.YEN((long)purchaseCost), (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float)y, 4);
					this.apdat_.DrawIcon(g, x, y - 3, itemData.icon_);
					if (itemData.new_)
					{
						this.apdat_.resCom_.DrawSeb(g, (float)(x - 6), (float)(y - 2), 108);
					}
					// The stock count is shown only when saleNum_ is not -1 and bit 2 is clear.
					if (itemData.saleNum_ != -1)
					{
						if (!itemData.Check(2))
						{
							this.apdat_.DrawNumImage(g, 31, string.Empty, (long)itemData.saleNum_, string.Empty, wnd[MyFormBase.WNDRET_BOX_RIGHT] - 80, y + 2, 0, 4);
						}
					}
					if (this.select_ == row)
					{
						this.apdat_.resCom_.seb[1].Draw(g, (float)(x - 10), (float)(y + 6), this.apdat_.resCom_.img, -1);
					}
					y += 16;
					// For a new item, each call that draws its row increments list2_ at the item's
					// id, so the count grows for as long as the row stays on screen.
					if (itemData.new_)
					{
						this.list2_[itemData.id_]++;
					}
				}
				// With an empty list the loop never moves y, so the message lands on the first row
				// position.
				if (this.ary1_.Size() == 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString("在庫切れです", 120f, (float)y, 2);
				}
				y = wnd[MyFormBase.WNDRET_BOX_BOTTOM] - 21 - 16;
				g.SetColor(Graphics.GetColorOfRGB(133, 207, 242));
				g.DrawLine((float)(wnd[MyFormBase.WNDRET_BOX_LEFT] + 2), (float)y, (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 3), (float)y, 1f);
				y += 4;
				ItemData selectedItem = null;
				// With no entry at select_, nothing is drawn in the description area.
				if (this.select_ < this.ary1_.Size())
				{
					selectedItem = this.apdat_.itemData_[((JInteger)this.ary1_.ElementAt(this.select_)).IntValue()];
				}
				if (selectedItem != null)
				{
					if (selectedItem.Check(16))
					{
						TextLayout.Draw(MyFormBase.LF("10,,+1"), g, selectedItem.explain_, (float)(wnd[MyFormBase.WNDRET_BOX_LEFT] + 10), (float)y, (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - wnd[MyFormBase.WNDRET_BOX_LEFT] - 20), 32f, Graphics.GetColorOfRGB(30, 30, 30), 4, 0);
					}
					else
					{
						TextLayout.Draw(MyFormBase.LF("10,,+1"), g, selectedItem.explain_, (float)(wnd[MyFormBase.WNDRET_BOX_LEFT] + 10), (float)y, (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - wnd[MyFormBase.WNDRET_BOX_LEFT] - 20), 32f, Graphics.GetColorOfRGB(30, 30, 30), 4, 0);
					}
					if (!selectedItem.Check(2))
					{
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(MyFormBase.LF(",+22"), "所有数", 130f, (float)(y + 16));
						// Category 2 items report the owned count from haveChipModels_, indexed by
						// element 1 of their first purchase script, instead of stock_.
						int owned = selectedItem.stock_;
						if (selectedItem.category_ == 2)
						{
							owned = this.apdat_.haveChipModels_[selectedItem.purchaseScript_[0][1]];
						}
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(MyFormBase.LT("<0>", new object[]
						{
							(long)owned
						}), (float)(wnd[MyFormBase.WNDRET_BOX_RIGHT] - 10), (float)(y + 16), 4);
					}
				}
				x = wnd[MyFormBase.WNDRET_BOX_LEFT] + 5;
				y = GetBoxFooterY(wnd[MyFormBase.WNDRET_BOX_BOTTOM]);
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString("決定キーで購入します", 120f, (float)y, 2);
			}
			else
			{
				// Every type_ not handled above is drawn by _draw2_2.
				this._draw2_2(g);
			}
		}
	}
}
