/*
 * Runs an in-game debug menu that edits save data and game data, and previews talks, news, event
 * messages, countries, characters and head/body sprite pairs. Init builds the lookup lists once:
 * character indices, sorted head and body ids, and a talk list with duplicates removed. Update
 * reads keys for the current state_ and changes data or switches screens, while Draw paints the
 * screen for the same state_ and runs down the wait_ timer for the status line. The main menu rows
 * in Draw must stay in the same order as the i++ slots in Update, because select_ is shared
 * between them.
 */
namespace form
{
    using System;
    using System.Linq;
    using bririlin.unity.ui;
    using java.util;
    using game;
    using data;
    
    /// <summary>
    /// Debug screen with four states: the main menu, a character animation viewer, a country viewer
    /// and a head/body combination viewer. Soft label 3 pops the form from the main menu and
    /// returns to the main menu from the other states.
    /// </summary>
    public class DebugForm : MyFormBase
    {
        private const int STATE_MAIN = 0;

        private const int STATE_CHARA = 1;

        private const int STATE_COUNTRY = 2;

        private const int STATE_BODY = 3;

        /// <summary>
        /// Key masks are single bits passed to CheckKeyRepeat/CheckKeyPulse, e.g. 65536 is 1
        /// &lt;&lt; 16 and 1048576 is 1 &lt;&lt; 20.
        /// </summary>
        private const int KEY_LEFT = 65536;

        private const int KEY_UP = 131072;

        private const int KEY_RIGHT = 262144;

        private const int KEY_DOWN = 524288;

        private const int KEY_DECIDE = 1048576;

        /// <summary>
        /// Item category that the menu action unlocking every item of one category compares against
        /// itemData_[j].category_.
        /// </summary>
        private const int CATEGORY_REQ = 8;

        private main.AppData apdat_;

        private bririlin.unity.ui.Canvas canvas_;

        private FormManager formMan_;

        /// <summary>
        /// Cursor row in the main menu, kept within 0..row count-1 by the wrap in Update.
        /// </summary>
        private int select_;

        private int resource_;

        /// <summary>
        /// One of the STATE_ constants; Update and Draw both branch on it, so they always show the
        /// same screen.
        /// </summary>
        private int state_;

        /// <summary>
        /// Animation counter advanced once per Draw in the viewer states; divided per sprite to set
        /// different playback speeds.
        /// </summary>
        private int frame_;

        /// <summary>
        /// Position in charaList_, not a character index; Draw turns it into one through
        /// charaList_[chara_].
        /// </summary>
        private int chara_;

        private bool alphaEnable_;

        /// <summary>
        /// Character indices shown in the character viewer, built in Init.
        /// </summary>
        private int[] charaList_;

        /// <summary>
        /// Character indices that get a body entry in body_, built in Init with a looser test than
        /// charaList_.
        /// </summary>
        private int[] charaList2_;

        /// <summary>
        /// Distinct head ids in ascending order, browsed through headIndex_ in the body viewer.
        /// </summary>
        private int[] headList_;

        /// <summary>
        /// Distinct body ids in ascending order, browsed through bodyIndex_.
        /// </summary>
        private int[] bodyList_;

        /// <summary>
        /// Body id for each entry of charaList2_, at the same position.
        /// </summary>
        private int[] body_;

        /// <summary>
        /// Frames left to show text_; each action sets 20 and Draw decrements it once per frame.
        /// </summary>
        public int wait_;

        private int scrollValue_;

        /// <summary>
        /// In the body viewer, 0 means the head line is selected and 1 the body line.
        /// </summary>
        private int select2_;

        private bool all_;

        private int keyWait_;

        private int country_;

        private int headIndex_;

        private int bodyIndex_;

        /// <summary>
        /// Status message shown at the bottom of the main menu while wait_ is positive.
        /// </summary>
        public string text_ = string.Empty;

        private string keyValue_ = string.Empty;

        /// <summary>
        /// Talk entries to preview, filled and deduplicated in Init.
        /// </summary>
        public java.util.Vector talks_ = new java.util.Vector();

        /// <summary>
        /// Cursors for the talk, news and event previews, in that order; being static, they keep
        /// their position when the form is opened again.
        /// </summary>
        private static int[] confirm_ = new int[3];

        /// <summary>
        /// Speech-bubble index, cycled through 0..53 from the menu; static and public, so it lives
        /// beyond this form.
        /// </summary>
        public static int fukiIndex_ = 0;

        public DebugForm()
            : base(5)
        {
        }

