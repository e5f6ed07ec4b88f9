/*
 * Turns touches on the game map into camera panning, cursor movement, pinch zoom and taps that
 * pick people or build cells. OnTouchCamera branches on the event type. A touch-down (0) decides
 * whether the gesture drags the camera or the build cursor, and a move (8) applies that drag and
 * keeps a short history of deltas. A tap (5) acts only when that history is empty, a release (1)
 * turns the history into inertia, and type 12 zooms. Screen points become world points through
 * camX_, camY_, VIEW_Y and scale_, which SetScale and SetCameraPosition keep consistent, and save
 * slots ints[4] and ints[5] hold the cursor's world position for most of these paths.
 */
using System;
using bririlin.unity.math;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.form;
using bririlin.unity.util;
using main;
using data;
using game;
using surface;
using java.lang;
namespace form
{
	using Image = bririlin.unity.ui.Image;
	using Canvas = bririlin.unity.ui.Canvas;
	using Graphics = bririlin.unity.ui.Graphics;
	using Vector3D = bririlin.unity.m3d4.util3d.Vector3D;

	public partial class GameForm : MyFormBase
	{
		public void OnTouchCamera(int type, int v, TouchEvent e)
		{
			TouchComponent component = e.component;
			int[] point = null;
			// Screen to world: scale_ is a percentage, so at scale_ 200 a touch at e.x 60 lies 30
			// world units right of camX_. The vertical coordinate first drops the VIEW_Y band at
			// the top of the view.
			int touchX = this.camX_ + e.x * 100 / this.scale_;
			int touchY = this.camY_ + (e.y - VIEW_Y) * 100 / this.scale_;
			// The drag delta of this event, converted to world units with the same scale.
			float x = e.dx * 100 / this.scale_;
			float y = e.dy * 100 / this.scale_;
			switch (type)
			{
				case 0:
				{
					// A new gesture starts with an empty delta history and no inertia, and it
					// drags the camera unless a hit on the build cursor below changes that.
					this.touchCameraPoint_.RemoveAllElements();
					this.touchCameraSpeed_.Set(0f, 0f, 0f);
					this.touchDragCamera_ = true;
					this.touchBuildDrag_ = false;
					this.cursorHideWait_ = 40;
					// The down position in screen pixels feeds the 4-pixel slop test in case 8,
					// and buildLock_ stays set until the finger leaves that square.
					this.buildDownX_ = e.x;
					this.buildDownY_ = e.y;
					this.isBuildTrack_ = false;
					this.buildLock_ = true;
					this.touchBuildDragFrame_ = 0;
					if (this.state_ == 0)
					{
						// In state 0 the cursor jumps to the touched point, and the person under
						// it, if any, becomes the focus.
						this.apdat_.save_.ints[4] = touchX;
						this.apdat_.save_.ints[5] = touchY;
						MapChip g = this.GetCursorChip();
						Human h = this.GetHuman();
						if (h == null)
						{
							// With nobody under the finger, the focus is dropped when the cursor
							// chip carries flag 16 or once focusWait_ has run down to zero.
							if (this.focus_ != null)
							{
								if (g != null && g.Check(16))
								{
									this.focus_ = null;
								}
								if (this.focusWait_ <= 0)
								{
									this.focus_ = null;
								}
							}
						}
						else
						{
							// A newly touched person gets focusWait_ 6, starts untracked and gets
							// a touch effect of kind 2 pointing at them; touching the same person
							// again changes nothing here.
							if (this.focus_ != h)
							{
								this.focus_ = h;
								this.focusWait_ = 6;
								this.trackingFocus_ = false;
								TouchEffect effect = this.view_.AddEffect(2, 0, 0, -1, null);
								effect.arg_ = this.focus_;
							}
						}
					}
					else
					{
						// In states 1 to 4, a touch on the cursor's own cell, matched by index or
						// by CheckTouchCell's padded rectangle, drags the cursor instead of the
						// camera.
						if (this.state_ == 1 || this.state_ == 2 || this.state_ == 3 || this.state_ == 4)
						{
							this.touchBuildDrag_ = false;
							MapChip ch = this.GetChip(touchX, touchY);
							if (ch != null)
							{
								int di = ch.xi_;
								int dj = ch.yi_;
								int[] lastDrag = this.GetBuildRoadLastLocation();
								if (lastDrag != null)
								{
									if (di == lastDrag[0] && dj == lastDrag[1] || this.CheckTouchCell(lastDrag[2], lastDrag[0], lastDrag[1], touchX, touchY))
									{
										this.touchBuildDrag_ = true;
										this.touchDragCamera_ = false;
										// With no road start set, key 1048576 is sent at once, and
										// the dummy entry makes the history non-empty so the tap
										// handling in case 5, which needs an empty history, does
										// not fire again for this touch.
										if (this.state_ == 2 && this.buildRoadStartX_ == -1)
										{
											this.touchCameraPoint_.AddElement(new int[2]);
											this.canvas_.KeyClick(1048576);
										}
									}
								}
							}
						}
						else
						{
							// State 7 applies the same on-cell test against the cursor chip, using
							// that chip's own deck.
							if (this.state_ == 7)
							{
								this.touchBuildDrag_ = false;
								MapChip dch = this.GetChip(touchX, touchY);
								MapChip cap = this.GetCursorChip();
								if (dch != null && cap != null)
								{
									int dxi = dch.xi_;
									int dyi = dch.yi_;
									if (dxi == cap.xi_ && dyi == cap.yi_ || this.CheckTouchCell(cap.deck_, cap.xi_, cap.yi_, touchX, touchY))
									{
										this.touchBuildDrag_ = true;
										this.touchDragCamera_ = false;
									}
								}
							}
							else
							{
								if (this.state_ == 6)
								{
									this.touchBuildDrag_ = false;
								}
							}
						}
					}
					break;
				}
				
				case 8:
				{
					// Moves within 4 pixels of the down point on both axes are ignored until the
					// first larger one clears buildLock_ for the rest of the gesture.
					if (this.buildLock_ && (System.Math.Abs(this.buildDownX_ - e.x) < 4 && System.Math.Abs(this.buildDownY_ - e.y) < 4))
					{
						break;
					}
					this.buildLock_ = false;
					if (this.touchDragCamera_)
					{
						// A delta longer than 25 world units in one event (squared length over
						// 625) sets touchSkip_.
						if (x * x + y * y > 625)
						{
							this.touchSkip_ = true;
						}
						this.cursorHideWait_ = 0;
						// In cursor states the drag shifts the cursor against the finger from its
						// stored position; in the others it pans the camera the same way.
						if (this.state_ == 6 || this.state_ == 1 || this.state_ == 2 || this.state_ == 3 || this.state_ == 7 || this.state_ == 4)
						{
							this.SetCursor(this.apdat_.save_.ints[4] - (int)x, this.apdat_.save_.ints[5] - (int)y);
						}
						else
						{
							this.SetCameraPosition(this.camX_ - (int)x, this.camY_ - (int)y);
						}
					}
					// A build-cursor drag puts the cursor directly under the finger.
					if (this.touchBuildDrag_)
					{
						this.apdat_.save_.ints[4] = touchX;
						this.apdat_.save_.ints[5] = touchY;
					}
					if (this.state_ == 1 || this.state_ == 2 || this.state_ == 3 || this.state_ == 7 || this.state_ == 4)
					{
						this.cursorHideWait_ = 40;
					}
					point = null;
					// The history keeps at most 5 deltas, newest at index 0; once it is full, the
					// oldest array is reused for the new delta, so after seven moves it holds
					// moves 7 down to 3.
					if (this.touchCameraPoint_.Size() < 5)
					{
						point = new int[]{(int)x, (int)y};
					}
					else
					{
						point = (int[])this.touchCameraPoint_.LastElement();
						point[0] = (int)x;
						point[1] = (int)y;
						this.touchCameraPoint_.RemoveElementAt(this.touchCameraPoint_.Size() - 1);
					}
					this.touchCameraPoint_.InsertElementAt(point, 0);
					break;
				}
				
				case 5:
				{
					// A tap counts only if no move was recorded since touch-down.
					if (this.touchCameraPoint_.Size() == 0)
					{
						if (this.state_ == 0)
						{
							if (this.focus_ != null)
							{
								// While tracking, a tap inside the 26 by 38 box that stands on the
								// focused person's feet, raised by their height, sends the key
								// click.
								if (this.trackingFocus_)
								{
									int cx = this.camX_ + e.x * 100 / this.scale_;
									int cy = this.camY_ + (e.y - VIEW_Y) * 100 / this.scale_;
									if (this.focus_.Visible() && BririlinMath.CheckHitPointRect(cx, cy, (int)this.focus_.x_ - 13, (int)(this.focus_.y_ - 38 - this.focus_.GetHeight()), 26, 38))
									{
										this.canvas_.KeyClick(1048576);
									}
								}
								else
								{
									// Otherwise the cursor is recentred on the screen and tracking
									// starts, and bit 1024 of ints[6] lets the explanatory talk
									// form appear only the first time.
									this.apdat_.save_.ints[4] = this.camX_ + this.GetGameWidth() / 2;
									this.apdat_.save_.ints[5] = this.camY_ + this.GetGameHeight() / 2;
									this.StartCatch(this.focus_);
									if (!BitUtil.Check(this.apdat_.save_.ints[6], 1024))
									{
										this.Push(SubForm.MakeTalkForm(0, "人の追跡を開始します。<br>このあと、もう一回人をタッチすると詳しい情報も見れます。", string.Empty));
										this.apdat_.save_.ints[6] |= 1024;
									}
								}
							}
							else
							{
								this.canvas_.KeyClick(1048576);
							}
						}
						// A tap that ends a build-cursor drag confirms with the key click and may
						// then add a placement effect of kind 3.
						if (this.touchBuildDrag_)
						{
							this.canvas_.KeyClick(1048576);
							MapChip tchip = this.GetCursorChip();
							bool repEnable = false;
							// In state 4 a replacement counts only when a source is set, the
							// target is permitted, and the target differs from the source in deck
							// or in either index.
							if (this.state_ == 4 && this.buildNo_ != -1 && this.replaceFromDeck_ != -1 && tchip != null && this.buildPermissions_[tchip.yi_][tchip.xi_])
							{
								if (tchip.deck_ != this.replaceFromDeck_ || tchip.xi_ != this.replaceFromX_ || tchip.yi_ != this.replaceFromY_)
								{
									repEnable = true;
								}
							}
							if (this.state_ == 1 && tchip != null && this.buildPermissions_[tchip.yi_][tchip.xi_] || this.state_ == 4 && repEnable)
							{
								ChipModel model = this.apdat_.chipModels_[this.buildNo_];
								// Models 116 and 117 get no placement effect.
								if (model.id_ != 116 && model.id_ != 117)
								{
									TouchEffect effect = this.view_.AddEffect(3, 0, 0, -1, null);
									effect.arg_ = new int[]{tchip.xi_, tchip.yi_, this.buildNo_, tchip.deck_};
								}
							}
						}
						else
						{
							if (this.state_ == 1 || this.state_ == 2 || this.state_ == 3 || this.state_ == 7 || this.state_ == 4)
							{
								int gx = this.camX_ + e.x * 100 / this.scale_;
								int gy = this.camY_ + (e.y - VIEW_Y) * 100 / this.scale_;
								MapChip ch = this.GetChip(gx, gy);
								// While a road is started in state 2, a chip on a deck other than
								// the start's deck is ignored.
								if (ch != null && this.state_ == 2 && this.buildRoadStartX_ != -1 && this.buildRoadStartDeck_ != ch.deck_)
								{
									ch = null;
								}
								if (ch != null)
								{
									// The cursor is recentred before StartCatch2 receives the
									// tapped chip.
									this.apdat_.save_.ints[4] = this.camX_ + this.GetGameWidth() / 2;
									this.apdat_.save_.ints[5] = this.camY_ + this.GetGameHeight() / 2;
									this.StartCatch2(ch);
								}
							}
							else
							{
								if (this.state_ == 8)
								{
									int stx = this.camX_ + e.x * 100 / this.scale_;
									int sty = this.camY_ + (e.y - VIEW_Y) * 100 / this.scale_;
									MapChip sch = this.GetChip(stx, sty);
									// In the stairway state only chips on the current deck, save
									// slot 37, are tested.
									if (sch != null && sch.deck_ == this.apdat_.save_.ints[37])
									{
										int sax = sch.xi_;
										int say = sch.yi_;
										ChipModel stairModel = this.apdat_.chipModels_[this.stairwayBuildModel_];
										// Top-left of the stairwell pattern, one cell past the
										// model footprint: a model 2 cells wide at stairwayBuildX_
										// 10 gives cmx 8.
										int cmx = this.stairwayBuildX_ - (stairModel.sizeWidth_ - 1) + - 1;
										int cmy = this.stairwayBuildY_ - (stairModel.sizeHeight_ - 1) + - 1;
										Map map = this.apdat_.maps_[0];
										Deck deck = map.deck_[this.apdat_.save_.ints[37]];
										int[] offset = map.GetOffset();
										int[][][] hanare = game.Building.STAIRWAY_STAIRWELL;
										for (int n = 0; n < hanare.Length; n++)
										{
											for (int m = 0; m < hanare.Length; m++)
											{
												int hsx = cmx + m;
												int hsy = cmy + n;
												// Null pattern entries are not part of the
												// stairwell; a hit on any other entry sends the key
												// click and ends the handler.
												if (hanare[n][m] == null)
												{
													continue;
												}
												if (hsx == sax && hsy == say)
												{
													this.canvas_.KeyClick(1048576);
													return;
												}
											}
										}
									}
								}
							}
						}
					}
					break;
				}
				
				// Touch up after a drag: inertia is the release's delta minus the newest kept one,
				// stored in the x and z components.
				case 1:
				{
					if (this.touchCameraPoint_.Size() > 0 && this.touchDragCamera_)
					{
						int[] sp = (int[])this.touchCameraPoint_.FirstElement();
						this.touchCameraSpeed_.Set((float)((int)x - sp[0]), 0f, (float)((int)y - sp[1]));
						this.touchCameraDecimal_.Set(0f, 0f, 0f);
					}
					this.touchDragCamera_ = false;
					break;
				}
				
				case 12:
				{
					this.touchBuildDrag_ = false;
					// Pinch input builds up in pinchScaleValue_, which may run up to 40 past the
					// maximum scale.
					this.pinchScaleValue_ = AppData.Clamp(this.pinchScaleValue_ + e.pinch, this.GetScaleMin(), this.GetScaleMax() + 40);
					int p = this.pinchScaleValue_;
					// Values above 100 lose 40, so every value from 100 to 140 gives scale 100 and
					// the zoom rests there for a while: 170 gives 130, and 120 gives 100.
					if (p > 100)
					{
						p = AppData.ClampMin(p - 40, 100);
					}
					this.SetScale(p);
					this.touchDragCamera_ = false;
					break;
				}
				
			}
		}

