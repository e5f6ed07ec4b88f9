/*
 * Part of AppData that turns the latest exam log into a localized judge's report, collects and
 * counts lodging customers across two maps, maps dancer ids to theater bonus ids, and draws scaled
 * sprite frames. CreateJudgeReport reads shared state (examLog_, examChara_, examSection_,
 * sectionCount_, save_ and the data tables) and appends LT results, passing the values for <0>,
 * <1> and <2> as one tab-joined string. GetLodgingCustomers and GetLodgingCustomersNum apply the
 * same filters and must stay in step. BeginTempRender and EndTempRender are a pair that scale
 * drawing down when the game view is too narrow.
 */
using data;
using form;
using game;
using java.lang;
using java.util;
using bririlin.unity.ui;
using bririlin.unity.util;
using surface;

namespace main
{
    public partial class AppData
    {
        /// <summary>
        /// Builds the report from examLog_[1] for examChara_ in examSection_, appending to s in a
        /// fixed order: an opener, a visit line, a body chosen by votes, score and section, and a
        /// colored signature.
        /// </summary>
        public string CreateJudgeReport()
        {
            ExamLogRecord log = examLog_[1];
            data.Character chara = characters_[examChara_];

            string s = string.Empty;
            s = form.MyFormBase.LT("　今回は");
            // save_.ints[0] picks the opener: 0 or below gives the fixed phrase, 1 picks one of
            // two, 2 or more picks one of eight.
            if (save_.ints[0] < 1)
            {
                s += form.MyFormBase.LT("新しく就航を始めた");
            }
            else if (save_.ints[0] < 2)
            {
                string[] texts = {
                form.MyFormBase.LT("新進気鋭の"), 
                form.MyFormBase.LT("将来有望な"), 
            };

                // The index comes from Random(texts.Length), so phrases can be added to or removed
                // from this array with no other edits.
                s += texts[Random(texts.Length)];
            }
            else
            {
                string[] texts = {
                form.MyFormBase.LT("最近注目を集めている"), 
                form.MyFormBase.LT("すっかりお馴染みとなった"), 
                form.MyFormBase.LT("話題に事欠かない"), 
                form.MyFormBase.LT("着実にファンを増やしている"),
                form.MyFormBase.LT("最近話題の"),
                form.MyFormBase.LT("色々と噂が絶えない"), 
                form.MyFormBase.LT("業界注目の"), 
                form.MyFormBase.LT("皆様ご存じの"), 
            };

                s += texts[Random(texts.Length)];
            }

            // sectionCount_ for this section picks the wording: 0 is a first visit, 1 to 4 a plain
            // visit, 5 or more a repeat visit; save_.strs[0] fills <0> and the section's rank name
            // fills <1>.
            if (sectionCount_[examSection_] == 0)
            {
                s += form.MyFormBase.LT("<co=3c64c8><0></co>へ、<1>の審査として初めて訪れました。", save_.strs[0] + "\t" + rankData_[examSection_].name_);
            }
            else if (sectionCount_[examSection_] < 5)
            {
                s += form.MyFormBase.LT("<co=3c64c8><0></co>へ、<1>の審査に行ってきました。", save_.strs[0] + "\t" + rankData_[examSection_].name_);
            }
            else
            {
                s += form.MyFormBase.LT("<co=3c64c8><0></co>へ、<1>の審査にまたまた行ってきました", save_.strs[0] + "\t" + rankData_[examSection_].name_);
            }
            s += "\n";
            // All vote counts are summed; a total of zero means the judge was turned away and
            // takes priority over every score branch below.
            int totalVote = 0;
            for (int i = 0; i < examVoteCount_.Length; i++)
                totalVote += examVoteCount_[i];

            if (totalVote == 0)
            {
                s += form.MyFormBase.LT("　しかし、残念な事に部屋を追い出されてしまいました。\n　部屋を用意してくれるのを期待し、しばらくうろうろしていたのですが、ついにその機会は訪れませんでした。\n　私は非常に残念な気持ちでいっぱいです。\n　よって、この点数を付けました。\n　関係者には反省して頂きたいと思います。\n");
            }
            else if (log.score_ <= 0)
            {
                if (examSection_ == 3)
                {
                    s += form.MyFormBase.LT("　しかし、ツアーに参加する事が出来ず、そのまま帰って来ました。\n\n");
                }
                else
                {
                    s += form.MyFormBase.LT("　しかし、審査対象の施設が見つからず、そのまま帰って来ました。\n\n");
                }

                s += form.MyFormBase.LT("　審査員長にこってり絞られた事は言うまでもありません。\n");
            }
            else if (examSection_ == 3)
            {
                CountryData country = countryData_[log.item_[0]];
                s += form.MyFormBase.LT("　ガイドさんについて<co=3c64c8><0></co>を観光しに行きましたが、",
                    country.name_);
                string[] texts = {
                    form.MyFormBase.LT("実にﾉｽﾀﾙｼﾞｯｸで癒されました。"), 
                    form.MyFormBase.LT("ここでの食事は非常に美味でした。"), 
                    form.MyFormBase.LT("これが伝統かと、打ちのめされました。"), 
                    form.MyFormBase.LT("ビルが凄い事になってました。"), 
                    form.MyFormBase.LT("右も左も紳士だらけでした。"),
                    form.MyFormBase.LT("芸術的な都なだけあり、ベレー帽が大人気でした。"), 
                    form.MyFormBase.LT("兵士に守られた宮殿が壮大でした。"), 
                    form.MyFormBase.LT("バスがスリップして横転した時は驚きました。"),
                    form.MyFormBase.LT("仕事で来たのにバカンスを楽しんでしまいました。"), 
                    form.MyFormBase.LT("三角錐の建築物が妙に印象に残りました"), 
                    form.MyFormBase.LT("陽気で楽しい国でした。"), 
                    form.MyFormBase.LT("なんというか…不思議な所でした。")
                };

                s += texts[country.id_] + "\n";
                s += form.MyFormBase.LT("　ガイドさんの案内も上手でしたので、今回はツアーに<co=3c64c8><0></co>点を付けさせて頂きました。\n　次回のツアーも楽しみです。\n", log.score_);
            }
            else if (examSection_ == 0)
            {
                s += form.MyFormBase.LT("　案内された<co=3c64c8><0> <1></co>は", chipModels_[log.model_].name_ + "\t" + log.name_);
                int grade = chipModels_[log.model_].data_[0];

                if (grade == 0)
                {
                    s += form.MyFormBase.LT("少し狭かったですが、快適に過ごせました。");
                }
                else if (grade == 1)
                {
                    s += form.MyFormBase.LT("とても広々とした部屋で、快適に過ごせました。");
                }
                else if (grade == 2)
                {
                    s += form.MyFormBase.LT("まさにﾛｲﾔﾙｽｲｰﾄと呼ぶべきもので、感動的でした。");
                }

                s += "\n";

                // A first item entry of 0 marks a balcony; the null and length checks let cabins
                // without items skip this.
                if (log.item_ != null && log.item_.Length > 0 && log.item_[0] == 0)
                {
                    s += form.MyFormBase.LT("　バルコニー付きなのもポイント高いです。\n");
                }

                s += form.MyFormBase.LT("　よって、この船室には<co=3c64c8><0></co>点の価値があると思います。\n　皆様も乗船の際には、ぜひ利用してみてください。\n", log.score_);
            }
            else
            {
                // Other sections praise the judged facility; aura_ above 0 picks the lively
                // wording, and model name, facility name and score fill <0>, <1> and <2>.
                ChipModel model = chipModels_[log.model_];
                if (log.aura_ > 0)
                {
                    s += form.MyFormBase.LT("　色々と見て回ったのですが、盛り上がっている時に行った<co=3c64c8><0> <1></co>は特に素晴らしく、これだけで<co=3c64c8><2></co>点を付けてしまいました。\n",
                        model.name_ + "\t" + log.name_ + "\t" + log.score_);
                }
                else
                {
                    s += form.MyFormBase.LT("　色々と見て回ったのですが、<co=3c64c8><0> <1></co>は特に素晴らしく、これだけで<co=3c64c8><2></co>点を付けてしまいました。\n",
                        model.name_ + "\t" + log.name_ + "\t" + log.score_);
                }

                // partner_ of -1 means no partner; otherwise a partner sentence is written instead
                // of an item sentence. Model ids 31, 133, 77 and 55 have their own activity
                // wording, and any other id gets the shared-seat wording.
                if (log.partner_ != -1)
                {
                    data.Character partner = characters_[log.partner_];
                    s += form.MyFormBase.LT("　特に、");
                    if (model.id_ == 31)
                    {
                        s += form.MyFormBase.LT("一緒にテニスをした<co=3c64c8><0></co>さんとは、", partner.name_);
                    }
                    else if (model.id_ == 133)
                    {
                        s += form.MyFormBase.LT("一緒にホールで踊った<co=3c64c8><0></co>さんとは、", partner.name_);
                    }
                    else if (model.id_ == 77)
                    {
                        s += form.MyFormBase.LT("一緒にお酒を飲みながら夢を語り合った<co=3c64c8><0></co>さんとは、", partner.name_);
                    }
                    else if (model.id_ == 55)
                    {
                        s += form.MyFormBase.LT("一緒に汗を流した<co=3c64c8><0></co>さんとは、", partner.name_);
                    }
                    else
                    {
                        s += form.MyFormBase.LT("同じ席で盛り上がった<co=3c64c8><0></co>さんとは、", partner.name_);
                    }

                    bool married = false;

                    // An engagement needs differing genders, equal ages and neither character
                    // having flag 4096, and even then only a Random(4) result of 0 writes it.
                    if (chara.gender_ != partner.gender_ && chara.age_ == partner.age_
                        && !partner.Check(4096) && !chara.Check(4096))
                    {
                        int proposal = Random(4);
                        if (proposal == 0)
                        {
                            s += form.MyFormBase.LT("結婚を前提にしたお付き合いをさせて頂いてます。");
                            married = true;
                        }
                    }

                    // Without an engagement, an age gap of exactly 2 adds a prefix (ages 3 and 5
                    // get it, 3 and 6 do not), then Random(3) picks one of three endings.
                    if (!married)
                    {
                        if (JMath.Abs(chara.age_ - partner.age_) == 2)
                        {
                            s += form.MyFormBase.LT("年は離れていますが、");
                        }

                        int deepSuruNum = Random(3);
                        if (deepSuruNum == 0)
                        {
                            s += form.MyFormBase.LT("その後友人として付き合っています。");
                        }
                        else if (deepSuruNum == 1)
                        {
                            s += form.MyFormBase.LT("お家にお邪魔するほど親しくなりました。");
                        }
                        else if (deepSuruNum == 2)
                        {
                            s += form.MyFormBase.LT("また一緒に乗る約束をして別れました。");
                        }
                    }
                    s += "\n";
                    s += form.MyFormBase.LT("　今回の旅は大変思い出深いものとなりました。\n");
                }
                else
                {

                    // before holds s so the code can tell whether an item sentence was appended;
                    // item categories outside 4 to 8 add nothing.
                    string before = s;
                    if (log.item_ != null && log.item_.Length > 0)
                    {
                        ItemData item = itemData_[log.item_[Random(log.item_.Length)]];
                        if (item.category_ == 6)
                        {
                            s += form.MyFormBase.LT("　特に、たまたま読んだ<co=3c64c8><0></co>が非常に興味深かったです。", item.name_);
                        }
                        else if (item.category_ == 5)
                        {
                            s += form.MyFormBase.LT("　特に、<co=3c64c8><0></co>が非常に美味しかったです。", item.name_);
                        }
                        else if (item.category_ == 4)
                        {
                            s += form.MyFormBase.LT("　特に、<co=3c64c8><0></co>が非常に美味しかったです。", item.name_);
                        }
                        else if (item.category_ == 7)
                        {
                            s += form.MyFormBase.LT("　特に、<co=3c64c8><0></co>がやめられませんでした。", item.name_);
                        }
                        else if (item.category_ == 8)
                        {
                            s += form.MyFormBase.LT("　特に、丁度やっていた<co=3c64c8><0></co>に感動しました。", item.name_);
                        }
                    }
                    if (before != s)
                    {
                        // Model ids 58 to 60 add a random lose or win remark, but only after an
                        // item sentence was written.
                        if (model.id_ >= 58 && model.id_ <= 60)
                        {
                            s += string.Empty + (Random(2) == 0 ? MyFormBase.LT("今回は残念ながら負けてしまいましたが。") : MyFormBase.LT("今回は運良く大勝出来ました。"));
                        }
                    }
                    // The line break is added only when something was appended, so no empty line
                    // appears.
                    if (before != s)
                    {
                        s += "\n";
                    }
                }
                s += form.MyFormBase.LT("　今度は普通のお客として行ってみたいと思います。\n");
            }

            // The signature is the examining character's name passed through FormatString with 28,
            // in the same color tag as the other highlights.
            s += ("<co=3c64c8>"
                + bririlin.unity.util.StringUtil.FormatString(characters_[examChara_].name_, 28)
                + "</co>");

            return s;
        }