        /// <summary>
        /// Gathers every list the menu needs before the first Update, so Update and Draw can index
        /// them without further checks.
        /// </summary>
        public override bool Init()
        {
            base.Init();
            apdat_ = main.AppData.GetInstance();
            canvas_ = bririlin.unity.ui.Canvas.GetInstance();
            formMan_ = FormManager.GetInstance();
            // Sets the soft labels; Update checks IsPushSoftLabel(3) to leave the form or the
            // current sub-screen.
            canvas_.DecideKeyState();
            SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[3], null, null);
            state_ = 0;
            // Viewer list: every character passing Check(1), plus indices 1, 2 and 13, which Draw
            // lays out specially by id_.
            java.util.Vector vector = new java.util.Vector();
            for (int i = 0; i < apdat_.characters_.Length; i++)
                if (apdat_.characters_[i].Check(1) || (i == 1) || (i == 2) || (i == 13))
                    vector.AddElement(new java.lang.JInteger(i));
            charaList_ = apdat_.IntegerVectorToIntAry(vector);
            // Marks head and body ids seen among characters passing Check(1); both arrays have 256
            // slots, so every head_ and body_[0] must be below 256.
            bool[] flagAryHead = new bool[0x100];
            bool[] flagAryBody = new bool[0x100];
            for (int j = 0; j < apdat_.characters_.Length; j++)
            {
                if ((apdat_.characters_[j] != null) && apdat_.characters_[j].Check(1))
                {
                    flagAryBody[apdat_.characters_[j].body_[0]] = true;
                    flagAryHead[apdat_.characters_[j].head_] = true;
                }
            }
            // Reads the marks in index order, so headList_ is sorted and has no duplicates, e.g.
            // heads 7, 3, 7 give [3, 7].
            vector = new java.util.Vector();
            for (int k = 0; k < flagAryHead.Length; k++)
                if (flagAryHead[k])
                    vector.AddElement(new java.lang.JInteger(k));
            headList_ = apdat_.IntegerVectorToIntAry(vector);
            vector = new java.util.Vector();
            for (int l = 0; l < flagAryBody.Length; l++)
                if (flagAryBody[l])
                    vector.AddElement(new java.lang.JInteger(l));
            bodyList_ = apdat_.IntegerVectorToIntAry(vector);
            // Characters passing Check(1), or with an index above 10 and flag_ equal to 0, get a
            // body slot.
            vector = new java.util.Vector();
            for (int m = 0; m < apdat_.characters_.Length; m++)
                if (apdat_.characters_[m].Check(1) || ((m > 10) && (apdat_.characters_[m].flag_ == 0)))
                    vector.AddElement(new java.lang.JInteger(m));
            charaList2_ = apdat_.IntegerVectorToIntAry(vector);
            body_ = new int[charaList2_.Length];
            // With no stored string in save_.strs[3], each slot takes its character's first body
            // id; otherwise the comma-separated values are parsed by position, so "4,9" gives
            // body_[0]=4 and body_[1]=9.
            if (java.lang.StringEx.Length(apdat_.save_.strs[3]) == 0)
            {
                for (int n = 0; n < charaList2_.Length; n++)
                    body_[n] = apdat_.characters_[charaList2_[n]].body_[0];
            }
            else
            {
                string[] strs = bririlin.unity.util.StringUtil.Split(apdat_.save_.strs[3], ",");
                for (int o = 0; o < body_.Length; o++)
                    body_[o] = java.lang.JInteger.ParseInt(strs[o]);
            }
            // A stored country of -1 falls back to the start port.
            country_ = apdat_.save_.ints[42];
            if (country_ == -1)
                country_ = apdat_.GetStartPort();
            // Talk list starts with all global talk texts, then adds each investment's find,
            // invest, finish, success and failure texts, skipping null or empty ones.
            talks_ = new java.util.Vector();
            for (int p = 0; p < main.AppData.talks_.Length; p++)
            {
                TalkObject talkObject = new TalkObject();
                talkObject.chara_ = -1;
                talkObject.text_ = main.AppData.talks_[p];
                talkObject.arg_ = string.Empty;
                talks_.Add(talkObject);
            }
            for (int q = 0; q < apdat_.investData_.Length; q++)
            {
                InvestData invest = apdat_.investData_[q];
                if ((invest.findTalkText_ != null) && (java.lang.StringEx.Length(invest.findTalkText_) > 0))
                {
                    TalkObject talkObject = new TalkObject();
                    talkObject.chara_ = -1;
                    talkObject.text_ = invest.findTalkText_;
                    talkObject.arg_ = string.Empty;
                    talks_.Add(talkObject);
                }
                if ((invest.investTalkText_ != null) && (java.lang.StringEx.Length(invest.investTalkText_) > 0))
                {
                    TalkObject talkObject = new TalkObject();
                    talkObject.chara_ = -1;
                    talkObject.text_ = invest.investTalkText_;
                    talkObject.arg_ = string.Empty;
                    talks_.Add(talkObject);
                }
                if ((invest.finishTalkText_ != null) && (java.lang.StringEx.Length(invest.finishTalkText_) > 0))
                {
                    TalkObject talkObject = new TalkObject();
                    talkObject.chara_ = -1;
                    talkObject.text_ = invest.finishTalkText_;
                    talkObject.arg_ = string.Empty;
                    talks_.Add(talkObject);
                }
                if ((invest.successTalkText_ != null) && (java.lang.StringEx.Length(invest.successTalkText_) > 0))
                {
                    TalkObject talkObject = new TalkObject();
                    talkObject.chara_ = -1;
                    talkObject.text_ = invest.successTalkText_;
                    talkObject.arg_ = string.Empty;
                    talks_.Add(talkObject);
                }
                if ((invest.failureTalkText_ != null) && (java.lang.StringEx.Length(invest.failureTalkText_) > 0))
                {
                    TalkObject talkObject = new TalkObject();
                    talkObject.chara_ = -1;
                    talkObject.text_ = invest.failureTalkText_;
                    talkObject.arg_ = string.Empty;
                    talks_.Add(talkObject);
                }
            }
            // Dedup key is every tab field from the third on, joined; "a\tb\tc\td" gives "cd".
            // Texts that differ only in their first two fields therefore count as the same, and
            // texts with fewer than three fields all share the empty key.
            for (int s = 0; s < talks_.Size(); s++)
            {
                TalkObject talkObject = (TalkObject)talks_.ElementAt(s);
                string[] strs = bririlin.unity.util.StringUtil.Split(talkObject.text_, "\t");
                talkObject.key_ = string.Empty;
                for (int t = 2; t < strs.Length; t++)
                    talkObject.key_ += strs[t];
            }
            // Keeps the first talk with each key; the inner loop walks backwards from the end so
            // removals never shift an element that has not yet been compared.
            for (int u = 0; u < talks_.Size(); u++)
            {
                TalkObject talkObject = (TalkObject)talks_.ElementAt(u);
                for (int v = talks_.Size() - 1; v >= (u + 1); v--)
                {
                    TalkObject talkObject2 = (TalkObject)talks_.ElementAt(v);
                    if (talkObject.key_.Equals(talkObject2.key_))
                        talks_.RemoveElementAt(v);
                }
            }
            return true;
        }

