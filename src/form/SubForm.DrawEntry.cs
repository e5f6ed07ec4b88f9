/*
 * Draws this sub form at an origin offset from its stored position: a vertical shift when form 0
 * is the game form, centering of a 240-pixel layout on larger screens with per-form exceptions,
 * and a 25-pixel nudge under a sort menu, then resets the graphics state after drawing.
 */
using System;
using System.Text;
using UnityEngine;

using main;
using surface;
using java.lang;
using java.io;
using Boolean = System.Boolean; using Byte = System.Byte; using Character = System.Char; using Double = System.Double; using Exception = System.Exception; using Float = System.Single; using Integer = System.Int32; using Long = System.Int64; using NoSuchElementException = System.Exception; using Object = System.Object; using RuntimeException = System.Exception; using Short = System.Int16; using StringBuffer = System.Text.StringBuilder; using String = System.String; using StringIndexOutOfBoundsException = System.IndexOutOfRangeException; using Thread = System.Threading.Thread;
using bririlin.unity.form;
using bririlin.unity.ui;


namespace form
{
	public partial class SubForm:MyFormBase
	{
		public override void Draw(bririlin.unity.ui.Graphics g)
		{
			base.Draw(g);
			int drawX = x_;
			int drawY = y_;
			if (formMan_.GetForm(0) == apdat_.frmGame_)
			{
				drawY += configData_[type_][2];
			}
			if (view_.GetGameWidth() > 240 || view_.GetGameHeight() > 240)
			{
				FormBase form = formMan_.GetForm(0);
				int id = form.GetId();
				if (!(id == 2 && IsMenu() && type_ != TYPE_SORT_MENU))
				{
					if (id == 1 && type_ == 14)
					{
						drawX += (view_.GetGameWidth() - 240) / 2;
						if (view_.GetGameHeight() > 240)
						{
							// Height 310 or more clamps to 0 and adds the full TYPE_SPSET_LIST;
							// smaller heights subtract the shortfall, capped at TYPE_SPSET_LIST.
							drawY += TYPE_SPSET_LIST - AppData.Clamp(310 - view_.GetGameHeight(), 0, TYPE_SPSET_LIST);
						}
					}
					else if (id == 1 && view_.GetGameHeight() > 240)
					{
						drawY += TYPE_SPSET_LIST;
					}
					else if (type_ == 6)
					{
						drawX += (view_.GetGameWidth() - 240) / 2;
						drawY += (view_.GetGameHeight() - 240) / 2;
						// If the centered form would reach the bottom, this replaces the offset:
						// height 250 with y_ 10 gives 245, so drawY becomes 6.
						if (drawY + 235 >= view_.GetGameHeight())
						{
							drawY = (view_.GetGameHeight() - 238) / 2;
						}
					}
					else
					{
						drawX += (view_.GetGameWidth() - 240) / 2;
						drawY += (view_.GetGameHeight() - 240) / 2;
					}
				}
			}
			FormBase topForm = formMan_.GetTopForm();
			if (type_ == 31 && topForm.GetId() == 4 && ((SubForm)topForm).type_ == TYPE_SORT_MENU)
			{
				drawX += 25;
			}
			g.SetSharpnessEnable(true, 1, TYPE_OPEN_COUNTRY_SELECT, TYPE_OPEN_COUNTRY_SELECT);
			g.SetOrigin(drawX, drawY);
			try
			{
				this._draw(g);
			}
			finally
			{
				// Runs even if _draw throws, so later drawing isn't shifted or sharpened.
				g.SetOrigin(0, 0);
				g.SetSharpnessEnable(false);
				// Within 500 ms after touchInvalidTime_ was set, each draw clears the touch
				// component.
				if (touchInvalidTime_ != 0L && JSystem.CurrentTimeMillis() - touchInvalidTime_ < 500L)
				{
					GameView.GetInstance().ClearTouchComponent();
				}
			}
		}
	}
}