        /// <summary>
        /// Returns every human in list 1 of map 0 except those with flag 4 and no home, plus, when
        /// map 1 exists and save_.ints[45] is 3 or 4, the map 1 humans that have a home, or that
        /// lack flag 4 and have lodgingDays_ above 0.
        /// </summary>
        public Human[] GetLodgingCustomers()
        {
            Vector humans = new Vector();
            for (int j = 0; j < maps_[0].humans_[1].Size(); j++)
            {
                Human h = (Human)maps_[0].humans_[1].ElementAt(j);

                if (h.Check(4) && h.home_ == null)
                {
                    continue;
                }

                humans.AddElement(h);
            }

            if (maps_[1] != null)
                if (save_.ints[45] == 3 || save_.ints[45] == 4)
                {
                    for (int j = 0; j < maps_[1].humans_[1].Size(); j++)
                    {
                        Human h = (Human)maps_[1].humans_[1].ElementAt(j);
                        if (h.home_ != null)
                        {
                            humans.AddElement(h);
                        }
                        else
                        {
                            if (!h.Check(4))
                            {
                                if (h.lodgingDays_ > 0)
                                {
                                    humans.AddElement(h);
                                }
                            }
                        }
                    }
                }

            // Copies the Vector into a typed array in insertion order, so map 0 customers come
            // first.
            Human[] humanArray = new Human[humans.Size()];
            for (int j = 0; j < humanArray.Length; j++)
            {
                humanArray[j] = (Human)humans.ElementAt(j);
            }
            return humanArray;
        }

