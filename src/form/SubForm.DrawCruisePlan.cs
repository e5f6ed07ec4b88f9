/*
 * Draws the cruise plan window, either as a plain view or as the editor for changing the plan, and
 * passes any other form type on to _draw3. A clipped strip at the top is animated from
 * loopCounter_ and shows the sea, one icon per stop of apdat_.cruisePlan_, and moving figures.
 * Below the strip sit a row of stop markers with country names, a status sentence built from the
 * plan, and a footer hint. In change mode each marker also registers a touch area, and the select_
 * stop gets a highlight and a cursor.
 */
using UnityEngine;

using main;
using bririlin.unity.ui;
using surface;

namespace form {
	public partial class SubForm : MyFormBase { // 2014/06/10
        private void _draw2_3(Graphics g) {
            if (this.type_ == TYPE_CRUISE_PLAN || this.type_ == TYPE_CRUISE_PLAN_CHANGE) {
                int flag = WNDFLAG_BOX;
                string caption = "クルーズプラン";
                if (this.type_ == TYPE_CRUISE_PLAN_CHANGE) {
                    // save_.ints[1] picks the change caption: the value 3 gives the first variant,
                    // and any other value gives the second.
                    if (this.apdat_.save_.ints[1] == 3) {
                        caption = "クルーズプランの変更(上半期)";
                    } else {
                        caption = "クルーズプランの変更(下半期)";
                    }
                }
                int[] box = this.DrawWindow(g, 218, 202, caption, 8, 8, 21, 80, flag);
                int		x = box[WNDRET_BOX_LEFT] + 10;
                int		y = GetBoxHeaderY(box[WNDRET_BOX_TOP]);

                int l = box[WNDRET_BOX_LEFT] + 2;
                int r = box[WNDRET_BOX_RIGHT] - 3;

                // mode packs two values. Its lowest bit selects the night variant, and mode / 2 is
                // the stop where the dancing figure stands, so mode 5 means stop 2 at night.
                int mode = this.apdat_.save_.ints[TYPE_OPEN_COUNTRY_SELECT];

                int dl = box[WNDRET_BOX_LEFT] + 2;
                int dt = box[WNDRET_BOX_TOP];
                int dw = box[WNDRET_BOX_RIGHT] - box[WNDRET_BOX_LEFT];
                int dh = 67;

                // Everything drawn up to ClearClip is cut to a dw by dh strip at the top of the
                // box, so the scrolling figures stay out of the marker row.
                g.SetClip(box[WNDRET_BOX_LEFT], box[WNDRET_BOX_TOP], dw, dh);

                //海
                int dx = 0;
                int dy = 0;
                dx = -(this.loopCounter_ / 2 % (360 / 3));
                this.apdat_.resChart_.DrawSeb(g, dl, dt + 0, 1, 0);
                this.apdat_.resChart_.DrawSeb(g, dl + 38, dt + 8, 6, 0);
                this.apdat_.resChart_.DrawSeb(g, dl + 120, dt + 4, 6, 1);
                this.apdat_.resChart_.DrawSeb(g, dl + 170, dt + 10, 6, 2);

                // 国ｱｲｺﾝを表示
                //船
                dy = this.apdat_.RotaryMotion(this.loopCounter_ * 12 % 360, 2);

                // pit is the width of one stop's slot. With dw 200 and four stops, pit is 50 and
                // the icon centres land at dl + 25, 75, 125 and 175.
                int pit = dw / this.apdat_.cruisePlan_.Length;
                for (int i = 0; i < this.apdat_.cruisePlan_.Length; ++i) {
                    int n = this.apdat_.cruisePlan_[i];
                    int dx1 = dl + pit / 2 + pit * i;
                    int dy0 = dt + dh - 6;
                    // An unset stop (-1) gets no icon but keeps its slot. The icon bobs by dy, and
                    // its frame is the country's island_ value.
                    if (n != -1) {
                        this.apdat_.resChart_.DrawSeb(g, dx1, dy0 + dy - 3, 4, this.apdat_.countryData_[n].island_);
                    }
                    // The connector sits on the boundary between slots i-1 and i, so the first
                    // slot has none.
                    if (i != 0) {
                        int x2 = dx1 - pit / 2;
                        int y2 = dy0 - 18;
                        this.apdat_.resCom_.DrawSeb(g, x2, y2, 107);
                    }
                }

                // 人を表示
                dx = this.loopCounter_ % 11;
                dy = -1;
                this.apdat_.resChart_.DrawSeb(g, dl - 11 + dx, dt + dy + dh, 2, 0);

                bool night = (mode % 2) == 1;
                int g0 = 0;
                int gi = 0;
                // At night the figure drifts from its stop toward the next one. g0 is the length
                // of that drift in seconds, and gi is the seconds elapsed since the TYPE_NEW_DANCE
                // time.
                if (night == true) {
                    int newd = this.apdat_.save_.ints[TYPE_NEW_DANCE];
                    // A stored start below 57600 is moved one day later before g0 is taken. g0 is
                    // then 18000 plus whatever remains of ONEDAY_SEC after the adjusted start.
                    if (newd < 57600) {
                        newd += SaveData.ONEDAY_SEC;
                    }
                    g0 = 18000 + (SaveData.ONEDAY_SEC - newd);
                    
                    newd = this.apdat_.GetTime();
                    // A clock reading earlier than the stored start is moved one ONEDAY_SEC later
                    // before the elapsed time is taken.
                    if (newd < this.apdat_.save_.ints[TYPE_NEW_DANCE]) {
                        newd += SaveData.ONEDAY_SEC;
                    }
                    gi = newd - this.apdat_.save_.ints[TYPE_NEW_DANCE];
                }



                // m0 is a vertical bounce. Positive values are halved, so the figure moves half as
                // far one way as the other.
                int m0 = this.apdat_.RotaryMotion(this.loopCounter_ * 8 % 360, 2);
                if (m0 > 0) {
                    m0 /= 2;
                }

                // ダンスしたい国を表示
                int s0 = mode / 2;
                
                if (night == true) {
                    // gi * pit / g0 is the part of one pitch already covered. With pit 50 and gi
                    // at half of g0, the figure sits 25 pixels right of its stop's centre.
                    this.apdat_.resChart_.DrawSeb(g, dl + pit / 2 + s0 * pit + gi * pit / g0, dt + dh + m0, 3, 0);

                    // 右から来たおばさん
                    if (s0 == this.apdat_.cruisePlan_.Length - 1) {
                        // When the figure drifts off the last stop, a second copy enters from the
                        // left edge with the same offset, which wraps the motion around the strip.
                        this.apdat_.resChart_.DrawSeb(g, dl - pit / 2 + gi * pit / g0, dt + dh + m0, 3, 0);
                    }
                } else {
                    this.apdat_.resChart_.DrawSeb(g, dl + pit / 2 + s0 * pit, dt + dh + m0, 3, 0);
                }

                dx = -(this.loopCounter_ % 11);
                dy = -1;
                this.apdat_.resChart_.DrawSeb(g, dl + dx, dt + dy + dh + 7, 2, 1);


                g.ClearClip();

                // 大枠を表示
                g.SetColor(Graphics.GetColorOfRGB(153, 217, 249));
                g.DrawRect(box[WNDRET_BOX_LEFT], box[WNDRET_BOX_TOP] - 2, dw - 1, dh + 4 - 1);
                g.SetColor(Graphics.GetColorOfRGB(133, 207, 242));
                g.DrawRect(box[WNDRET_BOX_LEFT] + 1, box[WNDRET_BOX_TOP] - 2 + 1, dw- 3, dh + 4 - 3);

                this.apdat_.resCom_.DrawSeb(g, box[WNDRET_BOX_LEFT], box[WNDRET_BOX_TOP] - 2, 3, 4);
                this.apdat_.resCom_.DrawSeb(g, box[WNDRET_BOX_RIGHT], box[WNDRET_BOX_TOP] - 2, 3, 5);
                this.apdat_.resCom_.DrawSeb(g, box[WNDRET_BOX_RIGHT], box[WNDRET_BOX_TOP] - 2 + dh + 4, 3, 6);
                this.apdat_.resCom_.DrawSeb(g, box[WNDRET_BOX_LEFT], box[WNDRET_BOX_TOP] - 2 + dh + 4, 3, 7);




                // 国表示
                y = box[WNDRET_BOX_TOP] + dh + 8;
                for (int i = 0; i < this.apdat_.cruisePlan_.Length; ++i) {
                    // Each stop gets an equal share of the box width, less 2 pixels on each side,
                    // and its marker is centred in that share.
                    int[] div = this.apdat_.GetEvenlyDivisionArea(box[WNDRET_BOX_LEFT] + 2, box[WNDRET_BOX_RIGHT] - 2, 0, i, this.apdat_.cruisePlan_.Length);
                    

                    int n = this.apdat_.cruisePlan_[i];

                    int dx0 = div[0] + (div[1] - div[0]) / 2;
                    int dy0 = y;
                    this.apdat_.resCom_.DrawSeb(g, dx0, dy0, 105, (i == 0) ? (0) : (1));
                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    if (n != -1) {
                        g.DrawString(this.apdat_.countryData_[n].name_, dx0, dy0 + 19, 2);
                    }

                    if (this.type_ == TYPE_CRUISE_PLAN_CHANGE && i == this.select_) {
                        this.apdat_.resCom_.DrawSeb(g, dx0, dy0, 106);
                    }

                    if (this.type_ == TYPE_CRUISE_PLAN_CHANGE) {
                        // The touch area comes from elements 4 to 7 of the marker sprite's data
                        // and is widened by 15 pixels on each side. Its id ORs the stop index into
                        // 131072, so the handler can recover i from the low bits.
                        int[] ox = this.apdat_.resCom_.seb[105].GetSprite((i == 0) ? (0) : (1), 0);
                        GameView.AddTouch(g, 3, dx0 + ox[6] - 15, dy0 + ox[7] - 15, ox[4] + 30, ox[5] + 30, 131072 | i);
                    }
                }

                if (this.type_ == TYPE_CRUISE_PLAN_CHANGE) {
                    int[] div = this.apdat_.GetEvenlyDivisionArea(box[WNDRET_BOX_LEFT] + 2, box[WNDRET_BOX_RIGHT] - 2, 0, this.select_, this.apdat_.cruisePlan_.Length);
                    // The cursor sprite sits 32 pixels right of the selected marker's centre and
                    // 22 pixels below the row top.
                    this.apdat_.resCom_.DrawSeb(g, div[0] + (div[1] - div[0]) / 2 + 32, y + 22, 0);
                }



                //説明文
                y = box[WNDRET_BOX_BOTTOM] - 5 - 16 - 16;
                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                string description = string.Empty;
                // A missing start takes priority. The sightseeing message appears when any stop
                // named in the caption below is unset.
                if (this.apdat_.cruisePlan_[0] == -1) {
                    description = "<po=cm>スタート地点が未設定です</co>";
                } else if (this.apdat_.cruisePlan_[1] == -1 || (this.apdat_.cruisePlan_.Length > 2 && this.apdat_.cruisePlan_[2] == -1)) {
                    description = "<po=cm>観光先が未設定です</co>";
                } else if (this.apdat_.cruisePlan_.Length == 2) {
                    // With more than two stops only stops 0, 1 and 2 are named, so further stops
                    // never appear in the caption. Unset named stops are caught by the branch
                    // above.
                    description = LT("<co=3c64c8><0></co>の住民を乗せて<co=3c64c8><1></co>を巡るﾌﾟﾗﾝです", this.apdat_.countryData_[this.apdat_.cruisePlan_[0]].name_ + "\t<co=3c64c8>" + this.apdat_.countryData_[this.apdat_.cruisePlan_[1]].name_);    
                } else if(this.apdat_.cruisePlan_.Length > 2){
                    description = LT("<co=3c64c8><0></co>の住民を乗せて<co=3c64c8><1></co>と<co=3c64c8><2></co>を巡るﾌﾟﾗﾝです", this.apdat_.countryData_[this.apdat_.cruisePlan_[0]].name_ + "\t" + this.apdat_.countryData_[this.apdat_.cruisePlan_[1]].name_ + "\t" + this.apdat_.countryData_[this.apdat_.cruisePlan_[2]].name_);
                }
                TextLayout.Draw(g, description, box[WNDRET_BOX_LEFT] + 10, y, box[WNDRET_BOX_RIGHT] - box[WNDRET_BOX_LEFT] - 20, 32, Graphics.GetColorOfRGB(30, 30, 30), 6, 0);


                y = GetBoxFooterY(box[WNDRET_BOX_BOTTOM]);
                // The footer shows one fixed hint in the view mode and a different one in change
                // mode.
                if (this.type_ == TYPE_CRUISE_PLAN) {
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString("4月と10月に変更出来ます", 120, y, 2);
                } else {
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString("決定キーで変更します", 120, y, 2);
                }


            } else {
                this._draw3(g);
            }
        }

        
    }
}
