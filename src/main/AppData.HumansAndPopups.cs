/*
 * Draws composite character sprites (aura, body, face, accessories, gadgets), residents and scroll
 * bars, provides small helpers (collision tests, digit grouping, random numbers), keeps a queue of
 * popup messages and runs event scripts. Each popup entry in popupMessages_ is an object[] of
 * {TextLayout, int[] state, int[] extra args}. AddPopupMessage appends an entry,
 * UpdatePopupMessage advances its counter every tick and removes it when done, and
 * DrawPopupMessage reads the same state to size and draw it. ExecEvent counts how often an event
 * has run and hands its script to ExecuteScript. ExecuteScript stops at a delay command, or when a
 * command returns a SubForm, and stores the line to resume from in a DelayEvent.
 */
namespace main
{
	using System;

	using GameForm = form.GameForm;
	using SubForm = form.SubForm;
	using DelayEvent = game.DelayEvent;
	using Seb = bririlin.unity.ui.Seb;
	using Image = bririlin.unity.ui.Image;
	using Font = bririlin.unity.ui.Font;
	using Graphics = bririlin.unity.ui.Graphics;
	using ResourceManager = bririlin.unity.ui.ResourceManager;
	using TextLayout = bririlin.unity.ui.TextLayout;
	using JRandom = java.util.JRandom;
	using Vector = java.util.Vector;
	using Property = bririlin.unity.util.Property;
	using Log = bririlin.unity.util.Log;
	using BitUtil = bririlin.unity.util.BitUtil;
	using EventData = data.EventData;
	using Character = data.Character;
	using ItemData = data.ItemData;
	using GameView = surface.GameView;
	using GamePad = surface.GamePad;
	using Config = bririlin.common.cfg.Config;
	using Language = bririlin.unity.util.Language;
	using JString = java.lang.JString;
	using StringEx = java.lang.StringEx;
	using JMath = java.lang.JMath;