		/// <summary>
		/// Keeps the visible area inside the map's view rectangle, then recentres the cursor in
		/// that area.
		/// </summary>
		public void SetCameraPosition(int x, int y)
		{
			Map map = this.apdat_.maps_[0];
			int maxX = map.viewX_ + map.viewW_;
			int maxY = map.viewY_ + map.viewH_;
			this.camX_ = AppData.Clamp(x, map.viewX_, maxX - this.GetGameWidth());
			// Y is clamped to the minimum before the maximum, so when the map is shorter than the
			// visible height the upper limit wins.
			this.camY_ = AppData.ClampMin(y, map.viewY_);
			this.camY_ = AppData.ClampMax(this.camY_, maxY - this.GetGameHeight());
			this.apdat_.save_.ints[4] = this.camX_ + this.GetGameWidth() / 2;
			this.apdat_.save_.ints[5] = this.camY_ + this.GetGameHeight() / 2;
		}

		/// <summary>
		/// Returns a shared array that the next call overwrites.
		/// </summary>
		private int[] GetScaleRange()
		{
			this.getScaleRange_tmp[0] = this.GetScaleMin();
			this.getScaleRange_tmp[1] = this.GetScaleMax();
			return this.getScaleRange_tmp;
		}

		private int GetScaleMin()
		{
			// Views wider than 240 pixels cannot zoom out as far: the limit is 75 percent instead
			// of 60.
			if (this.view_.GetGameWidth() > 240)
			{
				return 75;
			}
			return 60;
		}