        /// <summary>
        /// Counts the same humans GetLodgingCustomers returns without building an array; a filter
        /// changed in only one method makes the count and the list disagree.
        /// </summary>
        public int GetLodgingCustomersNum()
        {
            int count = 0;
            for (int j = 0; j < maps_[0].humans_[1].Size(); j++)
            {
                Human h = (Human)maps_[0].humans_[1].ElementAt(j);

                if (h.Check(4) && h.home_ == null)
                {
                    continue;
                }

                count++;
            }

            if (maps_[1] != null)
                if (save_.ints[45] == 3 || save_.ints[45] == 4)
                {
                    for (int j = 0; j < maps_[1].humans_[1].Size(); j++)
                    {
                        Human h = (Human)maps_[1].humans_[1].ElementAt(j);
                        if (h.home_ != null)
                        {
                            count++;
                        }
                        else
                        {
                            if (!h.Check(4))
                            {
                                if (h.lodgingDays_ > 0)
                                {
                                    count++;
                                }
                            }
                        }
                    }
                }
            return count;
        }

        /// <summary>
        /// Dancer ids 1 to 5 map to bonus ids 45 to 49 and id 6 maps to 44; 0 and any other id give
        /// -1.
        /// </summary>
        public int GetTheaterBonusFromDancerId(int dancer)
        {
            if (dancer == 0) return -1;
            if (dancer == 1) return 45;
            if (dancer == 2) return 46;
            if (dancer == 3) return 47;
            if (dancer == 4) return 48;
            if (dancer == 5) return 49;
            if (dancer == 6) return 44;
            return -1;
        }