	public partial class AppData
	{
		/// <param name="gadget">ガジェットID（-1 = なし）</param>
		/// <param name="headDir">頭部向き（-1 か 数値）</param>
		/// <param name="auraLevel">オーラレベル（0以下 = なし）</param>
		public void DrawHuman(Graphics g, int x, int y, int sebId, int frame, int type, Character chara, int flag, int[] group, int gadget, int headDir, int auraLevel)
		{
			// オーラ描写
			if (auraLevel > 0)
			{
				// The aura starts at the body origin and is moved below according to
				// BODY_PARAMS[sebId][3].
				int auraX = x;
				int auraY = y;
				int auraFrm = 0;

				// オーラの座標とスプライト
				if (BODY_PARAMS[sebId][3] == 1)
				{
					// A value of 1 uses aura frames from 3 at the body origin; a value of 0 uses
					// frames from 6 and tries to anchor the aura to the face part.
					auraFrm = 3;
				}
				if (BODY_PARAMS[sebId][3] == 0)
				{
					auraFrm = 6;
					auraY -= 1;
					auraX += 5;

					// Scans this frame's parts for the first face part (type 0) and places the
					// aura at its offset plus (16, 24); if there is none, the aura stays at x+5,
					// y-1.
					Seb s = resBody_.seb[sebId];
					int[][] r = s.GetSprites(frame);
					for (int i = 0; i < r.Length; i++)
					{
						if (r[i][1] == 0)
						{
							auraX = x + r[i][6] + 16;
							auraY = y + r[i][7] + 24;
							break;
						}
					}
				}

				// Cycles through three frames, moving one step every 3 ticks: loopCounter 0–2
				// gives +0, 3–5 gives +1, 6–8 gives +2 and 9 gives +0 again.
				auraFrm += (frmGame_.loopCounter_ / 3) % 3;
				resGame_.DrawSeb(g, auraX, auraY, 39, auraFrm);
			}

			// Type 2 draws only the vehicle sprite and returns, so it gets no body composition;
			// the aura has already been drawn.
			if (type == 2)
			{
				resVehicle_.DrawSeb(g, x, y, sebId, frame);
				return;
			}

			// When flag check 2 holds, the whole figure is mirrored; the flip mode set here is
			// reset only after the part loop.
			if (BitUtil.Check(flag, 2))
			{
				g.SetFlipMode(1);
			}

			ResourceManager res = resBody_;
			// For each part row, d[1] is the part type, d[2]/d[3] the source position, d[4]/d[5]
			// the size, d[6]/d[7] the offset from (x, y) and d[8]/d[9] per-part flip bits, going
			// by how they are passed to DrawImage.
			int[][] data = res.seb[sebId].GetSprites(frame);
			for (int i = 0; i < data.Length; i++)
			{
				int[] d = data[i];
				Image[] pimg = res.img;

				int sx = d[2];
				int sy = d[3];
				int dx = d[6];
				int dy = d[7];
				int type_id = d[1];
				// Negative part types are not drawn.
				if (type_id < 0)
				{
					continue;
				}

				// Types of 10 and above are accessories, 0 is the face and 3 or 4 are gadget
				// slots; any other type indexes the body images directly.
				bool is_acce = type_id >= 10;
				bool is_face = type_id == 0;

				if (is_face)
				{ // 顔
					// The face comes from the head images at the character's head_ index and is
					// raised by the character's height_.
					type_id = chara.head_;
					pimg = resHead_.img;
					dy -= chara.height_;
					if (headDir != -1)
					{ // 首をふる
						// With a swing base in BODY_PARAMS[sebId][2], headDir picks seb
						// base+headDir, and its first face part replaces d. Size and per-part
						// flips then come from that part, while dx and dy keep the original
						// offset.
						int swing = BODY_PARAMS[sebId][2];
						if (swing != -1)
						{ // 古い仕様
							Seb s = res.seb[swing + headDir];
							int[][] dd = s.GetSprites(frame);
							for (int j = 0; j < dd.Length; j++)
							{
								if (dd[j][1] == 0)
								{
									d = dd[j];
									sx = d[2];
									sy = d[3];
									break;
								}
							}
						}
						else
						{ // 左→右→正面の順番で画像を配置しておく仕様
							// headDir selects a 32-pixel column (0→0, 1→32, 2→64), but only for
							// sources inside the top-left 128×128 area.
							if (sx < 128 && sy < 128)
							{ // 横長画像は対応しない(交差用画像が左に来ないように仮対応)
								sx = headDir * 32;
							}
						}
					}
				}
				else if (is_acce && BODY_PARAMS[sebId][0] == 0)
				{ // アクセサリ
					int typeBody = chara.body_[0];
					// The body slot is BODY_PARAMS[sebId][4] when it is not -1, otherwise slot 1
					// under flag check 4, otherwise slot 0.
					int group_id = BODY_PARAMS[sebId][4];
					if (group_id != -1)
					{
						typeBody = chara.body_[group_id];
					}
					else if (BitUtil.Check(flag, 4))
					{
						typeBody = chara.body_[1];
					}

					// Values below 100 are shifted by 10 (body_ 5 → image 15); values of 100 and
					// above are used unchanged.
					if (typeBody < 100)
					{
						typeBody = 10 + typeBody;
					}

					type_id = typeBody;
				}
				else if (type_id == 3 || type_id == 4)
				{ // ガジェット
					// The gadget image index is the first value of the item's first data_ row;
					// with no gadget or an empty data_, the part is skipped.
					if (gadget != -1 && itemData_[gadget].data_.Length > 0)
					{
						type_id = itemData_[gadget].data_[0][0];
						pimg = resGadget_.img;
						// For image 38 the source is moved 32 pixels right whenever the language
						// is not Japanese.
						if (type_id == 38 && !Language.Japanese())
						{
							sx = sx + 32;
						}
					}
					else
					{
						continue;
					}
				}

				if (BitUtil.Check(flag, 2))
				{
					// Mirrored drawing reflects the part about x: with dx 4 and width 16 it covers
					// x-20 to x-4. Per-part flip bits are ignored here.
					g.DrawImage(pimg[type_id], x - dx - d[4] + 0, y + dy, sx, sy, d[4], d[5]);
				}
				else
				{
					// d[8] contributes 1 and d[9] contributes 2, giving flip modes 0–3; the mode
					// is reset after each part so it does not carry over to the next one.
					int trans = d[8] * 1 + d[9] * 2;
					if (trans != 0)
					{
						g.SetFlipMode(trans);
					}
					g.DrawImage(pimg[type_id], x + dx + 0, y + dy, sx, sy, d[4], d[5]);
					if (trans != 0)
					{
						g.SetFlipMode(0);
					}
				}
			}

			if (BitUtil.Check(flag, 2))
			{
				g.SetFlipMode(0);
			}
		}