		private int GetScaleMax()
		{
			return 200;
		}

		/// <summary>
		/// Zooms around the centre of the view: with a 240-pixel view, going from 100 to 200 drops
		/// the visible width from 240 to 120, so camX_ moves right by 60.
		/// </summary>
		private void SetScale(int scale)
		{
			int[] range = this.GetScaleRange();
			scale = AppData.Clamp(scale, range[0], range[1]);
			if (scale == this.scale_)
			{
				return;
			}
			int oldGameWidth = this.GetGameWidth();
			int oldGameHeight = this.GetGameHeight();
			this.scale_ = scale;
			this.SetCameraPosition(this.camX_ - (this.GetGameWidth() - oldGameWidth) / 2, this.camY_ - (this.GetGameHeight() - oldGameHeight) / 2);
		}

		/// <summary>
		/// Visible world width: at scale_ 50 a 240-pixel view shows 480 units.
		/// </summary>
		public int GetGameWidth()
		{
			return this.view_.GetGameWidth() * 100 / this.scale_;
		}

		public int GetGameHeight()
		{
			// The height leaves out the VIEW_Y band.
			return (this.view_.GetGameHeight() - VIEW_Y) * 100 / this.scale_;
		}

		internal Human GetHuman()
		{
			// Finds the person under the cursor, with 6 units of extra slack in each direction.
			return this.GetHuman(this.apdat_.save_.ints[4], this.apdat_.save_.ints[5]);
		}

