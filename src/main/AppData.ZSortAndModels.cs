/*
 * Keeps a per-frame draw list and a set of drawing helpers for the game screen, plus a few
 * game-state routines for estimation gain, investments and the lodging log. The draw list works in
 * a fixed order: ClearZSortObjects resets the counts, InsertGameObject appends nine-int records to
 * gameObjects_[zlist], Zsort orders them by depth with an in-place quicksort, and DrawZSortObjects
 * walks the sorted records and dispatches each one by its type code. Record rows are kept between
 * frames and overwritten in place rather than reallocated. Most helpers read shared save_.ints
 * slots and the resource managers (resChip_, resHull_, resGame_, resCom_) to choose sprites and
 * frames.
 */
using System;

using bririlin.unity.ui;
using bririlin.unity.graphics;
using bririlin.unity.util;
using java.lang;
using java.util;

namespace main
{
	public partial class AppData
	{
		/// <summary>
		/// Scans the whole list in a line and matches on id_, not on list position; returns the
		/// first match, or null if there is none.
		/// </summary>
		public game.Human SearchHumanId(game.Map map, int id)
		{
			for (int i = 0; i < map.allHumans_.Size(); i++)
			{
				game.Human w_h = (game.Human) map.allHumans_.ElementAt(i);
				if (w_h.id_ == id)
				{
					return w_h;
				}
			}
			return null;
		}


		/// <summary>
		/// シンプルバー表示
		/// </summary>
		public void DrawPlainBar(Graphics g, int x, int y, int w, int h, int value, int max, int borderColor, int backColor, int fillColor)
		{
			// The whole rectangle is filled with the border colour and the inner rectangle is then
			// inset by one pixel, which leaves a one-pixel frame.
			g.SetColor(borderColor);
			g.FillRect(x, y, w, h);

			g.SetColor(backColor);
			g.FillRect(x + 1, y + 1, w - 2, h - 2);

			// A zero or negative max would divide by zero below, so the bar stays empty.
			if (max <= 0)
			{
				return;
			}
			// w is reused as the fill width: the clamped value is scaled to the inner width with
			// truncating division, e.g. w=52, value=30, max=100 gives 30*50/100 = 15 pixels.
			w = (Clamp(value, 0, max) * (w - 2))/max;
			if (w <= 0)
			{
				return;
			}
			g.SetColor(fillColor);
			g.FillRect(x + 1, y + 1, w, h - 2);
			// A one-pixel border-coloured divider marks the end of the fill; at value==max it
			// falls on the right border column.
			g.SetColor(borderColor);
			g.FillRect(x + 1 + w, y + 1, 1, h - 2);
		}

		/// <summary>
		/// プレーンバー表示
		/// </summary>
		public void DrawPlainBar(Graphics g, int x, int y, int w, int h, int value, int max, int borderColor, int backColor, int fillColor, int value2, int fillColor2)
		{
			g.SetColor(borderColor);
			g.FillRect(x, y, w, h);

			g.SetColor(backColor);
			g.FillRect(x + 1, y + 1, w - 2, h - 2);

			if (max <= 0)
			{
				return;
			}
			// Same scaling as the single-value bar; the first segment is measured from the left
			// inner edge.
			int wl = (Clamp(value, 0, max) * (w - 2))/max;
			if (wl > 0)
			{
				g.SetColor(fillColor);
				g.FillRect(x + 1, y + 1, wl, h - 2);
				g.SetColor(borderColor);
				g.FillRect(x + 1 + wl, y + 1, 1, h - 2);
			}
			// Shifting x by the first width makes the second segment start at the first segment's
			// divider column, so the second fill covers that divider.
			x += wl;
			wl = (Clamp(value2, 0, max) * (w - 2))/max;
			if (wl > 0)
			{
				g.SetColor(fillColor2);
				g.FillRect(x + 1, y + 1, wl, h - 2);
				g.SetColor(borderColor);
				g.FillRect(x + 1 + wl, y + 1, 1, h - 2);
			}
		}

		/// <summary>
		/// 簡易的な３Ｄバー表示
		/// </summary>
		public void Draw3DBar(Graphics g, int x, int y, int w, int h, int darkColor, int lightColor, int fillColor)
		{
			// A zero size draws nothing at all.
			if (w == 0 || h == 0)
			{
				return;
			}
			g.SetColor(darkColor);
			// The dark rectangle shows only on the top row and left column, because the light
			// rectangle offset by one covers the rest; the inset fill below leaves light on the
			// right column and bottom row, e.g. w=10, h=6 gives an 8x4 fill.
			g.FillRect(x, y, w, h);
			g.SetColor(lightColor);
			g.FillRect(x + 1, y + 1, w - 1, h - 1);

			w -= 2;
			h -= 2;
			// A 2-pixel bar has no interior left after the shrink, so the fill is skipped.
			if (w == 0 || h == 0)
			{
				return;
			}
			g.SetColor(fillColor);
			g.FillRect(x + 1, y + 1, w, h);
		}

		/// <summary>
		/// Sorts in descending order: each pass carries the largest remaining value down to index
		/// i. For example [1,3,2] becomes [3,1,2] after i=0 and [3,2,1] after i=1.
		/// </summary>
		public void BubbleSort(int[] list)
		{
			for (int i = 0; i < list.Length - 1; i++)
			{
				for (int x = list.Length - 1; i < x; x--)
				{
					if (list[x - 1] < list[x])
					{
						int tmp = list[x];
						list[x] = list[x - 1];
						list[x - 1] = tmp;
					}
				}
			}
		}