		/// <summary>
		/// Uses the same part format, but only with resident images: the face part (type 0) is
		/// replaced by id, and there is no flip handling.
		/// </summary>
		public void DrawResident(Graphics g, int x, int y, int seb, int frame, int id)
		{
			int[][] data = resResident_.seb[seb].GetSprites(frame);
			for (int i = 0; i < data.Length; i++)
			{
				int[] d = data[i];
				int type_id = d[1];
				if (type_id == -1)
				{
					continue;
				}
				Image[] pimg = resResident_.img;

				int sx = d[2];
				int sy = d[3];
				int dx = d[6];
				int dy = d[7];

				if (type_id == 0)
				{ // 顔
					type_id = id;
				}

				g.DrawImage(pimg[type_id], x + dx + 0, y + dy, sx, sy, d[4], d[5]);
			}
		}

		/// <summary>
		/// 点(x,y)の矩形内の衝突判定
		/// </summary>
		public static bool ColRect(int x, int y, int left, int top, int right, int bottom)
		{
			// The inequalities are strict, so a point lying on an edge counts as outside.
			return left < x && x < right && top < y && y < bottom;
		}

		/// <summary>
		/// 矩形同士の衝突判定
		/// </summary>
		public static bool ColRect(int left1, int top1, int right1, int bottom1, int left2, int top2, int right2, int bottom2)
		{
			// Unlike the point test, touching edges count as a hit because the comparisons are not
			// strict.
			if (right1 < left2 || bottom1 < top2 || left1 > right2 || top1 > bottom2)
			{
				return false;
			}
			return true;
		}

		public static string CommaSeparate(long value)
		{
			// Example: -1234567 becomes "1234567"; digits are prepended from the right with a
			// comma before every third, giving "1,234,567", and then "-1,234,567".
			bool isNegative = value < 0;
			if (isNegative)
			{
				value = -value;
			}
			string digits = "" + value;
			string ret = "";
		int keta = 0;
			for (int i = StringEx.Length(digits) - 1; i >= 0; i--)
			{
				if (keta > 0 && keta % 3 == 0)
				{
					ret = ',' + ret;
				}
				ret = StringEx.CharAt(digits, i) + ret;
				keta++;
			}
			if (isNegative)
			{
				ret = "-" + ret;
			}
			return ret;
		}

		/// <summary>
		/// breezeSebファイル中での矩形
		/// </summary>
		public int[] GetBRectSeb(Seb seb, int x, int y, int frame)
		{
			// Returns the shared getBRectSeb_tmp array, which every call overwrites; a caller that
			// keeps the result must copy it before calling again.
			short[] r = seb.GetBoundingRect(frame);
			getBRectSeb_tmp[0] = x + r[0];
			getBRectSeb_tmp[1] = y + r[1];
			getBRectSeb_tmp[2] = r[2];
			getBRectSeb_tmp[3] = r[3];
			return getBRectSeb_tmp;
		}