        /// <summary>
        /// Draws each sprite of the Seb frame at x, y plus its offset in spr[6] and spr[7], copying
        /// the source rectangle spr[2] to spr[5] from image spr[1]. A width or height of -1 keeps
        /// the sprite's own size; for example, width 32 and height -1 on a 16 by 24 sprite draws 32
        /// by 24.
        /// </summary>
        public void DrawSebScale(Graphics g, int x, int y, bririlin.unity.ui.Seb seb, int frame, int width, int height)
        {
            ResourceManager m = seb.GetManager();
            foreach (int[] spr in seb.GetSprites(frame))
            {
                // A negative image index marks a sprite with nothing to draw.
                if (spr[1] < 0)
                {
                    continue;
                }

                int w = width;
                int h = height;

                if (w == -1)
                {
                    w = spr[4];
                }
                if (h == -1)
                {
                    h = spr[5];
                }

                bririlin.unity.ui.Image img = m.img[spr[1]];
                g.DrawScaledImage(img, x + spr[6], y + spr[7], w, h, spr[2], spr[3], spr[4], spr[5]);
            }
        }

        /// <summary>
        /// Like the other overload, but sx, sy, swidth and sheight can replace the sprite's source
        /// rectangle; each -1 keeps the sprite's own value, so all -1 behaves like the other
        /// overload.
        /// </summary>
        public void DrawSebScale(Graphics g, int x, int y, int width, int height, bririlin.unity.ui.Seb seb, int frame, int sx, int sy, int swidth, int sheight)
        {
            ResourceManager m = seb.GetManager();
            foreach (int[] spr in seb.GetSprites(frame))
            {
                if (spr[1] < 0)
                {
                    continue;
                }

                int w = width == -1 ? spr[4] : width;
                int h = height == -1 ? spr[5] : height;
                int _x = sx == -1 ? spr[2] : sx;
                int _y = sy == -1 ? spr[3] : sy;
                int _w = swidth == -1 ? spr[4] : swidth;
                int _h = sheight == -1 ? spr[5] : sheight;

                bririlin.unity.ui.Image img = m.img[spr[1]];
                g.DrawScaledImage(img, x + spr[6], y + spr[7], w, h, _x, _y, _w, _h);
            }
        }
        /// <summary>
        /// Scales drawing when the game width cannot fit the viewport width
        /// (AppData.EVENT_CRUISE_BONUS, set in Main.OnCreate) plus one side area on each side;
        /// otherwise g is returned unchanged.
        /// </summary>
        public Graphics BeginTempRender(Graphics g)
        {
            GameView gameview = GameView.GetInstance();
            int swx = gameview.GetSideSoftWidth();

            if (gameview.GetGameWidth() >= AppData.EVENT_CRUISE_BONUS + swx * 2)
            {
                return g;
            }

            int dx = gameview.GetSideSoftWidth();
            int dy = gameview.GetGameHeight();
            // The ratio is the width left after both side areas divided by the viewport width; if
            // that space is three quarters of the viewport width, the ratio is 0.75 and everything
            // draws at three-quarter size.
            float ratio = (gameview.GetGameWidth() - swx * 2) / (float)AppData.EVENT_CRUISE_BONUS;
            // Matrix, local coordinates and origin are pushed in this order, and EndTempRender
            // pops them in reverse.
            g.PushMatrix(Matrix.ScaleTemporary(ratio, ratio, 0, 0));
            g.BeginLocalCoordination(ref dx, ref dy);
            g.PushOrigin(-(int)(gameview.GetSideSoftWidth() * ratio), -(int)(gameview.GetGameHeight() * ratio), false);
            return g;
        }

        /// <summary>
        /// Call after BeginTempRender on the same g; it repeats the width check so that it pops
        /// only when Begin pushed.
        /// </summary>
        public Graphics EndTempRender(Graphics g, int height)
        {
            GameView gameview = GameView.GetInstance();
            int swx = gameview.GetSideSoftWidth();

            if (gameview.GetGameWidth() >= AppData.EVENT_CRUISE_BONUS + swx * 2)
            {
                return g;
            }

            g.PopOrigin();
            g.EndLocalCoordination();
            g.PopMatrix();
            return g;
        }
    }
}