		/// <summary>
		/// ドロウオブジェクトを消去
		/// </summary>
		public void ClearZSortObjects()
		{
			// Only lists 0 and 1 are reset; the rows themselves stay allocated and are overwritten
			// by later inserts.
			for (int h = 0; h < 2; h++)
			{
				gameObjectSize_[h] = 0;
			}
		}

		/// <summary>
		/// ドロウオブジェクトを追加
		/// </summary>
		/// <param name="type"> ドロウオブジェクトの種類</param>
		/// <param name="id"> 主にドロウオブジェクトの識別目的</param>
		/// <param name="depth"> 奥行</param>
		public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y)
		{
			// Defaults are flag 0 and layer -1; draw code reads layer -1 as "all layers".
			InsertGameObject(zlist, type, id, depth, seb, frame, x, y, 0, -1);
		}

		/// <summary>
		/// ドロウオブジェクトを追加
		/// </summary>
		public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag)
		{
			// Keeps the layer default of -1.
			InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, -1);
		}

		/// <summary>
		/// ドロウオブジェクトを追加
		/// </summary>
		public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer)
		{
			// Record layout: 0 type, 1 id, 2 depth (sort key), 3 seb, 4 frame, 5 x, 6 y, 7 flag
			// bits, 8 layer.
			int[][] list = gameObjects_[zlist];
			int idx = gameObjectSize_[zlist];
			// When the list is full it grows by 100 rows; the old rows are carried over by
			// reference and the new rows are preallocated, so later inserts only write values.
			if (list.Length <= idx)
			{
				int[][] newList = new int[list.Length + 100][];
				for (int i = 0; i < list.Length; i++)
				{
					newList[i] = list[i];
				}
				for (int i = list.Length; i < newList.Length; i++)
				{
					newList[i] = new int[9];
				}
				// The grown array is stored back into gameObjects_ so that the growth persists
				// after this call.
				gameObjects_[zlist] = list = newList;
			}
			int[] info = list[idx];
			info[0] = type;
			info[1] = id;
			info[2] = depth;
			info[3] = seb;
			info[4] = frame;
			info[5] = x;
			info[6] = y;
			info[7] = flag;
			info[8] = layer;

			gameObjectSize_[zlist]++;
		}

		/// <summary>
		/// ドロウオブジェクトを描画
		/// </summary>
		public void DrawZSortObjects(Graphics g, int zlist)
		{
			// typeBits of -1 has every bit set, so no type is filtered out.
			DrawZSortObjects(g, zlist, -1);
		}

		/// <summary>
		/// ドロウオブジェクトを描画
		/// </summary>
		public void DrawZSortObjects(Graphics g, int zlist, int typeBits)
		{
			game.Human human = null;
			data.Character tempChar = null;
			// True whenever the render mode at entry is anything other than operator 0 with source
			// ratio 255; transparent records are then skipped and vehicle alpha is not applied.
			bool zonbieModeMap = !(g.GetRenderModeOperator() == 0 && g.GetRenderModeSrcRatio() == 255);
			// save_.ints[10] equal to 1 selects night drawing; GetQualityLevel and DrawLantern
			// read the same slot.
			bool isNightMap = save_.ints[10] == 1;

			int h = frmGame_.GetGameHeight();


			int max = gameObjectSize_[zlist];
			int[][] list = gameObjects_[zlist];

			MeshManager mm = g.GetMeshManager();
			// The caller's depth layer is saved and restored after the loop, because each record
			// sets its own layer.
			int layerSaved = mm.GetDepthLayer();

			int[] pics;
			for (int i = 0; i < max; i++)
			{
				pics = list[i];
				int type = pics[0];
				// Records whose type bit is not in typeBits are skipped.
				if (!BitUtil.Check(typeBits, 1 << type))
				{
					continue;
				}

				// Bit 1 of the flag marks a record drawn translucent with render mode (0,96,0);
				// the mode is reset to (0,255,0) after the switch.
				bool transparent = BitUtil.Check(pics[7], 1);
				if (transparent && zonbieModeMap)
				{
					continue;
				}
				// The depth value is split into a layer (quotient by ZORDER_DECK) and a depth
				// within that layer, scaled by 0.029; a remainder of 1000 gives depth 29.
				int depthlayer = (pics[2]/ZORDER_DECK);
				int depthMs = (pics[2]%ZORDER_DECK) ;
				depthMs = (int)(depthMs*0.029);

				// When DrawZSortObjectsDepthLayer_ is set, it overrides the computed layer for
				// every record.
				if (DrawZSortObjectsDepthLayer_ != -1)
				{
					depthlayer = DrawZSortObjectsDepthLayer_;
				}
				mm.SetDepthLayer(depthlayer);
				mm.SetDepth(depthMs, true);

				if (transparent)
				{
					g.SetRenderMode(0, 96, 0);
				}

				switch (type)
				{
					case 0:
					{
						//ふきだし
						DrawFukidashi(g, pics[5], pics[6], pics[4], pics[8]);
					}
						break;

					case 1:
					case 2:
					{
						//人間
						if (type == 1)
						{
							// Type 1 takes the human from maps_[0] and type 2 from maps_[1];
							// pics[1] is a list index here, not an id_.
							human = (game.Human) maps_[0].allHumans_.ElementAt(pics[1]);
						}
						else
						{
							human = (game.Human) maps_[1].allHumans_.ElementAt(pics[1]);
						}


						//─────────────────────-
						//傭兵のクリップ調整対応
						//─────────────────────-
						if (human.Check(8192))
						{
							game.Deck searchDeck = maps_[0].deck_[maps_[0].GetOpenDeck()];
							// Humans with flag 8192 are clipped horizontally: the clip's left edge
							// is the isometric x of (13,1) shifted by the camera, plus 6 or 4
							// depending on how the open deck number compares with save_.ints[37].
							// They are drawn only between that edge and x=240, e.g. clipW=200
							// gives a 40-pixel-wide strip, and not at all once clipW reaches 240.
							int clipW = GetIsometricX(13, 1);
							clipW += (0 - frmGame_.camX_);

							if (searchDeck.deckNo_ < save_.ints[37])
							{
								clipW += 6;
							}
							else
							{
								clipW += 4;
							}

							bool zorder = clipW < 240;

							if (zorder && 240 - clipW > 0)
							{
								g.ClipRect(clipW, 0, 240 - clipW, 240, true);
								DrawHuman(g, pics[5], pics[6], pics[3], pics[4], human);
								g.PopClip();
							}
						}
							//傭兵対応終り

						else //通常時描画
						{
							DrawHuman(g, pics[5], pics[6], pics[3], pics[4], human);
							break;
						}
					}
						break;

					case 3:
					case 11:
					{
						//チップ
						ResourceManager res = resChip_;
						// pics[1] of -1 marks a cabin record that is drawn straight from the seb;
						// a seb number of 1000 or more selects resHull_, e.g. 1005 uses resHull_
						// seb 5.
						if (pics[1] == -1)
						{ //船室
							if (pics[3] >= 1000)
							{
								res = resHull_;
							}
							if (pics[8] == -1)
							{
								res.seb[pics[3]%1000].DrawFrame(g, pics[5], pics[6], res.img, pics[4], -1);
							}
							else
							{
								res.seb[pics[3]%1000].DrawFrame(g, pics[5], pics[6], res.img, pics[4], pics[8]);
							}
						}
						else //チップ
						{
							// For chips, pics[1] carries the chip model index times 10000, e.g.
							// 1230045 selects chipModels_[123].
							int id = pics[1]/10000;

							if (pics[3] >= 1000)
							{
								res = resHull_;
							}

							data.ChipModel model = chipModels_[id];

							Seb seb = res.seb[pics[3]%1000];
							int yy = 0;
							// For models with flag 524288, yy comes from save_.ints[38]/100 and
							// folds values of 3 or more back by 4-yy, so 0..3 map to 0,1,2,1; it
							// is forced to 0 when save_.ints[10] is 0.
							if (model.Check(524288))
							{
								yy = save_.ints[38]/100;
								if (yy >= 3)
								{
									yy = 4 - yy;
								}
								if (save_.ints[10] == 0)
								{
									yy = 0;
								}
							}

							// Layer -1 means the whole sprite. On list 1 or at night every layer
							// is drawn; otherwise only the model's solidLayers_ are drawn, or the
							// whole sprite when that array is empty.
							if (pics[8] == -1)
							{
								if (zlist == 1 || isNightMap)
								{
									if (model.Check(524288))
									{
										// Layer 0 goes through DrawSebU with the yy offset, and
										// the remaining layers are drawn normally.
										DrawSebU(g, pics[5], pics[6], seb, res.img, pics[4], 0, yy);
										for (int nlayer = 1; nlayer < seb.GetLayersNum(); nlayer++)
										{
											seb.DrawFrame(g, pics[5], pics[6], res.img, pics[4], nlayer);
										}
									}
									else
									{
										seb.DrawFrame(g, pics[5], pics[6], res.img, pics[4], -1);
									}
								}
								else
								{
									if (model.solidLayers_.Length == 0)
									{
										if (model.Check(524288))
										{
											DrawSebU(g, pics[5], pics[6], seb, res.img, pics[4], 0, yy);
											if (seb.GetLayersNum() > 1)
											{
												seb.DrawFrame(g, pics[5], pics[6], res.img, pics[4], seb.GetLayersNum() - 1);
											}
										}
										else
										{
											seb.DrawFrame(g, pics[5], pics[6], res.img, pics[4], -1);
										}
									}
									else
									{
										for (int jayer = 0; jayer < model.solidLayers_.Length; jayer++)
										{
											if (model.Check(524288))
											{
												DrawSebU(g, pics[5], pics[6], seb, res.img, pics[4], model.solidLayers_[jayer], yy);
											}
											else
											{
												seb.DrawFrame(g, pics[5], pics[6], res.img, pics[4], model.solidLayers_[jayer]);
											}
										}
									}
								}
							}
							else
							{
								// With an explicit layer, flagged models still draw layer 0
								// through DrawSebU, and pics[8] is added on top only when it is
								// not 0.
								if (model.Check(524288))
								{
									DrawSebU(g, pics[5], pics[6], seb, res.img, pics[4], 0, yy);
									if (pics[8] != 0)
									{
										seb.DrawFrame(g, pics[5], pics[6], res.img, pics[4], pics[8]);
									}
								}
								else
								{
									seb.DrawFrame(g, pics[5], pics[6], res.img, pics[4], pics[8]);
								}
							}

						}
					}
						break;

					case 10:
					{
						ResourceManager res = resChip_;
						if (pics[3] >= 1000)
						{
							res = resHull_;
						}
						Seb seb = res.seb[pics[3]%1000];
						seb.DrawFrame(g, pics[5], pics[6], res.img, pics[4], -1);
					}
						break;

					case 7:
					{
						//地図ライトの丸
						//夜
						if (pics[1] != -1)
						{
							// Lanterns whose record id is -1 are not drawn.
							DrawLantern(g, pics[5], pics[6], pics[3], pics[4]);
						}
					}
						break;

					case 4:
					{
						//リソースデータのＳＥＢ
						if (pics[3] == 76 && pics[4] > 0)
						{
							//台上の　ダンサの影対応

							int id = pics[1];
							// The id packs the location: id/100000 is the map, the next digit is
							// the deck, then two digits each for the mapchip row and column; e.g.
							// 112345 gives map 1, deck 1, mapchips_[23][45].
							game.MapChip mc = maps_[id/100000].deck_[(id%100000)/10000].mapchips_[(id%10000)/100][id%100];
							game.Building bld = mc.GetBuilding();
							// When the building has no task, the shadow is not drawn at all.
							if (bld.GetTaskSize() > 0)
							{
								int[] task = (int[]) bld.task_.FirstElement();

								// The time elapsed since the task value passed 20 selects the
								// first DANCER_ALPHA entry whose threshold exceeds it, clamped to
								// the last entry. The alpha is then eased between the previous
								// entry and that one.
								int added = task[0] - 20;

								int k = 0;
								for (; k < DANCER_ALPHA.Length; k++)
								{
									if (added < DANCER_ALPHA[k][0])
									{
										break;
									}
								}
								if (DANCER_ALPHA.Length <= k)
								{
									k = DANCER_ALPHA.Length - 1;
								}
								int[] before = DANCER_ALPHA[k - 1];
								int[] after = DANCER_ALPHA[k];
								int rr = bririlin.unity.graph.Graph.Easing(100, 0, after[0] - before[0], added - before[0], 0);
								int aa = Clamp((before[1] * rr + after[1] * (100 - rr))/100, 0, 255);
								int bb = Clamp((before[1] * rr + after[1] * (100 - rr))/100, 0, 255);
								g.SetRenderMode(1, aa, bb);
								resGame_.seb[pics[3]].DrawFrame(g, pics[5], pics[6], resGame_.img, pics[4], pics[8]);
								g.SetRenderMode(0, 255, 0);
							}
						}
						else
						{
							resGame_.seb[pics[3]].DrawFrame(g, pics[5], pics[6], resGame_.img, pics[4], pics[8]);
						}
					}
						break;

					case 5:
						//共通リソースのＳＥＢ
						resCom_.seb[pics[3]].DrawFrame(g, pics[5], pics[6], resCom_.img, pics[4], pics[8]);
						break;

					case 6: //人間（人垣形式）
					{
						// An id below 1000 indexes maps_[0]; otherwise the index in maps_[1] is
						// id%1000, e.g. 1007 gives element 7.
						if (pics[1] < 1000)
						{
							human = (game.Human) maps_[0].allHumans_.ElementAt(pics[1]);
						}
						else
						{
							human = (game.Human) maps_[1].allHumans_.ElementAt(pics[1]%1000);
						}
						tempChar = human.GetCharacter();
						int pics5 = pics[5];
						int pics6_2 = pics[6] - 6;

						// Characters with flag 16 show a satisfaction gauge scaled to 0..1000,
						// using frame 2 and an extra seb 84 mark once satisfaction reaches the
						// maximum.
						if (tempChar.Check(16))
						{

							resCom_.DrawSeb(g, pics5, pics[6] - 1, 64, human.satisfaction_ >= tempChar.GetSatisfactionMax() ? 2 : 1);
							DrawSeb(g, pics5 - 12, pics[6] - 4, resCom_.seb[65], resCom_.img, 0, ClampMax(human.satisfaction_*1000/tempChar.GetSatisfactionMax(), 1000), 1000);
							if (human.satisfaction_ >= tempChar.GetSatisfactionMax())
							{
								resCom_.DrawSeb(g, pics5 + 3, pics[6] - 11, 84);
							}
						}
						else
						{
							resCom_.DrawSeb(g, pics5, pics[6], 94, 0);
							int frame = 0;

							// A fan_ of 100 shows a full gauge; otherwise the gauge is estimation_
							// over estimationMax_-1, capped at 1000, e.g. 4 of max 9 gives 500.
							if (tempChar.fan_ == 100)
							{
								frame = 1000;
							}
							else
							{
								frame = ClampMax(human.estimation_*1000/(human.estimationMax_ - 1), 1000);
							}
							DrawSeb(g, pics5, pics[6], resCom_.seb[94], resCom_.img, 1, frame, 1000);

							if (tempChar.fan_ == 100)
							{
								// The zh-CN language draws a text label instead of seb 126.
								if (Language.GetLanguageCode() == "zh-CN")
								{
									g.PushFont(8);
									g.SetColor(253, 7, 218);
									g.DrawStringBold("最大", pics5 - 13, pics[6] - 1 - 5, -1, 2);
									g.PopFont();
								}
								else
								{
									resCom_.DrawSeb(g, pics5 - 13, pics[6] - 1 - 3, 126);
								}
							}
							pics6_2 = pics[6] - 6;

						}

						// Positive changes use number seb 44 and negative ones use seb 46 with the
						// magnitude; a change of 0 draws nothing.
						if (human.addSatisfactionValue_ > 0)
						{
							DrawNumImage(g, 44, ";", human.addSatisfactionValue_, string.Empty, pics5 + 15, pics6_2);
						}
						if (human.addSatisfactionValue_ < 0)
						{
							DrawNumImage(g, 46, ";", -human.addSatisfactionValue_, string.Empty, pics5 + 15, pics6_2);
						}
					}
						break;

					case 12:
						resEmblem_.seb[pics[3]].DrawFrame(g, pics[5], pics[6], resEmblem_.img, pics[4], pics[8]);
						break;

					case 13:
						DrawDancer(g, pics[5], pics[6], pics[1], pics[3], pics[4]);
						break;

					case 14:
						// Clips to a 64-pixel-wide column starting 30 pixels left of pics[1],
						// spanning the full game height.
						g.ClipRect(pics[1] - 11 + 3 - 22, 0, 64, h, true);
						resGame_.seb[pics[3]].DrawFrame(g, pics[5], pics[6], resGame_.img, pics[4], pics[8]);
						g.PopClip();
						break;

					case 15:
						DrawGadget(g, pics[5], pics[6], pics[1], pics[3], pics[4]);
						break;

					case 16:
						//移動デバイスのシーブ描画
						if (pics[1] == 0)
						{
							if (!zonbieModeMap && pics[8] < 255)
							{
								g.SetRenderMode(1, pics[8], 255-pics[8]);
							}
							resVehicle_.DrawSeb(g, (float) pics[5], (float) pics[6], pics[3], pics[4]);
							if (!zonbieModeMap && pics[8] < 255)
							{
								g.SetRenderMode(0, 255, 0);
							}
						}
						break;
				}
				if (transparent)
				{
					g.SetRenderMode(0, 255, 0);
				}
			}

			// Only the depth layer is restored; the depth set by the last record is left as it
			// was.
			mm.SetDepthLayer(layerSaved);
		}

		/// <summary>
		/// ドロウオブジェクトをＺソート
		/// </summary>
		public void Zsort(int zlist)
		{
			// An empty list is skipped, because QuickSort expects at least one element.
			if (gameObjectSize_[zlist] <= 0)
			{
				return;
			}
			// Sorts ascending by depth (index 2), so lower depths are drawn first; equal depths
			// keep no guaranteed order.
			QuickSort(gameObjects_[zlist], 0, gameObjectSize_[zlist] - 1);
		}

		private void QuickSort(int[][] a, int i, int j)
		{
			// A single element is already sorted.
			if (i == j)
			{
				return;
			}
			// Pivot returns -1 when every depth in the range is equal, which ends the recursion.
			int p = Pivot(a, i, j);
			if (p != -1)
			{
				// The pivot value is the larger of two distinct depths, so both parts are
				// non-empty: the smaller value falls below x, and the pivot is at or above it.
				int k = Partition(a, i, j, a[p][2]);
				QuickSort(a, i, k - 1);
				QuickSort(a, k, j);
			}
		}

		private int Pivot(int[][] a, int i, int j)
		{
			// Skips entries equal to a[i]; for depths [5,5,3], k stops at 2 and index 0 (value 5)
			// is returned.
			int k = i + 1;
			for (; k <= j && a[i][2] == a[k][2]; k++)
			{
			}
			if (k > j)
			{
				return -1;
			}
			if (a[i][2] >= a[k][2])
			{
				return i;
			}
			return k;
		}

		private int Partition(int[][] a, int i, int j, int x)
		{
			// Moves depths below x to the left and swaps misplaced pairs; the returned l is the
			// first index of the part that is at or above x.
			int l = i;
			for (int r = j; l <= r; l++, r--)
			{
				for (; l <= j && a[l][2] < x; l++)
				{
				}
				for (; r >= i && a[r][2] >= x; r--)
				{
				}
				if (l > r)
				{
					break;
				}
				int[] t = a[l];
				a[l] = a[r];
				a[r] = t;
			}
			return l;
		}

		/// <summary>
		/// 人間ステータスバーを描画
		/// </summary>
		public void DrawHumanBar(Graphics g, int x, int y, int w, int seb, int value, int max, int color)
		{
			// The icon sits 10 pixels left of a black frame 6 pixels tall, around a white 4-pixel
			// track.
			resCom_.DrawSeb(g, x - (w/2) - 1 - 10, y - 2 - 1 - 2, seb, 0);
			g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			g.FillRect(x - (w/2) - 1, y - 2 - 1, w + 2, 6);
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			g.FillRect(x - (w/2), y - 2, w, 4);

			if (value < max)
			{
				// Fill width is value*w/max, e.g. w=20, value=3, max=4 gives 15.
				int v = (value*w)/max;
				if (v > 0)
				{
					g.SetColor(color);
					g.FillRect(x - (w/2) , y - 2, v, 4);
				}
			}
			else
			{
				// At or above max the track is filled yellow and seb 48 marks it full.
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 0));

				g.FillRect(x - (w/2) , y - 2, w, 4);
				resCom_.DrawSeb(g, x + 4, y - 2 + 1, 48);
			}
		}

		/// <summary>
		/// チップ描画
		/// </summary>
		public void DrawChipModel(Graphics g, data.ChipModel model, int x, int y, bool nightEnable, bool centering)
		{
			// Uses the model's own frame, clamped to 0 or more.
			DrawChipModel(g, model, x, y, nightEnable, ClampMin(model.frame_, 0), centering);
		}

		/// <summary>
		/// チップ描画
		/// </summary>
		public void DrawChipModel(Graphics g, data.ChipModel model, int x, int y, bool nightEnable, int frame, bool centering)
		{
			// Draws all theater overlays by default.
			DrawChipModel(g, model, x, y, nightEnable, frame, centering, true);
		}

		/// <summary>
		/// チップ描画
		/// </summary>
		/// <param name="theaterAll"> シアター：全に見えるかどうかのフラグ(true なら通常、false なら描画が被るぶんを描画しない) </param>
		public void DrawChipModel(Graphics g, data.ChipModel model, int x, int y, bool nightEnable, int frame, bool centering, bool theaterAll)
		{
			// The base sprite uses model.frame_; the frame argument only affects model 142.
			int fr = model.frame_;

			ResourceManager res = frmGame_.GetChipResource(model);
			short[] br = res.seb[model.seb_%1000].GetBoundingRect(fr);

			// Centering shifts y by 21 minus the sum of bounding-rect entries 1 and 3, e.g. -30
			// and 40 give y += 11.
			int w = br[1] + br[3];
			if (centering)
			{
				y += 21 - w;
			}
			if (centering)
			{
				//宇宙船の席の裏面
				if (model.id_ == 142)
				{
					// The seat back of model 142 comes from model 108, frame 36 when frame is 0
					// and 37 otherwise; the +10/-4 shift also moves the main sprite drawn after
					// it.
					data.ChipModel cm1 = chipModels_[108];
					ResourceManager res2 = frmGame_.GetChipResource(cm1);
					if (frame == 0)
					{
						x += 10;
						y -= 4;
						res2.DrawSeb(g, x - 22, y - 11, cm1.seb_%1000, 36);
					}
					else
					{
						x += 10;
						y -= 4;
						res2.DrawSeb(g, x - 22, y - 11, cm1.seb_%1000, 37);
					}
				}
			}
			if (model.id_ == 142)
			{
				fr = frame;
			}
			// Per-model overlays below are drawn over this base sprite in code order.
			res.DrawSeb(g, x, y, (model.seb_%1000), fr);

			//チップ毎に追加描画


			if (model.id_ == 116)
			{ //穴１Ｆ
				resGame_.DrawSeb(g, x, y, 48, 0);
			}
			if (model.id_ == 117)
			{ //穴２Ｆ
				resGame_.DrawSeb(g, x, y, 123, 1);
				resGame_.DrawSeb(g, x, y, 124, 1);
				resGame_.DrawSeb(g, x, y, 123, 0);
				resGame_.DrawSeb(g, x, y, 124, 0);
			}
			if (model.id_ == 110)
			{ //穴
				resGame_.DrawSeb(g, x, y, 50, 0);
			}
			if (model.id_ == 77)
			{ //宿１Ｆ
				resGame_.DrawSeb(g, x, y, 29, 0);
				resGame_.DrawSeb(g, x, y, 54, 0);
				resGame_.DrawSeb(g, x, y, 90, 0);
			}
			if (model.id_ == 56)
			{ //下宿パッケージ　１Ｆ
				resGame_.DrawSeb(g, x, y, 98+19, 0);
				resGame_.DrawSeb(g, x, y, 97+19, 0);
			}
			if (model.id_ == 133)
			{
				resGame_.DrawSeb(g, x, y, 52, 0);
			}
			if (model.id_ == 16)
			{
				resGame_.DrawSeb(g, x + 12, y - 8, 88, 0);
				//背面の受付箱表示対応
				for (int i = 0; i < model.registEnableItems_.Length; i++)
				{
					data.ItemData idata = itemData_[model.registEnableItems_[i]];
					if (idata.category_ == 4 && idata.state_ != 0)
					{ //グッズ対応
						DrawGadget(g, x + 12 - 9 + 1, y - 8 - 9, idata.data_[0][0], 0, 0);
						break;
					}
				}

				resGame_.DrawSeb(g, x, y, 53, 0);
			}
			if (model.id_ == CHIP_INTERNET)
			{
				resGame_.DrawSeb(g, x, y, 63, 0);
			}
			//ベットチップ
			if (model.type_ == 0)
			{
				// Bed models (type_ 0) choose their dot table and frames from data_[0]: dots use
				// frame 59+data_[0], and the bed itself uses 55+data_[0].
				int[][] bedDots;
				int bedFrame;

				bedDots = data.ChipModel.BEDS[model.data_[0]];
				bedFrame = 59 + model.data_[0];

				for (int i = 0; i < bedDots.Length; i++)
				{
					resGame_.DrawSeb(g, x + bedDots[i][0], y + bedDots[i][1], bedFrame, 0, 1);
				}
				resGame_.DrawSeb(g, x, y, 55 + model.data_[0], 0);
			}

			//旅行会社チップ
			if (model.id_ == CHIP_EXCURSION)
			{
				// The staff figure is drawn with characters_[2] at the model node referenced by
				// nodeTable_[1][0][0].
				int[] node = model.nodes_[model.nodeTable_[1][0][0]];

				DrawHuman(g, x + node[2], y + node[3], 3, 0, 0, characters_[2]);

				resGame_.DrawSeb(g, x, y, 64, 0);
			}
			//シアターチップ
			if (model.id_ == CHIP_THEATER)
			{
				resGame_.DrawSeb(g, x, y, 74, 0);
				// Passing false leaves out seb 75 and 76; DrawTheater draws those itself.
				if (theaterAll)
				{
					resGame_.DrawSeb(g, x, y, 76, 0);
					resGame_.DrawSeb(g, x, y, 75, 0);
					resGame_.DrawSeb(g, x, y, 75, 1);
				}
			}
			//スパチップ
			if (model.id_ == 30)
			{
				resGame_.DrawSeb(g, x, y, 94, 0);
			}
			//アクティビティ
			if (model.id_ == 4)
			{
				resGame_.DrawSeb(g, x + 17, y - 16, 83, 0);
				resGame_.DrawSeb(g, x, y, 82, 0);
			}
			//銭湯
			if (model.id_ == 3)
			{
				resGame_.DrawSeb(g, x, y, 79, 0);
				resGame_.DrawSeb(g, x + 20, y + 10, 80, 0);
			}
			if (model.id_ == 65)
			{
				resGame_.DrawSeb(g, x + 48, y, 21, 0);
				resGame_.DrawSeb(g, x, y, 20, 0);
			}
			//宇宙パッケージ
			if (model.id_ == 58)
			{
				resGame_.DrawSeb(g, x, y, 108, 0);
				resGame_.DrawSeb(g, x, y, 109, 0);
			}
			if (model.id_ == 59)
			{
				resGame_.DrawSeb(g, x, y, 112, 0);
				resGame_.DrawSeb(g, x, y, 111, 0);
			}
			if (model.id_ == 60)
			{
				resGame_.DrawSeb(g, x, y, 114, 0);
				resGame_.DrawSeb(g, x, y, 113, 0);
			}
			//浴場チップ
			if (model.id_ == 54)
			{
				resGame_.DrawSeb(g, x, y, 18, 0); //チップモデルのシーブデータ：非コレクション個体物
			}
		}

		/// <summary>
		/// シアターステージ表示
		/// </summary>
		public void DrawTheater(Graphics g, int x, int y, bool nightEnable, int frame, bool centering, int danceItem, int loop)
		{
			// The stage is drawn without its overlays, which are added below depending on whether
			// a dance is running.
			DrawChipModel(g, chipModels_[CHIP_THEATER], x, y, nightEnable, frame, centering, false);

			if (danceItem != -1)
			{ //計画実行
				data.ItemData item = itemData_[danceItem];
				//踊り子の描画
				int[][] danceParams = data.ChipModel.THEATER_DANCERS_PARAM[item.data_[0][0]];

				for (int d = 1; d < danceParams.Length; d++)
				{
					DrawDancer(g, x + 22 - 4 + danceParams[d][0] - 24, y + 11 - 42 + 2 + danceParams[d][1] + 8, danceParams[d][2], 73, loop / danceParams[0][0] % resGame_.seb[73].GetMaxFrame());
				}

				int[][] rr = {new int[]{0, 128, EVENT_PRESENT_BRIRILIN3}, //0.5秒かけて最大から最小へ
						new int[]{20, CHIP_BEACH_SEA, 200}, //0.5秒かけて最小のまま
						new int[]{40, 128, EVENT_PRESENT_BRIRILIN3}}; //全体のサイクル

				// A 40-step cycle: steps 0..19 ease between rows 0 and 1 of rr, and steps 20..39
				// between rows 1 and 2, taking the values in column 1.
				int first = loop % 40;
				int idx = 0;
				if (20 <= first)
				{
					idx = 1;
				}
				int[] before = rr[idx];
				int[] after = rr[idx + 1];

				int per = bririlin.unity.graph.Graph.Easing(100, 0, after[0] - before[0], first - before[0], 0);
				int aa = Clamp((before[1] * per + after[1] * (100 - per))/100, 0, 255);
				int bb = Clamp((before[1] * per + after[1] * (100 - per))/100, 0, 255);
				g.SetRenderMode(1, aa, bb);
				resGame_.DrawSeb(g, x, y - 0, 76, 1);
				g.SetRenderMode(0, 255, 0);

			}
			else
			{
				resGame_.DrawSeb(g, x, y, 76, 0);
				resGame_.DrawSeb(g, x, y, 75, 0);
				resGame_.DrawSeb(g, x, y, 75, 1);
			}
		}

		/// <summary>
		/// 地図ライトを描画
		/// </summary>
		public void DrawLantern(Graphics g, int x, int y, int seb, int frame)
		{
			// The night flag comes from the same save slot that DrawZSortObjects reads.
			bool isNightMap = save_.ints[10] == 1;

			ResourceManager res = resChip_;
			if (seb >= 1000)
			{
				res = resHull_;
			}
			// Nothing is drawn while save_.ints[16] is below 17.
			if (17 <= save_.ints[16])
			{
				int[] pic = res.seb[seb%1000].GetSprite(frame, 0); //フレーム0を見る
				// Only sprites with pic[1] of -1 and a non-zero pic[4] get a light, placed at the
				// pic[6], pic[7] offset.
				if (pic[1] == -1 && 0 != pic[4])
				{
					int xx = x + pic[6];
					int yy = y + pic[7];

					if (isNightMap)
					{
						//夜用光り
						int alpha = 255*Clamp(save_.ints[16] - 17, 0, 3)/3;
						alpha = Clamp(alpha, 0, 255);
						g.SetRenderMode(1, alpha, 255);
						g.SetColor(Graphics.GetColorOfRGB(48, 48, 32));
						// Five filled circles of growing size are drawn; the centre lies inside
						// all five.
						g.FillArc(xx - 3, yy - 3, 6, 6, 0, 360);
						g.SetColor(Graphics.GetColorOfRGB(32, 32, 24));
						g.FillArc(xx - 4, yy - 4, 8, 8, 0, 360);
						g.SetColor(Graphics.GetColorOfRGB(24, 24, 18));
						g.FillArc(xx - 6, yy - 6, 12, 12, 0, 360);
						g.SetColor(Graphics.GetColorOfRGB(24, 24, 18));
						g.FillArc(xx - 10, yy - 10, 20, 20, 0, 360);
						g.SetColor(Graphics.GetColorOfRGB(12, 12, 8));
						g.FillArc(xx - 12, yy - 12, 24, 24, 0, 360);
						g.SetRenderMode(0, 255, 0);
					}
					else
					{
						//昼用光り
						resGame_.DrawSeb(g, xx, yy, 45, 0);
					}
				}
			}
		}

		/// <summary>
		/// 評価獲得
		/// </summary>
		public void AttainEstimation(game.Human human)
		{
			data.Character t_chara = human.GetCharacter();

			// The gain is capped at 100 - fan_, so fan_ stops at 100 and a character already at
			// 100 gains 0.
			int v = ClampMax(4 + Random(3), 100 - t_chara.fan_);

			save_.ints[71] += v;
			t_chara.fan_ += v;
			t_chara.fanUpCount_++;
			AddPopupMessage(3, string.Empty, -1, -1, 88, 0, true, t_chara.id_, new int[] {v});
			// Slot 8 receives the character id before the first-time event runs.
			save_.ints[8] = t_chara.id_;
			if (!CheckAlreadyEvent(EVENT_EXPL_LEVELUP))
			{
				ExecEvent(EVENT_EXPL_LEVELUP, t_chara.name_, null);
			}
		}

		public void AddPopupScriptBuffer(int[] script, int popId, string popMsg)
		{
			// Null arguments are replaced with an empty array and an empty string, so the stored
			// entry never holds null for these.
			if (script == null)
			{
				script = new int[0];
			}
			if (popMsg == null)
			{
				popMsg = string.Empty;
			}
			popupScriptBuffer_.AddElement(new object[] {script, new JInteger(popId), popMsg});
		}


		/// <summary>
		/// 投資を開始
		/// </summary>
		public void StartInvest(data.InvestData invest)
		{
			// Money is deducted and reported only for a positive cost.
			if (invest.GetCost() > 0)
			{
				SubMoney(invest.GetCost());
				AddReport(1, 4, invest.GetCost());
			}
			invest.developTime_ = 0;
			invest.ChangeState(2);

			//スカウトならば
			if (invest.type_ == 1)
			{
				int time = GetTime();
				// Scout duration runs until 17400 past the next wrap of 86400 in GetTime units,
				// times 4; e.g. time 80000 gives (6400+17400)*4 = 95200.
				invest.developTimeMax_ = (86400 - time + 17400)*4;
			}
			//帰還計画ならば
			else if (invest.finishTime_ != -1)
			{
				int time = GetTime();
				// Develop time counts 4 units per GetTime unit. nt is the time of day at which the
				// base duration would end, and the duration is extended until finishTime_ is next
				// reached. For example, base 4000 and time 86000 give nt = 600; with finishTime_
				// 3600 the result is 4000 + 3000*4 = 16000.
				int sec = (invest.firstDevelopTimeMax_)/4;
				int nt = (time + sec)%86400;
				if (nt < invest.finishTime_)
				{
					invest.developTimeMax_ = invest.firstDevelopTimeMax_ + (invest.finishTime_ - nt)*4;
				}
				else
				{
					invest.developTimeMax_ = invest.firstDevelopTimeMax_ + (86400 - nt + invest.finishTime_)*4;
				}
			}
			invest.executeCount_++;

			//実行時のスクリプトを実行
			string str = null;
			if (invest.type_ == 3)
			{
				// Type 3 passes the country name to the script as its string argument.
				str = GetIndustryCountry(invest).name_;
			}
			//最初にSet変数にコマを設定しておく
			save_.ints[8] = invest.inviteChara_ != -1 ? invest.inviteChara_ : invest.client_;

			ExecuteScript(invest.investScript_, true, str, (int[]) null, 0);
		}

		/// <summary>
		/// 宿泊ログを記録する
		/// </summary>
		public void AddLodgingLog(int chara, int type, int arg)
		{
			int[] log = new int[4];
			// Time is stored divided by 60.
			log[0] = GetTime()/60;
			log[1] = chara;
			log[2] = type;
			log[3] = arg;

			// Newest entries go to index 0; removing one entry once the size reaches 60 keeps at
			// most 59.
			lodgingLog_.InsertElementAt(log, 0);
			if (lodgingLog_.Size() >= 60)
			{
				lodgingLog_.RemoveElementAt(lodgingLog_.Size() - 1);
			}
		}

		public data.ChipModel ConvertRotateModel(data.ChipModel model)
		{
			// Returns the same model it is given, and null for null.
			if (model == null)
			{
				return null;
			}
			return model;
		}

		public int[] GetContainRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
		{
			// Clips the second rectangle to the first: the right and bottom edges are capped, then
			// the left and top edges are raised; a non-overlapping pair gives zero size. E.g.
			// (0,0,100,100) and (90,-10,20,30) give (90,0,10,20).
			int w = x2 + w2;
			if (w > x1 + w1)
			{
				w = x1 + w1;
			}
			int h = y2 + h2;
			if (h > y1 + h1)
			{
				h = y1 + h1;
			}
			if (x2 < x1)
			{
				x2 = x1;
			}
			if (y2 < y1)
			{
				y2 = y1;
			}
			w2 = w - x2;
			h2 = h - y2;
			if (w2 < 0)
			{
				w2 = 0;
			}
			if (h2 < 0)
			{
				h2 = 0;
			}

			// The result is one shared array that the next call overwrites, so callers must copy
			// it to keep it.
			getContainRect_tmp[0] = x2;
			getContainRect_tmp[1] = y2;
			getContainRect_tmp[2] = w2;
			getContainRect_tmp[3] = h2;


			return getContainRect_tmp;
		}

		public int GetQualityLevel()
		{
			// Reads the same save slot that the drawing code uses as the night flag.
			return save_.ints[10];
		}

		/// <summary>
		/// Write Num␣Image
		/// </summary>
		/// <param name="seb"> イメージのＳＥＢ番号</param>
		/// <param name="value"> 描画したい数値データ</param>
		public void DrawNumImage(Graphics g, int seb, long value, int x, int y)
		{
			// Empty prefix and suffix, padding 0.
			DrawNumImage(g, seb, string.Empty, value, string.Empty, x, y, 0, 1);
		}

		/// <summary>
		/// Write Num␣Image
		/// </summary>
		/// <param name="seb"> イメージのＳＥＢ番号</param>
		/// <param name="value"> 描画したい数値データ</param>
		public void DrawNumImage(Graphics g, int seb, long value, int x, int y, int padding)
		{
			// Same as above, with the given padding.
			DrawNumImage(g, seb, string.Empty, value, string.Empty, x, y, padding, 1);
		}
	}
}