		/// <summary>
		/// スクロールバーの描画（width=10,height>=10を推奨）
		/// </summary>
		public void DrawVerticalScroll(Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange)
		{
			// Raising maximum to at least largeChange-1 keeps the thumb within the track: with
			// h=100, largeChange 10 and maximum 3, maximum becomes 9 and the thumb fills all 100
			// pixels.
			if (maximum < largeChange - 1)
			{
				maximum = largeChange - 1;
			}

			g.SetColor(Graphics.GetColorOfRGB(204, 0, 102));

			g.FillRect(x + 1, y, 1f, h - 2);
			g.FillRect(x, y, w, 1f);
			g.FillRect(x, y - 1 + h - 2, w, 1f);

			if (maximum < 0)
			{
				maximum = 0;
			}
			// Example: h=100, value 20, maximum 99 and largeChange 10 give pos=y+20 and length 10.
			// A thumb running past the track end is cut short, and one of zero length is not
			// drawn.
			int pos = y + value * h / (maximum + 1);
			int length = largeChange * h / (maximum + 1);
			if (pos + length > y + h)
			{
				length = y + h - pos;
			}
			if (length <= 0)
			{
				return;
			}

			g.SetColor(Graphics.GetColorOfRGB(255, 0, 102));
			g.FillRect(x, pos, w, length);

			g.SetColor(Graphics.GetColorOfRGB(204, 0, 102));
			// The four corner pixels are redrawn in the darker track colour.
			g.FillRect(x, pos, 1f, 1f);
			g.FillRect(x + w - 1, pos, 1f, 1f);
			g.FillRect(x, pos + length - 1, 1f, 1f);
			g.FillRect(x + w - 1, pos + length - 1, 1f, 1f);
		}

		/// <summary>
		/// Same calculation as the vertical bar, with x and w in place of y and h.
		/// </summary>
		public void DrawHorizontallScroll(Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange)
		{
			if (maximum < largeChange - 1)
			{
				maximum = largeChange - 1;
			}

			g.SetColor(Graphics.GetColorOfRGB(204, 0, 102));

			g.FillRect(x, y + 1, w - 2, 1f);
			g.FillRect(x, y, 1f, h);
			g.FillRect(x - 1 + w - 2, y, 1f, h);

			if (maximum < 0)
			{
				maximum = 0;
			}
			int pos = x + value * w / (maximum + 1);
			int length = largeChange * w / (maximum + 1);
			if (pos + length > x + w)
			{
				length = x + w - pos;
			}
			if (length <= 0)
			{
				return;
			}

			g.SetColor(Graphics.GetColorOfRGB(255, 0, 102));
			g.FillRect(pos, y, length, h);

			g.SetColor(Graphics.GetColorOfRGB(204, 0, 102));
			g.FillRect(pos, y, 1f, 1f);
			g.FillRect(pos, y + h - 1, 1f, 1f);
			g.FillRect(pos + length - 1, y, 1f, 1f);
			g.FillRect(pos + length - 1, y + h - 1, 1f, 1f);
		}

		public static int Random(int n)
		{
			// Abs of the remainder gives 0..n-1; an n of zero throws on the division.
			return JMath.Abs(random.NextInt() % n);
		}

		/// <summary>ポップアップメッセージを全て削除します。</summary>
		public void ClearPopupMessages()
		{
			popupMessages_.RemoveAllElements();
		}

		/// <summary>ポップアップメッセージを追加します。</summary>
		/// <param name="id">アイコンの種類</param>
		/// <param name="msg">表示内容</param>
		public void AddPopupMessage(int id, string msg)
		{
			// Defaults: no removal key (-1), start -1, length 44, no wait, animation on, no
			// character.
			AddPopupMessage(id, msg, -1, -1, 44, 0, true, -1, null);
		}