		internal Human GetHuman(int x, int y)
		{
			return this.GetHuman(x, y, 6, 6);
		}

		/// <summary>
		/// The hit box is 16+px wide and 28+py tall, centred on the painted x and ending at the
		/// painted y, and points on its edges do not count. Only type 1 humans that are drawn,
		/// visible and lack flag 512 are tested, and among the hits the one whose point 15 units
		/// above its position lies closest wins.
		/// </summary>
		internal Human GetHuman(int x, int y, int px, int py)
		{
			int ww = 16 + px;
			int hh = 28 + py;
			Human result = null;
			// Starts at int.MaxValue so that the first hit replaces it.
			int minDis = 2147483647;
			for (int n = 0; n < this.apdat_.maps_[0].allHumans_.Size(); n++)
			{
				Human human = (Human)this.apdat_.maps_[0].allHumans_.ElementAt(n);
				if (human.type_ != 1 || human.Check(512) || !human.draw_)
				{
					continue;
				}
				int[] p = human.paintInfo_[0];
				int left = p[5] - human.paintCalcOffsetX_ - ww / 2;
				int top = p[6] - human.paintCalcOffsetY_ - hh;
				bool hit = left < x && x < left + ww && top < y && y < top + hh;
				if (hit && human.Visible())
				{
					int dx = (int)(human.x_ - x);
					int dy = (int)(human.y_ - 15 - y);
					int dis = dx * dx + dy * dy;
					if (dis < minDis)
					{
						result = human;
						minDis = dis;
					}
				}
			}
			return result;
		}