        /// <summary>
        /// Handles one frame of input for the current state and returns what it gets from Push or
        /// Pop, or true to stay on this form.
        /// </summary>
        public override bool Update()
        {
            base.Update();
            if (state_ == STATE_MAIN)
            {
                // i counts the menu slots as it goes. Because i++ is the left operand of &&, it
                // advances whether or not the key is pressed, so i ends as the row count (15 with
                // PTW, 17 without) and each slot keeps a fixed row number.
                int i = 0;
                if ((select_ == i++))
                {
                    // Left and right move funds in steps of 100000; only the decrease passes
                    // through ClampMin with 0.
                    if (canvas_.CheckKeyRepeat(KEY_LEFT))
                        apdat_.save_.lngs[0] = main.AppData.ClampMin(((apdat_.save_.lngs[0] - 100000)), ((long)0));
                    if (canvas_.CheckKeyRepeat(KEY_RIGHT))
                        apdat_.save_.lngs[0] = ((apdat_.save_.lngs[0] + 100000));
                }
                if ((select_ == i++))
                {
                    // Year value; Draw shows it plus one, so a stored 0 reads as 1.
                    if (canvas_.CheckKeyRepeat(KEY_LEFT))
                        apdat_.save_.ints[0] = main.AppData.ClampMin(((apdat_.save_.ints[0] - 1)), 0);
                    if (canvas_.CheckKeyRepeat(KEY_RIGHT))
                        apdat_.save_.ints[0] = ((apdat_.save_.ints[0] + 1));
                }
                if ((select_ == i++))
                {
                    // Month value, held between 0 and 11 through ClampMin and ClampMax; Draw adds
                    // one, so 11 shows as 12.
                    if (canvas_.CheckKeyRepeat(KEY_LEFT))
                        apdat_.save_.ints[1] = main.AppData.ClampMin(((apdat_.save_.ints[1] - 1)), 0);
                    if (canvas_.CheckKeyRepeat(KEY_RIGHT))
                        apdat_.save_.ints[1] = main.AppData.ClampMax(((apdat_.save_.ints[1] + 1)), 11);
                }
                if ((select_ == i++) && canvas_.CheckKeyPulse(KEY_DECIDE))
                {
                    // Chip models passing Check(65536) go to state 1, and those also passing
                    // Check(32) get a count of 99 in haveChipModels_.
                    for (int j = 0; j < apdat_.chipModels_.Length; j++)
                    {
                        if (((apdat_.chipModels_[j] != null) && apdat_.chipModels_[j].Check(65536)))
                        {
                            apdat_.chipModels_[j].ChangeState(1);
                            if (apdat_.chipModels_[j].Check(32))
                                apdat_.haveChipModels_[j] = (98 + 1);
                        }
                    }
                    text_ = "建物ALL";
                    wait_ = 20;
                }
                if ((select_ == i++) && canvas_.CheckKeyPulse(KEY_DECIDE))
                {
                    // Investments still in state 0 move to state 1; ones already past 0 are left
                    // alone.
                    for (int j = 0; j < apdat_.investData_.Length; j++)
                    {
                        if (((apdat_.investData_[j] != null) && (apdat_.investData_[j].state_ == 0)))
                            apdat_.investData_[j].ChangeState(1);
                    }
                    text_ = "投資ALL";
                    wait_ = 20;
                }
                if ((select_ == i++) && canvas_.CheckKeyPulse(KEY_DECIDE))
                {
                    // Characters must pass Check(1) and fail the combined mask 16 + 256 + 512 =
                    // 784; any of those three bits excludes them. A fan_ below 20 is raised to 99,
                    // and higher values are kept.
                    for (int j = 0; j < apdat_.characters_.Length; j++)
                    {
                        if ((apdat_.characters_[j] != null) && apdat_.characters_[j].Check(1) && !apdat_.characters_[j].Check(16 + 256 + 512))
                        {
                            if ((apdat_.characters_[j].state_ == 0))
                                apdat_.characters_[j].ChangeState(1);
                            if ((apdat_.characters_[j].fan_ < 20))
                                apdat_.characters_[j].fan_ = (98 + 1);
                        }
                    }
                    text_ = "客層ALL";
                    wait_ = 20;
                }
                if ((select_ == i++) && canvas_.CheckKeyPulse(KEY_DECIDE))
                {
                    // Items in state 0 move to state 1, and every item gets 50 more stock, so each
                    // press adds 50 again.
                    for (int j = 0; j < apdat_.itemData_.Length; j++)
                    {
                        if (((apdat_.itemData_[j] != null) && (apdat_.itemData_[j].state_ == 0)))
                            apdat_.itemData_[j].ChangeState(1);
                        apdat_.itemData_[j].stock_ += 50;
                    }
                    text_ = "販売ALL";
                    wait_ = 20;
                }
                if ((select_ == i++) && canvas_.CheckKeyPulse(KEY_DECIDE))
                {
                    // Every bonus entry is set to state 1 and flagged new_, whatever its state
                    // was.
                    for (int j = 0; j < apdat_.bonusData_.Length; j++)
                    {
                        apdat_.bonusData_[j].state_ = 1;
                        apdat_.bonusData_[j].new_ = true;
                    }
                    text_ = "相性ALL";
                    wait_ = 20;
                }
                if ((select_ == i++) && canvas_.CheckKeyPulse(KEY_DECIDE))
                {
                    // Every country is set to state 2, the state the country viewer shows as ○.
                    for (int j = 0; j < apdat_.countryData_.Length; j++)
                    {
                        apdat_.countryData_[j].ChangeState(2);
                        apdat_.countryData_[j].new_ = true;
                    }
                    text_ = "国ALL";
                    wait_ = 20;
                }
                if ((select_ == i++) && canvas_.CheckKeyPulse(KEY_DECIDE))
                {
                    // Only items whose category equals CATEGORY_REQ (8) are set to state 1.
                    for (int j = 0; j < apdat_.itemData_.Length; j++)
                        if ((apdat_.itemData_[j].category_ == CATEGORY_REQ))
                            apdat_.itemData_[j].ChangeState(1);
                    text_ = "演目ALL";
                    wait_ = 20;
                }
                if ((select_ == i++) && canvas_.CheckKeyPulse(KEY_DECIDE))
                {
                    // Sets the low eight bits of save_.ints[6] and leaves the higher bits as they
                    // were.
                    apdat_.save_.ints[6] |= 0xff;
                    text_ = "フラグALL";
                    wait_ = 20;
                }
                if ((select_ == i++) && canvas_.CheckKeyPulse(KEY_DECIDE))
                {
                    for (int j = 0; j < apdat_.chipModels_.Length; j++)
                    {
                        ChipModel chipModel = apdat_.chipModels_[j];
                        // For chip models passing Check(0x4000), extraCharge_ is set so that the
                        // initial charge plus the extra equals chargeMax_, e.g. max 10 and initial
                        // 4 give 6. extraQuality_ is overwritten with 500, but extraAttraction_
                        // grows by 200 on every press.
                        if ((chipModel != null) && chipModel.Check(0x4000))
                        {
                            chipModel.extraCharge_ = chipModel.chargeMax_ - chipModel.GetInitialCharge();
                            chipModel.extraQuality_ = 500;
                            chipModel.extraAttraction_ += 200;
                            if ((chipModel.state_ == 0))
                            {
                                chipModel.ChangeState(1);
                                // This action indexes haveChipModels_ by the model's id_, while
                                // the earlier chip model action uses the loop index.
                                if (chipModel.Check(32))
                                    apdat_.haveChipModels_[chipModel.id_] = (98 + 1);
                            }
                        }
                    }
                    text_ = "究極施設";
                    wait_ = 20;
                }
                // The last slots depend on the build flag: with PTW they are three preview
                // pickers, without it five viewer and tool actions. Draw's row tables follow the
                // same split.
                if (bririlin.common.cfg.Config.PTW)
                {
                    if ((select_ == i++))
                    {
                        // Adding Size() before the modulo keeps the result non-negative, so 0 - 1
                        // wraps to Size() - 1.
                        if (canvas_.CheckKeyRepeat(KEY_LEFT))
                            confirm_[0] = (confirm_[0] - 1 + talks_.Size()) % talks_.Size();
                        if (canvas_.CheckKeyRepeat(KEY_RIGHT))
                            confirm_[0] = (confirm_[0] + 1 + talks_.Size()) % talks_.Size();
                        if (canvas_.CheckKeyPulse(KEY_DECIDE))
                        {
                            TalkObject talkObject = (TalkObject)talks_.ElementAt(confirm_[0]);
                            // Opens the chosen talk as a sub-form; returning here skips this
                            // frame's up/down and soft-label handling.
                            return Push(SubForm.MakeTalkForm((string)talkObject.text_, (string)talkObject.arg_));
                        }
                    }
                    if ((select_ == i++))
                    {
                        if (canvas_.CheckKeyRepeat(KEY_LEFT))
                            confirm_[1] = (confirm_[1] - 1 + apdat_.newsTitles_.Length) % apdat_.newsTitles_.Length;
                        if (canvas_.CheckKeyRepeat(KEY_RIGHT))
                            confirm_[1] = (confirm_[1] + 1 + apdat_.newsTitles_.Length) % apdat_.newsTitles_.Length;
                        if (canvas_.CheckKeyPulse(KEY_DECIDE))
                            return Push(SubForm.MakeNews(confirm_[1], (string)null));
                    }
                    if ((select_ == i++))
                    {
                        if (canvas_.CheckKeyRepeat(KEY_LEFT))
                            confirm_[2] = (confirm_[2] - 1 + apdat_.eventMsgs_.Length) % apdat_.eventMsgs_.Length;
                        if (canvas_.CheckKeyRepeat(KEY_RIGHT))
                            confirm_[2] = (confirm_[2] + 1 + apdat_.eventMsgs_.Length) % apdat_.eventMsgs_.Length;
                        if (canvas_.CheckKeyPulse(KEY_DECIDE))
                            return Push(SubForm.MakeEvent(apdat_.eventMsgs_[confirm_[2]], null));
                    }
                }
                else
                {
                    if ((select_ == i++) && canvas_.CheckKeyPulse(KEY_DECIDE))
                    {
                        state_ = STATE_COUNTRY;
                    }
                    if ((select_ == i++) && canvas_.CheckKeyPulse(KEY_DECIDE))
                    {
                        chara_ = 0;
                        state_ = STATE_CHARA;
                    }
                    if ((select_ == i++) && canvas_.CheckKeyPulse(KEY_DECIDE))
                    {
                        // Resets the selected line and scrollValue_ but keeps headIndex_ and
                        // bodyIndex_, so the last pair is shown again.
                        state_ = STATE_BODY;
                        select2_ = 0;
                        scrollValue_ = 0;
                    }
                    if ((select_ == i++) && canvas_.CheckKeyPulse(KEY_DECIDE))
                    {
                        // Acts on the first map only: clears every human's queue, script and
                        // target, expands each deck with Expand(3, true), extends the deck twice,
                        // then runs Setup and resets the game form's offscreen buffer.
                        game.Map map = apdat_.maps_[0];
                        for (int j = 0; j < map.allHumans_.Size(); j++)
                        {
                            Human human = (Human)map.allHumans_.ElementAt(j);
                            human.ClearQueue();
                            human.ClearScript();
                            human.ClearTarget();
                        }
                        for (int j = 0; j < map.deck_.Length; j++)
                            map.deck_[j].Expand(3, true);
                        map.ExtendDeck();
                        map.ExtendDeck();
                        map.Setup();
                        apdat_.frmGame_.ResetOffscreen();
                        text_ = "船がビッグになりました";
                        wait_ = 20;
                    }
                    if ((select_ == i++))
                    {
                        // Cycles the speech-bubble index over 54 values, 0 to 53; adding 54 keeps
                        // 0 - 1 at 53.
                        if (canvas_.CheckKeyRepeat(KEY_LEFT))
                            fukiIndex_ = (fukiIndex_ - 1 + 54) % 54;
                        if (canvas_.CheckKeyRepeat(KEY_RIGHT))
                            fukiIndex_ = (fukiIndex_ + 1 + 54) % 54;
                    }
                }
                // Wraps select_ over the i rows counted above, e.g. with 15 rows, up from 0 goes
                // to 14 and down from 14 goes to 0.
                if (canvas_.CheckKeyRepeat(KEY_UP))
                    select_ = (select_ - 1 + i) % i;
                if (canvas_.CheckKeyRepeat(KEY_DOWN))
                    select_ = (select_ + 1 + i) % i;
                if (apdat_.IsPushSoftLabel(3))
                {
                    return formMan_.Pop();
                }
            }
            else if (state_ == STATE_CHARA)
            {
                // Cycles through charaList_ positions with wraparound.
                if (canvas_.CheckKeyRepeat(KEY_LEFT))
                    chara_ = (chara_ - 1 + charaList_.Length) % charaList_.Length;
                if (canvas_.CheckKeyRepeat(KEY_RIGHT))
                    chara_ = (chara_ + 1 + charaList_.Length) % charaList_.Length;
                if (apdat_.IsPushSoftLabel(3))
                {
                    state_ = STATE_MAIN;
                }
            }
            else if (state_ == STATE_COUNTRY)
            {
                // Cycles through every country, shown or not.
                if (canvas_.CheckKeyRepeat(KEY_LEFT))
                    country_ = (country_ - 1 + apdat_.countryData_.Length) % apdat_.countryData_.Length;
                if (canvas_.CheckKeyRepeat(KEY_RIGHT))
                    country_ = (country_ + 1 + apdat_.countryData_.Length) % apdat_.countryData_.Length;
                if (apdat_.IsPushSoftLabel(3))
                {
                    state_ = STATE_MAIN;
                }
            }
            else if (state_ == STATE_BODY)
            {
                // With only two lines, both up and down flip select2_ between 0 and 1.
                if (canvas_.CheckKeyRepeat(KEY_UP))
                    select2_ = (select2_ - 1 + 2) % 2;
                if (canvas_.CheckKeyRepeat(KEY_DOWN))
                    select2_ = (select2_ + 1 + 0) % 2;
                if (select2_ == 0)
                {
                    if (canvas_.CheckKeyRepeat(KEY_LEFT))
                        headIndex_ = (headIndex_ - 1 + headList_.Length) % headList_.Length;
                    if (canvas_.CheckKeyRepeat(KEY_RIGHT))
                        headIndex_ = (headIndex_ + 1 + headList_.Length) % headList_.Length;
                }
                if (select2_ == 1)
                {
                    if (canvas_.CheckKeyRepeat(KEY_LEFT))
                        bodyIndex_ = (bodyIndex_ - 1 + bodyList_.Length) % bodyList_.Length;
                    if (canvas_.CheckKeyRepeat(KEY_RIGHT))
                        bodyIndex_ = (bodyIndex_ + 1 + bodyList_.Length) % bodyList_.Length;
                }
                if (apdat_.IsPushSoftLabel(3))
                {
                    state_ = STATE_MAIN;
                }
            }
            return true;
        }