		/// <summary>ポップアップメッセージを追加します。</summary>
		/// <param name="id">アイコンの種類</param>
		/// <param name="msg">表示内容</param>
		/// <param name="wait">スタートを遅らせる</param>
		public void AddPopupMessage(int id, string msg, int wait)
		{
			AddPopupMessage(id, msg, -1, -1, 44, wait, true, -1, null);
		}

		/// <summary>ポップアップメッセージを追加します。</summary>
		/// <param name="id">アイコンの種類</param>
		/// <param name="msg">表示内容</param>
		/// <remarks>一度フェードインして startまで表示しつづける</remarks>
		public void AddPopupMessage(int id, string msg, int start, int length)
		{
			AddPopupMessage(id, msg, -1, start, length, 0, true, -1, null);
		}

		/// <summary>ポップアップメッセージを追加します。</summary>
		/// <param name="id">アイコンの種類</param>
		/// <param name="msg">表示内容</param>
		/// <param name="key">手動消去キー</param>
		/// <param name="start">表示開始の遅延時間（フェードイン終了以降）</param>
		/// <param name="length">表示時間</param>
		/// <param name="wait">スタートを遅らせる</param>
		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait)
		{
			AddPopupMessage(id, msg, key, start, length, wait, true, -1, null);
		}