		public int GetViewOffsetX()
		{
			// Drawing offsets are the negated camera position, with the Y offset pushed down by
			// VIEW_Y.
			return 0 - this.camX_;
		}

		public int GetViewOffsetY()
		{
			return VIEW_Y - this.camY_;
		}

		public MapChip GetBuildRoadLast()
		{
			return this.GetCursorChip();
		}

		/// <summary>
		/// Returns [xi, yi, deck] of the cursor chip in an array shared between calls, or null when
		/// there is no cursor chip.
		/// </summary>
		public int[] GetBuildRoadLastLocation()
		{
			MapChip chip = this.GetBuildRoadLast();
			if (chip != null)
			{
				int[] result = this.getBuildRoadLastLocation_result;
				result[0] = chip.xi_;
				result[1] = chip.yi_;
				result[2] = chip.deck_;
				return result;
			}
			return null;
		}

		/// <summary>
		/// Tests in top-view space whether the touch falls inside a rectangle built on the cell's
		/// isometric point, raised by the deck height, from h above it to BOTTOM_INFO_BAR plus h
		/// below it. h is 2000/scale_ world units, which is 20 screen pixels at any zoom: 20 units
		/// at scale 100 and 10 at scale 200.
		/// </summary>
		private bool CheckTouchCell(int deck, int xi, int yi, int tx, int ty)
		{
			int[] p = this.apdat_.TransormTopView(tx, ty);
			tx = p[0];
			ty = p[1];
			int h = 2000 / this.scale_;
			int[] p2 = this.apdat_.GetIsometric(xi, yi);
			int x2 = p2[0] + BOTTOM_INFO_BAR;
			int y2 = p2[1] - this.apdat_.maps_[0].GetDeckHeight(deck);
			int[] p3 = this.apdat_.TransormTopView(x2, y2 - h);
			int x3 = p3[0];
			int y3 = p3[1];
			int[] p4 = this.apdat_.TransormTopView(x2, y2 + BOTTOM_INFO_BAR + h);
			int x4 = p4[0];
			int y4 = p4[1];
			return BririlinMath.CheckHitPointRect(tx, ty, x3, y3, x4 - x3, y4 - y3);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