        /// <summary>
        /// Paints a black background, then the screen for state_. It also advances frame_ in the
        /// viewers and decrements wait_ in the main menu, so these timers run at the draw rate.
        /// </summary>
        public override void Draw(Graphics g)
        {
            base.Draw(g);
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
            g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
            if (state_ == STATE_MAIN)
            {
                // Rows are label and value pairs, in the same order as the slots in Update.
                string[][] values;
                if (bririlin.common.cfg.Config.PTW)
                {
                    values = new string[][] { 
						new string[] {
							"資金", main.AppData.CommaSeparate(apdat_.save_.lngs[0]) + " 円"
						},
						new string[] {
							"年", ((apdat_.save_.ints[0] + 1)) + " 年"
						},
						new string[] {
							"月", ((apdat_.save_.ints[1] + 1)) + " 月"
						},
						new string[] {
							"建物ALL", string.Empty
						},
						new string[] {
							"投資ALL", string.Empty
						},
						new string[] {
							"客層ALL", string.Empty
						},
						new string[] {
							"販売ALL", string.Empty
						},
						new string[] {
							"相性ALL", string.Empty
						},
						new string[] {
							"国ALL", string.Empty
						},
						new string[] {
							"演目ALL", string.Empty
						},
						new string[] {
							"フラグALL", string.Empty
						},
						new string[] {
							"究極施設", string.Empty
						},
						new string[] {
							"会話 確認", (confirm_[0] + 1) + "/" + talks_.Size()
						},
						new string[] {
							"記事 確認", (confirm_[1] + 1) + "/" + apdat_.newsTitles_.Length
						},
						new string[] {
							"ｲﾍﾞﾝﾄﾒｯｾｰｼﾞ 確認", (confirm_[2] + 1) + "/" + apdat_.eventMsgs_.Length
						}
                    };
                }
                else
                {
                    values = new string[][] { 
						new string[] {
							"資金", main.AppData.CommaSeparate(apdat_.save_.lngs[0]) + " 円"
						},
						new string[] {
							"年", ((apdat_.save_.ints[0] + 1)) + " 年"
						},
						new string[] {
							"月", ((apdat_.save_.ints[1] + 1)) + " 月"
						},
						new string[] {
							"建物ALL", string.Empty
						},
						new string[] {
							"投資ALL", string.Empty
						},
						new string[] {
							"客層ALL", string.Empty
						},
						new string[] {
							"販売ALL", string.Empty
						},
						new string[] {
							"相性ALL", string.Empty
						},
						new string[] {
							"国ALL", string.Empty
						},
						new string[] {
							"演目ALL", string.Empty
						},
						new string[] {
							"フラグALL", string.Empty
						},
						new string[] {
							"究極施設", string.Empty
						},
						new string[] {
							"国確認", string.Empty
						},
						new string[] {
							"ｷｬﾗｸﾀ確認", string.Empty
						},
						new string[] {
							"頭と体の組み合わせ", string.Empty
						},
						new string[] {
							"船の最大化", string.Empty
						},
						new string[] {
							"ふきだし" + fukiIndex_ + "/" + 53, string.Empty
						}
                    };
                }
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
                // Rows are 14 pixels apart starting at y=10; labels at x=20, values at x=120 and
                // the selection mark at x=5.
                for (int i = 0; i < values.Length; i++)
                {
                    g.DrawString(values[i][0], 20, 10 + i * 14);
                    g.DrawString(values[i][1], 120, 10 + i * 14);
                    // Only the non-PTW table has a row 16 (the bubble row). The bubble is drawn
                    // twice, by DrawFukidashi at y=234 and by OldDrawFukidashi at y=254.
                    if (i == 16)
                        apdat_.DrawFukidashi(g, 180, 10 + i * 14, fukiIndex_, 0);
                    if (i == 16)
                        apdat_.OldDrawFukidashi(g, 180, 14 + i * 15, fukiIndex_, 0);
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
                    if (select_ == i)
                    {
                        g.DrawString("○", 5, 10 + i * 14);
                    }
                }
                // Post-decrement: with wait_ at 20 the message shows for 20 draws, then wait_
                // keeps falling below zero until an action sets it again.
                if ((wait_--) > 0)
                {
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 255, 255));
                    g.DrawString(text_, 2, (view_.GetGameHeight() - 14));
                }
                else if (bririlin.common.cfg.Config.PTW)
                {
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(200, 200, 200));
                    // Help lines follow the 15 PTW rows in order; the length check keeps select_
                    // inside the array.
                    string[] array = new string[] { 
						"お金を増減させます", "年を変更します", "月を変更します", "全ての施設を建築可能にします", "全ての投資を出現させます", "全ての客層を出現させます", "全てのアイテムを50個入手します", "全ての相性を相性辞典に登録します", "全ての国を出現させます", "全ての演目を出現させます", 
						"投資|商人|ﾗﾝｷﾝｸﾞ|配置換え を出現させます", "全利用施設のﾊﾟﾗﾒｰﾀｰをｱｯﾌﾟ。建築も可能。", "会話を確認します", "記事を確認します", "イベントメッセージを確認します"
					};
                    if ((select_ < array.Length))
                    {
                        g.DrawString(array[select_], 2, (view_.GetGameHeight() - 14));
                    }
                }
            }
            else if (state_ == STATE_CHARA)
            {
                // The modulo restarts the counter at 0 instead of letting it overflow to a
                // negative value, which would make the frame math below negative.
                frame_ = (frame_ + 1) % (int.MaxValue);
                int value_ = charaList_[chara_];
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(128, 128, 128));
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
                // Shows the position within charaList_, padded by FormatString to width 2.
                g.DrawString("キャラ  << " + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(chara_), 2) + " >>", 20, 10);
                data.Character character = apdat_.characters_[value_];
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
                g.DrawString(character.name_, 20, 24);
                if (character.id_ == 1)
                {
                    // Each call draws one seb sprite; dividing frame_ by 2, 4, 6 or 10 slows its
                    // animation, and the modulo by GetMaxFrame keeps the frame in range. Columns
                    // are 29 pixels apart, and rows 32 pixels apart from y=70.
                    for (int i = 0; i < 4; i++)
                        apdat_.DrawHuman(g, 15 + i * 29, 70, (5 + i), frame_ / 2 % apdat_.resBody_.seb[(5 + i)].GetMaxFrame(), 1, character, 0);
                    for (int i = 0; i < 4; i++)
                        apdat_.DrawHuman(g, (15 + i * 29), 102, 41 + i, frame_ / 6 % apdat_.resBody_.seb[41 + i].GetMaxFrame(), 1, character, 0);
                    for (int i = 0; i < 4; i++)
                        apdat_.DrawHuman(g, (15 + i * 29), 134, 21 + i, frame_ / 6 % apdat_.resBody_.seb[21 + i].GetMaxFrame(), 1, character, 0);
                    apdat_.DrawHuman(g, 15, 166, 54, frame_ / 6 % apdat_.resBody_.seb[54].GetMaxFrame(), 1, character, 0);
                }
                else if (character.id_ == 2)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        apdat_.DrawHuman(g, 15 + i * 29, 70, (5 + i), frame_ / 2 % apdat_.resBody_.seb[5 + i].GetMaxFrame(), 1, character, 0);
                        apdat_.DrawHuman(g, 15 + i * 29, 102, (30 + i), frame_ / 2 % apdat_.resBody_.seb[30 + i].GetMaxFrame(), 1, character, 0);
                    }
                }
                else if (character.id_ == 13)
                {
                    apdat_.DrawHuman(g, 15, 70, 48, frame_ % apdat_.resBody_.seb[48].GetMaxFrame(), 1, character, 0);
                    apdat_.DrawHuman(g, 15 + 29, 70, 49, frame_ % apdat_.resBody_.seb[49].GetMaxFrame(), 1, character, 0);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        apdat_.DrawHuman(g, 15 + i * 29, 70, (5 + i), frame_ / 2 % apdat_.resBody_.seb[5 + i].GetMaxFrame(), 1, character, 0);
                        // The 116 offset equals four 29-pixel columns, so this second group sits
                        // right after the first four.
                        apdat_.DrawHuman(g, 15 + 116 + i * 29, 70, (21 + i), frame_ / 4 % apdat_.resBody_.seb[21 + i].GetMaxFrame(), 1, character, 0);
                        apdat_.DrawHuman(g, 15 + i * 29, 102, (13 + i), frame_ / 4 % apdat_.resBody_.seb[13 + i].GetMaxFrame(), 1, character, 0);
                        apdat_.DrawHuman(g, 15 + i * 29, 134, (17 + i), frame_ / 4 % apdat_.resBody_.seb[17 + i].GetMaxFrame(), 1, character, 0);
                        apdat_.DrawHuman(g, 15 + 116 + i * 29, 134, (50 + i), frame_ / 3 % apdat_.resBody_.seb[50 + i].GetMaxFrame(), 1, character, 0);
                        apdat_.DrawHuman(g, 15 + i * 29, 166, (35 + i), frame_ / 10 % apdat_.resBody_.seb[35 + i].GetMaxFrame(), 1, character, 0);
                        apdat_.DrawHuman(g, 15 + i * 29, 198, (41 + i), frame_ / 10 % apdat_.resBody_.seb[41 + i].GetMaxFrame(), 1, character, 0);
                    }
                    // This call passes 4 as its last argument where the others pass 0. When
                    // sunglasses_ is not -1, seb 77 from resGame_ is drawn on top at the same
                    // spot.
                    apdat_.DrawHuman(g, 15, 230, 25, frame_ / 4 % apdat_.resBody_.seb[25].GetMaxFrame(), 1, character, 4);
                    if (character.sunglasses_ != -1)
                        apdat_.resGame_.DrawSeb(g, 15, 230, 77, character.sunglasses_);
                    apdat_.DrawHuman(g, 15 + 29, 230, 34, frame_ % apdat_.resBody_.seb[34].GetMaxFrame(), 1, character, 0);
                    apdat_.DrawHuman(g, 15 + 29 * 2, 230, 47, frame_ / 4 % apdat_.resBody_.seb[47].GetMaxFrame(), 1, character, 0);
                    apdat_.DrawHuman(g, 15 + 29 * 3, 230, 46, frame_ / 4 % apdat_.resBody_.seb[46].GetMaxFrame(), 1, character, 0);
                    apdat_.DrawHuman(g, 15 + 29 * 4, 230, 55, frame_ / 4 % apdat_.resBody_.seb[55].GetMaxFrame(), 1, character, 0);
                    apdat_.DrawHuman(g, 15 + 29 * 5, 230, 57, frame_ / 4 % apdat_.resBody_.seb[57].GetMaxFrame(), 1, character, 0);
                }
            }
            else if (state_ == STATE_COUNTRY)
            {
                frame_ = (frame_ + 1) % (int.MaxValue);
                CountryData countryData = apdat_.countryData_[country_];
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(128, 128, 128));
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
                // Row 0 below is drawn at the same y=10 as this heading.
                g.DrawString("国  << " + countryData.name_ + " >>", 20, 10);
                string[][] values = new string[][] { 
					new string[] {
						"出現", (countryData.state_ == 2 ? "○" : "×")
					},
					new string[] {
						"人気", java.lang.JString.ValueOf(apdat_.GetShipPopularity(countryData.id_))
					}
				};
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
                for (int i = 0; i < values.Length; i++)
                {
                    g.DrawString(values[i][0], 20, 10 + i * 14);
                    g.DrawString(values[i][1], 120, 10 + i * 14);
                }
            }
            else if (state_ == STATE_BODY)
            {
                frame_ = (frame_ + 1) % (int.MaxValue);
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(128, 128, 128));
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
                // The selected line shows << >> and the other line is padded with spaces, so both
                // keep the same width.
                if (select2_ == 0)
                    g.DrawString("頭  << " + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(headList_[headIndex_]), 2) + " >>", 20, 10);
                else
                    g.DrawString("頭     " + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(headList_[headIndex_]), 2) + "   ", 20, 10);
                if (select2_ == 1)
                    g.DrawString("体  << " + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(bodyList_[bodyIndex_]), 2) + " >>", 20, 24);
                else
                    g.DrawString("体     " + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(bodyList_[bodyIndex_]), 2) + "   ", 20, 24);
                // Uses this form's DrawHuman, so the chosen head and body ids are drawn instead of
                // those of a stored character.
                for (int i = 0; i < 4; i++)
                    DrawHuman(g, (15 + i * 29), 102, (5 + i), frame_ / 2 % apdat_.resBody_.seb[5 + i].GetMaxFrame(), bodyList_[bodyIndex_], headList_[headIndex_]);
            }
        }

        /// <summary>
        /// Draws every sprite of a seb frame and replaces its image slot: 0 takes the head image
        /// from resHead_ at index head, 10 and above take a body image, and negatives or 1..9 are
        /// skipped. The body image index is 10 + body for body below 100 and body itself otherwise,
        /// e.g. body 3 gives resBody_ img[13] and body 120 gives img[120].
        /// </summary>
        public void DrawHuman(Graphics g, int x, int y, int sebId, int frame, int body, int head)
        {
            ResourceManager resMan = apdat_.resBody_;
            foreach (int[] values in resMan.seb[sebId].GetSprites(frame))
            {
                Image[] imgAry = resMan.img;
                int dx = values[2];
                int dy = values[3];
                int index = values[1];
                if (index < 0)
                    continue;
                if (index == 0)
                {
                    imgAry = apdat_.resHead_.img;
                    index = head;
                }
                else if (index >= 10)
                {
                    index = body;
                    if (body < 100)
                        index = 10 + body;
                    else
                        index = body;
                }
                else
                {
                    continue;
                }
                // values[6] and values[7] are offsets from x and y; values[2] to values[5] are
                // passed through unchanged.
                g.DrawImage(imgAry[index], x + values[6], y + values[7], dx, dy, values[4], values[5]);
            }
        }

        public override bool Resume()
        {
            base.Resume();
            return true;
        }

        public override bool Finish()
        {
            base.Finish();
            return true;
        }

        /// <summary>
        /// Returns false for this form.
        /// </summary>
        public override bool CheckMainWindow()
        {
            return false;
        }

        /// <summary>
        /// One previewable talk: text_ is the raw text sent to MakeTalkForm, arg_ is its second
        /// argument, and key_ is the dedup key built in Init.
        /// </summary>
        private class TalkObject
        {
            public string text_;

            public string arg_;

            public string key_;

            /// <summary>
            /// Init sets -1 on every entry; nothing in this form reads it.
            /// </summary>
            public int chara_ = -1;
        }
    }
}