		/// <summary>ポップアップメッセージを追加します。</summary>
		/// <param name="id">アイコンの種類</param>
		/// <param name="msg">表示内容</param>
		/// <param name="key">手動消去キー</param>
		/// <param name="start">表示開始の遅延時間（フェードイン終了以降）</param>
		/// <param name="length">表示時間</param>
		/// <param name="wait">スタートを遅らせる</param>
		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait, bool isAnimation)
		{
			AddPopupMessage(id, msg, key, start, length, wait, isAnimation, -1, null);
		}

		/// <summary>ポップアップメッセージを追加します。</summary>
		/// <param name="id">アイコンの種類</param>
		/// <param name="msg">表示内容</param>
		/// <param name="key">手動消去キー</param>
		/// <param name="start">表示開始の遅延時間（フェードイン終了以降）</param>
		/// <param name="length">表示時間</param>
		/// <param name="wait">スタートを遅らせる</param>
		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait, bool isAnimation, int character)
		{
			AddPopupMessage(id, msg, key, start, length, wait, isAnimation, character, null);
		}

		/// <summary>ポップアップメッセージを追加します。</summary>
		/// <param name="id">アイコンの種類</param>
		/// <param name="msg">表示内容</param>
		/// <param name="key">手動消去キー</param>
		/// <param name="start">表示開始の遅延時間（フェードイン終了以降）</param>
		/// <param name="length">表示時間</param>
		/// <param name="wait">スタートを遅らせる</param>
		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait, bool isAnimation, int character, int[] arg)
		{
			TextLayout layout = new TextLayout();
			layout.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			if (!Language.Japanese())
			{
				layout.SetFontSize(10);
			}
			layout.SetText(msg);
			layout.Flush();
			// The state holds [0] counter (starting at start), [1] icon type, [2] length, [3] key,
			// [4] wait, [5] animation flag and [6] character index; the type-3 display reads
			// arg[0].
			popupMessages_.AddElement(new object[] {layout, new int[] {start, id, length, key, wait, isAnimation ? 1 : 0, character}, arg});
		}

		/// <summary>ポップアップメッセージを消去します。</summary>
		/// <param name="key">消去キー</param>
		public void RemovePopupMessages(int key)
		{
			// Walks backwards so that removing an entry does not shift the ones still to be
			// checked; every entry with a matching key is removed.
			for (int i = popupMessages_.Size() - 1; i >= 0; i--)
			{
				object[] o = (object[]) popupMessages_.ElementAt(i);
				int[] data = (int[]) o[1];
				if (data[3] == key)
				{
					popupMessages_.RemoveElementAt(i);
				}
			}
		}

		/// <summary>ポップアップメッセージを描画する</summary>
		public void DrawPopupMessage(Graphics g, int bottom)
		{
			DrawPopupMessage(g, bottom, false);
		}

		/// <summary>ポップアップメッセージを描画する</summary>
		public void DrawPopupMessage(Graphics g, int bottom, bool fukidashi)
		{
			GameView gameView = GameView.GetInstance();
			// The first pass sums the visible heights to find the top of the stack; the second
			// draws from the last entry down to the first, moving downwards.
			int[] height = new int[popupMessages_.Size()];

			// 高さを算出
			int bottomPos = bottom;
			for (int i = 0; i < popupMessages_.Size(); i++)
			{
				object[] o = (object[]) popupMessages_.ElementAt(i);
				int[] data = (int[]) o[1];

				if (data[4] > 0) // ウェイト
				{
					continue;
				}

				int animCounter = data[0];
				// An animated entry grows for 8 ticks, stays for length ticks and shrinks for 8.
				// With textHeight 19, counter 4 gives 9 px; with length 44 (end 60), counter 58
				// gives 19*3/8 = 7 px.
				int animEndCount = 16 + data[2];
				int textHeight = 19; // アイコンのサイズ分のみ
				if (i == 0)
				{
					textHeight = 21; // 最初のポップアップは+2で、余白を持たせる
				}

				// アニメーション
				int h = textHeight;
				// Without animation the entry is shown at full height at once.
				if (data[5] == 1)
				{
					if (animCounter <= 8)
					{
						h = textHeight * animCounter / 8;
					}
					else if (animCounter >= animEndCount - 8 + 1)
					{
						h = textHeight * (animEndCount - animCounter + 1) / 8;
					}
				}

				height[i] = h;
				if (h <= 0)
				{
					continue;
				}
				bottomPos -= h;
			}

			// The pane is at least EVENT_CRUISE_BONUS wide plus both side margins, and rate scales
			// the x offsets below relative to EVENT_CRUISE_BONUS.
			int paneWidth = ClampMin(gameView.GetGameWidth(), EVENT_CRUISE_BONUS + gameView.GetSideSoftWidth() * 2);
			int sleft = 0;
			// In GamePad mode 2 the left edge moves in by one side width.
			if (GamePad.GetInstance().GetMode() == 2)
			{
				sleft += gameView.GetSideSoftWidth();
			}
			int right = paneWidth - gameView.GetSideSoftWidth();
			double rate = (double) (paneWidth - gameView.GetSideSoftWidth() * 2) / (double) EVENT_CRUISE_BONUS;

			// 描画
			for (int i = popupMessages_.Size() - 1; i >= 0; i--)
			{
				object[] o = (object[]) popupMessages_.ElementAt(i);
				int[] data = (int[]) o[1];
				if (data[4] > 0)
				{ // ウェイト
					continue;
				}
				int type = data[1];
				TextLayout layout = (TextLayout)o[0];
				if (height[i] <= 0)
				{
					// 描画なし
					continue;
				}
				else
				{
					if (!fukidashi)
					{
						// The frame is drawn in three pieces: a 10-px left cap, a 40-px right cap
						// and a stretched middle, taken from source x 0, 200 and 10.
						DrawSebScale(g, sleft, bottomPos, 10, -1, resCom_.seb[20], type, 0, -1, 10, -1);
						DrawSebScale(g, right - 40, bottomPos, 40, -1, resCom_.seb[20], type, 200, -1, 40, -1);
						DrawSebScale(g, sleft + 10, bottomPos, right - sleft - 50, -1, resCom_.seb[20], type, 10, -1, 190, -1);

						// Type 3 shows the character data[6] clipped to an 18-px strip, its name,
						// arg[0] drawn as number images and the character's fan_ total.
						if (type == 3)
						{
							Character c = characters_[data[6]];
							Font old = g.GetFont(null);

							g.ClipRect(sleft, bottomPos + 2, paneWidth, 18, true);
							DrawHuman(g, sleft + (int)(228 * rate), bottomPos + 20, 0, 0, 1, c);
							g.PopClip();

							int[] arg = (int[])o[2];

							int posX = sleft + 8;
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							string name = c.name_;
							g.DrawString(name, posX + 42, bottomPos + 6, 2);
							g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
							g.DrawString("ﾌｧﾝ数", posX + (int)(100 * rate), bottomPos + 6);
							DrawNumImage(g, 44, ";", (long)arg[0], "", posX + (int)(100 * rate) + 30 + 3, bottomPos + 7, 0);
							g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
							g.DrawString("合計", posX + (int)(150 * rate), bottomPos + 6);
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							g.DrawString("" + c.fan_, posX + (int)(150 * rate) + 42, bottomPos + 6, 4);
						}
						else if (type == 4)
						{
							// Type 4 shows the character clipped at the right edge with the
							// message text beside it.
							Character c = characters_[data[6]];

							g.ClipRect(sleft, bottomPos + 2, paneWidth, 18, true);
							DrawHuman(g, right - (int)(12 * rate), bottomPos + 20, 0, 0, 1, c);
							g.PopClip();
							layout.Draw(g, sleft + 6, bottomPos + 6);

						}
						else
						{
							layout.Draw(g, sleft + 6, bottomPos + 6);
						}
					}
					else
					{
						// ポップアップを出しているキャラクター
						if (type == 3)
						{
							// In speech-bubble mode only type 3 draws anything: a marker that is
							// hidden while the entry grows or shrinks.
							int animCounter = data[0];
							int animEndCount = 16 + data[2];

							// アニメーション終了間近以外は、表示させる
							bool isDraw = true;
							if (data[5] == 1) // アニメーション
							{
								if (animCounter <= 8 || animCounter >= animEndCount - 8 + 1)
								{ // 遷移中は表示させない
									isDraw = false;
								}
							}
							if (isDraw)
							{
								int min = animCounter - 8;

								// min/14%2 moves the marker up by one pixel every other 14 ticks,
								// making it bob.
								resCom_.DrawSeb(g, right - (int)(16 * rate), bottomPos + 20 - 15 - (min / 14 % 2), 72);
							}
						}
					}
				}
				// Moves down by this entry's height; waiting and zero-height entries skip this
				// line and take no space.
				bottomPos += height[i];
			}
		}

		public void DrawPopupMessage(Graphics g, int id, string text, int bottom)
		{
			// Draws one fixed 21-px popup directly, without touching the queue.
			int top = bottom - 21;
			resCom_.seb[20].DrawFrame(g, 0, top, resCom_.img, id, -1);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString2(text, 6, top + 6);
		}

		public void UpdatePopupMessage()
		{
			for (int i = popupMessages_.Size() - 1; i >= 0; i--)
			{
				object[] o = (object[]) popupMessages_.ElementAt(i);
				int[] data = (int[]) o[1];
				// The wait is decremented every tick and the counter advances only once it is no
				// longer positive. With the defaults (start -1, length 44) the counter reaches 61
				// and the entry is removed on the 62nd update.
				if (--data[4] > 0)
				{ // ウェイト
					continue;
				}
				int animCounter = data[0];
				data[0] = ++animCounter;
				int animEndCount = 16 + data[2];
				if (animCounter > animEndCount)
				{
					popupMessages_.RemoveElementAt(i);
				}
			}
		}

		/// <summary>指定したIDのポップアップメッセージを返す</summary>
		public object[] GetPopupMessage(int key)
		{
			// Searches from the end, so the most recently added matching entry is returned;
			// returns null if none matches.
			for (int i = popupMessages_.Size() - 1; i >= 0; i--)
			{
				object[] o = (object[]) popupMessages_.ElementAt(i);
				int[] data = (int[]) o[1];
				if (data[3] == key)
				{
					return o;
				}
			}
			return null;
		}
	
		/// <summary>イベントを実行します</summary>
		public SubForm ExecEvent(int id, string args, int[] argi)
		{
			// An out-of-range id returns null and is not counted.
			if (id < 0 || eventData_.Length <= id)
			{
				return null;
			}
			// Null args fall back to save_.strs[0] only when a save exists.
			if (args == null && save_ != null)
			{
				args = save_.strs[0];
			}
			EventData data = eventData_[id];
			if (eventNum_ != null)
			{
				// Counts how many times each event has run; CheckAlreadyEvent reads this count.
				eventNum_[id] = ClampMax(eventNum_[id] + 1, int.MaxValue);
			}
			if (Config.PRINT)
			{
				if (data.execsScript_ == null || data.execsScript_.Length == 0)
				{
					Log.Info("ID[" + id + "] のイベントは存在しません", null);
				}
			}
			return ExecuteScript(data.execsScript_, true, args, argi, 0);
		}

		/// <summary>すでにイベントを見ているか</summary>
		public bool CheckAlreadyEvent(int id)
		{
			if (id < 0 || eventData_.Length <= id)
			{
				return false;
			}
			return eventNum_[id] > 0;
		}

		public SubForm ExecuteScript(int[][] script, bool popup, string args, int[] argi, int line)
		{
			if (script == null)
			{
				return null;
			}
			if (args == null)
			{
				args = save_.strs[0];
			}

			// The arguments are kept in fields so that the per-command overload and any later
			// DelayEvent use the same values.
			this.scriptArgStrings_ = args;
			this.scriptArgInts_ = argi;
			SubForm res = null;
			DelayEvent de = null;
			for (int i = line; i < script.Length; i++)
			{
				int[] s = script[i];
				int cmd = s[0];
				switch (cmd)
				{
					case 5:
					{// 遅延
						// Command 5 stores a DelayEvent that resumes at line i+1, with s[1] and,
						// when present, s[2] as hour_. It returns at once, leaving the rest of the
						// script to delayEvents_.
						de = new DelayEvent(GetDelayId(script), i + 1, s[1], -1, save_.ints[8], scriptArgStrings_, scriptArgInts_);
						if ((2 < s.Length))
						{
							de.hour_ = s[2];
						}
						delayEvents_.AddElement(de);
						return res;
					}
				}

				// ポップアップメッセージがあれば、ここでポップアップメッセージテキストバッファへ保存しておく
				if (popupMessages_.Size() > 0)
				{
					// ノーウェイトと改行以外はメッセージバッファへ保存
					if ((cmd == 15 || (cmd == 6 && itemData_[s[1]].category_ != 8 && (s.Length <= 3 || s[3] == 0) || (cmd == 18 && (s.Length <= 2 || s[2] == 1)) || cmd == 13)))
					{
						// While popups are showing, commands 15 and 13, command 6 for items not in
						// category 8 (s[3] absent or 0) and command 18 (s[2] absent or 1) are
						// buffered instead of run.
						AddPopupScriptBuffer(s, -1, null);
						continue;
					}
				}
				// If a command opens a SubForm and lines remain, a DelayEvent with zero delay is
				// attached to it to resume at the next line, and execution stops.
				res = ExecuteScript(s, popup, scriptArgStrings_, scriptArgInts_, script);
				if (res != null && i + 1 < script.Length)
				{
					res.delayEvent_ = new DelayEvent(GetDelayId(script), i + 1, 0, -1, save_.ints[8], scriptArgStrings_, scriptArgInts_);
					return res;
				}
			}
			return res;
		}

		public SubForm ExecuteScript(int[] scr, bool popup, string args, int[] argi)
		{
			// Runs one command with no enclosing script.
			return ExecuteScript(scr, popup, args, argi, null);
		}
	}
}
